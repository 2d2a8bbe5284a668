using System;

namespace Galrotro.Data
{
    /// <summary>
    /// This enumeration is used to indicate the received signal strength.
    /// </summary>
    [Serializable]
    public enum SignalStrength
    {
        #region [ description of enumdescription string value ]
        /// <summary>
        /// Designating that no mobile network is active, no device is connected therefore the signal strength is not determinable.
        /// <para>
        /// Tip: This status is also valid, if the SDK is in progress to establish a network connection or to search for a device, mobile network or a sim pin.
        /// </para>
        /// </summary>
        #endregion [ description of enumdescription string value ]
        None = 0,

        /// <summary>
        /// Designating that the received signal strength is poor.
        /// </summary>
        Poor = 1,

        /// <summary>
        /// Designating that the received signal strength is weak.
        /// </summary>
        Weak = 2,

        /// <summary>
        /// Designating that the received signal strength is strong.
        /// </summary>
        Strong = 3,

        /// <summary>
        /// Designating that the received signal strength is nice.
        /// </summary>
        Nice = 4,

        /// <summary>
        /// Designating that the received signal strength is excellent.
        /// </summary>
        Excellent = 5,

        // Names the core uses
        No = None,
        Level1 = Poor,
        Level2 = Weak,
        Level3 = Strong,
        Level4 = Nice,
        Level5 = Excellent,

        // Names the GUI views use
        Off = None,
        Minimum = Poor,
        Bad = Weak,
        Average = Strong,
        Good = Nice,
        NotAvailable = None,
        One = Poor,
        Two = Weak,
        NoDataAvailable = None,
        Marginal = Strong,

        // Names the notification area uses
        NoSignal = None,

        // Names the application host uses
        Medium = Weak,
        Perfect = Excellent,

        // Names the status model (105) uses: the LAN speeds that 067's LanService reports
        TenMbit = Medium,
        HundredMbit = Strong,
        ThousandMbit = Perfect,
    }
}
