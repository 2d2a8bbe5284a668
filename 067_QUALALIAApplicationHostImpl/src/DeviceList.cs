/*
 * Wraps a list of device entries; enumerating skips entries flagged ToBeRemoved, while Devices
 * returns the whole list including them.
 */
using System.Collections.Generic;

namespace QUALALIA.ApplicationHost.Impl
{
	internal sealed class DeviceList
	{
		private readonly List<DeviceEntry> devices;

		public IEnumerator<DeviceEntry> GetEnumerator()
		{
			foreach (DeviceEntry de in devices)
			{
				if (!de.ToBeRemoved)
				{
					yield return de;
				}
			}
		}

		internal List<DeviceEntry> Devices { get { return devices; } }

		internal DeviceList(List<DeviceEntry> list)
		{
            // The list is held by reference, so later changes to it by the caller show through.
            devices = list;
		}
	}
}
