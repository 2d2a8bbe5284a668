/*
 * Turns XML into Galrotro settings objects: switching behaviour, preferred WLANs with their WISPr
 * login and server certificate data, home-zone settings, SMS, reporting, SIM activation check, and
 * plug-in and program lists. It is one part of a partial XmlSerializationReader subclass and
 * shares its Reader and name fields with the rest of the class. Each object reader follows one
 * pattern: an optional xsi:type check and xsi:nil test, then the element's attributes, then a loop
 * over child nodes up to the matching end tag, with anything unexpected passed to UnknownNode.
 * Nested data is read by calling down a chain: Read73 calls Read72 for each PreferredWlan, Read72
 * calls Read71 for WISPr, and Read71 calls Read70 for ServerCertificate. Read74, Read75 and Read68
 * turn text into enum values. An object reader expects the reader to be on its element's start
 * tag, and once it has read the content it leaves the reader just past that element.
 */
namespace Galrotro.OPCOSerialization
{
    using System.Xml.Serialization;
    using System.Xml;
    using Galrotro.Data;
    using Galrotro.Data.OPCO;
    
    
    public partial class XmlSerializationReaderOPCO : System.Xml.Serialization.XmlSerializationReader
    {
        /// <summary>
        /// Builds a SwitchingBehaviourDef only from child elements; this element takes no
        /// attributes, so each attribute that is not a namespace declaration goes to UnknownNode.
        /// The sixteen children may come in any order, and each is taken at most once. For example,
        /// &lt;PreventWhenVpn&gt;true&lt;/PreventWhenVpn&gt; followed by
        /// &lt;PreventWhenVpn&gt;false&lt;/PreventWhenVpn&gt; leaves PreventWhenVpn true and sends
        /// the second element to the final else. Children that never appear keep whatever value the
        /// SwitchingBehaviourDef constructor gives them.
        /// </summary>
        private Galrotro.Data.OPCO.SwitchingBehaviourDef Read76_SwitchingBehaviourDef(bool isNullable, bool checkType)
        {
            // xsi:type is read only when the caller asks for a type check; the nested calls in
            // this file all pass checkType true.
            System.Xml.XmlQualifiedName xsiType = checkType ? GetXsiType() : null;
            bool isNull = false;
            // With isNullable false, as in the nested calls here, xsi:nil is not examined and the
            // element is read as an ordinary object.
            if (isNullable) isNull = ReadNull();
            // The type test runs before the nil result is used, so a nil element that declares a
            // different xsi:type still throws instead of returning null. An element with no
            // xsi:type passes, because only a type that is present is checked.
            if (checkType && !(xsiType == null))
            {
                // Names are compared by reference, not by content, so a match needs the reader's
                // string to be the very instance held in the name field. The local name and the
                // namespace must both match.
                if ((object)(xsiType.Name) != (object)(this.id164_SwitchingBehaviourDef) || (object)(xsiType.Namespace) != (object)(this.id2_Item))
                    throw CreateUnknownTypeException(xsiType);
            }
            if (isNull) return null;
            Galrotro.Data.OPCO.SwitchingBehaviourDef o = new Galrotro.Data.OPCO.SwitchingBehaviourDef();
            // One flag per child element, indexed in the order of the if-else chain below; once a
            // flag is set, later copies of that element no longer match their branch.
            bool[] paramsRead = new bool[16];
            // The attributes are walked first, while the reader sits on them; namespace
            // declarations are passed over silently.
            while (Reader.MoveToNextAttribute()) {
                if (!IsXmlnsAttribute(Reader.Name)) {
                    UnknownNode((object)o);
                }
            }
            // MoveToElement puts the reader back on the element node, which IsEmptyElement and
            // ReadStartElement need after the attribute walk.
            Reader.MoveToElement();
            // A self-closing <SwitchingBehaviourDef/> has no end tag, so Skip moves past it and
            // the object keeps its constructor defaults.
            // <SwitchingBehaviourDef></SwitchingBehaviourDef> gives the same result through the
            // loop, which stops at once on the end tag.
            if (Reader.IsEmptyElement) {
                Reader.Skip();
                return o;
            }
            // Consumes the start tag; MoveToContent then passes over whitespace, comments and
            // processing instructions, so the loop starts on a real child or on the end tag.
            Reader.ReadStartElement();
            Reader.MoveToContent();
            // Counters for CheckReaderCount, which watches that the passes of the loop keep moving
            // the reader forward.
            int whileIterations0 = 0;
            int readerCount0 = ReaderCount;
            // Stops on this element's end tag, or on None if the input runs out.
            while (Reader.NodeType != System.Xml.XmlNodeType.EndElement && Reader.NodeType != System.Xml.XmlNodeType.None) {
                // Text, CDATA or other non-element content directly inside this element is not
                // expected and takes the outer else branch.
                if (Reader.NodeType == System.Xml.XmlNodeType.Element) {
                    if (!paramsRead[0] && ((object)(Reader.LocalName) == (object)(this.id165_PreventWhenRoaming) && (object)(Reader.NamespaceURI) == (object)(this.id2_Item))) {
                        // ReadElementString returns the child's text and moves past its end tag.
                        // XmlConvert.ToBoolean accepts true, false, 1 or 0, with surrounding
                        // whitespace allowed, and throws FormatException for anything else, such
                        // as yes.
                        o.PreventWhenRoaming = System.Xml.XmlConvert.ToBoolean(Reader.ReadElementString());
                        paramsRead[0] = true;
                    }
                    else if (!paramsRead[1] && ((object)(Reader.LocalName) == (object)(this.id166_PreventWhenWebSessions) && (object)(Reader.NamespaceURI) == (object)(this.id2_Item))) {
                        o.PreventWhenWebSessions = System.Xml.XmlConvert.ToBoolean(Reader.ReadElementString());
                        paramsRead[1] = true;
                    }
                    else if (!paramsRead[2] && ((object)(Reader.LocalName) == (object)(this.id167_PreventWhenVpn) && (object)(Reader.NamespaceURI) == (object)(this.id2_Item))) {
                        o.PreventWhenVpn = System.Xml.XmlConvert.ToBoolean(Reader.ReadElementString());
                        paramsRead[2] = true;
                    }
                    else if (!paramsRead[3] && ((object)(Reader.LocalName) == (object)(this.id168_PreventWhenBusy) && (object)(Reader.NamespaceURI) == (object)(this.id2_Item))) {
                        o.PreventWhenBusy = System.Xml.XmlConvert.ToBoolean(Reader.ReadElementString());
                        paramsRead[3] = true;
                    }
                    else if (!paramsRead[4] && ((object)(Reader.LocalName) == (object)(this.id169_PreventWhenNew) && (object)(Reader.NamespaceURI) == (object)(this.id2_Item))) {
                        // Unlike the other Prevent flags, this one is an integer. ToInt32 throws
                        // FormatException on non-numeric text and OverflowException outside the
                        // Int32 range, for example on 3000000000.
                        o.PreventWhenNew = System.Xml.XmlConvert.ToInt32(Reader.ReadElementString());
                        paramsRead[4] = true;
                    }
                    else if (!paramsRead[5] && ((object)(Reader.LocalName) == (object)(this.id170_SwitchingMode) && (object)(Reader.NamespaceURI) == (object)(this.id2_Item))) {
                        // SwitchingMode and OnButtonSwitchingMode share the same text-to-enum
                        // mapper, so both accept exactly Prompt, Manual or Auto.
                        o.SwitchingMode = Read74_SwitchingBehaviourMode(Reader.ReadElementString());
                        paramsRead[5] = true;
                    }
                    else if (!paramsRead[6] && ((object)(Reader.LocalName) == (object)(this.id171_OnButtonSwitchingMode) && (object)(Reader.NamespaceURI) == (object)(this.id2_Item))) {
                        o.OnButtonSwitchingMode = Read74_SwitchingBehaviourMode(Reader.ReadElementString());
                        paramsRead[6] = true;
                    }
                    else if (!paramsRead[7] && ((object)(Reader.LocalName) == (object)(this.id172_RememberOnButtonMode) && (object)(Reader.NamespaceURI) == (object)(this.id2_Item))) {
                        o.RememberOnButtonMode = System.Xml.XmlConvert.ToBoolean(Reader.ReadElementString());
                        paramsRead[7] = true;
                    }
                    else if (!paramsRead[8] && ((object)(Reader.LocalName) == (object)(this.id173_SuspendMethod) && (object)(Reader.NamespaceURI) == (object)(this.id2_Item))) {
                        // Read75 maps the text and accepts only StepDown, Manual or SpecialManual.
                        o.SuspendMethod = Read75_AbcSuspendMethod(Reader.ReadElementString());
                        paramsRead[8] = true;
                    }
                    else if (!paramsRead[9] && ((object)(Reader.LocalName) == (object)(this.id174_StepDownPeriod) && (object)(Reader.NamespaceURI) == (object)(this.id2_Item))) {
                        // StepDownPeriod is read as a plain Int32 with no range check here, so a
                        // negative value such as -5 is stored as given.
                        o.StepDownPeriod = System.Xml.XmlConvert.ToInt32(Reader.ReadElementString());
                        paramsRead[9] = true;
                    }
                    else if (!paramsRead[10] && ((object)(Reader.LocalName) == (object)(this.id175_AutoDisconnectManual) && (object)(Reader.NamespaceURI) == (object)(this.id2_Item))) {
                        o.AutoDisconnectManual = System.Xml.XmlConvert.ToBoolean(Reader.ReadElementString());
                        paramsRead[10] = true;
                    }
                    else if (!paramsRead[11] && ((object)(Reader.LocalName) == (object)(this.id176_HasSpecialModeChange) && (object)(Reader.NamespaceURI) == (object)(this.id2_Item))) {
                        o.HasSpecialModeChange = System.Xml.XmlConvert.ToBoolean(Reader.ReadElementString());
                        paramsRead[11] = true;
                    }
                    else if (!paramsRead[12] && ((object)(Reader.LocalName) == (object)(this.id177_PromptWhenRoaming) && (object)(Reader.NamespaceURI) == (object)(this.id2_Item))) {
                        o.PromptWhenRoaming = System.Xml.XmlConvert.ToBoolean(Reader.ReadElementString());
                        paramsRead[12] = true;
                    }
                    else if (!paramsRead[13] && ((object)(Reader.LocalName) == (object)(this.id178_PromptWhenWebSessions) && (object)(Reader.NamespaceURI) == (object)(this.id2_Item))) {
                        o.PromptWhenWebSessions = System.Xml.XmlConvert.ToBoolean(Reader.ReadElementString());
                        paramsRead[13] = true;
                    }
                    else if (!paramsRead[14] && ((object)(Reader.LocalName) == (object)(this.id179_PromptWhenVpn) && (object)(Reader.NamespaceURI) == (object)(this.id2_Item))) {
                        o.PromptWhenVpn = System.Xml.XmlConvert.ToBoolean(Reader.ReadElementString());
                        paramsRead[14] = true;
                    }
                    else if (!paramsRead[15] && ((object)(Reader.LocalName) == (object)(this.id180_PromptWhenBusy) && (object)(Reader.NamespaceURI) == (object)(this.id2_Item))) {
                        o.PromptWhenBusy = System.Xml.XmlConvert.ToBoolean(Reader.ReadElementString());
                        paramsRead[15] = true;
                    }
                    else {
                        // Reached for an element whose name is not in the chain, or whose flag is
                        // already set; the string lists the expected names for the UnknownNode
                        // report.
                        UnknownNode((object)o, ":PreventWhenRoaming, :PreventWhenWebSessions, :PreventWhenVpn, :PreventWhenBusy, :PreventWhenNew, :SwitchingMode, :OnButtonSwitchingMode, :RememberOnButtonMode, :SuspendMethod, :StepDownPeriod, :AutoDisconnectManual, :HasSpecialModeChange, :PromptWhenRoaming, :PromptWhenWebSessions, :PromptWhenVpn, :PromptWhenBusy");
                    }
                }
                else {
                    // Non-element nodes, such as stray text, are reported with the same list of
                    // expected names.
                    UnknownNode((object)o, ":PreventWhenRoaming, :PreventWhenWebSessions, :PreventWhenVpn, :PreventWhenBusy, :PreventWhenNew, :SwitchingMode, :OnButtonSwitchingMode, :RememberOnButtonMode, :SuspendMethod, :StepDownPeriod, :AutoDisconnectManual, :HasSpecialModeChange, :PromptWhenRoaming, :PromptWhenWebSessions, :PromptWhenVpn, :PromptWhenBusy");
                }
                // Passes over whitespace and comments after the node just handled, so the while
                // test sees the next child or the end tag.
                Reader.MoveToContent();
                CheckReaderCount(ref whileIterations0, ref readerCount0);
            }
            // Consumes the closing tag, so the caller continues after this element.
            ReadEndElement();
            return o;
        }
        
        /// <summary>
        /// Maps SuspendMethod text to AbcSuspendMethod by exact, case-sensitive match. The text is
        /// not trimmed, so stepdown or " Manual" with a leading space throws through
        /// CreateUnknownConstantException.
        /// </summary>
        private Galrotro.Data.AbcSuspendMethod Read75_AbcSuspendMethod(string s)
        {
            switch (s) {
                case @"StepDown": return Galrotro.Data.AbcSuspendMethod.StepDown;
                case @"Manual": return Galrotro.Data.AbcSuspendMethod.Manual;
                case @"SpecialManual": return Galrotro.Data.AbcSuspendMethod.SpecialManual;
                default: throw CreateUnknownConstantException(s, typeof(Galrotro.Data.AbcSuspendMethod));
            }
        }
        
        /// <summary>
        /// Maps text to SwitchingBehaviourMode in the same way: Prompt, Manual and Auto map one to
        /// one, and anything else throws. Manual is valid here and in AbcSuspendMethod, and which
        /// enum it becomes depends only on which mapper the caller uses.
        /// </summary>
        private Galrotro.Data.SwitchingBehaviourMode Read74_SwitchingBehaviourMode(string s)
        {
            switch (s) {
                case @"Prompt": return Galrotro.Data.SwitchingBehaviourMode.Prompt;
                case @"Manual": return Galrotro.Data.SwitchingBehaviourMode.Manual;
                case @"Auto": return Galrotro.Data.SwitchingBehaviourMode.Auto;
                default: throw CreateUnknownConstantException(s, typeof(Galrotro.Data.SwitchingBehaviourMode));
            }
        }
        
        /// <summary>
        /// Reads a PreferredWlans element as a list: each PreferredWlan child is read by Read72 and
        /// appended in document order. There is no flag array, so there is no limit on the count,
        /// and repeated entries are kept.
        /// </summary>
        private Galrotro.Data.PreferredWlans Read73_PreferredWlans(bool isNullable, bool checkType)
        {
            System.Xml.XmlQualifiedName xsiType = checkType ? GetXsiType() : null;
            bool isNull = false;
            if (isNullable) isNull = ReadNull();
            if (checkType && !(xsiType == null))
            {
                // Only the PreferredWlans type name in the matching namespace is accepted; any
                // other declared xsi:type throws CreateUnknownTypeException.
                if ((object)(xsiType.Name) != (object)(this.id181_PreferredWlans) || (object)(xsiType.Namespace) != (object)(this.id2_Item))
                    throw CreateUnknownTypeException(xsiType);
            }
            if (isNull) return null;
            Galrotro.Data.PreferredWlans o = new Galrotro.Data.PreferredWlans();
            // The list is created before the attribute walk and the empty-element check, so a
            // self-closing PreferredWlans still gives an empty list rather than null.
            if (o.PreferredWlan == null) o.PreferredWlan = new System.Collections.Generic.List<Galrotro.Data.PreferredWlan >();
            // a_0 refers to the list object that o.PreferredWlan holds after the line above, so
            // each Add below fills that property directly.
            System.Collections.Generic.List<Galrotro.Data.PreferredWlan > a_0 = (System.Collections.Generic.List<Galrotro.Data.PreferredWlan >)o.PreferredWlan;
            while (Reader.MoveToNextAttribute()) {
                if (!IsXmlnsAttribute(Reader.Name)) {
                    UnknownNode((object)o);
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
            while (Reader.NodeType != System.Xml.XmlNodeType.EndElement && Reader.NodeType != System.Xml.XmlNodeType.None) {
                if (Reader.NodeType == System.Xml.XmlNodeType.Element) {
                    if ((object)(Reader.LocalName) == (object)(this.id162_PreferredWlan) && (object)(Reader.NamespaceURI) == (object)(this.id2_Item)) {
                        // Read72 is called with checkType true, so a child carrying an xsi:type
                        // other than PreferredWlan throws.
                        if ((object)(a_0) == null) Reader.Skip(); else a_0.Add(Read72_PreferredWlan(false, true));
                    }
                    else {
                        // Any other child element is reported, with PreferredWlan as the only
                        // expected name.
                        UnknownNode((object)o, ":PreferredWlan");
                    }
                }
                else {
                    UnknownNode((object)o, ":PreferredWlan");
                }
                Reader.MoveToContent();
                CheckReaderCount(ref whileIterations1, ref readerCount1);
            }
            ReadEndElement();
            return o;
        }
        
        /// <summary>
        /// Reads a PreferredWlan: SSID, Authentication and FileName come from attributes, and
        /// optional WISPr data comes from a single child element. The four flags cover the three
        /// attributes and the WISPr child. Attribute values are taken as given from Reader.Value;
        /// only Authentication is converted, through Read68.
        /// </summary>
        private Galrotro.Data.PreferredWlan Read72_PreferredWlan(bool isNullable, bool checkType)
        {
            System.Xml.XmlQualifiedName xsiType = checkType ? GetXsiType() : null;
            bool isNull = false;
            if (isNullable) isNull = ReadNull();
            if (checkType && !(xsiType == null))
            {
                if ((object)(xsiType.Name) != (object)(this.id162_PreferredWlan) || (object)(xsiType.Namespace) != (object)(this.id2_Item))
                    throw CreateUnknownTypeException(xsiType);
            }
            if (isNull) return null;
            Galrotro.Data.PreferredWlan o = new Galrotro.Data.PreferredWlan();
            bool[] paramsRead = new bool[4];
            while (Reader.MoveToNextAttribute()) {
                // An attribute matches only if its local name and namespace both match the name
                // fields, and each attribute is taken at most once.
                if (!paramsRead[0] && ((object)(Reader.LocalName) == (object)(this.id182_SSID) && (object)(Reader.NamespaceURI) == (object)(this.id2_Item))) {
                    // No trimming or validation is done here; an empty SSID attribute gives an
                    // empty string.
                    o.Ssid = Reader.Value;
                    paramsRead[0] = true;
                }
                else if (!paramsRead[1] && ((object)(Reader.LocalName) == (object)(this.id183_Authentication) && (object)(Reader.NamespaceURI) == (object)(this.id2_Item))) {
                    // Authentication must be None or WISPr; any other value throws from Read68
                    // before the rest of the element is read.
                    o.Authentication = Read68_WlanAuthentication(Reader.Value);
                    paramsRead[1] = true;
                }
                else if (!paramsRead[2] && ((object)(Reader.LocalName) == (object)(this.id184_FileName) && (object)(Reader.NamespaceURI) == (object)(this.id2_Item))) {
                    o.FileName = Reader.Value;
                    paramsRead[2] = true;
                }
                else if (!IsXmlnsAttribute(Reader.Name)) {
                    UnknownNode((object)o, ":SSID, :Authentication, :FileName");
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
            while (Reader.NodeType != System.Xml.XmlNodeType.EndElement && Reader.NodeType != System.Xml.XmlNodeType.None) {
                if (Reader.NodeType == System.Xml.XmlNodeType.Element) {
                    // Only one WISPr child is accepted; a second one goes to UnknownNode and does
                    // not replace the first.
                    if (!paramsRead[3] && ((object)(Reader.LocalName) == (object)(this.id185_WISPr) && (object)(Reader.NamespaceURI) == (object)(this.id2_Item))) {
                        // Read71 reads the whole WISPr subtree and leaves the reader after its end
                        // tag, so the loop continues with the next sibling.
                        o.WISPr = Read71_WISPrData(false, true);
                        paramsRead[3] = true;
                    }
                    else {
                        UnknownNode((object)o, ":WISPr");
                    }
                }
                else {
                    UnknownNode((object)o, ":WISPr");
                }
                Reader.MoveToContent();
                CheckReaderCount(ref whileIterations2, ref readerCount2);
            }
            ReadEndElement();
            return o;
        }
        
        /// <summary>
        /// Reads WISPr settings: Authentication and Login come from attributes, and at most one
        /// ServerCertificate child is read by Read70. Authentication uses the same Read68 mapping
        /// as the PreferredWlan attribute, so only None or WISPr are allowed.
        /// </summary>
        private Galrotro.Data.WISPrData Read71_WISPrData(bool isNullable, bool checkType)
        {
            System.Xml.XmlQualifiedName xsiType = checkType ? GetXsiType() : null;
            bool isNull = false;
            if (isNullable) isNull = ReadNull();
            if (checkType && !(xsiType == null))
            {
                if ((object)(xsiType.Name) != (object)(this.id186_WISPrData) || (object)(xsiType.Namespace) != (object)(this.id2_Item))
                    throw CreateUnknownTypeException(xsiType);
            }
            if (isNull) return null;
            Galrotro.Data.WISPrData o = new Galrotro.Data.WISPrData();
            bool[] paramsRead = new bool[3];
            while (Reader.MoveToNextAttribute()) {
                // A matching Authentication attribute is stored through a WlanAuth-typed view of
                // the object on the next line.
                if (!paramsRead[0] && ((object)(Reader.LocalName) == (object)(this.id183_Authentication) && (object)(Reader.NamespaceURI) == (object)(this.id2_Item))) {
                    ((Galrotro.Data.WlanAuth)o).Authentication = Read68_WlanAuthentication(Reader.Value);
                    paramsRead[0] = true;
                }
                else if (!paramsRead[1] && ((object)(Reader.LocalName) == (object)(this.id91_Login) && (object)(Reader.NamespaceURI) == (object)(this.id2_Item))) {
                    // Login is stored as the raw attribute text.
                    o.Login = Reader.Value;
                    paramsRead[1] = true;
                }
                else if (!IsXmlnsAttribute(Reader.Name)) {
                    UnknownNode((object)o, ":Authentication, :Login");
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
            while (Reader.NodeType != System.Xml.XmlNodeType.EndElement && Reader.NodeType != System.Xml.XmlNodeType.None) {
                if (Reader.NodeType == System.Xml.XmlNodeType.Element) {
                    // A repeated ServerCertificate child goes to UnknownNode; the first one read
                    // stays.
                    if (!paramsRead[2] && ((object)(Reader.LocalName) == (object)(this.id187_ServerCertificate) && (object)(Reader.NamespaceURI) == (object)(this.id2_Item))) {
                        o.ServerCertificate = Read70_ServerCertificateData(false, true);
                        paramsRead[2] = true;
                    }
                    else {
                        UnknownNode((object)o, ":ServerCertificate");
                    }
                }
                else {
                    UnknownNode((object)o, ":ServerCertificate");
                }
                Reader.MoveToContent();
                CheckReaderCount(ref whileIterations3, ref readerCount3);
            }
            ReadEndElement();
            return o;
        }
        
        /// <summary>
        /// Reads ServerCertificateData only from the Fingerprint and PublicKey attributes. Both are
        /// kept as raw strings, with no decoding or format check. The element takes no children:
        /// the loop below sends each child node to UnknownNode with an empty list of expected
        /// names.
        /// </summary>
        private Galrotro.Data.ServerCertificateData Read70_ServerCertificateData(bool isNullable, bool checkType)
        {
            System.Xml.XmlQualifiedName xsiType = checkType ? GetXsiType() : null;
            bool isNull = false;
            if (isNullable) isNull = ReadNull();
            if (checkType && !(xsiType == null))
            {
                if ((object)(xsiType.Name) != (object)(this.id188_ServerCertificateData) || (object)(xsiType.Namespace) != (object)(this.id2_Item))
                    throw CreateUnknownTypeException(xsiType);
            }
            if (isNull) return null;
            Galrotro.Data.ServerCertificateData o = new Galrotro.Data.ServerCertificateData();
            bool[] paramsRead = new bool[2];
            while (Reader.MoveToNextAttribute()) {
                if (!paramsRead[0] && ((object)(Reader.LocalName) == (object)(this.id189_Fingerprint) && (object)(Reader.NamespaceURI) == (object)(this.id2_Item))) {
                    // A missing Fingerprint or PublicKey attribute leaves that property at its
                    // constructor value.
                    o.Fingerprint = Reader.Value;
                    paramsRead[0] = true;
                }
                else if (!paramsRead[1] && ((object)(Reader.LocalName) == (object)(this.id190_PublicKey) && (object)(Reader.NamespaceURI) == (object)(this.id2_Item))) {
                    o.PublicKey = Reader.Value;
                    paramsRead[1] = true;
                }
                else if (!IsXmlnsAttribute(Reader.Name)) {
                    UnknownNode((object)o, ":Fingerprint, :PublicKey");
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
            while (Reader.NodeType != System.Xml.XmlNodeType.EndElement && Reader.NodeType != System.Xml.XmlNodeType.None) {
                if (Reader.NodeType == System.Xml.XmlNodeType.Element) {
                    // No child element belongs to this type, so the list of expected names is
                    // empty.
                    UnknownNode((object)o, "");
                }
                else {
                    UnknownNode((object)o, "");
                }
                Reader.MoveToContent();
                CheckReaderCount(ref whileIterations4, ref readerCount4);
            }
            ReadEndElement();
            return o;
        }
        
        /// <summary>
        /// Maps authentication text to WlanAuthentication. Only the exact strings None and WISPr
        /// are accepted; a difference in case or whitespace throws. Both the PreferredWlan and
        /// WISPrData attributes are routed here.
        /// </summary>
        private Galrotro.Data.WlanAuthentication Read68_WlanAuthentication(string s)
        {
            switch (s) {
                case @"None": return Galrotro.Data.WlanAuthentication.None;
                case @"WISPr": return Galrotro.Data.WlanAuthentication.WISPr;
                default: throw CreateUnknownConstantException(s, typeof(Galrotro.Data.WlanAuthentication));
            }
        }
        
        /// <summary>
        /// Reads HomeZoneSettings: Url, Enabled, UserOnOff and Timeout come from attributes, and an
        /// optional InSMS child is read by Read43_InSMSDef. Attributes missing from the element
        /// leave the constructor values in place.
        /// </summary>
        private Galrotro.Data.HomeZoneSettings Read67_HomeZoneSettings(bool isNullable, bool checkType)
        {
            System.Xml.XmlQualifiedName xsiType = checkType ? GetXsiType() : null;
            bool isNull = false;
            if (isNullable) isNull = ReadNull();
            if (checkType && !(xsiType == null))
            {
                if ((object)(xsiType.Name) != (object)(this.id191_HomeZoneSettings) || (object)(xsiType.Namespace) != (object)(this.id2_Item))
                    throw CreateUnknownTypeException(xsiType);
            }
            if (isNull) return null;
            Galrotro.Data.HomeZoneSettings o = new Galrotro.Data.HomeZoneSettings();
            bool[] paramsRead = new bool[5];
            while (Reader.MoveToNextAttribute()) {
                if (!paramsRead[0] && ((object)(Reader.LocalName) == (object)(this.id49_Url) && (object)(Reader.NamespaceURI) == (object)(this.id2_Item))) {
                    o.Url = Reader.Value;
                    paramsRead[0] = true;
                }
                else if (!paramsRead[1] && ((object)(Reader.LocalName) == (object)(this.id31_Enabled) && (object)(Reader.NamespaceURI) == (object)(this.id2_Item))) {
                    // Enabled and UserOnOff are separate booleans, both parsed with
                    // XmlConvert.ToBoolean; for example, Enabled="1" gives true.
                    o.Enabled = System.Xml.XmlConvert.ToBoolean(Reader.Value);
                    paramsRead[1] = true;
                }
                else if (!paramsRead[2] && ((object)(Reader.LocalName) == (object)(this.id192_UserOnOff) && (object)(Reader.NamespaceURI) == (object)(this.id2_Item))) {
                    o.UserOnOff = System.Xml.XmlConvert.ToBoolean(Reader.Value);
                    paramsRead[2] = true;
                }
                else if (!paramsRead[3] && ((object)(Reader.LocalName) == (object)(this.id72_Timeout) && (object)(Reader.NamespaceURI) == (object)(this.id2_Item))) {
                    // Timeout is parsed as Int32 with no unit or range applied here; Timeout="abc"
                    // throws FormatException.
                    o.Timeout = System.Xml.XmlConvert.ToInt32(Reader.Value);
                    paramsRead[3] = true;
                }
                else if (!IsXmlnsAttribute(Reader.Name)) {
                    UnknownNode((object)o, ":Url, :Enabled, :UserOnOff, :Timeout");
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
            while (Reader.NodeType != System.Xml.XmlNodeType.EndElement && Reader.NodeType != System.Xml.XmlNodeType.None) {
                if (Reader.NodeType == System.Xml.XmlNodeType.Element) {
                    // The InSMS child is read once; a later InSMS element is reported as unknown.
                    if (!paramsRead[4] && ((object)(Reader.LocalName) == (object)(this.id76_InSMS) && (object)(Reader.NamespaceURI) == (object)(this.id2_Item))) {
                        o.InSMS = Read43_InSMSDef(false, true);
                        paramsRead[4] = true;
                    }
                    else {
                        UnknownNode((object)o, ":InSMS");
                    }
                }
                else {
                    UnknownNode((object)o, ":InSMS");
                }
                Reader.MoveToContent();
                CheckReaderCount(ref whileIterations5, ref readerCount5);
            }
            ReadEndElement();
            return o;
        }
        
        /// <summary>
        /// Reads SMS settings only from attributes, and no child element is expected. The
        /// MessageValidity attribute fills the MaximumMessageValidity property, so the XML name and
        /// the member name differ.
        /// </summary>
        private Galrotro.Data.OPCO.SMS Read66_SMS(bool isNullable, bool checkType)
        {
            System.Xml.XmlQualifiedName xsiType = checkType ? GetXsiType() : null;
            bool isNull = false;
            if (isNullable) isNull = ReadNull();
            if (checkType && !(xsiType == null))
            {
                if ((object)(xsiType.Name) != (object)(this.id193_SMS) || (object)(xsiType.Namespace) != (object)(this.id2_Item))
                    throw CreateUnknownTypeException(xsiType);
            }
            if (isNull) return null;
            Galrotro.Data.OPCO.SMS o = new Galrotro.Data.OPCO.SMS();
            bool[] paramsRead = new bool[3];
            while (Reader.MoveToNextAttribute()) {
                if (!paramsRead[0] && ((object)(Reader.LocalName) == (object)(this.id194_NotificationTime) && (object)(Reader.NamespaceURI) == (object)(this.id2_Item))) {
                    o.NotificationTime = System.Xml.XmlConvert.ToInt32(Reader.Value);
                    paramsRead[0] = true;
                }
                else if (!paramsRead[1] && ((object)(Reader.LocalName) == (object)(this.id195_MessageValidity) && (object)(Reader.NamespaceURI) == (object)(this.id2_Item))) {
                    // The match is on the XML name MessageValidity, so changing the name field or
                    // the document's attribute name breaks the link to MaximumMessageValidity.
                    o.MaximumMessageValidity = System.Xml.XmlConvert.ToInt32(Reader.Value);
                    paramsRead[1] = true;
                }
                else if (!paramsRead[2] && ((object)(Reader.LocalName) == (object)(this.id196_LeaveCopyOnSIM) && (object)(Reader.NamespaceURI) == (object)(this.id2_Item))) {
                    // LeaveCopyOnSIM uses the same boolean parsing as the other flags, so a value
                    // such as Yes throws FormatException.
                    o.LeaveCopyOnSIM = System.Xml.XmlConvert.ToBoolean(Reader.Value);
                    paramsRead[2] = true;
                }
                else if (!IsXmlnsAttribute(Reader.Name)) {
                    UnknownNode((object)o, ":NotificationTime, :MessageValidity, :LeaveCopyOnSIM");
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
            while (Reader.NodeType != System.Xml.XmlNodeType.EndElement && Reader.NodeType != System.Xml.XmlNodeType.None) {
                if (Reader.NodeType == System.Xml.XmlNodeType.Element) {
                    // Each child node is unknown for this type and goes to UnknownNode, which
                    // reports it with an empty list of expected names.
                    UnknownNode((object)o, "");
                }
                else {
                    UnknownNode((object)o, "");
                }
                Reader.MoveToContent();
                CheckReaderCount(ref whileIterations6, ref readerCount6);
            }
            ReadEndElement();
            return o;
        }
        
        /// <summary>
        /// Reads four boolean Reporting flags from attributes, and the element takes no children.
        /// An attribute that is left out keeps its constructor value, so &lt;Reporting
        /// LAC="true"/&gt; sets only LAC.
        /// </summary>
        private Galrotro.Data.OPCO.Reporting Read65_Reporting(bool isNullable, bool checkType)
        {
            System.Xml.XmlQualifiedName xsiType = checkType ? GetXsiType() : null;
            bool isNull = false;
            if (isNullable) isNull = ReadNull();
            if (checkType && !(xsiType == null))
            {
                if ((object)(xsiType.Name) != (object)(this.id197_Reporting) || (object)(xsiType.Namespace) != (object)(this.id2_Item))
                    throw CreateUnknownTypeException(xsiType);
            }
            if (isNull) return null;
            Galrotro.Data.OPCO.Reporting o = new Galrotro.Data.OPCO.Reporting();
            bool[] paramsRead = new bool[4];
            while (Reader.MoveToNextAttribute()) {
                if (!paramsRead[0] && ((object)(Reader.LocalName) == (object)(this.id198_PrivacyDenied) && (object)(Reader.NamespaceURI) == (object)(this.id2_Item))) {
                    o.PrivacyDenied = System.Xml.XmlConvert.ToBoolean(Reader.Value);
                    paramsRead[0] = true;
                }
                else if (!paramsRead[1] && ((object)(Reader.LocalName) == (object)(this.id199_LAC) && (object)(Reader.NamespaceURI) == (object)(this.id2_Item))) {
                    o.LAC = System.Xml.XmlConvert.ToBoolean(Reader.Value);
                    paramsRead[1] = true;
                }
                else if (!paramsRead[2] && ((object)(Reader.LocalName) == (object)(this.id200_Cell) && (object)(Reader.NamespaceURI) == (object)(this.id2_Item))) {
                    o.Cell = System.Xml.XmlConvert.ToBoolean(Reader.Value);
                    paramsRead[2] = true;
                }
                else if (!paramsRead[3] && ((object)(Reader.LocalName) == (object)(this.id201_APN) && (object)(Reader.NamespaceURI) == (object)(this.id2_Item))) {
                    o.APN = System.Xml.XmlConvert.ToBoolean(Reader.Value);
                    paramsRead[3] = true;
                }
                else if (!IsXmlnsAttribute(Reader.Name)) {
                    UnknownNode((object)o, ":PrivacyDenied, :LAC, :Cell, :APN");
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
            while (Reader.NodeType != System.Xml.XmlNodeType.EndElement && Reader.NodeType != System.Xml.XmlNodeType.None) {
                if (Reader.NodeType == System.Xml.XmlNodeType.Element) {
                    UnknownNode((object)o, "");
                }
                else {
                    UnknownNode((object)o, "");
                }
                Reader.MoveToContent();
                CheckReaderCount(ref whileIterations7, ref readerCount7);
            }
            ReadEndElement();
            return o;
        }
        
        /// <summary>
        /// Reads SimActivationCheck from three text children, Phone, Url and Email, in any order
        /// and each at most once. Unlike HomeZoneSettings, Url is a child element here, not an
        /// attribute. Each attribute that is not a namespace declaration is reported as unknown.
        /// </summary>
        private Galrotro.Data.OPCO.SimActivationCheck Read64_SimActivationCheck(bool isNullable, bool checkType)
        {
            System.Xml.XmlQualifiedName xsiType = checkType ? GetXsiType() : null;
            bool isNull = false;
            if (isNullable) isNull = ReadNull();
            if (checkType && !(xsiType == null))
            {
                if ((object)(xsiType.Name) != (object)(this.id202_SimActivationCheck) || (object)(xsiType.Namespace) != (object)(this.id2_Item))
                    throw CreateUnknownTypeException(xsiType);
            }
            if (isNull) return null;
            Galrotro.Data.OPCO.SimActivationCheck o = new Galrotro.Data.OPCO.SimActivationCheck();
            bool[] paramsRead = new bool[3];
            while (Reader.MoveToNextAttribute()) {
                if (!IsXmlnsAttribute(Reader.Name)) {
                    UnknownNode((object)o);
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
            while (Reader.NodeType != System.Xml.XmlNodeType.EndElement && Reader.NodeType != System.Xml.XmlNodeType.None) {
                if (Reader.NodeType == System.Xml.XmlNodeType.Element) {
                    if (!paramsRead[0] && ((object)(Reader.LocalName) == (object)(this.id203_Phone) && (object)(Reader.NamespaceURI) == (object)(this.id2_Item))) {
                        // ReadElementString returns the element's text content and throws if the
                        // element contains child elements; an empty <Phone/> gives an empty
                        // string.
                        o.Phone = Reader.ReadElementString();
                        paramsRead[0] = true;
                    }
                    else if (!paramsRead[1] && ((object)(Reader.LocalName) == (object)(this.id49_Url) && (object)(Reader.NamespaceURI) == (object)(this.id2_Item))) {
                        o.Url = Reader.ReadElementString();
                        paramsRead[1] = true;
                    }
                    else if (!paramsRead[2] && ((object)(Reader.LocalName) == (object)(this.id204_Email) && (object)(Reader.NamespaceURI) == (object)(this.id2_Item))) {
                        o.Email = Reader.ReadElementString();
                        paramsRead[2] = true;
                    }
                    else {
                        UnknownNode((object)o, ":Phone, :Url, :Email");
                    }
                }
                else {
                    UnknownNode((object)o, ":Phone, :Url, :Email");
                }
                Reader.MoveToContent();
                CheckReaderCount(ref whileIterations8, ref readerCount8);
            }
            ReadEndElement();
            return o;
        }
        
        /// <summary>
        /// Reads a QualaliaPlugins element as a list of QualaliaPlugin entries. Each entry is read
        /// by Read35_QualaliaPlugin and appended in document order. The list is created before any
        /// reading, so an empty element gives an empty PluginList.
        /// </summary>
        private Galrotro.Data.QualaliaPlugins Read63_QualaliaPlugins(bool isNullable, bool checkType)
        {
            System.Xml.XmlQualifiedName xsiType = checkType ? GetXsiType() : null;
            bool isNull = false;
            if (isNullable) isNull = ReadNull();
            if (checkType && !(xsiType == null))
            {
                if ((object)(xsiType.Name) != (object)(this.id205_QualaliaPlugins) || (object)(xsiType.Namespace) != (object)(this.id2_Item))
                    throw CreateUnknownTypeException(xsiType);
            }
            if (isNull) return null;
            Galrotro.Data.QualaliaPlugins o = new Galrotro.Data.QualaliaPlugins();
            if (o.PluginList == null) o.PluginList = new System.Collections.Generic.List<Galrotro.Data.QualaliaPlugin >();
            // a_0 refers to the list object that o.PluginList holds after the line above, so each
            // entry appended below lands in that property.
            System.Collections.Generic.List<Galrotro.Data.QualaliaPlugin > a_0 = (System.Collections.Generic.List<Galrotro.Data.QualaliaPlugin >)o.PluginList;
            while (Reader.MoveToNextAttribute()) {
                if (!IsXmlnsAttribute(Reader.Name)) {
                    UnknownNode((object)o);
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
            while (Reader.NodeType != System.Xml.XmlNodeType.EndElement && Reader.NodeType != System.Xml.XmlNodeType.None) {
                if (Reader.NodeType == System.Xml.XmlNodeType.Element) {
                    if ((object)(Reader.LocalName) == (object)(this.id57_QualaliaPlugin) && (object)(Reader.NamespaceURI) == (object)(this.id2_Item)) {
                        // The child element is named QualaliaPlugin, but the list it fills is the
                        // PluginList property; each entry is read with checkType true.
                        if ((object)(a_0) == null) Reader.Skip(); else a_0.Add(Read35_QualaliaPlugin(false, true));
                    }
                    else {
                        UnknownNode((object)o, ":QualaliaPlugin");
                    }
                }
                else {
                    UnknownNode((object)o, ":QualaliaPlugin");
                }
                Reader.MoveToContent();
                CheckReaderCount(ref whileIterations9, ref readerCount9);
            }
            ReadEndElement();
            return o;
        }
        
        /// <summary>
        /// This works like the plug-in list. Each QualaliaProgram child is appended in order, and any
        /// other child goes to UnknownNode.
        /// </summary>
        private Galrotro.Data.QualaliaPrograms Read62_QualaliaPrograms(bool isNullable, bool checkType)
        {
            System.Xml.XmlQualifiedName xsiType = checkType ? GetXsiType() : null;
            bool isNull = false;
            if (isNullable) isNull = ReadNull();
            if (checkType && !(xsiType == null))
            {
                // Only the QualaliaPrograms type name in the matching namespace is accepted; any
                // other declared xsi:type throws.
                if ((object)(xsiType.Name) != (object)(this.id206_QualaliaPrograms) || (object)(xsiType.Namespace) != (object)(this.id2_Item))
                    throw CreateUnknownTypeException(xsiType);
            }
            if (isNull) return null;
            Galrotro.Data.QualaliaPrograms o = new Galrotro.Data.QualaliaPrograms();
            // Created here so that an empty or self-closing QualaliaPrograms element still yields an
            // empty ProgramList.
            if (o.ProgramList == null) o.ProgramList = new System.Collections.Generic.List<Galrotro.Data.QualaliaProgram >();
            // a_0 refers to the list object that o.ProgramList holds after the line above, so each
            // entry appended below lands in that property.
            System.Collections.Generic.List<Galrotro.Data.QualaliaProgram > a_0 = (System.Collections.Generic.List<Galrotro.Data.QualaliaProgram >)o.ProgramList;
            while (Reader.MoveToNextAttribute()) {
                if (!IsXmlnsAttribute(Reader.Name)) {
                    UnknownNode((object)o);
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
            while (Reader.NodeType != System.Xml.XmlNodeType.EndElement && Reader.NodeType != System.Xml.XmlNodeType.None) {
                if (Reader.NodeType == System.Xml.XmlNodeType.Element) {
                    if ((object)(Reader.LocalName) == (object)(this.id207_QualaliaProgram) && (object)(Reader.NamespaceURI) == (object)(this.id2_Item)) {
                        // Read61_QualaliaProgram is called with checkType true, so a child with
                        // another xsi:type throws; repeated entries are all kept.
                        if ((object)(a_0) == null) Reader.Skip(); else a_0.Add(Read61_QualaliaProgram(false, true));
                    }
                    else {
                        UnknownNode((object)o, ":QualaliaProgram");
                    }
                }
                else {
                    UnknownNode((object)o, ":QualaliaProgram");
                }
                Reader.MoveToContent();
                CheckReaderCount(ref whileIterations10, ref readerCount10);
            }
            // Consumes the closing QualaliaPrograms tag, so the caller continues after this
            // element.
            ReadEndElement();
            return o;
        }
    }
}
