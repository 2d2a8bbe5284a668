namespace Galrotro.View.Notification
{
    /// <summary>
    /// Possible values for notification widget.
    /// </summary>
    public enum NotificationState
    {
        /// <summary>
        /// Members take implicit values in declaration order, so None is 0 and is also what an
        /// unassigned NotificationState field holds.
        /// </summary>
        None,               // None     - Hide the notification icon and stop monitoring
        NoDevice,           // NoDevice - No must supported device found
        DeviceInUse,        // DeviceInUse - must supported device is in use.
        NoNetwork,          // NoNetwork - Mobile decice found, but not network
        NotConnected,       // NoneConnection - No connection and none is possible
        Connecting,         // Connecting - Conneciton setup in progress but not yet complete
        Connected,          // Connected - Connection established
        NewConnectionAvailable, // New connection available but still not connected
        Disconnecting,      // Disconnecting - Diconnection in progress but not yet complete
        /// <summary>
        /// Disconnect and Connect record user requests, not observed link states, per their own
        /// comments.
        /// </summary>
        Disconnect,         // Disconnect - User has requested a Disconnection
        Connect,            // Connect - User has requested a connection
        /// <summary>
        /// Add new members after this one; inserting earlier shifts every later member's numeric
        /// value.
        /// </summary>
        BetterConnectionAvailable   // New better connection available but still not connected
    }
}
