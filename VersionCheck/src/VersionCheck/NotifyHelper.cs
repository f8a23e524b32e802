/*
 * A queue of text messages shared between threads and guarded by a lock on the list. Producers
 * call AddMessage. A consumer calls WaitForMessage, which waits up to the timeout only while the
 * queue is empty, then takes the oldest message and splits it at its first ':' into a command and
 * a message.
 */
using System;
using System.Collections.Generic;
using System.Threading;

namespace VersionCheck
{
    public class NotifyHelper
    {
        List<string> NotifyList;

        public NotifyHelper()
        {
            NotifyList = new List<string>();
        }

        public void AddMessage(string msg)
        {
            Monitor.Enter(NotifyList);

            NotifyList.Add(msg);
            // PulseAll wakes every thread blocked in WaitForMessage; each must reacquire the lock
            // before it can check the count.
            Monitor.PulseAll(NotifyList);
            Monitor.Exit(NotifyList);
        }

        public bool WaitForMessage(int timeout_millisecs, ref string cmd, ref string msg)
        {
            int index = 0;
            bool rc = false;
            cmd = string.Empty;
            msg = string.Empty;

            Monitor.Enter(NotifyList);
            if (NotifyList.Count == 0) // wait only if empty
            {
                // Wait releases the lock while waiting and returns on a pulse or on timeout, so
                // the count is checked again because a timeout returns with the list still empty.
                Monitor.Wait(NotifyList, timeout_millisecs);
            }
            if (NotifyList.Count > 0)
            {
                cmd = NotifyList[0];
                NotifyList.RemoveAt(0);
                rc = true;
            }
            Monitor.Exit(NotifyList);

            if (rc == true)
            {
                // split command :message into parts
                index = cmd.IndexOf(':');
                // Without a colon, the whole text stays in cmd untrimmed and msg stays empty;
                // "quit : now" gives cmd "quit" and msg "now".
                if (index >= 0)
                {
                    msg = cmd.Substring(index + 1);
                    cmd = cmd.Substring(0, index).Trim();
                    msg = msg.Trim();
                }
            }
            return rc;
        }
    }
}
