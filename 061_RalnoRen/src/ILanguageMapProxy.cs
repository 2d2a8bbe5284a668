namespace RalnoRen
{
    /// <summary>
    /// Each tag must have a phrase, since missing ones fall back to the tag name.
    /// </summary>
    public interface ILanguageMapProxy
    {
        /// <summary>
        /// Returns phrase specified by the tag in a global language.
        /// </summary>
        /// <param name="tag">Tag for a phrase to be localised.</param>
        /// <returns>Localised phrase.</returns>
        string GetPhrase(string tag);
    }
}
