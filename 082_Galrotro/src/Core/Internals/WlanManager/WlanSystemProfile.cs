/*
 * Holds one system WLAN profile's settings, exposed to readers through IL2WlanSystemProfile. Every
 * setter is internal, so only this assembly can fill it in.
 */
using Galrotro.Core.Contracts;


namespace Galrotro.Core.Internals.WlanManager
{
	internal class WlanSystemProfile: IL2WlanSystemProfile
	{
		// longest keys: WEP 104 bits in hexadecimal digits, a WPA pass phrase, a WPA raw key
		internal const int MaximumLength26HexadecimalCharacters = 26;
		/// <summary>
		/// A pass phrase allows 63 ASCII characters and a raw key 64 hexadecimal digits. The 26
		/// above is a 104-bit WEP key written at 4 bits per hexadecimal digit.
		/// </summary>
		internal const int MaximumLength63AsciiCharacters = 63;
		internal const int MaximumLength64HexadecimalCharacters = 64;

		#region IL2WlanSystemProfile Members

		public string Name
		{
			get;
			internal set;
		}

		public string Ssid
		{
			get;
			internal set;
		}

		public L2WlanConnectionType ConnectionType
		{
			get;
			internal set;
		}

		public L2WlanConnectionProfileMode ConnectionMode
		{
			get;
			internal set;
		}

		public L2WlanAuthenticationType AuthenticationType
		{
			get;
			internal set;
		}

		public L2WlanEncryptionType EncryptionType
		{
			get;
			internal set;
		}

		public L2WlanSystemProfileCharacterType CharacterType
		{
			get;
			internal set;
		}

        public string NetworkKeyOrPassPhrase
        {
            get;
            internal set;
        }

		#endregion
	}
}
