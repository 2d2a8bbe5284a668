namespace Galrotro.Platform
{
    /// <summary>
    /// Specifies how often the network should be checked to see if the connected SIM is valid
    /// </summary>
    public enum LicenceCheck
    {
        /// <summary>
        /// Never check the network to see if the connected SIM is valid.
        /// </summary>
        Never = 0,

        /// <summary>
        /// Check the network on a daily basis to see if the connected SIM is valid.
        /// </summary>
        Daily = 1,

        /// <summary>
        /// Check the network on a weekly basis to see if the connected SIM is valid.
        /// </summary>
        Weekly = 2,

        /// <summary>
        /// Check the network on a monthly basis to see if the connected SIM is valid.
        /// </summary>
        Monthly = 3        
    }
}
