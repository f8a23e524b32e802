/*
 * Declares the callback signature that carries line manager events to subscribers.
 */
namespace ClientSdkEvents
{
    public delegate void LineManagerMessageHandler(ClientSdkEventArgs e);
}
