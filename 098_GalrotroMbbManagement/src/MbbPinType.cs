namespace Galrotro.MbbManagement
{
    /// <summary>
    /// Type of a PIN; the values are those of MBN_PIN_TYPE.
    /// </summary>
    public enum MbbPinType
    {
        None = 0,
        Custom,
        Pin1,
        Pin2,
        DeviceSimPin,
        DeviceFirstSimPin,
        NetworkPin,
        NetworkSubsetPin,
        SvcProviderPin,
        CorporatePin,
        SubsidyLock
    }
}
