/*
 * Keeps one mobile connection state for the parent MobileCore and turns device, SIM, network and
 * connection reports into that state. Every state change goes through SetConnectionState, which
 * adjusts the state to the device status, ignores repeats, starts timers and raises the
 * connection-established and state-change notifications. Manual operator selection runs in two
 * phases, first the operator and then the radio access preference. Those phases and standalone
 * preference changes are coordinated through flags on networkAndConnectionCore, shared under
 * parent.informationLock. After a connection is established, a one-shot timer can reapply the
 * profile's IP and DNS settings every 500 ms until checks pass or the attempt limit is reached,
 * while readers get cloned connection data and read-and-clear event flags.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using Galrotro.Base.Contracts;
using Galrotro.Common;
using Galrotro.Core.Contracts;
using Galrotro.Core.Interfaces;
using Galrotro.DataAccessor;
using Galrotro.Data;
using Galrotro.DeviceAccess.Contracts;
using Galrotro.LogEngine;
using Galrotro.Mondrian;
using Galrotro.Platform;
using Utilities = Galrotro.Platform.Utilities;

namespace Galrotro.Core.Internals.MobileCore
{
    /// <summary>
    /// Needs a non-null MobileCore. Most reads and writes of the parent's shared flags in this
    /// class happen while holding parent.informationLock. The readers ReadMobileConnectionData and
    /// ReadEventData take that same lock to snapshot connectionData, exceptions and eventData.
    /// </summary>
    internal class MobileCoreOnJalnetia
    {
        /// <summary>
        /// The value is in milliseconds, so 200000 means 200 seconds. It is used as a one-shot due
        /// time. If the state is still a searching state when it fires, SearchingForNetworkEnded
        /// falls back to automatic operator selection.
        /// </summary>
        private const int SearchingForNetworkTimerInterval = 200000;        

        private readonly Logger logger;
        /// <summary>
        /// Errors gathered here wait for the next ReadEventData, which hands them out, empties the
        /// list and sets the Error flag.
        /// </summary>
        private readonly List<Exception> exceptions;
        private readonly MobileCore parent;
        private readonly ConnectionData connectionData;
        private readonly EventData eventData;
        /// <summary>
        /// This is the tick count taken when Connected is entered. ReadMobileConnectionData turns
        /// it into Duration in seconds for a connected snapshot.
        /// </summary>
        private long connectionStartTick;
        /// <summary>
        /// Holds a radio access preference that was requested while the SIM was not accessible.
        /// UpdateConnectionStateFromSimInfo applies it once the SIM reports Unlocked from a
        /// pre-network state.
        /// </summary>
        private PreferredWanConnection pendingRatPreferrenceOnUnlockedSim;
        /// <summary>
        /// A one-shot timer that is re-armed each time SetConnectionState enters
        /// SearchingForNetwork or SearchingForPreferedNetwork.
        /// </summary>
        private readonly Timer searchingForNetworkTimer;

        /// <summary>
        /// Counts NIC setting attempts made once the adapter is ready. IsSettingNicDataSuccessful
        /// gives up checking once the count exceeds 60.
        /// </summary>
        private int settingNicDataCounter;
        private readonly Timer settingNicDataTimer;
        /// <summary>
        /// Each of these verification flags starts true when the profile does not ask for a manual
        /// value, so that check is treated as already passed.
        /// </summary>
        private bool settingNicDataIpOk;
        private string settingNicDataIpToSet;
        private bool settingNicDataIsDnsOk;
        /// <summary>
        /// Holds two entries: index 0 is the primary DNS and index 1 is the secondary DNS, matched
        /// against the adapter by IsDnsOk.
        /// </summary>
        private string[] settingNicDataDnsToSet;
        /// <summary>
        /// A lock separate from informationLock, used only to serialize SettingNicDataTimerTick
        /// runs.
        /// </summary>
        private readonly object settingNicDataLock;
        /// <summary>
        /// Set while a radio access preference change is in flight. Further requests are ignored
        /// during that time, and ReadMobileConnectionData reports SearchingForNetwork instead of
        /// the stored state.
        /// </summary>
        private bool ratPreferenceIsBeingChanged;

        /// <summary>
        /// Disconnected becomes NetworkIsReady, so a dropped data connection reports the network as
        /// still usable. Any value not listed yields Error.
        /// </summary>
        internal State ConnectionStateToState(L1ConnectionState jalnetiaState)
        {            
            switch (jalnetiaState)
            {
                case L1ConnectionState.Connected: return State.Connected;
                case L1ConnectionState.Disconnecting: return State.Disconnecting;
                case L1ConnectionState.Connecting: return State.Connecting;
                case L1ConnectionState.Disconnected: return State.NetworkIsReady;
                default: return State.Error;
            }
        }

        /// <summary>
        /// Only two outcomes change the state: no devices gives NoHardware, and devices without
        /// device info gives NoDevice. When both exist, the current state is left as it is.
        /// </summary>
        internal void UpdateConnectionStateFromSupportedDevices(bool noDevicesExist, bool deviceInfoExists)
        {
            if (noDevicesExist)
            {
                SetConnectionState("UpdateConnectionStateFromSupportedDevices", State.NoHardware);
            }
            else if (!deviceInfoExists)
            {
                SetConnectionState("UpdateConnectionStateFromSupportedDevices", State.NoDevice);
            }
        }

        /// <summary>
        /// Handles the result of phase one of manual operator selection while holding
        /// informationLock. Success continues into the radio access phase, or finishes if no
        /// preference is wanted. Failure ends the manual selection and queues a
        /// SelectingOperatorFailed exception for ReadEventData. Monitor.Enter with a ref flag lets
        /// the finally block release the lock only if it was actually taken.
        /// </summary>
        internal void OnSelectingOperatorFinished(bool success)
        {
            bool lockTaken = false;

            try
            {
                Monitor.Enter(parent.informationLock, ref lockTaken);

                if (success)
                {
                    SomPhase1IsFinishedWithSuccess("MobileCoreOnJalnetia.OnSelectingOperatorFinished", false);
                }
                else
                {
                    // These undo the manual-selection markers that SelectOperatorManually set
                    // before it issued the operator request.
                    parent.networkAndConnectionCore.OperatorIsBeingSelectedManually = false;
                    parent.networkAndConnectionCore.WantedPlmnForSom = 0;
                    UpdateConnectionStateFromSelectingOperatorFailed();
                    exceptions.Add(new QualaliaException(MessageID.SelectingOperatorFailed));
                }
            }
            finally
            {
                if (lockTaken)
                {
                    Monitor.Exit(parent.informationLock);
                }
            }
        }

        /// <summary>
        /// Only a pending preferred-network search falls back to a general search, which re-arms
        /// the 200-second timer. Any other current state, for example Connected, stays unchanged.
        /// </summary>
        private void UpdateConnectionStateFromSelectingOperatorFailed()
        {
            if (connectionData.ConnectionState == State.SearchingForPreferedNetwork)
            {
                SetConnectionState("OnSelectingOperatorFailed", State.SearchingForNetwork);
            }
        }

        /// <summary>
        /// Ends both kinds of radio access change. It clears the standalone request flags and the
        /// phase-two manual-selection flags under informationLock, including any deferred
        /// SIM-unlock preference. The notification to sdkAndDeviceCore is queued afterwards. Errors
        /// are logged, not thrown.
        /// </summary>
        internal void OnSelectingRatPreferenceFinishedDefault(PreferredWanConnection ratPreference)
        {
            bool lockTaken = false;
            try
            {
                try
                {
                    Monitor.Enter(parent.informationLock, ref lockTaken);

                    ratPreferenceIsBeingChanged = false;
                    parent.networkAndConnectionCore.CurrentRatPreferenceIsBeingSet = false;
                    parent.networkAndConnectionCore.WantedRatPreferenceForScrp = PreferredWanConnection.None;
                    pendingRatPreferrenceOnUnlockedSim = PreferredWanConnection.None;
                    
                    parent.networkAndConnectionCore.SomPhase2IsBeingDone = false;
                    parent.networkAndConnectionCore.OperatorIsBeingSelectedManually = false;
                    parent.networkAndConnectionCore.WantedPlmnForSom = 0;
                }
                finally
                {
                    if (lockTaken)
                    {
                        Monitor.Exit(parent.informationLock);
                    }
                }

                // Queued on the thread pool after the lock is released, so the notification runs
                // outside informationLock and does not hold up the caller. The new preference is
                // captured by the closure.
                ThreadPool.QueueUserWorkItem(param =>
                    {
                        parent.sdkAndDeviceCore.OnRatPreferenceChanged(ratPreference);
                    });
            }
           catch (Exception ex)
            {
                logger.Log(TraceLevel.Error, ex);
            }
        }

        /// <summary>
        /// Only a missing device (NoHardware) or an active flag that has just changed to inactive
        /// (DeviceDisabled) changes the state. A device turning active again sets nothing here.
        /// </summary>
        internal void UpdateConnectionStateFromDeviceInfo(bool deviceExists, bool deviceIsActive,
                                                          bool deviceIsActiveIsChanged)
        {
            const TraceLevel level = TraceLevel.Verbose;
            logger.Log(level,
                        "{0}: deviceExists={1}; deviceIsActive={2}; deviceIsActiveIsChanged={3}",
                        "MobileCoreOnJalnetia.UpdateConnectionStateFromDeviceInfo",
                        deviceExists.ToString(),
                        deviceIsActive.ToString(),
                        deviceIsActiveIsChanged.ToString()
                        );

            if (!deviceExists)
            {
                SetConnectionState("UpdateConnectionStateFromDeviceInfo", State.NoHardware);
            }
            else if (deviceIsActiveIsChanged && !deviceIsActive)
            {
                SetConnectionState("UpdateConnectionStateFromDeviceInfo", State.DeviceDisabled);
            }
        }

        /// <summary>
        /// Maps SIM presence and status to a state. A missing SIM gives NoSim. Locked and
        /// PukRequired both give SimLocked, so a switch between those two changes nothing. Unlocked
        /// moves to SearchingForNetwork only from a pre-network state. For example, previous
        /// SimLocked with status Unlocked becomes SearchingForNetwork, which also arms the search
        /// timer.
        /// </summary>
        internal void UpdateConnectionStateFromSimInfo(bool simExists, L1SimStatus status)
        {
            logger.Log(TraceLevel.Verbose, "UpdateConnectionStateFromSimInfo(0): enter;");
            State previousState = connectionData.ConnectionState;
            logger.Log(TraceLevel.Verbose, "UpdateConnectionStateFromSimInfo(1): previousState = {0}", previousState);

            if (!simExists)
            {
                if (previousState == State.NoSim)
                {
                    logger.Log(TraceLevel.Verbose, "UpdateConnectionStateFromSimInfo(3): SIM was missing - and it is still missing");
                    logger.Log(TraceLevel.Verbose, "UpdateConnectionStateFromSimInfo(3): exit => no state change");
                    // no state change required
                    return;
                }

                logger.Log(TraceLevel.Verbose, "UpdateConnectionStateFromSimInfo(4): There is no SIM");
                SetConnectionState("UpdateConnectionStateFromSimInfo", State.NoSim);
                logger.Log(TraceLevel.Verbose, "UpdateConnectionStateFromSimInfo(5): exit => current state = {0}", connectionData.ConnectionState);
                return;
            }

            switch (status)
            {
                case L1SimStatus.Locked:
                    if (previousState == State.SimLocked)
                    {
                        logger.Log(TraceLevel.Verbose, "UpdateConnectionStateFromSimInfo(6): PIN was required - and it is still required");
                        logger.Log(TraceLevel.Verbose, "UpdateConnectionStateFromSimInfo(6): exit => no state change");
                        // no state change required
                        return;
                    }

                    logger.Log(TraceLevel.Verbose, "UpdateConnectionStateFromSimInfo(7): PIN is required");
                    SetConnectionState("UpdateConnectionStateFromSimInfo(8)", State.SimLocked);
                    break;

                case L1SimStatus.PukRequired:
                    if (previousState == State.SimLocked)
                    {
                        logger.Log(TraceLevel.Verbose, "UpdateConnectionStateFromSimInfo(9): PUK was required - and it is still required");
                        logger.Log(TraceLevel.Verbose, "UpdateConnectionStateFromSimInfo(9): exit => no state change");
                        // no state change required
                        return;
                    }
                    
                    SetConnectionState("UpdateConnectionStateFromSimInfo(10)", State.SimLocked);
                    logger.Log(TraceLevel.Verbose, "UpdateConnectionStateFromSimInfo(11): exit => PUK is required");
                    break;

                case L1SimStatus.Unlocked:
                    // These are the states that come before the SIM is usable. From a network or
                    // connection state such as Connected, an Unlocked report leaves the state
                    // alone.
                    if (previousState == State.NotDefined || previousState == State.NoHardware ||
                        previousState == State.NoSim || previousState == State.SimLocked || 
                        previousState == State.NoConnection || previousState == State.NoDevice ||
                        previousState == State.DeviceDisabled )
                    {
                        logger.Log(TraceLevel.Verbose, "UpdateConnectionStateFromSimInfo(12): SIM is unlocked - searching for network");
                        SetConnectionState("UpdateConnectionStateFromSimInfo(13)", State.SearchingForNetwork);

                        // Applies the preference deferred while the SIM was inaccessible.
                        // SetSelectedRadioAccessTechnology re-checks SIM access and stores the
                        // preference again if it is still blocked. After construction, only
                        // OnSelectingRatPreferenceFinishedDefault resets this field to None.
                        if (pendingRatPreferrenceOnUnlockedSim != PreferredWanConnection.None)
                        {
                            SetSelectedRadioAccessTechnology(pendingRatPreferrenceOnUnlockedSim);
                        }
                    }
                    else
                    {
                        logger.Log(TraceLevel.Verbose, "UpdateConnectionStateFromSimInfo(14): SIM was unlocked - and it is still unlocked");
                        logger.Log(TraceLevel.Verbose, "UpdateConnectionStateFromSimInfo(14): exit => no state change");
                        // no state change required
                    }
                    break;

                // SimPermanent and SimNetworkLocked are stored, but
                // AsyncInvokeOnMobileConStateChange does not forward them to listeners.
                case L1SimStatus.Permanent:
                    logger.Log(TraceLevel.Verbose, "UpdateConnectionStateFromSimInfo(15): SIM is blocked ");
                    SetConnectionState("UpdateConnectionStateFromSimInfo(16)", State.SimPermanent);
                    break;

                case L1SimStatus.NetworkLocked:
                    logger.Log(TraceLevel.Verbose, "UpdateConnectionStateFromSimInfo: device is SIM locked");
                    SetConnectionState("UpdateConnectionStateFromSimInfo", State.SimNetworkLocked);
                    break;

                // Any other SIM status keeps the current state.
                default:
                    logger.Log(TraceLevel.Verbose, "UpdateConnectionStateFromSimInfo(17): SIM status = {0}", status);
                    logger.Log(TraceLevel.Verbose, "UpdateConnectionStateFromSimInfo(18): exit => no state change");
                    break;
            }
        }

        /// <summary>
        /// Staying in these states skips SetConnectionState, so a search or disabled state is not
        /// replaced. Any other state moves to SearchingForNetwork, and that transition arms the
        /// 200-second timer.
        /// </summary>
        internal void UpdateConnectionStateWhenNoNetwork()
        {
            State currentState = connectionData.ConnectionState;
            switch (currentState)
            {
                case State.SearchingForNetwork:
                case State.SearchingForPreferedNetwork:
                case State.SearchingForPossibleNetworks:
                case State.DeviceDisabled:
                case State.SoftwareDisabled:
                    // do nothing - just wait till we have a network or a timeout
                    break;

                default:
                    logger.Log(TraceLevel.Verbose, "We are searching for network");
                    SetConnectionState("UpdateConnectionStateWhenNoNetwork", State.SearchingForNetwork);
                    break;
            }
        }

        /// <summary>
        /// Bearer and CarrierID are refreshed from networkAndConnectionCore even when networkInfo
        /// is null. With null info, the network name is cleared only if the network is not ready;
        /// otherwise the last name is kept. The profile name for the carrier id wins over the name
        /// the network reports.
        /// </summary>
        internal void UpdateCoreDataFromNetworkInfo(IL1MobileNetworkInfo networkInfo, bool networkIsReady)
        {            
            connectionData.Bearer = parent.networkAndConnectionCore.NetworkRadioAccessTechnology;

            int carrierId = parent.networkAndConnectionCore.NetworkCarrierId;
            connectionData.CarrierID = carrierId;

            if (networkInfo == null)
            {
                if (!networkIsReady)
                {
                    connectionData.Network = string.Empty;
                }
                return;
            }

            string name = GetNetworkNameFromCarrierId(carrierId);
            if (string.IsNullOrEmpty(name))
            {
                name = networkInfo.Name;
            }
            connectionData.Network = name;
        }

        /// <summary>
        /// A carrierId of zero or less skips the profile lookup and returns an empty string. For
        /// example, 0 returns an empty string and logs "not found".
        /// </summary>
        internal string GetNetworkNameFromCarrierId(int carrierId)
        {
            string operatorName = string.Empty;                        
            if (carrierId > 0)
            {
                operatorName = ProfilesData.GetNetworkName(carrierId);
            }
            
            if (!string.IsNullOrEmpty(operatorName))
            {
                logger.Log(TraceLevel.Verbose, "GetNetworkNameFromCarrierId: {0} -> {1} (partner)",
                            carrierId.ToString(), operatorName);                
            }
            else
            {
                logger.Log(TraceLevel.Verbose, "GetNetworkNameFromCarrierId: {0} -> not found", carrierId.ToString());                
            }

            return operatorName;
        }

        /// <summary>
        /// The pending flag is cleared only when no connection exists. With a connection, it stays
        /// set until OnSelectingRatPreferenceFinishedDefault or a refused request clears it.
        /// </summary>
        internal void ResetSelectingRadioAccessTechnologyPending(bool connectionExists)
        {
            logger.Log(TraceLevel.Verbose, "MobileCoreOnJalnetia.ResetSelectingRadioAccessTechnologyPending");

            if (!connectionExists)
            {                    
                ratPreferenceIsBeingChanged = false;
            }
        }

        /// <summary>
        /// Clears the connection data, queued exceptions and pending event flags. The radio access
        /// flags, the deferred preference and the NIC retry fields are left untouched.
        /// </summary>
        internal void ResetData()
        {
            logger.Log(TraceLevel.Verbose, "ResetData()");
            connectionData.Reset();
            exceptions.Clear();
            eventData.EventState = EventType.None;
        }

        /// <summary>
        /// Without a connection, a network that is not ready leaves the state to the other
        /// updaters, and a ready network gives NetworkIsReady. With a connection, the mapped device
        /// state is used. This early equality check compares the unadjusted state;
        /// SetConnectionState compares again after the device-status correction.
        /// </summary>
        internal void UpdateConnectionStateFromConnectionInfo(bool networkIsReady, bool connectionExists)
        {
            logger.Log(TraceLevel.Verbose, "MobileCoreOnJalnetia.UpdateConnectionStateFromConnectionInfo");

            // If connectionExists == false then state should be the same as networkIsReady
            // if connectionExists == true them state might depend on other flags            
            State previousState = connectionData.ConnectionState;            

            if (!connectionExists)
            {                                
                if (!networkIsReady)
                {
                    logger.Log(TraceLevel.Verbose, "Network is not ready - of course connection as well");
                    return;
                }

                logger.Log(TraceLevel.Verbose, "Connection state is reset");
                SetConnectionState("UpdateConnectionStateFromConnectionInfo", State.NetworkIsReady);
            }
            else
            {                
                L1ConnectionState jalnetiaState = parent.networkAndConnectionCore.ConnectionState;                
                State newState = ConnectionStateToState(jalnetiaState);                
                if (previousState == newState)
                {
                    return;
                }

                SetConnectionState("UpdateConnectionStateFromConnectionInfo", newState);
            }
        }

        /// <summary>
        /// Device status overrides the requested state. For example, Connected while the status is
        /// HwDisabled becomes HardwareDisabled. With SwDisabled, only DeviceDisabled and
        /// DeviceIsReady pass through, so enabling can still report ready; anything else becomes
        /// DeviceDisabled. With no device, or any other status, the state is unchanged.
        /// </summary>
        private State CalculateNewConnectionState(State newState)
        {
            var deviceExists = parent.sdkAndDeviceCore.DeviceExists;
            L1DeviceStatus deviceStatus = parent.sdkAndDeviceCore.DeviceStatus;

            if (deviceExists)
            {
                switch (deviceStatus)
                {
                    case L1DeviceStatus.HwDisabled:
                        if (newState != State.HardwareDisabled)
                        {
                            logger.Log(TraceLevel.Warning,
                                        "{0}: new state is corrected from {1} to HardwareDisabled.",
                                        "CalculateNewConnectionState",
                                        newState.ToString());
                            newState = State.HardwareDisabled;
                        }
                        break;
                    case L1DeviceStatus.SwDisabled:
                        if (newState != State.DeviceDisabled && newState != State.DeviceIsReady)
                        {
                            logger.Log(TraceLevel.Warning,
                                        "{0}: new state is corrected from {1} to DeviceDisabled.",
                                        "CalculateNewConnectionState",
                                        newState.ToString());
                            newState = State.DeviceDisabled;
                        }
                        break;
                }
            }

            return newState;
        }

        /// <summary>
        /// This is the single place where the stored state changes. It corrects the state for
        /// device status and returns when nothing changes, so repeats raise no events. It runs the
        /// side effects for entering Connected or a search, stores the new state, and then notifies
        /// listeners. Exceptions are logged rather than thrown, so callers holding locks carry on.
        /// </summary>
        private void SetConnectionState(string functionName, State newState)
        {
            // The using statement wraps the whole try block. The Tracer is therefore disposed on
            // every exit, including the early return for an unchanged state.
            using (new Galrotro.LogEngine.Tracer("functionName=" + functionName + ";"
                                                + "newState=" + newState.ToString()))
            try
            {
                State previousState = connectionData.ConnectionState;
                newState = CalculateNewConnectionState(newState);                                
                if (previousState == newState)
                {
                    return;
                }
                
                logger.Log(TraceLevel.Info,
                            "{0}: state change from {1} to {2}",
                            functionName,
                            previousState.ToString(),
                            newState.ToString()
                            );

                var sendConnectionEstablishedEvent = false;
                // Connection setup work runs only when Connected is entered from a state other
                // than Connected.
                if (newState == State.Connected && previousState != State.Connected)
                {
                    logger.Log(TraceLevel.Verbose, "Connection is established");
                    // The wall-clock time is stored in connectionData. The tick count is kept
                    // separately for the Duration that ReadMobileConnectionData computes.
                    connectionData.ConnectionStarted = DateTime.Now;
                    connectionStartTick = TickProvider.GetTickCount();
                    sendConnectionEstablishedEvent = true;
                    // NIC settings are reapplied only when the selected library is not quickstart,
                    // and only when elevated rights are used or the current profile asks for a
                    // manual IPv6 address or DNS.
                    var selectedLibrIsQuickstart = parent.sdkAndDeviceCore.SelectedLibraryIsQuickstart;
                    if (!selectedLibrIsQuickstart)
                    {
                        var ratedProfile = ProfilesData.Current;
                        var profileHasManualIpv6 = ratedProfile.UseManualDNSv6 || ratedProfile.UseManualIpv6Address;
                        bool elevatedRightsIsUse;
                        // Monitor locks are re-entrant, so this works whether or not the caller
                        // already holds informationLock.
                        lock (parent.informationLock)
                        {
                            elevatedRightsIsUse = parent.sdkAndDeviceCore.ElevatedRightsForConnecting;
                        }

                        if (elevatedRightsIsUse || profileHasManualIpv6)
                        {
                            StartSettingNicData();
                        }
                    }
                }
                else if (newState == State.SearchingForNetwork
                        || newState == State.SearchingForPreferedNetwork
                        )
                {
                    // Entering either search state arms the one-shot timer. Entering again after
                    // another state restarts the full 200-second countdown.
                    TriggerSearchingForNetworkTimer();
                }

                // The state is stored before both notifications, so handlers that read it see the
                // new value.
                connectionData.ConnectionState = newState;
                if (sendConnectionEstablishedEvent)
                {
                    // Runs synchronously on the calling thread, possibly while the caller still
                    // holds informationLock. The state-change notification that follows is
                    // asynchronous.
                    SyncInvokeConnectionEstablished();
                }
                AsyncInvokeOnMobileConStateChange(newState);
                logger.Log(TraceLevel.Info, "SendOnMobileConStateChangeEvent done.");
            }
            catch (Exception ex)
            {
                logger.Log(TraceLevel.Error, ex, "SetConnectionState");
            }
        }

        /// <summary>
        /// Takes roaming, cell id and LAC under informationLock. Bearer and PLMN come from
        /// connectionData as last set by UpdateCoreDataFromNetworkInfo, and the tick is taken at
        /// the moment of the call.
        /// </summary>
        private void SyncInvokeConnectionEstablished()
        {
            bool networkRoaming;
            string lac;
            string cellId;
            lock (parent.informationLock)
            {
                networkRoaming = parent.networkAndConnectionCore.NetworkRoaming;
                cellId = parent.networkAndConnectionCore.NetworkCellId;
                lac = parent.networkAndConnectionCore.NetworkLac;
            }

            ConnectionType connectionType = connectionData.Bearer;
            int plmn = connectionData.CarrierID;
            long connectionEstablisheTick = TickProvider.GetTickCount();
            var connectionEstablishedInfo = new ConnectionEstablishedInfo(connectionEstablisheTick, connectionType, networkRoaming, plmn, lac, cellId);
            parent.OnConnectionEstablished(connectionEstablishedInfo);
        }

        /// <summary>
        /// This is the timer callback, running on a thread-pool thread under informationLock. If
        /// the state has left both search states in the meantime, it does nothing. Otherwise it
        /// requests automatic operator selection and moves to SearchingForPossibleNetworks, which
        /// does not re-arm the timer. Exceptions are logged because an unhandled one in a timer
        /// callback would end the process.
        /// </summary>
        private void SearchingForNetworkEnded(object ignored)
        {           
            try
            {
                var lockTaken = false;
                try
                {
                    Monitor.Enter(parent.informationLock, ref lockTaken);

                    if ((connectionData.ConnectionState != State.SearchingForNetwork) &&
                        (connectionData.ConnectionState != State.SearchingForPreferedNetwork))
                    {
                        logger.Log(TraceLevel.Verbose, "Searching for network has expired");
                        return;
                    }

                    logger.Log(TraceLevel.Verbose, "Searching for network is finished -> we have no network");
                    parent.networkAndConnectionCore.SelectOperatorAutomatically();
                    SetConnectionState("SearchingForNetworkEnded", State.SearchingForPossibleNetworks);
                }
                finally
                {
                    if (lockTaken)
                    {
                        Monitor.Exit(parent.informationLock);
                    }
                }

            }
            catch (Exception ex)
            {
                logger.Log(TraceLevel.Error, ex);
            }
        }
        
        private void TriggerSearchingForNetworkTimer()
        {
            // Passing Timeout.Infinite as the period makes the timer fire once, 200 seconds from
            // now.
            searchingForNetworkTimer.Change(SearchingForNetworkTimerInterval, Timeout.Infinite);
        }

        /// <summary>
        /// Reads the current preference, and whether the network is already on the wanted PLMN,
        /// under informationLock. If the network is on that PLMN and no preference change is
        /// needed, it only flags ConnectSucceeded. Otherwise it marks a manual selection and shows
        /// SearchingForPreferedNetwork. It then either asks the device for the operator, or skips
        /// straight to the preference phase. For example, with plmn 12345, current carrier 12345
        /// and wanted None, there is no action.
        /// </summary>
        internal void SelectOperatorManually(int plmn, PreferredWanConnection wantedRatPreference)
        {
            var wantedPlmn = plmn;

            PreferredWanConnection selectedRatPreference;
            bool connectionExists;
            var informationLockTaken = false;
            try
            {
                Monitor.Enter(parent.informationLock, ref informationLockTaken);
                selectedRatPreference = parent.networkAndConnectionCore.SelectedRatPreference;
                connectionExists = parent.networkAndConnectionCore.NetworkExists &&
                                   parent.networkAndConnectionCore.NetworkCarrierId == wantedPlmn;
            }
            finally
            {
                if (informationLockTaken)
                {
                    Monitor.Exit(parent.informationLock);
                }
            }

            // None means the caller keeps the current preference.
            var ratChangeIsNeeded = wantedRatPreference != PreferredWanConnection.None &&
                                    wantedRatPreference != selectedRatPreference;

            var connectionIsNeeded = (!connectionExists);
            if ((!connectionIsNeeded) && (!ratChangeIsNeeded))
            {
                logger.Log(TraceLevel.Info, "{0}: no action",
                            "MobileCoreOnJalnetia.SelectOperatorManually");
                // Or-ing keeps any other pending flags until ReadEventData clears them.
                eventData.EventState |= EventType.ConnectSucceeded;
                return;
            }

            parent.networkAndConnectionCore.OperatorIsBeingSelectedManually = true;
            parent.networkAndConnectionCore.WantedPlmnForSom = wantedPlmn;
            // This call takes informationLock itself, which is why it runs after the first locked
            // block has been released.
            UpdateConnectionDataFromWrongOperatorOrRat(plmn);

            // The wanted preference must be stored before phase one completes, because
            // SomPhase1IsFinishedWithSuccess reads it to decide whether phase two runs.
            if (ratChangeIsNeeded)
            {
                parent.networkAndConnectionCore.WantedRatPreferenceForSom = wantedRatPreference;
            }
            else
            {
                parent.networkAndConnectionCore.WantedRatPreferenceForSom = PreferredWanConnection.None;
            }

            if (connectionIsNeeded)
            {
                // The operator is sent as a decimal string, so 12345 becomes "12345".
                // OnSelectingOperatorFinished is this class's continuation for its outcome.
                parent.networkAndConnectionCore.SomPhase1IsBeingDone = true;
                parent.mobileDeviceAccess.SelectOperator(false, wantedPlmn.ToString());
            }
            else
            {
                // Already on the wanted PLMN, so phase one is complete. updateBearer is true so
                // the displayed bearer shows the wanted technology straight away.
                informationLockTaken = false;
                try
                {
                    Monitor.Enter(parent.informationLock, ref informationLockTaken);
                    SomPhase1IsFinishedWithSuccess("MobileCoreOnJalnetia.SelectOperatorManually", true);
                }
                finally
                {
                    if (informationLockTaken)
                    {
                        Monitor.Exit(parent.informationLock);
                    }
                }
            }
        }

        /// <summary>
        /// Sets the displayed network to the profile name for plmn, which is empty if none is found
        /// or plmn is zero or less. It then enters SearchingForPreferedNetwork, which arms the
        /// search timer.
        /// </summary>
        internal void UpdateConnectionDataFromWrongOperatorOrRat(int plmn)
        {            
            var lockTaken = false;
            try
            {
                Monitor.Enter(parent.informationLock, ref lockTaken);
                
                connectionData.Network = GetNetworkNameFromCarrierId(plmn);
                SetConnectionState("SelectOperatorManually", State.SearchingForPreferedNetwork);
            }
            finally
            {
                if (lockTaken)
                {
                    Monitor.Exit(parent.informationLock);
                }
            }
        }

        /// <summary>
        /// Both callers in this class hold informationLock when they call it. A wanted preference
        /// starts phase two and is consumed at once, so it is sent only once. None means manual
        /// selection is finished, so its markers are cleared.
        /// </summary>
        internal void SomPhase1IsFinishedWithSuccess(string functionName, bool updateBearer)
        {
            var wantedRatPreference = parent.networkAndConnectionCore.WantedRatPreferenceForSom;
            if (wantedRatPreference != PreferredWanConnection.None)
            {
                logger.Log(TraceLevel.Info, "{0}: wantedRatPreference={1}", functionName, wantedRatPreference.ToString());
                if (updateBearer)
                {
                    connectionData.Bearer = RatFrom(wantedRatPreference);
                }

                parent.networkAndConnectionCore.SomPhase2IsBeingDone = true;
                parent.mobileDeviceAccess.SetSelectedRadioAccessPreference(wantedRatPreference);
                parent.networkAndConnectionCore.WantedRatPreferenceForSom = PreferredWanConnection.None;
            }
            else
            {
                parent.networkAndConnectionCore.OperatorIsBeingSelectedManually = false;
                parent.networkAndConnectionCore.WantedPlmnForSom = 0;
            }
        }

        /// <summary>
        /// Only three preferences are mapped; any other value, including None, yields
        /// ConnectionType.None.
        /// </summary>
        private ConnectionType RatFrom(PreferredWanConnection ratPref)
        {
            ConnectionType ratPrefNew = ConnectionType.None;
            switch (ratPref)
            {
                case PreferredWanConnection.ThirdGenerationWins:
                    ratPrefNew = ConnectionType.Gsm;
                    break;
                case PreferredWanConnection.SecondGenerationWins:
                    ratPrefNew = ConnectionType.Auto;
                    break;
                case PreferredWanConnection.FourthGeneration:
                    ratPrefNew = ConnectionType.LTE;
                    break;
            }
            return ratPrefNew;
        }

        /// <summary>
        /// A change is refused while available networks are being queried or while no device
        /// exists.
        /// </summary>
        private bool IsChangingRatPreferenceAllowed()
        {
            if (parent.networkAndConnectionCore.AvailableNetworksAreBeingQueried)
            {
                logger.Log(TraceLevel.Warning, "{0}: not allowed, querying is already running",
                            "MobileCoreOnJalnetia.IsChangingRatPreferenceAllowed");
                return false;
            }

            if (!parent.sdkAndDeviceCore.DeviceExists)
            {
                logger.Log(TraceLevel.Warning, "{0}: not allowed, device does not exist",
                            "MobileCoreOnJalnetia.IsChangingRatPreferenceAllowed");
                return false;
            }
            return true;
        }

        /// <summary>
        /// The checks run in order: not allowed, already selected, change in flight, None, and SIM
        /// inaccessible. The first two also clear the in-flight flag, while a SIM that is not
        /// accessible defers the request. Otherwise the request is marked as in flight and sent
        /// after the lock is released.
        /// </summary>
        internal void SetSelectedRadioAccessTechnology(PreferredWanConnection wantedRatPreference)
        {

            logger.Log(TraceLevel.Info, "{0}: wantedRatPreference={1}",
                        "MobileCoreOnJalnetia.SetSelectedRadioAccessTechnology",
                        wantedRatPreference.ToString()
                        );

            bool lockTaken = false;

            try
            {
                Monitor.Enter(parent.informationLock, ref lockTaken);

                bool allowed = IsChangingRatPreferenceAllowed();
                if (!allowed)
                {
                    ratPreferenceIsBeingChanged = false;

                    return;
                }

                if (parent.networkAndConnectionCore.SelectedRatPreference == wantedRatPreference)
                {
                    logger.Log(TraceLevel.Warning, "{0}: already selected {1}",
                                "MobileCoreOnJalnetia.SetSelectedRadioAccessTechnology",
                                wantedRatPreference.ToString());

                    ratPreferenceIsBeingChanged = false;

                    return;
                }

                if (ratPreferenceIsBeingChanged == true)
                {
                    logger.Log(TraceLevel.Warning, "{0} pending. Ignore {1}",
                                "MobileCoreOnJalnetia.SetSelectedRadioAccessTechnology",                                
                                wantedRatPreference.ToString()
                                );
                    return;
                }

                if (wantedRatPreference == PreferredWanConnection.None)
                {
                    logger.Log(TraceLevel.Warning, "{0}: wantedRatPreference=0x00",
                                "MobileCoreOnJalnetia.SetSelectedRadioAccessTechnology");
                    return;
                }

                bool simIsAccessible = parent.simCore.SimIsAccessible;
                if (!simIsAccessible)
                {
                    logger.Log(TraceLevel.Info, "{0}: pending",
                                "MobileCoreOnJalnetia.SetSelectedRadioAccessTechnology");
                    // The deferred request returns without setting ratPreferenceIsBeingChanged, so
                    // readers keep seeing the real state until the SIM unlocks.
                    pendingRatPreferrenceOnUnlockedSim = wantedRatPreference;
                    return;
                }

                ratPreferenceIsBeingChanged = true;

                // The flags are set under the lock before the device call, so the completion path
                // in OnSelectingRatPreferenceFinishedDefault finds them set.
                parent.networkAndConnectionCore.QanPhase1IsBeingDone = false;
                parent.networkAndConnectionCore.CurrentRatPreferenceIsBeingSet = true;
                parent.networkAndConnectionCore.WantedRatPreferenceForScrp = wantedRatPreference;                
            }
            finally
            {
                if (lockTaken)
                {
                    Monitor.Exit(parent.informationLock);
                }
            }

            // The device request is made outside informationLock, so the lock is not held for the
            // duration of the device call.
            parent.mobileDeviceAccess.SetSelectedRadioAccessPreference(wantedRatPreference);
        }

        /// <summary>
        /// Each result still passes the device-status correction. For example, enabling while the
        /// status is SwDisabled keeps DeviceIsReady, but while HwDisabled it becomes
        /// HardwareDisabled.
        /// </summary>
        internal void UpdateConnectionStateFromEnablingOrDisablingDevice(bool enable)
        {
            State newState = enable ? State.DeviceIsReady : State.SoftwareDisabled;            

            SetConnectionState("SetSoftwareEnabled", newState);
        }

        /// <summary>
        /// Only a state never set before, NotDefined, moves to NoConnection; later calls change
        /// nothing.
        /// </summary>
        internal void UpdateConnectionStateFromStart()
        {
            if (connectionData.ConnectionState == State.NotDefined)
            {
                SetConnectionState("Start", State.NoConnection);
            }
        }

        /// <summary>
        /// Clones the data under informationLock and reports SearchingForNetwork while a preference
        /// change is in flight. The clone is then completed outside the lock. Duration is nonzero
        /// and the bearer is refreshed only for Connected, so a pending change gives Duration 0
        /// even on a live connection.
        /// </summary>
        internal ConnectionData ReadMobileConnectionData()
        {            
            ConnectionData result;
            bool lockTaken = false;
            try
            {
                Monitor.Enter(parent.informationLock, ref lockTaken);

                result = connectionData.Clone();
                if (ratPreferenceIsBeingChanged == true)
                {
                    logger.Log(TraceLevel.Verbose, "MobileCoreOnJalnetia.ReadMobileConnectionData: selectingRatPending simulate searching");
                    result.ConnectionState = State.SearchingForNetwork;
                }
            }
            finally
            {
                if (lockTaken)
                {
                    Monitor.Exit(parent.informationLock);
                }
            }

            result.Duration = 0;
            if (result.ConnectionState == State.Connected)
            {
                result.Duration = Utilities.DurationInSeconds(connectionStartTick);
                UpdateRat(result);
            }

            return result;
        }

        /// <summary>
        /// The parameter shadows the field. Only the caller's clone gets the live bearer; the
        /// stored connectionData is left unchanged.
        /// </summary>
        private void UpdateRat(ConnectionData connectionData)
        {
            bool networkExists;
            ConnectionType rat;

            var lockTaken = false;
            try
            {
                Monitor.Enter(parent.informationLock, ref lockTaken);
                networkExists = parent.networkAndConnectionCore.NetworkExists;
                rat = parent.networkAndConnectionCore.NetworkRadioAccessTechnology;
            }
            finally
            {
                if (lockTaken)
                {
                    Monitor.Exit(parent.informationLock);
                }
            }

            if (networkExists)
            {
                connectionData.Bearer = rat;
            }
        }

        /// <summary>
        /// Read-and-clear: it moves the queued exceptions and the event flags into a new result,
        /// then resets the stored flags to None. The errors collection is created before the list
        /// is cleared. The Error flag is added only when that collection is not null.
        /// </summary>
        internal EventData ReadEventData()
        {            
            var result = new EventData();
            bool lockTaken = false;
            try
            {
                Monitor.Enter(parent.informationLock, ref lockTaken);

                result.Errors = EventData.CreateReadOnlyCollection(exceptions);
                exceptions.Clear();
                result.EventState = eventData.EventState;

                if (result.Errors != null)
                {
                    result.EventState |= EventType.Error;
                    eventData.EventState |= EventType.Error;
                }

                if (eventData.EventState != EventType.None)
                {
                    logger.Log(    TraceLevel.Verbose,
                                    "### ReadEventData:  EventState="
                                    + eventData.EventState);
                    eventData.EventState = EventType.None;
                }

            }
            finally
            {
                if (lockTaken)
                {
                    Monitor.Exit(parent.informationLock);
                }
            }

            return result;
        }

        /// <summary>
        /// The backing delegate for OnMobileConStateChange. Its value at call time is what
        /// AsyncInvokeOnMobileConStateChange passes on.
        /// </summary>
        private Action<MobileConState> onMobileConStateChange;

        internal event Action<MobileConState> OnMobileConStateChange
        {
            // Lock-free add and remove: each rebuilds the delegate from a snapshot. It retries if
            // CompareExchange finds that another thread changed the field since the snapshot was
            // taken.
            add
            {
                Action<MobileConState> prevHandler;
                Action<MobileConState> newHandler;
                do
                {
                    prevHandler = onMobileConStateChange;
                    newHandler = (Action<MobileConState>)Delegate.Combine(prevHandler, value);
                } while (Interlocked.CompareExchange(ref onMobileConStateChange, newHandler, prevHandler)
                         != prevHandler);
            }
            remove
            {
                Action<MobileConState> prevHandler;
                Action<MobileConState> newHandler;
                do
                {
                    prevHandler = onMobileConStateChange;
                    newHandler = (Action<MobileConState>)Delegate.Remove(prevHandler, value);
                } while (Interlocked.CompareExchange(ref onMobileConStateChange, newHandler, prevHandler)
                         != prevHandler);
            }
        }

        /// <summary>
        /// Maps each internal state to the matching MobileConState and sends it through
        /// delegateHandler. The SIM activation, permanent and network-locked states, and any
        /// unlisted state, return without notifying anyone.
        /// </summary>
        private void AsyncInvokeOnMobileConStateChange(State state)
        {
            MobileConState mobileConState = MobileConState.Error;
            switch (state)
            {
                case State.NotDefined:
                    mobileConState = MobileConState.NotDefined;
                    break;
                case State.NoConnection:
                    mobileConState = MobileConState.NoConnection;
                    break;
                case State.Connecting:
                    mobileConState = MobileConState.Connecting;
                    break;
                case State.Connected:
                    mobileConState = MobileConState.Connected;
                    break;
                case State.NoHardware:
                    mobileConState = MobileConState.NoHardware;
                    break;
                case State.NoDevice:
                    mobileConState = MobileConState.NoDevice;
                    break;
                case State.NoSim:
                    mobileConState = MobileConState.NoSim;
                    break;
                case State.SimLocked:
                    mobileConState = MobileConState.SimLocked;
                    break;
                case State.SearchingForNetwork:
                    mobileConState = MobileConState.SearchingForNetwork;
                    break;
                case State.SearchingForPreferedNetwork:
                    mobileConState = MobileConState.SearchingForPreferedNetwork;
                    break;
                case State.SearchingForPossibleNetworks:
                    mobileConState = MobileConState.SearchingForPossibleNetworks;
                    break;
                case State.NetworkIsReady:
                    mobileConState = MobileConState.NetworkIsReady;
                    break;
                case State.NetworkIsNotReady:
                    mobileConState = MobileConState.NetworkIsNotReady;
                    break;
                case State.DeviceDisabled:
                    mobileConState = MobileConState.DeviceDisabled;
                    break;
                case State.HardwareDisabled:
                    mobileConState = MobileConState.HardwareDisabled;
                    break;
                case State.SoftwareDisabled:
                    mobileConState = MobileConState.SoftwareDisabled;
                    break;
                case State.DeviceIsReady:
                    mobileConState = MobileConState.DeviceIsReady;
                    break;
                case State.Disconnecting:
                    mobileConState = MobileConState.Disconnecting;
                    break;
                case State.Error:
                    mobileConState = MobileConState.Error;
                    break;
                case State.SimActivating:
                case State.SimActivatingStep2:
                case State.SimPermanent:
                case State.SimNetworkLocked:
                    // never goes to SL2, so not needed to send such change
                    return;
                default:
                    return;
            }

            logger.Log(TraceLevel.Info, "AsyncInvokeOnMobileConStateChange: {0}",
                        mobileConState);

            parent.delegateHandler.AsyncInvoke(onMobileConStateChange, mobileConState);
        }

        /// <summary>
        /// Starts a new attempt cycle with a zero counter. The first tick runs immediately with no
        /// delay.
        /// </summary>
        private void StartSettingNicData()
        {
            logger.Log(TraceLevel.Verbose, "StartSetNicData");
            settingNicDataCounter = 0;
            
            RestartSettingNicData(true);
        }

        /// <summary>
        /// Builds the adapter configuration from the current profile and the selected device, and
        /// records the IP and DNS values to verify. It then hands the configuration to the
        /// communicator. With no current profile, it returns before touching the verification
        /// fields.
        /// </summary>
        private void SetNicData()
        {
            using (var tracer = new Tracer())
            try
            {
                ConnectionPreference currentProfile = ProfilesData.Current;

                if (currentProfile == null)
                {
                    return;
                }

                var config = new NetworkAdapterConfigData();
                bool hasSelectedDevice;
                CoreDevice coreDevice;
                lock (parent.informationLock)
                {
                    config.DeviceId = parent.sdkAndDeviceCore.DeviceInstanceId;
                    hasSelectedDevice = parent.sdkAndDeviceCore.DeviceExists;
                    coreDevice = parent.sdkAndDeviceCore.SelectedDevice;
                }

                // Without a selected device, NetworkAdapterId is left at its default in the
                // configuration that is sent.
                if (hasSelectedDevice)
                {
                    config.NetworkAdapterId = coreDevice.NetAdapterId;
                    logger.Log(TraceLevel.Info,
                                "Wans.Current.NetworkAdapterId=" + coreDevice.NetAdapterId);
                }
                else
                {
                    logger.Log(TraceLevel.Info,"Wans.Current is null");
                }

                config.UseManualIpAddress = currentProfile.UseManualIpAddress;
                config.UseManualIpAddressV6 = currentProfile.UseManualIpv6Address;
                config.IpAddress = currentProfile.IpAddress;
                config.IpAddressV6 = currentProfile.Ipv6Address;

                config.UseManualDns = currentProfile.UseManualDNS;
                config.UseManualDnsV6 = currentProfile.UseManualDNSv6;
                config.PrimaryDns = currentProfile.PrimaryDNS;
                config.PrimaryDnsV6 = currentProfile.PrimaryDNSv6;
                config.SecondaryDns = currentProfile.SecondaryDNS;
                config.SecondaryDnsV6 = currentProfile.SecondaryDNSv6;

                config.UseManualWins = currentProfile.UseManualWINS;
                config.PrimaryWins = currentProfile.PrimaryWINS;
                config.SecondaryWins = currentProfile.SecondaryWINS;

                // Reset from the profile on every attempt, so each tick verifies again rather than
                // keeping an earlier success.
                settingNicDataIpOk = !currentProfile.UseManualIpAddress;
                settingNicDataIpToSet = currentProfile.IpAddress;

                settingNicDataIsDnsOk = !currentProfile.UseManualDNS;
                settingNicDataDnsToSet[0] = currentProfile.PrimaryDNS;
                settingNicDataDnsToSet[1] = currentProfile.SecondaryDNS;                
                
                logger.Log(TraceLevel.Verbose, "SetNicData: " + currentProfile);
                parent.communicator.SetIpSettings(config);
            }
            catch (Exception ex)
            {
                logger.Log(TraceLevel.Error, ex);
            }
        }

        /// <summary>
        /// Returns false, without counting an attempt, when there is no device or the adapter is
        /// not ready. Otherwise it counts the attempt, reapplies the settings and verifies the
        /// outstanding IP and DNS checks. It reports done when both pass or the counter exceeds 60.
        /// For example, the 61st counted attempt returns true even if the checks fail, which at 500
        /// ms between ticks is about 30 seconds.
        /// </summary>
        private bool IsSettingNicDataSuccessful()
        {
            using (var tracer = new Tracer())
            try
            {
                bool hasSelectedDevice;
                CoreDevice coreDevice;
                lock (parent.informationLock)
                {
                    hasSelectedDevice = parent.sdkAndDeviceCore.DeviceExists;
                    coreDevice = parent.sdkAndDeviceCore.SelectedDevice;
                }
                if(!hasSelectedDevice)
                {
                    logger.Log(TraceLevel.Info,"No current device, return false");
                    return false;
                }

                var adapterId = coreDevice.NetAdapterId;
                if (!parent.adapterHandler.IsAdapterReadyToUse(adapterId))
                {
                    logger.Log(TraceLevel.Info, "Adapter is not ready to use, return false");
                    return false;
                }

                settingNicDataCounter++;
                SetNicData();
                if (!settingNicDataIpOk)
                {
                    logger.Log(TraceLevel.Verbose, "IP NOT OK");
                    settingNicDataIpOk = parent.adapterHandler.IsIpOk(adapterId, settingNicDataIpToSet);
                }
                if (!settingNicDataIsDnsOk)
                {
                    logger.Log(TraceLevel.Verbose, "DNS NOT OK");
                    settingNicDataIsDnsOk = parent.adapterHandler.IsDnsOk(adapterId, settingNicDataDnsToSet);                    
                    logger.Log(TraceLevel.Info, "settingNicDataIsDnsOk=" + settingNicDataIsDnsOk);
                }

                // The limit caps the retries, so the loop ends even if the adapter never shows the
                // configured values.
                if ((settingNicDataIpOk && settingNicDataIsDnsOk) || settingNicDataCounter > 60)
                {
                    logger.Log(TraceLevel.Verbose, "EndSetNicData SetCount: " + settingNicDataCounter);
                    return true;
                }
                
                return false;
            }
            catch (Exception ex)
            {
                logger.Log(TraceLevel.Error, ex);

                return false;
            }
        }

        /// <summary>
        /// The timer is one-shot and re-armed only after the check, so ticks cannot overlap.
        /// settingNicDataLock still serializes them. Success stops the timer, and failure schedules
        /// the next tick in 500 ms.
        /// </summary>
        private void SettingNicDataTimerTick(object notUsed)
        {
            try
            {
                bool success;
                var showIsTaken = false;
                try
                {
                    Monitor.Enter(settingNicDataLock, ref showIsTaken);

                    success = IsSettingNicDataSuccessful();
                    if(success)
                    {
                        StopSettingNicData();
                    }
                    else
                    {
                        RestartSettingNicData(false);
                    }
                }
                finally
                {
                    if (showIsTaken)
                    {
                        Monitor.Exit(settingNicDataLock);
                    }
                }
            }
            catch (Exception ex)
            {
                logger.Log(TraceLevel.Error, ex);
            }
        }
       
        /// <summary>
        /// Disables the timer with no due time and no period; StartSettingNicData arms it again.
        /// </summary>
        internal void StopSettingNicData()
        {
            settingNicDataTimer.Change(Timeout.Infinite, Timeout.Infinite);            
        }

        /// <summary>
        /// The first run has a 0 ms delay and retries have a 500 ms delay. The period is Infinite,
        /// so each call schedules exactly one tick.
        /// </summary>
        private void RestartSettingNicData(bool firstTime)
        {
            var startDelay = firstTime ? 0 : 500;
            settingNicDataTimer.Change(startDelay, Timeout.Infinite);
        }

        /// <summary>
        /// Rejects a null parent. Both timers are created with the single-argument constructor, so
        /// neither fires until Change arms it. The DNS target array gets its two slots, primary and
        /// secondary, here.
        /// </summary>
        internal MobileCoreOnJalnetia(MobileCore parent)   
        {
            if (parent == null)
            {
                throw new ArgumentNullException("parent");
            }
            this.parent = parent;

            logger = LoggerProvider.GetKnownLogger(KnownLoggerType.MOBILE, "MOBILE");
            exceptions = new List<Exception>();
            
            connectionData = new ConnectionData();
            eventData = new EventData();
            pendingRatPreferrenceOnUnlockedSim = PreferredWanConnection.None;
            searchingForNetworkTimer = new Timer(SearchingForNetworkEnded);            

            settingNicDataCounter = 0;
            settingNicDataTimer = new Timer(SettingNicDataTimerTick);
            settingNicDataIpOk = false;
            settingNicDataIpToSet = string.Empty;
            settingNicDataIsDnsOk = false;
            settingNicDataDnsToSet = new string[2];
            settingNicDataLock = new object();

            ratPreferenceIsBeingChanged = false;
        }
    }
}
