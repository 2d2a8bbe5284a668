/*
 * Mobile connection states are numbered implicitly from zero, so an uninitialized value is
 * Initialization (0), not the final Unknown (20).
 */
namespace Galrotro.DeviceAccess.Contracts
{
    public enum L1MobileConState
    {
        Initialization,
        SearchForDevice,
        MobileDeviceDetected,
        NoDevice,
        NoSim,
        PinRequired,
        InvalidSim,
        SearchingForNetwork,
        SearchingForSpecNetwork,
        NoNetwork,
        Connected,
        NotConnected,
        Connecting,
        Disconnecting,
        DeviceDisabled,
        HardwareDisabled,
        DevicePoweringOff,
        DevicePoweringOn,
        InUse,
        PppConnected,
        Unknown
    }
}
