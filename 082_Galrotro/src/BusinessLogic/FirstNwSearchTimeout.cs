/*
 * Watches device-access changes from the mobile core and runs a one-shot search timer once the
 * device is active and its SIM accessible, abandoning it when a network shows up or the device or
 * SIM goes away. When the timer fires with no network or only limited service, it asks the core
 * for the available networks; if the first one reported does not share its first three characters
 * with the home operator, AutoNetworkSearchTimeout is raised so subscribers can offer manual
 * selection. Separately, a device that turns restricted while a VPN connection is up raises
 * DeviceInRestrictedState. The search state lives in sacState, the timer, a subscription and a
 * flag, all set by SacStart and cleared by SacAbandon.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Galrotro.Core.Contracts;
using Galrotro.Core.Interfaces;
using Galrotro.Data;
using Galrotro.DataAccessor;
using Galrotro.DeviceAccess.Contracts;
using Galrotro.LogEngine;
using Galrotro.Platform;

namespace Galrotro.BusinessLogic
{
    /// <summary>
    /// Implementation of the IFirstNwSearchTimeout interface.
    /// </summary>
    internal class FirstNwSearchTimeout : IFirstNwSearchTimeout
    {
        /// <summary>
        /// Any of these flags means a network is present; in StartOrAbandonSac it takes precedence
        /// over every other flag in the same change, stopping a running search or keeping one from
        /// starting.
        /// </summary>
        private const L1MobileDeviceAccessChange NetworkWasFound = L1MobileDeviceAccessChange.NetworkAdded
                                                                   | L1MobileDeviceAccessChange.NetworkCarrierChanged
                                                                   | L1MobileDeviceAccessChange.NetworkSignalStrengthChanged
                                                                   | L1MobileDeviceAccessChange.ConnectionStateChanged;

        /// <summary>
        /// A change carrying none of these flags makes StartOrAbandonSac return before any status
        /// is read.
        /// </summary>
        private const L1MobileDeviceAccessChange StartOrAbandonSacRelevantChanges =
            NetworkWasFound | L1MobileDeviceAccessChange.DeviceStatusChanged | L1MobileDeviceAccessChange.SimStatusChanged;

        /// <summary>
        /// Changes after which a running search rechecks device and SIM status in
        /// OnDeviceOrSimGone.
        /// </summary>
        private const L1MobileDeviceAccessChange DeviceOrSimRelevantChanges =
            L1MobileDeviceAccessChange.DeviceRemoved | L1MobileDeviceAccessChange.DeviceStatusChanged
            | L1MobileDeviceAccessChange.SimStatusChanged | L1MobileDeviceAccessChange.SimRemoved;

        private static readonly object singletonLock = new object();

        private static FirstNwSearchTimeout instance = null;

        private readonly Logger logger;

        private readonly IMobileCore mobileCore;

        private readonly IVpnHandler vpnHandler;

        /// <summary>
        /// One-shot timer (AutoReset is false), so each SacStart leads to at most one SacTimeout
        /// call, none if the search is abandoned first.
        /// </summary>
        private System.Timers.Timer firstNetworkSearchTimer;

        /// <summary>
        /// Timer interval in milliseconds.
        /// </summary>
        private uint timeout;

        private SacPhase sacState;

        /// <summary>
        /// True only between SacStart and SacCleanup, so a lost device or SIM is acted on only
        /// while a search runs.
        /// </summary>
        private bool checkWhetherDeviceOrSimChangeCanCauseSacAbandon;

        /// <summary>
        /// Set when the device reports SwDisabled; it suppresses the next search start once device
        /// and SIM are ready, and is cleared at that point.
        /// </summary>
        private bool devDisabled;

        /// <summary>
        /// Creates the singleton under a lock on the first call; arguments passed on later calls
        /// are ignored and the existing instance is returned.
        /// </summary>
        internal static FirstNwSearchTimeout GetObject(IMobileCore mobileCore, IVpnHandler vpnHandler)
        {
            lock (singletonLock)
            {
                if (instance == null)
                {
                    instance = new FirstNwSearchTimeout(mobileCore, vpnHandler);
                }
            }

            return instance;
        }


        /// <summary>
        /// Null arguments throw before anything else; exceptions raised after that, such as while
        /// reading the settings, are logged instead of thrown.
        /// </summary>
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

            using (var t = new Tracer())
            {
                try
                {
                    logger = LoggerProvider.GetKnownLogger(KnownLoggerType.QuickstartLogfile);

                    this.mobileCore = mobileCore;
                    this.vpnHandler = vpnHandler;

                    // From here on every device-access change reaches OnInfoChanged.
                    this.mobileCore.InfoChangedInDeviceAccess += OnInfoChanged;

                    // Set explicitly because NotRunning is not the enum's default: Running is 0.
                    sacState = SacPhase.NotRunning;
                    // The setting is in seconds; a value of 30, for example, gives 30000 ms.
                    timeout = (uint)(OpcoSettings.Profile.Features.NetworkSearchTimeoutAuto * 1000);
                    firstNetworkSearchTimer = new System.Timers.Timer(timeout);
                    firstNetworkSearchTimer.Elapsed += SacTimeout;
                    // Fires once per enabling; SacStart enables it again for each new search.
                    firstNetworkSearchTimer.AutoReset = false;
                    checkWhetherDeviceOrSimChangeCanCauseSacAbandon = false;
                }
                catch (Exception ex)
                {
                    logger.Log(TraceLevel.Error, ex, "FirstNwSearchTimeout Constructor");
                }
            }
        }

        #region IFirstNwSearchTimeout Members

        /// <summary>
        /// AutoNetworkSearchTimeout is raised if the first network search timeout is elapsed and no network is
        /// found. Subscribers should offer the manual network selection.
        /// </summary>
        public event Action AutoNetworkSearchTimeout;

        /// <summary>
        /// DeviceInRestrictedState is raised if the device is accessible and no network is found and a VPN
        /// connection is active. Subscribers should remove the VPN connection.
        /// </summary>
        public event Action DeviceInRestrictedState;

        /// <summary>
        /// This event indicates that SIM activation is required.
        /// </summary>
        public event Action SimActivationRequired;

        /// <summary>
        /// Passes each change to three handlers in turn, each in its own try block so an exception
        /// in one is logged and the others still run. A search started by StartOrAbandonSac for
        /// this change is then seen by OnDeviceOrSimGone, which finds the device active and the SIM
        /// accessible and lets it continue.
        /// </summary>
        private void OnInfoChanged(L1MobileDeviceAccessChange change)
        {
            try
            {
                OnDeviceStatusChanged(change);
            }
            catch (Exception ex)
            {
                logger.Log(TraceLevel.Error, ex);
            }

            try
            {
                StartOrAbandonSac(change);
            }
            catch (Exception ex)
            {
                logger.Log(TraceLevel.Error, ex);
            }

            try
            {
                OnDeviceOrSimGone(change);
            }
            catch (Exception ex)
            {
                logger.Log(TraceLevel.Error, ex);
            }
        }

        private void StartOrAbandonSac(L1MobileDeviceAccessChange change)
        {
            if ((change & StartOrAbandonSacRelevantChanges) == 0)
            {
                return;
            }

            using (new Tracer("change=" + change))
            {
                // check if a network was found
                if ((change & NetworkWasFound) != 0)
                {
                    // A network found while no search runs only logs; nothing else in this change
                    // is checked.
                    if (SacState == SacPhase.Running)
                    {
                        logger.Log(TraceLevel.Info, "Network has been found, stop SAC");
                        SacAbandon();
                    }
                    else
                    {
                        logger.Log(TraceLevel.Info, "Network has been found, don't start the SAC");
                    }

                    return;
                }

                // check device status
                L1DeviceStatus devStatus = mobileCore.DeviceStatus;
                // Without a known device status nothing is decided, not even the disabled flag.
                if (devStatus == L1DeviceStatus.Unknown)
                {
                    logger.Log(TraceLevel.Info, "No mobile device info, return");
                    return;
                }

                // This path only records the flag; abandoning a search for a disabled device is
                // left to OnDeviceOrSimGone.
                if ((change & L1MobileDeviceAccessChange.DeviceStatusChanged) != 0
                    && devStatus == L1DeviceStatus.SwDisabled)
                {
                    logger.Log(TraceLevel.Info, "Device is disabled");
                    devDisabled = true;
                }

                // A search can only start on a change carrying SimStatusChanged; a device status
                // change alone never starts one.
                if ((change & L1MobileDeviceAccessChange.SimStatusChanged) != 0)
                {
                    // check SIM access point
                    L1SimStatus simStatus = mobileCore.SimStatus;
                    if (simStatus != L1SimStatus.Accessible)
                    {
                        logger.Log(TraceLevel.Info, "Sim is not accessible, return");

                        return;
                    }

                    // device status and sim access point are both fine
                    if (devStatus == L1DeviceStatus.Active)
                    {
                        // Example: the device goes SwDisabled and the flag is set; the next SIM
                        // change with the device Active starts no search and clears the flag, so
                        // the one after that starts a search.
                        if (!devDisabled)
                        {
                            logger.Log(TraceLevel.Info, "Device is active, SIM Accessible and devDisabled==F; start SAC");
                            // Restarts the search if one is already running.
                            SacStart();
                        }
                        else
                        {
                            logger.Log(TraceLevel.Info,
                                "Device is active, SIM Accessible and devDisabled=T, don't start SAC");
                            devDisabled = false;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Abandons a running search unless the device is Active or Restricted and the SIM
        /// Accessible; a SimRemoved change that leaves the SIM status anything but Accessible, for
        /// example, stops the timer.
        /// </summary>
        private void OnDeviceOrSimGone(L1MobileDeviceAccessChange change)
        {
            if (!checkWhetherDeviceOrSimChangeCanCauseSacAbandon)
            {
                return;
            }

            if ((change & DeviceOrSimRelevantChanges) == 0)
            {
                return;
            }

            // ok. One of the relevant changes occured. Now check if we have to
            // abandon the search

            L1DeviceStatus devStatus = mobileCore.DeviceStatus;
            L1SimStatus simStatus = mobileCore.SimStatus;

            if ((devStatus == L1DeviceStatus.Active || devStatus == L1DeviceStatus.Restricted)
                && (simStatus == L1SimStatus.Accessible))
            {
                // this covers all cases for continueing
                return;
            }

            logger.Log(TraceLevel.Info, "SAC: Abandoned because device/SIM is gone.");
            SacAbandon();
        }

        /// <summary>
        /// Acts only when the change includes DeviceStatusChanged and the status now reads
        /// Restricted; the event is raised only if the VPN handler reports VPN on and the
        /// connection is established.
        /// </summary>
        private void OnDeviceStatusChanged(L1MobileDeviceAccessChange change)
        {
            if ((change & L1MobileDeviceAccessChange.DeviceStatusChanged) == 0)
            {
                return;
            }

            using (new Tracer("change=" + change))
            {
                L1DeviceStatus devStatus = mobileCore.DeviceStatus;

                if (devStatus != L1DeviceStatus.Restricted)
                {
                    return;
                }

                // if VPN is ON
                if ((vpnHandler.VpnStatus == VpnIndicator.VpnOn)
                    && vpnHandler.VpnConnectionIsEstablished)
                {
                    ShowMessageRestrictedState(); // raise DeviceInRestrictedState	
                }
            }
        }

        #endregion

        /// <summary>
        /// Reads return the field; writes log the old and new value before storing. SacStart and
        /// SacAbandon write the field directly, without this log.
        /// </summary>
        private SacPhase SacState
        {
            get { return sacState; }
            set
            {
                logger.Log(TraceLevel.Info, "sacState: Old={0},new={1}", sacState, value);
                sacState = value;
            }
        }

        /// <summary>
        /// Handles the result of the network query started after the first network search timeout.
        /// The search is abandoned; if the first network found does not belong to the home country,
        /// the manual network selection is offered, otherwise the querying is stopped.
        /// </summary>
        /// <param name="networks">available networks</param>
        private void OnQueryingAvailableNetworksFinished(IEnumerable<Network> networks)
        {
            using (new Tracer())
            {
                try
                {
                    // Abandoning first also unsubscribes this handler, so each search handles at
                    // most one result until SacStart subscribes again.
                    SacAbandon();

                    // Copied into a list so it can be counted and indexed; an empty result ends
                    // the search without raising anything.
                    var nws = new List<Network>(networks);

                    if (nws.Count < 1)
                    {
                        return;
                    }

                    // determine the HPLMN
                    int id = nws[0].OperatorID;

                    int opId;
                    string opString;
                    // Only the first network in the list is compared with the home operator.
                    GetBestHomeOpId(out opId, out opString);

                    // Compares the first three characters of the first network's operator ID with
                    // those of the home operator string. Example: ID 12345 gives "123" and home
                    // "12399" also gives "123", so querying stops; a home of "45601" would raise
                    // AutoNetworkSearchTimeout instead.
                    if (id.ToString().Substring(0, 3) != opString.Substring(0, 3))
                    {
                        logger.Log(TraceLevel.Info, "No network,roaming,offer manual nw selection.");
                        // Raised only when someone has subscribed.
                        if (AutoNetworkSearchTimeout != null)
                        {
                            AutoNetworkSearchTimeout();
                        }
                    }
                    else
                    {
                        // Same leading digits as the home operator: no manual selection is offered
                        // and the query is stopped.
                        mobileCore.StopQueryingAvailableNetworks();
                    }
                }
                catch (Exception ex)
                {
                    logger.Log(TraceLevel.Error, ex, "OnQueryAvailableNetworks");
                }
            }
        }

        private void SacStart()
        {
            using (new Tracer())
            {
                try
                {
                    // a running search is abandoned first, so it starts anew
                    if (sacState == SacPhase.Running)
                    {
                        // Abandoning first unsubscribes the result handler, so the subscription
                        // below is never added twice, and turns the timer off, so enabling it
                        // again restarts the full interval.
                        SacAbandon();
                    }

                    sacState = SacPhase.Running;

                    // The result of the query started in SacTimeout arrives through this
                    // subscription.
                    mobileCore.QueryingAvailableNetworksFinished += OnQueryingAvailableNetworksFinished;

                    checkWhetherDeviceOrSimChangeCanCauseSacAbandon = true;

                    firstNetworkSearchTimer.Enabled = true;
                }
                catch (Exception ex)
                {
                    logger.Log(TraceLevel.Error, ex, "SacStart");
                }
            }
        }

        private void SacAbandon()
        {
            // Timer off first so no further timeout starts, then state and cleanup. With no search
            // running it just repeats these steps; removing a handler that is not subscribed
            // leaves the event unchanged.
            firstNetworkSearchTimer.Enabled = false;
            sacState = SacPhase.NotRunning;
            SacCleanup();
        }

        /// <summary>
        /// System.Timers.Timer raises Elapsed on a thread-pool thread when no SynchronizingObject
        /// is set, as here, so this runs apart from the device-access change handlers.
        /// </summary>
        private void SacTimeout(Object sender, System.Timers.ElapsedEventArgs e)
        {
            using (new Tracer())
            {
                try
                {
                    ConnectionData data = mobileCore.ReadMobileConnectionData();

                    // An empty network name or the literal "Limited Service" counts as no network
                    // and starts the query; any other name ends the search.
                    if (String.IsNullOrEmpty(data.Network) || data.Network == "Limited Service")
                    {
                        logger.Log(TraceLevel.Info, "FirstNwSearchTimeout: Getting operator list.");

                        logger.Log(TraceLevel.Info, "QueryAvailableNetworks: FirstNwAvailableTimeout");

                        // The result comes back through OnQueryingAvailableNetworksFinished; the
                        // search stays marked running until then.
                        mobileCore.QueryAvailableNetworks();
                    }
                    else
                    {
                        SacAbandon();
                    }
                }
                catch (Exception ex)
                {
                    logger.Log(TraceLevel.Error, ex, "SacTimeout");
                }
            }
        }

        private void SacCleanup()
        {
            // Undoes the subscription and the abandon-check flag set in SacStart.
            mobileCore.QueryingAvailableNetworksFinished -= OnQueryingAvailableNetworksFinished;

            checkWhetherDeviceOrSimChangeCanCauseSacAbandon = false;

            logger.Log(TraceLevel.Info, "SacCleanup removed OnFirstNetworkAvailableRecd");
        }

        /// <summary>
        /// Picks the home operator from three sources in order: the SIM's home operator ID
        /// normalized through OpcoSettings when that gives a non-zero ID, else the first five
        /// characters of the IMSI, else the PLMN from the environment's operator data. Example: a
        /// zero normalized ID and an IMSI beginning 12345 give homeOpString "12345" and homeOpId
        /// 12345.
        /// </summary>
        private void GetBestHomeOpId(out int homeOpId, out string homeOpString)
        {
            IL2CoreSimInfo simInfo = mobileCore.CurrentSimInfo;
            string imsi = simInfo.Imsi;

            OpcoSettings.NormalizeOpcoId(Convert.ToInt32(simInfo.HomeOperatorId), out homeOpId, out homeOpString);

            if (homeOpId != 0)
            {
                logger.Log(TraceLevel.Info, "FirstNwAvailableTimeout:cur HomeOpId={0}", homeOpString);
            }
            else if (!String.IsNullOrEmpty(imsi))
            {
                homeOpString = imsi.Substring(0, 5);
                homeOpId = Convert.ToInt32(homeOpString);

                logger.Log(TraceLevel.Info, "FirstNwAvailableTimeout:HomeOpId from IMSI={0}", homeOpString);
            }
            else
            {
                homeOpString = EnvironmentData.GetInstance().Opco.VF_PLMN;
                homeOpId = Convert.ToInt32(homeOpString);

                logger.Log(TraceLevel.Info, "FirstNwAvailableTimeout:HomeOpId from Opco Settings={0}", homeOpString);
            }
        }

        /// <summary>
        /// Raises DeviceInRestrictedState only when it has subscribers.
        /// </summary>
        private void ShowMessageRestrictedState() // raise DeviceInRestrictedState
        {
            if (DeviceInRestrictedState != null)
            {
                logger.Log(TraceLevel.Info, "State=Restricted", "ShowMessageRestrictedState");
                DeviceInRestrictedState();
            }
        }

        /// <summary>
        /// Running is 0, so a field that was never assigned reads as Running.
        /// </summary>
        private enum SacPhase
        {
            Running = 0,
            NotRunning = 1
        }
    }
}
