/*
 * Maps {DialupDisplayName} to the profile's DialUp display name, with each hyphen turned into an
 * en dash.
 */
using Galrotro.DataAccessor;

namespace Galrotro.View.Decorator
{
	public sealed class DialUpDisplayNameResolver : TermResolverBase, Galrotro.Resources.ITermResolver
	{
		public DialUpDisplayNameResolver()
			: base("DialupDisplayName")
		{
		}

		protected override string GetReplacement()
		{
			return OpcoSettings.Profile.DisplayNames.DialUp.Replace("-", "–");
		}
	}
}
