using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Galrotro.Base.Contracts;

namespace Galrotro.DeviceAccess.Contracts
{
	/// <summary>
	/// Unsigned throughput counters in the event arguments make this interface not CLS compliant.
	/// </summary>
	[CLSCompliant (false)]
	public interface IMobileDeviceAccessExtras
	{
		/// <summary>
		/// True if threughput sample readings should be corrected when a VPN is established and deactivated.
		/// </summary>
		bool NeedsThroughputCorrectionForVpn { get; }
		/// <summary>
		/// Subscribers should be attached before device activity starts, since events raised
		/// earlier have no listener.
		/// </summary>
		event Action<L1DeviceStatus> OnDeviceStatusChange;
    event Action<IEnumerable<IL1NetworkDescription>> OnQueryAvailableNetworks;
		event Action<L1SimStatus> OnSimStatus;
		event Action<ThroughputChangedEventArgs> NetworkAdapterActivated;
    event Action<BearerChangedEventArgs> BearerChanged;
    event Action<ConnectionBrokenEventArgs> ConnectionBreaking;
    /// <summary>
    /// This event and the other Galrotro.Base.Contracts.MisaliaAction events carry no arguments, so
    /// listeners receive no detail.
    /// </summary>
    event Galrotro.Base.Contracts.MisaliaAction ConnectionBreakingFailed;
    event Action<ConnectionBrokenEventArgs> ConnectionBroken;
    event Action<ConnectionEstablishedEventArgs> ConnectionEstablished;
    /// <summary>
    /// Raised when the device or the SIM is no longer available.
    /// </summary>
    event Galrotro.Base.Contracts.MisaliaAction DeviceOrSimGone;
    event Galrotro.Base.Contracts.MisaliaAction FirstNetworkAvailable;
    event Action<LocationChangedEventArgs> LocationChanged;
    /// <summary>
    /// A separate event from ConnectionEstablished, with the same argument type, for PPP
    /// connections.
    /// </summary>
    event Action<ConnectionEstablishedEventArgs> PppConnectionEstablished;
    event Action<RoamingChangedEventArgs> RoamingChanged;
		event Action<ThroughputChangedEventArgs> ThroughputChanged;
    event Action<NetworkAvailableData> NetworkAvailable;
    event Action<ConnectingFailedData> ConnectingFailed;
    event Action<UiConnectingData> UiConnecting;
    event Action<Boolean> UiDisconnecting;
    event Action<SmsReceivedData> SmsReceived;
    void SetAutomatic ();
    /// <summary>
    /// The Windows Forms CloseReason tells the device layer why the application is closing.
    /// </summary>
    void SetExitReason(CloseReason reason);
    /// <summary>
    /// True when the application resumes, false otherwise.
    /// </summary>
    void SetResume(Boolean isResume);
	}

}
