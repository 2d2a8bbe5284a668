using System;
using System.Diagnostics;
using System.IO;
using System.Security;
using System.Text;
using System.Xml;

using Galrotro.Core.Contracts;
using Galrotro.Core.Internals.WlanManager;


namespace Galrotro.Core.Internals.WlanManager
{
  /// <summary>
  ///    This class implements the WLAN system profile handling interface.
  /// </summary>
  internal class WlanSystemProfileHandling : IL2WlanSystemProfileHandling
  {
    #region Constants

    private const string wlanStringIbss              = "IBSS";
    private const string wlanStringEss               = "ESS";
    private const string wlanStringAuto              = "auto";
    private const string wlanStringManual            = "manual";
    private const string wlanStringOpen              = "open";
    private const string wlanStringShared            = "shared";
    private const string wlanStringWpapsk            = "WPAPSK";
    private const string wlanStringWpa2psk           = "WPA2PSK";
    private const string wlanStringNone              = "none";
    private const string wlanStringWep               = "WEP";
    private const string wlanStringTkip              = "TKIP";
    private const string wlanStringAes               = "AES";
    private const string wlanStringNetworkKey        = "networkKey";
    private const string wlanStringPassPhrase        = "passPhrase";

    #endregion


    #region Static fields

    /// <summary>
    /// The template writes nonBroadcast as true for every profile, and {6} is either empty or a
    /// complete sharedKey block ending in a newline.
    /// </summary>
    static private string wlanProfileTemplate        =
      "<WLANProfile xmlns=\"http://www.microsoft.com/networking/WLAN/profile/v1\">" + Environment.NewLine +
      "  <name>{0}</name>" + Environment.NewLine +
      "  <SSIDConfig>" + Environment.NewLine +
      "    <SSID>" + Environment.NewLine +
      "      <name>{1}</name>" + Environment.NewLine +
      "    </SSID>" + Environment.NewLine +
      "    <nonBroadcast>true</nonBroadcast>" + Environment.NewLine +
      "  </SSIDConfig>" + Environment.NewLine +
      "  <connectionType>{2}</connectionType>" + Environment.NewLine +
      "  <connectionMode>{3}</connectionMode>" + Environment.NewLine +
      "  <MSM>" + Environment.NewLine +
      "    <security>" + Environment.NewLine +
      "      <authEncryption>" + Environment.NewLine +
      "        <authentication>{4}</authentication>" + Environment.NewLine +
      "        <encryption>{5}</encryption>" + Environment.NewLine +
      "      </authEncryption>" + Environment.NewLine +
      "{6}" +
      "    </security>" + Environment.NewLine +
      "  </MSM>" + Environment.NewLine +
      "</WLANProfile>" + Environment.NewLine;

    /// <summary>
    /// protected is always false, so keyMaterial holds the key as plain text.
    /// </summary>
    static private string wlanProfileSharedKeyTemplate =
      "      <sharedKey>" + Environment.NewLine +
      "        <keyType>{0}</keyType>" + Environment.NewLine +
      "        <protected>false</protected>" + Environment.NewLine +
      "        <keyMaterial>{1}</keyMaterial>" + Environment.NewLine +
      "      </sharedKey>" + Environment.NewLine;
    #endregion


    #region IL2WlanHandling implementation.

    /// <summary>
    /// Checks if automatic mode is allowed.
    /// </summary>
    /// <param name="connectionType">Connection type to check.</param>
    /// <returns>Automatic mode is allowed.</returns>
    public bool IsAutomaticModeAllowed(L2WlanConnectionType connectionType)
    {
      if (connectionType == L2WlanConnectionType.Infrastructure)
      {
        return true;
      }

      return false;
    }

    /// <summary>
    /// Checks if combination of WLAN connection type is correct.
    /// </summary>
    /// <param name="connectionType">Connection type to check.</param>
    /// <param name="isPskAllowed">Is PSK allowed for this connection type.</param>
    /// <returns>Combination is correct.</returns>
    public bool IsCorrectConnectionType(L2WlanConnectionType connectionType, out bool isPskAllowed)
    {
      // The out value must be assigned on every path, including the false return.
      isPskAllowed = false;

      switch (connectionType)
      {
        case L2WlanConnectionType.Ad_Hoc:
          return true;
        case L2WlanConnectionType.Infrastructure:
          isPskAllowed = true;
          return true;
        default:
          return false;
      }
    }

    /// <summary>
    /// Checks if combination of WLAN authentication type is correct.
    /// </summary>
    /// <param name="authenticationType">Authentication type to check.</param>
    /// <param name="aesAndTkipAreAllowed">Are AES and TKIP allowed for this authentication type.</param>
    /// <returns>Combination is correct.</returns>
    public bool IsCorrectAuthenticationType(L2WlanAuthenticationType authenticationType, out bool aesAndTkipAreAllowed)
    {
      // Defaulted so unknown authentication types report that AES and TKIP are not allowed.
      aesAndTkipAreAllowed = false;

      switch (authenticationType)
      {
        case L2WlanAuthenticationType.Open:
        case L2WlanAuthenticationType.Shared:
          return true;
        case L2WlanAuthenticationType.Wpa_PSK:
        case L2WlanAuthenticationType.Wpa2_PSK:
          aesAndTkipAreAllowed = true;
          return true;
        default:
          return false;
      }
    }

    /// <summary>
    /// Checks if entering network key or pass phrase is allowed.
    /// </summary>
    /// <param name="authenticationType">Authentication to check.</param>
    /// <param name="encryptionType">Encryption to check.</param>
    /// <returns>Network key or passphrase is allowed.</returns>
    public bool IsNetworkKeyOrPassPhraseAllowed(L2WlanAuthenticationType authenticationType, L2WlanEncryptionType encryptionType)
    {
      switch (authenticationType)
      {
        case L2WlanAuthenticationType.Open:
          // With Open authentication only WEP takes a key; Open with None is handled as keyless in
          // CheckPasswordFormat.
          if (encryptionType == L2WlanEncryptionType.Wep)
          {
            return true;
          }
          return false;
        case L2WlanAuthenticationType.Shared:
          switch (encryptionType)
          {
            // Shared authentication accepts a key even with encryption None, unlike Open.
            case L2WlanEncryptionType.None:
            case L2WlanEncryptionType.Wep:
              return true;
            default:
              return false;
          }
        case L2WlanAuthenticationType.Wpa_PSK:
        case L2WlanAuthenticationType.Wpa2_PSK:
          switch (encryptionType)
          {
            case L2WlanEncryptionType.Aes:
            case L2WlanEncryptionType.Tkip:
              return true;
            default:
              return false;
          }
        default:
          return false;
      }
    }

    /// <summary>
    /// Checks if combination of authentication, encryption, character type and password length is correct.
    /// </summary>
    /// <param name="authenticationType">Authentication type to check.</param>
    /// <param name="encryptionType">Encryption type to check.</param>
    /// <param name="characterType">Character type to check.</param>
    /// <param name="maxPasswordLength">Maximum password length allowed for specified combination.</param>
    /// <returns>Combination is correct.</returns>
    public bool IsCorrectCombination(L2WlanAuthenticationType authenticationType,
                                     L2WlanEncryptionType encryptionType,
                                     L2WlanSystemProfileCharacterType characterType,
                                     out int maxPasswordLength)
    {
      // Stays 0 for every combination that returns false, so callers can treat 0 as "no password
      // field".
      maxPasswordLength = 0;

      switch (authenticationType)
      {
        case L2WlanAuthenticationType.Open:
          if (encryptionType == L2WlanEncryptionType.Wep)
          {
            switch (characterType)
            {
              case L2WlanSystemProfileCharacterType.Ascii:
                // 13 ASCII or 26 hex characters are the longest WEP keys that CheckPasswordFormat
                // accepts.
                maxPasswordLength = 13;
                return true;
              case L2WlanSystemProfileCharacterType.Hexadecimal:
                maxPasswordLength = 26;
                return true;
              default:
                return false;
            }
          }
          return false;
        case L2WlanAuthenticationType.Shared:
          switch (encryptionType)
          {
            case L2WlanEncryptionType.None:
            case L2WlanEncryptionType.Wep:
              switch (characterType)
              {
                case L2WlanSystemProfileCharacterType.Ascii:
                  maxPasswordLength = 13;
                  return true;
                case L2WlanSystemProfileCharacterType.Hexadecimal:
                  maxPasswordLength = 26;
                  return true;
                default:
                  return false;
              }
            default:
              return false;
          }
        case L2WlanAuthenticationType.Wpa_PSK:
        case L2WlanAuthenticationType.Wpa2_PSK:
          switch (encryptionType)
          {
            case L2WlanEncryptionType.Aes:
            case L2WlanEncryptionType.Tkip:
              switch (characterType)
              {
                case L2WlanSystemProfileCharacterType.Ascii:
                  // WPA passphrases allow up to 63 ASCII characters, while a 64-character value is
                  // only valid as hex.
                  maxPasswordLength = 63;
                  return true;
                case L2WlanSystemProfileCharacterType.Hexadecimal:
                  maxPasswordLength = 64;
                  return true;
                default:
                  return false;
              }
            default:
              return false;
          }
        default:
          return false;
      }
    }

    /// <summary>
    /// Checks format of network key or pass phrase and may change character type if
    /// already entered character type doesn't match the password length.
    /// </summary>
    /// <param name="authenticationType">Authentication type to check with network key or pass phrase.</param>
    /// <param name="encryptionType">Encryption type to check with network key or pass phrase.</param>
    /// <param name="characterType">Character type which has been entered for the network key or pass phrase.</param>
    /// <param name="networkKeyOrPassPhrase">Network key or pass phrase itself.</param>
    /// <returns>Result of check and mapping of network key respectively pass phrase value.</returns>
    public L2WlanPasswordCheckResult CheckPasswordFormat(L2WlanAuthenticationType authenticationType,
                                                            L2WlanEncryptionType encryptionType,
                                                            ref L2WlanSystemProfileCharacterType characterType,
                                                            string networkKeyOrPassPhrase)
    {
      // Open authentication with no encryption is the only combination where the key must be
      // absent: any non-empty value is rejected, and on success the character type is forced to
      // None so it matches what ConvertXmlToWlanSystemProfile produces for such profiles.
      if (authenticationType == L2WlanAuthenticationType.Open && encryptionType == L2WlanEncryptionType.None)
      {
        // NetworkKey is optional

        if (!String.IsNullOrEmpty(networkKeyOrPassPhrase))
        {
          // Fail

          return L2WlanPasswordCheckResult.NetworkKeyNotOptional;
        }

        // Pass

        characterType = L2WlanSystemProfileCharacterType.None;
        return L2WlanPasswordCheckResult.Okay;
      }

      // empty passwords in general are NOT allowed.

      // otherwise passwords are required

      if (String.IsNullOrEmpty(networkKeyOrPassPhrase))
      {
        // Fail

        return L2WlanPasswordCheckResult.NetworkKeyRequired;
      }

      // NetworkKey

      if ((authenticationType == L2WlanAuthenticationType.Open && encryptionType == L2WlanEncryptionType.Wep)
        || (authenticationType == L2WlanAuthenticationType.Shared && (encryptionType == L2WlanEncryptionType.None || encryptionType == L2WlanEncryptionType.Wep)))
      {
        // The key is known non-empty here because of the earlier check, so the length read always
        // happens.
        int passwordLength = 0;

        if (!String.IsNullOrEmpty(networkKeyOrPassPhrase))
        {
          passwordLength = networkKeyOrPassPhrase.Length;
        }

        bool characterTypeIsSupported = (characterType == L2WlanSystemProfileCharacterType.Ascii || characterType == L2WlanSystemProfileCharacterType.Hexadecimal);

        // Network key lengths are checked against fixed sizes: 5 or 13 characters are taken as
        // ASCII, 10 or 26 as hexadecimal (twice as many hex digits for the same key, e.g. 5 ASCII
        // chars = 10 hex digits). Any other length is never Okay.
        if(passwordLength == 5 || passwordLength == 13)
        {
          // An unset or unknown character type is replaced by the one the length implies, and the
          // ref parameter carries that choice back to the caller. An explicitly chosen type is
          // never overwritten, only warned about.
          if (!characterTypeIsSupported)
          {
            // set default character type 

            characterType = L2WlanSystemProfileCharacterType.Ascii;
          }
          if (characterType == L2WlanSystemProfileCharacterType.Ascii)
          {
            // Pass

            return L2WlanPasswordCheckResult.Okay;
          }
          else
          {
            // critical warning about character type is returned

            return L2WlanPasswordCheckResult.PasswordHexadecimalCharacterTypeWarning;
          }
        }
        else if (passwordLength == 10 || passwordLength == 26)
        {
          if (!characterTypeIsSupported)
          {
            // set default character type 

            characterType = L2WlanSystemProfileCharacterType.Hexadecimal;
          }
          if (characterType == L2WlanSystemProfileCharacterType.Hexadecimal)
          {
            // Pass

            return L2WlanPasswordCheckResult.Okay;
          }
          else
          {
            // critical warning about character type is returned

            return L2WlanPasswordCheckResult.PasswordAsciiCharacterTypeWarning;
          }
        }
        else
        {
          // With an unsupported character type and a length that fits no key size, there is
          // nothing to infer a type from, so this is the only hard length failure for network
          // keys.
          if (!characterTypeIsSupported)
          {
            // Fail

            return L2WlanPasswordCheckResult.InvalidPasswordLength;
          }
          // The warning names the entered type rather than a length error, so the caller can show
          // a type-specific message even though the length is wrong for either type.
          if (characterType == L2WlanSystemProfileCharacterType.Ascii)
          {
            // critical warning about character type is returned

            return L2WlanPasswordCheckResult.PasswordAsciiCharacterTypeWarning;
          }
          else
          {
            // critical warning about character type is returned

            return L2WlanPasswordCheckResult.PasswordHexadecimalCharacterTypeWarning;
          }
        }
      }

      // PassPhrase

      if (authenticationType == L2WlanAuthenticationType.Wpa_PSK
        || authenticationType == L2WlanAuthenticationType.Wpa2_PSK)
      {
        if (encryptionType == L2WlanEncryptionType.Aes
          || encryptionType == L2WlanEncryptionType.Tkip)
        {
          int passwordLength = 0;

          if (!String.IsNullOrEmpty(networkKeyOrPassPhrase))
          {
            passwordLength = networkKeyOrPassPhrase.Length;
          }

          bool characterTypeIsSupported = (characterType == L2WlanSystemProfileCharacterType.Ascii || characterType == L2WlanSystemProfileCharacterType.Hexadecimal);

          // Passphrases of 8 to 63 characters count as ASCII; exactly 64 counts as hexadecimal.
          // The 63/64 limits match the maximum lengths IsCorrectCombination reports for WPA.
          if (passwordLength >= 8 && passwordLength <= 63)
          {
            if (!characterTypeIsSupported)
            {
              // set default character type

              characterType = L2WlanSystemProfileCharacterType.Ascii;
            }
            if(characterType == L2WlanSystemProfileCharacterType.Ascii)
            {
              // Pass

              return L2WlanPasswordCheckResult.Okay;
            }
            else
            {
              // critical warning about character type is returned

              return L2WlanPasswordCheckResult.PassPhraseHexadecimalCharacterTypeWarning;
            }
          }
          else
          {
            // Lengths 0 to 7 and above 64 end up here; they never pass, only warn or fail.
            if (passwordLength == 64)
            {
              if (!characterTypeIsSupported)
              {
                // set default character type

                characterType = L2WlanSystemProfileCharacterType.Hexadecimal;
              }
              if (characterType == L2WlanSystemProfileCharacterType.Hexadecimal)
              {
                // Pass

                return L2WlanPasswordCheckResult.Okay;
              }
              else
              {
                // critical warning about character type is returned

                return L2WlanPasswordCheckResult.PassPhraseAsciiCharacterTypeWarning;
              }
            }
            else
            {
              if (!characterTypeIsSupported)
              {
                // Fail

                return L2WlanPasswordCheckResult.InvalidPassPhraseLength;
              }
              if (characterType == L2WlanSystemProfileCharacterType.Ascii)
              {
                return L2WlanPasswordCheckResult.PassPhraseAsciiCharacterTypeWarning;
              }
              else
              {
                // critical warning about character type is returned

                return L2WlanPasswordCheckResult.PassPhraseHexadecimalCharacterTypeWarning;
              }
            }
          }
        }
      }

      // Reached for authentication and encryption pairs that use neither a network key nor a
      // passphrase, e.g. WPA with WEP or Open with TKIP.
      return L2WlanPasswordCheckResult.NotApplicable;
    }

    #endregion


    #region Implementation

    /// <summary>
    ///    Converts a given WLAN profile from its XML presentation to an object of type
    ///    <see cref="WlanSystemProfile">WlanSystemProfile</see>.
    /// </summary>
    /// <param name="profileXml">WLAN system profile string.</param>
    /// <param name="systemProfile">WLAN system profile object.</param>
    internal void AnalyseWlanSystemProfile(string profileXml, ref WlanSystemProfile systemProfile)
    {
      // On failure the profile keeps whatever fields the conversion had not yet set; only
      // AuthenticationType is marked Unsupported, and IsSupportedProfile checks exactly that
      // field.
      if (!ConvertXmlToWlanSystemProfile(profileXml, ref systemProfile))
      {
        WlanManager.LogMessage(TraceLevel.Warning, "unsupported WLAN profile");

        systemProfile.AuthenticationType = L2WlanAuthenticationType.Unsupported;
      }
    }

    /// <summary>
    ///    Checks if a given WLAN system profile has a supported authentication and
    ///    encryption combination.
    /// </summary>
    /// <param name="systemProfile">WLAN system profile object.</param>
    /// <returns><b>true</b> if the WLAN system profile has a supported authentication
    /// and encryption combination, otherwise <b>false</b>.</returns>
    internal bool IsSupportedProfile(IL2WlanSystemProfile systemProfile)
    {
      // check argument

      if (systemProfile == null)
      {
        throw new ArgumentNullException("systemProfile");
      }

      // Only the Unsupported marker set by AnalyseWlanSystemProfile makes a profile unsupported;
      // other field values are not checked here.
      if (systemProfile.AuthenticationType == L2WlanAuthenticationType.Unsupported)
      {
        return false;
      }

      return true;
    }

    /// <summary>
    ///    Checks if a given WLAN system profile has a valid authentication and
    ///    encryption combination.
    /// </summary>
    /// <param name="systemProfile">WLAN system profile object.</param>
    /// <returns><b>true</b> if the WLAN system profile has a valid authentication
    /// and encryption combination, otherwise <b>false</b>.</returns>
    public bool IsValidProfile(IL2WlanSystemProfile systemProfile)
    {
      // check argument

      if (systemProfile == null)
      {
        throw new ArgumentNullException("systemProfile");
      }

      // Each field is checked only for being a known value; pairings such as WPA with WEP still
      // pass, unlike in IsNetworkKeyOrPassPhraseAllowed.
      switch (systemProfile.AuthenticationType)
      {
        case L2WlanAuthenticationType.Open:
        case L2WlanAuthenticationType.Shared:
        case L2WlanAuthenticationType.Wpa_PSK:
        case L2WlanAuthenticationType.Wpa2_PSK:
          switch (systemProfile.ConnectionMode)
          {
            case L2WlanConnectionProfileMode.Automatic:
            case L2WlanConnectionProfileMode.Manual:
              switch (systemProfile.ConnectionType)
              {
                case L2WlanConnectionType.Ad_Hoc:
                case L2WlanConnectionType.Infrastructure:
                  switch (systemProfile.EncryptionType)
                  {
                    case L2WlanEncryptionType.None:
                    case L2WlanEncryptionType.Wep:
                    case L2WlanEncryptionType.Tkip:
                    case L2WlanEncryptionType.Aes:
                      return true; // applies for ALL authentication types

                    default:
                      return false;
                  }
                default:
                  return false;
              }
            default:
              return false;
          }
        default:
          return false;
      }
    }

    /// <summary>
    /// Extracts connection mode from WLAN profile XML string.
    /// </summary>
    /// <param name="profileXml">WLAN profile as XML string.</param>
    /// <returns>Connection profile mode.</returns>
    internal L2WlanConnectionProfileMode ExtractWlanConnectionProfileModeFromXml(string profileXml)
    {
      using (XmlTextReader reader = new XmlTextReader(new StringReader(profileXml)))
      {
        // Clearing the resolver keeps the reader from loading external entities or DTDs referenced
        // by the profile text.
        reader.XmlResolver = null;

        // Parse the file and extract connection mode

        bool elementFound = false;
        while (reader.Read())
        {
          if ((reader.NodeType == XmlNodeType.Element) && 
            (reader.Name == "connectionMode"))
          {
            elementFound = true;
            break;
          }
        }

        // A missing connectionMode element means Automatic, the same default
        // ConvertXmlToWlanSystemProfile uses.
        if (!elementFound)
        {
          return L2WlanConnectionProfileMode.Automatic;
        }

        // move to value of connection mode element

        if (!reader.Read() || reader.NodeType != XmlNodeType.Text)
        {
          return L2WlanConnectionProfileMode.Unsupported;
        }

        // Matching is case-sensitive, so "Auto" is Unsupported.
        switch (reader.Value)
        {
          case wlanStringAuto:
            return L2WlanConnectionProfileMode.Automatic;
          case wlanStringManual:
            return L2WlanConnectionProfileMode.Manual;
          default:
            return L2WlanConnectionProfileMode.Unsupported;
        }
      }
    }


    /// <summary>
    ///    Converts a given WLAN profile from its XML presentation to an object of type
    ///    <see cref="WlanSystemProfile">WlanSystemProfile</see>.
    /// </summary>
    /// <param name="profileXml">WLAN system profile string.</param>
    /// <param name="systemProfile">WLAN system profile object.</param>
    /// <returns><b>true</b> if the conversion worked, otherwise <b>false</b>.</returns>
    private bool ConvertXmlToWlanSystemProfile (string profileXml, ref WlanSystemProfile systemProfile)
    {
      using (XmlTextReader reader = new XmlTextReader(new StringReader(profileXml)))
      {
        reader.XmlResolver = null;

        // Parse the file and extract SSID

        bool elementFound = false;

        // The reader is forward-only, so elements are searched in document order: SSID, its name,
        // connectionType, optional connectionMode, authentication, encryption, keyMaterial. A
        // profile with these in another order fails.
        while (reader.Read())
        {
          if ((reader.NodeType == XmlNodeType.Element) &&
            (reader.Name == "SSID"))
          {
            elementFound = true;
            break;
          }
        }
        if (!elementFound)
        {
          return false;
        }

        elementFound = false;
        // The first name element after SSID is taken; the profile-level name before SSID has
        // already been skipped.
        while (reader.Read())
        {
          if ((reader.NodeType == XmlNodeType.Element) &&
            (reader.Name == "name"))
          {
            elementFound = true;
            break;
          }
        }
        if (!elementFound)
        {
          return false;
        }

        // move to value of SSID element

        if (!reader.Read() || reader.NodeType != XmlNodeType.Text)
        {
          return false;
        }

        string ssid = reader.Value;

        // extract connection type

        elementFound = false;
        while (reader.Read())
        {
          if ((reader.NodeType == XmlNodeType.Element) &&
            (reader.Name == "connectionType"))
          {
            elementFound = true;
            break;
          }
        }
        if (!elementFound)
        {
          return false;
        }

        // move to value of connection type element

        if (!reader.Read() || reader.NodeType != XmlNodeType.Text)
        {
          return false;
        }

        L2WlanConnectionType connectionType;

        switch (reader.Value)
        {
          case wlanStringIbss:
            connectionType = L2WlanConnectionType.Ad_Hoc; // IBSS
            break;
          case wlanStringEss:
            connectionType = L2WlanConnectionType.Infrastructure; // ESS
            break;
          default:
            return false;
        }

        // extract connection mode

        elementFound = false;
        // connectionMode may be absent; finding authentication first means the mode was omitted
        // and the reader is already on the authentication element.
        bool isOptional = true;

        while (reader.Read())
        {
          if (reader.NodeType == XmlNodeType.Element)
          {
            if (reader.Name == "authentication")
            {
              // authentication is found

              elementFound = true;

              break;
            }
            else if (reader.Name == "connectionMode")
            {
              // connection mode is found

              elementFound = true;
              isOptional = false;

              break;
            }
          }
        }
        if (!elementFound)
        {
          return false;
        }

        // set connection mode

        L2WlanConnectionProfileMode connectionMode = L2WlanConnectionProfileMode.Automatic;

        // In the optional case the next read must go straight to the authentication text, so no
        // second search happens.
        if (isOptional)
        {
          // set default value

          connectionMode = L2WlanConnectionProfileMode.Automatic;
        }
        else
        {
          // move to value of connection mode element

          if (!reader.Read() || reader.NodeType != XmlNodeType.Text)
          {
            return false;
          }

          switch (reader.Value)
          {
            case wlanStringAuto:
              connectionMode = L2WlanConnectionProfileMode.Automatic;
              break;
            case wlanStringManual:
              connectionMode = L2WlanConnectionProfileMode.Manual;
              break;
            default:
              return false;
          }

          // extract authentication

          elementFound = false;
          while (reader.Read())
          {
            if ((reader.NodeType == XmlNodeType.Element) &&
              (reader.Name == "authentication"))
            {
              elementFound = true;
              break;
            }
          }
          if (!elementFound)
          {
            return false;
          }
        }

        // move to value of authentication element

        if (!reader.Read() || reader.NodeType != XmlNodeType.Text)
        {
          return false;
        }

        L2WlanAuthenticationType authenticationType;

        switch (reader.Value)
        {
          case wlanStringOpen:
            authenticationType = L2WlanAuthenticationType.Open;
            break;
          case wlanStringShared:
            authenticationType = L2WlanAuthenticationType.Shared;
            break;
          case wlanStringWpapsk:
            authenticationType = L2WlanAuthenticationType.Wpa_PSK;
            break;
          case wlanStringWpa2psk:
            authenticationType = L2WlanAuthenticationType.Wpa2_PSK;
            break;
          default:
            return false;
        }

        // extract encryption

        elementFound = false;
        while (reader.Read())
        {
          if ((reader.NodeType == XmlNodeType.Element) &&
            (reader.Name == "encryption"))
          {
            elementFound = true;
            break;
          }
        }
        if (!elementFound)
        {
          return false;
        }

        // move to value of encryption element

        if (!reader.Read() || reader.NodeType != XmlNodeType.Text)
        {
          return false;
        }

        L2WlanEncryptionType encryptionType;

        switch (reader.Value)
        {
          case wlanStringNone:
            encryptionType = L2WlanEncryptionType.None;
            break;
          case wlanStringWep:
            encryptionType = L2WlanEncryptionType.Wep;
            break;
          case wlanStringTkip:
            encryptionType = L2WlanEncryptionType.Tkip;
            break;
          case wlanStringAes:
            encryptionType = L2WlanEncryptionType.Aes;
            break;
          default:
            return false;
        }

        // check if shared key exists

        if (authenticationType == L2WlanAuthenticationType.Open && encryptionType == L2WlanEncryptionType.None)
        {
          // NO shared key may exist

          systemProfile.Ssid                   = ssid;
          systemProfile.ConnectionType         = connectionType;
          systemProfile.ConnectionMode         = connectionMode;
          systemProfile.AuthenticationType     = authenticationType;
          systemProfile.EncryptionType         = encryptionType;
          systemProfile.NetworkKeyOrPassPhrase = String.Empty;
          systemProfile.CharacterType          = L2WlanSystemProfileCharacterType.None;

          WlanManager.LogMessage(TraceLevel.Info, @"converted (ssid={0};type={1};mode={2};auth={3};encr={4})",
            ssid, connectionType, connectionMode, authenticationType, encryptionType);

          return true;
        }

        // extract shared key

        string password               = String.Empty;
        L2WlanSystemProfileCharacterType characterType = L2WlanSystemProfileCharacterType.None;

        // search for keyMaterial element

        elementFound = false;
        // For every other combination a keyMaterial element is required, even though
        // CheckPasswordFormat would report such a keyless profile as needing a key.
        while (reader.Read())
        {
          if ((reader.NodeType == XmlNodeType.Element) &&
            (reader.Name == "keyMaterial"))
          {
            elementFound = true;
            break;
          }
        }
        if (!elementFound)
        {
          return false; // a shared key is required here
        }

        // move to value of keyMaterial element

        if (!reader.Read() || reader.NodeType != XmlNodeType.Text)
        {
          return false;
        }

        password = reader.Value;

        // preset character type to Hexadecimal, as keys can contain also
        // non-ASCII characters, if they are converted from hex to ASCII
        // the value is checked below and the character type is adapted

        characterType = L2WlanSystemProfileCharacterType.Hexadecimal;
        // For Open and Shared a key of 5 or 13 characters is read as ASCII and any other length,
        // e.g. 10 or 26, stays hexadecimal. A WPA pass phrase of 8 to 63 characters is ASCII.
        if (authenticationType == L2WlanAuthenticationType.Open ||
          authenticationType == L2WlanAuthenticationType.Shared)
        {
          // for open and shared authentication the character type
          // needs to be determined based on the key length
          // this doesn't apply for WpaPSK authentication, the '64' hex value differs

          int passwordLength = password.Length;
          if (passwordLength == 5 || passwordLength == 13)
          {
            characterType = L2WlanSystemProfileCharacterType.Ascii;
          }
        }
        else if (password.Length >= 8 && password.Length <= 63)
        {
          characterType = L2WlanSystemProfileCharacterType.Ascii;
        }

        systemProfile.Ssid                   = ssid;
        systemProfile.ConnectionType         = connectionType;
        systemProfile.ConnectionMode         = connectionMode;
        systemProfile.AuthenticationType     = authenticationType;
        systemProfile.EncryptionType         = encryptionType;
        systemProfile.NetworkKeyOrPassPhrase = password;
        systemProfile.CharacterType          = characterType;

        // Only the character type is logged, never the key itself.
        WlanManager.LogMessage(TraceLevel.Info, @"converted (ssid={0};type={1};mode={2};auth={3};encr={4};key={5})",
          ssid, connectionType, connectionMode, authenticationType, encryptionType, characterType);
      }

      return true;
    }

    /// <summary>
    ///    Converts a given WLAN system profile to its XML presentation.
    /// </summary>
    /// <param name="systemProfile">WLAN system profile object.</param>
    /// <returns>WLAN profile as XML string.</returns>
    internal string ConvertWlanSystemProfileToXml(IL2WlanSystemProfile systemProfile)
    {
      string ssid = systemProfile.Ssid;

      string connectionType;
      // Any connection type other than Infrastructure, including unsupported values, is written as
      // IBSS.
      if (systemProfile.ConnectionType == L2WlanConnectionType.Infrastructure)
      {
        connectionType = wlanStringEss;
      }
      else
      {
        connectionType = wlanStringIbss;
      }

      string connectionMode;
      // Any mode other than Automatic, including Unsupported, is written as manual.
      if (systemProfile.ConnectionMode == L2WlanConnectionProfileMode.Automatic)
      {
        connectionMode = wlanStringAuto;
      }
      else
      {
        connectionMode = wlanStringManual;
      }

      string authentication;
      switch (systemProfile.AuthenticationType)
      {
        case L2WlanAuthenticationType.Open:
          authentication = wlanStringOpen;
          break;
        case L2WlanAuthenticationType.Shared:
          authentication = wlanStringShared;
          break;
        case L2WlanAuthenticationType.Wpa_PSK:
          authentication = wlanStringWpapsk;
          break;
        // Unknown authentication values fall back to WPA2PSK, so callers should validate with
        // IsValidProfile first.
        default:
          authentication = wlanStringWpa2psk;
          break;
      }

      string encryption;
      switch (systemProfile.EncryptionType)
      {
        case L2WlanEncryptionType.None:
          encryption = wlanStringNone;
          break;
        case L2WlanEncryptionType.Wep:
          encryption = wlanStringWep;
          break;
        case L2WlanEncryptionType.Tkip:
          encryption = wlanStringTkip;
          break;
        // Unknown encryption values fall back to AES.
        default:
          encryption = wlanStringAes;
          break;
      }

      StringBuilder sharedKeyElement = new StringBuilder("");
      string        keyType          = String.Empty;

      string passPhrase = systemProfile.NetworkKeyOrPassPhrase;
      // With a null or empty key no sharedKey element is written, which is the shape the reader
      // expects only for Open with None.
      if ((!String.IsNullOrEmpty(passPhrase)))
      {
        switch (systemProfile.AuthenticationType)
        {
          case L2WlanAuthenticationType.Open:
          case L2WlanAuthenticationType.Shared:
            keyType = wlanStringNetworkKey;
            break;
          default:
            // A 64-character WPA value is stored as a raw hex networkKey; shorter ones are written
            // as a passPhrase.
            if (passPhrase.Length == 64)
            {
              keyType = wlanStringNetworkKey;
            }
            else
            {
              keyType = wlanStringPassPhrase;
            }
            break;
        }

        // Key and SSID are escaped because they go into element text; String.Format does not
        // escape braces in the arguments, only the template is parsed.
        sharedKeyElement.AppendFormat(wlanProfileSharedKeyTemplate, keyType, SecurityElement.Escape(passPhrase));
      }

      string escapedSsid = SecurityElement.Escape(ssid);

      // The escaped SSID fills both the profile name and the SSID name, so the stored profile is
      // named after its network.
      string profileXml = String.Format(
                            wlanProfileTemplate,
                            escapedSsid,
                            escapedSsid,
                            connectionType,
                            connectionMode,
                            authentication,
                            encryption,
                            sharedKeyElement.ToString());

      WlanManager.LogMessage(TraceLevel.Info, @"converted (ssid={0};type={1};mode={2};auth={3};encr={4};key={5})",
          ssid, connectionType, connectionMode, authentication, encryption, keyType);

      return profileXml;
    }

    #endregion
  }
}
