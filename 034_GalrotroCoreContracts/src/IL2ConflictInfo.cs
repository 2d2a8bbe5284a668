namespace Galrotro.Core.Contracts
{
    /// <summary>
    /// Interface for informations about a single conflict known by L2ConflictManager
    /// </summary>
    public interface IL2ConflictInfo
    {
        /// <summary>
        /// Gets the name of application involved in the conflict
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Gets the value that defines whether conflict has been resolved
        /// </summary>
        /// <remarks>
        /// Conflict may be resolved by user action (e.g. app closing) or
        /// by setting conflict aproved in L2CM options. The Conflict resolved
        /// by latter method should be always advertised by IsResolved = true.
        /// </remarks>
        bool IsResolved { get; }
    }
}
