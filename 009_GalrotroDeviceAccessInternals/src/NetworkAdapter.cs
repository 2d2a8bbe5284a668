/*
 * Builds a NetworkAdapter from an adapter's interface index and GUID by reading its registry keys,
 * resolving its device interface and taking a snapshot of its IP Helper interface row. The static
 * constructor opens the shared network class key once. CreateNetworkAdapter reads the connection
 * name and PnP instance ID from the adapter's Connection subkey, fetches counters, speed and
 * status by index, and picks a type. The type comes from the first known-adapter entry whose
 * service matches, else from the WLAN interface list, else from an Ethernet LAN check.
 */
using System;
using System.Diagnostics;
using Microsoft.Win32;
using Galrotro.DeviceAccess.Contracts;
using Galrotro.DeviceAccess.Interfaces;
using Galrotro.Base.Contracts;
using Galrotro.DeviceAccess;
using System.Collections.Generic;

namespace Galrotro.DeviceAccess.Internals
{
  internal class NetworkAdapter : DeviceInterface, INetworkAdapter, IDeviceInterface, INetworkAdapterInfo
  {
    const int LanSubType = 1;
    /// <summary>
    /// Bit tested in the driver key's Characteristics value; for example 0x84 &amp; 0x04 is nonzero
    /// and passes, while 0x81 &amp; 0x04 is zero and fails.
    /// </summary>
    const int PhysicalAdapter = 0x04;

    const string NetworkAdaptersPath = "Control\\Network\\{4D36E972-E325-11CE-BFC1-08002BE10318}";
    /// <summary>
    /// Shared by all instances; it stays null if the static constructor fails, and OpenSubKey on it
    /// then throws inside CreateNetworkAdapter's try, which returns null.
    /// </summary>
    protected static RegistryKey NetworkAdaptersKey { get; set; }

    #region properties

    public long Index { get; internal set; }
    public Guid UniqueId { get; private set; }
    internal RegistryKey ConnectionKey { get; private set; }
    internal NetworkAdapterType Type { get; private set; }
    public long ReceivedBytes { get; internal set; }
    public long SentBytes { get; internal set; }
    public long Speed { get; internal set; }
    public Win32IfOperStatus Status { get; internal set; }
    public string ConnectionName { get; internal set; }

    #endregion

    /// <summary>
    /// Null arguments throw ArgumentNullException; every later failure, including exceptions from
    /// registry reads or casts, is logged or caught and yields null instead of an adapter.
    /// </summary>
    internal static NetworkAdapter CreateNetworkAdapter(INetworkAdapterInfo adapterInfo,
      IWin32IphlpapiDll ipHelperApi, IWin32WlanapiDll wlanApi, IEnumerable<INetworkAdapterSetting> knownAdapters)
    {
      if (adapterInfo == null)
        throw new ArgumentNullException("adapterInfo");
      if (ipHelperApi == null)
        throw new ArgumentNullException("ipHelperApi");
      if (wlanApi == null)
        throw new ArgumentNullException("wlanApi");
      if (knownAdapters == null)
        throw new ArgumentNullException("knownAdapters");

      NetworkAdapter result = null;
      try
      {
        // network adapter key
        RegistryKey adapterKey = NetworkAdaptersKey.OpenSubKey(adapterInfo.UniqueId.ToString("B"));
        // The subkey is named by the GUID in braced form, so an adapter unknown to the network
        // class key is rejected here.
        if (adapterKey == null)
        {
          DeviceInterface.LogMessage(TraceLevel.Warning, "NA: unique ID ({0}) is wrong", adapterInfo.UniqueId);
          return null;
        }

        // network adapter connection key
        RegistryKey connectionKey = adapterKey.OpenSubKey("Connection");
        // network adapter name (as in Network Connections folder)
        string connectionName = connectionKey.GetValue("Name") as string;
        // network adapter device instance ID (can be passed on to DeviceInterface.CreateDeviceInterface)
        string deviceId = connectionKey.GetValue("PnpInstanceID") as string;

        if (deviceId == null)
        {
          DeviceInterface.LogMessage(TraceLevel.Warning, "NA: unique ID ({0}) points to no device", adapterInfo.UniqueId);
          return null;
        }

        DeviceInterface devInterface = DeviceInterface.CreateDeviceInterface(deviceId);
        if (devInterface == null)
          return null;

        IWin32MibIfrow ifRow;
        // A failed interface-row lookup returns null without logging.
        bool ok = ipHelperApi.CliGetIfEntry(adapterInfo.Index, out ifRow);
        if (!ok)
          return null;

        // get network adapter type
        string service = devInterface.Service;
        // If no rule below matches, the adapter is still created with this default type.
        NetworkAdapterType networkType = default(NetworkAdapterType);
        bool typeSet = false;
        // use hint from known adapter list (matches the service name)
        if (service != null)
        {
          // The first entry whose service equals the device's, ignoring case, decides; null
          // entries and entries without a service are skipped.
          foreach (INetworkAdapterSetting entry in knownAdapters)
            if (entry != null && entry.Service != null && entry.Service.Equals(service, StringComparison.OrdinalIgnoreCase))
            {
              networkType = entry.Type;
              typeSet = true;
              break;
            }
        }
        if (!typeSet)
        {
          // check the wireless network interface because there the order is important
          // (Note: WlanApi has a bug for unsupported services as NdisWan, hence this order)
          List<Guid> guidList = new List<Guid>();
          wlanApi.CliWlanEnumInterfaces(guidList);
          if (guidList.Contains(adapterInfo.UniqueId))
          {
            networkType = NetworkAdapterType.Wireless;
          }

          else if (ifRow.Type == Win32IfType.Ethernet)
          {
            // check LAN (not LAN USB)
            int mediaSubType = LanSubType;
            // A missing MediaSubType counts as LAN. Characteristics is read only when the subtype
            // is LAN; a non-int MediaSubType or a missing Characteristics value throws, ending in
            // the catch below with null.
            object nicValue = connectionKey.GetValue("MediaSubType");
            if (nicValue != null)
              mediaSubType = (int)nicValue;
            if (mediaSubType == LanSubType && (((int)devInterface.DriverKey.GetValue("Characteristics")) & PhysicalAdapter) != 0)
              networkType = NetworkAdapterType.Lan;
          }
        }

        DeviceInterface.LogMessage(TraceLevel.Info,
          "NA: created (id={0};type={1};index={2};speed={3};status={4};name={5})",
          adapterInfo.UniqueId, networkType, adapterInfo.Index,
          ifRow.Speed, ifRow.OperStatus, connectionName);

        // Counters, speed and status are copied once here and are not refreshed by this class.
        result = new NetworkAdapter(devInterface, connectionKey, adapterInfo.UniqueId, networkType)
        {
          Index = adapterInfo.Index,
          ReceivedBytes = ifRow.InOctets,
          SentBytes = ifRow.OutOctets,
          Speed = ifRow.Speed,
          Status = ifRow.OperStatus,
          ConnectionName = connectionName
        };
      }
      catch (Exception ex)
      {
        DeviceInterface.LogException(ex);
        return null;
      }

      return result;
    }

    /// <summary>
    /// Errors are only logged, leaving NetworkAdaptersKey null.
    /// </summary>
    static NetworkAdapter()
    {
      try
      {
        NetworkAdaptersKey = DeviceInterface.CurrentControlSetKey.OpenSubKey(NetworkAdaptersPath);
      }
      catch (Exception ex)
      {
        DeviceInterface.LogException(ex);
      }
    }

    /// <summary>
    /// Reuses the given adapter as the base device interface along with its connection key, ID and
    /// type; Index, counters, speed, status and connection name are not carried over and keep their
    /// defaults.
    /// </summary>
    protected NetworkAdapter(NetworkAdapter networkAdapter)
      : this(networkAdapter, networkAdapter.ConnectionKey, networkAdapter.UniqueId, networkAdapter.Type)
    {
    }

    NetworkAdapter(DeviceInterface deviceInterface, RegistryKey connectionKey,
      Guid uniqueId, NetworkAdapterType type)
      : base(deviceInterface)
    {
      this.ConnectionKey = connectionKey;
      this.UniqueId = uniqueId;
      this.Type = type;
    }
  }
}
