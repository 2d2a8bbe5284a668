namespace Galrotro.DeviceAccess.Contracts
{
    /// <summary>
    /// Everything known about the mobile connection: its byte counters and its state, each stamped
    /// with its own change ticks.
    /// </summary>
    public interface IL1MobileConnectionInfo : IL1MobileConnectionInfoAboutData, IL1MobileConnectionInfoAboutState
    {
    }
}
