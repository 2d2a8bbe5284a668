using System;
using Galrotro.MisaliaApi.Contracts;

namespace Galrotro.MisaliaApi {
    /// <summary>
    /// Represents the MisaliaApi of type AlwaysBestConnected.
    /// </summary>
    public class AlwaysBestConnected : IAlwaysBestConnected {
        /// <summary>
        /// Retrieves the <see cref="IAutoVpn">IAutoVpn</see> configuration.
        /// </summary>
        /// <value><see href="IAutoVpn">See IAutoVpn.</see></value>
        public IAutoVpn AutoVpn {
            // Only this class can assign the AutoVpn configuration; callers read it but cannot
            // replace the instance.
            get;
            private set;
        }

        /// <summary>
        /// Checks if the MISALIA feature is provisioned.
        /// </summary>
        public bool Feature {
            get;
            private set;
        }

        /// <summary>
        /// Accesses the service modules used for connections outside the country.
        /// </summary>
        public IServiceModules International {
            // International, National and NoAbc are separate collections, so a module type may
            // appear in more than one of them.
            get;
            private set;
        }

        /// <summary>
        /// Accesses the service modules used for connections inside the country.
        /// </summary>
        public IServiceModules National {
            get;
            private set;
        }

        /// <summary>
        /// Accesses the service modules not used for connections.
        /// </summary>
        public IServiceModules NoAbc {
            get;
            private set;
        }

        /// <summary>
        /// Checks if the current SIM is registered.
        /// </summary>
        public bool Subscribed {
            // Read-only to callers; like Feature and SubscriptionPlmn, it holds whatever this
            // class last assigned.
            get;
            private set;
        }

        /// <summary>
        /// Check if the current scenario is corporate.
        /// </summary>
        public bool InCorporateScenario {
            get;
            private set;
        }

        /// <summary>
        /// Gets or sets the corporate anchor point configuration.
        /// </summary>
        public IAnchorPoint CorporateAnchorPoint {
            // Unlike most members here, the corporate anchor point and switching behaviour can be
            // replaced by callers.
            get;
            set;
        }

        /// <summary>
        /// Retrieves the registered PLMN.
        /// </summary>
        public string SubscriptionPlmn {
            get;
            private set;
        }

        /// <summary>
        /// Accesses the <see cref="ISwitchingBehaviour">ISwitchingBehaviour</see> configuration.
        /// </summary>
        /// <value><see href="ISwitchingBehaviour">See ISwitchingBehaviour.</see></value>
        public ISwitchingBehaviour SwitchingBehaviour {
            get;
            set;
        }

        /// <summary>
        /// Manually pauses the MisaliaApi.
        /// </summary>
        public void Pause() {
        }

        /// <summary>
        /// Manually resumes the MisaliaApi.
        /// </summary>
        public void Resume() {
        }

        /// <summary>
        /// Updates the configuration.
        /// </summary>
        public void Update() {
        }

        /// <summary>
        /// Returns the MisaliaApi type.
        /// </summary>
        public MisaliaApiType Type {
            // Always reports ABC, whatever the properties hold.
            get { return MisaliaApiType.ABC; }
            }

        /// <summary>
        /// Internal print method.
        /// </summary>
        /// <param name="msg">Message to print.</param>
        public void Log(string msg) {
            // Both overloads forward to the static MisaliaApi logger, so output from this instance is
            // not kept apart from other MisaliaApi output.
            MisaliaApi.Log(msg);
        }

        /// <summary>
        /// Internal print method.
        /// </summary>
        /// <param name="msg">Message format to print.</param>
        /// <param name="args">Format arguments.</param>
        public void Log(string msg, params Object[] args) {
            MisaliaApi.Log(msg, args);
        }
    }
}
