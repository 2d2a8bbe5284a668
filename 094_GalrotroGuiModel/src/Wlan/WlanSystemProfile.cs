/*
 * Mutable holder for a WLAN system profile's settings, including SSID and network key, whose
 * setters are internal so only this assembly fills them in.
 */
using Galrotro.Core.Contracts;

namespace Galrotro.Gui.Model.Wlan
{
	internal class WlanSystemProfile : IL2WlanSystemProfile
	{
		public string Name { get; internal set; }
		public string Ssid { get; internal set; }
		public L2WlanConnectionType ConnectionType { get; internal set; }
		public L2WlanConnectionProfileMode ConnectionMode { get; internal set; }
		public L2WlanAuthenticationType AuthenticationType { get; internal set; }
		public L2WlanEncryptionType EncryptionType { get; internal set; }
		public L2WlanSystemProfileCharacterType CharacterType { get; internal set; }
		public string NetworkKeyOrPassPhrase { get; internal set; }

		/// <summary>
		/// Empty profile whose properties are then set one by one.
		/// </summary>
		internal WlanSystemProfile()
		{
		}

		/// <summary>
		/// Copies all eight property values as a snapshot, so later changes to right are not seen;
		/// a null right throws NullReferenceException.
		/// </summary>
		internal WlanSystemProfile(IL2WlanSystemProfile right)
		{
			AuthenticationType = right.AuthenticationType;
			CharacterType = right.CharacterType;
			ConnectionMode = right.ConnectionMode;
			ConnectionType = right.ConnectionType;
			EncryptionType = right.EncryptionType;
			Name = right.Name;
			NetworkKeyOrPassPhrase = right.NetworkKeyOrPassPhrase;
			Ssid = right.Ssid;
		}
	}
}
