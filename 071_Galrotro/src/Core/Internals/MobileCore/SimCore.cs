namespace Galrotro.Core.Internals.MobileCore
{
  using Galrotro.Base.Contracts;
  using Galrotro.Base.Factory;
  using Galrotro.Common;
  using Galrotro.Core.Contracts;
  using Galrotro.DataAccessor;
  using Galrotro.Data;
  using Galrotro.DeviceAccess.Contracts;
  using Galrotro.LogEngine;
  using System;
  using System.Diagnostics;
  using System.Threading;

  /// <summary>
  /// Keeps the state of the SIM in the current mobile device and handles the PIN and PUK commands for it.
  /// </summary>
  internal class SimCore
  {
    #region Private and internal constants
    /// <summary>
    /// Format for logging a changed value: {0} is the property name, {1} the old value and {2} the
    /// new one; used when SavePin of the current device flips.
    /// </summary>
    private const string SomethingIsChanged = "SimCore.{0} is changed: {1} -> {2}";

    #region L1MobileDeviceAccessChange
    /// <summary>
    /// Short local aliases for the SIM related change flags that Update inspects.
    /// </summary>
    private const L1MobileDeviceAccessChange SimAddedOrRemoved
      = L1MobileDeviceAccessChange.SimAddedOrRemoved;
    private const L1MobileDeviceAccessChange SimIdentityChanged
      = L1MobileDeviceAccessChange.SimIdentityChanged;
    private const L1MobileDeviceAccessChange SimAttemptsChanged
      = L1MobileDeviceAccessChange.SimAttemptsChanged;
    private const L1MobileDeviceAccessChange SimStatusChanged
      = L1MobileDeviceAccessChange.SimStatusChanged;
    /// <summary>
    /// Mask of every SIM related flag; Update returns 0 at once for a change with none of these
    /// bits, without touching any stored value.
    /// </summary>
    private const L1MobileDeviceAccessChange SimChanged
      = SimAddedOrRemoved | SimIdentityChanged | SimAttemptsChanged | SimStatusChanged;
    #endregion

    #region L2MobileCoreChange
    /// <summary>
    /// Passed to parent.TriggerInfoChanged whenever pinIsBeingChanged or pinIsBeingToggled flips,
    /// because each of those flags blocks both the change and the toggle command in the Is…Allowed
    /// checks.
    /// </summary>
    private const L2MobileCoreChange ChangingOrTogglingPinAllowedChanged
      = L2MobileCoreChange.ChangingPinAllowedChanged | L2MobileCoreChange.TogglingPinAllowedChanged;
    #endregion

    #region SimCoreTransition
    /// <summary>
    /// OR-ed into Update's result when Update itself ends a pending change or toggle, so callers
    /// refresh both allowances.
    /// </summary>
    private const SimCoreTransition ChangingOrTogglingPinIsAllowed
      = SimCoreTransition.ChangingPinIsAllowed | SimCoreTransition.TogglingPinIsAllowed;
    #endregion
    #endregion

    #region Private non-serializable member variables
    // Reference to the logging function.
    private readonly Logger logger;
    /// <summary>
    /// Owner of this object; supplies the shared informationLock, the delegateHandler used to raise
    /// events, mobileDeviceAccess, communicator, sdkAndDeviceCore and the device aware Is…Allowed
    /// checks the workers call.
    /// </summary>
    private readonly MobileCore parent;
    #endregion

    #region Internal properties
    /// <summary>
    /// These properties read the static SimCoreVariables fields directly, without taking
    /// parent.informationLock.
    /// </summary>
    internal bool SimExists
    {
      get
      {
        return SimCoreVariables.simExists;
      }
    }

    /// <summary>
    /// Status stored by Update; it is 0 after a pass where simInfo was null and the status flag was
    /// set.
    /// </summary>
    internal L1SimStatus SimStatus
    {
      get
      {
        return SimCoreVariables.simStatus;
      }
    }

    /// <summary>
    /// Derived by SimCoreVariables.UpdateSimIsAccessible after each stored status change; it drives
    /// the PIN and PUK allowances.
    /// </summary>
    internal bool SimIsAccessible
    {
      get
      {
        return SimCoreVariables.simIsAccessible;
      }
    }

    /// <summary>
    /// Numeric form of the corrected home operator ID; 0 when the corrected ID is empty or does not
    /// parse.
    /// </summary>
    internal int SimHomeOperatorId
    {
      get
      {
        return SimCoreVariables.simHomeOperatorId;
      }
    }

    /// <summary>
    /// Saved by Update only at the moment accessibility turns from false to true; it keeps its
    /// value while the SIM stays accessible or becomes inaccessible.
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
    #endregion

    /// <summary>
    /// Comes from BaseSimHandling rather than SimCoreVariables, so it reflects whatever the
    /// background base functionality update last produced.
    /// </summary>
    internal SimCard CurrentSim
    {
      get
      {
        return BaseSimHandling.CurrentSim;
      }
    }

    #region Internal events
    /// <summary>
    /// Raised with the outcome of a change PIN request; false covers refusals, device layer
    /// failures and cancellation by Update.
    /// </summary>
    internal event Action<bool> ChangingPinFinished;
    /// <summary>
    /// Raised with the outcome of a toggle request; Update raises it with true only when the
    /// security reached the wanted value.
    /// </summary>
    internal event Action<bool> TogglingPinRequestFinished;
    /// <summary>
    /// Shared by the PIN and both PUK paths and carries no argument, so listeners must read the
    /// allowance and accessibility properties to learn the outcome.
    /// </summary>
    internal event MisaliaAction EnteringPinOrPukFinished;
    #endregion

    #region Methods
    #region For updating the core properties relating to SIM and security
    /// <summary>
    /// Saves the recent SIM information and announces if there is a need to update status in UI.
    /// </summary>
    /// <param name="change">Specifies what is being changed.</param>
    /// <param name="simInfo">
    /// Information of the current SIM. Null when there is no SIM; then the SIM properties are reset.
    /// </param>
    /// <returns>
    /// Indication of what has been updated because of the change done.
    /// </returns>
    internal SimCoreTransition Update(L1MobileDeviceAccessChange change, IL1MobileSimInfo simInfo)
    {
      // Used as the caller tag in the log when Update clears the PIN stored in the current device.
      const string UpdateFunctionName = "SimCore.Update";

      // Checking change
      bool updateNeeded = (change & SimChanged) != 0;
      // With no SIM related bit set, nothing is stored or derived and no pending command is ended,
      // even if simInfo differs from the stored values.
      if (!updateNeeded)
      {
        return 0;
      }

      // Starting value of the result; every later step only ORs further flags into it.
      SimCoreTransition simCoreTransition = SimCoreTransition.ToBeRemovedSim;

      bool simIdentityIsChanged = false;
      bool attemptsAreChanged = false;
      bool statusIsChanged = false;
      // Adding or removing a SIM forces all three groups to be refreshed, so for example a change
      // of just SimAddedOrRemoved still re-reads identity, attempts and status from simInfo.
      if ((change & SimAddedOrRemoved) != 0)
      {
        simIdentityIsChanged = true;
        attemptsAreChanged = true;
        statusIsChanged = true;
      }
      else
      {
        simIdentityIsChanged = (change & SimIdentityChanged) != 0;
        attemptsAreChanged = (change & SimAttemptsChanged) != 0;
        statusIsChanged = (change & SimStatusChanged) != 0;
      }

      // Needing to check changing PIN allowed property
      bool testChangingPinIsAllowed = false;
      // Needing to check toggling PIN allowed property
      bool testTogglingPinIsAllowed = false;
      // Needing to check entering PIN allowed property
      bool testEnteringPinIsAllowed = false;
      // Needing to check entering PUK allowed property.
      bool testEnteringPukIsAllowed = false;

      // What needs to be done eventually.
      bool needToCheckRemainingPinAttemptsForChangingPin = false;
      // Second phase flags: they record which derived values and pending commands must be
      // revisited once the raw values are stored; a flag may be set by more than one raw change.
      bool needToCheckRemainingPinAttemptsForTogglingPin = false;
      bool needToCheckRemainingPinAttemptsForEnteringPin = false;
      bool needToCheckRemainingPinAttemptsForEnteringPuk = false;
      bool needToUpdateEnteringSavedPinIsAllowed = false;
      bool needToCheckChangingPin = false;
      bool needToCheckTogglingPin = false;
      bool needToCheckEnteringPin = false;
      bool needToCheckEnteringPuk = false;
      bool needToCheckEnteringPukThroughMbn = false;
      bool needToUpdateBaseFunctionality = false;

      // A null simInfo stands for "no SIM": identity strings become empty, security Unknown,
      // status 0 and both attempt counts -1.
      bool simInfoIsOk = simInfo != null;
      // Updating SIM existence
      bool propertyIsUpdated = SimCoreVariables.SetSimExists(simInfoIsOk);
      // Each Set and Update call on SimCoreVariables is used here as reporting whether the stored
      // value changed; when it reports false, the dependent steps are skipped.
      if (propertyIsUpdated)
      {
        // If SIM existence is updated, we need also to explicitly tell that base functionality is to be updated..
        simCoreTransition |= SimCoreTransition.Exists;
        needToUpdateBaseFunctionality = true;
      }

      // When handling SIM identity included properties..
      if (simIdentityIsChanged)
      {
        // All identity values are trimmed before comparison, so whitespace only differences do not
        // count as a change.
        string newIccId = simInfoIsOk ? simInfo.IccId.Trim() : string.Empty;
        string newHomeOperatorId = simInfoIsOk ? simInfo.HomeOpId.Trim() : string.Empty;
        string newImsi = simInfoIsOk ? simInfo.Imsi.Trim() : string.Empty;
        // If IMSI or MCIM are updated..
        bool needToConsiderHomeOperatorIdRelatedProperties = false;
        string newMsisdn = simInfoIsOk ? simInfo.Msisdn.Trim() : string.Empty;
        SimSecurity newSecurity = simInfoIsOk ? simInfo.Security : SimSecurity.Unknown;

        propertyIsUpdated = SimCoreVariables.SetIccId(newIccId);
        if (propertyIsUpdated)
        {
          needToUpdateBaseFunctionality = true;
        }

        // Storing the original ID only marks the home operator ID for reconsideration; the
        // corrected value is derived after the IMSI is stored, because the IMSI is its fallback
        // source.
        propertyIsUpdated = SimCoreVariables.SetOriginalHomeOperatorId(newHomeOperatorId);
        if (propertyIsUpdated)
        {
          // If MCIM was updated, corrected MCIM must be done later, after IMSI has been updated.
          needToConsiderHomeOperatorIdRelatedProperties = true;
        }

        propertyIsUpdated = SimCoreVariables.SetImsi(newImsi);
        if (propertyIsUpdated)
        {
          // If IMSI was updated, MCIM needs to be considered also.
          needToConsiderHomeOperatorIdRelatedProperties = true;
          needToUpdateBaseFunctionality = true;
        }

        // Handling of SimCoreVariables.correctedHomeOperatorId and .simHomeOperatorId.
        if (needToConsiderHomeOperatorIdRelatedProperties)
        {
          // Starting with SimCoreVariables.originalHomeOperatorId..
          string testingOperatorId = SimCoreVariables.originalHomeOperatorId;
          // Valid means a non-empty integer above 9999, so at least five significant digits.
          bool originalHomeOperatorIdIsValid = IsHomeOperatorIdValid(testingOperatorId);
          // If original operator ID is not valid, taking correct one from IMSI if valid..
          if (!originalHomeOperatorIdIsValid)
          {
            // No valid home operator ID was received separately, so try to extract it from IMSI.
            string localImsi = SimCoreVariables.imsi;
            if (!string.IsNullOrEmpty(localImsi))
            {
              // Length above 4 guarantees the five characters Substring needs; for IMSI
              // "123456789012345" the candidate is "12345", which parses to 12345 and is valid.
              if (localImsi.Length > 4)
              {
                testingOperatorId = localImsi.Substring(0, 5);
                originalHomeOperatorIdIsValid = IsHomeOperatorIdValid(testingOperatorId);
              }
            }
          }

          // Considering how to set SimCoreVariables.correctedHomeOperatorId.
          if (originalHomeOperatorIdIsValid)
          {
            // If some operator IDs are invalid despite of their lengths, they are corrected to correct SIM operator IDs.
            testingOperatorId = OpcoIdCorrector.CorrectLongerOpCos(testingOperatorId, SimCoreVariables.imsi);
          }
          else
          {
            // With neither source valid, the corrected ID is emptied, which later parses to a home
            // operator ID of 0.
            testingOperatorId = string.Empty;
          }

          // The numeric home operator ID is re-derived only when the corrected string actually
          // changes.
          propertyIsUpdated = SimCoreVariables.SetCorrectedHomeOperatorId(testingOperatorId);
          if (propertyIsUpdated)
          {
            needToUpdateBaseFunctionality = true;
            // Updating simHomeOperatorId if corrected SIMs MCIM has been changed.
            int newSimHomeOperatorId = 0;
            // TryParse fails on the empty string and on values beyond the int range; in both cases
            // 0 is stored.
            bool success = int.TryParse(SimCoreVariables.correctedHomeOperatorId, out newSimHomeOperatorId);
            if (!success)
            {
              newSimHomeOperatorId = 0;
            }

            SimCoreVariables.SetSimHomeOperatorId(newSimHomeOperatorId);
          }
        }

        // Considering uniqueIdExists.
        bool newUniqueIdExists = !string.IsNullOrEmpty(SimCoreVariables.iccId) || !string.IsNullOrEmpty(SimCoreVariables.imsi);
        // Recomputed on every identity pass: true when either ICCID or IMSI is non-empty. It feeds
        // only the flag handed to the base functionality update.
        SimCoreVariables.SetUniqueIdExists(newUniqueIdExists);

        // Updating SimCoreVariables.msisdn.
        propertyIsUpdated = SimCoreVariables.SetMsisdn(newMsisdn);
        if (propertyIsUpdated)
        {
          needToUpdateBaseFunctionality = true;
        }

        // A security change re-evaluates whether changing PIN is allowed and ends any toggle in
        // progress, because a toggle completes when the security changes.
        propertyIsUpdated = SimCoreVariables.SetSecurity(newSecurity);
        if (propertyIsUpdated)
        {
          // If security is updated, changing PIN must to be checked.
          testChangingPinIsAllowed = true;
          // This bypasses the toggle allowance check: the pending toggle is ended whether or not
          // togglingPinIsAllowed moves, and its success is judged from the new security at the end
          // of Update.
          needToCheckTogglingPin = true;
          needToUpdateBaseFunctionality = true;
        }
      }

      // When handling SIM status, we need first to decide how to update SimCoreVariables.simIsAccessible.
      if (statusIsChanged)
      {
        // Without a SIM the status is stored as 0.
        L1SimStatus simStatus = 0;
        if (simInfoIsOk == true)
        {
          simStatus = simInfo.Status;
        }

        // Accessibility is re-derived only when the stored status actually changed.
        propertyIsUpdated = SimCoreVariables.SetSimStatus(simStatus);
        if (propertyIsUpdated)
        {
          simCoreTransition |= SimCoreTransition.Status;
          // SimCoreVariables.simIsAccessible ought to be updated if SimCoreVariables.simStatus was updated.
          propertyIsUpdated = SimCoreVariables.UpdateSimIsAccessible();
          if (propertyIsUpdated)
          {
            simCoreTransition |= SimCoreTransition.Accessible;
            if (SimCoreVariables.simIsAccessible)
            {
              // Timestamps are saved only on the transition to accessible, so they mark the most
              // recent moment the SIM became usable.
              SimCoreVariables.SaveTicksAndTimeWhenSimIsChangedToAccessible();
            }

            // If SIM accessibility was updated, changing and toggling PIN are to be checked..
            testChangingPinIsAllowed = true;
            // Both allowances depend on accessibility, so they are re-derived whenever it flips.
            testTogglingPinIsAllowed = true;
          }

          // Anyway, whe SimCoreVariables.simStatus is updated, also entering PIN and PUK need to be checked.
          testEnteringPinIsAllowed = true;
          // Entering PIN and PUK depend on the status itself, so they are re-derived on any status
          // change even when accessibility did not flip.
          testEnteringPukIsAllowed = true;
        }
      }

      // When handling attempt specific properties, the remaining PIN and PUK attempts are updated.
      if (attemptsAreChanged)
      {
        // -1 is the "unknown" attempt count used when there is no SIM; the Is…Allowed checks also
        // report -1 when refusing.
        int newPinAttemptsRemaining = simInfoIsOk ? simInfo.PinAttemptsRemaining : -1;
        int newPukAttemptsRemaining = simInfoIsOk ? simInfo.PukAttemptsRemaining : -1;

        propertyIsUpdated = SimCoreVariables.SetRemainingPinAttempts(newPinAttemptsRemaining);
        if (propertyIsUpdated)
        {
          needToCheckRemainingPinAttemptsForChangingPin = true;
          needToCheckRemainingPinAttemptsForTogglingPin = true;
          needToCheckRemainingPinAttemptsForEnteringPin = true;
        }
        
        propertyIsUpdated = SimCoreVariables.SetRemainingPukAttempts(newPukAttemptsRemaining);
        if (propertyIsUpdated)
        {
          needToCheckRemainingPinAttemptsForEnteringPuk = true;
        }
      }

      // Each allowance is derived before its per-command attempt count, because the count reported
      // to callers is taken from the derived field, not from the raw one.
      if (testChangingPinIsAllowed)
      {
        propertyIsUpdated = SimCoreVariables.UpdateChangingPinIsAllowed();
        if (propertyIsUpdated)
        {
          simCoreTransition |= SimCoreTransition.ChangingPinIsAllowed;
          needToCheckRemainingPinAttemptsForChangingPin = true;
          needToCheckChangingPin = true;
        }
      }

      // Also reached when only the raw PIN attempt count changed, so the count for changing PIN
      // stays current even while the allowance holds.
      if (needToCheckRemainingPinAttemptsForChangingPin)
      {
        SimCoreVariables.UpdateRemainingPinAttemptsForChangingPin();
      }

      if (testTogglingPinIsAllowed)
      {
        propertyIsUpdated = SimCoreVariables.UpdateTogglingPinIsAllowed();
        if (propertyIsUpdated)
        {
          simCoreTransition |= SimCoreTransition.TogglingPinIsAllowed;
          needToCheckRemainingPinAttemptsForTogglingPin = true;
          needToCheckTogglingPin = true;
        }
      }

      if (needToCheckRemainingPinAttemptsForTogglingPin)
      {
        // Refreshes the attempt count reported by IsTogglingPinAllowed.
        SimCoreVariables.UpdateRemainingPinAttemptsForTogglingPin();
      }

      if (testEnteringPinIsAllowed)
      {
        propertyIsUpdated = SimCoreVariables.UpdateEnteringPinIsAllowed();
        if (propertyIsUpdated)
        {
          simCoreTransition |= SimCoreTransition.EnteringPinIsAllowed;
          needToCheckRemainingPinAttemptsForEnteringPin = true;
          needToUpdateEnteringSavedPinIsAllowed = true;
          needToCheckEnteringPin = true;
        }
      }

      // A moved PIN attempt count for entering PIN can alter whether the saved PIN may be entered,
      // so it marks that value for re-derivation.
      if (needToCheckRemainingPinAttemptsForEnteringPin)
      {
        propertyIsUpdated = SimCoreVariables.UpdateRemainingPinAttemptsForEnteringPin();
        if (propertyIsUpdated)
        {
          needToUpdateEnteringSavedPinIsAllowed = true;
        }
      }

      if (needToUpdateEnteringSavedPinIsAllowed)
      {
        // Derived last in the PIN chain because it depends on both the entering PIN allowance and
        // its attempt count.
        SimCoreVariables.UpdateEnteringSavedPinIsAllowed();
      }

      if (testEnteringPukIsAllowed)
      {
        propertyIsUpdated = SimCoreVariables.UpdateEnteringPukIsAllowed();
        if (propertyIsUpdated)
        {
          simCoreTransition |= SimCoreTransition.EnteringPukIsAllowed;
          needToCheckRemainingPinAttemptsForEnteringPuk = true;
          needToCheckEnteringPukThroughMbn = true;
          needToCheckEnteringPuk = true;
        }
      }

      // A moved PUK attempt count also ends a pending MBN PUK entry; for example a rejected PUK
      // lowers the count and releases the MBN flag below.
      if (needToCheckRemainingPinAttemptsForEnteringPuk)
      {
        propertyIsUpdated = SimCoreVariables.UpdateRemainingPukAttemptsForEnteringPuk();
        if (propertyIsUpdated)
        {
          needToCheckEnteringPukThroughMbn = true;
        }
      }


      // Basic properties are now updated, so other ones can be updated also.
      //==================================================================

      if (needToCheckChangingPin)
      {
        // Reached only when changingPinIsAllowed flipped; a change in progress is then ended as
        // failed and its stored new PIN discarded. When none is in progress, the Set call reports
        // no change and no event is raised.
        propertyIsUpdated = SimCoreVariables.SetPinIsBeingChanged(false);
        if (propertyIsUpdated)
        {
          simCoreTransition |= ChangingOrTogglingPinIsAllowed;
          SimCoreVariables.newPinForPinBeingChanged = string.Empty;
          TriggerChangingPinFinished(false);
        }
      }

      if (needToCheckTogglingPin)
      {
        propertyIsUpdated = SimCoreVariables.SetPinIsBeingToggled(false);
        if (propertyIsUpdated)
        {
          simCoreTransition |= ChangingOrTogglingPinIsAllowed;
          // Success means toggling is still allowed and the security equals the wanted one; for
          // example a disable request wants PinVerified, so a SIM now in PinVerified reports true.
          bool pinToggleSuccessIndication = SimCoreVariables.togglingPinIsAllowed && SimCoreVariables.security == SimCoreVariables.wantedSecurityForPinBeingToggled;
          // Resetting to Unknown keeps a later comparison from matching a stale request.
          SimCoreVariables.SetWantedSecurityForPinBeingToggled(SimSecurity.Unknown);
          TriggerTogglingPinRequestFinished(pinToggleSuccessIndication);
        }
      }

      if (needToCheckEnteringPin)
      {
        // A PIN entry in progress ends when the entering PIN allowance flips; it is judged by
        // accessibility rather than by any reported result.
        propertyIsUpdated = SimCoreVariables.SetPinIsBeingEntered(false);
        if (propertyIsUpdated)
        {
          // If SIM in use is not accessible, the PIN code of the current device is cleared.
          bool simIsAccessibleLocal = SimCoreVariables.simIsAccessible;
          // An inaccessible SIM means the PIN was not accepted, so the candidate PIN stored in the
          // device is cleared while its save option is left unchanged.
          if (!simIsAccessibleLocal)
          {
            SetPinCodeInCurrentDevice(UpdateFunctionName, string.Empty, false, false);
          }

          TriggerEnteringPinOrPukFinished();
        }
      }

      if (needToCheckEnteringPuk)
      {
        // At least SDK has finished trying to unblock pin lock. MBN may still be trying..
        propertyIsUpdated = SimCoreVariables.SetPukIsBeingEnteredThroughSdk(false);
        if (propertyIsUpdated)
        {
          // The outcome is inferred from accessibility after the status update.
          logger.Log(TraceLevel.Info, "{0}: PUK is entered through SDK with {1}.", UpdateFunctionName, SimCoreVariables.simIsAccessible ? "success" : "failure");

          TriggerEnteringPinOrPukFinished();
        }
      }

      if (needToCheckEnteringPukThroughMbn)
      {
        // At least MBN has finished trying to unblock pin lock.
        propertyIsUpdated = SimCoreVariables.SetPukIsBeingEnteredThroughMbn(false);
        if (propertyIsUpdated)
        {
          logger.Log(TraceLevel.Info, "{0}: PUK is entered through MBN with {1}.", UpdateFunctionName, SimCoreVariables.simIsAccessible ? "success" : "failure");

          TriggerEnteringPinOrPukFinished();
        }
      }

      if (needToUpdateBaseFunctionality)
      {
        // Updating base functionality in a parallel thread.
        bool simWithUniqueIdExists = SimCoreVariables.simExists && SimCoreVariables.uniqueIdExists;
        ThreadPool.QueueUserWorkItem(
          delegate
            {
              BaseSimHandling.UpdateBaseFunctionalityInThreadPool(simWithUniqueIdExists, SimCoreVariables.iccId, SimCoreVariables.imsi, SimCoreVariables.security, SimCoreVariables.correctedHomeOperatorId, SimCoreVariables.msisdn);
            });
      }

      // The result describes the derived changes, for example Exists and Status when a SIM
      // appears, plus any allowance that flipped, on top of the starting value.
      return simCoreTransition;
    }
    #endregion

    #region For change PIN command
    /// <summary>
    /// Tells if the SIM is in a state in which the PIN can be changed, i.e. if change PIN is allowed
    /// and neither changing nor toggling PIN is already being done.
    /// </summary>
    /// <param name="remainingPinAttempts">Initialized to -1, assigned with latest number of remaining PIN attempts.</param>
    /// <param name="pinIsAlreadyBeingChanged">Initialized to false, set true if the PIN is already being changed.</param>
    /// <returns>
    /// False if the PIN is not in a changeable state. True if the PIN is in a changeable state.
    /// </returns>
    internal bool IsChangingPinAllowed(out int remainingPinAttempts, out bool pinIsAlreadyBeingChanged)
    {
      // Out values get their refusal defaults first, so every return path leaves them set.
      remainingPinAttempts = -1;
      pinIsAlreadyBeingChanged = false;

      bool pinIsChangeable = false;
      string logString;
      if (SimCoreVariables.changingPinIsAllowed)
      {
        logString = "basically allowed";
        // A change in progress marks the request as a duplicate; the caller then stays silent,
        // since the running change will report its own end.
        if (SimCoreVariables.pinIsBeingChanged)
        {
          pinIsAlreadyBeingChanged = true;
          logString += ", but changing PIN is already being done";
        }
        else if (SimCoreVariables.pinIsBeingToggled)
        {
          // Changing is refused while a toggle runs, but pinIsAlreadyBeingChanged stays false, so
          // the caller reports this refusal as a failed change.
          logString += ", but toggling PIN is already being done";
        }
        else
        {
          pinIsChangeable = true;
          // The attempt count is reported only when changing is permitted.
          remainingPinAttempts = SimCoreVariables.remainingPinAttemptsForChangingPin;
        }
      }
      else
      {
        logString = "not allowed";
      }

      if (!pinIsChangeable)
      {
        // Refusals are logged as warnings with the reason gathered above.
        logger.Log(TraceLevel.Warning, "{0}: {1}", "SimCore.IsChangingPinAllowed", logString);

        return false;
      }

      logger.Log(TraceLevel.Info, "{0}: YES", "SimCore.IsChangingPinAllowed");

      return true;
    }

    /// <summary>
    /// Starts an action for changing PIN in thread pool; then the function returns without waiting for the action to end.
    /// A success is reported later through OnChangingPinFinished; until then pinIsBeingChanged remains true.
    /// </summary>
    /// <param name="deviceId">
    /// Identifier of the device used for changing the PIN. This is used only for checking if the current device is still using
    /// the same device; the GUID may be Guid.Empty when the device does not have UPnP device identifier.
    /// </param>
    /// <param name="oldPin">The PIN to be changed from.</param>
    /// <param name="newPin">The PIN to be changed to.</param>
    internal void ChangePin(Guid deviceId, string oldPin, string newPin)
    {
      // Calling ChangePinInThreadPool asynchromously.
      ThreadPool.QueueUserWorkItem(
        delegate
          {
            // Returns at once; the outcome arrives later through ChangingPinFinished.
            ChangePinInThreadPool(deviceId, oldPin, newPin);
          });
    }

    /// <summary>
    /// Implementation of ChangePin in a thread pool.
    /// </summary>
    /// <param name="deviceId">
    /// See <see cref="ChangePin"/>.
    /// </param>
    /// <param name="oldPin">See <see cref="ChangePin"/>.</param>
    /// <param name="newPin">See <see cref="ChangePin"/>.</param>
    private void ChangePinInThreadPool(Guid deviceId, string oldPin, string newPin)
    {
      // deviceId is handed to the parent check, which sees whether the request still concerns the
      // current device.
      logger.Log(TraceLevel.Info, "{0}: deviceId={1}", "SimCore.ChangePinInThreadPool", deviceId.ToString());
      try
      {
        // Checking SIM status and what change is wanted for it and if it is allowed.
        bool pinCanBeChanged;
        bool pinIsAlreadyBeingChangedInSdk;
        int remainingPinAttempts;
        bool informationChanged = false;

        object informationLock;
        // The check and the claim happen under one lock, so of two concurrent requests only the
        // first sets pinIsBeingChanged and the second is refused as a duplicate.
        lock (informationLock = parent.informationLock)
        {
          // The parent check adds the device comparison and has the same out values as
          // IsChangingPinAllowed.
          pinCanBeChanged = parent.IsChangingPinAllowed(deviceId, out remainingPinAttempts, out pinIsAlreadyBeingChangedInSdk);
          if (pinCanBeChanged)
          {
            // If it is ok to change PIN now, inform UI about starting changing PIN.
            informationChanged = SimCoreVariables.SetPinIsBeingChanged(true);
            // The new PIN is kept until OnChangingPinFinished reports success, then written into
            // the current device.
            SimCoreVariables.newPinForPinBeingChanged = newPin;
          }
        }

        if (informationChanged)
        {
          // The info change event is raised outside the lock.
          parent.TriggerInfoChanged(ChangingOrTogglingPinAllowedChanged);
        }

        if (!pinCanBeChanged)
        {
          logger.Log(TraceLevel.Info, "{0}: aborting action before calling SDK", "SimCore.ChangePinInThreadPool");

          // A refusal caused by a change already in progress raises no event; every other refusal
          // reports false at once.
          if (!pinIsAlreadyBeingChangedInSdk)
          {
            TriggerChangingPinFinished(false);
          }

          return;
        }

        logger.Log(TraceLevel.Info, "{0}: performing action in SDK", "SimCore.ChangePinInThreadPool");

        // True only means the device layer accepted the request; the end comes later through
        // OnChangingPinFinished or through Update cancelling it.
        bool attemptSucceeded = parent.mobileDeviceAccess.ChangePin(oldPin, newPin);
        if (attemptSucceeded)
        {
          return;
        }

        // As opposite to a success indication, a failure indication is delivered immediately..
        logger.Log(TraceLevel.Info, "{0}: action in SDK is aborted", "SimCore.ChangePinInThreadPool");

        // On failure the claim is undone under the lock; if Update or the callback already cleared
        // the flag, informationChanged is false and no second event is raised.
        lock (informationLock = parent.informationLock)
        {
          informationChanged = SimCoreVariables.SetPinIsBeingChanged(false);
          SimCoreVariables.newPinForPinBeingChanged = string.Empty;
        }

        if (informationChanged)
        {
          parent.TriggerInfoChanged(ChangingOrTogglingPinAllowedChanged);
          TriggerChangingPinFinished(false);
        }
      }
      catch (Exception exception)
      {
        // Exceptions are logged and not rethrown, since this runs on a pool thread.
        logger.Log(TraceLevel.Error, exception);
      }
    }

    /// <summary>
    /// Triggers ChangingPinFinished as a main thread event.
    /// </summary>
    /// <param name="success">Delivered as a parameter to ChangingPinFinished.</param>
    private void TriggerChangingPinFinished(bool success)
    {
      logger.Log(TraceLevel.Info, "SimCore.TriggerChangingPinFinished: success={0}", success.ToString());

      // AsyncInvoke hands the event to the delegate handler rather than calling listeners on this
      // pool thread.
      parent.delegateHandler.AsyncInvoke(this.ChangingPinFinished, success);
    }

    /// <summary>
    /// This is called when changing PIN is finished. This does not verify the changing attempt success,
    /// it just triggers ChangingPinFinished with the given parameter.
    /// </summary>
    /// <param name="success">Forwarded to ChangingPinFinished.</param>
    internal void OnChangingPinFinished(bool success)
    {
      logger.Log(TraceLevel.Info, "{0}: success={1}", "SimCore.OnChangingPinFinished", success.ToString());

      bool informationChanged;

      object informationLock;
      lock (informationLock = parent.informationLock)
      {
        // Only the call that actually clears the flag acts; if Update or the worker already ended
        // the change, this callback changes nothing and raises nothing.
        informationChanged = SimCoreVariables.SetPinIsBeingChanged(false);
        if (informationChanged)
        {
          // The new PIN is written into the current device only on success, before it is discarded
          // below.
          if (success)
          {
            // If changing PIN was successfull, the PIN code is saved also in the sole device object.
            SetPinCodeInCurrentDevice("SimCore.OnChangingPinFinished", SimCoreVariables.newPinForPinBeingChanged, false, false);
          }
        }

        // The stored new PIN is discarded on every path, successful or not.
        SimCoreVariables.newPinForPinBeingChanged = string.Empty;
      }

      if (informationChanged)
      {
        // The info change comes before the finished event so listeners reading allowances see the
        // cleared flag.
        parent.TriggerInfoChanged(ChangingOrTogglingPinAllowedChanged);
        TriggerChangingPinFinished(success);
      }
    }
    #endregion

    #region For toggle PIN command
    /// <summary>
    /// Tells if the SIM is in a state in which the PIN can be toggled, i.e. if toggling PIN is allowed,
    /// neither toggling nor changing PIN is already being done and the PIN is either enabled or verified.
    /// </summary>
    /// <param name="pinIsEnabled">
    /// False if the PIN concerned is currently disabled.
    /// True if the PIN concerned is currently enabled. 
    /// </param>
    /// <param name="remainingPinAttempts">Initialized with -1, assigned with latest number of remaining PIN attempts.</param>
    /// <param name="pinIsAlreadyBeingToggled">Initialized to false, set true if the PIN is already being toggled.</param>
    /// <returns>
    /// True if toggling the PIN is allowed. False otherwise.
    /// </returns>
    internal bool IsTogglingPinAllowed(out bool pinIsEnabled, out int remainingPinAttempts, out bool pinIsAlreadyBeingToggled)
    {
      // Refusal defaults, as in IsChangingPinAllowed.
      pinIsEnabled = false;
      remainingPinAttempts = -1;
      pinIsAlreadyBeingToggled = false;

      bool pinIsTogglable = false;
      string logString;
      if (SimCoreVariables.togglingPinIsAllowed)
      {
        logString = "basically allowed";
        if (SimCoreVariables.pinIsBeingToggled)
        {
          // Duplicate toggle requests are flagged so the caller stays silent while the running
          // toggle finishes.
          pinIsAlreadyBeingToggled = true;
          logString += ", but toggling PIN is already being done";
        }
        else if (SimCoreVariables.pinIsBeingChanged)
        {
          // As with changing, a running change refuses the toggle without the duplicate flag, so
          // the caller reports a failed toggle.
          logString += ", but changing PIN is already being done";
        }
        else if ((SimCoreVariables.security != SimSecurity.PinEnabled) && (SimCoreVariables.security != SimSecurity.PinVerified))
        {
          // Toggling requires the SIM to be in PinEnabled or PinVerified; any other security value
          // refuses it.
          logString += ", but SIM is in unexpected security state";
        }
        else
        {
          pinIsTogglable = true;
          // PinEnabled means the PIN is on; PinVerified is treated as the PIN being off.
          pinIsEnabled = SimCoreVariables.security == SimSecurity.PinEnabled;
          remainingPinAttempts = SimCoreVariables.remainingPinAttemptsForTogglingPin;
        }
      }
      else
      {
        logString = "not allowed";
      }

      if (!pinIsTogglable)
      {
        // Refusals are logged as warnings with the gathered reason.
        logger.Log(TraceLevel.Warning, "{0}: {1}", "SimCore.IsTogglingPinAllowed", logString);

        return false;
      }

      logger.Log(TraceLevel.Info, "{0}: YES", "SimCore.IsTogglingPinAllowed");

      return true;
    }

    /// <summary>
    /// Starts an action for toggle PIN in thread pool; then the function returns without waiting for the action to end.
    /// The end is reported later through OnTogglingPinRequestFinished or the SIM update; until then pinIsBeingToggled remains true.
    /// </summary>
    /// <param name="deviceId">
    /// Identifier of the device used for toggling the PIN. This is used only for checking if the current device is still using
    /// the same device; the GUID may be Guid.Empty when the device does not have UPnP device identifier.
    /// </param>
    /// <param name="pin">PIN code of the SIM concerned.</param>
    /// <param name="pinShouldBeEnabled">
    /// False if PIN needs to be disabled, true if it needs to be enabled.
    /// </param>
    internal void TogglePinRequest(Guid deviceId, string pin, bool pinShouldBeEnabled)
    {
      // Calling TogglePinRequestInThreadPool asynchromously.
      ThreadPool.QueueUserWorkItem(
        delegate
          {
            // Returns at once; the outcome arrives through TogglingPinRequestFinished.
            TogglePinRequestInThreadPool(deviceId, pin, pinShouldBeEnabled);
          });
    }

    /// <summary>
    /// Implementation of TogglePinRequest in a thread pool.
    /// </summary>
    /// <param name="deviceId">
    /// See <see cref="TogglePinRequest"/>.
    /// </param>
    /// <param name="pin">See <see cref="TogglePinRequest"/>.</param>
    /// <param name="pinShouldBeEnabled">
    /// See <see cref="TogglePinRequest"/>.
    /// </param>
    private void TogglePinRequestInThreadPool(Guid deviceId, string pin, bool pinShouldBeEnabled)
    {
      // deviceId is handed to the parent check; the wanted direction is logged for tracing.
      logger.Log(TraceLevel.Info, "{0}: deviceId={1}; pinShouldBeEnabled={2}", "SimCore.TogglePinRequestInThreadPool", deviceId.ToString(), pinShouldBeEnabled.ToString());
      try
      {
        // Maps the request to the security the SIM should end in; Update compares against this to
        // judge success.
        SimSecurity wantedSecurity = pinShouldBeEnabled ? SimSecurity.PinEnabled : SimSecurity.PinVerified;

        // Checking SIM status and what change is wanted for it and if it is allowed.
        bool pinCanBeToggled;
        bool pinIsCurrentlyEnabled;
        bool pinIsAlreadyBeingToggledInSdk;
        int remainingPinAttempts;
        bool enteringSavedPinIsAllowed;
        bool accessored;
        bool informationChanged = false;

        object informationLock;
        lock (informationLock = parent.informationLock)
        {
          // The parent check also returns enteringSavedPinIsAllowed and accessored, which this
          // worker does not use.
          pinCanBeToggled = parent.IsTogglingPinAllowed(deviceId, out pinIsCurrentlyEnabled, out remainingPinAttempts, out pinIsAlreadyBeingToggledInSdk, out enteringSavedPinIsAllowed, out accessored);
          // The toggle is claimed only when the current state differs from the wanted one; asking
          // to enable an already enabled PIN claims nothing.
          if (pinCanBeToggled && (pinIsCurrentlyEnabled != pinShouldBeEnabled))
          {
            // If it is ok to toggle PIN and there is need to, inform UI about starting toggling PIN.
            informationChanged = SimCoreVariables.SetPinIsBeingToggled(true);
            SimCoreVariables.SetWantedSecurityForPinBeingToggled(wantedSecurity);
          }
        }

        if (informationChanged)
        {
          parent.TriggerInfoChanged(ChangingOrTogglingPinAllowedChanged);
        }

        // A request for the state the SIM already has is handled like a refusal: it reports false
        // unless a toggle is already running.
        if (!pinCanBeToggled || (pinIsCurrentlyEnabled == pinShouldBeEnabled))
        {
          logger.Log(TraceLevel.Info, "{0}: aborting action before calling SDK", "SimCore.TogglePinRequestInThreadPool");

          if (!pinIsAlreadyBeingToggledInSdk)
          {
            TriggerTogglingPinRequestFinished(false);
          }

          return;
        }

        logger.Log(TraceLevel.Info, "{0}: performing action in SDK", "SimCore.TogglePinRequestInThreadPool");

        // True only means the request was accepted; the end comes through
        // OnTogglingPinRequestFinished or Update.
        bool attemptSucceeded = parent.mobileDeviceAccess.TogglePinRequest(pin, pinShouldBeEnabled);
        if (attemptSucceeded)
        {
          return;
        }

        // As opposite to a success indication, a failure indication is delivered immediately..
        logger.Log(TraceLevel.Info, "{0}: action in SDK is aborted", "SimCore.TogglePinRequestInThreadPool");

        // On failure the claim and the wanted security are undone; informationChanged prevents a
        // second event if another path already ended the toggle.
        lock (informationLock = parent.informationLock)
        {
          informationChanged = SimCoreVariables.SetPinIsBeingToggled(false);
          SimCoreVariables.SetWantedSecurityForPinBeingToggled(SimSecurity.Unknown);
        }

        if (informationChanged)
        {
          parent.TriggerInfoChanged(ChangingOrTogglingPinAllowedChanged);
          TriggerTogglingPinRequestFinished(false);
        }
      }
      catch (Exception exception)
      {
        // Exceptions are logged and not rethrown on the pool thread.
        logger.Log(TraceLevel.Error, exception);
      }
    }

    /// <summary>
    /// Triggers TogglingPinRequestFinished as a main thread event.
    /// </summary>
    /// <param name="success">Delivered as a parameter to TogglingPinRequestFinished.</param>
    private void TriggerTogglingPinRequestFinished(bool success)
    {
      logger.Log(TraceLevel.Info, "SimCore.TriggerTogglingPinRequestFinished: success={0}", success.ToString());

      // The event is handed to the delegate handler instead of being raised on this thread.
      parent.delegateHandler.AsyncInvoke(this.TogglingPinRequestFinished, success);
    }

    /// <summary>
    /// This is called when toggling PIN is finished. This does not verify the toggling attempt success,
    /// it just triggers TogglingPinRequestFinished with the given parameter.
    /// </summary>
    /// <param name="success">Forwarded to TogglingPinRequestFinished.</param>
    internal void OnTogglingPinRequestFinished(bool success)
    {
      logger.Log(TraceLevel.Info, "SimCore.OnTogglingPinRequestFinished: success={0}", success.ToString());

      bool informationChanged;
      object informationLock;
      lock (informationLock = parent.informationLock)
      {
        // The wanted security is reset on every call, while the event below is raised only if this
        // call ended a pending toggle.
        informationChanged = SimCoreVariables.SetPinIsBeingToggled(false);
        SimCoreVariables.SetWantedSecurityForPinBeingToggled(SimSecurity.Unknown);
      }

      if (informationChanged)
      {
        parent.TriggerInfoChanged(ChangingOrTogglingPinAllowedChanged);
        TriggerTogglingPinRequestFinished(success);
      }
    }
    #endregion

    #region For entering PIN command
    /// <summary>
    /// Tells if the SIM is in a state in which the PIN can be entered.
    /// </summary>
    /// <param name="remainingPinAttempts">Initialized to -1, assigned with latest number of remaining PIN attempts.</param>
    /// <param name="pinIsAlreadyBeingEntered">Initialized to false, set true if the PIN is already being entered.</param>
    /// <param name="enteringSavedPinIsAllowed">Initialized to false, set true if entering saved PIN is allowed.</param>
    /// <returns>
    /// False if the PIN is not in a pinable state. True if the PIN is in a pinable state.
    /// </returns>
    internal bool IsEnteringPinAllowed(out int remainingPinAttempts, out bool pinIsAlreadyBeingEntered, out bool enteringSavedPinIsAllowed)
    {
      // Refusal defaults, as in the other checks.
      remainingPinAttempts = -1;
      pinIsAlreadyBeingEntered = false;
      enteringSavedPinIsAllowed = false;

      bool pinIsEnterable = false;
      string logString;
      if (SimCoreVariables.enteringPinIsAllowed)
      {
        logString = "basically allowed";
        // Only a PIN entry in progress blocks another entry; change and toggle are not consulted
        // here.
        if (SimCoreVariables.pinIsBeingEntered)
        {
          pinIsAlreadyBeingEntered = true;
          logString += ", but entering PIN is already being done";
        }
        else
        {
          pinIsEnterable = true;
          remainingPinAttempts = SimCoreVariables.remainingPinAttemptsForEnteringPin;
          // Whether the saved PIN may be entered is reported only when entry is permitted.
          enteringSavedPinIsAllowed = SimCoreVariables.enteringSavedPinIsAllowed;
        }
      }
      else
      {
        logString = "not allowed";
      }

      if (!pinIsEnterable)
      {
        logger.Log(TraceLevel.Warning, "{0}: {1}", "SimCore.IsEnteringPinAllowed", logString);

        return false;
      }

      logger.Log(TraceLevel.Info, "{0}: YES", "SimCore.IsEnteringPinAllowed");

      return true;
    }

    /// <summary>
    /// Starts an action for entering PIN in thread pool; then the function returns without waiting for the action to end.
    /// The end is reported later through OnEnteringPinFinished or the SIM update; until then pinIsBeingEntered remains true.
    /// </summary>
    /// <param name="pin">The PIN code to be checked.</param>
    /// <param name="setSavePinOption">
    /// True if changing save PIN on/off option is wanted, false otherwise.
    /// </param>
    /// <param name="pinShouldBeSaved">
    /// False if PIN should not be saved. It matters only if setSavePinOption is true.
    /// </param>
    internal void EnterPin(string pin, bool setSavePinOption, bool pinShouldBeSaved)
    {
      // Calling EnterPinInThreadPool asynchromously.
      ThreadPool.QueueUserWorkItem(
        delegate
          {
            // Returns at once; the end is reported through EnteringPinOrPukFinished.
            EnterPinInThreadPool(pin, setSavePinOption, pinShouldBeSaved);
          });
    }

    /// <summary>
    /// Implementation of EnterPin in a thread pool.
    /// </summary>
    /// <param name="pin">
    /// See <see cref="EnterPin"/>.
    /// </param>
    /// <param name="setSavePinOption">
    /// See <see cref="EnterPin"/>.
    /// </param>
    /// <param name="pinShouldBeSaved">See <see cref="EnterPin"/>.</param>
    private void EnterPinInThreadPool(string pin, bool setSavePinOption, bool pinShouldBeSaved)
    {
      logger.Log(TraceLevel.Info, "{0}: setSavePinOption={1}; pinShouldBeSaved={2}", "SimCore.EnterPinInThreadPool", setSavePinOption.ToString(), pinShouldBeSaved.ToString());
      try
      {
        // Checking SIM status and what change is wanted for it and if it is allowed.
        bool pinCanBeEntered;
        bool pinIsAlreadyBeingEnteredInSdk;
        int remainingPinAttempts;
        bool enteringSavedPinIsAllowed;
        bool accessored;
        bool attemptSucceeded;
        bool informationChanged;

        object informationLock;
        lock (informationLock = parent.informationLock)
        {
          // The parent check adds an accessored out value, which this worker does not use.
          pinCanBeEntered = parent.IsEnteringPinAllowed(out remainingPinAttempts, out pinIsAlreadyBeingEnteredInSdk, out enteringSavedPinIsAllowed, out accessored);
          if (pinCanBeEntered)
          {
            // The claim and the PIN write share the lock, so the candidate PIN sits in the current
            // device while the device layer checks it.
            SimCoreVariables.SetPinIsBeingEntered(true);
            // The save option is applied only when setSavePinOption is true, and a change is
            // persisted immediately.
            SetPinCodeInCurrentDevice("SimCore.EnterPinInThreadPool", pin, setSavePinOption, pinShouldBeSaved);
          }
        }

        if (!pinCanBeEntered)
        {
          logger.Log(TraceLevel.Info, "{0}: aborting action before calling SDK", "SimCore.EnterPinInThreadPool");

          // A refusal caused by an entry already in progress raises no event; other refusals
          // report at once.
          if (!pinIsAlreadyBeingEnteredInSdk)
          {
            TriggerEnteringPinOrPukFinished();
          }

          return;
        }

        logger.Log(TraceLevel.Info, "{0}: performing action in SDK", "SimCore.EnterPinInThreadPool");

        // True only means accepted; the result arrives through OnEnteringPinFinished or Update.
        attemptSucceeded = parent.mobileDeviceAccess.EnterPin(pin);
        if (attemptSucceeded)
        {
          return;
        }

        // As opposite to a success indication, a failure indication is delivered immediately..
        logger.Log(TraceLevel.Info, "{0}: action in SDK is aborted", "SimCore.EnterPinInThreadPool");

        lock (informationLock = parent.informationLock)
        {
          // The candidate PIN is cleared only if this call ended the entry; another path that
          // ended it handles its own clearing.
          informationChanged = SimCoreVariables.SetPinIsBeingEntered(false);
          if (informationChanged)
          {
            SetPinCodeInCurrentDevice("SimCore.EnterPinInThreadPool", string.Empty, false, false);
          }
        }

        if (informationChanged)
        {
          TriggerEnteringPinOrPukFinished();
        }
      }
      catch (Exception exception)
      {
        // Exceptions are logged and not rethrown on the pool thread.
        logger.Log(TraceLevel.Error, exception);
      }
    }

    /// <summary>
    /// Triggers EnteringPinOrPukFinished as a main thread event.
    /// </summary>
    private void TriggerEnteringPinOrPukFinished()
    {
      const TraceLevel LogLevel = TraceLevel.Info;

      logger.Log(LogLevel, "SimCore.TriggerEnteringPinOrPukFinished");
      // Raised with no argument; listeners judge the outcome from the current state.
      parent.delegateHandler.AsyncInvoke(this.EnteringPinOrPukFinished);
    }

    /// <summary>
    /// This is called when entering PIN is finished. The PIN code of the current device is cleared
    /// and EnteringPinOrPukFinished is triggered.
    /// </summary>
    /// <param name="success">Used only in logging.</param>
    internal void OnEnteringPinFinished(bool success)
    {
      logger.Log(TraceLevel.Info, "{0}: success={1}", "SimCore.OnEnteringPinFinished", success.ToString());

      bool informationChanged;

      object informationLock;
      lock (informationLock = parent.informationLock)
      {
        // Updating core indications related with entering PIN.
        informationChanged = SimCoreVariables.SetPinIsBeingEntered(false);
        // Only a failed entry clears the PIN; a correct one stays in the device.
        if (informationChanged && !success)
        {
          // The stored PIN is cleared with its save option unchanged.
          SetPinCodeInCurrentDevice("SimCore.OnEnteringPinFinished", string.Empty, false, false);
        }
      }

      if (informationChanged)
      {
        // Raised only if this call ended the entry, so a duplicate callback stays silent.
        TriggerEnteringPinOrPukFinished();
      }
    }
    #endregion

    #region For enter PUK command
    /// <summary>
    /// Tells if the SIM is in a state which allows entering PUK.
    /// </summary>
    /// <param name="remainingPukAttempts">Initialized to -1, assigned with latest number of remaining PUK attempts.</param>
    /// <param name="pukIsAlreadyBeingEntered">Initialized to false, set true if the PUK is already being entered.</param>
    /// <returns>
    /// False if the PUK is not in a pinable state. True if the PUK is in a pinable state.
    /// </returns>
    internal bool IsEnteringPukAllowed(out int remainingPukAttempts, out bool pukIsAlreadyBeingEntered)
    {
      // Refusal defaults, as in the other checks.
      remainingPukAttempts = -1;
      pukIsAlreadyBeingEntered = false;

      bool pukIsEnterable = false;
      string logString;
      if (SimCoreVariables.enteringPukIsAllowed)
      {
        logString = "basically allowed";
        // An entry through either SDK or MBN counts as in progress and marks the request as a
        // duplicate.
        if (SimCoreVariables.pukIsBeingEnteredThroughSdk)
        {
          pukIsAlreadyBeingEntered = true;
          logString += ", but entering PUK is already being done";
        }
        else if (SimCoreVariables.pukIsBeingEnteredThroughMbn)
        {
          pukIsAlreadyBeingEntered = true;
          logString += ", but entering PUK is already being done";
        }
        else
        {
          pukIsEnterable = true;
          // The attempt count is reported only when entry is permitted.
          remainingPukAttempts = SimCoreVariables.remainingPukAttemptsForEnteringPuk;
        }
      }
      else
      {
        logString = "not allowed";
      }

      if (!pukIsEnterable)
      {
        logger.Log(TraceLevel.Warning, "{0}: {1}", "SimCore.IsEnteringPukAllowed", logString);

        return false;
      }

      logger.Log(TraceLevel.Info, "{0}: YES", "SimCore.IsEnteringPukAllowed");

      return true;
    }

    /// <summary>
    /// Starts an action for entering PUK and a new PIN for the SIM of the current device in a thread pool;
    /// then the function returns without waiting for the action to end. The PUK is entered through SDK, or through MBN
    /// when elevated rights are needed.
    /// </summary>
    /// <param name="puk">The PUK code to be checked.</param>
    /// <param name="newPin">The new PIN code the device should use after the PUK code is entered.</param>
    internal void EnterPuk(string puk, string newPin)
    {
      // Calling EnterPukInThreadPool asynchromously.
      ThreadPool.QueueUserWorkItem(
        delegate
          {
            // Returns at once; the end is reported through EnteringPinOrPukFinished.
            EnterPukInThreadPool(puk, newPin);
          });
    }

    /// <summary>
    /// Implementation of EnterPuk in a thread pool.
    /// </summary>
    /// <param name="puk">See <see cref="EnterPuk"/>.</param>
    /// <param name="newPin">See <see cref="EnterPuk"/>.</param>
    private void EnterPukInThreadPool(string puk, string newPin)
    {
      logger.Log(TraceLevel.Info, "SimCore.EnterPukInThreadPool");
      try
      {
        // Checking SIM status and what change is wanted for it and if it is allowed.
        bool pukCanBeEntered;
        bool pukIsAlreadyBeingEntered;
        bool attemptSucceeded;
        bool informationChanged;
        bool elevatedRightsNeeded;
        string deviceImei;

        int remainingPukAttempts;

        object informationLock;
        lock (informationLock = parent.informationLock)
        {
          pukCanBeEntered = parent.IsEnteringPukAllowed(out remainingPukAttempts, out pukIsAlreadyBeingEntered);
          // Elevated rights and IMEI are read under the same lock as the check, and the same
          // elevatedRightsNeeded value later decides which flag is cleared on failure.
          elevatedRightsNeeded = parent.sdkAndDeviceCore.ElevatedRightsForEnteringPuk;
          deviceImei = parent.sdkAndDeviceCore.DeviceImei;
          if (pukCanBeEntered)
          {
            if (elevatedRightsNeeded)
            {
              // The path is fixed here; the MBN flag is later cleared by Update,
              // OnUnblockingPinFinished or the failure path below.
              SimCoreVariables.SetPukIsBeingEnteredThroughMbn(true);
            }
            else
            {
              SimCoreVariables.SetPukIsBeingEnteredThroughSdk(true);
            }
          }
        }

        if (!pukCanBeEntered)
        {
          logger.Log(TraceLevel.Info, "{0}: aborting action before calling SDK", "SimCore.EnterPukInThreadPool");

          // A duplicate request stays silent; other refusals report at once.
          if (!pukIsAlreadyBeingEntered)
          {
            TriggerEnteringPinOrPukFinished();
          }

          return;
        }

        logger.Log(TraceLevel.Info, "{0}: performing action in SDK or MBN", "SimCore.EnterPukInThreadPool");

        // The MBN path hands the PUK and new PIN to the communicator; the SDK path goes through
        // mobileDeviceAccess.
        if (elevatedRightsNeeded)
        {
          // We need to enter PUK and PIN for the SIM through MBN, because SDK is not enough.
          attemptSucceeded = this.EnterPukThroughMbn(deviceImei, puk, newPin);
        }
        else
        {
          // Sending PUK and PIN for the SIM through SDK is enough (no elevated rights are needed)..
          attemptSucceeded = parent.mobileDeviceAccess.EnterPuk(puk, newPin);
        }

        if (attemptSucceeded)
        {
          // For MBN, success only means the command was handed over; completion is watched by
          // OnUnblockingPinFinished and Update.
          return;
        }

        // As opposite to a success indication, a failure indication is delivered immediately..
        logger.Log(TraceLevel.Info, "{0}: action in SDK or MBN is aborted", "SimCore.EnterPukInThreadPool");

        lock (informationLock = parent.informationLock)
        {
          // The flag that was set before the call is the one cleared, so the other path's flag is
          // never touched.
          if (elevatedRightsNeeded)
          {
            informationChanged = SimCoreVariables.SetPukIsBeingEnteredThroughMbn(false);
          }
          else
          {
            informationChanged = SimCoreVariables.SetPukIsBeingEnteredThroughSdk(false);
          }
        }

        if (informationChanged)
        {
          TriggerEnteringPinOrPukFinished();
        }
      }
      catch (Exception exception)
      {
        // Exceptions are logged and not rethrown on the pool thread.
        logger.Log(TraceLevel.Error, exception);
      }
    }

    /// <summary>
    /// Sends the current PUK and new PIN to MBN through the communicator.
    /// </summary>
    /// <param name="deviceImei">The imei of the device in question.</param>
    /// <param name="puk">The PUK code to be checked.</param>
    /// <param name="pin">The new PIN code the device should use after the PUK code is entered.</param>
    /// <returns>True if the command was supplied, false if supplying it failed.</returns>
    private bool EnterPukThroughMbn(string deviceImei, string puk, string pin)
    {
      // Runs on the worker's pool thread; the IMEI identifies the device for the communicator.
      logger.Log(TraceLevel.Info, "SimCore.EnterPukThroughMbn: deviceImei={0}", deviceImei);

      try
      {
        // UnblockPin is asynchronous, so it will only fail if supplying a command fails..
        parent.communicator.UnblockPin(deviceImei, puk, pin);
        // Reaching here means UnblockPin returned without throwing; any exception becomes false,
        // which makes the worker undo the MBN flag.
        return true;
      }
      catch (Exception exception)
      {
        logger.Log(TraceLevel.Error, exception);
        return false;
      }
    }

    /// <summary>
    /// This is called when entering PUK through SDK is finished. This does not verify the entering attempt success,
    /// it just triggers EnteringPinOrPukFinished.
    /// </summary>
    /// <param name="success">Used only in logging.</param>
    internal void OnEnteringPukFinished(bool success)
    {
      const TraceLevel LogLevel = TraceLevel.Info;

      logger.Log(LogLevel, "SimCore.OnEnteringPukFinished: success={0}", success.ToString());

      bool informationChanged;

      object informationLock;
      // Only the SDK flag is cleared, so a callback here leaves an MBN entry pending.
      lock (informationLock = parent.informationLock)
      {
        // Updating core indications related with PUK.
        informationChanged = SimCoreVariables.SetPukIsBeingEnteredThroughSdk(false);
      }

      if (informationChanged)
      {
        // Raised only when this call ended the SDK entry.
        TriggerEnteringPinOrPukFinished();
      }
    }

    /// <summary>
    /// This is called when entering PUK through MBN is finished. The entering PUK must be finished either by a response from MBN, or aborted by updating
    /// the SIM is changed so that entering PUK is not allowed.
    /// </summary>
    /// <param name="unblockingPinStarted">
    /// True if starting unblocking pin finished successfully, false if starting unblocking pin failed.
    /// </param>
    internal void OnUnblockingPinFinished(bool unblockingPinStarted)
    {
      const TraceLevel LogLevel = TraceLevel.Info;

      logger.Log(LogLevel, "{0}: unblockingPinStarted={1}", "SimCore.OnUnblockingPinFinished", unblockingPinStarted.ToString());

      bool informationChanged;
      // If the command never went out, the MBN entry is ended at once and reported.
      if (!unblockingPinStarted)
      {
        logger.Log(TraceLevel.Warning, "{0}: Entering PUK fails because even the command was not sent.", "SimCore.OnUnblockingPinFinished");
        object informationLock;
        lock (informationLock = parent.informationLock)
        {
          informationChanged = SimCoreVariables.SetPukIsBeingEnteredThroughMbn(false);
        }

        if (informationChanged)
        {
          TriggerEnteringPinOrPukFinished();
        }

        return;
      }

      logger.Log(LogLevel, "{0}: We are now checking whether the command is success or failure.", "SimCore.OnUnblockingPinFinished");
      bool pukIsStillBeingEnteredThroughMbn;
      // Polls once a second up to ten times, blocking this thread for about ten seconds at most
      // while Update gets a chance to end the entry.
      for (int checkCount = 0; checkCount < 10; checkCount++)
      {
        Thread.Sleep(1000);
        object informationLock;
        lock (informationLock = parent.informationLock)
        {
          pukIsStillBeingEnteredThroughMbn = SimCoreVariables.pukIsBeingEnteredThroughMbn;
        }

        // Once the flag is clear, the path that cleared it has already raised the finished event,
        // so this method leaves silently.
        if (!pukIsStillBeingEnteredThroughMbn)
        {
          // checkCount starts at 0, so the first check is logged as 0.
          logger.Log(LogLevel, "{0}: PUK is not being entered through MBN after check {1}.", "SimCore.OnUnblockingPinFinished", checkCount.ToString());
          return;
        }

        logger.Log(LogLevel, "{0}: PUK is still being entered through MBN after check {1}.", "SimCore.OnUnblockingPinFinished", checkCount.ToString());
      }

      object finalInformationLock;
      // After the last poll the entry is ended here; if Update cleared it in between,
      // informationChanged is false and no duplicate event is raised.
      lock (finalInformationLock = parent.informationLock)
      {
        informationChanged = SimCoreVariables.SetPukIsBeingEnteredThroughMbn(false);
      }

      if (informationChanged)
      {
        TriggerEnteringPinOrPukFinished();
      }
    }
    #endregion

    /// <summary>
    /// Determines whether a home operator ID is valid or not; an operator ID is valid if it is non-empty and an integral value greater than 9999.
    /// </summary>
    /// <param name="homeOperatorId">The home operator ID to be validated.</param>
    /// <returns>True if valid, false otherwise.</returns>
    private bool IsHomeOperatorIdValid(string homeOperatorId)
    {
      // Null and empty IDs are invalid without parsing.
      if (string.IsNullOrEmpty(homeOperatorId))
      {
        return false;
      }

      int homeOperatorIdTemp;
      // The default int.TryParse style allows surrounding whitespace and a sign, so "-12345"
      // parses yet fails the range test, and "01234" parses to 1234 and is invalid; values beyond
      // the int range fail to parse.
      bool isValid = int.TryParse(homeOperatorId, out homeOperatorIdTemp);
      if (isValid)
      {
        isValid = homeOperatorIdTemp > 9999;
      }

      return isValid;
    }

    /// <summary>
    /// Sets the PIN code used for the current device in which the PIN code might already be entered.
    /// </summary>
    /// <param name="functionName">Name of the caller function; used in logging to distinguish the caller function.</param>
    /// <param name="pin">The PIN code to be used.</param>
    /// <param name="setSavePinOption">
    /// True if changing save PIN on/off option is wanted, false otherwise.
    /// </param>
    /// <param name="pinShouldBeSaved">
    /// False if PIN should not be saved. It matters only if setSavePinOption is true.
    /// </param>
    private void SetPinCodeInCurrentDevice(string functionName, string pin, bool setSavePinOption, bool pinShouldBeSaved)
    {
      // Without a current device the PIN and save option are left alone and nothing is persisted.
      WanDevice currentalvoZoDevice = BaseDeviceHandling.CurrentalvoZoDevice;
      if (currentalvoZoDevice == null)
      {
        logger.Log(TraceLevel.Warning, "{0}: There is no current device.", functionName);

        return;
      }

      bool updateNeeded = false;
      // The stored PIN is replaced only when it differs; an equal value leaves the settings
      // unsaved.
      if (currentalvoZoDevice.InternalPinCode != pin)
      {
        logger.Log(TraceLevel.Info, "SimCore.currentalvoZoDevice.InternalPinCode is changed");

        currentalvoZoDevice.InternalPinCode = pin;
        updateNeeded = true;
      }

      // The save option is touched only on request; the PIN clearing calls pass false so SavePin
      // stays as it is.
      if (setSavePinOption)
      {
        if (currentalvoZoDevice.SavePin != pinShouldBeSaved)
        {
          logger.Log(TraceLevel.Info, SomethingIsChanged, "currentalvoZoDevice.SavePin", currentalvoZoDevice.SavePin.ToString(), pinShouldBeSaved.ToString());

          currentalvoZoDevice.SavePin = pinShouldBeSaved;
          updateNeeded = true;
        }
      }

      // Nothing changed, so the encryption and the settings save are skipped.
      if (!updateNeeded)
      {
        return;
      }

      // The encrypted PIN is refreshed from the new values, with sdkAndDeviceCore deciding whether
      // saving the PIN is allowed.
      BaseDeviceHandling.UpdateEncryptedPinCode(currentalvoZoDevice, parent.sdkAndDeviceCore.SavingPinIsAllowed);

      // Persists the settings each time the current device's PIN or save option changes.
      MisaliaSettings.Save();
    }
    #endregion

    #region Constructors
    internal SimCore(MobileCore parent)
    {
      // Logs go to the business logic core logger under the "MOBILE" category shared with other
      // mobile code.
      logger = LoggerProvider.GetKnownLogger(KnownLoggerType.BusinessLogicCore, "MOBILE");
      // The parent is kept for the shared lock, event delivery and device access; all SIM state
      // itself lives in the static SimCoreVariables.
      this.parent = parent;
    }
    #endregion
  }
}
