using System;
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace Galrotro.Data
{
    /// <summary>
    /// Status flags the client reads from the service; Pending can combine several EventType bits.
    /// </summary>
    [ComVisible(false)]
    [Serializable, TypeConverter(typeof(ExpandableObjectConverter))]
    public sealed class States
    {

        /// <summary>
        /// Home or abroad if the configured ServiceType is device account
        /// </summary>
        public HomeZoneState HomeZoneState { get; set; }

        /// <summary>
        /// Packet switching capability of the device
        /// </summary>
        public NetworkSwitchingType NetworkSwitchingType { get; set; }

        /// <summary>
        /// Loaded Phonebook was it complete and assured
        /// </summary>
        public bool IsSimOperational { get; set; }

        /// <summary>
        /// Limit has been met/exceeded for the current user account.
        /// </summary>
        public bool UsageLimitMet { get; set; }

        /// <summary>
        /// Check for any events in the <see cref="Service.Client.Event"/> class that may have occured,
        /// e.g. PIN required etc.
        /// </summary>
        public EventType Pending { get; set; }
    }
}
