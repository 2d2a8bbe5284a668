/*
 * Turns a MobileConnectProfile XML document into a Galrotro.Platform.MobileConnectProfile object
 * graph by walking an XmlReader one node at a time. Read63_MobileConnectProfile is the entry
 * point: it checks the root element and hands it to Read62, which sends each child element to a
 * typed ReadNN method, and those methods recurse down to leaf objects, lists and enum values.
 * Every element and attribute name is compared by reference against string atoms that InitIDs
 * stores in the reader's NameTable, so InitIDs must run before any ReadNN call. Enum text is
 * converted either by switch statements or by lazily built name-to-value Hashtables passed to
 * ToEnum. Unknown or repeated nodes go to UnknownNode, and bad values throw.
 */
#pragma warning disable 1591

namespace Galrotro.Serializer.MobileConnectProfile {
    using System;
    using System.Xml.Serialization;
    
    
    /// <summary>
    /// Builds on XmlSerializationReader and uses its helpers throughout: GetXsiType, ReadNull,
    /// UnknownNode, ToDateTime, ToEnum, CheckReaderCount and the exception factories. The instance
    /// holds two kinds of state: the idNN atom fields, which InitIDs fills, and six Hashtable
    /// caches, which stay null until their enum is first parsed. Every ReadNN method works on the
    /// shared Reader and leaves it just past the element it consumed, so the caller's loop can go
    /// on with the next sibling.
    /// </summary>
    public class XmlSerializationReaderMobileConnectProfile : System.Xml.Serialization.XmlSerializationReader {
        
        /// <summary>
        /// Stays null until RankModuleTypeValues is first read, then holds the name-to-value table
        /// that Read41_RankModuleType passes to ToEnum. The five Hashtable fields below work the
        /// same way, each for its own enum, so a table is built at most once per instance and only
        /// if that enum occurs.
        /// </summary>
        private System.Collections.Hashtable _RankModuleTypeValues;
        
        /// <summary>
        /// Lazily filled cache behind L0ToolTipLocationValues; it is built only when a GuiSettings
        /// element has a non-empty ToolTipLocation child.
        /// </summary>
        private System.Collections.Hashtable _L0ToolTipLocationValues;
        
        /// <summary>
        /// Lazily filled cache behind L0LockModeValues; Read30_L0LockMode uses it to turn the text
        /// of a Locks element into one L0LockMode value, which may combine several names.
        /// </summary>
        private System.Collections.Hashtable _L0LockModeValues;
        
        /// <summary>
        /// Lazily filled cache behind L0DestinationValues, used for the CreateIn attribute of each
        /// QualaliaProgram entry.
        /// </summary>
        private System.Collections.Hashtable _L0DestinationValues;
        
        /// <summary>
        /// Lazily filled cache behind PreferredWanConnectionValues, which both PreferredConnection
        /// and SuppConnPrefs of a WanDevice use.
        /// </summary>
        private System.Collections.Hashtable _PreferredWanConnectionValues;
        
        /// <summary>
        /// Lazily filled cache behind SecurityValues, used for the Security child of a
        /// ConnectionPreference.
        /// </summary>
        private System.Collections.Hashtable _SecurityValues;

        /// <summary>
        /// Each idNN string field holds a name atom that InitIDs gets back from
        /// Reader.NameTable.Add; the number in a field name is only a label. NameTable returns the
        /// same string instance for equal text, so the readers can compare Reader.LocalName with
        /// these fields by reference. A field that InitIDs never filled would stay null and no name
        /// would ever match it.
        /// </summary>
        private string id253_RequestAuthentDetails;

        private string id11_Locks;

        private string id167_MsVpnName;

        private string id120_ShowWelcomeScreen;

        private string id171_F5NetworksVpnName;

        private string id165_UseCheckpointVPN;

        private string id230_Model;

        private string id155_CiscoExec;

        private string id245_InteractiveUser;

        private string id143_AskBeforeSwitchingAbcBehaviour;

        private string id166_UseFortinetVPN;

        private string id161_UseNcpVPN;

        private string id249_PrimaryDNS;

        private string id149_Proxy;

        private string id258_SortOrder;

        private string id103_AutoDisconnectManual;

        private string id127_RibbonSettings;

        private string id114_Enabled;

        private string id151_Bypass;

        private string id197_EventID;

        private string id3_ConnectionData;

        private string id63_WarnWhen;

        private string id142_WlanNotPresent;

        private string id237_ConnectionPreference;

        private string id27_Windows;

        private string id97_PreventWhenNew;

        private string id220_WanDevices;

        private string id186_Param;

        private string id121_ToolTipLocation;

        private string id50_Properties;

        private string id122_Ribbon;

        private string id45_ShowWlanUsage;

        private string id42_Wlan;

        private string id104_HasSpecialModeChange;

        private string id58_Data;

        private string id91_SwitchingBehaviourDef;

        private string id47_CurrentWlanUsageVolume;

        private string id216_IccId;

        private string id77_Err;

        private string id5_Sims;

        private string id192_NotExist;

        private string id168_CheckpointVpnName;

        private string id95_PreventWhenBusy;

        private string id177_QualaliaPrograms;

        private string id236_Modified;

        private string id180_Reminder;

        private string id169_FortinetVpnName;

        private string id219_OwnNumber;

        private string id224_DriverVersion;

        private string id34_Width;

        private string id198_Localisations;

        private string id241_Account;

        private string id87_AnchorPointDef;

        private string id10_UpdateMobileConnect;

        private string id107_PromptWhenVpn;

        private string id40_FirstConnect;

        private string id130_RibbonTabSetting;

        private string id116_Expanded;

        private string id12_Notification;

        private string id255_SecondaryDNSv6;

        /// <summary>
        /// Atom for the attribute T, which Read51 and Read52 parse as a RankModuleType and store in
        /// the Bearer member of a usage entry.
        /// </summary>
        private string id70_T;

        private string id187_Text;

        private string id108_PromptWhenBusy;

        private string id123_ForceGuiVisible;

        private string id256_SecondaryWINS;

        private string id232_PreferredConnection;

        private string id205_VersionInfo;

        private string id199_Loc;

        private string id254_SecondaryDNS;

        private string id207_WlanDevice;

        private string id125_HomeZone;

        private string id204_CreationDate;

        private string id69_UsageMobile;

        private string id59_Time;

        private string id23_State;

        private string id176_VpnShortcut;

        private string id113_Visible;

        /// <summary>
        /// The field name hides the text: InitIDs fills it with the atom
        /// AskBeforeExitingMobileConnection, and Read32_Notifications matches that child element
        /// with it.
        /// </summary>
        private string id134_Item;

        private string id39_Usage;

        private string id239_Pass;

        private string id251_PrimaryWINS;

        private string id240_User;

        private string id61_Prevent;

        private string id265_UseWebSession;

        private string id238_APN;

        private string id206_WlanDevices;

        private string id144_LockSettings;

        private string id81_IMSI;

        private string id52_Default;

        private string id194_StartMode;

        private string id163_UseSonicWallAventailVPN;

        private string id227_HardwareID;

        private string id98_SwitchingMode;

        private string id202_Id;

        private string id246_IpAddress;

        private string id201_Lang;

        private string id31_NumberOfScreens;

        private string id76_Show;

        private string id252_RememberPassword;

        private string id235_ConnectionPreferences;

        private string id24_SubmissionDate;

        private string id112_Bearer;

        private string id4_Wans;

        private string id153_NoProxyWhenNoVPN;

        private string id84_AbcDef;

        private string id145_Updates;

        private string id132_Notifications;

        private string id17_ABC;

        private string id80_IMEI;

        private string id226_FirmwareVersion;

        private string id164_UseOtherVPN;

        private string id83_Acc;

        private string id26_WindowsSettings;

        private string id184_CreateIn;

        private string id54_GenericProperty;

        private string id41_Wan;

        private string id190_Locs;

        private string id67_MB;

        private string id64_StartDay;

        private string id200_Localisation;

        private string id170_CiscoAnyConnectVpnName;

        private string id36_Location;

        private string id18_UsageData;

        private string id264_UseManualWINS;

        private string id106_PromptWhenWebSessions;

        private string id99_OnButtonSwitchingMode;

        private string id185_Path;

        private string id111_ServiceModule;

        private string id138_ShowUltraCardNotification;

        private string id261_UseManualDNSv6;

        private string id244_InteractivePass;

        private string id73_Up;

        private string id213_SimCards;

        private string id82_Op;

        private string id44_WLAN;

        private string id16_SwitchingBehaviour;

        private string id137_ShowHomeZoneNotification;

        private string id118_Start;

        private string id150_Port;

        private string id260_UseManualDNS;

        private string id223_DisableOnExit;

        private string id109_ServiceModules;

        private string id160_UseF5NetworksVPN;

        private string id250_PrimaryDNSv6;

        private string id263_UseManualIpv6Address;

        private string id22_RegistrationDef;

        private string id215_SimCard;

        private string id148_ManualProxy;

        private string id25_RegistrationDate;

        private string id101_SuspendMethod;

        private string id86_CorporateAnchorPoint;

        private string id175_VpnAutoDisconnect;

        private string id62_WarnBefore;

        private string id20_Registration;

        private string id124_CurrentAccount;

        private string id247_Ipv6Address;

        private string id209_WlanProfile;

        private string id85_InCorporateScenario;

        private string id56_Val;

        private string id257_Security;

        private string id159_UseCiscoAnyConnectVPN;

        private string id157_UseMsVPN;

        private string id88_Latency;

        private string id262_UseManualIpAddress;

        private string id228_KeepDisabled;

        private string id181_Mode;

        /// <summary>
        /// Atom for the Height attribute of a FormSize; Width and Height are parsed as ints in
        /// Read58_FormSize.
        /// </summary>
        private string id35_Height;

        private string id92_PreventWhenRoaming;

        private string id179_QualaliaProgram;

        /// <summary>
        /// Atom for the attribute ST, which Read51 and Read52 pass through ToDateTime into the
        /// Start member of a usage entry.
        /// </summary>
        private string id71_ST;

        /// <summary>
        /// Namespace atom that every name check pairs with LocalName: a node whose NamespaceURI is
        /// any other string instance fails each branch and ends up in UnknownNode, even when its
        /// local name is right.
        /// </summary>
        private string id2_Item;

        private string id94_PreventWhenVpn;

        private string id9_VPN;

        private string id242_AutoConnectToVPN;

        private string id14_National;

        private string id53_Prop;

        private string id102_StepDownPeriod;

        private string id225_EnableOnStart;

        /// <summary>
        /// InitIDs fills this with the atom ShowLandingPageAfterConnectVisible, which
        /// Read32_Notifications matches to set the member of the same name.
        /// </summary>
        private string id140_Item;

        private string id21_ConflictManagerType;

        private string id191_Plugin;

        private string id89_ResponsePattern;

        private string id15_International;

        private string id128_IsMinimized;

        private string id129_RibbonTab;

        private string id196_ActivateIn;

        private string id135_AskBeforeConnectRoaming;

        private string id162_UseNortelVPN;

        private string id243_ConnectionBehaviour;

        private string id248_EnableIpv6;

        private string id33_Name;

        private string id203_BuildVersion;

        private string id208_PreferredProfiles;

        private string id172_NcpVpnName;

        private string id133_AskDisconnectUnnecessary;

        private string id212_AutoVPN;

        private string id178_Version;

        private string id222_Connectivity;

        private string id65_TH;

        private string id139_ShowLandingPageAfterConnect;

        private string id152_Script;

        private string id154_VpnParam;

        private string id131_Type;

        private string id90_Server;

        private string id126_AlertsLastOpenedTimestamp;

        private string id57_UsageLimit;

        private string id147_VpnDef;

        private string id234_SuppConnPrefs;

        private string id96_PreventWhenIpv4;

        private string id48_CurrentalvoZoUsageTime;

        private string id174_SonicWallAventailVpnName;

        private string id30_PrimaryScreenWidth;

        private string id146_DynamicUpdate;

        private string id7_BuildVersionInfo;

        private string id78_Dur;

        private string id43_WWAN;

        private string id210_OtherProfiles;

        private string id117_GuiSettings;

        private string id37_X;

        private string id38_Y;

        private string id211_SSID;

        private string id28_Size;

        private string id193_QualaliaPlugin;

        private string id189_Image;

        private string id60_UseData;

        private string id110_Module;

        /// <summary>
        /// Atom for the attribute R, which Read52_UsageMobile parses as a boolean into IsRoaming.
        /// </summary>
        private string id79_R;

        private string id115_Index;

        /// <summary>
        /// Atom for the attribute HH, stored as the boolean ShowHours of a UsageLimit.
        /// </summary>
        private string id66_HH;

        private string id49_CurrentWlanUsageTime;

        private string id8_UserButtons;

        /// <summary>
        /// Atom for the attribute I, which Read26_QualaliaProgram parses with ToInt32 into Index.
        /// </summary>
        private string id183_I;

        private string id51_GenericProperties;

        private string id74_ReVo;

        private string id68_UsageCommon;

        private string id158_UseCiscoVPN;

        private string id173_NortelVpnName;

        private string id214_Sim;

        private string id19_WindowsLocs;

        private string id195_UI;

        private string id100_RememberOnButtonMode;

        private string id231_PinCode;

        private string id93_PreventWhenWebSessions;

        private string id75_ReDu;

        /// <summary>
        /// InitIDs fills this with the atom ShowLandingPageAfterConnectWebpage, which
        /// Read32_Notifications matches to set the member of the same name.
        /// </summary>
        private string id141_Item;

        private string id218_HomeOpId;

        private string id105_PromptWhenRoaming;

        private string id221_WanDevice;

        /// <summary>
        /// InitIDs fills this with the atom AskBeforeShowingUsageDisclaimer, which
        /// Read32_Notifications matches to set the member of the same name.
        /// </summary>
        private string id136_Item;

        private string id259_UseAuthentication;

        private string id29_PrimaryScreenHeight;

        /// <summary>
        /// Atom for the root element name; Read63 requires the root to match it, and Read62 also
        /// takes it as the only valid xsi:type.
        /// </summary>
        private string id1_MobileConnectProfile;

        private string id217_MarketSegment;

        private string id119_Exit;

        private string id156_CheckpointExec;

        private string id233_SavePin;

        private string id182_Minimize;

        private string id229_Manufacturer;

        private string id55_Key;

        private string id32_FormSize;

        private string id6_WLANs;

        private string id46_CurrentalvoZoUsageVolume;

        private string id188_Tooltip;

        private string id13_Gui;

        /// <summary>
        /// Atom for the attribute Dn, which the usage entry readers parse with ToInt64 into Down.
        /// </summary>
        private string id72_Dn;
        
        /// <summary>
        /// Public entry point. It returns null without throwing when MoveToContent finds no
        /// element, for example at the end of input or on a stray end tag, after reporting the node
        /// through UnknownNode. It throws when the first element has another name or namespace. The
        /// result is typed object, so callers cast it to MobileConnectProfile.
        /// </summary>
        public object Read63_MobileConnectProfile() {
            object o = null;
            // MoveToContent skips the XML declaration, comments, processing instructions and
            // whitespace, so the test below sees the first real node.
            Reader.MoveToContent();
            if ((Reader.NodeType == System.Xml.XmlNodeType.Element)) {
                // Both tests compare atoms by reference, so a root with the right local name in
                // another namespace is rejected here just as a wrongly named one is.
                if (((object)(Reader.LocalName) == (object)(id1_MobileConnectProfile) && (object)(Reader.NamespaceURI) == (object)(id2_Item))) {
                    // isNullable true lets a root marked xsi:nil yield null; checkType true has
                    // Read62 validate any xsi:type on the root.
                    o = Read62_MobileConnectProfile(true, true);
                }
                else {
                    throw CreateUnknownNodeException();
                }
            }
            else {
                // Reached when there is no element to read; the expected-name hint goes into the
                // unknown-node report and o stays null, which is what the method returns.
                UnknownNode(null, @":MobileConnectProfile");
            }
            return o;
        }

        /// <summary>
        /// Builds the profile from up to nineteen optional child elements in any order. Every
        /// object reader below starts the same way: read xsi:type, optionally xsi:nil, reject a
        /// foreign type, create the object, scan the attributes, then loop over the children until
        /// the end tag. The bool array paramsRead has one slot per single-value member, so a
        /// repeated child such as a second Wans no longer matches its branch, goes to UnknownNode,
        /// and the first value stays.
        /// </summary>
        private Galrotro.Platform.MobileConnectProfile Read62_MobileConnectProfile(bool isNullable, bool checkType) {
            // GetXsiType returns the xsi:type of the current element, or null when there is none.
            // When checkType is false, as in Read51's hand-off to Read52, the lookup is skipped
            // because the caller has already done it.
            System.Xml.XmlQualifiedName xsiType = checkType ? GetXsiType() : null;
            bool isNull = false;
            if (isNullable) {
                // ReadNull consumes an element marked xsi:nil and returns true. Only the root and
                // the WlanProfile list items are read with isNullable true; every other nested
                // call passes false, so xsi:nil is not looked at there.
                isNull = ReadNull();
            }
            // An xsi:type that names anything other than MobileConnectProfile in the id2_Item
            // namespace throws here instead of being ignored, so a document that claims a
            // different type cannot be read into this one.
            if (((checkType) & !(xsiType == null))) {
                if (((object)(xsiType.Name) != (object)(id1_MobileConnectProfile)
                            || (object)(xsiType.Namespace) != (object)(id2_Item))) {
                    throw CreateUnknownTypeException(xsiType);
                }
            }
            // The type check runs before the nil check, so a nil element with a wrong xsi:type
            // still throws instead of returning null.
            if (isNull) return null;
            Galrotro.Platform.MobileConnectProfile o;
            o = new Galrotro.Platform.MobileConnectProfile();
            // Slot order follows the if-chain below, from 0 for ConnectionData to 18 for
            // ConflictManagerType.
            bool[] paramsRead = new bool[19];
            // The root takes no attributes of its own; namespace declarations pass silently and
            // any other attribute goes to UnknownNode.
            while (Reader.MoveToNextAttribute()) {
                if (!IsXmlnsAttribute(Reader.Name)) {
                    UnknownNode(((object)(o)));
                }
            }
            // Moves the reader from the last attribute back to the element node, so IsEmptyElement
            // and ReadStartElement act on the element itself.
            Reader.MoveToElement();
            // A self-closing root has no content and no end tag, so Skip moves past it and the
            // profile comes back with constructor defaults for every child.
            if (Reader.IsEmptyElement) {
                Reader.Skip();
                return o;
            }
            // ReadStartElement consumes the start tag, and MoveToContent then skips whitespace and
            // comments so the loop test sees either the first child or the end tag.
            Reader.ReadStartElement();
            Reader.MoveToContent();
            // These two locals feed CheckReaderCount at the bottom of the loop, which lets the
            // base class notice a loop that has stopped moving the reader forward.
            int whileIterations0 = 0;
            int readerCount0 = ReaderCount;
            // Runs until the matching end tag, or until NodeType is 0, which is XmlNodeType.None,
            // the state the reader reports at the end of input. On a truncated document the loop
            // therefore stops, and the ReadEndElement call after it fails on the missing end tag.
            while (((Reader.NodeType != System.Xml.XmlNodeType.EndElement) 
                        && ((int)(Reader.NodeType) != 0))) {
                if ((Reader.NodeType == System.Xml.XmlNodeType.Element)) {
                    // Each branch checks its slot first, so only the first occurrence of a child
                    // is read; the local name and namespace are then compared by reference with
                    // their atoms.
                    if ((! paramsRead[0] && ((object)(Reader.LocalName) == (object)(id3_ConnectionData) && (object)(Reader.NamespaceURI) == (object)(id2_Item)))) {
                        // The ConnectionData element is read as the ConnectionPreferences type, so
                        // its own xsi:type check expects ConnectionPreferences, not
                        // ConnectionData.
                        o.ConnectionData = Read7_ConnectionPreferences(false, true);
                        paramsRead[0] = true;
                    }
                    else if ((! paramsRead[1] && ((object)(Reader.LocalName) == (object)(id4_Wans) && (object)(Reader.NamespaceURI) == (object)(id2_Item)))) {
                        // The Wans element becomes a WanDevices object, and each Wan child inside
                        // it becomes a WanDevice.
                        o.Wans = Read12_WanDevices(false, true);
                        paramsRead[1] = true;
                    }
                    else if ((! paramsRead[2] && ((object)(Reader.LocalName) == (object)(id5_Sims) && (object)(Reader.NamespaceURI) == (object)(id2_Item)))) {
                        // Sims holds a SimCards object with an IMSI attribute and repeated Sim
                        // children.
                        o.Sims = Read14_SimCards(false, true);
                        paramsRead[2] = true;
                    }
                    else if ((! paramsRead[3] && ((object)(Reader.LocalName) == (object)(id6_WLANs) && (object)(Reader.NamespaceURI) == (object)(id2_Item)))) {
                        // The upper-case WLANs element fills the Wlans member through
                        // Read17_WlanDevices; the names are matched case-sensitively, so a Wlans
                        // element would not match.
                        o.Wlans = Read17_WlanDevices(false, true);
                        paramsRead[3] = true;
                    }
                    else if ((! paramsRead[4] && ((object)(Reader.LocalName) == (object)(id7_BuildVersionInfo) && (object)(Reader.NamespaceURI) == (object)(id2_Item)))) {
                        // BuildVersionInfo carries a creation date and a version string, both as
                        // child elements.
                        o.BuildVersionInfo = Read18_BuildVersion(false, true);
                        paramsRead[4] = true;
                    }
                    else if ((! paramsRead[5] && ((object)(Reader.LocalName) == (object)(id8_UserButtons) && (object)(Reader.NamespaceURI) == (object)(id2_Item)))) {
                        // The UserButtons element is read as a QualaliaPrograms list.
                        o.UserButtons = Read27_QualaliaPrograms(false, true);
                        paramsRead[5] = true;
                    }
                    else if ((! paramsRead[6] && ((object)(Reader.LocalName) == (object)(id9_VPN) && (object)(Reader.NamespaceURI) == (object)(id2_Item)))) {
                        // The VPN element fills VPN through Read28_VpnDef, which mixes proxy
                        // attributes with VPN child elements.
                        o.VPN = Read28_VpnDef(false, true);
                        paramsRead[6] = true;
                    }
                    else if ((! paramsRead[7] && ((object)(Reader.LocalName) == (object)(id10_UpdateMobileConnect) && (object)(Reader.NamespaceURI) == (object)(id2_Item)))) {
                        // UpdateMobileConnect becomes an Updates object.
                        o.UpdateMobileConnect = Read29_Updates(false, true);
                        paramsRead[7] = true;
                    }
                    else if ((! paramsRead[8] && ((object)(Reader.LocalName) == (object)(id11_Locks) && (object)(Reader.NamespaceURI) == (object)(id2_Item)))) {
                        // This Locks child is the LockSettings wrapper; a Locks element nested
                        // inside it carries the actual L0LockMode value.
                        o.Locks = Read31_LockSettings(false, true);
                        paramsRead[8] = true;
                    }
                    else if ((! paramsRead[9] && ((object)(Reader.LocalName) == (object)(id12_Notification) && (object)(Reader.NamespaceURI) == (object)(id2_Item)))) {
                        o.Notification = Read32_Notifications(false, true);
                        paramsRead[9] = true;
                    }
                    else if ((! paramsRead[10] && ((object)(Reader.LocalName) == (object)(id13_Gui) && (object)(Reader.NamespaceURI) == (object)(id2_Item)))) {
                        // Gui is read as GuiSettings, which includes the nested Ribbon settings.
                        o.Gui = Read40_GuiSettings(false, true);
                        paramsRead[10] = true;
                    }
                    else if ((! paramsRead[11] && ((object)(Reader.LocalName) == (object)(id14_National) && (object)(Reader.NamespaceURI) == (object)(id2_Item)))) {
                        // National and International both use Read44_ServiceModules but have
                        // separate slots, 11 and 12, so each of them can appear once.
                        o.National = Read44_ServiceModules(false, true);
                        paramsRead[11] = true;
                    }
                    else if ((! paramsRead[12] && ((object)(Reader.LocalName) == (object)(id15_International) && (object)(Reader.NamespaceURI) == (object)(id2_Item)))) {
                        o.International = Read44_ServiceModules(false, true);
                        paramsRead[12] = true;
                    }
                    else if ((! paramsRead[13] && ((object)(Reader.LocalName) == (object)(id16_SwitchingBehaviour) && (object)(Reader.NamespaceURI) == (object)(id2_Item)))) {
                        // SwitchingBehaviour holds seventeen optional settings, all read from
                        // child elements.
                        o.SwitchingBehaviour = Read48_SwitchingBehaviourDef(false, true);
                        paramsRead[13] = true;
                    }
                    else if ((! paramsRead[14] && ((object)(Reader.LocalName) == (object)(id17_ABC) && (object)(Reader.NamespaceURI) == (object)(id2_Item)))) {
                        // The ABC element is read as AbcDef, which may hold a nested
                        // CorporateAnchorPoint.
                        o.ABC = Read50_AbcDef(false, true);
                        paramsRead[14] = true;
                    }
                    else if ((! paramsRead[15] && ((object)(Reader.LocalName) == (object)(id18_UsageData) && (object)(Reader.NamespaceURI) == (object)(id2_Item)))) {
                        // UsageData is read as a Usage object with usage history lists and limits.
                        o.UsageData = Read56_Usage(false, true);
                        paramsRead[15] = true;
                    }
                    else if ((! paramsRead[16] && ((object)(Reader.LocalName) == (object)(id19_WindowsLocs) && (object)(Reader.NamespaceURI) == (object)(id2_Item)))) {
                        // WindowsLocs is read as WindowsSettings with saved window positions and
                        // sizes.
                        o.WindowsLocs = Read59_WindowsSettings(false, true);
                        paramsRead[16] = true;
                    }
                    else if ((! paramsRead[17] && ((object)(Reader.LocalName) == (object)(id20_Registration) && (object)(Reader.NamespaceURI) == (object)(id2_Item)))) {
                        // Registration is read as RegistrationDef, whose data comes only from
                        // attributes.
                        o.Registration = Read61_RegistrationDef(false, true);
                        paramsRead[17] = true;
                    }
                    else if ((! paramsRead[18] && ((object)(Reader.LocalName) == (object)(id21_ConflictManagerType) && (object)(Reader.NamespaceURI) == (object)(id2_Item)))) {
                        // The only child kept as plain text. ReadElementString returns the
                        // element's text and moves past its end tag; an element with nested child
                        // elements makes it throw.
                        o.ConflictManagerType = Reader.ReadElementString();
                        paramsRead[18] = true;
                    }
                    else {
                        // Any other element, and also a repeat of one already read, goes to
                        // UnknownNode together with the list of expected names for the report.
                        UnknownNode(((object)(o)), @":ConnectionData, :Wans, :Sims, :WLANs, :BuildVersionInfo, :UserButtons, :VPN, :UpdateMobileConnect, :Locks, :Notification, :Gui, :National, :International, :SwitchingBehaviour, :ABC, :UsageData, :WindowsLocs, :Registration, :ConflictManagerType");
                    }
                }
                else {
                    // Text, CDATA and other non-element nodes between the children are reported
                    // the same way.
                    UnknownNode(((object)(o)), @":ConnectionData, :Wans, :Sims, :WLANs, :BuildVersionInfo, :UserButtons, :VPN, :UpdateMobileConnect, :Locks, :Notification, :Gui, :National, :International, :SwitchingBehaviour, :ABC, :UsageData, :WindowsLocs, :Registration, :ConflictManagerType");
                }
                // Skips whitespace after the child just handled, so the loop test sees the next
                // real node.
                Reader.MoveToContent();
                CheckReaderCount(ref whileIterations0, ref readerCount0);
            }
            // Consumes the root's end tag and leaves the reader on whatever follows it.
            ReadEndElement();
            return o;
        }
        
        /// <summary>
        /// Reads the registration state and two dates only from attributes. Any child element or
        /// text inside it is reported through UnknownNode with an empty expected-name list and then
        /// passed over.
        /// </summary>
        private Galrotro.Platform.MobileConnectProfile.RegistrationDef Read61_RegistrationDef(bool isNullable, bool checkType) {
            System.Xml.XmlQualifiedName xsiType = checkType ? GetXsiType() : null;
            bool isNull = false;
            if (isNullable) {
                isNull = ReadNull();
            }
            if (((checkType) & !(xsiType == null))) {
                if (((object)(xsiType.Name) != (object)(id22_RegistrationDef)
                            || (object)(xsiType.Namespace) != (object)(id2_Item))) {
                    throw CreateUnknownTypeException(xsiType);
                }
            }
            if (isNull) return null;
            Galrotro.Platform.MobileConnectProfile.RegistrationDef o;
            o = new Galrotro.Platform.MobileConnectProfile.RegistrationDef();
            bool[] paramsRead = new bool[3];
            while (Reader.MoveToNextAttribute()) {
                // Attribute checks use the same slot-and-atom pattern as the element checks, so
                // State, SubmissionDate and RegistrationDate each set their member at most once.
                if ((! paramsRead[0] && ((object)(Reader.LocalName) == (object)(id23_State) && (object)(Reader.NamespaceURI) == (object)(id2_Item)))) {
                    // State text must be one of three exact enum names; Read60 throws on anything
                    // else.
                    o.State = Read60_L0RegistrationState(Reader.Value);
                    paramsRead[0] = true;
                }
                else if ((! paramsRead[1] && ((object)(Reader.LocalName) == (object)(id24_SubmissionDate) && (object)(Reader.NamespaceURI) == (object)(id2_Item)))) {
                    // ToDateTime parses the xsd:dateTime text form; malformed text throws and ends
                    // the whole read.
                    o.SubmissionDate = ToDateTime(Reader.Value);
                    paramsRead[1] = true;
                }
                else if ((! paramsRead[2] && ((object)(Reader.LocalName) == (object)(id25_RegistrationDate) && (object)(Reader.NamespaceURI) == (object)(id2_Item)))) {
                    o.RegistrationDate = ToDateTime(Reader.Value);
                    paramsRead[2] = true;
                }
                else if (!IsXmlnsAttribute(Reader.Name)) {
                    UnknownNode(((object)(o)), @":State, :SubmissionDate, :RegistrationDate");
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
            int readerCount1 = ReaderCount;
            while (((Reader.NodeType != System.Xml.XmlNodeType.EndElement) 
                        && ((int)(Reader.NodeType) != 0))) {
                if ((Reader.NodeType == System.Xml.XmlNodeType.Element)) {
                    // No content is expected here, so every child element is reported and skipped.
                    UnknownNode(((object)(o)), "");
                }
                else {
                    // Stray text inside the element is reported the same way, and the loop carries
                    // on to the end tag.
                    UnknownNode(((object)(o)), "");
                }
                Reader.MoveToContent();
                CheckReaderCount(ref whileIterations1, ref readerCount1);
            }
            ReadEndElement();
            return o;
        }
        
        /// <summary>
        /// Matches the text case-sensitively, so Submitted is read while submitted throws through
        /// CreateUnknownConstantException; a misspelled value ends the whole read instead of
        /// falling back to a default.
        /// </summary>
        private Galrotro.Base.Contracts.L0RegistrationState Read60_L0RegistrationState(string s) {
            switch (s) {
                case "NotRegistered":
                    return Galrotro.Base.Contracts.L0RegistrationState.NotRegistered;
                case "Submitted":
                    return Galrotro.Base.Contracts.L0RegistrationState.Submitted;
                case "Completed":
                    return Galrotro.Base.Contracts.L0RegistrationState.Completed;
                default:
                    throw CreateUnknownConstantException(s, typeof(Galrotro.Base.Contracts.L0RegistrationState));
            }
        }
        
        /// <summary>
        /// Collects repeated Windows and Size elements into two lists and reads three integer
        /// screen values. The lists are created before any content is read, a_27 and a_31 point to
        /// them, and each matching child is appended in document order. The list branches do not
        /// test paramsRead, so every Windows or Size element is kept.
        /// </summary>
        private Galrotro.Base.Contracts.WindowsSettings Read59_WindowsSettings(bool isNullable, bool checkType) {
            System.Xml.XmlQualifiedName xsiType = checkType ? GetXsiType() : null;
            bool isNull = false;
            if (isNullable) {
                isNull = ReadNull();
            }
            if (((checkType) & !(xsiType == null))) {
                if (((object)(xsiType.Name) != (object)(id26_WindowsSettings)
                            || (object)(xsiType.Namespace) != (object)(id2_Item))) {
                    throw CreateUnknownTypeException(xsiType);
                }
            }
            if (isNull) return null;
            Galrotro.Base.Contracts.WindowsSettings o;
            o = new Galrotro.Base.Contracts.WindowsSettings();
            // The list is created only if the constructor left it null; a list the type already
            // creates is reused and appended to.
            if ((o.ListOfWindows == null)) {
                o.ListOfWindows = new System.Collections.Generic.List<Galrotro.Base.Contracts.Location>();
            }
            System.Collections.Generic.List<Galrotro.Base.Contracts.Location> a_27 = (System.Collections.Generic.List<Galrotro.Base.Contracts.Location>)o.ListOfWindows;
            if ((o.ListOfSizes == null)) {
                o.ListOfSizes = new System.Collections.Generic.List<Galrotro.Base.Contracts.FormSize>();
            }
            System.Collections.Generic.List<Galrotro.Base.Contracts.FormSize> a_31 = (System.Collections.Generic.List<Galrotro.Base.Contracts.FormSize>)o.ListOfSizes;
            // Slots 0 and 1 stand for the two lists and are never set; only slots 2 to 4 guard the
            // single integer elements.
            bool[] paramsRead = new bool[5];
            while (Reader.MoveToNextAttribute()) {
                if (!IsXmlnsAttribute(Reader.Name)) {
                    UnknownNode(((object)(o)));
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
            int readerCount2 = ReaderCount;
            while (((Reader.NodeType != System.Xml.XmlNodeType.EndElement) 
                        && ((int)(Reader.NodeType) != 0))) {
                if ((Reader.NodeType == System.Xml.XmlNodeType.Element)) {
                    if (((object)(Reader.LocalName) == (object)(id27_Windows) && (object)(Reader.NamespaceURI) == (object)(id2_Item))) {
                        // When the list exists, each Windows element becomes a Location appended
                        // in document order; if it were null, the element would be skipped as a
                        // whole.
                        if ((a_27 == null)) Reader.Skip();
                        else a_27.Add(Read57_Location(false, true));
                    }
                    else if (((object)(Reader.LocalName) == (object)(id28_Size) && (object)(Reader.NamespaceURI) == (object)(id2_Item))) {
                        // Each Size element becomes a FormSize appended to ListOfSizes, so three
                        // Size elements give a list of three.
                        if ((a_31 == null)) Reader.Skip();
                        else a_31.Add(Read58_FormSize(false, true));
                    }
                    else if ((! paramsRead[2] && ((object)(Reader.LocalName) == (object)(id29_PrimaryScreenHeight) && (object)(Reader.NamespaceURI) == (object)(id2_Item)))) {
                        // XmlConvert.ToInt32 takes optional surrounding whitespace and a sign:
                        // 1080 parses, while 1080px or 2147483648 throws.
                        o.PrimaryScreenHeight = System.Xml.XmlConvert.ToInt32(Reader.ReadElementString());
                        paramsRead[2] = true;
                    }
                    else if ((! paramsRead[3] && ((object)(Reader.LocalName) == (object)(id30_PrimaryScreenWidth) && (object)(Reader.NamespaceURI) == (object)(id2_Item)))) {
                        o.PrimaryScreenWidth = System.Xml.XmlConvert.ToInt32(Reader.ReadElementString());
                        paramsRead[3] = true;
                    }
                    else if ((! paramsRead[4] && ((object)(Reader.LocalName) == (object)(id31_NumberOfScreens) && (object)(Reader.NamespaceURI) == (object)(id2_Item)))) {
                        // NumberOfScreens is stored as parsed; nothing here checks it against the
                        // number of Windows entries.
                        o.NumberOfScreens = System.Xml.XmlConvert.ToInt32(Reader.ReadElementString());
                        paramsRead[4] = true;
                    }
                    else {
                        // Unknown elements are reported with the five expected names and skipped,
                        // and the loop goes on.
                        UnknownNode(((object)(o)), @":Windows, :Size, :PrimaryScreenHeight, :PrimaryScreenWidth, :NumberOfScreens");
                    }
                }
                else {
                    UnknownNode(((object)(o)), @":Windows, :Size, :PrimaryScreenHeight, :PrimaryScreenWidth, :NumberOfScreens");
                }
                Reader.MoveToContent();
                CheckReaderCount(ref whileIterations2, ref readerCount2);
            }
            ReadEndElement();
            return o;
        }
        
        /// <summary>
        /// Reads a named width and height pair from the Name, Width and Height attributes. An
        /// attribute that is missing leaves the constructor's value for that member, and any child
        /// content is reported as unknown.
        /// </summary>
        private Galrotro.Base.Contracts.FormSize Read58_FormSize(bool isNullable, bool checkType) {
            System.Xml.XmlQualifiedName xsiType = checkType ? GetXsiType() : null;
            bool isNull = false;
            if (isNullable) {
                isNull = ReadNull();
            }
            if (((checkType) & !(xsiType == null))) {
                if (((object)(xsiType.Name) != (object)(id32_FormSize)
                            || (object)(xsiType.Namespace) != (object)(id2_Item))) {
                    throw CreateUnknownTypeException(xsiType);
                }
            }
            if (isNull) return null;
            Galrotro.Base.Contracts.FormSize o;
            o = new Galrotro.Base.Contracts.FormSize();
            bool[] paramsRead = new bool[3];
            while (Reader.MoveToNextAttribute()) {
                if ((! paramsRead[0] && ((object)(Reader.LocalName) == (object)(id33_Name) && (object)(Reader.NamespaceURI) == (object)(id2_Item)))) {
                    // Name is taken as the raw attribute text, with no trimming.
                    o.Name = Reader.Value;
                    paramsRead[0] = true;
                }
                else if ((! paramsRead[1] && ((object)(Reader.LocalName) == (object)(id34_Width) && (object)(Reader.NamespaceURI) == (object)(id2_Item)))) {
                    // Width goes through XmlConvert.ToInt32, so 800.5 throws instead of being
                    // truncated to 800.
                    o.Width = System.Xml.XmlConvert.ToInt32(Reader.Value);
                    paramsRead[1] = true;
                }
                else if ((! paramsRead[2] && ((object)(Reader.LocalName) == (object)(id35_Height) && (object)(Reader.NamespaceURI) == (object)(id2_Item)))) {
                    // Height is parsed the same way as Width, with no check on its range.
                    o.Height = System.Xml.XmlConvert.ToInt32(Reader.Value);
                    paramsRead[2] = true;
                }
                else if (!IsXmlnsAttribute(Reader.Name)) {
                    UnknownNode(((object)(o)), @":Name, :Width, :Height");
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
            int readerCount3 = ReaderCount;
            while (((Reader.NodeType != System.Xml.XmlNodeType.EndElement) 
                        && ((int)(Reader.NodeType) != 0))) {
                if ((Reader.NodeType == System.Xml.XmlNodeType.Element)) {
                    UnknownNode(((object)(o)), "");
                }
                else {
                    UnknownNode(((object)(o)), "");
                }
                Reader.MoveToContent();
                CheckReaderCount(ref whileIterations3, ref readerCount3);
            }
            ReadEndElement();
            return o;
        }
        
        /// <summary>
        /// Reads a named position from the Name, X and Y attributes, with the same attribute-only
        /// shape as Read58_FormSize.
        /// </summary>
        private Galrotro.Base.Contracts.Location Read57_Location(bool isNullable, bool checkType) {
            System.Xml.XmlQualifiedName xsiType = checkType ? GetXsiType() : null;
            bool isNull = false;
            if (isNullable) {
                isNull = ReadNull();
            }
            if (((checkType) & !(xsiType == null))) {
                if (((object)(xsiType.Name) != (object)(id36_Location)
                            || (object)(xsiType.Namespace) != (object)(id2_Item))) {
                    throw CreateUnknownTypeException(xsiType);
                }
            }
            if (isNull) return null;
            Galrotro.Base.Contracts.Location o;
            o = new Galrotro.Base.Contracts.Location();
            bool[] paramsRead = new bool[3];
            while (Reader.MoveToNextAttribute()) {
                if ((! paramsRead[0] && ((object)(Reader.LocalName) == (object)(id33_Name) && (object)(Reader.NamespaceURI) == (object)(id2_Item)))) {
                    o.Name = Reader.Value;
                    paramsRead[0] = true;
                }
                else if ((! paramsRead[1] && ((object)(Reader.LocalName) == (object)(id37_X) && (object)(Reader.NamespaceURI) == (object)(id2_Item)))) {
                    // X and Y accept a leading sign, so -1920 parses; values outside the int range
                    // throw.
                    o.X = System.Xml.XmlConvert.ToInt32(Reader.Value);
                    paramsRead[1] = true;
                }
                else if ((! paramsRead[2] && ((object)(Reader.LocalName) == (object)(id38_Y) && (object)(Reader.NamespaceURI) == (object)(id2_Item)))) {
                    o.Y = System.Xml.XmlConvert.ToInt32(Reader.Value);
                    paramsRead[2] = true;
                }
                else if (!IsXmlnsAttribute(Reader.Name)) {
                    UnknownNode(((object)(o)), @":Name, :X, :Y");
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
            int readerCount4 = ReaderCount;
            while (((Reader.NodeType != System.Xml.XmlNodeType.EndElement) 
                        && ((int)(Reader.NodeType) != 0))) {
                if ((Reader.NodeType == System.Xml.XmlNodeType.Element)) {
                    UnknownNode(((object)(o)), "");
                }
                else {
                    UnknownNode(((object)(o)), "");
                }
                Reader.MoveToContent();
                CheckReaderCount(ref whileIterations4, ref readerCount4);
            }
            ReadEndElement();
            return o;
        }
        
        /// <summary>
        /// Mixes one attribute, FirstConnect, with child elements: repeated Wan and Wlan elements
        /// build two history lists, WWAN and WLAN each hold one UsageLimit, and four counters and a
        /// Properties bag follow. Names are matched case-sensitively, so Wan and WWAN, and Wlan and
        /// WLAN, are separate branches.
        /// </summary>
        private Galrotro.Platform.Usage Read56_Usage(bool isNullable, bool checkType) {
            System.Xml.XmlQualifiedName xsiType = checkType ? GetXsiType() : null;
            bool isNull = false;
            if (isNullable) {
                isNull = ReadNull();
            }
            if (((checkType) & !(xsiType == null))) {
                if (((object)(xsiType.Name) != (object)(id39_Usage)
                            || (object)(xsiType.Namespace) != (object)(id2_Item))) {
                    throw CreateUnknownTypeException(xsiType);
                }
            }
            if (isNull) return null;
            Galrotro.Platform.Usage o;
            o = new Galrotro.Platform.Usage();
            // WanList and WlanList are created only when null, and a_32 and a_34 point to them for
            // the appends in the loop.
            if ((o.WanList == null)) {
                o.WanList = new System.Collections.Generic.List<Galrotro.Data.UsageMobile>();
            }
            System.Collections.Generic.List<Galrotro.Data.UsageMobile> a_32 = (System.Collections.Generic.List<Galrotro.Data.UsageMobile>)o.WanList;
            if ((o.WlanList == null)) {
                o.WlanList = new System.Collections.Generic.List<Galrotro.Data.UsageCommon>();
            }
            System.Collections.Generic.List<Galrotro.Data.UsageCommon> a_34 = (System.Collections.Generic.List<Galrotro.Data.UsageCommon>)o.WlanList;
            // Eleven slots: 0 and 1 stand for the two lists and are never set, 4 holds the
            // FirstConnect attribute, and 2, 3 and 5 to 10 guard the single elements.
            bool[] paramsRead = new bool[11];
            while (Reader.MoveToNextAttribute()) {
                if ((! paramsRead[4] && ((object)(Reader.LocalName) == (object)(id40_FirstConnect) && (object)(Reader.NamespaceURI) == (object)(id2_Item)))) {
                    // XmlConvert.ToBoolean takes only true, false, 1 or 0, so FirstConnect="True"
                    // throws.
                    o.FirstConnect = System.Xml.XmlConvert.ToBoolean(Reader.Value);
                    paramsRead[4] = true;
                }
                else if (!IsXmlnsAttribute(Reader.Name)) {
                    UnknownNode(((object)(o)), @":FirstConnect");
                }
            }
            Reader.MoveToElement();
            if (Reader.IsEmptyElement) {
                Reader.Skip();
                return o;
            }
            Reader.ReadStartElement();
            Reader.MoveToContent();
            int whileIterations5 = 0;
            int readerCount5 = ReaderCount;
            while (((Reader.NodeType != System.Xml.XmlNodeType.EndElement) 
                        && ((int)(Reader.NodeType) != 0))) {
                if ((Reader.NodeType == System.Xml.XmlNodeType.Element)) {
                    if (((object)(Reader.LocalName) == (object)(id41_Wan) && (object)(Reader.NamespaceURI) == (object)(id2_Item))) {
                        // Wan items are read as UsageMobile, the subtype that adds roaming, IMEI,
                        // IMSI, operator and account attributes.
                        if ((a_32 == null)) Reader.Skip();
                        else a_32.Add(Read52_UsageMobile(false, true));
                    }
                    else if (((object)(Reader.LocalName) == (object)(id42_Wlan) && (object)(Reader.NamespaceURI) == (object)(id2_Item))) {
                        // Wlan items go through Read51_UsageCommon, which still returns a
                        // UsageMobile if the element carries that xsi:type.
                        if ((a_34 == null)) Reader.Skip();
                        else a_34.Add(Read51_UsageCommon(false, true));
                    }
                    else if ((! paramsRead[2] && ((object)(Reader.LocalName) == (object)(id43_WWAN) && (object)(Reader.NamespaceURI) == (object)(id2_Item)))) {
                        // WWAN and WLAN both use Read55_UsageLimit but fill different members,
                        // each at most once.
                        o.WWAN = Read55_UsageLimit(false, true);
                        paramsRead[2] = true;
                    }
                    else if ((! paramsRead[3] && ((object)(Reader.LocalName) == (object)(id44_WLAN) && (object)(Reader.NamespaceURI) == (object)(id2_Item)))) {
                        o.WLAN = Read55_UsageLimit(false, true);
                        paramsRead[3] = true;
                    }
                    else if ((! paramsRead[5] && ((object)(Reader.LocalName) == (object)(id45_ShowWlanUsage) && (object)(Reader.NamespaceURI) == (object)(id2_Item)))) {
                        // ShowWlanUsage is element text parsed as an xsd:boolean, so a value of 1
                        // sets it to true.
                        o.ShowWlanUsage = System.Xml.XmlConvert.ToBoolean(Reader.ReadElementString());
                        paramsRead[5] = true;
                    }
                    else if ((! paramsRead[6] && ((object)(Reader.LocalName) == (object)(id46_CurrentalvoZoUsageVolume) && (object)(Reader.NamespaceURI) == (object)(id2_Item)))) {
                        // The four usage counters are 64-bit, so XmlConvert.ToInt64 parses values
                        // beyond the 32-bit range such as 5000000000; text with a fraction, such
                        // as 1.5, throws.
                        o.CurrentalvoZoUsageVolume = System.Xml.XmlConvert.ToInt64(Reader.ReadElementString());
                        paramsRead[6] = true;
                    }
                    else if ((! paramsRead[7] && ((object)(Reader.LocalName) == (object)(id47_CurrentWlanUsageVolume) && (object)(Reader.NamespaceURI) == (object)(id2_Item)))) {
                        o.CurrentWlanUsageVolume = System.Xml.XmlConvert.ToInt64(Reader.ReadElementString());
                        paramsRead[7] = true;
                    }
                    else if ((! paramsRead[8] && ((object)(Reader.LocalName) == (object)(id48_CurrentalvoZoUsageTime) && (object)(Reader.NamespaceURI) == (object)(id2_Item)))) {
                        o.CurrentalvoZoUsageTime = System.Xml.XmlConvert.ToInt64(Reader.ReadElementString());
                        paramsRead[8] = true;
                    }
                    else if ((! paramsRead[9] && ((object)(Reader.LocalName) == (object)(id49_CurrentWlanUsageTime) && (object)(Reader.NamespaceURI) == (object)(id2_Item)))) {
                        o.CurrentWlanUsageTime = System.Xml.XmlConvert.ToInt64(Reader.ReadElementString());
                        paramsRead[9] = true;
                    }
                    else if ((! paramsRead[10] && ((object)(Reader.LocalName) == (object)(id50_Properties) && (object)(Reader.NamespaceURI) == (object)(id2_Item)))) {
                        // Properties uses the shared GenericProperties reader, so its Prop
                        // children become key/value entries.
                        o.Properties = Read24_GenericProperties(false, true);
                        paramsRead[10] = true;
                    }
                    else {
                        UnknownNode(((object)(o)), @":Wan, :Wlan, :WWAN, :WLAN, :ShowWlanUsage, :CurrentalvoZoUsageVolume, :CurrentWlanUsageVolume, :CurrentalvoZoUsageTime, :CurrentWlanUsageTime, :Properties");
                    }
                }
                else {
                    UnknownNode(((object)(o)), @":Wan, :Wlan, :WWAN, :WLAN, :ShowWlanUsage, :CurrentalvoZoUsageVolume, :CurrentWlanUsageVolume, :CurrentalvoZoUsageTime, :CurrentWlanUsageTime, :Properties");
                }
                Reader.MoveToContent();
                CheckReaderCount(ref whileIterations5, ref readerCount5);
            }
            ReadEndElement();
            return o;
        }

        /// <summary>
        /// Builds a key/value bag from the Default attribute plus any number of Prop children, each
        /// appended to Props in document order. Keys are not checked for duplicates, so two Prop
        /// elements with the same Key both end up in the list, in document order.
        /// </summary>
        private Galrotro.Platform.GenericProperties Read24_GenericProperties(bool isNullable, bool checkType) {
            System.Xml.XmlQualifiedName xsiType = checkType ? GetXsiType() : null;
            bool isNull = false;
            if (isNullable) {
                isNull = ReadNull();
            }
            if (((checkType) & !(xsiType == null))) {
                if (((object)(xsiType.Name) != (object)(id51_GenericProperties)
                            || (object)(xsiType.Namespace) != (object)(id2_Item))) {
                    throw CreateUnknownTypeException(xsiType);
                }
            }
            if (isNull) return null;
            Galrotro.Platform.GenericProperties o;
            o = new Galrotro.Platform.GenericProperties();
            // Props is created only when the constructor left it null, and a_1 points to it so
            // parsed items go straight into the object's list.
            if ((o.Props == null)) {
                o.Props = new System.Collections.Generic.List<Galrotro.Platform.GenericProperty>();
            }
            System.Collections.Generic.List<Galrotro.Platform.GenericProperty> a_1 = (System.Collections.Generic.List<Galrotro.Platform.GenericProperty>)o.Props;
            // Slot 0 guards the Default attribute; slot 1 stands for the Props list and is never
            // set.
            bool[] paramsRead = new bool[2];
            while (Reader.MoveToNextAttribute()) {
                if ((! paramsRead[0] && ((object)(Reader.LocalName) == (object)(id52_Default) && (object)(Reader.NamespaceURI) == (object)(id2_Item)))) {
                    // Default is kept as raw text, with no conversion.
                    o.Default = Reader.Value;
                    paramsRead[0] = true;
                }
                else if (!IsXmlnsAttribute(Reader.Name)) {
                    UnknownNode(((object)(o)), @":Default");
                }
            }
            Reader.MoveToElement();
            if (Reader.IsEmptyElement) {
                Reader.Skip();
                return o;
            }
            Reader.ReadStartElement();
            Reader.MoveToContent();
            int whileIterations6 = 0;
            int readerCount6 = ReaderCount;
            while (((Reader.NodeType != System.Xml.XmlNodeType.EndElement) 
                        && ((int)(Reader.NodeType) != 0))) {
                if ((Reader.NodeType == System.Xml.XmlNodeType.Element)) {
                    if (((object)(Reader.LocalName) == (object)(id53_Prop) && (object)(Reader.NamespaceURI) == (object)(id2_Item))) {
                        // Each Prop element is read by Read23_GenericProperty and appended; unlike
                        // single-value members, any number are accepted.
                        if ((a_1 == null)) Reader.Skip();
                        else a_1.Add(Read23_GenericProperty(false, true));
                    }
                    else {
                        UnknownNode(((object)(o)), @":Prop");
                    }
                }
                else {
                    UnknownNode(((object)(o)), @":Prop");
                }
                Reader.MoveToContent();
                CheckReaderCount(ref whileIterations6, ref readerCount6);
            }
            ReadEndElement();
            return o;
        }
        
        /// <summary>
        /// Reads one property from its Key and Val attributes, both taken verbatim as strings, with
        /// no trimming or type conversion. An element without them keeps whatever the
        /// GenericProperty constructor set, and child content is reported as unknown.
        /// </summary>
        private Galrotro.Platform.GenericProperty Read23_GenericProperty(bool isNullable, bool checkType) {
            System.Xml.XmlQualifiedName xsiType = checkType ? GetXsiType() : null;
            bool isNull = false;
            if (isNullable) {
                isNull = ReadNull();
            }
            if (((checkType) & !(xsiType == null))) {
                if (((object)(xsiType.Name) != (object)(id54_GenericProperty)
                            || (object)(xsiType.Namespace) != (object)(id2_Item))) {
                    throw CreateUnknownTypeException(xsiType);
                }
            }
            if (isNull) return null;
            Galrotro.Platform.GenericProperty o;
            o = new Galrotro.Platform.GenericProperty();
            bool[] paramsRead = new bool[2];
            while (Reader.MoveToNextAttribute()) {
                if ((! paramsRead[0] && ((object)(Reader.LocalName) == (object)(id55_Key) && (object)(Reader.NamespaceURI) == (object)(id2_Item)))) {
                    o.Key = Reader.Value;
                    paramsRead[0] = true;
                }
                else if ((! paramsRead[1] && ((object)(Reader.LocalName) == (object)(id56_Val) && (object)(Reader.NamespaceURI) == (object)(id2_Item)))) {
                    o.Val = Reader.Value;
                    paramsRead[1] = true;
                }
                else if (!IsXmlnsAttribute(Reader.Name)) {
                    UnknownNode(((object)(o)), @":Key, :Val");
                }
            }
            Reader.MoveToElement();
            if (Reader.IsEmptyElement) {
                Reader.Skip();
                return o;
            }
            Reader.ReadStartElement();
            Reader.MoveToContent();
            int whileIterations7 = 0;
            int readerCount7 = ReaderCount;
            while (((Reader.NodeType != System.Xml.XmlNodeType.EndElement) 
                        && ((int)(Reader.NodeType) != 0))) {
                if ((Reader.NodeType == System.Xml.XmlNodeType.Element)) {
                    UnknownNode(((object)(o)), "");
                }
                else {
                    UnknownNode(((object)(o)), "");
                }
                Reader.MoveToContent();
                CheckReaderCount(ref whileIterations7, ref readerCount7);
            }
            ReadEndElement();
            return o;
        }
        
        /// <summary>
        /// Reads a usage limit from ten short attributes: Data and Time as 64-bit counts, UseData,
        /// WarnBefore and WarnWhen as booleans, Prevent as a TFU value, StartDay as an int, TH as a
        /// double into Threshold, and HH and MB as booleans into ShowHours and ShowMB. It takes no
        /// child content.
        /// </summary>
        private Galrotro.Platform.UsageLimit Read55_UsageLimit(bool isNullable, bool checkType) {
            System.Xml.XmlQualifiedName xsiType = checkType ? GetXsiType() : null;
            bool isNull = false;
            if (isNullable) {
                isNull = ReadNull();
            }
            if (((checkType) & !(xsiType == null))) {
                if (((object)(xsiType.Name) != (object)(id57_UsageLimit)
                            || (object)(xsiType.Namespace) != (object)(id2_Item))) {
                    throw CreateUnknownTypeException(xsiType);
                }
            }
            if (isNull) return null;
            Galrotro.Platform.UsageLimit o;
            o = new Galrotro.Platform.UsageLimit();
            bool[] paramsRead = new bool[10];
            while (Reader.MoveToNextAttribute()) {
                if ((! paramsRead[0] && ((object)(Reader.LocalName) == (object)(id58_Data) && (object)(Reader.NamespaceURI) == (object)(id2_Item)))) {
                    // Data and Time go through XmlConvert.ToInt64, so 3000000000 fits, while a
                    // value with a unit suffix such as 3GB throws.
                    o.Data = System.Xml.XmlConvert.ToInt64(Reader.Value);
                    paramsRead[0] = true;
                }
                else if ((! paramsRead[1] && ((object)(Reader.LocalName) == (object)(id59_Time) && (object)(Reader.NamespaceURI) == (object)(id2_Item)))) {
                    o.Time = System.Xml.XmlConvert.ToInt64(Reader.Value);
                    paramsRead[1] = true;
                }
                else if ((! paramsRead[2] && ((object)(Reader.LocalName) == (object)(id60_UseData) && (object)(Reader.NamespaceURI) == (object)(id2_Item)))) {
                    o.UseData = System.Xml.XmlConvert.ToBoolean(Reader.Value);
                    paramsRead[2] = true;
                }
                else if ((! paramsRead[3] && ((object)(Reader.LocalName) == (object)(id61_Prevent) && (object)(Reader.NamespaceURI) == (object)(id2_Item)))) {
                    // Prevent is tri-state text (Unknown, False or True) converted by Read53_TFU.
                    // Its capitalised words differ from the xsd:boolean text of the other flags,
                    // so Prevent="true" throws there.
                    o.Prevent = Read53_TFU(Reader.Value);
                    paramsRead[3] = true;
                }
                else if ((! paramsRead[4] && ((object)(Reader.LocalName) == (object)(id62_WarnBefore) && (object)(Reader.NamespaceURI) == (object)(id2_Item)))) {
                    // XmlConvert.ToBoolean takes true, false, 1 or 0 after trimming whitespace, so
                    // WarnBefore="1" sets true, while yes or True throws.
                    o.WarnBefore = System.Xml.XmlConvert.ToBoolean(Reader.Value);
                    paramsRead[4] = true;
                }
                else if ((! paramsRead[5] && ((object)(Reader.LocalName) == (object)(id63_WarnWhen) && (object)(Reader.NamespaceURI) == (object)(id2_Item)))) {
                    o.WarnWhen = System.Xml.XmlConvert.ToBoolean(Reader.Value);
                    paramsRead[5] = true;
                }
                else if ((! paramsRead[6] && ((object)(Reader.LocalName) == (object)(id64_StartDay) && (object)(Reader.NamespaceURI) == (object)(id2_Item)))) {
                    // StartDay is stored as any int; nothing here checks its range, so 0 or 45 are
                    // kept as given.
                    o.StartDay = System.Xml.XmlConvert.ToInt32(Reader.Value);
                    paramsRead[6] = true;
                }
                else if ((! paramsRead[7] && ((object)(Reader.LocalName) == (object)(id65_TH) && (object)(Reader.NamespaceURI) == (object)(id2_Item)))) {
                    o.Threshold = System.Xml.XmlConvert.ToDouble(Reader.Value);
                    paramsRead[7] = true;
                }
                else if ((! paramsRead[8] && ((object)(Reader.LocalName) == (object)(id66_HH) && (object)(Reader.NamespaceURI) == (object)(id2_Item)))) {
                    // HH and MB are display switches parsed as xsd:booleans.
                    o.ShowHours = System.Xml.XmlConvert.ToBoolean(Reader.Value);
                    paramsRead[8] = true;
                }
                else if ((! paramsRead[9] && ((object)(Reader.LocalName) == (object)(id67_MB) && (object)(Reader.NamespaceURI) == (object)(id2_Item)))) {
                    o.ShowMB = System.Xml.XmlConvert.ToBoolean(Reader.Value);
                    paramsRead[9] = true;
                }
                else if (!IsXmlnsAttribute(Reader.Name)) {
                    UnknownNode(((object)(o)), @":Data, :Time, :UseData, :Prevent, :WarnBefore, :WarnWhen, :StartDay, :TH, :HH, :MB");
                }
            }
            Reader.MoveToElement();
            if (Reader.IsEmptyElement) {
                Reader.Skip();
                return o;
            }
            Reader.ReadStartElement();
            Reader.MoveToContent();
            int whileIterations8 = 0;
            int readerCount8 = ReaderCount;
            while (((Reader.NodeType != System.Xml.XmlNodeType.EndElement) 
                        && ((int)(Reader.NodeType) != 0))) {
                if ((Reader.NodeType == System.Xml.XmlNodeType.Element)) {
                    UnknownNode(((object)(o)), "");
                }
                else {
                    UnknownNode(((object)(o)), "");
                }
                Reader.MoveToContent();
                CheckReaderCount(ref whileIterations8, ref readerCount8);
            }
            ReadEndElement();
            return o;
        }
        
        /// <summary>
        /// Maps three exact, capitalised strings to TFU. Because the match is case-sensitive, True
        /// parses while true throws; this is the reverse of XmlConvert.ToBoolean, which reads the
        /// other flags.
        /// </summary>
        private Galrotro.Data.TFU Read53_TFU(string s) {
            switch (s) {
                case "Unknown":
                    return Galrotro.Data.TFU.Unknown;
                case "False":
                    return Galrotro.Data.TFU.False;
                case "True":
                    return Galrotro.Data.TFU.True;
                default:
                    throw CreateUnknownConstantException(s, typeof(Galrotro.Data.TFU));
            }
        }

        /// <summary>
        /// Reads one usage history entry from nine attributes. If the element declares xsi:type
        /// UsageMobile, reading passes to Read52 so the subtype's extra attributes are kept; any
        /// other foreign xsi:type throws.
        /// </summary>
        private Galrotro.Data.UsageCommon Read51_UsageCommon(bool isNullable, bool checkType) {
            System.Xml.XmlQualifiedName xsiType = checkType ? GetXsiType() : null;
            bool isNull = false;
            if (isNullable) {
                isNull = ReadNull();
            }
            if (((checkType) & !(xsiType == null))) {
                if (((object)(xsiType.Name) != (object)(id68_UsageCommon)
                            || (object)(xsiType.Namespace) != (object)(id2_Item))) {
                    // Hand-off to the derived type: checkType false stops Read52 from reading
                    // xsi:type again, since it has already been checked here.
                    if ((((object)(xsiType.Name) == (object)(id69_UsageMobile)) 
                                && ((object)(xsiType.Namespace) == (object)(id2_Item)))) {
                        return Read52_UsageMobile(isNullable, false);
                    }
                    throw CreateUnknownTypeException(xsiType);
                }
            }
            if (isNull) return null;
            Galrotro.Data.UsageCommon o;
            o = new Galrotro.Data.UsageCommon();
            // Nine slots, one per attribute, in the order T, ST, Dn, Up, ReVo, ReDu, Show, Err,
            // Dur.
            bool[] paramsRead = new bool[9];
            while (Reader.MoveToNextAttribute()) {
                if ((! paramsRead[0] && ((object)(Reader.LocalName) == (object)(id70_T) && (object)(Reader.NamespaceURI) == (object)(id2_Item)))) {
                    // T is parsed through the RankModuleType table. ToEnum also takes several
                    // space-separated names and ORs their values, so LAN WWAN gives LAN | WWAN.
                    o.Bearer = Read41_RankModuleType(Reader.Value);
                    paramsRead[0] = true;
                }
                else if ((! paramsRead[1] && ((object)(Reader.LocalName) == (object)(id71_ST) && (object)(Reader.NamespaceURI) == (object)(id2_Item)))) {
                    // ST fills Start through ToDateTime, which parses the xsd:dateTime text form.
                    o.Start = ToDateTime(Reader.Value);
                    paramsRead[1] = true;
                }
                else if ((! paramsRead[2] && ((object)(Reader.LocalName) == (object)(id72_Dn) && (object)(Reader.NamespaceURI) == (object)(id2_Item)))) {
                    // Dn and Up fill the Down and Up counters as longs, which holds totals beyond
                    // the 32-bit range.
                    o.Down = System.Xml.XmlConvert.ToInt64(Reader.Value);
                    paramsRead[2] = true;
                }
                else if ((! paramsRead[3] && ((object)(Reader.LocalName) == (object)(id73_Up) && (object)(Reader.NamespaceURI) == (object)(id2_Item)))) {
                    o.Up = System.Xml.XmlConvert.ToInt64(Reader.Value);
                    paramsRead[3] = true;
                }
                else if ((! paramsRead[4] && ((object)(Reader.LocalName) == (object)(id74_ReVo) && (object)(Reader.NamespaceURI) == (object)(id2_Item)))) {
                    // ReVo and ReDu are longs stored in VolumeAtReset and DurationAtReset.
                    o.VolumeAtReset = System.Xml.XmlConvert.ToInt64(Reader.Value);
                    paramsRead[4] = true;
                }
                else if ((! paramsRead[5] && ((object)(Reader.LocalName) == (object)(id75_ReDu) && (object)(Reader.NamespaceURI) == (object)(id2_Item)))) {
                    o.DurationAtReset = System.Xml.XmlConvert.ToInt64(Reader.Value);
                    paramsRead[5] = true;
                }
                else if ((! paramsRead[6] && ((object)(Reader.LocalName) == (object)(id76_Show) && (object)(Reader.NamespaceURI) == (object)(id2_Item)))) {
                    // Show is an xsd:boolean stored in ShowEntry.
                    o.ShowEntry = System.Xml.XmlConvert.ToBoolean(Reader.Value);
                    paramsRead[6] = true;
                }
                else if ((! paramsRead[7] && ((object)(Reader.LocalName) == (object)(id77_Err) && (object)(Reader.NamespaceURI) == (object)(id2_Item)))) {
                    // Err is kept as free text in DisconnectReason, with no conversion.
                    o.DisconnectReason = Reader.Value;
                    paramsRead[7] = true;
                }
                else if ((! paramsRead[8] && ((object)(Reader.LocalName) == (object)(id78_Dur) && (object)(Reader.NamespaceURI) == (object)(id2_Item)))) {
                    // Dur is a long stored in Duration.
                    o.Duration = System.Xml.XmlConvert.ToInt64(Reader.Value);
                    paramsRead[8] = true;
                }
                else if (!IsXmlnsAttribute(Reader.Name)) {
                    UnknownNode(((object)(o)), @":T, :ST, :Dn, :Up, :ReVo, :ReDu, :Show, :Err, :Dur");
                }
            }
            Reader.MoveToElement();
            if (Reader.IsEmptyElement) {
                Reader.Skip();
                return o;
            }
            Reader.ReadStartElement();
            Reader.MoveToContent();
            int whileIterations9 = 0;
            int readerCount9 = ReaderCount;
            while (((Reader.NodeType != System.Xml.XmlNodeType.EndElement) 
                        && ((int)(Reader.NodeType) != 0))) {
                if ((Reader.NodeType == System.Xml.XmlNodeType.Element)) {
                    UnknownNode(((object)(o)), "");
                }
                else {
                    UnknownNode(((object)(o)), "");
                }
                Reader.MoveToContent();
                CheckReaderCount(ref whileIterations9, ref readerCount9);
            }
            ReadEndElement();
            return o;
        }

        /// <summary>
        /// Builds the RankModuleType name-to-value table on first use and then returns the cached
        /// instance. Values are widened to long because ToEnum works with long values.
        /// Hashtable.Add throws on a duplicate key, so each name may be added only once.
        /// </summary>
        internal System.Collections.Hashtable RankModuleTypeValues {
            get {
                if ((this._RankModuleTypeValues == null)) {
                    System.Collections.Hashtable h = new System.Collections.Hashtable();
                    h.Add("None", ((long)(Galrotro.Data.RankModuleType.None)));
                    h.Add("LAN", ((long)(Galrotro.Data.RankModuleType.LAN)));
                    h.Add("PreferredWLAN", ((long)(Galrotro.Data.RankModuleType.PreferredWLAN)));
                    h.Add("WWAN", ((long)(Galrotro.Data.RankModuleType.WWAN)));
                    h.Add("WebSessions", ((long)(Galrotro.Data.RankModuleType.WebSessions)));
                    h.Add("OtherWLAN", ((long)(Galrotro.Data.RankModuleType.OtherWLAN)));
                    h.Add("DialUp", ((long)(Galrotro.Data.RankModuleType.DialUp)));
                    this._RankModuleTypeValues = h;
                }
                return this._RankModuleTypeValues;
            }
        }
        
        /// <summary>
        /// Casts ToEnum's long result back to RankModuleType. An unknown name throws, and the type
        /// string passed as the third argument appears in that error.
        /// </summary>
        private Galrotro.Data.RankModuleType Read41_RankModuleType(string s) {
            return ((Galrotro.Data.RankModuleType)(System.Xml.Serialization.XmlSerializationReader.ToEnum(s, this.RankModuleTypeValues, "global::Galrotro.Data.RankModuleType")));
        }
        
        /// <summary>
        /// Reads a mobile usage entry: the same nine attributes as Read51_UsageCommon, set through
        /// a UsageCommon cast, plus R, IMEI, IMSI, Op and Acc. Fourteen slots track them, the base
        /// attributes in 0 to 8 and the extra ones in 9 to 13. Child content is reported as
        /// unknown.
        /// </summary>
        private Galrotro.Data.UsageMobile Read52_UsageMobile(bool isNullable, bool checkType) {
            System.Xml.XmlQualifiedName xsiType = checkType ? GetXsiType() : null;
            bool isNull = false;
            if (isNullable) {
                isNull = ReadNull();
            }
            if (((checkType) & !(xsiType == null))) {
                if (((object)(xsiType.Name) != (object)(id69_UsageMobile)
                            || (object)(xsiType.Namespace) != (object)(id2_Item))) {
                    throw CreateUnknownTypeException(xsiType);
                }
            }
            if (isNull) return null;
            Galrotro.Data.UsageMobile o;
            o = new Galrotro.Data.UsageMobile();
            bool[] paramsRead = new bool[14];
            while (Reader.MoveToNextAttribute()) {
                // Base-class attributes are matched by the same atoms as in Read51, so the same
                // text in T or ST gives the same Bearer or Start in both readers.
                if ((! paramsRead[0] && ((object)(Reader.LocalName) == (object)(id70_T) && (object)(Reader.NamespaceURI) == (object)(id2_Item)))) {
                    ((Galrotro.Data.UsageCommon)(o)).Bearer = Read41_RankModuleType(Reader.Value);
                    paramsRead[0] = true;
                }
                else if ((! paramsRead[1] && ((object)(Reader.LocalName) == (object)(id71_ST) && (object)(Reader.NamespaceURI) == (object)(id2_Item)))) {
                    ((Galrotro.Data.UsageCommon)(o)).Start = ToDateTime(Reader.Value);
                    paramsRead[1] = true;
                }
                else if ((! paramsRead[2] && ((object)(Reader.LocalName) == (object)(id72_Dn) && (object)(Reader.NamespaceURI) == (object)(id2_Item)))) {
                    ((Galrotro.Data.UsageCommon)(o)).Down = System.Xml.XmlConvert.ToInt64(Reader.Value);
                    paramsRead[2] = true;
                }
                else if ((! paramsRead[3] && ((object)(Reader.LocalName) == (object)(id73_Up) && (object)(Reader.NamespaceURI) == (object)(id2_Item)))) {
                    ((Galrotro.Data.UsageCommon)(o)).Up = System.Xml.XmlConvert.ToInt64(Reader.Value);
                    paramsRead[3] = true;
                }
                else if ((! paramsRead[4] && ((object)(Reader.LocalName) == (object)(id74_ReVo) && (object)(Reader.NamespaceURI) == (object)(id2_Item)))) {
                    ((Galrotro.Data.UsageCommon)(o)).VolumeAtReset = System.Xml.XmlConvert.ToInt64(Reader.Value);
                    paramsRead[4] = true;
                }
                else if ((! paramsRead[5] && ((object)(Reader.LocalName) == (object)(id75_ReDu) && (object)(Reader.NamespaceURI) == (object)(id2_Item)))) {
                    ((Galrotro.Data.UsageCommon)(o)).DurationAtReset = System.Xml.XmlConvert.ToInt64(Reader.Value);
                    paramsRead[5] = true;
                }
                else if ((! paramsRead[6] && ((object)(Reader.LocalName) == (object)(id76_Show) && (object)(Reader.NamespaceURI) == (object)(id2_Item)))) {
                    ((Galrotro.Data.UsageCommon)(o)).ShowEntry = System.Xml.XmlConvert.ToBoolean(Reader.Value);
                    paramsRead[6] = true;
                }
                else if ((! paramsRead[7] && ((object)(Reader.LocalName) == (object)(id77_Err) && (object)(Reader.NamespaceURI) == (object)(id2_Item)))) {
                    ((Galrotro.Data.UsageCommon)(o)).DisconnectReason = Reader.Value;
                    paramsRead[7] = true;
                }
                else if ((! paramsRead[8] && ((object)(Reader.LocalName) == (object)(id78_Dur) && (object)(Reader.NamespaceURI) == (object)(id2_Item)))) {
                    ((Galrotro.Data.UsageCommon)(o)).Duration = System.Xml.XmlConvert.ToInt64(Reader.Value);
                    paramsRead[8] = true;
                }
                else if ((! paramsRead[9] && ((object)(Reader.LocalName) == (object)(id79_R) && (object)(Reader.NamespaceURI) == (object)(id2_Item)))) {
                    // R is parsed as an xsd:boolean into IsRoaming, so R="1" means true.
                    o.IsRoaming = System.Xml.XmlConvert.ToBoolean(Reader.Value);
                    paramsRead[9] = true;
                }
                else if ((! paramsRead[10] && ((object)(Reader.LocalName) == (object)(id80_IMEI) && (object)(Reader.NamespaceURI) == (object)(id2_Item)))) {
                    // IMEI, IMSI and Op are kept as raw strings with no format check; Op fills
                    // HomeOpId.
                    o.IMEI = Reader.Value;
                    paramsRead[10] = true;
                }
                else if ((! paramsRead[11] && ((object)(Reader.LocalName) == (object)(id81_IMSI) && (object)(Reader.NamespaceURI) == (object)(id2_Item)))) {
                    o.IMSI = Reader.Value;
                    paramsRead[11] = true;
                }
                else if ((! paramsRead[12] && ((object)(Reader.LocalName) == (object)(id82_Op) && (object)(Reader.NamespaceURI) == (object)(id2_Item)))) {
                    o.HomeOpId = Reader.Value;
                    paramsRead[12] = true;
                }
                else if ((! paramsRead[13] && ((object)(Reader.LocalName) == (object)(id83_Acc) && (object)(Reader.NamespaceURI) == (object)(id2_Item)))) {
                    // Acc goes through the switch in Read1_AccountType, so only its six exact
                    // names are accepted.
                    o.Account = Read1_AccountType(Reader.Value);
                    paramsRead[13] = true;
                }
                else if (!IsXmlnsAttribute(Reader.Name)) {
                    UnknownNode(((object)(o)), @":T, :ST, :Dn, :Up, :ReVo, :ReDu, :Show, :Err, :Dur, :R, :IMEI, :IMSI, :Op, :Acc");
                }
            }
            Reader.MoveToElement();
            if (Reader.IsEmptyElement) {
                Reader.Skip();
                return o;
            }
            Reader.ReadStartElement();
            Reader.MoveToContent();
            int whileIterations10 = 0;
            int readerCount10 = ReaderCount;
            while (((Reader.NodeType != System.Xml.XmlNodeType.EndElement) 
                        && ((int)(Reader.NodeType) != 0))) {
                if ((Reader.NodeType == System.Xml.XmlNodeType.Element)) {
                    UnknownNode(((object)(o)), "");
                }
                else {
                    UnknownNode(((object)(o)), "");
                }
                Reader.MoveToContent();
                CheckReaderCount(ref whileIterations10, ref readerCount10);
            }
            ReadEndElement();
            return o;
        }
        
        /// <summary>
        /// Shared by the Acc attribute of UsageMobile, the CurrentAccount element of GuiSettings
        /// and the Account element of ConnectionPreference. The six names match case-sensitively
        /// and anything else throws, so Prepaid parses while prepaid fails.
        /// </summary>
        private Galrotro.Data.AccountType Read1_AccountType(string s) {
            switch (s) {
                case "Unknown":
                    return Galrotro.Data.AccountType.Unknown;
                case "Contract":
                    return Galrotro.Data.AccountType.Contract;
                case "Prepaid":
                    return Galrotro.Data.AccountType.Prepaid;
                case "WebSession":
                    return Galrotro.Data.AccountType.WebSession;
                case "Custom":
                    return Galrotro.Data.AccountType.Custom;
                case "CustomWebSession":
                    return Galrotro.Data.AccountType.CustomWebSession;
                default:
                    throw CreateUnknownConstantException(s, typeof(Galrotro.Data.AccountType));
            }
        }
        
        /// <summary>
        /// Reads the InCorporateScenario attribute and at most one CorporateAnchorPoint child; a
        /// second CorporateAnchorPoint fails its slot check and is reported as unknown.
        /// </summary>
        private Galrotro.Platform.MobileConnectProfile.AbcDef Read50_AbcDef(bool isNullable, bool checkType) {
            System.Xml.XmlQualifiedName xsiType = checkType ? GetXsiType() : null;
            bool isNull = false;
            if (isNullable) {
                isNull = ReadNull();
            }
            if (((checkType) & !(xsiType == null))) {
                if (((object)(xsiType.Name) != (object)(id84_AbcDef)
                            || (object)(xsiType.Namespace) != (object)(id2_Item))) {
                    throw CreateUnknownTypeException(xsiType);
                }
            }
            if (isNull) return null;
            Galrotro.Platform.MobileConnectProfile.AbcDef o;
            o = new Galrotro.Platform.MobileConnectProfile.AbcDef();
            // Slot 0 is the attribute and slot 1 the element, so the two never collide.
            bool[] paramsRead = new bool[2];
            while (Reader.MoveToNextAttribute()) {
                if ((! paramsRead[0] && ((object)(Reader.LocalName) == (object)(id85_InCorporateScenario) && (object)(Reader.NamespaceURI) == (object)(id2_Item)))) {
                    // InCorporateScenario is an xsd:boolean, taking true, false, 1 or 0.
                    o.InCorporateScenario = System.Xml.XmlConvert.ToBoolean(Reader.Value);
                    paramsRead[0] = true;
                }
                else if (!IsXmlnsAttribute(Reader.Name)) {
                    UnknownNode(((object)(o)), @":InCorporateScenario");
                }
            }
            Reader.MoveToElement();
            if (Reader.IsEmptyElement) {
                Reader.Skip();
                return o;
            }
            Reader.ReadStartElement();
            Reader.MoveToContent();
            int whileIterations11 = 0;
            int readerCount11 = ReaderCount;
            while (((Reader.NodeType != System.Xml.XmlNodeType.EndElement) 
                        && ((int)(Reader.NodeType) != 0))) {
                if ((Reader.NodeType == System.Xml.XmlNodeType.Element)) {
                    if ((! paramsRead[1] && ((object)(Reader.LocalName) == (object)(id86_CorporateAnchorPoint) && (object)(Reader.NamespaceURI) == (object)(id2_Item)))) {
                        // The anchor point reader is nested, so it consumes the whole
                        // CorporateAnchorPoint subtree before this loop goes on.
                        o.CorporateAnchorPoint = Read49_AnchorPointDef(false, true);
                        paramsRead[1] = true;
                    }
                    else {
                        UnknownNode(((object)(o)), @":CorporateAnchorPoint");
                    }
                }
                else {
                    UnknownNode(((object)(o)), @":CorporateAnchorPoint");
                }
                Reader.MoveToContent();
                CheckReaderCount(ref whileIterations11, ref readerCount11);
            }
            ReadEndElement();
            return o;
        }

        /// <summary>
        /// Reads the Latency and ResponsePattern attributes and a single Server child element. Slot
        /// 0 belongs to Server although it comes last in the markup, because attributes and
        /// elements share one array here.
        /// </summary>
        private Galrotro.Platform.OPCO.AnchorPointDef Read49_AnchorPointDef(bool isNullable, bool checkType) {
            System.Xml.XmlQualifiedName xsiType = checkType ? GetXsiType() : null;
            bool isNull = false;
            if (isNullable) {
                isNull = ReadNull();
            }
            if (((checkType) & !(xsiType == null))) {
                if (((object)(xsiType.Name) != (object)(id87_AnchorPointDef)
                            || (object)(xsiType.Namespace) != (object)(id2_Item))) {
                    throw CreateUnknownTypeException(xsiType);
                }
            }
            if (isNull) return null;
            Galrotro.Platform.OPCO.AnchorPointDef o;
            o = new Galrotro.Platform.OPCO.AnchorPointDef();
            bool[] paramsRead = new bool[3];
            while (Reader.MoveToNextAttribute()) {
                if ((! paramsRead[1] && ((object)(Reader.LocalName) == (object)(id88_Latency) && (object)(Reader.NamespaceURI) == (object)(id2_Item)))) {
                    // Latency is an int parsed with ToInt32, so 250 parses while 250ms throws.
                    o.Latency = System.Xml.XmlConvert.ToInt32(Reader.Value);
                    paramsRead[1] = true;
                }
                else if ((! paramsRead[2] && ((object)(Reader.LocalName) == (object)(id89_ResponsePattern) && (object)(Reader.NamespaceURI) == (object)(id2_Item)))) {
                    // ResponsePattern is kept as raw attribute text; nothing here tests it as a
                    // pattern.
                    o.ResponsePattern = Reader.Value;
                    paramsRead[2] = true;
                }
                else if (!IsXmlnsAttribute(Reader.Name)) {
                    UnknownNode(((object)(o)), @":Latency, :ResponsePattern");
                }
            }
            Reader.MoveToElement();
            if (Reader.IsEmptyElement) {
                Reader.Skip();
                return o;
            }
            Reader.ReadStartElement();
            Reader.MoveToContent();
            int whileIterations12 = 0;
            int readerCount12 = ReaderCount;
            while (((Reader.NodeType != System.Xml.XmlNodeType.EndElement) 
                        && ((int)(Reader.NodeType) != 0))) {
                if ((Reader.NodeType == System.Xml.XmlNodeType.Element)) {
                    if ((! paramsRead[0] && ((object)(Reader.LocalName) == (object)(id90_Server) && (object)(Reader.NamespaceURI) == (object)(id2_Item)))) {
                        // Server is read as element text; nested markup inside it would make
                        // ReadElementString throw.
                        o.Server = Reader.ReadElementString();
                        paramsRead[0] = true;
                    }
                    else {
                        UnknownNode(((object)(o)), @":Server");
                    }
                }
                else {
                    UnknownNode(((object)(o)), @":Server");
                }
                Reader.MoveToContent();
                CheckReaderCount(ref whileIterations12, ref readerCount12);
            }
            ReadEndElement();
            return o;
        }
        
        /// <summary>
        /// Reads seventeen optional switching settings, all from child elements and none from
        /// attributes. Most are xsd:booleans; PreventWhenIpv4 is an L0PreventMode, SwitchingMode
        /// and OnButtonSwitchingMode share Read46, SuspendMethod uses Read47, and PreventWhenNew
        /// and StepDownPeriod are ints.
        /// </summary>
        private Galrotro.Platform.OPCO.SwitchingBehaviourDef Read48_SwitchingBehaviourDef(bool isNullable, bool checkType) {
            System.Xml.XmlQualifiedName xsiType = checkType ? GetXsiType() : null;
            bool isNull = false;
            if (isNullable) {
                isNull = ReadNull();
            }
            if (((checkType) & !(xsiType == null))) {
                if (((object)(xsiType.Name) != (object)(id91_SwitchingBehaviourDef)
                            || (object)(xsiType.Namespace) != (object)(id2_Item))) {
                    throw CreateUnknownTypeException(xsiType);
                }
            }
            if (isNull) return null;
            Galrotro.Platform.OPCO.SwitchingBehaviourDef o;
            o = new Galrotro.Platform.OPCO.SwitchingBehaviourDef();
            // One slot per element, in the order of the if-chain, from PreventWhenRoaming at 0 to
            // PromptWhenBusy at 16.
            bool[] paramsRead = new bool[17];
            while (Reader.MoveToNextAttribute()) {
                // Any attribute other than a namespace declaration is reported, since this element
                // has none of its own.
                if (!IsXmlnsAttribute(Reader.Name)) {
                    UnknownNode(((object)(o)));
                }
            }
            Reader.MoveToElement();
            if (Reader.IsEmptyElement) {
                Reader.Skip();
                return o;
            }
            Reader.ReadStartElement();
            Reader.MoveToContent();
            int whileIterations13 = 0;
            int readerCount13 = ReaderCount;
            while (((Reader.NodeType != System.Xml.XmlNodeType.EndElement) 
                        && ((int)(Reader.NodeType) != 0))) {
                if ((Reader.NodeType == System.Xml.XmlNodeType.Element)) {
                    if ((! paramsRead[0] && ((object)(Reader.LocalName) == (object)(id92_PreventWhenRoaming) && (object)(Reader.NamespaceURI) == (object)(id2_Item)))) {
                        // Boolean settings are element text, so
                        // <PreventWhenRoaming>1</PreventWhenRoaming> sets true.
                        o.PreventWhenRoaming = System.Xml.XmlConvert.ToBoolean(Reader.ReadElementString());
                        paramsRead[0] = true;
                    }
                    else if ((! paramsRead[1] && ((object)(Reader.LocalName) == (object)(id93_PreventWhenWebSessions) && (object)(Reader.NamespaceURI) == (object)(id2_Item)))) {
                        o.PreventWhenWebSessions = System.Xml.XmlConvert.ToBoolean(Reader.ReadElementString());
                        paramsRead[1] = true;
                    }
                    else if ((! paramsRead[2] && ((object)(Reader.LocalName) == (object)(id94_PreventWhenVpn) && (object)(Reader.NamespaceURI) == (object)(id2_Item)))) {
                        o.PreventWhenVpn = System.Xml.XmlConvert.ToBoolean(Reader.ReadElementString());
                        paramsRead[2] = true;
                    }
                    else if ((! paramsRead[3] && ((object)(Reader.LocalName) == (object)(id95_PreventWhenBusy) && (object)(Reader.NamespaceURI) == (object)(id2_Item)))) {
                        o.PreventWhenBusy = System.Xml.XmlConvert.ToBoolean(Reader.ReadElementString());
                        paramsRead[3] = true;
                    }
                    else if ((! paramsRead[4] && ((object)(Reader.LocalName) == (object)(id96_PreventWhenIpv4) && (object)(Reader.NamespaceURI) == (object)(id2_Item)))) {
                        // PreventWhenIpv4 is tri-state text (False, True or Prompt), not an
                        // xsd:boolean, so 0 or false throw here.
                        o.PreventWhenIpv4 = Read45_L0PreventMode(Reader.ReadElementString());
                        paramsRead[4] = true;
                    }
                    else if ((! paramsRead[5] && ((object)(Reader.LocalName) == (object)(id97_PreventWhenNew) && (object)(Reader.NamespaceURI) == (object)(id2_Item)))) {
                        // PreventWhenNew is parsed as an int and stored as parsed, with no range
                        // check.
                        o.PreventWhenNew = System.Xml.XmlConvert.ToInt32(Reader.ReadElementString());
                        paramsRead[5] = true;
                    }
                    else if ((! paramsRead[6] && ((object)(Reader.LocalName) == (object)(id98_SwitchingMode) && (object)(Reader.NamespaceURI) == (object)(id2_Item)))) {
                        // Both mode elements take only Prompt, Manual or Auto, matched
                        // case-sensitively.
                        o.SwitchingMode = Read46_SwitchingBehaviourMode(Reader.ReadElementString());
                        paramsRead[6] = true;
                    }
                    else if ((! paramsRead[7] && ((object)(Reader.LocalName) == (object)(id99_OnButtonSwitchingMode) && (object)(Reader.NamespaceURI) == (object)(id2_Item)))) {
                        o.OnButtonSwitchingMode = Read46_SwitchingBehaviourMode(Reader.ReadElementString());
                        paramsRead[7] = true;
                    }
                    else if ((! paramsRead[8] && ((object)(Reader.LocalName) == (object)(id100_RememberOnButtonMode) && (object)(Reader.NamespaceURI) == (object)(id2_Item)))) {
                        o.RememberOnButtonMode = System.Xml.XmlConvert.ToBoolean(Reader.ReadElementString());
                        paramsRead[8] = true;
                    }
                    else if ((! paramsRead[9] && ((object)(Reader.LocalName) == (object)(id101_SuspendMethod) && (object)(Reader.NamespaceURI) == (object)(id2_Item)))) {
                        // SuspendMethod takes StepDown, Manual or SpecialManual.
                        o.SuspendMethod = Read47_L0AbcSuspendMethod(Reader.ReadElementString());
                        paramsRead[9] = true;
                    }
                    else if ((! paramsRead[10] && ((object)(Reader.LocalName) == (object)(id102_StepDownPeriod) && (object)(Reader.NamespaceURI) == (object)(id2_Item)))) {
                        // StepDownPeriod is an int; no unit conversion or range check happens
                        // here.
                        o.StepDownPeriod = System.Xml.XmlConvert.ToInt32(Reader.ReadElementString());
                        paramsRead[10] = true;
                    }
                    else if ((! paramsRead[11] && ((object)(Reader.LocalName) == (object)(id103_AutoDisconnectManual) && (object)(Reader.NamespaceURI) == (object)(id2_Item)))) {
                        o.AutoDisconnectManual = System.Xml.XmlConvert.ToBoolean(Reader.ReadElementString());
                        paramsRead[11] = true;
                    }
                    else if ((! paramsRead[12] && ((object)(Reader.LocalName) == (object)(id104_HasSpecialModeChange) && (object)(Reader.NamespaceURI) == (object)(id2_Item)))) {
                        o.HasSpecialModeChange = System.Xml.XmlConvert.ToBoolean(Reader.ReadElementString());
                        paramsRead[12] = true;
                    }
                    else if ((! paramsRead[13] && ((object)(Reader.LocalName) == (object)(id105_PromptWhenRoaming) && (object)(Reader.NamespaceURI) == (object)(id2_Item)))) {
                        o.PromptWhenRoaming = System.Xml.XmlConvert.ToBoolean(Reader.ReadElementString());
                        paramsRead[13] = true;
                    }
                    else if ((! paramsRead[14] && ((object)(Reader.LocalName) == (object)(id106_PromptWhenWebSessions) && (object)(Reader.NamespaceURI) == (object)(id2_Item)))) {
                        o.PromptWhenWebSessions = System.Xml.XmlConvert.ToBoolean(Reader.ReadElementString());
                        paramsRead[14] = true;
                    }
                    else if ((! paramsRead[15] && ((object)(Reader.LocalName) == (object)(id107_PromptWhenVpn) && (object)(Reader.NamespaceURI) == (object)(id2_Item)))) {
                        o.PromptWhenVpn = System.Xml.XmlConvert.ToBoolean(Reader.ReadElementString());
                        paramsRead[15] = true;
                    }
                    else if ((! paramsRead[16] && ((object)(Reader.LocalName) == (object)(id108_PromptWhenBusy) && (object)(Reader.NamespaceURI) == (object)(id2_Item)))) {
                        o.PromptWhenBusy = System.Xml.XmlConvert.ToBoolean(Reader.ReadElementString());
                        paramsRead[16] = true;
                    }
                    else {
                        UnknownNode(((object)(o)), @":PreventWhenRoaming, :PreventWhenWebSessions, :PreventWhenVpn, :PreventWhenBusy, :PreventWhenIpv4, :PreventWhenNew, :SwitchingMode, :OnButtonSwitchingMode, :RememberOnButtonMode, :SuspendMethod, :StepDownPeriod, :AutoDisconnectManual, :HasSpecialModeChange, :PromptWhenRoaming, :PromptWhenWebSessions, :PromptWhenVpn, :PromptWhenBusy");
                    }
                }
                else {
                    UnknownNode(((object)(o)), @":PreventWhenRoaming, :PreventWhenWebSessions, :PreventWhenVpn, :PreventWhenBusy, :PreventWhenIpv4, :PreventWhenNew, :SwitchingMode, :OnButtonSwitchingMode, :RememberOnButtonMode, :SuspendMethod, :StepDownPeriod, :AutoDisconnectManual, :HasSpecialModeChange, :PromptWhenRoaming, :PromptWhenWebSessions, :PromptWhenVpn, :PromptWhenBusy");
                }
                Reader.MoveToContent();
                CheckReaderCount(ref whileIterations13, ref readerCount13);
            }
            ReadEndElement();
            return o;
        }
        
        /// <summary>
        /// Maps the three exact names StepDown, Manual and SpecialManual; any other text throws.
        /// </summary>
        private Galrotro.Base.Contracts.L0AbcSuspendMethod Read47_L0AbcSuspendMethod(string s) {
            switch (s) {
                case "StepDown":
                    return Galrotro.Base.Contracts.L0AbcSuspendMethod.StepDown;
                case "Manual":
                    return Galrotro.Base.Contracts.L0AbcSuspendMethod.Manual;
                case "SpecialManual":
                    return Galrotro.Base.Contracts.L0AbcSuspendMethod.SpecialManual;
                default:
                    throw CreateUnknownConstantException(s, typeof(Galrotro.Base.Contracts.L0AbcSuspendMethod));
            }
        }
        
        /// <summary>
        /// Maps Prompt, Manual and Auto to SwitchingBehaviourMode; both mode elements of
        /// SwitchingBehaviourDef use it, and other text throws.
        /// </summary>
        private Galrotro.Data.SwitchingBehaviourMode Read46_SwitchingBehaviourMode(string s) {
            switch (s) {
                case "Prompt":
                    return Galrotro.Data.SwitchingBehaviourMode.Prompt;
                case "Manual":
                    return Galrotro.Data.SwitchingBehaviourMode.Manual;
                case "Auto":
                    return Galrotro.Data.SwitchingBehaviourMode.Auto;
                default:
                    throw CreateUnknownConstantException(s, typeof(Galrotro.Data.SwitchingBehaviourMode));
            }
        }
        
        /// <summary>
        /// Parses the capitalised words False and True plus Prompt, so it differs from the
        /// lower-case xsd:boolean text of the neighbouring Prevent flags.
        /// </summary>
        private Galrotro.Base.Contracts.L0PreventMode Read45_L0PreventMode(string s) {
            switch (s) {
                case "False":
                    return Galrotro.Base.Contracts.L0PreventMode.False;
                case "True":
                    return Galrotro.Base.Contracts.L0PreventMode.True;
                case "Prompt":
                    return Galrotro.Base.Contracts.L0PreventMode.Prompt;
                default:
                    throw CreateUnknownConstantException(s, typeof(Galrotro.Base.Contracts.L0PreventMode));
            }
        }
        
        /// <summary>
        /// Collects Module children into the Modules list. It takes no attributes and no other
        /// elements, and both the National and International lists of the profile are read through
        /// it.
        /// </summary>
        private Galrotro.Platform.OPCO.ServiceModules Read44_ServiceModules(bool isNullable, bool checkType) {
            System.Xml.XmlQualifiedName xsiType = checkType ? GetXsiType() : null;
            bool isNull = false;
            if (isNullable) {
                isNull = ReadNull();
            }
            if (((checkType) & !(xsiType == null))) {
                if (((object)(xsiType.Name) != (object)(id109_ServiceModules)
                            || (object)(xsiType.Namespace) != (object)(id2_Item))) {
                    throw CreateUnknownTypeException(xsiType);
                }
            }
            if (isNull) return null;
            Galrotro.Platform.OPCO.ServiceModules o;
            o = new Galrotro.Platform.OPCO.ServiceModules();
            // Modules is created only when null, and a_2 points to it for the appends below.
            if ((o.Modules == null)) {
                o.Modules = new System.Collections.Generic.List<Galrotro.Platform.OPCO.ServiceModule>();
            }
            System.Collections.Generic.List<Galrotro.Platform.OPCO.ServiceModule> a_2 = (System.Collections.Generic.List<Galrotro.Platform.OPCO.ServiceModule>)o.Modules;
            while (Reader.MoveToNextAttribute()) {
                if (!IsXmlnsAttribute(Reader.Name)) {
                    UnknownNode(((object)(o)));
                }
            }
            Reader.MoveToElement();
            if (Reader.IsEmptyElement) {
                Reader.Skip();
                return o;
            }
            Reader.ReadStartElement();
            Reader.MoveToContent();
            int whileIterations14 = 0;
            int readerCount14 = ReaderCount;
            while (((Reader.NodeType != System.Xml.XmlNodeType.EndElement) 
                        && ((int)(Reader.NodeType) != 0))) {
                if ((Reader.NodeType == System.Xml.XmlNodeType.Element)) {
                    if (((object)(Reader.LocalName) == (object)(id110_Module) && (object)(Reader.NamespaceURI) == (object)(id2_Item))) {
                        // Every Module element is appended in document order; there is no slot
                        // guard, so any number are kept.
                        if ((a_2 == null)) Reader.Skip();
                        else a_2.Add(Read43_ServiceModule(false, true));
                    }
                    else {
                        UnknownNode(((object)(o)), @":Module");
                    }
                }
                else {
                    UnknownNode(((object)(o)), @":Module");
                }
                Reader.MoveToContent();
                CheckReaderCount(ref whileIterations14, ref readerCount14);
            }
            ReadEndElement();
            return o;
        }
        
        /// <summary>
        /// Reads one module entry from five attributes. Bearer is parsed with the RankModuleType
        /// table into ModuleType, Visible with the L0ModuleVisibility switch, Index as an int, and
        /// Enabled and Expanded as booleans. Child content is reported as unknown.
        /// </summary>
        private Galrotro.Platform.OPCO.ServiceModule Read43_ServiceModule(bool isNullable, bool checkType) {
            System.Xml.XmlQualifiedName xsiType = checkType ? GetXsiType() : null;
            bool isNull = false;
            if (isNullable) {
                isNull = ReadNull();
            }
            if (((checkType) & !(xsiType == null))) {
                if (((object)(xsiType.Name) != (object)(id111_ServiceModule)
                            || (object)(xsiType.Namespace) != (object)(id2_Item))) {
                    throw CreateUnknownTypeException(xsiType);
                }
            }
            if (isNull) return null;
            Galrotro.Platform.OPCO.ServiceModule o;
            o = new Galrotro.Platform.OPCO.ServiceModule();
            bool[] paramsRead = new bool[5];
            while (Reader.MoveToNextAttribute()) {
                if ((! paramsRead[0] && ((object)(Reader.LocalName) == (object)(id112_Bearer) && (object)(Reader.NamespaceURI) == (object)(id2_Item)))) {
                    // Because Bearer goes through ToEnum, a value such as WWAN DialUp combines two
                    // module types into one ModuleType.
                    o.ModuleType = Read41_RankModuleType(Reader.Value);
                    paramsRead[0] = true;
                }
                else if ((! paramsRead[1] && ((object)(Reader.LocalName) == (object)(id113_Visible) && (object)(Reader.NamespaceURI) == (object)(id2_Item)))) {
                    // Visible is an enum here, while the Visible attribute of RibbonTabSetting,
                    // matched by the same atom id113_Visible, is a boolean.
                    o.Visible = Read42_L0ModuleVisibility(Reader.Value);
                    paramsRead[1] = true;
                }
                else if ((! paramsRead[2] && ((object)(Reader.LocalName) == (object)(id114_Enabled) && (object)(Reader.NamespaceURI) == (object)(id2_Item)))) {
                    o.Enabled = System.Xml.XmlConvert.ToBoolean(Reader.Value);
                    paramsRead[2] = true;
                }
                else if ((! paramsRead[3] && ((object)(Reader.LocalName) == (object)(id115_Index) && (object)(Reader.NamespaceURI) == (object)(id2_Item)))) {
                    // Index is stored as parsed; nothing here checks that indexes are unique or
                    // contiguous.
                    o.Index = System.Xml.XmlConvert.ToInt32(Reader.Value);
                    paramsRead[3] = true;
                }
                else if ((! paramsRead[4] && ((object)(Reader.LocalName) == (object)(id116_Expanded) && (object)(Reader.NamespaceURI) == (object)(id2_Item)))) {
                    o.Expanded = System.Xml.XmlConvert.ToBoolean(Reader.Value);
                    paramsRead[4] = true;
                }
                else if (!IsXmlnsAttribute(Reader.Name)) {
                    UnknownNode(((object)(o)), @":Bearer, :Visible, :Enabled, :Index, :Expanded");
                }
            }
            Reader.MoveToElement();
            if (Reader.IsEmptyElement) {
                Reader.Skip();
                return o;
            }
            Reader.ReadStartElement();
            Reader.MoveToContent();
            int whileIterations15 = 0;
            int readerCount15 = ReaderCount;
            while (((Reader.NodeType != System.Xml.XmlNodeType.EndElement) 
                        && ((int)(Reader.NodeType) != 0))) {
                if ((Reader.NodeType == System.Xml.XmlNodeType.Element)) {
                    UnknownNode(((object)(o)), "");
                }
                else {
                    UnknownNode(((object)(o)), "");
                }
                Reader.MoveToContent();
                CheckReaderCount(ref whileIterations15, ref readerCount15);
            }
            ReadEndElement();
            return o;
        }
        
        /// <summary>
        /// Maps Inherit, WhenConnected and Prohibited case-sensitively; any other value throws.
        /// </summary>
        private Galrotro.Base.Contracts.L0ModuleVisibility Read42_L0ModuleVisibility(string s) {
            switch (s) {
                case "Inherit":
                    return Galrotro.Base.Contracts.L0ModuleVisibility.Inherit;
                case "WhenConnected":
                    return Galrotro.Base.Contracts.L0ModuleVisibility.WhenConnected;
                case "Prohibited":
                    return Galrotro.Base.Contracts.L0ModuleVisibility.Prohibited;
                default:
                    throw CreateUnknownConstantException(s, typeof(Galrotro.Base.Contracts.L0ModuleVisibility));
            }
        }
        
        /// <summary>
        /// Start and Exit come from attributes, and the other seven settings from child elements,
        /// including the nested Ribbon block. Slots 0 and 1 track the attributes and 2 to 8 the
        /// elements.
        /// </summary>
        private Galrotro.Platform.MobileConnectProfile.GuiSettings Read40_GuiSettings(bool isNullable, bool checkType) {
            System.Xml.XmlQualifiedName xsiType = checkType ? GetXsiType() : null;
            bool isNull = false;
            if (isNullable) {
                isNull = ReadNull();
            }
            if (((checkType) & !(xsiType == null))) {
                if (((object)(xsiType.Name) != (object)(id117_GuiSettings)
                            || (object)(xsiType.Namespace) != (object)(id2_Item))) {
                    throw CreateUnknownTypeException(xsiType);
                }
            }
            if (isNull) return null;
            Galrotro.Platform.MobileConnectProfile.GuiSettings o;
            o = new Galrotro.Platform.MobileConnectProfile.GuiSettings();
            bool[] paramsRead = new bool[9];
            while (Reader.MoveToNextAttribute()) {
                if ((! paramsRead[0] && ((object)(Reader.LocalName) == (object)(id118_Start) && (object)(Reader.NamespaceURI) == (object)(id2_Item)))) {
                    // Start uses the L0QualaliaStartMode switch, so only its four names are valid.
                    o.Start = Read33_L0QualaliaStartMode(Reader.Value);
                    paramsRead[0] = true;
                }
                else if ((! paramsRead[1] && ((object)(Reader.LocalName) == (object)(id119_Exit) && (object)(Reader.NamespaceURI) == (object)(id2_Item)))) {
                    // Exit uses the QualaliaExitMode switch with seven names.
                    o.Exit = Read34_QualaliaExitMode(Reader.Value);
                    paramsRead[1] = true;
                }
                else if (!IsXmlnsAttribute(Reader.Name)) {
                    UnknownNode(((object)(o)), @":Start, :Exit");
                }
            }
            Reader.MoveToElement();
            if (Reader.IsEmptyElement) {
                Reader.Skip();
                return o;
            }
            Reader.ReadStartElement();
            Reader.MoveToContent();
            int whileIterations16 = 0;
            int readerCount16 = ReaderCount;
            while (((Reader.NodeType != System.Xml.XmlNodeType.EndElement) 
                        && ((int)(Reader.NodeType) != 0))) {
                if ((Reader.NodeType == System.Xml.XmlNodeType.Element)) {
                    if ((! paramsRead[2] && ((object)(Reader.LocalName) == (object)(id120_ShowWelcomeScreen) && (object)(Reader.NamespaceURI) == (object)(id2_Item)))) {
                        o.ShowWelcomeScreen = System.Xml.XmlConvert.ToBoolean(Reader.ReadElementString());
                        paramsRead[2] = true;
                    }
                    else if ((! paramsRead[3] && ((object)(Reader.LocalName) == (object)(id121_ToolTipLocation) && (object)(Reader.NamespaceURI) == (object)(id2_Item)))) {
                        // An empty ToolTipLocation element is skipped without an assignment, so
                        // the constructor's value stays; its slot is still marked afterwards, so a
                        // later ToolTipLocation is reported as unknown.
                        if (Reader.IsEmptyElement) {
                            Reader.Skip();
                        }
                        else {
                            // ToolTipLocation goes through ToEnum, so the text may name several
                            // values separated by spaces, such as Ribbon Views.
                            o.ToolTipLocation = Read35_L0ToolTipLocation(Reader.ReadElementString());
                        }
                        paramsRead[3] = true;
                    }
                    else if ((! paramsRead[4] && ((object)(Reader.LocalName) == (object)(id122_Ribbon) && (object)(Reader.NamespaceURI) == (object)(id2_Item)))) {
                        // The Ribbon element fills RibbonSettings through a nested reader that
                        // consumes its whole subtree.
                        o.RibbonSettings = Read38_RibbonSettings(false, true);
                        paramsRead[4] = true;
                    }
                    else if ((! paramsRead[5] && ((object)(Reader.LocalName) == (object)(id123_ForceGuiVisible) && (object)(Reader.NamespaceURI) == (object)(id2_Item)))) {
                        o.ForceGuiVisible = System.Xml.XmlConvert.ToBoolean(Reader.ReadElementString());
                        paramsRead[5] = true;
                    }
                    else if ((! paramsRead[6] && ((object)(Reader.LocalName) == (object)(id124_CurrentAccount) && (object)(Reader.NamespaceURI) == (object)(id2_Item)))) {
                        // CurrentAccount uses the shared AccountType switch on the element text.
                        o.CurrentAccount = Read1_AccountType(Reader.ReadElementString());
                        paramsRead[6] = true;
                    }
                    else if ((! paramsRead[7] && ((object)(Reader.LocalName) == (object)(id125_HomeZone) && (object)(Reader.NamespaceURI) == (object)(id2_Item)))) {
                        o.HomeZone = System.Xml.XmlConvert.ToBoolean(Reader.ReadElementString());
                        paramsRead[7] = true;
                    }
                    else if ((! paramsRead[8] && ((object)(Reader.LocalName) == (object)(id126_AlertsLastOpenedTimestamp) && (object)(Reader.NamespaceURI) == (object)(id2_Item)))) {
                        // AlertsLastOpenedTimestamp is element text parsed by ToDateTime.
                        o.AlertsLastOpenedTimestamp = ToDateTime(Reader.ReadElementString());
                        paramsRead[8] = true;
                    }
                    else {
                        UnknownNode(((object)(o)), @":ShowWelcomeScreen, :ToolTipLocation, :Ribbon, :ForceGuiVisible, :CurrentAccount, :HomeZone, :AlertsLastOpenedTimestamp");
                    }
                }
                else {
                    UnknownNode(((object)(o)), @":ShowWelcomeScreen, :ToolTipLocation, :Ribbon, :ForceGuiVisible, :CurrentAccount, :HomeZone, :AlertsLastOpenedTimestamp");
                }
                Reader.MoveToContent();
                CheckReaderCount(ref whileIterations16, ref readerCount16);
            }
            ReadEndElement();
            return o;
        }
        
        /// <summary>
        /// Reads the IsMinimized attribute and any number of RibbonTab children into
        /// RibbonTabSettings, which is a RibbonTabSettingList, not a plain List. Items are added
        /// through that list's own Add in document order.
        /// </summary>
        private Galrotro.Platform.RibbonSettings Read38_RibbonSettings(bool isNullable, bool checkType) {
            System.Xml.XmlQualifiedName xsiType = checkType ? GetXsiType() : null;
            bool isNull = false;
            if (isNullable) {
                isNull = ReadNull();
            }
            if (((checkType) & !(xsiType == null))) {
                if (((object)(xsiType.Name) != (object)(id127_RibbonSettings)
                            || (object)(xsiType.Namespace) != (object)(id2_Item))) {
                    throw CreateUnknownTypeException(xsiType);
                }
            }
            if (isNull) return null;
            Galrotro.Platform.RibbonSettings o;
            o = new Galrotro.Platform.RibbonSettings();
            // The tab list is created only when null; a_1 is a RibbonTabSettingList cast of it.
            if ((o.RibbonTabSettings == null)) {
                o.RibbonTabSettings = new Galrotro.Platform.RibbonTabSettingList();
            }
            Galrotro.Platform.RibbonTabSettingList a_1 = (Galrotro.Platform.RibbonTabSettingList)o.RibbonTabSettings;
            // Slot 0 guards IsMinimized; slot 1 stands for the tab list and is never set.
            bool[] paramsRead = new bool[2];
            while (Reader.MoveToNextAttribute()) {
                if ((! paramsRead[0] && ((object)(Reader.LocalName) == (object)(id128_IsMinimized) && (object)(Reader.NamespaceURI) == (object)(id2_Item)))) {
                    o.IsMinimized = System.Xml.XmlConvert.ToBoolean(Reader.Value);
                    paramsRead[0] = true;
                }
                else if (!IsXmlnsAttribute(Reader.Name)) {
                    UnknownNode(((object)(o)), @":IsMinimized");
                }
            }
            Reader.MoveToElement();
            if (Reader.IsEmptyElement) {
                Reader.Skip();
                return o;
            }
            Reader.ReadStartElement();
            Reader.MoveToContent();
            int whileIterations17 = 0;
            int readerCount17 = ReaderCount;
            while (((Reader.NodeType != System.Xml.XmlNodeType.EndElement) 
                        && ((int)(Reader.NodeType) != 0))) {
                if ((Reader.NodeType == System.Xml.XmlNodeType.Element)) {
                    if (((object)(Reader.LocalName) == (object)(id129_RibbonTab) && (object)(Reader.NamespaceURI) == (object)(id2_Item))) {
                        // Each RibbonTab element is read by Read37_RibbonTabSetting and appended,
                        // with no limit on their number.
                        if ((a_1 == null)) Reader.Skip();
                        else a_1.Add(Read37_RibbonTabSetting(false, true));
                    }
                    else {
                        UnknownNode(((object)(o)), @":RibbonTab");
                    }
                }
                else {
                    UnknownNode(((object)(o)), @":RibbonTab");
                }
                Reader.MoveToContent();
                CheckReaderCount(ref whileIterations17, ref readerCount17);
            }
            ReadEndElement();
            return o;
        }
        
        /// <summary>
        /// Reads one tab entry: Type through the L0RibbonTabType switch and Visible as an
        /// xsd:boolean. No child content is expected.
        /// </summary>
        private Galrotro.Platform.RibbonTabSetting Read37_RibbonTabSetting(bool isNullable, bool checkType) {
            System.Xml.XmlQualifiedName xsiType = checkType ? GetXsiType() : null;
            bool isNull = false;
            if (isNullable) {
                isNull = ReadNull();
            }
            if (((checkType) & !(xsiType == null))) {
                if (((object)(xsiType.Name) != (object)(id130_RibbonTabSetting)
                            || (object)(xsiType.Namespace) != (object)(id2_Item))) {
                    throw CreateUnknownTypeException(xsiType);
                }
            }
            if (isNull) return null;
            Galrotro.Platform.RibbonTabSetting o;
            o = new Galrotro.Platform.RibbonTabSetting();
            bool[] paramsRead = new bool[2];
            while (Reader.MoveToNextAttribute()) {
                if ((! paramsRead[0] && ((object)(Reader.LocalName) == (object)(id131_Type) && (object)(Reader.NamespaceURI) == (object)(id2_Item)))) {
                    // Type must be one of seven exact names; see Read36.
                    o.Type = Read36_L0RibbonTabType(Reader.Value);
                    paramsRead[0] = true;
                }
                else if ((! paramsRead[1] && ((object)(Reader.LocalName) == (object)(id113_Visible) && (object)(Reader.NamespaceURI) == (object)(id2_Item)))) {
                    // This Visible is a boolean, unlike the enum read under the same name for a
                    // ServiceModule.
                    o.Visible = System.Xml.XmlConvert.ToBoolean(Reader.Value);
                    paramsRead[1] = true;
                }
                else if (!IsXmlnsAttribute(Reader.Name)) {
                    UnknownNode(((object)(o)), @":Type, :Visible");
                }
            }
            Reader.MoveToElement();
            if (Reader.IsEmptyElement) {
                Reader.Skip();
                return o;
            }
            Reader.ReadStartElement();
            Reader.MoveToContent();
            int whileIterations18 = 0;
            int readerCount18 = ReaderCount;
            while (((Reader.NodeType != System.Xml.XmlNodeType.EndElement) 
                        && ((int)(Reader.NodeType) != 0))) {
                if ((Reader.NodeType == System.Xml.XmlNodeType.Element)) {
                    UnknownNode(((object)(o)), "");
                }
                else {
                    UnknownNode(((object)(o)), "");
                }
                Reader.MoveToContent();
                CheckReaderCount(ref whileIterations18, ref readerCount18);
            }
            ReadEndElement();
            return o;
        }
        
        /// <summary>
        /// Maps seven exact names, None to Custom, onto L0RibbonTabType; other text, including
        /// lower-case forms, throws.
        /// </summary>
        private Galrotro.Base.Contracts.L0RibbonTabType Read36_L0RibbonTabType(string s) {
            switch (s) {
                case "None":
                    return Galrotro.Base.Contracts.L0RibbonTabType.None;
                case "Status":
                    return Galrotro.Base.Contracts.L0RibbonTabType.Status;
                case "Priorities":
                    return Galrotro.Base.Contracts.L0RibbonTabType.Priorities;
                case "Usage":
                    return Galrotro.Base.Contracts.L0RibbonTabType.Usage;
                case "Devices":
                    return Galrotro.Base.Contracts.L0RibbonTabType.Devices;
                case "Shortcuts":
                    return Galrotro.Base.Contracts.L0RibbonTabType.Shortcuts;
                case "Custom":
                    return Galrotro.Base.Contracts.L0RibbonTabType.Custom;
                default:
                    throw CreateUnknownConstantException(s, typeof(Galrotro.Base.Contracts.L0RibbonTabType));
            }
        }

        /// <summary>
        /// Builds the L0ToolTipLocation table on first use with the names None, Ribbon and Views,
        /// and caches it for later calls.
        /// </summary>
        internal System.Collections.Hashtable L0ToolTipLocationValues {
            get {
                if ((this._L0ToolTipLocationValues == null)) {
                    System.Collections.Hashtable h = new System.Collections.Hashtable();
                    h.Add("None", ((long)(Galrotro.Base.Contracts.L0ToolTipLocation.None)));
                    h.Add("Ribbon", ((long)(Galrotro.Base.Contracts.L0ToolTipLocation.Ribbon)));
                    h.Add("Views", ((long)(Galrotro.Base.Contracts.L0ToolTipLocation.Views)));
                    this._L0ToolTipLocationValues = h;
                }
                return this._L0ToolTipLocationValues;
            }
        }
        
        /// <summary>
        /// Passes the element text and the cached table to ToEnum and casts the long result back,
        /// so Ribbon Views gives Ribbon | Views and an unknown name throws.
        /// </summary>
        private Galrotro.Base.Contracts.L0ToolTipLocation Read35_L0ToolTipLocation(string s) {
            return ((Galrotro.Base.Contracts.L0ToolTipLocation)(System.Xml.Serialization.XmlSerializationReader.ToEnum(s, this.L0ToolTipLocationValues, "global::Galrotro.Base.Contracts.L0ToolTipLocation")));
        }
        
        /// <summary>
        /// Maps seven exit mode names, None to CancelSetupProcess, case-sensitively; anything else
        /// throws.
        /// </summary>
        private Galrotro.Data.QualaliaExitMode Read34_QualaliaExitMode(string s) {
            switch (s) {
                case "None":
                    return Galrotro.Data.QualaliaExitMode.None;
                case "ApplicationExit":
                    return Galrotro.Data.QualaliaExitMode.ApplicationExit;
                case "WindowsShutdown":
                    return Galrotro.Data.QualaliaExitMode.WindowsShutdown;
                case "Restart":
                    return Galrotro.Data.QualaliaExitMode.Restart;
                case "InBackground":
                    return Galrotro.Data.QualaliaExitMode.InBackground;
                case "DoNotStartNewInstance":
                    return Galrotro.Data.QualaliaExitMode.DoNotStartNewInstance;
                case "CancelSetupProcess":
                    return Galrotro.Data.QualaliaExitMode.CancelSetupProcess;
                default:
                    throw CreateUnknownConstantException(s, typeof(Galrotro.Data.QualaliaExitMode));
            }
        }
        
        /// <summary>
        /// Maps InBackground, InBackgroundRestart, ShowGUI and DoNotStart; ShowGui with a
        /// lower-case i throws, because the match is case-sensitive.
        /// </summary>
        private Galrotro.Base.Contracts.L0QualaliaStartMode Read33_L0QualaliaStartMode(string s) {
            switch (s) {
                case "InBackground":
                    return Galrotro.Base.Contracts.L0QualaliaStartMode.InBackground;
                case "InBackgroundRestart":
                    return Galrotro.Base.Contracts.L0QualaliaStartMode.InBackgroundRestart;
                case "ShowGUI":
                    return Galrotro.Base.Contracts.L0QualaliaStartMode.ShowGUI;
                case "DoNotStart":
                    return Galrotro.Base.Contracts.L0QualaliaStartMode.DoNotStart;
                default:
                    throw CreateUnknownConstantException(s, typeof(Galrotro.Base.Contracts.L0QualaliaStartMode));
            }
        }
        
        /// <summary>
        /// Reads twelve optional settings from child elements: eleven xsd:booleans and one
        /// Properties bag. Four element names match atoms held in fields whose names end in _Item;
        /// InitIDs gives the real element names. The element has no attributes of its own.
        /// </summary>
        private Galrotro.Platform.MobileConnectProfile.Notifications Read32_Notifications(bool isNullable, bool checkType) {
            System.Xml.XmlQualifiedName xsiType = checkType ? GetXsiType() : null;
            bool isNull = false;
            if (isNullable) {
                isNull = ReadNull();
            }
            if (((checkType) & !(xsiType == null))) {
                if (((object)(xsiType.Name) != (object)(id132_Notifications)
                            || (object)(xsiType.Namespace) != (object)(id2_Item))) {
                    throw CreateUnknownTypeException(xsiType);
                }
            }
            if (isNull) return null;
            Galrotro.Platform.MobileConnectProfile.Notifications o;
            o = new Galrotro.Platform.MobileConnectProfile.Notifications();
            // One slot per element, in if-chain order, from AskDisconnectUnnecessary at 0 to
            // Properties at 11.
            bool[] paramsRead = new bool[12];
            while (Reader.MoveToNextAttribute()) {
                if (!IsXmlnsAttribute(Reader.Name)) {
                    UnknownNode(((object)(o)));
                }
            }
            Reader.MoveToElement();
            if (Reader.IsEmptyElement) {
                Reader.Skip();
                return o;
            }
            Reader.ReadStartElement();
            Reader.MoveToContent();
            int whileIterations19 = 0;
            int readerCount19 = ReaderCount;
            while (((Reader.NodeType != System.Xml.XmlNodeType.EndElement) 
                        && ((int)(Reader.NodeType) != 0))) {
                if ((Reader.NodeType == System.Xml.XmlNodeType.Element)) {
                    if ((! paramsRead[0] && ((object)(Reader.LocalName) == (object)(id133_AskDisconnectUnnecessary) && (object)(Reader.NamespaceURI) == (object)(id2_Item)))) {
                        // Each boolean is element text, so
                        // <AskDisconnectUnnecessary>0</AskDisconnectUnnecessary> sets false.
                        o.AskDisconnectUnnecessary = System.Xml.XmlConvert.ToBoolean(Reader.ReadElementString());
                        paramsRead[0] = true;
                    }
                    else if ((! paramsRead[1] && ((object)(Reader.LocalName) == (object)(id134_Item) && (object)(Reader.NamespaceURI) == (object)(id2_Item)))) {
                        // id134_Item holds the atom AskBeforeExitingMobileConnection, so that
                        // element name is matched here.
                        o.AskBeforeExitingMobileConnection = System.Xml.XmlConvert.ToBoolean(Reader.ReadElementString());
                        paramsRead[1] = true;
                    }
                    else if ((! paramsRead[2] && ((object)(Reader.LocalName) == (object)(id135_AskBeforeConnectRoaming) && (object)(Reader.NamespaceURI) == (object)(id2_Item)))) {
                        o.AskBeforeConnectRoaming = System.Xml.XmlConvert.ToBoolean(Reader.ReadElementString());
                        paramsRead[2] = true;
                    }
                    else if ((! paramsRead[3] && ((object)(Reader.LocalName) == (object)(id136_Item) && (object)(Reader.NamespaceURI) == (object)(id2_Item)))) {
                        // id136_Item holds the atom AskBeforeShowingUsageDisclaimer.
                        o.AskBeforeShowingUsageDisclaimer = System.Xml.XmlConvert.ToBoolean(Reader.ReadElementString());
                        paramsRead[3] = true;
                    }
                    else if ((! paramsRead[4] && ((object)(Reader.LocalName) == (object)(id137_ShowHomeZoneNotification) && (object)(Reader.NamespaceURI) == (object)(id2_Item)))) {
                        o.ShowHomeZoneNotification = System.Xml.XmlConvert.ToBoolean(Reader.ReadElementString());
                        paramsRead[4] = true;
                    }
                    else if ((! paramsRead[5] && ((object)(Reader.LocalName) == (object)(id138_ShowUltraCardNotification) && (object)(Reader.NamespaceURI) == (object)(id2_Item)))) {
                        o.ShowUltraCardNotification = System.Xml.XmlConvert.ToBoolean(Reader.ReadElementString());
                        paramsRead[5] = true;
                    }
                    else if ((! paramsRead[6] && ((object)(Reader.LocalName) == (object)(id139_ShowLandingPageAfterConnect) && (object)(Reader.NamespaceURI) == (object)(id2_Item)))) {
                        o.ShowLandingPageAfterConnect = System.Xml.XmlConvert.ToBoolean(Reader.ReadElementString());
                        paramsRead[6] = true;
                    }
                    else if ((! paramsRead[7] && ((object)(Reader.LocalName) == (object)(id140_Item) && (object)(Reader.NamespaceURI) == (object)(id2_Item)))) {
                        // id140_Item holds the atom ShowLandingPageAfterConnectVisible.
                        o.ShowLandingPageAfterConnectVisible = System.Xml.XmlConvert.ToBoolean(Reader.ReadElementString());
                        paramsRead[7] = true;
                    }
                    else if ((! paramsRead[8] && ((object)(Reader.LocalName) == (object)(id141_Item) && (object)(Reader.NamespaceURI) == (object)(id2_Item)))) {
                        // id141_Item holds the atom ShowLandingPageAfterConnectWebpage.
                        o.ShowLandingPageAfterConnectWebpage = System.Xml.XmlConvert.ToBoolean(Reader.ReadElementString());
                        paramsRead[8] = true;
                    }
                    else if ((! paramsRead[9] && ((object)(Reader.LocalName) == (object)(id142_WlanNotPresent) && (object)(Reader.NamespaceURI) == (object)(id2_Item)))) {
                        o.WlanNotPresent = System.Xml.XmlConvert.ToBoolean(Reader.ReadElementString());
                        paramsRead[9] = true;
                    }
                    else if ((! paramsRead[10] && ((object)(Reader.LocalName) == (object)(id143_AskBeforeSwitchingAbcBehaviour) && (object)(Reader.NamespaceURI) == (object)(id2_Item)))) {
                        // AskBeforeSwitchingAbcBehaviour is the last boolean; Properties follows
                        // as the only nested object.
                        o.AskBeforeSwitchingAbcBehaviour = System.Xml.XmlConvert.ToBoolean(Reader.ReadElementString());
                        paramsRead[10] = true;
                    }
                    else if ((! paramsRead[11] && ((object)(Reader.LocalName) == (object)(id50_Properties) && (object)(Reader.NamespaceURI) == (object)(id2_Item)))) {
                        // Properties reuses the generic key/value reader shared with Usage and
                        // QualaliaProgram.NotExist.
                        o.Properties = Read24_GenericProperties(false, true);
                        paramsRead[11] = true;
                    }
                    else {
                        UnknownNode(((object)(o)), @":AskDisconnectUnnecessary, :AskBeforeExitingMobileConnection, :AskBeforeConnectRoaming, :AskBeforeShowingUsageDisclaimer, :ShowHomeZoneNotification, :ShowUltraCardNotification, :ShowLandingPageAfterConnect, :ShowLandingPageAfterConnectVisible, :ShowLandingPageAfterConnectWebpage, :WlanNotPresent, :AskBeforeSwitchingAbcBehaviour, :Properties");
                    }
                }
                else {
                    UnknownNode(((object)(o)), @":AskDisconnectUnnecessary, :AskBeforeExitingMobileConnection, :AskBeforeConnectRoaming, :AskBeforeShowingUsageDisclaimer, :ShowHomeZoneNotification, :ShowUltraCardNotification, :ShowLandingPageAfterConnect, :ShowLandingPageAfterConnectVisible, :ShowLandingPageAfterConnectWebpage, :WlanNotPresent, :AskBeforeSwitchingAbcBehaviour, :Properties");
                }
                Reader.MoveToContent();
                CheckReaderCount(ref whileIterations19, ref readerCount19);
            }
            ReadEndElement();
            return o;
        }
        
        /// <summary>
        /// Reads a single Locks child that holds an L0LockMode value. No attributes are accepted,
        /// and a second Locks child is reported as unknown.
        /// </summary>
        private Galrotro.Platform.MobileConnectProfile.LockSettings Read31_LockSettings(bool isNullable, bool checkType) {
            System.Xml.XmlQualifiedName xsiType = checkType ? GetXsiType() : null;
            bool isNull = false;
            if (isNullable) {
                isNull = ReadNull();
            }
            if (((checkType) & !(xsiType == null))) {
                if (((object)(xsiType.Name) != (object)(id144_LockSettings)
                            || (object)(xsiType.Namespace) != (object)(id2_Item))) {
                    throw CreateUnknownTypeException(xsiType);
                }
            }
            if (isNull) return null;
            Galrotro.Platform.MobileConnectProfile.LockSettings o;
            o = new Galrotro.Platform.MobileConnectProfile.LockSettings();
            bool[] paramsRead = new bool[1];
            while (Reader.MoveToNextAttribute()) {
                if (!IsXmlnsAttribute(Reader.Name)) {
                    UnknownNode(((object)(o)));
                }
            }
            Reader.MoveToElement();
            if (Reader.IsEmptyElement) {
                Reader.Skip();
                return o;
            }
            Reader.ReadStartElement();
            Reader.MoveToContent();
            int whileIterations20 = 0;
            int readerCount20 = ReaderCount;
            while (((Reader.NodeType != System.Xml.XmlNodeType.EndElement) 
                        && ((int)(Reader.NodeType) != 0))) {
                if ((Reader.NodeType == System.Xml.XmlNodeType.Element)) {
                    if ((! paramsRead[0] && ((object)(Reader.LocalName) == (object)(id11_Locks) && (object)(Reader.NamespaceURI) == (object)(id2_Item)))) {
                        // An empty Locks element is skipped and leaves Locks at its constructor
                        // value, but its slot is still marked as read.
                        if (Reader.IsEmptyElement) {
                            Reader.Skip();
                        }
                        else {
                            // The text may list several names separated by spaces; ToEnum ORs
                            // them, so Startup Updates gives Startup | Updates.
                            o.Locks = Read30_L0LockMode(Reader.ReadElementString());
                        }
                        paramsRead[0] = true;
                    }
                    else {
                        UnknownNode(((object)(o)), @":Locks");
                    }
                }
                else {
                    UnknownNode(((object)(o)), @":Locks");
                }
                Reader.MoveToContent();
                CheckReaderCount(ref whileIterations20, ref readerCount20);
            }
            ReadEndElement();
            return o;
        }
        
        /// <summary>
        /// Builds the lock mode table on first use with fourteen names, from None to All. Together
        /// with ToEnum's space-separated parsing, this lets one Locks element set several locks at
        /// once.
        /// </summary>
        internal System.Collections.Hashtable L0LockModeValues {
            get {
                if ((this._L0LockModeValues == null)) {
                    System.Collections.Hashtable h = new System.Collections.Hashtable();
                    h.Add("None", ((long)(Galrotro.Base.Contracts.L0LockMode.None)));
                    h.Add("Startup", ((long)(Galrotro.Base.Contracts.L0LockMode.Startup)));
                    h.Add("Notification", ((long)(Galrotro.Base.Contracts.L0LockMode.Notification)));
                    h.Add("Updates", ((long)(Galrotro.Base.Contracts.L0LockMode.Updates)));
                    h.Add("Language", ((long)(Galrotro.Base.Contracts.L0LockMode.Language)));
                    h.Add("ConnectionDisplay", ((long)(Galrotro.Base.Contracts.L0LockMode.ConnectionDisplay)));
                    h.Add("Usage", ((long)(Galrotro.Base.Contracts.L0LockMode.Usage)));
                    h.Add("AccountType", ((long)(Galrotro.Base.Contracts.L0LockMode.AccountType)));
                    h.Add("VPNsettings", ((long)(Galrotro.Base.Contracts.L0LockMode.VPNsettings)));
                    h.Add("ManageConnections", ((long)(Galrotro.Base.Contracts.L0LockMode.ManageConnections)));
                    h.Add("ManageDevices", ((long)(Galrotro.Base.Contracts.L0LockMode.ManageDevices)));
                    h.Add("CustomProgram", ((long)(Galrotro.Base.Contracts.L0LockMode.CustomProgram)));
                    h.Add("ApplicationConflicts", ((long)(Galrotro.Base.Contracts.L0LockMode.ApplicationConflicts)));
                    h.Add("All", ((long)(Galrotro.Base.Contracts.L0LockMode.All)));
                    this._L0LockModeValues = h;
                }
                return this._L0LockModeValues;
            }
        }
        
        /// <summary>
        /// Casts ToEnum's long result to L0LockMode; an unknown name, such as Language spelled with
        /// a lower-case l, throws.
        /// </summary>
        private Galrotro.Base.Contracts.L0LockMode Read30_L0LockMode(string s) {
            return ((Galrotro.Base.Contracts.L0LockMode)(System.Xml.Serialization.XmlSerializationReader.ToEnum(s, this.L0LockModeValues, "global::Galrotro.Base.Contracts.L0LockMode")));
        }
        
        /// <summary>
        /// Reads DynamicUpdate as a date and Update as an UpdateMode value, both from child
        /// elements. Update is matched by string comparison instead of an atom and has no slot, so
        /// every Update element is parsed and the last one wins.
        /// </summary>
        private Galrotro.Platform.MobileConnectProfile.Updates Read29_Updates(bool isNullable, bool checkType) {
            System.Xml.XmlQualifiedName xsiType = checkType ? GetXsiType() : null;
            bool isNull = false;
            if (isNullable) {
                isNull = ReadNull();
            }
            if (((checkType) & !(xsiType == null))) {
                if (((object)(xsiType.Name) != (object)(id145_Updates)
                            || (object)(xsiType.Namespace) != (object)(id2_Item))) {
                    throw CreateUnknownTypeException(xsiType);
                }
            }
            if (isNull) return null;
            Galrotro.Platform.MobileConnectProfile.Updates o;
            o = new Galrotro.Platform.MobileConnectProfile.Updates();
            bool[] paramsRead = new bool[1];
            while (Reader.MoveToNextAttribute()) {
                if (!IsXmlnsAttribute(Reader.Name)) {
                    UnknownNode(((object)(o)));
                }
            }
            Reader.MoveToElement();
            if (Reader.IsEmptyElement) {
                Reader.Skip();
                return o;
            }
            Reader.ReadStartElement();
            Reader.MoveToContent();
            int whileIterations21 = 0;
            int readerCount21 = ReaderCount;
            while (((Reader.NodeType != System.Xml.XmlNodeType.EndElement) 
                        && ((int)(Reader.NodeType) != 0))) {
                if ((Reader.NodeType == System.Xml.XmlNodeType.Element)) {
                    if ((! paramsRead[0] && ((object)(Reader.LocalName) == (object)(id146_DynamicUpdate) && (object)(Reader.NamespaceURI) == (object)(id2_Item)))) {
                        // DynamicUpdate is element text parsed by ToDateTime, at most once,
                        // through slot 0.
                        o.DynamicUpdate = ToDateTime(Reader.ReadElementString());
                        paramsRead[0] = true;
                    }
                    else if (Reader.LocalName == @"Update" && (object)(Reader.NamespaceURI) == (object)(id2_Item)) {
                        // Enum.Parse is case-sensitive in this form, also takes numeric text and
                        // comma-separated names, and trims whitespace. Unknown text throws
                        // ArgumentException, not the serializer's usual constant exception.
                        o.Update = (global::Galrotro.Base.Contracts.UpdateMode)System.Enum.Parse(typeof(global::Galrotro.Base.Contracts.UpdateMode), Reader.ReadElementString());
                    }
                    else {
                        UnknownNode(((object)(o)), @":DynamicUpdate, :Update");
                    }
                }
                else {
                    UnknownNode(((object)(o)), @":DynamicUpdate");
                }
                Reader.MoveToContent();
                CheckReaderCount(ref whileIterations21, ref readerCount21);
            }
            ReadEndElement();
            return o;
        }
        
        /// <summary>
        /// Reads proxy settings from six attributes and twenty-four VPN settings from child
        /// elements. paramsRead has thirty slots: 0 to 23 for the elements in if-chain order and 24
        /// to 29 for the attributes.
        /// </summary>
        private Galrotro.Platform.MobileConnectProfile.VpnDef Read28_VpnDef(bool isNullable, bool checkType) {
            System.Xml.XmlQualifiedName xsiType = checkType ? GetXsiType() : null;
            bool isNull = false;
            if (isNullable) {
                isNull = ReadNull();
            }
            if (((checkType) & !(xsiType == null))) {
                if (((object)(xsiType.Name) != (object)(id147_VpnDef)
                            || (object)(xsiType.Namespace) != (object)(id2_Item))) {
                    throw CreateUnknownTypeException(xsiType);
                }
            }
            if (isNull) return null;
            Galrotro.Platform.MobileConnectProfile.VpnDef o;
            o = new Galrotro.Platform.MobileConnectProfile.VpnDef();
            bool[] paramsRead = new bool[30];
            while (Reader.MoveToNextAttribute()) {
                if ((! paramsRead[24] && ((object)(Reader.LocalName) == (object)(id148_ManualProxy) && (object)(Reader.NamespaceURI) == (object)(id2_Item)))) {
                    // ManualProxy, Bypass and NoProxyWhenNoVPN are xsd:booleans, taking true,
                    // false, 1 or 0.
                    o.ManualProxy = System.Xml.XmlConvert.ToBoolean(Reader.Value);
                    paramsRead[24] = true;
                }
                else if ((! paramsRead[25] && ((object)(Reader.LocalName) == (object)(id149_Proxy) && (object)(Reader.NamespaceURI) == (object)(id2_Item)))) {
                    // Proxy and Script are kept as raw attribute text; nothing here checks them as
                    // addresses.
                    o.Proxy = Reader.Value;
                    paramsRead[25] = true;
                }
                else if ((! paramsRead[26] && ((object)(Reader.LocalName) == (object)(id150_Port) && (object)(Reader.NamespaceURI) == (object)(id2_Item)))) {
                    // Port is an int with no range check, so 70000 is kept as given, while 8080a
                    // throws.
                    o.Port = System.Xml.XmlConvert.ToInt32(Reader.Value);
                    paramsRead[26] = true;
                }
                else if ((! paramsRead[27] && ((object)(Reader.LocalName) == (object)(id151_Bypass) && (object)(Reader.NamespaceURI) == (object)(id2_Item)))) {
                    o.Bypass = System.Xml.XmlConvert.ToBoolean(Reader.Value);
                    paramsRead[27] = true;
                }
                else if ((! paramsRead[28] && ((object)(Reader.LocalName) == (object)(id152_Script) && (object)(Reader.NamespaceURI) == (object)(id2_Item)))) {
                    o.Script = Reader.Value;
                    paramsRead[28] = true;
                }
                else if ((! paramsRead[29] && ((object)(Reader.LocalName) == (object)(id153_NoProxyWhenNoVPN) && (object)(Reader.NamespaceURI) == (object)(id2_Item)))) {
                    o.NoProxyWhenNoVPN = System.Xml.XmlConvert.ToBoolean(Reader.Value);
                    paramsRead[29] = true;
                }
                else if (!IsXmlnsAttribute(Reader.Name)) {
                    UnknownNode(((object)(o)), @":ManualProxy, :Proxy, :Port, :Bypass, :Script, :NoProxyWhenNoVPN");
                }
            }
            Reader.MoveToElement();
            if (Reader.IsEmptyElement) {
                Reader.Skip();
                return o;
            }
            Reader.ReadStartElement();
            Reader.MoveToContent();
            int whileIterations22 = 0;
            int readerCount22 = ReaderCount;
            while (((Reader.NodeType != System.Xml.XmlNodeType.EndElement) 
                        && ((int)(Reader.NodeType) != 0))) {
                if ((Reader.NodeType == System.Xml.XmlNodeType.Element)) {
                    if ((! paramsRead[0] && ((object)(Reader.LocalName) == (object)(id36_Location) && (object)(Reader.NamespaceURI) == (object)(id2_Item)))) {
                        // Location, VpnParam and the two Exec elements are kept as raw element
                        // text.
                        o.Location = Reader.ReadElementString();
                        paramsRead[0] = true;
                    }
                    else if ((! paramsRead[1] && ((object)(Reader.LocalName) == (object)(id154_VpnParam) && (object)(Reader.NamespaceURI) == (object)(id2_Item)))) {
                        o.VpnParam = Reader.ReadElementString();
                        paramsRead[1] = true;
                    }
                    else if ((! paramsRead[2] && ((object)(Reader.LocalName) == (object)(id155_CiscoExec) && (object)(Reader.NamespaceURI) == (object)(id2_Item)))) {
                        o.CiscoExec = Reader.ReadElementString();
                        paramsRead[2] = true;
                    }
                    else if ((! paramsRead[3] && ((object)(Reader.LocalName) == (object)(id156_CheckpointExec) && (object)(Reader.NamespaceURI) == (object)(id2_Item)))) {
                        o.CheckpointExec = Reader.ReadElementString();
                        paramsRead[3] = true;
                    }
                    else if ((! paramsRead[4] && ((object)(Reader.LocalName) == (object)(id157_UseMsVPN) && (object)(Reader.NamespaceURI) == (object)(id2_Item)))) {
                        // Each UseXxxVPN flag is parsed on its own as an xsd:boolean; nothing here
                        // stops several of them from being true together.
                        o.UseMsVPN = System.Xml.XmlConvert.ToBoolean(Reader.ReadElementString());
                        paramsRead[4] = true;
                    }
                    else if ((! paramsRead[5] && ((object)(Reader.LocalName) == (object)(id158_UseCiscoVPN) && (object)(Reader.NamespaceURI) == (object)(id2_Item)))) {
                        o.UseCiscoVPN = System.Xml.XmlConvert.ToBoolean(Reader.ReadElementString());
                        paramsRead[5] = true;
                    }
                    else if ((! paramsRead[6] && ((object)(Reader.LocalName) == (object)(id159_UseCiscoAnyConnectVPN) && (object)(Reader.NamespaceURI) == (object)(id2_Item)))) {
                        o.UseCiscoAnyConnectVPN = System.Xml.XmlConvert.ToBoolean(Reader.ReadElementString());
                        paramsRead[6] = true;
                    }
                    else if ((! paramsRead[7] && ((object)(Reader.LocalName) == (object)(id160_UseF5NetworksVPN) && (object)(Reader.NamespaceURI) == (object)(id2_Item)))) {
                        o.UseF5NetworksVPN = System.Xml.XmlConvert.ToBoolean(Reader.ReadElementString());
                        paramsRead[7] = true;
                    }
                    else if ((! paramsRead[8] && ((object)(Reader.LocalName) == (object)(id161_UseNcpVPN) && (object)(Reader.NamespaceURI) == (object)(id2_Item)))) {
                        o.UseNcpVPN = System.Xml.XmlConvert.ToBoolean(Reader.ReadElementString());
                        paramsRead[8] = true;
                    }
                    else if ((! paramsRead[9] && ((object)(Reader.LocalName) == (object)(id162_UseNortelVPN) && (object)(Reader.NamespaceURI) == (object)(id2_Item)))) {
                        o.UseNortelVPN = System.Xml.XmlConvert.ToBoolean(Reader.ReadElementString());
                        paramsRead[9] = true;
                    }
                    else if ((! paramsRead[10] && ((object)(Reader.LocalName) == (object)(id163_UseSonicWallAventailVPN) && (object)(Reader.NamespaceURI) == (object)(id2_Item)))) {
                        o.UseSonicWallAventailVPN = System.Xml.XmlConvert.ToBoolean(Reader.ReadElementString());
                        paramsRead[10] = true;
                    }
                    else if ((! paramsRead[11] && ((object)(Reader.LocalName) == (object)(id164_UseOtherVPN) && (object)(Reader.NamespaceURI) == (object)(id2_Item)))) {
                        o.UseOtherVPN = System.Xml.XmlConvert.ToBoolean(Reader.ReadElementString());
                        paramsRead[11] = true;
                    }
                    else if ((! paramsRead[12] && ((object)(Reader.LocalName) == (object)(id165_UseCheckpointVPN) && (object)(Reader.NamespaceURI) == (object)(id2_Item)))) {
                        o.UseCheckpointVPN = System.Xml.XmlConvert.ToBoolean(Reader.ReadElementString());
                        paramsRead[12] = true;
                    }
                    else if ((! paramsRead[13] && ((object)(Reader.LocalName) == (object)(id166_UseFortinetVPN) && (object)(Reader.NamespaceURI) == (object)(id2_Item)))) {
                        o.UseFortinetVPN = System.Xml.XmlConvert.ToBoolean(Reader.ReadElementString());
                        paramsRead[13] = true;
                    }
                    else if ((! paramsRead[14] && ((object)(Reader.LocalName) == (object)(id167_MsVpnName) && (object)(Reader.NamespaceURI) == (object)(id2_Item)))) {
                        // Each XxxVpnName element is plain text, read separately from its matching
                        // Use flag.
                        o.MsVpnName = Reader.ReadElementString();
                        paramsRead[14] = true;
                    }
                    else if ((! paramsRead[15] && ((object)(Reader.LocalName) == (object)(id168_CheckpointVpnName) && (object)(Reader.NamespaceURI) == (object)(id2_Item)))) {
                        o.CheckpointVpnName = Reader.ReadElementString();
                        paramsRead[15] = true;
                    }
                    else if ((! paramsRead[16] && ((object)(Reader.LocalName) == (object)(id169_FortinetVpnName) && (object)(Reader.NamespaceURI) == (object)(id2_Item)))) {
                        o.FortinetVpnName = Reader.ReadElementString();
                        paramsRead[16] = true;
                    }
                    else if ((! paramsRead[17] && ((object)(Reader.LocalName) == (object)(id170_CiscoAnyConnectVpnName) && (object)(Reader.NamespaceURI) == (object)(id2_Item)))) {
                        o.CiscoAnyConnectVpnName = Reader.ReadElementString();
                        paramsRead[17] = true;
                    }
                    else if ((! paramsRead[18] && ((object)(Reader.LocalName) == (object)(id171_F5NetworksVpnName) && (object)(Reader.NamespaceURI) == (object)(id2_Item)))) {
                        o.F5NetworksVpnName = Reader.ReadElementString();
                        paramsRead[18] = true;
                    }
                    else if ((! paramsRead[19] && ((object)(Reader.LocalName) == (object)(id172_NcpVpnName) && (object)(Reader.NamespaceURI) == (object)(id2_Item)))) {
                        o.NcpVpnName = Reader.ReadElementString();
                        paramsRead[19] = true;
                    }
                    else if ((! paramsRead[20] && ((object)(Reader.LocalName) == (object)(id173_NortelVpnName) && (object)(Reader.NamespaceURI) == (object)(id2_Item)))) {
                        o.NortelVpnName = Reader.ReadElementString();
                        paramsRead[20] = true;
                    }
                    else if ((! paramsRead[21] && ((object)(Reader.LocalName) == (object)(id174_SonicWallAventailVpnName) && (object)(Reader.NamespaceURI) == (object)(id2_Item)))) {
                        o.SonicWallAventailVpnName = Reader.ReadElementString();
                        paramsRead[21] = true;
                    }
                    else if ((! paramsRead[22] && ((object)(Reader.LocalName) == (object)(id175_VpnAutoDisconnect) && (object)(Reader.NamespaceURI) == (object)(id2_Item)))) {
                        // VpnAutoDisconnect and VpnShortcut are the last two booleans, in slots 22
                        // and 23.
                        o.VpnAutoDisconnect = System.Xml.XmlConvert.ToBoolean(Reader.ReadElementString());
                        paramsRead[22] = true;
                    }
                    else if ((! paramsRead[23] && ((object)(Reader.LocalName) == (object)(id176_VpnShortcut) && (object)(Reader.NamespaceURI) == (object)(id2_Item)))) {
                        o.VpnShortcut = System.Xml.XmlConvert.ToBoolean(Reader.ReadElementString());
                        paramsRead[23] = true;
                    }
                    else {
                        // Any other element, or a repeat of one already read, is reported with the
                        // full list of twenty-four expected names.
                        UnknownNode(((object)(o)), @":Location, :VpnParam, :CiscoExec, :CheckpointExec, :UseMsVPN, :UseCiscoVPN, :UseCiscoAnyConnectVPN, :UseF5NetworksVPN, :UseNcpVPN, :UseNortelVPN, :UseSonicWallAventailVPN, :UseOtherVPN, :UseCheckpointVPN, :UseFortinetVPN, :MsVpnName, :CheckpointVpnName, :FortinetVpnName, :CiscoAnyConnectVpnName, :F5NetworksVpnName, :NcpVpnName, :NortelVpnName, :SonicWallAventailVpnName, :VpnAutoDisconnect, :VpnShortcut");
                    }
                }
                else {
                    UnknownNode(((object)(o)), @":Location, :VpnParam, :CiscoExec, :CheckpointExec, :UseMsVPN, :UseCiscoVPN, :UseCiscoAnyConnectVPN, :UseF5NetworksVPN, :UseNcpVPN, :UseNortelVPN, :UseSonicWallAventailVPN, :UseOtherVPN, :UseCheckpointVPN, :UseFortinetVPN, :MsVpnName, :CheckpointVpnName, :FortinetVpnName, :CiscoAnyConnectVpnName, :F5NetworksVpnName, :NcpVpnName, :NortelVpnName, :SonicWallAventailVpnName, :VpnAutoDisconnect, :VpnShortcut");
                }
                Reader.MoveToContent();
                CheckReaderCount(ref whileIterations22, ref readerCount22);
            }
            ReadEndElement();
            return o;
        }
        
        /// <summary>
        /// The Version attribute is an integer. QualaliaProgram children repeat into ProgramList in
        /// document order.
        /// </summary>
        private Galrotro.Platform.QualaliaPrograms Read27_QualaliaPrograms(bool isNullable, bool checkType) {
            System.Xml.XmlQualifiedName xsiType = checkType ? GetXsiType() : null;
            bool isNull = false;
            if (isNullable) {
                isNull = ReadNull();
            }
            if (((checkType) & !(xsiType == null))) {
                if (((object)(xsiType.Name) != (object)(id177_QualaliaPrograms)
                            || (object)(xsiType.Namespace) != (object)(id2_Item))) {
                    throw CreateUnknownTypeException(xsiType);
                }
            }
            if (isNull) return null;
            Galrotro.Platform.QualaliaPrograms o;
            o = new Galrotro.Platform.QualaliaPrograms();
            if ((o.ProgramList == null)) {
                o.ProgramList = new System.Collections.Generic.List<Galrotro.Platform.QualaliaProgram>();
            }
            System.Collections.Generic.List<Galrotro.Platform.QualaliaProgram> a_1 = (System.Collections.Generic.List<Galrotro.Platform.QualaliaProgram>)o.ProgramList;
            bool[] paramsRead = new bool[2];
            while (Reader.MoveToNextAttribute()) {
                if ((! paramsRead[0] && ((object)(Reader.LocalName) == (object)(id178_Version) && (object)(Reader.NamespaceURI) == (object)(id2_Item)))) {
                    // Version goes through ToInt32, so a dotted value such as 2.1 throws.
                    o.Version = System.Xml.XmlConvert.ToInt32(Reader.Value);
                    paramsRead[0] = true;
                }
                else if (!IsXmlnsAttribute(Reader.Name)) {
                    UnknownNode(((object)(o)), @":Version");
                }
            }
            Reader.MoveToElement();
            if (Reader.IsEmptyElement) {
                Reader.Skip();
                return o;
            }
            Reader.ReadStartElement();
            Reader.MoveToContent();
            int whileIterations23 = 0;
            int readerCount23 = ReaderCount;
            while (((Reader.NodeType != System.Xml.XmlNodeType.EndElement) 
                        && ((int)(Reader.NodeType) != 0))) {
                if ((Reader.NodeType == System.Xml.XmlNodeType.Element)) {
                    // Each QualaliaProgram child is read by Read26 and appended; there is no slot
                    // guard, so any number are kept.
                    if (((object)(Reader.LocalName) == (object)(id179_QualaliaProgram) && (object)(Reader.NamespaceURI) == (object)(id2_Item))) {
                        if ((a_1 == null)) Reader.Skip();
                        else a_1.Add(Read26_QualaliaProgram(false, true));
                    }
                    else {
                        UnknownNode(((object)(o)), @":QualaliaProgram");
                    }
                }
                else {
                    UnknownNode(((object)(o)), @":QualaliaProgram");
                }
                Reader.MoveToContent();
                CheckReaderCount(ref whileIterations23, ref readerCount23);
            }
            ReadEndElement();
            return o;
        }
        
        /// <summary>
        /// Reads one program entry: seven attributes in slots 8 to 14 and eight child elements in
        /// slots 0 to 7. Reminder, Mode and Type are kept as raw text in the ...String members, so
        /// their values are not checked here; only CreateIn goes through an enum table. Name, Index
        /// and Minimize are the other attributes.
        /// </summary>
        private Galrotro.Platform.QualaliaProgram Read26_QualaliaProgram(bool isNullable, bool checkType) {
            System.Xml.XmlQualifiedName xsiType = checkType ? GetXsiType() : null;
            bool isNull = false;
            if (isNullable) {
                isNull = ReadNull();
            }
            if (((checkType) & !(xsiType == null))) {
                if (((object)(xsiType.Name) != (object)(id179_QualaliaProgram)
                            || (object)(xsiType.Namespace) != (object)(id2_Item))) {
                    throw CreateUnknownTypeException(xsiType);
                }
            }
            if (isNull) return null;
            Galrotro.Platform.QualaliaProgram o;
            o = new Galrotro.Platform.QualaliaProgram();
            bool[] paramsRead = new bool[15];
            while (Reader.MoveToNextAttribute()) {
                if ((! paramsRead[8] && ((object)(Reader.LocalName) == (object)(id33_Name) && (object)(Reader.NamespaceURI) == (object)(id2_Item)))) {
                    o.Name = Reader.Value;
                    paramsRead[8] = true;
                }
                else if ((! paramsRead[9] && ((object)(Reader.LocalName) == (object)(id180_Reminder) && (object)(Reader.NamespaceURI) == (object)(id2_Item)))) {
                    // Reminder is stored as raw text in ConnectivityReminderString.
                    o.ConnectivityReminderString = Reader.Value;
                    paramsRead[9] = true;
                }
                else if ((! paramsRead[10] && ((object)(Reader.LocalName) == (object)(id181_Mode) && (object)(Reader.NamespaceURI) == (object)(id2_Item)))) {
                    // Mode and Type go into ModeString and ProgramTypeString as given, so any text
                    // is accepted at this stage.
                    o.ModeString = Reader.Value;
                    paramsRead[10] = true;
                }
                else if ((! paramsRead[11] && ((object)(Reader.LocalName) == (object)(id131_Type) && (object)(Reader.NamespaceURI) == (object)(id2_Item)))) {
                    o.ProgramTypeString = Reader.Value;
                    paramsRead[11] = true;
                }
                else if ((! paramsRead[12] && ((object)(Reader.LocalName) == (object)(id182_Minimize) && (object)(Reader.NamespaceURI) == (object)(id2_Item)))) {
                    o.Minimize = System.Xml.XmlConvert.ToBoolean(Reader.Value);
                    paramsRead[12] = true;
                }
                else if ((! paramsRead[13] && ((object)(Reader.LocalName) == (object)(id183_I) && (object)(Reader.NamespaceURI) == (object)(id2_Item)))) {
                    o.Index = System.Xml.XmlConvert.ToInt32(Reader.Value);
                    paramsRead[13] = true;
                }
                else if ((! paramsRead[14] && ((object)(Reader.LocalName) == (object)(id184_CreateIn) && (object)(Reader.NamespaceURI) == (object)(id2_Item)))) {
                    // CreateIn uses the L0Destination table, so several destinations can be listed
                    // with spaces between them, for example Desktop ShortcutBar.
                    o.CreateIn = Read25_L0Destination(Reader.Value);
                    paramsRead[14] = true;
                }
                else if (!IsXmlnsAttribute(Reader.Name)) {
                    UnknownNode(((object)(o)), @":Name, :Reminder, :Mode, :Type, :Minimize, :I, :CreateIn");
                }
            }
            Reader.MoveToElement();
            if (Reader.IsEmptyElement) {
                Reader.Skip();
                return o;
            }
            Reader.ReadStartElement();
            Reader.MoveToContent();
            int whileIterations24 = 0;
            int readerCount24 = ReaderCount;
            while (((Reader.NodeType != System.Xml.XmlNodeType.EndElement) 
                        && ((int)(Reader.NodeType) != 0))) {
                if ((Reader.NodeType == System.Xml.XmlNodeType.Element)) {
                    if ((! paramsRead[0] && ((object)(Reader.LocalName) == (object)(id185_Path) && (object)(Reader.NamespaceURI) == (object)(id2_Item)))) {
                        // Path, Param, Text, Tooltip and Image are kept as raw element text.
                        o.Path = Reader.ReadElementString();
                        paramsRead[0] = true;
                    }
                    else if ((! paramsRead[1] && ((object)(Reader.LocalName) == (object)(id186_Param) && (object)(Reader.NamespaceURI) == (object)(id2_Item)))) {
                        o.Param = Reader.ReadElementString();
                        paramsRead[1] = true;
                    }
                    else if ((! paramsRead[2] && ((object)(Reader.LocalName) == (object)(id187_Text) && (object)(Reader.NamespaceURI) == (object)(id2_Item)))) {
                        o.Text = Reader.ReadElementString();
                        paramsRead[2] = true;
                    }
                    else if ((! paramsRead[3] && ((object)(Reader.LocalName) == (object)(id188_Tooltip) && (object)(Reader.NamespaceURI) == (object)(id2_Item)))) {
                        o.Tooltip = Reader.ReadElementString();
                        paramsRead[3] = true;
                    }
                    else if ((! paramsRead[4] && ((object)(Reader.LocalName) == (object)(id189_Image) && (object)(Reader.NamespaceURI) == (object)(id2_Item)))) {
                        o.Image = Reader.ReadElementString();
                        paramsRead[4] = true;
                    }
                    else if ((! paramsRead[5] && ((object)(Reader.LocalName) == (object)(id190_Locs) && (object)(Reader.NamespaceURI) == (object)(id2_Item)))) {
                        // Locs is read as a Localisations list of Loc entries.
                        o.Locs = Read20_Localisations(false, true);
                        paramsRead[5] = true;
                    }
                    else if ((! paramsRead[6] && ((object)(Reader.LocalName) == (object)(id191_Plugin) && (object)(Reader.NamespaceURI) == (object)(id2_Item)))) {
                        // Plugin is a nested QualaliaPlugin with its own attributes and Path and
                        // Param children.
                        o.Plugin = Read22_QualaliaPlugin(false, true);
                        paramsRead[6] = true;
                    }
                    else if ((! paramsRead[7] && ((object)(Reader.LocalName) == (object)(id192_NotExist) && (object)(Reader.NamespaceURI) == (object)(id2_Item)))) {
                        // NotExist is read with the generic key/value reader, into a
                        // GenericProperties object.
                        o.NotExist = Read24_GenericProperties(false, true);
                        paramsRead[7] = true;
                    }
                    else {
                        UnknownNode(((object)(o)), @":Path, :Param, :Text, :Tooltip, :Image, :Locs, :Plugin, :NotExist");
                    }
                }
                else {
                    UnknownNode(((object)(o)), @":Path, :Param, :Text, :Tooltip, :Image, :Locs, :Plugin, :NotExist");
                }
                Reader.MoveToContent();
                CheckReaderCount(ref whileIterations24, ref readerCount24);
            }
            ReadEndElement();
            return o;
        }
        
        /// <summary>
        /// Reads the Name, StartMode, UI, ActivateIn and EventID attributes and the Path and Param
        /// child elements. The element slots 1 and 2 sit between slot 0 for Name and slots 3 to 6
        /// for the other attributes.
        /// </summary>
        private Galrotro.Platform.QualaliaPlugin Read22_QualaliaPlugin(bool isNullable, bool checkType) {
            System.Xml.XmlQualifiedName xsiType = checkType ? GetXsiType() : null;
            bool isNull = false;
            if (isNullable) {
                isNull = ReadNull();
            }
            if (((checkType) & !(xsiType == null))) {
                if (((object)(xsiType.Name) != (object)(id193_QualaliaPlugin)
                            || (object)(xsiType.Namespace) != (object)(id2_Item))) {
                    throw CreateUnknownTypeException(xsiType);
                }
            }
            if (isNull) return null;
            Galrotro.Platform.QualaliaPlugin o;
            o = new Galrotro.Platform.QualaliaPlugin();
            bool[] paramsRead = new bool[7];
            while (Reader.MoveToNextAttribute()) {
                if ((! paramsRead[0] && ((object)(Reader.LocalName) == (object)(id33_Name) && (object)(Reader.NamespaceURI) == (object)(id2_Item)))) {
                    o.Name = Reader.Value;
                    paramsRead[0] = true;
                }
                else if ((! paramsRead[3] && ((object)(Reader.LocalName) == (object)(id194_StartMode) && (object)(Reader.NamespaceURI) == (object)(id2_Item)))) {
                    // StartMode uses the L0StartPlugin switch, which takes exactly one of
                    // twenty-six names.
                    o.StartMode = Read21_L0StartPlugin(Reader.Value);
                    paramsRead[3] = true;
                }
                else if ((! paramsRead[4] && ((object)(Reader.LocalName) == (object)(id195_UI) && (object)(Reader.NamespaceURI) == (object)(id2_Item)))) {
                    // UI is an xsd:boolean stored in HasUI.
                    o.HasUI = System.Xml.XmlConvert.ToBoolean(Reader.Value);
                    paramsRead[4] = true;
                }
                else if ((! paramsRead[5] && ((object)(Reader.LocalName) == (object)(id196_ActivateIn) && (object)(Reader.NamespaceURI) == (object)(id2_Item)))) {
                    // ActivateIn is kept as raw text in ActivateInString, and EventID as raw text
                    // too.
                    o.ActivateInString = Reader.Value;
                    paramsRead[5] = true;
                }
                else if ((! paramsRead[6] && ((object)(Reader.LocalName) == (object)(id197_EventID) && (object)(Reader.NamespaceURI) == (object)(id2_Item)))) {
                    o.EventID = Reader.Value;
                    paramsRead[6] = true;
                }
                else if (!IsXmlnsAttribute(Reader.Name)) {
                    UnknownNode(((object)(o)), @":Name, :StartMode, :UI, :ActivateIn, :EventID");
                }
            }
            Reader.MoveToElement();
            if (Reader.IsEmptyElement) {
                Reader.Skip();
                return o;
            }
            Reader.ReadStartElement();
            Reader.MoveToContent();
            int whileIterations25 = 0;
            int readerCount25 = ReaderCount;
            while (((Reader.NodeType != System.Xml.XmlNodeType.EndElement) 
                        && ((int)(Reader.NodeType) != 0))) {
                if ((Reader.NodeType == System.Xml.XmlNodeType.Element)) {
                    if ((! paramsRead[1] && ((object)(Reader.LocalName) == (object)(id185_Path) && (object)(Reader.NamespaceURI) == (object)(id2_Item)))) {
                        // Path and Param are element text, each read at most once.
                        o.Path = Reader.ReadElementString();
                        paramsRead[1] = true;
                    }
                    else if ((! paramsRead[2] && ((object)(Reader.LocalName) == (object)(id186_Param) && (object)(Reader.NamespaceURI) == (object)(id2_Item)))) {
                        o.Param = Reader.ReadElementString();
                        paramsRead[2] = true;
                    }
                    else {
                        UnknownNode(((object)(o)), @":Path, :Param");
                    }
                }
                else {
                    UnknownNode(((object)(o)), @":Path, :Param");
                }
                Reader.MoveToContent();
                CheckReaderCount(ref whileIterations25, ref readerCount25);
            }
            ReadEndElement();
            return o;
        }
        
        /// <summary>
        /// Maps twenty-six exact, case-sensitive names onto L0StartPlugin. Unlike the table-based
        /// converters it takes only one name per value, so OnStart OnExit throws.
        /// </summary>
        private Galrotro.Base.Contracts.L0StartPlugin Read21_L0StartPlugin(string s) {
            switch (s) {
                case "Never":
                    return Galrotro.Base.Contracts.L0StartPlugin.Never;
                case "OnStart":
                    return Galrotro.Base.Contracts.L0StartPlugin.OnStart;
                case "OnExit":
                    return Galrotro.Base.Contracts.L0StartPlugin.OnExit;
                case "ShowModalDialog":
                    return Galrotro.Base.Contracts.L0StartPlugin.ShowModalDialog;
                case "OnAccountChanged":
                    return Galrotro.Base.Contracts.L0StartPlugin.OnAccountChanged;
                case "BeforeConnect":
                    return Galrotro.Base.Contracts.L0StartPlugin.BeforeConnect;
                case "OnConnected":
                    return Galrotro.Base.Contracts.L0StartPlugin.OnConnected;
                case "OnConnectFailed":
                    return Galrotro.Base.Contracts.L0StartPlugin.OnConnectFailed;
                case "BeforeDisconnect":
                    return Galrotro.Base.Contracts.L0StartPlugin.BeforeDisconnect;
                case "OnDisconnected":
                    return Galrotro.Base.Contracts.L0StartPlugin.OnDisconnected;
                case "OnMisaliaError":
                    return Galrotro.Base.Contracts.L0StartPlugin.OnMisaliaError;
                case "OnOpcoChanged":
                    return Galrotro.Base.Contracts.L0StartPlugin.OnOpcoChanged;
                case "OnNetworkAttach":
                    return Galrotro.Base.Contracts.L0StartPlugin.OnNetworkAttach;
                case "OnCurrentDevice":
                    return Galrotro.Base.Contracts.L0StartPlugin.OnCurrentDevice;
                case "OnDeviceDetected":
                    return Galrotro.Base.Contracts.L0StartPlugin.OnDeviceDetected;
                case "OnLacChanged":
                    return Galrotro.Base.Contracts.L0StartPlugin.OnLacChanged;
                case "OnCellChanged":
                    return Galrotro.Base.Contracts.L0StartPlugin.OnCellChanged;
                case "OnRncChanged":
                    return Galrotro.Base.Contracts.L0StartPlugin.OnRncChanged;
                case "OnGpsChanged":
                    return Galrotro.Base.Contracts.L0StartPlugin.OnGpsChanged;
                case "OnAbcSwitchingMode":
                    return Galrotro.Base.Contracts.L0StartPlugin.OnAbcSwitchingMode;
                case "OnRegistryChanged":
                    return Galrotro.Base.Contracts.L0StartPlugin.OnRegistryChanged;
                case "OnSmsReceived":
                    return Galrotro.Base.Contracts.L0StartPlugin.OnSmsReceived;
                case "OnUssdReceived":
                    return Galrotro.Base.Contracts.L0StartPlugin.OnUssdReceived;
                case "OnInitialized":
                    return Galrotro.Base.Contracts.L0StartPlugin.OnInitialized;
                case "InternetConnected":
                    return Galrotro.Base.Contracts.L0StartPlugin.InternetConnected;
                case "InternetDisconnected":
                    return Galrotro.Base.Contracts.L0StartPlugin.InternetDisconnected;
                default:
                    throw CreateUnknownConstantException(s, typeof(Galrotro.Base.Contracts.L0StartPlugin));
            }
        }
        
        /// <summary>
        /// Collects Loc children into LocList in document order; it takes no attributes and no
        /// other elements.
        /// </summary>
        private Galrotro.Platform.Localisations Read20_Localisations(bool isNullable, bool checkType) {
            System.Xml.XmlQualifiedName xsiType = checkType ? GetXsiType() : null;
            bool isNull = false;
            if (isNullable) {
                isNull = ReadNull();
            }
            if (((checkType) & !(xsiType == null))) {
                if (((object)(xsiType.Name) != (object)(id198_Localisations)
                            || (object)(xsiType.Namespace) != (object)(id2_Item))) {
                    throw CreateUnknownTypeException(xsiType);
                }
            }
            if (isNull) return null;
            Galrotro.Platform.Localisations o;
            o = new Galrotro.Platform.Localisations();
            // LocList is created only when null, and a_1 points to it for the appends.
            if ((o.LocList == null)) {
                o.LocList = new System.Collections.Generic.List<Galrotro.Platform.Localisation>();
            }
            System.Collections.Generic.List<Galrotro.Platform.Localisation> a_1 = (System.Collections.Generic.List<Galrotro.Platform.Localisation>)o.LocList;
            while (Reader.MoveToNextAttribute()) {
                if (!IsXmlnsAttribute(Reader.Name)) {
                    UnknownNode(((object)(o)));
                }
            }
            Reader.MoveToElement();
            if (Reader.IsEmptyElement) {
                Reader.Skip();
                return o;
            }
            Reader.ReadStartElement();
            Reader.MoveToContent();
            int whileIterations26 = 0;
            int readerCount26 = ReaderCount;
            while (((Reader.NodeType != System.Xml.XmlNodeType.EndElement) 
                        && ((int)(Reader.NodeType) != 0))) {
                if ((Reader.NodeType == System.Xml.XmlNodeType.Element)) {
                    if (((object)(Reader.LocalName) == (object)(id199_Loc) && (object)(Reader.NamespaceURI) == (object)(id2_Item))) {
                        // Every Loc element is read by Read19 and appended, so translations for
                        // several languages can sit side by side.
                        if ((a_1 == null)) Reader.Skip();
                        else a_1.Add(Read19_Localisation(false, true));
                    }
                    else {
                        UnknownNode(((object)(o)), @":Loc");
                    }
                }
                else {
                    UnknownNode(((object)(o)), @":Loc");
                }
                Reader.MoveToContent();
                CheckReaderCount(ref whileIterations26, ref readerCount26);
            }
            ReadEndElement();
            return o;
        }
        
        /// <summary>
        /// Reads one localisation from the Lang, Id and Text attributes, all kept as raw strings;
        /// Lang fills Language. Text is matched by the id187_Text atom, which QualaliaProgram also
        /// uses for its Text child element.
        /// </summary>
        private Galrotro.Platform.Localisation Read19_Localisation(bool isNullable, bool checkType) {
            System.Xml.XmlQualifiedName xsiType = checkType ? GetXsiType() : null;
            bool isNull = false;
            if (isNullable) {
                isNull = ReadNull();
            }
            if (((checkType) & !(xsiType == null))) {
                if (((object)(xsiType.Name) != (object)(id200_Localisation)
                            || (object)(xsiType.Namespace) != (object)(id2_Item))) {
                    throw CreateUnknownTypeException(xsiType);
                }
            }
            if (isNull) return null;
            Galrotro.Platform.Localisation o;
            o = new Galrotro.Platform.Localisation();
            bool[] paramsRead = new bool[3];
            while (Reader.MoveToNextAttribute()) {
                if ((! paramsRead[0] && ((object)(Reader.LocalName) == (object)(id201_Lang) && (object)(Reader.NamespaceURI) == (object)(id2_Item)))) {
                    // Language is stored as given; nothing here checks it against a list of
                    // culture names.
                    o.Language = Reader.Value;
                    paramsRead[0] = true;
                }
                else if ((! paramsRead[1] && ((object)(Reader.LocalName) == (object)(id202_Id) && (object)(Reader.NamespaceURI) == (object)(id2_Item)))) {
                    o.Id = Reader.Value;
                    paramsRead[1] = true;
                }
                else if ((! paramsRead[2] && ((object)(Reader.LocalName) == (object)(id187_Text) && (object)(Reader.NamespaceURI) == (object)(id2_Item)))) {
                    o.Text = Reader.Value;
                    paramsRead[2] = true;
                }
                else if (!IsXmlnsAttribute(Reader.Name)) {
                    UnknownNode(((object)(o)), @":Lang, :Id, :Text");
                }
            }
            Reader.MoveToElement();
            if (Reader.IsEmptyElement) {
                Reader.Skip();
                return o;
            }
            Reader.ReadStartElement();
            Reader.MoveToContent();
            int whileIterations27 = 0;
            int readerCount27 = ReaderCount;
            while (((Reader.NodeType != System.Xml.XmlNodeType.EndElement) 
                        && ((int)(Reader.NodeType) != 0))) {
                if ((Reader.NodeType == System.Xml.XmlNodeType.Element)) {
                    UnknownNode(((object)(o)), "");
                }
                else {
                    UnknownNode(((object)(o)), "");
                }
                Reader.MoveToContent();
                CheckReaderCount(ref whileIterations27, ref readerCount27);
            }
            ReadEndElement();
            return o;
        }

        /// <summary>
        /// Builds the L0Destination table on first use with twenty-two names, from None to
        /// Everywhere, and caches it for later calls.
        /// </summary>
        internal System.Collections.Hashtable L0DestinationValues {
            get {
                if ((this._L0DestinationValues == null)) {
                    System.Collections.Hashtable h = new System.Collections.Hashtable();
                    h.Add("None", ((long)(Galrotro.Base.Contracts.L0Destination.None)));
                    h.Add("InformationMenu", ((long)(Galrotro.Base.Contracts.L0Destination.InformationMenu)));
                    h.Add("MyAccountMenu", ((long)(Galrotro.Base.Contracts.L0Destination.MyAccountMenu)));
                    h.Add("ApplicationButtonMenu", ((long)(Galrotro.Base.Contracts.L0Destination.ApplicationButtonMenu)));
                    h.Add("ShortcutBar", ((long)(Galrotro.Base.Contracts.L0Destination.ShortcutBar)));
                    h.Add("CustomRibbonTabGroup1", ((long)(Galrotro.Base.Contracts.L0Destination.CustomRibbonTabGroup1)));
                    h.Add("CustomRibbonTabGroup2", ((long)(Galrotro.Base.Contracts.L0Destination.CustomRibbonTabGroup2)));
                    h.Add("CustomRibbonTabGroup3", ((long)(Galrotro.Base.Contracts.L0Destination.CustomRibbonTabGroup3)));
                    h.Add("CustomRibbonTabGroup4", ((long)(Galrotro.Base.Contracts.L0Destination.CustomRibbonTabGroup4)));
                    h.Add("Desktop", ((long)(Galrotro.Base.Contracts.L0Destination.Desktop)));
                    h.Add("AllProgramsMenu", ((long)(Galrotro.Base.Contracts.L0Destination.AllProgramsMenu)));
                    h.Add("Favorites", ((long)(Galrotro.Base.Contracts.L0Destination.Favorites)));
                    h.Add("CustomView", ((long)(Galrotro.Base.Contracts.L0Destination.CustomView)));
                    h.Add("CustomViewGroup1", ((long)(Galrotro.Base.Contracts.L0Destination.CustomViewGroup1)));
                    h.Add("CustomViewGroup2", ((long)(Galrotro.Base.Contracts.L0Destination.CustomViewGroup2)));
                    h.Add("CustomViewGroup3", ((long)(Galrotro.Base.Contracts.L0Destination.CustomViewGroup3)));
                    h.Add("CustomViewGroup4", ((long)(Galrotro.Base.Contracts.L0Destination.CustomViewGroup4)));
                    h.Add("ShortcutView", ((long)(Galrotro.Base.Contracts.L0Destination.ShortcutView)));
                    h.Add("QuickStartShortcut", ((long)(Galrotro.Base.Contracts.L0Destination.QuickStartShortcut)));
                    h.Add("Systray", ((long)(Galrotro.Base.Contracts.L0Destination.Systray)));
                    h.Add("Jumplist", ((long)(Galrotro.Base.Contracts.L0Destination.Jumplist)));
                    h.Add("Everywhere", ((long)(Galrotro.Base.Contracts.L0Destination.Everywhere)));
                    this._L0DestinationValues = h;
                }
                return this._L0DestinationValues;
            }
        }
        
        /// <summary>
        /// Passes the CreateIn text and the cached table to ToEnum and casts the long result back
        /// to L0Destination; an unknown name throws.
        /// </summary>
        private Galrotro.Base.Contracts.L0Destination Read25_L0Destination(string s) {
            return ((Galrotro.Base.Contracts.L0Destination)(System.Xml.Serialization.XmlSerializationReader.ToEnum(s, this.L0DestinationValues, "global::Galrotro.Base.Contracts.L0Destination")));
        }
        
        /// <summary>
        /// Reads the CreationDate and VersionInfo child elements; the element takes no attributes.
        /// </summary>
        private Galrotro.Platform.BuildVersion Read18_BuildVersion(bool isNullable, bool checkType) {
            System.Xml.XmlQualifiedName xsiType = checkType ? GetXsiType() : null;
            bool isNull = false;
            if (isNullable) {
                isNull = ReadNull();
            }
            if (((checkType) & !(xsiType == null))) {
                if (((object)(xsiType.Name) != (object)(id203_BuildVersion)
                            || (object)(xsiType.Namespace) != (object)(id2_Item))) {
                    throw CreateUnknownTypeException(xsiType);
                }
            }
            if (isNull) return null;
            Galrotro.Platform.BuildVersion o;
            o = new Galrotro.Platform.BuildVersion();
            bool[] paramsRead = new bool[2];
            while (Reader.MoveToNextAttribute()) {
                if (!IsXmlnsAttribute(Reader.Name)) {
                    UnknownNode(((object)(o)));
                }
            }
            Reader.MoveToElement();
            if (Reader.IsEmptyElement) {
                Reader.Skip();
                return o;
            }
            Reader.ReadStartElement();
            Reader.MoveToContent();
            int whileIterations28 = 0;
            int readerCount28 = ReaderCount;
            while (((Reader.NodeType != System.Xml.XmlNodeType.EndElement) 
                        && ((int)(Reader.NodeType) != 0))) {
                if ((Reader.NodeType == System.Xml.XmlNodeType.Element)) {
                    if ((! paramsRead[0] && ((object)(Reader.LocalName) == (object)(id204_CreationDate) && (object)(Reader.NamespaceURI) == (object)(id2_Item)))) {
                        // CreationDate is element text parsed by ToDateTime; VersionInfo is kept
                        // as raw text.
                        o.CreationDate = ToDateTime(Reader.ReadElementString());
                        paramsRead[0] = true;
                    }
                    else if ((! paramsRead[1] && ((object)(Reader.LocalName) == (object)(id205_VersionInfo) && (object)(Reader.NamespaceURI) == (object)(id2_Item)))) {
                        o.VersionInfo = Reader.ReadElementString();
                        paramsRead[1] = true;
                    }
                    else {
                        UnknownNode(((object)(o)), @":CreationDate, :VersionInfo");
                    }
                }
                else {
                    UnknownNode(((object)(o)), @":CreationDate, :VersionInfo");
                }
                Reader.MoveToContent();
                CheckReaderCount(ref whileIterations28, ref readerCount28);
            }
            ReadEndElement();
            return o;
        }
        
        /// <summary>
        /// Collects WlanDevice children into WlanDeviceList in document order; it takes no
        /// attributes.
        /// </summary>
        private Galrotro.Platform.WlanDevices Read17_WlanDevices(bool isNullable, bool checkType) {
            System.Xml.XmlQualifiedName xsiType = checkType ? GetXsiType() : null;
            bool isNull = false;
            if (isNullable) {
                isNull = ReadNull();
            }
            if (((checkType) & !(xsiType == null))) {
                if (((object)(xsiType.Name) != (object)(id206_WlanDevices)
                            || (object)(xsiType.Namespace) != (object)(id2_Item))) {
                    throw CreateUnknownTypeException(xsiType);
                }
            }
            if (isNull) return null;
            Galrotro.Platform.WlanDevices o;
            o = new Galrotro.Platform.WlanDevices();
            if ((o.WlanDeviceList == null)) {
                o.WlanDeviceList = new System.Collections.Generic.List<Galrotro.Platform.WlanDevice>();
            }
            System.Collections.Generic.List<Galrotro.Platform.WlanDevice> a_1 = (System.Collections.Generic.List<Galrotro.Platform.WlanDevice>)o.WlanDeviceList;
            while (Reader.MoveToNextAttribute()) {
                if (!IsXmlnsAttribute(Reader.Name)) {
                    UnknownNode(((object)(o)));
                }
            }
            Reader.MoveToElement();
            if (Reader.IsEmptyElement) {
                Reader.Skip();
                return o;
            }
            Reader.ReadStartElement();
            Reader.MoveToContent();
            int whileIterations29 = 0;
            int readerCount29 = ReaderCount;
            while (((Reader.NodeType != System.Xml.XmlNodeType.EndElement) 
                        && ((int)(Reader.NodeType) != 0))) {
                if ((Reader.NodeType == System.Xml.XmlNodeType.Element)) {
                    if (((object)(Reader.LocalName) == (object)(id207_WlanDevice) && (object)(Reader.NamespaceURI) == (object)(id2_Item))) {
                        // Each WlanDevice element is appended; there is no limit on their number.
                        if ((a_1 == null)) Reader.Skip();
                        else a_1.Add(Read16_WlanDevice(false, true));
                    }
                    else {
                        UnknownNode(((object)(o)), @":WlanDevice");
                    }
                }
                else {
                    UnknownNode(((object)(o)), @":WlanDevice");
                }
                Reader.MoveToContent();
                CheckReaderCount(ref whileIterations29, ref readerCount29);
            }
            ReadEndElement();
            return o;
        }
        
        /// <summary>
        /// Reads the Id and Name attributes and two wrapped profile lists. PreferredProfiles and
        /// OtherProfiles are container elements whose WlanProfile children are read in an inner
        /// loop with its own CheckReaderCount counters. The containers have no slot guard, so a
        /// second PreferredProfiles adds to the same list.
        /// </summary>
        private Galrotro.Platform.WlanDevice Read16_WlanDevice(bool isNullable, bool checkType) {
            System.Xml.XmlQualifiedName xsiType = checkType ? GetXsiType() : null;
            bool isNull = false;
            if (isNullable) {
                isNull = ReadNull();
            }
            if (((checkType) & !(xsiType == null))) {
                if (((object)(xsiType.Name) != (object)(id207_WlanDevice)
                            || (object)(xsiType.Namespace) != (object)(id2_Item))) {
                    throw CreateUnknownTypeException(xsiType);
                }
            }
            if (isNull) return null;
            Galrotro.Platform.WlanDevice o;
            o = new Galrotro.Platform.WlanDevice();
            // Both profile lists are created only when null, before any content is read.
            if ((o.PreferredProfiles == null)) {
                o.PreferredProfiles = new System.Collections.Generic.List<Galrotro.Platform.WlanProfile>();
            }
            if ((o.OtherProfiles == null)) {
                o.OtherProfiles = new System.Collections.Generic.List<Galrotro.Platform.WlanProfile>();
            }
            // Slots 0 and 1 guard Id and Name; 2 and 3 stand for the containers and are never set.
            bool[] paramsRead = new bool[4];
            while (Reader.MoveToNextAttribute()) {
                if ((! paramsRead[0] && ((object)(Reader.LocalName) == (object)(id202_Id) && (object)(Reader.NamespaceURI) == (object)(id2_Item)))) {
                    // Id is kept as raw text in IdString, while WanDevice parses its Id as a Guid.
                    o.IdString = Reader.Value;
                    paramsRead[0] = true;
                }
                else if ((! paramsRead[1] && ((object)(Reader.LocalName) == (object)(id33_Name) && (object)(Reader.NamespaceURI) == (object)(id2_Item)))) {
                    o.Name = Reader.Value;
                    paramsRead[1] = true;
                }
                else if (!IsXmlnsAttribute(Reader.Name)) {
                    UnknownNode(((object)(o)), @":Id, :Name");
                }
            }
            Reader.MoveToElement();
            if (Reader.IsEmptyElement) {
                Reader.Skip();
                return o;
            }
            Reader.ReadStartElement();
            Reader.MoveToContent();
            int whileIterations30 = 0;
            int readerCount30 = ReaderCount;
            while (((Reader.NodeType != System.Xml.XmlNodeType.EndElement) 
                        && ((int)(Reader.NodeType) != 0))) {
                if ((Reader.NodeType == System.Xml.XmlNodeType.Element)) {
                    if (((object)(Reader.LocalName) == (object)(id208_PreferredProfiles) && (object)(Reader.NamespaceURI) == (object)(id2_Item))) {
                        // ReadNull consumes a container marked xsi:nil and leaves the list
                        // untouched.
                        if (!ReadNull()) {
                            // The list is checked for null again before the append loop and
                            // created if needed.
                            if ((o.PreferredProfiles == null)) {
                                o.PreferredProfiles = new System.Collections.Generic.List<Galrotro.Platform.WlanProfile>();
                            }
                            System.Collections.Generic.List<Galrotro.Platform.WlanProfile> a_2_0 = (System.Collections.Generic.List<Galrotro.Platform.WlanProfile>)o.PreferredProfiles;
                            // An empty container is skipped and adds nothing to the list.
                            if (Reader.IsEmptyElement) {
                                Reader.Skip();
                            }
                            else {
                                // Steps into the container, so the inner loop sees its WlanProfile
                                // children.
                                Reader.ReadStartElement();
                                Reader.MoveToContent();
                                int whileIterations31 = 0;
                                int readerCount31 = ReaderCount;
                                while (((Reader.NodeType != System.Xml.XmlNodeType.EndElement) 
                                            && ((int)(Reader.NodeType) != 0))) {
                                    if ((Reader.NodeType == System.Xml.XmlNodeType.Element)) {
                                        if (((object)(Reader.LocalName) == (object)(id209_WlanProfile) && (object)(Reader.NamespaceURI) == (object)(id2_Item))) {
                                            // Items are read with isNullable true, so an xsi:nil
                                            // WlanProfile adds a null entry to the list.
                                            if ((a_2_0 == null)) Reader.Skip();
                                            else a_2_0.Add(Read15_WlanProfile(true, true));
                                        }
                                        else {
                                            // Unknown children inside the container are reported
                                            // with null as the owning object.
                                            UnknownNode(null, @":WlanProfile");
                                        }
                                    }
                                    else {
                                        UnknownNode(null, @":WlanProfile");
                                    }
                                    Reader.MoveToContent();
                                    CheckReaderCount(ref whileIterations31, ref readerCount31);
                                }
                                // Consumes the container's end tag; the outer loop then goes on
                                // with the device's next child.
                                ReadEndElement();
                            }
                        }
                    }
                    else if (((object)(Reader.LocalName) == (object)(id210_OtherProfiles) && (object)(Reader.NamespaceURI) == (object)(id2_Item))) {
                        // OtherProfiles follows the same container pattern as PreferredProfiles,
                        // with its own inner loop and counters.
                        if (!ReadNull()) {
                            if ((o.OtherProfiles == null)) {
                                o.OtherProfiles = new System.Collections.Generic.List<Galrotro.Platform.WlanProfile>();
                            }
                            System.Collections.Generic.List<Galrotro.Platform.WlanProfile> a_3_0 = (System.Collections.Generic.List<Galrotro.Platform.WlanProfile>)o.OtherProfiles;
                            if (Reader.IsEmptyElement) {
                                Reader.Skip();
                            }
                            else {
                                Reader.ReadStartElement();
                                Reader.MoveToContent();
                                int whileIterations32 = 0;
                                int readerCount32 = ReaderCount;
                                while (((Reader.NodeType != System.Xml.XmlNodeType.EndElement) 
                                            && ((int)(Reader.NodeType) != 0))) {
                                    if ((Reader.NodeType == System.Xml.XmlNodeType.Element)) {
                                        if (((object)(Reader.LocalName) == (object)(id209_WlanProfile) && (object)(Reader.NamespaceURI) == (object)(id2_Item))) {
                                            if ((a_3_0 == null)) Reader.Skip();
                                            else a_3_0.Add(Read15_WlanProfile(true, true));
                                        }
                                        else {
                                            UnknownNode(null, @":WlanProfile");
                                        }
                                    }
                                    else {
                                        UnknownNode(null, @":WlanProfile");
                                    }
                                    Reader.MoveToContent();
                                    CheckReaderCount(ref whileIterations32, ref readerCount32);
                                }
                                ReadEndElement();
                            }
                        }
                    }
                    else {
                        UnknownNode(((object)(o)), @":PreferredProfiles, :OtherProfiles");
                    }
                }
                else {
                    UnknownNode(((object)(o)), @":PreferredProfiles, :OtherProfiles");
                }
                Reader.MoveToContent();
                CheckReaderCount(ref whileIterations30, ref readerCount30);
            }
            // Consumes the WlanDevice end tag after both containers and any unknown nodes have
            // been handled.
            ReadEndElement();
            return o;
        }
        
        /// <summary>
        /// Reads the Name, SSID and AutoVPN attributes, all kept as strings; AutoVPN goes to
        /// AutoVpnString without conversion. Child content is reported as unknown.
        /// </summary>
        private Galrotro.Platform.WlanProfile Read15_WlanProfile(bool isNullable, bool checkType) {
            System.Xml.XmlQualifiedName xsiType = checkType ? GetXsiType() : null;
            bool isNull = false;
            if (isNullable) {
                isNull = ReadNull();
            }
            if (((checkType) & !(xsiType == null))) {
                if (((object)(xsiType.Name) != (object)(id209_WlanProfile)
                            || (object)(xsiType.Namespace) != (object)(id2_Item))) {
                    throw CreateUnknownTypeException(xsiType);
                }
            }
            if (isNull) return null;
            Galrotro.Platform.WlanProfile o;
            o = new Galrotro.Platform.WlanProfile();
            bool[] paramsRead = new bool[3];
            while (Reader.MoveToNextAttribute()) {
                if ((! paramsRead[0] && ((object)(Reader.LocalName) == (object)(id33_Name) && (object)(Reader.NamespaceURI) == (object)(id2_Item)))) {
                    o.Name = Reader.Value;
                    paramsRead[0] = true;
                }
                else if ((! paramsRead[1] && ((object)(Reader.LocalName) == (object)(id211_SSID) && (object)(Reader.NamespaceURI) == (object)(id2_Item)))) {
                    // SSID is stored in Ssid exactly as written, with no trimming.
                    o.Ssid = Reader.Value;
                    paramsRead[1] = true;
                }
                else if ((! paramsRead[2] && ((object)(Reader.LocalName) == (object)(id212_AutoVPN) && (object)(Reader.NamespaceURI) == (object)(id2_Item)))) {
                    o.AutoVpnString = Reader.Value;
                    paramsRead[2] = true;
                }
                else if (!IsXmlnsAttribute(Reader.Name)) {
                    UnknownNode(((object)(o)), @":Name, :SSID, :AutoVPN");
                }
            }
            Reader.MoveToElement();
            if (Reader.IsEmptyElement) {
                Reader.Skip();
                return o;
            }
            Reader.ReadStartElement();
            Reader.MoveToContent();
            int whileIterations33 = 0;
            int readerCount33 = ReaderCount;
            while (((Reader.NodeType != System.Xml.XmlNodeType.EndElement) 
                        && ((int)(Reader.NodeType) != 0))) {
                if ((Reader.NodeType == System.Xml.XmlNodeType.Element)) {
                    UnknownNode(((object)(o)), "");
                }
                else {
                    UnknownNode(((object)(o)), "");
                }
                Reader.MoveToContent();
                CheckReaderCount(ref whileIterations33, ref readerCount33);
            }
            ReadEndElement();
            return o;
        }
        
        /// <summary>
        /// Reads an IMSI attribute and any number of Sim children into SimList.
        /// </summary>
        private Galrotro.Data.SimCards Read14_SimCards(bool isNullable, bool checkType) {
            System.Xml.XmlQualifiedName xsiType = checkType ? GetXsiType() : null;
            bool isNull = false;
            if (isNullable) {
                isNull = ReadNull();
            }
            if (((checkType) & !(xsiType == null))) {
                if (((object)(xsiType.Name) != (object)(id213_SimCards)
                            || (object)(xsiType.Namespace) != (object)(id2_Item))) {
                    throw CreateUnknownTypeException(xsiType);
                }
            }
            if (isNull) return null;
            Galrotro.Data.SimCards o;
            o = new Galrotro.Data.SimCards();
            if ((o.SimList == null)) {
                o.SimList = new System.Collections.Generic.List<Galrotro.Data.SimCard>();
            }
            System.Collections.Generic.List<Galrotro.Data.SimCard> a_1 = (System.Collections.Generic.List<Galrotro.Data.SimCard>)o.SimList;
            bool[] paramsRead = new bool[2];
            while (Reader.MoveToNextAttribute()) {
                // The container's IMSI is separate from each SimCard's own IMSI attribute, though
                // both are matched by the same atom.
                if ((! paramsRead[0] && ((object)(Reader.LocalName) == (object)(id81_IMSI) && (object)(Reader.NamespaceURI) == (object)(id2_Item)))) {
                    o.IMSI = Reader.Value;
                    paramsRead[0] = true;
                }
                else if (!IsXmlnsAttribute(Reader.Name)) {
                    UnknownNode(((object)(o)), @":IMSI");
                }
            }
            Reader.MoveToElement();
            if (Reader.IsEmptyElement) {
                Reader.Skip();
                return o;
            }
            Reader.ReadStartElement();
            Reader.MoveToContent();
            int whileIterations34 = 0;
            int readerCount34 = ReaderCount;
            while (((Reader.NodeType != System.Xml.XmlNodeType.EndElement) 
                        && ((int)(Reader.NodeType) != 0))) {
                if ((Reader.NodeType == System.Xml.XmlNodeType.Element)) {
                    if (((object)(Reader.LocalName) == (object)(id214_Sim) && (object)(Reader.NamespaceURI) == (object)(id2_Item))) {
                        // Each Sim element is read as a SimCard and appended in document order.
                        if ((a_1 == null)) Reader.Skip();
                        else a_1.Add(Read13_SimCard(false, true));
                    }
                    else {
                        UnknownNode(((object)(o)), @":Sim");
                    }
                }
                else {
                    UnknownNode(((object)(o)), @":Sim");
                }
                Reader.MoveToContent();
                CheckReaderCount(ref whileIterations34, ref readerCount34);
            }
            ReadEndElement();
            return o;
        }
        
        /// <summary>
        /// Reads a SIM card from five string attributes: IccId, MarketSegment, HomeOpId, IMSI and
        /// OwnNumber, none of them converted or checked. Child content is reported as unknown.
        /// </summary>
        private Galrotro.Data.SimCard Read13_SimCard(bool isNullable, bool checkType) {
            System.Xml.XmlQualifiedName xsiType = checkType ? GetXsiType() : null;
            bool isNull = false;
            if (isNullable) {
                isNull = ReadNull();
            }
            if (((checkType) & !(xsiType == null))) {
                if (((object)(xsiType.Name) != (object)(id215_SimCard)
                            || (object)(xsiType.Namespace) != (object)(id2_Item))) {
                    throw CreateUnknownTypeException(xsiType);
                }
            }
            if (isNull) return null;
            Galrotro.Data.SimCard o;
            o = new Galrotro.Data.SimCard();
            bool[] paramsRead = new bool[5];
            while (Reader.MoveToNextAttribute()) {
                if ((! paramsRead[0] && ((object)(Reader.LocalName) == (object)(id216_IccId) && (object)(Reader.NamespaceURI) == (object)(id2_Item)))) {
                    // IccId and the other SIM values are kept verbatim; nothing here checks their
                    // digit counts.
                    o.IccId = Reader.Value;
                    paramsRead[0] = true;
                }
                else if ((! paramsRead[1] && ((object)(Reader.LocalName) == (object)(id217_MarketSegment) && (object)(Reader.NamespaceURI) == (object)(id2_Item)))) {
                    o.MarketSegment = Reader.Value;
                    paramsRead[1] = true;
                }
                else if ((! paramsRead[2] && ((object)(Reader.LocalName) == (object)(id218_HomeOpId) && (object)(Reader.NamespaceURI) == (object)(id2_Item)))) {
                    o.HomeOpId = Reader.Value;
                    paramsRead[2] = true;
                }
                else if ((! paramsRead[3] && ((object)(Reader.LocalName) == (object)(id81_IMSI) && (object)(Reader.NamespaceURI) == (object)(id2_Item)))) {
                    o.IMSI = Reader.Value;
                    paramsRead[3] = true;
                }
                else if ((! paramsRead[4] && ((object)(Reader.LocalName) == (object)(id219_OwnNumber) && (object)(Reader.NamespaceURI) == (object)(id2_Item)))) {
                    o.OwnNumber = Reader.Value;
                    paramsRead[4] = true;
                }
                else if (!IsXmlnsAttribute(Reader.Name)) {
                    UnknownNode(((object)(o)), @":IccId, :MarketSegment, :HomeOpId, :IMSI, :OwnNumber");
                }
            }
            Reader.MoveToElement();
            if (Reader.IsEmptyElement) {
                Reader.Skip();
                return o;
            }
            Reader.ReadStartElement();
            Reader.MoveToContent();
            int whileIterations35 = 0;
            int readerCount35 = ReaderCount;
            while (((Reader.NodeType != System.Xml.XmlNodeType.EndElement) 
                        && ((int)(Reader.NodeType) != 0))) {
                if ((Reader.NodeType == System.Xml.XmlNodeType.Element)) {
                    UnknownNode(((object)(o)), "");
                }
                else {
                    UnknownNode(((object)(o)), "");
                }
                Reader.MoveToContent();
                CheckReaderCount(ref whileIterations35, ref readerCount35);
            }
            ReadEndElement();
            return o;
        }
        
        /// <summary>
        /// Collects Wan children into WanDeviceList. The element name Wan also names the
        /// UsageMobile items of Read56_Usage; which type is built depends only on the parent
        /// element.
        /// </summary>
        private Galrotro.Data.WanDevices Read12_WanDevices(bool isNullable, bool checkType) {
            System.Xml.XmlQualifiedName xsiType = checkType ? GetXsiType() : null;
            bool isNull = false;
            if (isNullable) {
                isNull = ReadNull();
            }
            if (((checkType) & !(xsiType == null))) {
                if (((object)(xsiType.Name) != (object)(id220_WanDevices)
                            || (object)(xsiType.Namespace) != (object)(id2_Item))) {
                    throw CreateUnknownTypeException(xsiType);
                }
            }
            if (isNull) return null;
            Galrotro.Data.WanDevices o;
            o = new Galrotro.Data.WanDevices();
            if ((o.WanDeviceList == null)) {
                o.WanDeviceList = new System.Collections.Generic.List<Galrotro.Data.WanDevice>();
            }
            System.Collections.Generic.List<Galrotro.Data.WanDevice> a_1 = (System.Collections.Generic.List<Galrotro.Data.WanDevice>)o.WanDeviceList;
            while (Reader.MoveToNextAttribute()) {
                if (!IsXmlnsAttribute(Reader.Name)) {
                    UnknownNode(((object)(o)));
                }
            }
            Reader.MoveToElement();
            if (Reader.IsEmptyElement) {
                Reader.Skip();
                return o;
            }
            Reader.ReadStartElement();
            Reader.MoveToContent();
            int whileIterations36 = 0;
            int readerCount36 = ReaderCount;
            while (((Reader.NodeType != System.Xml.XmlNodeType.EndElement) 
                        && ((int)(Reader.NodeType) != 0))) {
                if ((Reader.NodeType == System.Xml.XmlNodeType.Element)) {
                    if (((object)(Reader.LocalName) == (object)(id41_Wan) && (object)(Reader.NamespaceURI) == (object)(id2_Item))) {
                        // Each Wan element is read as a WanDevice and appended in document order.
                        if ((a_1 == null)) Reader.Skip();
                        else a_1.Add(Read11_WanDevice(false, true));
                    }
                    else {
                        UnknownNode(((object)(o)), @":Wan");
                    }
                }
                else {
                    UnknownNode(((object)(o)), @":Wan");
                }
                Reader.MoveToContent();
                CheckReaderCount(ref whileIterations36, ref readerCount36);
            }
            ReadEndElement();
            return o;
        }
        
        /// <summary>
        /// Reads a device with the Id attribute parsed as a Guid and sixteen child elements. Slot 6
        /// belongs to the Id attribute and sits between HardwareID at 5 and IMEI at 7, so attribute
        /// and element slots share one array.
        /// </summary>
        private Galrotro.Data.WanDevice Read11_WanDevice(bool isNullable, bool checkType) {
            System.Xml.XmlQualifiedName xsiType = checkType ? GetXsiType() : null;
            bool isNull = false;
            if (isNullable) {
                isNull = ReadNull();
            }
            if (((checkType) & !(xsiType == null))) {
                if (((object)(xsiType.Name) != (object)(id221_WanDevice)
                            || (object)(xsiType.Namespace) != (object)(id2_Item))) {
                    throw CreateUnknownTypeException(xsiType);
                }
            }
            if (isNull) return null;
            Galrotro.Data.WanDevice o;
            o = new Galrotro.Data.WanDevice();
            bool[] paramsRead = new bool[17];
            while (Reader.MoveToNextAttribute()) {
                if ((! paramsRead[6] && ((object)(Reader.LocalName) == (object)(id202_Id) && (object)(Reader.NamespaceURI) == (object)(id2_Item)))) {
                    // XmlConvert.ToGuid turns the Id text into a Guid; text that is not a GUID
                    // throws and ends the read.
                    o.Id = System.Xml.XmlConvert.ToGuid(Reader.Value);
                    paramsRead[6] = true;
                }
                else if (!IsXmlnsAttribute(Reader.Name)) {
                    UnknownNode(((object)(o)), @":Id");
                }
            }
            Reader.MoveToElement();
            if (Reader.IsEmptyElement) {
                Reader.Skip();
                return o;
            }
            Reader.ReadStartElement();
            Reader.MoveToContent();
            int whileIterations37 = 0;
            int readerCount37 = ReaderCount;
            while (((Reader.NodeType != System.Xml.XmlNodeType.EndElement) 
                        && ((int)(Reader.NodeType) != 0))) {
                if ((Reader.NodeType == System.Xml.XmlNodeType.Element)) {
                    if ((! paramsRead[0] && ((object)(Reader.LocalName) == (object)(id222_Connectivity) && (object)(Reader.NamespaceURI) == (object)(id2_Item)))) {
                        // Connectivity uses the ConnectivityType switch, so only its seven exact
                        // names are valid.
                        o.Connectivity = Read8_ConnectivityType(Reader.ReadElementString());
                        paramsRead[0] = true;
                    }
                    else if ((! paramsRead[1] && ((object)(Reader.LocalName) == (object)(id223_DisableOnExit) && (object)(Reader.NamespaceURI) == (object)(id2_Item)))) {
                        // DisableOnExit, EnableOnStart, KeepDisabled and SavePin are xsd:booleans.
                        o.DisableOnExit = System.Xml.XmlConvert.ToBoolean(Reader.ReadElementString());
                        paramsRead[1] = true;
                    }
                    else if ((! paramsRead[2] && ((object)(Reader.LocalName) == (object)(id224_DriverVersion) && (object)(Reader.NamespaceURI) == (object)(id2_Item)))) {
                        // DriverVersion, FirmwareVersion, HardwareID, IMEI, Manufacturer, Model
                        // and Name are kept as raw element text.
                        o.DriverVersion = Reader.ReadElementString();
                        paramsRead[2] = true;
                    }
                    else if ((! paramsRead[3] && ((object)(Reader.LocalName) == (object)(id225_EnableOnStart) && (object)(Reader.NamespaceURI) == (object)(id2_Item)))) {
                        o.EnableOnStart = System.Xml.XmlConvert.ToBoolean(Reader.ReadElementString());
                        paramsRead[3] = true;
                    }
                    else if ((! paramsRead[4] && ((object)(Reader.LocalName) == (object)(id226_FirmwareVersion) && (object)(Reader.NamespaceURI) == (object)(id2_Item)))) {
                        o.FirmwareVersion = Reader.ReadElementString();
                        paramsRead[4] = true;
                    }
                    else if ((! paramsRead[5] && ((object)(Reader.LocalName) == (object)(id227_HardwareID) && (object)(Reader.NamespaceURI) == (object)(id2_Item)))) {
                        o.HardwareID = Reader.ReadElementString();
                        paramsRead[5] = true;
                    }
                    else if ((! paramsRead[7] && ((object)(Reader.LocalName) == (object)(id80_IMEI) && (object)(Reader.NamespaceURI) == (object)(id2_Item)))) {
                        o.IMEI = Reader.ReadElementString();
                        paramsRead[7] = true;
                    }
                    else if ((! paramsRead[8] && ((object)(Reader.LocalName) == (object)(id228_KeepDisabled) && (object)(Reader.NamespaceURI) == (object)(id2_Item)))) {
                        o.KeepDisabled = System.Xml.XmlConvert.ToBoolean(Reader.ReadElementString());
                        paramsRead[8] = true;
                    }
                    else if ((! paramsRead[9] && ((object)(Reader.LocalName) == (object)(id229_Manufacturer) && (object)(Reader.NamespaceURI) == (object)(id2_Item)))) {
                        o.Manufacturer = Reader.ReadElementString();
                        paramsRead[9] = true;
                    }
                    else if ((! paramsRead[10] && ((object)(Reader.LocalName) == (object)(id230_Model) && (object)(Reader.NamespaceURI) == (object)(id2_Item)))) {
                        o.Model = Reader.ReadElementString();
                        paramsRead[10] = true;
                    }
                    else if ((! paramsRead[11] && ((object)(Reader.LocalName) == (object)(id33_Name) && (object)(Reader.NamespaceURI) == (object)(id2_Item)))) {
                        o.Name = Reader.ReadElementString();
                        paramsRead[11] = true;
                    }
                    else if ((! paramsRead[12] && ((object)(Reader.LocalName) == (object)(id231_PinCode) && (object)(Reader.NamespaceURI) == (object)(id2_Item)))) {
                        // PinCode is taken verbatim as element text, with no decoding.
                        o.PinCode = Reader.ReadElementString();
                        paramsRead[12] = true;
                    }
                    else if ((! paramsRead[13] && ((object)(Reader.LocalName) == (object)(id232_PreferredConnection) && (object)(Reader.NamespaceURI) == (object)(id2_Item)))) {
                        // PreferredConnection and SuppConnPrefs both use the
                        // PreferredWanConnection table, so SuppConnPrefs can list several modes
                        // with spaces between them, such as G3only G4only.
                        o.PreferredConnection = Read9_PreferredWanConnection(Reader.ReadElementString());
                        paramsRead[13] = true;
                    }
                    else if ((! paramsRead[14] && ((object)(Reader.LocalName) == (object)(id233_SavePin) && (object)(Reader.NamespaceURI) == (object)(id2_Item)))) {
                        o.SavePin = System.Xml.XmlConvert.ToBoolean(Reader.ReadElementString());
                        paramsRead[14] = true;
                    }
                    else if ((! paramsRead[15] && ((object)(Reader.LocalName) == (object)(id234_SuppConnPrefs) && (object)(Reader.NamespaceURI) == (object)(id2_Item)))) {
                        o.SuppConnPrefs = Read9_PreferredWanConnection(Reader.ReadElementString());
                        paramsRead[15] = true;
                    }
                    else if ((! paramsRead[16] && ((object)(Reader.LocalName) == (object)(id131_Type) && (object)(Reader.NamespaceURI) == (object)(id2_Item)))) {
                        // Type uses the DeviceType switch with eight names.
                        o.Type = Read10_DeviceType(Reader.ReadElementString());
                        paramsRead[16] = true;
                    }
                    else {
                        UnknownNode(((object)(o)), @":Connectivity, :DisableOnExit, :DriverVersion, :EnableOnStart, :FirmwareVersion, :HardwareID, :IMEI, :KeepDisabled, :Manufacturer, :Model, :Name, :PinCode, :PreferredConnection, :SavePin, :SuppConnPrefs, :Type");
                    }
                }
                else {
                    UnknownNode(((object)(o)), @":Connectivity, :DisableOnExit, :DriverVersion, :EnableOnStart, :FirmwareVersion, :HardwareID, :IMEI, :KeepDisabled, :Manufacturer, :Model, :Name, :PinCode, :PreferredConnection, :SavePin, :SuppConnPrefs, :Type");
                }
                Reader.MoveToContent();
                CheckReaderCount(ref whileIterations37, ref readerCount37);
            }
            ReadEndElement();
            return o;
        }
        
        /// <summary>
        /// Maps eight device type names case-sensitively; PCdatacard must be written exactly, so
        /// PCDataCard throws.
        /// </summary>
        private Galrotro.Data.DeviceType Read10_DeviceType(string s) {
            switch (s) {
                case "None":
                    return Galrotro.Data.DeviceType.None;
                case "PCdatacard":
                    return Galrotro.Data.DeviceType.PCdatacard;
                case "MobilePhone":
                    return Galrotro.Data.DeviceType.MobilePhone;
                case "Embedded":
                    return Galrotro.Data.DeviceType.Embedded;
                case "Wlan":
                    return Galrotro.Data.DeviceType.Wlan;
                case "Modem":
                    return Galrotro.Data.DeviceType.Modem;
                case "ISDN":
                    return Galrotro.Data.DeviceType.ISDN;
                case "DialUp":
                    return Galrotro.Data.DeviceType.DialUp;
                default:
                    throw CreateUnknownConstantException(s, typeof(Galrotro.Data.DeviceType));
            }
        }
        
        /// <summary>
        /// Builds the PreferredWanConnection table on first use with nine names, from NotSupported
        /// to G4preferred, and caches it for later calls.
        /// </summary>
        internal System.Collections.Hashtable PreferredWanConnectionValues {
            get {
                if ((this._PreferredWanConnectionValues == null)) {
                    System.Collections.Hashtable h = new System.Collections.Hashtable();
                    h.Add("NotSupported", ((long)(Galrotro.Data.PreferredWanConnection.NotSupported)));
                    h.Add("Default", ((long)(Galrotro.Data.PreferredWanConnection.Default)));
                    h.Add("GPRSonly", ((long)(Galrotro.Data.PreferredWanConnection.GPRSonly)));
                    h.Add("G3only", ((long)(Galrotro.Data.PreferredWanConnection.G3only)));
                    h.Add("G4only", ((long)(Galrotro.Data.PreferredWanConnection.G4only)));
                    h.Add("G4G3only", ((long)(Galrotro.Data.PreferredWanConnection.G4G3only)));
                    h.Add("GPRSpreferred", ((long)(Galrotro.Data.PreferredWanConnection.GPRSpreferred)));
                    h.Add("G3preferred", ((long)(Galrotro.Data.PreferredWanConnection.G3preferred)));
                    h.Add("G4preferred", ((long)(Galrotro.Data.PreferredWanConnection.G4preferred)));
                    this._PreferredWanConnectionValues = h;
                }
                return this._PreferredWanConnectionValues;
            }
        }
        
        /// <summary>
        /// Passes the text and the cached table to ToEnum and casts the long result back; an
        /// unknown name throws.
        /// </summary>
        private Galrotro.Data.PreferredWanConnection Read9_PreferredWanConnection(string s) {
            return ((Galrotro.Data.PreferredWanConnection)(System.Xml.Serialization.XmlSerializationReader.ToEnum(s, this.PreferredWanConnectionValues, "global::Galrotro.Data.PreferredWanConnection")));
        }
        
        /// <summary>
        /// Maps seven connectivity names, Unknown to USB, case-sensitively; Usb throws.
        /// </summary>
        private Galrotro.Data.ConnectivityType Read8_ConnectivityType(string s) {
            switch (s) {
                case "Unknown":
                    return Galrotro.Data.ConnectivityType.Unknown;
                case "PCMCIA":
                    return Galrotro.Data.ConnectivityType.PCMCIA;
                case "Embedded":
                    return Galrotro.Data.ConnectivityType.Embedded;
                case "Bluetooth":
                    return Galrotro.Data.ConnectivityType.Bluetooth;
                case "Irda":
                    return Galrotro.Data.ConnectivityType.Irda;
                case "Serial":
                    return Galrotro.Data.ConnectivityType.Serial;
                case "USB":
                    return Galrotro.Data.ConnectivityType.USB;
                default:
                    throw CreateUnknownConstantException(s, typeof(Galrotro.Data.ConnectivityType));
            }
        }
        
        /// <summary>
        /// Reads the Modified attribute and any number of ConnectionPreference children into
        /// ConnectionSettingsList.
        /// </summary>
        private Galrotro.Data.ConnectionPreferences Read7_ConnectionPreferences(bool isNullable, bool checkType) {
            System.Xml.XmlQualifiedName xsiType = checkType ? GetXsiType() : null;
            bool isNull = false;
            if (isNullable) {
                isNull = ReadNull();
            }
            if (((checkType) & !(xsiType == null))) {
                if (((object)(xsiType.Name) != (object)(id235_ConnectionPreferences)
                            || (object)(xsiType.Namespace) != (object)(id2_Item))) {
                    throw CreateUnknownTypeException(xsiType);
                }
            }
            if (isNull) return null;
            Galrotro.Data.ConnectionPreferences o;
            o = new Galrotro.Data.ConnectionPreferences();
            // The list is created only when null, and a_1 points to it for the appends.
            if ((o.ConnectionSettingsList == null)) {
                o.ConnectionSettingsList = new System.Collections.Generic.List<Galrotro.Data.ConnectionPreference>();
            }
            System.Collections.Generic.List<Galrotro.Data.ConnectionPreference> a_1 = (System.Collections.Generic.List<Galrotro.Data.ConnectionPreference>)o.ConnectionSettingsList;
            bool[] paramsRead = new bool[2];
            while (Reader.MoveToNextAttribute()) {
                if ((! paramsRead[0] && ((object)(Reader.LocalName) == (object)(id236_Modified) && (object)(Reader.NamespaceURI) == (object)(id2_Item)))) {
                    // Modified is an xsd:boolean, taking true, false, 1 or 0.
                    o.Modified = System.Xml.XmlConvert.ToBoolean(Reader.Value);
                    paramsRead[0] = true;
                }
                else if (!IsXmlnsAttribute(Reader.Name)) {
                    UnknownNode(((object)(o)), @":Modified");
                }
            }
            Reader.MoveToElement();
            if (Reader.IsEmptyElement) {
                Reader.Skip();
                return o;
            }
            Reader.ReadStartElement();
            Reader.MoveToContent();
            int whileIterations38 = 0;
            int readerCount38 = ReaderCount;
            while (((Reader.NodeType != System.Xml.XmlNodeType.EndElement) 
                        && ((int)(Reader.NodeType) != 0))) {
                if ((Reader.NodeType == System.Xml.XmlNodeType.Element)) {
                    if (((object)(Reader.LocalName) == (object)(id237_ConnectionPreference) && (object)(Reader.NamespaceURI) == (object)(id2_Item))) {
                        // Each ConnectionPreference element is appended in document order.
                        if ((a_1 == null)) Reader.Skip();
                        else a_1.Add(Read6_ConnectionPreference(false, true));
                    }
                    else {
                        UnknownNode(((object)(o)), @":ConnectionPreference");
                    }
                }
                else {
                    UnknownNode(((object)(o)), @":ConnectionPreference");
                }
                Reader.MoveToContent();
                CheckReaderCount(ref whileIterations38, ref readerCount38);
            }
            ReadEndElement();
            return o;
        }
        
        /// <summary>
        /// Reads APN, Pass and User from attributes and twenty-seven settings from child elements
        /// into one thirty-slot array. Slots 1, 11 and 28 belong to the attributes, placed among
        /// the element slots at the points where their member names fall.
        /// </summary>
        private Galrotro.Data.ConnectionPreference Read6_ConnectionPreference(bool isNullable, bool checkType) {
            System.Xml.XmlQualifiedName xsiType = checkType ? GetXsiType() : null;
            bool isNull = false;
            if (isNullable) {
                isNull = ReadNull();
            }
            if (((checkType) & !(xsiType == null))) {
                if (((object)(xsiType.Name) != (object)(id237_ConnectionPreference)
                            || (object)(xsiType.Namespace) != (object)(id2_Item))) {
                    throw CreateUnknownTypeException(xsiType);
                }
            }
            if (isNull) return null;
            Galrotro.Data.ConnectionPreference o;
            o = new Galrotro.Data.ConnectionPreference();
            bool[] paramsRead = new bool[30];
            while (Reader.MoveToNextAttribute()) {
                if ((! paramsRead[1] && ((object)(Reader.LocalName) == (object)(id238_APN) && (object)(Reader.NamespaceURI) == (object)(id2_Item)))) {
                    // APN is stored in ApnName as raw text.
                    o.ApnName = Reader.Value;
                    paramsRead[1] = true;
                }
                else if ((! paramsRead[11] && ((object)(Reader.LocalName) == (object)(id239_Pass) && (object)(Reader.NamespaceURI) == (object)(id2_Item)))) {
                    // Pass and User are kept exactly as they appear in the attributes, with no
                    // decoding.
                    o.Pass = Reader.Value;
                    paramsRead[11] = true;
                }
                else if ((! paramsRead[28] && ((object)(Reader.LocalName) == (object)(id240_User) && (object)(Reader.NamespaceURI) == (object)(id2_Item)))) {
                    o.User = Reader.Value;
                    paramsRead[28] = true;
                }
                else if (!IsXmlnsAttribute(Reader.Name)) {
                    UnknownNode(((object)(o)), @":APN, :Pass, :User");
                }
            }
            Reader.MoveToElement();
            if (Reader.IsEmptyElement) {
                Reader.Skip();
                return o;
            }
            Reader.ReadStartElement();
            Reader.MoveToContent();
            int whileIterations39 = 0;
            int readerCount39 = ReaderCount;
            while (((Reader.NodeType != System.Xml.XmlNodeType.EndElement) 
                        && ((int)(Reader.NodeType) != 0))) {
                if ((Reader.NodeType == System.Xml.XmlNodeType.Element)) {
                    if ((! paramsRead[0] && ((object)(Reader.LocalName) == (object)(id241_Account) && (object)(Reader.NamespaceURI) == (object)(id2_Item)))) {
                        // Account uses the shared AccountType switch on the element text.
                        o.Account = Read1_AccountType(Reader.ReadElementString());
                        paramsRead[0] = true;
                    }
                    else if ((! paramsRead[2] && ((object)(Reader.LocalName) == (object)(id242_AutoConnectToVPN) && (object)(Reader.NamespaceURI) == (object)(id2_Item)))) {
                        // AutoConnectToVPN is an xsd:boolean.
                        o.AutoConnectToVPN = System.Xml.XmlConvert.ToBoolean(Reader.ReadElementString());
                        paramsRead[2] = true;
                    }
                    else if ((! paramsRead[3] && ((object)(Reader.LocalName) == (object)(id243_ConnectionBehaviour) && (object)(Reader.NamespaceURI) == (object)(id2_Item)))) {
                        // ConnectionBehaviour takes NotSet, Automatic, Confirmed or Manual.
                        o.ConnectionBehaviour = Read2_ConnectionBehaviour(Reader.ReadElementString());
                        paramsRead[3] = true;
                    }
                    else if ((! paramsRead[4] && ((object)(Reader.LocalName) == (object)(id218_HomeOpId) && (object)(Reader.NamespaceURI) == (object)(id2_Item)))) {
                        o.HomeOpId = Reader.ReadElementString();
                        paramsRead[4] = true;
                    }
                    else if ((! paramsRead[5] && ((object)(Reader.LocalName) == (object)(id244_InteractivePass) && (object)(Reader.NamespaceURI) == (object)(id2_Item)))) {
                        // InteractivePass and InteractiveUser are element values kept apart from
                        // the Pass and User attributes.
                        o.InteractivePass = Reader.ReadElementString();
                        paramsRead[5] = true;
                    }
                    else if ((! paramsRead[6] && ((object)(Reader.LocalName) == (object)(id245_InteractiveUser) && (object)(Reader.NamespaceURI) == (object)(id2_Item)))) {
                        o.InteractiveUser = Reader.ReadElementString();
                        paramsRead[6] = true;
                    }
                    else if ((! paramsRead[7] && ((object)(Reader.LocalName) == (object)(id246_IpAddress) && (object)(Reader.NamespaceURI) == (object)(id2_Item)))) {
                        // Address, DNS and WINS values are strings; nothing here checks that they
                        // are valid IP addresses.
                        o.IpAddress = Reader.ReadElementString();
                        paramsRead[7] = true;
                    }
                    else if ((! paramsRead[8] && ((object)(Reader.LocalName) == (object)(id247_Ipv6Address) && (object)(Reader.NamespaceURI) == (object)(id2_Item)))) {
                        o.Ipv6Address = Reader.ReadElementString();
                        paramsRead[8] = true;
                    }
                    else if ((! paramsRead[9] && ((object)(Reader.LocalName) == (object)(id248_EnableIpv6) && (object)(Reader.NamespaceURI) == (object)(id2_Item)))) {
                        // EnableIpv6 is an xsd:boolean.
                        o.EnableIpv6 = System.Xml.XmlConvert.ToBoolean(Reader.ReadElementString());
                        paramsRead[9] = true;
                    }
                    else if ((! paramsRead[10] && ((object)(Reader.LocalName) == (object)(id33_Name) && (object)(Reader.NamespaceURI) == (object)(id2_Item)))) {
                        o.Name = Reader.ReadElementString();
                        paramsRead[10] = true;
                    }
                    else if ((! paramsRead[12] && ((object)(Reader.LocalName) == (object)(id249_PrimaryDNS) && (object)(Reader.NamespaceURI) == (object)(id2_Item)))) {
                        o.PrimaryDNS = Reader.ReadElementString();
                        paramsRead[12] = true;
                    }
                    else if ((! paramsRead[13] && ((object)(Reader.LocalName) == (object)(id250_PrimaryDNSv6) && (object)(Reader.NamespaceURI) == (object)(id2_Item)))) {
                        o.PrimaryDNSv6 = Reader.ReadElementString();
                        paramsRead[13] = true;
                    }
                    else if ((! paramsRead[14] && ((object)(Reader.LocalName) == (object)(id251_PrimaryWINS) && (object)(Reader.NamespaceURI) == (object)(id2_Item)))) {
                        o.PrimaryWINS = Reader.ReadElementString();
                        paramsRead[14] = true;
                    }
                    else if ((! paramsRead[15] && ((object)(Reader.LocalName) == (object)(id252_RememberPassword) && (object)(Reader.NamespaceURI) == (object)(id2_Item)))) {
                        // RememberPassword and RequestAuthentDetails are xsd:booleans.
                        o.RememberPassword = System.Xml.XmlConvert.ToBoolean(Reader.ReadElementString());
                        paramsRead[15] = true;
                    }
                    else if ((! paramsRead[16] && ((object)(Reader.LocalName) == (object)(id253_RequestAuthentDetails) && (object)(Reader.NamespaceURI) == (object)(id2_Item)))) {
                        o.RequestAuthentDetails = System.Xml.XmlConvert.ToBoolean(Reader.ReadElementString());
                        paramsRead[16] = true;
                    }
                    else if ((! paramsRead[17] && ((object)(Reader.LocalName) == (object)(id254_SecondaryDNS) && (object)(Reader.NamespaceURI) == (object)(id2_Item)))) {
                        o.SecondaryDNS = Reader.ReadElementString();
                        paramsRead[17] = true;
                    }
                    else if ((! paramsRead[18] && ((object)(Reader.LocalName) == (object)(id255_SecondaryDNSv6) && (object)(Reader.NamespaceURI) == (object)(id2_Item)))) {
                        o.SecondaryDNSv6 = Reader.ReadElementString();
                        paramsRead[18] = true;
                    }
                    else if ((! paramsRead[19] && ((object)(Reader.LocalName) == (object)(id256_SecondaryWINS) && (object)(Reader.NamespaceURI) == (object)(id2_Item)))) {
                        o.SecondaryWINS = Reader.ReadElementString();
                        paramsRead[19] = true;
                    }
                    else if ((! paramsRead[20] && ((object)(Reader.LocalName) == (object)(id257_Security) && (object)(Reader.NamespaceURI) == (object)(id2_Item)))) {
                        // Security goes through the Security table, so several names separated by
                        // spaces combine into one value.
                        o.Security = Read3_Security(Reader.ReadElementString());
                        paramsRead[20] = true;
                    }
                    else if ((! paramsRead[21] && ((object)(Reader.LocalName) == (object)(id258_SortOrder) && (object)(Reader.NamespaceURI) == (object)(id2_Item)))) {
                        // SortOrder is an int with no range check, so -1 is kept as given.
                        o.SortOrder = System.Xml.XmlConvert.ToInt32(Reader.ReadElementString());
                        paramsRead[21] = true;
                    }
                    else if ((! paramsRead[22] && ((object)(Reader.LocalName) == (object)(id259_UseAuthentication) && (object)(Reader.NamespaceURI) == (object)(id2_Item)))) {
                        // The UseAuthentication and UseManual... flags are xsd:booleans.
                        o.UseAuthentication = System.Xml.XmlConvert.ToBoolean(Reader.ReadElementString());
                        paramsRead[22] = true;
                    }
                    else if ((! paramsRead[23] && ((object)(Reader.LocalName) == (object)(id260_UseManualDNS) && (object)(Reader.NamespaceURI) == (object)(id2_Item)))) {
                        o.UseManualDNS = System.Xml.XmlConvert.ToBoolean(Reader.ReadElementString());
                        paramsRead[23] = true;
                    }
                    else if ((! paramsRead[24] && ((object)(Reader.LocalName) == (object)(id261_UseManualDNSv6) && (object)(Reader.NamespaceURI) == (object)(id2_Item)))) {
                        o.UseManualDNSv6 = System.Xml.XmlConvert.ToBoolean(Reader.ReadElementString());
                        paramsRead[24] = true;
                    }
                    else if ((! paramsRead[25] && ((object)(Reader.LocalName) == (object)(id262_UseManualIpAddress) && (object)(Reader.NamespaceURI) == (object)(id2_Item)))) {
                        o.UseManualIpAddress = System.Xml.XmlConvert.ToBoolean(Reader.ReadElementString());
                        paramsRead[25] = true;
                    }
                    else if ((! paramsRead[26] && ((object)(Reader.LocalName) == (object)(id263_UseManualIpv6Address) && (object)(Reader.NamespaceURI) == (object)(id2_Item)))) {
                        o.UseManualIpv6Address = System.Xml.XmlConvert.ToBoolean(Reader.ReadElementString());
                        paramsRead[26] = true;
                    }
                    else if ((! paramsRead[27] && ((object)(Reader.LocalName) == (object)(id264_UseManualWINS) && (object)(Reader.NamespaceURI) == (object)(id2_Item)))) {
                        o.UseManualWINS = System.Xml.XmlConvert.ToBoolean(Reader.ReadElementString());
                        paramsRead[27] = true;
                    }
                    else if ((! paramsRead[29] && ((object)(Reader.LocalName) == (object)(id265_UseWebSession) && (object)(Reader.NamespaceURI) == (object)(id2_Item)))) {
                        // UseWebSession uses the Allowed switch, not a boolean, so true throws
                        // here.
                        o.UseWebSession = Read4_Allowed(Reader.ReadElementString());
                        paramsRead[29] = true;
                    }
                    else {
                        UnknownNode(((object)(o)), @":Account, :AutoConnectToVPN, :ConnectionBehaviour, :HomeOpId, :InteractivePass, :InteractiveUser, :IpAddress, :Ipv6Address, :EnableIpv6, :Name, :PrimaryDNS, :PrimaryDNSv6, :PrimaryWINS, :RememberPassword, :RequestAuthentDetails, :SecondaryDNS, :SecondaryDNSv6, :SecondaryWINS, :Security, :SortOrder, :UseAuthentication, :UseManualDNS, :UseManualDNSv6, :UseManualIpAddress, :UseManualIpv6Address, :UseManualWINS, :UseWebSession");
                    }
                }
                else {
                    UnknownNode(((object)(o)), @":Account, :AutoConnectToVPN, :ConnectionBehaviour, :HomeOpId, :InteractivePass, :InteractiveUser, :IpAddress, :Ipv6Address, :EnableIpv6, :Name, :PrimaryDNS, :PrimaryDNSv6, :PrimaryWINS, :RememberPassword, :RequestAuthentDetails, :SecondaryDNS, :SecondaryDNSv6, :SecondaryWINS, :Security, :SortOrder, :UseAuthentication, :UseManualDNS, :UseManualDNSv6, :UseManualIpAddress, :UseManualIpv6Address, :UseManualWINS, :UseWebSession");
                }
                Reader.MoveToContent();
                CheckReaderCount(ref whileIterations39, ref readerCount39);
            }
            ReadEndElement();
            return o;
        }
        
        /// <summary>
        /// Maps NotSet, OwnNetworkOnly, OtherNetworksOnly and AllNetworks case-sensitively;
        /// anything else throws.
        /// </summary>
        private Galrotro.Data.Allowed Read4_Allowed(string s) {
            switch (s) {
                case "NotSet":
                    return Galrotro.Data.Allowed.NotSet;
                case "OwnNetworkOnly":
                    return Galrotro.Data.Allowed.OwnNetworkOnly;
                case "OtherNetworksOnly":
                    return Galrotro.Data.Allowed.OtherNetworksOnly;
                case "AllNetworks":
                    return Galrotro.Data.Allowed.AllNetworks;
                default:
                    throw CreateUnknownConstantException(s, typeof(Galrotro.Data.Allowed));
            }
        }

        /// <summary>
        /// Builds the Security table on first use with eleven names, from None to DefaultWin7, and
        /// caches it for later calls.
        /// </summary>
        internal System.Collections.Hashtable SecurityValues {
            get {
                if ((this._SecurityValues == null)) {
                    System.Collections.Hashtable h = new System.Collections.Hashtable();
                    h.Add("None", ((long)(Galrotro.Data.Security.None)));
                    h.Add("PAP", ((long)(Galrotro.Data.Security.PAP)));
                    h.Add("SPAP", ((long)(Galrotro.Data.Security.SPAP)));
                    h.Add("CHAP", ((long)(Galrotro.Data.Security.CHAP)));
                    h.Add("MSCHAP", ((long)(Galrotro.Data.Security.MSCHAP)));
                    h.Add("OldMSCHAP", ((long)(Galrotro.Data.Security.OldMSCHAP)));
                    h.Add("MSCHAPv2", ((long)(Galrotro.Data.Security.MSCHAPv2)));
                    h.Add("UseMyWindowsName", ((long)(Galrotro.Data.Security.UseMyWindowsName)));
                    h.Add("Default", ((long)(Galrotro.Data.Security.Default)));
                    h.Add("DefaultVista", ((long)(Galrotro.Data.Security.DefaultVista)));
                    h.Add("DefaultWin7", ((long)(Galrotro.Data.Security.DefaultWin7)));
                    this._SecurityValues = h;
                }
                return this._SecurityValues;
            }
        }
        
        /// <summary>
        /// Passes the text and the cached table to ToEnum and casts the long result back; PAP CHAP
        /// gives PAP | CHAP, and an unknown name throws.
        /// </summary>
        private Galrotro.Data.Security Read3_Security(string s) {
            return ((Galrotro.Data.Security)(System.Xml.Serialization.XmlSerializationReader.ToEnum(s, this.SecurityValues, "global::Galrotro.Data.Security")));
        }
        
        /// <summary>
        /// Maps four connection behaviour names case-sensitively; other text throws.
        /// </summary>
        private Galrotro.Data.ConnectionBehaviour Read2_ConnectionBehaviour(string s) {
            switch (s) {
                case "NotSet":
                    return Galrotro.Data.ConnectionBehaviour.NotSet;
                case "Automatic":
                    return Galrotro.Data.ConnectionBehaviour.Automatic;
                case "Confirmed":
                    return Galrotro.Data.ConnectionBehaviour.Confirmed;
                case "Manual":
                    return Galrotro.Data.ConnectionBehaviour.Manual;
                default:
                    throw CreateUnknownConstantException(s, typeof(Galrotro.Data.ConnectionBehaviour));
            }
        }
        
        /// <summary>
        /// No callbacks are registered here; every type is read through the direct ReadNN calls
        /// above.
        /// </summary>
        protected override void InitCallbacks() {
        }
        
        /// <summary>
        /// Adds every element, attribute and type name this reader compares to the reader's
        /// NameTable and stores the returned atoms. Each field must be set here before its first
        /// use, because a null atom never equals Reader.LocalName and its branch would never run.
        /// The calls do not depend on one another, so their order does not matter.
        /// </summary>
        protected override void InitIDs() {
            id253_RequestAuthentDetails = Reader.NameTable.Add(@"RequestAuthentDetails");
            id11_Locks = Reader.NameTable.Add(@"Locks");
            id167_MsVpnName = Reader.NameTable.Add(@"MsVpnName");
            id120_ShowWelcomeScreen = Reader.NameTable.Add(@"ShowWelcomeScreen");
            id171_F5NetworksVpnName = Reader.NameTable.Add(@"F5NetworksVpnName");
            id165_UseCheckpointVPN = Reader.NameTable.Add(@"UseCheckpointVPN");
            id230_Model = Reader.NameTable.Add(@"Model");
            id155_CiscoExec = Reader.NameTable.Add(@"CiscoExec");
            id245_InteractiveUser = Reader.NameTable.Add(@"InteractiveUser");
            id143_AskBeforeSwitchingAbcBehaviour = Reader.NameTable.Add(@"AskBeforeSwitchingAbcBehaviour");
            id166_UseFortinetVPN = Reader.NameTable.Add(@"UseFortinetVPN");
            id161_UseNcpVPN = Reader.NameTable.Add(@"UseNcpVPN");
            id249_PrimaryDNS = Reader.NameTable.Add(@"PrimaryDNS");
            id149_Proxy = Reader.NameTable.Add(@"Proxy");
            id258_SortOrder = Reader.NameTable.Add(@"SortOrder");
            id103_AutoDisconnectManual = Reader.NameTable.Add(@"AutoDisconnectManual");
            id127_RibbonSettings = Reader.NameTable.Add(@"RibbonSettings");
            id114_Enabled = Reader.NameTable.Add(@"Enabled");
            id151_Bypass = Reader.NameTable.Add(@"Bypass");
            id197_EventID = Reader.NameTable.Add(@"EventID");
            id3_ConnectionData = Reader.NameTable.Add(@"ConnectionData");
            id63_WarnWhen = Reader.NameTable.Add(@"WarnWhen");
            id142_WlanNotPresent = Reader.NameTable.Add(@"WlanNotPresent");
            id237_ConnectionPreference = Reader.NameTable.Add(@"ConnectionPreference");
            id27_Windows = Reader.NameTable.Add(@"Windows");
            id97_PreventWhenNew = Reader.NameTable.Add(@"PreventWhenNew");
            id220_WanDevices = Reader.NameTable.Add(@"WanDevices");
            id186_Param = Reader.NameTable.Add(@"Param");
            id121_ToolTipLocation = Reader.NameTable.Add(@"ToolTipLocation");
            id50_Properties = Reader.NameTable.Add(@"Properties");
            id122_Ribbon = Reader.NameTable.Add(@"Ribbon");
            id45_ShowWlanUsage = Reader.NameTable.Add(@"ShowWlanUsage");
            id42_Wlan = Reader.NameTable.Add(@"Wlan");
            id104_HasSpecialModeChange = Reader.NameTable.Add(@"HasSpecialModeChange");
            id58_Data = Reader.NameTable.Add(@"Data");
            id91_SwitchingBehaviourDef = Reader.NameTable.Add(@"SwitchingBehaviourDef");
            id47_CurrentWlanUsageVolume = Reader.NameTable.Add(@"CurrentWlanUsageVolume");
            id216_IccId = Reader.NameTable.Add(@"IccId");
            id77_Err = Reader.NameTable.Add(@"Err");
            id5_Sims = Reader.NameTable.Add(@"Sims");
            id192_NotExist = Reader.NameTable.Add(@"NotExist");
            id168_CheckpointVpnName = Reader.NameTable.Add(@"CheckpointVpnName");
            id95_PreventWhenBusy = Reader.NameTable.Add(@"PreventWhenBusy");
            id177_QualaliaPrograms = Reader.NameTable.Add(@"QualaliaPrograms");
            id236_Modified = Reader.NameTable.Add(@"Modified");
            id180_Reminder = Reader.NameTable.Add(@"Reminder");
            id169_FortinetVpnName = Reader.NameTable.Add(@"FortinetVpnName");
            id219_OwnNumber = Reader.NameTable.Add(@"OwnNumber");
            id224_DriverVersion = Reader.NameTable.Add(@"DriverVersion");
            id34_Width = Reader.NameTable.Add(@"Width");
            id198_Localisations = Reader.NameTable.Add(@"Localisations");
            id241_Account = Reader.NameTable.Add(@"Account");
            id87_AnchorPointDef = Reader.NameTable.Add(@"AnchorPointDef");
            id10_UpdateMobileConnect = Reader.NameTable.Add(@"UpdateMobileConnect");
            id107_PromptWhenVpn = Reader.NameTable.Add(@"PromptWhenVpn");
            id40_FirstConnect = Reader.NameTable.Add(@"FirstConnect");
            id130_RibbonTabSetting = Reader.NameTable.Add(@"RibbonTabSetting");
            id116_Expanded = Reader.NameTable.Add(@"Expanded");
            id12_Notification = Reader.NameTable.Add(@"Notification");
            id255_SecondaryDNSv6 = Reader.NameTable.Add(@"SecondaryDNSv6");
            id70_T = Reader.NameTable.Add(@"T");
            id187_Text = Reader.NameTable.Add(@"Text");
            id108_PromptWhenBusy = Reader.NameTable.Add(@"PromptWhenBusy");
            id123_ForceGuiVisible = Reader.NameTable.Add(@"ForceGuiVisible");
            id256_SecondaryWINS = Reader.NameTable.Add(@"SecondaryWINS");
            id232_PreferredConnection = Reader.NameTable.Add(@"PreferredConnection");
            id205_VersionInfo = Reader.NameTable.Add(@"VersionInfo");
            id199_Loc = Reader.NameTable.Add(@"Loc");
            id254_SecondaryDNS = Reader.NameTable.Add(@"SecondaryDNS");
            id207_WlanDevice = Reader.NameTable.Add(@"WlanDevice");
            id125_HomeZone = Reader.NameTable.Add(@"HomeZone");
            id204_CreationDate = Reader.NameTable.Add(@"CreationDate");
            id69_UsageMobile = Reader.NameTable.Add(@"UsageMobile");
            id59_Time = Reader.NameTable.Add(@"Time");
            id23_State = Reader.NameTable.Add(@"State");
            id176_VpnShortcut = Reader.NameTable.Add(@"VpnShortcut");
            id113_Visible = Reader.NameTable.Add(@"Visible");
            // The field name does not carry its text: id134_Item gets the atom
            // AskBeforeExitingMobileConnection.
            id134_Item = Reader.NameTable.Add(@"AskBeforeExitingMobileConnection");
            id39_Usage = Reader.NameTable.Add(@"Usage");
            id239_Pass = Reader.NameTable.Add(@"Pass");
            id251_PrimaryWINS = Reader.NameTable.Add(@"PrimaryWINS");
            id240_User = Reader.NameTable.Add(@"User");
            id61_Prevent = Reader.NameTable.Add(@"Prevent");
            id265_UseWebSession = Reader.NameTable.Add(@"UseWebSession");
            id238_APN = Reader.NameTable.Add(@"APN");
            id206_WlanDevices = Reader.NameTable.Add(@"WlanDevices");
            id144_LockSettings = Reader.NameTable.Add(@"LockSettings");
            id81_IMSI = Reader.NameTable.Add(@"IMSI");
            id52_Default = Reader.NameTable.Add(@"Default");
            id194_StartMode = Reader.NameTable.Add(@"StartMode");
            id163_UseSonicWallAventailVPN = Reader.NameTable.Add(@"UseSonicWallAventailVPN");
            id227_HardwareID = Reader.NameTable.Add(@"HardwareID");
            id98_SwitchingMode = Reader.NameTable.Add(@"SwitchingMode");
            id202_Id = Reader.NameTable.Add(@"Id");
            id246_IpAddress = Reader.NameTable.Add(@"IpAddress");
            id201_Lang = Reader.NameTable.Add(@"Lang");
            id31_NumberOfScreens = Reader.NameTable.Add(@"NumberOfScreens");
            id76_Show = Reader.NameTable.Add(@"Show");
            id252_RememberPassword = Reader.NameTable.Add(@"RememberPassword");
            id235_ConnectionPreferences = Reader.NameTable.Add(@"ConnectionPreferences");
            id24_SubmissionDate = Reader.NameTable.Add(@"SubmissionDate");
            id112_Bearer = Reader.NameTable.Add(@"Bearer");
            id4_Wans = Reader.NameTable.Add(@"Wans");
            id153_NoProxyWhenNoVPN = Reader.NameTable.Add(@"NoProxyWhenNoVPN");
            id84_AbcDef = Reader.NameTable.Add(@"AbcDef");
            id145_Updates = Reader.NameTable.Add(@"Updates");
            id132_Notifications = Reader.NameTable.Add(@"Notifications");
            id17_ABC = Reader.NameTable.Add(@"ABC");
            id80_IMEI = Reader.NameTable.Add(@"IMEI");
            id226_FirmwareVersion = Reader.NameTable.Add(@"FirmwareVersion");
            id164_UseOtherVPN = Reader.NameTable.Add(@"UseOtherVPN");
            id83_Acc = Reader.NameTable.Add(@"Acc");
            id26_WindowsSettings = Reader.NameTable.Add(@"WindowsSettings");
            id184_CreateIn = Reader.NameTable.Add(@"CreateIn");
            id54_GenericProperty = Reader.NameTable.Add(@"GenericProperty");
            id41_Wan = Reader.NameTable.Add(@"Wan");
            id190_Locs = Reader.NameTable.Add(@"Locs");
            id67_MB = Reader.NameTable.Add(@"MB");
            id64_StartDay = Reader.NameTable.Add(@"StartDay");
            id200_Localisation = Reader.NameTable.Add(@"Localisation");
            id170_CiscoAnyConnectVpnName = Reader.NameTable.Add(@"CiscoAnyConnectVpnName");
            id36_Location = Reader.NameTable.Add(@"Location");
            id18_UsageData = Reader.NameTable.Add(@"UsageData");
            id264_UseManualWINS = Reader.NameTable.Add(@"UseManualWINS");
            id106_PromptWhenWebSessions = Reader.NameTable.Add(@"PromptWhenWebSessions");
            id99_OnButtonSwitchingMode = Reader.NameTable.Add(@"OnButtonSwitchingMode");
            id185_Path = Reader.NameTable.Add(@"Path");
            id111_ServiceModule = Reader.NameTable.Add(@"ServiceModule");
            id138_ShowUltraCardNotification = Reader.NameTable.Add(@"ShowUltraCardNotification");
            id261_UseManualDNSv6 = Reader.NameTable.Add(@"UseManualDNSv6");
            id244_InteractivePass = Reader.NameTable.Add(@"InteractivePass");
            id73_Up = Reader.NameTable.Add(@"Up");
            id213_SimCards = Reader.NameTable.Add(@"SimCards");
            id82_Op = Reader.NameTable.Add(@"Op");
            id44_WLAN = Reader.NameTable.Add(@"WLAN");
            id16_SwitchingBehaviour = Reader.NameTable.Add(@"SwitchingBehaviour");
            id137_ShowHomeZoneNotification = Reader.NameTable.Add(@"ShowHomeZoneNotification");
            id118_Start = Reader.NameTable.Add(@"Start");
            id150_Port = Reader.NameTable.Add(@"Port");
            id260_UseManualDNS = Reader.NameTable.Add(@"UseManualDNS");
            id223_DisableOnExit = Reader.NameTable.Add(@"DisableOnExit");
            id109_ServiceModules = Reader.NameTable.Add(@"ServiceModules");
            id160_UseF5NetworksVPN = Reader.NameTable.Add(@"UseF5NetworksVPN");
            id250_PrimaryDNSv6 = Reader.NameTable.Add(@"PrimaryDNSv6");
            id263_UseManualIpv6Address = Reader.NameTable.Add(@"UseManualIpv6Address");
            id22_RegistrationDef = Reader.NameTable.Add(@"RegistrationDef");
            id215_SimCard = Reader.NameTable.Add(@"SimCard");
            id148_ManualProxy = Reader.NameTable.Add(@"ManualProxy");
            id25_RegistrationDate = Reader.NameTable.Add(@"RegistrationDate");
            id101_SuspendMethod = Reader.NameTable.Add(@"SuspendMethod");
            id86_CorporateAnchorPoint = Reader.NameTable.Add(@"CorporateAnchorPoint");
            id175_VpnAutoDisconnect = Reader.NameTable.Add(@"VpnAutoDisconnect");
            id62_WarnBefore = Reader.NameTable.Add(@"WarnBefore");
            id20_Registration = Reader.NameTable.Add(@"Registration");
            id124_CurrentAccount = Reader.NameTable.Add(@"CurrentAccount");
            id247_Ipv6Address = Reader.NameTable.Add(@"Ipv6Address");
            id209_WlanProfile = Reader.NameTable.Add(@"WlanProfile");
            id85_InCorporateScenario = Reader.NameTable.Add(@"InCorporateScenario");
            id56_Val = Reader.NameTable.Add(@"Val");
            id257_Security = Reader.NameTable.Add(@"Security");
            id159_UseCiscoAnyConnectVPN = Reader.NameTable.Add(@"UseCiscoAnyConnectVPN");
            id157_UseMsVPN = Reader.NameTable.Add(@"UseMsVPN");
            id88_Latency = Reader.NameTable.Add(@"Latency");
            id262_UseManualIpAddress = Reader.NameTable.Add(@"UseManualIpAddress");
            id228_KeepDisabled = Reader.NameTable.Add(@"KeepDisabled");
            id181_Mode = Reader.NameTable.Add(@"Mode");
            id35_Height = Reader.NameTable.Add(@"Height");
            id92_PreventWhenRoaming = Reader.NameTable.Add(@"PreventWhenRoaming");
            id179_QualaliaProgram = Reader.NameTable.Add(@"QualaliaProgram");
            id71_ST = Reader.NameTable.Add(@"ST");
            // id2_Item is the namespace atom that each name check pairs with the local-name atom.
            id2_Item = Reader.NameTable.Add(@"");
            id94_PreventWhenVpn = Reader.NameTable.Add(@"PreventWhenVpn");
            id9_VPN = Reader.NameTable.Add(@"VPN");
            id242_AutoConnectToVPN = Reader.NameTable.Add(@"AutoConnectToVPN");
            id14_National = Reader.NameTable.Add(@"National");
            id53_Prop = Reader.NameTable.Add(@"Prop");
            id102_StepDownPeriod = Reader.NameTable.Add(@"StepDownPeriod");
            id225_EnableOnStart = Reader.NameTable.Add(@"EnableOnStart");
            // id140_Item gets the atom ShowLandingPageAfterConnectVisible.
            id140_Item = Reader.NameTable.Add(@"ShowLandingPageAfterConnectVisible");
            id21_ConflictManagerType = Reader.NameTable.Add(@"ConflictManagerType");
            id191_Plugin = Reader.NameTable.Add(@"Plugin");
            id89_ResponsePattern = Reader.NameTable.Add(@"ResponsePattern");
            id15_International = Reader.NameTable.Add(@"International");
            id128_IsMinimized = Reader.NameTable.Add(@"IsMinimized");
            id129_RibbonTab = Reader.NameTable.Add(@"RibbonTab");
            id196_ActivateIn = Reader.NameTable.Add(@"ActivateIn");
            id135_AskBeforeConnectRoaming = Reader.NameTable.Add(@"AskBeforeConnectRoaming");
            id162_UseNortelVPN = Reader.NameTable.Add(@"UseNortelVPN");
            id243_ConnectionBehaviour = Reader.NameTable.Add(@"ConnectionBehaviour");
            id248_EnableIpv6 = Reader.NameTable.Add(@"EnableIpv6");
            id33_Name = Reader.NameTable.Add(@"Name");
            id203_BuildVersion = Reader.NameTable.Add(@"BuildVersion");
            id208_PreferredProfiles = Reader.NameTable.Add(@"PreferredProfiles");
            id172_NcpVpnName = Reader.NameTable.Add(@"NcpVpnName");
            id133_AskDisconnectUnnecessary = Reader.NameTable.Add(@"AskDisconnectUnnecessary");
            id212_AutoVPN = Reader.NameTable.Add(@"AutoVPN");
            id178_Version = Reader.NameTable.Add(@"Version");
            id222_Connectivity = Reader.NameTable.Add(@"Connectivity");
            id65_TH = Reader.NameTable.Add(@"TH");
            id139_ShowLandingPageAfterConnect = Reader.NameTable.Add(@"ShowLandingPageAfterConnect");
            id152_Script = Reader.NameTable.Add(@"Script");
            id154_VpnParam = Reader.NameTable.Add(@"VpnParam");
            id131_Type = Reader.NameTable.Add(@"Type");
            id90_Server = Reader.NameTable.Add(@"Server");
            id126_AlertsLastOpenedTimestamp = Reader.NameTable.Add(@"AlertsLastOpenedTimestamp");
            id57_UsageLimit = Reader.NameTable.Add(@"UsageLimit");
            id147_VpnDef = Reader.NameTable.Add(@"VpnDef");
            id234_SuppConnPrefs = Reader.NameTable.Add(@"SuppConnPrefs");
            id96_PreventWhenIpv4 = Reader.NameTable.Add(@"PreventWhenIpv4");
            id48_CurrentalvoZoUsageTime = Reader.NameTable.Add(@"CurrentalvoZoUsageTime");
            id174_SonicWallAventailVpnName = Reader.NameTable.Add(@"SonicWallAventailVpnName");
            id30_PrimaryScreenWidth = Reader.NameTable.Add(@"PrimaryScreenWidth");
            id146_DynamicUpdate = Reader.NameTable.Add(@"DynamicUpdate");
            id7_BuildVersionInfo = Reader.NameTable.Add(@"BuildVersionInfo");
            id78_Dur = Reader.NameTable.Add(@"Dur");
            id43_WWAN = Reader.NameTable.Add(@"WWAN");
            id210_OtherProfiles = Reader.NameTable.Add(@"OtherProfiles");
            id117_GuiSettings = Reader.NameTable.Add(@"GuiSettings");
            id37_X = Reader.NameTable.Add(@"X");
            id38_Y = Reader.NameTable.Add(@"Y");
            id211_SSID = Reader.NameTable.Add(@"SSID");
            id28_Size = Reader.NameTable.Add(@"Size");
            id193_QualaliaPlugin = Reader.NameTable.Add(@"QualaliaPlugin");
            id189_Image = Reader.NameTable.Add(@"Image");
            id60_UseData = Reader.NameTable.Add(@"UseData");
            id110_Module = Reader.NameTable.Add(@"Module");
            id79_R = Reader.NameTable.Add(@"R");
            id115_Index = Reader.NameTable.Add(@"Index");
            id66_HH = Reader.NameTable.Add(@"HH");
            id49_CurrentWlanUsageTime = Reader.NameTable.Add(@"CurrentWlanUsageTime");
            id8_UserButtons = Reader.NameTable.Add(@"UserButtons");
            id183_I = Reader.NameTable.Add(@"I");
            id51_GenericProperties = Reader.NameTable.Add(@"GenericProperties");
            id74_ReVo = Reader.NameTable.Add(@"ReVo");
            id68_UsageCommon = Reader.NameTable.Add(@"UsageCommon");
            id158_UseCiscoVPN = Reader.NameTable.Add(@"UseCiscoVPN");
            id173_NortelVpnName = Reader.NameTable.Add(@"NortelVpnName");
            id214_Sim = Reader.NameTable.Add(@"Sim");
            id19_WindowsLocs = Reader.NameTable.Add(@"WindowsLocs");
            id195_UI = Reader.NameTable.Add(@"UI");
            id100_RememberOnButtonMode = Reader.NameTable.Add(@"RememberOnButtonMode");
            id231_PinCode = Reader.NameTable.Add(@"PinCode");
            id93_PreventWhenWebSessions = Reader.NameTable.Add(@"PreventWhenWebSessions");
            id75_ReDu = Reader.NameTable.Add(@"ReDu");
            // id141_Item gets the atom ShowLandingPageAfterConnectWebpage.
            id141_Item = Reader.NameTable.Add(@"ShowLandingPageAfterConnectWebpage");
            id218_HomeOpId = Reader.NameTable.Add(@"HomeOpId");
            id105_PromptWhenRoaming = Reader.NameTable.Add(@"PromptWhenRoaming");
            id221_WanDevice = Reader.NameTable.Add(@"WanDevice");
            // id136_Item gets the atom AskBeforeShowingUsageDisclaimer.
            id136_Item = Reader.NameTable.Add(@"AskBeforeShowingUsageDisclaimer");
            id259_UseAuthentication = Reader.NameTable.Add(@"UseAuthentication");
            id29_PrimaryScreenHeight = Reader.NameTable.Add(@"PrimaryScreenHeight");
            // The root name atom, used both by Read63's element check and by Read62's xsi:type
            // check.
            id1_MobileConnectProfile = Reader.NameTable.Add(@"MobileConnectProfile");
            id217_MarketSegment = Reader.NameTable.Add(@"MarketSegment");
            id119_Exit = Reader.NameTable.Add(@"Exit");
            id156_CheckpointExec = Reader.NameTable.Add(@"CheckpointExec");
            id233_SavePin = Reader.NameTable.Add(@"SavePin");
            id182_Minimize = Reader.NameTable.Add(@"Minimize");
            id229_Manufacturer = Reader.NameTable.Add(@"Manufacturer");
            id55_Key = Reader.NameTable.Add(@"Key");
            id32_FormSize = Reader.NameTable.Add(@"FormSize");
            id6_WLANs = Reader.NameTable.Add(@"WLANs");
            id46_CurrentalvoZoUsageVolume = Reader.NameTable.Add(@"CurrentalvoZoUsageVolume");
            id188_Tooltip = Reader.NameTable.Add(@"Tooltip");
            id13_Gui = Reader.NameTable.Add(@"Gui");
            id72_Dn = Reader.NameTable.Add(@"Dn");
        }
    }
}
#pragma warning restore 1591
