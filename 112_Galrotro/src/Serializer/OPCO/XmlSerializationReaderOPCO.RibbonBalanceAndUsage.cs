/*
 * Builds ribbon settings, balance definitions and usage-view definitions from XML by walking the
 * XmlReader inherited from XmlSerializationReader. Each object reader checks an optional xsi:type,
 * honours xsi:nil only when asked, fills scalar members from attributes, then loops over child
 * elements and hands each recognised one to the matching reader. RibbonSettings calls
 * RibbonTabSetting, UsageViewDef calls Limits, which calls Limit once for WWAN and once for WLAN,
 * and Balance calls the readers for its nested definitions. The string-to-enum helpers convert
 * attribute text by exact, case-sensitive match and throw on anything else. All object readers
 * share one reader position: each starts on its own element and leaves the reader just past that
 * element's end tag.
 */
namespace Galrotro.Serializer.OPCO {
    using System.Xml.Serialization;
    using System.Collections;
    using System.Xml;
    using System;
    
    
    public partial class XmlSerializationReaderOPCO : System.Xml.Serialization.XmlSerializationReader {
        
        // Returns: Galrotro.Platform.RibbonSettings
        private Galrotro.Platform.RibbonSettings Read48_RibbonSettings(bool isNullable, bool checkType) {
            // Reads a RibbonSettings element: IsMinimized comes from an attribute and every
            // RibbonTab child becomes one entry in RibbonTabSettings. The xsi:type is fetched only
            // when checkType is set; a null here means no type check is made.
            System.Xml.XmlQualifiedName xsiType = (checkType ? this.GetXsiType() : null);
            bool isNull = false;
            if (isNullable) {
                // ReadNull is consulted only for nullable callers; when it reports xsi:nil, the
                // method returns null below instead of building an object.
                isNull = this.ReadNull();
            }
            // A present xsi:type must match both the expected name and the namespace held in
            // id2_Item. A mismatch in either throws, even when the name is right but the namespace
            // differs.
            if (((checkType 
                        && (xsiType != null))
                        && ((xsiType.Name != this.id278_RibbonSettings) 
                        || (xsiType.Namespace != this.id2_Item)))) {
                throw this.CreateUnknownTypeException(xsiType);
            }
            if (isNull) {
                return null;
            }
            Galrotro.Platform.RibbonSettings o = new Galrotro.Platform.RibbonSettings();
            // The tab list is made non-null before any child is read, so callers get an empty list
            // rather than null when the element has no RibbonTab children.
            if ((o.RibbonTabSettings == null)) {
                o.RibbonTabSettings = new Galrotro.Platform.RibbonTabSettingList();
            }
            // Tabs are appended through this local reference, which points to the same list object
            // that o holds.
            Galrotro.Platform.RibbonTabSettingList ribbonTabSettingList = o.RibbonTabSettings;
            // paramsRead marks members already filled. Once a flag is set, a later occurrence of
            // that name no longer matches its branch and falls through to UnknownNode.
            bool[] paramsRead = new bool[2];
            // Attributes are visited in whatever order the document gives them, so IsMinimized may
            // appear anywhere among them.
            while (Reader.MoveToNextAttribute()) {
                if (((!paramsRead[0] 
                            && (Reader.LocalName == this.id279_IsMinimized)) 
                            && (Reader.NamespaceURI == this.id2_Item))) {
                    // XmlConvert.ToBoolean accepts true, false, 1 and 0 in lower case; a value
                    // such as True throws a FormatException out of this reader.
                    o.IsMinimized = System.Xml.XmlConvert.ToBoolean(Reader.Value);
                    paramsRead[0] = true;
                }
                else {
                    // Namespace declarations are passed over silently; any other attribute goes to
                    // UnknownNode, along with the list of expected names.
                    if ((IsXmlnsAttribute(Reader.Name) == false)) {
                        this.UnknownNode(((object)(o)), ":IsMinimized");
                    }
                }
            }
            // The reader has to move back from the last attribute to the element before
            // IsEmptyElement and ReadStartElement can report on the element itself.
            Reader.MoveToElement();
            // A self-closing element has no children, so it is skipped whole and the object is
            // returned with only its attribute values and the empty tab list.
            if (Reader.IsEmptyElement) {
                Reader.Skip();
                return o;
            }
            Reader.ReadStartElement();
            Reader.MoveToContent();
            // whileIterations0 and readerCount0 hold the progress state that CheckReaderCount
            // compares on each pass to tell whether the reader moved.
            int whileIterations0 = 0;
            int readerCount0 = this.ReaderCount;
            // The loop stops at this element's closing tag, or at None when the input runs out.
            while (((Reader.NodeType != System.Xml.XmlNodeType.EndElement) 
                        && (Reader.NodeType != System.Xml.XmlNodeType.None))) {
                if ((Reader.NodeType == System.Xml.XmlNodeType.Element)) {
                    if (((Reader.LocalName == this.id280_RibbonTab) 
                                && (Reader.NamespaceURI == this.id2_Item))) {
                        if ((ribbonTabSettingList == null)) {
                            Reader.Skip();
                        }
                        else {
                            // Each tab is read as non-nullable, with its xsi:type checked.
                            ribbonTabSettingList.Add(this.Read47_RibbonTabSetting(false, true));
                        }
                    }
                    else {
                        // Any element other than RibbonTab, and any non-element node such as text,
                        // goes to UnknownNode, which consumes it so the loop can move on.
                        this.UnknownNode(((object)(o)), ":RibbonTab");
                    }
                }
                else {
                    this.UnknownNode(((object)(o)), ":RibbonTab");
                }
                // MoveToContent skips whitespace and comments between children before the node
                // type is tested again.
                Reader.MoveToContent();
                this.CheckReaderCount(ref whileIterations0, ref readerCount0);
            }
            // Consumes this element's closing tag and leaves the reader on whatever follows, for
            // the caller to handle.
            ReadEndElement();
            return o;
        }
        
        // Returns: Galrotro.Platform.RibbonTabSetting
        private Galrotro.Platform.RibbonTabSetting Read47_RibbonTabSetting(bool isNullable, bool checkType) {
            // Reads one RibbonTabSetting entirely from its Type and Visible attributes. The
            // element defines no children, and any content inside it is reported as unknown.
            System.Xml.XmlQualifiedName xsiType = (checkType ? this.GetXsiType() : null);
            bool isNull = false;
            if (isNullable) {
                isNull = this.ReadNull();
            }
            if (((checkType 
                        && (xsiType != null))
                        && ((xsiType.Name != this.id281_RibbonTabSetting) 
                        || (xsiType.Namespace != this.id2_Item)))) {
                throw this.CreateUnknownTypeException(xsiType);
            }
            if (isNull) {
                return null;
            }
            Galrotro.Platform.RibbonTabSetting o = new Galrotro.Platform.RibbonTabSetting();
            bool[] paramsRead = new bool[2];
            while (Reader.MoveToNextAttribute()) {
                if (((!paramsRead[0] 
                            && (Reader.LocalName == this.id30_Type)) 
                            && (Reader.NamespaceURI == this.id2_Item))) {
                    // Type goes through the exact-match mapping below, so Type="Usage" yields
                    // L0RibbonTabType.Usage while Type="usage" throws.
                    o.Type = this.Read46_L0RibbonTabType(Reader.Value);
                    paramsRead[0] = true;
                }
                else {
                    if (((!paramsRead[1] 
                                && (Reader.LocalName == this.id165_Visible)) 
                                && (Reader.NamespaceURI == this.id2_Item))) {
                        // Visible follows the same lower-case true/false or 1/0 rule as every
                        // XmlConvert.ToBoolean attribute in these readers.
                        o.Visible = System.Xml.XmlConvert.ToBoolean(Reader.Value);
                        paramsRead[1] = true;
                    }
                    else {
                        if ((IsXmlnsAttribute(Reader.Name) == false)) {
                            this.UnknownNode(((object)(o)), ":Type, :Visible");
                        }
                    }
                }
            }
            Reader.MoveToElement();
            if (Reader.IsEmptyElement) {
                // An empty element ends here with only its attributes applied.
                Reader.Skip();
                return o;
            }
            Reader.ReadStartElement();
            Reader.MoveToContent();
            int whileIterations0 = 0;
            int readerCount0 = this.ReaderCount;
            while (((Reader.NodeType != System.Xml.XmlNodeType.EndElement) 
                        && (Reader.NodeType != System.Xml.XmlNodeType.None))) {
                // Both branches report the node as unknown with no expected names, because this
                // element defines no children. The loop still drains such nodes up to the end tag.
                if ((Reader.NodeType == System.Xml.XmlNodeType.Element)) {
                    this.UnknownNode(((object)(o)), "");
                }
                else {
                    this.UnknownNode(((object)(o)), "");
                }
                Reader.MoveToContent();
                this.CheckReaderCount(ref whileIterations0, ref readerCount0);
            }
            ReadEndElement();
            return o;
        }
        
        // Returns: Galrotro.Base.Contracts.L0RibbonTabType
        private Galrotro.Base.Contracts.L0RibbonTabType Read46_L0RibbonTabType(string s) {
            // Maps tab-type text with a case-sensitive switch. The seven listed names are the only
            // values accepted, and anything else raises CreateUnknownConstantException naming
            // L0RibbonTabType.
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
                    throw this.CreateUnknownConstantException(s, typeof(Galrotro.Base.Contracts.L0RibbonTabType));
            }
        }

        /// <summary>
        /// Builds the name-to-value table that ToEnum needs for L0ToolTipLocation. The table is
        /// created on first access, stored in _L0ToolTipLocationValues and returned from there on
        /// later calls.
        /// </summary>
        internal System.Collections.Hashtable L0ToolTipLocationValues {
            get {
                if ((this._L0ToolTipLocationValues == null)) {
                    System.Collections.Hashtable h = new System.Collections.Hashtable();
                    // Values are stored as long because ToEnum works with long values and combines
                    // them before the result is cast back to the enum.
                    h.Add("None", ((long)(Galrotro.Base.Contracts.L0ToolTipLocation.None)));
                    h.Add("Ribbon", ((long)(Galrotro.Base.Contracts.L0ToolTipLocation.Ribbon)));
                    h.Add("Views", ((long)(Galrotro.Base.Contracts.L0ToolTipLocation.Views)));
                    this._L0ToolTipLocationValues = h;
                }
                return this._L0ToolTipLocationValues;
            }
        }

        // Returns: Galrotro.Base.Contracts.L0ToolTipLocation
        private Galrotro.Base.Contracts.L0ToolTipLocation Read45_L0ToolTipLocation(string s) {
            // Unlike the switch-based helpers, this one uses ToEnum, which looks up each
            // whitespace-separated name in the table and ORs the values. "Ribbon Views" therefore
            // yields the bitwise OR of Ribbon and Views, and any unknown name throws.
            return ((Galrotro.Base.Contracts.L0ToolTipLocation)(System.Xml.Serialization.XmlSerializationReader.ToEnum(s, this.L0ToolTipLocationValues, "global::Galrotro.Base.Contracts.L0ToolTipLocation")));
        }
        
        // Returns: Galrotro.Data.QualaliaExitMode
        private Galrotro.Data.QualaliaExitMode Read44_QualaliaExitMode(string s) {
            // Exit-mode text must be one of these seven exact names. A numeric form is not
            // accepted, and any other text throws.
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
                    throw this.CreateUnknownConstantException(s, typeof(Galrotro.Data.QualaliaExitMode));
            }
        }
        
        // Returns: Galrotro.Base.Contracts.L0QualaliaStartMode
        private Galrotro.Base.Contracts.L0QualaliaStartMode Read43_L0QualaliaStartMode(string s) {
            // Start mode accepts four exact names. InBackgroundRestart maps to its own member and
            // is matched as a whole string, not as InBackground.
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
                    throw this.CreateUnknownConstantException(s, typeof(Galrotro.Base.Contracts.L0QualaliaStartMode));
            }
        }
        
        // Returns: Galrotro.Platform.Balance
        private Galrotro.Platform.Balance Read42_Balance(bool isNullable, bool checkType) {
            // Reads a Balance: five scalar members come from attributes and up to six nested
            // definitions come from child elements, each filled at most once.
            System.Xml.XmlQualifiedName xsiType = (checkType ? this.GetXsiType() : null);
            bool isNull = false;
            if (isNullable) {
                isNull = this.ReadNull();
            }
            if (((checkType 
                        && (xsiType != null))
                        && ((xsiType.Name != this.id9_Balance) 
                        || (xsiType.Namespace != this.id2_Item)))) {
                throw this.CreateUnknownTypeException(xsiType);
            }
            if (isNull) {
                return null;
            }
            Galrotro.Platform.Balance o = new Galrotro.Platform.Balance();
            // Indexes 0 to 4 track the attributes and 5 to 10 track the child elements, so one
            // array serves both loops.
            bool[] paramsRead = new bool[11];
            while (Reader.MoveToNextAttribute()) {
                if (((!paramsRead[0] 
                            && (Reader.LocalName == this.id30_Type)) 
                            && (Reader.NamespaceURI == this.id2_Item))) {
                    o.Type = this.Read24_ChannelType(Reader.Value);
                    paramsRead[0] = true;
                }
                else {
                    if (((!paramsRead[1] 
                                && (Reader.LocalName == this.id282_Replace)) 
                                && (Reader.NamespaceURI == this.id2_Item))) {
                        // Replace, With and BalanceTitle are copied as raw attribute text, with no
                        // conversion or trimming.
                        o.Replace = Reader.Value;
                        paramsRead[1] = true;
                    }
                    else {
                        if (((!paramsRead[2] 
                                    && (Reader.LocalName == this.id283_With)) 
                                    && (Reader.NamespaceURI == this.id2_Item))) {
                            o.With = Reader.Value;
                            paramsRead[2] = true;
                        }
                        else {
                            if (((!paramsRead[3] 
                                        && (Reader.LocalName == this.id284_BalanceTitle)) 
                                        && (Reader.NamespaceURI == this.id2_Item))) {
                                o.BalanceTitle = Reader.Value;
                                paramsRead[3] = true;
                            }
                            else {
                                if (((!paramsRead[4] 
                                            && (Reader.LocalName == this.id33_Timeout)) 
                                            && (Reader.NamespaceURI == this.id2_Item))) {
                                    // Timeout is parsed as a 32-bit integer. Timeout="30" gives
                                    // 30; a non-numeric value throws FormatException and a value
                                    // outside the Int32 range throws OverflowException.
                                    o.Timeout = System.Xml.XmlConvert.ToInt32(Reader.Value);
                                    paramsRead[4] = true;
                                }
                                else {
                                    if ((IsXmlnsAttribute(Reader.Name) == false)) {
                                        this.UnknownNode(((object)(o)), ":Type, :Replace, :With, :BalanceTitle, :Timeout");
                                    }
                                }
                            }
                        }
                    }
                }
            }
            Reader.MoveToElement();
            // Without a body, all six nested definitions stay as the Balance constructor left
            // them.
            if (Reader.IsEmptyElement) {
                Reader.Skip();
                return o;
            }
            // ReadStartElement steps inside the element so the loop starts on the first child.
            Reader.ReadStartElement();
            Reader.MoveToContent();
            int whileIterations0 = 0;
            int readerCount0 = this.ReaderCount;
            while (((Reader.NodeType != System.Xml.XmlNodeType.EndElement) 
                        && (Reader.NodeType != System.Xml.XmlNodeType.None))) {
                if ((Reader.NodeType == System.Xml.XmlNodeType.Element)) {
                    // Each child kind is taken only once. A second OutUssd finds paramsRead[5]
                    // already set, misses this branch and ends up at UnknownNode, so the first
                    // definition is the one kept.
                    if (((!paramsRead[5] 
                                && (Reader.LocalName == this.id36_OutUssd)) 
                                && (Reader.NamespaceURI == this.id2_Item))) {
                        // Nested definitions are read with xsi:type checking and without nil
                        // handling, the same way for all six children.
                        o.OutUssd = this.Read26_OutUssdDef(false, true);
                        paramsRead[5] = true;
                    }
                    else {
                        if (((!paramsRead[6] 
                                    && (Reader.LocalName == this.id37_InUssd)) 
                                    && (Reader.NamespaceURI == this.id2_Item))) {
                            o.InUssd = this.Read33_InUssdDef(false, true);
                            paramsRead[6] = true;
                        }
                        else {
                            if (((!paramsRead[7] 
                                        && (Reader.LocalName == this.id34_OutSMS)) 
                                        && (Reader.NamespaceURI == this.id2_Item))) {
                                o.OutSMS = this.Read34_OutSMSDef(false, true);
                                paramsRead[7] = true;
                            }
                            else {
                                if (((!paramsRead[8] 
                                            && (Reader.LocalName == this.id35_InSMS)) 
                                            && (Reader.NamespaceURI == this.id2_Item))) {
                                    o.InSMS = this.Read37_InSMSDef(false, true);
                                    paramsRead[8] = true;
                                }
                                else {
                                    if (((!paramsRead[9] 
                                                && (Reader.LocalName == this.id89_WSCall)) 
                                                && (Reader.NamespaceURI == this.id2_Item))) {
                                        // The element is named WSCall in the document but its
                                        // result is stored in the WsCall member.
                                        o.WsCall = this.Read41_WsCallDef(false, true);
                                        paramsRead[9] = true;
                                    }
                                    else {
                                        if (((!paramsRead[10] 
                                                    && (Reader.LocalName == this.id117_Locs)) 
                                                    && (Reader.NamespaceURI == this.id2_Item))) {
                                            o.Locs = this.Read6_Localisations(false, true);
                                            paramsRead[10] = true;
                                        }
                                        else {
                                            // The expected-name list passed to UnknownNode covers
                                            // all six child names, for whatever handler the base
                                            // class reports to.
                                            this.UnknownNode(((object)(o)), ":OutUssd, :InUssd, :OutSMS, :InSMS, :WSCall, :Locs");
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                else {
                    this.UnknownNode(((object)(o)), ":OutUssd, :InUssd, :OutSMS, :InSMS, :WSCall, :Locs");
                }
                Reader.MoveToContent();
                this.CheckReaderCount(ref whileIterations0, ref readerCount0);
            }
            ReadEndElement();
            return o;
        }
        
        // Returns: Galrotro.Platform.OPCO.UsageViewDef
        private Galrotro.Platform.OPCO.UsageViewDef Read23_UsageViewDef(bool isNullable, bool checkType) {
            // Reads a UsageViewDef: View, SessionAndMonthlySelection and ShowWlan come from
            // attributes, Source and OnlineBill from text children, and Limits from a nested
            // object.
            System.Xml.XmlQualifiedName xsiType = (checkType ? this.GetXsiType() : null);
            bool isNull = false;
            if (isNullable) {
                isNull = this.ReadNull();
            }
            if (((checkType 
                        && (xsiType != null))
                        && ((xsiType.Name != this.id285_UsageViewDef) 
                        || (xsiType.Namespace != this.id2_Item)))) {
                throw this.CreateUnknownTypeException(xsiType);
            }
            if (isNull) {
                return null;
            }
            Galrotro.Platform.OPCO.UsageViewDef o = new Galrotro.Platform.OPCO.UsageViewDef();
            bool[] paramsRead = new bool[6];
            // Matching needs both the local name and the namespace, so an attribute named View in
            // another namespace is reported as unknown.
            while (Reader.MoveToNextAttribute()) {
                if (((!paramsRead[0] 
                            && (Reader.LocalName == this.id286_View)) 
                            && (Reader.NamespaceURI == this.id2_Item))) {
                    // View and SessionAndMonthlySelection both use the L0UsageViewType mapping, so
                    // they accept the same set of names.
                    o.View = this.Read19_L0UsageViewType(Reader.Value);
                    paramsRead[0] = true;
                }
                else {
                    if (((!paramsRead[1] 
                                && (Reader.LocalName == this.id287_SessionAndMonthlySelection)) 
                                && (Reader.NamespaceURI == this.id2_Item))) {
                        o.SessionAndMonthlySelection = this.Read19_L0UsageViewType(Reader.Value);
                        paramsRead[1] = true;
                    }
                    else {
                        if (((!paramsRead[2] 
                                    && (Reader.LocalName == this.id288_ShowWlan)) 
                                    && (Reader.NamespaceURI == this.id2_Item))) {
                            o.ShowWlan = System.Xml.XmlConvert.ToBoolean(Reader.Value);
                            paramsRead[2] = true;
                        }
                        else {
                            if ((IsXmlnsAttribute(Reader.Name) == false)) {
                                this.UnknownNode(((object)(o)), ":View, :SessionAndMonthlySelection, :ShowWlan");
                            }
                        }
                    }
                }
            }
            Reader.MoveToElement();
            if (Reader.IsEmptyElement) {
                Reader.Skip();
                return o;
            }
            Reader.ReadStartElement();
            Reader.MoveToContent();
            int whileIterations0 = 0;
            int readerCount0 = this.ReaderCount;
            while (((Reader.NodeType != System.Xml.XmlNodeType.EndElement) 
                        && (Reader.NodeType != System.Xml.XmlNodeType.None))) {
                if ((Reader.NodeType == System.Xml.XmlNodeType.Element)) {
                    if (((!paramsRead[3] 
                                && (Reader.LocalName == this.id289_Source)) 
                                && (Reader.NamespaceURI == this.id2_Item))) {
                        // ReadElementString returns the element's text and moves past its end tag.
                        // An element that contains child elements makes it throw instead of
                        // returning text.
                        o.Source = Reader.ReadElementString();
                        paramsRead[3] = true;
                    }
                    else {
                        if (((!paramsRead[4] 
                                    && (Reader.LocalName == this.id290_OnlineBill)) 
                                    && (Reader.NamespaceURI == this.id2_Item))) {
                            o.OnlineBill = Reader.ReadElementString();
                            paramsRead[4] = true;
                        }
                        else {
                            if (((!paramsRead[5] 
                                        && (Reader.LocalName == this.id291_Limits)) 
                                        && (Reader.NamespaceURI == this.id2_Item))) {
                                // The Limits child is stored in UsageLimits; when no Limits
                                // element is present, that member is left untouched.
                                o.UsageLimits = this.Read22_Limits(false, true);
                                paramsRead[5] = true;
                            }
                            else {
                                this.UnknownNode(((object)(o)), ":Source, :OnlineBill, :Limits");
                            }
                        }
                    }
                }
                else {
                    this.UnknownNode(((object)(o)), ":Source, :OnlineBill, :Limits");
                }
                Reader.MoveToContent();
                this.CheckReaderCount(ref whileIterations0, ref readerCount0);
            }
            // Consumes the UsageViewDef closing tag so the caller resumes on the next sibling.
            ReadEndElement();
            return o;
        }
        
        // Returns: Galrotro.Platform.Limits
        private Galrotro.Platform.Limits Read22_Limits(bool isNullable, bool checkType) {
            // Reads a Limits element: WarnDisplay comes from its attribute, and separate WWAN and
            // WLAN limits come from child elements.
            System.Xml.XmlQualifiedName xsiType = (checkType ? this.GetXsiType() : null);
            bool isNull = false;
            if (isNullable) {
                isNull = this.ReadNull();
            }
            if (((checkType 
                        && (xsiType != null))
                        && ((xsiType.Name != this.id291_Limits) 
                        || (xsiType.Namespace != this.id2_Item)))) {
                throw this.CreateUnknownTypeException(xsiType);
            }
            if (isNull) {
                return null;
            }
            Galrotro.Platform.Limits o = new Galrotro.Platform.Limits();
            bool[] paramsRead = new bool[3];
            while (Reader.MoveToNextAttribute()) {
                if (((!paramsRead[0] 
                            && (Reader.LocalName == this.id292_WarnDisplay)) 
                            && (Reader.NamespaceURI == this.id2_Item))) {
                    o.WarnDisplay = System.Xml.XmlConvert.ToBoolean(Reader.Value);
                    paramsRead[0] = true;
                }
                else {
                    if ((IsXmlnsAttribute(Reader.Name) == false)) {
                        this.UnknownNode(((object)(o)), ":WarnDisplay");
                    }
                }
            }
            Reader.MoveToElement();
            if (Reader.IsEmptyElement) {
                Reader.Skip();
                return o;
            }
            Reader.ReadStartElement();
            Reader.MoveToContent();
            int whileIterations0 = 0;
            int readerCount0 = this.ReaderCount;
            while (((Reader.NodeType != System.Xml.XmlNodeType.EndElement) 
                        && (Reader.NodeType != System.Xml.XmlNodeType.None))) {
                if ((Reader.NodeType == System.Xml.XmlNodeType.Element)) {
                    if (((!paramsRead[1] 
                                && (Reader.LocalName == this.id170_WWAN)) 
                                && (Reader.NamespaceURI == this.id2_Item))) {
                        // WWAN and WLAN are read by the same Limit reader. They differ only in
                        // which member receives the result, and each is accepted once.
                        o.WWAN = this.Read21_Limit(false, true);
                        paramsRead[1] = true;
                    }
                    else {
                        if (((!paramsRead[2] 
                                    && (Reader.LocalName == this.id293_WLAN)) 
                                    && (Reader.NamespaceURI == this.id2_Item))) {
                            o.WLAN = this.Read21_Limit(false, true);
                            paramsRead[2] = true;
                        }
                        else {
                            this.UnknownNode(((object)(o)), ":WWAN, :WLAN");
                        }
                    }
                }
                else {
                    // Text or other non-element content between the two limits is reported through
                    // UnknownNode.
                    this.UnknownNode(((object)(o)), ":WWAN, :WLAN");
                }
                Reader.MoveToContent();
                this.CheckReaderCount(ref whileIterations0, ref readerCount0);
            }
            ReadEndElement();
            return o;
        }
        
        // Returns: Galrotro.Platform.Limit
        private Galrotro.Platform.Limit Read21_Limit(bool isNullable, bool checkType) {
            // Reads a Limit entirely from attributes. Like RibbonTabSetting, it defines no child
            // elements.
            System.Xml.XmlQualifiedName xsiType = (checkType ? this.GetXsiType() : null);
            bool isNull = false;
            if (isNullable) {
                isNull = this.ReadNull();
            }
            if (((checkType 
                        && (xsiType != null))
                        && ((xsiType.Name != this.id294_Limit) 
                        || (xsiType.Namespace != this.id2_Item)))) {
                throw this.CreateUnknownTypeException(xsiType);
            }
            if (isNull) {
                return null;
            }
            Galrotro.Platform.Limit o = new Galrotro.Platform.Limit();
            bool[] paramsRead = new bool[7];
            while (Reader.MoveToNextAttribute()) {
                if (((!paramsRead[0] 
                            && (Reader.LocalName == this.id295_Data)) 
                            && (Reader.NamespaceURI == this.id2_Item))) {
                    // Data and Time are parsed as 64-bit integers, so Data="5000000000" is
                    // accepted even though it would overflow a 32-bit field.
                    o.Data = System.Xml.XmlConvert.ToInt64(Reader.Value);
                    paramsRead[0] = true;
                }
                else {
                    if (((!paramsRead[1] 
                                && (Reader.LocalName == this.id296_Time)) 
                                && (Reader.NamespaceURI == this.id2_Item))) {
                        o.Time = System.Xml.XmlConvert.ToInt64(Reader.Value);
                        paramsRead[1] = true;
                    }
                    else {
                        if (((!paramsRead[2] 
                                    && (Reader.LocalName == this.id297_UseData)) 
                                    && (Reader.NamespaceURI == this.id2_Item))) {
                            o.UseData = System.Xml.XmlConvert.ToBoolean(Reader.Value);
                            paramsRead[2] = true;
                        }
                        else {
                            if (((!paramsRead[3] 
                                        && (Reader.LocalName == this.id298_Prevent)) 
                                        && (Reader.NamespaceURI == this.id2_Item))) {
                                // Prevent is a three-state value read through the TFU mapping. It
                                // expects True, False or Unknown with a capital letter, unlike the
                                // boolean attributes beside it.
                                o.Prevent = this.Read20_TFU(Reader.Value);
                                paramsRead[3] = true;
                            }
                            else {
                                if (((!paramsRead[4] 
                                            && (Reader.LocalName == this.id299_WarnBefore)) 
                                            && (Reader.NamespaceURI == this.id2_Item))) {
                                    // WarnBefore and WarnWhen go through XmlConvert.ToBoolean, so
                                    // they expect lower-case true or false, or 1 or 0.
                                    o.WarnBefore = System.Xml.XmlConvert.ToBoolean(Reader.Value);
                                    paramsRead[4] = true;
                                }
                                else {
                                    if (((!paramsRead[5] 
                                                && (Reader.LocalName == this.id300_WarnWhen)) 
                                                && (Reader.NamespaceURI == this.id2_Item))) {
                                        o.WarnWhen = System.Xml.XmlConvert.ToBoolean(Reader.Value);
                                        paramsRead[5] = true;
                                    }
                                    else {
                                        if (((!paramsRead[6] 
                                                    && (Reader.LocalName == this.id301_StartDay)) 
                                                    && (Reader.NamespaceURI == this.id2_Item))) {
                                            // StartDay is parsed as a plain Int32 with no range
                                            // check here, so StartDay="40" is stored as 40.
                                            o.StartDay = System.Xml.XmlConvert.ToInt32(Reader.Value);
                                            paramsRead[6] = true;
                                        }
                                        else {
                                            if ((IsXmlnsAttribute(Reader.Name) == false)) {
                                                this.UnknownNode(((object)(o)), ":Data, :Time, :UseData, :Prevent, :WarnBefore, :WarnWhen, :StartDay");
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            Reader.MoveToElement();
            if (Reader.IsEmptyElement) {
                Reader.Skip();
                return o;
            }
            Reader.ReadStartElement();
            Reader.MoveToContent();
            int whileIterations0 = 0;
            int readerCount0 = this.ReaderCount;
            while (((Reader.NodeType != System.Xml.XmlNodeType.EndElement) 
                        && (Reader.NodeType != System.Xml.XmlNodeType.None))) {
                // Any child element or text inside a Limit is reported as unknown and consumed
                // until the end tag.
                if ((Reader.NodeType == System.Xml.XmlNodeType.Element)) {
                    this.UnknownNode(((object)(o)), "");
                }
                else {
                    this.UnknownNode(((object)(o)), "");
                }
                Reader.MoveToContent();
                this.CheckReaderCount(ref whileIterations0, ref readerCount0);
            }
            ReadEndElement();
            return o;
        }
        
        // Returns: Galrotro.Data.TFU
        private Galrotro.Data.TFU Read20_TFU(string s) {
            // Case-sensitive three-way mapping: "True" gives TFU.True, while "true", which
            // XmlConvert.ToBoolean would accept, throws here.
            switch (s) {
                case "Unknown":
                    return Galrotro.Data.TFU.Unknown;
                case "False":
                    return Galrotro.Data.TFU.False;
                case "True":
                    return Galrotro.Data.TFU.True;
                default:
                    throw this.CreateUnknownConstantException(s, typeof(Galrotro.Data.TFU));
            }
        }
        
        // Returns: Galrotro.Base.Contracts.L0UsageViewType
        private Galrotro.Base.Contracts.L0UsageViewType Read19_L0UsageViewType(string s) {
            // Usage-view names map to members by exact match; unrecognised text, including the
            // same name in a different letter case, throws CreateUnknownConstantException.
            switch (s) {
                case "Default":
                    return Galrotro.Base.Contracts.L0UsageViewType.Default;
                case "Session":
                    return Galrotro.Base.Contracts.L0UsageViewType.Default;
                case "None":
                    return Galrotro.Base.Contracts.L0UsageViewType.None;
                case "LocalFile":
                    return Galrotro.Base.Contracts.L0UsageViewType.LocalFile;
                case "Monthly":
                    return Galrotro.Base.Contracts.L0UsageViewType.Monthly;
                case "WebService":
                    return Galrotro.Base.Contracts.L0UsageViewType.WebService;
                case "SessionAndMonthly":
                    return Galrotro.Base.Contracts.L0UsageViewType.SessionAndMonthly;
                default:
                    throw this.CreateUnknownConstantException(s, typeof(Galrotro.Base.Contracts.L0UsageViewType));
            }
        }
    }
}
