/*
 * Chooses and activates the device access library for the current mobile device. SetDefaultLibrary
 * applies the library saved in the registry when none is set yet. SelectDeviceFromPluggedList
 * prepares the WAN list and asks PluggedDeviceAnalyzer for the current candidate. It records the
 * candidate's library per device id and then switches providers through SelectProviderLibrary. A
 * switch writes the new name to the registry and either starts the library or raises
 * RestartRequired when the QuickStart kind of the product and of the library differ. CheckDevices
 * is raised instead when the right library is already active.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Galrotro.Base.Contracts;
using Galrotro.Core.Contracts;
using Galrotro.Data;
using Galrotro.DataAccessor;
using Galrotro.DeviceAccess.Contracts;
using Galrotro.LogEngine;

namespace Galrotro.BusinessLogic.ProviderSelection
{
    /// <summary>
    /// 1) Set Library default
    /// 2) Analyze Plugg-in device
    /// 3) Analyze current Visibility data of default device
    /// 4) Library is selected
    /// 
    /// Special cases
    /// Read from Data/Current information and set
    /// Just Plugged event for information only, then exit
    /// Just Libarary change event, set information + update Data
    /// 
    /// Main Connection
    /// We select the plugged device based on the plugged device.
    /// As soon as we have selected the library
    /// the connection manager is informed about that.
    /// So the alarm information send to the connection manager
    /// has the wrong comport information. 
    /// </summary>
    public class ProviderSelector
    {
        private const string DeviceAccessRegistryValue = "DeviceAccess";
        private const string QuickstartsdkString = "quickstartsdk";

        private readonly Logger logger;
        private readonly IMobileDeviceAccessProviders mobileDeviceAccessProviders;
        private readonly PluggedDeviceAnalyzer deviceAnalyzer;
        private readonly UserPrioritizedDevices userPrioritizedDevices;
        /// <summary>
        /// Maps a device id to the library name last recorded for it, for the lifetime of this
        /// instance.
        /// </summary>
        private readonly Dictionary<string, string> deviceProviderTable;
        private readonly Dictionary<string, Version> libraryNames;

        /// <summary>
        /// Cleared at the start of every SelectDeviceFromPluggedList call and set true only when a
        /// provider library was selected.
        /// </summary>
        internal bool HasPluggedDeviceAndProvider { get; set; }



        /// <summary>
        /// Yields the current library name plus " V" and its version when libraryNames lists it,
        /// e.g. "mbnsdk" with 1.2 gives "mbnsdk V1.2". It yields an empty string when no library is
        /// set.
        /// </summary>
        internal string DeviceAccessConnectivityIndicator
        {
            get
            {
                string name = string.Empty;
                string currentLibrary = this.mobileDeviceAccessProviders.CurrentLibrary;
                if (!string.IsNullOrEmpty(currentLibrary))
                {
                    name = currentLibrary;

                    Version version;
                    bool bExist = this.libraryNames.TryGetValue(name, out version);
                    if (bExist)
                    {
                        name = name + " V" + version;
                    }
                }
                return name;
            }
        }



        internal event Galrotro.Base.Contracts.Action CheckDevices;

        internal event Galrotro.Base.Contracts.Action RestartRequired;



        /// <summary>
        /// deviceLookupTable may be null; then no analyzer is created and
        /// SelectDeviceFromPluggedList stops before analysis.
        /// </summary>
        internal ProviderSelector(IMobileDeviceAccessProviders mobileDeviceAccessProviders, IMbVisibility mbVisibility, Dictionary<string, Version> libraryNames, Dictionary<string, Version> versionDefinitions, IL0DeviceLookupTableInProcess deviceLookupTable)
        {
            if (mobileDeviceAccessProviders == null)
                throw new ArgumentNullException("mobileDeviceAccessProviders");

            if (mbVisibility == null)
                throw new ArgumentNullException("mbVisibility");

            logger = LoggerProvider.GetKnownLogger(KnownLoggerType.BusinessLogic, "MDS");
            this.libraryNames = libraryNames;
            this.mobileDeviceAccessProviders = mobileDeviceAccessProviders;
            this.deviceProviderTable = new Dictionary<string, string>();

            userPrioritizedDevices = new UserPrioritizedDevices(mbVisibility);

            // in case of Mbn the lookup table is null
            if (deviceLookupTable != null)
            {
                deviceAnalyzer = new PluggedDeviceAnalyzer(userPrioritizedDevices, libraryNames, versionDefinitions, deviceLookupTable);
            }
        }


        /// <summary>
        /// Does nothing when a library is already set. Otherwise it passes the name last saved in
        /// the registry to the providers and saves the resulting choice back, or "None" when
        /// nothing was chosen.
        /// </summary>
        internal void SetDefaultLibrary()
        {
            if (!string.IsNullOrEmpty(mobileDeviceAccessProviders.CurrentLibrary))
            {
                logger.Log(TraceLevel.Info, "SetDefaultLibrary aborted, already set: {0}", mobileDeviceAccessProviders.CurrentLibrary);
                return;
            }

            logger.Log(TraceLevel.Info, "SetDefaultLibrary...");
            string lastSelectedLibraryName = RegistryData.ReadVfUser(DeviceAccessRegistryValue, false);

            this.mobileDeviceAccessProviders.SetDefaultLibraryAtStartup(lastSelectedLibraryName);
            string currentLibrary = this.mobileDeviceAccessProviders.CurrentLibrary;
            if (string.IsNullOrEmpty(currentLibrary))
                currentLibrary = "None";
            RegistryData.WriteVfUser(DeviceAccessRegistryValue, currentLibrary);

            logger.Log(TraceLevel.Info, "Using DeviceAccess:" + DeviceAccessConnectivityIndicator);
        }

        /// <summary>
        /// Produce UserPriorityList from WATCHER Notification
        /// </summary>
        /// <param name="devices"></param>
        internal void SelectDeviceFromPluggedList(List<IL1CompositeDevice> devices)
        {
            string logString = "SelectDeviceFromPluggedList ";

            this.HasPluggedDeviceAndProvider = false;
            // An empty list still prepares the WAN devices, only with the flag false.
            bool deviceInfoPresent = devices.Count > 0;
            this.userPrioritizedDevices.GetAndPrepareWanDevices(deviceInfoPresent);
            if (this.userPrioritizedDevices.WanDevices == null)
            {
                logger.Log(TraceLevel.Verbose, logString + "exit => No mobile device;");
                return;
            }

            // The analyzer is null only when the constructor received no lookup table.
            if (this.deviceAnalyzer == null)
            {
                logger.Log(TraceLevel.Error, logString + "exit => error: No LookUpTable!");
                return;
            }

            WanDevice currentCandidate = this.deviceAnalyzer.DetermineCurrentCandidate(devices);
            if (currentCandidate == null)
            {
                logger.Log(TraceLevel.Warning, logString + "exit => No current mobile device candidate found!");
                return;
            }

            // Extra safety, if Wan not in List.
            currentCandidate.IsCurrent = true;

            // The candidate's library is recorded before selection because SelectProviderLibrary
            // reads the table first.
            this.UpdateProviderTable(currentCandidate.DeviceId, currentCandidate.LibraryName);
            this.HasPluggedDeviceAndProvider = this.SelectProviderLibrary(currentCandidate, logString);
            if (this.HasPluggedDeviceAndProvider)
            {
                Customization.Publisher.Publish(Hotspot.NewHotspot, currentCandidate.Model, currentCandidate.Model);
            }

        }



        /// <summary>
        /// Uses the library recorded for the device, else the candidate's own LibraryName, and
        /// returns false when neither exists. Returns true both when that library is already
        /// current and after switching to it.
        /// </summary>
        private bool SelectProviderLibrary(WanDevice currentCandidate, string logString)
        {
            using (new Tracer())
            {
                string naturalLibraryName = null;
                this.deviceProviderTable.TryGetValue(currentCandidate.DeviceId, out naturalLibraryName);
                if (string.IsNullOrEmpty(naturalLibraryName) && !string.IsNullOrEmpty(currentCandidate.LibraryName))
                {
                    naturalLibraryName = currentCandidate.LibraryName;
                }

                if (string.IsNullOrEmpty(naturalLibraryName))
                {
                    logger.Log(TraceLevel.Warning, logString + "exit => No Provider for Current device!;hwId=" + currentCandidate.DeviceId);
                    return false;
                }

                logger.Log(TraceLevel.Info, logString + "New Current device: {0}", currentCandidate);
                logger.Log(TraceLevel.Info, logString + "New ProviderName:" + naturalLibraryName);

                string currentLibrary = this.mobileDeviceAccessProviders.CurrentLibrary;
                if (!string.IsNullOrEmpty(currentLibrary) && currentLibrary.Equals(naturalLibraryName))
                {
                    // Just update UI (if user configured all other settings ok) to indicate device is inserted
                    if (this.CheckDevices != null)
                        this.CheckDevices();
                    logger.Log(TraceLevel.Info, logString + "exit => Already the right provider: {0}", naturalLibraryName);
                    return true; // return ok
                }

                bool isQuickStart = EnvironmentData.GetInstance().Product.IsQuickStart;
                this.mobileDeviceAccessProviders.SetCurrentLibrary(naturalLibraryName);
                RegistryData.WriteVfUser(DeviceAccessRegistryValue, naturalLibraryName);
                logger.Log(TraceLevel.Info, "Using DeviceAccess:" + DeviceAccessConnectivityIndicator);

                bool isQuickstart = naturalLibraryName.Equals(QuickstartsdkString, StringComparison.OrdinalIgnoreCase);
                // Exclusive or: a restart is needed when the product is QuickStart but the new
                // library is not quickstartsdk, or the reverse. A non-QuickStart product with
                // "QuickStartSDK" gives true. isQuickStart describes the product and isQuickstart
                // the library.
                bool restartRequired = (isQuickStart ^ isQuickstart);
                if (restartRequired)
                {
                    logger.Log(TraceLevel.Info, logString + "restartRequired!");
                    if (this.RestartRequired != null)
                        this.RestartRequired();
                }
                else
                {
                    //start already existing current library
                    this.mobileDeviceAccessProviders.StartCurrentLibrary();
                }

                logger.Log(TraceLevel.Info, logString + "exit =>");
                return true;
            }
        }

        ///<summary>
        ///This funciton is for populating the device provider list and calculating the provider.
        ///</summary>
        private void UpdateProviderTable(string deviceId, string libraryName)
        {
            // The entry is overwritten only when the recorded name differs from the new one.
            string lastLibraryNameForDeviceId = null;
            deviceProviderTable.TryGetValue(deviceId, out lastLibraryNameForDeviceId);
            if (!string.IsNullOrEmpty(lastLibraryNameForDeviceId) && lastLibraryNameForDeviceId.Equals(libraryName))
                return;

            deviceProviderTable[deviceId] = libraryName;
            logger.Log(TraceLevel.Info, "UpdateProviderTable: id={0}, provider={1}", deviceId, libraryName);
        }

    }
}
