/*
 * Maps the {PrepayDisplayName} term to the Prepay display name read from the current profile
 * settings.
 */
using Galrotro.DataAccessor;

namespace Galrotro.View.Decorator
{
	public sealed class PrepayDisplayNameResolver : TermResolverBase, Galrotro.Resources.ITermResolver
	{
		public PrepayDisplayNameResolver()
			: base("PrepayDisplayName")
		{
		}

		protected override string GetReplacement()
		{
			return OpcoSettings.Profile.DisplayNames.Prepay;
		}
	}
}
