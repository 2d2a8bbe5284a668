using System;
using MbnApi;

namespace Galrotro.MbbManagement
{
    /// <summary>
    /// Carries a vendor-specific event, the operation it came from and its data. EventExArgs is
    /// null for unsolicited notifications.
    /// </summary>
    internal class MbnVendorSpecificEventArgs : EventArgs
    {
        public MbnVendorSpecificEventArgs(MbnVendorSpecificEventType myEvent, IMbnVendorSpecificOperation vendorOperation, Array vendorSpecificData, MbbEventExArgs eventExArgs)
        {
            this.Event = myEvent;
            this.VendorOperation = vendorOperation;
            this.VendorSpecificData = vendorSpecificData;
            this.EventExArgs = eventExArgs;
        }

        public MbnVendorSpecificEventType Event { get; private set; }
        public IMbnVendorSpecificOperation VendorOperation { get; private set; }
        public Array VendorSpecificData { get; private set; }
        public MbbEventExArgs EventExArgs { get; private set; }
    }
}
