namespace Galrotro.Core.Internals.ConflictHandling
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;

    using Galrotro.Base.Contracts;
    using Galrotro.Core.Contracts;
    using Galrotro.LogEngine;

    /// <summary>
    /// Manages conflicting applications, using the Galrotro Mobile Broadband conflict manager service.
    /// </summary>
    internal class ConflictHandling : IL2ConflictHandling
    {
        /// <summary>
        /// Registry settings.
        /// </summary>
        private readonly IL0GeneralRegistrySettings registrySettings;

        /// <summary>
        /// OpCo settings.
        /// </summary>
        private readonly IL0OpcoSettings opcoSettings;

        /// <summary>
        /// User settings.
        /// </summary>
        private readonly IL0UserSettings userSettings;

        /// <summary>
        /// Interface for communication with the conflict manager service.
        /// </summary>
        private readonly IL0ProcessToServiceCommunicator processToServiceCommunicator;

        /// <summary>
        /// Handles delegates.
        /// </summary>
        private readonly IL0DelegateHandler delegateHandler;

        /// <summary>
        /// Logger.
        /// </summary>
        private readonly Logger logger;

        /// <summary>
        /// All conflicts, that are declared as conflicting in the static OpCo settings.
        /// </summary>
        private readonly List<IL0ConflictingApplicationInfo> knownConflicts;

        /// <summary>
        /// Detected conflicts.
        /// </summary>
        private readonly List<Conflict> detectedConflicts;

        /// <summary>
        /// True, if the functionality is available.
        /// </summary>
        private bool isAvailable;

        /// <summary>
        /// Additional management mode the conflict manager is currently running in.
        /// </summary>
        private InternalConflictManagementMode internalManagementMode;

        /// <summary>
        /// For synchronization of the detected conflict information.
        /// </summary>
        private readonly object informationLock;

        /// <summary>
        /// Returns whether the conflict management functionality is available.
        /// </summary>
        public bool IsAvailable
        {
            // The lock makes this read consistent with Start, Stop and the service callbacks,
            // which change the flag under the same lock.
            get
            {
                bool result;

                lock (this.informationLock)
                {
                    result = this.isAvailable;
                }

                return result;
            }
        }

        /// <summary>
        /// Gets or sets the conflict management mode.
        /// </summary>
        public L2ConflictManagementMode ManagementMode
        {
            get
            {
                L2ConflictManagementMode result;

                // AskUser and AskUserAfterRestartOrResume have no public counterpart, so they and
                // Notify are all reported as Notify. Reading the mode therefore cannot tell
                // whether the user has decided yet.
                lock (this.informationLock)
                {
                    switch (this.internalManagementMode)
                    {
                        case InternalConflictManagementMode.Deactivate:
                            result = L2ConflictManagementMode.Deactivate;
                            break;
                        case InternalConflictManagementMode.Ignore:
                            result = L2ConflictManagementMode.Ignore;
                            break;
                        default:
                            result = L2ConflictManagementMode.Notify;
                            break;
                    }
                }

                return result;
            }

            set
            {
                lock (this.informationLock)
                {
                    // Before the service has confirmed its start, a new mode is dropped without a
                    // log entry and without being persisted.
                    if (!this.isAvailable)
                    {
                        return;
                    }

                    switch (value)
                    {
                        case L2ConflictManagementMode.Deactivate:
                            this.SetInternalModeToDeactivate();
                            break;
                        case L2ConflictManagementMode.Ignore:
                            this.SetInternalModeToIgnore();
                            break;
                        // Notify is accepted only while the internal mode is AskUser. From
                        // Deactivate or Ignore it is logged and ignored; use ResolveConflicts to
                        // switch to Notify from there.
                        case L2ConflictManagementMode.Notify:
                            this.SetInternalModeToNotify();
                            break;
                        default:
                            this.logger.Log(TraceLevel.Error, "ManagementMode.set: wrong value {0}", value);
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Occurs in Ask User mode, formerly known as Apply As Before mode, if the user has to be asked for the 
        /// conflictmanagement mode.
        /// </summary>
        public event MisaliaAction DecideConflictManagementMode;

        /// <summary>
        /// Occurs in Notify mode, formerly known as All Conflicts Known mode, if the user has to be asked for a conflict 
        /// decision.
        /// </summary>
        public event MisaliaAction DecideConflictResolution;

        /// <summary>
        /// Occurs in Deactivate mode whenever another conflicting application was detected and has been deactivated.
        /// </summary>
        public event Action<EventArgs> DeactivatedConflict;

        /// <summary>
        /// Starts the conflict handling.
        /// </summary>
        internal void Start()
        {
            lock (this.informationLock)
            {
                // Start is meant to run once per Stop. isAvailable only becomes true later, in
                // OnConflictManagerStarted, so a second Start issued before that callback would
                // start the service again.
                if (this.isAvailable)
                {
                    this.logger.Log(TraceLevel.Error, "Start: functionality is already available");
                    return;
                }

                // The setting is resolved by precedence. None in the registry or OpCo settings
                // disables the feature outright. Otherwise OpCo overrides the registry and the
                // user setting overrides both, each only when it is not NotSet. For example,
                // registry AskUser, OpCo NotSet and user Ignore give Ignore.
                var setting = this.registrySettings.ConflictManagerType;

                if (setting == L0ConflictManagerType.None)
                {
                    this.logger.Log(TraceLevel.Info, "Start: registry setting ConflictManagerType is None");
                    return;
                }

                var temporarySetting = this.opcoSettings.ConflictManagerType;

                if (temporarySetting == L0ConflictManagerType.None)
                {
                    this.logger.Log(TraceLevel.Info, "Start: OpCo setting ConflictManagerType is None");
                    return;
                }
                
                if (temporarySetting != L0ConflictManagerType.NotSet)
                {
                    setting = temporarySetting;
                }

                temporarySetting = this.userSettings.ConflictManagerType;

                if (temporarySetting != L0ConflictManagerType.NotSet)
                {
                    setting = temporarySetting;
                }

                // This only asks the service to start. The functionality becomes available when
                // ConflictManagerStarted arrives and the known conflicts have been loaded.
                this.StartWithSetting(setting);
            }
        }

        /// <summary>
        /// Stops the service. Once this service was stopped, the conflict management is no more available.
        /// </summary>
        internal void Stop()
        {
            lock (this.informationLock)
            {
                if (!this.isAvailable)
                {
                    return;
                }

                // Clearing the flag after the stop request makes every public call return without
                // effect from here on. Detected conflicts and the mode are kept.
                this.processToServiceCommunicator.StopConflictManager(true);
                this.isAvailable = false;
            }
        }

        /// <summary>
        /// Prepares the conflict handling for suspend of PC.
        /// </summary>
        internal void Hibernate()
        {
        }

        /// <summary>
        /// Called when PC was resumed from suspend..
        /// </summary>
        internal void Resume()
        {
            lock (this.informationLock)
            {
                if (!this.isAvailable)
                {
                    return;
                }

                // Resume only acts if the mode decision was postponed. Any other mode needs no new
                // question.
                if (this.internalManagementMode != InternalConflictManagementMode.AskUserAfterRestartOrResume)
                {
                    return;
                }

                // The mode is returned to AskUser before the check, so even when nothing is
                // unresolved the next detection will ask the user again.
                this.internalManagementMode = InternalConflictManagementMode.AskUser;
                var unresolvedConflictsExist = this.UnresolvedConflictsExist();

                if (!unresolvedConflictsExist)
                {
                    this.logger.Log(TraceLevel.Error, "Resume: there are no unresolved conflicts");
                    return;
                }

                // The event is raised asynchronously, so handlers run outside this lock and may
                // call back into this class.
                this.delegateHandler.AsyncInvoke(this.DecideConflictManagementMode);
            }
        }

        /// <summary>
        /// Can be called after the <see cref="DecideConflictManagementMode"/> action is called. If so, the conflict 
        /// decision will be asked again after a connection was established or after PC was resumed from suspend.
        /// </summary>
        public void PostponeConflictModeDecision()
        {
            lock (this.informationLock)
            {
                if (!this.isAvailable)
                {
                    return;
                }

                // Postponing is valid only while the mode question is still open. Switching to
                // AskUserAfterRestartOrResume stops OnActiveConflictsChanged from raising
                // DecideConflictManagementMode until Resume.
                if (this.internalManagementMode != InternalConflictManagementMode.AskUser)
                {
                    this.logger.Log(TraceLevel.Error, "PostponeConflictModeDecision: wrong mode {0}", this.internalManagementMode);
                    return;
                }

                this.internalManagementMode = InternalConflictManagementMode.AskUserAfterRestartOrResume;
            }
        }

        /// <summary>
        /// Gets existing conflicts.
        /// </summary>
        /// <param name="onlyUnresolved">Enables to filter out the already resolved ones.</param>
        /// <param name="conflicts">Contains the result set on return.</param>
        public void GetConflicts(bool onlyUnresolved, IList<IL2Conflict> conflicts)
        {
            lock (this.informationLock)
            {
                if (!this.isAvailable)
                {
                    return;
                }

                // The null check comes after the availability check, so a null list is accepted
                // without error while unavailable.
                if (conflicts == null)
                {
                    throw new ArgumentNullException("conflicts");
                }

                // The caller's list is cleared first and then refilled with the live Conflict
                // objects, not with copies.
                conflicts.Clear();

                foreach (var conflict in this.detectedConflicts)
                {
                    if (!onlyUnresolved || !conflict.Resolved)
                    {
                        conflicts.Add(conflict);
                    }
                }
            }
        }

        /// <summary>
        /// Can be called after the <see cref="DecideConflictResolution"/> action is called. If so, all detected and 
        /// passed conflicts will still be active and the decision will be asked again after a connection is established 
        /// or after PC was resumed from suspend.
        /// </summary>
        /// <param name="conflicts">Conflicts to be postponed.</param>
        public void PostponeConflictResolution(IEnumerable<IL2Conflict> conflicts)
        {
            lock (this.informationLock)
            {
                if (!this.isAvailable)
                {
                    return;
                }

                if (conflicts == null)
                {
                    throw new ArgumentNullException("conflicts");
                }

                // Postponing belongs to the Notify question only. In any other mode the whole call
                // is ignored.
                if (this.internalManagementMode != InternalConflictManagementMode.Notify)
                {
                    this.logger.Log(TraceLevel.Error, "PostponeConflictResolution: wrong mode {0}", this.internalManagementMode);
                    return;
                }

                foreach (var conflict in conflicts)
                {
                    if (conflict == null)
                    {
                        continue;
                    }

                    // Ids that are not among the detected conflicts are skipped without notice.
                    var id = conflict.Id;
                    var count = this.detectedConflicts.Count;

                    for (var i = 0; i < count; i++)
                    {
                        if (this.detectedConflicts[i].Id == id)
                        {
                            if (this.detectedConflicts[i].Resolved)
                            {
                                this.logger.Log(TraceLevel.Error, "PostponeConflictResolution: conflict {0} is already resolved", id);
                                break;
                            }

                            // A postponed conflict counts as resolved so that
                            // UnresolvedConflictsExist stops asking, and Postponed lets
                            // ResolveConflicts treat it as changed later. The service is not told
                            // anything, so the application keeps its current state.
                            this.detectedConflicts[i].Deactivated = false;
                            this.detectedConflicts[i].Resolved = true;
                            this.detectedConflicts[i].Postponed = true;

                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Is usually called after the <see cref="DecideConflictResolution"/> action but can be called at any time. If so, all passed 
        /// conflicts will immediately be resolved as decided.
        /// </summary>
        /// <param name="afterEvent">True, if this is called after the <see cref="DecideConflictResolution"/> action.</param>
        /// <param name="conflicts">Conflicts to be treated.</param>
        public void ResolveConflicts(bool afterEvent, IEnumerable<IL2Conflict> conflicts)
        {
            lock (this.informationLock)
            {
                if (!this.isAvailable)
                {
                    return;
                }

                if (conflicts == null)
                {
                    throw new ArgumentNullException("conflicts");
                }

                // A call that is not tied to the event may come in any mode and switches the
                // handler to Notify, persisting that choice. A call tied to the event in a
                // different mode is stale and is dropped.
                var wrongMode = this.internalManagementMode != InternalConflictManagementMode.Notify;

                if (afterEvent && wrongMode)
                {
                    this.logger.Log(TraceLevel.Error, "ResolveConflicts: wrong mode {0}", this.internalManagementMode);
                    return;
                }

                var justStarted = false;

                if (wrongMode)
                {
                    // Coming from Deactivate or Ignore, the service has applied one rule to
                    // everything. It is told to report all conflicts again, and every passed
                    // conflict is then re-sent even if its flags already match.
                    justStarted = this.internalManagementMode == InternalConflictManagementMode.Deactivate || this.internalManagementMode == InternalConflictManagementMode.Ignore;
                    this.internalManagementMode = InternalConflictManagementMode.Notify;
                    this.userSettings.ConflictManagerType = L0ConflictManagerType.Notify;

                    if (justStarted)
                    {
                        this.processToServiceCommunicator.NotifyAboutAllConflicts();
                    }
                }

                var deactivatedConflicts = new List<short>();
                var activatedConflicts = new List<short>();

                foreach (var conflict in conflicts)
                {
                    if (conflict == null)
                    {
                        continue;
                    }

                    var id = conflict.Id;
                    var deactivate = conflict.Deactivated;
                    var count = this.detectedConflicts.Count;

                    for (var i = 0; i < count; i++)
                    {
                        if (this.detectedConflicts[i].Id == id)
                        {
                            // A conflict is forwarded only if something actually changes: the mode
                            // has just been switched, it was unresolved or postponed, or its
                            // deactivation choice differs. This keeps the service from receiving
                            // repeated commands.
                            var change = justStarted || !this.detectedConflicts[i].Resolved || this.detectedConflicts[i].Postponed || this.detectedConflicts[i].Deactivated != deactivate;

                            if (!change)
                            {
                                break;
                            }

                            this.detectedConflicts[i].Deactivated = deactivate;
                            this.detectedConflicts[i].Resolved = true;
                            this.detectedConflicts[i].Postponed = false;

                            if (deactivate)
                            {
                                deactivatedConflicts.Add(id);
                            }
                            else
                            {
                                activatedConflicts.Add(id);
                            }

                            break;
                        }
                    }
                }

                // This is called even when both lists are empty, for example when every passed
                // conflict was unchanged.
                this.processToServiceCommunicator.ManageConflicts(deactivatedConflicts, activatedConflicts);
            }
        }

        /// <summary>
        /// Is called after conflicting applications have been detected, deactivated or reactivated.
        /// </summary>
        /// <param name="deactivated">Identifies the deactivated applications.</param>
        /// <param name="ignored">Identifies the ignored applications.</param>
        /// <param name="found">Identifies the found but not yet managed applications.</param>
        private void OnActiveConflictsChanged(IEnumerable<short> deactivated, IEnumerable<short> ignored, IEnumerable<short> found)
        {
            // A partial report is discarded as a whole rather than applied in part.
            if (deactivated == null || ignored == null || found == null)
            {
                this.logger.Log(TraceLevel.Warning, "OnActiveConflictsChanged: one of arguments is null");
                return;
            }

            // The three sequences are merged before taking the lock. In Notify mode they are
            // enumerated a second time below, so they must be re-enumerable.
            var conflicts = new List<short>(deactivated);
            conflicts.AddRange(ignored);
            conflicts.AddRange(found);

            lock (this.informationLock)
            {
                if (!this.isAvailable)
                {
                    return;
                }

                var informUser = false;
                var conflictDeactivatedInBackground = false;

                switch (this.internalManagementMode)
                {
                    // In Deactivate mode the service has already deactivated everything, so
                    // ignored and found ids are recorded as deactivated as well.
                    case InternalConflictManagementMode.Deactivate:
                        if (conflicts.Count > 0)
                        {
                            conflictDeactivatedInBackground = true;
                        }

                        this.SetInformationForDetectedConflicts(true, true, conflicts);

                        break;
                    case InternalConflictManagementMode.Ignore:
                        this.SetInformationForDetectedConflicts(true, false, conflicts);

                        break;
                    case InternalConflictManagementMode.Notify:
                        // This copy is used only to count the deactivated ids.
                        var modeForAllNow = new List<short>(deactivated);

                        if (modeForAllNow.Count > 0)
                        {
                            conflictDeactivatedInBackground = true;
                        }

                        // In Notify mode the three lists are recorded separately. Only found ids
                        // stay unresolved and lead to the question.
                        this.SetInformationForDetectedConflicts(true, true, deactivated);
                        this.SetInformationForDetectedConflicts(true, false, ignored);
                        this.SetInformationForDetectedConflicts(false, false, found);

                        informUser = true;

                        break;
                    case InternalConflictManagementMode.AskUser:
                    case InternalConflictManagementMode.AskUserAfterRestartOrResume:
                        // Before the mode is decided nothing counts as resolved. After a
                        // postponement the conflicts are still recorded, but the user is not asked
                        // until Resume.
                        this.SetInformationForDetectedConflicts(false, false, conflicts);

                        if (this.internalManagementMode == InternalConflictManagementMode.AskUser)
                        {
                            informUser = true;
                        }

                        break;
                    default:
                        this.logger.Log(TraceLevel.Error, "OnActiveConflictsChanged: wrong mode {0}", this.internalManagementMode);
                        return;
                }

                if (informUser)
                {
                    // Events fire only if at least one recorded conflict is still unresolved.
                    // Postponed conflicts count as resolved here.
                    var unresolvedConflictsExist = this.UnresolvedConflictsExist();

                    if (unresolvedConflictsExist)
                    {
                        if (this.internalManagementMode == InternalConflictManagementMode.AskUser)
                        {
                            this.delegateHandler.AsyncInvoke(this.DecideConflictManagementMode);
                        }
                        else
                        {
                            this.delegateHandler.AsyncInvoke(this.DecideConflictResolution);
                        }
                    }
                }

                if (conflictDeactivatedInBackground)
                {
                    this.delegateHandler.AsyncInvoke(this.DeactivatedConflict, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Is called after the service has been started.
        /// </summary>
        private void OnConflictManagerStarted()
        {
            lock (this.informationLock)
            {
                // isAvailable becomes true only if the known conflicts load successfully.
                // Otherwise every public operation stays a no-op.
                var success = this.processToServiceCommunicator.LoadSpecificConflictInformation(this.knownConflicts);

                if (!success)
                {
                    this.logger.Log(TraceLevel.Error, "OnConflictManagerStarted: application conflicts are missing");
                    return;
                }

                this.isAvailable = true;
            }
        }

        /// <summary>
        /// Is called when the service has been stopped. In this case processToRestartArray contains all the relevant applications that should be restarted.
        /// </summary>
        /// <param name="processToRestartArray">Identifies the relevant applications.</param>
        private void OnConflictManagerStopped(IEnumerable<string> processToRestartArray)
        {
            // Each entry is started as a separate process under its own file name. This happens
            // outside the information lock.
            foreach (var processFileName in processToRestartArray)
            {
                this.logger.Log(TraceLevel.Info, "Restart process: " + processFileName);
                var process = new Process { StartInfo = { FileName = processFileName }};
                process.Start();
            }
        }

        /// <summary>
        /// Starts the service with given setting.
        /// </summary>
        /// <param name="currentSetting">Specifies the setting to be used.</param>
        private void StartWithSetting(L0ConflictManagerType currentSetting)
        {
            switch (currentSetting)
            {
                // AskUser is not written to the user settings, so the question comes up again on
                // each start. The service runs in notify mode so that detections are reported and
                // nothing is acted on yet.
                case L0ConflictManagerType.AskUser:
                    this.internalManagementMode = InternalConflictManagementMode.AskUser;
                    this.processToServiceCommunicator.StartConflictManagerInNotifyMode();
                    break;
                case L0ConflictManagerType.Disable:
                    this.internalManagementMode = InternalConflictManagementMode.Deactivate;
                    this.userSettings.ConflictManagerType = L0ConflictManagerType.Disable;
                    this.processToServiceCommunicator.StartConflictManagerInDeactivateMode();
                    break;
                case L0ConflictManagerType.Ignore:
                    this.internalManagementMode = InternalConflictManagementMode.Ignore;
                    this.userSettings.ConflictManagerType = L0ConflictManagerType.Ignore;
                    this.processToServiceCommunicator.StartConflictManagerInIgnoreMode();
                    break;
                case L0ConflictManagerType.Notify:
                    this.internalManagementMode = InternalConflictManagementMode.Notify;
                    this.userSettings.ConflictManagerType = L0ConflictManagerType.Notify;
                    this.processToServiceCommunicator.StartConflictManagerInNotifyMode();
                    break;
                default:
                    this.logger.Log(TraceLevel.Error, "StartWithSetting: wrong setting {0}", currentSetting);
                    break;
            }
        }

        /// <summary>
        /// Sets the internal mode from ask user or ignore to deactivate.
        /// </summary>
        private void SetInternalModeToDeactivate()
        {
            // Calling this again in Deactivate mode does nothing, which avoids another round trip
            // to the service.
            if (this.internalManagementMode == InternalConflictManagementMode.Deactivate)
            {
                return;
            }

            this.internalManagementMode = InternalConflictManagementMode.Deactivate;
            this.userSettings.ConflictManagerType = L0ConflictManagerType.Disable;
            // The service deactivates everything. The local flags are then overwritten to match,
            // including conflicts that were postponed.
            this.processToServiceCommunicator.DeactivateAllConflicts();
            this.SetResolutionForAllDetectedConflicts(true);
        }

        /// <summary>
        /// Sets the internal mode from ask user or deactivate to ignore.
        /// </summary>
        private void SetInternalModeToIgnore()
        {
            if (this.internalManagementMode == InternalConflictManagementMode.Ignore)
            {
                return;
            }

            this.internalManagementMode = InternalConflictManagementMode.Ignore;
            this.userSettings.ConflictManagerType = L0ConflictManagerType.Ignore;
            this.processToServiceCommunicator.IgnoreAllConflicts();
            this.SetResolutionForAllDetectedConflicts(false);
        }

        /// <summary>
        /// Sets the internal mode from ask user to notify.
        /// </summary>
        private void SetInternalModeToNotify()
        {
            if (this.internalManagementMode != InternalConflictManagementMode.AskUser)
            {
                this.logger.Log(TraceLevel.Error, "SetInternalModeToNotify: wrong mode {0}", this.internalManagementMode);
                return;
            }

            // The mode is persisted before the unresolved check, so Notify sticks even when no
            // question is raised.
            this.internalManagementMode = InternalConflictManagementMode.Notify;
            this.userSettings.ConflictManagerType = L0ConflictManagerType.Notify;
            var unresolvedConflictsExist = this.UnresolvedConflictsExist();

            if (!unresolvedConflictsExist)
            {
                this.logger.Log(TraceLevel.Error, "SetInternalModeToNotify: there are no unresolved conflicts");
                return;
            }

            this.delegateHandler.AsyncInvoke(this.DecideConflictResolution);
        }

        /// <summary>
        /// Sets resolution for all detected conflicts.
        /// </summary>
        /// <param name="deactivateThem">Specifies whether conflicting applications should be deactivated.</param>
        private void SetResolutionForAllDetectedConflicts(bool deactivateThem)
        {
            var count = this.detectedConflicts.Count;

            for (var i = 0; i < count; i++)
            {
                this.detectedConflicts[i].Deactivated = deactivateThem;
                this.detectedConflicts[i].Resolved = true;
                this.detectedConflicts[i].Postponed = false;
            }
        }

        /// <summary>
        /// Returns whether at least one conflict is unresolved.
        /// </summary>
        /// <returns>True, if there is at least one unresolved conflict.</returns>
        private bool UnresolvedConflictsExist()
        {
            foreach (var conflict in this.detectedConflicts)
            {
                if (!conflict.Resolved)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Sets information for all passed detected conflicts.
        /// </summary>
        /// <param name="resolveThem">Is new resolution.</param>
        /// <param name="deactivateThem">Indicates whether new conflicting applications should be deactivated.</param>
        /// <param name="conflicts">Conflicts to be set.</param>
        private void SetInformationForDetectedConflicts(bool resolveThem, bool deactivateThem, IEnumerable<short> conflicts)
        {
            bool conflictExists;
            var count = 0;

            foreach (var conflict in conflicts)
            {
                conflictExists = false;
                // The count is read again for each id because AddDetectedConflict can grow the
                // list during this loop.
                count = this.detectedConflicts.Count;

                for (var i = 0; i < count; i++)
                {
                    if (this.detectedConflicts[i].Id == conflict)
                    {
                        this.detectedConflicts[i].Deactivated = deactivateThem;
                        // Setting an existing entry drops any Postponed state it had.
                        this.detectedConflicts[i].Resolved = resolveThem;
                        this.detectedConflicts[i].Postponed = false;
                        conflictExists = true;
                        break;
                    }
                }

                if (!conflictExists)
                {
                    this.AddDetectedConflict(conflict, resolveThem, deactivateThem);
                }
            }
        }

        /// <summary>
        /// Just adds a detected conflict.
        /// </summary>
        /// <param name="id">The conflict identifier.</param>
        /// <param name="resolveIt">Is new resolution.</param>
        /// <param name="deactivateIt">Indicates whether new conflicting applications should be deactivated.</param>
        private void AddDetectedConflict(short id, bool resolveIt, bool deactivateIt)
        {
            // Only ids listed in knownConflicts are added, since the display name comes from
            // there. Unknown ids are dropped without notice and never show up in GetConflicts.
            foreach (var knownConflict in this.knownConflicts)
            {
                if (knownConflict.Id == id)
                {
                    var conflict = new Conflict(id, knownConflict.GuiName)
                    {
                        Deactivated = deactivateIt,
                        Resolved = resolveIt,
                        Postponed = false
                    };

                    this.detectedConflicts.Add(conflict);

                    break;
                }
            }
        }

        /// <summary>
        /// Internal constructor to prevent creation of instances in test assemblies.
        /// </summary>
        /// <param name="registrySettings">Registry settings.</param>
        /// <param name="opcoSettings">OpCo settings.</param>
        /// <param name="userSettings">User settings.</param>
        /// <param name="communicator">Interface for communication with the conflict manager service.</param>
        /// <param name="delegateHandler">Handles delegates.</param>
        internal ConflictHandling(IL0GeneralRegistrySettings registrySettings, IL0OpcoSettings opcoSettings, IL0UserSettings userSettings, IL0ProcessToServiceCommunicator communicator, IL0DelegateHandler delegateHandler)
        {
            if (registrySettings == null)
            {
                throw new ArgumentNullException("registrySettings");
            }

            if (opcoSettings == null)
            {
                throw new ArgumentNullException("opcoSettings");
            }

            if (userSettings == null)
            {
                throw new ArgumentNullException("userSettings");
            }

            if (communicator == null)
            {
                throw new ArgumentNullException("communicator");
            }

            if (delegateHandler == null)
            {
                throw new ArgumentNullException("delegateHandler");
            }

            this.registrySettings = registrySettings;
            this.opcoSettings = opcoSettings;
            this.userSettings = userSettings;
            this.processToServiceCommunicator = communicator;
            this.delegateHandler = delegateHandler;

            // The logger is created before the service handlers are attached, so callbacks can
            // always log.
            this.logger = LoggerProvider.GetKnownLogger(KnownLoggerType.CoreGeneral, "CONFLICT");

            this.isAvailable = false;
            this.knownConflicts = new List<IL0ConflictingApplicationInfo>();
            this.detectedConflicts = new List<Conflict>();
            // The default mode is AskUser until Start replaces it. Nothing is available until the
            // service confirms its start.
            this.internalManagementMode = InternalConflictManagementMode.AskUser;
            this.informationLock = new object();

            // The handlers are attached once here and never detached. Stop only clears
            // isAvailable, and the callbacks check that flag.
            this.processToServiceCommunicator.ActiveConflictsChanged += this.OnActiveConflictsChanged;
            this.processToServiceCommunicator.ConflictManagerStarted += this.OnConflictManagerStarted;
            this.processToServiceCommunicator.ConflictManagerStopped += this.OnConflictManagerStopped;

            this.logger.Log(TraceLevel.Info, "module created");
        }
    }
}
