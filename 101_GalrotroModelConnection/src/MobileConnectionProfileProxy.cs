using System;
using Galrotro.Core.Contracts;
using Galrotro.Data;
using Galrotro.Gui.Interfaces.Common;
using Galrotro.Model.Connection;

namespace Galrotro.Model.Connection
{
	/// <summary>
	/// Maps the stored profile onto editable fields and creates the sub-settings objects, all
	/// sharing one profile.
	/// </summary>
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
			// New id for every proxy; it is not stored on the profile.
			Id = Guid.NewGuid();
			AccessPoint = new AccessPointDetails(profile);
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
				// Selected means first in its bearer's list, which the container keeps as sort
				// order 0.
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
				// The mapping is not symmetric in name: Any maps to Allowed.None and GSM_UMTS_Auto
				// to Allowed.All.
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
			// Values outside the switch fall back to Allowed.None, which reads back as Any.
			Allowed allowed = Allowed.None;

			switch (value)
			{
				case NetworkPreferenceOptions.GSM_UMTS_Auto: allowed = Allowed.All; break;
				case NetworkPreferenceOptions.UMTS: allowed = Allowed.UMTS; break;
				case NetworkPreferenceOptions.GSM: allowed = Allowed.GSM; break;
				case NetworkPreferenceOptions.Any: allowed = Allowed.None; break;
			}

			return allowed;
		}

		private NetworkPreferenceOptions ToPreferenceOptions(Allowed allowed)
		{
			// Unlisted Allowed values read back as Any.
			NetworkPreferenceOptions value = NetworkPreferenceOptions.Any;

			switch (allowed)
			{
				case Allowed.GSM: value = NetworkPreferenceOptions.GSM; break;
				case Allowed.UMTS: value = NetworkPreferenceOptions.UMTS; break;
				case Allowed.All: value = NetworkPreferenceOptions.GSM_UMTS_Auto; break;
				case Allowed.None: value = NetworkPreferenceOptions.Any; break;
			}

			return value;
		}
	}
}
