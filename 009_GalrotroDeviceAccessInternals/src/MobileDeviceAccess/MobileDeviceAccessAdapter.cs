namespace Galrotro.DeviceAccess.Internals.MobileDeviceAccess
{
	#region Using Directives

	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Diagnostics;
	using System.Windows.Forms;
	using System.Timers;

	using Galrotro.Base.Contracts;
	using Galrotro.Data;
	using Galrotro.DataAccessor;
	using Galrotro.DeviceAccess.Contracts;
	using Galrotro.DeviceAccess.Interfaces;
	using Galrotro.LogEngine;

	using Timer = System.Timers.Timer;
	#endregion

	/// <summary>Class MobileDeviceAccessAdapter.</summary>
	internal class MobileDeviceAccessAdapter : IMobileConnectionServices, IMobileDeviceAccessExtras
	{
		#region Constants

		private const double QueryAvailableTimeout = 180000;

		#endregion

		#region Fields

		private static MobileDeviceAccessAdapter singleton;
		private static readonly object singletonLock = new object();

		private readonly Logger logger;

		private bool queryAvailablePending;

		private readonly IMobileDeviceAccess mobileDeviceAccess;

		private readonly IAbcNotifier abcNotifier;

		private readonly IMobileDeviceReporting mobileDeviceReporting;

		private EventType additionalEvents;

		private readonly List<Exception> eventDataExceptions;

		private readonly Timer queryAvailableTimer;

		private ulong requestIdConnect;

		private ulong requestIdDisconnect;

		private DisconnectReason disconnectReason;

		private readonly DeviceDataSynchronizer deviceDataSynchronizer;

		private State state;
		#endregion

		/// <summary>Gets the object.</summary>
		/// <param name="notifier">The notifier.</param>
		/// <param name="access">The access.</param>
		/// <param name="reporting">The reporting.</param>
		/// <returns>MobileDeviceAccessAdapter.</returns>
		public static MobileDeviceAccessAdapter GetObject(IAbcNotifier notifier, IMobileDeviceAccess access, IMobileDeviceReporting reporting)
		{
			// Only the first call's arguments are used. Later calls return the same instance and
			// ignore what they pass in.
			lock (singletonLock)
			{
				if (singleton == null)
				{
					singleton = new MobileDeviceAccessAdapter(notifier, access, reporting);
				}
				return singleton;
			}
		}

		private MobileDeviceAccessAdapter(IAbcNotifier notifier, IMobileDeviceAccess access, IMobileDeviceReporting reporting)
		{
			#region Arguments Check

			if (notifier == null)
			{
				throw new ArgumentNullException("notifier");
			}
			if (access == null)
			{
				throw new ArgumentNullException("access");
			}
			if (reporting == null)
			{
				throw new ArgumentNullException("reporting");
			}

			#endregion

			abcNotifier = notifier;
			mobileDeviceAccess = access;
			mobileDeviceReporting = reporting;

			// Constructed once, because of the singleton. Every handler subscribed below lives as
			// long as the process.
			logger = LoggerProvider.GetKnownLogger(KnownLoggerType.MisaliaLogger, "MoDeAcAd");
			deviceDataSynchronizer = new DeviceDataSynchronizer(mobileDeviceAccess);
			deviceDataSynchronizer.AddEventType += deviceDataSynchronizer_AddEventType;

			eventDataExceptions = new List<Exception>();
			MisaliaSettings.Profile.Wans.PropertyChanged += Wans_PropertyChanged;
			queryAvailablePending = false;
			queryAvailableTimer = new Timer(QueryAvailableTimeout);
			queryAvailableTimer.Elapsed += queryAvailableTimer_Elapsed;

			mobileDeviceReporting.DisconnectReported += DoReportDisconnect;
			mobileDeviceReporting.ConnectReported += DoReportConnect;
			mobileDeviceReporting.ConnectingReported += DoReportConnecting;
			mobileDeviceReporting.RoamingChangeReported += DoReportRoamingChange;
			mobileDeviceReporting.BearerChangeReported += DoReportBearerChange;
			mobileDeviceReporting.ThroughputReported += DoReportThroughput;
			mobileDeviceReporting.SignalStrengthChangeReported += DoReportSignalStrengthChange;
			mobileDeviceReporting.InternalErrorReported += DoReportInternalError;
			mobileDeviceReporting.SimErrorReported += DoReportSimError;

			disconnectReason = DisconnectReason.None;

		}

		private void deviceDataSynchronizer_AddEventType(object sender, GenericEventArgs<EventType> e)
		{
			// Events from the synchronizer are merged into the same pending set that ReadEventData
			// delivers.
			additionalEvents |= e.Value;
		}

		/// <summary>Handles the PropertyChanged event of the Wans control.</summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="PropertyChangedEventArgs" /> instance containing the event data.</param>
		private void Wans_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// Only the UpdateIndices change triggers a device and SIM refresh. Other property
			// names are ignored.
			if (e.PropertyName.Equals("UpdateIndices"))
			{
				SetCurrentDeviceAndSim();
			}
		}

		/// <summary>Handles the Elapsed event of the queryAvailableTimer control.</summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="ElapsedEventArgs" /> instance containing the event data.</param>
		private void queryAvailableTimer_Elapsed(object sender, ElapsedEventArgs e)
		{
			logger.Log(TraceLevel.Verbose, "QueryAvailable timout at: {0}", e.SignalTime.ToLongTimeString());
			queryAvailablePending = false;
			queryAvailableTimer.Stop();
			// The timeout error is surfaced with the next ReadEventData poll. A
			// System.Timers.Timer fires on a thread-pool thread, so this can run alongside a poll.
			eventDataExceptions.Add(new QualaliaException(MessageID.TimeoutError));
		}

		/// <summary>DoReportConnect.</summary>
		/// <param name="sender">The sender.</param>
		/// <param name="args">The <see cref="ConnectionEstablishedEventArgs"/> instance containing the event data.</param>
		private void DoReportConnect(object sender, ConnectionEstablishedEventArgs args)
		{
			// Keeps the low byte (0xFF) and replaces the high byte with ConnectedHome. The reason
			// is split into two halves: the low byte records signal or error causes, and the high
			// byte records connect progress. Example: NoSignal in the low byte stays set after
			// connecting, while an earlier UserConnecting in the high byte is overwritten.
			disconnectReason &= (DisconnectReason)0xFF;
			disconnectReason |= DisconnectReason.ConnectedHome;

			NotifyAboutConnectionEstablished(args);
		}

		/// <summary>Notifies the about connection established.</summary>
		/// <param name="args">The <see cref="ConnectionEstablishedEventArgs"/> instance containing the event data.</param>
		private void NotifyAboutConnectionEstablished(ConnectionEstablishedEventArgs args)
		{
			logger.Log(TraceLevel.Info, "NotifyAboutConnectionEstablished");

			// Listeners are invoked asynchronously, so they may run after this method returns. The
			// same applies to the other Notify methods.
			DelegateHandler.AsyncInvoke(ConnectionEstablished, args);
		}

		/// <summary>DoReportConnecting.</summary>
		/// <param name="sender">The sender.</param>
		/// <param name="args">The <see cref="EventArgs"/> instance containing the event data.</param>
		private void DoReportConnecting(object sender, EventArgs args)
		{
			// Same split as on connect: the low-byte cause survives, and the high byte becomes
			// UserConnecting. This handler only records state and raises no event.
			disconnectReason &= (DisconnectReason)0xFF;
			disconnectReason |= DisconnectReason.UserConnecting;
		}

		/// <summary>DoReportDisconnect.</summary>
		/// <param name="sender">The sender.</param>
		/// <param name="args">The <see cref="ConnectionBrokenEventArgs"/> instance containing the event data.</param>
		private void DoReportDisconnect(object sender, ConnectionBrokenEventArgs args)
		{
			DisconnectReason receivedDisconnectReason = args.DisconnectReason;
			// The device's own reason always wins. Only when it reports None is a reason filled in
			// here.
			if (receivedDisconnectReason == DisconnectReason.None)
			{
				// A drop whose request id matches the last Disconnect call counts as
				// user-initiated. Any other drop gets the accumulated reason, which combines the
				// high byte and the low byte.
				if (args.RequestId == requestIdDisconnect)
				{
					receivedDisconnectReason = DisconnectReason.UserDisconnected;
				}
				else
				{
					receivedDisconnectReason = disconnectReason;
				}
			}

			// Listeners receive a fresh args object rather than the original. The tick count,
			// message and request id are carried over unchanged.
			ConnectionBrokenEventArgs filteredArgs = new ConnectionBrokenEventArgs(args.TickCount, receivedDisconnectReason, args.ErrorMessage, args.RequestId);

			NotifyAboutConnectionBroken(filteredArgs);
		}

		/// <summary>DoReportRoamingChange.</summary>
		/// <param name="sender">The sender.</param>
		/// <param name="args">The <see cref="RoamingChangedEventArgs"/> instance containing the event data.</param>
		private void DoReportRoamingChange(object sender, RoamingChangedEventArgs args)
		{
			NotifyAboutRoamingChanged(args);
		}

		/// <summary>DoReportBearerChange.</summary>
		/// <param name="sender">The sender.</param>
		/// <param name="args">The <see cref="BearerChangedEventArgs"/> instance containing the event data.</param>
		private void DoReportBearerChange(object sender, BearerChangedEventArgs args)
		{
			NotifyAboutBearerChanged(args);
		}

		/// <summary>DoReportThroughput.</summary>
		/// <param name="sender">The sender.</param>
		/// <param name="args">The <see cref="ThroughputChangedEventArgs"/> instance containing the event data.</param>
		private void DoReportThroughput(object sender, ThroughputChangedEventArgs args)
		{
			NotifyAboutThroughputChanged(args);
		}

		/// <summary>DoReportSignalStrengthChange.</summary>
		/// <param name="sender">The sender.</param>
		/// <param name="args">The <see cref="ReportSignalStrengthChangeEventArgs"/> instance containing the event data.</param>
		private void DoReportSignalStrengthChange(object sender, ReportSignalStrengthChangeEventArgs args)
		{
			if (args.SignalStrength == 0)
			{
				// Clears the low byte and keeps the high byte (0xFF00), so a zero signal replaces
				// any earlier low-byte cause with NoSignal. Any nonzero strength takes the else
				// branch and just clears that cause again.
				disconnectReason &= (DisconnectReason)0xFF00;
				disconnectReason |= DisconnectReason.NoSignal;
			}
			else
			{
				disconnectReason &= (DisconnectReason)0xFF00;
			}
		}

		/// <summary>DoReportInternalError.</summary>
		/// <param name="sender">The sender.</param>
		/// <param name="args">The <see cref="EventArgs"/> instance containing the event data.</param>
		private void DoReportInternalError(object sender, EventArgs args)
		{
			// Overwrites the low-byte cause with ConnectionError and leaves connect progress in
			// the high byte untouched.
			disconnectReason &= (DisconnectReason)0xFF00;
			disconnectReason |= DisconnectReason.ConnectionError;
		}

		/// <summary>DoReportSimError.</summary>
		/// <param name="sender">The sender.</param>
		/// <param name="args">The <see cref="EventArgs"/> instance containing the event data.</param>
		private void DoReportSimError(object sender, EventArgs args)
		{
			// Overwrites the low-byte cause with SimError. The last low-byte report before a drop
			// is the one DoReportDisconnect falls back on.
			disconnectReason &= (DisconnectReason)0xFF00;
			disconnectReason |= DisconnectReason.SimError;
		}

		private void SetCurrentDeviceAndSim()
		{
			deviceDataSynchronizer.SetCurrentDeviceAndSim();
		}		

		/// <summary>DisconnectOnExit.</summary>
		/// <param name="operation">The operation.</param>
		/// <param name="mobileDevice">The mobile device.</param>
		private void DisconnectOnExit(OpCode operation, IMobileDevice mobileDevice)
		{
			if (mobileDevice == null)
			{
				logger.Log(TraceLevel.Error, "DisconnectOnExit => mobileDevice = null");
				return;
			}

			// first, report disconnecting.
			disconnectReason &= (DisconnectReason)0xFF00;
			disconnectReason |= Opcode2Reason(operation);

			ConnectionBrokenEventArgs args = new ConnectionBrokenEventArgs(disconnectReason, string.Empty, 0);
			NotifyAboutConnectionBreaking(args);

			// request disconnect
			logger.Log(TraceLevel.Info, "DisconnectOnExit => call");
			// The returned id is what DoReportDisconnect compares against to recognise this drop
			// as user-initiated.
			requestIdDisconnect = mobileDevice.Disconnect();
		}

		/// <summary>Opcodes to reason.</summary>
		/// <param name="operation">The operation.</param>
		/// <returns>DisconnectReason</returns>
		private DisconnectReason Opcode2Reason(OpCode operation)
		{
			// Any operation not listed below, such as Shutdown or LoseConnection, maps to
			// UserDisconnected.
			DisconnectReason returnValue = DisconnectReason.UserDisconnected;

			switch (operation)
			{
				case OpCode.Exit:
					returnValue = DisconnectReason.ApplicationExit;
					break;
				case OpCode.Disconnect:
					returnValue = DisconnectReason.UserDisconnected;
					break;
				case OpCode.TouchedAllowSwitchRoaming:
					returnValue = DisconnectReason.TouchedAllowSwitchRoaming;
					break;
				case OpCode.AutoAllowSwitchRoaming:
					returnValue = DisconnectReason.AutoAllowSwitchRoaming;
					break;
				case OpCode.RejectedRoamingModal:
					returnValue = DisconnectReason.RejectedRoamingModal;
					break;
				case OpCode.ExceedDuration:
					returnValue = DisconnectReason.ExceedDuration;
					break;
			}

			return returnValue;
		}

		/// <summary>Signals the specified operation.</summary>
		/// <param name="operation">The operation.</param>
		/// <param name="tickCount">The tick count.</param>
		public void Signal(OpCode operation, long tickCount)
		{
			// Both values are read once, before the switch. Start reads them again after the
			// services start, because the device may only exist from then on.
			IMobileDevice currentalvoZoDevice = deviceDataSynchronizer.GetCurrentalvoZoDevice();
			WanDevice currentWanDevice = MisaliaSettings.Profile.Wans.Current;

			logger.Log(TraceLevel.Info, "Signal => " + operation);
			switch (operation)
			{
				case OpCode.Idle:
					state = State.IdleWait;
					break;
				case OpCode.Init:
					state = State.Initialization;
					break;
				case OpCode.On:
				case OpCode.Off:
					if (currentalvoZoDevice != null)
					{
						bool enable = (operation == OpCode.On);
						currentalvoZoDevice.SetSwEnabled(enable, true);
					}
					break;
				case OpCode.Start:
					mobileDeviceAccess.Start();
					// Access, reporting and notifier are started in that order, before the device
					// is looked up.
					mobileDeviceReporting.Start();
					abcNotifier.Start();

					// enable the SW now if so desired.
					currentalvoZoDevice = deviceDataSynchronizer.GetCurrentalvoZoDevice();
					if (currentalvoZoDevice != null)
					{
						currentWanDevice = MisaliaSettings.Profile.Wans.Current;
						// Only checked when a device exists. A null Current WAN device here would
						// throw.
						if (currentWanDevice.EnableOnStart)
						{
							currentalvoZoDevice.SetSwEnabled(true, true);
						}
					}
					break;
				case OpCode.Resume:
				case OpCode.Suspend:
				case OpCode.Restart:
				case OpCode.Reload:
					mobileDeviceAccess.SetUp();
					abcNotifier.UpdateState();
					break;
				case OpCode.SelectWan:
					if (currentalvoZoDevice == null)
					{
						logger.Log(TraceLevel.Error, "Signal => mobileDevice = null");
					}
					else
					{
						// A null Current WAN device with a non-null device would throw here,
						// because this branch does not check it.
						currentalvoZoDevice.SelectedRadioAccessTechnology = currentWanDevice.PreferredConnection;
					}
					break;
				case OpCode.Search:
					// Only one network query runs at a time. A second Search while one is pending
					// is ignored until SearchDone, a QueryDone event, or the timeout clears the
					// flag.
					if (queryAvailablePending == false && currentalvoZoDevice != null)
					{
						queryAvailablePending = true;
						// The timer guards against a query that never completes. After 180000 ms
						// (3 minutes) it clears the pending flag and queues a timeout error.
						queryAvailableTimer.Start();
						currentalvoZoDevice.QueryAvailableNetworks();
					}
					break;
				case OpCode.SearchDone:
					queryAvailableTimer.Stop();
					queryAvailablePending = false;
					break;
				case OpCode.Connect:
				case OpCode.AutoConnect:
					{
						// Connect and AutoConnect pass false, so a profile that asks for
						// credentials raises RequestAuthentication instead of connecting.
						// Authenticate passes true to skip that check.
						bool validAuthentication = false;
						CheckAndConnect(currentalvoZoDevice, validAuthentication);
						break;
					}
				case OpCode.Exit:
				case OpCode.Shutdown:
					// Disconnect is requested even when no WAN device is current. Software disable
					// happens only afterwards, and only if the profile's DisableOnExit is set.
					DisconnectOnExit(operation, currentalvoZoDevice);
					if (currentalvoZoDevice != null && currentWanDevice != null && currentWanDevice.DisableOnExit)
					{
						currentalvoZoDevice.SetSwEnabled(false, false);
					}
					break;
				case OpCode.Disconnect:
				case OpCode.ExceedDuration:
				case OpCode.TouchedAllowSwitchRoaming:
				case OpCode.RejectedRoamingModal:
				case OpCode.AutoAllowSwitchRoaming:
				case OpCode.LoseConnection:
					if (currentalvoZoDevice == null)
					{
						logger.Log(TraceLevel.Error, "Signal => mobileDevice = null");
					}
					else
					{
						// Opcode2Reason has no case for LoseConnection, so it disconnects with
						// UserDisconnected.
						DisconnectOnExit(operation, currentalvoZoDevice);
					}
					break;
				case OpCode.Authenticate:
					{
						bool validAuthentication = true;
						CheckAndConnect(currentalvoZoDevice, validAuthentication);
						break;
					}
			}
		}

		/// <summary>Checks the and connect.</summary>
		/// <param name="mobileDevice">The mobile device.</param>
		/// <param name="validAuthentication">if set to <c>true</c> [valid authentication].</param>
		private void CheckAndConnect(IMobileDevice mobileDevice, bool validAuthentication)
		{
			// A missing device still reports the failure to the notifier so the UI can react. No
			// connect is attempted.
			if (mobileDevice == null)
			{
				abcNotifier.ErrorOnConnect();
				logger.Log(TraceLevel.Error, "Signal => mobileDevice = null");
				return;
			}

			logger.Log(TraceLevel.Info, "Signal => mobileDevice = " + mobileDevice);

			// set request authentication flags
			ConnectionPreference pref = ProfilesData.GetConnectionPreference();
			if (validAuthentication == false && pref.RequestAuthentDetails)
			{
				// The request is surfaced through the next ReadEventData poll. No connect happens
				// until Authenticate is signalled.
				additionalEvents |= EventType.RequestAuthentication;
				return;
			}

			// request connect
			requestIdConnect = mobileDevice.Connect(pref.ApnName, pref.HomeOpId, pref.User, pref.Pass, pref.Name, pref.Security);
		}

		/// <summary>Selects a Mobile operator.</summary>
		/// <param name="operatorID">The operator ID.</param>
		/// <param name="connectionType">Type of the connection (scan, select...).</param>
		public void SelectWan(int operatorID, ConnectionType connectionType)
		{
			IMobileDevice device = deviceDataSynchronizer.GetCurrentalvoZoDevice();
			WanDevice currentWanDevice = MisaliaSettings.Profile.Wans.Current;
			if (device == null || currentWanDevice == null)
			{
				return;
			}

			// The operator id is passed on as its decimal string. UserSelectedOperator is queued
			// only when the device accepts the selection.
			bool result = device.SelectOperator(operatorID.ToString(), currentWanDevice.PreferredConnection);
			if (result)
			{
				additionalEvents |= EventType.UserSelectedOperator;
			}
		}

		/// <summary>Sets the pin.</summary>
		/// <param name="value">The PIN or PUK value.</param>
		/// <param name="option">The option.</param>
		/// <param name="newPin">The new pin.</param>
		public void SetPIN(string value, PinPuk option, string newPin)
		{
			// A PIN is sent alone. A PUK is sent together with the new PIN that replaces the
			// blocked one. Other options are only logged.
			if (option == PinPuk.Pin)
			{
				logger.Log(TraceLevel.Info, "*PIN/PUK* option: PIN called");
				mobileDeviceAccess.SetPin(value);
			}
			else if (option == PinPuk.Puk)
			{
				logger.Log(TraceLevel.Info, "*PIN/PUK* option: PUK called");
				mobileDeviceAccess.SetPuk(value, newPin);
			}
			else
			{
				logger.Log(TraceLevel.Warning, "*PIN/PUK* option: {0} not supported", option);
			}
		}

		/// <summary>Changes the pin.</summary>
		/// <param name="oldValue">The old value.</param>
		/// <param name="newValue">The new value.</param>
		/// <param name="option">The option.</param>
		/// <returns></returns>
		public bool ChangePIN(string oldValue, string newValue, PinPuk option)
		{
			IMobileDevice mobileDevice = deviceDataSynchronizer.GetCurrentalvoZoDevice();
			if (mobileDevice == null)
			{
				logger.Log(TraceLevel.Error, "ChangePIN() => no current device!");
				return false;
			}

			bool result = false;
			// Only PIN changes are supported. Any other option returns false without calling the
			// device.
			if (option == PinPuk.Pin)
			{
				result = mobileDevice.ChangePin(oldValue, newValue);
			}

			return result;
		}

		/// <summary>Requests the pin.</summary>
		/// <param name="pinValue">The pin value.</param>
		/// <param name="enterPIN">if set to <c>true</c> [enter PIN].</param>
		/// <returns></returns>
		public bool RequestPIN(string pinValue, bool enterPIN)
		{
			IMobileDevice mobileDevice = deviceDataSynchronizer.GetCurrentalvoZoDevice();
			if (mobileDevice == null)
			{
				logger.Log(TraceLevel.Error, "RequestPIN() => no current device!");
				return false;
			}

			bool result = false;
			result = mobileDevice.RequestPin(pinValue, enterPIN);

			return result;
		}

		/// <summary>Reads the mobile connection data.</summary>
		/// <returns>ConnectionData</returns>
		public ConnectionData ReadMobileConnectionData()
		{
			ConnectionData connectionData = mobileDeviceAccess.ReadMobileConnectionData();

			// A changed device or SIM refreshes the current selection before the network string is
			// built from this data.
			bool hasChanged = deviceDataSynchronizer.Check2Update(connectionData);
			if (hasChanged)
			{
				SetCurrentDeviceAndSim();
			}

			// Create network string
			connectionData.NetworkString = OpcoSettings.Profile.DisplayNames.SetNetworkString(connectionData);

			// During Initialization the reported state is forced to Initialization, whatever the
			// device says.
			if (state == State.Initialization)
			{
				connectionData.ConnectionState = this.state;
			}

			return connectionData;
		}

		/// <summary>Reads the event data.</summary>
		/// <returns>EventData</returns>
		public EventData ReadEventData()
		{
			EventData eventData = mobileDeviceAccess.ReadEventData();

			// SIM errors, network changes and bearer changes can all change which device or SIM is
			// current, so the selection is refreshed.
			if ((eventData.EventState & EventType.ReportSimError) != 0
				|| (eventData.EventState & EventType.HasNetworkChanged) != 0
				|| (eventData.EventState & EventType.ActiveRadioAccessTechnologyChanged) != 0)
			{
				SetCurrentDeviceAndSim();
			}

			if ((eventData.EventState & EventType.AvailableOperatorQueryDone) != 0)
			{
				// A QueryDone that no Search of ours started, or one that arrives after the
				// timeout, is hidden from the caller. The pending state is cleared either way.
				if (queryAvailablePending == false)
				{
					eventData.EventState &= ~EventType.AvailableOperatorQueryDone;
				}
				queryAvailablePending = false;
				queryAvailableTimer.Stop();
			}

			// additional events
			if (additionalEvents != EventType.None)
			{
				logger.Log(TraceLevel.Verbose, "additionalEvents {0}", additionalEvents.ToString());
				// Events queued between polls are delivered once and then reset, so each poll
				// reports them only one time.
				eventData.EventState |= additionalEvents;
				additionalEvents = EventType.None;
			}

			// Queued exceptions come first, followed by the device's own errors. The list is
			// copied into a read-only collection and then cleared for the next poll. When nothing
			// is queued, the device errors pass through untouched and the Errors flag is not
			// added.
			if (eventDataExceptions.Count > 0)
			{
				if (eventData.Errors != null)
				{
					eventDataExceptions.AddRange(eventData.Errors);
					logger.Log(TraceLevel.Verbose, "eventDataExceptions {0}", eventDataExceptions.Count);
				}
				eventData.Errors = EventData.CreateReadOnlyCollection(eventDataExceptions);
				eventData.EventState |= EventType.Errors;
				logger.Log(TraceLevel.Verbose, "eventData {0}", eventData.ToString());
				eventDataExceptions.Clear();
			}

			return eventData;
		}

		/// <summary>Shows the message.</summary>
		/// <param name="genericEx">The generic ex.</param>
		public void ShowMessage(Exception genericEx)
		{
			using (Tracer tracer = new Tracer(genericEx))
			{
				try
				{
					// Errors are not shown here. They are queued and delivered with the Errors
					// flag on the next ReadEventData.
					eventDataExceptions.Add(genericEx);
				}
				catch (Exception sEx)
				{
					tracer.WriteErrorLine(sEx.ToString());
				}
			}
		}

		/// <summary>Notifies the about bearer changed.</summary>
		/// <param name="args">The <see cref="BearerChangedEventArgs"/> instance containing the event data.</param>
		private void NotifyAboutBearerChanged(BearerChangedEventArgs args)
		{
			logger.Log(TraceLevel.Info, "NotifyAboutBearerChanged");

			DelegateHandler.AsyncInvoke(BearerChanged, args);
		}

		/// <summary>Notifies the AboutRoamingChanged.</summary>
		/// <param name="args">The <see cref="RoamingChangedEventArgs"/> instance containing the event data.</param>
		private void NotifyAboutRoamingChanged(RoamingChangedEventArgs args)
		{
			logger.Log(TraceLevel.Info, "NotifyAboutRoamingChanged");

			DelegateHandler.AsyncInvoke(RoamingChanged, args);
		}

		/// <summary>NotifyAboutConnectionBreaking.</summary>
		/// <param name="args">The <see cref="ConnectionBrokenEventArgs"/> instance containing the event data.</param>
		private void NotifyAboutConnectionBreaking(ConnectionBrokenEventArgs args)
		{
			logger.Log(TraceLevel.Info, "NotifyAboutConnectionBreaking");

			DelegateHandler.AsyncInvoke(ConnectionBreaking, args);
		}

		/// <summary>NotifyAboutConnectionBroken.</summary>
		/// <param name="args">The <see cref="ConnectionBrokenEventArgs"/> instance containing the event data.</param>
		private void NotifyAboutConnectionBroken(ConnectionBrokenEventArgs args)
		{
			logger.Log(TraceLevel.Info, "NotifyAboutConnectionBroken");

			DelegateHandler.AsyncInvoke(ConnectionBroken, args);
		}

		/// <summary>NotifyAboutThroughputChanged.</summary>
		/// <param name="args">The <see cref="ThroughputChangedEventArgs"/> instance containing the event data.</param>
		private void NotifyAboutThroughputChanged(ThroughputChangedEventArgs args)
		{
			logger.Log(TraceLevel.Info, "NotifyAboutThroughputChanged");

			DelegateHandler.AsyncInvoke(ThroughputChanged, args);
		}

		/// <summary>Gets a value indicating whether [needs throughput correction for VPN].</summary>
		/// <value><c>true</c> if [needs throughput correction for VPN]; otherwise, <c>false</c>.</value>
		public bool NeedsThroughputCorrectionForVpn
		{
			get
			{
				return false;
			}
		}

		/// <summary>Events for <see cref="BearerChanged" />.</summary>
		public event Action<BearerChangedEventArgs> BearerChanged;

		/// <summary>Events for <see cref="ConnectionBreaking" />.</summary>
		public event Action<ConnectionBrokenEventArgs> ConnectionBreaking;

		/// <summary>Events for <see cref="ConnectionBreakingFailed" />.</summary>
		public event Action<EventArgs> ConnectionBreakingFailed;

		/// <summary>Events for <see cref="ConnectionBroken" />.</summary>
		public event Action<ConnectionBrokenEventArgs> ConnectionBroken;

		/// <summary>Events for <see cref="ConnectionEstablished" />.</summary>
		public event Action<ConnectionEstablishedEventArgs> ConnectionEstablished;

		/// <summary>Events for <see cref="DeviceOrSimGone" />.</summary>
		public event Action<EventArgs> DeviceOrSimGone
		{
			// Subscriptions are forwarded to the device access, so that object raises these events
			// directly.
			add { mobileDeviceAccess.DeviceOrSimGone += value; }
			remove { mobileDeviceAccess.DeviceOrSimGone -= value; }
		}

		/// <summary>Events for <see cref="FirstNetworkAvailable" />.</summary>
		public event Action<EventArgs> FirstNetworkAvailable
		{
			add { mobileDeviceAccess.FirstNetworkAvailable += value; }
			remove { mobileDeviceAccess.FirstNetworkAvailable -= value; }
		}

		/// <summary>Events for <see cref="LocationChanged" />.</summary>
		public event Action<LocationChangedEventArgs> LocationChanged;

		/// <summary>Events for <see cref="PppConnectionEstablished" />.</summary>
		public event Action<ConnectionEstablishedEventArgs> PppConnectionEstablished;

		/// <summary>Events for <see cref="RoamingChanged" />.</summary>
		public event Action<RoamingChangedEventArgs> RoamingChanged;

		/// <summary>Events for <see cref="ThroughputChanged" />.</summary>
		public event Action<ThroughputChangedEventArgs> ThroughputChanged;

		/// <summary>SetExitReason.</summary>
		/// <param name="reason">The reason.</param>
		public void SetExitReason(CloseReason reason)
		{
			logger.Log(TraceLevel.Info, "SetExitReason: {0}", reason);
		}

		/// <summary>SetResume.</summary>
		/// <param name="isResume">if set to <c>true</c> is resume.</param>
		public void SetResume(bool isResume)
		{
			logger.Log(TraceLevel.Info, "SetResume: {0}", isResume);
		}

	}
}
