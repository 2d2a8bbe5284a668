namespace Galrotro.DataAccessor
{
    /// <summary>
    /// Defines possible compare types.
    /// </summary>
    public enum CompareType
    {
        /// <summary>
        /// Exact string compare
        /// </summary>
        Exact,

        /// <summary>
        /// Regular expression compare
        /// </summary>
        RegExp,

        /// <summary>
        /// Case invariant compare
        /// </summary>
        CaseInvariant
    }
}
