using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using Galrotro.Jalnetia.Contracts;
using MbnHelper;

namespace Galrotro.Jalnetia.Mbnsdk
{
    /// <summary>
    /// Device behaviour that reads and sets the preferred network type through the ZSNT AT command
    /// instead of the broadband API.
    /// </summary>
    class ZteBehaviour : IDeviceBehaviour
    {
        /// <summary>
        /// Three states: null means the AT path has not been probed yet, true means ZSNT answered
        /// with a valid preference, false means AT commands are not used for this device.
        /// </summary>
        private Nullable<bool> dataClassAtCmd = null;
        private Nullable<bool> DataClassAtCmd
        {
            get { return dataClassAtCmd; }
            set
            {
                MbnHelperLogger.Log(TraceLevel.Info, "set dataClassAtCmd={0}", value.ToString());
                dataClassAtCmd = value;
            }
        }

        internal ZteBehaviour()
        {
            JalnetiaLogger.Log(TraceLevel.Info, "ZteBehaviour created");
        }

        // If AT command are available, indicate use AT commands and return true;
        public bool SetSelectedRadioAccessPreference(ref JalnetiaRadioAccessPreference selectedPref,
                                             JalnetiaRadioAccessPreference supportedPrefs,
                                             JalnetiaRadioAccessPreference ratPreference, MbbDevice mbbDevice,
                                             object state)
        {
            // First time read and set DataClassAtCmd
            if (DataClassAtCmd == null)
            {
                // Normally ReadAndStoreSelectedPreference has run first; this branch probes now so
                // the AT decision below is never made on an unprobed state.
                JalnetiaLogger.Log(TraceLevel.Error, "DataClassAtCmd should not be null here");

                MbbManager mbbManager = MbbManager.GetObject();
                // A device with an empty id is built only to satisfy the signature; the probe
                // below does not pass it on to the AT layer.
                MbbDevice device = new MbbDevice(string.Empty, mbbManager);
                ReadAndStoreSelectedPreference(supportedPrefs, ref selectedPref, device, JalnetiaRadioAccessPreference.Unknown);
            }

            JalnetiaLogger.Log(TraceLevel.Info, "DataClassAtCmd=" + DataClassAtCmd);
            // Only an explicit true uses AT commands; false skips straight to returning false so
            // the caller can fall back to the broadband API.
            if (DataClassAtCmd == true)
            {
                if (AtCmdWrapper.SetBearerPreference(this, ratPreference, state) == true)
                {
                    JalnetiaLogger.Log(TraceLevel.Info, "SetBearer Pref via AT cmds, return true");
                    return true;
                }
                else
                {
                    JalnetiaLogger.Log(TraceLevel.Error, "SetRegisterMode via AT commands failed");
                    // A false return here and below both tell the caller the preference was not
                    // applied through AT commands.
                    return false;   // AT command failed, try MBN sdk commands
                }
            }
            
            JalnetiaLogger.Log(TraceLevel.Error, "ZteBehaviour:AT cmds not possible");
            return false;   // AT command not possible, no supported pref data, return
        }

        // Read the selected preference via AT commands and check the value returned up to 6 times.
        // If device returns unsupported, don't use AT commands.
        // If device returns invalid value, retry 6 times before going to Automatic pref.
        public void ReadAndStoreSelectedPreference(JalnetiaRadioAccessPreference supportedPrefs, ref JalnetiaRadioAccessPreference selectedPref,
                                         MbbDevice mbbDevice, JalnetiaRadioAccessPreference lastSetPref)
        {
            // Probing happens only once; when DataClassAtCmd is already true or false this method
            // only logs and leaves selectedPref unchanged.
            JalnetiaLogger.Log(TraceLevel.Info, "ReadAndStoreSelPref:DataClassAtCmd={0}", 
                (DataClassAtCmd == null) ? "null" : DataClassAtCmd.ToString());

            // Use At cmds, device does not provide a supportedPref
            if (DataClassAtCmd == null)
            {
                // GetBearerPreference only starts the query; the answer arrives later through
                // ConvertAndStoreAtPref into AtCmdWrapper.LastPref, hence the polling loop.
                if (AtCmdWrapper.GetBearerPreference(this, supportedPrefs) == true)
                {
                    // Sleep for 3.6 secs
                    int i = 0;
                    // Polls at most 6 times at 600 ms each, so the wait is capped at about 3.6 s
                    // before falling back.
                    while (i++ < 6)
                    {
                        Thread.Sleep(600);
                        JalnetiaLogger.Log(TraceLevel.Info, "Check {0} @ Sim.Accessible:AtCmdWrapper.LastPref={1}", 
                            i.ToString(), AtCmdWrapper.LastPref.ToString());
                        // selectedPref is overwritten on every poll, so on fallback it is replaced
                        // by Automatic below rather than keeping an intermediate value.
                        selectedPref = AtCmdWrapper.LastPref;

                        // Check value returned. If preference is reported as unsupported then we stop using At commands
                        if (selectedPref != JalnetiaRadioAccessPreference.NotSupported)
                        {
                            // since NotSupported pref is not returned, we exit for loop and use AT cmds hereon
                            if (selectedPref != JalnetiaRadioAccessPreference.Unknown)
                            {
                                DataClassAtCmd = true;    // AT commands
                                JalnetiaLogger.Log(TraceLevel.Info, "selectedPref={0}", selectedPref.ToString());
                                return;
                            }
                            else
                            {
                                // Unknown means no answer yet, so keep polling; NotSupported means
                                // the device answered but the reply is unusable, so stop at once.
                                continue;    // Retry with ZSNT till 6 times @ 0.6s timeout
                            }
                        }
                        else
                        {
                            break;
                        }
                    }
                }

                // If unable to read AT return
                DataClassAtCmd = false;
                // Any failure, timeout or NotSupported reply disables AT commands for good and
                // reports Automatic as the selected preference.
                selectedPref = JalnetiaRadioAccessPreference.Automatic;
                JalnetiaLogger.Log(TraceLevel.Error, "selectedPref=Automatic");
                return;
            }
        }

        /// <summary>
        /// Builds the ZSNT set command; the three fields match what ConvertAndStoreAtPref decodes,
        /// e.g. G4G3Only gives "AT+ZSNT=0,0,3".
        /// </summary>
        public string SetBearerPrefString(JalnetiaRadioAccessPreference ratPreference)
        {
            string atString = string.Empty;
            switch (ratPreference)
            {
                case JalnetiaRadioAccessPreference.G3Only: atString = "2,0,0"; break;
                case JalnetiaRadioAccessPreference.G4Only: atString = "0,0,2"; break;
                case JalnetiaRadioAccessPreference.GprsPreferred: atString = "6,0,0"; break;
                case JalnetiaRadioAccessPreference.G4G3Only: atString = "0,0,3"; break;
                case JalnetiaRadioAccessPreference.GprsOnly: atString = "1,0,0"; break;
                case JalnetiaRadioAccessPreference.G4Preferred: atString = "0,0,1"; break;
                case JalnetiaRadioAccessPreference.G3Preferred: atString = "7,0,0"; break;
                case JalnetiaRadioAccessPreference.Automatic: atString = "0,0,0"; break;
                default:
                    JalnetiaLogger.Log(TraceLevel.Error, "Invalid bearer pref in ZteBehaviour: return");
                    // An empty string means the preference has no ZSNT form; callers must not send
                    // it.
                    return string.Empty;
            }
            
            return "AT+ZSNT=" + atString;
        }

        public string GetBearerPrefString
        {
            get
            {
                return "AT+ZSNT?";
            }
        }

        public string AtString
        {
            get
            {
                return "ZSNT";
            }
        }

        /// <summary>
        /// Decodes a ZSNT reply split into fields; the first field selects a fixed mode, and only
        /// mode "0" consults the third field.
        /// </summary>
        public void ConvertAndStoreAtPref(List<string> atPrefList)
        {
            // Fewer than three fields cannot be decoded, and storing NotSupported makes the polling
            // loop stop AT use instead of retrying.
            if (atPrefList.Count < 3)
            {
                JalnetiaLogger.Log(TraceLevel.Error, "atPrefList.Count={0}; Invalid; return Unsupported", atPrefList.Count);
                AtCmdWrapper.LastPref = JalnetiaRadioAccessPreference.NotSupported;
                return;
            }

            JalnetiaLogger.Log(TraceLevel.Info, "Preference returned by ZSNT={0},{1},{2}", 
                atPrefList[0], atPrefList[1], atPrefList[2]);
            switch (atPrefList[0])
            {
                // Mode "0" defers to the third field, e.g. "0,0,2" maps to G4Only, mirroring
                // SetBearerPrefString.
                case "0": AtCmdWrapper.LastPref = Process2G3G4G(atPrefList[2]); return;
                case "1": AtCmdWrapper.LastPref = JalnetiaRadioAccessPreference.GprsOnly; return;
                case "2": AtCmdWrapper.LastPref = JalnetiaRadioAccessPreference.G3Only; return;
                case "6": AtCmdWrapper.LastPref = JalnetiaRadioAccessPreference.GprsPreferred; return;
                case "7": AtCmdWrapper.LastPref = JalnetiaRadioAccessPreference.G3Preferred; return;
            }

            // if control comes here, it means response is NotSupported and hence NotSupported pref is to be set.
            AtCmdWrapper.LastPref = JalnetiaRadioAccessPreference.NotSupported;
            JalnetiaLogger.Log(TraceLevel.Info, "ZSNT returned invalid preference");
        }

        /// <summary>
        /// Maps the third ZSNT field used with mode "0"; any other value yields NotSupported.
        /// </summary>
        private JalnetiaRadioAccessPreference Process2G3G4G(string pref_acq)
        {
            switch (pref_acq)
            {
                case "0": return JalnetiaRadioAccessPreference.Automatic;
                case "1": return JalnetiaRadioAccessPreference.G4Preferred;
                case "2": return JalnetiaRadioAccessPreference.G4Only;
                case "3": return JalnetiaRadioAccessPreference.G4G3Only;
            }

            JalnetiaLogger.Log(TraceLevel.Info, "ZSNT returned invalid preference");
            return JalnetiaRadioAccessPreference.NotSupported;
        }

        /// <summary>
        /// Nothing to filter for this device family; the supported preferences are left as they
        /// are.
        /// </summary>
        public void FilterOutUnavailablePrefs(ref JalnetiaRadioAccessPreference supportedPrefs, Manufacturer mfr)
        {
        }

        public event EventHandler<AddToIsSetOperatorArgs> AddToIsSetOperator;

        public void FilterAvailableNetworks(ref IList<IJalnetiaNetworkDescription> availableNets)
        {
        }

        public event JalnetiaActionWithResult OnSetBearerPreference;
    }
}
