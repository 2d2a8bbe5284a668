/*
 * Declares a two-value PIN state: PinDisabled or PinEnabled.
 */
namespace Quickstartsdk.Level1.Galrotro
{
    public enum QsPinOperationalState
    {
        PinDisabled,
        PinEnabled
    }
}
