using Galrotro.BusinessLogic;
using Galrotro.Data;
using Galrotro.Base.Contracts;
using Galrotro.Core.Contracts;
using System;

namespace Galrotro.Core.Internals.MobileManager
{
    /// <summary>
    /// Implementation of the ICoreMobileProfile
    /// </summary>
    /// <purpose>
    /// Represents a mobile profile
    /// </purpose>
    /// <remarks>
    /// Represents a mobile profile. It is a wrapper of the ConnectionPreference.
    /// It is needed to maintain a profile name on a different property than the ConnectionPreference.
    /// </remarks>
    /// Audit Number: Sec_115
    internal class CoreMobileProfile : ICoreMobileProfile
    {
        #region Members

        /// <summary>
        /// Name of a custom profile
        /// </summary>
        private string name;

        /// <summary>
        /// Says whether the profile is custom
        /// </summary>
        private bool isCustom;

        /// <summary>
        /// Name of the opco partner
        /// </summary>
        private string partnerName;

        #endregion Members

        #region Implementation Of ICoreMobileProfile

        /// <summary>
        /// Gets attached ConnectionPreference
        /// </summary>
        internal ConnectionPreference Profile { get; private set; }

        /// <summary>
        /// Gets CoreMobileProfile using default implementation 
        /// </summary>
        /// <returns>ICoreMobileProfile interface</returns>
        /// <remarks>
        /// The new profile gets the same partner name and a copy of the ConnectionPreference.
        /// </remarks>
        /// Audit Number: Sec_115.2
        public ICoreMobileProfile Copy()
        {
            // The copy gets the same partner name and a copy of the preference. The constructor
            // then works out the custom and active flags again from that copy.
            return new CoreMobileProfile(partnerName, Profile.Copy());
        }

        /// <summary>
        /// Sets the custom flag of the profile
        /// </summary>
        private void SetIsCustom()
        {
            // The profile counts as custom when it is an Internet or VPN account. It also counts
            // as custom when there is no profile at all.
            if (Profile != null &&
                Profile.Account != AccountType.InternetAccount &&
                Profile.Account != AccountType.VpnAccount)
            {
                this.isCustom = false;
            }
            else
            {
                this.isCustom = true;
            }
        }

        /// <summary>
        /// Returns the state of the profile - if active
        /// </summary>
        private void SetIsActive()
        {
            try
            {
                // A null profile or environment data throws and lands in the catch. IsActive then
                // stays false, because only the constructor calls this method.
                if (this.Profile.HomeOpId == EnvironmentData.GetInstance().Opco.VF_PLMN)
                {
                    this.IsActive = true;
                }
                else
                {
                    this.IsActive = false;
                }
            }
            catch (Exception ex)
            {
                BusinessLogicLogger.MainLogger.Log(System.Diagnostics.TraceLevel.Error, ex, "Profile:SetIsActive");
            }
        }

        /// <summary>
        /// APN property
        /// </summary>
        public string Apn
        {
            set
            {
                Profile.ApnName = value;
            }
            get
            {
                return Profile.ApnName;
            }
        }

        /// <summary>
        /// Enable APN Authentication property
        /// </summary>
        public bool UseAuthentication
        {
            set
            {
                Profile.UseAuthentication = value;
            }
            get
            {
                return Profile.UseAuthentication;
            }
        }

        /// <summary>
        /// User property
        /// </summary>
        public string User
        {
            set
            {
                Profile.User = value;
            }
            get
            {
                return Profile.User;
            }
        }

        /// <summary>
        /// Password property
        /// </summary>
        public string Password
        {
            set
            {
                Profile.Pass = value;
            }
            get
            {
                return Profile.Pass;
            }
        }

        /// <summary>
        /// Request Authentication property
        /// </summary>
        public bool RequestAuthenticationDetails
        {
            set
            {
                Profile.RequestAuthentDetails = value;
            }
            get
            {
                return Profile.RequestAuthentDetails;
            }
        }

        /// <summary>
        /// Primary DNS property
        /// </summary>
        public string PrimaryDns
        {
            set
            {
                Profile.PrimaryDNS = value;
            }
            get
            {
                return Profile.PrimaryDNS;
            }
        }

        /// <summary>
        /// Secondary DNS property
        /// </summary>
        public string SecondaryDns
        {
            set
            {
                Profile.SecondaryDNS = value;
            }
            get
            {
                return Profile.SecondaryDNS;
            }
        }

        /// <summary>
        /// Primary DNSv6 property
        /// </summary>
        public string PrimaryDnsV6
        {
            set
            {
                this.Profile.PrimaryDNSv6 = value;
            }
            get
            {
                return this.Profile.PrimaryDNSv6;
            }
        }

        /// <summary>
        /// Secondary DNSv6 property
        /// </summary>
        public string SecondaryDnsV6
        {
            set
            {
                this.Profile.SecondaryDNSv6 = value;
            }
            get
            {
                return this.Profile.SecondaryDNSv6;
            }
        }

        /// <summary>
        /// Use manual WINS flag
        /// </summary>
        public bool UseManualWins
        {
            set
            {
                Profile.UseManualWINS = value;
            }
            get
            {
                return Profile.UseManualWINS;
            }
        }

        /// <summary>
        /// Primary WINS property
        /// </summary>
        public string PrimaryWins
        {
            set
            {
                Profile.PrimaryWINS = value;
            }
            get
            {
                return Profile.PrimaryWINS;
            }
        }

        /// <summary>
        /// Secondary WINS property
        /// </summary>
        public string SecondaryWins
        {
            set
            {
                Profile.SecondaryWINS = value;
            }
            get
            {
                return Profile.SecondaryWINS;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether to use manual DNS v4 addresses for the specified connection profile and operator.
        /// </summary>
        public bool UseManualDns
        {
            set
            {
                Profile.UseManualDNS = value;
            }
            get
            {
                return Profile.UseManualDNS;
            }
        }
        
        /// <summary>
        /// Gets or sets a value indicating whether to use manual DNS v6 addresses for the specified connection profile and operator.
        /// </summary>
        public bool UseManualDnsV6
        {
            set
            {
                this.Profile.UseManualDNSv6 = value;
            }

            get
            {
                return this.Profile.UseManualDNSv6;
            }
        }

        /// <summary>
        /// Gets a value indicatng whether the profile is custom
        /// </summary>
        public bool IsCustom
        {
            get
            {
                return isCustom;
            }
        }
        
        /// <summary>
        /// Gets or sets the security structure for this profile
        /// </summary>
        public Security Security
        {
            get
            {
                return this.Profile.Security;
            }

            set
            {
                this.Profile.Security = value;
            }
        }

        /// <summary>
        /// Enable manual IP Address property
        /// </summary>
        public bool UseManualIpAddress
        {
            set
            {
                Profile.UseManualIpAddress = value;
            }
            get
            {
                return Profile.UseManualIpAddress;
            }
        }

        /// <summary>
        /// IPv4 Address property
        /// </summary>
        public string IpAddress
        {
            set
            {
                Profile.IpAddress = value;
            }
            get
            {
                return Profile.IpAddress;
            }
        }

        /// <summary>
        /// Set manual IP address flag
        /// </summary>
        public bool UseManualIpAddressV6
        {
            get
            {
                return this.Profile.UseManualIpv6Address;
            }
            set
            {
                this.Profile.UseManualIpv6Address = value;
            }
        }

        /// <summary>
        /// Get/set IPv6 address
        /// </summary>
        public string IpAddressV6
        {
            get
            {
                return this.Profile.Ipv6Address;
            }
            set
            {
                this.Profile.Ipv6Address = value;
            }
        }

        /// <summary>
        /// Set the flag allowing to use IPv6 
        /// </summary>
        public bool EnableIpv6
        {
            get
            {
                return this.Profile.EnableIpv6;
            }
            set
            {
                this.Profile.EnableIpv6 = value;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this connection profile is active.
        /// </summary>
        public bool IsActive { get; private set; }

        /// <summary>
        /// Gets or sets Name. 
        /// </summary>
        public string Name
        {
            get
            {
                // Non-custom profiles always show the partner name. Their stored name is never
                // shown.
                if (isCustom)
                {
                    return name;
                }
                else
                {
                    return partnerName;
                }
            }
            
            set
            {
                // Setting the name is silently ignored for non-custom profiles. For custom ones,
                // the value is always stored in the end, whatever the equality check finds.
                if (isCustom)
                {
                    if (string.IsNullOrEmpty(name) || !name.Equals(value))
                    {
                        this.name = value;
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [auto VPN].
        /// </summary>
        public bool AutoVPN
        {
            get
            {
                return this.Profile.AutoConnectToVPN;
            }

            set
            {
                this.Profile.AutoConnectToVPN = value;
            }
        }

        /// <summary>
        /// Gets or sets the sort order
        /// </summary>
        public int SortOrder
        {
            get
            {
                return this.Profile.SortOrder;
            }

            set
            {
                this.Profile.SortOrder = value;
            }
        }
        /// <summary>
        /// Gets or sets the connection behaviour
        /// </summary>
        public ConnectionBehaviour ConnectionBehaviour
        {
            get
            {
                return this.Profile.ConnectionBehaviour;
            }

            set
            {
                this.Profile.ConnectionBehaviour = value;
            }
        }

        /// <summary>
        /// Gets or sets the status of the restrictions for all the web sites.
        /// And for one opco only.
        /// </summary>
        /// <remarks></remarks>
        public Allowed NetRestriction
        {
            get
            {
                return this.Profile.UseWebSession;
            }

            set
            {
                this.Profile.UseWebSession = value;
            }
        }
        #endregion Implementation Of ICoreMobileProfile
        #region C'Tors & D'Tors

        /// <summary>
        /// Initializes a new instance of <see cref="CoreMobileProfile"/> class.
        /// </summary>
        /// <param name="opcoPartnerName">The opco partner name.</param>
        /// <param name="profileData">The profile data.</param>
        public CoreMobileProfile(string opcoPartnerName, ConnectionPreference profileData)
        {
            // Every ConnectionPreference property reads and writes through to the object passed
            // in, with no copy. Changes made here are seen by everyone else who holds that object.
            this.Profile = profileData;
            partnerName = opcoPartnerName;
            // The custom flag must be set before the name is picked on the line below, which reads
            // isCustom. SetIsActive does not depend on that order.
            this.SetIsCustom();
            this.SetIsActive();
            // With a null profile, SetIsCustom marks it custom, and reading Profile.Name then
            // throws here.
            this.name = isCustom ? Profile.Name : partnerName;
        }
        #endregion
        
        #region Overriden methods
        /// <summary>
        /// Determines whether the specified <see cref="T:System.Object"/> is equal to the current <see cref="T:System.Object"/>.
        /// </summary>
        /// <param name="obj">The <see cref="T:System.Object"/> to compare with the current <see cref="T:System.Object"/>.</param>
        /// <returns>
        /// true if the specified object is equal to the current object; otherwise, false
        /// </returns>
        public override bool Equals(object obj)
        {
            CoreMobileProfile that = obj as CoreMobileProfile;
            if (that == null || that.Profile == null || this.Profile == null)
            {
                return false;
            }
            
            // Two wrappers are equal when their preferences are equal, whatever their partner
            // names.
            return Profile.Equals(that.Profile);
        }

        /// <summary>
        /// Serves as a hash function for a particular type. <see cref="M:System.Object.GetHashCode"/> is suitable for use in hashing algorithms and data structures such as a hash table.
        /// </summary>
        /// <returns>
        /// A hash code for the current <see cref="T:System.Object"/>.
        /// </returns>
        public override int GetHashCode()
        {
            // The hash is by reference while equality is by value. Two equal profiles can
            // therefore hash differently in hash-based collections.
            return base.GetHashCode();
        }

        /// <summary>
        /// Returns a <see cref="T:System.String"/> that represents the current <see cref="T:System.Object"/>.
        /// </summary>
        /// <returns>
        /// A <see cref="T:System.String"/> that represents the current <see cref="T:System.Object"/>.
        /// </returns>
        public override string ToString()
        {
            if (this.Profile == null)
            {
                return base.ToString();
            }
            else
            {
                return this.Profile.ToString();
            }
        }
        #endregion Overriden methods
    }
}
