namespace Galrotro.Data
{
    /// <summary>
    /// Indicates which system services is going to use or is using the SIM at the same time
    /// </summary>
    public enum Host
    {
        /// <summary>
        /// SIM not in use
        /// </summary>
        Never = 0, 

        /// <summary>
        /// SIM in use by MobileConnect
        /// </summary>
        MobileConnect = 1, 

        /// <summary>
        /// SIM in use by SMS system
        /// </summary>
        SMS = 2, 

        /// <summary>
        /// SIM in use by MobileConnect and SMS system
        /// </summary>
        Both = 3
    }
}
