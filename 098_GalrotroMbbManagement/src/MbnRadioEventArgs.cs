/*
 * Immutable event data for a radio event on a native interface. The two-argument constructor
 * leaves EventExArgs null; the three-argument one also stores the extra arguments.
 */
using System;
using MbnApi;

namespace Galrotro.MbbManagement
{
    internal class MbnRadioEventArgs : EventArgs
    {
        public MbnRadioEventArgs(MbnRadioEventType myEvent, IMbnInterface myInterface)
        {
            this.Event = myEvent;
            this.Interface = myInterface;
        }

        public MbnRadioEventArgs(MbnRadioEventType myEvent, IMbnInterface myInterface, MbbEventExArgs eventExArgs)
        {
            this.Event = myEvent;
            this.Interface = myInterface;
            this.EventExArgs = eventExArgs;
        }

        public MbnRadioEventType Event { get; private set; }
        public IMbnInterface Interface { get; private set; }
        public MbbEventExArgs EventExArgs { get; private set; }
    }
}
