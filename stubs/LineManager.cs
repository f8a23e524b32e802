// Stand-in for the PBX's line manager COM library (CLMGRLib); it is not the real library. It
// holds only the members that VersionCheck calls, and answers them from the data of PbxServer.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Xml.Linq;
using SWConfigDataClientLib;

namespace CLMGRLib
{
    public delegate void IClientLineMgrEventsPub_PubOnLineMgrNotificationEventHandler(int msg, int param);

    public enum CLMgrNameKeyStates
    {
        NameKeyStateUnknown,
        NameKeyStateLoggedOff,
        NameKeyStateLoggedOn,
        NameKeyStateBusy,
        NameKeyStateAway,
        NameKeyStateDoNotDisturb,
        NameKeyStateNotified
    }

    /// <summary>
    /// The kind of entity that a name key stands for.
    /// </summary>
    public enum __MIDL___MIDL_itf_CLMgr_0000_0048_0035
    {
        CLM_UNKNOWN,
        CLM_USER
    }

    public struct CLMgrQualifiedEntityID
    {
        public __MIDL___MIDL_itf_CLMgr_0000_0048_0035 m_eType;
        public int m_iEntityID;
    }

    public interface ClientLineMgr
    {
        void RegisterUserEx(string server, string site, string user, string password, int autoLogon, int clientType, ref string registeredName);

        void ReleaseUserEx();

        void GetNamekeyStateEx(int index, ref CLMgrNameKeyStates state, ref CLMgrQualifiedEntityID entity);

        event IClientLineMgrEventsPub_PubOnLineMgrNotificationEventHandler PubOnLineMgrNotification;
    }

    public class ClientLineMgrClass : ClientLineMgr
    {
        /// <summary>
        /// The message of a name key state change, as the program's CLMgrMessage numbers it.
        /// </summary>
        public const int NameKeyStateChangedMessage = 1;

        private PbxServer server;
        private int userId;

        /// <summary>
        /// Registers the user at the server (the path of its data); wrong credentials throw.
        /// </summary>
        public void RegisterUserEx(string server, string site, string user, string password, int autoLogon, int clientType, ref string registeredName)
        {
            PbxServer pbx = PbxServer.Open(server);
            XElement entry = pbx.LogOn(user, password ?? "");
            if (entry == null)
            {
                throw new COMException(string.Format("Registration failed for user '{0}'", user));
            }
            this.server = pbx;
            userId = int.Parse(PbxServer.Text(entry, "UserID"));
            registeredName = PbxServer.Text(entry, "Name");
        }

        public void ReleaseUserEx()
        {
            server = null;
        }

        /// <summary>
        /// The state of the user who holds the key's number as an internal number; a number that
        /// no user holds gives an unknown entity and state.
        /// </summary>
        public void GetNamekeyStateEx(int index, ref CLMgrNameKeyStates state, ref CLMgrQualifiedEntityID entity)
        {
            string number = server.Values("DialNumber", "NameKeys", "UserID", userId, "KeyIndex", index).FirstOrDefault() ?? "";
            XElement holder = server.Rows("Users", "UserID", server.Values("UserID", "InternalNumbers", "Number", number).FirstOrDefault() ?? "").FirstOrDefault();
            state = CLMgrNameKeyStates.NameKeyStateUnknown;
            entity = new CLMgrQualifiedEntityID();
            if (holder != null)
            {
                state = Enum.Parse<CLMgrNameKeyStates>("NameKeyState" + (PbxServer.Text(holder, "State") ?? "Unknown"));
                entity.m_eType = __MIDL___MIDL_itf_CLMgr_0000_0048_0035.CLM_USER;
                entity.m_iEntityID = int.Parse(PbxServer.Text(holder, "UserID"));
            }
        }

        /// <summary>
        /// A handler added while a user is registered is called once for each of the user's name
        /// keys, on a thread of its own, with the key's index.
        /// </summary>
        public event IClientLineMgrEventsPub_PubOnLineMgrNotificationEventHandler PubOnLineMgrNotification
        {
            add
            {
                if (value != null && server != null)
                {
                    List<string> keys = server.Values("KeyIndex", "NameKeys", "UserID", userId);
                    Thread thread = new Thread(() => keys.ForEach(key => value(NameKeyStateChangedMessage, int.Parse(key))));
                    thread.IsBackground = true;
                    thread.Start();
                }
            }
            remove
            {
            }
        }
    }
}
