/*
 * Keeps the mobile connection state for a parent MobileCore and turns device, SIM, network and
 * connection reports into a State value. Every state change made by the update methods goes
 * through SetConnectionState, which may override the target from the device status, starts or
 * stops side activities, stores the new state and raises OnMobileConStateChange asynchronously.
 * Event flags and errors build up in eventData and exceptions until ReadEventData hands them out
 * and clears them. Manual operator selection runs in two phases, first the operator and then the
 * RAT preference, tied together by flags on parent.networkAndConnectionCore. Two one-shot timers
 * run the network-search timeout and the repeated IP/DNS push after connecting.
 */
namespace Galrotro.Core.Internals.MobileCore
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Threading;
    using Galrotro.Base.Contracts;
    using Galrotro.Core.Interfaces;
    using Galrotro.Data;
    using Galrotro.DataAccessor;
    using Galrotro.LogEngine;
    using Galrotro.Platform;
    using Galrotro.DeviceAccess.Contracts;

    /// <summary>
    /// Works only through the MobileCore passed to the constructor, reading and writing its
    /// sub-cores directly. Timer callbacks run on thread-pool threads, so shared data is read under
    /// parent.informationLock, which SetConnectionState also takes.
    /// </summary>
    internal class MobileCoreOnJalnetia
    {
        /// <summary>
        /// Used as a one-shot due time in milliseconds. Every entry into SearchingForNetwork or
        /// WrongOperatorOrRat re-arms the timer, so the 200000 ms window counts from the latest
        /// entry, not from the first one.
        /// </summary>
        private const int SearchingForNetworkTimerInterval = 200000; // e.g. 200 sec

        internal const int MaxGetDeviceDescriptionsCallsAfterStart = 5;

        private readonly Logger logger;
        /// <summary>
        /// Errors gathered here, for example when manual operator selection fails, stay until
        /// ReadEventData or ResetData clears the list.
        /// </summary>
        private readonly List<Exception> exceptions;

        private readonly MobileCore parent;

        /// <summary>
        /// The live record. ReadMobileConnectionData hands out clones of it, and only
        /// SetConnectionState writes its ConnectionState here.
        /// </summary>
        private readonly ConnectionData connectionData;
        /// <summary>
        /// EventState is used as a set of flags: updates OR bits into it, and ReadEventData returns
        /// the set and resets it to None.
        /// </summary>
        private readonly EventData eventData;
        /// <summary>
        /// Tick count taken when Connected is entered. ReadMobileConnectionData derives Duration
        /// from it only while the state is Connected.
        /// </summary>
        private long connectionStartTick;

        // if SIM is locked the manual selection RAT preference cannot be set
        // so a pending field is needed
        private PreferredWanConnection pendingRatPreferrenceOnUnlockedSim;

        /// <summary>
        /// Created with no due time, so it stays idle until TriggerSearchingForNetworkTimer arms
        /// it.
        /// </summary>
        private readonly Timer searchingForNetworkTimer;

        internal int getDevicesDescriptionsCallsCount;

        // NIC data (IP, DNS, WINS, ...)
        private int settingNicDataCounter; // timeout counter
        /// <summary>
        /// One-shot timer: each tick decides whether to re-arm it, so no two ticks are pending at
        /// the same time.
        /// </summary>
        private readonly Timer settingNicDataTimer;
        /// <summary>
        /// Becomes true straight away when the profile asks for no manual IP, so there is nothing
        /// to check. Otherwise it turns true only once the adapter reports the wanted IP.
        /// </summary>
        private bool settingNicDataIpOk; // general flag
        private string settingNicDataIpToSet; // IP from Profile

        private bool settingNicDataIsDnsOk; // general flag
        /// <summary>
        /// Slot 0 holds the primary DNS and slot 1 the secondary. Both are refreshed from the
        /// profile on every SetNicData call.
        /// </summary>
        private string[] settingNicDataDnsToSet; // DNS from Profile - An array of length 2

        /// <summary>
        /// Held around each NIC timer tick, so the check-and-reschedule step of two ticks cannot
        /// interleave.
        /// </summary>
        private readonly object settingNicDataLock;

        /// <summary>
        /// Set just before a RAT preference request is sent. While it is true,
        /// ReadMobileConnectionData reports SearchingForNetwork, and
        /// SetSelectedRadioAccessTechnology ignores further requests.
        /// </summary>
        private bool ratPreferenceIsBeingChanged; // prevents successive, short-time changes

        /// <summary>
        /// Any L1 state other than the four listed maps to JalnetiaUndefined, which clients see as
        /// MobileConState.Unknown.
        /// </summary>
        internal State ConnectionStateToState(L1ConnectionState jalnetiaState)
        {
            switch (jalnetiaState)
            {
                case L1ConnectionState.Connecting:
                    return State.Connecting;

                case L1ConnectionState.Disconnecting:
                    return State.Disconnecting;

                case L1ConnectionState.Connected:
                    return State.Connected;

                case L1ConnectionState.Disconnected:
                    return State.Disconnected;

                default:
                    return State.JalnetiaUndefined;
            }
        }

        /// <summary>
        /// Called only while the stored state is still Connected, before the caller moves the state
        /// away from it. The first argument is passed through as given.
        /// </summary>
        private void DisconnectedBecauseDeviceIsGone()
        {
            parent.TriggerDisconnected(0, L0DisconnectReason.DeviceGone);
        }

        /// <summary>
        /// No devices with the retry limit reached gives NoDevice, with a disconnect notice first
        /// if the state was Connected. No devices with retries left changes nothing. Devices
        /// without device info gives EventWait. Devices with info keep the state. Example:
        /// noDevicesExist=false and deviceInfoExists=false leads to EventWait whatever the try
        /// count is.
        /// </summary>
        internal void UpdateConnectionStateFromSupportedDevices(bool noDevicesExist, bool maximumTriesReached, bool deviceInfoExists)
        {
            if (noDevicesExist)
            {
                if (maximumTriesReached)
                {
                    // The state is checked before SetConnectionState runs, because once NoDevice
                    // is stored the Connected state can no longer be seen.
                    if (connectionData.ConnectionState == State.Connected)
                    {
                        DisconnectedBecauseDeviceIsGone();
                    }

                    // Through SetConnectionState, NoDevice also runs ResetData and stops the NIC
                    // timer.
                    SetConnectionState("UpdateSupportedDevices", State.NoDevice);
                    parent.UpdateFutureState("UpdateConnectionStateFromSupportedDevices");
                }
            }
            else if (!deviceInfoExists)
            {
                SetConnectionState("UpdateSupportedDevices", State.EventWait);
                parent.UpdateFutureState("UpdateConnectionStateFromSupportedDevices");
            }
        }

        /// <summary>
        /// EDALIGetSupportedDevices is always set first. Only when devices exist without device
        /// info and more devices were found is it swapped for TryingAutomaticDeviceSelection.
        /// </summary>
        internal void UpdateEventStateFromSupportedDevices(bool noDevicesExist, bool moreDevicesFound, bool deviceInfoExists)
        {
            eventData.EventState |= EventType.EDALIGetSupportedDevices;

            if (noDevicesExist)
            {
                // no action
            }
            else if (!deviceInfoExists)
            {
                if (moreDevicesFound)
                {
                    eventData.EventState |= EventType.TryingAutomaticDeviceSelection;
                    // Clearing the bit also drops an EDALIGetSupportedDevices flag left by an
                    // earlier update that ReadEventData has not read yet.
                    eventData.EventState &= ~EventType.EDALIGetSupportedDevices;
                }
            }
        }

        /// <summary>
        /// Ends phase one of a manual operator selection. On success it goes on to phase two
        /// without touching the bearer. On failure it clears the manual-selection flags, falls back
        /// to searching if the state is still WrongOperatorOrRat, and queues a VdcFailed error for
        /// ReadEventData.
        /// </summary>
        internal void OnSelectingOperatorFinished(bool success)
        {
            // SetConnectionState and UpdateFutureState may take this lock again further down.
            // Monitor locks are reentrant on the same thread, so the nesting does not deadlock.
            lock (parent.informationLock)
            {
                if (success)
                {
                    SomPhase1IsFinishedWithSuccess("MobileCoreOnJalnetia.OnSelectingOperatorFinished", false);
                }
                else 
                {
                    // dev error !
                    parent.networkAndConnectionCore.OperatorIsBeingSelectedManually = false;
                    parent.networkAndConnectionCore.WantedPlmnForSom = 0;

                    UpdateConnectionStateFromSelectingOperatorFailed();
                    exceptions.Add(new QualaliaException(MessageID.VdcFailed));
                }
            }
        }

        /// <summary>
        /// Acts only while the state is still WrongOperatorOrRat, so a state reached in the
        /// meantime, such as Connected, is kept. Going back to SearchingForNetwork re-arms the 200
        /// s search timer.
        /// </summary>
        private void UpdateConnectionStateFromSelectingOperatorFailed()
        {
            if (connectionData.ConnectionState == State.WrongOperatorOrRat)
            {
                SetConnectionState("OnSelectingOperatorFailed", State.SearchingForNetwork);
                parent.UpdateFutureState("UpdateConnectionStateFromSelectingOperatorFailed");
            }
        }

        /// <summary>
        /// Clears the flags of both RAT paths, the standalone request from
        /// SetSelectedRadioAccessTechnology and phase two of manual selection, and drops any
        /// preference left pending for an unlocked SIM. Only then is sdkAndDeviceCore told of the
        /// new preference.
        /// </summary>
        internal void OnSelectingRatPreferenceFinishedDefault(PreferredWanConnection ratPreference)
        {
            try
            {
                lock (parent.informationLock)
                {
                    ratPreferenceIsBeingChanged = false;
                    parent.networkAndConnectionCore.CurrentRatPreferenceIsBeingSet = false;
                    parent.networkAndConnectionCore.WantedRatPreferenceForScrp = PreferredWanConnection.Undefined;

                    pendingRatPreferrenceOnUnlockedSim = PreferredWanConnection.Undefined;

                    parent.networkAndConnectionCore.SomPhase2IsBeingDone = false;
                    parent.networkAndConnectionCore.OperatorIsBeingSelectedManually = false; 
                    parent.networkAndConnectionCore.WantedPlmnForSom = 0;
                }

                // The notification is queued after the lock is released, so the handler never runs
                // while informationLock is held. The catch below covers only the queuing; the
                // callback itself runs later on a pool thread.
                ThreadPool.QueueUserWorkItem(delegate { parent.sdkAndDeviceCore.OnRatPreferenceChanged(ratPreference); });
            }
            catch (Exception x)
            {
                logger.Log(TraceLevel.Error, x);
            }
        }

        /// <summary>
        /// A missing device gives NoDevice once the retry limit is reached, or Initial so detection
        /// can run again. A disconnect notice is sent only if the device has just disappeared while
        /// Connected. A present device that has just become inactive gives DeviceDisabled. Example:
        /// deviceExists=true, deviceIsActive=false, deviceIsActiveIsChanged=false leaves the state
        /// untouched.
        /// </summary>
        internal void UpdateConnectionStateFromDeviceInfo(
            bool deviceExists, bool deviceExistsIsChanged,
            bool deviceIsActive, bool deviceIsActiveIsChanged,
            bool maximumTriesReached)
        {
            TraceLevel level = TraceLevel.Verbose;
            logger.Log(level, "{0}: deviceExists={1}; deviceExistsIsChanged={2}; deviceIsActive={3}; deviceIsActiveIsChanged={4}; maximumTriesReached={5}",
                "MobileCoreOnJalnetia.UpdateConnectionStateFromDeviceInfo", deviceExists.ToString(), deviceExistsIsChanged.ToString(),
                deviceIsActive.ToString(), deviceIsActiveIsChanged.ToString(), maximumTriesReached.ToString());

            if (!deviceExists)
            {
                if (deviceExistsIsChanged && (connectionData.ConnectionState == State.Connected))
                {
                    DisconnectedBecauseDeviceIsGone();
                }

                // Only NoDevice also clears the connection data and errors, through ResetData in
                // SetConnectionState. Initial leaves them.
                State newState = maximumTriesReached ? State.NoDevice : State.Initial;
                SetConnectionState("UpdateConnectionStateFromDeviceInfo", newState);
                parent.UpdateFutureState("UpdateConnectionStateFromDeviceInfo");
            }
            else if (deviceIsActiveIsChanged && !deviceIsActive)
            {
                SetConnectionState("UpdateConnectionStateFromDeviceInfo", State.DeviceDisabled);
                parent.UpdateFutureState("UpdateConnectionStateFromDeviceInfo");
            }
        }

        /// <summary>
        /// The flag is raised whenever device presence changed. When presence did not change, it is
        /// raised only for a present device that is active or whose activity just changed. Example:
        /// exists=true, changed=false, active=false, activeChanged=false returns without raising
        /// it.
        /// </summary>
        internal void UpdateEventStateFromDeviceInfo(bool deviceExists, bool deviceExistsIsChanged, bool deviceIsActive, bool deviceIsActiveIsChanged)
        {
            logger.Log(TraceLevel.Verbose, "MobileCoreOnJalnetia.UpdateEventStateFromDeviceInfo");

            if (!deviceExistsIsChanged)
            {
                if (!deviceExists || (!deviceIsActive && !deviceIsActiveIsChanged))
                {
                    return;
                }
            }

            eventData.EventState |= EventType.EDALIGetSupportedDevices;
        }

        /// <summary>
        /// A missing SIM wins over any status. PinNeeded and PukNeeded both map to SimLocked. OK
        /// moves not-yet-ready states to SearchingForNetwork and applies a pending RAT preference.
        /// Blocked and Locked are set without any check. Other statuses are only logged.
        /// </summary>
        internal void UpdateConnectionStateFromSimInfo(bool simExists, L1SimStatus status)
        {
            logger.Log(TraceLevel.Verbose, "UpdateConnectionStateFromSimInfo({0}): enter;", "0");

            State oldConnectionState = connectionData.ConnectionState;
            logger.Log(TraceLevel.Verbose, "UpdateConnectionStateFromSimInfo({0}): previousState = {1}", "1", oldConnectionState.ToString());

            if (!simExists)
            {
                // This check skips the UpdateFutureState call when nothing changes.
                // SetConnectionState alone would skip the identical state but not that call.
                if (oldConnectionState == State.SimNotFound)
                {
                    logger.Log(TraceLevel.Verbose, "UpdateConnectionStateFromSimInfo({0}): SIM was missing - and it is still missing", "3");
                    logger.Log(TraceLevel.Verbose, "UpdateConnectionStateFromSimInfo({0}): exit => no state change", "3");
                }
                else
                {
                    logger.Log(TraceLevel.Verbose, "UpdateConnectionStateFromSimInfo({0}): There is no SIM", "4");
                    SetConnectionState("UpdateConnectionStateFromSimInfo", State.SimNotFound);
                    parent.UpdateFutureState("UpdateConnectionStateFromSimInfo");
                    logger.Log(TraceLevel.Verbose, "UpdateConnectionStateFromSimInfo({0}): exit => current state = {1}", "5", connectionData.ConnectionState.ToString());
                }

                return;
            }

            switch (status)
            {
                case L1SimStatus.PinNeeded:
                    {
                        if (oldConnectionState == State.SimLocked)
                        {
                            logger.Log(TraceLevel.Verbose, "UpdateConnectionStateFromSimInfo({0}): PIN was required - and it is still required", "6");
                            logger.Log(TraceLevel.Verbose, "UpdateConnectionStateFromSimInfo({0}): exit => no state change", "6");
                        }
                        else
                        {
                            logger.Log(TraceLevel.Verbose, "UpdateConnectionStateFromSimInfo({0}): PIN is required", "7");
                            SetConnectionState("UpdateConnectionStateFromSimInfo(8)", State.SimLocked);
                            parent.UpdateFutureState("UpdateConnectionStateFromSimInfo");
                        }
                    }

                    break;

                // PIN and PUK share SimLocked, so a switch from PIN-needed to PUK-needed while
                // SimLocked is logged but changes no state.
                case L1SimStatus.PukNeeded:
                    {
                        if (oldConnectionState == State.SimLocked)
                        {
                            logger.Log(TraceLevel.Verbose, "UpdateConnectionStateFromSimInfo({0}): PUK was required - and it is still required", "9");
                            logger.Log(TraceLevel.Verbose, "UpdateConnectionStateFromSimInfo({0}): exit => no state change", "9");
                        }
                        else
                        {
                            SetConnectionState("UpdateConnectionStateFromSimInfo(10)", State.SimLocked);
                            parent.UpdateFutureState("UpdateConnectionStateFromSimInfo");
                            logger.Log(TraceLevel.Verbose, "UpdateConnectionStateFromSimInfo({0}): exit => PUK is required", "11");
                        }
                    }

                    break;

                case L1SimStatus.OK:
                    {
                        switch (oldConnectionState)
                        {
                            // These are the states in which the SIM was not yet usable. From any
                            // other state, such as Connected or SearchingForNetwork, an OK report
                            // changes nothing.
                            case State.EventWait:
                            case State.NoDevice:
                            case State.SimNotFound:
                            case State.SimLocked:
                            case State.Initial:
                            case State.Undefined:
                            case State.DeviceDisabled:
                                // SIM was not unlocked - and now it is unlocked!
                                {
                                    logger.Log(TraceLevel.Verbose, "UpdateConnectionStateFromSimInfo({0}): SIM is unlocked - searching for network", "12");
                                    SetConnectionState("UpdateConnectionStateFromSimInfo(13)", State.SearchingForNetwork);
                                    parent.UpdateFutureState("UpdateConnectionStateFromSimInfo");

                                    // A preference stored while the SIM was inaccessible is
                                    // applied now. The field is not cleared here;
                                    // OnSelectingRatPreferenceFinishedDefault clears it.
                                    if (pendingRatPreferrenceOnUnlockedSim != PreferredWanConnection.Undefined)
                                    {
                                        SetSelectedRadioAccessTechnology(pendingRatPreferrenceOnUnlockedSim);
                                    } // if
                                }

                                break;

                            default: // SIM was unlocked before - and it is still unlocked
                                logger.Log(TraceLevel.Verbose, "UpdateConnectionStateFromSimInfo({0}): SIM was unlocked - and it is still unlocked", "14");
                                logger.Log(TraceLevel.Verbose, "UpdateConnectionStateFromSimInfo({0}): exit => no state change", "14");
                                break;
                        }
                    }

                    break;

                // Unlike the PIN and PUK cases, UpdateFutureState runs on every Blocked report,
                // but SetConnectionState skips an identical state and raises no second event.
                case L1SimStatus.Blocked:
                    logger.Log(TraceLevel.Verbose, "UpdateConnectionStateFromSimInfo({0}): SIM is blocked ", "15");
                    SetConnectionState("UpdateConnectionStateFromSimInfo(16)", State.SimBlocked);
                    parent.UpdateFutureState("UpdateConnectionStateFromSimInfo");
                    break;

                // A Locked SIM maps to SimForeignlyLocked. AsyncInvokeOnMobileConStateChange
                // raises no client event for that state.
                case L1SimStatus.Locked:
                    logger.Log(TraceLevel.Verbose, "UpdateConnectionStateFromSimInfo: device is SIM locked");
                    SetConnectionState("UpdateConnectionStateFromSimInfo", State.SimForeignlyLocked);
                    parent.UpdateFutureState("UpdateConnectionStateFromSimInfo");
                    break;

                default:
                    logger.Log(TraceLevel.Verbose, "UpdateConnectionStateFromSimInfo({0}): SIM status = {1}", "17", status.ToString());
                    logger.Log(TraceLevel.Verbose, "UpdateConnectionStateFromSimInfo({0}): exit => no state change", "18");
                    break;
            }
        }

        /// <summary>
        /// States that are already searching, without network or disabled are left alone. Connected
        /// reports NoService and Disconnected reports ConnectionFailed. Every other state, with no
        /// notice, falls through to SearchingForNetwork, which arms the search timer.
        /// </summary>
        internal void UpdateConnectionStateWhenNoNetwork()
        {
            State state = connectionData.ConnectionState;

            switch (state)
            {
                case State.SearchingForNetwork:
                case State.WrongOperatorOrRat:
                // NoNetwork is kept, so after the 200 s timeout a further loss of network does not
                // start a new search window.
                case State.NoNetwork:
                case State.DeviceDisabled:
                case State.SoftwareDisabled:
                    return;
                case State.Connected:
                    parent.TriggerDisconnected(0, L0DisconnectReason.NoService);
                    break;
                case State.Disconnected:
                    parent.TriggerDisconnected(0, L0DisconnectReason.ConnectionFailed);
                    break;
            }

            logger.Log(TraceLevel.Verbose, "We are searching for network");
            SetConnectionState("UpdateConnectionStateWhenNoNetwork", State.SearchingForNetwork);
            parent.UpdateFutureState("UpdateConnectionStateWhenNoNetwork");
        }

        /// <summary>
        /// Bearer and carrier id are copied on every call, even with no network info. The name
        /// comes from the profile partner lookup when it finds one, otherwise from the name the
        /// network reports. With null info the name is cleared only if the network is not ready;
        /// otherwise the previous name stays.
        /// </summary>
        internal void UpdateCoreDataFromNetworkInfo(IL1MobileNetworkInfo networkInfo, bool networkIsReady)
        {
            connectionData.Bearer = parent.networkAndConnectionCore.NetworkRadioAccessTechnology;
            int networkcCarrierId = parent.networkAndConnectionCore.NetworkCarrierId;
            connectionData.CarrierID = networkcCarrierId;
            if (networkInfo == null)
            {
                if (!networkIsReady)
                {
                    connectionData.Network = string.Empty;
                }

                return;
            } // if

            // A carrier id of 0 or below skips the lookup, so the name reported by the network is
            // used.
            string network = GetNetworkNameFromCarrierId(networkcCarrierId);
            if (string.IsNullOrEmpty(network))
            {
                network = networkInfo.Name;
            }

            connectionData.Network = network;
        }

        /// <summary>
        /// Returns an empty string for ids of 0 or below and for ids ProfilesData cannot name.
        /// Callers treat empty as not found.
        /// </summary>
        internal string GetNetworkNameFromCarrierId(int carrierId)
        {
            string result = string.Empty;

            if (carrierId > 0)
            {
                result = ProfilesData.GetNetworkName(carrierId);
            } // if

            if (!string.IsNullOrEmpty(result))
            {
                logger.Log(TraceLevel.Verbose, "GetNetworkNameFromCarrierId: {0} -> {1} (partner)", carrierId.ToString(), result);
            }
            else
            {
                logger.Log(TraceLevel.Verbose, "GetNetworkNameFromCarrierId: {0} -> not found", carrierId.ToString());
            } // else

            return result;
        }

        /// <summary>
        /// With a connection present the flag is kept, so ReadMobileConnectionData goes on
        /// reporting SearchingForNetwork until the RAT change completes.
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
        /// Clears the connection data, pending errors and event flags. The RAT-change flag, the
        /// pending preference and both timers are not touched.
        /// </summary>
        internal void ResetData()
        {
            logger.Log(TraceLevel.Verbose, "ResetData()");
            connectionData.Reset();
            exceptions.Clear();
            eventData.EventState = EventType.None;
        }

        /// <summary>
        /// No connection and a network that is not ready: nothing changes. No connection with a
        /// ready network: Disconnecting, which stops the NIC timer. With a connection, the L1 state
        /// from networkAndConnectionCore is mapped and stored. An identical mapped state only logs
        /// a warning.
        /// </summary>
        internal void UpdateConnectionStateFromConnectionInfo(bool networkIsReady, bool connectionExists)
        {
            logger.Log(TraceLevel.Verbose, "MobileCoreOnJalnetia.UpdateConnectionStateFromConnectionInfo");

            State oldConnectionState = connectionData.ConnectionState;

            if (!connectionExists)
            {
                if (!networkIsReady)
                {
                    logger.Log(TraceLevel.Verbose, "Network is not ready - of course connection as well");
                    return;
                }

                logger.Log(TraceLevel.Verbose, "Connection state is reset");
                SetConnectionState("UpdateConnectionStateFromConnectionInfo", State.Disconnecting);
                parent.UpdateFutureState("UpdateConnectionStateFromConnectionInfo");
            }
            else
            {
                L1ConnectionState state = parent.networkAndConnectionCore.ConnectionState;
                State newState = this.ConnectionStateToState(state);
                if (oldConnectionState == newState)
                {
                    logger.Log(TraceLevel.Warning, "There was no state change, but event has arrived!");
                }
                else
                {
                    SetConnectionState("UpdateConnectionStateFromConnectionInfo", newState);
                    parent.UpdateFutureState("UpdateConnectionStateFromConnectionInfo");
                }
            }
        }

        /// <summary>
        /// Central transition. It reads the device flags under the lock, overrides the target from
        /// the device status, returns if the state is unchanged, runs the side actions for the
        /// target, stores the state and notifies. Side actions run before the store, so an
        /// exception there is logged and the old state stays. Example: device StateDisable with a
        /// request for Connecting stores DeviceDisabled.
        /// </summary>
        private void SetConnectionState(string functionName, State newState)
        {
            using (new Tracer("functionName=" + functionName + ";newState=" + newState.ToString()))
            {
                try
                {
                    // Read outside the lock. Callers that already hold informationLock keep it
                    // through the whole method.
                    State oldState = connectionData.ConnectionState;
                    bool deviceExists;
                    L1DeviceStatus deviceStatus;

                    lock (parent.informationLock)
                    {
                        deviceExists = parent.sdkAndDeviceCore.DeviceExists;
                        deviceStatus = parent.sdkAndDeviceCore.DeviceStatus;
                    }

                    // The override applies only when a device exists; with no device the requested
                    // state passes unchanged.
                    if (deviceExists)
                    {
                        switch (deviceStatus)
                        {
                            case L1DeviceStatus.HardwareDisable:
                            {
                                if (newState != State.HardwareDisabled)
                                {
                                    logger.Log(TraceLevel.Warning, "SetConnectionState: new state is corrected from {0} to HardwareDisabled.", newState.ToString());
                                    newState = State.HardwareDisabled;
                                }
                            }

                            break;

                            // SoftwareEnabled is let through so enabling can be recorded while the
                            // device still reports StateDisable; any other target becomes
                            // DeviceDisabled.
                            case L1DeviceStatus.StateDisable:
                            {
                                if (newState != State.SoftwareEnabled && newState != State.DeviceDisabled)
                                {
                                    logger.Log(TraceLevel.Warning, "SetConnectionState: new state is corrected from {0} to DeviceDisabled.", newState.ToString());
                                    newState = State.DeviceDisabled;
                                }
                            }
                            break;
                        }
                    }

                    // Compared after the override, so repeated requests while the hardware is
                    // disabled all end here as no-ops.
                    if (oldState == newState)
                    {
                        return;
                    }

                    logger.Log(TraceLevel.Info, "{0}: state change from {1} to {2}", functionName, oldState.ToString(), newState.ToString());

                    bool connectionEstablished = false;

                    // The start time and the NIC-settings run are set only when Connected is
                    // reached from a state other than Connected.
                    if ((newState == State.Connected) && (oldState != State.Connected))
                    {
                        logger.Log(TraceLevel.Verbose, "Connection is established");
                        connectionData.ConnectionStarted = DateTime.Now;
                        connectionStartTick = TickProvider.GetTickCount();
                        connectionEstablished = true;

                        string currentLibraryName = parent.CurrentLibraryName;
                        
                        // NIC settings are pushed only when the current library is not
                        // "quickstartsdk" (compared ignoring case) and the caller has elevated
                        // rights or the profile asks for a manual IPv6 address or manual IPv6 DNS.
                        if (!currentLibraryName.Equals("quickstartsdk", StringComparison.OrdinalIgnoreCase))
                        {
                            ConnectionPreference currentConnectionPreference = ProfilesData.Current;
                            bool useIpv6Manually = currentConnectionPreference.UseManualDNSv6 || currentConnectionPreference.UseManualIpv6Address;
                            
                            bool callerIsAdmin;
                            lock (parent.informationLock)
                            {
                                callerIsAdmin = parent.sdkAndDeviceCore.ElevatedRightsForConnecting;
                            } // lock

                            if (callerIsAdmin || useIpv6Manually)
                            {
                                StartSettingNicData();
                            }
                        }
                    }
                    else
                    {
                        // Only these three targets have side actions: Disconnecting stops the NIC
                        // push, NoDevice also resets data, and both searching states arm the
                        // timeout. Other targets are just stored.
                        if (newState == State.Disconnecting)
                        {
                            StopSettingNicData();
                        }
                        else if (newState == State.NoDevice)
                        {
                            // ResetData runs before the new state is written below, so the
                            // NoDevice value survives the reset.
                            ResetData();
                            StopSettingNicData();
                        }
                        else if ((newState == State.SearchingForNetwork) || (newState == State.WrongOperatorOrRat))
                        {
                            // Moving between SearchingForNetwork and WrongOperatorOrRat re-arms
                            // the timer too and restarts the 200 s window.
                            TriggerSearchingForNetworkTimer();
                        }
                    }

                    // Stored before either notification, so handlers that read the state see the
                    // new one.
                    connectionData.ConnectionState = newState;

                    if (connectionEstablished)
                    {
                        // Runs on this thread before the state event is queued. It reads bearer
                        // and carrier id from connectionData, so they should be set before
                        // Connected is reached.
                        SyncInvokeConnectionEstablished();
                    }

                    AsyncInvokeOnMobileConStateChange(newState);
                    logger.Log(TraceLevel.Info, "SendOnMobileConStateChangeEvent done.");
                }
                catch (Exception x)
                {
                    logger.Log(TraceLevel.Error, x, "SetConnectionState");
                }
            }
        }

        /// <summary>
        /// Builds a snapshot of roaming, cell id and LAC read under the lock, plus bearer and
        /// carrier id from connectionData, stamped with a fresh tick count rather than
        /// connectionStartTick, and passes it to the parent synchronously.
        /// </summary>
        private void SyncInvokeConnectionEstablished()
        {
            bool networkRoaming;
            string networkCellId;
            string networkLac;

            lock (parent.informationLock)
            {
                networkRoaming = parent.networkAndConnectionCore.NetworkRoaming;
                networkCellId = parent.networkAndConnectionCore.NetworkCellId;
                networkLac = parent.networkAndConnectionCore.NetworkLac;
            }

            ConnectionType networkRadioAccessTechnology = connectionData.Bearer;
            int networkCarrierId = connectionData.CarrierID;

            long tickCount = TickProvider.GetTickCount();
            ConnectionEstablishedInfo connectionEstablishedInfo = new ConnectionEstablishedInfo(tickCount, networkRadioAccessTechnology, networkRoaming, networkCarrierId, networkLac, networkCellId);
            parent.OnConnectionEstablished(connectionEstablishedInfo);
        }

        /// <summary>
        /// Timer callback on a pool thread. If the state has already left SearchingForNetwork and
        /// WrongOperatorOrRat, the timeout is stale and dropped. Otherwise operator selection goes
        /// back to automatic and the state becomes NoNetwork. Exceptions are logged so none escape
        /// the timer thread.
        /// </summary>
        private void SearchingForNetworkEnded(object ignored)
        {
            try
            {
                lock (parent.informationLock)
                {
                    if ((connectionData.ConnectionState != State.SearchingForNetwork) &&
                        (connectionData.ConnectionState != State.WrongOperatorOrRat))
                    {
                        logger.Log(TraceLevel.Verbose, "Searching for network has expired");
                        // nothing to do, we were in a state different from SFN/WONRAT for now, throwing away the old result.
                        return;
                    }

                    logger.Log(TraceLevel.Verbose, "Searching for network is finished -> we have no network");

                    parent.networkAndConnectionCore.SelectOperatorAutomatically();

                    SetConnectionState("SearchingForNetworkEnded", State.NoNetwork);
                    parent.UpdateFutureState("SearchingForNetworkEnded");
                }
            }
            catch (Exception x)
            {
                logger.Log(TraceLevel.Error, x);
            }
        }

        private void TriggerSearchingForNetworkTimer()
        {
            // Infinite period makes the timer one-shot, and each call replaces any due time still
            // pending.
            searchingForNetworkTimer.Change(SearchingForNetworkTimerInterval, System.Threading.Timeout.Infinite);
        }

        /// <summary>
        /// Single technologies are used as given. Auto, GsmHspa, UmtsHspa and LteCa are narrowed to
        /// the first supported entry of the priority list. If the phone is already on that PLMN and
        /// the RAT would not change, only SelectingCarrierTriggered is flagged. Otherwise the state
        /// becomes WrongOperatorOrRat, and either the operator is requested (phase one) or, for the
        /// same operator, phase two starts at once.
        /// </summary>
        internal void SelectOperatorManually(int plmn, PreferredWanConnection ratPreference)
        {
            PreferredWanConnection supportedRatPreferences;
            PreferredWanConnection selectedRatPreference;
            PreferredWanConnection wantedRatPreference;
            bool networkCarrierIdIsChanged;
            bool ratPreferenceIsChanged;
            bool networkExists;

            lock (parent.informationLock)
            {
                supportedRatPreferences = parent.networkAndConnectionCore.SupportedRatPreferences;
                selectedRatPreference = parent.networkAndConnectionCore.SelectedRatPreference;
                // True only when a network is registered and its carrier id equals the requested
                // PLMN; "changed" below means not already on that operator.
                networkExists = parent.networkAndConnectionCore.NetworkExists && (parent.networkAndConnectionCore.NetworkCarrierId == plmn);
            }

            switch (ratPreference)
            {
                case PreferredWanConnection.Umts:
                case PreferredWanConnection.GsmGprs:
                case PreferredWanConnection.Lte:
                    wantedRatPreference = ratPreference;
                    break;

                case PreferredWanConnection.Auto:
                case PreferredWanConnection.GsmHspa:
                case PreferredWanConnection.UmtsHspa:
                case PreferredWanConnection.LteCa:
                    wantedRatPreference = GetMaxSupportedRatPreference(supportedRatPreferences, ratPreference);
                    break;

                default:
                    wantedRatPreference = ratPreference;
                    break;
            } // switch

            // An Undefined result, from a preference with no supported entry, never counts as a
            // RAT change. Example: GsmHspa requested but unsupported leaves the list empty, so
            // only the operator can trigger action.
            ratPreferenceIsChanged = (wantedRatPreference != PreferredWanConnection.Undefined) && (wantedRatPreference != selectedRatPreference);
            networkCarrierIdIsChanged = !networkExists;

            if (!networkCarrierIdIsChanged && !ratPreferenceIsChanged)
            {
                logger.Log(TraceLevel.Info, "{0}: no action", "MobileCoreOnJalnetia.SelectOperatorManually");

                // The no-op path still sets SelectingCarrierTriggered in the event flags.
                eventData.EventState |= EventType.SelectingCarrierTriggered;

                return;
            }
            else
            {
                parent.networkAndConnectionCore.OperatorIsBeingSelectedManually = true;
                parent.networkAndConnectionCore.WantedPlmnForSom = plmn;

                // Runs before either phase is requested, so WrongOperatorOrRat and its 200 s
                // timeout are in place when a report comes back.
                UpdateConnectionDataFromWrongOperatorOrRat(plmn);

                if (ratPreferenceIsChanged)
                {
                    parent.networkAndConnectionCore.WantedRatPreferenceForSom = wantedRatPreference;
                }
                else
                {
                    parent.networkAndConnectionCore.WantedRatPreferenceForSom = PreferredWanConnection.Undefined;
                } // else

                if (networkCarrierIdIsChanged)
                {
                    parent.networkAndConnectionCore.SomPhase1IsBeingDone = true;
                    // The PLMN is sent as its decimal string. Phase two continues from
                    // OnSelectingOperatorFinished once the device reports the result.
                    parent.mobileDeviceAccess.SelectOperator(false, plmn.ToString());
                }
                else 
                {
                    // no SOM but SCRP => simulate SomPhase1IsFinishedWithSuccess for connectionData setting
                    lock (parent.informationLock)
                    {
                        // The lock is taken here because SomPhase1IsFinishedWithSuccess does not
                        // take it itself. Passing true sets the bearer from the wanted preference
                        // at once.
                        SomPhase1IsFinishedWithSuccess("MobileCoreOnJalnetia.SelectOperatorManually", true);
                    }
                } // else
            }
        }

        /// <summary>
        /// The shown network name is the profile partner name for the PLMN, or empty when there is
        /// none. Entering WrongOperatorOrRat arms the search timeout.
        /// </summary>
        internal void UpdateConnectionDataFromWrongOperatorOrRat(int plmn)
        {
            lock (parent.informationLock)
            {
                connectionData.Network = GetNetworkNameFromCarrierId(plmn);
                SetConnectionState("SelectOperatorManually", State.WrongOperatorOrRat);
                parent.UpdateFutureState("UpdateConnectionDataFromWrongOperatorOrRat");
            }
        }

        /// <summary>
        /// Both callers here hold informationLock around this call. With a wanted RAT it marks
        /// phase two, sends the preference and clears the wanted value;
        /// OnSelectingRatPreferenceFinishedDefault later clears the phase-two and manual flags.
        /// Without one, manual selection is complete and its flags are cleared here.
        /// </summary>
        internal void SomPhase1IsFinishedWithSuccess(string functionName, bool updateBearer)
        {
            PreferredWanConnection wantedRatPreference = parent.networkAndConnectionCore.WantedRatPreferenceForSom;
            if (wantedRatPreference != PreferredWanConnection.Undefined)
            {
                logger.Log(TraceLevel.Info, "{0}: wantedRatPreference={1}", functionName, wantedRatPreference.ToString());

                if (updateBearer)
                {
                    connectionData.Bearer = RatFrom(wantedRatPreference);
                }

                // no OnRatPreferenceChanged triggering
                parent.networkAndConnectionCore.SomPhase2IsBeingDone = true;
                parent.mobileDeviceAccess.SetSelectedRadioAccessPreference(wantedRatPreference);
                parent.networkAndConnectionCore.WantedRatPreferenceForSom = PreferredWanConnection.Undefined;
            }
            else
            {
                parent.networkAndConnectionCore.OperatorIsBeingSelectedManually = false;
                parent.networkAndConnectionCore.WantedPlmnForSom = 0;
            } // else
        }

        /// <summary>
        /// Only Umts, GsmGprs and Lte have a bearer equivalent. Every other preference, for example
        /// LteCa, gives ConnectionType.No until a later network update or UpdateRat supplies the
        /// real technology.
        /// </summary>
        private ConnectionType RatFrom(PreferredWanConnection ratPref)
        {
            ConnectionType ret = ConnectionType.No;
            switch (ratPref)
            {
                case PreferredWanConnection.Umts:
                    ret = ConnectionType.Umts;
                    break;

                case PreferredWanConnection.GsmGprs:
                    ret = ConnectionType.Gsm;
                    break;

                case PreferredWanConnection.Lte:
                    ret = ConnectionType.Lte;
                    break;

                default:
                    break;
            }

            return ret;
        }
        // Check if identified RAT preference is supported and return it if yes.
        // If not loop for supported RAT priority list.
        internal PreferredWanConnection GetMaxSupportedRatPreference(PreferredWanConnection supportedRatPreferences, PreferredWanConnection startingRatPreference)
        {
            bool ratFound = false;
            int priorityListCount = RatPreferencePriorityList.Length;
            for (int index = 0; index < priorityListCount; ++index)
            {
                PreferredWanConnection currentPriority = RatPreferencePriorityList[index];
                if (!ratFound)
                {
                    if (currentPriority != startingRatPreference)
                    {
                        continue;
                    }
                    ratFound = true;
                }

                bool isSupported = this.IsRatPreferenceSupported(supportedRatPreferences, currentPriority);
                if (isSupported)
                {
                    return currentPriority;
                }
            } // for

            return PreferredWanConnection.Undefined;
        }

        /// <summary>
        /// The preferences are compared as bit flags: any shared bit counts as supported.
        /// </summary>
        private bool IsRatPreferenceSupported(PreferredWanConnection supportedRatPreferences, PreferredWanConnection ratPreference)
        {
            return (supportedRatPreferences & ratPreference) != 0;
        }

        /// <summary>
        /// Refuses while available networks are being queried or when no device exists. Its only
        /// caller here runs it under informationLock.
        /// </summary>
        private bool IsChangingRatPreferenceAllowed()
        {
            if (parent.networkAndConnectionCore.AvailableNetworksAreBeingQueried)
            {
                logger.Log(TraceLevel.Warning, "{0}: not allowed, querying is already running", "MobileCoreOnJalnetia.IsChangingRatPreferenceAllowed");
                return false;
            }

            if (!parent.sdkAndDeviceCore.DeviceExists)
            {
                logger.Log(TraceLevel.Warning, "{0}: not allowed, device does not exist", "MobileCoreOnJalnetia.IsChangingRatPreferenceAllowed");
                return false;
            }

            return true;
        }

        /// <summary>
        /// The checks run in order under the lock. A refusal or an already-selected preference
        /// clears the in-progress flag; a change in progress rejects new requests; Undefined is
        /// rejected; an inaccessible SIM stores the request as pending. Otherwise the flags are set
        /// and the request is sent after the lock is released. Completion arrives in
        /// OnSelectingRatPreferenceFinishedDefault.
        /// </summary>
        internal void SetSelectedRadioAccessTechnology(PreferredWanConnection wantedRatPreference)
        {            
            logger.Log(TraceLevel.Info, "{0}: wantedRatPreference={1}", "MobileCoreOnJalnetia.SetSelectedRadioAccessTechnology", wantedRatPreference.ToString());

            bool allowed;
            bool simIsAccessible;
            lock (parent.informationLock)
            {
                allowed = this.IsChangingRatPreferenceAllowed();
                if (!allowed)
                {
                    ratPreferenceIsBeingChanged = false;
                    return;
                }

                if (parent.networkAndConnectionCore.SelectedRatPreference == wantedRatPreference)
                {
                    logger.Log(TraceLevel.Warning, "{0}: already selected {1}", "MobileCoreOnJalnetia.SetSelectedRadioAccessTechnology", wantedRatPreference.ToString());
                    ratPreferenceIsBeingChanged = false;
                    return;
                }

                if (ratPreferenceIsBeingChanged)
                {
                    logger.Log(TraceLevel.Warning, "{0} pending. Ignore {1}", "MobileCoreOnJalnetia.SetSelectedRadioAccessTechnology", wantedRatPreference.ToString());
                    return;
                }

                if (wantedRatPreference == PreferredWanConnection.Undefined)
                {
                    logger.Log(TraceLevel.Error, "{0}: wantedRatPreference=0x00", "MobileCoreOnJalnetia.SetSelectedRadioAccessTechnology");
                    return;
                }

                simIsAccessible = parent.simCore.SimIsAccessible;
                if (!simIsAccessible)
                {
                    logger.Log(TraceLevel.Info, "{0}: pending", "MobileCoreOnJalnetia.SetSelectedRadioAccessTechnology");
                    // Later requests while the SIM stays inaccessible overwrite this value, so
                    // only the last one is applied when the SIM reports OK.
                    this.pendingRatPreferrenceOnUnlockedSim = wantedRatPreference;
                    return;
                }

                ratPreferenceIsBeingChanged = true;
                parent.networkAndConnectionCore.QanPhase1IsBeingDone = false;
                parent.networkAndConnectionCore.CurrentRatPreferenceIsBeingSet = true;
                parent.networkAndConnectionCore.WantedRatPreferenceForScrp = wantedRatPreference;
            }

            // Sent outside the lock. The flag set above already blocks duplicate requests until
            // completion.
            parent.mobileDeviceAccess.SetSelectedRadioAccessPreference(wantedRatPreference);
        }

        /// <summary>
        /// While the device reports StateDisable, SoftwareEnabled passes the override in
        /// SetConnectionState but SoftwareDisabled becomes DeviceDisabled. HardwareDisable turns
        /// either target into HardwareDisabled.
        /// </summary>
        internal void UpdateConnectionStateFromEnablingOrDisablingDevice(bool enable)
        {
            State newState = enable ? State.SoftwareEnabled : State.SoftwareDisabled;
            SetConnectionState("SetSoftwareEnabled", newState);
            parent.UpdateFutureState("UpdateConnectionStateFromEnablingOrDisablingDevice");
        }

        /// <summary>
        /// Acts only from Undefined, so a repeated start leaves any state already reached.
        /// </summary>
        internal void UpdateConnectionStateFromStart()
        {
            if (connectionData.ConnectionState == State.Undefined)
            {
                SetConnectionState("Start", State.Initial);
                parent.UpdateFutureState("UpdateConnectionStateFromStart");
            }
        }

        /// <summary>
        /// Works on a clone made under the lock. A pending RAT change is reported as
        /// SearchingForNetwork even while actually Connected; Duration then stays 0 and the bearer
        /// is not refreshed. Example: Connected with a change in progress returns
        /// SearchingForNetwork with Duration 0.
        /// </summary>
        internal ConnectionData ReadMobileConnectionData()
        {
            ConnectionData result;
            lock (parent.informationLock)
            {
                result = connectionData.Clone();

                // if pendingSelectingRatPreference simulate searching
                if (ratPreferenceIsBeingChanged)
                {
                    logger.Log(TraceLevel.Verbose, "MobileCoreOnJalnetia.ReadMobileConnectionData: selectingRatPending simulate searching");
                    result.ConnectionState = State.SearchingForNetwork;
                }
            } // lock

            result.Duration = 0;

            if (result.ConnectionState == State.Connected)
            {
                // Duration counts whole seconds from connectionStartTick. Only the returned copy
                // gets the live bearer; the stored record keeps its value.
                result.Duration = Utilities.DurationInSeconds(connectionStartTick);
                UpdateRat(result);
            }

            return result;
        }

        /// <summary>
        /// The parameter hides the field of the same name, so only the copy passed in is changed.
        /// With no network registered the copy keeps its stored bearer.
        /// </summary>
        private void UpdateRat(ConnectionData connectionData)
        {
            bool networkExists;
            ConnectionType networkRadioAccessTechnology;

            lock (parent.informationLock)
            {
                networkExists = parent.networkAndConnectionCore.NetworkExists;
                networkRadioAccessTechnology = parent.networkAndConnectionCore.NetworkRadioAccessTechnology;
            }

            if (networkExists)
            {
                connectionData.Bearer = networkRadioAccessTechnology;
            }
        }

        /// <summary>
        /// Read and clear: pending errors go into the result, the flags are returned, and the
        /// stored flags are reset to None so each flag is reported once. ErrorCreated is added
        /// whenever the collection built from the errors is not null.
        /// </summary>
        internal EventData ReadEventData()
        {
            EventData result = new EventData();
            lock (parent.informationLock)
            {
                result.Errors = EventData.CreateReadOnlyCollection(exceptions);

                exceptions.Clear();
                result.EventState = eventData.EventState;
                if (result.Errors != null)
                {
                    result.EventState |= EventType.ErrorCreated;
                    eventData.EventState |= EventType.ErrorCreated;
                }

                if (eventData.EventState != EventType.None)
                {
                    logger.Log(TraceLevel.Verbose, "### ReadEventData:  EventState=" + eventData.EventState);
                    eventData.EventState = EventType.None;
                }
            } // lock

            return result;
        }

        /// <summary>
        /// Unlike UpdateConnectionStateFromStart, this sets Initial from any state, subject to the
        /// device-status override.
        /// </summary>
        internal void UpdateConnectionStateFromCheckDevices()
        {
            SetConnectionState("CheckDevices", State.Initial);
            parent.UpdateFutureState("UpdateConnectionStateFromCheckDevices");
        }

        /// <summary>
        /// Raised through parent.delegateHandler.AsyncInvoke, so handlers run apart from the thread
        /// that changed the state.
        /// </summary>
        internal event Action<MobileConState> OnMobileConStateChange;

        /// <summary>
        /// Maps internal states to client states; WrongOperatorOrRat appears to clients as
        /// SelectingOperator. States without a case, such as SimBlocked and SimForeignlyLocked,
        /// return early and raise no event.
        /// </summary>
        private void AsyncInvokeOnMobileConStateChange(State state)
        {
            MobileConState mobileConState = MobileConState.Unknown;
            switch (state)
            {
                case State.Undefined:
                    mobileConState = MobileConState.Undefined;
                    break;

                case State.Initial:
                    mobileConState = MobileConState.Initial;
                    break;

                case State.EventWait:
                    mobileConState = MobileConState.EventWait;
                    break;

                case State.Connecting:
                    mobileConState = MobileConState.Connecting;
                    break;

                case State.Disconnecting:
                    mobileConState = MobileConState.Disconnecting;
                    break;

                case State.Disconnected:
                    mobileConState = MobileConState.Disconnected;
                    break;

                case State.NoDevice:
                    mobileConState = MobileConState.NoDevice;
                    break;

                case State.NoNetwork:
                    mobileConState = MobileConState.NoNetwork;
                    break;

                case State.SimNotFound:
                    mobileConState = MobileConState.SimNotFound;
                    break;

                case State.SimLocked:
                    mobileConState = MobileConState.SimLocked;
                    break;

                case State.SearchingForNetwork:
                    mobileConState = MobileConState.SearchingForNetwork;
                    break;

                case State.Connected:
                    mobileConState = MobileConState.Connected;
                    break;

                case State.LanguageUpdate:
                    mobileConState = MobileConState.LanguageUpdate;
                    break;

                case State.WrongOperatorOrRat:
                    mobileConState = MobileConState.SelectingOperator;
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

                case State.SoftwareEnabled:
                    mobileConState = MobileConState.SoftwareEnabled;
                    break;

                case State.JalnetiaUndefined:
                    mobileConState = MobileConState.Unknown;
                    break;

                default:
                    // other state changes are not relevant for the clients
                    return;
            } // switch

            logger.Log(TraceLevel.Info, "AsyncInvokeOnMobileConStateChange: {0}", mobileConState);
            parent.delegateHandler.AsyncInvoke(OnMobileConStateChange, mobileConState);
        }

        /// <summary>
        /// Resets the attempt counter and schedules the first tick with a due time of 0, so it runs
        /// at once on a pool thread.
        /// </summary>
        private void StartSettingNicData()
        {
            logger.Log(TraceLevel.Verbose, "StartSetNicData");
            settingNicDataCounter = 0;
            RestartSettingNicData(true);
        }

        /// <summary>
        /// Copies the current profile's IP, DNS and WINS settings into a config for the device and
        /// adapter and hands it to the communicator. It also resets the check flags from the
        /// profile on every call, so both checks must pass in the same tick. A null profile returns
        /// before any flag is touched.
        /// </summary>
        private void SetNicData()
        {
            using (new Tracer())
            {
                try
                {
                    ConnectionPreference connectionPreference = ProfilesData.Current;
                    if (connectionPreference == null)
                    {
                        return;
                    }

                    NetworkAdapterConfigData config = new NetworkAdapterConfigData();

                    lock (parent.informationLock)
                    {
                        config.DeviceId = parent.sdkAndDeviceCore.DeviceInstanceId;
                    } // lock

                    // With no current WAN, NetworkAdapterId stays at the config's default.
                    if (MisaliaSettings.Profile.Wans.Current != null)
                    {
                        config.NetworkAdapterId = MisaliaSettings.Profile.Wans.Current.NetworkAdapterId;
                        logger.Log(TraceLevel.Info, "Wans.Current.NetworkAdapterId=" + MisaliaSettings.Profile.Wans.Current.NetworkAdapterId);
                    }
                    else
                    {
                        logger.Log(TraceLevel.Info, "Wans.Current is null");
                    } // else

                    config.UseManualIpAddress = connectionPreference.UseManualIpAddress;
                    config.UseManualIpAddressV6 = connectionPreference.UseManualIpv6Address;
                    config.IpAddress = connectionPreference.IpAddress;
                    config.IpAddressV6 = connectionPreference.Ipv6Address;
                    config.UseManualDns = connectionPreference.UseManualDNS;
                    config.UseManualDnsV6 = connectionPreference.UseManualDNSv6;
                    config.PrimaryDns = connectionPreference.PrimaryDNS;
                    config.PrimaryDnsV6 = connectionPreference.PrimaryDNSv6;
                    config.SecondaryDns = connectionPreference.SecondaryDNS;
                    config.SecondaryDnsV6 = connectionPreference.SecondaryDNSv6;
                    config.UseManualWins = connectionPreference.UseManualWINS;
                    config.PrimaryWins = connectionPreference.PrimaryWINS;
                    config.SecondaryWins = connectionPreference.SecondaryWINS;

                    settingNicDataIpOk = !connectionPreference.UseManualIpAddress;
                    settingNicDataIpToSet = connectionPreference.IpAddress;

                    settingNicDataIsDnsOk = !connectionPreference.UseManualDNS;
                    settingNicDataDnsToSet[0] = connectionPreference.PrimaryDNS;
                    settingNicDataDnsToSet[1] = connectionPreference.SecondaryDNS;

                    logger.Log(TraceLevel.Verbose, "SetNicData: " + connectionPreference);
                    parent.communicator.SetIpSettings(config);
                }
                catch (Exception x)
                {
                    logger.Log(TraceLevel.Error, x);
                }
            }
        }

        /// <summary>
        /// A missing device or an adapter that is not ready returns false without counting the
        /// attempt. Otherwise each tick counts one attempt, pushes the settings and checks IP, then
        /// DNS. The run ends when both pass or the counter exceeds 60; an exception returns false,
        /// so the timer keeps retrying.
        /// </summary>
        private bool IsSettingNicDataSuccessful()
        {
            using (new Tracer())
            {
                try
                {
                    bool deviceExists;
                    string deviceInstanceId;
                    lock (parent.informationLock)
                    {
                        deviceExists = parent.sdkAndDeviceCore.DeviceExists;
                        deviceInstanceId = parent.sdkAndDeviceCore.DeviceInstanceId;
                    } // lock

                    if (!deviceExists)
                    {
                        logger.Log(TraceLevel.Info, "No current device, return false");
                        return false;
                    }

                    // Adapter readiness is checked by device instance id, while the IP and DNS
                    // checks use this adapter id from the current WAN.
                    Guid networkAdapterId = MisaliaSettings.Profile.Wans.Current.NetworkAdapterId;
                    if (!parent.adapterHandler.IsAdapterReadyToUse(deviceInstanceId))
                    {
                        logger.Log(TraceLevel.Info, "Adapter is not ready to use, return false");
                        return false;
                    }

                    ++settingNicDataCounter;
                    this.SetNicData();

                    if (!settingNicDataIpOk)
                    {
                        logger.Log(TraceLevel.Verbose, "IP NOT OK");
                        settingNicDataIpOk = parent.adapterHandler.IsIpOk(networkAdapterId, this.settingNicDataIpToSet);
                    }

                    if (!settingNicDataIsDnsOk)
                    {
                        logger.Log(TraceLevel.Verbose, "DNS NOT OK");
                        settingNicDataIsDnsOk = parent.adapterHandler.IsDnsOk(networkAdapterId, settingNicDataDnsToSet);
                        logger.Log(TraceLevel.Info, "settingNicDataIsDnsOk=" + settingNicDataIsDnsOk);
                    }
                    // Example: with DNS never confirmed, the 61st counted attempt returns true and
                    // the run stops anyway.
                    if ((settingNicDataIpOk && settingNicDataIsDnsOk) || (settingNicDataCounter > 60))
                    {
                        logger.Log(TraceLevel.Verbose, "EndSetNicData SetCount: " + settingNicDataCounter);
                        return true;
                    }

                    return false;
                }
                catch (Exception x)
                {
                    logger.Log(TraceLevel.Error, x);
                    return false;
                }
            }
        }

        /// <summary>
        /// Each tick either stops the timer or re-arms it 500 ms after the work ends, so ticks
        /// never overlap. The lock also keeps the check and its rescheduling together.
        /// </summary>
        private void SettingNicDataTimerTick(object notUsed)
        {
            try
            {
                lock (settingNicDataLock)
                {
                    bool isReady = IsSettingNicDataSuccessful();
                    if (isReady)
                    {
                        StopSettingNicData();
                    }
                    else
                    {
                        RestartSettingNicData(false);
                    }
                }
            }
            catch (Exception x)
            {
                logger.Log(TraceLevel.Error, x);
            }
        }

        internal void StopSettingNicData()
        {
            // Infinite due time and period disable the timer. No new tick is scheduled until
            // StartSettingNicData arms it again.
            settingNicDataTimer.Change(System.Threading.Timeout.Infinite, System.Threading.Timeout.Infinite);
        }

        private void RestartSettingNicData(bool firstTime)
        {
            // The first run fires at once, and each retry fires 500 ms after the previous tick
            // finished.
            int dueInterval = firstTime ? 0 : 500 /* [ms] */;
            settingNicDataTimer.Change(dueInterval, System.Threading.Timeout.Infinite);
        }

        /// <summary>
        /// A null parent throws ArgumentNullException. Both timers are built from callback-only
        /// constructors, so they stay disarmed until first armed.
        /// </summary>
        internal MobileCoreOnJalnetia(MobileCore parent)
        {
            if (parent == null)
            {
                throw new ArgumentNullException("parent");
            }

            this.parent = parent;

            logger = LoggerProvider.GetKnownLogger(KnownLoggerType.logVerbose, "MOBILE");
            exceptions = new List<Exception>();

            connectionData = new ConnectionData();
            eventData = new EventData();

            pendingRatPreferrenceOnUnlockedSim = PreferredWanConnection.Undefined;

            searchingForNetworkTimer = new Timer(SearchingForNetworkEnded);
            getDevicesDescriptionsCallsCount = 0;
            settingNicDataCounter = 0;

            settingNicDataTimer = new Timer(SettingNicDataTimerTick);
            settingNicDataIpOk = false;
            settingNicDataIpToSet = string.Empty;

            settingNicDataIsDnsOk = false;
            settingNicDataDnsToSet = new string[2];
            settingNicDataLock = new object();

            ratPreferenceIsBeingChanged = false;
        }

        /// <summary>
        /// Entry order is the search order of GetMaxSupportedRatPreference, from the broadest
        /// preference down. A starting preference can only fall back to entries after it, so
        /// reordering changes which fallback is chosen.
        /// </summary>
        private static PreferredWanConnection[] RatPreferencePriorityList = new PreferredWanConnection[] { PreferredWanConnection.Auto, PreferredWanConnection.LteCa, PreferredWanConnection.UmtsHspa, PreferredWanConnection.GsmHspa };
    }

}
