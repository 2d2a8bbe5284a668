/*
 * Passes "GlobalWiFiProductName" to the base term resolver and supplies, as its replacement, the
 * display name configured in the current profile.
 */
using Galrotro.DataAccessor;
using Galrotro.Resources;

namespace Galrotro.View.Decorator
{
    public sealed class GlobalWiFiProductDisplayName : TermResolverBase, ITermResolver
    {
        public GlobalWiFiProductDisplayName()
            : base("GlobalWiFiProductName")
        {

        }

        protected override string GetReplacement()
        {
            // Read on every call, so the result follows whatever profile OpcoSettings holds at
            // that moment.
            return OpcoSettings.Profile.DisplayNames.GlobalWiFiProductName;
        }
    }
}
