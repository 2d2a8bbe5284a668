/*
 * Keeps the SDK handler's start/stop state and the current mobile device's state in step with
 * change callbacks, and runs SDK calls on thread-pool threads. StartSdk, StopSdk and SelectDevice
 * reset a ManualResetEvent, queue the work, then wait 10 or 15 seconds for a callback such as
 * OnSdkChanged, OnUnsolicitedOnStop or OnSelectingDeviceFinished to set it. sdkStatus is guarded
 * by sdkStatusLock and moves from Stopped to Starting to Started to Stopping and back through the
 * thread-pool workers and the OnSdk...Finished callbacks. Device data, profile edits and core
 * device list changes mostly run under parent.informationLock. Update turns device change flags
 * into an SdkAndDeviceCoreTransition bitmask, and software enable/disable requests are tracked by
 * being-enabled and being-disabled marks that Update or the completion callback clear.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using JalnetiaContracts = Galrotro.DeviceAccess.Contracts;
using Galrotro.Core.Contracts;
using Galrotro.Data;
using Galrotro.DataAccessor;
using Galrotro.LogEngine;
using Galrotro.Platform;

namespace Galrotro.Core.Internals.MobileCore
{
    /// <summary>
    /// Device properties read state held in SdkAndDeviceCoreVariables; this class itself owns the
    /// SDK status, the wait events and the list of core devices that mirrors the profile's device
    /// list.
    /// </summary>
    internal class SdkAndDeviceCore
    {
        // JalnetiaContracts.L1MobileDeviceAccessChange.DeviceAddedOrRemoved == device added or removed
        private const JalnetiaContracts.L1MobileDeviceAccessChange DeviceAddedOrRemoved =
            JalnetiaContracts.L1MobileDeviceAccessChange.DeviceAddedOrRemoved;

            // JalnetiaContracts.L1MobileDeviceAccessChange.DeviceIdentityChanged == device identity changed
        private const JalnetiaContracts.L1MobileDeviceAccessChange DeviceIdentityChanged =
            JalnetiaContracts.L1MobileDeviceAccessChange.DeviceIdentityChanged;
            // JalnetiaContracts.L1MobileDeviceAccessChange.DeviceOperatorChanged == device network chaged
        private const JalnetiaContracts.L1MobileDeviceAccessChange DeviceOperatorChanged =
            JalnetiaContracts.L1MobileDeviceAccessChange.DeviceOperatorChanged;

            // JalnetiaContracts.L1MobileDeviceAccessChange.DeviceStatusChanged == device status changed
        private const JalnetiaContracts.L1MobileDeviceAccessChange DeviceStatusChanged =
            JalnetiaContracts.L1MobileDeviceAccessChange.DeviceStatusChanged;
        
        // device added or removed
        // or device identity changed
        // or device network chaged
        // or device status changed
        private const JalnetiaContracts.L1MobileDeviceAccessChange DeviceChanged =
            JalnetiaContracts.L1MobileDeviceAccessChange.DeviceAddedOrRemoved |
            JalnetiaContracts.L1MobileDeviceAccessChange.DeviceIdentityChanged |
            JalnetiaContracts.L1MobileDeviceAccessChange.DeviceOperatorChanged |
            JalnetiaContracts.L1MobileDeviceAccessChange.DeviceStatusChanged;

        /// <summary>
        /// Mask of the seven RAT preference flags accepted from the stored profile;
        /// FilterSupportedRatPreferences ANDs stored values with it, so any other bit is dropped
        /// while these seven survive.
        /// </summary>
        private const PreferredWanConnection SevenAllowedValues =
            PreferredWanConnection.PreferHighAnyNetwork |
            PreferredWanConnection.PreferHighSpeed |
            PreferredWanConnection.PreferSpecific |
            PreferredWanConnection.HighestSpeedHspaPlus |
            PreferredWanConnection.HighestSpeedEvdo |
            PreferredWanConnection.HighestSpeedEhrpd |
            PreferredWanConnection.HighestSpeedLte;

        /// <summary>
        /// Write-only; UpdateSupportedRatPreferences and UpdateSelectedRatPreference read the
        /// stored uniqueId to find their core device, so it must be set before they are called or
        /// they log "not found" and return false.
        /// </summary>
        internal Guid UniqueId { set { SdkAndDeviceCoreVariables.SetUniqueId(value); } }

        /////////////////////////////////////////////////////////////////////
        // START DEVICE accessible from MobileConnectVariables
        /////////////////////////////////////////////////////////////////////

        internal bool DeviceExists { get { return SdkAndDeviceCoreVariables.deviceExists; } }

        /// <summary>
        /// Like the other device getters, this returns what Update last stored: text from the
        /// device info after Trim, or an empty string after an update that had no device info.
        /// </summary>
        internal String DeviceModel { get { return SdkAndDeviceCoreVariables.deviceModel; } }

        /// <summary>
        /// Stays false after an update where device info was null; otherwise copied from the device
        /// info when identity changes or the device is added or removed.
        /// </summary>
        internal bool ElevatedRightsForConnecting { get { return SdkAndDeviceCoreVariables.
            elevatedRightsForConnecting; } }

        internal bool ElevatedRightsForEnteringPuk { get { return SdkAndDeviceCoreVariables.
            elevatedRightsForEnteringPuk; } }

        /// <summary>
        /// Trimmed value from the device info, refreshed only when Update sees an add/remove or
        /// identity change flag.
        /// </summary>
        internal String DeviceInstanceId { get { return SdkAndDeviceCoreVariables.deviceInstanceId; } }

        internal String DeviceImei { get { return SdkAndDeviceCoreVariables.deviceImei; } }

        internal String DeviceManufacturer { get { return SdkAndDeviceCoreVariables.
            deviceManufacturer; } }

        internal String DeviceFirmwareVersion { get { return SdkAndDeviceCoreVariables.
            deviceFirmwareVersion; } }

        internal String DeviceDriverVersion { get { return SdkAndDeviceCoreVariables.
            deviceDriverVersion; } }


        /// <summary>
        /// Set to Unknown by Update when the status step runs with no device info; Update compares
        /// the old value with Unknown to detect the first real status after plug-in.
        /// </summary>
        internal JalnetiaContracts.L1DeviceStatus DeviceStatus { get {
                return SdkAndDeviceCoreVariables.deviceStatus;
            } }

        /// <summary>
        /// Recomputed by UpdateDeviceIsActive only after Update stores a changed status; Update's
        /// enable notification reports this value as the outcome.
        /// </summary>
        internal bool DeviceIsActive { get {
                return SdkAndDeviceCoreVariables.deviceIsActive;
        } }

        /// <summary>
        /// Set true by the thread-pool worker before it asks the SDK to enable the device, and
        /// cleared by Update on a status change, by the abort path, or by
        /// OnSoftwareEnablingOrDisablingDeviceFinished.
        /// </summary>
        internal bool DeviceIsBeingEnabled { get {
                return SdkAndDeviceCoreVariables.deviceIsBeingEnabled;
        } }

        /// <summary>
        /// Disable counterpart of the mark above; every place that clears it with a reported change
        /// also sets softwareDisablingDeviceFinishedEvent, which StopSdk waits on.
        /// </summary>
        internal bool DeviceIsBeingDisabled { get {
                return SdkAndDeviceCoreVariables.deviceIsBeingDisabled;
        } }
        
        /// <summary>
        /// Read from the profile features; passed to the pin import and to UpdateEncryptedPinCode
        /// when the save-PIN option changes.
        /// </summary>
        internal bool SavingPinIsAllowed { get
        {
            return OpcoSettings.Profile.Features.SavePIN;
        }}

        /////////////////////////////////////////////////////////////////////
        // END DEVICE accessible from MobileConnectVariables
        /////////////////////////////////////////////////////////////////////

// START SDK BEGIN

        internal JalnetiaContracts.L1SdkHandlerStatus SdkStatus { get { 
            // The same lock guards the check-and-set in the thread-pool start and stop workers, so
            // readers on other threads see a value those workers finished writing.
            lock (sdkStatusLock) {
                return sdkStatus;
            }
        } }

// END SDK

        internal SdkAndDeviceCoreTransition Update(JalnetiaContracts.L1MobileDeviceAccessChange change, JalnetiaContracts.IL1MobileDeviceInfo deviceInfo)
        {
            // Only the four device flags combined in DeviceChanged matter; any other change value
            // returns Nothing without touching stored state.
            bool somethingChanged = ((change & DeviceChanged) != 0);
            if (!somethingChanged)
            {
                // Early exit leaves existence, identity and status untouched.
                return SdkAndDeviceCoreTransition.Nothing;
            }

            //enforcing automatic removal when device info removed
            SdkAndDeviceCoreTransition transition = SdkAndDeviceCoreTransition.ToBeRemovedDevice;

            bool updateIdentityAndModel = false;
            bool updateStatus = false;

            //update identity and model
            if ((change & DeviceAddedOrRemoved) != 0)
            {
                // An add or remove refreshes everything, because the device info is either new or
                // gone; both identity and status steps below run.
                updateIdentityAndModel = true;
                updateStatus = true;
            }
            else
            {
                // Without add/remove only the flagged parts refresh. An operator-only change
                // passes the filter above but sets neither flag, so only the existence check below
                // runs for it.
                updateIdentityAndModel = ((change & DeviceIdentityChanged) != 0);
                updateStatus = ((change & DeviceStatusChanged) != 0);
            }
            
            // These four flags are set together only after a real status change, and they drive
            // the follow-up steps after the status block.
            bool doUpdateIsActive = false;
            bool notifyAboutEnablingOrDisablingSuccess = false;
            bool notifyAboutEnablingOrDisablingFail = false;
            bool resetNofifyAboutEnablingOrDisablingFinished = false;

            // A null deviceInfo means no device; every field written below then becomes empty,
            // false or Unknown.
            bool deviceExists = deviceInfo != null;
            // The transition gets DeviceExists only when the setter reports a change, so repeated
            // updates with the same existence add nothing.
            bool success = SdkAndDeviceCoreVariables.SetDeviceExists(deviceExists);
            if (success) {
                transition |= SdkAndDeviceCoreTransition.DeviceExists;
            }

            if (updateIdentityAndModel)
            {
                // Each string from the device info is trimmed, so these members must be non-null
                // when deviceInfo is present; with no device the empty string is used without
                // touching deviceInfo.
                String deviceModel = deviceExists ? deviceInfo.Model.Trim(): String.Empty;
                bool elevatedRightsForConnecting = deviceExists ? deviceInfo.ElevatedRightsForConnecting: false;
                bool elevatedRightsForEnteringPuk = deviceExists ? deviceInfo.ElevatedRightsForEnteringPuk : false;
                String deviceInstanceId = deviceExists ? deviceInfo.DeviceInstanceId.Trim(): String.Empty;
                String deviceImei = deviceExists ? deviceInfo.Imei.Trim(): String.Empty;
                String deviceManufacturer = deviceExists ? deviceInfo.Manufacturer.Trim() : String.Empty;
                String deviceFirmwareVersion = deviceExists ? deviceInfo.FirmwareVersion.Trim() : String.Empty;
                String deviceDriverVersion = deviceExists ? deviceInfo.DriverVersion.Trim() : String.Empty;

                // Identity and model writes add no transition flag; only existence, status and
                // active state appear in the returned value.
                SdkAndDeviceCoreVariables.SetDeviceModel(deviceModel);
                SdkAndDeviceCoreVariables.SetElevatedRightsForConnecting(elevatedRightsForConnecting);
                SdkAndDeviceCoreVariables.SetElevatedRightsForEnteringPuk(elevatedRightsForEnteringPuk);
                SdkAndDeviceCoreVariables.SetDeviceInstanceId(deviceInstanceId);
                SdkAndDeviceCoreVariables.SetDeviceImei(deviceImei);
                SdkAndDeviceCoreVariables.SetDeviceManufacturer(deviceManufacturer);
                SdkAndDeviceCoreVariables.SetDeviceFirmwareVersion(deviceFirmwareVersion);
                SdkAndDeviceCoreVariables.SetDeviceDriverVersion(deviceDriverVersion);
            }

            if (updateStatus)
            {
                // Unknown is used when there is no device, so removing the device resets the
                // stored status too.
                JalnetiaContracts.L1DeviceStatus deviceStatus = JalnetiaContracts.L1DeviceStatus.Unknown;
                if (deviceExists) {
                    deviceStatus = deviceInfo.Status;
                }

                // Captured before SetDeviceStatus overwrites it; it marks the first real status
                // after the device appeared with Unknown status.
                bool statusBeforeWasUnknown = SdkAndDeviceCoreVariables.deviceStatus == JalnetiaContracts.L1DeviceStatus.Unknown;
                // When the stored status is unchanged, none of the follow-up flags are set and no
                // GUI notification or state update happens.
                success = SdkAndDeviceCoreVariables.SetDeviceStatus(deviceStatus);
                if (success)
                {
                    transition |= SdkAndDeviceCoreTransition.DeviceStatus;

                    // The active flag is recomputed only here, after a status change; its result
                    // decides the DeviceIsActive transition flag.
                    success = SdkAndDeviceCoreVariables.UpdateDeviceIsActive();
                    
                    if (success) {
                        transition |= SdkAndDeviceCoreTransition.DeviceIsActive;
                    } 
                    //fake offline transition when device was plugged and consequently "hardware enabled" 
                    // was asserted to true before knowing device status.
                    // Device at this state is NOT usable.
                    if (!success && statusBeforeWasUnknown) {
                        // Reached when the status moves away from Unknown but the active flag does
                        // not change, because it was already set before the status was known.
                        logger.Log(TraceLevel.Verbose, "{0}: ToBeRemovedDeviceIsActiveFaked when switching DeviceStatus from Unknown to {1}", "SdkAndDeviceCore.Update", SdkAndDeviceCoreVariables.deviceStatus.ToString());
                        // The faked flag tells the caller the device is not usable even though no
                        // DeviceIsActive change was reported.
                        transition |= SdkAndDeviceCoreTransition.ToBeRemovedDeviceIsActiveFaked;
                    }
                    
                    // All follow-up steps are enabled whether or not the active flag changed,
                    // because any status change ends pending enable or disable work.
                    doUpdateIsActive = true;
                    notifyAboutEnablingOrDisablingSuccess = true;
                    notifyAboutEnablingOrDisablingFail = true;
                    resetNofifyAboutEnablingOrDisablingFinished = true;
                }
            }

            if (doUpdateIsActive)
            {
                // Recomputes the flag that IsSoftwareEnablingOrDisablingDeviceAllowed reads before
                // accepting a new enable or disable request.
                SdkAndDeviceCoreVariables.UpdateEnablingOrDisablingDeviceIsAllowed();
            }

            if (notifyAboutEnablingOrDisablingSuccess)
            {
                // A status change ends any pending enable; the GUI and state update below run only
                // when the setter reports that a mark was actually cleared.
                success = SdkAndDeviceCoreVariables.SetDeviceIsBeingEnabled(false);
                if (success)
                {
                    // The reported outcome is the active flag after the status change, not a
                    // result from the SDK call.
                    bool deviceIsEnabled = SdkAndDeviceCoreVariables.deviceIsActive;
                    if (SdkAndDeviceCoreVariables.notifyAboutEnablingOrDisablingFinished) {
                        // The second argument true selects the "enabled" OK or NOK message.
                        NotifyGuiAboutEnablingOrDisablingDeviceFinished(deviceIsEnabled, true);
                    }
                    // The being-enabled mark changed, so the parent recomputes its overall state.
                    parent.UpdateState("SdkAndDeviceCore.Update");
                }
            }

            if (notifyAboutEnablingOrDisablingFail)
            {
                // Same for a pending disable; if no disable mark was set, the setter reports no
                // change and the block is skipped.
                success = SdkAndDeviceCoreVariables.SetDeviceIsBeingDisabled(false);
                if (success)
                {
                    // A disable counts as successful only when the new status is Busy; any other
                    // status selects the DISABLED NOK message.
                    bool deviceIsDisabled = SdkAndDeviceCoreVariables.deviceStatus == JalnetiaContracts.L1DeviceStatus.Busy;
                    if (SdkAndDeviceCoreVariables.notifyAboutEnablingOrDisablingFinished) {
                        NotifyGuiAboutEnablingOrDisablingDeviceFinished(deviceIsDisabled, false);
                    }
                    parent.UpdateState("SdkAndDeviceCore.Update");

                    logger.Log(TraceLevel.Info, "{0}: setting disabling event", "SdkAndDeviceCore.Update");
                    // Releases StopSdk if it is waiting for the disable-on-exit step to finish.
                    softwareDisablingDeviceFinishedEvent.Set();
                }
            }

            if (resetNofifyAboutEnablingOrDisablingFinished)
            {
                // Cleared only after both notification checks above have read it, so either branch
                // can still notify.
                SdkAndDeviceCoreVariables.SetNotifyAboutEnablingOrDisablingFinished(false);
            }
        
            return transition;
        }

        internal bool StartSdk()
        {
            // Counts 10-second waits while a previous stop is still in progress.
            int retriesCounter = 0;

            // A start while the SDK is still stopping waits for the stop to end, because the
            // thread-pool start worker only acts from Stopped.
            while (SdkStatus == JalnetiaContracts.L1SdkHandlerStatus.Stopping)
            {
                logger.Log(TraceLevel.Info, "{0}: Stop in progress, will try again in 10 Sec", "SdkAndDeviceCore.StartSdk");
                // Reset before waiting so an earlier Set does not end this wait at once.
                sdkStatusChangeEvent.Reset();
                // Woken early by a callback that sets sdkStatusChangeEvent; otherwise the loop
                // re-reads the status after 10 seconds.
                sdkStatusChangeEvent.WaitOne(10000/*ms*/, false);

                //mechanism to escape from a wait for ever
                if (++retriesCounter > /*Max wait 3 Minute*/18)
                {
                    // After 18 waits of 10 seconds (180 seconds, the three minutes in the comment)
                    // the loop gives up and continues; the worker will still refuse to start
                    // unless the status reached Stopped.
                    logger.Log(TraceLevel.Info, "{0}: Stop still in progress, surrender.", "SdkAndDeviceCore.StartSdk");
                    break;
                }
            }
            
            logger.Log(TraceLevel.Info, "{0}: synchronously by wait!", "SdkAndDeviceCore.StartSdk");
            // Data from the previous run is cleared before the new start is queued.
            parent.mobileCoreOnJalnetia.ResetData();
            // Reset before queueing so only a Set that happens after this start can end the wait
            // below.
            sdkStatusChangeEvent.Reset();
            // The SDK start runs on a pool thread; the summary on StartSdkInThreadPool gives the
            // deadlock reason.
            ThreadPool.QueueUserWorkItem(delegate
            {
                StartSdkInThreadPool();
            });

            // Returns when OnSdkChanged sees the Disabled flag or OnUnsolicitedOnStop runs, or
            // after 10 seconds; a timeout is only logged.
            if (!sdkStatusChangeEvent.WaitOne(10000/*ms*/, false))
            {
                logger.Log(TraceLevel.Warning, "{0}: sdkStatusChangeEvent.WaitOne timeout", "SdkAndDeviceCore.StartSdk");
            }
            // Clears the suspend mark set by OnUnsolicitedOnStop, so CheckDevices stops ignoring
            // calls.
            systemSuspendPending = false;

            // Returns true whether or not the SDK actually started.
            return true;
        }

        /// <summary>
        /// Thread Pool resolves SDK Start.
        /// Handling required otherwise deadlock is caused - MC.OnStart handlin with SdkAndDeviceCore.Start serialisable via same lock
        /// </summary>
        private void StartSdkInThreadPool()
        {
            // Runs on a thread-pool thread, so any exception is caught and logged instead of
            // leaving the worker.
            try
            {
                bool success;
                // The SDK call sits inside the lock, so the status check and the move to Starting
                // happen as one step against other starts and stops.
                lock (sdkStatusLock)
                {
                    // Only a fully stopped SDK may be started; any other status is logged and
                    // ignored.
                    if (sdkStatus != JalnetiaContracts.L1SdkHandlerStatus.Stopped)
                    {
                        logger.Log(TraceLevel.Warning, "{0}: wrong status {1}", "SdkAndDeviceCore.StartSdkInThreadPool", sdkStatus.ToString());
                        return;
                    }
                    success = parent.mobileDeviceAccess.StartSdk();
                    if (success) {
                        // Starting holds until OnSdkStartingFinished sets Started or Stopped; if
                        // the SDK call returns false the status stays Stopped.
                        sdkStatus = JalnetiaContracts.L1SdkHandlerStatus.Starting;
                    }
                }
            }
            catch (Exception e)
            {
                logger.Log(TraceLevel.Error, e);
            }
        }

        internal bool StopSdk()
        {
            // Nothing to stop; no disable-on-exit step runs either.
            if (SdkStatus == JalnetiaContracts.L1SdkHandlerStatus.Stopped) {
                return true;
            }

            //disable hw on exit
            WanDevice currentDevice = BaseDeviceHandling.CurrentalvoZoDevice;
            // Disables the current device first when its DisableOnExit option is set, waiting so
            // the SDK is not stopped mid-disable.
            if (currentDevice != null && currentDevice.DisableOnExit)
            {
                // Reset before the request so only the Set from this disable, or its abort, ends
                // the wait.
                softwareDisablingDeviceFinishedEvent.Reset();
                logger.Log(TraceLevel.Info, "{0}: waiting for disabling the device on exit (or timeout of {1} ms)...", "SdkAndDeviceCore.StopSdk", 10000.ToString());
                // setKeepDisabledOption false and notifyWhenFinished false, so no GUI message is
                // raised during exit.
                SoftwareEnableOrDisableDevice(currentDevice.Id, /*setKeepDisabledOption*/ false, /*deviceShouldBeEnabled*/ false, /*notifyWhenFinished*/ false);
                // True means the event was set by Update, the abort path or the completion
                // callback; false means the 10-second timeout passed.
                bool waitInterrupted = softwareDisablingDeviceFinishedEvent.WaitOne(10000/*ms*/, false);
                String waitResult = waitInterrupted ? "really done" : "timeout";
                logger.Log(TraceLevel.Info, "{0}: disabling the device on exit is finished ({1})", "SdkAndDeviceCore.StopSdk", waitResult);
            }

            // Reset before the stop is queued so the wait below only sees a Set from this stop.
            sdkStatusChangeEvent.Reset();
            
            //hot fix!!! wait for setting data totally finished
            parent.mobileCoreOnJalnetia.StopSettingNicData();
            
		    logger.Log(TraceLevel.Info, "{0}: synchronously by wait!", "SdkAndDeviceCore.StopSdk");
            // Same thread-pool pattern as StartSdk; the worker only acts when the status is
            // Started.
            ThreadPool.QueueUserWorkItem(delegate
            {
                StopSdkInThreadPool();
            });

            // Set by OnUnsolicitedOnStop or by OnSdkChanged with the Disabled flag; a timeout is
            // only logged.
            if (!sdkStatusChangeEvent.WaitOne(10000/*ms*/, false))
            {
                logger.Log(TraceLevel.Warning, "{0}: sdkStatusChangeEvent.WaitOne timeout", "SdkAndDeviceCore.StopSdk");
            }

            // Forces the status to Stopped after the wait, whether or not the SDK reported its
            // stop, so a later StartSdk is not blocked by Stopping.
            OnSdkStoppingFinished(true);
            return true;
        }

        /// <summary>
        /// Thread Pool resolves SDK Stop.
        /// Handling required otherwise deadlock is caused - MC.OnStart handlin with SdkAndDeviceCore.Start serialisable via same lock
        /// </summary>
        private void StopSdkInThreadPool()
        {
            try
            {
                bool success;
                lock (sdkStatusLock)
                {
                    // Only a started SDK may be stopped; Starting or Stopping are logged and
                    // ignored.
                    if (sdkStatus != JalnetiaContracts.L1SdkHandlerStatus.Started)
                    {
                        logger.Log(TraceLevel.Warning, "{0}: wrong status {1}", "SdkAndDeviceCore.StopSdkInThreadPool", sdkStatus.ToString());
                        return;
                    }
                    success = parent.mobileDeviceAccess.StopSdk();
                    if (success) {
                        // Stopping makes StartSdk wait until StopSdk sets Stopped through
                        // OnSdkStoppingFinished.
                        sdkStatus = JalnetiaContracts.L1SdkHandlerStatus.Stopping;
                    }
                }
            }
            catch (Exception e)
            {
                logger.Log(TraceLevel.Error, e);
            }
        }
        
        /// <summary>
        /// Stores the device's reported preference on the current device without saving settings or
        /// pushing it back to the SDK.
        /// </summary>
        internal void OnRatPreferenceChanged(PreferredWanConnection ratPreference)
        {
            try
            {
                // With no current device the property access throws, and the exception is caught
                // and logged below.
                WanDevice currentDevice = BaseDeviceHandling.CurrentalvoZoDevice;
                if (currentDevice.PreferredConnection != ratPreference) {
                    currentDevice.PreferredConnection = ratPreference;
                }
            }
            catch (Exception e)
            {
                logger.Log(TraceLevel.Error, e);
            }
        }

        internal void Startup()
        {
            // Startup and CheckDevices both go through Start, which only acts when the SDK is
            // stopped.
            Start();
        }

        private void Start()
        {
            // Read once so the check and the log show the same value.
            JalnetiaContracts.L1SdkHandlerStatus currentSdkStatus = SdkStatus;
            if (currentSdkStatus != JalnetiaContracts.L1SdkHandlerStatus.Stopped)
            {
                logger.Log(TraceLevel.Info, "{0}: ignored, wrong status {1}", "SdkAndDeviceCore.Start", currentSdkStatus.ToString());
                return;
            }

            logger.Log(TraceLevel.Verbose, "SdkAndDeviceCore.Start");
            // The connection state is updated under the shared information lock like the other
            // connection-state updates.
            lock(parent.informationLock)
            {
                parent.mobileCoreOnJalnetia.UpdateConnectionStateFromStart();
            }

            // A fresh start gets a fresh budget of device-description requests, which OnSdkChanged
            // and UpdateSupportedDevices compare with 5.
            parent.mobileCoreOnJalnetia.getDevicesDescriptionsCallsCount = 0;
            // Unlike StartSdk, this start is not awaited; the caller returns at once.
            ThreadPool.QueueUserWorkItem(delegate
            {
                StartSdkInThreadPool();
            });
        }

        internal void CheckDevices()
        {
            logger.Log(TraceLevel.Verbose, "SdkAndDeviceCore.CheckDevices");
            lock (parent.informationLock)
            {
                // Set by OnUnsolicitedOnStop on a system suspend; checks are skipped until
                // StartSdk clears it.
                if (systemSuspendPending)
                {
                    logger.Log(TraceLevel.Info, "{0}: ignored cause pending suspend", "SdkAndDeviceCore.CheckDevices");
                    return;
                }
                
                // Resets the request counter so retries in OnSdkChanged are allowed again.
                parent.mobileCoreOnJalnetia.getDevicesDescriptionsCallsCount = 0;
            }

            if (SdkStatus != JalnetiaContracts.L1SdkHandlerStatus.Started)
            {
                // With the SDK not started, a start is requested instead; any device check then
                // comes from later SDK callbacks.
                Start();
                return;
            }
        
            CheckDevicesInternal();
        }

        internal void EnableOnStart()
        {
            WanDevice device = BaseDeviceHandling.CurrentalvoZoDevice;
            if (device == null)
            {
                logger.Log(TraceLevel.Warning, "SdkAndDeviceCore.EnableOnStart: There is no current device.");
                return;
            }
            // Enables without setting the keep-disabled option and without a GUI message; the work
            // runs on a pool thread.
            SoftwareEnableOrDisableDevice(device.Id, false, true, false);
        }

        internal void SelectDevice(Guid uniqueId, String parentInstanceId, String adapterInstanceId, String libraryName, String comPort)
        {
            // Selection is silently skipped unless the SDK is started.
            if (SdkStatus != JalnetiaContracts.L1SdkHandlerStatus.Started)
            {
                return;
            }

            // Setting the counter to 5 marks descriptions as requested enough, so OnSdkChanged
            // does not schedule extra checks unless startup has just finished.
            parent.mobileCoreOnJalnetia.getDevicesDescriptionsCallsCount = 5;

            lock (selectingDeviceLock)
            {
                // Reset under the lock before the work is queued, so only
                // OnSelectingDeviceFinished for this call ends the wait below.
                selectingDeviceEvent.Reset();
            }
            
            ThreadPool.QueueUserWorkItem(delegate
            {
                SelectDeviceInThreadPool(uniqueId, parentInstanceId, adapterInstanceId, libraryName, comPort);
            });
            
            // Waits up to 15 seconds; on timeout only an error is logged and the method returns.
            if (!selectingDeviceEvent.WaitOne(15000/*ms*/, false))
            {
                logger.Log(TraceLevel.Error, "{0}: selectDeviceHandle.WaitOne timeout", "SdkAndDeviceCore.SelectDevice");
            }
        }

        private void SelectDeviceInThreadPool(Guid uniqueId, String parentInstanceId, String adapterInstanceId, String libraryName, String comPort)
        {
            logger.Log(TraceLevel.Info, "{0}: uniqueId={1}; parentInstanceId={2}; adapterInstanceId={3}; libraryName={4}; comPort={5}", "SdkAndDeviceCore.SelectDeviceInThreadPool", uniqueId.ToString(), parentInstanceId, adapterInstanceId, libraryName, comPort);
            try
            {
                // If this throws and no completion callback follows, SelectDevice waits the full
                // 15 seconds.
                parent.mobileDeviceAccess.SelectDevice(parentInstanceId, adapterInstanceId, libraryName, comPort);
            }
            catch (Exception e)
            {
                logger.Log(TraceLevel.Error, e);
            }
        }

        internal void AddDevice(WanDevice device)
        {
            lock(parent.informationLock)
            {
                Guid id = device.Id;

                // A duplicate ID keeps the existing core device and its preferences.
                int counter = FindDeviceIndex(id);
                if (counter > -1)
                {
                    logger.Log(TraceLevel.Warning, "{0}: core device already exists and cannot be added -> {1}", "SdkAndDeviceCore.AddDevice", allCoreDevices[counter].ToFutureString());
                }
                else
                {
                    // A new core device starts with no supported or selected RAT preference until
                    // the device reports them.
                    PluggedDevice coreDevice = new PluggedDevice(id);
                    coreDevice.SupportedRatPreferences = PreferredWanConnection.Nothing;
                    coreDevice.SelectedRatPreference = PreferredWanConnection.Nothing;
                    allCoreDevices.Add(coreDevice);
                    logger.Log(TraceLevel.Info, "{0}: core device is added -> {1}", "SdkAndDeviceCore.AddDevice", coreDevice.ToFutureString());
                }
                // The device goes to the front of the profile list even in the duplicate case; the
                // profile is not saved here.
                MisaliaSettings.Profile.Wans.Insert(0, device);
            }
        }

        internal void RemoveDevice(Guid deviceId)
        {
            logger.Log(TraceLevel.Info, "{0}: deviceId={1}", "SdkAndDeviceCore.RemoveDevice", deviceId.ToString());

            lock(parent.informationLock)
            {
                // A missing core device is only logged; the profile entry is still removed and
                // saved below.
                int counter = FindDeviceIndex(deviceId);
                if (counter < 0)
                {
                    logger.Log(TraceLevel.Warning, "{0}: core device {1} does not exist and cannot be removed", "SdkAndDeviceCore.RemoveDevice", deviceId.ToString());
                }
                else
                {
                    logger.Log(TraceLevel.Info, "{0}: core device is removed -> {1}", "SdkAndDeviceCore.RemoveDevice", allCoreDevices[counter].ToFutureString());
                    allCoreDevices.RemoveAt(counter);
                }
                MisaliaSettings.Profile.Wans.Remove(deviceId);
                // Saved inside the information lock, so no other locked caller sees the profile
                // half-updated.
                MisaliaSettings.Save();
            }
        }

        internal bool UpdateSupportedRatPreferences(PreferredWanConnection newValue)
        {
            // Targets the core device whose ID was last set through UniqueId.
            Guid deviceId = SdkAndDeviceCoreVariables.uniqueId;

            int counter = FindDeviceIndex(deviceId);
            if (counter < 0)
            {
                logger.Log(TraceLevel.Warning, "{0}: core device {1} is not found", "SdkAndDeviceCore.UpdateSupportedRatPreferences", deviceId.ToString());
                return false;
            }

            PluggedDevice coreDevice = allCoreDevices[counter];
            PreferredWanConnection oldValue = coreDevice.SupportedRatPreferences;
            // Returns false when nothing changes, so the caller can skip follow-up work.
            if (oldValue == newValue)
            {
                return false;
            }

            String oldState = coreDevice.ToFutureString();
            coreDevice.SupportedRatPreferences = newValue;

            // max one value has to be used from the supported values    
            if ((coreDevice.SelectedRatPreference & newValue) == PreferredWanConnection.Nothing)
            {
                // A selection with no bit in the new supported set is cleared. Example: selected
                // HighestSpeedLte, new supported PreferHighSpeed | PreferSpecific gives AND
                // Nothing, so the selection becomes Nothing.
                coreDevice.SelectedRatPreference = PreferredWanConnection.Nothing;
            }
            String newState = coreDevice.ToFutureString();
            logger.Log(TraceLevel.Info, "{0}: {1} -> {2}", "SdkAndDeviceCore.UpdateSupportedRatPreferences", oldState, newState);

            // True means the supported set changed, whether or not the selection was cleared.
            return true;
        }

        internal bool UpdateSelectedRatPreference(PreferredWanConnection deviceValue, bool overwrite, out PreferredWanConnection userValue)
        {
            // userValue stays Nothing on every false return except when a kept selection blocks
            // the device value.
            userValue = PreferredWanConnection.Nothing;

            Guid deviceId = SdkAndDeviceCoreVariables.uniqueId;

            int counter = FindDeviceIndex(deviceId);
            if (counter < 0)
            {
                logger.Log(TraceLevel.Warning, "{0}: core device {1} is not found", "SdkAndDeviceCore.UpdateSelectedRatPreference", deviceId.ToString());
                return false;
            }

            PluggedDevice coreDevice = allCoreDevices[counter];
            PreferredWanConnection coreValue = coreDevice.SelectedRatPreference;
            // Equal values need no change; userValue stays Nothing.
            if (coreValue == deviceValue)
            {
                logger.Log(TraceLevel.Info, "{0}: both user selection and device selection for core device {1} are the same", "SdkAndDeviceCore.UpdateSelectedRatPreference", deviceId.ToString());
                return false;
            }

            // The device value is taken when the core has no selection or the caller forces it.
            if ((coreValue == PreferredWanConnection.Nothing) || overwrite)
            {
                String oldState = coreDevice.ToFutureString();
                coreDevice.SelectedRatPreference = deviceValue;
                String newState = coreDevice.ToFutureString();
                logger.Log(TraceLevel.Info, "{0}: {1} -> {2}", "SdkAndDeviceCore.UpdateSelectedRatPreference", oldState, newState);
                return true;
            }

            // The existing core selection wins and is handed back. Example: core PreferHighSpeed,
            // device HighestSpeedLte, overwrite false gives false with userValue PreferHighSpeed.
            userValue = coreValue;
            
            return false;
        }

        /// <summary>
        /// Allowed only when the base flag from Update is set and no enable or disable is in
        /// flight; deviceIsEnabled is filled only in the allowed case.
        /// </summary>
        internal bool IsSoftwareEnablingOrDisablingDeviceAllowed(out bool deviceIsEnabled, out bool deviceIsAlreadyBeingEnabledOrDisabled)
        {
            deviceIsEnabled = false;
            deviceIsAlreadyBeingEnabledOrDisabled = false;
            bool enablingOrDisablingIsAllowed = false;

            String description;

            if (SdkAndDeviceCoreVariables.enablingOrDisablingDeviceIsAllowed)
            {
                description = "basically allowed";

                // A pending enable or disable blocks a new request and is reported through the
                // second out parameter.
                if (SdkAndDeviceCoreVariables.deviceIsBeingEnabled || SdkAndDeviceCoreVariables.deviceIsBeingDisabled)
                {
                    deviceIsAlreadyBeingEnabledOrDisabled = true;
                    description += ", but enabling/disabling device is already being done";
                }
                else
                {
                    enablingOrDisablingIsAllowed = true;
                    // Reports the current active flag so the caller can skip a request that
                    // changes nothing.
                    deviceIsEnabled = SdkAndDeviceCoreVariables.deviceIsActive;
                }
            }
            else
            {
                description = "not allowed";
            }

            // Refusals are logged as warnings with the reason built above.
            if (!enablingOrDisablingIsAllowed)
            {
                logger.Log(TraceLevel.Warning, "{0}: {1}", "SdkAndDeviceCore.IsSoftwareEnablingOrDisablingDeviceAllowed", description);
                return false;
            }

            logger.Log(TraceLevel.Info, "{0}: YES", "SdkAndDeviceCore.IsSoftwareEnablingOrDisablingDeviceAllowed");
            return true;
        }

        internal void SoftwareEnableOrDisableDevice(Guid deviceId, bool deviceShouldBeEnabled)
        {
            // Requests from outside set the keep-disabled option and raise a GUI message when
            // finished.
            SoftwareEnableOrDisableDevice(deviceId, true, deviceShouldBeEnabled, true);
        }

        private void SoftwareEnableOrDisableDevice(Guid deviceId, bool setKeepDisabledOption, bool deviceShouldBeEnabled, bool notifyWhenFinished)
        {
            // Returns at once; the outcome arrives later through the GUI message or the state
            // update.
            ThreadPool.QueueUserWorkItem(delegate
            {
                SoftwareEnableOrDisableDeviceInThreadPool(deviceId, setKeepDisabledOption, deviceShouldBeEnabled, notifyWhenFinished);
            });
        }
        
        private void SoftwareEnableOrDisableDeviceInThreadPool(Guid deviceId, bool setKeepDisabledOption, bool deviceShouldBeEnabled, bool notifyWhenFinished)
        {
            logger.Log(TraceLevel.Info, "{0}: deviceId={1}; setKeepDisabledOption={2}; deviceShouldBeEnabled={3}; notifyWhenFinished={4}", "SdkAndDeviceCore.SoftwareEnableOrDisableDeviceInThreadPool", deviceId.ToString(), setKeepDisabledOption.ToString(), deviceShouldBeEnabled.ToString(), notifyWhenFinished.ToString());
            try
            {
                bool enablingOrDisablingIsAllowed;
                bool deviceIsEnabled;
                bool deviceIsAlreadyBeingEnabledOrDisabled;
                bool success;

                // The check and the mark are made under one lock, so a second request arriving at
                // once sees the mark and is refused.
                lock (parent.informationLock)
                {
                    // Uses the parent's check for this device ID; the out values decide between
                    // starting the action and the abort path below.
                    enablingOrDisablingIsAllowed = parent.IsSoftwareEnablingOrDisablingDeviceAllowed(deviceId, out deviceIsEnabled, out deviceIsAlreadyBeingEnabledOrDisabled);
                    // Work starts only when allowed and the device is not already in the requested
                    // state.
                    if (enablingOrDisablingIsAllowed && deviceIsEnabled != deviceShouldBeEnabled)
                    {
                        if (deviceShouldBeEnabled)
                        {
                            SdkAndDeviceCoreVariables.SetDeviceIsBeingEnabled(true);
                        }
                        else
                        {
                            SdkAndDeviceCoreVariables.SetDeviceIsBeingDisabled(true);
                        }

                        // Stored so Update or the completion callback know whether to send a GUI
                        // message.
                        SdkAndDeviceCoreVariables.SetNotifyAboutEnablingOrDisablingFinished(notifyWhenFinished);

                        BaseDeviceHandling.SetKeepDisabledInCurrentDevice("SdkAndDeviceCore.SoftwareEnableOrDisableDeviceInThreadPool", setKeepDisabledOption, deviceShouldBeEnabled);
                        // The new being-enabled or being-disabled mark changes state, so the
                        // parent recomputes it.
                        parent.UpdateState("SdkAndDeviceCore.SoftwareEnableOrDisableDeviceInThreadPool");
                    } 
                }
                
                // Not allowed, or already in the requested state. When not allowed,
                // deviceIsEnabled stays false, so a refused disable also lands here.
                if (!enablingOrDisablingIsAllowed || deviceIsEnabled == deviceShouldBeEnabled)
                {
                    logger.Log(TraceLevel.Info, "{0}: aborting action before calling SDK", "SdkAndDeviceCore.SoftwareEnableOrDisableDeviceInThreadPool");
                    // When another enable or disable is in flight, that one will set the event and
                    // send the message, so this request stays silent.
                    if (!deviceIsAlreadyBeingEnabledOrDisabled)
                    {
                        if (!deviceShouldBeEnabled)
                        {
                            lock (parent.informationLock)
                            {
                                logger.Log(TraceLevel.Info, "{0}: setting disabling event", "SdkAndDeviceCore.SoftwareEnableOrDisableDeviceInThreadPool");
                                // A disable with nothing to do still sets the event. Example:
                                // StopSdk with the device already disabled ends its wait at once
                                // instead of after 10 seconds.
                                softwareDisablingDeviceFinishedEvent.Set();
                            }
                        }

                        if (notifyWhenFinished)
                        {
                            // Sends the NOK message for the requested direction even when the
                            // device was already in that state.
                            NotifyGuiAboutEnablingOrDisablingDeviceFinished(false, deviceShouldBeEnabled);
                        }
                    }
                    return;
                }
                
                logger.Log(TraceLevel.Info, "{0}: performing action in SDK", "SdkAndDeviceCore.SoftwareEnableOrDisableDeviceInThreadPool");
                // On success the marks stay set; Update or
                // OnSoftwareEnablingOrDisablingDeviceFinished clears them when the SDK reports
                // back.
                success = parent.mobileDeviceAccess.SetSoftwareEnabled(deviceShouldBeEnabled);
                if (success)
                {
                    return;
			    }

                logger.Log(TraceLevel.Info, "{0}: action in SDK is aborted", "SdkAndDeviceCore.SoftwareEnableOrDisableDeviceInThreadPool");

                bool needUpdateState;
                bool setDisablingEvent;
                lock (parent.informationLock)
                {
                    setDisablingEvent = false;
                    if (deviceShouldBeEnabled)
                    {
                        // needUpdateState is true only when a mark was actually cleared; if Update
                        // already cleared it, nothing more happens.
                        needUpdateState = SdkAndDeviceCoreVariables.SetDeviceIsBeingEnabled(false);
                    }
                    else
                    {
                        setDisablingEvent = SdkAndDeviceCoreVariables.SetDeviceIsBeingDisabled(false);
                        // Only a disable that cleared its mark sets the event.
                        needUpdateState = setDisablingEvent;
                    }
                    // Cleared so a later Update cannot raise a second message for this aborted
                    // request.
                    SdkAndDeviceCoreVariables.SetNotifyAboutEnablingOrDisablingFinished(false);
                    
                    if (needUpdateState)
                    {
                        parent.UpdateState("SdkAndDeviceCore.SoftwareEnableOrDisableDeviceInThreadPool");
                    }

                    if (setDisablingEvent)
                    {
                        logger.Log(TraceLevel.Info, "{0}: setting disabling event", "SdkAndDeviceCore.SoftwareEnableOrDisableDeviceInThreadPool");
                        softwareDisablingDeviceFinishedEvent.Set();
                    }
                }

                // The GUI message is sent after the lock is released.
                if (needUpdateState)
                {
                    if (notifyWhenFinished)
                    {
                        NotifyGuiAboutEnablingOrDisablingDeviceFinished(false, deviceShouldBeEnabled);
                    }  
                }
            }
            catch (Exception e)
            {
                logger.Log(TraceLevel.Error, e);
            }
        }

        internal void OnSoftwareEnablingOrDisablingDeviceFinished(bool success)
        {
            logger.Log(TraceLevel.Info, "{0}: success={1}", "SdkAndDeviceCore.OnSoftwareEnablingOrDisablingDeviceFinished", success.ToString());

            bool deviceShouldBeEnabled;
            bool needUpdateState;
            bool setDisablingEvent;
            bool notifyRequired;

            lock (parent.informationLock)
            {
                // The result of clearing the enabling mark tells whether this completion belonged
                // to an enable. That decides which GUI message is chosen. The success argument
                // chooses between the OK and NOK message.
                deviceShouldBeEnabled = SdkAndDeviceCoreVariables.SetDeviceIsBeingEnabled(false);
                // The disabling mark is cleared as well; at most one of the two marks is set by
                // the request path, so only one of these usually reports a change.
                setDisablingEvent = SdkAndDeviceCoreVariables.SetDeviceIsBeingDisabled(false);

                needUpdateState = deviceShouldBeEnabled || setDisablingEvent;
                // Read before the flag is cleared on the next line.
                notifyRequired = SdkAndDeviceCoreVariables.notifyAboutEnablingOrDisablingFinished;

                SdkAndDeviceCoreVariables.SetNotifyAboutEnablingOrDisablingFinished(false);

                if (needUpdateState)
                {
                    // Runs inside the lock, like the other state updates after a mark change.
                    parent.UpdateState("SdkAndDeviceCore.OnSoftwareEnablingOrDisablingDeviceFinished");
                }

                if (setDisablingEvent)
                {
                    logger.Log(TraceLevel.Info, "{0}: setting disabling event", "SdkAndDeviceCore.OnSoftwareEnablingOrDisablingDeviceFinished");
                    // Releases StopSdk if it is waiting for the disable-on-exit step.
                    softwareDisablingDeviceFinishedEvent.Set();
                }
            }

            // If Update already cleared both marks, neither state update nor message happens here.
            if (needUpdateState)
            {
                if (notifyRequired)
                {
                    // success chooses OK or NOK; deviceShouldBeEnabled chooses the enabled or
                    // disabled message.
                    NotifyGuiAboutEnablingOrDisablingDeviceFinished(success, deviceShouldBeEnabled);
                }
            }
        }

        /// <summary>
        /// Runs the switch under the information lock; with no current device it returns Failure
        /// without calling the switcher.
        /// </summary>
        internal L2ImsiSwitchResult SwitchImsi(ImsiType imsiType)
        {
            lock (parent.informationLock)
            {
                WanDevice device = BaseDeviceHandling.CurrentalvoZoDevice;
                if (device == null)
                {
                    logger.Log(TraceLevel.Warning, "SdkAndDeviceCore.SwitchImsi: There is no current device.");
                    return L2ImsiSwitchResult.Failure;
                }
                
                // Uses the current device's ImsiSwitch and ComPort values with the requested IMSI
                // type.
                L2ImsiSwitchResult result = ImsiSwitcher.Switch(device.ImsiSwitch, device.ComPort, imsiType);
                return result;
            }
        }

        /// <summary>
        /// Reads the supported set from the profile's current device, not from the core device
        /// list; Nothing when there is no current device.
        /// </summary>
        internal PreferredWanConnection GetSupportedRatPreferences()
        {
            lock (parent.informationLock)
            {
                WanDevice device = BaseDeviceHandling.CurrentalvoZoDevice;
                if (device == null)
                {
                    logger.Log(TraceLevel.Warning, "{0}: There is no current device.", "SdkAndDeviceCore.GetSupportedRatPreferences");
                    return PreferredWanConnection.Nothing;
                }

                return device.SuppConnPrefs;
            }
        }

        internal void SetEnableOnStartOption(Guid deviceId, bool deviceShouldBeEnabledAfterStart)
        {
            lock (parent.informationLock)
            {
                // An unknown ID is logged by GetDeviceFromId and the call does nothing.
                WanDevice device = GetDeviceFromId("SdkAndDeviceCore.SetEnableOnStartOption", deviceId);
                if (device != null)
                {
                    SetEnableOnStartOption(device, deviceShouldBeEnabledAfterStart);
                }
            }
        }

        private void SetEnableOnStartOption(WanDevice device, bool deviceShouldBeEnabledAfterStart)
        {
            // Unchanged values return early, so settings are saved only on a real change.
            if (device.EnableOnStart == deviceShouldBeEnabledAfterStart)
            {
                return;
            }

            logger.Log(TraceLevel.Info, "SdkAndDeviceCore.device.EnableOnStart is changed: {0} -> {1}", device.EnableOnStart.ToString(), deviceShouldBeEnabledAfterStart.ToString());
            device.EnableOnStart = deviceShouldBeEnabledAfterStart;
            MisaliaSettings.Save();
        }

        internal void SetDisableOnExitOption(Guid deviceId, bool deviceShouldBeDisabledBeforeExit)
        {
            lock (parent.informationLock)
            {
                // Same lookup as SetEnableOnStartOption; StopSdk later reads the stored
                // DisableOnExit of the current device.
                WanDevice device = GetDeviceFromId("SdkAndDeviceCore.SetDisableOnExitOption", deviceId);
                if (device != null)
                {
                    SetDisableOnExitOption(device, deviceShouldBeDisabledBeforeExit);
                }
            }
        }

        private void SetDisableOnExitOption(WanDevice device, bool deviceShouldBeDisabledBeforeExit)
        {
            // Unchanged values skip the save.
            if (device.DisableOnExit == deviceShouldBeDisabledBeforeExit)
            {
                return;
            }

            logger.Log(TraceLevel.Info, "SdkAndDeviceCore.device.DisableOnExit is changed: {0} -> {1}", device.DisableOnExit.ToString(), deviceShouldBeDisabledBeforeExit.ToString());
            device.DisableOnExit = deviceShouldBeDisabledBeforeExit;
            MisaliaSettings.Save();
        }

        /// <summary>
        /// Returns at once; lookup, save and SDK push run on a pool thread.
        /// </summary>
        internal void SetCurrentRatPreference(Guid deviceId, PreferredWanConnection ratPreference)
        {
            ThreadPool.QueueUserWorkItem(delegate
            {
                SetCurrentRatPreferenceInThreadPool(deviceId, ratPreference);
            });
        }

        private void SetCurrentRatPreferenceInThreadPool(Guid deviceId, PreferredWanConnection ratPreference)
        {
            logger.Log(TraceLevel.Info, "{0}: deviceId={1}; ratPreference={2}", "SdkAndDeviceCore.SetCurrentRatPreferenceInThreadPool", deviceId.ToString(), ratPreference.ToString());
            try
            {
                lock (parent.informationLock)
                {
                    WanDevice device = GetDeviceFromId("SdkAndDeviceCore.SetCurrentRatPreferenceInThreadPool", deviceId);
                    if (device != null)
                    {
                        // Unknown IDs are only logged by GetDeviceFromId.
                        SetCurrentRatPreference(device, ratPreference);
                    }
                }
            }
            catch (Exception e)
            {
                logger.Log(TraceLevel.Error, e);
            }
        }

        /// <summary>
        /// Same as the ID-based version, but targets the profile's current device.
        /// </summary>
        internal void SetCurrentRatPreference(PreferredWanConnection ratPreference)
        {
            ThreadPool.QueueUserWorkItem(delegate
            {
                SetCurrentRatPreferenceInThreadPool(ratPreference);
            });
        }

        private void SetCurrentRatPreferenceInThreadPool(PreferredWanConnection ratPreference)
        {
            logger.Log(TraceLevel.Info, "{0}: ratPreference={1}", "SdkAndDeviceCore.SetCurrentRatPreferenceInThreadPool", ratPreference.ToString());
            try
            {
                lock (parent.informationLock)
                {
                    WanDevice device = BaseDeviceHandling.CurrentalvoZoDevice;
                    // With no current device nothing happens and nothing is logged.
                    if (device != null)
                    {
                        SetCurrentRatPreference(device, ratPreference);
                    }
                }
            }
            catch (Exception e)
            {
                logger.Log(TraceLevel.Error, e);
            }
        }

        private void SetCurrentRatPreference(WanDevice device, PreferredWanConnection ratPreference)
        {
            bool somethingDone = false;
            // Unchanged preference means no save and no SDK call.
            if (device.PreferredConnection != ratPreference)
            {
                device.PreferredConnection = ratPreference;
                somethingDone = true;
            }

            if (!somethingDone)
            {
                return;
            }

            MisaliaSettings.Save();

            // Only the current device's preference goes to the SDK; other devices just store it.
            if (device.IsCurrent)
            {
                parent.mobileCoreOnJalnetia.SetSelectedRadioAccessTechnology(ratPreference);
            }
        }

        internal void SetSavePinOption(Guid deviceId, bool pinShouldBeSaved)
        {
            lock (parent.informationLock)
            {
                // Unknown IDs are logged by GetDeviceFromId and nothing changes.
                WanDevice device = GetDeviceFromId("SdkAndDeviceCore.SetSavePinOption", deviceId);
                if (device != null)
                {
                    SetSavePinOption(device, pinShouldBeSaved);
                }
            }
        }

        internal void SetSavePinOption(bool pinShouldBeSaved)
        {
            lock (parent.informationLock)
            {
                // Same as the ID-based version, but for the current device; a missing one is
                // logged as a warning.
                WanDevice device = BaseDeviceHandling.CurrentalvoZoDevice;
                if (device == null)
                {
                    logger.Log(TraceLevel.Warning, "{0}: There is no current device.", "SdkAndDeviceCore.SetSavePinOption");
                    return;
                }

                SetSavePinOption(device, pinShouldBeSaved);
            }
        }

        private void SetSavePinOption(WanDevice device, bool pinShouldBeSaved)
        {
            // Unchanged values return without touching the stored PIN.
            if (device.SavePin == pinShouldBeSaved)
            {
                return;
            }
            logger.Log(TraceLevel.Info, "SdkAndDeviceCore.device.SavePin is changed: {0} -> {1}", device.SavePin.ToString(), pinShouldBeSaved.ToString());
            device.SavePin = pinShouldBeSaved;
            // Called after SavePin is changed so the PIN handling sees the new option together
            // with the profile feature flag.
            BaseDeviceHandling.UpdateEncryptedPinCode(device, SavingPinIsAllowed);
            // Saves after both the option and the PIN update, so the profile holds them together.
            MisaliaSettings.Save();
        }

        /// <summary>
        /// Returns false with Guid.Empty when no current device exists.
        /// </summary>
        internal bool GetCurrentDeviceId(out Guid id)
        {
            WanDevice device = BaseDeviceHandling.CurrentalvoZoDevice;
            if (device == null)
            {
                id = Guid.Empty;
                return false;
            }

            id = device.Id;
            return true;
        }

        internal bool CurrentDeviceExists()
        {
            WanDevice device = BaseDeviceHandling.CurrentalvoZoDevice;
            return device != null;
        }

        internal bool IsCurrentDevice(String functionName, Guid deviceId)
        {
            WanDevice device;
            // The device out value is discarded; only the match result is returned.
            return (IsCurrentDevice(functionName, deviceId, out device));
        }

        internal bool GetCurrentDevicePinIsSaved(String functionName, Guid deviceId, out bool pinIsSaved)
        {
            WanDevice device;
            bool deviceIsCurrent = IsCurrentDevice(functionName, deviceId, out device);
            // pinIsSaved is false when the ID is not the current device.
            pinIsSaved = deviceIsCurrent ? device.SavePin : false;
            return deviceIsCurrent;
        }

        internal bool GetCurrentDeviceInternalPinCode(out String internalPinCode)
        {
            bool pinIsSaved = false;
            // The pinIsSaved result is discarded; only the code and the found flag are returned.
            return GetCurrentDevicePinIsSavedAndInternalPinCode(out pinIsSaved, out internalPinCode);
        }

        /// <summary>
        /// With no current device, returns false with an empty PIN code and pinIsSaved false.
        /// </summary>
        internal bool GetCurrentDevicePinIsSavedAndInternalPinCode(out bool pinIsSaved, out String internalPinCode)
        {
            WanDevice device = BaseDeviceHandling.CurrentalvoZoDevice;
            if (device == null)
            {
                pinIsSaved = false;
                internalPinCode = String.Empty;
                return false;
            }
            pinIsSaved = device.SavePin;
            internalPinCode = device.InternalPinCode;
            return true;
        }

        /// <summary>
        /// Matches the ID against the current device only; a mismatch, or no current device, logs a
        /// warning and returns false.
        /// </summary>
        private bool IsCurrentDevice(String functionName, Guid deviceId, out WanDevice currentDevice)
        {
            currentDevice = BaseDeviceHandling.CurrentalvoZoDevice;
            if (currentDevice != null)
            {
                Guid id = currentDevice.Id;
                if (id.Equals(deviceId))
                {
                    return true;
                }
            }

            logger.Log(TraceLevel.Warning, "{0}: Device ID ({1}) does not match the current device.", functionName, deviceId.ToString());
            return false;
        }

        /// <summary>
        /// Returns false only for unknown IDs; a known device that is not current returns true with
        /// isCurrent false, and IsCurrentDevice then logs a warning.
        /// </summary>
        internal bool GetDevicePinIsSavedAndIsCurrent(String functionName, Guid deviceId, out bool pinIsSaved, out bool isCurrent)
        {
            WanDevice device = GetDeviceFromId(functionName, deviceId);
            if (device == null)
            {
                pinIsSaved = false;
                isCurrent = false;
                return false;
            }

            pinIsSaved = device.SavePin;
            isCurrent = IsCurrentDevice(functionName, deviceId);

            return true;
        }

        /// <summary>
        /// Both options come back false together with a false result when the ID is unknown.
        /// </summary>
        internal bool GetDevicePowerOptions(String functionName, Guid deviceId, out bool deviceIsEnabledAfterStart, out bool deviceIsDisabledBeforeExit)
        {
            WanDevice device = GetDeviceFromId(functionName, deviceId);
            if (device == null)
            {
                deviceIsEnabledAfterStart = false;
                deviceIsDisabledBeforeExit = false;
                return false;
            }

            deviceIsEnabledAfterStart = device.EnableOnStart;
            deviceIsDisabledBeforeExit = device.DisableOnExit;

            return true;
        }

        /// <summary>
        /// Scans a fresh list filled by BaseDeviceHandling; null entries are skipped and the first
        /// matching ID is returned, or null with a warning.
        /// </summary>
        private WanDevice GetDeviceFromId(String functionName, Guid deviceId)
        {
            List<WanDevice> devices = new List<WanDevice>();
            BaseDeviceHandling.GetalvoZoDevices(false, devices);

            foreach (WanDevice device in devices)
            {
                if (device != null)
                {
                    Guid id = device.Id;
                    if (id.Equals(deviceId))
                    {
                        return device;
                    }
                }
            }

            logger.Log(TraceLevel.Warning, "{0}: Device ID ({1}) does not match any known device.", functionName, deviceId.ToString());
            return null;
        }

        internal void OnSdkChanged(JalnetiaContracts.L1SdkHandlerChange change)
        {
            try 
            {
                logger.Log(TraceLevel.Verbose, "SdkAndDeviceCore.OnSdkChanged");

                // A change in the supported device count asks for a new device check.
                bool needsCheckDevice = ((change & JalnetiaContracts.L1SdkHandlerChange.SupportedDevicesCount) != 0);
                // The Disabled flag is treated as the end of SDK startup, and it always requests a
                // device check.
                bool isStartupFinished = ((change & JalnetiaContracts.L1SdkHandlerChange.Disabled) != 0);

                if (isStartupFinished)
                {
                    needsCheckDevice = true;
                    // If the SDK is still Stopped when startup ends, the description budget
                    // restarts from 0.
                    if (SdkStatus == JalnetiaContracts.L1SdkHandlerStatus.Stopped) 
                    {
                        parent.mobileCoreOnJalnetia.getDevicesDescriptionsCallsCount = 0;
                    }
                }
                
                if (!needsCheckDevice) {
                    return;
                }

                bool isStarting;
                lock (parent.informationLock)
                {
                    // Refreshes the device count and pushes it into the connection and event
                    // state.
                    UpdateSupportedDevices();

                    if (isStartupFinished) 
                    {
                        // Releases StartSdk or StopSdk waiting on this event.
                        sdkStatusChangeEvent.Set();
                    }
                    
                    // Another check is scheduled only when no supported device is seen, the SDK is
                    // started, and either startup just ended or fewer than 5 description requests
                    // were made. Example: count 0, counter 3, gives a retry; CheckDevicesInternal
                    // raises the counter each time, so retries end when it reaches 5.
                    isStarting = supportedSdkDevicesCount < 1 &&
                                 SdkStatus == JalnetiaContracts.L1SdkHandlerStatus.Started &&
                                 (isStartupFinished || parent.mobileCoreOnJalnetia.getDevicesDescriptionsCallsCount < 5);
                    if (isStarting)
                    {
                        logger.Log(TraceLevel.Verbose, "{0}: check again", "SdkAndDeviceCore.OnSdkChanged");
                        // The 2-second delay runs on a pool thread, so the information lock is not
                        // held while waiting.
                        TriggerCheckDevicesInternal(2000);
                        return;
                    }
                }
            }
            catch (Exception e)
            {
                logger.Log(TraceLevel.Error, e);
            }
        }

        internal void OnSelectingDeviceFinished(JalnetiaContracts.L1SdkHandlerChange change)
        {
            try
            {
                // A Nothing change skips the device refresh but still ends the wait.
                if (change != JalnetiaContracts.L1SdkHandlerChange.Nothing)
                {
                    OnSdkChanged(change);
                }

                // Releases SelectDevice; reached even when OnSdkChanged fails, since that method
                // catches its own exceptions.
                selectingDeviceEvent.Set();
            }
            catch (Exception e)
            {
                logger.Log(TraceLevel.Error, e);
            }
        }

        internal void OnUnsolicitedOnStop(bool systemSuspended)
        {
            try 
            {
                logger.Log(TraceLevel.Info, "{0}: suspended={1}", "SdkAndDeviceCore.OnUnsolicitedOnStop", systemSuspended.ToString());

                // Set before any other work, so a waiting StartSdk or StopSdk is released even if
                // the steps below throw.
                sdkStatusChangeEvent.Set();

                lock (parent.informationLock)
                {
                    UpdateSupportedDevices();

                    // The first suspend notice only records the pending suspend and schedules no
                    // check; a later suspend notice while one is pending, or a non-suspend stop,
                    // resets the budget and checks again.
                    if (systemSuspended && !systemSuspendPending)
                    {
                        systemSuspendPending = true;
                        return;
                    }
                    
                    parent.mobileCoreOnJalnetia.getDevicesDescriptionsCallsCount = 0;
                    // Schedules a device check in 2 seconds; CheckDevicesInternal skips it unless
                    // the SDK is Started.
                    TriggerCheckDevicesInternal(2000);
                }
            }
            catch (Exception e)
            {
                logger.Log(TraceLevel.Error, e);
            }
        }

        internal void OnSdkStartingFinished(bool success)
        {
            try
            {
                lock (sdkStatusLock)
                {
                    // Ends the Starting phase; a failed start returns to Stopped so another start
                    // can be tried.
                    sdkStatus = success ? JalnetiaContracts.L1SdkHandlerStatus.Started : JalnetiaContracts.L1SdkHandlerStatus.Stopped;
                }
            }
            catch (Exception e)
            {
                logger.Log(TraceLevel.Error, e);
            }
        }

        internal void OnSdkStoppingFinished(bool success)
        {
            try
            {
                lock (sdkStatusLock)
                {
                    // A failed stop goes back to Started; StopSdk passes true, so its forced call
                    // always ends at Stopped.
                    sdkStatus = success ? JalnetiaContracts.L1SdkHandlerStatus.Stopped : JalnetiaContracts.L1SdkHandlerStatus.Started;
                }
            }
            catch (Exception e)
            {
                logger.Log(TraceLevel.Error, e);
            }
        }

        /// <summary>
        /// Both callers hold parent.informationLock while this runs.
        /// </summary>
        private void UpdateSupportedDevices()
        {
            logger.Log(TraceLevel.Verbose, "{0}: enter", "SdkAndDeviceCore.UpdateSupportedDevices");
            
            int oldSupportedSdkDevicesCount = supportedSdkDevicesCount;
            // The old count is kept first, so the change between the two counts can be judged.
            supportedSdkDevicesCount = parent.mobileDeviceAccess.GetSupportedDevicesCount();
            int newSupportedSdkDevicesCount = supportedSdkDevicesCount;
            logger.Log(TraceLevel.Verbose, "{0}: There are {1} supported devices", "SdkAndDeviceCore.UpdateSupportedDevices", newSupportedSdkDevicesCount.ToString());
            
            bool noSupportedDevices = newSupportedSdkDevicesCount < 1; 
            // Counter from CheckDevicesInternal; 5 or more means enough description requests were
            // made.
            bool devicesDescriptionHaveBeenCalledEnough = parent.mobileCoreOnJalnetia.getDevicesDescriptionsCallsCount >= 5;
            // Only a rise counts as added or changed. Example: 1 to 2 gives true, while 2 to 1 and
            // 2 to 2 give false.
            bool deviceAddedOrChanged = oldSupportedSdkDevicesCount < newSupportedSdkDevicesCount;
            bool deviceExists = SdkAndDeviceCoreVariables.deviceExists;

            parent.mobileCoreOnJalnetia.UpdateEventStateFromSupportedDevices(noSupportedDevices, deviceAddedOrChanged, deviceExists);
            parent.mobileCoreOnJalnetia.UpdateConnectionStateFromSupportedDevices(noSupportedDevices, devicesDescriptionHaveBeenCalledEnough, deviceExists);
        }

        /// <summary>
        /// The delay and the check run on a pool thread so the caller can return, and release its
        /// lock, at once.
        /// </summary>
        private void TriggerCheckDevicesInternal(int delay)
        {
            ThreadPool.QueueUserWorkItem(delegate
            {
                CheckDevicesInternalAfterDelay(delay);
            });
        }

        private void CheckDevicesInternalAfterDelay(int delay)
        {
            try
            {
                // Blocks the pool thread for the whole delay before checking.
                Thread.Sleep(delay);
                CheckDevicesInternal();
            }
            catch (Exception e) 
            {
                logger.Log(TraceLevel.Error, e);
            }
        }

        private void CheckDevicesInternal()
        {
            try
            {
                logger.Log(TraceLevel.Verbose, "SdkAndDeviceCore.CheckDevicesInternal");
                // A check scheduled earlier does nothing if the SDK left the Started state in the
                // meantime.
                if (SdkStatus != JalnetiaContracts.L1SdkHandlerStatus.Started)
                {
                    return;
                }

                lock (parent.informationLock)
                {
                    // With no device present, the connection state is told a check is running.
                    if (!SdkAndDeviceCoreVariables.deviceExists)
                    {
                        parent.mobileCoreOnJalnetia.UpdateConnectionStateFromCheckDevices();
                    }

                    // Raised under the lock; this counter caps the retries in OnSdkChanged and
                    // feeds UpdateSupportedDevices.
                    ++parent.mobileCoreOnJalnetia.getDevicesDescriptionsCallsCount;
                }

                // The SDK call runs on its own pool thread, so this method returns without waiting
                // for it.
                ThreadPool.QueueUserWorkItem(delegate
                {
                    GetDeviceDescriptionsInThreadPool();
                });
            }
            catch (Exception e)
            {
                logger.Log(TraceLevel.Error, e);
            }
        }

        private void GetDeviceDescriptionsInThreadPool()
        {
            try
            {
                parent.mobileDeviceAccess.GetDeviceDescriptions();
            }
            catch (Exception e)
            {
                logger.Log(TraceLevel.Error, e);
            }
        }

        /// <summary>
        /// Maps two flags to four messages: OK or NOK by success, ENABLED or DISABLED by direction.
        /// Example: success false with direction enable gives WW_MBB_SW_ENABLED_NOK.
        /// </summary>
        private void NotifyGuiAboutEnablingOrDisablingDeviceFinished(bool success, bool deviceWasBeingEnabled)
        {
            MessageID messageId;
            if (success)
            {
                messageId = deviceWasBeingEnabled ? MessageID.WW_MBB_SW_ENABLED_OK : MessageID.WW_MBB_SW_DISABLED_OK;
            }
            else
            {
                messageId = deviceWasBeingEnabled ? MessageID.WW_MBB_SW_ENABLED_NOK : MessageID.WW_MBB_SW_DISABLED_NOK;
            }

            logger.Log(TraceLevel.Info, "{0}: success={1}; deviceWasBeingEnabled={2} -> messageId={3}", "SdkAndDeviceCore.NotifyGuiAboutEnablingOrDisablingDeviceFinished", success.ToString(), deviceWasBeingEnabled.ToString(), messageId.ToString());
            // The chosen message is handed to the parent as an event.
            parent.AddEventException(messageId);
        }

        private void InitialPinCodeImport()
        {
            try
            {
                bool savingPinIsAllowed;
                lock (parent.informationLock)
                {
                    // The feature flag is read inside the lock and passed on to the pin import.
                    savingPinIsAllowed = SavingPinIsAllowed;
                    BaseDeviceHandling.InitialPinCodeImport(savingPinIsAllowed);
                }
            }
            catch (Exception e)
            {
                logger.Log(TraceLevel.Error, e);
            }
        }

        /// <summary>
        /// Cleans the stored profile device list and builds one core device per kept entry; the
        /// profile is saved once, only if an entry was removed or corrected.
        /// </summary>
        private void InitialDeviceImport()
        {
            try
            {
                lock (parent.informationLock)
                {
                    List<WanDevice> deviceList = GetDeviceList("SdkAndDeviceCore.InitialDeviceImport");
                    if (deviceList == null)
                    {
                        logger.Log(TraceLevel.Warning, "{0}: user profile device list is null -> no core devices", "SdkAndDeviceCore.InitialDeviceImport");
                        return;
                    }

                    if (deviceList.Count < 1)
                    {
                        logger.Log(TraceLevel.Info, "{0}: user profile device list is empty -> no core devices", "SdkAndDeviceCore.InitialDeviceImport");
                        return;
                    }
                    
                    bool modified = false;

                    List<Guid> seenIds = new List<Guid>();
                    // The index advances only when an entry is kept; after a RemoveAt the next
                    // entry has moved into the same slot.
                    for (int index = 0; index < deviceList.Count; )
                    {
                        WanDevice deviceList_index = deviceList[index];

                        if (deviceList_index == null)
                        {
                            deviceList.RemoveAt(index);
                            modified = true;
                            logger.Log(TraceLevel.Warning, "{0}: device {1} is null and is removed from the list", "SdkAndDeviceCore.InitialDeviceImport", index.ToString());
                            continue;
                        }

                        Guid id = deviceList_index.Id;
                        // Entries whose ID is empty are removed.
                        if (id == Guid.Empty)
                        {
                            deviceList.RemoveAt(index);
                            modified = true;
                            logger.Log(TraceLevel.Warning, "{0}: device {1} has empty ID and is removed from the list", "SdkAndDeviceCore.InitialDeviceImport", index.ToString());
                            continue;
                        }

                        // The first entry with an ID is kept and later duplicates are removed.
                        if (seenIds.Contains(id))
                        {
                            deviceList.RemoveAt(index);
                            modified = true;
                            logger.Log(TraceLevel.Warning, "{0}: device {1} has non-unique ID ({2}) and is removed from the list", "SdkAndDeviceCore.InitialDeviceImport", index.ToString(), id.ToString());
                            continue;
                        }

                        DeviceType deviceType = deviceList_index.Type;
                        String model = deviceList_index.Model;

                        // Embedded devices may lack a model; any other type with a null or empty
                        // model is removed.
                        if (deviceType != DeviceType.Embedded)
                        {
                            if (String.IsNullOrEmpty(model))
                            {
                                deviceList.RemoveAt(index);
                                modified = true;
                        logger.Log(TraceLevel.Warning, "{0}: non-embedded device with ID ({1}) has empty model and is removed from the list", "SdkAndDeviceCore.InitialDeviceImport", id.ToString());
                                continue;
                            }
                        }

                        // Recorded only after all checks pass, so a removed entry does not block a
                        // later valid entry with the same ID.
                        seenIds.Add(id);

                        PreferredWanConnection currentSuppConnPrefs = deviceList_index.SuppConnPrefs;
                        // Bits outside the seven allowed flags are dropped and the corrected value
                        // is written back.
                        PreferredWanConnection correctedSuppConnPrefs = FilterSupportedRatPreferences(currentSuppConnPrefs);
                        if (currentSuppConnPrefs != correctedSuppConnPrefs)
                        {
                            deviceList_index.SuppConnPrefs = correctedSuppConnPrefs;
                            modified = true;

                            logger.Log(TraceLevel.Warning, "{0}: device with ID ({1}) now has correct SuppConnPrefs value ({2} -> {3})", "SdkAndDeviceCore.InitialDeviceImport", id.ToString(), currentSuppConnPrefs.ToString(), correctedSuppConnPrefs.ToString());
                        }

                        PreferredWanConnection currentPreference = deviceList_index.PreferredConnection;
                        // The selection is checked against the corrected supported set, not the
                        // stored one.
                        PreferredWanConnection correctedPreference = FilterSelectedRatPreference(currentPreference, correctedSuppConnPrefs);
                        if (currentPreference != correctedPreference)
                        {
                            deviceList_index.PreferredConnection = correctedPreference;
                            modified = true;

                            logger.Log(TraceLevel.Warning, "{0}: device with ID ({1}) now has correct PreferredConnection value ({2} -> {3})", "SdkAndDeviceCore.InitialDeviceImport", id.ToString(), currentPreference.ToString(), correctedPreference.ToString());
                        }

                        // The core device starts with the corrected profile values, so both lists
                        // agree.
                        PluggedDevice coreDevice = new PluggedDevice(id);
                        coreDevice.SupportedRatPreferences = correctedSuppConnPrefs;
                        coreDevice.SelectedRatPreference = correctedPreference;
                        allCoreDevices.Add(coreDevice);
                        logger.Log(TraceLevel.Info, "{0}: core device is added -> {1}", "SdkAndDeviceCore.InitialDeviceImport", coreDevice.ToFutureString());

                        ++index;
                    }

                    if (modified)
                    {
                        logger.Log(TraceLevel.Warning, "{0}: updating user profile...", "SdkAndDeviceCore.InitialDeviceImport");
                        // One save covers all removals and corrections made in the loop.
                        MisaliaSettings.Save();
                        logger.Log(TraceLevel.Warning, "{0}: user profile is updated", "SdkAndDeviceCore.InitialDeviceImport");
                    }
                }
            }
            catch (Exception e)
            {
                logger.Log(TraceLevel.Error, e);
            }
        }

        /// <summary>
        /// Returns null, with a warning naming the caller, when the profile or its device
        /// collection is missing.
        /// </summary>
        private List<WanDevice> GetDeviceList(String functionName)
        {
            MobileConnectProfile profile = MisaliaSettings.Profile;
            if (profile == null)
            {
                logger.Log(TraceLevel.Warning, "{0}: user profile is null", functionName);
                return null;
            }
            WanDevices profileWans = profile.Wans;
            if (profileWans == null)
            {
                logger.Log(TraceLevel.Warning, "{0}: user profile devices are null", functionName);
                return null;
            }
            return profileWans.WanDeviceList;
        }

        private PreferredWanConnection FilterSupportedRatPreferences(PreferredWanConnection original)
        {
            // Example: PreferHighSpeed combined with a flag outside the mask returns only
            // PreferHighSpeed; a value with no allowed bit returns Nothing.
            PreferredWanConnection valid = (original & SevenAllowedValues);
            return valid;
        }

        private PreferredWanConnection FilterSelectedRatPreference(PreferredWanConnection originalSelected, PreferredWanConnection correctedSupported)
        {
            // Only a single one of the seven flags is accepted; combinations and other values fall
            // through to Nothing.
            switch (originalSelected)
            {
                case PreferredWanConnection.PreferHighAnyNetwork:
                case PreferredWanConnection.PreferHighSpeed:
                case PreferredWanConnection.PreferSpecific:
                case PreferredWanConnection.HighestSpeedHspaPlus:
                case PreferredWanConnection.HighestSpeedEvdo:
                case PreferredWanConnection.HighestSpeedEhrpd:
                case PreferredWanConnection.HighestSpeedLte:
                {
                    // The selection stays only if it is in the supported set. Example:
                    // HighestSpeedLte with supported PreferHighSpeed gives Nothing; with
                    // HighestSpeedLte supported it is kept.
                    bool valid = ((originalSelected & correctedSupported) != PreferredWanConnection.Nothing);
                    if (valid)
                    {
                        return originalSelected;
                    }
                    break;
                }
            }
            return PreferredWanConnection.Nothing;
        }

        private int FindDeviceIndex(Guid uniqueId)
        {
            // Linear scan; the first core device with a matching ID wins, and -1 means none.
            int count = allCoreDevices.Count;
            for (int counter = 0; counter < count; counter++)
            {
                PluggedDevice current = allCoreDevices[counter];
                if (current.UniqueId == uniqueId)
                {
                    return counter;
                }
            }
            return -1;
        }

        private void ResetSdkInfo()
        {
            // Used only from the constructor, before other threads can read the status, so no lock
            // is taken.
            sdkStatus = JalnetiaContracts.L1SdkHandlerStatus.Stopped;
        }
        
        internal SdkAndDeviceCore(MobileCore parent)
        {
            // The logger is created first because the imports at the end of the constructor log.
            logger = LoggerProvider.GetKnownLogger(KnownLoggerType.Core, "MOBILE");

            this.parent = parent;

            // All three events start unsignalled; every wait on them resets them first in any
            // case.
            this.softwareDisablingDeviceFinishedEvent = new ManualResetEvent(/*not signalized*/ false);

            this.selectingDeviceEvent = new ManualResetEvent(/*not signalized*/ false);
            this.selectingDeviceLock = new Object();
            
            this.sdkStatusChangeEvent = new ManualResetEvent(/*not signalized*/ false);

            this.supportedSdkDevicesCount = 0;

            this.sdkStatusLock = new Object();

            this.allCoreDevices = new List<PluggedDevice>();

            // The SDK starts as Stopped, which Start and StartSdk require.
            ResetSdkInfo();

            // The pin import runs before the device import; both catch and log their own
            // exceptions, so construction continues if either fails.
            InitialPinCodeImport();
            InitialDeviceImport();
        }

        private readonly Logger logger;

        private readonly MobileCore parent;

        /// <summary>
        /// Set when a disable ends, is aborted or was not needed; StopSdk waits on it for up to 10
        /// seconds.
        /// </summary>
        private readonly ManualResetEvent softwareDisablingDeviceFinishedEvent;

        /// <summary>
        /// Set by OnSelectingDeviceFinished; SelectDevice waits on it for up to 15 seconds.
        /// </summary>
        private readonly ManualResetEvent selectingDeviceEvent;

        /// <summary>
        /// Set when SDK startup ends or an unsolicited stop arrives; StartSdk and StopSdk wait on
        /// it for up to 10 seconds.
        /// </summary>
        private readonly ManualResetEvent sdkStatusChangeEvent;
        
        /// <summary>
        /// Only guards the reset of selectingDeviceEvent in SelectDevice.
        /// </summary>
        private readonly Object selectingDeviceLock;

        /// <summary>
        /// True between a suspend notice and the next StartSdk; while set, CheckDevices does
        /// nothing.
        /// </summary>
        private bool systemSuspendPending;

        /// <summary>
        /// Last count from the SDK; written only in UpdateSupportedDevices and compared there to
        /// spot a rise.
        /// </summary>
        private int supportedSdkDevicesCount;

        /// <summary>
        /// Read through SdkStatus and written under sdkStatusLock, except in ResetSdkInfo during
        /// construction.
        /// </summary>
        private JalnetiaContracts.L1SdkHandlerStatus sdkStatus;

        private readonly Object sdkStatusLock;

        /// <summary>
        /// Core devices keyed by ID, built from the profile at construction and kept in step by
        /// AddDevice and RemoveDevice.
        /// </summary>
        private readonly List<PluggedDevice> allCoreDevices;
    }
}
