namespace Galrotro.Resources
{
    using System.Collections.Generic;
    using System.Text.RegularExpressions;
    using Galrotro.Base.Contracts;

    /// <summary>
    /// Resolves all translation terms in the parameter.
    /// </summary>
    public sealed class StringsResolverProxy : IStringResolver
    {
        /// <summary>
        /// We need to store an instance as we are called by a static method.
        /// Trading any sort of IOC for simplicity and speed.
        /// </summary>
        private static StringsResolverProxy instance;

        /// <summary>
        /// A map of the available resolvers for the entire set of available terms.
        /// </summary>
        private readonly IDictionary<string, ITermResolver> resolvers;

        /// <summary>
        /// This is a quick and easy regex matcher for finding term resolvers.
        /// </summary>
        private readonly Regex regularExpression;

        /// <summary>
        /// A cranky delegate for replacing matched resolver terms.
        /// </summary>
        private readonly MatchEvaluator regularMatchEvaluator;

        /// <summary>
        /// C'tor.
        /// </summary>
        /// <param name="resolvers">The available string resolvers.</param>
        private StringsResolverProxy(IEnumerable<ITermResolver> resolvers)
        {
            int maxTermLength = 0;
            this.resolvers = new Dictionary<string, ITermResolver>(17);
            foreach (ITermResolver resolver in resolvers)
            {
                // Add throws on a duplicate term, so each resolver must have a distinct Term
                // including its braces, since lookups use the whole matched text.
                this.resolvers.Add(resolver.Term, resolver);
                maxTermLength = System.Math.Max(maxTermLength, resolver.Term.Length);
            }

            // The last constructed proxy serves every static call.
            StringsResolverProxy.instance = this; // Probably not thread safe
            // The pattern only matches braces around at most maxTermLength word characters,
            // counting the braces themselves, so terms longer than the longest configured term are
            // never matched. Example: terms "{COMPANY}" (9) and "{INTERNET}" (10) give
            // \{\w{0,10}\}, which leaves "{ABCDEFGHIJK}" untouched. With no resolvers the limit is
            // 0 and only "{}" matches.
            this.regularExpression = new Regex(@"\{\w{0," + maxTermLength + "}\\}");
            this.regularMatchEvaluator = new MatchEvaluator(this.MatchEvaluator);
        }

        /// <summary>
        /// A helper method for clearing the cache.
        /// </summary>
        public static void ClearCache()
        {
            // This throws if no proxy has been constructed yet, unlike GetString, which tolerates
            // that.
            foreach (KeyValuePair<string, ITermResolver> pair in instance.resolvers)
            {
                pair.Value.ClearCache();
            }
        }

        /// <summary>
        /// Resolves a string against available Term/Resolver pairs.
        /// </summary>
        /// <param name="s">A string that may contain terms.</param>
        /// <returns>Returns the resolved string.</returns>
        public static string GetString(string s)
        {
            // Before construction, text passes through unresolved.
            if (instance != null)
            {
                return instance.ResolveString(s);
            }

            return s;
        }

        /// <summary>
        /// Resolves the string with a regex matcher and Term/Resolver lookup.
        /// </summary>
        /// <param name="s">In - A string to resolve.</param>
        /// <returns>Out - The resolved string.</returns>
        public string ResolveString(string s)
        {
            // Null is returned as null rather than passed to Regex.Replace, which would throw.
            if (s == null)
            {
                return null;
            }

            s = this.regularExpression.Replace(s, this.regularMatchEvaluator);
            return s;
        }

        /// <summary>
        /// This gets called by regex each time a match is matched.
        /// See http://www.codeproject.com/KB/dotnet/regextutorial_pt3.aspx?display=Print
        /// </summary>
        /// <param name="match">A regex match containing a term.</param>
        /// <returns>The replacement string.</returns>
        private string MatchEvaluator(Match match)
        {
            ITermResolver resolver;

            // Unknown terms are left as written rather than removed.
            if (!this.resolvers.TryGetValue(match.Value, out resolver))
            {
                return match.Value;
            }

            return resolver.Replacement;
        }
    }
}
