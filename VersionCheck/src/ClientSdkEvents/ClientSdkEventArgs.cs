namespace ClientSdkEvents
{
    /// <summary>
    /// The line manager messages that the event monitor tells apart; any other value passes
    /// through as an unnamed CLMgrMessage.
    /// </summary>
    public enum CLMgrMessage
    {
        CLMgrNameKeyStateChangedMessage = 1
    }

    /// <summary>
    /// One line manager message with its parameter, as passed on by ClientSdkEventSink.
    /// </summary>
    public class ClientSdkEventArgs
    {
        public CLMgrMessage Msg;
        public int Param;

        public ClientSdkEventArgs(CLMgrMessage msg, int param)
        {
            Msg = msg;
            Param = param;
        }
    }
}
