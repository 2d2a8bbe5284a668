/*
 * Turns XML elements of a mobile connect profile into GuiSettings, OptimisationProfile,
 * Notifications, LockSettings and Updates objects, plus the enum values they hold. Each object
 * reader follows the same path: it checks xsi:type and xsi:nil, creates the object, reads
 * attributes, returns early on an empty element, and otherwise loops over child elements until the
 * parent's end tag. A paramsRead flag array lets each guarded member be taken only once. Enum text
 * goes through small converters, either exact switch statements or the base class ToEnum with a
 * lazily built name-to-value Hashtable that is cached in a field. Every reader needs the XmlReader
 * to be on the element's start tag and leaves it just past that element's end.
 */
using System.Xml;
using System.Xml.Serialization;
using System.Collections;
using Galrotro.Data;
using System.Collections.Generic;
using Galrotro.Base.Contracts;
using Galrotro.Data.MobileConnectProfile;
namespace Galrotro.MobileConnectProfileSerialization {
    public partial class XmlSerializationReaderMobileConnectProfile : System.Xml.Serialization.XmlSerializationReader {
        
        /// <summary>
        /// Reads a GuiSettings element at the reader's current start tag and returns the filled
        /// object, or null when isNullable is true and the element carries xsi:nil. Start and Exit
        /// are read from attributes, and the remaining settings from child elements in any order.
        /// Enum members are handed to the Read46 to Read51 converters below, and CurrentAccount to
        /// Read1_AccountType. On return the reader sits just after this element.
        /// </summary>
        private Galrotro.Data.MobileConnectProfile.GuiSettings Read52_GuiSettings(bool isNullable, bool checkType) {
            // The xsi:type attribute is only looked at when the caller asks for type checking;
            // otherwise xsiType stays null and the check below is skipped.
            System.Xml.XmlQualifiedName xsiType = checkType ? this.GetXsiType() : null;
            bool isNull = false;
            // ReadNull consumes an xsi:nil="true" element and reports it. Without isNullable, a
            // nil marker is not treated as null here, and the element is parsed like any other.
            if (isNullable) {
                isNull = this.ReadNull();
            }
            // The type check runs before the null return, so an element that is nil but has a
            // foreign xsi:type still throws. An xsi:type whose name or namespace differs from this
            // type's id fields fails, even if only one of the two differs.
            if (((checkType && (!(xsiType == null))) 
                        && ((xsiType.Name != this.id142_GuiSettings) 
                        || (xsiType.Namespace != this.id2_Item)))) {
                throw this.CreateUnknownTypeException(xsiType);
            }
            if (isNull) {
                return null;
            }
            // The object is created with its own constructor defaults, so any member whose element
            // is absent keeps that default value.
            Galrotro.Data.MobileConnectProfile.GuiSettings o = new Galrotro.Data.MobileConnectProfile.GuiSettings();
            // ModuleSequence is made non-null up front. Because of this, an empty GuiSettings
            // element or a nil ModuleSequence child still leaves an empty list rather than null.
            if ((o.ModuleSequence == null)) {
                o.ModuleSequence = new System.Collections.Generic.List<Galrotro.Data.ServiceType>();
            }
            System.Collections.Generic.List<Galrotro.Data.ServiceType> a_0 = o.ModuleSequence;
            // There is one slot per member that may be read only once. Slots 0 and 1 guard the
            // Start and Exit attributes, and higher slots guard the child elements. A set slot
            // makes a repeated element fall through to UnknownNode instead of overwriting the
            // first value.
            bool[] paramsRead = new bool[14];
            // Walks every attribute of the GuiSettings start tag. Attribute order in the XML does
            // not matter, because each attribute is matched by name.
            while (this.Reader.MoveToNextAttribute()) {
                // ReferenceEquals compares string instances, not their text. A match happens only
                // when the id field and the reader return the same string object for the name and
                // for the namespace.
                if ((!paramsRead[0] 
                            && (object.ReferenceEquals(this.Reader.LocalName, this.id143_Start) && object.ReferenceEquals(this.Reader.NamespaceURI, this.id2_Item)))) {
                    // The attribute text must be one of the exact names listed in
                    // Read46_QualaliaStartMode; any other text makes that method throw, which
                    // aborts the whole read.
                    o.Start = this.Read46_QualaliaStartMode(this.Reader.Value);
                    paramsRead[0] = true;
                }
                else {
                    if ((!paramsRead[1] 
                                && (object.ReferenceEquals(this.Reader.LocalName, this.id144_Exit) && object.ReferenceEquals(this.Reader.NamespaceURI, this.id2_Item)))) {
                        o.Exit = this.Read47_QualaliaExitMode(this.Reader.Value);
                        paramsRead[1] = true;
                    }
                    else {
                        // Namespace declarations (xmlns attributes) are passed over silently. Any
                        // other unexpected attribute, or a second Start or Exit, goes to
                        // UnknownNode, with the list of expected names given for the report.
                        if ((!this.IsXmlnsAttribute(this.Reader.Name))) {
                            this.UnknownNode(((object)(o)), ":Start, :Exit");
                        }
                    }
                }
            }
            // The attribute loop leaves the reader on an attribute node. The reader has to be
            // moved back to the element before IsEmptyElement and ReadStartElement can be used.
            this.Reader.MoveToElement();
            // A self-closing element has no children and no end tag. Skip steps past it, and the
            // object is returned with only its defaults and any attributes that were read.
            if (this.Reader.IsEmptyElement) {
                this.Reader.Skip();
                return o;
            }
            // Consumes the start tag. MoveToContent then skips whitespace, comments and processing
            // instructions, so the loop starts on the first real child node or on the end tag.
            this.Reader.ReadStartElement();
            this.Reader.MoveToContent();
            // These counters feed CheckReaderCount at the bottom of the loop. It compares them
            // with ReaderCount to detect a pass that did not move the reader forward, which would
            // otherwise spin forever.
            int whileIterations0 = 0;
            int readerCount0 = this.ReaderCount;
            // The loop stops at this element's end tag. It also stops at NodeType None, which is
            // where a truncated document ends, so it cannot run past the input.
            while (((this.Reader.NodeType != System.Xml.XmlNodeType.EndElement) 
                        && (this.Reader.NodeType != System.Xml.XmlNodeType.None))) {
                if ((this.Reader.NodeType == System.Xml.XmlNodeType.Element)) {
                    // Each child element is matched against the expected names in turn. Once a
                    // name's slot is set, a second element with that name no longer matches here
                    // and drops through to UnknownNode at the end of the chain.
                    if ((!paramsRead[2] 
                                && (object.ReferenceEquals(this.Reader.LocalName, this.id145_StartWhenDevicePluggedIn) && object.ReferenceEquals(this.Reader.NamespaceURI, this.id2_Item)))) {
                        // ReadElementString reads the element's text and moves past its end tag.
                        // XmlConvert.ToBoolean accepts true, false, 1 or 0, ignoring surrounding
                        // whitespace, and throws FormatException for anything else, for example
                        // "yes".
                        o.StartWhenDevicePluggedIn = System.Xml.XmlConvert.ToBoolean(this.Reader.ReadElementString());
                        paramsRead[2] = true;
                    }
                    else {
                        if ((!paramsRead[3] 
                                    && (object.ReferenceEquals(this.Reader.LocalName, this.id146_ExitWhenDeviceUnplugged) && object.ReferenceEquals(this.Reader.NamespaceURI, this.id2_Item)))) {
                            o.ExitWhenDeviceUnplugged = System.Xml.XmlConvert.ToBoolean(this.Reader.ReadElementString());
                            paramsRead[3] = true;
                        }
                        else {
                            if ((!paramsRead[4] 
                                        && (object.ReferenceEquals(this.Reader.LocalName, this.id147_ToolbarVisible) && object.ReferenceEquals(this.Reader.NamespaceURI, this.id2_Item)))) {
                                o.ToolbarVisible = System.Xml.XmlConvert.ToBoolean(this.Reader.ReadElementString());
                                paramsRead[4] = true;
                            }
                            else {
                                if ((!paramsRead[5] 
                                            && (object.ReferenceEquals(this.Reader.LocalName, this.id148_ShowWelcomeScreen) && object.ReferenceEquals(this.Reader.NamespaceURI, this.id2_Item)))) {
                                    o.ShowWelcomeScreen = System.Xml.XmlConvert.ToBoolean(this.Reader.ReadElementString());
                                    paramsRead[5] = true;
                                }
                                else {
                                    if ((!paramsRead[6] 
                                                && (object.ReferenceEquals(this.Reader.LocalName, this.id149_StartupWindow) && object.ReferenceEquals(this.Reader.NamespaceURI, this.id2_Item)))) {
                                        // The element text must exactly match a StartupWindowType
                                        // name handled by Read48_StartupWindowType. The match is
                                        // case-sensitive, so "standardview" throws.
                                        o.StartupWindow = this.Read48_StartupWindowType(this.Reader.ReadElementString());
                                        paramsRead[6] = true;
                                    }
                                    else {
                                        if ((!paramsRead[7] 
                                                    && (object.ReferenceEquals(this.Reader.LocalName, this.id150_ToolTipLocation) && object.ReferenceEquals(this.Reader.NamespaceURI, this.id2_Item)))) {
                                            // ToolTipLocation goes through the Hashtable-based
                                            // converter instead of a switch, so its text may hold
                                            // more than one name separated by spaces; see
                                            // Read49_ToolTipLocation.
                                            o.ToolTipLocation = this.Read49_ToolTipLocation(this.Reader.ReadElementString());
                                            paramsRead[7] = true;
                                        }
                                        else {
                                            if ((!paramsRead[8] 
                                                        && (object.ReferenceEquals(this.Reader.LocalName, this.id151_ForceGuiVisible) && object.ReferenceEquals(this.Reader.NamespaceURI, this.id2_Item)))) {
                                                o.ForceGuiVisible = System.Xml.XmlConvert.ToBoolean(this.Reader.ReadElementString());
                                                paramsRead[8] = true;
                                            }
                                            else {
                                                if ((!paramsRead[9] 
                                                            && (object.ReferenceEquals(this.Reader.LocalName, this.id152_LastActiveControlIndex) && object.ReferenceEquals(this.Reader.NamespaceURI, this.id2_Item)))) {
                                                    // XmlConvert.ToInt32 throws FormatException for text
                                                    // that is not an integer and OverflowException for a
                                                    // value outside the Int32 range, such as 2147483648.
                                                    o.LastActiveControlIndex = System.Xml.XmlConvert.ToInt32(this.Reader.ReadElementString());
                                                    paramsRead[9] = true;
                                                }
                                                else {
                                                    if ((!paramsRead[10] 
                                                                && (object.ReferenceEquals(this.Reader.LocalName, this.id153_CurrentAccount) && object.ReferenceEquals(this.Reader.NamespaceURI, this.id2_Item)))) {
                                                        o.CurrentAccount = this.Read1_AccountType(this.Reader.ReadElementString());
                                                        paramsRead[10] = true;
                                                    }
                                                    else {
                                                        // ModuleSequence has no once-only flag. Every
                                                        // ModuleSequence element that appears is read, and
                                                        // its ServiceType entries are appended to the same
                                                        // list. Two elements holding "Mobile" and "Lan" give
                                                        // a list of two entries.
                                                        if ((object.ReferenceEquals(this.Reader.LocalName, this.id154_ModuleSequence) && object.ReferenceEquals(this.Reader.NamespaceURI, this.id2_Item))) {
                                                            // An xsi:nil ModuleSequence is consumed by ReadNull
                                                            // and adds nothing. The list created at the top of
                                                            // the method remains, empty unless earlier elements
                                                            // filled it.
                                                            if ((!this.ReadNull())) {
                                                                // This second null check keeps the append path
                                                                // working even if the property was set to null
                                                                // between the pre-creation at the top and this
                                                                // point.
                                                                if ((o.ModuleSequence == null)) {
                                                                    o.ModuleSequence = new System.Collections.Generic.List<Galrotro.Data.ServiceType>();
                                                                }
                                                                System.Collections.Generic.List<Galrotro.Data.ServiceType> a_3 = o.ModuleSequence;
                                                                // Handles a self-closing ModuleSequence element:
                                                                // Skip moves past it and nothing is added to the
                                                                // list.
                                                                if (this.Reader.IsEmptyElement) {
                                                                    this.Reader.Skip();
                                                                }
                                                                else {
                                                                    this.Reader.ReadStartElement();
                                                                    this.Reader.MoveToContent();
                                                                    int whileIterations1 = 0;
                                                                    int readerCount1 = this.ReaderCount;
                                                                    // Inner loop over the list items. It ends at the
                                                                    // ModuleSequence end tag, or at NodeType None when
                                                                    // the input ends early, and uses its own pair of
                                                                    // progress counters.
                                                                    while (((this.Reader.NodeType != System.Xml.XmlNodeType.EndElement) 
                                                                                && (this.Reader.NodeType != System.Xml.XmlNodeType.None))) {
                                                                        if ((this.Reader.NodeType == System.Xml.XmlNodeType.Element)) {
                                                                            // Only ServiceType children in the expected
                                                                            // namespace become list entries. Each one is
                                                                            // converted by Read51_ServiceType, which throws on
                                                                            // unknown text, so a single bad entry aborts the
                                                                            // whole read.
                                                                            if ((object.ReferenceEquals(this.Reader.LocalName, this.id155_ServiceType) && object.ReferenceEquals(this.Reader.NamespaceURI, this.id2_Item))) {
                                                                                a_3.Add(this.Read51_ServiceType(this.Reader.ReadElementString()));
                                                                            }
                                                                            else {
                                                                                // A foreign child element inside ModuleSequence is
                                                                                // passed to UnknownNode with a null target. The
                                                                                // element is reported and consumed, and no list
                                                                                // entry is added.
                                                                                this.UnknownNode(null, ":ServiceType");
                                                                            }
                                                                        }
                                                                        else {
                                                                            // Text or other non-element content between the list
                                                                            // items goes the same way as a foreign element.
                                                                            this.UnknownNode(null, ":ServiceType");
                                                                        }
                                                                        this.Reader.MoveToContent();
                                                                        // Runs once per list item. It guards the inner loop
                                                                        // against a pass that left the reader where it was.
                                                                        this.CheckReaderCount(ref whileIterations1, ref readerCount1);
                                                                    }
                                                                    // Consumes the ModuleSequence end tag, so that the
                                                                    // outer loop continues with the next GuiSettings
                                                                    // child.
                                                                    this.ReadEndElement();
                                                                }
                                                            }
                                                        }
                                                        else {
                                                            if ((!paramsRead[12] 
                                                                        && (object.ReferenceEquals(this.Reader.LocalName, this.id156_HomeZone) && object.ReferenceEquals(this.Reader.NamespaceURI, this.id2_Item)))) {
                                                                o.HomeZone = System.Xml.XmlConvert.ToBoolean(this.Reader.ReadElementString());
                                                                paramsRead[12] = true;
                                                            }
                                                            else {
                                                                if ((!paramsRead[13] 
                                                                            && (object.ReferenceEquals(this.Reader.LocalName, this.id157_AlertsLastOpenedTimestamp) && object.ReferenceEquals(this.Reader.NamespaceURI, this.id2_Item)))) {
                                                                    // XmlSerializationReader.ToDateTime parses the
                                                                    // xsd:dateTime forms and throws FormatException when
                                                                    // the text matches none of them.
                                                                    o.AlertsLastOpenedTimestamp = System.Xml.Serialization.XmlSerializationReader.ToDateTime(this.Reader.ReadElementString());
                                                                    paramsRead[13] = true;
                                                                }
                                                                else {
                                                                    // Every element name that is not matched, including
                                                                    // a repeat of a once-only member, goes to
                                                                    // UnknownNode. It receives the object and the
                                                                    // expected names, reports the element and consumes
                                                                    // it, and the loop then continues.
                                                                    this.UnknownNode(((object)(o)), ":StartWhenDevicePluggedIn, :ExitWhenDeviceUnplugged, :ToolbarVisible, :ShowWelcomeScreen, :StartupWindow, :ToolTipLocation, :ForceGuiVisible, :LastActiveControlIndex, :CurrentAccount, :ModuleSequence, :HomeZone, :AlertsLastOpenedTimestamp");
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                else {
                    // Non-element content directly inside GuiSettings, such as stray text, is
                    // handled the same way as an unknown element.
                    this.UnknownNode(((object)(o)), ":StartWhenDevicePluggedIn, :ExitWhenDeviceUnplugged, :ToolbarVisible, :ShowWelcomeScreen, :StartupWindow, :ToolTipLocation, :ForceGuiVisible, :LastActiveControlIndex, :CurrentAccount, :ModuleSequence, :HomeZone, :AlertsLastOpenedTimestamp");
                }
                // Skips whitespace and comments up to the next child or the end tag.
                // CheckReaderCount then confirms that this pass moved the reader.
                this.Reader.MoveToContent();
                this.CheckReaderCount(ref whileIterations0, ref readerCount0);
            }
            // Consumes the GuiSettings end tag, leaving the reader on whatever follows the element
            // for the caller.
            this.ReadEndElement();
            return o;
        }
        
        /// <summary>
        /// Converts the text of a ServiceType element by an exact, case-sensitive match. For
        /// example, "WLAN" gives ServiceType.WLAN, while "Wlan" or "wlan" throw through
        /// CreateUnknownConstantException. No trimming is done, so surrounding spaces also fail.
        /// </summary>
        private Galrotro.Data.ServiceType Read51_ServiceType(string s) {
            switch (s) {
                case "None":
                    return Galrotro.Data.ServiceType.None;
                case "Mobile":
                    return Galrotro.Data.ServiceType.Mobile;
                case "WebSession":
                    return Galrotro.Data.ServiceType.WebSession;
                case "WLAN":
                    return Galrotro.Data.ServiceType.WLAN;
                case "Lan":
                    return Galrotro.Data.ServiceType.Lan;
                case "DialUp":
                    return Galrotro.Data.ServiceType.DialUp;
                default:
                    throw this.CreateUnknownConstantException(s, typeof(Galrotro.Data.ServiceType));
            }
        }
        
        /// <summary>
        /// Name-to-value table for ToolTipLocation. It is built on the first get, stored in
        /// _ToolTipLocationValues and returned from the cache afterwards, so every conversion
        /// shares one table.
        /// </summary>
        internal System.Collections.Hashtable ToolTipLocationValues {
            get {
                if ((this._ToolTipLocationValues == null)) {
                    System.Collections.Hashtable h = new System.Collections.Hashtable();
                    // The values are stored as long because ToEnum works on long. Only these three
                    // names are accepted, and the match is case-sensitive.
                    h.Add("None", ((long)(0)));
                    h.Add("Ribbon", ((long)(1)));
                    h.Add("Views", ((long)(2)));
                    this._ToolTipLocationValues = h;
                }
                return this._ToolTipLocationValues;
            }
        }
        
        /// <summary>
        /// ToEnum splits the text on whitespace, looks up each name in the table and ORs the values
        /// together. "Ribbon" gives 1, while "Ribbon Views" gives 1 | 2 = 3. A name missing from
        /// the table makes ToEnum throw. The long result is then cast to ToolTipLocation.
        /// </summary>
        private Galrotro.Data.ToolTipLocation Read49_ToolTipLocation(string s) {
            return ((Galrotro.Data.ToolTipLocation)(System.Xml.Serialization.XmlSerializationReader.ToEnum(s, this.ToolTipLocationValues, "global::Galrotro.Data.ToolTipLocation")));
        }
        
        /// <summary>
        /// Exact-match converter for StartupWindowType with two accepted names; any other text,
        /// including a different case, throws.
        /// </summary>
        private Galrotro.Data.StartupWindowType Read48_StartupWindowType(string s) {
            switch (s) {
                case "StandardView":
                    return Galrotro.Data.StartupWindowType.StandardView;
                case "AdvancedView":
                    return Galrotro.Data.StartupWindowType.AdvancedView;
                default:
                    throw this.CreateUnknownConstantException(s, typeof(Galrotro.Data.StartupWindowType));
            }
        }
        
        /// <summary>
        /// Exact-match converter for the Exit attribute of GuiSettings, accepting seven names. A
        /// single value is expected, so "None Restart" throws instead of being combined.
        /// </summary>
        private Galrotro.Data.QualaliaExitMode Read47_QualaliaExitMode(string s) {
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
        
        /// <summary>
        /// Exact-match converter for the Start attribute of GuiSettings, accepting four names. For
        /// example, "ShowGUI" maps to ShowGUI, while "ShowGui" throws.
        /// </summary>
        private Galrotro.Data.QualaliaStartMode Read46_QualaliaStartMode(string s) {
            switch (s) {
                case "InBackground":
                    return Galrotro.Data.QualaliaStartMode.InBackground;
                case "InBackgroundRestart":
                    return Galrotro.Data.QualaliaStartMode.InBackgroundRestart;
                case "ShowGUI":
                    return Galrotro.Data.QualaliaStartMode.ShowGUI;
                case "DoNotStart":
                    return Galrotro.Data.QualaliaStartMode.DoNotStart;
                default:
                    throw this.CreateUnknownConstantException(s, typeof(Galrotro.Data.QualaliaStartMode));
            }
        }
        
        /// <summary>
        /// Reads an OptimisationProfile element in the same way as GuiSettings, but it expects no
        /// attributes and reads six child members. The result is null only when isNullable is true
        /// and the element is nil.
        /// </summary>
        private Galrotro.Data.MobileConnectProfile.OptimisationProfile Read45_OptimisationProfile(bool isNullable, bool checkType) {
            System.Xml.XmlQualifiedName xsiType = checkType ? this.GetXsiType() : null;
            bool isNull = false;
            if (isNullable) {
                isNull = this.ReadNull();
            }
            if (((checkType && (!(xsiType == null))) 
                        && ((xsiType.Name != this.id158_OptimisationProfile) 
                        || (xsiType.Namespace != this.id2_Item)))) {
                throw this.CreateUnknownTypeException(xsiType);
            }
            if (isNull) {
                return null;
            }
            Galrotro.Data.MobileConnectProfile.OptimisationProfile o = new Galrotro.Data.MobileConnectProfile.OptimisationProfile();
            // One slot for each of the six members, in the order they are tested below. A repeated
            // element therefore goes to UnknownNode instead of replacing the value.
            bool[] paramsRead = new bool[6];
            while (this.Reader.MoveToNextAttribute()) {
                // Every attribute other than an xmlns declaration counts as unknown here.
                // UnknownNode is called without a list of expected names, because this type
                // defines no attributes.
                if ((!this.IsXmlnsAttribute(this.Reader.Name))) {
                    this.UnknownNode(((object)(o)));
                }
            }
            this.Reader.MoveToElement();
            // A self-closing OptimisationProfile returns the constructor defaults for all six
            // members.
            if (this.Reader.IsEmptyElement) {
                this.Reader.Skip();
                return o;
            }
            this.Reader.ReadStartElement();
            this.Reader.MoveToContent();
            int whileIterations0 = 0;
            int readerCount0 = this.ReaderCount;
            while (((this.Reader.NodeType != System.Xml.XmlNodeType.EndElement) 
                        && (this.Reader.NodeType != System.Xml.XmlNodeType.None))) {
                if ((this.Reader.NodeType == System.Xml.XmlNodeType.Element)) {
                    if ((!paramsRead[0] 
                                && (object.ReferenceEquals(this.Reader.LocalName, this.id159_OptImageQuality) && object.ReferenceEquals(this.Reader.NamespaceURI, this.id2_Item)))) {
                        // OptImageQuality is the only integer member here. Its text must parse as
                        // an Int32, and no range is checked at this point, so "-5" is accepted as
                        // -5.
                        o.OptImageQuality = System.Xml.XmlConvert.ToInt32(this.Reader.ReadElementString());
                        paramsRead[0] = true;
                    }
                    else {
                        if ((!paramsRead[1] 
                                    && (object.ReferenceEquals(this.Reader.LocalName, this.id160_Video) && object.ReferenceEquals(this.Reader.NamespaceURI, this.id2_Item)))) {
                            o.Video = System.Xml.XmlConvert.ToBoolean(this.Reader.ReadElementString());
                            paramsRead[1] = true;
                        }
                        else {
                            if ((!paramsRead[2] 
                                        && (object.ReferenceEquals(this.Reader.LocalName, this.id161_Images) && object.ReferenceEquals(this.Reader.NamespaceURI, this.id2_Item)))) {
                                o.Images = System.Xml.XmlConvert.ToBoolean(this.Reader.ReadElementString());
                                paramsRead[2] = true;
                            }
                            else {
                                if ((!paramsRead[3] 
                                            && (object.ReferenceEquals(this.Reader.LocalName, this.id162_Audio) && object.ReferenceEquals(this.Reader.NamespaceURI, this.id2_Item)))) {
                                    o.Audio = System.Xml.XmlConvert.ToBoolean(this.Reader.ReadElementString());
                                    paramsRead[3] = true;
                                }
                                else {
                                    if ((!paramsRead[4] 
                                                && (object.ReferenceEquals(this.Reader.LocalName, this.id163_Applets) && object.ReferenceEquals(this.Reader.NamespaceURI, this.id2_Item)))) {
                                        o.Applets = System.Xml.XmlConvert.ToBoolean(this.Reader.ReadElementString());
                                        paramsRead[4] = true;
                                    }
                                    else {
                                        if ((!paramsRead[5] 
                                                    && (object.ReferenceEquals(this.Reader.LocalName, this.id164_Animation) && object.ReferenceEquals(this.Reader.NamespaceURI, this.id2_Item)))) {
                                            o.Animation = System.Xml.XmlConvert.ToBoolean(this.Reader.ReadElementString());
                                            paramsRead[5] = true;
                                        }
                                        else {
                                            // Unknown child elements and repeated ones are
                                            // reported through UnknownNode and consumed, so
                                            // reading goes on with the next child.
                                            this.UnknownNode(((object)(o)), ":OptImageQuality, :Video, :Images, :Audio, :Applets, :Animation");
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                else {
                    // Non-element content inside OptimisationProfile is reported with the same
                    // list of expected names.
                    this.UnknownNode(((object)(o)), ":OptImageQuality, :Video, :Images, :Audio, :Applets, :Animation");
                }
                this.Reader.MoveToContent();
                this.CheckReaderCount(ref whileIterations0, ref readerCount0);
            }
            // Consumes the OptimisationProfile end tag.
            this.ReadEndElement();
            return o;
        }
        
        /// <summary>
        /// Reads a Notifications element. It has no attributes and seventeen optional child
        /// members, all of them booleans except NotificationBehaviour, which is converted by
        /// Read43_Show. It returns null only for a nil element when isNullable is true.
        /// </summary>
        private Galrotro.Data.MobileConnectProfile.Notifications Read44_Notifications(bool isNullable, bool checkType) {
            System.Xml.XmlQualifiedName xsiType = checkType ? this.GetXsiType() : null;
            bool isNull = false;
            if (isNullable) {
                isNull = this.ReadNull();
            }
            if (((checkType && (!(xsiType == null))) 
                        && ((xsiType.Name != this.id165_Notifications) 
                        || (xsiType.Namespace != this.id2_Item)))) {
                throw this.CreateUnknownTypeException(xsiType);
            }
            if (isNull) {
                return null;
            }
            Galrotro.Data.MobileConnectProfile.Notifications o = new Galrotro.Data.MobileConnectProfile.Notifications();
            // Seventeen once-only slots, numbered in the same order as the tests in the chain
            // below, so index 6, for example, guards NotificationBehaviour.
            bool[] paramsRead = new bool[17];
            while (this.Reader.MoveToNextAttribute()) {
                if ((!this.IsXmlnsAttribute(this.Reader.Name))) {
                    this.UnknownNode(((object)(o)));
                }
            }
            this.Reader.MoveToElement();
            // A self-closing Notifications element yields an object with only its constructor
            // defaults.
            if (this.Reader.IsEmptyElement) {
                this.Reader.Skip();
                return o;
            }
            this.Reader.ReadStartElement();
            this.Reader.MoveToContent();
            int whileIterations0 = 0;
            int readerCount0 = this.ReaderCount;
            while (((this.Reader.NodeType != System.Xml.XmlNodeType.EndElement) 
                        && (this.Reader.NodeType != System.Xml.XmlNodeType.None))) {
                if ((this.Reader.NodeType == System.Xml.XmlNodeType.Element)) {
                    // The tests are tried in a fixed order, but because each test compares the
                    // name, the child elements may appear in any order in the XML.
                    if ((!paramsRead[0] 
                                && (object.ReferenceEquals(this.Reader.LocalName, this.id166_AskDisconnectUnnecessary) && object.ReferenceEquals(this.Reader.NamespaceURI, this.id2_Item)))) {
                        o.AskDisconnectUnnecessary = System.Xml.XmlConvert.ToBoolean(this.Reader.ReadElementString());
                        paramsRead[0] = true;
                    }
                    else {
                        if ((!paramsRead[1] 
                                    && (object.ReferenceEquals(this.Reader.LocalName, this.id167_AskBeforeClosingConnection) && object.ReferenceEquals(this.Reader.NamespaceURI, this.id2_Item)))) {
                            o.AskBeforeClosingConnection = System.Xml.XmlConvert.ToBoolean(this.Reader.ReadElementString());
                            paramsRead[1] = true;
                        }
                        else {
                            if ((!paramsRead[2] 
                                        && (object.ReferenceEquals(this.Reader.LocalName, this.id168_AskBeforeSwitchingConnection) && object.ReferenceEquals(this.Reader.NamespaceURI, this.id2_Item)))) {
                                o.AskBeforeSwitchingConnection = System.Xml.XmlConvert.ToBoolean(this.Reader.ReadElementString());
                                paramsRead[2] = true;
                            }
                            else {
                                // The name is matched through id169_Item. Several id fields ending
                                // in _Item are matched in this chain, and each one is tied to its
                                // own member by the assignment that follows, not by the field
                                // name.
                                if ((!paramsRead[3] 
                                            && (object.ReferenceEquals(this.Reader.LocalName, this.id169_Item) && object.ReferenceEquals(this.Reader.NamespaceURI, this.id2_Item)))) {
                                    o.AskBeforeExitingMobileConnection = System.Xml.XmlConvert.ToBoolean(this.Reader.ReadElementString());
                                    paramsRead[3] = true;
                                }
                                else {
                                    if ((!paramsRead[4] 
                                                && (object.ReferenceEquals(this.Reader.LocalName, this.id170_AskBeforeConnectRoaming) && object.ReferenceEquals(this.Reader.NamespaceURI, this.id2_Item)))) {
                                        o.AskBeforeConnectRoaming = System.Xml.XmlConvert.ToBoolean(this.Reader.ReadElementString());
                                        paramsRead[4] = true;
                                    }
                                    else {
                                        if ((!paramsRead[5] 
                                                    && (object.ReferenceEquals(this.Reader.LocalName, this.id171_Item) && object.ReferenceEquals(this.Reader.NamespaceURI, this.id2_Item)))) {
                                            o.AskBeforeShowingUsageDisclaimer = System.Xml.XmlConvert.ToBoolean(this.Reader.ReadElementString());
                                            paramsRead[5] = true;
                                        }
                                        else {
                                            if ((!paramsRead[6] 
                                                        && (object.ReferenceEquals(this.Reader.LocalName, this.id172_NotificationBehaviour) && object.ReferenceEquals(this.Reader.NamespaceURI, this.id2_Item)))) {
                                                // NotificationBehaviour takes one of the three Show
                                                // names, and any other text throws from Read43_Show.
                                                o.NotificationBehaviour = this.Read43_Show(this.Reader.ReadElementString());
                                                paramsRead[6] = true;
                                            }
                                            else {
                                                if ((!paramsRead[7] 
                                                            && (object.ReferenceEquals(this.Reader.LocalName, this.id173_ShowHomeZoneNotification) && object.ReferenceEquals(this.Reader.NamespaceURI, this.id2_Item)))) {
                                                    o.ShowHomeZoneNotification = System.Xml.XmlConvert.ToBoolean(this.Reader.ReadElementString());
                                                    paramsRead[7] = true;
                                                }
                                                else {
                                                    if ((!paramsRead[8] 
                                                                && (object.ReferenceEquals(this.Reader.LocalName, this.id174_ShowUltraCardNotification) && object.ReferenceEquals(this.Reader.NamespaceURI, this.id2_Item)))) {
                                                        o.ShowUltraCardNotification = System.Xml.XmlConvert.ToBoolean(this.Reader.ReadElementString());
                                                        paramsRead[8] = true;
                                                    }
                                                    else {
                                                        if ((!paramsRead[9] 
                                                                    && (object.ReferenceEquals(this.Reader.LocalName, this.id175_ShowSuspendModeNotification) && object.ReferenceEquals(this.Reader.NamespaceURI, this.id2_Item)))) {
                                                            o.ShowSuspendModeNotification = System.Xml.XmlConvert.ToBoolean(this.Reader.ReadElementString());
                                                            paramsRead[9] = true;
                                                        }
                                                        else {
                                                            if ((!paramsRead[10] 
                                                                        && (object.ReferenceEquals(this.Reader.LocalName, this.id176_ShowLandingPageAfterConnect) && object.ReferenceEquals(this.Reader.NamespaceURI, this.id2_Item)))) {
                                                                o.ShowLandingPageAfterConnect = System.Xml.XmlConvert.ToBoolean(this.Reader.ReadElementString());
                                                                paramsRead[10] = true;
                                                            }
                                                            else {
                                                                if ((!paramsRead[11] 
                                                                            && (object.ReferenceEquals(this.Reader.LocalName, this.id177_Item) && object.ReferenceEquals(this.Reader.NamespaceURI, this.id2_Item)))) {
                                                                    o.ShowLandingPageAfterConnectVisible = System.Xml.XmlConvert.ToBoolean(this.Reader.ReadElementString());
                                                                    paramsRead[11] = true;
                                                                }
                                                                else {
                                                                    if ((!paramsRead[12] 
                                                                                && (object.ReferenceEquals(this.Reader.LocalName, this.id178_Item) && object.ReferenceEquals(this.Reader.NamespaceURI, this.id2_Item)))) {
                                                                        o.ShowLandingPageAfterConnectWebpage = System.Xml.XmlConvert.ToBoolean(this.Reader.ReadElementString());
                                                                        paramsRead[12] = true;
                                                                    }
                                                                    else {
                                                                        if ((!paramsRead[13] 
                                                                                    && (object.ReferenceEquals(this.Reader.LocalName, this.id179_WlanNotPresent) && object.ReferenceEquals(this.Reader.NamespaceURI, this.id2_Item)))) {
                                                                            o.WlanNotPresent = System.Xml.XmlConvert.ToBoolean(this.Reader.ReadElementString());
                                                                            paramsRead[13] = true;
                                                                        }
                                                                        else {
                                                                            if ((!paramsRead[14] 
                                                                                        && (object.ReferenceEquals(this.Reader.LocalName, this.id180_WAUWarning) && object.ReferenceEquals(this.Reader.NamespaceURI, this.id2_Item)))) {
                                                                                o.WAUWarning = System.Xml.XmlConvert.ToBoolean(this.Reader.ReadElementString());
                                                                                paramsRead[14] = true;
                                                                            }
                                                                            else {
                                                                                if ((!paramsRead[15] 
                                                                                            && (object.ReferenceEquals(this.Reader.LocalName, this.id181_AskBeforeSwitchingAbcBehaviour) && object.ReferenceEquals(this.Reader.NamespaceURI, this.id2_Item)))) {
                                                                                    o.AskBeforeSwitchingAbcBehaviour = System.Xml.XmlConvert.ToBoolean(this.Reader.ReadElementString());
                                                                                    paramsRead[15] = true;
                                                                                }
                                                                                else {
                                                                                    if ((!paramsRead[16] 
                                                                                                && (object.ReferenceEquals(this.Reader.LocalName, this.id182_Item) && object.ReferenceEquals(this.Reader.NamespaceURI, this.id2_Item)))) {
                                                                                        o.ShowDisconnectingAutomaticWiFiBehaviour = System.Xml.XmlConvert.ToBoolean(this.Reader.ReadElementString());
                                                                                        paramsRead[16] = true;
                                                                                    }
                                                                                    else {
                                                                                        // A name outside the seventeen expected ones, or a
                                                                                        // second occurrence of any of them, is reported
                                                                                        // through UnknownNode and consumed.
                                                                                        this.UnknownNode(((object)(o)), ":AskDisconnectUnnecessary, :AskBeforeClosingConnection, :AskBeforeSwitchingConnection, :AskBeforeExitingMobileConnection, :AskBeforeConnectRoaming, :AskBeforeShowingUsageDisclaimer, :NotificationBehaviour, :ShowHomeZoneNotification, :ShowUltraCardNotification, :ShowSuspendModeNotification, :ShowLandingPageAfterConnect, :ShowLandingPageAfterConnectVisible, :ShowLandingPageAfterConnectWebpage, :WlanNotPresent, :WAUWarning, :AskBeforeSwitchingAbcBehaviour, :ShowDisconnectingAutomaticWiFiBehaviour");
                                                                                    }
                                                                                }
                                                                            }
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                else {
                    // Stray non-element content inside Notifications is reported with the same
                    // list of names.
                    this.UnknownNode(((object)(o)), ":AskDisconnectUnnecessary, :AskBeforeClosingConnection, :AskBeforeSwitchingConnection, :AskBeforeExitingMobileConnection, :AskBeforeConnectRoaming, :AskBeforeShowingUsageDisclaimer, :NotificationBehaviour, :ShowHomeZoneNotification, :ShowUltraCardNotification, :ShowSuspendModeNotification, :ShowLandingPageAfterConnect, :ShowLandingPageAfterConnectVisible, :ShowLandingPageAfterConnectWebpage, :WlanNotPresent, :WAUWarning, :AskBeforeSwitchingAbcBehaviour, :ShowDisconnectingAutomaticWiFiBehaviour");
                }
                this.Reader.MoveToContent();
                this.CheckReaderCount(ref whileIterations0, ref readerCount0);
            }
            // Consumes the Notifications end tag.
            this.ReadEndElement();
            return o;
        }
        
        /// <summary>
        /// Converts NotificationBehaviour text by an exact match: "Default", "Always" and "Never"
        /// map to the nested Show values, and anything else throws.
        /// </summary>
        private Galrotro.Data.MobileConnectProfile.Notifications.Show Read43_Show(string s) {
            switch (s) {
                case "Default":
                    return Galrotro.Data.MobileConnectProfile.Notifications.Show.Default;
                case "Always":
                    return Galrotro.Data.MobileConnectProfile.Notifications.Show.Always;
                case "Never":
                    return Galrotro.Data.MobileConnectProfile.Notifications.Show.Never;
                default:
                    throw this.CreateUnknownConstantException(s, typeof(Galrotro.Data.MobileConnectProfile.Notifications.Show));
            }
        }
        
        /// <summary>
        /// Reads a LockSettings element, which holds a single Locks child. An empty element gives
        /// the constructor default for Locks, and a second Locks element is reported as unknown
        /// instead of replacing the first.
        /// </summary>
        private Galrotro.Data.MobileConnectProfile.LockSettings Read42_LockSettings(bool isNullable, bool checkType) {
            System.Xml.XmlQualifiedName xsiType = checkType ? this.GetXsiType() : null;
            bool isNull = false;
            if (isNullable) {
                isNull = this.ReadNull();
            }
            if (((checkType && (!(xsiType == null))) 
                        && ((xsiType.Name != this.id183_LockSettings) 
                        || (xsiType.Namespace != this.id2_Item)))) {
                throw this.CreateUnknownTypeException(xsiType);
            }
            if (isNull) {
                return null;
            }
            Galrotro.Data.MobileConnectProfile.LockSettings o = new Galrotro.Data.MobileConnectProfile.LockSettings();
            // A single slot guards Locks, so only its first occurrence is applied.
            bool[] paramsRead = new bool[1];
            while (this.Reader.MoveToNextAttribute()) {
                if ((!this.IsXmlnsAttribute(this.Reader.Name))) {
                    this.UnknownNode(((object)(o)));
                }
            }
            this.Reader.MoveToElement();
            if (this.Reader.IsEmptyElement) {
                this.Reader.Skip();
                return o;
            }
            this.Reader.ReadStartElement();
            this.Reader.MoveToContent();
            int whileIterations0 = 0;
            int readerCount0 = this.ReaderCount;
            while (((this.Reader.NodeType != System.Xml.XmlNodeType.EndElement) 
                        && (this.Reader.NodeType != System.Xml.XmlNodeType.None))) {
                if ((this.Reader.NodeType == System.Xml.XmlNodeType.Element)) {
                    if ((!paramsRead[0] 
                                && (object.ReferenceEquals(this.Reader.LocalName, this.id12_Locks) && object.ReferenceEquals(this.Reader.NamespaceURI, this.id2_Item)))) {
                        // Locks is read as a flag set. Its text may name several LockMode values
                        // separated by spaces, and they are combined by Read41_LockMode.
                        o.Locks = this.Read41_LockMode(this.Reader.ReadElementString());
                        paramsRead[0] = true;
                    }
                    else {
                        // Any child element other than the first Locks goes to UnknownNode.
                        this.UnknownNode(((object)(o)), ":Locks");
                    }
                }
                else {
                    this.UnknownNode(((object)(o)), ":Locks");
                }
                this.Reader.MoveToContent();
                this.CheckReaderCount(ref whileIterations0, ref readerCount0);
            }
            // Consumes the LockSettings end tag.
            this.ReadEndElement();
            return o;
        }
        
        /// <summary>
        /// Lazily built flag table for LockMode, cached in _LockModeValues after the first get.
        /// Each name except None and All is a distinct power of two from 1 to 8192. All is 16383,
        /// which is the sum of those fourteen values, 2 to the power 14 minus 1.
        /// </summary>
        internal System.Collections.Hashtable LockModeValues {
            get {
                if ((this._LockModeValues == null)) {
                    System.Collections.Hashtable h = new System.Collections.Hashtable();
                    h.Add("None", ((long)(0)));
                    h.Add("Startup", ((long)(1)));
                    h.Add("Standby", ((long)(2)));
                    h.Add("Notification", ((long)(4)));
                    h.Add("Updates", ((long)(8)));
                    h.Add("Language", ((long)(16)));
                    h.Add("ConnectionDisplay", ((long)(32)));
                    h.Add("Usage", ((long)(64)));
                    h.Add("AccountType", ((long)(128)));
                    h.Add("VPNsettings", ((long)(256)));
                    h.Add("ManageConnections", ((long)(512)));
                    h.Add("ManageDevices", ((long)(1024)));
                    h.Add("Optimisation", ((long)(2048)));
                    h.Add("CustomProgram", ((long)(4096)));
                    h.Add("ApplicationConflicts", ((long)(8192)));
                    h.Add("All", ((long)(16383)));
                    this._LockModeValues = h;
                }
                return this._LockModeValues;
            }
        }
        
        /// <summary>
        /// The text is combined by ToEnum. For example, "Startup Updates" gives 1 | 8 = 9, and
        /// "All" gives 16383. Any word that is not in LockModeValues throws, so "Startup Foo"
        /// aborts the read.
        /// </summary>
        private Galrotro.Data.LockMode Read41_LockMode(string s) {
            return ((Galrotro.Data.LockMode)(System.Xml.Serialization.XmlSerializationReader.ToEnum(s, this.LockModeValues, "global::Galrotro.Data.LockMode")));
        }
        
        /// <summary>
        /// Reads an Updates element with three once-only children: the update mode and two
        /// timestamps. It has no attributes. The result is null only for a nil element when
        /// isNullable is true.
        /// </summary>
        private Galrotro.Data.MobileConnectProfile.Updates Read40_Updates(bool isNullable, bool checkType) {
            System.Xml.XmlQualifiedName xsiType = checkType ? this.GetXsiType() : null;
            bool isNull = false;
            if (isNullable) {
                isNull = this.ReadNull();
            }
            if (((checkType && (!(xsiType == null))) 
                        && ((xsiType.Name != this.id184_Updates) 
                        || (xsiType.Namespace != this.id2_Item)))) {
                throw this.CreateUnknownTypeException(xsiType);
            }
            if (isNull) {
                return null;
            }
            Galrotro.Data.MobileConnectProfile.Updates o = new Galrotro.Data.MobileConnectProfile.Updates();
            // Three slots, one each for Update, LastAccessDate and LastUpdateDate in that order.
            bool[] paramsRead = new bool[3];
            while (this.Reader.MoveToNextAttribute()) {
                if ((!this.IsXmlnsAttribute(this.Reader.Name))) {
                    this.UnknownNode(((object)(o)));
                }
            }
            this.Reader.MoveToElement();
            if (this.Reader.IsEmptyElement) {
                // A self-closing Updates element leaves the mode and both dates at their
                // constructor defaults.
                this.Reader.Skip();
                return o;
            }
            this.Reader.ReadStartElement();
            this.Reader.MoveToContent();
            int whileIterations0 = 0;
            int readerCount0 = this.ReaderCount;
            while (((this.Reader.NodeType != System.Xml.XmlNodeType.EndElement) 
                        && (this.Reader.NodeType != System.Xml.XmlNodeType.None))) {
                if ((this.Reader.NodeType == System.Xml.XmlNodeType.Element)) {
                    if ((!paramsRead[0] 
                                && (object.ReferenceEquals(this.Reader.LocalName, this.id185_Update) && object.ReferenceEquals(this.Reader.NamespaceURI, this.id2_Item)))) {
                        // The mode text goes through Read39_UpdateMode, which accepts only its
                        // four exact names.
                        o.Update = this.Read39_UpdateMode(this.Reader.ReadElementString());
                        paramsRead[0] = true;
                    }
                    else {
                        if ((!paramsRead[1] 
                                    && (object.ReferenceEquals(this.Reader.LocalName, this.id186_LastAccessDate) && object.ReferenceEquals(this.Reader.NamespaceURI, this.id2_Item)))) {
                            // Both date members go through ToDateTime, which throws
                            // FormatException on text that is not in an xsd:dateTime form.
                            o.LastAccessDate = System.Xml.Serialization.XmlSerializationReader.ToDateTime(this.Reader.ReadElementString());
                            paramsRead[1] = true;
                        }
                        else {
                            if ((!paramsRead[2] 
                                        && (object.ReferenceEquals(this.Reader.LocalName, this.id187_LastUpdateDate) && object.ReferenceEquals(this.Reader.NamespaceURI, this.id2_Item)))) {
                                o.LastUpdateDate = System.Xml.Serialization.XmlSerializationReader.ToDateTime(this.Reader.ReadElementString());
                                paramsRead[2] = true;
                            }
                            else {
                                // Unknown or repeated children are reported and consumed, and the
                                // loop continues with the next node.
                                this.UnknownNode(((object)(o)), ":Update, :LastAccessDate, :LastUpdateDate");
                            }
                        }
                    }
                }
                else {
                    this.UnknownNode(((object)(o)), ":Update, :LastAccessDate, :LastUpdateDate");
                }
                this.Reader.MoveToContent();
                this.CheckReaderCount(ref whileIterations0, ref readerCount0);
            }
            // Consumes the Updates end tag.
            this.ReadEndElement();
            return o;
        }
        
        /// <summary>
        /// Exact-match converter for the update mode: "Never", "Daily", "Weekly" and "Monthly" map
        /// to UpdateMode, while any other text, such as "Yearly" or "daily", throws through
        /// CreateUnknownConstantException.
        /// </summary>
        private Galrotro.Base.Contracts.UpdateMode Read39_UpdateMode(string s) {
            switch (s) {
                case "Never":
                    return Galrotro.Base.Contracts.UpdateMode.Never;
                case "Daily":
                    return Galrotro.Base.Contracts.UpdateMode.Daily;
                case "Weekly":
                    return Galrotro.Base.Contracts.UpdateMode.Weekly;
                case "Monthly":
                    return Galrotro.Base.Contracts.UpdateMode.Monthly;
                default:
                    throw this.CreateUnknownConstantException(s, typeof(Galrotro.Base.Contracts.UpdateMode));
            }
        }
    }
}
