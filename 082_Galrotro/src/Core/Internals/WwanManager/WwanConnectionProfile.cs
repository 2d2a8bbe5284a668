/*
 * Holds the settings behind one WWAN connection: a name, an auto-VPN flag, a ConnectionPreference
 * and a validity flag. Invalidate clears that flag for good, after which the validated members
 * throw InvalidWwanConnectionProfile, while Name, IsValidObject, IsWebSession, ToString and the
 * comparisons keep working. Profiles are compared in two ways: == checks name, flag, preference
 * and validity, whereas PreferenceIsEqual checks only a fixed list of preference fields.
 */
using System;
using Galrotro.Core.Contracts;
using Galrotro.Core.Interfaces;
using Galrotro.Data;

namespace Galrotro.Core.Internals.WwanManager
{
    internal class WwanConnectionProfile : IWwanConnectionProfile
    {
        #region Construction

        internal WwanConnectionProfile(String name, bool autoVpn, ConnectionPreference preference)
        {
            this.name = name;
            this.autoVpn = autoVpn;
            this.preference = preference;
            this.isValidObject = true;
        }

        #endregion


        #region Attribute(s)

        private readonly String name;
        private readonly ConnectionPreference preference;
        private bool isValidObject;
        private bool autoVpn;

        #endregion

        #region Method(s)

        /// <summary>
        /// One-way: nothing in this class sets the flag back to true.
        /// </summary>
        internal void Invalidate()
        {
            isValidObject = false;
        }

        /// <summary>
        /// Two nulls are equal and a null left side is unequal. Otherwise Equals decides, and it
        /// returns false for a null right side. Equals reads the fields directly, so an invalidated
        /// profile on either side is compared rather than validated.
        /// </summary>
        public static bool operator ==(WwanConnectionProfile lhsCP, WwanConnectionProfile rhsCP)
        {
            if ((object)lhsCP == null && (object)rhsCP == null) return true;
            if ((object)lhsCP == null) return false;
            return lhsCP.Equals(rhsCP);
        }

        public static bool operator !=(WwanConnectionProfile lhsCP, WwanConnectionProfile rhsCP)
        {
            return !(lhsCP == rhsCP);
        }

        /// <summary>
        /// Compares 23 fields one by one; the name, the auto-VPN flag and the preference's Account
        /// are not among them, so profiles for different accounts can match here. It skips
        /// Validator, and WwanConnection.IsCurrent checks IsValidObject before calling it.
        /// </summary>
        internal bool PreferenceIsEqual(ConnectionPreference cp)
        {
            return
                cp.ApnName == preference.ApnName &&
                cp.AutoConnectToVPN == preference.AutoConnectToVPN &&
                cp.ConnectionBehaviour == preference.ConnectionBehaviour &&
                cp.HomeOpId == preference.HomeOpId &&
                cp.IpAddress == preference.IpAddress &&
                cp.Ipv6Address == preference.Ipv6Address &&
                cp.EnableIpv6 == preference.EnableIpv6 &&
                cp.Pass == preference.Pass &&
                cp.PrimaryDNS == preference.PrimaryDNS &&
                cp.PrimaryDNSv6 == preference.PrimaryDNSv6 &&
                cp.PrimaryWINS == preference.PrimaryWINS &&
                cp.RequestAuthentDetails == preference.RequestAuthentDetails &&
                cp.SecondaryDNS == preference.SecondaryDNS &&
                cp.SecondaryDNSv6 == preference.SecondaryDNSv6 &&
                cp.SecondaryWINS == preference.SecondaryWINS &&
                cp.Security == preference.Security &&
                cp.UseAuthentication == preference.UseAuthentication &&
                cp.UseManualDNS == preference.UseManualDNS &&
                cp.UseManualDNSv6 == preference.UseManualDNSv6 &&
                cp.UseManualIpAddress == preference.UseManualIpAddress &&
                cp.UseManualIpv6Address == preference.UseManualIpv6Address &&
                cp.UseManualWINS == preference.UseManualWINS &&
                cp.User == preference.User;
        }


        /// <summary>
        /// Not an override of object.Equals; only the == operator calls it. Only another
        /// WwanConnectionProfile can be equal, and since the validity flags are compared, an
        /// invalidated profile never equals its still-valid copy. The preference is compared by its
        /// own Equals, not by PreferenceIsEqual.
        /// </summary>
        private bool Equals(IConnectionProfile connectionProfile)
        {
            if (connectionProfile == null) return false;
            var cp = connectionProfile as WwanConnectionProfile;
            if (cp == null) return false;
            return name == cp.Name 
                && autoVpn == cp.autoVpn 
                && preference.Equals(cp.preference) 
                && isValidObject == cp.IsValidObject;
        }

        /// <summary>
        /// Starts with a 160-character buffer that grows as needed; it reads fields directly, so it
        /// works after Invalidate.
        /// </summary>
        public override string ToString()
        {
            var s = new System.Text.StringBuilder(160)
                .Append("WwanConnectionProfile => ").Append(name)
                .Append("; autoVpn:").Append(autoVpn)
                .Append("; preference:").Append(preference.ToString())
                .Append("; isValidObject:").Append(isValidObject);
            return s.ToString();
        }

        private void Validator()
        {
            if (!isValidObject)
            {
                throw new InvalidWwanConnectionProfile();
            }
        }

        #endregion

        #region IWwanConnectionProfile Members

        /// <summary>
        /// Not validated, so Equals and logging can still read it after Invalidate.
        /// </summary>
        public String Name
        {
            get { return name; }
        }

        /// <summary>
        /// Both accessors throw once invalidated; this setter is the only place the flag changes
        /// after construction, and a change alters the result of ==.
        /// </summary>
        public bool AutoVpn
        {
            get
            {
                Validator();
                return autoVpn;
            }
            set
            {
                Validator();
                if (autoVpn == value) return;
                autoVpn = value;
            }
        }

        /// <summary>
        /// An invalidated profile throws before the switch; any ConnectionBehaviour value without a
        /// case here throws NotSupportedException instead of falling back to a mode.
        /// </summary>
        public SwitchingBehaviourMode SwitchingBehaviour
        {
            get
            {
                Validator();
                switch (preference.ConnectionBehaviour)
                {
                    case ConnectionBehaviour.WebSession:
                        return SwitchingBehaviourMode.UseAsNecessary;
                    case ConnectionBehaviour.ExplicitFlush:
                        return SwitchingBehaviourMode.KeepAndFlushOnUserRequest;
                    case ConnectionBehaviour.Automatic:
                        return SwitchingBehaviourMode.KeepAndSwitchAutomatically;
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
                return preference;
            }
        }

        public Boolean IsValidObject
        {
            get { return isValidObject; }
        }

        /// <summary>
        /// Skips Validator, so WwanConnection.ModuleType and IsWebSession still work on an
        /// invalidated profile; a null preference gives false.
        /// </summary>
        public bool IsWebSession
        {
            get
            {
                if (preference != null && preference.Account == AccountType.WebSession)
                    return true;
                return false;
            }
        }

        #endregion
    }
}
