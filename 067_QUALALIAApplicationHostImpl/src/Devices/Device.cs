/*
 * Fixed description of one device: its DeviceType and a title exposed as Name. Model creates one
 * per RAS device name for its dial-up list, and its SelectedDevice setter refuses these DialUp
 * devices.
 */
using Galrotro.Contracts.Model;
using Galrotro.Data;

namespace QUALALIA.ApplicationHost.Impl.Devices
{
    sealed class Device : IGuiDevice
    {
        private readonly DeviceType deviceType;
        private readonly string title;
        private readonly bool isCurrent;

        public Device(DeviceType deviceType, string title)
        {
            this.deviceType = deviceType;
            this.title = title;
        }

        #region IDevice Members

        public string Name { get { return title; } }
        public DeviceType DeviceType { get { return deviceType; } }        
        public bool IsCurrent { get { return isCurrent; } }
        #endregion
        public override string ToString()
        {
            // Log form of the device, e.g. Name=Modem;Type=DialUp;Current=False.
            return string.Format("Name={0};Type={1};Current={2}", title, deviceType, isCurrent);
        }
    }
}
