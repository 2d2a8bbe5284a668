namespace Galrotro.Base.Contracts
{
    /// <summary>
    /// The different supported device access modes
    /// </summary>
    public enum DeviceAccessMode
    {
        /// <summary>
        /// Unknown - initial value only
        /// </summary>
        Unknown = 0,

        /// <summary>
        /// Microsoft Mobile Broband Network SDK
        /// </summary>
        Mbnsdk = 1,

        /// <summary>
        /// Galrotro Bundled SDK
        /// </summary>
        Vbdsdk = 2,

        /// <summary>
        /// Quickstart SDK
        /// </summary>
        Quickstartsdk = 3,
        Undefined = Unknown,
        QuickStart = Quickstartsdk,
    }
}
