/*
 * Adapts a WLAN interface to the IWlanDevice contract. Every property and SetAsDefault forward to
 * the wrapped IWlanInterface; DeviceType alone is fixed to Wlan.
 */
using System;
using Galrotro.Contracts.Model;
using Galrotro.Core.Contracts;
using Galrotro.Data;
using Galrotro.DataAccessor;

namespace QUALALIA.ApplicationHost.Impl.Devices
{
    sealed class WlanDevice : IWlanDevice
    {
        private readonly IWlanInterface wlanInterface;

        public WlanDevice(IWlanInterface wlanInterface)
        {
            this.wlanInterface = wlanInterface;
        }

        public DeviceType DeviceType
        {
            get { return DeviceType.Wlan; }
        }

        public string Name
        {
            get { return wlanInterface.Name; }
        }

        public bool IsCurrent
        {
            get { return wlanInterface.IsDefault; }
        }

        public bool IsEnabled
        {
            get { return wlanInterface.IsEnabled; }
        }

        public void SetAsDefault()
        {
            wlanInterface.SetAsDefault();
        }

        /// <summary>
        /// Reads live values on each call and builds a summary such as
        /// Name=x;Type=Wlan;Current=True.
        /// </summary>
        public override string ToString()
        {
            return String.Format("Name={0};Type={1};Current={2}", Name, DeviceType, IsCurrent);
        }
    }
}
