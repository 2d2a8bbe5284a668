namespace MbnHelper
{
    using System;

    /// <summary>
    /// A received message kept in the SMS manager's list: its PDU, its place in the device store
    /// and whether it has been handed out.
    /// </summary>
    internal class MbbSmsIn
    {
        public MbbSmsStatus Status
        {
            get;
            internal set;
        }

        public String PduData
        {
            get;
            internal set;
        }

        public UInt32 DeviceIndex
        {
            get;
            internal set;
        }

        public Boolean Delivered
        {
            get;
            internal set;
        }
    }
}
