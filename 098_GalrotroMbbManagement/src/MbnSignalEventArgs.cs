using System;
using MbnApi;

namespace Galrotro.MbbManagement
{
    /// <summary>
    /// Carries a signal event and the interface it came from.
    /// </summary>
    internal class MbnSignalEventArgs : EventArgs
    {
        public MbnSignalEventArgs(MbnSignalEventType myEvent, IMbnInterface myInterface)
        {
            this.Event = myEvent;
            this.Interface = myInterface;
        }

        public MbnSignalEventType Event { get; private set; }
        public IMbnInterface Interface { get; private set; }
    }
}
