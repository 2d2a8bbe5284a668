/*
 * Pairs a braced term with a replacement that subclasses supply and that is cached after the first
 * read.
 */
namespace Galrotro.View.Decorator
{
	public abstract class TermResolverBase
	{
		private string replacement;
		protected abstract string GetReplacement();

		public void ClearCache()
		{
			replacement = string.Empty;
		}

		public string Replacement
		{
			get
			{
				// An empty result is never kept, so GetReplacement runs again on every read until
				// it returns text.
				if (string.IsNullOrEmpty(replacement))
				{
					replacement = GetReplacement();
				}
				return replacement;
			}
		}

		public string Term { get; private set; }

		protected TermResolverBase(string term)
		{
			Term = "{" + term + "}";
		}
	}
}
