/*
 * Keeps a table of JALNETIA libraries registered at startup and chooses which one is current. It
 * also lazily builds the SDK abstraction levels behind the IL1 interfaces that GetInstanceOf hands
 * out. Libraries are registered with AddLibraryAtStartup, then SetDefaultLibraryAtStartup picks
 * the active one. The first interface request builds the JALNETIA level, attaches the active
 * library's manager and wraps the level in an independent level. SetCurrentLibrary either just
 * records a new choice before that first request, or stops, detaches and reattaches the live
 * level. Most state changes happen under one lock, and the StartSdk and StopSdk events pass start
 * and stop to subscribers.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using Galrotro.Base.Contracts;
using Galrotro.Base.Factory;
using Galrotro.Data;
using Galrotro.DeviceAccess.Contracts;
using Galrotro.DeviceAccess.Jalnetia;
using Galrotro.DeviceAccess.Interfaces;
using Galrotro.LogEngine;
using Galrotro.Platform;
using Action = Galrotro.Base.Contracts.MisaliaAction;

namespace Galrotro.DeviceAccess.Factory
{
    /// <summary>
    /// Creates SDK-dependent interfaces.
    /// </summary>
    internal class SdkDependentFactory: IMobileDeviceAccessProviders
    {
        #region Fields

        /// <summary>
        /// Filled with the library name; for "Foo" it gives the namespace "Galrotro.Jalnetia.Foo",
        /// which also names the DLL file.
        /// </summary>
        private const string JalnetiaNamespaceTemplate = "Galrotro.Jalnetia.{0}";

        /// <summary>
        /// Guards jalnetiaLibraries, activeJalnetiaLibrary, CurrentLibrary and the lazily built abstraction
        /// levels.
        /// </summary>
        private readonly object sdkDependentFactoryLock;

        // independent interfaces
        private IndependentSdkAbstractionLevel independentSdkAbstractionLevel;

        // JALNETIA interfaces
        private IJalnetiaSdkAbstractionLevel jalnetiaSdkAbstractionLevel;

        // Table can contain information about several DALIs, 
        // but only one JALNETIA can be active at any time.
        private readonly Dictionary<string, JalnetiaLibraryInfo> jalnetiaLibraries;

        // bin directory path where JALNETIA shared libraries are loaded from
        private readonly string binDirectory;

        /// <summary>
        /// Name of the library whose manager is, or will be, attached to the JALNETIA level; every
        /// shown assignment sets it together with CurrentLibrary, and null means none is chosen.
        /// </summary>
        private string activeJalnetiaLibrary;

        #endregion

        #region Properties and events

        /// <summary>
        /// Library name exposed to callers; it stays null until SetDefaultLibraryAtStartup or a
        /// switch picks one.
        /// </summary>
        public string CurrentLibrary { get; private set; }

        /// <summary>
        /// Raised only after a successful switch in SetCurrentLibrary, never by
        /// SetDefaultLibraryAtStartup, and while the factory lock is held.
        /// </summary>
        public event Action<string> CurrentLibraryChanged;

        #endregion


        #region Public members

        #region IMobileDeviceAccessProviders members

        /// <summary>
        /// Registers a library only if its DLL exists under binDirectory, and returns false
        /// otherwise. Registering the same name again replaces its entry, which drops any manager
        /// already cached in the old entry.
        /// </summary>
        public bool AddLibraryAtStartup(string libraryName)
        {
            if (string.IsNullOrEmpty(libraryName))
            {
                throw new ArgumentException("libraryName is null or empty");
            }

            var libraryNamespace = string.Format(JalnetiaNamespaceTemplate, libraryName);
            // binDirectory is joined with no separator, so it must already end with one. For
            // library "Foo" the path is binDirectory + "Galrotro.Jalnetia.Foo.dll".
            var libraryPath = string.Format(@"{0}{1}.dll", binDirectory, libraryNamespace);
            // The file check runs outside the lock; only the table update is guarded.
            if (!File.Exists(libraryPath))
            {
                DeviceAccessFactory.FactoryLogger.Log(TraceLevel.Error,
                                                      "File {0} is missing, although library {1} is installed",
                                                      libraryPath, libraryName);
                return false;
            }

            lock (sdkDependentFactoryLock)
            {
                var jalnetiaLibraryInfo = new JalnetiaLibraryInfo(libraryName, libraryNamespace, libraryPath);
                jalnetiaLibraries[libraryName] = jalnetiaLibraryInfo;
                DeviceAccessFactory.FactoryLogger.Log(TraceLevel.Info, "SDK added: {0}", libraryName);

                return true;
            }
        }

        /// <summary>
        /// Unlike StopAllLibraries, this stops the SDK without taking the factory lock.
        /// </summary>
        public void PauseLibrary()
        {
            InternalStopSdk();
        }

        /// <summary>
        /// Behaves exactly like StartCurrentLibrary, so it starts nothing unless a library is both
        /// current and active.
        /// </summary>
        public void ResumeLibrary()
        {
            StartCurrentLibrary();
        }

        public void StartCurrentLibrary()
        {
            lock (sdkDependentFactoryLock)
            {
                if (string.IsNullOrEmpty(CurrentLibrary))
                {
                    return;
                }

                // Starting only happens when the active JALNETIA matches the selected one; a recorded
                // but unloaded switch does not start anything.
                if (activeJalnetiaLibrary == null || activeJalnetiaLibrary != CurrentLibrary)
                {
                    return;
                }

                // StartSdk handlers run while the lock is held.
                InternalStartSdk();
            }
        }

        public void StopAllLibraries()
        {
            lock (sdkDependentFactoryLock)
            {
                InternalStopSdk();
            }
        }

        /// <summary>
        /// Picks the active library from the registered ones without raising CurrentLibraryChanged.
        /// A single registered library wins even if libraryName names another. Otherwise
        /// libraryName wins if it is registered, else whichever key the dictionary enumerates
        /// first. Example: with "A" and "B" registered and libraryName "C", the last loop picks the
        /// first enumerated key.
        /// </summary>
        public void SetDefaultLibraryAtStartup(string libraryName)
        {
            lock (sdkDependentFactoryLock)
            {
                // initialization - no library is active
                activeJalnetiaLibrary = null;
                CurrentLibrary = null;

                var jalnetiaLibrariesCount = jalnetiaLibraries.Count;
                // With no libraries registered, both names stay null, so later start calls do
                // nothing.
                if (jalnetiaLibrariesCount < 1)
                {
                    return;
                }

                var jalnetiaLibrariesKeys = jalnetiaLibraries.Keys;

                // only one library in the define interfaces
                if (jalnetiaLibrariesCount == 1)
                {
                    // Takes the one key and returns at once; the loop only serves to read it.
                    foreach (var libName in jalnetiaLibrariesKeys)
                    {
                        activeJalnetiaLibrary = libName;
                        CurrentLibrary = libName;
                        return;
                    }
                }

                // specific library to be loaded by default?
                if (!string.IsNullOrEmpty(libraryName))
                {
                    foreach (var libName in jalnetiaLibrariesKeys)
                    {
                        if (libraryName == libName)
                        {
                            activeJalnetiaLibrary = libName;
                            CurrentLibrary = libName;
                            return;
                        }
                    }
                }

                // otherwise return the first library, we can't tell which one
                foreach (var libName in jalnetiaLibrariesKeys)
                {
                    activeJalnetiaLibrary = libName;
                    CurrentLibrary = libName;
                    return;
                }
            }
        }

        /// <summary>
        /// Returns true if libraryName is already current (no event is raised) or the switch
        /// succeeds. Returns false if the name is not registered or the switch fails. An empty name
        /// also throws ArgumentNullException.
        /// </summary>
        public bool SetCurrentLibrary(string libraryName)
        {
            if (string.IsNullOrEmpty(libraryName))
            {
                throw new ArgumentNullException("libraryName");
            }

            lock (sdkDependentFactoryLock)
            {
                if (!string.IsNullOrEmpty(CurrentLibrary) && CurrentLibrary == libraryName)
                {
                    return true;
                }

                var jalnetiaLibrariesKeys = jalnetiaLibraries.Keys;
                // A match needs exact ordinal string equality with a registered key.
                foreach (var libName in jalnetiaLibrariesKeys)
                {
                    if (libraryName == libName)
                    {
                        return SwitchLibraryFromJalnetiaToJalnetia(libraryName);
                    }
                }

                return false;
            }
        }

        #endregion


        public event Action StartSdk;
        public event Action StopSdk;

        #endregion


        #region Internal members

        /// <summary>
        /// Hands out this same instance under its provider interface.
        /// </summary>
        internal IMobileDeviceAccessProviders GetalvoZoDeviceAccessProviders()
        {
            return this;
        }

        /// <summary>
        /// Maps each supported IL1 interface type to its getter; all of them share one lazily built
        /// independent level. The result is null while that level cannot be built, and any other T
        /// throws ArgumentException.
        /// </summary>
        internal T GetInstanceOf<T>()
        {
            var type = typeof (T);

            if (type == typeof (IL1MobileDeviceAccess))
            {
                var result = GetIL1MobileDeviceAccess();
                return (T) result;
            }
            if (type == typeof (IL1SmsHandler))
            {
                var result = GetIL1SmsHandler();
                return (T) result;
            }
            if (type == typeof (IL1PhonebookHandler))
            {
                var result = GetIL1PhonebookHandler();
                return (T) result;
            }
            if (type == typeof (IL1AtCommands))
            {
                var result = GetIL1AtCommands();
                return (T) result;
            }

            if (type == typeof (IL1UssdCommands))
            {
                var result = GetIL1UssdCommands();
                return (T) result;
            }

            throw new ArgumentException("Required type not provided: " + type);
        }

        #endregion


        #region Private members

        #region Library switching

        /// <summary>
        /// Runs under the factory lock, called from SetCurrentLibrary. After a live switch it does
        /// not restart the SDK; StartCurrentLibrary or ResumeLibrary must be called for that.
        /// </summary>
        private bool SwitchLibraryFromJalnetiaToJalnetia(string libraryName)
        {
            // Before the first interface request, only the choice is recorded;
            // GetIndependentSdkAbstractionLevel later loads the manager for activeJalnetiaLibrary.
            if (independentSdkAbstractionLevel == null)
            {
                // SDK has not been accessed yet
                DeviceAccessFactory.FactoryLogger.Log(TraceLevel.Info, "SDK change: {0} -> {1}", CurrentLibrary, libraryName);
                activeJalnetiaLibrary = libraryName;
                CurrentLibrary = libraryName;
                NotifyAboutCurrentLibraryChanged(CurrentLibrary);
                return true;
            }

            if (jalnetiaSdkAbstractionLevel == null)
            {
                DeviceAccessFactory.FactoryLogger.Log(TraceLevel.Error, "JALNETIA SDK interfaces do not exist");
                return false;
            }

            // start another SDK from jalnetia_level
            var jalnetiaManager = GetJalnetiaManager(libraryName);
            if (jalnetiaManager == null)
            {
                DeviceAccessFactory.FactoryLogger.Log(TraceLevel.Error, "JALNETIA SDK can't be used: {0}", libraryName);
                return false;
            }

            // stop current SDK from jalnetia_level
            InternalStopSdk();
            // Once StopSdk has told subscribers to stop, the level is detached from the old
            // manager before being attached to the new one.
            jalnetiaSdkAbstractionLevel.DetachFromObjects();

            jalnetiaSdkAbstractionLevel.AttachToObjects(jalnetiaManager);
            DeviceAccessFactory.FactoryLogger.Log(TraceLevel.Info, "SDK change: {0} -> {1}", CurrentLibrary, libraryName);
            activeJalnetiaLibrary = libraryName;
            CurrentLibrary = libraryName;
            NotifyAboutCurrentLibraryChanged(CurrentLibrary);
            return true;
        }

        #endregion


        #region SDK lifetime

        private void InternalStartSdk()
        {
            // StartSdk and StopSdk fire only after the JALNETIA level exists, i.e. after the first
            // interface request. Before that, pause, resume and stop do nothing.
            if (jalnetiaSdkAbstractionLevel != null && StartSdk != null)
            {
                DeviceAccessFactory.FactoryLogger.Log(TraceLevel.Info, "Starting JALNETIA SDK");
                StartSdk();
            }
        }

        private void InternalStopSdk()
        {
            if (jalnetiaSdkAbstractionLevel != null && StopSdk != null)
            {
                DeviceAccessFactory.FactoryLogger.Log(TraceLevel.Info, "Stopping JALNETIA SDK");
                StopSdk();
            }
        }

        #endregion


        #region Events notifications

        /// <summary>
        /// Handlers run synchronously on the caller's thread, inside the factory lock when reached
        /// from SetCurrentLibrary.
        /// </summary>
        private void NotifyAboutCurrentLibraryChanged(string libraryName)
        {
            if (CurrentLibraryChanged != null)
            {
                CurrentLibraryChanged(libraryName);
            }
        }

        #endregion


        #region Interfaces generators

        /// <summary>
        /// Each of these getters returns null when the independent level cannot be built, because
        /// the ?. operator short-circuits.
        /// </summary>
        private IL1AtCommands GetIL1AtCommands()
        {
            ISdkAbstractionLevel independentLevel = GetIndependentSdkAbstractionLevel();
            return independentLevel?.AtCommands;
        }

        private IL1UssdCommands GetIL1UssdCommands()
        {
            ISdkAbstractionLevel independentLevel = GetIndependentSdkAbstractionLevel();
            return independentLevel?.UssdCommands;
        }

        private IL1MobileDeviceAccess GetIL1MobileDeviceAccess()
        {
            ISdkAbstractionLevel independentLevel = GetIndependentSdkAbstractionLevel();
            return independentLevel?.MobileDeviceAccess;
        }

        private IL1PhonebookHandler GetIL1PhonebookHandler()
        {
            ISdkAbstractionLevel independentLevel = GetIndependentSdkAbstractionLevel();
            return independentLevel?.PhonebookHandler;
        }

        private IL1SmsHandler GetIL1SmsHandler()
        {
            ISdkAbstractionLevel independentLevel = GetIndependentSdkAbstractionLevel();
            return independentLevel?.SmsHandler;
        }
        
        private IndependentSdkAbstractionLevel GetIndependentSdkAbstractionLevel()
        {
            lock (sdkDependentFactoryLock)
            {
                // The level is built once, under the lock, the first time any interface is
                // requested. If no JALNETIA level or manager can be had, it stays null, the generators
                // return null, and the next request tries again.
                if (independentSdkAbstractionLevel == null)
                {
                    // Stays null unless a usable JALNETIA level exists, and so decides whether the
                    // independent level below is created.
                    ISdkAbstractionLevel sdkDependentInterface = null;

                    GenerateJalnetiaSdkAbstractionLevel();

                    sdkDependentInterface = jalnetiaSdkAbstractionLevel;
                    // With no library added at startup the level is built unattached: the mobile
                    // core chooses the library and attaches its manager (AttachToObjects).
                    if (jalnetiaSdkAbstractionLevel != null && activeJalnetiaLibrary != null)
                    {
                        var jalnetiaObject = GetJalnetiaManager(activeJalnetiaLibrary);
                        if (jalnetiaObject != null)
                        {
                            jalnetiaSdkAbstractionLevel.AttachToObjects(jalnetiaObject);
                        }
                        else
                        {
                            // The active library's manager failed to load, so no independent level
                            // is built and the next request tries again.
                            sdkDependentInterface = null;
                        }
                    }

                    if (sdkDependentInterface != null)
                    {
                        // The independent level gets its own handler from BaseFactory, fetched
                        // separately from the one given to the JALNETIA level.
                        var messageQueue = GetIL0DelegateHandler();
                        independentSdkAbstractionLevel = new IndependentSdkAbstractionLevel(messageQueue);
                        independentSdkAbstractionLevel.SetSdkDependentInterface(sdkDependentInterface);
                    }
                }

                return independentSdkAbstractionLevel;
            }
        }

        /// <summary>
        /// Called only from GetIndependentSdkAbstractionLevel, under the factory lock.
        /// </summary>
        private void GenerateJalnetiaSdkAbstractionLevel()
        {
            if (jalnetiaSdkAbstractionLevel != null)
            {
                // already generated - nothing to do here
                return;
            }

            // A failure while building the JALNETIA level is logged and swallowed;
            // jalnetiaSdkAbstractionLevel stays null and the build is retried on the next request.
            try
            {
                var handler = GetIL0DelegateHandler();
                jalnetiaSdkAbstractionLevel = new JalnetiaSdkAbstractionLevel(handler);
            }
            catch (Exception ex)
            {
                DeviceAccessFactory.FactoryLogger.Log(TraceLevel.Error, ex);
            }
        }
        
        /// <summary>
        /// Returns the library's manager, loading it once through the JALNETIA level and caching it
        /// in the library's table entry. Requires jalnetiaSdkAbstractionLevel to be non-null, which
        /// both callers check first. Returns null for an unregistered name or a failed load, and a
        /// failed load is tried again on the next call.
        /// </summary>
        private object GetJalnetiaManager(string libraryName)
        {
            JalnetiaLibraryInfo libraryInfo;
            jalnetiaLibraries.TryGetValue(libraryName, out libraryInfo);
            if (libraryInfo == null)
            {
                DeviceAccessFactory.FactoryLogger.Log(TraceLevel.Error, "no JALNETIA library {0}", libraryName);
                return null;
            }

            if (libraryInfo.Manager == null)
            {
                libraryInfo.Manager = jalnetiaSdkAbstractionLevel.GetJalnetiaManager(libraryInfo.LibraryName,
                                                                             libraryInfo.LibraryNamespace,
                                                                             libraryInfo.LibraryPath);
                if (libraryInfo.Manager == null)
                {
                    DeviceAccessFactory.FactoryLogger.Log(TraceLevel.Error, "no JALNETIA manager {0}", libraryName);
                    return null;
                }
            }

            jalnetiaLibraries[libraryName] = libraryInfo;
            return libraryInfo.Manager;
        }

        #endregion


        #region Environment discovery

        /// <summary>
        /// Resolved through BaseFactory on every call.
        /// </summary>
        private IL0DelegateHandler GetIL0DelegateHandler()
        {
            return BaseFactory.GetInstanceOf<IL0DelegateHandler>();
        }

        /// <summary>
        /// The Conditional attribute removes calls to this method from builds where DEBUG is not
        /// defined. It points binDirectory at the Debug folder under the setup directory.
        /// </summary>
        [Conditional("DEBUG")]
        private void SetBinDirectoryForDebug(ref string binDirectory)
        {
            binDirectory = EnvironmentData.GetInstance().FileSystem.SetupDirectory + @"Debug\";
        }

        #endregion

        #endregion


        /// <summary>
        /// Starts with no libraries, no levels and no current library. binDirectory is read once
        /// here and used by every later AddLibraryAtStartup.
        /// </summary>
        internal SdkDependentFactory()
        {
            sdkDependentFactoryLock = new object();

            independentSdkAbstractionLevel = null;
            jalnetiaSdkAbstractionLevel = null;

            jalnetiaLibraries = new Dictionary<string, JalnetiaLibraryInfo>();

            binDirectory = EnvironmentData.GetInstance().FileSystem.BinDirectory;

            activeJalnetiaLibrary = null;
            CurrentLibrary = null;
        }
    }
}
