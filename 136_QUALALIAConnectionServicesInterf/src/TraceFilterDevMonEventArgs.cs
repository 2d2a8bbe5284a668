using System;

namespace QUALALIA.ConnectionServices.InterfaceWrapper.WwanWrapper
{
    /// <summary>
    /// Asks whether DeviceMonitor data of this type should be traced.
    /// </summary>
    public class TraceFilterDevMonEventArgs : EventArgs
    {
        public TraceFilterDevMonEventArgs(DevMonDataType type)
        {
            this.type = type;
        }

        public DevMonDataType Type { get { return type; } }

        private readonly DevMonDataType type;
    }
}
