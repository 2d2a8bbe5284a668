/*
 * Editable copy of a profile's IPv4 and IPv6 address settings, following the same pattern as
 * AccessPointDetails. Values are copied from an IpAddressSettingsProxy at construction, edited
 * locally, compared by IsModified and written back by UpdateProxy.
 */
using Galrotro.Gui.Interfaces.Common;
using Galrotro.Gui.Interfaces.Model;

namespace Galrotro.Model.Connection
{
    internal sealed class IpAddressSettings : IIpAddressSettings, IModifyable
    {
        readonly IpAddressSettingsProxy proxy;

        public IpAddressSettings(Core.Contracts.IMobileCoreProfile profile)
        {
            proxy = new IpAddressSettingsProxy(profile);

            UseManualIpAddress = proxy.UseManualIpAddress;
            IpAddress = proxy.IpAddress;
            UseManualIpV6Address = proxy.UseManualIpV6Address;
            IpV6Address = proxy.IpV6Address;
        }

        #region IModifyable implementation

        public bool IsModified
        {
            get
            {
                // When both addresses are null or empty, both locally and in the profile, the
                // address text is ignored and only the two flags decide. Example: a local
                // IpAddress of null against a stored "", with both IPv6 values empty, is no
                // change. If the local IPv6 address is "::1" instead, emptyIpAddress is false and
                // the null-versus-empty IPv4 difference also counts.
                bool emptyIpAddress = string.IsNullOrEmpty(IpAddress) && string.IsNullOrEmpty(proxy.IpAddress) && string.IsNullOrEmpty(IpV6Address) && string.IsNullOrEmpty(proxy.IpV6Address);
                bool ipModified = !emptyIpAddress && (IpAddress != proxy.IpAddress || IpV6Address != proxy.IpV6Address);
                // Either manual flag differing is a change on its own, whatever the addresses
                // hold.
                return UseManualIpAddress != proxy.UseManualIpAddress ||
                        UseManualIpV6Address != proxy.UseManualIpV6Address ||
                        ipModified;
            }
        }

        #endregion

        #region IIpAddressSettings implementation

        public bool UseManualIpAddress { get; set; }

        public string IpAddress { get; set; }

        public bool UseManualIpV6Address { get; set; }

        public string IpV6Address { get; set; }

        #endregion        

        public void UpdateProxy()
        {
            proxy.UseManualIpAddress = UseManualIpAddress;
            proxy.IpAddress = IpAddress;
            proxy.UseManualIpV6Address = UseManualIpV6Address;
            proxy.IpV6Address = IpV6Address;
        }
    }
}
