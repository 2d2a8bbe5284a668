/*
 * Maps {WlanDisplayName} to the profile's WLAN display name, with each hyphen turned into an en
 * dash.
 */
using Galrotro.DataAccessor;

namespace Galrotro.View.Decorator
{
	public sealed class WlanDisplayNameResolver : TermResolverBase, Galrotro.Resources.ITermResolver
	{
		public WlanDisplayNameResolver()
			: base("WlanDisplayName")
		{
		}

		protected override string GetReplacement()
		{
			return OpcoSettings.Profile.DisplayNames.WLAN.Replace("-", "–");
		}
	}
}
