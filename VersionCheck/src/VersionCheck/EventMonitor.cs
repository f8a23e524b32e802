/*
 * Serves text commands that test, start and end monitoring of name-key states through a line
 * manager COM object, and reports results through a TCP helper. StartEventMonitor parses the
 * request data into a username, a password and an extension list, then looks up the user and
 * registers it on the line manager. It then writes the extensions into the user's name keys,
 * records each key index against its extension in a shared table, and connects an event sink.
 * Name-key change events then flow through OnLineManagerMessage into ExecuteLineState, which reads
 * the key's state and queues a CMD_MONITOREVENT text on the notify helper. EndEventMonitor
 * disconnects the sink and releases the line manager; the Test, Start and End commands each write
 * a [Response] block with a Status line, plus an ErrorText line when an error text is set.
 */
using System;
using System.Linq;

namespace VersionCheck
{
    public class EventMonitor
    {
        /// <summary>
        /// Set by StartEventMonitor and cleared by EndEventMonitor after Disconnect; while
        /// connected it routes line manager events to OnLineManagerMessage.
        /// </summary>
        private ClientSdkEvents.ClientSdkEventSink myEventSink;
        /// <summary>
        /// Line manager shared by Start, End and ExecuteLineState; each Test or Start call replaces
        /// it with a new instance.
        /// </summary>
        private CLMGRLib.ClientLineMgrClass clientLineMgrClass;
        private CLMGRLib.ClientLineMgr lineMgr;
        /// <summary>
        /// Maps a name-key index (int) to the extension text written to that key; only the
        /// NotifyHelper constructor creates it, and ExecuteLineState locks on this table while
        /// reading it.
        /// </summary>
        private System.Collections.Hashtable numindexToExtensionMap;
        /// <summary>
        /// Receives the CMD_MONITOREVENT strings built by ExecuteLineState.
        /// </summary>
        private NotifyHelper NotifyHelperObj;

        /// <summary>
        /// Monitoring needs this constructor, because it creates the index table and sets the
        /// notify target; the parameterless constructor leaves both null.
        /// </summary>
        public EventMonitor(NotifyHelper notify_helper)
        {
            NotifyHelperObj = notify_helper;
            numindexToExtensionMap = new System.Collections.Hashtable();
        }

        public EventMonitor()
        {
        }

        /// <summary>
        /// Checks the client version, creates a line manager without registering any user, stores
        /// it in clientLineMgrClass, and writes a SUCCESS or FAILED response; the data argument is
        /// not read. Returns 0, or -1 when writing the response throws.
        /// </summary>
        public int TestEventMonitor(SwyxHelper swyxHelper, TcpHelper tcpHelper, string data)
        {
            int counter = 0;
            bool operation_successful = false;
            string error_text = null;
            string status;

            string resp_line;
            CLMGRLib.ClientLineMgrClass lineMgr;

            SwyxHelper.CheckClientVersion1150(swyxHelper.GetAdminFacade());

            // instantiate the LineManager
            lineMgr = new CLMGRLib.ClientLineMgrClass();
            clientLineMgrClass = lineMgr;
            if (lineMgr != null)
            {
                operation_successful = true;
            }

            // The response is framed by WriteStart and WriteEnd: [Response], then Status=..., then
            // an optional ErrorText=... line.
            try
            {
                //build the response
                tcpHelper.WriteStart();
                resp_line = "[Response]";
                tcpHelper.WriteData(resp_line);
                if (operation_successful == true)
                {
                    status = "SUCCESS";
                }
                else
                {
                    status = "FAILED";
                }
                resp_line = string.Format("Status={0}", status);
                tcpHelper.WriteData(resp_line);
                if (!string.IsNullOrEmpty(error_text))
                {
                    resp_line = string.Format("ErrorText={0}", error_text);
                    tcpHelper.WriteError(resp_line);
                }
                tcpHelper.WriteEnd();
            }
            catch (Exception exc)
            {
                exc.ToString();
                // Any exception while writing is swallowed; the caller sees only the -1 return.
                counter = -1;
            }

            return counter;
        }

        /// <summary>
        /// Sets up name-key monitoring for one user. For example, data
        /// "Username=u1$Password=pw$Extensions=201,202" yields user u1, password pw and extensions
        /// 201 and 202. Returns 0 once the response is written, or -1 if writing throws; the Status
        /// line carries whether the user was found.
        /// </summary>
        public int StartEventMonitor(SwyxHelper swyxHelper, TcpHelper tcpHelper, string data)
        {
            int counter = 0;
            string error_text = null;
            string[] array_extensions = null;
            bool operation_successful;
            string status;
            string response_line;
            string register_username = null;
            string register_pwd = null;
            string logon_username = null;

            SwyxHelper.CheckClientVersion1150(swyxHelper.GetAdminFacade());

            // A parse failure skips the user lookup entirely and reports "Invalid parameter".
            operation_successful = ExtractStartMonitorData(data, ref logon_username, ref register_pwd, ref array_extensions);
            if (operation_successful)
            {
                // Reset so that only a found user entry turns the result back to success.
                operation_successful = false;
                SWConfigDataClientLib.Proxies.Users.UserEnum users_enum = swyxHelper.GetLibManager().GetUserEnum();
                if (users_enum != null)
                {
                    // Filters users by the logon name and takes the first entry of the filtered
                    // collection; no match leads to "Could not find user".
                    users_enum.ExecuteNameFilter(logon_username, new SWConfigDataClientLib.Data.OrderByList());
                    if (users_enum.PrimaryCollection.CreateSortableFilterCollection().Count > 0)
                    {
                        SWConfigDataClientLib.Proxies.Users.UserEntry user_entry = users_enum.PrimaryCollection.CreateSortableFilterCollection()[0];
                        if (user_entry != null)
                        {
                            int user_id = user_entry.UserID;
                            // Success reflects finding the user; the registration and name-key
                            // steps below do not change it.
                            operation_successful = true;

                            CLMGRLib.ClientLineMgrClass lineMgr;
                            SWConfigDataClientLib.Proxies.PhoneClient.PhoneClientFacade phone_client_facade;
                            int max_keys;
                            int count_keys;
                            SWConfigDataClientLib.Proxies.PhoneClient.SNameKeyList name_key_list_entry;

                            // instantiate the LineManager
                            lineMgr = new CLMGRLib.ClientLineMgrClass();
                            clientLineMgrClass = lineMgr;
                            if (lineMgr != null)
                            {
                                // Registers the logon user, with the password taken from the
                                // request data, on the server given by GetSwyxServer.
                                lineMgr.RegisterUserEx(swyxHelper.GetSwyxServer(), "", logon_username, register_pwd, 1, 1, ref register_username);

                                phone_client_facade = swyxHelper.GetLibManager().GetPhoneClientFacade();
                                // Raises the name-key limit when the request lists more extensions
                                // than it allows, e.g. a limit of 10 with 12 extensions sets it to
                                // 12; the limit is never lowered here.
                                max_keys = array_extensions.Length;
                                if (phone_client_facade.GetMaxNameKeyCount() < max_keys)
                                {
                                    phone_client_facade.SetMaxNameKeyCount(max_keys);
                                }

                                // Requests as many name keys as there are extensions.
                                name_key_list_entry = phone_client_facade.GetNameKeyList(user_id, array_extensions.Length);

                                int name_key_number;
                                count_keys = name_key_list_entry.Count;
                                name_key_number = 0;
                                if (0 < count_keys)
                                {
                                    // Fills keys from index 0 while both lists last, so with 5
                                    // extensions and 3 keys only the first 3 are set and mapped.
                                    while ((name_key_number < array_extensions.Length) && (name_key_number < count_keys))
                                    {
                                        name_key_list_entry[name_key_number].DialNumber = array_extensions[name_key_number];
                                        name_key_list_entry[name_key_number].Label = array_extensions[name_key_number];

                                        //key is name_key_number, and value is the extension
                                        numindexToExtensionMap.Add(name_key_number, array_extensions[name_key_number]);

                                        name_key_number = name_key_number + 1;
                                    }
                                }

                                // Saves the edited dial numbers and labels back through the phone
                                // client facade.
                                name_key_list_entry.UpdateList(phone_client_facade, true);

                                //add the event sink to listen events from line manager
                                myEventSink = new ClientSdkEvents.ClientSdkEventSink();
                                // The sink is connected only after the keys and the table are set
                                // up, so events arriving from now on can find their extensions.
                                myEventSink.Connect(clientLineMgrClass, new ClientSdkEvents.LineManagerMessageHandler(this.OnLineManagerMessage));
                            }
                        }
                    }
                }
                if (!operation_successful)
                {
                    error_text = string.Format("Could not find user: {0}", logon_username);
                }
            }
            else
            {
                error_text = "Invalid parameter";
            }

            try
            {
                //build the response
                tcpHelper.WriteStart();
                response_line = "[Response]";
                tcpHelper.WriteData(response_line);
                if (operation_successful == true)
                {
                    status = "SUCCESS";
                }
                else
                {
                    status = "FAILED";
                }
                response_line = string.Format("Status={0}", status);
                tcpHelper.WriteData(response_line);
                // The error line goes out through WriteError rather than WriteData.
                if (!string.IsNullOrEmpty(error_text))
                {
                    response_line = string.Format("ErrorText={0}", error_text);
                    tcpHelper.WriteError(response_line);
                }
                tcpHelper.WriteEnd();
            }
            catch (Exception exc)
            {
                exc.ToString();
                counter = -1;
            }
            return counter;
        }


        /// <summary>
        /// Disconnects the sink first, so no more events reach OnLineManagerMessage, then releases
        /// the registered user. Status is always SUCCESS, even when no monitor was started.
        /// </summary>
        public int EndEventMonitor(SwyxHelper swyxHelper, TcpHelper tcpHelper, string data)
        {
            int counter = 0;
            string response_line;
            CLMGRLib.ClientLineMgrClass lineMgr;

            SwyxHelper.CheckClientVersion1150(swyxHelper.GetAdminFacade());

            if (myEventSink != null)
            {
                myEventSink.Disconnect();
                myEventSink = null;
            }

            // release the LineManager
            lineMgr = clientLineMgrClass;
            if (lineMgr != null)
            {
                lineMgr.ReleaseUserEx();
                // Clearing the field lets a later End call skip the release.
                clientLineMgrClass = null;
            }

            try
            {
                //build the response
                tcpHelper.WriteStart();
                response_line = "[Response]";
                tcpHelper.WriteData(response_line);
                response_line = string.Format("Status={0}", "SUCCESS");
                tcpHelper.WriteData(response_line);
                tcpHelper.WriteEnd();
            }
            catch (Exception exc)
            {
                exc.ToString();
                counter = -1;
            }
            return counter;
        }

        /// <summary>
        /// Does not query any state itself; it wraps the given data in a [Notify] block with
        /// "Type=State$" in front, e.g. data "X" gives Type=State$X. Returns -1 if writing throws.
        /// </summary>
        public int GetLineStateFromSwyx(SwyxHelper swyxHelper, TcpHelper tcpHelper, string data)
        {
            int counter = 0;
            string resp_line;
            string data_str = string.Format("Type=State${0}", data);

            try
            {
                //build the response
                tcpHelper.WriteStartNotify();
                resp_line = "[Notify]";
                tcpHelper.WriteData(resp_line);
                tcpHelper.WriteData(data_str);
                tcpHelper.WriteEnd();
            }
            catch (Exception exc)
            {
                exc.ToString();
                counter = -1;
            }
            return counter;
        }

        /// <summary>
        /// Maps an extension state to the text used in CMD_MONITOREVENT; UNKNOWN and any value not
        /// listed give "UNKNOWN".
        /// </summary>
        public static string ConvertStateToText(ExtensionState state)
        {
            string read_data;
            read_data = string.Empty;

            switch (state)
            {
                case ExtensionState.LOGGEDOFF:
                    read_data = "LOGGEDOFF";
                    break;
                case ExtensionState.AVAILABLE:
                    read_data = "AVAILABLE";
                    break;
                case ExtensionState.BUSY:
                    read_data = "BUSY";
                    break;
                case ExtensionState.AWAY:
                    read_data = "AWAY";
                    break;
                case ExtensionState.DND:
                    read_data = "DND";
                    break;
                default:
                    read_data = "UNKNOWN";
                    break;
            }
            return read_data;
        }


        /// <summary>
        /// Only name-key state changes trigger a lookup, with e.Param taken as the name-key index;
        /// every other message is only written to the console.
        /// </summary>
        private void OnLineManagerMessage(ClientSdkEvents.ClientSdkEventArgs e)
        {
            switch (e.Msg)
            {
                case ClientSdkEvents.CLMgrMessage.CLMgrNameKeyStateChangedMessage:
                    int num_index;
                    num_index = e.Param;
                    ExecuteLineState(num_index);
                    int msg;
                    msg = (int)e.Msg;
                    Console.WriteLine("Event: {0}, Msg: {1}, Line: {2}", "PubCLMgrNameKeyStateChangedMessage", msg.ToString(), num_index.ToString());
                    break;
                default:
                    int param;
                    int message;
                    param = e.Param;
                    message = (int)e.Msg;
                    Console.WriteLine("Unknown Event: {0}, Msg: {1}, Param: {2}", "CLMgrLineStateChangedMessageEx", message.ToString(), param.ToString());
                    break;
            }
        }

        /// <summary>
        /// Parses from the right: text after "$Extensions=" is the extension list, text between
        /// "$Password=" and that marker is the password, and text after "Username=" in what remains
        /// is the user. The offsets 12, 10 and 9 are the lengths of those markers. For example,
        /// "Username=u1$Password=p$Extensions=201;202" gives u1, p and {201, 202}. Returns true
        /// only when a username was found; without "$Extensions=", or without "$Password=" before
        /// it, no username is read and the result is false.
        /// </summary>
        private bool ExtractStartMonitorData(string data, ref string logon_username, ref string register_pwd, ref string[] array_extensions)
        {
            int position;
            string str_block;
            bool successful;

            logon_username = string.Empty;
            register_pwd = string.Empty;

            position = data.IndexOf("$Extensions=");
            if (position != -1)
            {
                successful = ExtractExtensions(data.Substring(position + 12), ref array_extensions);

                str_block = data.Substring(0, position);

                position = str_block.IndexOf("$Password=");
                if (position != -1)
                {
                    register_pwd = str_block.Substring(position + 10);

                    str_block = str_block.Substring(0, position);

                    position = str_block.IndexOf("Username=");
                    if (position != -1)
                    {
                        logon_username = str_block.Substring(position + 9);
                        str_block = str_block.Substring(0, position);
                    }
                }
                if (!successful) return false;
            }
            successful = !string.IsNullOrEmpty(logon_username);

            return successful;
        }

        /// <summary>
        /// Splits on commas and semicolons, trims each piece, and keeps the non-empty ones in
        /// order, so " 201,,202; " gives {201, 202}. A first pass counts the entries so the array
        /// is sized exactly; with none, the result is an empty array. It returns true in every
        /// case.
        /// </summary>
        private bool ExtractExtensions(string data, ref string[] array_extensions)
        {
            string characters_str;
            string[] data_fields;
            string str_block;
            int read_position;
            int array_positon;
            int data_count;

            characters_str = ",;";
            data_count = 0;
            array_extensions = new string[0];

            data_fields = data.Split(characters_str.ToCharArray());
            for (read_position = 0; read_position < data_fields.Length; read_position++)
            {
                str_block = data_fields[read_position];
                str_block = str_block.Trim();
                if (!string.IsNullOrEmpty(str_block))
                {
                    data_count = data_count + 1;
                }
            }
            if (data_count > 0)
            {
                array_extensions = new string[data_count];
                array_positon = 0;
                for (read_position = 0; (read_position < data_fields.Length) && (array_positon < data_count); read_position++)
                {
                    str_block = data_fields[read_position];
                    str_block = str_block.Trim();
                    if (!string.IsNullOrEmpty(str_block))
                    {
                        array_extensions[array_positon] = str_block;
                        array_positon = array_positon + 1;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Resolves a name-key index to its extension, then reads that key's state from the line
        /// manager. Only user entities with a mapped extension produce a message, and the Notified
        /// state and unlisted states return without sending. The queued text looks like
        /// CMD_MONITOREVENT:UserId=7$State=BUSY$Extension=201. Always returns true.
        /// </summary>
        private bool ExecuteLineState(Int32 numindex)
        {
            CLMGRLib.CLMgrNameKeyStates state;
            CLMGRLib.CLMgrQualifiedEntityID entityId;

            ExtensionState ExtState;
            String send_str;
            String extension;

            extension = null;
            state = default(CLMGRLib.CLMgrNameKeyStates);
            entityId = default(CLMGRLib.CLMgrQualifiedEntityID);
            try {
                // The lock is held only for the table lookup; the line manager call below runs
                // after it is released.
                System.Threading.Monitor.Enter(numindexToExtensionMap);
                if (numindexToExtensionMap.ContainsKey(numindex))
                {
                    extension = (string)numindexToExtensionMap[numindex];
                }                   
            }
            finally { System.Threading.Monitor.Exit(numindexToExtensionMap); }

            // Unmapped indexes leave extension null, so no message is sent.
            if (!string.IsNullOrEmpty(extension))
            {
                clientLineMgrClass.GetNamekeyStateEx(numindex, ref state, ref entityId);
                // Keys whose entity is not a user are ignored.
                if (entityId.m_eType == CLMGRLib.__MIDL___MIDL_itf_CLMgr_0000_0048_0035.CLM_USER)
                {
                    Console.WriteLine("ELS: Extension: {0}, State: {1}, Entity: {2}", extension, state, entityId.m_iEntityID);
                    switch (state)
                    {
                        case CLMGRLib.CLMgrNameKeyStates.NameKeyStateUnknown:
                            ExtState = ExtensionState.UNKNOWN;
                            break;
                        case CLMGRLib.CLMgrNameKeyStates.NameKeyStateLoggedOff:
                            ExtState = ExtensionState.LOGGEDOFF;
                            break;
                        case CLMGRLib.CLMgrNameKeyStates.NameKeyStateLoggedOn:
                            ExtState = ExtensionState.AVAILABLE;
                            break;
                        case CLMGRLib.CLMgrNameKeyStates.NameKeyStateBusy:
                            ExtState = ExtensionState.BUSY;
                            break;
                        case CLMGRLib.CLMgrNameKeyStates.NameKeyStateAway:
                            ExtState = ExtensionState.AWAY;
                            break;
                        case CLMGRLib.CLMgrNameKeyStates.NameKeyStateDoNotDisturb:
                            ExtState = ExtensionState.DND;
                            break;
                        // Notified and any unlisted state leave ExtState unset, so the method
                        // returns before building a message.
                        case CLMGRLib.CLMgrNameKeyStates.NameKeyStateNotified:
                        default:
                            return true;
                    }

                    send_str = String.Format("{0}:UserId={1}$State={2}$Extension={3}",
                        "CMD_MONITOREVENT",
                        entityId.m_iEntityID,
                        ConvertStateToText(ExtState),
                        extension);
                    NotifyHelperObj.AddMessage(send_str);
                }
            }

            return true;
        }
    }
}
