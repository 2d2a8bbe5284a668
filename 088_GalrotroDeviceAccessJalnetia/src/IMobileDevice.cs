/*
 * Declares the read-only view of a mobile device that callers query: its identifiers, driver and
 * firmware versions, current activity mode, and the selected and supported radio access
 * technologies, all without setters.
 */
namespace Galrotro.DeviceAccess.Jalnetia
{
    using global::Galrotro.Data;

    internal interface IMobileDevice
    {
        #region Properties (10) 

        ActivityMode ActivityStatus { get; }

        string DeviceInstanceId { get; }

        string DriverVersion { get; }

        string FirmwareVersion { get; }

        string FriendlyName { get; }

        string Imei { get; }

        string Manufacturer { get; }

        string Model { get; }

        PreferredWanConnection SelectedRadioAccessTechnology { get; }

        PreferredWanConnection SupportedRadioAccessTechnology { get; }

        #endregion Properties 
    }
}
