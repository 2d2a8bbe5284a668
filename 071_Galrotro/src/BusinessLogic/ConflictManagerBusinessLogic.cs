/*
 * Holds process-wide conflict manager state and mediates between the settings layer, the service
 * communicator and the UI. The static constructor resolves the conflicting-applications data, the
 * logger and the service communicator once. Initialize must then be called to store the Module3
 * caller and subscribe to the start, stop and conflict-change notifications. Start and Stop check
 * product edition and licensing mode before asking the service to start or stop the manager.
 * Conflict changes update the stored per-conflict Deactivate flags, trigger device detection when
 * something was deactivated, and raise FoundConflicts for the UI while muting further
 * notifications.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Galrotro.Base.Contracts;
using Galrotro.Base.Factory;
using Galrotro.Core.Contracts;
using Galrotro.Data;
using Galrotro.Data.MobileConnectProfile;
using Galrotro.DataAccessor;

namespace Galrotro.BusinessLogic
{
    ///<summary>
    /// Provides the business logic needed by the Conflict Manager
    /// </summary>
    public static class ConflictManagerBusinessLogic
    {
        #region Variables

        /// <summary>
        /// Captured once at type load, so later changes to ca.ConfAppsMode are not seen;
        /// ConfAppsModeStatus, by contrast, reads through on every access.
        /// </summary>
        private static readonly ConflictingAppsMode confAppsMode;
        private static readonly Galrotro.LogEngine.Logger logger;
        private static readonly IL0ProcessToServiceCommunicator serviceCommunicator;
        /// <summary>
        /// True once the found-conflicts prompt has been raised; while set, UIConflictChange still
        /// stores settings but raises no further FoundConflicts events.
        /// </summary>
        private static bool isCmGuiActive;
        private static List<IL0ConflictingApplicationInfo> specificConflicts;
        /// <summary>
        /// Null until Initialize runs; ConflictChange checks for null so it can skip device
        /// detection before then.
        /// </summary>
        private static AsyncModule3Calls asyncModule3Calls;
        private static IConflictingApplicationsData ca;

        #endregion

        #region Static Initalization

        static ConflictManagerBusinessLogic()
        {
            ca = BaseFactory.GetInstanceOf<IConflictingApplicationsData>();
            confAppsMode = ca.ConfAppsMode;
            logger = Galrotro.LogEngine.LoggerProvider.GetKnownLogger(Galrotro.LogEngine.KnownLoggerType.Scomui);
            serviceCommunicator = BaseFactory.GetInstanceOf<IL0ProcessToServiceCommunicator>();
            isCmGuiActive = false;
            specificConflicts = null;
            asyncModule3Calls = null;
        }

        #endregion

        #region Events

        /// <summary>
        /// Carries the newly found conflict ids when the UI should present them.
        /// </summary>
        internal static event Action<IEnumerable<UInt16>> FoundConflicts;

        #endregion Events

        #region Properties

        internal static ConflictingAppsMode ConfAppsMode
        {
            get { return confAppsMode; }
        }

        internal static bool IsCmGuiActive
        {
            get { return isCmGuiActive; }
            set
            {
                isCmGuiActive = value;
            }
        }

        internal static List<IL0ConflictingApplicationInfo> SpecificConflicts
        {
            // Loads the user's conflicting-application list from the roaming application data
            // folder on first access and caches it, so every later access returns the same list
            // without rereading the file.
            get
            {
                if (specificConflicts != null)
                {
                    return specificConflicts;
                }
                
                // The field is assigned before loading so the handler fills the cached instance in
                // place.
                specificConflicts = new List<IL0ConflictingApplicationInfo>();
                IL0ConflictingApplicationHandlerInProcess conAppHandler = BaseFactory.GetInstanceOf<IL0ConflictingApplicationHandlerInProcess>();
                string path = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
                string userPath = FilenameHandler.GetUserConflictingApplicationPath(path);
                conAppHandler.LoadApplications(userPath, specificConflicts);
                return specificConflicts;
            }
        }

        #endregion Properties

        #region Methods

        #region Conflict Manager API

        /// <summary>
        /// Every get and set goes straight to the data object, unlike ConfAppsMode, which is a
        /// snapshot.
        /// </summary>
        internal static ConflictingAppsMode ConfAppsModeStatus
        {
            get { return ca.ConfAppsModeStatus; }
            set { ca.ConfAppsModeStatus = value; }
        }

        /// <summary>
        /// Returns a true if the feature is available (not priced out) and it is not disabled.
        /// </summary>
        /// <returns>true if no conflict manager is not priced out and not disabled</returns>
        internal static bool IsAvailable()
        {
            // Availability needs all of the following: the manager type is DeviceManagement, the
            // status is not NotPricedOut, and the DisableCA feature is off. Enable versus Disable
            // does not affect the result.
            if (ca.ConflictManagerType != ConflictManagerType.DeviceManagement || ConfAppsModeStatus == ConflictingAppsMode.NotPricedOut || OpcoSettings.Profile.Features.DisableCA)
            {
                return false;
            }
            return true;
        }

        internal static bool IsEnabled()
        {
            // Only Enable counts; EnableOnce, Disable and the ActivateAll modes all yield false.
            if (ConfAppsModeStatus == ConflictingAppsMode.Enable)
            {
                return true;
            }
            return false;
        }

        internal static void SetEnabled(bool enabled)
        {
            // Writes through ConfAppsModeStatus, so a previous EnableOnce is replaced either way.
            ConfAppsModeStatus = enabled ? ConflictingAppsMode.Enable : ConflictingAppsMode.Disable;
        }

        internal static void StartConflictManager()
        {
            serviceCommunicator.StartConflictManager();
        }

        internal static void StopConflictManager(bool reactivation)
        {
            serviceCommunicator.StopConflictManager(reactivation);
        }

        internal static void DeactivateConflicts()
        {
            serviceCommunicator.DeactivateAllConflicts();
        }

        #endregion Conflict Manager API

        /// <summary>
        /// Each call subscribes the three handlers again, so it should run once before conflict
        /// events are expected.
        /// </summary>
        public static void Initialize(AsyncModule3Calls calls)
        {
            asyncModule3Calls = calls;

            serviceCommunicator.ConflictManagerStarted += OnConflictManagerStarted;
            ServiceCommunication.ConflictChange += ConflictChange;
            serviceCommunicator.ConflictManagerStopped += OnConflictManagerStopped;
        }

        public static void Start()
        {
            // Editions without the professional flag skip the conflict manager entirely.
            if (!EnvironmentData.GetInstance().Product.IsQualaliaProfessional)
            {
                return ;
            }

            ConflictingAppsMode confAppsModeProSet = ca.ConfAppsModeStatus;

            // Same conditions as IsAvailable plus an explicit Disable check; the status is read
            // once into a local.
            if (ca.ConflictManagerType != ConflictManagerType.DeviceManagement || confAppsModeProSet == ConflictingAppsMode.NotPricedOut || 
                confAppsModeProSet == ConflictingAppsMode.Disable || OpcoSettings.Profile.Features.DisableCA)
            {
                return;
            }

            //Activate all previously deactivated Conflicts when these settings were set in the opco settings
            if (confAppsMode == ConflictingAppsMode.ActivateAllAndStart ||
                confAppsMode == ConflictingAppsMode.ActivateAllAndStop ||
                confAppsMode == ConflictingAppsMode.ActivateAllStartAndReactivate)
            {
                // Any of the three ActivateAll modes, judged by the load-time snapshot, route to
                // the combined service call. For example, ActivateAllAndStop still ends with the
                // manager started by this method.
                serviceCommunicator.DeactivateAllConflictsAndStartConflictManager();
            }
            else
            {
                serviceCommunicator.StartConflictManager();
            }
        }

        public static void Stop()
        {
            if (!EnvironmentData.GetInstance().Product.IsQualaliaProfessional)
            {
                return;
            }

            if (ConfAppsModeStatus == ConflictingAppsMode.NotPricedOut)
            {
                return;
            }

            // A one-time enable is turned into a lasting Enable when stopping.
            if (ConfAppsModeStatus == ConflictingAppsMode.EnableOnce)
            {
                ConfAppsModeStatus = ConflictingAppsMode.Enable;
            }

            // Stops with reactivation requested; reached for every status except NotPricedOut,
            // including Disable.
            StopConflictManager(true);
        }

        internal static void ToggleNotificationsAboutConflicts(bool sendThem)
        {
            serviceCommunicator.ToggleNotificationsAboutConflicts(sendThem);
        }

        internal static void OnConflictManagerStarted(EventArgs args)
        {
            if (SpecificConflicts == null)
            {
                logger.Log(System.Diagnostics.TraceLevel.Warning,"specific conflict file does not exist");
                isCmGuiActive = false;
                return;
            }
            logger.Log(System.Diagnostics.TraceLevel.Info, "Receiving ConflictManagerStarted");
        }

        /// <summary>
        /// Handler for ServiceCommunication.ConflictChange; null args are ignored. Device detection
        /// is signalled asynchronously whenever at least one id was deactivated, even in Disable
        /// mode, because the mode check happens only in UIConflictChange.
        /// </summary>
        internal static void ConflictChange(object sender, ConflictChangeEventArgs args)
        {
            if (args == null)
            {
                return;
            }

            List<UInt16> deactivatedIds = args.DeactivatedIds;
            List<UInt16> ignoredIds = args.IgnoredIds;
            List<UInt16> foundIds = args.FoundIds;

            if (deactivatedIds.Count > 0)
            {
                logger.Log(System.Diagnostics.TraceLevel.Info, "Start device detection after deactivating conflict");
                if (asyncModule3Calls != null)
                {
                    asyncModule3Calls.AsyncSignal(OpCode.StartDeviceDetection);
                }
            }

            UIConflictChange(deactivatedIds, ignoredIds, foundIds);
        }

        /// <summary>
        /// Syncs the stored conflict list: each deactivated id gets Deactivate true and each
        /// ignored id gets false, and an entry is added when no conflict has that id. Every
        /// matching entry is updated. Example: deactivated [5] with stored ids 5 and 7 sets entry 5
        /// to true; ignored [9] absent from the store leads to Add(9, false).
        /// </summary>
        private static void UIConflictChange(List<UInt16> deactivatedIds, List<UInt16> ignoredIds, List<UInt16> foundIds)
        {
            try
            {
                // In Disable mode nothing is stored and nothing is shown.
                if (ConfAppsModeStatus == ConflictingAppsMode.Disable)
                {
                    return;
                }
                int count = 0;
                bool found;
                for (; count < deactivatedIds.Count; count++)
                {
                    found = false;
                    foreach (DetectedConflict conflict in MisaliaSettings.Profile.CA.Conflicts)
                    {
                        if (deactivatedIds[count] == conflict.Id)
                        {
                            conflict.Deactivate = true;
                            found = true;
                        }
                    }
                    if (!found)
                    {
                        MisaliaSettings.Profile.CA.Conflicts.Add(deactivatedIds[count], true);
                    }
                }

                count = 0;
                for (; count < ignoredIds.Count; count++)
                {
                    found = false;
                    foreach (DetectedConflict conflict in MisaliaSettings.Profile.CA.Conflicts)
                    {
                        if (ignoredIds[count] == conflict.Id)
                        {
                            conflict.Deactivate = false;
                            found = true;
                        }
                    }
                    if (!found)
                    {
                        MisaliaSettings.Profile.CA.Conflicts.Add(ignoredIds[count], false);
                    }
                }

                // Settings are already stored at this point; without newly found ids there is
                // nothing to show.
                if (foundIds.Count < 1)
                {
                    return;
                }

                // Only one prompt at a time, and none while the status asks for messages to be
                // ignored.
                if (isCmGuiActive || QualaliaStatus.GetQualaliaStatus().IgnoreMessage)
                {
                    return;
                }

                //Dont want to receive new ConflictChanges while CM-GUI is activ 
                ToggleNotificationsAboutConflicts(false);
                // Stays set until something assigns IsCmGuiActive false; until then, later found
                // conflicts are stored but not shown.
                isCmGuiActive = true;
                NotifyAboutFoundConflicts(foundIds);
            }
            catch (Exception ex)
            {
                // Failures in the settings update or the UI notification are logged and swallowed,
                // so the event source never sees them.
                logger.Log(System.Diagnostics.TraceLevel.Error, ex, "ConflictChange");
            }
        }

        /// <summary>
        /// After the manager stops, each line of a fixed file in the temp directory is started as a
        /// process and the file is then deleted. A missing file only logs a warning; an empty file
        /// is simply deleted.
        /// </summary>
        internal static void OnConflictManagerStopped(EventArgs args)
        {
            string tempFile = "P1234.txt";
            string tempPath = EnvironmentData.GetInstance().FileSystem.TempDirectory + tempFile;

            if (!System.IO.File.Exists(tempPath))
            {
                logger.Log(System.Diagnostics.TraceLevel.Warning, "File " + tempPath + " Does not exist");
                return;
            }
            string[] processPaths = System.IO.File.ReadAllLines(tempPath);
            int length = processPaths.Length;
            if (length != 0)
            {
                for (int i = 0; i < length; i++)
                {
                    string foo = processPaths[i];
                    logger.Log(System.Diagnostics.TraceLevel.Info, "Restart process: " + foo);
                    System.Diagnostics.Process p = new System.Diagnostics.Process { StartInfo = { FileName = foo } };
                    // If Start throws, the exception leaves this handler before the delete, and
                    // the remaining lines are not started.
                    p.Start();
                }
            }
            System.IO.File.Delete(tempPath);
        }

        private static void NotifyAboutFoundConflicts(IEnumerable<UInt16> foundConflicts)
        {
            // Checked first because invoking an event with no subscribers would throw.
            if (FoundConflicts == null)
            {
                return;
            }

            FoundConflicts(foundConflicts);
        }

        #endregion
    }
}
