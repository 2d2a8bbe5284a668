namespace Galrotro.Base.Contracts
{
    /// <summary>
    /// Every member returns one of the private constants at the end of the class, so several public
    /// names share a value and changing one constant changes all of them.
    /// </summary>
    public static class CommonStrings
    {
        #region Main application properties

        /// <summary>
        /// Event log for all message from the main application
        /// </summary>
        /// <value>Application</value>
        public static string ApplicationEventLogName
        {
            get
            {
                // "Application" is the standard Windows event log, so entries land there and no
                // custom log has to be created.
                return stringApplication;
            }
        }

        /// <summary>
        /// Event source name for the main application
        /// </summary>
        /// <value>MobileBroadband</value>
        public static string MainApplicationEventSourceName
        {
            get
            {
                // Shares its value with MainProcessName, so the event source and the process name
                // move together.
                return stringMobileBroadband;
            }
        }

        /// <summary>
        /// Event source name for the NT service
        /// </summary>
        /// <value>MisaliaService</value>
        public static string NtServiceEventSourceName
        {
            get
            {
                // Shares its value with NtServiceProcessName; the service logs under its own
                // process name.
                return stringMisaliaService;
            }
        }

        /// <summary>
        /// Name of the GUI thread
        /// </summary>
        public static string GuiThreadName
        {
            get
            {
                return stringMbui;
            }
        }

        /// <summary>
        /// Name of the signal readout thread
        /// </summary>
        public static string ReceivingThreadName
        {
            get
            {
                return stringRcv;
            }
        }

        /// <summary>
        /// Process name of the NT service
        /// </summary>
        /// <value>MisaliaService</value>
        public static string NtServiceProcessName
        {
            get
            {
                // Used without extension; process lookup by name expects no ".exe" suffix, unlike
                // NtServiceProcessName's sibling MainProcessNameWithExe.
                return stringMisaliaService;
            }
        }

        /// <summary>
        /// Process name of the main application
        /// </summary>
        public static string MainProcessName
        {
            get
            {
                // Same value as MainApplicationEventSourceName; this is the name without ".exe",
                // see MainProcessNameWithExe for the file name.
                return stringMobileBroadband;
            }
        }

        /// <summary>
        /// Process name with extension for the main application
        /// </summary>
        public static string MainProcessNameWithExe
        {
            get
            {
                // Used by FilenameHandler.GetMainProcessPath to build the full path under the Bin
                // subdirectory.
                return stringMobileBroadbandExe;
            }
        }

        /// <summary>
        /// Process name of the notifier application
        /// </summary>
        public static string NotifierProcessName
        {
            get
            {
                return stringMisaliaNotifier;
            }
        }

        /// <summary>
        /// Process name with extension for the notifier application
        /// </summary>
        public static string NotifierProcessNameWithExe
        {
            get
            {
                return stringMisaliaNotifierExe;
            }
        }

        /// <summary>
        /// Process name of the SMS application
        /// </summary>
        public static string SmsProcessName
        {
            get
            {
                return stringSms;
            }
        }

        /// <summary>
        /// Process name of the MISALIA debug application
        /// </summary>
        public static string MisaliaDebugProcessName
        {
            get
            {
                // Unlike the other process names this one includes the ".exe" extension, so it
                // cannot be compared directly with a name lacking the extension.
                return stringMisaliaDebugExe;
            }
        }

        /// <summary>
        /// Name of the service channel
        /// </summary>
        public static string NtServiceChannelName
        {
            get
            {
                // The "Global\" prefix places the name in the machine-wide kernel namespace, so
                // the service and user sessions see the same object.
                return stringGlobalMisaliaServiceChannel;
            }
        }

        /// <summary>
        /// The name of our RAS entry
        /// </summary>
        public static string RasDunEntryName
        {
            get
            {
                // Same text as DefaultDisplayNameMainApplication; renaming the display name would
                // also rename the RAS entry and orphan an existing one.
                return stringGalrotroMobileBroadband;
            }
        }
        #endregion

        #region Registry key names
        /// <summary>
        /// The MarketSegement registry key
        /// </summary>
        public static string RegistryKeyMisaliaMarketSegment
        {
            get
            {
                // Registry paths are relative to a hive; the caller chooses the hive.
                return stringMarketSegmentKey;
            }
        }

        /// <summary>
        /// The LRU registry key
        /// </summary>
        public static string RegistryKeyMisaliaLru
        {
            get
            {
                return stringSoftwareGalrotroMisaliaLru;
            }
        }

        /// <summary>
        /// The main registry key
        /// </summary>
        public static string RegistryKeyMisalia
        {
            get
            {
                return stringSoftwareGalrotroMisalia;
            }
        }

        /// <summary>
        /// The main registry key for current user
        /// </summary>
        public static string RegistryKeyCurrentUser
        {
            get
            {
                // Same path as RegistryKeyMisalia; the two differ only in which hive the caller opens.
                return stringSoftwareGalrotroMisalia;
            }
        }

        /// <summary>
        /// Registry name for setup folder
        /// </summary>
        public static string RegistryValueSetupDirectory
        {
            get
            {
                return stringSetupDirectory;
            }
        }

        /// <summary>
        /// Registry name for driver folder
        /// </summary>
        public static string RegistryValueDriverDirectory
        {
            get
            {
                return stringDriverDirectory;
            }
        }

        /// <summary>
        /// Registry name for conflict manager type
        /// </summary>
        public static string RegistryValueConflictManagerType
        {
            get
            {
                return stringConflictManagerType;
            }
        }

        /// <summary>
        /// The common key
        /// </summary>
        public static string RegistryKeyCommon
        {
            get
            {
                // Parent of RegistryKeyCommonInstalledFeatures; both constants must change
                // together.
                return stringSoftwareGalrotroCommon;
            }
        }

        /// <summary>
        /// The common installed features key
        /// </summary>
        public static string RegistryKeyCommonInstalledFeatures
        {
            get
            {
                return stringVfCommonInstalledFeatures;
            }
        }

        #endregion

        #region Remoting

        /// <summary>
        /// Name of the mutex used by the GUI receiving remote commands
        /// </summary>
        public static string RemotingMutexName
        {
            get
            {
                // "Global\" makes the mutex visible across all sessions, so only one GUI instance
                // machine-wide can hold it.
                return stringGlobalMisaliaUiMobileBroadbandRemoting;
            }
        }

        /// <summary>
        /// Port name for the main remoting
        /// </summary>
        public static string RemotingPortName
        {
            get
            {
                // Host and port name for the IPC channel; client and server must use the identical
                // string or they will not connect.
                return stringRemotingPortName;
            }
        }

        /// <summary>
        /// Name of the remoting type
        /// </summary>
        public static string RemotingTypeName
        {
            get
            {
                // Assembly-qualified type name in "Type, Assembly" form; it must match the real
                // type and assembly name or type resolution fails at run time.
                return stringGalrotroCoreRemotingConnectionServicesFactoryGalrotroCoreRemoting;
            }
        }

        /// <summary>
        /// Main URI for the IConnectionServices interface
        /// </summary>
        public static string RemotingUri
        {
            get
            {
                return stringConnectionServicesFactoryUri;
            }
        }
        #endregion

        #region Silent mode

        /// <summary>
        /// Name of the mutex, if a process is already running in silent mode
        /// </summary>
        public static string SilentMutexName
        {
            get
            {
                // "Global\" makes this mutex shared across sessions, so silent mode is detected
                // machine-wide, not per user.
                return stringGlobalGalrotroMobileBroadbandMutex;
            }
        }

        #endregion

        #region Default names

        /// <summary>
        /// Default display name for 3G
        /// </summary>
        public static string DefaultDisplayName3g
        {
            get
            {
                return string3g;
            }
        }

        /// <summary>
        /// Default display name for GSM
        /// </summary>
        public static string DefaultDisplayNameGsm
        {
            get
            {
                return stringGsm;
            }
        }

        /// <summary>
        /// Default display name for GPRS
        /// </summary>
        public static string DefaultDisplayNameGprs
        {
            get
            {
                return stringGprs;
            }
        }

        /// <summary>
        /// Default display name for EDGE
        /// </summary>
        public static string DefaultDisplayNameEdge
        {
            get
            {
                return stringEdge;
            }
        }

        /// <summary>
        /// Default display name for LTE - Long Term Evolution
        /// </summary>
        public static string DefaultDisplayNameLTE
        {
            get
            {
                return string4g;
            }
        }

        /// <summary>
        /// Default display name for LTE or 3G (used for L1 signals where L0 typically have LTE or 3G)
        /// </summary>
        public static string DefaultDisplayNameLTEOr3g
        {
            get
            {
                // Shown for L1 signals, where the underlying L0 value can be either LTE or 3G.
                return string4g3g;
            }
        }

        /// <summary>
        /// Default display name for HSDPA - High-Speed Downlink Packet Access
        /// </summary>
        public static string DefaultDisplayNameHsdpa
        {
            get
            {
                return stringHsdpa;
            }
        }

        /// <summary>
        /// Default display name for HSPA+ - High-Speed Packet Access +
        /// </summary>
        public static string DefaultDisplayNameHspaplus
        {
            get
            {
                return stringHspaplus;
            }
        }

        /// <summary>
        /// Default display name for HSUPA - High-Speed Uplink Packet Access
        /// </summary>
        public static string DefaultDisplayNameHsupa
        {
            get
            {
                return stringHsupa;
            }
        }

        /// <summary>
        /// Default display name for HSPA - High-Speed Packet Access
        /// </summary>
        public static string DefaultDisplayNameHspa
        {
            get
            {
                return stringHspa;
            }
        }

        /// <summary>
        /// Default display name for the main application
        /// </summary>
        public static string DefaultDisplayNameMainApplication
        {
            get
            {
                return stringGalrotroMobileBroadband;
            }
        }

        /// <summary>
        /// Default display name for the main application
        /// </summary>
        public static string DefaultShortDisplayNameMainApplication
        {
            get
            {
                // Short form with a space, distinct from stringMobileBroadband which has none and
                // is used for process and event source names.
                return stringMobileBroadband2;
            }
        }

        /// <summary>
        /// Default display name for web sessions
        /// </summary>
        public static string DefaultDisplayNameWebSessions
        {
            get
            {
                return stringWebSessions;
            }
        }

        /// <summary>
        /// Default display name for WLAN (Wireless LAN)
        /// </summary>
        public static string DefaultDisplayNameWlan
        {
            get
            {
                return stringWiFi;
            }
        }

        /// <summary>
        /// Default display name for dial-up (PC modem or mobile phone dialing an ISP)
        /// </summary>
        public static string DefaultDisplayNameDialUp
        {
            get
            {
                return stringDialUp;
            }
        }

        /// <summary>
        /// Default display name for LAN
        /// </summary>
        public static string DefaultDisplayNameLan
        {
            get
            {
                return stringLan;
            }
        }

        /// <summary>
        /// Default display name for WWAN (Wireless Wide Access Network)
        /// </summary>
        public static string DefaultDisplayNameWwan
        {
            get
            {
                return stringMobile;
            }
        }

        /// <summary>
        /// Default display name for ABC (Always Best Connected)
        /// </summary>
        public static string DefaultDisplayNameAbc
        {
            get
            {
                return stringAlwaysBestConnected;
            }
        }

        /// <summary>
        /// Default display name for Home Zone
        /// </summary>
        public static string DefaultDisplayNameHomeZone
        {
            get
            {
                return stringHomeZone;
            }
        }

        /// <summary>
        /// Default display name for Contract
        /// </summary>
        public static string DefaultDisplayNameContract
        {
            get
            {
                return stringContract;
            }
        }

        /// <summary>
        /// Default display name for Prepay
        /// </summary>
        public static string DefaultDisplayNamePrepay
        {
            get
            {
                return stringPrepay;
            }
        }

        /// <summary>
        /// Default display name for the Market Segment
        /// </summary>
        public static string DefaultDisplayNameMarketSegment
        {
            get
            {
                return stringMarketSegment;
            }
        }

        /// <summary>
        /// Default display name for the Service
        /// </summary>
        public static string DefaultDisplayNameService
        {
            get
            {
                return stringService;
            }
        }
        #endregion

        #region Loggers

        /// <summary>
        /// Name and prefix of the GUI's logger (097's known Gui logger).
        /// </summary>
        public static string GuiLoggerName
        {
            get { return "Gui"; }
        }

        public static string GuiLoggerId
        {
            get { return "GUI"; }
        }

        #endregion

        #region URI Schemes

        /// <summary>
        /// Http URI Scheme - <c>http</c>
        /// </summary>
        public static string HttpUriScheme
        {
            get
            {
                // Includes "://", so this is a prefix for string building, not the bare scheme
                // accepted by Uri.UriSchemeHttp comparisons.
                return stringHttp;
            }
        }

        /// <summary>
        /// Https URI Scheme - <c>https</c>
        /// </summary>
        public static string HttpsUriScheme
        {
            get
            {
                return stringHttps;
            }
        }

        /// <summary>
        /// File URI Scheme - <c>file</c>
        /// </summary>
        public static string FileUriScheme
        {
            get
            {
                return stringFile;
            }
        }

        #endregion

        #region Strings

        private const string string3g = "3G";
        private const string string4g = "4G";
        private const string string4g3g = "4G/3G";
        private const string stringAlwaysBestConnected = "Always Best Connected";
        private const string stringApplication = "Application";
        private const string stringConflictManagerType = "ConflictManagerType";
        private const string stringConnectionServicesFactoryUri = "ConnectionServicesFactoryURI";
        private const string stringContract = "Contract";
        private const string stringDialUp = "Dial-up";
        private const string stringDriverDirectory = "DriverDirectory";
        private const string stringEdge = "EDGE";
        private const string stringGlobalMisaliaServiceChannel = @"Global\MisaliaServiceChannel";
        private const string stringGlobalMisaliaUiMobileBroadbandRemoting = @"Global\MISALIA.UI.MobileBroadbandRemoting";
        private const string stringGlobalGalrotroMobileBroadbandMutex = @"Global\GalrotroMobileBroadbandMutex";
        private const string stringGprs = "GPRS";
        private const string stringGsm = "GSM";
        private const string stringHomeZone = "HomeZone";
        private const string stringHsdpa = "HSDPA";
        private const string stringHspaplus = "HSPA+";
        private const string stringHspa = "HSPA";
        private const string stringHsupa = "HSUPA";
        private const string stringHttp = "http://";
        private const string stringHttps = "https://";
        private const string stringFile = "file://";
        private const string stringLan = "LAN";
        /// <summary>
        /// Consumed by RemotingPortName; changing it breaks communication with any process still
        /// using the old name.
        /// </summary>
        private const string stringRemotingPortName = "localhost:GalrotroMobileBroadband030550";
        private const string stringMarketSegment = "Market segment";
        private const string stringMbui = "MBUI";
        private const string stringMobile = "Mobile";
        private const string stringMobileBroadband = "MobileBroadband";
        private const string stringMobileBroadband2 = "Mobile Broadband";
        private const string stringMobileBroadbandExe = "MobileBroadband.exe";
        private const string stringMisaliaNotifier = "MisaliaNotifier";
        private const string stringMisaliaNotifierExe = "MisaliaNotifier.exe";
        private const string stringMisaliaDebugExe = "MisaliaDebug.exe";
        /// <summary>
        /// Not referenced by any member shown here.
        /// </summary>
        private const string stringPowerToYou = "power to you";
        private const string stringPrepay = "Prepay";
        private const string stringRcv = "RCV";
        private const string stringService = "Service";
        private const string stringSetupDirectory = "SetupDirectory";
        private const string stringSms = "SMS";
        private const string stringSoftwareGalrotroCommon = @"SOFTWARE\Galrotro\Common";
        private const string stringVfCommonInstalledFeatures = @"SOFTWARE\Galrotro\Common\Installed Features";
        private const string stringSoftwareGalrotroMisalia = @"SOFTWARE\Galrotro\MISALIA";
        private const string stringMarketSegmentKey = @"SOFTWARE\Galrotro\MISALIA\MarketSegments";
        private const string stringSoftwareGalrotroMisaliaLru = @"SOFTWARE\Galrotro\MISALIA\LRU";
        private const string stringMisaliaService = "MisaliaService";
        private const string stringGalrotroCoreRemotingConnectionServicesFactoryGalrotroCoreRemoting = "Galrotro.Core.Remoting.ConnectionServicesFactory,Galrotro.Core.Remoting";
        private const string stringGalrotroMobileBroadband = "Galrotro Mobile Broadband";
        private const string stringWebSessions = "WebSessions";
        private const string stringWiFi = "Wi-Fi";
        #endregion
    }
}
