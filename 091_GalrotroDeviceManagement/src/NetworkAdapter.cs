using System;
using System.Collections.Generic;
using Microsoft.Win32;
using System.Diagnostics;
using Galrotro.Common;

namespace Galrotro.DeviceManagement
{
    /// <summary>
    /// Represents a system network adapter and contains its general information.
    /// </summary>
    internal class NetworkAdapter : DeviceInterface, INetworkAdapter
    {
        #region Constructor

        #region Static constructor

        /// <summary>
        /// Constructor.
        /// </summary>
        static NetworkAdapter()
        {
            // Obtains the 'NETWORK' key.
            try
            {
                // Runs after the base static constructor, so a null CurrentControlSetKey surfaces
                // here as an exception that is logged.
                NetworkAdaptersKey = DeviceInterface.CurrentControlSetKey.OpenSubKey(NetworkAdaptersPath);
            }
            catch (Exception ex)
            {
                // Logs the exception.
                DeviceInterface.LogException(ex);
            }
        }

        #endregion

        /// <summary>
        /// Copy constructor.
        /// </summary>
        /// <param name="networkAdapter">Defines the source of copy.</param>
        protected NetworkAdapter(NetworkAdapter networkAdapter)
            : this(networkAdapter, networkAdapter.ConnectionKey,
                networkAdapter.UniqueId, networkAdapter.Type)
        {
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="deviceInterface">Defines device interface object.</param>
        /// <param name="connectionKey">Defines the 'Connection' key of the network adapter.</param>
        /// <param name="uniqueId">Defines the GUID of the network adapter.</param>
        /// <param name="type">Defines the adapter type.</param>
        private NetworkAdapter(DeviceInterface deviceInterface, RegistryKey connectionKey,
            Guid uniqueId, NetworkAdapterType type) : base(deviceInterface)
        {
            // The connection key stays open for later reads of the adapter's connection values.
            ConnectionKey = connectionKey;
            UniqueId = uniqueId;
            Type = type;
        }

        #endregion

        #region Public and internal properties

        /// <summary>
        /// Gets the index of the adapter.
        /// </summary>
        public Int64 Index { get; internal set; }

        /// <summary>
        /// Gets the GUID that is used as a unique identifier within 'Network' registry path.
        /// </summary>
        public Guid UniqueId { get; private set; }

        /// <summary>
        /// Gets the total number of bytes received over the life of the adapter instance.
        /// </summary>
        public Int64 ReceivedBytes { get; internal set; }

        /// <summary>
        /// Gets the total number of bytes sent over the life of the adapter instance.
        /// </summary>
        public Int64 SentBytes { get; internal set; }

        /// <summary>
        /// Gets the bandwidth of the adapter, in bits per second (bps). For adapters that do not
        /// vary in bandwidth or for those where the bandwidth cannot be determined, this member
        /// is an estimate of the adapter bandwidth.
        /// </summary>
        public Int64 Speed { get; internal set; }

        /// <summary>
        /// Gets the operational state of the adapter.
        /// </summary>
        public Win32IfOperStatus Status { get; internal set; }

        /// <summary>
        /// Gets the connection name of the network adapter.
        /// </summary>
        public String ConnectionName { get; internal set; }

        #endregion

        #region Protected and internal properties

        /// <summary>
        /// Gets the 'LOCAL_MACHINE\SYSTEM\CurrentControlSet\Control\Network' key.
        /// </summary>
        protected static RegistryKey NetworkAdaptersKey { get; set; }

        /// <summary>
        /// Gets the 'Connection' key of the network adapter.
        /// </summary>
        internal RegistryKey ConnectionKey { get; private set; }

        /// <summary>
        /// Gets the connection type of the network adapter.
        /// </summary>
        internal NetworkAdapterType Type { get; private set; }

        #endregion

        #region Public, internal and private static methods

        /// <summary>
        /// Create a network adapter object using the specified network adapter information.
        /// </summary>
        /// <param name="adapterInfo">Defines the adapter information.</param>
        /// <param name="ipHelperApi">Defines the IP Helper API.</param>
        /// <param name="wlanApi">Defines the 'WLAN API'</param>
        /// <param name="knownAdapters">Defines the list of pairs of known adapter services and types.</param>
        /// <returns>The created network adapter object</returns>
        internal static NetworkAdapter CreateNetworkAdapter(INetworkAdapterInfo adapterInfo, IWin32IphlpapiDll ipHelperApi,
            IWin32WlanapiDll wlanApi, IEnumerable<INetworkAdapterSetting> knownAdapters)
        {
            if (adapterInfo == null)
            {
                throw new ArgumentNullException("adapterInfo");
            }

            if (ipHelperApi == null)
            {
                throw new ArgumentNullException("ipHelperApi");
            }

            if (wlanApi == null)
            {
                throw new ArgumentNullException("wlanApi");
            }

            if (knownAdapters == null)
            {
                throw new ArgumentNullException("knownAdapters");
            }

            try
            {
                // Obtains the key of unique ID.
                RegistryKey uniqueIdKey = NetworkAdaptersKey.OpenSubKey(adapterInfo.UniqueId.ToString("B"));
                // An adapter whose GUID has no registry entry is logged and skipped, not thrown.
                if (uniqueIdKey == null)
                {
                    LogMessage(TraceLevel.Error, "NA: unique ID is wrong ({0})", adapterInfo.UniqueId);
                    return null;
                }
                RegistryKey connectionKey = uniqueIdKey.OpenSubKey("Connection");
                // Assumes the Connection subkey exists; a missing key throws on this line and the
                // method returns null through the catch.
                String connectionName = connectionKey.GetValue("Name") as String;

                // Obtains the device that belongs to the network adapter.
                String instanceId = connectionKey.GetValue("PnpInstanceID") as String;
                if (instanceId == null)
                {
                    LogMessage(TraceLevel.Error, "NA: unique ID points to no device ({0})", adapterInfo.UniqueId);
                    return null;
                }
                // Failures inside CreateDeviceInterface are already logged there, so only null is
                // passed on here.
                DeviceInterface deviceInterface = CreateDeviceInterface(instanceId);
                if (deviceInterface == null)
                {
                    return null;
                }

                // Obtains the network adapter status information.
                Win32MibIfrow ifRow;
                // Without the interface row there are no counters or status, so the adapter is
                // dropped.
                Boolean success = ipHelperApi.CliGetIfEntry(adapterInfo.Index, out ifRow);
                if (!success)
                {
                    return null;
                }

                // Determines the adapter type using its service.
                String service = deviceInterface.Service;
                NetworkAdapterType type = NetworkAdapterType.NotDetermined;
                Boolean typeDetermined = false;
                if (service != null)
                {
                    // The first matching service wins, compared case-insensitively; null entries
                    // and entries with a null service are skipped.
                    foreach (INetworkAdapterSetting adapterPair in knownAdapters)
                    {
                        if (adapterPair != null && adapterPair.Service != null)
                        {
                            if (adapterPair.Service.Equals(service, StringComparison.OrdinalIgnoreCase))
                            {
                                type = adapterPair.Type;
                                typeDetermined = true;
                                break;
                            }
                        }
                    }
                }

                // If the adapter type is unknown, then checks whether the
                // network adapter is a 'WLAN' or 'LAN' one.
                if (!typeDetermined)
                {
                    List<Guid> interfaceUniqueIds = new List<Guid>();
                    wlanApi.CliWlanEnumInterfaces(interfaceUniqueIds);
                    // Any interface reported by the WLAN API is classed as wireless before the
                    // Ethernet check is tried.
                    if (interfaceUniqueIds.Contains(adapterInfo.UniqueId))
                    {
                        // This unique ID belongs to a 'WLAN Card'.
                        type = NetworkAdapterType.WlanCardSettingsItem;
                    }
                    else if (ifRow.Type == Win32IfType.Ethernet)
                    {
                        // Determines whether the adapter is a 'Wireless Card' or a 'Bluetooth Card' or not.
                        Int32 mediaSubType = 1;
                        // A missing MediaSubType is read as 1, the same as LanSubType, so an
                        // adapter without it is still checked as a possible LAN card.
                        Object rawValue = connectionKey.GetValue("MediaSubType");
                        if (rawValue != null)
                        {
                            // The value must be a DWORD; any other registry type makes the cast
                            // throw and the adapter is dropped.
                            mediaSubType = (Int32)rawValue;
                        }
                        if (mediaSubType == 1)
                        {
                            // A missing Characteristics value makes this unboxing throw, so such
                            // adapters yield null instead of staying undetermined.
                            Int32 characteristics = (Int32)deviceInterface.DriverKey.GetValue("Characteristics");
                            // For example, a value of 0x84 has bit 0x4 set and is classed as a LAN
                            // card; 0x1 is not and stays undetermined.
                            if ((characteristics & PhysicalAdapter) != 0)
                            {
                                // The 'LAN Card' is a 'physical' adapter NOT 'virtual'. 
                                type = NetworkAdapterType.LanCardSettingsItem;
                            }
                        } // If mediaSubType = lanSubType
                    } // If type = Ethernet
                }

                // Index and counters are set after construction because the copy chain through
                // DeviceInterface carries only registry data.
                NetworkAdapter networkAdapter = new NetworkAdapter(deviceInterface, connectionKey,
                    adapterInfo.UniqueId, type);
                networkAdapter.Index = adapterInfo.Index;
                networkAdapter.ReceivedBytes = ifRow.InOctets;
                networkAdapter.SentBytes = ifRow.OutOctets;
                networkAdapter.Speed = ifRow.Speed;
                networkAdapter.Status = ifRow.OperStatus;
                networkAdapter.ConnectionName = connectionName;
                return networkAdapter;
            }
            catch (Exception ex)
            {
                // Logs the exception.
                DeviceInterface.LogException(ex);
            }

            // Reached only after a logged exception.
            return null;
        }

        #endregion

        #region Private members

        /// <summary>
        /// Defines the path of network adapters in the registry.
        /// </summary>
        private const String NetworkAdaptersPath = @"Control\Network\{4D36E972-E325-11CE-BFC1-08002BE10318}";

        /// <summary>
        /// Defines the 'LAN Card' sub type.
        /// </summary>
        private const Int32 LanSubType = 1;

        /// <summary>
        /// Defines the physical network adapter.
        /// </summary>
        private const Int32 PhysicalAdapter = 0x00000004;

        #endregion
    }
}
