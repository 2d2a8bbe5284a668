/*
 * Keeps the mobile device's network and data-connection status in the static members of
 * NetworkAndConnectionCoreVariables, and drives operator selection and the search for available
 * networks. Update receives a bitmask of changes together with the current device, network and
 * connection info objects. It stores each changed value, passes changes to reporting and
 * customization through thread-pool work items, and returns transition flags to the caller. Search
 * and selection requests are queued to the thread pool; each decides under parent.informationLock
 * whether it may run and sets phase flags there, then calls the device access layer outside the
 * lock. Completion callbacks clear those flags again, and a one-shot timer clears them when a
 * search never finishes.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Galrotro.DeviceAccess.Contracts;
using Galrotro.Data;
using Galrotro.LogEngine;
using Galrotro.Base.Contracts;
using System.Threading;



namespace Galrotro.Core.Internals.MobileCore
{
    /// <summary>
    /// Holds almost no state of its own: the properties read and write the static members of
    /// NetworkAndConnectionCoreVariables. The only instance state is the available-network list,
    /// its timer and the event delegate. Code that changes those shared values outside Update takes
    /// parent.informationLock first, so new code touching them should take that lock too.
    /// </summary>
    internal class NetworkAndConnectionCore
    {
        /// <summary>
        /// Format for the warning logged when a traffic count drops below its baseline; {0} is
        /// "received" or "sent", {1} the negative value and {2} the corrected value "0".
        /// </summary>
        private const string MessageForDataCorrection = "NetworkAndConnectionCore: Current {0} bytes in mobile core must be corrected ({1} -> {2})!";
        /// <summary>
        /// Milliseconds passed to the one-shot timer when a network search starts, so a search that
        /// is never finished is cleared after 180 seconds.
        /// </summary>
        private const long TimeoutForQueryingAvailableNetworks = 180000L;
        /// <summary>
        /// Milliseconds that OnSelectingRatPreferenceFinishedForQueryNetworks sleeps between
        /// switching the radio access preference and starting the search.
        /// </summary>
        private const int QualcommChipTimeout = 5000;
        /// <summary>
        /// Threshold in bytes for the first positive download sample after a connection is made; a
        /// larger sample becomes the download baseline in full.
        /// </summary>
        private const long MaximumInitialConnectionDataDownload = 4000L;
        /// <summary>
        /// Amount in bytes taken off an oversized first upload sample to form the upload baseline;
        /// for example, a first sample of 12000 gives a baseline of 7000.
        /// </summary>
        private const long HalfMaximumInitialConnectionDataUpload = 5000L;
        /// <summary>
        /// Threshold in bytes for the first positive upload sample; only samples above this value
        /// get a baseline, so a sample of 10000 or less leaves the baseline at 0.
        /// </summary>
        private const long MaximumInitialConnectionDataUpload = 10000L;

        /// <summary>
        /// Aliases for the L1MobileDeviceAccessChange flags tested by Update; a device added or
        /// removed counts as a change of both the RAT preference info and the operator selection
        /// mode.
        /// </summary>
        private const L1MobileDeviceAccessChange DeviceAddedOrRemoved = L1MobileDeviceAccessChange.TypeChange;
        private const L1MobileDeviceAccessChange DeviceIdentityChanged = L1MobileDeviceAccessChange.IdentityChange;
        private const L1MobileDeviceAccessChange DeviceOperatorChanged = L1MobileDeviceAccessChange.OperatorChange;
        /// <summary>
        /// A network added or removed switches on evaluation of carrier, roaming, signal strength
        /// and location at once in Update.
        /// </summary>
        private const L1MobileDeviceAccessChange NetworkAddedOrRemoved = L1MobileDeviceAccessChange.NetworkCollectionChange;
        private const L1MobileDeviceAccessChange NetworkCarrierChanged = L1MobileDeviceAccessChange.NetworkCarrierChange;
        private const L1MobileDeviceAccessChange NetworkRoamingChanged = L1MobileDeviceAccessChange.NetworkRoamingChange;
        private const L1MobileDeviceAccessChange NetworkSignalStrengthChanged = L1MobileDeviceAccessChange.NetworkSignalStrengthChange;
        private const L1MobileDeviceAccessChange NetworkLocationChanged = L1MobileDeviceAccessChange.NetworkLocationChange;
        /// <summary>
        /// Mask of every network-related flag; if any of them is set in the change, Update adds
        /// ToBeRemovedNetwork to its result.
        /// </summary>
        private const L1MobileDeviceAccessChange ToBeRemovedNetworkChanged =
    NetworkAddedOrRemoved | NetworkCarrierChanged | NetworkRoamingChanged | NetworkSignalStrengthChanged | NetworkLocationChanged;

        /// <summary>
        /// A connection added or removed switches on evaluation of both the connection state and
        /// the traffic counts in Update.
        /// </summary>
        private const L1MobileDeviceAccessChange ConnectionAddedOrRemoved = L1MobileDeviceAccessChange.ConnectionCollectionChange;
        private const L1MobileDeviceAccessChange ConnectionDataChanged = L1MobileDeviceAccessChange.DataChange;
        private const L1MobileDeviceAccessChange ConnectionStateChanged = L1MobileDeviceAccessChange.StateChange;

        private readonly Logger logger;
        private readonly MobileCore parent;

        /// <summary>
        /// Reused on each finished search: it is cleared and refilled, then passed to the event
        /// handlers and to parent.AddAvailableNetworks.
        /// </summary>
        private readonly List<Network> availableNetworks;
        /// <summary>
        /// Created without a due time, so it stays idle until QueryAvailableNetworksInThreadPool
        /// arms it; the other methods disarm it with Timeout.Infinite.
        /// </summary>
        private readonly Timer timerForQueryingAvailableNetworks;

        internal NetworkAndConnectionCore(MobileCore parent)
        {
            // The logger comes from the provider for the main service thread, with the "MOBILE"
            // tag.
            this.logger = LoggerProvider.GetKnownLogger(KnownLoggerType.MAIN_SERVICE_THREAD, "MOBILE");
            this.parent = parent;

            availableNetworks = new List<Network>();
            // The constructor of System.Threading.Timer that takes only a callback starts
            // disabled, so no timeout can fire before a search begins.
            timerForQueryingAvailableNetworks = new Timer(
                TimeoutForQueryingAvailableNetworksIsReached);
        }

        /// <summary>
        /// Backing delegate for the event, written only through the compare-and-swap loops below
        /// and read when a search finishes.
        /// </summary>
        private Action<IEnumerable<Network>> queryingAvailableNetworksFinished;
        internal event Action<IEnumerable<Network>> QueryingAvailableNetworksFinished
        {
            // Adds the handler without a lock: it builds the combined delegate from a snapshot and
            // retries if another thread replaced the field in the meantime.
            add
            {
                Action<IEnumerable<Network>> originalHandler;
                Action<IEnumerable<Network>> modifiedHandler;
                do
                {
                    originalHandler = queryingAvailableNetworksFinished;
                    modifiedHandler = (Action<IEnumerable<Network>>)Delegate.Combine(originalHandler, value);
                }
                while (Interlocked.CompareExchange(ref queryingAvailableNetworksFinished, modifiedHandler, originalHandler) != originalHandler);
            }
            // Removes a handler with the same retry loop as add; removing a handler that was never
            // added leaves the delegate unchanged.
            remove
            {
                Action<IEnumerable<Network>> originalHandler;
                Action<IEnumerable<Network>> modifiedHandler;
                do
                {
                    originalHandler = queryingAvailableNetworksFinished;
                    modifiedHandler = (Action<IEnumerable<Network>>)Delegate.Remove(originalHandler, value);
                }
                while (Interlocked.CompareExchange(ref queryingAvailableNetworksFinished, modifiedHandler, originalHandler) != originalHandler);
            }
        }

        /// <summary>
        /// The supported preferences as last read from the device info, before correction; Update
        /// stores this value and QueryAvailableNetworksInThreadPool reads it.
        /// </summary>
        internal PreferredWanConnection SupportedRatPreferences
        {
            get { return NetworkAndConnectionCoreVariables.originalSupportedRatPreferences; }
        }

        /// <summary>
        /// The selected preference as last read from the device info;
        /// QueryAvailableNetworksInThreadPool compares it with the wanted preference to decide
        /// whether a switch is needed before searching.
        /// </summary>
        internal PreferredWanConnection SelectedRatPreference
        {
            get { return NetworkAndConnectionCoreVariables.originalSelectedRatPreference; }
        }

        /// <summary>
        /// True from the moment a search is started until it finishes, times out or is stopped;
        /// IsStartingQanAllowed turns a second start away while it is set.
        /// </summary>
        internal bool AvailableNetworksAreBeingQueried
        {
            get { return NetworkAndConnectionCoreVariables.availableNetworksAreBeingQueried; }
        }

        /// <summary>
        /// The write-only properties below pass their value to the matching setter of
        /// NetworkAndConnectionCoreVariables and do not take parent.informationLock themselves.
        /// </summary>
        internal bool QanPhase1IsBeingDone
        {
            set { NetworkAndConnectionCoreVariables.SetQanPhase1IsBeingDone(value); }
        }

        internal bool OperatorIsBeingSelectedManually
        {
            set { NetworkAndConnectionCoreVariables.SetOperatorIsBeingSelectedManually(value); }
        }

        internal int WantedPlmnForSom
        {
            set { NetworkAndConnectionCoreVariables.SetWantedPlmnForSom(value); }
        }

        internal PreferredWanConnection WantedRatPreferenceForSom
        {
            get { return NetworkAndConnectionCoreVariables.wantedRatPreferenceForSom; }
            set { NetworkAndConnectionCoreVariables.SetWantedRatPreferenceForSom(value); }
        }

        internal bool SomPhase1IsBeingDone
        {
            set { NetworkAndConnectionCoreVariables.SetSomPhase1IsBeingDone(value); }
        }

        internal bool SomPhase2IsBeingDone
        {
            set { NetworkAndConnectionCoreVariables.SetSomPhase2IsBeingDone(value); }
        }

        internal bool CurrentRatPreferenceIsBeingSet
        {
            set { NetworkAndConnectionCoreVariables.SetCurrentRatPreferenceIsBeingSet(value); }
        }

        internal PreferredWanConnection WantedRatPreferenceForScrp
        {
            set { NetworkAndConnectionCoreVariables.SetWantedRatPreferenceForScrp(value); }
        }

        /// <summary>
        /// The getters from here on read the values that Update last stored.
        /// </summary>
        internal bool NetworkExists
        {
            get { return NetworkAndConnectionCoreVariables.networkExists; }
        }

        /// <summary>
        /// True when Update saw connection info without network info and therefore treated a
        /// network as present.
        /// </summary>
        internal bool NetworkIsBeingFaked
        {
            get { return NetworkAndConnectionCoreVariables.networkIsBeingFaked; }
        }

        internal ConnectionType NetworkRadioAccessTechnology
        {
            get { return NetworkAndConnectionCoreVariables.networkRadioAccessTechnology; }
        }

        internal int NetworkCarrierId
        {
            get { return NetworkAndConnectionCoreVariables.networkCarrierId; }
        }

        internal bool NetworkRoaming
        {
            get { return NetworkAndConnectionCoreVariables.networkRoaming; }
        }

        internal int NetworkSignalStrength
        {
            get { return NetworkAndConnectionCoreVariables.networkSignalStrength; }
        }

        internal bool NetworkSignalExists
        {
            get { return NetworkAndConnectionCoreVariables.networkSignalExists; }
        }

        internal string NetworkCellId
        {
            get { return NetworkAndConnectionCoreVariables.networkCellId; }
        }

        internal string NetworkLac
        {
            get { return NetworkAndConnectionCoreVariables.networkLac; }
        }

        internal string NetworkRncId
        {
            get { return NetworkAndConnectionCoreVariables.networkRncId; }
        }

        internal bool ConnectionExists
        {
            get { return NetworkAndConnectionCoreVariables.connectionExists; }
        }

        internal L1ConnectionState ConnectionState
        {
            get { return NetworkAndConnectionCoreVariables.connectionState; }
        }

        internal bool ConnectionIsActive
        {
            get { return NetworkAndConnectionCoreVariables.connectionIsActive; }
        }

        internal long ConnectionDataDownload
        {
            get { return NetworkAndConnectionCoreVariables.connectionDataDownload; }
        }

        internal long ConnectionDataUpload
        {
            get { return NetworkAndConnectionCoreVariables.connectionDataUpload; }
        }

        /// <summary>
        /// Folds one change notification into the shared state and returns
        /// NetworkAndConnectionCoreTransition flags: ToBeRemovedNetwork, NetworkSignalStrength,
        /// ConnectionState, ConnectionIsActive and ConnectionData, each added only when the
        /// matching value changed. A null info object means that part is not available, and its
        /// fields are stored as 0, false, empty or Undefined. The steps run in a fixed order: first
        /// device info, then network, then connection state before traffic data, and last the
        /// permission flags that depend on them.
        /// </summary>
        internal NetworkAndConnectionCoreTransition Update(
            L1MobileDeviceAccessChange change, 
            IL1MobileDeviceInfo deviceInfo, 
            IL1MobileNetworkInfo networkInfo, 
            IL1MobileConnectionInfo connectionInfo,
            bool deviceIsActive, 
            bool simIsAccessible, 
            bool deviceExistsIsChanged, 
            bool simIsAccessibleIsChanged)
        {

            // localVariables

            bool isAnyNetworkChange;
            // Starts empty and collects flags with |=, so one call can report several transitions.
            NetworkAndConnectionCoreTransition returnValue = NetworkAndConnectionCoreTransition.NoTransition;
            bool isRatPreferenceInfoForDeviceDescriptionEvaluated;
            bool isOperatorSelectionModeEvaluatedByDeviceDescription;

            bool isNetworkCarrierEvaluated;
            bool isNetworkRoamingEvaluated;
            bool isNetworkSignalStrengthEvaluated;
            bool isNetworkLocationEvaluated;

            bool isConnectionStateEvaluated;
            bool isConnectionDataEvaluated;

            bool ratPreferencesAreChanged;

            bool needToUpdateSupportedRatPreferences;
            bool needToUpdateSelectedRatPreference;

            bool needToUpdateQueryingAvailableNetworksIsAllowed;
            bool needToUpdateSelectingOperatorManuallyIsAllowed;
            bool needToUpdateSelectingOperatorAutomaticallyIsAllowed;
            bool needToUpdateSettingCurrentRatPreferenceIsAllowed;
            bool needToUpdateStartingQanIsAllowed;
            bool needToResetOperatorIsBeingSelectedAutomatically;

            bool deviceSpecificationsAreAccessible;
            PreferredWanConnection originalSupportedRatPreferences;
            PreferredWanConnection originalSelectedRatPreference;
            bool operatorSelectionModeIsAutomatic;
            bool networkInfoIsAccessible;
            bool connectionInfoIsAccessible;
            bool networkMayExist;
            bool networkIsMocked;
            long tickCount;

            // variables for carrier
            int carrierId;
            ConnectionType radioAccessTechnology;
            long carrierChangeTicks;

            // variables for roaming
            bool roamingIndicator;
            long roamingChangeTicks;

            // variables for location
            string cellId;
            string lac;
            string rncId;
            bool locationIsChanged;
            long locationChangeTicks;

            L1ConnectionState connectionState;
            bool connectionIsActive;
            long connectionDataDownload;
            long connectionDataUpload;
            bool waitingForPositiveConnectionDataSample;
            bool connectionDataAreChanged;


            // startOfBody

            // 1st we check if anything was marked as changed

            isAnyNetworkChange = ((change & ToBeRemovedNetworkChanged) != 0);

            // Any network flag is reported at once, even when none of the stored network values
            // change afterwards.
            if (isAnyNetworkChange)
            {
                returnValue |= NetworkAndConnectionCoreTransition.ToBeRemovedNetwork;
            }

            // 2nd we find out which device information has to be evaluated

            isRatPreferenceInfoForDeviceDescriptionEvaluated = false;
            isOperatorSelectionModeEvaluatedByDeviceDescription = false;

            // Supported and selected RAT preferences are read again only for these flags;
            // otherwise the stored values from an earlier call are kept.
            if ((change & (DeviceAddedOrRemoved | DeviceIdentityChanged))
                != 0)
            {
                isRatPreferenceInfoForDeviceDescriptionEvaluated = true;
            }

            if ((change & (DeviceAddedOrRemoved | DeviceOperatorChanged))
                != 0)
            {
                isOperatorSelectionModeEvaluatedByDeviceDescription = true;
            }

            // 3rd we find out which network information has to be evaluated

            isNetworkCarrierEvaluated = ((change & (NetworkAddedOrRemoved | NetworkCarrierChanged)) != 0);
            // Each network detail is read again when its own flag is set or when the network was
            // added or removed.
            isNetworkRoamingEvaluated = ((change & (NetworkAddedOrRemoved | NetworkRoamingChanged)) != 0);
            isNetworkSignalStrengthEvaluated = ((change & (NetworkAddedOrRemoved | NetworkSignalStrengthChanged)) != 0);
            isNetworkLocationEvaluated = ((change & (NetworkAddedOrRemoved | NetworkLocationChanged)) != 0);

            // 4th we find out which connection information has to be evaluated

            isConnectionDataEvaluated = ((change & (ConnectionAddedOrRemoved | ConnectionDataChanged)) != 0);
            // A connection added or removed triggers both checks, so a new connection gets fresh
            // state and fresh traffic counts in the same call.
            isConnectionStateEvaluated = ((change & (ConnectionAddedOrRemoved | ConnectionStateChanged)) != 0);

            // Flags for follow-up work; they are set while values are evaluated and acted on after
            // all values are stored.
            ratPreferencesAreChanged = false;

            needToUpdateSupportedRatPreferences = false;
            needToUpdateSelectedRatPreference = false;

            needToUpdateQueryingAvailableNetworksIsAllowed = false;
            needToUpdateSelectingOperatorManuallyIsAllowed = false;
            needToUpdateSelectingOperatorAutomaticallyIsAllowed = false;
            needToUpdateSettingCurrentRatPreferenceIsAllowed = false;
            needToUpdateStartingQanIsAllowed = false;
            needToResetOperatorIsBeingSelectedAutomatically = false;

            // Without an active device or an accessible SIM, a pending automatic operator
            // selection is cleared at the end of Update.
            if (!deviceIsActive || !simIsAccessible)
            {
                needToResetOperatorIsBeingSelectedAutomatically = true;
            }

            // A device appearing or disappearing makes Update hand the corrected supported
            // preferences to sdkAndDeviceCore again.
            if (deviceExistsIsChanged)
            {
                needToUpdateSupportedRatPreferences = true;
            }

            // Only the change of the SIM to accessible, not the loss of access, pushes the
            // corrected selected preference to sdkAndDeviceCore.
            if (simIsAccessible)
            {
                if (simIsAccessibleIsChanged)
                {
                    needToUpdateSelectedRatPreference = true;
                }
            }

            // now we have found out the relevant information objects

            deviceSpecificationsAreAccessible = (deviceInfo != null);

            // Without device info the preference is stored as Undefined, so a removed device
            // clears the supported preferences.
            if (isRatPreferenceInfoForDeviceDescriptionEvaluated)
            {
                originalSupportedRatPreferences = (deviceSpecificationsAreAccessible)
                    ? (PreferredWanConnection)deviceInfo.SupportedRadioAccessPreferences
                    : PreferredWanConnection.Undefined;

                // A true result is treated as a change and later leads to recalculation of the
                // corrected preferences.
                if (NetworkAndConnectionCoreVariables.SetOriginalSupportedRatPreferences(originalSupportedRatPreferences))
                {
                    ratPreferencesAreChanged = true;
                }
            }

            // The selection mode counts as automatic only when device info is present and reports
            // L1OperatorSelectionMode.Automatic.
            if (isOperatorSelectionModeEvaluatedByDeviceDescription)
            {
                originalSelectedRatPreference = (deviceSpecificationsAreAccessible)
                    ? (PreferredWanConnection)deviceInfo.SelectedRadioAccessPreference
                    : PreferredWanConnection.Undefined;

                operatorSelectionModeIsAutomatic = (deviceSpecificationsAreAccessible)
                    ? (deviceInfo.OperatorSelectionMode == L1OperatorSelectionMode.Automatic)
                    : false;

                if (NetworkAndConnectionCoreVariables.SetOriginalSelectedRatPreference(originalSelectedRatPreference))
                {
                    ratPreferencesAreChanged = true;
                }

                // A change of the selection mode means the permission for automatic selection must
                // be worked out again.
                if (NetworkAndConnectionCoreVariables.SetOperatorSelectionModeIsAutomatic(operatorSelectionModeIsAutomatic))
                {
                    needToUpdateSelectingOperatorAutomaticallyIsAllowed = true;
                }
            }

            // The null checks here decide what a missing info object means: no network, no
            // connection, or a network assumed from a connection.
            networkInfoIsAccessible = (networkInfo != null);
            connectionInfoIsAccessible = (connectionInfo != null);

            networkMayExist = false;
            networkIsMocked = false;

            // A connection without network info is taken as proof of a network that cannot be
            // described. Only signal strength is evaluated then, and it is stored as 0 because
            // networkInfo is null. Carrier, roaming and location keep their earlier values.
            if ((!networkInfoIsAccessible) && (connectionInfoIsAccessible))
            {
                networkMayExist = true;
                networkIsMocked = true;

                isNetworkCarrierEvaluated = false;
                isNetworkRoamingEvaluated = false;
                isNetworkSignalStrengthEvaluated = true;
                isNetworkLocationEvaluated = false;
            }
            else
            {
                networkMayExist = networkInfoIsAccessible;
                networkIsMocked = false;
            }

            // A change in whether a network exists changes whether a search may be started.
            if (NetworkAndConnectionCoreVariables.SetNetworkExists(networkMayExist))
            {
                needToUpdateStartingQanIsAllowed = true;
            }

            NetworkAndConnectionCoreVariables.SetNetworkIsBeingFaked(networkIsMocked);

            // One tick value is read per call and used as the timestamp for every change whose
            // info object has no tick value of its own.
            tickCount = TickProvider.GetTickCount();

            // Carrier id and radio access technology are stored together, but only a change of the
            // technology is reported; a new carrier id with the same technology sends nothing.
            if (isNetworkCarrierEvaluated)
            {
                carrierId = (networkInfoIsAccessible) ? networkInfo.CarrierId : 0;
                radioAccessTechnology =
                    (networkInfoIsAccessible) ? networkInfo.RadioAccessTechnology : ConnectionType.Undefined;

                NetworkAndConnectionCoreVariables.SetNetworkCarrierId(carrierId);

                // Reporting receives the stored value and the network's own carrier change ticks,
                // or the local tick count when there is no network info.
                if (NetworkAndConnectionCoreVariables.SetNetworkRadioAccessTechnology(radioAccessTechnology))
                {
                    // notify reporting  (but not directly)

                    carrierChangeTicks = (networkInfoIsAccessible) ? networkInfo.CarrierChangeTicks : tickCount;

                    this.NotifyReportingAboutBearerChange(NetworkAndConnectionCoreVariables.networkRadioAccessTechnology, carrierChangeTicks);
                }
            }

            // Roaming falls back to false without network info, so losing the network is reported
            // as leaving roaming when roaming was set before.
            if (isNetworkRoamingEvaluated)
            {
                roamingIndicator = (networkInfoIsAccessible) ? networkInfo.Roaming : false;

                if (NetworkAndConnectionCoreVariables.SetNetworkRoaming(roamingIndicator))
                {
                    // notify reporting  (but not directly)

                    roamingChangeTicks = (networkInfoIsAccessible) ? networkInfo.RoamingChangeTicks : tickCount;

                    this.NotifyReportingAboutRoamingChange(NetworkAndConnectionCoreVariables.networkRoaming, roamingChangeTicks);
                }
            }

            if (isNetworkSignalStrengthEvaluated)
            {
                // The signal strength is 0 when there is no network info, also in the
                // assumed-network case above.
                var signalStrength = (networkInfoIsAccessible) ? networkInfo.SignalStrength : 0;
                
                // The signal-exists flag is derived again only when the strength itself changed.
                if (NetworkAndConnectionCoreVariables.SetNetworkSignalStrength(signalStrength))
                {
                    returnValue |= NetworkAndConnectionCoreTransition.NetworkSignalStrength;

                    NetworkAndConnectionCoreVariables.UpdateNetworkSignalExists();
                }

            }

            // Each location part is trimmed before it is compared, so values that differ only in
            // surrounding white space count as unchanged.
            if (isNetworkLocationEvaluated)
            {
                cellId = (networkInfoIsAccessible) ? networkInfo.CellId.Trim() : string.Empty;
                lac = (networkInfoIsAccessible) ? networkInfo.Lac.Trim() : string.Empty;
                rncId = (networkInfoIsAccessible) ? networkInfo.RncId.Trim() : string.Empty;
                locationIsChanged = false;

                // Customization gets one notice per changed part, tagged 0 for cell id, 1 for LAC
                // and 2 for RNC id; see NotifyCustomizationAboutLocationChangeInThreadPool.
                if (NetworkAndConnectionCoreVariables.SetNetworkCellId(cellId))
                {
                    locationIsChanged = true;

                    // notify customization  (but not directly)

                    this.NotifyCustomizationAboutLocationChange(NetworkAndConnectionCoreVariables.networkCellId, 0);
                }

                // Cell id and LAC changes also mark the location as changed for reporting.
                if (NetworkAndConnectionCoreVariables.SetNetworkLac(lac))
                {
                    locationIsChanged = true;

                    // notify customization  (but not directly)

                    this.NotifyCustomizationAboutLocationChange(NetworkAndConnectionCoreVariables.networkLac, 1);
                }

                // An RNC id change goes only to customization; it does not mark the location as
                // changed, so reporting does not hear of it.
                if (NetworkAndConnectionCoreVariables.SetNetworkRncId(rncId))
                {
                    // notify customization  (but not directly)

                    this.NotifyCustomizationAboutLocationChange(NetworkAndConnectionCoreVariables.networkRncId, 2);
                }

                // Reporting gets one combined notice with cell id and LAC even when both changed,
                // timestamped with the network's location change ticks or the local tick count.
                if (locationIsChanged)
                {
                    // notify reporting  (but not directly)

                    locationChangeTicks = (networkInfoIsAccessible) ? networkInfo.LocationChangeTicks : tickCount;

                    this.NotifyReportingAboutLocationChange(NetworkAndConnectionCoreVariables.networkCellId, NetworkAndConnectionCoreVariables.networkLac,
                        locationChangeTicks);
                }
            }

            // Stored on every call, whatever the change flags say, so a connection info object
            // that disappears is noticed at once.
            NetworkAndConnectionCoreVariables.SetConnectionExists(connectionInfoIsAccessible);

            // The state is handled before the traffic counts, so that a state change in the same
            // call resets the baselines before the new sample is measured against them.
            if (isConnectionStateEvaluated)
            {
                // A missing connection info gives the state UnKnown.
                connectionState = (connectionInfoIsAccessible) ? connectionInfo.State : L1ConnectionState.UnKnown;

                // A changed state starts a new measuring period: both baselines go back to 0, and
                // the code waits for the first positive sample only when the new state is
                // Connected.
                if (NetworkAndConnectionCoreVariables.SetConnectionState(connectionState))
                {
                    returnValue |= NetworkAndConnectionCoreTransition.ConnectionState;

                    connectionDataDownload = 0;
                    connectionDataUpload = 0;
                    waitingForPositiveConnectionDataSample =
                        (NetworkAndConnectionCoreVariables.connectionState == L1ConnectionState.Connected);

                    NetworkAndConnectionCoreVariables.SetInitialConnectionDataDownload(connectionDataDownload);
                    NetworkAndConnectionCoreVariables.SetInitialConnectionDataUpload(connectionDataUpload);
                    NetworkAndConnectionCoreVariables.SetWaitingForPositiveConnectionDataSample(
                        waitingForPositiveConnectionDataSample);

                    // The derived flags are recomputed from the new state; only a change of the
                    // active flag is passed on to the caller.
                    NetworkAndConnectionCoreVariables.UpdateConnectionIsEstablished();
                    NetworkAndConnectionCoreVariables.UpdateConnectionIsBeingEstablished();
                    NetworkAndConnectionCoreVariables.UpdateConnectionIsBeingBroken();

                    // A change in whether the connection is active changes what may be done next:
                    // searching, manual or automatic operator selection, and setting the RAT
                    // preference are all worked out again.
                    if (NetworkAndConnectionCoreVariables.UpdateConnectionIsActive())
                    {
                        returnValue |= NetworkAndConnectionCoreTransition.ConnectionIsActive;

                        needToUpdateQueryingAvailableNetworksIsAllowed = true;
                        needToUpdateSelectingOperatorManuallyIsAllowed = true;
                        needToUpdateSelectingOperatorAutomaticallyIsAllowed = true;
                        needToUpdateSettingCurrentRatPreferenceIsAllowed = true;
                    }

                }
            }

            if (isConnectionDataEvaluated)
            {
                // Traffic is read only while the stored state is Connected; otherwise both counts
                // are taken as 0.
                connectionIsActive = (NetworkAndConnectionCoreVariables.connectionState == L1ConnectionState.Connected);

                connectionDataDownload = (connectionInfoIsAccessible && connectionIsActive) ? connectionInfo.DataDownload : 0;
                connectionDataUpload = (connectionInfoIsAccessible && connectionIsActive) ? connectionInfo.DataUpload : 0;

                // The first positive sample after Connected fixes the baselines. For example, a
                // first download of 3000 leaves the download baseline at 0, while a first upload
                // of 12000 sets the upload baseline to 12000 - 5000 = 7000.
                if (NetworkAndConnectionCoreVariables.waitingForPositiveConnectionDataSample)
                {
                    // connectionDataAreValid

                    if (connectionDataDownload > 0 || connectionDataUpload > 0)
                    {
                        // After this sample the code stops waiting, so later samples never move
                        // the baselines until the next state change.
                        waitingForPositiveConnectionDataSample = false;
                        long tempInitialConnectionDataDownload = 0;
                        long tempInitialConnectionDataUpload = 0;

                        // with the Qualcomm chip the received data after PDP context is established is the same value like originally sent over the air for PPP (Jalnetia)...
                        if (connectionDataDownload > MaximumInitialConnectionDataDownload)
                        {
                            // A first download above 4000 bytes becomes the baseline in full, so
                            // the reported download starts at 0; for example 4500 gives a baseline
                            // of 4500.
                            tempInitialConnectionDataDownload = connectionDataDownload;
                            this.logger.Log(TraceLevel.Warning, "{0}: SDK delivers very large value ({1} bytes) for initial download, bigger than maximum ({2} bytes) - we consider {1} bytes as initial value.", "NetworkAndConnectionCore.Update",
                                connectionDataDownload.ToString(), MaximumInitialConnectionDataDownload.ToString());
                        }

                        // however with Qualcomm chip we can expect a very high value for initial data upload which takes LCP negotiation and UMTS over the air into account...
                        if (connectionDataUpload > MaximumInitialConnectionDataUpload)
                        {
                            // An oversized first upload keeps 5000 bytes as counted traffic; a
                            // later sample of 15000 with a baseline of 7000 is reported as 8000.
                            tempInitialConnectionDataUpload = connectionDataUpload - HalfMaximumInitialConnectionDataUpload;
                            this.logger.Log(TraceLevel.Warning, "{0}: SDK delivers very large value ({1} bytes) for initial upload, bigger than maximum ({2} bytes) - we consider {3} bytes as initial value.", "NetworkAndConnectionCore.Update",
                                connectionDataUpload.ToString(), MaximumInitialConnectionDataUpload.ToString(), tempInitialConnectionDataUpload.ToString());
                        }

                        NetworkAndConnectionCoreVariables.SetInitialConnectionDataDownload(tempInitialConnectionDataDownload);
                        NetworkAndConnectionCoreVariables.SetInitialConnectionDataUpload(tempInitialConnectionDataUpload);
                        NetworkAndConnectionCoreVariables.SetWaitingForPositiveConnectionDataSample(
                            waitingForPositiveConnectionDataSample);
                    }
                }

                // remove the initial value

                connectionDataDownload -= NetworkAndConnectionCoreVariables.initialConnectionDataDownload;
                // A sample below the baseline would give a negative count; it is clamped to 0. For
                // example, a baseline of 7000 and a sample of 6000 give -1000, which is logged and
                // stored as 0.
                if (connectionDataDownload < 0)
                {
                    this.logger.Log(TraceLevel.Warning, MessageForDataCorrection, "received", connectionDataDownload.ToString(), "0");
                    connectionDataDownload = 0;
                }
                connectionDataUpload -= NetworkAndConnectionCoreVariables.initialConnectionDataUpload;
                if (connectionDataUpload < 0)
                {
                    this.logger.Log(TraceLevel.Warning, MessageForDataCorrection, "sent", connectionDataUpload.ToString(), "0");
                    connectionDataUpload = 0;
                }

                // now we can check if values for connectionDataDownload and connectionDataUpload have changed

                connectionDataAreChanged = false;

                // Both setters are called even when the first reports a change, so download and
                // upload are always stored together.
                if (NetworkAndConnectionCoreVariables.SetConnectionDataDownload(connectionDataDownload))
                {
                    connectionDataAreChanged = true;
                }

                if (NetworkAndConnectionCoreVariables.SetConnectionDataUpload(connectionDataUpload))
                {
                    connectionDataAreChanged = true;
                }

                // Reporting gets the stored totals after the baseline is removed, with the
                // connection's data change ticks or the local tick count when there is no
                // connection info.
                if (connectionDataAreChanged)
                {
                    returnValue |= NetworkAndConnectionCoreTransition.ConnectionData;

                    // notify reporting  (but not directly)

                    var throughputTicks = (connectionInfoIsAccessible) ? connectionInfo.DataChangeTicks : tickCount;

                    this.NotifyReportingAboutThroughputChange(
                        NetworkAndConnectionCoreVariables.connectionDataDownload,
                        NetworkAndConnectionCoreVariables.connectionDataUpload,
                        throughputTicks);
                }
            }


            // potentially we need to update something

            if (ratPreferencesAreChanged)
            {
                // The corrected preferences come from NetworkAndConnectionCoreVariables; a change
                // of the corrected supported preferences triggers the update of sdkAndDeviceCore
                // below.
                bool correctedSupportedRatPreferencesAreChanged;
                bool correctedSelectedRatPreferenceIsChanged;

                NetworkAndConnectionCoreVariables.UpdateCorrectedRatPreferences(
                    out correctedSupportedRatPreferencesAreChanged, out correctedSelectedRatPreferenceIsChanged);

                if (correctedSupportedRatPreferencesAreChanged)
                {
                    needToUpdateSupportedRatPreferences = true;
                }
            }

            // notify GUI if something has changed:

            if (needToUpdateSupportedRatPreferences)
            {
                // The corrected supported preferences are handed over only while device info is
                // present; a true result is logged as a GUI notification.
                if (deviceSpecificationsAreAccessible)
                {
                    if (this.parent.sdkAndDeviceCore.UpdateSupportedRatPreferences(NetworkAndConnectionCoreVariables.correctedSupportedRatPreferences))
                    {
                        this.logger.Log(TraceLevel.Verbose, "{0}: notify GUI about SupportedRatPreferencesChanged", "NetworkAndConnectionCore.Update");
                    }
                }
            }

            if (needToUpdateSelectedRatPreference)
            {
                // Passes the corrected selected preference with false as the second argument; the
                // previous preference is returned and logged when it is not Undefined.
                PreferredWanConnection oldRatPreference;
                parent.sdkAndDeviceCore.UpdateSelectedRatPreference(NetworkAndConnectionCoreVariables.correctedSelectedRatPreference, false, out oldRatPreference);
                if (oldRatPreference != PreferredWanConnection.Undefined)
                {
                    this.logger.Log(TraceLevel.Verbose, "{0}: call SDK to set {1} as SelectedRatPreference", "NetworkAndConnectionCore.Update", oldRatPreference.ToString());
                }
            }

            // update something if allowed:

            if (needToUpdateQueryingAvailableNetworksIsAllowed)
            {
                // Worked out before the starting permission, because a change in whether searching
                // is allowed also requires the starting permission to be worked out again.
                if (NetworkAndConnectionCoreVariables.UpdateQueryingAvailableNetworksIsAllowed())
                {
                    needToUpdateStartingQanIsAllowed = true;
                }
            }

            if (needToUpdateSelectingOperatorManuallyIsAllowed)
            {
                NetworkAndConnectionCoreVariables.UpdateSelectingOperatorManuallyIsAllowed();
            }

            if (needToUpdateSelectingOperatorAutomaticallyIsAllowed)
            {
                // When the permission for automatic selection changes, a pending automatic
                // selection is cleared below.
                if (NetworkAndConnectionCoreVariables.UpdateSelectingOperatorAutomaticallyIsAllowed())
                {
                    needToResetOperatorIsBeingSelectedAutomatically = true;
                }
            }

            if (needToUpdateSettingCurrentRatPreferenceIsAllowed)
            {
                NetworkAndConnectionCoreVariables.UpdateSettingCurrentRatPreferenceIsAllowed();
            }

            // Runs after the searching permission, so it sees the new network-exists value and the
            // new searching permission.
            if (needToUpdateStartingQanIsAllowed)
            {
                NetworkAndConnectionCoreVariables.UpdateStartingQanIsAllowed();
            }

            if (needToResetOperatorIsBeingSelectedAutomatically)
            {
                // The result is logged only when the flag was actually cleared; the log reads
                // "success" or "failure" depending on whether the device now reports automatic
                // selection mode.
                if (NetworkAndConnectionCoreVariables.SetOperatorIsBeingSelectedAutomatically(false))
                {
                    this.logger.Log(TraceLevel.Info, "{0}: operator is selected automatically with {1}.", "NetworkAndConnectionCore.Update",
                        (NetworkAndConnectionCoreVariables.operatorSelectionModeIsAutomatic ? "success" : "failure"));
                }
            }

            return returnValue;


            // endOfBody
        }

        /// <summary>
        /// The notifiers below only queue the work to the thread pool, so Update does not wait on
        /// the receiver. The values are captured as arguments when the item is queued, not read
        /// again later.
        /// </summary>
        private void NotifyReportingAboutBearerChange(ConnectionType bearer, long bearerTicks)
        {
            ThreadPool.QueueUserWorkItem(delegate
            {
                NotifyReportingAboutBearerChangeInThreadPool(bearer, bearerTicks);
            });
        }

        /// <summary>
        /// An exception from the receiver is logged here; otherwise it would escape on a
        /// thread-pool thread.
        /// </summary>
        private void NotifyReportingAboutBearerChangeInThreadPool(ConnectionType bearer, long bearerTicks)
        {
            try
            {
                ReportingNotifier.NotifyReportingAboutBearerChange(bearer, bearerTicks);
            }
#pragma warning disable 168
            catch (Exception exception)
            {
                this.logger.Log(TraceLevel.Error, exception);
            }
#pragma warning restore 168
        }

        private void NotifyReportingAboutRoamingChange(bool roaming, long roamingTicks)
        {
            ThreadPool.QueueUserWorkItem(delegate
            {
                NotifyReportingAboutRoamingChangeInThreadPool(roaming, roamingTicks);
            });
        }

        private void NotifyReportingAboutRoamingChangeInThreadPool(bool roaming, long roamingTicks)
        {
            try
            {
                ReportingNotifier.NotifyReportingAboutRoamingChange(roaming, roamingTicks);
            }
#pragma warning disable 168
            catch (Exception exception)
            {
                this.logger.Log(TraceLevel.Error, exception);
            }
#pragma warning restore 168
        }

        /// <summary>
        /// The type argument tells which part of the location changed: 0 for cell id, 1 for LAC, 2
        /// for RNC id.
        /// </summary>
        private void NotifyCustomizationAboutLocationChange(string locationChange, int locationChangeType)
        {
            ThreadPool.QueueUserWorkItem(delegate
            {
                NotifyCustomizationAboutLocationChangeInThreadPool(locationChange, locationChangeType);
            });
        }

        private void NotifyCustomizationAboutLocationChangeInThreadPool(string locationChange, int locationChangeType)
        {
            try
            {
                // Any value other than 0 or 1 is sent as an RNC id change.
                switch (locationChangeType)
                {
                    case 0:
                        Publisher.NotifyCustomizationAboutCellIdChange(locationChange);
                        break;
                    case 1:
                        Publisher.NotifyCustomizationAboutLacChange(locationChange);
                        break;
                    default:
                        Publisher.NotifyCustomizationAboutRncIdChange(locationChange);
                        break;
                }
            }
#pragma warning disable 168
            catch (Exception exception)
            {
                this.logger.Log(TraceLevel.Error, exception);
            }
#pragma warning restore 168
        }

        /// <summary>
        /// Only cell id and LAC are reported, with the timestamp chosen in Update.
        /// </summary>
        private void NotifyReportingAboutLocationChange(string cellId, string lac, long locationTicks)
        {
            ThreadPool.QueueUserWorkItem(delegate
            {
                NotifyReportingAboutLocationChangeInThreadPool(cellId, lac, locationTicks);
            });
        }

        private void NotifyReportingAboutLocationChangeInThreadPool(string cellId, string lac, long locationTicks)
        {
            try
            {
                ReportingNotifier.NotifyReportingAboutLocationChange(cellId, lac, locationTicks);
            }
#pragma warning disable 168
            catch (Exception exception)
            {
                this.logger.Log(TraceLevel.Error, exception);
            }
#pragma warning restore 168
        }

        /// <summary>
        /// The download and upload values are totals after the baseline is removed, not deltas
        /// between samples.
        /// </summary>
        private void NotifyReportingAboutThroughputChange(long download, long upload, long throughputTicks)
        {
            ThreadPool.QueueUserWorkItem(delegate
            {
                NotifyReportingAboutThroughputChangeInThreadPool(download, upload, throughputTicks);
            });
        }

        private void NotifyReportingAboutThroughputChangeInThreadPool(long download, long upload, long throughputTicks)
        {
            try
            {
                ReportingNotifier.NotifyReportingAboutThroughputChange(download, upload, throughputTicks);
            }
#pragma warning disable 168
            catch (Exception exception)
            {
                this.logger.Log(TraceLevel.Error, exception);
            }
#pragma warning restore 168
        }

        /// <summary>
        /// Succeeds only when starting a search is allowed and no search is running; the out flag
        /// tells the caller the refusal was due to a running search. Each refusal is logged as a
        /// warning with its reason.
        /// </summary>
        internal bool IsStartingQanAllowed(out bool availableNetworksAreAlreadyBeingQueried)
        {
            availableNetworksAreAlreadyBeingQueried = false;
            bool startingQanIsAllowedAndAllowed = false;
            string result;

            if (NetworkAndConnectionCoreVariables.startingQanIsAllowed)
            {
                result = "basically allowed";

                if (NetworkAndConnectionCoreVariables.availableNetworksAreBeingQueried)
                {
                    availableNetworksAreAlreadyBeingQueried = true;
                    result += ", but querying available networks is already being done";
                }
                else
                {
                    startingQanIsAllowedAndAllowed = true;
                }
            }
            else
            {
                result = "not allowed";
            }

            if (startingQanIsAllowedAndAllowed == false)
            {
                this.logger.Log(TraceLevel.Warning, "{0}: {1}", "NetworkAndConnectionCore.IsStartingQanAllowed", result);
                return false;
            }

            this.logger.Log(TraceLevel.Info, "{0}: YES", "NetworkAndConnectionCore.IsStartingQanAllowed");
            return true;
        }

        /// <summary>
        /// Same pattern for manual operator selection: a selection already in progress is reported
        /// through the out flag and counts as a refusal.
        /// </summary>
        internal bool IsSelectingOperatorManuallyAllowed(out bool operatorIsAlreadyBeingSelectedManually)
        {
            operatorIsAlreadyBeingSelectedManually = false;
            bool selectingOperatorManuallyIsAllowedAndAllowed = false;
            string result;

            if (NetworkAndConnectionCoreVariables.selectingOperatorManuallyIsAllowed)
            {
                result = "basically allowed";

                if (NetworkAndConnectionCoreVariables.operatorIsBeingSelectedManually)
                {
                    operatorIsAlreadyBeingSelectedManually = true;
                    result += ", but selecting operator manually is already being done";
                }
                else
                {
                    selectingOperatorManuallyIsAllowedAndAllowed = true;
                }
            }
            else
            {
                result = "not allowed";
            }

            if (selectingOperatorManuallyIsAllowedAndAllowed == false)
            {
                this.logger.Log(TraceLevel.Warning, "{0}: {1}", "NetworkAndConnectionCore.IsSelectingOperatorManuallyAllowed", result);
                return false;
            }

            this.logger.Log(TraceLevel.Info, "{0}: YES", "NetworkAndConnectionCore.IsSelectingOperatorManuallyAllowed");
            return true;
        }

        /// <summary>
        /// A pending automatic selection makes this refuse, but unlike the other checks it does not
        /// report that through an out flag.
        /// </summary>
        internal bool IsSelectingOperatorAutomaticallyAllowed()
        {
            bool selectingOperatorAutomaticallyIsAllowedAndAllowed = false;
            string result;

            if (NetworkAndConnectionCoreVariables.selectingOperatorAutomaticallyIsAllowed)
            {
                result = "basically allowed";

                if (NetworkAndConnectionCoreVariables.operatorIsBeingSelectedAutomatically)
                {
                    result += ", but selecting operator automatically is already being done";
                }
                else
                {
                    selectingOperatorAutomaticallyIsAllowedAndAllowed = true;
                }
            }
            else
            {
                result = "not allowed";
            }

            if (selectingOperatorAutomaticallyIsAllowedAndAllowed == false)
            {
                this.logger.Log(TraceLevel.Warning, "{0}: {1}", "NetworkAndConnectionCore.IsSelectingOperatorAutomaticallyAllowed", result);
                return false;
            }

            this.logger.Log(TraceLevel.Info, "{0}: YES", "NetworkAndConnectionCore.IsSelectingOperatorAutomaticallyAllowed");
            return true;
        }

        /// <summary>
        /// Has no in-progress check; the result depends only on the permission flag.
        /// </summary>
        internal bool IsSettingCurrentRatPreferenceAllowed()
        {
            bool settingCurrentRatPreferenceIsAllowedAndAllowed = false;
            string result;

            if (NetworkAndConnectionCoreVariables.settingCurrentRatPreferenceIsAllowed)
            {
                result = "basically allowed";

                settingCurrentRatPreferenceIsAllowedAndAllowed = true;
            }
            else
            {
                result = "not allowed";
            }

            if (settingCurrentRatPreferenceIsAllowedAndAllowed == false)
            {
                this.logger.Log(TraceLevel.Warning, "{0}: {1}", "NetworkAndConnectionCore.IsSettingCurrentRatPreferenceAllowed", result);
                return false;
            }

            this.logger.Log(TraceLevel.Info, "{0}: YES", "NetworkAndConnectionCore.IsSettingCurrentRatPreferenceAllowed");
            return true;
        }

        /// <summary>
        /// Returns at once; the search starts on a thread-pool thread, and the result arrives later
        /// through OnQueryingAvailableNetworksFinished.
        /// </summary>
        internal void QueryAvailableNetworks()
        {
            ThreadPool.QueueUserWorkItem(delegate
            {
                QueryAvailableNetworksInThreadPool();
            });
        }

        /// <summary>
        /// A search runs in phases. If the selected RAT preference differs from the wanted one,
        /// phase 1 switches it first, and the search continues in OnSelectingRatPreferenceFinished.
        /// Otherwise phase 3 starts and the device is asked for networks at once. The decision and
        /// all flags are set under the lock; the device calls are made after it is released.
        /// </summary>
        private void QueryAvailableNetworksInThreadPool()
        {
            this.logger.Log(TraceLevel.Info, "NetworkAndConnectionCore.QueryAvailableNetworksInThreadPool");

            try
            {
                bool startingQanIsAllowedAndAllowed = false;
                PreferredWanConnection wantedRatPreferenceForQanPhase1 = PreferredWanConnection.Undefined;

                // in the lock we evaluate and set variables
                lock (this.parent.informationLock)
                {
                    bool startingQanIsAllowed;
                    bool availableNetworksAreAlreadyBeingQueried;
                    long timeout;
                    PreferredWanConnection wantedPreferredWanConnection;

                    // Goes through the parent's check, not this class's own method; a refusal ends
                    // the work before any flag or timer is set.
                    startingQanIsAllowed = this.parent.IsStartingQanAllowed(out availableNetworksAreAlreadyBeingQueried);
                    if (startingQanIsAllowed == false)
                    {
                        // interrupted

                        return;
                    }

                    // Marked as running and the timer armed before any device call, so a search
                    // that never reports back is cleared after
                    // TimeoutForQueryingAvailableNetworks.
                    NetworkAndConnectionCoreVariables.SetAvailableNetworksAreBeingQueried(true);

                    timeout = TimeoutForQueryingAvailableNetworks;
                    // Timeout.Infinite as the period makes the timer fire only once.
                    this.timerForQueryingAvailableNetworks.Change(timeout, Timeout.Infinite);

                    this.logger.Log(TraceLevel.Info, "{0}: timerForQueryingAvailableNetworks is started and ends in {1} milliseconds.", "NetworkAndConnectionCore.QueryAvailableNetworksInThreadPool",
                        timeout.ToString());

                    wantedPreferredWanConnection = NetworkAndConnectionCoreVariables.originalSupportedRatPreferences;

                    // The wanted preference for phase 1 comes from mobileCoreOnJalnetia, based on
                    // the device's original supported preferences and PreferLte; an Undefined
                    // answer falls back to PreferLte.
                    wantedRatPreferenceForQanPhase1 =
                        this.parent.mobileCoreOnJalnetia.GetMaxSupportedRatPreference(
                            wantedPreferredWanConnection, PreferredWanConnection.PreferLte);

                    if (wantedRatPreferenceForQanPhase1 == PreferredWanConnection.Undefined)
                    {
                        wantedRatPreferenceForQanPhase1 = PreferredWanConnection.PreferLte;
                    }

                    // A switch is made only when the device's current selection differs; otherwise
                    // the search can go straight to phase 3.
                    if (NetworkAndConnectionCoreVariables.originalSelectedRatPreference != wantedRatPreferenceForQanPhase1)
                    {
                        NetworkAndConnectionCoreVariables.SetQanPhase1IsBeingDone(true);
                        NetworkAndConnectionCoreVariables.SetWantedRatPreferenceForQanPhase1(wantedRatPreferenceForQanPhase1);

                        startingQanIsAllowedAndAllowed = true;
                    }
                    else
                    {
                        NetworkAndConnectionCoreVariables.SetQanPhase3IsBeingDone(true);
                    }
                }

                // here is no lock

                if (startingQanIsAllowedAndAllowed)
                {
                    // A false result means the switch was not accepted, so the search is undone:
                    // phase 1 and the running flag are cleared and the timer is stopped. No search
                    // is made then.
                    if (this.parent.mobileDeviceAccess.SetSelectedRadioAccessPreference(wantedRatPreferenceForQanPhase1) == false)
                    {
                        lock (this.parent.informationLock)
                        {
                            NetworkAndConnectionCoreVariables.SetQanPhase1IsBeingDone(false);
                            NetworkAndConnectionCoreVariables.SetWantedRatPreferenceForQanPhase1(PreferredWanConnection.Undefined);
                            NetworkAndConnectionCoreVariables.SetAvailableNetworksAreBeingQueried(false);
                            this.timerForQueryingAvailableNetworks.Change(Timeout.Infinite, Timeout.Infinite);
                        }
                    }
                }
                else
                {
                    // Phase 3 was set under the lock above, and the search is requested right
                    // away.
                    this.parent.mobileDeviceAccess.QueryAvailableNetworks();
                }
            }
#pragma warning disable 168
            catch (Exception exception)
            {
                this.logger.Log(TraceLevel.Error, exception);
            }
#pragma warning restore 168
        }

        /// <summary>
        /// Timer callback for a search that took too long. It clears the running flag and every
        /// phase flag, then records the FivAvailableNetworksTimeout event on the parent. The
        /// argument is the timer state and is not used.
        /// </summary>
        private void TimeoutForQueryingAvailableNetworksIsReached(object ignored)
        {
            try
            {
                this.logger.Log(TraceLevel.Info, "{0}: timerForQueryingAvailableNetworks is finished after timeout is reached.", "NetworkAndConnectionCore.TimeoutForQueryingAvailableNetworksIsReached");

                lock (this.parent.informationLock)
                {
                    NetworkAndConnectionCoreVariables.SetAvailableNetworksAreBeingQueried(false);
                    NetworkAndConnectionCoreVariables.SetQanPhase1IsBeingDone(false);
                    NetworkAndConnectionCoreVariables.SetWantedRatPreferenceForQanPhase1(PreferredWanConnection.Undefined);
                    NetworkAndConnectionCoreVariables.SetQanPhase3IsBeingDone(false);

                    this.parent.AddEventException(MessageID.FivAvailableNetworksTimeout);
                }
            }
#pragma warning disable 168
            catch (Exception exception)
            {
                this.logger.Log(TraceLevel.Error, exception);
            }
#pragma warning restore 168
        }

        /// <summary>
        /// Cancels a search from the thread pool: the running flag and the phase flags are cleared
        /// and the timer is stopped. Nothing here tells the device to stop.
        /// </summary>
        internal void StopQueryingAvailableNetworks()
        {
            ThreadPool.QueueUserWorkItem(delegate
            {
                StopQueryingAvailableNetworksInThreadPool();
            });
        }

        private void StopQueryingAvailableNetworksInThreadPool()
        {
            this.logger.Log(TraceLevel.Info, "NetworkAndConnectionCore.StopQueryingAvailableNetworksInThreadPool");
            try
            {
                lock (this.parent.informationLock)
                {
                    NetworkAndConnectionCoreVariables.SetAvailableNetworksAreBeingQueried(false);
                    NetworkAndConnectionCoreVariables.SetQanPhase1IsBeingDone(false);
                    NetworkAndConnectionCoreVariables.SetWantedRatPreferenceForQanPhase1(PreferredWanConnection.Undefined);
                    NetworkAndConnectionCoreVariables.SetQanPhase3IsBeingDone(false);

                    this.timerForQueryingAvailableNetworks.Change(Timeout.Infinite, Timeout.Infinite);
                }

                this.logger.Log(TraceLevel.Info, "{0}: timerForQueryingAvailableNetworks is stopped.", "NetworkAndConnectionCore.StopQueryingAvailableNetworksInThreadPool");
            }
#pragma warning disable 168
            catch (Exception exception)
            {
                this.logger.Log(TraceLevel.Error, exception);
            }
#pragma warning restore 168
        }

        /// <summary>
        /// This overload does no check of its own; it passes the carrier id and preference on to
        /// mobileCoreOnJalnetia on a thread-pool thread.
        /// </summary>
        internal void SelectOperatorManually(int plmn, PreferredWanConnection ratPreference)
        {
            ThreadPool.QueueUserWorkItem(delegate
            {
                SelectOperatorManuallyInThreadPool(plmn, ratPreference);
            });
        }

        private void SelectOperatorManuallyInThreadPool(int plmn, PreferredWanConnection ratPreference)
        {
            this.logger.Log(TraceLevel.Info, "{0}: plmn={1}; ratPreference={2}", "NetworkAndConnectionCore.SelectOperatorManuallyInThreadPool", plmn.ToString(),
                ratPreference.ToString());
            try
            {
                this.parent.mobileCoreOnJalnetia.SelectOperatorManually(plmn, ratPreference);
            }
#pragma warning disable 168
            catch (Exception exception)
            {
                this.logger.Log(TraceLevel.Error, exception);
            }
#pragma warning restore 168
        }

        /// <summary>
        /// This overload checks and stores the request itself. It accepts a carrier id above 0 and
        /// a generation of 2, 3 or 4, then changes the operator or only the preference, whichever
        /// differs.
        /// </summary>
        internal void SelectOperatorManually(int plmn, int ratGeneration, bool moreRatGenerationsShouldBeAllowed)
        {
            ThreadPool.QueueUserWorkItem(delegate
            {
                SelectOperatorManuallyInThreadPool(plmn, ratGeneration, moreRatGenerationsShouldBeAllowed);
            });
        }

        /// <summary>
        /// The lock covers checking and marking the request; the device is called after the lock is
        /// released, and the marks are undone if the device refuses.
        /// </summary>
        private void SelectOperatorManuallyInThreadPool(int plmn, int ratGeneration, bool moreRatGenerationsShouldBeAllowed)
        {
            this.logger.Log(TraceLevel.Info, "{0}: plmn={1}; ratGeneration={2}; moreRatGenerationsShouldBeAllowed={3}", "NetworkAndConnectionCore.SelectOperatorManuallyInThreadPool",
                plmn.ToString(), ratGeneration.ToString(), moreRatGenerationsShouldBeAllowed.ToString());
            try
            {
                bool selectingOperatorManuallyIsAllowed;
                bool operatorIsAlreadyBeingSelectedManually;
                bool inputValuesAreValid = false;
                bool plmnMustBeChanged = true;
                bool preferredWanConnectionMustBeChanged = true;
                PreferredWanConnection wantedRatPreferenceForSom = PreferredWanConnection.Undefined;

                // in the lock we evaluate and set variables
                lock (this.parent.informationLock)
                {
                    // A refusal from the parent, an invalid carrier id or an invalid generation
                    // all leave inputValuesAreValid false and end with the "aborting" log.
                    selectingOperatorManuallyIsAllowed = this.parent.IsSelectingOperatorManuallyAllowed(out operatorIsAlreadyBeingSelectedManually);
                    if (selectingOperatorManuallyIsAllowed)
                    {
                        if (plmn > 0)
                        {
                            // The bounds are exclusive, so only 2, 3 and 4 pass; 1 and 5 are
                            // rejected.
                            if (ratGeneration > 1 && ratGeneration < 5)
                            {
                                inputValuesAreValid = true;

                                // Compared with the carrier id that Update last stored from the
                                // network info.
                                plmnMustBeChanged = (plmn != NetworkAndConnectionCoreVariables.networkCarrierId);

                                wantedRatPreferenceForSom = CalculateBestOption(ratGeneration, moreRatGenerationsShouldBeAllowed);

                                // Compared with the corrected selected preference, not the
                                // original one read from the device.
                                preferredWanConnectionMustBeChanged =
                                    (wantedRatPreferenceForSom != NetworkAndConnectionCoreVariables.correctedSelectedRatPreference);

                                // If something must change, the wanted carrier and preference are
                                // stored. Phase 1 covers an operator change and phase 2 a change
                                // of preference only.
                                if (plmnMustBeChanged ||
                                    preferredWanConnectionMustBeChanged)
                                {
                                    NetworkAndConnectionCoreVariables.SetOperatorIsBeingSelectedManually(true);
                                    NetworkAndConnectionCoreVariables.SetWantedPlmnForSom(plmn);
                                    NetworkAndConnectionCoreVariables.SetWantedRatPreferenceForSom(wantedRatPreferenceForSom);

                                    if (plmnMustBeChanged)
                                    {
                                        NetworkAndConnectionCoreVariables.SetSomPhase1IsBeingDone(true);
                                    }
                                    else
                                    {
                                        NetworkAndConnectionCoreVariables.SetSomPhase2IsBeingDone(true);
                                    }
                                }
                            }
                        }
                    }

                    if (inputValuesAreValid == false)
                    {
                        this.logger.Log(TraceLevel.Info, "{0}: aborting action before calling SDK", "NetworkAndConnectionCore.SelectOperatorManuallyInThreadPool");
                        return;
                    }
                    // A valid request that matches the current carrier and preference ends here
                    // without any device call; for example, generation 3 when the corrected
                    // selection is already PreferEdge.
                    if ((plmnMustBeChanged == false) && preferredWanConnectionMustBeChanged == false)
                    {
                        return;
                    }
                }

                this.logger.Log(TraceLevel.Info, "{0}: performing action in SDK", "NetworkAndConnectionCore.SelectOperatorManuallyInThreadPool");

                // An operator change calls only SelectOperator with manual mode and the carrier id
                // as text; the wanted preference stays stored for the later steps.
                if (plmnMustBeChanged)
                {
                    // If the device refuses, the manual-selection flag, the stored wanted values
                    // and the phase flag set above are cleared again under the lock.
                    if (this.parent.mobileDeviceAccess.SelectOperator(false, plmn.ToString()) == false)
                    {
                        this.logger.Log(TraceLevel.Info, "{0}: action in SDK is aborted", "NetworkAndConnectionCore.SelectOperatorManuallyInThreadPool");

                        lock (this.parent.informationLock)
                        {
                            NetworkAndConnectionCoreVariables.SetOperatorIsBeingSelectedManually(false);

                            NetworkAndConnectionCoreVariables.SetWantedPlmnForSom(0);
                            NetworkAndConnectionCoreVariables.SetWantedRatPreferenceForSom(PreferredWanConnection.Undefined);

                            if (plmnMustBeChanged)
                            {
                                NetworkAndConnectionCoreVariables.SetSomPhase1IsBeingDone(false);
                            }
                            else
                            {
                                NetworkAndConnectionCoreVariables.SetSomPhase2IsBeingDone(false);
                            }
                        }
                    }
                }
                else
                {
                    // Phase 2 sets only the preference; a refusal clears the same flags as the
                    // path above.
                    if (this.parent.mobileDeviceAccess.SetSelectedRadioAccessPreference(wantedRatPreferenceForSom) == false)
                    {
                        this.logger.Log(TraceLevel.Info, "{0}: action in SDK is aborted", "NetworkAndConnectionCore.SelectOperatorManuallyInThreadPool");

                        lock (this.parent.informationLock)
                        {
                            NetworkAndConnectionCoreVariables.SetOperatorIsBeingSelectedManually(false);

                            NetworkAndConnectionCoreVariables.SetWantedPlmnForSom(0);
                            NetworkAndConnectionCoreVariables.SetWantedRatPreferenceForSom(PreferredWanConnection.Undefined);

                            if (plmnMustBeChanged)
                            {
                                NetworkAndConnectionCoreVariables.SetSomPhase1IsBeingDone(false);
                            }
                            else
                            {
                                NetworkAndConnectionCoreVariables.SetSomPhase2IsBeingDone(false);
                            }
                        }
                    }
                }
            }
#pragma warning disable 168
            catch (Exception exception)
            {
                this.logger.Log(TraceLevel.Error, exception);
            }
#pragma warning restore 168
        }

        /// <summary>
        /// Turns a generation into a preference: 2 gives PreferGprs, 3 gives PreferEdge, and any
        /// other value gives PreferUmts. Since only 2 to 4 reach this method, 4 is the value that
        /// gives PreferUmts.
        /// </summary>
        private PreferredWanConnection CalculateBestOption(int ratGeneration, bool moreRatGenerationsShouldBeAllowed)
        {
            switch (ratGeneration)
            {
                case 2:
                    return PreferredWanConnection.PreferGprs;

                case 3:
                    return PreferredWanConnection.PreferEdge;
            }

            return PreferredWanConnection.PreferUmts;
        }

        /// <summary>
        /// Returns at once; the request runs on a thread-pool thread.
        /// </summary>
        internal void SelectOperatorAutomatically()
        {
            ThreadPool.QueueUserWorkItem(delegate
            {
                SelectOperatorAutomaticallyInThreadPool();
            });
        }

        /// <summary>
        /// The in-progress flag is set under the lock before the device call, so a second request
        /// is refused by IsSelectingOperatorAutomaticallyAllowed. OnSelectingOperatorFinished
        /// clears the flag later, and so does Update in the cases it handles.
        /// </summary>
        private void SelectOperatorAutomaticallyInThreadPool()
        {
            this.logger.Log(TraceLevel.Info, "NetworkAndConnectionCore.SelectOperatorAutomaticallyInThreadPool");
            try
            {
                // in the lock we evaluate and set variables
                lock (this.parent.informationLock)
                {
                    bool selectingOperatorAutomaticallyIsAllowed;
                    bool selectingOperatorAutomaticallyIsAllowedAndAllowed = false;

                    selectingOperatorAutomaticallyIsAllowed = this.parent.IsSelectingOperatorAutomaticallyAllowed();
                    if (selectingOperatorAutomaticallyIsAllowed)
                    {
                        NetworkAndConnectionCoreVariables.SetOperatorIsBeingSelectedAutomatically(true);

                        selectingOperatorAutomaticallyIsAllowedAndAllowed = true;
                    }

                    if (selectingOperatorAutomaticallyIsAllowedAndAllowed == false)
                    {
                        this.logger.Log(TraceLevel.Info, "{0}: aborting action before calling SDK", "NetworkAndConnectionCore.SelectOperatorAutomaticallyInThreadPool");

                        return;
                    }
                }

                // here is no lock

                this.logger.Log(TraceLevel.Info, "{0}: performing action in SDK", "NetworkAndConnectionCore.SelectOperatorAutomaticallyInThreadPool");

                // True selects automatic mode, and no carrier id is passed; a false result clears
                // the in-progress flag again.
                if (this.parent.mobileDeviceAccess.SelectOperator(true, string.Empty) == false)
                {
                    this.logger.Log(TraceLevel.Info, "{0}: action in SDK is aborted", "NetworkAndConnectionCore.SelectOperatorAutomaticallyInThreadPool");

                    lock (this.parent.informationLock)
                    {
                        NetworkAndConnectionCoreVariables.SetOperatorIsBeingSelectedAutomatically(false);
                    }
                }
            }
#pragma warning disable 168
            catch (Exception exception)
            {
                this.logger.Log(TraceLevel.Error, exception);
            }

#pragma warning restore 168
        }

        /// <summary>
        /// Builds the result list of a finished search. The device list is read before the lock is
        /// taken. Under the lock, phase 3, the running flag and the timer are cleared, the entries
        /// are named, given a status, sorted and freed of duplicates, and the event handlers and
        /// the parent are given the list.
        /// </summary>
        internal void OnQueryingAvailableNetworksFinished()
        {
            var sdkNetworks = new List<IL1MobileNetworkDescription>();
            long collectionChangeTicks;
            // The device access layer fills the list passed in; the change ticks it returns are
            // not used here.
            this.parent.mobileDeviceAccess.GetAvailableNetworks(sdkNetworks, out collectionChangeTicks);

            this.logger.Log(TraceLevel.Info, "{0}: {1} total available networks", "NetworkAndConnectionCore.OnQueryingAvailableNetworksFinished",
                    sdkNetworks.Count.ToString());

            lock (this.parent.informationLock)
            {
                NetworkAndConnectionCoreVariables.SetQanPhase3IsBeingDone(false);

                NetworkAndConnectionCoreVariables.SetAvailableNetworksAreBeingQueried(false);

                this.timerForQueryingAvailableNetworks.Change(Timeout.Infinite, Timeout.Infinite);
                this.logger.Log(TraceLevel.Info, "{0}: timerForQueryingAvailableNetworks is stopped.", "NetworkAndConnectionCore.OnQueryingAvailableNetworksFinished");

                // The SIM's home operator id is read once and compared with each entry's carrier
                // id.
                var home = this.parent.simCore.SimHomeOperatorId;

                this.availableNetworks.Clear();
                foreach (IL1MobileNetworkDescription operatr in sdkNetworks)
                {
                    var networkId = operatr.CarrierId;
                    // Name lookup order: the name mobileCoreOnJalnetia gives for the carrier id,
                    // then the name from the device, then the carrier id as text, then "UNKNOWN"
                    // when the id is 0 or below.
                    var name = this.parent.mobileCoreOnJalnetia.GetNetworkNameFromCarrierId(networkId);

                    if (string.IsNullOrEmpty(name))
                    {
                        name = operatr.Name;
                    }

                    if (string.IsNullOrEmpty(name))
                    {
                        if (networkId > 0)
                        {
                            name = networkId.ToString();
                        }
                        else
                        {
                            name = "UNKNOWN";
                        }

                        this.logger.Log(TraceLevel.Info, "{0}: network name is empty, it is set to carrier ID or unknown ({1})",
                            "NetworkAndConnectionCore.OnQueryingAvailableNetworksFinished", name);
                    }

                    var radioAccessTechnology = operatr.RadioAccessTechnology;

                    var status = operatr.Status;
                    var networkStatus = NetworkStatusToNetworkStatus(status);
                    var statusFromJalnetia = networkStatus;
                    // Only a plain available network with the home carrier id becomes
                    // HomeNetworkAvailable; a network with the same id but status Current stays
                    // SelectedNetwork.
                    if (statusFromJalnetia == NetworkStatus.NetworkAvailable)
                    {
                        if (networkId == home)
                            networkStatus = NetworkStatus.HomeNetworkAvailable;
                    }

                    var network = new Network(networkId, name, radioAccessTechnology, networkStatus);
                    this.availableNetworks.Add(network);
                }

                var originalCount = availableNetworks.Count;
                var dups = 0;
                // Sorting puts equal entries next to each other, so one pass over neighbours finds
                // every duplicate.
                if (originalCount > 0)
                {
                    availableNetworks.Sort(CompareNetwork);
                    // The scan walks from the end with e as the later and prev as the earlier
                    // index. Removing at e therefore never shifts entries that are still to be
                    // compared. For example, sorted [A, A, B]: A and B differ, then A and A match,
                    // index 1 is removed, the list is [A, B] and dups is 1.
                    var e = originalCount - 1;
                    var prev = e - 1;
                    while (prev >= 0)
                    {
                        var prevNetwork = availableNetworks[prev];
                        var eNetwork = availableNetworks[e];

                        // Entries count as duplicates only when bearer, name, operator id and
                        // status all match; the same operator on two bearers stays as two entries.
                        if ((prevNetwork.Bearer == eNetwork.Bearer) && (prevNetwork.Name == eNetwork.Name)
                            && (prevNetwork.OperatorID == eNetwork.OperatorID) && (prevNetwork.Status == eNetwork.Status))
                        {
                            availableNetworks.RemoveAt(e);
                            dups++;
                        }

                        prev--;
                        e--;
                    }
                }

                this.logger.Log(TraceLevel.Verbose, "{0}: {1} filtered (and {2} removed) available networks", "NetworkAndConnectionCore.OnQueryingAvailableNetworksFinished",
                    this.availableNetworks.Count.ToString(), dups.ToString());

                foreach (var network in this.availableNetworks)
                {
                    this.logger.Log(TraceLevel.Verbose, "{0}: {1}", "NetworkAndConnectionCore.OnQueryingAvailableNetworksFinished", network.ToString());
                }

                // The handlers are called through the parent's delegateHandler while the lock is
                // still held, and they receive the same list object that is handed to the parent
                // below.
                this.parent.delegateHandler.SyncInvoke(this.queryingAvailableNetworksFinished, (IEnumerable<Network>)this.availableNetworks);

                this.parent.AddAvailableNetworks(this.availableNetworks);
            }
        }

        /// <summary>
        /// Translates the device status into the app status. Current becomes SelectedNetwork and
        /// Unavailable becomes NetworkFailed. Forbidden and any status not listed both become
        /// NetworkForbidden, but only Forbidden is logged as an error.
        /// </summary>
        private NetworkStatus NetworkStatusToNetworkStatus(L1NetworkStatus status)
        {
            NetworkStatus returnValue;

            switch (status)
            {
                case L1NetworkStatus.Available:
                    returnValue = NetworkStatus.NetworkAvailable;
                    break;
                case L1NetworkStatus.Current:
                    returnValue = NetworkStatus.SelectedNetwork;
                    break;
                case L1NetworkStatus.Forbidden:
                    returnValue = NetworkStatus.NetworkForbidden;

                    logger.Log(TraceLevel.Error, "Network locked");
                    break;
                case L1NetworkStatus.Unavailable:
                    returnValue = NetworkStatus.NetworkFailed;
                    break;
                default:
                    returnValue = NetworkStatus.NetworkForbidden;
                    break;
            }

            return returnValue;
        }

        /// <summary>
        /// Sort order: first by status rank (home, selected, available, forbidden, failed), then
        /// names containing the fixed substring before names without it, then by operator id
        /// ascending, then by bearer value descending. For example, two available networks without
        /// the substring and operator ids 100 and 200 give -100, so 100 comes first.
        /// </summary>
        private static int CompareNetwork(Network left, Network right)
        {
            if (object.ReferenceEquals(left, right))
            {
                return 0;
            }

            var result = NetworkStatusToOrder(left.Status) - NetworkStatusToOrder(right.Status);
            if (result != 0)
            {
                return result;
            }

            // When both names contain the substring, or neither does, the comparison goes on to
            // the operator id.
            if (left.Name.Contains("odafone"))
            {
                if (!right.Name.Contains("odafone"))
                {
                    return -1;
                }
            }
            else if (right.Name.Contains("odafone"))
            {
                return 1;
            }

            result = left.OperatorID - right.OperatorID;
            if (result != 0)
            {
                return result;
            }

            // The operands are reversed, so the entry with the higher bearer value comes first.
            result = (int)right.Bearer - (int)left.Bearer;
            return result;
        }

        /// <summary>
        /// Ranks used by CompareNetwork; a status not listed gets 10 and sorts after all others.
        /// </summary>
        private static int NetworkStatusToOrder(NetworkStatus status)
        {
            switch (status)
            {
                case NetworkStatus.HomeNetworkAvailable:
                    return 0;
                case NetworkStatus.SelectedNetwork:
                    return 1;
                case NetworkStatus.NetworkAvailable:
                    return 2;
                case NetworkStatus.NetworkForbidden:
                    return 3;
                case NetworkStatus.NetworkFailed:
                    return 4;
                default:
                    return 10;
            }
        }

        /// <summary>
        /// Called by the device layer when an operator selection ends. It clears the automatic flag
        /// and phase 1 of manual selection under the lock whatever the outcome, then forwards the
        /// result to mobileCoreOnJalnetia without holding the lock.
        /// </summary>
        internal void OnSelectingOperatorFinished(bool success)
        {

            this.logger.Log(TraceLevel.Info, "{0}: success={1}", "NetworkAndConnectionCore.OnSelectingOperatorFinished", success.ToString());

            lock (this.parent.informationLock)
            {
                NetworkAndConnectionCoreVariables.SetOperatorIsBeingSelectedAutomatically(false);
                NetworkAndConnectionCoreVariables.SetSomPhase1IsBeingDone(false);
            }

            this.parent.mobileCoreOnJalnetia.OnSelectingOperatorFinished(success);
        }

        /// <summary>
        /// Called when a RAT preference change ends. During phase 1 of a search, the search
        /// continues on the thread pool and this method returns without calling the default
        /// handler. Otherwise the result goes to mobileCoreOnJalnetia's default handler, outside
        /// the lock.
        /// </summary>
        internal void OnSelectingRatPreferenceFinished(PreferredWanConnection ratPreference)
        {

            this.logger.Log(TraceLevel.Info, "{0}: ratPreference={1}", "NetworkAndConnectionCore.OnSelectingRatPreferenceFinished", ratPreference.ToString());

            // in the lock we evaluate and set variables
            WaitCallback threadPoolCallbackForQueryNetworks = null;
            lock (this.parent.informationLock)
            {
                if (NetworkAndConnectionCoreVariables.qanPhase1IsBeingDone)
                {
                    if (threadPoolCallbackForQueryNetworks == null)
                    {
                        threadPoolCallbackForQueryNetworks = delegate
                        {
                            OnSelectingRatPreferenceFinishedForQueryNetworks(ratPreference);
                        };
                    }
                    // The continuation is queued rather than run here because it sleeps for
                    // QualcommChipTimeout; the lock is released when the lock block is left
                    // through the return.
                    ThreadPool.QueueUserWorkItem(threadPoolCallbackForQueryNetworks);

                    return;
                }
            }

            this.parent.mobileCoreOnJalnetia.OnSelectingRatPreferenceFinishedDefault(ratPreference);
        }

        /// <summary>
        /// Moves a search from phase 1 through phase 2 to phase 3. The wanted preference is
        /// cleared, the code waits QualcommChipTimeout milliseconds after the switch, and then asks
        /// the device for networks. The lock is not held during the sleep, so other callers can
        /// read and change the state meanwhile.
        /// </summary>
        private void OnSelectingRatPreferenceFinishedForQueryNetworks(PreferredWanConnection ratPreference)
        {
            this.logger.Log(TraceLevel.Info, "{0}: ratPreference={1}", "NetworkAndConnectionCore.OnSelectingRatPreferenceFinishedForQueryNetworks", ratPreference.ToString());
            try
            {
                // in the lock we evaluate and set variables
                lock (this.parent.informationLock)
                {
                    NetworkAndConnectionCoreVariables.SetQanPhase1IsBeingDone(false);

                    NetworkAndConnectionCoreVariables.SetWantedRatPreferenceForQanPhase1(PreferredWanConnection.Undefined);

                    NetworkAndConnectionCoreVariables.SetQanPhase2IsBeingDone(true);
                }

                Thread.Sleep(QualcommChipTimeout);

                lock (this.parent.informationLock)
                {
                    NetworkAndConnectionCoreVariables.SetQanPhase2IsBeingDone(false);

                    NetworkAndConnectionCoreVariables.SetQanPhase3IsBeingDone(true);
                }

                
                // The search is requested after the lock is released; its result arrives through
                // OnQueryingAvailableNetworksFinished, and the timer armed at the start still
                // runs.
                this.parent.mobileDeviceAccess.QueryAvailableNetworks();
            }
#pragma warning disable 168
            catch (Exception exception)
            {
                this.logger.Log(TraceLevel.Error, exception);
            }
#pragma warning restore 168
        }
    }
}
