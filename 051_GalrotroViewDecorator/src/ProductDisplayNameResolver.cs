/*
 * Maps the {ProductDisplayName} term to the ApplicationName display name read from the current
 * profile settings.
 */
using Galrotro.DataAccessor;

namespace Galrotro.View.Decorator
{
	public sealed class ProductDisplayNameResolver : TermResolverBase, Galrotro.Resources.ITermResolver
	{
		public ProductDisplayNameResolver()
			: base("ProductDisplayName")
		{
		}

		protected override string GetReplacement()
		{
			return OpcoSettings.Profile.DisplayNames.ApplicationName;
		}
	}
}
