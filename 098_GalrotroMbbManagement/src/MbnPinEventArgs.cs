using System;
using MbnApi;

namespace Galrotro.MbbManagement
{
    /// <summary>
    /// Carries a PIN event with the PIN it concerns and the PIN state reported with it; all four
    /// values are fixed at construction.
    /// </summary>
    internal class MbnPinEventArgs : EventArgs
    {
        public MbnPinEventArgs(MbnPinEventType myEvent, IMbnPin pin, MBN_PIN_INFO pinInfo, MbbEventExArgs eventExArgs)
        {
            this.Event = myEvent;
            this.Pin = pin;
            this.PinInfo = pinInfo;
            this.EventExArgs = eventExArgs;
        }

        public MbnPinEventType Event { get; private set; }
        public IMbnPin Pin { get; private set; }
        public MBN_PIN_INFO PinInfo { get; private set; }
        public MbbEventExArgs EventExArgs { get; private set; }
    }
}
