/*
 * Reads and changes the IP and DNS settings of one network adapter, picked by its GUID, through
 * WMI. Most public methods start with GetAdapter, which walks the Win32_NetworkAdapterSetting
 * associations, matches the adapter's braced GUID and returns its configuration object, or null
 * when none is found or IP stays disabled; a null result makes the caller do nothing. GetName
 * walks the same associations itself but reads the adapter element rather than its configuration.
 * Most failures are logged and swallowed, so callers see false, an empty list or an empty string
 * instead of an exception.
 */
namespace Galrotro.Base.Internals.WmiHandler
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Management;
    using System.Threading;
    using Galrotro.LogEngine;

    internal static class WmiNetworkAdapterConfigurationHandler
    {
        /// <summary>
        /// Shared by every method for informational, warning and error output.
        /// </summary>
        private static readonly Logger logger = LoggerProvider.GetKnownLogger(KnownLoggerType.Default);

        #region Constants

        /// <summary>
        /// WMI association class whose instances each pair an adapter (the Element path) with its
        /// configuration (the Setting path); both lookups in this class start from it.
        /// </summary>
        private const string Win32_NetworkAdapterSetting = "Win32_NetworkAdapterSetting";         
        private const string IPEnabled = "IPEnabled";       
        private const string SettingID = "SettingID";    
        private const string DNSServerSearchOrder = "DNSServerSearchOrder";     
        private const string SetDNSServerSearchOrder = "SetDNSServerSearchOrder"; 
        private const string EnableDHCP = "EnableDHCP"; 
        private const string IPAddress = "IPAddress"; 
        private const string IPSubnet = "IPSubnet";
        private const string EnableStatic = "EnableStatic";         
        private const string SubnetMask = "SubnetMask";        
        private const string Element = "Element";       
        private const string Setting = "Setting";       
        private const string PNPDeviceID = "PNPDeviceID";
        private const string NetConnectionID = "NetConnectionID";
        /// <summary>
        /// Holds the WMI property name GUID; the adapter reports it in braced form, so comparisons
        /// below add braces around adapterId.
        /// </summary>
        private const string Guid = "GUID";

        #endregion

        #region Public functions

        /// <summary>
        /// Returns true only when GetAdapter yields a configuration with IP enabled, so an adapter
        /// that exists but keeps IP disabled through the retries counts as absent. The object is
        /// only needed to test presence, so it is disposed at once.
        /// </summary>
        internal static bool AdapterExists(Guid adapterId)
        {
            using (new Tracer("adapterId=" + adapterId))
            {
                try
                {
                    ManagementBaseObject forDiposing = GetAdapter(adapterId);
                    if (forDiposing != null)
                    {
                        forDiposing.Dispose();
                        logger.Log(TraceLevel.Info, "Adapter does exist");
                        return true;
                    }
                    else
                    {
                        logger.Log(TraceLevel.Info, "Adapter does not exist");
                        return false;
                    }
                }
                catch (Exception ex)
                {
                    logger.Log(TraceLevel.Error, ex);
                    return false;
                }
            }
        }

        /// <summary>
        /// The ArgumentNullException thrown for a null list is caught by the catch below and only
        /// logged, so the caller never sees it. The list is cleared first, so every early return
        /// leaves it empty.
        /// </summary>
        internal static void GetAdapterIpAddresses(Guid adapterId, IList<string> ipAddresses)
        {
            using (new Tracer("adapterId=" + adapterId.ToString()))
            {
                try
                {
                    if (ipAddresses == null)
                    {
                        throw new ArgumentNullException("ipAddresses");
                    }
                    ipAddresses.Clear();
                    ManagementBaseObject forDispose = GetAdapter(adapterId);
                    if (forDispose == null)
                    {
                        return;
                    }
                    // The as-cast yields null when the property is unset or not a string array,
                    // which ends the method with the list still empty.
                    var addresses = (forDispose[IPAddress] as string[]);
                    if (addresses == null)
                    {
                        return;
                    }
                    foreach (string ip in addresses)
                    {
                        ipAddresses.Add(ip);
                    }
                }
                catch (Exception ex)
                {
                    logger.Log(TraceLevel.Error, ex);
                }
            }
        }

        /// <summary>
        /// Same flow as GetAdapterIpAddresses, but the configuration object is disposed as soon as
        /// the array has been read, before the copy.
        /// </summary>
        internal static void GetDnsServers(Guid adapterId, IList<string> dnsServers)
        {
            using (new Tracer("deviceId=" + adapterId.ToString()))
            {
                try
                {
                    if (dnsServers == null)
                    {
                        throw new ArgumentNullException("dnsServers");
                    }
                    dnsServers.Clear();
                    ManagementBaseObject forDispose = GetAdapter(adapterId);
                    if (forDispose == null)
                    {
                        return;
                    }
                    var dnsServer = (forDispose[DNSServerSearchOrder] as string[]);
                    forDispose.Dispose();
                    if (dnsServer == null)
                    {
                        logger.Log(TraceLevel.Warning, "No DNS addresses returned");
                        return;
                    }
                    foreach (string ip in dnsServer)
                    {
                        dnsServers.Add(ip);
                    }
                }
                catch (Exception ex)
                {
                    logger.Log(TraceLevel.Error, ex);
                }
            }
        }

        /// <summary>
        /// Does nothing when DHCP is already on. Otherwise it first clears the DNS search order and
        /// then calls EnableDHCP; both WMI return codes are only logged, so a failing code does not
        /// raise an error.
        /// </summary>
        internal static void SetDhcp(Guid adapterId)
        {
            using (new Tracer("adapterId=" + adapterId.ToString()))
            {
                try
                {
                    ManagementObject adapter = GetAdapter(adapterId);
                    if (adapter != null)
                    {
                        // Convert.ToBoolean returns false for null, so a missing DHCPEnabled value
                        // is treated as DHCP being off.
                        if (Convert.ToBoolean(adapter["DHCPEnabled"]))
                        {
                            logger.Log(TraceLevel.Info, "SetDhcp: DHCP is already enabled");
                        }
                        else
                        {
                            logger.Log(TraceLevel.Info, "SetDhcp: enable DHCP");
                            ManagementBaseObject newDNS = adapter.GetMethodParameters(SetDNSServerSearchOrder);
                            // A null list is passed to SetDNSServerSearchOrder so the static DNS
                            // list is dropped before DHCP is enabled.
                            newDNS[DNSServerSearchOrder] = null;
                            ManagementBaseObject setDNS = adapter.InvokeMethod(SetDNSServerSearchOrder, newDNS, null);
                            logger.Log(TraceLevel.Info, "SetDhcp: SetDNSServerSearchOrder returns " + setDNS["returnValue"]);
                            ManagementBaseObject result = adapter.InvokeMethod(EnableDHCP, null, null);
                            logger.Log(TraceLevel.Info, "SetDhcp: EnableDHCP returns " + result["returnValue"]);
                        }
                    }
                }
                catch (Exception ex)
                {
                    logger.Log(TraceLevel.Error, ex);
                }
            }
        }

        /// <summary>
        /// Expects at least two entries: indices 0 and 1 are read for logging outside any try, so a
        /// null or shorter array throws to the caller. Null or empty entries are logged as "null".
        /// </summary>
        internal static void SetDnsSearchOrder(Guid adapterId, string[] dnsServers)
        {
            using (new Tracer("adapterId=" + adapterId.ToString()))
            {
                logger.Log(TraceLevel.Info, "DNS1= {0}; DNS2= {1}", string.IsNullOrEmpty(dnsServers[0]) ? "null" : dnsServers[0], string.IsNullOrEmpty(dnsServers[1]) ? "null" : dnsServers[1]);
                ManagementObject adapter = GetAdapter(adapterId);
                if (adapter != null)
                {
                    try
                    {
                        ManagementBaseObject newDNS = adapter.GetMethodParameters(SetDNSServerSearchOrder);
                        // The whole array becomes the new search order in the given sequence.
                        newDNS[DNSServerSearchOrder] = dnsServers;
                        ManagementBaseObject setDNS = adapter.InvokeMethod(SetDNSServerSearchOrder, newDNS, null);
                        logger.Log(TraceLevel.Info, "SetDnsSearchOrder: SetDNSServerSearchOrder returns " + setDNS["returnValue"]);
                        setDNS.Dispose();
                        newDNS.Dispose();
                    }
                    catch (Exception ex)
                    {
                        logger.Log(TraceLevel.Error, ex);
                    }
                    finally
                    {
                        // Runs whether or not the WMI call failed, so the configuration object is
                        // always released once found.
                        adapter.Dispose();
                    }
                }
            }
        }

        internal static void SetIp(Guid adapterId, string ipAddresses, string subnetMask)
        {
            using (new Tracer("adapterId=" + adapterId.ToString()))
            {
                logger.Log(TraceLevel.Info, "IpAddresses={0};subnetMask={1}", ipAddresses, subnetMask);
                ManagementObject adapter = GetAdapter(adapterId);
                if (adapter != null)
                {
                    try
                    {
                        // A blank mask is replaced by the adapter's current first subnet. A null
                        // mask throws here inside the try, so it is only logged.
                        if (subnetMask.Trim().Length == 0)
                        {
                            subnetMask = TryToGetSubnetMask(adapter);
                        }
                        ManagementBaseObject setStaticIP = adapter.GetMethodParameters(EnableStatic);
                        // Split does not trim, so "a, b" passes " b" with its leading space to
                        // WMI.
                        string[] ips = ipAddresses.Split(',');
                        setStaticIP[IPAddress] = ips;
                        var masks = new string[ips.Length];
                        for (int m = 0; m < masks.Length; m++)
                        {
                            masks[m] = subnetMask;
                        }
                        setStaticIP[SubnetMask] = masks;
                        ManagementBaseObject setEnableStatic = adapter.InvokeMethod(EnableStatic, setStaticIP, null);
                        logger.Log(TraceLevel.Info, "setIP: EnableStatic returns " + setEnableStatic["returnValue"]);
                    }
                    catch (Exception ex)
                    {
                        logger.Log(TraceLevel.Error, ex);
                    }
                }
            }
        }

        /// <summary>
        /// Returns the NetConnectionID of the adapter whose GUID matches, or an empty string when
        /// nothing matches, the name is null, or an error occurs. Unlike GetAdapter it does not
        /// require IP to be enabled.
        /// </summary>
        internal static string GetName(Guid adapterId)
        {

            using (new Tracer("adapterId=" + adapterId.ToString()))
            {
                ManagementClass wmi = new ManagementClass(Win32_NetworkAdapterSetting);
                ManagementObjectCollection adapters = wmi.GetInstances();
                ManagementObjectCollection.ManagementObjectEnumerator adapterSetting = adapters.GetEnumerator();
                int i = 0;
                try
                {
                    while (adapterSetting.MoveNext())
                    {
                        i++;
                        ManagementObject adapterSettingMO = (ManagementObject)adapterSetting.Current;
                        // Element holds the WMI path of the adapter object; the new
                        // ManagementObject binds to it when a property is first read.
                        var elementPath = adapterSettingMO[Element] as string;
                        if (elementPath == null)
                        {
                            logger.Log(TraceLevel.Info, "elementPath is null; skip this adapter");
                            continue;
                        }
                        ManagementObject device = new ManagementObject(elementPath);
                        try
                        {
                            
                            string guid = device[Guid] as string;
                            if (string.IsNullOrEmpty(guid))
                            {
                                continue;
                            }
                            // adapterId.ToString() has no braces, so they are added, and case is
                            // ignored to match the string WMI reports.
                            if (!guid.Equals("{" + adapterId.ToString() + "}", StringComparison.OrdinalIgnoreCase))
                            {
                                continue;
                            }
                            logger.Log(TraceLevel.Info, "Correct adapterSetting found. Is AdapterSetting#" + i.ToString());
                            string name = device[NetConnectionID] as string;
                            // When the matching adapter has no name, the loop moves on, so the
                            // result is empty unless a later association matches too.
                            if (name != null)
                            {
                                return name;
                            }
                        }
                        finally
                        {
                            device.Dispose(); 
                        }
                    }
                    return string.Empty;
                }
                catch (Exception ex)
                {
                    logger.Log(TraceLevel.Error, ex);
                    return string.Empty;
                }
                finally
                {
                    // Releases the enumerator, collection and class in reverse order of creation
                    // on every exit path, including the early return of a name.
                    adapterSetting.Dispose();
                    adapters.Dispose();
                    wmi.Dispose();
                }
            }
        }

        #endregion


        #region Function to reterive a management instance of the adapter

        /// <summary>
        /// Finds the configuration object for adapterId: for each association it reads the
        /// adapter's GUID, and on a match opens the Setting path and waits for IPEnabled. Returns
        /// null when nothing matches, IP stays off, or enumeration fails.
        /// </summary>
        private static ManagementObject GetAdapter(Guid adapterId)
        {
            logger.Log(TraceLevel.Info, "GetAdapter: deviceId=" + adapterId);
            ManagementClass wmi = null;
            ManagementObjectCollection adapters = null;
            ManagementObjectCollection.ManagementObjectEnumerator adapterEnumerator = null;
            try
            {
                wmi = new ManagementClass(Win32_NetworkAdapterSetting);
                adapters = wmi.GetInstances();
                adapterEnumerator = adapters.GetEnumerator();
                // Counts enumerated associations only for the log message when the match is found.
                int i = 0;
                while (adapterEnumerator.MoveNext())
                {
                    i++;
                    var adapterSettingMO = (ManagementObject)adapterEnumerator.Current;
                    try
                    {
                        var elementPath = adapterSettingMO[Element] as string;
                        if (elementPath == null)
                        {
                            logger.Log(TraceLevel.Info, "elementPath is null; skip this adapter");
                            continue;
                        }
                        ManagementObject element = new ManagementObject(elementPath);
                        if (element == null)
                        {
                            logger.Log(TraceLevel.Info, "element is null; skip this adapter");
                            continue;
                        }
                        var guid = element[Guid] as string;
                        // The adapter element is only needed for its GUID, so it is released
                        // before the comparison.
                        element.Dispose();
                        if (string.IsNullOrEmpty(guid))
                        {
                            continue;
                        }
                        if (!guid.Equals("{" + adapterId.ToString() + "}",
                                StringComparison.OrdinalIgnoreCase))
                        {
                            continue;
                        }
                        logger.Log(TraceLevel.Info, "+++AdapterSetting#" + i.ToString());
                        logger.Log(TraceLevel.Info, "Correct adapterSetting found");
                        // Setting holds the WMI path of the configuration object that callers read
                        // and invoke methods on.
                        var settingPath = adapterSettingMO[Setting] as string;
                        if (settingPath == null)
                        {
                            logger.Log(TraceLevel.Info, "settingPath is null; skip this adapter");
                            continue;
                        }
                        ManagementObject adapter = new ManagementObject(settingPath);
                        bool ipEnabled = false;
                        // Up to 10 reads with a 100 ms sleep after each negative one, so a
                        // never-enabled adapter costs about one second before null is returned.
                        int retry = 10;
                        while (retry-- > 0)
                        {
                            // Get refreshes the object from WMI, so each pass sees the current
                            // IPEnabled value.
                            adapter.Get();
                            // The unboxing cast throws when IPEnabled is null; the catch below
                            // swallows it and the loop continues with the next association.
                            ipEnabled = (bool)adapter[IPEnabled];
                            if (!ipEnabled)
                            {
                                logger.Log(TraceLevel.Info, "IP is not enabled; try again");
                                Thread.Sleep(100);
                            }
                            else
                            {
                                logger.Log(TraceLevel.Info, "IP is enabled; return adapter");
                                break;
                            }
                        }
                        if (!ipEnabled)
                        {
                            logger.Log(TraceLevel.Warning, "GetAdapter: IP is not enabled; return null");
                            adapter.Dispose();
                            adapter = null;
                        }
                        // The caller owns the returned object and is responsible for disposing it.
                        return adapter;
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            catch (Exception ex)
            {
                logger.Log(TraceLevel.Error, ex);
            }
            finally
            {
                if (adapterEnumerator != null)
                {
                    adapterEnumerator.Dispose();
                }
                if (adapters != null)
                {
                    adapters.Dispose();
                }
                if (wmi != null)
                {
                    wmi.Dispose();
                }
            }
            // Reached when enumeration ends without a usable match or when the outer try threw.
            return null;
        }

        private static string TryToGetSubnetMask(ManagementObject adapter)
        {
            var subnetMasks = adapter[IPSubnet] as string[];
            if (subnetMasks != null && subnetMasks.Length > 0)
            {
                return subnetMasks[0];
            }
            else
            {
                return string.Empty;
            }
        }
        #endregion
    }
}
