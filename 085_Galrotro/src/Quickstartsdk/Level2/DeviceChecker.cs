/*
 * Checks, through a WMI query over all network adapters, whether any adapter's PNP device id
 * equals the given string.
 */
using System;
using System.Management;

namespace Quickstartsdk.Level2
{
	internal class DeviceChecker
	{
		internal bool IsDeviceIn(string deviceId)
		{
			using (ManagementObjectSearcher searcher = new System.Management.ManagementObjectSearcher("Select * From Win32_NetworkAdapter"))
			{
				try
				{
					ManagementObjectCollection moc = searcher.Get();
					foreach (ManagementObject mo in moc)
					{
						// Display selected properties.
						String deviceID = (string)mo.GetPropertyValue("DeviceID");
						String pnpDeviceId = (string)mo.GetPropertyValue("PNPDeviceID");
						String description = (string)mo.GetPropertyValue("Description");
						// Writes each adapter's description to the console as a side effect of the
						// scan.
						Console.WriteLine(description);

						// The comparison is exact and case-sensitive. A null deviceId throws here,
						// and that or any WMI failure ends in false through the catch.
						if (pnpDeviceId != null && deviceId.Equals(pnpDeviceId))
						{
							return true;
						}
					}
				}
				catch (Exception ex)
				{
					return false;
				}
			}

			return false;
		}
	}
}
