/*
 * Keeps the mobile core's SIM state in static fields shared across the module, each with a setter
 * that logs the old and new value and writes only on a real change. Set methods take raw state,
 * while Update methods derive flags and attempt counters from other fields. Those must run after
 * the fields they read: status before accessibility and the entry flags, accessibility and
 * security before the change and toggle flags, and each flag before its counter. The bool results
 * tell callers whether anything changed.
 */
using System;
using System.Diagnostics;
using Galrotro.Base.Contracts;
using Galrotro.Core.Contracts;
using Galrotro.Data;
using Galrotro.DataAccessor;
using Galrotro.DeviceAccess.Contracts;
using Galrotro.LogEngine;

namespace Galrotro.Core.Internals.MobileCore
{
    static internal class SimCoreVariables
    {
        #region Sim variables
        /// <summary>
        /// Uses the same MOBILE logger as the SIM profile handling, so both write their changes to
        /// one log.
        /// </summary>
        static Logger logger = LoggerProvider.GetKnownLogger(KnownLoggerType.Custom, "MOBILE");

        internal static bool simExists = false;
        internal static string iccId = String.Empty;
        internal static string originalHomeOperatorId = String.Empty;
        internal static string imsi = String.Empty;
        internal static string correctedHomeOperatorId = String.Empty;
        /// <summary>
        /// The numeric operator id starts at 0, beside the string operator ids, which start empty.
        /// </summary>
        internal static int simHomeOperatorId = 0;
        internal static bool uniqueIdExists = false;

        internal static string msisdn = String.Empty;
        /// <summary>
        /// Security starts as None; the change-PIN flag needs it to be Pin.
        /// </summary>
        internal static SimSecurity security = SimSecurity.None;

        /// <summary>
        /// Starts as Unknown, which leaves the SIM inaccessible and both entry flags false until a
        /// status arrives.
        /// </summary>
        internal static L1SimStatus simStatus = L1SimStatus.Unknown;

        internal static bool simIsAccessible = false;

        /// <summary>
        /// Both values are captured once at class initialization and refreshed together by
        /// SaveTicksAndTimeWhenSimIsChangedToAccessible.
        /// </summary>
        internal static long ticksWhenSimIsChangedToAccessible = TickProvider.GetTickCount();
        internal static DateTime timeWhenSimIsChangedToAccessible = DateTime.Now;

        /// <summary>
        /// -1 is the starting value, and the derived attempt counters also fall back to -1 whenever
        /// their operation is not allowed or the raw count is out of range.
        /// </summary>
        internal static int remainingPinAttempts = -1;
        internal static int remainingPukAttempts = -1;

        /// <summary>
        /// Each IsAllowed flag is derived by an Update method, and each matching counter copies the
        /// raw count only while that flag is set.
        /// </summary>
        internal static bool changingPinIsAllowed = false;
        internal static int remainingPinAttemptsForChangingPin = -1;

        internal static bool togglingPinIsAllowed = false;
        internal static int remainingPinAttemptsForTogglingPin = -1;

        internal static bool enteringPinIsAllowed = false;
        internal static int remainingPinAttemptsForEnteringPin = -1;
        internal static bool enteringSavedPinIsAllowed = false;

        internal static bool enteringPukIsAllowed = false;
        internal static int remainingPukAttemptsForEnteringPuk = -1;

        internal static bool pinIsBeingChanged = false;
        /// <summary>
        /// Has no setter, so it is written directly and its changes are not logged.
        /// </summary>
        internal static string newPinForPinBeingChanged = String.Empty;

        internal static bool pinIsBeingToggled = false;
        internal static SimSecurity wantedSecurityForPinBeingToggled = SimSecurity.None;

        internal static bool pinIsBeingEntered = false;

        internal static bool pukIsBeingEnteredThroughSdk = false;
        internal static bool pukIsBeingEnteredThroughMbn = false;
        #endregion

        /// <summary>
        /// Format of every change line: the field name, then the old value, then the new value.
        /// </summary>
        private const string SomethingIsChanged = "SimCoreVariables.{0} is changed: {1} -> {2}";

        static private void LogChange(TraceLevel logLevel, string changeName, string oldValue, string newValue)
        {
            logger.Log(logLevel, SomethingIsChanged, changeName, oldValue, newValue);
        }

        #region Setters for Sim variables

        /// <summary>
        /// Returns false and logs nothing when the value is unchanged; every setter below follows
        /// this pattern, though some return void.
        /// </summary>
        internal static bool SetSimExists(bool newValue)
        {
            if(simExists == newValue) return false;

            LogChange(TraceLevel.Info, "simExists", simExists.ToString(), newValue.ToString());

            simExists = newValue;
            return true;
        }

        /// <summary>
        /// String == compares by value, so setting an equal string does nothing; null and empty
        /// still count as different values.
        /// </summary>
        internal static bool SetIccId(string newValue)
        {
            if(iccId == newValue) return false;

            LogChange(TraceLevel.Info, "iccId", iccId, newValue);

            iccId = newValue;
            return true;
        }

        internal static bool SetOriginalHomeOperatorId(string newValue)
        {
            if(originalHomeOperatorId == newValue) return false;

            LogChange(TraceLevel.Info, "originalHomeOperatorId", originalHomeOperatorId, newValue);

            originalHomeOperatorId = newValue;
            return true;
        }

        internal static bool SetImsi(string newValue)
        {
            if(imsi == newValue) return false;

            LogChange(TraceLevel.Info, "imsi", imsi, newValue);

            imsi = newValue;
            return true;
        }

        internal static bool SetCorrectedHomeOperatorId(string newValue)
        {
            if(correctedHomeOperatorId == newValue) return false;

            LogChange(TraceLevel.Info, "correctedHomeOperatorId", correctedHomeOperatorId, newValue);

            correctedHomeOperatorId = newValue;
            return true;
        }

        /// <summary>
        /// Unlike most setters this returns nothing, so a caller cannot tell whether the id
        /// changed; SetUniqueIdExists is the same.
        /// </summary>
        internal static void SetSimHomeOperatorId(int newValue)
        {
            if(simHomeOperatorId == newValue) return;

            LogChange(TraceLevel.Info, "simHomeOperatorId", simHomeOperatorId.ToString(), newValue.ToString());

            simHomeOperatorId = newValue;
        }

        internal static void SetUniqueIdExists(bool newValue)
        {
            if(uniqueIdExists == newValue) return;

            LogChange(TraceLevel.Info, "uniqueIdExists", uniqueIdExists.ToString(), newValue.ToString());

            uniqueIdExists = newValue;
        }

        internal static bool SetMsisdn(string newValue)
        {
            if(msisdn == newValue) return false;

            LogChange(TraceLevel.Info, "msisdn", msisdn, newValue);

            msisdn = newValue;
            return true;
        }

        internal static bool SetSecurity(SimSecurity newValue)
        {
            if(security == newValue) return false;

            LogChange(TraceLevel.Info, "security", security.ToString(), newValue.ToString());

            security = newValue;
            return true;
        }

        internal static bool SetSimStatus(L1SimStatus newValue)
        {
            if(simStatus == newValue) return false;

            LogChange(TraceLevel.Info, "simStatus", simStatus.ToString(), newValue.ToString());

            simStatus = newValue;
            return true;
        }

        /// <summary>
        /// The SIM counts as accessible only when its status is Ready; Lock, Puk, Unknown or any
        /// other status makes it inaccessible. Call after SetSimStatus.
        /// </summary>
        internal static bool UpdateSimIsAccessible()
        {
            bool newValue = (simStatus == L1SimStatus.Ready);
            if(simIsAccessible == newValue) return false;

            LogChange(TraceLevel.Info, "simIsAccessible", simIsAccessible.ToString(), newValue.ToString());

            simIsAccessible = newValue;
            return true;
        }

        /// <summary>
        /// Stamps both clocks at once so the log shows the same moment as clock time and as ticks;
        /// the caller decides when the SIM has become accessible.
        /// </summary>
        internal static void SaveTicksAndTimeWhenSimIsChangedToAccessible()
        {
            ticksWhenSimIsChangedToAccessible = TickProvider.GetTickCount();
            timeWhenSimIsChangedToAccessible = DateTime.Now;

            logger.Log(TraceLevel.Info, "SimCoreVariables: SIM is unlocked at {0} (i.e. at {1} ms).",
                                        Logger.FormatHHmmssfff(timeWhenSimIsChangedToAccessible), ticksWhenSimIsChangedToAccessible.ToString());
        }

        internal static bool SetRemainingPinAttempts(int newValue)
        {
            if(remainingPinAttempts == newValue) return false;

            LogChange(TraceLevel.Info, "remainingPinAttempts", remainingPinAttempts.ToString(), newValue.ToString());

            remainingPinAttempts = newValue;
            return true;
        }

        internal static bool SetRemainingPukAttempts(int newValue)
        {
            if(remainingPukAttempts == newValue) return false;

            LogChange(TraceLevel.Info, "remainingPukAttempts", remainingPukAttempts.ToString(), newValue.ToString());

            remainingPukAttempts = newValue;
            return true;
        }

        /// <summary>
        /// Changing the PIN needs an accessible SIM whose security is Pin, so run this after
        /// UpdateSimIsAccessible and SetSecurity.
        /// </summary>
        internal static bool UpdateChangingPinIsAllowed()
        {
            bool newValue = (simIsAccessible && (security == SimSecurity.Pin));
            if(changingPinIsAllowed == newValue) return false;

            LogChange(TraceLevel.Info, "changingPinIsAllowed", changingPinIsAllowed.ToString(), newValue.ToString());

            changingPinIsAllowed = newValue;
            return true;
        }

        /// <summary>
        /// Copies the raw PIN count only while changing is allowed and the count is 1 to 3: with 3
        /// left the result is 3, and with 0 or 5 it is -1.
        /// </summary>
        internal static void UpdateRemainingPinAttemptsForChangingPin()
        {
            int newValue = -1;

            if(changingPinIsAllowed && remainingPinAttempts > 0 && remainingPinAttempts < 4)
                newValue = remainingPinAttempts;

            if(remainingPinAttemptsForChangingPin == newValue) return;

            LogChange(TraceLevel.Info, "remainingPinAttemptsForChangingPin", remainingPinAttemptsForChangingPin.ToString(), newValue.ToString());

            remainingPinAttemptsForChangingPin = newValue;
        }

        /// <summary>
        /// Toggling needs only an accessible SIM, whatever its current security.
        /// </summary>
        internal static bool UpdateTogglingPinIsAllowed()
        {
            bool newValue = simIsAccessible;
            if(togglingPinIsAllowed == newValue) return false;

            LogChange(TraceLevel.Info, "togglingPinIsAllowed", togglingPinIsAllowed.ToString(), newValue.ToString());

            togglingPinIsAllowed = newValue;
            return true;
        }

        /// <summary>
        /// Uses the same 1 to 3 window as for changing, gated on togglingPinIsAllowed.
        /// </summary>
        internal static void UpdateRemainingPinAttemptsForTogglingPin()
        {
            int newValue = -1;

            if(togglingPinIsAllowed && remainingPinAttempts > 0 && remainingPinAttempts < 4)
              newValue = remainingPinAttempts;

            if(remainingPinAttemptsForTogglingPin == newValue) return;

            LogChange(TraceLevel.Info, "remainingPinAttemptsForTogglingPin", remainingPinAttemptsForTogglingPin.ToString(), newValue.ToString());

            remainingPinAttemptsForTogglingPin = newValue;
        }

        /// <summary>
        /// PIN entry is offered only while the status is Lock.
        /// </summary>
        internal static bool UpdateEnteringPinIsAllowed()
        {
            bool newValue = (simStatus == L1SimStatus.Lock);
            if(enteringPinIsAllowed == newValue) return false;

            LogChange(TraceLevel.Info, "enteringPinIsAllowed", enteringPinIsAllowed.ToString(), newValue.ToString());

            enteringPinIsAllowed = newValue;
            return true;
        }

        /// <summary>
        /// Returns true when the counter moved, for example from -1 to 2 once the SIM locks with
        /// two attempts left.
        /// </summary>
        internal static bool UpdateRemainingPinAttemptsForEnteringPin()
        {
            int newValue = -1;

            if(enteringPinIsAllowed && remainingPinAttempts > 0 && remainingPinAttempts < 4)
                newValue = remainingPinAttempts;

            if(remainingPinAttemptsForEnteringPin == newValue) return false;

            LogChange(TraceLevel.Info, "remainingPinAttemptsForEnteringPin", remainingPinAttemptsForEnteringPin.ToString(), newValue.ToString());

            remainingPinAttemptsForEnteringPin = newValue;
            return true;
        }

        /// <summary>
        /// A saved PIN may be tried only with 2 or 3 attempts left, so with 1 left the flag is
        /// false. It reads the entering counter, so run it after
        /// UpdateRemainingPinAttemptsForEnteringPin.
        /// </summary>
        internal static void UpdateEnteringSavedPinIsAllowed()
        {
            bool newValue = false;

            if(   enteringPinIsAllowed
               && remainingPinAttemptsForEnteringPin > 1 && remainingPinAttemptsForEnteringPin < 4  )
                newValue = true;

            if(enteringSavedPinIsAllowed == newValue) return;

            LogChange(TraceLevel.Info, "enteringSavedPinIsAllowed", enteringSavedPinIsAllowed.ToString(), newValue.ToString());

            enteringSavedPinIsAllowed = newValue;
        }

        /// <summary>
        /// PUK entry is offered only while the status is Puk.
        /// </summary>
        internal static bool UpdateEnteringPukIsAllowed()
        {
            bool newValue = (simStatus == L1SimStatus.Puk);
            if(enteringPukIsAllowed == newValue) return false;

            LogChange(TraceLevel.Info, "enteringPukIsAllowed", enteringPukIsAllowed.ToString(), newValue.ToString());

            enteringPukIsAllowed = newValue;
            return true;
        }

        /// <summary>
        /// PUK counts are accepted from 1 to 10: a count of 10 gives 10, and 0 or 11 gives -1.
        /// </summary>
        internal static bool UpdateRemainingPukAttemptsForEnteringPuk()
        {
            int newValue = -1;

            if(enteringPukIsAllowed && remainingPukAttempts > 0 && remainingPukAttempts < 11)
                newValue = remainingPukAttempts;

            if(remainingPukAttemptsForEnteringPuk == newValue) return false;

            LogChange(TraceLevel.Info, "remainingPukAttemptsForEnteringPuk", remainingPukAttemptsForEnteringPuk.ToString(), newValue.ToString());

            remainingPukAttemptsForEnteringPuk = newValue;
            return true;
        }

        internal static bool SetPinIsBeingChanged(bool newValue)
        {
            if(pinIsBeingChanged == newValue) return false;

            LogChange(TraceLevel.Info, "pinIsBeingChanged", pinIsBeingChanged.ToString(), newValue.ToString());

            pinIsBeingChanged = newValue;
            return true;
        }

        internal static bool SetPinIsBeingToggled(bool newValue)
        {
            if(pinIsBeingToggled == newValue) return false;

            LogChange(TraceLevel.Info, "pinIsBeingToggled", pinIsBeingToggled.ToString(), newValue.ToString());

            pinIsBeingToggled = newValue;
            return true;
        }

        /// <summary>
        /// The wanted security is stored apart from the toggle flag, so this and
        /// SetPinIsBeingToggled are independent calls.
        /// </summary>
        internal static void SetWantedSecurityForPinBeingToggled(SimSecurity newValue)
        {
            if(wantedSecurityForPinBeingToggled == newValue) return;

            LogChange(TraceLevel.Info, "wantedSecurityForPinBeingToggled", wantedSecurityForPinBeingToggled.ToString(), newValue.ToString());

            wantedSecurityForPinBeingToggled = newValue;
        }

        internal static bool SetPinIsBeingEntered(bool newValue)
        {
            if(pinIsBeingEntered == newValue) return false;

            LogChange(TraceLevel.Info, "pinIsBeingEntered", pinIsBeingEntered.ToString(), newValue.ToString());

            pinIsBeingEntered = newValue;
            return true;
        }

        internal static bool SetPukIsBeingEnteredThroughSdk(bool newValue)
        {
            if(pukIsBeingEnteredThroughSdk == newValue) return false;

            LogChange(TraceLevel.Info, "pukIsBeingEnteredThroughSdk", pukIsBeingEnteredThroughSdk.ToString(), newValue.ToString());

            pukIsBeingEnteredThroughSdk = newValue;
            return true;
        }

        internal static bool SetPukIsBeingEnteredThroughMbn(bool newValue)
        {
            if(pukIsBeingEnteredThroughMbn == newValue) return false;

            LogChange(TraceLevel.Info, "pukIsBeingEnteredThroughMbn", pukIsBeingEnteredThroughMbn.ToString(), newValue.ToString());

            pukIsBeingEnteredThroughMbn = newValue;
            return true;
        }
        #endregion
    }
}
