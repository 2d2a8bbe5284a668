namespace Galrotro.Base.Contracts
{
    /// <summary>
    /// How to connect with the GSM services, e.g. how to send 
    /// SMS messages
    /// </summary>
    public enum ChannelType
    {
        /// <summary>
        /// Unknown or unspecified service
        /// </summary>
        None = 0,

        /// <summary>
        /// Use an SMS channel for connecting (e.g. sending messages)
        /// </summary>
        SMS = 1,

        /// <summary>
        /// Use an USSD channel for connecting (e.g. sending messages)
        /// </summary>
        USSD = 2,

        /// <summary>
        /// Use a webservice channel for connecting (e.g. sending messages)
        /// </summary>
        WS = 3,

        /// <summary>
        /// Use a MIG channel (reserved for future)
        /// </summary>
        MIG = 4,
        NONE = None,
        Standard = None,
        Sms = SMS,
        Ussd = USSD,
        Web = WS,
        WebService = WS,

        // Names the core and the GUI use
        OutOfBand = USSD,

        // Names the application host uses
        SMS_TEXT = SMS,
        USSD_HEX = USSD,
        WAP_URL = WS,
    }
}
