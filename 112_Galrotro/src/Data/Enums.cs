using System;

namespace Galrotro.Data
{
    #region ApplicationType

    /// <summary>
    /// Defines the ApplicationType
    /// </summary>
    public enum ApplicationType
    {
        /// <summary>
        /// Simple commands like show online manuals, help desk, update check...
        /// </summary>
        User = 0,
        /// <summary>
        /// Opertor type commands like MyAccount, topup, check balance...
        /// </summary>
        OpCo = 1,
        /// <summary>
        /// SMS dialog of Galrotro (Galrotro_SMS.exe)
        /// </summary>
        SmsApplication = 2,
        /// <summary>
        /// VPN client
        /// </summary>
        VpnClient = 3,
        /// <summary>
        /// Boingo Wifi Client
        /// </summary>
        GlobalWifi = 5,
        /// <summary>
        /// Wi-Fi LAN Client
        /// </summary>
        WlanClient = 9
    }

    #endregion ApplicationType

    #region Communication

    /// <summary>
    /// Types of communication between plugin and QUALALIA
    /// </summary>
    public enum Communication
    {
        /// <summary>
        /// communication with QUALALIA is supported (qualaliaActive=true), QUALALIA shows progress window when command is sent
        /// </summary>
        On,
        /// <summary>
        /// communication with QUALALIA is supported (qualaliaActive=true), QUALALIA dosen't show a progress window when command is sent
        /// </summary>
        Off,
        /// <summary>
        /// communication with QUALALIA is supported (qualaliaActive=true), QUALALIA doesn't show a progress window when command is sent
        /// and the command  will be executed silently in background.
        /// </summary>
        OnNoUI,
        /// <summary>
        /// communication with QUALALIA is not supported (qualaliaActive=false)
        /// </summary>
        NotSupported
    }

    #endregion Communication

    #region Destination

    /// <summary>
    /// Defines the destination of the shortcut that starts a QualaliaProgram
    /// </summary>
    [Serializable]
    [Flags]
    public enum Destination
    {
        /// <summary>
        /// None is 1, not 0, so it is a real flag bit and tests such as (x &amp; None) != 0 can be
        /// true.
        /// </summary>
        None = 1,
        InformationMenu = 2,
        MyAccountMenu = 4,
        ApplicationButtonMenu = 8,
        ShortcutBar = 16,
        /// <summary>
        /// Values 32 and 64 and the range from 2048 down to 1024's neighbours are unassigned. New
        /// members must use unused powers of two so that combinations stay distinct.
        /// </summary>
        CustomRibbonTabGroup1 = 256,
        CustomRibbonTabGroup2 = 512,
        CustomRibbonTabGroup3 = 1024,
        /// <summary>
        /// Desktop, AllProgramsMenu and Favorites are the bits that drive .url file creation and
        /// deletion in QualaliaPrograms.
        /// </summary>
        Desktop = 4096,
        AllProgramsMenu = 8192,
        Favorites = 16384,
        CustomView = 32768,
        CustomViewGroup1 = 65536,
        CustomViewGroup2 = 131072,
        CustomViewGroup3 = 262144,
        ShortcutView = 524288,
        QuickStartShortcut = 1048576,
        Systray = 2097152,
        Jumplist = 4194304,
        Everywhere = 8388608
    }

    #endregion Destination

    #region Hotspot

    /// <summary>
    /// WiFi Hotspot state.
    /// </summary>
    public enum Hotspot
    {
        /// <summary>
        /// none supported
        /// </summary>
        Never,
        /// <summary>
        /// qualaliaBefoeConnect
        /// </summary>
        BeforeConnect,
        /// <summary>
        /// qualaliaConnected
        /// </summary>
        OnConnected,
        /// <summary>
        /// qualaliaConnectedFailed
        /// </summary>
        OnConnectFailed,
        /// <summary>
        /// qualaliaBeforeDisconnect
        /// </summary>
        BeforeDisconnect,
        /// <summary>
        /// qualaliaDiscconect
        /// </summary>
        OnDisconnected,
        /// <summary>
        /// Connect command on DataPlugin
        /// </summary>
        OnAccountChanged,
        /// <summary>
        /// SwitchamMode command on AbcPlugin
        /// </summary>
        OnOpcoChanged,
        /// <summary>
        /// SwitchingMode command on AbcPlugin
        /// </summary>
        OnAbcSwitchingMode,
        /// <summary>
        /// fire after at least on error has occured
        /// </summary>
        OnMisaliaError,
        /// <summary>
        /// fire on attach the network
        /// </summary>
        OnNetworkAttach,
        /// <summary>
        /// fire on current device changed
        /// </summary>
        OnCurrentDevice,
        /// <summary>
        /// fire on detected device removed or inserted
        /// </summary>
        OnDeviceDetected,
        /// <summary>
        /// fire if location area code has changed
        /// </summary>
        OnLacChanged,
        /// <summary>
        /// fire if routing area control has changed
        /// </summary>
        OnRncChanged,
        /// <summary>
        /// fire if cell id has changed
        /// </summary>
        OnCellChanged,
        /// <summary>
        /// fire if Gps states changed
        /// </summary>
        OnGpsChanged,
        /// <summary>
        /// fire when ussdReceived
        /// </summary>
        OnUssdReceived,
        /// <summary>
        /// fire when smsReceived
        /// </summary>
        OnSmsReceived,
        /// <summary>
        /// done in expert mode only
        /// </summary>
        OnRegistryChanged,
        /// <summary>
        /// manually fire before application will abort
        /// </summary>
        OnExit,
        /// <summary>
        /// Will be called by QUALALIA(Initialize)
        /// </summary>
        OnInitialized,
        /// <summary>
        /// Will be called by QUALALIA (Request)
        /// </summary>
        OnRequested,
        /// <summary>
        /// user connected to internet reported by IDataPlugin
        /// </summary>
        InternetConnected,
        /// <summary>
        /// user disconnected from internet reported by IDataPlugin
        /// </summary>
        InternetDisconnected
    }

    #endregion Hotspot

    #region LicenceCheck

    /// <summary>
    /// Licence check interval
    /// </summary>
    public enum LicenceCheck
    {
        /// <summary>
        /// Never check
        /// </summary>
        Never = 0,
        /// <summary>
        /// Daily check
        /// </summary>
        Daily = 1,
        /// <summary>
        /// Weekly check
        /// </summary>
        Weekly = 2,
        /// <summary>
        /// Monthly check
        /// </summary>
        Monthly = 3
    }

    #endregion LicenceCheck

    #region LockMode

    /// <summary>
    /// Lock mode
    /// </summary>
    [Serializable]
    [Flags]
    public enum LockMode
    {
        /// <summary>
        /// Unlocked
        /// </summary>
        None = 0,
        /// <summary>
        /// Startup
        /// </summary>
        Startup = 1,
        /// <summary>
        /// Notification
        /// </summary>
        Notification = 4,
        /// <summary>
        /// Updates
        /// </summary>
        Updates = 8,
        /// <summary>
        /// Language
        /// </summary>
        Language = 16,
        /// <summary>
        /// ConnectionDisplay
        /// </summary>
        ConnectionDisplay = 32,
        /// <summary>
        /// Usage
        /// </summary>
        Usage = 64,
        /// <summary>
        /// AccountType
        /// </summary>
        AccountType = 128,
        /// <summary>
        /// VPNsettings
        /// </summary>
        VPNsettings = 256,
        /// <summary>
        /// ManageConnections
        /// </summary>
        ManageConnections = 512,
        /// <summary>
        /// ManageDevices
        /// </summary>
        ManageDevices = 1024,
        /// <summary>
        /// CustomProgram
        /// </summary>
        CustomProgram = 4096,
        /// <summary>
        /// ApplicationConflicts
        /// </summary>
        ApplicationConflicts = 8192,
        /// <summary>
        /// All
        /// </summary>
        All = Startup | Notification | Updates | Language | ConnectionDisplay | Usage | AccountType | VPNsettings | ManageConnections |
              ManageDevices | CustomProgram | ApplicationConflicts
    }

    #endregion LockMode

    #region PluginState

    /// <summary>
    /// Defines the possible states of the plugin dll
    /// </summary>
    public enum PluginState
    {
        /// <summary>
        /// plugin status is unknown (e.g. plugin InterOp is not loaded yet)
        /// </summary>
        Unknown =    0,
        /// <summary>
        /// plugin was loaded successfully
        /// </summary>
        Active =     1,
        /// <summary>
        /// plugin was not loaded successfully
        /// </summary>
        Inactive =   2,
        /// <summary>
        /// plugin was not loaded successfully due to an error
        /// </summary>
        Error =      3
    }

    #endregion PluginState

    #region QosAlgorithm + WisprAlgorithm

    /// <summary>
    /// Defines the QoS algorithm
    /// </summary>
    public enum QosAlgorithm
    {
        /// <summary>
        /// no QoS algorithm
        /// </summary>
        None,
        /// <summary>
        /// DORLATO QoS algorithm
        /// </summary>
        Dorlato
    }

    /// <summary>
    /// Defines the WISPr algorithm
    /// </summary>
    public enum WisprAlgorithm
    {
        /// <summary>
        /// no WISPr algorithm
        /// </summary>
        None,
        /// <summary>
        /// DORLATO WISPr algorithm
        /// </summary>
        Dorlato
    }
    #endregion QosAlgorithm + WisprAlgorithm

    #region RegistrationState

    /// <summary>
    /// Defines the RegistrationState
    /// </summary>
    public enum RegistrationState
    {
        /// <summary>
        /// Numeric values are explicit, so reordering does not change stored or exchanged values.
        /// </summary>
        NotRegistered = 0,
        Submitted = 1,
        Completed = 2
    }
    #endregion RegistrationState

    #region Reminder

    /// <summary>
    /// Reminder policy
    /// </summary>
    public enum Reminder
    {
        /// <summary>
        /// no reminder
        /// </summary>
        None = 0,
        /// <summary>
        /// show reminder if a password is saved in EditView
        /// </summary>
        Attached = 1,
        /// <summary>
        /// show reminder if a profile is connected (if this profile was established a new connection it will be disconnected)
        /// </summary>
        Connected = 2
    }
    #endregion Reminder

    #region RibbonTabType

    /// <summary>
    /// Ribbon tab type
    /// </summary>
    public enum RibbonTabType
    {
        /// <summary>
        /// None
        /// </summary>
        None = 0,
        /// <summary>
        /// Status
        /// </summary>
        Status = 1,
        /// <summary>
        /// Priorities
        /// </summary>
        Priorities = 2,
        /// <summary>
        /// Usage
        /// </summary>
        Usage = 3,
        /// <summary>
        /// ManageDevices
        /// </summary>
        Devices = 4,
        /// <summary>
        /// Shortcuts
        /// </summary>
        Shortcuts = 5,
        /// <summary>
        /// Custom
        /// </summary>
        Custom = 6
    }
    #endregion RibbonTabType

    #region SmsNotification

    /// <summary>
    /// SMS notification of the default phone
    /// </summary>
    public enum SmsNotification
    {
        /// <summary>
        /// no notification
        /// </summary>
        No,
        /// <summary>
        /// show notification
        /// </summary>
        Yes,
        /// <summary>
        /// show notification(but the top-level application will not start minimized)
        /// </summary>
        Info
    }
    #endregion SmsNotification

    #region StandardWindowType

    /// <summary>
    /// StandardWindow Type
    /// </summary>
    public enum StandardWindowType
    {
        /// <summary>
        /// standard
        /// </summary>
        Normal = 0,
        /// <summary>
        /// QuickView
        /// </summary>
        QuickStart = 1
    }
    #endregion StandardWindowType

    #region StartModus

    /// <summary>
    /// start modus
    /// </summary>
    public enum StartModus
    {
        /// <summary>
        /// QualaliaProgram is never started
        /// </summary>
        Never   = 0,
        /// <summary>
        /// QualaliaProgram will only be started from the UI
        /// </summary>
        Manual  = 1,
        /// <summary>
        /// QualaliaProgram will be started by QUALALIA before connecting
        /// </summary>
        BeforeConnect = 2,
        /// <summary>
        /// QualaliaProgram will be started by QUALALIA after connecting
        /// </summary>
        OnConnected = 3,
        /// <summary>
        /// QualaliaProgram will be started by QUALALIA if connection fail
        /// </summary>
        OnConnectFailed = 4,
        /// <summary>
        /// QualaliaProgram will be started by QUALALIA before disconnecting
        /// </summary>
        BeforeDisconnect = 5,
        /// <summary>
        /// QualaliaProgram will be started by QUALALIA after disconnecting
        /// </summary>
        OnDisconnected = 6,
        /// <summary>
        /// QualaliaProgram will be started by QUALALIA in the service startup
        /// </summary>
        OnStart = 118,
        /// <summary>
        /// QualaliaProgram will be started by QUALALIA in the service exit
        /// </summary>
        OnExit = 8,
        /// <summary>
        /// enables that plugin can start itself, property IPlugin.UseOwnLoop = true
        /// </summary>
        ManualPluginSync = 9,
        /// <summary>
        /// enables that plugin can start it self, property IPlugin.UseOwnLoop = false
        /// </summary>
        ManualPluginAsync = 10,
        /// <summary>
        /// will be started on an MISALIA errror (see IQualalia.MISALIA_ERROR_CODES).
        /// </summary>
        OnMisaliaError = 11,
        /// <summary>
        /// will be started when a connection should be switched
        /// </summary>
        OnAccountChanged = 12,
        /// <summary>
        /// will be started when the opco has been switched
        /// </summary>
        OnOpcoChanged = 13,
        /// <summary>
        /// will be started when the modus fromMobileunifide to router was changed,
        /// </summary>
        OnRegistryChanged = 16,
        /// <summary>
        /// will be started when an sms was received
        /// </summary>
        OnSmsReceived = 17,
        /// <summary>
        /// will be started when an ussd message was received
        /// </summary>
        OnUssdReceived = 18
    }
    #endregion StartModus

    #region StartPlugin

    /// <summary>
    /// StartPlugin events
    /// </summary>
    public enum StartPlugin
    {
        /// <summary>
        /// StartPlugin on nothing
        /// </summary>
        Never = 0,
        /// <summary>
        /// StartPlugin on MISALIA start
        /// </summary>
        OnStart = 1,
        /// <summary>
        /// StartPlugin on MISALIA exit
        /// </summary>
        OnExit = 2,
        /// <summary>
        /// StartPlugin on show modal dialog
        /// </summary>
        ShowModalDialog = 3,
        /// <summary>
        /// StartPlugin on account changed
        /// </summary>
        OnAccountChanged = 4,
        /// <summary>
        /// StartPlugin on connecting
        /// </summary>
        BeforeConnect = 5,
        /// <summary>
        /// StartPlugin on connection established
        /// </summary>
        OnConnected = 6,
        /// <summary>
        /// StartPlugin when connection failed
        /// </summary>
        OnConnectFailed = 7,
        /// <summary>
        /// StartPlugin on disconnecting
        /// </summary>
        BeforeDisconnect = 8,
        /// <summary>
        /// StartPlugin after disconnecting
        /// </summary>
        OnDisconnected = 9,
        /// <summary>
        /// StartPlugin on error
        /// </summary>
        OnMisaliaError = 10,
        /// <summary>
        /// StartPlugin after changing opco
        /// </summary>
        OnOpcoChanged = 11,
        /// <summary>
        /// StartPlugin on network attaching
        /// </summary>
        OnNetworkAttach = 12,
        /// <summary>
        /// StartPlugin on current device changed
        /// </summary>
        OnCurrentDevice = 13,
        /// <summary>
        /// StartPlugin on device list detceted
        /// </summary>
        OnDeviceDetected = 14,
        /// <summary>
        /// StartPlugin on change location area code
        /// </summary>
        OnLacChanged = 15,
        /// <summary>
        /// StartPlugin on csll
        /// </summary>
        OnCellChanged = 16,
        /// <summary>
        /// StartPlugin on new routing area controll 
        /// </summary>
        OnRncChanged = 17,
        /// <summary>
        /// StartPlugin on position has changed
        /// </summary>
        OnGpsChanged = 18,
        /// <summary>
        /// StartPlugin before switching connection mode.
        /// </summary>
        OnAbcSwitchingMode = 19,
        /// <summary>
        /// StartPlugin after changing registry (not supported by service)
        /// </summary>
        OnRegistryChanged = 20,
        /// <summary>
        /// StartPlugin on receiving an sms
        /// </summary>
        OnSmsReceived = 21,
        /// <summary>
        /// StartPlugin on recevin an ussd message
        /// </summary>
        OnUssdReceived = 22,
        /// <summary>
        /// when initializing
        /// </summary>
        OnInitialized = 23,
        /// <summary>
        /// On internet connection
        /// </summary>
        InternetConnected = 24,
        /// <summary>
        /// On internet disconnect
        /// </summary>
        InternetDisconnected = 25
    }
    #endregion StartPlugin

    #region StartupWindowType

    /// <summary>
    /// Startup window type
    /// </summary>
    public enum StartupWindowType
    {
        /// <summary>
        /// StandardWindow
        /// </summary>
        StandardWindow = 0,
        /// <summary>
        /// AdvancedWindow
        /// </summary>
        AdvancedWindow = 1
    }
    #endregion StartupWindowType

    #region SwitchingMode

    /// <summary>
    /// Switching Mode
    /// </summary>
    public enum SwitchingMode
    {
        /// <summary>
        /// Switch connection profile
        /// </summary>
        Switch = 0,
        /// <summary>
        /// New connection will be opend, the old will still be active
        /// </summary>
        SideBySide = 1
    }
    #endregion SwitchingMode

    #region ToolTipLocation

    /// <summary>
    /// Tool tip
    /// </summary>
    [Flags]
    public enum ToolTipLocation
    {
        /// <summary>
        /// None
        /// </summary>
        None = 0,
        /// <summary>
        /// Ribbon
        /// </summary>
        Ribbon = 1,
        /// <summary>
        /// Views
        /// </summary>
        Views = 2
    }
    #endregion ToolTipLocation

    #region TwoWayState

    /// <summary>
    /// Defines the TwoWayState
    /// </summary>
    public enum TwoWayState
    {
        /// <summary>
        /// These integer values are fixed explicitly; keep them if they are persisted or compared
        /// numerically.
        /// </summary>
        NotStarted = 0, // service not started
        Running =    1, // process started (other values not yet reached)
        OK =         2, // two-way check successfully completed => QUALALIA is communicating with service
        Error =      3, // error when checking => QUALALIA not communicating with service
        Canceled =   4, // communication was canceled by program
        Timeout =    5  // timeout occured
    }

    #endregion TwoWayState

    #region UseLeaveCopyOnSIMOption

    /// <summary>
    /// UseLeaveCopyOnSIMOption
    /// </summary>
    public enum UseLeaveCopyOnSIMOption
    {
        /// <summary>
        /// UseCopyOnSIM will be executed only once. It will be switched to Off automatically.
        /// </summary>
        Yes = 0,
        /// <summary>
        /// UseCopyOnSIM will be executed at every profile update.
        /// </summary>
        Leave = 1,
        /// <summary>
        /// UseCopyOnSIM will be executed just once but UseCopyOnSIM value will not be switched.
        /// </summary>
        Remove = 2
    }
    #endregion UseLeaveCopyOnSIMOption

    #region ViewType

    /// <summary>
    /// Defines the view type
    /// </summary>
    public enum ViewType
    {
        /// <summary>
        /// Default and Session share the value 0, so parsing or printing 0 may show either name and
        /// they compare equal.
        /// </summary>
        Default = 0,
        /// <summary>
        /// ToString of 0 may return either "Default" or "Session"; do not rely on which.
        /// </summary>
        Session = 0,
        None = 1,
        LocalFile = 2,
        Monthly = 3,
        WebService = 4,
        SessionAndMonthly = 5
    }
    #endregion ViewType

    #region MessageClass

    /// <summary>
    ///  defines the target where a SMS should be read or written.
    ///  Default: phone or sim will be used (implicit selection). Phone screen: wide char text, maximum 160 chars, has more features (not supported, default will be used)
    ///  Phone Memory: wide char text, maximum 160 chars, not supported yet.
    ///  Sim Memory: ansi text, maximum 140 chars.
    /// </summary>
    public enum MessageClass
    {
        /// <summary>
        /// mobile equipment, GSM_MS, CDMA_MS, CME(Default)
        /// </summary>
        Default     = 0,
        /// <summary>
        /// Phonescreen
        /// </summary>
        PhoneScreen = 1,
        /// <summary>
        /// Phone Memory
        /// </summary>
        PhoneMemory = 2,
        /// <summary>
        /// SimMemory
        /// </summary>
        SimMemory   = 3
    }
    #endregion MessageClass

    #region MessagePostAction

    /// <summary>
    /// Defines the MessagaePostAction
    /// </summary>
    public enum MessagePostAction
    {
        /// <summary>
        /// this is the first item in this enum, it waits for possible messageBox commands
        /// </summary>
        MessageBox = 0,
        /// <summary>
        /// the browser will be started with a defined URL
        /// </summary>
        Browser = 1,
        /// <summary>
        /// the plugin start a method
        /// </summary>
        Plugin = 2,
        /// <summary>
        /// reload HomeZone paramter
        /// </summary>
        HomeZone = 3,
        /// <summary>
        /// reload MSISDN parameter
        /// </summary>
        MSISDN = 4,
        /// <summary>
        /// reload voucher parameter
        /// </summary>
        Voucher = 5,
        /// <summary>
        /// reload balance parameter
        /// </summary>
        Balance = 6,
        /// <summary>
        /// check for update
        /// </summary>
        Update = 7,
        /// <summary>
        /// message will be ignored
        /// </summary>
        Ignore = 8
    }
    #endregion MessagePostAction

    #region PreventMode

    /// <summary>
    /// defines if the action will be executed or not
    /// </summary>
    public enum PreventMode
    {
        /// <summary>
        /// Connection start(s) and MISALIA will run
        /// </summary>
        False = 0,
        /// <summary>
        /// MISALIA  will not start (no not connect modus)
        /// </summary>
        True = 1,
        /// <summary>
        /// start MISALIA in not connect mode
        /// </summary>
        Prompt = 2
    }
    #endregion PreventMode

    #region Defines

    /// <summary>
    ///  defines the class for a message panel
    /// </summary>
    [Flags]
    public enum MessagePanelLocation
    {
        /// <summary>
        /// no MessagePanel
        /// </summary>
        None = 0,

        /// <summary>
        /// Normal StandardWindow
        /// </summary>
        StandardWindow = 1,

        /// <summary>
        /// Advanced Window
        /// </summary>
        AdvancedWindow = 2
    }
    #endregion Defines
}
