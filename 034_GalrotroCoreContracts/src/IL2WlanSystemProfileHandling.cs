using System;
using System.Text;
using Galrotro.Core.Contracts;

namespace Galrotro.Core.Contracts
{
    /// <summary>
    /// Success is 0; every other value names the rule the password broke, split by encryption group
    /// and by character type.
    /// </summary>
    public enum L2WlanPasswordCheckResult
    {
        Success = 0,
        PasswordShouldBeEmpty = 1,
        WrongAsciiPasswordByNoneOrWep = 2,
        WrongHexPasswordByNoneOrWep = 3,
        WrongPasswordByNoneOrWep = 4,
        WrongAsciiPasswordByTkipOrAes = 5,
        WrongHexPasswordByTkipOrAes = 6,
        WrongPasswordByTkipOrAes = 7,
        WrongCombination = 8,
        PasswordCannotBeEmpty = 9,

        // Names the core uses
        Ok = Success,
        NoPasswordButSet = PasswordShouldBeEmpty,
        InvalidAsciiNetworkKey = WrongAsciiPasswordByNoneOrWep,
        InvalidHexNetworkKey = WrongHexPasswordByNoneOrWep,
        InvalidNetworkKeyLength = WrongPasswordByNoneOrWep,
        InvalidAsciiPassPhrase = WrongAsciiPasswordByTkipOrAes,
        InvalidHexPassPhrase = WrongHexPasswordByTkipOrAes,
        InvalidPassPhraseLength = WrongPasswordByTkipOrAes,
        InvalidCombination = WrongCombination,
        InvalidNullOrEmptyPassword = PasswordCannotBeEmpty,
    }

    /// <summary>
    /// Success is 0, so a zero result means the profile was accepted.
    /// </summary>
    public enum L2WlanProfileCheckResult
    {
        Success = 0,
        NotSupportedProfile = 1,
        AlreadyExists = 2,
        InvalidProfile = 3,
        SsidNeeded = 4,
        PasswordNeeded = 5,

        // Names the core uses
        Ok = Success,
        WrongProfileAuthentication = NotSupportedProfile,
        SystemProfileActive = AlreadyExists,
        WrongProfileData = InvalidProfile,
        MissingSsid = SsidNeeded,
        NoNetworkKeyOrPassPhrase = PasswordNeeded,
    }

    /// <summary>
    /// Validation rules for wireless profiles; the interface leaves the rules to each device
    /// implementation.
    /// </summary>
    public interface IL2WlanSystemProfileHandling
    {
        /// <summary>
        /// returns true if automatic mode is allowed for the connection type
        /// implementation can handle for instance stricter rules for VF-1520;
        /// </summary>
        bool IsAutomaticModeAllowed(L2WlanConnectionType connectionType);

        /// <summary>
        /// requested connection type correct according firmware specification?
        /// isPskAllowed=true shows that Ad Hoc combined with "one of the Pre-Shared Key authentication types" 
        /// can be used
        /// </summary>
        bool IsCorrectConnectionType(L2WlanConnectionType connectionType, out bool isPskAllowed);

        /// <summary>
        /// requested auth type correct according firmware specification?
        /// </summary>
        bool IsCorrectAuthenticationType(L2WlanAuthenticationType authenticationType, out bool aesAndTkipAreAllowed);

        /// <summary>
        /// Should be the network key or passphrase specified for the requested combination?
        /// </summary>
        bool IsNetworkKeyOrPassPhraseAllowed(L2WlanAuthenticationType authenticationType, L2WlanEncryptionType encryptionType);

        /// <summary>
        /// The combination is correct according to the firmware specification. The combination checked includes the character type:
        /// On 3G devices the ASCII password has priority, the HEX password validation will be done when the ASCII password fails.
        /// On 4G devices the HEX password has priority, the ASCII password validation will be done when the HEX password fails.
        /// Allowed values eg. Open, None, Ascii:
        ///     1. Open, None, Hex
        ///     2. Open, None, Ascii
        ///     3. Open, Wep, Hex
        ///     4. Open, Wep, Ascii
        ///     5. WpaPsk, Tkip, Ascii
        /// </summary>
        bool IsCorrectCombination(L2WlanAuthenticationType authenticationType, L2WlanEncryptionType encryptionType, 
            L2WlanSystemProfileCharacterType characterType, out int maxPasswordLength);

        /// <summary>
        /// The password should comply with the specified authentication type, encryption type and ascii/hex setting. 
        /// When the network key is either "ascii" or "hex" characters, Device will switch the "ascii" or "hex" setting of this API to the correct one. 
        /// characterType is in/out parameter.
        /// </summary>
        L2WlanPasswordCheckResult CheckPasswordFormat(L2WlanAuthenticationType authenticationType, L2WlanEncryptionType encryptionType,
            ref L2WlanSystemProfileCharacterType characterType, String networkKeyOrPassPhrase);

        /// <summary>
        /// Generates a default profile assuming the device is attached to the specified connection.
        /// </summary>
        L2WlanProfileCheckResult CreateDefaultSystemProfile(IL2WlanConnection connection, out IL2WlanSystemProfile systemProfile);

        /// <summary>
        /// The maximum password length allowed for the specified authentication type
        /// </summary>
        int GetMaximumPasswordLength(L2WlanAuthenticationType authenticationType);
    }
} // Galrotro.Core.Contracts
