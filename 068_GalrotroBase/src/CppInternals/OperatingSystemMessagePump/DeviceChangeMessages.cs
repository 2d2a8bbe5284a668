using System;
using Galrotro.Base.Contracts;

namespace Galrotro.Base.CppInternals.OperatingSystemMessagePump
{
    /// <summary>
    /// One device change as the message pump hands it to its subscribers: the kind of change and
    /// the broadcast data that came with it (null for DeviceNodesChanged).
    /// </summary>
    class Win32DeviceChangeEvent : IWin32DeviceChangeEvent
    {
        public Win32Dbt Type { get; private set; }
        public IWin32DevBroadcastHdr Data { get; private set; }

        internal Win32DeviceChangeEvent(Win32Dbt type, IWin32DevBroadcastHdr data)
        {
            Type = type;
            Data = data;
        }
    }

    /// <summary>
    /// Broadcast data of a device type the pump does not take apart.
    /// </summary>
    class Win32DevBroadcastHdr : IWin32DevBroadcastHdr
    {
    }

    /// <summary>
    /// A device interface came or went. The instance id is taken from the interface name, for
    /// example "\\?\USB#VID_12D1&amp;PID_1001#6&amp;1a2b#{guid}" gives "USB\VID_12D1&amp;PID_1001\6&amp;1a2b";
    /// a network adapter interface named "\DEVICE\{guid}" gives the adapter's unique id instead.
    /// </summary>
    class Win32DevBroadcastDeviceInterface : Win32DevBroadcastHdr, IWin32DevBroadcastDeviceInterface
    {
        private const string InterfacePrefix = @"\\?\";
        private const string DevicePrefix = @"\DEVICE\";

        public Guid ClassGuid { get; private set; }
        public string InstanceId { get; private set; }
        public Guid NetworkAdapterUniqueId { get; private set; }

        internal Win32DevBroadcastDeviceInterface(Guid classGuid, string name)
        {
            ClassGuid = classGuid;
            InstanceId = null;
            NetworkAdapterUniqueId = Guid.Empty;
            if (string.IsNullOrEmpty(name))
            {
                return;
            }
            if (name.StartsWith(DevicePrefix, StringComparison.OrdinalIgnoreCase))
            {
                Guid uniqueId;
                if (Guid.TryParse(name.Substring(DevicePrefix.Length), out uniqueId))
                {
                    NetworkAdapterUniqueId = uniqueId;
                }
                return;
            }
            if (name.StartsWith(InterfacePrefix, StringComparison.Ordinal))
            {
                name = name.Substring(InterfacePrefix.Length);
            }
            // The last part names the interface class and is not part of the instance id.
            int classPart = name.LastIndexOf("#{", StringComparison.Ordinal);
            if (classPart >= 0)
            {
                name = name.Substring(0, classPart);
            }
            InstanceId = name.Replace('#', '\\').ToUpperInvariant();
        }
    }

    /// <summary>
    /// A serial or parallel port came or went.
    /// </summary>
    class Win32DevBroadcastPort : Win32DevBroadcastHdr, IWin32DevBroadcastPort
    {
        public string Name { get; private set; }

        internal Win32DevBroadcastPort(string name)
        {
            Name = name;
        }
    }

    /// <summary>
    /// A volume came or went; LogicalUnits lists its drive letters, for example "EF".
    /// </summary>
    class Win32DevBroadcastVolume : Win32DevBroadcastHdr, IWin32DevBroadcastVolume
    {
        private const ushort DBTF_MEDIA = 0x0001;
        private const ushort DBTF_NET = 0x0002;

        public string LogicalUnits { get; private set; }
        public bool AffectsMedia { get; private set; }
        public bool IsNetworkVolume { get; private set; }

        internal Win32DevBroadcastVolume(uint unitMask, ushort flags)
        {
            var units = new System.Text.StringBuilder();
            for (int unit = 0; unit < 26; unit++)
            {
                if ((unitMask & (1u << unit)) != 0)
                {
                    units.Append((char)('A' + unit));
                }
            }
            LogicalUnits = units.ToString();
            AffectsMedia = (flags & DBTF_MEDIA) != 0;
            IsNetworkVolume = (flags & DBTF_NET) != 0;
        }
    }
}
