/*
 * Read-only identity of a device. It holds Guid ids, make, model, firmware and IMEI text, the
 * supported and selected PreferredWanConnection values, and an IL0DeviceExtraInformationWebUi
 * object.
 */
using System;
using Galrotro.Base.Contracts;
using Galrotro.Data;

namespace Galrotro.Core.Contracts
{
    public interface IL2CoreDeviceInfo
    {
        Guid UniqueId { get; }
        string Manufacturer { get; }
        string Model { get; }
        Guid NetAdapterId { get; }
        PreferredWanConnection SupportedRatPreferences { get; }
        PreferredWanConnection SelectedRatPreference { get; }
        string FirmwareVersion { get; }
        string Imei { get; }
        IL0DeviceExtraInformationWebUi DeviceExtraInformationWebUi { get; }
    }
}
