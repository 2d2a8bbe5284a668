using Galrotro.Core.Contracts;
using Galrotro.Data;
using Galrotro.Gui.Interfaces.Common;

namespace Galrotro.Gui.Model.Device
{
	/// <summary>
	/// Carries the device settings to the dialog; everything is fixed at construction and only
	/// Result is written back.
	/// </summary>
	internal class DeviceSettingsArguments : IDeviceSettingsArguments
	{
		/// <summary>
		/// All setters are private, so the settings the dialog receives cannot be changed after
		/// creation.
		/// </summary>
		public IL2CoreGuiSeparation CoreGuiSeparation { get; private set; }

		public IL2MobileSimPinOptions PinOptions { get; private set; }

		public IL2MobileDevicePowerOptions PowerOptions { get; private set; }

		/// <summary>
		/// Rat Preferences supported by BF
		/// </summary>
		public PreferredWanConnection SupportedRatPreferences { get; private set; }

		/// <summary>
		/// The rat preference selected.
		/// </summary>
		public PreferredWanConnection SelectedRatPreference { get; private set; }

		/// <summary>
		/// True if the selected device allows us to set the rat preference.
		/// </summary>
		public bool SettingCurrentRatPreferenceIsAllowed { get; private set; }

		/// <summary>
		/// True if the ultra card tool is visible to the user.
		/// </summary>
		public bool UltraCardToolIsVisible { get; private set; }
		
		/// <summary>
		/// True if the ultra card has been flagged as an SMS Ultra card.
		/// </summary>
		public bool ConfiguredAsSmsUltraCard { get; private set; }
		
		/// <summary>
		/// True if we believe a notification is required to inform the user.
		/// </summary>
		public bool UltraCardNotificationIsNeeded { get; private set; }

		/// <summary>
		/// True if the SIM is in the phone.
		/// </summary>
		public bool UltraCardIsPresent { get; private set; }

		/// <summary>
		/// True if card is IMSI master - i.e. should be slot 1.
		/// </summary>
		public bool SimIsCurrent { get; private set; }

		// Input-Output parameter. 
		public IDeviceSettingsResult Result { get; private set; }

		internal DeviceSettingsArguments(IL2CoreGuiSeparation coreGuiSeparation, IL2MobileSimPinOptions pinOptions, IL2MobileDevicePowerOptions powerOptions, PreferredWanConnection supportedRatPreferences, PreferredWanConnection selectedRatPreference, bool settingCurrentRatPreferenceIsAllowed, bool ultraCardToolIsVisible, bool configuredAsSmsUltraCard, bool ultraCardNotificationIsNeeded, bool ultraCardIsPresent, bool simIsCurrent)
		{
			CoreGuiSeparation = coreGuiSeparation;
			PinOptions = pinOptions;
			PowerOptions = powerOptions;
			SupportedRatPreferences = supportedRatPreferences;
			SelectedRatPreference = selectedRatPreference;
			SettingCurrentRatPreferenceIsAllowed = settingCurrentRatPreferenceIsAllowed;
			UltraCardToolIsVisible = ultraCardToolIsVisible;
			ConfiguredAsSmsUltraCard = configuredAsSmsUltraCard;
			UltraCardNotificationIsNeeded = ultraCardNotificationIsNeeded;
			UltraCardIsPresent = ultraCardIsPresent;
			SimIsCurrent = simIsCurrent;
			// A new result object is always created here, so Result is never null for the dialog.
			Result = new DeviceSettingsResult();
		}
	}

	/// <summary>
	/// Written by the settings dialog to report its outcome; defaults to false for every flag.
	/// </summary>
	internal class DeviceSettingsResult : IDeviceSettingsResult
	{
		public bool Success { get; set; }

		public bool UltraCardSimNotificationIsNeeded { get; set; }

		public bool UltraCardSimShouldBeMaster { get; set; }
	}
}
