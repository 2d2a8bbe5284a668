/*
 * Declares PinOpState with explicit integer codes, and Unknown as zero.
 */
namespace Quickstartsdk.Level0
{
    public enum PinOpState
    {
        Unknown = 0,
        PinFailed = 256,
        PinDisabled = 258,
        PinValidate = 259
    }
}
