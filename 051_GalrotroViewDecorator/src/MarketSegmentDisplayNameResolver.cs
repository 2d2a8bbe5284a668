/*
 * Maps the {MarketSegmentDisplayName} term to the MarketSegment display name read from the current
 * profile settings.
 */
using Galrotro.DataAccessor;

namespace Galrotro.View.Decorator
{
	public sealed class MarketSegmentDisplayNameResolver : TermResolverBase, Galrotro.Resources.ITermResolver
	{
		public MarketSegmentDisplayNameResolver()
			: base("MarketSegmentDisplayName")
		{
		}

		protected override string GetReplacement()
		{
			return OpcoSettings.Profile.DisplayNames.MarketSegment;
		}
	}
}
