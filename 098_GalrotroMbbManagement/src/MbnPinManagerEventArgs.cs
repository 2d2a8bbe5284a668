/*
 * Immutable event data for a PIN manager event. It carries the event kind, the native PIN manager,
 * its MBN_PIN_INFO and extra event arguments, all fixed by the single constructor.
 */
using System;
using MbnApi;

namespace Galrotro.MbbManagement
{
    internal class MbnPinManagerEventArgs : EventArgs
    {
        public MbnPinManagerEventArgs(MbnPinManagerEventType myEvent, IMbnPinManager pinManager, MBN_PIN_INFO pinInfo, IMbbEventExArgs eventExArgs)
        {
            this.Event = myEvent;
            this.PinManager = pinManager;
            this.PinInfo = pinInfo;
            this.EventExArgs = eventExArgs;
        }

        public MbnPinManagerEventType Event { get; private set; }
        public IMbnPinManager PinManager { get; private set; }
        public MBN_PIN_INFO PinInfo { get; private set; }
        public IMbbEventExArgs EventExArgs { get; private set; }
    }
}
