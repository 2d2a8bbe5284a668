using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;
using Microsoft.Win32;

namespace QuickstartsdkWin32Helper
{
    /// <summary>
    /// Network adapters, their default gateways and the device properties of their devices, as the
    /// system keeps them in the registry.
    /// </summary>
    public partial class Utilities
    {
        /// <summary>
        /// Network adapter class of the network configuration: one subkey per adapter, named by the
        /// adapter GUID.
        /// </summary>
        private const String NetworkAdapters = @"SYSTEM\CurrentControlSet\Control\Network\{4D36E972-E325-11CE-BFC1-08002BE10318}";

        /// <summary>
        /// TCP/IP settings of the adapters: one subkey per adapter GUID.
        /// </summary>
        private const String TcpipInterfaces = @"HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\Services\Tcpip\Parameters\Interfaces";

        /// <summary>
        /// Device nodes: one subkey per device instance ID.
        /// </summary>
        private const String DeviceNodes = @"HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\Enum";

        /// <summary>
        /// Gets the network adapters of the system, each by its GUID in braces (beside them the key
        /// holds other subkeys, such as Descriptions).
        /// </summary>
        /// <param name="instanceIds">Collection to store the adapters in; it is cleared first.</param>
        /// <returns><code>true</code> if the adapters are successfully retrieved, <code>false</code> otherwise.</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public static Boolean GetNetworkAdapters(IList<String> instanceIds)
        {
            try
            {
                instanceIds.Clear();

                using(RegistryKey key = Registry.LocalMachine.OpenSubKey(NetworkAdapters))
                {
                    // Without the key the system has no network adapters.
                    if(key == null)
                    {
                        return true;
                    }

                    foreach(String name in key.GetSubKeyNames())
                    {
                        instanceIds.Add(name);
                    }
                }

                return true;
            }
            catch(Exception exception)
            {
                Win32HelperLogger.Log(TraceLevel.Error, exception.ToString());
                instanceIds.Clear();
                return false;
            }
        }

        /// <summary>
        /// Gets the IP address of the default gateway of a network adapter: the one its DHCP server
        /// gave, else the one set by hand.
        /// </summary>
        /// <param name="networkAdapterGuid">GUID of the network adapter, in braces.</param>
        /// <param name="gatewayIpAddress">Variable to write the gateway IP address to; null if there is none.</param>
        /// <returns><code>true</code> if a gateway IP address is found, <code>false</code> otherwise.</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public static Boolean GetGatewayIpAddress(String networkAdapterGuid, out String gatewayIpAddress)
        {
            gatewayIpAddress = null;

            try
            {
                String key = TcpipInterfaces + @"\" + networkAdapterGuid;

                foreach(String valueName in new String[] { "DhcpDefaultGateway", "DefaultGateway" })
                {
                    String[] gateways = Registry.GetValue(key, valueName, null) as String[];

                    if(gateways == null)
                    {
                        continue;
                    }

                    foreach(String gateway in gateways)
                    {
                        if(!String.IsNullOrEmpty(gateway))
                        {
                            gatewayIpAddress = gateway;
                            return true;
                        }
                    }
                }

                return false;
            }
            catch(Exception exception)
            {
                Win32HelperLogger.Log(TraceLevel.Error, exception.ToString());
                gatewayIpAddress = null;
                return false;
            }
        }

        /// <summary>
        /// Gets the device description, the driver (its key under the device class key) and the
        /// friendly name of a device.
        /// </summary>
        /// <param name="instanceId">Device instance ID.</param>
        /// <param name="deviceDesc">Variable to write the device description to; null if it has none.</param>
        /// <param name="driverName">Variable to write the driver to; null if it has none.</param>
        /// <param name="friendlyName">Variable to write the friendly name to; null if it has none.</param>
        /// <returns><code>true</code> if the device is known to the system, <code>false</code> otherwise.</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public static Boolean GetDeviceDescDriverFriendlyName(String instanceId, out String deviceDesc, out String driverName, out String friendlyName)
        {
            deviceDesc = null;
            driverName = null;
            friendlyName = null;

            try
            {
                String key = DeviceNodes + @"\" + instanceId;

                deviceDesc = GetDeviceText(Registry.GetValue(key, "DeviceDesc", null) as String);

                if(deviceDesc == null)
                {
                    return false;
                }

                driverName = Registry.GetValue(key, "Driver", null) as String;
                friendlyName = GetDeviceText(Registry.GetValue(key, "FriendlyName", null) as String);
                return true;
            }
            catch(Exception exception)
            {
                Win32HelperLogger.Log(TraceLevel.Error, exception.ToString());
                deviceDesc = null;
                driverName = null;
                friendlyName = null;
                return false;
            }
        }

        /// <summary>
        /// A device text may be stored with its source ("@file.inf,%name%;text"): the text is the part
        /// after the last semicolon.
        /// </summary>
        private static String GetDeviceText(String value)
        {
            if(value != null && value.StartsWith("@", StringComparison.Ordinal))
            {
                int semicolonIndex = value.LastIndexOf(';');

                if(semicolonIndex >= 0)
                {
                    return value.Substring(semicolonIndex + 1);
                }
            }

            return value;
        }
    }
}
