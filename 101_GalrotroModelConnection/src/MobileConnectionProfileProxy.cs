/*
 * Binds a connection profile's top-level fields to an IMobileCoreProfile and owns the nested
 * settings objects built over that same profile. Getters read the profile on each call, and
 * setters skip the write when the value is unchanged. NetworkPreferenceOptions goes through a
 * two-way mapping to the profile's Allowed restriction. Id and Bearer are fixed at construction,
 * and Selected is derived from the stored sort order.
 */
using System;
using Galrotro.Core.Contracts;
using Galrotro.Data;
using Galrotro.Gui.Interfaces.Common;
using Galrotro.Model.Connection;

namespace Galrotro.Model.Connection
{
	internal sealed class MobileConnectionProfileProxy
	{
		public IMobileCoreProfile Profile
		{
			get;
			private set;
		}

		public MobileConnectionProfileProxy(IMobileCoreProfile profile, RankModuleType bearer)
		{
			Profile = profile;
			Bearer = bearer;
			// A fresh Guid for each proxy, not read from the profile, so two wrappers of the same
			// profile have different Ids.
			Id = Guid.NewGuid();
			AccessPoint = new AccessPointDetails(profile);
			// Each DNS and WINS object gets its own proxy, but all nested objects read and write
			// the one shared profile instance.
			Dns = new NetworkDetails(new DnsSettingsProxy(profile));
			DnsForIpV6 = new NetworkDetails(new DnsForIpv6SettingsProxy(profile));
			Wins = new NetworkDetails(new WinsSettingsProxy(profile));
			SecuritySettings = new SecuritySettings(profile);
			IpAddressSettings = new IpAddressSettings(profile);
		}

		public Guid Id
		{
			get;
			private set;
		}

		public RankModuleType Bearer
		{
			get;
			private set;
		}

		public bool Selected
		{
			get
			{
				// The profile at sort position 0 counts as selected. ConnectionProfileContainer's
				// AddBefore and SetAsCurrent place a profile at index 0 and renumber every entry
				// to its index.
				return SortOrder == 0;
			}
		}

		public bool IsCustom
		{
			get
			{
				return Profile.IsCustom;
			}
		}

		public bool IsActive
		{
			get
			{
				return Profile.IsActive;
			}
		}

		public string Name
		{
			get
			{
				// enforce NULL semantics last section of defense by providing default string.Empty
				return Profile.Name ?? string.Empty;
			}
			set
			{
				// Compares with the raw profile value, not the getter's empty-string fallback, so
				// setting "" over a null name does write "".
				if (Profile.Name == value) return;
				Profile.Name = value;
			}
		}

		public bool AutoVPN
		{
			get
			{
				return Profile.AutoVPN;
			}
			set
			{
				if (Profile.AutoVPN == value) return;
				Profile.AutoVPN = value;
			}
		}

		public int SortOrder
		{
			get
			{
				return Profile.SortOrder;
			}
			set
			{
				if (Profile.SortOrder == value) return;
				Profile.SortOrder = value;
			}
		}

		public NetworkPreferenceOptions NetworkPreferenceOptions
		{
			get
			{
				return ToPreferenceOptions(Profile.NetRestriction);
			}
			set
			{
				// Home maps to Allowed.OwnNetworkOnly and abroad to Allowed.OtherNetworksOnly.
				Allowed allowed = ToAllowed(value);
				if (Profile.NetRestriction == allowed) return;
				Profile.NetRestriction = ToAllowed(value);
			}
		}

		public IAccessPointDetails AccessPoint
		{
			get;
			private set;
		}

		public INetworkDetails Dns
		{
			get;
			private set;
		}

		public INetworkDetails DnsForIpV6
		{
			get;
			private set;
		}

		public INetworkDetails Wins
		{
			get;
			private set;
		}

		public ISecuritySettings SecuritySettings
		{
			get;
			private set;
		}

		public IIpAddressSettings IpAddressSettings
		{
			get;
			private set;
		}

		private Allowed ToAllowed(NetworkPreferenceOptions value)
		{
			// Values outside the switch fall back to Allowed.NotSet, which reads back as NotSet.
			Allowed allowed = Allowed.NotSet;

			// The four listed options map one to one onto Allowed values and back through
			// ToPreferenceOptions. For example, HomeNetworkOnly is stored as OwnNetworkOnly and
			// reads back as HomeNetworkOnly.
			switch (value)
			{
				case NetworkPreferenceOptions.AllNetworks: allowed = Allowed.AllNetworks; break;
				case NetworkPreferenceOptions.HomeNetworkOnly: allowed = Allowed.OwnNetworkOnly; break;
				case NetworkPreferenceOptions.AbroadNetworkOnly: allowed = Allowed.OtherNetworksOnly; break;
				case NetworkPreferenceOptions.NotSet: allowed = Allowed.NotSet; break;
			}

			return allowed;
		}

		private NetworkPreferenceOptions ToPreferenceOptions(Allowed allowed)
		{
			// Unlisted Allowed values read back as NotSet.
			NetworkPreferenceOptions value = NetworkPreferenceOptions.NotSet;

			switch (allowed)
			{
				case Allowed.OtherNetworksOnly: value = NetworkPreferenceOptions.AbroadNetworkOnly; break;
				case Allowed.OwnNetworkOnly: value = NetworkPreferenceOptions.HomeNetworkOnly; break;
				case Allowed.AllNetworks: value = NetworkPreferenceOptions.AllNetworks; break;
				case Allowed.NotSet: value = NetworkPreferenceOptions.NotSet; break;
			}

			return value;
		}
	}
}
