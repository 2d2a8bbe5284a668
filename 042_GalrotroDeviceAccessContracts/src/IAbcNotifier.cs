using System;
using System.Net;

namespace Galrotro.DeviceAccess.Contracts
{
  /// <summary>
  ///   Definition the status of a connection.
  /// </summary>
  public enum ConnectionStatus
  {
    /// <summary>
    /// Zero is Unknown, so a default ConnectionStatus value reads as unknown rather than as any
    /// real state.
    /// </summary>
    Unknown = 0,
    Available = 1,
    Established = 2,
    Connecting = 3,
    Disconnecting = 4,
    Invalid = 5,

    // Names the core uses
    Sticky = Established,

    // Names the application host uses
    Connected = Established,
    Disconnected = Available,
    IsConnecting = Connecting,
  }

	public enum GpsState
	{
	  /// <summary>
	  /// Zero is Off, so a default GpsState value means off.
	  /// </summary>
	  Off = 0,
	  OnNoFix = 1,
	  OnFix = 2,
    OnNotResponding = 3,
	}

	/// <summary>
	/// Provides values from the Abstract Base Component and notification of changes with an event.
	/// </summary>
	[CLSCompliant (false)]
	public interface IAbcNotifier
	{
		/// <summary>
		/// Returns a value indicating whether any network interface is available.
		/// Returns nullable bool to distinguish between unknown availability and not available.
		/// </summary>
    bool? NetworkAvailability { get; }
		/// <summary>
		/// Returns the name of the network the UE is currently connected with.
		/// </summary>
		string NetworkName { get; }
		/// <summary>
		/// Returns the status of the WAN connection.
		/// </summary>
		ConnectionStatus NetworkStatus { get; }
		/// <summary>
		/// Returns number of bytes transmitted or received via the WAN interface.
		/// </summary>
		ThroughputSample NetworkThroughput { get; }
		/// <summary>
		/// Indicates whether the device is currently in the roaming state.
		/// </summary>
		bool Roaming { get; }
		/// <summary>
		/// Returns the index of the WAN network adapter (only applicable on PC).
		/// </summary>
		long NetworkAdapterIndex { get; }
		/// <summary>
		/// Returns the IPv4 address.
		/// </summary>
		IPAddress Ip4Address { get; }

		/// <summary>
		/// Events raised in case of internal state changes.
		/// </summary>
		event EventHandler<AbcNotifierEventArgs> ChangedABC;
		/// <summary>
		/// Starts a periodic update of the internal data acquired from the ABC and fires the <see cref="ChangedABC"/>
		/// events, if deviations are detected.
		/// </summary>
		void Start ();
		/// <summary>
		/// Updates the internal state right on time after query.
		/// </summary>
		void UpdateState ();
    /// <summary>
    /// Per the ThroughputSample flag's documentation, calling this is reported to listeners as the
    /// ErrorOnConnect change.
    /// </summary>
    void ErrorOnConnect ();
		/// <summary>
		/// Reset is declared without further contract here; its effect depends on the
		/// implementation.
		/// </summary>
		void Reset ();
	}
}
