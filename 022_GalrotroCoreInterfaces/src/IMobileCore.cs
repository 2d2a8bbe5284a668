/*
 * The mobile side of the core: startup and shutdown, connect and disconnect, PIN handling, RAT
 * preference, device-access profiles, SIM and operator data, and conversion of incoming USSD and
 * SMS text into definition objects. Most state changes reach callers through events, such as
 * device, profile, connection-state and network-availability changes. Several getters fill a list
 * the caller passes in instead of returning a new one.
 */
namespace Galrotro.Core.Interfaces
{
	using System;
	using System.Collections.Generic;
	using Galrotro.Data;
	using Galrotro.Base.Contracts;
	using Galrotro.DeviceAccess.Contracts;
	using Galrotro.Core.Contracts;
	using Galrotro.Platform;

	internal interface IMobileCore : IL2MobileCore
	{
		event Action CurrentDeviceChanged;

		void Startup();
		void Shutdown();

		void GetClonedDevices(IList<WanDevice> clonedDevices);

		/// <summary>
		/// Connect mobile connection with the default preferense settings
		/// </summary>
		void Connect();

		/// <summary>
		/// Connect takes no reason, but Disconnect needs the disconnect reason from the caller.
		/// </summary>
		void Disconnect(L0DisconnectReason disconnectReason);
		
		// functions for pin handling
		void SetSavePinOption(bool pinShouldBeSaved);
		void ChangePin(string oldPin, string newPin);
		void TogglePinRequest(string pin, bool pinShouldBeEnabled);
		void EnterPin(string pin);

		event Action<IEnumerable<Network>> QueryingAvailableNetworksFinished;

		// functions for reading and writing preferences to device access
		PreferredWanConnection GetSupportedRatPreferences();
		void SetCurrentRatPreference(PreferredWanConnection ratPreference);
		
		// functions for reading and writing profiles to device access
		event Action CurrentProfileChangedInDeviceAccess;
		event Action AvailableProfilesChangedInDeviceAccess;
		void GetAvailableProfilesInDeviceAccess(IList<IL1MobileProfile> profiles);

		event Action<L1MobileDeviceAccessChange> InfoChangedInDeviceAccess;
		event Action<MobileConState> OnMobileConStateChange;

		// Raised: card removed -> network found
		event Action<NetworkAvailableData> NetworkAvailable;
		event Action AbcErrorOnConnect;
		SimCard CurrentSim { get; }

		IL1MobileNetworkInfo NetworkInfoInDeviceAccess { get; }
		IL1MobileConnectionInfo ConnectionInfoInDeviceAccess { get; }
		IL1MobileProfile ProfileInfoInDeviceAccess { get; }

		/// <summary>
		/// Takes a cloned flag along with the list to fill, in the same list-filling pattern as
		/// GetClonedDevices.
		/// </summary>
		void GetSims(bool cloned, IList<SimCard> sims);
		void ResetMarketSegments();
		/// <summary>
		/// Takes a concrete List rather than an IList, unlike the other list-filling members, so
		/// callers must pass a List&lt;string&gt;.
		/// </summary>
		void GetHomeOperatorIds(List<string> homeOperatorIds);
		void SaveMarketSegment(string marketSegment);

		IL2CoreSimInfo GetLastSimInfo();

		// Sms/Ussd functions
		InUssdDef ConvertIncomingUssdIntoUltraCard(string message);
		InUssdDef ConvertIncomingUssdIntoMsisdn(string message);
		/// <summary>
		/// Besides the text, this takes a busy flag, the phone and a message class, while the two
		/// USSD converters take only the message.
		/// </summary>
		InSMSDef ConvertIncomingSmsIntoMsisdn(bool busy, string phone, string message, L0MessageClass messageClass);

		ImsiType GetCurrentImsiType();
	}
}
