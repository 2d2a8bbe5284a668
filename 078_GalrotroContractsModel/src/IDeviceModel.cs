/*
 * Model behind the device view. It exposes the mobile, dial-up and Wi-Fi device lists and the
 * selected device. Power, enable-on-start, disable-on-exit and radio access technology preferences
 * are read and set per device Guid. SaveChanges persists the edits, and events tell the view when
 * device properties, the list or preferences change.
 */
using System;
using System.Collections.Generic;

using Galrotro.Data;
using Galrotro.Core.Contracts;

using Galrotro.Base.Contracts;

namespace Galrotro.Contracts.Model
{
  public interface IDeviceModel:IModel
  {
    event MisaliaAction RatPreferencesChanged;

    // needed by the device manager
    IDeviceManager DeviceManager { set; }

    event MisaliaAction DevicePropertyChanged;
    event MisaliaAction DeviceListUpdated;
    event MisaliaAction GetLocking; 
    IEnumerable<IGuiDevice> MobileDevices { get; }
    /// <summary>
    /// Also settable, unlike the write-only IsWorkingOnDevice on IDeviceManager.
    /// </summary>
    bool IsWorkingOnDevice { get; set; }
    IGuiDevice SelectedDevice { get; set; }
    IL2MobileDevicePowerOptions GetPowerOptions( Guid deviceId );
    bool IsSettingCurrentRatPreferenceAllowed( Guid deviceId );
    void SetEnableOnStartOption( Guid deviceId, bool deviceShouldBeEnabledAfterStart );
    void SetDisableOnExitOption( Guid deviceId, bool deviceShouldBeDisabledBeforeExit );

    void RemoveDevice( IGuiDevice device );

    void SetCurrentRatPreference( PreferredWanConnection ratPreference );

    void EnableDisableMobileDevice( IGuiDevice device, bool enable );

    void SaveChanges();

    IEnumerable<IGuiDevice> DialUpDevices { get; }
    void EditRasDevice();
    IEnumerable<IGuiDevice> WiFiDevices { get; }
    bool IsGlobalWiFiAllowed { get; }

    /// <summary>
    /// Returns both values through out parameters: the supported preferences and the selected one.
    /// </summary>
    void GetSelectedAndSupportedRatPreferences( Guid deviceId, out PreferredWanConnection supportedRatPreferences, out PreferredWanConnection selectedRatPreference );
  }
}
