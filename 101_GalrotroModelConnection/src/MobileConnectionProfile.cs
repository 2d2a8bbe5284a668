/*
 * Editable wrapper for one mobile connection profile of a given bearer. The constructor builds a
 * MobileConnectionProfileProxy, which creates the nested access point, DNS, IPv6 DNS, WINS,
 * security and IP address objects, and then copies the top-level fields into local properties.
 * Edits land in these local copies and in the nested objects. IsModified asks all of them whether
 * they differ from the profile, and UpdateProxy pushes every part back. Id, Bearer, Selected,
 * IsActive and IsCustom are read live through the proxy.
 */
using System;
using Galrotro.Core.Contracts;
using Galrotro.Data;
using Galrotro.Gui.Interfaces.Common;
using Galrotro.Gui.Interfaces.Model;
using IConnectionProfile = Galrotro.Gui.Interfaces.Common.IConnectionProfile;

namespace Galrotro.Model.Connection
{
    internal class MobileConnectionProfile : IMobileConnectionProfile, IConnectionProfile
    {
        readonly MobileConnectionProfileProxy proxy;
		readonly IMobileCoreProfile profile;

        public MobileConnectionProfile(RankModuleType bearer, IMobileCoreProfile profile)
			: this(bearer, profile, false)
        {

        }

		/// <summary>
		/// A null profile throws before any field is set; isNew only seeds IsNew.
		/// </summary>
		public MobileConnectionProfile(RankModuleType bearer, IMobileCoreProfile profile, bool isNew)
        {
            if (profile == null) throw new ArgumentNullException("profile");
            this.profile = profile;

            IsNew = isNew;

            proxy = new MobileConnectionProfileProxy(profile, bearer);

            Name = proxy.Name;
            SortOrder = proxy.SortOrder;
            AutoVPN = proxy.AutoVPN;
            NetworkPreferenceOptions = proxy.NetworkPreferenceOptions;
        }

        /// <summary>
        /// Top-level fields are written first, then each nested object. The casts hold because
        /// MobileConnectionProfileProxy constructs exactly these concrete types. Writing SortOrder
        /// here is what changes Selected, since Selected reads the stored sort order.
        /// </summary>
        internal void UpdateProxy()
        {
            proxy.Name = Name;
            proxy.SortOrder = SortOrder;
            proxy.AutoVPN = AutoVPN;
            proxy.NetworkPreferenceOptions = NetworkPreferenceOptions;

            ((AccessPointDetails)AccessPoint).UpdateProxy();
            ((NetworkDetails)Dns).UpdateProxy();
            ((NetworkDetails)DnsForIpV6).UpdateProxy();
            ((NetworkDetails)Wins).UpdateProxy();
            ((SecuritySettings)SecuritySettings).UpdateProxy();
            ((IpAddressSettings)IpAddressSettings).UpdateProxy();
        }
        
        public bool IsNew { get; set; }

        public bool IsModified
        {
            get
            {
                // Short-circuits: the first differing top-level field or nested object returns
                // true without asking the rest.
                return (Name != proxy.Name ||
                        SortOrder != proxy.SortOrder ||
                        AutoVPN != proxy.AutoVPN ||
                        NetworkPreferenceOptions != proxy.NetworkPreferenceOptions ||
                        ((IModifyable)AccessPoint).IsModified ||
                        ((IModifyable)Dns).IsModified ||
                        ((IModifyable)DnsForIpV6).IsModified ||
                        ((IModifyable)Wins).IsModified ||
                        ((IModifyable)SecuritySettings).IsModified ||
                        ((IModifyable)IpAddressSettings).IsModified);
            }
            set { }
        }

        internal IMobileCoreProfile Profile
        {
            get { return profile; }
        }

        public bool IsCustom
        {
            get
            {
                return proxy.IsCustom;
            }
        }

        public bool IsActive
        {
            get
            {
                return proxy.IsActive;
            }
        }

        /// <summary>
        /// Reads the profile's stored SortOrder through the proxy, not the local SortOrder. After
        /// ConnectionProfileContainer.SetAsCurrent moves this item to index 0 and sets its
        /// SortOrder to 0, Selected stays false until UpdateProxy writes 0 to the profile.
        /// </summary>
        public bool Selected
        {
            get
            {
                return proxy.Selected;
            }
        }

        public RankModuleType Bearer
        {
            get
            {
                return proxy.Bearer;
            }
        }

        public Guid Id
        {
            get
            {
                return proxy.Id;
            }
        }

        public IAccessPointDetails AccessPoint
        {
            get
            {
                return proxy.AccessPoint;
            }
        }

        public INetworkDetails Dns
        {
            get
            {
                return proxy.Dns;
            }
        }

        public INetworkDetails DnsForIpV6
        {
            get
            {
                return proxy.DnsForIpV6;
            }
        }

        public INetworkDetails Wins
        {
            get
            {
                return proxy.Wins;
            }
        }

        public ISecuritySettings SecuritySettings
        {
            get
            {
                return proxy.SecuritySettings;
            }
        }

        public IIpAddressSettings IpAddressSettings
        {
            get
            {
                return proxy.IpAddressSettings;
            }
        }

        /// <summary>
        /// These four properties are seeded from the profile in the constructor and reach it again
        /// only through UpdateProxy.
        /// </summary>
        public string Name { get; set; }

        public int SortOrder { get; set; }

        public bool AutoVPN { get; set; }

        public NetworkPreferenceOptions NetworkPreferenceOptions { get; set; }

		public YesNoOptions SavePin { get; set; }

		bool IConnectionProfile.IsCustom
		{
			get
			{
				return profile.IsCustom;
			}
		}
    }
}
