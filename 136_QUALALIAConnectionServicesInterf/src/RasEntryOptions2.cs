/*
 * Further RAS entry bit flags, one bit each; 128 and 256 carry no name, so SharePhoneNumbers jumps
 * to 512.
 */
using System;

namespace QUALALIA.ConnectionServices.InterfaceWrapper.WwanWrapper
{
    [Flags]
    public enum RasEntryOptions2
    {
        SharePhoneNumbers = 512,
        DisableNbtOverIP = 64,
        Internet = 32,
        UsePreSharedKey = 16,
        DontUseRasCredentials = 8,
        DontNegotiateMultilink = 4,
        SecureClientForMSNet = 2,
        SecureFileAndPrint = 1,
    }
}
