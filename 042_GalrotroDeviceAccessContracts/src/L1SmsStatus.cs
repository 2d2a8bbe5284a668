namespace Galrotro.DeviceAccess.Contracts
{
    /// <summary>
    ///     <para>Status of SMS handling.</para>
    /// </summary>
    public enum L1SmsStatus
    {
        /// <summary>
        ///     <para>State is unknown.</para>
        /// </summary>
        Unknown,

        /// <summary>
        ///     <para>The required SMS DataFlow has not be set up.</para>
        /// </summary>
        NotInitialized,

        /// <summary>
        ///     <para>
        ///         The required SMS DataFlow has be set up, but we not loaded or fully initialized and
        ///         does not have a valid SMSC.
        ///     </para>
        /// </summary>
        NotReady,

        /// <summary>
        ///     <para>Fully initialized and valid SMSC.</para>
        /// </summary>
        Ready,

        /// <summary>
        ///     Has is been disposed of.
        /// </summary>
        Disposed,

        /// <summary>
        ///     An error occurred
        /// </summary>
        Error,
    }
}
