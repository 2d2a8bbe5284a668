/*
 * Connects the Galrotro.Platform.OPCO type to the System.Xml.Serialization plug-in model, so XML
 * with an OPCO root can be read into that type and written back out. XmlSerializerContract reports
 * that only OPCO is supported and hands out OPCOSerializer instances, along with the names of the
 * read and write entry methods. OPCOSerializer checks the root element and forwards to
 * Read110_OPCO on the reader or Write110_OPCO on the writer. Its base, XmlSerializer1, creates
 * that reader or writer fresh for each operation. Before reading, InitIDs adds a fixed set of
 * names to the reader's name table and keeps the returned strings in fields.
 */
namespace Galrotro.Serializer.OPCO
{
	public partial class XmlSerializationReaderOPCO: System.Xml.Serialization.XmlSerializationReader {
        /// <summary>
        /// Registers each name in the XmlReader's NameTable and stores the string that Add returns.
        /// NameTable.Add returns the one shared instance for a given text, adding it only if
        /// absent. The same name read from the document later comes back as that very instance, so
        /// it can be matched by reference instead of character by character. The framework runs
        /// InitIDs when it initializes the reader, before any Read method, so these fields stay
        /// null until then. The order of the Add calls has no effect, and the number inside each
        /// field name does not follow line order: id158 comes first and id1 much later.
        /// </summary>
        protected override void InitIDs()
        {
            // AnchorPoint1 and AnchorPoint2 (id159, further down) are two separate atoms. The
            // trailing digit is part of the text, so a check against one never matches the other.
            this.id158_AnchorPoint1 = base.Reader.NameTable.Add(@"AnchorPoint1");
            this.id136_Arbitrary = base.Reader.NameTable.Add(@"Arbitrary");
            this.id323_CustomViewName = base.Reader.NameTable.Add(@"CustomViewName");
            this.id149_QosDef = base.Reader.NameTable.Add(@"QosDef");
            this.id134_Algorithm = base.Reader.NameTable.Add(@"Algorithm");
            this.id326_CustomViewGroupName3 = base.Reader.NameTable.Add(@"CustomViewGroupName3");
            this.id375_DisplayLocalNumber = base.Reader.NameTable.Add(@"DisplayLocalNumber");
            this.id135_AllowAutoRedirect = base.Reader.NameTable.Add(@"AllowAutoRedirect");
            this.id166_Index = base.Reader.NameTable.Add(@"Index");
            this.id270_ShowThroughput = base.Reader.NameTable.Add(@"ShowThroughput");
            this.id161_ServiceModules = base.Reader.NameTable.Add(@"ServiceModules");
            this.id43_TargetNamespace = base.Reader.NameTable.Add(@"TargetNamespace");
            this.id120_Localisation = base.Reader.NameTable.Add(@"Localisation");
            this.id81_CommonRegistrationDef = base.Reader.NameTable.Add(@"CommonRegistrationDef");
            this.id180_PreventWhenNew = base.Reader.NameTable.Add(@"PreventWhenNew");
            this.id82_RegistrationLink = base.Reader.NameTable.Add(@"RegistrationLink");
            this.id32_Frequency = base.Reader.NameTable.Add(@"Frequency");
            this.id206_MessageValidity = base.Reader.NameTable.Add(@"MessageValidity");
            this.id61_QualaliaPlugin = base.Reader.NameTable.Add(@"QualaliaPlugin");
            this.id231_Prop = base.Reader.NameTable.Add(@"Prop");
            // DNS, DNS2 (id345), DNSv6 (id344) and DNS2v6 (id346) each get their own field.
            // NameTable lookup is by exact text, so none of them stands in for another.
            this.id343_DNS = base.Reader.NameTable.Add(@"DNS");
            this.id363_Ipv6 = base.Reader.NameTable.Add(@"Ipv6");
            this.id79_OutSMSDef = base.Reader.NameTable.Add(@"OutSMSDef");
            this.id330_NetworkName = base.Reader.NameTable.Add(@"NetworkName");
            this.id314_HSPAPLUS = base.Reader.NameTable.Add(@"HSPAPLUS");
            this.id179_PreventWhenIpv4 = base.Reader.NameTable.Add(@"PreventWhenIpv4");
            this.id192_PreferredWlans = base.Reader.NameTable.Add(@"PreferredWlans");
            this.id130_International = base.Reader.NameTable.Add(@"International");
            this.id209_Reporting = base.Reader.NameTable.Add(@"Reporting");
            this.id236_AskEULA = base.Reader.NameTable.Add(@"AskEULA");
            this.id157_RoamingSpecificDef = base.Reader.NameTable.Add(@"RoamingSpecificDef");
            this.id108_UsePass = base.Reader.NameTable.Add(@"UsePass");
            this.id216_Email = base.Reader.NameTable.Add(@"Email");
            this.id328_ApplicationName = base.Reader.NameTable.Add(@"ApplicationName");
            this.id230_Default = base.Reader.NameTable.Add(@"Default");
            this.id292_WarnDisplay = base.Reader.NameTable.Add(@"WarnDisplay");
            // ServiceModule and ServiceModules (id161) are registered as a singular and plural
            // pair, as are Module (id162) and Modules (id160). The name table treats each spelling
            // as unrelated text, so each needs its own Add call.
            this.id163_ServiceModule = base.Reader.NameTable.Add(@"ServiceModule");
            this.id273_CustomViewSettings = base.Reader.NameTable.Add(@"CustomViewSettings");
            this.id321_MarketSegmentSelection = base.Reader.NameTable.Add(@"MarketSegmentSelection");
            this.id123_AlwaysBestConnectedDef = base.Reader.NameTable.Add(@"AlwaysBestConnectedDef");
            this.id364_NetworkSearchTimeout = base.Reader.NameTable.Add(@"NetworkSearchTimeout");
            this.id202_HomeZoneSettings = base.Reader.NameTable.Add(@"HomeZoneSettings");
            this.id303_Abc = base.Reader.NameTable.Add(@"Abc");
            this.id47_MsgBox = base.Reader.NameTable.Add(@"MsgBox");
            this.id91_DefaultLoginSuffix = base.Reader.NameTable.Add(@"DefaultLoginSuffix");
            this.id50_WsOutput = base.Reader.NameTable.Add(@"WsOutput");
            this.id255_AdvancedWindow = base.Reader.NameTable.Add(@"AdvancedWindow");
            this.id284_BalanceTitle = base.Reader.NameTable.Add(@"BalanceTitle");
            this.id352_WINS2 = base.Reader.NameTable.Add(@"WINS2");
            this.id310_LTEOrG3 = base.Reader.NameTable.Add(@"LTEOrG3");
            this.id95_UltraCardDef = base.Reader.NameTable.Add(@"UltraCardDef");
            this.id223_Minimize = base.Reader.NameTable.Add(@"Minimize");
            this.id172_PreferredWlan = base.Reader.NameTable.Add(@"PreferredWlan");
            this.id339_Account = base.Reader.NameTable.Add(@"Account");
            this.id353_Security = base.Reader.NameTable.Add(@"Security");
            this.id54_UrlDef = base.Reader.NameTable.Add(@"UrlDef");
            this.id175_PreventWhenRoaming = base.Reader.NameTable.Add(@"PreventWhenRoaming");
            this.id181_SwitchingMode = base.Reader.NameTable.Add(@"SwitchingMode");
            // Name, DisplayName (id302) and DisplayNames (id7) are three distinct entries. A
            // longer name containing this text is never matched by this atom, because each Add
            // stores one whole string.
            this.id52_Name = base.Reader.NameTable.Add(@"Name");
            this.id366_AlertsPath = base.Reader.NameTable.Add(@"AlertsPath");
            this.id360_VPN = base.Reader.NameTable.Add(@"VPN");
            // APN here and Apn on the next line differ only in letter case. NameTable comparison
            // is case-sensitive, so Add returns two different instances, and an element spelled
            // apn would match neither.
            this.id213_APN = base.Reader.NameTable.Add(@"APN");
            this.id340_Apn = base.Reader.NameTable.Add(@"Apn");
            this.id252_CustomView = base.Reader.NameTable.Add(@"CustomView");
            this.id17_HomeZone = base.Reader.NameTable.Add(@"HomeZone");
            this.id286_View = base.Reader.NameTable.Add(@"View");
            this.id218_QualaliaPrograms = base.Reader.NameTable.Add(@"QualaliaPrograms");
            this.id119_Loc = base.Reader.NameTable.Add(@"Loc");
            this.id111_PassMaxLen = base.Reader.NameTable.Add(@"PassMaxLen");
            // URL, Url (id42) and UrlDef (id54) are three distinct atoms for the same reason:
            // matching is on exact, case-sensitive text.
            this.id55_URL = base.Reader.NameTable.Add(@"URL");
            this.id234_Val = base.Reader.NameTable.Add(@"Val");
            this.id215_Phone = base.Reader.NameTable.Add(@"Phone");
            // OPCO is the same text that OPCOSerializer.CanDeserialize tests as the root element
            // name. Opco (id371) and OpcoData (id4) are separate entries that this one does not
            // cover.
            this.id1_OPCO = base.Reader.NameTable.Add(@"OPCO");
            this.id118_Localisations = base.Reader.NameTable.Add(@"Localisations");
            this.id233_Key = base.Reader.NameTable.Add(@"Key");
            this.id84_SpecialUssdDef = base.Reader.NameTable.Add(@"SpecialUssdDef");
            this.id176_PreventWhenWebSessions = base.Reader.NameTable.Add(@"PreventWhenWebSessions");
            this.id8_UsageView = base.Reader.NameTable.Add(@"UsageView");
            this.id18_AlwaysBestConnected = base.Reader.NameTable.Add(@"AlwaysBestConnected");
            this.id258_StatusView = base.Reader.NameTable.Add(@"StatusView");
            this.id148_Server = base.Reader.NameTable.Add(@"Server");
            this.id22_OwnNumber = base.Reader.NameTable.Add(@"OwnNumber");
            this.id152_SuccessTimeout = base.Reader.NameTable.Add(@"SuccessTimeout");
            this.id19_Voucher = base.Reader.NameTable.Add(@"Voucher");
            this.id68_InUssdDef = base.Reader.NameTable.Add(@"InUssdDef");
            this.id203_UserOnOff = base.Reader.NameTable.Add(@"UserOnOff");
            this.id121_Lang = base.Reader.NameTable.Add(@"Lang");
            this.id99_RequestSlave = base.Reader.NameTable.Add(@"RequestSlave");
            this.id116_ShowOriginal = base.Reader.NameTable.Add(@"ShowOriginal");
            this.id317_Contract = base.Reader.NameTable.Add(@"Contract");
            this.id127_SwitchingBehaviour = base.Reader.NameTable.Add(@"SwitchingBehaviour");
            this.id272_ServiceType = base.Reader.NameTable.Add(@"ServiceType");
            this.id140_LogoffTimeout = base.Reader.NameTable.Add(@"LogoffTimeout");
            this.id124_WWanOpenBrowserUrl = base.Reader.NameTable.Add(@"WWanOpenBrowserUrl");
            this.id113_VoucherCodeLabel = base.Reader.NameTable.Add(@"VoucherCodeLabel");
            this.id25_Registration = base.Reader.NameTable.Add(@"Registration");
            this.id288_ShowWlan = base.Reader.NameTable.Add(@"ShowWlan");
            this.id26_ConflictManagerType = base.Reader.NameTable.Add(@"ConflictManagerType");
            this.id228_NotExist = base.Reader.NameTable.Add(@"NotExist");
            this.id35_InSMS = base.Reader.NameTable.Add(@"InSMS");
            this.id275_SwitchingWindowsSettings = base.Reader.NameTable.Add(@"SwitchingWindowsSettings");
            this.id151_Wlan2WwanBandwidth = base.Reader.NameTable.Add(@"Wlan2WwanBandwidth");
            this.id238_ReportingEnabled = base.Reader.NameTable.Add(@"ReportingEnabled");
            this.id49_WsInput = base.Reader.NameTable.Add(@"WsInput");
            this.id197_WisprData = base.Reader.NameTable.Add(@"WisprData");
            this.id74_Msg = base.Reader.NameTable.Add(@"Msg");
            this.id165_Visible = base.Reader.NameTable.Add(@"Visible");
            // BuildVersion, VersionInfo (id379) and BuildVersionInfo (id3) overlap as text. Each
            // Add stores a whole string, so a shorter name never matches inside a longer one.
            this.id377_BuildVersion = base.Reader.NameTable.Add(@"BuildVersion");
            this.id243_DesktopShortcutForSMS = base.Reader.NameTable.Add(@"DesktopShortcutForSMS");
            this.id77_Notification = base.Reader.NameTable.Add(@"Notification");
            this.id355_UseAuthentication = base.Reader.NameTable.Add(@"UseAuthentication");
            this.id173_OtherWlan = base.Reader.NameTable.Add(@"OtherWlan");
            this.id256_AdvancedWindowSettings = base.Reader.NameTable.Add(@"AdvancedWindowSettings");
            this.id239_AskMarketSegment = base.Reader.NameTable.Add(@"AskMarketSegment");
            this.id142_HotspotUrl = base.Reader.NameTable.Add(@"HotspotUrl");
            this.id373_PhonePrefix = base.Reader.NameTable.Add(@"PhonePrefix");
            this.id141_FailureTimeout = base.Reader.NameTable.Add(@"FailureTimeout");
            this.id265_RankModuleSetting = base.Reader.NameTable.Add(@"RankModuleSetting");
            this.id350_Ipv6Address = base.Reader.NameTable.Add(@"Ipv6Address");
            this.id15_ReportingData = base.Reader.NameTable.Add(@"ReportingData");
            this.id69_ReportError = base.Reader.NameTable.Add(@"ReportError");
            // CustomViewGroupName1 through CustomViewGroupName4 (id324 to id327) are spread across
            // this method yet form four independent entries. A further numbered name would need
            // its own field and its own Add call here.
            this.id324_CustomViewGroupName1 = base.Reader.NameTable.Add(@"CustomViewGroupName1");
            this.id39_WsCallDef = base.Reader.NameTable.Add(@"WsCallDef");
            this.id131_QoS = base.Reader.NameTable.Add(@"QoS");
            this.id65_EventID = base.Reader.NameTable.Add(@"EventID");
            this.id237_AskReports = base.Reader.NameTable.Add(@"AskReports");
            this.id105_MaxLen = base.Reader.NameTable.Add(@"MaxLen");
            this.id186_AutoDisconnectManual = base.Reader.NameTable.Add(@"AutoDisconnectManual");
            this.id246_Exit = base.Reader.NameTable.Add(@"Exit");
            this.id282_Replace = base.Reader.NameTable.Add(@"Replace");
            this.id145_AnchorPointDef = base.Reader.NameTable.Add(@"AnchorPointDef");
            this.id208_UseLeaveCopyOnSIM = base.Reader.NameTable.Add(@"UseLeaveCopyOnSIM");
            this.id85_Incoming = base.Reader.NameTable.Add(@"Incoming");
            this.id293_WLAN = base.Reader.NameTable.Add(@"WLAN");
            this.id93_DialUpConnection = base.Reader.NameTable.Add(@"DialUpConnection");
            this.id290_OnlineBill = base.Reader.NameTable.Add(@"OnlineBill");
            this.id129_National = base.Reader.NameTable.Add(@"National");
            this.id78_Class = base.Reader.NameTable.Add(@"Class");
            this.id10_Misc = base.Reader.NameTable.Add(@"Misc");
            this.id106_Command = base.Reader.NameTable.Add(@"Command");
            this.id57_Show = base.Reader.NameTable.Add(@"Show");
            this.id114_VoucherPassLabel = base.Reader.NameTable.Add(@"VoucherPassLabel");
            this.id251_SwitchingWindows = base.Reader.NameTable.Add(@"SwitchingWindows");
            this.id154_BackupServer = base.Reader.NameTable.Add(@"BackupServer");
            this.id143_LogoffUrl = base.Reader.NameTable.Add(@"LogoffUrl");
            this.id37_InUssd = base.Reader.NameTable.Add(@"InUssd");
            this.id368_UssdCommunication = base.Reader.NameTable.Add(@"UssdCommunication");
            this.id101_ActivateForSmsError = base.Reader.NameTable.Add(@"ActivateForSmsError");
            this.id190_PromptWhenVpn = base.Reader.NameTable.Add(@"PromptWhenVpn");
            this.id128_AutoVpn = base.Reader.NameTable.Add(@"AutoVpn");
            this.id285_UsageViewDef = base.Reader.NameTable.Add(@"UsageViewDef");
            this.id168_AutoVpnDef = base.Reader.NameTable.Add(@"AutoVpnDef");
            this.id245_Start = base.Reader.NameTable.Add(@"Start");
            this.id44_Protocol = base.Reader.NameTable.Add(@"Protocol");
            this.id103_InputPattern = base.Reader.NameTable.Add(@"InputPattern");
            this.id280_RibbonTab = base.Reader.NameTable.Add(@"RibbonTab");
            this.id45_MethodName = base.Reader.NameTable.Add(@"MethodName");
            this.id254_ExitWhenDeviceUnplugged = base.Reader.NameTable.Add(@"ExitWhenDeviceUnplugged");
            this.id232_GenericProperty = base.Reader.NameTable.Add(@"GenericProperty");
            this.id115_VoucherCodeRunning = base.Reader.NameTable.Add(@"VoucherCodeRunning");
            this.id147_ResponsePattern = base.Reader.NameTable.Add(@"ResponsePattern");
            this.id167_Expanded = base.Reader.NameTable.Add(@"Expanded");
            this.id11_Setup = base.Reader.NameTable.Add(@"Setup");
            this.id283_With = base.Reader.NameTable.Add(@"With");
            this.id346_DNS2v6 = base.Reader.NameTable.Add(@"DNS2v6");
            this.id2_Item = base.Reader.NameTable.Add(@"");
            this.id259_PrioritiesView = base.Reader.NameTable.Add(@"PrioritiesView");
            this.id214_SimActivationCheck = base.Reader.NameTable.Add(@"SimActivationCheck");
            this.id189_PromptWhenWebSessions = base.Reader.NameTable.Add(@"PromptWhenWebSessions");
            this.id263_RankModules = base.Reader.NameTable.Add(@"RankModules");
            this.id347_User = base.Reader.NameTable.Add(@"User");
            this.id62_StartMode = base.Reader.NameTable.Add(@"StartMode");
            this.id72_SendWhen = base.Reader.NameTable.Add(@"SendWhen");
            this.id182_OnButtonSwitchingMode = base.Reader.NameTable.Add(@"OnButtonSwitchingMode");
            this.id315_LAN = base.Reader.NameTable.Add(@"LAN");
            this.id98_RequestMaster = base.Reader.NameTable.Add(@"RequestMaster");
            this.id357_Network = base.Reader.NameTable.Add(@"Network");
            this.id291_Limits = base.Reader.NameTable.Add(@"Limits");
            this.id269_ServiceModuleSetting = base.Reader.NameTable.Add(@"ServiceModuleSetting");
            this.id199_ServerCertificateData = base.Reader.NameTable.Add(@"ServerCertificateData");
            this.id144_UserAgent = base.Reader.NameTable.Add(@"UserAgent");
            this.id13_OpcoPlugins = base.Reader.NameTable.Add(@"OpcoPlugins");
            this.id302_DisplayName = base.Reader.NameTable.Add(@"DisplayName");
            this.id260_PrioritiesViewSettings = base.Reader.NameTable.Add(@"PrioritiesViewSettings");
            this.id27_SpecialUpdates = base.Reader.NameTable.Add(@"SpecialUpdates");
            this.id14_SimActivation = base.Reader.NameTable.Add(@"SimActivation");
            this.id309_LTE = base.Reader.NameTable.Add(@"LTE");
            this.id42_Url = base.Reader.NameTable.Add(@"Url");
            this.id262_AllowAddProfiles = base.Reader.NameTable.Add(@"AllowAddProfiles");
            this.id240_AskInstallationPath = base.Reader.NameTable.Add(@"AskInstallationPath");
            this.id73_Number = base.Reader.NameTable.Add(@"Number");
            this.id56_QualaliaMessage = base.Reader.NameTable.Add(@"QualaliaMessage");
            this.id267_ShowProfiles = base.Reader.NameTable.Add(@"ShowProfiles");
            this.id367_SmsCommunication = base.Reader.NameTable.Add(@"SmsCommunication");
            this.id289_Source = base.Reader.NameTable.Add(@"Source");
            this.id333_RoamingPartners = base.Reader.NameTable.Add(@"RoamingPartners");
            this.id371_Opco = base.Reader.NameTable.Add(@"Opco");
            this.id184_SuspendMethod = base.Reader.NameTable.Add(@"SuspendMethod");
            this.id102_VoucherDef = base.Reader.NameTable.Add(@"VoucherDef");
            this.id63_UI = base.Reader.NameTable.Add(@"UI");
            this.id312_WebSessionsName = base.Reader.NameTable.Add(@"WebSessionsName");
            this.id211_LAC = base.Reader.NameTable.Add(@"LAC");
            this.id279_IsMinimized = base.Reader.NameTable.Add(@"IsMinimized");
            this.id201_PublicKey = base.Reader.NameTable.Add(@"PublicKey");
            this.id33_Timeout = base.Reader.NameTable.Add(@"Timeout");
            this.id331_Apns = base.Reader.NameTable.Add(@"Apns");
            this.id4_OpcoData = base.Reader.NameTable.Add(@"OpcoData");
            this.id329_ApplicationShortName = base.Reader.NameTable.Add(@"ApplicationShortName");
            this.id200_Fingerprint = base.Reader.NameTable.Add(@"Fingerprint");
            this.id319_Service = base.Reader.NameTable.Add(@"Service");
            // PLMN here and Plmn (id335) are another pair that differ only in case, and each field
            // holds the instance for its exact spelling.
            this.id336_PLMN = base.Reader.NameTable.Add(@"PLMN");
            this.id164_Bearer = base.Reader.NameTable.Add(@"Bearer");
            this.id212_Cell = base.Reader.NameTable.Add(@"Cell");
            this.id107_ResultOkPattern = base.Reader.NameTable.Add(@"ResultOkPattern");
            this.id30_Type = base.Reader.NameTable.Add(@"Type");
            this.id97_Status = base.Reader.NameTable.Add(@"Status");
            this.id298_Prevent = base.Reader.NameTable.Add(@"Prevent");
            this.id187_HasSpecialModeChange = base.Reader.NameTable.Add(@"HasSpecialModeChange");
            this.id379_VersionInfo = base.Reader.NameTable.Add(@"VersionInfo");
            this.id380_GlobalWiFi = base.Reader.NameTable.Add(@"GlobalWiFi");
            this.id210_PrivacyDenied = base.Reader.NameTable.Add(@"PrivacyDenied");
            this.id266_RankModuleType = base.Reader.NameTable.Add(@"RankModuleType");
            this.id241_InstallationPath = base.Reader.NameTable.Add(@"InstallationPath");
            this.id376_RcvrOpcos = base.Reader.NameTable.Add(@"RcvrOpcos");
            this.id349_IpAddress = base.Reader.NameTable.Add(@"IpAddress");
            this.id313_HSUPA = base.Reader.NameTable.Add(@"HSUPA");
            this.id160_Modules = base.Reader.NameTable.Add(@"Modules");
            this.id58_Icon = base.Reader.NameTable.Add(@"Icon");
            this.id177_PreventWhenVpn = base.Reader.NameTable.Add(@"PreventWhenVpn");
            this.id193_SSID = base.Reader.NameTable.Add(@"SSID");
            this.id96_Activate = base.Reader.NameTable.Add(@"Activate");
            this.id137_KeepAlive = base.Reader.NameTable.Add(@"KeepAlive");
            this.id9_Balance = base.Reader.NameTable.Add(@"Balance");
            this.id356_RememberPassword = base.Reader.NameTable.Add(@"RememberPassword");
            this.id156_BackupServerFile = base.Reader.NameTable.Add(@"BackupServerFile");
            this.id12_OpcoButtons = base.Reader.NameTable.Add(@"OpcoButtons");
            this.id335_Plmn = base.Reader.NameTable.Add(@"Plmn");
            this.id362_PowerOn = base.Reader.NameTable.Add(@"PowerOn");
            this.id16_SmsData = base.Reader.NameTable.Add(@"SmsData");
            this.id268_StatusViewSettings = base.Reader.NameTable.Add(@"StatusViewSettings");
            this.id345_DNS2 = base.Reader.NameTable.Add(@"DNS2");
            this.id327_CustomViewGroupName4 = base.Reader.NameTable.Add(@"CustomViewGroupName4");
            this.id342_Pass = base.Reader.NameTable.Add(@"Pass");
            this.id46_Plugin = base.Reader.NameTable.Add(@"Plugin");
            this.id146_Latency = base.Reader.NameTable.Add(@"Latency");
            this.id296_Time = base.Reader.NameTable.Add(@"Time");
            this.id305_G3 = base.Reader.NameTable.Add(@"G3");
            this.id306_GSM = base.Reader.NameTable.Add(@"GSM");
            // WsCall here, WSCall (id89) and WsCallDef (id39) are three separate atoms. The first
            // two differ only in the capital S, which the case-sensitive table keeps apart.
            this.id38_WsCall = base.Reader.NameTable.Add(@"WsCall");
            this.id153_MainServer = base.Reader.NameTable.Add(@"MainServer");
            this.id125_WLanOpenBrowserUrl = base.Reader.NameTable.Add(@"WLanOpenBrowserUrl");
            this.id261_AllowSelectNetworks = base.Reader.NameTable.Add(@"AllowSelectNetworks");
            this.id229_GenericProperties = base.Reader.NameTable.Add(@"GenericProperties");
            this.id159_AnchorPoint2 = base.Reader.NameTable.Add(@"AnchorPoint2");
            this.id29_Update = base.Reader.NameTable.Add(@"Update");
            this.id66_Path = base.Reader.NameTable.Add(@"Path");
            this.id295_Data = base.Reader.NameTable.Add(@"Data");
            this.id369_OpcoEntry = base.Reader.NameTable.Add(@"OpcoEntry");
            this.id338_WWANProfile = base.Reader.NameTable.Add(@"WWANProfile");
            this.id80_OutBox = base.Reader.NameTable.Add(@"OutBox");
            this.id322_AccountMenuName = base.Reader.NameTable.Add(@"AccountMenuName");
            this.id225_CreateIn = base.Reader.NameTable.Add(@"CreateIn");
            this.id150_Wwan2WlanBandwidth = base.Reader.NameTable.Add(@"Wwan2WlanBandwidth");
            this.id224_I = base.Reader.NameTable.Add(@"I");
            this.id221_Reminder = base.Reader.NameTable.Add(@"Reminder");
            this.id248_ToolTipLocation = base.Reader.NameTable.Add(@"ToolTipLocation");
            this.id308_EDGE = base.Reader.NameTable.Add(@"EDGE");
            this.id337_Op = base.Reader.NameTable.Add(@"Op");
            this.id204_SMS = base.Reader.NameTable.Add(@"SMS");
            this.id138_CredentialsTimeout = base.Reader.NameTable.Add(@"CredentialsTimeout");
            this.id155_MainServerFile = base.Reader.NameTable.Add(@"MainServerFile");
            this.id344_DNSv6 = base.Reader.NameTable.Add(@"DNSv6");
            this.id34_OutSMS = base.Reader.NameTable.Add(@"OutSMS");
            this.id133_WisprDef = base.Reader.NameTable.Add(@"WisprDef");
            this.id250_MessagePanel = base.Reader.NameTable.Add(@"MessagePanel");
            this.id235_SetupSettings = base.Reader.NameTable.Add(@"SetupSettings");
            this.id83_Feedback = base.Reader.NameTable.Add(@"Feedback");
            this.id92_DialUpConnections = base.Reader.NameTable.Add(@"DialUpConnections");
            this.id247_ShowWelcomeScreen = base.Reader.NameTable.Add(@"ShowWelcomeScreen");
            this.id299_WarnBefore = base.Reader.NameTable.Add(@"WarnBefore");
            this.id332_SwitchMarketSegment = base.Reader.NameTable.Add(@"SwitchMarketSegment");
            this.id191_PromptWhenBusy = base.Reader.NameTable.Add(@"PromptWhenBusy");
            this.id109_PassPattern = base.Reader.NameTable.Add(@"PassPattern");
            this.id171_WebSessions = base.Reader.NameTable.Add(@"WebSessions");
            this.id60_Text = base.Reader.NameTable.Add(@"Text");
            this.id90_DialUpDef = base.Reader.NameTable.Add(@"DialUpDef");
            this.id300_WarnWhen = base.Reader.NameTable.Add(@"WarnWhen");
            this.id139_PollingTimeout = base.Reader.NameTable.Add(@"PollingTimeout");
            this.id274_ShowGroupNames = base.Reader.NameTable.Add(@"ShowGroupNames");
            this.id320_MarketSegment = base.Reader.NameTable.Add(@"MarketSegment");
            this.id372_Country = base.Reader.NameTable.Add(@"Country");
            this.id23_SpecialSMS = base.Reader.NameTable.Add(@"SpecialSMS");
            this.id67_Param = base.Reader.NameTable.Add(@"Param");
            this.id76_InBox = base.Reader.NameTable.Add(@"InBox");
            this.id294_Limit = base.Reader.NameTable.Add(@"Limit");
            // ABC here and Abc (id303) are another pair that differ only in case, so each spelling
            // gets its own field.
            this.id359_ABC = base.Reader.NameTable.Add(@"ABC");
            this.id249_Ribbon = base.Reader.NameTable.Add(@"Ribbon");
            this.id316_DialUp = base.Reader.NameTable.Add(@"DialUp");
            this.id194_FileName = base.Reader.NameTable.Add(@"FileName");
            this.id341_HomeOP = base.Reader.NameTable.Add(@"HomeOP");
            this.id318_Prepay = base.Reader.NameTable.Add(@"Prepay");
            this.id28_UpdatesDef = base.Reader.NameTable.Add(@"UpdatesDef");
            // WWAN and WLAN (id293) are separate entries. So are WWANProfile (id338) and the
            // mixed-case WWanOpenBrowserUrl (id124) and WLanOpenBrowserUrl (id125), none of which
            // matches another.
            this.id170_WWAN = base.Reader.NameTable.Add(@"WWAN");
            this.id287_SessionAndMonthlySelection = base.Reader.NameTable.Add(@"SessionAndMonthlySelection");
            this.id219_Version = base.Reader.NameTable.Add(@"Version");
            this.id126_PrefWlans = base.Reader.NameTable.Add(@"PrefWlans");
            this.id31_Roaming = base.Reader.NameTable.Add(@"Roaming");
            this.id264_RankModule = base.Reader.NameTable.Add(@"RankModule");
            this.id311_HSPA = base.Reader.NameTable.Add(@"HSPA");
            this.id5_Features = base.Reader.NameTable.Add(@"Features");
            this.id365_NetworkSearchTimeoutAuto = base.Reader.NameTable.Add(@"NetworkSearchTimeoutAuto");
            this.id297_UseData = base.Reader.NameTable.Add(@"UseData");
            this.id196_WISPr = base.Reader.NameTable.Add(@"WISPr");
            this.id222_Mode = base.Reader.NameTable.Add(@"Mode");
            this.id24_SpecialUssd = base.Reader.NameTable.Add(@"SpecialUssd");
            this.id112_VoucherCodeTitle = base.Reader.NameTable.Add(@"VoucherCodeTitle");
            this.id281_RibbonTabSetting = base.Reader.NameTable.Add(@"RibbonTabSetting");
            this.id361_SavePIN = base.Reader.NameTable.Add(@"SavePIN");
            this.id48_Result = base.Reader.NameTable.Add(@"Result");
            this.id220_QualaliaProgram = base.Reader.NameTable.Add(@"QualaliaProgram");
            this.id64_ActivateIn = base.Reader.NameTable.Add(@"ActivateIn");
            this.id110_PassMinLen = base.Reader.NameTable.Add(@"PassMinLen");
            this.id59_Caption = base.Reader.NameTable.Add(@"Caption");
            this.id271_ShowVolume = base.Reader.NameTable.Add(@"ShowVolume");
            this.id86_Outgoing = base.Reader.NameTable.Add(@"Outgoing");
            this.id370_CCMNC = base.Reader.NameTable.Add(@"CCMNC");
            this.id354_RequestAuthentDetails = base.Reader.NameTable.Add(@"RequestAuthentDetails");
            this.id277_StandardWindowType = base.Reader.NameTable.Add(@"StandardWindowType");
            this.id185_StepDownPeriod = base.Reader.NameTable.Add(@"StepDownPeriod");
            this.id183_RememberOnButtonMode = base.Reader.NameTable.Add(@"RememberOnButtonMode");
            this.id257_CaptionCloseHides = base.Reader.NameTable.Add(@"CaptionCloseHides");
            this.id244_MiscData = base.Reader.NameTable.Add(@"MiscData");
            this.id71_OutUssdDef = base.Reader.NameTable.Add(@"OutUssdDef");
            this.id205_NotificationTime = base.Reader.NameTable.Add(@"NotificationTime");
            this.id374_TrunkPrefix = base.Reader.NameTable.Add(@"TrunkPrefix");
            this.id41_Action = base.Reader.NameTable.Add(@"Action");
            this.id162_Module = base.Reader.NameTable.Add(@"Module");
            this.id53_Value = base.Reader.NameTable.Add(@"Value");
            this.id378_CreationDate = base.Reader.NameTable.Add(@"CreationDate");
            this.id87_SpecialSMSDef = base.Reader.NameTable.Add(@"SpecialSMSDef");
            this.id6_APNs = base.Reader.NameTable.Add(@"APNs");
            this.id36_OutUssd = base.Reader.NameTable.Add(@"OutUssd");
            this.id100_SetMaster = base.Reader.NameTable.Add(@"SetMaster");
            this.id21_DialUpSettings = base.Reader.NameTable.Add(@"DialUpSettings");
            this.id117_Locs = base.Reader.NameTable.Add(@"Locs");
            this.id40_Enabled = base.Reader.NameTable.Add(@"Enabled");
            this.id276_StartupWindow = base.Reader.NameTable.Add(@"StartupWindow");
            this.id242_DesktopShortcutForMISALIA = base.Reader.NameTable.Add(@"DesktopShortcutForMISALIA");
            this.id89_WSCall = base.Reader.NameTable.Add(@"WSCall");
            this.id188_PromptWhenRoaming = base.Reader.NameTable.Add(@"PromptWhenRoaming");
            this.id226_Tooltip = base.Reader.NameTable.Add(@"Tooltip");
            this.id198_ServerCertificate = base.Reader.NameTable.Add(@"ServerCertificate");
            this.id301_StartDay = base.Reader.NameTable.Add(@"StartDay");
            this.id334_RoamingPartner = base.Reader.NameTable.Add(@"RoamingPartner");
            this.id104_MinLen = base.Reader.NameTable.Add(@"MinLen");
            this.id169_VpnGlobal = base.Reader.NameTable.Add(@"VpnGlobal");
            this.id51_WsParam = base.Reader.NameTable.Add(@"WsParam");
            this.id358_Feature = base.Reader.NameTable.Add(@"Feature");
            this.id132_Wispr = base.Reader.NameTable.Add(@"Wispr");
            this.id7_DisplayNames = base.Reader.NameTable.Add(@"DisplayNames");
            this.id174_SwitchingBehaviourDef = base.Reader.NameTable.Add(@"SwitchingBehaviourDef");
            this.id304_GPRS = base.Reader.NameTable.Add(@"GPRS");
            this.id88_OwnNumberDef = base.Reader.NameTable.Add(@"OwnNumberDef");
            this.id70_OKPattern = base.Reader.NameTable.Add(@"OKPattern");
            this.id348_ConnectionBehaviour = base.Reader.NameTable.Add(@"ConnectionBehaviour");
            this.id227_Image = base.Reader.NameTable.Add(@"Image");
            this.id278_RibbonSettings = base.Reader.NameTable.Add(@"RibbonSettings");
            this.id122_Id = base.Reader.NameTable.Add(@"Id");
            this.id20_UltraCard = base.Reader.NameTable.Add(@"UltraCard");
            this.id307_HSDPA = base.Reader.NameTable.Add(@"HSDPA");
            this.id207_LeaveCopyOnSIM = base.Reader.NameTable.Add(@"LeaveCopyOnSIM");
            this.id195_Locked = base.Reader.NameTable.Add(@"Locked");
            this.id94_Login = base.Reader.NameTable.Add(@"Login");
            this.id217_QualaliaPlugins = base.Reader.NameTable.Add(@"QualaliaPlugins");
            this.id253_StartWhenDevicePluggedIn = base.Reader.NameTable.Add(@"StartWhenDevicePluggedIn");
            this.id351_WINS = base.Reader.NameTable.Add(@"WINS");
            this.id75_InSMSDef = base.Reader.NameTable.Add(@"InSMSDef");
            this.id178_PreventWhenBusy = base.Reader.NameTable.Add(@"PreventWhenBusy");
            // Adding text that is already in the table returns the existing instance instead of
            // failing or making a copy. If the same text were added twice, both fields would point
            // at one string.
            this.id3_BuildVersionInfo = base.Reader.NameTable.Add(@"BuildVersionInfo");
            this.id325_CustomViewGroupName2 = base.Reader.NameTable.Add(@"CustomViewGroupName2");
        }

        /// <summary>
        /// XmlSerializationReader declares InitCallbacks abstract, so an override is required even
        /// when empty. An empty body registers no type-specific read callbacks with the reader.
        /// </summary>
        protected override void InitCallbacks() {
        }
    }
    
    /// <summary>
    /// Shared abstract base that pairs XmlSerializer with the OPCO reader and writer. When a
    /// derived serializer serializes or deserializes, XmlSerializer asks CreateWriter or
    /// CreateReader for the object to use and passes it to the protected override. This is why the
    /// casts in OPCOSerializer hold.
    /// </summary>
    public abstract class XmlSerializer1 : System.Xml.Serialization.XmlSerializer {
        protected override System.Xml.Serialization.XmlSerializationReader CreateReader() {
            // A new reader on each call means the name table atoms and all read state belong to
            // one deserialization only and are never shared between calls.
            return new XmlSerializationReaderOPCO();
        }
        
        protected override System.Xml.Serialization.XmlSerializationWriter CreateWriter() {
            // Likewise a fresh writer on each call. Its type is the one the Serialize override in
            // OPCOSerializer casts to, so the two must stay in step.
            return new XmlSerializationWriterOPCO();
        }
    }
    
    /// <summary>
    /// Handles exactly one root type. Deserialize returns the object built by Read110_OPCO typed as
    /// System.Object, so the caller sees it as Object and must cast it to use it as OPCO.
    /// </summary>
    public sealed class OPCOSerializer : XmlSerializer1 {
        
        /// <summary>
        /// IsStartElement first moves the reader to content, skipping whitespace, comments and
        /// processing instructions, and then tests the current node, so this check can advance the
        /// reader. It returns true only for a start element whose local name is exactly OPCO and
        /// whose namespace URI equals the second argument. A root named Opco or OpcoData, or OPCO
        /// in another namespace, gives false.
        /// </summary>
        public override System.Boolean CanDeserialize(System.Xml.XmlReader xmlReader) {
            return xmlReader.IsStartElement(@"OPCO", @"");
        }
        
        /// <summary>
        /// The cast holds because the writer passed in comes from XmlSerializer1.CreateWriter; a
        /// writer of any other type would raise InvalidCastException. Write110_OPCO is the same
        /// name that WriteMethods records under the OPCO key.
        /// </summary>
        protected override void Serialize(System.Object objectToSerialize, System.Xml.Serialization.XmlSerializationWriter writer) {
            ((XmlSerializationWriterOPCO)(writer)).Write110_OPCO(objectToSerialize);
        }
        
        /// <summary>
        /// Mirrors Serialize on the read side: the reader comes from CreateReader, and Read110_OPCO
        /// matches the single entry that ReadMethods lists under the OPCO key.
        /// </summary>
        protected override System.Object Deserialize(System.Xml.Serialization.XmlSerializationReader reader) {
            return ((XmlSerializationReaderOPCO)(reader)).Read110_OPCO();
        }
    }
    
    /// <summary>
    /// Directory that the XmlSerializer infrastructure can query to find the serializer and entry
    /// methods for the types handled here, so lookups for OPCO end at OPCOSerializer. Only
    /// Galrotro.Platform.OPCO is covered. The three tables each hold one entry under the same key
    /// text, and CanSerialize and GetSerializer both test for that one type.
    /// </summary>
    public class XmlSerializerContract : System.Xml.Serialization.XmlSerializerImplementation {
        
        /// <summary>
        /// Maps the OPCO key to the read method name. It is null until ReadMethods is first read
        /// and is reused after that.
        /// </summary>
        private System.Collections.Hashtable readMethods;
        
        /// <summary>
        /// Maps the OPCO key to the write method name and is filled lazily by WriteMethods.
        /// </summary>
        private System.Collections.Hashtable writeMethods;
        
        /// <summary>
        /// Maps the OPCO key to a single OPCOSerializer instance. It is filled lazily by
        /// TypedSerializers, so repeated reads of that property yield the same serializer object.
        /// </summary>
        private System.Collections.Hashtable typedSerializers;
        
        public override System.Xml.Serialization.XmlSerializationReader Reader {
            // Each get returns a new reader, so two callers never share one reader's position or
            // name table fields.
            get {
                return new XmlSerializationReaderOPCO();
            }
        }
        
        public override System.Xml.Serialization.XmlSerializationWriter Writer {
            // Each get likewise returns a new writer, never a shared one.
            get {
                return new XmlSerializationWriterOPCO();
            }
        }
        
        public override System.Collections.Hashtable ReadMethods {
            get {
                // The table is built on first access only; later reads return the cached instance.
                // The single entry maps the OPCO key to Read110_OPCO, the method that
                // OPCOSerializer.Deserialize calls.
                if ((this.readMethods == null)) {
                    System.Collections.Hashtable _tmp = new System.Collections.Hashtable();
                    // The same key text appears in WriteMethods and TypedSerializers, which ties
                    // the three tables' entries together. Changing it in one table alone would
                    // break that link.
                    _tmp[@"Galrotro.Platform.OPCO::"] = @"Read110_OPCO";
                    // The field is checked again just before storing and set only if it is still
                    // null. A table that is already stored is kept, and the local one is dropped.
                    if ((this.readMethods == null)) {
                        this.readMethods = _tmp;
                    }
                }
                // Callers all receive the same Hashtable object, so any change one caller makes to
                // it is seen by every later caller.
                return this.readMethods;
            }
        }
        
        public override System.Collections.Hashtable WriteMethods {
            get {
                // Built once in the same way as ReadMethods. The entry points to Write110_OPCO,
                // the method that OPCOSerializer.Serialize calls.
                if ((this.writeMethods == null)) {
                    System.Collections.Hashtable _tmp = new System.Collections.Hashtable();
                    _tmp[@"Galrotro.Platform.OPCO::"] = @"Write110_OPCO";
                    if ((this.writeMethods == null)) {
                        this.writeMethods = _tmp;
                    }
                }
                return this.writeMethods;
            }
        }
        
        public override System.Collections.Hashtable TypedSerializers {
            get {
                if ((this.typedSerializers == null)) {
                    System.Collections.Hashtable _tmp = new System.Collections.Hashtable();
                    // Uses Add rather than the indexer. Add throws on a duplicate key, which
                    // cannot happen here because the table was just created empty. The stored
                    // OPCOSerializer is one shared instance, unlike GetSerializer, which creates a
                    // new one per call.
                    _tmp.Add(@"Galrotro.Platform.OPCO::", new OPCOSerializer());
                    if ((this.typedSerializers == null)) {
                        this.typedSerializers = _tmp;
                    }
                }
                // Returns the shared table, so every caller gets the same cached OPCOSerializer
                // under the OPCO key.
                return this.typedSerializers;
            }
        }
        
        public override System.Boolean CanSerialize(System.Type type)
        {
            // Type equality with == is exact. OPCO itself gives true, while a class derived from
            // OPCO, or any other type, gives false.
            if ((type == typeof(Galrotro.Platform.OPCO)))
            {
                return true;
            }
            return false;
        }
        
        public override System.Xml.Serialization.XmlSerializer GetSerializer(System.Type type)
        {
            // Creates a new OPCOSerializer on each call, for the OPCO type only.
            if ((type == typeof(Galrotro.Platform.OPCO)))
            {
                return new OPCOSerializer();
            }
            // Any other type, including a subclass of OPCO, yields null, so a caller must check
            // for null before using the result.
            return null;
        }
    }
}
