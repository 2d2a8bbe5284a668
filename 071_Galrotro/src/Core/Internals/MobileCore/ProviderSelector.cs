/*
 * Tracks which JALNETIA library drives mobile devices and switches libraries at runtime. At
 * startup, SetDefaultLibrary takes the library named in the registry, or the container's first
 * one, records it without attaching and writes its name back. At runtime,
 * SelectDeviceFromPluggedList picks a current device candidate and notes its suggested library per
 * hardware id. SelectProviderLibrary then either reports that library as already active or stops
 * the SDK, detaches, attaches the new manager and records it. When the chosen library's quickstart
 * status differs from the product's, RestartRequired is raised instead of starting the SDK.
 * Library fields change under sdkDependentFactoryLock, and managers are cached per library name.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

using Galrotro.Base.Contracts;
using Galrotro.Data;
using Galrotro.DeviceAccess.Contracts;
using Galrotro.LogEngine;
using Galrotro.Platform;

namespace Galrotro.Core.Internals.MobileCore
{
    /// <summary>
    /// Chooses the JALNETIA library for the current device and switches, starts or stops it, or asks
    /// for a restart when the library and product type do not match.
    /// </summary>
    internal class ProviderSelector
    {
        /// <summary>
        /// Registry value read at startup and written back after each successful selection.
        /// </summary>
        private const string DeviceAccessRegistryValue = "DeviceAccess";
        /// <summary>
        /// Compared case-insensitively with the chosen library name to decide whether that library
        /// is the quickstart SDK.
        /// </summary>
        private const string QuickstartsdkString = "quickstartsdk";

        private readonly Logger logger;

        /// <summary>
        /// Maps a device hardware id to the library name last reported for it; UpdateProviderTable
        /// writes it and SelectProviderLibrary reads it.
        /// </summary>
        private readonly Dictionary<string, string> deviceProviderTable;
        private readonly MobileCore parent;

        /// <summary>
        /// Guards currentLibrary, CurrentLibraryName and CurrentLibraryVersion, and serializes SDK
        /// start, stop and switch.
        /// </summary>
        private readonly object sdkDependentFactoryLock;
        /// <summary>
        /// Managers cached by library name, so switching back to a library reuses its manager
        /// instead of asking mobileDeviceAccess for a new one.
        /// </summary>
        private readonly Dictionary<string, JalnetiaManagerInfo> jalnetiaManagers;
        /// <summary>
        /// Becomes true after the one-time attach in PrepareSdkBeforeFirstStart; read and written
        /// only under firstSdkAttachedLock.
        /// </summary>
        private bool firstSdkAttached;
        private readonly object firstSdkAttachedLock;
        /// <summary>
        /// Library record that PrepareSdkBeforeFirstStart attaches; it is null when no library info
        /// was found.
        /// </summary>
        private JalnetiaLibraryInfo currentLibrary;

        /// <summary>
        /// Reset to false at the start of each selection and set true only when a library was found
        /// and set.
        /// </summary>
        internal bool HasPluggedDeviceAndProvider { get; set; }

        internal string CurrentLibraryName { get; private set; }

        internal string CurrentLibraryVersion { get; private set; }

        internal event Action<string> CurrentLibraryChanged;

        internal event MisaliaAction CheckDevices;

        internal event MisaliaAction RestartRequired;

        /// <summary>
        /// Sets the initial SDK (without checking for connected devices).
        /// </summary>
        internal void SetDefaultLibrary()
        {
            // A name already set, at startup or by a runtime switch, is kept, so repeated calls do
            // nothing.
            if (!string.IsNullOrEmpty(CurrentLibraryName))
            {
                logger.Log(TraceLevel.Info, "SetDefaultLibrary aborted, already set: {0}", CurrentLibraryName);
                return;
            }

            var product = parent.environment.Product;
            var restartProduct = product.IsQuickStart;

            logger.Log(TraceLevel.Info, "SetDefaultLibrary...");

            var libraryName = RegistryData.ReadMisaliaRegistry(
                RegistryData.Where.CuPre, DeviceAccessRegistryValue, false);
            SetDefaultLibraryAtStartup(libraryName);
            var libraryNameToWrite = CurrentLibraryName;
            if (string.IsNullOrEmpty(libraryNameToWrite))
            {
                libraryNameToWrite = "None";    // to avoid assuming QSDK if CurrentLibraryName has been set to null in the function above.
            }
            RegistryData.WriteVfUser(DeviceAccessRegistryValue, libraryNameToWrite);

            // The XOR is true exactly when one side is quickstart and the other is not: a
            // quickstart product with any other library, or a non-quickstart product with the
            // quickstartsdk library.
            var restartSdk = libraryNameToWrite.Equals(QuickstartsdkString, StringComparison.OrdinalIgnoreCase);
            var mismatch = restartProduct ^ restartSdk;

            if (mismatch)
            {
                logger.Log(TraceLevel.Info, "restartRequired!");
                var eh = RestartRequired;
                if (eh != null)
                {
                    eh();
                }
            }
        }

        /// <summary>
        /// Sets the default SDK, based on registry value 'DeviceAccess'
        /// </summary>
        /// <param name="libraryName">Name of the JALNETIA SDK to use, not including "JALNETIA-". null/empty to use default SDK.</param>
        private void SetDefaultLibraryAtStartup(string libraryName)
        {
            // For example, when the registry names a library with no matching entry, the first
            // known library is used instead. When the container has none, null is passed on and
            // CurrentLibraryName becomes null.
            var libraryInfo = parent.libraryAndDriverInfoContainer.GetLibraryInfo(libraryName);
            if (libraryInfo == null)
            {
                libraryInfo = parent.libraryAndDriverInfoContainer.GetFirstLibraryInfo();
            }
            SetDefaultLibraryAtStartup2(libraryInfo);
        }

        private void SetDefaultLibraryAtStartup2(JalnetiaLibraryInfo libraryInfo)
        {
            lock (sdkDependentFactoryLock)
            {
                // Only the fields are set here; no manager is attached and the SDK is not started.
                currentLibrary = libraryInfo;

                // only needed internally, because this type of method should be called during initialization (before GetalvoZoDataConnector is called).
                if (currentLibrary == null)
                {
                    CurrentLibraryName = null;
                    CurrentLibraryVersion = null;
                }
                else
                {
                    CurrentLibraryName = currentLibrary.LibraryName;
                    CurrentLibraryVersion = currentLibrary.LibraryVersion;
                }

                logger.Log(TraceLevel.Info, "SetDefaultLibraryAtStartup: current SDK is {0} ({1}).", CurrentLibraryName, CurrentLibraryVersion);
            }
        }

        /// <summary>
        /// Determine device used for connection and set provider for it
        /// </summary>
        internal void SelectDeviceFromPluggedList(List<IL1CompositeDevice> devices)
        {
            // Cleared first so that every early return below leaves it false.
            HasPluggedDeviceAndProvider = false;

            var anyDevices = devices.Count > 0;
            // Prepared even when the list is empty; the flag tells the call whether any devices
            // are plugged in.
            parent.userPrioritizedDevices.GetAndPrepareWanDevices(anyDevices);
            if (parent.userPrioritizedDevices.WanDevices == null)
            {
                logger.Log(TraceLevel.Verbose, "SelectDeviceFromPluggedList exit => No mobile device;");
                return;
            }

            if (parent.deviceAnalyzer == null)
            {
                logger.Log(TraceLevel.Error, "SelectDeviceFromPluggedList exit => error: No LookUpTable!");
                return;
            }

            var currentCandidate = parent.deviceAnalyzer.DetermineCurrentCandidate(devices);
            if (currentCandidate == null)
            {
                parent.userPrioritizedDevices.SetWanDevicesToNotPlugged();
                logger.Log(TraceLevel.Warning, "SelectDeviceFromPluggedList exit => No current mobile device candidate found!");
                return;
            }

            // The candidate is marked current and its Id becomes the core's unique id before its
            // library is chosen.
            currentCandidate.IsCurrent = true;
            parent.sdkAndDeviceCore.UniqueId = currentCandidate.Id;

            // Stores the candidate's suggested library for its hardware id. A null or empty
            // suggestion also replaces an earlier name.
            UpdateProviderTable(currentCandidate.DeviceId, currentCandidate.LibraryName);
            HasPluggedDeviceAndProvider = SelectProviderLibrary(currentCandidate, "SelectDeviceFromPluggedList ");
            if (HasPluggedDeviceAndProvider)
            {
                // Customization is told about the device only when a library was found and set.
                Publisher.NotifyCustomizationAboutDeviceDetected(currentCandidate.Model);
            }
        }

        private bool SelectProviderLibrary(WanDevice currentCandidate, string functionName)
        {
            using (new Tracer())
            {
                string libraryName;
                var hardwareId = currentCandidate.DeviceId;
                // TryGetValue leaves libraryName null when the id has no entry.
                deviceProviderTable.TryGetValue(hardwareId, out libraryName);

                if (string.IsNullOrEmpty(libraryName) && (!string.IsNullOrEmpty(currentCandidate.LibraryName)))
                {
                    // this should only happen for old plug-ins that do not return a suggestedSdk.
                    libraryName = currentCandidate.LibraryName;
                }

                if (string.IsNullOrEmpty(libraryName))
                {
                    logger.Log(TraceLevel.Warning, functionName + "exit => No Provider for Current device!;hwId=" + hardwareId);
                    return false;
                }

                logger.Log(TraceLevel.Info, functionName + "New Current device: {0}", currentCandidate);
                logger.Log(TraceLevel.Info, functionName + "New ProviderName:" + libraryName);

                var current = CurrentLibraryName;
                // When the same library is already active, only CheckDevices is raised; no stop,
                // switch or restart check takes place.
                if (!string.IsNullOrEmpty(current) && (current == libraryName))
                {
                    // Already active provider
                    var eh = CheckDevices;
                    if (eh != null)
                    {
                        eh();
                    }
                    logger.Log(TraceLevel.Info, functionName + "exit => Already the right provider: {0}", libraryName);
                    return true;
                }

                var product = parent.environment.Product;
                var restartProduct = product.IsQuickStart;

                // A name unknown to the container makes SetCurrentLibrary2 throw
                // ArgumentNullException, which is not caught here and leaves this method.
                SetCurrentLibrary(libraryName);
                // A failed attach leaves CurrentLibraryName unchanged, so a differing name means
                // the library could not be used, and the registry keeps its old value.
                if (CurrentLibraryName != libraryName)
                {
                    logger.Log(TraceLevel.Error, functionName + "exit => Provider cannot be used: " + libraryName);
                    return false;
                }
                RegistryData.WriteVfUser(DeviceAccessRegistryValue, libraryName);

                var restartSdk = libraryName.Equals(QuickstartsdkString, StringComparison.OrdinalIgnoreCase);
                // Same quickstart rule as at startup. On a mismatch the new library stays attached
                // but is not started.
                var mismatch = restartProduct ^ restartSdk;

                if (mismatch)
                {
                    logger.Log(TraceLevel.Info, functionName + "restartRequired!");
                    var eh = RestartRequired;
                    if (eh != null)
                    {
                        eh();
                    }
                }
                else
                {
                    StartCurrentLibrary();
                }

                logger.Log(TraceLevel.Info, functionName + "exit =>");

                return true;
            }
        }

        /// <summary>
        /// Sets the current SDK, only to be called in runtime (not startup).
        /// </summary>
        /// <param name="libraryName">Name of the JALNETIA SDK to use, not including "JALNETIA-".</param>
        private void SetCurrentLibrary (string libraryName)
        {
            var libraryInfo = parent.libraryAndDriverInfoContainer.GetLibraryInfo(libraryName);
            SetCurrentLibrary2(libraryInfo);
        }

        /// <summary>
        /// Start working with the other SDK.
        /// </summary>
        /// <param name="libraryInfo">The JALNETIA SDK to start using.</param>
        private bool SetCurrentLibrary2(JalnetiaLibraryInfo libraryInfo)
        {
            // Throws rather than returning false, so an unknown library surfaces as an exception
            // to the selection caller.
            if (libraryInfo == null || string.IsNullOrEmpty(libraryInfo.LibraryName))
            {
                throw new ArgumentNullException("libraryInfo");
            }
            lock (sdkDependentFactoryLock)
            {
                // same SDK?
                if (!string.IsNullOrEmpty(CurrentLibraryName) && CurrentLibraryName == libraryInfo.LibraryName)
                {
                    return true;
                }

                // Called while sdkDependentFactoryLock is held, so StartCurrentLibrary and
                // StopCurrentSdk cannot run during a switch.
                return SwitchLibraryFromJalnetiaToJalnetia(libraryInfo);
            }
        }

        /// <summary>
        /// Switch from JALNETIA SDK to JALNETIA SDK.
        /// </summary>
        /// <param name="libraryInfo">The JALNETIA SDK to switch to.</param>
        private bool SwitchLibraryFromJalnetiaToJalnetia(JalnetiaLibraryInfo libraryInfo)
        {
            // The old SDK is stopped and its manager detached before the new one is attached. Stop
            // errors are only logged, so the switch goes on.
            InternalStopSdk();
            DetachJalnetiaManager();

            var libraryName = libraryInfo.LibraryName;
            var success = GetAndAttachJalnetiaManager(libraryInfo);
            if (!success)
            {
                logger.Log(TraceLevel.Error, "JALNETIA SDK cannot be used: {0}", libraryName);
                return false;
            }

            var libraryVersion = libraryInfo.LibraryVersion;
            logger.Log(TraceLevel.Info, "SwitchLibraryFromJalnetiaToJalnetia: SDK is changed from {0} ({1}) to {2} ({3})", CurrentLibraryName, CurrentLibraryVersion, libraryName, libraryVersion);

            // The fields change only after a successful attach. CurrentLibraryChanged listeners
            // run synchronously on this thread while sdkDependentFactoryLock is still held.
            currentLibrary = libraryInfo;
            CurrentLibraryName = libraryName;
            CurrentLibraryVersion = libraryVersion;
            NotifyAboutCurrentLibraryChanged(CurrentLibraryName);

            return true;
        }

        /// <summary>
        /// Stops the SDK and prepares for another SDK.
        /// </summary>
        private void InternalStopSdk()
        {
            logger.Log(TraceLevel.Info, "Stopping JALNETIA SDK");
            try
            {
                parent.StopSdk();
            }
            catch (Exception e)
            {
                // The exception is logged and swallowed, so callers go on as if the SDK had
                // stopped.
                logger.Log(TraceLevel.Error, e);
            }
        }

        /// <summary>
        /// Detach from JALNETIA Manager.
        /// </summary>
        private void DetachJalnetiaManager()
        {
            parent.mobileDeviceAccess.DetachFromObjects();
        }

        /// <summary>
        /// Notify lisiteners of changed SDK.
        /// </summary>
        private void NotifyAboutCurrentLibraryChanged(string libraryName)
        {
            var eh = CurrentLibraryChanged;
            if (eh != null)
            {
                eh(libraryName);
            }
        }

        /// <summary>
        /// Finds and attaches the requested Jalnetia Manager.
        /// </summary>
        /// <param name="libraryInfo">The SDK to attach</param>
        private bool GetAndAttachJalnetiaManager(JalnetiaLibraryInfo libraryInfo)
        {
            if (libraryInfo == null || string.IsNullOrEmpty(libraryInfo.LibraryName))
            {
                logger.Log(TraceLevel.Error, "empty or null JALNETIA library");
                return false;
            }

            var libraryName = libraryInfo.LibraryName;
            JalnetiaManagerInfo jalnetiaManagerInfo;
            jalnetiaManagers.TryGetValue(libraryName, out jalnetiaManagerInfo);
            if (jalnetiaManagerInfo == null)
            {
                // A manager is created at most once per library name; a null result is not cached,
                // so a later attempt asks again.
                var jalnetiaManager = parent.mobileDeviceAccess.GetJalnetiaManager(libraryInfo.LibraryName, libraryInfo.LibraryNamespace, libraryInfo.LibraryPath);
                if (jalnetiaManager == null)
                {
                    logger.Log(TraceLevel.Error, "no JALNETIA manager {0}", libraryName);
                    return false;
                }

                jalnetiaManagerInfo = new JalnetiaManagerInfo(jalnetiaManager);
                jalnetiaManagers[libraryName] = jalnetiaManagerInfo;
            }

            // Attaches on every call, whether the manager came from the cache or was just created.
            parent.mobileDeviceAccess.AttachToObjects(jalnetiaManagerInfo.Manager);
            return true;
        }

        /// <summary>Start the current SDK.</summary>
        internal void StartCurrentLibrary()
        {
            lock (sdkDependentFactoryLock)
            {
                // With no library chosen, nothing is started.
                if (string.IsNullOrEmpty(CurrentLibraryName))
                {
                    return;
                }

                InternalStartSdk();
            }
        }

        /// <summary>Start the SDK. Only valid to call when the SDK is not already running.</summary>
        private void InternalStartSdk()
        {
            logger.Log(TraceLevel.Info, "Starting JALNETIA SDK");
            try
            {
                // The first start also performs the one-time attach of currentLibrary; later
                // starts skip it.
                PrepareSdkBeforeFirstStart();
                parent.StartSdk();
            }
            catch (Exception e)
            {
                logger.Log(TraceLevel.Error, e);
            }
        }

        /// <summary>Stops the current SDK.</summary>
        internal void StopCurrentSdk()
        {
            lock (sdkDependentFactoryLock)
            {
                InternalStopSdk();
            }
        }

        /// <summary>
        /// The attach here happens only once for the process; after that, switches do their own
        /// attach in SwitchLibraryFromJalnetiaToJalnetia.
        /// </summary>
        internal void PrepareSdkBeforeFirstStart()
        {
            lock (firstSdkAttachedLock)
            {
                if (firstSdkAttached)
                {
                    logger.Log(TraceLevel.Info, "PrepareSdkBeforeFirstStart - already attached");
                    return;
                }

                // The result is not checked, so the flag is set even when currentLibrary is null
                // or its manager is missing, and later starts do not repeat this attach.
                GetAndAttachJalnetiaManager(currentLibrary);

                firstSdkAttached = true;

                logger.Log(TraceLevel.Info, "PrepareSdkBeforeFirstStart - attaching now");
            }
        }

        /// <summary>
        /// Writes only when the stored name differs. For example, an id mapped to "A" and reported
        /// again with "A" is left alone, while "B" or null replaces the entry.
        /// </summary>
        private void UpdateProviderTable(string deviceId, string libraryName)
        {
            string currentName;
            deviceProviderTable.TryGetValue(deviceId, out currentName);
            if (!string.IsNullOrEmpty(currentName) && (currentName == libraryName))
            {
                return;
            }
            deviceProviderTable[deviceId] = libraryName;
            logger.Log(TraceLevel.Info, "UpdateProviderTable: id={0}, provider={1}", deviceId, libraryName);
        }

        /// <summary>
        /// Requires a parent. All library state starts empty, so StartCurrentLibrary does nothing
        /// until SetDefaultLibrary or a device selection has set a library.
        /// </summary>
        internal ProviderSelector(MobileCore parent)
        {
            if (parent == null)
            {
                throw new ArgumentNullException("parent");
            }

            this.parent = parent;

            logger = LoggerProvider.GetKnownLogger(KnownLoggerType.CoreL0Mobile, "MOBILE");

            deviceProviderTable = new Dictionary<string, string>();

            sdkDependentFactoryLock = new object();
            jalnetiaManagers = new Dictionary<string, JalnetiaManagerInfo>();
            CurrentLibraryName = null;
            CurrentLibraryVersion = null;

            firstSdkAttached = false;
            firstSdkAttachedLock = new object();

            currentLibrary = null;
        }
    }
}
