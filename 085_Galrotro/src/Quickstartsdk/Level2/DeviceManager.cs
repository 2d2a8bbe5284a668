namespace Quickstartsdk.Level2
{
    using System;
    using System.Collections.Generic;

    using CommonObjects.Level0;

    using global::QuickstartsdkWin32Helper;

    using Microsoft.Win32;

    /// <summary>
    /// This class is responsible for identifying specific device types, known from the API specification, 
    /// where the API does not identify the device type enough to allow the PC to use it.
    /// </summary>
    /// <remarks>
    /// Operates as a static class.
    /// </remarks>
    internal static class DeviceManager
    {
        /// <summary>
        /// Registry path of the network adapter class. Each adapter GUID subkey holds a
        /// "Connection" subkey with the adapter's PnpInstanceID.
        /// </summary>
        private const string NetworkAdapterConnection1 = @"HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\Control\Network\{4D36E972-E325-11CE-BFC1-08002BE10318}";
        private const string NetworkAdapterConnection2 = "Connection";
        private const string ControlClass = @"HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\Control\Class";

        /// <summary>
        /// Fills deviceDescriptions with one entry for each PC network adapter whose PnP instance
        /// ID starts with a known USB/RNDIS ID. The list is cleared first, and it stays empty on
        /// failure. Returns false only when the adapters cannot be listed.
        /// </summary>
        internal static bool GetDeviceDescriptions(IEnumerable<Device> supportedDevices, IList<DeviceDescription> deviceDescriptions)
        {
            deviceDescriptions.Clear();

            IList<string> instanceIds = new List<string>();
            bool success = Utilities.GetNetworkAdapters(instanceIds);
            if (!success)
            {
                return false;
            }

            foreach (string instanceId in instanceIds)
            {
                if (string.IsNullOrEmpty(instanceId))
                {
                    continue;
                }

                // Only the first brace-delimited part of the adapter ID is used. For example,
                // "x{AB-CD}y" yields "{AB-CD}", with braces kept, because the registry subkey name
                // includes them.
                int startBrace = instanceId.IndexOf('{');
                if (startBrace < 0)
                {
                    continue;
                }

                int endBrace = instanceId.IndexOf('}', startBrace + 1);
                if (endBrace < 0)
                {
                    continue;
                }

                string guid = instanceId.Substring(startBrace, (endBrace - startBrace) + 1);

                string pnpInstanceId;
                success = GetPnpInstanceId(guid, out pnpInstanceId);
                if (!success)
                {
                    continue;
                }

                foreach (Device supportedDevice in supportedDevices)
                {
                    // Some devices have no USB/RNDIS device IDs.  Those devices will not appear here.

                    if ((supportedDevice == null) || (supportedDevice.UsbRndisxDeviceIds == null))
                    {
                        continue;
                    }

                    List<string> deviceIds = supportedDevice.UsbRndisxDeviceIds;

                    bool found = false;

                    foreach (string deviceId in deviceIds)
                    {
                        if (string.IsNullOrEmpty(deviceId))
                        {
                            continue;
                        }

                        // A prefix match is used because the instance ID carries an extra suffix
                        // after the USB/RNDIS ID. The comparison ignores case.
                        found = pnpInstanceId.StartsWith(deviceId, StringComparison.OrdinalIgnoreCase);
                        if (found)
                        {
                            break;
                        }
                    }

                    if (found)
                    {
                        DeviceDescription deviceDescription = new DeviceDescription();

                        string deviceInstanceId = pnpInstanceId;
                        deviceDescription.DeviceInstanceId = deviceInstanceId ?? string.Empty;

                        string deviceDesc;
                        string driverName;
                        string friendlyName;
                        success = Utilities.GetDeviceDescDriverFriendlyName(pnpInstanceId, out deviceDesc, out driverName, out friendlyName);
                        // When the device has no friendly name, its device description is used
                        // instead. The success result is not checked here, so both may be null and
                        // end up as an empty string.
                        friendlyName = friendlyName ?? deviceDesc;
                        deviceDescription.FriendlyName = friendlyName ?? string.Empty;

                        // For current Galrotro devices, the device instance ID to independently acquire these device descriptions does not include the IMEI.
                        deviceDescription.Imei = string.Empty;
                        deviceDescription.Manufacturer = supportedDevice.Manufacturer ?? string.Empty;
                        deviceDescription.Model = supportedDevice.Model ?? string.Empty;

                        deviceDescriptions.Add(deviceDescription);

                        // Each adapter is described at most once, by the first supported device
                        // that matches it.
                        break;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Gets a supported device.
        /// </summary>
        /// <param name="supportedDevices">
        /// The list (IEnumerable) of supported devices.  
        /// This value can be a List, a List transformed with a .Where() LINQ function, or an array.
        /// </param>
        /// <param name="parentInstanceId">The device's instance ID.</param>
        /// <param name="supportedDevice">The device description for the device.</param>
        /// <param name="childInstanceId">
        /// The parent and child may be indistinguishable.  
        /// In that case, this value will contain the actual instance ID, while the parent is null.
        /// </param>
        /// <returns>True if success and a device was found.  Otherwise, false.</returns>
        /// <remarks>
        /// We know exactly which device we are connected to if we explicitly select it.
        /// We may need to determine which device we are connected to if an auto-select has taken place.
        /// by looking through the list of supported devices.  This function determines which device (if any)
        /// from the list of supported devices that any of the active PC interfaces is connected to.
        /// </remarks>
        internal static bool GetSupportedDevice(IEnumerable<Device> supportedDevices, string parentInstanceId, out Device supportedDevice, out string childInstanceId)
        {
            // Only parentInstanceId is tested, since the list holds that single entry. On a match
            // the same string comes back as childInstanceId. The order of supportedDevices decides
            // which device wins when several prefixes match.
            supportedDevice = null;
            childInstanceId = null;

            List<string> instanceIds = new List<string>();
            instanceIds.Add(parentInstanceId);

            foreach (Device device in supportedDevices)
            {
                // Any PC will have lots of device interfaces that might match.  
                // Start not by looking for all of those potential matches,
                // but end by finding a match (if any).

                // The Device model object has list of USB RNDIS ID strings, 
                // representing possible devices that we know about due to the relatively new API call "QuickStart.GSMDevice.getAvailableDevices".

                // Some devices have no USB/RNDIS device IDs.  Those devices will not appear here.
                if ((device == null) || (device.UsbRndisxDeviceIds == null))
                {
                    continue;
                }

                List<string> deviceIds = device.UsbRndisxDeviceIds;

                foreach (string deviceId in deviceIds)
                {
                    if (string.IsNullOrEmpty(deviceId))
                    {
                        continue;
                    }

                    foreach (string instanceId in instanceIds)
                    {
                        if (string.IsNullOrEmpty(instanceId))
                        {
                            continue;
                        }

                        bool found = instanceId.StartsWith(deviceId, StringComparison.OrdinalIgnoreCase);
                        if (found)
                        {
                            // Success!

                            supportedDevice = device;
                            childInstanceId = instanceId;
                            return true;
                        }
                    }
                }
            }

            // There might just not be a connection!
            // Or failure could be because the API doesn't support the device, or is out of date.

            return false;
        }

        /// <summary>
        /// Gets a network adapter GUID.
        /// </summary>
        internal static bool GetNetworkAdapterGuid(string deviceInstanceId, out string networkAdapterGuid)
        {
            // Finds the adapter whose registry PnpInstanceID equals deviceInstanceId, ignoring
            // case, and returns its braced GUID. deviceInstanceId must not be null, because Equals
            // is called on it.
            networkAdapterGuid = null;

            IList<string> instanceIds = new List<string>();
            bool success = Utilities.GetNetworkAdapters(instanceIds);
            if (!success)
            {
                return false;
            }

            foreach (string instanceId in instanceIds)
            {
                if (string.IsNullOrEmpty(instanceId))
                {
                    continue;
                }

                int openBrace = instanceId.IndexOf('{');
                if (openBrace < 0)
                {
                    continue;
                }

                int closeBrace = instanceId.IndexOf('}', openBrace + 1);
                if (closeBrace < 0)
                {
                    continue;
                }

                string adapterGuid = instanceId.Substring(openBrace, (closeBrace - openBrace) + 1);

                string pnpInstanceId;
                success = GetPnpInstanceId(adapterGuid, out pnpInstanceId);
                if (!success)
                {
                    continue;
                }

                bool equal = deviceInstanceId.Equals(pnpInstanceId, StringComparison.OrdinalIgnoreCase);
                if (equal)
                {
                    networkAdapterGuid = adapterGuid;
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Get the IP address of the gateway.
        /// </summary>
        /// <param name="networkAdapterGuid">Contains the name of a network adapter.</param>
        /// <param name="gatewayIpAddress">Receives the IP address of the default gateway.</param>
        /// <returns>True if success.  Otherwise, false.</returns>
        internal static bool GetGatewayIpAddress(string networkAdapterGuid, out string gatewayIpAddress)
        {
            bool success = Utilities.GetGatewayIpAddress(networkAdapterGuid, out gatewayIpAddress);
            return success;
        }

        /// <summary>
        /// Always returns a non-null DriverInfo and a non-null friendlyName. If a lookup fails they
        /// keep their defaults: an empty name and an empty DriverInfo.
        /// </summary>
        internal static void GetDriverAndFriendlyName(string deviceInstanceId, out DriverInfo driver, out string friendlyName)
        {
            driver = new DriverInfo();
            friendlyName = string.Empty;

            string deviceDesc;
            string driverName;
            string friendlyNameFromDevice;
            bool success = Utilities.GetDeviceDescDriverFriendlyName(deviceInstanceId, out deviceDesc, out driverName, out friendlyNameFromDevice);
            if (!success)
            {
                return;
            }

            friendlyName = friendlyNameFromDevice ?? deviceDesc;
            friendlyName = friendlyName ?? string.Empty;

            string driverDesc;
            string driverVersion;
            success = GetDriverDescAndVersion(driverName, out driverDesc, out driverVersion);
            if (!success)
            {
                return;
            }

            // The class is set only once both the driver description and version were read, so a
            // partly filled DriverInfo never carries "Net".
            driver.Class = "Net";

            driver.FriendlyName = driverDesc;
            driver.Version = driverVersion;
        }

        /// <summary>
        /// Presence means the device description lookup succeeds for this instance ID. The
        /// description values are ignored.
        /// </summary>
        internal static bool IsDevicePresent(string deviceInstanceId)
        {
            string deviceDesc;
            string driverName;
            string friendlyName;
            bool success = Utilities.GetDeviceDescDriverFriendlyName(deviceInstanceId, out deviceDesc, out driverName, out friendlyName);
            return success;
        }

        /// <summary>
        /// Reads PnpInstanceID under the adapter's Connection key. A missing key or value, an empty
        /// value, or a non-string value all give false, and registry errors are logged instead of
        /// thrown.
        /// </summary>
        private static bool GetPnpInstanceId(string adapterGuid, out string instanceId)
        {
            try
            {
                string key = string.Format("{0}\\{1}\\{2}", NetworkAdapterConnection1, adapterGuid, NetworkAdapterConnection2);
                instanceId = Registry.GetValue(key, "PnpInstanceID", null) as string;
                return !string.IsNullOrEmpty(instanceId);
            }
            catch (Exception exception)
            {
                Logger.LogException(exception);
                instanceId = null;
                return false;
            }
        }

        /// <summary>
        /// driverName is the driver's subkey under the Control\Class key. Both DriverDesc and
        /// DriverVersion must be non-empty for this to succeed.
        /// </summary>
        private static bool GetDriverDescAndVersion(string driverName, out string driverDesc, out string driverVersion)
        {
            try
            {
                string key = string.Format("{0}\\{1}", ControlClass, driverName);
                driverDesc = Registry.GetValue(key, "DriverDesc", null) as string;
                driverVersion = Registry.GetValue(key, "DriverVersion", null) as string;
                bool success = (!string.IsNullOrEmpty(driverDesc) && !string.IsNullOrEmpty(driverVersion));
                return success;
            }
            catch (Exception exception)
            {
                Logger.LogException(exception);
                driverDesc = null;
                driverVersion = null;
                return false;
            }
        }
    }
}
