using System;

namespace Galrotro.Data
{
    public enum ImsiSwitchType
    {
        Unknown = 0,

        /// <summary>
        /// 3G UMTS-only USB device that conforms to the Option Tag 001
        /// communication protocols for switching between Domestic and
        /// International rate plans.
        /// </summary>
        Galvorio001 = 1,

        /// <summary>
        /// 3G HSDPA 3.6 USB device where we send a command to the service
        /// to get a challenge request to execute a second unlock request.
        /// </summary>
        Zte3G = 2,

        // Names the core uses
        None = Unknown,
        Galvorio = Galvorio001,
    }

    /// <summary>
    /// Flags, so a ranking can name several module kinds, for example LAN | WWAN = 5.
    /// </summary>
    [Serializable, Flags]
    [System.Runtime.InteropServices.ComVisible(false)]
    public enum RankModuleType
    {
        None = 0,
        LAN = 1,
        PreferredWLAN = 2,
        WWAN = 4,
        WebSessions = 8,
        OtherWLAN = 16,
        DialUp = 32,
        Unknown = None,
        Statistic = LAN,
        StatisticRefresh = PreferredWLAN,
        Hotspots = WWAN,
        Multimodes = WebSessions,
        HotspotLayer = OtherWLAN,
        EVDO = 64,
        Ethernet = LAN,
        ActiveSync = 128,
        USG = WWAN,
        WLAN = PreferredWLAN | OtherWLAN,
        /// <summary>
        /// Names the data accessor's default service modules use, in the order of the priorities
        /// view: LAN, preferred WLAN, WWAN, web sessions, other WLAN.
        /// </summary>
        MVNOConnect = LAN,
        WLANScan = PreferredWLAN,
        HotspotHandler = WWAN,
        BitmapHandler = WebSessions,
        BestWLANEntries = OtherWLAN,

        // Names the core uses: the mobile bearer
        Cellular3G = WWAN,

        // Names the GUI views use
        Lan = LAN,
        Wwan = WWAN,
        WEBSESSION = WebSessions,
        Dial = OtherWLAN,
        Console = OtherWLAN,
        Wlan = PreferredWLAN,

        // Names the application host uses
        Wcdma = WWAN,
        Mobile = WWAN,
        Broadband = WWAN,
        ConCsd = WWAN,
        NONFLEX_WWAN = WWAN,
        DataBuyCli = WWAN,
        WebSession = WebSessions,
        ConWeb = WebSessions,
        DataBuyWeb = WebSessions,
        Wifi = PreferredWLAN,
        Hotspot = OtherWLAN,
        WLAN_Manual = PreferredWLAN,
        WLAN_None = OtherWLAN,
        WLan = PreferredWLAN,
        WLan_Preferred = OtherWLAN,
        GALROTRO_HOTSPOT_WLAN = OtherWLAN,
        Modem = DialUp,
        Dialup = DialUp,
        UNKNOWN = None,
        Bluetooth = 256,

        // Names the status model (105) uses
        UMTSGSM = WWAN,
        WEBSESSIONS = WebSessions,
        Sierra = OtherWLAN,
        Security = 512,
        WLANAndSecurity = 1024,

        // Names the connections model (101) uses
        OtherWlan = OtherWLAN,
        OnlineGeneric = WWAN,
        OnlineWeb = WebSessions,
        ThreeGPreferred = 2048,

        // Names the priorities view (015) uses
        RANK_MODULE_TYPE_LAN = LAN,
        RANK_MODULE_TYPE_WIRELESS3G = WWAN,
        RANK_MODULE_TYPE_WEBSESSION = WebSessions,
        RANK_MODULE_TYPE_PREFERRED_WLAN = PreferredWLAN,
        RANK_MODULE_TYPE_OTHER_WLAN = OtherWLAN,
        RANK_MODULE_TYPE_DIALUP = DialUp,
        DialUpProfile = DialUp,
        WimaxProfile = 4096,
    }
}
