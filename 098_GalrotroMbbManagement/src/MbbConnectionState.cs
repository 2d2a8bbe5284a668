namespace Galrotro.MbbManagement
{
    /// <summary>
    /// Activation state of a data connection; the values are those of MBN_ACTIVATION_STATE, from
    /// which the state is cast. Device-access callers name the same states Unknown, Connected,
    /// Connecting, Disconnected and Disconnecting.
    /// </summary>
    public enum MbbConnectionState
    {
        /// <summary> No state known (not read yet, or the read failed). </summary>
        None = 0,
        Unknown = None,
        Activated = 1,
        Connected = Activated,
        Activating = 2,
        Connecting = Activating,
        Deactivated = 3,
        Disconnected = Deactivated,
        Deactivating = 4,
        Disconnecting = Deactivating,
        /// <summary> A voice call holds the device; the activation states above do not give it. </summary>
        VoiceCallActive = 5
    }
}
