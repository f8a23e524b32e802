/*
 * Drives VersionCheck through Session. Each test sends command lines over loopback TCP and
 * compares the answer lines with the sample server's XML data. PbxServer keeps each file's data in
 * memory for the whole test process, keyed by path. For that reason, any test whose commands
 * change data runs on CopyOfSample, so the shared sample stays unchanged for the other tests.
 * Answers are compared after their RES_START and [Response] lines, using the Success and Failed
 * forms.
 */
using System.Collections.Generic;
using System.IO;
using Xunit;

namespace IpPbx.Tests
{
    public class VersionCheckTests
    {
        /// <summary>
        /// The data lines of a command that succeeds and returns nothing more.
        /// </summary>
        private static readonly string[] Success = { "RES_DATA:Status=SUCCESS" };

        /// <summary>
        /// A refused command answers with a status line followed by one error text line.
        /// </summary>
        private static string[] Failed(string error_text)
        {
            return new[] { "RES_DATA:Status=FAILED", "RES_ERROR:ErrorText=" + error_text };
        }

        [Fact]
        public void TestAliveAnswersAndExitOrQuitEndTheProgram()
        {
            // Each end command gets its own session, because the program stops after it. An exit
            // code of 0 is expected both times.
            foreach (string end in new[] { "CMD_EXIT", "CMD_QUIT" })
            {
                using Session session = new Session(Session.SampleServer);
                Assert.Equal(new[] { "RES_STARTTESTALIVE", "RES_TESTALIVE" }, session.Ask("CMD_TESTALIVE"));
                session.Send(end + "\r\n");
                session.AssertEnded();
                Assert.Equal(0, session.Work.Result);
            }
        }

        [Fact]
        public void VersionAndTrunksComeFromTheServer()
        {
            using Session session = new Session(Session.SampleServer);
            Assert.Equal(new[] { "RES_DATA:Version.Major=13", "RES_DATA:Version.Minor=20" }, session.Data("CMD_GETVERSION"));
            // Fields are joined by '$' in the column order of TrunkAdminView1Entry and
            // NumberRangeAdminViewEntry. A null column becomes an empty field. For example,
            // "ISDN$$$$$2$" is the trunk that has only a name and PortID 2.
            Assert.Equal(new[] {
                "RES_DATA:Trunks.Version=1", "RES_DATA:NumberRange.Version=1", "RES_DATA:[Trunks]",
                "RES_DATA:SIP Trunk$Main line$sip.example.net$proxy.example.net$Default$1$1",
                "RES_DATA:ISDN$$$$$2$",
                "RES_DATA:[NumberRange]",
                "RES_DATA:1$SIP Trunk$1$Default$1$49$30$1234$100$299",
                "RES_DATA:2$ISDN$2$$$49$30$5678$0$9" }, session.Data("CMD_GETTRUNKS"));
        }

        [Fact]
        public void PhonebookUserDataAndForwarding()
        {
            using Session session = new Session(Session.CopyOfSample());
            // Each phonebook row is UserID$Name$numbers, with the numbers joined by commas. Lobby
            // holds no number, so it ends in an empty field.
            Assert.Equal(new[] {
                "RES_DATA:Phonebook.Version=1", "RES_DATA:[Phonebook]", "RES_DATA:1$Administrator$100",
                "RES_DATA:2$Anna Berg$201,202", "RES_DATA:3$Ben Roth$203", "RES_DATA:4$Clara Vogt$204",
                "RES_DATA:5$Lobby$" }, session.Data("CMD_GETPHONEBOOK"));
            // The user name is matched ignoring case, so "anna berg" finds Anna Berg.
            Assert.Equal(new[] {
                "RES_DATA:Status=SUCCESS", "RES_DATA:UserID=2", "RES_DATA:Name=Anna Berg", "RES_DATA:Numbers=201,202",
                "RES_DATA:Groups=Sales", "RES_DATA:Rights=Recording", "RES_DATA:RUL=0301234" }, session.Data("CMD_GETUSERDATA:Username=anna berg"));
            Assert.Equal(Success, session.Data("CMD_SETUSERRUL:Username=Anna Berg$RUL=555"));
            Assert.Contains("RES_DATA:RUL=555", session.Data("CMD_GETUSERDATA:Username=Anna Berg"));
            // An empty RUL clears forwarding, and the user data then shows "RUL=" with no value.
            Assert.Equal(Success, session.Data("CMD_SETUSERRUL:Username=Anna Berg$RUL="));
            Assert.Contains("RES_DATA:RUL=", session.Data("CMD_GETUSERDATA:Username=Anna Berg"));
        }

        [Fact]
        public void GlobalConfigListsTheSettings()
        {
            using Session session = new Session(Session.SampleServer);
            Assert.Equal(new[] {
                "RES_DATA:Settings.Version=1", "RES_DATA:[Settings]", "RES_DATA:CountryCode=49", "RES_DATA:AreaCode=30",
                "RES_DATA:PublicAccessPrefix=0", "RES_DATA:MaxCallDuration=240" }, session.Data("CMD_GETGLOBALCONFIG"));
        }

        [Fact]
        public void AssignedRightShowsAsHeld()
        {
            using Session session = new Session(Session.CopyOfSample());
            // Each right row ends in 1 when the user holds the right, else 0. Ben Roth starts out
            // holding only Video.
            Assert.Equal(new[] {
                "RES_DATA:Status=SUCCESS", "RES_DATA:Rights.Version=1", "RES_DATA:[Rights]",
                "RES_DATA:1$Recording$0", "RES_DATA:2$EditPhonebook$0", "RES_DATA:3$Video$1" }, session.Data("CMD_RIGHTLIST:Username=Ben Roth"));
            // Right names are matched ignoring case. The fields may come in any order. Assigning a
            // right the user already holds (Video) still succeeds.
            Assert.Equal(Success, session.Data("CMD_ASSIGNRIGHT:Username=Ben Roth$Right=recording"));
            Assert.Equal(Success, session.Data("CMD_ASSIGNRIGHT:Right=Video$Username=Ben Roth"));
            Assert.Equal(Failed("Could not find right: Flying"), session.Data("CMD_ASSIGNRIGHT:Username=Ben Roth$Right=Flying"));
            Assert.Contains("RES_DATA:1$Recording$1", session.Data("CMD_RIGHTLIST:Username=Ben Roth"));
            // Held rights are listed in the order of the right list, not the order in which they
            // were assigned.
            Assert.Contains("RES_DATA:Rights=Recording,Video", session.Data("CMD_GETUSERDATA:Username=Ben Roth"));
        }

        [Fact]
        public void AssignedDurchwahlShowsAndAHeldNumberIsRefused()
        {
            using Session session = new Session(Session.CopyOfSample());
            Assert.Equal(Success, session.Data("CMD_ASSIGNDURCHWAHL:Username=Lobby$Durchwahl=205"));
            Assert.Equal(Success, session.Data("CMD_ASSIGNDURCHWAHL:Username=Lobby$Durchwahl=205"));
            Assert.Equal(Failed("Number already assigned: 203"), session.Data("CMD_ASSIGNDURCHWAHL:Username=Lobby$Durchwahl=203"));
            Assert.Contains("RES_DATA:Numbers=205", session.Data("CMD_GETUSERDATA:Username=Lobby"));
            Assert.Contains("RES_DATA:5$Lobby$205", session.Data("CMD_GETPHONEBOOK"));
            Assert.Contains("RES_DATA:Numbers=203", session.Data("CMD_GETUSERDATA:Username=Ben Roth"));
        }

        [Fact]
        public void AuthenticationChecksThePasswordAndTheSessionGoesOn()
        {
            using Session session = new Session(Session.SampleServer);
            Assert.Equal(new[] { "RES_DATA:Status=SUCCESS", "RES_DATA:UserID=3" }, session.Data("CMD_AUTHENTICATEUSER:Username=Ben Roth$Password=ben"));
            // A wrong password and an unknown user give the same failure text.
            Assert.Equal(Failed("Authentication failed"), session.Data("CMD_AUTHENTICATEUSER:Username=Ben Roth$Password=admin"));
            Assert.Equal(Failed("Authentication failed"), session.Data("CMD_AUTHENTICATEUSER:Username=Nobody$Password=ben"));
            Assert.Equal(Failed("Invalid parameter"), session.Data("CMD_AUTHENTICATEUSER:Username=Ben Roth"));
            // Failed authentication does not end the session; the next command is still answered.
            Assert.Equal(new[] { "RES_DATA:Version.Major=13", "RES_DATA:Version.Minor=20" }, session.Data("CMD_GETVERSION"));
        }

        [Fact]
        public void GroupMembershipIsAddedOnceAndRemoved()
        {
            using Session session = new Session(Session.CopyOfSample());
            Assert.Equal(Success, session.Data("CMD_ADDUSERTOGROUP:Username=Lobby$Group=Sales"));
            // Group names are matched ignoring case, and the list shows the group's stored name
            // "Support". Adding Sales a second time keeps a single membership.
            Assert.Equal(Success, session.Data("CMD_ADDUSERTOGROUP:Username=Lobby$Group=support"));
            Assert.Equal(Success, session.Data("CMD_ADDUSERTOGROUP:Username=Lobby$Group=Sales"));
            Assert.Contains("RES_DATA:Groups=Sales,Support", session.Data("CMD_GETUSERDATA:Username=Lobby"));
            Assert.Equal(Success, session.Data("CMD_DELUSERFROMGROUP:Username=Lobby$Group=Sales"));
            Assert.Contains("RES_DATA:Groups=Support", session.Data("CMD_GETUSERDATA:Username=Lobby"));
            // Deleting a membership the user does not have is refused.
            Assert.Equal(Failed("User is not a member of group: Sales"), session.Data("CMD_DELUSERFROMGROUP:Username=Lobby$Group=Sales"));
            Assert.Equal(Failed("Could not find group: Nope"), session.Data("CMD_ADDUSERTOGROUP:Username=Lobby$Group=Nope"));
        }

        [Fact]
        public void EventMonitorNotifiesTheStateOfEachExtensionHeldByAUser()
        {
            using Session session = new Session(Session.CopyOfSample());
            Assert.Equal(Success, session.Data("CMD_TESTEVENTMONITOR"));
            // The extension list may hold spaces and empty entries. The test expects one
            // notification for 203 and one for 204, and none for 999. Each notification is a block
            // of its own, ended by RES_END, so it takes its own Read.
            Assert.Equal(Success, session.Data("CMD_STARTEVENTMONITOR:Username=Anna Berg$Password=anna$Extensions=203, ;999,204"));
            List<string> notifications = session.Read();
            notifications.AddRange(session.Read());
            Assert.Equal(new[] {
                "RES_STARTNOTIFY", "RES_DATA:[Notify]", "RES_DATA:Type=State$UserId=3$State=BUSY$Extension=203",
                "RES_STARTNOTIFY", "RES_DATA:[Notify]", "RES_DATA:Type=State$UserId=4$State=AWAY$Extension=204" }, notifications);
            Assert.Equal(Success, session.Data("CMD_ENDEVENTMONITOR"));
        }

        [Fact]
        public void EventMonitorNeedsAKnownUser()
        {
            using Session session = new Session(Session.SampleServer);
            Assert.Equal(Failed("Invalid parameter"), session.Data("CMD_STARTEVENTMONITOR:Password=anna$Extensions=203"));
            // Ending the event monitor succeeds even when none is running.
            Assert.Equal(Success, session.Data("CMD_ENDEVENTMONITOR"));
            Assert.Equal(Failed("Could not find user: Nobody"), session.Data("CMD_STARTEVENTMONITOR:Username=Nobody$Password=x$Extensions=203"));
        }

        [Fact]
        public void EventMonitorStartsAfterAFailedTry()
        {
            // Each case runs with its own fresh copy. A deleted copy cannot serve the second
            // session.
            foreach (bool server_lost in new[] { false, true })
            {
                string copy = Session.CopyOfSample();
                using Session session = new Session(copy);
                if (server_lost)
                {
                    // The first try fails on the dropped server and is retried on the new one.
                    session.Data("CMD_GETVERSION");
                    // PbxServer.Open checks that the file exists before it looks at its cache. So
                    // once the file is deleted, the next open of this path throws SocketException,
                    // even though the data is still cached.
                    File.Delete(copy);
                    session.Send("CMD_CONNECT:swyxserverip=" + Session.CopyOfSample() + "\r\n");
                }
                else
                {
                    // Ben Roth's real password is "ben". A wrong one makes the line manager
                    // registration throw, and the answer names the exception type on its fourth
                    // line.
                    Assert.Equal("RES_ERROR:ErrorType=System.Runtime.InteropServices.COMException", session.Ask("CMD_STARTEVENTMONITOR:Username=Ben Roth$Password=anna$Extensions=999")[3]);
                }
                Assert.Equal(Success, session.Data("CMD_STARTEVENTMONITOR:Username=Ben Roth$Password=ben$Extensions=999"));
            }
        }

        [Fact]
        public void UserCommandsRefuseMissingFieldsAndUnknownUsers()
        {
            using Session session = new Session(Session.SampleServer);
            // Each command lacks a needed field. It may name the field wrongly (User), leave it
            // empty (Right=), or give no fields at all.
            foreach (string command in new[] { "CMD_GETUSERDATA:User=Lobby", "CMD_RIGHTLIST", "CMD_SETUSERRUL:Username=Lobby",
                "CMD_ASSIGNRIGHT:Username=Lobby$Right=", "CMD_ASSIGNDURCHWAHL:Username=Lobby", "CMD_DELUSERFROMGROUP:Group=Sales" })
            {
                Assert.Equal(Failed("Invalid parameter"), session.Data(command));
            }
            Assert.Equal(Failed("Could not find user: Nobody"), session.Data("CMD_SETUSERRUL:Username=Nobody$RUL=1"));
        }

        [Fact]
        public void CommandLinesAreSplitWhereverTheyArrive()
        {
            using Session session = new Session(Session.SampleServer);
            // The command name and the field are matched ignoring case, and spaces around the
            // name, colon, key and value are trimmed. The empty line after the command is skipped.
            // "CMD_TEST" arrives without a line end and must wait to be joined with the "ALIVE"
            // sent next.
            session.Send(" cmd_getUserData : Username = Ben Roth \r\n\r\nCMD_TEST");
            Assert.Contains("RES_DATA:UserID=3", session.Read());
            session.Send("ALIVE\r\n");
            Assert.Equal(new[] { "RES_STARTTESTALIVE", "RES_TESTALIVE" }, session.Read());
        }

        [Fact]
        public void ServerErrorsAreAnsweredAndEndTheProgram()
        {
            string copy = Session.CopyOfSample();
            // Covered cases: wrong password, a user who is not an administrator (error code 403
            // appended), a path with no file, and a file deleted during the session. In the last
            // case an event monitor is also running when the file goes.
            foreach ((string server, string username, string password, string error_type) in new[] {
                (Session.SampleServer, "Administrator", "wrong", "SWConfigDataSharedLib.Exceptions.SSecurityException"),
                (Session.SampleServer, "Ben Roth", "ben", "SWConfigDataSharedLib.Exceptions.SSecurityAccessException;Code=403"),
                (Session.SampleServer + ".missing", "Administrator", "admin", "System.Net.Sockets.SocketException"),
                (copy, "Administrator", "admin", "System.Net.Sockets.SocketException") })
            {
                using Session session = new Session(server, username, password);
                if (server == copy)
                {
                    session.Data("CMD_GETVERSION");
                    Assert.Equal(Success, session.Data("CMD_STARTEVENTMONITOR:Username=Lobby$Password=lobby$Extensions=999"));
                    File.Delete(copy);
                }
                List<string> answer = session.Ask("CMD_GETTRUNKS");
                // An error answer keeps the RES_START framing but marks the [Response] line as
                // RES_ERROR.
                Assert.Equal(new[] { "RES_START", "RES_ERROR:[Response]" }, answer.GetRange(0, 2));
                Assert.Equal("RES_ERROR:ErrorType=" + error_type, answer[3]);
                session.AssertEnded();
            }
        }
    }
}
