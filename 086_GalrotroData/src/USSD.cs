using System;

namespace Galrotro.Data
{
    /// <summary>
    /// Enumerates the known USSD request types.
    /// </summary>
    [Serializable]
    [Flags]
    public enum USSD
    {
        /// <summary>
        /// No action was done.
        /// </summary>
        None = 0,

        /// <summary>
        /// OwnNumber USSD was requested.
        /// </summary>
        OwnNumber = 0x1,

        /// <summary>
        /// Balance USSD was requested.
        /// </summary>
        Balance = 0x2,

        /// <summary>
        /// UltraCard activation USSD was requested.
        /// </summary>
        UltraCardActivate = 0x4,

        /// <summary>
        /// UltraCard status USSD was requested.
        /// </summary>
        UltraCardStatus = 0x8,

        /// <summary>
        /// TopUp USSD was requested.
        /// </summary>
        TopUp = 0x10,

        /// <summary>
        /// Some unsolicited messages.
        /// </summary>
        Unsolicited = 0x20,

        /// <summary>
        /// Custom USSD was request via SDK_RequestUSSD API.
        /// </summary>
        ViaApi = 0x40,

        /// <summary>
        /// Names the Platform classes use for the values above.
        /// </summary>
        Standard = None,
        SpecialUSSDSent = None,
        OneShotUssd = Balance,
        Ussd = OwnNumber,
        UssdCheckFreecell = TopUp,

        // Names the core uses
        DEFAULT = None,
        MSISDN = OwnNumber,
        BALANCE = Balance,
        VOUCHER = TopUp,
        USSD_API = ViaApi,
        ULTRACARDUPDATE = UltraCardActivate,
        Master = UltraCardActivate,
        RequestMaster = UltraCardActivate,
        ULTRACARDRETRIEVE = UltraCardStatus,
        QueryStatus = UltraCardStatus,
        CheckMaster = UltraCardStatus,
        DIABLEDREGISTER = 0x80,

        // Names the application host uses
        ATCmd = 100,
        USSD_RemoveApp = 101,

        // Names the plug-ins use (115's USSD dialog: a code the user enters, its answer returned as an API request's)
        Shortcode3rdParty = ViaApi,

        // Names the data-bundle plug-in (053) uses (codes of the operator's bundle menu)
        Xml = ViaApi,
        ACTION_OTHER_NATIONAL = ViaApi,

        // Names 056's SendUssd uses: a code sent as given (RAW), an operator's code (VFone)
        RAW = Standard,
        VFone = Standard,
    }
}
