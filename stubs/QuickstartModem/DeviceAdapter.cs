// Stand-in for the Quick Start USB router modem: what plugging it in leaves in the registry. The
// modem shows as an RNDIS network adapter; 085's device manager finds it by the adapter's PnP
// instance ID (a UsbRndisxDeviceId of Jalnetia\Quickstartsdk\QuickStartDevices.xml), names it from
// its Enum key and reads the modem's address from the adapter's gateway (DhcpDefaultGateway), which
// here is the address the stand-in serves. The device manager (009) reads the adapter's Enum key
// (class, service, driver) and its driver's key under Control\Class, as Windows leaves them. The NT
// service's device manager (024) finds the modem's USB composite device and its adapter through
// their device interfaces (Control\DeviceClasses) and the composite device's ParentIdPrefix, from
// which Windows builds its interfaces' instance IDs (stubs/win32's setupapi.c and cfgmgr32.c).
using System;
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

        /// <summary>
        /// The PnP instance ID of the USB composite device that the adapter is interface 0 of.
        /// </summary>
        public const string ParentInstanceId = @"USB\VID_12D1&PID_1F01\0123456789ABCDEF";

        /// <summary>
        /// The prefix of the instance part of the composite device's interfaces ("6&amp;1&amp;0&amp;0000").
        /// </summary>
        private const string ParentIdPrefix = "6&1&0";

        /// <summary>
        /// The device interface classes Windows registers for a USB device and for a network adapter
        /// (GUID_DEVINTERFACE_USB_DEVICE, GUID_DEVINTERFACE_NET).
        /// </summary>
        private const string UsbDeviceInterface = "{A5DCBF10-6530-11D2-901F-00C04FB951ED}";
        private const string NetInterface = "{CAC88484-7515-4C03-82E6-71A87ABAC361}";

        private const string NetClassGuid = "{4D36E972-E325-11CE-BFC1-08002BE10318}";
        private const string UsbClassGuid = "{36FC9E60-C465-11CF-8056-444553540000}";
        private const string DriverInstance = NetClassGuid + @"\0042";
        private const string ParentDriverInstance = UsbClassGuid + @"\0042";
        private const string DriverKey = @"SYSTEM\CurrentControlSet\Control\Class\" + DriverInstance;
        private const string ParentDriverKey = @"SYSTEM\CurrentControlSet\Control\Class\" + ParentDriverInstance;
        private const string ParentEnumKey = @"SYSTEM\CurrentControlSet\Enum\" + ParentInstanceId;

        private const string NetworkClassKey = @"SYSTEM\CurrentControlSet\Control\Network\{4D36E972-E325-11CE-BFC1-08002BE10318}\" + AdapterGuid;
        private const string EnumKey = @"SYSTEM\CurrentControlSet\Enum\" + PnpInstanceId;
        private const string InterfaceKey = @"SYSTEM\CurrentControlSet\Services\Tcpip\Parameters\Interfaces\" + AdapterGuid;
        private static readonly string ParentInterfaceKey = DeviceInterfaceKey(UsbDeviceInterface, ParentInstanceId);
        private static readonly string AdapterInterfaceKey = DeviceInterfaceKey(NetInterface, PnpInstanceId);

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
                device.SetValue("ClassGUID", NetClassGuid);
                device.SetValue("Service", "usb_rndisx");
                device.SetValue("Driver", DriverInstance);
            }

            WriteDriver(DriverKey, "Quick Start Remote NDIS based Internet Sharing Device", "netrndis.inf");

            using (RegistryKey parent = Registry.LocalMachine.CreateSubKey(ParentEnumKey))
            {
                parent.SetValue("DeviceDesc", "USB Composite Device");
                parent.SetValue("ClassGUID", UsbClassGuid);
                parent.SetValue("Service", "usbccgp");
                parent.SetValue("Driver", ParentDriverInstance);
                parent.SetValue("ParentIdPrefix", ParentIdPrefix);
            }

            WriteDriver(ParentDriverKey, "USB Composite Device", "usb.inf");

            WriteDeviceInterface(ParentInterfaceKey, ParentInstanceId);
            WriteDeviceInterface(AdapterInterfaceKey, PnpInstanceId);

            using (RegistryKey tcpip = Registry.LocalMachine.CreateSubKey(InterfaceKey))
            {
                tcpip.SetValue("DhcpDefaultGateway", new[] { gatewayAddress }, RegistryValueKind.MultiString);
            }
        }

        /// <summary>
        /// Writes a driver's key under Control\Class as its installation leaves it.
        /// </summary>
        private static void WriteDriver(string key, string description, string infPath)
        {
            using (RegistryKey driver = Registry.LocalMachine.CreateSubKey(key))
            {
                driver.SetValue("DriverDesc", description);
                driver.SetValue("DriverVersion", "6.1.7600.16385");
                // FILETIME of the driver date: 100-ns ticks since 1601.
                driver.SetValue("DriverDateData", BitConverter.GetBytes(new DateTime(2006, 6, 21).AddYears(-1600).Ticks), RegistryValueKind.Binary);
                driver.SetValue("InfPath", infPath);
            }
        }

        /// <summary>
        /// The key of a device's interface: the interface's symbolic link (\\?\USB#...#{class}, '#' for '\') under its class.
        /// </summary>
        private static string DeviceInterfaceKey(string interfaceClass, string instanceId)
        {
            return @"SYSTEM\CurrentControlSet\Control\DeviceClasses\" + interfaceClass + @"\##?#" + instanceId.Replace('\\', '#') + "#" + interfaceClass.ToLowerInvariant();
        }

        /// <summary>
        /// Registers a device's interface as Windows does when the device starts.
        /// </summary>
        private static void WriteDeviceInterface(string key, string instanceId)
        {
            using (RegistryKey deviceInterface = Registry.LocalMachine.CreateSubKey(key))
            {
                deviceInterface.SetValue("DeviceInstance", instanceId);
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
            Registry.LocalMachine.DeleteSubKeyTree(DriverKey, false);
            Registry.LocalMachine.DeleteSubKeyTree(ParentEnumKey, false);
            Registry.LocalMachine.DeleteSubKeyTree(ParentDriverKey, false);
            Registry.LocalMachine.DeleteSubKeyTree(ParentInterfaceKey, false);
            Registry.LocalMachine.DeleteSubKeyTree(AdapterInterfaceKey, false);
        }
    }
}
