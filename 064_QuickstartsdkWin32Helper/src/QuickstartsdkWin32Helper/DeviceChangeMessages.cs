/*
 * Data types that carry one parsed device-change notification to subscribers. DeviceChangeEvent
 * pairs a DbtType with a DevBroadcastHdr payload. ProcessEventQueue fills the payload with a
 * volume, port or device-interface subclass according to the device type it reads, or leaves it
 * null for DeviceNodesChanged.
 */
using System;
using System.Runtime.InteropServices;

namespace QuickstartsdkWin32Helper
{
    enum DbtType
    {
        /// <summary>
        /// Implicitly 0, so it is also the default of DeviceChangeEvent.Type.
        /// </summary>
        Other,
        DeviceNodesChanged = 1,
        DeviceArrival = 2,
        DeviceRemoveComplete = 3
    }

    /// <summary>
    /// Empty base class; only its subclasses carry data, and receivers must test the runtime type.
    /// </summary>
    class DevBroadcastHdr
    {
    }

    class DevBroadcastDeviceInterface : DevBroadcastHdr
    {
        /// <summary>
        /// Class GUID built from the 16 payload bytes that follow the 12-byte header.
        /// </summary>
        private Guid classGuid = new Guid();
        /// <summary>
        /// Upper-case instance ID, with its first two '#' separators replaced by backslashes.
        /// </summary>
        private String instanceId = String.Empty;
        /// <summary>
        /// Stays Guid.Empty unless the interface name contains a "}\{" section with a parsable
        /// GUID.
        /// </summary>
        private Guid networkAdapterUniqueId = new Guid();

        public virtual Guid ClassGuid
        {
            get { return classGuid; }
            set { classGuid = value; }
        }

        public virtual String InstanceId
        {
            get { return instanceId; }
            set { instanceId = value; }
        }

        public virtual Guid NetworkAdapterUniqueId
        {
            get { return networkAdapterUniqueId; }
            set { networkAdapterUniqueId = value; }
        }
    }

    class DevBroadcastPort : DevBroadcastHdr
    {
        /// <summary>
        /// Port name read as UTF-16 with trailing NUL characters removed.
        /// </summary>
        private String name = String.Empty;

        public virtual String Name
        {
            get { return name; }
            set { name = value; }
        }
    }

    class DevBroadcastVolume : DevBroadcastHdr
    {
        /// <summary>
        /// One letter per set bit of the unit mask, bit 0 giving 'A', so a mask of 5 gives "AC".
        /// </summary>
        private String logicalUnits = String.Empty;
        private Boolean affectsMedia;
        private Boolean isNetworkVolume;

        public virtual String LogicalUnits
        {
            get { return logicalUnits; }
            set { logicalUnits = value; }
        }

        public virtual Boolean AffectsMedia
        {
            // Marshals the Boolean as a single byte when the accessor is called across the native
            // boundary.
            [return: MarshalAs(UnmanagedType.U1)]
            get { return affectsMedia; }
            [param: MarshalAs(UnmanagedType.U1)]
            set { affectsMedia = value; }
        }

        public virtual Boolean IsNetworkVolume
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get { return isNetworkVolume; }
            [param: MarshalAs(UnmanagedType.U1)]
            set { isNetworkVolume = value; }
        }
    }

    class DeviceChangeEvent
    {
        /// <summary>
        /// Starts as 0, which is DbtType.Other, until ProcessEventQueue sets it.
        /// </summary>
        private DbtType type = 0;
        /// <summary>
        /// Null for DeviceNodesChanged; otherwise one of the three DevBroadcastHdr subclasses.
        /// </summary>
        private DevBroadcastHdr data = null;

        public virtual DbtType Type
        {
            get { return type; }
            set { type = value; }
        }

        public virtual DevBroadcastHdr Data
        {
            get { return data; }
            set { data = value; }
        }
    }
}
