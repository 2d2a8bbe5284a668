// Stand-in for the Quick Start USB router modem: what plugging it in leaves in the registry. The
// modem shows as an RNDIS network adapter; 085's device manager finds it by the adapter's PnP
// instance ID (a UsbRndisxDeviceId of Jalnetia\Quickstartsdk\QuickStartDevices.xml), names it from
// its Enum key and reads the modem's address from the adapter's gateway (DhcpDefaultGateway), which
// here is the address the stand-in serves.
using Microsoft.Win32;

namespace QuickstartModem
{
    /// <summary>
    /// The modem's network adapter as Windows registers it while the modem is plugged in.
    /// </summary>
    public static class DeviceAdapter
    {
        /// <summary>
        /// The adapter's GUID.
        /// </summary>
        public const string AdapterGuid = "{6C2F4D2E-6F3B-4C1A-9E51-5A0B1F7D0C11}";

        /// <summary>
        /// The adapter's PnP instance ID: the device of QuickStartDevices.xml, interface 0.
        /// </summary>
        public const string PnpInstanceId = @"USB\VID_12D1&PID_1F01&MI_00\6&1&0&0000";

        private const string NetworkClassKey = @"SYSTEM\CurrentControlSet\Control\Network\{4D36E972-E325-11CE-BFC1-08002BE10318}\" + AdapterGuid;
        private const string EnumKey = @"SYSTEM\CurrentControlSet\Enum\" + PnpInstanceId;
        private const string InterfaceKey = @"SYSTEM\CurrentControlSet\Services\Tcpip\Parameters\Interfaces\" + AdapterGuid;

        /// <summary>
        /// Plugs the modem in: registers its adapter with the gateway address it is served at.
        /// </summary>
        /// <param name="gatewayAddress">the address the client puts in "http://{0}/api/..."</param>
        public static void PlugIn(string gatewayAddress)
        {
            using (RegistryKey connection = Registry.LocalMachine.CreateSubKey(NetworkClassKey + @"\Connection"))
            {
                connection.SetValue("PnpInstanceID", PnpInstanceId);
            }

            using (RegistryKey device = Registry.LocalMachine.CreateSubKey(EnumKey))
            {
                device.SetValue("DeviceDesc", "Quick Start Remote NDIS based Internet Sharing Device");
            }

            using (RegistryKey tcpip = Registry.LocalMachine.CreateSubKey(InterfaceKey))
            {
                tcpip.SetValue("DhcpDefaultGateway", new[] { gatewayAddress }, RegistryValueKind.MultiString);
            }
        }

        /// <summary>
        /// Unplugs the modem: its adapter's keys go.
        /// </summary>
        public static void Unplug()
        {
            Registry.LocalMachine.DeleteSubKeyTree(NetworkClassKey, false);
            Registry.LocalMachine.DeleteSubKeyTree(EnumKey, false);
            Registry.LocalMachine.DeleteSubKeyTree(InterfaceKey, false);
        }
    }
}
