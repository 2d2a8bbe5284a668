/*
 * Picks the mobile device and access library for the current profile whenever the plugged hardware
 * or the profile's WAN list changes, and forwards the selector's events to its own subscribers.
 * The constructor loads the device lookup table and reads library and driver versions from the
 * registry. It then hands the library and version maps and the table to a ProviderSelector, which
 * does the actual choice. Each selection runs under deviceInfoLock. Triggers are master device
 * manager changes (only once started), an "UpdateIndices" change on the WAN list (on the thread
 * pool), and the explicit check methods. A first-run thread waits up to 100 seconds for a device
 * before falling back to the default library.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Threading;

using Microsoft.Win32;

using Galrotro.Base.Contracts;
using Galrotro.Data;
using Galrotro.DataAccessor;
using Galrotro.DeviceAccess.Contracts;
using Galrotro.LogEngine;
using Galrotro.Common;
using Galrotro.Core.Contracts;
using Galrotro.Core.Interfaces;
using Galrotro.SettingsManager;

using Action = Galrotro.Base.Contracts.Action;

namespace Galrotro.Core.Internals.ProviderSelection
{
    /// <summary>
    /// Facade class for Device selection manager
    /// Provides external feeds from Device Lookup Table to 
    /// hot spot selection
    /// </summary>
    internal class MobileDeviceSelector : IAbstractionIndicator, IL2MobileDeviceSelector
    {
        /// <summary>
        /// Change flags that start a new selection; a notification is acted on if it carries at
        /// least one of these three, so an I4999ComponentDevice change passes while a change
        /// carrying none of them is dropped.
        /// </summary>
        private const L1MasterDeviceManagerChange RelevantCompositeDeviceChange =
            L1MasterDeviceManagerChange.I9999CompositeDevice |
            L1MasterDeviceManagerChange.I4999ComponentDevice |
            L1MasterDeviceManagerChange.I0999DeviceManagerReInit;

        /// <summary>
        /// 100000 ms is 100 seconds, the longest the first-run loop waits for a device change
        /// before it selects one last time and falls back to the default library.
        /// </summary>
        private const int CheckDeviceLoopTimeoutInMsec = 100000;


        private readonly Logger logger;
        private readonly IL0DeviceLookupTableHandler deviceLookUpTableHandler;
        private readonly IL0DeviceLookupTableInProcess deviceLookupTable;
        private readonly IMobileDeviceAccessProviders mobileDeviceAccessProviders;
        private readonly IL1MasterDeviceManager masterDeviceManager;
        private readonly IL0DelegateHandler delegateHandler;

        // will be filled from DeviceLookUpTable
        private readonly Dictionary<string, string> deviceProviderTable;
        /// <summary>
        /// Maps each registry version entry's full name to its version; filled only by
        /// ExtractVersionDefinitions and handed to ProviderSelector.
        /// </summary>
        private readonly Dictionary<string, Version> versionDefinitions;
        /// <summary>
        /// Maps each library name (the entry name without its "Library" prefix) to its version; the
        /// same dictionary instance is shared with ProviderSelector, and an entry is added only
        /// after the providers accept the library.
        /// </summary>
        private readonly Dictionary<string, Version> libraryNames;

        /// <summary>
        /// Serializes every device selection run, so that event threads, the thread pool and the
        /// first-run loop never select at the same time.
        /// </summary>
        private readonly object deviceInfoLock;

        /// <summary>
        /// Stays false when loading throws, and deviceLookupTable then stays null, so
        /// ProviderSelector builds no analyzer and every selection ends early.
        /// </summary>
        private readonly bool deviceLookupTableLoaded;
        /// <summary>
        /// Created signaled; CheckPluggedDevicesInLoop resets it before the loop starts waiting,
        /// and ReleaseCheckPluggedDeviceThread sets it to wake that loop early.
        /// </summary>
        private readonly ManualResetEvent checkWaitHandle;

        private readonly ProviderSelector providerSelector;

        /// <summary>
        /// Gates the forwarding of device changes and CheckDevices; Start, SetActive and
        /// SetSdkWorking all write it.
        /// </summary>
        private bool started;
        /// <summary>
        /// What a relevant device change runs: normally LockedCallSelectDeviceFromPluggedList, but
        /// during the first-run loop it is ReleaseCheckPluggedDeviceThread, which only wakes the
        /// waiting loop.
        /// </summary>
        private Action SelectDeviceFromPluggedListAction;

        private readonly IMobileCoreProvider mobileCoreProvider;


        ///<summary>
        /// Gives indication if there is a plugged device for the profile with the preferred driver.
        ///</summary>
        public bool HasPluggedDevice
        {
            get
            {
                return providerSelector.HasPluggedDeviceAndProvider;
            }
        }

        public event Action CheckDevices;

        public event Action RestartRequired;

        internal MobileDeviceSelector(
            IL0DeviceLookupTableHandler deviceLookupTableHandler,
            IL1MasterDeviceManager masterDeviceManager,
            IMobileDeviceAccessProviders mobileDeviceAccessProviders,
            IMbVisibility mbVisibility,
            IL0DelegateHandler delegateHandler,
            IMobileCoreProvider mobileCoreProvider
        )
        {
            if (deviceLookupTableHandler == null)
            {
                throw new ArgumentNullException("deviceLookupTableHandler");
            }

            if (masterDeviceManager == null)
            {
                throw new ArgumentNullException("masterDeviceManager");
            }

            if (mobileDeviceAccessProviders == null)
            {
                throw new ArgumentNullException("mobileDeviceAccessProviders");
            }

            if (mbVisibility == null)
            {
                throw new ArgumentNullException("mbVisibility");
            }

            if (delegateHandler == null)
            {
                throw new ArgumentNullException("delegateHandler");
            }

            if (mobileCoreProvider == null)
            {
                throw new ArgumentNullException("mobileCoreProvider");
            }

            logger = LoggerProvider.GetKnownLogger(KnownLoggerType.BusinessLogic, "MDS");

            this.deviceLookUpTableHandler = deviceLookupTableHandler;

            this.masterDeviceManager = masterDeviceManager;

            this.mobileDeviceAccessProviders = mobileDeviceAccessProviders;
            this.mobileDeviceAccessProviders.StartSdk += OnStartSdk;
            this.mobileDeviceAccessProviders.StopSdk += OnStopSdk;

            this.delegateHandler = delegateHandler;

            this.mobileCoreProvider = mobileCoreProvider;

            deviceProviderTable = new Dictionary<string, string>();
            versionDefinitions = new Dictionary<string, Version>();
            libraryNames = new Dictionary<string, Version>();

            deviceInfoLock = new object();

            started = false;

            try
            {
                // If this throws, the error is logged and construction carries on without a table.
                deviceLookupTableLoaded = deviceLookUpTableHandler.LoadDeviceLookupTable(out deviceLookupTable);
            }
            catch (Exception caught)
            {
                logger.Log(TraceLevel.Error, caught);
            }

            if (deviceLookupTableLoaded)
            {
                logger.Log(
                    TraceLevel.Info,
                    "device lookup table loaded: version {0}, created at {1}",
                    deviceLookupTable.Version,
                    deviceLookupTable.Timestamp
                );
                // Registry versions are read only when a table was loaded, so with no table both
                // version maps stay empty.
                ExtractVersionDefinitions();
            }

            // The maps are passed by reference, so the entries ExtractVersionDefinitions has added
            // are already visible to the selector.
            providerSelector = new ProviderSelector(
                this.mobileDeviceAccessProviders,
                mbVisibility,
                libraryNames,
                versionDefinitions,
                deviceLookupTable
            );

            providerSelector.CheckDevices += ProviderSelector_CheckDevices;
            providerSelector.RestartRequired += ProviderSelector_RestartRequired;

            // The handle starts signaled, so a WaitOne without the Reset in
            // CheckPluggedDevicesInLoop would return at once.
            checkWaitHandle = new ManualResetEvent(true);
            SelectDeviceFromPluggedListAction = LockedCallSelectDeviceFromPluggedList;

            // subscribe to property changes to be informed immediately if a new ini file is loaded
            MisaliaSettings.Profile.Wans.PropertyChanged += WansPropertyChanged;
        }

        /// <summary>
        /// Exceptions from the core are logged and swallowed, so they never reach the providers
        /// that raised StartSdk; OnStopSdk does the same for StopSdk.
        /// </summary>
        private void OnStartSdk()
        {
            try
            {
                IMobileCore mobileCore = mobileCoreProvider.GetalvoZoCore();
                mobileCore.StartSdk();
            }
            catch (Exception caught)
            {
                logger.Log(TraceLevel.Error, caught);
            }
        }

        private void OnStopSdk()
        {
            try
            {
                IMobileCore mobileCore = mobileCoreProvider.GetalvoZoCore();
                mobileCore.StopSdk();
            }
            catch (Exception caught)
            {
                logger.Log(TraceLevel.Error, caught);
            }
        }

        /// <summary>
        /// While paused, CheckDevices requests from the selector are dropped; otherwise they are
        /// raised asynchronously through the delegate handler, off the selection thread that still
        /// holds deviceInfoLock.
        /// </summary>
        private void ProviderSelector_CheckDevices()
        {
            if (started)
            {
                delegateHandler.AsyncInvoke(CheckDevices);
            }
        }

        /// <summary>
        /// Raised synchronously on the selecting thread, so subscribers run while deviceInfoLock is
        /// usually still held.
        /// </summary>
        private void ProviderSelector_RestartRequired()
        {
            if (RestartRequired != null)
            {
                RestartRequired();
            }
        }

        ///<summary>
        /// Will be called by DeviceAccessManagerInCore to check devices, if one changes (attached or removed).
        /// Please note that the change notifications from the Master Device Manager are sent multiple times, for different reasons.
        /// We only act on RelevantCompositeDeviceChange and ignore all other notifications.
        ///</summary>
        internal void MasterDeviceManager_Changed(L1MasterDeviceManagerChange externalChange)
        {
            // may be called before Start() has completed successfully
            if (!started)
            {
                return;
            }

            // The bitwise AND is zero only when none of the three relevant flags is set.
            if ((externalChange & RelevantCompositeDeviceChange) == 0)
            {
                return;
            }

            logger.Log(TraceLevel.Info, "MasterDeviceManager_Changed: {0}", externalChange);

            // Goes through the action field, so during the first-run loop this only wakes the loop
            // instead of selecting.
            SelectDeviceFromPluggedListAction();
        }

        internal bool ConfigureLoadedLibraries()
        {
            // True when at least one library from the registry version definitions was accepted by
            // the providers.
            if (libraryNames.Count > 0)
            {
                return true;
            }
            return false;
        }

        public void Start()
        {
            logger.Log(TraceLevel.Info, "Start");

            started = true;
        }

        public void SetActive(bool active)
        {
            // Repeated calls with the same value are ignored, so a resume never triggers a second
            // resynchronization.
            if (started == active)
            {
                logger.Log(TraceLevel.Info, "SetActive: already set {0}", active.ToString());
                return;
            }

            if (active)
            {
                logger.Log(TraceLevel.Info, "Resume");

                // re-synchronize with plugged devices
                LockedCallSelectDeviceFromPluggedList();

                started = true;
            }
            else
            {
                logger.Log(TraceLevel.Info, "Pause");

                started = false;
            }
        }

        ///<summary>
        /// resume or pause the current library
        ///</summary>
        public void SetSdkWorking(bool work)
        {
            logger.Log(TraceLevel.Info, "SetSdkWorking {0}", work.ToString());
            // Unlike SetActive, this overwrites the started flag without checking it and starts no
            // resync.
            started = work;
            if (work)
            {
                mobileDeviceAccessProviders.ResumeLibrary();
            }
            else
            {
                mobileDeviceAccessProviders.PauseLibrary();
            }
        }

        public void SetDefaultLibrary()
        {
            providerSelector.SetDefaultLibrary();
        }

        public void RemoveCorruptWans()
        {
            int wanCount = MisaliaSettings.Profile.Wans.Count;
            // Clearing the flag first makes Modified afterwards show whether this Remove call
            // itself changed the list.
            MisaliaSettings.Profile.Wans.Modified = false;
            // A WAN counts as corrupt when its Model is null or empty, unless it is a connection
            // manager entry.
            MisaliaSettings.Profile.Wans.Remove(
                dev => string.IsNullOrEmpty(dev.Model) && dev.Type != DeviceType.CONNECTION_MANAGER
            );

            if (MisaliaSettings.Profile.Wans.Modified)
            {
                // For example, 5 WANs before and 3 after gives 2 removed.
                int removedWanCount = wanCount - MisaliaSettings.Profile.Wans.Count;
                if (removedWanCount > 0)
                {
                    logger.Log(TraceLevel.Info, "Removed {0} corrupt WANs", removedWanCount);
                }
            }
        }

        public void StartCurrentLibraryInProviders()
        {
            mobileDeviceAccessProviders.StartCurrentLibrary();
        }

        public void StopAllLibrariesInProviders()
        {
            mobileDeviceAccessProviders.StopAllLibraries();
        }

        /// <summary>
        /// Turns lookup table entries into versions, skipping any entry that is not a registry
        /// value or is malformed. An entry named "LibraryX" whose content is "HKLM\Sub\Key:Val"
        /// reads string value Val under HKLM\Sub\Key. "X" becomes a library name when the providers
        /// accept it, and the full name always goes into versionDefinitions.
        /// </summary>
        private void ExtractVersionDefinitions()
        {
            List<IL0DeviceLookupTableVersionDefinition> versionDefinitionList = new List<IL0DeviceLookupTableVersionDefinition>();
            deviceLookupTable.GetLibraryAndDriverVersionDefinitions(versionDefinitionList);

            Galrotro.Base.Contracts.IL0DeviceLookupTableRegistryValue registryVersionDefinition;

            foreach (IL0DeviceLookupTableVersionDefinition versionDefinition in versionDefinitionList)
            {
                registryVersionDefinition = versionDefinition as Galrotro.Base.Contracts.IL0DeviceLookupTableRegistryValue;
                if (registryVersionDefinition != null)
                {
                    try
                    {
                        string name = registryVersionDefinition.Name;
                        string content = registryVersionDefinition.Content;
                        if (string.IsNullOrEmpty(name) || string.IsNullOrEmpty(content))
                        {
                            continue;
                        }

                        bool isLibraryDefinition = false;
                        string libraryName = null;
                        // "Library" is 7 characters, so Substring(7) keeps the rest; the name
                        // "Library" on its own gives an empty library name and is skipped.
                        if (name.StartsWith("Library"))
                        {
                            isLibraryDefinition = true;
                            libraryName = name.Substring(7);
                            if (string.IsNullOrEmpty(libraryName))
                            {
                                continue;
                            }
                        }

                        // Content must hold exactly one colon; a registry path containing another
                        // colon is skipped.
                        string[] keyElements = content.Split(':');
                        if (keyElements.Length != 2)
                        {
                            continue;
                        }
                        string valueName = keyElements[1];
                        if (string.IsNullOrEmpty(valueName))
                        {
                            continue;
                        }

                        RegistryKey hklmRootKey = null;
                        string subKey = keyElements[0];
                        if (!subKey.StartsWith("HKLM\\"))
                        {
                            continue;
                        }
                        hklmRootKey = Registry.LocalMachine;
                        // Removes the 5 characters "HKLM\" so that the rest can be opened relative
                        // to HKEY_LOCAL_MACHINE.
                        subKey = subKey.Remove(0, 5);
                        RegistryKey valueKey = hklmRootKey.OpenSubKey(subKey);
                        if (valueKey == null)
                        {
                            continue;
                        }

                        string versionString = valueKey.GetValue(valueName) as string;
                        if (string.IsNullOrEmpty(versionString))
                        {
                            continue;
                        }

                        // A value that is not a valid version string throws here; the catch logs
                        // it and only this entry is lost.
                        Version version = new Version(versionString);

                        if (isLibraryDefinition)
                        {
                            bool success = mobileDeviceAccessProviders.AddLibraryAtStartup(libraryName);
                            if (!success)
                            {
                                // A library the providers reject is left out of both maps.
                                continue;
                            }

                            libraryNames[libraryName] = version;
                        }

                        // The full entry name is the key, so a later entry with the same name
                        // overwrites the earlier one.
                        versionDefinitions[name] = version;
                    }
                    catch (Exception caught)
                    {
                        logger.Log(TraceLevel.Error, caught);
                    }
                }
            }
        }

        private void LockedCallSelectDeviceFromPluggedList()
        {
            lock (deviceInfoLock)
            {
                SelectDeviceFromPluggedList();
            }
        }

        private void SelectDeviceFromPluggedList()
        {
            // Cleared first, so any early exit below leaves the selector reporting no plugged
            // device.
            providerSelector.HasPluggedDeviceAndProvider = false;

            string logString = "SelectDevice: ";
            logger.Log(TraceLevel.Verbose, logString + "enter;");

            if (MisaliaSettings.Profile == null || MisaliaSettings.Profile.Wans == null || MisaliaSettings.Profile.Wans.WanDeviceList == null)
            {
                logger.Log(TraceLevel.Error, logString + "exit => No Profile or Wans;");
                return;
            }

            List<IL1CompositeDevice> devices = new List<IL1CompositeDevice>();
            // The devices are fetched before corrupt WANs are removed, and both happen before the
            // provider choice; callers must hold deviceInfoLock.
            masterDeviceManager.GetCompositeDevices(devices);

            RemoveCorruptWans();

            providerSelector.SelectDeviceFromPluggedList(devices);
        }

        ///<summary>
        /// Handles property changes in Wans
        ///</summary>
        private void WansPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only "UpdateIndices" marks a newly loaded profile; every other property change is
            // ignored.
            if (e.PropertyName != "UpdateIndices")
            {
                return;
            }

            // now is a new ini-file loaded;
            // We must immediately recheck & analyze Plugged devices and update all relevant indices
            ThreadPool.QueueUserWorkItem(CheckPluggedDevicesInThreadPool);
        }

        /// <summary>
        /// Called from outside, to re-check device states in own thread
        /// </summary>
        public void CheckPluggedDevices()
        {
            // Runs on the caller's thread; exceptions from the selection are logged and not
            // rethrown.
            try
            {
                lock (deviceInfoLock)
                {
                    SelectDeviceFromPluggedList();
                }
            }
            catch (Exception caught)
            {
                logger.Log(TraceLevel.Error, caught);
            }
        }

        ///<summary>
        /// Start a loop thread on first start
        ///</summary>
        public void CheckPluggedDevicesInLoop()
        {
            // Reset before the thread starts so that the wait blocks until a device change or the
            // timeout, unless a change has already set it.
            checkWaitHandle.Reset();
            Thread selectDeviceLoopThread = new Thread(SelectDeviceLoop);
            selectDeviceLoopThread.Name = "FrstRnChkDv";
            selectDeviceLoopThread.Start();
            // The caller blocks until the loop thread ends, which can take about 100 seconds plus
            // the selection time when no device turns up.
            selectDeviceLoopThread.Join();
        }

        private void CheckPluggedDevicesInThreadPool(object notUsed)
        {
            // Check once more by myself, now in new thread
            try
            {
                CheckPluggedDevices();
            }
            catch (Exception caught)
            {
                logger.Log(TraceLevel.Error, caught);
            }
        }

        private void SelectDeviceLoop()
        {
            using (Tracer trace = new Tracer())
            {
                try
                {
                    lock (deviceInfoLock)
                    {
                        // Swapped under the lock, so a device change arriving from now on only
                        // wakes this loop.
                        SelectDeviceFromPluggedListAction = ReleaseCheckPluggedDeviceThread;
                        SelectDeviceFromPluggedList();
                    }
                    // A device found at the first attempt ends the loop at once and restores
                    // normal selection on device changes.
                    if (HasPluggedDevice)
                    {
                        // No more loop, just select when needed
                        SelectDeviceFromPluggedListAction = LockedCallSelectDeviceFromPluggedList;
                        return;
                    }

                    // DeviceChange event into SelectDeviceFromPluggedListAction did not occur or did not result in a found base-device;
                    // give a chance to be waken by another device-change event
                    checkWaitHandle.WaitOne(CheckDeviceLoopTimeoutInMsec, false);
                    logger.Log(TraceLevel.Info, "SelectDeviceLoop thread timeout");

                    lock (deviceInfoLock)
                    {
                        SelectDeviceFromPluggedList();
                        // Normal selection is restored while still under the lock, so device
                        // changes after this point select directly again.
                        SelectDeviceFromPluggedListAction = LockedCallSelectDeviceFromPluggedList;
                        if (!HasPluggedDevice)
                        {
                            // Returns early inside SetDefaultLibrary when a library is already
                            // current.
                            SetDefaultLibrary();
                        }
                    }
                }
                catch (Exception caught)
                {
                    trace.WriteTraceLine(caught);
                }
            }
        }

        /// <summary>
        /// Taking the lock first means the loop is released only after any selection in progress
        /// has finished.
        /// </summary>
        private void ReleaseCheckPluggedDeviceThread()
        {
            lock (deviceInfoLock)
            {
                logger.Log(TraceLevel.Info, "Got SelectDevice lock. Going to release FrstRnChkDv thread");
            }

            checkWaitHandle.Set();
        }

        public string DeviceAccessConnectivityIndicator
        {
            get
            {
                return providerSelector.DeviceAccessConnectivityIndicator;
            }
        }
    }
}
