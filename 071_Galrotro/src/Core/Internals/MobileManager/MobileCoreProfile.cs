/*
 * Wraps one ConnectionPreference as an IMobileCoreProfile and exposes its fields under
 * profile-oriented names. Most properties read and write the wrapped object directly, so changes
 * such as a new SortOrder from sorting land in the same preference that is later saved or removed.
 * The wrapper adds three things of its own: a custom flag fixed at construction from the account
 * type, a Name that switches between the preference's name and the operator partner name, and an
 * active test against the environment's operator PLMN. Equality and hashing defer to the wrapped
 * preference.
 */
using System;
using Galrotro.Core.Contracts;
using Galrotro.Data;
using Galrotro.Platform;

namespace Galrotro.Core.Internals.MobileManager
{
    /// <summary>
    /// Two wrappers around equal preferences compare equal even when their partner names differ.
    /// </summary>
    internal class MobileCoreProfile : IMobileCoreProfile
    {
        /// <summary>
        /// Set only in the constructor, so changing Profile.Account later does not change IsCustom
        /// or Name.
        /// </summary>
        private bool isCustom;
        private string partnerName;

        public MobileCoreProfile(string opcoPartnerName,ConnectionPreference profileData)
        {
            Profile = profileData;
            partnerName = opcoPartnerName;
            SetIsCustom();
        }

        /// <summary>
        /// Handed to ProfilesData for saving and removal, so edits made through this wrapper reach
        /// what is stored.
        /// </summary>
        internal ConnectionPreference Profile { get; private set; }

        /// <summary>
        /// CIP and CSD accounts, and a null Profile, count as custom; every other account type does
        /// not.
        /// </summary>
        private void SetIsCustom()
        {
            if (Profile != null && Profile.Account != AccountType.CIP && Profile.Account != AccountType.CSD)
            {
                isCustom = false;
                return;
            }

            isCustom = true;
        }

        /// <summary>
        /// Requires a non-null Profile and appends the active flag for log output.
        /// </summary>
        internal string Print()
        {
            return Profile.Print2() + ";IsActive=" + this.IsActive;
        }

        #region Implementation of IMobileProfileBase

        /// <summary>
        /// The new wrapper holds Profile.Copy() instead of the same preference, keeps the partner
        /// name and recomputes the custom flag from the copied account.
        /// </summary>
        public IMobileCoreProfile Copy()
        {
            var copy = new MobileCoreProfile(partnerName, Profile.Copy());

            return copy;
        }

        /// <summary>
        /// Like the properties below it, reads and writes the wrapped preference with no checks, so
        /// a null Profile makes each access throw.
        /// </summary>
        public string Apn
        {
            get 
            {
                return Profile.ApnName;
            }
            set
            {
                Profile.ApnName = value;
            }
        }

        public bool UseAuthentication
        {
            get
            {
                return Profile.UseAuthentication;
            }
            set
            {
                Profile.UseAuthentication = value;
            }
        }

        public string User
        {
            get
            {
                return Profile.User;
            }
            set
            {
                Profile.User = value;
            }
        }

        public string Password
        {
            get
            {
                return Profile.Pass;
            }
            set
            {
                Profile.Pass = value;
            }
        }

        public bool RequestAuthenticationDetails
        {
            get
            {
                return Profile.RequestAuthentDetails;
            }
            set
            {
                Profile.RequestAuthentDetails = value;
            }
        }

        public string PrimaryDns
        {
            get
            {
                return Profile.PrimaryDNS;
            }
            set
            {
                Profile.PrimaryDNS = value;
            }
        }

        public string SecondaryDns
        {
            get
            {
                return Profile.SecondaryDNS;
            }
            set
            {
                Profile.SecondaryDNS = value;
            }
        }

        public string PrimaryDnsV6
        {
            get
            {
                return Profile.PrimaryDNSv6;
            }
            set
            {
                Profile.PrimaryDNSv6 = value;
            }
        }

        public string SecondaryDnsV6
        {
            get
            {
                return Profile.SecondaryDNSv6;
            }
            set
            {
                Profile.SecondaryDNSv6 = value;
            }
        }

        public bool UseManualWins
        {
            get
            {
                return Profile.UseManualWINS;
            }
            set
            {
                Profile.UseManualWINS = value;
            }
        }

        public string PrimaryWins
        {
            get
            {
                return Profile.PrimaryWINS;
            }
            set
            {
                Profile.PrimaryWINS = value;
            }
        }

        public string SecondaryWins
        {
            get
            {
                return Profile.SecondaryWINS;
            }
            set
            {
                Profile.SecondaryWINS = value;
            }
        }

        public bool UseManualDns
        {
            get
            {
                return Profile.UseManualDNS;
            }
            set
            {
                Profile.UseManualDNS = value;
            }
        }

        public bool UseManualDnsV6
        {
            get
            {
                return Profile.UseManualDNSv6;
            }
            set
            {
                Profile.UseManualDNSv6 = value;
            }
        }

        public bool IsCustom
        {
            get
            {
                return this.isCustom;
            }
        }

        public Security Security
        {
            get
            {
                return Profile.Security;
            }
            set
            {
                Profile.Security = value;
            }
        }

        public bool UseManualIpAddress
        {
            get
            {
                return Profile.UseManualIpAddress;
            }
            set
            {
                Profile.UseManualIpAddress = value;
            }
        }

        public string IpAddress
        {
            get
            {
                return Profile.IpAddress;
            }
            set
            {
                Profile.IpAddress = value;
            }
        }

        public bool UseManualIpAddressV6
        {
            get
            {
                return Profile.UseManualIpv6Address;
            }
            set
            {
                Profile.UseManualIpv6Address = value;
            }
        }

        public string IpAddressV6
        {
            get
            {
                return Profile.Ipv6Address;
            }
            set
            {
                Profile.Ipv6Address = value;
            }
        }

        public bool EnableIpv6
        {
            get
            {
                return Profile.EnableIpv6;
            }
            set
            {
                Profile.EnableIpv6 = value;
            }
        }

        /// <summary>
        /// True when the preference belongs to the operator the environment currently reports;
        /// SetAtPlace uses it to place an operator default after the active entries.
        /// </summary>
        public bool IsActive
        {
            get
            {
                return Profile.HomeOpId == EnvironmentData.GetInstance().Opco.VF_PLMN;
            }
        }

        /// <summary>
        /// Custom profiles show their stored name and others show the operator partner name;
        /// setting Name on a non-custom profile is ignored, and an unchanged value is not written.
        /// </summary>
        public string Name
        {
            get
            {
                if (this.isCustom)
                {
                    return Profile.Name;
                }
                else
                {
                    return partnerName;
                }
            }
            set
            {
                if(!isCustom)
                {
                    return;
                }

                if (Profile.Name != value)
                {
                    Profile.Name = value;
                }
            }
        }

        public bool AutoVPN
        {
            get
            {
                return Profile.AutoConnectToVPN;
            }
            set
            {
                Profile.AutoConnectToVPN = value;
            }
        }

        /// <summary>
        /// Writes straight through, so renumbering by SortProfiles changes the stored preference as
        /// well.
        /// </summary>
        public int SortOrder
        {
            get
            {
                return Profile.SortOrder;
            }

            set
            {
               Profile.SortOrder = value;
            }
        }

        /// <summary>
        /// Exposes the preference's UseWebSession value under this name.
        /// </summary>
        public Allowed NetRestriction
        {
            get
            {
                return Profile.UseWebSession;
            }
            set
            {
                Profile.UseWebSession = value;
            }
        } 

        #endregion

        /// <summary>
        /// Returns false when either side is not a MobileCoreProfile or lacks a preference;
        /// otherwise ConnectionPreference.Equals decides.
        /// </summary>
        public override bool Equals(object obj)
        {
            MobileCoreProfile other = obj as MobileCoreProfile;
            if (other == null || other.Profile == null || this.Profile == null)
            {
                return false;
            }

            return this.Profile.Equals(other.Profile);
        }

        /// <summary>
        /// Hashes the preference so it agrees with Equals; without one it falls back to the default
        /// object hash.
        /// </summary>
        public override int GetHashCode()
        {
            return this.Profile != null ? this.Profile.GetHashCode() : base.GetHashCode();
        }

        public override string ToString()
        {
            if (this.Profile == null)
            {
                return base.ToString();
            }

            return this.Profile.ToString();
            
        }
    }
}
