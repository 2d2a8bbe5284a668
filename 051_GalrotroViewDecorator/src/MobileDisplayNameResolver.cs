/*
 * Maps the {MobileDisplayName} term to the profile's WWAN display name, not to a field named
 * Mobile.
 */
using Galrotro.DataAccessor;

namespace Galrotro.View.Decorator
{
	public sealed class MobileDisplayNameResolver : TermResolverBase, Galrotro.Resources.ITermResolver
	{
		public MobileDisplayNameResolver()
			: base("MobileDisplayName")
		{
		}

		protected override string GetReplacement()
		{
			return OpcoSettings.Profile.DisplayNames.WWAN;
		}
	}
}
