/*
 * Maps IIpAddressSettings onto the profile's IPv4 and IPv6 manual flags and address fields,
 * without caching. The address setters turn null into an empty string before comparing, so the
 * profile never receives null from them, and assigning null over a stored empty string does
 * nothing. Flag setters write only when the value changes.
 */
using Galrotro.Gui.Interfaces.Common;

namespace Galrotro.Model.Connection
{
    internal sealed class IpAddressSettingsProxy : IIpAddressSettings
    {       
        public Core.Contracts.IMobileCoreProfile Profile { get; private set; }

        public IpAddressSettingsProxy(Core.Contracts.IMobileCoreProfile profile)
        {
            Profile = profile;
        }

        #region IIpAddressSettings implementation

        public bool UseManualIpAddress
        {
            get { return Profile.UseManualIpAddress; }
            set
            {
                if (Profile.UseManualIpAddress == value) return;
                Profile.UseManualIpAddress = value;
            }
        }

        public string IpAddress
        {
            // The getter does no conversion, so it can return null if the profile holds null,
            // while the setter never stores null.
            get { return Profile.IpAddress; }
            set
            {
                if (value == null) value = string.Empty;
                if (Profile.IpAddress == value) return;
                Profile.IpAddress = value;
            }
        }


        public bool UseManualIpV6Address
        {
            get { return Profile.UseManualIpAddressV6; }
            set
            {
                if (Profile.UseManualIpAddressV6 == value) return;
                Profile.UseManualIpAddressV6 = value;
            }
        }

        public string IpV6Address
        {
            get { return Profile.IpAddressV6; }
            set
            {
                if (value == null) value = string.Empty;
                if (Profile.IpAddressV6 == value) return;
                Profile.IpAddressV6 = value;
            }
        }

        #endregion
    }
}
