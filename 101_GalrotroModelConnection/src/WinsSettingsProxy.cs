/*
 * Maps the generic manual, primary and secondary network details onto a profile's WINS settings.
 * It reads and writes the profile directly on every access and keeps no local copy.
 */
using Galrotro.Core.Contracts;
using Galrotro.Gui.Interfaces.Common;

namespace Galrotro.Model.Connection
{ 
    internal sealed class WinsSettingsProxy : INetworkDetails
    {
        public IMobileCoreProfile Profile { get; private set; }

        public WinsSettingsProxy(IMobileCoreProfile profile)
        {
            this.Profile = profile;
        }

        public bool UseManual
        {
            get { return Profile.UseManualWins; }
            set
            {
                // Each setter here returns early on an equal value, so the profile's setter runs
                // only when a value actually changes. The string comparisons below compare values,
                // not references.
                if (Profile.UseManualWins == value)
                {
                    return;
                }
                Profile.UseManualWins = value;
            }
        }

        public string Primary
        {
            get { return Profile.PrimaryWins; }
            set
            {
                if (Profile.PrimaryWins == value)
                {
                    return;
                }
                Profile.PrimaryWins = value;
            }
        }

        public string Secondary
        {
            get { return Profile.SecondaryWins; }
            set
            {
                if (Profile.SecondaryWins == value)
                {
                    return;
                }
                Profile.SecondaryWins = value;
            }
        }
    }
}
