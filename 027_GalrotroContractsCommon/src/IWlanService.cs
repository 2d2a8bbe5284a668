namespace Galrotro.Contracts.Common
{
    /// <summary>
    /// Wireless LAN connection adding encryption, preference and scan results to the common radio
    /// contract.
    /// </summary>
    public interface IWlanService : IRadioService
    {
        #region Properties

        /// <summary>
        /// Check to see if the location uses encypted communcation
        /// </summary>
        bool Encrypted { get; }
        bool Preferred { get; }
        /// <summary>
        /// Count of networks found in the last scan; AvailableNetworks holds their names as one
        /// string.
        /// </summary>
        int NbAvailableWlans { get; }
        string AvailableNetworks { get; }

        #endregion
    }
}
