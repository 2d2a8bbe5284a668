using System;
using System.Text;
using Galrotro.Core.Contracts;

namespace Galrotro.Core.Contracts
{
    /// <summary>
    /// Values are explicit, so they can be stored or passed across a boundary as numbers;
    /// renumbering changes what existing data means.
    /// </summary>
    public enum L2WlanConnectionType
    {
        Unknown = 0,
        Infrastructure = 1,
        AdHoc = 2,

        // Names the core uses
        Adhoc = AdHoc,

        // Names the GUI uses
        None = Unknown,
        NotConfigured = Unknown,
    }

    public enum L2WlanConnectionProfileMode
    {
        Unknown = 0,
        Automatic = 1,
        Manual = 2,

        // Names the core uses
        Auto = Automatic,

        // Names the GUI uses
        None = Unknown,
        NotConfigured = Unknown,

        // Names the application host uses
        AutoConnect = Automatic,
        Enabled = Automatic,
    }

    /// <summary>
    /// Unsupported is a value of its own, apart from Unknown, so a profile that was read but cannot
    /// be handled differs from one that is unset.
    /// </summary>
    public enum L2WlanAuthenticationType
    {
        Unknown = 0,
        Open = 1,
        Shared = 2,
        Wpapsk = 3,
        Wpa2psk = 4,
        Unsupported = 5,

        // Names the core uses (WPA and RSNA as the older converter took them: WPA with 802.1X is
        // unsupported, RSNA with RSNA-PSK is WPA2-PSK)
        OpenSystem = Open,
        SharedKey = Shared,
        Wpa = Unsupported,
        WpaPsk = Wpapsk,
        Rsna = Wpa2psk,

        // Names the GUI uses
        None = Unknown,
        NotConfigured = Unknown,
        WPA_PSK = Wpapsk,
        WPA2_PSK = Wpa2psk,
    }

    public enum L2WlanEncryptionType
    {
        Unknown = 0,
        None = 1,
        Wep = 2,
        Tkip = 3,
        Aes = 4,

        // Names the core uses (the cipher algorithms: WEP-40, WEP-104, CCMP)
        Wep40 = Wep,
        Wep104 = Wep,
        Rna = Aes,

        // Names the GUI uses
        NotConfigured = Unknown,
        None_ = None,
        WEP = Wep,
        TKIP = Tkip,
        AES = Aes,
    }

    /// <summary>
    /// Says how NetworkKeyOrPassPhrase is to be read, as ASCII text or as hex digits; None fits the
    /// combinations without a key.
    /// </summary>
    public enum L2WlanSystemProfileCharacterType
    {
        None = 0,
        Ascii = 1,
        Hex = 2,

        // Names the core uses
        EmptyPassword = None,

        // Names the GUI uses
        NotSet = None,
        ASCII = Ascii,
    }

    /// <summary>
    /// Flags: each member is its own bit, so one notification can carry several changes, for
    /// example 16 | 128 = 144 for a connection arriving with a status change. New members need the
    /// next free power of two.
    /// </summary>
    [Flags]
    public enum L2WlanManagerChange
    {
        WlanInterfaceArrival = 1,
        WlanInterfaceRemoval = 2,
        WlanConnectionProfileModeChange = 4,
        WlanConnectionProfileListChange = 8,
        WlanConnectionArrival = 16,
        WlanConnectionRemoval = 32,
        WlanConnectionTypeChange = 64,
        WlanConnectionStatusChange = 128,
        WlanConnectionSignalQualityInPercentChange = 256,
        WlanConnectionSignalQualityInFiveBarsChange = 512,
        WlanConnectionSecurityEnabledChange = 1024,
    }
} // Galrotro.Core.Contracts

namespace Galrotro.Core.Contracts
{
    /// <summary>
    /// 
    /// Wlan Profile Name
    /// Wlan SSID
    /// Connection type 
    ///     Infrastructure = (1 << 0),
    ///    Ad Hoc = (1 << 1)
    /// Connection mode
    ///     L2WlanConnectionProfileMode.Manual
    ///     L2WlanConnectionProfileMode.Automatic
    /// 
    /// Authentication Type
    ///     L2WlanAuthenticationType.Open
    ///     L2WlanAuthenticationType.Wpapsk
    ///     L2WlanAuthenticationType.Wpa2psk
    ///     
    /// Encryption Type
    ///     L2WlanEncryptionType.None
    ///     L2WlanEncryptionType.Wep
    ///     L2WlanEncryptionType.Tkip
    ///     L2WlanEncryptionType.Aes
    ///     
    /// Character Type
    ///     L2WlanSystemProfileCharacterType.Ascii;
    ///     L2WlanSystemProfileCharacterType.Hex
    ///     
    /// Key
    ///    [Open with encryption]
    ///    Encryption = Wep
    ///    L2WlanSystemProfileCharacterType.Ascii
    ///    L2WlanSystemProfileCharacterType.Hex
    ///    
    ///    [WPA-PSK and TKIP or AES]
    ///    Encryption = TKIP or AES
    ///    L2WlanSystemProfileCharacterType.Ascii
    ///    L2WlanSystemProfileCharacterType.Hex
    /// 
    /// </summary>
    public interface IL2WlanSystemProfile
    {
        /// <summary>
        /// Network name
        /// </summary>
        String Name { get; }

        /// <summary>
        /// Network SSID
        /// </summary>
        String Ssid { get; }

        /// <summary>
        /// Wlan connection type
        /// </summary>
        L2WlanConnectionType ConnectionType { get; }

        /// <summary>
        /// Wlan connection mode
        /// </summary>
        L2WlanConnectionProfileMode ConnectionMode { get; }

        /// <summary>
        /// Wlan authentication type
        /// </summary>
        L2WlanAuthenticationType AuthenticationType { get; }

        /// <summary>
        /// Wlan encryption type
        /// </summary>
        L2WlanEncryptionType EncryptionType { get; }

        /// <summary>
        /// Type of in which the Wlan password is specified
        /// </summary>
        L2WlanSystemProfileCharacterType CharacterType { get; }

        /// <summary>
        /// Wlan password
        /// </summary>
        String NetworkKeyOrPassPhrase { get; }
    }
} // Galrotro.Core.Contracts
