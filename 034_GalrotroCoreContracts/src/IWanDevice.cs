using System;
using Galrotro.Data;

namespace Galrotro.Core.Contracts
{
	/// <summary>
	/// Implemented by a class handling actual event specific to a WAN device.
	/// </summary>
	public interface IWanDevice: IGuiDevice
	{
		/// <summary>
		/// Raised through OnStatusChanged when Status changes.
		/// </summary>
		event EventHandler StatusChanged;
		/// <summary>
		/// Returns the actual device model.
		/// </summary>
		string Model { get; }
		/// <summary>
		/// Returns the current activity mode of the device.
		/// </summary>
		ActivityMode Status { get; }
		/// <summary>
		/// Connection state of this one device, separate from IDeviceManager.IsConnected.
		/// </summary>
		bool IsConnected { get; }
		/// <summary>
		/// Returns the supported connection preferences for the WAN device.
		/// </summary>
		PreferredWanConnection SupportedConnectionPreferences { get; }

		/// <summary>
		/// Returns the connectivity type of the device.
		/// </summary>
		ConnectivityType Connectivity { get; }
		/// <summary>
		/// Returns or sets the requested status of a WanDevice.
		/// </summary>
		ActivityMode RequestedStatus { get; set; }

		/// <summary>
		/// Raises StatusChanged so subscribers reread Status and RequestedStatus.
		/// </summary>
		void OnStatusChanged();
	}
}
