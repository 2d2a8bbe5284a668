namespace Galrotro.MbbManagement
{
    /// <summary>
    /// The PIN a device currently asks for: its type, mode, format and length limits.
    /// </summary>
    public interface IMbbPin : IMbbObject
    {
        MbbPinFormat PinFormat { get; }
        int MaxPinLength { get; }
        int MinPinLength { get; }
        MbbPinMode PinMode { get; }
        MbbPinType PinType { get; }
        string DeviceId { get; }
    }
}
