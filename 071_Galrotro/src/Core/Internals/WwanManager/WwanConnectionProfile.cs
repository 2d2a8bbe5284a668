/*
 * Holds one mobile-broadband connection profile: its name, an auto-VPN setting and a
 * ConnectionPreference record. It also carries a validity flag that the owning manager can clear
 * through Invalidate. Once the flag is cleared, the guarded members throw
 * InvalidWwanConnectionProfile through Validator, while Name, IsValidObject and IsWebSession stay
 * readable. Equality compares name, auto-VPN, preference and validity, and PreferenceIsEqual
 * compares a preference record field by field.
 */
using System;
using System.Text;
using Galrotro.Core.Contracts;
using Galrotro.Core.Interfaces;
using Galrotro.Data;
using Galrotro.LogEngine;

namespace Galrotro.Core.Internals.WwanManager
{
    internal class WwanConnectionProfile : IWwanConnectionProfile, IConnectionProfile
    {
        readonly WwanManager parent;
        readonly string name;
        bool autoVpn;
        readonly ConnectionPreference preference;
        /// <summary>
        /// Starts true in the constructor; only Invalidate sets it false, and nothing sets it back.
        /// </summary>
        bool isValidObject;

        private static readonly Logger logger = LoggerProvider.GetKnownLogger(KnownLoggerType.WwanConnection, "*Wco Prf*");
        #region IL1ConnectionProfile Members

        public string Name
        {
            get{ return this.name; }
        }

        /// <summary>
        /// Both get and set run Validator; the setter assigns only on change.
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
                Validator();
                if (this.autoVpn != value)
                {
                    this.autoVpn = value;
                }
            }
        }

        /// <summary>
        /// Maps the preference's connection behaviour onto switching modes, e.g.
        /// WiFiThenMobileBroadband becomes WlanSwitching; any other behaviour throws
        /// NotSupportedException.
        /// </summary>
        public SwitchingBehaviourMode SwitchingBehaviour
        {
            get
            {
                Validator();
                switch (this.preference.ConnectionBehaviour)
                {
                    case ConnectionBehaviour.WiFiThenMobileBroadband:
                        return SwitchingBehaviourMode.WlanSwitching;

                    case ConnectionBehaviour.MobileBroadbandOnly:
                        return SwitchingBehaviourMode.WwanOnly;

                    case ConnectionBehaviour.WiFiOnly:
                        return SwitchingBehaviourMode.OnlyWlanSwitching;

                    default:
                        throw new NotSupportedException();
                }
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

        #endregion

        #region IConnectionProfile Members

        public bool IsValidObject
        {
            get { return this.isValidObject; }
        }

        /// <summary>
        /// Reads the field directly instead of going through Preference, so it never validates and
        /// returns false for a null preference; true only for the WEB account type.
        /// </summary>
        public bool IsWebSession
        {
            get
            {
                if (this.preference != null && this.preference.Account == AccountType.WEB)
                { return true; }
                return false;
            }
        }

        #endregion

        #region Constructor, Hashcode, Equals, ToString

        /// <summary>
        /// No arguments are checked; a null preference is stored as given.
        /// </summary>
        internal WwanConnectionProfile(WwanManager parent, string name, bool autoVpn, ConnectionPreference preference)
        {
            this.parent = parent;
            this.name = name;
            this.autoVpn = autoVpn;
            this.preference = preference;
            this.isValidObject = true;
        }

        /// <summary>
        /// Both null gives true and a null left side gives false; otherwise the private Equals
        /// decides. The casts to object keep the null tests from calling this operator again.
        /// </summary>
        public static bool operator == (WwanConnectionProfile lhsCP, WwanConnectionProfile rhsCP)
        {
            if ((object)lhsCP == null && (object)rhsCP == null)
            { return true; }
            return (object)lhsCP != null && lhsCP.Equals((IConnectionProfile)rhsCP);
        }

        public static bool operator != (WwanConnectionProfile lhsCP, WwanConnectionProfile rhsCP)
        {
            return !(lhsCP == rhsCP);
        }

        /// <summary>
        /// Only another WwanConnectionProfile can be equal. AutoVpn and Preference are read through
        /// their getters, which run Validator, so an invalidated profile on either side throws
        /// InvalidWwanConnectionProfile.
        /// </summary>
        private bool Equals(IConnectionProfile connectionProfile)
        {
            if (connectionProfile == null)
            { return false; }
            WwanConnectionProfile otherObject = connectionProfile as WwanConnectionProfile;
            if (otherObject == null)
            { return false; }

            return this.name == otherObject.Name 
                && this.autoVpn == otherObject.AutoVpn
                && this.Preference.Equals(otherObject.Preference)
                && this.isValidObject == otherObject.IsValidObject;
        }

        public override string ToString()
        {
            // Starts with room for 160 characters and grows if needed; fields are read directly,
            // so this also works after Invalidate.
            StringBuilder stringBuilder = new StringBuilder(160);
            stringBuilder.Append("WwanConnectionProfile => ").Append(this.name);
            stringBuilder.Append("; autoVpn:").Append(this.autoVpn);
            stringBuilder.Append("; preference:").Append(this.preference.ToString());
            stringBuilder.Append("; isValidObject:").Append(this.isValidObject);
            return stringBuilder.ToString();
        }
        #endregion

        #region Internal Methods

        /// <summary>
        /// Marks the profile unusable; later calls to the guarded members throw.
        /// </summary>
        internal void Invalidate()
        {
            this.isValidObject = false;
        }

        /// <summary>
        /// Compares the stored preference with cp field by field and returns false at the first
        /// difference. It skips Validator, so it also runs on an invalidated profile; cp must not
        /// be null.
        /// </summary>
        internal bool PreferenceIsEqual(ConnectionPreference cp)
        {
            if (this.preference.ApnName != cp.ApnName) { return false; }

            if (this.preference.AutoConnectToVPN != cp.AutoConnectToVPN) { return false; }

            if (this.preference.ConnectionBehaviour != cp.ConnectionBehaviour) { return false; }

            if (this.preference.HomeOpId != cp.HomeOpId) { return false; }

            if (this.preference.IpAddress != cp.IpAddress) { return false; }
            
            if (this.preference.Ipv6Address != cp.Ipv6Address) { return false; }

            if (this.preference.EnableIpv6 != cp.EnableIpv6) { return false; }

            if (this.preference.Pass != cp.Pass) { return false; }

            if (this.preference.PrimaryDNS != cp.PrimaryDNS) { return false; }
            
            if (this.preference.PrimaryDNSv6 != cp.PrimaryDNSv6) { return false; }

            if (this.preference.PrimaryWINS != cp.PrimaryWINS) { return false; }

            if (this.preference.RequestAuthentDetails != cp.RequestAuthentDetails) { return false; }

            if (this.preference.SecondaryDNS != cp.SecondaryDNS) { return false; }
            
            if (this.preference.SecondaryDNSv6 != cp.SecondaryDNSv6) { return false; }

            if (this.preference.SecondaryWINS != cp.SecondaryWINS) { return false; }

            if (this.preference.Security != cp.Security) { return false; }

            if (this.preference.UseAuthentication != cp.UseAuthentication) { return false; }

            if (this.preference.UseManualDNS != cp.UseManualDNS) { return false; }
            
            if (this.preference.UseManualDNSv6 != cp.UseManualDNSv6) { return false; }

            if (this.preference.UseManualIpAddress != cp.UseManualIpAddress) { return false; }
            
            if (this.preference.UseManualIpv6Address != cp.UseManualIpv6Address) { return false; }

            if (this.preference.UseManualWINS != cp.UseManualWINS) { return false; }

            if (this.preference.User != cp.User) { return false; }

            return true;
        }
        #endregion

        /// <summary>
        /// Guard shared by AutoVpn, SwitchingBehaviour and Preference.
        /// </summary>
        private void Validator()
        {
            if (!isValidObject)
            {
                throw new InvalidWwanConnectionProfile();
            }
        }
    }
}
