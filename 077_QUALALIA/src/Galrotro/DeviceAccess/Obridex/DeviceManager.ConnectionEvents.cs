using System;
using System.Diagnostics;
using System.Net.NetworkInformation;

using Galrotro.Base.Contracts;

using QUALALIA.ConnectionServices.InterfaceWrapper.WwanWrapper;

using Galrotro.Data;
using Galrotro.DataAccessor;
using Galrotro.LogEngine;
using Galrotro.Platform;
using Galrotro.DeviceAccess.Contracts;

namespace Galrotro.DeviceAccess.Obridex
{
	internal partial class DeviceManager
	{
		//----------------------------------------------------------------
		//
		#region Internal instance functions

		/// <summary>
		/// Handles a change in the power level of the current device.
		/// </summary>
		/// <param name="sender">The object which raised this event.</param>
		/// <param name="e">A DevicePowerChangeEventArgs object which indicates the new device power level.</param>
		internal void DevicePowerChange(object sender, DevicePowerChangeEventArgs e)
		{
			WanDevPowerLevel powerLevel = e.NewLevel;
			using (Tracer trace = new Tracer())
				try
				{
					// Events carry the tick count at which they were raised; stale ones are
					// dropped so a late callback cannot undo the effect of a newer one.
					if (IsOutdated(e.TickCount))
						return;
					LG.Log(TraceLevel.Info, "======== DevicePowerChange: powerLevel={0}", powerLevel.ToString());

					if (powerLevel == WanDevPowerLevel.WanDevNoStatement)
						return;

					bool previousWasShowoffPoweredOn = false;
					bool previousWasShowoffPoweredOff = false;

					// With no current device, the level arriving here is used as it is. Only a
					// known device has an Unknown level replaced by a fresh query to MWan.
					if (CurDev == null)
					{
						// An off-like or unknown level means the SIM cannot be read now, so any
						// pending SIM status wait is cancelled before reselecting.
						if (powerLevel == WanDevPowerLevel.WanDevPowerStateUnknown ||
							powerLevel == WanDevPowerLevel.WanDevFlightMode ||
							powerLevel == WanDevPowerLevel.WanDevPowerOff ||
							powerLevel == WanDevPowerLevel.WanDevTxRfOff ||
							powerLevel == WanDevPowerLevel.WanDevRxRfOff)
							callbacks &= ~(CallbackState.SimStatus);

						// A true result means selection goes on asynchronously, so this event is
						// abandoned and later callbacks finish the job.
						if (EstablishCurrentDevice(null))
							// we've failed, waiting for CardChange call on MWan thread
							return;
						if (CurDev == null)
						{
							LG.Log(TraceLevel.Error, "Got power change callback, but device is unknown (CurDev == null).  Do nowt.");
							return;
						}
					}
					else if (powerLevel == WanDevPowerLevel.WanDevPowerStateUnknown)
						powerLevel = ((MWanImplementation)MWan).GetPowerLevel();

					// Taken before any state change below, so the showoff helpers can compare the
					// old activity with the new power level.
					ActivityMode previousActivity = curDev.ActivityStatus;

					// DISABLE_DEVICE is the state while the device is being powered on, as the log
					// text shows. ENABLE_DEVICE, further down, is the state while it is being
					// powered off.
					if (RM.WanConState == State.DISABLE_DEVICE)
					{
						if (powerLevel == WanDevPowerLevel.WanDevPowerOn)
						{
							LG.Log(TraceLevel.Info, "Enable Mobile Device was successful, Power level has been set to {0}.", powerLevel.ToString());

							RM.WanConState = State.IDLE;
							if (GiveFeedbackOnPowerChange)
								RM.AddException(new QualaliaException(MessageID.EnabledMobileDevice));

							// An empty COM port means the device was never fully set up, so a
							// device search is started once power is back.
							if (CurDev == null || CurDev.ComPort == String.Empty)
								SearchForDevices(TickProvider.GetTickCount());
						}
						else
						{
							LG.Log(TraceLevel.Error, "Error when turning power on: new power level is {0}.", powerLevel.ToString());
							RM.AddException(new QualaliaException(MessageID.ErrorEnablingMobileDevice));
						}
						// Feedback is meant for one request only, so the flag is cleared whether
						// enabling worked or failed.
						GiveFeedbackOnPowerChange = false;
					}
					else if (RM.WanConState == State.ENABLE_DEVICE)
					{
						// Any level that is not off, TxRf off, RxRf off or flight mode counts as a
						// failed power-off.
						if (powerLevel !=	WanDevPowerLevel.WanDevPowerOff &&
											powerLevel !=	WanDevPowerLevel.WanDevTxRfOff &&
											powerLevel !=	WanDevPowerLevel.WanDevRxRfOff &&
											powerLevel !=	WanDevPowerLevel.WanDevFlightMode)
						{
							LG.Log(TraceLevel.Error, "Error when turning power off: new power level is {0}.", powerLevel.ToString());
							RM.AddException(new QualaliaException(MessageID.ErrorDisablingMobileDevice));
							GiveFeedbackOnPowerChange = false;
						}
					}
					else if (RM.WanConState == State.UNAVAILABLE &&
						powerLevel == WanDevPowerLevel.WanDevPowerOn)
					{
						GetSimStatus(MWanEvent.DevicePowerChange);

						if (curDev.IsShowoff == TFU.yes_)
							previousWasShowoffPoweredOn = true;
					}
					else if (curDev.Connectivity == ConnectivityType.SHOWOFF &&
						RM.WanConState == State.UNAVAILABLE &&
						powerLevel == WanDevPowerLevel.WanDevFlightMode)
						EnableCurrentWanDev(powerLevel);
					else if (curDev.Connectivity == ConnectivityType.SHOWOFF &&
								RM.WanConState != State.UNAVAILABLE)
					{
						if (powerLevel == WanDevPowerLevel.WanDevPowerOff || powerLevel == WanDevPowerLevel.WanDevPowerStateUnknown)
						{
							RM.WanConState = State.UNAVAILABLE;
							WasShowoffPoweredOff(powerLevel, previousActivity, out previousWasShowoffPoweredOff);
						}
					}

					// Unknown power means the SIM status can no longer be trusted, so that wait is
					// cancelled.
					if (powerLevel == WanDevPowerLevel.WanDevPowerStateUnknown)
					{
						callbacks &= ~(CallbackState.SimStatus);

						// if this is the first device change event and base state is unknown,
						// assume the card has just been plugged and should be selected
						if (FirstDev == null)
						{
							// On first-time startup the card is marked not fresh and its last IMSI
							// is cleared, which forces a full reselection.
							LG.Log(TraceLevel.Info, "Power level is {0}.  No first device set (first-time startup).\tMark card as not fresh and reselect.", powerLevel.ToString());
							CurDev.IsFresh = false;
							CurDev.LastIMSI = String.Empty;
							if (EstablishCurrentDevice(null))
								return;
						}
					}
					else if (RM.WanConState == State.UNAVAILABLE)
						callbacks |= CallbackState.CardUnstable;

					LG.Log(TraceLevel.Info, "Power level is {0}.", powerLevel.ToString());
					UpdatePowerLevel(powerLevel, false);

					WasShowoffPoweredOn(powerLevel, previousActivity, out previousWasShowoffPoweredOn);

					// Read before PowerChangeSeen is set, so this is true only for the first event
					// that carries a real level. WanDevNone never counts as that first event.
					bool eventIsFirst = !PowerChangeSeen;
					if (powerLevel != WanDevPowerLevel.WanDevNone)
						PowerChangeSeen = true;

					// if selecting the card over a cold reboot, there's no way to pass through
					// InitialDeviceSetup() so we do its job here.

					if (eventIsFirst && CurDev.EnableOnStart && !CurDev.KeepDisabled &&
						powerLevel != WanDevPowerLevel.WanDevNone &&
						powerLevel != WanDevPowerLevel.WanDevPowerOn &&
						powerLevel != WanDevPowerLevel.WanDevPowerStateUnknown)
					{
						EnableCurrentWanDev(powerLevel);
						return;
					}

					// NotSupported, or a first event reporting any off-like level other than
					// flight mode, is pushed back to the wanted state. The device is disabled if
					// KeepDisabled is set or the level is PowerOff; otherwise it is enabled.
					if (powerLevel == WanDevPowerLevel.WanDevNotSupported ||
						(eventIsFirst &&
						powerLevel != WanDevPowerLevel.WanDevNone &&
						powerLevel != WanDevPowerLevel.WanDevPowerStateUnknown &&
						powerLevel != WanDevPowerLevel.WanDevFlightMode &&
						powerLevel != WanDevPowerLevel.WanDevPowerOn))
					{
						LG.Log(TraceLevel.Info, "DevicePowerChange: Unsupported power state, switch back to intended state.");
						if (CurDev.KeepDisabled || powerLevel == WanDevPowerLevel.WanDevPowerOff)
							DisableCurrentWanDev(powerLevel, false);
						else
							EnableCurrentWanDev(powerLevel);
					}

					if (powerLevel != WanDevPowerLevel.WanDevPowerOn)
					{
						if (CurDev.KeepDisabled)
							callbacks &= ~(CallbackState.SimStatus);
					}
					// Runs on every path that reaches the end, so showoff entries are refreshed
					// after each power event that is handled.
					UpdateWansShowoffs(previousWasShowoffPoweredOn, previousWasShowoffPoweredOff);
				}
				catch (Exception ex)
				{	LG.Log(TraceLevel.Error, ex, "DevicePowerChange");	}
		}

		/// <summary>
		/// We make an SDK call to request that the power level be changed. If the request is
		/// successful, we get the confirmation here.
		/// </summary>
		/// <param name="sender">The object which raised this event.</param>
		/// <param name="e">A RequestedPowerChangeEventArgs object which indicates the new device power level.</param>
		internal void RequestedPowerChange(object sender, RequestedPowerChangeEventArgs e)
		{
			WanResult			result	 = e.Result;
			WanDevPowerLevel	newLevel = e.NewLevel;

			using (Tracer trace = new Tracer())
				try
				{
					if (IsOutdated(e.TickCount))
						return;

					bool updateCurrentDevice = false;

					LG.Log(TraceLevel.Info, "======== RequestedPowerChange: ");

					if (result == WanResult.OK)
					{
						if (newLevel == WanDevPowerLevel.WanDevPowerOn)
						{
							if (RM.WanConState == State.DISABLE_DEVICE)
							{
								LG.Log(TraceLevel.Info, "Enable Mobile Device was successful, Power level has been set to {0}.", newLevel.ToString());

								RM.WanConState = State.IDLE;
								if (GiveFeedbackOnPowerChange)
									RM.AddException(new QualaliaException(MessageID.EnabledMobileDevice));
							}
						}
						else
						{
							// Powering off takes two requests: TxRf off first, then RxRf off. The
							// return skips UpdatePowerLevel and the feedback reset, so the
							// confirmation of the second request completes the operation.
							if (RM.WanConState == State.ENABLE_DEVICE &&
								newLevel == WanDevPowerLevel.WanDevTxRfOff)
						{
							LG.Log(TraceLevel.Info, "TxRf successfully turned off by DisableCurrentWanDev, now turn RxRf off from RequestedPowerChange.");
							MWan.PowerLevel = WanDevPowerLevel.WanDevRxRfOff;
							return;
						}
						else if (RM.WanConState == State.ENABLE_DEVICE)
						{
							LG.Log(TraceLevel.Info, "Disable Mobile Device was successful, Power level has been set to {0}.", newLevel.ToString());
							if (GiveFeedbackOnPowerChange)
								RM.AddException(new QualaliaException(MessageID.DisabledMobileDevice));
							// This operation is now over. KeepDisabled is already set
							callbacks &= ~(CallbackState.SimStatus);
							// When the old device is being deselected, a new current device is
							// chosen only after its power-off has settled, whether it worked or
							// failed.
							if (deselectingOldDev)
								updateCurrentDevice = true;
						}
						}
						UpdatePowerLevel(newLevel, true);

						if (updateCurrentDevice)
							EstablishCurrentDevice(null);
					}
					else
					{
						if (RM.WanConState == State.ENABLE_DEVICE)
						{
							LG.Log(TraceLevel.Error, "Error when turning power off: new power level is {0}.\nError reason: {1}", newLevel.ToString(), result.ToString());
							RM.AddException(new QualaliaException(MessageID.ErrorDisablingMobileDevice));
							// This operation is now over. KeepDisabled is already set
							callbacks &= ~(CallbackState.SimStatus);
							if (deselectingOldDev)
								updateCurrentDevice = true;
						}
						else if (RM.WanConState == State.DISABLE_DEVICE)
						{
							LG.Log(TraceLevel.Error, "Error when turning power on: new power level is {0}.\nError reason: {1}", newLevel.ToString(), result.ToString());
							RM.AddException(new QualaliaException(MessageID.ErrorEnablingMobileDevice));
						}
						else
							LG.Log(TraceLevel.Error, "Error when setting power level: new power level is {0}.\nError reason: {1}", newLevel.ToString(), result.ToString());

						UpdatePowerLevel(newLevel, false);

						if (updateCurrentDevice)
							EstablishCurrentDevice(null);
					}

					// Reached on every path except the TxRf step, so feedback is given at most
					// once per user request.
					GiveFeedbackOnPowerChange = false;
					// Power results change which WWAN operations are allowed, so listeners are
					// told after every confirmed or failed request.
					CS.OnPermittedWwanOperationsChanged(false);
				}
				catch (Exception ex)
				{	LG.Log(TraceLevel.Error, ex, "RequestedPowerChange");	}
		}

		/// <summary>
		/// Handles the device starting to search for a carrier.
		/// </summary>
		/// <param name="sender">The object which raised this event.</param>
		/// <param name="e">A SearchingForCarrierEventArgs object which indicates whether we still need to check the status of the SIM PIN.</param>
		internal void SearchingForCarrier(object sender, SearchingForCarrierEventArgs e)
		{
			bool simPinChecked = e.SimPinChecked;
			using (Tracer trace = new Tracer(simPinChecked))
				try
				{
					if (IsOutdated(e.TickCount))
						return;

					LG.Log(TraceLevel.Info, "======== SearchingForCarrier: simPinChecked={0}", simPinChecked.ToString());
					// A carrier search reported while connected is ignored, so an active
					// connection keeps its state and its callbacks.
					if (RM.WanConState == State.CONNECTED)
					{
						LG.Log(TraceLevel.Info, "Got SFC while Connected.");
						return;
					}

					// These waits belong to the previous network attach. A new search starts them
					// again from nothing.
					callbacks &= ~(CallbackState.SimStatus |
									 CallbackState.NetworkLost |
									 CallbackState.NetworkAvailableAutoReconnect);

					if (CurDev == null)
					{
						if (EstablishCurrentDevice(null))
							// an async process is under way (power on)
							return;
					}

					Session sess = SM.GetSession();
					// A Connect given after Disconnecting cancels the disconnect, so the session
					// is treated as inactive again.
					if (sess.SState == SessionState.CancelDisconnect)
					{
						// Smells but okay.  It means a 'Connect' request has been given after 'Disconnecting',
						// in which case it will essentially undo it, and we should behave as if nothing
						// had happened, i.e. the session is inactive
						sess.SState = SessionState.Inactive;
						LG.Log(TraceLevel.Verbose, "SearchingForCarrier: DATA SessionState is now Inactive.");
					}

					switch (RM.WanConState)
					{
						case State.CONNECTING:
							LG.Log(TraceLevel.Verbose, "SearchingForCarrier: when state was Connecting");
							// The flag was cleared just above, so while CONNECTING the
							// auto-reconnect handler is always added again here.
							if ((callbacks & CallbackState.NetworkAvailableAutoReconnect) == 0)
							{
								LG.Log(TraceLevel.Verbose, "SearchingForCarrier: Adding NetworkAvailableAutoReconnect handler.");
								callbacks |= CallbackState.NetworkAvailableAutoReconnect;
								NetworkAvailableAutoReconnectAdd();
							}
							// We've started to connect, so the connection process will continue till we're connected
							break;

						case State.CONNECTED:
							// We're already connected, so don't change our state
							break;

						default:
							RM.WanConState = State.SEARCHING;
							break;
					}

					// While searching there is no carrier, so the signal bars are reset to zero.
					RM.WanServData.SignalStrength = 0;

					if (requireSimActivationCheck)
					{
						// The flag is cleared before the call so the activation check runs only
						// once, even if the check throws.
						requireSimActivationCheck = false;
						SimActivationCheck(SacPhase.Start);
					}
				}
				catch (Exception ex)
				{	LG.Log(TraceLevel.Error, ex, "SearchingForCarrier");	}
		}

		/// <summary>
		/// The SearchingForCarrier callback tells us to assume we're not roaming, but the WWAN
		/// will call SetRoaming with the correct state some time shortly afterwards (sometimes
		/// even before SFC). We should keep a note of this in RM.WanServData.Roaming, and also
		/// tell the client (if we're connected or reconnecting).
		/// </summary>
		/// <param name="sender">The object which raised this event.</param>
		/// <param name="e">A SetRoamingEventArgs object which indicates whether we're roaming.</param>
		internal void SetRoaming(object sender, SetRoamingEventArgs e)
		{
			bool roaming = e.Roaming;
			if (IsOutdated(e.TickCount))
				return;
			LG.Log(TraceLevel.Info, "======== SetRoaming: roaming={0}; ConState={1}", roaming.ToString(), RM.WanConState);
			RM.WanServData.Roaming = roaming;

			// Roaming is always stored, but clients hear about it only while connected or
			// reconnecting. Before that, the Connected event carries the roaming state instead.
			if (RM.WanConState == State.CONNECTED || RM.WanConState == State.RECONNECTING)
			{
				RoamingChangedEventArgs eventArgs = new RoamingChangedEventArgs(e.TickCount, roaming);
				ReportingNotifications.NotifyAboutRoamingChanged(eventArgs);
			}
		}

		/// <summary>
		/// Connecting is called when a connection attempt is begun.
		/// The relevant WwanStrings entry in the RM object is set already (Connecting to 2G/3G...),
		/// and what we do here is update the signal bars accordingly.
		/// </summary>
		/// <param name="sender">The object which raised this event.</param>
		/// <param name="e">A WanEventArgs object.</param>
		internal void Connecting(object sender, WanEventArgs e)
		{
			if (IsOutdated(e.TickCount))
				return;
			LG.Log(TraceLevel.Info, "======== Connecting ");
			// Marks the coming call so its first traffic can be told apart from later traffic.
			SM.GetConnectionCall().FirstTxRx = true;
		}

		/// <summary>
		/// We've successfully connected to the network.
		/// For the sake of robustness, we will accept tweaks to the RAT here as well as when
		/// connection is inherited.
		/// </summary>
		/// <param name="sender">The object which raised this event.</param>
		/// <param name="e">A ConnectedEventArgs object which contains details of the connection.</param>
		internal void Connected(object sender, ConnectedEventArgs e)
		{
			try {
				if (IsOutdated(e.TickCount))
				{
					LG.Log(TraceLevel.Info, "======== Connected: outdated");
					return;
				}
				string carrierDesc = e.CarrierDescription;
				ServiceType serviceType = e.ServiceType;
				LG.Log(TraceLevel.Info, "======== Connected: Carrier={0}, RAT={1}, first={2}",
					  carrierDesc, serviceType.ToString(), (callbacks & CallbackState.Connected) == 0 ? "true" : "false");

				ConnectionType bearer = ServiceType2ConnectionType(serviceType);

				// The Connected flag tells the first Connected event of a session from later ones.
				// Later ones only report a change of bearer.
				if ((callbacks & CallbackState.Connected) == 0)
					MWanConnectedFirst(e.TickCount, bearer);
				else
					MwanConnectedSecond(e.TickCount, bearer);
			}
			catch (Exception ex)
			{	LG.Log(TraceLevel.Error, ex, "Connected");	}
		}

		/// <summary>
		/// This handler is called when we detect (some time after startup) that we were already
		/// connected over Galrotro WAN.
		/// </summary>
		/// <param name="sender">The object which raised this event.</param>
		/// <param name="e">An InheritedConnectionDetectedEventArgs object which indicates whether we need
		/// to reconnect.
		/// </param>
		internal void InheritedConnectionDetected(object sender, InheritedConnectionDetectedEventArgs e)
		{
			WanInheritFlags result = e.InheritFlags;
			using (Tracer trace = new Tracer(result))
				try
				{
					if (IsOutdated(e.TickCount))
					{
						LG.Log(TraceLevel.Info, "======== InheritedConnectionDetected: outdated");
						return;
					}

					string carrierDesc = DI.CarrierName;
					// The device value is cast through int because it is a different enum type
					// from ServiceType.
					ServiceType serviceType = (ServiceType) (int) DI.ServiceType;

					ConnectionType bearer = ServiceType2ConnectionType(serviceType);
					LG.Log(TraceLevel.Info, "======== InheritedConnectionDetected: Carrier=" + carrierDesc + ", RAT=" + serviceType.ToString());

					if (CurDev == null)
						LG.Log(TraceLevel.Error, "No current device.");
					else
					{
						CurDev.IsInheritedConnected = true;
						// The KeepConnectionOnClose flag decides whether the inherited connection
						// is left up when this program closes.
						CurDev.NoDisconnect = (result & WanInheritFlags.KeepConnectionOnClose) != 0;
					}

					// The inherited connection is adopted only from READY or SEARCHING. In other
					// states the usual connect flow is left to finish.
					if (RM.WanConState == State.READY || RM.WanConState == State.SEARCHING)
						MWanConnect();
				}
				catch (Exception ex)
				{	LG.Log(TraceLevel.Error, ex, "InheritedConnectionDetected");	}
		}

		/// <summary>
		/// Disconnecting is called when we're just about to disconnect.
		/// </summary>
		/// <param name="sender">The object which raised this event.</param>
		/// <param name="e">A WanEventArgs object which contains details of the connection state.</param>
		internal void Disconnecting(object sender, WanEventArgs e)
		{
			if (IsOutdated(e.TickCount))
				return;
			LG.Log(TraceLevel.Info, "======== Disconnecting");
		}

		/// <summary>
		/// This is called when we've disconnected from the network.
		/// </summary>
		/// <param name="sender">The object which raised this event.</param>
		/// <param name="e">A FakeableWanEventArgs object which contains details of the disconnection state.</param>
		internal void Disconnected(object sender, FakeableWanEventArgs e)
		{
			using (Tracer trace = new Tracer("IsFaked=" + e.IsFaked.ToString()))
				try
				{
					if (IsOutdated(e.TickCount))
						return;
					LG.Log(TraceLevel.Info, "======== Disconnected: ConState is {0}", RM.WanConState);

					Session session = SM.GetSession();
					if (session.SessionID == Guid.Empty)
					{
						// This is surprising, but not really a problem, so don't bother any further
						LG.Log(TraceLevel.Error, "Disconnected: No WAN/DATA session");
					}
					// An inactive session means this disconnect was already handled, for example a
					// real disconnect arriving after a faked one, so nothing more is done.
					if (session.SState == SessionState.Inactive)
					{
						// If it was a fake disconnect, it was probably the result of timing issues.
						// If it’s a real disconnect after a fake disconnect (processing order reversed), the TrySynchronyWithMWan will error but there is no problem.
						LG.Log(TraceLevel.Verbose, "session Inactive");
						return;
					}

					// If an application disconnects us, this session is over
					session.SState = SessionState.Inactive;
					// Clearing the flag makes the next Connected event start a new session through
					// MWanConnectedFirst.
					callbacks &= ~(CallbackState.Connected);

					// A disconnect during suspend is recorded as an orderly shutdown, so it does
					// not take the OTHER path that powers the device down.
					if (SY.RunState == SyncRunState.Suspend)
						session.Call.UpdateDisconReason(DisconnectReason.ORDERLY_SHUTDOWN);

					if (session.Call.GetDisconReason() == DisconnectReason.OTHER)
						PowerDownOnDeselect(false);

					session.Call.ReportConnectionEnd();

					NetworkAvailableMakeAConnectRemove();

					if (CurDev != null)
						LG.Log(TraceLevel.Verbose, "CurDev={0}{1}", CurDev.Name, CurDev.ActivityStatus.ToString());
					else
						LG.Log(TraceLevel.Verbose, "No Current device");

					RM.UpdateWanConStateAtDisconnect();

					if (deviceChangeUnhandled)
					{
						// SearchForDevices may replace CurDev. If it does, selection goes on
						// asynchronously and this handler stops here.
						WanDevice oldDev = CurDev;

						SearchForDevices(e.TickCount);
						deviceChangeUnhandled = false;

						if (CurDev != oldDev)
							// we've failed, waiting for CardChange call on MWan thread
							return;
					}
					// A preferred device that differs from the current one is switched to only
					// now, while no connection is up.
					if (PrefDev != null && CurDev != PrefDev)
					{
						LG.Log(TraceLevel.Info, "Device order changed");
						EstablishCurrentDevice(null);
					}
					else
						UpdateComPort();
				}
				catch (Exception ex)
				{	LG.Log(TraceLevel.Error, ex, "Disconnected");	}
		}

		/// <summary>
		/// As it's combined with 'SearchingForCarrier', this actually signals persisted bad status.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		internal void DisconnectFailed(object sender, DisconnectFailedEventArgs e)
		{
			using (Tracer trace = new Tracer())
				try
				{
					if (IsOutdated(e.TickCount))
						return;
					LG.Log(TraceLevel.Info, "======== DisconnectFailed: ConState is {0}", RM.WanConState);
					// A failed disconnect is turned into a faked disconnect unless the state is
					// still CONNECTED, so the state machine does not stay stuck.
					if (RM.WanConState != State.CONNECTED)
						MWan.FakeDisconnected(emitExceptions: true);
				}
				catch (Exception ex)
				{	LG.Log(TraceLevel.Error, ex, "DisconnectFailed");	}
		}

		#endregion // Internal instance functions

		//----------------------------------------------------------------
		//
		#region Private instance functions

		/// <summary>
		/// Connected first callback in MWan.
		/// </summary>
		/// <param name="bearer"></param>
		private void MWanConnectedFirst(long tickCount, ConnectionType bearer)
		{
		    using (var trace = new Tracer("ServiceType=" + bearer.ToString()))
		        try
		        {
		            LG.Log(TraceLevel.Info, "Connected first callback");
		            callbacks |= CallbackState.Connected;
		            // Wall-clock time is kept for display, while the tick count is used for
		            // measuring how long the connection lasts.
		            RM.WanServData.ConnectionStarted = DateTime.Now;
		            RM.StartTicks = TickProvider.GetTickCount();
		            SM.DisconPhase = DisconnectReason.None;

		            if (DevSettings.OpServSel.OnManualOperatorSelection)
		                RM.UpdateCurrentCarrierName((int) DI.CarrierId);

		            RM.WanConState = State.CONNECTED;

		            try
		            {
		                RM.Nic = null;
		                // An interface that is up and not loopback, pseudo, Teredo or 6to4 is used
		                // only if it is the single one. For example, if both Ethernet and the WWAN
		                // adapter are up, no interface is picked and Windows counters are not
		                // used.
		                NetworkInterface[] interfaces = NetworkInterface.GetAllNetworkInterfaces();
		                // Use the only interface that is up and is not a loopback or tunnel adapter;
		                // if there is more than one such interface, none is used.
		                foreach (NetworkInterface interface_ in interfaces)
		                {
		                    if (interface_.OperationalStatus == OperationalStatus.Up)
		                        LG.Log(TraceLevel.Info, "Up Name=\"{0}\", Description=\"{1}\", Type={2}",
		                            interface_.Name, interface_.Description, interface_.NetworkInterfaceType.ToString());
		                    var n = interface_.Name.ToUpper();
		                    if (interface_.OperationalStatus == OperationalStatus.Up && !(
		                            n.Contains("LOOPBACK") || n.Contains("PSEUDO")
		                            || n.Contains("TEREDO") || n.Contains("6TO4")
		                            ))
		                        if (RM.Nic == null)
		                            RM.Nic = interface_;
		                        else
		                        {
		                            RM.Nic = null;
		                            break;
		                        }
		                }
		                if (RM.Nic != null)
		                {
		                    // The base is moved back by what ConnStats already holds, so that the
		                    // NIC counter minus the base continues the old total. For example,
		                    // with the NIC at 5000 bytes received and ConnStats at 1200, the base
		                    // becomes 3800; when the NIC later reads 6000, the total is 2200. The
		                    // subtraction is skipped when it would make the base negative.
		                    RM.ReceivedBase = RM.Nic.GetIPv4Statistics().BytesReceived;
		                    RM.TransmittedBase = RM.Nic.GetIPv4Statistics().BytesSent;
		                    if (
		                        (long) RM.ConnStats.BytesReceived <= RM.ReceivedBase)
		                        RM.ReceivedBase -=
		                            (long) RM.ConnStats.BytesReceived;
		                    if (
		                        (long) RM.ConnStats.BytesTransmitted <= RM.TransmittedBase)
		                        RM.TransmittedBase -=
		                            (long) RM.ConnStats.BytesTransmitted;


		                    LG.Log(TraceLevel.Info, "Windows throughput used, Tx={0}/{1}, Rx={2}/{3}",
		                        RM.TransmittedBase.ToString(), RM.ConnStats.BytesTransmitted.ToString(),
		                        RM.ReceivedBase.ToString(), RM.ConnStats.BytesReceived.ToString());
		                }
		            }
		            catch (Exception)
		            {
		                // Any failure while reading the interfaces means no NIC is used, but the
		                // connect itself still goes ahead.
		                RM.Nic = null;
		            }

		            Session session = SM.GetSession();
		            session.SState = SessionState.Active;

		            try
					{
		                // Null cell data is replaced by empty strings before it goes into the
		                // event.
		                if (sLastLAC == null)
		                {
		                    sLastLAC	= String.Empty;
		                }
		                if (sLastCellId == null)
		                {
		                    sLastCellId	= String.Empty;
		                }

						ulong CellIdLAC = 0;

						ConnectionEstablishedEventArgs eventArgs =
							new ConnectionEstablishedEventArgs(tickCount, bearer,
								RM.WanServData.Roaming,
								DI.CarrierId.ToString(),
								CellIdLAC,
								sLastLAC,
								sLastCellId);
						ReportingNotifications.NotifyAboutConnectionEstablished(eventArgs);

						RM.WanServData.Bearer = bearer;

						string number = DI.SubNumber;
						// A number of zero or one character is treated as unknown, so the network
						// is asked for it by USSD instead.
						if (number.Length <= 1)
		                    DI.SendUssdForOwnNumber();
		                else
		                {
		                    if(CurSim != null)
		                    {
		                        // The SIM entry is rewritten only when its number is empty or
		                        // different. It stores the international form, while the log shows
		                        // the raw number.
		                        if (String.IsNullOrEmpty(CurSim.OwnNumber) || String.Compare(CurSim.OwnNumber, number) != 0)
		                        {
		                            CurSim.OwnNumber = Tools.GetInternationalPhoneNumber(number,
		                                    OpcoSettings.Profile.OpcoData.SmscPhonePrefix,
		                                    OpcoSettings.Profile.OpcoData.SmscTrunkPrefix);
		                            LG.Log(TraceLevel.Info, "\tcurrent phone number updated with: {0}", number);
		                        }
		                        MisaliaSettings.Profile.Sims.CurrentIsVerified = true;
		                        // The ICCID is filled in only when the SIM entry has none, so an
		                        // existing value is never overwritten here.
		                        if (String.IsNullOrEmpty(CurSim.IccId))
		                            CurSim.IccId = DI.IccId;
		                    }
		                    else
		                    {
		                        LG.Log(TraceLevel.Info, "=======>>> no phone number known at all!!");
		                    }
		                } 
					}
					catch (Exception ex)
					{
						// Reporting and number lookup failures are logged but do not undo the
						// connected state that was already set.
						LG.Log(TraceLevel.Error, ex, "Connected");
					}
				}
				catch (Exception ex)
				{
					LG.Log(TraceLevel.Error, ex, "MWanConnectedFirst");
					// Rethrown so that the Connected handler logs it too. Its catch is the last
					// one.
					throw;
				}
		}

		/// <summary>
		/// Connected second callback in MWan.
		/// </summary>
		/// <param name="bearer"></param>
		private void MwanConnectedSecond(long tickCount, ConnectionType bearer)
		{
			// Serv type may have changed
			BearerChangedEventArgs eventArgs = new BearerChangedEventArgs(tickCount, bearer);
			ReportingNotifications.NotifyAboutBearerChanged(eventArgs);

			RM.WanServData.Bearer = bearer;
		}

		/// <summary>
		/// This is a sync proc that ensures connection progress continues as long as there is some
		/// notion of network availability, as indicated by state.
		/// Otherwise, or after 30 attempts, it fails the connection request with an exception.
		/// </summary>
		/// <param name="reconnect"></param>
		internal void Sync_ConnectIfCamped(bool reconnect)
		{

			using (Tracer trace = new Tracer(reconnect))
				try
				{
					// Polls once every 1000 ms, up to maxNStateChecks times. With 30 checks that
					// is about 30 seconds before the attempt is abandoned. The counter is reset on
					// success and on giving up.
					if ((callbacks & CallbackState.NetworkAvailable) == 0 && lookIfCamped < maxNStateChecks)
					{
						// We may spend some while here, because if we're showoff, then we have to wait until the camped state changes
						trace.WriteTraceLine("There is no network, wait 1 second and try again.");
						lookIfCamped++;
						ConnectIfCampedSyncEventArgs eventArgs = new ConnectIfCampedSyncEventArgs(reconnect);
						SY.RequestSync(this, eventArgs, 1000);
					}
					else if ((callbacks & CallbackState.NetworkAvailable) == CallbackState.NetworkAvailable)
					{
						lookIfCamped = 0;
						trace.WriteTraceLine("Current network state is Camped, proceed to Connect.");
						SM.GetSession().Call.ConnectToWan(reconnect);
					}
					else if (lookIfCamped == maxNStateChecks)
					{
						lookIfCamped = 0;
						trace.WriteTraceLine("After " + maxNStateChecks.ToString() +
							" checks, we are still not camped on a network. Connect attempt will be abandoned.");

						// A faked disconnect, with exceptions raised, ends the connect request
						// through the normal disconnect path.
						MWan.FakeDisconnected(emitExceptions: true);
					}
				}
				catch (Exception ex)
				{	LG.Log(TraceLevel.Error, ex.Message);	}
		}

		#endregion // Private instance functions
	}
}
