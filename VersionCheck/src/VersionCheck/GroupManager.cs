/*
 * Adds a user to a group or removes one, by name; both commands run through ChangeMembership. It
 * finds the user and the group, checks the current membership by GroupID, and then changes it,
 * does nothing, or reports an error. It answers through WriteStatus with no data lines.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SWConfigDataClientLib.Proxies.Admin;
using SWConfigDataClientLib.Proxies.Users;

namespace VersionCheck
{
    /// <summary>
    /// Serves CMD_ADDUSERTOGROUP and CMD_DELUSERFROMGROUP; data is
    /// "Username=&lt;name&gt;$Group=&lt;group name&gt;".
    /// </summary>
    public class GroupManager
    {
        /// <summary>
        /// Adding a member again succeeds and leaves one membership.
        /// </summary>
        public int AddUserToGroup(SwyxHelper swyxHelper, TcpHelper tcpHelper, string data)
        {
            return ChangeMembership(swyxHelper, tcpHelper, data, true);
        }

        /// <summary>
        /// Removing a user that is no member fails.
        /// </summary>
        public int DelUserFromGroup(SwyxHelper swyxHelper, TcpHelper tcpHelper, string data)
        {
            return ChangeMembership(swyxHelper, tcpHelper, data, false);
        }

        private int ChangeMembership(SwyxHelper swyxHelper, TcpHelper tcpHelper, string data, bool add_member)
        {
            string error_text = null;
            AdminFacade adminFacade = swyxHelper.GetAdminFacade();
            SwyxHelper.CheckClientVersion1150(adminFacade);

            string group_name = TcpHelper.GetDataField(data, "Group");
            UserEntry user_entry = swyxHelper.FindUser(data, ref error_text, "Group");
            if (user_entry != null)
            {
                // Group names match ordinally, ignoring case. If names differ only in case, the
                // first match in the list wins.
                GroupEntry group = adminFacade.GetGroupList().FirstOrDefault(entry => string.Equals(entry.Name, group_name, StringComparison.OrdinalIgnoreCase));
                if (group == null)
                {
                    error_text = string.Format("Could not find group: {0}", group_name);
                }
                else
                {
                    // Membership is judged by GroupID, not by name.
                    bool is_member = adminFacade.GetUserGroupList(user_entry.UserID).Exists(member_of => member_of.GroupID == group.GroupID);
                    // Adding an existing member falls through every branch with error_text still
                    // null, which makes the add idempotent. Removing a non-member reaches the last
                    // branch instead.
                    if (add_member && !is_member)
                    {
                        adminFacade.AddUserToGroup(user_entry.UserID, group.GroupID);
                    }
                    else if (!add_member && is_member)
                    {
                        adminFacade.DelUserFromGroup(user_entry.UserID, group.GroupID);
                    }
                    else if (!add_member)
                    {
                        error_text = string.Format("User is not a member of group: {0}", group_name);
                    }
                }
            }
            // error_text is null unless FindUser or one of the checks above set an error.
            return tcpHelper.WriteStatus(error_text, new List<string>());
        }
    }
}
