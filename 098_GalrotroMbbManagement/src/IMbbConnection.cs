namespace Galrotro.MbbManagement
{
    /// <summary>
    /// The data connection of a device. Connect and Disconnect return the request id of the
    /// asynchronous call (0 on failure); the result comes with OnConnectionComplete and
    /// OnDisconnectComplete of MbbManager.
    /// </summary>
    public interface IMbbConnection : IMbbObject
    {
        string ConnectionId { get; }
        string DeviceId { get; }
        MbbConnectionState State { get; }
        MbbVoiceCallState VoiceCallState { get; }
        ulong Connect();
        ulong Connect(IMbbProfile profile);
        ulong Disconnect();
    }
}
