using System;

namespace QUALALIA.ConnectionServices.InterfaceWrapper.WwanWrapper
{
    /// <summary>
    /// Asks whether an SmsEvent with this event should be traced.
    /// </summary>
    public class TraceFilterSmsEvtEventArgs : EventArgs
    {
        public TraceFilterSmsEvtEventArgs(WanSmsEvent smsEvent)
        {
            this.smsEvent = smsEvent;
        }

        public WanSmsEvent Event { get { return smsEvent; } }

        private readonly WanSmsEvent smsEvent;
    }
}
