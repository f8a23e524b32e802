/*
 * Gathers the trunk list and the number-range list from the admin facade and sends both over the
 * TCP connection as one framed response. GetTrunkList first formats every entry of both
 * collections into '$'-separated lines in memory. Only then does it write them to the connection:
 * RES_START, a "[Response]" header with version lines, the "[Trunks]" section, the "[NumberRange]"
 * section and RES_END. The TcpHelper must already be connected, since its writes rely on the
 * stream and encoding set up when it connects.
 */
using System;
using SWConfigDataClientLib;
using SWConfigDataClientLib.WSAdminFacade;
using SWConfigDataClientLib.Proxies.Admin;

namespace VersionCheck
{
    public class InfoCollect
    {
        public int GetTrunkList(SwyxHelper swyxHelper, TcpHelper tcpHelper)
        {
            // The facade comes from the LibManager cached in SwyxHelper. CheckClientVersion1150
            // lets a version mismatch pass but rethrows other config-data errors, and those escape
            // this method because the try block starts only at the writes.
            SWConfigDataClientLib.Proxies.Admin.AdminFacade adminFacade = swyxHelper.GetAdminFacade();
            SwyxHelper.CheckClientVersion1150(adminFacade);
            SWConfigDataClientLib.Proxies.Admin.TrunkAdminView1PrimaryCollection col = adminFacade.GetTrunkAdminView1();
            int numEntries = col.Count;
            // There is one slot per collection item; a null item leaves its slot null, and the
            // concatenation in WriteData then sends it as a bare "RES_DATA:" line.
            string[] entries = new string[numEntries];
            for (int i = 0; i < numEntries; i++)
            {
                SWConfigDataClientLib.Proxies.Admin.TrunkAdminView1Entry entry = col[i];
                if (entry != null)
                {
                    // Each null column becomes an empty string, so the seven fields keep fixed
                    // positions. For example, a trunk with Name "T1", PortID 5 and all else null
                    // gives "T1$$$$$5$".
                    entries[i] = String.Format("{0}${1}${2}${3}${4}${5}${6}",
                        entry.IsNameNull ? "" : entry.Name,
                        entry.IsDescriptionNull ? "" : entry.Description,
                        entry.IsHostNull ? "" : entry.Host,
                        entry.IsRemoteServerNull ? "" : entry.RemoteServer,
                        entry.IsPortBundleNameNull ? "" : entry.PortBundleName,
                        entry.IsPortIDNull ? "" : entry.PortID.ToString(),
                        entry.IsPortBundleIDNull ? "" : entry.PortBundleID.ToString());
                }
            }
            // print range
            SWConfigDataClientLib.Proxies.Admin.NumberRangeAdminViewPrimaryCollection col2 = adminFacade.GetNumberRangeAdminView1();
            int  numEntries2 = col2.Count;
            string[] entries2 = new string[numEntries2];
            for (int i = 0; i < numEntries2; i++)
            {
                SWConfigDataClientLib.Proxies.Admin.NumberRangeAdminViewEntry entry2 = col2[i];
                if (entry2 != null)
                {
                    // These are ten fields in the same empty-for-null scheme, with the range ID
                    // first and the tail range start and end last.
                    entries2[i] = String.Format("{0}${1}${2}${3}${4}${5}${6}${7}${8}${9}",
                        entry2.IsPortNumberRangeIDNull ? "" : entry2.PortNumberRangeID.ToString(),
                        entry2.IsPortNameNull ? "" : entry2.PortName,
                        entry2.IsPortIDNull ? "" : entry2.PortID.ToString(),
                        entry2.IsPortBundleNameNull ? "" : entry2.PortBundleName,
                        entry2.IsPortBundleIDNull ? "" : entry2.PortBundleID.ToString(),
                        entry2.IsCountryCodeNull ? "" : entry2.CountryCode,
                        entry2.IsAreaCodeNull ? "" : entry2.AreaCode,
                        entry2.IsHeadNumberNull ? "" : entry2.HeadNumber,
                        entry2.IsTailNumberStartNull ? "" : entry2.TailNumberStart,
                        entry2.IsTailNumberEndNull ? "" : entry2.TailNumberEnd);
                }
            }
            // errorCode becomes -1 only when an exception reaches the catch below; otherwise 0 is
            // returned.
            int errorCode = 0;
            try
            {
                // The order on the wire is RES_START, then the RES_DATA lines (header, version
                // lines, trunk rows, range rows), then RES_END, which also flushes.
                tcpHelper.WriteStart();
                string msg = "[Response]";
                tcpHelper.WriteData(msg);
                // The version lines precede the sections, so a reader can tell the row layout
                // before the rows arrive.
                msg = "Trunks.Version=1";
                tcpHelper.WriteData(msg);
                msg = "NumberRange.Version=1";
                tcpHelper.WriteData(msg);
                msg = "[Trunks]";
                tcpHelper.WriteData(msg);
                // send trunks
                for (int i = 0; i < numEntries; i++)
                {
                    tcpHelper.WriteData(entries[i]);
                }
                if (errorCode == 0)
                {
                    msg = "[NumberRange]";
                    tcpHelper.WriteData(msg);
                    for (int i = 0; i < numEntries2; i++)
                    {
                        tcpHelper.WriteData(entries2[i]);
                    }
                }
                tcpHelper.WriteEnd();
            }
            catch (Exception ex)
            {
                // The exception text is discarded; the caller sees only -1.
                ex.ToString();
                errorCode = -1;
            }
            return errorCode;
        }
    }
}
