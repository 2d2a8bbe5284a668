// Stand-in for the machine's wireless adapter as Windows registers it while it is installed and
// enabled: the adapter that the WLAN service stand-in (wlanapi.c) drives, under the GUID of its one
// interface. The NT service's device manager (024) finds it by its IP interface (Tcpip\Parameters\
// Interfaces, listed by iphlpapi.c) and its network connection key (Connection\PnpInstanceID); the
// program's device manager (009) reads its Enum key and its driver's key under Control\Class and
// takes it for WLAN because the WLAN service lists its GUID. Runs alone as
// `mono out/Galrotro.Win32Stand-in.exe` (as root: it writes HKLM) until it is interrupted.
using System;
using System.Threading;
using Microsoft.Win32;

namespace Galrotro.Win32StandIn
{
    /// <summary>
    /// The stand-in wireless adapter's registry keys.
    /// </summary>
    public static class WlanAdapter
    {
        /// <summary>
        /// The adapter's GUID: INTERFACE_GUID of wlanapi.c.
        /// </summary>
        public const string AdapterGuid = "{9E3A6C1E-7B2D-4E58-A1C4-5D0E8B7F2A61}";

        public const string PnpInstanceId = @"PCI\VEN_8086&DEV_24FD&SUBSYS_00108086&REV_78\4&2A5B1C3D&0&00E0";

        private const string NetClassGuid = "{4D36E972-E325-11CE-BFC1-08002BE10318}";
        private const string DriverInstance = NetClassGuid + @"\0043";
        private const string NetworkClassKey = @"SYSTEM\CurrentControlSet\Control\Network\" + NetClassGuid + @"\" + AdapterGuid;
        private const string EnumKey = @"SYSTEM\CurrentControlSet\Enum\" + PnpInstanceId;
        private const string DriverKey = @"SYSTEM\CurrentControlSet\Control\Class\" + DriverInstance;
        private const string InterfaceKey = @"SYSTEM\CurrentControlSet\Services\Tcpip\Parameters\Interfaces\" + AdapterGuid;

        public static void PlugIn()
        {
            using (RegistryKey connection = Registry.LocalMachine.CreateSubKey(NetworkClassKey + @"\Connection"))
            {
                connection.SetValue("PnpInstanceID", PnpInstanceId);
                connection.SetValue("Name", "Wireless Network Connection");
            }

            using (RegistryKey device = Registry.LocalMachine.CreateSubKey(EnumKey))
            {
                device.SetValue("DeviceDesc", "Stand-in Wireless LAN Adapter");
                device.SetValue("ClassGUID", NetClassGuid);
                device.SetValue("Service", "NETwNs64");
                device.SetValue("Driver", DriverInstance);
            }

            using (RegistryKey driver = Registry.LocalMachine.CreateSubKey(DriverKey))
            {
                driver.SetValue("DriverDesc", "Stand-in Wireless LAN Adapter");
                driver.SetValue("DriverVersion", "15.16.0.2");
                // FILETIME of the driver date: 100-ns ticks since 1601.
                driver.SetValue("DriverDateData", BitConverter.GetBytes(new DateTime(2015, 3, 4).AddYears(-1600).Ticks), RegistryValueKind.Binary);
                driver.SetValue("InfPath", "oem12.inf");
            }

            Registry.LocalMachine.CreateSubKey(InterfaceKey).Close();
        }

        public static void Unplug()
        {
            foreach (string key in new[] { InterfaceKey, NetworkClassKey, EnumKey, DriverKey })
            {
                Registry.LocalMachine.DeleteSubKeyTree(key, false);
            }
        }

        public static int Main()
        {
            PlugIn();
            Console.WriteLine("Galrotro.Win32Stand-in: wireless adapter {0} plugged in", AdapterGuid);
            var stop = new ManualResetEvent(false);
            Console.CancelKeyPress += (sender, e) =>
            {
                e.Cancel = true;
                stop.Set();
            };
            stop.WaitOne();
            Unplug();
            return 0;
        }
    }
}
