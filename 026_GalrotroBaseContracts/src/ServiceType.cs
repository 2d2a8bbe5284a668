using System;
using System.Runtime.InteropServices;


namespace Galrotro.Data
{
    /// <summary>
    /// This enumeration is used to indicate what type the active service is.
    /// </summary>
    [Serializable, ComVisible(true)]
    public enum ServiceType
    {
        /// <summary>
        /// Initial value of the service type.
        /// </summary>
        None = 0,

        /// <summary>
        /// A mobile network service is established.
        /// </summary>
        Mobile = 1,

        /// <summary>
        /// A web session network service is established.
        /// </summary>
        WebSession = 2,

        /// <summary>
        /// A WLAN service is established.
        /// </summary>
        WLAN = 3,

        /// <summary>
        /// A LAN service is established.
        /// </summary>
        Lan = 4,

        /// <summary>
        /// A network dialup service (win32 connection) is established.
        /// </summary>
        DialUp = 5,
        Unknown = None,
        WWAN = Mobile,
        EVDO = 6,
        Umts = Mobile,
        Gprs = 7,
        GPRS = Mobile,
        WAN = Mobile,
        WAN_UMTS = Mobile,
        WAN_CDMA = 6,
        Wlan = WLAN,
        Console = Lan,
        Edge = WebSession,
        HSDPA = WLAN,

        // Names the core and the GUI use
        Connect = Mobile,
        WebSessions = WebSession,
        UmtsGprsEdge = DialUp,
        Cdma = EVDO,

        // Names the GUI views use
        AirPort = WLAN,
        Dialup = DialUp,
        Hspa = Mobile,
        Phone = Mobile,
        RAS = WebSession,
        UsbModem = DialUp,
        WLanDirect = WLAN,
        Sms = Lan,

        // Names the taskbar view uses
        EvDO = EVDO,
        HSPA = 9,
        UMTS3G,
        Vpn,

        // Names the application host uses
        LAN = Lan,
        Wwan = WebSession,
        Wan = Mobile,
        Internet = WebSession,
        Device = 100,
        Browsing = 101,
        Bearer = 102,

        // Names the GUI models (006, 028, 047) use
        Undefined = None,
        Rich = WebSession,

        // Names the status model (105) uses
        Gsm = Gprs,
        Wifi = WLAN,
        Ethernet = Lan,

        // Names the dial-up view (015) uses
        DialUpConnect = DialUp,
    };
}
