/*
 * Acts as the mobile core behind the L2 interface. It owns the helper cores (sdkAndDeviceCore,
 * simCore, networkAndConnectionCore, mobileCoreOnJalnetia and others) and, in its constructor,
 * subscribes to the device access layer's callbacks. InfoChanged notifications flow through
 * OnInfoChanged, which under informationLock updates the device, SIM and network/connection cores
 * in that order. It then turns their transition flags into one L2MobileCoreChange and pending
 * EventType bits, and pushes state into mobileCoreOnJalnetia. Callers poll ReadEventData and
 * ReadMobileConnectionData, which merge that layer's results with what was gathered here. Connect
 * and Disconnect do their work on thread-pool threads and track a disconnect reason whose low byte
 * and second byte are updated separately.
 */
namespace Galrotro.Core.Internals.MobileCore
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Threading;
    using Galrotro.Base.Contracts;
    using Galrotro.Core.Contracts;
    using Galrotro.Core.Interfaces;
    using Galrotro.Data;
    using Galrotro.DataAccessor;
    using Galrotro.DeviceAccess.Contracts;
    using Galrotro.LogEngine;

    internal class MobileCore : IMobileCore, IL2MobileCore
    {
        /// <summary>
        /// Keeps bits 0-7 of a disconnect reason (255 = 0x00FF). TriggerConnecting and
        /// OnConnectionEstablished AND with it to keep the reason byte while replacing the phase
        /// bits with AfterConnecting or Connected.
        /// </summary>
        private const L0DisconnectReason AndMaskForReason = (L0DisconnectReason)255;

        /// <summary>
        /// Keeps bits 8-15 (65280 = 0xFF00). OnNetworkSignalStrengthChanged, TriggerDisconnecting
        /// and TriggerDisconnected AND with it to drop the reason byte while the phase survives.
        /// </summary>
        private const L0DisconnectReason AndMaskForPhase = (L0DisconnectReason)65280;

        /// <summary>
        /// Bits 0-3 (15 = 0x0F); IsOpcodeReason tests a reason against it.
        /// </summary>
        private const L0DisconnectReason OpcodeReason = (L0DisconnectReason)15;

        /// <summary>
        /// Core logger created in the constructor under the "MOBILE" name.
        /// </summary>
        private readonly Logger logger;

        /// <summary>
        /// Taken by ConnectInThreadPool around CheckAndConnect, so two queued connects never run
        /// that step at once; the disconnect path does not take it.
        /// </summary>
        private readonly object connectLocker;

        /// <summary>
        /// Guards the state held by sdkAndDeviceCore, simCore and networkAndConnectionCore, plus
        /// currentEventType. OnInfoChanged updates them under it, and the readers copy values out
        /// under it before using them. The private "allowed" checks expect the caller to already
        /// hold it. It is internal so that the helper classes, which receive this instance, can
        /// reach it.
        /// </summary>
        internal readonly object informationLock;

        internal readonly IL0DelegateHandler delegateHandler;

        internal readonly IL0NetworkAdapterConfigHandlerInProcess adapterHandler;

        internal readonly IL0ProcessToServiceCommunicator communicator;

        internal readonly IL0DeviceLookupTableHandler deviceLookupTableHandler;

        internal readonly IEnvironmentData environment;

        internal readonly IL1MobileDeviceAccess mobileDeviceAccess;

        internal readonly IL1MasterDeviceManager masterDeviceManager;

        internal readonly IMbVisibility visibility;

        /// <summary>
        /// Filled through the out argument of LoadDeviceLookupTable in the constructor.
        /// Construction throws if loading did not succeed, so after construction this is the table
        /// the handler returned.
        /// </summary>
        internal readonly IL0DeviceLookupTableInProcess deviceLookupTable;

        internal readonly LibraryAndDriverInfoContainer libraryAndDriverInfoContainer;

        /// <summary>
        /// Layer whose ReadEventData and ReadMobileConnectionData results the methods of the same
        /// name extend. OnInfoChanged keeps its connection state updated.
        /// </summary>
        internal readonly MobileCoreOnJalnetia mobileCoreOnJalnetia;

        /// <summary>
        /// Used to find and set the current device: before connecting and disconnecting, after a
        /// device replug seen in ReadEventData, and on a background call for DeviceInfoChanged.
        /// </summary>
        internal readonly DeviceDataSynchronizer deviceDataSynchronizer;

        internal readonly MobileDeviceSelector mobileDeviceSelector;

        internal readonly ProviderSelector providerSelector;

        internal readonly UserPrioritizedDevices userPrioritizedDevices;

        internal readonly PluggedDeviceAnalyzer deviceAnalyzer;

        /// <summary>
        /// Exceptions queued for the next ReadEventData. Every access locks this list itself rather
        /// than informationLock. StartSdk empties it, and ReadEventData hands its contents out and
        /// clears it.
        /// </summary>
        private readonly List<Exception> eventDataExceptions;

        /// <summary>
        /// Request id of the last Connect. It is Int64.MaxValue when the SDK call reported failure
        /// and 0 when the call threw.
        /// </summary>
        private long requestIdConnect;

        /// <summary>
        /// Id of the last disconnect request. TriggerDisconnected compares an incoming id against
        /// it to tell a requested disconnect from any other. It is Int64.MaxValue when the SDK call
        /// reported failure.
        /// </summary>
        private long requestIdDisconnect;

        /// <summary>
        /// Phase (bits 8-15) and reason (bits 0-7) of the connection, combined into one value. It
        /// starts at None in the constructor and is sent to reporting on disconnecting and
        /// disconnected.
        /// </summary>
        private L0DisconnectReason disconnectReason;

        /// <summary>
        /// Handle of the background SetCurrentDevice call started by ReadEventData; it is null when
        /// no such call is pending.
        /// </summary>
        private IAsyncResult setCurrentAsyncResult;

        /// <summary>
        /// Either DeviceInfoChanged while the background SetCurrentDevice call is outstanding, or
        /// NONE. ReadEventData holds the event back here and releases it once the call has
        /// completed.
        /// </summary>
        private EventType pendingDeviceInfo;

        /// <summary>
        /// ReadMobileConnectionData hands the fully filled connection data to this as its last
        /// step.
        /// </summary>
        private readonly AssembleNetworkString assembleNetworkString;

        private readonly ReportingNotifier reportingNotifier;

        /// <summary>
        /// Device and SDK state (existence, activity, status, power and PIN options); most
        /// device-level public methods delegate to it.
        /// </summary>
        internal readonly SdkAndDeviceCore sdkAndDeviceCore;

        /// <summary>
        /// SIM state and the PIN/PUK operations. Its SimIsAccessible value gates network selection
        /// and the unlock tracking.
        /// </summary>
        internal readonly SimCore simCore;

        /// <summary>
        /// Network and connection state, such as signal, roaming, cell data and connection state.
        /// It also holds the available-network query and operator selection.
        /// </summary>
        internal readonly NetworkAndConnectionCore networkAndConnectionCore;

        internal readonly ProfileCore profileCore;

        /// <summary>
        /// EventType bits gathered since the last ReadEventData through AddEventType and
        /// RemoveEventType. ReadEventData ORs them into its result and resets this field to NONE.
        /// </summary>
        private EventType currentEventType;

        /// <summary>
        /// Set once a network that is not faked has been seen after the SIM became accessible. It
        /// is cleared when the SIM status changes while the SIM is accessible, so
        /// FirstNetworkAvailable fires once per unlock.
        /// </summary>
        private bool networkIsFoundAfterUnlockingSim;

        /// <summary>
        /// Last list passed to AddAvailableNetworks. ReadEventData attaches it to the result only
        /// when the AvailableNetworks bit is pending.
        /// </summary>
        private ReadOnlyCollection<Network> availableNetworksCollection;

        /// <summary>
        /// Handler for the communicator's UnblockingPinFinished. It forwards to simCore and logs
        /// any exception instead of letting it reach the raiser.
        /// </summary>
        private void OnUnblockingPinFinished(bool unblockingPinIsStarted)
        {
            try
            {
                this.simCore.OnUnblockingPinFinished(unblockingPinIsStarted);
            }
            catch (Exception exception)
            {
                this.logger.Log(TraceLevel.Error, exception);
            }
        }

        /// <summary>
        /// Called from OnInfoChanged, with informationLock held, when the signal strength
        /// transition is set. It drops the reason byte but keeps the phase, then adds SignalZero
        /// only when no signal exists. Example: Connected with an earlier reason becomes plain
        /// Connected, then Connected|SignalZero if the signal is gone.
        /// </summary>
        private void OnNetworkSignalStrengthChanged(bool networkSignalExists)
        {
            try
            {
                this.disconnectReason &= AndMaskForPhase;
                if (!networkSignalExists)
                {
                    this.disconnectReason |= L0DisconnectReason.SignalZero;
                }
            }
            catch (Exception exception)
            {
                this.logger.Log(TraceLevel.Error, exception);
            }
        }

        /// <summary>
        /// Result of a software enable or disable request, passed to sdkAndDeviceCore; exceptions
        /// are logged.
        /// </summary>
        private void OnSoftwareEnablingOrDisablingDeviceFinished(bool success)
        {
            try
            {
                this.sdkAndDeviceCore.OnSoftwareEnablingOrDisablingDeviceFinished(success);
            }
            catch (Exception exception)
            {
                this.logger.Log(TraceLevel.Error, exception);
            }
        }

        /// <summary>
        /// Handler for the device access DisconnectingFinished callback. On failure it notifies
        /// reporting on a pool thread and queues a ConnectionBreakingFailed exception for the next
        /// ReadEventData; TriggerDisconnected is not called in that case. On success the reason
        /// passed is Connected|Opcode_Normal. Because that is not None, TriggerDisconnected reports
        /// it as given and does not consult disconnectReason.
        /// </summary>
        private void OnDisconnectingFinished(bool success, long requestId)
        {
            try
            {
                this.logger.Log(TraceLevel.Verbose, "OnDisconnectingFinished {0}", requestId.ToString());
                if (!success)
                {
                    this.AsyncInvokeConnectionBreakingFailed();

                    lock (this.eventDataExceptions)
                    {
                        this.eventDataExceptions.Add(
                            new OneParamException("JALNETIA SDK error on Disconnect", MessageID.ConnectionBreakingFailed, "JALNETIA SDK error on Disconnect"));
                    }
                    return;
                }
                this.TriggerDisconnected(requestId, L0DisconnectReason.Connected | L0DisconnectReason.Opcode_Normal);
            }
            catch (Exception exception)
            {
                this.logger.Log(TraceLevel.Error, exception);
            }
        }

        /// <summary>
        /// Central handler for device access InfoChanged. All of its work runs under
        /// informationLock, so readers never see the three helper cores half updated. The
        /// network/connection update needs the device activity and SIM accessibility computed just
        /// before it, which fixes the order device, SIM, network. The two network/connection blocks
        /// at the end have their own catch, so a failure in the first still lets the second run.
        /// Any other exception ends the handler and is logged.
        /// </summary>
        private void OnInfoChanged(L1MobileDeviceAccessChange change)
        {
            try
            {
                IL1MobileConnectionInfo connectionInfo;
                IL1MobileNetworkInfo networkInfo;
                bool networkSignalExists;
                bool deviceIsActive;
                bool simExists;
                bool simExistsIsChanged;
                SimCoreTransition simCoreTransition;
                bool networkExists;
                bool networkIsBeingFaked;
                NetworkAndConnectionCoreTransition networkAndConnectionCoreTransition;
                SdkAndDeviceCoreTransition sdkAndDeviceCoreTransition;
                L2MobileCoreChange iMobileCoreChange;
                bool deviceExists;
                bool deviceStatusIsChanged;
                bool toBeRemovedDevice;
                bool deviceExistsIsChanged;
                bool deviceIsActiveIsChanged;
                bool deviceIsActiveIsFaked;
                bool simIsAccessible;
                L1SimStatus simStatus;
                bool toBeRemovedSim;
                bool simIsAccessibleIsChanged;
                bool simStatusIsChanged;
                bool changingPinIsChanged;
                bool togglingPinIsChanged;
                bool enteringPinIsChanged;
                bool enteringPukIsChanged;
                bool toBeRemovedNetwork;
                bool networkSignalStrengthIsChanged;
                bool connectionExists;
                bool connectionDataIsChanged;
                bool connectionStateIsChanged;
                bool connectionIsActiveIsChanged;
                lock (this.informationLock)
                {
                    // Device info is read once and used for both the device update and the
                    // network/connection update.
                    IL1MobileDeviceInfo deviceInfo = this.mobileDeviceAccess.DeviceInfo;
                    sdkAndDeviceCoreTransition = this.sdkAndDeviceCore.Update(change, deviceInfo);

                    deviceExists = this.sdkAndDeviceCore.DeviceExists;
                    deviceIsActive = this.sdkAndDeviceCore.DeviceIsActive;

                    // Each flag tests one bit of the transition value returned by Update; a set
                    // bit means that part changed in this notification.
                    toBeRemovedDevice = ((sdkAndDeviceCoreTransition & SdkAndDeviceCoreTransition.ToBeRemovedDevice) != 0);
                    deviceExistsIsChanged = ((sdkAndDeviceCoreTransition & SdkAndDeviceCoreTransition.DeviceExists) != 0);
                    deviceStatusIsChanged = ((sdkAndDeviceCoreTransition & SdkAndDeviceCoreTransition.DeviceStatus) != 0);
                    deviceIsActiveIsChanged = ((sdkAndDeviceCoreTransition & SdkAndDeviceCoreTransition.DeviceIsActive) != 0);
                    // The faked flag comes from its own transition bit, but a real DeviceIsActive
                    // change also sets it just below.
                    deviceIsActiveIsFaked = ((sdkAndDeviceCoreTransition & SdkAndDeviceCoreTransition.ToBeRemovedDeviceIsActiveFaked) != 0);
                    // A real change in DeviceIsActive is handled like a faked one, so the OnJalnetia
                    // updates below treat it the same way.
                    if (deviceIsActiveIsChanged)
                    {
                        deviceIsActiveIsFaked = true;
                    }

                    // The SIM update comes second because its SimIsAccessible value is an input to
                    // the network update.
                    IL1MobileSimInfo simInfo = this.mobileDeviceAccess.SimInfo;
                    simCoreTransition = this.simCore.Update(change, simInfo);

                    simExists = this.simCore.SimExists;
                    simStatus = this.simCore.SimStatus;
                    simIsAccessible = this.simCore.SimIsAccessible;
                    toBeRemovedSim = ((simCoreTransition & SimCoreTransition.ToBeRemovedSim) != 0);
                    simExistsIsChanged = ((simCoreTransition & SimCoreTransition.Exists) != 0);
                    simStatusIsChanged = ((simCoreTransition & SimCoreTransition.Status) != 0);
                    simIsAccessibleIsChanged = ((simCoreTransition & SimCoreTransition.Accessible) != 0);

                    // Each of these four flags says whether simCore changed the permission for the
                    // matching PIN or PUK operation.
                    changingPinIsChanged = ((simCoreTransition & SimCoreTransition.ChangingPinIsAllowed) != 0);
                    togglingPinIsChanged = ((simCoreTransition & SimCoreTransition.TogglingPinIsAllowed) != 0);
                    enteringPinIsChanged = ((simCoreTransition & SimCoreTransition.EnteringPinIsAllowed) != 0);
                    enteringPukIsChanged = ((simCoreTransition & SimCoreTransition.EnteringPukIsAllowed) != 0);

                    networkInfo = this.mobileDeviceAccess.NetworkInfo;
                    connectionInfo = this.mobileDeviceAccess.ConnectionInfo;
                    // The network update receives the current device activity and SIM
                    // accessibility together with their change flags. It can therefore react to
                    // the device or SIM changing within the same notification.
                    networkAndConnectionCoreTransition =
                        this.networkAndConnectionCore.Update(change, deviceInfo, networkInfo, connectionInfo, deviceIsActive, simIsAccessible, deviceExistsIsChanged, simIsAccessibleIsChanged);

                    networkExists = this.networkAndConnectionCore.NetworkExists;
                    networkIsBeingFaked = this.networkAndConnectionCore.NetworkIsBeingFaked;
                    networkSignalExists = this.networkAndConnectionCore.NetworkSignalExists;
                    toBeRemovedNetwork = ((networkAndConnectionCoreTransition & NetworkAndConnectionCoreTransition.ToBeRemovedNetwork) != 0);
                    networkSignalStrengthIsChanged = ((networkAndConnectionCoreTransition & NetworkAndConnectionCoreTransition.NetworkSignalStrength) != 0);
                    // Only a changed signal strength touches disconnectReason here, and that
                    // happens while informationLock is held.
                    if (networkSignalStrengthIsChanged)
                    {
                        this.OnNetworkSignalStrengthChanged(networkSignalExists);
                    }

                    connectionExists = this.networkAndConnectionCore.ConnectionExists;
                    connectionDataIsChanged = ((networkAndConnectionCoreTransition & NetworkAndConnectionCoreTransition.ConnectionData) != 0);
                    connectionStateIsChanged = ((networkAndConnectionCoreTransition & NetworkAndConnectionCoreTransition.ConnectionState) != 0);
                    connectionIsActiveIsChanged = ((networkAndConnectionCoreTransition & NetworkAndConnectionCoreTransition.ConnectionIsActive) != 0);

                    // Starts from zero and only gains bits for relevant changes.
                    // TriggerInfoChanged ignores a zero value, so subscribers hear nothing for a
                    // notification without such changes.
                    iMobileCoreChange = (L2MobileCoreChange)0;
                    if (deviceStatusIsChanged)
                    {
                        iMobileCoreChange |= L2MobileCoreChange.DeviceStatus;
                    }

                    // A change in device activity can affect every PIN and PUK permission, so all
                    // four are reported even if simCore reported none.
                    if (deviceIsActiveIsChanged)
                    {
                        iMobileCoreChange |= L2MobileCoreChange.ChangingPinIsAllowed | L2MobileCoreChange.TogglingPinIsAllowed | L2MobileCoreChange.EnteringPinIsAllowed |
                                             L2MobileCoreChange.EnteringPukIsAllowed;
                    }

                    // SIM status changes are reported to subscribers here; the same change also
                    // drives the lock event bits below.
                    if (simStatusIsChanged)
                    {
                        iMobileCoreChange |= L2MobileCoreChange.SimStatus;
                    }

                    if (changingPinIsChanged)
                    {
                        iMobileCoreChange |= L2MobileCoreChange.ChangingPinIsAllowed;
                    }

                    if (togglingPinIsChanged)
                    {
                        iMobileCoreChange |= L2MobileCoreChange.TogglingPinIsAllowed;
                    }

                    if (enteringPinIsChanged)
                    {
                        iMobileCoreChange |= L2MobileCoreChange.EnteringPinIsAllowed;
                    }

                    if (enteringPukIsChanged)
                    {
                        iMobileCoreChange |= L2MobileCoreChange.EnteringPukIsAllowed;
                    }

                    // The private IsChangingPinAllowed and IsTogglingPinAllowed refuse while a
                    // connection is active. A change in connection activity is therefore reported
                    // as a change in those two permissions.
                    if (connectionIsActiveIsChanged)
                    {
                        iMobileCoreChange |= L2MobileCoreChange.ChangingPinIsAllowed | L2MobileCoreChange.TogglingPinIsAllowed;
                    }

                    // Raised before the event bits and the OnJalnetia updates below, through the
                    // delegate handler's AsyncInvoke.
                    this.TriggerInfoChanged(iMobileCoreChange);
                   
                    // UpdateSimIsUnlocked must run before UpdateNetworkIsFoundAfterUnlockingSim.
                    // When the SIM unlocks and a network appears in the same notification, the
                    // flag is first cleared and then set again, which fires FirstNetworkAvailable.
                    // In the reverse order the flag would end up cleared.
                    this.UpdateEventTypeNoSimPresent(deviceExists, deviceExistsIsChanged, simExists, simExistsIsChanged);
                    this.UpdateEventTypesRegardingSim(simStatus, simStatusIsChanged);
                    this.UpdateSimIsUnlocked(simIsAccessible, simStatusIsChanged);
                    this.UpdateNetworkIsFoundAfterUnlockingSim(networkExists, networkIsBeingFaked);

                    if (toBeRemovedDevice)
                    {
                        // The timeout flag becomes true once the OnJalnetia layer's
                        // getDevicesDescriptionsCallsCount reaches 5. For example, a count of 5 or
                        // more passes true, and 4 passes false.
                        bool timeout = this.mobileCoreOnJalnetia.getDevicesDescriptionsCallsCount >= 5;

                        this.logger.Log(TraceLevel.Verbose, "MobileCoreOnJalnetia.OnInfoChanged-Device");

                        this.mobileCoreOnJalnetia.UpdateEventStateFromDeviceInfo(deviceExists, deviceExistsIsChanged, deviceIsActive, deviceIsActiveIsFaked);
                        this.mobileCoreOnJalnetia.UpdateConnectionStateFromDeviceInfo(deviceExists, deviceExistsIsChanged, deviceIsActive, deviceIsActiveIsFaked, timeout);
                    }

                    // SIM info is pushed only while a device exists. After a device transition it
                    // is pushed when the device is active; otherwise it is pushed only when the
                    // SIM transition bit is set.
                    if (deviceExists)
                    {
                        bool simInfoShouldBeChecked = false;
                        if (toBeRemovedDevice)
                        {
                            simInfoShouldBeChecked = deviceIsActive;
                        }
                        else
                        {
                            simInfoShouldBeChecked = toBeRemovedSim;
                        }

                        if (simInfoShouldBeChecked)
                        {
                            this.logger.Log(TraceLevel.Verbose, "MobileCoreOnJalnetia.OnInfoChanged-Sim");
                            this.mobileCoreOnJalnetia.UpdateConnectionStateFromSimInfo(simExists, simStatus);
                        }
                    }

                    // A device transition refreshes network and connection state. The no-network
                    // update runs only if the device exists, is active and has an accessible SIM.
                    // Example: active device, accessible SIM, no network leads to
                    // UpdateConnectionStateWhenNoNetwork, then the network data update, the RAT
                    // reset and the connection state update, in that order.
                    if (toBeRemovedDevice)
                    {
                        bool networkInfoShouldBeChecked = deviceExists && deviceIsActive && simIsAccessible;
                        if (networkInfoShouldBeChecked && !networkExists)
                        {
                            this.mobileCoreOnJalnetia.UpdateConnectionStateWhenNoNetwork();
                        }

                        this.mobileCoreOnJalnetia.UpdateCoreDataFromNetworkInfo(networkInfo, networkExists);
                        this.mobileCoreOnJalnetia.ResetSelectingRadioAccessTechnologyPending(connectionExists);
                        this.mobileCoreOnJalnetia.UpdateConnectionStateFromConnectionInfo(networkExists, connectionExists);
                    }
                    else
                    {
                        // Without a device transition, network and connection transitions are
                        // handled separately, each in its own try block.
                        try
                        {
                            if (toBeRemovedNetwork)
                            {
                                this.logger.Log(TraceLevel.Verbose, "MobileCoreOnJalnetia.OnInfoChanged-Network");
                                // In this case only SIM accessibility gates the no-network update,
                                // because the device part did not change.
                                bool networkInfoShouldBeChecked = simIsAccessible;
                                if (networkInfoShouldBeChecked && !networkExists)
                                {
                                    this.mobileCoreOnJalnetia.UpdateConnectionStateWhenNoNetwork();
                                }

                                this.mobileCoreOnJalnetia.UpdateCoreDataFromNetworkInfo(networkInfo, networkExists);
                                this.mobileCoreOnJalnetia.ResetSelectingRadioAccessTechnologyPending(connectionExists);
                                this.mobileCoreOnJalnetia.UpdateConnectionStateFromConnectionInfo(networkExists, connectionExists);
                            }
                        }
                        catch (Exception ex)
                        {
                            this.logger.Log(TraceLevel.Error, ex);
                        }
                        try
                        {
                            // Connection data and connection state changes can arrive together;
                            // each is handled by its own branch below.
                            if ( connectionDataIsChanged || connectionStateIsChanged)
                            {
                                this.logger.Log(TraceLevel.Verbose, "MobileCoreOnJalnetia.OnInfoChanged-Connection");
                                if (connectionDataIsChanged)
                                {
                                    // A connection data change only resets the pending radio
                                    // access technology selection.
                                    this.mobileCoreOnJalnetia.ResetSelectingRadioAccessTechnologyPending(connectionExists);
                                }

                                if (connectionStateIsChanged)
                                {
                                    // A connection state change without a network repeats the full
                                    // network sequence; with a network, only the connection state
                                    // is updated, passing true for networkExists.
                                    if (!networkExists)
                                    {
                                        bool networkInfoShouldBeChecked = simIsAccessible;
                                        if (networkInfoShouldBeChecked)
                                        {
                                            this.mobileCoreOnJalnetia.UpdateConnectionStateWhenNoNetwork();
                                        }

                                        this.mobileCoreOnJalnetia.UpdateCoreDataFromNetworkInfo(networkInfo, networkExists);
                                        this.mobileCoreOnJalnetia.ResetSelectingRadioAccessTechnologyPending(connectionExists);
                                        this.mobileCoreOnJalnetia.UpdateConnectionStateFromConnectionInfo(networkExists, connectionExists);
                                    }
                                    else
                                    {
                                        this.mobileCoreOnJalnetia.UpdateConnectionStateFromConnectionInfo(true, connectionExists);
                                    }
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            this.logger.Log(TraceLevel.Error, ex);
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                this.logger.Log(TraceLevel.Error, exception);
            }
        }

        /// <summary>
        /// Sets NoSimPresent only in a notification where device or SIM existence changed and the
        /// result is a device without a SIM; every other call clears the bit. Example: plugging a
        /// device without a SIM sets it, and the next notification clears it again. The bit
        /// therefore reaches a caller only if ReadEventData runs in between.
        /// </summary>
        private void UpdateEventTypeNoSimPresent(bool deviceExists, bool deviceExistsIsChanged, bool simExists, bool simExistsIsChanged)
        {
            if (deviceExists && !simExists)
            {
                if (deviceExistsIsChanged || simExistsIsChanged)
                {
                    this.AddEventType(EventType.NoSimPresent);
                    return;
                }
            }
            this.RemoveEventType(EventType.NoSimPresent);
        }

        /// <summary>
        /// Calls without a status change are ignored. PinLocked, PukLocked and Disabled each set
        /// their own bit and clear the other two, so at most one of the three is pending; any other
        /// status clears all three.
        /// </summary>
        private void UpdateEventTypesRegardingSim(L1SimStatus simStatus, bool simStatusIsChanged)
        {
            if (!simStatusIsChanged)
            {
                return;
            }
            switch (simStatus)
            {
                case L1SimStatus.PinLocked:
                    this.AddEventType(EventType.PINLock);
                    this.RemoveEventType(EventType.PUKLock | EventType.SimDisabled);
                    break;
                case L1SimStatus.PukLocked:
                    this.AddEventType(EventType.PUKLock);
                    this.RemoveEventType(EventType.PINLock | EventType.SimDisabled);
                    break;
                case L1SimStatus.Disabled:
                    this.AddEventType(EventType.SimDisabled);
                    this.RemoveEventType(EventType.PINLock | EventType.PUKLock);
                    break;
                default:
                    this.RemoveEventType(EventType.PINLock | EventType.PUKLock | EventType.SimDisabled);
                    break;
            }
        }

        /// <summary>
        /// When the SIM status changes while the SIM is accessible, this clears the flag so the
        /// next network found counts as the first one after unlocking.
        /// </summary>
        private void UpdateSimIsUnlocked(bool simIsAccessible, bool simStatusIsChanged)
        {
            if (!simIsAccessible)
            {
                return;
            }
            if (!simStatusIsChanged)
            {
                return;
            }
            this.SetNetworkIsFoundAfterUnlockingSim(false);
        }

        /// <summary>
        /// Runs on every InfoChanged. The network must exist and must not be faked, and the flag
        /// must flip from false to true; that flip marks the first network. The time since simCore
        /// recorded the SIM as accessible is logged, for example 12000 - 9500 = 2500 ms.
        /// FirstNetworkAvailable is then raised via AsyncInvoke, and NetworkAvailable via
        /// SyncInvoke with the accessible time and both tick counts.
        /// </summary>
        private void UpdateNetworkIsFoundAfterUnlockingSim(bool networkExists, bool networkIsBeingFaked)
        {
            if (!networkExists)
            {
                return;
            }
            if (networkIsBeingFaked)
            {
                return;
            }
            var networkIsFoundAfterUnlockingSim = this.SetNetworkIsFoundAfterUnlockingSim(true);
            if (!networkIsFoundAfterUnlockingSim)
            {
                return;
            }
            long tickCountNow = TickProvider.GetTickCount();
            long tickCountWhenSimIsChangedToAccessible = this.simCore.TicksWhenSimIsChangedToAccessible;
            long ticksBetweenUnlockingSimAndFirstNetworkFound = tickCountNow - tickCountWhenSimIsChangedToAccessible;
            this.logger.Log(
                TraceLevel.Info,
                "MobileCore: It took {0} ms ({1} -> {2}) to find the first network since unlocking SIM.",
                ticksBetweenUnlockingSimAndFirstNetworkFound.ToString(),
                tickCountWhenSimIsChangedToAccessible.ToString(),
                tickCountNow.ToString());
            this.delegateHandler.AsyncInvoke(this.FirstNetworkAvailable);

            var info = new NetworkAvailableData(this.simCore.TimeWhenSimIsChangedToAccessible, tickCountWhenSimIsChangedToAccessible, tickCountNow);
            this.delegateHandler.SyncInvoke(this.NetworkAvailable, info);
        }
        
        /// <summary>
        /// Returns true only when the value actually changes, after logging the old and new values.
        /// Callers use the result to act once per transition.
        /// </summary>
        private bool SetNetworkIsFoundAfterUnlockingSim(bool newValue)
        {
            if (this.networkIsFoundAfterUnlockingSim == newValue)
            {
                return false;
            }
            const TraceLevel traceLevel = TraceLevel.Info;
            this.logger.Log(traceLevel, "MobileCore.networkIsFoundAfterUnlockingSim is changed: {0} -> {1}", this.networkIsFoundAfterUnlockingSim.ToString(), newValue.ToString());

            this.networkIsFoundAfterUnlockingSim = newValue;
            return true;
        }
        
        /// <summary>
        /// Result of a PIN change request, passed to simCore; exceptions are logged.
        /// </summary>
        private void OnChangingPinFinished(bool success)
        {
            try
            {
                this.simCore.OnChangingPinFinished(success);
            }
            catch (Exception exception)
            {
                this.logger.Log(TraceLevel.Error, exception);
            }
        }

        /// <summary>
        /// Result of a request to enable or disable the PIN, passed to simCore; exceptions are
        /// logged.
        /// </summary>
        private void OnTogglingPinRequestFinished(bool success)
        {
            try
            {
                this.simCore.OnTogglingPinRequestFinished(success);
            }
            catch (Exception exception)
            {
                this.logger.Log(TraceLevel.Error, exception);
            }
        }

        /// <summary>
        /// PIN entry result, passed to simCore; exceptions are logged.
        /// </summary>
        private void OnEnteringPinFinished(bool success)
        {
            try
            {
                this.simCore.OnEnteringPinFinished(success);
            }
            catch (Exception exception)
            {
                this.logger.Log(TraceLevel.Error, exception);
            }
        }

        /// <summary>
        /// PUK entry result, passed to simCore; exceptions are logged.
        /// </summary>
        private void OnEnteringPukFinished(bool success)
        {
            try
            {
                this.simCore.OnEnteringPukFinished(success);
            }
            catch (Exception exception)
            {
                this.logger.Log(TraceLevel.Error, exception);
            }
        }

        /// <summary>
        /// Watches the Wans settings. Only an IsCurrent change that leaves no current device raises
        /// CurrentDeviceRemoved. Null args and empty property names are ignored.
        /// </summary>
        private void OnWansPropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            try
            {
                if (args == null || string.IsNullOrEmpty(args.PropertyName))
                {
                    return;
                }
                string propertyName = args.PropertyName;
                switch (propertyName)
                {
                    case "IsCurrent":
                        if (BaseDeviceHandling.CurrentalvoZoDevice == null)
                        {
                            this.delegateHandler.AsyncInvoke(this.CurrentDeviceRemoved);
                        }
                        break;
                    default:
                        break;
                }
            }
            catch (Exception exception)
            {
                this.logger.Log(TraceLevel.Error, exception);
            }
        }

        /// <summary>
        /// Runs after the device order was accepted. A SetCurrentDevice failure is logged in its
        /// own catch, so mobileDeviceSelector.UpdateIndices still runs.
        /// </summary>
        private void UpdateIndices()
        {
            try
            {
                try
                {
                    this.deviceDataSynchronizer.SetCurrentDevice();
                }
                catch (Exception exception)
                {
                    this.logger.Log(TraceLevel.Error, exception);
                }
                this.mobileDeviceSelector.UpdateIndices();
            }
            catch (Exception exception)
            {
                this.logger.Log(TraceLevel.Error, exception);
            }
        }

        /// <summary>
        /// These forwarders have no catch, unlike the handlers above, so an exception from the
        /// helper core goes back to whoever raised the event.
        /// </summary>
        private void OnSdkChanged(L1SdkHandlerChange change)
        {
            this.sdkAndDeviceCore.OnSdkChanged(change);
        }

        private void OnSelectingDeviceFinished(L1SdkHandlerChange change)
        {
            this.sdkAndDeviceCore.OnSelectingDeviceFinished(change);
        }

        private void OnUnsolicitedOnStop(bool systemSuspended)
        {
            this.sdkAndDeviceCore.OnUnsolicitedOnStop(systemSuspended);
        }

        /// <summary>
        /// Master device manager changes go to the device selector.
        /// </summary>
        private void OnChanged(L1MasterDeviceManagerChange change)
        {
            this.mobileDeviceSelector.MasterDeviceManager_Changed(change);
        }

        private void OnSdkStartingFinished(bool success)
        {
            this.sdkAndDeviceCore.OnSdkStartingFinished(success);
        }

        private void OnSdkStoppingFinished(bool success)
        {
            this.sdkAndDeviceCore.OnSdkStoppingFinished(success);
        }

        /// <summary>
        /// End of an available-network query, passed to networkAndConnectionCore; exceptions are
        /// logged.
        /// </summary>
        private void OnQueryingAvailableNetworksFinished()
        {
            try
            {
                this.networkAndConnectionCore.OnQueryingAvailableNetworksFinished();
            }
            catch (Exception exception)
            {
                this.logger.Log(TraceLevel.Error, exception);
            }
        }

        /// <summary>
        /// Result of a manual or automatic operator selection, passed to networkAndConnectionCore.
        /// </summary>
        private void OnSelectingOperatorFinished(bool success)
        {
            try
            {
                this.networkAndConnectionCore.OnSelectingOperatorFinished(success);
            }
            catch (Exception exception)
            {
                this.logger.Log(TraceLevel.Error, exception);
            }
        }

        /// <summary>
        /// The radio access technology preference reported after selection, passed to
        /// networkAndConnectionCore.
        /// </summary>
        private void OnSelectingRatPreferenceFinished(PreferredWanConnection ratPreference)
        {
            try
            {
                this.networkAndConnectionCore.OnSelectingRatPreferenceFinished(ratPreference);
            }
            catch (Exception exception)
            {
                this.logger.Log(TraceLevel.Error, exception);
            }
        }

        #region IL2MobileCore Members

        #region Core Members
      
        /// <summary>
        /// Raised by TriggerInfoChanged with the combined change flags built in OnInfoChanged.
        /// </summary>
        public event Action<L2MobileCoreChange> InfoChanged;

        /// <summary>
        /// Internal so the helper cores can raise it too. A zero change is dropped before logging.
        /// </summary>
        internal void TriggerInfoChanged(L2MobileCoreChange change)
        {
            if (change == 0)
            {
                return;
            }
            const TraceLevel traceLevel = TraceLevel.Info;
            this.logger.Log(traceLevel, "MobileCore.TriggerInfoChanged: change={0}", change.ToString());
            this.delegateHandler.AsyncInvoke(this.InfoChanged, change);
        }

        /// <summary>
        /// Raised from OnWansPropertyChanged when IsCurrent changes and no current device remains.
        /// </summary>
        public event MisaliaAction CurrentDeviceRemoved;

        /// <summary>
        /// Subscriptions are stored on providerSelector, so this class keeps no list of its own.
        /// </summary>
        public event Action<string> CurrentLibraryChanged
        {
            add
            {
                this.providerSelector.CurrentLibraryChanged += value;
            }
            remove
            {
                this.providerSelector.CurrentLibraryChanged -= value;
            }
        }

        /// <summary>
        /// Both library properties read straight from providerSelector without informationLock.
        /// </summary>
        public string CurrentLibraryName
        {
            get
            {
                return this.providerSelector.CurrentLibraryName;
            }
        }

        public string CurrentLibraryVersion
        {
            get
            {
                return this.providerSelector.CurrentLibraryVersion;
            }
        }

        #region ReadMobileConnectionData

        /// <summary>
        /// Starts from the OnJalnetia layer's connection data. Device name, roaming, signal
        /// strength, cell, LAC, RNC and byte counters are copied out under informationLock and
        /// assigned after the lock is released. The connection state in the result goes to
        /// Check2Update before the network string is assembled as the last step.
        /// </summary>
        public ConnectionData ReadMobileConnectionData()
        {
            ConnectionData connectionData = this.mobileCoreOnJalnetia.ReadMobileConnectionData();
            string deviceModel;
            bool networkRoaming;
            int msValue;
            string cell;
            string lac;
            string rnc;
            long dataDownload;
            long dataUpload;
            lock (this.informationLock)
            {
                deviceModel = this.sdkAndDeviceCore.DeviceModel;
                networkRoaming = this.networkAndConnectionCore.NetworkRoaming;
                msValue = this.networkAndConnectionCore.NetworkSignalStrength;
                cell = this.networkAndConnectionCore.NetworkCellId;
                lac = this.networkAndConnectionCore.NetworkLac;
                rnc = this.networkAndConnectionCore.NetworkRncId;
                dataDownload = this.networkAndConnectionCore.ConnectionDataDownload;
                dataUpload = this.networkAndConnectionCore.ConnectionDataUpload;
            }
            connectionData.DeviceName = deviceModel;
            connectionData.Roaming = networkRoaming;
            // CheckMsSignalStrength only warns; the value is stored unchanged either way.
            this.CheckMsSignalStrength(msValue);
            connectionData.SetMsSignalStrength(msValue);
            connectionData.CELL = cell;
            connectionData.LAC = lac;
            connectionData.RNC = rnc;
            connectionData.DataDownload = dataDownload;
            connectionData.DataUpload = dataUpload;
            this.deviceDataSynchronizer.Check2Update(connectionData.ConnectionState);
            this.assembleNetworkString.Assemble(connectionData);
            return connectionData;
        }

        /// <summary>
        /// Values from 0 to 31 and the value 99 pass without a warning. For example, 45 or -1 log a
        /// warning, while 99 does not.
        /// </summary>
        private void CheckMsSignalStrength(int msValue)
        {
            // Value   Translation
            // 0       less than -112 dBm <<< this is possibly NLTE1 or NLTE2 which is not mapped at all in old devices
            // 1 ... 30 -110 dBm ... -54 dBm <<< this is RSSI
            // 31      greater than -52 dBm
            // 99      unknown or not measurable
            if (msValue < 0 || (msValue > 31 && msValue != 99))
            {
                this.logger.Log(TraceLevel.Warning, "SetMsSignalStrength: exit => wrong MS value ({0})", msValue.ToString());
            }
        }

        #endregion

        #region ReadEventData

        /// <summary>
        /// AddEventType ORs bits in and RemoveEventType clears them; OnInfoChanged calls both while
        /// holding informationLock.
        /// </summary>
        private void AddEventType(EventType eventType)
        {
            this.currentEventType |= eventType;
        }

        private void RemoveEventType(EventType eventType)
        {
            this.currentEventType &= ~eventType;
        }

        /// <summary>
        /// Wraps the given list read-only and sets AvailableNetworks, so the next ReadEventData
        /// hands the list out.
        /// </summary>
        internal void AddAvailableNetworks(IList<Network> availableNetworks)
        {
            this.availableNetworksCollection = new ReadOnlyCollection<Network>(availableNetworks);
            this.AddEventType(EventType.AvailableNetworks);
        }

        /// <summary>
        /// Queues an exception with the given message id for the next ReadEventData, taking the
        /// list's own lock like every other access.
        /// </summary>
        internal void AddEventException(MessageID messageId)
        {
            lock (this.eventDataExceptions)
            {
                this.eventDataExceptions.Add(new QualaliaException(messageId));
            }
        }

        /// <summary>
        /// Polled by callers to drain pending events. It takes the OnJalnetia layer's event data,
        /// then moves the locally gathered bits into it and clears them. Next it handles a device
        /// replug and DeviceInfoChanged, and finally moves queued exceptions into Errors.
        /// DeviceInfoChanged is held back while a background SetCurrentDevice runs and released by
        /// a read that finds that call completed.
        /// </summary>
        public EventData ReadEventData()
        {
            EventData eventData = this.mobileCoreOnJalnetia.ReadEventData();
            EventType currentEventType;
            lock (this.informationLock)
            {
                // The bits are copied and reset under the lock, so bits added by OnInfoChanged
                // after this point wait for the next read.
                currentEventType = this.currentEventType;
                this.currentEventType = EventType.NONE;
                if ((currentEventType & EventType.AvailableNetworks) != 0)
                {
                    eventData.Networks = this.availableNetworksCollection;
                }
            }
            eventData.EventState |= currentEventType;
            // Unplugged and plugged in the same read means the device set changed, so the current
            // device is recomputed synchronously before continuing.
            if ((eventData.EventState & EventType.WAN_DEVICE_UNPLUGGED) != 0 && (eventData.EventState & EventType.WAN_DEVICE_PLUGGED) != 0)
            {
                this.logger.Log(TraceLevel.Verbose, "ReadEventData(1) {0}", eventData.EventState);
                this.deviceDataSynchronizer.SetCurrentDevice();
            }
            // Trace for DeviceInfoChanged. With nothing pending, the bit is removed from this
            // result, SetCurrentDevice starts in the background and the event waits in
            // pendingDeviceInfo. With a pending call that has completed, state is reset and a new
            // call starts. With a call still running, the bit stays in this result and no new call
            // starts.
            if ((eventData.EventState & EventType.DeviceInfoChanged) != 0)
            {
                this.logger.Log(TraceLevel.Verbose, "ReadEventData(2) {0}", eventData.EventState);
                bool newPendingRequired = true;
                if (this.pendingDeviceInfo != EventType.NONE)
                {
                    this.logger.Log(TraceLevel.Info, "ReadEventData(3) pending DeviceInfoChanged");
                    if (this.setCurrentAsyncResult != null && this.setCurrentAsyncResult.IsCompleted)
                    {
                        this.logger.Log(TraceLevel.Info, "ReadEventData(4) reset pending DeviceInfoChanged");
                        this.pendingDeviceInfo = EventType.NONE;
                        this.setCurrentAsyncResult = null;
                    }
                    else
                    {
                        newPendingRequired = false;
                    }
                }
                if (newPendingRequired)
                {
                    eventData.EventState &= ~EventType.DeviceInfoChanged;
                    this.logger.Log(TraceLevel.Info, "ReadEventData(5) new pending DeviceInfoChanged");
                    MisaliaAction job = this.deviceDataSynchronizer.SetCurrentDevice;
                    // BeginInvoke starts SetCurrentDevice asynchronously; its completion is only
                    // checked through IsCompleted on this handle.
                    this.setCurrentAsyncResult = job.BeginInvoke(null, null);
                    this.pendingDeviceInfo = EventType.DeviceInfoChanged;
                    this.logger.Log(TraceLevel.Info, "ReadEventData(6) async call SetCurrentDeviceAndSim");
                }
            }
            // Releases the held DeviceInfoChanged once the background call has finished. This can
            // happen in the read that started the call, if it already completed, or in any later
            // read.
            if (this.pendingDeviceInfo != EventType.NONE && this.setCurrentAsyncResult.IsCompleted)
            {
                eventData.EventState |= this.pendingDeviceInfo;
                this.pendingDeviceInfo = EventType.NONE;
                this.setCurrentAsyncResult = null;
                this.logger.Log(TraceLevel.Info, "ReadEventData(7) {0}", eventData.EventState);
            }
            // Exceptions from the OnJalnetia layer are merged after the local ones. If there are no
            // local exceptions, eventData.Errors is left as it is.
            lock (this.eventDataExceptions)
            {
                if (this.eventDataExceptions.Count > 0)
                {
                    if (eventData.Errors != null)
                    {
                        this.eventDataExceptions.AddRange(eventData.Errors);
                        this.logger.Log(TraceLevel.Info, "ReadEventData(10): eventDataExceptions {0}", this.eventDataExceptions.Count.ToString());
                    }
                    // Example: two local exceptions plus one from the OnJalnetia layer give Errors
                    // with three entries and the Exceptions bit set. Afterwards the local list is
                    // empty.
                    eventData.Errors = EventData.CreateReadOnlyCollection(this.eventDataExceptions);
                    eventData.EventState |= EventType.Exceptions;
                    this.logger.Log(TraceLevel.Info, "ReadEventData(11): eventData {0}", eventData);
                    this.eventDataExceptions.Clear();
                }
            }
            return eventData;
        }

        #endregion

        #region Some minor functions

        /// <summary>
        /// Device removal is handed to sdkAndDeviceCore; failures are only logged.
        /// </summary>
        public void RemoveDevice(Guid deviceId)
        {
            try
            {
                this.sdkAndDeviceCore.RemoveDevice(deviceId);
            }
            catch (Exception exception)
            {
                this.logger.Log(TraceLevel.Error, exception);
            }
        }

        /// <summary>
        /// Read under informationLock because OnInfoChanged updates the device status under the
        /// same lock.
        /// </summary>
        public L1DeviceStatus DeviceStatus
        {
            get
            {
                L1DeviceStatus deviceStatus;
                lock (this.informationLock)
                {
                    deviceStatus = this.sdkAndDeviceCore.DeviceStatus;
                }
                
                return deviceStatus;
            }
        }
        
        #endregion

        #region Device Power Options

        /// <summary>
        /// Returns null when sdkAndDeviceCore does not report options for the id, or when an
        /// exception occurs. Otherwise both flags are filled under informationLock.
        /// </summary>
        public IL2MobileDevicePowerOptions GetPowerOptions(Guid deviceId)
        {
            MobileDevicePowerOptions powerOptions;
            bool deviceIsEnabledAfterStart;
            bool deviceIsDisabledBeforeExit;
            try
            {
                powerOptions = new MobileDevicePowerOptions();
                bool result;
                lock (this.informationLock)
                {
                    result = this.sdkAndDeviceCore.GetDevicePowerOptions("MobileCore.GetPowerOptions", deviceId, out deviceIsEnabledAfterStart, out deviceIsDisabledBeforeExit);
                    if (result)
                    {
                        powerOptions.DeviceIsEnabledAfterStart = deviceIsEnabledAfterStart;
                        powerOptions.DeviceIsDisabledBeforeExit = deviceIsDisabledBeforeExit;
                    }
                }
                return result ? powerOptions : null;
            }
            catch (Exception exception)
            {
                this.logger.Log(TraceLevel.Error, exception);
                return null;
            }
        }

        /// <summary>
        /// Public-facing form that drops the in-progress output. On exception it reports the device
        /// as not enabled and the action as not allowed.
        /// </summary>
        internal bool IsSoftwareEnablingOrDisablingDeviceAllowed(Guid deviceId, out bool deviceIsEnabled)
        {
            try
            {
                bool deviceIsAlreadyBeingEnabledOrDisabled;
                return this.IsSoftwareEnablingOrDisablingDeviceAllowed(deviceId, out deviceIsEnabled,
                    out deviceIsAlreadyBeingEnabledOrDisabled);
            }
            catch (Exception exception)
            {
                this.logger.Log(TraceLevel.Error, exception);
                deviceIsEnabled = false;
                return false;
            }
        }

        /// <summary>
        /// Only the current device can be enabled or disabled by software. Any other id returns
        /// false with both outputs false.
        /// </summary>
        internal bool IsSoftwareEnablingOrDisablingDeviceAllowed(Guid deviceId, out bool deviceIsEnabled,
            out bool deviceIsAlreadyBeingEnabledOrDisabled)
        {
            deviceIsEnabled = false;
            deviceIsAlreadyBeingEnabledOrDisabled = false;
            lock (this.informationLock)
            {
                bool deviceIsCurrent = this.sdkAndDeviceCore.IsCurrentDevice("MobileCore.IsSoftwareEnablingOrDisablingDeviceAllowed", deviceId);
                if (!deviceIsCurrent)
                {
                    return false;
                }
                
                bool result = this.IsSoftwareEnablingOrDisablingDeviceAllowed(out deviceIsEnabled,
                    out deviceIsAlreadyBeingEnabledOrDisabled);
                return result;
            }
        }

        /// <remarks>
        ///     Must be called inside <c>lock (this.informationLock)</c>
        /// </remarks>
        private bool IsSoftwareEnablingOrDisablingDeviceAllowed(out bool deviceIsEnabled,
            out bool
                deviceIsAlreadyBeingEnabledOrDisabled)
        {
            // Even when sdkAndDeviceCore allows it, an active connection blocks enabling or
            // disabling the device, and a warning is logged.
            bool result = this.sdkAndDeviceCore.IsSoftwareEnablingOrDisablingDeviceAllowed(
                out deviceIsEnabled,
                out deviceIsAlreadyBeingEnabledOrDisabled);
            if (!result)
            {
                return false;
            }
            result = !this.networkAndConnectionCore.ConnectionIsActive;
            if (!result)
            {
                this.logger.Log(TraceLevel.Warning, "{0}: not allowed, because connection is active",
                    "MobileCore.IsSoftwareEnablingOrDisablingDeviceAllowed");
            }
            return result;
        }

        /// <summary>
        /// The enable or disable request goes to sdkAndDeviceCore; its completion arrives later
        /// through OnSoftwareEnablingOrDisablingDeviceFinished.
        /// </summary>
        public void SoftwareEnableOrDisableDevice(Guid deviceId, bool deviceShouldBeEnabled)
        {
            try
            {
                this.sdkAndDeviceCore.SoftwareEnableOrDisableDevice(deviceId, deviceShouldBeEnabled);
            }
            catch (Exception exception)
            {
                this.logger.Log(TraceLevel.Error, exception);
            }
        }

        /// <summary>
        /// Any exception from sdkAndDeviceCore becomes UnknownError instead of propagating.
        /// </summary>
        public L2ImsiSwitchResult SwitchImsi(ImsiType imsiType)
        {
            try
            {
                return this.sdkAndDeviceCore.SwitchImsi(imsiType);
            }
            catch (Exception exception)
            {
                // self protection code against exception
                this.logger.Log(TraceLevel.Error, exception);
                return L2ImsiSwitchResult.UnknownError;
            }
        }

        /// <summary>
        /// Both power options are stored by sdkAndDeviceCore per device id, and GetPowerOptions
        /// reads them back.
        /// </summary>
        public void SetEnableOnStartOption(Guid deviceId, bool deviceShouldBeEnabledAfterStart)
        {
            try
            {
                this.sdkAndDeviceCore.SetEnableOnStartOption(deviceId, deviceShouldBeEnabledAfterStart);
            }
            catch (Exception exception)
            {
                this.logger.Log(TraceLevel.Error, exception);
            }
        }

        public void SetDisableOnExitOption(Guid deviceId, bool deviceShouldBeDisabledBeforeExit)
        {
            try
            {
                this.sdkAndDeviceCore.SetDisableOnExitOption(deviceId, deviceShouldBeDisabledBeforeExit);
            }
            catch (Exception exception)
            {
                this.logger.Log(TraceLevel.Error, exception);
            }
        }

        #endregion

        #region Connect and Disconnect

        /// <summary>
        /// Read from the profile settings on each use, so a settings change affects the next
        /// connect failure.
        /// </summary>
        private bool UseSpecialConnectErrorHandling
        {
            get
            {
                return MisaliaSettings.Profile.ConnectionData.UseSpecialConnectErrorHandling;
            }
        }

        /// <summary>
        /// Returns at once; the attempt runs on a pool thread, and its outcome arrives through
        /// events, reporting and ReadEventData.
        /// </summary>
        public void Connect()
        {
            ThreadPool.QueueUserWorkItem(delegate
            {
                this.ConnectInThreadPool();
            });
        }

        /// <summary>
        /// Any exception from CheckAndConnect is turned into a connect failure with an empty
        /// description, so it is reported as a generic ConnectionFailed.
        /// </summary>
        private void ConnectInThreadPool()
        {
            try
            {
                lock (this.connectLocker)
                {
                    this.CheckAndConnect();
                }
            }
            catch (Exception exception)
            {
                this.OnConnectingFailed(string.Empty);
                this.logger.Log(TraceLevel.Error, exception);
            }
        }

        /// <summary>
        /// Without a current device it raises AbcErrorOnConnect and stops before any SDK request.
        /// Otherwise it connects with a copy of the current profile and stores the returned request
        /// id.
        /// </summary>
        private void CheckAndConnect()
        {
            bool mobileDeviceExists = this.deviceDataSynchronizer.CurrentalvoZoDeviceExists();
            if (!mobileDeviceExists)
            {
                this.logger.Log(TraceLevel.Error, "CheckAndConnect(): exit => mobileDevice = null");
                this.AsyncInvokeAbcErrorOnConnect();
                return;
            }
            this.logger.Log(TraceLevel.Info, "CheckAndConnect()");
            ConnectionPreference connectionPreference = this.CopyCurrentProfile();
            this.requestIdConnect = this.Connect(connectionPreference);
        }

        /// <summary>
        /// Copies the current profile field by field, so the connect call gets its own
        /// ConnectionPreference object. The IPv4 address and DNS fields are copied only when
        /// neither manual IPv6 DNS nor a manual IPv6 address is set. Otherwise those fields keep
        /// the values of a newly constructed ConnectionPreference.
        /// </summary>
        private ConnectionPreference CopyCurrentProfile()
        {
            ConnectionPreference tempProfile = new ConnectionPreference();
            ConnectionPreference currentProfile = ProfilesData.Current;
            tempProfile.Account = currentProfile.Account;
            tempProfile.ApnName = currentProfile.ApnName;
            tempProfile.AutoConnectToVPN = currentProfile.AutoConnectToVPN;
            tempProfile.ConnectionBehaviour = currentProfile.ConnectionBehaviour;
            tempProfile.HomeOpId = currentProfile.HomeOpId;
            tempProfile.InteractivePass = currentProfile.InteractivePass;
            tempProfile.InteractiveUser = currentProfile.InteractiveUser;
            tempProfile.Name = currentProfile.Name;
            tempProfile.Pass = currentProfile.Pass;
            tempProfile.RememberPassword = currentProfile.RememberPassword;
            tempProfile.RequestAuthentDetails = currentProfile.RequestAuthentDetails;
            tempProfile.Security = currentProfile.Security;
            tempProfile.SortOrder = currentProfile.SortOrder;
            tempProfile.UseAuthentication = currentProfile.UseAuthentication;
            tempProfile.User = currentProfile.User;
            tempProfile.UseWebSession = currentProfile.UseWebSession;
            tempProfile.UseManualWINS = currentProfile.UseManualWINS;
            tempProfile.PrimaryWINS = currentProfile.PrimaryWINS;
            tempProfile.SecondaryWINS = currentProfile.SecondaryWINS;
            if (!currentProfile.UseManualDNSv6 && !currentProfile.UseManualIpv6Address)
            {
                tempProfile.IpAddress = currentProfile.IpAddress;
                tempProfile.PrimaryDNS = currentProfile.PrimaryDNS;
                tempProfile.SecondaryDNS = currentProfile.SecondaryDNS;
                tempProfile.UseManualDNS = currentProfile.UseManualDNS;
                tempProfile.UseManualIpAddress = currentProfile.UseManualIpAddress;
            }
            return tempProfile;
        }

        /// <summary>
        /// Returns the SDK request id on success. When the SDK reports failure it returns
        /// Int64.MaxValue without raising a failure here. When the call throws, it reports the
        /// failure and returns 0. Only on success does disconnectReason move to the AfterConnecting
        /// phase.
        /// </summary>
        private long Connect(ConnectionPreference connectionProfile)
        {
            this.logger.Log(TraceLevel.Info, "MobileCore.Connect(): {0}", connectionProfile);
            try
            {
                long reqId;
                bool success = this.mobileDeviceAccess.Connect(connectionProfile, out reqId);
                if (!success)
                {
                    this.logger.Log(TraceLevel.Warning, "Connect(): error => SDK call was not success");
                    return Int64.MaxValue;
                }
                this.TriggerConnecting();
                this.logger.Log(TraceLevel.Info, "Connect(): success => requestId={0}", reqId.ToString());
                return reqId;
            }
            catch (Exception exception)
            {
                this.logger.Log(TraceLevel.Error, exception);
                this.OnConnectingFailed(string.Empty);
                return 0;
            }
        }

        /// <summary>
        /// Keeps the reason byte and replaces the phase with AfterConnecting.
        /// </summary>
        private void TriggerConnecting()
        {
            try
            {
                this.disconnectReason &= AndMaskForReason;
                this.disconnectReason |= L0DisconnectReason.AfterConnecting;
            }
            catch (Exception exception)
            {
                this.logger.Log(TraceLevel.Error, exception);
            }
        }

        /// <summary>
        /// Also the handler for the device access ConnectingFailed event. With special error
        /// handling enabled, only the customization is notified, and no exception or event is
        /// produced. Otherwise "ApnInvalid" queues ApnInvalidError and any other description,
        /// including the empty one used by local failures, queues ConnectionFailed. After that,
        /// AbcErrorOnConnect is raised and reporting is notified.
        /// </summary>
        private void OnConnectingFailed(string errorDescription)
        {
            this.logger.Log(TraceLevel.Verbose, "OnConnectingFailed()");
            try
            {
                string errorMessage = string.Empty;
                if (this.UseSpecialConnectErrorHandling)
                {
                    Publisher.NotifyCustomizationAboutSpecialErrorHandling();
                    return;
                }

                if (errorDescription == "ApnInvalid")
                {
                    this.AddEventException(MessageID.ApnInvalidError);
                    errorMessage = "APNInvalid Error on Connect";
                }
                else
                {
                    this.AddEventException(MessageID.ConnectionFailed);
                    errorMessage = "Error on Connect";
                }
                this.logger.Log(TraceLevel.Verbose, errorMessage);
                this.AsyncInvokeAbcErrorOnConnect();
                this.AsyncInvokeConnectingFailed(errorDescription);
            }
            catch (Exception exception)
            {
                this.logger.Log(TraceLevel.Error, exception);
            }
        }

        private void AsyncInvokeAbcErrorOnConnect()
        {
            this.delegateHandler.AsyncInvoke(this.AbcErrorOnConnect);
        }

        /// <summary>
        /// Takes the network details under informationLock, then hands them with
        /// AbcAfterConnectingFailed to reporting on a pool thread. The failing path therefore does
        /// not wait for reporting.
        /// </summary>
        private void AsyncInvokeConnectingFailed(string errorDescription)
        {
            L0DisconnectReason connectErrorLevel = L0DisconnectReason.AbcAfterConnectingFailed;
            ConnectionType networkRadioAccessTechnology;
            bool networkRoaming;
            int networkCarrierId;
            string networkLac;
            string networkCellId;
            lock (this.informationLock)
            {
                networkRadioAccessTechnology = this.networkAndConnectionCore.NetworkRadioAccessTechnology;
                networkRoaming = this.networkAndConnectionCore.NetworkRoaming;
                networkCarrierId = this.networkAndConnectionCore.NetworkCarrierId;
                networkLac = this.networkAndConnectionCore.NetworkLac;
                networkCellId = this.networkAndConnectionCore.NetworkCellId;
            }
            var info = new ConnectingFailedInfo(connectErrorLevel, errorDescription,
                networkRadioAccessTechnology, networkRoaming, networkCarrierId, networkLac, networkCellId);
            ThreadPool.QueueUserWorkItem(delegate
            {
                ReportingNotifier.NotifyReportingAboutConnectingFailed(info);
            });
        }

        /// <summary>
        /// Moves the phase to Connected while keeping the reason byte, then reports synchronously
        /// on the calling thread.
        /// </summary>
        internal void OnConnectionEstablished(ConnectionEstablishedInfo info)
        {
            try
            {
                this.disconnectReason &= AndMaskForReason;
                this.disconnectReason |= L0DisconnectReason.Connected;
                this.SyncInvokeConnectionEstablished(info);
            }
            catch (Exception exception)
            {
                this.logger.Log(TraceLevel.Error, exception);
            }
        }

        private void SyncInvokeConnectionEstablished(ConnectionEstablishedInfo info)
        {
            ReportingNotifier.NotifyReportingAboutConnected(info);
        }

        /// <summary>
        /// Like Connect, this returns at once and does the work on a pool thread.
        /// </summary>
        public void Disconnect(L0DisconnectReason disconnectReason)
        {
            ThreadPool.QueueUserWorkItem(delegate
            {
                this.DisconnectInThreadPool(disconnectReason);
            });
        }

        private void DisconnectInThreadPool(L0DisconnectReason disconnectReason)
        {
            try
            {
                // The current device is checked outside connectLocker and informationLock.
                bool mobileDeviceExists = this.deviceDataSynchronizer.CurrentalvoZoDeviceExists();
                this.Disconnect(disconnectReason, mobileDeviceExists);
            }
            catch (Exception exception)
            {
                // This also covers the QUALALIAInvalidStateException thrown when the state is not
                // Connected. It is reported as a breaking failure and queued for ReadEventData.
                this.AsyncInvokeConnectionBreakingFailed();
                lock (this.eventDataExceptions)
                {
                    this.eventDataExceptions.Add(exception);
                }
                this.logger.Log(TraceLevel.Error, exception);
            }
        }

        /// <summary>
        /// Without a current device it logs and returns, leaving disconnectReason unchanged.
        /// Otherwise the reason is recorded and reported before the request is sent, so reporting
        /// has it even if the request then fails or throws.
        /// </summary>
        private void Disconnect(L0DisconnectReason reason, bool mobileDeviceExists)
        {
            if (!mobileDeviceExists)
            {
                this.logger.Log(TraceLevel.Error, "Disconnect => mobileDevice = null");
                return;
            }
            this.TriggerDisconnecting(reason);
            this.logger.Log(TraceLevel.Info, "Disconnect => call");
            this.requestIdDisconnect = this.Disconnect();
        }

        /// <summary>
        /// Drops the old reason byte, keeps the phase and ORs in the caller's reason. For example,
        /// phase Connected with an earlier SignalZero and a new reason R gives Connected|R, which
        /// is reported with the current tick count.
        /// </summary>
        private void TriggerDisconnecting(L0DisconnectReason reason)
        {
            this.disconnectReason &= AndMaskForPhase;
            this.disconnectReason |= reason;
            long currentTickCount = TickProvider.GetTickCount();
            ReportingNotifier.NotifyReportingAboutDisconnecting(currentTickCount, this.disconnectReason);
        }

        /// <summary>
        /// Reads the connection state under informationLock. Unless the state is Connected, it
        /// throws QUALALIAInvalidStateException carrying the mapped state. Otherwise it returns the
        /// SDK request id, or Int64.MaxValue when the SDK call fails.
        /// </summary>
        private long Disconnect()
        {
            this.logger.Log(TraceLevel.Info, "MobileCore.Disconnect()");
            L1ConnectionState connectionState;
            lock (this.informationLock)
            {
                connectionState = this.networkAndConnectionCore.ConnectionState;
            }
            if (connectionState != L1ConnectionState.Connected)
            {
                this.logger.Log(TraceLevel.Warning, "Disconnect(): error => no connection or not connected");
                State connectionInfoState = this.mobileCoreOnJalnetia.ConnectionStateToState(connectionState);
                throw new QUALALIAInvalidStateException("ConnectionInfo", null, "MobileCore.Disconnect", connectionInfoState, "Connected");
            }
            long reqId;
            bool success = this.mobileDeviceAccess.Disconnect(out reqId);
            if (!success)
            {
                this.logger.Log(TraceLevel.Warning, "Disconnect(): error => SDK call was not success");
                return Int64.MaxValue;
            }
            this.logger.Log(TraceLevel.Info, "Disconnect(): success => requestId={0}", reqId.ToString());
            return reqId;
        }

        /// <summary>
        /// Disconnect failures reach reporting on a pool thread, so the caller is not held up.
        /// </summary>
        private void AsyncInvokeConnectionBreakingFailed()
        {
            ThreadPool.QueueUserWorkItem(delegate
            {
                ReportingNotifier.NotifyReportingAboutDisconnectingFailed();
            });
        }

        /// <summary>
        /// The tick count is taken first, so it reflects when the disconnect was seen. Only a None
        /// reason is derived. For a requested disconnect whose stored reason has none of bits 0-3
        /// set, the phase is kept and Opcode_Normal is added; otherwise the stored disconnectReason
        /// is used as it is. Any other reason passes through unchanged.
        /// </summary>
        internal void TriggerDisconnected(long requestId, L0DisconnectReason reason)
        {
            long currentTickCount = TickProvider.GetTickCount();
            try
            {
                bool disconnectWasRequested = requestId == this.requestIdDisconnect;
                if (reason == L0DisconnectReason.None)
                {
                    if (disconnectWasRequested && !this.IsOpcodeReason(this.disconnectReason))
                    {
                        reason = this.disconnectReason;
                        reason &= AndMaskForPhase;
                        reason |= L0DisconnectReason.Opcode_Normal;
                        this.logger.Log(
                            TraceLevel.Verbose, "OnConnectionBroken reason {0} -> {1}",
                            this.disconnectReason.ToString(), reason.ToString());
                    }
                    else
                    {
                        reason = this.disconnectReason;
                    }
                }
                ReportingNotifier.NotifyReportingAboutDisconnected(currentTickCount, reason);
            }
            catch (Exception exception)
            {
                this.logger.Log(TraceLevel.Error, exception);
            }
        }

        /// <summary>
        /// Example: a reason with only phase bits set returns false, while any of bits 0-3 set
        /// returns true.
        /// </summary>
        private bool IsOpcodeReason(L0DisconnectReason reason)
        {
            bool result = (reason & OpcodeReason) != 0;
            return result;
        }

        #endregion

        #region Sim Pin and Device Pin

        /// <summary>
        /// The PIN-related event subscriptions are held by simCore, which raises them.
        /// </summary>
        public event Action<bool> ChangingPinFinished
        {
            add
            {
                this.simCore.ChangingPinFinished += value;
            }
            remove
            {
                this.simCore.ChangingPinFinished -= value;
            }
        }

        public event Action<bool> TogglingPinRequestFinished
        {
            add
            {
                this.simCore.TogglingPinRequestFinished += value;
            }
            remove
            {
                this.simCore.TogglingPinRequestFinished -= value;
            }
        }

        public event MisaliaAction EnteringPinOrPukFinished
        {
            add
            {
                this.simCore.EnteringPinOrPukFinished += value;
            }
            remove
            {
                this.simCore.EnteringPinOrPukFinished -= value;
            }
        }

        /// <summary>
        /// Read under informationLock, like DeviceStatus.
        /// </summary>
        public L1SimStatus SimStatus
        {
            get
            {
                L1SimStatus simStatus;
                lock (this.informationLock)
                {
                    simStatus = this.simCore.SimStatus;
                }
                
                return simStatus;
            }
        }

        #region SimPin-Getter

        /// <summary>
        /// Returns null when the device check fails or on exception. The changing, toggling and
        /// enabled values are filled only when the PIN is enabled; otherwise they keep
        /// MobileSimPinOptions defaults. The variable togglingPinIsAllowed receives the first
        /// output of the private toggle check (its pinIsEnabled), and that value becomes
        /// PinIsEnabled.
        /// </summary>
        public IL2MobileSimPinOptions GetPinOptions(Guid deviceId)
        {
            MobileSimPinOptions pinOptions;
            bool pinIsSaved;
            bool pinIsEnabled;
            int remainingPinAttempts;
            bool changingPinIsAllowed;
            bool togglingPinIsAllowed;
            try
            {
                pinOptions = new MobileSimPinOptions();
                bool result;
                lock (this.informationLock)
                {
                    result = this.sdkAndDeviceCore.GetDevicePinIsSavedAndIsCurrent(
                        "MobileCore.GetPinOptions", deviceId, out pinIsSaved, out pinIsEnabled);
                    if (result)
                    {
                        pinOptions.SavingPinIsAllowed = this.sdkAndDeviceCore.SavingPinIsAllowed;
                        pinOptions.PinIsSaved = pinIsSaved;
                        if (pinIsEnabled)
                        {
                            pinOptions.ChangingPinIsAllowed = this.IsChangingPinAllowed(out remainingPinAttempts, out changingPinIsAllowed);
                            pinOptions.TogglingPinIsAllowed = this.IsTogglingPinAllowed(out togglingPinIsAllowed, out remainingPinAttempts, out changingPinIsAllowed);
                            pinOptions.PinIsEnabled = togglingPinIsAllowed;
                        }
                    }
                }
                return result ? pinOptions : null;
            }
            catch (Exception exception)
            {
                this.logger.Log(TraceLevel.Error, exception);
                return null;
            }
        }

        /// <summary>
        /// The overload with an id names the device; the one without an id leaves the device choice
        /// to sdkAndDeviceCore.
        /// </summary>
        public void SetSavePinOption(Guid deviceId, bool pinShouldBeSaved)
        {
            try
            {
                this.sdkAndDeviceCore.SetSavePinOption(deviceId, pinShouldBeSaved);
            }
            catch (Exception exception)
            {
                this.logger.Log(TraceLevel.Error, exception);
            }
        }

        public void SetSavePinOption(bool pinShouldBeSaved)
        {
            try
            {
                this.sdkAndDeviceCore.SetSavePinOption(pinShouldBeSaved);
            }
            catch (Exception exception)
            {
                this.logger.Log(TraceLevel.Error, exception);
            }
        }

        #endregion

        #region SimPin-Checker

        /// <summary>
        /// Drops the in-progress output. On exception it reports -1 attempts and not allowed.
        /// </summary>
        public bool IsChangingPinAllowed(Guid deviceId, out int remainingPinAttempts)
        {
            try
            {
                bool pinIsAlreadyBeingChanged;
                return this.IsChangingPinAllowed(deviceId, out remainingPinAttempts,
                    out pinIsAlreadyBeingChanged);
            }
            catch (Exception exception)
            {
                this.logger.Log(TraceLevel.Error, exception);
                remainingPinAttempts = -1;
                return false;
            }
        }

        /// <summary>
        /// Only the current device qualifies; any other id returns false with -1 attempts.
        /// </summary>
        internal bool IsChangingPinAllowed(Guid deviceId, out int remainingPinAttempts, out bool pinIsAlreadyBeingChanged)
        {
            remainingPinAttempts = -1;
            pinIsAlreadyBeingChanged = false;
            lock (this.informationLock)
            {
                bool deviceIsCurrent = this.sdkAndDeviceCore.IsCurrentDevice("MobileCore.IsChangingPinAllowed", deviceId);
                if (!deviceIsCurrent)
                {
                    return false;
                }
                bool result = this.IsChangingPinAllowed(out remainingPinAttempts, out pinIsAlreadyBeingChanged);
                return result;
            }
        }

        /// <remarks>
        ///     Must be called inside <c>lock (this.informationLock)</c>
        /// </remarks>
        private bool IsChangingPinAllowed(out int remainingPinAttempts, out bool pinIsAlreadyBeingChanged)
        {
            // Checks run in the order device active, simCore permission, no active connection, and
            // the first failure decides. Attempts come from simCore and stay set even when the
            // connection check then fails.
            remainingPinAttempts = -1;
            pinIsAlreadyBeingChanged = false;
            bool deviceIsActive = this.sdkAndDeviceCore.DeviceIsActive;
            if (!deviceIsActive)
            {
                this.logger.Log(TraceLevel.Warning, "{0}: not allowed, because device is not active", "MobileCore.IsChangingPinAllowed");
                return false;
            }
            bool result = this.simCore.IsChangingPinAllowed(out remainingPinAttempts, out pinIsAlreadyBeingChanged);
            if (!result)
            {
                return false;
            }
            result = !this.networkAndConnectionCore.ConnectionIsActive;
            if (!result)
            {
                this.logger.Log(TraceLevel.Warning, "{0}: not allowed, because connection is active",
                    "MobileCore.IsChangingPinAllowed");
            }
            
            return result;
        }

        /// <summary>
        /// Drops the in-progress output. On exception every output becomes false, or -1 for
        /// attempts.
        /// </summary>
        public bool IsTogglingPinAllowed(Guid deviceId, out bool pinIsEnabled, out int remainingPinAttempts, out bool savingPinIsAllowed, out bool pinIsSaved)
        {
            try
            {
                bool pinIsAlreadyBeingToggled;
                return this.IsTogglingPinAllowed(deviceId, out pinIsEnabled, out remainingPinAttempts, out pinIsAlreadyBeingToggled,
                    out savingPinIsAllowed, out pinIsSaved);
            }
            catch (Exception exception)
            {
                this.logger.Log(TraceLevel.Error, exception);
                pinIsEnabled = false;
                remainingPinAttempts = -1;
                savingPinIsAllowed = false;
                pinIsSaved = false;
                return false;
            }
        }

        /// <summary>
        /// GetCurrentDevicePinIsSaved both checks the device and supplies pinIsSaved.
        /// savingPinIsAllowed is set only after all checks pass; on any earlier failure it stays
        /// false.
        /// </summary>
        internal bool IsTogglingPinAllowed(Guid deviceId, out bool pinIsEnabled, out int remainingPinAttempts, out bool pinIsAlreadyBeingToggled, out bool savingPinIsAllowed, out bool pinIsSaved)
        {
            pinIsEnabled = false;
            remainingPinAttempts = -1;
            pinIsAlreadyBeingToggled = false;
            savingPinIsAllowed = false;
            lock (this.informationLock)
            {
                bool result = this.sdkAndDeviceCore.GetCurrentDevicePinIsSaved("MobileCore.IsTogglingPinAllowed",
                    deviceId, out pinIsSaved);
                if (!result)
                {
                    return false;
                }
                result = this.IsTogglingPinAllowed(out pinIsEnabled, out remainingPinAttempts,
                    out pinIsAlreadyBeingToggled);
                if (!result)
                {
                    return false;
                }
                savingPinIsAllowed = this.sdkAndDeviceCore.SavingPinIsAllowed;
                return true;
            }
        }

        /// <remarks>
        ///     Must be called inside <c>lock (this.informationLock)</c>
        /// </remarks>
        private bool IsTogglingPinAllowed(out bool pinIsEnabled, out int remainingPinAttempts,
            out bool pinIsAlreadyBeingToggled)
        {
            pinIsEnabled = false;
            remainingPinAttempts = -1;
            pinIsAlreadyBeingToggled = false;
            // Same order as the change-PIN check: device active, simCore permission, no active
            // connection.
            bool deviceIsActive = this.sdkAndDeviceCore.DeviceIsActive;
            if (!deviceIsActive)
            {
                this.logger.Log(TraceLevel.Warning, "{0}: not allowed, because device is not active", "MobileCore.IsTogglingPinAllowed");
                return false;
            }
            bool result = this.simCore.IsTogglingPinAllowed(out pinIsEnabled, out remainingPinAttempts,
                out pinIsAlreadyBeingToggled);
            if (!result)
            {
                return false;
            }
            result = !this.networkAndConnectionCore.ConnectionIsActive;
            if (!result)
            {
                this.logger.Log(TraceLevel.Warning, "{0}: not allowed, because connection is active",
                    "MobileCore.IsTogglingPinAllowed");
            }
            return result;
        }

        /// <summary>
        /// Drops the in-progress output. On exception all outputs become false, or -1 for attempts.
        /// </summary>
        public bool IsEnteringPinAllowed(out int remainingPinAttempts, out bool enteringSavedPinIsAllowed, out bool savingPinIsAllowed, out bool pinIsSaved)
        {
            try
            {
                bool pinIsAlreadyBeingEntered;
                return this.IsEnteringPinAllowed(out remainingPinAttempts, out pinIsAlreadyBeingEntered,
                    out enteringSavedPinIsAllowed, out savingPinIsAllowed, out pinIsSaved);
            }
            catch (Exception exception)
            {
                this.logger.Log(TraceLevel.Error, exception);
                remainingPinAttempts = -1;
                enteringSavedPinIsAllowed = false;
                savingPinIsAllowed = false;
                pinIsSaved = false;
                return false;
            }
        }

        /// <summary>
        /// Needs a current device, which also supplies the saved flag and the stored internal PIN,
        /// and an active device. Entering the saved PIN stays allowed only if simCore allows it,
        /// saving is allowed, the PIN is marked saved and the stored code is not empty. Example:
        /// saved flag true with an empty stored code turns it off. This check has no connection
        /// test.
        /// </summary>
        internal bool IsEnteringPinAllowed(out int remainingPinAttempts, out bool pinIsAlreadyBeingEntered, out bool enteringSavedPinIsAllowed, out bool savingPinIsAllowed, out bool pinIsSaved)
        {
            remainingPinAttempts = -1;
            pinIsAlreadyBeingEntered = false;
            enteringSavedPinIsAllowed = false;
            savingPinIsAllowed = false;
            string internalPinCode;
            lock (this.informationLock)
            {
                bool result = this.sdkAndDeviceCore.GetCurrentDevicePinIsSavedAndInternalPinCode(out pinIsSaved, out internalPinCode);
                if (!result)
                {
                    this.logger.Log(TraceLevel.Warning, "{0}: There is no current device.", "MobileCore.IsEnteringPinAllowed");
                    return false;
                }
                result = this.sdkAndDeviceCore.DeviceIsActive;
                if (!result)
                {
                    this.logger.Log(TraceLevel.Warning, "{0}: not allowed, because device is not active", "MobileCore.IsEnteringPinAllowed");
                    return false;
                }

                result = this.simCore.IsEnteringPinAllowed(out remainingPinAttempts, out pinIsAlreadyBeingEntered, out enteringSavedPinIsAllowed);
                if (!result)
                {
                    return false;
                }
                savingPinIsAllowed = this.sdkAndDeviceCore.SavingPinIsAllowed;
                if (enteringSavedPinIsAllowed)
                {
                    enteringSavedPinIsAllowed = (savingPinIsAllowed && pinIsSaved == true &&
                                                 !string.IsNullOrEmpty(internalPinCode));
                }
                return true;
            }
        }

        /// <summary>
        /// Drops the in-progress output; on exception it reports -1 attempts.
        /// </summary>
        public bool IsEnteringPukAllowed(out int remainingPukAttempts)
        {
            try
            {
                bool pukIsAlreadyBeingEntered;
                return this.IsEnteringPukAllowed(out remainingPukAttempts, out pukIsAlreadyBeingEntered);
            }
            catch (Exception exception)
            {
                this.logger.Log(TraceLevel.Error, exception);
                remainingPukAttempts = -1;
                return false;
            }
        }

        /// <summary>
        /// Needs a current, active device; simCore then decides and supplies the remaining
        /// attempts.
        /// </summary>
        internal bool IsEnteringPukAllowed(out int remainingPukAttempts, out bool pukIsAlreadyBeingEntered)
        {
            remainingPukAttempts = -1;
            pukIsAlreadyBeingEntered = false;
            lock (this.informationLock)
            {
                bool result = this.sdkAndDeviceCore.CurrentDeviceExists();
                if (!result)
                {
                    this.logger.Log(TraceLevel.Warning, "{0}: There is no current device.", "MobileCore.IsEnteringPukAllowed");
                    return false;
                }
                result = this.sdkAndDeviceCore.DeviceIsActive;
                if (!result)
                {
                    this.logger.Log(TraceLevel.Warning, "{0}: not allowed, because device is not active", "MobileCore.IsEnteringPukAllowed");
                    return false;
                }
                result = this.simCore.IsEnteringPukAllowed(out remainingPukAttempts, out pukIsAlreadyBeingEntered);
                return result;
            }
        }

        #endregion

        #region SimPin-Function

        /// <summary>
        /// This overload passes the given id straight to simCore without taking informationLock.
        /// </summary>
        public void ChangePin(Guid deviceId, string oldPin, string newPin)
        {
            try
            {
                this.simCore.ChangePin(deviceId, oldPin, newPin);
            }
            catch (Exception exception)
            {
                this.logger.Log(TraceLevel.Error, exception);
            }
        }

        /// <summary>
        /// Looks up the current device and calls simCore while still holding informationLock, so
        /// the id cannot change in between.
        /// </summary>
        public void ChangePin(string oldPin, string newPin)
        {
            try
            {
                Guid deviceId;
                bool result;
                lock (this.informationLock)
                {
                    result = this.sdkAndDeviceCore.GetCurrentDeviceId(out deviceId);
                    if (!result)
                    {
                        this.logger.Log(TraceLevel.Warning, "{0}: There is no current device.", "MobileCore.ChangePin");
                        return;
                    }
                    this.simCore.ChangePin(deviceId, oldPin, newPin);
                }
            }
            catch (Exception exception)
            {
                this.logger.Log(TraceLevel.Error, exception);
            }
        }

        /// <summary>
        /// The id overload goes straight to simCore; the one below resolves the current device
        /// under the lock first.
        /// </summary>
        public void TogglePinRequest(Guid deviceId, string pin, bool pinShouldBeEnabled)
        {
            try
            {
                this.simCore.TogglePinRequest(deviceId, pin, pinShouldBeEnabled);
            }
            catch (Exception exception)
            {
                this.logger.Log(TraceLevel.Error, exception);
            }
        }

        public void TogglePinRequest(string pin, bool pinShouldBeEnabled)
        {
            try
            {
                Guid deviceId;
                bool result;
                lock (this.informationLock)
                {
                    result = this.sdkAndDeviceCore.GetCurrentDeviceId(out deviceId);
                    if (!result)
                    {
                        this.logger.Log(TraceLevel.Warning, "{0}: There is no current device.", "MobileCore.TogglePinRequest");
                        return;
                    }
                    this.simCore.TogglePinRequest(deviceId, pin, pinShouldBeEnabled);
                }
            }
            catch (Exception exception)
            {
                this.logger.Log(TraceLevel.Error, exception);
            }
        }

        /// <summary>
        /// Uses the current device's stored internal PIN and passes the same flags as EnterPin(pin,
        /// true).
        /// </summary>
        public void EnterPin()
        {
            try
            {
                string internalPinCode;
                bool result;
                lock (this.informationLock)
                {
                    result = this.sdkAndDeviceCore.GetCurrentDeviceInternalPinCode(out internalPinCode);
                    if (!result)
                    {
                        this.logger.Log(TraceLevel.Warning, "{0}: There is no current device.",  "MobileCore.EnterPin");
                        return;
                    }
                    this.simCore.EnterPin(internalPinCode, true, true);
                }
            }
            catch (Exception exception)
            {
                this.logger.Log(TraceLevel.Error, exception);
            }
        }

        /// <summary>
        /// The third flag follows the caller's choice to save the PIN.
        /// </summary>
        public void EnterPin(string pin, bool pinShouldBeSaved)
        {
            try
            {
                this.simCore.EnterPin(pin, true, pinShouldBeSaved);
            }
            catch (Exception exception)
            {
                this.logger.Log(TraceLevel.Error, exception);
            }
        }

        /// <summary>
        /// Passes false for both flags, unlike the other two overloads.
        /// </summary>
        public void EnterPin(string pin)
        {
            try
            {
                this.simCore.EnterPin(pin, false, false);
            }
            catch (Exception exception)
            {
                this.logger.Log(TraceLevel.Error, exception);
            }
        }

        /// <summary>
        /// The PUK and new PIN go to simCore; the result arrives through OnEnteringPukFinished.
        /// </summary>
        public void EnterPuk(string puk, string newPin)
        {
            try
            {
                this.simCore.EnterPuk(puk, newPin);
            }
            catch (Exception exception)
            {
                this.logger.Log(TraceLevel.Error, exception);
            }
        }

        #endregion

        #endregion

        #region Select Radio Access Technology

        /// <summary>
        /// Query results are raised by networkAndConnectionCore, which holds the subscriptions.
        /// </summary>
        public event Action<IEnumerable<Network>> QueryingAvailableNetworksFinished
        {
            add
            {
                this.networkAndConnectionCore.QueryingAvailableNetworksFinished += value;
            }
            remove
            {
                this.networkAndConnectionCore.QueryingAvailableNetworksFinished -= value;
            }
        }

        #region IsSettingCurrentRatPreferenceAllowed

        /// <summary>
        /// Both checks run within one hold of informationLock. Setting is allowed without the SDK
        /// when the device is current and its SIM is not accessible. Otherwise the SDK path
        /// requires the device to be current and active, the SIM accessible, and
        /// networkAndConnectionCore to agree. On exception it returns false.
        /// </summary>
        public bool IsSettingCurrentRatPreferenceAllowed(Guid deviceId)
        {
            try
            {
                bool result;
                lock (this.informationLock)
                {
                    result = this.IsSettingCurrentRatPreferenceAllowedWithoutSdk(deviceId);
                    if (result)
                    {
                        return true;
                    }
                    return this.IsSettingCurrentRatPreferenceAllowedWithSdk(deviceId);
                }
            }
            catch (Exception exception)
            {
                this.logger.Log(TraceLevel.Error, exception);
                return false;
            }
        }

        /// <remarks>
        ///     Must be called inside <c>lock (this.informationLock)</c>
        /// </remarks>
        internal bool IsSettingCurrentRatPreferenceAllowedWithoutSdk(Guid deviceId)
        {
            // The device-current check repeats in the SDK path, because that path can also be
            // reached on its own.
            bool deviceIsCurrent = this.sdkAndDeviceCore.IsCurrentDevice("MobileCore.IsSettingCurrentRatPreferenceAllowedWithoutSdk", deviceId);
            if (!deviceIsCurrent)
            {
                return false;
            }
            bool result = !this.simCore.SimIsAccessible;
            return result;
        }

        /// <remarks>
        ///     Must be called inside <c>lock (this.informationLock)</c>
        /// </remarks>
        internal bool IsSettingCurrentRatPreferenceAllowedWithSdk(Guid deviceId)
        {
            bool deviceIsCurrent = this.sdkAndDeviceCore.IsCurrentDevice("MobileCore.IsSettingCurrentRatPreferenceAllowedWithSdk", deviceId);
            if (!deviceIsCurrent)
            {
                return false;
            }
            bool result = this.sdkAndDeviceCore.DeviceIsActive;
            if (!result)
            {
                this.logger.Log(TraceLevel.Warning, "{0}: not allowed, because device is not active", "MobileCore.IsSettingCurrentRatPreferenceAllowedWithSdk");
                return false;
            }
            result = this.simCore.SimIsAccessible;
            if (!result)
            {
                this.logger.Log(TraceLevel.Warning, "{0}: not allowed, because SIM is not accessible",
                    "MobileCore.IsSettingCurrentRatPreferenceAllowedWithSdk");
                return false;
            }
            result = this.networkAndConnectionCore.IsSettingCurrentRatPreferenceAllowed();
            return result;
        }

        #endregion

        #region IsStartingQanAllowed

        /// <summary>
        /// Drops the already-querying output and returns false on exception.
        /// </summary>
        public bool IsStartingQanAllowed()
        {
            try
            {
                bool availableNetworksAreAlreadyBeingQueried;
                return this.IsStartingQanAllowed(out availableNetworksAreAlreadyBeingQueried);
            }
            catch (Exception exception)
            {
                this.logger.Log(TraceLevel.Error, exception);
                return false;
            }
        }

        /// <summary>
        /// Checks run in the order current device, device active, SIM accessible, then
        /// networkAndConnectionCore. The last also reports whether a query is already running.
        /// </summary>
        internal bool IsStartingQanAllowed(out bool availableNetworksAreAlreadyBeingQueried)
        {
            availableNetworksAreAlreadyBeingQueried = false;
            lock (this.informationLock)
            {
                bool result = this.sdkAndDeviceCore.CurrentDeviceExists();
                if (!result)
                {
                    this.logger.Log(TraceLevel.Warning, "{0}: There is no current device.", "MobileCore.IsStartingQanAllowed");
                    return false;
                }
                result = this.sdkAndDeviceCore.DeviceIsActive;
                if (!result)
                {
                    this.logger.Log(TraceLevel.Warning, "{0}: not allowed, because device is not active", "MobileCore.IsStartingQanAllowed");
                    return false;
                }
                result = this.simCore.SimIsAccessible;
                if (!result)
                {
                    this.logger.Log(TraceLevel.Warning, "{0}: not allowed, because SIM is not accessible",
                        "MobileCore.IsStartingQanAllowed");
                    return false;
                }

                result = this.networkAndConnectionCore.IsStartingQanAllowed(out availableNetworksAreAlreadyBeingQueried);
                return result;
            }
        }

        #endregion

        #region IsSelectingOperatorAllowed

        /// <summary>
        /// Same checks as starting a query. On exception the output is reset to false and false is
        /// returned.
        /// </summary>
        internal bool IsSelectingOperatorManuallyAllowed(out bool operatorIsAlreadyBeingSelectedManually)
        {
            try
            {
                operatorIsAlreadyBeingSelectedManually = false;
                lock (this.informationLock)
                {
                    bool result = this.sdkAndDeviceCore.CurrentDeviceExists();
                    if (!result)
                    {
                        this.logger.Log(TraceLevel.Warning, "{0}: There is no current device.", "MobileCore.IsSelectingOperatorManuallyAllowed");
                        return false;
                    }
                    result = this.sdkAndDeviceCore.DeviceIsActive;
                    if (!result)
                    {
                        this.logger.Log(TraceLevel.Warning, "{0}: not allowed, because device is not active", "MobileCore.IsSelectingOperatorManuallyAllowed");
                        return false;
                    }
                    result = this.simCore.SimIsAccessible;
                    if (!result)
                    {
                        this.logger.Log(TraceLevel.Warning, "{0}: not allowed, because SIM is not accessible",
                            "MobileCore.IsSelectingOperatorManuallyAllowed");
                        return false;
                    }
                    result = this.networkAndConnectionCore.IsSelectingOperatorManuallyAllowed(out operatorIsAlreadyBeingSelectedManually);
                    return result;
                }
            }
            catch (Exception exception)
            {
                this.logger.Log(TraceLevel.Error, exception);
                operatorIsAlreadyBeingSelectedManually = false;
                return false;
            }
        }

        /// <summary>
        /// Same device and SIM checks, with the final word given to networkAndConnectionCore.
        /// </summary>
        internal bool IsSelectingOperatorAutomaticallyAllowed()
        {
            try
            {
                lock (this.informationLock)
                {
                    bool result = this.sdkAndDeviceCore.CurrentDeviceExists();
                    if (!result)
                    {
                        this.logger.Log(TraceLevel.Warning, "{0}: There is no current device.", "MobileCore.IsSelectingOperatorAutomaticallyAllowed");
                        return false;
                    }
                    result = this.sdkAndDeviceCore.DeviceIsActive;
                    if (!result)
                    {
                        this.logger.Log(TraceLevel.Warning, "{0}: not allowed, because device is not active", "MobileCore.IsSelectingOperatorAutomaticallyAllowed");
                        return false;
                    }
                    result = this.simCore.SimIsAccessible;
                    if (!result)
                    {
                        this.logger.Log(TraceLevel.Warning, "{0}: not allowed, because SIM is not accessible",
                            "MobileCore.IsSelectingOperatorAutomaticallyAllowed");
                        return false;
                    }
                    result = this.networkAndConnectionCore.IsSelectingOperatorAutomaticallyAllowed();
                    return result;
                }
            }
            catch (Exception exception)
            {
                this.logger.Log(TraceLevel.Error, exception);
                return false;
            }
        }

        #endregion

        #region SetCurrentRatPreference

        /// <summary>
        /// On exception it returns no supported preferences (0).
        /// </summary>
        public PreferredWanConnection GetSupportedRatPreferences()
        {
            try
            {
                return this.sdkAndDeviceCore.GetSupportedRatPreferences();
            }
            catch (Exception exception)
            {
                this.logger.Log(TraceLevel.Error, exception);
                return (PreferredWanConnection)0;
            }
        }

        /// <summary>
        /// Both overloads hand the preference to sdkAndDeviceCore; the completion arrives through
        /// OnSelectingRatPreferenceFinished.
        /// </summary>
        public void SetCurrentRatPreference(Guid deviceId, PreferredWanConnection ratPreference)
        {
            try
            {
                this.sdkAndDeviceCore.SetCurrentRatPreference(deviceId, ratPreference);
            }
            catch (Exception exception)
            {
                this.logger.Log(TraceLevel.Error, exception);
            }
        }

        public void SetCurrentRatPreference(PreferredWanConnection ratPreference)
        {
            try
            {
                this.sdkAndDeviceCore.SetCurrentRatPreference(ratPreference);
            }
            catch (Exception exception)
            {
                this.logger.Log(TraceLevel.Error, exception);
            }
        }

        #endregion

        #region Qan

        /// <summary>
        /// Starts a query in networkAndConnectionCore. Results come back through
        /// QueryingAvailableNetworksFinished, and errors here are only logged.
        /// </summary>
        public void QueryAvailableNetworks()
        {
            try
            {
                this.networkAndConnectionCore.QueryAvailableNetworks();
            }
            catch (Exception exception)
            {
                this.logger.Log(TraceLevel.Error, exception);
            }
        }

        public void StopQueryingAvailableNetworks()
        {
            try
            {
                this.networkAndConnectionCore.StopQueryingAvailableNetworks();
            }
            catch (Exception exception)
            {
                this.logger.Log(TraceLevel.Error, exception);
            }
        }

        /// <summary>
        /// The operator is given by its PLMN number together with a radio access technology
        /// preference.
        /// </summary>
        public void SelectOperatorManually(int plmn, PreferredWanConnection ratPreference)
        {
            try
            {
                this.networkAndConnectionCore.SelectOperatorManually(plmn, ratPreference);
            }
            catch (Exception exception)
            {
                this.logger.Log(TraceLevel.Error, exception);
            }
        }

        public void SelectOperatorAutomatically()
        {
            try
            {
                this.networkAndConnectionCore.SelectOperatorAutomatically();
            }
            catch (Exception exception)
            {
                this.logger.Log(TraceLevel.Error, exception);
            }
        }
		#endregion

		#endregion

		#region Profile

        /// <summary>
        /// Profile events and the profile list are passed straight through to mobileDeviceAccess.
        /// </summary>
        public event MisaliaAction CurrentProfileChangedInDeviceAccess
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

        public event MisaliaAction AvailableProfilesChangedInDeviceAccess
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

        public void GetAvailableProfilesInDeviceAccess(IList<IL1MobileProfile> profiles)
        {
            this.mobileDeviceAccess.GetAvailableProfiles(profiles);
        }

        #endregion

        #region Some minor events and properties

        /// <summary>
        /// Raised once per unlock from UpdateNetworkIsFoundAfterUnlockingSim.
        /// </summary>
        public event MisaliaAction FirstNetworkAvailable;

        /// <summary>
        /// Subscribing here adds to mobileDeviceAccess, next to this class's own OnInfoChanged
        /// subscription.
        /// </summary>
        public event Action<L1MobileDeviceAccessChange> InfoChangedInDeviceAccess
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

        public event Action<MobileConState> OnMobileConStateChange
        {
            add
            {
                this.mobileCoreOnJalnetia.OnMobileConStateChange += value;
            }
            remove
            {
                this.mobileCoreOnJalnetia.OnMobileConStateChange -= value;
            }
        }

        /// <summary>
        /// Raised synchronously with the SIM-accessible time and tick counts when the first network
        /// appears.
        /// </summary>
        public event Action<NetworkAvailableData> NetworkAvailable;

        /// <summary>
        /// Raised when a connect fails or no current device exists at connect time.
        /// </summary>
        public event MisaliaAction AbcErrorOnConnect;

        #region Some minor properties

        /// <summary>
        /// Taken from BaseDeviceHandling rather than from sdkAndDeviceCore.
        /// </summary>
        public WanDevice CurrentDevice
        {
            get
            {
                return BaseDeviceHandling.CurrentalvoZoDevice;
            }
        }

        public SimCard CurrentSim
        {
            get
            {
                return this.simCore.CurrentSim;
            }
        }

        /// <summary>
        /// These read straight from mobileDeviceAccess without informationLock, unlike DeviceStatus
        /// and SimStatus.
        /// </summary>
        public IL1MobileDeviceInfo DeviceInfoInDeviceAccess
        {
            get
            {
                return this.mobileDeviceAccess.DeviceInfo;
            }
        }

        public IL1MobileNetworkInfo NetworkInfoInDeviceAccess
        {
            get
            {
                return this.mobileDeviceAccess.NetworkInfo;
            }
        }

        public IL1MobileConnectionInfo ConnectionInfoInDeviceAccess
        {
            get
            {
                return this.mobileDeviceAccess.ConnectionInfo;
            }
        }

        public IL1MobileProfile ProfileInfoInDeviceAccess
        {
            get
            {
                return this.mobileDeviceAccess.ProfileInfo;
            }
        }

        #endregion

        #region Wans/Sims

        public void GetDevices(bool cloned, IList<WanDevice> devices)
        {
            BaseDeviceHandling.GetalvoZoDevices(cloned, devices);
        }

        /// <summary>
        /// Gives each GUI mobile device's position in the sequence as the Index of the WanDevice
        /// with the same Id, from a list fetched with cloned set to true. Non-mobile entries still
        /// use up a position. Example: [mobile A, other, mobile B] gives A index 0 and B index 2.
        /// Only when the settings accept the new indices does UpdateIndices run.
        /// </summary>
        public void UpdateMobileSequence(IEnumerable<IGuiDevice> mobileDevices)
        {
            IList<WanDevice> actualMobileDevices = new List<WanDevice>();
            this.GetDevices(true, actualMobileDevices);

            int index = 0;
            foreach (IGuiDevice device in mobileDevices)
            {
                var mobileDevice = device as IGuiMobileDevice;
                if (mobileDevice == null)
                {
                    index += 1;
                    continue;
                }
                foreach (WanDevice wanDevice in actualMobileDevices)
                {
                    if (!mobileDevice.Id.Equals(wanDevice.Id))
                    {
                        continue;
                    }
                    wanDevice.Index = index;
                    break;
                }
                index += 1;
            }
            bool result = MisaliaSettings.Profile.Wans.UpdateIndices(actualMobileDevices);
            if (!result)
            {
                return;
            }
            this.UpdateIndices();
        }

        /// <summary>
        ///     Returns a <see cref="IGuiMobileDevice" /> object that represents the specified device.
        /// </summary>
        /// <returns><see cref="IGuiMobileDevice" /></returns>
        public IGuiMobileDevice GetDevice(WanDevice mobileDevice)
        {
            // The name falls back to the device Name when Model is null or empty.
            return new CoreMobileDevice(this) {DeviceType = mobileDevice.Type, Name = (string.IsNullOrEmpty(mobileDevice.Model) ? mobileDevice.Name : mobileDevice.Model), IsCurrent = mobileDevice.IsCurrent, Status = mobileDevice.ActivityStatus, SupportedConnectionPreferences = mobileDevice.SuppConnPrefs, Connectivity = mobileDevice.Connectivity, Id = mobileDevice.Id, PreferredConnection = mobileDevice.PreferredConnection};
        }

        /// <summary>
        ///     Fills the given list with <see cref="IGuiMobileDevice" /> objects that represent the current internal list of
        ///     devices.
        /// </summary>
        /// <param name="mobileDevices">Receives the list of devices.</param>
        public void GetDevices(IList<IGuiMobileDevice> mobileDevices)
        {
            // A null list throws. The list is cleared, then refilled from devices fetched with
            // cloned set to true.
            if (mobileDevices == null)
            {
                throw new ArgumentNullException("mobileDevices");
            }
            mobileDevices.Clear();
            IList<WanDevice> devices = new List<WanDevice>();
            this.GetDevices(true, devices);
            foreach (WanDevice device in devices)
            {
                IGuiMobileDevice mobileDevice = this.GetDevice(device);
                mobileDevices.Add(mobileDevice);
            }
        }

        /// <summary>
        /// A null list throws. The list is cleared first and stays empty when the settings have no
        /// SIM list or the cloned copy comes back null.
        /// </summary>
        public void GetSims(bool cloned, IList<SimCard> sims)
        {
            if (sims == null)
            {
                throw new ArgumentNullException("sims");
            }
            sims.Clear();
            SimCards databaseSimList = MisaliaSettings.Profile.Sims;
            if (databaseSimList == null)
            {
                return;
            }
            if (cloned)
            {
                databaseSimList = databaseSimList.ReadCloned();
                if (databaseSimList == null)
                {
                    return;
                }
            }
            databaseSimList.GetSims(sims);
        }

        #endregion

        #region Misc

        /// <summary>
        /// The SDK is prepared through providerSelector before sdkAndDeviceCore starts up.
        /// </summary>
        public void Startup()
        {
            this.providerSelector.PrepareSdkBeforeFirstStart();
            this.sdkAndDeviceCore.Startup();
        }

        /// <summary>
        /// Shutdown only stops the SDK through sdkAndDeviceCore.
        /// </summary>
        public void Shutdown()
        {
            this.sdkAndDeviceCore.StopSdk();
        }

        #endregion

        #endregion

        #endregion

        #endregion

        #region IL2QualaliaTestableMobileCore Members


        public event Action<ProviderStatusChangeData> ProviderStatusConfirmed;

        public void SetProviderStatus(ProviderStatusData status)
        {
        }

        /// <summary>
        /// Returns a new status with state Unknown and an empty Guid on each call.
        /// </summary>
        public ProviderStatusData GetProviderStatus()
        {
            ProviderStatusData status = new ProviderStatusData(ProviderState.Unknown, Guid.Empty);
            return status;
        }

        #endregion

        #region BusinessLogic internal

        /// <summary>
        /// Checks all eight dependencies for null, then builds the object in order: logger and
        /// informationLock, the device lookup table, helpers that receive this, event
        /// subscriptions, and last the three helper cores. Helpers created here receive the
        /// instance while later fields are still unassigned.
        /// </summary>
        internal MobileCore(IL0DelegateHandler delegateHandler, IL0NetworkAdapterConfigHandlerInProcess adapterHandler, IL0ProcessToServiceCommunicator communicator, IL0DeviceLookupTableHandler deviceLookupTableHandler, IEnvironmentData environment, IL1MobileDeviceAccess mobileDeviceAccess,
            IL1MasterDeviceManager masterDeviceManager, IMbVisibility visibility)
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
            if (visibility == null)
            {
                throw new ArgumentNullException("visibility");
            }
            this.logger = LoggerProvider.GetKnownLogger(KnownLoggerType.Core, "MOBILE");

            this.informationLock = new object();

            this.delegateHandler = delegateHandler;
            this.adapterHandler = adapterHandler;
            this.communicator = communicator;
            this.deviceLookupTableHandler = deviceLookupTableHandler;
            this.environment = environment;
            this.mobileDeviceAccess = mobileDeviceAccess;
            this.masterDeviceManager = masterDeviceManager;
            this.visibility = visibility;

            bool deviceLookupTableIsLoaded = false;
            try
            {
                // An exception from loading is logged and treated like a failed load, which stops
                // construction with ApplicationException.
                deviceLookupTableIsLoaded = this.deviceLookupTableHandler.LoadDeviceLookupTable(out this.deviceLookupTable);
            }
            catch (Exception exception)
            {
                this.logger.Log(TraceLevel.Error, exception);
            }
            if (!deviceLookupTableIsLoaded)
            {
                throw new ApplicationException("We cannot run further without device lookup table!");
            }
            this.logger.Log(
                TraceLevel.Info, "We have just loaded device lookup table (version {0}), created on {1}.",
                this.deviceLookupTable.Version, this.deviceLookupTable.Timestamp);

            this.libraryAndDriverInfoContainer = new LibraryAndDriverInfoContainer(this);
            this.mobileCoreOnJalnetia = new MobileCoreOnJalnetia(this);

            this.connectLocker = new object();
            this.deviceDataSynchronizer = new DeviceDataSynchronizer(this);
            this.userPrioritizedDevices = new UserPrioritizedDevices(this);
            this.deviceAnalyzer = new PluggedDeviceAnalyzer(this);

            this.providerSelector = new ProviderSelector(this);
            this.mobileDeviceSelector = new MobileDeviceSelector(this);
            // Connects providerSelector's CheckDevices and RestartRequired to the device selector,
            // so both objects must exist before these lines.
            this.providerSelector.CheckDevices += this.mobileDeviceSelector.ProviderSelector_CheckDevices;
            this.providerSelector.RestartRequired += this.mobileDeviceSelector.ProviderSelector_RestartRequired;
            
            this.eventDataExceptions = new List<Exception>();
            this.disconnectReason = L0DisconnectReason.None;

            // From here the handlers above are attached to the settings, communicator, device
            // access and master device manager events.
            MisaliaSettings.Profile.Wans.PropertyChanged += this.OnWansPropertyChanged;
            this.communicator.UnblockingPinFinished += this.OnUnblockingPinFinished;
            this.mobileDeviceAccess.SoftwareEnablingOrDisablingDeviceFinished += this.OnSoftwareEnablingOrDisablingDeviceFinished;
            this.mobileDeviceAccess.ConnectingFailed += this.OnConnectingFailed;
            this.mobileDeviceAccess.DisconnectingFinished += this.OnDisconnectingFinished;
            this.mobileDeviceAccess.InfoChanged += this.OnInfoChanged;
            this.mobileDeviceAccess.ChangingPinFinished += this.OnChangingPinFinished;
            this.mobileDeviceAccess.TogglingPinRequestFinished += this.OnTogglingPinRequestFinished;
            this.mobileDeviceAccess.EnteringPinFinished += this.OnEnteringPinFinished;
            this.mobileDeviceAccess.EnteringPukFinished += this.OnEnteringPukFinished;
            this.mobileDeviceAccess.SdkChanged += this.OnSdkChanged;
            this.mobileDeviceAccess.SelectingDeviceFinished += this.OnSelectingDeviceFinished;
            this.mobileDeviceAccess.UnsolicitedOnStop += this.OnUnsolicitedOnStop;
            this.mobileDeviceAccess.QueryingAvailableNetworksFinished += this.OnQueryingAvailableNetworksFinished;
            this.mobileDeviceAccess.SelectingOperatorFinished += this.OnSelectingOperatorFinished;
            this.mobileDeviceAccess.SelectingRatPreferenceFinished += this.OnSelectingRatPreferenceFinished;
            this.masterDeviceManager.Changed += this.OnChanged;
            this.mobileDeviceAccess.SdkStartingFinished += this.OnSdkStartingFinished;
            this.mobileDeviceAccess.SdkStoppingFinished += this.OnSdkStoppingFinished;

            this.assembleNetworkString = new AssembleNetworkString();
            this.reportingNotifier = new ReportingNotifier(this);

            // The three helper cores are created after the subscriptions, each receiving this
            // instance.
            this.sdkAndDeviceCore = new SdkAndDeviceCore(this);
            this.simCore = new SimCore(this);
            this.networkAndConnectionCore = new NetworkAndConnectionCore(this);
            this.profileCore = new ProfileCore();

            this.currentEventType = EventType.NONE;            
            this.networkIsFoundAfterUnlockingSim = false;
            this.availableNetworksCollection = null;
            
            this.UpdateFutureState("MobileCore.ctor");
        }

        /// <summary>
        /// Device check is delegated to sdkAndDeviceCore.
        /// </summary>
        internal void CheckDevices()
        {
            this.sdkAndDeviceCore.CheckDevices();
        }

        /// <summary>
        /// The selector is activated before the library starts; StopCurrentLibrary deactivates it
        /// first and then stops the SDK.
        /// </summary>
        internal void StartCurrentLibrary()
        {
            this.mobileDeviceSelector.SetActive(true);
            this.providerSelector.StartCurrentLibrary();
        }

        internal void StopCurrentLibrary()
        {
            this.mobileDeviceSelector.SetActive(false);
            this.providerSelector.StopCurrentSdk();
        }

        internal void EnableOnStart()
        {
            this.sdkAndDeviceCore.EnableOnStart();
        }

        /// <summary>
        /// Device selection arguments pass unchanged to sdkAndDeviceCore.
        /// </summary>
        internal void SelectDevice(Guid uniqueId, string parentInstanceId, string adapterInstanceId, string libraryName,
            string comPort)
        {
            this.sdkAndDeviceCore.SelectDevice(uniqueId, parentInstanceId, adapterInstanceId, libraryName, comPort);
        }

        /// <summary>
        /// Exceptions queued during a previous SDK session are dropped before the SDK starts again.
        /// </summary>
        internal bool StartSdk()
        {
            lock (this.eventDataExceptions)
            {
                this.eventDataExceptions.Clear();
            }
            bool returnValue = this.sdkAndDeviceCore.StartSdk();
            return returnValue;
        }

        internal bool StopSdk()
        {
            bool returnValue = this.sdkAndDeviceCore.StopSdk();
            return returnValue;
        }

        /// <summary>
        /// Library configuration is delegated to the library and driver info container.
        /// </summary>
        internal bool ConfigureLoadedLibraries()
        {
            return this.libraryAndDriverInfoContainer.ConfigureLoadedLibraries();
        }

        /// <summary>
        /// Enabling is checked first: while the device is being enabled, the disabling state is not
        /// examined. If neither applies, the OnJalnetia connection state is left as it is.
        /// </summary>
        internal void UpdateState(string functionName)
        {
            bool deviceIsBeingEnabled = this.sdkAndDeviceCore.DeviceIsBeingEnabled;
            if (deviceIsBeingEnabled)
            {
                this.mobileCoreOnJalnetia.UpdateConnectionStateFromEnablingOrDisablingDevice(true);
                return;
            }
            bool deviceIsBeingDisabled = this.sdkAndDeviceCore.DeviceIsBeingDisabled;
            if (deviceIsBeingDisabled)
            {
                this.mobileCoreOnJalnetia.UpdateConnectionStateFromEnablingOrDisablingDevice(false);
            }
        }

        internal void UpdateFutureState(string functionName)
        {
            bool deviceExists = this.sdkAndDeviceCore.DeviceExists;
            if (!deviceExists)
            {
                return;
            }
            bool deviceIsBeingDisabled = this.sdkAndDeviceCore.DeviceIsBeingDisabled;
            if (deviceIsBeingDisabled)
            {
                return;
            }
            bool deviceIsBeingEnabled = this.sdkAndDeviceCore.DeviceIsBeingEnabled;
            if (deviceIsBeingEnabled)
            {
                return;
            }
            bool deviceIsActive = this.sdkAndDeviceCore.DeviceIsActive;
            if (!deviceIsActive)
            {
                L1DeviceStatus deviceStatus = this.sdkAndDeviceCore.DeviceStatus;
                return;
            }
            bool simExists = this.simCore.SimExists;
            if (!simExists)
            {
                return;
            }
            bool simIsAccessible = this.simCore.SimIsAccessible;
            if (!simIsAccessible)
            {
                L1SimStatus simStatus = this.simCore.SimStatus;
                switch (simStatus)
                {
                    case L1SimStatus.PinLocked:
                    case L1SimStatus.PukLocked:
                    case L1SimStatus.Disabled:
                        return;
                }
            }
        }

#endregion
    }
}
