/*
 * Holds an editable copy of a profile's security value through a proxy it creates over that
 * profile. IsModified compares the copy with the profile's current value, and UpdateProxy writes
 * the copy into the profile.
 */
using Galrotro.Core.Contracts;
using Galrotro.Data;
using Galrotro.Gui.Interfaces.Common;
using Galrotro.Gui.Interfaces.Model;

namespace Galrotro.Model.Connection
{
    internal sealed class SecuritySettings : ISecuritySettings, IModifyable
    {
        private readonly SecuritySettingsProxy proxy;

        public SecuritySettings(IMobileCoreProfile profile)
        {
            proxy = new SecuritySettingsProxy(profile);
            Security = proxy.Security;
        }

        public bool IsModified
        {
            get { return Security != proxy.Security; }
        }

        public Security Security { get; set; }

        public void UpdateProxy()
        {
            proxy.Security = Security;
        }
    }
}
