namespace Galrotro.Jalnetia.Mbnsdk
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using Galrotro.Jalnetia.Contracts;

    using MbnHelper;

    /// <summary>
    /// Class to provide for Ericsson device behaviour
    /// </summary>
    internal class EricssonBehaviour : IDeviceBehaviour
    {
        /// <summary>
        /// Private member for calls manager
        /// </summary>
        private readonly MbnCallsManager mbnCallsManager;

        /// <summary>
        /// Event declaration for add to set operator
        /// </summary>
        private System.EventHandler<AddToIsSetOperatorArgs> addToIsSetOperator;

        /// <summary>
        /// Event declaration
        /// </summary>
        private JalnetiaActionWithResult onSetBearerPreference;

        /// <summary>
        /// Initializes a new instance of the <see cref="EricssonBehaviour"/> class. Constructor
        /// </summary>
        internal EricssonBehaviour()
        {
            JalnetiaLogger.Log(TraceLevel.Info, "EricssonBehaviour created");

            // The calls manager comes from MbnCallsManager.GetObject and is stored for the whole
            // life of this behaviour.
            this.mbnCallsManager = MbnCallsManager.GetObject();
        }

        /// <summary>
        /// Calling this Interface to Set Radio Access Preference (Mbbaccess api approach)
        /// </summary>
        /// <param name="selectedPref">Radio access pref holder to be sent to broadband</param>
        /// <param name="supportedPrefs">Supported preferences</param>
        /// <param name="ratPreference">pref requested by the customer</param>
        /// <param name="mbbDevice">The current Mbbdevice</param>    
        /// <param name="state">state</param>
        /// <returns>Boolean if pref is set or not.</returns>
        public bool SetSelectedRadioAccessPreference(ref JalnetiaRadioAccessPreference selectedPref, JalnetiaRadioAccessPreference supportedPrefs, JalnetiaRadioAccessPreference ratPreference, MbnHelper.MbbDevice mbbDevice, object state)
        {
            // Only ratPreference decides what is sent. selectedPref is passed by ref but never
            // assigned here, and the register mode is always Automatic.
            return this.SetViaMbn(ratPreference, MbbRegisterMode.Automatic, mbbDevice, state);
        }

        /// <summary>
        /// reads the selected Radio Access Preference (Mbbaccess api approach)
        /// </summary>
        /// <param name="supportedPrefs">Supported Radio Access Preferences</param>
        /// <param name="selectedPref">Radio access pref selected by the interface according current network</param>
        /// <param name="mbbDevice">Mbbdevice we are dealing with</param>
        /// <param name="lastSetPref">Last set pref (or Unknown if not known)</param>
        public void ReadAndStoreSelectedPreference(JalnetiaRadioAccessPreference supportedPrefs, ref JalnetiaRadioAccessPreference selectedPref, MbnHelper.MbbDevice mbbDevice, JalnetiaRadioAccessPreference lastSetPref)
        {
            // Estimation of selected bearer is done based on current dataclass in a reduced matrix but there are situations when
            // info is correct or can be narrowed down to a preferred preference:
            // e.g. an incorrect unknown value can be estimated according to available dataclasses + capabilities and other fields in a generic way
            // example: slider : auto switching off: 4g only on in slider: F2100 is moving to 2G: - estimate of selected gives now unknown instead of LTE causing slider to go to unknown
            // in this case, upon getting  unknown value from mbn, current dataclass is 2g, cap includes 4G, 3G and 4G available, last select is LTE : return LTE
            JalnetiaLogger.Log(TraceLevel.Info, "Generic:Estimate selected bearer pref from MBN");

            // default case, always return unknown when not able to estimate
            JalnetiaRadioAccessPreference estRAPreference = JalnetiaRadioAccessPreference.Unknown;

            // first case: always return unknown when the modem has no providerId (prog as such or modem removed from usb), lastSetPref Unknown (at startup)
            if (mbbDevice.Registration.ProviderId == string.Empty && lastSetPref == JalnetiaRadioAccessPreference.Unknown)
            {
                JalnetiaLogger.Log(TraceLevel.Info, "No network, selected bearer pref is Unknown");
                selectedPref = estRAPreference;
                return;
            }

            // second case: there is a network and all seems to being set, then return just set pref
            bool currentDcBitMask4G = BitMask4G(mbbDevice.Registration.CurrentDataClass);
            bool currentDcBitMask3G = BitMask3G(mbbDevice.Registration.CurrentDataClass);
            bool currentDcBitMask2G = BitMask2G(mbbDevice.Registration.CurrentDataClass);
            // This is true when the current data class has none of the LTE, 3G or 2G bits, for
            // example Unknown while the modem is not registered on any bearer.
            bool noNetwork = !currentDcBitMask2G && !currentDcBitMask3G && !currentDcBitMask4G;
            switch (lastSetPref)
            {
                case JalnetiaRadioAccessPreference.G4Only: // return 4G only when set and in 4G network
                    // noNetwork keeps the last forced pref while the modem is between networks. If
                    // the modem is on a different bearer than the one forced, the estimate drops
                    // to Unknown.
                    if (currentDcBitMask4G || noNetwork)
                    {
                        estRAPreference = JalnetiaRadioAccessPreference.G4Only;
                    }

                    break;
                case JalnetiaRadioAccessPreference.G3Only: // return 3G only when set and in 3G network
                    if (currentDcBitMask3G || noNetwork)
                    {
                        estRAPreference = JalnetiaRadioAccessPreference.G3Only;
                    }

                    break;
                case JalnetiaRadioAccessPreference.GprsOnly: // return 2G only when set and in 2G network
                    if (currentDcBitMask2G || noNetwork)
                    {
                        estRAPreference = JalnetiaRadioAccessPreference.GprsOnly;
                    }

                    break;
                case JalnetiaRadioAccessPreference.G4G3Only: // return 3G/LTE when set and in a 4G or 3G network
                    // G4G3Only counts as confirmed on either LTE or 3G, because both are
                    // inside its data class. A 2G-only connection gives Unknown.
                    if (currentDcBitMask4G || currentDcBitMask3G || noNetwork)
                    {
                        estRAPreference = JalnetiaRadioAccessPreference.G4G3Only;
                    }

                    break;

                // third group: last set pref unknown: estimate generically: exit to unknown if still unknown
                case JalnetiaRadioAccessPreference.Unknown:
                    // lastSetPref is always Unknown on this path, which is what the helper
                    // requires. Passing any other value makes it log an error and return Unknown.
                    estRAPreference = EstimateWhenLastSetPrefUnknown(mbbDevice.Registration.CurrentDataClass, mbbDevice.Registration.AvailableDataClasses, lastSetPref, mbbDevice.Capabilities.DataClass);

                    break;

                // fourth group: lastSetPref in a preferred group: able to estimate with generic method not providing full matrix
                case JalnetiaRadioAccessPreference.GprsPreferred:
                case JalnetiaRadioAccessPreference.G3Preferred:
                case JalnetiaRadioAccessPreference.G4Preferred:
                case JalnetiaRadioAccessPreference.Automatic:
                    estRAPreference = EstimateWhenLastSetPrefPreferred(mbbDevice.Registration.CurrentDataClass, mbbDevice.Registration.AvailableDataClasses, lastSetPref, mbbDevice.Capabilities.DataClass);

                    break;
                // Any other pref falls through here with
                // estRAPreference still Unknown.
                default:
                    break;
            }

            JalnetiaLogger.Log(TraceLevel.Info, "LastSetPref={0};currentDataClass={1};estimated RAT preference={2}", lastSetPref.ToString(), mbbDevice.Registration.CurrentDataClass.ToString(), estRAPreference.ToString());
            // selectedPref is always overwritten. When nothing can be estimated it becomes
            // Unknown; it never keeps the caller's value.
            selectedPref = estRAPreference;
        }

        /// <summary>
        /// calling to set radio access pref
        /// </summary>
        /// <param name="ratPreference">Radio access pref requested</param>
        /// <returns>string containing the at String generated with interface at table</returns>
        public string SetBearerPrefString(JalnetiaRadioAccessPreference ratPreference)
        {
            // mbbAccessApi approach: this is no needed here, but always returns an empty string
            return string.Empty;
        }

        /// <summary>
        /// String to get the bearer preference
        /// </summary>
        public string GetBearerPrefString
        {
            get
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Return at String stored
        /// </summary>
        public string AtString
        {
            get
            {
                // In mbbAccessApi approach, there is no need for this. Just an empty string
                return string.Empty;
            }
        }

        /// <summary>
        /// Calling this Interface to Convert and store At pref
        /// </summary>
        /// <param name="atPrefList">The List of at Commands for a mfr</param>
        public void ConvertAndStoreAtPref(List<string> atPrefList)
        {
            // MbbAccessApi approach: there is no need for this: does nothing
        }

        /// <summary>
        /// Calling this filter out unavailable pref group
        /// </summary>
        /// <param name="supportedPrefs">mask with supported prefs</param>
        /// <param name="mfr">Manufacturer enum</param>
        public void FilterOutUnavailablePrefs(ref JalnetiaRadioAccessPreference supportedPrefs, Manufacturer mfr)
        {
            // as it was decided that 2G preferred pref is not going to be supported for this mfr: generic filter operation for mbn approach:
            // remove 2G preferred;
            // Note: there method has no mfr influence!
            // note2: filter operation is done inside the behaviour because of need to access mfrs enum at sdk level for this not needed for mbbproxy approach;
            //       also make this operation easier to write in c++
            const JalnetiaRadioAccessPreference Force2GPrefMask = JalnetiaRadioAccessPreference.GprsPreferred;

            JalnetiaLogger.Log(TraceLevel.Info, "Ericsson:Filter out 2G Preferred");
            // This clears only the GprsPreferred bit and leaves all other supported flags as they
            // were, for example GprsOnly|GprsPreferred|G3Only becomes GprsOnly|G3Only. The mfr
            // argument is not read.
            supportedPrefs &= ~Force2GPrefMask; // and not logic to remove them: 2G preferred in this mfr is not supported

            JalnetiaLogger.Log(TraceLevel.Info, "supportedPrefs={0}", supportedPrefs.ToString());
        }

        /// <summary>
        /// Event to add a request to isSetOperator 
        /// </summary>
        public event System.EventHandler<AddToIsSetOperatorArgs> AddToIsSetOperator 
        {
            add
            {
                System.EventHandler<AddToIsSetOperatorArgs> handler = this.addToIsSetOperator;
                System.EventHandler<AddToIsSetOperatorArgs> handlerComp;
                do
                {
                    handlerComp = handler;
                    System.EventHandler<AddToIsSetOperatorArgs> handlerNew = (System.EventHandler<AddToIsSetOperatorArgs>)System.Delegate.Combine(handlerComp, value);
                    // This is a lock-free subscribe. If another thread changed the field between
                    // the read and the write, CompareExchange returns that newer value and the
                    // loop retries the Combine against it.
                    handler = System.Threading.Interlocked.CompareExchange(ref this.addToIsSetOperator, handlerNew, handlerComp);
                }
                while (handler != handlerComp);
            }
 
            remove 
            {
                System.EventHandler<AddToIsSetOperatorArgs> handler = this.addToIsSetOperator;
                System.EventHandler<AddToIsSetOperatorArgs> handlerComp;
                do
                {
                    handlerComp = handler;
                    // Unsubscribing uses the same retry loop as add. Delegate.Remove returns null
                    // when the last handler goes, which leaves the field null.
                    System.EventHandler<AddToIsSetOperatorArgs> handlerNew = (System.EventHandler<AddToIsSetOperatorArgs>)System.Delegate.Remove(handlerComp, value);
                    handler = System.Threading.Interlocked.CompareExchange(ref this.addToIsSetOperator, handlerNew, handlerComp);
                }
                while (handler != handlerComp);
            }
        }

        /// <summary>
        /// Event raised by behaviour when the set radio access preference is done
        /// </summary>
        public event JalnetiaActionWithResult OnSetBearerPreference
        {
            add
            {
                JalnetiaActionWithResult handler = this.onSetBearerPreference;
                JalnetiaActionWithResult handlerComp;
                do
                {
                    handlerComp = handler;
                    JalnetiaActionWithResult handlerNew = (JalnetiaActionWithResult)System.Delegate.Combine(handlerComp, value);
                    handler = System.Threading.Interlocked.CompareExchange(ref this.onSetBearerPreference, handlerNew, handlerComp);
                }
                while (handler != handlerComp);
            }

            remove
            {
                JalnetiaActionWithResult handler = this.onSetBearerPreference;
                JalnetiaActionWithResult handlerComp;
                do
                {
                    handlerComp = handler;
                    JalnetiaActionWithResult handlerNew = (JalnetiaActionWithResult)System.Delegate.Remove(handlerComp, value);
                    handler = System.Threading.Interlocked.CompareExchange(ref this.onSetBearerPreference, handlerNew, handlerComp);
                }
                while (handler != handlerComp);
            }
        }

        /// <summary>
        /// Calling to filter available networks
        /// </summary>
        /// <param name="availableNets">Networks reported by the Broadband</param>    
        public void FilterAvailableNetworks(ref IList<IJalnetiaNetworkDescription> availableNets)
        {
            IList<IJalnetiaNetworkDescription> filteredNets = new List<IJalnetiaNetworkDescription>();
            List<string> lte = new List<string>();
            List<string> utms = new List<string>();
            List<string> gprs = new List<string>();

            // add all by default
            foreach (IJalnetiaNetworkDescription net in availableNets)
            {
                // Every network is copied first, and duplicates are then removed from the copy.
                // The list passed in is never modified; the caller's reference is replaced at the
                // end.
                filteredNets.Add(net);
                switch (net.RadioAccessTechnology)
                {
                    case JalnetiaRadioAccessTechnology.Gsm: 
                        gprs.Add(net.CarrierId);
                        break;
                    case JalnetiaRadioAccessTechnology.G3:
                        utms.Add(net.CarrierId);
                        break;
                    case JalnetiaRadioAccessTechnology.LteCat1:
                        lte.Add(net.CarrierId);
                        break;
                    default:
                        // Technologies other than GSM, UMTS and LTE are still kept in
                        // filteredNets. They are only logged and never used for de-duplication.
                        JalnetiaLogger.Log(TraceLevel.Error, "RAT value {0} should not happen here!", net.RadioAccessTechnology.ToString());
                        break;
                }
            }

            // remove GPRS networks of an operator that is also available in UMTS or LTE (GPRS would be removed)
            foreach (string sharedOperator in gprs)
            {
                // A GSM entry is dropped when the same carrier also appears on UMTS or LTE, so
                // each operator is shown once, on its best technology. Carriers seen only on GSM
                // are kept.
                if (utms.Contains(sharedOperator) || lte.Contains(sharedOperator))
                {
                    foreach (JalnetiaNetworkDescription iNetwork in filteredNets)
                    {
                        if ((iNetwork.CarrierId == sharedOperator) && (iNetwork.RadioAccessTechnology == JalnetiaRadioAccessTechnology.Gsm))
                        {
                            // Removing while iterating is only allowed because the loop breaks
                            // straight after Remove, so the enumerator is never advanced over the
                            // changed list. Each entry in gprs removes at most one GSM entry of
                            // that carrier, so a carrier listed twice on GSM loses both entries.
                            filteredNets.Remove(iNetwork);
                            break;
                        }
                    }
                }
            }

            // remove networks of same operator UMTS if LTE is avaliable (UMTS would be removed)
            foreach (string sharedOperator in utms)
            {
                // This runs after the GSM pass, so an operator seen on all three technologies ends
                // up with only its LTE entry. For example, carrier A on GSM, UMTS and LTE leaves
                // only A/LTE.
                if (lte.Contains(sharedOperator))
                {
                    foreach (JalnetiaNetworkDescription iNetwork in filteredNets)
                    {
                        if ((iNetwork.CarrierId == sharedOperator) && (iNetwork.RadioAccessTechnology == JalnetiaRadioAccessTechnology.G3))
                        {
                            filteredNets.Remove(iNetwork);
                            break;
                        }
                    }
                }
            }

            availableNets = filteredNets;
        }

        /// <summary>
        /// Calling this Interface to Set Radio Access Preference (MbnApi approach)
        /// </summary>
        /// <param name="ratPreference">Radio Access Preference</param>
        /// <param name="mbbRegisterMode">The Mbb Register Mode</param>
        /// <param name="mbbDevice">The Mbb Device</param>
        /// <param name="state">state</param>
        /// <returns>Boolean if pref is set or not.</returns>
        private bool SetViaMbn(JalnetiaRadioAccessPreference ratPreference, MbnHelper.MbbRegisterMode mbbRegisterMode, MbnHelper.MbbDevice mbbDevice, object state)
        {
            JalnetiaLogger.Log(TraceLevel.Info, "SetViaMbn:ratPref={0}", ratPreference.ToString());

            // now translate the ratPref to dataclass to use with mbbapi
            MbnHelper.MbnApiDataClass dc = this.TranslateRAPToDataclass(ratPreference);

            // The data class is derived from ratPreference alone, so two prefs that map to the
            // same class, such as GprsOnly and GprsPreferred, send an identical request.
            ulong ret = mbbDevice.Registration.SetRegisterMode(MbbRegisterMode.Automatic, null, dc, mbbDevice.DeviceId); // set no_change on operator
            if (ret != 0)
            {
                this.mbnCallsManager.mbnCall((int)ret, MbnCallsManager.RequestName.Unknown, state);
                AddToIsSetOperatorArgs addToIsSetOperatorArgs = new AddToIsSetOperatorArgs((int)ret);
                // The field is null when nobody has subscribed. The check avoids invoking a null
                // delegate.
                if (this.addToIsSetOperator != null)
                {
                    this.addToIsSetOperator(this, addToIsSetOperatorArgs);
                }

                // On this path completion is reported with JalnetiaError.None straight after the
                // register call. Listeners of the operator event are told first, with the same
                // code.
                JalnetiaRequestResult jalnetiaReqResult = new JalnetiaRequestResult(state, JalnetiaError.None);
                DelegateHandler.AsyncInvoke(this.onSetBearerPreference, jalnetiaReqResult);

                return true;
            }
            else
            {
                JalnetiaLogger.Log(TraceLevel.Info, "SetRegisterMode via MBN API failed");

                // in this case, must send OnRequestExecuted event because it's not managed by callsmanager!
                JalnetiaRequestResult jalnetiaReqResult = new JalnetiaRequestResult(state, JalnetiaError.Internal);
                // This path has no calls manager involvement, so the failure result must be raised
                // here or the caller never hears back.
                DelegateHandler.AsyncInvoke(this.onSetBearerPreference, jalnetiaReqResult);
                return false;
            }
        }

        /// <summary>
        /// Translates an interface type JalnetiaRadioAccessPreference to Mbn dataclass
        /// </summary>
        /// <param name="rap">Interface type Radio Access Preference</param>
        /// <returns>dataClass translated</returns>
        private MbnHelper.MbnApiDataClass TranslateRAPToDataclass(JalnetiaRadioAccessPreference rap)
        {
            using (MbnTracer mbnTracer = new MbnTracer(rap.ToString()))
            {
                // datasclass is a flag, so a logic 'or' is needed for any combination
                const JalnetiaRadioAccessPreference ForceLteMask = JalnetiaRadioAccessPreference.G4Only;
                const JalnetiaRadioAccessPreference Preferable4GMask = JalnetiaRadioAccessPreference.G4Preferred;
                const JalnetiaRadioAccessPreference Force3GMask = JalnetiaRadioAccessPreference.G3Only;
                const JalnetiaRadioAccessPreference Force3GLTEPrefMask = JalnetiaRadioAccessPreference.G4G3Only;
                const JalnetiaRadioAccessPreference Force3GPrefMask = JalnetiaRadioAccessPreference.G3Preferred;
                const JalnetiaRadioAccessPreference Force2GPrefMask = JalnetiaRadioAccessPreference.GprsPreferred;
                const JalnetiaRadioAccessPreference Force2GMask = JalnetiaRadioAccessPreference.GprsOnly;

                JalnetiaRadioAccessPreference interfaceAPI = rap;

                // mbbapi datclasses to be set as RAP=
                MbnHelper.MbnApiDataClass dataClass = MbnHelper.MbnApiDataClass.Unknown;

                // The checks run from narrowest to widest and the first flag that matches wins. If
                // rap carries several flags, for example G4Only|G3Only, the result is Lte
                // only. If no flag matches, including Unknown, the result is
                // MbnApiDataClass.Unknown.
                if ((ForceLteMask & interfaceAPI) != 0)
                {
                    dataClass = MbnHelper.MbnApiDataClass.Lte;
                }
                else if ((Force3GLTEPrefMask & interfaceAPI) != 0)
                {
                    dataClass = MbnHelper.MbnApiDataClass.Umts | MbnHelper.MbnApiDataClass.Hsdpa | MbnHelper.MbnApiDataClass.Lte | MbnHelper.MbnApiDataClass.Hsupa | MbnHelper.MbnApiDataClass.Custom | MbnHelper.MbnApiDataClass.HspaPlus;
                }
                else if ((Preferable4GMask & interfaceAPI) != 0)
                {
                    // G4Preferred allows every 2G, 3G and 4G class, so the modem may fall back to
                    // any of them. G4G3Only leaves out Gprs and Edge.
                    dataClass = MbnHelper.MbnApiDataClass.Gprs | MbnHelper.MbnApiDataClass.Edge | MbnHelper.MbnApiDataClass.Umts | MbnHelper.MbnApiDataClass.Hsdpa | MbnHelper.MbnApiDataClass.Lte | MbnHelper.MbnApiDataClass.Hsupa | MbnHelper.MbnApiDataClass.Custom | MbnHelper.MbnApiDataClass.HspaPlus;
                }
                else if ((Force3GMask & interfaceAPI) != 0)
                {
                    // with enhanced doing, there are also supported dataclasses as HSDPA, HSUPA and HSPA+ to be supported !!
                    // also include Custom MBB_DATA_CLASS_CUSTOM = Recognized as 3G, but is not Rel99 or HS
                    dataClass = MbnHelper.MbnApiDataClass.Umts | MbnHelper.MbnApiDataClass.Hsdpa | MbnHelper.MbnApiDataClass.Hsupa | MbnHelper.MbnApiDataClass.Custom | MbnHelper.MbnApiDataClass.HspaPlus;
                }
                else if ((Force3GPrefMask & interfaceAPI) != 0)
                {
                    // with enhanced doing, there are also supported dataclasses as HSDPA, HSUPA and HSPA+ !!
                    // also include Custom MBB_DATA_CLASS_CUSTOM = Recognized as 3G, but is not Rel99 or HS
                    dataClass = MbnHelper.MbnApiDataClass.Gprs | MbnHelper.MbnApiDataClass.Edge | MbnHelper.MbnApiDataClass.Umts | MbnHelper.MbnApiDataClass.Hsdpa | MbnHelper.MbnApiDataClass.Hsupa | MbnHelper.MbnApiDataClass.Custom | MbnHelper.MbnApiDataClass.HspaPlus;
                }
                else if (((Force2GMask & interfaceAPI) != 0) || ((Force2GPrefMask & interfaceAPI) != 0))
                {
                    // mbb supports only GPRS and EDGE as 2G datclasses
                    dataClass = MbnHelper.MbnApiDataClass.Gprs | MbnHelper.MbnApiDataClass.Edge;
                }

                mbnTracer.Info("dataclass=" + dataClass.ToString());

                return dataClass;
            }
        }

        // helper to estimate selected bearer when last set pref is Unknown and current network seems to have it (bitmask would show US or 4G band(s))
        private static JalnetiaRadioAccessPreference EstimateWhenLastSetPrefUnknown(MbnApiDataClass currentDC, MbnApiDataClass availableDC, JalnetiaRadioAccessPreference lastSetPref, MbnApiDataClass capabilities)
        {
            JalnetiaRadioAccessPreference estPref = JalnetiaRadioAccessPreference.Unknown;

            // decompose...
            bool currentDcBitMask4G = BitMask4G(currentDC);
            bool currentDcBitMask3G = BitMask3G(currentDC);
            bool currentDcBitMask2G = BitMask2G(currentDC);
            bool noNetwork = !currentDcBitMask2G && !currentDcBitMask3G && !currentDcBitMask4G;

            // This helper is only valid for an Unknown last pref while some 2G, 3G or 4G bit is
            // current. In any other case it returns Unknown without estimating.
            if (lastSetPref != JalnetiaRadioAccessPreference.Unknown || noNetwork)
            {
                // this method not to be called in this cases
                MbnHelperLogger.Log(TraceLevel.Error, "EstimateWhenLastSetPrefUnknown called incorrectly, return unknown");
                return estPref;
            }

            bool availableDCBitMask4G = BitMask4G(availableDC);
            bool availableDCBitMask3G = BitMask3G(availableDC);
            bool availableDCBitMask2G = BitMask2G(availableDC);
            bool capBitMask4G = BitMask4G(capabilities);
            bool capBitMask3G = BitMask3G(capabilities);
            bool capBitMask2G = BitMask2G(capabilities);

            // all capabilities unknown, exit unknown
            if (!capBitMask4G && !capBitMask3G && !capBitMask2G)
            {
                MbnHelperLogger.Log(TraceLevel.Error, "EstimateWhenLastSetPrefUnknown:Capabilities unknown, return unknown");
                return estPref;
            }

            // order is important here to return optimal pref for usse given current trial>error ui pref sequence
            if (capBitMask4G)
            {
                // case capBitMask4G is True, datasheet of ssts plugin 1.3.6 table 3-3 includes 2G/3G/4G/no network
                if (currentDcBitMask4G)
                {
                    // if we are in 4G just answer G4Preferred (we don't know the selected bitmask)
                    estPref = JalnetiaRadioAccessPreference.G4Preferred;
                }
                else if (currentDcBitMask3G && availableDCBitMask4G == true && availableDCBitMask2G == true)
                {
                    // if we are in 3G, 4G and 2G are available, as we have set auto ('unknown'), 3G was estimated as valid pref so return 3G preferred
                    estPref = JalnetiaRadioAccessPreference.G3Preferred;
                }
                else if (currentDcBitMask2G)
                {
                    // On 2G with only one of 4G or 3G available, the result stays Unknown.
                    if (availableDCBitMask4G == true && availableDCBitMask3G == true)
                    {
                        // if we are in 2G, 4G and 3G are available, 2G was estimated as valid pref
                        estPref = JalnetiaRadioAccessPreference.GprsPreferred;
                    }
                }
            }
            else if (capBitMask3G)
            {
                // case capBitMask4G is not True: return 3G
                if (currentDcBitMask3G)
                {
                    // if we are in 3G just answer it
                    estPref = JalnetiaRadioAccessPreference.G3Preferred;
                }
                else if (availableDCBitMask3G)
                {
                    // eg case 3G cap, 2G network: 3G will be available
                    estPref = JalnetiaRadioAccessPreference.GprsPreferred;
                }
            }
            else if (capBitMask2G)
            {
                // case only 2G cap: just answer 2G
                // should not happen, just for safety
                MbnHelperLogger.Log(TraceLevel.Error, "Device should not be only 2G capable");
                // Only a device whose capabilities show 2G alone reaches this branch.
                estPref = JalnetiaRadioAccessPreference.GprsPreferred;
            }

            MbnHelperLogger.Log(TraceLevel.Info, "EstimateWhenLastSetPrefUnknown:return estPref={0}", estPref.ToString());
            return estPref;
        }

        /// <summary>
        /// Estimate when last pref is a preferred one: not called any time, but whenvcommands are reeceives unexpectly or sw restarts with unexpected  params in the network: must perform certain estimation to estimate what was selected
        /// </summary>
        /// <param name="currentDC">Current dataclass read from MBN</param>
        /// <param name="availableDC">Available dataclass read from MBN</param>
        /// <param name="lastSetPref">Last pref asked by the user and returned by the broadband</param>
        /// <param name="capabilities">The current device capabilities</param>
        /// <returns>the estimated selected bearer</returns>
        private static JalnetiaRadioAccessPreference EstimateWhenLastSetPrefPreferred(MbnApiDataClass currentDC, MbnApiDataClass availableDC, JalnetiaRadioAccessPreference lastSetPref, MbnApiDataClass capabilities)
        {
            JalnetiaRadioAccessPreference estPref = JalnetiaRadioAccessPreference.Unknown;

            // decompose on 3 dataclasses base bit masks...
            bool currentDcBitMask4G = BitMask4G(currentDC);
            bool currentDcBitMask3G = BitMask3G(currentDC);
            bool currentDcBitMask2G = BitMask2G(currentDC);
            bool availableDcBitMask4G = BitMask4G(availableDC);
            bool availableDcBitMask3G = BitMask3G(availableDC);
            bool availableDcBitMask2G = BitMask2G(availableDC);
            bool capabilitiesBitMask4G = BitMask4G(capabilities);

            // Each branch first accepts the last pref when the current bearer matches it, or when
            // that bearer is not on offer at all. Only a current bearer below or beside the last
            // pref while the preferred one is available changes the estimate.
            if (lastSetPref == JalnetiaRadioAccessPreference.G4Preferred)
            {
                if (currentDcBitMask4G)
                {
                    estPref = JalnetiaRadioAccessPreference.G4Preferred;
                }
                else if (!availableDcBitMask4G)
                {
                    // only 3G or 2G
                    estPref = JalnetiaRadioAccessPreference.G4Preferred;
                }
                else if (availableDcBitMask4G && (currentDcBitMask3G || currentDcBitMask2G))
                {
                    // On 3G with 4G available, 3G is chosen only if 2G is also available. With
                    // just 4G and 3G around, the result stays Unknown.
                    if (currentDcBitMask3G && availableDcBitMask2G == true)
                    {
                       // in this case it could be that the selected is 3G or 2G: the only type of network which does not have the 'selected bit' is 2G, so answer 3G
                       estPref = JalnetiaRadioAccessPreference.G3Preferred;
                    }
                    else if (currentDcBitMask2G)
                    {
                        // network with not 4G (2G or 3G) is present
                        if (availableDcBitMask3G)
                        {
                            // in this case it could be that the selected is 3G or 2G
                            estPref = JalnetiaRadioAccessPreference.GprsPreferred;
                        }
                    }
                }
            }
            else if (lastSetPref == JalnetiaRadioAccessPreference.G3Preferred)
            {
                if (currentDcBitMask3G)
                {
                    estPref = JalnetiaRadioAccessPreference.G3Preferred;
                }
                else if (!availableDcBitMask3G)
                {
                    // only 4G or 2G
                    estPref = JalnetiaRadioAccessPreference.G3Preferred;
                }
                else if (availableDcBitMask3G && (currentDcBitMask4G || currentDcBitMask2G))
                {
                    if (currentDcBitMask4G && availableDcBitMask2G == true)
                    {
                        // in this case it could be that the selected is 4G or 2G: the only type of network which does not have the 'selected bit' is 2G, so answer 4G
                        estPref = JalnetiaRadioAccessPreference.G4Preferred;
                    }
                    else if (currentDcBitMask2G)
                    {
                        // network with not 4G (2G or 3G) is present
                        estPref = JalnetiaRadioAccessPreference.GprsPreferred;
                     }
                }
            }
            else if (lastSetPref == JalnetiaRadioAccessPreference.GprsPreferred)
            {
                if (currentDcBitMask2G)
                {
                    estPref = JalnetiaRadioAccessPreference.GprsPreferred;
                }
                else if (!availableDcBitMask2G)
                {
                    // only 4G or 3G
                    estPref = JalnetiaRadioAccessPreference.GprsPreferred;
                }
                else if (availableDcBitMask2G)
                {
                    // obviously, some network of the type 2G is present: we are connected to it or
                    if (currentDcBitMask4G || currentDcBitMask3G)
                    {
                        // in this case it could be that the selected is 4G, 3G or 2G: we are connected to a superior type to the one requested, so estimate one or another
                        if (currentDcBitMask4G && availableDcBitMask3G != false)
                        {
                            // connected to 4G while 3G is available: estimate 4G
                            estPref = JalnetiaRadioAccessPreference.G4Preferred;
                        }
                        else if (currentDcBitMask3G)
                        {
                            // here, it can be that 2G is selected or 4G: estimate 3G preferred
                            if (capabilitiesBitMask4G && availableDcBitMask4G != false)
                            {
                                estPref = JalnetiaRadioAccessPreference.G3Preferred;
                            }
                            else
                            {
                                estPref = JalnetiaRadioAccessPreference.G3Preferred;
                            }
                        }
                    }
                }
            }
            else if (lastSetPref == JalnetiaRadioAccessPreference.Automatic)
            {
                // the modem chooses the network itself: Automatic stays selected
                estPref = JalnetiaRadioAccessPreference.Automatic;
            }

            // The estimate is Unknown whenever no branch matched, including any last pref other
            // than the four handled above.
            MbnHelperLogger.Log(TraceLevel.Info, "EstimatePreferenceFromCurrentAvailableNetworks:estPref={0}", estPref.ToString());
            return estPref;
        }

        /// <summary>
        /// Method to decompose masks
        /// </summary>
        /// <param name="dataClass">Mask</param>
        /// <returns>True or False</returns>
        private static bool BitMask4G(MbnHelper.MbnApiDataClass dataClass)
        {
            // The full Lte flag must be set. The same whole-flag test is used for every class in
            // the helpers below.
            return (dataClass & MbnHelper.MbnApiDataClass.Lte) == MbnHelper.MbnApiDataClass.Lte;
        }

        /// <summary>
        /// Method to decompose masks
        /// </summary>
        /// <param name="dataClass">Mask</param>
        /// <returns>True or False</returns>
        private static bool BitMask3G(MbnHelper.MbnApiDataClass dataClass)
        {
            // Any one of Umts, Hsdpa, Hsupa, HspaPlus or Custom counts as 3G. This is the same set
            // that TranslateRAPToDataclass writes for G3Only.
            return (dataClass & MbnHelper.MbnApiDataClass.Umts) == MbnHelper.MbnApiDataClass.Umts || (dataClass & MbnHelper.MbnApiDataClass.Hsupa) == MbnHelper.MbnApiDataClass.Hsupa || (dataClass & MbnHelper.MbnApiDataClass.HspaPlus) == MbnHelper.MbnApiDataClass.HspaPlus || (dataClass & MbnHelper.MbnApiDataClass.Hsdpa) == MbnHelper.MbnApiDataClass.Hsdpa || (dataClass & MbnHelper.MbnApiDataClass.Custom) == MbnHelper.MbnApiDataClass.Custom;
        }

        /// <summary>
        /// Method to decompose masks
        /// </summary>
        /// <param name="dataClass">Mask</param>
        /// <returns>True or False</returns>
        private static bool BitMask2G(MbnHelper.MbnApiDataClass dataClass)
        {
            // Only Gprs and Edge count as 2G. Any other class is not treated as 2G, 3G or 4G by
            // these helpers.
            return (dataClass & MbnHelper.MbnApiDataClass.Edge) == MbnHelper.MbnApiDataClass.Edge || (dataClass & MbnHelper.MbnApiDataClass.Gprs) == MbnHelper.MbnApiDataClass.Gprs;
        }
    }
}
