/*
 * Picks the current mobile device and the provider library it needs, and keeps the device record
 * and the SDK state in step with each other. CheckPluggedDevices (run directly or on the thread
 * pool through UpdateIndices) first sets a default library read from the registry. It then
 * refreshes the plugged device lists and either clears the best device or records it, selects and
 * starts its library, and notifies listeners. SetCurrentDevice runs on pool threads queued by
 * SetCurrentAsynchCall and Check2Update; it chooses the best device, selects it in the parent,
 * copies SDK data onto the device record and aligns the RAT preference. All reads and writes of
 * parent.sdkAndDeviceCore go through parent.informationLock, and events are raised outside that
 * lock except where noted. The started flag, set by Start and SetActive, gates reactions to device
 * manager changes and the device checks.
 */
using System;
using Galrotro.DeviceAccess.Contracts;
using Galrotro.LogEngine;

namespace Galrotro.Core.Internals.MobileCore
{
    using Galrotro.Data;
    using Galrotro.Platform;
    using System.Threading;
    using System.Collections.Generic;
    /// <summary>
    /// Has no state of its own beyond three flags; everything about devices and libraries lives in
    /// the parent MobileCore and is reached through its fields.
    /// </summary>
    internal class BigTemporaryModule
    {
        //Registry paths
        private const string DeviceAccessRegistryValue = "DeviceAccess";

        /// <summary>
        /// Arguments are (added, removed, present) in that order; it is raised synchronously on the
        /// calling thread, unlike CurrentDeviceChanged.
        /// </summary>
        internal event Action<bool, bool, bool> ShowoffsShouldBeUpdated;

        private void InvokeShowoffsShouldBeUpdated(bool showoffAdded, bool showoffRemoved, bool showoffPresent)
        { 
            // Copying the delegate to a local first means a handler removed between the null check
            // and the call cannot cause a null reference.
            Action<bool, bool, bool> tmp = ShowoffsShouldBeUpdated;
            if (tmp != null)
                tmp(showoffAdded, showoffRemoved, showoffPresent);
        }

        /// <summary>
        /// Never raised directly; it is handed to parent.delegateHandler.AsyncInvoke so handlers
        /// run off the calling thread and outside informationLock.
        /// </summary>
        internal event Action CurrentDeviceChanged;

        /// <summary>
        /// The flags are logged as strings and then passed unchanged to the event; present is true
        /// only when a best device was found.
        /// </summary>
        private void ProcessCurrentShowoffs(bool showoffAdded, bool showoffRemoved, bool showoffPresent)
        {
            using (new Tracer())
            {
                logger.Log(System.Diagnostics.TraceLevel.Info, "showoffAdded={0};showoffRemoved={1};showoffPresent={2}",
                new object[] { showoffAdded.ToString(), showoffRemoved.ToString(), showoffPresent.ToString() });

                InvokeShowoffsShouldBeUpdated(showoffAdded, showoffRemoved, showoffPresent);
            }
        }

        /// <summary> Needed at program start since this is someting that would normally be picked up at unplug event and needs to be done on 
        /// hardware devices already plugged in, otherwise Nvx models wont work</summary>
        ///<remarks>
        /// Should only be called at MobileCore startup. It is called by CheckPluggedDevices
        /// </remarks>
        private void SetDefaultLibrary()
        {
            // CheckPluggedDevices calls this while holding informationLock, so the name check and
            // the later SetLibraryInfo cannot interleave with a library switch. Once any library
            // name is set, later calls return here and leave it as it is.
            string current = parent.sdkAndDeviceCore.LibraryName;
            if (!string.IsNullOrEmpty(current))
            {
                logger.Log(System.Diagnostics.TraceLevel.Info, "SetDefaultLibrary aborted, already set: {0}", new object[] { current });
                return;
            }

            logger.Log(System.Diagnostics.TraceLevel.Info, "SetDefaultLibrary...");
            // Default device access is JALNETIA, but could be Clarion or CBA
            string selectedAcessName = RegistryData.ReadMisaliaRegistry(RegistryData.Where.LocalMachine, DeviceAccessRegistryValue, false);

            // The registry value may be missing or unknown; SetDefaultLibraryAtStartup handles
            // that by falling back.
            SetDefaultLibraryAtStartup(selectedAcessName);
        }


        /// <summary> Needed at program start since this is someting that would normally be picked up at unplug event and needs to be done on 
        /// hardware devices already plugged in, otherwise Nvx models wont work</summary>
        /// <param name="libraryName">Name of JALNETIA library to be set</param>
        private void SetDefaultLibraryAtStartup(string libraryName)
        {
            // When the name is not found, for example when the registry read gave no value, the
            // first library known to the container is used instead.
            var libraryInfo = parent.libraryAndDriverInfoContainer.GetLibraryInfo(libraryName);
            if (libraryInfo == null)
                libraryInfo = parent.libraryAndDriverInfoContainer.GetFirstLibraryInfo();

            parent.sdkAndDeviceCore.SetLibraryInfo(libraryInfo);
        }

        /// <summary>
        /// Receives the tuple parts from UpdatePresentAndAllCoreDevices; a null bestEveryCoreDevice
        /// means no device is present.
        /// </summary>
        private void SelectDeviceFromPluggedList(
                            IEnumerable<CoreDevice> allCoreDevices,
                            CoreDevice bestEveryCoreDevice,
                            bool showoffAdded,
                            bool showoffRemoved)
        {
            bool bestDeviceExists = (bestEveryCoreDevice != null);

            logger.Log(System.Diagnostics.TraceLevel.Info, "{0}: added={1}; removed={2}; present={3}",
                   new object[] { "SelectDeviceFromPluggedList", showoffAdded.ToString(), showoffRemoved.ToString(), bestDeviceExists.ToString() });

            // No device: the stored best device is cleared under the lock, and
            // CurrentDeviceChanged is queued only if clearing actually changed something.
            if (!bestDeviceExists)
            {
                bool bestDeviceChanged;
                lock (parent.informationLock)
                {
                    bestDeviceChanged = parent.sdkAndDeviceCore.TempUpdateBestEveryCoreDevice(null);
                    if (bestDeviceChanged)
                        parent.delegateHandler.AsyncInvoke(CurrentDeviceChanged);

                    logger.Log(System.Diagnostics.TraceLevel.Verbose, "{0}: exit => No mobile device",
                           new object[] { "SelectDeviceFromPluggedList" });
                }
                // Called after the lock is released, so ShowoffsShouldBeUpdated handlers run
                // without holding informationLock.
                ProcessCurrentShowoffs(showoffAdded, showoffRemoved, bestDeviceExists);
            }
            else
            {
                // Device present: listeners learn about it first, and CurrentDeviceChanged is
                // queued whether or not the best device differs from the stored one. Only then is
                // it recorded, its library selected and customization notified.
                ProcessCurrentShowoffs(showoffAdded, showoffRemoved, bestDeviceExists);
                parent.delegateHandler.AsyncInvoke(CurrentDeviceChanged);

                lock (parent.informationLock)
                {
                    // SelectDevice immediate
                    bool bestDeviceChanged = parent.sdkAndDeviceCore.TempUpdateBestEveryCoreDevice(bestEveryCoreDevice);
                    logger.Log(System.Diagnostics.TraceLevel.Info, "{0}: bestDeviceChanged={1}",
                        new object[] { "SelectDeviceFromPluggedList", bestDeviceChanged.ToString() });
                }

                // May stop and restart the SDK when the device needs a library other than the
                // current one.
                SelectProviderLibrary(bestEveryCoreDevice, "SelectDeviceFromPluggedList");

                Publisher.NotifyCustomizationAboutDeviceDetected(bestEveryCoreDevice.Model);
            }

        }

        /// <summary>
        /// functionName only prefixes the log lines. A device without LibraryInfo leaves everything
        /// unchanged. If its library is already current, only a device check (when started) and an
        /// asynchronous SetCurrentDevice are queued. Otherwise the library is switched and started,
        /// and no SetCurrentDevice is queued on this path.
        /// </summary>
        private void SelectProviderLibrary(CoreDevice bestDevice, string functionName)
        {
            using (new Tracer())
            {
                var libraryInfo = bestDevice.LibraryInfo;
                var hwId = bestDevice.ParentDeviceId;

                if (libraryInfo == null)
                {
                    logger.Log(System.Diagnostics.TraceLevel.Warning, "{0}: exit => No Provider for Current device!;hwId={1}",
                              new object[] { functionName, hwId });

                    return;
                }

                logger.Log(System.Diagnostics.TraceLevel.Info, "{0}: New Current device: {1}",
                           new object[] { functionName, bestDevice });

                logger.Log(System.Diagnostics.TraceLevel.Info, "{0}: New ProviderName: {1}",
                       new object[] { functionName, libraryInfo });

                // Zugeh√∂rige Library
                string current = parent.sdkAndDeviceCore.LibraryName;
                // This read is outside the lock; SetCurrentLibrary repeats the same comparison
                // under informationLock before it switches.
                if (!string.IsNullOrEmpty(current) && current == libraryInfo.Name)
                {
                    ProviderSelector_CheckDevices();
                    logger.Log(System.Diagnostics.TraceLevel.Info, "{0}: exit => Already the right provider: {1}",
                              new object[] { functionName, libraryInfo });

                    // SetCurrentDevice runs later on a pool thread, so this method returns before
                    // the device is actually made current.
                    SetCurrentAsynchCall();
                    return;
                }

                SetCurrentLibrary(libraryInfo);
                StartCurrentLibrary();

                logger.Log(System.Diagnostics.TraceLevel.Info, "{0}: exit", new object[] { functionName });
            }
        }

        /// <summary>
        /// A null info or one with an empty name throws ArgumentNullException; a name equal to the
        /// current library returns without stopping the SDK.
        /// </summary>
        private void SetCurrentLibrary(JalnetiaLibraryInfo libraryInfo)
        {
            if (libraryInfo == null || string.IsNullOrEmpty(libraryInfo.Name))
                throw new ArgumentNullException("libraryInfo");

            string current;
            lock (parent.informationLock)
            {
                current = parent.sdkAndDeviceCore.LibraryName;
                if (!string.IsNullOrEmpty(current) && current == libraryInfo.Name)
                    return;
            }

            // Jalnetia - Jalnetia
            SwitchLibraryFromJalnetiaToJalnetia(libraryInfo);
        }

        /// <summary>
        /// The SDK is stopped outside the lock, then the old manager is detached and the new one
        /// attached inside it. If attaching fails, SetLibraryInfo is skipped, so the stored library
        /// info keeps its previous value although the old manager was detached.
        /// </summary>
        private void SwitchLibraryFromJalnetiaToJalnetia(JalnetiaLibraryInfo libraryInfo)
        {
            InternalStopSdk();

            lock (parent.informationLock)
            {
                parent.sdkAndDeviceCore.DetachJalnetiaManager();

                string newLibName = libraryInfo.Name;
                bool attached = parent.sdkAndDeviceCore.GetAndAttachJalnetiaManager(libraryInfo);
                if (!attached)
                {
                    logger.Log(System.Diagnostics.TraceLevel.Error, "JALNETIA SDK cannot be used: {0}", new object[] { newLibName });
                    return;
                }

                parent.sdkAndDeviceCore.SetLibraryInfo(libraryInfo);
            }
        }

        /// <summary>
        /// Any exception from StopSdk is logged and swallowed, so a failed stop does not prevent
        /// the following detach and attach.
        /// </summary>
        internal void InternalStopSdk()
        {
            logger.Log(System.Diagnostics.TraceLevel.Info, "Stopping JALNETIA SDK");
            try
            { parent.sdkAndDeviceCore.StopSdk(); }
            catch (Exception e)
            { logger.Log(System.Diagnostics.TraceLevel.Error, e); }
        }

        /// <summary>
        /// Does nothing when no library name is set. The SDK start runs while informationLock is
        /// held; PrepareSdkBeforeFirstStart takes the same lock again, which works because Monitor
        /// locks are reentrant on one thread.
        /// </summary>
        internal void StartCurrentLibrary()
        {
            lock (parent.informationLock)
            {
                string current = parent.sdkAndDeviceCore.LibraryName;
                if (string.IsNullOrEmpty(current))
                    return;

                InternalStartSdk();
            }
        }

        /// <summary>
        /// Exceptions from preparation or from parent.StartSdk are logged and not rethrown, so
        /// callers cannot tell whether the start succeeded.
        /// </summary>
        private void InternalStartSdk()
        {
            logger.Log(System.Diagnostics.TraceLevel.Info, "Starting JALNETIA SDK");
            try
            {
                PrepareSdkBeforeFirstStart();
                parent.StartSdk();
            }
            catch (Exception e)
            { logger.Log(System.Diagnostics.TraceLevel.Error, e); }
        }

        /// <summary>
        /// Set only inside PrepareSdkBeforeFirstStart and cleared only by the constructor, so the
        /// initial attach there runs at most once per instance.
        /// </summary>
        private bool firstSdkAttached;
        internal void PrepareSdkBeforeFirstStart()
        {
            lock (parent.informationLock)
            {
                if (firstSdkAttached)
                {
                    logger.Log(System.Diagnostics.TraceLevel.Info, "PrepareSdkBeforeFirstStart - already attached");
                    return;
                }

                // The attach result is not checked; the flag is set either way, so later calls
                // skip this attach even if it reported failure.
                parent.sdkAndDeviceCore.GetAndAttachJalnetiaManager(parent.sdkAndDeviceCore.LibraryInfo);
                firstSdkAttached = true;

                logger.Log(System.Diagnostics.TraceLevel.Info, "PrepareSdkBeforeFirstStart - attaching now");
            }
        }

        /// <summary>
        /// Each call queues one work item; when several overlap, the setCurrentInProgress guard in
        /// SetCurrentDevice makes all but the first running one return at once.
        /// </summary>
        private void SetCurrentAsynchCall()
        {
            logger.Log(System.Diagnostics.TraceLevel.Verbose, "SetCurrentAsynchCall()");

            ThreadPool.QueueUserWorkItem((param) =>
            {
                SetCurrentDevice();
            });
        }

        /// <summary>
        /// Decides whether to queue SetCurrentDevice. Example: no device and state Connected gives
        /// an update; a device with the flag true always updates; a device, flag false and state
        /// DevicePingSuccess gives none, because that state is not listed in the switch below.
        /// </summary>
        internal void Check2Update(State state, bool updateForSelectedAccessibleDeviceIsNeeded)
        {
            bool shouldUpdate = false;

            bool deviceExists;
            CoreDevice bestDevice;
            lock (parent.informationLock)
            {
                deviceExists = parent.sdkAndDeviceCore.DeviceExists;
                bestDevice = parent.sdkAndDeviceCore.BestDevice;
            }

            // A device counts as missing if either value says so, even when the other looks valid.
            if (!deviceExists || bestDevice == null)
            {
                shouldUpdate = ShouldHaveDevice(state);
            }
            else if (updateForSelectedAccessibleDeviceIsNeeded)
            {
                shouldUpdate = true;
            }
            else
            {
                switch (state)
                {
                    case State.DeviceStarting:
                    case State.DeviceReady2Use:
                    case State.DeviceConnecting:
                    case State.DeviceConnected:
                        shouldUpdate = true;
                        break;

                    default:
                        shouldUpdate = false;
                        break;
                }
            }

            if (shouldUpdate)
            {
                logger.Log(System.Diagnostics.TraceLevel.Info, "Check2Update: state: {0}, update: {1}",
                    state.ToString(), "true");
                SetCurrentAsynchCall();
            }
        }

        /// <summary>
        /// States in which a device is expected to be present, so an update is needed when none is
        /// recorded.
        /// </summary>
        private bool ShouldHaveDevice(State state)
        {
            switch (state)
            {
                case State.DeviceConnecting:
                case State.DevicePingSuccess:
                case State.Connecting:
                case State.Connected:
                    return true;

                default:
                    return false;
            }
        }

        /// <summary>
        /// The in-progress flag is tested and set inside the same lock, so only one thread gets
        /// past this point at a time. The finally block clears it even when device selection
        /// throws, and the outer catch logs failures from the tracer or the lock.
        /// </summary>
        internal void SetCurrentDevice()
        {
            try
            {
                using (new Tracer())
                {
                    // ReSharper disable once ReturnValueOfPureMethodIsNotUsed
                    lock (parent.informationLock)
                    {
                        if (setCurrentInProgress)
                        {
                            logger.Log(System.Diagnostics.TraceLevel.Verbose,
                                       "SetCurrentDeviceAndSim(): already in progress");
                            return;
                        }
                        setCurrentInProgress = true;
                    }

                    try
                    {
                        // Null means no device is suitable; that path only logs, it does not
                        // deselect anything.
                        CoreDevice chosenDevice = DetermineCurrentWan();
                        if (chosenDevice != null)
                        {
                            SetCurrentWan(chosenDevice);
                        }
                        else
                        {
                            SetNoCurrentWan();
                        }
                    }
                    catch (Exception exc)
                    { logger.Log(System.Diagnostics.TraceLevel.Error, exc, "SetCurrentDeviceAndSim()"); }
                    finally
                    {
                        lock (parent.informationLock)
                        {
                            setCurrentInProgress = false;
                        }
                    }
                }
            }
            catch (Exception exc) { logger.Log(System.Diagnostics.TraceLevel.Error, exc); }
        }

        /// <summary>
        /// model_created starts from the device's fresh flag and is forced true when the current
        /// device is replaced, which makes EnableOnStart possible below.
        /// </summary>
        private void SetCurrentWan(CoreDevice coreDevice)
        {
            logger.Log(System.Diagnostics.TraceLevel.Verbose, "{0}: enter => current Wan: {1}",
                                                "SetCurrentWan", coreDevice.Model);
            bool model_created = coreDevice.ToBeRemovedIsFresh;
            bool current_exists;
            CoreDevice current_device;
            string current_model;
            L1DeviceStatus current_status;
            lock (parent.informationLock)
            {
                current_exists = parent.sdkAndDeviceCore.DeviceExists;
                current_device = parent.sdkAndDeviceCore.BestDevice;

                current_model = parent.sdkAndDeviceCore.DeviceModel;

                current_status = parent.sdkAndDeviceCore.DeviceStatus;
            }

            // ReferenceEquals compares identity, so an equal but distinct CoreDevice object is
            // still treated as a device switch.
            if(!current_exists || !ReferenceEquals(coreDevice, current_device))
            {
                logger.Log(System.Diagnostics.TraceLevel.Verbose, "{0}: set IsCurrent: {1}",
                           "SetCurrentWan", coreDevice.Model);

                parent.delegateHandler.AsyncInvoke(CurrentDeviceChanged);
                lock (parent.informationLock)
                {
                    parent.sdkAndDeviceCore.TempUpdateBestEveryCoreDevice(coreDevice);
                }
                model_created = true;
            }

            // Calls parent.SelectDevice unless the SDK already runs on one of this device's
            // instance IDs.
            SetCurrentFromDeviceId(coreDevice);
            
            // current_exists comes from the snapshot taken before the switch, so when no device
            // existed, data sync, enable on start and RAT alignment are skipped; the registry
            // write below still happens.
            if (!current_exists)
                logger.Log(System.Diagnostics.TraceLevel.Info, "{0}: no current device yet",
                           "SetCurrentWan");
            else
            {
                // The fresh flag is cleared before syncing; its earlier value survives only in
                // model_created.
                coreDevice.ToBeRemovedIsFresh = false;
                // imeiWasSet becomes true whenever the device has a non-empty IMEI after the
                // update, not only when the IMEI changed.
                var changed1 = UpdateWan(coreDevice, out var imeiWasSet);
                if (imeiWasSet)
                {
                    lock (parent.informationLock)
                    {
                        // Removes other entries that share this IMEI but have a different
                        // ParentInstanceId; a removal counts as a change to the profile list.
                        bool result = parent.sdkAndDeviceCore.RemoveDevicesWithTheSameImeiAndDifferentId(coreDevice.Imei, coreDevice.ParentInstanceId);
                        if (result)
                            changed1 = true;
                    }
                }

                if (changed1)
                {
                    lock (parent.informationLock)
                    {
                        parent.sdkAndDeviceCore.UpdateUserProfileDeviceList("SetCurrentWan");
                    }

                }

                // All four conditions must hold; current_status is the status read before the
                // switch, so a newly chosen device is enabled only if the SDK reported Plugged at
                // that moment.
                if (model_created && !coreDevice.LastUserActionWasDisabling && coreDevice.ShouldBeEnabledAfterStart &&
                    current_status == L1DeviceStatus.Plugged)
                {
                    logger.Log(System.Diagnostics.TraceLevel.Verbose, "{0}: EnableOnStart",
                               "SetCurrentWan");
                    parent.EnableOnStart();
                }

                // A true result means the stored RAT on the device changed, which calls for a
                // second profile list update.
                bool changed2 = SetRatFromWan(coreDevice);
                if (changed2)
                {
                    lock (parent.informationLock)
                    {
                        parent.sdkAndDeviceCore.UpdateUserProfileDeviceList("SetCurrentWan");
                    }
                }

                logger.Log(System.Diagnostics.TraceLevel.Verbose, "{0}: current device: {1}",
                           "SetCurrentWan", current_model);
            }
            // Runs in both branches, including when no current device existed before.
            RegistryData.WriteLastRecentlyUsedDevice(coreDevice.Name, coreDevice.Model, coreDevice.FirmwareVersion, coreDevice.DriverVersion, coreDevice.Manufacturer);

            logger.Log(System.Diagnostics.TraceLevel.Verbose, "{0}: exit", "SetCurrentWan");
        }

        /// <summary>
        /// Returns false when the network RAT already equals the device's or when the device
        /// reports no supported RATs. An unsupported or undefined preference is replaced by the
        /// first list entry the device supports. If that equals the network RAT it is stored on the
        /// device and true is returned; otherwise the new RAT is sent to the SDK and false is
        /// returned.
        /// </summary>
        private bool SetRatFromWan(CoreDevice coreDevice)
        {
            PreferredWanConnection currentRatPreference;
            lock (parent.informationLock)
            {
                currentRatPreference = parent.networkAndConnectionCore.SelectedRatPreference;
            }

            PreferredWanConnection ratPreference = coreDevice.SelectedRatPreference;
            if (currentRatPreference == ratPreference)
                return false;

            PreferredWanConnection supportedRatPreferences = coreDevice.SupportedRatPreferences;
            if (supportedRatPreferences == PreferredWanConnection.Unknown)
            {
                logger.Log(System.Diagnostics.TraceLevel.Error, "{0}: no supported RAT preferences!",
                           "DeviceDataSynchronizer.SetRatFromWan");
                return false;
            }

            logger.Log(System.Diagnostics.TraceLevel.Info, "{0}: currentRatPreference={1}; newRatPreference={2}",
                "DeviceDataSynchronizer.SetRatFromWan", currentRatPreference.ToString(), ratPreference.ToString());
            // Enum.IsDefined is false for values that are not a named member, such as a
            // combination of flags.
            bool isRatDefined = Enum.IsDefined(typeof(PreferredWanConnection), ratPreference);
            // A preference counts as supported when its bits overlap the supported set, the result
            // being compared against Unknown.
            bool isRatSupported = (ratPreference & supportedRatPreferences) != PreferredWanConnection.Unknown;

            // Example: supported is UmtsGsm plus Lte and the preference is FiveG; the loop skips
            // FiveG and stops at UmtsGsm, the second entry. If no entry overlaps, the original
            // preference is kept.
            if (!isRatSupported || !isRatDefined)
            {
                int count = RatPreferencePriorityList.Length;
                for (int idx = 0; idx < count; idx++)
                {
                    PreferredWanConnection ratMember = RatPreferencePriorityList[idx];
                    if ((ratMember & supportedRatPreferences) != PreferredWanConnection.Unknown)
                    {
                        ratPreference = ratMember;
                        break;
                    }
                }
            }

            if (currentRatPreference == ratPreference)
            {
                // Set RAT of parent device
                coreDevice.SelectedRatPreference = ratPreference;
                return true;
            }

            // Set RAT of device to be selected
            parent.mobileCoreOnJalnetia.SetSelectedRadioAccessTechnology(ratPreference);
            return false;
        }

        /// <summary>
        /// A null device gives an empty ID, and that path only logs; it warns when the SDK still
        /// runs a device, but nothing is deselected. For a real device, LibraryInfo must not be
        /// null, because its Name is read before SelectDevice.
        /// </summary>
        private void SetCurrentFromDeviceId(CoreDevice coreDevice)
        {
            string hwId = (coreDevice == null)
                              ? string.Empty
                              : coreDevice.ParentDeviceId;

            logger.Log(System.Diagnostics.TraceLevel.Verbose, "{0}: enter => id = {1}",
                              "SetCurrentFromDeviceId", hwId);


            bool deviceExists;
            string instanceId;
            lock (parent.informationLock)
            {
                deviceExists = parent.sdkAndDeviceCore.DeviceExists;
                instanceId = parent.sdkAndDeviceCore.DeviceInstanceId;
            }

            if (string.IsNullOrEmpty(hwId))
            {
                if (deviceExists)
                {
                    logger.Log(System.Diagnostics.TraceLevel.Warning, "{0}: SDK running with wrong current device!",
                               "SetCurrentFromDeviceId");
                }
                logger.Log(System.Diagnostics.TraceLevel.Verbose, "{0}: exit => id = NullOrEmpty",
                               "SetCurrentFromDeviceId");
                return;
            }

            if (deviceExists)
            {
                // The comparison ignores case, so instance IDs that differ only in letter case
                // count as the same device and SelectDevice is not called again.
                if (coreDevice.ParentInstanceId.Equals(instanceId, StringComparison.OrdinalIgnoreCase) ||
                    coreDevice.AdapterInstanceId.Equals(instanceId, StringComparison.OrdinalIgnoreCase))
                {
                    logger.Log(System.Diagnostics.TraceLevel.Verbose, "{0}: exit => Already current Id",
                              "SetCurrentFromDeviceId");
                    return;
                }
            }

            Guid uniqueId = coreDevice.UniqueId;
            string parentInstanceId = coreDevice.ParentInstanceId;
            string adapterInstanceId = coreDevice.AdapterInstanceId;
            string libraryName = coreDevice.LibraryInfo.Name;
            var port = coreDevice.ComPort;
            parent.SelectDevice(uniqueId, parentInstanceId, adapterInstanceId, libraryName, port);

            logger.Log(System.Diagnostics.TraceLevel.Verbose, "{0}: exit => current InstanceID = {1}",
                              "SetCurrentFromDeviceId", parentInstanceId);
        }

        /// <summary>
        /// Passing null makes SetCurrentFromDeviceId only log, so the SDK's current device is left
        /// as it was.
        /// </summary>
        private void SetNoCurrentWan()
        {
            using (new Tracer())
            {
                SetCurrentFromDeviceId(null);
                logger.Log(System.Diagnostics.TraceLevel.Info, "no current wan and device");
            }
        }

        /// <summary>
        /// TempChooseBestEveryCoreDevice is called under informationLock because it reads, and may
        /// update, the shared device lists.
        /// </summary>
        private CoreDevice DetermineCurrentWan()
        {
            using (new Tracer())
            {
                CoreDevice result;
                lock (parent.informationLock)
                // ReSharper disable once ReturnValueOfPureMethodIsNotUsed
                {
                    result = parent.sdkAndDeviceCore.TempChooseBestEveryCoreDevice();
                }
                return result;
            }
        }

        /// <summary>
        /// Takes one snapshot of SDK and network values under the lock, then compares them with the
        /// device record outside it and copies over what differs. IMEI and device type are always
        /// handled; the rest only when the SDK reports Enabled. The return value says whether any
        /// field was written; the out flag asks the caller to remove IMEI duplicates.
        /// </summary>
        private bool UpdateWan(CoreDevice coreDevice, out bool devicesWithTheSameImeiShouldBeRemoved)
        {
            using (new Tracer())
            {
                logger.Log(System.Diagnostics.TraceLevel.Verbose, "UpdateWan");
                devicesWithTheSameImeiShouldBeRemoved = false;
                bool changed = false;

                L1DeviceStatus deviceStatus;
                string deviceImei;
                string deviceModel;
                string deviceManufacturer;
                PreferredWanConnection supportedConnPrefs;
                PreferredWanConnection preferredConnection;
                string deviceFirmwareVersion;
                lock (parent.informationLock)
                {
                    deviceStatus = parent.sdkAndDeviceCore.DeviceStatus;
                    deviceImei = parent.sdkAndDeviceCore.DeviceImei;
                    deviceModel = parent.sdkAndDeviceCore.DeviceModel;
                    deviceManufacturer = parent.sdkAndDeviceCore.DeviceManufacturer;
                    supportedConnPrefs = parent.networkAndConnectionCore.SupportedRatPreferences;
                    preferredConnection = parent.networkAndConnectionCore.SelectedRatPreference;
                    deviceFirmwareVersion = parent.sdkAndDeviceCore.DeviceFirmwareVersion;
                }

                // A null IMEI on the device always counts as a change, even when the SDK IMEI is
                // null as well.
                if (coreDevice.Imei == null || coreDevice.Imei != deviceImei)
                {
                    string oldImei = string.IsNullOrEmpty(coreDevice.Imei) ? "nullOrEmpty" : coreDevice.Imei;
                    logger.Log(System.Diagnostics.TraceLevel.Verbose, "IMEI Wan:{0}, md:{1} ", oldImei, deviceImei);
                    coreDevice.Imei = deviceImei;
                    changed = true;
                }

                if (!string.IsNullOrEmpty(coreDevice.Imei))
                    devicesWithTheSameImeiShouldBeRemoved = true;

                // A device with none of the Mobile, Wireless or Serial bits becomes Serial with
                // NotApplicable connectivity; after that this test fails, so it applies once per
                // record.
                if ((coreDevice.Type & (DeviceType.Mobile | DeviceType.Wireless | DeviceType.Serial)) == 0)
                {
                    // this will usually happen only once, because we are not writing to hardware model
                    // device type is defined by adapter pci address, which is needed for device identification
                    coreDevice.Connectivity = ConnectivityType.NotApplicable;
                    coreDevice.Type = DeviceType.Serial;
                    changed = true;
                }

                // In any other status, RAT, firmware, model and manufacturer are left as they are,
                // because the SDK values may not be valid yet.
                if (deviceStatus != L1DeviceStatus.Enabled)
                {
                    return changed;
                }

                PreferredWanConnection oldSupportedRatPreferences = coreDevice.SupportedRatPreferences;
                if (oldSupportedRatPreferences != supportedConnPrefs)
                {
                    logger.Log(System.Diagnostics.TraceLevel.Verbose, "SuppConnPrefs Wan:{0}, md:{1} ",
                               oldSupportedRatPreferences.ToString(), supportedConnPrefs.ToString());
                    coreDevice.SupportedRatPreferences = supportedConnPrefs;
                    changed = true;
                }

                PreferredWanConnection oldPreferredWanConnection = coreDevice.SelectedRatPreference;
                // The SDK's selected RAT is only copied when the device has none yet, so a
                // preference already stored on the device is kept.
                if (oldPreferredWanConnection == PreferredWanConnection.Unknown)
                {
                    if (oldPreferredWanConnection != preferredConnection)
                    {
                        logger.Log(System.Diagnostics.TraceLevel.Verbose, "PreferredConnection Wan:{0}, md:{1} ",
                                   oldPreferredWanConnection.ToString(), preferredConnection.ToString());
                        coreDevice.SelectedRatPreference = preferredConnection;
                        changed = true;
                    }
                }

                string oldFirmwareVersion = coreDevice.FirmwareVersion;
                if (oldFirmwareVersion != deviceFirmwareVersion)
                {
                    logger.Log(System.Diagnostics.TraceLevel.Verbose, "FirmwareVersion Wan:{0}, md:{1} ",
                               oldFirmwareVersion, deviceFirmwareVersion);
                    coreDevice.FirmwareVersion = deviceFirmwareVersion;
                    changed = true;
                }


                // Any non-empty model from the SDK is written and reported as a change, even when
                // it equals the stored model.
                if (!string.IsNullOrEmpty(deviceModel))
                {
                    logger.Log(System.Diagnostics.TraceLevel.Verbose, "Model md:{0} ",  deviceModel);

                    coreDevice.Model = deviceModel;
                    changed = true;
                }

                // The manufacturer is only filled in when empty, never overwritten.
                if (string.IsNullOrEmpty(coreDevice.Manufacturer) && !string.IsNullOrEmpty(deviceManufacturer))
                {
                    logger.Log(System.Diagnostics.TraceLevel.Verbose, "Manufacturer md:{0} ",
                               deviceManufacturer);

                    coreDevice.Manufacturer = deviceManufacturer;
                    changed = true;
                }
                return changed;
            }
        }

        /// <summary>
        /// Skipped when not started, so a paused instance does no device checks.
        /// </summary>
        private void ProviderSelector_CheckDevices()
        {
            if (started)
                MdsCheckDevices();
        }

        /// <summary>
        /// Ignored while paused or when none of the change bits are in
        /// RelevantCompositeDeviceChange; otherwise the device selection runs synchronously on the
        /// caller's thread.
        /// </summary>
        internal void MasterDeviceManager_Changed(L1MasterDeviceManagerChange externalChange)
        {
            if (!started)
                return;

            if ((externalChange & RelevantCompositeDeviceChange) == 0)
                return;

            logger.Log(System.Diagnostics.TraceLevel.Info, "MasterDeviceManager_Changed: {0}",
                       new object[] { externalChange.ToString() });

            SelectDeviceFromPluggedList();
        }

        /// <summary>
        /// Queues the check on the thread pool, so it returns before devices are checked.
        /// </summary>
        internal void MdsCheckDevices()
        {
            ThreadPool.QueueUserWorkItem((param) =>
            {
                CheckDevicesInThreadPool();
            }
                    );
        }

        /// <summary>
        /// Exceptions are logged inside the work item, because nothing else would observe them on a
        /// pool thread.
        /// </summary>
        private void CheckDevicesInThreadPool()
        {
            try
            {
                // this may be more times, because qualcomm lib can use several jalnetiaManager instances
                PrepareSdkBeforeFirstStart();
                parent.sdkAndDeviceCore.CheckDevices();
            }
            catch (Exception exc)
            { logger.Log(System.Diagnostics.TraceLevel.Error, exc); }
        }

        /// <summary>
        /// Only sets the flag; it does not select a device by itself.
        /// </summary>
        internal void Start()
        {
            logger.Log(System.Diagnostics.TraceLevel.Info, "Start");
            started = true;
        }

        /// <summary>
        /// On resume the selection runs before started is set, so a ProviderSelector_CheckDevices
        /// reached during it still sees false and skips. Pausing only clears the flag and does not
        /// stop the SDK.
        /// </summary>
        internal void SetActive(bool active)
        {
            if (started == active)
            {
                logger.Log(System.Diagnostics.TraceLevel.Info, "SetActive: already set {0}", active.ToString());
                return;
            }

            if (active)
            {
                logger.Log(System.Diagnostics.TraceLevel.Info, "Resume");
                SelectDeviceFromPluggedList();
                started = true;
            }
            else
            {
                logger.Log(System.Diagnostics.TraceLevel.Info, "Pause");
                started = false;
            }
        }

        /// <summary>
        /// The list refresh and the unpacking of its four tuple values happen under the lock;
        /// processing happens after it is released, so events and SDK starts do not run inside it.
        /// </summary>
        private void SelectDeviceFromPluggedList()
        {
            IEnumerable<CoreDevice> allCoreDevices;

            CoreDevice bestEveryCoreDevice;
            bool showoffAdded;
            bool showoffRemoved;

            lock (parent.informationLock)
            {
                logger.Log(System.Diagnostics.TraceLevel.Verbose, "{0}: enter",
                    "SelectDeviceFromPluggedList");

                var ret = parent.sdkAndDeviceCore.UpdatePresentAndAllCoreDevices();
                allCoreDevices = ret.Item1;
                bestEveryCoreDevice = ret.Item2;
                showoffAdded = ret.Item3;
                showoffRemoved = ret.Item4;
            }

            SelectDeviceFromPluggedList(
                allCoreDevices,
                bestEveryCoreDevice,
                showoffAdded,
                showoffRemoved);
        }

        /// <summary>
        /// Runs the whole plugged device check on a pool thread and returns immediately.
        /// </summary>
        internal void UpdateIndices()
        {
            ThreadPool.QueueUserWorkItem((param) =>
            {
                CheckPluggedDevicesInThreadPool();
            }
                    );
        }

        /// <summary>
        /// Exceptions are logged and swallowed, so a failure in the default library or the
        /// selection leaves the previous state in place.
        /// </summary>
        internal void CheckPluggedDevices()
        {
            try
            {
                // Default device access is JALNETIA, but could be Clarion or CBA
                lock (parent.informationLock)
                {
                    SetDefaultLibrary();
                }

                SelectDeviceFromPluggedList();
            }
            catch (Exception exc)
            { logger.Log(System.Diagnostics.TraceLevel.Error, exc); }
        }

        /// <summary>
        /// CheckPluggedDevices already catches everything; this second handler also covers any
        /// exception raised while logging there.
        /// </summary>
        private void CheckPluggedDevicesInThreadPool()
        {
            try
            {
                CheckPluggedDevices();
            }
            catch (Exception exc)
            { logger.Log(System.Diagnostics.TraceLevel.Error, exc); }
        }


        private readonly Logger logger;
        private readonly MobileCore parent;
        /// <summary>
        /// Read and written only under parent.informationLock; set while SetCurrentDevice runs.
        /// </summary>
        private bool setCurrentInProgress;
        /// <summary>
        /// Read and written without a lock from several threads; it gates device checks and
        /// MasterDeviceManager_Changed.
        /// </summary>
        private bool started;

        /// <summary>
        /// Throws ArgumentNullException on a null parent. The instance starts unstarted and
        /// unattached, so Start or SetActive(true) is needed before device changes are handled.
        /// </summary>
        internal BigTemporaryModule(MobileCore parent)
        {
            if (parent == null)
                throw new ArgumentNullException("parent");

            logger = LoggerProvider.GetKnownLogger(KnownLoggerType.CoreMobile, "MOBILE");
            this.parent = parent;

            firstSdkAttached = false;
            using (new Tracer())
            {
                setCurrentInProgress = false;
            }

            started = false;
        }


        /// <summary>
        /// Bit mask tested with a bitwise AND in MasterDeviceManager_Changed; any overlapping bit
        /// makes the change relevant.
        /// </summary>
        private const L1MasterDeviceManagerChange RelevantCompositeDeviceChange =
            (L1MasterDeviceManagerChange)0x1C00;

        /// <summary>
        /// Fallback order for SetRatFromWan: the first entry whose bits overlap the device's
        /// supported set is chosen, so entry order decides the result.
        /// </summary>
        static PreferredWanConnection[] RatPreferencePriorityList =
            { PreferredWanConnection.FiveG, PreferredWanConnection.UmtsGsm, PreferredWanConnection.Lte, PreferredWanConnection.Rev_A, PreferredWanConnection.Rev0,
              PreferredWanConnection.Hdr, PreferredWanConnection.Cdma, PreferredWanConnection.NotSpecific
            };
    }
}
