/*
 * Exposes a device list as a read-only collection; SetDevices must run before Count or
 * enumeration, since m_Devices is null until then.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Galrotro.DeviceAccess.Interfaces;

namespace Galrotro.DeviceAccess.Internals
{
    class DeviceCollection : IDeviceCollection
    {
        ReadOnlyCollection<IDevice> m_Devices;
        public ReadOnlyCollection<IDevice> Devices
        {
            get
            {
                return m_Devices;
            }
        }
	
        public int Count
        {
            get
            {
                return m_Devices.Count;
            }
        }

        public IEnumerator<IDevice> GetEnumerator()
        {
            foreach (IDevice device in this.m_Devices)
            {
                yield return device;
            }
        }

        public DeviceCollection() { }

        internal void SetDevices(IList<IDevice> Devices)
        {
            // ReadOnlyCollection wraps the given list without copying it, so later changes to that
            // list show through; a null list throws ArgumentNullException.
            this.m_Devices = new ReadOnlyCollection<IDevice>(Devices);
        }
    }
}
