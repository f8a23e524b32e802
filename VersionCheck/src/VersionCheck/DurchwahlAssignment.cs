using System;
using System.Collections.Generic;
using SWConfigDataClientLib.Proxies.Admin;
using SWConfigDataClientLib.Proxies.Users;

namespace VersionCheck
{
    /// <summary>
    /// Serves CMD_ASSIGNDURCHWAHL: adds an internal number (Durchwahl) to a user's numbers.
    /// </summary>
    public class DurchwahlAssignment
    {
        /// <summary>
        /// Data "Username=&lt;name&gt;$Durchwahl=&lt;number&gt;". A number the user holds already
        /// is left as it is; a number another user holds is refused.
        /// </summary>
        public int AssignDurchwahl(SwyxHelper swyxHelper, TcpHelper tcpHelper, string data)
        {
            string error_text = null;
            AdminFacade adminFacade = swyxHelper.GetAdminFacade();
            SwyxHelper.CheckClientVersion1150(adminFacade);

            string number = TcpHelper.GetDataField(data, "Durchwahl");
            UserEntry user_entry = swyxHelper.FindUser(data, ref error_text, "Durchwahl");
            if (user_entry != null)
            {
                int holder_id = adminFacade.GetUserIDOfInternalNumber(number);
                if (holder_id == 0)
                {
                    adminFacade.AddUserInternalNumber(user_entry.UserID, number);
                }
                else if (holder_id != user_entry.UserID)
                {
                    error_text = string.Format("Number already assigned: {0}", number);
                }
            }
            return tcpHelper.WriteStatus(error_text, new List<string>());
        }
    }
}
