/*
 * Keeps the SIM, PIN and PUK state of the mobile core in static fields shared by all callers.
 * These are changed only through methods that compare the new value with the stored one, log old
 * and new at Info level and then assign. Set methods take raw values from outside, while Update
 * methods derive flags and attempt counts from other fields and so must run after their inputs.
 * The order is simStatus, then simIsAccessible and the entering flags, then the remaining-attempt
 * counts, then enteringSavedPinIsAllowed. Attempt counts use -1 for no count to show, and most
 * methods return true only when the value changed.
 */
using System;
using System.Diagnostics;
using Galrotro.Base.Contracts;
using Galrotro.Data;
using Galrotro.DeviceAccess.Contracts;
using Galrotro.LogEngine;

namespace Galrotro.Core.Internals.MobileCore
{
    /// <summary>
    /// Handles (reads and writes) the variables of L3 MobileCore needed for let clients know
    /// what is allowed now (b/c sim's status or whether pin is being entered).<p/>
    /// Every change of a value is logged.
    /// </summary>
    internal static class SimCoreVariables
    {
        #region - variables (these are inherited from MobileCore) -

        /// <summary>
        /// Every LogChange call and the unlock message in
        /// SaveTicksAndTimeWhenSimIsChangedToAccessible write to this logger, which is created once
        /// for the class.
        /// </summary>
        private static Logger logger = LoggerProvider.GetKnownLogger(KnownLoggerType.MobileCore, "MOBILE");

        /// <summary>boolean. false at startup. Is set within method SetSimExists.</summary>
        internal static bool simExists = false;

        /// <summary>Is set within method SetIccId.</summary>
        internal static string iccId = string.Empty;

        /// <summary>Is set within method SetOriginalHomeOperatorId.</summary>
        internal static string originalHomeOperatorId = string.Empty;

        /// <summary>Is set within method SetImsi.</summary>
        internal static string imsi = string.Empty;

        /// <summary>Is set within method SetCorrectedHomeOperatorId.</summary>
        internal static string correctedHomeOperatorId = string.Empty;

        /// <summary>Is set within method SetSimHomeOperatorId.</summary>
        internal static int simHomeOperatorId = 0;

        /// <summary>Is set within method SetUniqueIdExists. False at start.</summary>
        internal static bool uniqueIdExists = false;

        /// <summary>Is set within method SetMsisdn.</summary>
        internal static string msisdn = string.Empty;



        //
        // These are etc <PinStatusReq>, ..., < PukStatusReq> (= last in opStatusToSim).
        //

        /// <summary>Is set within method SetSecurity.</summary>
        internal static SimSecurity security = SimSecurity.Unknown;

        /// <summary>Is set within method SetSimStatus.</summary>
        internal static L1SimStatus simStatus = L1SimStatus.Unknown;

        /// <summary>Is set within method UpdateSimIsAccessible; true if simStatus == L1SimStatus.Accessible.</summary>
        internal static bool simIsAccessible = false;

        /// <summary>Is set by SaveTicksAndTimeWhenSimIsChangedToAccessible.</summary>
        internal static long ticksWhenSimIsChangedToAccessible = TickProvider.GetTickCount();

        /// <summary>Is set within method SaveTicksAndTimeWhenSimIsChangedToAccessible.</summary>
        internal static DateTime timeWhenSimIsChangedToAccessible = DateTime.Now;



        /// <summary>Is set within method SetRemainingPinAttempts.</summary>
        internal static int remainingPinAttempts = -1;

        /// <summary>Is set within method SetRemainingPukAttempts.</summary>
        internal static int remainingPukAttempts = -1;


        /// <summary>Is computed by method UpdateChangingPinIsAllowed.</summary>
        internal static bool changingPinIsAllowed = false;

        /// <summary>Is computed by method UpdateRemainingPinAttemptsForChangingPin.</summary>
        internal static int remainingPinAttemptsForChangingPin = -1;


        /// <summary>Is computed by method UpdateTogglingPinIsAllowed.</summary>
        internal static bool togglingPinIsAllowed = false;

        /// <summary>Is computed by method UpdateRemainingPinAttemptsForTogglingPin.</summary>
        internal static int remainingPinAttemptsForTogglingPin = -1;



        /// <summary>Is computed by method UpdateEnteringPinIsAllowed.</summary>
        internal static bool enteringPinIsAllowed = false;

        /// <summary>Is computed by method UpdateRemainingPinAttemptsForEnteringPin.</summary>
        internal static int remainingPinAttemptsForEnteringPin = -1;

        /// <summary>Is computed by method UpdateEnteringSavedPinIsAllowed.</summary>
        internal static bool enteringSavedPinIsAllowed = false;


        /// <summary>Is computed by method UpdateEnteringPukIsAllowed.</summary>
        internal static bool enteringPukIsAllowed = false;

        /// <summary>Is computed by method UpdateRemainingPukAttemptsForEnteringPuk.</summary>
        internal static int remainingPukAttemptsForEnteringPuk = -1;

        //
        // These are two <chgPinReq> (= last in uiPinSecurityVariablesWhenChangingPin).
        //

        /// <summary>Is set within method SetPinIsBeingChanged.</summary>
        internal static bool pinIsBeingChanged = false;

        /// <summary>
        /// No method here sets it, so unlike the other fields a change to it is not logged by this
        /// class.
        /// </summary>
        internal static string newPinForPinBeingChanged = string.Empty;


        //
        // These are two <togglePinReq> (= last in uiPinSecurityVariablesWhenTogglingPin).
        //

        /// <summary>Is set within method SetPinIsBeingToggled.</summary>
        internal static bool pinIsBeingToggled = false;

        /// <summary>Is set within method SetWantedSecurityForPinBeingToggled.</summary>
        internal static SimSecurity wantedSecurityForPinBeingToggled = SimSecurity.Unknown;


        //
        // This is the <pinReq> (= first in uiPinSecurityVariablesWhenEnteringPin).
        //

        /// <summary>Is set within method SetPinIsBeingEntered.</summary>
        internal static bool pinIsBeingEntered = false;


        //
        // These are two <pukReq> (last in uiPinSecurityVariablesWhenEnteringPin).
        //

        /// <summary>Is set within method SetPukIsBeingEnteredThroughSdk.</summary>
        internal static bool pukIsBeingEnteredThroughSdk = false;

        /// <summary>Is set within method SetPukIsBeingEnteredThroughMbn.</summary>
        internal static bool pukIsBeingEnteredThroughMbn = false;
        #endregion - variables (these are inherited from MobileCore) -

        /// <summary>
        /// Placeholders are the field name, the old value and the new value, e.g.
        /// SimCoreVariables.simExists is changed: False -&gt; True.
        /// </summary>
        private const string SomethingIsChanged = "SimCoreVariables.{0} is changed: {1} -> {2}";

        /// <summary>
        /// Callers pass bools, ints and enums already converted with ToString and strings as they
        /// are, so every change line has the same shape.
        /// </summary>
        static void LogChange(TraceLevel logLevel, string changeName, string oldValue, string newValue)
        {
            logger.Log(logLevel, SomethingIsChanged, changeName, oldValue, newValue);
        }

        #region Routines for changing values

        /// <summary>
        /// Same pattern as the setters below: a repeated value returns false and writes no log, so
        /// callers can use the return value to react only to real changes.
        /// </summary>
        internal static bool SetSimExists(bool newValue)
        {
            if (simExists == newValue) return false;
            const TraceLevel logLevel = TraceLevel.Info;
            LogChange(logLevel, "simExists", simExists.ToString(), newValue.ToString());
            // The old value is logged before the assignment, so the log line shows the transition
            // in order.
            simExists = newValue;
            return true;
        }

        /// <param name="newValue">Not null.</param>
        internal static bool SetIccId(string newValue)
        {
            // String == compares contents, so an equal string built elsewhere counts as no change.
            if (iccId == newValue) return false;
            const TraceLevel logLevel = TraceLevel.Info;
            LogChange(logLevel, "iccId", iccId, newValue);
            iccId = newValue;
            return true;
        }

        /// <param name="newValue">Not null.</param>
        internal static bool SetOriginalHomeOperatorId(string newValue)
        {
            // Returns true on change, so callers can tell when a different original operator id is
            // reported.
            if (originalHomeOperatorId == newValue) return false;
            const TraceLevel logLevel = TraceLevel.Info;
            LogChange(logLevel, "originalHomeOperatorId", originalHomeOperatorId, newValue);
            originalHomeOperatorId = newValue;
            return true;
        }

        /// <param name="newValue">Not null.</param>
        internal static bool SetImsi(string newValue)
        {
            // Compared and stored as given; no check of length or digits is done.
            if (imsi == newValue) return false;
            const TraceLevel logLevel = TraceLevel.Info;
            LogChange(logLevel, "imsi", imsi, newValue);
            imsi = newValue;
            return true;
        }

        /// <param name="newValue">Not null.</param>
        internal static bool SetCorrectedHomeOperatorId(string newValue)
        {
            // Separate from originalHomeOperatorId and from the int simHomeOperatorId; none of
            // these setters updates the others.
            if (correctedHomeOperatorId == newValue) return false;
            const TraceLevel logLevel = TraceLevel.Info;
            LogChange(logLevel, "correctedHomeOperatorId", correctedHomeOperatorId, newValue);
            correctedHomeOperatorId = newValue;
            return true;
        }

        /// <summary>
        /// Returns void, unlike most setters, so a caller cannot learn from it whether the id
        /// changed; 0 is the starting value.
        /// </summary>
        internal static void SetSimHomeOperatorId(int newValue)
        {
            if (simHomeOperatorId == newValue) return;
            const TraceLevel logLevel = TraceLevel.Info;
            LogChange(logLevel, "simHomeOperatorId", simHomeOperatorId.ToString(), newValue.ToString());
            simHomeOperatorId = newValue;
        }

        /// <summary>
        /// Also void; the flag starts false and its change is still logged.
        /// </summary>
        internal static void SetUniqueIdExists(bool newValue)
        {
            if (uniqueIdExists == newValue) return;
            const TraceLevel logLevel = TraceLevel.Info;
            LogChange(logLevel, "uniqueIdExists", uniqueIdExists.ToString(), newValue.ToString());
            uniqueIdExists = newValue;
        }

        /// <param name="newValue">Not null.</param>
        internal static bool SetMsisdn(string newValue)
        {
            // The value is stored and compared as given with no normalizing, so two spellings of
            // one number count as a change.
            if (msisdn == newValue) return false;
            const TraceLevel logLevel = TraceLevel.Info;
            LogChange(logLevel, "msisdn", msisdn, newValue);
            msisdn = newValue;
            return true;
        }

        /// <summary>
        /// Changing security does not refresh changingPinIsAllowed; call UpdateChangingPinIsAllowed
        /// afterwards.
        /// </summary>
        internal static bool SetSecurity(SimSecurity newValue)
        {
            if (security == newValue) return false;
            const TraceLevel logLevel = TraceLevel.Info;
            // Enums are logged by their names via ToString.
            LogChange(logLevel, "security", security.ToString(), newValue.ToString());
            security = newValue;
            return true;
        }

        /// <summary>
        /// Storing a new status updates nothing else. The caller must then run
        /// UpdateSimIsAccessible, UpdateEnteringPinIsAllowed and UpdateEnteringPukIsAllowed, or
        /// those flags keep their previous values.
        /// </summary>
        internal static bool SetSimStatus(L1SimStatus newValue)
        {
            if (simStatus == newValue) return false;
            const TraceLevel logLevel = TraceLevel.Info;
            LogChange(logLevel, "simStatus", simStatus.ToString(), newValue.ToString());
            simStatus = newValue;
            return true;
        }

        /// <summary>
        /// Updates whether SimIsAccessible based on variable simStatus.</summary>
        internal static bool UpdateSimIsAccessible()
        {
            // Only Accessible counts; PinRequired, PukRequired, Unknown and every other status
            // give false.
            bool newSimIsAccessible = simStatus == L1SimStatus.Accessible;

            // A false return means accessibility did not flip, so no log is written.
            if (simIsAccessible == newSimIsAccessible)
                return false;

            const TraceLevel logLevel = TraceLevel.Info;
            LogChange(logLevel, "simIsAccessible", simIsAccessible.ToString(), newSimIsAccessible.ToString());

            simIsAccessible = newSimIsAccessible;
            return true;
        }

        /// <summary>
        /// Stores the tick count and the wall-clock time together and always overwrites them. It
        /// neither checks simIsAccessible nor compares with the old values, so the caller decides
        /// when the SIM became accessible.
        /// </summary>
        internal static void SaveTicksAndTimeWhenSimIsChangedToAccessible()
        {
            // The field initializers already set both values when the class is loaded, so before
            // the first call they hold the load time, not an unlock time.
            ticksWhenSimIsChangedToAccessible = TickProvider.GetTickCount();

            timeWhenSimIsChangedToAccessible = DateTime.Now;
            // The time is printed via Logger.FormatHHmmssfff and the ticks as the raw count.
            logger.Log(TraceLevel.Info, "SimCoreVariables: SIM is unlocked at {0} (i.e. at {1} ms).",
                Logger.FormatHHmmssfff(timeWhenSimIsChangedToAccessible), ticksWhenSimIsChangedToAccessible);
        }

        /// <summary>
        /// Raw count as received, -1 at start; the Update methods below only pass through values
        /// from 1 to 3.
        /// </summary>
        internal static bool SetRemainingPinAttempts(int newValue)
        {
            if (remainingPinAttempts == newValue) return false;
            const TraceLevel logLevel = TraceLevel.Info;
            LogChange(logLevel, "remainingPinAttempts", remainingPinAttempts.ToString(), newValue.ToString());
            remainingPinAttempts = newValue;
            return true;
        }

        /// <summary>
        /// Raw PUK count, -1 at start; UpdateRemainingPukAttemptsForEnteringPuk only passes through
        /// values from 1 to 10.
        /// </summary>
        internal static bool SetRemainingPukAttempts(int newValue)
        {
            if (remainingPukAttempts == newValue) return false;
            const TraceLevel logLevel = TraceLevel.Info;
            LogChange(logLevel, "remainingPukAttempts", remainingPukAttempts.ToString(), newValue.ToString());
            remainingPukAttempts = newValue;
            return true;
        }

        /// <summary>
        /// Requires that variables simIsAccessible and security already are set.
        /// </summary>
        internal static bool UpdateChangingPinIsAllowed()
        {
            // Example: simIsAccessible true and security ON gives true; security OFF or Unknown,
            // or an inaccessible SIM, gives false.
            bool newChangingPinIsAllowed = (simIsAccessible && security == SimSecurity.ON);

            if (changingPinIsAllowed == newChangingPinIsAllowed)
                return false;

            const TraceLevel logLevel = TraceLevel.Info;
            LogChange(logLevel, "changingPinIsAllowed", changingPinIsAllowed.ToString(), newChangingPinIsAllowed.ToString());

            changingPinIsAllowed = newChangingPinIsAllowed;
            return true;
        }

        /// <summary>
        /// Requires that variables changingPinIsAllowed and remainingPinAttempts already are set.</summary>
        internal static void UpdateRemainingPinAttemptsForChangingPin()
        {
            // Starting from -1 means any failed condition below leaves the count hidden.
            int newRemainingPinAttemptsForChangingPin = -1;
            // Only counts 1..3 are shown. With changing allowed, 3 gives 3 and 1 gives 1, while 0,
            // 4 or the initial -1 give -1, as does any count when changing is not allowed.
            if (changingPinIsAllowed && 0 < remainingPinAttempts && remainingPinAttempts < 4)
                newRemainingPinAttemptsForChangingPin = remainingPinAttempts;

            // Returns void, unlike the entering variant, so callers get no signal that the count
            // changed.
            if (remainingPinAttemptsForChangingPin == newRemainingPinAttemptsForChangingPin)
                return;

            const TraceLevel logLevel = TraceLevel.Info;
            LogChange(logLevel, "remainingPinAttemptsForChangingPin", 
                remainingPinAttemptsForChangingPin.ToString(), newRemainingPinAttemptsForChangingPin.ToString());

            remainingPinAttemptsForChangingPin = newRemainingPinAttemptsForChangingPin;
        }

        /// <summary>
        /// Requires simIsAccessible to be current, so run UpdateSimIsAccessible first.
        /// </summary>
        internal static bool UpdateTogglingPinIsAllowed()
        {
            // Needs only an accessible SIM, not security ON as changing does, so toggling is
            // allowed whatever the security value is.
            bool newTogglingPinIsAllowed = simIsAccessible;

            if (togglingPinIsAllowed == newTogglingPinIsAllowed)
                return false;

            const TraceLevel logLevel = TraceLevel.Info;
            LogChange(logLevel, "togglingPinIsAllowed", togglingPinIsAllowed.ToString(), newTogglingPinIsAllowed.ToString());

            togglingPinIsAllowed = newTogglingPinIsAllowed;
            return true;
        }

        /// <summary>
        /// Requires togglingPinIsAllowed and remainingPinAttempts to be current.
        /// </summary>
        internal static void UpdateRemainingPinAttemptsForTogglingPin()
        {
            int newRemainingPinAttemptsForTogglingPin = -1;
            // Same 1..3 window as for changing; e.g. 2 remaining with toggling allowed gives 2.
            if (togglingPinIsAllowed && 0 < remainingPinAttempts && remainingPinAttempts < 4)
                newRemainingPinAttemptsForTogglingPin = remainingPinAttempts;

            if (remainingPinAttemptsForTogglingPin == newRemainingPinAttemptsForTogglingPin)
                return;

            const TraceLevel logLevel = TraceLevel.Info;
            LogChange(logLevel, "remainingPinAttemptsForTogglingPin", 
                remainingPinAttemptsForTogglingPin.ToString(), newRemainingPinAttemptsForTogglingPin.ToString());

            remainingPinAttemptsForTogglingPin = newRemainingPinAttemptsForTogglingPin;
        }

        /// <summary>
        /// Reads simStatus directly, not simIsAccessible, so it can run before or after
        /// UpdateSimIsAccessible.
        /// </summary>
        internal static bool UpdateEnteringPinIsAllowed()
        {
            // Entering a PIN is allowed only in PinRequired; once the status is Accessible or
            // PukRequired it turns false.
            bool newEnteringPinIsAllowed = (simStatus == L1SimStatus.PinRequired);

            if (enteringPinIsAllowed == newEnteringPinIsAllowed)
                return false;

            const TraceLevel logLevel = TraceLevel.Info;
            LogChange(logLevel, "enteringPinIsAllowed", enteringPinIsAllowed.ToString(), newEnteringPinIsAllowed.ToString());

            enteringPinIsAllowed = newEnteringPinIsAllowed;
            return true;
        }

        /// <summary>
        /// Requires enteringPinIsAllowed to be current, so run UpdateEnteringPinIsAllowed first.
        /// </summary>
        internal static bool UpdateRemainingPinAttemptsForEnteringPin()
        {
            int newRemainingPinAttemptsForEnteringPin = -1;
            // Same 1..3 window; unlike the changing and toggling variants this method returns
            // whether the count changed.
            if (enteringPinIsAllowed && 0 < remainingPinAttempts && remainingPinAttempts < 4)
                newRemainingPinAttemptsForEnteringPin = remainingPinAttempts;

            if (remainingPinAttemptsForEnteringPin == newRemainingPinAttemptsForEnteringPin)
                return false;

            const TraceLevel logLevel = TraceLevel.Info;
            LogChange(logLevel, "remainingPinAttemptsForEnteringPin", 
                remainingPinAttemptsForEnteringPin.ToString(), newRemainingPinAttemptsForEnteringPin.ToString());

            remainingPinAttemptsForEnteringPin = newRemainingPinAttemptsForEnteringPin;
            return true;
        }

        /// <summary>
        /// Reads remainingPinAttemptsForEnteringPin, so it must run after
        /// UpdateRemainingPinAttemptsForEnteringPin or it uses the previous count.
        /// </summary>
        internal static void UpdateEnteringSavedPinIsAllowed()
        {
            bool newEnteringSavedPinIsAllowed = false;
            // Needs at least two attempts: 3 or 2 remaining allow the saved PIN, while 1 remaining
            // does not and -1 never does.
            if (enteringPinIsAllowed && 1 < remainingPinAttemptsForEnteringPin && remainingPinAttemptsForEnteringPin < 4)
                newEnteringSavedPinIsAllowed = true;

            if (enteringSavedPinIsAllowed == newEnteringSavedPinIsAllowed)
                return;

            const TraceLevel logLevel = TraceLevel.Info;
            LogChange(logLevel, "enteringSavedPinIsAllowed", enteringSavedPinIsAllowed.ToString(), newEnteringSavedPinIsAllowed.ToString());

            enteringSavedPinIsAllowed = newEnteringSavedPinIsAllowed;
        }

        /// <summary>
        /// Reads simStatus directly like UpdateEnteringPinIsAllowed; only PukRequired allows
        /// entering the PUK, independent of the PIN flags.
        /// </summary>
        internal static bool UpdateEnteringPukIsAllowed()
        {
            bool newEnteringPukIsAllowed = simStatus == L1SimStatus.PukRequired;

            if (enteringPukIsAllowed == newEnteringPukIsAllowed)
                return false;

            const TraceLevel logLevel = TraceLevel.Info;
            LogChange(logLevel, "enteringPukIsAllowed", enteringPukIsAllowed.ToString(), newEnteringPukIsAllowed.ToString());

            enteringPukIsAllowed = newEnteringPukIsAllowed;
            return true;
        }

        /// <summary>
        /// Requires enteringPukIsAllowed and remainingPukAttempts to be current.
        /// </summary>
        internal static bool UpdateRemainingPukAttemptsForEnteringPuk()
        {
            int newRemainingPukAttemptsForEnteringPuk = -1;
            // The PUK window is 1..10, wider than the PIN's 1..3: e.g. 10 passes through while 11,
            // 0 or -1 give -1.
            if (enteringPukIsAllowed && 0 < remainingPukAttempts && remainingPukAttempts < 11)
                newRemainingPukAttemptsForEnteringPuk = remainingPukAttempts;

            if (remainingPukAttemptsForEnteringPuk == newRemainingPukAttemptsForEnteringPuk)
                return false;

            const TraceLevel logLevel = TraceLevel.Info;
            LogChange(logLevel, "remainingPukAttemptsForEnteringPuk",
                remainingPukAttemptsForEnteringPuk.ToString(), newRemainingPukAttemptsForEnteringPuk.ToString());

            remainingPukAttemptsForEnteringPuk = newRemainingPukAttemptsForEnteringPuk;
            return true;
        }

        /// <summary>
        /// These in-progress flags are read by no method here and do not feed any Update method.
        /// </summary>
        internal static bool SetPinIsBeingChanged(bool newValue)
        {
            if (pinIsBeingChanged == newValue) return false;
            const TraceLevel logLevel = TraceLevel.Info;
            LogChange(logLevel, "pinIsBeingChanged", pinIsBeingChanged.ToString(), newValue.ToString());
            pinIsBeingChanged = newValue;
            return true;
        }

        /// <summary>
        /// Only the flag changes; the wanted security is stored separately by
        /// SetWantedSecurityForPinBeingToggled.
        /// </summary>
        internal static bool SetPinIsBeingToggled(bool newValue)
        {
            if (pinIsBeingToggled == newValue) return false;
            const TraceLevel logLevel = TraceLevel.Info;
            LogChange(logLevel, "pinIsBeingToggled", pinIsBeingToggled.ToString(), newValue.ToString());
            pinIsBeingToggled = newValue;
            return true;
        }

        /// <summary>
        /// Changes wantedSecurityForPinBeingToggled only if value of new is different.</summary>
        internal static void SetWantedSecurityForPinBeingToggled(SimSecurity newValue)
        {
            if (wantedSecurityForPinBeingToggled == newValue) return;
            const TraceLevel logLevel = TraceLevel.Info;
            LogChange(logLevel, "wantedSecurityForPinBeingToggled",
                wantedSecurityForPinBeingToggled.ToString(), newValue.ToString());
            wantedSecurityForPinBeingToggled = newValue;
        }

        /// <summary>
        /// Only the flag is stored; enteringPinIsAllowed is not changed by it.
        /// </summary>
        internal static bool SetPinIsBeingEntered(bool newValue)
        {
            if (pinIsBeingEntered == newValue) return false;
            const TraceLevel logLevel = TraceLevel.Info;
            LogChange(logLevel, "pinIsBeingEntered", pinIsBeingEntered.ToString(), newValue.ToString());
            pinIsBeingEntered = newValue;
            return true;
        }

        /// <summary>
        /// Separate from the Mbn flag; each is set on its own, so both can be true at the same
        /// time.
        /// </summary>
        internal static bool SetPukIsBeingEnteredThroughSdk(bool newValue)
        {
            if (pukIsBeingEnteredThroughSdk == newValue) return false;
            const TraceLevel logLevel = TraceLevel.Info;
            LogChange(logLevel, "pukIsBeingEnteredThroughSdk", pukIsBeingEnteredThroughSdk.ToString(), newValue.ToString());
            pukIsBeingEnteredThroughSdk = newValue;
            return true;
        }

        internal static bool SetPukIsBeingEnteredThroughMbn(bool newValue)
        {
            if (pukIsBeingEnteredThroughMbn == newValue) return false;
            const TraceLevel logLevel = TraceLevel.Info;
            LogChange(logLevel, "pukIsBeingEnteredThroughMbn", pukIsBeingEnteredThroughMbn.ToString(), newValue.ToString());
            pukIsBeingEnteredThroughMbn = newValue;
            return true;
        }

        #endregion Routines for changing values
    }
}
