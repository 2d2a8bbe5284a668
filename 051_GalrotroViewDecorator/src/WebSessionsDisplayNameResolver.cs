/*
 * Maps the {WebSessionsDisplayName} term to the WebSessionsName display name read from the current
 * profile settings.
 */
using Galrotro.DataAccessor;

namespace Galrotro.View.Decorator
{
	public sealed class WebSessionsDisplayNameResolver : TermResolverBase, Galrotro.Resources.ITermResolver
	{
		public WebSessionsDisplayNameResolver()
			: base("WebSessionsDisplayName")
		{
		}

		protected override string GetReplacement()
		{
			return OpcoSettings.Profile.DisplayNames.WebSessionsName;
		}
	}
}
