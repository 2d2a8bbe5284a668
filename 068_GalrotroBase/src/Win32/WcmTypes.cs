/*
 * Gives managed layouts for the native connection-manager records, so the marshaller copies them
 * field by field in declaration order. Nested records such as usage data and the billing cycle are
 * embedded inline, and each flag is read as a four-byte Win32 BOOL.
 */
using System.Runtime.InteropServices;
using FILETIME = System.Runtime.InteropServices.ComTypes.FILETIME;

namespace Galrotro.Base.Win32
{
    /*
     * The connection-manager records that WcmQueryProperty gives back, laid out as the system
     * declares them; Wcm prints them.
     */

    [StructLayout(LayoutKind.Sequential)]
    public struct WCM_TIME_INTERVAL
    {
        /// <summary>
        /// Field order and width must match the native record exactly, because reordering any field
        /// shifts every later one.
        /// </summary>
        public ushort wYear;
        public ushort wMonth;
        public ushort wDay;
        public ushort wHour;
        public ushort wMinute;
        public ushort wSecond;
        public ushort wMilliseconds;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct WCM_BILLING_CYCLE_INFO
    {
        public FILETIME StartDate;
        public WCM_TIME_INTERVAL Duration;
        /// <summary>
        /// Marshalled as a four-byte BOOL, so any nonzero native value reads as true.
        /// </summary>
        [MarshalAs(UnmanagedType.Bool)]
        public bool Reset;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct _WCM_USAGE_DATA
    {
        public uint UsageInMegabytes;
        public FILETIME LastSyncTime;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct _WCM_DATAPLAN_STATUS
    {
        /// <summary>
        /// Embedded by value, so its two fields sit at the start of the status record rather than
        /// behind a pointer.
        /// </summary>
        public _WCM_USAGE_DATA UsageData;
        public uint DataLimitInMegabytes;
        public uint InboundBandwidthInKbps;
        public uint OutboundBandwidthInKbps;
        public WCM_BILLING_CYCLE_INFO BillingCycle;
        public uint MaxTransferSizeInMegabytes;
        public uint Reserved;
    }

    /// <summary>
    /// ConnectionCost is a set of cost flags; CostSource says who set it.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct _WCM_CONNECTION_COST_DATA
    {
        public uint ConnectionCost;
        public uint CostSource;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct _WCM_POLICY_VALUE
    {
        [MarshalAs(UnmanagedType.Bool)]
        public bool Value;
        [MarshalAs(UnmanagedType.Bool)]
        public bool IsGroupPolicy;
    }
}
