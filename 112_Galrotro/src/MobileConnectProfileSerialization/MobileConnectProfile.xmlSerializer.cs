namespace Galrotro.MobileConnectProfileSerialization {
    using System.Xml.Serialization;
    
    
    public partial class XmlSerializationReaderMobileConnectProfile : System.Xml.Serialization.XmlSerializationReader {
        
        protected override void InitIDs() {
            this.id150_ToolTipLocation = Reader.NameTable.Add(@"ToolTipLocation");
            this.id67_CurrentWlanUsageTime = Reader.NameTable.Add(@"CurrentWlanUsageTime");
            this.id216_VpnAutoDisconnect = Reader.NameTable.Add(@"VpnAutoDisconnect");
            this.id137_Bearer = Reader.NameTable.Add(@"Bearer");
            this.id55_Type = Reader.NameTable.Add(@"Type");
            this.id304_InteractiveUser = Reader.NameTable.Add(@"InteractiveUser");
            this.id197_CheckpointExec = Reader.NameTable.Add(@"CheckpointExec");
            this.id71_Prop = Reader.NameTable.Add(@"Prop");
            this.id96_Dur = Reader.NameTable.Add(@"Dur");
            this.id321_UseManualWINS = Reader.NameTable.Add(@"UseManualWINS");
            this.id315_SecondaryWINS = Reader.NameTable.Add(@"SecondaryWINS");
            this.id133_PromptWhenBusy = Reader.NameTable.Add(@"PromptWhenBusy");
            this.id94_Show = Reader.NameTable.Add(@"Show");
            this.id50_Id = Reader.NameTable.Add(@"Id");
            this.id134_ServiceModules = Reader.NameTable.Add(@"ServiceModules");
            this.id138_Visible = Reader.NameTable.Add(@"Visible");
            this.id131_PromptWhenWebSessions = Reader.NameTable.Add(@"PromptWhenWebSessions");
            this.id247_WlanDevices = Reader.NameTable.Add(@"WlanDevices");
            this.id277_LastIMSI = Reader.NameTable.Add(@"LastIMSI");
            this.id1_MobileConnectProfile = Reader.NameTable.Add(@"MobileConnectProfile");
            this.id136_ServiceModule = Reader.NameTable.Add(@"ServiceModule");
            this.id190_Proxy = Reader.NameTable.Add(@"Proxy");
            this.id121_PreventWhenBusy = Reader.NameTable.Add(@"PreventWhenBusy");
            this.id319_UseManualDNS = Reader.NameTable.Add(@"UseManualDNS");
            this.id283_EnableOnStart = Reader.NameTable.Add(@"EnableOnStart");
            this.id231_Image = Reader.NameTable.Add(@"Image");
            this.id156_HomeZone = Reader.NameTable.Add(@"HomeZone");
            this.id159_OptImageQuality = Reader.NameTable.Add(@"OptImageQuality");
            this.id242_Localisation = Reader.NameTable.Add(@"Localisation");
            this.id98_IMEI = Reader.NameTable.Add(@"IMEI");
            this.id280_DisableOnExit = Reader.NameTable.Add(@"DisableOnExit");
            this.id86_UsageCommon = Reader.NameTable.Add(@"UsageCommon");
            this.id196_CiscoExec = Reader.NameTable.Add(@"CiscoExec");
            this.id41_X = Reader.NameTable.Add(@"X");
            this.id42_Y = Reader.NameTable.Add(@"Y");
            this.id238_ActivateIn = Reader.NameTable.Add(@"ActivateIn");
            this.id274_WanDevices = Reader.NameTable.Add(@"WanDevices");
            this.id301_AutoConnectToVPN = Reader.NameTable.Add(@"AutoConnectToVPN");
            this.id237_UI = Reader.NameTable.Add(@"UI");
            this.id97_R = Reader.NameTable.Add(@"R");
            this.id88_T = Reader.NameTable.Add(@"T");
            this.id132_PromptWhenVpn = Reader.NameTable.Add(@"PromptWhenVpn");
            this.id117_SwitchingBehaviourDef = Reader.NameTable.Add(@"SwitchingBehaviourDef");
            this.id78_UseData = Reader.NameTable.Add(@"UseData");
            this.id309_ClientMsNet = Reader.NameTable.Add(@"ClientMsNet");
            this.id44_Handling = Reader.NameTable.Add(@"Handling");
            this.id57_Handled = Reader.NameTable.Add(@"Handled");
            this.id205_UseOtherVPN = Reader.NameTable.Add(@"UseOtherVPN");
            this.id306_DnsSuffix = Reader.NameTable.Add(@"DnsSuffix");
            this.id244_BuildVersion = Reader.NameTable.Add(@"BuildVersion");
            this.id3_ConnectionData = Reader.NameTable.Add(@"ConnectionData");
            this.id215_SonicWallAventailVpnName = Reader.NameTable.Add(@"SonicWallAventailVpnName");
            this.id127_StepDownPeriod = Reader.NameTable.Add(@"StepDownPeriod");
            this.id105_Path = Reader.NameTable.Add(@"Path");
            this.id143_Start = Reader.NameTable.Add(@"Start");
            this.id89_ST = Reader.NameTable.Add(@"ST");
            this.id246_VersionInfo = Reader.NameTable.Add(@"VersionInfo");
            this.id236_StartMode = Reader.NameTable.Add(@"StartMode");
            this.id146_ExitWhenDeviceUnplugged = Reader.NameTable.Add(@"ExitWhenDeviceUnplugged");
            this.id282_FirmwareVersion = Reader.NameTable.Add(@"FirmwareVersion");
            this.id49_DetectedConflict = Reader.NameTable.Add(@"DetectedConflict");
            this.id147_ToolbarVisible = Reader.NameTable.Add(@"ToolbarVisible");
            this.id241_Loc = Reader.NameTable.Add(@"Loc");
            this.id34_PrimaryScreenWidth = Reader.NameTable.Add(@"PrimaryScreenWidth");
            this.id129_HasSpecialModeChange = Reader.NameTable.Add(@"HasSpecialModeChange");
            this.id214_NortelVpnName = Reader.NameTable.Add(@"NortelVpnName");
            this.id300_Account = Reader.NameTable.Add(@"Account");
            this.id233_Plugin = Reader.NameTable.Add(@"Plugin");
            this.id260_LanProfiles = Reader.NameTable.Add(@"LanProfiles");
            this.id56_ConflictDef = Reader.NameTable.Add(@"ConflictDef");
            this.id243_Lang = Reader.NameTable.Add(@"Lang");
            this.id226_Removeable = Reader.NameTable.Add(@"Removeable");
            this.id223_Once = Reader.NameTable.Add(@"Once");
            this.id189_ManualProxy = Reader.NameTable.Add(@"ManualProxy");
            this.id181_AskBeforeSwitchingAbcBehaviour = Reader.NameTable.Add(@"AskBeforeSwitchingAbcBehaviour");
            this.id114_Latency = Reader.NameTable.Add(@"Latency");
            this.id265_Modified = Reader.NameTable.Add(@"Modified");
            this.id210_FortinetVpnName = Reader.NameTable.Add(@"FortinetVpnName");
            this.id30_WindowsSettings = Reader.NameTable.Add(@"WindowsSettings");
            this.id175_ShowSuspendModeNotification = Reader.NameTable.Add(@"ShowSuspendModeNotification");
            this.id85_MB = Reader.NameTable.Add(@"MB");
            this.id59_Wan = Reader.NameTable.Add(@"Wan");
            this.id52_ConflictsDef = Reader.NameTable.Add(@"ConflictsDef");
            this.id303_InteractivePass = Reader.NameTable.Add(@"InteractivePass");
            this.id43_ConflictingApps = Reader.NameTable.Add(@"ConflictingApps");
            this.id70_Default = Reader.NameTable.Add(@"Default");
            this.id68_Properties = Reader.NameTable.Add(@"Properties");
            this.id207_UseFortinetVPN = Reader.NameTable.Add(@"UseFortinetVPN");
            this.id267_Sim = Reader.NameTable.Add(@"Sim");
            this.id21_WlanSettings = Reader.NameTable.Add(@"WlanSettings");
            this.id91_Up = Reader.NameTable.Add(@"Up");
            this.id288_PinCode = Reader.NameTable.Add(@"PinCode");
            this.id108_AbcDef = Reader.NameTable.Add(@"AbcDef");
            this.id203_UseNortelVPN = Reader.NameTable.Add(@"UseNortelVPN");
            this.id275_WanDevice = Reader.NameTable.Add(@"WanDevice");
            this.id40_Location = Reader.NameTable.Add(@"Location");
            this.id251_Preferred = Reader.NameTable.Add(@"Preferred");
            this.id100_Op = Reader.NameTable.Add(@"Op");
            this.id322_UseWebSession = Reader.NameTable.Add(@"UseWebSession");
            this.id209_CheckpointVpnName = Reader.NameTable.Add(@"CheckpointVpnName");
            this.id80_WarnBefore = Reader.NameTable.Add(@"WarnBefore");
            this.id287_Model = Reader.NameTable.Add(@"Model");
            this.id193_Script = Reader.NameTable.Add(@"Script");
            this.id13_Notification = Reader.NameTable.Add(@"Notification");
            this.id51_Deactivate = Reader.NameTable.Add(@"Deactivate");
            this.id252_Authentication = Reader.NameTable.Add(@"Authentication");
            this.id314_SecondaryDNS = Reader.NameTable.Add(@"SecondaryDNS");
            this.id62_WLAN = Reader.NameTable.Add(@"WLAN");
            this.id289_Pin2Code = Reader.NameTable.Add(@"Pin2Code");
            this.id118_PreventWhenRoaming = Reader.NameTable.Add(@"PreventWhenRoaming");
            this.id123_SwitchingMode = Reader.NameTable.Add(@"SwitchingMode");
            this.id168_AskBeforeSwitchingConnection = Reader.NameTable.Add(@"AskBeforeSwitchingConnection");
            this.id54_Wizard = Reader.NameTable.Add(@"Wizard");
            this.id83_TH = Reader.NameTable.Add(@"TH");
            this.id271_HomeOpId = Reader.NameTable.Add(@"HomeOpId");
            this.id90_Dn = Reader.NameTable.Add(@"Dn");
            this.id163_Applets = Reader.NameTable.Add(@"Applets");
            this.id149_StartupWindow = Reader.NameTable.Add(@"StartupWindow");
            this.id195_VpnParam = Reader.NameTable.Add(@"VpnParam");
            this.id154_ModuleSequence = Reader.NameTable.Add(@"ModuleSequence");
            this.id113_AnchorPointDef = Reader.NameTable.Add(@"AnchorPointDef");
            this.id199_UseCiscoVPN = Reader.NameTable.Add(@"UseCiscoVPN");
            this.id124_OnButtonSwitchingMode = Reader.NameTable.Add(@"OnButtonSwitchingMode");
            this.id101_Acc = Reader.NameTable.Add(@"Acc");
            this.id307_NetBios = Reader.NameTable.Add(@"NetBios");
            this.id279_Connectivity = Reader.NameTable.Add(@"Connectivity");
            this.id27_State = Reader.NameTable.Add(@"State");
            this.id61_WWAN = Reader.NameTable.Add(@"WWAN");
            this.id219_QualaliaProgram = Reader.NameTable.Add(@"QualaliaProgram");
            this.id145_StartWhenDevicePluggedIn = Reader.NameTable.Add(@"StartWhenDevicePluggedIn");
            this.id292_SuppConnPrefs = Reader.NameTable.Add(@"SuppConnPrefs");
            this.id120_PreventWhenVpn = Reader.NameTable.Add(@"PreventWhenVpn");
            this.id290_PreferredConnection = Reader.NameTable.Add(@"PreferredConnection");
            this.id151_ForceGuiVisible = Reader.NameTable.Add(@"ForceGuiVisible");
            this.id140_Index = Reader.NameTable.Add(@"Index");
            this.id249_WlanProfile = Reader.NameTable.Add(@"WlanProfile");
            this.id2_Item = Reader.NameTable.Add(@"");
            this.id46_Conflicts = Reader.NameTable.Add(@"Conflicts");
            this.id81_WarnWhen = Reader.NameTable.Add(@"WarnWhen");
            this.id8_BuildVersionInfo = Reader.NameTable.Add(@"BuildVersionInfo");
            this.id84_HH = Reader.NameTable.Add(@"HH");
            this.id60_Wlan = Reader.NameTable.Add(@"Wlan");
            this.id245_CreationDate = Reader.NameTable.Add(@"CreationDate");
            this.id47_DetectedConflicts = Reader.NameTable.Add(@"DetectedConflicts");
            this.id161_Images = Reader.NameTable.Add(@"Images");
            this.id153_CurrentAccount = Reader.NameTable.Add(@"CurrentAccount");
            this.id256_ServerCertificate = Reader.NameTable.Add(@"ServerCertificate");
            this.id211_CiscoAnyConnectVpnName = Reader.NameTable.Add(@"CiscoAnyConnectVpnName");
            this.id234_NotExist = Reader.NameTable.Add(@"NotExist");
            this.id36_FormSize = Reader.NameTable.Add(@"FormSize");
            this.id204_UseSonicWallAventailVPN = Reader.NameTable.Add(@"UseSonicWallAventailVPN");
            this.id33_PrimaryScreenHeight = Reader.NameTable.Add(@"PrimaryScreenHeight");
            this.id11_UpdateMobileConnect = Reader.NameTable.Add(@"UpdateMobileConnect");
            this.id130_PromptWhenRoaming = Reader.NameTable.Add(@"PromptWhenRoaming");
            this.id14_OptimizeMobileConnect = Reader.NameTable.Add(@"OptimizeMobileConnect");
            this.id32_Size = Reader.NameTable.Add(@"Size");
            this.id23_CA = Reader.NameTable.Add(@"CA");
            this.id128_AutoDisconnectManual = Reader.NameTable.Add(@"AutoDisconnectManual");
            this.id63_ShowWlanUsage = Reader.NameTable.Add(@"ShowWlanUsage");
            this.id200_UseCiscoAnyConnectVPN = Reader.NameTable.Add(@"UseCiscoAnyConnectVPN");
            this.id208_MsVpnName = Reader.NameTable.Add(@"MsVpnName");
            this.id73_Key = Reader.NameTable.Add(@"Key");
            this.id184_Updates = Reader.NameTable.Add(@"Updates");
            this.id266_Changed = Reader.NameTable.Add(@"Changed");
            this.id135_Module = Reader.NameTable.Add(@"Module");
            this.id58_Usage = Reader.NameTable.Add(@"Usage");
            this.id174_ShowUltraCardNotification = Reader.NameTable.Add(@"ShowUltraCardNotification");
            this.id220_Reminder = Reader.NameTable.Add(@"Reminder");
            this.id221_Minimize = Reader.NameTable.Add(@"Minimize");
            this.id48_Conflict = Reader.NameTable.Add(@"Conflict");
            this.id144_Exit = Reader.NameTable.Add(@"Exit");
            this.id92_ReVo = Reader.NameTable.Add(@"ReVo");
            this.id45_Apps = Reader.NameTable.Add(@"Apps");
            this.id250_AutoVPN = Reader.NameTable.Add(@"AutoVPN");
            this.id29_RegistrationDate = Reader.NameTable.Add(@"RegistrationDate");
            this.id225_Editable = Reader.NameTable.Add(@"Editable");
            this.id206_UseCheckpointVPN = Reader.NameTable.Add(@"UseCheckpointVPN");
            this.id155_ServiceType = Reader.NameTable.Add(@"ServiceType");
            this.id164_Animation = Reader.NameTable.Add(@"Animation");
            this.id201_UseF5NetworksVPN = Reader.NameTable.Add(@"UseF5NetworksVPN");
            this.id187_LastUpdateDate = Reader.NameTable.Add(@"LastUpdateDate");
            this.id10_VPN = Reader.NameTable.Add(@"VPN");
            this.id239_EventID = Reader.NameTable.Add(@"EventID");
            this.id99_IMSI = Reader.NameTable.Add(@"IMSI");
            this.id72_GenericProperty = Reader.NameTable.Add(@"GenericProperty");
            this.id286_Manufacturer = Reader.NameTable.Add(@"Manufacturer");
            this.id64_CurrentalvoZoUsageVolume = Reader.NameTable.Add(@"CurrentalvoZoUsageVolume");
            this.id323_PreferenceId = Reader.NameTable.Add(@"PreferenceId");
            this.id297_APN = Reader.NameTable.Add(@"APN");
            this.id302_ConnectionBehaviour = Reader.NameTable.Add(@"ConnectionBehaviour");
            this.id31_Windows = Reader.NameTable.Add(@"Windows");
            this.id69_GenericProperties = Reader.NameTable.Add(@"GenericProperties");
            this.id112_CorporateAnchorPoint = Reader.NameTable.Add(@"CorporateAnchorPoint");
            this.id12_Locks = Reader.NameTable.Add(@"Locks");
            this.id5_Sims = Reader.NameTable.Add(@"Sims");
            this.id170_AskBeforeConnectRoaming = Reader.NameTable.Add(@"AskBeforeConnectRoaming");
            this.id273_SubscriptionTested = Reader.NameTable.Add(@"SubscriptionTested");
            this.id222_InToolbar = Reader.NameTable.Add(@"InToolbar");
            this.id291_SavePin = Reader.NameTable.Add(@"SavePin");
            this.id39_Height = Reader.NameTable.Add(@"Height");
            this.id116_Server = Reader.NameTable.Add(@"Server");
            this.id125_RememberOnButtonMode = Reader.NameTable.Add(@"RememberOnButtonMode");
            this.id188_VpnDef = Reader.NameTable.Add(@"VpnDef");
            this.id142_GuiSettings = Reader.NameTable.Add(@"GuiSettings");
            this.id317_SortOrder = Reader.NameTable.Add(@"SortOrder");
            this.id254_WISPrData = Reader.NameTable.Add(@"WISPrData");
            this.id139_Enabled = Reader.NameTable.Add(@"Enabled");
            this.id109_SubscriptionPlmn = Reader.NameTable.Add(@"SubscriptionPlmn");
            this.id28_SubmissionDate = Reader.NameTable.Add(@"SubmissionDate");
            this.id19_SwitchingBehaviour = Reader.NameTable.Add(@"SwitchingBehaviour");
            this.id162_Audio = Reader.NameTable.Add(@"Audio");
            this.id65_CurrentWlanUsageVolume = Reader.NameTable.Add(@"CurrentWlanUsageVolume");
            this.id305_IpAddress = Reader.NameTable.Add(@"IpAddress");
            this.id299_User = Reader.NameTable.Add(@"User");
            this.id261_DefaultAutoVPN = Reader.NameTable.Add(@"DefaultAutoVPN");
            this.id53_Mode = Reader.NameTable.Add(@"Mode");
            this.id228_Param = Reader.NameTable.Add(@"Param");
            this.id182_Item = Reader.NameTable.Add(@"ShowDisconnectingAutomaticWiFiBehaviour");
            this.id95_Err = Reader.NameTable.Add(@"Err");
            this.id82_StartDay = Reader.NameTable.Add(@"StartDay");
            this.id217_VpnShortcut = Reader.NameTable.Add(@"VpnShortcut");
            this.id77_Time = Reader.NameTable.Add(@"Time");
            this.id318_UseAuthentication = Reader.NameTable.Add(@"UseAuthentication");
            this.id316_Security = Reader.NameTable.Add(@"Security");
            this.id158_OptimisationProfile = Reader.NameTable.Add(@"OptimisationProfile");
            this.id270_MarketSegment = Reader.NameTable.Add(@"MarketSegment");
            this.id20_ABC = Reader.NameTable.Add(@"ABC");
            this.id313_RequestAuthentDetails = Reader.NameTable.Add(@"RequestAuthentDetails");
            this.id255_Login = Reader.NameTable.Add(@"Login");
            this.id310_PrimaryDNS = Reader.NameTable.Add(@"PrimaryDNS");
            this.id7_WLANs = Reader.NameTable.Add(@"WLANs");
            this.id218_QualaliaPrograms = Reader.NameTable.Add(@"QualaliaPrograms");
            this.id186_LastAccessDate = Reader.NameTable.Add(@"LastAccessDate");
            this.id157_AlertsLastOpenedTimestamp = Reader.NameTable.Add(@"AlertsLastOpenedTimestamp");
            this.id276_IsDefault = Reader.NameTable.Add(@"IsDefault");
            this.id257_ServerCertificateData = Reader.NameTable.Add(@"ServerCertificateData");
            this.id268_SimCard = Reader.NameTable.Add(@"SimCard");
            this.id171_Item = Reader.NameTable.Add(@"AskBeforeShowingUsageDisclaimer");
            this.id6_LANs = Reader.NameTable.Add(@"LANs");
            this.id141_Expanded = Reader.NameTable.Add(@"Expanded");
            this.id22_UsageData = Reader.NameTable.Add(@"UsageData");
            this.id76_Data = Reader.NameTable.Add(@"Data");
            this.id293_IsNdis62 = Reader.NameTable.Add(@"IsNdis62");
            this.id167_AskBeforeClosingConnection = Reader.NameTable.Add(@"AskBeforeClosingConnection");
            this.id263_Profile = Reader.NameTable.Add(@"Profile");
            this.id240_Localisations = Reader.NameTable.Add(@"Localisations");
            this.id202_UseNcpVPN = Reader.NameTable.Add(@"UseNcpVPN");
            this.id16_NonAbc = Reader.NameTable.Add(@"NonAbc");
            this.id194_NoProxyWhenNoVPN = Reader.NameTable.Add(@"NoProxyWhenNoVPN");
            this.id269_IccId = Reader.NameTable.Add(@"IccId");
            this.id253_WISPr = Reader.NameTable.Add(@"WISPr");
            this.id24_WindowsLocs = Reader.NameTable.Add(@"WindowsLocs");
            this.id191_Port = Reader.NameTable.Add(@"Port");
            this.id296_ConnectionPreference = Reader.NameTable.Add(@"ConnectionPreference");
            this.id294_ConnectionPreferences = Reader.NameTable.Add(@"ConnectionPreferences");
            this.id173_ShowHomeZoneNotification = Reader.NameTable.Add(@"ShowHomeZoneNotification");
            this.id26_RegistrationDef = Reader.NameTable.Add(@"RegistrationDef");
            this.id126_SuspendMethod = Reader.NameTable.Add(@"SuspendMethod");
            this.id224_I = Reader.NameTable.Add(@"I");
            this.id106_MS = Reader.NameTable.Add(@"MS");
            this.id179_WlanNotPresent = Reader.NameTable.Add(@"WlanNotPresent");
            this.id9_UserButtons = Reader.NameTable.Add(@"UserButtons");
            this.id185_Update = Reader.NameTable.Add(@"Update");
            this.id259_PublicKey = Reader.NameTable.Add(@"PublicKey");
            this.id110_Subscribed = Reader.NameTable.Add(@"Subscribed");
            this.id166_AskDisconnectUnnecessary = Reader.NameTable.Add(@"AskDisconnectUnnecessary");
            this.id227_IsOPCO = Reader.NameTable.Add(@"IsOPCO");
            this.id176_ShowLandingPageAfterConnect = Reader.NameTable.Add(@"ShowLandingPageAfterConnect");
            this.id35_NumberOfScreens = Reader.NameTable.Add(@"NumberOfScreens");
            this.id169_Item = Reader.NameTable.Add(@"AskBeforeExitingMobileConnection");
            this.id258_Fingerprint = Reader.NameTable.Add(@"Fingerprint");
            this.id177_Item = Reader.NameTable.Add(@"ShowLandingPageAfterConnectVisible");
            this.id38_Width = Reader.NameTable.Add(@"Width");
            this.id103_MSC = Reader.NameTable.Add(@"MSC");
            this.id212_F5NetworksVpnName = Reader.NameTable.Add(@"F5NetworksVpnName");
            this.id320_UseManualIpAddress = Reader.NameTable.Add(@"UseManualIpAddress");
            this.id235_QualaliaPlugin = Reader.NameTable.Add(@"QualaliaPlugin");
            this.id87_UsageMobile = Reader.NameTable.Add(@"UsageMobile");
            this.id119_PreventWhenWebSessions = Reader.NameTable.Add(@"PreventWhenWebSessions");
            this.id295_IdCounter = Reader.NameTable.Add(@"IdCounter");
            this.id17_National = Reader.NameTable.Add(@"National");
            this.id75_UsageLimit = Reader.NameTable.Add(@"UsageLimit");
            this.id178_Item = Reader.NameTable.Add(@"ShowLandingPageAfterConnectWebpage");
            this.id298_Pass = Reader.NameTable.Add(@"Pass");
            this.id213_NcpVpnName = Reader.NameTable.Add(@"NcpVpnName");
            this.id66_CurrentalvoZoUsageTime = Reader.NameTable.Add(@"CurrentalvoZoUsageTime");
            this.id165_Notifications = Reader.NameTable.Add(@"Notifications");
            this.id15_Gui = Reader.NameTable.Add(@"Gui");
            this.id107_Other = Reader.NameTable.Add(@"Other");
            this.id172_NotificationBehaviour = Reader.NameTable.Add(@"NotificationBehaviour");
            this.id104_Par = Reader.NameTable.Add(@"Par");
            this.id264_SimCards = Reader.NameTable.Add(@"SimCards");
            this.id262_LanProfile = Reader.NameTable.Add(@"LanProfile");
            this.id74_Val = Reader.NameTable.Add(@"Val");
            this.id111_InCorporateScenario = Reader.NameTable.Add(@"InCorporateScenario");
            this.id284_HardwareID = Reader.NameTable.Add(@"HardwareID");
            this.id148_ShowWelcomeScreen = Reader.NameTable.Add(@"ShowWelcomeScreen");
            this.id93_ReDu = Reader.NameTable.Add(@"ReDu");
            this.id192_Bypass = Reader.NameTable.Add(@"Bypass");
            this.id25_Registration = Reader.NameTable.Add(@"Registration");
            this.id278_ComPort = Reader.NameTable.Add(@"ComPort");
            this.id152_LastActiveControlIndex = Reader.NameTable.Add(@"LastActiveControlIndex");
            this.id232_Locs = Reader.NameTable.Add(@"Locs");
            this.id198_UseMsVPN = Reader.NameTable.Add(@"UseMsVPN");
            this.id311_PrimaryWINS = Reader.NameTable.Add(@"PrimaryWINS");
            this.id79_Prevent = Reader.NameTable.Add(@"Prevent");
            this.id230_Tooltip = Reader.NameTable.Add(@"Tooltip");
            this.id281_DriverVersion = Reader.NameTable.Add(@"DriverVersion");
            this.id115_ResponsePattern = Reader.NameTable.Add(@"ResponsePattern");
            this.id308_FilePrinterShare = Reader.NameTable.Add(@"FilePrinterShare");
            this.id160_Video = Reader.NameTable.Add(@"Video");
            this.id229_Text = Reader.NameTable.Add(@"Text");
            this.id102_WlanData = Reader.NameTable.Add(@"WlanData");
            this.id183_LockSettings = Reader.NameTable.Add(@"LockSettings");
            this.id272_OwnNumber = Reader.NameTable.Add(@"OwnNumber");
            this.id248_WlanDevice = Reader.NameTable.Add(@"WlanDevice");
            this.id285_KeepDisabled = Reader.NameTable.Add(@"KeepDisabled");
            this.id122_PreventWhenNew = Reader.NameTable.Add(@"PreventWhenNew");
            this.id180_WAUWarning = Reader.NameTable.Add(@"WAUWarning");
            this.id4_Wans = Reader.NameTable.Add(@"Wans");
            this.id18_International = Reader.NameTable.Add(@"International");
            this.id312_RememberPassword = Reader.NameTable.Add(@"RememberPassword");
            this.id37_Name = Reader.NameTable.Add(@"Name");
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.3053")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public abstract class XmlSerializer1 : System.Xml.Serialization.XmlSerializer {
        
        protected override System.Xml.Serialization.XmlSerializationReader CreateReader() {
            return new Galrotro.MobileConnectProfileSerialization.XmlSerializationReaderMobileConnectProfile();
        }
        
        protected override System.Xml.Serialization.XmlSerializationWriter CreateWriter() {
            return new Galrotro.MobileConnectProfileSerialization.XmlSerializationWriterMobileConnectProfile();
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.3053")]
    public sealed class MobileConnectProfileSerializer : XmlSerializer1 {
        
        public override System.Boolean CanDeserialize(System.Xml.XmlReader xmlReader) {
            return xmlReader.IsStartElement(@"MobileConnectProfile", @"");
        }
        
        protected override void Serialize(System.Object objectToSerialize, System.Xml.Serialization.XmlSerializationWriter writer) {
            ((XmlSerializationWriterMobileConnectProfile)(writer)).Write83_MobileConnectProfile(objectToSerialize);
        }
        
        protected override System.Object Deserialize(System.Xml.Serialization.XmlSerializationReader reader) {
            return ((XmlSerializationReaderMobileConnectProfile)(reader)).Read83_MobileConnectProfile();
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.3053")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class XmlSerializerContract : System.Xml.Serialization.XmlSerializerImplementation {
        
        private System.Collections.Hashtable readMethods;
        
        private System.Collections.Hashtable writeMethods;
        
        private System.Collections.Hashtable typedSerializers;
        
        public override System.Xml.Serialization.XmlSerializationReader Reader {
            get {
                return new Galrotro.MobileConnectProfileSerialization.XmlSerializationReaderMobileConnectProfile();
            }
        }
        
        public override System.Xml.Serialization.XmlSerializationWriter Writer {
            get {
                return new Galrotro.MobileConnectProfileSerialization.XmlSerializationWriterMobileConnectProfile();
            }
        }
        
        public override System.Collections.Hashtable ReadMethods {
            get {
                if ((this.readMethods == null)) {
                    System.Collections.Hashtable _tmp = new System.Collections.Hashtable();
                    _tmp["Galrotro.Data.MobileConnectProfile::"] = @"Read83_MobileConnectProfile";
                    if ((readMethods == null)) {
                        readMethods = _tmp;
                    }
                }
                return this.readMethods;
            }
        }
        
        public override System.Collections.Hashtable WriteMethods {
            get {
                if ((this.writeMethods == null)) {
                    System.Collections.Hashtable _tmp = new System.Collections.Hashtable();
                    _tmp["Galrotro.Data.MobileConnectProfile::"] = @"Write83_MobileConnectProfile";
                    if ((writeMethods == null)) {
                        writeMethods = _tmp;
                    }
                }
                return this.writeMethods;
            }
        }
        
        public override System.Collections.Hashtable TypedSerializers {
            get {
                if ((this.typedSerializers == null)) {
                    System.Collections.Hashtable _tmp = new System.Collections.Hashtable();
                    _tmp.Add("Galrotro.Data.MobileConnectProfile::", new MobileConnectProfileSerializer());
                    if ((typedSerializers == null)) {
                        typedSerializers = _tmp;
                    }
                }
                return this.typedSerializers;
            }
        }
        
        public override System.Boolean CanSerialize(System.Type type) {
            if ((type == typeof(Galrotro.Data.MobileConnectProfile))) {
                return true;
            }
            return false;
        }
        
        public override System.Xml.Serialization.XmlSerializer GetSerializer(System.Type type) {
            if ((type == typeof(Galrotro.Data.MobileConnectProfile))) {
                return new MobileConnectProfileSerializer();
            }
            return null;
        }
    }
}
