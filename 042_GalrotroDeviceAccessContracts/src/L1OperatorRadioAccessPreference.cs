namespace Galrotro.DeviceAccess.Contracts
{
    /// <summary>
    ///     <para>Preference for Radio Access Technologies used by the network operator.</para>
    /// </summary>
    public enum L1OperatorRadioAccessPreference
    {
        /// <summary>
        ///     <para>State is unknown.</para>
        /// </summary>
        Unknown,

        /// <summary>
        ///     <para>No preference has been set and automatic mode is in use.</para>
        /// </summary>
        None,

        /// <summary>
        ///     <para>GSM and GPRS.</para>
        /// </summary>
        TwoG,

        /// <summary>
        ///     <para>UMTS and related protocols.</para>
        /// </summary>
        ThreeG,

        /// <summary>
        ///     <para>LTE and other protocols.</para>
        /// </summary>
        FourG,
    }
}
