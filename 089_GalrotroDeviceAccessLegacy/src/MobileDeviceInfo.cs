/*
 * Holds one device's identity, version, rights, radio-preference and status values as properties
 * that only this assembly can set, and renders them all as a single bracketed, semicolon-separated
 * key=value string for logging.
 */
using Galrotro.DeviceAccess.Contracts;
using Galrotro.Data;
using System.Text;

namespace Galrotro.DeviceAccess.Legacy
{
    class MobileDeviceInfo : IL1MobileDeviceInfo
    {
        /// <summary>
        /// Each format string ends with the next key name, so the following AppendFormat call's {0}
        /// supplies that key's value. Reordering the calls or arguments would pair values with the
        /// wrong keys.
        /// </summary>
        public override string ToString()
        {
            var sb = new StringBuilder("[DeviceInstanceId=");
            sb.AppendFormat("{0};DriverVersion={1};ElevatedRightsForConnecting={2};ElevatedRightsForEnteringPuk=",
                DeviceInstanceId, DriverVersion, ElevatedRightsForConnecting);
            sb.AppendFormat("{0};FirmwareVersion={1};FriendlyName={2};Imei={3};Manufacturer=",
                            ElevatedRightsForEnteringPuk, FirmwareVersion, FriendlyName, Imei);
            sb.AppendFormat("{0};Model={1};SupportedRadioAccessPreferences={2};IdentityChangeTicks=", Manufacturer, Model, SupportedRadioAccessPreferences);
            sb.AppendFormat("{0};OperatorSelectionMode={1};SelectedRadioAccessPreference={2};OperatorChangeTicks=", IdentityChangeTicks, OperatorSelectionMode, SelectedRadioAccessPreference);
            sb.AppendFormat("{0};Status={1};StatusChangeTicks={2}]", OperatorChangeTicks, Status, StatusChangeTicks);
            return sb.ToString();
        }

        /// <summary>
        /// Public getters satisfy IL1MobileDeviceInfo, while the internal setters let only this
        /// assembly fill the object in.
        /// </summary>
        public string DeviceInstanceId { get; internal set; }
        public string DriverVersion { get; internal set; }
        public bool ElevatedRightsForConnecting { get; internal set; }
        public bool ElevatedRightsForEnteringPuk { get; internal set; }
        public string FirmwareVersion { get; internal set; }
        public string FriendlyName { get; internal set; }
        public string Imei { get; internal set; }
        public string Manufacturer { get; internal set; }
        public string Model { get; internal set; }
        public PreferredWanConnection SupportedRadioAccessPreferences { get; internal set; }
        public long IdentityChangeTicks { get; internal set; }
        public L1OperatorSelectionMode OperatorSelectionMode { get; internal set; }
        public PreferredWanConnection SelectedRadioAccessPreference { get; internal set; }
        public long OperatorChangeTicks { get; internal set; }
        public L1DeviceStatus Status { get; internal set; }
        public long StatusChangeTicks { get; internal set; }
    }
}
