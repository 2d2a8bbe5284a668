/*
 * Maps the {ContractDisplayName} term to the Contract display name read from the current profile
 * settings.
 */
using Galrotro.DataAccessor;

namespace Galrotro.View.Decorator
{
	public sealed class ContractDisplayNameResolver : TermResolverBase, Galrotro.Resources.ITermResolver
	{
		public ContractDisplayNameResolver()
			: base("ContractDisplayName")
		{
		}

		protected override string GetReplacement()
		{
			return OpcoSettings.Profile.DisplayNames.Contract;
		}
	}
}
