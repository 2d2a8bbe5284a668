/*
 * Mobile device facts, split into identity, operator choice and status. Each part has its own
 * change ticks, so a reader can tell which part changed.
 */
using System;
using Galrotro.Base.Contracts;
using Galrotro.Data;

namespace Galrotro.DeviceAccess.Contracts
{
    /// <summary>
    /// Unknown is 0, the default of an unset enum field, so a status that was never filled in reads
    /// as Unknown.
    /// </summary>
    public enum L1DeviceStatus
    {
        Unknown,
        NotReady,
        HwDisabled,
        SwDisabled,
        Active,
        Restricted,
    }

    public interface IL1MobileDeviceInfoAboutIdentity
    {
        String DeviceInstanceId { get; }
        String DriverVersion { get; }
        Boolean ElevatedRightsForConnecting { get; }
        Boolean ElevatedRightsForEnteringPuk { get; }
        String FirmwareVersion { get; }
        String FriendlyName { get; }
        String Imei { get; }
        String Manufacturer { get; }
        String Model { get; }
        /// <summary>
        /// The identity part holds the radio access preferences as a set, while the operator part
        /// holds the one that is selected.
        /// </summary>
        PreferredWanConnection SupportedRadioAccessPreferences { get; }
        Int64 IdentityChangeTicks { get; }
    }

    public enum L1OperatorSelectionMode
    {
        Unknown,
        Automatic,
        Manual,
    }

    public interface IL1MobileDeviceInfoAboutOperator
    {
        L1OperatorSelectionMode OperatorSelectionMode { get; }
        PreferredWanConnection SelectedRadioAccessPreference { get; }
        Int64 OperatorChangeTicks { get; }
    }

    public interface IL1MobileDeviceInfoAboutStatus
    {
        L1DeviceStatus Status { get; }
        Int64 StatusChangeTicks { get; }
    }
}
