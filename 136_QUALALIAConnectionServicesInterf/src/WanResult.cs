/*
 * Result codes for device operations, from 0 to 28, passed to callbacks such as PowerChange and
 * DisconnectFailed. Success is zero, so a default WanResult reads as success. Every other value
 * names a specific outcome, and the members are declared out of numeric order.
 */
namespace QUALALIA.ConnectionServices.InterfaceWrapper.WwanWrapper
{
    public enum WanResult
    {
        Disabled = 26,
        Enabled = 25,
        PortBlocked = 19,
        Timeout = 21,
        UserProfileMissing = 28,
        Resetting = 27,
        NotUnlocked = 24,
        NotEnabled = 23,
        InvalidMsl = 22,
        InvalidSmsValidity = 20,
        Aborted = 18,
        DevcomFailed = 17,
        NotAvailable = 16,
        NotReady = 15,
        MemTypeNotSupported = 14,
        DevInfoChanged = 13,
        NoDevice = 12,
        CharSizeNotSupported = 11,
        TooLarge = 10,
        CantEncode = 9,
        VersionNotSupported = 8,
        NoMessages = 7,
        InvalidMemSize = 6,
        InvalidStruct = 5,
        NullPointer = 4,
        InvalidParameter = 3,
        NotSupported = 2,
        Error = 1,
        Success = 0
    }
}
