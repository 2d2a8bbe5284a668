namespace Galrotro.Core.Contracts
{
    /// <summary>
    /// Enumeration that represents the available methods of the APC.
    /// </summary>
    public enum AbcMethodType
    {
        /// <summary>
        /// Undefined method
        /// </summary>
        Unknown,
        /// <summary>
        /// QUALALIA 9.3 compatibility method (WLAN always on, WWAN manual connect w/ 24-hour auto if configured)
        /// </summary>
        Qualalia93Compatibility,
        /// <summary>
        /// Always Best Connected or Presistent Connected method
        /// </summary>
        AlwaysBestConnected
    }
}
