/*
 * Connects to the TCP endpoint named by "-host" and "-port" on the command line, then loops: it
 * reads data, takes one command at a time from tcpHelper's queue and dispatches it to a handler
 * that writes its own response through the same tcpHelper. swyxHelper is built on first use from
 * the credentials that CMD_CONNECT has stored, and is dropped after a socket or security error so
 * that the next command builds a new one. NotifyHelperObj is handed to the event monitor, and its
 * queued messages are read between reads and replayed as CMD_MONITOREVENT commands. When the loop
 * ends, any active monitor is ended.
 */
using System;
using System.Threading;
using System.Net.Sockets;
namespace VersionCheck
{
    /// <summary>
    /// Runs the command loop over the TCP connection: reads commands, dispatches them and, when the
    /// queue is empty, waits for queued monitor notifications.
    /// </summary>
    public class Main
    {
        /// <summary>
        /// Filled only by ExtractCommandLineArgs; Work connects only when serverIP is non-empty and
        /// serverPort is not 0.
        /// </summary>
        private string serverIP;
        private int serverPort;

        /// <summary>
        /// Set by CmdSetup and read only when swyxHelper is created, so a change after that takes
        /// effect only once the helper has been dropped and rebuilt.
        /// </summary>
        private string swyxServerIp;
        private string swyxUsername;
        private string swyxPassword;

        /// <summary>
        /// Created in Work and used by every command handler to write its response.
        /// </summary>
        private TcpHelper tcpHelper;
        /// <summary>
        /// Stays null until the first command that needs the PBX; it is reset to null after a
        /// SocketException or SSecurityException.
        /// </summary>
        private SwyxHelper swyxHelper;
        /// <summary>
        /// Holds the one active monitor; it is set by CmdStartEventMonitor and cleared by
        /// CmdEndEventMonitor and at the end of Work.
        /// </summary>
        private EventMonitor eventMonitor;
        /// <summary>
        /// The same instance is passed to each EventMonitor made by CmdStartEventMonitor, so
        /// messages that monitor queues are the ones Work picks up with WaitForMessage.
        /// </summary>
        private NotifyHelper NotifyHelperObj;

        public Main()
        {
            // A port of 0 means no "-port" was given, and Work then skips the connection.
            serverPort = 0;
            NotifyHelperObj = new NotifyHelper();
        }


        /// <summary>
        /// Returns the last result. The loop ends on a read error, on CMD_EXIT or CMD_QUIT, on a
        /// handled connection or security error, or when more than 20 seconds have passed since the
        /// last command.
        /// </summary>
        public int Work(string[] args)
        {
            int result;
            string command;
            string data;
            bool quit;
            bool exception_handled;
            bool notification_received;
            int retries;
            bool swyx_object_new;
            bool no_error;
            bool commandFromQueue;
            string receivedMsg = null;
            // Holds the payload of the last notification taken by WaitForMessage until it is
            // replayed as CMD_MONITOREVENT data.
            string notifyData = null;

            result = 0;

            command = "";
            data = command;

            quit = false;
            exception_handled = false;
            notification_received = false;
            commandFromQueue = false;
            // Time of the last handled command or notification; the idle timeout is measured from
            // here.
            DateTime now = DateTime.Now;

            ExtractCommandLineArgs(args);
            // Without a host or port nothing is connected, result stays 0, and only the cleanup
            // after the loop runs.
            if (!string.IsNullOrEmpty(serverIP) && serverPort != 0)
            {
                tcpHelper = new TcpHelper();
                // A nonzero result from the connect or from any later step makes the while
                // condition fail and ends the loop.
                result = tcpHelper.ConnectToTelrilinPro(serverIP, serverPort);
                while (result == 0 && quit == false)
                {
                    result = tcpHelper.ReadData();
                    if (result == 0)
                    {
                        // Returns true and fills command and data only when a complete command is
                        // queued.
                        commandFromQueue = tcpHelper.GetNextCommand(ref command, ref data);
                        // A queued command takes precedence; a pending notification is handled
                        // only when the queue is empty.
                        if (commandFromQueue == true || notification_received == true)
                        {
                            if (commandFromQueue == false)
                            {
                                // The notification is treated as a command from here on, so it
                                // runs through the same dispatch as a received CMD_MONITOREVENT.
                                command = "CMD_MONITOREVENT";
                                data = notifyData;
                                notification_received = false;
                            }
                            // The data is masked in the log whenever it contains "password" in any
                            // case.
                            Console.WriteLine("Command: {0}, Data: {1}", command, (data != null && data.IndexOf("password", StringComparison.OrdinalIgnoreCase) != -1) ? "***" : data);
                            // Upper-casing happens after the log line, so the log shows the
                            // command as received while matching ignores case.
                            command = command.ToUpper();
                            // CMD_EXIT, CMD_CONNECT and CMD_TESTALIVE are handled here without
                            // touching swyxHelper, so they work before any PBX credentials are
                            // set.
                            if (command.CompareTo("CMD_EXIT") == 0)
                            {
                                quit = true;
                            }
                            else if (command.CompareTo("CMD_CONNECT") == 0)
                            {
                                // CmdSetup always returns 0, so a malformed setting never ends the
                                // loop.
                                result = this.CmdSetup(data);
                            }
                            else if (command.CompareTo("CMD_TESTALIVE") == 0)
                            {
                                result = this.CmdTestAlive(data);
                            }
                            else
                            {
                                // Two tries: a socket or security error on a SwyxHelper that was
                                // reused drops it and retries once with a new one. A failure on a
                                // freshly created helper ends the loop.
                                retries = 2;
                                do
                                {
                                    // The flags are reset for each try, so the catch blocks only
                                    // see what happened in this pass.
                                    no_error = false;
                                    swyx_object_new = false;
                                    // Cleared on every try so that only CMD_MONITOREVENT
                                    // suppresses the error response.
                                    exception_handled = false;
                                    try
                                    {
                                        if (swyxHelper == null)
                                        {
                                            this.swyxHelper = new SwyxHelper(this.swyxServerIp, this.swyxUsername, this.swyxPassword);
                                            // Set only after the constructor has returned, so it
                                            // tells the catch blocks whether this try used a
                                            // helper built in this pass.
                                            swyx_object_new = true;
                                        }

                                        // A command name that matches none of these branches
                                        // writes no response, and result keeps its value.
                                        if (command.CompareTo("CMD_GETVERSION") == 0)
                                        {
                                            result = this.CmdGetVersion(data);
                                        }
                                        else if (command.CompareTo("CMD_GETTRUNKS") == 0)
                                        {
                                            result = this.CmdGetTrunks(data);
                                        }
                                        else if (command.CompareTo("CMD_GETPHONEBOOK") == 0)
                                        {
                                            result = this.CmdGetPhonebook(data);
                                        }
                                        else if (command.CompareTo("CMD_GETGLOBALCONFIG") == 0)
                                        {
                                            result = this.CmdGetGlobalConfig(data);
                                        }
                                        else if (command.CompareTo("CMD_RIGHTLIST") == 0)
                                        {
                                            result = this.CmdGetRightList(data);
                                        }
                                        else if (command.CompareTo("CMD_ASSIGNRIGHT") == 0)
                                        {
                                            result = this.CmdAssignRight(data);
                                        }
                                        else if (command.CompareTo("CMD_ASSIGNDURCHWAHL") == 0)
                                        {
                                            result = this.CmdAssignDurchwahl(data);
                                        }
                                        else if (command.CompareTo("CMD_GETUSERDATA") == 0)
                                        {
                                            result = this.CmdGetUserData(data);
                                        }
                                        else if (command.CompareTo("CMD_SETUSERRUL") == 0)
                                        {
                                            result = this.CmdSetUserRUL(data);
                                        }
                                        else if (command.CompareTo("CMD_QUIT") == 0)
                                        {
                                            // CMD_QUIT is matched only after the helper check, so
                                            // it creates a SwyxHelper first when none exists yet.
                                            quit = true;
                                        }
                                        else if (command.CompareTo("CMD_AUTHENTICATEUSER") == 0)
                                        {
                                            result = this.CmdAuthenticateUser(data);
                                        }
                                        else if (command.CompareTo("CMD_ADDUSERTOGROUP") == 0)
                                        {
                                            result = this.CmdAddUserToGroup(data);
                                        }
                                        else if (command.CompareTo("CMD_DELUSERFROMGROUP") == 0)
                                        {
                                            result = this.CmdDelUserFromGroup(data);
                                        }
                                        else if (command.CompareTo("CMD_STARTEVENTMONITOR") == 0)
                                        {
                                            result = this.CmdStartEventMonitor(data);
                                        }
                                        else if (command.CompareTo("CMD_ENDEVENTMONITOR") == 0)
                                        {
                                            result = this.CmdEndEventMonitor(data);
                                        }
                                        else if (command.CompareTo("CMD_TESTEVENTMONITOR") == 0)
                                        {
                                            result = this.CmdTestEventMonitor(data);
                                        }
                                        else if (command.CompareTo("CMD_MONITOREVENT") == 0)
                                        {
                                            // Set before the call, so that a failure while pushing
                                            // a notification writes no error response into the
                                            // stream.
                                            exception_handled = true;
                                            result = this.CmdMonitorEvent(data);
                                        }
                                    }
                                    catch (SocketException exc1)
                                    {
                                        // With a reused helper the error counts as a stale
                                        // connection: no_error is set, so the do-while runs once
                                        // more with a new helper.
                                        if (!swyx_object_new)
                                        {
                                            no_error = true;
                                        }
                                        // The helper is dropped in both cases, so the next try or
                                        // the next command constructs a fresh one.
                                        swyxHelper = null;
                                        if (!no_error)
                                        {
                                            if (exception_handled != true)
                                            {
                                                this.HandleException(exc1);
                                            }
                                            // A failure with a helper built in this pass ends the
                                            // loop after the error response.
                                            quit = true;
                                        }
                                    }
                                    catch (SWConfigDataSharedLib.Exceptions.SSecurityException exc2)
                                    {
                                        if (!swyx_object_new)
                                        {
                                            no_error = true;
                                        }
                                        swyxHelper = null;
                                        if (!no_error)
                                        {
                                            if (exception_handled != true)
                                            {
                                                this.HandleException(exc2);
                                            }
                                            quit = true;
                                        }
                                    }
                                    catch (Exception exc)
                                    {
                                        // Any other error keeps swyxHelper and is not retried;
                                        // result becomes -1 only when HandleException cannot
                                        // write, which ends the loop.
                                        result = 0;
                                        if (exception_handled != true)
                                        {
                                            result = this.HandleException(exc);
                                        }
                                    }
                                    // Starting from 2, at most two passes run: after a
                                    // stale-helper error, retries is 1 and no_error is true, so
                                    // one more pass follows.
                                    retries--;
                                } while (retries > 0 && no_error);
                            }
                            // Only handled commands and notifications reset the idle timer.
                            now = DateTime.Now;
                        }
                    }

                    // This is checked after every read, so data that never completes a command
                    // does not keep the connection open, while any handled command, CMD_TESTALIVE
                    // included, does.
                    if (DateTime.Now.Subtract(now).TotalSeconds > 20)
                    {
                        quit = true;
                    }
                    //no command in queue: wait 20 milliseconds for an incoming notification
                    if (notification_received == false)
                    {
                        // The wait runs only when neither a command was taken nor a notification
                        // is pending, so queued commands are processed back to back without delay.
                        if (commandFromQueue == false)
                        {
                            // This blocks for up to 20 milliseconds, which sets the poll period
                            // between reads.
                            notification_received = NotifyHelperObj.WaitForMessage(20, ref receivedMsg, ref notifyData);
                        }
                    }
                }
            }
            // The monitor is ended on exit so that the line manager user is released; its response
            // write may fail if the connection is already gone, and it throws if the PBX is gone
            // or its helper was dropped after an error.
            Thread.Sleep(100);
            // Copied to a local so that the null check and the call use the same reference.
            EventMonitor localEventMonitor = eventMonitor;
            if (localEventMonitor != null)
            {
                try
                {
                    // EndEventMonitor does not read data, so passing the last command's data here
                    // has no effect.
                    localEventMonitor.EndEventMonitor(swyxHelper, tcpHelper, data);
                }
                catch (Exception exc)
                {
                    exc.ToString();
                }
            }

            eventMonitor = null;
            return result;
        }

        /// <summary>
        /// Reads "-host &lt;ip&gt;" and "-port &lt;n&gt;" in any case. args_count always points one
        /// past array_position. A non-numeric port throws from Convert.ToInt32.
        /// </summary>
        private void ExtractCommandLineArgs(string[] args)
        {
            System.String str_block;
            Int32 read_position;
            Int32 args_count;
            Int32 array_position;

            // Every argument is logged before parsing.
            if (0 < args.Length)
            {
                read_position = 0;
                do
                {
                    Console.WriteLine("ARGS: {0}", args[read_position]);
                    read_position = read_position + 1;
                } while (read_position < args.Length);
            }

            array_position = 0;
            if (0 < args.Length)
            {
                // args_count is the index of a flag's value. For {"-host","h","-port","5000"}:
                // position 0 sets serverIP to "h" and both indexes step twice to 2 and 3; position
                // 2 then sets serverPort to 5000 and the loop ends at 4.
                args_count = 1;
                do
                {
                    str_block = args[array_position].ToLower();
                    // A flag given as the last argument has no value and is skipped; a repeated
                    // flag overwrites the earlier value.
                    if ((str_block.CompareTo("-host") == 0) && (args_count < args.Length))
                    {
                        serverIP = args[args_count];
                        array_position = array_position + 1;
                        args_count = args_count + 1;
                    }
                    else if ((str_block.CompareTo("-port") == 0) && (args_count < args.Length))
                    {
                        serverPort = System.Convert.ToInt32(args[args_count]);
                        array_position = array_position + 1;
                        args_count = args_count + 1;
                    }
                    array_position = array_position + 1;
                    args_count = args_count + 1;
                } while (array_position < args.Length);
            }
        }

        /// <summary>
        /// A failed write returns -1, which makes Work end its loop.
        /// </summary>
        private int CmdTestAlive(string data)
        {
            int counter = 0;
            try
            {
                tcpHelper.WriteStartTestAlive();
                tcpHelper.WriteTestAlive();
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
        /// Takes one "name=value" pair for each command. Names are matched without regard to case;
        /// unknown names and data without '=' are ignored. It always returns 0.
        /// </summary>
        private int CmdSetup(string data)
        {
            string temp;
            string paramDesc;
            Int32 count;

            // The text is split at the first '=' only, so "SwyxPassword=a=b" stores "a=b".
            count = data.IndexOf('=');
            if (count != -1)
            {
                paramDesc = data.Substring(0, count);
                temp = data.Substring(count + 1);
                if (paramDesc.ToLower().CompareTo("swyxserverip") == 0)
                {
                    this.swyxServerIp = temp;
                }
                else if (paramDesc.ToLower().CompareTo("swyxusername") == 0)
                {
                    this.swyxUsername = temp;
                }
                else if (paramDesc.ToLower().CompareTo("swyxpassword") == 0)
                {
                    this.swyxPassword = temp;
                }
            }
            return 0;
        }

        /// <summary>
        /// This and the following handlers each create a new worker object per call, pass the
        /// current swyxHelper and tcpHelper, and return its result to Work, where a nonzero value
        /// ends the loop.
        /// </summary>
        private int CmdGetVersion(string data)
        {
            return new CheckVersion().GetVersion(swyxHelper, tcpHelper);
        }

        private int CmdGetTrunks(string data)
        {
            return new InfoCollect().GetTrunkList(swyxHelper, tcpHelper);
        }

        private int CmdGetPhonebook(string data)
        {
            return new PhonebookCollect().GetPhonebookList(swyxHelper, tcpHelper);
        }

        private int CmdGetGlobalConfig(string data)
        {
            return new SettingsCollect().GetSettings(swyxHelper, tcpHelper);
        }

        private int CmdGetRightList(string data)
        {
            return new RightAssignment().GetRightList(swyxHelper, tcpHelper, data);
        }

        private int CmdAssignRight(string data)
        {
            return new RightAssignment().AssignRight(swyxHelper, tcpHelper, data);
        }

        private int CmdAssignDurchwahl(string data)
        {
            return new DurchwahlAssignment().AssignDurchwahl(swyxHelper, tcpHelper, data);
        }

        private int CmdGetUserData(string data)
        {
            return new PhonebookCollect().GetUserData(swyxHelper, tcpHelper, data);
        }

        private int CmdSetUserRUL(string data)
        {
            return new PhonebookCollect().SetUserRUL(swyxHelper, tcpHelper, data);
        }

        private int CmdAuthenticateUser(string data)
        {
            return new UserAuthentication().AuthenticateUser(swyxHelper, tcpHelper, data);
        }

        private int CmdAddUserToGroup(string data)
        {
            return new GroupManager().AddUserToGroup(swyxHelper, tcpHelper, data);
        }

        private int CmdDelUserFromGroup(string data)
        {
            return new GroupManager().DelUserFromGroup(swyxHelper, tcpHelper, data);
        }

        private int CmdTestEventMonitor(string data)
        {
            // The parameterless constructor is enough here because TestEventMonitor uses neither
            // the notify helper nor the extension map, and the instance is dropped after the call.
            return new EventMonitor().TestEventMonitor(swyxHelper, tcpHelper, data);
        }

        /// <summary>
        /// A second start while a monitor is active is ignored and sends no response.
        /// </summary>
        private int CmdStartEventMonitor(string data)
        {
            // eventMonitor is assigned after StartEventMonitor returns, even when it reported
            // FAILED, so a failed start still blocks later starts until CMD_ENDEVENTMONITOR; if
            // the start throws, eventMonitor stays null.
            EventMonitor localEventMonitor = eventMonitor;
            if (eventMonitor == null)
            {
                localEventMonitor = new EventMonitor(NotifyHelperObj);
                localEventMonitor.StartEventMonitor(swyxHelper, tcpHelper, data);
                eventMonitor = localEventMonitor;
            }
            return 0;
        }

        private int CmdEndEventMonitor(string data)
        {
            // Without an active monitor, nothing is written and no response is sent.
            EventMonitor localEventMonitor = eventMonitor;
            if (localEventMonitor != null)
            {
                localEventMonitor.EndEventMonitor(swyxHelper, tcpHelper, data);
            }
            eventMonitor = null;
            return 0;
        }

        private int CmdMonitorEvent(string data)
        {
            // A throwaway EventMonitor is enough because GetLineStateFromSwyx only uses tcpHelper
            // and data to write the [Notify] block.
            return new EventMonitor().GetLineStateFromSwyx(swyxHelper, tcpHelper, data);
        }


        /// <summary>
        /// Line breaks are replaced with '$' so that the message and type each stay on a single
        /// response line. An SSecurityAccessException adds ";Code=&lt;n&gt;" to the type.
        /// </summary>
        private int HandleException(Exception e)
        {
            string msg;
            string type;
            string detail;
            string resp_line;
            int result = 0;

            detail = "";
            // The type is compared exactly, so a subclass of SSecurityAccessException gets no
            // ";Code=" suffix.
            if (e.GetType() == typeof(SWConfigDataSharedLib.Exceptions.SSecurityAccessException))
            {
                detail = string.Format(";Code={0}", ((SWConfigDataSharedLib.Exceptions.SSecurityAccessException)e).ErrorCode);
            }

            msg = e.Message;
            if (msg == null)
            {
                // Falls back to the full exception text when there is no message.
                msg = e.ToString();
            }
            // "\r\n" is replaced first so that a Windows line break becomes one '$': "a\r\nb"
            // gives "a$b" rather than "a$$b".
            msg = msg.Replace("\r\n", "$");
            msg = msg.Replace("\r", "$");
            msg = msg.Replace("\n", "$");

            type = e.GetType().ToString();
            type = type + detail;
            type = type.Replace("\r\n", "$");
            type = type.Replace("\r", "$");
            type = type.Replace("\n", "$");
            try
            {
                //build the response
                tcpHelper.WriteStart();
                resp_line = "[Response]";
                // Unlike normal responses, the header and every line here go through WriteError.
                tcpHelper.WriteError(resp_line);
                if (!string.IsNullOrEmpty(msg))
                {
                    resp_line = string.Format("ErrorText={0}", msg);
                    tcpHelper.WriteError(resp_line);
                }
                if (!string.IsNullOrEmpty(type))
                {
                    resp_line = string.Format("ErrorType={0}", type);
                    tcpHelper.WriteError(resp_line);
                }
                tcpHelper.WriteEnd();
            }
            catch (Exception exc)
            {
                exc.ToString();
                // -1 is returned to Work, where it ends the loop in the generic catch.
                result = -1;
            }
            return result;
        }
    }
}
