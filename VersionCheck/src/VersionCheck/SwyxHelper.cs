/*
 * Holds a server address and credentials and builds one LibManager from them on first use; the
 * admin facade and the user enumeration are obtained from it. FindUser looks up a user by the
 * Username field of '$'-separated command data. CheckClientVersion1150 runs the facade's version
 * check and ignores only a version-mismatch error.
 */
using System;
using SWConfigDataClientLib;
using SWConfigDataClientLib.WSAdminFacade;
using SWConfigDataClientLib.Proxies.Admin;

namespace VersionCheck
{
    public class SwyxHelper
    {
        /// <summary>
        /// This is built on the first GetLibManager call and reused by every later call, including
        /// GetAdminFacade and FindUser.
        /// </summary>
        SWConfigDataClientLib.LibManager libManager;

        string swyxServer;
        string swyxUsername;
        string swyxPassword;

        public SwyxHelper(string swyx_server, string swyx_username, string swyx_pwd)
        {
            swyxServer = swyx_server;
            swyxUsername = swyx_username;
            swyxPassword = swyx_pwd;
        }

        public AdminFacade GetAdminFacade()
        {
            LibManager lm = GetLibManager();
            return lm.GetAdminFacade();
        }

        public LibManager GetLibManager()
        {
            if (libManager == null)
            {
                libManager = new LibManager();
                // The server string is used as given for the base URL of the web-service calls.
                libManager.BaseProtocol = SWConfigDataClientLib.SProxyObject.BaseProtocol.HTTP_HTTPS;
                libManager.WSBaseUrl = swyxServer;
                // The authentication mode is chosen only once, when the manager is first built.
                if (!String.IsNullOrEmpty(swyxUsername))
                {
                    // FormsAuthentication, Username and Password can be used
                    libManager.AuthenticationMode = SWConfigDataClientLib.SProxyObject.AuthenticationMode.UseFormsAuthentication;
                    libManager.Username = swyxUsername;
                    libManager.Password = swyxPassword;
                }
                else // empty string: NTLM using Windows credential of current user
                {
                    libManager.AuthenticationMode = SWConfigDataClientLib.SProxyObject.AuthenticationMode.UseNTLM;
                }
            }
            return libManager;
        }

        public string GetSwyxServer()
        {
            return swyxServer;
        }

        public string GetSwyxUsername()
        {
            return swyxUsername;
        }

        public string GetSwyxPassword()
        {
            return swyxPassword;
        }
        /// <summary>
        /// Finds the user named by the "Username" field of data. A missing or empty Username or
        /// required field sets error_text to "Invalid parameter", a name that no user has to
        /// "Could not find user: &lt;name&gt;"; both return null.
        /// </summary>
        public SWConfigDataClientLib.Proxies.Users.UserEntry FindUser(string data, ref string error_text, params string[] required_fields)
        {
            SWConfigDataClientLib.Proxies.Users.UserEntry user_entry = null;
            string username = TcpHelper.GetDataField(data, "Username");
            // Every listed required field is checked the same way as Username, before the server
            // is queried. For example, data "Username=bob$Phone=" with required field "Phone"
            // yields "Invalid parameter".
            if (string.IsNullOrEmpty(username) || Array.Exists(required_fields, field => string.IsNullOrEmpty(TcpHelper.GetDataField(data, field))))
            {
                error_text = "Invalid parameter";
                return null;
            }
            SWConfigDataClientLib.Proxies.Users.UserEnum users_enum = GetLibManager().GetUserEnum();
            users_enum.ExecuteNameFilter(username, new SWConfigDataClientLib.Data.OrderByList());
            // The name filter runs with an empty ordering list; the first entry of the resulting
            // list is taken, even when several users match.
            System.Collections.Generic.List<SWConfigDataClientLib.Proxies.Users.UserEntry> users = users_enum.PrimaryCollection.CreateSortableFilterCollection();
            if (users.Count > 0)
            {
                user_entry = users[0];
            }
            // error_text is left untouched when a user is found.
            if (user_entry == null)
            {
                error_text = string.Format("Could not find user: {0}", username);
            }
            return user_entry;
        }

        public static void CheckClientVersion1150(AdminFacade adminFacade)
        {
            try
            {
                adminFacade.CheckClientVersion();
            }
            catch (SWConfigDataSharedLib.Exceptions.SConfigDataException ex)
            {
                // Only an SConfigDataException whose MessageResource text equals
                // "WSLayerVersionMismatch" is swallowed; CompareTo returns 0 only on equal
                // strings. Other exception types are not caught at all.
                if (ex.MessageResource.ToString().CompareTo("WSLayerVersionMismatch") != 0)
                {
                    // unknown exception, throw it up
                    throw ex;
                }
            }
        }
    }
}
