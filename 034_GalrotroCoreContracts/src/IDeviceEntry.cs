using System;
using Galrotro.Data;

namespace Galrotro.Core.Contracts
{
	/// <summary>
	/// Encapsulates a pair of both GUI device information and business logic device information.
	/// </summary>
	public interface IDeviceEntry : IWanDevice, IGuiDevice
	{
		/// <summary>
		/// Returns the ID for the requested device.
		/// </summary>
		Guid Id { get; }

		/// <summary>
		/// Returns <c>true</c> if this device has any action associated, <c>false</c> otherwise.
		/// </summary>
		bool HasAction { get; }

		/// <summary>
		/// Returns or sets if the device should be enabled at start (Wan Device) or off/on previously (Connection Managers).
		/// </summary>
		bool EnableOnStart { get; set; }

		/// <summary>
		/// Returns or sets if the device should be disabled at exit (Wan Device) or just off (Connection Managers).
		/// </summary>
		bool DisableOnExit { get; set; }

		/// <summary>
		/// Returns or sets the preferred connection.
		/// </summary>
		PreferredWanConnection PreferredConnection { get; set; }

		/// <summary>
		/// Executes the devices action, e.g. launches a setup application.
		/// </summary>
		void DoActions();
	}
}
