using System;
using System.Collections.Generic;
using System.Linq;
using Galrotro.Jalnetia.Contracts;
using System.Diagnostics;
using System.Threading;

namespace Galrotro.Jalnetia.Mbnsdk
{
    /// <summary>
    /// Generic device behavour does Set and Get via MBN.
    /// </summary>
    class GenericBehaviour : IDeviceBehaviour
    {
        //member variable
        private readonly MbnCallsManager mbnCallsManager;

        //constructor
        internal GenericBehaviour()
        {
            JalnetiaLogger.Log(TraceLevel.Info, "GenericBehaviour created");
            this.mbnCallsManager = MbnCallsManager.GetObject();
        }

        //implementation member methods

        #region IDeviceBehaviour Members

        /// <summary>
        /// Implement device specific Set
        /// Call Set via MBN
        /// </summary>
        public bool SetSelectedRadioAccessPreference(ref JalnetiaRadioAccessPreference selectedPref, JalnetiaRadioAccessPreference supportedPrefs,
            JalnetiaRadioAccessPreference ratPreference, MbnHelper.MbbDevice mbbDevice, object state)
        {
            return this.SetViaMbn(ratPreference, MbnHelper.MbbRegisterMode.Automatic, mbbDevice, state);
        }

        /// <summary>
        /// Implement device specific ReadAndStoreSelectedPreference
        /// MBN is able to populate DataClass directly
        /// </summary>
        public void ReadAndStoreSelectedPreference(JalnetiaRadioAccessPreference supportedPrefs, ref JalnetiaRadioAccessPreference selectedPref, 
            MbnHelper.MbbDevice mbbDevice, JalnetiaRadioAccessPreference lastSetPref)
        {
            JalnetiaLogger.Log(TraceLevel.Info, "Generic:Estimate selected bearer pref from MBN");

            //estimate selected pref        
            JalnetiaRadioAccessPreference tempPref = JalnetiaRadioAccessPreference.Unknown;

            //if lastSetPref is unknown and not network available
            if (mbbDevice.Registration.ProviderId == string.Empty && 
                (lastSetPref == JalnetiaRadioAccessPreference.Unknown))
            {
                JalnetiaLogger.Log(TraceLevel.Info, "No network, selected bearer pref is Unknown");
                selectedPref = tempPref;
                return;
            }

            // Generation flags come from the data class currently in use; if none of the three is
            // set, the modem reports no known bearer and each "only" case below assumes the last
            // set preference took effect.
            bool isLteCurrent = GenericBehaviour.BitMask4G(mbbDevice.Registration.CurrentDataClass);
            bool is3GCurrent = GenericBehaviour.BitMask3G(mbbDevice.Registration.CurrentDataClass);
            bool is2GCurrent = GenericBehaviour.BitMask2G(mbbDevice.Registration.CurrentDataClass);
            // True when the current data class has no 2G, 3G or LTE bit, for example Unknown; in
            // that case every "only" branch keeps lastSetPref instead of returning Unknown.
            bool unknownCurrentSupport = !(is2GCurrent || is3GCurrent || isLteCurrent);    

            switch (lastSetPref)
            {
                case JalnetiaRadioAccessPreference.G4Only:
                    // If an "only" preference was set but the current bearer is another
                    // generation, tempPref stays Unknown, which means the set is taken as not
                    // effective.
                    if (isLteCurrent || unknownCurrentSupport)   //assume success G4Only was set
                    {
                        tempPref = JalnetiaRadioAccessPreference.G4Only;
                    }
                    break;

                case JalnetiaRadioAccessPreference.G3Only:
                    if (is3GCurrent || unknownCurrentSupport)    //assume 3Gonly was set 
                    {
                        tempPref = JalnetiaRadioAccessPreference.G3Only;
                    }
                    break;

                case JalnetiaRadioAccessPreference.GprsOnly:
                    if (is2GCurrent || unknownCurrentSupport)   //assume 2G only was  set
                    {
                        tempPref = JalnetiaRadioAccessPreference.GprsOnly;
                    }
                    break;

                case JalnetiaRadioAccessPreference.G4G3Only:
                    //assume 3G4G only was set
                    if (isLteCurrent || is3GCurrent || unknownCurrentSupport)    
                    {
                        tempPref = JalnetiaRadioAccessPreference.G4G3Only;
                    }
                    break;

                // With nothing set yet, the estimate rests only on current, available and
                // capability data classes; see EstimateWhenLastSetPrefUnknown for the cases it
                // resolves.
                case JalnetiaRadioAccessPreference.Unknown:

                    //case supported 2G only: set to 2G preferred
                    //case supported 3G only: then 3G preferred
                    tempPref = EstimateWhenLastSetPrefUnknown(mbbDevice.Registration.CurrentDataClass, mbbDevice.Registration.AvailableDataClasses,
                        lastSetPref, mbbDevice.Capabilities.DataClass);
                    break;

                // Preferred modes fall back to other generations when the preferred one is not in
                // use, so the available data classes are needed to tell "preferred but
                // unavailable" from "preferred not honoured".
                case JalnetiaRadioAccessPreference.GprsPreferred:
                case JalnetiaRadioAccessPreference.G3Preferred:
                case JalnetiaRadioAccessPreference.G4Preferred:
                case JalnetiaRadioAccessPreference.Automatic:
                    //if pref is perferred then avail nets matters too
                    tempPref = EstimateWhenLastSetPrefPreferred(mbbDevice.Registration.CurrentDataClass, mbbDevice.Registration.AvailableDataClasses,
                        lastSetPref, mbbDevice.Capabilities.DataClass);
                    break;
            }//switch

            JalnetiaLogger.Log(TraceLevel.Info, "LastSetPref={0};currentDataClass={1};estimated RAT preference={2}",
                    lastSetPref.ToString(), mbbDevice.Registration.CurrentDataClass.ToString(), tempPref.ToString());
            selectedPref = tempPref;
        }

        public string SetBearerPrefString(JalnetiaRadioAccessPreference ratPreference)
        {
            //not applicable
            return string.Empty;
        }

        public string GetBearerPrefString
        {
            get 
            {
                return string.Empty;
            }
        }

        public string AtString
        {
            get { return string.Empty; }
        }


        public void ConvertAndStoreAtPref(List<string> atPrefList)
        {
            //nothing
        }

        /// <summary>
        /// Implement device dependent FilterOutUnavailablePrefs
        /// </summary>
        public void FilterOutUnavailablePrefs(ref JalnetiaRadioAccessPreference supportedPrefs, MbnHelper.Manufacturer mfr)
        {
            // Removes the "only" modes, because the MBN path can only send preferred data class
            // sets. G4G3Only is not in this mask, although the log line names it.
            JalnetiaRadioAccessPreference badPrefs = JalnetiaRadioAccessPreference.G4Only | 
                                                JalnetiaRadioAccessPreference.G3Only | 
                                                JalnetiaRadioAccessPreference.GprsOnly;

            JalnetiaLogger.Log(TraceLevel.Info, "Generic:Filter out 2G only, 3G only, 4G only, 3G4G only");

            //filter these prefs out
            supportedPrefs = supportedPrefs & ~(badPrefs);

            JalnetiaLogger.Log(TraceLevel.Info, "supportedPrefs={0}", supportedPrefs.ToString());
        }

        public event EventHandler<AddToIsSetOperatorArgs> AddToIsSetOperator;

        public event JalnetiaActionWithResult OnSetBearerPreference;

        /// <summary>
        /// Narrow down available networks - default no narrowing
        /// </summary>
        public void FilterAvailableNetworks(ref IList<IJalnetiaNetworkDescription> availableNets)
        {
        }

        #endregion

        //unique member methods
        #region Generic specific methods

        private bool SetViaMbn(JalnetiaRadioAccessPreference ratPreference, MbnHelper.MbbRegisterMode mbbRegisterMode,
            MbnHelper.MbbDevice mbbDevice, object state)
        {
            JalnetiaLogger.Log(TraceLevel.Info, "SetViaMbn:ratPref={0}", ratPreference.ToString());

            //translate from RAP to DataClass
            MbnHelper.MbnApiDataClass dataClass = this.TranslateRAPToDataclass(ratPreference);

            // The mbbRegisterMode parameter is not passed on; Automatic is always sent, so only
            // the data class carries the preference.
            ulong ret = mbbDevice.Registration.SetRegisterMode(MbnHelper.MbbRegisterMode.Automatic, null, dataClass, mbbDevice.DeviceId);

            // A nonzero return is a request id that is tracked and reported; zero means the
            // request was not issued and no event fires.
            if (ret != 0)//if request id returned, track it and return true
            {
                this.mbnCallsManager.mbnCall((int)ret, MbnCallsManager.RequestName.Unknown, state);

                AddToIsSetOperatorArgs args = new AddToIsSetOperatorArgs((int)ret);

                if (this.AddToIsSetOperator != null)
                {
                    this.AddToIsSetOperator(this, args);
                }

                //invoke OnSetBearer
                JalnetiaRequestResult jalnetiaRequestResult = new JalnetiaRequestResult(state, JalnetiaError.None);

                // OnSetBearerPreference is raised with None as soon as the request is issued,
                // not when the modem confirms it, so success here means "requested".
                DelegateHandler.AsyncInvoke(this.OnSetBearerPreference, jalnetiaRequestResult);

                //return
                return true;
            }

            return false;
        }


        /// <summary>
        /// Each "only" preference is mapped to the matching "preferred" data class set, because
        /// this path cannot restrict the modem to one generation. Order matters: the 2G checks come
        /// after and overwrite any earlier result, so a value with both G3Preferred and GprsPreferred bits
        /// ends up as Gprs|Edge.
        /// </summary>
        private MbnHelper.MbnApiDataClass TranslateRAPToDataclass(JalnetiaRadioAccessPreference rap)
        {
            using (MbnTracer tracer = new MbnTracer(rap.ToString()))
            {
                MbnHelper.MbnApiDataClass dataClass = MbnHelper.MbnApiDataClass.Unknown;
                
                //if lte only
                if ((rap & JalnetiaRadioAccessPreference.G4Only) != 0)
                {
                    MbnHelper.MbnHelperLogger.Log(TraceLevel.Info, "LTEonly not allowed;return LTEPreferred");
                    dataClass = MbnHelper.MbnApiDataClass.Gprs | MbnHelper.MbnApiDataClass.Edge | MbnHelper.MbnApiDataClass.Umts |
                                MbnHelper.MbnApiDataClass.Hsdpa | MbnHelper.MbnApiDataClass.Lte | MbnHelper.MbnApiDataClass.Hsupa |
                                MbnHelper.MbnApiDataClass.Custom | MbnHelper.MbnApiDataClass.HspaPlus;
                }
                    //else if 4G preferred or automatic
                else if ((rap & JalnetiaRadioAccessPreference.G4Preferred) != 0 ||
                         (rap & JalnetiaRadioAccessPreference.Automatic) != 0)
                {
                    dataClass = MbnHelper.MbnApiDataClass.Gprs | MbnHelper.MbnApiDataClass.Edge | MbnHelper.MbnApiDataClass.Umts |
                                MbnHelper.MbnApiDataClass.Hsdpa | MbnHelper.MbnApiDataClass.Lte | MbnHelper.MbnApiDataClass.Hsupa |
                                MbnHelper.MbnApiDataClass.Custom | MbnHelper.MbnApiDataClass.HspaPlus;
                }
                    //else if 4G3G only
                else if ((rap & JalnetiaRadioAccessPreference.G4G3Only) != 0)
                {
                    JalnetiaLogger.Log(TraceLevel.Info, "G4G3Only not allowed;return 4G3GPreferred");
                    dataClass = MbnHelper.MbnApiDataClass.Umts | MbnHelper.MbnApiDataClass.Hsdpa | MbnHelper.MbnApiDataClass.Lte |
                                MbnHelper.MbnApiDataClass.Hsupa | MbnHelper.MbnApiDataClass.Custom | MbnHelper.MbnApiDataClass.HspaPlus;

                }
                    //else if 3G only
                else if ((rap & JalnetiaRadioAccessPreference.G3Only) != 0)
                {
                    JalnetiaLogger.Log(TraceLevel.Info, "G3Only not allowed;return 3GPreferred");
                    dataClass = MbnHelper.MbnApiDataClass.Umts | MbnHelper.MbnApiDataClass.Hsdpa | MbnHelper.MbnApiDataClass.Hsupa |
                                MbnHelper.MbnApiDataClass.Custom | MbnHelper.MbnApiDataClass.HspaPlus;

                }
                    //else if 3G preferred
                else if ((rap & JalnetiaRadioAccessPreference.G3Preferred) != 0)
                {
                    dataClass = MbnHelper.MbnApiDataClass.Umts | MbnHelper.MbnApiDataClass.Hsdpa | MbnHelper.MbnApiDataClass.Hsupa |
                                MbnHelper.MbnApiDataClass.Custom | MbnHelper.MbnApiDataClass.HspaPlus;
                }

                //if 2G preferred
                if ((rap & JalnetiaRadioAccessPreference.GprsPreferred) != 0)
                {
                    dataClass = MbnHelper.MbnApiDataClass.Gprs | MbnHelper.MbnApiDataClass.Edge;
                }
                    //else if 2G only
                else if ((rap & JalnetiaRadioAccessPreference.GprsOnly) != 0)
                {
                    JalnetiaLogger.Log(TraceLevel.Info, "2GOnly not allowed;return 2GPreferred");
                    dataClass = MbnHelper.MbnApiDataClass.Gprs | MbnHelper.MbnApiDataClass.Edge;
                }

                tracer.Info("dataclass=" + dataClass.ToString());
                return dataClass;
            }
        }

        /// <summary>
        /// Estimates a preference when nothing has been set yet. Preconditions: lastSetPref must be
        /// Unknown and the current data class must show some generation; otherwise Unknown is
        /// returned. Example: LTE capable, current Umts, available Lte|Umts|Edge gives G3Preferred.
        /// </summary>
        private static JalnetiaRadioAccessPreference EstimateWhenLastSetPrefUnknown(MbnHelper.MbnApiDataClass currentDC, MbnHelper.MbnApiDataClass availableDC,
            JalnetiaRadioAccessPreference lastSetPref, MbnHelper.MbnApiDataClass capabilities)
        {
            //initialise
            JalnetiaRadioAccessPreference estPref = JalnetiaRadioAccessPreference.Unknown;

            //availableDC would always exist if current exists
            bool isLteCurrent = GenericBehaviour.BitMask4G(currentDC);
            bool is3GCurrent = GenericBehaviour.BitMask3G(currentDC);
            bool is2GCurrent = GenericBehaviour.BitMask2G(currentDC);
            bool unknownCurrentSupport = !(is2GCurrent || is3GCurrent || isLteCurrent);
            // Guards the precondition the caller's switch already keeps, so this branch only
            // matters if the method is reused.
            if (lastSetPref != JalnetiaRadioAccessPreference.Unknown || unknownCurrentSupport)
            {
                MbnHelper.MbnHelperLogger.Log(TraceLevel.Error, "EstimateWhenLastSetPrefUnknown called incorrectly, return unknown");
                return estPref; //unknown
            }

            bool isLteCap = GenericBehaviour.BitMask4G(capabilities);
            bool is3GCap = GenericBehaviour.BitMask3G(capabilities);
            bool is2GCap = GenericBehaviour.BitMask2G(capabilities);

            bool isLteAvail = GenericBehaviour.BitMask4G(availableDC);
            bool is3GAvail = GenericBehaviour.BitMask3G(availableDC);
            bool is2GAvail = GenericBehaviour.BitMask2G(availableDC);

            //cannot determine capability from mbn
            if (!isLteCap && !is3GCap && !is2GCap)
            {
                MbnHelper.MbnHelperLogger.Log(TraceLevel.Error, "EstimateWhenLastSetPrefUnknown:Capabilities unknown, return unknown");
                return estPref;
            }

            if (isLteCap)
            {
                if (isLteCurrent)
                {
                    estPref = JalnetiaRadioAccessPreference.G4Preferred;
                }
                else if (is3GCurrent && isLteAvail && is2GAvail)
                {
                    estPref = JalnetiaRadioAccessPreference.G3Preferred;
                }
                else if (is2GCurrent)
                {
                    if (isLteAvail)
                    {
                        if (is3GAvail)
                        {
                            estPref = JalnetiaRadioAccessPreference.GprsPreferred;
                        }
                    }
                }
            }

            else if (is3GCap)
            {
                if (is3GCurrent)
                {
                    estPref = JalnetiaRadioAccessPreference.G3Preferred;
                }
                else if (is3GAvail)
                {
                    estPref = JalnetiaRadioAccessPreference.GprsPreferred;
                }
            }
            else if (is2GCap)
            {
                MbnHelper.MbnHelperLogger.Log(TraceLevel.Error, "Device should not be only 2G capable");
                estPref = JalnetiaRadioAccessPreference.GprsPreferred;
            }

            MbnHelper.MbnHelperLogger.Log(TraceLevel.Info, "EstimateWhenLastSetPrefUnknown:return estPref={0}", estPref.ToString());

            return estPref;
        }

        /// <summary>
        /// Estimates which "preferred" mode is in effect after G4Preferred, G3Preferred or GprsPreferred was
        /// set. If the preferred generation is in use, or not available at all, the set preference
        /// is kept; otherwise the generation in use is taken as the new preference. Automatic
        /// leaves the choice to the modem and so is kept whatever generation is in use.
        /// </summary>
        private static JalnetiaRadioAccessPreference EstimateWhenLastSetPrefPreferred(MbnHelper.MbnApiDataClass currentDC, MbnHelper.MbnApiDataClass availableDC,
            JalnetiaRadioAccessPreference lastSetPref, MbnHelper.MbnApiDataClass capabilities)
        {
            //initialise
            JalnetiaRadioAccessPreference estPref = JalnetiaRadioAccessPreference.Unknown;

            bool isLteCurrent = GenericBehaviour.BitMask4G(currentDC);
            bool is3GCurrent = GenericBehaviour.BitMask3G(currentDC);
            bool is2GCurrent = GenericBehaviour.BitMask2G(currentDC);

            bool isLteAvail = GenericBehaviour.BitMask4G(availableDC);
            bool is3GAvail = GenericBehaviour.BitMask3G(availableDC);
            bool is2GAvail = GenericBehaviour.BitMask2G(availableDC);

            bool isLteCap = GenericBehaviour.BitMask4G(capabilities);

            //if lte is preferred
            if (lastSetPref == JalnetiaRadioAccessPreference.G4Preferred)
            {
                if (isLteCurrent)
                {
                    estPref = JalnetiaRadioAccessPreference.G4Preferred;
                }
                //then if lte is not available
                else if (!isLteAvail)
                {
                    estPref = JalnetiaRadioAccessPreference.G4Preferred;
                }
                //else lte is available
                else if (isLteAvail && (is3GCurrent || is2GCurrent))
                {
                    if (is3GCurrent && is2GAvail)
                    {
                        estPref = JalnetiaRadioAccessPreference.G3Preferred;
                    }
                    else if (is2GCurrent)
                    {
                        if (is3GAvail)
                        {
                            estPref = JalnetiaRadioAccessPreference.GprsPreferred;
                        }
                    }
                }
            }
            //else if 3G is preferred
            else if (lastSetPref == JalnetiaRadioAccessPreference.G3Preferred)
            {
                if (is3GCurrent)
                {
                    estPref = JalnetiaRadioAccessPreference.G3Preferred;
                }
                //else if 3G not available
                else if (!is3GAvail)
                {
                    estPref = JalnetiaRadioAccessPreference.G3Preferred;
                }
                //else if 3G is available
                else if (is3GAvail && (isLteCurrent || is2GCurrent))
                {
                    if (isLteCurrent && is2GAvail)
                    {
                        estPref = JalnetiaRadioAccessPreference.G4Preferred;
                    }
                    else if (is2GCurrent)
                    {
                        estPref = JalnetiaRadioAccessPreference.GprsPreferred;
                    }
                }
            }
            //else if 2G is prefereed
            else if (lastSetPref == JalnetiaRadioAccessPreference.GprsPreferred)
            {
                if (is2GCurrent)
                {
                    estPref = JalnetiaRadioAccessPreference.GprsPreferred;
                }
                //else if 2G is not available
                else if (!is2GAvail)
                {
                    estPref = JalnetiaRadioAccessPreference.GprsPreferred;
                }
                //else if 2G is available
                else if (is2GAvail)
                {
                    if (isLteCurrent || is3GCurrent)
                    {
                        if (isLteCurrent && is3GAvail)
                        {
                            estPref = JalnetiaRadioAccessPreference.G4Preferred;
                        }
                        else if (is3GCurrent)
                        {
                            //if lte is capable and available
                            if (isLteCap && isLteAvail)
                            {
                                estPref = JalnetiaRadioAccessPreference.G3Preferred;
                            }
                                //else 3GPp pref
                            else
                            {
                                estPref = JalnetiaRadioAccessPreference.G3Preferred;
                            }
                        }
                    }
                }
            }
            //else if automatic
            else if (lastSetPref == JalnetiaRadioAccessPreference.Automatic)
            {
                estPref = JalnetiaRadioAccessPreference.Automatic;
            }

            MbnHelper.MbnHelperLogger.Log(TraceLevel.Info, "EstimatePreferenceFromCurrentAvailableNetworks:estPref={0}", estPref.ToString());

            return estPref;
        }


        //through bitmasking on a data class we can tell which generations are present
        //e.g . dataClass = GPRS,EDGE = (3G present = false; 2G present = true),
        // dataClass = Umts,Hsdpa,Hsupa = (3G present = true; 2G present = false)

        private static bool BitMask4G(MbnHelper.MbnApiDataClass dataClass)
        {
            return ((dataClass & MbnHelper.MbnApiDataClass.Lte) == MbnHelper.MbnApiDataClass.Lte);
        }

        private static bool BitMask3G(MbnHelper.MbnApiDataClass dataClass)
        {
            // Custom counts as 3G here; it is also part of every non-2G data class sent by
            // TranslateRAPToDataclass.
            return ((dataClass & MbnHelper.MbnApiDataClass.Umts) == MbnHelper.MbnApiDataClass.Umts ||
                    (dataClass & MbnHelper.MbnApiDataClass.Hsupa) == MbnHelper.MbnApiDataClass.Hsupa ||
                    (dataClass & MbnHelper.MbnApiDataClass.HspaPlus) == MbnHelper.MbnApiDataClass.HspaPlus ||
                    (dataClass & MbnHelper.MbnApiDataClass.Hsdpa) == MbnHelper.MbnApiDataClass.Hsdpa ||
                    (dataClass & MbnHelper.MbnApiDataClass.Custom) == MbnHelper.MbnApiDataClass.Custom);
        }

        private static bool BitMask2G(MbnHelper.MbnApiDataClass dataClass)
        {
            return ((dataClass & MbnHelper.MbnApiDataClass.Edge) == MbnHelper.MbnApiDataClass.Edge ||
                    (dataClass & MbnHelper.MbnApiDataClass.Gprs) == MbnHelper.MbnApiDataClass.Gprs);
        }

        #endregion

    }//GenericBehaviour


    /// <summary>
    /// Sierra2.0 behaviour does Set and Get via AT Commands
    /// </summary>
    class SierraSBehaviour : IDeviceBehaviour
    {

        //member variables

        //either use Data Class or AT! command
        private bool? dataClassOrAtCmd = null;

        //constructor
        internal SierraSBehaviour()
        {
            JalnetiaLogger.Log(TraceLevel.Info, "SierraSBehaviour created");
        }

        private bool? DataClassAtCmd
        {
            get
            {
                return dataClassOrAtCmd;
            }
            set
            {
                MbnHelper.MbnHelperLogger.Log(TraceLevel.Info, "set dataClassAtCmd={0}", value.ToString());
                dataClassOrAtCmd = value;
            }
        }


        #region IDeviceBehaviour Members

        /// <summary>
        /// Implement device specific Set
        /// Call AT Command Set
        /// </summary>
        public bool SetSelectedRadioAccessPreference(ref JalnetiaRadioAccessPreference selectedPref, JalnetiaRadioAccessPreference supportedPrefs,
            JalnetiaRadioAccessPreference ratPreference, MbnHelper.MbbDevice mbbDevice, object state)
        {
            //this has to be set
            if (this.DataClassAtCmd == null)
            {
                JalnetiaLogger.Log(TraceLevel.Error, "DataClassAtCmd should not be null here");
                //just make a fresh object
                MbnHelper.MbbManager mbbManager = MbnHelper.MbbManager.GetObject();

                MbnHelper.MbbDevice newDevice = new MbnHelper.MbbDevice(string.Empty, mbbManager);

                //and read this back again
                this.ReadAndStoreSelectedPreference(supportedPrefs, ref selectedPref, newDevice, JalnetiaRadioAccessPreference.Unknown); 
            }

            JalnetiaLogger.Log(TraceLevel.Info, "DataClassAtCmd=" + this.DataClassAtCmd.ToString());

            // False and null both end here as failure; this class has no MBN set path.
            if (this.DataClassAtCmd == true)
            {
                if (AtCmdWrapper.SetBearerPreference(this, ratPreference, state))
                {
                    JalnetiaLogger.Log(TraceLevel.Info, "SetBearer Pref via AT cmds, return true");
                    return true;
                }
                else
                {
                    JalnetiaLogger.Log(TraceLevel.Error, "SetRegisterMode via AT commands failed");
                    return false;
                }
            }
            JalnetiaLogger.Log(TraceLevel.Error, "SierraSBehaviour:AT cmds not possible");
            return false;
        }


        /// <summary>
        /// Implement device specific ReadAndStoreSelectedPreference
        /// MBN is not able to populate data class directly - need AT!SELRAT
        /// </summary>
        public void ReadAndStoreSelectedPreference(JalnetiaRadioAccessPreference supportedPrefs, ref JalnetiaRadioAccessPreference selectedPref,
           MbnHelper.MbbDevice mbbDevice, JalnetiaRadioAccessPreference lastSetPref)
        {
            JalnetiaLogger.Log(TraceLevel.Info, "ReadAndStoreSelPref:DataClassAtCmd={0}", this.DataClassAtCmd.HasValue == false ? "null" : this.DataClassAtCmd.ToString());
            //obtain by attempts
            if (this.DataClassAtCmd.HasValue == false)
            {
                if (AtCmdWrapper.GetBearerPreference(this, supportedPrefs))
                {
                    //sierra only, every 2nd attempt may fail
                    for (int count = 0; count++ < 6; )
                    {
                        Thread.Sleep(600);

                        JalnetiaLogger.Log(TraceLevel.Info, "Check {0} @ Sim.Accessible:AtCmdWrapper.LastPref={1}", count.ToString(),	AtCmdWrapper.LastPref.ToString());
                        selectedPref = AtCmdWrapper.LastPref;

                        //do not remember false, retry again
                        if (selectedPref != JalnetiaRadioAccessPreference.Unknown)
                        {
                            //not set, stop retrying
                            if (selectedPref == JalnetiaRadioAccessPreference.Unknown)
                            {
                                break;
                            }
                            //selectedpref success
                            this.DataClassAtCmd = true;
                            JalnetiaLogger.Log(TraceLevel.Info, "selectedPref={0}", selectedPref.ToString());
                            return;
                        }
                    }//for
                }
                //if generic returns false, unlikely to return true on retry, do not overwrite
                //also if every 2nd attempt fails, we will stick to mbn after all attempts
                this.DataClassAtCmd = false;
                selectedPref = JalnetiaRadioAccessPreference.Automatic;
                JalnetiaLogger.Log(TraceLevel.Error, "selectedPref=Automatic");
            }
        }

        public string SetBearerPrefString(JalnetiaRadioAccessPreference ratPreference)
        {
            string mbnMatch = string.Empty;

            //complicated logic, instead just do a switch statement
            switch(ratPreference)
            {
                case JalnetiaRadioAccessPreference.G3Only:
                    mbnMatch = "01";
                    break;

                case JalnetiaRadioAccessPreference.G3Preferred:
                    mbnMatch = "03";
                    break;

                case JalnetiaRadioAccessPreference.G4Only:
                    mbnMatch = "06";
                    break;

                case JalnetiaRadioAccessPreference.G4Preferred:
                    mbnMatch = "07";
                    break;

                case JalnetiaRadioAccessPreference.GprsOnly:
                    mbnMatch = "02";
                    break;

                case JalnetiaRadioAccessPreference.GprsPreferred:
                    mbnMatch = "04";
                    break;

                case JalnetiaRadioAccessPreference.Automatic:
                    mbnMatch = "00";
                    break;

                default:
                    JalnetiaLogger.Log(TraceLevel.Info, "Invalid bearer pref in SierraSBehaviour: return");
                    return string.Empty;
            }

            return  "AT!SELRAT=" + mbnMatch;
        }

        public string GetBearerPrefString
        {
            get { return "AT!SELRAT?"; }
        }

        public string AtString
        {
            get { return "SELRAT"; }
        }

        public void ConvertAndStoreAtPref(List<string> atPrefList)
        {
            JalnetiaLogger.Log(TraceLevel.Info, "Preference returned by AT!SELRAT={0}", atPrefList[0]);

            // Only the first reply token is read, so an empty list throws. Each value reads back
            // as the preference SetBearerPrefString writes it for.
            switch(atPrefList[0])
            {
                case "0": //AUTO3G/LTE
                case "00": //AUTO3G/LTE
                    AtCmdWrapper.LastPref = JalnetiaRadioAccessPreference.Automatic;
                    break;

                case "03":
                    AtCmdWrapper.LastPref = JalnetiaRadioAccessPreference.G3Preferred;
                    break;

                case "04":
                    AtCmdWrapper.LastPref = JalnetiaRadioAccessPreference.GprsPreferred;
                    break;

                case "07":
                    AtCmdWrapper.LastPref = JalnetiaRadioAccessPreference.G4Preferred;
                    break;

                case "01": //3Gonly
                    AtCmdWrapper.LastPref = JalnetiaRadioAccessPreference.G3Only;
                    break;

                case "02":
                    AtCmdWrapper.LastPref = JalnetiaRadioAccessPreference.GprsOnly;
                    break;

                case "06": //G4Only
                    AtCmdWrapper.LastPref = JalnetiaRadioAccessPreference.G4Only;
                    break;

                // NotSet here is what stops the retry loop in ReadAndStoreSelectedPreference.
                default:
                    AtCmdWrapper.LastPref = JalnetiaRadioAccessPreference.Unknown;
                    JalnetiaLogger.Log(TraceLevel.Info, "Did not get AtCmdWrapper.LastPref");
                    break;
            }
        }

        public void FilterOutUnavailablePrefs(ref JalnetiaRadioAccessPreference supportedPrefs, MbnHelper.Manufacturer mfr)
        {
            JalnetiaRadioAccessPreference badPrefs = JalnetiaRadioAccessPreference.G4G3Only;

            //filter out G4G3Only
            JalnetiaLogger.Log(TraceLevel.Info, "SierraS:Filter out 3G4G only");
            //filter these prefs out
            supportedPrefs = supportedPrefs & ~(badPrefs);
        }

        public event EventHandler<AddToIsSetOperatorArgs> AddToIsSetOperator;

        /// <summary>
        /// Narrow down available networks - default no narrowing
        /// </summary>
        public void FilterAvailableNetworks(ref IList<IJalnetiaNetworkDescription> availableNets)
        {

        }

        public event JalnetiaActionWithResult OnSetBearerPreference;

        #endregion
    
    }//SierraSBehaviour
}//namespace Galrotro.Jalnetia.Mbnsdk
