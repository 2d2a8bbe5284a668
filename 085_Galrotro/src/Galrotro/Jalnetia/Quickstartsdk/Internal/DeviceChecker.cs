/*
 * Checks whether a network adapter with a given plug-and-play device ID is present by listing
 * every Win32_NetworkAdapter through WMI.
 */
using System;
using System.Management;
using Galrotro.Jalnetia.Quickstartsdk.QuickStartGalrotroApi;

namespace Galrotro.Jalnetia.Quickstartsdk.Internal
{
	internal class DeviceChecker
	{
	    /// <summary>
	    /// Compares with string Equals, which is ordinal and case-sensitive, so the ID must match
	    /// exactly; each adapter's description is written to the console along the way. Any
	    /// exception gives false, as does finding no match, so a null deviceId yields false either
	    /// way.
	    /// </summary>
	    internal bool IsDeviceIn(string deviceId)
	    {
            // Process from WMI class Win32_NetworkAdapter
            using (var networkAdaptersSearcher = new ManagementObjectSearcher("Select * From Win32_NetworkAdapter"))
            {
                try
                {
                  ManagementObjectCollection networkAdapters = networkAdaptersSearcher.Get();
                  foreach (ManagementBaseObject managementObject in networkAdapters)
                  {
                    managementObject.GetPropertyValue("DeviceID");
                    var pnpDeviceId = (string)managementObject.GetPropertyValue("PNPDeviceID");
                    var description = (string)managementObject.GetPropertyValue("Description");
                      Console.WriteLine(description);
                    if ((pnpDeviceId != null ) && deviceId.Equals(pnpDeviceId))
                    {
                        return true;
                    }

                  }
                }
                catch (Exception)
                {
                    return false;
                }
            }
            return false;
	    }
	}
}
