namespace Galrotro.Core.Interfaces
{
    /// <summary>
    /// Interface that defines wlan business logic
    /// </summary>
    internal interface IWlanBusinessLogic
    {
        /// <summary>
        /// Retrieves the specified wlan connection values
        /// </summary>
        /// <param name="connection">Wlan connection object</param>
        /// <param name="dataDownload">The data download</param>
        /// <param name="dataUpload">The data upload</param>
        /// <param name="speedDown">The speed down</param>
        /// <param name="speedUp">The speed up</param>
        /// <param name="dataTransfer">The data transfer</param>
        /// <param name="duration">The duration</param>
        void GetCurrentWlanData(IWlanConnection connection, out long dataDownload, out long dataUpload, out long speedDown, out long speedUp, out long dataTransfer, out long duration);
    }
}
