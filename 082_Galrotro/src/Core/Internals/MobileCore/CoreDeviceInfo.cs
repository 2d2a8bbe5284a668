/*
 * Carries the identity and radio settings of one CoreDevice behind the IL2CoreDeviceInfo contract:
 * its ids, maker, model, network adapter, supported and chosen RAT preferences, firmware, IMEI and
 * extra web UI information.
 */
using System;
using Galrotro.Base.Contracts;
using Galrotro.Core.Contracts;
using Galrotro.Data;

namespace Galrotro.Core.Internals.MobileCore
{
  /// <summary>
  /// Snapshot of the selected core device for the layer above. The values are copied at
  /// construction and do not follow later device changes.
  /// </summary>
  internal class CoreDeviceInfo : IL2CoreDeviceInfo
  {
    public Guid UniqueId { get; private set; }

    public string Manufacturer { get; private set; }

    public string Model { get; private set; }

    public Guid NetAdapterId { get; private set; }

    public PreferredWanConnection SupportedRatPreferences { get; private set; }

    public PreferredWanConnection SelectedRatPreference { get; private set; }

    public string FirmwareVersion { get; private set; }

    public string Imei { get; private set; }

    public IL0DeviceExtraInformationWebUi DeviceExtraInformationWebUi { get; private set; }

    /// <summary>
    /// All nine values are read from the device once, here. The setters are private, so nothing in
    /// this class changes them afterwards. The device must not be null, because its members are
    /// read directly.
    /// </summary>
    internal CoreDeviceInfo(CoreDevice device)
    {
      this.UniqueId = device.UniqueId;
      this.Manufacturer = device.Manufacturer;
      this.Model = device.Model;
      this.NetAdapterId = device.NetAdapterId;
      this.SupportedRatPreferences = device.SupportedRatPreferences;
      this.SelectedRatPreference = device.SelectedRatPreference;
      this.FirmwareVersion = device.FirmwareVersion;
      this.Imei = device.Imei;
      this.DeviceExtraInformationWebUi = device.DeviceExtraInformationWebUi;
    }
  }
}
