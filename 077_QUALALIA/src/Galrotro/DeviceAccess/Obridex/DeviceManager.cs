/*
 * Keeps a single DeviceManager that tracks the current WAN device and SIM and reacts to card and
 * connection events. Initialize ties RegisterMWanListeners and DeregisterMWanListeners to the WSDK
 * Starting and Stopped events, so the MWan handlers are attached only while the SDK runs. Each
 * card handler first drops events stamped before the last COM port deselection, via IsOutdated. It
 * then updates the shared callback flags, the CurDev and CurSim references and the settings that
 * go with them. A reorder of the profile's Wans list is passed to the synchronizer, and
 * Sync_HandleUpdateIndices may then reselect the device.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Security;
using System.Windows.Forms;
using System.Xml.Schema;
using System.Xml.Serialization;
using Galrotro.Common;
using Galrotro.Base.Contracts;
using Galrotro.Base.Factory;
using Galrotro.LogEngine;
using Galrotro.SettingsManager;
using Galrotro.DataAccessor;
using Galrotro.SmsContactManager;
using Galrotro.ReportingManager;
using Galrotro.SmsProfileManager;

using Galrotro.Vpn;

using QUALALIA.ConnectionServices.InterfaceWrapper.WwanWrapper;
using Galrotro.Data;

using Galrotro.DeviceAccess.Contracts;

namespace Galrotro.DeviceAccess.Obridex
{
	internal partial class DeviceManager
	{
		/// <summary>
		/// The one shared instance, created on first use by GetDeviceManager.
		/// </summary>
		private static DeviceManager deviceManager;
		/// <summary>
		/// Lets Initialize subscribe only once; without it, every further call would attach the two
		/// handlers again.
		/// </summary>
		private bool initialized;

		private readonly IL0ProcessToServiceCommunicator processToServiceCommunicator;

		const int maxNStateChecks   = 30;	// Max times to try to get WanState to stabilize
		const int maxStableChecks   = 10;	// Max times to try to get a value out of WanState
		const uint mBVisWaitAfterResume	= 44000;

		const ComPortDeselection comPortDeselectionMethod = ComPortDeselection.Deselect;
		const string ComPortAutoSelect = "";
		const string ComPortDeselect = "None";
		const string ComPortInOemUse = "OemUse";

		const int rssiThreshold = -80;	// rssi threshold to positively establish carrier (GPRS)
		const int imsiWaitTime  = 15000;// 15 sec to wait for IMSI
		const int noServiceTrustDelay = 2000; // max. Tsunami response time (EtsiRestricted)

		const int maxQAO = 3;		// number of tries for queryavailableoperators

		private DeviceSettings devSettings;
		private SimSettings simSettings;
		private WanDevice curDev;
		private SimCard curSim;

		private static uint sacCount;
		private bool sacExited;
		private int sacAvOprId;
		private int retryQAO;
		private string tmpPuk;
		private string tmpNewPin;

		/// <summary>
		/// Safe to call repeatedly: only the first call subscribes to WSDK Starting and Stopped. It
		/// always returns true.
		/// </summary>
		internal bool Initialize()
		{
			if (!initialized)
			{
				//  Now that all singletons are up, we vie for events.
				WSDK.Starting += new EventHandler<TickCountEventArgs>(RegisterMWanListeners);
				WSDK.Stopped  += new EventHandler<TickCountEventArgs>(DeregisterMWanListeners);

				initialized = true;
			}
			return true;
		}

		internal static DeviceManager GetDeviceManager()
		{
			// Locks on the type object because no instance may exist yet. Two threads racing on
			// the first call still create only one DeviceManager.
			lock (typeof(DeviceManager))	// not of this, i.e this(C#): !
			{
				if (deviceManager == null)
				{
					deviceManager = new DeviceManager();
				}

				return deviceManager;
			}
		}

		/// <summary>
		/// Private, so GetDeviceManager is the only way to get an instance. It leaves initialized
		/// false so that the first Initialize call does the subscriptions.
		/// </summary>
		private DeviceManager()
		{
			initialized = false;
			processToServiceCommunicator = BaseFactory.GetInstanceOf<IL0ProcessToServiceCommunicator>();
		}

		/// <summary>
		/// This property and the ones after it up to LG forward to static members of ObraTo. Each
		/// access reads ObraTo again; nothing is cached here.
		/// </summary>
		private static ObraTo CS
		{
			get { return ObraTo.CS; }
		}
		private static Synchronizer SY
		{
			get { return ObraTo.SY; }
		}
		private static ResourceManager RM
		{
			get { return ObraTo.RM; }
		}
		private static SessionManager SM
		{
			get { return ObraTo.SM; }
		}
		private static SmsManager SMS
		{
			get { return ObraTo.SMS; }
		}
		private static PhonebookManager PB
		{
			get { return ObraTo.PB; }
		}
		private static DeviceInfoCache DI
		{
			get { return ObraTo.DI; }
		}
		private static MWan MWan
		{
			get { return ObraTo.MWan; }
		}
		private static WanSdk WSDK
		{
			get { return ObraTo.WANSDK; }
		}
		private static Logger LG
		{
			get { return ObraTo.logger; }
		}

		internal DeviceSettings DevSettings	{ get { return devSettings; } private set { devSettings = value; } }
		internal SimSettings SimSettings { get { return simSettings; } private set { simSettings = value; } }

		/// <summary>
		/// First entry of the profile's Wans list, whether or not it is present. CardNotDetected
		/// treats null here as the first-time startup case.
		/// </summary>
		internal WanDevice FirstDev
		{
			get
			{
				return MisaliaSettings.Profile.Wans.FindFirst(
					delegate(WanDevice dev) { return true; }
				);
			}
		}

		/// <summary>
		/// First entry of the Wans list whose IsPresent is true, so list order decides which
		/// present device is preferred.
		/// </summary>
		internal WanDevice PrefDev
		{
			get
			{
				return MisaliaSettings.Profile.Wans.FindFirst(
					delegate(WanDevice dev) { return dev.IsPresent; }
				);
			}
		}

		internal WanDevice CurDev { get { return curDev; } private set { curDev = value; } }

		internal SimCard CurSim { get { return curSim; } private set { curSim = value; } }

		internal bool PowerChangeSeen { get { return powerChangeSeen; } set { powerChangeSeen = value; } }

		internal bool GiveFeedbackOnPowerChange { get { return giveFeedbackOnPowerChange; } set { giveFeedbackOnPowerChange = value; } }

		internal string NewPort { get { return newPort; } set { newPort = value; } }

		/// <summary>
		/// Set back to true on every CardDetected.
		/// </summary>
		bool ignorePuk2Request = true;

		internal int LookIfCamped { get { return lookIfCamped; } set { lookIfCamped = value; } }

		internal AddingState AddingWanDevice { get { return addingWanDevice; } set { addingWanDevice = value; } }

		internal long TickLastDeviceDetection { get { return tickLastDeviceDetection; } set { tickLastDeviceDetection = value; } }

		internal CallbackState Callbacks { get { return callbacks; } set { callbacks = value; } }

		/// <summary>
		/// Last known cell identifiers, exposed read-only through the three properties below.
		/// </summary>
		string sLastCellId = String.Empty;
		string sLastRNC    = String.Empty;
		string sLastLAC    = String.Empty;

		internal string SLastLAC
		{ get { return sLastLAC; } }
		internal string SLastRNC
		{ get { return sLastRNC; } }
		internal string SLastCellId
		{ get { return sLastCellId; } }

		string newPort = String.Empty;

		bool operatorInfoReceived = true;

		internal bool ResumeFromStandby { get { return resumeFromStandby; } set { resumeFromStandby = value; } }

		/// <summary>
		/// Set to true on each CardDetected.
		/// </summary>
		private bool unlockAtStartup;
		/// <summary>
		/// Reset to 0 when the card is unlocked.
		/// </summary>
		private int networkAvailableEvent;

		private AddingState addingWanDevice;	// New WanDevice may start at startup or reconsideration, error handling

		private long tickLastDeviceDetection;	// Tick count when MWan was detected or page G was visited

		private CallbackState callbacks;

		private bool powerChangeSeen;		// Shut down, sleep, etc
		private bool giveFeedbackOnPowerChange;	// Beep immediately upon power change (user-initiated events only)

		private int lookIfCamped;		// To check in 30 seconds if system is camped

		private bool deviceChangeUnhandled;

		private bool deselectingOldDev;
		/// <summary>
		/// Tick of the last COM port deselection. IsOutdated uses it as its cutoff, and it starts
		/// at 0 until OnComPortDeselected first runs.
		/// </summary>
		private long comPortDeselectedTick;

		/// <summary>
		/// Raised by OnDeviceDeselected on the caller's thread, so every handler,
		/// DeviceDeselectedCleanup among them, finishes before that call returns.
		/// </summary>
		public event EventHandler<TickCountEventArgs> DeviceDeselected;	// Synchronous, though
		internal void OnDeviceDeselected()
		{
			if (DeviceDeselected != null)
			{
				DeviceDeselected(this, new TickCountEventArgs());
			}
		}

		internal void OnComPortDeselected()
		{
			comPortDeselectedTick = TickProvider.GetTickCount();
		}

		/// <summary>
		/// Strict comparison: if a deselect happened at tick 5000, an event stamped 4800 is
		/// outdated and skipped, while one stamped 5000 is still handled.
		/// </summary>
		internal bool IsOutdated(long tick)
		{
			if (tick < comPortDeselectedTick)
			{
				LG.Log(TraceLevel.Info, "Function {0} on queue is outdated; can be ignored", StackHandler.GetCaller());
				return true;
			}
			return false;
		}

		/// <summary>
		/// Does nothing without a current device. The preference is passed by ref so SetServSelPref
		/// can overwrite it with a supported one. When it returns true, the log therefore names the
		/// substitute, not the requested value.
		/// </summary>
		internal void ServiceSelectionPreferenceChanged()
		{
			using (new Tracer())
			{
				if (CurDev == null) return;

				PreferredWanConnection preferred = CurDev.PreferredConnection;

				if (DevSettings.OpServSel.SetServSelPref(ref preferred))	// true in case of fallback
				{
					LG.Log(TraceLevel.Error,
						"Service selection preference {0} not supported, selected best supported one, instead.",
						preferred.ToString());
				}
			}
		}

		/// <summary>
		/// Set in CardUnlocked: the flag is cleared, and the time and tick of the unlock are
		/// recorded.
		/// </summary>
		bool isFirstQueryAvailableNetworksAllowed;
		DateTime timeFirstQueryAvailableNetworksAllowed;
		long tickCountFirstQueryAvailableNetworksAllowed;

		/// <summary>
		/// Set to true on each CardUnlocked that is not ignored.
		/// </summary>
		bool requireSimActivationCheck;

		bool resumeFromStandby;

		/// <summary>
		/// Exceptions are logged and not rethrown, so a failure partway through leaves the handlers
		/// attached before it in place.
		/// </summary>
		private void RegisterMWanListeners(object sender, TickCountEventArgs args)
		{
			using (new Tracer())
			{
				try
				{
					MWan.Initializing           += new EventHandler<WanEventArgs>(Initializing);

					MWan.CardDetected           += new EventHandler<CardDetectedEventArgs>(CardDetected);
					MWan.CardLocked             += new EventHandler<WanEventArgs>(CardLocked);
					MWan.CardUnlocked           += new EventHandler<FakeableWanEventArgs>(CardUnlocked);
					MWan.CardNotDetected        += new EventHandler<WanEventArgs>(CardNotDetected);
					DeviceDeselected            += new EventHandler<TickCountEventArgs>(DeviceDeselectedCleanup);

					DI.DeviceInfoReady          += new EventHandler<TickCountEventArgs>(DeviceInfoReady);
					MWan.NetworkAvailable       += new EventHandler<NetworkAvailableEventArgs>(NetworkAvailable);
					MWan.NoService              += new EventHandler<WanEventArgs>(NoService);
					MWan.NoSimDetected          += new EventHandler<WanEventArgs>(NoSimDetected);
					MWan.SearchingForCarrier    += new EventHandler<SearchingForCarrierEventArgs>(SearchingForCarrier);
					MWan.SetRoaming             += new EventHandler<SetRoamingEventArgs>(SetRoaming);
					MWan.Disabled               += new EventHandler<WanEventArgs>(Disabled);
					MWan.Connecting             += new EventHandler<WanEventArgs>(Connecting);
					MWan.Connected              += new EventHandler<ConnectedEventArgs>(Connected);
					MWan.InheritedConnectionDetected += new EventHandler<InheritedConnectionDetectedEventArgs>(InheritedConnectionDetected);
					MWan.Disconnecting           += new EventHandler<WanEventArgs>(Disconnecting);
					MWan.Disconnected           += new EventHandler<FakeableWanEventArgs>(Disconnected);
					MWan.DisconnectFailed       += new EventHandler<DisconnectFailedEventArgs>(DisconnectFailed);
					MWan.DevicePowerChange      += new EventHandler<DevicePowerChangeEventArgs>(DevicePowerChange);
					MWan.RequestedPowerChange   += new EventHandler<RequestedPowerChangeEventArgs>(RequestedPowerChange);
					MWan.PPPStatus              += new EventHandler<PPPStatusEventArgs>(PPPStatus);
					MWan.LocationUpdate			+= new EventHandler<LocationUpdateEventArgs>(LocationUpdate);
					MisaliaSettings.Profile.Wans.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(WansPropertyChanged);
				}
				catch (Exception exc)
				{
					LG.Log(TraceLevel.Error, exc);
				}
			}
		}

		/// <summary>
		/// Removes handlers with new delegates for the same methods; delegate equality by target
		/// and method makes these match the ones added. The list must stay in step with
		/// RegisterMWanListeners.
		/// </summary>
		private void DeregisterMWanListeners(object sender, TickCountEventArgs args)
		{
			using (new Tracer())
			{
				try
				{
					MWan.Initializing           -= new EventHandler<WanEventArgs>(Initializing);

					MWan.CardDetected           -= new EventHandler<CardDetectedEventArgs>(CardDetected);
					MWan.CardLocked             -= new EventHandler<WanEventArgs>(CardLocked);
					MWan.CardUnlocked           -= new EventHandler<FakeableWanEventArgs>(CardUnlocked);
					MWan.CardNotDetected        -= new EventHandler<WanEventArgs>(CardNotDetected);
					DeviceDeselected            -= new EventHandler<TickCountEventArgs>(DeviceDeselectedCleanup);

					DI.DeviceInfoReady          -= new EventHandler<TickCountEventArgs>(DeviceInfoReady);
					MWan.NetworkAvailable       -= new EventHandler<NetworkAvailableEventArgs>(NetworkAvailable);
					MWan.NoService              -= new EventHandler<WanEventArgs>(NoService);
					MWan.NoSimDetected          -= new EventHandler<WanEventArgs>(NoSimDetected);
					MWan.SearchingForCarrier    -= new EventHandler<SearchingForCarrierEventArgs>(SearchingForCarrier);
					MWan.SetRoaming             -= new EventHandler<SetRoamingEventArgs>(SetRoaming);
					MWan.Disabled               -= new EventHandler<WanEventArgs>(Disabled);
					MWan.Connecting             -= new EventHandler<WanEventArgs>(Connecting);
					MWan.Connected              -= new EventHandler<ConnectedEventArgs>(Connected);
					MWan.InheritedConnectionDetected -= new EventHandler<InheritedConnectionDetectedEventArgs>(InheritedConnectionDetected);
					MWan.Disconnecting           -= new EventHandler<WanEventArgs>(Disconnecting);
					MWan.Disconnected           -= new EventHandler<FakeableWanEventArgs>(Disconnected);
					MWan.DisconnectFailed       -= new EventHandler<DisconnectFailedEventArgs>(DisconnectFailed);
					MWan.DevicePowerChange      -= new EventHandler<DevicePowerChangeEventArgs>(DevicePowerChange);
					MWan.RequestedPowerChange   -= new EventHandler<RequestedPowerChangeEventArgs>(RequestedPowerChange);
					MWan.PPPStatus              -= new EventHandler<PPPStatusEventArgs>(PPPStatus);
					MWan.LocationUpdate			-= new EventHandler<LocationUpdateEventArgs>(LocationUpdate);
					MisaliaSettings.Profile.Wans.PropertyChanged -= new System.ComponentModel.PropertyChangedEventHandler(WansPropertyChanged);
				}
				catch (Exception exc)
				{
					LG.Log(TraceLevel.Error, exc);
				}
			}
        }

		/// <summary>
		/// Only the "UpdateIndices" property name triggers anything. The work goes through
		/// SY.RequestSync instead of being done on the notifying thread.
		/// </summary>
		private void WansPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			if (e.PropertyName == "UpdateIndices")
			{
				HandleUpdateIndicesSyncEventArgs args = new HandleUpdateIndicesSyncEventArgs();
				SY.RequestSync(this, args);
			}
		}

		/// <summary>
		/// Has no members; only its type marks the sync request.
		/// </summary>
		class HandleUpdateIndicesSyncEventArgs : SyncEventArgs
		{
		}

		/// <summary>
		/// Any exception is logged by its message only, and nothing is rethrown.
		/// </summary>
		internal void Sync_HandleUpdateIndices()
		{
			using (new Tracer())
			{
				try
				{
					// Reselects only when some device is present and the connection is not
					// registered (home or roaming) or in an active or inactive data session. The
					// MWan null check is evaluated last.
					if (PrefDev != null && RM.WanConState != State.RegisteredRoaming 
						&& RM.WanConState != State.RegisteredHomeOnline
						&& RM.WanConState != State.DataSessionActive
						&& RM.WanConState != State.DataSessionInactive && MWan != null)
					{
						EstablishCurrentDevice(null);
					}
					else
					{
						LG.Log(TraceLevel.Info, "WansPropertyChanged: Did not call EstablishCurrentDevice");
					}
				}
				catch (Exception exc)
				{
					LG.Log(TraceLevel.Error, exc.Message);
				}
			}
		}

		/// <summary>
		/// Clears PowerChangeSeen at the start of each device initialization, unless the event is
		/// outdated.
		/// </summary>
		internal void Initializing(object sender, WanEventArgs e)
		{
			using (new Tracer())
			{
				if (IsOutdated(e.TickCount)) return;

				LG.Log(TraceLevel.Info, "======== Initializing");
				this.PowerChangeSeen = false;
			}
		}

		internal void CardDetected(object sender, CardDetectedEventArgs e)
		{
			using (new Tracer())
			{
				if (IsOutdated(e.TickCount)) return;

				LG.Log(TraceLevel.Info, "======== CardDetected");
				// Both flags are reset on every detection, before any early return below.
				unlockAtStartup = true;
				ignorePuk2Request = true;

				if (WSDK.State != SdkState.Running)
				{
					LG.Log(TraceLevel.Error, "WanSdkState should be Running");
				}

				// Roaming classification is cleared on each detection, so it must be set again
				// later.
				RM.WanServData.InternationalRoaming = ImsiType.None;

				// Callback flags accumulate with OR; CardLocked and CardUnlocked later add or
				// clear their own bits.
				callbacks |= CallbackState.CardDetected;

				// PowerChangeSeen survives only while powering on or disconnecting.
				if (RM.WanConState != State.PoweringOn && RM.WanConState != State.Disconnecting)
				{
					PowerChangeSeen = false;
				}

				if (RM.WanConState == State.PoweringOn)
				{
					// While powering on with no device or an empty COM port, the handler stops
					// here. CardDetected is already flagged, but CardUnstable is not.
					if (CurDev == null || CurDev.ComPort == String.Empty)
					{
						return;
					}
				}

				callbacks |= CallbackState.CardUnstable;

				EnableExtendedErrorMessages();

				// A card reset during power-on marks the device fresh. CardLocked and CardUnlocked
				// later clear this mark.
				if (CurDev != null && RM.WanConState == State.PoweringOn)
				{
					LG.Log(TraceLevel.Info, "Card reset while device is being powered on.  Mark card as fresh.");
					CurDev.IsFresh = true;
				}

				// SearchForDevices may set CurDev, which is why CurDev is tested again just below.
				if (CurDev == null)
				{
					SearchForDevices(TickProvider.GetTickCount());
				}

				if (CurDev != null)
				{
					// Assumes DevSettings is set whenever CurDev is; CardNotDetected clears the
					// two together.
					RM.WanConState = State.Initializing;
					DevSettings.OpServSel.Invalidate();
					LG.Log(TraceLevel.Info, "CardDetected: a known Wan device was found");
				}
				else
				{
					LG.Log(TraceLevel.Info, "CardDetected: an unknown Wan device was found.  CurDev remains null.");
				}
			}
		}

		internal void CardLocked(object sender, WanEventArgs e)
		{
			// Logged outside the Tracer scope, so it appears even before the outdated check.
			LG.Log(TraceLevel.Info, "*DMG CardLocked() Enter");
			using (new Tracer())
			{
				try
				{
					if (IsOutdated(e.TickCount)) return;

					UpdatePinPukStatus();

					// Marks the card as locked and clears any earlier unlocked mark.
					callbacks |= CallbackState.CardLocked;
					callbacks &= ~CallbackState.CardUnlocked;

					if (CurDev == null)
					{
						// A true result means a new device is being selected and its events will
						// follow, so handling stops here.
						if (EstablishCurrentDevice(null))
						{
							return;
						}
					}

					if (CurDev != null)
					{
						// If the current device is not the first present one in the list, a
						// reselection is tried first.
						if (PrefDev != null && CurDev != PrefDev)
						{
							LG.Log(TraceLevel.Info, "Current device is out of date");
							if (EstablishCurrentDevice(null))
							{
								return; // must wait for CardDetected callback
							}
						}
						if (!CurDev.IsFresh)
						{
							// Bitmask test: SavePin is cleared when either PinLocked or Puk2Locked
							// is set on a card that was not fresh.
							SimStatus simStatus = ((MWanImplementation)MWan).GetSimStatusBm();

							if ((simStatus & (SimStatus.PinLocked | SimStatus.Puk2Locked)) != 0)
							{
								LG.Log(TraceLevel.Info, "Reset SavePin flag; card is not fresh.");
								CurDev.SavePin = false;
							}
						}

						LG.Log(TraceLevel.Info, "Mark card as not fresh.");
						CurDev.IsFresh = false;

						// An empty LastIMSI is replaced by "-" so it is no longer empty.
						// CardNotDetected's first-time path empties it again.
						if (CurDev.LastIMSI == String.Empty)
						{
							CurDev.LastIMSI = "-";
						}
					}
					// Runs even when no current device could be established.
					GetSimStatus(e.WanEvent);
				}
				catch (Exception exc)
				{
					LG.Log(TraceLevel.Error, exc, "CardLocked");
				}
			}
		}

		/// <summary>
		/// Unlike the other card handlers, this one rethrows after logging.
		/// </summary>
		internal void CardNotDetected(object sender, WanEventArgs e)
		{
			using (new Tracer())
			{
				try
				{
					if (IsOutdated(e.TickCount)) return;

					LG.Log(TraceLevel.Info, "======== CardNotDetected: ");
					bool vasCon = false;

					if (WSDK.State != SdkState.Running)
					{
						LG.Log(TraceLevel.Error, "WanSdkState should be Running");
					}

					// A connection in a registered or data session state is reported as ended by
					// the device. vasCon remembers this for the fake disconnect below.
					if (RM.WanConState == State.DataSessionActive
						|| RM.WanConState == State.RegisteredHomeOnline
						|| RM.WanConState == State.RegisteredRoaming
						|| RM.WanConState == State.DataSessionInactive)
					{
						SM.DisconReason = DisconnectReason.SignaledByDevice;
						SM.GetConnectionCall().ReportConnectionEnd();
						vasCon = true;
					}

					// set the wan state
					RM.SetWanConState(ResourceManager.ExtState.CardNotDetected);

					// First-time startup: the device is marked not fresh, its IMSI is cleared, and
					// a reselection is tried. If the reselection returns true, the handler stops.
					if (FirstDev == null
						&& CurDev != null
						&& RM.WanConState == State.HardwareDisabled)
					{
						LG.Log(TraceLevel.Info, "HardwareDisabled and no first device set (first-time startup).\tMark card as not fresh and reselect.");
						CurDev.IsFresh = false;
						CurDev.LastIMSI = String.Empty;

						if (EstablishCurrentDevice(null))
						{
							return;
						}
					}
					else if (RM.WanConState == State.HardwareDisabled
						|| RM.WanConState == State.BooleanLock
						|| (CurDev != null && CurDev.ActivityStatus == ActivityMode.PermanentlyLocked)
						|| RM.WanConState == State.PoweringOn)
					{
						callbacks = CallbackState.None;
						return;
					}

					// clear reference to the current device and sim
					if (CurDev != null)
					{
						// The device and SIM are unflagged before their references and settings
						// are dropped, so nothing stays marked current.
						CurDev.IsCurrent = false;
					}
					if (CurSim != null)
					{
						CurSim.IsCurrent = false;
					}
					CurDev = null;
					CurSim = null;
					DevSettings = null;
					SimSettings = null;

					// get ready for 3 callbacks after card inserted
					callbacks = CallbackState.None;

					// A disconnect is faked only when a connection existed, so disconnect
					// listeners still see it end.
					if (vasCon)
					{
						MWan.FakeDisconnected(true);
					}

					UpdateWansShowoffs(false, true);
					RM.AddWanEventType(EventType.WanDevice);

					//signal shutdown
					CS.OnPermittedWwanOperationsChanged(false);
				}
				catch (Exception exc)
				{
                    LG.Log(TraceLevel.Error, exc, "CardNotDetected");
					throw;
				}
			}
		}

		/// <summary>
		/// Handler for DeviceDeselected. It removes SM state, resets the callback flags, records a
		/// WanDevice event type, and signals that WWAN operations are no longer permitted.
		/// </summary>
		internal void DeviceDeselectedCleanup(object sender, TickCountEventArgs e)
		{
			using (new Tracer())
			{
				// to terminate anything which depended on the Wan device...
				SM.Remove();
				// to get ready for possibly new MWan object
				callbacks = CallbackState.None;

				RM.AddWanEventType(EventType.WanDevice);

				//signal shutdown
				CS.OnPermittedWwanOperationsChanged(false);
			}
		}

		internal void CardUnlocked(object sender, FakeableWanEventArgs e)
		{
			using (new Tracer())
			{
				try
				{
					if (IsOutdated(e.TickCount)) return;
					LG.Log(TraceLevel.Info, "======== CardUnlocked");

					// A second unlock is ignored when the SIM settings already show it unlocked,
					// so the resets below run once per unlock.
					if (SimSettings != null && SimSettings.SimLockState == SimLockState.Unlocked)
					{
						LG.Log(TraceLevel.Info, "already unlocked, callback ignored.");
						return;
					}


					// Tick and wall time are recorded together, and the first-query flag is
					// cleared.
					tickCountFirstQueryAvailableNetworksAllowed = TickProvider.GetTickCount();
					timeFirstQueryAvailableNetworksAllowed = DateTime.Now;
					isFirstQueryAvailableNetworksAllowed = false;
					// Clean up PP-Config
					MisaliaSettings.Profile.Sims.PpStat.Clear();


					// Same handling as in CardLocked: the device is marked not fresh, and an empty
					// IMSI gets the "-" placeholder.
					if (CurDev != null)
					{
						LG.Log(TraceLevel.Info, "Mark card as not fresh.");
						CurDev.IsFresh = false;

						if (CurDev.LastIMSI == String.Empty)
						{
							CurDev.LastIMSI = "-";
						}
					}
					requireSimActivationCheck = true;
					GetSimStatus(e.WanEvent);

					networkAvailableEvent = 0;

					// Only the locked bit is cleared; the other callback flags stay as they are.
					callbacks &= ~CallbackState.CardLocked;
				}
				catch (Exception exc)
				{
					LG.Log(TraceLevel.Error, exc, "CardUnlocked");
				}
			}
		}
	}
}
