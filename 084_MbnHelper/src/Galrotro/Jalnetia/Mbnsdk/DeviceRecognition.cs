/*
 * Finds the serial ports that belong to a mobile broadband adapter and starts the AT command
 * wrapper on them. A static table, built once by the static constructor, maps adapter instance ID
 * prefixes to a sibling search mode. GetModemsAndPorts picks the first entry that matches, asks
 * Win32DeviceProvider for sibling devices, and uses GetPortName to read each sibling's registry
 * entry and sort its port into the modem list or the other-port list. Both lists are static and
 * act as a cache shared by every caller: StartPortWrapper searches only while both are empty,
 * ClearPortsAndModems empties them so the next call searches again, and AddModem can fill them
 * directly.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Microsoft.Win32;
using System.Diagnostics;
using System.Linq;
using Galrotro.Jalnetia.Contracts;
using MbnsdkWin32Helper;
using MbnHelper;

namespace Galrotro.Jalnetia.Mbnsdk
{
    static class DeviceRecognition
    {
        /// <summary>
        /// Registry path under HKEY_LOCAL_MACHINE; GetPortName appends a device instance ID to it
        /// to reach that device's key.
        /// </summary>
        private const string EnumKey = @"SYSTEM\CurrentControlSet\Enum\";

        /// <summary>
        /// Filled once by the static constructor and only read afterwards; entry order matters
        /// because GetModemsAndPorts stops at the first prefix that matches.
        /// </summary>
        private static readonly List<DeviceIdSearchInfo> deviceIdSearchList;

        /// <summary>
        /// Pairs an instance ID prefix with the sibling search mode passed to
        /// Win32DeviceProvider.GetSiblings for adapters whose ID starts with that prefix.
        /// </summary>
        private class DeviceIdSearchInfo
        {
            internal string DeviceId { get; private set; }
            internal Win32DeviceProvider.SiblingSearch Search { get; private set; }

            internal DeviceIdSearchInfo(string deviceId, Win32DeviceProvider.SiblingSearch search)
            {
                DeviceId = deviceId;
                Search = search;
            }
        }

        /// <summary>
        /// Port names found for the adapter, kept between calls; ports found for one device stay in
        /// use for any later device until ClearPortsAndModems runs.
        /// </summary>
        private static List<string> m_modems = new List<string>();
        private static List<string> m_otherPorts = new List<string>();

        internal static void ClearPortsAndModems()
        {
            m_modems.Clear();
            m_otherPorts.Clear();
        }

        /// <summary>
        /// Adds the given ID to the modem list without a registry lookup; a non-empty list makes
        /// the next StartPortWrapper call skip its own search.
        /// </summary>
        internal static void AddModem(string deviceId)
        {
            m_modems.Add(deviceId);
        }

        /// <summary>
        /// Appends to the caller's lists without clearing them, and adds nothing for a null or
        /// empty adapter ID or one that matches no prefix. For example, an ID beginning with
        /// USB\VID_1199&amp;PID_9011&amp;MI_00, in any letter case, matches the second table entry,
        /// and its siblings are fetched with SameDeviceKeys.
        /// </summary>
        private static void GetModemsAndPorts(string networkAdapterInstanceId, List<string> modems, List<string> otherPorts)
        {
            JalnetiaLogger.Log(TraceLevel.Verbose, "GetModemsAndPorts: for adapter {0}", networkAdapterInstanceId);

            if (!string.IsNullOrEmpty(networkAdapterInstanceId))
            {
                foreach (var searchInfo in deviceIdSearchList)
                {
                    if (networkAdapterInstanceId.StartsWith(searchInfo.DeviceId, StringComparison.OrdinalIgnoreCase))
                    {
                        JalnetiaLogger.Log(TraceLevel.Verbose, "GetModemsAndPorts: find siblings with {0} search", searchInfo.Search);

                        // A sibling is kept only if GetPortName yields a port name; siblings of
                        // any other class, or with no port name, are logged and skipped.
                        IEnumerable<string> siblings = Win32DeviceProvider.GetSiblings(networkAdapterInstanceId, searchInfo.Search);
                        foreach (string sibling in siblings)
                        {
                            bool isModem;
                            string portName = GetPortName(sibling, out isModem);
                            if (string.IsNullOrEmpty(portName))
                            {
                                JalnetiaLogger.Log(TraceLevel.Verbose, "GetModemsAndPorts: sibling {0} is not port", sibling);
                            }
                            else
                            {
                                string modemsuffix = string.Empty;
                                if (isModem)
                                {
                                    modemsuffix += @" (MODEM)";
                                    modems.Add(portName);
                                }
                                else
                                {
                                    otherPorts.Add(portName);
                                }

                                JalnetiaLogger.Log(TraceLevel.Verbose, "GetModemsAndPorts: sibling {0} is port ({1}){2}", sibling, portName, modemsuffix);
                            }
                        }

                        // Only the first matching prefix is used, so a shorter prefix earlier in
                        // the table hides any longer one after it.
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Returns null, with isModem false, when the device key, its ClassGUID, its Device
        /// Parameters subkey or its PortName value is missing or not a string, or when the class is
        /// neither of the two accepted GUIDs.
        /// </summary>
        private static string GetPortName(string deviceInstanceId, out bool isModem)
        {
            using (RegistryKey deviceKey = Registry.LocalMachine.OpenSubKey(EnumKey + deviceInstanceId))
            {
                // The out value is set before the first return, so every exit path leaves it
                // assigned.
                isModem = false;

                if (deviceKey == null)
                {
                    return null;
                }

                string classGuid = deviceKey.GetValue("ClassGUID", null) as string;
                if (classGuid == null)
                {
                    return null;
                }

                // Modem or Ports deviceType
                if (classGuid.Equals(@"{4D36E96D-E325-11CE-BFC1-08002BE10318}", StringComparison.OrdinalIgnoreCase))
                {
                    isModem = true;
                }
                else if (!classGuid.Equals(@"{4D36E978-E325-11CE-BFC1-08002BE10318}", StringComparison.OrdinalIgnoreCase))
                {
                    // Any class GUID other than the two compared here, checked without regard to
                    // letter case, means the sibling is not treated as a port.
                    return null;
                }

                // The port name sits in the Device Parameters subkey, one level below the device
                // key, so both keys are opened and disposed by nested using blocks.
                using (RegistryKey deviceParamsKey = deviceKey.OpenSubKey(@"Device Parameters"))
                {
                    if (deviceParamsKey == null)
                    {
                        return null;
                    }
                    string portName = deviceParamsKey.GetValue("PortName", null) as string;
                    return portName;
                }
            }
        }

        /// <summary>
        /// Called once from the static constructor after the list exists; what SameDeviceKeys and
        /// ThreeCharPortBeginning do is decided in Win32DeviceProvider.
        /// </summary>
        private static void GenerateDeviceIdSearchList()
        {
            deviceIdSearchList.Add(new DeviceIdSearchInfo(@"USB\VID_12D1&SUBCLASS_01&PROT_37", Win32DeviceProvider.SiblingSearch.SameDeviceKeys)); // Galvorio E173u
            deviceIdSearchList.Add(new DeviceIdSearchInfo(@"USB\VID_1199&PID_9011&MI_00", Win32DeviceProvider.SiblingSearch.SameDeviceKeys));
            deviceIdSearchList.Add(new DeviceIdSearchInfo(@"USBCDCECM\VID_04E8&PID_6872&MI_06", Win32DeviceProvider.SiblingSearch.SameDeviceKeys));      // Samsung - B3
            deviceIdSearchList.Add(new DeviceIdSearchInfo(@"USB\VID_05C6&PID_920D&MI_00", Win32DeviceProvider.SiblingSearch.SameDeviceKeys));           // Qualcomm LWMC - UC15 and B3
            deviceIdSearchList.Add(new DeviceIdSearchInfo(@"USB\VID_1199&PID_68A2&MI_08", Win32DeviceProvider.SiblingSearch.SameDeviceKeys));
            deviceIdSearchList.Add(new DeviceIdSearchInfo(@"USB\VID_12D1&PID_1487&MI_05", Win32DeviceProvider.SiblingSearch.SameDeviceKeys));
            deviceIdSearchList.Add(new DeviceIdSearchInfo(@"USB\VID_12D1&PID_1488&MI_05", Win32DeviceProvider.SiblingSearch.SameDeviceKeys));           // E3276
            deviceIdSearchList.Add(new DeviceIdSearchInfo(@"USB\VID_05C6&PID_9205&MI_00", Win32DeviceProvider.SiblingSearch.SameDeviceKeys));           // Qualcomm LWMC - MC791
            deviceIdSearchList.Add(new DeviceIdSearchInfo(@"USB\VID_0BDB&PID_1917&REV_0000&MI_06&OS_NT&WWAN", Win32DeviceProvider.SiblingSearch.ThreeCharPortBeginning)); // Ericsson F5321gw
            deviceIdSearchList.Add(new DeviceIdSearchInfo(@"USB\VID_0BDB&PID_190A&REV_0000&MI_06&OS_NT&WWAN", Win32DeviceProvider.SiblingSearch.ThreeCharPortBeginning)); // Ericsson F5521gw
            deviceIdSearchList.Add(new DeviceIdSearchInfo(@"USB\VID_0BDB&PID_1904&REV_0000&MI_06&OS_NT&WWAN", Win32DeviceProvider.SiblingSearch.ThreeCharPortBeginning)); // Ericsson H5321gw
            deviceIdSearchList.Add(new DeviceIdSearchInfo(@"USB\VID_0BDB&PID_190D&REV_0000&MI_06&OS_NT&WWAN", Win32DeviceProvider.SiblingSearch.ThreeCharPortBeginning)); // Ericsson H5624
            deviceIdSearchList.Add(new DeviceIdSearchInfo(@"USB\VID_0BDB&PID_1911&REV_0000&MI_06&OS_NT&WWAN", Win32DeviceProvider.SiblingSearch.ThreeCharPortBeginning)); // Ericsson F5621gw
            deviceIdSearchList.Add(new DeviceIdSearchInfo(@"USBCDCECM\VID_04E8&PID_6906&MI_06", Win32DeviceProvider.SiblingSearch.ThreeCharPortBeginning));    // Samsung 3G - B10
            deviceIdSearchList.Add(new DeviceIdSearchInfo(@"USB\VID_19D2&PID_1018&MI_03", Win32DeviceProvider.SiblingSearch.SameDeviceKeys));          // Sprint USB598L
            deviceIdSearchList.Add(new DeviceIdSearchInfo(@"USB\VID_413C&PID_8147&REV_0000&MI_07&OS_NT&WWAN", Win32DeviceProvider.SiblingSearch.ThreeCharPortBeginning)); // DELL Wireless 5570
            deviceIdSearchList.Add(new DeviceIdSearchInfo(@"D554CR\{B05CEDB2-6D9B-4B6E-BEBC-A747A3E13AD5}", Win32DeviceProvider.SiblingSearch.ThreeCharPortBeginning));  // DELL - Qualcomm GOBI3K - Galrotro R219
            deviceIdSearchList.Add(new DeviceIdSearchInfo(@"USB\VID_413C&PID_818D&REV_0000&MI_06&OS_NT&WWAN", Win32DeviceProvider.SiblingSearch.ThreeCharPortBeginning)); // DELL - Welterex MC698 - Galrotro R216
            deviceIdSearchList.Add(new DeviceIdSearchInfo(@"USB\VID_413C&PID_8186&MI_00", Win32DeviceProvider.SiblingSearch.SameDeviceKeys));      // overlapping DELL Wireless 5560
            deviceIdSearchList.Add(new DeviceIdSearchInfo(@"USB\VID_03F0&PID_251D&MI_00", Win32DeviceProvider.SiblingSearch.SameDeviceKeys));      // HP lt4111
            deviceIdSearchList.Add(new DeviceIdSearchInfo(@"USB\VID_03F0&PID_371D&MI_00", Win32DeviceProvider.SiblingSearch.SameDeviceKeys));      // HP lt4112
            deviceIdSearchList.Add(new DeviceIdSearchInfo(@"USB\VID_0BDB&PID_1926&REV_0000&MI_06&OS_NT&WWAN", Win32DeviceProvider.SiblingSearch.ThreeCharPortBeginning)); // Ericsson N5321gw
            deviceIdSearchList.Add(new DeviceIdSearchInfo(@"USBCDCECM\VID_03F0&PID_521D&MI_04&WWAN", Win32DeviceProvider.SiblingSearch.SameDeviceKeys));   // HP lt4120
        }

        // search additional port for AtCommand object
        internal static bool StartPortWrapper(JalnetiaDevice jalnetiaDevice)
        {
            // A filled cache, whether from an earlier search or from AddModem, is reused as it is;
            // the registry search runs only when both lists are empty.
            if ((m_modems.Count + m_otherPorts.Count) == 0)
            {
                GetModemsAndPorts(jalnetiaDevice.Description.DeviceInstanceId, m_modems, m_otherPorts);
                if ((m_modems.Count + m_otherPorts.Count) > 0)
                {
                    JalnetiaLogger.Log(TraceLevel.Info, "StartPortWrapper: additional COM port found");
                }
            }

            if ((m_modems.Count + m_otherPorts.Count) == 0)
            {
                JalnetiaLogger.Log(TraceLevel.Info, "StartPortWrapper: no COM port for AtCmdWrapper found");

                // With no port found, the wrapper is stopped with false and the device gets no
                // AtPassThrough.
                AtCmdWrapper.Stop(false);              // Stop AtCommands
                return false;
            }
            JalnetiaLogger.Log(TraceLevel.Info, "Start AtCmdWrapper ({0}, {1})", List2String(m_modems), List2String(m_otherPorts));

            Manufacturer mfr = jalnetiaDevice.GetMfr();
 
            
            // A failed start leaves the cached ports in place, so the next call retries Start with
            // the same ports instead of searching again.
            bool bResult = AtCmdWrapper.Start(m_modems, m_otherPorts, mfr);
            if (!bResult)
            {
                JalnetiaLogger.Log(TraceLevel.Info, "StartPortWrapper: start AtCmdWrapper failed");
                return false;
            }
            jalnetiaDevice.AtPassThrough = new JalnetiaAtCommands();
            return true;
        }

        /// <summary>
        /// Joins the items with single spaces and drops the trailing one; for example, COM3 and
        /// COM4 give "COM3 COM4 " and then "COM3 COM4", and an empty list gives an empty string.
        /// </summary>
        private static string List2String(List<string> items)
        {
            StringBuilder sb = new StringBuilder();
            foreach (string item in items)
            {
                sb.Append(item);
                sb.Append(" ");
            }
            if (sb.Length > 1)
            {
                sb.Length -= 1;
            }
            return sb.ToString();
        }

        /// <summary>
        /// Creates the list before filling it, because GenerateDeviceIdSearchList adds to the
        /// existing readonly field.
        /// </summary>
        static DeviceRecognition()
        {
            deviceIdSearchList = new List<DeviceIdSearchInfo>();
            GenerateDeviceIdSearchList();
        }
    }
}
