/*
 * Adapts a mobile device access layer and a core object to the application's mobile core
 * interfaces. Public calls such as Signal, Connect, Disconnect, SetSoftwareEnabled and
 * TogglePinRequest are either run directly or queued to the thread pool. Device-access callbacks
 * come back through handlers that turn them into connection events raised through the delegate
 * handler. A single disconnectReason flags value is shared by those paths: each step clears one
 * byte of it with a mask and ORs in a new bit, so a later broken event can report the last
 * recorded reason. Connect and disconnect errors wait in eventDataExceptions until the next
 * ReadEventData poll, which also holds back the device-list-changed flag until an asynchronous
 * device and SIM resync has finished.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Threading;
using System.Diagnostics;

using Galrotro.Base.Contracts;
using Galrotro.Core.Interfaces;
using Galrotro.Core.Contracts;
using Galrotro.Data;
using Galrotro.DataAccessor;
using Galrotro.DeviceAccess.Contracts;
using Galrotro.LogEngine;

using ThreadPool = System.Threading.ThreadPool;

namespace Galrotro.Core.Internals.MobileCore
{
	using Action = Galrotro.Base.Contracts.Action;

	internal class MobileCoreAdapter : IMobileCore, IL2MobileCore
	{
		#region Fields

		/// <summary>
		/// Bit mask over device access change flags; OnInfoChanged ignores any change that shares
		/// no bit with it.
		/// </summary>
		private const L1MobileDeviceAccessChange SignalStrengthRelevantChange = (L1MobileDeviceAccessChange)(0x00004C00);

		/// <summary>
		/// Keeps only the low byte of disconnectReason; AND-ing with it clears the other part
		/// before a new bit is ORed in.
		/// </summary>
		private const DisconnectReason AndMaskForReason = (DisconnectReason)(0x000000FF);
		/// <summary>
		/// Keeps only the second byte of disconnectReason, the part OnConnectionBroken keeps when
		/// it adds OPCODE; e.g. 0x1234 &amp; 0xFF00 = 0x1200.
		/// </summary>
		private const DisconnectReason AndMaskForPhase = (DisconnectReason)(0x0000FF00);
		/// <summary>
		/// The low four bits; IsOpcodeReason treats a value as already carrying an opcode reason
		/// when any of them is set.
		/// </summary>
		private const DisconnectReason OpcodeReason = (DisconnectReason)(0x0000000F);

		private readonly Logger			logger;

		/// <summary>
		/// Held by ConnectInThreadPool so that queued connect requests run CheckAndConnect one at a
		/// time.
		/// </summary>
		private readonly object connectLocker;

		private readonly IL0DelegateHandler					delegateHandler;

		private readonly IL1MobileDeviceAccess				mobileDeviceAccess;

		private readonly OpcoIdCorrector opcoIdCorrector;

        private readonly MobileCoreOnJalnetia mobileCore;

		private readonly DeviceDataSynchronizer deviceDataSynchronizer;

		/// <summary>
		/// Errors from failed connects and disconnects wait here until ReadEventData merges them
		/// into the next event data and clears the list; StartSdk also clears it.
		/// </summary>
		private readonly List<Exception> eventDataExceptions;

		/// <summary>
		/// Request id of the last connect: long.MaxValue when the SDK refused the call, 0 when it
		/// threw.
		/// </summary>
		private long requestIdConnect;
		/// <summary>
		/// Id of the last disconnect, or long.MaxValue when there was no connection or the SDK
		/// refused; OnConnectionBroken compares incoming request ids with it.
		/// </summary>
		private long requestIdDisconnect;

		/// <summary>
		/// Starts as NONE; the connecting, connected, disconnecting and signal-strength handlers
		/// each rewrite one byte of it, and OnConnectionBroken reads it when the SDK gives no
		/// reason.
		/// </summary>
		private DisconnectReason disconnectReason;

		/// <summary>
		/// While this is PinRequired, ReadMobileConnectionData overrides the reported connection
		/// state; ChangeOpcoAborted sets it and ChangeOpcoCompleted or ReadMobileConnectionData
		/// reset it to OpcoReset.
		/// </summary>
		private State invalidSimStateHolder;

		/// <summary>
		/// Together with pendingDeviceInfo this tracks the asynchronous SetCurrentDeviceAndSim
		/// started by ReadEventData; it is null when no call is outstanding.
		/// </summary>
		private IAsyncResult setCurrentAsyncResult;
  		/// <summary>
  		/// NoType when no resync is pending; otherwise the flag to add to the event state once the
  		/// async call completes.
  		/// </summary>
  		private EventType pendingDeviceInfo;

		private readonly AssembleNetworkString assembleNetworkString;

		#endregion Fields

		/// <summary>
		/// Read from the profile on every access, so a changed setting applies to the next connect
		/// failure.
		/// </summary>
		private bool UseSpecialConnectErrorHandling 
		{
			get 
			{
				return MisaliaSettings.Profile.ConnectionData.UseSpecialConnectErrorHandling;
			}
		}
	
        /// <summary>
        /// Throws ArgumentNullException for the first null among the five checked arguments.
        /// mobileCore is built before deviceDataSynchronizer because the synchronizer is given it.
        /// </summary>
        internal MobileCoreAdapter(IL0DelegateHandler delegateHandler, IL0NetworkAdapterConfigHandlerInProcess adapterHandler, IL0ProcessToServiceCommunicator communicator, IL1MobileDeviceAccess mobileDeviceAccess, IMobileDeviceAccessProviders mobileDeviceAccessProviders, AssembleNetworkString assembleNetworkString)
		{
		    if (delegateHandler == null)
				throw new ArgumentNullException("delegateHandler");
			if (adapterHandler == null)
				throw new ArgumentNullException("adapterHandler");
			if (communicator == null)
				throw new ArgumentNullException("communicator");
			if (mobileDeviceAccess == null)
				throw new ArgumentNullException("mobileDeviceAccess");
			if (mobileDeviceAccessProviders == null)
				throw new ArgumentNullException("mobileDeviceAccessProviders");

		    this.delegateHandler = delegateHandler;
			this.mobileDeviceAccess = mobileDeviceAccess;
			opcoIdCorrector = OpcoIdCorrector.GetObject();
            mobileCore = new MobileCoreOnJalnetia(this, this.delegateHandler, adapterHandler, communicator, this.mobileDeviceAccess, mobileDeviceAccessProviders);
			logger = LoggerProvider.GetKnownLogger(KnownLoggerType.Logic, "MoCoAd");
            
			connectLocker = new object();

			deviceDataSynchronizer = new DeviceDataSynchronizer(mobileCore, this.mobileDeviceAccess, opcoIdCorrector);

			eventDataExceptions = new List<Exception>();

			// An UpdateIndices change on the WAN list triggers a device and SIM resync; the device
			// access subscriptions below feed disconnectReason, the error list and PUK results.
			MisaliaSettings.Profile.Wans.PropertyChanged += Wans_PropertyChanged;
			this.disconnectReason = DisconnectReason.NONE;

			this.mobileDeviceAccess.MobileFunctionFailed += OnMobileFunctionFailed;
			this.mobileDeviceAccess.DisconnectingFinished += OnDisconnectingFinished;
			this.mobileDeviceAccess.InfoChanged += OnInfoChanged;
            this.mobileDeviceAccess.EnteringPukFinished += OnEnteringPukFinished;
			this.assembleNetworkString = assembleNetworkString;
		}

		public bool StartSdk()
		{
			// Drops errors left from an earlier session so they are not reported after a restart.
			this.eventDataExceptions.Clear();
			bool result = this.mobileCore.StartSdk();
			return result;
		}

		public bool StopSdk()
		{
			WanDevice wanDevice = MisaliaSettings.Profile.Wans.Current;
			// With no current WAN device this is false, so stopping does not ask the device to be
			// disabled.
			bool disableOnExit = wanDevice != null && wanDevice.DisableOnExit;
			return this.mobileCore.StopSdk(disableOnExit);
		}

        /// <summary>
        /// Called by the application to indicate a changed mobile connection preference.
        /// </summary>
        internal void OnRatPreferenceChanged(PreferredWanConnection ratPreference)
        {
            // Assigns only when the value differs; a null current WAN device throws here and the
            // exception is only logged.
            try
            {
                var wanDevice = MisaliaSettings.Profile.Wans.Current;
                if (wanDevice.PreferredConnection != ratPreference)
                {
                    wanDevice.PreferredConnection = ratPreference;
                }
            }
            catch (Exception ex)
            {
                logger.Log(TraceLevel.Error, ex);
            }
        }

		private void Wans_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// Only UpdateIndices starts a resync; any other property change is ignored.
			if (e.PropertyName == "UpdateIndices")
			{
				this.deviceDataSynchronizer.SetCurrentDeviceAndSim();
			}
		}

		/// <summary>
		/// Clears the phase byte, ORs in the given reason and raises ConnectionBreaking
		/// synchronously with the tick count, no message and request id 0. Disconnect calls it
		/// before the SDK call, so listeners hear of the break first.
		/// </summary>
		private void TriggerDisconnecting(DisconnectReason reason)
		{
			this.disconnectReason &= ~AndMaskForPhase;
			this.disconnectReason |= reason;
			long tickCount = TickProvider.GetTickCount();
			ConnectionBrokenEventArgs args = new ConnectionBrokenEventArgs(tickCount, this.disconnectReason, string.Empty, 0);
			this.SyncInvokeConnectionBreaking(args);
		}

		internal void OnConnectionEstablished(ConnectionEstablishedEventArgs args)
		{
			try
			{
				long requestId = args.RequestId;
                // Keeps the low byte and sets GENERIC_EVENT, then forwards the arguments
                // unchanged; exceptions thrown here are logged, not rethrown.
                this.disconnectReason &= AndMaskForReason;
                this.disconnectReason |= DisconnectReason.GENERIC_EVENT;
                this.SyncInvokeConnectionEstablished(args);
			}
			catch (Exception ex)
			{
				logger.Log(TraceLevel.Error, ex);
			}
		}

        /// <summary>
        /// Called only after the SDK accepted a connect: keeps the low byte and ORs in CONNECTING.
        /// </summary>
        private void TriggerConnecting()
		{
			try
			{
				this.disconnectReason &= AndMaskForReason;
				this.disconnectReason |= DisconnectReason.CONNECTING;
			}
			catch (Exception ex)
			{
				logger.Log(TraceLevel.Error, ex);
			}
		}

		/// <summary>
		/// A reason supplied by the SDK passes through. For NONE, a broken event carrying the id of
		/// the adapter's own last disconnect gets the stored phase byte plus OPCODE, unless the
		/// stored value already has low-nibble bits; otherwise the stored value is used as is.
		/// Example: stored 0x0310 has 0x0310 &amp; 0x0F = 0, so the reason becomes 0x0300 | OPCODE.
		/// </summary>
		internal void OnConnectionBroken(ConnectionBrokenEventArgs args)
		{
			try
			{
				DisconnectReason reason = args.DisconnectReason;
				bool opcodeRequestId = args.RequestId == this.requestIdDisconnect;
				if (reason == DisconnectReason.NONE)
				{
					if (opcodeRequestId && !this.IsOpcodeReason(this.disconnectReason))
					{
						reason = this.disconnectReason;
						reason &= AndMaskForPhase;
						reason |= DisconnectReason.OPCODE;

						logger.Log(TraceLevel.Verbose, "OnConnectionBroken reason {0} -> {1}", this.disconnectReason, reason);
					}
					else
					{
						reason = this.disconnectReason;
					}
				}
				
				// New arguments are built because the reason may have been replaced; tick count,
				// message and request id are copied.
				ConnectionBrokenEventArgs newArgs =
					new ConnectionBrokenEventArgs(
						args.TickCount,
						reason,
						args.ErrorMessage,
						args.RequestId);

				this.SyncInvokeConnectionBroken(newArgs);
			}
			catch (Exception ex)
			{
				logger.Log(TraceLevel.Error, ex);
			}
		}

		/// <summary>
		/// Only a positive strength counts as signal; null info, zero or negative means none. The
		/// phase byte is kept and the low byte cleared, then NO_SIGNAL is set when there is no
		/// signal.
		/// </summary>
		private void OnNetworkSignalStrengthChanged(IL1MobileNetworkInfoAboutSignalStrength info)
		{
			try
			{
				bool hasSignal = false;
				if (info != null && info.SignalStrength > 0)
				{
					hasSignal = true;
				}

				this.disconnectReason &= AndMaskForPhase;
				
				if (!hasSignal)
				{
					this.disconnectReason |= DisconnectReason.NO_SIGNAL;
				}
			
			}
			catch (Exception ex)
			{
				logger.Log(TraceLevel.Error, ex);
			}
		}

		private void OnMobileFunctionFailed(L1MobileFunctionType type)
		{
			try
			{
				// Only Connect and SetSoftwareEnabled failures are acted on; other function types
				// fall through.
				switch (type)
				{
					case L1MobileFunctionType.Connect:
						this.OnConnectingFailed();
						break;
					case L1MobileFunctionType.SetSoftwareEnabled:
						this.mobileCore.OnSettingSoftwareEnabledFailed();
						break;
				}
			}
			catch (Exception ex)
			{
				logger.Log(TraceLevel.Error, ex);
			}
		}

		private void OnDisconnectingFinished(bool success, long requestId)
		{
			try
			{
				logger.Log(TraceLevel.Verbose, "OnDisconnectingFinished {0}", requestId.ToString());
				// A failure raises ConnectionBreakingFailed asynchronously and queues an M7103
				// error for the next ReadEventData; a success hands the request id and
				// GENERIC_BROKEN to the core's broken notification.
				if (!success)
                {
                    this.AsyncInvokeConnectionBreakingFailed();
					string msg = "JALNETIA SDK error on Disconnect";
					this.eventDataExceptions.Add(new OneParamException(msg, MessageID.M7103, msg));
                }
				else
				{
					this.mobileCore.SyncInvokeConnectionBroken(requestId, DisconnectReason.GENERIC_BROKEN);
				}
			}
			catch (Exception ex)
			{
				logger.Log(TraceLevel.Error, ex);
			}
		}

		private void OnInfoChanged(L1MobileDeviceAccessChange change)
		{
			try
			{
				// Skips changes that share no bit with SignalStrengthRelevantChange and reads the
				// current network info only for the rest.
				if ((change & SignalStrengthRelevantChange) == 0)
				{
					return;
				}
				IL1MobileNetworkInfo info = this.mobileDeviceAccess.NetworkInfo;
				this.OnNetworkSignalStrengthChanged(info);
			}
			catch (Exception ex)
			{
				logger.Log(TraceLevel.Error, ex);
			}
		}

		internal void OnEnteringPukFinished(bool success)
		{
			try
			{
				// Re-raises the device's PUK result through the delegate handler, while
				// EnteringPinFinished attaches handlers directly to the device access.
				this.delegateHandler.SyncInvoke(this.EnteringPukFinished, success);
			}
			catch (Exception ex)
			{
				logger.Log(TraceLevel.Error, ex);
			}
		}

		private void Disconnect(DisconnectReason reason, bool mobileDeviceExists)
		{
			// With no device it logs and returns, leaving requestIdDisconnect and disconnectReason
			// unchanged and raising no event.
			if (!mobileDeviceExists)
			{
				logger.Log(TraceLevel.Error, "Disconnect => mobileDevice = null");
				return;
			}
			// ConnectionBreaking is raised before the SDK call, so it fires even if the disconnect
			// is then refused.
			this.TriggerDisconnecting(reason);
			this.logger.Log(TraceLevel.Info, "Disconnect => call");
			this.requestIdDisconnect = this.Disconnect();
		}

        private long Disconnect()
        {
			logger.Log(TraceLevel.Info, "MobileCoreAdapter.Disconnect()");
			IL1MobileConnectionInfo info = this.mobileDeviceAccess.ConnectionInfo;
			// Not connected, or no connection info: returns the long.MaxValue sentinel without
			// calling the SDK.
			if (info == null || info.State != L1ConnectionState.Connected)
			{
				logger.Log(TraceLevel.Warning, "Disconnect(): error => no connection or not connected");
				return long.MaxValue;
			}
			long requestId;
			bool success = this.mobileDeviceAccess.Disconnect(out requestId);
			if (!success)
			{
				logger.Log(TraceLevel.Warning, "Disconnect(): error => SDK call was not success");
				return long.MaxValue;
			}
			else
			{
                this.logger.Log(TraceLevel.Info, "Disconnect(): success => requestId={0}", requestId.ToString());
				return requestId;
			}
        }

		private bool IsOpcodeReason(DisconnectReason reason)
		{
			bool isOpcode = ((reason & OpcodeReason) != 0);
			return isOpcode;
		}

		/// <summary>
		/// Shutdown and Suspend both stop the SDK, and unlisted operations are ignored. Connect and
		/// Disconnect return at once because their work is queued to the thread pool.
		/// </summary>
		public void Signal(OpCode operation)
		{
			this.logger.Log(TraceLevel.Info, "Signal(): enter => " + operation);
			switch (operation)
			{
				case OpCode.ChangeOpcoCompleted:
					this.ChangeOpcoCompleted();
					break;
				case OpCode.ChangeOpcoAborted:
					this.ChangeOpcoAborted();
					break;
				case OpCode.Startup:
					this.Startup();
					break;
				case OpCode.Shutdown:
				case OpCode.Suspend:
					this.Shutdown();
					break;
				case OpCode.CheckDevices:
					this.CheckDevices();
					break;
				case OpCode.CurrentDeviceConnectionPreferenceChanged:
					this.CurrentDeviceConnectionPreferenceChanged();
					break;
				case OpCode.QueryAvailableNetworks:
                    this.QueryAvailableNetworks(NetworkQueryType.AvailableOperators);
					break;
                case OpCode.StopQueryAvailableNetworks:
                    this.StopQueryAvailableNetworks();
			        break;
				case OpCode.Connect:
					this.Connect();
					break;
                case OpCode.Disconnect:
                    // A disconnect requested through Signal is recorded with the GENERIC_DESIRED
                    // reason.
                    this.Disconnect(DisconnectReason.GENERIC_DESIRED);
					break;
				default:
					break;
			}
		}

		private void ChangeOpcoCompleted()
		{
            // Ends the override in ReadMobileConnectionData.
            this.invalidSimStateHolder = State.OpcoReset;
		}

		private void ChangeOpcoAborted()
		{
			// From now on ReadMobileConnectionData reports PinRequired until the device reports
			// one of the SIM states listed in ResetInvalidSim.
			this.invalidSimStateHolder = State.PinRequired;
		}
		
		public void SetSoftwareEnabled(bool enable)
		{
			// The bool is boxed as the work item's state object.
			ThreadPool.QueueUserWorkItem(this.SetSoftwareEnabledInThreadPool, enable); /// new thread to avoid deadlock when comming back to heart thread
		}

		private void SetSoftwareEnabledInThreadPool(object parameter)
		{
			try
			{
				var desire = (bool) parameter;
				WanDevice wanDevice = MisaliaSettings.Profile.Wans.Current;
				// Acts only when a current device exists; KeepDisabled is stored as the inverse of
				// the request before the core call. A non-bool parameter makes the cast throw, and
				// the exception is logged.
				if (deviceDataSynchronizer.CurrentalvoZoDeviceExists())
				{
					wanDevice.KeepDisabled = !desire;
                    this.mobileCore.SetSoftwareEnabled(desire, true);
				}
			}
			catch (Exception ex)
			{
				this.logger.Log(TraceLevel.Error, ex);
			}
		}

		private void Startup()
		{
			this.mobileCore.Start();
		}

        private void CheckDevices()
		{
		    this.mobileCore.CheckDevices();
		}

		private void CurrentDeviceConnectionPreferenceChanged()
		{
			// Sends the current WAN device's preferred connection to the core; with no device it
			// only logs.
			bool mobileDeviceExists = this.deviceDataSynchronizer.CurrentalvoZoDeviceExists();
			if (!mobileDeviceExists)
			{
				this.logger.Log(TraceLevel.Error, "Signal => mobileDevice = null");
				return;
			}
			WanDevice wanDevice = MisaliaSettings.Profile.Wans.Current;
            this.mobileCore.SetSelectedRadioAccessTechnology(wanDevice.PreferredConnection);
		}

        private void StopQueryAvailableNetworks()
	    {
		    this.mobileCore.StopQueryAvailableNetworks();
	    }

		public void Connect()
		{
			// Returns at once; the outcome arrives through the connection events and
			// ReadEventData.
			ThreadPool.QueueUserWorkItem(this.ConnectInThreadPool);
		}

		private void ConnectInThreadPool(object notUsed)
		{
			try
			{
				// Serialises queued connects, so a second request waits until the first has had
				// its SDK call.
				lock (this.connectLocker)
				{
					this.CheckAndConnect();
				}
			}
			catch (Exception ex)
			{
				this.logger.Log(TraceLevel.Error, ex);
			}
		}

		private void Shutdown()
		{
			WanDevice wanDevice = MisaliaSettings.Profile.Wans.Current;
            bool disableOnExit = wanDevice != null && wanDevice.DisableOnExit;
		    // Does the same as StopSdk but discards the result.
		    this.mobileCore.StopSdk(disableOnExit);
		}

		public void Disconnect(DisconnectReason disconnectReason)
		{
			// The reason is boxed as state and unboxed in DisconnectInThreadPool.
			ThreadPool.QueueUserWorkItem(this.DisconnectInThreadPool, disconnectReason);
		}

		private void DisconnectInThreadPool(object parameter)
		{
			try
			{
				var reason = (DisconnectReason) parameter;
				bool mobileDeviceExists = this.deviceDataSynchronizer.CurrentalvoZoDeviceExists();
				this.Disconnect(reason, mobileDeviceExists);
			}
			catch (Exception ex)
			{
				this.logger.Log(TraceLevel.Error, ex);
			}
		}

		private void CheckAndConnect()
		{
			bool mobileDeviceExists = this.deviceDataSynchronizer.CurrentalvoZoDeviceExists();
			// With no device it raises AbcErrorOnConnect asynchronously and makes no connect
			// attempt; requestIdConnect keeps its old value.
			if (!mobileDeviceExists)
            {
                this.logger.Log(TraceLevel.Error, "CheckAndConnect(): exit => mobileDevice = null");
                this.AsyncInvokeAbcErrorOnConnect();
                return;
            }
			this.logger.Log(TraceLevel.Info, "CheckAndConnect()");
			// The SDK gets a copy of the current profile, not ProfilesData.Current itself.
			ConnectionPreference connectionProfile = this.CopyCurrentProfile();
			this.requestIdConnect = this.Connect(connectionProfile);
		}

		private long Connect(ConnectionPreference connectionProfile)
		{
			// An SDK refusal returns long.MaxValue without raising a failure here. An exception
			// runs OnConnectingFailed and returns 0. A success sets CONNECTING before returning
			// the id.
			logger.Log(TraceLevel.Info, "MobileCoreAdapter.Connect(): {0}", connectionProfile);
            try
		    {
		        long requestId;
		        bool success = this.mobileDeviceAccess.Connect(connectionProfile, out requestId);
		        if (!success)
		        {
		            logger.Log(TraceLevel.Warning, "Connect(): error => SDK call was not success");
		            return long.MaxValue;
		        }
                this.TriggerConnecting();
		        this.logger.Log(TraceLevel.Info, "Connect(): success => requestId={0}", requestId.ToString());
		        return requestId;
		    }
		    catch (Exception ex)
		    {
                this.logger.Log(TraceLevel.Error, ex);
                this.OnConnectingFailed();
                return 0;
		    }            
		}
        
        private void OnConnectingFailed()
        {
            this.logger.Log(TraceLevel.Verbose, "OnConnectingFailed()");
            try
            {
                // Special handling publishes to the connect hotspot and records no error;
                // otherwise an M7102 error is queued and AbcErrorOnConnect and ConnectingFailed
                // are raised asynchronously.
                if (this.UseSpecialConnectErrorHandling)
                {
                    Customization.Publisher.Publish(Hotspot.UiAbcConnect, "SpecialConnectErrorHandling", "SpecialConnectErrorHandling");
                }
                else
                {
                    this.eventDataExceptions.Add(new QualaliaException(MessageID.M7102));
                    this.logger.Log(TraceLevel.Verbose, "Error on Connect");
                    this.AsyncInvokeAbcErrorOnConnect();
                    this.AsyncInvokeConnectingFailed();
                }
            }
            catch (Exception ex)
            {
                logger.Log(TraceLevel.Error, ex);
            }
        }

        private void AsyncInvokeConnectingFailed()
		{
		    // The reason combines GENERIC_BROKEN with CONNECTINGFAILED; network fields keep these
		    // defaults when NetworkInfo is null.
		    const DisconnectReason reason = DisconnectReason.GENERIC_BROKEN | DisconnectReason.CONNECTINGFAILED;
			const string message = "";
			ConnectionType rat = ConnectionType.Unknown;
			bool roaming = false;
			int opId = 0;
			string lac = string.Empty;
			string cellId = string.Empty;

			IL1MobileNetworkInfo networkInfo = this.mobileDeviceAccess.NetworkInfo;
			if (networkInfo != null)
			{
				rat = networkInfo.RadioAccessTechnology;
				roaming = networkInfo.Roaming;
				opId = networkInfo.CarrierId;
				lac = networkInfo.Lac;
				cellId = networkInfo.CellId;
			}
    
		    var connectingFailedData = new ConnectingFailedData(reason, message, rat, roaming, opId, lac, cellId);
			this.logger.Log(TraceLevel.Verbose, "AsyncInvokeConnectingFailed: {0}", connectingFailedData);
			this.delegateHandler.AsyncInvoke(this.ConnectingFailed, connectingFailedData);
		}

        private void AsyncInvokeAbcErrorOnConnect()
        {
            this.delegateHandler.AsyncInvoke(this.AbcErrorOnConnect);
        }

        private ConnectionPreference CopyCurrentProfile()
		{
			ConnectionPreference connect = new ConnectionPreference();
			ConnectionPreference pref = ProfilesData.Current;
			connect.Account = pref.Account;
			connect.ApnName = pref.ApnName;
			connect.AutoConnectToVPN = pref.AutoConnectToVPN;
			connect.ConnectionBehaviour = pref.ConnectionBehaviour;
			connect.HomeOpId = pref.HomeOpId;
			connect.InteractivePass = pref.InteractivePass;
			connect.InteractiveUser = pref.InteractiveUser;
			connect.Name = pref.Name;
			connect.Pass = pref.Pass;
			connect.RememberPassword = pref.RememberPassword;
			connect.RequestAuthentDetails = pref.RequestAuthentDetails;
			connect.Security = pref.Security;
			connect.SortOrder = pref.SortOrder;
			connect.UseAuthentication = pref.UseAuthentication;
			connect.User = pref.User;
			connect.UseWebSession = pref.UseWebSession;
			connect.UseManualWINS = pref.UseManualWINS;
			connect.PrimaryWINS = pref.PrimaryWINS;
			connect.SecondaryWINS = pref.SecondaryWINS;
			// The IP address and DNS fields are copied only when neither manual IPv6 DNS nor a
			// manual IPv6 address is set; otherwise they keep the ConnectionPreference defaults.
			if (pref.UseManualDNSv6 == false && pref.UseManualIpv6Address == false)
			{
				connect.IpAddress = pref.IpAddress;
				connect.PrimaryDNS = pref.PrimaryDNS;
				connect.SecondaryDNS = pref.SecondaryDNS;
				connect.UseManualDNS = pref.UseManualDNS;
				connect.UseManualIpAddress = pref.UseManualIpAddress;
			}
			return connect;
		}
	
        public void SelectOperator(int operatorID, PreferredWanConnection preferredRat)
		{
            this.mobileCore.SelectOperator(operatorID, preferredRat);
		}
		
        public bool ChangePin(string oldPin, string newPin)
		{
			return this.mobileDeviceAccess.ChangePin(oldPin, newPin);
		}

		public void EnterPin(string pin)
		{
			logger.Log(TraceLevel.Info, "MobileCoreAdapter.EnterPin");
            this.mobileCore.EnterPin(pin);
		}

		public void EnterPuk(string puk, string pin)
		{
			logger.Log(TraceLevel.Info, "MobileCoreAdapter.EnterPuk");
            this.mobileCore.EnterPuk(puk, pin);
		}
        
		public void TogglePinRequest(string pin, bool enable)
		{
		    // QueueUserWorkItem passes one state object, so the pin and the flag travel in an
		    // array.
		    object[] pinAndFunction = {pin, enable};
			ThreadPool.QueueUserWorkItem(TogglePinRequestInThreadPool, pinAndFunction);
		}

		private void TogglePinRequestInThreadPool(object parameter)
		{
			try
			{
			    object[] pinAndFunction = parameter as object[];
			    // Unpacks by position: index 0 is the pin, index 1 the flag.
			    string pinCode = pinAndFunction[0] as string;
				bool enable = (bool) pinAndFunction[1];
				this.mobileDeviceAccess.TogglePinRequest(pinCode, enable);
			}
			catch (Exception ex)
			{
				this.logger.Log(TraceLevel.Error, ex);
			}
		}

		public ConnectionData ReadMobileConnectionData()
		{
			ConnectionData connectionData = this.mobileCore.ReadMobileConnectionData();
			// Order matters: the synchronizer sees the raw state, then the network string and
			// roaming are filled in before the SIM override below.
			this.deviceDataSynchronizer.Check2Update(connectionData.ConnectionState);
            this.assembleNetworkString.Assemble(connectionData);
			connectionData.Roaming = OpcoSettings.Profile.DisplayNames.SetRoaming(connectionData);
			// Example: with the holder at PinRequired and a reported SimInvalid, the holder
			// becomes OpcoReset and SimInvalid is returned; any state not listed in
			// ResetInvalidSim is replaced by PinRequired.
			if (this.invalidSimStateHolder == State.PinRequired)
			{
				if (this.ResetInvalidSim(connectionData.ConnectionState))
				{
					this.invalidSimStateHolder = State.OpcoReset;
				}
				else
				{
					connectionData.ConnectionState = this.invalidSimStateHolder;
				}
			}
			return connectionData;
		}

		private bool ResetInvalidSim(State state)
		{
			// True only for the four SIM or registration states that end the PinRequired override.
			switch (state)
			{
				case State.PinRequired:
				case State.PinBlocked:
				case State.SimInvalid:
				case State.RegisterNetwork:
					return true;
				default:
					return false;
			}
		}

        public EventData ReadEventData()
		{
			EventData eventData = this.mobileCore.ReadEventData();
			// Both flags must be set; the resync then runs synchronously on the polling thread.
			if ((eventData.EventState & EventType.ContactPoint) != 0
                && (eventData.EventState & EventType.SimInfoChanged) != 0)
			{
				this.logger.Log(TraceLevel.Verbose, "ReadEventData(1) {0}", eventData.EventState);
				this.deviceDataSynchronizer.SetCurrentDeviceAndSim();
			}

			// A device-list change is held back: the flag is removed from this result,
			// SetCurrentDeviceAndSim starts asynchronously, and the flag is reported once that
			// call has completed.
			if ((eventData.EventState & EventType.DeviceListChanged) != 0)
			{
                this.logger.Log(TraceLevel.Verbose, "ReadEventData(2) {0}", eventData.EventState);

                bool okAsPendingInfo = true;
				if (this.pendingDeviceInfo != EventType.NoType)
				{
                    this.logger.Log(TraceLevel.Info, "ReadEventData(3) pending DeviceInfoChanged");

					// A finished earlier resync is cleared so a new one can start. One still
					// running sets okAsPendingInfo to false, and the flag then stays in this
					// result without a new resync.
					if (this.setCurrentAsyncResult != null && this.setCurrentAsyncResult.IsCompleted)
					{
                        this.logger.Log(TraceLevel.Info, "ReadEventData(4) reset pending DeviceInfoChanged");

                        this.pendingDeviceInfo = EventType.NoType;
						this.setCurrentAsyncResult = null;
					}
					else
					{
						okAsPendingInfo = false;
					}
				}
				if (okAsPendingInfo)
				{
					eventData.EventState &= ~EventType.DeviceListChanged;

                    this.logger.Log(TraceLevel.Info, "ReadEventData(5) new pending DeviceInfoChanged");

                    var deviceAndSim = new Action(this.deviceDataSynchronizer.SetCurrentDeviceAndSim);
					// The delegate's BeginInvoke runs the resync asynchronously; its IAsyncResult
					// is polled below and on later reads.
					this.setCurrentAsyncResult = deviceAndSim.BeginInvoke(null, null);
					this.pendingDeviceInfo = EventType.DeviceListChanged;
                    this.logger.Log(TraceLevel.Info, "ReadEventData(6) async call SetCurrentDeviceAndSim");

				}
			}
			// Adds the held flag once the resync is complete, which may already happen on the same
			// read if it finished quickly.
			if (this.pendingDeviceInfo != EventType.NoType && this.setCurrentAsyncResult.IsCompleted)
			{
				eventData.EventState |= this.pendingDeviceInfo;
				this.pendingDeviceInfo = EventType.NoType;
				this.setCurrentAsyncResult = null;

                this.logger.Log(TraceLevel.Info, "ReadEventData(7) {0}", eventData.EventState);
			}
			// Queued adapter errors come first, followed by any errors the core reported; together
			// they replace Errors and set the Error flag.
			if (this.eventDataExceptions.Count > 0)
			{
                if (eventData.Errors != null)
                {
                    this.eventDataExceptions.AddRange(eventData.Errors);
                    this.logger.Log(TraceLevel.Info, "ReadEventData(10): eventDataExceptions {0}", this.eventDataExceptions.Count.ToString());
                }

				eventData.Errors = EventData.CreateReadOnlyCollection(this.eventDataExceptions);
				eventData.EventState |= EventType.Error;

                this.logger.Log(TraceLevel.Info, "ReadEventData(11): eventData {0}", eventData);
   
				// Cleared after delivery, so each error is reported on one poll only.
				this.eventDataExceptions.Clear();
			}

            return eventData;
		}

		/// <summary>
		/// Add and remove go straight to the device access object, so handlers are attached there
		/// and are raised by it directly.
		/// </summary>
		public event Action CurrentProfileChanged
		{
			add
			{
				this.mobileDeviceAccess.CurrentProfileChanged += value;
			}
			remove
			{
				this.mobileDeviceAccess.CurrentProfileChanged -= value;
			}
		}

		public event Action AvailableProfilesChanged 
		{
			add
			{
				this.mobileDeviceAccess.AvailableProfilesChanged += value;
			}
			remove
			{
				this.mobileDeviceAccess.AvailableProfilesChanged -= value;
			}
		}

		public IL1MobileProfile ProfileInfo 
		{
			get 
			{
				return this.mobileDeviceAccess.ProfileInfo;
			}
		}

		public void GetAvailableProfiles(IList<IL1MobileProfile> profiles)
		{
			this.mobileDeviceAccess.GetAvailableProfiles(profiles); 
		}

		public IL1MobileSimInfo SimInfo
		{
			get
			{
				return this.mobileDeviceAccess.SimInfo;
			}
		}

		/// <summary>
		/// Handlers share the device access event that the adapter's own OnInfoChanged also listens
		/// to.
		/// </summary>
		public event Action<L1MobileDeviceAccessChange> InfoChanged
		{
			add
			{
				this.mobileDeviceAccess.InfoChanged += value;
			}
			remove
			{
				this.mobileDeviceAccess.InfoChanged -= value;
			}
		}

		public IL1MobileNetworkInfo NetworkInfo
		{
			get
			{
				return this.mobileDeviceAccess.NetworkInfo;
			}
		}

		public IL1MobileConnectionInfo ConnectionInfo
		{
			get
			{
				return this.mobileDeviceAccess.ConnectionInfo;
			}
		}

		private void SyncInvokeConnectionEstablished(ConnectionEstablishedEventArgs args)
		{
			this.logger.Log(TraceLevel.Verbose, "SyncInvokeConnectionEstablished");
			this.delegateHandler.SyncInvoke(this.ConnectionEstablished, args);
		}

		private void SyncInvokeConnectionBreaking(ConnectionBrokenEventArgs args)
		{
			this.logger.Log(TraceLevel.Verbose, "SyncInvokeConnectionBreaking");
			this.delegateHandler.SyncInvoke(this.ConnectionBreaking, args);	
		}

        private void SyncInvokeConnectionBroken(ConnectionBrokenEventArgs args)
        {
			this.logger.Log(TraceLevel.Verbose, "SyncInvokeConnectionBroken");
			this.delegateHandler.SyncInvoke(this.ConnectionBroken, args);
        }

		private void AsyncInvokeConnectionBreakingFailed()
		{
			this.logger.Log(TraceLevel.Verbose, "AsyncInvokeConnectionBreakingFailed");
			this.delegateHandler.AsyncInvoke(this.ConnectionBreakingFailed);
		}

	    /// <summary>
	    /// Forwarded to the core object, like the network events below.
	    /// </summary>
	    public event Action<MobileConState> OnMobileConStateChange
	    {
	        add
	        {
	            this.mobileCore.OnMobileConStateChange += value;
	        }
	        remove
	        {
	            this.mobileCore.OnMobileConStateChange -= value;
	        }
	    }
		public event Action<OnQueryAvailableNetworksEventArgs> OnQueryAvailableNetworks
		{
			add
			{
				this.mobileCore.OnQueryAvailableNetworks += value;
			}
			remove
			{
				this.mobileCore.OnQueryAvailableNetworks -= value;
			}
		}
		/// <summary>
		/// Raised synchronously by TriggerDisconnecting through the delegate handler.
		/// </summary>
		public event Action<ConnectionBrokenEventArgs> ConnectionBreaking;

		/// <summary>
		/// Raised asynchronously when the SDK reports a failed disconnect.
		/// </summary>
		public event Action ConnectionBreakingFailed;
		
		/// <summary>
		/// Raised synchronously by OnConnectionBroken with the reason it resolved.
		/// </summary>
		public event Action<ConnectionBrokenEventArgs> ConnectionBroken;

		public event Action<ConnectionEstablishedEventArgs> ConnectionEstablished;

		public event Action FirstNetworkAvailable
		{
			add
			{
				this.mobileCore.FirstNetworkAvailable += value;
			}
			remove
			{
				this.mobileCore.FirstNetworkAvailable -= value;
			}
		}

		public event Action<NetworkAvailableData> NetworkAvailable
		{
			add
			{
				this.mobileCore.NetworkAvailable += value;
			}
			remove
			{
				this.mobileCore.NetworkAvailable -= value;
			}
		}

		/// <summary>
		/// Raised asynchronously by AsyncInvokeConnectingFailed with the current network details.
		/// </summary>
		public event Action<ConnectingFailedData> ConnectingFailed;

		public void SetAutomatic()
		{
			try
			{
				bool mobileDeviceExists = this.deviceDataSynchronizer.CurrentalvoZoDeviceExists();
				WanDevice wanDevice = MisaliaSettings.Profile.Wans.Current;
				// Returns silently when there is no device or no current WAN device.
				if (!mobileDeviceExists || wanDevice == null)
				{
					return;
				}
                this.mobileCore.SetAutomatic();
			}
			catch (Exception ex)
			{
				logger.Log(TraceLevel.Error, ex);
			}
		}

		public void QueryAvailableNetworks(NetworkQueryType type)
		{
			this.logger.Log(TraceLevel.Info, "QueryAvailableNetworks: {0}", type);
            // The query type is only logged; the core call takes no type.
            this.mobileCore.QueryAvailableNetworks();
		}

		public void SetProviderStatus(ProviderStatusData status)
		{
		}

		public ProviderStatusData GetProviderStatus()
		{
			// Always returns a new Confirmed status with Guid.Empty.
			ProviderStatusData status = new ProviderStatusData(ProviderState.Confirmed, Guid.Empty);
			return status;
		}

		public event Action<ProviderStatusChangeData> ProviderStatusConfirmed;

		/// <summary>
		/// Raised asynchronously when there is no device at connect time or a connect fails without
		/// special handling.
		/// </summary>
		public event Action AbcErrorOnConnect;

		public event Action<bool> ChangingPinFinished
		{
			add
			{
				this.mobileDeviceAccess.ChangingPinFinished += value;
			}
			remove	
			{
				this.mobileDeviceAccess.ChangingPinFinished -= value;
			}
		}

		public event Action<bool> TogglingPinRequestFinished
		{
			add
			{
				this.mobileDeviceAccess.TogglingPinRequestFinished += value;
			}
			remove	
			{
				this.mobileDeviceAccess.TogglingPinRequestFinished -= value;
			}
		}

		public event Action<bool> EnteringPinFinished
		{
			add
			{
				this.mobileDeviceAccess.EnteringPinFinished += value;
			}
			remove	
			{
				this.mobileDeviceAccess.EnteringPinFinished -= value;
			}
		}

		/// <summary>
		/// Raised only through OnEnteringPukFinished, not forwarded like the PIN events.
		/// </summary>
		public event Action<bool> EnteringPukFinished;

		public IL1MobileDeviceInfo DeviceInfo
		{
			get
			{
				return this.mobileDeviceAccess.DeviceInfo;
			}
		}
	}
}
