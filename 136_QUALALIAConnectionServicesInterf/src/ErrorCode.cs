/*
 * Startup result codes from 0 to 11; NoError is zero, so a default ErrorCode reads as NoError, and
 * every nonzero value names a failure kind.
 */
namespace QUALALIA.ConnectionServices.InterfaceWrapper.WwanWrapper
{
    public enum ErrorCode
    {
        NoDevice = 6,
        UnspecifiedError = 11,
        InitFailed = 10,
        UnsupportedDevice = 9,
        ProfileNa = 8,
        OpenFailed = 7,
        MemFailed = 5,
        ThreadError = 4,
        MfcInitFailed = 3,
        MultipleInstances = 2,
        FeatureNa = 1,
        NoError = 0,
    }
}
