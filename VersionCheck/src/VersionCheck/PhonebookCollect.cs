using System;
using System.Collections.Generic;
using System.Linq;
using SWConfigDataClientLib.Proxies.Admin;
using SWConfigDataClientLib.Proxies.Users;

namespace VersionCheck
{
    /// <summary>
    /// Serves the phonebook and the data of one user: CMD_GETPHONEBOOK, CMD_GETUSERDATA and
    /// CMD_SETUSERRUL.
    /// </summary>
    public class PhonebookCollect
    {
        /// <summary>
        /// Sends one "[Phonebook]" line per PBX user: "&lt;UserID&gt;$&lt;Name&gt;$&lt;numbers&gt;",
        /// the internal numbers joined by ','.
        /// </summary>
        public int GetPhonebookList(SwyxHelper swyxHelper, TcpHelper tcpHelper)
        {
            List<string> lines = new List<string>();
            AdminFacade adminFacade = swyxHelper.GetAdminFacade();
            SwyxHelper.CheckClientVersion1150(adminFacade);

            UserEnum users_enum = swyxHelper.GetLibManager().GetUserEnum();
            users_enum.ExecuteAll(new SWConfigDataClientLib.Data.OrderByList());
            lines.Add("Phonebook.Version=1");
            lines.Add("[Phonebook]");
            foreach (UserEntry user_entry in users_enum.PrimaryCollection.CreateSortableFilterCollection())
            {
                lines.Add(string.Format("{0}${1}${2}", user_entry.UserID, user_entry.Name, string.Join(",", adminFacade.GetUserInternalNumbers(user_entry.UserID))));
            }
            return tcpHelper.WriteResponse(lines, null);
        }

        /// <summary>
        /// Data "Username=&lt;name&gt;". On SUCCESS the user's id, name, internal numbers, groups,
        /// rights and call forwarding target (RUL, empty when off) follow the status.
        /// </summary>
        public int GetUserData(SwyxHelper swyxHelper, TcpHelper tcpHelper, string data)
        {
            string error_text = null;
            List<string> lines = new List<string>();
            AdminFacade adminFacade = swyxHelper.GetAdminFacade();
            SwyxHelper.CheckClientVersion1150(adminFacade);

            UserEntry user_entry = swyxHelper.FindUser(data, ref error_text);
            if (user_entry != null)
            {
                int user_id = user_entry.UserID;
                lines.Add(string.Format("UserID={0}", user_id));
                lines.Add(string.Format("Name={0}", user_entry.Name));
                lines.Add(string.Format("Numbers={0}", string.Join(",", adminFacade.GetUserInternalNumbers(user_id))));
                lines.Add(string.Format("Groups={0}", string.Join(",", adminFacade.GetUserGroupList(user_id).Select(group => group.Name))));
                lines.Add(string.Format("Rights={0}", string.Join(",", adminFacade.GetUserRightList(user_id).Select(right => right.Name))));
                lines.Add(string.Format("RUL={0}", adminFacade.GetUserForwardNumber(user_id)));
            }
            return tcpHelper.WriteStatus(error_text, lines);
        }

        /// <summary>
        /// Data "Username=&lt;name&gt;$RUL=&lt;number&gt;": forwards the user's calls to the number;
        /// an empty number switches the forwarding off, a missing RUL field is invalid.
        /// </summary>
        public int SetUserRUL(SwyxHelper swyxHelper, TcpHelper tcpHelper, string data)
        {
            string error_text = null;
            AdminFacade adminFacade = swyxHelper.GetAdminFacade();
            SwyxHelper.CheckClientVersion1150(adminFacade);

            string rul = TcpHelper.GetDataField(data, "RUL");
            UserEntry user_entry = swyxHelper.FindUser(data, ref error_text);
            if (user_entry != null && rul == null)
            {
                error_text = "Invalid parameter";
            }
            else if (user_entry != null)
            {
                adminFacade.SetUserForwardNumber(user_entry.UserID, rul);
            }
            return tcpHelper.WriteStatus(error_text, new List<string>());
        }
    }
}
