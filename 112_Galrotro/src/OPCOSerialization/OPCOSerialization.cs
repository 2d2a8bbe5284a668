/*
 * Reads and writes Galrotro.Data.OPCO objects as XML through the System.Xml.Serialization
 * framework. XmlSerializationReaderOPCO interns every XML name the reader will test into the
 * reader's name table. XmlSerializer1 makes each XmlSerializer operation run on a fresh OPCO
 * reader or writer. OPCOSerializer checks the root element and sends work to Read101_OPCO or
 * Write101_OPCO. XmlSerializerContract exposes the same reader, writer, method names and
 * serializer through XmlSerializerImplementation, all under one shared type key, and accepts only
 * the exact OPCO type.
 */
namespace Galrotro.OPCOSerialization {
    using System.Xml.Serialization;
    
    
    ///<remarks/>
    public partial class XmlSerializationReaderOPCO : System.Xml.Serialization.XmlSerializationReader {
        
        ///<remarks/>
        protected override void InitIDs() {
            // The base XmlSerializationReader calls InitIDs during its Init step, before any
            // reading, so these fields are filled before the read methods run. XmlNameTable.Add
            // returns the single atomized instance for a given character sequence, so names later
            // taken from the same reader can be matched against these fields by reference instead
            // of character by character. Adding a name that is already in the table returns the
            // existing atom and does not create a second one. The calls are independent, so their
            // order in this method does not matter.
            id203_Phone = Reader.NameTable.Add(@"Phone");
            id257_ToolTipLocation = Reader.NameTable.Add(@"ToolTipLocation");
            id278_Optimisation = Reader.NameTable.Add(@"Optimisation");
            id242_TcpSettings = Reader.NameTable.Add(@"TcpSettings");
            id112_Bearer = Reader.NameTable.Add(@"Bearer");
            // Short generic names such as Type, View and Use are each added once, whichever
            // element or attribute uses them.
            id73_Type = Reader.NameTable.Add(@"Type");
            id343_Opco = Reader.NameTable.Add(@"Opco");
            id263_View = Reader.NameTable.Add(@"View");
            id280_IP = Reader.NameTable.Add(@"IP");
            id333_SavePIN = Reader.NameTable.Add(@"SavePIN");
            id200_Cell = Reader.NameTable.Add(@"Cell");
            id235_ReportingEnabled = Reader.NameTable.Add(@"ReportingEnabled");
            id250_Start = Reader.NameTable.Add(@"Start");
            id11_Balance = Reader.NameTable.Add(@"Balance");
            id83_WsInput = Reader.NameTable.Add(@"WsInput");
            id180_PromptWhenBusy = Reader.NameTable.Add(@"PromptWhenBusy");
            id53_Show = Reader.NameTable.Add(@"Show");
            id236_AskMarketSegment = Reader.NameTable.Add(@"AskMarketSegment");
            id89_DialUpConnections = Reader.NameTable.Add(@"DialUpConnections");
            id109_ServiceModules = Reader.NameTable.Add(@"ServiceModules");
            id113_Visible = Reader.NameTable.Add(@"Visible");
            id178_PromptWhenWebSessions = Reader.NameTable.Add(@"PromptWhenWebSessions");
            id279_Use = Reader.NameTable.Add(@"Use");
            id56_Text = Reader.NameTable.Add(@"Text");
            id44_Action = Reader.NameTable.Add(@"Action");
            id42_InUssdDef = Reader.NameTable.Add(@"InUssdDef");
            id168_PreventWhenBusy = Reader.NameTable.Add(@"PreventWhenBusy");
            id232_SetupSettings = Reader.NameTable.Add(@"SetupSettings");
            id218_Image = Reader.NameTable.Add(@"Image");
            // Name tables are case-sensitive, so Url here and URL further down get two separate
            // atoms. An element spelled with one casing never matches the field for the other.
            id49_Url = Reader.NameTable.Add(@"Url");
            id72_Timeout = Reader.NameTable.Add(@"Timeout");
            id229_Localisation = Reader.NameTable.Add(@"Localisation");
            id80_TargetNamespace = Reader.NameTable.Add(@"TargetNamespace");
            id154_SubscriptionDef = Reader.NameTable.Add(@"SubscriptionDef");
            id117_WWanOpenBrowserUrl = Reader.NameTable.Add(@"WWanOpenBrowserUrl");
            id23_Voucher = Reader.NameTable.Add(@"Voucher");
            id50_UrlDef = Reader.NameTable.Add(@"UrlDef");
            id92_UltraCardDef = Reader.NameTable.Add(@"UltraCardDef");
            id68_InBox = Reader.NameTable.Add(@"InBox");
            id157_LicencePattern = Reader.NameTable.Add(@"LicencePattern");
            // Radio technology names such as HSPAPLUS, EDGE, GSM, G3, LTE, HSDPA and HSUPA are
            // spread through the list. Each gets its own atom, stored exactly as written.
            id294_HSPAPLUS = Reader.NameTable.Add(@"HSPAPLUS");
            id61_ActivateIn = Reader.NameTable.Add(@"ActivateIn");
            id288_EDGE = Reader.NameTable.Add(@"EDGE");
            id334_PowerOn = Reader.NameTable.Add(@"PowerOn");
            id60_UI = Reader.NameTable.Add(@"UI");
            id144_Wlan2WwanBandwidth = Reader.NameTable.Add(@"Wlan2WwanBandwidth");
            id116_AlwaysBestConnectedDef = Reader.NameTable.Add(@"AlwaysBestConnectedDef");
            id10_UsageView = Reader.NameTable.Add(@"UsageView");
            id164_SwitchingBehaviourDef = Reader.NameTable.Add(@"SwitchingBehaviourDef");
            id273_UseData = Reader.NameTable.Add(@"UseData");
            id213_I = Reader.NameTable.Add(@"I");
            id167_PreventWhenVpn = Reader.NameTable.Add(@"PreventWhenVpn");
            id133_LogoffTimeout = Reader.NameTable.Add(@"LogoffTimeout");
            id70_Class = Reader.NameTable.Add(@"Class");
            // Plmn and PLMN differ only in case, so they get separate fields and atoms. Input must
            // use the exact casing that the matching read code compares against.
            id312_Plmn = Reader.NameTable.Add(@"Plmn");
            id5_Features = Reader.NameTable.Add(@"Features");
            id45_EventID = Reader.NameTable.Add(@"EventID");
            id90_DialUpConnection = Reader.NameTable.Add(@"DialUpConnection");
            id297_Contract = Reader.NameTable.Add(@"Contract");
            id19_SmsData = Reader.NameTable.Add(@"SmsData");
            id146_MainServer = Reader.NameTable.Add(@"MainServer");
            id62_Path = Reader.NameTable.Add(@"Path");
            id140_ResponsePattern = Reader.NameTable.Add(@"ResponsePattern");
            id351_VersionInfo = Reader.NameTable.Add(@"VersionInfo");
            id26_OwnNumber = Reader.NameTable.Add(@"OwnNumber");
            id65_OutSMSDef = Reader.NameTable.Add(@"OutSMSDef");
            id252_StartWhenDevicePluggedIn = Reader.NameTable.Add(@"StartWhenDevicePluggedIn");
            id303_ApplicationShortName = Reader.NameTable.Add(@"ApplicationShortName");
            id326_WINS = Reader.NameTable.Add(@"WINS");
            id188_ServerCertificateData = Reader.NameTable.Add(@"ServerCertificateData");
            id237_AskTcpSettings = Reader.NameTable.Add(@"AskTcpSettings");
            id254_ToolbarVisible = Reader.NameTable.Add(@"ToolbarVisible");
            id228_Loc = Reader.NameTable.Add(@"Loc");
            // This is the upper-case partner of Url above. Both atoms are kept because a
            // case-sensitive comparison cannot join them.
            id51_URL = Reader.NameTable.Add(@"URL");
            id71_OwnNumberDef = Reader.NameTable.Add(@"OwnNumberDef");
            id286_GSM = Reader.NameTable.Add(@"GSM");
            id46_Plugin = Reader.NameTable.Add(@"Plugin");
            id335_NetworkSearchTimeout = Reader.NameTable.Add(@"NetworkSearchTimeout");
            id74_OutUssd = Reader.NameTable.Add(@"OutUssd");
            id215_Removeable = Reader.NameTable.Add(@"Removeable");
            id212_Once = Reader.NameTable.Add(@"Once");
            id330_Feature = Reader.NameTable.Add(@"Feature");
            id139_Latency = Reader.NameTable.Add(@"Latency");
            // Apn, APN, APNs and Apns appear at different points in the list. Each spelling is a
            // distinct atom, so renaming one does not affect the others.
            id317_Apn = Reader.NameTable.Add(@"Apn");
            id265_Source = Reader.NameTable.Add(@"Source");
            id85_WsParam = Reader.NameTable.Add(@"WsParam");
            id226_Val = Reader.NameTable.Add(@"Val");
            id202_SimActivationCheck = Reader.NameTable.Add(@"SimActivationCheck");
            id184_FileName = Reader.NameTable.Add(@"FileName");
            id197_Reporting = Reader.NameTable.Add(@"Reporting");
            id192_UserOnOff = Reader.NameTable.Add(@"UserOnOff");
            id162_PreferredWlan = Reader.NameTable.Add(@"PreferredWlan");
            id329_Network = Reader.NameTable.Add(@"Network");
            id130_KeepAlive = Reader.NameTable.Add(@"KeepAlive");
            id239_InstallationPath = Reader.NameTable.Add(@"InstallationPath");
            // AnchorPoint1 and AnchorPoint2 are separate names, not an indexed pair. Each needs
            // its own field and its own Add call.
            id151_AnchorPoint1 = Reader.NameTable.Add(@"AnchorPoint1");
            id24_UltraCard = Reader.NameTable.Add(@"UltraCard");
            id119_PrefWlans = Reader.NameTable.Add(@"PrefWlans");
            id194_NotificationTime = Reader.NameTable.Add(@"NotificationTime");
            id81_Protocol = Reader.NameTable.Add(@"Protocol");
            id174_StepDownPeriod = Reader.NameTable.Add(@"StepDownPeriod");
            id298_Prepay = Reader.NameTable.Add(@"Prepay");
            id243_Optimize = Reader.NameTable.Add(@"Optimize");
            id314_Op = Reader.NameTable.Add(@"Op");
            id337_DisableCA = Reader.NameTable.Add(@"DisableCA");
            id275_WarnBefore = Reader.NameTable.Add(@"WarnBefore");
            id321_DNS2 = Reader.NameTable.Add(@"DNS2");
            id307_Destination = Reader.NameTable.Add(@"Destination");
            id268_WarnDisplay = Reader.NameTable.Add(@"WarnDisplay");
            // ABC and Abc are a case-only pair, as are Url/URL and Plmn/PLMN. Each keeps its own
            // field.
            id331_ABC = Reader.NameTable.Add(@"ABC");
            id183_Authentication = Reader.NameTable.Add(@"Authentication");
            id319_Pass = Reader.NameTable.Add(@"Pass");
            id223_Prop = Reader.NameTable.Add(@"Prop");
            id98_VoucherDef = Reader.NameTable.Add(@"VoucherDef");
            id269_WLAN = Reader.NameTable.Add(@"WLAN");
            id86_Value = Reader.NameTable.Add(@"Value");
            id165_PreventWhenRoaming = Reader.NameTable.Add(@"PreventWhenRoaming");
            id170_SwitchingMode = Reader.NameTable.Add(@"SwitchingMode");
            // APNs is the mixed-case form. Apns, added later, is a different atom.
            id6_APNs = Reader.NameTable.Add(@"APNs");
            id27_SpecialSMS = Reader.NameTable.Add(@"SpecialSMS");
            id67_InSMSDef = Reader.NameTable.Add(@"InSMSDef");
            id129_Arbitrary = Reader.NameTable.Add(@"Arbitrary");
            id21_AlwaysBestConnected = Reader.NameTable.Add(@"AlwaysBestConnected");
            // TCP tuning names such as TcpWindowSize, GlobalMaxTcpWindowSize, Tcp1323Opts and
            // TcpMaxConnectRetransmissions are interned like every other name. The digits are part
            // of the name string.
            id245_GlobalMaxTcpWindowSize = Reader.NameTable.Add(@"GlobalMaxTcpWindowSize");
            id241_DesktopShortcutForSMS = Reader.NameTable.Add(@"DesktopShortcutForSMS");
            id69_Notification = Reader.NameTable.Add(@"Notification");
            id299_Service = Reader.NameTable.Add(@"Service");
            id325_IpAddress = Reader.NameTable.Add(@"IpAddress");
            id138_AnchorPointDef = Reader.NameTable.Add(@"AnchorPointDef");
            id171_OnButtonSwitchingMode = Reader.NameTable.Add(@"OnButtonSwitchingMode");
            id191_HomeZoneSettings = Reader.NameTable.Add(@"HomeZoneSettings");
            id258_DialNumber = Reader.NameTable.Add(@"DialNumber");
            id33_Feedback = Reader.NameTable.Add(@"Feedback");
            id105_PassPattern = Reader.NameTable.Add(@"PassPattern");
            id160_WWAN = Reader.NameTable.Add(@"WWAN");
            id30_CommonRegistrationDef = Reader.NameTable.Add(@"CommonRegistrationDef");
            id207_QualaliaProgram = Reader.NameTable.Add(@"QualaliaProgram");
            id40_ReportError = Reader.NameTable.Add(@"ReportError");
            id107_PassMaxLen = Reader.NameTable.Add(@"PassMaxLen");
            id195_MessageValidity = Reader.NameTable.Add(@"MessageValidity");
            id240_DesktopShortcutForMISALIA = Reader.NameTable.Add(@"DesktopShortcutForMISALIA");
            id152_AnchorPoint2 = Reader.NameTable.Add(@"AnchorPoint2");
            id108_ShowOriginal = Reader.NameTable.Add(@"ShowOriginal");
            id114_Index = Reader.NameTable.Add(@"Index");
            id2_Item = Reader.NameTable.Add(@"");
            id79_WsCallDef = Reader.NameTable.Add(@"WsCallDef");
            id342_CCMNC = Reader.NameTable.Add(@"CCMNC");
            id118_WLanOpenBrowserUrl = Reader.NameTable.Add(@"WLanOpenBrowserUrl");
            id3_BuildVersionInfo = Reader.NameTable.Add(@"BuildVersionInfo");
            id153_Modules = Reader.NameTable.Add(@"Modules");
            id64_SpecialSMSDef = Reader.NameTable.Add(@"SpecialSMSDef");
            id300_MarketSegment = Reader.NameTable.Add(@"MarketSegment");
            id16_OpcoPlugins = Reader.NameTable.Add(@"OpcoPlugins");
            id156_ResultPattern = Reader.NameTable.Add(@"ResultPattern");
            id155_Check = Reader.NameTable.Add(@"Check");
            id17_SimActivation = Reader.NameTable.Add(@"SimActivation");
            id220_NotExist = Reader.NameTable.Add(@"NotExist");
            // Tcp1323Opts is stored exactly as written, so an element must spell it with the same
            // digits and casing to match.
            id246_Tcp1323Opts = Reader.NameTable.Add(@"Tcp1323Opts");
            id91_Login = Reader.NameTable.Add(@"Login");
            id344_Country = Reader.NameTable.Add(@"Country");
            id177_PromptWhenRoaming = Reader.NameTable.Add(@"PromptWhenRoaming");
            id293_HSUPA = Reader.NameTable.Add(@"HSUPA");
            id14_Setup = Reader.NameTable.Add(@"Setup");
            id306_Shortcut = Reader.NameTable.Add(@"Shortcut");
            id182_SSID = Reader.NameTable.Add(@"SSID");
            id175_AutoDisconnectManual = Reader.NameTable.Add(@"AutoDisconnectManual");
            id230_Lang = Reader.NameTable.Add(@"Lang");
            id149_BackupServerFile = Reader.NameTable.Add(@"BackupServerFile");
            id75_InUssd = Reader.NameTable.Add(@"InUssd");
            id150_RoamingSpecificDef = Reader.NameTable.Add(@"RoamingSpecificDef");
            id110_Module = Reader.NameTable.Add(@"Module");
            id28_SpecialUssd = Reader.NameTable.Add(@"SpecialUssd");
            id181_PreferredWlans = Reader.NameTable.Add(@"PreferredWlans");
            id305_NetworkName = Reader.NameTable.Add(@"NetworkName");
            id277_StartDay = Reader.NameTable.Add(@"StartDay");
            id290_LTEOrG3 = Reader.NameTable.Add(@"LTEOrG3");
            id285_G3 = Reader.NameTable.Add(@"G3");
            id264_ShowWlan = Reader.NameTable.Add(@"ShowWlan");
            id198_PrivacyDenied = Reader.NameTable.Add(@"PrivacyDenied");
            id302_ApplicationName = Reader.NameTable.Add(@"ApplicationName");
            id66_OutBox = Reader.NameTable.Add(@"OutBox");
            // AutoVPN here and AutoVpn further down differ only in case and are interned
            // separately.
            id323_AutoVPN = Reader.NameTable.Add(@"AutoVPN");
            id36_Outgoing = Reader.NameTable.Add(@"Outgoing");
            id125_QoS = Reader.NameTable.Add(@"QoS");
            id163_OtherWlan = Reader.NameTable.Add(@"OtherWlan");
            id320_DNS = Reader.NameTable.Add(@"DNS");
            id15_OpcoButtons = Reader.NameTable.Add(@"OpcoButtons");
            id249_MiscData = Reader.NameTable.Add(@"MiscData");
            id304_Advertisement = Reader.NameTable.Add(@"Advertisement");
            id247_TcpMaxConnectRetransmissions = Reader.NameTable.Add(@"TcpMaxConnectRetransmissions");
            id328_Security = Reader.NameTable.Add(@"Security");
            id276_WarnWhen = Reader.NameTable.Add(@"WarnWhen");
            id131_CredentialsTimeout = Reader.NameTable.Add(@"CredentialsTimeout");
            id345_PhonePrefix = Reader.NameTable.Add(@"PhonePrefix");
            id309_SwitchMarketSegment = Reader.NameTable.Add(@"SwitchMarketSegment");
            id145_SuccessTimeout = Reader.NameTable.Add(@"SuccessTimeout");
            id332_VPN = Reader.NameTable.Add(@"VPN");
            id204_Email = Reader.NameTable.Add(@"Email");
            id234_AskReports = Reader.NameTable.Add(@"AskReports");
            id142_QosDef = Reader.NameTable.Add(@"QosDef");
            id224_GenericProperty = Reader.NameTable.Add(@"GenericProperty");
            id289_LTE = Reader.NameTable.Add(@"LTE");
            id270_Limit = Reader.NameTable.Add(@"Limit");
            id283_Abc = Reader.NameTable.Add(@"Abc");
            // This is the all-capitals APN, distinct from the Apn atom added earlier.
            id201_APN = Reader.NameTable.Add(@"APN");
            id295_LAN = Reader.NameTable.Add(@"LAN");
            id132_PollingTimeout = Reader.NameTable.Add(@"PollingTimeout");
            id221_GenericProperties = Reader.NameTable.Add(@"GenericProperties");
            id134_FailureTimeout = Reader.NameTable.Add(@"FailureTimeout");
            id122_Subscription = Reader.NameTable.Add(@"Subscription");
            // Apns is the fourth spelling in the APN family, kept apart from APNs by case.
            id308_Apns = Reader.NameTable.Add(@"Apns");
            id348_RcvrOpcos = Reader.NameTable.Add(@"RcvrOpcos");
            id211_InToolbar = Reader.NameTable.Add(@"InToolbar");
            id141_Server = Reader.NameTable.Add(@"Server");
            id172_RememberOnButtonMode = Reader.NameTable.Add(@"RememberOnButtonMode");
            id47_MsgBox = Reader.NameTable.Add(@"MsgBox");
            id100_MinLen = Reader.NameTable.Add(@"MinLen");
            id54_Icon = Reader.NameTable.Add(@"Icon");
            id93_Activate = Reader.NameTable.Add(@"Activate");
            id84_WsOutput = Reader.NameTable.Add(@"WsOutput");
            id281_Port = Reader.NameTable.Add(@"Port");
            id176_HasSpecialModeChange = Reader.NameTable.Add(@"HasSpecialModeChange");
            id256_StartupWindow = Reader.NameTable.Add(@"StartupWindow");
            id88_DefaultLoginSuffix = Reader.NameTable.Add(@"DefaultLoginSuffix");
            id120_SwitchingBehaviour = Reader.NameTable.Add(@"SwitchingBehaviour");
            id186_WISPrData = Reader.NameTable.Add(@"WISPrData");
            id34_SpecialUssdDef = Reader.NameTable.Add(@"SpecialUssdDef");
            // Wispr, WISPr, WisprDef and WISPrData are four separate atoms. The first two differ
            // only in case.
            id126_Wispr = Reader.NameTable.Add(@"Wispr");
            id136_LogoffUrl = Reader.NameTable.Add(@"LogoffUrl");
            id322_User = Reader.NameTable.Add(@"User");
            id291_HSPA = Reader.NameTable.Add(@"HSPA");
            id209_Mode = Reader.NameTable.Add(@"Mode");
            id271_Data = Reader.NameTable.Add(@"Data");
            id63_Param = Reader.NameTable.Add(@"Param");
            id251_Exit = Reader.NameTable.Add(@"Exit");
            id82_MethodName = Reader.NameTable.Add(@"MethodName");
            id87_DialUpDef = Reader.NameTable.Add(@"DialUpDef");
            id244_TcpWindowSize = Reader.NameTable.Add(@"TcpWindowSize");
            id272_Time = Reader.NameTable.Add(@"Time");
            id147_BackupServer = Reader.NameTable.Add(@"BackupServer");
            id43_OKPattern = Reader.NameTable.Add(@"OKPattern");
            id8_DisplayNames = Reader.NameTable.Add(@"DisplayNames");
            id143_Wwan2WlanBandwidth = Reader.NameTable.Add(@"Wwan2WlanBandwidth");
            id210_Minimize = Reader.NameTable.Add(@"Minimize");
            id102_Command = Reader.NameTable.Add(@"Command");
            id4_OpcoData = Reader.NameTable.Add(@"OpcoData");
            id193_SMS = Reader.NameTable.Add(@"SMS");
            id158_AutoVpnDef = Reader.NameTable.Add(@"AutoVpnDef");
            id267_Limits = Reader.NameTable.Add(@"Limits");
            id253_ExitWhenDeviceUnplugged = Reader.NameTable.Add(@"ExitWhenDeviceUnplugged");
            id106_PassMinLen = Reader.NameTable.Add(@"PassMinLen");
            id22_NonAbcModules = Reader.NameTable.Add(@"NonAbcModules");
            id347_DisplayLocalNumber = Reader.NameTable.Add(@"DisplayLocalNumber");
            id115_Expanded = Reader.NameTable.Add(@"Expanded");
            id13_Tcp = Reader.NameTable.Add(@"Tcp");
            id31_Enabled = Reader.NameTable.Add(@"Enabled");
            id59_StartMode = Reader.NameTable.Add(@"StartMode");
            id316_Account = Reader.NameTable.Add(@"Account");
            // Plural and singular forms, such as Localisations and Localisation or
            // QualaliaPrograms and QualaliaProgram, are separate names and each gets its own
            // field.
            id227_Localisations = Reader.NameTable.Add(@"Localisations");
            id206_QualaliaPrograms = Reader.NameTable.Add(@"QualaliaPrograms");
            id148_MainServerFile = Reader.NameTable.Add(@"MainServerFile");
            id284_GPRS = Reader.NameTable.Add(@"GPRS");
            id37_OutUssdDef = Reader.NameTable.Add(@"OutUssdDef");
            id185_WISPr = Reader.NameTable.Add(@"WISPr");
            id339_MyLocation = Reader.NameTable.Add(@"MyLocation");
            id48_Result = Reader.NameTable.Add(@"Result");
            id301_MarketSegmentSelection = Reader.NameTable.Add(@"MarketSegmentSelection");
            id310_RoamingPartners = Reader.NameTable.Add(@"RoamingPartners");
            id78_WSCall = Reader.NameTable.Add(@"WSCall");
            id311_RoamingPartner = Reader.NameTable.Add(@"RoamingPartner");
            // Locs and Loc, and Limits and Limit, are distinct atoms in the same way.
            id219_Locs = Reader.NameTable.Add(@"Locs");
            id173_SuspendMethod = Reader.NameTable.Add(@"SuspendMethod");
            id248_SaveAndRestoreSettings = Reader.NameTable.Add(@"SaveAndRestoreSettings");
            id128_Algorithm = Reader.NameTable.Add(@"Algorithm");
            id103_ResultOkPattern = Reader.NameTable.Add(@"ResultOkPattern");
            id179_PromptWhenVpn = Reader.NameTable.Add(@"PromptWhenVpn");
            id225_Key = Reader.NameTable.Add(@"Key");
            id127_WisprDef = Reader.NameTable.Add(@"WisprDef");
            id190_PublicKey = Reader.NameTable.Add(@"PublicKey");
            id76_InSMS = Reader.NameTable.Add(@"InSMS");
            id341_OpcoEntry = Reader.NameTable.Add(@"OpcoEntry");
            id55_Caption = Reader.NameTable.Add(@"Caption");
            id137_UserAgent = Reader.NameTable.Add(@"UserAgent");
            id101_MaxLen = Reader.NameTable.Add(@"MaxLen");
            id346_TrunkPrefix = Reader.NameTable.Add(@"TrunkPrefix");
            id95_RequestMaster = Reader.NameTable.Add(@"RequestMaster");
            id349_BuildVersion = Reader.NameTable.Add(@"BuildVersion");
            id216_IsOPCO = Reader.NameTable.Add(@"IsOPCO");
            id94_Status = Reader.NameTable.Add(@"Status");
            id217_Tooltip = Reader.NameTable.Add(@"Tooltip");
            id338_VoiceClient = Reader.NameTable.Add(@"VoiceClient");
            id189_Fingerprint = Reader.NameTable.Add(@"Fingerprint");
            // UsageViewDef is a separate name from UsageView, not a suffix of it, because the name
            // table matches whole strings.
            id262_UsageViewDef = Reader.NameTable.Add(@"UsageViewDef");
            id99_InputPattern = Reader.NameTable.Add(@"InputPattern");
            id159_VpnGlobal = Reader.NameTable.Add(@"VpnGlobal");
            id135_HotspotUrl = Reader.NameTable.Add(@"HotspotUrl");
            id318_HomeOP = Reader.NameTable.Add(@"HomeOP");
            id214_Editable = Reader.NameTable.Add(@"Editable");
            id57_QualaliaPlugin = Reader.NameTable.Add(@"QualaliaPlugin");
            id96_RequestSlave = Reader.NameTable.Add(@"RequestSlave");
            id166_PreventWhenWebSessions = Reader.NameTable.Add(@"PreventWhenWebSessions");
            id35_Incoming = Reader.NameTable.Add(@"Incoming");
            id350_CreationDate = Reader.NameTable.Add(@"CreationDate");
            id104_UsePass = Reader.NameTable.Add(@"UsePass");
            id123_National = Reader.NameTable.Add(@"National");
            id208_Reminder = Reader.NameTable.Add(@"Reminder");
            id287_HSDPA = Reader.NameTable.Add(@"HSDPA");
            id261_With = Reader.NameTable.Add(@"With");
            id266_OnlineBill = Reader.NameTable.Add(@"OnlineBill");
            id233_AskEULA = Reader.NameTable.Add(@"AskEULA");
            // This is the all-capitals PLMN, paired by case with the Plmn atom near the top of the
            // method.
            id313_PLMN = Reader.NameTable.Add(@"PLMN");
            id199_LAC = Reader.NameTable.Add(@"LAC");
            id231_Id = Reader.NameTable.Add(@"Id");
            id282_DisplayName = Reader.NameTable.Add(@"DisplayName");
            id292_WebSessionsName = Reader.NameTable.Add(@"WebSessionsName");
            id324_ConnectionBehaviour = Reader.NameTable.Add(@"ConnectionBehaviour");
            id20_HomeZone = Reader.NameTable.Add(@"HomeZone");
            id340_AlertsPath = Reader.NameTable.Add(@"AlertsPath");
            id161_WebSessions = Reader.NameTable.Add(@"WebSessions");
            id32_RegistrationLink = Reader.NameTable.Add(@"RegistrationLink");
            id222_Default = Reader.NameTable.Add(@"Default");
            id52_QualaliaMessage = Reader.NameTable.Add(@"QualaliaMessage");
            id315_WWANProfile = Reader.NameTable.Add(@"WWANProfile");
            // This is the atom for the OPCO root name. CanDeserialize tests the literal string
            // "OPCO" rather than this field, so renaming the root element means changing both
            // places.
            id1_OPCO = Reader.NameTable.Add(@"OPCO");
            id255_ShowWelcomeScreen = Reader.NameTable.Add(@"ShowWelcomeScreen");
            id97_SetMaster = Reader.NameTable.Add(@"SetMaster");
            id205_QualaliaPlugins = Reader.NameTable.Add(@"QualaliaPlugins");
            id29_Registration = Reader.NameTable.Add(@"Registration");
            id77_OutSMS = Reader.NameTable.Add(@"OutSMS");
            id196_LeaveCopyOnSIM = Reader.NameTable.Add(@"LeaveCopyOnSIM");
            id38_SendWhen = Reader.NameTable.Add(@"SendWhen");
            id336_NetworkSearchTimeoutAuto = Reader.NameTable.Add(@"NetworkSearchTimeoutAuto");
            id274_Prevent = Reader.NameTable.Add(@"Prevent");
            id39_Number = Reader.NameTable.Add(@"Number");
            id296_DialUp = Reader.NameTable.Add(@"DialUp");
            id187_ServerCertificate = Reader.NameTable.Add(@"ServerCertificate");
            id169_PreventWhenNew = Reader.NameTable.Add(@"PreventWhenNew");
            id111_ServiceModule = Reader.NameTable.Add(@"ServiceModule");
            // AutoVpn is the mixed-case partner of AutoVPN and is interned separately.
            id121_AutoVpn = Reader.NameTable.Add(@"AutoVpn");
            id260_Replace = Reader.NameTable.Add(@"Replace");
            id18_ReportingData = Reader.NameTable.Add(@"ReportingData");
            id238_AskInstallationPath = Reader.NameTable.Add(@"AskInstallationPath");
            id9_OptimisationClient = Reader.NameTable.Add(@"OptimisationClient");
            id41_Msg = Reader.NameTable.Add(@"Msg");
            id327_WINS2 = Reader.NameTable.Add(@"WINS2");
            id25_DialUpSettings = Reader.NameTable.Add(@"DialUpSettings");
            id124_International = Reader.NameTable.Add(@"International");
            id7_Shortcuts = Reader.NameTable.Add(@"Shortcuts");
            id259_PreferredConnection = Reader.NameTable.Add(@"PreferredConnection");
            id12_Misc = Reader.NameTable.Add(@"Misc");
            // Every id field is assigned in this method, so any new name must also get an Add call
            // here, or its field stays unset when reading starts.
            id58_Name = Reader.NameTable.Add(@"Name");
        }
    }
    
    ///<remarks/>
    public abstract class XmlSerializer1 : System.Xml.Serialization.XmlSerializer {
        
        ///<remarks/>
        protected override System.Xml.Serialization.XmlSerializationReader CreateReader() {
            // XmlSerializer asks for a new reader on each deserialization, so no per-document
            // reading state carries over between calls.
            return new XmlSerializationReaderOPCO();
        }
        
        ///<remarks/>
        protected override System.Xml.Serialization.XmlSerializationWriter CreateWriter() {
            // A fresh writer is returned on each call in the same way, so output buffers and state
            // are never shared between Serialize calls.
            return new XmlSerializationWriterOPCO();
        }
    }
    
    ///<remarks/>
    public sealed class OPCOSerializer : XmlSerializer1 {
        
        ///<remarks/>
        public override System.Boolean CanDeserialize(System.Xml.XmlReader xmlReader) {
            // IsStartElement first calls MoveToContent, skipping whitespace, comments and
            // processing instructions. It returns true only if the reader then sits on a start
            // element whose local name and namespace equal the two arguments, and it can move the
            // reader while doing so.
            return xmlReader.IsStartElement(@"OPCO", @"");
        }
        
        ///<remarks/>
        protected override void Serialize(System.Object objectToSerialize, System.Xml.Serialization.XmlSerializationWriter writer) {
            ((XmlSerializationWriterOPCO)writer).Write101_OPCO(objectToSerialize);
        }
        
        ///<remarks/>
        protected override System.Object Deserialize(System.Xml.Serialization.XmlSerializationReader reader) {
            // The reader passed in comes from CreateReader in XmlSerializer1, so the cast holds. A
            // reader of any other type would throw InvalidCastException here.
            return ((XmlSerializationReaderOPCO)reader).Read101_OPCO();
        }
    }
    
    /// <summary>
    /// Provides Xml services for the assembly.
    /// </summary>
    public class XmlSerializerContract : System.Xml.Serialization.XmlSerializerImplementation {
        /// <summary>
        /// Each of the three tables stays null until its property is first read, and from then on
        /// it holds the same instance.
        /// </summary>
        private System.Collections.Hashtable readMethods = null;
        
        private System.Collections.Hashtable writeMethods = null;
        
        private System.Collections.Hashtable typedSerializers = null;
        
        /// <summary>
        /// Each get creates a new reader, so callers should read this property once per operation
        /// rather than keep the result.
        /// </summary>
        public override System.Xml.Serialization.XmlSerializationReader Reader {
            get {
                return new XmlSerializationReaderOPCO();
            }
        }
        
        /// <summary>
        /// This mirrors Reader: a new writer is created on every access.
        /// </summary>
        public override System.Xml.Serialization.XmlSerializationWriter Writer {
            get {
                return new XmlSerializationWriterOPCO();
            }
        }
        
        /// <summary>
        /// This maps the type key to the name of the reading method. The same key string must
        /// appear in WriteMethods and TypedSerializers, because the framework looks up all three
        /// tables by it.
        /// </summary>
        public override System.Collections.Hashtable ReadMethods {
            get {
                if ((this.readMethods == null)) {
                    // The table is filled in a local first and stored in the field only when
                    // complete, so a reader of the field never sees a half-built table.
                    System.Collections.Hashtable _tmp = new System.Collections.Hashtable();
                    _tmp[@"Galrotro.Data.OPCO::"] = @"Read101_OPCO";
                    // This second check keeps an already stored table when one exists. There is no
                    // lock, though, so two racing threads can each build a table; both contain the
                    // same single entry.
                    if ((readMethods == null)) {
                        readMethods = _tmp;
                    }
                }
                return this.readMethods;
            }
        }
        
        /// <summary>
        /// This is the writing counterpart of ReadMethods. It uses the same key and names
        /// Write101_OPCO, which is also the method OPCOSerializer.Serialize calls.
        /// </summary>
        public override System.Collections.Hashtable WriteMethods {
            get {
                if ((this.writeMethods == null)) {
                    System.Collections.Hashtable _tmp = new System.Collections.Hashtable();
                    _tmp[@"Galrotro.Data.OPCO::"] = @"Write101_OPCO";
                    if ((writeMethods == null)) {
                        writeMethods = _tmp;
                    }
                }
                return this.writeMethods;
            }
        }
        
        /// <summary>
        /// This maps the type key to a ready serializer instance. The instance is created once and
        /// reused for as long as the table is kept.
        /// </summary>
        public override System.Collections.Hashtable TypedSerializers {
            get {
                if ((this.typedSerializers == null)) {
                    System.Collections.Hashtable _tmp = new System.Collections.Hashtable();
                    // Hashtable.Add throws on a duplicate key, unlike the indexer used in the
                    // other two tables. That is harmless here because the table is new and gets
                    // only this one entry.
                    _tmp.Add(@"Galrotro.Data.OPCO::", new OPCOSerializer());
                    if ((typedSerializers == null)) {
                        typedSerializers = _tmp;
                    }
                }
                return this.typedSerializers;
            }
        }
        
        /// <summary>
        /// The comparison is exact type equality, so a subclass of OPCO returns false even though
        /// it could be assigned to OPCO.
        /// </summary>
        public override System.Boolean CanSerialize(System.Type type) {
            if ((type == typeof(Galrotro.Data.OPCO))) {
                return true;
            }
            return false;
        }
        
        /// <summary>
        /// Like TypedSerializers, this accepts only the exact OPCO type, but it returns a new
        /// OPCOSerializer on every call instead of the cached one. Any other type, including a
        /// subclass, gets null.
        /// </summary>
        public override System.Xml.Serialization.XmlSerializer GetSerializer(System.Type type) {
            if ((type == typeof(Galrotro.Data.OPCO))) {
                return new OPCOSerializer();
            }
            return null;
        }
    }
}
