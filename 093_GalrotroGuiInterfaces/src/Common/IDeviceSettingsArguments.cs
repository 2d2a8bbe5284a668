using Galrotro.Core.Contracts;
using Galrotro.Data;

namespace Galrotro.Gui.Interfaces.Common
{
    public interface IDeviceSettingsArguments
    {
        /// <summary>
        /// Gets the already configured device options to decode MDM access and SIM PIN behavior.
        /// </summary>
        IL2CoreGuiSeparation CoreGuiSeparation { get; }

        /// <summary>
        /// Gets the currently configured SIM PIN options.
        /// </summary>
        IL2MobileSimPinOptions PinOptions { get; }

        /// <summary>
        /// Gets the currently configured power save options.
        /// </summary>
        IL2MobileDevicePowerOptions PowerOptions { get; }

        /// <summary>
        /// Gets a value which decides whether the current mobile device
        /// supports setting RAT preferences
        /// </summary>
        PreferredWanConnection SupportedRatPreferences { get; }

        /// <summary>
        /// Gets a value which decides whether the current mobile device's
        /// RAT preference is set to 3G only, 2G only or if it is configured
        /// to autoselect.
        /// </summary>
        PreferredWanConnection SelectedRatPreference { get; }

        /// <summary>
        /// Gets a value which decides whether it's allowed by the configuration
        /// to set the current mobile device's RAT preference.
        /// </summary>
        bool SettingCurrentRatPreferenceIsAllowed { get; }

        /// <summary>
        /// Gets a value which decides whether the current mobile device supports
        /// the UltraCard SMS feature.
        /// </summary>
        bool UltraCardToolIsVisible { get; }

        /// <summary>
        /// Gets a value which decides whether the current mobile device
        /// is configured as an UltraCard SMS device or not.
        /// Only used when UltraCardToolIsVisible is true otherwise the value
        /// has no meaning at all.
        /// </summary>
        bool ConfiguredAsSmsUltraCard { get; }

        /// <summary>
        /// Gets a value which decides whether switching the RolesInMobileDevices
        /// requires to show a notification to the user.
        /// </summary>
        bool UltraCardNotificationIsNeeded { get; }

        /// <summary>
        /// Gets a value which decides whether an UltraCardSMS device is present
        /// no matter if it is configured or not.
        /// </summary>
        bool UltraCardIsPresent { get; }

        /// <summary>
        /// Reports whether the SIM is current.
        /// </summary>
        bool SimIsCurrent { get; }

        /// <summary>
        /// The dialog writes its outcome here.
        /// </summary>
        IDeviceSettingsResult Result { get; }
    }
}
