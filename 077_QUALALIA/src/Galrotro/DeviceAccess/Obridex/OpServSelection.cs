using System;
using System.Diagnostics;
using QUALALIA.ConnectionServices.InterfaceWrapper.WwanWrapper;
using Galrotro.LogEngine;
using Galrotro.Data;

namespace Galrotro.DeviceAccess.Obridex
{
    /// <summary>
    /// RTEN090200646 - V2.1.3 - EV#15084: PLMN structure (operator) and access tech (service) selection.
    /// </summary>
    internal class OpServSelection
    {
        /// <summary>
        /// Bit set of the preferences the card reports as supported. It is read once from the card
        /// and kept until Invalidate clears it.
        /// </summary>
        private ServiceFeatures supportedPrefs;
        private bool supportedPrefsValid;
        /// <summary>
        /// Last known card preference. When currentPrefValid is false, the next update reads it
        /// again from MWan.
        /// </summary>
        private ServiceFeatures currentPref;
        private bool currentPrefValid;
        /// <summary>
        /// Preference last asked for by SetServSelPref, after any fallback to a supported one. 0
        /// means none, and UseChosenServSelPref then does nothing.
        /// </summary>
        private ServiceFeatures chosenPref;

        private OperatorSelection operatorSelectionMode;
        private bool operatorSelectionModeValid;
        private OpInfoAct selectedAccessTech;
        /// <summary>
        /// Operator and access tech of the last successful manual selection. They are 0 and
        /// NOT_AVAILABLE whenever these are unknown.
        /// </summary>
        private int selectedOperator;

        private static MWan MWan
        {
            get { return ObraTo.MWan; }
        }

        private static Logger LG
        {
            get { return ObraTo.logger; }
        }

        /// <summary>
        /// RTEN090200646 - V2.1.3 - EV#15084: PLMN structure (operator) and access tech (service) selection.
        /// </summary>
        internal OpServSelection()
        {
            // Every cached value starts out unknown, so the first use reads from the card.
            Invalidate();
        }

        /// <summary>
        /// RTEN090200646 - V2.1.3 - EV#15084: PLMN structure (operator) and access tech (service) selection.
        /// </summary>
        internal void Invalidate()
        {
            LG.Log(TraceLevel.Verbose, "OpServSelection:Invalidate");
            // Clears every cache, so each value is fetched again from MWan on its next use.
            supportedPrefs = 0;
            currentPref = 0;
            supportedPrefsValid = currentPrefValid = false;

            chosenPref = 0;

            operatorSelectionModeValid = false;
            selectedAccessTech = OpInfoAct.NOT_AVAILABLE;
            selectedOperator = 0;
        }

        /// <summary>
        /// RTEN090200646 - V2.1.3 - EV#15084: PLMN structure (operator) and access tech (service) selection.
        /// </summary>
        private void UpdSuppAndCurrServSelPrefs()
        {
            // The first read fetches the supported set and the current preference in one call.
            // After that only the current one is re-read, since the supported set stays valid
            // until Invalidate.
            if (!supportedPrefsValid)
            {
                currentPref = ((MWanImplementation)MWan).GetServiceSelection(out supportedPrefs);
                currentPrefValid = supportedPrefsValid = true;
                LG.Log(TraceLevel.Verbose, "MWan.GetServiceSelection returns ({0:X}, {1:X}).", currentPref, supportedPrefs);
                return;
            }
            if (!currentPrefValid)
            {
                currentPref = MWan.ServiceSelection;
                currentPrefValid = true;
                LG.Log(TraceLevel.Verbose, "MWan.ServiceSelection returns ({0:X}).", currentPref);
            }
        }

        /// <summary>
        /// RTEN090200646 - V2.1.3 - EV#15084: PLMN structure (operator) and access tech (service) selection.
        /// </summary>
        private void UpdOpSelMode()
        {
            if (!operatorSelectionModeValid)
            {
                operatorSelectionMode = MWan.OperatorSelectionMode;
                operatorSelectionModeValid = true;
                // Reading the mode fresh discards the remembered operator, which can no longer be
                // matched against the card.
                selectedOperator = 0;
                selectedAccessTech = OpInfoAct.NOT_AVAILABLE;
            }
        }

        /// <summary>
        /// RTEN090200646 - V2.1.3 - EV#15084: PLMN structure (operator) and access tech (service) selection.
        /// </summary>
        private static ServiceFeatures ConvGuiPref(PreferredWanConnection pref)
        {
            // Unknown values map to 0, which matches no supported bit, so SetServSelPref then
            // falls back to the best supported preference.
            switch (pref)
            {
                case PreferredWanConnection.Auto:
                    return ServiceFeatures.Auto;
                case PreferredWanConnection.UMTSPreferred:
                    return ServiceFeatures.PrefUmts;
                case PreferredWanConnection.UMTSOnly:
                    return ServiceFeatures.OnlyUmts;
                case PreferredWanConnection.GPRSPreferred:
                    return ServiceFeatures.PrefGsm;
                case PreferredWanConnection.GPRSOnly:
                    return ServiceFeatures.OnlyGsm;
                default:
                    return 0;
            }
        }

        /// <summary>
        /// RTEN090200646 - V2.1.3 - EV#15084: PLMN structure (operator) and access tech (service) selection.
        /// </summary>
        private static PreferredWanConnection ConvPctelPrefs(ServiceFeatures prefSet)
        {
            // Builds a flag set with one flag per supported bit. An empty set gives NotSet.
            PreferredWanConnection result = PreferredWanConnection.NotSet;

            if (prefSet != 0)
            {
                if ((prefSet & ServiceFeatures.Auto) != 0)
                    result |= PreferredWanConnection.Auto;
                if ((prefSet & ServiceFeatures.PrefGsm) != 0)
                    result |= PreferredWanConnection.GPRSPreferred;
                if ((prefSet & ServiceFeatures.PrefUmts) != 0)
                    result |= PreferredWanConnection.UMTSPreferred;
                if ((prefSet & ServiceFeatures.OnlyGsm) != 0)
                    result |= PreferredWanConnection.GPRSOnly;
                if ((prefSet & ServiceFeatures.OnlyUmts) != 0)
                    result |= PreferredWanConnection.UMTSOnly;
            }
            return result;
        }

        /// <summary>
        /// Picks one preference in the fixed order Auto, OnlyUmts, OnlyGsm, PrefUmts, PrefGsm. For
        /// example, PrefGsm|PrefUmts gives PrefUmts. Returns 0 when nothing is supported.
        /// </summary>
        private static ServiceFeatures BestSuppPref(ServiceFeatures suppPrefs)
        {
            if ((suppPrefs & ServiceFeatures.Auto) != 0)
                return ServiceFeatures.Auto;
            if ((suppPrefs & ServiceFeatures.OnlyUmts) != 0)
                return ServiceFeatures.OnlyUmts;
            if ((suppPrefs & ServiceFeatures.OnlyGsm) != 0)
                return ServiceFeatures.OnlyGsm;
            if ((suppPrefs & ServiceFeatures.PrefUmts) != 0)
                return ServiceFeatures.PrefUmts;
            if ((suppPrefs & ServiceFeatures.PrefGsm) != 0)
                return ServiceFeatures.PrefGsm;
            return 0;
        }

        /// <summary>
        /// Auto counts as UMTS. Any value that is not a single known flag, such as a combination,
        /// gives ANY.
        /// </summary>
        private static ServiceType PreferredServiceType(ServiceFeatures pref)
        {
            switch (pref)
            {
                case ServiceFeatures.None:
                    return ServiceType.NONE;
                case ServiceFeatures.Auto:
                case ServiceFeatures.PrefUmts:
                case ServiceFeatures.OnlyUmts:
                    return ServiceType.UMTS;
                case ServiceFeatures.PrefGsm:
                case ServiceFeatures.OnlyGsm:
                    return ServiceType.GSM;
                default: // Covers remaining cases.
                    return ServiceType.ANY;
            }
        }

        /// <summary>
        /// RTEN090200646 - V2.1.3 - EV#15084: PLMN structure (operator) and access tech (service) selection.
        /// </summary>
        internal PreferredWanConnection GetSuppServSelPrefs()
        {
            UpdSuppAndCurrServSelPrefs();
            return ConvPctelPrefs(supportedPrefs);
        }

        /// <summary>
        /// EV#15084: PLMN structure (operator) and access tech (service) selection.
        /// RTEN090601264 - V3.0.0 - EV#17033: Service preferences not set when no card inserted.
        /// RTEN090601264 - V3.0.0 - sets dataStorePref to the best supported preference if the wanted one is not supported.
        /// </summary>
        internal bool SetServSelPref(ref PreferredWanConnection dataStorePref)
        {
            var pref = ConvGuiPref(dataStorePref);
            var prefChanged = false;

            // EV#17033 - V3.0.0 - The card may not be supportive
            UpdSuppAndCurrServSelPrefs();
            // If the card supports nothing, pref becomes 0 and dataStorePref becomes NotSet;
            // nothing is written and true is returned.
            if ((pref & supportedPrefs) == 0) // The desired preference is not supported
            {
                // Take the best supported one.
                pref = BestSuppPref(supportedPrefs);
                prefChanged = true;
                // RTEN090601264 - sets dataStorePref to the best supported preference if the wanted one is not supported.
                dataStorePref = ConvPctelPrefs(pref);
            }

            // Kept even when 0, so UseChosenServSelPref reapplies exactly this choice after
            // automatic operator selection.
            chosenPref = pref;

            if (pref != 0)
            {
                LG.Log(TraceLevel.Info, "Set Service selection on card as {0}", pref );
                // Writes only when the value differs. On failure the cached value is marked
                // unknown, so the next update re-reads the card.
                if (pref != currentPref)
                {
                    MWan.ServiceSelection = pref;
                    if (!MWan.PropertySetSuccessfully)
                    {
                        currentPrefValid = false;
                        LG.Log(TraceLevel.Error, "Could not set service selection preference.");
                    }
                    else
                    {
                        currentPref = pref;
                    }
                }
            }
            return prefChanged;
        }

        /// <summary>
        /// RTEN090200646 - V2.1.3 - EV#15084: PLMN structure (operator) and access tech (service) selection.
        /// </summary>
        internal void UseChosenServSelPref()
        {
            // 0 means nothing was chosen or nothing is supported, so the card is left as it is.
            if (chosenPref == 0)
                return;

            UpdSuppAndCurrServSelPrefs();
            if (currentPref != chosenPref)
            {
                MWan.ServiceSelection = chosenPref;
                if (!MWan.PropertySetSuccessfully)
                {
                    currentPrefValid = false;
                    LG.Log(TraceLevel.Error, "Could not set service selection preference.");
                }
                else
                {
                    currentPref = chosenPref;
                }
            }
        }

        /// <summary>
        /// RTEN090200646 - V2.1.3 - EV#15084: PLMN structure (operator) and access tech (service) selection.
        /// </summary>
        internal static ServiceType PreferredService(PreferredWanConnection dataStorePref)
        {
            var pref = ConvGuiPref(dataStorePref);
            return PreferredServiceType(pref);
        }

        /// <summary>
        /// Maps only the GSM and UTRAN families. NOT_AVAILABLE and any other value throw, so
        /// callers test for NOT_AVAILABLE first.
        /// </summary>
        private static ServiceFeatures PrefMatchingAccTech(OpInfoAct accessTech)
        {
            switch (accessTech)
            {
                case OpInfoAct.GSM:
                case OpInfoAct.GSM_Compact:
                case OpInfoAct.GSM_EGPRS:
                    return ServiceFeatures.PrefGsm;
                case OpInfoAct.UTRAN:
                case OpInfoAct.UTRAN_HSDPA:
                case OpInfoAct.UTRAN_HSUPA:
                case OpInfoAct.UTRAN_HSDPAandHSUPA:
                    return ServiceFeatures.PrefUmts;
                default:
                    throw new ArgumentException();
            }
        }

        /// <summary>
        /// Returns false when the card reports an Invalid selection mode. With NOT_AVAILABLE the
        /// access tech is left to the card. With changePref set, plain GSM or UTRAN also set the
        /// matching preferred type if it is supported.
        /// </summary>
        internal bool SelectOperatorManually(int operatorId, OpInfoAct accessTech, bool changePref)
        {
            LG.Log(TraceLevel.Verbose, "SelectOperatorManually(operatorId={0}, accessTech={1}, changePref={2})", operatorId, accessTech, changePref);

            UpdOpSelMode();
            if (operatorSelectionMode == OperatorSelection.Invalid)
                return false;
            // The card call is skipped when already manual on this operator, and either no access
            // tech is given or the same one is kept with a preference that still matches it.
            if (operatorSelectionMode == OperatorSelection.Manual && selectedOperator == operatorId)
            {       // Maybe nothing to be done
                if (accessTech == OpInfoAct.NOT_AVAILABLE || selectedAccessTech == accessTech)
                {   // PRS stays unchanged
                    if (accessTech == OpInfoAct.NOT_AVAILABLE)
                        return true;
                    UpdSuppAndCurrServSelPrefs();       // Let's check if pref could change
                    if (currentPref == PrefMatchingAccTech(selectedAccessTech))
                        return true;        // Pref unchanged, too, nothing to be done
                }
            }
            bool ok = ((MWanImplementation)MWan).SelectOperator(operatorId, accessTech);
            // Success is judged by the mode read back, not only by the call result.
            operatorSelectionMode = MWan.OperatorSelectionMode;
            if (operatorSelectionMode != OperatorSelection.Manual)
                ok = false;
            // If a failure leaves the card in manual mode, operator 0 is selected, which asks for
            // automatic selection as in SelectOperatorAutomatically.
            if ((!ok) && operatorSelectionMode == OperatorSelection.Manual)       // Possibly no card?
            {
                ((MWanImplementation)MWan).SelectOperator(0);
                operatorSelectionMode = MWan.OperatorSelectionMode;
            }
            if (ok)
            {
                selectedOperator = operatorId;
                selectedAccessTech = accessTech;
            }
            else
            {
                LG.Log(TraceLevel.Error, "Manual operator selection failed.");
                selectedOperator = 0;
                selectedAccessTech = OpInfoAct.NOT_AVAILABLE;
            }
            // Selecting with an access tech can change the card preference, so a cached value that
            // does not match is no longer trusted. After a failure it is never trusted.
            if (accessTech != OpInfoAct.NOT_AVAILABLE && currentPrefValid     // Invalidate prs if
                    && currentPref != PrefMatchingAccTech(accessTech))              // changed and needed
                currentPrefValid = false;       // PRS in MWan now unknown (is the changed one)
            if (!ok)
                currentPrefValid = false;       // PRS in MWan now unknown (selection fails)
            if (accessTech != OpInfoAct.NOT_AVAILABLE && ok)                   // Must change PRS
            {
                if (changePref)
                {
                    // Re-reads the preference if it was just invalidated above.
                    UpdSuppAndCurrServSelPrefs();       // More details to see if okay needed
                    // Only the exact GSM and UTRAN values change the preference; EGPRS, HSDPA and
                    // the other variants leave it as it is.
                    if (accessTech == OpInfoAct.GSM && currentPref != ServiceFeatures.PrefGsm
                            && (supportedPrefs & ServiceFeatures.PrefGsm) != 0)
                    {
                        MWan.ServiceSelection = ServiceFeatures.PrefGsm;
                        // The cache is updated before the result is checked, and the valid flag is
                        // cleared on failure so the value is re-read.
                        currentPref = ServiceFeatures.PrefGsm;
                        if (!MWan.PropertySetSuccessfully)
                            currentPrefValid = false;   // PRS in MWan now unknown (selection fails)
                    }
                    if (accessTech == OpInfoAct.UTRAN
                            && currentPref != ServiceFeatures.PrefUmts
                            && (supportedPrefs & ServiceFeatures.PrefUmts) != 0)
                    {
                        MWan.ServiceSelection = ServiceFeatures.PrefUmts;
                        currentPref = ServiceFeatures.PrefUmts;
                        if (!MWan.PropertySetSuccessfully)
                            currentPrefValid = false;   // PRS in MWan now unknown (selection fails)
                    }
                }
            }
            return ok;
        }

        /// <summary>
        /// RTEN090200646 - V2.1.3 - EV#15084: PLMN structure (operator) and access tech (service) selection.
        /// </summary>
        internal bool SelectOperatorAutomatically()
        {
            LG.Log(TraceLevel.Verbose, "SelectOperatorAutomatically()");
            UpdOpSelMode();
            // An Invalid mode counts as success, as does already being automatic.
            if (operatorSelectionMode == OperatorSelection.Invalid || operatorSelectionMode == OperatorSelection.Automatic)
                return true;        // Maybe nothing to be done
            bool ok = ((MWanImplementation)MWan).SelectOperator(0);
            operatorSelectionMode = MWan.OperatorSelectionMode;
            if (operatorSelectionMode != OperatorSelection.Automatic)
                ok = false;
            if (!ok)
            {
                LG.Log(TraceLevel.Error, "Manual operator selection failed.");
                selectedOperator = 0;
                selectedAccessTech = OpInfoAct.NOT_AVAILABLE;
            }
            // Reapplied even when the switch failed, since a manual selection may have changed the
            // card preference.
            UseChosenServSelPref();
            return ok;
        }

        /// <summary>
        /// RTEN090200646 - V2.1.3 - EV#15084: PLMN structure (operator) and access tech (service) selection.
        /// </summary>
        internal bool OnManualOperatorSelection
        {
            get
            {
                // Reads the mode from the card only when no valid cached value exists.
                UpdOpSelMode();
                return operatorSelectionMode == OperatorSelection.Manual;
            }
        }
    }
}
