/*
 * Reads the server's product information through the admin facade and sends its major and minor
 * version to the client as one framed response. Returns 0 when product information was read,
 * otherwise -1.
 */
using System;
using SWConfigDataClientLib;
using SWConfigDataClientLib.WSAdminFacade;
using SWConfigDataClientLib.Proxies.Admin;
using System.Data.SqlTypes;

namespace VersionCheck
{
    public class CheckVersion
    {
        public int GetVersion(SwyxHelper swyxHelper, TcpHelper tcpHelper)
        {
            int rc = -1;
            int errorCode = 0;
            string major = "";
            string minor = "";
            string swyxInfo = "";
            string msg = "";
            SWConfigDataClientLib.Proxies.Admin.AdminFacade adminFacade = swyxHelper.GetAdminFacade();
            // If the version check fails for any reason other than a web-service layer mismatch,
            // the exception leaves GetVersion before anything is written.
            SwyxHelper.CheckClientVersion1150(adminFacade);
            // A null result keeps major and minor empty and rc -1, but the response below is still
            // sent, with empty values.
            TIpPbxProductInformation3 info = adminFacade.GetProductInfo(out errorCode);
            if (info != null)
            {
                major = info.m_sVersionMajor;
                minor = info.m_sVersionMinor;
                swyxInfo = info.m_sProdVersion;
                rc = 0;
            }
            try
            {
                // The write helpers catch socket exceptions themselves and report them only
                // through their return values.
                tcpHelper.WriteStart();
                msg = "[Response]";
                tcpHelper.WriteData(msg);
                // Sent as "RES_DATA:Version.Major=<major>", one key per line, framed by RES_START
                // and RES_END.
                msg = string.Format("Version.Major={0}", major);
                tcpHelper.WriteData(msg);
                msg = string.Format("Version.Minor={0}", minor);
                tcpHelper.WriteData(msg);
                tcpHelper.WriteEnd();
            } catch (Exception ex)
            {
                ex.ToString();
                rc = -1;
            }
            return rc;
        }
    }
}
