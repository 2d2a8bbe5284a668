/*
 * Exposes the profile's IPv4 DNS settings through INetworkDetails, mapping UseManual, Primary and
 * Secondary onto UseManualDns, PrimaryDns and SecondaryDns. Nothing is cached: getters read the
 * profile, and setters compare first and write only when the value differs.
 * MobileConnectionProfileProxy wraps an instance in NetworkDetails for the profile's Dns property.
 */
using Galrotro.Gui.Interfaces.Common;

namespace Galrotro.Model.Connection
{
    internal sealed class DnsSettingsProxy : INetworkDetails
    {       
        public Core.Contracts.IMobileCoreProfile Profile { get; private set; }

        public DnsSettingsProxy(Core.Contracts.IMobileCoreProfile profile)
        {
            Profile = profile;
        }

        #region INetworkDetails Members

        public bool UseManual
        {
            get
            {
                return Profile.UseManualDns;
            }
            set
            {
                if (Profile.UseManualDns == value) return;
                Profile.UseManualDns = value;
            }
        }

        public string Primary
        {
            get
            {
                return Profile.PrimaryDns;
            }
            set
            {
                // A null Primary differs from a stored empty string under string equality, so it
                // is written through.
                if (Profile.PrimaryDns == value) return;
                Profile.PrimaryDns = value;
            }
        }

        public string Secondary
        {
            get
            {
                return Profile.SecondaryDns;
            }
            set
            {
                if (Profile.SecondaryDns == value) return;
                Profile.SecondaryDns = value;
            }
        }

        #endregion
    }
}
