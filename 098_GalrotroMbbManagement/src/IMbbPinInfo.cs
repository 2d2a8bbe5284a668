namespace Galrotro.MbbManagement
{
    /// <summary>
    /// PIN state of a device and the attempts left before the PIN (or PUK) blocks.
    /// </summary>
    public interface IMbbPinInfo
    {
        MbbPinState PinState { get; }
        long AttemptsRemaining { get; }
    }
}
