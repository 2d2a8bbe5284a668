namespace QUALALIA.ConnectionServices.InterfaceWrapper.WwanWrapper
{
    /// <summary>
    /// Snapshot of the device, SIM and driver data, as passed to DeviceInfoReady. Only a snapshot
    /// with Valid set carries data; empty strings and zero values mean not reported.
    /// </summary>
    public sealed class MWanDeviceData
    {
        /// <summary>
        /// Switches tracing of the device data on or off for all snapshots.
        /// </summary>
        public static bool Tracing { get; set; }

        /// <summary>
        /// True when the snapshot holds device data.
        /// </summary>
        public bool Valid { get; internal set; }

        /// <summary>
        /// Which WWAN interface the device is driven through.
        /// </summary>
        public WWanInterface WWanInterfaceType { get; internal set; }

        /// <summary>
        /// Service type as a raw number; 0 means not reported.
        /// </summary>
        public uint ServiceType { get; internal set; }

        public string Manufacturer { get; internal set; }

        public string ModemModel { get; internal set; }

        /// <summary>
        /// Firmware revision; it may span several lines.
        /// </summary>
        public string ModemRevision { get; internal set; }

        public string Carrier { get; internal set; }

        public string Imei { get; internal set; }

        public string IccId { get; internal set; }

        /// <summary>
        /// Numeric home operator id; 0 means not reported.
        /// </summary>
        public uint HomeOprId { get; internal set; }

        /// <summary>
        /// Subscriber (own) phone number.
        /// </summary>
        public string SubNumber { get; internal set; }

        public string Imsi { get; internal set; }

        public string DeviceDriver { get; internal set; }

        public string DriverVersion { get; internal set; }
    }
}
