using System;
using System.Diagnostics;
using System.IO;
using System.Security;
using System.Xml;

using Galrotro.Core.Contracts;

namespace Galrotro.Core.Internals.WlanManager
{
	/// <summary>
	/// Handling class for WLAN system profiles in XML format.
	/// </summary>
	internal class WlanSystemProfileHandling : IL2WlanSystemProfileHandling
	{
		#region consts
		private const string wlanStringIbss = "IBSS";
		private const string wlanStringEss = "ESS";

		private const string wlanStringAuto = "auto";
		private const string wlanStringManual = "manual";

		private const string wlanStringOpen = "open";
		private const string wlanStringShared = "shared";
		private const string wlanStringWpapsk = "WPAPSK";
		private const string wlanStringWpa2psk = "WPA2PSK";
		
		private const string wlanStringNone = "none";
		private const string wlanStringWep = "WEP";
		private const string wlanStringTkip = "TKIP";
		private const string wlanStringAes = "AES";

		private const string wlanStringNetworkKey = "networkKey";
		private const string wlanStringPassPhrase = "passPhrase";
		#endregion

		/// <summary>
		/// Template for automatical WLAN connection.
		/// </summary>
		private static string wlanProfileTemplate = $@"<WLANProfile xmlns=""http://www.microsoft.com/networking/WLAN/profile/v1"">{Environment.NewLine}" +
			$@"  <name>{{0}}</name>{Environment.NewLine}" +
 			$@"  <SSIDConfig>{Environment.NewLine}" +
 			$@"    <SSID>{Environment.NewLine}" +
 			$@"      <name>{{1}}</name>{Environment.NewLine}" +
 			$@"    </SSID>{Environment.NewLine}" +
 			$@"    <nonBroadcast>true</nonBroadcast>{Environment.NewLine}" +
 			$@"  </SSIDConfig>{Environment.NewLine}" +
 			$@"  <connectionType>{{2}}</connectionType>{Environment.NewLine}" +
 			$@"  <connectionMode>{{3}}</connectionMode>{Environment.NewLine}" +
 			$@"  <MSM>{Environment.NewLine}" +
 			$@"    <security>{Environment.NewLine}" +
 			$@"      <authEncryption>{Environment.NewLine}" +
 			$@"        <authentication>{{4}}</authentication>{Environment.NewLine}" +
 			$@"        <encryption>{{5}}</encryption>{Environment.NewLine}" +
 			$@"      </authEncryption>{Environment.NewLine}" +
			$@"{{6}}" +
			$@"    </security>{Environment.NewLine}" +
 			$@"  </MSM>{Environment.NewLine}" +
			$@"</WLANProfile>{Environment.NewLine}";

		/// <summary>
		/// Template for the shared key section of a WLAN profile.
		/// </summary>
		private static string wlanProfileSharedKeyTemplate =
 			$@"      <sharedKey>{Environment.NewLine}" +
 			$@"        <keyType>{{0}}</keyType>{Environment.NewLine}" +
 			$@"        <protected>false</protected>{Environment.NewLine}" +
 			$@"        <keyMaterial>{{1}}</keyMaterial>{Environment.NewLine}" +
 			$@"      </sharedKey>{Environment.NewLine}";

		/// <summary>
		/// Is the mode for this connection type allowed
		/// to choose between automatic and manual?
		/// </summary>
		/// <param name="connectionType"></param>
		/// <returns></returns>
		public bool IsAutomaticModeAllowed(L2WlanConnectionType connectionType)
		{
			// Only infrastructure connections may choose between auto and manual. Ad hoc is always
			// manual.
			if (connectionType == L2WlanConnectionType.Infrastructure)
				return true;

			return false;
		}

		/// <summary>
		/// Is this a correct connection type?
		/// </summary>
		/// <param name="connectionType"></param>
		/// <param name="isPskAllowed">set to true if a pre shared key is allowed, false if not</param>
		/// <returns></returns>
		public bool IsCorrectConnectionType(L2WlanConnectionType connectionType, out bool isPskAllowed)
		{
			// Only infrastructure networks allow a pre-shared key.
			isPskAllowed = false;

			switch (connectionType)
			{
				case L2WlanConnectionType.Adhoc:
					break;
					
				case L2WlanConnectionType.Infrastructure:
					isPskAllowed = true;
					break;

				default:
					return false;
			}

			return true;
		}

		/// <summary>
		/// Is this a correct authentication type?
		/// </summary>
		/// <param name="authenticationType"></param>
		/// <param name="aesAndTkipAreAllowed">True is the AES and TKIP encryption types are allowed, false if not</param>
		/// <returns></returns>
		public bool IsCorrectAuthenticationType(L2WlanAuthenticationType authenticationType, out bool aesAndTkipAreAllowed)
		{
			aesAndTkipAreAllowed = false;

			switch (authenticationType)
			{
				case L2WlanAuthenticationType.Open:
				case L2WlanAuthenticationType.Shared:
					break;

				case L2WlanAuthenticationType.Wpapsk:
				case L2WlanAuthenticationType.Wpa2psk:
					aesAndTkipAreAllowed = true;
					break;

				default:
					return false;
			}

			return true;
		}

		/// <summary>
		/// Is a network key or pass phrase allowed according to this combination?
		/// </summary>
		/// <param name="authenticationType"></param>
		/// <param name="encryptionType"></param>
		/// <returns></returns>
		public bool IsNetworkKeyOrPassPhraseAllowed(L2WlanAuthenticationType authenticationType, L2WlanEncryptionType encryptionType)
		{
			switch (authenticationType)
			{
				case L2WlanAuthenticationType.Open:
					// Open needs a key only with WEP. Shared accepts one with None as well.
					if (encryptionType == L2WlanEncryptionType.Wep)
						return true;
					else
						return false;

				case L2WlanAuthenticationType.Shared:
					switch (encryptionType)
					{
						case L2WlanEncryptionType.None:
						case L2WlanEncryptionType.Wep:
							return true;
						default:
							return false;
					}

				case L2WlanAuthenticationType.Wpapsk:
				case L2WlanAuthenticationType.Wpa2psk:
					switch (encryptionType)
					{
						case L2WlanEncryptionType.Tkip:
						case L2WlanEncryptionType.Aes:
							return true;
						default:
							return false;
					}

				default:
					return false;
			}
		}

		/// <summary>
		/// Is this combination of authentication type, encryption type
		/// and character type allowed?
		/// </summary>
		/// <param name="authenticationType"></param>
		/// <param name="encryptionType"></param>
		/// <param name="characterType"></param>
		/// <param name="maxPasswordLength">maximum password length for this combination</param>
		/// <returns></returns>
		public bool IsCorrectCombination(
			L2WlanAuthenticationType authenticationType, 
			L2WlanEncryptionType encryptionType, 
			L2WlanSystemProfileCharacterType characterType,
			out int maxPasswordLength)
		{
			maxPasswordLength = 0;
			switch (authenticationType)
			{
				case L2WlanAuthenticationType.Open:
					switch (encryptionType)
					{
						case L2WlanEncryptionType.Wep:
							switch (characterType)
							{
								case L2WlanSystemProfileCharacterType.Ascii:
									// Shared authentication accepts a key with both None and WEP,
									// and these use the same limits as Open with WEP.
									maxPasswordLength = 13;
									return true;
								case L2WlanSystemProfileCharacterType.Hex:
									maxPasswordLength = WlanSystemProfile.MaximumLength26HexadecimalCharacters;
									return true;
								default:
									return false;
								}
						default:
							return false;
						}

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
								case L2WlanSystemProfileCharacterType.Hex:
									maxPasswordLength = WlanSystemProfile.MaximumLength26HexadecimalCharacters;
									return true;
								default:
									return false;
							}
						default:
							return false;
						}

				case L2WlanAuthenticationType.Wpapsk:
				case L2WlanAuthenticationType.Wpa2psk:
					switch (encryptionType)
					{
						case L2WlanEncryptionType.Tkip:
						case L2WlanEncryptionType.Aes:
							switch (characterType)
							{
								case L2WlanSystemProfileCharacterType.Ascii:
									maxPasswordLength = WlanSystemProfile.MaximumLength63AsciiCharacters;
									return true;
								case L2WlanSystemProfileCharacterType.Hex:
									maxPasswordLength = WlanSystemProfile.MaximumLength64HexadecimalCharacters;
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
		/// Checks if the password matches the settings of a profile. The 
		/// the character type will be adjusted if necessary.
		/// </summary>
		/// <param name="authenticationType"></param>
		/// <param name="encryptionType"></param>
		/// <param name="characterType">adjusted character type</param>
		/// <param name="networkKeyOrPassPhrase">password</param>
		/// <returns>result</returns>
		public L2WlanPasswordCheckResult CheckPasswordFormat(
			L2WlanAuthenticationType authenticationType,
			L2WlanEncryptionType encryptionType,
			ref L2WlanSystemProfileCharacterType characterType,
			string networkKeyOrPassPhrase)
		{
			// Open with no encryption must have no password. An empty or null one passes and marks
			// the character type as EmptyPassword.
			if (authenticationType == L2WlanAuthenticationType.Open &&
				encryptionType == L2WlanEncryptionType.None)
			{
				if (!string.IsNullOrEmpty(networkKeyOrPassPhrase))
					return L2WlanPasswordCheckResult.NoPasswordButSet;

				characterType = L2WlanSystemProfileCharacterType.EmptyPassword;
				
				return L2WlanPasswordCheckResult.Ok;
			}

			if (string.IsNullOrEmpty(networkKeyOrPassPhrase))
				return L2WlanPasswordCheckResult.InvalidNullOrEmptyPassword;

			//
			// check case 1: network key (for WEP)
			//
			if ((authenticationType == L2WlanAuthenticationType.Open &&
				encryptionType == L2WlanEncryptionType.Wep) ||
				(authenticationType == L2WlanAuthenticationType.Shared &&
				(encryptionType == L2WlanEncryptionType.None || encryptionType == L2WlanEncryptionType.Wep)))
			{
				// The password is known to be non-empty at this point, so the length is always
				// taken from it.
				int numberOfCharacters = 0;
				
				if (!string.IsNullOrEmpty(networkKeyOrPassPhrase))
					numberOfCharacters = networkKeyOrPassPhrase.Length;

				// Only an explicit Ascii or Hex setting is respected. Any other value lets the key
				// length decide the type, and that type is written back through the ref parameter.
				bool useCharacterTypeSetting = 
					(characterType == L2WlanSystemProfileCharacterType.Ascii) ||
					(characterType == L2WlanSystemProfileCharacterType.Hex);

				// The key length alone selects the format. If the caller fixed the other type, the
				// result names the type that was expected but did not match.
				if (numberOfCharacters == L2WlanManagerUtil.AsciiNetworkKey40BitSize ||
					numberOfCharacters == L2WlanManagerUtil.AsciiNetworkKey104BitSize)
				{
					if (!useCharacterTypeSetting)
						characterType = L2WlanSystemProfileCharacterType.Ascii;

					if (characterType == L2WlanSystemProfileCharacterType.Ascii)
						return L2WlanPasswordCheckResult.Ok;

					return L2WlanPasswordCheckResult.InvalidHexNetworkKey;
				}
				else if (numberOfCharacters == L2WlanManagerUtil.HexNetworkKey40BitSize ||
						 numberOfCharacters == L2WlanManagerUtil.HexNetworkKey104BitSize)
				{
					if (!useCharacterTypeSetting)
						characterType = L2WlanSystemProfileCharacterType.Hex;

					if (characterType == L2WlanSystemProfileCharacterType.Hex)
						return L2WlanPasswordCheckResult.Ok;

					return L2WlanPasswordCheckResult.InvalidAsciiNetworkKey;
				}
				else
				{
					if (!useCharacterTypeSetting)
						return L2WlanPasswordCheckResult.InvalidNetworkKeyLength;

					if (characterType == L2WlanSystemProfileCharacterType.Ascii)
						return L2WlanPasswordCheckResult.InvalidAsciiNetworkKey;

					return L2WlanPasswordCheckResult.InvalidHexNetworkKey;
				}
			}

			//
			// check case 2: pass phrase (for WPA-PSK resp. WPA2-PSK)
			//
			if ((authenticationType == L2WlanAuthenticationType.Wpapsk ||
				authenticationType == L2WlanAuthenticationType.Wpa2psk) &&
				(encryptionType == L2WlanEncryptionType.Tkip ||
				encryptionType == L2WlanEncryptionType.Aes))
			{
				int numberOfCharacters = 0;
				
				if (!string.IsNullOrEmpty(networkKeyOrPassPhrase))
					numberOfCharacters = networkKeyOrPassPhrase.Length;

				bool useCharacterTypeSetting =
					(characterType == L2WlanSystemProfileCharacterType.Ascii) ||
					(characterType == L2WlanSystemProfileCharacterType.Hex);

				// Pass phrases of 8 up to the ASCII maximum count as ASCII. Only the exact hex
				// length counts as hex, so the hex length must lie outside the ASCII range for the
				// two branches to stay apart.
				if (numberOfCharacters >= 8 &&
					numberOfCharacters <= L2WlanManagerUtil.MaximumLengthFor63AsciiCharacterPassword)
				{
					if (!useCharacterTypeSetting)
						characterType = L2WlanSystemProfileCharacterType.Ascii;

					if (characterType == L2WlanSystemProfileCharacterType.Ascii)
						return L2WlanPasswordCheckResult.Ok;

					return L2WlanPasswordCheckResult.InvalidHexPassPhrase;
				}
				else if (numberOfCharacters == L2WlanManagerUtil.MaximumLengthFor64HexadecimalCharacterPassword)
				{
					if (!useCharacterTypeSetting)
						characterType = L2WlanSystemProfileCharacterType.Hex;

					if (characterType == L2WlanSystemProfileCharacterType.Hex)
						return L2WlanPasswordCheckResult.Ok;

					return L2WlanPasswordCheckResult.InvalidAsciiPassPhrase;
				}
				else
				{
					if (!useCharacterTypeSetting)
						return L2WlanPasswordCheckResult.InvalidPassPhraseLength;

					if (characterType == L2WlanSystemProfileCharacterType.Ascii)
						return L2WlanPasswordCheckResult.InvalidAsciiPassPhrase;

					return L2WlanPasswordCheckResult.InvalidHexPassPhrase;
				}
			}

			// This is reached for combinations such as Open with TKIP, or WPA with WEP or None.
			return L2WlanPasswordCheckResult.InvalidCombination;
		}

		/// <summary>
		/// Creates a default system profile.
		/// </summary>
		/// <param name="connection"></param>
		/// <param name="systemProfile"></param>
		/// <returns></returns>
		public L2WlanProfileCheckResult CreateDefaultSystemProfile(
			IL2WlanConnection connection,
			out IL2WlanSystemProfile systemProfile)
		{
			systemProfile = null;
			
			// The connection is expected to be a WlanConnection, because its properties are read
			// without a type check.
			WlanConnection systemConnection = connection as WlanConnection;

			if (systemConnection.HasProfile)
				return L2WlanProfileCheckResult.SystemProfileActive;

			WlanSystemProfile defaultProfile = new WlanSystemProfile();
			defaultProfile.AuthenticationType = systemConnection.AuthenticationType;
			defaultProfile.ConnectionMode = L2WlanConnectionProfileMode.Manual;
			defaultProfile.ConnectionType = systemConnection.ConnectionType;
			defaultProfile.EncryptionType = systemConnection.EncryptionType;
			defaultProfile.Name = systemConnection.Name;
			// The SSID defaults to the connection name.
			defaultProfile.Ssid = systemConnection.Name;

			// The profile is handed out before the checks, so the caller receives it even when a
			// failure result is returned.
			systemProfile = defaultProfile;

			if (!IsSupportedProfile(defaultProfile))
				return L2WlanProfileCheckResult.WrongProfileAuthentication;

			if (!IsValidProfile(defaultProfile))
				return L2WlanProfileCheckResult.WrongProfileData;

			if (string.IsNullOrEmpty(defaultProfile.Ssid))
				return L2WlanProfileCheckResult.MissingSsid;

			// A default profile never carries a key, so any encryption other than None still needs
			// one before it can be used.
			if (defaultProfile.EncryptionType != L2WlanEncryptionType.None)
				return L2WlanProfileCheckResult.NoNetworkKeyOrPassPhrase;

			return L2WlanProfileCheckResult.Ok;
		}

		/// <summary>
		/// Gets the maximum password length from a authentication type.
		/// </summary>
		/// <param name="authenticationType"></param>
		/// <returns>password length or 0</returns>
		public int GetMaximumPasswordLength(L2WlanAuthenticationType authenticationType)
		{
			// The hex limit is returned because it is the larger of the two limits for each
			// family, for example 64 hex characters against 63 ASCII characters for WPA.
			switch (authenticationType)
			{
				case L2WlanAuthenticationType.Open:
				case L2WlanAuthenticationType.Shared:
					return WlanSystemProfile.MaximumLength26HexadecimalCharacters;

				case L2WlanAuthenticationType.Wpapsk:
				case L2WlanAuthenticationType.Wpa2psk:
					return WlanSystemProfile.MaximumLength64HexadecimalCharacters;
					
				default:
					break;
			}

			return 0;
		}

		/// <summary>
		/// Analyses a XML profile.
		/// Checks the authentication type (if known) and its support status.
		/// </summary>
		/// <param name="profileXml"></param>
		/// <param name="systemProfile"></param>
		/// <param name="supported"></param>
		internal void AnalyseWlanSystemProfile(
			string profileXml,
			ref WlanSystemProfile systemProfile,
			out bool supported)
		{
			// The conversion writes to the profile only on success, so after a failure the profile
			// keeps its earlier values except the authentication type, which is set to Unknown
			// below. This makes IsSupportedProfile report false. The profile passed in must not be
			// null.
			if (!ConvertXmlToWlanSystemProfile(profileXml, ref systemProfile))
			{
				//
				// no known profile, set authentication type to unknown
				//
				WlanManager.LogMessage(TraceLevel.Warning, "unsupported WLAN profile");
				systemProfile.AuthenticationType = L2WlanAuthenticationType.Unknown;
			}

			supported = IsSupportedProfile(systemProfile);
		}

		/// <summary>
		/// Reads the full profile XML file and extracts the SSID and the connection mode.
		/// </summary>
		/// <param name="profileXml"></param>
		/// <param name="ssid"></param>
		/// <param name="mode"></param>
		internal void ExtractSsidAndConnectionProfileModeFromXml(
			string profileXml,
			out string ssid,
			out L2WlanConnectionProfileMode mode)
		{
			ssid = String.Empty;

			//
			// parse the XML file and extract the values
			//
			using (XmlTextReader reader = new XmlTextReader(new StringReader(profileXml)))
			{
				// No resolver is set, so external resources referenced by the XML are not loaded
				// while parsing.
				reader.XmlResolver = null;

				string content;
				bool elementFoundButNoContent;
				
				// Each ExtractElementContent call moves the reader forward, so the order of the
				// calls must follow the element order in the document. The first "name" is the
				// profile name.
				bool elementFound = ExtractElementContent(reader, "name", out content, out elementFoundButNoContent);
				if (elementFound)
				{
					//
					// extract the SSID from the second named element 
					//
					elementFound = ExtractElementContent(reader, "name", out content, out elementFoundButNoContent);
					if (elementFound)
						ssid = content;
				}
				
				//
				// Extract the connection mode.
				//
				elementFound = ExtractElementContent(reader, "connectionMode", out content, out elementFoundButNoContent);
				// ExtractElementContent sets found to true but returns false when the element
				// exists and has no text node after it, for example an empty element.
				if (!elementFound)
				{
					//
					// If the element exists but has no content, the mode is Unknown.
					// If there is no connection mode element at all, the
					// default value "auto" applies.
					//
					mode = (elementFoundButNoContent == true ? L2WlanConnectionProfileMode.Unknown : L2WlanConnectionProfileMode.Auto);
					return;
				}

				switch (content)
				{
					case wlanStringAuto:
						mode = L2WlanConnectionProfileMode.Auto;
						break;

					case wlanStringManual:
						mode = L2WlanConnectionProfileMode.Manual;
						break;

					default:
						mode = L2WlanConnectionProfileMode.Unknown;
						break;
				}
			}
		}

		/// <summary>
		/// Convert the system profile to a XML format which can be used to
		/// set a profile for a WLAN adapter.
		/// </summary>
		/// <param name="systemProfile">WLAN system profile</param>
		/// <returns>XML stream</returns>
		internal string ConvertWlanSystemProfileToXml(IL2WlanSystemProfile systemProfile)
		{
			string name = systemProfile.Name;

			string ssid = systemProfile.Ssid;

			string connectionType;
			// Every type other than Infrastructure is written as IBSS.
			if (systemProfile.ConnectionType == L2WlanConnectionType.Infrastructure)
				connectionType = wlanStringEss;
			else
				connectionType = wlanStringIbss;

			string connectionMode;
			// Every mode other than Auto, including Unknown, is written as manual.
			if (systemProfile.ConnectionMode == L2WlanConnectionProfileMode.Auto)
				connectionMode = wlanStringAuto;
			else
				connectionMode = wlanStringManual;

			string authentication;
			switch (systemProfile.AuthenticationType)
			{
				case L2WlanAuthenticationType.Open:
					authentication = wlanStringOpen;
					break;
				case L2WlanAuthenticationType.Shared:
					authentication = wlanStringShared;
					break;
				case L2WlanAuthenticationType.Wpapsk:
					authentication = wlanStringWpapsk;
					break;
				// Any other authentication value, including Unknown, is written as WPA2PSK.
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
				// Any other encryption value is written as AES.
				default:
					encryption = wlanStringAes;
					break;
			}

			string sharedKeySection = String.Empty;
			string protectionType = String.Empty;

			string password = systemProfile.NetworkKeyOrPassPhrase;
			if (!string.IsNullOrEmpty(password))
			{
				switch (systemProfile.AuthenticationType)
				{
					case L2WlanAuthenticationType.Open:
					case L2WlanAuthenticationType.Shared:
						protectionType = wlanStringNetworkKey;
						break;

					default:
						// A WPA key of exactly the hex length is written as networkKey. Every
						// other WPA key is written as passPhrase.
						if (password.Length == L2WlanManagerUtil.MaximumLengthFor64HexadecimalCharacterPassword)
						{
							//
							// XP does accept networkKey at pass phrases too
							//
							protectionType = wlanStringNetworkKey;  
						}
						else
						{
							protectionType = wlanStringPassPhrase;
						}
						break;
				}

				sharedKeySection = String.Format(wlanProfileSharedKeyTemplate,
					protectionType,
					SecurityElement.Escape(password));
			}

			string xmlProfile = String.Format(wlanProfileTemplate,
				SecurityElement.Escape(name),
				SecurityElement.Escape(ssid),
				connectionType,
				connectionMode,
				authentication,
				encryption,
				sharedKeySection);

			// Only the protection type is logged, not the key text.
			WlanManager.LogMessage(TraceLevel.Info, "converted (name={0};ssid={1};type={2};mode={3};auth={4};encr={5};key={6})",
				name, ssid, connectionType, connectionMode, authentication, encryption, protectionType);

			return xmlProfile;
		}
		#region private helpers
		/// <summary>
		/// Is this a supported profile?
		/// </summary>
		/// <param name="systemProfile"></param>
		/// <returns></returns>
		private bool IsSupportedProfile(WlanSystemProfile systemProfile)
		{
			if (systemProfile == null)
				throw new ArgumentNullException("systemProfile");

			// Unknown is the marker that AnalyseWlanSystemProfile sets when a profile could not be
			// parsed.
			if (systemProfile.AuthenticationType == L2WlanAuthenticationType.Unknown)
				return false;

			return true;
		}

		/// <summary>
		/// Validates a WLAN profile if all the values are set to known values.
		/// </summary>
		/// <param name="systemProfile"></param>
		/// <returns>true if the profile is valid, false if not</returns>
		private bool IsValidProfile(WlanSystemProfile systemProfile)
		{
			if (systemProfile == null)
				throw new ArgumentNullException("systemProfile");


			// All four fields must hold one of their known values. The combination itself is not
			// checked here.
			switch (systemProfile.AuthenticationType)
			{
				case L2WlanAuthenticationType.Open:
				case L2WlanAuthenticationType.Shared:
				case L2WlanAuthenticationType.Wpapsk:
				case L2WlanAuthenticationType.Wpa2psk:
					break;
				default:
					return false;
			}

			switch (systemProfile.ConnectionMode)
			{
				case L2WlanConnectionProfileMode.Auto:
				case L2WlanConnectionProfileMode.Manual:
					break;
				default:
					return false;
			}

			switch (systemProfile.ConnectionType)
			{
				case L2WlanConnectionType.Adhoc:
				case L2WlanConnectionType.Infrastructure:
					break;
				default:
					return false;
			}

			switch (systemProfile.EncryptionType)
			{
				case L2WlanEncryptionType.None:
				case L2WlanEncryptionType.Wep:
				case L2WlanEncryptionType.Tkip:
				case L2WlanEncryptionType.Aes:
					break;
				default:
					return false;
			}

			return true;
		}

		/// <summary>
		/// Converts a XML profile stream (for SystemProfileManager)
		/// into a WlanSystemProfile.
		/// A missing connection mode is taken as "auto".
		/// </summary>
		/// <param name="profileXml"></param>
		/// <param name="systemProfile"></param>
		/// <returns></returns>
		private bool ConvertXmlToWlanSystemProfile(string profileXml, ref WlanSystemProfile systemProfile)
		{
			//
			// parse the XML file and extract the values
			// with the same order as in most profile files.
			//
			using (XmlTextReader reader = new XmlTextReader(new StringReader(profileXml)))
			{
				// Same as above: no resolver, so external references in the profile are not
				// loaded.
				reader.XmlResolver = null;

				string content;
				bool elementFoundButNoContent;

				//
				// ProfileName
				//
				bool elementFound = ExtractElementContent(reader, "name", out content, out elementFoundButNoContent);
				if (!elementFound)
					return false;

				string profileName = content;

				//
				// SSID
				//
				elementFound = ExtractElementContent(reader, "name", out content, out elementFoundButNoContent);
				if (!elementFound)
					return false;

				string ssid = content;

				//
				// connection type
				//
				elementFound = ExtractElementContent(reader, "connectionType", out content, out elementFoundButNoContent);
				if (!elementFound)
					return false;

				L2WlanConnectionType connectionType;
				switch (content)
				{
					case wlanStringIbss:
						connectionType = L2WlanConnectionType.Adhoc;
						break;

					case wlanStringEss:
						connectionType = L2WlanConnectionType.Infrastructure;
						break;

					default:
						return false;
				}

				//
				// connection profile mode (might be absent!)
				//
				elementFound = false;
				// This flag stays true when authentication is reached first, meaning there is no
				// mode element. In that case the mode stays Auto and the reader already sits on
				// the authentication element. It becomes false when a connectionMode element is
				// found.
				bool isConnectionModeElement = true;

				while (reader.Read())
				{
					if (reader.NodeType == XmlNodeType.Element)
					{
						if (reader.Name == "authentication")
						{
							elementFound = true;
							break;
						}
						if (reader.Name == "connectionMode")
						{
							elementFound = true;
							isConnectionModeElement = false;
							break;
						}
					}
				}
				if (!elementFound)
					return false;

				L2WlanConnectionProfileMode connectionProfileMode = L2WlanConnectionProfileMode.Auto;
				if (!isConnectionModeElement)
				{
					// The mode text must directly follow its element. An empty connectionMode
					// rejects the whole profile here, whereas
					// ExtractSsidAndConnectionProfileModeFromXml maps it to Unknown.
					if (!reader.Read() ||
						reader.NodeType != XmlNodeType.Text)
						return false;

					switch (reader.Value)
					{
						case wlanStringAuto:
							connectionProfileMode = L2WlanConnectionProfileMode.Auto;
							break;

						case wlanStringManual:
							connectionProfileMode = L2WlanConnectionProfileMode.Manual;
							break;

						default:
							return false;
					}

					//
					// find now the element "authentication"
					//
					elementFound = false;
					// The reader is past the mode value now, so the authentication element still
					// has to be located before its text can be read.
					while (reader.Read())
					{
						if (reader.NodeType == XmlNodeType.Element &&
							reader.Name == "authentication")
						{
							elementFound = true;
							break;
						}
					}
					if (!elementFound)
						return false;
				}

				//
				// authentication
				//
				if (!reader.Read() ||
					reader.NodeType != XmlNodeType.Text)
					return false;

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
						authenticationType = L2WlanAuthenticationType.Wpapsk;
						break;
					case wlanStringWpa2psk:
						authenticationType = L2WlanAuthenticationType.Wpa2psk;
						break;
					default:
						return false;
				}

				//
				// encryption
				//
				elementFound = ExtractElementContent(reader, "encryption", out content, out elementFoundButNoContent);
				if (!elementFound)
					return false;

				L2WlanEncryptionType encryptionType;
				switch (content)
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

				// Open with no encryption carries no key. Any sharedKey section present in the XML
				// is not read for this combination.
				if (authenticationType == L2WlanAuthenticationType.Open &&
					encryptionType == L2WlanEncryptionType.None)
				{
					//
					// no passphrase, simply set the profile
					//
					systemProfile.Name = profileName;
					systemProfile.Ssid = ssid;
					systemProfile.ConnectionType = connectionType;
					systemProfile.ConnectionMode = connectionProfileMode;
					systemProfile.AuthenticationType = authenticationType;
					systemProfile.EncryptionType = encryptionType;
					systemProfile.NetworkKeyOrPassPhrase = String.Empty;
					systemProfile.CharacterType = L2WlanSystemProfileCharacterType.EmptyPassword;

					WlanManager.LogMessage(TraceLevel.Info, "converted (name={0};ssid={1};type={2};mode={3};auth={4};encr={5})",
						profileName, ssid, connectionType.ToString(), connectionProfileMode.ToString(),
						authenticationType.ToString(), encryptionType.ToString());
					return true;
				}

				//
				// Pass phrase, find the first element with the name "keyMaterial"
				// and read the content. This must be the first occurance
				// which will be used for setting the profile into a WLAN
				// adapter. The second occurance of "keyMaterial" will
				// be ignored.
				//
				string passPhrase = String.Empty;
				L2WlanSystemProfileCharacterType characterType = L2WlanSystemProfileCharacterType.EmptyPassword;

				// Only the first keyMaterial after the encryption element is read. A profile
				// without one is rejected for every combination except open/none.
				elementFound = ExtractElementContent(reader, "keyMaterial", out content, out elementFoundButNoContent);
				if (!elementFound)
					return false;

				passPhrase = content;
				// Hex is assumed by default. Open or Shared keys with one of the two ASCII
				// network key lengths, and WPA pass phrases within the ASCII length range, are
				// switched to ASCII.
				characterType = L2WlanSystemProfileCharacterType.Hex;

				//
				// is the network key given in ASCII characters?
				//
				if (authenticationType == L2WlanAuthenticationType.Open ||
					authenticationType == L2WlanAuthenticationType.Shared)
				{
					int numberOfCharacters = passPhrase.Length;
					if (numberOfCharacters == L2WlanManagerUtil.AsciiNetworkKey40BitSize ||
						numberOfCharacters == L2WlanManagerUtil.AsciiNetworkKey104BitSize)
					{
						characterType = L2WlanSystemProfileCharacterType.Ascii;
					}
				}
				else
				{
					int numberOfCharacters = passPhrase.Length;
					if (numberOfCharacters >= 8 &&
						numberOfCharacters <= L2WlanManagerUtil.MaximumLengthFor63AsciiCharacterPassword)
					{
						characterType = L2WlanSystemProfileCharacterType.Ascii;
					}
				}

				systemProfile.Name = profileName;
				systemProfile.Ssid = ssid;
				systemProfile.ConnectionType = connectionType;
				systemProfile.ConnectionMode = connectionProfileMode;
				systemProfile.AuthenticationType = authenticationType;
				systemProfile.EncryptionType = encryptionType;
				systemProfile.NetworkKeyOrPassPhrase = passPhrase;
				systemProfile.CharacterType = characterType;

				WlanManager.LogMessage(TraceLevel.Info, "converted (name={0};ssid={1};type={2};mode={3};auth={4};encr={5};key={6})",
					profileName, ssid, connectionType.ToString(), connectionProfileMode.ToString(),
					authenticationType.ToString(), encryptionType.ToString(), characterType.ToString());
			}

			return true;
		}

		/// <summary>
		/// Extracts the content from a XML tag
		/// </summary>
		/// <param name="reader"></param>
		/// <param name="elementName"></param>
		/// <param name="elementContent"></param>
		/// <param name="found"></param>
		/// <returns></returns>
		private bool ExtractElementContent(XmlTextReader reader, string elementName, out string elementContent, out bool found)
		{
			elementContent = null;
			found = false;

			// Reads forward from the current position. Elements that were already passed cannot be
			// found again with the same reader.
			while (reader.Read())
			{
				if (reader.NodeType == XmlNodeType.Element &&
					reader.Name == elementName)
				{
					found = true;
					break;
				}
			}
			if (!found)
				return false;

			//
			// the content must be the next element
			//
			if (!reader.Read() ||
				reader.NodeType != XmlNodeType.Text)
				return false;

			elementContent = reader.Value;

			return true;
		}
		#endregion
	}
}
