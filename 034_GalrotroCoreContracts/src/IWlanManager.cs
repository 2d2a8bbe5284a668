using System;
using System.Collections.Generic;

namespace Galrotro.Core.Contracts
{
    /// <summary>
    /// This is the interface of the wlan connection manager.
    /// It contains methods to create the wlan profile xml file and the machine
    /// and user profile settings.
    /// </summary>
    [System.CLSCompliant(false)]
    public interface IWlanManager : IConnectionManager
    {
        /// <summary>
        /// Occurs when wlan connection state was changed.
        /// </summary>
        event EventHandler<WlanManagerEventArgs> WlanManagerChanged;

        /// <summary>
        /// Deletes the user profile file and all other profile attributes.
        /// </summary>
        /// <param name="profileName">
        /// The profile name
        /// </param>
        /// <returns>
        /// True, if the file was deleted.
        /// </returns>
        bool DeleteWlanSystemProfile(string profileName);

        /// <summary>
        /// Loads the system profile.
        /// </summary>
        /// <param name="profileName">
        /// The profile name
        /// </param>
        /// <param name="systemProfile"> Out parameter of type WlanSystemProfile which gets filled with loaded data if the loading is successful.
        ///  If method fails out parameter will be null.
        /// </param>
        /// <returns>
        /// True, if the file was loaded.
        /// </returns>
        /// <remarks>
        /// Load a Wlan system profile with the specified name.
        /// By default exist one system profile named "AgnosticProfile" that can not be deleted.
        /// The data in this system profile is allways correct even for an exchanged office network card.
        /// Because there is no profile file for the AgnosticProfile, all field are empty.
        /// If this profile is loaded, the mode is gets manual and the ssid PREFIX_SSID.
        /// </remarks>
        bool LoadWlanSystemProfile(string profileName, out WlanSystemProfile systemProfile);

        /// <summary>
        /// Saves the system profile.
        /// </summary>
        /// <param name="systemProfile">
        /// The system profile.
        /// </param>
        /// <param name="autoVpn"> True to create the autolog off and autologon on vpn reg entries.
        ///  Should be true if we want to edit the profile.
        /// </param>
        /// <returns>
        /// True, if the file was saved.
        /// </returns>
        /// <remarks>
        /// Save a profile xml.
        /// The systemProfile was checked before so that it is valid.
        /// Preconditions:
        /// 1. The profile name must respect specific name convention (e.g. VMWGXX where XX is first four letters of (encrypted) password)
        /// 2. The profile mode and ssid name must respect specific naming convention (e.g. AP_VMWGXX)
        /// 3. new-line-chars, forbidden xml chars and control chars were removed
        /// </remarks>
        bool SaveWlanSystemProfile(WlanSystemProfile systemProfile, bool autoVpn);

        /// <summary>
        /// Specifies user profile list for connect attempt.
        /// </summary>
        /// <param name="profileNames">User profiles list.</param>
        /// <returns>True - action succeded, False - operation failed.</returns>
        bool SetWlanSystemProfileList(List<string> profileNames);

    }

    /// <summary>
    /// Types of changes in the Wlan state
    /// </summary>
    [Flags]
    public enum WlanManagerChange
    {
        /// <summary>
        /// Some device connected
        /// </summary>
        WlanInterfaceArrival = 0x1,

        /// <summary>
        /// Some device disconnected
        /// </summary>
        WlanInterfaceRemoval = 0x2,

        /// <summary>
        /// Connection profile mode changed
        /// </summary>
        WlanConnectionProfileModeChange = 0x4,

        /// <summary>
        /// Connection profile list changed (added or removed an item)
        /// </summary>
        WlanConnectionProfileListChange = 0x8,

        /// <summary>
        /// Connection arrived
        /// </summary>
        WlanConnectionArrival = 0x10,

        /// <summary>
        /// Connection removed
        /// </summary>
        WlanConnectionRemoval = 0x20,

        /// <summary>
        /// Connection status changed
        /// </summary>
        WlanConnectionStatusChange = 0x40,

        /// <summary>
        /// Connection speed changed
        /// </summary>
        WlanConnectionSpeedChange = 0x80,

        /// <summary>
        /// Connection signal quality changed
        /// </summary>
        WlanConnectionSignalQualityChange = 0x100,

        /// <summary>
        /// Connection security enabled changed
        /// </summary>
        WlanConnectionSecurityEnabledChange = 0x200
    }

    /// <summary>
    /// Types of changes in the Lan state
    /// </summary>
    [Flags]
    public enum LanManagerChange
    {
        /// <summary>
        /// Some device connected
        /// </summary>
        LanInterfaceArrival         = 0x01,
        /// <summary>
        /// Some device disconnected
        /// </summary>
        LanInterfaceRemoval         = 0x02,
        /// <summary>
        /// Connection profile arrived
        /// </summary>
        LanConnectionProfileArrival = 0x04,
        /// <summary>
        /// Connection profile removed
        /// </summary>
        LanConnectionProfileRemoval = 0x08,
        /// <summary>
        /// Each LanManagerChange member must stay a distinct single bit, so that several changes
        /// can be reported in one Change value. Any new member should take the next unused bit,
        /// 0x80.
        /// </summary>
        LanConnectionArrival        = 0x10,
        /// <summary>
        /// The values combine by bitwise OR. For example, LanConnectionArrival |
        /// LanConnectionSpeedChange gives 0x10 | 0x40 = 0x50.
        /// </summary>
        LanConnectionRemoval        = 0x20,
        /// <summary>
        /// Because values are combined, a test for this change has to mask the bit, as in (change
        /// &amp; LanConnectionSpeedChange) != 0. An equality test would miss combined values such
        /// as 0x50.
        /// </summary>
        LanConnectionSpeedChange    = 0x40,
    }

    /// <summary>
    /// This enum describes the wlan passord result.
    /// </summary>
    public enum WlanPasswordCheckResult
    {
        /// <summary>
        /// Password equivalent.
        /// </summary>
        Success = 0,

        /// <summary>
        /// Password should be empty.
        /// </summary>
        PasswordShouldBeEmpty,

        /// <summary>
        /// Wrong ASCII password by none or Wep.
        /// </summary>
        WrongAsciiPasswordByNoneOrWep,

        /// <summary>
        /// Wrong Hex password by none or Wep.
        /// </summary>
        WrongHexPasswordByNoneOrWep,

        /// <summary>
        /// Wrong password by none or Wep.
        /// </summary>
        WrongPasswordByNoneOrWep,

        /// <summary>
        /// Wrong ASCII password by Tkip or Aes.
        /// </summary>
        WrongAsciiPasswordByTkipOrAes,

        /// <summary>
        /// Wrong Hex password by Tkip or Aes.
        /// </summary>
        WrongHexPasswordByTkipOrAes,

        /// <summary>
        /// Wrong password by Tkip or Aes.
        /// </summary>
        WrongPasswordByTkipOrAes,

        /// <summary>
        /// Wrong combination.
        /// </summary>
        WrongCombination,

        /// <summary>
        /// Password must not be empty for WEP.
        /// </summary>
        PasswordMustNotBeEmpty,
    }

    /// <summary>
    /// This enum describes the mode of the wlan user profile.
    /// </summary>
    public enum WlanConnectionProfileMode
    {
        // NOTE: This enum and its values are coded in IntelliProfile xml files.
        //       If these values are changed, the IntelliProfile xmls must be changed accordingly.

        /// <summary>
        /// Unknown
        /// </summary>
        Unknown = 0,

        /// <summary>
        /// Automatic
        /// </summary>
        Automatic,

        /// <summary>
        /// Manual
        /// </summary>
        Manual
    }

    /// <summary>
    /// This enum describes the wlan connection type.
    /// </summary>
    public enum WlanConnectionType
    {
        // NOTE: This enum and its values are coded in IntelliProfile xml files.
        //       If these values are changed, the IntelliProfile xmls must be changed accordingly.

        /// <summary>
        /// Unknown
        /// </summary>
        Unknown = 0,

        /// <summary>
        /// Infrastructure
        /// </summary>
        Infrastructure = 1,

        /// <summary>
        /// AdHoc
        /// </summary>
        AdHoc = 2,
    }

    /// <summary>
    /// This enum describes the wlan authentication type.
    /// </summary>
    public enum WlanAuthenticationType
    {
        // NOTE: This enum and its values are coded in IntelliProfile xml files.
        //       If these values are changed, the IntelliProfile xmls must be changed accordingly.

        /// <summary>
        /// Unknown
        /// </summary>
        Unknown = 0,

        /// <summary>
        /// Open
        /// </summary>
        Open = 1,

        /// <summary>
        /// Shared
        /// </summary>
        Shared = 2,

        /// <summary>
        /// Wpa-Psk
        /// </summary>
        Wpapsk = 3,

        /// <summary>
        /// Wpa2-Psk
        /// </summary>
        Wpa2psk = 4,

        /// <summary>
        /// Unsupported new option
        /// </summary>
        Unsupported = 5
    }

    /// <summary>
    /// This enum describes the wlan encryption type.
    /// </summary>
    public enum WlanEncryptionType
    {
        // NOTE: This enum and its values are coded in IntelliProfile xml files.
        //       If these values are changed, the IntelliProfile xmls must be changed accordingly.

        /// <summary>
        /// Unknown
        /// </summary>
        Unknown = 0,

        /// <summary>
        /// None
        /// </summary>
        None = 1,

        /// <summary>
        /// Wep
        /// </summary>
        Wep = 2,

        /// <summary>
        /// Tkip
        /// </summary>
        Tkip = 3,

        /// <summary>
        /// Aes
        /// </summary>
        Aes = 4
    }
}
