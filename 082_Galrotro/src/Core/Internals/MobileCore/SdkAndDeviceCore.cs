/*
 * Keeps the list of known mobile devices and drives the chain that picks a best device, loads and
 * starts the library (SDK) that serves it, selects the device in that library, and enables or
 * disables it. Device-access notifications and GUI or settings calls enter through internal
 * methods. These refresh presentCoreDevices (what the latest snapshot reports) and allCoreDevices
 * (the remembered list mirrored into the user profile), then choose a best device and walk a chain
 * of steps: deselect device, deselect or select library, load manager, start library, select
 * device, initial enable or RAT preference. Slow steps are queued on the thread pool, and each
 * waits for either a completion callback or a one-shot timer; both clear the same pending flag, so
 * only the first to arrive continues. All shared state lives in SdkAndDeviceCoreVariables and is
 * read or changed under parent.informationLock.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using Galrotro.Base.Contracts;
using Galrotro.Common;
using Galrotro.Core.Contracts;
using Galrotro.Data;
using Galrotro.DataAccessor;
using Galrotro.DeviceAccess.Contracts;
using Galrotro.LogEngine;
using Galrotro.Platform;

namespace Galrotro.Core.Internals.MobileCore
{
    #region class SdkAndDeviceCore

    /// <summary>
    /// The chain is re-entered from many places (device changes, library answers, timeouts, user
    /// actions), and every step reads the current shared state again rather than trusting what the
    /// previous step saw. So a step that finds nothing to do simply ends, and the next event starts
    /// the chain again. A maintainer adding a step should keep to that pattern: check the flag,
    /// act, and let the answer or the timer continue.
    /// </summary>
    internal class SdkAndDeviceCore
    {
        #region constants

        /// <summary>
        /// Number of attempts per newly added device to draw a GUID that is not Guid.Empty and not
        /// already used in allCoreDevices. If all 10 attempts fail, UpdateAllCoreDevices logs it
        /// and leaves that device out of the list for this update.
        /// </summary>
        private const int MaxNewGuidCreationCount = 10;

        /// <summary>
        /// Registry value that SetSelectedLibraryInfo writes on every library change: the selected
        /// library's name, or the word None when no library is selected.
        /// </summary>
        private const string DeviceAccessRegistryValue = "DeviceAccess";

        /// <summary>
        /// Log format for rejected devices: {0} is the calling method's name, {1} the device
        /// instance ID and {2} a short reason phrase that completes the sentence.
        /// </summary>
        private const string DeviceWithInstanceIdHasProblems = "{0}: device with instance ID {1} {2}.";

        /// <summary>
        /// OnMasterDeviceManagerChanged drops any change that has none of these three
        /// composite-device bits. This check runs before any lock is taken.
        /// </summary>
        private const L1MasterDeviceManagerChange RelevantCompositeDeviceChange =
            L1MasterDeviceManagerChange.CompositeDeviceChange | L1MasterDeviceManagerChange.CompositeDeviceArrival | L1MasterDeviceManagerChange.CompositeDeviceRemoval;

        /// <summary>
        /// If either of these bits is set, Update refreshes both the basic identity values and the
        /// detailed status, whatever the other bits say.
        /// </summary>
        private const L1MobileDeviceAccessChange DeviceAddedOrRemoved = L1MobileDeviceAccessChange.DeviceAdded | L1MobileDeviceAccessChange.DeviceRemoved;

        private const L1MobileDeviceAccessChange DeviceIdentityChanged = L1MobileDeviceAccessChange.DeviceIdentityChanged;

        private const L1MobileDeviceAccessChange DeviceOperatorChanged = L1MobileDeviceAccessChange.DeviceOperatorChanged;

        private const L1MobileDeviceAccessChange DeviceStatusChanged = L1MobileDeviceAccessChange.DeviceStatusChanged;

        /// <summary>
        /// Update returns SdkAndDeviceCoreTransition.Nothing for a change that has none of these
        /// bits. DeviceOperatorChanged only makes a change relevant. On its own it refreshes
        /// neither identity nor status, so only the device-exists check runs.
        /// </summary>
        private const L1MobileDeviceAccessChange DeviceChanged =
            L1MobileDeviceAccessChange.DeviceAdded | L1MobileDeviceAccessChange.DeviceRemoved | L1MobileDeviceAccessChange.DeviceIdentityChanged | L1MobileDeviceAccessChange.DeviceOperatorChanged | L1MobileDeviceAccessChange.DeviceStatusChanged;

        /// <summary>
        /// FilterSupportedRatPreferences ANDs a stored supported-preferences value with this mask.
        /// Any bit outside the listed values is dropped when devices are imported from the user
        /// profile.
        /// </summary>
        private const PreferredWanConnection SevenAllowedValues = PreferredWanConnection.Default | PreferredWanConnection.GPRSonly | PreferredWanConnection.G3only | PreferredWanConnection.G4only | PreferredWanConnection.G4G3only | PreferredWanConnection.GPRSpreferred | PreferredWanConnection.G3preferred | PreferredWanConnection.G4preferred;

        #endregion

        #region fields

        private readonly Logger logger;

        /// <summary>
        /// Owner of informationLock, the device-access objects, the lookup tables and the
        /// state-update calls. Every piece of shared state touched here is guarded by
        /// parent.informationLock.
        /// </summary>
        private readonly MobileCore parent;

        /// <summary>
        /// The four timers are built with only a callback, so they stay idle until Change(ms, -1)
        /// arms them for one shot. The matching completion callback disarms them with Change(-1,
        /// -1). Each timer callback runs on a pool thread and takes informationLock itself.
        /// </summary>
        private readonly Timer startingLibraryTimeout;

        private readonly Timer selectingDeviceTimeout;
        
        private readonly Timer disablingDeviceTimeout;
        
        private readonly Timer stoppingLibraryTimeout;
        
        /// <summary>
        /// Every remembered device, present or not, in the user's order. The first usable present
        /// entry becomes the best device. Entries have non-empty, distinct UniqueIds;
        /// InitialDeviceImport and UpdateAllCoreDevices both enforce this. The list is written to
        /// the user profile by UpdateUserProfileDeviceList.
        /// </summary>
        private readonly List<CoreDevice> allCoreDevices;

        /// <summary>
        /// Devices built from the latest device-access snapshot, with UniqueId left as Guid.Empty.
        /// While UpdatePresentAndAllCoreDevices runs, the first obsoleteDevicesCount entries are
        /// those from the previous snapshot that have not been matched yet. Matched and new entries
        /// are appended behind them.
        /// </summary>
        private readonly List<CoreDevice> presentCoreDevices;

        #endregion

        #region constructors

        /// <summary>
        /// Creates the timers and the two lists, then loads the remembered devices. Nothing touches
        /// device access until Start queues the first enumeration, so every imported device starts
        /// as not present.
        /// </summary>
        internal SdkAndDeviceCore(MobileCore parent)
        {
            logger = LoggerProvider.GetKnownLogger(KnownLoggerType.Core, "MOBILE");
            this.parent = parent;

            startingLibraryTimeout = new Timer(TimeoutForStartingSelectedLibrary);
            selectingDeviceTimeout = new Timer(TimeoutForSelectingBestDevice);
            disablingDeviceTimeout = new Timer(TimeoutForInternalDisablingDevice);
            stoppingLibraryTimeout = new Timer(TimeoutForStoppingSelectedLibrary);

            allCoreDevices = new List<CoreDevice>();
            presentCoreDevices = new List<CoreDevice>();

            // Runs before any snapshot is processed, so UpdateAllCoreDevices can match present
            // devices to remembered entries by device ID. Without it, each plugged device would be
            // added as a new entry with a fresh GUID.
            InitialDeviceImport();
        }

        #endregion

        #region properties

        /// <summary>
        /// These getters read the shared state without taking informationLock. Two reads made in a
        /// row may therefore come from different updates unless the caller holds the lock.
        /// </summary>
        internal bool DeviceAccessInfoIsReceived
        {
            get { return SdkAndDeviceCoreVariables.deviceAccessInfoIsReceived; }
        }

        internal int NumberOfPresentCoreDevices
        {
            get { return SdkAndDeviceCoreVariables.numberOfPresentCoreDevices; }
        }

        internal string SelectedLibraryName
        {
            get { return SdkAndDeviceCoreVariables.selectedLibraryName; }
        }

        internal string SelectedLibraryVersion
        {
            get { return SdkAndDeviceCoreVariables.selectedLibraryVersion; }
        }

        internal bool SelectedLibraryIsQuickstart
        {
            get { return SdkAndDeviceCoreVariables.selectedLibraryIsQuickstart; }
        }

        internal bool DeviceExists
        {
            get { return SdkAndDeviceCoreVariables.deviceExists; }
        }

        internal CoreDevice SelectedDevice
        {
            get { return SdkAndDeviceCoreVariables.selectedDevice; }
        }

        internal Guid SelectedDeviceId
        {
            get { return SdkAndDeviceCoreVariables.selectedDeviceId; }
        }

        internal string DeviceModel
        {
            get { return SdkAndDeviceCoreVariables.deviceModel; }
        }

        internal bool ElevatedRightsForConnecting
        {
            get { return SdkAndDeviceCoreVariables.elevatedRightsForConnecting; }
        }

        internal bool ElevatedRightsForEnteringPuk
        {
            get { return SdkAndDeviceCoreVariables.elevatedRightsForEnteringPuk; }
        }

        internal string DeviceInstanceId
        {
            get { return SdkAndDeviceCoreVariables.deviceInstanceId; }
        }

        internal string DeviceImei
        {
            get { return SdkAndDeviceCoreVariables.deviceImei; }
        }

        internal L1DeviceStatus DeviceStatus
        {
            get { return SdkAndDeviceCoreVariables.deviceStatus; }
        }

        internal bool DeviceIsActive
        {
            get { return SdkAndDeviceCoreVariables.deviceIsActive; }
        }

        internal bool DeviceIsBeingEnabled
        {
            get { return SdkAndDeviceCoreVariables.deviceIsBeingEnabled; }
        }

        internal bool DeviceIsBeingDisabled
        {
            get { return SdkAndDeviceCoreVariables.deviceIsBeingDisabled; }
        }

        /// <summary>
        /// Comes from the profile features, not from the device. It is passed to
        /// CoreDeviceHandling.UpdateEncryptedPinCode whenever a device's PIN option changes or a
        /// device is imported.
        /// </summary>
        internal bool SavingPinIsAllowed
        {
            get { return OpcoSettings.Profile.Features.SavePIN; }
        }

        #endregion

        #region starting and stopping

        /// <summary>
        /// The flag checks run under the lock so that Start and Stop cannot interleave. Start is
        /// refused while a stop is in progress. A false result from
        /// SetSdkAndDeviceCoreIsRunning(true) is taken to mean the core was already running. The
        /// slow device enumeration is queued, so the caller returns at once.
        /// </summary>
        internal void Start()
        {
            TraceLevel traceLevel;

            lock (parent.informationLock)
            {
                traceLevel = TraceLevel.Info;

                if (SdkAndDeviceCoreVariables.sdkAndDeviceCoreIsStopping)
                {
                    logger.Log(TraceLevel.Error, "{0}: mobile core is stopping, so we cannot start it yet", "SdkAndDeviceCore.Start");
                    return;
                }

                bool success = SdkAndDeviceCoreVariables.SetSdkAndDeviceCoreIsRunning(true);

                if (!success)
                {
                    logger.Log(traceLevel, "{0}: mobile core is already running, starting is not needed", "SdkAndDeviceCore.Start");
                    return;
                }

                logger.Log(traceLevel, "{0}: mobile core is started here", "SdkAndDeviceCore.Start");
            }

            // The queued work enumerates composite devices outside the lock and only takes
            // informationLock to apply the result.
            ThreadPool.QueueUserWorkItem(delegate
            {
                StartInThreadPool();
            });
        }

        /// <summary>
        /// Passing true fetches the composite devices from masterDeviceManager. The first such call
        /// marks device-access info as received, which makes the update refresh the core state and
        /// keeps the first snapshot's devices from being reported as newly added. Exceptions are
        /// logged here because an unhandled exception on a pool thread would end the process.
        /// </summary>
        private void StartInThreadPool()
        {
            try
            {
                TraceLevel verbose = TraceLevel.Verbose;

                logger.Log(verbose, "{0}: update starts", "SdkAndDeviceCore.StartInThreadPool");

                // Update list of core devices.
                UpdatePresentAndAllCoreDevices(true);

                logger.Log(verbose, "{0}: update is finished", "SdkAndDeviceCore.StartInThreadPool");
            }
            catch (Exception ex)
            {
                logger.Log(TraceLevel.Error, ex);
            }
        }

        /// <summary>
        /// Blocks the caller for up to about 30 seconds in two phases. Phase 1 feeds an empty
        /// device list to the update, so every present device drops out, the best device becomes
        /// null and the deselect chain runs. A watcher thread polls until nothing is present,
        /// chosen or selected. Phase 2 stops the library and polls until it is neither started nor
        /// selected. Only then are the running and stopping flags cleared.
        /// </summary>
        internal void Stop()
        {
            TraceLevel traceLevel = TraceLevel.Info;

            lock (parent.informationLock)
            {
                if (!SdkAndDeviceCoreVariables.sdkAndDeviceCoreIsRunning)
                {
                    logger.Log(traceLevel, "{0}: mobile core is not running, stopping is not needed", "SdkAndDeviceCore.Stop");
                    return;
                }

                bool success = SdkAndDeviceCoreVariables.SetSdkAndDeviceCoreIsStopping(true);

                if (!success)
                {
                    logger.Log(traceLevel, "{0}: mobile core is already stopping, stopping is not needed", "SdkAndDeviceCore.Stop");
                    return;
                }

                logger.Log(traceLevel, "{0}: mobile core is stopping here", "SdkAndDeviceCore.Stop");
            }

            Thread threadPhase1 = new Thread(CheckingStoppingPhase1);
            threadPhase1.IsBackground = true;
            threadPhase1.Name = "STOP1";
            threadPhase1.Start();
            // With false, the composite list stays empty, so each present device is counted as
            // obsolete and removed. UpdateBestCoreDevice(null) then starts the deselect chain. It
            // also sets the best library to null, so RemoveSelectedLibrary ends the chain instead
            // of selecting a library again.
            UpdatePresentAndAllCoreDevices(false);
            // Join returns when the checker sees the quiet state or gives up after about 15
            // seconds. Phase 2 starts either way.
            threadPhase1.Join();

            Thread threadPhase2 = new Thread(CheckingStoppingPhase2);
            threadPhase2.IsBackground = true;
            threadPhase2.Name = "STOP2";
            threadPhase2.Start();
            // StopSelectedLibrary either removes the library at once, when it is not started, or
            // queues the stop command. The stop then finishes through OnSdkStoppingFinished or
            // TimeoutForStoppingSelectedLibrary, which the phase 2 checker waits for.
            lock (parent.informationLock)
            {
                StopSelectedLibrary();
            }
            threadPhase2.Join();

            lock (parent.informationLock)
            {
                // Both flags are cleared in one lock section. Start checks the stopping flag
                // first, so it cannot see running cleared while stopping is still set.
                SdkAndDeviceCoreVariables.SetSdkAndDeviceCoreIsRunning(false);
                SdkAndDeviceCoreVariables.SetSdkAndDeviceCoreIsStopping(false);
            }

            logger.Log(traceLevel, "{0}: mobile core is stopped here", "SdkAndDeviceCore.Stop");
        }

        /// <summary>
        /// Polls up to 151 times. Check 0 runs at once and checks 1 to 150 each follow a 100 ms
        /// sleep, so the wait is at most about 15,000 ms. The lock is held only for one check,
        /// which lets pool threads finish chain steps in between. The method returns at the first
        /// check where all three conditions hold; otherwise it simply ends.
        /// </summary>
        private void CheckingStoppingPhase1()
        {
            TraceLevel verbose = TraceLevel.Info;

            logger.Log(verbose, "{0}: started", "SdkAndDeviceCore.CheckingStoppingPhase1");

            try
            {
                for (int i = 0; i < 151; i++)
                {
                    if (i > 0)
                    {
                        Thread.Sleep(100);
                    }

                    lock (parent.informationLock)
                    {
                        if (SdkAndDeviceCoreVariables.numberOfPresentCoreDevices > 0)
                        {
                            logger.Log(verbose, "{0}: check {1} fails - more than 0 present core devices", "SdkAndDeviceCore.CheckingStoppingPhase1", i);
                            continue;
                        }

                        if (SdkAndDeviceCoreVariables.bestDevice != null)
                        {
                            logger.Log(verbose, "{0}: check {1} fails - best device is not null", "SdkAndDeviceCore.CheckingStoppingPhase1", i);
                            continue;
                        }

                        if (SdkAndDeviceCoreVariables.deviceExists)
                        {
                            logger.Log(verbose, "{0}: check {1} fails - device is selected", "SdkAndDeviceCore.CheckingStoppingPhase1", i);
                            continue;
                        }

                        logger.Log(verbose, "{0}: check {1} succeeds", "SdkAndDeviceCore.CheckingStoppingPhase1", i);
                        return;
                    }
                }
            }
            catch (Exception ex)
            {
                logger.Log(TraceLevel.Error, ex);
            }
            finally
            {
                logger.Log(verbose, "{0}: finished", "SdkAndDeviceCore.CheckingStoppingPhase1");
            }
        }

        /// <summary>
        /// Same polling scheme as phase 1, with a 15,000 ms upper bound. It waits until the library
        /// is not started and no library info is selected, which RemoveSelectedLibrary brings
        /// about.
        /// </summary>
        private void CheckingStoppingPhase2()
        {
            TraceLevel verbose = TraceLevel.Info;

            logger.Log(verbose, "{0}: started", "SdkAndDeviceCore.CheckingStoppingPhase2");

            try
            {
                for (int i = 0; i < 151; i++)
                {
                    if (i > 0)
                    {
                        Thread.Sleep(100);
                    }

                    lock (parent.informationLock)
                    {
                        if (SdkAndDeviceCoreVariables.libraryIsStarted)
                        {
                            logger.Log(verbose, "{0}: check {1} fails - library is started", "SdkAndDeviceCore.CheckingStoppingPhase2", i);
                            continue;
                        }

                        if (SdkAndDeviceCoreVariables.selectedLibraryInfo != null)
                        {
                            logger.Log(verbose, "{0}: check {1} fails - library is selected", "SdkAndDeviceCore.CheckingStoppingPhase2", i);
                            continue;
                        }

                        logger.Log(verbose, "{0}: check {1} succeeds", "SdkAndDeviceCore.CheckingStoppingPhase2", i);
                        return;
                    }
                }
            }
            catch (Exception ex)
            {
                logger.Log(TraceLevel.Error, ex);
            }
            finally
            {
                logger.Log(verbose, "{0}: finished", "SdkAndDeviceCore.CheckingStoppingPhase2");
            }
        }
        
        #endregion

        #region updating device list

        /// <summary>
        /// The mask check needs no lock. After that, changes are dropped unless the core is running
        /// and not stopping. The change value only decides whether to act: a relevant change
        /// re-reads the whole composite device list rather than applying the change itself.
        /// </summary>
        internal void OnMasterDeviceManagerChanged(L1MasterDeviceManagerChange change)
        {
            TraceLevel traceLevel;

            bool changeIsRelevant = (change & RelevantCompositeDeviceChange) != 0;

            if (!changeIsRelevant)
            {
                traceLevel = TraceLevel.Verbose;
                logger.Log(traceLevel, "{0}: change ({1}) is not relevant for mobile core", "SdkAndDeviceCore.OnMasterDeviceManagerChanged", change);
                return;
            }

            lock (parent.informationLock)
            {
                if (!SdkAndDeviceCoreVariables.sdkAndDeviceCoreIsRunning)
                {
                    traceLevel = TraceLevel.Info;
                    logger.Log(traceLevel, "{0}: change ({1}) is ignored because mobile core is not running", "SdkAndDeviceCore.OnMasterDeviceManagerChanged", change);
                    return;
                }

                if (SdkAndDeviceCoreVariables.sdkAndDeviceCoreIsStopping)
                {
                    traceLevel = TraceLevel.Info;
                    logger.Log(traceLevel, "{0}: change ({1}) is ignored because mobile core is stopping", "SdkAndDeviceCore.OnMasterDeviceManagerChanged", change);
                    return;
                }
            }

            traceLevel = TraceLevel.Verbose;
            logger.Log(traceLevel, "{0}: change {1} is relevant", "SdkAndDeviceCore.OnMasterDeviceManagerChanged", change);
            
            UpdatePresentAndAllCoreDevices(true);
        }

        #region transitions for actual changes

        /// <summary>
        /// Takes a change mask and the currently selected device's info (null when there is none).
        /// It mirrors that info into the shared variables, folds identity values into the selected
        /// CoreDevice, settles pending enables and disables when the status moves, and persists
        /// changes. It returns the transition flags for the caller. It takes no lock itself.
        /// </summary>
        internal SdkAndDeviceCoreTransition Update(L1MobileDeviceAccessChange change, IL1MobileDeviceInfo deviceInfo)
        {
            bool changeIsRelevant = (change & DeviceChanged) != 0;

            if (!changeIsRelevant)
            {
                TraceLevel traceLevel = TraceLevel.Verbose;
                logger.Log(traceLevel, "{0}: not relevant change ({1})", "SdkAndDeviceCore.Update", change);
                return SdkAndDeviceCoreTransition.Nothing;
            }

            // Every relevant change returns at least this flag; the steps below OR further bits
            // onto it.
            SdkAndDeviceCoreTransition transition = Galrotro.Core.Internals.MobileCore.SdkAndDeviceCoreTransition.ToBeRemovedDevice;

            bool changeBasicDeviceInfo = false;
            bool changeDetailedDeviceStatus = false;

            // Adding or removing a device may change everything, so both groups are refreshed.
            // Otherwise only the groups named by the identity and status bits are refreshed.
            if ((change & DeviceAddedOrRemoved) != 0)
            {
                changeBasicDeviceInfo = true;
                changeDetailedDeviceStatus = true;
            }
            else
            {
                changeBasicDeviceInfo = (change & DeviceIdentityChanged) != 0;
                changeDetailedDeviceStatus = (change & DeviceStatusChanged) != 0;
            }

            bool deviceStatusChanged = false;
            bool deviceWasBeingDisabled = false;
            bool deviceWasBeingEnabled = false;
            bool initialPowerOptionsSent = false;
            bool imeiChanged = false;
            bool basicDeviceInfoChanged = false;
            bool deviceExists;
            bool selectedDeviceNeedsUpdate = false;

            // Whether a device exists depends only on deviceInfo being non-null. A true result
            // from SetDeviceExists adds DeviceExists to the result and makes the method end with
            // UpdateSelectedDeviceInfo.
            deviceExists = deviceInfo != null;

            if (SdkAndDeviceCoreVariables.SetDeviceExists(deviceExists))
            {
                transition |= SdkAndDeviceCoreTransition.DeviceExists;
                basicDeviceInfoChanged = true;
            }

            if (changeBasicDeviceInfo)
            {
                // The device that device access reports is taken to be bestDevice, the one whose
                // selection was requested. When no device is reported, the selected device is
                // cleared and its ID becomes Guid.Empty.
                CoreDevice selectedCoreDevice = deviceExists ? SdkAndDeviceCoreVariables.bestDevice : null;
                Guid selectedDeviceId = selectedCoreDevice == null ? Guid.Empty : selectedCoreDevice.UniqueId;
                
                // Values are trimmed. With no device they become empty strings and false, so the
                // getters do not keep showing the removed device's model, IMEI or rights.
                string model = deviceExists ? deviceInfo.Model.Trim() : string.Empty;
                bool rightsForConnecting = deviceExists ? deviceInfo.ElevatedRightsForConnecting : false;
                bool rightsForPuk = deviceExists ? deviceInfo.ElevatedRightsForEnteringPuk : false;
                string instanceId = deviceExists ? deviceInfo.DeviceInstanceId.Trim() : string.Empty;
                string imei = deviceExists ? deviceInfo.Imei.Trim() : string.Empty;
                string manufacturer = deviceExists ? deviceInfo.Manufacturer.Trim() : string.Empty;
                string firmwareVersion = deviceExists ? deviceInfo.FirmwareVersion.Trim() : string.Empty;
                string driverVersion = deviceExists ? deviceInfo.DriverVersion.Trim() : string.Empty;
                
                // A different selected device must be persisted, because the profile list records
                // which device is current; ConvertCoreDevicesIntoBaseDevices is passed
                // selectedDevice.
                if (SdkAndDeviceCoreVariables.SetSelectedDevice(selectedCoreDevice))
                {
                    selectedDeviceNeedsUpdate = true;
                }

                SdkAndDeviceCoreVariables.SetSelectedDeviceId(selectedDeviceId);
                SdkAndDeviceCoreVariables.SetDeviceModel(model);
                SdkAndDeviceCoreVariables.SetElevatedRightsForConnecting(rightsForConnecting);
                SdkAndDeviceCoreVariables.SetElevatedRightsForEnteringPuk(rightsForPuk);
                SdkAndDeviceCoreVariables.SetDeviceInstanceId(instanceId);
                SdkAndDeviceCoreVariables.SetDeviceImei(imei);
                SdkAndDeviceCoreVariables.SetDeviceManufacturer(manufacturer);
                SdkAndDeviceCoreVariables.SetDeviceFirmwareVersion(firmwareVersion);
                SdkAndDeviceCoreVariables.SetDeviceDriverVersion(driverVersion);

                // Only non-empty reported values overwrite the stored ones. A device that reports
                // an empty IMEI or model therefore keeps its last known value. The driver version
                // is stored in the variables but is not copied onto the CoreDevice here; that
                // happens in UpdatePresentCoreDevice.
                if (selectedCoreDevice != null)
                {
                    if (!string.IsNullOrEmpty(model))
                    {
                        if (selectedCoreDevice.Model != model)
                        {
                            selectedCoreDevice.Model = model;
                            selectedDeviceNeedsUpdate = true;
                        }
                    }

                    if (!string.IsNullOrEmpty(imei))
                    {
                        if (selectedCoreDevice.Imei != imei)
                        {
                            selectedCoreDevice.Imei = imei;
                            // A new IMEI may duplicate one stored on another entry, so
                            // RemoveDoubleImeiEntries runs further down.
                            imeiChanged = true;
                            selectedDeviceNeedsUpdate = true;
                        }
                    }

                    if (!string.IsNullOrEmpty(manufacturer))
                    {
                        if (selectedCoreDevice.Manufacturer != manufacturer)
                        {
                            selectedCoreDevice.Manufacturer = manufacturer;
                            selectedDeviceNeedsUpdate = true;
                        }
                    }

                    if (!string.IsNullOrEmpty(firmwareVersion))
                    {
                        if (selectedCoreDevice.FirmwareVersion != firmwareVersion)
                        {
                            selectedCoreDevice.FirmwareVersion = firmwareVersion;
                            selectedDeviceNeedsUpdate = true;
                        }
                    }
                }
            }

            if (changeDetailedDeviceStatus)
            {
                // Status 0 is used when no device is reported; the log below calls it Unknown.
                L1DeviceStatus detailedDeviceStatus = 0;

                if (deviceExists)
                {
                    detailedDeviceStatus = deviceInfo.Status;
                }
                
                // Captured before the setter runs. It records that the previous status was 0, so
                // this is the first real status since then.
                bool requestingForFirstTime = SdkAndDeviceCoreVariables.deviceStatus == 0;

                if (SdkAndDeviceCoreVariables.SetDeviceStatus(detailedDeviceStatus))
                {
                    transition |= SdkAndDeviceCoreTransition.DeviceStatus;

                    // When the active flag did not flip but this is the first status after 0, the
                    // ToBeRemovedDeviceIsActiveFaked flag is added instead of DeviceIsActive.
                    if (SdkAndDeviceCoreVariables.UpdateDeviceIsActive())
                    {
                        transition |= SdkAndDeviceCoreTransition.DeviceIsActive;
                    }
                    else if (requestingForFirstTime)
                    {
                        TraceLevel traceLevel = TraceLevel.Verbose;
                        logger.Log(traceLevel, "{0}: ToBeRemovedDeviceIsActiveFaked when switching DeviceStatus from Unknown to {1}", "SdkAndDeviceCore.Update", SdkAndDeviceCoreVariables.deviceStatus);
                        transition |= SdkAndDeviceCoreTransition.ToBeRemovedDeviceIsActiveFaked;
                    }

                    // Any status change counts as the end of a pending enable or disable and of
                    // the first power options. The setters below act only when the matching
                    // pending flag was actually set, so an unrelated status change sends no
                    // messages.
                    deviceStatusChanged = true;
                    deviceWasBeingDisabled = true;
                    deviceWasBeingEnabled = true;
                    initialPowerOptionsSent = true;
                }
            }

            if (deviceStatusChanged)
            {
                // Whether enabling or disabling is allowed depends on the new status, so it is
                // recomputed before the pending flags are settled.
                SdkAndDeviceCoreVariables.UpdateEnablingOrDisablingDeviceIsAllowed();
            }

            if (deviceWasBeingEnabled)
            {
                // The enable is judged by the active flag after the status change: active means
                // success. The GUI message and the internal continuation are sent only if their
                // flags were set when the action began.
                if (SdkAndDeviceCoreVariables.SetDeviceIsBeingEnabled(false))
                {
                    bool success = SdkAndDeviceCoreVariables.deviceIsActive;

                    if (SdkAndDeviceCoreVariables.notifyAboutEnablingOrDisablingFinished)
                    {
                        NotifyGuiAboutEnablingOrDisablingDeviceFinished(success, true);
                    }

                    // An internal action is the initial enable after selection or the final
                    // disable before deselection. Its continuation is queued on the thread pool,
                    // so it leaves this call chain before taking the lock again.
                    if (SdkAndDeviceCoreVariables.enablingOrDisablingDeviceIsInternal)
                    {
                        InternalEnablingOrDisablingDeviceIsFinished(success, true);
                    }

                    parent.ToBeRemovedUpdateState("SdkAndDeviceCore.Update");
                    parent.UpdateCurrentCoreState("SdkAndDeviceCore.Update");
                }
            }

            if (deviceWasBeingDisabled)
            {
                if (SdkAndDeviceCoreVariables.SetDeviceIsBeingDisabled(false))
                {
                    // A disable counts as successful only when the new status is SwDisabled; any
                    // other status is reported as a failed disable.
                    bool success = SdkAndDeviceCoreVariables.deviceStatus == L1DeviceStatus.SwDisabled;

                    if (SdkAndDeviceCoreVariables.notifyAboutEnablingOrDisablingFinished)
                    {
                        NotifyGuiAboutEnablingOrDisablingDeviceFinished(success, false);
                    }

                    if (SdkAndDeviceCoreVariables.enablingOrDisablingDeviceIsInternal)
                    {
                        InternalEnablingOrDisablingDeviceIsFinished(success, false);
                    }

                    parent.ToBeRemovedUpdateState("SdkAndDeviceCore.Update");
                    parent.UpdateCurrentCoreState("SdkAndDeviceCore.Update");
                }
            }

            // Cleared after the messages above. A later
            // OnSoftwareEnablingOrDisablingDeviceFinished therefore reads false and sends no
            // second GUI message.
            if (initialPowerOptionsSent)
            {
                SdkAndDeviceCoreVariables.SetNotifyAboutEnablingOrDisablingFinished(false);
            }

            if (imeiChanged)
            {
                // A true result means another entry was removed from allCoreDevices, so the
                // profile list must be written again.
                bool updateNeeded = RemoveDoubleImeiEntries();

                if (updateNeeded)
                {
                    selectedDeviceNeedsUpdate = true;
                }
            }

            if (selectedDeviceNeedsUpdate)
            {
                UpdateUserProfileDeviceList("SdkAndDeviceCore.Update");
            }

            if (basicDeviceInfoChanged)
            {
                UpdateSelectedDeviceInfo();
            }

            return transition;
        }

        /// <summary>
        /// Removes from allCoreDevices every entry other than the selected one whose IMEI equals
        /// the selected device's IMEI, and returns true if any entry was removed. The index is not
        /// advanced after a removal, because the next entry has moved into that slot. For example,
        /// [A(X), S(X, selected), B(Y)] becomes [S, B] and the method returns true. It returns
        /// false without scanning when nothing is selected or the IMEI is empty.
        /// </summary>
        private bool RemoveDoubleImeiEntries()
        {
            CoreDevice selectedCoreDevice = SdkAndDeviceCoreVariables.selectedDevice;

            if (selectedCoreDevice == null)
            {
                logger.Log(TraceLevel.Error, "{0}: no device is selected", "SdkAndDeviceCore.RemoveDoubleImeiEntries");
                return false;
            }

            string selectedImei = selectedCoreDevice.Imei;

            if (string.IsNullOrEmpty(selectedImei))
            {
                logger.Log(TraceLevel.Error, "{0}: IMEI is null or empty", "SdkAndDeviceCore.RemoveDoubleImeiEntries");
                return false;
            }

            bool change = false;

            for (int i = 0; i < allCoreDevices.Count; )
            {
                CoreDevice coreDevice = allCoreDevices[i];

                if (coreDevice == null)
                {
                    i++;
                    continue;
                }

                if (ReferenceEquals(coreDevice, selectedCoreDevice))
                {
                    // We skip selected device.
                    i++;
                    continue;
                }

                string imei = coreDevice.Imei;

                if (string.IsNullOrEmpty(imei))
                {
                    i++;
                    continue;
                }

                if (imei != selectedImei)
                {
                    i++;
                    continue;
                }

                // That means that current list of core devices is corrupted and contains double entry.
                TraceLevel traceLevel = TraceLevel.Info;
                logger.Log(traceLevel, "{0}: device {1} is removed because of double IMEI", "SdkAndDeviceCore.RemoveDoubleImeiEntries", coreDevice);
                allCoreDevices.RemoveAt(i);
                change = true;
            }

            return change;
        }

        /// <summary>
        /// Raises SelectedDeviceChanged through the parent's asynchronous invoker. Values are
        /// copied into locals before the work is queued, so the pool threads never read the shared
        /// device later. The last-used device is written to the registry only when a device is
        /// selected. Customization is notified in every case, with an empty model when nothing is
        /// selected.
        /// </summary>
        private void UpdateSelectedDeviceInfo()
        {
            parent.delegateHandler.AsyncInvoke(SelectedDeviceChanged);

            string model = string.Empty;

            if (SdkAndDeviceCoreVariables.selectedDevice != null)
            {
                string name = SdkAndDeviceCoreVariables.selectedDevice.Name;
                model = SdkAndDeviceCoreVariables.selectedDevice.Model;
                string firmwareVersion = SdkAndDeviceCoreVariables.selectedDevice.FirmwareVersion;
                string driverVersion = SdkAndDeviceCoreVariables.selectedDevice.DriverVersion;
                string manufacturer = SdkAndDeviceCoreVariables.selectedDevice.Manufacturer;

                ThreadPool.QueueUserWorkItem(delegate
                    {
                        try
                        {
                            RegistryData.WriteLastRecentlyUsedDevice(name, model, firmwareVersion, driverVersion, manufacturer);
                        }
                        catch (Exception ex)
                        {
                            logger.Log(TraceLevel.Error, ex);
                        }
                    });
            }

            ThreadPool.QueueUserWorkItem(delegate
                {
                    try
                    {
                        Publisher.NotifyCustomizationAboutSelectedDevice(model);
                    }
                    catch (Exception ex) 
                    {
                        logger.Log(TraceLevel.Error, ex);
                    }
                });
        }

        #endregion

        #region transitions for wrong changes

        /// <summary>
        /// Reads the current device under the lock, applies the preference outside it, and takes
        /// the lock again only to persist. Nothing happens when no device exists or none is
        /// selected, or when CoreDeviceHandling reports that nothing changed.
        /// </summary>
        internal void OnRatPreferenceChanged(PreferredWanConnection ratPreference)
        {
            try
            {
                bool deviceExists;
                CoreDevice selectedDevice;

                lock (parent.informationLock)
                {
                    deviceExists = SdkAndDeviceCoreVariables.deviceExists;
                    selectedDevice = SdkAndDeviceCoreVariables.selectedDevice;
                }

                if (deviceExists && selectedDevice != null)
                {
                    if (CoreDeviceHandling.SetSelectedRatPreference(selectedDevice, ratPreference))
                    {
                        lock (parent.informationLock)
                        {
                            UpdateUserProfileDeviceList("SdkAndDeviceCore.OnRatPreferenceChanged");
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                logger.Log(TraceLevel.Error, ex);
            }
        }

        #endregion

        #region transitions for manual removing

        /// <summary>
        /// Only absent devices may be removed; a device that is plugged in is refused. The index is
        /// returned so that the caller can use it while still holding the same lock. It is -1 when
        /// the ID is unknown.
        /// </summary>
        internal bool IsRemovingDeviceAllowed(Guid deviceId, out int deviceIndex)
        {
            string msg = string.Format("not allowed - device {0}", deviceId.ToString());

            deviceIndex = FindDeviceIndex(deviceId);

            if (deviceIndex < 0)
            {
                msg += " does not exist";
                logger.Log(TraceLevel.Warning, "{0}: {1}", "SdkAndDeviceCore.IsRemovingDeviceAllowed", msg);
                return false;
            }

            CoreDevice device = allCoreDevices[deviceIndex];

            if (device.IsPresent)
            {
                msg += " is plugged in the system";
                logger.Log(TraceLevel.Info, "{0}: {1}", "SdkAndDeviceCore.IsRemovingDeviceAllowed", msg);
                return false;
            }

            logger.Log(TraceLevel.Info, "{0}: YES for device {1}", "SdkAndDeviceCore.IsRemovingDeviceAllowed", deviceId.ToString());
            return true;
        }

        /// <summary>
        /// The check and the RemoveAt happen in one lock section, so the index cannot go stale
        /// between them. The best device is not recalculated: only absent entries can be removed,
        /// and ChooseBestCoreDevice skips absent entries anyway.
        /// </summary>
        internal void RemoveDevice(Guid deviceId)
        {
            TraceLevel traceLevel = TraceLevel.Info;
            logger.Log(traceLevel, "{0}: deviceId={1}", "SdkAndDeviceCore.RemoveDevice", deviceId.ToString());

            bool allowed;
            int deviceIndex;

            lock (parent.informationLock)
            {
                allowed = IsRemovingDeviceAllowed(deviceId, out deviceIndex);

                if (!allowed)
                {
                    return;
                }

                logger.Log(traceLevel, "{0}: every core device is removed -> {1}", "SdkAndDeviceCore.RemoveDevice", allCoreDevices[deviceIndex]);
                allCoreDevices.RemoveAt(deviceIndex);

                UpdateUserProfileDeviceList("SdkAndDeviceCore.RemoveDevice");
            }
        }

        #endregion

        #region transitions for manual ordering or unspecific removing

        /// <summary>
        /// Applies a user-chosen order. Unknown IDs are dropped. Entries not mentioned keep their
        /// place ahead of requested entries that came after them, and any left over go to the end.
        /// For example, with [A,B,C,D] and request [C,A]: for C, A is skipped, B is moved out as
        /// unmentioned, then C is taken; then A is taken; D is appended. The result is [B,C,A,D]. A
        /// null argument throws ArgumentNullException.
        /// </summary>
        internal void ReorderAllCoreDevices(IEnumerable<Guid> deviceIds)
        {
            TraceLevel traceLevel = TraceLevel.Info;
            logger.Log(traceLevel, "SdkAndDeviceCore.ReorderAllCoreDevices");

            if (deviceIds == null)
            {
                throw new ArgumentNullException("deviceIds");
            }

            List<Guid> deviceIdsWithoutAbsentDevices = new List<Guid>(deviceIds);

            lock (parent.informationLock)
            {
                // This collects the ID of every entry in allCoreDevices, present or not, in the
                // current order. It is compared with the new order at the end.
                List<Guid> presentDeviceIds = new List<Guid>();

                foreach (CoreDevice device in allCoreDevices)
                {
                    presentDeviceIds.Add(device.UniqueId);
                }

                for (int i = 0; i < deviceIdsWithoutAbsentDevices.Count; )
                {
                    Guid deviceId = deviceIdsWithoutAbsentDevices[i];

                    bool found = presentDeviceIds.Contains(deviceId);

                    if (found)
                    {
                        i++;
                        continue;
                    }

                    deviceIdsWithoutAbsentDevices.RemoveAt(i);
                }

                List<Guid> remainingDeviceIds = new List<Guid>();

                foreach (Guid deviceId in presentDeviceIds)
                {
                    bool included = deviceIdsWithoutAbsentDevices.Contains(deviceId);

                    if (included)
                    {
                        continue;
                    }

                    remainingDeviceIds.Add(deviceId);
                }

                List<CoreDevice> orderedDevices = new List<CoreDevice>();
                List<Guid> orderedDeviceIds = new List<Guid>();

                while (deviceIdsWithoutAbsentDevices.Count > 0)
                {
                    Guid deviceId = deviceIdsWithoutAbsentDevices[0];
                    deviceIdsWithoutAbsentDevices.RemoveAt(0);

                    // Scans from the front. Unmentioned entries met before the requested one are
                    // moved out first, and mentioned entries that are not yet due are stepped
                    // over. A requested ID with no remaining entry, such as a duplicate in the
                    // request, may still pull unmentioned entries forward.
                    for (int i = 0; i < allCoreDevices.Count; )
                    {
                        CoreDevice device = allCoreDevices[i];
                        Guid uniqueId = device.UniqueId;

                        if (deviceId == uniqueId)
                        {
                            orderedDevices.Add(device);
                            orderedDeviceIds.Add(uniqueId);
                            allCoreDevices.RemoveAt(i);
                            break;
                        }

                        bool stayAtBack = remainingDeviceIds.Contains(uniqueId);

                        if (stayAtBack)
                        {
                            orderedDevices.Add(device);
                            orderedDeviceIds.Add(uniqueId);
                            allCoreDevices.RemoveAt(i);
                            remainingDeviceIds.Remove(uniqueId);
                            continue;
                        }

                        i++;
                    }
                }

                // Entries still left are mentioned IDs that were stepped over but never reached,
                // or unmentioned entries that came after the last requested one. They are appended
                // in their current order.
                while (allCoreDevices.Count > 0)
                {
                    CoreDevice device = allCoreDevices[0];
                    allCoreDevices.RemoveAt(0);
                    orderedDevices.Add(device);
                    orderedDeviceIds.Add(device.UniqueId);
                }

                // Compares the old and new ID sequences position by position. Only a real change
                // is persisted and leads to a new choice of best device, since the first usable
                // present entry may have moved.
                bool changed = false;

                if (presentDeviceIds.Count != orderedDeviceIds.Count)
                {
                    changed = true;
                }
                else
                {
                    for (int i = 0; i < presentDeviceIds.Count; i++)
                    {
                        if (presentDeviceIds[i] != orderedDeviceIds[i])
                        {
                            changed = true;
                            break;
                        }
                    }
                }

                // The list is always rebuilt from orderedDevices, because the loops above emptied
                // it, whether or not the order changed.
                allCoreDevices.AddRange(orderedDevices);

                if (changed)
                {
                    logger.Log(traceLevel, "{0}: the list of all core devices is changed", "SdkAndDeviceCore.ReorderAllCoreDevices");
                    UpdateUserProfileDeviceList("SdkAndDeviceCore.ReorderAllCoreDevices");

                    CoreDevice bestDevice = ChooseBestCoreDevice();
                    UpdateBestCoreDevice(bestDevice);
                }
            }
        }

        /// <summary>
        /// Empties the remembered list, present entries included, persists it and picks a best
        /// device, which is now null; that starts the deselect chain. presentCoreDevices is left as
        /// it is. This method does not take informationLock itself.
        /// </summary>
        internal void RemoveAllDevices()
        {
            TraceLevel traceLevel = TraceLevel.Info;
            logger.Log(traceLevel, "SdkAndDeviceCore.RemoveAllDevices");

            int count = allCoreDevices.Count;

            if (count < 1)
            {
                logger.Log(traceLevel, "{0}: nothing to remove from the empty list", "SdkAndDeviceCore.RemoveAllDevices");
                return;
            }

            allCoreDevices.Clear();
            logger.Log(traceLevel, "{0}: the list of all core devices is changed", "SdkAndDeviceCore.RemoveAllDevices");

            UpdateUserProfileDeviceList("SdkAndDeviceCore.RemoveAllDevices");

            CoreDevice bestDevice = ChooseBestCoreDevice();
            UpdateBestCoreDevice(bestDevice);
        }

        #endregion

        #region calling the actual updates

        /// <summary>
        /// Turns one composite device into a present CoreDevice. It returns (added, updated
        /// obsoleteDevicesCount, whether allCoreDevices is affected). A device already in the
        /// obsolete prefix is matched by parent instance ID, updated in place, moved to the end and
        /// taken out of the count. Any rejection returns the count unchanged, so an earlier entry
        /// for a rejected device stays obsolete and is later removed.
        /// </summary>
        private Tuple<bool, int, bool> UpdatePresentCoreDevice(IL1CompositeDevice deviceAccessDevice, int obsoleteDevicesCount)
        {
            // The update of the present core device may or may not have affected the list of all core devices.

            bool affectedAllCoreDevices = false;

            string parentInstanceId = deviceAccessDevice.InstanceId;

            if (string.IsNullOrEmpty(parentInstanceId))
            {
                logger.Log(TraceLevel.Warning, "{0}: IL1CompositeDevice.InstanceId is null or empty", "SdkAndDeviceCore.UpdatePresentCoreDevice");
                return Tuple.Create(false, obsoleteDevicesCount, affectedAllCoreDevices);
            }

            // Keeps the first two backslash-separated parts of the instance ID: "A\B\C" gives
            // "A\B". Fewer than three parts gives null and the device is rejected.
            string parentDeviceId = ConvertDeviceInstanceIdIntoDeviceId(parentInstanceId);

            if (string.IsNullOrEmpty(parentDeviceId))
            {
                logger.Log(TraceLevel.Info, DeviceWithInstanceIdHasProblems, "SdkAndDeviceCore.UpdatePresentCoreDevice", parentInstanceId, "has null or empty device ID");
                return Tuple.Create(false, obsoleteDevicesCount, affectedAllCoreDevices);
            }

            bool isRelevant = RelevanceChecker.IsRelevantDevice(deviceAccessDevice);

            if (!isRelevant)
            {
                logger.Log(TraceLevel.Info, DeviceWithInstanceIdHasProblems, "SdkAndDeviceCore.UpdatePresentCoreDevice", parentInstanceId, "is not relevant");
                return Tuple.Create(false, obsoleteDevicesCount, affectedAllCoreDevices);
            }

            string manufacturer = deviceAccessDevice.Manufacturer;
            string reference = deviceAccessDevice.Reference;

            if (string.IsNullOrEmpty(manufacturer) || string.IsNullOrEmpty(reference))
            {
                logger.Log(TraceLevel.Warning, DeviceWithInstanceIdHasProblems, "SdkAndDeviceCore.UpdatePresentCoreDevice", parentInstanceId, "has empty manufacturer/reference");
                return Tuple.Create(false, obsoleteDevicesCount, affectedAllCoreDevices);
            }

            // The lookup is keyed by manufacturer and reference. A device missing from the table
            // is rejected even though it passed the relevance check.
            IL0DeviceInfo deviceInfoFromLookupTable = parent.deviceLookupTable.GetDevice(manufacturer, reference);

            if (deviceInfoFromLookupTable == null)
            {
                logger.Log(TraceLevel.Warning, DeviceWithInstanceIdHasProblems, "SdkAndDeviceCore.UpdatePresentCoreDevice", parentInstanceId, "is not in lookup table");
                return Tuple.Create(false, obsoleteDevicesCount, affectedAllCoreDevices);
            }

            bool mbn = deviceAccessDevice.IsMbnDevice;
            // The library depends on the lookup entry and on whether the device is an MBN device.
            // A null result means no library supports it, and the device is ignored.
            JalnetiaLibraryInfo libraryInfo = parent.libraryAndDriverInfoContainer.GetProviderLibraryInfo(deviceInfoFromLookupTable, mbn);

            if (libraryInfo == null)
            {
                logger.Log(TraceLevel.Info, DeviceWithInstanceIdHasProblems, "SdkAndDeviceCore.UpdatePresentCoreDevice", parentInstanceId, "is not supported by any SDK");
                return Tuple.Create(false, obsoleteDevicesCount, affectedAllCoreDevices);
            }

            string modelNameFromXml = string.Empty;
            IL0DeviceExtraInformationWebUi webUi = null;
            ImsiSwitchType imsiSwitch = 0;

            bool embedded = false;
            bool unknown = false;

            IL0DeviceExtraInformation deviceExtraInformation = deviceInfoFromLookupTable.ExtraInformation;

            if (deviceExtraInformation != null)
            {
                modelNameFromXml = deviceExtraInformation.ModelName;
                webUi = deviceExtraInformation.WebUi;
                imsiSwitch = deviceExtraInformation.ImsiSwitch;
                embedded = deviceExtraInformation.Embedded;
                unknown = deviceExtraInformation.Unknown;
            }

            // An entry flagged Unknown keeps its library but loses manufacturer, XML model name,
            // web UI, IMSI switch and the embedded flag. It is treated as an external device, and
            // its friendly name becomes its model further down.
            if (unknown)
            {
                manufacturer = string.Empty;
                reference = string.Empty;
                modelNameFromXml = string.Empty;
                webUi = null;
                imsiSwitch = 0;
                embedded = false;
            }

            string adapterInstanceId = string.Empty;
            Guid netAdapterId = Guid.Empty;
            List<string> adapterDescriptions = new List<string>();
            List<string> portNames = new List<string>();
            List<string> deviceDescriptions = new List<string>();
            List<string> portDescriptions = new List<string>();
            List<string> driverVersionsOnAdapter = new List<string>();
            List<string> driverVersionsOnPort = new List<string>();
            List<string> driverVersionsOnDevice = new List<string>();

            List<IL1DeviceInterface> deviceInterfaces = new List<IL1DeviceInterface>();
            deviceAccessDevice.GetChildren(deviceInterfaces);

            // Children are sorted into network adapters, modems and COM ports. For adapters only
            // the last one's instance ID and unique ID survive. Descriptions and driver versions
            // are kept per kind, in child order, so that matching indexes can be paired later.
            foreach (IL1DeviceInterface deviceInterface in deviceInterfaces)
            {
                IL1NetworkAdapter networkAdapter = deviceInterface as IL1NetworkAdapter;

                if (networkAdapter != null)
                {
                    adapterInstanceId = networkAdapter.InstanceId;

                    netAdapterId = networkAdapter.UniqueId;

                    adapterDescriptions.Add(networkAdapter.Description);

                    driverVersionsOnAdapter.Add(networkAdapter.DriverVersion);

                    continue;
                }

                IL1Modem modem = deviceInterface as IL1Modem;

                if (modem != null)
                {
                    string portName = modem.PortName;

                    if (!string.IsNullOrEmpty(portName))
                    {
                        portNames.Add(portName);
                    }

                    deviceDescriptions.Add(modem.Description);

                    driverVersionsOnDevice.Add(modem.DriverVersion);

                    continue;
                }

                IL1ComPort comPort = deviceInterface as IL1ComPort;

                if (comPort != null)
                {
                    string portName = comPort.PortName;
                    string deviceDescription = comPort.Description;

                    if (!string.IsNullOrEmpty(portName))
                    {
                        // COM ports whose description contains GPS or NMEA are left out of the
                        // port list, but their description and driver version still count toward
                        // the friendly name.
                        if (string.IsNullOrEmpty(deviceDescription) || (!deviceDescription.Contains("GPS") && !deviceDescription.Contains("NMEA")))
                        {
                            portNames.Add(portName);
                        }
                    }

                    portDescriptions.Add(deviceDescription);

                    driverVersionsOnPort.Add(comPort.DriverVersion);

                    continue;
                }
            }

            // A device without a network adapter child is rejected, because device selection
            // passes the adapter instance ID and the entry needs the adapter's unique ID.
            if (string.IsNullOrEmpty(adapterInstanceId))
            {
                logger.Log(TraceLevel.Warning, DeviceWithInstanceIdHasProblems, "SdkAndDeviceCore.UpdatePresentCoreDevice", parentInstanceId, "has empty adapter instance ID");
                return Tuple.Create(false, obsoleteDevicesCount, affectedAllCoreDevices);
            }

            if (netAdapterId == Guid.Empty)
            {
                logger.Log(TraceLevel.Warning, DeviceWithInstanceIdHasProblems, "SdkAndDeviceCore.UpdatePresentCoreDevice", parentInstanceId, "has empty adapter unique ID");
                return Tuple.Create(false, obsoleteDevicesCount, affectedAllCoreDevices);
            }

            // Joins the port names with ';' and trims the trailing separator. Ports COM3 and COM5
            // give "COM3;COM5", and no ports give an empty string.
            string comPort_ = string.Empty;

            foreach (string portName in portNames)
            {
                comPort_ += string.Format("{0};", portName);
            }

            comPort_ = comPort_.TrimEnd(';');

            // Descriptions and driver versions are concatenated in the same kind order: adapter,
            // modem, port. Index i in one list therefore belongs to index i in the other. The
            // first non-empty description wins, together with its driver version.
            List<string> descriptions = new List<string>(adapterDescriptions);
            descriptions.AddRange(deviceDescriptions);
            descriptions.AddRange(portDescriptions);

            List<string> driverVersions = new List<string>(driverVersionsOnAdapter);
            driverVersions.AddRange(driverVersionsOnDevice);
            driverVersions.AddRange(driverVersionsOnPort);

            int count = descriptions.Count;

            string friendlyName = string.Empty;
            string driverVersion = string.Empty;

            for (int i = 0; i < count; i++)
            {
                string currentFriendlyName = descriptions[i];

                if (!string.IsNullOrEmpty(currentFriendlyName))
                {
                    friendlyName = currentFriendlyName;
                    driverVersion = driverVersions[i];
                    break;
                }
            }

            // If no child has a description, the composite device's own description and driver
            // version are used. A device with no name at all is rejected.
            if (string.IsNullOrEmpty(friendlyName))
            {
                driverVersion = deviceAccessDevice.DriverVersion;

                friendlyName = deviceAccessDevice.Description;

                if (string.IsNullOrEmpty(friendlyName))
                {
                    logger.Log(TraceLevel.Warning, DeviceWithInstanceIdHasProblems, "SdkAndDeviceCore.UpdatePresentCoreDevice", parentInstanceId, "has empty friendly name");
                    return Tuple.Create(false, obsoleteDevicesCount, affectedAllCoreDevices);
                }
            }

            // A device with no model name from the XML, including every Unknown entry, uses its
            // friendly name as its model.
            if (string.IsNullOrEmpty(modelNameFromXml))
            {
                modelNameFromXml = friendlyName;
            }

            if (string.IsNullOrEmpty(driverVersion))
            {
                driverVersion = "Unknown";
            }

            // The PowerOn feature is set on every present device. UpdateAllCoreDevices does not
            // copy this field onto entries it matches, so it only takes effect for newly added
            // devices; existing entries keep their stored option.
            bool powerOn = OpcoSettings.Profile.Features.PowerOn;

            // An embedded device maps to DeviceType.Embedded with network connectivity; any other
            // maps to External with device connectivity.
            DeviceType type = embedded ? DeviceType.Embedded : DeviceType.External;
            ConnectivityType connectivity = embedded ? ConnectivityType.Network : ConnectivityType.Device;

            TraceLevel traceLevel = TraceLevel.Info;

            // Only the obsolete prefix is searched. Entries already matched or added in this pass
            // lie beyond it, so a second composite device with the same parent instance ID becomes
            // a new entry.
            for (int i = 0; i < obsoleteDevicesCount; i++)
            {
                CoreDevice currentDevice = presentCoreDevices[i];

                if (currentDevice.ParentInstanceId != parentInstanceId)
                {
                    continue;
                }

                // LibraryInfo and the web UI object are compared by reference. Even a matching
                // library loaded as a different object counts as a change.
                if (currentDevice.Manufacturer != manufacturer || currentDevice.Model != modelNameFromXml || currentDevice.Name != friendlyName || !ReferenceEquals(currentDevice.LibraryInfo, libraryInfo) ||
                    currentDevice.AdapterInstanceId != adapterInstanceId || currentDevice.NetAdapterId != netAdapterId || currentDevice.DriverVersion != driverVersion || currentDevice.ComPort != comPort_ ||
                    currentDevice.ImsiSwitch != imsiSwitch || currentDevice.ShouldBeEnabledAfterStart != powerOn || currentDevice.Type != type || currentDevice.Connectivity != connectivity ||
                    !ReferenceEquals(currentDevice.DeviceExtraInformationWebUi, webUi))
                {
                    // Here we know that some of the core device properties has changed...

                    currentDevice.Manufacturer = manufacturer;
                    currentDevice.Model = modelNameFromXml;
                    currentDevice.Name = friendlyName;
                    currentDevice.LibraryInfo = libraryInfo;
                    currentDevice.AdapterInstanceId = adapterInstanceId;
                    currentDevice.NetAdapterId = netAdapterId;
                    currentDevice.DriverVersion = driverVersion;
                    currentDevice.ComPort = comPort_;
                    currentDevice.ImsiSwitch = imsiSwitch;
                    currentDevice.ShouldBeEnabledAfterStart = powerOn;
                    currentDevice.Type = type;
                    currentDevice.Connectivity = connectivity;
                    currentDevice.DeviceExtraInformationWebUi = webUi;

                    affectedAllCoreDevices = true;

                    logger.Log(traceLevel, "{0}: present core device is updated -> {1}", "SdkAndDeviceCore.UpdatePresentCoreDevice", currentDevice);
                }

                // The matched entry is moved to the end and the count lowered. The entries still
                // in front are those not yet seen in this snapshot.
                presentCoreDevices.RemoveAt(i);
                obsoleteDevicesCount--;

                presentCoreDevices.Add(currentDevice);

                return Tuple.Create(false, obsoleteDevicesCount, affectedAllCoreDevices);
            }

            // New present entries have no UniqueId yet. UpdateAllCoreDevices gives a copy a fresh
            // GUID when it adds that copy to allCoreDevices, while this object keeps Guid.Empty.
            CoreDevice newDevice = new CoreDevice(parentInstanceId, parentDeviceId)
            {
                UniqueId = Guid.Empty,
                Manufacturer = manufacturer,
                Model = modelNameFromXml,
                Name = friendlyName,
                LibraryInfo = libraryInfo,
                AdapterInstanceId = adapterInstanceId,
                NetAdapterId = netAdapterId,
                DriverVersion = driverVersion,
                ComPort = comPort_,
                ImsiSwitch = imsiSwitch,
                ShouldBeEnabledAfterStart = powerOn,
                ShouldBeDisabledBeforeExit = false,
                Type = type,
                SupportedRatPreferences = 0,
                SelectedRatPreference = 0,
                IsPresent = true,
                Connectivity = connectivity,
                FirmwareVersion = string.Empty,
                Imei = string.Empty,
                LastUserActionWasDisabling = false,
                PinShouldBeSaved = false,
                EncryptedPinCode = string.Empty,
                DecryptedPinCode = string.Empty,
                DeviceExtraInformationWebUi = webUi
            };

            presentCoreDevices.Add(newDevice);

            logger.Log(traceLevel, "{0}: present core device is added -> {1}", "SdkAndDeviceCore.UpdatePresentCoreDevice", newDevice);

            return Tuple.Create(true, obsoleteDevicesCount, affectedAllCoreDevices);
        }

        /// <summary>
        /// Enumerates composite devices outside the lock, because the call goes to device access,
        /// then applies them under the lock. firstDeviceInfoUpdate is true only on the call where
        /// SetDeviceAccessInfoIsReceived(true) reports a change, which is the first snapshot after
        /// start.
        /// </summary>
        private void UpdatePresentAndAllCoreDevices(bool updateFromDeviceAccess)
        {
            TraceLevel traceLevel = TraceLevel.Info;
            logger.Log(traceLevel, "{0}: updateFromDeviceAccess={1}", "SdkAndDeviceCore.UpdatePresentAndAllCoreDevices", updateFromDeviceAccess);

            List<IL1CompositeDevice> deviceAccessCompositeDevices = new List<IL1CompositeDevice>();

            bool firstDeviceInfoUpdate;

            if (updateFromDeviceAccess)
            {
                parent.masterDeviceManager.GetCompositeDevices(deviceAccessCompositeDevices);
                logger.Log(traceLevel, "{0}: {1} composite devices are retrieved from device access.", "SdkAndDeviceCore.UpdatePresentAndAllCoreDevices", deviceAccessCompositeDevices.Count);
            }

            lock (parent.informationLock)
            {
                firstDeviceInfoUpdate = false;

                if (updateFromDeviceAccess)
                {
                    firstDeviceInfoUpdate = SdkAndDeviceCoreVariables.SetDeviceAccessInfoIsReceived(true);
                }

                UpdatePresentAndAllCoreDevices(deviceAccessCompositeDevices, firstDeviceInfoUpdate);
            }
        }

        /// <summary>
        /// The caller must hold informationLock. Example: the previous present list is [P1,P2] and
        /// the snapshot has P2 and a new N. The count starts at 2. P2 is matched, moved to the end
        /// and the count drops to 1, giving [P1,P2]. N is not found in the first entry and is
        /// appended: [P1,P2,N]. The loop then removes P1, leaving [P2,N].
        /// </summary>
        private void UpdatePresentAndAllCoreDevices(IEnumerable<IL1CompositeDevice> deviceAccessDevices, bool firstDeviceInfoUpdate)
        {
            TraceLevel traceLevel = TraceLevel.Info;
            logger.Log(traceLevel, "{0}: firstDeviceInfoUpdate={1}", "SdkAndDeviceCore.UpdatePresentAndAllCoreDevices", firstDeviceInfoUpdate);

            bool presentCoreDeviceAdded = false;
            bool presentCoreDeviceRemoved = false;

            // From the viewpoint of the update of the list of all core devices we treat update of present core device as removing and adding action.
            bool affectedAllCoreDevices = false;

            int obsoleteDevicesCount = presentCoreDevices.Count;

            foreach (IL1CompositeDevice deviceAccessDevice in deviceAccessDevices)
            {
                if (deviceAccessDevice == null)
                {
                    continue;
                }

                Tuple<bool, int, bool> temp = UpdatePresentCoreDevice(deviceAccessDevice, obsoleteDevicesCount);

                bool added = temp.Item1;
                obsoleteDevicesCount = temp.Item2;
                bool affected = temp.Item3;

                if (added)
                {
                    presentCoreDeviceAdded = true;
                    affectedAllCoreDevices = true;
                }

                if (affected)
                {
                    affectedAllCoreDevices = true;
                }
            }

            // Whatever still sits in the obsolete prefix was not reported by this snapshot and is
            // removed from the front.
            while (obsoleteDevicesCount > 0)
            {
                logger.Log(traceLevel, "{0}: present core device is removed -> {1}", "SdkAndDeviceCore.UpdatePresentAndAllCoreDevices", presentCoreDevices[0]);
                presentCoreDevices.RemoveAt(0);
                obsoleteDevicesCount--;

                presentCoreDeviceRemoved = true;
                affectedAllCoreDevices = true;
            }

            int presentDeviceCount = presentCoreDevices.Count;

            // A true result means the number of present devices changed. The method then refreshes
            // the core state even when this is not the first snapshot.
            bool coreStateIsChanged = SdkAndDeviceCoreVariables.SetNumberOfPresentCoreDevices(presentDeviceCount);

            if (presentCoreDeviceAdded)
            {
                parent.AddNewDeviceAvailable();
            }

            bool allDevicesAreRemoved = presentDeviceCount < 1;

            bool deviceExists = SdkAndDeviceCoreVariables.deviceExists;
            // Always told whether any supported device is left and whether one is selected, even
            // when the lists did not change.
            parent.mobileCoreOnJalnetia.UpdateConnectionStateFromSupportedDevices(allDevicesAreRemoved, deviceExists);

            bool updateCurrentCoreState = firstDeviceInfoUpdate;

            if (coreStateIsChanged)
            {
                updateCurrentCoreState = true;
            }

            if (updateCurrentCoreState)
            {
                parent.UpdateCurrentCoreState("SdkAndDeviceCore.UpdatePresentAndAllCoreDevices");
            }

            // When neither list membership nor any field changed, the remembered list, the profile
            // and the best device are left as they are.
            if (!affectedAllCoreDevices)
            {
                traceLevel = TraceLevel.Verbose;
                logger.Log(traceLevel, "{0}: no reason to update the list of all core devices", "SdkAndDeviceCore.UpdatePresentAndAllCoreDevices");
                return;
            }

            UpdateAllCoreDevices();

            traceLevel = TraceLevel.Info;
            logger.Log(traceLevel, "{0}: the list of all core devices is changed", "SdkAndDeviceCore.UpdatePresentAndAllCoreDevices");
            UpdateUserProfileDeviceList("SdkAndDeviceCore.UpdatePresentAndAllCoreDevices");

            CoreDevice bestDevice = ChooseBestCoreDevice();

            bool showoffPresent = bestDevice != null;

            bool showoffAdded = false;

            // Devices in the very first snapshot after start are not reported as newly added.
            // Removals and whether a best device exists are always reported.
            if (!firstDeviceInfoUpdate)
            {
                showoffAdded = presentCoreDeviceAdded;
            }

            bool showoffRemoved = presentCoreDeviceRemoved;

            string resultOfUpdate = string.Format("[presentCoreDeviceAdded={0};presentCoreDeviceRemoved={1};firstDeviceInfoUpdate={2}]", presentCoreDeviceAdded, presentCoreDeviceRemoved, firstDeviceInfoUpdate);
            string resultOfSwitch = string.Format("[showoffAdded={0};showoffRemoved={1};showoffPresent={2}]", showoffAdded, showoffRemoved, showoffPresent);
            logger.Log(traceLevel, "{0}: {1} -> {2}", "SdkAndDeviceCore.UpdatePresentAndAllCoreDevices", resultOfUpdate, resultOfSwitch);
            // The showoff event is queued before UpdateBestCoreDevice runs. Handlers may therefore
            // see the state from before the deselect chain starts.
            parent.delegateHandler.AsyncInvoke(ShowoffsShouldBeUpdated, showoffAdded, showoffRemoved, showoffPresent);

            UpdateBestCoreDevice(bestDevice);
        }

        /// <summary>
        /// Marks every remembered entry absent. Each present device is then matched to the first
        /// remembered entry with the same device ID, compared case-insensitively, and that entry
        /// takes the hardware values and is marked present. Unmatched present devices become new
        /// entries. Copies of them get fresh GUIDs and are placed at the front, so a newly plugged
        /// device comes first when the best device is chosen.
        /// </summary>
        private void UpdateAllCoreDevices()
        {
            TraceLevel traceLevel = TraceLevel.Info;
            logger.Log(traceLevel, "SdkAndDeviceCore.UpdateAllCoreDevices");

            // From the viewpoint of the list of all core devices this call always updates it,
            // so no subsequent call of UpdateAllCoreDevices() is needed!

            foreach (CoreDevice device in allCoreDevices)
            {
                device.IsPresent = false;
            }

            List<CoreDevice> newlyAddedDevices = new List<CoreDevice>();

            foreach (CoreDevice obsoleteDevice in presentCoreDevices)
            {
                string parentId = obsoleteDevice.ParentDeviceId;

                bool found = false;

                foreach (CoreDevice device in allCoreDevices)
                {
                    if (!device.ParentDeviceId.Equals(parentId, StringComparison.OrdinalIgnoreCase))
                    {
                        continue;
                    }

                    found = true;

                    // The instance ID may differ after its first two parts while the device ID
                    // matches, so it is refreshed. Manufacturer, model, firmware, IMEI, PIN and
                    // the power and RAT options are not copied; the remembered entry keeps its own
                    // values.
                    device.ParentInstanceId = obsoleteDevice.ParentInstanceId;
                    device.Name = obsoleteDevice.Name;
                    device.LibraryInfo = obsoleteDevice.LibraryInfo;
                    device.AdapterInstanceId = obsoleteDevice.AdapterInstanceId;
                    device.NetAdapterId = obsoleteDevice.NetAdapterId;
                    device.DriverVersion = obsoleteDevice.DriverVersion;
                    device.ComPort = obsoleteDevice.ComPort;
                    device.ImsiSwitch = obsoleteDevice.ImsiSwitch;
                    device.Type = obsoleteDevice.Type;
                    device.IsPresent = true;
                    device.Connectivity = obsoleteDevice.Connectivity;
                    device.DeviceExtraInformationWebUi = obsoleteDevice.DeviceExtraInformationWebUi;

                    break;
                }

                if (!found)
                {
                    newlyAddedDevices.Add(obsoleteDevice);
                }
            }

            int count = newlyAddedDevices.Count;

            if (count < 1)
            {
                return;
            }

            // Only when several new devices arrive in one pass is the user asked which one should
            // lead. A single new device goes first without asking.
            if (count > 1)
            {
                traceLevel = TraceLevel.Info;
                logger.Log(traceLevel, "{0}: there are {1} device(s) to be added, so the user is to be asked", "SdkAndDeviceCore.UpdateAllCoreDevices", count);

                List<string> newlyAddedDeviceModels = new List<string>();

                foreach (CoreDevice newlyAddedDevice in newlyAddedDevices)
                {
                    newlyAddedDeviceModels.Add(newlyAddedDevice.Model);
                }

                // The handler runs on this thread while the caller holds informationLock, so the
                // update waits for the user's answer.
                Tuple<bool, int> temp = InvokeMultipleDevicesShouldBeDisplayed(newlyAddedDeviceModels);

                bool selected = temp.Item1;
                int index = temp.Item2;

                // The chosen device moves to the front of the new devices, and therefore to the
                // front of allCoreDevices below.
                if (selected)
                {
                    CoreDevice selectedDevice = newlyAddedDevices[index];

                    newlyAddedDevices.RemoveAt(index);
                    newlyAddedDevices.Insert(0, selectedDevice);
                }
            }

            List<CoreDevice> reorderedNewlyAddedDevices = new List<CoreDevice>();

            List<Guid> alreadyUsedUniqueIds = new List<Guid>();

            foreach (CoreDevice device in allCoreDevices)
            {
                alreadyUsedUniqueIds.Add(device.UniqueId);
            }

            foreach (CoreDevice device in newlyAddedDevices)
            {
                Guid uniqueId = Guid.Empty;

                bool success = false;

                // The list of used IDs grows as each new device is given one, so two devices added
                // in the same pass never share an ID.
                for (int i = 0; i < MaxNewGuidCreationCount; i++)
                {
                    uniqueId = Guid.NewGuid();

                    if (uniqueId == Guid.Empty)
                    {
                        continue;
                    }

                    if (alreadyUsedUniqueIds.Contains(uniqueId))
                    {
                        continue;
                    }

                    success = true;
                    break;
                }

                if (!success)
                {
                    string msg = string.Format("could not get unique GUID (after {0} tries)", MaxNewGuidCreationCount);
                    logger.Log(traceLevel, DeviceWithInstanceIdHasProblems, "SdkAndDeviceCore.UpdateAllCoreDevices", device.ParentInstanceId, msg);
                    continue;
                }

                // A new object is stored in allCoreDevices. The present-list entry it was built
                // from keeps Guid.Empty, and later updates reach the remembered entry only through
                // device-ID matching.
                CoreDevice reorderedNewlyAddedDevice = new CoreDevice(device)
                {
                    UniqueId = uniqueId
                };

                alreadyUsedUniqueIds.Add(uniqueId);

                reorderedNewlyAddedDevices.Add(reorderedNewlyAddedDevice);
            }

            // Final order: new devices in the chosen order, followed by the previously remembered
            // entries in their old order.
            reorderedNewlyAddedDevices.AddRange(allCoreDevices);

            allCoreDevices.Clear();
            allCoreDevices.AddRange(reorderedNewlyAddedDevices);
        }

        /// <summary>
        /// Returns (false, -1) when no handler is attached, which leaves the new devices in
        /// snapshot order. Otherwise it returns what the handler put into the argument object.
        /// </summary>
        private Tuple<bool, int> InvokeMultipleDevicesShouldBeDisplayed(IEnumerable<string> deviceModels)
        {
            TraceLevel traceLevel = TraceLevel.Info;

            bool selected = false;
            int selectedIndex = -1;

            Action<IL2MultipleDevicesArguments> eventHandler = MultipleDevicesShouldBeDisplayed;

            if (eventHandler != null)
            {
                MultipleDevicesArguments eventArguments = new MultipleDevicesArguments(deviceModels);

                logger.Log(traceLevel, "{0}: ask the user about multiple new devices", "SdkAndDeviceCore.InvokeMultipleDevicesShouldBeDisplayed");
                eventHandler(eventArguments);
                logger.Log(traceLevel, "{0}: the user answers about multiple new devices", "SdkAndDeviceCore.InvokeMultipleDevicesShouldBeDisplayed");

                selected = eventArguments.DeviceIndexWasSelected;
                selectedIndex = eventArguments.SelectedDeviceIndex;
            }

            return Tuple.Create(selected, selectedIndex);
        }

        #endregion

        #region updating best device

        /// <summary>
        /// Returns the first present entry in allCoreDevices order whose library is not flagged as
        /// unloadable, unable to take the start command or unable to start. These flags are set by
        /// the load and start failures further down, so calling this again after a failure moves on
        /// to the next candidate. It returns null when no entry qualifies.
        /// </summary>
        private CoreDevice ChooseBestCoreDevice()
        {
            TraceLevel traceLevel = TraceLevel.Info;
            logger.Log(traceLevel, "SdkAndDeviceCore.ChooseBestCoreDevice");

            traceLevel = TraceLevel.Verbose;

            foreach (CoreDevice device in allCoreDevices)
            {
                if (!device.IsPresent)
                {
                    logger.Log(traceLevel, "{0}: skipped because it is not present", "SdkAndDeviceCore.ChooseBestCoreDevice");
                    continue;
                }

                JalnetiaLibraryInfo libraryInfo = device.LibraryInfo;

                if (libraryInfo.CannotBeLoaded)
                {
                    logger.Log(traceLevel, "{0}: skipped because library cannot be loaded", "SdkAndDeviceCore.ChooseBestCoreDevice");
                    continue;
                }

                if (libraryInfo.StartCommandCannotBeSent)
                {
                    logger.Log(traceLevel, "{0}: skipped because start command cannot be sent", "SdkAndDeviceCore.ChooseBestCoreDevice");
                    continue;
                }

                if (libraryInfo.CannotBeStarted)
                {
                    logger.Log(traceLevel, "{0}: skipped because library cannot be started", "SdkAndDeviceCore.ChooseBestCoreDevice");
                    continue;
                }

                logger.Log(traceLevel, "{0}: returned={1}", "SdkAndDeviceCore.ChooseBestCoreDevice", device);
                return device;
            }

            logger.Log(traceLevel, "{0}: returned=null", "SdkAndDeviceCore.ChooseBestCoreDevice");
            return null;
        }

        /// <summary>
        /// Does nothing when SetBestDevice reports the same device. Otherwise it notifies
        /// customization, records the best device's library (null when there is no best device) and
        /// starts the chain by deselecting the current device.
        /// </summary>
        private void UpdateBestCoreDevice(CoreDevice bestDevice)
        {
            TraceLevel traceLevel = TraceLevel.Verbose;
            logger.Log(traceLevel, "SdkAndDeviceCore.UpdateBestCoreDevice");

            bool changed = SdkAndDeviceCoreVariables.SetBestDevice(bestDevice);

            if (!changed)
            {
                logger.Log(traceLevel, "{0}: best device is the same - nothing to be done", "SdkAndDeviceCore.UpdateBestCoreDevice");
                return;
            }

            NotifyCustomizationAboutBestDevice();

            JalnetiaLibraryInfo bestLibraryInfo = null;

            if (bestDevice != null)
            {
                bestLibraryInfo = bestDevice.LibraryInfo;
            }

            SdkAndDeviceCoreVariables.SetBestLibraryInfo(bestLibraryInfo);

            logger.Log(traceLevel, "{0}: best device is changed - deselect the selected device", "SdkAndDeviceCore.UpdateBestCoreDevice");
            DeselectSelectedDevice();
        }

        /// <summary>
        /// The model is read while the caller holds the lock; only the notification runs on the
        /// pool.
        /// </summary>
        private void NotifyCustomizationAboutBestDevice()
        {
            if (SdkAndDeviceCoreVariables.bestDevice == null)
            {
                return;
            }

            string bestDeviceModel = SdkAndDeviceCoreVariables.bestDevice.Model;

            ThreadPool.QueueUserWorkItem(delegate
            {
                try
                {
                    Publisher.NotifyCustomizationAboutDeviceDetected(bestDeviceModel);
                }
                catch (Exception ex)
                {
                    logger.Log(TraceLevel.Error, ex);
                }
            });
        }

        #endregion

        #region deselecting device

        /// <summary>
        /// First chain step. With no device selected it goes straight to the library. An active
        /// device whose user asked for disabling before exit is disabled internally first, and the
        /// removal continues when that disable finishes or times out. Otherwise the device is
        /// removed at once.
        /// </summary>
        private void DeselectSelectedDevice()
        {
            TraceLevel verbose = TraceLevel.Verbose;
            logger.Log(verbose, "SdkAndDeviceCore.DeselectSelectedDevice");

            if (!SdkAndDeviceCoreVariables.deviceExists)
            {
                logger.Log(verbose, "{0}: no selected device - deselect the selected library", "SdkAndDeviceCore.DeselectSelectedDevice");
                DeselectSelectedLibrary();
                return;
            }

            if (SdkAndDeviceCoreVariables.deviceIsActive && SdkAndDeviceCoreVariables.selectedDevice.ShouldBeDisabledBeforeExit)
            {
                logger.Log(verbose, "{0}: selected device needs final disabling - disable it", "SdkAndDeviceCore.DeselectSelectedDevice");
                // Passing false for externalAction marks the disable as internal. Its completion
                // calls RemoveSelectedDevice, and it arms the 10-second disabling timer.
                SoftwareEnableOrDisableDevice(SdkAndDeviceCoreVariables.selectedDeviceId, false, false);
                return;
            }

            logger.Log(verbose, "{0}: selected device does not need final disabling - remove it", "SdkAndDeviceCore.DeselectSelectedDevice");
            RemoveSelectedDevice();
        }

        private void RemoveSelectedDevice()
        {
            TraceLevel verbose = TraceLevel.Verbose;
            logger.Log(verbose, "SdkAndDeviceCore.RemoveSelectedDevice");

            RemoveSelectedDeviceInDeviceAccess();

            logger.Log(verbose, "{0}: selected device is removed - deselect the selected library", "SdkAndDeviceCore.RemoveSelectedDevice");
            DeselectSelectedLibrary();
        }

        /// <summary>
        /// Clears the selection inside device access. A non-zero change mask is passed to
        /// parent.OnInfoChangedInternal so that the resulting change is processed like any other
        /// device-access change; zero means nothing changed.
        /// </summary>
        private void RemoveSelectedDeviceInDeviceAccess()
        {
            L1MobileDeviceAccessChange change = parent.mobileDeviceAccess.SetSelectedDevice(null);

            if (change == 0)
            {
                return;
            }

            TraceLevel traceLevel = TraceLevel.Info;
            logger.Log(traceLevel, "{0}: device removal causes change ({1})", "SdkAndDeviceCore.RemoveSelectedDeviceInDeviceAccess", change);
            parent.OnInfoChangedInternal(change);
        }

        /// <summary>
        /// Second chain step. With no best library the chain ends. With no selected library, the
        /// best library is selected. If the best library is already selected, it is (re)started. A
        /// different selected library is stopped first, and its removal then selects the best
        /// library.
        /// </summary>
        private void DeselectSelectedLibrary()
        {
            TraceLevel verbose = TraceLevel.Verbose;
            logger.Log(verbose, "SdkAndDeviceCore.DeselectSelectedLibrary");

            JalnetiaLibraryInfo bestLibraryInfo = SdkAndDeviceCoreVariables.bestLibraryInfo;

            if (bestLibraryInfo == null)
            {
                logger.Log(verbose, "{0}: best library is null - nothing to be done", "SdkAndDeviceCore.DeselectSelectedLibrary");
                return;
            }

            JalnetiaLibraryInfo selectedLibraryInfo = SdkAndDeviceCoreVariables.selectedLibraryInfo;

            if (selectedLibraryInfo == null)
            {
                logger.Log(verbose, "{0}: selected library is null - select best library", "SdkAndDeviceCore.DeselectSelectedLibrary");
                SelectBestLibrary();
                return;
            }

            if (ReferenceEquals(selectedLibraryInfo, bestLibraryInfo))
            {
                logger.Log(verbose, "{0}: best library is already selected - start selected library", "SdkAndDeviceCore.DeselectSelectedLibrary");
                StartSelectedLibrary();
                return;
            }

            logger.Log(verbose, "{0}: selected library is not the best - stop selected library", "SdkAndDeviceCore.DeselectSelectedLibrary");
            StopSelectedLibrary();
        }

        #endregion

        #region selecting library

        /// <summary>
        /// Assumes bestLibraryInfo is not null; both callers check that first. A manager already
        /// loaded is reused. Otherwise it is requested asynchronously, and OnJalnetiaManagerRetrieved
        /// continues the chain.
        /// </summary>
        private void SelectBestLibrary()
        {
            TraceLevel verbose = TraceLevel.Verbose;
            logger.Log(verbose, "SdkAndDeviceCore.SelectBestLibrary");

            JalnetiaLibraryInfo bestLibrayInfo = SdkAndDeviceCoreVariables.bestLibraryInfo;

            if (bestLibrayInfo.Manager != null)
            {
                logger.Log(verbose, "{0}: JALNETIA manager is already loaded - start selected library", "SdkAndDeviceCore.SelectBestLibrary");
                parent.mobileDeviceAccess.AttachToObjects(bestLibrayInfo.Manager);
                SetSelectedLibraryInfo(bestLibrayInfo);
                StartSelectedLibrary();
                return;
            }

            logger.Log(verbose, "{0}: JALNETIA manager is not loaded yet - get it", "SdkAndDeviceCore.SelectBestLibrary");
            // The pending library is remembered so that OnJalnetiaManagerRetrieved can match the
            // answer by name and ignore answers meant for other libraries.
            SdkAndDeviceCoreVariables.SetLibraryInfoForGettingJalnetiaManager(bestLibrayInfo);
            parent.mobileDeviceAccess.GetJalnetiaManager(bestLibrayInfo.Name, bestLibrayInfo.Namespace, bestLibrayInfo.Path);
        }

        /// <summary>
        /// Stores the library info, name, version and quickstart flag, writes the name (or None) to
        /// the registry and queues LibraryInfoChanged. RemoveSelectedLibrary calls it with null to
        /// clear everything.
        /// </summary>
        private void SetSelectedLibraryInfo(JalnetiaLibraryInfo libraryInfo)
        {
            string name;
            string version;
            bool quickstart;

            if (libraryInfo == null)
            {
                name = string.Empty;
                version = string.Empty;
                quickstart = false;
            }
            else
            {
                name = libraryInfo.Name;
                version = libraryInfo.Version;
                quickstart = libraryInfo.IsQuickstart;
            }

            SdkAndDeviceCoreVariables.SetSelectedLibraryInfo(libraryInfo);
            SdkAndDeviceCoreVariables.SetSelectedLibraryName(name);
            SdkAndDeviceCoreVariables.SetSelectedLibraryVersion(version);
            SdkAndDeviceCoreVariables.SetSelectedLibraryIsQuickstart(quickstart);

            string v = name;
            if (string.IsNullOrEmpty(v))
            {
                v = "None";
            }
            RegistryData.WriteVfUser(DeviceAccessRegistryValue, v);

            parent.delegateHandler.AsyncInvoke(LibraryInfoChanged, name, quickstart);
        }

        /// <summary>
        /// Answers that do not match the pending library name are ignored. A null manager marks the
        /// library as unloadable and picks a best device again, which now skips every entry using
        /// that library. A loaded manager is kept on the library info, so later selections of the
        /// same library go straight to starting it.
        /// </summary>
        internal void OnJalnetiaManagerRetrieved(string libraryName, object jalnetiaManager)
        {
            TraceLevel traceLevel = TraceLevel.Verbose;
            logger.Log(traceLevel, "{0}: libraryName={1}; jalnetiaManager={2}", "SdkAndDeviceCore.OnJalnetiaManagerRetrieved", libraryName, jalnetiaManager);

            lock (parent.informationLock)
            {
                JalnetiaLibraryInfo libraryInfoForGettingJalnetiaManager = SdkAndDeviceCoreVariables.libraryInfoForGettingJalnetiaManager;

                if (libraryInfoForGettingJalnetiaManager == null || libraryInfoForGettingJalnetiaManager.Name != libraryName)
                {
                    traceLevel = TraceLevel.Warning;
                    logger.Log(traceLevel, "{0}: not looking for JALNETIA manager for library {1}", "SdkAndDeviceCore.OnJalnetiaManagerRetrieved", libraryName);
                    return;
                }

                if (jalnetiaManager == null)
                {
                    logger.Log(TraceLevel.Error, "{0}: JALNETIA manager for {1} cannot be loaded - choose best device", "SdkAndDeviceCore.OnJalnetiaManagerRetrieved", libraryName);
                    libraryInfoForGettingJalnetiaManager.Manager = null;
                    libraryInfoForGettingJalnetiaManager.CannotBeLoaded = true;
                    SdkAndDeviceCoreVariables.SetLibraryInfoForGettingJalnetiaManager(null);

                    CoreDevice bestDevice = ChooseBestCoreDevice();
                    UpdateBestCoreDevice(bestDevice);

                    return;
                }

                traceLevel = TraceLevel.Verbose;
                logger.Log(traceLevel, "{0}: JALNETIA manager for {1} is loaded - start selected library", "SdkAndDeviceCore.OnJalnetiaManagerRetrieved", libraryName);
                libraryInfoForGettingJalnetiaManager.Manager = jalnetiaManager;
                SdkAndDeviceCoreVariables.SetLibraryInfoForGettingJalnetiaManager(null);
                parent.mobileDeviceAccess.AttachToObjects(jalnetiaManager);
                SetSelectedLibraryInfo(libraryInfoForGettingJalnetiaManager);
                StartSelectedLibrary();
            }
        }

        #endregion

        #region starting library

        /// <summary>
        /// If the library is already started, the chain moves on to device selection. Otherwise the
        /// start command is queued, because StartSdk is called outside the lock.
        /// </summary>
        private void StartSelectedLibrary()
        {
            TraceLevel verbose = TraceLevel.Verbose;
            logger.Log(verbose, "SdkAndDeviceCore.StartSelectedLibrary");

            if (SdkAndDeviceCoreVariables.libraryIsStarted)
            {
                logger.Log(verbose, "{0}: selected library is already started - select best device", "SdkAndDeviceCore.StartSelectedLibrary");
                SelectBestDevice(false);
                return;
            }

            logger.Log(verbose, "{0}: selected library is not started yet - start it", "SdkAndDeviceCore.StartSelectedLibrary");
            ThreadPool.QueueUserWorkItem(delegate
            {
                StartSelectedLibraryInThreadPool();
            });
        }

        /// <summary>
        /// Reads the selected library under the lock, sends the start command outside it, and
        /// records the result under the lock again. If the command cannot be sent, the library is
        /// flagged and another best device is chosen. If it was sent, the pending flag is set and
        /// the 10-second timer armed; OnSdkStartingFinished or the timeout then continues.
        /// </summary>
        private void StartSelectedLibraryInThreadPool()
        {
            TraceLevel verbose = TraceLevel.Verbose;
            logger.Log(verbose, "SdkAndDeviceCore.StartSelectedLibraryInThreadPool");

            try
            {
                JalnetiaLibraryInfo selectedLibraryInfo;

                lock (parent.informationLock)
                {
                    selectedLibraryInfo = SdkAndDeviceCoreVariables.selectedLibraryInfo;

                    if (selectedLibraryInfo == null)
                    {
                        verbose = TraceLevel.Warning;
                        logger.Log(verbose, "{0}: no selected library - nothing to be done", "SdkAndDeviceCore.StartSelectedLibraryInThreadPool");
                        return;
                    }

                    // The connection state is updated while the lock is still held, before the
                    // start command goes out.
                    parent.mobileCoreOnJalnetia.UpdateConnectionStateFromStart();
                }

                verbose = TraceLevel.Verbose;
                logger.Log(verbose, "{0}: selected library exists - start it", "SdkAndDeviceCore.StartSelectedLibraryInThreadPool");
                bool success = parent.mobileDeviceAccess.StartSdk();

                lock (parent.informationLock)
                {
                    if (!success)
                    {
                        verbose = TraceLevel.Verbose;
                        logger.Log(verbose, "{0}: start command cannot be sent - choose best device", "SdkAndDeviceCore.StartSelectedLibraryInThreadPool");
                        selectedLibraryInfo.StartCommandCannotBeSent = true;
                        CoreDevice bestDevice = ChooseBestCoreDevice();
                        UpdateBestCoreDevice(bestDevice);
                        return;
                    }

                    verbose = TraceLevel.Verbose;
                    logger.Log(verbose, "{0}: start command was sent - wait for answer or {1}-millisecond-timeout", "SdkAndDeviceCore.StartSelectedLibraryInThreadPool", 10000);

                    SdkAndDeviceCoreVariables.SetLibraryIsBeingStarted(true);
                    startingLibraryTimeout.Change(10000, -1);
                }
            }
            catch (Exception ex)
            {
                logger.Log(TraceLevel.Error, ex);
            }
        }

        /// <summary>
        /// The timer is disarmed first. Then whichever of this callback and the timeout clears the
        /// pending flag first proceeds; the other sees false and returns. Failure flags the library
        /// as unable to start and picks another best device. Success marks the library started and
        /// moves on to device selection.
        /// </summary>
        internal void OnSdkStartingFinished(bool success)
        {
            TraceLevel verbose = TraceLevel.Verbose;
            logger.Log(verbose, "{0}: success={1}", "SdkAndDeviceCore.OnSdkStartingFinished", success);

            lock (parent.informationLock)
            {
                startingLibraryTimeout.Change(-1, -1);

                logger.Log(verbose, "{0}: timer for starting selected library is stopped", "SdkAndDeviceCore.OnSdkStartingFinished");

                bool wasBeingStarted = SdkAndDeviceCoreVariables.SetLibraryIsBeingStarted(false);

                if (!wasBeingStarted)
                {
                    verbose = TraceLevel.Warning;
                    logger.Log(verbose, "{0}: library is not being started - nothing to be done", "SdkAndDeviceCore.OnSdkStartingFinished");
                    return;
                }

                if (!success)
                {
                    JalnetiaLibraryInfo selectedLibraryInfo = SdkAndDeviceCoreVariables.selectedLibraryInfo;

                    if (selectedLibraryInfo == null)
                    {
                        logger.Log(TraceLevel.Error, "{0}: no library is selected - nothing to be done", "SdkAndDeviceCore.OnSdkStartingFinished");
                        return;
                    }

                    verbose = TraceLevel.Verbose;
                    logger.Log(verbose, "{0}: library cannot be started - choose best device", "SdkAndDeviceCore.OnSdkStartingFinished");
                    selectedLibraryInfo.CannotBeStarted = true;

                    CoreDevice bestDevice = ChooseBestCoreDevice();
                    UpdateBestCoreDevice(bestDevice);

                    return;
                }

                verbose = TraceLevel.Verbose;
                logger.Log(verbose, "{0}: library is started - select best device", "SdkAndDeviceCore.OnSdkStartingFinished");

                SdkAndDeviceCoreVariables.SetLibraryIsStarted(true);

                SelectBestDevice(false);
            }
        }

        /// <summary>
        /// Fires 10 seconds after the start command was sent. If the answer has not cleared the
        /// pending flag, the library is flagged as unable to start and another best device is
        /// chosen.
        /// </summary>
        private void TimeoutForStartingSelectedLibrary(object notUsed)
        {
            TraceLevel traceLevel = TraceLevel.Info;
            logger.Log(traceLevel, "SdkAndDeviceCore.TimeoutForStartingSelectedLibrary");

            try
            {
                lock (parent.informationLock)
                {
                    bool wasBeingStarted = SdkAndDeviceCoreVariables.SetLibraryIsBeingStarted(false);

                    if (!wasBeingStarted)
                    {
                        traceLevel = TraceLevel.Warning;
                        logger.Log(traceLevel, "{0}: library is not being started - nothing to be done", "SdkAndDeviceCore.TimeoutForStartingSelectedLibrary");
                        return;
                    }

                    JalnetiaLibraryInfo selectedLibraryInfo = SdkAndDeviceCoreVariables.selectedLibraryInfo;

                    if (selectedLibraryInfo == null)
                    {
                        logger.Log(TraceLevel.Error, "{0}: no library is selected - nothing to be done", "SdkAndDeviceCore.TimeoutForStartingSelectedLibrary");
                        return;
                    }

                    logger.Log(traceLevel, "{0}: library cannot be started - choose best device", "SdkAndDeviceCore.TimeoutForStartingSelectedLibrary");
                    selectedLibraryInfo.CannotBeStarted = true;

                    CoreDevice bestDevice = ChooseBestCoreDevice();
                    UpdateBestCoreDevice(bestDevice);
                }
            }
            catch (Exception ex)
            {
                logger.Log(TraceLevel.Error, ex);
            }
        }

        #endregion

        #region selecting best device

        /// <summary>
        /// Does nothing when the best device is already the selected one (both null counts), or
        /// when there is no best device. Otherwise the select command is queued. timeoutNeeded adds
        /// a 100 ms pause before the command; retries use it.
        /// </summary>
        private void SelectBestDevice(bool timeoutNeeded)
        {
            TraceLevel verbose = TraceLevel.Verbose;
            logger.Log(verbose, "{0}: timeoutNeeded={1}", "SdkAndDeviceCore.SelectBestDevice", timeoutNeeded);

            CoreDevice bestDevice = SdkAndDeviceCoreVariables.bestDevice;

            if (ReferenceEquals(SdkAndDeviceCoreVariables.selectedDevice, bestDevice))
            {
                logger.Log(verbose, "{0}: best device is already selected - nothing to be done", "SdkAndDeviceCore.SelectBestDevice");
                return;
            }

            if (bestDevice == null)
            {
                logger.Log(TraceLevel.Error, "{0}: no best device - nothing to be done", "SdkAndDeviceCore.SelectBestDevice");
                return;
            }

            logger.Log(verbose, "{0}: best device is not selected yet - select it", "SdkAndDeviceCore.SelectBestDevice");
            ThreadPool.QueueUserWorkItem(delegate
            {
                SelectBestDeviceInThreadPool(timeoutNeeded);
            });
        }

        /// <summary>
        /// Reads the best device and marks the selection as pending under the lock, then sends the
        /// command outside the lock with the parent instance ID, adapter instance ID, library name
        /// and port list.
        /// </summary>
        private void SelectBestDeviceInThreadPool(bool timeoutNeeded)
        {
            TraceLevel verbose = TraceLevel.Verbose;
            logger.Log(verbose, "{0}: timeoutNeeded={1}", "SdkAndDeviceCore.SelectBestDeviceInThreadPool", timeoutNeeded);

            try
            {
                if (timeoutNeeded)
                {
                    verbose = TraceLevel.Verbose;
                    logger.Log(verbose, "{0}: {1}-millisecond-timeout starts", "SdkAndDeviceCore.SelectBestDeviceInThreadPool", 100);
                    Thread.Sleep(100);
                    logger.Log(verbose, "{0}: timeout is finished", "SdkAndDeviceCore.SelectBestDeviceInThreadPool");
                }

                CoreDevice bestDevice;

                lock (parent.informationLock)
                {
                    bestDevice = SdkAndDeviceCoreVariables.bestDevice;

                    if (bestDevice == null)
                    {
                        verbose = TraceLevel.Warning;
                        logger.Log(verbose, "{0}: no best device - nothing to be done", "SdkAndDeviceCore.SelectBestDeviceInThreadPool");
                        return;
                    }

                    // Set before the command is sent: the answer may come before SelectDevice returns.
                    SdkAndDeviceCoreVariables.SetDeviceIsBeingSelected(true);
                }

                string instanceId = bestDevice.ParentInstanceId;
                string adapterInstanceId = bestDevice.AdapterInstanceId;
                string libraryName = bestDevice.LibraryInfo.Name;
                string comPortName = bestDevice.ComPort;
                bool success = parent.mobileDeviceAccess.SelectDevice(instanceId, adapterInstanceId, libraryName, comPortName);

                lock (parent.informationLock)
                {
                    if (!success)
                    {
                        verbose = TraceLevel.Verbose;
                        logger.Log(verbose, "{0}: select command cannot be sent - select best device", "SdkAndDeviceCore.SelectBestDeviceInThreadPool");
                        // When the command cannot be sent, selection is retried after the 100 ms
                        // pause. This repeats for as long as sending fails and the best device is
                        // not yet selected.
                        SelectBestDevice(true);
                        return;
                    }

                    verbose = TraceLevel.Verbose;
                    logger.Log(verbose, "{0}: select command was sent - wait for answer or {1}-millisecond-timeout", "SdkAndDeviceCore.SelectBestDeviceInThreadPool", 15000);

                    // The answer is expected within 15 seconds, either through
                    // OnSelectingDeviceFinished or through the selection timeout.
                    selectingDeviceTimeout.Change(15000, -1);
                }
            }
            catch (Exception ex)
            {
                logger.Log(TraceLevel.Error, ex);
            }
        }

        /// <summary>
        /// Checks the answer before passing it to device access. A reply that is not pending, that
        /// comes when no best device exists, or that names neither the best device's parent nor
        /// adapter instance ID (compared case-insensitively) is replaced by null. Afterwards it
        /// retries selection if no device exists, enables the device initially if that is due, or
        /// else applies the stored RAT preference.
        /// </summary>
        internal void OnSelectingDeviceFinished(string deviceInstanceId, object selectedDevice)
        {
            TraceLevel verbose = TraceLevel.Verbose;
            deviceInstanceId = deviceInstanceId ?? string.Empty;
            logger.Log(verbose, "{0}: deviceInstanceId={1}", "SdkAndDeviceCore.OnSelectingDeviceFinished", deviceInstanceId);

            lock (parent.informationLock)
            {
                selectingDeviceTimeout.Change(-1, -1);

                logger.Log(verbose, "{0}: timer for selecting best device is stopped", "SdkAndDeviceCore.OnSelectingDeviceFinished");

                bool wasBeingSelected = SdkAndDeviceCoreVariables.SetDeviceIsBeingSelected(false);

                if (!wasBeingSelected)
                {
                    if (selectedDevice != null)
                    {
                        verbose = TraceLevel.Warning;
                        logger.Log(verbose, "{0}: device is not being selected - discard selected device", "SdkAndDeviceCore.OnSelectingDeviceFinished");
                        selectedDevice = null;
                    }
                }
                else
                {
                    CoreDevice bestDevice = SdkAndDeviceCoreVariables.bestDevice;

                    if (bestDevice == null)
                    {
                        logger.Log(TraceLevel.Error, "{0}: no device is chosen", "SdkAndDeviceCore.OnSelectingDeviceFinished");
                        selectedDevice = null;
                    }
                    else
                    {
                        string parentInstanceId = bestDevice.ParentInstanceId;
                        string adapterInstanceId = bestDevice.AdapterInstanceId;

                        if (!parentInstanceId.Equals(deviceInstanceId, StringComparison.OrdinalIgnoreCase) && !adapterInstanceId.Equals(deviceInstanceId, StringComparison.OrdinalIgnoreCase) &&
                            selectedDevice != null)
                        {
                            logger.Log(TraceLevel.Error, "{0}: wrong device is selected - discard selected device", "SdkAndDeviceCore.OnSelectingDeviceFinished");
                            selectedDevice = null;
                        }
                    }
                }

                // Device access takes the checked selection, possibly null. The resulting change
                // is passed through parent.OnInfoChangedInternal, which updates the shared device
                // variables used just below.
                L1MobileDeviceAccessChange change = parent.mobileDeviceAccess.SetSelectedDevice(selectedDevice);

                if (change != 0)
                {
                    TraceLevel traceLevel = TraceLevel.Info;
                    logger.Log(traceLevel, "{0}: device selection causes change ({1})", "SdkAndDeviceCore.OnSelectingDeviceFinished", change);
                    parent.OnInfoChangedInternal(change);
                }

                verbose = TraceLevel.Verbose;

                if (!SdkAndDeviceCoreVariables.deviceExists)
                {
                    CoreDevice bestDevice = SdkAndDeviceCoreVariables.bestDevice;

                    if (bestDevice == null)
                    {
                        logger.Log(verbose, "{0}: no device is chosen - nothing to be done", "SdkAndDeviceCore.OnSelectingDeviceFinished");
                        return;
                    }

                    logger.Log(verbose, "{0}: best device is not selected - select best device", "SdkAndDeviceCore.OnSelectingDeviceFinished");
                    SelectBestDevice(true);
                    return;
                }

                // An initial enable runs only when the device reports SwDisabled, the user's last
                // action was not a disable, and the device's enable-after-start option is set.
                // Once that internal enable finishes, the RAT preference is applied.
                if (SdkAndDeviceCoreVariables.deviceStatus == L1DeviceStatus.SwDisabled &&
                    !SdkAndDeviceCoreVariables.selectedDevice.LastUserActionWasDisabling &&
                    SdkAndDeviceCoreVariables.selectedDevice.ShouldBeEnabledAfterStart)
                {
                    logger.Log(verbose, "{0}: selected device needs initial enabling - enable it", "SdkAndDeviceCore.OnSelectingDeviceFinished");
                    SoftwareEnableOrDisableDevice(SdkAndDeviceCoreVariables.selectedDeviceId, true, false);
                    return;
                }

                ChangeSelectedRatPreference();
            }
        }

        /// <summary>
        /// Fires 15 seconds after the select command. If no answer cleared the pending flag,
        /// selection is retried at once, without the 100 ms pause, as long as a best device exists.
        /// </summary>
        private void TimeoutForSelectingBestDevice(object notUsed)
        {
            TraceLevel traceLevel = TraceLevel.Info;
            logger.Log(traceLevel, "SdkAndDeviceCore.TimeoutForSelectingBestDevice");

            try
            {
                lock (parent.informationLock)
                {
                    bool wasBeingSelected = SdkAndDeviceCoreVariables.SetDeviceIsBeingSelected(false);

                    if (!wasBeingSelected)
                    {
                        traceLevel = TraceLevel.Warning;
                        logger.Log(traceLevel, "{0}: device is not being selected - nothing to be done", "SdkAndDeviceCore.TimeoutForSelectingBestDevice");
                        return;
                    }

                    CoreDevice bestDevice = SdkAndDeviceCoreVariables.bestDevice;

                    if (bestDevice == null)
                    {
                        logger.Log(TraceLevel.Error, "{0}: no device is chosen - nothing to be done", "SdkAndDeviceCore.TimeoutForSelectingBestDevice");
                        return;
                    }

                    traceLevel = TraceLevel.Verbose;
                    logger.Log(traceLevel, "{0}: best device is not selected - select best device", "SdkAndDeviceCore.TimeoutForSelectingBestDevice");
                    SelectBestDevice(false);
                }
            }
            catch (Exception ex)
            {
                logger.Log(TraceLevel.Error, ex);
            }
        }

        #endregion

        #region stopping library

        /// <summary>
        /// A library that is not started is removed at once. Otherwise the stop command is queued
        /// and sent outside the lock.
        /// </summary>
        private void StopSelectedLibrary()
        {
            TraceLevel verbose = TraceLevel.Verbose;
            logger.Log(verbose, "SdkAndDeviceCore.StopSelectedLibrary");

            if (!SdkAndDeviceCoreVariables.libraryIsStarted)
            {
                logger.Log(verbose, "{0}: selected library is already stopped - remove selected library", "SdkAndDeviceCore.StopSelectedLibrary");
                RemoveSelectedLibrary();
                return;
            }

            logger.Log(verbose, "{0}: selected library is not stopped yet - stop it", "SdkAndDeviceCore.StopSelectedLibrary");
            ThreadPool.QueueUserWorkItem(delegate
            {
                StopSelectedLibraryInThreadPool();
            });
        }

        /// <summary>
        /// If the stop command cannot be sent, the library is treated as stopped and removed at
        /// once, without waiting for an answer or a timeout.
        /// </summary>
        private void StopSelectedLibraryInThreadPool()
        {
            TraceLevel verbose = TraceLevel.Verbose;
            logger.Log(verbose, "SdkAndDeviceCore.StopSelectedLibraryInThreadPool");

            try
            {
                JalnetiaLibraryInfo selectedLibraryInfo;

                lock (parent.informationLock)
                {
                    selectedLibraryInfo = SdkAndDeviceCoreVariables.selectedLibraryInfo;

                    if (selectedLibraryInfo == null)
                    {
                        verbose = TraceLevel.Warning;
                        logger.Log(verbose, "{0}: no selected library - nothing to be done", "SdkAndDeviceCore.StopSelectedLibraryInThreadPool");
                        return;
                    }
                }

                verbose = TraceLevel.Verbose;
                logger.Log(verbose, "{0}: selected library exists - stop it", "SdkAndDeviceCore.StopSelectedLibraryInThreadPool");
                bool success = parent.mobileDeviceAccess.StopSdk();

                lock (parent.informationLock)
                {
                    if (!success)
                    {
                        verbose = TraceLevel.Verbose;
                        logger.Log(verbose, "{0}: stop command cannot be sent - remove selected library", "SdkAndDeviceCore.StopSelectedLibraryInThreadPool");
                        SdkAndDeviceCoreVariables.SetLibraryIsStarted(false);
                        RemoveSelectedLibrary();
                        return;
                    }

                    verbose = TraceLevel.Verbose;
                    logger.Log(verbose, "{0}: stop command was sent - wait for answer or {1}-millisecond-timeout", "SdkAndDeviceCore.StopSelectedLibraryInThreadPool", 10000);

                    SdkAndDeviceCoreVariables.SetLibraryIsBeingStopped(true);
                    stoppingLibraryTimeout.Change(10000, -1);
                }
            }
            catch (Exception ex)
            {
                logger.Log(TraceLevel.Error, ex);
            }
        }

        /// <summary>
        /// expected tells whether this answers a stop that was requested. An answer with nothing
        /// pending is ignored when it was expected. An unrequested stop clears the device in device
        /// access and marks the library not started. During system suspend the library stays
        /// selected; otherwise it is removed, and RemoveSelectedLibrary then selects the best
        /// library again. A requested stop removes the library whether or not it succeeded.
        /// </summary>
        internal void OnSdkStoppingFinished(bool expected, bool success, bool systemSuspending)
        {
            TraceLevel verbose = TraceLevel.Verbose;
            logger.Log(verbose, "{0}: expected={1}; success={2}; systemSuspending={3}", "SdkAndDeviceCore.OnSdkStoppingFinished", expected, success, systemSuspending);

            lock (parent.informationLock)
            {
                stoppingLibraryTimeout.Change(-1, -1);
                logger.Log(verbose, "{0}: timer for stopping selected library is stopped", "SdkAndDeviceCore.OnSdkStoppingFinished");

                bool wasBeingStopped = SdkAndDeviceCoreVariables.SetLibraryIsBeingStopped(false);

                if (!wasBeingStopped)
                {
                    if (expected)
                    {
                        verbose = TraceLevel.Warning;
                        logger.Log(verbose, "{0}: library is not being stopped - nothing to be done", "SdkAndDeviceCore.OnSdkStoppingFinished");
                        return;
                    }

                    RemoveSelectedDeviceInDeviceAccess();

                    if (systemSuspending)
                    {
                        verbose = TraceLevel.Verbose;
                        logger.Log(verbose, "{0}: system is suspending - nothing to be done", "SdkAndDeviceCore.OnSdkStoppingFinished");
                        SdkAndDeviceCoreVariables.SetLibraryIsStarted(false);
                        return;
                    }

                    verbose = TraceLevel.Verbose;
                    logger.Log(verbose, "{0}: system is not suspending - remove selected library", "SdkAndDeviceCore.OnSdkStoppingFinished");
                    SdkAndDeviceCoreVariables.SetLibraryIsStarted(false);
                    RemoveSelectedLibrary();
                    return;
                }

                verbose = TraceLevel.Verbose;

                if (success)
                {
                    logger.Log(verbose, "{0}: library is stopped - remove selected library", "SdkAndDeviceCore.OnSdkStoppingFinished");
                }
                else
                {
                    logger.Log(verbose, "{0}: library cannot be stopped - remove selected library", "SdkAndDeviceCore.OnSdkStoppingFinished");
                }

                SdkAndDeviceCoreVariables.SetLibraryIsStarted(false);
                RemoveSelectedLibrary();
            }
        }

        /// <summary>
        /// Fires 10 seconds after the stop command. It gives up waiting, marks the library not
        /// started and removes it, just as a failed stop does.
        /// </summary>
        private void TimeoutForStoppingSelectedLibrary(object notUsed)
        {
            TraceLevel traceLevel = TraceLevel.Info;
            logger.Log(traceLevel, "SdkAndDeviceCore.TimeoutForStoppingSelectedLibrary");

            try
            {
                lock (parent.informationLock)
                {
                    bool wasBeingStopped = SdkAndDeviceCoreVariables.SetLibraryIsBeingStopped(false);

                    if (!wasBeingStopped)
                    {
                        traceLevel = TraceLevel.Warning;
                        logger.Log(traceLevel, "{0}: library is not being stopped - nothing to be done", "SdkAndDeviceCore.TimeoutForStoppingSelectedLibrary");
                        return;
                    }

                    traceLevel = TraceLevel.Verbose;
                    logger.Log(traceLevel, "{0}: library cannot be stopped - remove selected library", "SdkAndDeviceCore.TimeoutForStoppingSelectedLibrary");
                    SdkAndDeviceCoreVariables.SetLibraryIsStarted(false);
                    RemoveSelectedLibrary();
                }
            }
            catch (Exception ex)
            {
                logger.Log(TraceLevel.Error, ex);
            }
        }

        #endregion

        #region deselecting library

        /// <summary>
        /// Last step of library deselection. It clears the selection and detaches from the
        /// manager's objects, then selects the best library if one exists, which leads to loading
        /// and starting it. During Stop the best library is already null, so the chain ends here.
        /// </summary>
        private void RemoveSelectedLibrary()
        {
            TraceLevel verbose = TraceLevel.Verbose;
            logger.Log(verbose, "SdkAndDeviceCore.RemoveSelectedLibrary");

            SetSelectedLibraryInfo(null);
            parent.mobileDeviceAccess.DetachFromObjects();

            if (SdkAndDeviceCoreVariables.bestLibraryInfo == null)
            {
                logger.Log(verbose, "{0}: best library is null - nothing to be done", "SdkAndDeviceCore.RemoveSelectedLibrary");
                return;
            }

            logger.Log(verbose, "{0}: selected library is null - select best library", "SdkAndDeviceCore.RemoveSelectedLibrary");
            SelectBestLibrary();
        }

        #endregion

        #endregion

        #region interfaces to other cores

        /// <summary>
        /// Appends friendly names in allCoreDevices order, absent entries included.
        /// </summary>
        internal void GetDeviceNames(IList<string> deviceNames)
        {
            foreach (CoreDevice coreDevice in allCoreDevices)
            {
                deviceNames.Add(coreDevice.Name);
            }
        }

        /// <summary>
        /// The live list, the selected device and its status are handed to CoreDeviceHandling,
        /// which fills clonedDevices.
        /// </summary>
        internal void GetClonedDevices(IList<Galrotro.Data.WanDevice> clonedDevices)
        {
            List<CoreDevice> clonedCoreDevices = allCoreDevices;
            bool deviceExists = SdkAndDeviceCoreVariables.deviceExists;
            CoreDevice selectedCoreDevice = SdkAndDeviceCoreVariables.selectedDevice;
            bool deviceIsActive = SdkAndDeviceCoreVariables.deviceIsActive;
            L1DeviceStatus deviceStatus = SdkAndDeviceCoreVariables.deviceStatus;
            CoreDeviceHandling.ConvertCoreDevicesIntoRemotingDevices(clonedCoreDevices, deviceExists, selectedCoreDevice, deviceIsActive, deviceStatus, clonedDevices);
        }

        /// <summary>
        /// Builds one GUI entry per remembered device, in list order. The selected-device values
        /// are read once so that every entry is judged against the same selection.
        /// </summary>
        internal void GetDevices(IList<IGuiMobileDevice> devices)
        {
            bool deviceExists = SdkAndDeviceCoreVariables.deviceExists;
            CoreDevice selectedCoreDevice = SdkAndDeviceCoreVariables.selectedDevice;
            bool deviceIsActive = SdkAndDeviceCoreVariables.deviceIsActive;

            foreach (CoreDevice coreDevice in allCoreDevices)
            {
                GuiMobileDevice guiMobileDevice = GetDevice(coreDevice, deviceExists, selectedCoreDevice, deviceIsActive);
                devices.Add(guiMobileDevice);
            }
        }

        /// <summary>
        /// The GUI name is the model, not the friendly name. Only the selected device, and only
        /// while a device exists, is marked current, and only the current device can show as
        /// active. Absent entries are greyed out. Whether enabling or disabling is allowed comes
        /// from the parent for this device's ID.
        /// </summary>
        private GuiMobileDevice GetDevice(CoreDevice coreDevice, bool deviceExists, CoreDevice selectedDevice, bool deviceIsActive)
        {
            GuiMobileDevice guiMobileDevice = new GuiMobileDevice();
            guiMobileDevice.Name = coreDevice.Model;
            guiMobileDevice.IsCurrent = deviceExists && ReferenceEquals(coreDevice, selectedDevice);
            guiMobileDevice.IsActive = guiMobileDevice.IsCurrent ? deviceIsActive : false;
            guiMobileDevice.SupportedConnectionPreferences = coreDevice.SupportedRatPreferences;
            guiMobileDevice.Id = coreDevice.UniqueId;
            guiMobileDevice.PreferredConnection = coreDevice.SelectedRatPreference;
            guiMobileDevice.DeviceIsGreyedOut = !coreDevice.IsPresent;

            const GuiMobileDeviceType embedded = GuiMobileDeviceType.Gui_MobileDevice_Embedded;
            const GuiMobileDeviceType external = GuiMobileDeviceType.Gui_MobileDevice_PCCard_USB;
            GuiMobileDeviceType deviceType = coreDevice.Type == DeviceType.Embedded ? embedded : external;
            guiMobileDevice.DeviceType = deviceType;

            guiMobileDevice.DeviceHasSettings = true;

            bool deviceIsEnabled;
            bool allowed = parent.IsSoftwareEnablingOrDisablingDeviceAllowed(guiMobileDevice.Id, out deviceIsEnabled);
            guiMobileDevice.DeviceIsEnabled = deviceIsEnabled;
            guiMobileDevice.SoftwareEnablingOrDisablingDeviceIsAllowed = allowed;

            return guiMobileDevice;
        }

        #region Sdk and device core -> connection core

        /// <summary>
        /// Returns true only when the supported set changed. If the stored selected preference
        /// shares no bit with the new set, it is reset to 0. For example, a selection of G3only
        /// with a new set of GPRSonly|G4only ends as 0, provided those values do not share bits.
        /// </summary>
        internal bool UpdateSupportedRatPreferences(PreferredWanConnection newValue)
        {
            CoreDevice selectedDevice = SdkAndDeviceCoreVariables.selectedDevice;

            if (selectedDevice == null)
            {
                logger.Log(TraceLevel.Warning, "{0}: core device is not found", "SdkAndDeviceCore.UpdateSupportedRatPreferences");
                return false;
            }

            PreferredWanConnection oldValue = selectedDevice.SupportedRatPreferences;

            if (oldValue == newValue)
            {
                return false;
            }

            string oldSelectedDevice = selectedDevice.ToString();

            selectedDevice.SupportedRatPreferences = newValue;

            if ((selectedDevice.SelectedRatPreference & newValue) == 0)
            {
                selectedDevice.SelectedRatPreference = 0;
            }

            string newSelectedDevice = selectedDevice.ToString();

            logger.Log(TraceLevel.Info, "{0}: {1} -> {2}", "SdkAndDeviceCore.UpdateSupportedRatPreferences", oldSelectedDevice, newSelectedDevice);

            return true;
        }

        /// <summary>
        /// Compares the device's reported preference with the stored one. Equal values change
        /// nothing. If nothing is stored (0) or overwrite is set, the device value is stored and
        /// true is returned. Otherwise the stored value wins and is passed back in userValue so
        /// that the caller can push it to the device.
        /// </summary>
        internal bool UpdateSelectedRatPreference(PreferredWanConnection deviceValue, bool overwrite, out PreferredWanConnection userValue)
        {
            userValue = 0;

            CoreDevice selectedDevice = SdkAndDeviceCoreVariables.selectedDevice;

            if (selectedDevice == null)
            {
                logger.Log(TraceLevel.Warning, "{0}: core device is not found", "SdkAndDeviceCore.UpdateSelectedRatPreference");
                return false;
            }

            PreferredWanConnection coreValue = selectedDevice.SelectedRatPreference;

            if (coreValue == deviceValue)
            {
                logger.Log(TraceLevel.Info, "{0}: both user selection and device selection for core device are the same", "SdkAndDeviceCore.UpdateSelectedRatPreference");
                return false;
            }

            if (coreValue == 0 || overwrite)
            {
                string oldSelectedDevice = selectedDevice.ToString();

                selectedDevice.SelectedRatPreference = deviceValue;

                string newSelectedDevice = selectedDevice.ToString();

                logger.Log(TraceLevel.Info, "{0}: {1} -> {2}", "SdkAndDeviceCore.UpdateSelectedRatPreference", oldSelectedDevice, newSelectedDevice);

                return true;
            }

            userValue = coreValue;

            return false;
        }

        /// <summary>
        /// Compares the preference held by the network and connection core with the one stored on
        /// the selected device. When they differ, the stored device value is sent to the device. It
        /// relies on selectedDevice being non-null; both callers reach it only after a device was
        /// selected.
        /// </summary>
        private void ChangeSelectedRatPreference()
        {
            TraceLevel traceLevel = TraceLevel.Verbose;
            logger.Log(traceLevel, "SdkAndDeviceCore.ChangeSelectedRatPreference");

            PreferredWanConnection userValue = parent.networkAndConnectionCore.SelectedRatPreference;
            PreferredWanConnection deviceValue = SdkAndDeviceCoreVariables.selectedDevice.SelectedRatPreference;

            traceLevel = TraceLevel.Info;

            if (userValue == deviceValue)
            {
                logger.Log(traceLevel, "{0}: already the same RAT preference - nothing to be done", "SdkAndDeviceCore.ChangeSelectedRatPreference");
                return;
            }

            logger.Log(traceLevel, "{0}: user selection ({1}) is different from device selection ({2})", "SdkAndDeviceCore.ChangeSelectedRatPreference", deviceValue, userValue);
            parent.mobileCoreOnJalnetia.SetSelectedRadioAccessTechnology(deviceValue);
        }

        #endregion

        #region transitions for hardware button

        /// <summary>
        /// Three outcomes: not allowed; allowed but an enable or disable is already pending, which
        /// is reported through deviceIsAlreadyBeingEnabledOrDisabled; or allowed, with the current
        /// active state returned as deviceIsEnabled.
        /// </summary>
        internal bool IsSoftwareEnablingOrDisablingDeviceAllowed(out bool deviceIsEnabled, out bool deviceIsAlreadyBeingEnabledOrDisabled)
        {
            deviceIsEnabled = false;
            deviceIsAlreadyBeingEnabledOrDisabled = false;

            bool allowed = false;
            string msg;

            if (SdkAndDeviceCoreVariables.enablingOrDisablingDeviceIsAllowed)
            {
                msg = "basically allowed";
                
                if (SdkAndDeviceCoreVariables.deviceIsBeingEnabled || SdkAndDeviceCoreVariables.deviceIsBeingDisabled)
                {
                    deviceIsAlreadyBeingEnabledOrDisabled = true;
                    msg += ", but enabling/disabling device is already being done";
                }
                else
                {
                    allowed = true;
                    deviceIsEnabled = SdkAndDeviceCoreVariables.deviceIsActive;
                }
            }
            else
            {
                msg = "not allowed";
            }

            if (!allowed)
            {
                TraceLevel traceLevel = TraceLevel.Warning;
                logger.Log(traceLevel, "{0}: {1}", "SdkAndDeviceCore.IsSoftwareEnablingOrDisablingDeviceAllowed", msg);
                return false;
            }

            TraceLevel verbose = TraceLevel.Info;
            logger.Log(verbose, "{0}: YES", "SdkAndDeviceCore.IsSoftwareEnablingOrDisablingDeviceAllowed");
            return true;
        }

        /// <summary>
        /// The public entry marks the action as external, that is, a user action. That records
        /// LastUserActionWasDisabling and sends a GUI message when the action ends.
        /// </summary>
        internal void SoftwareEnableOrDisableDevice(Guid deviceId, bool deviceShouldBeEnabled)
        {
            SoftwareEnableOrDisableDevice(deviceId, deviceShouldBeEnabled, true);
        }

        private void SoftwareEnableOrDisableDevice(Guid deviceId, bool deviceShouldBeEnabled, bool externalAction)
        {
            ThreadPool.QueueUserWorkItem(delegate
            {
                SoftwareEnableOrDisableDeviceInThreadPool(deviceId, deviceShouldBeEnabled, externalAction);
            });
        }

        /// <summary>
        /// Marks the action pending under the lock only if it is allowed and would change the
        /// state. It then calls the SDK outside the lock. A sent command is finished later by
        /// Update or OnSoftwareEnablingOrDisablingDeviceFinished. If the SDK call fails, the
        /// pending flag is cleared here and the failure reported.
        /// </summary>
        private void SoftwareEnableOrDisableDeviceInThreadPool(Guid deviceId, bool deviceShouldBeEnabled, bool externalAction)
        {
            TraceLevel traceLevel = TraceLevel.Info;
            logger.Log(traceLevel, "{0}: deviceId={1}; deviceShouldBeEnabled={2}; externalAction={3}", "SdkAndDeviceCore.SoftwareEnableOrDisableDeviceInThreadPool", deviceId, deviceShouldBeEnabled, externalAction);

            try
            {
                bool updateLastUserActionWasDisabling = externalAction;
                bool sendGuiMessage = externalAction;
                bool internalAction = !externalAction;

                bool allowed;
                bool deviceIsCurrentlyEnabled;
                bool deviceIsAlreadyBeingEnabledOrDisabled;

                lock (parent.informationLock)
                {
                    // Goes through the parent's check, which gets the device ID, rather than the
                    // local overload that takes no device ID.
                    allowed = parent.IsSoftwareEnablingOrDisablingDeviceAllowed(deviceId, out deviceIsCurrentlyEnabled, out deviceIsAlreadyBeingEnabledOrDisabled);

                    if (allowed && deviceIsCurrentlyEnabled != deviceShouldBeEnabled)
                    {
                        if (deviceShouldBeEnabled)
                        {
                            SdkAndDeviceCoreVariables.SetDeviceIsBeingEnabled(true);
                        }
                        else
                        {
                            SdkAndDeviceCoreVariables.SetDeviceIsBeingDisabled(true);
                        }

                        SdkAndDeviceCoreVariables.SetEnablingOrDisablingDeviceIsInternal(internalAction);
                        SdkAndDeviceCoreVariables.SetNotifyAboutEnablingOrDisablingFinished(sendGuiMessage);

                        if (updateLastUserActionWasDisabling)
                        {
                            CoreDevice selectedCoreDevice = SdkAndDeviceCoreVariables.selectedDevice;

                            bool newValue = !deviceShouldBeEnabled;

                            bool updated = CoreDeviceHandling.SetLastUserActionWasDisabling(selectedCoreDevice, newValue);

                            if (updated)
                            {
                                UpdateUserProfileDeviceList("SdkAndDeviceCore.SoftwareEnableOrDisableDeviceInThreadPool");
                            }
                        }

                        parent.ToBeRemovedUpdateState("SdkAndDeviceCore.SoftwareEnableOrDisableDeviceInThreadPool");
                        parent.UpdateCurrentCoreState("SdkAndDeviceCore.SoftwareEnableOrDisableDeviceInThreadPool");
                    }
                }

                // An action that is refused or would not change anything reports failure, unless
                // another enable or disable is already pending; that one will report for itself.
                // For an internal action, the continuation still runs: an aborted initial enable
                // goes on to the RAT preference, and an aborted final disable goes on to removing
                // the device.
                if (!allowed || deviceIsCurrentlyEnabled == deviceShouldBeEnabled)
                {
                    traceLevel = TraceLevel.Info;
                    logger.Log(traceLevel, "{0}: aborting action before calling SDK", "SdkAndDeviceCore.SoftwareEnableOrDisableDeviceInThreadPool");

                    if (!deviceIsAlreadyBeingEnabledOrDisabled)
                    {
                        if (sendGuiMessage)
                        {
                            NotifyGuiAboutEnablingOrDisablingDeviceFinished(false, deviceShouldBeEnabled);
                        }

                        if (internalAction)
                        {
                            InternalEnablingOrDisablingDeviceIsFinishedInThreadPool(false, deviceShouldBeEnabled);
                        }
                    }

                    return;
                }

                logger.Log(TraceLevel.Info, "{0}: performing action in SDK", "SdkAndDeviceCore.SoftwareEnableOrDisableDeviceInThreadPool");
                bool success = parent.mobileDeviceAccess.SetSoftwareEnabled(deviceShouldBeEnabled);

                if (success)
                {
                    if (!deviceShouldBeEnabled && !externalAction)
                    {
                        traceLevel = TraceLevel.Verbose;
                        logger.Log(traceLevel, "{0}: internal disable command was sent - wait for answer or {1}-millisecond-timeout", "SdkAndDeviceCore.SoftwareEnableOrDisableDeviceInThreadPool", 10000);

                        // Only an internal disable is timed, because deselection waits for it.
                        // User actions and internal enables wait for the device's answer without a
                        // timer.
                        disablingDeviceTimeout.Change(10000, -1);
                    }

                    return;
                }

                logger.Log(TraceLevel.Info, "{0}: action in SDK is aborted", "SdkAndDeviceCore.SoftwareEnableOrDisableDeviceInThreadPool");

                // The pending flag may already have been cleared by an answer that arrived in the
                // meantime. Failure is then reported only if this call was the one that cleared
                // it.
                bool wasBeingEnabledOrDisabled;

                lock (parent.informationLock)
                {
                    if (deviceShouldBeEnabled)
                    {
                        wasBeingEnabledOrDisabled = SdkAndDeviceCoreVariables.SetDeviceIsBeingEnabled(false);
                    }
                    else
                    {
                        wasBeingEnabledOrDisabled = SdkAndDeviceCoreVariables.SetDeviceIsBeingDisabled(false);
                    }

                    SdkAndDeviceCoreVariables.SetNotifyAboutEnablingOrDisablingFinished(false);

                    if (wasBeingEnabledOrDisabled)
                    {
                        parent.ToBeRemovedUpdateState("SdkAndDeviceCore.SoftwareEnableOrDisableDeviceInThreadPool");
                        parent.UpdateCurrentCoreState("SdkAndDeviceCore.SoftwareEnableOrDisableDeviceInThreadPool");
                    }
                }
                
                if (wasBeingEnabledOrDisabled)
                {
                    if (sendGuiMessage)
                    {
                        NotifyGuiAboutEnablingOrDisablingDeviceFinished(false, deviceShouldBeEnabled);
                    }

                    if (internalAction)
                    {
                        InternalEnablingOrDisablingDeviceIsFinishedInThreadPool(false, deviceShouldBeEnabled);
                    }
                }
            }
            catch (Exception ex)
            {
                logger.Log(TraceLevel.Error, ex);
            }
        }

        /// <summary>
        /// Both pending flags are cleared. The kind of action is taken from whichever flag was set.
        /// The GUI message follows the success argument; a successful action is also finished by
        /// the status change in Update.
        /// </summary>
        internal void OnSoftwareEnablingOrDisablingDeviceFinished(bool success)
        {
            TraceLevel traceLevel = TraceLevel.Info;
            logger.Log(traceLevel, "{0}: success={1}", "SdkAndDeviceCore.OnSoftwareEnablingOrDisablingDeviceFinished", success);

            bool deviceWasBeingEnabled, deviceWasBeingDisabled, deviceWasBeingEnabledOrDisabled;
            bool sendGuiMessage;
            bool performInternalCallback;

            lock (parent.informationLock)
            {
                deviceWasBeingEnabled = SdkAndDeviceCoreVariables.SetDeviceIsBeingEnabled(false);
                deviceWasBeingDisabled = SdkAndDeviceCoreVariables.SetDeviceIsBeingDisabled(false);
                deviceWasBeingEnabledOrDisabled = deviceWasBeingEnabled || deviceWasBeingDisabled;

                sendGuiMessage = SdkAndDeviceCoreVariables.notifyAboutEnablingOrDisablingFinished;
                SdkAndDeviceCoreVariables.SetNotifyAboutEnablingOrDisablingFinished(false);

                performInternalCallback = SdkAndDeviceCoreVariables.enablingOrDisablingDeviceIsInternal;

                if (deviceWasBeingDisabled)
                {
                    if (performInternalCallback)
                    {
                        // The timer is disarmed only for internal disables, because only they arm
                        // it.
                        disablingDeviceTimeout.Change(-1, -1);
                        traceLevel = TraceLevel.Verbose;
                        logger.Log(traceLevel, "{0}: timer for internal disabling device is stopped", "SdkAndDeviceCore.OnSoftwareEnablingOrDisablingDeviceFinished");
                    }
                }

                if (deviceWasBeingEnabledOrDisabled)
                {
                    parent.ToBeRemovedUpdateState("SdkAndDeviceCore.OnSoftwareEnablingOrDisablingDeviceFinished");
                    parent.UpdateCurrentCoreState("SdkAndDeviceCore.OnSoftwareEnablingOrDisablingDeviceFinished");
                }
            }

            if (deviceWasBeingEnabledOrDisabled)
            {
                if (sendGuiMessage)
                {
                    NotifyGuiAboutEnablingOrDisablingDeviceFinished(success, deviceWasBeingEnabled);
                }

                if (performInternalCallback)
                {
                    InternalEnablingOrDisablingDeviceIsFinishedInThreadPool(false, deviceWasBeingEnabled);
                }
            }
        }

        /// <summary>
        /// Chooses one of four messages from the outcome and the direction (enable or disable) and
        /// hands it to the parent as an event.
        /// </summary>
        private void NotifyGuiAboutEnablingOrDisablingDeviceFinished(bool success, bool deviceWasBeingEnabled)
        {
            MessageID messageId;

            if (success)
            {
                messageId = deviceWasBeingEnabled ? MessageID.DeviceEnabledSuccess : MessageID.DeviceDisabledSuccess;
            }
            else
            {
                messageId = deviceWasBeingEnabled ? MessageID.DeviceEnabledError : MessageID.DeviceDisabledError;
            }
            
            logger.Log(TraceLevel.Info, "{0}: success={1}; deviceWasBeingEnabled={2} -> messageId={3}", "SdkAndDeviceCore.NotifyGuiAboutEnablingOrDisablingDeviceFinished", success, deviceWasBeingEnabled, messageId);
            parent.AddEventException(messageId);
        }

        /// <summary>
        /// Queues the continuation, so Update, which may run inside other calls, returns before the
        /// lock is taken again.
        /// </summary>
        private void InternalEnablingOrDisablingDeviceIsFinished(bool success, bool deviceWasBeingEnabled)
        {
            ThreadPool.QueueUserWorkItem(delegate
                {
                    InternalEnablingOrDisablingDeviceIsFinishedInThreadPool(success, deviceWasBeingEnabled);
                });
        }

        /// <summary>
        /// A finished enable goes on to apply the RAT preference; a finished disable goes on to
        /// remove the selected device and continue the deselect chain. The success argument is only
        /// logged and does not change which path is taken.
        /// </summary>
        private void InternalEnablingOrDisablingDeviceIsFinishedInThreadPool(bool success, bool deviceWasBeingEnabled)
        {
            TraceLevel verbose;

            try
            {
                verbose = TraceLevel.Verbose;
                logger.Log(verbose, "{0}: success={1}; deviceWasBeingEnabled={2}", "SdkAndDeviceCore.InternalEnablingOrDisablingDeviceIsFinishedInThreadPool", success, deviceWasBeingEnabled);

                if (deviceWasBeingEnabled)
                {
                    lock (parent.informationLock)
                    {
                        logger.Log(verbose, "{0}: initial enabling of selected device is finished - change RAT preference (if needed)", "SdkAndDeviceCore.InternalEnablingOrDisablingDeviceIsFinishedInThreadPool");
                        ChangeSelectedRatPreference();
                    }

                    return;
                }

                lock (parent.informationLock)
                {
                    logger.Log(verbose, "{0}: final disabling of selected device is finished - remove it", "SdkAndDeviceCore.InternalEnablingOrDisablingDeviceIsFinishedInThreadPool");
                    RemoveSelectedDevice();
                }
            }
            catch (Exception ex)
            {
                logger.Log(TraceLevel.Error, ex);
            }
        }

        /// <summary>
        /// Fires 10 seconds after an internal disable was sent. If the disable is still pending, it
        /// clears the flag, refreshes the state and, for an internal action, continues the removal
        /// as if the disable had finished.
        /// </summary>
        private void TimeoutForInternalDisablingDevice(object notUsed)
        {
            TraceLevel traceLevel = TraceLevel.Info;
            logger.Log(traceLevel, "SdkAndDeviceCore.TimeoutForInternalDisablingDevice");

            try
            {
                lock (parent.informationLock)
                {
                    bool wasBeingDisabled = SdkAndDeviceCoreVariables.SetDeviceIsBeingDisabled(false);

                    if (!wasBeingDisabled)
                    {
                        traceLevel = TraceLevel.Warning;
                        logger.Log(traceLevel, "{0}: device is not being disabled - nothing to be done", "SdkAndDeviceCore.TimeoutForInternalDisablingDevice");
                        return;
                    }

                    parent.ToBeRemovedUpdateState("SdkAndDeviceCore.TimeoutForInternalDisablingDevice");
                    parent.UpdateCurrentCoreState("SdkAndDeviceCore.TimeoutForInternalDisablingDevice");

                    bool deviceWasBeingDisabledByEventHandler = SdkAndDeviceCoreVariables.enablingOrDisablingDeviceIsInternal;

                    if (!deviceWasBeingDisabledByEventHandler)
                    {
                        traceLevel = TraceLevel.Warning;
                        logger.Log(traceLevel, "{0}: disabling device was not internal - nothing to be done", "SdkAndDeviceCore.TimeoutForInternalDisablingDevice");
                        return;
                    }

                    bool success = false;
                    InternalEnablingOrDisablingDeviceIsFinishedInThreadPool(success, false);
                }
            }
            catch (Exception ex)
            {
                logger.Log(TraceLevel.Error, ex);
            }
        }

        #endregion

        #region interface to network and connection core

        /// <summary>
        /// Passes straight through to ImsiSwitcher; no shared state is read or changed.
        /// </summary>
        internal L2ImsiSwitchResult SwitchImsi(ImsiType imsiType, string comPort, ImsiSwitchType imsiSwitch)
        {
            L2ImsiSwitchResult result = ImsiSwitcher.Switch(imsiSwitch, comPort, imsiType);
            return result;
        }

        /// <summary>
        /// Returns 0 when no device exists, so the caller sees no supported preferences.
        /// </summary>
        internal PreferredWanConnection GetSupportedRatPreferences()
        {
            PreferredWanConnection result;

            lock (parent.informationLock)
            {
                bool deviceExists = SdkAndDeviceCoreVariables.deviceExists;
                CoreDevice selectedDevice = SdkAndDeviceCoreVariables.selectedDevice;

                if (!deviceExists)
                {
                    logger.Log(TraceLevel.Warning, "{0}: There is no current device.", "SdkAndDeviceCore.GetSupportedRatPreferences");
                    result = 0;
                    return result;
                }

                result = selectedDevice.SupportedRatPreferences;
            }

            return result;
        }

        #endregion

        #region interface to settings

        /// <summary>
        /// Unknown IDs are ignored. The profile is written only when CoreDeviceHandling reports
        /// that the option actually changed.
        /// </summary>
        internal void SetShouldBeEnabledAfterStartOption(Guid deviceId, bool shouldBeEnabledAfterStart)
        {
            lock (parent.informationLock)
            {
                int deviceIndex = FindDeviceIndex(deviceId);

                if (deviceIndex > -1)
                {
                    CoreDevice coreDevice = allCoreDevices[deviceIndex];
                    bool updated = CoreDeviceHandling.SetShouldBeEnabledAfterStartOption(coreDevice, shouldBeEnabledAfterStart);

                    if (updated)
                    {
                        UpdateUserProfileDeviceList("SdkAndDeviceCore.SetShouldBeEnabledAfterStartOption");
                    }
                }
            }
        }

        internal void SetShouldBeDisabledBeforeExitOption(Guid deviceId, bool shouldBeDisabledBeforeExit)
        {
            lock (parent.informationLock)
            {
                int deviceIndex = FindDeviceIndex(deviceId);

                if (deviceIndex > -1)
                {
                    CoreDevice coreDevice = allCoreDevices[deviceIndex];
                    bool updated = CoreDeviceHandling.SetShouldBeDisabledBeforeExitOption(coreDevice, shouldBeDisabledBeforeExit);

                    if (updated)
                    {
                        UpdateUserProfileDeviceList("SdkAndDeviceCore.SetShouldBeDisabledBeforeExitOption");
                    }
                }
            }
        }

        /// <summary>
        /// Queued so that the caller does not wait for the lock or for the device call in
        /// SetSelectedRatPreference.
        /// </summary>
        internal void SetSelectedRatPreference(Guid deviceId, PreferredWanConnection ratPreference)
        {
            ThreadPool.QueueUserWorkItem(delegate
            {
                SetSelectedRatPreferenceInThreadPool(deviceId, ratPreference);
            });
        }

        private void SetSelectedRatPreferenceInThreadPool(Guid deviceId, PreferredWanConnection ratPreference)
        {
            TraceLevel traceLevel = TraceLevel.Info;
            logger.Log(traceLevel, "{0}: deviceId={1}; ratPreference={2}", "SdkAndDeviceCore.SetSelectedRatPreferenceInThreadPool", deviceId, ratPreference);

            try
            {
                lock (parent.informationLock)
                {
                    int deviceIndex = FindDeviceIndex(deviceId);

                    if (deviceIndex > -1)
                    {
                        CoreDevice coreDevice = allCoreDevices[deviceIndex];
                        SetSelectedRatPreference(coreDevice, ratPreference);
                    }
                }
            }
            catch (Exception ex)
            {
                logger.Log(TraceLevel.Error, ex);
            }
        }

        /// <summary>
        /// Applies to whatever device is current when the queued work runs, not when this call was
        /// made.
        /// </summary>
        internal void SetSelectedRatPreference(PreferredWanConnection ratPreference)
        {
            ThreadPool.QueueUserWorkItem(delegate
            {
                SetSelectedRatPreferenceInThreadPool(ratPreference);
            });
        }


        private void SetSelectedRatPreferenceInThreadPool(PreferredWanConnection ratPreference)
        {
            TraceLevel traceLevel = TraceLevel.Info;
            logger.Log(traceLevel, "{0}: ratPreference={1}", "SdkAndDeviceCore.SetSelectedRatPreferenceInThreadPool", ratPreference);

            try
            {
                lock (parent.informationLock)
                {
                    bool deviceExists = SdkAndDeviceCoreVariables.deviceExists;
                    CoreDevice selectedDevice = SdkAndDeviceCoreVariables.selectedDevice;

                    if (deviceExists)
                    {
                        SetSelectedRatPreference(selectedDevice, ratPreference);
                    }
                }
            }
            catch (Exception ex)
            {
                logger.Log(TraceLevel.Error, ex);
            }
        }

        /// <summary>
        /// Persists the new preference. If the device is the current one, the value is also sent to
        /// the device; for other devices it is only stored until they are selected.
        /// </summary>
        private void SetSelectedRatPreference(CoreDevice device, PreferredWanConnection ratPreference)
        {
            bool updated = CoreDeviceHandling.SetSelectedRatPreference(device, ratPreference);

            if (!updated)
            {
                return;
            }

            UpdateUserProfileDeviceList("SdkAndDeviceCore.SetSelectedRatPreference");

            if (SdkAndDeviceCoreVariables.deviceExists && ReferenceEquals(SdkAndDeviceCoreVariables.selectedDevice, device))
            {
                parent.mobileCoreOnJalnetia.SetSelectedRadioAccessTechnology(ratPreference);
            }
        }

        internal void SetPinShouldBeSavedOption(Guid deviceId, bool pinShouldBeSaved)
        {
            lock (parent.informationLock)
            {
                int deviceIndex = FindDeviceIndex(deviceId);

                if (deviceIndex > -1)
                {
                    CoreDevice coreDevice = allCoreDevices[deviceIndex];
                    SetPinShouldBeSavedOption(coreDevice, pinShouldBeSaved);
                }
            }
        }

        internal void SetPinShouldBeSavedOption(bool pinShouldBeSaved)
        {
            lock (parent.informationLock)
            {
                bool deviceExists = SdkAndDeviceCoreVariables.deviceExists;
                CoreDevice selectedDevice = SdkAndDeviceCoreVariables.selectedDevice;

                if (!deviceExists)
                {
                    logger.Log(TraceLevel.Warning, "{0}: There is no current device.", "SdkAndDeviceCore.SetPinShouldBeSavedOption");
                    return;
                }

                SetPinShouldBeSavedOption(selectedDevice, pinShouldBeSaved);
            }
        }

        /// <summary>
        /// After the option changes, the stored encrypted PIN is updated to match the option and
        /// the profile feature, and the list is persisted.
        /// </summary>
        private void SetPinShouldBeSavedOption(CoreDevice device, bool pinShouldBeSaved)
        {
            bool updated = CoreDeviceHandling.SetPinShouldBeSavedOption(device, pinShouldBeSaved);

            if (!updated)
            {
                return;
            }

            CoreDeviceHandling.UpdateEncryptedPinCode(device, SavingPinIsAllowed);

            UpdateUserProfileDeviceList("SdkAndDeviceCore.SetPinShouldBeSavedOption");
        }

        /// <summary>
        /// The out value is not needed here; only the yes-or-no answer is used.
        /// </summary>
        private bool IsCurrentDevice(string functionName, Guid deviceId)
        {
            CoreDevice temp;
            return IsSelectedDevice(functionName, deviceId, out temp);
        }

        internal bool GetCurrentDevicePinIsSaved(string functionName, Guid deviceId, out bool pinIsSaved)
        {
            CoreDevice selectedDevice;

            bool isSelectedDevice = IsSelectedDevice(functionName, deviceId, out selectedDevice);

            pinIsSaved = isSelectedDevice ? selectedDevice.PinShouldBeSaved : false;

            return isSelectedDevice;
        }

        internal bool GetCurrentDeviceInternalPinCode(out string internalPinCode)
        {
            bool pinIsSaved;
            return GetCurrentDevicePinIsSavedAndInternalPinCode(out pinIsSaved, out internalPinCode);
        }

        /// <summary>
        /// Returns the decrypted PIN held in memory for the current device. Without a device, it
        /// returns false with an empty PIN.
        /// </summary>
        internal bool GetCurrentDevicePinIsSavedAndInternalPinCode(out bool pinIsSaved, out string internalPinCode)
        {
            bool deviceExists = SdkAndDeviceCoreVariables.deviceExists;

            CoreDevice selectedDevice = SdkAndDeviceCoreVariables.selectedDevice;

            if (!deviceExists)
            {
                pinIsSaved = false;
                internalPinCode = string.Empty;
                return false;
            }

            pinIsSaved = selectedDevice.PinShouldBeSaved;
            internalPinCode = selectedDevice.DecryptedPinCode;

            return true;
        }

        /// <summary>
        /// Logs a warning with the caller's name when no device exists or the ID belongs to another
        /// device. The selected device is returned in both cases.
        /// </summary>
        private bool IsSelectedDevice(string functionName, Guid deviceId, out CoreDevice selectedDevice)
        {
            bool deviceExists = SdkAndDeviceCoreVariables.deviceExists;
            selectedDevice = SdkAndDeviceCoreVariables.selectedDevice;

            if (!deviceExists || selectedDevice.UniqueId != deviceId)
            {
                logger.Log(TraceLevel.Warning, "{0}: Device ID ({1}) does not match the current device.", functionName, deviceId);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns false for an unknown ID. Otherwise it returns the entry's PIN option and whether
        /// it is the current device.
        /// </summary>
        internal bool GetDevicePinIsSavedAndIsCurrent(string functionName, Guid deviceId, out bool pinIsSaved, out bool isCurrent)
        {

            int deviceIndex = FindDeviceIndex(deviceId);

            if (deviceIndex < 0)
            {
                pinIsSaved = false;
                isCurrent = false;
                return false;
            }

            CoreDevice coreDevice = allCoreDevices[deviceIndex];
            pinIsSaved = coreDevice.PinShouldBeSaved;
            isCurrent = IsCurrentDevice(functionName, deviceId);
            return true;
        }

        internal bool GetDevicePowerOptions(string functionName, Guid deviceId, out bool deviceIsEnabledAfterStart, out bool deviceIsDisabledBeforeExit)
        {
            int deviceIndex = FindDeviceIndex(deviceId);

            if (deviceIndex < 0)
            {
                deviceIsEnabledAfterStart = false;
                deviceIsDisabledBeforeExit = false;
                return false;
            }

            CoreDevice coreDevice = allCoreDevices[deviceIndex];

            deviceIsEnabledAfterStart = coreDevice.ShouldBeEnabledAfterStart;
            deviceIsDisabledBeforeExit = coreDevice.ShouldBeDisabledBeforeExit;

            return true;
        }

        #endregion

        #region single methods for device list

        /// <summary>
        /// Rebuilds allCoreDevices from the user profile. Entries that are null or have an empty
        /// GUID, an empty instance ID, no device ID, an empty name or model, or an unknown
        /// connectivity or type are dropped. For duplicate GUIDs, device IDs or IMEIs, the first
        /// entry wins. Every kept entry starts absent, with no library. If anything was dropped or
        /// corrected, the cleaned list is written back.
        /// </summary>
        private void InitialDeviceImport()
        {
            try
            {
                lock (parent.informationLock)
                {
                    List<WanDevice> baseDevices = GetUserProfileDeviceList("SdkAndDeviceCore.InitialDeviceImport");

                    if (baseDevices == null)
                    {
                        logger.Log(TraceLevel.Warning, "{0}: user profile device list is null -> no core devices", "SdkAndDeviceCore.InitialDeviceImport");
                        return;
                    }

                    if (baseDevices.Count < 1)
                    {
                        logger.Log(TraceLevel.Info, "{0}: user profile device list is empty -> no core devices", "SdkAndDeviceCore.InitialDeviceImport");
                        return;
                    }

                    bool userProfileListMustBeUpdated = false;
                    List<Guid> existingUniqueIds = new List<Guid>();
                    List<string> existingDeviceIds = new List<string>();
                    List<string> existingDeviceImeis = new List<string>();

                    foreach (WanDevice baseDevice in baseDevices)
                    {
                        if (baseDevice == null)
                        {
                            userProfileListMustBeUpdated = true;
                            logger.Log(TraceLevel.Warning, "{0}: base device is null and is removed from the list", "SdkAndDeviceCore.InitialDeviceImport");
                            continue;
                        }

                        Guid uniqueId = baseDevice.Id;

                        if (uniqueId == Guid.Empty)
                        {
                            userProfileListMustBeUpdated = true;
                            logger.Log(TraceLevel.Warning, "{0}: base device has empty GUID and is removed from the list", "SdkAndDeviceCore.InitialDeviceImport");
                            continue;
                        }

                        bool uniqueIdExists = existingUniqueIds.Contains(uniqueId);

                        if (uniqueIdExists)
                        {
                            userProfileListMustBeUpdated = true;
                            logger.Log(TraceLevel.Warning, "{0}: base device has non-unique GUID ({1}) and is removed from the list", "SdkAndDeviceCore.InitialDeviceImport", uniqueId);
                            continue;
                        }

                        string deviceInstanceId = baseDevice.HardwareID;

                        if (string.IsNullOrEmpty(deviceInstanceId))
                        {
                            userProfileListMustBeUpdated = true;
                            logger.Log(TraceLevel.Warning, "{0}: base device has empty device instance ID and is removed from the list", "SdkAndDeviceCore.InitialDeviceImport");
                            continue;
                        }

                        string deviceId = ConvertDeviceInstanceIdIntoDeviceId(deviceInstanceId);

                        if (string.IsNullOrEmpty(deviceId))
                        {
                            userProfileListMustBeUpdated = true;
                            logger.Log(TraceLevel.Warning, "{0}: base device has empty device ID and is removed from the list", "SdkAndDeviceCore.InitialDeviceImport");
                            continue;
                        }

                        bool deviceIdExists = existingDeviceIds.Contains(deviceId);

                        if (deviceIdExists)
                        {
                            userProfileListMustBeUpdated = true;
                            logger.Log(TraceLevel.Warning, "{0}: base device has non-unique ID ({1}) and is removed from the list", "SdkAndDeviceCore.InitialDeviceImport", deviceId);
                            continue;
                        }

                        bool deviceImeiShouldBeStored = false;

                        string deviceImei = baseDevice.IMEI;

                        if (!string.IsNullOrEmpty(deviceImei))
                        {
                            bool deviceImeiExists = existingDeviceImeis.Contains(deviceImei);

                            if (deviceImeiExists)
                            {
                                userProfileListMustBeUpdated = true;
                                logger.Log(TraceLevel.Warning, "{0}: base device has non-unique IMEI ({1}) and is removed from the list", "SdkAndDeviceCore.InitialDeviceImport", deviceImei);
                                continue;
                            }

                            deviceImeiShouldBeStored = true;
                        }
                        else
                        {
                            deviceImei = string.Empty;
                        }

                        string friendlyName = baseDevice.Name;

                        if (string.IsNullOrEmpty(friendlyName))
                        {
                            userProfileListMustBeUpdated = true;
                            logger.Log(TraceLevel.Warning, "{0}: base device has empty friendly name and is removed from the list", "SdkAndDeviceCore.InitialDeviceImport");
                            continue;
                        }

                        string modelName = baseDevice.Model;

                        if (string.IsNullOrEmpty(modelName))
                        {
                            userProfileListMustBeUpdated = true;
                            logger.Log(TraceLevel.Warning, "{0}: base device has empty model name and is removed from the list", "SdkAndDeviceCore.InitialDeviceImport");
                            continue;
                        }

                        ConnectivityType connectivity = baseDevice.Connectivity;

                        switch (connectivity)
                        {
                            case ConnectivityType.Network:
                            case ConnectivityType.Device:
                                break;

                            default:
                                {
                                    userProfileListMustBeUpdated = true;
                                    logger.Log(TraceLevel.Warning, "{0}: base device has wrong connectivity type ({1}) and is removed from the list", "SdkAndDeviceCore.InitialDeviceImport", connectivity);
                                    continue;
                                }
                        }

                        DeviceType type = baseDevice.Type;

                        switch (type)
                        {
                            case DeviceType.Embedded:
                            case DeviceType.External:
                                break;

                            default:
                                {
                                    userProfileListMustBeUpdated = true;
                                    logger.Log(TraceLevel.Warning, "{0}: base device has wrong device type ({1}) and is removed from the list", "SdkAndDeviceCore.InitialDeviceImport", type);
                                    continue;
                                }
                        }

                        // IDs are recorded only after every check has passed, so a rejected entry
                        // does not block a later valid entry with the same GUID, device ID or
                        // IMEI.
                        existingUniqueIds.Add(uniqueId);
                        existingDeviceIds.Add(deviceId);

                        if (deviceImeiShouldBeStored)
                        {
                            existingDeviceImeis.Add(deviceImei);
                        }

                        string driverVersion = baseDevice.DriverVersion;
                        if (driverVersion == null)
                        {
                            driverVersion = string.Empty;
                        }

                        string firmwareVersion = baseDevice.FirmwareVersion;
                        if (firmwareVersion == null)
                        {
                            firmwareVersion = string.Empty;
                        }

                        string manufacturer = baseDevice.Manufacturer;
                        if (manufacturer == null)
                        {
                            manufacturer = string.Empty;
                        }

                        string encryptedPinCode = baseDevice.PinCode;

                        if (encryptedPinCode == null)
                        {
                            encryptedPinCode = string.Empty;
                        }

                        string decryptedPinCode = string.Empty;

                        if (!string.IsNullOrEmpty(encryptedPinCode))
                        {
                            try
                            {
                                // A PIN that cannot be decrypted is logged and left empty; the
                                // device itself is still imported.
                                decryptedPinCode = ProtectionHandler.TryDecrypt(encryptedPinCode);
                            }
                            catch (Exception ex)
                            {
                                logger.Log(TraceLevel.Error, ex);
                                decryptedPinCode = string.Empty;
                            }
                        }

                        bool disableOnExit = baseDevice.DisableOnExit;
                        bool enableOnStart = baseDevice.EnableOnStart;
                        bool keepDisabled = baseDevice.KeepDisabled;
                        bool savePin = baseDevice.SavePin;

                        PreferredWanConnection suppConnPrefs = baseDevice.SuppConnPrefs;
                        // Supported preferences are masked to the known values. The stored
                        // selection must be one of the single known values and must share a bit
                        // with the masked set; otherwise it becomes 0. Either correction marks the
                        // profile for rewriting.
                        PreferredWanConnection correctedSuppConnPrefs = FilterSupportedRatPreferences(suppConnPrefs);

                        if (suppConnPrefs != correctedSuppConnPrefs)
                        {
                            userProfileListMustBeUpdated = true;
                            logger.Log(TraceLevel.Warning, "{0}: base device with ID ({1}) now has correct SuppConnPrefs value ({2} -> {3})", "SdkAndDeviceCore.InitialDeviceImport", uniqueId, suppConnPrefs, correctedSuppConnPrefs);
                        }

                        PreferredWanConnection preferredConnection = baseDevice.PreferredConnection;
                        PreferredWanConnection correctedPreferredConnection = FilterSelectedRatPreference(preferredConnection, correctedSuppConnPrefs);

                        if (preferredConnection != correctedPreferredConnection)
                        {
                            userProfileListMustBeUpdated = true;
                            logger.Log(TraceLevel.Warning, "{0}: base device with ID ({1}) now has correct PreferredConnection value ({2} -> {3})", "SdkAndDeviceCore.InitialDeviceImport", uniqueId, preferredConnection, correctedPreferredConnection);
                        }

                        CoreDevice newDevice = new CoreDevice(deviceInstanceId, deviceId);
                        newDevice.UniqueId = uniqueId;
                        newDevice.Manufacturer = manufacturer;
                        newDevice.Model = modelName;
                        newDevice.Name = friendlyName;
                        newDevice.LibraryInfo = null;
                        newDevice.AdapterInstanceId = string.Empty;
                        newDevice.NetAdapterId = Guid.Empty;
                        newDevice.DriverVersion = driverVersion;
                        newDevice.ComPort = string.Empty;
                        newDevice.ImsiSwitch = 0;
                        newDevice.ShouldBeEnabledAfterStart = enableOnStart;
                        newDevice.ShouldBeDisabledBeforeExit = disableOnExit;
                        newDevice.Type = type;
                        newDevice.SupportedRatPreferences = correctedSuppConnPrefs;
                        newDevice.SelectedRatPreference = correctedPreferredConnection;
                        newDevice.IsPresent = false;
                        newDevice.Connectivity = connectivity;
                        newDevice.FirmwareVersion = firmwareVersion;
                        newDevice.Imei = deviceImei;
                        newDevice.LastUserActionWasDisabling = keepDisabled;
                        newDevice.PinShouldBeSaved = savePin;
                        newDevice.EncryptedPinCode = encryptedPinCode;
                        newDevice.DecryptedPinCode = decryptedPinCode;
                        newDevice.DeviceExtraInformationWebUi = null;

                        // A true result means the encrypted PIN value changed under the current
                        // profile rules, so the profile is rewritten.
                        bool hashChanged = CoreDeviceHandling.UpdateEncryptedPinCode(newDevice, SavingPinIsAllowed);

                        if (hashChanged)
                        {
                            userProfileListMustBeUpdated = true;
                        }

                        allCoreDevices.Add(newDevice);
                        logger.Log(TraceLevel.Info, "{0}: every core device is added -> {1}", "SdkAndDeviceCore.InitialDeviceImport", newDevice);
                    }

                    if (userProfileListMustBeUpdated)
                    {
                        logger.Log(TraceLevel.Warning, "{0}: updating user profile...", "SdkAndDeviceCore.InitialDeviceImport");
                        UpdateUserProfileDeviceList("SdkAndDeviceCore.InitialDeviceImport");
                        logger.Log(TraceLevel.Warning, "{0}: user profile is updated", "SdkAndDeviceCore.InitialDeviceImport");
                    }
                }
            }
            catch (Exception ex)
            {
                logger.Log(TraceLevel.Error, ex);
            }
        }

        private WanDevices GetUserProfileDeviceContainer(string functionName)
        {
            // Returns null when there is no user profile; callers then skip reading or writing the
            // device list.
            MobileConnectProfile userProfile = MisaliaSettings.Profile;

            if (userProfile == null)
            {
                logger.Log(TraceLevel.Warning, "{0}: user profile is null", functionName);
                return null;
            }

            WanDevices deviceContainer = userProfile.Wans;
            return deviceContainer;
        }

        private List<WanDevice> GetUserProfileDeviceList(string functionName)
        {
            WanDevices deviceContainer = GetUserProfileDeviceContainer(functionName);

            if (deviceContainer == null)
            {
                logger.Log(TraceLevel.Warning, "{0}: user profile device container is null", functionName);
                return null;
            }

            List<WanDevice> deviceList = new List<WanDevice>();
            // Copies the profile's devices into a new list, so the import can drop entries without
            // touching the stored container until SetDevices.
            deviceContainer.GetDevices(false, deviceList);
            return deviceList;
        }

        /// <summary>
        /// Expects at least three backslash-separated parts and keeps the first two. "A\B\C\D"
        /// gives "A\B". Fewer parts give null, which every caller treats as a rejected device.
        /// </summary>
        private string ConvertDeviceInstanceIdIntoDeviceId(string deviceInstanceId)
        {
            string[] splittedInstanceId = deviceInstanceId.Split('\\');

            if (splittedInstanceId == null || splittedInstanceId.Length < 3)
            {
                return null;
            }

            return string.Format("{0}\\{1}", splittedInstanceId[0], splittedInstanceId[1]);
        }

        private PreferredWanConnection FilterSupportedRatPreferences(PreferredWanConnection original)
        {
            return original & SevenAllowedValues;
        }

        /// <summary>
        /// A value that is not exactly one of the eight listed values, such as a combination of
        /// flags, becomes 0. A listed value is kept only if it shares a bit with the corrected
        /// supported set.
        /// </summary>
        private PreferredWanConnection FilterSelectedRatPreference(PreferredWanConnection originalSelected, PreferredWanConnection correctedSupported)
        {
            switch (originalSelected)
            {
                case PreferredWanConnection.Default:
                case PreferredWanConnection.GPRSonly:
                case PreferredWanConnection.G3only:
                case PreferredWanConnection.G4only:
                case PreferredWanConnection.G4G3only:
                case PreferredWanConnection.GPRSpreferred:
                case PreferredWanConnection.G3preferred:
                case PreferredWanConnection.G4preferred:
                    break;
                default:
                    return 0;
            }
            
            if ((originalSelected & correctedSupported) != 0)
            {
                return originalSelected;
            }

            return 0;
        }

        /// <summary>
        /// Signals the device-info change first, even when the profile is missing. The whole list,
        /// with the current selection, is then converted, stored in the profile and saved. Callers
        /// hold informationLock, except RemoveAllDevices, which does not take it itself.
        /// </summary>
        internal void UpdateUserProfileDeviceList(string functionName)
        {
            parent.AddDeviceInfoChanged();

            WanDevices deviceContainer = GetUserProfileDeviceContainer(functionName);

            if (deviceContainer == null)
            {
                logger.Log(TraceLevel.Warning, "{0}: user profile device container is null", functionName);
                return;
            }

            List<WanDevice> baseDevices = CoreDeviceHandling.ConvertCoreDevicesIntoBaseDevices(allCoreDevices, SdkAndDeviceCoreVariables.deviceExists, SdkAndDeviceCoreVariables.selectedDevice);

            deviceContainer.SetDevices(baseDevices);

            MisaliaSettings.Save();
        }

        /// <summary>
        /// Linear search by UniqueId. It returns -1 when no entry matches, which callers check
        /// before indexing.
        /// </summary>
        private int FindDeviceIndex(Guid uniqueId)
        {
            for (int count = allCoreDevices.Count, i = 0; i < count; i++)
            {
                CoreDevice coreDevice = allCoreDevices[i];

                if (!coreDevice.UniqueId.Equals(uniqueId))
                {
                    continue;
                }

                return i;
            }

            return -1;
        }

        #endregion

        #endregion

        #region events

        /// <summary>
        /// LibraryInfoChanged, SelectedDeviceChanged and ShowoffsShouldBeUpdated are raised through
        /// parent.delegateHandler.AsyncInvoke. MultipleDevicesShouldBeDisplayed is called directly
        /// and waits for the handler's answer.
        /// </summary>
        internal event Action<string, bool> LibraryInfoChanged;

        internal event Action SelectedDeviceChanged;

        internal event Action<IL2MultipleDevicesArguments> MultipleDevicesShouldBeDisplayed;

        internal event Action<bool, bool, bool> ShowoffsShouldBeUpdated;

        #endregion
    }

    #endregion
}
