/*
 * Models the network connections and profiles the business logic works with, and a few small
 * holders for WISPr and QoS data. WwanConnection tracks status, connect and disconnect reasons,
 * throughput and cached adapter addresses. It hands connect and disconnect requests to its owning
 * WwanManager and reports each change through an asynchronously invoked Changed event. The WLAN
 * profile setters do not write their own fields; they ask the owning SessionManager, which later
 * calls back the internal setters. Once invalidated, WwanConnection and WlanConnectionProfile
 * throw from their guarded members.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Galrotro.Base.Contracts;
using Galrotro.BusinessLogic.HelperClasses;
using Galrotro.Core.Contracts;
using Galrotro.Core.Interfaces;
using Galrotro.Data;
using Galrotro.Data.OPCO;
using Galrotro.DeviceAccess.Contracts;
using Galrotro.LogEngine;
using IBasicConnection = Galrotro.Core.Contracts.IConnection;
using IBasicConnectionProfile = Galrotro.Core.Contracts.IConnectionProfile;

namespace Galrotro.BusinessLogic
{
	/// <summary>
	/// A WWAN connection owned by a WwanManager. Invalidate() is a one-way switch: afterwards
	/// Status can no longer change and every member guarded by Validator() throws
	/// InvalidWwanConnection.
	/// </summary>
	internal class WwanConnection : IWwanConnection
	{
		private EventHandler<ConnectionEventArgs> onChanged;

		/// <summary>
		/// Subscriptions use a lock-free compare-and-swap loop. The current delegate is read, a
		/// combined copy is built, and it is stored only if no other thread replaced the field in
		/// between; otherwise the loop retries with the fresh value.
		/// </summary>
		public event EventHandler<ConnectionEventArgs> Changed
		{
			add
			{
				EventHandler<ConnectionEventArgs> onChanged;
				do
				{
					onChanged = this.onChanged;
					var newOnChanged = (EventHandler<ConnectionEventArgs>)Delegate.Combine(onChanged, value);
					if (Interlocked.CompareExchange(ref this.onChanged, newOnChanged, onChanged) == onChanged)
					{
						break;
					}
				}
				while (true);
			}
			remove
			{
				EventHandler<ConnectionEventArgs> onChanged;
				do
				{
					onChanged = this.onChanged;
					var newOnChanged = (EventHandler<ConnectionEventArgs>)Delegate.Remove(onChanged, value);
					if (Interlocked.CompareExchange(ref this.onChanged, newOnChanged, onChanged) == onChanged)
					{
						break;
					}
				}
				while (true);
			}
		}

		/// <summary>
		/// Shared by all instances; the same applies to objectLocker below, so Status and
		/// IsValidObject writes on every WwanConnection serialize on one lock.
		/// </summary>
		private static readonly Logger logger = LoggerProvider.GetKnownLogger(KnownLoggerType.BusinessLogic,
		                                                                      "*Con WWan*");

		private static readonly object objectLocker = new object();

		private readonly WwanManager parent;

		private WwanConnectionProfile profile;

		private string name;

		private ConnectionStatus status;

		private readonly IRankService rankService;

		private ThroughputSample throughput;

		private bool isValidObject;

		private ConnectReason connectReason;

		private DisconnectReason disconnectReason;

		private bool isConnectAllowed;

		private readonly IL0DelegateHandler delegateHandler;

		/// <summary>
		/// Zero means the adapter index is not known yet; NetworkAdapterIndex fetches it lazily
		/// from the parent.
		/// </summary>
		private long networkAdapterIndex;

		private NetworkInterface netInf;

		private IPAddress ipv4AdrUniCast;
		private IPAddress ipv4AdrDNS;
		private IPAddress ipv4AdrDHCP;

		/// <summary>
		/// Passes the current subscriber list, which may be null, to the delegate handler so
		/// subscribers run asynchronously and do not block the caller.
		/// </summary>
		private void OnChange(ConnectionChange change)
		{
			var changeEventArgs = new ConnectionEventArgs(change);
			delegateHandler.AsyncInvoke(onChanged, this, changeEventArgs);
		}

		public Bearer Type
		{
			get
			{
				return Bearer.Wwan;
			}
		}

		public string Name
		{
			get
			{
				// Returns an empty string rather than null when no name was given.
				return name ?? string.Empty;
			}
			internal set
			{
				Validator();
				name = value;
			}
		}

		public ConnectionStatus Status
		{
			get
			{
				return status;
			}
			internal set
			{
				// The event is raised and the reasons are reset while the lock is held, so the new
				// status, its event and the reason reset happen as one step relative to other
				// status writers.
				lock (objectLocker)
				{
					if (status == value)
					{
						return;
					}

					// Invalid is terminal: once reached, every later assignment is logged and
					// dropped. Moving into Invalid is still allowed, because the check looks at
					// the current value.
					if (status == ConnectionStatus.Invalid)
					{
						logger.Log(TraceLevel.Warning, "Status.set: set not allowed; status == Invalid!");
						return;
					}

					logger.Log(TraceLevel.Info, "Status.set: {0} -> {1} ({2})", status, value, Name);
					status = value;
					
// ReSharper disable PossiblyMistakenUseOfParamsMethod
					OnChange(ConnectionChange.Status);
// ReSharper restore PossiblyMistakenUseOfParamsMethod
					if (status == ConnectionStatus.Connecting)
					{
						DisconnectReason = DisconnectReason.NotSet;
					}
					else if (status == ConnectionStatus.Disconnected)
					{
						ConnectReason = ConnectReason.NotSet;
					}
				}
			}
		}

		public ThroughputSample Throughput
		{
			get
			{
				Validator();
				return throughput;
			}
			internal set
			{
				Validator();

				// Samples are compared only by Number. A sample with the same Number but different
				// byte counts is ignored and raises no event.
				if (value.Number != throughput.Number)
				{
					throughput = value;
// ReSharper disable PossiblyMistakenUseOfParamsMethod
					OnChange(ConnectionChange.Throughput);
// ReSharper restore PossiblyMistakenUseOfParamsMethod
				}
			}
		}

		public IBasicConnectionProfile Profile
		{
			get
			{
				return profile;
			}
			internal set
			{
				// Anything that is not a WwanConnectionProfile, null included, is silently ignored
				// and the current profile is kept.
				var profile = value as WwanConnectionProfile;
				if (profile == null)
				{
					return;
				}

				this.profile = profile;
			}
		}

		public bool IsValidObject
		{
			get
			{
				return isValidObject;
			}
			private set
			{
				lock (objectLocker)
				{
					isValidObject = value;
				}
			}
		}

		/// <summary>
		/// Gets the network interface adapter index of the connection.
		/// </summary>
		/// <value>the network interface adapter index of the connection</value>
		public long NetworkAdapterIndex
		{
			get
			{
				// If the parent still reports 0, the lookup and refresh repeat on every read until
				// a nonzero index arrives.
				if (networkAdapterIndex == 0)
				{
					networkAdapterIndex = parent.NetworkAdapterIndex;

					RefreshNetworkInfo();
				}
				return networkAdapterIndex;
			}
		}

		public NetworkInterface NetInf
		{
			get
			{
				if (netInf == null)
				{
					// This stays null until NetworkAdapterIndex has been resolved to a nonzero
					// value, because RefreshNetworkInfo bails out while the index is 0.
					RefreshNetworkInfo();
				}
				return netInf;
			}
		}

		/// <summary>
		/// refresh all network info
		/// </summary>
		///
		/// <returns>bool:
		/// - true  if success
		/// - false if failure</returns>
		public bool RefreshNetworkInfo()
		{
			try
			{
				// The early false returns leave the three cached addresses from any earlier
				// successful refresh unchanged; only the constructor clears them.
				if (networkAdapterIndex == 0)
				{
					return false;
				}

				RefreshNIC();
				if (netInf == null)
				{
					return false;
				}

				var infProps = netInf.GetIPProperties();
				if (infProps == null)
				{
					return false;
				}

				ipv4AdrUniCast = GetFirstIPv4Adr(infProps.UnicastAddresses);
				ipv4AdrDNS = GetFirstIPv4Adr(infProps.DnsAddresses);
				ipv4AdrDHCP = GetFirstIPv4Adr(infProps.DhcpServerAddresses);

				return true;
			}
			catch (Exception ex)
			{
				// All failures, including those thrown inside RefreshNIC, end up here and are
				// reported as false.
				logger.Log(TraceLevel.Error, ex, "RefreshNetworkInfo");
			}
			return false;
		}

		private IPAddress GetFirstIPv4Adr(UnicastIPAddressInformationCollection ucIPInfCol)
		{
			if (ucIPInfCol != null)
			{
				foreach (var ucInf in ucIPInfCol)
				{
					if ((ucInf.Address != null) &&
					    (ucInf.Address.AddressFamily == AddressFamily.InterNetwork))
					{
						return ucInf.Address;
					}
				}
			}
			return null;
		}

		private IPAddress GetFirstIPv4Adr(IPAddressCollection ipAdrCol)
		{
			if (ipAdrCol == null)
			{
				return null;
			}

			foreach (var ipAdr in ipAdrCol)
			{
				if ((ipAdr != null) && (ipAdr.AddressFamily == AddressFamily.InterNetwork))
				{
					return ipAdr;
				}
			}
			return null;
		}

		private void ResetNetworkInfo()
		{
			netInf = null;
			ipv4AdrUniCast = null;
			ipv4AdrDNS = null;
			ipv4AdrDHCP = null;
		}

		private void RefreshNIC()
		{
			// Finds the interface whose IPv4 interface index equals networkAdapterIndex; netInf
			// ends up null when nothing matches.
			var NICs = NetworkInterface.GetAllNetworkInterfaces();
			if (NICs == null)
			{
				netInf = null;
				return;
			}

			foreach (var NIC in NICs)
			{
				// A null entry ends the search at once and clears netInf, even if a matching
				// interface would have come later.
				if (NIC == null)
				{
					netInf = null;
					return;
				}

				var ipProps = NIC.GetIPProperties();
				if (ipProps != null)
				{
					var ipv4Props = ipProps.GetIPv4Properties();
					if (ipv4Props != null)
					{
						if (ipv4Props.Index == networkAdapterIndex)
						{
							netInf = NIC;
							return;
						}
					}
				}
			}
			netInf = null;
		}

		public IPAddress IP4Address
		{
			get
			{
				return ipv4AdrUniCast;
			}
		}

		public IPAddress IP4AddressDHCP
		{
			get
			{
				return ipv4AdrDHCP;
			}
		}

		public IPAddress IP4AddressDNS
		{
			get
			{
				return ipv4AdrDNS;
			}
		}

		public bool IsConnectAllowed
		{
			get
			{
				return isConnectAllowed;
			}
			set
			{
				isConnectAllowed = value;
			}
		}

		public bool? IsWebSession
		{
			get
			{
				if (profile == null)
				{
					return null;
				}

				return profile.IsWebSession;
			}
		}

		public bool? AutoVpn
		{
			get
			{
				if (profile == null)
				{
					return null;
				}

				return profile.AutoVpn;
			}
		}

		/// <summary>
		/// An active connection counts as current whatever the preference. For example, a
		/// Disconnected connection with a valid profile counts only when its profile's Preference
		/// equals pref, and one whose profile is missing or invalid never counts.
		/// </summary>
		public bool IsCurrent(ConnectionPreference pref)
		{
			if (IsValidObject == false)
			{
				return false;
			}

			// if the connection is active this will be always the current WAN connection
			if (Status == ConnectionStatus.Connected ||
			    Status == ConnectionStatus.Connecting ||
			    Status == ConnectionStatus.Disconnecting)
			{
				return true;
			}

			if (profile == null)
			{
				return false;
			}

			if (!profile.IsValidObject)
			{
				return false;
			}

			// if the connection has a profile with the suitable preference it will be current WAN connection
			if (profile.Preference == pref)
			{
				return true;
			}

			return false;
		}

		/// <summary>
		/// Throws on null. Otherwise this is reference identity, since WwanConnection does not
		/// overload ==.
		/// </summary>
		public bool Equals(IBasicConnection connection)
		{
			if (connection == null)
			{
				throw new ArgumentNullException();
			}

			if ((connection is WwanConnection) && ((WwanConnection)connection) == this)
			{
				return true;
			}

			return false;
		}

		internal bool IsConnectionAllowed()
		{
			return rankService.IsConnectionAllowedByUserAndPrevention();
		}

		public object Connect(object parameter)
		{
			// Unboxes the argument, so anything that is not a boxed ConnectReason makes the cast
			// throw. The method always returns null.
			var reason = (ConnectReason)parameter;
			Connect(reason);
			return null;
		}

		public void Connect(ConnectReason reason)
		{
			Validator();

			// A second connect while Connecting is ignored, and its reason does not overwrite the
			// one already recorded.
			if (status == ConnectionStatus.Connecting)
			{
				return;
			}

			// The reason is stored before the parent is called, so the manager can read it during
			// the connect.
			ConnectReason = reason;
			parent.Connect(this);
		}

		public object Disconnect(object parameter)
		{
			var reason = (DisconnectReason)parameter;
			Disconnect(reason);
			return null;
		}

		/// <summary>
		/// There is no status check here, unlike Connect: every call records the reason and
		/// forwards to the parent.
		/// </summary>
		public void Disconnect(DisconnectReason disconReason)
		{
			Validator();
			DisconnectReason = disconReason;
			parent.Disconnect(this);
		}

		public override string ToString()
		{
			var sb = new StringBuilder();
			sb.Append("WWan-Connection => " + name);
			sb.Append("; Type:" + Type);
			sb.Append("; Status:" + status);
			sb.Append("; isValidObject:" + isValidObject);
			// Reading NetworkAdapterIndex here can query the parent and refresh the network info
			// as a side effect.
			sb.Append("; NetworkAdapterIndex:" + NetworkAdapterIndex);
			if (IP4Address != null)
			{
				sb.Append("; IP4Address:" + IP4Address);
			}
			else
			{
				sb.Append("; IP4Address: null");
			}
			if (IP4AddressDNS != null)
			{
				sb.Append("; IP4AddressDNS:" + IP4AddressDNS);
			}
			else
			{
				sb.Append("; IP4AddressDNS: null");
			}
			if (IP4AddressDHCP != null)
			{
				sb.Append("; IP4AddressDHCP:" + IP4AddressDHCP);
			}
			else
			{
				sb.Append("; IP4AddressDHCP: null");
			}

			sb.Append("; ConnectReason:" + connectReason);
			sb.Append("; DisconnectReason:" + disconnectReason);

			if (profile != null)
			{
				if (profile.IsValidObject)
				{
					sb.Append("; Account:" + profile.Preference.Account);
				}
				else
				{
					sb.Append("; Account: profile invalid");
				}
			}

			return sb.ToString();
		}

		internal WwanConnection(WwanManager parent, string name, ConnectionStatus status, WwanConnectionProfile profile,
		                        IRankService rankService,
		                        IL0DelegateHandler delegateHandler)
		{
			this.parent = parent;
			this.name = name;
			this.rankService = rankService;

			// The sample starts at Number 0, so a later sample also numbered 0 is ignored by the
			// Throughput setter.
			throughput.BytesReceived = 0;
			throughput.BytesTransmitted = 0;
			throughput.Number = 0;
			throughput.Timestamp = TickProvider.GetTickCount();

			this.profile = profile;

			connectReason = ConnectReason.NotSet;
			disconnectReason = DisconnectReason.NotSet;

			isConnectAllowed = true;

			networkAdapterIndex = 0;
			ResetNetworkInfo();

			this.delegateHandler = delegateHandler;
			// Must be set before Status is assigned, and delegateHandler must already be in place,
			// because the Status setter raises a Changed event.
			isValidObject = true;

			// Goes through the property so the initial status is logged and announced. If status
			// equals the field's default value, the setter returns early and no event is raised.
			Status = status;
			logger.Log(TraceLevel.Info, "WwanConnection: created => " + ToString());
		}

		public ConnectReason ConnectReason
		{
			get
			{
				return connectReason;
			}
			set
			{
				if (connectReason == value)
				{
					return;
				}

				logger.Log(TraceLevel.Info, "ConnectReason.set: {0} -> {1} ({2})",
				           connectReason, value, Name);
				connectReason = value;
			}
		}

		public DisconnectReason DisconnectReason
		{
			get
			{
				return disconnectReason;
			}
			set
			{
				if (disconnectReason == value)
				{
					return;
				}

				logger.Log(TraceLevel.Info, "DisconnectReason.set: {0} -> {1} ({2})",
				           disconnectReason, value, Name);
				disconnectReason = value;
			}
		}

		internal void Invalidate()
		{
			// Validity is cleared first, then Status moves to Invalid, which raises a Status
			// event; the Invalidated event follows. After this, Status writes are refused.
			IsValidObject = false;
			Status = ConnectionStatus.Invalid;
// ReSharper disable PossiblyMistakenUseOfParamsMethod
			OnChange(ConnectionChange.Invalidated);
// ReSharper restore PossiblyMistakenUseOfParamsMethod
		}

		private void Validator()
		{
			if (isValidObject == false)
			{
				throw new InvalidWwanConnection();
			}
		}
	}

	/// <summary>
	/// A LAN profile whose AutoVpn is always false; setting AutoVpn and reading SwitchingBehaviour
	/// both throw NotSupportedException.
	/// </summary>
	internal class LanConnectionProfile : ILanConnectionProfile
	{
		public string Name { get; private set; }

		public IInterface Interface { get; private set; }

		public bool AutoVpn
		{
			get
			{
				return autoVpn;
			}
			set
			{
				throw new NotSupportedException();
			}
		}

		public SwitchingBehaviourMode SwitchingBehaviour
		{
			get
			{
				throw new NotSupportedException();
			}
		}

		public bool IsValidObject { get; private set; }

		public bool Equals(IBasicConnectionProfile connectionProfile)
		{
			if (connectionProfile == null)
			{
				throw new ArgumentNullException();
			}

			// base.Equals is object.Equals here, so this is reference identity; null throws.
			if (base.Equals(connectionProfile))
			{
				return true;
			}

			return false;
		}

		public void InvalidateObject()
		{
			IsValidObject = false;
		}

		private readonly bool autoVpn;

		internal LanConnectionProfile(string name, ILanInterface @interface)
		{
			Name = name;
			Interface = @interface;
			autoVpn = false;
			IsValidObject = true;
		}
	}

	/// <summary>
	/// class to save priorities and enable/disable state of connections
	/// </summary>
	internal class AbcConnectionPriority
	{
		internal IBasicConnection connection;
		internal int priority;
		internal bool isEnabled;

		private bool connectEnabled;

		internal bool disconnectEnabled;

		/// <summary>
		/// Copies every setting, including the connection reference, so the copy and the original
		/// point to the same connection.
		/// </summary>
		internal AbcConnectionPriority(AbcConnectionPriority inObj)
		{
			connection = inObj.connection;
			priority = inObj.priority;
			isEnabled = inObj.isEnabled;
			connectEnabled = inObj.ConnectEnabled;
			disconnectEnabled = inObj.disconnectEnabled;
		}

		internal AbcConnectionPriority(IBasicConnection connection, int priority, bool connectEnabled,
		                               bool disconnectEnabled)
		{
			this.connection = connection;
			this.priority = priority;
			isEnabled = true;
			this.connectEnabled = connectEnabled;
			this.disconnectEnabled = disconnectEnabled;
		}

		/// <summary>
		/// Built from bearer settings with no connection attached. A disabled bearer forces both
		/// connect and disconnect flags to false, whatever the setting holds.
		/// </summary>
		internal AbcConnectionPriority(AbcBearerSetting bearerSetting)
		{
			connection = null;
			priority = bearerSetting.priority;
			isEnabled = bearerSetting.isEnabled;
			if (isEnabled)
			{
				connectEnabled = bearerSetting.connectEnabled;
				disconnectEnabled = bearerSetting.disconnectEnabled;
			}
			else
			{
				connectEnabled = false;
				disconnectEnabled = false;
			}
		}

		internal bool ConnectEnabled
		{
			get
			{
				return connectEnabled;
			}
			set
			{
				connectEnabled = value;
				if (connection == null)
				{
					return;
				}
				// Only WLAN connections receive the flag as IsConnectAllowed; for other connection
				// types only the local field changes.
				if (connection is IWlanConnection)
				{
					connection.IsConnectAllowed = value;
				}
			}
		}

		public override string ToString()
		{
			var sb = new StringBuilder();
			sb.Append("AbcConnectionPriority =>");
			if (connection != null)
			{
				// Names are padded to a fixed width so lines of several priorities line up in the
				// log.
				sb.Append(string.Format(" connection: {0,-23};", connection.Name));
				sb.Append(string.Format("({0,-11});", connection.Status));
			}
			else
			{
				sb.Append(string.Format(" connection: {0,-13};", "null"));
			}
			sb.Append(string.Format(" priority: {0}", priority));
			sb.Append(string.Format(" isEnabled: {0,-5}", isEnabled));
			sb.Append(string.Format(" connectEnabled: {0,-5}", connectEnabled));
			sb.Append(string.Format(" disconnectEnabled: {0,-5}", disconnectEnabled));
			return sb.ToString();
		}
	}

	/// <summary>
	/// class for a wlan connection profile
	/// </summary>
	internal class WlanConnectionProfile : IWlanConnectionProfile
	{
		private readonly SessionManager parent;
		private readonly string name;

		private readonly IWlanInterface @interface;
		private bool autoVpn;
		private bool isValidObject;
		private bool preferred;
		private readonly bool preferredLocked;

		private L2WlanConnectionProfileMode profileMode;

		public string Name
		{
			get
			{
				return name;
			}
		}

		public IInterface Interface
		{
			get
			{
				return @interface;
			}
		}

		public bool AutoVpn
		{
			get
			{
				return autoVpn;
			}
			// Nothing is written here: the change is requested from the SessionManager, and the
			// field changes only when it calls SetAutoVpn back. An equal value makes no request.
			set
			{
				Validator();

				if (autoVpn == value)
				{
					return;
				}

				parent.SetAutoVpn(this, value);
			}
		}

		public SwitchingBehaviourMode SwitchingBehaviour
		{
			get
			{
				throw new NotSupportedException();
			}
		}

		public bool IsValidObject
		{
			get
			{
				return isValidObject;
			}
		}

		public bool Preferred
		{
			get
			{
				return preferred;
			}
			set
			{
				Validator();

				if (preferred == value)
				{
					return;
				}

				// A locked preference silently ignores any change request.
				if (preferredLocked)
				{
					return;
				}

				parent.SetPreferred(this, value);
			}
		}

		public bool PreferredLocked
		{
			get
			{
				return preferredLocked;
			}
		}

		public L2WlanConnectionProfileMode ProfileMode
		{
			get
			{
				return profileMode;
			}
		}

		public bool Equals(IBasicConnectionProfile connectionProfile)
		{
			if (connectionProfile == null)
			{
				throw new ArgumentNullException();
			}

			if (base.Equals(connectionProfile))
			{
				return true;
			}

			return false;
		}

		public void SetAutoVpnAndPreferred(bool autoVpn, bool preferred)
		{
			Validator();

			// When the preference is locked and would change, the whole call is dropped, including
			// the AutoVpn part. For example, with locked preferred=true, the call (autoVpn
			// changed, preferred=false) changes nothing.
			var changePreferred = !(this.preferred == preferred);

			if (preferredLocked)
			{
				if (changePreferred)
				{
					return;
				}
			}

			if ((this.autoVpn == autoVpn) && (!changePreferred))
			{
				return;
			}

			parent.SetAutoVpnAndPreferred(this, autoVpn, preferred);
		}

		public void InvalidateObject()
		{
			isValidObject = false;
		}

		/// <summary>
		/// Callback used by the SessionManager to apply a change after it has handled it; no
		/// validity check or event happens here.
		/// </summary>
		internal void SetAutoVpn(bool autoVpn)
		{
			this.autoVpn = autoVpn;
		}

		internal void SetPreferred(bool preferred)
		{
			this.preferred = preferred;
		}

		internal void SetProfileMode(L2WlanConnectionProfileMode profileMode)
		{
			this.profileMode = profileMode;
		}

		/// <summary>
		/// Every public setter calls this, so after InvalidateObject they throw
		/// InvalidOperationException; the getters still answer.
		/// </summary>
		private void Validator()
		{
			if (isValidObject)
			{
				return;
			}
			throw new InvalidOperationException();
		}

		internal WlanConnectionProfile(SessionManager parent, string name, IWlanInterface @interface, bool autoVpn,
		                               bool preferred, bool preferredLocked, L2WlanConnectionProfileMode profileMode)
		{
			this.parent = parent;
			this.name = name;
			this.@interface = @interface;
			this.autoVpn = autoVpn;
			isValidObject = true;
			this.preferred = preferred;
			this.preferredLocked = preferredLocked;
			this.profileMode = profileMode;
		}
	}

	/// <summary>
	/// class for a wispr wlan connection profile
	/// </summary>
	internal class WisprWlanConnectionProfile : WlanConnectionProfile
	{
		/// <summary>
		/// The WISPr data given at construction; it is set only by the constructor.
		/// </summary>
		internal WISPrData AuthenticationInfo { get; private set; }

		internal WisprWlanConnectionProfile(SessionManager parent, string name, IWlanInterface @interface, bool autoVpn,
		                                    bool preferred, bool preferredLocked, L2WlanConnectionProfileMode profileMode,
		                                    WISPrData authenticationInfo) : base(parent, name, @interface, autoVpn, preferred,
		                                                                         preferredLocked, profileMode)
		{
			AuthenticationInfo = authenticationInfo;
		}
	}

	/// <summary>
	/// class to handle a wispr result
	/// </summary>
	internal abstract class WisprResult
	{
		protected WisprResult()
		{
		}
	}

	internal class WisprFailure : WisprResult
	{
		public WisprFailureType type;
		/// <summary>
		/// -1 marks "no response code"; ToString leaves the code out in that case, as it does an
		/// empty message body or a null exception.
		/// </summary>
		public int responseCode = -1;
		public string messageBody = "";
		public Exception exception;

		public WisprFailure()
		{
		}

		public override string ToString()
		{
			var sb = new StringBuilder();
// ReSharper disable RedundantStringFormatCall
			sb.Append(string.Format("WisprFailure => "));
// ReSharper restore RedundantStringFormatCall
			sb.Append(string.Format("WisprFailureTyp = {0};", type.ToString()));
			if (responseCode != -1)
			{
				sb.Append(string.Format(" responseCode = {0}", responseCode.ToString()));
			}
			if (!string.IsNullOrEmpty(messageBody))
			{
				// The body and exception text each end with a line break, so a long exception
				// trace starts on its own line.
				sb.AppendLine(string.Format("messageBody = {0};", messageBody));
			}
			if (exception != null)
			{
				sb.AppendLine(exception.ToString());
			}
			return sb.ToString();
		}
	}

	/// <summary>
	/// Class to do Qos speed tests.
	/// </summary>
	internal class QosParam
	{
		private QosParamType m_type;
		private string m_strURL_Ping = "";
		private string m_strURL_Test = "";
		private string m_strPingPattern = "";
		private int m_nLatency = -1;

		public QosParam(QosParamType type, QosDef qosPrm)
		{
			// With null settings, every field keeps its initializer: empty URLs and pattern,
			// latency -1, and the enum's default type rather than the given one.
			if (qosPrm == null)
			{
				return;
			}

			m_type = type;

			// Main and backup servers read the same four values from their own sections of QosDef.
			// Any other type yields empty strings and latency -1.
			if (m_type == QosParamType.MainSrv)
			{
				m_strURL_Ping = qosPrm.MainServer.Server;
				m_strPingPattern = qosPrm.MainServer.ResponsePattern;
				m_nLatency = qosPrm.MainServer.Latency;
				m_strURL_Test = qosPrm.MainServerFile;
			}
			else if (m_type == QosParamType.BackUpSrv)
			{
				m_strURL_Ping = qosPrm.BackupServer.Server;
				m_strPingPattern = qosPrm.BackupServer.ResponsePattern;
				m_nLatency = qosPrm.BackupServer.Latency;
				m_strURL_Test = qosPrm.BackupServerFile;
			}
			else
			{
				m_strURL_Ping = "";
				m_strURL_Test = "";
				m_strPingPattern = "";
				m_nLatency = -1;
			}
		}

		#region public properties

		public string URL_Ping
		{
			get
			{
				return m_strURL_Ping;
			}
		}

		public string URL_Test
		{
			get
			{
				return m_strURL_Test;
			}
		}

		public string PingPattern
		{
			get
			{
				return m_strPingPattern;
			}
		}

		public int Latency
		{
			get
			{
				return m_nLatency;
			}
		}

		public QosParamType SrvType
		{
			get
			{
				return m_type;
			}
		}

		#endregion
	}
}
