using System;
using System.Linq;
using System.Text;
using Galrotro.LogEngine;
using Galrotro.Core.Contracts;
using Galrotro.Data;
using Galrotro.Base.Contracts;
using Galrotro.DeviceAccess.Contracts;

namespace Galrotro.BusinessLogic
{
    /// <summary>
    /// Wwan wan Profile
    /// </summary>   
    internal class WwanConnectionProfile :
        IWwanConnectionProfile
    {
        /// <summary>
        /// property Name
        /// </summary>
        public string Name { get { return this.name; } }

        /// <summary>
        /// Whether VC should start with connect in case VPN is ON
        /// </summary>
        public bool AutoVpn
        {
            get
            {
                Validator();
                return this.autoVpn;
            }
            set
            {
                // Validating before the equality check makes even a no-change assignment throw on
                // an invalidated profile.
                Validator();
                if (this.autoVpn == value) return;
                this.autoVpn = value;
            }
        }

        /// <summary>
        /// transport mode Behaviour
        /// ConnectionBehaviour
        /// </summary>
        public SwitchingBehaviourMode SwitchingBehaviour
        {
            get
            {
                Validator();
                // Any ConnectionBehaviour value not listed here throws NotSupportedException, so a
                // new enum member needs a case here.
                switch (preference.ConnectionBehaviour)
                {
                    case ConnectionBehaviour.warn:
                        return SwitchingBehaviourMode.Notify;

                    case ConnectionBehaviour.close:
                        return SwitchingBehaviourMode.Silent;

                    case ConnectionBehaviour.defer:
                        return SwitchingBehaviourMode.Prompt;
                    default:
                        throw new NotSupportedException();
                };
            }
        }

        public ConnectionPreference Preference
        {
            get
            {
                Validator();
                return this.preference;
            }
        }

        /// <summary>
        /// isValid
        /// </summary>
        public bool IsValidObject
        {
            get
            {
                return isValidObject;
            }
        }

        /// <summary>
        /// interface
        /// </summary>
        public IInterface Interface
        {
            get { return null; }
        }

        public bool IsWebSession
        {
            get
            {
                // This getter skips Validator, so it still answers after invalidation; a null
                // preference counts as not web-based.
                if (preference != null && preference.Account == AccountType.Web)
                    return true;
                return false;
            }
        }

        /// <summary>
        /// Compares two WwanConnectionProfile objects with respect to equality
        /// </summary>
        public static bool operator ==(WwanConnectionProfile lhsCP, WwanConnectionProfile rhsCP)
        {
            // The casts to object keep these null checks from calling this operator again; a null
            // left side with a non-null right side gives false.
            if ((object)lhsCP == null && (object)rhsCP == null)
                return true;
            else if ((object)lhsCP != null)
                return lhsCP.Equals(rhsCP);

            return false;
        }

        /// <summary>
        /// Compares two WwanConnectionProfile objects with respect to equality
        /// </summary>
        public static bool operator !=(WwanConnectionProfile lhsCP, WwanConnectionProfile rhsCP)
        {
            // Defined through == so the two operators cannot disagree.
            return !(lhsCP == rhsCP);
        }

        /// <summary>
        /// Compares the current wwanConnectionProfile object with respect to equality
        /// </summary>
        public bool Equals(IConnectionProfile connectionProfile)
        {
            if (connectionProfile == null)
                return false;

            WwanConnectionProfile profile = connectionProfile as WwanConnectionProfile;

            if (profile == null)
                return false;

            // The fields are read directly, so an invalidated profile on either side is compared
            // rather than validated.
            return this.name.Equals(profile.Name) &&
                   this.autoVpn == profile.autoVpn &&
                   ((object)this.preference).Equals(profile.preference) &&
                   this.isValidObject == profile.IsValidObject;
        }

        /// <summary>
        /// Converts the WwanConnectionProfile to its equivalent string representation
        /// </summary>
        public override string ToString()
        {
            StringBuilder s = new StringBuilder();
            s.Append("WwanConnectionProfile => " + name);
            s.Append("; autoVpn:" + autoVpn);
            // Unlike IsWebSession, this assumes preference is not null, and it skips Validator so
            // an invalidated profile can still be logged.
            s.Append("; preference:" + preference.ToString());
            s.Append("; isValidObject:" + isValidObject);
            return s.ToString();
        }

        /// <summary>
        /// WwanConnectionProfile constructor
        /// </summary>
        internal WwanConnectionProfile(WwanManager parent, string name, bool autoVpn, ConnectionPreference preference)
        {
            // parent
            this.parent = parent;

            // name
            this.name = name;

            // autoVpn
            this.autoVpn = autoVpn;

            // preference
            this.preference = preference;

            // isValidObject
            this.isValidObject = true;
        }

        /// <summary>
        /// invalidates the object
        /// </summary>
        internal void Invalidate()
        {
            // There is no way back to valid: afterwards AutoVpn, Preference and SwitchingBehaviour
            // throw, while Name, IsValidObject, IsWebSession and ToString still answer.
            this.isValidObject = false;
        }

        /// <summary>
        /// validate if object is healthy
        /// </summary>
        private void Validator()
        {
            if (!isValidObject)
                throw new InvalidWwanConnectionProfile();
        }

#pragma warning disable 169
        private readonly static Logger logger = LoggerProvider.GetKnownLogger(KnownLoggerType.CP, "*Wco Prf*");
#pragma warning restore 169

#pragma warning disable 169
        private readonly WwanManager parent;
#pragma warning restore 169
        private readonly string name;
        private readonly ConnectionPreference preference;

        private bool autoVpn;
        private bool isValidObject;
    }
}
