/*
 * Chooses which device access library and plugged device to use by rescanning the composite
 * devices reported by the master device manager and handing them to a ProviderSelector. At
 * construction it loads the device lookup table and reads registry-based version definitions into
 * two dictionaries, which are then given to the ProviderSelector. Scans are triggered by master
 * device manager changes, by a change to the WAN list's indices, by SetActive resuming and by a
 * one-time startup loop, and every scan runs under deviceInfoLock. The started flag gates change
 * handling and CheckDevices forwarding. The swappable SelectDeviceFromPluggedListAction lets the
 * startup loop turn change notifications into a signal that wakes itself.
 */
namespace Galrotro.BusinessLogic
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Threading;

    using Galrotro.Base.Contracts;
    using Galrotro.BusinessLogic.ProviderSelection;
    using Galrotro.Core.Contracts;
    using Galrotro.DataAccessor;
    using Galrotro.DeviceAccess.Contracts;
    using Galrotro.LogEngine;

    using Action = Galrotro.Base.Contracts.Action;

    /// <summary>
    /// This class is responsible for determining which device driver should be chosen for connection
    /// out of the specified devices/driver.
    /// </summary>
    public class MobileDeviceSelector : IAbstractionIndicator
    {
        #region Const

        /// <summary>
        /// Only these composite device change flags cause a rescan. MasterDeviceManager_Changed
        /// ANDs the incoming flags with this mask and ignores the call when the result is zero.
        /// </summary>
        private const L1MasterDeviceManagerChange RelevantCompositeDeviceChange =
            L1MasterDeviceManagerChange.CompositeDeviceAdded |
            L1MasterDeviceManagerChange.CompositeDeviceUpdated |
            L1MasterDeviceManagerChange.CompositeDeviceRemoved;

        /// <summary>
        /// Upper bound for the startup loop's wait: 100000 ms, which is 100 seconds. After it, the
        /// loop rescans once more and falls back to the default library if nothing is plugged.
        /// </summary>
        private const int CheckDeviceLoopTimeoutInMsec = 100000;

        #endregion // Const

        #region Members

        #region Invoked by other Threads

        private readonly Logger logger;
        private readonly IL0DeviceLookupTableHandler deviceLookUpTableHandler;
        private readonly IL0DeviceLookupTableInProcess deviceLookupTable;
        private readonly IMobileDeviceAccessProviders mobileDeviceAccessProviders;
        private readonly IL1MasterDeviceManager masterDeviceManager;
        private readonly IL0DelegateHandler delegateHandler;
        private readonly Dictionary<string, string> deviceProviderTable;
        /// <summary>
        /// Keyed by the full lookup-table entry name, such as "LibraryAbc". Holds the registry
        /// version of every entry that was fully parsed and not rejected, whether it is a library
        /// or not.
        /// </summary>
        private readonly Dictionary<string, Version> versionDefinitions;
        /// <summary>
        /// Keyed by the library name with the "Library" prefix removed, and filled only with
        /// libraries that mobileDeviceAccessProviders accepted at startup. ConfigureLoadedLibraries
        /// reports true exactly when this is non-empty.
        /// </summary>
        private readonly Dictionary<string, Version> libraryNames;
        /// <summary>
        /// Serializes scans: each caller of SelectDeviceFromPluggedList holds this lock.
        /// ReleaseCheckPluggedDeviceThread takes it only to wait for a running scan to finish.
        /// </summary>
        private readonly object deviceInfoLock = new object();

        /// <summary>
        /// Stays false when loading throws. In that case no version definitions are extracted and
        /// both dictionaries stay empty.
        /// </summary>
        private readonly bool deviceLookupTableLoaded;
        /// <summary>
        /// Created signaled. CheckPluggedDevicesInaLoop resets it, so the loop thread blocks until
        /// ReleaseCheckPluggedDeviceThread sets it or the timeout elapses.
        /// </summary>
        private readonly ManualResetEvent checkWaitHandle;
        private readonly ProviderSelector providerSelector;

        /// <summary>
        /// Gates MasterDeviceManager_Changed and the forwarding of CheckDevices. It is written by
        /// Start, SetActive and SetSdkWorking.
        /// </summary>
        private bool started;

        internal event Action CheckDevices;
        internal event Action RestartRequired;

        /// <summary>
        /// True after a scan only if the ProviderSelector found a plugged device together with a
        /// provider; every scan resets it to false first.
        /// </summary>
        internal bool HasPluggedDevice
        {
            get { return this.providerSelector.HasPluggedDeviceAndProvider; }
        }

        /// <summary>
        /// This action field depends of the device search issue
        /// </summary>
        private Action SelectDeviceFromPluggedListAction = null;

        #endregion // Invoked by other Threads

        #endregion // Members

        #region Constructor / Destructor
        /// <summary>
        /// Initializes a new instance of the MobileDeviceSelector class.
        /// </summary>
        /// <param name="mbVisibility">The MB visibility.</param>
        internal MobileDeviceSelector(
            IL0DeviceLookupTableHandler deviceLookupTableHandler,
            IL1MasterDeviceManager masterDeviceManager,
            IMobileDeviceAccessProviders mobileDeviceAccessProviders,
            IMbVisibility mbVisibility,
            IL0DelegateHandler delegateHandler)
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

            this.logger = LoggerProvider.GetKnownLogger(KnownLoggerType.Default, "MDS");
            this.deviceLookUpTableHandler = deviceLookupTableHandler;
            this.masterDeviceManager = masterDeviceManager;
            this.mobileDeviceAccessProviders = mobileDeviceAccessProviders;
            this.delegateHandler = delegateHandler;
            this.deviceProviderTable = new Dictionary<string, string>();

            this.versionDefinitions = new Dictionary<string, Version>();
            this.libraryNames = new Dictionary<string, Version>();

            this.started = false;
            try
            {
                // The out argument assigns the readonly field directly, which the language allows
                // only because this runs inside the constructor.
                this.deviceLookupTableLoaded = this.deviceLookUpTableHandler.LoadDeviceLookupTable(
                    out this.deviceLookupTable);
            }
            catch (Exception ex)
            {
                this.logger.Log(TraceLevel.Error, ex);
            }

            if (this.deviceLookupTableLoaded)
            {
                this.logger.Log(
                    TraceLevel.Info,
                    "device lookup table loaded: version {0}, created at {1}",
                    this.deviceLookupTable.Version,
                    this.deviceLookupTable.Timestamp);

                // Must run before the ProviderSelector is created below, so the library and
                // version dictionaries are already filled when they are passed in.
                this.ExtractVersionDefinitions();
            }

            this.providerSelector = new ProviderSelector(
                this.mobileDeviceAccessProviders, mbVisibility, this.libraryNames, this.versionDefinitions, this.deviceLookupTable);

            this.providerSelector.CheckDevices += providerSelector_CheckDevices;
            this.providerSelector.RestartRequired += providerSelector_RestartRequired;

            // Starts signaled, so waiting on it does not block until the startup loop resets it.
            this.checkWaitHandle = new ManualResetEvent(true);
            // Default routing of device-change notifications is a scan under deviceInfoLock.
            // SelectDeviceLoop swaps this temporarily.
            this.SelectDeviceFromPluggedListAction = LockedCallSelectDeviceFromPluggedList;

            // Changes to the profile's WAN list can trigger a rescan through WansPropertyChanged.
            MisaliaSettings.Profile.Wans.PropertyChanged += WansPropertyChanged;
        }
        #endregion  // Constructor / Destructor

        #region Public methods

        /// <summary>
        /// Forwards the ProviderSelector's CheckDevices request asynchronously through the delegate
        /// handler, and drops it while not started.
        /// </summary>
        private void providerSelector_CheckDevices()
        {
            if (this.started)
            {
                this.delegateHandler.AsyncInvoke(CheckDevices);
            }
        }

        /// <summary>
        /// Raised synchronously on the caller's thread, whatever the started flag is.
        /// </summary>
        private void providerSelector_RestartRequired()
        {
            if (this.RestartRequired != null)
            {
                this.RestartRequired();
            }
        }

        /// <summary>
        /// Gets called when state of master device manager (devices have been plugged / unplugged)
        /// has changed
        /// </summary>
        internal void MasterDeviceManager_Changed(L1MasterDeviceManagerChange externalChange)
        {
            if (!this.started)
            {
                // don't bother me
                return;
            }

            // Example: a change carrying only flags outside the mask yields 0 and is ignored,
            // while CompositeDeviceAdded alone yields a non-zero value and goes on.
            if ((externalChange & RelevantCompositeDeviceChange) == 0)
            {
                // no relevant change detected
                return;
            }

            // The scan goes through the current action. During the startup loop this wakes the
            // waiting thread instead of scanning on this thread.
            this.logger.Log(TraceLevel.Info, "MasterDeviceManager_Changed: {0}", externalChange);

            // begin select device
            this.SelectDeviceFromPluggedListAction();
        }

        /// <summary>
        /// Reports whether ExtractVersionDefinitions registered at least one library. It is false
        /// when the lookup table did not load.
        /// </summary>
        internal bool ConfigureLoadedLibraries()
        {

            if (this.libraryNames.Count > 0)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Only enables change handling and does not scan, unlike SetActive(true), which scans
        /// first.
        /// </summary>
        internal void Start()
        {
            this.logger.Log(TraceLevel.Info, "Start");
            this.started = true;
        }

        /// <summary>
        /// No-op when the requested state equals started. On resume the scan runs while started is
        /// still false, so a CheckDevices request raised during that scan is not forwarded. Only
        /// afterwards is started set.
        /// </summary>
        internal void SetActive(bool active)
        {
            if (this.started == active)
            {
                this.logger.Log(TraceLevel.Info, "SetActive: already set {0}", active.ToString());
                return;
            }

            if (active)
            {
                this.logger.Log(TraceLevel.Info, "Resume");
                // fire action for real select device search
                LockedCallSelectDeviceFromPluggedList();
                this.started = true;
                return;
            }
            
            this.logger.Log(TraceLevel.Info, "Pause");
            this.started = false;
        }

        /// <summary>
        /// Unlike SetActive, this sets started unconditionally and performs no scan. It only pauses
        /// or resumes the library in mobileDeviceAccessProviders.
        /// </summary>
        internal void SetSdkWorking(bool work)
        {
            this.logger.Log(TraceLevel.Info, "SetSdkWorking {0}", work.ToString());
            this.started = work;

            if (work)
            {
                this.mobileDeviceAccessProviders.ResumeLibrary();
            }
            else
            {
                this.mobileDeviceAccessProviders.PauseLibrary();
            }
        }

        internal void SetDefaultLibrary()
        {
            this.providerSelector.SetDefaultLibrary();
        }

        #endregion // Public methods

        #region Private methods

        /// <summary>
        /// Each registry-value entry name is either "Library&lt;name&gt;" or a plain name, and its
        /// content has the form "HKLM\&lt;subkey&gt;:&lt;valueName&gt;". Example: name "LibraryAbc"
        /// with content "HKLM\Software\Abc:Ver", whose value is "2.1". If
        /// AddLibraryAtStartup("Abc") returns true, this stores libraryNames["Abc"] = 2.1 and
        /// versionDefinitions["LibraryAbc"] = 2.1. A failing step skips only that entry.
        /// </summary>
        private void ExtractVersionDefinitions()
        {
            List<IL0DeviceLookupTableVersionDefinition> versionDefinitionList =
                new List<IL0DeviceLookupTableVersionDefinition>();

            this.deviceLookupTable.GetLibraryAndDriverVersionDefinitions(versionDefinitionList);
            IL0DeviceLookupTableRegistryValue registryValueVersionDefinition;

            foreach (IL0DeviceLookupTableVersionDefinition versionDefinition in versionDefinitionList)
            {
                // Entries of other definition types are skipped.
                registryValueVersionDefinition = versionDefinition as IL0DeviceLookupTableRegistryValue;

                if (registryValueVersionDefinition != null)
                {
                    try
                    {
                        string versionName = registryValueVersionDefinition.Name;
                        string versionContent = registryValueVersionDefinition.Content;

                        if (string.IsNullOrEmpty(versionName) ||
                            string.IsNullOrEmpty(versionContent))
                        {
                            continue;
                        }

                        bool isLibrary = false;
                        string libraryName = null;
                        if (versionName.StartsWith("Library"))
                        {
                            isLibrary = true;
                            // Removes the 7-character "Library" prefix. An entry named just
                            // "Library" leaves an empty name and is skipped.
                            libraryName = versionName.Substring(7);
                            if (string.IsNullOrEmpty(libraryName))
                            {
                                continue;
                            }
                        }

                        // Exactly one colon is required; content with none or with several colons
                        // is skipped.
                        string[] contentParts = versionContent.Split(':');
                        if (contentParts.Length != 2)
                        {
                            continue;
                        }

                        string parameterName = contentParts[1];
                        if (string.IsNullOrEmpty(parameterName))
                        {
                            continue;
                        }

                        Microsoft.Win32.RegistryKey keyHandle = null;
                        string keyName = contentParts[0];
                        // Only HKEY_LOCAL_MACHINE paths are read. The 5-character "HKLM\" prefix
                        // is stripped next to get the subkey path.
                        if (!keyName.StartsWith(@"HKLM\"))
                        {
                            continue;
                        }

                        keyHandle = Microsoft.Win32.Registry.LocalMachine;
                        keyName = keyName.Remove(0, 5);

                        Microsoft.Win32.RegistryKey openKey = keyHandle.OpenSubKey(keyName);
                        if (openKey == null)
                        {
                            continue;
                        }

                        // Only string registry values are used. A value of another type becomes
                        // null, and the entry is skipped.
                        string versionValue = openKey.GetValue(parameterName) as string;
                        if (string.IsNullOrEmpty(versionValue))
                        {
                            continue;
                        }

                        // A string that is not a valid version makes this throw. The catch below
                        // logs it, and the loop moves on to the next entry.
                        Version parsedVersion = new Version(versionValue);

                        if (isLibrary)
                        {
                            // A library the providers refuse is left out of versionDefinitions as
                            // well, not only out of libraryNames.
                            bool added = this.mobileDeviceAccessProviders.AddLibraryAtStartup(libraryName);
                            if (!added)
                            {
                                continue;
                            }
                            this.libraryNames[libraryName] = parsedVersion;
                        }

                        // Indexer assignment, so a repeated name overwrites the earlier version
                        // instead of throwing.
                        this.versionDefinitions[versionName] = parsedVersion;
                    }
                    catch (Exception ex)
                    {
                        this.logger.Log(TraceLevel.Error, ex);
                    }
                }
            }
        }


        /// <summary>
        /// Calls the SelectDeviceFromPluggedList method while holding the device info lock
        /// </summary>
        private void LockedCallSelectDeviceFromPluggedList()
        {
            // Shares the lock with CheckPluggedDevices and SelectDeviceLoop, so scans never
            // overlap.
            lock (this.deviceInfoLock)
            {
                this.SelectDeviceFromPluggedList();
            }
        }

        /// <summary>
        /// This spontaneous call to the SelectDeviceFromPluggedList must be in the same thread context (wait for thread)
        /// When the previous thread was running a different var SelectDeviceFromPluggedListAction has been set as SelectDeviceFromPluggedListAction
        /// </summary>
        private void SelectDeviceFromPluggedList()
        {
            // Reset first so HasPluggedDevice reflects only this scan. An early return below
            // leaves it false.
            this.providerSelector.HasPluggedDeviceAndProvider = false;

            string functionSig = "SelectDevice: ";
            this.logger.Log(TraceLevel.Verbose, functionSig + "enter;");

            // Every caller holds deviceInfoLock. Without a profile, WAN settings or WAN device
            // list, nothing is scanned.
            if (MisaliaSettings.Profile == null ||
                MisaliaSettings.Profile.Wans == null ||
                MisaliaSettings.Profile.Wans.WanDeviceList == null)
            {
                this.logger.Log(TraceLevel.Error, functionSig + "exit => No Profile or Wans;");
                return;
            }

            // retrieve a list of connected composite devices, check each of them and choose the most 
            // appropriate
            List<IL1CompositeDevice>  compDevList = new List<IL1CompositeDevice>();
            // A fresh list for each scan, filled by the master device manager with the composite
            // devices it currently knows.
            this.masterDeviceManager.GetCompositeDevices(compDevList);

            this.providerSelector.SelectDeviceFromPluggedList(compDevList);
        }

        private void WansPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only the UpdateIndices property triggers a rescan, and it is not gated by started.
            // The rescan runs on another thread through the delegate's BeginInvoke, so the
            // notifier is not blocked.
            if (e.PropertyName != "UpdateIndices") return;
            Action action = CheckPluggedDevices;
            action.BeginInvoke(null, null);
        }


        /// <summary>
        /// Checks all plugged devices. Intended to be called when a new device is added to the config list via the main menu
        /// </summary>
        internal void CheckPluggedDevices()
        {
            // Exceptions are caught and logged here, which also covers the asynchronous call
            // started by WansPropertyChanged.
            try
            {
                lock (this.deviceInfoLock)
                {
                    this.SelectDeviceFromPluggedList();
                }
            }
            catch (Exception ex) { this.logger.Log(TraceLevel.Error, ex); }
        }


        #endregion // Private methods

        #region Check Devices in a loop

        /// <summary>
        /// Start a thread detached from threadpool, because we want to wait until it is finished
        /// Check devices in a loop 
        /// </summary>
        internal void CheckPluggedDevicesInaLoop()
        {
            // Reset before the thread starts so its WaitOne blocks. Join then holds the caller
            // until the loop ends, which can take the 100-second timeout plus scan time.
            this.checkWaitHandle.Reset();

            Thread th = new Thread(this.SelectDeviceLoop);
            th.Name = "FrstRnChkDv";
            th.Start();
            th.Join(); 

        }

        /// <summary>
        /// Check devices in a loop 
        /// Direct call of the protected select device 
        /// </summary>
        private void SelectDeviceLoop()
        {
            // While the first scan runs and during the wait, the action points to
            // ReleaseCheckPluggedDeviceThread, so a device change wakes this thread. If the first
            // scan finds a device, the normal action is restored at once. Otherwise the thread
            // waits, rescans, restores the action, and sets the default library if still nothing
            // is plugged.
            using (Tracer tracer = new Tracer())
            {
                try
                {
                    // first scan
                    lock (this.deviceInfoLock)
                    {
                        this.SelectDeviceFromPluggedListAction = this.ReleaseCheckPluggedDeviceThread;
                        this.SelectDeviceFromPluggedList();
                    }

                    // value of hasPlugged can be changed from the SelectDeviceFromPluggedList method
                    if (this.HasPluggedDevice)
                    {
                        // option found, return to normal working
                        this.SelectDeviceFromPluggedListAction = this.LockedCallSelectDeviceFromPluggedList;
                        return;
                    }

                    // Returns when a device change calls ReleaseCheckPluggedDeviceThread or after
                    // 100 seconds. The timeout log line below is written in both cases.
                    this.checkWaitHandle.WaitOne(CheckDeviceLoopTimeoutInMsec, false);

                    // timeout in the loop, begin with default action
                    this.logger.Log(TraceLevel.Info, "SelectDeviceLoop thread timeout");

                    lock (this.deviceInfoLock)
                    {
                        this.SelectDeviceFromPluggedList();

                        this.SelectDeviceFromPluggedListAction = this.LockedCallSelectDeviceFromPluggedList;

                        // The result of this second scan decides the fallback: SetDefaultLibrary
                        // runs only when no plugged device with a provider was found.
                        if (!this.HasPluggedDevice)
                        {
                            this.SetDefaultLibrary();
                        }
                    }
                }
                catch (Exception ex)
                {
                    tracer.WriteTraceLine(ex);
                }
            }
        }


        /// <summary>
        /// Takes deviceInfoLock only to wait until any running scan has released it, then signals
        /// the startup loop to continue.
        /// </summary>
        private void ReleaseCheckPluggedDeviceThread()
        {
            lock (this.deviceInfoLock)
            {
                this.logger.Log(TraceLevel.Info, "Got SelectDevice lock. Going to release FrstRnChkDv thread");
            }

            this.checkWaitHandle.Set();
        }

        #endregion // Check Devices in a loop

        #region Public properties

        /// <summary>
        /// Passes through the ProviderSelector's indicator.
        /// </summary>
        public string DeviceAccessConnectivityIndicator
        {
            get { return this.providerSelector.DeviceAccessConnectivityIndicator; }
        }

        #endregion // Public properties
    }
}
