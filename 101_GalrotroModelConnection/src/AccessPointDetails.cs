/*
 * Holds an editable copy of a mobile profile's access point settings. The constructor wraps the
 * profile in an AccessPointDetailsProxy and copies each value out, so later edits change only this
 * copy. IsModified compares the copy with what the proxy currently reads from the profile, and
 * UpdateProxy writes the copy back. Edits reach the profile only once UpdateProxy is called.
 */
using Galrotro.Gui.Interfaces.Common;
using Galrotro.Gui.Interfaces.Model;

namespace Galrotro.Model.Connection
{
    internal sealed class AccessPointDetails : IAccessPointDetails, IModifyable
    {
        /// <summary>
        /// Live view of the profile: its getters always return the stored values, which are the
        /// baseline IsModified compares against.
        /// </summary>
        readonly AccessPointDetailsProxy proxy;

        public AccessPointDetails(Core.Contracts.IMobileCoreProfile profile)
        {
            proxy = new AccessPointDetailsProxy(profile);

            AccessPointName = proxy.AccessPointName;
            Username = proxy.Username;
            Password = proxy.Password;
            UseAuthentication = proxy.UseAuthentication;
            RequestAuthenticationDetails = proxy.RequestAuthenticationDetails;
            EnableIpv6 = proxy.EnableIpv6;
        }

        public bool IsModified
        {
            get
            {
                // True when any of the six fields differs from the profile. Strings compare by
                // value, so a local null Username against a stored empty string counts as a
                // change.
                return ((AccessPointName != proxy.AccessPointName ||
                        Username != proxy.Username ||
                        Password != proxy.Password ||
                        UseAuthentication != proxy.UseAuthentication ||
                        RequestAuthenticationDetails != proxy.RequestAuthenticationDetails ||
                        EnableIpv6 != proxy.EnableIpv6));
            }
        }

        public string AccessPointName { get; set; }

        public bool UseAuthentication { get; set; }

        public string Username { get; set; }

        public string Password { get; set; }

        public bool RequestAuthenticationDetails { get; set; }

        public bool EnableIpv6 { get; set; }

        public void UpdateProxy()
        {
            proxy.AccessPointName = AccessPointName;
            proxy.Username = Username;
            proxy.Password = Password;
            proxy.RequestAuthenticationDetails = RequestAuthenticationDetails;
            proxy.UseAuthentication = UseAuthentication;
            proxy.EnableIpv6 = EnableIpv6;
        }
    }
}
