namespace Galrotro.Base.Contracts
{
    /// <summary>
    /// A drive conversion instance of a GSM device
    /// </summary>
    public interface IL0DeviceInstanceCdRom : IL0DeviceInstanceInfo
    {
        /// <summary>
        /// Extra type of the instance concerning its direct ancestry relation to other instances as necessary for further detection
        /// </summary>
        L0DeviceInstanceAncestryType Ancestry { get; }
    }
}
