using System;
using System.Collections.Generic;
using System.Diagnostics;
using Microsoft.Win32;
using Galrotro.Base.Contracts;
using Galrotro.DeviceAccess.Contracts;

namespace Galrotro.DeviceAccess.Internals.MasterDeviceManager
{
  /// <summary>
  /// Class to store all network adapter-specific information.
  /// </summary>
  /// <remarks>this class does not contain any locks, it must be locked by its container class</remarks>
  internal class NetworkAdapter : DeviceInterface, IL1NetworkAdapter
  {
    /// <summary>
    /// LAN connection subtype.
    /// </summary>
    private const int LanSubType = 1;

    /// <summary>
    /// Physical adapter bit.
    /// </summary>
    private const int PhysicalAdapter = 4;

    /// <summary>
    /// Registry path to a network adapters key
    /// </summary>
    private const string NetworkAdaptersPath = @"Control\Network\{4D36E972-E325-11CE-BFC1-08002BE10318}";

    /// <summary>
    /// Gets this adapter index.
    /// </summary>
    /// <value>This adapter index.</value>
    public long Index { get; internal set; }

    /// <summary>
    /// Gets this adapter unique ID.
    /// </summary>
    /// <value>This adapter unique ID.</value>
    public Guid UniqueId { get; private set; }

    /// <summary>
    /// Gets the received bytes.
    /// </summary>
    /// <value>The received bytes.</value>
    public long ReceivedBytes { get; internal set; }

    /// <summary>
    /// Gets the sent bytes.
    /// </summary>
    /// <value>The sent bytes.</value>
    public long SentBytes { get; internal set; }

    /// <summary>
    /// Gets the current speed.
    /// </summary>
    /// <value>The current speed.</value>
    public long Speed { get; internal set; }

    /// <summary>
    /// Gets the current status.
    /// </summary>
    /// <value>The current status.</value>
    public Win32IfOperStatus Status { get; internal set; }

    /// <summary>
    /// Gets this adapter type.
    /// </summary>
    /// <value>This adapter type.</value>
    public L0NetworkAdapterType Type { get; private set; }

    /// <summary>
    /// Gets or sets the registry ley which corresponds to the network adapters.
    /// </summary>
    /// <value>The network adapters key.</value>
    protected static RegistryKey NetworkAdaptersKey { get; set; }

    /// <summary>
    /// Gets or sets the connection registry key.
    /// </summary>
    /// <value>The connection key.</value>
    internal RegistryKey ConnectionKey { get; private set; }

    /// <summary>
    /// Creates the network adapter.
    /// </summary>
    /// <param name="adapterInfo">The adapter info.</param>
    /// <param name="ipHelperApi">The IP helper API.</param>
    /// <param name="wlanApi">The wlan API.</param>
    /// <returns>Created network adapter or null.</returns>
    internal static NetworkAdapter CreateNetworkAdapter
    (
      IL0NetworkAdapter adapterInfo,
      IWin32IphlpapiDll ipHelperApi,
      IWin32WlanapiDll wlanApi
    )
    {
      // check arguments
      if (adapterInfo == null)
      {
        // Argument errors are thrown before the try block, so they reach the caller instead of
        // being logged and turned into null.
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
      if (adapterInfo.InstanceId == null)
      {
        throw new ArgumentException("adapterInfo.InstanceId is null");
      }

      // From here on, every failure is logged and reported as null.
      try
      {
        Guid uniqueId = adapterInfo.UniqueId;
        DeviceInterface deviceInterface = null;
        RegistryKey connectionKey = null;
        L0NetworkAdapterType adapterType = adapterInfo.Type;

        // Virtual adapters skip the registry lookup, so their ConnectionKey is always null.
        if (adapterType == L0NetworkAdapterType.Virtual)
        {
          // this adapter is created by L0 (e.g. VPN connection)
          deviceInterface = CreateVirtualDeviceInterface();
        }
        else
        {
          // Format "B" gives the braced GUID form, 38 characters. Under Mono the keys of one path
          // share one handle, which the Close of any of them ends (064 closes its own): the key is
          // opened again for each adapter.
          NetworkAdaptersKey = CurrentControlSetKey.OpenSubKey(NetworkAdaptersPath);
          RegistryKey networkAdapterKey = NetworkAdaptersKey.OpenSubKey(uniqueId.ToString("B"));
          if (networkAdapterKey == null)
          {
            DeviceInterface.LogMessage(TraceLevel.Warning, "network adapter ID ({0}) is wrong", uniqueId);
            return null;
          }
          // This may be null when the adapter key has no "Connection" subkey.
          connectionKey = networkAdapterKey.OpenSubKey("Connection");
          deviceInterface = CreateDeviceInterface(adapterInfo.InstanceId);
        }

        // check that basic information is obtained
        if (deviceInterface == null)
        {
          return null;
        }

        // obtain data by IP helper API
        IWin32MibIfrow ifTable;
        // Without an interface row the adapter is not created at all, because the counters, speed
        // and status come from it.
        bool retVal = ipHelperApi.CliGetIfEntry(adapterInfo.Index, out ifTable);
        if (!retVal)
        {
          return null;
        }

        // sometimes ethernet adapter characteristics are not defined in the registry,
        // thus decide the adapter type based on whether it is an ethernet at all...
        bool ethernetCsmacd;
        // A type already known from adapterInfo is kept; only Unknown is worked out again from
        // WLAN and registry data.
        if (adapterType == L0NetworkAdapterType.Unknown)
        {
          ethernetCsmacd = (ifTable.Type == Win32IfType.EthernetCsmacd);
          adapterType = CalculateNetworkAdapterType(wlanApi, uniqueId, ethernetCsmacd, deviceInterface.DriverKey, connectionKey);
        }

        // log adapter creation
        DeviceInterface.LogMessage
        (
          TraceLevel.Info,
          "ADAPTER=[Id={0};Type={1};Index={2};Speed={3};Status={4}]",
          uniqueId,
          adapterType,
          adapterInfo.Index,
          ifTable.Speed,
          ifTable.OperStatus
        );

        // it was successful
        NetworkAdapter networkAdapter = new NetworkAdapter(deviceInterface, connectionKey, uniqueId, adapterType)
        {
          Index         = adapterInfo.Index,
          ReceivedBytes = ifTable.InOctets,
          SentBytes     = ifTable.OutOctets,
          Speed         = ifTable.Speed,
          Status        = ifTable.OperStatus
        };
        return networkAdapter;
      }
      catch (Exception exc)
      {
        DeviceInterface.LogException(exc);
        return null;
      }
    }

    /// <summary>
    /// Updates the LAN or unknown network adapter type.
    /// </summary>
    /// <param name="wlanApi">The wlan API.</param>
    internal void UpdateWlanOrUnknownNetworkAdapterType(IWin32WlanapiDll wlanApi)
    {
      // Passing false skips the LAN test, so this can only give WlanAdapter or Unknown. An adapter
      // earlier classified as LAN becomes Unknown unless it is now listed as WLAN.
      L0NetworkAdapterType updatedType = CalculateNetworkAdapterType(wlanApi, UniqueId, false, DriverKey, ConnectionKey);
      Type = updatedType;
    }

    /// <summary>
    /// Calculates the type of the network adapter.
    /// </summary>
    /// <param name="wlanApi">The wlan API.</param>
    /// <param name="adapterGuid">The adapter GUID.</param>
    /// <param name="isEthernetCsmacd">The is ethernet csmacd.</param>
    /// <param name="driverKey">The driver key.</param>
    /// <param name="connectionKey">The connection key.</param>
    /// <returns>Calculated network adapter type.</returns>
    private static L0NetworkAdapterType CalculateNetworkAdapterType
    (
      IWin32WlanapiDll wlanApi,
      Guid adapterGuid,
      bool isEthernetCsmacd,
      RegistryKey driverKey,
      RegistryKey connectionKey
    )
    {
      L0NetworkAdapterType adapterType = L0NetworkAdapterType.Unknown;

      // first, check if it is a WLAN adapter...
      List<Guid> wlanAdapterList = new List<Guid>();
      // When the WLAN library is not loaded, the list stays empty and no adapter is classified as
      // WLAN.
      if (wlanApi.Loaded)
      {
        wlanApi.CliWlanEnumInterfaces(wlanAdapterList);
      }
      // The WLAN check wins over the Ethernet test, so a wireless adapter reporting an Ethernet
      // interface type is still WLAN.
      if (wlanAdapterList.Contains(adapterGuid))
      {
        adapterType = L0NetworkAdapterType.Wlan;
      }
      else
      {
        // then, check if it is a standard LAN device...
        if (isEthernetCsmacd)
        {
          // A missing MediaSubType value counts as the LAN subtype, so such an adapter still goes
          // on to the Characteristics test.
          int mediaSubType = LanSubType;
          object valueMediaSubType = (connectionKey != null) ? connectionKey.GetValue("MediaSubType") : null;
          if (valueMediaSubType != null)
          {
            // This cast throws if the value is not a DWORD; when reached from CreateNetworkAdapter
            // the exception becomes a null result.
            mediaSubType = (int)valueMediaSubType;
          }
          if (mediaSubType == LanSubType)
          {
            // Only bit 4 decides. For example, Characteristics 0x84 has it set and gives
            // Lan, while 0x81 gives Unknown. A missing value makes the cast throw.
            int characteristics = (int)driverKey.GetValue("Characteristics");
            if ((characteristics & PhysicalAdapter) != 0)
            {
              adapterType = L0NetworkAdapterType.Lan;
            }
          }
        }
      }

      // Anything that is neither a listed WLAN interface nor a physical Ethernet LAN device stays
      // Unknown.
      return adapterType;
    }  // CalculateNetworkAdapterType

    /// <summary>
    /// Class constructor.
    /// </summary>
    static NetworkAdapter()
    {
      // A failure is only logged; NetworkAdaptersKey then stays null for the life of the process.
      try
      {
        NetworkAdaptersKey = CurrentControlSetKey.OpenSubKey(NetworkAdaptersPath);
      }
      catch (Exception exc)
      {
        DeviceInterface.LogException(exc);
      }
    }  // class constructor

    /// <summary>
    /// Initializes a new instance of the <see cref="NetworkAdapter"/> class as a copy of another adapter.
    /// </summary>
    protected NetworkAdapter(NetworkAdapter networkAdapter)
      : this(networkAdapter, networkAdapter.ConnectionKey, networkAdapter.UniqueId, networkAdapter.Type)
    {
      // nothing to do
    }  // constructor

    /// <summary>
    /// Prevents a default instance of the <see cref="NetworkAdapter"/> class from being created.
    /// </summary>
    private NetworkAdapter(DeviceInterface deviceInterface, RegistryKey connectionKey, Guid uniqueId, L0NetworkAdapterType type)
      : base(deviceInterface)
    {
      // store data gained
      ConnectionKey = connectionKey;
      UniqueId      = uniqueId;
      Type          = type;
    }  // constructor
  }  // class NetworkAdapter
}  // namespace Galrotro.DeviceAccess.Internals.MasterDeviceManager
