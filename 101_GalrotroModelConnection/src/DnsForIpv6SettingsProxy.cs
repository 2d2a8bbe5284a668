/*
 * Exposes the profile's IPv6 DNS settings through INetworkDetails, mapping UseManual, Primary and
 * Secondary onto UseManualDnsV6, PrimaryDnsV6 and SecondaryDnsV6. Reads go straight to the
 * profile, and each setter writes only when the new value differs from the stored one. It has the
 * same shape as DnsSettingsProxy, so MobileConnectionProfileProxy can wrap either one in a
 * NetworkDetails.
 */
using Galrotro.Gui.Interfaces.Common;

namespace Galrotro.Model.Connection
{
    internal sealed class DnsForIpv6SettingsProxy : INetworkDetails
    {       
        public Core.Contracts.IMobileCoreProfile Profile { get; private set; }

        public DnsForIpv6SettingsProxy(Core.Contracts.IMobileCoreProfile profile)
        {
            Profile = profile;
        }

        #region INetworkDetails Members

        public bool UseManual
        {
            get
            {
                return Profile.UseManualDnsV6;
            }
            set
            {
                if (Profile.UseManualDnsV6 == value) return;
                Profile.UseManualDnsV6 = value;
            }
        }

        public string Primary
        {
            get
            {
                return Profile.PrimaryDnsV6;
            }
            set
            {
                if (Profile.PrimaryDnsV6 == value) return;
                Profile.PrimaryDnsV6 = value;
            }
        }

        public string Secondary
        {
            get
            {
                return Profile.SecondaryDnsV6;
            }
            set
            {
                if (Profile.SecondaryDnsV6 == value) return;
                Profile.SecondaryDnsV6 = value;
            }
        }

        #endregion
    }
}
