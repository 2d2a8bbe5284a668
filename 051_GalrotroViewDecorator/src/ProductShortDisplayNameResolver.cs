/*
 * Maps the {ProductShortDisplayName} term to the ApplicationShortName display name read from the
 * current profile settings.
 */
using Galrotro.DataAccessor;

namespace Galrotro.View.Decorator
{
	public sealed class ProductShortDisplayNameResolver : TermResolverBase, Galrotro.Resources.ITermResolver
	{
		public ProductShortDisplayNameResolver()
			: base("ProductShortDisplayName")
		{
		}

		protected override string GetReplacement()
		{
			return OpcoSettings.Profile.DisplayNames.ApplicationShortName;
		}
	}
}
