using System;
using System.Runtime.InteropServices;
using System.ComponentModel;

namespace Galrotro.Data
{
    /// <summary>
    /// Represents all WAN related states (QUALALIA = Galrotro Mobile Connect)
    /// </summary>
    [Serializable]
    [ClassInterface(ClassInterfaceType.AutoDispatch)]
    public  class States
    {
        #region C'tor/Dtor

        /// <summary>
        /// We must know, which mobile state to use (Smart or Classic XCard).
        /// </summary>
        public States(Galrotro.Data.State mobileState)
        {
            // Created, DisplayName and QualaliaStarted are not set here. Created stays
            // DateTime.MinValue and DisplayName stays null until Reset. MobileState is fixed at
            // construction and has no public setter.
            this.Info = String.Empty;
            this.Caller = String.Empty;
            this.ServiceType = ServiceType.None;
            this.MobileState = mobileState;
            this.SwitchingBehaviour = SwitchingBehaviourMode.Manual;
        }

        /// <summary>
        /// Do an explicit reset
        /// </summary>
        /// <param name="additionalInformation">Will be set to member info.</param>
        public void Reset(String additionalInformation)
        {
            // Resets everything except MobileState, which keeps the value passed to the
            // constructor. Created is taken as local time.
            this.Created = DateTime.Now;
            this.QualaliaStarted = false;
            this.State = Data.State.Unknown;
            this.Info = additionalInformation;
            // Records who called Reset as "Class:Method" without a namespace, because GetCaller
            // skips its own frame and Reset's.
            this.Caller = Utilities.GetCaller();
            this.ServiceType = ServiceType.None;
            this.DisplayName = string.Empty;
            this.NbAvailableWlans = 0;
            this.SwitchingBehaviour = SwitchingBehaviourMode.Manual;
        }

        #endregion

        /// <summary>
        /// Return the time of creation of this object.
        /// </summary>
        public DateTime Created { get; set; }

        #region Qualalia info flags
        /// <summary>
        /// At least one QUALALIA service has been started. Use empty constructor to reset this flag only. Thus, don't use this flag,
        /// when the XCard has not been used in this application instance, yet.
        /// </summary>
        public Boolean QualaliaStarted { get; set; }

        /// <summary>
        /// Indicates, that a network is available (or already connected)
        /// </summary>
        public Boolean NetworkAvailable
        {
            // True only for the Connected, NotConnected, Connecting, Disconnecting and
            // PppConnected mobile states.
            get
            {
                return IsSimAccessible(true);
            }
        }

        /// <summary>
        /// Indicates, whether a SIM is available (even if pin protected) - no matter, if a time connection does exist!
        /// </summary>
        public Boolean SimAccessible
        {
            get
            {
                // Also true for SearchingForNetwork, SearchingForSpecNetwork and NoNetwork.
                return IsSimAccessible(false);
            }
        }
        #endregion

        /// <summary>
        /// Provides the current state as snapshot object. Don't rely on this!
        /// </summary>
        public State State { get; set; }

        /// <summary>
        /// Provides information texts (like errors) - more details.
        /// </summary>
        public String Info { get; private set; }
        /// <summary>
        /// Tells the caller of the XCard.Wan.GetInfo function.
        /// </summary>
        public String Caller { get; private set; }

        /// <summary>
        /// Hold the current GSM service state (if available).
        /// </summary>
        public ServiceType ServiceType { get; set; }

        /// <summary>
        /// Pass operator's name, if GSM is registered at network, otherwise null.
        /// </summary>
        public String DisplayName { get; set; }

        /// <summary>
        /// Amount of currently available vWLANs
        /// </summary>
        public Int32 NbAvailableWlans { get; set; }

        /// <summary>
        /// Switching vWLAN on/off is done manually if true, otherwise automatically
        /// </summary>
        public SwitchingBehaviourMode SwitchingBehaviour { get; set; }

        /// <summary>
        /// Paired mobile state
        /// </summary>
        public State MobileState { get; private set; }

        /// <summary>
        /// Returns a short version of the member variables
        /// </summary>
        public override String ToString()
        {
            return "Created=" + Created.ToString("s") +
                ";Started=" + QualaliaStarted +
                ";ServiceType=" + ServiceType + "|" + DisplayName +
                ";Network=" + NetworkAvailable + ";Sim=" + SimAccessible +
                ";Wlans=" + NbAvailableWlans +
                ";State=" + State +
                ";Mobile=" + MobileState +
                ";SwitchingBehaviour=" + SwitchingBehaviour +
                ";Info=" + Info + "|" + Caller;
        }

        /// <summary>
        /// Works with <see cref="MobileState"/>.
        /// </summary>
        /// <param name="checkAlsoNetworkAvailability">If true, also checks, whether a connection is established.</param>
        /// <returns>Whether PIN check succeeded or not.</returns>
        private Boolean IsSimAccessible(Boolean checkAlsoNetworkAvailability)
        {
            // Checks MobileState, not State. PinRequired counts as inaccessible. The searching and
            // no-network states count only when network availability is not asked for. Unknown and
            // any state not listed give false, so new enum members are treated as inaccessible.
            switch (MobileState)
            {
                // No
                case State.Initialization: 
                case State.SearchForDevice:
                case State.MobileDeviceDetected:
                case State.NoDevice:
                case State.NoSim:
                case State.PinRequired:
                case State.InvalidSim:
                    return false;

                // Maybe
                case State.SearchingForNetwork:
                case State.SearchingForSpecNetwork:
                case State.NoNetwork:
                    return (!checkAlsoNetworkAvailability);

                // Yes
                case State.Connected:
                case State.NotConnected:
                case State.Connecting:
                case State.Disconnecting:
                case State.PppConnected:
                case State.NetworkIsReady: // the core's name for a registered SIM that is not connected
                    return true;

                // No, we are missing something ....
                case State.DeviceDisabled:
                case State.HardwareDisabled:
                case State.DevicePoweringOff:
                case State.DevicePoweringOn:
                    return false;

                // Well ...
                case State.Unknown:
                default:
                    return false;
            }
        }
    }
}
