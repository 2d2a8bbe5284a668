/*
 * Extends the device description with the changing state of one GSM device: its profiles and
 * drivers, registration and operator mode, radio access preferences and overall status. Both lists
 * are created in the constructor behind private setters, so each stays the same instance for the
 * object's life and is changed only by adding or removing items. Every other property starts at an
 * explicit default, and CurrentProfile begins as null.
 */
using System;
using System.Collections.Generic;
using Galrotro.Jalnetia.Contracts;

namespace CommonObjects.Level0
{
	internal class GsmDevice : DeviceDescription
	{
		internal List<Profile> AvailableProfiles { get; private set; }
		internal JalnetiaDeviceConnectivity ConnectivityType { get; set; }
		/// <summary>
		/// Null until a profile is assigned, so readers must check it. Nothing here ties it to an
		/// entry of AvailableProfiles.
		/// </summary>
		internal Profile CurrentProfile { get; set; }
		internal List<DriverInfo> Drivers { get; private set; }
		internal Boolean ElevatedRightsForConnecting { get; set; }
		internal Boolean ElevatedRightsForEnteringPuk { get; set; }
		internal String FirmwareVersion { get; set; }
		internal JalnetiaNetworkRegistrationStatus NetworkRegistrationStatus { get; set; }
		internal JalnetiaOperatorSelectionMode OperatorSelectionMode { get; set; }
		internal JalnetiaRadioAccessPreference SelectedRadioAccessPreference { get; set; }
		internal JalnetiaDeviceStatus Status { get; set; }
		internal JalnetiaRadioAccessPreference SupportedRadioAccessPreferences { get; set; }

		internal GsmDevice()
		{
			this.AvailableProfiles = new List<Profile>();
			this.ConnectivityType = JalnetiaDeviceConnectivity.Unknown;
			this.CurrentProfile = null;
			this.Drivers = new List<DriverInfo>();
			this.ElevatedRightsForConnecting = false;
			this.ElevatedRightsForEnteringPuk = false;
			this.FirmwareVersion = String.Empty;
			// Starts at Denied rather than a registered state, so nothing looks
			// registered before the first real report.
			this.NetworkRegistrationStatus = JalnetiaNetworkRegistrationStatus.Denied;
			this.OperatorSelectionMode = JalnetiaOperatorSelectionMode.Manual;
			this.SelectedRadioAccessPreference = JalnetiaRadioAccessPreference.Automatic;
			this.Status = JalnetiaDeviceStatus.Unknown;
			this.SupportedRadioAccessPreferences = JalnetiaRadioAccessPreference.Automatic;
		}
	}
}
