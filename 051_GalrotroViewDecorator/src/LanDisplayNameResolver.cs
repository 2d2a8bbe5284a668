/*
 * Maps the {LanDisplayName} term to the LAN display name read from the current profile settings.
 */
using Galrotro.DataAccessor;

namespace Galrotro.View.Decorator
{
	public sealed class LanDisplayNameResolver : TermResolverBase, Galrotro.Resources.ITermResolver
	{
		public LanDisplayNameResolver()
			: base("LanDisplayName")
		{
		}

		protected override string GetReplacement()
		{
			return OpcoSettings.Profile.DisplayNames.LAN;
		}
	}
}
