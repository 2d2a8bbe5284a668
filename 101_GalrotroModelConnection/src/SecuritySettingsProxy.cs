/*
 * Passes the security value straight through to a profile and reads it again on every get.
 */
using Galrotro.Core.Contracts;
using Galrotro.Data;
using Galrotro.Gui.Interfaces.Common;

namespace Galrotro.Model.Connection
{
    internal sealed class SecuritySettingsProxy : ISecuritySettings
    {
        public IMobileCoreProfile Profile { get; private set; }

        public SecuritySettingsProxy(IMobileCoreProfile profile)
        {
            Profile = profile;
        }

        public Security Security
        {
            get { return Profile.Security; }
            set
            {
                // The write is skipped when the value is unchanged, so the profile's setter runs
                // only for an actual change.
                if (Profile.Security == value)
                {
                    return;
                }
                
                Profile.Security = value;
            }
        }
    }
}
