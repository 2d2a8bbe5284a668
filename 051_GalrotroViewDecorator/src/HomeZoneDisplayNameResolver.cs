/*
 * Maps the {HomezoneDisplayName} term to the HomeZone display name read from the current profile
 * settings.
 */
using Galrotro.DataAccessor;

namespace Galrotro.View.Decorator
{
	public sealed class HomeZoneDisplayNameResolver : TermResolverBase, Galrotro.Resources.ITermResolver
	{
		public HomeZoneDisplayNameResolver()
			: base("HomezoneDisplayName")
		{
		}

		protected override string GetReplacement()
		{
			return OpcoSettings.Profile.DisplayNames.HomeZone;
		}
	}
}
