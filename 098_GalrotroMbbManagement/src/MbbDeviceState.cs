namespace Galrotro.MbbManagement
{
    /// <summary>
    /// Ready state of a device; the values are those of MBN_READY_STATE, from which the state is
    /// cast.
    /// </summary>
    public enum MbbDeviceState
    {
        Off = 0,
        Initialized = 1,
        /// <summary> The name device-access callers use for Initialized. </summary>
        Enabled = Initialized,
        SimNotInserted = 2,
        BadSim = 3,
        Failure = 4,
        NotActivated = 5,
        /// <summary> The device waits for a PIN (MBN_READY_STATE_DEVICE_LOCKED). </summary>
        Locked = 6,
        /// <summary> The device waits for the PUK (MBN_READY_STATE_DEVICE_BLOCKED). </summary>
        Deviceblocked = 7
    }
}
