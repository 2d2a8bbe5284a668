/*
 * Tracks conflicting applications reported by a service and decides, under one lock, whether they
 * are deactivated, ignored or shown to the user. Start merges the registry, OpCo and user settings
 * into one starting mode and asks the communicator to start the conflict manager. The class
 * becomes available only when the ConflictManagerStarted callback has loaded the list of known
 * conflicts. After that, ActiveConflictsChanged callbacks update detectedConflicts and, depending
 * on the mode, raise DecideConflictManagementMode, DecideConflictResolution or DeactivatedConflict
 * through the delegate handler. The public members let a caller read the conflicts, choose a mode,
 * postpone that choice, or resolve single conflicts, which are forwarded to the service through
 * ManageConflicts.
 */
using System;
using System.Collections.Generic;
using Galrotro.Base.Contracts;
using Galrotro.Core.Contracts;
using Galrotro.LogEngine;

namespace Galrotro.Core.Internals.ConflictHandling
{
    /// <summary>
    /// After construction, every read or write of the mode, availability flag and conflict lists
    /// happens under informationLock; OnConflictManagerStopped is the exception and only restarts
    /// processes.
    /// </summary>
    internal class ConflictHandling : IL2ConflictHandling
    {
        #region Construction and initialization.
        //---------------------------------------------------------------------------------
        internal ConflictHandling(IL0GeneralRegistrySettings registrySettings,
            IL0OpcoSettings opcoSettings, IL0UserSettings userSettings,
            IL0ProcessToServiceCommunicator communicator, IL0DelegateHandler delegateHandler)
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
            processToServiceCommunicator = communicator;
            this.delegateHandler = delegateHandler;

            logger = LoggerProvider.GetKnownLogger(KnownLoggerType.Default, "CONFLICT");

            isAvailable = false;
            knownConflicts = new List<IL0ConflictingApplicationInfo>();
            detectedConflicts = new List<Conflict>();
            internalManagementMode = InternalConflictManagementMode.AskUser;
            informationLock = new object();

            processToServiceCommunicator.ActiveConflictsChanged += OnActiveConflictsChanged;
            processToServiceCommunicator.ConflictManagerStarted += OnConflictManagerStarted;
            processToServiceCommunicator.ConflictManagerStopped += OnConflictManagerStopped;

            logger.Log(System.Diagnostics.TraceLevel.Info, "module created");
        }
        //---------------------------------------------------------------------------------
        internal void Start()
        {
            // Settings are layered: the registry value is the base, a non-Unknown OpCo value
            // overrides it, and a non-Unknown user value overrides that. A None in the registry or
            // OpCo returns before the user setting is read.
            lock (informationLock)
            {
                if (isAvailable)
                {
                    logger.Log(System.Diagnostics.TraceLevel.Error, "Start: functionality is already available");
                    return;
                }

                // Example: registry Notify, OpCo Unknown and user Ignore give Ignore; registry
                // Notify, OpCo Deactivate and user Unknown give Deactivate.
                L0ConflictManagerType currentSetting = registrySettings.ConflictManagerType;
                if (currentSetting == L0ConflictManagerType.None)
                {
                    logger.Log(System.Diagnostics.TraceLevel.Info, "Start: registry setting ConflictManagerType is None");
                    return;  // it means that other processes shouldn't check whether there are conflicting processes; but also the check for conflicts in L2 shouldn't be performed
                }

                L0ConflictManagerType opcoSetting = opcoSettings.ConflictManagerType;
                if (opcoSetting == L0ConflictManagerType.None)
                {
                    logger.Log(System.Diagnostics.TraceLevel.Info, "Start: OpCo setting ConflictManagerType is None");
                    return;  // it means that other processes shouldn't check whether there are conflicting processes; but also the check for conflicts in L2 shouldn't be performed
                }
                // Unknown from OpCo carries no choice, so the registry value stays.
                if (opcoSetting != L0ConflictManagerType.Unknown)
                {
                    currentSetting = opcoSetting;
                }

                L0ConflictManagerType userSetting = userSettings.ConflictManagerType;
                // A user value of None is not caught here; it reaches StartWithSetting, which only
                // logs it, so no manager is started.
                if (userSetting != L0ConflictManagerType.Unknown)
                {
                    currentSetting = userSetting;
                }
                
                // isAvailable is not set here; it becomes true later in OnConflictManagerStarted,
                // once the service has started and the conflict information has loaded.
                StartWithSetting(currentSetting);
            }
        }
        //---------------------------------------------------------------------------------
        internal void Stop()
        {
            // Does nothing unless available. If Stop runs after Start but before
            // ConflictManagerStarted has arrived, isAvailable is still false and no stop request
            // is sent.
            lock (informationLock)
            {
                if (!isAvailable)
                {
                    return;
                }
                processToServiceCommunicator.StopConflictManager(true);

                isAvailable = false;
            }
        }
        //---------------------------------------------------------------------------------
        internal void Hibernate()
        {
        }
        //---------------------------------------------------------------------------------
        internal void Resume()
        {
            // Acts only when the user postponed the mode decision (AskUserAfterRestartOrResume).
            // It switches back to AskUser and, if any detected conflict is still unresolved,
            // raises DecideConflictManagementMode so the user is asked again.
            lock (informationLock)
            {
                if (!isAvailable)
                {
                    return;
                }

                if (internalManagementMode != InternalConflictManagementMode.AskUserAfterRestartOrResume)
                {
                    return;
                }
                // The mode is reset even when nothing is unresolved, so the next
                // ActiveConflictsChanged with unresolved conflicts asks the user.
                internalManagementMode = InternalConflictManagementMode.AskUser;

                bool unresolvedConflictsExist = UnresolvedConflictsExist();
                if (!unresolvedConflictsExist)
                {
                    logger.Log(System.Diagnostics.TraceLevel.Error, "Resume: there are no unresolved conflicts");
                    return;
                }

                delegateHandler.AsyncInvoke(DecideConflictManagementMode);
            }
        }
        //---------------------------------------------------------------------------------
        #endregion Construction and initialization.

        #region  IL2ConflictHandling
        //---------------------------------------------------------------------------------
        public bool IsAvailable
        {
            get
            {
                bool returnValue;
                // Read under the lock so the caller sees the value written by Start, Stop or
                // OnConflictManagerStarted on another thread.
                lock (informationLock)
                {
                    returnValue = isAvailable;
                }

                return returnValue;
            }
        }
        //---------------------------------------------------------------------------------
        public L2ConflictManagementMode ManagementMode
        {
            get
            {
                lock (informationLock)
                {
                    // AskUser, AskUserAfterRestartOrResume and Notify all map to Notify through
                    // the default branch, so a caller cannot tell a pending user decision from
                    // Notify through this property.
                    switch (internalManagementMode)
                    {
                        case InternalConflictManagementMode.Deactivate:
                            return L2ConflictManagementMode.Deactivate;

                        case InternalConflictManagementMode.Ignore:
                            return L2ConflictManagementMode.Ignore;

                        default:
                            return L2ConflictManagementMode.Notify;
                    }
                }
            }
            set
            {
                lock (informationLock)
                {
                    // A mode set while unavailable is dropped rather than stored.
                    if (!isAvailable)
                    {
                        return;
                    }

                    switch (value)
                    {
                        case L2ConflictManagementMode.Deactivate:
                            SetInternalModeToDeactivate();
                            break;

                        case L2ConflictManagementMode.Ignore:
                            SetInternalModeToIgnore();
                            break;

                        // Notify is accepted only from AskUser (see SetInternalModeToNotify). From
                        // Deactivate or Ignore it is logged and ignored; ResolveConflicts is the
                        // path that moves those modes to Notify.
                        case L2ConflictManagementMode.Notify:
                            SetInternalModeToNotify();
                            break;

                        default:
                            logger.Log(System.Diagnostics.TraceLevel.Error, "ManagementMode.set: wrong value {0}", value);
                            break;
                    }
                }
            }
        }
        //---------------------------------------------------------------------------------
        public void PostponeConflictModeDecision()
        {
            // Valid only in AskUser. AskUserAfterRestartOrResume stops OnActiveConflictsChanged
            // from raising DecideConflictManagementMode until Resume switches back.
            lock (informationLock)
            {
                if (!isAvailable)
                {
                    return;
                }

                if (internalManagementMode != InternalConflictManagementMode.AskUser)
                {
                    logger.Log(System.Diagnostics.TraceLevel.Error, "PostponeConflictModeDecision: wrong mode {0}", internalManagementMode);
                    return;
                }

                internalManagementMode = InternalConflictManagementMode.AskUserAfterRestartOrResume;
            }
        }
        //---------------------------------------------------------------------------------
        public void GetConflicts(bool onlyUnresolved, IList<IL2Conflict> conflicts)
        {
            // When unavailable the list is left untouched, even if it is null, because the null
            // check comes after the availability check.
            lock (informationLock)
            {
                if (!isAvailable)
                {
                    return;
                }

                if (conflicts == null)
                {
                    throw new ArgumentNullException("conflicts");
                }
                // The list is refilled with the live Conflict objects in detection order, so later
                // state changes show through them. Example: with A resolved and B unresolved,
                // onlyUnresolved true gives [B] and false gives [A, B].
                conflicts.Clear();

                foreach (Conflict currentConflict in detectedConflicts)
                {
                    if (onlyUnresolved && currentConflict.Resolved)
                    {
                        continue;
                    }

                    conflicts.Add(currentConflict);
                }
            }
        }
        //---------------------------------------------------------------------------------
        public void PostponeConflictResolution(IEnumerable<IL2Conflict> conflicts)
        {
            // Acts only in Notify mode. Each matching conflict that is not yet resolved becomes
            // resolved, not deactivated and postponed. Nothing is sent to the service.
            lock (informationLock)
            {
                if (!isAvailable)
                {
                    return;
                }

                if (conflicts == null)
                {
                    throw new ArgumentNullException("conflicts");
                }

                if (internalManagementMode != InternalConflictManagementMode.Notify)
                {
                    logger.Log(System.Diagnostics.TraceLevel.Error, "PostponeConflictResolution: wrong mode {0}", internalManagementMode);
                    return;
                }

                foreach (IL2Conflict currentConflict in conflicts)
                {
                    if (currentConflict == null)
                    {
                        continue;
                    }

                    short currentId = currentConflict.Id;

                    // Search for the conflict with this id.
                    int detectedConflictsCount = detectedConflicts.Count;
                    // Linear search by Id: the first match wins and the loop breaks, so each input
                    // Id updates at most one detected conflict. Null entries and Ids not in
                    // detectedConflicts are skipped silently.
                    for (int j = 0; j < detectedConflictsCount; j++)
                    {
                        if (detectedConflicts[j].Id != currentId)
                        {
                            continue;
                        }

                        // We have found the conflict.
                        if (detectedConflicts[j].Resolved)
                        {
                            logger.Log(System.Diagnostics.TraceLevel.Error, "PostponeConflictResolution: conflict {0} is already resolved", currentId);
                            break;
                        }

                        // Resolved stops UnresolvedConflictsExist from counting the conflict.
                        // Postponed keeps it eligible in ResolveConflicts, whose update condition
                        // is true for postponed conflicts.
                        detectedConflicts[j].Deactivated = false;
                        detectedConflicts[j].Resolved = true;
                        detectedConflicts[j].Postponed = true;
                        break;
                    }
                }
            }
        }
        //---------------------------------------------------------------------------------
        public void ResolveConflicts(bool afterEvent, IEnumerable<IL2Conflict> conflicts)
        {
            // Applies per-conflict choices. With afterEvent true it requires Notify mode; with
            // afterEvent false it first forces Notify and stores Notify in the user settings. Once
            // these checks pass, the changed conflicts are split into deactivate and activate Id
            // lists and sent through ManageConflicts, even when both lists are empty.
            bool notifyMode;
            bool changeToNotifyMode;
            List<short> deactivateConflict;
            List<short> activateConflict;

            lock (informationLock)
            {
                if (!isAvailable)
                {
                    return;
                }

                if (conflicts == null)
                {
                    throw new ArgumentNullException("conflicts");
                }

                notifyMode = (internalManagementMode == InternalConflictManagementMode.Notify);
                if (afterEvent)
                {
                    if(!notifyMode)
                    {
                        logger.Log(System.Diagnostics.TraceLevel.Error, "ResolveConflicts: wrong mode {0}", internalManagementMode);
                        return;
                    }
                }

                // First, make sure that conflict mode is set to Notify
                changeToNotifyMode = false;
                // Coming from Deactivate or Ignore, NotifyAboutAllConflicts is requested and every
                // listed conflict is updated through changeToNotifyMode. Coming from either
                // AskUser mode, nothing extra is requested, since StartWithSetting started the
                // service in notify mode for AskUser.
                if (!notifyMode)
                {
                    changeToNotifyMode = (internalManagementMode == InternalConflictManagementMode.Deactivate) || (internalManagementMode == InternalConflictManagementMode.Ignore);

                    internalManagementMode = InternalConflictManagementMode.Notify;
                    userSettings.ConflictManagerType = L0ConflictManagerType.Notify;

                    if (changeToNotifyMode)
                    {
                        processToServiceCommunicator.NotifyAboutAllConflicts();
                    }
                }

                // Collect the IDs for deactivation and ignoring.
                deactivateConflict = new List<short>();
                activateConflict = new List<short>();
                foreach (IL2Conflict currentConflict in conflicts)
                {
                    if (currentConflict == null)
                    {
                        continue;
                    }

                    short currentId = currentConflict.Id;
                    bool currentDeactivated = currentConflict.Deactivated;

                    // Search for the conflict with this id.
                    int detectedConflictsCount = detectedConflicts.Count;
                    for (int j = 0; j < detectedConflictsCount; j++)
                    {
                        if (detectedConflicts[j].Id != currentId) 
                        {
                            continue;
                        }

                        // We have found the conflict.
                        bool conditionA = changeToNotifyMode ||
                            !detectedConflicts[j].Resolved || detectedConflicts[j].Postponed ||
                            (detectedConflicts[j].Deactivated != currentDeactivated);
                        // A conflict is updated when the mode just left Deactivate or Ignore, when
                        // it is unresolved, when it was postponed, or when the requested
                        // Deactivated differs from the stored one. Otherwise it is skipped and
                        // nothing is sent for it. Example: stored resolved, not postponed,
                        // Deactivated false, mode already Notify: a request of false is skipped, a
                        // request of true is updated and added to deactivateConflict.
                        if (!conditionA)
                        {
                            break;
                        }

                        detectedConflicts[j].Deactivated = currentDeactivated;
                        detectedConflicts[j].Resolved = true;
                        detectedConflicts[j].Postponed = false;
                        if (currentDeactivated)
                        {
                            deactivateConflict.Add(currentId);
                        }
                        else
                        {
                            activateConflict.Add(currentId);
                        }
                        break;
                    }
                }

                // Called while informationLock is still held.
                processToServiceCommunicator.ManageConflicts(deactivateConflict, activateConflict);
            }
        }
        //---------------------------------------------------------------------------------
        public event Action DecideConflictManagementMode;
        //---------------------------------------------------------------------------------
        public event Action DecideConflictResolution;
        //---------------------------------------------------------------------------------
        public event Action<EventArgs> DeactivatedConflict;
        //---------------------------------------------------------------------------------
        #endregion IL2ConflictHandling

        #region  Private event handlers.
        //---------------------------------------------------------------------------------
        private void OnActiveConflictsChanged(IEnumerable<short> deactivated, IEnumerable<short> ignored, IEnumerable<short> found)
        {
            // The null check and the combined list are built before the lock. The combined list
            // serves the modes that treat every reported conflict alike.
            if (deactivated == null || ignored == null || found == null)
            {
                logger.Log(System.Diagnostics.TraceLevel.Warning, "OnActiveConflictsChanged: one of arguments is null");
                return;
            }

            List<short> deactivatedIgnoredAndFound = new List<short>(deactivated);
            deactivatedIgnoredAndFound.AddRange(ignored);
            deactivatedIgnoredAndFound.AddRange(found);

            lock (informationLock)
            {
                if (!isAvailable)
                {
                    return;
                }

                bool raiseEventCMM = false;
                bool sendActionD = false;

                // Deactivate records every reported conflict as resolved and deactivated, and
                // Ignore as resolved and not deactivated. Notify keeps the service's split:
                // deactivated and ignored are resolved, found stays unresolved. Both AskUser modes
                // record everything as unresolved and not deactivated until the user decides.
                switch (internalManagementMode)
                {
                    case InternalConflictManagementMode.Deactivate:
                        if (deactivatedIgnoredAndFound.Count > 0)
                        {
                            sendActionD = true;
                        }
                        SetInformationForDetectedConflicts(true, true, deactivatedIgnoredAndFound);
                        break;

                    case InternalConflictManagementMode.Ignore:
                        SetInformationForDetectedConflicts(true, false, deactivatedIgnoredAndFound);
                        break;

                    case InternalConflictManagementMode.Notify:
                        // The copy is made only to count the deactivated sequence.
                        List<short> deactivatedCopy = new List<short>(deactivated);
                        if (deactivatedCopy.Count > 0)
                        {
                            sendActionD = true;
                        }
                        SetInformationForDetectedConflicts(true, true, deactivated);
                        SetInformationForDetectedConflicts(true, false, ignored);
                        SetInformationForDetectedConflicts(false, false, found);
                        raiseEventCMM = true;
                        break;

                    case InternalConflictManagementMode.AskUser:
                    case InternalConflictManagementMode.AskUserAfterRestartOrResume:
                        SetInformationForDetectedConflicts(false, false, deactivatedIgnoredAndFound);
                        if (internalManagementMode == InternalConflictManagementMode.AskUser)
                        {
                            raiseEventCMM = true;
                        }
                        break;

                    default:
                        logger.Log(System.Diagnostics.TraceLevel.Error, "OnActiveConflictsChanged: wrong mode {0}", internalManagementMode);
                        return;
                }

                // In AskUser the event is DecideConflictManagementMode and in Notify it is
                // DecideConflictResolution. AskUserAfterRestartOrResume raises neither, and
                // nothing is raised when every detected conflict is resolved. Example: Notify with
                // found = {5}, where 5 is a known conflict, leaves 5 unresolved, so
                // DecideConflictResolution is raised.
                if (raiseEventCMM)
                {
                    bool unresolvedConflictsExist = UnresolvedConflictsExist();
                    if (unresolvedConflictsExist)
                    {
                        if (internalManagementMode == InternalConflictManagementMode.AskUser)
                        {
                            delegateHandler.AsyncInvoke(DecideConflictManagementMode);
                        }
                        else
                        {
                            delegateHandler.AsyncInvoke(DecideConflictResolution);
                        }
                    }
                }

                // Raised with EventArgs.Empty whenever Deactivate mode gets any report, or Notify
                // mode gets any deactivated Id, even if that conflict was already recorded as
                // deactivated.
                if (sendActionD)
                {
                    delegateHandler.AsyncInvoke<EventArgs>(DeactivatedConflict, EventArgs.Empty);
                }
            }
        }
        //---------------------------------------------------------------------------------
        private void OnConflictManagerStarted()
        {
            bool prepared;
            // Fills knownConflicts from the service, and the class becomes available only if that
            // succeeds. AddDetectedConflict looks Ids up in knownConflicts, so a later reported Id
            // missing from it is never recorded.
            lock (informationLock)
            {
                prepared = processToServiceCommunicator.LoadSpecificConflictInformation(knownConflicts);
                if (!prepared)
                {
                    logger.Log(System.Diagnostics.TraceLevel.Error, "OnConflictManagerStarted: application conflicts are missing");
                    return;
                }

                isAvailable = true;
            }
        }
        //---------------------------------------------------------------------------------
        private void OnConflictManagerStopped(IEnumerable<string> processToRestartArray)
        {
            // Runs without the lock and without checking isAvailable. Each string is started as a
            // file name through Process with default StartInfo, and the Process object is disposed
            // right after Start, which releases it without ending the started process.
            foreach (string currentProcessToRestart in processToRestartArray)
            {
                logger.Log(System.Diagnostics.TraceLevel.Info, "Restart process: " + currentProcessToRestart);
                using(var tmpProcess = new System.Diagnostics.Process())
                {
                    tmpProcess.StartInfo.FileName = currentProcessToRestart;
                    tmpProcess.Start();
                }
            }
        }
        //---------------------------------------------------------------------------------
        #endregion Private event handlers.

        #region  Private helpers.
        //---------------------------------------------------------------------------------
        private void StartWithSetting(L0ConflictManagerType currentSetting)
        {
            // AskUser starts the service in notify mode and leaves the user setting unchanged, so
            // the user is asked again at the next start. The other three write the chosen mode to
            // the user settings, so from then on the user value overrides the registry and OpCo
            // values in Start.
            switch (currentSetting)
            {
                case L0ConflictManagerType.AskUser:
                    internalManagementMode = InternalConflictManagementMode.AskUser;
                    processToServiceCommunicator.StartConflictManagerInNotifyMode();
                    break;

                case L0ConflictManagerType.Deactivate:
                    internalManagementMode = InternalConflictManagementMode.Deactivate;
                    userSettings.ConflictManagerType = L0ConflictManagerType.Deactivate;
                    processToServiceCommunicator.StartConflictManagerInDeactivateMode();
                    break;

                case L0ConflictManagerType.Ignore:
                    internalManagementMode = InternalConflictManagementMode.Ignore;
                    userSettings.ConflictManagerType = L0ConflictManagerType.Ignore;
                    processToServiceCommunicator.StartConflictManagerInIgnoreMode();
                    break;

                case L0ConflictManagerType.Notify:
                    internalManagementMode = InternalConflictManagementMode.Notify;
                    userSettings.ConflictManagerType = L0ConflictManagerType.Notify;
                    processToServiceCommunicator.StartConflictManagerInNotifyMode();
                    break;

                default:     // currentSetting == L0ConflictManagerType.None || currentSetting == L0ConflictManagerType.Unknown
                    logger.Log(System.Diagnostics.TraceLevel.Error, "StartWithSetting: wrong setting {0}", currentSetting);
                    break;
            }
        }
        //---------------------------------------------------------------------------------
        private void SetInternalModeToDeactivate()
        {
            // Does nothing when already in Deactivate. Otherwise it stores the choice, asks the
            // service to deactivate all conflicts, and marks every detected conflict resolved and
            // deactivated, which also clears any Postponed flag.
            if (internalManagementMode == InternalConflictManagementMode.Deactivate)
            {
                return;
            }

            internalManagementMode = InternalConflictManagementMode.Deactivate;
            userSettings.ConflictManagerType = L0ConflictManagerType.Deactivate;
            processToServiceCommunicator.DeactivateAllConflicts();

            SetResolutionForAllDetectedConflicts(true);
        }
        //---------------------------------------------------------------------------------
        private void SetInternalModeToIgnore()
        {
            // Mirrors SetInternalModeToDeactivate: it stores Ignore, asks the service to ignore
            // all conflicts, and marks every detected conflict resolved and not deactivated.
            if (internalManagementMode == InternalConflictManagementMode.Ignore)
            {
                return;
            }

            internalManagementMode = InternalConflictManagementMode.Ignore;
            userSettings.ConflictManagerType = L0ConflictManagerType.Ignore;
            processToServiceCommunicator.IgnoreAllConflicts();

            SetResolutionForAllDetectedConflicts(false);
        }
        //---------------------------------------------------------------------------------
        private void SetInternalModeToNotify()
        {
            // Allowed only from AskUser. Unlike ResolveConflicts it sends nothing to the service.
            // If conflicts remain unresolved, DecideConflictResolution is raised so the user can
            // choose per conflict.
            if (internalManagementMode != InternalConflictManagementMode.AskUser)
            {
                logger.Log(System.Diagnostics.TraceLevel.Error, "SetInternalModeToNotify: wrong mode {0}", internalManagementMode);
                return;
            }

            internalManagementMode = InternalConflictManagementMode.Notify;
            userSettings.ConflictManagerType = L0ConflictManagerType.Notify;

            bool unresolvedConflictsExist = UnresolvedConflictsExist();
            if (!unresolvedConflictsExist)
            {
                logger.Log(System.Diagnostics.TraceLevel.Error, "SetInternalModeToNotify: there are no unresolved conflicts");
                return;
            }

            delegateHandler.AsyncInvoke(DecideConflictResolution);
        }
        //---------------------------------------------------------------------------------
        private void SetResolutionForAllDetectedConflicts(bool deactivateThem)
        {
            // Touches only conflicts already detected; conflicts reported later are recorded by
            // OnActiveConflictsChanged under the new mode.
            int detectedConflictsCount = detectedConflicts.Count;
            for (int i = 0; i < detectedConflictsCount; i++)
            {
                detectedConflicts[i].Deactivated = deactivateThem;
                detectedConflicts[i].Resolved = true;           // this is what is different from SetInformationForDetectedConflicts
                detectedConflicts[i].Postponed = false;
            }
        }
        //---------------------------------------------------------------------------------
        private bool UnresolvedConflictsExist()
        {
            // Returns at the first unresolved conflict; an empty list gives false.
            foreach (Conflict currentConflict in detectedConflicts)
            {
                if (!currentConflict.Resolved)
                {
                    return true;
                }
            }

            return false;
        }
        //---------------------------------------------------------------------------------
        private void SetInformationForDetectedConflicts(bool resolveThem, bool deactivateThem, IEnumerable<short> conflicts)
        {
            // Upserts by Id: an existing conflict takes the flags and loses Postponed, and a new
            // Id goes through AddDetectedConflict. A duplicate Id in the input updates the same
            // entry again with the same flags, so the result equals a single occurrence.
            foreach (short currentId in conflicts)
            {
                bool found = false;
                int detectedConflictsCount = detectedConflicts.Count;
                for (int j = 0; j < detectedConflictsCount; j++)
                {
                    if (detectedConflicts[j].Id == currentId)
                    {
                        detectedConflicts[j].Deactivated = deactivateThem;
                        detectedConflicts[j].Resolved = resolveThem;    // this is what is different from SetResolutionForAllDetectedConflicts
                        detectedConflicts[j].Postponed = false;
                        found = true;
                        break;
                    }
                }

                if (!found)
                {
                    AddDetectedConflict(currentId, resolveThem, deactivateThem);
                }
            }
        }
        //---------------------------------------------------------------------------------
        private void AddDetectedConflict(short id, bool resolveIt, bool deactivateIt)
        {
            // The new Conflict takes its GUI name from the first knownConflicts entry with this
            // Id. When no entry matches, the Id is dropped without logging.
            foreach (IL0ConflictingApplicationInfo currentInfo in knownConflicts)
            {
                if (currentInfo.Id != id)
                {
                    continue;
                }

                Conflict newDetectedConflict = new Conflict(currentInfo.Id, currentInfo.GuiName);
                newDetectedConflict.Deactivated = deactivateIt;
                newDetectedConflict.Resolved = resolveIt;
                newDetectedConflict.Postponed = false;

                detectedConflicts.Add(newDetectedConflict);
                break;
            }
        }
        //---------------------------------------------------------------------------------
        #endregion Private helpers.

        #region  Data.
        //---------------------------------------------------------------------------------
        private readonly IL0GeneralRegistrySettings registrySettings;
        private readonly IL0OpcoSettings opcoSettings;
        private readonly IL0UserSettings userSettings;
        private readonly IL0ProcessToServiceCommunicator processToServiceCommunicator;
        private readonly IL0DelegateHandler delegateHandler;

        private readonly Logger logger;

        /// <summary>
        /// Filled by OnConflictManagerStarted and used here only to name newly detected conflicts.
        /// </summary>
        private readonly List<IL0ConflictingApplicationInfo> knownConflicts;
        /// <summary>
        /// Conflicts seen so far, in order of first report; no method here removes entries.
        /// </summary>
        private readonly List<Conflict> detectedConflicts;
        /// <summary>
        /// True from a successful ConflictManagerStarted callback until Stop; most public members
        /// return without effect while it is false.
        /// </summary>
        private bool isAvailable;
        /// <summary>
        /// Starts as AskUser. AskUserAfterRestartOrResume exists only internally and ManagementMode
        /// reports it as Notify.
        /// </summary>
        private InternalConflictManagementMode internalManagementMode;
        private readonly object informationLock;
        //---------------------------------------------------------------------------------
        #endregion Data.
    }
}
