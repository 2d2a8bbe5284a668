namespace Galrotro.View.Shared
{
    /// <summary>
    /// Indicates mutually exclusive states for windows where the content should not
    /// be determined by the active tab. The windows are 
    /// Device locked
    /// Pin Required
    /// Available networks
    /// 
    /// Note to developers: This is a code smell indicating that these views might need further refactoring.
    /// </summary>
    public enum SpecialState
    {
        /// <summary>
        /// PinRequired is zero, so an unset value means PinRequired rather than None.
        /// </summary>
        PinRequired = 0,
        AvailableNetworks,
        DeviceLocked,
        WebApplication,
        /// <summary>
        /// None is the last value, not zero; code that means no special state has to set it
        /// explicitly.
        /// </summary>
        None,

        // Names the GUI views use
        AskPin = PinRequired,
        ConnectionStatus = PinRequired,
        ShowAvailableNetworks = AvailableNetworks,
        Searching = AvailableNetworks,
        Green = AvailableNetworks,
        UnlockDevice = DeviceLocked,
        DeviceStatus = DeviceLocked,
        CallNotifier = WebApplication,
    }
}
