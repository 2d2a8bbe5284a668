namespace Galrotro.DataAccessor
{
    /// <summary>
    /// Specify the state of the OpcoKeys.
    /// </summary>
    public enum OpcoIdState
    {
        /// <summary>
        /// No information defined for the _opco.
        /// </summary>
        Unknown,

        /// <summary>
        /// We are in the home market.
        /// </summary>
        Home,

        /// <summary>
        /// We are in the market of an roaming partner.
        /// </summary>
        RoamingPartner,

        /// <summary>
        /// We are in the market of a known _opco.
        /// </summary>
        Known
    }
}
