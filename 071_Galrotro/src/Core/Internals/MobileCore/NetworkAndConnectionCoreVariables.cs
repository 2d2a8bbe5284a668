/*
 * Holds the shared state of a mobile network and connection core in static fields, each paired
 * with a setter or updater that writes only when the value differs and logs the old and new values
 * through one shared logger. Raw setters store values handed in by callers. The Update methods
 * derive flags from other fields, so they give current results only after the fields they read are
 * set: SetConnectionState before the connection updaters, UpdateConnectionIsActive before the
 * IsAllowed updaters, and UpdateQueryingAvailableNetworksIsAllowed before
 * UpdateStartingQanIsAllowed. RAT preferences take a two-step path: callers store the original
 * supported and selected values, then UpdateCorrectedRatPreferences normalizes them through
 * GetCorrectedRatPreferences into the corrected fields. A small class at the end carries SIM PIN
 * option flags.
 */
namespace Galrotro.Core.Internals.MobileCore {
using System;
using System.Diagnostics;
using Galrotro.Core.Contracts;
using Galrotro.Data;
using Galrotro.DeviceAccess.Contracts;
using Galrotro.LogEngine;

    //=====================================================================================
    internal static class NetworkAndConnectionCoreVariables {
    //=====================================================================================

        static Logger logger = LoggerProvider.GetKnownLogger(
                                            KnownLoggerType.BusinessLogic,
                                            "MOBILE");

    #region constants ==============================================================


    #endregion constants ===========================================================

    #region internal/debugging variables ===========================================

        /// <summary>
        /// Composite format used by LogChange: {0} takes the field name, {1} the old value and {2}
        /// the new value, both already turned into strings by the caller.
        /// </summary>
        const string SomethingIsChanged = "NetworkAndConnectionCoreVariables.{0} is changed: {1} -> {2}";

        /// <summary>
        /// Casting -2 gives a mask with every bit set except bit 0, so ANDing a preference set with
        /// it clears bit 0 and keeps all other bits; GetCorrectedRatPreferences applies it right
        /// after choosing the replacement for Auto.
        /// </summary>
        const PreferredWanConnection InvertedDefault = (PreferredWanConnection)(Int32)(-2);
        //0xfffffffe -> singed ~0x00000001 

        const PreferredWanConnection EightAllowedValues
            = PreferredWanConnection.Default
            | PreferredWanConnection.GPRSonly
            | PreferredWanConnection.G3only
            | PreferredWanConnection.GPRSpreferred
            | PreferredWanConnection.G3preferred
            | PreferredWanConnection.G4only
            | PreferredWanConnection.G4G3only
            | PreferredWanConnection.G4preferred;
        //1823 == 0x0000071F

        static void LogChange(TraceLevel logLevel, string changeName, string oldValue, string newValue) {
            // Every caller in this class passes TraceLevel.Info and formats both values first, so
            // enums appear by their ToString names and strings appear as they are.
            logger.Log(logLevel,
                       SomethingIsChanged,
                       changeName,
                       oldValue,
                       newValue);
        }

        /// <summary>
        /// Raw preferences as last stored by a caller. GetCorrectedRatPreferences reads both RAT
        /// fields but never writes them, so the raw values stay available for every later
        /// recomputation.
        /// </summary>
        internal static PreferredWanConnection originalSupportedRatPreferences = PreferredWanConnection.AutomaticConnection;
        internal static PreferredWanConnection originalSelectedRatPreference = PreferredWanConnection.AutomaticConnection;
        /// <summary>
        /// Read by UpdateSelectingOperatorAutomaticallyIsAllowed: while this is true, starting
        /// automatic operator selection is reported as not allowed.
        /// </summary>
        internal static Boolean operatorSelectionModeIsAutomatic = false;

        /// <summary>
        /// Like the other Set methods that return Boolean, it returns true only when the stored
        /// value actually changed. An equal value is neither stored again nor logged, so a caller
        /// can use the result to decide whether dependent state, such as the corrected preferences,
        /// needs recomputing.
        /// </summary>
        internal static Boolean SetOriginalSupportedRatPreferences(PreferredWanConnection newValue) {
            if (originalSupportedRatPreferences == newValue) {
                return false;
            }

            // Logging comes before the assignment so the message still has the old value; swapping
            // the two steps would log the new value twice.
            LogChange(TraceLevel.Info,
                        "originalSupportedRatPreferences",
                        originalSupportedRatPreferences.ToString(),
                        newValue.ToString());
            originalSupportedRatPreferences = newValue;
            return true;
        }

        /// <summary>
        /// Same change-only pattern as the supported set; changing the selection alone has no
        /// effect on the corrected fields until UpdateCorrectedRatPreferences runs.
        /// </summary>
        internal static Boolean SetOriginalSelectedRatPreference(PreferredWanConnection newValue) {
            if (originalSelectedRatPreference == newValue) {
                return false;
            }

            LogChange(TraceLevel.Info,
                        "originalSelectedRatPreference",
                        originalSelectedRatPreference.ToString(),
                        newValue.ToString());
            originalSelectedRatPreference = newValue;
            return true;
        }

        /// <summary>
        /// Stores the mode only. The permission flag that depends on it changes only when
        /// UpdateSelectingOperatorAutomaticallyIsAllowed is called afterwards.
        /// </summary>
        internal static Boolean SetOperatorSelectionModeIsAutomatic(Boolean newValue) {
            if (operatorSelectionModeIsAutomatic == newValue) {
                return false;
            }

            LogChange(TraceLevel.Info,
                        "operatorSelectionModeIsAutomatic",
                        operatorSelectionModeIsAutomatic.ToString(),
                        newValue.ToString());
            operatorSelectionModeIsAutomatic = newValue;
            return true;
        }

        /// <summary>
        /// Results of the last UpdateCorrectedRatPreferences call; it is the one method here that
        /// writes these three fields.
        /// </summary>
        internal static PreferredWanConnection correctedSupportedRatPreferences = PreferredWanConnection.AutomaticConnection;
        internal static PreferredWanConnection correctedSelectedRatPreference = PreferredWanConnection.AutomaticConnection;
        /// <summary>
        /// The concrete value that stands in for Auto. It stays AutomaticConnection whenever
        /// GetCorrectedRatPreferences returns before its merge step.
        /// </summary>
        internal static PreferredWanConnection defaultRatPreferenceEquivalent = PreferredWanConnection.AutomaticConnection;

        /// <summary>
        /// Recomputes the corrected preferences from the original fields and copies each differing
        /// result into its static field with a log line. The out flags report changes to the
        /// supported set and to the selected value only; a change to defaultRatPreferenceEquivalent
        /// is stored and logged but not reported.
        /// </summary>
        internal static void UpdateCorrectedRatPreferences(out Boolean correctedSupportedRatPreferencesAreChanged,
                                                            out Boolean correctedSelectedRatPreferenceIsChanged) {
            // Both flags start false, so a recomputation that yields the same values reports no
            // change.
            correctedSupportedRatPreferencesAreChanged = false;
            correctedSelectedRatPreferenceIsChanged = false;
            PreferredWanConnection newCorrectedSupportedRatPreferences;
            PreferredWanConnection newCorrectedSelectedRatPreference;
            PreferredWanConnection newDefaultRatPreferenceEquivalent;
            // The out parameters of GetCorrectedRatPreferences have the same names as the static
            // fields and shadow them inside that method. The new values land in these locals, and
            // the fields change only in the comparisons below.
            GetCorrectedRatPreferences(out newCorrectedSupportedRatPreferences,
                                        out newCorrectedSelectedRatPreference,
                                        out newDefaultRatPreferenceEquivalent);
			const TraceLevel logLevel = TraceLevel.Info;
            if (correctedSupportedRatPreferences != newCorrectedSupportedRatPreferences) {
                LogChange(logLevel,
                            "correctedSupportedRatPreferences",
                            correctedSupportedRatPreferences.ToString(),
                            newCorrectedSupportedRatPreferences.ToString());
                correctedSupportedRatPreferences = newCorrectedSupportedRatPreferences;
                correctedSupportedRatPreferencesAreChanged = true;
            }
            if (correctedSelectedRatPreference != newCorrectedSelectedRatPreference) {
                LogChange(logLevel,
                            "correctedSelectedRatPreference",
                            correctedSelectedRatPreference.ToString(),
                            newCorrectedSelectedRatPreference.ToString());
                correctedSelectedRatPreference = newCorrectedSelectedRatPreference;
                correctedSelectedRatPreferenceIsChanged = true;
            }
            if (defaultRatPreferenceEquivalent != newDefaultRatPreferenceEquivalent) {
                LogChange(logLevel,
                            "defaultRatPreferenceEquivalent",
                            defaultRatPreferenceEquivalent.ToString(),
                            newDefaultRatPreferenceEquivalent.ToString());
                defaultRatPreferenceEquivalent = newDefaultRatPreferenceEquivalent;
            }
        }

        /// <summary>
        /// Normalizes the raw preferences in a fixed order. It keeps only the allowed bits and
        /// treats an Auto-only set as nothing supported. A selected value that is not a listed
        /// member, or shares no bit with the supported set, is reset. If Auto is among the
        /// supported bits, it is replaced by a concrete equivalent. Only the out parameters are
        /// written.
        /// </summary>
        static void GetCorrectedRatPreferences(out PreferredWanConnection correctedSupportedRatPreferences,
                                                out PreferredWanConnection correctedSelectedRatPreference,
                                                out PreferredWanConnection defaultRatPreferenceEquivalent) {
			const TraceLevel logLevel = TraceLevel.Info;
            // Start from the raw values. The Default equivalent keeps AutomaticConnection unless
            // the Auto merge step below runs.
            correctedSupportedRatPreferences = originalSupportedRatPreferences;
            correctedSelectedRatPreference = originalSelectedRatPreference;
            defaultRatPreferenceEquivalent = PreferredWanConnection.AutomaticConnection;

            // Drops every bit outside the eight members combined in EightAllowedValues.
            correctedSupportedRatPreferences &= EightAllowedValues;

            // A set that holds only Auto names no specific technology, so it is treated the same
            // as nothing supported.
            if (correctedSupportedRatPreferences == PreferredWanConnection.Auto) {
                logger.Log(
                        logLevel,
                        "{0}: supported values are reset from Default to 0x00.",
                        "NetworkAndConnectionCoreVariables.GetCorrectedRatPreferences");
                correctedSupportedRatPreferences = PreferredWanConnection.AutomaticConnection;
            }
            // With no supported technology, no selection can be honoured. The selected value is
            // forced to match, and the method stops before the Auto merge, leaving the Default
            // equivalent at AutomaticConnection.
            if (correctedSupportedRatPreferences == PreferredWanConnection.AutomaticConnection) {
                correctedSelectedRatPreference = PreferredWanConnection.AutomaticConnection;
                return;
            }

            // Only a value equal to one of these members is accepted as a selection. Anything else
            // falls to default and is reset before the support check below.
            switch (correctedSelectedRatPreference) {
            case PreferredWanConnection.AutomaticConnection:
            case PreferredWanConnection.Auto:
            case PreferredWanConnection.Gsm:
            case PreferredWanConnection.PreferredConnection:
            case PreferredWanConnection.Wcdma:
            case PreferredWanConnection.HspaPlus:
            case PreferredWanConnection.EvDo:
            case PreferredWanConnection.Hspa:
            case PreferredWanConnection.LteDataOnly:
                // no action
                break;
            default:
                logger.Log(
                        logLevel,
                        "{0}: selected value ({1}) is not defined and is reset to 0x00.",
                        "NetworkAndConnectionCoreVariables.GetCorrectedRatPreferences",
                        correctedSelectedRatPreference.ToString());
                correctedSelectedRatPreference = PreferredWanConnection.AutomaticConnection;
                break;
            }

            // A selection counts as supported when it shares at least one bit with the supported
            // set. AutomaticConnection is exempt from this check and is kept.
            Boolean matchExists = MatchExists(correctedSelectedRatPreference, correctedSupportedRatPreferences);
            if (!matchExists && (correctedSelectedRatPreference != PreferredWanConnection.AutomaticConnection)) {
                logger.Log(
                        logLevel,
                        "{0}: selected value ({1}) is not supported and is reset to 0x00.",
                        "NetworkAndConnectionCoreVariables.GetCorrectedRatPreferences",
                        correctedSelectedRatPreference.ToString());
                correctedSelectedRatPreference = PreferredWanConnection.AutomaticConnection;
            }

            // Without Auto in the supported set there is nothing to merge, and the values chosen
            // so far stand.
            matchExists = MatchExists(PreferredWanConnection.Auto, correctedSupportedRatPreferences);
            if (!matchExists) {
                return;
            }

            // merge Auto into some value
            defaultRatPreferenceEquivalent = FindDefaultEquivalent(correctedSupportedRatPreferences);
            // The equivalent is picked from the set while it still has its Auto bit. This line
            // then clears bit 0 through InvertedDefault before the equivalent is checked or added.
            correctedSupportedRatPreferences &= InvertedDefault;
            matchExists = MatchExists(defaultRatPreferenceEquivalent, correctedSupportedRatPreferences);
            // If the cleared set already contains the equivalent, clearing was all the merge
            // needed, and only a log line follows.
            if (matchExists) {
                logger.Log(
                        logLevel,
                        "{0}: supported value Default is merged into {1}.",
                        "NetworkAndConnectionCoreVariables.GetCorrectedRatPreferences",
                        defaultRatPreferenceEquivalent.ToString());
            }
            else {
                // Adds the equivalent so the set keeps a concrete replacement. For example, if the
                // equivalent is LteDataOnly and the cleared set lacks that bit, LteDataOnly is
                // ORed in, so a selection converted below is still in the supported set.
                correctedSupportedRatPreferences |= defaultRatPreferenceEquivalent;
                logger.Log(
                        logLevel,
                        "{0}: supported value Default is replaced with new value {1}.",
                        "NetworkAndConnectionCoreVariables.GetCorrectedRatPreferences",
                        defaultRatPreferenceEquivalent.ToString());
            }
            // A selected Auto passed the earlier support check. It now becomes the equivalent,
            // which the merge above guarantees is in the corrected supported set.
            if (correctedSelectedRatPreference == PreferredWanConnection.Auto) {
                logger.Log(
                        logLevel,
                        "{0}: selected value Default is converted to {1}.",
                        "NetworkAndConnectionCoreVariables.GetCorrectedRatPreferences",
                        defaultRatPreferenceEquivalent.ToString());
                correctedSelectedRatPreference = defaultRatPreferenceEquivalent;
            }

        }//void GetCorrectedRatPreferences()

        /// <summary>
        /// Picks the value that stands in for Auto by testing groups of supported bits in priority
        /// order. Any of EvDo, Hspa or LteDataOnly gives LteDataOnly; otherwise PreferredConnection
        /// or HspaPlus gives HspaPlus; otherwise the result is Wcdma.
        /// </summary>
        static PreferredWanConnection FindDefaultEquivalent(PreferredWanConnection supportedValues) {
            // only the following makes sense as an Auto equivalent:
            // Auto.LTE -> LTE (1024),  Auto.LTE.4G -> LTE (1024)
            // Auto.4G  -> HSPA+ (16),  Auto.4G.EvDO -> HSPA+ (16)
            // Auto.3G  -> eight-way combination (8)

            // Auto.LTE -> LTE (1024), Auto.LTE.4G -> LTE (1024) 
            Boolean matchExists = MatchExists(PreferredWanConnection.EvDo
                                                | PreferredWanConnection.Hspa
                                                | PreferredWanConnection.LteDataOnly,
                                                supportedValues);
            // The first group wins, so a set that also contains HspaPlus still yields LteDataOnly.
            if (matchExists) {
                return PreferredWanConnection.LteDataOnly;
            }

            // Auto.4G -> HSPA+ (16), Auto.4G.EvDO -> HSPA+ (16)
            matchExists = MatchExists(PreferredWanConnection.PreferredConnection
                                        | PreferredWanConnection.HspaPlus,
                                        supportedValues);
            // Reached only when none of the first group's bits are present; Wcdma is the fallback
            // when this test fails too.
            if (matchExists) {
                return PreferredWanConnection.HspaPlus;
            }

            // Auto.3G -> eight-way combination (8); all other cases too
            return PreferredWanConnection.Wcdma;
        }

        static Boolean MatchExists(PreferredWanConnection left, PreferredWanConnection right) {
            // True when the two values share at least one set bit. If either argument has no bits
            // set the result is false, so a zero value never matches anything, itself included.
            return ((left & right) != 0);
        }

        /// <summary>
        /// Set while a query of available networks is running; the numbered qan phase flags below
        /// track the query's steps separately.
        /// </summary>
        internal static Boolean availableNetworksAreBeingQueried = false;

        internal static Boolean SetAvailableNetworksAreBeingQueried(Boolean newValue) {
            if (availableNetworksAreBeingQueried == newValue) {
                return false;
            }

            LogChange(TraceLevel.Info,
                        "availableNetworksAreBeingQueried",
                        availableNetworksAreBeingQueried.ToString(),
                        newValue.ToString());
            availableNetworksAreBeingQueried = newValue;
            return true;
        }

        internal static Boolean qanPhase1IsBeingDone = false;
        internal static PreferredWanConnection wantedRatPreferenceForQanPhase1 = PreferredWanConnection.AutomaticConnection;

        /// <summary>
        /// This and the other void setters give no change indication, but they still skip storing
        /// and logging an equal value.
        /// </summary>
        internal static void SetQanPhase1IsBeingDone(Boolean newValue) {
            if (qanPhase1IsBeingDone == newValue) {
                return;
            }

            LogChange(TraceLevel.Info,
                        "qanPhase1IsBeingDone",
                        qanPhase1IsBeingDone.ToString(),
                        newValue.ToString());
            qanPhase1IsBeingDone = newValue;
        }

        /// <summary>
        /// Stores the preference wanted for phase 1 of the query; like every setter here it has no
        /// effect on the corrected preference fields.
        /// </summary>
        internal static void SetWantedRatPreferenceForQanPhase1(PreferredWanConnection newValue) {
            if (wantedRatPreferenceForQanPhase1 == newValue) {
                return;
            }

            LogChange(TraceLevel.Info,
                        "wantedRatPreferenceForQanPhase1",
                        wantedRatPreferenceForQanPhase1.ToString(),
                        newValue.ToString());
            wantedRatPreferenceForQanPhase1 = newValue;
        }

        internal static Boolean qanPhase2IsBeingDone = false;
        internal static Boolean qanPhase3IsBeingDone = false;

        internal static void SetQanPhase2IsBeingDone(Boolean newValue) {
            if (qanPhase2IsBeingDone == newValue) {
                return;
            }

            LogChange(TraceLevel.Info,
                        "qanPhase2IsBeingDone",
                        qanPhase2IsBeingDone.ToString(),
                        newValue.ToString());
            qanPhase2IsBeingDone = newValue;
        }

        internal static void SetQanPhase3IsBeingDone(Boolean newValue) {
            if (qanPhase3IsBeingDone == newValue) {
                return;
            }

            LogChange(TraceLevel.Info,
                        "qanPhase3IsBeingDone",
                        qanPhase3IsBeingDone.ToString(),
                        newValue.ToString());
            qanPhase3IsBeingDone = newValue;
        }

        internal static Boolean operatorIsBeingSelectedAutomatically = false;

        internal static Boolean SetOperatorIsBeingSelectedAutomatically(Boolean newValue) {
            if (operatorIsBeingSelectedAutomatically == newValue) {
                return false;
            }
            LogChange(TraceLevel.Info,
                        "operatorIsBeingSelectedAutomatically",
                        operatorIsBeingSelectedAutomatically.ToString(),
                        newValue.ToString());
            operatorIsBeingSelectedAutomatically = newValue;
            return true;
        }

        internal static Boolean operatorIsBeingSelectedManually = false;

        internal static Boolean SetOperatorIsBeingSelectedManually(Boolean newValue) {
            if (operatorIsBeingSelectedManually == newValue) {
                return false;
            }
            LogChange(TraceLevel.Info,
                        "operatorIsBeingSelectedManually",
                        operatorIsBeingSelectedManually.ToString(),
                        newValue.ToString());
            operatorIsBeingSelectedManually = newValue;
            return true;
        }

        /// <summary>
        /// Starts at 0 and is stored and logged as a plain integer; the setter does no range check.
        /// </summary>
        internal static Int32 wantedPlmnForSom = 0;
        internal static PreferredWanConnection wantedRatPreferenceForSom = PreferredWanConnection.AutomaticConnection;

        internal static void SetWantedPlmnForSom(Int32 newValue) {
            if (wantedPlmnForSom == newValue) {
                return;
            }

            LogChange(TraceLevel.Info,
                        "wantedPlmnForSom",
                        wantedPlmnForSom.ToString(),
                        newValue.ToString());
            wantedPlmnForSom = newValue;
        }

        internal static void SetWantedRatPreferenceForSom(PreferredWanConnection newValue) {
            if (wantedRatPreferenceForSom == newValue) {
                return;
            }

            LogChange(TraceLevel.Info,
                        "wantedRatPreferenceForSom",
                        wantedRatPreferenceForSom.ToString(),
                        newValue.ToString());
            wantedRatPreferenceForSom = newValue;
        }

        internal static Boolean somPhase1IsBeingDone = false;
        internal static Boolean somPhase2IsBeingDone = false;

        internal static void SetSomPhase1IsBeingDone(Boolean newValue) {
            if (somPhase1IsBeingDone == newValue) {
                return;
            }

            LogChange(TraceLevel.Info,
                        "somPhase1IsBeingDone",
                        somPhase1IsBeingDone.ToString(),
                        newValue.ToString());
            somPhase1IsBeingDone = newValue;
        }

        internal static void SetSomPhase2IsBeingDone(Boolean newValue) {
            if (somPhase2IsBeingDone == newValue) {
                return;
            }

            LogChange(TraceLevel.Info,
                        "somPhase2IsBeingDone",
                        somPhase2IsBeingDone.ToString(),
                        newValue.ToString());
            somPhase2IsBeingDone = newValue;
        }

        /// <summary>
        /// Set while a RAT preference change is in progress; the Boolean result lets a caller tell
        /// whether this call started or ended that state.
        /// </summary>
        internal static Boolean currentRatPreferenceIsBeingSet = false;

        internal static Boolean SetCurrentRatPreferenceIsBeingSet(Boolean newValue) {
            if (currentRatPreferenceIsBeingSet == newValue) {
                return false;
            }

            LogChange(TraceLevel.Info,
                        "currentRatPreferenceIsBeingSet",
                        currentRatPreferenceIsBeingSet.ToString(),
                        newValue.ToString());
            currentRatPreferenceIsBeingSet = newValue;
            return true;
        }

        internal static PreferredWanConnection wantedRatPreferenceForScrp = PreferredWanConnection.AutomaticConnection;

        internal static void SetWantedRatPreferenceForScrp(PreferredWanConnection newValue) {
            if (wantedRatPreferenceForScrp == newValue) {
                return;
            }

            LogChange(TraceLevel.Info,
                        "wantedRatPreferenceForScrp",
                        wantedRatPreferenceForScrp.ToString(),
                        newValue.ToString());
            wantedRatPreferenceForScrp = newValue;
        }

        /// <summary>
        /// Read by UpdateStartingQanIsAllowed, which must be called again after this changes for
        /// startingQanIsAllowed to follow.
        /// </summary>
        internal static Boolean networkExists = false;

        internal static Boolean SetNetworkExists(Boolean newValue) {
            if (networkExists == newValue) {
                return false;
            }

            LogChange(TraceLevel.Info,
                        "networkExists",
                        networkExists.ToString(),
                        newValue.ToString());
            networkExists = newValue;
            return true;
        }

        internal static Boolean networkIsBeingFaked = false;

        internal static void SetNetworkIsBeingFaked(Boolean newValue) {
            if (networkIsBeingFaked == newValue) {
                return;
            }

            LogChange(TraceLevel.Info,
                        "networkIsBeingFaked",
                        networkIsBeingFaked.ToString(),
                        newValue.ToString());
            networkIsBeingFaked = newValue;
        }

        /// <summary>
        /// Starts at the enum's zero value, which need not be a named member; if it is not,
        /// ToString logs it as a number.
        /// </summary>
        internal static ConnectionType networkRadioAccessTechnology = 0;

        internal static Boolean SetNetworkRadioAccessTechnology(ConnectionType newValue) {
            if (networkRadioAccessTechnology == newValue) {
                return false;
            }

            LogChange(TraceLevel.Info,
                        "networkRadioAccessTechnology",
                        networkRadioAccessTechnology.ToString(),
                        newValue.ToString());
            networkRadioAccessTechnology = newValue;
            return true;
        }

        internal static Int32 networkCarrierId = 0;

        internal static void SetNetworkCarrierId(Int32 newValue) {
            if (networkCarrierId == newValue) {
                return;
            }

            LogChange(TraceLevel.Info,
                        "networkCarrierId",
                        networkCarrierId.ToString(),
                        newValue.ToString());
            networkCarrierId = newValue;
        }

        internal static Boolean networkRoaming = false;

        internal static Boolean SetNetworkRoaming(Boolean newValue) {
            if (networkRoaming == newValue) {
                return false;
            }

            LogChange(TraceLevel.Info,
                        "networkRoaming",
                        networkRoaming.ToString(),
                        newValue.ToString());
            networkRoaming = newValue;
            return true;
        }

        /// <summary>
        /// Starts at SwitchingNotPossible; the setter stores any NetworkSwitchingType value without
        /// checking it.
        /// </summary>
        internal static NetworkSwitchingType networkSwitchingInRoaming = NetworkSwitchingType.SwitchingNotPossible;

        internal static Boolean SetNetworkSwitchingInRoaming(NetworkSwitchingType newValue) {
            if (networkSwitchingInRoaming == newValue) {
                return false;
            }

            LogChange(TraceLevel.Info,
                        "networkSwitchingInRoaming",
                        networkSwitchingInRoaming.ToString(),
                        newValue.ToString());
            networkSwitchingInRoaming = newValue;
            return true;
        }

        /// <summary>
        /// networkSignalExists is derived from networkSignalStrength by UpdateNetworkSignalExists
        /// rather than set directly, so that update belongs after SetNetworkSignalStrength.
        /// </summary>
        internal static Int32 networkSignalStrength = 0;
        internal static Boolean networkSignalExists = false;

        internal static Boolean SetNetworkSignalStrength(Int32 newValue) {
            if (networkSignalStrength == newValue) {
                return false;
            }

			const TraceLevel logLevel = TraceLevel.Info;
            LogChange(logLevel,
                        "networkSignalStrength",
                        networkSignalStrength.ToString(),
                        newValue.ToString());
            networkSignalStrength = newValue;
            return true;
        }

        internal static void UpdateNetworkSignalExists() {
            // Only a strictly positive strength counts: 0 or a negative reading such as -5 gives
            // false.
            Boolean newValue = (networkSignalStrength > 0);
            if (networkSignalExists == newValue) {
                return;
            }

			const TraceLevel logLevel = TraceLevel.Info;
            LogChange(logLevel,
                        "networkSignalExists",
                        networkSignalExists.ToString(),
                        newValue.ToString());
            networkSignalExists = newValue;
        }

        /// <summary>
        /// The string fields start empty rather than null, and their setters compare by value with
        /// ==, so assigning an equal string returns false and logs nothing.
        /// </summary>
        internal static String networkCellId = String.Empty;

        internal static Boolean SetNetworkCellId(String newValue) {
            if (networkCellId == newValue) {
                return false;
            }

            LogChange(TraceLevel.Info,
                        "networkCellId",
                        networkCellId,
                        newValue);
            networkCellId = newValue;
            return true;
        }

        internal static String networkLac = String.Empty;

        internal static Boolean SetNetworkLac(String newValue) {
            if (networkLac == newValue) {
                return false;
            }

            LogChange(TraceLevel.Info,
                        "networkLac",
                        networkLac,
                        newValue);
            networkLac = newValue;
            return true;
        }

        internal static String networkRncId = String.Empty;

        internal static Boolean SetNetworkRncId(String newValue) {
            if (networkRncId == newValue) {
                return false;
            }

            LogChange(TraceLevel.Info,
                        "networkRncId",
                        networkRncId,
                        newValue);
            networkRncId = newValue;
            return true;
        }

        internal static Boolean connectionExists = false;
        /// <summary>
        /// connectionState is the input from which the four connection flags below are derived by
        /// their Update methods, while connectionExists is set on its own.
        /// </summary>
        internal static L1ConnectionState connectionState = 0;

        internal static void SetConnectionExists(Boolean newValue) {
            if (connectionExists == newValue) {
                return;
            }

            LogChange(TraceLevel.Info,
                        "connectionExists",
                        connectionExists.ToString(),
                        newValue.ToString());
            connectionExists = newValue;
        }

        /// <summary>
        /// Storing a new state does not refresh the derived flags. The Update methods for
        /// established, being established, being broken and active must be called afterwards.
        /// </summary>
        internal static Boolean SetConnectionState(L1ConnectionState newValue) {
            if (connectionState == newValue) {
                return false;
            }

            LogChange(TraceLevel.Info,
                        "connectionState",
                        connectionState.ToString(),
                        newValue.ToString());
            connectionState = newValue;
            return true;
        }

        internal static Boolean connectionIsEstablished = false;

        internal static Boolean UpdateConnectionIsEstablished() {
            // Disconnecting still counts as established, so during a teardown both this flag and
            // connectionIsBeingBroken are true. Connecting gives false here and true in
            // connectionIsBeingEstablished.
            Boolean newValue = (connectionState == L1ConnectionState.Connected) || (connectionState == L1ConnectionState.Disconnecting);
            if (connectionIsEstablished == newValue) {
                return false;
            }

            LogChange(TraceLevel.Info,
                        "connectionIsEstablished",
                        connectionIsEstablished.ToString(),
                        newValue.ToString());
            connectionIsEstablished = newValue;
            return true;
        }

        internal static Boolean connectionIsBeingEstablished = false;

        internal static Boolean UpdateConnectionIsBeingEstablished() {
            Boolean newValue = (connectionState == L1ConnectionState.Connecting);
            if (connectionIsBeingEstablished == newValue) {
                return false;
            }

            LogChange(TraceLevel.Info,
                        "connectionIsBeingEstablished",
                        connectionIsBeingEstablished.ToString(),
                        newValue.ToString());
            connectionIsBeingEstablished = newValue;
            return true;
        }

        internal static Boolean connectionIsBeingBroken = false;

        internal static Boolean UpdateConnectionIsBeingBroken() {
            // True only for Disconnecting, so it overlaps connectionIsEstablished during teardown
            // as noted above.
            Boolean newValue = (connectionState == L1ConnectionState.Disconnecting);
            if (connectionIsBeingBroken == newValue) {
                return false;
            }

            LogChange(TraceLevel.Info,
                        "connectionIsBeingBroken",
                        connectionIsBeingBroken.ToString(),
                        newValue.ToString());
            connectionIsBeingBroken = newValue;
            return true;
        }

        internal static Boolean connectionIsActive = false;

        internal static Boolean UpdateConnectionIsActive() {
            Boolean newValue;
            // Any of the three listed states makes the connection active. Disconnected and any
            // value outside the listed members, such as an undefined number, give false.
            switch (connectionState) {
            case L1ConnectionState.Connected:
            case L1ConnectionState.Connecting:
            case L1ConnectionState.Disconnecting:
                newValue = true;
                break;
            case L1ConnectionState.Disconnected:
            default:
                newValue = false;
                break;
            }
            if (connectionIsActive == newValue) {
                return false;
            }

            LogChange(TraceLevel.Info,
                        "connectionIsActive",
                        connectionIsActive.ToString(),
                        newValue.ToString());
            connectionIsActive = newValue;
            return true;
        }

        /// <summary>
        /// Totals taken at the start of a connection, kept as 64-bit values so large counts fit;
        /// the flag beside them is toggled separately through its own setter.
        /// </summary>
        internal static Int64 initialConnectionDataDownload = 0;
        internal static Int64 initialConnectionDataUpload = 0;
        internal static Boolean waitingForPositiveConnectionDataSample = false;

        internal static void SetInitialConnectionDataDownload(Int64 newValue) {
            if (initialConnectionDataDownload == newValue) {
                return;
            }

            LogChange(TraceLevel.Info,
                        "initialConnectionDataDownload",
                        initialConnectionDataDownload.ToString(),
                        newValue.ToString());
            initialConnectionDataDownload = newValue;
        }

        internal static void SetInitialConnectionDataUpload(Int64 newValue) {
            if (initialConnectionDataUpload == newValue) {
                return;
            }

            LogChange(TraceLevel.Info,
                        "initialConnectionDataUpload",
                        initialConnectionDataUpload.ToString(),
                        newValue.ToString());
            initialConnectionDataUpload = newValue;
        }

        internal static void SetWaitingForPositiveConnectionDataSample(Boolean newValue) {
            if (waitingForPositiveConnectionDataSample == newValue) {
                return;
            }

            LogChange(TraceLevel.Info,
                        "waitingForPositiveConnectionDataSample",
                        waitingForPositiveConnectionDataSample.ToString(),
                        newValue.ToString());
            waitingForPositiveConnectionDataSample = newValue;
        }

        internal static Int64 connectionDataDownload = 0;

        /// <summary>
        /// Returns true only when the sample differs from the stored one, so a repeated sample can
        /// be skipped by the caller.
        /// </summary>
        internal static Boolean SetConnectionDataDownload(Int64 newValue) {
            if (connectionDataDownload == newValue) {
                return false;
            }

			const TraceLevel logLevel = TraceLevel.Info;
            LogChange(logLevel,
                        "connectionDataDownload",
                        connectionDataDownload.ToString(),
                        newValue.ToString());
            connectionDataDownload = newValue;
            return true;
        }

        internal static Int64 connectionDataUpload = 0;

        internal static Boolean SetConnectionDataUpload(Int64 newValue) {
            if (connectionDataUpload == newValue) {
                return false;
            }

			const TraceLevel logLevel = TraceLevel.Info;
            LogChange(logLevel,
                        "connectionDataUpload",
                        connectionDataUpload.ToString(),
                        newValue.ToString());
            connectionDataUpload = newValue;
            return true;
        }

        /// <summary>
        /// These permission flags start true and startingQanIsAllowed starts false. This matches
        /// what their Update methods compute from the initial inputs, with connectionIsActive,
        /// operatorSelectionModeIsAutomatic and networkExists all false, so the stored flags agree
        /// with those inputs before any update runs.
        /// </summary>
        internal static Boolean queryingAvailableNetworksIsAllowed = true;

        internal static Boolean UpdateQueryingAvailableNetworksIsAllowed() {
            // Reads connectionIsActive, so UpdateConnectionIsActive must run first or this derives
            // from a stale value; the same holds for the three updaters below.
            Boolean newValue = !connectionIsActive;
            if (queryingAvailableNetworksIsAllowed == newValue) {
                return false;
            }

			const TraceLevel logLevel = TraceLevel.Info;
            LogChange(logLevel,
                        "queryingAvailableNetworksIsAllowed",
                        queryingAvailableNetworksIsAllowed.ToString(),
                        newValue.ToString());
            queryingAvailableNetworksIsAllowed = newValue;
            return true;
        }

        internal static Boolean selectingOperatorManuallyIsAllowed = true;

        internal static Boolean UpdateSelectingOperatorManuallyIsAllowed() {
            // Manual selection depends only on the connection: an active connection blocks it
            // whatever the selection mode.
            Boolean newValue = !connectionIsActive;
            if (selectingOperatorManuallyIsAllowed == newValue) {
                return false;
            }

			const TraceLevel logLevel = TraceLevel.Info;
            LogChange(logLevel,
                        "selectingOperatorManuallyIsAllowed",
                        selectingOperatorManuallyIsAllowed.ToString(),
                        newValue.ToString());
            selectingOperatorManuallyIsAllowed = newValue;
            return true;
        }

        internal static Boolean selectingOperatorAutomaticallyIsAllowed = true;

        internal static Boolean UpdateSelectingOperatorAutomaticallyIsAllowed() {
            // Both conditions must hold. With automatic mode already on and no active connection
            // the result is false, and it is also false in manual mode while a connection is
            // active.
            Boolean newValue = !operatorSelectionModeIsAutomatic && !connectionIsActive;
            if (selectingOperatorAutomaticallyIsAllowed == newValue) {
                return false;
            }

			const TraceLevel logLevel = TraceLevel.Info;
            LogChange(logLevel,
                        "selectingOperatorAutomaticallyIsAllowed",
                        selectingOperatorAutomaticallyIsAllowed.ToString(),
                        newValue.ToString());
            selectingOperatorAutomaticallyIsAllowed = newValue;
            return true;
        }

        internal static Boolean settingCurrentRatPreferenceIsAllowed = true;

        internal static Boolean UpdateSettingCurrentRatPreferenceIsAllowed() {
            // Follows connectionIsActive the same way as the querying permission, so the two
            // always agree after both updates run.
            Boolean newValue = !connectionIsActive;
            if (settingCurrentRatPreferenceIsAllowed == newValue) {
                return false;
            }

			const TraceLevel logLevel = TraceLevel.Info;
            LogChange(logLevel,
                        "settingCurrentRatPreferenceIsAllowed",
                        settingCurrentRatPreferenceIsAllowed.ToString(),
                        newValue.ToString());
            settingCurrentRatPreferenceIsAllowed = newValue;
            return true;
        }

        internal static Boolean startingQanIsAllowed = false;

        internal static Boolean UpdateStartingQanIsAllowed() {
            // Reads the flag written by UpdateQueryingAvailableNetworksIsAllowed, so that update
            // must run before this one. With networkExists false the result is false whatever the
            // connection state.
            Boolean newValue = networkExists && queryingAvailableNetworksIsAllowed;
            if (startingQanIsAllowed == newValue) {
                return false;
            }

			const TraceLevel logLevel = TraceLevel.Info;
            LogChange(logLevel,
                        "startingQanIsAllowed",
                        startingQanIsAllowed.ToString(),
                        newValue.ToString());
            startingQanIsAllowed = newValue;
            return true;
        }

    #endregion internal/debugging variables ========================================

    }//class NetworkAndConnectionCoreVariables

    //=====================================================================================
    internal class MobileSimPinOptions: IL2MobileSimPinOptions {
    //=====================================================================================

        public Boolean SavingPinIsAllowed { get; internal set; }
        public Boolean PinIsSaved { get; internal set; }

        public Boolean ChangingPinIsAllowed { get; internal set; }
        public Boolean TogglingPinIsAllowed { get; internal set; }
        public Boolean PinIsEnabled { get; internal set; }

        /// <summary>
        /// Every flag starts false. The getters are public and the setters internal, so these
        /// options are changed from within this assembly.
        /// </summary>
        internal MobileSimPinOptions() {
            SavingPinIsAllowed = false;
            PinIsSaved = false;
            ChangingPinIsAllowed = false;
            TogglingPinIsAllowed = false;
            PinIsEnabled = false;
        }

    }//class MobileSimPinOptions

}//namespace Galrotro.Core.Internals.MobileCore
