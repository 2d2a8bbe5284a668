using System;

namespace QUALALIA.ConnectionServices.InterfaceWrapper.WwanWrapper
{
    /// <summary>
    /// Asks whether a PhonebookEvent with this event should be traced.
    /// </summary>
    public class TraceFilterPbEvtEventArgs : EventArgs
    {
        public TraceFilterPbEvtEventArgs(WanPbEvents pbEvent)
        {
            this.pbEvent = pbEvent;
        }

        public WanPbEvents Event { get { return pbEvent; } }

        private readonly WanPbEvents pbEvent;
    }
}
