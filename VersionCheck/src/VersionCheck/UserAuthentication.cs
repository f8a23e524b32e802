using System;
using System.Collections.Generic;
using SWConfigDataClientLib.Proxies.Users;

namespace VersionCheck
{
    /// <summary>
    /// Serves CMD_AUTHENTICATEUSER: checks a user's credentials with a log-on of their own.
    /// </summary>
    public class UserAuthentication
    {
        /// <summary>
        /// Data "Username=&lt;name&gt;$Password=&lt;pwd&gt;". The log-on uses a SwyxHelper of its
        /// own for the session's server, so the session's log-on stays as it is; its security
        /// error is answered here and does not end the session. On SUCCESS the user's id follows.
        /// </summary>
        public int AuthenticateUser(SwyxHelper swyxHelper, TcpHelper tcpHelper, string data)
        {
            string error_text = null;
            List<string> lines = new List<string>();
            SwyxHelper.CheckClientVersion1150(swyxHelper.GetAdminFacade());

            SwyxHelper userHelper = new SwyxHelper(swyxHelper.GetSwyxServer(), TcpHelper.GetDataField(data, "Username"), TcpHelper.GetDataField(data, "Password"));
            try
            {
                UserEntry user_entry = userHelper.FindUser(data, ref error_text, "Password");
                if (user_entry != null)
                {
                    lines.Add(string.Format("UserID={0}", user_entry.UserID));
                }
            }
            catch (SWConfigDataSharedLib.Exceptions.SSecurityException exc)
            {
                exc.ToString();
                error_text = "Authentication failed";
            }
            return tcpHelper.WriteStatus(error_text, lines);
        }
    }
}
