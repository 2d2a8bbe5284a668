namespace Galrotro.DeviceAccess.Contracts
{
    /// <summary>
    /// Everything known about the mobile device: its identity, its operator selection and its
    /// status, each group stamped with its own change ticks.
    /// </summary>
    public interface IL1MobileDeviceInfo : IL1MobileDeviceInfoAboutIdentity, IL1MobileDeviceInfoAboutOperator,
        IL1MobileDeviceInfoAboutStatus
    {
    }
}
