/*
 * Immutable event data for a registration event on a native interface, built the same way as the
 * radio event data. EventExArgs is null unless the three-argument constructor supplied it.
 */
using System;
using MbnApi;

namespace Galrotro.MbbManagement
{
    internal class MbnRegistrationEventArgs : EventArgs
    {
        public MbnRegistrationEventArgs(MbnRegistrationEventType myEvent, IMbnInterface myInterface)
        {
            this.Event = myEvent;
            this.Interface = myInterface;
        }

        public MbnRegistrationEventArgs(MbnRegistrationEventType myEvent, IMbnInterface myInterface, MbbEventExArgs eventExArgs)
        {
            this.Event = myEvent;
            this.Interface = myInterface;
            this.EventExArgs = eventExArgs;
        }

        public MbnRegistrationEventType Event { get; private set; }
        public IMbnInterface Interface { get; private set; }
        public MbbEventExArgs EventExArgs { get; private set; }
    }
}
