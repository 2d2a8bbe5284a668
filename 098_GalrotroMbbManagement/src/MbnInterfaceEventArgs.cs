using System;
using MbnApi;

namespace Galrotro.MbbManagement
{
    /// <summary>
    /// Carries an interface event and the interface it came from. EventExArgs stays null when the
    /// two-argument constructor is used.
    /// </summary>
    internal class MbnInterfaceEventArgs : EventArgs
    {
        public MbnInterfaceEventArgs(MbnInterfaceEventType myEvent, IMbnInterface myInterface)
        {
            this.Event = myEvent;
            this.Interface = myInterface;
        }

        public MbnInterfaceEventArgs(MbnInterfaceEventType myEvent, IMbnInterface myInterface, MbbEventExArgs eventExArgs)
        {
            this.Event = myEvent;
            this.Interface = myInterface;
            this.EventExArgs = eventExArgs;
        }

        public MbnInterfaceEventType Event { get; private set; }
        public IMbnInterface Interface { get; private set; }
        public MbbEventExArgs EventExArgs { get; private set; }
    }
}
