using System;
using System.Collections.Generic;
using Galrotro.Base.Contracts;
using Galrotro.Data;

namespace Galrotro.Core.Contracts
{
	/// <summary>
	/// Device Manager Interface for communication between the UI and the Business Logic
	/// </summary>
	public interface IDeviceManager
	{
		/// <summary>
		/// Raised with a roaming state and IMSI type so the UI can update its roaming display.
		/// </summary>
		event Action<State, ImsiType> SetRoamI13yData;
		event Action CheckLocking;
		IEnumerable<string> RasDevices { get; }
		event Action UpdateWanDevices;
		IEnumerable<IDeviceEntry> WanDevices { get; }
		event Action PinOptionsUpdated;
		bool ChangePinAllowed { get; }
		bool ShowAvailableNetworks { get; set; }

		/// <summary>
		/// Non-blocking synchronization flag for callers to give a signal to the GUI that
		/// the <see cref="IDeviceManager"/> is working on critical sections.
		/// </summary>
		/// <remarks>
		/// Most WAN device operations should call this to display the wait cursor.
		/// </remarks>
		bool IsWorkingOnDevice { set; }

		/// <summary>
		/// The key is the device to change and the value requests enabling (true) or disabling
		/// (false).
		/// </summary>
		void EnableDisableWanDevice(KeyValuePair<IWanDevice, bool> deviceEntry);
		event Action SignalCurrentDeviceChanges;
		/// <summary>
		/// Blacklists devices that has returned from ActivityReady -> Disabled
		/// </summary>
		void BlRemoveDevice(IGuiDevice device);

		/// <summary>
		/// A method, unlike IWanDevice.IsConnected, which reports a single device.
		/// </summary>
		bool IsConnected();

		/// <summary>
		/// Lists networks only for the given bearer service type.
		/// </summary>
		void ViewAvailableNetworks(ServiceType bearer);
		void EditRasDevice();
		void RoamI13y(bool roam);
	}
}
