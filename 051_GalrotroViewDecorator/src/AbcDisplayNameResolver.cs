/*
 * Maps the {AbcDisplayName} term to the Abc display name read from the current profile settings.
 */
using Galrotro.DataAccessor;

namespace Galrotro.View.Decorator
{
	public sealed class AbcDisplayNameResolver : TermResolverBase, Galrotro.Resources.ITermResolver
	{
		public AbcDisplayNameResolver()
			: base("AbcDisplayName")
		{
		}

		protected override string GetReplacement()
		{
			return OpcoSettings.Profile.DisplayNames.Abc;
		}
	}
}
