namespace Galrotro.BusinessLogic
{
	using System;
	using System.Collections.Generic;
	using System.Diagnostics;
	using System.Timers;
	using Galrotro.Base.Contracts;
	using Galrotro.Core.Contracts;
	using Galrotro.Core.Interfaces;
	using Galrotro.Data;
	using Galrotro.DataAccessor;
	using Galrotro.DeviceAccess.Contracts;
	using Galrotro.LogEngine;
	using Galrotro.Platform;

	/// <summary>
	/// Class FirstNSTimeout
	/// </summary>
	internal class FirstNwSearchTimeout : IFirstNwSearchTimeout
	{
		private const L1MobileDeviceAccessChange NetworkWasFound = L1MobileDeviceAccessChange.NetworkInformationChange | L1MobileDeviceAccessChange.NetworkStateChange;

		private const L1MobileDeviceAccessChange StartOrAbandonSacRelevantChanges = L1MobileDeviceAccessChange.DisableReasonChange | L1MobileDeviceAccessChange.NetworkInformationChange |
																L1MobileDeviceAccessChange.NetworkStateChange | L1MobileDeviceAccessChange.SimStatusChange;

		private const L1MobileDeviceAccessChange DeviceOrSimRelevantChanges = L1MobileDeviceAccessChange.DeviceIndicatorChange | L1MobileDeviceAccessChange.ScreenChanges |
																L1MobileDeviceAccessChange.SimIndicatorChange | L1MobileDeviceAccessChange.SimStatusChange;

		/// <summary>
		/// singleton thread lock
		/// </summary>
		private static readonly object singletonLock = new object();

		/// <summary>
		/// instance
		/// </summary>
		private static FirstNwSearchTimeout instance = null;

		/// <summary>
		/// log writer
		/// </summary>
		private readonly Logger logger;

		/// <summary>
		/// mobileCore object
		/// </summary>
		private readonly IMobileCore mobileCore;

		/// <summary>
		/// vpnHandler instance
		/// </summary>
		private readonly IVpnHandler vpnHandler;

		/// <summary>
		/// My timer
		/// </summary>
		private Timer firstNetworkSearchTimer;

		/// <summary>
		/// Field timeout
		/// </summary>
		private uint timeout;

		//Note the device status changed to Disabled from Active, due to SIM Activation
		private bool devDisabled;

		private SacPhase sacState;

		/// <summary>
		/// check the device status when you abandon the SAC
		/// </summary>
		private bool checkWhetherDeviceOrSimChangeCanCauseSacAbandon;

		/// <summary>
		/// Return in case of auto network search after time out
		/// </summary>
		public event MisaliaAction AutoNetworkSearchTimeout;

		/// <summary>
		/// Return in case of device status restricted
		/// </summary>
		public event MisaliaAction DeviceInRestrictedState;

		/// <summary>
		/// Return in case sim activation required
		/// </summary>
		public event MisaliaAction SimActivationRequired;

		/// <summary>
		/// initilization
		/// </summary>
		/// <param name="mobileCore">
		/// mobilecore instance
		/// </param>
		/// <param name="vpnHandler"></param>
		/// <returns>
		/// object of class
		/// </returns>
		internal static FirstNwSearchTimeout GetObject(IMobileCore mobileCore, IVpnHandler vpnHandler)
		{
			// All callers share one instance. The arguments of later calls are ignored once the
			// instance exists.
			lock (singletonLock)
			{
				if (instance == null)
				{
					instance = new FirstNwSearchTimeout(mobileCore, vpnHandler);
				}

				return instance;
			}
		}

		/// <summary>
		/// Constructor to initialize
		/// </summary>
		/// <param name="mobileCore">mobileCore </param>
		/// <param name="vpnHandler"></param>
		private FirstNwSearchTimeout(IMobileCore mobileCore, IVpnHandler vpnHandler)
		{
			if (mobileCore == null)
			{
				throw new ArgumentNullException("mobileCore");
			}
			if (vpnHandler == null)
			{
				throw new ArgumentNullException("vpnHandler");
			}

			using (Tracer tracer = new Tracer())
			{
				try
				{
					this.logger = LoggerProvider.GetKnownLogger(KnownLoggerType.Bl);
					this.mobileCore = mobileCore;
					this.vpnHandler = vpnHandler;
					// The handler is subscribed before the timer is created. An event raised
					// during construction could reach SacAbandon while the timer is still null.
					this.mobileCore.InfoChangedInDeviceAccess += OnInfoChanged;
					this.sacState = SacPhase.NotRunning;

					this.timeout = 0;
					// The setting is in seconds and the timer takes milliseconds. For example, 60
					// gives 60000. A value of 0 makes the Timer constructor throw, and that
					// exception is only logged.
					this.timeout = (uint)(OpcoSettings.Profile.Features.NetworkSearchTimeoutAuto * 1000);

					this.firstNetworkSearchTimer = new Timer(this.timeout);
					this.firstNetworkSearchTimer.Elapsed += new ElapsedEventHandler(SacTimeout);
					// With AutoReset off the timer fires once per SacStart, and SacTimeout never
					// re-arms it.
					this.firstNetworkSearchTimer.AutoReset = false;

					this.checkWhetherDeviceOrSimChangeCanCauseSacAbandon = false;
				}
				catch (Exception exception)
				{
					// The exception is swallowed, so the singleton can still be created with some
					// fields unset.
					this.logger.Log(TraceLevel.Error, exception, "FirstNwSearchTimeout Constructor");
				}
			}
		}

		private enum SacPhase
		{
			Running = 0,
			NotRunning = 1
		}

		private SacPhase SacState
		{
			get
			{
				return this.sacState;
			}

			set
			{
				this.logger.Log(TraceLevel.Info, "sacState: Old={0},new={1}", this.sacState, value);
				this.sacState = value;
			}
		}

		#region Event Handlers

		/// <summary>
		/// Forwards a device access change to the handlers.
		/// </summary>
		private void OnInfoChanged(L1MobileDeviceAccessChange change)
		{
			// Each handler has its own try block, so a failure in one still lets the later
			// handlers see the same change. They run in a fixed order: status, then start/abandon,
			// then gone.
			try
			{
				this.OnDeviceStatusChanged(change);
			}
			catch (Exception exception)
			{
				this.logger.Log(TraceLevel.Error, exception);
			}

			try
			{
				this.StartOrAbandonSac(change);
			}
			catch (Exception exception)
			{
				this.logger.Log(TraceLevel.Error, exception);
			}

			try
			{
				this.OnDeviceOrSimGone(change);
			}
			catch (Exception exception)
			{
				this.logger.Log(TraceLevel.Error, exception);
			}
		}

		/// <summary>
		/// Analyses the change and starts of the SAC.
		/// </summary>
		/// <param name="change">The change.</param>
		private void StartOrAbandonSac(L1MobileDeviceAccessChange change)
		{
			// Return, if the change is irrelevant
			if ((change & FirstNwSearchTimeout.StartOrAbandonSacRelevantChanges) == 0)
			{
				return;
			}

			using (new Tracer("change=" + change))
			{
				// Analyse, if a network was found
				if ((change & NetworkWasFound) != 0)
				{
					if (this.SacState == SacPhase.Running)
					{
						this.logger.Log(TraceLevel.Info, "Network has been found, stop SAC");

						this.SacAbandon();
					}
					else
					{
						this.logger.Log(TraceLevel.Info, "Network has been found, don't start the SAC");
					}
				}
				else
				{
					IL1MobileDeviceInfo deviceInfo = this.mobileCore.DeviceInfoInDeviceAccess;
					if (deviceInfo == null)
					{
						this.logger.Log(TraceLevel.Info, "No mobile device info, return");
						return;
					}

					if ((change & L1MobileDeviceAccessChange.DisableReasonChange) != 0)
					{
						if (deviceInfo.Status == L1DeviceStatus.Disabled)
						{
							this.logger.Log(TraceLevel.Info, "Device is disabled");
							// This flag is only raised here and only cleared in the else branch
							// below. A Disabled status therefore skips the next SAC start,
							// whenever that start comes.
							devDisabled = true;
						}
					}

					if ((change & L1MobileDeviceAccessChange.SimStatusChange) != 0)
					{
						// SIM status is read from mobileCore, not from the change itself. An
						// inaccessible SIM never starts the SAC.
						if (this.mobileCore.SimStatus != L1SimStatus.Accessible)
						{
							this.logger.Log(TraceLevel.Info, "Sim is not accessible, return");
							return;
						}

						if (deviceInfo.Status == L1DeviceStatus.Active)
						{
							// devDisabled set by an earlier DisableReasonChange suppresses exactly
							// one start. It is cleared here so the next Active plus Accessible
							// event starts the SAC again.
							if (!devDisabled)
							{

								this.logger.Log(TraceLevel.Info, "Device is active, SIM Accessible and devDisabled==F; start SAC");

								// Start the timer.
								this.SacStart();
							}
							else
							{
								this.logger.Log(TraceLevel.Info, "Device is active, SIM Accessible and devDisabled=T, don't start SAC");
								devDisabled = false;
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Called when InfoChanged comes from DeviceAccess (if the device was removed from him),
		/// </summary>
		/// <param name="change">The change.</param>
		private void OnDeviceOrSimGone(L1MobileDeviceAccessChange change)
		{
			// This is true only between SacStart and SacCleanup, so device or SIM losses are
			// ignored while no SAC is running.
			if (!this.checkWhetherDeviceOrSimChangeCanCauseSacAbandon)
			{
				return;
			}

			if ((change & DeviceOrSimRelevantChanges) == 0)
			{
				return;
			}

			IL1MobileDeviceInfo deviceInfo = this.mobileCore.DeviceInfoInDeviceAccess;
			L1SimStatus simStatus = this.mobileCore.SimStatus;
			if (deviceInfo != null)
			{
				// A restricted device still counts as present here. Only a missing device, another
				// status or a SIM that is not Accessible ends the SAC.
				if ((deviceInfo.Status == L1DeviceStatus.Active
					|| deviceInfo.Status == L1DeviceStatus.Restricted) &&
					(simStatus == L1SimStatus.Accessible))
				{
					return;
				}
			}

			this.logger.Log(TraceLevel.Info, "SAC: Abandoned because device/SIM is gone.");
			this.SacAbandon();
		}

		/// <summary>
		/// Called when status of the device is changed in device access
		/// </summary>
		/// <param name="change">device access change type</param>
		private void OnDeviceStatusChanged(L1MobileDeviceAccessChange change)
		{
			if ((change & L1MobileDeviceAccessChange.DisableReasonChange) == 0)
			{
				return;
			}

			using (new Tracer("change=" + change))
			{
				IL1MobileDeviceInfo deviceInfo = this.mobileCore.DeviceInfoInDeviceAccess;
				if (deviceInfo == null || deviceInfo.Status != L1DeviceStatus.Restricted)
				{
					return;
				}

				// The restricted-state warning fires only when the VPN indicator is shown and the
				// connection is established.
				if (this.vpnHandler.VpnStatus == VpnIndicator.Shown && this.vpnHandler.VpnConnectionIsEstablished)
				{
					this.ShowMessageRestrictedState();
				}
			}
		}

		/// <summary>
		/// Called when the search for the avilable 
		/// networks has been finished
		/// </summary>
		/// <param name="networks">network count</param>
		private void OnQueryingAvailableNetworksFinished(IEnumerable<Network> networks)
		{
			using (Tracer tracer = new Tracer())
			{
				try
				{
					// Abandon SAC here. This is neccessary to avoid
					// strange situations with MCC: If we had QS, then
					// got QS again but started MCC in the meantime,
					// we now have a finished event instead of the same
					// sequence as before. If wie wouldn't abandon SAC
					// here, we would get an invalid SAC when the network
					// is coming back.
					this.SacAbandon();

					// Return, if the networks is not valid
					List<Network> nws = new List<Network>(networks);
					// An empty result leaves the SAC abandoned and raises no event.
					if (nws.Count < 1)
					{
						return;
					}

					// Refresh the available networks
					int lastOpId = nws[0].OperatorID;
					int bestHomeOpId = 0;
					string nwSearchPlmn = string.Empty;
					this.GetBestHomeOpId(out bestHomeOpId, out nwSearchPlmn);
					// Both sides compare only the first three digits of the operator id, so any
					// PLMN whose country part differs counts as roaming. For example, if the first
					// network is 26202 and the home PLMN is 26201, the prefix 262 matches and this
					// is not roaming.
					bool isRoaming = lastOpId.ToString().Substring(0, 3) != nwSearchPlmn.Substring(0, 3);

					// If roaming, offer the manual search and return
					if (isRoaming)
					{
						this.logger.Log(TraceLevel.Info, "No network,roaming,offer manual nw selection.");
						// Raised without a null check, so a call with no subscribers throws. The
						// exception is then caught and logged below.
						AutoNetworkSearchTimeout();
						return;
					}

					// Stop the network search
					this.mobileCore.StopQueryingAvailableNetworks();
				}
				catch (Exception exception)
				{
					this.logger.Log(TraceLevel.Error, exception, "OnQueryAvailableNetworks");
				}
			}
		}
		#endregion

		/// <summary>
		/// Starts the SAC.
		/// </summary>
		private void SacStart()
		{
			using (Tracer tracer = new Tracer())
			{
				try
				{
					// abandon SAC before, if one is already running. This is
					// neccessary to avoid invalid timeouts
					if (this.sacState == SacPhase.Running)
					{
						this.SacAbandon();
					}

					// Set the state of SAC
					this.sacState = SacPhase.Running;

					// Catch network found and abandon SAC
					//// subscribed for QuerringAvailableNetwork
					this.mobileCore.QueryingAvailableNetworksFinished += OnQueryingAvailableNetworksFinished;

					// Subscribe for the device enabled event
					this.checkWhetherDeviceOrSimChangeCanCauseSacAbandon = true;

					// subscribe for the display timer
					this.firstNetworkSearchTimer.Enabled = true;
				}
				catch (Exception exception)
				{
					this.logger.Log(TraceLevel.Error, exception, "SacStart");
				}
			}
		}

		/// <summary>
		/// Abandons the SAC.
		/// </summary>
		private void SacAbandon()
		{
			// Unsubscribe from the timer
			this.firstNetworkSearchTimer.Enabled = false;

			// Cleanup
			this.sacState = SacPhase.NotRunning;

			this.SacCleanup();
		}

		/// <summary>
		/// When the timeout expires, query the available networks, if Network Name in ConnectionData is empty or limited
		/// </summary>
		/// <param name="sender">sender object</param>
		/// <param name="e">arguments</param>
		private void SacTimeout(object sender, ElapsedEventArgs e)
		{
			using (Tracer tracer = new Tracer())
			{
				try
				{
					// Check if any network is available
					ConnectionData data = mobileCore.ReadMobileConnectionData();

					// Only an empty name or the literal "Limited Service" triggers the query. Any
					// other name counts as being on a network and ends the SAC.
					if (string.IsNullOrEmpty(data.Network) || data.Network.Equals("Limited Service"))
					{
						// Query for available network
						this.logger.Log(TraceLevel.Info, "FirstNwSearchTimeout: Getting operator list.");
						this.logger.Log(TraceLevel.Info, "QueryAvailableNetworks: FirstNwAvailableTimeout");

						// The SAC stays Running after this. It is ended by
						// OnQueryingAvailableNetworksFinished or by a network or device change.
						this.mobileCore.QueryAvailableNetworks();

						return;
					}

					this.SacAbandon();
				}
				catch (Exception exception)
				{
					this.logger.Log(TraceLevel.Error, exception, "SacTimeout");
				}
			}
		}

		/// <summary>
		/// Cleans up this instance.
		/// </summary>
		private void SacCleanup()
		{
			this.mobileCore.QueryingAvailableNetworksFinished -= OnQueryingAvailableNetworksFinished;

			// Unsubscribe for checkWhetherDeviceOrSimChangeCanCauseSacAbandon
			this.checkWhetherDeviceOrSimChangeCanCauseSacAbandon = false;

			this.logger.Log(TraceLevel.Info, "SacCleanup removed OnFirstNetworkAvailableRecd");
		}

		private void GetBestHomeOpId(out int homeOpId, out string homeOpString)
		{
			SimCard simCard = this.mobileCore.CurrentSim;

			// Get the HomeOpId from Sim Only.  Normalize value, if not null.
			string imsi = simCard.IMSI;
			// The order of precedence is SIM HomeOpId, then the first five IMSI digits, then the
			// Opco PLMN. A normalized id of 0 means the SIM gave none.
			OpcoSettings.NormalizeOpcoId(Convert.ToInt32(simCard.HomeOpId), out homeOpId, out homeOpString);
			if (homeOpId != 0)
			{
				this.logger.Log(TraceLevel.Info, "FirstNwAvailableTimeout:cur HomeOpId={0}", homeOpString);
				return;
			}

			if (!string.IsNullOrEmpty(imsi))
			{
				// Take the HomeOpId from the first digits of the IMSI
				homeOpString = imsi.Substring(0, 5);

				homeOpId = Convert.ToInt32(homeOpString);
				this.logger.Log(TraceLevel.Info, "FirstNwAvailableTimeout:HomeOpId from IMSI={0}", homeOpString);
				return;
			}

			// Default to Opco Settings, no value from the Modem/IMSI.
			homeOpString = EnvironmentData.GetInstance().Opco.VF_PLMN;
			homeOpId = Convert.ToInt32(homeOpString);
			this.logger.Log(TraceLevel.Info, "FirstNwAvailableTimeout:HomeOpId from Opco Settings={0}", homeOpString);
		}

		private void ShowMessageRestrictedState()
		{
			if (this.DeviceInRestrictedState != null)
			{
				logger.Log(TraceLevel.Info, "State=Restricted", "ShowMessageRestrictedState");
				DeviceInRestrictedState();
			}
		}
	}
}
