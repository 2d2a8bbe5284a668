/*
 * SimHandler keeps one process-wide snapshot of the attached SIM and turns each fresh read of it
 * into a set of change flags. The internal UpdateSimInfo reads the SIM through
 * JalnetiaSimWrapper.AttachedSim and normalizes HomeOpId and IccId. It then passes the values to
 * the private overload, which works under informationLock: it compares them with the stored
 * MobileSimInfo, corrects inconsistent status and attempt combinations, updates fields with their
 * change ticks, and logs each transition. Information exposes the stored snapshot under the same
 * lock. It stays null until a SIM has been seen, and becomes null again after removal.
 */
using System;
using System.Diagnostics;
using System.Threading;

using Galrotro.Jalnetia.Contracts;
using Galrotro.Data;
using Galrotro.DeviceAccess.Contracts;
using Galrotro.LogEngine;

namespace Galrotro.DeviceAccess.Jalnetia
{
    internal class SimHandler
    {
        // Singleton.
        private static SimHandler singleton = null;

        // Make singleton thread-safe.
        private static readonly object singletonLock = new object();

        // Return singleton.
        internal static SimHandler GetObject()
        {
            // Create if it hasn't been created yet.
            lock (singletonLock)
            {
                // The null check runs inside the lock, so two threads calling GetObject at the
                // same moment cannot both see null and each construct an instance; the constructor
                // runs at most once.
                if (singleton == null)
                {
                    singleton = new SimHandler();
                }
            }

            // Return singleton.
            return singleton;
        }

        // Constructor.
        private SimHandler()
        {
            // Create file logger.
            this.logger =
                LoggerProvider.GetKnownLogger(KnownLoggerType.L1UnderlyingSdk, "JalnetiaClient");
            
            // Reset.
            this.information = null;

            // Create lock.
            this.informationLock = new Object();
        }

        // File logger.
        private readonly Logger logger;

        // SIM information.
        private MobileSimInfo information;

        // Lock over SIM information.
        private readonly Object informationLock;
        /// <summary>
        /// Returns the stored reference itself, not a snapshot; the private UpdateSimInfo changes
        /// fields on that same object in place, so a holder sees later values through it until a
        /// removal replaces the field with null.
        /// </summary>
        internal MobileSimInfo Information
        {
            get
            {
                lock (this.informationLock)
                {
                    return this.information;
                }
            }
        }

        // Send updates about SIM change.
        internal L1MobileDeviceAccessChange UpdateSimInfo(bool mustExist, long ticks)
        {
            // Read from attached SIM.
            string homeOpId = String.Empty;
            string iccId = String.Empty;
            string imsi = String.Empty;
            string msisdn = String.Empty;
            SimSecurity security = default(SimSecurity);
            int pinAttemptsRemaining = -1;
            int pukAttemptsRemaining = -1;
            L1SimStatus status = L1SimStatus.Unknown;
            // AttachedSim is read once into a local so every field comes from the same object;
            // when it is null the defaults below stand: empty strings, -1 for both attempt counts,
            // Unknown status and default security.
            IJalnetiaSim sim = JalnetiaSimWrapper.AttachedSim;
            if (sim != null)
            {
                // HomeOpId.
                homeOpId = sim.HomeOpId ?? String.Empty;
                if (String.IsNullOrEmpty(homeOpId) == false)
                {
                    int numericHomeOpId;
                    // HomeOpId survives only if it parses as a positive Int32; for example "26201"
                    // is kept, while "0", "-5", "AB1" or a value too long for Int32 is logged and
                    // replaced with an empty string.
                    if (!Int32.TryParse(homeOpId, out numericHomeOpId) || (numericHomeOpId < 1))
                    {
                        // Not a valid HomeOpId.
                        string logMessage = String.Format(SimHandler.WrongHomeOpId, homeOpId);
                        CallbackParameterChecker.LogJalnetiaSdkError(logMessage); homeOpId = String.Empty;
                    }
                }

                // IccId.
                iccId = sim.IccId ?? String.Empty;
                // Only trailing 'F' or 'f' characters are stripped; "894912345FF" becomes
                // "894912345", an F inside the value stays, and a value made only of F characters
                // becomes empty.
                string correctedIccId = iccId.TrimEnd(new char[] { 'F', 'f' });
                if (correctedIccId != iccId)
                {
                    // Unspecified characters are removed from end.
                    string logMessage = String.Format(SimHandler.WrongIccId, iccId, correctedIccId);
                    CallbackParameterChecker.LogJalnetiaSdkError(logMessage); iccId = correctedIccId;
                }
                
                // IMSI.
                imsi = sim.Imsi ?? String.Empty;

                // MSISDN.
                msisdn = sim.Msisdn ?? String.Empty;

                // Security.
                security = SdkConvert.ToSecurity(sim.RequiresPin);

                // Attempts.
                pinAttemptsRemaining = sim.PinAttemptsRemaining;
                // Attempt counts are taken as reported with no range check; consistency with the
                // status is checked later, under the lock.
                pukAttemptsRemaining = sim.PukAttemptsRemaining;
                
                // Status.
                status = SdkConvert.ToStatus(sim.Status);
            }

            // Create event.
            return this.UpdateSimInfo(
                mustExist, (sim != null), homeOpId, iccId, imsi, msisdn, security,
                pinAttemptsRemaining, pukAttemptsRemaining, status, ticks);
        }

        // Send updates about SIM change.
        private L1MobileDeviceAccessChange UpdateSimInfo(
            bool mustExist, bool exists, string homeOpId, string iccId, string imsi, string msisdn,
            SimSecurity security, int pinAttemptsRemaining, int pukAttemptsRemaining, L1SimStatus status, long ticks)
        {
            // Serializes concurrent updates so two reads cannot interleave their comparisons and
            // writes to the stored snapshot.
            lock (this.informationLock)
            {
                // Start with no changes.
                L1MobileDeviceAccessChange changed = 0;

                // SIM not inserted.
                if (exists == false)
                {
                    // First report comes in state when no current SIM exists,
                    // this should be corrected later by calling name has changed.
                    if (mustExist)
                    {
                        // Even the initial event has arrived with empty information.
                        CallbackParameterChecker.LogJalnetiaSdkError(SimHandler.NoCurrentSim);
                    }

                    // Check removal first.
                    if (this.information != null)
                    {
                        // Captured before the field is cleared so the log line can show the old
                        // value.
                        string previous = this.information.ToString();

                        // Change reported.
                        this.information = null;
                        // Removal is flagged only when a SIM was stored, so repeated reads with no
                        // SIM return 0.
                        changed |= L1MobileDeviceAccessChange.SimRemoved;
                        this.logger.Log(TraceLevel.Info, SimHandler.SimIsChanged, previous, "null");
                    }

                    // All finished.
                    return changed;
                }

                // Detect clash in SIM state.
                if ((status == L1SimStatus.PukRequired) && (pinAttemptsRemaining != 0))
                {
                    // This should never happen, the expected state is when 0 < pukAttempts, pinAttempts = 0.
                    string logMessage = String.Format(SimHandler.WrongPinAttemptsInPukRequiredState,
                        pinAttemptsRemaining.ToString());
                    // Forcing PIN attempts to 0 before any comparison means a PukRequired report
                    // with, say, 2 PIN attempts is logged and stored as 0.
                    CallbackParameterChecker.LogJalnetiaSdkError(logMessage); pinAttemptsRemaining = 0;
                }

                // Sometimes requiresPin reports false in PIN or PUK required state.
                if (security == SimSecurity.Unsecure)
                {
                    if ((status == L1SimStatus.PinRequired) || (status == L1SimStatus.PukRequired))
                    {
                        // This shouldn't happen, assume a PIN is set (Secure) and continue.
                        string logMessage = String.Format(SimHandler.NoRequiresPinWhenExpected, status.ToString());
                        CallbackParameterChecker.LogJalnetiaSdkError(logMessage);
                        // The override happens before the identity comparison, so a flaky
                        // requiresPin value in a PIN or PUK required state is not treated as an
                        // identity change.
                        security = SimSecurity.Secure;
                    }
                }

                // Check for initial SIM.
                if (this.information == null)
                {
                    // Remember.
                    this.information = new MobileSimInfo();
                    // For the first SIM every field is stored and all three tick stamps get the
                    // same ticks; only SimAdded is returned, with no identity, attempt or status
                    // flags.
                    this.information.HomeOpId = homeOpId;
                    this.information.IccId = iccId;
                    this.information.Imsi = imsi;
                    this.information.Msisdn = msisdn;
                    this.information.Security = security;

                    this.information.IdentityChangeTicks = ticks;

                    this.information.PinAttemptsRemaining = pinAttemptsRemaining;
                    this.information.PukAttemptsRemaining = pukAttemptsRemaining;

                    this.information.AttemptsChangeTicks = ticks;

                    this.information.Status = status;

                    this.information.StatusChangeTicks = ticks;

                    // Done.
                    string now = this.information.ToString();
                    changed |= L1MobileDeviceAccessChange.SimAdded;
                    this.logger.Log(TraceLevel.Info, SimHandler.SimIsChanged, "null", now);
                    return changed;
                }

                // Create string for comparison.
                string current = this.information.ToString();

                // Check identity change.
                if ((this.information.HomeOpId != homeOpId) ||
                    (this.information.IccId != iccId) ||
                    (this.information.Imsi != imsi) ||
                    (this.information.Msisdn != msisdn) ||
                    (this.information.Security != security))
                {
                    // Remember.
                    this.information.HomeOpId = homeOpId;
                    // A difference in any one of the five identity fields rewrites all five and
                    // stamps IdentityChangeTicks once; Security is included, so a Secure to
                    // Unsecure switch counts as an identity change.
                    this.information.IccId = iccId;
                    this.information.Imsi = imsi;
                    this.information.Msisdn = msisdn;
                    this.information.Security = security;

                    this.information.IdentityChangeTicks = ticks;

                    // Notify.
                    changed |= L1MobileDeviceAccessChange.SimIdentityChanged;
                }

                // Check attempt change.
                if (this.information.PinAttemptsRemaining != pinAttemptsRemaining)
                {
                    // Check for wrong state.
                    if ((this.information.Status == L1SimStatus.PinRequired) &&
                        (status == L1SimStatus.PinRequired) &&
                        (this.information.PinAttemptsRemaining < pinAttemptsRemaining))
                    {
                        // Attempts can't increase while the state stays the same.
                        string logMessage = String.Format(SimHandler.WrongAttemptsInWrongState,
                            "pin", this.information.PinAttemptsRemaining.ToString(), pinAttemptsRemaining.ToString(), status.ToString());
                        // A rejected increase leaves the stored count and AttemptsChangeTicks
                        // untouched and sets no flag; for example stored 2, then 3 reported while
                        // staying PinRequired, keeps 2, but the same 3 with a new status is
                        // accepted.
                        CallbackParameterChecker.LogJalnetiaSdkError(logMessage);
                    }
                    else
                    {
                        // Remember.
                        this.information.PinAttemptsRemaining = pinAttemptsRemaining;

                        // PIN and PUK share AttemptsChangeTicks and the SimAttemptsChanged flag,
                        // so both changing in one call still gives a single flag.
                        this.information.AttemptsChangeTicks = ticks;

                        // Notify.
                        changed |= L1MobileDeviceAccessChange.SimAttemptsChanged;
                    }
                }
                // Same rule for PUK attempts; information.Status still holds the previous status
                // here because status is compared only after both attempt checks.
                if (this.information.PukAttemptsRemaining != pukAttemptsRemaining)
                {
                    // Check for wrong state.
                    if ((this.information.Status == L1SimStatus.PukRequired) &&
                        (status == L1SimStatus.PukRequired) &&
                        (this.information.PukAttemptsRemaining < pukAttemptsRemaining))
                    {
                        // Attempts can't increase while the state stays the same.
                        string logMessage = String.Format(SimHandler.WrongAttemptsInWrongState,
                            "puk", this.information.PukAttemptsRemaining.ToString(), pukAttemptsRemaining.ToString(), status.ToString());
                        CallbackParameterChecker.LogJalnetiaSdkError(logMessage);
                    }
                    else
                    {
                        // Remember.
                        this.information.PukAttemptsRemaining = pukAttemptsRemaining;

                        this.information.AttemptsChangeTicks = ticks;

                        // Notify.
                        changed |= L1MobileDeviceAccessChange.SimAttemptsChanged;
                    }
                }

                // Check status change.
                if (this.information.Status != status)
                {
                    // Remember.
                    this.information.Status = status;

                    // Status is updated only after the attempt checks, since those checks rely on
                    // information.Status still holding the previous value.
                    this.information.StatusChangeTicks = ticks;

                    // Notify.
                    changed |= L1MobileDeviceAccessChange.SimStatusChanged;
                }

                // Log.
                if (changed != 0)
                {
                    // Logged only when some flag was set; the returned value can combine flags,
                    // for example SimIdentityChanged together with SimStatusChanged.
                    string next = this.information.ToString();
                    this.logger.Log(TraceLevel.Info, SimHandler.SimIsChanged, current, next);
                }

                // All finished.
                return changed;
            }
        }
        // Log messages.
        private const string SimIsChanged = "SdkHandler.SimInfo is changed: {0} -> {1}";
        /// <summary>
        /// Logged when the caller requires a SIM but the read found none.
        /// </summary>
        private const string NoCurrentSim = "There is no current SIM, but event has arrived!";
        private const string WrongPinAttemptsInPukRequiredState =
            "SimUpdate -> wrong pinAttemptsRemaining ({0}) in PukRequired state";
        private const string NoRequiresPinWhenExpected =
            "SimUpdate -> requiresPin (false) in {0} state";
        /// <summary>
        /// Placeholder {0} receives "pin" or "puk", so the message names the counter that rose.
        /// </summary>
        private const string WrongAttemptsInWrongState =
            "SimUpdate -> {0}AttemptsRemaining increased ({1} -> {2}) in {3} state";
        /// <summary>
        /// Shows the raw IccId and the value left after trailing F characters were trimmed.
        /// </summary>
        private const string WrongIccId = "SimUpdate -> IccId is corrected ({0} -> {1})";
        private const string WrongHomeOpId = "SimUpdate -> HomeOpId ({0}) is removed";
    }
}
