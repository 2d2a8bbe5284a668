namespace Galrotro.OPCOSerialization {
    using System.Xml.Serialization;
    using System.Xml;
    using System.Collections.Generic;

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("sgen", "2.0.50727.4927")]
    public partial class XmlSerializationReaderOPCO : System.Xml.Serialization.XmlSerializationReader {
        
        private  System.Collections.Hashtable _PreferredWanConnectionValues;
        
        private  System.Collections.Hashtable _ToolTipLocationValues;
        
        private  System.Collections.Hashtable _ShortcutDestinationValues;
        
        private  System.Collections.Hashtable _SecurityValues;
        
        private  string id203_Phone;
        
        private  string id257_ToolTipLocation;
        
        private  string id278_Optimisation;
        
        private  string id242_TcpSettings;
        
        private  string id112_Bearer;
        
        private  string id73_Type;
        
        private  string id343_Opco;
        
        private  string id263_View;
        
        private  string id280_IP;
        
        private  string id333_SavePIN;
        
        private  string id200_Cell;
        
        private  string id235_ReportingEnabled;
        
        private  string id250_Start;
        
        private  string id11_Balance;
        
        private  string id83_WsInput;
        
        private  string id180_PromptWhenBusy;
        
        private  string id53_Show;
        
        private  string id236_AskMarketSegment;
        
        private  string id89_DialUpConnections;
        
        private  string id109_ServiceModules;
        
        private  string id113_Visible;
        
        private  string id178_PromptWhenWebSessions;
        
        private  string id279_Use;
        
        private  string id56_Text;
        
        private  string id44_Action;
        
        private  string id42_InUssdDef;
        
        private  string id168_PreventWhenBusy;
        
        private  string id232_SetupSettings;
        
        private  string id218_Image;
        
        private  string id49_Url;
        
        private  string id72_Timeout;
        
        private  string id229_Localisation;
        
        private  string id80_TargetNamespace;
        
        private  string id154_SubscriptionDef;
        
        private  string id117_WWanOpenBrowserUrl;
        
        private  string id23_Voucher;
        
        private  string id50_UrlDef;
        
        private  string id92_UltraCardDef;
        
        private  string id68_InBox;
        
        private  string id157_LicencePattern;
        
        private  string id294_HSPAPLUS;
        
        private  string id61_ActivateIn;
        
        private  string id288_EDGE;
        
        private  string id334_PowerOn;
        
        private  string id60_UI;
        
        private  string id144_Wlan2WwanBandwidth;
        
        private  string id116_AlwaysBestConnectedDef;
        
        private  string id10_UsageView;
        
        private  string id164_SwitchingBehaviourDef;
        
        private  string id273_UseData;
        
        private  string id213_I;
        
        private  string id167_PreventWhenVpn;
        
        private  string id133_LogoffTimeout;
        
        private  string id70_Class;
        
        private  string id312_Plmn;
        
        private  string id5_Features;
        
        private  string id45_EventID;
        
        private  string id90_DialUpConnection;
        
        private  string id297_Contract;
        
        private  string id19_SmsData;
        
        private  string id146_MainServer;
        
        private  string id62_Path;
        
        private  string id140_ResponsePattern;
        
        private  string id351_VersionInfo;
        
        private  string id26_OwnNumber;
        
        private  string id65_OutSMSDef;
        
        private  string id252_StartWhenDevicePluggedIn;
        
        private  string id303_ApplicationShortName;
        
        private  string id326_WINS;
        
        private  string id188_ServerCertificateData;
        
        private  string id237_AskTcpSettings;
        
        private  string id254_ToolbarVisible;
        
        private  string id228_Loc;
        
        private  string id51_URL;
        
        private  string id71_OwnNumberDef;
        
        private  string id286_GSM;
        
        private  string id46_Plugin;
        
        private  string id335_NetworkSearchTimeout;
        
        private  string id74_OutUssd;
        
        private  string id215_Removeable;
        
        private  string id212_Once;
        
        private  string id330_Feature;
        
        private  string id139_Latency;
        
        private  string id317_Apn;
        
        private  string id265_Source;
        
        private  string id85_WsParam;
        
        private  string id226_Val;
        
        private  string id202_SimActivationCheck;
        
        private  string id184_FileName;
        
        private  string id197_Reporting;
        
        private  string id192_UserOnOff;
        
        private  string id162_PreferredWlan;
        
        private  string id329_Network;
        
        private  string id130_KeepAlive;
        
        private  string id239_InstallationPath;
        
        private  string id151_AnchorPoint1;
        
        private  string id24_UltraCard;
        
        private  string id119_PrefWlans;
        
        private  string id194_NotificationTime;
        
        private  string id81_Protocol;
        
        private  string id174_StepDownPeriod;
        
        private  string id298_Prepay;
        
        private  string id243_Optimize;
        
        private  string id314_Op;
        
        private  string id337_DisableCA;
        
        private  string id275_WarnBefore;
        
        private  string id321_DNS2;
        
        private  string id307_Destination;
        
        private  string id268_WarnDisplay;
        
        private  string id331_ABC;
        
        private  string id183_Authentication;
        
        private  string id319_Pass;
        
        private  string id223_Prop;
        
        private  string id98_VoucherDef;
        
        private  string id269_WLAN;
        
        private  string id86_Value;
        
        private  string id165_PreventWhenRoaming;
        
        private  string id170_SwitchingMode;
        
        private  string id6_APNs;
        
        private  string id27_SpecialSMS;
        
        private  string id67_InSMSDef;
        
        private  string id129_Arbitrary;
        
        private  string id21_AlwaysBestConnected;
        
        private  string id245_GlobalMaxTcpWindowSize;
        
        private  string id241_DesktopShortcutForSMS;
        
        private  string id69_Notification;
        
        private  string id299_Service;
        
        private  string id325_IpAddress;
        
        private  string id138_AnchorPointDef;
        
        private  string id171_OnButtonSwitchingMode;
        
        private  string id191_HomeZoneSettings;
        
        private  string id258_DialNumber;
        
        private  string id33_Feedback;
        
        private  string id105_PassPattern;
        
        private  string id160_WWAN;
        
        private  string id30_CommonRegistrationDef;
        
        private  string id207_QualaliaProgram;
        
        private  string id40_ReportError;
        
        private  string id107_PassMaxLen;
        
        private  string id195_MessageValidity;
        
        private  string id240_DesktopShortcutForMISALIA;
        
        private  string id152_AnchorPoint2;
        
        private  string id108_ShowOriginal;
        
        private  string id114_Index;
        
        private  string id2_Item;
        
        private  string id79_WsCallDef;
        
        private  string id342_CCMNC;
        
        private  string id118_WLanOpenBrowserUrl;
        
        private  string id3_BuildVersionInfo;
        
        private  string id153_Modules;
        
        private  string id64_SpecialSMSDef;
        
        private  string id300_MarketSegment;
        
        private  string id16_OpcoPlugins;
        
        private  string id156_ResultPattern;
        
        private  string id155_Check;
        
        private  string id17_SimActivation;
        
        private  string id220_NotExist;
        
        private  string id246_Tcp1323Opts;
        
        private  string id91_Login;
        
        private  string id344_Country;
        
        private  string id177_PromptWhenRoaming;
        
        private  string id293_HSUPA;
        
        private  string id14_Setup;
        
        private  string id306_Shortcut;
        
        private  string id182_SSID;
        
        private  string id175_AutoDisconnectManual;
        
        private  string id230_Lang;
        
        private  string id149_BackupServerFile;
        
        private  string id75_InUssd;
        
        private  string id150_RoamingSpecificDef;
        
        private  string id110_Module;
        
        private  string id28_SpecialUssd;
        
        private  string id181_PreferredWlans;
        
        private  string id305_NetworkName;
        
        private  string id277_StartDay;
        
        private  string id290_LTEOrG3;
        
        private  string id285_G3;
        
        private  string id264_ShowWlan;
        
        private  string id198_PrivacyDenied;
        
        private  string id302_ApplicationName;
        
        private  string id66_OutBox;
        
        private  string id323_AutoVPN;
        
        private  string id36_Outgoing;
        
        private  string id125_QoS;
        
        private  string id163_OtherWlan;
        
        private  string id320_DNS;
        
        private  string id15_OpcoButtons;
        
        private  string id249_MiscData;
        
        private  string id304_Advertisement;
        
        private  string id247_TcpMaxConnectRetransmissions;
        
        private  string id328_Security;
        
        private  string id276_WarnWhen;
        
        private  string id131_CredentialsTimeout;
        
        private  string id345_PhonePrefix;
        
        private  string id309_SwitchMarketSegment;
        
        private  string id145_SuccessTimeout;
        
        private  string id332_VPN;
        
        private  string id204_Email;
        
        private  string id234_AskReports;
        
        private  string id142_QosDef;
        
        private  string id224_GenericProperty;
        
        private  string id289_LTE;
        
        private  string id270_Limit;
        
        private  string id283_Abc;
        
        private  string id201_APN;
        
        private  string id295_LAN;
        
        private  string id132_PollingTimeout;
        
        private  string id221_GenericProperties;
        
        private  string id134_FailureTimeout;
        
        private  string id122_Subscription;
        
        private  string id308_Apns;
        
        private  string id348_RcvrOpcos;
        
        private  string id211_InToolbar;
        
        private  string id141_Server;
        
        private  string id172_RememberOnButtonMode;
        
        private  string id47_MsgBox;
        
        private  string id100_MinLen;
        
        private  string id54_Icon;
        
        private  string id93_Activate;
        
        private  string id84_WsOutput;
        
        private  string id281_Port;
        
        private  string id176_HasSpecialModeChange;
        
        private  string id256_StartupWindow;
        
        private  string id88_DefaultLoginSuffix;
        
        private  string id120_SwitchingBehaviour;
        
        private  string id186_WISPrData;
        
        private  string id34_SpecialUssdDef;
        
        private  string id126_Wispr;
        
        private  string id136_LogoffUrl;
        
        private  string id322_User;
        
        private  string id291_HSPA;
        
        private  string id209_Mode;
        
        private  string id271_Data;
        
        private  string id63_Param;
        
        private  string id251_Exit;
        
        private  string id82_MethodName;
        
        private  string id87_DialUpDef;
        
        private  string id244_TcpWindowSize;
        
        private  string id272_Time;
        
        private  string id147_BackupServer;
        
        private  string id43_OKPattern;
        
        private  string id8_DisplayNames;
        
        private  string id143_Wwan2WlanBandwidth;
        
        private  string id210_Minimize;
        
        private  string id102_Command;
        
        private  string id4_OpcoData;
        
        private  string id193_SMS;
        
        private  string id158_AutoVpnDef;
        
        private  string id267_Limits;
        
        private  string id253_ExitWhenDeviceUnplugged;
        
        private  string id106_PassMinLen;
        
        private  string id22_NonAbcModules;
        
        private  string id347_DisplayLocalNumber;
        
        private  string id115_Expanded;
        
        private  string id13_Tcp;
        
        private  string id31_Enabled;
        
        private  string id59_StartMode;
        
        private  string id316_Account;
        
        private  string id227_Localisations;
        
        private  string id206_QualaliaPrograms;
        
        private  string id148_MainServerFile;
        
        private  string id284_GPRS;
        
        private  string id37_OutUssdDef;
        
        private  string id185_WISPr;
        
        private  string id339_MyLocation;
        
        private  string id48_Result;
        
        private  string id301_MarketSegmentSelection;
        
        private  string id310_RoamingPartners;
        
        private  string id78_WSCall;
        
        private  string id311_RoamingPartner;
        
        private  string id219_Locs;
        
        private  string id173_SuspendMethod;
        
        private  string id248_SaveAndRestoreSettings;
        
        private  string id128_Algorithm;
        
        private  string id103_ResultOkPattern;
        
        private  string id179_PromptWhenVpn;
        
        private  string id225_Key;
        
        private  string id127_WisprDef;
        
        private  string id190_PublicKey;
        
        private  string id76_InSMS;
        
        private  string id341_OpcoEntry;
        
        private  string id55_Caption;
        
        private  string id137_UserAgent;
        
        private  string id101_MaxLen;
        
        private  string id346_TrunkPrefix;
        
        private  string id95_RequestMaster;
        
        private  string id349_BuildVersion;
        
        private  string id216_IsOPCO;
        
        private  string id94_Status;
        
        private  string id217_Tooltip;
        
        private  string id338_VoiceClient;
        
        private  string id189_Fingerprint;
        
        private  string id262_UsageViewDef;
        
        private  string id99_InputPattern;
        
        private  string id159_VpnGlobal;
        
        private  string id135_HotspotUrl;
        
        private  string id318_HomeOP;
        
        private  string id214_Editable;
        
        private  string id57_QualaliaPlugin;
        
        private  string id96_RequestSlave;
        
        private  string id166_PreventWhenWebSessions;
        
        private  string id35_Incoming;
        
        private  string id350_CreationDate;
        
        private  string id104_UsePass;
        
        private  string id123_National;
        
        private  string id208_Reminder;
        
        private  string id287_HSDPA;
        
        private  string id261_With;
        
        private  string id266_OnlineBill;
        
        private  string id233_AskEULA;
        
        private  string id313_PLMN;
        
        private  string id199_LAC;
        
        private  string id231_Id;
        
        private  string id282_DisplayName;
        
        private  string id292_WebSessionsName;
        
        private  string id324_ConnectionBehaviour;
        
        private  string id20_HomeZone;
        
        private  string id340_AlertsPath;
        
        private  string id161_WebSessions;
        
        private  string id32_RegistrationLink;
        
        private  string id222_Default;
        
        private  string id52_QualaliaMessage;
        
        private  string id315_WWANProfile;
        
        private  string id1_OPCO;
        
        private  string id255_ShowWelcomeScreen;
        
        private  string id97_SetMaster;
        
        private  string id205_QualaliaPlugins;
        
        private  string id29_Registration;
        
        private  string id77_OutSMS;
        
        private  string id196_LeaveCopyOnSIM;
        
        private  string id38_SendWhen;
        
        private  string id336_NetworkSearchTimeoutAuto;
        
        private  string id274_Prevent;
        
        private  string id39_Number;
        
        private  string id296_DialUp;
        
        private  string id187_ServerCertificate;
        
        private  string id169_PreventWhenNew;
        
        private  string id111_ServiceModule;
        
        private  string id121_AutoVpn;
        
        private  string id260_Replace;
        
        private  string id18_ReportingData;
        
        private  string id238_AskInstallationPath;
        
        private  string id9_OptimisationClient;
        
        private  string id41_Msg;
        
        private  string id327_WINS2;
        
        private  string id25_DialUpSettings;
        
        private  string id124_International;
        
        private  string id7_Shortcuts;
        
        private  string id259_PreferredConnection;
        
        private  string id12_Misc;
        
        private  string id58_Name;
        
        public object Read101_OPCO() {
            object o = null;
            Reader.MoveToContent();
            if ((Reader.NodeType == System.Xml.XmlNodeType.Element)) {
                if (((object)(Reader.LocalName) == (object)(id1_OPCO) 
                            && (object)(Reader.NamespaceURI) == (object)(id2_Item))) {
                    o = Read100_OPCO(true, true);
                }
                else {
                    throw CreateUnknownNodeException();
                }
            }
            else {
                UnknownNode(null, @":OPCO");
            }
            return (object)o;
        }
        
        private Galrotro.Data.OPCO Read100_OPCO(bool isNullable, bool checkType) {
            System.Xml.XmlQualifiedName xsiType = checkType ? GetXsiType() : null;
            bool isNull = false;
            if (isNullable) isNull = ReadNull();
            if (checkType) {
                if (((object)(xsiType) != (object)(null)) 
                            && ((((object)(xsiType.Name) != (object)(id1_OPCO)) 
                            || ((object)(xsiType.Namespace) != (object)(id2_Item))))) 
                    throw CreateUnknownTypeException(xsiType);
            }
            if (isNull) return null;
            Galrotro.Data.OPCO o = new Galrotro.Data.OPCO();
            bool[] paramsRead = new bool[27];
            while (Reader.MoveToNextAttribute()) {
                if (!IsXmlnsAttribute(Reader.Name)) {
                    UnknownNode(o);
                }
            }
            Reader.MoveToElement();
            if (Reader.IsEmptyElement) {
                Reader.Skip();
                return o;
            }
            Reader.ReadStartElement();
            Reader.MoveToContent();
            int whileIterations1 = 0;
            int readerCount = base.ReaderCount;
            while (((Reader.NodeType != System.Xml.XmlNodeType.EndElement) 
                        && (Reader.NodeType != System.Xml.XmlNodeType.None))) {
                if ((Reader.NodeType == System.Xml.XmlNodeType.Element)) {
                    if ((!paramsRead[0] 
                                && ((object)(Reader.LocalName) == (object)(id3_BuildVersionInfo) 
                                && (object)(Reader.NamespaceURI) == (object)(id2_Item)))) {
                        o.BuildVersionInfo = Read2_BuildVersion(false, true);
                        paramsRead[0] = true;
                    }
                    else if ((!paramsRead[1] 
                                && ((object)(Reader.LocalName) == (object)(id4_OpcoData) 
                                && (object)(Reader.NamespaceURI) == (object)(id2_Item)))) {
                        o.OpcoData = Read7_OpcoEntry(false, true);
                        paramsRead[1] = true;
                    }
                    else if ((!paramsRead[2] 
                                && ((object)(Reader.LocalName) == (object)(id5_Features) 
                                && (object)(Reader.NamespaceURI) == (object)(id2_Item)))) {
                        o.Features = Read8_Feature(false, true);
                        paramsRead[2] = true;
                    }
                    else if ((!paramsRead[3] 
                                && ((object)(Reader.LocalName) == (object)(id6_APNs) 
                                && (object)(Reader.NamespaceURI) == (object)(id2_Item)))) {
                        o.ApnList = Read16_Apns(false, true);
                        paramsRead[3] = true;
                    }
                    else if ((!paramsRead[4] 
                                && ((object)(Reader.LocalName) == (object)(id7_Shortcuts) 
                                && (object)(Reader.NamespaceURI) == (object)(id2_Item)))) {
                        o.ShortcutList = Read19_Shortcuts(false, true);
                        paramsRead[4] = true;
                    }
                    else if ((!paramsRead[5] 
                                && ((object)(Reader.LocalName) == (object)(id8_DisplayNames) 
                                && (object)(Reader.NamespaceURI) == (object)(id2_Item)))) {
                        o.DisplayNames = Read21_DisplayName(false, true);
                        paramsRead[5] = true;
                    }
                    else if ((!paramsRead[6] 
                                && ((object)(Reader.LocalName) == (object)(id9_OptimisationClient) 
                                && (object)(Reader.NamespaceURI) == (object)(id2_Item)))) {
                        o.OptimisationClient = Read23_Optimisation(false, true);
                        paramsRead[6] = true;
                    }
                    else if ((!paramsRead[7] 
                                && ((object)(Reader.LocalName) == (object)(id10_UsageView) 
                                && (object)(Reader.NamespaceURI) == (object)(id2_Item)))) {
                        o.UsageView = Read28_UsageViewDef(false, true);
                        paramsRead[7] = true;
                    }
                    else if ((!paramsRead[8] 
                                && ((object)(Reader.LocalName) == (object)(id11_Balance) 
                                && (object)(Reader.NamespaceURI) == (object)(id2_Item)))) {
                        o.Balance = Read48_Balance(false, true);
                        paramsRead[8] = true;
                    }
                    else if ((!paramsRead[9] 
                                && ((object)(Reader.LocalName) == (object)(id12_Misc) 
                                && (object)(Reader.NamespaceURI) == (object)(id2_Item)))) {
                        o.Misc = Read55_MiscData(false, true);
                        paramsRead[9] = true;
                    }
                    else if ((!paramsRead[10] 
                                && ((object)(Reader.LocalName) == (object)(id13_Tcp) 
                                && (object)(Reader.NamespaceURI) == (object)(id2_Item)))) {
                        o.Tcp = Read56_TcpSettings(false, true);
                        paramsRead[10] = true;
                    }
                    else if ((!paramsRead[11] 
                                && ((object)(Reader.LocalName) == (object)(id14_Setup) 
                                && (object)(Reader.NamespaceURI) == (object)(id2_Item)))) {
                        o.Setup = Read57_SetupSettings(false, true);
                        paramsRead[11] = true;
                    }
                    else if ((!paramsRead[12] 
                                && ((object)(Reader.LocalName) == (object)(id15_OpcoButtons) 
                                && (object)(Reader.NamespaceURI) == (object)(id2_Item)))) {
                        o.OpcoButtons = Read62_QualaliaPrograms(false, true);
                        paramsRead[12] = true;
                    }
                    else if ((!paramsRead[13] 
                                && ((object)(Reader.LocalName) == (object)(id16_OpcoPlugins) 
                                && (object)(Reader.NamespaceURI) == (object)(id2_Item)))) {
                        o.OpcoPlugins = Read63_QualaliaPlugins(false, true);
                        paramsRead[13] = true;
                    }
                    else if ((!paramsRead[14] 
                                && ((object)(Reader.LocalName) == (object)(id17_SimActivation) 
                                && (object)(Reader.NamespaceURI) == (object)(id2_Item)))) {
                        o.SimActivation = Read64_SimActivationCheck(false, true);
                        paramsRead[14] = true;
                    }
                    else if ((!paramsRead[15] 
                                && ((object)(Reader.LocalName) == (object)(id18_ReportingData) 
                                && (object)(Reader.NamespaceURI) == (object)(id2_Item)))) {
                        o.ReportingData = Read65_Reporting(false, true);
                        paramsRead[15] = true;
                    }
                    else if ((!paramsRead[16] 
                                && ((object)(Reader.LocalName) == (object)(id19_SmsData) 
                                && (object)(Reader.NamespaceURI) == (object)(id2_Item)))) {
                        o.SmsData = Read66_SMS(false, true);
                        paramsRead[16] = true;
                    }
                    else if ((!paramsRead[17] 
                                && ((object)(Reader.LocalName) == (object)(id20_HomeZone) 
                                && (object)(Reader.NamespaceURI) == (object)(id2_Item)))) {
                        o.HomeZone = Read67_HomeZoneSettings(false, true);
                        paramsRead[17] = true;
                    }
                    else if ((!paramsRead[18] 
                                && ((object)(Reader.LocalName) == (object)(id21_AlwaysBestConnected) 
                                && (object)(Reader.NamespaceURI) == (object)(id2_Item)))) {
                        o.AlwaysBestConnected = Read90_AlwaysBestConnectedDef(false, true);
                        paramsRead[18] = true;
                    }
                    else if ((!paramsRead[19] 
                                && ((object)(Reader.LocalName) == (object)(id22_NonAbcModules) 
                                && (object)(Reader.NamespaceURI) == (object)(id2_Item)))) {
                        o.NonAbcModules = Read84_ServiceModules(false, true);
                        paramsRead[19] = true;
                    }
                    else if ((!paramsRead[20] 
                                && ((object)(Reader.LocalName) == (object)(id23_Voucher) 
                                && (object)(Reader.NamespaceURI) == (object)(id2_Item)))) {
                        o.Voucher = Read91_VoucherDef(false, true);
                        paramsRead[20] = true;
                    }
                    else if ((!paramsRead[21] 
                                && ((object)(Reader.LocalName) == (object)(id24_UltraCard) 
                                && (object)(Reader.NamespaceURI) == (object)(id2_Item)))) {
                        o.UltraCard = Read92_UltraCardDef(false, true);
                        paramsRead[21] = true;
                    }
                    else if ((!paramsRead[22] 
                                && ((object)(Reader.LocalName) == (object)(id25_DialUpSettings) 
                                && (object)(Reader.NamespaceURI) == (object)(id2_Item)))) {
                        o.DialUpSettings = Read95_DialUpDef(false, true);
                        paramsRead[22] = true;
                    }
                    else if ((!paramsRead[23] 
                                && ((object)(Reader.LocalName) == (object)(id26_OwnNumber) 
                                && (object)(Reader.NamespaceURI) == (object)(id2_Item)))) {
                        o.OwnNumber = Read96_OwnNumberDef(false, true);
                        paramsRead[23] = true;
                    }
                    else if ((!paramsRead[24] 
                                && ((object)(Reader.LocalName) == (object)(id27_SpecialSMS) 
                                && (object)(Reader.NamespaceURI) == (object)(id2_Item)))) {
                        o.SpecialSMS = Read97_SpecialSMSDef(false, true);
                        paramsRead[24] = true;
                    }
                    else if ((!paramsRead[25] 
                                && ((object)(Reader.LocalName) == (object)(id28_SpecialUssd) 
                                && (object)(Reader.NamespaceURI) == (object)(id2_Item)))) {
                        o.SpecialUssd = Read98_SpecialUssdDef(false, true);
                        paramsRead[25] = true;
                    }
                    else if ((!paramsRead[26] 
                                && ((object)(Reader.LocalName) == (object)(id29_Registration) 
                                && (object)(Reader.NamespaceURI) == (object)(id2_Item)))) {
                        o.Registration = Read99_CommonRegistrationDef(false, true);
                        paramsRead[26] = true;
                    }
                    else {
                        UnknownNode(o, ":BuildVersionInfo, :OpcoData, :Features, :APNs, :Shortcuts, " +
                                ":DisplayNames, :OptimisationClient, :UsageView, :Balance, :Misc, " +
                                ":Tcp, :Setup, :OpcoButtons, :OpcoPlugins, :SimActivation, :ReportingData, " +
                                ":SmsData, :HomeZone, :AlwaysBestConnected, :NonAbcModules, :Voucher, :UltraCard, " +
                                ":DialUpSettings, :OwnNumber, :SpecialSMS, :SpecialUssd, :Registration");
                    }
                }
                else {
                    UnknownNode(o, ":BuildVersionInfo, :OpcoData, :Features, :APNs, :Shortcuts, " +
                            ":DisplayNames, :OptimisationClient, :UsageView, :Balance, :Misc, " +
                            ":Tcp, :Setup, :OpcoButtons, :OpcoPlugins, :SimActivation, :ReportingData, " +
                            ":SmsData, :HomeZone, :AlwaysBestConnected, :NonAbcModules, :Voucher, :UltraCard, " +
                            ":DialUpSettings, :OwnNumber, :SpecialSMS, :SpecialUssd, :Registration");
                }
                Reader.MoveToContent();
                base.CheckReaderCount(ref whileIterations1, ref readerCount);
            }
            ReadEndElement();
            return o;
        }
        
        private Galrotro.Data.CommonRegistrationDef Read99_CommonRegistrationDef(bool isNullable, bool checkType) {
            System.Xml.XmlQualifiedName xsiType = checkType ? GetXsiType() : null;
            bool isNull = false;
            if (isNullable) isNull = ReadNull();
            if (checkType) {
                if (((object)(xsiType) != (object)(null)) 
                            && ((((object)(xsiType.Name) != (object)(id30_CommonRegistrationDef)) 
                            || ((object)(xsiType.Namespace) != (object)(id2_Item))))) 
                    throw CreateUnknownTypeException(xsiType);
            }
            if (isNull) return null;
            Galrotro.Data.CommonRegistrationDef o = new Galrotro.Data.CommonRegistrationDef();
            bool[] paramsRead = new bool[3];
            while (Reader.MoveToNextAttribute()) {
                if (!paramsRead[0] 
                            && ((object)(Reader.LocalName) == (object)(id31_Enabled) 
                            && (object)(Reader.NamespaceURI) == (object)(id2_Item))) {
                    o.Enabled = System.Xml.XmlConvert.ToBoolean(Reader.Value);
                    paramsRead[0] = true;
                }
                else if (!IsXmlnsAttribute(Reader.Name)) {
                    UnknownNode(o, @":Enabled");
                }
            }
            Reader.MoveToElement();
            if (Reader.IsEmptyElement) {
                Reader.Skip();
                return o;
            }
            Reader.ReadStartElement();
            Reader.MoveToContent();
            int whileIterations2 = 0;
            int readerCount = base.ReaderCount;
            while (((Reader.NodeType != System.Xml.XmlNodeType.EndElement) 
                        && (Reader.NodeType != System.Xml.XmlNodeType.None))) {
                if ((Reader.NodeType == System.Xml.XmlNodeType.Element)) {
                    if ((!paramsRead[1] 
                                && ((object)(Reader.LocalName) == (object)(id32_RegistrationLink) 
                                && (object)(Reader.NamespaceURI) == (object)(id2_Item)))) {
                        o.RegistrationLink = Reader.ReadElementString();
                        paramsRead[1] = true;
                    }
                    else if ((!paramsRead[2] 
                                && ((object)(Reader.LocalName) == (object)(id33_Feedback) 
                                && (object)(Reader.NamespaceURI) == (object)(id2_Item)))) {
                        o.Feedback = System.Xml.XmlConvert.ToBoolean(Reader.ReadElementString());
                        paramsRead[2] = true;
                    }
                    else {
                        UnknownNode(o, ":RegistrationLink, :Feedback");
                    }
                }
                else {
                    UnknownNode(o, ":RegistrationLink, :Feedback");
                }
                Reader.MoveToContent();
                base.CheckReaderCount(ref whileIterations2, ref readerCount);
            }
            ReadEndElement();
            return o;
        }
        
        private Galrotro.Data.SpecialUssdDef Read98_SpecialUssdDef(bool isNullable, bool checkType) {
            System.Xml.XmlQualifiedName xsiType = checkType ? GetXsiType() : null;
            bool isNull = false;
            if (isNullable) isNull = ReadNull();
            if (checkType) {
                if (((object)(xsiType) != (object)(null)) 
                            && ((((object)(xsiType.Name) != (object)(id34_SpecialUssdDef)) 
                            || ((object)(xsiType.Namespace) != (object)(id2_Item))))) 
                    throw CreateUnknownTypeException(xsiType);
            }
            if (isNull) return null;
            Galrotro.Data.SpecialUssdDef o = new Galrotro.Data.SpecialUssdDef();
            if ((o.Incoming == null)) {
                o.Incoming = new System.Collections.Generic.List<Galrotro.Data.InUssdDef>();
            }
            System.Collections.Generic.List<Galrotro.Data.InUssdDef> incomingList = o.Incoming;
            if ((o.Outgoing == null)) {
                o.Outgoing = new System.Collections.Generic.List<Galrotro.Data.OutUssdDef>();
            }
            System.Collections.Generic.List<Galrotro.Data.OutUssdDef> outgoingList = o.Outgoing;
            while (Reader.MoveToNextAttribute()) {
                if (!IsXmlnsAttribute(Reader.Name)) {
                    UnknownNode(o);
                }
            }
            Reader.MoveToElement();
            if (Reader.IsEmptyElement) {
                Reader.Skip();
                return o;
            }
            Reader.ReadStartElement();
            Reader.MoveToContent();
            int whileIterations3 = 0;
            int readerCount = base.ReaderCount;
            while (((Reader.NodeType != System.Xml.XmlNodeType.EndElement) 
                        && (Reader.NodeType != System.Xml.XmlNodeType.None))) {
                if ((Reader.NodeType == System.Xml.XmlNodeType.Element)) {
                    if (((object)(Reader.LocalName) == (object)(id35_Incoming) 
                                && (object)(Reader.NamespaceURI) == (object)(id2_Item))) {
                        if ((incomingList == null)) {
                            Reader.Skip();
                        }
                        else incomingList.Add(Read39_InUssdDef(false, true));
                    }
                    else if (((object)(Reader.LocalName) == (object)(id36_Outgoing) 
                                && (object)(Reader.NamespaceURI) == (object)(id2_Item))) {
                        if ((outgoingList == null)) {
                            Reader.Skip();
                        }
                        else outgoingList.Add(Read31_OutUssdDef(false, true));
                    }
                    else {
                        UnknownNode(o, ":Incoming, :Outgoing");
                    }
                }
                else {
                    UnknownNode(o, ":Incoming, :Outgoing");
                }
                Reader.MoveToContent();
                base.CheckReaderCount(ref whileIterations3, ref readerCount);
            }
            ReadEndElement();
            return o;
        }
        
        private Galrotro.Data.OutUssdDef Read31_OutUssdDef(bool isNullable, bool checkType) {
            System.Xml.XmlQualifiedName xsiType = checkType ? GetXsiType() : null;
            bool isNull = false;
            if (isNullable) isNull = ReadNull();
            if (checkType) {
                if (((object)(xsiType) != (object)(null)) 
                            && ((((object)(xsiType.Name) != (object)(id37_OutUssdDef)) 
                            || ((object)(xsiType.Namespace) != (object)(id2_Item))))) 
                    throw CreateUnknownTypeException(xsiType);
            }
            if (isNull) return null;
            Galrotro.Data.OutUssdDef o = new Galrotro.Data.OutUssdDef();
            bool[] paramsRead = new bool[5];
            while (Reader.MoveToNextAttribute()) {
                if (!paramsRead[0] 
                            && ((object)(Reader.LocalName) == (object)(id31_Enabled) 
                            && (object)(Reader.NamespaceURI) == (object)(id2_Item))) {
                    o.Enabled = System.Xml.XmlConvert.ToBoolean(Reader.Value);
                    paramsRead[0] = true;
                }
                else if (!paramsRead[1] 
                            && ((object)(Reader.LocalName) == (object)(id38_SendWhen) 
                            && (object)(Reader.NamespaceURI) == (object)(id2_Item))) {
                    o.SendWhen = Read30_Hotspot(Reader.Value);
                    paramsRead[1] = true;
                }
                else if (!paramsRead[2] 
                            && ((object)(Reader.LocalName) == (object)(id39_Number) 
                            && (object)(Reader.NamespaceURI) == (object)(id2_Item))) {
                    o.Number = Reader.Value;
                    paramsRead[2] = true;
                }
                else if (!paramsRead[3] 
                            && ((object)(Reader.LocalName) == (object)(id40_ReportError) 
                            && (object)(Reader.NamespaceURI) == (object)(id2_Item))) {
                    o.ReportError = System.Xml.XmlConvert.ToBoolean(Reader.Value);
                    paramsRead[3] = true;
                }
                else if (!paramsRead[4] 
                            && ((object)(Reader.LocalName) == (object)(id41_Msg) 
                            && (object)(Reader.NamespaceURI) == (object)(id2_Item))) {
                    o.Msg = Reader.Value;
                    paramsRead[4] = true;
                }
                else if (!IsXmlnsAttribute(Reader.Name)) {
                    UnknownNode(o, ":Enabled, :SendWhen, :Number, :ReportError, :Msg");
                }
            }
            Reader.MoveToElement();
            if (Reader.IsEmptyElement) {
                Reader.Skip();
                return o;
            }
            Reader.ReadStartElement();
            Reader.MoveToContent();
            int whileIterations4 = 0;
            int readerCount = base.ReaderCount;
            while (((Reader.NodeType != System.Xml.XmlNodeType.EndElement) 
                        && (Reader.NodeType != System.Xml.XmlNodeType.None))) {
                if ((Reader.NodeType == System.Xml.XmlNodeType.Element)) {
                    UnknownNode(o, "");
                }
                else {
                    UnknownNode(o, "");
                }
                Reader.MoveToContent();
                base.CheckReaderCount(ref whileIterations4, ref readerCount);
            }
            ReadEndElement();
            return o;
        }
        
        private Galrotro.Data.Hotspot Read30_Hotspot(string s) {
            switch (s) {
                case @"Never": return Galrotro.Data.Hotspot.Never;
                case @"BeforeConnect": return Galrotro.Data.Hotspot.BeforeConnect;
                case @"OnConnected": return Galrotro.Data.Hotspot.OnConnected;
                case @"BeforeDisconnect": return Galrotro.Data.Hotspot.BeforeDisconnect;
                case @"OnDisconnected": return Galrotro.Data.Hotspot.OnDisconnected;
                case @"OnAccountChanged": return Galrotro.Data.Hotspot.OnAccountChanged;
                case @"OnOpcoChanged": return Galrotro.Data.Hotspot.OnOpcoChanged;
                case @"OnAbcSwitchingMode": return Galrotro.Data.Hotspot.OnAbcSwitchingMode;
                case @"OnMisaliaError": return Galrotro.Data.Hotspot.OnMisaliaError;
                case @"OnNetworkAttach": return Galrotro.Data.Hotspot.OnNetworkAttach;
                case @"OnCurrentDevice": return Galrotro.Data.Hotspot.OnCurrentDevice;
                case @"OnDeviceDetected": return Galrotro.Data.Hotspot.OnDeviceDetected;
                case @"OnLacChanged": return Galrotro.Data.Hotspot.OnLacChanged;
                case @"OnRncChanged": return Galrotro.Data.Hotspot.OnRncChanged;
                case @"OnCellChanged": return Galrotro.Data.Hotspot.OnCellChanged;
                case @"OnUssdReceived": return Galrotro.Data.Hotspot.OnUssdReceived;
                case @"OnSmsReceived": return Galrotro.Data.Hotspot.OnSmsReceived;
                case @"OnRegistryChanged": return Galrotro.Data.Hotspot.OnRegistryChanged;
                case @"OnExit": return Galrotro.Data.Hotspot.OnExit;
                case @"OnInitialized": return Galrotro.Data.Hotspot.OnInitialized;
                case @"OnRequested": return Galrotro.Data.Hotspot.OnRequested;
                default: throw CreateUnknownConstantException(s, typeof(Galrotro.Data.Hotspot));
            }
        }
    }
}
