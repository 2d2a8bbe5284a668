/*
 * Holds two data types for the mobile connection core. ConnectionEstablishedInfo is a read-only
 * snapshot of a successful connection: tick count, connection type, roaming flag, carrier id and
 * the Lac and Cell strings, all fixed by its constructor. MobileCoreProfile wraps a
 * Data.ConnectionPreference and exposes its fields through IMobileCoreProfile. Nearly every
 * property reads or writes straight through to that wrapped object, so edits land in it directly.
 * Whether a profile is custom is decided once, at construction, and governs how Name is read and
 * written.
 */
using System;
using Galrotro.BLInterface;
using Galrotro.Platform;
using Galrotro.Core;
using Galrotro.Core.Contracts;
using Galrotro.Data;
using Galrotro.Common;
using Galrotro.Base.Contracts;
using Galrotro.DeviceAccess.Contracts;
using Galrotro.Core.Internals.UpdateManager;


namespace Galrotro.Core.Internals.MobileCore
{
    /// <summary>
    /// This class records info about the last connection successful event.
    /// </summary>
    internal class ConnectionEstablishedInfo
    {
        /// <summary>
        /// Set only by the constructor, like the other properties here; it stores whatever tick
        /// value the caller passed.
        /// </summary>
        internal long TickCount { get; private set; }

        internal bool Roaming { get; private set; }
        internal Data.ConnectionType ConnectionType { get; private set; }
        internal int CarrierId { get; private set; }
        internal string Lac { get; private set; }
        internal string Cell { get; private set; }

        internal ConnectionEstablishedInfo(long tickCount, Data.ConnectionType connectionType, bool roaming,
            int carrierId, string lac, string cell)
        {
            TickCount = tickCount;
            ConnectionType = connectionType;
            Roaming = roaming;
            CarrierId = carrierId;
            Lac = lac;
            Cell = cell;
        }
    }


    /// <summary>
    /// Represent profile data that can be edited and passed back to be saved.
    /// </summary>
    internal class MobileCoreProfile : IMobileCoreProfile
    {
        /// <summary>
        /// Computed by SetIsCustom when the object is built and not recomputed later, even if the
        /// wrapped profile's Account changes.
        /// </summary>
        private bool isCustom = false;
        /// <summary>
        /// Name returned for non-custom profiles; fixed at construction.
        /// </summary>
        private string partnerName = null;

        /// <summary>
        /// Underlying connection profile data
        /// </summary>
        internal Data.ConnectionPreference Profile
        {
            get;
            private set;
        }

        /// <summary>
        /// Set custom when there is no profile or its account is one of the custom account types
        /// </summary>
        private void SetIsCustom()
        {
            // Only a non-null profile whose Account is neither ExchangeNet nor WebConnect counts
            // as non-custom. For example, a null profile, or one with Account ExchangeNet, gives
            // isCustom true.
            if (Profile != null && Profile.Account != AccountType.ExchangeNet
                && Profile.Account != AccountType.WebConnect)
            {
                isCustom = false;
            }
            else
            {
                isCustom = true;
            }
        }

        internal MobileCoreProfile(string opcoPartnerName, Data.ConnectionPreference profileData)
        {
            // The setters below assign members through this property, which the language allows
            // only for a reference type, so edits reach every holder of the same
            // ConnectionPreference.
            Profile = profileData;
            partnerName = opcoPartnerName;
            // Must run after Profile is assigned, because it inspects Profile.Account.
            SetIsCustom();
        }

        internal string Print()
        {
            // Appends the live IsActive value to the profile's Print2 text after a semicolon,
            // giving text ending in ";IsActive=True" or ";IsActive=False".
            return Profile.Print2() + ";" + "IsActive=" + IsActive;
        }

        public IMobileCoreProfile Copy()
        {
            // The copy wraps the result of Profile.Copy() with the same partner name, and its
            // constructor recomputes isCustom from that copied profile.
            MobileCoreProfile mcp = new MobileCoreProfile(partnerName, Profile.Copy());
            return mcp;
        }

        #region Properties
        public string Apn
        {
            get { return Profile.ApnName; }
            set { Profile.ApnName = value; }
        }
        public bool UseAuthentication
        {
            get { return Profile.UseAuthentication; }
            set { Profile.UseAuthentication = value; }
        }
        public string User
        {
            get { return Profile.User; }
            set { Profile.User = value; }
        }
        public string Password
        {
            get { return Profile.Pass; }
            set { Profile.Pass = value; }
        }
        public bool RequestAuthenticationDetails
        {
            get { return Profile.RequestAuthentDetails; }
            set { Profile.RequestAuthentDetails = value; }
        }
        public string PrimaryDns
        {
            get { return Profile.PrimaryDNS; }
            set { Profile.PrimaryDNS = value; }
        }
        public string SecondaryDns
        {
            get { return Profile.SecondaryDNS; }
            set { Profile.SecondaryDNS = value; }
        }
        public string PrimaryDnsV6
        {
            get { return Profile.PrimaryDNSv6; }
            set { Profile.PrimaryDNSv6 = value; }
        }
        public string SecondaryDnsV6
        {
            get { return Profile.SecondaryDNSv6; }
            set { Profile.SecondaryDNSv6 = value; }
        }
        public bool UseManualWins
        {
            get { return Profile.UseManualWINS; }
            set { Profile.UseManualWINS = value; }
        }
        public string PrimaryWins
        {
            get { return Profile.PrimaryWINS; }
            set { Profile.PrimaryWINS = value; }
        }
        public string SecondaryWins
        {
            get { return Profile.SecondaryWINS; }
            set { Profile.SecondaryWINS = value; }
        }
        public bool UseManualDns
        {
            get { return Profile.UseManualDNS; }
            set { Profile.UseManualDNS = value; }
        }
        public bool UseManualDnsV6
        {
            get { return Profile.UseManualDNSv6; }
            set { Profile.UseManualDNSv6 = value; }
        }
        public bool IsCustom
        {
            get { return isCustom; }
        }
        public Security Security
        {
            get { return Profile.Security; }
            set { Profile.Security = value; }
        }
        public bool UseManualIpAddress
        {
            get { return Profile.UseManualIpAddress; }
            set { Profile.UseManualIpAddress = value; }
        }
        public string IpAddress
        {
            get { return Profile.IpAddress; }
            set { Profile.IpAddress = value; }
        }
        public bool UseManualIpAddressV6
        {
            get { return Profile.UseManualIpv6Address; }
            set { Profile.UseManualIpv6Address = value; }
        }
        public string IpAddressV6
        {
            get { return Profile.Ipv6Address; }
            set { Profile.Ipv6Address = value; }
        }
        public bool EnableIpv6
        {
            get { return Profile.EnableIpv6; }
            set { Profile.EnableIpv6 = value; }
        }
        public bool IsActive
        {
            get
            {
                // Evaluated on every read against the current environment: the profile is active
                // when its HomeOpId equals the Opco VF_PLMN, and the result is not cached.
                int plmn = EnvironmentData.GetInstance().Opco.VF_PLMN;
                return Profile.HomeOpId == plmn;
            }
        }
        public String Name
        {
            // Custom profiles show their own stored name, while the others show the partner name
            // given at construction, so Profile.Name is not what callers see for them.
            get { return isCustom ? Profile.Name : partnerName; }
            set
            {
                // Renaming a non-custom profile is silently ignored and raises no error.
                if (!isCustom)
                    return;

                // Writes only when the value differs, so a same-name assignment leaves the profile
                // untouched.
                if (Profile.Name != value)
                {
                    Profile.Name = value;
                }
            }
        }
        public bool AutoVPN
        {
            get { return Profile.AutoConnectToVPN; }
            set { Profile.AutoConnectToVPN = value; }
        }
        public int SortOrder
        {
            get { return Profile.SortOrder; }
            set { Profile.SortOrder = value; }
        }
        public Allowed NetRestriction
        {
            // NetRestriction maps onto the profile's UseWebSession field.
            get { return Profile.UseWebSession; }
            set { Profile.UseWebSession = value; }
        }
        public override bool Equals(object obj)
        {
            // Two wrappers are equal only when both hold a profile and those profiles compare
            // equal; an argument of another type, or a null profile on either side, gives false.
            MobileCoreProfile mcp = obj as MobileCoreProfile;
            if (mcp == null || mcp.Profile == null || Profile == null)
                return false;
            else
                return Profile.Equals(mcp.Profile);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public override string ToString()
        {
            // Falls back to the default object text when no profile is held.
            if (Profile != null)
                return Profile.ToString();
            else
                return base.ToString();
        }
        #endregion
    }
}
