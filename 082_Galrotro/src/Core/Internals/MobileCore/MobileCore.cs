/*
 * Coordinates a mobile data device for the GUI. Events from the device-access layer, the master
 * device manager and the service communicator are caught here, each inside try/catch, and handed
 * to three sub-cores for device and SDK, SIM, and network and connection state. For every
 * device-access change the sub-cores are updated in that order under informationLock, and their
 * transition bits are folded into one InfoChanged notification, a polled set of event flags, a
 * derived core state and updates pushed to mobileCoreOnJalnetia. Event flags, the
 * available-network list and queued exceptions pile up until ReadEventData drains them. Connect
 * and Disconnect return at once, run on thread-pool threads, and track a two-part disconnect
 * reason that is reported when the link goes down; the remaining members check device, SIM, PIN
 * and operator permissions and fetch the SIM's own number over SMS, USSD, WS or MIG channels.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Net.NetworkInformation;
using System.Threading;
using Galrotro.Base.Contracts;
using Galrotro.Core.Contracts;
using Galrotro.Core.Interfaces;
using Galrotro.Data;
using Galrotro.DataAccessor;
using Galrotro.DeviceAccess.Contracts;
using Galrotro.LogEngine;
using Galrotro.Mondrian;
using Galrotro.Platform;
using NetworkAvailableData = Galrotro.Core.Interfaces.NetworkAvailableData;
using Utilities = Galrotro.Platform.Utilities;

namespace Galrotro.Core.Internals.MobileCore
{
    /// <summary>
    /// One instance serves both IMobileCore and IL2MobileCore. Most public members are thin
    /// wrappers that catch and log every exception and then hand back a neutral value (false, null,
    /// -1, None or ErrorUnknown), so a failing sub-core call does not throw into the GUI. The
    /// exceptions to this are the ArgumentNullException guards on list parameters and the
    /// ArgumentNullException in ConvertIncomingUssdIntoUltraCard.
    /// </summary>
    internal class MobileCore : IMobileCore, IL2MobileCore
    {
        #region Fields and constructors

        /// <summary>
        /// Together with AndMaskForPhase this splits disconnectReason into two bit fields: the low
        /// byte, which this mask keeps, and bits 8 to 15, which the other mask keeps.
        /// TriggerConnecting and OnConnectionEstablished keep the low byte and OR in a new phase
        /// flag. TriggerDisconnecting and OnNetworkSignalStrengthChanged keep bits 8 to 15 and OR
        /// in a new reason. Example: a stored 0x0203 becomes 0x0003 under this mask and 0x0200
        /// under the phase mask.
        /// </summary>
        private const L0DisconnectReason AndMaskForReason = (L0DisconnectReason)0xff;

        private const L0DisconnectReason AndMaskForPhase = (L0DisconnectReason)0xff00;

        /// <summary>
        /// IsOpcodeReason tests a stored reason against this value, so any of the four lowest bits
        /// being set makes it count as an opcode reason.
        /// </summary>
        private const L0DisconnectReason OpcodeReason = (L0DisconnectReason)15;

        private readonly Logger logger;

        /// <summary>
        /// Held for the whole of CheckAndConnect, so connect requests queued on separate
        /// thread-pool threads run one after another instead of overlapping their SDK Connect
        /// calls.
        /// </summary>
        private readonly object connectLocker;

        /// <summary>
        /// OnInfoChanged holds this lock around the whole sub-core update, and most readers take it
        /// too. A reader therefore sees sub-core state, currentCoreState, the event flags and the
        /// network list as they stand between two device-access changes, not halfway through one.
        /// </summary>
        internal readonly object informationLock;

        internal readonly IL0DelegateHandler delegateHandler;

        internal readonly IL0NetworkAdapterConfigHandlerInProcess adapterHandler;

        internal readonly IL0ProcessToServiceCommunicator communicator;

        internal readonly IL0DeviceLookupTableHandler deviceLookupTableHandler;

        internal readonly IEnvironmentData environment;

        internal readonly IL1MobileDeviceAccess mobileDeviceAccess;

        internal readonly IL1MasterDeviceManager masterDeviceManager;

        /// <summary>
        /// Filled through the out parameter of LoadDeviceLookupTable in the constructor;
        /// construction fails with an exception if it cannot be loaded, so it is present for the
        /// life of the object.
        /// </summary>
        internal readonly IL0DeviceLookupTableInProcess deviceLookupTable;

        internal readonly LibraryAndDriverInfoContainer libraryAndDriverInfoContainer;

        internal readonly MobileCoreOnJalnetia mobileCoreOnJalnetia;

        /// <summary>
        /// Errors waiting for the next ReadEventData. The list object is also its own lock for
        /// every access, because it is filled by event handlers, by the thread-pool disconnect path
        /// and by AddEventException, while ReadEventData drains it.
        /// </summary>
        private readonly List<Exception> eventDataExceptions;

        /// <summary>
        /// Holds the request id from the last SDK Disconnect call, or Int64.MaxValue when the SDK
        /// refused the call, and TriggerDisconnected compares incoming ids with it. It starts at 0,
        /// which is also the id OnInfoChangedInternal passes for disconnects it detects by itself.
        /// </summary>
        private long requestIdDisconnect;

        /// <summary>
        /// Two-part disconnect reason, split by the masks above. It starts at None and is updated
        /// as the connection moves through connecting, connected and disconnecting.
        /// TriggerDisconnected falls back to it when it is given None as the reason.
        /// </summary>
        private L0DisconnectReason disconnectReason;

        private readonly AssembleNetworkString assembleNetworkString;

        internal readonly SdkAndDeviceCore sdkAndDeviceCore;

        internal readonly SimCore simCore;

        internal readonly NetworkAndConnectionCore networkAndConnectionCore;

        internal readonly ProfileCore profileCore;

        /// <summary>
        /// Current event sent to the GUI in ReadEventData. Set of EventType.XXX flags.
        /// </summary>
        private EventType currentEventType;

        /// <summary>
        /// Becomes true once a real, not faked, network is seen after the SIM last became
        /// accessible, so the first-network timing and events fire once per unlock. Within this
        /// class only UpdateSimIsUnlocked sets it back to false; a network that drops and returns
        /// does not fire again unless the SIM status changes.
        /// </summary>
        private Boolean networkIsFoundAfterUnlockingSim;

        /// <summary>
        /// Set of available networks from event InfoChanged (EventType.AvailableNetworks).
        /// To be sent to the GUI in ReadEventData.
        /// </summary>
        private ReadOnlyCollection<Network> availableNetworksCollection;

        /// <summary>
        /// Last result of CalculateCurrentCoreState, starting at NotImplemented.
        /// ReadMobileConnectionData uses it to override the connection state reported by
        /// mobileCoreOnJalnetia unless it is still NotImplemented.
        /// </summary>
        private State currentCoreState;

        /// <summary>
        /// The order of steps matters. The lookup table must load first, because a false or
        /// throwing load ends construction with ApplicationException before any handler is
        /// attached. After that the handlers are wired to the communicator, the device-access
        /// layer, the master device manager and both SIM change sources. The sub-cores are then
        /// built with this instance, and finally the core state is computed once.
        /// </summary>
        internal MobileCore(IL0DelegateHandler delegateHandler, IL0NetworkAdapterConfigHandlerInProcess adapterHandler, IL0ProcessToServiceCommunicator communicator, IL0DeviceLookupTableHandler deviceLookupTableHandler, IEnvironmentData environment, IL1MobileDeviceAccess mobileDeviceAccess, IL1MasterDeviceManager masterDeviceManager)
        {
            if (delegateHandler == null)
            {
                throw new ArgumentNullException("delegateHandler");
            }
            if (adapterHandler == null)
            {
                throw new ArgumentNullException("adapterHandler");
            }
            if (communicator == null)
            {
                throw new ArgumentNullException("communicator");
            }
            if (deviceLookupTableHandler == null)
            {
                throw new ArgumentNullException("deviceLookupTableHandler");
            }
            if (environment == null)
            {
                throw new ArgumentNullException("environment");
            }
            if (mobileDeviceAccess == null)
            {
                throw new ArgumentNullException("mobileDeviceAccess");
            }
            if (masterDeviceManager == null)
            {
                throw new ArgumentNullException("masterDeviceManager");
            }

            logger = LoggerProvider.GetKnownLogger(KnownLoggerType.Mobile, "MOBILE");

            informationLock = new object();

            this.delegateHandler = delegateHandler;
            this.adapterHandler = adapterHandler;
            this.communicator = communicator;
            this.deviceLookupTableHandler = deviceLookupTableHandler;
            this.environment = environment;
            this.mobileDeviceAccess = mobileDeviceAccess;
            this.masterDeviceManager = masterDeviceManager;

            Boolean lookupTableIsLoaded = false;

            try
            {
                // An exception here is logged and treated like a false return, so it also leads to
                // the ApplicationException below.
                lookupTableIsLoaded = this.deviceLookupTableHandler.LoadDeviceLookupTable(out deviceLookupTable);
            }
            catch (Exception ex)
            {
                logger.Log(TraceLevel.Error, ex);
            }

            if (!lookupTableIsLoaded)
            {
                throw new ApplicationException("We cannot run further without device lookup table!");
            }

            logger.Log(TraceLevel.Info, "We have just loaded device lookup table (version {0}), created on {1}.", deviceLookupTable.Version, deviceLookupTable.Timestamp);

            libraryAndDriverInfoContainer = new LibraryAndDriverInfoContainer(this);
            mobileCoreOnJalnetia = new MobileCoreOnJalnetia(this);

            connectLocker = new object();
            eventDataExceptions = new List<Exception>();
            disconnectReason = L0DisconnectReason.None;

            // Every handler attached below catches and logs its own exceptions, so an exception
            // inside a sub-core does not travel back into the component that raised the event.
            this.communicator.UnblockingPinFinished += OnUnblockingPinFinished;

            this.mobileDeviceAccess.SoftwareEnablingOrDisablingDeviceFinished += OnSoftwareEnablingOrDisablingDeviceFinished;
            this.mobileDeviceAccess.ConnectingFailed += OnConnectingFailed;
            this.mobileDeviceAccess.DisconnectingFinished += OnDisconnectingFinished;
            this.mobileDeviceAccess.JalnetiaManagerRetrieved += OnJalnetiaManagerRetrieved;
            this.mobileDeviceAccess.InfoChanged += OnInfoChanged;
            this.mobileDeviceAccess.ChangingPinFinished += OnChangingPinFinished;
            this.mobileDeviceAccess.TogglingPinRequestFinished += OnTogglingPinRequestFinished;
            this.mobileDeviceAccess.EnteringPinFinished += OnEnteringPinFinished;
            this.mobileDeviceAccess.EnteringPukFinished += OnEnteringPukFinished;
            this.mobileDeviceAccess.SelectingDeviceFinished += OnSelectingDeviceFinished;
            this.mobileDeviceAccess.QueryingAvailableNetworksFinished += OnQueryingAvailableNetworksFinished;
            this.mobileDeviceAccess.SelectingOperatorFinished += OnSelectingOperatorFinished;
            this.mobileDeviceAccess.SelectingRatPreferenceFinished += OnSelectingRatPreferenceFinished;

            this.masterDeviceManager.Changed += OnMasterDeviceManagerChanged;

            this.mobileDeviceAccess.SdkStartingFinished += OnSdkStartingFinished;
            this.mobileDeviceAccess.SdkStoppingFinished += OnSdkStoppingFinished;

            // The saved profile's SIM list and BaseSimHandling both report property changes to the
            // same handler, which re-raises them as UserProfileSimsPropertyChanged with the
            // original sender.
            MisaliaSettings.Profile.Sims.PropertyChanged += OnSimsPropertyChanged;
            BaseSimHandling.SimsPropertyChanged += OnSimsPropertyChanged;

            assembleNetworkString = new AssembleNetworkString();

            // sdkAndDeviceCore, simCore and networkAndConnectionCore receive a reference back to
            // this instance; profileCore is built without one.
            sdkAndDeviceCore = new SdkAndDeviceCore(this);
            simCore = new SimCore(this);
            networkAndConnectionCore = new NetworkAndConnectionCore(this);
            profileCore = new ProfileCore();

            currentEventType = EventType.None;
            networkIsFoundAfterUnlockingSim = false;
            availableNetworksCollection = null;
            currentCoreState = State.NotImplemented;

            // currentCoreState is NotImplemented just above. The first computed state is therefore
            // logged and stored only when it differs from that, and in that case the NoSimPresent
            // event flag is set or cleared to match it.
            UpdateCurrentCoreState("MobileCore.ctor");
        }

        #endregion

        /// <summary>
        /// This one is raised by the process-to-service communicator, not by the device-access
        /// layer, but like the other SIM completions it is handed to simCore.
        /// </summary>
        private void OnUnblockingPinFinished(Boolean unblockingPinIsStarted)
        {
            try
            {
                simCore.OnUnblockingPinFinished(unblockingPinIsStarted);
            }
            catch (Exception ex)
            {
                logger.Log(TraceLevel.Error, ex);
            }
        }

        /// <summary>
        /// Called from OnInfoChangedInternal only when the network core reports a signal-strength
        /// transition. It clears the reason bits, keeps the phase bits, and records NoNetwork when
        /// the signal is gone. Example: with phase Connected and reason NoNetwork stored, a
        /// returning signal leaves only Connected, so a later disconnect without an explicit reason
        /// no longer reports NoNetwork.
        /// </summary>
        private void OnNetworkSignalStrengthChanged(Boolean networkSignalExists)
        {
            try
            {
                // Clear the previous value.
                disconnectReason &= AndMaskForPhase;

                if (!networkSignalExists)
                {
                    disconnectReason |= L0DisconnectReason.NoNetwork;
                }
            }
            catch (Exception ex)
            {
                logger.Log(TraceLevel.Error, ex);
            }
        }

        private void OnSoftwareEnablingOrDisablingDeviceFinished(Boolean success)
        {
            try
            {
                sdkAndDeviceCore.OnSoftwareEnablingOrDisablingDeviceFinished(success);
            }
            catch (Exception ex)
            {
                logger.Log(TraceLevel.Error, ex);
            }
        }

        /// <summary>
        /// On failure the reporting component is told on a thread-pool thread, a Jalnetia
        /// disconnect error is queued for the next ReadEventData, and nothing is reported as
        /// disconnected. On success the SDK's requestId goes to TriggerDisconnected with
        /// Connected|AbnormalEnd as an explicit reason, so the stored disconnectReason is not
        /// consulted.
        /// </summary>
        private void OnDisconnectingFinished(Boolean success, Int64 requestId)
        {
            try
            {
                logger.Log(TraceLevel.Verbose, "OnDisconnectingFinished {0}", requestId.ToString());

                if (!success)
                {
                    AsyncInvokeConnectionBreakingFailed();

                    lock (eventDataExceptions)
                    {
                        eventDataExceptions.Add(new OneParamException("JALNETIA SDK error on Disconnect", MessageID.TMM_JALNETIA_ERROR_ON_DISCONNECT, "JALNETIA SDK error on Disconnect"));
                    }

                    return;
                }

                TriggerDisconnected(requestId, L0DisconnectReason.Connected | L0DisconnectReason.AbnormalEnd);
            }
            catch (Exception ex)
            {
                logger.Log(TraceLevel.Error, ex);
            }
        }

        private void OnJalnetiaManagerRetrieved(String libraryName, Object jalnetiaManager)
        {
            try
            {
                TraceLevel t = TraceLevel.Info;

                logger.Log(t, "{0}: libraryName={1}; jalnetiaManager={2}", "MobileCore.OnJalnetiaManagerRetrieved", libraryName, jalnetiaManager);

                sdkAndDeviceCore.OnJalnetiaManagerRetrieved(libraryName, jalnetiaManager);
            }
            catch (Exception ex)
            {
                logger.Log(TraceLevel.Error, ex);
            }
        }

        /// <summary>
        /// The whole update runs under informationLock, so readers never see the device, SIM and
        /// network sub-cores at different steps of one change. If an exception occurs, it is logged
        /// and the rest of that change is dropped.
        /// </summary>
        private void OnInfoChanged(L1MobileDeviceAccessChange change)
        {
            try
            {
                TraceLevel t = TraceLevel.Verbose;

                logger.Log(t, "{0}: change={1}", "MobileCore.OnInfoChanged", change.ToString());

                lock (informationLock)
                {
                    OnInfoChangedInternal(change);
                }
            }
            catch (Exception ex)
            {
                logger.Log(TraceLevel.Error, ex);
            }
        }

        /// <summary>
        /// Runs four steps in order: update the sub-cores, raise one combined InfoChanged, refresh
        /// the event flags and core state, then report implicit disconnects and push the new data
        /// into mobileCoreOnJalnetia. The sub-cores are updated device first, then SIM, then
        /// network, because the network update takes deviceIsActive, simIsAccessible and the two
        /// changed flags computed by the first two.
        /// </summary>
        internal void OnInfoChangedInternal(L1MobileDeviceAccessChange change)
        {
            // 1) Update Core-classes.

            IL1MobileDeviceInfo deviceInfoL1 = mobileDeviceAccess.DeviceInfo;

            // Update returns a bit set of the transitions that happened in this call. The flags
            // below test those bits, while DeviceExists and DeviceIsActive give the state after
            // the update.
            SdkAndDeviceCoreTransition transitionDevice = sdkAndDeviceCore.Update(change, deviceInfoL1);

            Boolean deviceExists = sdkAndDeviceCore.DeviceExists;
            Boolean deviceIsActive = sdkAndDeviceCore.DeviceIsActive;

            Boolean isToBeRemovedDevice = ((transitionDevice & SdkAndDeviceCoreTransition.ToBeRemovedDevice) != 0);
            Boolean deviceExistsIsChanged = ((transitionDevice & SdkAndDeviceCoreTransition.DeviceExists) != 0);
            Boolean deviceStatusIsChanged = ((transitionDevice & SdkAndDeviceCoreTransition.DeviceStatus) != 0);
            Boolean deviceIsActiveIsChanged = ((transitionDevice & SdkAndDeviceCoreTransition.DeviceIsActive) != 0);
            Boolean toBeRemovedDeviceIsActiveFaked = ((transitionDevice & SdkAndDeviceCoreTransition.ToBeRemovedDeviceIsActiveFaked) != 0);

            // A change of the device's active state is passed to
            // UpdateConnectionStateFromDeviceInfo as a faked active state, in addition to the
            // cases where the device core itself sets that bit.
            if (deviceIsActiveIsChanged)
            {
                toBeRemovedDeviceIsActiveFaked = true;
            }

            IL1MobileSimInfo simInfoL1 = mobileDeviceAccess.SimInfo;

            SimCoreTransition transitionSim = simCore.Update(change, simInfoL1);

            Boolean simExists = simCore.SimExists;
            L1SimStatus simStatus = simCore.SimStatus;
            Boolean simIsAccessible = simCore.SimIsAccessible;

            Boolean isToBeRemovedSim = ((transitionSim & SimCoreTransition.ToBeRemovedSim) != 0);
            Boolean simExistsIsChanged = ((transitionSim & SimCoreTransition.Exists) != 0);
            Boolean simStatusIsChanged = ((transitionSim & SimCoreTransition.Status) != 0);
            Boolean simIsAccessibleIsChanged = ((transitionSim & SimCoreTransition.Accessible) != 0);
            Boolean simChangingPinIsAllowedIsChanged = ((transitionSim & SimCoreTransition.ChangingPinIsAllowed) != 0);
            Boolean simTogglingPinIsAllowedIsChanged = ((transitionSim & SimCoreTransition.TogglingPinIsAllowed) != 0);
            Boolean simEnteringPinIsAllowedIsChanged = ((transitionSim & SimCoreTransition.EnteringPinIsAllowed) != 0);
            Boolean simEnteringPukIsAllowedIsChanged = ((transitionSim & SimCoreTransition.EnteringPukIsAllowed) != 0);

            IL1MobileNetworkInfo networkInfoL1 = mobileDeviceAccess.NetworkInfo;

            IL1MobileConnectionInfo connectionInfoL1 = mobileDeviceAccess.ConnectionInfo;

            // deviceExistsIsChanged and simIsAccessibleIsChanged let the network core react when
            // the device or the SIM appears or disappears in the same change.
            NetworkAndConnectionCoreTransition transitionNetwork = networkAndConnectionCore.Update(change, deviceInfoL1, networkInfoL1, connectionInfoL1, deviceIsActive, simIsAccessible, deviceExistsIsChanged, simIsAccessibleIsChanged);

            Boolean networkExists = networkAndConnectionCore.NetworkExists;
            Boolean networkIsBeingFaked = networkAndConnectionCore.NetworkIsBeingFaked;
            Boolean networkSignalExists = networkAndConnectionCore.NetworkSignalExists;

            Boolean isToBeRemovedNetwork = ((transitionNetwork & NetworkAndConnectionCoreTransition.ToBeRemovedNetwork) != 0);
            Boolean networkExistsIsChanged = ((transitionNetwork & NetworkAndConnectionCoreTransition.NetworkExists) != 0);
            Boolean networkSignalStrengthIsChanged = ((transitionNetwork & NetworkAndConnectionCoreTransition.NetworkSignalStrength) != 0);

            Boolean connectionExists = networkAndConnectionCore.ConnectionExists;
            Boolean connectionIsEstablished = networkAndConnectionCore.ConnectionIsEstablished;
            Boolean connectionIsBeingEstablished = networkAndConnectionCore.ConnectionIsBeingEstablished;
            Boolean connectionDataIsChanged = ((transitionNetwork & NetworkAndConnectionCoreTransition.ConnectionData) != 0);
            Boolean connectionStateIsChanged = ((transitionNetwork & NetworkAndConnectionCoreTransition.ConnectionState) != 0);
            Boolean connectionIsEstablishedIsChanged = ((transitionNetwork & NetworkAndConnectionCoreTransition.ConnectionIsEstablished) != 0);
            Boolean connectionIsBeingEstablishedIsChanged = ((transitionNetwork & NetworkAndConnectionCoreTransition.ConnectionIsBeingEstablished) != 0);
            Boolean connectionIsBeingBrokenIsChanged = ((transitionNetwork & NetworkAndConnectionCoreTransition.ConnectionIsBeingBroken) != 0);
            Boolean connectionIsActiveIsChanged = ((transitionNetwork & NetworkAndConnectionCoreTransition.ConnectionIsActive) != 0);
            Boolean startingQanIsAllowedIsChanged = ((transitionNetwork & NetworkAndConnectionCoreTransition.StartingQanIsAllowed) != 0);

            // Only a transition updates disconnectReason; when the signal state is unchanged, a
            // stored NoNetwork reason stays in place.
            if (networkSignalStrengthIsChanged)
            {
                OnNetworkSignalStrengthChanged(networkSignalExists);
            }

            // 2) Trigger GUI change event.

            L2MobileCoreChange cChange = 0;

            // cChange collects the GUI change bits. Several sources can map to the same bit, and
            // OR keeps each bit once. Example: a device becoming active and a SIM becoming
            // accessible in one call both set StartingQanAllowedChanged, yet InfoChanged is raised
            // once and carries that bit once.
            Boolean currentCoreStateShouldBeUpdated = false;

            if (deviceExistsIsChanged)
            {
                currentCoreStateShouldBeUpdated = true;
            }

            if (deviceStatusIsChanged)
            {
                cChange |= L2MobileCoreChange.DeviceStatusChanged;

                currentCoreStateShouldBeUpdated = true;
            }

            // Every permission check below first requires an active device, so a change of the
            // active state flags all five allowed-changed bits even if the SIM core reported none
            // of them.
            if (deviceIsActiveIsChanged)
            {
                cChange |= L2MobileCoreChange.ChangingPinAllowedChanged;
                cChange |= L2MobileCoreChange.TogglingPinAllowedChanged;
                cChange |= L2MobileCoreChange.EnteringPinAllowedChanged;
                cChange |= L2MobileCoreChange.EnteringPukAllowedChanged;
                cChange |= L2MobileCoreChange.StartingQanAllowedChanged;

                currentCoreStateShouldBeUpdated = true;
            }

            if (simExistsIsChanged)
            {
                currentCoreStateShouldBeUpdated = true;
            }

            if (simStatusIsChanged)
            {
                cChange |= L2MobileCoreChange.SimStatusChanged;

                currentCoreStateShouldBeUpdated = true;
            }

            if (simIsAccessibleIsChanged)
            {
                cChange |= L2MobileCoreChange.StartingQanAllowedChanged;

                currentCoreStateShouldBeUpdated = true;
            }

            if (simChangingPinIsAllowedIsChanged)
            {
                cChange |= L2MobileCoreChange.ChangingPinAllowedChanged;
            }
            if (simTogglingPinIsAllowedIsChanged)
            {
                cChange |= L2MobileCoreChange.TogglingPinAllowedChanged;
            }
            if (simEnteringPinIsAllowedIsChanged)
            {
                cChange |= L2MobileCoreChange.EnteringPinAllowedChanged;
            }
            if (simEnteringPukIsAllowedIsChanged)
            {
                cChange |= L2MobileCoreChange.EnteringPukAllowedChanged;
            }

            // Changing and toggling the PIN are refused while a connection is active, as
            // IsChangingPinAllowed and IsTogglingPinAllowed show, so a change of that state flags
            // both bits.
            if (connectionIsActiveIsChanged)
            {
                cChange |= L2MobileCoreChange.ChangingPinAllowedChanged;
                cChange |= L2MobileCoreChange.TogglingPinAllowedChanged;
            }

            if (startingQanIsAllowedIsChanged)
            {
                cChange |= L2MobileCoreChange.StartingQanAllowedChanged;
            }

            // Send the change (if there is any).

            TriggerInfoChanged(cChange);

            // 3) Update event types and the current state.

            UpdateEventTypesRegardingSim(simStatus, simStatusIsChanged);
            // These calls run after TriggerInfoChanged, and the first two act only when the SIM
            // status changed. UpdateSimIsUnlocked resets the network-found flag before
            // UpdateNetworkIsFoundAfterUnlockingSim can set it again. So a SIM that unlocks and
            // finds a network within the same change still fires the first-network events.
            UpdateSimIsUnlocked(simIsAccessible, simStatusIsChanged);
            UpdateNetworkIsFoundAfterUnlockingSim(networkExists, networkIsBeingFaked);

            // The core state is recomputed here only when one of the device or SIM transitions
            // flagged above occurred; for any other change it is left as it is.
            if (currentCoreStateShouldBeUpdated)
            {
                UpdateCurrentCoreState("MobileCore.OnInfoChanged");
            }

            // 4) Report connections broken by device or network loss.

            if (!connectionIsEstablished && connectionIsEstablishedIsChanged && !connectionIsBeingBrokenIsChanged)
            {
                // Reached when the connection has just stopped being established and no deliberate
                // break was in progress. A vanished device is reported as Connected|AbnormalEnd. A
                // lost network, while the device is still active and the SIM accessible, is
                // reported as Connected|NoNetwork. Request id 0 is used because no SDK disconnect
                // request belongs to these.
                if (!deviceExists && deviceExistsIsChanged)
                {
                    TriggerDisconnected(0, L0DisconnectReason.Connected | L0DisconnectReason.AbnormalEnd);
                }

                if (!networkExists && networkExistsIsChanged && deviceIsActive && simIsAccessible)
                {
                    TriggerDisconnected(0, L0DisconnectReason.Connected | L0DisconnectReason.NoNetwork);
                }
            }

            // A connection attempt that stopped while the network has just disappeared, with the
            // device active and the SIM accessible, is reported as Connecting|NoNetwork.
            if (!connectionIsBeingEstablished && connectionIsBeingEstablishedIsChanged && !networkExists)
            {
                if (networkExistsIsChanged && deviceIsActive && simIsAccessible)
                {
                    TriggerDisconnected(0, L0DisconnectReason.Connecting | L0DisconnectReason.NoNetwork);
                }
            }

            // Any loss of the established connection, whatever caused it, stops the NIC data
            // updates in mobileCoreOnJalnetia.
            if (!connectionIsEstablished && connectionIsEstablishedIsChanged)
            {
                mobileCoreOnJalnetia.StopSettingNicData();
            }

            if (!deviceExists && deviceExistsIsChanged)
            {
                mobileCoreOnJalnetia.ResetData();
            }

            TraceLevel t = TraceLevel.Verbose;

            // When the device core flags ToBeRemovedDevice, mobileCoreOnJalnetia is refreshed from
            // device, SIM and network data, and the method returns before it reaches the separate
            // network and connection blocks below.
            if (isToBeRemovedDevice)
            {
                logger.Log(t, "MobileCoreOnJalnetia.OnInfoChanged-Device");

                mobileCoreOnJalnetia.UpdateConnectionStateFromDeviceInfo(deviceExists, deviceIsActive, toBeRemovedDeviceIsActiveFaked);
            }

            // If the device is flagged, the SIM update runs only when the device is active.
            // Otherwise it runs only when the SIM core flagged ToBeRemovedSim.
            if (deviceExists)
            {
                Boolean allowed;

                if (isToBeRemovedDevice)
                {
                    allowed = deviceIsActive;
                }
                else
                {
                    allowed = isToBeRemovedSim;
                }

                if (allowed)
                {
                    logger.Log(t, "MobileCoreOnJalnetia.OnInfoChanged-Sim");

                    mobileCoreOnJalnetia.UpdateConnectionStateFromSimInfo(simExists, simStatus);
                }
            }

            if (isToBeRemovedDevice)
            {
                // UpdateConnectionStateWhenNoNetwork is called only when the device exists and is
                // active and the SIM is accessible, yet no network exists. The three updates that
                // follow it run in every pass through this path, in this order.
                Boolean allowed = (deviceExists && deviceIsActive && simIsAccessible);

                if (allowed && !networkExists)
                {
                    // ==> The network service needs this to behave correctly.

                    mobileCoreOnJalnetia.UpdateConnectionStateWhenNoNetwork();
                }

                mobileCoreOnJalnetia.UpdateCoreDataFromNetworkInfo(networkInfoL1, networkExists);
                mobileCoreOnJalnetia.ResetSelectingRadioAccessTechnologyPending(connectionExists);
                mobileCoreOnJalnetia.UpdateConnectionStateFromConnectionInfo(networkExists, connectionExists);
                return;
            }

            // Network, connection and signal strength.
            try
            {
                // The network block and the connection block each have their own try/catch, so an
                // exception while pushing network data still lets the connection data be
                // processed. In this block the no-network call needs only an accessible SIM,
                // because the device path above has already returned if the device was flagged.
                if (isToBeRemovedNetwork)
                {
                    logger.Log(t, "MobileCoreOnJalnetia.OnInfoChanged-Network");

                    Boolean allowed = simIsAccessible;

                    if (allowed && !networkExists)
                    {
                        // ==> The network service needs this to behave correctly.

                        mobileCoreOnJalnetia.UpdateConnectionStateWhenNoNetwork();
                    }

                    mobileCoreOnJalnetia.UpdateCoreDataFromNetworkInfo(networkInfoL1, networkExists);
                    mobileCoreOnJalnetia.ResetSelectingRadioAccessTechnologyPending(connectionExists);
                    mobileCoreOnJalnetia.UpdateConnectionStateFromConnectionInfo(networkExists, connectionExists);
                }
            }
            catch (Exception ex)
            {
                logger.Log(TraceLevel.Error, ex);
            }

            // Connection.
            try
            {
                // Connection data changes and connection state changes are handled separately and
                // may both apply in one call. When a network is present, the state update passes
                // true for network existence and skips the three no-network steps.
                if (connectionDataIsChanged || connectionStateIsChanged)
                {
                    logger.Log(t, "MobileCoreOnJalnetia.OnInfoChanged-Connection");

                    if (connectionDataIsChanged)
                    {
                        mobileCoreOnJalnetia.ResetSelectingRadioAccessTechnologyPending(connectionExists);
                    }
                    if (connectionStateIsChanged)
                    {
                        if (!networkExists)
                        {
                            Boolean allowed = simIsAccessible;

                            if (allowed)
                            {
                                // ==> The network service needs this to behave correctly.

                                mobileCoreOnJalnetia.UpdateConnectionStateWhenNoNetwork();
                            }

                            mobileCoreOnJalnetia.UpdateCoreDataFromNetworkInfo(networkInfoL1, networkExists);
                            mobileCoreOnJalnetia.ResetSelectingRadioAccessTechnologyPending(connectionExists);
                            mobileCoreOnJalnetia.UpdateConnectionStateFromConnectionInfo(networkExists, connectionExists);
                        }
                        else
                        {
                            mobileCoreOnJalnetia.UpdateConnectionStateFromConnectionInfo(true, connectionExists);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                logger.Log(TraceLevel.Error, ex);
            }
        }

        /// <summary>
        /// Keeps the NoSimPresent event flag in step with the core state. UpdateCurrentCoreState
        /// calls it only when the state changes, so the flag is added on entering NoSimPresent and
        /// removed on leaving it. After ReadEventData resets all flags, it is not added again until
        /// the state changes again.
        /// </summary>
        private void UpdateEventTypeNoSimPresent(State currentCoreState)
        {
            TraceLevel tl = TraceLevel.Verbose;

            if (currentCoreState == State.NoSimPresent)
            {
                logger.Log(tl, "*** ADDING EventType.NoSimPresent ***");

                AddEventType(EventType.NoSimPresent);
            }
            else
            {
                logger.Log(tl, "*** REMOVING EventType.NoSimPresent ***");

                RemoveEventType(EventType.NoSimPresent);
            }
        }

        /// <summary>
        /// Maps the SIM status to at most one of three mutually exclusive SIM event flags, and any
        /// other status clears all three. It does nothing when the status did not change, so flags
        /// already drained by ReadEventData are not added again for the same status. The core state
        /// maps NotStarting and Starting both to MustInsertSecuritySim, whereas here Starting sets
        /// PukIdentificationOutstanding.
        /// </summary>
        private void UpdateEventTypesRegardingSim(L1SimStatus simStatus, Boolean simStatusIsChanged)
        {
            if (!simStatusIsChanged)
            {
                return;
            }

            switch (simStatus)
            {
                case L1SimStatus.NotStarting:
                    {
                        AddEventType(EventType.MustInsertSecuritySim);

                        RemoveEventType(EventType.SimNotFound | EventType.PukIdentificationOutstanding);
                    }
                    break;
                case L1SimStatus.Starting:
                    {
                        AddEventType(EventType.PukIdentificationOutstanding);

                        RemoveEventType(EventType.SimNotFound | EventType.MustInsertSecuritySim);
                    }
                    break;
                case L1SimStatus.NotFound:
                    {
                        AddEventType(EventType.SimNotFound);

                        RemoveEventType(EventType.MustInsertSecuritySim | EventType.PukIdentificationOutstanding);
                    }
                    break;
                default:
                    {
                        RemoveEventType(EventType.SimNotFound | EventType.MustInsertSecuritySim | EventType.PukIdentificationOutstanding);
                        break;
                    }
            }
        }

        /// <summary>
        /// Arms the first-network measurement. Every SIM status change that leaves the SIM
        /// accessible resets the flag to false, so the next real network found counts as the first
        /// one after unlocking.
        /// </summary>
        private void UpdateSimIsUnlocked(Boolean simIsAccessible, Boolean simStatusIsChanged)
        {
            if (!simIsAccessible)
            {
                return;
            }
            if (!simStatusIsChanged)
            {
                return;
            }

            SetNetworkIsFoundAfterUnlockingSim(false);
        }

        /// <summary>
        /// Acts only on the false-to-true edge of the flag and ignores faked networks, so the
        /// timing log and the two events come once per unlock. Example: the SIM becomes accessible
        /// at tick 10000 and a network is found at tick 13500, giving 3500, which the log line
        /// labels as milliseconds.
        /// </summary>
        private void UpdateNetworkIsFoundAfterUnlockingSim(Boolean networkExists, Boolean networkIsBeingFaked)
        {
            if (!networkExists)
            {
                return;
            }
            if (networkIsBeingFaked)
            {
                return;
            }

            Boolean changed = SetNetworkIsFoundAfterUnlockingSim(true);
            if (!changed)
            {
                return;
            }

            Int64 ticksWhenFirstNetworkWasFoundAfterUnlockingSim = TickProvider.GetTickCount();

            Int64 ticksWhenSimWasChangedToAccessible = simCore.TicksWhenSimIsChangedToAccessible;

            Int64 ticks = (ticksWhenFirstNetworkWasFoundAfterUnlockingSim - ticksWhenSimWasChangedToAccessible);

            logger.Log(TraceLevel.Info, "MobileCore: It took {0} ms ({1} -> {2}) to find the first network since unlocking SIM.", ticks.ToString(), ticksWhenSimWasChangedToAccessible.ToString(), ticksWhenFirstNetworkWasFoundAfterUnlockingSim.ToString());

            // FirstNetworkAvailable is dispatched through AsyncInvoke without data.
            // NetworkAvailable goes through SyncInvoke and carries the time the SIM became
            // accessible plus both tick values.
            delegateHandler.AsyncInvoke(FirstNetworkAvailable);

            NetworkAvailableData availableData = new NetworkAvailableData(simCore.TimeWhenSimIsChangedToAccessible, ticksWhenSimWasChangedToAccessible, ticksWhenFirstNetworkWasFoundAfterUnlockingSim);

            delegateHandler.SyncInvoke(NetworkAvailable, availableData);
        }

        /// <returns><c>true</c> if the value was changed</returns>
        private Boolean SetNetworkIsFoundAfterUnlockingSim(Boolean newValue)
        {
            // Returning false when the value is equal is what lets callers detect the edge; the
            // log line is written only for real changes.
            if (networkIsFoundAfterUnlockingSim == newValue)
            {
                return false;
            }

            TraceLevel t = TraceLevel.Info;

            logger.Log(t, "MobileCore.networkIsFoundAfterUnlockingSim is changed: {0} -> {1}", networkIsFoundAfterUnlockingSim.ToString(), newValue.ToString());

            networkIsFoundAfterUnlockingSim = newValue;

            return true;
        }

        /// <summary>
        /// The four SIM completion handlers here differ only in which simCore method they reach.
        /// Each catches and logs its own exceptions so the device-access layer never sees them.
        /// </summary>
        private void OnChangingPinFinished(Boolean success)
        {
            try
            {
                simCore.OnChangingPinFinished(success);
            }
            catch (Exception ex)
            {
                logger.Log(TraceLevel.Error, ex);
            }
        }

        private void OnTogglingPinRequestFinished(Boolean success)
        {
            try
            {
                simCore.OnTogglingPinRequestFinished(success);
            }
            catch (Exception ex)
            {
                logger.Log(TraceLevel.Error, ex);
            }
        }

        private void OnEnteringPinFinished(Boolean success)
        {
            try
            {
                simCore.OnEnteringPinFinished(success);
            }
            catch (Exception ex)
            {
                logger.Log(TraceLevel.Error, ex);
            }
        }

        private void OnEnteringPukFinished(Boolean success)
        {
            try
            {
                simCore.OnEnteringPukFinished(success);
            }
            catch (Exception ex)
            {
                logger.Log(TraceLevel.Error, ex);
            }
        }

        /// <summary>
        /// Both the instance id and the selected device object are logged before the device core
        /// handles the selection, so a failure inside it still leaves a record of what was
        /// selected.
        /// </summary>
        private void OnSelectingDeviceFinished(String deviceInstanceId, Object selectedDevice)
        {
            try
            {
                TraceLevel t = TraceLevel.Info;

                logger.Log(t, "{0}: deviceInstanceId={1}; selectedDevice={2}", "MobileCore.OnSelectingDeviceFinished", deviceInstanceId, selectedDevice);

                sdkAndDeviceCore.OnSelectingDeviceFinished(deviceInstanceId, selectedDevice);
            }
            catch (Exception ex)
            {
                logger.Log(TraceLevel.Error, ex);
            }
        }

        /// <summary>
        /// Master device manager changes go only to the device core; this class does not recompute
        /// its core state here.
        /// </summary>
        private void OnMasterDeviceManagerChanged(L1MasterDeviceManagerChange change)
        {
            try
            {
                TraceLevel t = TraceLevel.Verbose;

                logger.Log(t, "{0}: change={1}", "MobileCore.OnMasterDeviceManagerChanged", change.ToString());

                sdkAndDeviceCore.OnMasterDeviceManagerChanged(change);
            }
            catch (Exception ex)
            {
                logger.Log(TraceLevel.Error, ex);
            }
        }

        private void OnSdkStartingFinished(Boolean success)
        {
            try
            {
                TraceLevel t = TraceLevel.Info;

                logger.Log(t, "{0}: success={1}", "MobileCore.OnSdkStartingFinished", success.ToString());

                sdkAndDeviceCore.OnSdkStartingFinished(success);
            }
            catch (Exception ex)
            {
                logger.Log(TraceLevel.Error, ex);
            }
        }

        private void OnSdkStoppingFinished(Boolean expected, Boolean success, Boolean systemSuspending)
        {
            try
            {
                TraceLevel t = TraceLevel.Info;

                logger.Log(t, "{0}: expected={1}; success={2}; systemSuspending={3}", "MobileCore.OnSdkStoppingFinished", expected.ToString(), success.ToString(), systemSuspending.ToString());

                sdkAndDeviceCore.OnSdkStoppingFinished(expected, success, systemSuspending);
            }
            catch (Exception ex)
            {
                logger.Log(TraceLevel.Error, ex);
            }
        }

        /// <summary>
        /// Completions of the network query, operator selection and RAT preference selection all go
        /// to networkAndConnectionCore, which owns the related state and events.
        /// </summary>
        private void OnQueryingAvailableNetworksFinished()
        {
            try
            {
                networkAndConnectionCore.OnQueryingAvailableNetworksFinished();
            }
            catch (Exception ex)
            {
                logger.Log(TraceLevel.Error, ex);
            }
        }

        private void OnSelectingOperatorFinished(Boolean success)
        {
            try
            {
                networkAndConnectionCore.OnSelectingOperatorFinished(success);
            }
            catch (Exception ex)
            {
                logger.Log(TraceLevel.Error, ex);
            }
        }

        private void OnSelectingRatPreferenceFinished(PreferredWanConnection ratPreference)
        {
            try
            {
                networkAndConnectionCore.OnSelectingRatPreferenceFinished(ratPreference);
            }
            catch (Exception ex)
            {
                logger.Log(TraceLevel.Error, ex);
            }
        }

        /// <summary>
        /// This event is raised whenever a part of the information represented by the interface IL2MobileCore has been changed.
        /// Clients can then read the current state to detect exactly what has been changed.
        /// </summary>
        public event Action<L2MobileCoreChange> InfoChanged;

        /// <summary>
        /// An empty bit set raises nothing, so callers may pass an accumulated set without checking
        /// it. Otherwise the whole set is logged and dispatched once through
        /// delegateHandler.AsyncInvoke.
        /// </summary>
        internal void TriggerInfoChanged(L2MobileCoreChange change)
        {
            if (change == 0)
            {
                return;
            }

            TraceLevel tl = TraceLevel.Info;

            logger.Log(tl, "MobileCore.TriggerInfoChanged: change={0}", change.ToString());

            delegateHandler.AsyncInvoke(InfoChanged, change);
        }

        /// <summary>
        /// This event is raised whenever the application should ask the current user to indicate which device should be used.
        /// </summary>
        public event Action<IL2MultipleDevicesArguments> MultipleDevicesShouldBeDisplayed
        {
            // Subscriptions are stored directly on the sub-core's event, so the sub-core calls the
            // subscriber's handler itself and MobileCore keeps no handler list of its own. The
            // forwarded events further down use the same pattern with simCore,
            // networkAndConnectionCore, mobileCoreOnJalnetia and mobileDeviceAccess.
            add
            {
                sdkAndDeviceCore.MultipleDevicesShouldBeDisplayed += value;
            }
            remove
            {
                sdkAndDeviceCore.MultipleDevicesShouldBeDisplayed -= value;
            }
        }

        /// <summary>
        /// This event is raised whenever the highlighting state of the operating mode of the device should be updated.
        /// </summary>
        public event Action<Boolean, Boolean, Boolean> ShowoffsShouldBeUpdated
        {
            add
            {
                sdkAndDeviceCore.ShowoffsShouldBeUpdated += value;
            }
            remove
            {
                sdkAndDeviceCore.ShowoffsShouldBeUpdated -= value;
            }
        }

        /// <summary>
        /// This event is raised whenever the name and version of the current driver library has changed.
        /// </summary>
        public event Action<String, Boolean> CurrentLibraryInfoChanged
        {
            add
            {
                sdkAndDeviceCore.LibraryInfoChanged += value;
            }
            remove
            {
                sdkAndDeviceCore.LibraryInfoChanged -= value;
            }
        }

        /// <summary>
        /// Returns the name of the current driver library.
        /// </summary>
        public String CurrentLibraryName
        {
            get
            {
                return sdkAndDeviceCore.SelectedLibraryName;
            }
        }

        /// <summary>
        /// Returns the version of the current driver library.
        /// </summary>
        public String CurrentLibraryVersion
        {
            get
            {
                return sdkAndDeviceCore.SelectedLibraryVersion;
            }
        }

        /// <summary>
        /// Returns true if the current driver library is a Quickstart driver library.
        /// </summary>
        public Boolean CurrentLibraryIsQuickstart
        {
            get
            {
                return sdkAndDeviceCore.SelectedLibraryIsQuickstart;
            }
        }

        /// <summary>
        /// This event is raised whenever the value of the CurrentDeviceInfo property has changed.
        /// </summary>
        public event Action CurrentDeviceChanged
        {
            add
            {
                sdkAndDeviceCore.SelectedDeviceChanged += value;
            }
            remove
            {
                sdkAndDeviceCore.SelectedDeviceChanged -= value;
            }
        }

        /// <summary>
        /// Returns the current connection data.
        /// </summary>
        /// <returns> The current connection data.</returns>
        public ConnectionData ReadMobileConnectionData()
        {
            // The base data comes from mobileCoreOnJalnetia. Device, network and traffic values
            // are then copied into locals under informationLock, so the returned object is filled
            // outside the lock from one consistent snapshot.
            ConnectionData data = mobileCoreOnJalnetia.ReadMobileConnectionData();

            String deviceModel;
            Boolean networkRoaming;
            NetworkSwitchingType networkSwitchingInRoaming;
            Int32 networkSignalStrength;
            String networkCellId;
            String networkLac;
            String networkRncId;
            Int64 connectionDataDownload;
            Int64 connectionDataUpload;
            State currentCoreState;

            lock (informationLock)
            {
                deviceModel = sdkAndDeviceCore.DeviceModel;

                networkRoaming = networkAndConnectionCore.NetworkRoaming;
                networkSwitchingInRoaming = networkAndConnectionCore.NetworkSwitchingInRoaming;
                networkSignalStrength = networkAndConnectionCore.NetworkSignalStrength;
                networkCellId = networkAndConnectionCore.NetworkCellId;
                networkLac = networkAndConnectionCore.NetworkLac;
                networkRncId = networkAndConnectionCore.NetworkRncId;
                connectionDataDownload = networkAndConnectionCore.ConnectionDataDownload;
                connectionDataUpload = networkAndConnectionCore.ConnectionDataUpload;

                currentCoreState = this.currentCoreState;
            }

            // CalculateCurrentCoreState gives NotImplemented once the device is active and the SIM
            // accessible, and that leaves the connection state from mobileCoreOnJalnetia in place.
            // Any other core state replaces it. Example: whatever state Jalnetia reports, a
            // selected, active device whose SIM status is NotFound yields SimNotFound here.
            if ((currentCoreState != State.NotImplemented) && (data.ConnectionState != currentCoreState))
            {
                TraceLevel t = TraceLevel.Info;

                logger.Log(t, "ReadMobileConnectionData: correcting state from {0} to {1}", data.ConnectionState.ToString(), currentCoreState.ToString());

                data.ConnectionState = currentCoreState;
            }

            data.DeviceName = deviceModel;

            data.Roaming = networkRoaming;
            data.NetworkSwitching = networkSwitchingInRoaming;

            // The range check only logs a warning; the value is stored even when it is out of
            // range.
            CheckMsSignalStrength(networkSignalStrength);

            data.SetMsSignalStrength(networkSignalStrength);

            data.CELL = networkCellId;
            data.LAC = networkLac;
            data.RNC = networkRncId;

            data.DataDownload = connectionDataDownload;
            data.DataUpload = connectionDataUpload;

            // Runs on the fully filled data object just before it is returned.
            assembleNetworkString.Assemble(data);

            return data;
        }

        /// <summary>
        /// Accepted values are 0 to 31 and 99. Example: 45 and -1 log a warning, while 0, 31 and 99
        /// do not.
        /// </summary>
        private void CheckMsSignalStrength(Int32 msValue)
        {
            if ((msValue < 0) || ((msValue > 31) && (msValue != 99)))
            {
                // Invalid MS value.

                logger.Log(TraceLevel.Warning, "SetMsSignalStrength: exit => wrong MS value ({0})", msValue.ToString());
            }
        }

        /// <summary>
        /// currentEventType is a flag set, so adding a flag that is already present changes
        /// nothing.
        /// </summary>
        private void AddEventType(EventType eventType)
        {
            currentEventType |= eventType;
        }

        /// <summary>
        /// Clears only the given bits, which lets a caller remove several flags in one call by
        /// OR-ing them together.
        /// </summary>
        private void RemoveEventType(EventType eventType)
        {
            currentEventType &= ~eventType;
        }

        /// <summary>
        /// Replaces any earlier list that has not been read yet. ReadOnlyCollection wraps the
        /// passed list, so it stays read-only for consumers but shows later changes made to that
        /// same list object.
        /// </summary>
        internal void AddAvailableNetworks(IList<Network> availableNetworks)
        {
            availableNetworksCollection = new ReadOnlyCollection<Network>(availableNetworks);

            AddEventType(EventType.AvailableNetworks);
        }

        /// <summary>
        /// A queued exception shows up in the next ReadEventData as part of Errors, together with
        /// the Failure flag.
        /// </summary>
        internal void AddEventException(MessageID messageId)
        {
            lock (eventDataExceptions)
            {
                eventDataExceptions.Add(new QualaliaException(messageId));
            }
        }

        internal void AddDeviceInfoChanged()
        {
            AddEventType(EventType.DeviceInfoChanged);
        }

        internal void AddNewDeviceAvailable()
        {
            AddEventType(EventType.NewDeviceAvailable);
        }

        /// <summary>
        /// Drains the pending state in one call. The event flags are taken and reset to None under
        /// informationLock, and the network list is attached only when its flag was among them.
        /// Queued exceptions are merged ahead of any errors already in the data and Failure is set.
        /// A second call right afterwards returns only what mobileCoreOnJalnetia supplies plus
        /// anything raised in between.
        /// </summary>
        public EventData ReadEventData()
        {
            EventData eventData = mobileCoreOnJalnetia.ReadEventData();

            EventType eventState;

            lock (informationLock)
            {
                eventState = currentEventType;
                currentEventType = EventType.None;

                if ((eventState & EventType.AvailableNetworks) != 0)
                {
                    eventData.Networks = availableNetworksCollection;
                }
            }

            // OR keeps any flags that mobileCoreOnJalnetia already put into EventState.
            eventData.EventState |= eventState;

            lock (eventDataExceptions)
            {
                if (eventDataExceptions.Count > 0)
                {
                    // Example: two queued exceptions and one error already in eventData give a
                    // collection of three, with the queued two first. When nothing is queued,
                    // eventData.Errors is left untouched.
                    if (eventData.Errors != null)
                    {
                        eventDataExceptions.AddRange(eventData.Errors);

                        logger.Log(TraceLevel.Info, "ReadEventData(10): eventDataExceptions {0}", eventDataExceptions.Count.ToString());
                    }

                    eventData.Errors = EventData.CreateReadOnlyCollection(eventDataExceptions);

                    eventData.EventState |= EventType.Failure;

                    logger.Log(TraceLevel.Info, "ReadEventData(11): eventData {0}", eventData);

                    // We have read all errors, so it is OK to clear the current exceptions.
                    eventDataExceptions.Clear();
                }
            }

            return eventData;
        }

        /// <summary>
        /// The extra out value from the sub-core is not passed on to the caller, and any exception
        /// gives false.
        /// </summary>
        public Boolean IsRemovingDeviceAllowed(Guid deviceId)
        {
            try
            {
                Int32 remainingWmcPrependedTo32bitExitCodeFromSdk;

                lock (informationLock)
                {
                    Boolean isRemovingDeviceAllowed = sdkAndDeviceCore.IsRemovingDeviceAllowed(deviceId, out remainingWmcPrependedTo32bitExitCodeFromSdk);

                    return isRemovingDeviceAllowed;
                }
            }
            catch (Exception ex)
            {
                logger.Log(TraceLevel.Error, ex);

                return false;
            }
        }

        public void RemoveDevice(Guid deviceId)
        {
            try
            {
                sdkAndDeviceCore.RemoveDevice(deviceId);
            }
            catch (Exception ex)
            {
                logger.Log(TraceLevel.Error, ex);
            }
        }

        public void ReorderDevices(IEnumerable<Guid> deviceIds)
        {
            try
            {
                sdkAndDeviceCore.ReorderAllCoreDevices(deviceIds);
            }
            catch (Exception ex)
            {
                logger.Log(TraceLevel.Error, ex);
            }
        }

        /// <summary>
        /// A null list throws ArgumentNullException before the try, while any later failure is only
        /// logged. Because the list is cleared first, after a failure it may be empty or only
        /// partly filled.
        /// </summary>
        public void GetDevices(IList<IGuiMobileDevice> devices)
        {
            if (devices == null)
            {
                throw new ArgumentNullException("devices");
            }

            try
            {
                devices.Clear();

                lock (informationLock)
                {
                    sdkAndDeviceCore.GetDevices(devices);
                }
            }
            catch (Exception ex)
            {
                logger.Log(TraceLevel.Error, ex);
            }
        }

        public void GetDeviceNames(IList<String> deviceNames)
        {
            if (deviceNames == null)
            {
                throw new ArgumentNullException("deviceNames");
            }

            try
            {
                deviceNames.Clear();

                lock (informationLock)
                {
                    sdkAndDeviceCore.GetDeviceNames(deviceNames);
                }
            }
            catch (Exception ex)
            {
                logger.Log(TraceLevel.Error, ex);
            }
        }

        /// <summary>
        /// The device list and the saved SIM list are cleared under one hold of informationLock, so
        /// readers that take the lock never see devices removed while the SIMs are still listed.
        /// </summary>
        public void RemoveAllDevicesAndSims()
        {
            try
            {
                lock (informationLock)
                {
                    sdkAndDeviceCore.RemoveAllDevices();

                    MisaliaSettings.Profile.Sims.Clear();
                }
            }
            catch (Exception ex)
            {
                logger.Log(TraceLevel.Error, ex);
            }
        }

        /// <summary>
        /// StartalvoZoCore and StopMobileCore log the sub-core's exceptions rather than throwing
        /// them, so neither Startup nor Shutdown passes a failure to the caller.
        /// </summary>
        public void Startup()
        {
            TraceLevel tl = TraceLevel.Info;

            logger.Log(tl, "MobileCore.Startup");

            StartalvoZoCore();
        }

        public void Shutdown()
        {
            TraceLevel tl = TraceLevel.Info;

            logger.Log(tl, "MobileCore.Shutdown");

            StopMobileCore();
        }

        public void GetClonedDevices(IList<WanDevice> clonedDevices)
        {
            if (clonedDevices == null)
            {
                throw new ArgumentNullException("clonedDevices");
            }

            try
            {
                clonedDevices.Clear();

                lock (informationLock)
                {
                    sdkAndDeviceCore.GetClonedDevices(clonedDevices);
                }
            }
            catch (Exception ex)
            {
                logger.Log(TraceLevel.Error, ex);
            }
        }

        /// <summary>
        /// Returns null when no device is selected; otherwise each read builds a new CoreDeviceInfo
        /// from the selected device while the lock is held.
        /// </summary>
        public IL2CoreDeviceInfo CurrentDeviceInfo
        {
            get
            {
                lock (informationLock)
                {
                    Boolean deviceExists = sdkAndDeviceCore.DeviceExists;
                    if (!deviceExists)
                    {
                        return null;
                    }

                    CoreDevice currentDevice = sdkAndDeviceCore.SelectedDevice;

                    CoreDeviceInfo coreDeviceInfo = new CoreDeviceInfo(currentDevice);

                    return coreDeviceInfo;
                }
            }
        }

        public L1DeviceStatus DeviceStatus
        {
            get
            {
                L1DeviceStatus deviceStatus;

                lock (informationLock)
                {
                    deviceStatus = sdkAndDeviceCore.DeviceStatus;
                }

                return deviceStatus;
            }
        }

        /// <summary>
        /// Returns null both when the device core cannot supply options for deviceId and when an
        /// exception occurs, so callers cannot tell these two cases apart.
        /// </summary>
        public IL2MobileDevicePowerOptions GetPowerOptions(Guid deviceId)
        {
            const String LoggingPrefixInternal = "MobileCore.GetPowerOptions";

            try
            {
                MobileDevicePowerOptions o = null;

                lock (informationLock)
                {
                    Boolean deviceIsEnabledAfterStart;
                    Boolean deviceIsDisabledBeforeExit;

                    Boolean success = sdkAndDeviceCore.GetDevicePowerOptions(LoggingPrefixInternal, deviceId, out deviceIsEnabledAfterStart, out deviceIsDisabledBeforeExit);
                    if (success)
                    {
                        o = new MobileDevicePowerOptions();

                        o.DeviceIsEnabledAfterStart = deviceIsEnabledAfterStart;
                        o.DeviceIsDisabledBeforeExit = deviceIsDisabledBeforeExit;
                    }
                }

                return o;
            }
            catch (Exception ex)
            {
                logger.Log(TraceLevel.Error, ex);

                return null;
            }
        }

        /// <summary>
        /// Two-out overload for callers that do not need the in-progress flag. An exception gives
        /// false and sets deviceIsEnabled to false.
        /// </summary>
        internal Boolean IsSoftwareEnablingOrDisablingDeviceAllowed(Guid deviceId, out Boolean deviceIsEnabled)
        {
            try
            {
                Boolean unused;

                return IsSoftwareEnablingOrDisablingDeviceAllowed(deviceId, out deviceIsEnabled, out unused);
            }
            catch (Exception ex)
            {
                logger.Log(TraceLevel.Error, ex);

                deviceIsEnabled = false;

                return false;
            }
        }

        /// <summary>
        /// Under informationLock it checks that a device is selected and that deviceId is that
        /// device before asking the sub-core. Both outs are preset to false, so they are defined on
        /// every early return.
        /// </summary>
        internal Boolean IsSoftwareEnablingOrDisablingDeviceAllowed(Guid deviceId, out Boolean deviceIsEnabled, out Boolean deviceIsAlreadyBeingEnabledOrDisabled)
        {
            deviceIsEnabled = false;
            deviceIsAlreadyBeingEnabledOrDisabled = false;

            lock (informationLock)
            {
                Boolean deviceExists = sdkAndDeviceCore.DeviceExists;
                if (!deviceExists)
                {
                    logger.Log(TraceLevel.Warning, "{0}: There is no selected device.", "MobileCore.IsSoftwareEnablingOrDisablingDeviceAllowed");

                    return false;
                }

                if (deviceId != sdkAndDeviceCore.SelectedDeviceId)
                {
                    logger.Log(TraceLevel.Warning, "{0}: Device ID ({1}) does not match the selected device.", "MobileCore.IsSoftwareEnablingOrDisablingDeviceAllowed", deviceId.ToString());

                    return false;
                }

                return IsSoftwareEnablingOrDisablingDeviceAllowed(out deviceIsEnabled, out deviceIsAlreadyBeingEnabledOrDisabled);
            }
        }

        /// <summary>
        /// Only called while informationLock is held. It allows the action only when the device
        /// core agrees and no connection is active; the local named networkIsActive holds the
        /// negation of ConnectionIsActive, so true means no active connection.
        /// </summary>
        private Boolean IsSoftwareEnablingOrDisablingDeviceAllowed(out Boolean deviceIsEnabled, out Boolean deviceIsAlreadyBeingEnabledOrDisabled)
        {
            Boolean success = sdkAndDeviceCore.IsSoftwareEnablingOrDisablingDeviceAllowed(out deviceIsEnabled, out deviceIsAlreadyBeingEnabledOrDisabled);
            if (!success)
            {
                return false;
            }

            Boolean networkIsActive = !networkAndConnectionCore.ConnectionIsActive;
            if (!networkIsActive)
            {
                logger.Log(TraceLevel.Warning, "{0}: not allowed, because connection is active", "MobileCore.IsSoftwareEnablingOrDisablingDeviceAllowed");
            }

            return networkIsActive;
        }

        public void SoftwareEnableOrDisableDevice(Guid deviceId, Boolean deviceShouldBeEnabled)
        {
            try
            {
                sdkAndDeviceCore.SoftwareEnableOrDisableDevice(deviceId, deviceShouldBeEnabled);
            }
            catch (Exception ex)
            {
                logger.Log(TraceLevel.Error, ex);
            }
        }

        /// <summary>
        /// Takes the selected device's COM port and switch type from a snapshot, stops the whole
        /// core, then asks the device core to switch. The finally block restarts the core only for
        /// Error and ErrorWithRestart, so after any other result the core stays stopped here. With
        /// no device, the early return skips both the stop and the restart.
        /// </summary>
        public L2ImsiSwitchResult SwitchImsi(ImsiType imsiType)
        {
            Boolean restartalvoZoCore = false;

            try
            {
                // Block: Check current device info

                Boolean deviceExists;
                CoreDevice device;

                lock (informationLock)
                {
                    deviceExists = sdkAndDeviceCore.DeviceExists;
                    device = sdkAndDeviceCore.SelectedDevice;
                }

                if (!deviceExists)
                {
                    logger.Log(TraceLevel.Warning, "MobileCore.SwitchImsi: there is no selected device");

                    return L2ImsiSwitchResult.ErrorUnknown;
                }

                String comPort = device.ComPort;
                ImsiSwitchType mobileSwitchType = device.ImsiSwitch;

                // Block: Do the switching

                StopMobileCore();

                L2ImsiSwitchResult result = sdkAndDeviceCore.SwitchImsi(imsiType, comPort, mobileSwitchType);

                switch (result)
                {
                    case L2ImsiSwitchResult.Error:
                    case L2ImsiSwitchResult.ErrorWithRestart:
                        {
                            restartalvoZoCore = true;
                        }
                        break;
                }

                return result;
            }
            catch (Exception ex)
            {
                logger.Log(TraceLevel.Error, ex);

                return L2ImsiSwitchResult.ErrorUnknown;
            }
            finally
            {
                if (restartalvoZoCore)
                {
                    StartalvoZoCore();
                }
            }
        }

        public void SetEnableOnStartOption(Guid deviceId, Boolean deviceShouldBeEnabledAfterStart)
        {
            try
            {
                sdkAndDeviceCore.SetShouldBeEnabledAfterStartOption(deviceId, deviceShouldBeEnabledAfterStart);
            }
            catch (Exception ex)
            {
                logger.Log(TraceLevel.Error, ex);
            }
        }

        public void SetDisableOnExitOption(Guid deviceId, Boolean deviceShouldBeDisabledBeforeExit)
        {
            try
            {
                sdkAndDeviceCore.SetShouldBeDisabledBeforeExitOption(deviceId, deviceShouldBeDisabledBeforeExit);
            }
            catch (Exception ex)
            {
                logger.Log(TraceLevel.Error, ex);
            }
        }

        #region Connection

        /// <summary>
        /// Read from the saved profile on every access, so a change to the setting applies from the
        /// next connect failure on.
        /// </summary>
        private Boolean UseSpecialConnectErrorHandling
        {
            get
            {
                return MisaliaSettings.Profile.ConnectionData.UseSpecialConnectErrorHandling;
            }
        }

        /// <summary>
        /// Connects on a thread pool thread.
        /// </summary>
        public void Connect()
        {
            // Returns at once while the work runs on a thread-pool thread, so failures reach
            // callers only through AbcErrorOnConnect, the reporting notifier and ReadEventData.
            ThreadPool.QueueUserWorkItem(delegate { ConnectInThreadPool(); });
        }

        /// <summary>
        /// connectLocker runs overlapping requests one at a time. An exception anywhere in the
        /// attempt is turned into a generic connect failure with an empty description.
        /// </summary>
        private void ConnectInThreadPool()
        {
            try
            {
                lock (connectLocker)
                {
                    CheckAndConnect();
                }
            }
            catch (Exception ex)
            {
                OnConnectingFailed(String.Empty);

                logger.Log(TraceLevel.Error, ex);
            }
        }

        /// <summary>
        /// This method calls Connect with a copy of the current ConnectionProfile, if there is a device.
        /// </summary>
        private void CheckAndConnect()
        {
            Boolean deviceExists;

            lock (informationLock)
            {
                deviceExists = sdkAndDeviceCore.DeviceExists;
            }

            // With no selected device only AbcErrorOnConnect is raised. No exception is queued and
            // no connecting-failed report is sent, unlike the path through OnConnectingFailed.
            if (deviceExists != true)
            {
                logger.Log(TraceLevel.Error, "CheckAndConnect(): exit => mobileDevice = null");

                AsyncInvokeAbcErrorOnConnect();

                return;
            }

            logger.Log(TraceLevel.Info, "CheckAndConnect()");

            // The copy is taken when connecting starts, so later assignments to the properties of
            // ProfilesData.Current do not change the preference handed to the SDK.
            ConnectionPreference profileToBeConnected = CopyCurrentProfile();

            Connect(profileToBeConnected);
        }

        /// <summary>
        /// Returns a snapshot copy of the current <see cref="ConnectionPreference"/>.
        /// </summary>
        /// <returns> The copied <see cref="ConnectionPreference"/> of the profile used by MobileCore.</returns>
        private ConnectionPreference CopyCurrentProfile()
        {
            // Copies the profile field by field. The address and DNS settings are copied only when
            // neither manual IPv6 DNS nor a manual IPv6 address is switched on; otherwise they
            // keep the defaults of a new ConnectionPreference. Example: UseManualDNSv6 set to true
            // leaves IpAddress, PrimaryDNS, SecondaryDNS, UseManualDNS and UseManualIpAddress
            // uncopied.
            ConnectionPreference newProfile = new ConnectionPreference();

            ConnectionPreference current = ProfilesData.Current;

            newProfile.Account = current.Account;
            newProfile.ApnName = current.ApnName;
            newProfile.AutoConnectToVPN = current.AutoConnectToVPN;
            newProfile.ConnectionBehaviour = current.ConnectionBehaviour;
            newProfile.HomeOpId = current.HomeOpId;
            newProfile.InteractivePass = current.InteractivePass;
            newProfile.InteractiveUser = current.InteractiveUser;
            newProfile.Name = current.Name;
            newProfile.Pass = current.Pass;
            newProfile.RememberPassword = current.RememberPassword;
            newProfile.RequestAuthentDetails = current.RequestAuthentDetails;
            newProfile.Security = current.Security;
            newProfile.SortOrder = current.SortOrder;
            newProfile.UseAuthentication = current.UseAuthentication;
            newProfile.User = current.User;
            newProfile.UseWebSession = current.UseWebSession;

            newProfile.UseManualWINS = current.UseManualWINS;
            newProfile.PrimaryWINS = current.PrimaryWINS;
            newProfile.SecondaryWINS = current.SecondaryWINS;

            if ((current.UseManualDNSv6 != true) && (current.UseManualIpv6Address != true))
            {
                newProfile.IpAddress = current.IpAddress;
                newProfile.PrimaryDNS = current.PrimaryDNS;
                newProfile.SecondaryDNS = current.SecondaryDNS;
                newProfile.UseManualDNS = current.UseManualDNS;
                newProfile.UseManualIpAddress = current.UseManualIpAddress;
            }

            return newProfile;
        }

        /// <summary>
        /// Returns the SDK request id on success, Int64.MaxValue when the SDK refuses the call, and
        /// 0 after an exception, which is also reported through OnConnectingFailed. The connecting
        /// phase is recorded only after the SDK has accepted the request. CheckAndConnect does not
        /// use the returned value.
        /// </summary>
        private Int64 Connect(ConnectionPreference connectionProfile)
        {
            logger.Log(TraceLevel.Info, "MobileCore.Connect(): {0}", connectionProfile);

            try
            {
                Int64 requestId;

                Boolean result = mobileDeviceAccess.Connect(connectionProfile, out requestId);
                if (!result)
                {
                    logger.Log(TraceLevel.Warning, "Connect(): error => SDK call was not success");

                    return Int64.MaxValue;
                }

                TriggerConnecting();

                logger.Log(TraceLevel.Info, "Connect(): success => requestId={0}", requestId.ToString());

                return requestId;
            }
            catch (Exception ex)
            {
                logger.Log(TraceLevel.Error, ex);

                OnConnectingFailed(String.Empty);

                return 0;
            }
        }

        /// <summary>
        /// Keeps the reason bits and sets the phase to Connecting; the mask drops the phase bits
        /// left over from the previous phase.
        /// </summary>
        private void TriggerConnecting()
        {
            try
            {
                disconnectReason &= AndMaskForReason;
                disconnectReason |= L0DisconnectReason.Connecting;
            }
            catch (Exception ex)
            {
                logger.Log(TraceLevel.Error, ex);
            }
        }

        /// <summary>
        /// Also attached to the SDK's ConnectingFailed event. When special handling is configured,
        /// only the customization layer is notified. Otherwise an exact, case-sensitive match of
        /// "ApnInvalid" picks the APN message, and any other text, including the empty one passed
        /// by local failures, picks the generic one. Either way AbcErrorOnConnect is then raised
        /// and a report is sent.
        /// </summary>
        private void OnConnectingFailed(String errorDescription)
        {
            logger.Log(TraceLevel.Verbose, "OnConnectingFailed()");

            try
            {
                String failureReason = String.Empty;

                // Special handling

                if (UseSpecialConnectErrorHandling)
                {
                    Publisher.NotifyCustomizationAboutSpecialErrorHandling();

                    return;
                }

                // Normal handling

                if (errorDescription == "ApnInvalid")
                {
                    AddEventException(MessageID.TSCM_GW_MSG_CONN_ERROR_ON_CONNECT);

                    failureReason = "APNInvalid Error on Connect";
                }
                else
                {
                    AddEventException(MessageID.TMM_ERROR_ON_CONNECT);

                    failureReason = "Error on Connect";
                }

                logger.Log(TraceLevel.Verbose, failureReason);

                AsyncInvokeAbcErrorOnConnect();

                AsyncInvokeConnectingFailed(errorDescription);
            }
            catch (Exception ex)
            {
                logger.Log(TraceLevel.Error, ex);
            }
        }

        private void AsyncInvokeAbcErrorOnConnect()
        {
            delegateHandler.AsyncInvoke(AbcErrorOnConnect);
        }

        /// <summary>
        /// The network details are copied under informationLock before the report is queued, so the
        /// thread-pool work does not read the network sub-core.
        /// </summary>
        private void AsyncInvokeConnectingFailed(String errorDescription)
        {
            const L0DisconnectReason reason = L0DisconnectReason.Connecting | L0DisconnectReason.ConnectFailed;

            ConnectionType type;
            Boolean roaming;
            Int32 carrierId;
            String lac;
            String cellId;

            lock (informationLock)
            {
                type = networkAndConnectionCore.NetworkRadioAccessTechnology;
                roaming = networkAndConnectionCore.NetworkRoaming;
                carrierId = networkAndConnectionCore.NetworkCarrierId;
                lac = networkAndConnectionCore.NetworkLac;
                cellId = networkAndConnectionCore.NetworkCellId;
            }

            ConnectingFailedInfo info = new ConnectingFailedInfo(reason, errorDescription, type, roaming, carrierId, lac, cellId);

            ThreadPool.QueueUserWorkItem(delegate { ReportingNotifier.NotifyReportingAboutConnectingFailed(info); });
        }

        /// <summary>
        /// Sets the phase to Connected while keeping the reason bits, then notifies reporting
        /// through SyncInvokeConnectionEstablished. The Wcm printout is logged afterwards, so a
        /// notification that throws skips it.
        /// </summary>
        internal void OnConnectionEstablished(ConnectionEstablishedInfo info)
        {
            try
            {
                disconnectReason &= AndMaskForReason;

                disconnectReason |= L0DisconnectReason.Connected;

                SyncInvokeConnectionEstablished(info);

                Galrotro.Base.Win32.Wcm wcm = new Galrotro.Base.Win32.Wcm();

                logger.Log(TraceLevel.Info, "WCM Data{0}{1}", Environment.NewLine, wcm.Print());
            }
            catch (Exception ex)
            {
                logger.Log(TraceLevel.Error, ex);
            }
        }

        private void SyncInvokeConnectionEstablished(ConnectionEstablishedInfo info)
        {
            ReportingNotifier.NotifyReportingAboutConnected(info);
        }

        #endregion

        /// <summary>
        /// The parameter hides the disconnectReason field. It is the caller's reason, captured by
        /// the queued delegate and later merged into the field by TriggerDisconnecting.
        /// </summary>
        public void Disconnect(L0DisconnectReason disconnectReason)
        {
            ThreadPool.QueueUserWorkItem(delegate { DisconnectInThreadPool(disconnectReason); });
        }

        /// <summary>
        /// Exceptions, including the invalid-state exception thrown when no connection is up, are
        /// logged, reported as a failed disconnect and queued for ReadEventData. If reporting them
        /// fails too, that failure is only logged.
        /// </summary>
        private void DisconnectInThreadPool(L0DisconnectReason disconnectReason)
        {
            try
            {
                Boolean deviceExists;

                lock (informationLock)
                {
                    deviceExists = sdkAndDeviceCore.DeviceExists;
                }

                Disconnect(disconnectReason, deviceExists);
            }
            catch (Exception ex)
            {
                logger.Log(TraceLevel.Error, ex);

                try
                {
                    AsyncInvokeConnectionBreakingFailed();

                    lock (eventDataExceptions)
                    {
                        eventDataExceptions.Add(ex);
                    }
                }
                catch (Exception)
                {
                    logger.Log(TraceLevel.Error, ex);
                }
            }
        }

        /// <summary>
        /// With no device nothing is reported at all. Otherwise disconnecting is reported before
        /// the SDK is asked, so the report goes out even when Disconnect() then throws.
        /// </summary>
        private void Disconnect(L0DisconnectReason reason, Boolean mobileDeviceExists)
        {
            if (mobileDeviceExists != true)
            {
                logger.Log(TraceLevel.Error, "Disconnect => mobileDevice = null");

                return;
            }

            TriggerDisconnecting(reason);

            logger.Log(TraceLevel.Info, "Disconnect => call");

            requestIdDisconnect = Disconnect();
        }

        /// <summary>
        /// Keeps the phase bits, clears the reason bits and ORs in the caller's reason, including
        /// any phase bits that reason itself carries. The combined value is reported together with
        /// the current tick count.
        /// </summary>
        private void TriggerDisconnecting(L0DisconnectReason reason)
        {
            disconnectReason &= AndMaskForPhase;

            disconnectReason |= reason;

            Int64 tick = TickProvider.GetTickCount();

            ReportingNotifier.NotifyReportingAboutDisconnecting(tick, disconnectReason);
        }

        /// <summary>
        /// Refuses any state other than Connected by throwing QUALALIAInvalidStateException with
        /// the state mapped through ConnectionStateToState. Otherwise it returns the SDK request
        /// id, or Int64.MaxValue when the SDK refuses the call.
        /// </summary>
        private Int64 Disconnect()
        {
            logger.Log(TraceLevel.Info, "MobileCore.Disconnect()");

            L1ConnectionState state;

            lock (informationLock)
            {
                state = networkAndConnectionCore.ConnectionState;
            }

            if (state != L1ConnectionState.Connected)
            {
                logger.Log(TraceLevel.Warning, "Disconnect(): error => no connection or not connected");

                State tmp = mobileCoreOnJalnetia.ConnectionStateToState(state);

                throw new QUALALIAInvalidStateException("ConnectionInfo", null, "MobileCore.Disconnect", tmp, "Connected");
            }

            Int64 requestId;

            Boolean result = mobileDeviceAccess.Disconnect(out requestId);
            if (!result)
            {
                logger.Log(TraceLevel.Warning, "Disconnect(): error => SDK call was not success");

                return Int64.MaxValue;
            }

            logger.Log(TraceLevel.Info, "Disconnect(): success => requestId={0}", requestId.ToString());

            return requestId;
        }

        private void AsyncInvokeConnectionBreakingFailed()
        {
            ThreadPool.QueueUserWorkItem(delegate { ReportingNotifier.NotifyReportingAboutDisconnectingFailed(); });
        }

        /// <summary>
        /// An explicit reason is reported unchanged. With None the stored disconnectReason is used,
        /// and when the id matches the last disconnect request and the stored value has no opcode
        /// bits, its reason bits are replaced by AbnormalEnd. Example: a stored 0x0210 (phase
        /// 0x0200, reason bit 0x10, outside OpcodeReason) with a matching id is reported as 0x0200
        /// plus AbnormalEnd.
        /// </summary>
        private void TriggerDisconnected(Int64 requestId, L0DisconnectReason reason)
        {
            Int64 tick = TickProvider.GetTickCount();

            try
            {
                Boolean isRequested = (requestId == requestIdDisconnect);

                if (reason == L0DisconnectReason.None)
                {
                    if (isRequested && !IsOpcodeReason(disconnectReason))
                    {
                        reason = disconnectReason;

                        // force abnormal end reason
                        reason &= AndMaskForPhase;
                        reason |= L0DisconnectReason.AbnormalEnd;

                        logger.Log(TraceLevel.Verbose, "OnConnectionBroken reason {0} -> {1}", disconnectReason, reason);
                    }
                    else
                    {
                        reason = disconnectReason;
                    }
                }

                ReportingNotifier.NotifyReportingAboutDisconnected(tick, reason);
            }
            catch (Exception ex)
            {
                logger.Log(TraceLevel.Error, ex);
            }
        }

        private Boolean IsOpcodeReason(L0DisconnectReason reason)
        {
            Boolean isOpcodeReason = ((reason & OpcodeReason) != 0);

            return isOpcodeReason;
        }

        #region SIM and PIN handling

        /// <summary>
        /// This event is raised whenever an execution of ChangePin has completed.
        /// </summary>
        public event Action<Boolean> ChangingPinFinished
        {
            add
            {
                simCore.ChangingPinFinished += value;
            }
            remove
            {
                simCore.ChangingPinFinished -= value;
            }
        }

        /// <summary>
        /// This event is raised whenever an execution of TogglePinRequest has completed.
        /// </summary>
        public event Action<Boolean> TogglingPinRequestFinished
        {
            add
            {
                simCore.TogglingPinRequestFinished += value;
            }
            remove
            {
                simCore.TogglingPinRequestFinished -= value;
            }
        }

        /// <summary>
        /// This event is raised whenever an execution of EnterPin and EnterPuk has completed.
        /// </summary>
        public event Action EnteringPinOrPukFinished
        {
            add
            {
                simCore.EnteringPinOrPukFinished += value;
            }
            remove
            {
                simCore.EnteringPinOrPukFinished -= value;
            }
        }

        /// <summary>
        /// Returns the SIM information of the current SIM.
        /// </summary>
        public IL2CoreSimInfo CurrentSimInfo
        {
            // Returns null when simCore has no current SIM. The verified flag comes from the saved
            // SIM list and is read under the same lock as the SIM.
            get
            {
                lock (informationLock)
                {
                    SimCard currentSim = simCore.CurrentSim;

                    if (currentSim == null)
                    {
                        return null;
                    }

                    Boolean currentIsVerified = MisaliaSettings.Profile.Sims.CurrentIsVerified;

                    CoreSimInfo simInfo = new CoreSimInfo(currentSim, currentIsVerified);

                    return simInfo;
                }
            }
        }

        /// <summary>
        /// Returns the status of the current SIM.
        /// </summary>
        public L1SimStatus SimStatus
        {
            get
            {
                L1SimStatus simStatus;

                lock (informationLock)
                {
                    simStatus = simCore.SimStatus;
                }

                return simStatus;
            }
        }

        /// <summary>
        /// Returns null when the device core cannot report PIN saving for deviceId or when an
        /// exception occurs. The allowed flags and PinIsEnabled are computed only when
        /// savingIsCurrent is true; otherwise they stay as a new MobileSimPinOptions sets them. The
        /// private checks run while informationLock is already held.
        /// </summary>
        public IL2MobileSimPinOptions GetPinOptions(Guid deviceId)
        {
            const String LoggingPrefixInternal = "MobileCore.GetPinOptions";

            try
            {
                MobileSimPinOptions o = null;

                lock (informationLock)
                {
                    Boolean pinIsSaved;
                    Boolean savingIsCurrent;

                    Boolean success = sdkAndDeviceCore.GetDevicePinIsSavedAndIsCurrent(LoggingPrefixInternal, deviceId, out pinIsSaved, out savingIsCurrent);
                    if (success)
                    {
                        o = new MobileSimPinOptions();

                        o.SavingPinIsAllowed = sdkAndDeviceCore.SavingPinIsAllowed;
                        o.PinIsSaved = pinIsSaved;

                        if (savingIsCurrent)
                        {
                            Int32 unused;
                            Boolean alreadyIsAllowed;
                            Boolean pinIsEnabled;

                            o.ChangingPinIsAllowed = IsChangingPinAllowed(out unused, out alreadyIsAllowed);
                            o.TogglingPinIsAllowed = IsTogglingPinAllowed(out pinIsEnabled, out unused, out alreadyIsAllowed);
                            o.PinIsEnabled = pinIsEnabled;
                        }
                    }
                }

                return o;
            }
            catch (Exception ex)
            {
                logger.Log(TraceLevel.Error, ex);

                return null;
            }
        }

        public void SetSavePinOption(Guid deviceId, Boolean pinShouldBeSaved)
        {
            try
            {
                sdkAndDeviceCore.SetPinShouldBeSavedOption(deviceId, pinShouldBeSaved);
            }
            catch (Exception ex)
            {
                logger.Log(TraceLevel.Error, ex);
            }
        }

        public void SetSavePinOption(Boolean pinShouldBeSaved)
        {
            try
            {
                sdkAndDeviceCore.SetPinShouldBeSavedOption(pinShouldBeSaved);
            }
            catch (Exception ex)
            {
                logger.Log(TraceLevel.Error, ex);
            }
        }

        /// <summary>
        /// Returns true if the operation ChangePin should be allowed,
        /// and also sets the 'remainingPinAttempts' value.
        /// </summary>
        public Boolean IsChangingPinAllowed(Guid deviceId, out Int32 remainingPinAttempts)
        {
            // Drops the in-progress flag. An exception gives false and -1 attempts, the same value
            // the inner checks preset.
            try
            {
                Boolean unused;

                return IsChangingPinAllowed(deviceId, out remainingPinAttempts, out unused);
            }
            catch (Exception ex)
            {
                logger.Log(TraceLevel.Error, ex);

                remainingPinAttempts = -1;

                return false;
            }
        }

        /// <summary>
        /// A device must be selected and must match deviceId; only then does the private check run,
        /// still under informationLock.
        /// </summary>
        internal Boolean IsChangingPinAllowed(Guid deviceId, out Int32 remainingPinAttempts, out Boolean pinIsAlreadyBeingChanged)
        {
            remainingPinAttempts = -1;
            pinIsAlreadyBeingChanged = false;

            lock (informationLock)
            {
                Boolean deviceExists = sdkAndDeviceCore.DeviceExists;
                if (!deviceExists)
                {
                    logger.Log(TraceLevel.Warning, "{0}: There is no selected device.", "MobileCore.IsChangingPinAllowed");

                    return false;
                }

                if (deviceId != sdkAndDeviceCore.SelectedDeviceId)
                {
                    logger.Log(TraceLevel.Warning, "{0}: Device ID ({1}) does not match the selected device.", "MobileCore.IsChangingPinAllowed", deviceId.ToString());

                    return false;
                }

                return IsChangingPinAllowed(out remainingPinAttempts, out pinIsAlreadyBeingChanged);
            }
        }

        /// <summary>
        /// Refuses first for an inactive device, then on simCore's own check, which fills the
        /// attempts and in-progress outs, then for an active connection. When only the connection
        /// blocks the change, remainingPinAttempts still holds simCore's value even though the
        /// result is false.
        /// </summary>
        private Boolean IsChangingPinAllowed(out Int32 remainingPinAttempts, out Boolean pinIsAlreadyBeingChanged)
        {
            remainingPinAttempts = -1;
            pinIsAlreadyBeingChanged = false;

            Boolean deviceIsActive = sdkAndDeviceCore.DeviceIsActive;
            if (!deviceIsActive)
            {
                logger.Log(TraceLevel.Warning, "{0}: not allowed, because device is not active", "MobileCore.IsChangingPinAllowed");

                return false;
            }

            {
                Boolean simIsAccessible = simCore.IsChangingPinAllowed(out remainingPinAttempts, out pinIsAlreadyBeingChanged);
                if (!simIsAccessible)
                {
                    return false;
                }

                Boolean networkIsActive = !networkAndConnectionCore.ConnectionIsActive;
                if (!networkIsActive)
                {
                    logger.Log(TraceLevel.Warning, "{0}: not allowed, because connection is active", "MobileCore.IsChangingPinAllowed");
                }

                return networkIsActive;
            }
        }

        public Boolean IsTogglingPinAllowed(Guid deviceId, out Boolean pinIsEnabled, out Int32 remainingPinAttempts, out Boolean savingPinIsAllowed, out Boolean pinIsSaved)
        {
            try
            {
                Boolean unused;

                return IsTogglingPinAllowed(deviceId, out pinIsEnabled, out remainingPinAttempts, out unused, out savingPinIsAllowed, out pinIsSaved);
            }
            catch (Exception ex)
            {
                logger.Log(TraceLevel.Error, ex);

                pinIsEnabled = false;
                remainingPinAttempts = -1;
                savingPinIsAllowed = false;
                pinIsSaved = false;

                return false;
            }
        }

        /// <summary>
        /// pinIsSaved is set by the device core even when that call fails. savingPinIsAllowed is
        /// filled only when every check passes.
        /// </summary>
        internal Boolean IsTogglingPinAllowed(Guid deviceId, out Boolean pinIsEnabled, out Int32 remainingPinAttempts, out Boolean pinIsAlreadyBeingToggled, out Boolean savingPinIsAllowed, out Boolean pinIsSaved)
        {
            pinIsEnabled = false;
            remainingPinAttempts = -1;
            pinIsAlreadyBeingToggled = false;
            savingPinIsAllowed = false;

            lock (informationLock)
            {
                Boolean success = sdkAndDeviceCore.GetCurrentDevicePinIsSaved("MobileCore.IsTogglingPinAllowed", deviceId, out pinIsSaved);
                if (!success)
                {
                    return false;
                }

                success = IsTogglingPinAllowed(out pinIsEnabled, out remainingPinAttempts, out pinIsAlreadyBeingToggled);
                if (!success)
                {
                    return false;
                }

                savingPinIsAllowed = sdkAndDeviceCore.SavingPinIsAllowed;

                return true;
            }
        }

        /// <summary>
        /// Same order of refusal as the PIN change check: device activity, then simCore, then an
        /// active connection.
        /// </summary>
        private Boolean IsTogglingPinAllowed(out Boolean pinIsEnabled, out Int32 remainingPinAttempts, out Boolean pinIsAlreadyBeingToggled)
        {
            pinIsEnabled = false;
            remainingPinAttempts = -1;
            pinIsAlreadyBeingToggled = false;

            Boolean deviceIsActive = sdkAndDeviceCore.DeviceIsActive;
            if (!deviceIsActive)
            {
                logger.Log(TraceLevel.Warning, "{0}: not allowed, because device is not active", "MobileCore.IsTogglingPinAllowed");

                return false;
            }

            {
                Boolean simIsAccessible = simCore.IsTogglingPinAllowed(out pinIsEnabled, out remainingPinAttempts, out pinIsAlreadyBeingToggled);
                if (!simIsAccessible)
                {
                    return false;
                }

                Boolean networkIsActive = !networkAndConnectionCore.ConnectionIsActive;
                if (!networkIsActive)
                {
                    logger.Log(TraceLevel.Warning, "{0}: not allowed, because connection is active", "MobileCore.IsTogglingPinAllowed");
                }

                return networkIsActive;
            }
        }

        public Boolean IsEnteringPinAllowed(out Int32 remainingPinAttempts, out Boolean enteringSavedPinIsAllowed, out Boolean savingPinIsAllowed, out Boolean pinIsSaved)
        {
            try
            {
                Boolean unused;

                return IsEnteringPinAllowed(out remainingPinAttempts, out unused, out enteringSavedPinIsAllowed, out savingPinIsAllowed, out pinIsSaved);
            }
            catch (Exception ex)
            {
                logger.Log(TraceLevel.Error, ex);

                remainingPinAttempts = -1;
                enteringSavedPinIsAllowed = false;
                savingPinIsAllowed = false;
                pinIsSaved = false;

                return false;
            }
        }

        /// <summary>
        /// Returns true if entering the PIN should be allowed, and also sets the remaining PIN attempts.
        /// Entering the saved PIN is only allowed if saving is allowed and there is a saved PIN code.
        /// </summary>
        internal Boolean IsEnteringPinAllowed(out Int32 remainingPinAttempts, out Boolean pinIsAlreadyBeingEntered, out Boolean enteringSavedPinIsAllowed, out Boolean savingPinIsAllowed, out Boolean pinIsSaved)
        {
            // Unlike the change and toggle checks, this one takes no device id and ignores the
            // connection state; the current device comes from the device core.
            remainingPinAttempts = -1;
            pinIsAlreadyBeingEntered = false;
            enteringSavedPinIsAllowed = false;
            savingPinIsAllowed = false;

            lock (informationLock)
            {
                String internalPinCode;

                Boolean success = sdkAndDeviceCore.GetCurrentDevicePinIsSavedAndInternalPinCode(out pinIsSaved, out internalPinCode);
                if (!success)
                {
                    logger.Log(TraceLevel.Warning, "{0}: There is no current device.", "MobileCore.IsEnteringPinAllowed");

                    return false;
                }

                Boolean deviceIsActive = sdkAndDeviceCore.DeviceIsActive;
                if (!deviceIsActive)
                {
                    logger.Log(TraceLevel.Warning, "{0}: not allowed, because device is not active", "MobileCore.IsEnteringPinAllowed");

                    return false;
                }

                success = simCore.IsEnteringPinAllowed(out remainingPinAttempts, out pinIsAlreadyBeingEntered, out enteringSavedPinIsAllowed);
                if (!success)
                {
                    return false;
                }

                savingPinIsAllowed = sdkAndDeviceCore.SavingPinIsAllowed;

                // simCore's permission to enter a saved PIN is narrowed to cases where saving is
                // allowed, a PIN is marked saved and an internal PIN code exists. Example: simCore
                // allows it and saving is allowed, but the code is empty, so this becomes false
                // while the method still returns true for entering a typed PIN.
                if (enteringSavedPinIsAllowed)
                {
                    enteringSavedPinIsAllowed = ((savingPinIsAllowed) && (pinIsSaved) && (!String.IsNullOrEmpty(internalPinCode)));
                }

                return true;
            }
        }

        public Boolean IsEnteringPukAllowed(out Int32 remainingPukAttempts)
        {
            try
            {
                Boolean unused;

                return IsEnteringPukAllowed(out remainingPukAttempts, out unused);
            }
            catch (Exception ex)
            {
                logger.Log(TraceLevel.Error, ex);

                remainingPukAttempts = -1;

                return false;
            }
        }

        /// <summary>
        /// Only device activity and simCore's check apply here; an active connection does not block
        /// entering the PUK.
        /// </summary>
        internal Boolean IsEnteringPukAllowed(out Int32 remainingPukAttempts, out Boolean pukIsAlreadyBeingEntered)
        {
            remainingPukAttempts = -1;
            pukIsAlreadyBeingEntered = false;

            lock (informationLock)
            {
                Boolean deviceIsActive = sdkAndDeviceCore.DeviceIsActive;
                if (!deviceIsActive)
                {
                    logger.Log(TraceLevel.Warning, "{0}: not allowed, because device is not active", "MobileCore.IsEnteringPukAllowed");

                    return false;
                }

                Boolean simIsAccessible = simCore.IsEnteringPukAllowed(out remainingPukAttempts, out pukIsAlreadyBeingEntered);

                return simIsAccessible;
            }
        }

        /// <summary>
        /// Changes the PIN of the SIM in the given device.
        /// </summary>
        public void ChangePin(Guid deviceId, String oldPin, String newPin)
        {
            try
            {
                simCore.ChangePin(deviceId, oldPin, newPin);
            }
            catch (Exception ex)
            {
                logger.Log(TraceLevel.Error, ex);
            }
        }

        /// <summary>
        /// Changes the PIN of the SIM in the selected device.
        /// </summary>
        public void ChangePin(String oldPin, String newPin)
        {
            try
            {
                Boolean deviceExists;
                Guid deviceId;

                // The selected id is read and the SIM core called within one hold of the lock, so
                // the selection cannot change between the lookup and the call.
                lock (informationLock)
                {
                    deviceExists = sdkAndDeviceCore.DeviceExists;
                    if (!deviceExists)
                    {
                        logger.Log(TraceLevel.Warning, "{0}: There is no selected device.", "MobileCore.ChangePin");

                        return;
                    }

                    deviceId = sdkAndDeviceCore.SelectedDeviceId;

                    simCore.ChangePin(deviceId, oldPin, newPin);
                }
            }
            catch (Exception ex)
            {
                logger.Log(TraceLevel.Error, ex);
            }
        }

        /// <summary>
        /// Enables or disables the PIN request of the SIM in the given device.
        /// </summary>
        /// <param name="pinShouldBeEnabled"> false==disable </param>
        public void TogglePinRequest(Guid deviceId, String pin, Boolean pinShouldBeEnabled)
        {
            try
            {
                simCore.TogglePinRequest(deviceId, pin, pinShouldBeEnabled);
            }
            catch (Exception ex)
            {
                logger.Log(TraceLevel.Error, ex);
            }
        }

        /// <summary>
        /// Enables or disables the PIN request of the SIM in the selected device.
        /// </summary>
        /// <param name="pinShouldBeEnabled"> false==disable </param>
        public void TogglePinRequest(String pin, Boolean pinShouldBeEnabled)
        {
            try
            {
                Boolean deviceExists;
                Guid deviceId;

                lock (informationLock)
                {
                    deviceExists = sdkAndDeviceCore.DeviceExists;
                    if (!deviceExists)
                    {
                        logger.Log(TraceLevel.Warning, "{0}: There is no selected device.", "MobileCore.TogglePinRequest");

                        return;
                    }

                    deviceId = sdkAndDeviceCore.SelectedDeviceId;

                    simCore.TogglePinRequest(deviceId, pin, pinShouldBeEnabled);
                }
            }
            catch (Exception ex)
            {
                logger.Log(TraceLevel.Error, ex);
            }
        }

        /// <summary>
        /// Enters the saved PIN of the current device.
        /// </summary>
        public void EnterPin()
        {
            try
            {
                Boolean success;
                String internalPinCode;

                lock (informationLock)
                {
                    success = sdkAndDeviceCore.GetCurrentDeviceInternalPinCode(out internalPinCode);
                    if (!success)
                    {
                        logger.Log(TraceLevel.Warning, "{0}: There is no current device.", "MobileCore.EnterPin");

                        return;
                    }

                    // Passes the stored internal PIN code with both flags true. EnterPin(pin,
                    // pinShouldBeSaved) passes true and the caller's choice, and EnterPin(pin)
                    // passes false for both.
                    simCore.EnterPin(internalPinCode, true, true);
                }
            }
            catch (Exception ex)
            {
                logger.Log(TraceLevel.Error, ex);
            }
        }

        public void EnterPin(String pin, Boolean pinShouldBeSaved)
        {
            try
            {
                simCore.EnterPin(pin, true, pinShouldBeSaved);
            }
            catch (Exception ex)
            {
                logger.Log(TraceLevel.Error, ex);
            }
        }

        public void EnterPin(String pin)
        {
            try
            {
                simCore.EnterPin(pin, false, false);
            }
            catch (Exception ex)
            {
                logger.Log(TraceLevel.Error, ex);
            }
        }

        public void EnterPuk(String puk, String newPin)
        {
            try
            {
                simCore.EnterPuk(puk, newPin);
            }
            catch (Exception ex)
            {
                logger.Log(TraceLevel.Error, ex);
            }
        }

        #endregion SIM and PIN

        #region Network

        /// <summary>
        /// This event is raised whenever QueryAvailableNetworks has completed successfully.
        /// </summary>
        public event Action<IEnumerable<Network>> QueryingAvailableNetworksFinished
        {
            add
            {
                networkAndConnectionCore.QueryingAvailableNetworksFinished += value;
            }
            remove
            {
                networkAndConnectionCore.QueryingAvailableNetworksFinished -= value;
            }
        }

        /// <summary>
        /// Returns true if setting the current RAT preference should be allowed.
        /// </summary>
        public Boolean IsSettingCurrentRatPreferenceAllowed(Guid deviceId)
        {
            // Setting the preference is allowed without the SDK when the selected device matches
            // and the SIM is not accessible; otherwise the SDK-side check decides. Both paths
            // repeat the selection checks, so a mismatched id is refused by both and logged twice.
            try
            {
                lock (informationLock)
                {
                    Boolean allowedWithoutSdk = IsSettingCurrentRatPreferenceAllowedWithoutSdk(deviceId);
                    if (allowedWithoutSdk)
                    {
                        return true;
                    }

                    return IsSettingCurrentRatPreferenceAllowedWithSdk(deviceId);
                }
            }
            catch (Exception ex)
            {
                logger.Log(TraceLevel.Error, ex);

                return false;
            }
        }

        internal Boolean IsSettingCurrentRatPreferenceAllowedWithoutSdk(Guid deviceId)
        {
            Boolean deviceExists = sdkAndDeviceCore.DeviceExists;
            if (!deviceExists)
            {
                logger.Log(TraceLevel.Warning, "{0}: There is no selected device.", "MobileCore.IsSettingCurrentRatPreferenceAllowedWithoutSdk");

                return false;
            }

            if (deviceId != sdkAndDeviceCore.SelectedDeviceId)
            {
                logger.Log(TraceLevel.Warning, "{0}: Device ID ({1}) does not match the selected device.", "MobileCore.IsSettingCurrentRatPreferenceAllowedWithoutSdk", deviceId.ToString());

                return false;
            }

            // True when the SIM is not accessible, which makes the caller skip the SDK-side check.
            return (!simCore.SimIsAccessible);
        }

        internal Boolean IsSettingCurrentRatPreferenceAllowedWithSdk(Guid deviceId)
        {
            Boolean deviceExists = sdkAndDeviceCore.DeviceExists;
            if (!deviceExists)
            {
                logger.Log(TraceLevel.Warning, "{0}: There is no selected device.", "MobileCore.IsSettingCurrentRatPreferenceAllowedWithSdk");

                return false;
            }

            if (deviceId != sdkAndDeviceCore.SelectedDeviceId)
            {
                logger.Log(TraceLevel.Warning, "{0}: Device ID ({1}) does not match the selected device.", "MobileCore.IsSettingCurrentRatPreferenceAllowedWithSdk", deviceId.ToString());

                return false;
            }

            Boolean deviceIsActive = sdkAndDeviceCore.DeviceIsActive;
            if (!deviceIsActive)
            {
                logger.Log(TraceLevel.Warning, "{0}: not allowed, because device is not active", "MobileCore.IsSettingCurrentRatPreferenceAllowedWithSdk");

                return false;
            }

            {
                Boolean simIsAccessible = simCore.SimIsAccessible;
                if (!simIsAccessible)
                {
                    logger.Log(TraceLevel.Warning, "{0}: not allowed, because SIM is not accessible", "MobileCore.IsSettingCurrentRatPreferenceAllowedWithSdk");

                    return false;
                }

                // Once device and SIM are ready, the network core has the final say.
                Boolean qanIsStarted = networkAndConnectionCore.IsSettingCurrentRatPreferenceAllowed();

                return qanIsStarted;
            }
        }

        /// <summary>
        /// Returns true if QueryAvailableNetworks() is allowed.
        /// </summary>
        /// <returns> <c>true</c> if <see cref="QueryAvailableNetworks()">IL2MobileCore.QueryAvailableNetworks()</see> is allowed.</returns>
        public Boolean IsStartingQanAllowed()
        {
            try
            {
                Boolean unused;

                return IsStartingQanAllowed(out unused);
            }
            catch (Exception ex)
            {
                logger.Log(TraceLevel.Error, ex);

                return false;
            }
        }

        /// <summary>
        /// Checks in order that the device is active, that the SIM is accessible, and then what the
        /// network core says, which also reports whether a query is already running.
        /// </summary>
        internal Boolean IsStartingQanAllowed(out Boolean availableNetworksAreAlreadyBeingQueried)
        {
            availableNetworksAreAlreadyBeingQueried = false;

            lock (informationLock)
            {
                Boolean deviceIsActive = sdkAndDeviceCore.DeviceIsActive;
                if (!deviceIsActive)
                {
                    logger.Log(TraceLevel.Warning, "{0}: not allowed, because device is not active", "MobileCore.IsStartingQanAllowed");

                    return false;
                }

                Boolean simIsAccessible = simCore.SimIsAccessible;
                if (!simIsAccessible)
                {
                    logger.Log(TraceLevel.Warning, "{0}: not allowed, because SIM is not accessible", "MobileCore.IsStartingQanAllowed");

                    return false;
                }

                Boolean qanIsStarted = networkAndConnectionCore.IsStartingQanAllowed(out availableNetworksAreAlreadyBeingQueried);

                return qanIsStarted;
            }
        }

        /// <param name="operatorIsAlreadyBeingSelectedManually"> Prevent the user from executing the selection twice.</param>
        /// <returns> True if <see cref="SelectOperatorManually(Int32, PreferredWanConnection)">IL2MobileCore.SelectOperatorManually(..)</see> is allowed.</returns>
        internal Boolean IsSelectingOperatorManuallyAllowed(out Boolean operatorIsAlreadyBeingSelectedManually)
        {
            // Uses the same device and SIM gate as IsStartingQanAllowed before the network core
            // decides. The out flag is reset again in the catch, so it is defined on every exit.
            try
            {
                operatorIsAlreadyBeingSelectedManually = false;

                lock (informationLock)
                {
                    Boolean deviceIsActive = sdkAndDeviceCore.DeviceIsActive;
                    if (!deviceIsActive)
                    {
                        logger.Log(TraceLevel.Warning, "{0}: not allowed, because device is not active", "MobileCore.IsSelectingOperatorManuallyAllowed");

                        return false;
                    }

                    Boolean simIsAccessible = simCore.SimIsAccessible;

                    if (!simIsAccessible)
                    {
                        logger.Log(TraceLevel.Warning, "{0}: not allowed, because SIM is not accessible", "MobileCore.IsSelectingOperatorManuallyAllowed");

                        return false;
                    }

                    Boolean success = networkAndConnectionCore.IsSelectingOperatorManuallyAllowed(out operatorIsAlreadyBeingSelectedManually);

                    return success;
                }
            }
            catch (Exception ex)
            {
                logger.Log(TraceLevel.Error, ex);

                operatorIsAlreadyBeingSelectedManually = false;

                return false;
            }
        }

        /// <returns> True if SelectOperatorAutomatically is allowed.</returns>
        internal Boolean IsSelectingOperatorAutomaticallyAllowed()
        {
            // Same device and SIM gate as the manual selection check, but the network core's
            // answer carries no in-progress flag.
            try
            {
                lock (informationLock)
                {
                    Boolean deviceIsActive = sdkAndDeviceCore.DeviceIsActive;
                    if (!deviceIsActive)
                    {
                        logger.Log(TraceLevel.Warning, "{0}: not allowed, because device is not active", "MobileCore.IsSelectingOperatorAutomaticallyAllowed");

                        return false;
                    }

                    Boolean simIsAccessible = simCore.SimIsAccessible;
                    if (!simIsAccessible)
                    {
                        logger.Log(TraceLevel.Warning, "{0}: not allowed, because SIM is not accessible", "MobileCore.IsSelectingOperatorAutomaticallyAllowed");

                        return false;
                    }

                    Boolean success = networkAndConnectionCore.IsSelectingOperatorAutomaticallyAllowed();

                    return success;
                }
            }
            catch (Exception ex)
            {
                logger.Log(TraceLevel.Error, ex);

                return false;
            }
        }

        public PreferredWanConnection GetSupportedRatPreferences()
        {
            try
            {
                return sdkAndDeviceCore.GetSupportedRatPreferences();
            }
            catch (Exception ex)
            {
                logger.Log(TraceLevel.Error, ex);

                return PreferredWanConnection.None;
            }
        }

        public void SetCurrentRatPreference(Guid deviceId, PreferredWanConnection ratPreference)
        {
            try
            {
                sdkAndDeviceCore.SetSelectedRatPreference(deviceId, ratPreference);
            }
            catch (Exception ex)
            {
                logger.Log(TraceLevel.Error, ex);
            }
        }

        public void SetCurrentRatPreference(PreferredWanConnection ratPreference)
        {
            try
            {
                sdkAndDeviceCore.SetSelectedRatPreference(ratPreference);
            }
            catch (Exception ex)
            {
                logger.Log(TraceLevel.Error, ex);
            }
        }

        /// <summary>
        /// Actually querys operator list from device.
        /// </summary>
        public void QueryAvailableNetworks()
        {
            try
            {
                networkAndConnectionCore.QueryAvailableNetworks();
            }
            catch (Exception ex)
            {
                logger.Log(TraceLevel.Error, ex);
            }
        }

        /// <summary>
        /// Stop MNO searching on device
        /// </summary>
        public void StopQueryingAvailableNetworks()
        {
            try
            {
                networkAndConnectionCore.StopQueryingAvailableNetworks();
            }
            catch (Exception ex)
            {
                logger.Log(TraceLevel.Error, ex);
            }
        }

        /// <param name="plmn"> Network to be selected</param>
        /// <param name="ratPreference">  Preferred network mode from <see cref="PreferredWanConnection">WanNetworkPreference</see>.</param>
        public void SelectOperatorManually(Int32 plmn, PreferredWanConnection ratPreference)
        {
            try
            {
                networkAndConnectionCore.SelectOperatorManually(plmn, ratPreference);
            }
            catch (Exception ex)
            {
                logger.Log(TraceLevel.Error, ex);
            }
        }

        public void SelectOperatorAutomatically()
        {
            try
            {
                networkAndConnectionCore.SelectOperatorAutomatically();
            }
            catch (Exception ex)
            {
                logger.Log(TraceLevel.Error, ex);
            }
        }

        #endregion Networks

        #region Profiles

        /// <summary>
        /// This event is raised whenever the CurrentProfileInDeviceAccess property has changed.
        /// </summary>
        public event Action CurrentProfileChangedInDeviceAccess
        {
            add
            {
                mobileDeviceAccess.CurrentProfileChanged += value;
            }
            remove
            {
                mobileDeviceAccess.CurrentProfileChanged -= value;
            }
        }

        /// <summary>
        /// This event is raised whenever the list of profiles present on the PC has changed.
        /// </summary>
        public event Action AvailableProfilesChangedInDeviceAccess
        {
            add
            {
                mobileDeviceAccess.AvailableProfilesChanged += value;
            }
            remove
            {
                mobileDeviceAccess.AvailableProfilesChanged -= value;
            }
        }

        /// <summary>
        /// Returns the list of <see cref="IL1MobileProfile">IL1MobileProfile</see> instances
        /// of the profiles present on the PC.
        /// </summary>
        public void GetAvailableProfilesInDeviceAccess(IList<IL1MobileProfile> profiles)
        {
            // The list is passed on as given, without the null check or the clearing that
            // GetDevices performs.
            mobileDeviceAccess.GetAvailableProfiles(profiles);
        }

        #endregion

        #region GUI specific implementation

        /// <summary>
        /// Raised once per SIM unlock, when the first real network is found.
        /// </summary>
        public event Action FirstNetworkAvailable;

        /// <summary>
        /// Re-raised from OnSimsPropertyChanged for both SIM change sources, keeping the original
        /// sender and arguments.
        /// </summary>
        public event EventHandler<PropertyChangedEventArgs> UserProfileSimsPropertyChanged;

        public event Action<L1MobileDeviceAccessChange> InfoChangedInDeviceAccess
        {
            add
            {
                mobileDeviceAccess.InfoChanged += value;
            }
            remove
            {
                mobileDeviceAccess.InfoChanged -= value;
            }
        }

        public event Action<MobileConState> OnMobileConStateChange
        {
            add
            {
                mobileCoreOnJalnetia.OnMobileConStateChange += value;
            }
            remove
            {
                mobileCoreOnJalnetia.OnMobileConStateChange -= value;
            }
        }

        /// <summary>
        /// Raised at the same moment as FirstNetworkAvailable and carries the unlock time and both
        /// tick values.
        /// </summary>
        public event Action<NetworkAvailableData> NetworkAvailable;

        /// <summary>
        /// Raised when connecting cannot start or fails, including when no device is selected.
        /// </summary>
        public event Action AbcErrorOnConnect;

        public SimCard CurrentSim
        {
            get
            {
                return simCore.CurrentSim;
            }
        }

        /// <summary>
        /// These read the device-access layer's objects directly, not the sub-cores' snapshots.
        /// </summary>
        public IL1MobileNetworkInfo NetworkInfoInDeviceAccess
        {
            get
            {
                return mobileDeviceAccess.NetworkInfo;
            }
        }

        public IL1MobileConnectionInfo ConnectionInfoInDeviceAccess
        {
            get
            {
                return mobileDeviceAccess.ConnectionInfo;
            }
        }

        public IL1MobileProfile ProfileInfoInDeviceAccess
        {
            get
            {
                return mobileDeviceAccess.ProfileInfo;
            }
        }

        public void GetSims(Boolean cloned, IList<SimCard> sims)
        {
            if (sims == null)
            {
                throw new ArgumentNullException("sims");
            }

            // The list is cleared before the saved list is checked, so when there is no saved list
            // the caller gets an empty list rather than stale entries.
            sims.Clear();

            SimCards simCards = MisaliaSettings.Profile.Sims;
            if (simCards == null)
            {
                return;
            }

            simCards.GetSims(cloned, sims);
        }

        public void ResetMarketSegments()
        {
            MisaliaSettings.Profile.Sims.ResetMarketSegments();
        }

        /// <summary>
        /// Collects the distinct, non-empty home operator ids of the SIMs returned with cloned set
        /// to false, in first-seen order, after clearing the list. Example: SIMs with ids A, empty,
        /// A, B give [A, B].
        /// </summary>
        public void GetHomeOperatorIds(List<String> homeOperatorIds)
        {
            homeOperatorIds.Clear();

            List<SimCard> sims = new List<SimCard>();

            MisaliaSettings.Profile.Sims.GetSims(false, sims);

            foreach (SimCard sim in sims)
            {
                String homeOpId = sim.HomeOpId;

                if (!String.IsNullOrEmpty(homeOpId) && !homeOperatorIds.Contains(homeOpId))
                {
                    homeOperatorIds.Add(homeOpId);
                }
            }
        }

        /// <summary>
        /// Writes and saves only when simCore has a current SIM. SetMarketSegment, by contrast,
        /// writes to the saved list's current SIM and does not save.
        /// </summary>
        public void SaveMarketSegment(String marketSegment)
        {
            SimCard currentSim = simCore.CurrentSim;
            if (currentSim != null)
            {
                currentSim.MarketSegment = marketSegment;

                MisaliaSettings.Save();
            }
        }

        /// <summary>
        /// An own number is returned only for a verified current SIM whose home operator id equals
        /// the configured PLMN and that has a stored number; otherwise the result is empty.
        /// DisplayLocalNumber chooses national or international formatting with the configured
        /// prefixes.
        /// </summary>
        public String GetOwnNumber()
        {
            OpcoEntry opcoEntry = OpcoSettings.Profile.OpcoData;

            String ownNumber = String.Empty;

            SimCard currentSim = simCore.CurrentSim;

            if ((currentSim != null) && (currentSim.HomeOpId == opcoEntry.PLMN) && MisaliaSettings.Profile.Sims.CurrentIsVerified && !String.IsNullOrEmpty(currentSim.OwnNumber))
            {
                ownNumber = opcoEntry.DisplayLocalNumber
                    ? Tools.GetNationalPhoneNumber(currentSim.OwnNumber, opcoEntry.SmscPhonePrefix, opcoEntry.SmscTrunkPrefix)
                    : Tools.GetInternationalPhoneNumber(currentSim.OwnNumber, opcoEntry.SmscPhonePrefix, opcoEntry.SmscTrunkPrefix);
            }

            return ownNumber;
        }

        /// <summary>
        /// With no current SIM the call is logged and ignored. The number is stored exactly as
        /// given, without the international formatting applied to numbers taken from SMS or USSD
        /// replies.
        /// </summary>
        public void SetOwnNumber(String ownNumber)
        {
            SimCard currentSim = simCore.CurrentSim;
            if (currentSim == null)
            {
                logger.Log(TraceLevel.Warning, "Unable to write manual MSISDN: no SIM");

                return;
            }

            SetOwnNumber(currentSim, ownNumber);
        }

        /// <summary>
        /// Returns the saved SIM whose IMSI matches the list's IMSI, or else the last SIM in the
        /// list. Example: for [A, B, C] a match on B gives B, no match gives C, and an empty list
        /// gives null.
        /// </summary>
        public IL2CoreSimInfo GetLastSimInfo()
        {
            SimCard lastSim = null;

            List<SimCard> sims = new List<SimCard>();

            SimCards simCards = MisaliaSettings.Profile.Sims;

            simCards.GetSims(false, sims);

            String imsi = simCards.IMSI;

            foreach (SimCard sim in sims)
            {
                lastSim = sim;

                if (imsi.Equals(sim.IMSI))
                {
                    break;
                }
            }

            if (lastSim == null)
            {
                return null;
            }

            Boolean currentIsVerified = MisaliaSettings.Profile.Sims.CurrentIsVerified;

            CoreSimInfo simInfo = new CoreSimInfo(lastSim, currentIsVerified);

            return simInfo;
        }

        /// <summary>
        /// Without a current SIM, only a single saved SIM whose segment is exactly "?" is changed.
        /// The settings are saved in every case, even when nothing was changed.
        /// </summary>
        public void ChangeMarketSegment(String newMarketSegment)
        {
            SimCard sim = simCore.CurrentSim;
            if (sim != null)
            {
                sim.MarketSegment = newMarketSegment;
            }
            else
            {
                List<SimCard> sims = new List<SimCard>();

                MisaliaSettings.Profile.Sims.GetSims(false, sims);

                if (sims.Count == 1)
                {
                    sim = sims[0];

                    if (sim.MarketSegment == "?")
                    {
                        sim.MarketSegment = newMarketSegment;
                    }
                }
            }

            MisaliaSettings.Save();
        }

        private void OnSimsPropertyChanged(Object sender, PropertyChangedEventArgs args)
        {
            delegateHandler.SyncInvoke(UserProfileSimsPropertyChanged, sender, args);
        }

        /// <summary>
        /// Starts own-number retrieval at most once at a time. It returns when the feature is off,
        /// no channel is current, or an attempt is already Busy. Otherwise Busy and TimeBusy are
        /// set here, before queuing, so a second call in the meantime sees Busy; the busy trace
        /// shows TimeSent, not TimeBusy.
        /// </summary>
        public void SendOwnNumber()
        {
            OwnNumberDef ownNumber = OpcoSettings.Profile.OwnNumber;

            using (Tracer tracer = new Tracer("OwnNumber: Enabled= " + ownNumber.Enabled.ToString() + "ChannelType=" + ownNumber.TypeCurrent + " " + ownNumber.PrintBusy()))
            {
                if (!ownNumber.Enabled)
                {
                    return;
                }

                if (ownNumber.TypeCurrent == ChannelType.None)
                {
                    return;
                }

                if (ownNumber.Busy)
                {
                    tracer.WriteTraceLine("OwnNumber: Busy since " + ownNumber.TimeSent.ToString("dd/MM/yyyy HH:mm:ss.fff"));

                    return;
                }

                ownNumber.Busy = true;
                ownNumber.TimeBusy = DateTime.Now;

                ThreadPool.QueueUserWorkItem(delegate { SendReally(ownNumber); });
            }
        }

        /// <summary>
        /// Works through the configured channels in order until the current SIM has an own number.
        /// SMS and USSD wait through Utilities.WaitUntilNetworkAvailable. MIG and WS need general
        /// network availability, waiting 90 seconds on a channel that is not last and without limit
        /// on the last one; other channel types are skipped. Busy is cleared when a number is
        /// found, when the last channel times out or stays closed, and on any exception.
        /// </summary>
        private void SendReally(OwnNumberDef ownNumber)
        {
            MobileConnectProfile profile = MisaliaSettings.Profile;

            using (Tracer tracer = new Tracer())
            {
                try
                {
                    // A number that is already stored ends retrieval before any channel is tried.
                    if (!String.IsNullOrEmpty(profile.Sims.Current.OwnNumber))
                    {
                        ownNumber.Busy = false;

                        return;
                    }

                    foreach (ChannelType channel in ownNumber.Types)
                    {
                        logger.Log(TraceLevel.Info, "OwnNumber: MSISDN retrieval via channel " + channel);

                        ownNumber.TypeCurrent = channel;

                        Boolean channelIsOpen = false;

                        if ((ownNumber.TypeCurrent == ChannelType.SMS) || (ownNumber.TypeCurrent == ChannelType.USSD))
                        {
                            channelIsOpen = Utilities.WaitUntilNetworkAvailable(tracer, 120);
                        }
                        else
                        {
                            if ((ownNumber.TypeCurrent != ChannelType.MIG) && (ownNumber.TypeCurrent != ChannelType.WS))
                            {
                                continue;
                            }

                            if (NetworkInterface.GetIsNetworkAvailable())
                            {
                                channelIsOpen = true;
                            }
                            else
                            {
                                Int32 index = ownNumber.Types.IndexOf(ownNumber.TypeCurrent);

                                if (index == ownNumber.Types.Count - 1)
                                {
                                    // Last channel: wait as long as it takes.
                                    channelIsOpen = WaitUntilInternetAvailable(-1);
                                }
                                else
                                {
                                    channelIsOpen = WaitUntilInternetAvailable(90);
                                    if (!channelIsOpen)
                                    {
                                        continue;
                                    }
                                }
                            }
                        }

                        if (channelIsOpen)
                        {
                            logger.Log(TraceLevel.Info, "OwnNumber:" + ownNumber.TypeCurrent + " is open.");

                            ownNumber.TimeSent = DateTime.Now;

                            switch (ownNumber.TypeCurrent)
                            {
                                case ChannelType.SMS:
                                    ownNumber.CallSms(tracer);
                                    break;
                                case ChannelType.USSD:
                                    ownNumber.CallUssd(tracer);
                                    break;
                                case ChannelType.WS:
                                    ownNumber.CallWs(tracer);
                                    break;
                                case ChannelType.MIG:
                                    CallMig(ownNumber, tracer, profile);
                                    break;
                            }

                            // Polls once per second for timeout+1 checks. Example: a Timeout of 0
                            // on SMS becomes 60, giving up to 61 checks. On MIG a Timeout of 0
                            // stays 0, so there is one check before the loop moves to the next
                            // channel, while the reply may still arrive later through
                            // Mondrian_MsisdnAvailable.
                            Int32 timeout = ownNumber.Timeout;

                            if ((ownNumber.Timeout == 0) && (ownNumber.TypeCurrent != ChannelType.MIG))
                            {
                                timeout = 60;
                            }

                            for (Int32 i = 0; i < timeout + 1; i++)
                            {
                                if ((profile.Sims.Current != null) && !String.IsNullOrEmpty(profile.Sims.Current.OwnNumber))
                                {
                                    ownNumber.Busy = false;
                                    return;
                                }

                                Thread.Sleep(1000);
                            }

                            if (String.IsNullOrEmpty(profile.Sims.Current.OwnNumber))
                            {
                                logger.Log(TraceLevel.Info, "OwnNumber: Timeout(={0}) on Channel {1}", timeout, channel);

                                // Only the last channel's timeout ends the attempt, and the
                                // timeout message is shown only when a nonzero Timeout was
                                // configured.
                                if (ownNumber.Types[ownNumber.Types.Count - 1] == channel)
                                {
                                    if (ownNumber.Timeout != 0)
                                    {
                                        Utilities.ShowMessage(MessageID.TSCM_GW_MSG_OWN_NUMBER_TIMEOUT, "Timeout");
                                    }

                                    logger.Log(TraceLevel.Warning, "Timeout:" + ownNumber);

                                    ownNumber.Busy = false;
                                }
                            }
                        }
                        else if (ownNumber.Types[ownNumber.Types.Count - 1] == channel)
                        {
                            logger.Log(TraceLevel.Error, "OwnNumber: No channel open");

                            ownNumber.Busy = false;
                        }
                    }
                }
                catch (Exception ex)
                {
                    tracer.WriteErrorLine(ex);

                    ownNumber.Busy = false;
                }
            }
        }

        /// <param name="timeout"> Seconds to wait; -1 waits without limit.</param>
        private Boolean WaitUntilInternetAvailable(Int32 timeout)
        {
            // Checks once per second and sleeps after each miss. With timeout 90 it checks at most
            // 90 times and gives up after about 90 seconds; timeout 0 still checks once; -1 loops
            // until a network is available.
            Boolean available = false;
            Boolean waitForever = (timeout == -1);
            Int32 seconds = 0;

            do
            {
                if (NetworkInterface.GetIsNetworkAvailable())
                {
                    available = true;
                    break;
                }

                Thread.Sleep(1000);

                seconds++;
            }
            while ((seconds < timeout) || waitForever);

            return available;
        }

        /// <summary>
        /// Subscribes the handler, sets Mondrian.Sleep and requests the MSISDN for the IMSI of the
        /// saved list's current SIM. The handler removes itself on the first notification, so a
        /// second call before any reply arrives adds a second subscription.
        /// </summary>
        private void CallMig(OwnNumberDef ownNumber, Tracer tracer, MobileConnectProfile profile)
        {
            try
            {
                tracer.WriteTraceLine("OwnNumber: Try via MIG, Timeout=" + ownNumber.Timeout);

                Galrotro.Mondrian.Mondrian.GetMsisdnNotification += Mondrian_MsisdnAvailable;
                Galrotro.Mondrian.Mondrian.Sleep = 5000;
                Galrotro.Mondrian.Mondrian.GetMsisdn(profile.Sims.Current.IMSI);
            }
            catch (Exception ex)
            {
                tracer.WriteErrorLine(ex);
            }
        }

        /// <summary>
        /// Stores a non-empty MSISDN on the saved list's current SIM exactly as received, and
        /// clears Busy whether or not a number came back.
        /// </summary>
        private void Mondrian_MsisdnAvailable(MigResponseMsisdn migResponse)
        {
            Galrotro.Mondrian.Mondrian.GetMsisdnNotification -= Mondrian_MsisdnAvailable;

            String msisdn = migResponse.msisdn;

            OwnNumberDef ownNumber = OpcoSettings.Profile.OwnNumber;

            if (!String.IsNullOrEmpty(msisdn))
            {
                SetOwnNumber(MisaliaSettings.Profile.Sims.Current, msisdn);
            }

            ownNumber.Busy = false;
        }

        /// <summary>
        /// Returns null when there is no operator profile or no UltraCard configuration, before the
        /// empty-message check, so an empty message throws only when UltraCard is configured. A
        /// match returns a new empty InUssdDef as a marker and resets Option to USSD.None, so later
        /// messages are ignored until Option is set again.
        /// </summary>
        public InUssdDef ConvertIncomingUssdIntoUltraCard(String message)
        {
            OPCO o = OpcoSettings.Profile;
            if (o == null || !o.HasUltraCard)
            {
                return null;
            }

            UltraCardDef ultraCard = o.UltraCard;

            if (String.IsNullOrEmpty(message))
            {
                throw new ArgumentNullException("message");
            }

            using (Tracer tracer = new Tracer(ultraCard.Option))
            {
                try
                {
                    IL2CoreSimInfo simInfo = CurrentSimInfo;
                    if (simInfo == null)
                    {
                        tracer.WriteTraceLine("No current SIM!");

                        return null;
                    }

                    switch (ultraCard.Option)
                    {
                        // CheckMaster tests the SetMaster and ActivateForSmsError patterns.
                        // RequestMaster tests RequestMaster and RequestSlave, and on a slave reply
                        // it also shows the request-failed message with the USSD text.
                        case USSD.CheckMaster:
                            {
                                switch (IsSetMaster(ultraCard, message))
                                {
                                    case TFU.No:
                                        {
                                            break;
                                        }

                                    case TFU.Slave:
                                        {
                                            SetUltraCard(TFU.Slave);

                                            return SetUltraCardFound(ultraCard, tracer, "Status: UltraCard=False");
                                        }

                                    case TFU.Master:
                                        {
                                            SetUltraCard(TFU.Master);

                                            return SetUltraCardFound(ultraCard, tracer, "Status: UltraCard=True");
                                        }
                                }
                            }
                            break;

                        case USSD.RequestMaster:
                            {
                                switch (IsRequestMaster(ultraCard, message))
                                {
                                    case TFU.No:
                                        {
                                            break;
                                        }

                                    case TFU.Slave:
                                        {
                                            Utilities.ShowMessage(MessageID.TSCM_GW_MSG_REQUEST_FAILED, message);

                                            SetUltraCard(TFU.Slave);

                                            return SetUltraCardFound(ultraCard, tracer, "Status: UltraCard=False");
                                        }

                                    case TFU.Master:
                                        {
                                            SetUltraCard(TFU.Master);

                                            return SetUltraCardFound(ultraCard, tracer, "Status: UltraCard=True");
                                        }
                                }
                            }
                            break;
                    }

                    return null;
                }
                catch (Exception ex)
                {
                    tracer.WriteErrorLine(ex);

                    return null;
                }
            }
        }

        /// <summary>
        /// With no current SIM the value is not stored, although the caller still returns the found
        /// marker.
        /// </summary>
        private void SetUltraCard(TFU value)
        {
            SimCard currentSim = simCore.CurrentSim;
            if (currentSim == null)
            {
                return;
            }

            currentSim.UltraCard = value;
        }

        private InUssdDef SetUltraCardFound(UltraCardDef ultraCard, Tracer tracer, String id)
        {
            tracer.WriteTraceLine("SetUltraCardFound: " + id);

            ultraCard.Option = USSD.None;

            return new InUssdDef();
        }

        /// <summary>
        /// The master pattern is tested first, so a message matching both patterns counts as
        /// Master. Any exception gives No.
        /// </summary>
        private TFU IsRequestMaster(UltraCardDef ultraCard, String result)
        {
            TFU ret = TFU.No;

            using (Tracer tracer = new Tracer())
            {
                try
                {
                    if (Utilities.Match(ultraCard.RequestMaster, result))
                    {
                        ret = TFU.Master;
                    }
                    else if (Utilities.Match(ultraCard.RequestSlave, result))
                    {
                        ret = TFU.Slave;
                    }

                    tracer.WriteTraceLine("IsRequestMaster returns:" + ret);

                    return ret;
                }
                catch (Exception ex)
                {
                    tracer.WriteErrorLine(ex);

                    return TFU.No;
                }
            }
        }

        /// <summary>
        /// SetMaster takes precedence over ActivateForSmsError. The latter shows its message right
        /// here before returning Slave.
        /// </summary>
        private TFU IsSetMaster(UltraCardDef ultraCard, String result)
        {
            TFU ret = TFU.No;
            using (Tracer tracer = new Tracer(result))
            {
                try
                {
                    if (Utilities.Match(ultraCard.SetMaster, result))
                    {
                        ret = TFU.Master;
                    }
                    else if (Utilities.Match(ultraCard.ActivateForSmsError, result))
                    {
                        Utilities.ShowMessage(MessageID.TSCM_GW_MSG_ACTIVATE_FOR_SMS, string.Empty);

                        ret = TFU.Slave;
                    }

                    tracer.WriteTraceLine("IsSetMaster returns:" + ret);

                    return ret;
                }
                catch (Exception ex)
                {
                    tracer.WriteErrorLine(ex);

                    return TFU.No;
                }
            }
        }

        /// <summary>
        /// Acts only while own-number retrieval is enabled, USSD is the current channel and
        /// incoming USSD handling is enabled, and InUssd.IsSpecial must return an action before
        /// CheckOwnNumber parses the text. On success the cancel handler is detached; a new
        /// delegate for the same instance method compares equal to the one added earlier.
        /// </summary>
        public InUssdDef ConvertIncomingUssdIntoMsisdn(String message)
        {
            OPCO o = OpcoSettings.Profile;
            if (o == null)
            {
                return null;
            }

            OwnNumberDef ownNumber = o.OwnNumber;
            OpcoEntry opcoEntry = o.OpcoData;

            if (ownNumber == null || opcoEntry == null || !ownNumber.Enabled || (ownNumber.TypeCurrent != ChannelType.USSD))
            {
                return null;
            }

            String phone = opcoEntry.SmscPhonePrefix;
            String trunk = opcoEntry.SmscTrunkPrefix;

            MobileConnectProfile profile = MisaliaSettings.Profile;
            using (Tracer tracer = new Tracer("UssdEnabled= " + ownNumber.InUssd.Enabled))
            {
                try
                {
                    if (!ownNumber.InUssd.Enabled)
                    {
                        return null;
                    }

                    SimCard simCard = profile.Sims.Current;

                    if (string.IsNullOrEmpty(message))
                    {
                        tracer.WriteTraceLine("Empty message");

                        return null;
                    }

                    InUssdDef action = ownNumber.InUssd.IsSpecial(message, profile);

                    if (action == null)
                    {
                        tracer.WriteTraceLine("IsSpecial = false");

                        return null;
                    }

                    // Stored with trailing whitespace trimmed, while CheckOwnNumber parses the
                    // untrimmed message. Unlike the SMS path, Busy is not cleared here; SendReally
                    // sees the stored number on its next poll and clears it there.
                    ownNumber.Message = message.TrimEnd();

                    if (CheckOwnNumber(ownNumber, tracer, simCard, message, ownNumber.InUssd.Result, phone, trunk))
                    {
                        Utilities.RemotingInterface.OnUssdCanceled -= new EventHandler<UssdCanceledEventArgs>(ownNumber.UssdSessionCanceled);
                        return ownNumber.InUssd;
                    }

                    return null;
                }
                catch (Exception ex)
                {
                    tracer.WriteErrorLine(ex);

                    return null;
                }
            }
        }

        /// <summary>
        /// The caller's busy value must equal ownNumber.Busy, so a call with false handles messages
        /// only while no retrieval is running, and a call with true only while one is. Busy is
        /// cleared once a number has been taken.
        /// </summary>
        public InSMSDef ConvertIncomingSmsIntoMsisdn(Boolean busy, String phone, String message, L0MessageClass messageClass)
        {
            OPCO o = OpcoSettings.Profile;
            if (o == null)
            {
                return null;
            }

            OwnNumberDef ownNumber = o.OwnNumber;
            OpcoEntry opcoEntry = o.OpcoData;

            if ((ownNumber == null) || (opcoEntry == null) || (ownNumber.Enabled != true) || (ownNumber.Busy != busy) || (ownNumber.TypeCurrent != ChannelType.SMS))
            {
                return null;
            }

            String smscPhonePrefix = opcoEntry.SmscPhonePrefix;
            String smscTrunkPrefix = opcoEntry.SmscTrunkPrefix;

            MobileConnectProfile profile = MisaliaSettings.Profile;

            InSMSDef temp = ConvertIncomingSmsIntoMsisdn(ownNumber, phone, message, profile, smscPhonePrefix, smscTrunkPrefix, messageClass);
            if (temp != null)
            {
                ownNumber.Busy = false;
            }

            return temp;
        }

        /// <summary>
        /// Extracts the own number (MSISDN) from an incoming SMS and stores it for the current SIM.
        /// </summary>
        private InSMSDef ConvertIncomingSmsIntoMsisdn(OwnNumberDef ownNumber, String phone, String message, MobileConnectProfile profile, String smscPhonePrefix, String smscTrunkPrefix, L0MessageClass messageClass)
        {
            // Both sender and text must be non-empty, and InSMS.IsSpecial, given the current time,
            // the profile and the message class, must return an action before the text is parsed.
            using (Tracer tracer = new Tracer("SmsEnabled= " + ownNumber.InSMS.Enabled))
            {
                try
                {
                    if (!ownNumber.InSMS.Enabled)
                    {
                        return null;
                    }

                    SimCard simCard = profile.Sims.Current;

                    if (String.IsNullOrEmpty(phone) || String.IsNullOrEmpty(message))
                    {
                        tracer.WriteTraceLine("fromNumber or message is empty");

                        return null;
                    }

                    InSMSDef action = ownNumber.InSMS.IsSpecial(phone, message, DateTime.Now, profile, messageClass);

                    if (action == null)
                    {
                        tracer.WriteTraceLine("IsSpecial = false");

                        return null;
                    }

                    ownNumber.Message = message;

                    if (CheckOwnNumber(ownNumber, tracer, simCard, message, ownNumber.InSMS.Result, smscPhonePrefix, smscTrunkPrefix))
                    {
                        return ownNumber.InSMS;
                    }

                    tracer.WriteTraceLine("CheckOwnNumber not successful");

                    return null;
                }
                catch (Exception ex)
                {
                    tracer.WriteErrorLine("OwnNumberSMS: " + ex);

                    return null;
                }
            }
        }

        /// <summary>
        /// Reads the number out of message using the result template, in which %MSISDN% marks the
        /// number. Text before the macro must start the message, text after it must end it, and the
        /// number is what lies between, trimmed. Example: template "Nr: %MSISDN%!" and message "Nr:
        /// 12345!" give pos 4, the suffix "!" and the number "12345".
        /// </summary>
        private Boolean CheckOwnNumber(OwnNumberDef ownNumber, Tracer tracer, SimCard sim, String message, String result, String phonePrefix, String trunkPrefix)
        {
            const String MsisdnMacro = "%MSISDN%";

            tracer.WriteTraceLine("Result=" + result + ";Phone/Trunk=" + phonePrefix + "/" + trunkPrefix);

            // An empty template becomes the bare macro, which takes the whole trimmed message as
            // the number.
            if (String.IsNullOrEmpty(result))
            {
                result = MsisdnMacro;

                tracer.WriteTraceLine("Use " + result);
            }

            String prefix = String.Empty;
            String suffix = String.Empty;

            Int32 rLen = MsisdnMacro.Length;

            if ((rLen > result.Length) || (!result.Contains(MsisdnMacro)))
            {
                tracer.WriteErrorLine("Invalid Result: " + result);

                return false;
            }

            Int32 pos = result.IndexOf(MsisdnMacro, StringComparison.Ordinal);
            Int32 pos2 = pos + rLen;

            Int32 sLen = 0;

            if (pos > 0)
            {
                prefix = result.Substring(0, pos);

                if (!message.StartsWith(prefix, StringComparison.Ordinal))
                {
                    tracer.WriteErrorLine("Prefix: " + prefix);

                    return false;
                }
            }

            if (result.Length > pos2)
            {
                suffix = result.Substring(pos2);

                if (!message.EndsWith(suffix, StringComparison.Ordinal))
                {
                    tracer.WriteErrorLine("Suffix: " + suffix);

                    return false;
                }

                sLen = suffix.Length;
            }

            if (sim != null)
            {
                tracer.WriteTraceLine("Prefix=" + prefix + "; Suffix=" + suffix + "; SIM=" + sim);

                // pos comes from the template. It is valid for the message because the message was
                // checked above to start with the same prefix.
                String number = message.Substring(pos);

                number = number.Substring(0, number.Length - sLen).Trim();

                if (String.IsNullOrEmpty(number))
                {
                    tracer.WriteErrorLine("Number is empty; Old=" + sim.OwnNumber);

                    return false;
                }

                // A number that fails the check is logged as an error only while retrieval is
                // Busy; otherwise it is traced as an unsolicited message.
                if (!Tools.CheckPhoneNumber(number))
                {
                    if (ownNumber.Busy)
                    {
                        tracer.WriteErrorLine("Number is wrong: " + number);
                    }
                    else
                    {
                        tracer.WriteTraceLine("No unsolicited MSISDN");
                    }

                    return false;
                }

                String old = sim.OwnNumber;
                // Stored in international form using the operator's prefixes. TimeReceived is
                // stamped only on this success path.
                String newNumber = Tools.GetInternationalPhoneNumber(number, phonePrefix, trunkPrefix);

                SetOwnNumber(sim, newNumber);

                tracer.WriteTraceLine("SIM.OwnNumber='{0}'.  NewNumber={1} PhonePrefix={2} TrunkPrefix={3} Old='{4}'", newNumber, number, phonePrefix, trunkPrefix, old);
            }
            else
            {
                tracer.WriteTraceLine("no current SIM");

                return false;
            }

            ownNumber.TimeReceived = DateTime.Now;

            tracer.WriteTraceLine("OwnNumber OK: " + ownNumber.PrintBusy());

            return true;
        }

        private void SetOwnNumber(SimCard sim, String ownNumber)
        {
            sim.OwnNumber = ownNumber;
        }

        public void SetMarketSegment(String marketSegment)
        {
            MisaliaSettings.Profile.Sims.Current.MarketSegment = marketSegment;
        }

        /// <summary>
        /// Returns ImsiType.None unless the configured PLMN is non-empty, Opcos.IsIndiaOpco accepts
        /// it, and a selected device has an IMSI switch. In that case isRelevant chooses between
        /// the two switchable types, giving ImsiType.Galrotro when it is false.
        /// </summary>
        public ImsiType GetCurrentImsiType()
        {
            ImsiType imsiType = ImsiType.None;

            OPCO o = OpcoSettings.Profile;

            Boolean deviceExists;
            CoreDevice device;

            lock (informationLock)
            {
                deviceExists = sdkAndDeviceCore.DeviceExists;
                device = sdkAndDeviceCore.SelectedDevice;
            }

            String operatorPlmnOrMccMncCode = o.OpcoData.PLMN;

            if (!String.IsNullOrEmpty(operatorPlmnOrMccMncCode))
            {
                Boolean isRelevant;

                Boolean isIndiaOpco = Opcos.IsIndiaOpco(operatorPlmnOrMccMncCode, out isRelevant);

                if ((isIndiaOpco) && (deviceExists) && (device.ImsiSwitch != ImsiSwitchType.None))
                {
                    if (isRelevant)
                    {
                        imsiType = ImsiType.Orange;
                    }
                    else
                    {
                        imsiType = ImsiType.Galrotro;
                    }
                }
                else
                {
                    imsiType = ImsiType.None;
                }
            }

            return imsiType;
        }

        /// <summary>
        /// Exceptions from the device core are logged, not thrown, so callers such as the finally
        /// block in SwitchImsi cannot fail here.
        /// </summary>
        internal void StartalvoZoCore()
        {
            try
            {
                sdkAndDeviceCore.Start();
            }
            catch (Exception ex)
            {
                logger.Log(TraceLevel.Error, ex);
            }
        }

        internal void StopMobileCore()
        {
            try
            {
                sdkAndDeviceCore.Stop();
            }
            catch (Exception ex)
            {
                logger.Log(TraceLevel.Error, ex);
            }
        }

        internal Boolean ConfigureLoadedLibraries()
        {
            return libraryAndDriverInfoContainer.ConfigureLoadedLibraries();
        }

        /// <summary>
        /// Enabling takes precedence: while the device is being enabled only the enabling update is
        /// pushed, and the disabling update runs only when it is not.
        /// </summary>
        internal void ToBeRemovedUpdateState(String functionName)
        {
            // Stop being enabled when the device is removed.
            Boolean deviceIsBeingEnabled = sdkAndDeviceCore.DeviceIsBeingEnabled;
            if (deviceIsBeingEnabled)
            {
                mobileCoreOnJalnetia.UpdateConnectionStateFromEnablingOrDisablingDevice(true);

                return;
            }

            // Stop being disabled when the device is removed.
            Boolean deviceIsBeingDisabled = sdkAndDeviceCore.DeviceIsBeingDisabled;
            if (deviceIsBeingDisabled)
            {
                mobileCoreOnJalnetia.UpdateConnectionStateFromEnablingOrDisablingDevice(false);
            }
        }

        /// <summary>
        /// Stores and logs the new state only when it differs from the old one, and keeps the
        /// NoSimPresent event flag in step; functionName names the caller in the log line.
        /// </summary>
        internal void UpdateCurrentCoreState(String functionName)
        {
            State oldCoreState = currentCoreState;
            State newCoreState = CalculateCurrentCoreState(functionName);

            if (oldCoreState == newCoreState)
            {
                return;
            }

            String oldCoreStateStr = ((oldCoreState == State.NotImplemented) ? "NotImplemented" : oldCoreState.ToString());
            String newCoreStateStr = ((newCoreState == State.NotImplemented) ? "NotImplemented" : newCoreState.ToString());

            logger.Log(TraceLevel.Info, "MobileCore.currentCoreState is changed (in {0}): {1} -> {2}", functionName, oldCoreStateStr, newCoreStateStr);

            currentCoreState = newCoreState;

            UpdateEventTypeNoSimPresent(newCoreState);
        }

        /// <summary>
        /// Checks in priority order: device presence, disabling, enabling, activity, SIM presence,
        /// then SIM accessibility, and the first failing check decides the state. NotImplemented
        /// means every check passed, which leaves the connection state to mobileCoreOnJalnetia.
        /// </summary>
        private State CalculateCurrentCoreState(String functionName)
        {
            State state;

            // With no selected device the state is NotStarted until device-access info arrives,
            // NoDevicePresent when no devices are present, and TooManyDevicesPresent otherwise.
            // Example: info received, two present devices and none selected give
            // TooManyDevicesPresent.
            if (!sdkAndDeviceCore.DeviceExists)
            {
                if (!sdkAndDeviceCore.DeviceAccessInfoIsReceived)
                {
                    state = State.NotStarted;
                }

                else if (sdkAndDeviceCore.NumberOfPresentCoreDevices < 1)
                {
                    state = State.NoDevicePresent;
                }

                else
                {
                    state = State.TooManyDevicesPresent;
                }

                return state;
            }

            if (sdkAndDeviceCore.DeviceIsBeingDisabled)
            {
                state = State.DisablingDevice;
                return state;
            }

            if (sdkAndDeviceCore.DeviceIsBeingEnabled)
            {
                state = State.EnablingDevice;
                return state;
            }

            // An inactive device whose status is Restricted reports ServiceInvalidProfile; any
            // other status reports DeviceNotActive.
            if (sdkAndDeviceCore.DeviceIsActive != true)
            {
                if (sdkAndDeviceCore.DeviceStatus == L1DeviceStatus.Restricted)
                {
                    state = State.ServiceInvalidProfile;
                }
                else
                {
                    state = State.DeviceNotActive;
                }
                return state;
            }

            if (!simCore.SimExists)
            {
                state = State.NoSimPresent;
                return state;
            }

            if (!simCore.SimIsAccessible)
            {
                L1SimStatus simStatus = simCore.SimStatus;

                // NotStarting and Starting both map to MustInsertSecuritySim here, NotFound maps
                // to SimNotFound, and every other status of an inaccessible SIM maps to
                // SimNotAccessible.
                switch (simStatus)
                {
                    case L1SimStatus.NotStarting:
                    case L1SimStatus.Starting:
                        {
                            state = State.MustInsertSecuritySim;
                            break;
                        }
                    case L1SimStatus.NotFound:
                        {
                            state = State.SimNotFound;
                            break;
                        }
                    default:
                        {
                            state = State.SimNotAccessible;
                            break;
                        }
                }

                return state;
            }

            state = State.NotImplemented;

            return state;
        }

        #endregion
    }
}
