/*
 * Keeps the shared SIM state up to date and runs the four SIM security actions: changing, enabling
 * or disabling, and entering the PIN, and entering the PUK. Update takes a change mask and a SIM
 * snapshot, writes the new values into SimCoreVariables, recomputes the derived permissions in
 * dependency order, and ends any running action whose outcome the new state already decides. Each
 * action runs in the same order: a public method queues work on the thread pool, the worker checks
 * permission and sets a busy flag under parent.informationLock, and then it calls the SDK or the
 * communicator. The action finishes later through an On…Finished callback, through Update, or at
 * once if the call is not sent. A busy flag is cleared only once, and only the path that clears it
 * reports completion.
 */
using System;
using System.Diagnostics;
using System.Text;
using System.Threading;

using Galrotro.Core.Contracts;
using Galrotro.Data;
using Galrotro.DeviceAccess.Contracts;
using Galrotro.LogEngine;

namespace Galrotro.Core.Internals.MobileCore
{
    /// <summary>
    /// All state is read and written through SimCoreVariables by type name rather than through
    /// instance fields, so every instance sees the same values; the parent provides the lock, the
    /// event dispatcher and the device-access objects.
    /// </summary>
    internal class SimCore
    {
        #region Constants

        /// <summary>
        /// Adding or removing a SIM counts as a change of identity, attempts and status all at
        /// once; Update tests this mask first.
        /// </summary>
        private const L1MobileDeviceAccessChange SimAddedOrRemoved =
            L1MobileDeviceAccessChange.SimAdded | L1MobileDeviceAccessChange.SimRemoved;

        private const L1MobileDeviceAccessChange SimIdentityChanged =
            L1MobileDeviceAccessChange.SimIdentityChanged;

        private const L1MobileDeviceAccessChange SimAttemptsChanged =
            L1MobileDeviceAccessChange.SimAttemptsChanged;

        private const L1MobileDeviceAccessChange SimStatusChanged =
            L1MobileDeviceAccessChange.SimStatusChanged;

        /// <summary>
        /// Union of every SIM bit Update reacts to; a change mask with none of these bits makes
        /// Update return None without touching any state.
        /// </summary>
        private const L1MobileDeviceAccessChange SimChanged =
            SimAddedOrRemoved | SimIdentityChanged | SimAttemptsChanged | SimStatusChanged;

        /// <summary>
        /// Passed to parent.TriggerInfoChanged whenever a change or toggle busy flag flips, because
        /// both permission checks refuse while either flag is set.
        /// </summary>
        private const L2MobileCoreChange ChangingOrTogglingPinAllowedChanged =
            L2MobileCoreChange.ChangingPinAllowedChanged | L2MobileCoreChange.TogglingPinAllowedChanged;

        /// <summary>
        /// Same pair of bits as ChangingOrTogglingPinAllowedChanged, expressed as SimCoreTransition
        /// flags.
        /// </summary>
        private const SimCoreTransition ChangingOrTogglingPinIsAllowed =
            SimCoreTransition.ChangingPinIsAllowed | SimCoreTransition.TogglingPinIsAllowed;

        #endregion

        #region Fields

        private readonly Logger logger;
        /// <summary>
        /// Source of informationLock, delegateHandler, mobileDeviceAccess, sdkAndDeviceCore and
        /// communicator, which every action path here uses.
        /// </summary>
        private readonly MobileCore parent;

        #endregion

        #region Constructor

        /// <summary>
        /// The logger comes from the known MOBILE logger, so this class writes to the same log as
        /// the rest of the mobile code.
        /// </summary>
        internal SimCore(MobileCore parent)
        {
            logger = LoggerProvider.GetKnownLogger(KnownLoggerType.MOBILE, "MOBILE");
            this.parent = parent;
        }

        #endregion

        #region Properties

        /// <summary>
        /// These properties only read the shared values; they take no lock themselves, so a caller
        /// that needs several consistent values must hold parent.informationLock.
        /// </summary>
        internal bool SimExists
        {
            get
            {
                return SimCoreVariables.simExists;
            }
        }

        internal L1SimStatus SimStatus
        {
            get
            {
                return SimCoreVariables.simStatus;
            }
        }

        internal bool SimIsAccessible
        {
            get
            {
                return SimCoreVariables.simIsAccessible;
            }
        }

        internal int SimHomeOperatorId
        {
            get
            {
                return SimCoreVariables.simHomeOperatorId;
            }
        }

        /// <summary>
        /// Set by Update only at the moment simIsAccessible turns true, so it keeps the last time
        /// the SIM became accessible even after it turns inaccessible again.
        /// </summary>
        internal long TicksWhenSimIsChangedToAccessible
        {
            get
            {
                return SimCoreVariables.ticksWhenSimIsChangedToAccessible;
            }
        }

        internal DateTime TimeWhenSimIsChangedToAccessible
        {
            get
            {
                return SimCoreVariables.timeWhenSimIsChangedToAccessible;
            }
        }

        /// <summary>
        /// Comes from BaseSimHandling rather than SimCoreVariables; that handler is fed by the
        /// thread-pool work item queued at the end of Update.
        /// </summary>
        internal SimCard CurrentSim
        {
            get
            {
                return BaseSimHandling.CurrentSim;
            }
        }

        #endregion

        #region Getting SIM update

        /// <summary>
        /// Applies one SIM event in five stages: copy raw values, recompute permissions, recompute
        /// remaining attempts, correct running actions, and queue the base-SIM refresh. It returns
        /// the OR of the transitions that really happened. Each Set/Update call on SimCoreVariables
        /// returns whether the stored value changed, and only a real change enables the next stage.
        /// For example, a status-only event that leaves the status unchanged does no further work
        /// and returns ToBeRemovedSim alone.
        /// </summary>
        internal SimCoreTransition Update(L1MobileDeviceAccessChange change, IL1MobileSimInfo simInfo)
        {
            //It is possible that nothing is changed but this method has been called so we have to check it here.
            if ((change & SimChanged) == 0)
            {
                return SimCoreTransition.None;
            }

            // Every non-empty result starts with ToBeRemovedSim, and the Exists, Status,
            // Accessible and permission bits are ORed onto it.
            SimCoreTransition transition = SimCoreTransition.ToBeRemovedSim;

            //Flags about what has changed
            bool simIdentityChanged = false;    //An event can tell us that the SIM card has been changed.
            bool simAttemptsChanged = false;    //An event can tell us that the count of PIN and PUK attempts have been changed.
            bool simStatusChanged = false;      //An event can tell us that the status of the SIM card has been changed.
            // With SimAdded or SimRemoved set, the individual bits are ignored and every category
            // is re-read; for example, the mask SimAdded alone still refreshes identity, attempts
            // and status.
            if ((change & SimAddedOrRemoved) != 0)
            {
                simIdentityChanged = true;
                simAttemptsChanged = true;
                simStatusChanged = true;
            }
            else
            {
                simIdentityChanged = ((change & SimIdentityChanged) != 0);
                simAttemptsChanged = ((change & SimAttemptsChanged) != 0);
                simStatusChanged = ((change & SimStatusChanged) != 0);
            }

            //Flags about which derived values have to be updated.
            bool changingPinIsAllowedMayChange = false;
            bool remainingPinAttemptsForChangingPinMayChange = false;
            bool togglingPinIsAllowedMayChange = false;
            bool remainingPinAttemptsForTogglingPinMayChange = false;
            bool enteringPinIsAllowedMayChange = false;
            bool remainingPinAttemptsForEnteringPinMayChange = false;
            bool enteringSavedPinIsAllowedMayChange = false;
            bool enteringPukIsAllowedMayChange = false;
            bool remainingPukAttemptsForEnteringPukMayChange = false;

            //Flags about which running actions have to be corrected.
            bool pinChangeInfoHasToBeCorrected = false;
            bool pinToggleInfoHasToBeCorrected = false;
            bool pinEntrynInfoHasToBeCorrected = false;
            bool pukEntryInfoHasToBeCorrected = false;
            bool pinUnblockInfoHasToBeCorrected = false;
            // Set only when a value passed to the base-SIM refresh (existence, ICCID, IMSI,
            // corrected home operator id, MSISDN, security) changes; it decides whether that
            // refresh is queued.
            bool atLeastOneChange = false;
            bool thereMayBeAHomeOperatorIdChange = false;

            //Getting new data from parameters.
            bool deviceExists = (simInfo != null);
            // A null simInfo means no SIM. Every later read then falls back to empty strings,
            // SimSecurity.None, the default status, and -1 attempts.
            bool dataChanged = SimCoreVariables.SetSimExists(deviceExists);
            if (dataChanged)
            {
                transition |= SimCoreTransition.Exists;
                atLeastOneChange = true;
            }
            if (simIdentityChanged)
            {
                // Values are trimmed before they are stored, so padding alone never counts as a
                // change; the properties of a non-null simInfo are assumed to be non-null, because
                // Trim is called on them.
                string iccId = (deviceExists ? simInfo.IccId.Trim() : string.Empty);
                string homeOperatorId = (deviceExists ? simInfo.HomeOpId.Trim() : string.Empty);
                string imsi = (deviceExists ? simInfo.Imsi.Trim() : string.Empty);
                string msisdn = (deviceExists ? simInfo.Msisdn.Trim() : string.Empty);
                SimSecurity security = (deviceExists ? simInfo.Security : SimSecurity.None);

                dataChanged = SimCoreVariables.SetIccId(iccId);
                if (dataChanged)
                {
                    atLeastOneChange = true;
                }

                // The raw home operator id is kept separately; only the corrected id further down
                // reaches the base-SIM refresh and the numeric id.
                dataChanged = SimCoreVariables.SetOriginalHomeOperatorId(homeOperatorId);
                if (dataChanged)
                {
                    //Only here we cannot set atLeastOneChange.
                    thereMayBeAHomeOperatorIdChange = true;
                }

                // A new IMSI can change the corrected home operator id even when the raw id did
                // not change, because the fallback and the correction both use the IMSI.
                dataChanged = SimCoreVariables.SetImsi(imsi);
                if (dataChanged)
                {
                    thereMayBeAHomeOperatorIdChange = true;
                    atLeastOneChange = true;
                }

                // Derives the corrected id. It uses the raw id if that is valid, otherwise the
                // first five IMSI characters if they form a valid id, and then adjusts the result
                // with OpcoIdCorrector using the IMSI. If neither source is valid, it uses an
                // empty string.
                if (thereMayBeAHomeOperatorIdChange)
                {
                    string correctedHomeOpId = SimCoreVariables.originalHomeOperatorId;
                    bool correctedHomeOpIdIsValid = IsHomeOperatorIdValid(correctedHomeOpId);
                    if (!correctedHomeOpIdIsValid)
                    {
                        string imsiNowInSdk = SimCoreVariables.imsi;
                        // Length greater than 4 guarantees the five characters Substring needs;
                        // for IMSI "123456789012345" the candidate is "12345", which parses to
                        // 12345 > 9999 and is valid.
                        if (!string.IsNullOrEmpty(imsiNowInSdk) && imsiNowInSdk.Length > 4)
                        {
                            correctedHomeOpId = imsiNowInSdk.Substring(0, 5);
                            correctedHomeOpIdIsValid = IsHomeOperatorIdValid(correctedHomeOpId);
                        }
                    }
                    if (correctedHomeOpIdIsValid)
                    {
                        correctedHomeOpId = OpcoIdCorrector.CorrectLongerOpCos(correctedHomeOpId, SimCoreVariables.imsi);
                    }
                    else
                    {
                        correctedHomeOpId = string.Empty;
                    }

                    // The numeric id is recomputed only when the corrected string changes. An
                    // empty or non-numeric string gives 0, so SimHomeOperatorId is 0 when no valid
                    // id exists.
                    dataChanged = SimCoreVariables.SetCorrectedHomeOperatorId(correctedHomeOpId);
                    if (dataChanged)
                    {
                        atLeastOneChange = true;
                        int intHomeOperatorId;
                        bool intHomeOperatorIdHasBeenCalculated = int.TryParse(SimCoreVariables.correctedHomeOperatorId, out intHomeOperatorId);
                        if (!intHomeOperatorIdHasBeenCalculated)
                        {
                            intHomeOperatorId = 0;
                        }
                        SimCoreVariables.SetSimHomeOperatorId(intHomeOperatorId);
                    }
                }

                // A SIM counts as having a unique id if either the ICCID or the IMSI is non-empty.
                // The base-SIM refresh combines this with simExists.
                bool uniqueIdExists = (!string.IsNullOrEmpty(SimCoreVariables.iccId) || !string.IsNullOrEmpty(SimCoreVariables.imsi));
                SimCoreVariables.SetUniqueIdExists(uniqueIdExists);

                dataChanged = SimCoreVariables.SetMsisdn(msisdn);
                if (dataChanged)
                {
                    atLeastOneChange = true;
                }

                // A new security state can change whether a PIN change is allowed, and it can show
                // whether a running enable/disable request reached its goal, so it marks both for
                // follow-up.
                dataChanged = SimCoreVariables.SetSecurity(security);
                if (dataChanged)
                {
                    changingPinIsAllowedMayChange = true;
                    pinToggleInfoHasToBeCorrected = true;
                    atLeastOneChange = true;
                }
            }
            // A missing SIM stores default(L1SimStatus), so removal also goes through the
            // status-change path below.
            if (simStatusChanged)
            {
                L1SimStatus simStatus = default(L1SimStatus);
                if (deviceExists)
                {
                    simStatus = simInfo.Status;
                }

                dataChanged = SimCoreVariables.SetSimStatus(simStatus);
                if (dataChanged)
                {
                    transition |= SimCoreTransition.Status;

                    // Accessibility is derived from the stored status; only a flip in
                    // accessibility affects the change and toggle permissions, while any status
                    // change re-checks PIN and PUK entry.
                    dataChanged = SimCoreVariables.UpdateSimIsAccessible();
                    if (dataChanged)
                    {
                        transition |= SimCoreTransition.Accessible;

                        // The timestamp is saved only on the transition to accessible, not on the
                        // transition away.
                        if (SimCoreVariables.simIsAccessible)
                        {
                            SimCoreVariables.SaveTicksAndTimeWhenSimIsChangedToAccessible();
                        }

                        changingPinIsAllowedMayChange = true;
                        togglingPinIsAllowedMayChange = true;
                    }
                    enteringPinIsAllowedMayChange = true;
                    enteringPukIsAllowedMayChange = true;
                }
            }
            // -1 is stored for both counters when there is no SIM.
            if (simAttemptsChanged)
            {
                int remainingPinAttempts = (deviceExists ? simInfo.PinAttemptsRemaining : -1);
                int remainingPukAttempts = (deviceExists ? simInfo.PukAttemptsRemaining : -1);

                dataChanged = SimCoreVariables.SetRemainingPinAttempts(remainingPinAttempts);
                if (dataChanged)
                {
                    remainingPinAttemptsForChangingPinMayChange = true;
                    remainingPinAttemptsForTogglingPinMayChange = true;
                    remainingPinAttemptsForEnteringPinMayChange = true;
                }

                dataChanged = SimCoreVariables.SetRemainingPukAttempts(remainingPukAttempts);
                if (dataChanged)
                {
                    remainingPukAttemptsForEnteringPukMayChange = true;
                }
            }

            // The stages run in dependency order: a permission is recomputed before its attempt
            // counter, because a permission flip forces that counter to be recomputed even if the
            // raw attempt count did not change.
            if (changingPinIsAllowedMayChange)
            {
                dataChanged = SimCoreVariables.UpdateChangingPinIsAllowed();
                if (dataChanged)
                {
                    transition |= SimCoreTransition.ChangingPinIsAllowed;
                    remainingPinAttemptsForChangingPinMayChange = true;
                    pinChangeInfoHasToBeCorrected = true;
                }
            }
            if (remainingPinAttemptsForChangingPinMayChange)
            {
                SimCoreVariables.UpdateRemainingPinAttemptsForChangingPin();
            }

            if (togglingPinIsAllowedMayChange)
            {
                dataChanged = SimCoreVariables.UpdateTogglingPinIsAllowed();
                if (dataChanged)
                {
                    transition |= SimCoreTransition.TogglingPinIsAllowed;
                    remainingPinAttemptsForTogglingPinMayChange = true;
                    pinToggleInfoHasToBeCorrected = true;
                }
            }
            if (remainingPinAttemptsForTogglingPinMayChange)
            {
                SimCoreVariables.UpdateRemainingPinAttemptsForTogglingPin();
            }

            // Entering PIN affects the saved-PIN permission in two ways, through its own
            // permission and through its attempt counter. For that reason
            // UpdateEnteringSavedPinIsAllowed runs only after both have been settled.
            if (enteringPinIsAllowedMayChange)
            {
                dataChanged = SimCoreVariables.UpdateEnteringPinIsAllowed();
                if (dataChanged)
                {
                    transition |= SimCoreTransition.EnteringPinIsAllowed;
                    remainingPinAttemptsForEnteringPinMayChange = true;
                    enteringSavedPinIsAllowedMayChange = true;
                    pinEntrynInfoHasToBeCorrected = true;
                }
            }
            if (remainingPinAttemptsForEnteringPinMayChange)
            {
                dataChanged = SimCoreVariables.UpdateRemainingPinAttemptsForEnteringPin();
                if (dataChanged)
                {
                    enteringSavedPinIsAllowedMayChange = true;
                }
            }
            if (enteringSavedPinIsAllowedMayChange)
            {
                SimCoreVariables.UpdateEnteringSavedPinIsAllowed();
            }

            // A PUK permission flip ends a running PUK entry by either route: the SDK-route flag
            // through pukEntryInfo and the MBN-route flag through pinUnblockInfo.
            if (enteringPukIsAllowedMayChange)
            {
                dataChanged = SimCoreVariables.UpdateEnteringPukIsAllowed();
                if (dataChanged)
                {
                    transition |= SimCoreTransition.EnteringPukIsAllowed;
                    remainingPukAttemptsForEnteringPukMayChange = true;
                    pukEntryInfoHasToBeCorrected = true;
                    pinUnblockInfoHasToBeCorrected = true;
                }
            }
            // A change only in remaining PUK attempts ends a running MBN-route entry.
            // OnUnblockingPinFinished polls for exactly this clearing while it waits.
            if (remainingPukAttemptsForEnteringPukMayChange)
            {
                dataChanged = SimCoreVariables.UpdateRemainingPukAttemptsForEnteringPuk();
                if (dataChanged)
                {
                    pinUnblockInfoHasToBeCorrected = true;
                }
            }

            // A running PIN change ends here if the change permission flipped. Completion is
            // reported only when the busy flag was really set, and it is always a failure, so a
            // later OnChangingPinFinished finds the flag cleared and does nothing.
            if (pinChangeInfoHasToBeCorrected)
            {
                dataChanged = SimCoreVariables.SetPinIsBeingChanged(false);
                if (dataChanged)
                {
                    // Clearing a busy flag can make both change and toggle permissible again, so
                    // both transition bits are raised.
                    transition |= SimCoreTransition.ChangingPinIsAllowed | SimCoreTransition.TogglingPinIsAllowed;
                    SimCoreVariables.newPinForPinBeingChanged = string.Empty;
                    TriggerChangingPinFinished(false);
                }
            }
            if (pinToggleInfoHasToBeCorrected)
            {
                // A toggle is judged by its result. It succeeds only if toggling is still allowed
                // and the new security equals the wanted one; for example, wanted PinEnabled with
                // stored PinEnabled reports true. The wanted state is reset afterwards.
                dataChanged = SimCoreVariables.SetPinIsBeingToggled(false);
                if (dataChanged)
                {
                    transition |= SimCoreTransition.ChangingPinIsAllowed | SimCoreTransition.TogglingPinIsAllowed;
                    bool success = (SimCoreVariables.togglingPinIsAllowed && SimCoreVariables.security == SimCoreVariables.wantedSecurityForPinBeingToggled);
                    SimCoreVariables.SetWantedSecurityForPinBeingToggled(SimSecurity.None);
                    TriggerTogglingPinRequestFinished(success);
                }
            }
            // Ends a running PIN entry when the entry permission flipped; a SIM that is still
            // inaccessible means the entered PIN did not work.
            if (pinEntrynInfoHasToBeCorrected)
            {
                dataChanged = SimCoreVariables.SetPinIsBeingEntered(false);
                if (dataChanged)
                {
                    bool simIsAccessible = SimCoreVariables.simIsAccessible;
                    if (!simIsAccessible)
                    {
                        //We empty the PIN only if the SIM is not accessible.
                        SetPinCodeInSelectedDevice("SimCore.Update", string.Empty, false, false);
                    }
                    TriggerEnteringPinOrPukFinished();
                }
            }
            // PUK entry through the SDK ends when the PUK permission flips, and the resulting
            // accessibility is logged as success or failure.
            if (pukEntryInfoHasToBeCorrected)
            {
                dataChanged = SimCoreVariables.SetPukIsBeingEnteredThroughSdk(false);
                if (dataChanged)
                {
                    const TraceLevel level = TraceLevel.Info;
                    logger.Log(level, "{0}: PUK is entered through SDK with {1}.", new object[] { "SimCore.Update", SimCoreVariables.simIsAccessible ? "success" : "failure" });
                    TriggerEnteringPinOrPukFinished();
                }
            }
            // PUK entry through MBN ends when the PUK permission or its remaining attempts change;
            // one shared event reports both PIN and PUK completion.
            if (pinUnblockInfoHasToBeCorrected)
            {
                dataChanged = SimCoreVariables.SetPukIsBeingEnteredThroughMbn(false);
                if (dataChanged)
                {
                    const TraceLevel level = TraceLevel.Info;
                    logger.Log(level, "{0}: PUK is entered through MBN with {1}.", new object[] { "SimCore.Update", SimCoreVariables.simIsAccessible ? "success" : "failure" });
                    TriggerEnteringPinOrPukFinished();
                }
            }

            if (atLeastOneChange)
            {
                // This value is captured now, but the lambda reads the other SimCoreVariables
                // fields only when the work item runs, so it can see later values.
                bool simWithUniqueIdExists = (SimCoreVariables.simExists && SimCoreVariables.uniqueIdExists);
                ThreadPool.QueueUserWorkItem((param0) =>
                    BaseSimHandling.UpdateBaseFunctionalityInThreadPool(simWithUniqueIdExists, SimCoreVariables.iccId, SimCoreVariables.imsi, SimCoreVariables.security, SimCoreVariables.correctedHomeOperatorId, SimCoreVariables.msisdn));
            }

            return transition;
        }

        #endregion

        #region Changing PIN

        /// <summary>
        /// Refuses if changing is not permitted, or if a change or a toggle is already running,
        /// since both use the PIN. The remaining attempts are -1 unless the answer is yes, and the
        /// caller learns separately that a change is already running.
        /// </summary>
        internal bool IsChangingPinAllowed(out int remainingPinAttempts, out bool pinIsAlreadyBeingChanged)
        {
            remainingPinAttempts = -1;
            pinIsAlreadyBeingChanged = false;
            bool isAllowed = false;

            string reason;
            if (SimCoreVariables.changingPinIsAllowed)
            {
                reason = "basically allowed";
                if (SimCoreVariables.pinIsBeingChanged)
                {
                    pinIsAlreadyBeingChanged = true;
                    reason += ", but changing PIN is already being done";
                }
                else
                    if (SimCoreVariables.pinIsBeingToggled)
                    {
                        reason += ", but toggling PIN is already being done";
                    }
                    else
                    {
                        isAllowed = true;
                        remainingPinAttempts = SimCoreVariables.remainingPinAttemptsForChangingPin;
                    }
            }
            else
            {
                reason = "not allowed";
            }

            if (!isAllowed)
            {
                logger.Log(TraceLevel.Warning, "{0}: {1}", new object[] { "SimCore.IsChangingPinAllowed", reason });
                return false;
            }

            logger.Log(TraceLevel.Info, "{0}: YES", new object[] { "SimCore.IsChangingPinAllowed" });
            return true;
        }

        /// <summary>
        /// Returns at once; the outcome is always delivered through the ChangingPinFinished event.
        /// </summary>
        internal void ChangePin(Guid deviceId, string oldPin, string newPin)
        {
            ThreadPool.QueueUserWorkItem((param0) =>
            {
                ChangePinInThreadPool(deviceId, oldPin, newPin);
            });
        }

        /// <summary>
        /// Checks permission and marks the change as busy in one locked step, so two concurrent
        /// requests cannot both pass. It then calls the SDK outside the lock. If the call is sent,
        /// completion comes from OnChangingPinFinished or Update; otherwise the flag is cleared
        /// here.
        /// </summary>
        private void ChangePinInThreadPool(Guid deviceId, string oldPin, string newPin)
        {
            logger.Log(TraceLevel.Info, "{0}: deviceId={1}", new object[] { "SimCore.ChangePinInThreadPool", deviceId.ToString() });

            try
            {
                bool pinIsAlreadyBeingChanged;
                bool allowed;
                int remainingPinAttempts;
                bool dataChanged = false;

                // The parent's check takes the device id, so the permission can also depend on
                // which device is selected.
                lock (parent.informationLock)
                {
                    allowed = parent.IsChangingPinAllowed(deviceId, out remainingPinAttempts, out pinIsAlreadyBeingChanged);
                    if (allowed)
                    {
                        dataChanged = SimCoreVariables.SetPinIsBeingChanged(true);
                        // The new PIN is held until completion so that a successful change can
                        // store it in the selected device.
                        SimCoreVariables.newPinForPinBeingChanged = newPin;
                    }
                }

                // Listeners are notified outside the lock because the busy flag also makes
                // toggling unavailable.
                if (dataChanged)
                {
                    parent.TriggerInfoChanged(ChangingOrTogglingPinAllowedChanged);
                }

                // A request refused because a change is already running raises no event of its
                // own, so the running change stays the only one that reports.
                if (!allowed)
                {
                    logger.Log(TraceLevel.Info, "{0}: aborting action before calling SDK", new object[] { "SimCore.ChangePinInThreadPool" });

                    if (!pinIsAlreadyBeingChanged)
                    {
                        //We inform UI about failure except when we gave up because it was already being done.
                        TriggerChangingPinFinished(false);
                    }
                    return;
                }

                logger.Log(TraceLevel.Info, "{0}: performing action in SDK", new object[] { "SimCore.ChangePinInThreadPool" });

                bool actionWasSent = parent.mobileDeviceAccess.ChangePin(oldPin, newPin);
                if (actionWasSent)
                {
                    //We continue on event.
                    return;
                }

                logger.Log(TraceLevel.Info, "{0}: action in SDK is aborted", new object[] { "SimCore.ChangePinInThreadPool" });

                // Clears the flag only if nobody else already has; the dataChanged guard keeps
                // failure from being reported twice.
                lock (parent.informationLock)
                {
                    dataChanged = SimCoreVariables.SetPinIsBeingChanged(false);
                    SimCoreVariables.newPinForPinBeingChanged = string.Empty;
                }

                if (dataChanged)
                {
                    parent.TriggerInfoChanged(ChangingOrTogglingPinAllowedChanged);
                    TriggerChangingPinFinished(false);
                }
            }
            catch (Exception exception)
            {
                // Exceptions are logged and swallowed, so a failure inside the thread-pool work
                // item does not escape the worker; a busy flag already set stays set.
                logger.Log(TraceLevel.Error, exception);
            }
        }

        /// <summary>
        /// Every path reports completion through here, so listeners receive it through
        /// parent.delegateHandler.AsyncInvoke rather than on the calling thread.
        /// </summary>
        private void TriggerChangingPinFinished(bool success)
        {
            logger.Log(TraceLevel.Info, "SimCore.TriggerChangingPinFinished: success={0}", new object[] { success.ToString() });

            parent.delegateHandler.AsyncInvoke<bool>(ChangingPinFinished, success);
        }

        internal event Action<bool> ChangingPinFinished;

        /// <summary>
        /// Callback for the SDK's result. It acts only if the change is still marked as busy, which
        /// makes late or duplicate callbacks harmless. The pending new PIN is cleared in every
        /// case.
        /// </summary>
        internal void OnChangingPinFinished(bool success)
        {
            logger.Log(TraceLevel.Info, "{0}: success={1}", new object[] { "SimCore.OnChangingPinFinished", success.ToString() });

            bool dataChanged;
            lock (parent.informationLock)
            {
                dataChanged = SimCoreVariables.SetPinIsBeingChanged(false);
                if (dataChanged)
                {
                    if (success)
                    {
                        //We changed PIN so of course we can add it to the selected device.
                        SetPinCodeInSelectedDevice("SimCore.OnChangingPinFinished", SimCoreVariables.newPinForPinBeingChanged, false, false);
                    }
                }
                // Cleared even when the flag was already off, so a stale PIN is never kept.
                SimCoreVariables.newPinForPinBeingChanged = string.Empty;
            }

            if (dataChanged)
            {
                parent.TriggerInfoChanged(ChangingOrTogglingPinAllowedChanged);
                TriggerChangingPinFinished(success);
            }
        }

        #endregion

        #region Toggling PIN

        /// <summary>
        /// Besides permission and the busy flags, it requires security to be exactly PinEnabled or
        /// PinDisabled. pinIsEnabled tells the caller which of the two applies, and it is false
        /// whenever the answer is no.
        /// </summary>
        internal bool IsTogglingPinAllowed(out bool pinIsEnabled, out int remainingPinAttempts, out bool pinIsAlreadyBeingToggled)
        {
            pinIsEnabled = false;
            remainingPinAttempts = -1;
            pinIsAlreadyBeingToggled = false;
            bool isAllowed = false;

            string reason;
            if (SimCoreVariables.togglingPinIsAllowed)
            {
                reason = "basically allowed";
                if (SimCoreVariables.pinIsBeingToggled)
                {
                    pinIsAlreadyBeingToggled = true;
                    reason += ", but toggling PIN is already being done";
                }
                else
                    if (SimCoreVariables.pinIsBeingChanged)
                    {
                        reason += ", but changing PIN is already being done";
                    }
                    else
                        if (SimCoreVariables.security != SimSecurity.PinEnabled && SimCoreVariables.security != SimSecurity.PinDisabled)
                        {
                            //We are never supposed to be here because of the earlier checks.
                            reason += ", but SIM is in unexpected security state";
                        }
                        else
                        {
                            isAllowed = true;
                            pinIsEnabled = (SimCoreVariables.security == SimSecurity.PinEnabled);
                            remainingPinAttempts = SimCoreVariables.remainingPinAttemptsForTogglingPin;
                        }
            }
            else
            {
                reason = "not allowed";
            }

            if (!isAllowed)
            {
                logger.Log(TraceLevel.Warning, "{0}: {1}", new object[] { "SimCore.IsTogglingPinAllowed", reason });
                return false;
            }

            logger.Log(TraceLevel.Info, "{0}: YES", new object[] { "SimCore.IsTogglingPinAllowed" });
            return true;
        }

        /// <summary>
        /// Returns at once; the outcome comes through the TogglingPinRequestFinished event.
        /// </summary>
        internal void TogglePinRequest(Guid deviceId, string pin, bool pinShouldBeEnabled)
        {
            ThreadPool.QueueUserWorkItem((param0) =>
            {
                TogglePinRequestInThreadPool(deviceId, pin, pinShouldBeEnabled);
            });
        }

        /// <summary>
        /// Asking for the state the PIN already has counts as a refusal. For example, with the PIN
        /// enabled and pinShouldBeEnabled true, nothing is marked as busy and false is reported.
        /// The wanted security is stored so that Update can judge the result from the next security
        /// change.
        /// </summary>
        private void TogglePinRequestInThreadPool(Guid deviceId, string pin, bool pinShouldBeEnabled)
        {
            logger.Log(TraceLevel.Info, "{0}: deviceId={1}; pinShouldBeEnabled={2}", new object[] { "SimCore.TogglePinRequestInThreadPool", deviceId.ToString(), pinShouldBeEnabled.ToString() });

            try
            {
                SimSecurity wantedSecurityForPinBeingToggled = (pinShouldBeEnabled ? SimSecurity.PinEnabled : SimSecurity.PinDisabled);

                bool pinIsAlreadyBeingToggled;
                int remainingPinAttempts;   //not used
                bool ableToChangePin;       //not used
                bool notUsedFlag;           //not used
                bool pinIsEnabled;
                bool atLeastOneChange = false;
                bool allowed;

                lock (parent.informationLock)
                {
                    allowed = parent.IsTogglingPinAllowed(deviceId, out pinIsEnabled, out remainingPinAttempts, out pinIsAlreadyBeingToggled, out ableToChangePin, out notUsedFlag);
                    // The busy flag and the wanted state are set only when there is something to
                    // do; otherwise the abort branch below runs.
                    if (allowed && pinIsEnabled != pinShouldBeEnabled)
                    {
                        atLeastOneChange = SimCoreVariables.SetPinIsBeingToggled(true);
                        SimCoreVariables.SetWantedSecurityForPinBeingToggled(wantedSecurityForPinBeingToggled);
                    }
                }

                if (atLeastOneChange)
                {
                    parent.TriggerInfoChanged(ChangingOrTogglingPinAllowedChanged);
                }

                // The same condition as above, evaluated outside the lock on the values captured
                // under it.
                if (!allowed || pinIsEnabled == pinShouldBeEnabled)
                {
                    logger.Log(TraceLevel.Info, "{0}: aborting action before calling SDK", new object[] { "SimCore.TogglePinRequestInThreadPool" });

                    if (!pinIsAlreadyBeingToggled)
                    {
                        TriggerTogglingPinRequestFinished(false);
                    }
                    return;
                }

                logger.Log(TraceLevel.Info, "{0}: performing action in SDK", new object[] { "SimCore.TogglePinRequestInThreadPool" });

                bool actionWasSentToSdk = parent.mobileDeviceAccess.TogglePinRequest(pin, pinShouldBeEnabled);
                if (actionWasSentToSdk)
                {
                    //We continue on event.
                    return;
                }

                logger.Log(TraceLevel.Info, "{0}: action in SDK is aborted", new object[] { "SimCore.TogglePinRequestInThreadPool" });

                // Resets both the flag and the wanted state, so a later security change is not
                // mistaken for this request's result.
                lock (parent.informationLock)
                {
                    atLeastOneChange = SimCoreVariables.SetPinIsBeingToggled(false);
                    SimCoreVariables.SetWantedSecurityForPinBeingToggled(SimSecurity.None);
                }

                if (atLeastOneChange)
                {
                    parent.TriggerInfoChanged(ChangingOrTogglingPinAllowedChanged);
                    TriggerTogglingPinRequestFinished(false);
                }
            }
            catch (Exception exception)
            {
                logger.Log(TraceLevel.Error, exception);
            }
        }

        private void TriggerTogglingPinRequestFinished(bool success)
        {
            logger.Log(TraceLevel.Info, "SimCore.TriggerTogglingPinRequestFinished: success={0}", new object[] { success.ToString() });

            parent.delegateHandler.AsyncInvoke<bool>(TogglingPinRequestFinished, success);
        }

        internal event Action<bool> TogglingPinRequestFinished;

        /// <summary>
        /// Acts only if a toggle is still marked as busy; if Update has already judged the result
        /// from the security change, this callback does nothing.
        /// </summary>
        internal void OnTogglingPinRequestFinished(bool success)
        {
            logger.Log(TraceLevel.Info, "SimCore.OnTogglingPinRequestFinished: success={0}", new object[] { success.ToString() });

            bool atLeastOneChange;
            lock (parent.informationLock)
            {
                atLeastOneChange = SimCoreVariables.SetPinIsBeingToggled(false);
                SimCoreVariables.SetWantedSecurityForPinBeingToggled(SimSecurity.None);
            }

            if (atLeastOneChange)
            {
                parent.TriggerInfoChanged(ChangingOrTogglingPinAllowedChanged);
                // Completion is reported with the success the SDK gave.
                TriggerTogglingPinRequestFinished(success);
            }
        }

        #endregion

        #region Entering PIN

        /// <summary>
        /// Unlike change and toggle, PIN entry is blocked only by another PIN entry. When allowed,
        /// the caller also learns whether a saved PIN may be offered.
        /// </summary>
        internal bool IsEnteringPinAllowed(out int remainingPinAttempts, out bool pinIsAlreadyBeingEntered, out bool enteringSavedPinIsAllowed)
        {
            remainingPinAttempts = -1;
            pinIsAlreadyBeingEntered = false;
            enteringSavedPinIsAllowed = false;
            bool isAllowed = false;

            string reason;
            if (SimCoreVariables.enteringPinIsAllowed)
            {
                reason = "basically allowed";
                if (SimCoreVariables.pinIsBeingEntered)
                {
                    pinIsAlreadyBeingEntered = true;
                    reason += ", but entering PIN is already being done";
                }
                else
                {
                    isAllowed = true;
                    remainingPinAttempts = SimCoreVariables.remainingPinAttemptsForEnteringPin;
                    enteringSavedPinIsAllowed = SimCoreVariables.enteringSavedPinIsAllowed;
                }
            }
            else
            {
                reason = "not allowed";
            }

            if (!isAllowed)
            {
                logger.Log(TraceLevel.Warning, "{0}: {1}", new object[] { "SimCore.IsEnteringPinAllowed", reason });
                return false;
            }

            logger.Log(TraceLevel.Info, "{0}: YES", new object[] { "SimCore.IsEnteringPinAllowed" });
            return true;
        }

        internal void EnterPin(string pin, bool setPinShouldBeSavedOption, bool pinShouldBeSaved)
        {
            ThreadPool.QueueUserWorkItem((param0) =>
            {
                EnterPinInThreadPool(pin, setPinShouldBeSavedOption, pinShouldBeSaved);
            });
        }

        /// <summary>
        /// The PIN is written into the selected device inside the lock before the SDK is called, so
        /// a later success needs no further storing. A failure or a refused call clears it again.
        /// </summary>
        private void EnterPinInThreadPool(string pin, bool setPinShouldBeSavedOption, bool pinShouldBeSaved)
        {
            logger.Log(TraceLevel.Info, "{0}: setPinShouldBeSavedOption={1}; pinShouldBeSaved={2}", new object[] { "SimCore.EnterPinInThreadPool", setPinShouldBeSavedOption.ToString(), pinShouldBeSaved.ToString() });

            try
            {
                bool enteringPinAlreadyBeingDone;
                bool allowed;
                int remainingPinAttempts;   //not used
                bool enteringSavedPinIsAllowed; //not used
                bool notUsedFlag1;          //not used
                bool notUsedFlag2;          //not used
                bool dataChanged;

                lock (parent.informationLock)
                {
                    allowed = parent.IsEnteringPinAllowed(out remainingPinAttempts, out enteringPinAlreadyBeingDone, out enteringSavedPinIsAllowed, out notUsedFlag1, out notUsedFlag2);
                    if (allowed)
                    {
                        // The busy flag's change result is not used here, and no info-changed
                        // notification is raised for PIN entry.
                        SimCoreVariables.SetPinIsBeingEntered(true);
                        // The two save options are passed through as given;
                        // setPinShouldBeSavedOption decides whether pinShouldBeSaved is applied at
                        // all.
                        SetPinCodeInSelectedDevice("SimCore.EnterPinInThreadPool", pin, setPinShouldBeSavedOption, pinShouldBeSaved);
                    }
                }

                if (!allowed)
                {
                    logger.Log(TraceLevel.Info, "{0}: aborting action before calling SDK", new object[] { "SimCore.EnterPinInThreadPool" });

                    // If another entry is running, nothing is reported, so only the entry in
                    // progress raises the event.
                    if (!enteringPinAlreadyBeingDone)
                    {
                        //We inform UI about failure except when we gave up unsuccessfully because it was already entering.
                        TriggerEnteringPinOrPukFinished();
                    }
                    return;
                }

                logger.Log(TraceLevel.Info, "{0}: performing action in SDK", new object[] { "SimCore.EnterPinInThreadPool" });

                bool actionWasSentToSdk = parent.mobileDeviceAccess.EnterPin(pin);
                if (actionWasSentToSdk)
                {
                    //We continue on event.
                    return;
                }

                logger.Log(TraceLevel.Info, "{0}: action in SDK is aborted", new object[] { "SimCore.EnterPinInThreadPool" });

                // Removes the PIN stored above, because the SDK never received it.
                lock (parent.informationLock)
                {
                    dataChanged = SimCoreVariables.SetPinIsBeingEntered(false);
                    if (dataChanged)
                    {
                        SetPinCodeInSelectedDevice("SimCore.EnterPinInThreadPool", string.Empty, false, false);
                    }
                }

                if (dataChanged)
                {
                    TriggerEnteringPinOrPukFinished();
                }
            }
            catch (Exception exception)
            {
                logger.Log(TraceLevel.Error, exception);
            }
        }

        /// <summary>
        /// PIN and PUK completion share one event without a result, so listeners must read the
        /// permissions and accessibility to learn the outcome.
        /// </summary>
        private void TriggerEnteringPinOrPukFinished()
        {
            const TraceLevel level = TraceLevel.Info;
            logger.Log(level, "SimCore.TriggerEnteringPinOrPukFinished");

            parent.delegateHandler.AsyncInvoke(EnteringPinOrPukFinished);
        }

        internal event Action EnteringPinOrPukFinished;

        /// <summary>
        /// Runs only for an entry still marked as busy, so it does nothing after Update has already
        /// ended the entry on a permission change.
        /// </summary>
        internal void OnEnteringPinFinished(bool success)
        {
            logger.Log(TraceLevel.Info, "{0}: success={1}", new object[] { "SimCore.OnEnteringPinFinished", success.ToString() });

            bool dataChanged;
            lock (parent.informationLock)
            {
                dataChanged = SimCoreVariables.SetPinIsBeingEntered(false);
                if (dataChanged)
                {
                    // The stored PIN is cleared when the SDK reports a failure, as long as the
                    // entry was still running.
                    if (!success)
                    {
                        SetPinCodeInSelectedDevice("SimCore.OnEnteringPinFinished", string.Empty, false, false);
                    }
                }
            }

            if (dataChanged)
            {
                TriggerEnteringPinOrPukFinished();
            }
        }

        #endregion

        #region Unblocking PIN

        /// <summary>
        /// Either route being busy blocks a new PUK entry, because both act on the same SIM.
        /// </summary>
        internal bool IsEnteringPukAllowed(out int remainingPukAttempts, out bool pukIsAlreadyBeingEntered)
        {
            remainingPukAttempts = -1;
            pukIsAlreadyBeingEntered = false;
            bool isAllowed = false;

            string reason;
            if (SimCoreVariables.enteringPukIsAllowed)
            {
                reason = "basically allowed";
                if (SimCoreVariables.pukIsBeingEnteredThroughSdk || SimCoreVariables.pukIsBeingEnteredThroughMbn)
                {
                    pukIsAlreadyBeingEntered = true;
                    reason += ", but entering PUK is already being done";
                }
                else
                {
                    isAllowed = true;
                    remainingPukAttempts = SimCoreVariables.remainingPukAttemptsForEnteringPuk;
                }
            }
            else
            {
                reason = "not allowed";
            }

            if (!isAllowed)
            {
                const TraceLevel level2 = TraceLevel.Warning;
                logger.Log(level2, "{0}: {1}", new object[] { "SimCore.IsEnteringPukAllowed", reason });
                return false;
            }

            const TraceLevel level = TraceLevel.Info;
            logger.Log(level, "{0}: YES", new object[] { "SimCore.IsEnteringPukAllowed" });
            return true;
        }

        internal void EnterPuk(string puk, string newPin)
        {
            ThreadPool.QueueUserWorkItem((param0) =>
            {
                EnterPukInThreadPool(puk, newPin);
            });
        }

        /// <summary>
        /// The route is chosen under the lock: with elevated rights, MBN through the communicator,
        /// otherwise the SDK. The matching busy flag is set, and the IMEI is read in the same step
        /// for the MBN call. On an abort, only that route's flag is cleared.
        /// </summary>
        private void EnterPukInThreadPool(string puk, string newPin)
        {
            logger.Log(TraceLevel.Info, "SimCore.EnterPukInThreadPool");

            try
            {
                bool pukIsAlreadyBeingEntered;
                bool allowed;
                int remainingPukAttempts;   //not used
                bool elevatedRightsForEnteringPuk;
                string deviceImei;

                lock (parent.informationLock)
                {
                    allowed = parent.IsEnteringPukAllowed(out remainingPukAttempts, out pukIsAlreadyBeingEntered);
                    elevatedRightsForEnteringPuk = parent.sdkAndDeviceCore.ElevatedRightsForEnteringPuk;
                    deviceImei = parent.sdkAndDeviceCore.DeviceImei;
                    if (allowed)
                    {
                        if (elevatedRightsForEnteringPuk)
                        {
                            SimCoreVariables.SetPukIsBeingEnteredThroughMbn(true);
                        }
                        else
                        {
                            SimCoreVariables.SetPukIsBeingEnteredThroughSdk(true);
                        }
                    }
                }

                if (!allowed)
                {
                    logger.Log(TraceLevel.Info, "{0}: aborting action before calling SDK", new object[] { "SimCore.EnterPukInThreadPool" });

                    if (!pukIsAlreadyBeingEntered)
                    {
                        TriggerEnteringPinOrPukFinished();
                    }
                    return;
                }

                const TraceLevel level = TraceLevel.Info;
                logger.Log(level, "{0}: performing action in SDK or MBN", new object[] { "SimCore.EnterPukInThreadPool" });

                bool actionWasSent;
                // Both calls return whether the request went out; on true, completion comes from
                // OnEnteringPukFinished (SDK flag), OnUnblockingPinFinished (MBN flag) or Update.
                if (elevatedRightsForEnteringPuk)
                {
                    actionWasSent = EnterPukThroughMbn(deviceImei, puk, newPin);
                }
                else
                {
                    actionWasSent = parent.mobileDeviceAccess.EnterPuk(puk, newPin);
                }
                if (actionWasSent)
                {
                    //We continue on event.
                    return;
                }

                logger.Log(TraceLevel.Info, "{0}: action in SDK or MBN is aborted", new object[] { "SimCore.EnterPukInThreadPool" });

                bool dataChanged;
                lock (parent.informationLock)
                {
                    if (elevatedRightsForEnteringPuk)
                    {
                        dataChanged = SimCoreVariables.SetPukIsBeingEnteredThroughMbn(false);
                    }
                    else
                    {
                        dataChanged = SimCoreVariables.SetPukIsBeingEnteredThroughSdk(false);
                    }
                }
                if (dataChanged)
                {
                    TriggerEnteringPinOrPukFinished();
                }
            }
            catch (Exception exception)
            {
                logger.Log(TraceLevel.Error, exception);
            }
        }

        /// <summary>
        /// Returns true once UnblockPin returns without throwing. Any exception, including one from
        /// a null PUK or PIN in ReorderPinOrPuk, is logged and turns into false, so the caller
        /// clears the MBN flag.
        /// </summary>
        private bool EnterPukThroughMbn(string deviceImei, string puk, string pin)
        {
            logger.Log(TraceLevel.Info, "SimCore.EnterPukThroughMbn: deviceImei={0}", new object[] { deviceImei });
            try
            {
                //Reordering needed.
                string reorderedPuk = ReorderPinOrPuk(puk);
                string reorderedPin = ReorderPinOrPuk(pin);

                parent.communicator.UnblockPin(deviceImei, reorderedPuk, reorderedPin);
                return true;
            }
            catch (Exception exception)
            {
                logger.Log(TraceLevel.Error, exception);
                return false;
            }
        }

        /// <summary>
        /// Returns the characters in reverse order; for example, "1234" becomes "4321", and an
        /// empty string stays empty.
        /// </summary>
        private string ReorderPinOrPuk(string original)
        {
            int length = original.Length;
            StringBuilder stringBuilder = new StringBuilder(length);
            for (int i = 0; i < length; i++)
            {
                stringBuilder.Append(original[length - i - 1]);
            }
            return stringBuilder.ToString();
        }

        /// <summary>
        /// Clears only the SDK-route flag, so it has no effect on an entry sent through MBN.
        /// </summary>
        internal void OnEnteringPukFinished(bool success)
        {
            const TraceLevel level = TraceLevel.Info;
            logger.Log(level, "SimCore.OnEnteringPukFinished: success={0}", new object[] { success.ToString() });

            bool dataChanged;
            lock (parent.informationLock)
            {
                dataChanged = SimCoreVariables.SetPukIsBeingEnteredThroughSdk(false);
            }

            if (dataChanged)
            {
                TriggerEnteringPinOrPukFinished();
            }
        }

        /// <summary>
        /// If the command was not started, it ends the MBN entry at once. Otherwise it waits for
        /// Update to clear the MBN flag, checking once a second for up to 10 checks. This blocks
        /// the calling thread for up to about 10 seconds.
        /// </summary>
        internal void OnUnblockingPinFinished(bool unblockingPinStarted)
        {
            const TraceLevel level = TraceLevel.Info;
            logger.Log(level, "{0}: unblockingPinStarted={1}", new object[] { "SimCore.OnUnblockingPinFinished", unblockingPinStarted.ToString() });

            if (!unblockingPinStarted)
            {
                //This usually means that the command's transfer itself has failed.
                const TraceLevel level2 = TraceLevel.Warning;
                logger.Log(level2, "{0}: Entering PUK fails because even the command was not sent.", new object[] { "SimCore.OnUnblockingPinFinished" });
                bool dataChanged;
                lock (parent.informationLock)
                {
                    dataChanged = SimCoreVariables.SetPukIsBeingEnteredThroughMbn(false);
                }
                if (dataChanged)
                {
                    TriggerEnteringPinOrPukFinished();
                }
                return;
            }

            {
                const TraceLevel level2 = TraceLevel.Info;
                logger.Log(level2, "{0}: We are now checking whether the command is success or failure.", new object[] { "SimCore.OnUnblockingPinFinished" });
            }

            for (int i = 0; i < 10; i++)
            {
                Thread.Sleep(1000);

                bool pukIsBeingEnteredThroughMbn;
                lock (parent.informationLock)
                {
                    pukIsBeingEnteredThroughMbn = SimCoreVariables.pukIsBeingEnteredThroughMbn;
                }

                // Update has already cleared the flag and raised the event, so returning here
                // avoids a second report.
                if (!pukIsBeingEnteredThroughMbn)
                {
                    const TraceLevel level3 = TraceLevel.Info;
                    logger.Log(level3, "{0}: PUK is not being entered through MBN after check {1}.", new object[] { "SimCore.OnUnblockingPinFinished", i.ToString() });
                    return;
                }
                else
                {
                    const TraceLevel level3 = TraceLevel.Info;
                    logger.Log(level3, "{0}: PUK is still being entered through MBN after check {1}.", new object[] { "SimCore.OnUnblockingPinFinished", i.ToString() });
                }
            }

            {
                // After the last check (i = 9) the entry is ended without a known result; the
                // dataChanged guard skips the event if the flag was cleared after the last check.
                bool dataChanged;
                lock (parent.informationLock)
                {
                    dataChanged = SimCoreVariables.SetPukIsBeingEnteredThroughMbn(false);
                }
                if (dataChanged)
                {
                    TriggerEnteringPinOrPukFinished();
                }
            }
        }

        #endregion

        #region Home operator Id

        /// <summary>
        /// Valid means the text parses as an int greater than 9999, so at least five digits without
        /// leading zeros; for example, "12345" is valid, while "1234", "01234", "-12345" and "abc"
        /// are not.
        /// </summary>
        private bool IsHomeOperatorIdValid(string homeOperatorId)
        {
            if (string.IsNullOrEmpty(homeOperatorId))
            {
                return false;
            }

            bool isValid;
            int intHomeOperatorId;
            bool intHomeOperatorIdHasBeenCalculated = int.TryParse(homeOperatorId, out intHomeOperatorId);
            if (intHomeOperatorIdHasBeenCalculated)
            {
                isValid = (intHomeOperatorId > 9999);
            }
            else
            {
                isValid = false;
            }

            return isValid;
        }

        #endregion

        #region PIN in selected device

        /// <summary>
        /// functionName only labels the log line. Without a current device the PIN is dropped with
        /// a warning. The encrypted copy and the user profile device list are updated only when
        /// SetDecryptedPinCode reports a change, so storing the same PIN twice writes nothing.
        /// </summary>
        private void SetPinCodeInSelectedDevice(string functionName, string pin, bool setPinShouldBeSavedOption, bool pinShouldBeSaved)
        {
            bool deviceExists = parent.sdkAndDeviceCore.DeviceExists;
            CoreDevice device = parent.sdkAndDeviceCore.SelectedDevice;
            if (!deviceExists)
            {
                logger.Log(TraceLevel.Warning, "{0}: There is no current device.", new object[] { functionName });
                return;
            }

            bool dataChanged = CoreDeviceHandling.SetDecryptedPinCode(device, pin, setPinShouldBeSavedOption, pinShouldBeSaved);
            if (!dataChanged)
            {
                return;
            }

            // Saving is controlled by SavingPinIsAllowed, so the encrypted copy follows both the
            // device's save option and that global setting.
            CoreDeviceHandling.UpdateEncryptedPinCode(device, parent.sdkAndDeviceCore.SavingPinIsAllowed);

            parent.sdkAndDeviceCore.UpdateUserProfileDeviceList(functionName);
        }
        #endregion
    }
}
