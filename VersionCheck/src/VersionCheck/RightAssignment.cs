using System;
using System.Collections.Generic;
using System.Linq;
using SWConfigDataClientLib.Proxies.Admin;
using SWConfigDataClientLib.Proxies.Users;

namespace VersionCheck
{
    /// <summary>
    /// Serves CMD_RIGHTLIST and CMD_ASSIGNRIGHT for the user named in the data.
    /// </summary>
    public class RightAssignment
    {
        /// <summary>
        /// Data "Username=&lt;name&gt;". On SUCCESS one "[Rights]" line per right of the PBX
        /// follows: "&lt;RightID&gt;$&lt;Name&gt;$&lt;1 if the user holds it, else 0&gt;".
        /// </summary>
        public int GetRightList(SwyxHelper swyxHelper, TcpHelper tcpHelper, string data)
        {
            string error_text = null;
            List<string> lines = new List<string>();
            AdminFacade adminFacade = swyxHelper.GetAdminFacade();
            SwyxHelper.CheckClientVersion1150(adminFacade);

            UserEntry user_entry = swyxHelper.FindUser(data, ref error_text);
            if (user_entry != null)
            {
                List<RightEntry> user_rights = adminFacade.GetUserRightList(user_entry.UserID);
                lines.Add("Rights.Version=1");
                lines.Add("[Rights]");
                foreach (RightEntry right in adminFacade.GetRightList())
                {
                    lines.Add(string.Format("{0}${1}${2}", right.RightID, right.Name, user_rights.Exists(held => held.RightID == right.RightID) ? 1 : 0));
                }
            }
            return tcpHelper.WriteStatus(error_text, lines);
        }

        /// <summary>
        /// Data "Username=&lt;name&gt;$Right=&lt;right name&gt;": grants the right; a right the
        /// user holds already is left as it is.
        /// </summary>
        public int AssignRight(SwyxHelper swyxHelper, TcpHelper tcpHelper, string data)
        {
            string error_text = null;
            AdminFacade adminFacade = swyxHelper.GetAdminFacade();
            SwyxHelper.CheckClientVersion1150(adminFacade);

            string right_name = TcpHelper.GetDataField(data, "Right");
            UserEntry user_entry = swyxHelper.FindUser(data, ref error_text, "Right");
            if (user_entry != null)
            {
                RightEntry right = adminFacade.GetRightList().FirstOrDefault(entry => string.Equals(entry.Name, right_name, StringComparison.OrdinalIgnoreCase));
                if (right == null)
                {
                    error_text = string.Format("Could not find right: {0}", right_name);
                }
                else if (!adminFacade.GetUserRightList(user_entry.UserID).Exists(held => held.RightID == right.RightID))
                {
                    adminFacade.AddUserRight(user_entry.UserID, right.RightID);
                }
            }
            return tcpHelper.WriteStatus(error_text, new List<string>());
        }
    }
}
