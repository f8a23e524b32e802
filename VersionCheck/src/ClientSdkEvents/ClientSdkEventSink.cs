using System;
using SWConfigDataClientLib;
using SWConfigDataClientLib.WSAdminFacade;
using SWConfigDataClientLib.Proxies.Admin;
using CLMGRLib;

namespace ClientSdkEvents
{
    /// <summary>
    /// helper to forward the coclass-events as delegate
    /// </summary>
    public class ClientSdkEventSink
    {
        CLMGRLib.ClientLineMgrClass ConnectedLineManager;
        CLMGRLib.IClientLineMgrEventsPub_PubOnLineMgrNotificationEventHandler EventHandler;
        LineManagerMessageHandler LineManagerMessageDelegateOfForm;

        /// <summary>
        /// connect sdk event sink to event handler delegate
        /// </summary>
        /// <param name="lineManager"></param>
        /// <param name="lineManagerMessageDelegateOfForm"></param>
        public void Connect(CLMGRLib.ClientLineMgrClass lineManager, LineManagerMessageHandler lineManagerMessageDelegateOfForm)
        {
            ConnectedLineManager = lineManager;
            LineManagerMessageDelegateOfForm = lineManagerMessageDelegateOfForm;
            // The delegate is kept in EventHandler, so that Disconnect removes the same instance
            // that reaches clmgr_EventSink.
            EventHandler = new CLMGRLib.IClientLineMgrEventsPub_PubOnLineMgrNotificationEventHandler(clmgr_EventSink);
            lineManager.PubOnLineMgrNotification += EventHandler;
        }

        public void Disconnect()
        {
            // Unsubscribe with the same delegate instance that Connect added, or the line manager
            // keeps calling this sink. Calling Disconnect before Connect throws because
            // ConnectedLineManager is still null.
            ConnectedLineManager.PubOnLineMgrNotification -= EventHandler;
            ConnectedLineManager = null;
            LineManagerMessageDelegateOfForm = null;
        }

        /// <summary>
        /// event sink
        /// </summary>
        /// <param name="msg"></param>
        /// <param name="param"></param>
        void clmgr_EventSink(int msg, int param)
        {
            // event message to winform delegate
            if (LineManagerMessageDelegateOfForm != null)
            {
                // The raw int message is cast straight to CLMgrMessage, so values without a named
                // member pass through unchanged.
                LineManagerMessageDelegateOfForm(new ClientSdkEventArgs((CLMgrMessage)msg, param));
            }
        }
    }
}
