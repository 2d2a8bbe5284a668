/*
 * Reports whether LAN is allowed and its display name, reading both from the data accessor profile
 * on every access without caching.
 */
using Galrotro.Base.Contracts;

namespace Galrotro.Base.Internals.OpcoSettings
{
    internal class OpcoSettingsForLan : IL0OpcoSettingsForLan
    {
        public bool IsAllowed
        {
            get
            {
                return Galrotro.DataAccessor.OpcoSettings.Profile.Features.LAN;
            }
        }

        public string DisplayName
        {
            get
            {
                return Galrotro.DataAccessor.OpcoSettings.Profile.DisplayNames.LAN;
            }
        }
    }
}
