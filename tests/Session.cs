using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Xunit;

namespace IpPbx.Tests
{
    /// <summary>
    /// Stands for the controlling application: listens on 127.0.0.1, runs VersionCheck's Work
    /// against itself and exchanges command and answer lines with it.
    /// </summary>
    internal sealed class Session : IDisposable
    {
        public static readonly string SampleServer = Path.Combine(AppContext.BaseDirectory, "pbx-server.xml");

        private readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        private readonly TcpClient client;
        private readonly StreamReader reader;
        public readonly Task<int> Work;

        /// <summary>
        /// A copy of the sample server's data, for a test that changes it.
        /// </summary>
        public static string CopyOfSample()
        {
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xml");
            File.Copy(SampleServer, path);
            return path;
        }

        public Session(string server, string username = "Administrator", string password = "admin")
        {
            listener.Start();
            string port = ((IPEndPoint)listener.LocalEndpoint).Port.ToString();
            Work = Task.Run(() => new VersionCheck.Main().Work(new[] { "-host", "127.0.0.1", "-PORT", port }));
            client = listener.AcceptTcpClient();
            client.ReceiveTimeout = 10000;
            reader = new StreamReader(client.GetStream(), Encoding.Latin1);
            Send("CMD_CONNECT:swyxserverip=" + server + "\r\nCMD_CONNECT:swyxusername=" + username + "\r\n");
            Send("CMD_CONNECT:SwyxPassword=" + password + "\r\n");
        }

        public void Send(string text)
        {
            byte[] bytes = Encoding.Latin1.GetBytes(text);
            client.GetStream().Write(bytes, 0, bytes.Length);
        }

        /// <summary>
        /// Sends a command line and reads its answer up to RES_END.
        /// </summary>
        public List<string> Ask(string command)
        {
            Send(command + "\r\n");
            return Read();
        }

        public List<string> Read()
        {
            List<string> lines = new List<string>();
            string line;
            while ((line = reader.ReadLine()) != "RES_END")
            {
                Assert.NotNull(line);
                lines.Add(line);
            }
            return lines;
        }

        /// <summary>
        /// Asks and gives the answer's lines after RES_START and [Response].
        /// </summary>
        public List<string> Data(string command)
        {
            List<string> lines = Ask(command);
            Assert.Equal(new[] { "RES_START", "RES_DATA:[Response]" }, lines.GetRange(0, 2));
            return lines.GetRange(2, lines.Count - 2);
        }

        public void AssertEnded()
        {
            Assert.True(Work.Wait(10000), "VersionCheck did not end");
        }

        public void Dispose()
        {
            if (!Work.IsCompleted)
            {
                Send("CMD_EXIT\r\n");
                AssertEnded();
            }
            client.Dispose();
            listener.Stop();
        }
    }
}
