/*
 * Chooses the access library for the best plugged device and switches the providers to it.
 * UserPrioritizedDevices prepares the profile's WAN devices. The analyzer, which exists only when
 * a lookup table was given, then picks the current candidate. Its library is stored in
 * deviceProviderTable and compared with the providers' current library. A differing library is
 * made current and saved to the user registry value "DeviceAccess". It is then either started or,
 * when a restart is needed, announced through RestartRequired. SetDefaultLibrary picks a startup
 * library from the saved value when none is current.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

using Microsoft.Win32;

using Galrotro.Base.Contracts;
using Galrotro.Base.Factory;
using Galrotro.Data;
using Galrotro.DataAccessor.Customization;
using Galrotro.DeviceAccess.Contracts;
using Galrotro.LogEngine;
using Galrotro.Common;
using Galrotro.Core.Contracts;

using Action = Galrotro.Base.Contracts.Action;

namespace Galrotro.Core.Internals.ProviderSelection
{
    /// <summary>
    /// Hot spot auto selection manager
    /// handles a list of provider names, will invoke start of current library when switching to a new provider
    /// </summary>
    internal class ProviderSelector
    {
        private const string DeviceAccessRegistryValue = "DeviceAccess";
        private const string QuickstartsdkString = "quickstartsdk";
        private readonly Logger logger;
        private readonly IMobileDeviceAccessProviders mobileDeviceAccessProviders;
        /// <summary>
        /// Stays null when no lookup table was passed, and every selection then ends before a
        /// candidate is chosen.
        /// </summary>
        private readonly PluggedDeviceAnalyzer deviceAnalyzer;
        private readonly UserPrioritizedDevices userPrioritizedDevices;

        // <deviceId, accessprovider name>
        // will be filled while analyzing the plugged devices;
        // used later to select the best fitting provider for the best suiting device;
        private readonly Dictionary<string, string> deviceProviderTable;
        /// <summary>
        /// The same dictionary instance the caller fills from the registry; it supplies the version
        /// shown in DeviceAccessConnectivityIndicator.
        /// </summary>
        private readonly Dictionary<string, Version> libraryNames;

        /// <summary>
        /// Written by both this class and MobileDeviceSelector; true only after a provider was
        /// found for the current candidate.
        /// </summary>
        internal bool HasPluggedDeviceAndProvider { get; set; }

        internal string DeviceAccessConnectivityIndicator
        {
            // Gives the current library name with its version when one is known; for example
            // library "abc" with version 1.2.3 gives "abc V1.2.3", and no current library gives an
            // empty string.
            get
            {
                string name = string.Empty;
                string current = mobileDeviceAccessProviders.CurrentLibrary;
                if (!string.IsNullOrEmpty(current))
                {
                    name = current;
                    Version version;
                    bool hasVersion = libraryNames.TryGetValue(name, out version);
                    if (hasVersion)
                    {
                        name = name + " V" + version;
                    }
                }

                return name;
            }
        }

        internal event Action CheckDevices;

        internal event Action RestartRequired;


        internal ProviderSelector(
            IMobileDeviceAccessProviders mobileDeviceAccessProviders,
            IMbVisibility mbVisibility,
            Dictionary<string, Version> libraryNames,
            Dictionary<string, Version> versionDefinitions,
            IL0DeviceLookupTableInProcess deviceLookupTable
        )
        {
            if (mobileDeviceAccessProviders == null)
            {
                throw new ArgumentNullException("mobileDeviceAccessProviders");
            }

            if (mbVisibility == null)
            {
                throw new ArgumentNullException("mbVisibility");
            }

            logger = LoggerProvider.GetKnownLogger(KnownLoggerType.BusinessLogic, "MDS");

            this.libraryNames = libraryNames;
            this.mobileDeviceAccessProviders = mobileDeviceAccessProviders;
            deviceProviderTable = new Dictionary<string, string>();

            userPrioritizedDevices = new UserPrioritizedDevices(mbVisibility);

            if (deviceLookupTable != null)
            {
                deviceAnalyzer = new PluggedDeviceAnalyzer(userPrioritizedDevices, libraryNames, versionDefinitions, deviceLookupTable);
            }
        }

        internal void SetDefaultLibrary()
        {
            if (!string.IsNullOrEmpty(mobileDeviceAccessProviders.CurrentLibrary))
            {
                logger.Log(TraceLevel.Info, "SetDefaultLibrary aborted, already set: {0}", mobileDeviceAccessProviders.CurrentLibrary);
                return;
            }

            // Read before the registry write so that the restart check below compares the product
            // type with the library actually chosen.
            bool isQuickStart = EnvironmentData.GetInstance().Product.IsQuickStart;

            logger.Log(TraceLevel.Info, "SetDefaultLibrary...");

            string lastLibrary = RegistryData.ReadVfUser(DeviceAccessRegistryValue, false);

            mobileDeviceAccessProviders.SetDefaultLibraryAtStartup(lastLibrary);

            string library = mobileDeviceAccessProviders.CurrentLibrary;

            if (string.IsNullOrEmpty(library))
            {
                // The literal "None" is saved when the providers chose no library.
                library = "None";
            }

            RegistryData.WriteVfUser(DeviceAccessRegistryValue, library);

            logger.Log(TraceLevel.Info, "Using DeviceAccess:" + DeviceAccessConnectivityIndicator);

            bool currentIsQuickstartsdk = library.Equals(QuickstartsdkString, StringComparison.OrdinalIgnoreCase);

            // A restart is required exactly when the product type and the library disagree:
            // IsQuickStart true with library "None" gives true XOR false, so a restart;
            // IsQuickStart false with "quickstartsdk" gives the same.
            bool restartRequired = isQuickStart ^ currentIsQuickstartsdk;
            if (restartRequired)
            {
                logger.Log(TraceLevel.Info, "restartRequired!");
                if (RestartRequired != null)
                {
                    RestartRequired();
                }
            }
        }

        internal void SelectDeviceFromPluggedList(List<IL1CompositeDevice> devices)
        {
            string logString = "SelectDeviceFromPluggedList ";

            HasPluggedDeviceAndProvider = false;

            bool havePluggedDevices = devices.Count > 0;
            // Tells the device list whether any composite device is plugged at all, before it is
            // read below.
            userPrioritizedDevices.GetAndPrepareWanDevices(havePluggedDevices);

            if (userPrioritizedDevices.WanDevices == null)
            {
                // No WAN devices at all; go on with no mobile device
                logger.Log(TraceLevel.Verbose, logString + "exit => No mobile device;");
                return;
            }

            if (deviceAnalyzer == null)
            {
                logger.Log(TraceLevel.Error, logString + "exit => error: No LookUpTable!");
                return;
            }

            WanDevice currentCandidate = deviceAnalyzer.DetermineCurrentCandidate(devices);
            if (currentCandidate == null)
            {
                logger.Log(TraceLevel.Warning, logString + "exit => No current mobile device candidate found!");
                return;
            }

            // The candidate is marked current and its library recorded before the provider choice,
            // so the mark stays even when no provider is found.
            currentCandidate.IsCurrent = true;

            // Stores the candidate's library under its device id, so the lookup in
            // SelectProviderLibrary returns this same value.
            UpdateProviderTable(currentCandidate.DeviceId, currentCandidate.LibraryName);

            HasPluggedDeviceAndProvider = SelectProviderLibrary(currentCandidate, logString);
            if (HasPluggedDeviceAndProvider)
            {
                // Publish the device model of the current device
                Publisher.Publish(Hotspot.DeviceModel, currentCandidate.Model, currentCandidate.Model);
            }
        }

        private bool SelectProviderLibrary(WanDevice currentCandidate, string logString)
        {
            using (new Tracer())
            {
                string dal;
                string deviceId = currentCandidate.DeviceId;
                // The lookup can yield null or empty, which is why the candidate's own LibraryName
                // is tried next.
                deviceProviderTable.TryGetValue(deviceId, out dal);

                // handle non-existing DAL indications
                if (string.IsNullOrEmpty(dal) && !string.IsNullOrEmpty(currentCandidate.LibraryName))
                {
                    dal = currentCandidate.LibraryName;
                }

                if (string.IsNullOrEmpty(dal))
                {
                    logger.Log(TraceLevel.Warning, logString + "exit => No Provider for Current device!;hwId=" + deviceId);
                    return false;
                }

                logger.Log(TraceLevel.Info, logString + "New Current device: {0}", currentCandidate);
                logger.Log(TraceLevel.Info, logString + "New ProviderName:" + dal);

                string previousLibrary = mobileDeviceAccessProviders.CurrentLibrary;
                // The same library as before keeps the running connection and only asks for a
                // device check, with no start and no restart check.
                if (!string.IsNullOrEmpty(previousLibrary) && previousLibrary == dal)
                {
                    // same provider as before; no re-init necessary; current connection stays;

                    if (CheckDevices != null)
                    {
                        CheckDevices();
                    }

                    logger.Log(TraceLevel.Info, logString + "exit => Already the right provider: {0}", dal);
                    return true;
                }

                // --- current and new library are different
                bool isQuickStart = EnvironmentData.GetInstance().Product.IsQuickStart;
                // The new library is made current and saved before the restart check, so a restart
                // already finds the new library stored.
                mobileDeviceAccessProviders.SetCurrentLibrary(dal);

                RegistryData.WriteVfUser(DeviceAccessRegistryValue, dal);
                logger.Log(TraceLevel.Info, "Using DeviceAccess:" + DeviceAccessConnectivityIndicator);

                bool currentIsQuickstartsdk = dal.Equals(QuickstartsdkString, StringComparison.OrdinalIgnoreCase);

                // The same XOR rule as in SetDefaultLibrary; when a restart is required the
                // library is not started here.
                bool restartRequired = isQuickStart ^ currentIsQuickstartsdk;
                if (restartRequired)
                {
                    logger.Log(TraceLevel.Info, logString + "restartRequired!");
                    if (RestartRequired != null)
                    {
                        RestartRequired();
                    }
                }
                else
                {
                    mobileDeviceAccessProviders.StartCurrentLibrary();
                }

                logger.Log(TraceLevel.Info, logString + "exit =>");
                // Returns true both when the library was started and when a restart was requested.
                return true;
            }
        }

        private void UpdateProviderTable(string deviceId, string libraryName)
        {
            string current;
            deviceProviderTable.TryGetValue(deviceId, out current);
            // Skips the write and the log when the stored library is unchanged; a null or empty
            // libraryName is still written.
            if (!string.IsNullOrEmpty(current) && current == libraryName)
            {
                return;
            }

            deviceProviderTable[deviceId] = libraryName;
            logger.Log(TraceLevel.Info, "UpdateProviderTable: id={0}, provider={1}", deviceId, libraryName);
        }
    }
}
