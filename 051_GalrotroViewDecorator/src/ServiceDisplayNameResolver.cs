/*
 * Maps the {ServiceDisplayName} term to the Service display name read from the current profile
 * settings.
 */
using Galrotro.DataAccessor;

namespace Galrotro.View.Decorator
{
	public sealed class ServiceDisplayNameResolver : TermResolverBase, Galrotro.Resources.ITermResolver
	{
		public ServiceDisplayNameResolver()
			: base("ServiceDisplayName")
		{
		}

		protected override string GetReplacement()
		{
			return OpcoSettings.Profile.DisplayNames.Service;
		}
	}
}
