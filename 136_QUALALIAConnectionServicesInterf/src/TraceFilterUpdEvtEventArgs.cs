using System;

namespace QUALALIA.ConnectionServices.InterfaceWrapper.WwanWrapper
{
    /// <summary>
    /// Asks whether this update event should be traced.
    /// </summary>
    public class TraceFilterUpdEvtEventArgs : EventArgs
    {
        public TraceFilterUpdEvtEventArgs(UpdateEvents updEvent)
        {
            this.updEvent = updEvent;
        }

        public UpdateEvents Event { get { return updEvent; } }

        private readonly UpdateEvents updEvent;
    }
}
