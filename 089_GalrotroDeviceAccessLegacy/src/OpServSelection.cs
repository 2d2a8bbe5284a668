/*
 * Keeps a cache of the device's service-selection preference, the preferences it supports and its
 * operator-selection mode, each guarded by a validity flag and read from MWan only when that flag
 * is cleared. Public calls convert between PreferredWanConnection, ServiceFeatures and ServiceType
 * values. They write changes to the device only when the wanted value differs from the cached one.
 * After a failed write the cache is marked stale instead of being trusted. The preference picked
 * by SetPreferredService is kept in chosenPref so that UseGuiRATPreference can apply it again, for
 * example after a return to automatic operator selection.
 */
using System;
using System.Diagnostics;
using Galrotro.Data;
using Galrotro.DeviceAccess.LegacyWrapper;
using MWanImpl = Galrotro.DeviceAccess.LegacyWrapper.MWanImplementation;

namespace Galrotro.DeviceAccess.Legacy
{
    internal class OpServSelection
    {
        /// <summary>
        /// Each access reads the shared ObraTo instance, so a replaced MWan, logger or resource
        /// manager is used from the next call on.
        /// </summary>
        static MWan MWan { get { return ObraTo.MWan; } }
        static LogEngine.Logger LG { get { return ObraTo.logger; } }
        static ResourceManager RM { get { return ObraTo.RM; } }

        /// <summary>
        /// Holds valid data only while supportedPrefsValid is true. Only the GetServiceSelection
        /// branch of UpdateStoredValues sets the two together.
        /// </summary>
        ServiceFeatures supportedPrefs = ServiceFeatures.None;
        bool supportedPrefsValid;
        ServiceFeatures currentPref = ServiceFeatures.None;
        bool currentPrefValid;
        /// <summary>
        /// The preference last decided by SetPreferredService. None means nothing has been chosen,
        /// and UseGuiRATPreference then does nothing.
        /// </summary>
        ServiceFeatures chosenPref = ServiceFeatures.None;

        /// <summary>
        /// Holds valid data only while operatorSelectionModeValid is true. selectedOperator 0 with
        /// OpInfoAct.Disabled means no manual choice is recorded.
        /// </summary>
        OperatorSelection operatorSelectionMode;
        bool operatorSelectionModeValid;
        OpInfoAct selectedAccessTech = OpInfoAct.Disabled;
        int selectedOperator = 0;

        internal OpServSelection()
        {
            // Starts with every flag cleared, so the first query reads from the device.
            this.Invalidate();
        }

        /// <summary>
        /// The operatorSelectionMode value is left in place, but clearing its flag forces the next
        /// access to read it again.
        /// </summary>
        internal void Invalidate()
        {
            LG.Log(TraceLevel.Verbose, "OpServSelection:Invalidate");
            supportedPrefs = ServiceFeatures.None;
            currentPref = ServiceFeatures.None;
            supportedPrefsValid = false;
            currentPrefValid = false;
            chosenPref = ServiceFeatures.None;
            operatorSelectionModeValid = false;
            selectedAccessTech = OpInfoAct.Disabled;
            selectedOperator = 0;
        }

        /// <summary>
        /// Works on two levels. When the supported set is unknown, one GetServiceSelection call
        /// returns both the current and the supported preferences. When only the current preference
        /// is stale, just the ServiceSelection property is read. When both are valid, the device is
        /// not touched.
        /// </summary>
        private void UpdateStoredValues()
        {
            if (!supportedPrefsValid)
            {
                currentPref = ((MWanImpl)MWan).GetServiceSelection(out supportedPrefs);
                currentPrefValid = true;
                supportedPrefsValid = true;
                LG.Log(TraceLevel.Verbose, "MWan.GetServiceSelection returns ({0}, {1}).", currentPref.ToString("X"), supportedPrefs.ToString("X"));
            }
            else if (!currentPrefValid)
            {
                currentPref = MWan.ServiceSelection;
                currentPrefValid = true;
                LG.Log(TraceLevel.Verbose, "MWan.ServiceSelection returns ({0}).", currentPref.ToString("X"));
            }
        }

        /// <summary>
        /// A newly read mode says nothing about an earlier manual choice, so the remembered
        /// operator and access technology are cleared with it.
        /// </summary>
        private void UpdateStoredSelectionMode()
        {
            if (!operatorSelectionModeValid)
            {
                operatorSelectionMode = MWan.OperatorSelectionMode;
                operatorSelectionModeValid = true;
                selectedOperator = 0;
                selectedAccessTech = OpInfoAct.Disabled;
            }
        }

        /// <summary>
        /// GSM-family technologies map to Csdomain and UTRAN-family ones to PSdomain. Disabled or
        /// any other value throws ArgumentException, so callers test for Disabled first.
        /// </summary>
        private static ServiceFeatures Match2ServiceFeatures(OpInfoAct accessTech)
        {
            switch (accessTech)
            {
                case OpInfoAct.Gsm:
                case OpInfoAct.Compact:
                case OpInfoAct.GsmWithEGPRS:
                    return ServiceFeatures.Csdomain;
                case OpInfoAct.Utran:
                case OpInfoAct.UtranWithHSDPA:
                case OpInfoAct.UtranWithHSUPA:
                case OpInfoAct.UtranWithHSDPAandHSUPA:
                    return ServiceFeatures.PSdomain;
                default:
                    throw new ArgumentException();
            }
        }

        /// <summary>
        /// Matches exact single values only. Unknown, or a combined value such as
        /// GPRS|WCDMAPreferred, falls through to None.
        /// </summary>
        private static ServiceFeatures Conv2ServiceFeatures(PreferredWanConnection pref)
        {
            switch (pref)
            {
                case PreferredWanConnection.GPRS:
                    return ServiceFeatures.GPRS;
                case PreferredWanConnection.WCDMAPreferred:
                    return ServiceFeatures.PSdomain;
                case PreferredWanConnection.WCDMAOnly:
                    return ServiceFeatures.PSonly;
                case PreferredWanConnection.CDMAPreferred:
                    return ServiceFeatures.Csdomain;
                case PreferredWanConnection.CDMAOnly:
                    return ServiceFeatures.CSonly;
                case PreferredWanConnection.Unknown:
                default:
                    break;
            }
            return ServiceFeatures.None;
        }

        /// <summary>
        /// ORs one connection flag in for each feature bit. For example, GPRS|PSdomain gives
        /// GPRS|WCDMAPreferred, and an empty set gives Unknown.
        /// </summary>
        private static PreferredWanConnection Conv2PreferredWanConnection(ServiceFeatures prefSet)
        {
            var result = PreferredWanConnection.Unknown;
            if (prefSet != ServiceFeatures.None)
            {
                if ((prefSet & ServiceFeatures.GPRS) != 0)
                    result |= PreferredWanConnection.GPRS;
                if ((prefSet & ServiceFeatures.Csdomain) != 0)
                    result |= PreferredWanConnection.CDMAPreferred;
                if ((prefSet & ServiceFeatures.PSdomain) != 0)
                    result |= PreferredWanConnection.WCDMAPreferred;
                if ((prefSet & ServiceFeatures.CSonly) != 0)
                    result |= PreferredWanConnection.CDMAOnly;
                if ((prefSet & ServiceFeatures.PSonly) != 0)
                    result |= PreferredWanConnection.WCDMAOnly;
            }
            return result;
        }

        /// <summary>
        /// Matches exact values only, so combined flags give ServiceType.Unknown.
        /// </summary>
        internal static ServiceType Conv2ServiceType(PreferredWanConnection dataStorePref)
        {
            switch (dataStorePref)
            {
                case PreferredWanConnection.GPRS:
                    return ServiceType.GPRS;
                case PreferredWanConnection.CDMAPreferred:
                case PreferredWanConnection.CDMAOnly:
                    return ServiceType.CompactSD;
                case PreferredWanConnection.WCDMAPreferred:
                case PreferredWanConnection.WCDMAOnly:
                    return ServiceType.SD;
                case PreferredWanConnection.Unknown:
                default:
                    break;
            }
            return ServiceType.Unknown;
        }

        /// <summary>
        /// Fixed priority GPRS, PSonly, CSonly, PSdomain, Csdomain. For example, PSdomain|CSonly
        /// gives CSonly, and an empty set gives None.
        /// </summary>
        private static ServiceFeatures BestSuppPref(ServiceFeatures suppPrefs)
        {
            if ((suppPrefs & ServiceFeatures.GPRS) != 0)
                return ServiceFeatures.GPRS;
            if ((suppPrefs & ServiceFeatures.PSonly) != 0)
                return ServiceFeatures.PSonly;
            if ((suppPrefs & ServiceFeatures.CSonly) != 0)
                return ServiceFeatures.CSonly;
            if ((suppPrefs & ServiceFeatures.PSdomain) != 0)
                return ServiceFeatures.PSdomain;
            if ((suppPrefs & ServiceFeatures.Csdomain) != 0)
                return ServiceFeatures.Csdomain;
            return ServiceFeatures.None;
        }

        internal PreferredWanConnection GetSupportedRATPreferences()
        {
            UpdateStoredValues();   // Refreshes 'supportedPrefs'
            return Conv2PreferredWanConnection(supportedPrefs);
        }

        /// <summary>
        /// Example: a WCDMAOnly request becomes PSonly. On a device supporting GPRS|Csdomain there
        /// is no overlap, so GPRS is picked, written, flagged as a change and returned in place of
        /// the request.
        /// </summary>
        internal PreferredWanConnection SetPreferredService(PreferredWanConnection curDevPreferred)
        {
            ServiceFeatures wantedPref = Conv2ServiceFeatures(curDevPreferred);
            bool prefChanged = false;
            var retPref = curDevPreferred;

            UpdateStoredValues();   // Refreshes 'supportedPrefs'
            // An Unknown request converts to None, so it always takes this fallback.
            if ((wantedPref & supportedPrefs) == ServiceFeatures.None)
            {
                LG.Log(TraceLevel.Warning, "Service selection preference {0} not supported on device", wantedPref);
                // Note: Case 5533993 - Select current supported preference
                wantedPref = BestSuppPref(supportedPrefs);
                prefChanged = true;
                retPref = Conv2PreferredWanConnection(wantedPref);
                LG.Log(TraceLevel.Warning, "Select preference:" + retPref);
            }

            chosenPref = wantedPref;

            // When the device supports nothing, the fallback is None and nothing is written. The
            // change event is still raised, and Unknown is returned.
            if (wantedPref != ServiceFeatures.None)
            {
                LG.Log(TraceLevel.Info, "Set Service selection on card as {0}", wantedPref);
                if (wantedPref != currentPref)
                {
                    MWan.ServiceSelection = wantedPref;
                    if (!MWan.PropertySetSuccessfully)
                    {
                        currentPrefValid = false; // For safety...
                        LG.Log(TraceLevel.Error, "Could not set service selection preference.");
                    }
                    else
                        currentPref = wantedPref;
                }
            }
            if (prefChanged)
            {
                // ORed in so that event bits already set stay set.
                RM.WanEventData.EventState |= EventType.PreferenceSelectionChanged;
            }
            return retPref;
        }

        /// <summary>
        /// On a failed write, currentPref keeps its old value, but its flag is cleared so the next
        /// read goes to the device.
        /// </summary>
        internal void UseGuiRATPreference()
        {
            if (chosenPref == ServiceFeatures.None)
                return;

            UpdateStoredValues();   // Refreshes 'supportedPrefs'
            if (currentPref != chosenPref)
            {
                MWan.ServiceSelection = chosenPref;
                if (!MWan.PropertySetSuccessfully)
                {
                    currentPrefValid = false; // For safety...
                    LG.Log(TraceLevel.Error, "Could not set service selection preference.");
                    return;
                }
                currentPref = chosenPref;
            }
        }

        /// <summary>
        /// The call counts as successful only when SelectOperator returns true and the device then
        /// reports Manual mode. On failure the device is returned to automatic selection, and the
        /// remembered operator is cleared.
        /// </summary>
        internal bool SelectOperatorManually(int operatorId, OpInfoAct accessTech, bool changePref)
        {
            LG.Log(TraceLevel.Verbose, "SelectOperatorManually(operatorId={0}, accessTech={1}, changePref={2})",
                operatorId.ToString(), accessTech, changePref.ToString());
            UpdateStoredSelectionMode();
            // The device reports no usable mode, so nothing is sent.
            if (operatorSelectionMode == OperatorSelection.Invalid)
                return false;

            // Omit operator selection if already there...
            if (operatorSelectionMode == OperatorSelection.Manual
            && selectedOperator == operatorId
            && ((accessTech == OpInfoAct.Disabled || selectedAccessTech == accessTech)))
            {
                // With Disabled, any technology is acceptable, so a matching operator in manual
                // mode is enough.
                if (accessTech == OpInfoAct.Disabled)
                    return true;
                // With a specific technology, the current service preference must also match its
                // domain. Otherwise the operator is selected again.
                UpdateStoredValues();
                if (currentPref == Match2ServiceFeatures(selectedAccessTech))
                    return true;
            }

            bool ok = ((MWanImpl)MWan).SelectOperator(operatorId, accessTech);
            operatorSelectionMode = MWan.OperatorSelectionMode;
            // A true return with a mode other than Manual still counts as failure.
            if (operatorSelectionMode != OperatorSelection.Manual)
                ok = false;
            // Only a device left in manual mode after a failure is switched back.
            // SelectOperator(0) asks for automatic selection.
            if (!ok && operatorSelectionMode == OperatorSelection.Manual)
            { // Reset manual selection if we are left in manual mode with our prefs changed
                ((MWanImpl)MWan).SelectOperator(0); // Switch to automatic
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
                selectedAccessTech = OpInfoAct.Disabled;
            }
            // Write back selected service selection in order to avoid reporting conflicting values.
            // The card will resume with various transitions and routines moving service selection...
            if (accessTech != OpInfoAct.Disabled
            && currentPrefValid && currentPref != Match2ServiceFeatures(accessTech))
            {   // Lazy invalidation and rapid return (...):
                currentPrefValid = false;   // It is stale!
            }

            if (!ok)
                currentPrefValid = false; // Getting messy. Delay reading 'ServiceSelection' until needed again.
            if (accessTech != OpInfoAct.Disabled)
            {
                // Only exactly Gsm or Utran force the matching domain, and only when the device
                // supports it and it differs from the cached value. currentPref is set before the
                // write result is checked, and a failure clears its validity.
                if (ok && changePref)
                {
                    UpdateStoredValues();   // Refreshes 'supportedPrefs'
                    if (accessTech == OpInfoAct.Gsm && currentPref != ServiceFeatures.Csdomain && ((supportedPrefs & ServiceFeatures.Csdomain) != 0))
                    {
                        MWan.ServiceSelection = ServiceFeatures.Csdomain;
                        currentPref = ServiceFeatures.Csdomain;
                        if (!MWan.PropertySetSuccessfully)
                            currentPrefValid = false; // Getting messy...
                    }
                    if (accessTech == OpInfoAct.Utran && currentPref != ServiceFeatures.PSdomain && ((supportedPrefs & ServiceFeatures.PSdomain) != 0))
                    {
                        MWan.ServiceSelection = ServiceFeatures.PSdomain;
                        currentPref = ServiceFeatures.PSdomain;
                        if (!MWan.PropertySetSuccessfully)
                            currentPrefValid = false; // Getting messy...
                    }
                }
            }

            return ok;
        }

        /// <summary>
        /// Invalid or already automatic modes return true without a device call.
        /// </summary>
        internal bool SelectOperatorAutomatically()
        {
            LG.Log(TraceLevel.Verbose, "SelectOperatorAutomatically()");
            UpdateStoredSelectionMode();
            if (operatorSelectionMode == OperatorSelection.Invalid
            || operatorSelectionMode == OperatorSelection.Automatic) // Already in automatic mode...
                return true;

            bool ok = ((MWanImpl)MWan).SelectOperator(0);
            operatorSelectionMode = MWan.OperatorSelectionMode;
            // As with manual selection, a true return counts only if the device then reports
            // Automatic mode.
            if (operatorSelectionMode != OperatorSelection.Automatic)
                ok = false;
            if (!ok)
            {
                LG.Log(TraceLevel.Error, "Manual operator selection failed.");
                selectedOperator = 0;
                selectedAccessTech = OpInfoAct.Disabled;
            }

            // Restore selected service selection...
            UseGuiRATPreference();
            return ok;
        }

        /// <summary>
        /// Queries the device only when the cached mode has been invalidated, so it reflects the
        /// last value read or set here.
        /// </summary>
        internal bool OnManualOperatorSelection
        {
            get
            {
                UpdateStoredSelectionMode(); // Retrieves 'operatorSelectionMode'
                return operatorSelectionMode == OperatorSelection.Manual;
            }
        }

    }
}
