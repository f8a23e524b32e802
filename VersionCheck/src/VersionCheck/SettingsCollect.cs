/*
 * Lists the PBX's global settings after a version line and a section header, sent through
 * WriteResponse with no error text.
 */
using System;
using System.Collections.Generic;
using SWConfigDataClientLib.Proxies.Admin;

namespace VersionCheck
{
    /// <summary>
    /// Serves CMD_GETGLOBALCONFIG: one "[Settings]" line "&lt;Name&gt;=&lt;Value&gt;" per global
    /// setting of the PBX.
    /// </summary>
    public class SettingsCollect
    {
        public int GetSettings(SwyxHelper swyxHelper, TcpHelper tcpHelper)
        {
            List<string> lines = new List<string>();
            AdminFacade adminFacade = swyxHelper.GetAdminFacade();
            SwyxHelper.CheckClientVersion1150(adminFacade);

            lines.Add("Settings.Version=1");
            lines.Add("[Settings]");
            foreach (GlobalConfigEntry entry in adminFacade.GetGlobalConfigList())
            {
                // Names and values go out unchanged; string.Format writes a null Value as an empty
                // string.
                lines.Add(string.Format("{0}={1}", entry.Name, entry.Value));
            }
            return tcpHelper.WriteResponse(lines, null);
        }
    }
}
