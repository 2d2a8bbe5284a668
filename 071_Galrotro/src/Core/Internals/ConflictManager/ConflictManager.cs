/*
 * Single-instance bridge between conflicting-application handling and the options and notification
 * user interface. When the business logic raises FoundConflicts, OnFoundConflicts keeps the
 * catalogue entries whose ids were found and whose type suits the current mode, then raises
 * ConflictsFound with each entry preselected. ManageConflicts later maps the user's choices back
 * to ids by display name. The options path fills detectedConflicts and actualConflicts through
 * GetValuesToOptionModel; SetValuesFromOptionModel then applies the edited list, enabling or
 * stopping management and deactivating automatically or per entry. Every resolution is written to
 * the profile's conflict list before the ids go to the process-to-service communicator.
 */
namespace Galrotro.Core.Internals.ConflictManager
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;

    using Galrotro.Base.Contracts;
    using Galrotro.Base.Factory;
    using Galrotro.BusinessLogic;
    using Galrotro.Core.Contracts;
    using Galrotro.Data;
    using Galrotro.Data.OPCO;
    using Galrotro.DataAccessor;
    using Galrotro.LogEngine;

    internal class ConflictManager : IL2ConflictManager
    {
        #region Singleton implementation

        private static ConflictManager singleton;

        private static readonly object singletonLock = new object();

        /// <summary>
        /// Creates the one instance lazily under a lock, so concurrent first calls cannot build two
        /// managers that would both subscribe to FoundConflicts.
        /// </summary>
        internal static ConflictManager GetObject()
        {
            lock (singletonLock)
            {
                if (null == singleton)
                {
                    singleton = new ConflictManager();
                }
                return singleton;
            }
        }
        #endregion

        #region Attributes

        private readonly Logger logger;
        private readonly IL0ProcessToServiceCommunicator processToServiceCommunicator;

        /// <summary>
        /// Catalogue entries behind the options list, rebuilt by GetDetectedProducts.
        /// HandleConflicts looks up ids here by display name, so this list must be filled through
        /// GetValuesToOptionModel before SetValuesFromOptionModel runs manual handling.
        /// </summary>
        private readonly List<IL0ConflictingApplicationInfo> actualConflicts = new List<IL0ConflictingApplicationInfo>();

        /// <summary>
        /// Options-model entries, replaced by GetDetectedProducts and by SetValuesFromOptionModel
        /// and read by HandleConflicts.
        /// </summary>
        private readonly List<IL2ConflictInfo> detectedConflicts = new List<IL2ConflictInfo>();

        private readonly MobileConnectProfile mobileConnectProfile;

        /// <summary>
        /// Entries offered in the last ConflictsFound event; the public ManageConflicts maps names
        /// back to ids through this list.
        /// </summary>
        private readonly List<IL0ConflictingApplicationInfo> relevantConflicts = new List<IL0ConflictingApplicationInfo>();

        /// <summary>
        /// Seeded from the business logic's enabled state and overwritten by the options model.
        /// </summary>
        private bool areConflictsManaged;

        /// <summary>
        /// Seeded from the profile and overwritten by SetValuesFromOptionModel, which acts on it;
        /// GetValuesToOptionModel reports the profile value instead.
        /// </summary>
        private bool isAutomaticResolution;

        /// <summary>
        /// Raised only when the catalogue of specific conflicts exists; a missing catalogue ends
        /// OnFoundConflicts first.
        /// </summary>
        public event Action<ConflictsFoundEventArgs> ConflictsFound;
        #endregion

        #region Construction

        private ConflictManager()
        {
            this.logger = LoggerProvider.GetKnownLogger(KnownLoggerType.Csm, "CONFLICT");
            this.processToServiceCommunicator = BaseFactory.GetInstanceOf<IL0ProcessToServiceCommunicator>();

            // The profile object is taken once here, and every profile read and write in this
            // class goes through it, except the ASK check in OnFoundConflicts.
            this.mobileConnectProfile = MisaliaSettings.Profile;

            // Both flags are seeded from current settings, so the options model sees real values
            // before any SetValuesFromOptionModel call.
            this.areConflictsManaged = this.IsEnabled();
            this.isAutomaticResolution = this.AutomaticResolutionInOptionModel;

            // From here on every FoundConflicts notification runs OnFoundConflicts on this
            // instance.
            ConflictManagerBusinessLogic.FoundConflicts += this.OnFoundConflicts;
        }

        #endregion

        #region   User Interface

        /// <summary>
        /// Flag for automatic or manual resolution found in the <see cref="MobileConnectProfile">Profile</see>.
        /// </summary>
        private bool AutomaticResolutionInOptionModel
        {
            // Any handling other than MANUALLY, including ASK and NO, counts as automatic.
            get
            {
                MobileConnectProfile.ConflictingApps.Manage handling = this.GetCurrentHandling();
                return (handling != MobileConnectProfile.ConflictingApps.Manage.MANUALLY);
            }
        }

        /// <summary>
        /// Pairs each conflict stored in the profile with the first catalogue entry of the same id
        /// and keeps the pair only if the entry's type suits the current mode. Both lists are
        /// filled in the same order, so index i of each describes the same application. Both are
        /// cleared first, so a missing catalogue leaves them empty.
        /// </summary>
        private void GetDetectedConflictsForOptionModel(IList<IL2ConflictInfo> conflicts, IList<IL0ConflictingApplicationInfo> temporaryList)
        {
            if (conflicts == null)
            {
                throw new ArgumentNullException("conflicts");
            }
            if (temporaryList == null)
            {
                throw new ArgumentNullException("temporaryList");
            }

            conflicts.Clear();
            temporaryList.Clear();

            List<IL0ConflictingApplicationInfo> appConflicts = ConflictManagerBusinessLogic.SpecificConflicts;

            if (appConflicts == null)
            {
                return;
            }

            // The loop runs over the profile's stored conflicts, so the output order follows the
            // profile, not the catalogue.
            MobileConnectProfile.DetectedConflicts detectedConflicts = this.mobileConnectProfile.CA.Conflicts;

            foreach (MobileConnectProfile.DetectedConflict detectedConflict in detectedConflicts)
            {
                int id = detectedConflict.Id;
                foreach (IL0ConflictingApplicationInfo appConflict in appConflicts)
                {
                    if (id == appConflict.Id)
                    {
                        bool isWantedProductType = false;

                        L0ConflictingApplicationType type = appConflict.Type;

                        // ModemMode accepts modemResident or modemAndSimulterminal.
                        // SimulMonitorMode accepts simTerminalResident or modemAndSimulterminal.
                        // Any other mode accepts every type except UNDEFINED. So in ModemMode a
                        // simTerminalResident entry is dropped.
                        switch (ConflictManagerBusinessLogic.ConfAppsMode)
                        {
                            case ConflictingAppsMode.ModemMode:
                                {
                                    if (type == L0ConflictingApplicationType.modemResident || type == L0ConflictingApplicationType.modemAndSimulterminal)
                                    {
                                        isWantedProductType = true;
                                    }
                                }
                                break;
                            case ConflictingAppsMode.SimulMonitorMode:
                                {
                                    if (type == L0ConflictingApplicationType.simTerminalResident || type == L0ConflictingApplicationType.modemAndSimulterminal)
                                    {
                                        isWantedProductType = true;
                                    }
                                }
                                break;
                            default:
                                {
                                    if (type != L0ConflictingApplicationType.UNDEFINED)
                                    {
                                        isWantedProductType = true;
                                    }
                                }
                                break;
                        }

                        // Break rather than continue: an unwanted type drops this stored conflict
                        // without checking later catalogue entries with the same id.
                        if (!isWantedProductType)
                        {
                            break;
                        }

                        // Automatic handling preselects every entry for deactivation; manual
                        // handling restores the user's stored choice.
                        bool deactivate = true;
                        if (!this.AutomaticResolutionInOptionModel)
                        {
                            deactivate = detectedConflict.Deactivate;
                        }

                        var conflict = new ConflictInfo(appConflict.GuiName, deactivate);
                        conflicts.Add(conflict);
                        temporaryList.Add(appConflict);

                        break;
                    }
                }
            }
        }

        public bool IsAvailableInOptionModel
        {
            get
            {
                return ConflictManagerBusinessLogic.IsAvailable();
            }
        }

        /// <summary>
        /// Clears the caller's list and refills it from GetDetectedProducts, which also refreshes
        /// the internal lists that manual handling uses later. The automatic flag comes from the
        /// profile, not from the field.
        /// </summary>
        public void GetValuesToOptionModel(out bool areConflictsManaged, out bool isAutomaticResolution, IList<IL2ConflictInfo> detectedConflicts)
        {
            if (detectedConflicts == null)
            {
                throw new ArgumentNullException("detectedConflicts");
            }

            detectedConflicts.Clear();
            areConflictsManaged = this.areConflictsManaged;
            isAutomaticResolution = this.AutomaticResolutionInOptionModel;
            List<IL2ConflictInfo> conflictInfoList = this.GetDetectedProducts();

            foreach (IL2ConflictInfo info in conflictInfoList)
            {
                detectedConflicts.Add(info);
            }
        }

        /// <summary>
        /// A null list leaves detectedConflicts empty, so manual handling then sends two empty id
        /// lists.
        /// </summary>
        public void SetValuesFromOptionModel(bool areConflictsManaged, bool isAutomaticResolution, IEnumerable<IL2ConflictInfo> detectedConflicts)
        {
            this.areConflictsManaged = areConflictsManaged;
            this.isAutomaticResolution = isAutomaticResolution;

            this.detectedConflicts.Clear();
            if (detectedConflicts != null)
            {
                this.detectedConflicts.AddRange(detectedConflicts);
            }

            this.HandleConflictManagement();
        }

        #endregion

        #region Operation handling

        #region Common

        /// <summary>
        /// Checks the list of detected conflicts, gets the internationalized names, gets the corresponding identifiers, and returns them as instances of the class <see cref="ConflictInfo">ConflictInfo</see>.
        /// </summary>
        /// <returns>A list of conflicts.</returns>
        private List<IL2ConflictInfo> GetDetectedProducts()
        {
            var conflicts = new List<IL2ConflictInfo>();
            var temporaryList = new List<IL0ConflictingApplicationInfo>();

            this.GetDetectedConflictsForOptionModel(conflicts, temporaryList);

            // Both internal lists are replaced together so they stay aligned. The list returned is
            // the field itself, not a copy.
            this.detectedConflicts.Clear();
            this.actualConflicts.Clear();

            foreach (IL2ConflictInfo conflict in conflicts)
            {
                this.detectedConflicts.Add(conflict);
            }
            this.actualConflicts.AddRange(temporaryList);

            return this.detectedConflicts;
        }

        #endregion

        #region Option Model

        /// <summary>
        /// Compares the results of the user interface with the reground settings and executes appropriate operations. If the user chose automatic resolution, the regular conflict manager process is by-passed and the conflicting products deactivated directly.
        /// </summary>
        private void HandleConflictManagement()
        {
            using (new Tracer())
            {
                try
                {
                    // The status is compared before and after SetEnabled, so the manager is
                    // started or stopped only when enabling actually changed the mode status.
                    ConflictingAppsMode oldMode = ConflictManagerBusinessLogic.ConfAppsModeStatus;

                    ConflictManagerBusinessLogic.SetEnabled(this.areConflictsManaged);
                    if (ConflictManagerBusinessLogic.ConfAppsModeStatus != oldMode)
                    {
                        if (this.areConflictsManaged)
                        {
                            ConflictManagerBusinessLogic.StartConflictManager();
                        }
                        else
                        {
                            // Stored choices are dropped before stopping, so re-enabling starts
                            // from an empty list.
                            this.mobileConnectProfile.CA.Conflicts.Clear();
                            ConflictManagerBusinessLogic.StopConflictManager(true);
                        }
                    }

                    // Resolution only proceeds while conflicts are found; any other status ends
                    // here after the enable step.
                    if (ConflictManagerBusinessLogic.ConfAppsModeStatus != ConflictingAppsMode.ConflictsFound)
                    {
                        return;
                    }

                    // An automatic choice is recorded in the profile, and every stored conflict is
                    // marked for deactivation before DeactivateConflicts runs.
                    if (this.isAutomaticResolution)
                    {
                        this.mobileConnectProfile.CA.Handling = MobileConnectProfile.ConflictingApps.Manage.AUTOMATICALLY;
                        foreach (MobileConnectProfile.DetectedConflict conflict in this.mobileConnectProfile.CA.Conflicts)
                        {
                            conflict.Deactivate = true;
                        }
                        ConflictManagerBusinessLogic.DeactivateConflicts();
                    }
                    else
                    {
                        this.mobileConnectProfile.CA.Handling = MobileConnectProfile.ConflictingApps.Manage.MANUALLY;
                        this.HandleConflicts();
                    }
                }
                catch (Exception)
                {
                    // avoid User Code Framework catch
                }
            }
        }

        #endregion

        #region Manual

        /// <summary>
        /// Handles the stored models.
        /// </summary>
        private void HandleConflicts()
        {
            using (new Tracer())
            {
                // Does nothing while conflict management is disabled. For each options entry it
                // finds the first actual conflict with the same display name and sorts that id by
                // IsResolved; names without a match are dropped. Example: entry A resolved and
                // entry B not resolved give deactivate [id of A] and ignore [id of B].
                if (this.IsEnabled())
                {
                    try
                    {
                        var toBeDeactivated = new List<short>();
                        var toBeIgnored = new List<short>();

                        foreach (IL2ConflictInfo detectedConflict in this.detectedConflicts)
                        {
                            string name = detectedConflict.Name;

                            foreach (IL0ConflictingApplicationInfo actualConflict in this.actualConflicts)
                            {
                                if (actualConflict.GuiName != name)
                                {
                                    continue;
                                }

                                short id = actualConflict.Id;
                                if (detectedConflict.IsResolved)
                                {
                                    toBeDeactivated.Add(id);
                                }
                                else
                                {
                                    toBeIgnored.Add(id);
                                }
                                break;
                            }
                        }

                        this.ManageConflicts(toBeDeactivated, toBeIgnored);
                    }
                    catch (Exception)
                    {
                        // avoid User Code Framework catch
                    }
                }
            }
        }

        #endregion

        #endregion

        /// <summary>
        /// Counterpart for the notification dialog. Names are matched against relevantConflicts
        /// from the last OnFoundConflicts call; the first match wins and unmatched names are
        /// dropped.
        /// </summary>
        public void ManageConflicts(IEnumerable<IL2ConflictInfo> conflicts)
        {
            var deactivate = new List<short>();
            var ignore = new List<short>();

            foreach (IL2ConflictInfo conflict in conflicts)
            {
                string name = conflict.Name;
                foreach (IL0ConflictingApplicationInfo app in this.relevantConflicts)
                {
                    if (app.GuiName != name)
                    {
                        continue;
                    }

                    short id = app.Id;
                    bool selected = conflict.IsResolved;

                    if (selected)
                    {
                        deactivate.Add(id);
                    }
                    else
                    {
                        ignore.Add(id);
                    }

                    break;
                }
            }

            this.ManageConflicts(deactivate, ignore);
        }

        /// <summary>
        /// Clears stored choices, stops the manager and resets the status to Unknown; handling goes
        /// back to ASK only on the first run.
        /// </summary>
        public void CancelConflictResolution(bool isFirstRun)
        {
            this.mobileConnectProfile.CA.Conflicts.Clear();

            ConflictManagerBusinessLogic.StopConflictManager(true);
            ConflictManagerBusinessLogic.ConfAppsModeStatus = ConflictingAppsMode.Unknown;

            if (isFirstRun)
            {
                this.mobileConnectProfile.CA.Handling = MobileConnectProfile.ConflictingApps.Manage.ASK;
            }
        }

        /// <summary>
        /// Mirrors the automatic branch of HandleConflictManagement but skips its mode-status
        /// check.
        /// </summary>
        public void ChooseAutomaticConflictResolution()
        {
            this.mobileConnectProfile.CA.Handling = MobileConnectProfile.ConflictingApps.Manage.AUTOMATICALLY;
            MobileConnectProfile.DetectedConflicts detectedConflicts = this.mobileConnectProfile.CA.Conflicts;

            foreach (MobileConnectProfile.DetectedConflict detectedConflict in detectedConflicts)
            {
                detectedConflict.Deactivate = true;
            }

            ConflictManagerBusinessLogic.DeactivateConflicts();
        }

        /// <summary>
        /// Only records manual handling in the profile; nothing is deactivated here.
        /// </summary>
        public void ChooseManualConflictResolution()
        {
            this.mobileConnectProfile.CA.Handling = MobileConnectProfile.ConflictingApps.Manage.MANUALLY;
        }

        /// <summary>
        /// Handling NO and status ConflictsIgnored are set before the manager is stopped.
        /// </summary>
        public void StopConflictResolution()
        {
            this.mobileConnectProfile.CA.Handling = MobileConnectProfile.ConflictingApps.Manage.NO;
            ConflictManagerBusinessLogic.ConfAppsModeStatus = ConflictingAppsMode.ConflictsIgnored;
            ConflictManagerBusinessLogic.StopConflictManager(true);
        }

        /// <summary>
        /// NO reports stopped with automatic also true. Otherwise only MANUALLY counts as manual,
        /// so ASK reads as automatic.
        /// </summary>
        public void GetCurrentConflictResolution(out bool isStopped, out bool isAutomatic)
        {
            MobileConnectProfile.ConflictingApps.Manage handling = this.GetCurrentHandling();
            if (handling == MobileConnectProfile.ConflictingApps.Manage.NO)
            {
                isStopped = true;
                isAutomatic = true;
            }
            else
            {
                isStopped = false;
                isAutomatic = (handling != MobileConnectProfile.ConflictingApps.Manage.MANUALLY);
            }
        }

        #region Common

        /// <summary>
        /// Closes the GUI session by clearing the active flag and turning conflict notifications
        /// back on.
        /// </summary>
        public void GuiIsFinished()
        {
            ConflictManagerBusinessLogic.IsCmGuiActive = false;
            ConflictManagerBusinessLogic.ToggleNotificationsAboutConflicts(true);
        }

        private MobileConnectProfile.ConflictingApps.Manage GetCurrentHandling()
        {
            MobileConnectProfile.ConflictingApps.Manage handling = this.mobileConnectProfile.CA.Handling;
            return handling;
        }

        private bool IsEnabled()
        {
            return ConflictManagerBusinessLogic.IsEnabled();
        }

        /// <summary>
        /// Throws on a null id list. A missing catalogue logs a warning, marks the GUI inactive and
        /// returns without raising ConflictsFound, leaving relevantConflicts as the previous call
        /// set it.
        /// </summary>
        private void OnFoundConflicts(IEnumerable<ushort> foundConflicts)
        {
            if (foundConflicts == null)
            {
                throw new ArgumentNullException("foundConflicts");
            }

            IEnumerable<IL0ConflictingApplicationInfo> appConflicts = ConflictManagerBusinessLogic.SpecificConflicts;

            if (appConflicts == null)
            {
                this.logger.Log(TraceLevel.Warning, "specific conflict file does not exist");
                ConflictManagerBusinessLogic.IsCmGuiActive = false;
                return;
            }

            this.relevantConflicts.Clear();
            foreach (ushort conflictId in foundConflicts)
            {
                // The inner loop keeps scanning after a match, so every catalogue entry with the
                // id is tested, and an id repeated in foundConflicts adds its entry again.
                foreach (IL0ConflictingApplicationInfo app in appConflicts)
                {
                    if (app.Id != conflictId)
                    {
                        continue;
                    }

                    bool isWantedProductType = false;

                    L0ConflictingApplicationType type = app.Type;

                    // Same type filter as in GetDetectedConflictsForOptionModel.
                    switch (ConflictManagerBusinessLogic.ConfAppsMode)
                    {
                        case ConflictingAppsMode.ModemMode:
                            {
                                if (type == L0ConflictingApplicationType.modemResident || type == L0ConflictingApplicationType.modemAndSimulterminal)
                                {
                                    isWantedProductType = true;
                                }
                            }
                            break;
                        case ConflictingAppsMode.SimulMonitorMode:
                            {
                                if (type == L0ConflictingApplicationType.simTerminalResident || type == L0ConflictingApplicationType.modemAndSimulterminal)
                                {
                                    isWantedProductType = true;
                                }
                            }
                            break;
                        default:
                            {
                                if (type != L0ConflictingApplicationType.UNDEFINED)
                                {
                                    isWantedProductType = true;
                                }
                            }
                            break;
                    }

                    if (isWantedProductType)
                    {
                        this.relevantConflicts.Add(app);
                    }
                }
            }

            var result = new List<IL2ConflictInfo>();

            foreach (IL0ConflictingApplicationInfo relevantConflict in this.relevantConflicts)
            {
                // Every offered conflict is preselected as resolved.
                var conflict = new ConflictInfo(relevantConflict.GuiName, true);
                result.Add(conflict);
            }

            // Modem-related modes always set the flag. Otherwise it is set only while the
            // profile's handling is still ASK and conflicts are found but not yet managed.
            bool modemInDisplayOnly = false;
            ConflictingAppsMode mode = ConflictManagerBusinessLogic.ConfAppsMode;
            switch (mode)
            {
                case ConflictingAppsMode.ModemMode:
                case ConflictingAppsMode.SimulMonitorMode:
                case ConflictingAppsMode.ModemAndSimulMonitorMode:
                    {
                        modemInDisplayOnly = true;
                    }
                    break;
                default:
                    {
                        if (MisaliaSettings.Profile.CA.Handling == MobileConnectProfile.ConflictingApps.Manage.ASK && mode == ConflictingAppsMode.ConflictsFoundNotManagedYet)
                        {
                            modemInDisplayOnly = true;
                        }
                    }
                    break;
            }

           var e = new ConflictsFoundEventArgs(result, modemInDisplayOnly);
           DelegateHandler.AsyncInvoke(this.ConflictsFound, e);
        }

        #endregion


        #region Communication with the Process manager

        /// <summary>
        /// Stores the conflicts to deactivate and the conflicts to ignore in the profile and passes them to the process-to-service communicator.
        /// </summary>
        /// <param name="toBeDeactivated">id of conflicts which should be deactivated</param>
        /// <param name="toBeIgnored">id of conflicts which should be ignored</param>
        private void ManageConflicts(IEnumerable<short> toBeDeactivated, IEnumerable<short> toBeIgnored)
        {
            MobileConnectProfile.DetectedConflicts conflicts = this.mobileConnectProfile.CA.Conflicts;

            // Every stored entry with the id is updated, not just the first. An id not yet stored
            // is added after the inner loop, so the collection is never changed while it is being
            // enumerated.
            foreach (short deactivate in toBeDeactivated)
            {
                bool found = false;
                foreach (MobileConnectProfile.DetectedConflict conflict in conflicts)
                {
                    if (deactivate == conflict.Id)
                    {
                        conflict.Deactivate = true;
                        found = true;
                    }
                }

                if (!found)
                {
                    this.mobileConnectProfile.CA.Conflicts.Add(deactivate, true);
                }
            }

            // Ignoring runs second, so an id present in both lists ends up stored as not
            // deactivated.
            foreach (short ignore in toBeIgnored)
            {
                bool found = false;
                foreach (MobileConnectProfile.DetectedConflict conflict in conflicts)
                {
                    if (ignore == conflict.Id)
                    {
                        conflict.Deactivate = false;
                        found = true;
                    }
                }

                if (!found)
                {
                    this.mobileConnectProfile.CA.Conflicts.Add(ignore, false);
                }
            }

            // The communicator receives the same id lists that were just stored in the profile.
            this.processToServiceCommunicator.ManageConflicts(toBeDeactivated, toBeIgnored);
        }

        #endregion
    }
}
