/*
 * Outcome codes of global Wi-Fi operations: Unknown, then Success, then the other codes numbered
 * in alphabetical groups, with Argument added last as 17.
 */
namespace Galrotro.Core.Contracts
{
    public enum L2GlobalWifiFunctionResult
    {
        /// <summary>
        /// Zero, so an unset field or the enum's default value reads as Unknown.
        /// </summary>
        Unknown = 0,
        Success = 1,

        // A
        AlreadyConnected = 2,
        AlreadyRegistered = 3,
        ApplicationDeactivated = 4,

        // D
        DeviceNotAuthorized = 5,

        // H
        HotspotDirectoryNotFound = 6,

        // I
        InvalidContent = 7,
        InvalidCredentials = 8,

        // M
        MaximumDevicesReached = 9,

        // N
        NoActiveSessionFound = 10,
        NoInternetConnectionAvailable = 11,
        NotRegistered = 12,

        // O
        OperationInProgress = 13,
        
        // S
        ServiceUnavailable = 14,
        SsidNotInHotspotDirectory = 15,

        // U
        UserNotAuthorized = 16,

        // A
        Argument = 17,
    }
}
