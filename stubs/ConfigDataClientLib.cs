// Stand-in for the PBX's config-data client library; it is not the real library. It holds only
// the members that VersionCheck calls, and answers them from the data of PbxServer.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using SWConfigDataClientLib.Data;
using SWConfigDataClientLib.Proxies.Admin;
using SWConfigDataClientLib.Proxies.PhoneClient;
using SWConfigDataClientLib.Proxies.Users;
using SWConfigDataClientLib.WSAdminFacade;
using SWConfigDataSharedLib.Exceptions;

namespace SWConfigDataSharedLib.Exceptions
{
    public class SConfigDataException : Exception
    {
        public string MessageResource;

        public SConfigDataException(string message, string messageResource) : base(message)
        {
            MessageResource = messageResource;
        }
    }

    public class SSecurityException : Exception
    {
        public SSecurityException(string message) : base(message)
        {
        }
    }

    public class SSecurityAccessException : SSecurityException
    {
        public int ErrorCode;

        public SSecurityAccessException(string message, int errorCode) : base(message)
        {
            ErrorCode = errorCode;
        }
    }
}

namespace SWConfigDataClientLib
{
    public class SProxyObject
    {
        public enum BaseProtocol { HTTP_HTTPS }

        public enum AuthenticationMode { UseFormsAuthentication, UseNTLM }
    }

    /// <summary>
    /// Each facade or enum call opens the server at WSBaseUrl and logs on: forms authentication
    /// with Username and Password, NTLM with the process's user name.
    /// </summary>
    public class LibManager
    {
        /// <summary>
        /// The ErrorCode of an SSecurityAccessException: the user may not use the admin facade.
        /// </summary>
        public const int AccessDeniedErrorCode = 403;

        public SProxyObject.BaseProtocol BaseProtocol;
        public string WSBaseUrl;
        public SProxyObject.AuthenticationMode AuthenticationMode;
        public string Username;
        public string Password;

        public AdminFacade GetAdminFacade()
        {
            return new AdminFacade(LogOn(true));
        }

        public UserEnum GetUserEnum()
        {
            return new UserEnum(LogOn(false));
        }

        public PhoneClientFacade GetPhoneClientFacade()
        {
            return new PhoneClientFacade(LogOn(false));
        }

        private PbxServer LogOn(bool administrator)
        {
            PbxServer server = PbxServer.Open(WSBaseUrl);
            string name = AuthenticationMode == SProxyObject.AuthenticationMode.UseNTLM ? Environment.UserName : Username;
            XElement user = server.LogOn(name, AuthenticationMode == SProxyObject.AuthenticationMode.UseNTLM ? null : Password);
            if (user == null)
            {
                throw new SSecurityException(string.Format("Log-on failed for user '{0}'", name));
            }
            if (administrator && PbxServer.Text(user, "IsAdministrator") != "true")
            {
                throw new SSecurityAccessException(string.Format("User '{0}' is no administrator", name), AccessDeniedErrorCode);
            }
            return server;
        }
    }
}

namespace SWConfigDataClientLib.Data
{
    /// <summary>
    /// The sort order of an enum's query; the stand-in keeps the data's order.
    /// </summary>
    public class OrderByList
    {
    }

    /// <summary>
    /// An entry reads its values from one row of the server's data.
    /// </summary>
    public class SEntry
    {
        internal XElement row;

        internal static List<T> Read<T>(IEnumerable<XElement> rows) where T : SEntry, new()
        {
            return rows.Select(row => new T { row = row }).ToList();
        }

        protected string Text(string column)
        {
            return PbxServer.Text(row, column);
        }

        protected int Number(string column)
        {
            return int.Parse(Text(column));
        }
    }
}

namespace SWConfigDataClientLib.WSAdminFacade
{
    public class TIpPbxProductInformation3
    {
        public string m_sVersionMajor;
        public string m_sVersionMinor;
        public string m_sProdVersion;
    }
}

namespace SWConfigDataClientLib.Proxies.Admin
{
    public class AdminFacade
    {
        /// <summary>
        /// The web-service layer version of this client library.
        /// </summary>
        public const string WSLayerVersion = "1150";

        private readonly PbxServer server;

        internal AdminFacade(PbxServer server)
        {
            this.server = server;
        }

        public void CheckClientVersion()
        {
            if (server.Info("WSLayerVersion") != WSLayerVersion)
            {
                throw new SConfigDataException("The server's web-service layer version differs from the client's", "WSLayerVersionMismatch");
            }
        }

        public TIpPbxProductInformation3 GetProductInfo(out int errorCode)
        {
            errorCode = 0;
            return new TIpPbxProductInformation3
            {
                m_sVersionMajor = server.Info("VersionMajor"),
                m_sVersionMinor = server.Info("VersionMinor"),
                m_sProdVersion = server.Info("ProdVersion")
            };
        }

        public TrunkAdminView1PrimaryCollection GetTrunkAdminView1()
        {
            TrunkAdminView1PrimaryCollection collection = new TrunkAdminView1PrimaryCollection();
            collection.AddRange(SEntry.Read<TrunkAdminView1Entry>(server.Rows("Trunks")));
            return collection;
        }

        public NumberRangeAdminViewPrimaryCollection GetNumberRangeAdminView1()
        {
            NumberRangeAdminViewPrimaryCollection collection = new NumberRangeAdminViewPrimaryCollection();
            collection.AddRange(SEntry.Read<NumberRangeAdminViewEntry>(server.Rows("NumberRanges")));
            return collection;
        }

        public List<GlobalConfigEntry> GetGlobalConfigList()
        {
            return SEntry.Read<GlobalConfigEntry>(server.Rows("GlobalConfig"));
        }

        public List<RightEntry> GetRightList()
        {
            return SEntry.Read<RightEntry>(server.Rows("Rights"));
        }

        public List<RightEntry> GetUserRightList(int userId)
        {
            List<string> rightIds = server.Values("RightID", "UserRights", "UserID", userId);
            return GetRightList().Where(right => rightIds.Contains(right.RightID.ToString())).ToList();
        }

        public void AddUserRight(int userId, int rightId)
        {
            server.Add("UserRights", "UserID", userId, "RightID", rightId);
        }

        public List<GroupEntry> GetGroupList()
        {
            return SEntry.Read<GroupEntry>(server.Rows("Groups"));
        }

        public List<GroupEntry> GetUserGroupList(int userId)
        {
            List<string> groupIds = server.Values("GroupID", "GroupMembers", "UserID", userId);
            return GetGroupList().Where(group => groupIds.Contains(group.GroupID.ToString())).ToList();
        }

        public void AddUserToGroup(int userId, int groupId)
        {
            server.Add("GroupMembers", "GroupID", groupId, "UserID", userId);
        }

        public void DelUserFromGroup(int userId, int groupId)
        {
            server.Rows("GroupMembers", "GroupID", groupId, "UserID", userId).ForEach(server.Remove);
        }

        public List<string> GetUserInternalNumbers(int userId)
        {
            return server.Values("Number", "InternalNumbers", "UserID", userId);
        }

        public void AddUserInternalNumber(int userId, string number)
        {
            server.Add("InternalNumbers", "UserID", userId, "Number", number);
        }

        /// <summary>
        /// The user who holds the internal number, 0 where no user holds it.
        /// </summary>
        public int GetUserIDOfInternalNumber(string number)
        {
            return server.Values("UserID", "InternalNumbers", "Number", number).Select(int.Parse).FirstOrDefault();
        }

        /// <summary>
        /// The number that the user's calls are forwarded to, empty where forwarding is off.
        /// </summary>
        public string GetUserForwardNumber(int userId)
        {
            return server.Values("ForwardNumber", "Users", "UserID", userId).First() ?? "";
        }

        public void SetUserForwardNumber(int userId, string number)
        {
            server.Set(server.Rows("Users", "UserID", userId).First(), "ForwardNumber", number);
        }
    }

    public class TrunkAdminView1PrimaryCollection : List<TrunkAdminView1Entry>
    {
    }

    public class TrunkAdminView1Entry : SEntry
    {
        public string Name { get { return Text("Name"); } }
        public bool IsNameNull { get { return Text("Name") == null; } }
        public string Description { get { return Text("Description"); } }
        public bool IsDescriptionNull { get { return Text("Description") == null; } }
        public string Host { get { return Text("Host"); } }
        public bool IsHostNull { get { return Text("Host") == null; } }
        public string RemoteServer { get { return Text("RemoteServer"); } }
        public bool IsRemoteServerNull { get { return Text("RemoteServer") == null; } }
        public string PortBundleName { get { return Text("PortBundleName"); } }
        public bool IsPortBundleNameNull { get { return Text("PortBundleName") == null; } }
        public int PortID { get { return Number("PortID"); } }
        public bool IsPortIDNull { get { return Text("PortID") == null; } }
        public int PortBundleID { get { return Number("PortBundleID"); } }
        public bool IsPortBundleIDNull { get { return Text("PortBundleID") == null; } }
    }

    public class NumberRangeAdminViewPrimaryCollection : List<NumberRangeAdminViewEntry>
    {
    }

    public class NumberRangeAdminViewEntry : SEntry
    {
        public int PortNumberRangeID { get { return Number("PortNumberRangeID"); } }
        public bool IsPortNumberRangeIDNull { get { return Text("PortNumberRangeID") == null; } }
        public string PortName { get { return Text("PortName"); } }
        public bool IsPortNameNull { get { return Text("PortName") == null; } }
        public int PortID { get { return Number("PortID"); } }
        public bool IsPortIDNull { get { return Text("PortID") == null; } }
        public string PortBundleName { get { return Text("PortBundleName"); } }
        public bool IsPortBundleNameNull { get { return Text("PortBundleName") == null; } }
        public int PortBundleID { get { return Number("PortBundleID"); } }
        public bool IsPortBundleIDNull { get { return Text("PortBundleID") == null; } }
        public string CountryCode { get { return Text("CountryCode"); } }
        public bool IsCountryCodeNull { get { return Text("CountryCode") == null; } }
        public string AreaCode { get { return Text("AreaCode"); } }
        public bool IsAreaCodeNull { get { return Text("AreaCode") == null; } }
        public string HeadNumber { get { return Text("HeadNumber"); } }
        public bool IsHeadNumberNull { get { return Text("HeadNumber") == null; } }
        public string TailNumberStart { get { return Text("TailNumberStart"); } }
        public bool IsTailNumberStartNull { get { return Text("TailNumberStart") == null; } }
        public string TailNumberEnd { get { return Text("TailNumberEnd"); } }
        public bool IsTailNumberEndNull { get { return Text("TailNumberEnd") == null; } }
    }

    public class GlobalConfigEntry : SEntry
    {
        public string Name { get { return Text("Name"); } }
        public string Value { get { return Text("Value"); } }
    }

    public class RightEntry : SEntry
    {
        public int RightID { get { return Number("RightID"); } }
        public string Name { get { return Text("Name"); } }
    }

    public class GroupEntry : SEntry
    {
        public int GroupID { get { return Number("GroupID"); } }
        public string Name { get { return Text("Name"); } }
    }
}

namespace SWConfigDataClientLib.Proxies.Users
{
    public class UserEnum
    {
        private readonly PbxServer server;

        public UserPrimaryCollection PrimaryCollection = new UserPrimaryCollection();

        internal UserEnum(PbxServer server)
        {
            this.server = server;
        }

        /// <summary>
        /// Fills PrimaryCollection with the users whose name equals name, in any case.
        /// </summary>
        public void ExecuteNameFilter(string name, OrderByList orderBy)
        {
            Execute(server.Rows("Users").Where(user => string.Equals(PbxServer.Text(user, "Name"), name, StringComparison.OrdinalIgnoreCase)));
        }

        /// <summary>
        /// Fills PrimaryCollection with every user.
        /// </summary>
        public void ExecuteAll(OrderByList orderBy)
        {
            Execute(server.Rows("Users"));
        }

        private void Execute(IEnumerable<XElement> users)
        {
            PrimaryCollection.Clear();
            PrimaryCollection.AddRange(SEntry.Read<UserEntry>(users));
        }
    }

    public class UserPrimaryCollection : List<UserEntry>
    {
        public List<UserEntry> CreateSortableFilterCollection()
        {
            return new List<UserEntry>(this);
        }
    }

    public class UserEntry : SEntry
    {
        public int UserID { get { return Number("UserID"); } }
        public string Name { get { return Text("Name"); } }
    }
}

namespace SWConfigDataClientLib.Proxies.PhoneClient
{
    public class PhoneClientFacade
    {
        internal readonly PbxServer server;

        internal PhoneClientFacade(PbxServer server)
        {
            this.server = server;
        }

        public int GetMaxNameKeyCount()
        {
            return int.Parse(server.Info("MaxNameKeyCount"));
        }

        public void SetMaxNameKeyCount(int count)
        {
            server.SetInfo("MaxNameKeyCount", count.ToString());
        }

        /// <summary>
        /// The user's name keys 0 to min(count, maximum) - 1, with the stored number and label,
        /// else empty ones.
        /// </summary>
        public SNameKeyList GetNameKeyList(int userId, int count)
        {
            SNameKeyList list = new SNameKeyList(userId);
            for (int index = 0; index < Math.Min(count, GetMaxNameKeyCount()); index++)
            {
                XElement stored = server.Rows("NameKeys", "UserID", userId, "KeyIndex", index).FirstOrDefault();
                list.Add(new SNameKey
                {
                    DialNumber = stored == null ? "" : PbxServer.Text(stored, "DialNumber") ?? "",
                    Label = stored == null ? "" : PbxServer.Text(stored, "Label") ?? ""
                });
            }
            return list;
        }
    }

    public class SNameKeyList : List<SNameKey>
    {
        private readonly int userId;

        internal SNameKeyList(int userId)
        {
            this.userId = userId;
        }

        /// <summary>
        /// Stores the keys of the list in place of the user's keys with the same indexes.
        /// </summary>
        public void UpdateList(PhoneClientFacade facade, bool storeAll)
        {
            for (int index = 0; index < Count; index++)
            {
                facade.server.Rows("NameKeys", "UserID", userId, "KeyIndex", index).ForEach(facade.server.Remove);
                facade.server.Add("NameKeys", "UserID", userId, "KeyIndex", index, "DialNumber", this[index].DialNumber, "Label", this[index].Label);
            }
        }
    }

    public class SNameKey
    {
        public string DialNumber;
        public string Label;
    }
}
