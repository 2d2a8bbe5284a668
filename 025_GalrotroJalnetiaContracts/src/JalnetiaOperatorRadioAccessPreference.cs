namespace Galrotro.Jalnetia.Contracts
{
    /// <summary>
    /// Operator radio access preference.
    /// </summary>
    public enum JalnetiaOperatorRadioAccessPreference
    {
        /// <summary>
        /// None.
        /// </summary>
        None,

        /// <summary>
        /// G2  preference.
        /// </summary>
        G2,

        /// <summary>
        /// G3 preference.
        /// </summary>
        G3,

        /// <summary>
        /// G4 preference.
        /// </summary>
        G4
    }
}
