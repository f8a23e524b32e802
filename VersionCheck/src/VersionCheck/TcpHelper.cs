/*
 * A line-oriented text protocol over one TCP connection. ConnectToTelrilinPro opens the socket and
 * chooses the encoding. Each Write method sends one CRLF-terminated line with a RES_ tag and
 * echoes it to the console. ReadData appends pending bytes to receivedData, and GetNextCommand
 * cuts complete lines from it and splits them at ':'. Failures return -1 and leave the exception
 * message in errorText instead of throwing. A successful connect must come first, since enc and
 * networkStream are set only there.
 */
using System;
using System.Linq;
using System.Text;
using System.Net.Sockets;

namespace VersionCheck
{
    public class TcpHelper 
    {
        System.Net.Sockets.TcpClient socket;
        System.Net.Sockets.NetworkStream networkStream;

        string errorText;
        /// <summary>
        /// Decoded text builds up here across ReadData calls; GetNextCommand removes lines from the
        /// front, so a partial line waits until its end arrives.
        /// </summary>
        string receivedData;
        byte[] readBuffer;
        System.Text.Encoding enc;
        public TcpHelper()
        {
            receivedData = "";
            readBuffer = new byte[4096];
        }
        public int ConnectToTelrilinPro(string host, int port)
        {
            int rc = -1;
            try
            {
                socket = new System.Net.Sockets.TcpClient(host, port);
                networkStream = socket.GetStream();
                // Reads and writes time out after 2000 ms; the resulting exceptions are caught by
                // the calling methods.
                networkStream.ReadTimeout = 2000;
                networkStream.WriteTimeout = 2000;

                // ASCII is kept as the fallback if ISO-8859-1 cannot be obtained; either way, each
                // byte maps to one character.
                enc = System.Text.Encoding.ASCII;
                try
                {
                    enc = System.Text.Encoding.GetEncoding("ISO-8859-1");
                }
                catch (Exception ex)
                {
                    ex.ToString();
                }

                // rc is set to 0 only when both the socket and the stream were set up.
                rc = 0;
            }
            catch (Exception ex)
            {
                errorText = ex.Message;
            }
            return rc;
        }

        public int WriteTestAlive()
        {
            int rc = -1;
            try
            {
                // Format has no placeholders here, so it just returns the text.
                string cmd = string.Format("RES_TESTALIVE" + "\r\n");
                byte[] msg = enc.GetBytes(cmd);
                networkStream.Write(msg, 0, msg.Length);
                networkStream.Flush();
                Console.WriteLine("RES_TESTALIVE");
                rc = 0;
            }
            catch (Exception ex)
            {
                errorText = ex.Message;
            }
            return rc;
        }


        public int WriteData(string msg)
        {
            int rc = -1;
            try
            {
                // For example, WriteData("[Trunks]") sends "RES_DATA:[Trunks]\r\n"; unlike
                // WriteEnd, it does not flush.
                string cmd = "RES_DATA" + ":" + msg + "\r\n";
                byte[] msgs = enc.GetBytes(cmd);
                networkStream.Write(msgs, 0, msgs.Length);
                Console.WriteLine("RES_DATA" + ":" + msg);
                rc = 0;
            }
            catch (Exception ex)
            {
                errorText = ex.Message;
            }
            return rc;
        }

        public int WriteError(string error)
        {
            int rc = -1;
            try
            {
                string cmd = "RES_ERROR" + ":" + error + "\r\n";
                byte[] msg = enc.GetBytes(cmd);
                networkStream.Write(msg, 0, msg.Length);
                networkStream.Flush();
                Console.WriteLine("RES_ERROR" + ":" + error);
                rc = 0;
            }
            catch (Exception ex)
            {
                errorText = ex.Message;
            }
            return rc;
        }

        public int WriteStart()
        {
            int rc = -1;
            try
            {
                string cmd = string.Format("RES_START" + "\r\n");

                byte[] msg = enc.GetBytes(cmd);
                networkStream.Write(msg, 0, msg.Length);

                Console.WriteLine("RES_START");
                rc = 0;
            }
            catch (Exception ex)
            {
                errorText = ex.Message;
            }
            return rc;
        }
        public int WriteEnd()
        {
            int rc = -1;
            try
            {
                string cmd = string.Format("RES_END" + "\r\n");
                byte[] msg = enc.GetBytes(cmd);
                networkStream.Write(msg, 0, msg.Length);
                networkStream.Flush();
                Console.WriteLine("RES_END");
                rc = 0;
            }
            catch (Exception ex)
            {
                errorText = ex.Message;
            }
            return rc;
        }

        public int WriteStartNotify()
        {
            int rc = -1;
            try
            {
                string cmd = string.Format("RES_STARTNOTIFY" + "\r\n");
                byte[] msg = enc.GetBytes(cmd);
                networkStream.Write(msg, 0, msg.Length);
                Console.WriteLine("RES_STARTNOTIFY");
                rc = 0;
            }
            catch (Exception ex)
            {
                errorText = ex.Message;
            }
            return rc;
        }
        public int WriteStartTestAlive()
        {
            int rc = -1;
            try
            {
                string cmd = string.Format("RES_STARTTESTALIVE" + "\r\n");
                byte[] msg = enc.GetBytes(cmd);
                networkStream.Write(msg, 0, msg.Length);
                Console.WriteLine("RES_STARTTESTALIVE");
                rc = 0;
            }
            catch (Exception ex)
            {
                errorText = ex.Message;
            }
            return rc;
        }

        // Writes a framed answer: "[Response]", the lines, then error_text, where set, as
        // "RES_ERROR:ErrorText=...".
        public int WriteResponse(System.Collections.Generic.List<string> lines, string error_text)
        {
            int rc = -1;
            try
            {
                // rc reflects only exceptions that reach this catch, such as a null lines list;
                // each inner write handles its own errors, and its result is not read.
                WriteStart();
                WriteData("[Response]");
                foreach (string line in lines)
                {
                    WriteData(line);
                }
                if (!string.IsNullOrEmpty(error_text))
                {
                    WriteError(string.Format("ErrorText={0}", error_text));
                }
                WriteEnd();
                rc = 0;
            }
            catch (Exception ex)
            {
                errorText = ex.Message;
            }
            return rc;
        }

        // Writes a status answer: "Status=SUCCESS" before the lines, or "Status=FAILED" when
        // error_text is set.
        public int WriteStatus(string error_text, System.Collections.Generic.List<string> lines)
        {
            // The caller's list is changed in place. For example, error_text "x" with lines
            // ["A=1"] sends "[Response]", "Status=FAILED", "A=1", then "RES_ERROR:ErrorText=x".
            lines.Insert(0, string.Format("Status={0}", string.IsNullOrEmpty(error_text) ? "SUCCESS" : "FAILED"));
            return WriteResponse(lines, error_text);
        }

        public int ReadData()
        {
            int lenInBytes;
            int rc = -1;
            lenInBytes = 0;
            try
            {
                // The loop reads only while DataAvailable is true, so it does not wait for data;
                // with nothing pending, it returns 0 and leaves receivedData unchanged.
                while (networkStream.DataAvailable && lenInBytes >= 0)
                {
                    lenInBytes = networkStream.Read(readBuffer, 0, readBuffer.Length);
                    if (lenInBytes >= 0)
                    {
                        // Both possible encodings map one byte to one character, so a buffer
                        // boundary never splits a character.
                        receivedData += enc.GetString(readBuffer, 0, lenInBytes);
                    }
                }
                rc = 0;
            }
            catch (Exception ex)
            {
                errorText = ex.Message;
                System.Console.WriteLine("Exception {0}", errorText);
            }
            return rc;
        }

        // If we have received a full line, store it in the parameter <code>cmd</code>
        // and remove it from our <code>receivedData</code>.
        // Return true, if received line is complete.
        // Parse the line for <code>cmd</code> and <code>data</code> respectively.
        // In each case (found or not) we want cmd and data trimmed,
        //		otherwise, e.g. \r is not removed from "connect" command received from client.
        public bool GetNextCommand(ref string cmd, ref string data)
        {
            int index;
            bool retValue = false;
            cmd = string.Empty;
            data = string.Empty;

            // For example, receivedData "Connect: Host=a\r\nNext" yields cmd "Connect" and data
            // "Host=a", and leaves "Next". An empty line still returns true, with cmd "".
            index = receivedData.IndexOf('\n');
            if (index >= 0)  //line detected, might be 0, cmd should not be empty
            {
                cmd = receivedData.Substring(0, index + 1);
                receivedData = receivedData.Substring(index + 1);

                cmd = cmd.Trim();
                index = cmd.IndexOf(':');
                if (index >= 0)
                {
                    data = cmd.Substring(index + 1);
                    cmd = cmd.Substring(0, index).Trim();
                    data = data.Trim();
                    retValue = true;
                }
                else
                {
                    retValue = true;
                }
            }
            return retValue;
        }

        // Returns the value of the field <code>key</code> in command data of the form
        // "Key=Value$Key=Value", trimmed, or null if no field has that key.
        public static string GetDataField(string data, string key)
        {
            string value = null;
            // For example, GetDataField("Username= bob $Pwd=x", "Username") gives "bob". A later
            // field with the same key overwrites an earlier one, so the last match wins.
            foreach (string field in data.Split('$'))
            {
                int index = field.IndexOf('=');
                if (index >= 0 && field.Substring(0, index).Trim() == key)
                {
                    value = field.Substring(index + 1).Trim();
                }
            }
            return value;
        }
    }
}
