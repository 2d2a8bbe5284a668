namespace Galrotro.Resources
{
    /// <summary>
    /// Encapsulates the base needs of a term resolver.
    /// </summary>
    public interface ITermResolver
    {
        /// <summary>
        /// The term, e.g. {INTERNET}, {COMPANY}.
        /// </summary>
        string Term { get; }

        /// <summary>
        /// The actual string to replace the term with.
        /// </summary>
        string Replacement { get; }

        /// <summary>
        /// Clears any cached values.
        /// </summary>
        void ClearCache();
    }
}
