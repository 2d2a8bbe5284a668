namespace Galrotro.MbbManagement
{
    /// <summary>
    /// PIN state of a device. NotRequired, Enabled and Blocked take the values of MBN_PIN_STATE
    /// (none, enter PIN, enter PUK), from which the state is cast; PinStateUnknown is the state
    /// before the device has reported one.
    /// </summary>
    public enum MbbPinState
    {
        /// <summary> No PIN has to be entered now. </summary>
        NotRequired = 0,
        /// <summary> The PIN has to be entered. </summary>
        Enabled = 1,
        /// <summary> The PIN is blocked: the PUK has to be entered. </summary>
        Blocked = 2,
        /// <summary> The PIN check is switched off. </summary>
        Disabled = 3,
        PinStateUnknown = 4
    }
}
