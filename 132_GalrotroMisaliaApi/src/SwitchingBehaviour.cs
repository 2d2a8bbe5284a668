using Galrotro.MisaliaApi.Contracts;

namespace Galrotro.MisaliaApi {
    /// <summary>
    /// Represents the switching behaviour configuration.
    /// </summary>
    public class SwitchingBehaviour : ISwitchingBehaviour {
        /// <summary>
        /// Retrieves the state of AutoDisconnectManual.
        /// </summary>
        /// <value>true: Manual disconnection triggers disconnection for all active services.</value>
        public bool AutoDisconnectManual {
            // Plain settings container; no check keeps the Prevent and Prompt flags consistent
            // with each other.
            get;
            set;
        }

        /// <summary>
        /// Retrieves the state of ConnectionSpecific.
        /// </summary>
        /// <value>true: ConnectionSpecific is enabled.</value>
        public bool ConnectionSpecific {
            get;
            set;
        }

        /// <summary>
        /// Retrieves the state of HasSpecialModeChange.
        /// </summary>
        /// <value>true: HasSpecialModeChange is set.</value>
        public bool HasSpecialModeChange {
            get;
            set;
        }

        /// <summary>
        /// Retrieves the switching mode.
        /// </summary>
        /// <value>One-of the possible switching modes.</value>
        public SwitchingBehaviourMode OnButtonSwitchingMode {
            // OnButtonSwitchingMode and SwitchingMode are separate values of the same enum;
            // setting one does not change the other.
            get;
            set;
        }

        /// <summary>
        /// Retrieves the state of PreventWhenBusy.
        /// </summary>
        /// <value>true: Prevent switching when busy enabled.</value>
        public bool PreventWhenBusy {
            get;
            set;
        }

        /// <summary>
        /// Retrieves the state of PreventWhenNew.
        /// </summary>
        /// <value>>0: Switching will be disabled for any new connections.</value>
        public int PreventWhenNew {
            // Per the documented meaning, any value above 0 disables switching for new
            // connections; 0 and negative values leave it on.
            get;
            set;
        }

        /// <summary>
        /// Retrieves the state of PreventWhenRoaming.
        /// </summary>
        /// <value>true: Switching is disabled in roaming.</value>
        public bool PreventWhenRoaming {
            get;
            set;
        }

        /// <summary>
        /// Retrieves the state of PreventWhenVpn.
        /// </summary>
        /// <value>true: Switching is disabled when VPN is running.</value>
        public bool PreventWhenVpn {
            get;
            set;
        }

        /// <summary>
        /// Retrieves the state of PreventWhenWebSessions.
        /// </summary>
        /// <value>true: Switching is disabled while browsing the internet.</value>
        public bool PreventWhenWebSessions {
            get;
            set;
        }

        /// <summary>
        /// Retrieves the state of PromptWhenBusy.
        /// </summary>
        /// <value>true: ABC will inquire the user before switching when in the middle of a call or data transfer.</value>
        public bool PromptWhenBusy {
            get;
            set;
        }

        /// <summary>
        /// Retrieves the state of PromptWhenRoaming.
        /// </summary>
        /// <value>true: ABC will inquire the user before switching in roaming.</value>
        public bool PromptWhenRoaming {
            get;
            set;
        }

        /// <summary>
        /// Retrieves the state of PromptWhenVpn.
        /// </summary>
        /// <value>true: ABC will inquire before switching when VPN is running.</value>
        public bool PromptWhenVpn {
            get;
            set;
        }

        /// <summary>
        /// Retrieves the state of PromptWhenWebSessions.
        /// </summary>
        /// <value>true: ABC will inquire before switching while browsing the internet.</value>
        public bool PromptWhenWebSessions {
            get;
            set;
        }

        /// <summary>
        /// Retrieves the state of RememberOnButtonMode.
        /// </summary>
        /// <value>true: Remembers the mode chosen by the user when switching.</value>
        public bool RememberOnButtonMode {
            get;
            set;
        }

        /// <summary>
        /// Retrieves the state of RequestDecisionInManualMode.
        /// </summary>
        /// <value>true: Prompt user in manual mode too.</value>
        public bool RequestDecisionInManualMode {
            get;
            set;
        }

        /// <summary>
        /// Retrieves the state of RestrictToNewWwan.
        /// </summary>
        /// <value>true: Restricts the switching when NEW WWAN connection are first established.</value>
        public bool RestrictToNewWwan {
            get;
            set;
        }

        /// <summary>
        /// Retrieves the state of StepDownPeriod.
        /// </summary>
        /// <value>!0: Switching will come to a halt if there are more than StepDownPeriod switches.</value>
        public int StepDownPeriod {
            // Per the documented meaning, a nonzero value halts switching after that many
            // switches.
            get;
            set;
        }

        /// <summary>
        /// Retrieves the state of SuspendMethod
        /// </summary>
        /// <value>Returns one-of the possible suspend methods.</value>
        public AbcSuspendMethod SuspendMethod {
            get;
            set;
        }

        /// <summary>
        /// Retrieves the state of SwitchingMode
        /// </summary>
        /// <value>Returns one-of the possible switching modes.</value>
        public SwitchingBehaviourMode SwitchingMode {
            get;
            set;
        }
    }
}
