/*
 * Caches the card's service-selection preferences and operator-selection mode, fetching each from
 * MWan only when its validity flag is false, and writes changes back through MWan properties.
 * Conversion helpers translate between data-store PreferredWanConnection values and the card's
 * ServiceFeatures flags. SetServSelPref records a chosen preference that
 * SelectOperatorAutomatically later reapplies through UseChosenServSelPref. SelectOperatorManually
 * remembers the last successful operator and access technology so it can skip redundant device
 * calls. A failed write clears the matching validity flag so the next update re-reads the real
 * value, and Invalidate forces every value to be re-read.
 */
using System;
using QUALALIA.ConnectionServices.InterfaceWrapper.WwanWrapper;
using Galrotro.LogEngine;
using System.Diagnostics;
using Galrotro.Data;

namespace QUALALIA.ConnectionServices
{
    internal class OpServSelection
    {
        /// <summary>
        /// Bitmask of the preferences the card supports; it is read together with currentPref in
        /// one device call and then kept until Invalidate.
        /// </summary>
        ServiceFeatures supportedPrefs;
        bool supportedPrefsValid;

        /// <summary>
        /// Last known card preference; it is marked invalid after a failed write or an operator
        /// change that may alter it, and is then re-read on its own.
        /// </summary>
        ServiceFeatures currentPref;
        bool currentPrefValid;

        /// <summary>
        /// Preference stored by the last SetServSelPref call, possibly substituted; Unknown means
        /// UseChosenServSelPref has nothing to apply.
        /// </summary>
        ServiceFeatures chosenPref;

        OperatorSelection operatorSelectionMode;
        bool operatorSelectionModeValid;

        /// <summary>
        /// Operator and access technology of the last successful manual selection; 0 and
        /// (OpInfoAct)(-1) mean none, and -1 also means no specific technology was requested.
        /// </summary>
        OpInfoAct selectedAccessTech;
        int selectedOperator;

        static MWan MWan { get { return ObraTo.MWan; } }
        static Logger LG { get { return ObraTo.logger; } }

        /// <summary>
        /// Initialize everything to invalid.
        /// </summary>
        internal OpServSelection()
        {
            Invalidate();
        }

        /// <summary>
        /// Invalidates everything and resets operator ID and AccessTech.
        /// </summary>
        internal void Invalidate()
        {
            LG.Log(TraceLevel.Verbose, "OpServSelection:Invalidate");
            supportedPrefs = 0;
            currentPref = 0;
            supportedPrefsValid = currentPrefValid = false;
            chosenPref = 0;
            // The mode value itself is left as is; clearing the flag makes UpdOpSelMode re-read it
            // and reset the remembered selection.
            operatorSelectionModeValid = false;
            selectedAccessTech = (OpInfoAct)(-1);
            selectedOperator = 0;
        }

        private void UpdSuppAndCurrServSelPrefs()
        {
            if (!supportedPrefsValid)
            {
                // One GetServiceSelection call returns the current preference and fills the
                // supported set through the out parameter, so both become valid together; the cast
                // throws if MWan is not an MWanImplementation.
                currentPref = ((MWanImplementation)MWan).GetServiceSelection(out supportedPrefs);
                currentPrefValid = supportedPrefsValid = true;
                LG.Log(TraceLevel.Verbose, "MWan.GetServiceSelection returns ({0:X}, {1:X}).", currentPref, supportedPrefs);
                return;
            }

            if (!currentPrefValid)
            {
                // Only the current preference is refreshed here; the supported set stays cached.
                currentPref = MWan.ServiceSelection;
                currentPrefValid = true;
                LG.Log(TraceLevel.Verbose, "MWan.ServiceSelection returns ({0:X}).", currentPref);
            }
        }

        private void UpdOpSelMode()
        {
            if (!operatorSelectionModeValid)
            {
                operatorSelectionMode = MWan.OperatorSelectionMode;
                operatorSelectionModeValid = true;
                // A freshly read mode says nothing about which operator was picked, so the
                // remembered manual selection is cleared and the next SelectOperatorManually
                // cannot short-circuit.
                selectedOperator = 0;
                selectedAccessTech = (OpInfoAct)(-1);
            }
        }

        private static ServiceFeatures ConvGuiPref(PreferredWanConnection pref)
        {
            // Matches exact values only, so none or a combination of flags maps to Unknown.
            switch (pref)
            {
                case PreferredWanConnection.CDMA2000:
                    return ServiceFeatures.WAN_HDR;

                case PreferredWanConnection.GPRS:
                    return ServiceFeatures.WAN_GPRS;

                case PreferredWanConnection.UMTS:
                    return ServiceFeatures.WAN_UMTS;

                case PreferredWanConnection.GSM:
                    return ServiceFeatures.WAN_GSM;

                case PreferredWanConnection.CDMA1X:
                    return ServiceFeatures.WAN_1xRTT;

                default:    //PreferredWanConnection.none intentionally not covered.
                    return ServiceFeatures.Unknown;
            }
        }

        /// <summary>
        /// Tests each card flag separately; for example, WAN_GSM|WAN_UMTS becomes GSM|UMTS,
        /// unlisted bits are ignored, and Unknown gives none.
        /// </summary>
        private static PreferredWanConnection ConvPctelPrefs(ServiceFeatures prefSet)
        {
            PreferredWanConnection ret = PreferredWanConnection.none;

            if (prefSet != ServiceFeatures.Unknown)
            {
                if ((prefSet & ServiceFeatures.WAN_GSM) != ServiceFeatures.Unknown)
                    ret |= PreferredWanConnection.GSM;

                if ((prefSet & ServiceFeatures.WAN_GPRS) != ServiceFeatures.Unknown)
                    ret |= PreferredWanConnection.GPRS;

                if ((prefSet & ServiceFeatures.WAN_UMTS) != ServiceFeatures.Unknown)
                    ret |= PreferredWanConnection.UMTS;

                if ((prefSet & ServiceFeatures.WAN_1xRTT) != ServiceFeatures.Unknown)
                    ret |= PreferredWanConnection.CDMA1X;

                if ((prefSet & ServiceFeatures.WAN_HDR) != ServiceFeatures.Unknown)
                    ret |= PreferredWanConnection.CDMA2000;
            }

            return ret;
        }

        /// <summary>
        /// Picks one supported flag by the fixed priority GSM, HDR, 1xRTT, UMTS, GPRS: a set of
        /// GPRS|UMTS gives WAN_UMTS, and a set with none of these gives Unknown.
        /// </summary>
        private static ServiceFeatures BestSuppPref(ServiceFeatures suppPrefs)
        {
            if ((suppPrefs & ServiceFeatures.WAN_GSM) != 0)
                return ServiceFeatures.WAN_GSM;

            if ((suppPrefs & ServiceFeatures.WAN_HDR) != 0)
                return ServiceFeatures.WAN_HDR;

            if ((suppPrefs & ServiceFeatures.WAN_1xRTT) != 0)
                return ServiceFeatures.WAN_1xRTT;

            if ((suppPrefs & ServiceFeatures.WAN_UMTS) != 0)
                return ServiceFeatures.WAN_UMTS;

            if ((suppPrefs & ServiceFeatures.WAN_GPRS) != 0)
                return ServiceFeatures.WAN_GPRS;

            return ServiceFeatures.Unknown;
        }

        private static ServiceType PreferredServiceType(ServiceFeatures pref)
        {
            switch (pref)
            {
                // Unknown maps to WAN_Selection, 1xRTT to WAN_GPRS and HDR to WAN_WCDMA; any
                // unlisted value falls back to WAN_GSM.
                case ServiceFeatures.Unknown: return ServiceType.WAN_Selection;
                case ServiceFeatures.WAN_GSM: return ServiceType.WAN_GSM;
                case ServiceFeatures.WAN_GPRS: return ServiceType.WAN_GPRS;
                case ServiceFeatures.WAN_UMTS: return ServiceType.WAN_WCDMA;
                case ServiceFeatures.WAN_1xRTT: return ServiceType.WAN_GPRS;
                case ServiceFeatures.WAN_HDR: return ServiceType.WAN_WCDMA;
                default: return ServiceType.WAN_GSM;
            }
        }

        internal PreferredWanConnection GetSuppServSelPrefs()
        {
            // The first call queries the card; later calls use the cached supported set until
            // Invalidate.
            UpdSuppAndCurrServSelPrefs();
            return ConvPctelPrefs(supportedPrefs);
        }

        /// <summary>   Sets the service selection. </summary>
        /// <param name="dataStorePref">[in,out]    If non-null, the data store preference. </param>
        /// <returns>   true if it succeeds, false if it fails. </returns>
        internal bool SetServSelPref(ref PreferredWanConnection dataStorePref)
        {
            // Returns true only when the requested value was replaced and dataStorePref rewritten,
            // not when the card write succeeded.
            ServiceFeatures req = ConvGuiPref(dataStorePref);
            bool ret = false;

            UpdSuppAndCurrServSelPrefs();

            // Example: a request for UMTS with supported GSM|GPRS gives an empty mask, so
            // BestSuppPref yields WAN_GSM, dataStorePref becomes GSM and true is returned. A
            // request of none always takes this branch.
            if ((req & supportedPrefs) == ServiceFeatures.Unknown)
            {
                req = BestSuppPref(supportedPrefs);
                ret = true;
                dataStorePref = ConvPctelPrefs(req);
            }

            // Recorded even when it is Unknown, which disables UseChosenServSelPref; with no
            // supported preference, the card is left untouched.
            chosenPref = req;

            if (req != ServiceFeatures.Unknown)
            {
                LG.Log(TraceLevel.Info, "Set Service selection on card as {0}", req);

                // The card is written only when the cached current value differs; on failure the
                // cache is marked invalid, so the next update re-reads it.
                if (req != currentPref)
                {
                    MWan.ServiceSelection = req;
                    if (!MWan.PropertySetSuccessfully)
                    {
                        currentPrefValid = false;
                        LG.Log(TraceLevel.Error, "Could not set service selection preference.");
                    }
                    else
                    {
                        currentPref = req;
                    }
                }
            }
            return ret;
        }

        /// <summary>   Select the chosen preference, if there is one.
        ///             Only really useful in combination with SelectOperatorAutomatically().
        ///  </summary>
        internal void UseChosenServSelPref()
        {
            // Does nothing until SetServSelPref has recorded a known preference.
            if (chosenPref == ServiceFeatures.Unknown)
                return;

            UpdSuppAndCurrServSelPrefs();

            // Compares against the refreshed current value, writes, and keeps the cache only if
            // the property set succeeded.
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

        internal static ServiceType PreferredService(PreferredWanConnection dataStorePref)
        {
            ServiceFeatures feat = ConvGuiPref(dataStorePref);
            return PreferredServiceType(feat);
        }

        /// <summary>
        /// Gives the card preference expected for an access technology; the (OpInfoAct)(-1)
        /// sentinel and any unlisted technology throw ArgumentException, so callers check for -1
        /// first.
        /// </summary>
        private static ServiceFeatures PrefMatchingAccTech(OpInfoAct accessTech)
        {
            switch (accessTech)
            {
                case OpInfoAct.GSM:
                case OpInfoAct.IS95:
                case OpInfoAct.IS95_IS2000:
                    return ServiceFeatures.WAN_GPRS;

                case OpInfoAct.GPRS:
                case OpInfoAct.WCDMA:
                case OpInfoAct.IS2000:
                case OpInfoAct.IS2000_Only:
                    return ServiceFeatures.WAN_UMTS;

                default:
                    throw new ArgumentException();
            }
        }

        internal bool SelectOperatorManually(int operatorId, OpInfoAct accessTech, bool changePref)
        {
            bool ret;

            LG.Log(TraceLevel.Verbose, "SelectOperatorManually(operatorId={0}, accessTech={1}, changePref={2})", operatorId, accessTech, changePref);

            UpdOpSelMode();

            if (operatorSelectionMode == OperatorSelection.Unavailable)
                return false;

            // Already manual on the same operator: with no technology requested that is enough,
            // but otherwise the card's current preference must also match PrefMatchingAccTech, or
            // the selection is redone.
            if (operatorSelectionMode == OperatorSelection.Manual && selectedOperator == operatorId
                && (accessTech == (OpInfoAct)(-1) || selectedAccessTech == accessTech))
            {
                //Ok, this op sel is already fine
                if (accessTech == (OpInfoAct)(-1))
                    return true;

                UpdSuppAndCurrServSelPrefs();
                if (currentPref == PrefMatchingAccTech(selectedAccessTech))
                    return true;
            }

            // Success needs both the call result and a re-read mode of Manual.
            ret = ((MWanImplementation)MWan).SelectOperator(operatorId, accessTech);
            operatorSelectionMode = MWan.OperatorSelectionMode;

            if (operatorSelectionMode != OperatorSelection.Manual)
                ret = false;

            // If the card ended up manual after a failed selection, operator 0 is requested to
            // return to automatic, and the mode is re-read.
            if (!ret && operatorSelectionMode == OperatorSelection.Manual)
            {
                //this shouldn't happen; try to revert back to automatic op. selection
                ((MWanImplementation)MWan).SelectOperator(0);
                operatorSelectionMode = MWan.OperatorSelectionMode;
            }

            if (ret)
            {
                selectedOperator = operatorId;
                selectedAccessTech = accessTech;
            }
            else
            {
                LG.Log(TraceLevel.Error, "Manual operator selection failed.");
                selectedOperator = 0;
                selectedAccessTech = (OpInfoAct)(-1);
            }

            // Check the preferences are set appropriately
            if (accessTech != (OpInfoAct)(-1) && currentPrefValid && currentPref != PrefMatchingAccTech(accessTech))
                currentPrefValid = false;

            if (!ret)
                currentPrefValid = false;

            // And then set the access tech if need be
            if (accessTech != (OpInfoAct)(-1) && ret && changePref)
            {
                UpdSuppAndCurrServSelPrefs();

                if (accessTech == OpInfoAct.GSM && (currentPref != ServiceFeatures.WAN_GPRS) && ((supportedPrefs & ServiceFeatures.WAN_GPRS) != 0))
                {
                    MWan.ServiceSelection = ServiceFeatures.WAN_GPRS;
                    currentPref = ServiceFeatures.WAN_GPRS;
                    if (!MWan.PropertySetSuccessfully) currentPrefValid = false;
                }

                if (accessTech == OpInfoAct.GPRS && (currentPref != ServiceFeatures.WAN_UMTS) && ((supportedPrefs & ServiceFeatures.WAN_UMTS) != 0))
                {
                    MWan.ServiceSelection = ServiceFeatures.WAN_UMTS;
                    currentPref = ServiceFeatures.WAN_UMTS;
                    if (!MWan.PropertySetSuccessfully) currentPrefValid = false;
                }
            }
            return ret;
        }

        /// <summary>
        /// Selects an operator automatically.  Also calls UseChosenServSelPref(), if there's a preference in place.
        /// </summary>
        /// <returns>True if selecting an operator automatically successful.</returns>
        internal bool SelectOperatorAutomatically()
        {
            LG.Log(TraceLevel.Verbose, "SelectOperatorAutomatically()");

            UpdOpSelMode();

            // Already automatic or unavailable counts as success, and on that path the chosen
            // preference is not reapplied.
            if (operatorSelectionMode == OperatorSelection.Unavailable ||      //unexpected, but who cares
                operatorSelectionMode == OperatorSelection.Automatic)         //nothing to do
                return true;

            // Operator 0 requests automatic selection; success also requires the re-read mode to
            // be Automatic.
            bool ret = ((MWanImplementation)MWan).SelectOperator(0);
            operatorSelectionMode = MWan.OperatorSelectionMode;

            if (operatorSelectionMode != OperatorSelection.Automatic)
                ret = false;

            if (!ret)
            {
                LG.Log(TraceLevel.Error, "Manual operator selection failed.");
                selectedOperator = 0;
                selectedAccessTech = (OpInfoAct)(-1);
            }

            // Runs whether or not the switch succeeded, restoring the preference recorded by
            // SetServSelPref.
            UseChosenServSelPref();

            return ret;
        }

        internal bool OnManualOperatorSelection
        {
            get
            {
                // Queries the card the first time or after Invalidate; otherwise answers from the
                // cached mode.
                UpdOpSelMode();

                return operatorSelectionMode == OperatorSelection.Manual;
            }
        }
    }
}
