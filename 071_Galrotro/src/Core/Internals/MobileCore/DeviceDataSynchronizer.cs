/*
 * Chooses which known WAN device is current and keeps its stored record in step with the device
 * that the parent MobileCore is driving. Check2Update decides from a connection state whether a
 * refresh is needed and queues SetCurrentDevice on the thread pool, while
 * CurrentalvoZoDeviceExists runs it synchronously when no current device is recorded.
 * SetCurrentDevice lets only one run proceed at a time and picks a device with
 * DetermineCurrentWan. For a chosen device it selects it in the parent, copies live device data
 * into its record and aligns the radio access technology preference; otherwise it takes the
 * no-device path. Values read from the parent's cores are copied out under its informationLock
 * before they are used.
 */
using System;
using System.Diagnostics;
using System.Collections.Generic;
using System.Threading;

using Galrotro.LogEngine;
using Galrotro.Data;
using Galrotro.DeviceAccess.Contracts;
using Galrotro.Platform;

namespace Galrotro.Core.Internals.MobileCore
{
    internal class DeviceDataSynchronizer
    {
        private readonly Logger logger;
        private readonly MobileCore parent;
        /// <summary>
        /// Fallback order used by SetRatFromWan when a device's stored preference is undefined or
        /// not supported; the first entry whose flags overlap the device's supported set is chosen.
        /// </summary>
        private readonly static PreferredWanConnection[] RatPreferencePriorityList = 
        {
            PreferredWanConnection.FourGPreferred,
            PreferredWanConnection.ThreeGPreferred,
            PreferredWanConnection.TwoGPreferred,
            PreferredWanConnection.HighSpeedBroadband,
            PreferredWanConnection.UmtsBroadband,
            PreferredWanConnection.UmtsOnly,
            PreferredWanConnection.WcdmaBroadband,
            PreferredWanConnection.HandheldBroadband
        };
        
        /// <summary>
        /// This check and IsWansListValid only log and return false; they do not create missing
        /// data.
        /// </summary>
        private bool IsProfileValid()
        {
            if (!BaseDeviceHandling.ProfileExists)
            {
                logger.Log(TraceLevel.Error, "IsProfileValid(): MisaliaSettings.Profile == null");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Requires a profile first and then mobile devices in it; every caller returns early on
        /// false.
        /// </summary>
        private bool IsWansListValid()
        {
            if (!IsProfileValid())
            {
                return false;
            }

            if (!BaseDeviceHandling.MobileDevicesExist)
            {
                logger.Log(TraceLevel.Error, "IsWansListValid(): MisaliaSettings.Profile.Wans == null");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns whether the current device's ID matches a device that the device access layer
        /// reports as supported. If no current device or ID is recorded, SetCurrentDevice runs once
        /// on this thread to pick one before the check, and the answer is false if it still finds
        /// none.
        /// </summary>
        internal bool CurrentalvoZoDeviceExists()
        {
            using (new Tracer())
            {
                if (!IsWansListValid())
                {
                    return false;
                }

                WanDevice currentWan = BaseDeviceHandling.CurrentalvoZoDevice;
                if (currentWan == null || string.IsNullOrEmpty(currentWan.DeviceId))
                {
                    logger.Log(TraceLevel.Info, "GetCurrentalvoZoDevice: no current device in profile or empty current device ID");
                    //  there is a possibility that other thread is updating current device but still have not finished at this step
                    //  so there is a possibility that some very bad consequences could be seen!
                    SetCurrentDevice();
                    //  now we are sure that there are no current device, so we need to go over the Wans one more time
                    currentWan = BaseDeviceHandling.CurrentalvoZoDevice;
                    if (currentWan == null || string.IsNullOrEmpty(currentWan.DeviceId))
                    {
                        return false;
                    }
                }

                bool exists = DeviceIdExists(currentWan);
                return exists;
            }
        }
        
        // during initializations and switching - could be time consuming function because it call MD_DeviceRequest 
        private bool DeviceIdExists(WanDevice wanDevice)
        {
            string deviceId = wanDevice.DeviceId;
            logger.Log(TraceLevel.Verbose, "DeviceDataSynchronizer.DeviceIdExists: id = {0}", deviceId);

            // An empty ID never matches, so the supported list is not queried.
            if (string.IsNullOrEmpty(deviceId))
            {
                logger.Log(TraceLevel.Error, "No such id: null or empty");
                return false;
            }

            // Compares against each ID from GetSupportedDevices through IsEqualByIds, skipping
            // null or empty entries; the first match returns true.
            List<String> devices = new List<String>();
            parent.mobileDeviceAccess.GetSupportedDevices(devices);
            foreach (string id in devices)
            {
                if (!string.IsNullOrEmpty(id)
                    && wanDevice.IsEqualByIds(id))
                {
                    return true;
                }
            }

            logger.Log(TraceLevel.Warning, "No device with id = {0}", deviceId);
            return false;
        }

        /// <summary>
        /// Queues SetCurrentDevice without waiting; if another run is in progress when the item
        /// executes, the item ends at once and is not retried.
        /// </summary>
        private void SetCurrentAsynchCall()
        {
            logger.Log(TraceLevel.Verbose, "SetCurrentAsynchCall()");
            ThreadPool.QueueUserWorkItem((object _do) =>
            {
                SetCurrentDevice();
            });
        }

        /// <summary>
        /// Decides from the connection state whether to refresh the current device in the
        /// background. With no current device, a refresh is wanted only in states where a device
        /// should exist (ShouldHaveDevice). With a current device, it is wanted in Disconnected,
        /// Connecting, Connected and Reconnecting. Example: Ready with no current device queues a
        /// refresh, but Ready with a current device does not.
        /// </summary>
        internal void Check2Update(State state)
        {
            if (!IsWansListValid())
            {
                return;
            }

            bool update = false;
            WanDevice curDev = BaseDeviceHandling.CurrentalvoZoDevice;
            if (curDev == null)
            {
                update = ShouldHaveDevice(state);
            }
            else
            {
                switch (state)
                {
                    case State.MISALIAState_Disconnected:
                    case State.MISALIAState_Connecting:
                    case State.MISALIAState_Connected:
                    case State.MISALIAState_Reconnecting:
                        update = true;
                        break;
                    default:
                        {
                            update = false;
                            break;
                        }
                }
            }

            if (update)
            {
                logger.Log(TraceLevel.Info, "Check2Update: state: {0}, update: true", state);
                SetCurrentAsynchCall();
            }
        }

        /// <summary>
        /// States in which a device is expected; Connected is the only state this list shares with
        /// the switch in Check2Update.
        /// </summary>
        private bool ShouldHaveDevice(State state)
        {
            switch (state)
            {
                case State.MISALIAState_Connected:
                case State.MISALIAState_Disconnecting:
                case State.MISALIAState_Ready:
                case State.MISALIAState_Searching:
                    {
                        return true;
                    }
            }

            return false;
        }

        /// <summary>
        /// Can be called from several threads: setCurrentInProgress, guarded by setCurrentLocker,
        /// lets one run proceed and makes overlapping calls return at once. The flag is reset in
        /// finally, so an exception or early return does not block later runs.
        /// </summary>
        internal void SetCurrentDevice()
        {
            try
            {
                using (new Tracer())
                {
                    lock (this.setCurrentLocker)
                    {
                        if (this.setCurrentInProgress)
                        {
                            logger.Log(TraceLevel.Verbose, "SetCurrentDeviceAndSim(): already in progress");
                            return;
                        }

                        this.setCurrentInProgress = true;
                    }

                    try
                    {
                        if (!IsWansListValid())
                        {
                            return;
                        }

                        // When no supported device is plugged in, the recorded current device is
                        // left as it is rather than cleared.
                        if (!HasAnyDevice())
                        {
                            return;
                        }

                        // A null result means no recorded device is present; SetNoCurrentWan then
                        // only logs, leaving the parent's device selection unchanged.
                        WanDevice currentWan = DetermineCurrentWan();
                        if (currentWan != null)
                        {
                            SetCurrentWan(currentWan);
                        }
                        else
                        {
                            SetNoCurrentWan();
                        }
                    }
                    catch (Exception exc)
                    {
                        logger.Log(TraceLevel.Error, exc, "SetCurrentDeviceAndSim()");
                    }
                    finally
                    {
                        lock (this.setCurrentLocker)
                        {
                            this.setCurrentInProgress = false;
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                logger.Log(TraceLevel.Error, exc);
            }
        }

        /// <summary>
        /// Marks the chosen device current and makes the parent select it. Once the parent reports
        /// a device, it refreshes the record and applies start-up enabling and the RAT preference.
        /// isFresh is true when the record was flagged fresh or has just become current, and only
        /// then is an inactive device with EnableOnStart and without KeepDisabled enabled. The
        /// device is written as last used even when the parent has no device yet.
        /// </summary>
        private void SetCurrentWan(WanDevice currentWan)
        {
            logger.Log(TraceLevel.Verbose, "SetCurrentWan: enter => current Wan: {0}", currentWan.Model);

            bool isFresh = currentWan.IsFresh;
            if (!currentWan.IsCurrent)
            {
                logger.Log(TraceLevel.Verbose, "SetCurrentWan: set IsCurrent: {0}", currentWan.Model);

                currentWan.IsCurrent = true;
                // The parent's UniqueId follows the record only when the record newly becomes
                // current.
                parent.sdkAndDeviceCore.UniqueId = currentWan.Id;
                isFresh = true;
            }

            SetCurrentFromDeviceId(currentWan);
            bool deviceExists;
            string dataCardModel;
            // Read after the selection step, under the parent's lock, and then used outside it.
            lock (parent.informationLock)
            {
                deviceExists = parent.sdkAndDeviceCore.DeviceExists;
                dataCardModel = parent.sdkAndDeviceCore.DeviceModel;
            }

            if (!deviceExists)
            {
                logger.Log(TraceLevel.Info, "SetCurrentWan: no current device yet");
            }
            else
            {
                // Fresh is cleared only once a device is reported, so a record selected before its
                // device appears keeps the flag for the next run.
                currentWan.IsFresh = false;
                UpdateWan(currentWan);

                if (isFresh && !currentWan.KeepDisabled && currentWan.EnableOnStart && currentWan.ActivityStatus == ActivityMode.Deactive)
                {
                    logger.Log(TraceLevel.Verbose, "SetCurrentWan: EnableOnStart");
                    parent.EnableOnStart();
                }

                SetRatFromWan(currentWan);

                logger.Log(TraceLevel.Verbose, "SetCurrentWan: current device: {0}", dataCardModel);
            }

            RegistryData.WriteLastRecentlyUsedDevice(currentWan);
            logger.Log(TraceLevel.Verbose, "SetCurrentWan: exit");
        }

        /// <summary>
        /// Brings the parent's selected RAT preference in line with the one stored for the device.
        /// If the stored value is undefined or shares no flag with the supported set, the first
        /// supported entry of RatPreferencePriorityList replaces it. Example: with current
        /// ThreeGPreferred, stored FourGPreferred and a supported set containing ThreeGPreferred
        /// but not FourGPreferred, the list yields ThreeGPreferred. That equals the current value,
        /// so only the record is updated and nothing is sent to the device.
        /// </summary>
        private void SetRatFromWan(WanDevice currentWan)
        {
            PreferredWanConnection currentRatPreference;
            lock (parent.informationLock)
            {
                currentRatPreference = parent.networkAndConnectionCore.SelectedRatPreference;
            }
            PreferredWanConnection wanRatPreference = currentWan.PreferredConnection;
            if (currentRatPreference == wanRatPreference)
            {
                return;
            }

            PreferredWanConnection wanSupportedPreferences = currentWan.SuppConnPrefs;
            // With no supported preferences recorded, nothing can be chosen, so the parent's
            // preference is left as it is.
            if (wanSupportedPreferences == PreferredWanConnection.None)
            {
                logger.Log(TraceLevel.Error, "DeviceDataSynchronizer.SetRatFromWan: no supported RAT preferences!");
                return;
            }

            logger.Log(TraceLevel.Info, "DeviceDataSynchronizer.SetRatFromWan: currentRatPreference={0}; newRatPreference={1}", currentRatPreference.ToString(), wanRatPreference.ToString());

            bool isNewRatValid = Enum.IsDefined(typeof(PreferredWanConnection), wanRatPreference);

            // A preference counts as supported when it shares at least one flag with the supported
            // set.
            bool isNewRatSupported = (int)(wanRatPreference & wanSupportedPreferences) != 0;
            if (!isNewRatSupported || !isNewRatValid)
            {
                // If no entry overlaps the supported set, the stored value is kept as it was.
                for (int i = 0, preferenceCount = RatPreferencePriorityList.Length; i < preferenceCount; ++i)
                {
                    PreferredWanConnection testedRatPreference = RatPreferencePriorityList[i];
                    if ((int)(testedRatPreference & wanSupportedPreferences) != 0)
                    {
                        wanRatPreference = testedRatPreference;
                        break;
                    }
                }
            }

            if (currentRatPreference == wanRatPreference)
            {
                // synchronize current WAN this time, actual value will be set next time round
                currentWan.PreferredConnection = wanRatPreference;
            }
            else
            {
                // A differing value is passed to the parent; the record itself is not changed on
                // this branch.
                parent.mobileCoreOnJalnetia.SetSelectedRadioAccessTechnology(wanRatPreference);
            }
        }

        /// <summary>
        /// Asks the parent to select the device unless it is already the active one. A null device
        /// or empty ID makes no change and only warns if the parent still reports a device. A match
        /// of the parent's instance ID against the device's IDs also returns early, so repeated
        /// runs do not reselect the same hardware.
        /// </summary>
        private void SetCurrentFromDeviceId(WanDevice wanDevice)
        {
            string id = wanDevice == null ? string.Empty : wanDevice.DeviceId;
            logger.Log(TraceLevel.Verbose, "SetCurrentFromDeviceId: enter => id = {0}", id);
            bool deviceExists;
            string currentInstanceId;
            lock (parent.informationLock)
            {
                deviceExists = parent.sdkAndDeviceCore.DeviceExists;
                currentInstanceId = parent.sdkAndDeviceCore.DeviceInstanceId;
            }

            if (string.IsNullOrEmpty(id))
            {
                if (deviceExists)
                {
                    logger.Log(TraceLevel.Warning, "SetCurrentFromDeviceId: SDK running with wrong current device!");
                }
                logger.Log(TraceLevel.Verbose, "SetCurrentFromDeviceId: exit => id = NullOrEmpty");
                return;
            }

            if (deviceExists
                && wanDevice.IsEqualByIds(currentInstanceId))
            {
                logger.Log(TraceLevel.Verbose, "SetCurrentFromDeviceId: exit => Already current Id");
                return;
            }

            Guid uniqueId = wanDevice.Id;
            string hardwareId = wanDevice.HardwareID;
            string networkAdapterInstanceId = wanDevice.NetworkAdapterInstanceId;
            string libraryName = wanDevice.LibraryName;
            string comPort = wanDevice.ComPort;
            parent.SelectDevice(uniqueId, hardwareId, networkAdapterInstanceId, libraryName, comPort);
            logger.Log(TraceLevel.Verbose, "SetCurrentFromDeviceId: exit => current InstanceID = " + hardwareId);
        }

        private void SetNoCurrentWan()
        {
            using (new Tracer())
            {
                SetCurrentFromDeviceId(null);
                logger.Log(TraceLevel.Info, "no current wan and device");
            }
        }

        /// <summary>
        /// Returns the recorded current device if its ID is among the supported devices. Otherwise
        /// it returns the lowest-Index device whose status counts as present and whose ID is
        /// supported. The result is null when the profile has no mobile devices, or when there is
        /// no recorded device and none is found.
        /// </summary>
        private WanDevice DetermineCurrentWan()
        {
            using (Tracer trace = new Tracer())
            {
                logger.Log(TraceLevel.Verbose, "DetermineCurrentWan enter");
                int mobileDevicesCount = BaseDeviceHandling.NumberOfMobileDevices;
                if (mobileDevicesCount < 1)
                {
                    return null;
                }

                WanDevice curDev = BaseDeviceHandling.CurrentalvoZoDevice;
                if (curDev != null)
                {
                    bool devicePresent = DeviceIdExists(curDev);
                    if (devicePresent)
                    {
                        return curDev; // Current device is actually the plugged device
                    }
                }

                List<WanDevice> mobileDevices = new List<WanDevice>();
                BaseDeviceHandling.GetalvoZoDevices(false, mobileDevices);
                // Sorting by Index makes the search order, and so the winner when several devices
                // are plugged in, follow Index rather than list order.
                mobileDevices.Sort(
                    delegate(WanDevice d1, WanDevice d2)
                    {
                        return d1.Index.CompareTo(d2.Index);
                    }
                );
                foreach (WanDevice wanDevice in mobileDevices)
                {
                    var activityMode = wanDevice.ActivityStatus;
                    trace.WriteTraceLine(string.Format("Name={0}, Model={1}, ActivityStatus={2}", wanDevice.Name, wanDevice.Model, activityMode), new object[0]);
                    bool isPresentDevice = IsPresentDevice(activityMode);
                    if (isPresentDevice)
                    {
                        bool devicePresent = DeviceIdExists(wanDevice);
                        // The first plugged-in device wins; a saved but unplugged current device
                        // is returned only when no other device is present.
                        if (devicePresent)
                        {
                            curDev = wanDevice;
                            break;
                        }
                    }
                }

                return curDev;
            }
        }

        /// <summary>
        /// Deactive and PresentDisabled still count as present; None and any other unlisted status
        /// count as absent.
        /// </summary>
        private bool IsPresentDevice(ActivityMode activityMode)
        {
            switch (activityMode)
            {
                case ActivityMode.Active:
                case ActivityMode.Deactive:
                case ActivityMode.PresentDisabled:
                case ActivityMode.UnavailableActive:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Counts devices reported by the device access layer, not records in the profile.
        /// </summary>
        private bool HasAnyDevice()
        {
            using (new Tracer())
            {
                int devCnt = parent.mobileDeviceAccess.GetSupportedDevicesCount();
                
                logger.Log(TraceLevel.Verbose, "Devices Count = {0}", devCnt);
                return (devCnt > 0);
            }
        }

        /// <summary>
        /// Copies live data from the parent's cores into the record. ActivityStatus is replaced
        /// only when both the recorded and the live status count as present and they differ. IMEI
        /// is replaced whenever it differs or is null, and a record with none of the three type
        /// flags becomes a DataCard. The remaining fields are updated only when the live status
        /// maps to Active.
        /// </summary>
        private void UpdateWan(WanDevice wanDevice)
        {
            using (new Tracer())
            {
                logger.Log(TraceLevel.Verbose, "UpdateWan");
                L1DeviceStatus deviceStatus;
                string deviceImei;
                string dataCardModel;
                string dataCardManufacturer;
                PreferredWanConnection selectedRatPreference;
                PreferredWanConnection supportedRatPreferences;
                string firmwareVersion;
                string dataCardDriverVersion;
                lock (parent.informationLock)
                {
                    deviceStatus = parent.sdkAndDeviceCore.DeviceStatus;
                    deviceImei = parent.sdkAndDeviceCore.DeviceImei;
                    dataCardModel = parent.sdkAndDeviceCore.DeviceModel;
                    dataCardManufacturer = parent.sdkAndDeviceCore.DeviceManufacturer;
                    supportedRatPreferences = parent.networkAndConnectionCore.SupportedRatPreferences;
                    selectedRatPreference = parent.networkAndConnectionCore.SelectedRatPreference;
                    firmwareVersion = parent.sdkAndDeviceCore.DeviceFirmwareVersion;
                    dataCardDriverVersion = parent.sdkAndDeviceCore.DeviceDriverVersion;
                }

                ActivityMode activityModeWan = wanDevice.ActivityStatus;
                bool isPresentDeviceWan = IsPresentDevice(activityModeWan);

                ActivityMode activityModeFromDeviceStatus = DeviceStatusToActivityMode(deviceStatus);
                bool isPresentDeviceRealStatus = IsPresentDevice(activityModeFromDeviceStatus);
                if (isPresentDeviceWan)
                {
                    if (isPresentDeviceRealStatus && activityModeWan != activityModeFromDeviceStatus)
                    {
                        logger.Log(TraceLevel.Verbose, "ActivityStatus Wan:{0}, md:{1} ", activityModeWan, activityModeFromDeviceStatus);
                        wanDevice.ActivityStatus = activityModeFromDeviceStatus;
                    }
                }

                if (wanDevice.IMEI == null || wanDevice.IMEI != deviceImei)
                {
                    string imei = string.IsNullOrEmpty(wanDevice.IMEI) ? "nullOrEmpty" : wanDevice.IMEI;
                    logger.Log(TraceLevel.Verbose, "IMEI Wan:{0}, md:{1} ", imei, deviceImei);
                    wanDevice.IMEI = deviceImei;
                }

                // make shure Type property is set
                const DeviceType anyTypeMask = DeviceType.DataCard | DeviceType.MiFi | DeviceType.EmbeddedMiFi;
                // any of the above should do but by default we use DataCard
                if ((wanDevice.Type & anyTypeMask) == 0)
                {
                    wanDevice.Type = DeviceType.DataCard;
                }

                if (activityModeFromDeviceStatus != ActivityMode.Active)
                {
                    return;
                }

                PreferredWanConnection wanSuppConnPrefs = wanDevice.SuppConnPrefs;
                if (wanSuppConnPrefs != supportedRatPreferences)
                {
                    logger.Log(TraceLevel.Verbose, "SuppConnPrefs Wan:{0}, md:{1} ", wanSuppConnPrefs, supportedRatPreferences);
                    wanDevice.SuppConnPrefs = supportedRatPreferences;
                }

                PreferredWanConnection wanPreferredConnection = wanDevice.PreferredConnection;
                // The stored preference is filled from the device only while it is None, so a
                // preference already saved for the device is not overwritten by the device's
                // current selection.
                if (wanPreferredConnection == PreferredWanConnection.None && wanPreferredConnection != selectedRatPreference)
                {
                    logger.Log(TraceLevel.Verbose, "PreferredConnection Wan:{0}, md:{1} ", wanPreferredConnection, selectedRatPreference);
                    wanDevice.PreferredConnection = selectedRatPreference;
                }

                string wanFirmwareVersion = wanDevice.FirmwareVersion;
                if (wanFirmwareVersion != firmwareVersion)
                {
                    logger.Log(TraceLevel.Verbose, "FirmwareVersion Wan:{0}, md:{1} ", wanFirmwareVersion, firmwareVersion);
                    wanDevice.FirmwareVersion = firmwareVersion;
                }

                string wanDriverVersion = wanDevice.DriverVersion;
                if (wanDriverVersion != dataCardDriverVersion)
                {
                    logger.Log(TraceLevel.Verbose, "DriverVersion Wan:{0}, md:{1} ", wanDriverVersion, dataCardDriverVersion);
                    wanDevice.DriverVersion = dataCardDriverVersion;
                }

                // Model is overwritten by any non-empty live value, while Manufacturer below is
                // only filled in when the record has none.
                if (!string.IsNullOrEmpty(dataCardModel))
                {
                    logger.Log(TraceLevel.Verbose, "Model md:{0} ", dataCardModel);
                    wanDevice.Model = dataCardModel;
                }

                if (string.IsNullOrEmpty(wanDevice.Manufacturer) && !string.IsNullOrEmpty(dataCardManufacturer))
                {
                    logger.Log(TraceLevel.Verbose, "Manufacturer md:{0} ", dataCardManufacturer);
                    wanDevice.Manufacturer = dataCardManufacturer;
                }
            }
        }
        
        /// <summary>
        /// Maps the device layer's status to the record's ActivityMode; any status not listed maps
        /// to None, which IsPresentDevice treats as absent.
        /// </summary>
        private ActivityMode DeviceStatusToActivityMode(L1DeviceStatus jalnetiaDeviceStatus)
        {
            switch (jalnetiaDeviceStatus)
            {
                case L1DeviceStatus.Active:
                    {
                        return ActivityMode.Active;
                    }
                case L1DeviceStatus.Unavailable:
                    {
                        return ActivityMode.UnavailableActive;
                    }
                case L1DeviceStatus.PresentDisabled:
                    {
                        return ActivityMode.Deactive;
                    }
                case L1DeviceStatus.NotPresent:
                    {
                        return ActivityMode.PresentDisabled;
                    }
                default:
                    {
                        return ActivityMode.None;
                    }
            }
        }

        /// <summary>
        /// Guards setCurrentInProgress so that only one SetCurrentDevice run proceeds at a time.
        /// </summary>
        private object setCurrentLocker;
        private bool setCurrentInProgress;

        /// <summary>
        /// Keeps a back-reference to the parent, whose device access, cores and informationLock the
        /// methods here rely on.
        /// </summary>
        internal DeviceDataSynchronizer(MobileCore parent)
        {
            using (new Tracer())
            {
                setCurrentLocker = new object();
                setCurrentInProgress = false;
                this.parent = parent;
                this.logger = LoggerProvider.GetKnownLogger(KnownLoggerType.MobileCore, "MOBILE");
            }
        }
    }
}
