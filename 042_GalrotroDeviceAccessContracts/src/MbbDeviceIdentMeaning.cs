namespace Galrotro.DeviceAccess.Contracts
{
    /// <summary>
    /// Enum for mapping the meaning of the device identifier.
    /// </summary>
    public enum MbbDeviceIdentMeaning { DeviceId, Imei }
}
