/*
 * Builds platform configuration objects from XML: SMS and USSD definitions, own-number and
 * registration settings, dial-up connections and several enumerations. Each object reader checks
 * an optional xsi:type against its own type name, creates the object, reads its attributes, then
 * walks its child elements. Nested elements go to the matching reader; for example, the
 * SpecialSMSDef reader sends each Incoming child to the InSMSDef reader, and the DialUpDef reader
 * sends its DialUpConnections child to a reader that collects DialUpConnection items. Enumeration
 * readers map an exact, case-sensitive string to a member and throw for anything else. All readers
 * share the base class's XmlReader, so each one must leave the reader just past the element it
 * consumed; otherwise the caller's loop would misread the next sibling.
 */
namespace Galrotro.Serializer.OPCO
{
    using System.Xml.Serialization;
    using System.Xml.Schema;
    using System;
    using System.Xml;
    using System.Collections.Generic;
    

    public partial class XmlSerializationReaderOPCO : System.Xml.Serialization.XmlSerializationReader {
        
        /// <summary>
        /// Reads one element into a new InSMSDef. Nine members come from attributes and four from
        /// optional child elements. When isNullable is set, xsi:nil yields null, and when checkType
        /// is set, any xsi:type must name InSMSDef. The SpecialSMSDef reader calls it for each
        /// Incoming element and the OwnNumberDef reader calls it for InSMS; both pass false and
        /// true.
        /// </summary>
        private Galrotro.Platform.InSMSDef Read37_InSMSDef(bool isNullable, bool checkType) {
            // The type name is fetched only when checkType is set. A null result means the element
            // has no xsi:type, which the test below accepts.
            System.Xml.XmlQualifiedName xsiType = checkType ? this.GetXsiType() : null;
            bool isNull = false;
            if (isNullable) {
                // When xsi:nil is true, ReadNull consumes the element, so the null return below
                // already leaves the reader past it.
                isNull = this.ReadNull();
            }
            // The casts to object make these reference comparisons. They match only when the
            // reader hands back the same string instances the id fields hold. An xsi:type naming
            // any other type, a subtype included, is rejected here.
            if (((checkType 
                        && (xsiType != null)) 
                        && (((object)xsiType.Name != (object)this.id75_InSMSDef) 
                        || ((object)xsiType.Namespace != (object)this.id2_Item)))) {
                throw this.CreateUnknownTypeException(xsiType);
            }
            if (isNull) {
                return null;
            }
            // The object is created before any attribute is read, so UnknownNode can be given it
            // as the target of a stray attribute.
            Galrotro.Platform.InSMSDef o = new Galrotro.Platform.InSMSDef();
            // There are thirteen flags, one per member: slots 0 to 8 for attributes and 9 to 12
            // for child elements. Once a flag is set, that member is not matched again. A repeated
            // attribute or element therefore falls through to the unknown-node branch instead of
            // overwriting the first value.
            bool[] paramsRead = new bool[13];
            // Visits each attribute of the element in turn. The reader stays on attribute nodes
            // until MoveToElement below.
            while (Reader.MoveToNextAttribute()) {
                           if (!paramsRead[0] && ((object)Reader.LocalName == (object)id40_Enabled && (object)Reader.NamespaceURI == (object)id2_Item)) {
                                // XmlConvert.ToBoolean accepts only true, false, 1 or 0 after
                                // trimming whitespace. Any other text, for example True, throws
                                // FormatException.
                                o.Enabled = System.Xml.XmlConvert.ToBoolean(Reader.Value);
                                paramsRead[0] = true;
                            }
                            else if (!paramsRead[1] && ((object)Reader.LocalName == (object)id73_Number && (object)Reader.NamespaceURI == (object)id2_Item))
                            {
                                // Plain string attributes are stored exactly as they appear, with
                                // no conversion.
                                o.Number = Reader.Value;
                                paramsRead[1] = true;
                            }
                            else if (!paramsRead[2] && ((object)Reader.LocalName == (object)id76_InBox && (object)Reader.NamespaceURI == (object)id2_Item))
                            {
                                o.InBox = System.Xml.XmlConvert.ToBoolean(Reader.Value);
                                paramsRead[2] = true;
                            }
                            else if (!paramsRead[3] && ((object)Reader.LocalName == (object)id69_ReportError && (object)Reader.NamespaceURI == (object)id2_Item))
                            {
                                o.ReportError = System.Xml.XmlConvert.ToBoolean(Reader.Value);
                                paramsRead[3] = true;
                            }
                            else if (!paramsRead[4] && ((object)Reader.LocalName == (object)id77_Notification && (object)Reader.NamespaceURI == (object)id2_Item))
                            {
                                // Enumeration attributes go through the string readers in this
                                // class, so an unlisted value such as yes throws instead of
                                // falling back to a default.
                                o.Notification = this.Read35_L0SmsNotification(Reader.Value);
                                paramsRead[4] = true;
                            }
                            else if (!paramsRead[5] && ((object)Reader.LocalName == (object)id70_OKPattern && (object)Reader.NamespaceURI == (object)id2_Item))
                            {
                                o.OKPattern = Reader.Value;
                                paramsRead[5] = true;
                            }
                            else if (!paramsRead[6] && ((object)Reader.LocalName == (object)id41_Action && (object)Reader.NamespaceURI == (object)id2_Item))
                            {
                                // Action is converted by Read27_MessagePostAction, which decides
                                // the accepted spellings.
                                o.Action = this.Read27_MessagePostAction(Reader.Value);
                                paramsRead[6] = true;
                            }
                            else if (!paramsRead[7] && ((object)Reader.LocalName == (object)id78_Class && (object)Reader.NamespaceURI == (object)id2_Item))
                            {
                                // Class is converted by Read36_L0MessageClass below, so only its
                                // four exact names are accepted.
                                o.Class = this.Read36_L0MessageClass(Reader.Value);
                                paramsRead[7] = true;
                            }
                            else if (!paramsRead[8] && ((object)Reader.LocalName == (object)id65_EventID && (object)Reader.NamespaceURI == (object)id2_Item))
                            {
                                o.EventID = Reader.Value;
                                paramsRead[8] = true;
                            }
                            else if (!this.IsXmlnsAttribute(Reader.Name))
                            {
                                this.UnknownNode(((object)(o)), ":Enabled, :Number, :InBox, :ReportError, :Notification, :OKPattern, " +
                                        ":Action, :Class, :EventID");
                            }
            }
            // Moves the reader from the last attribute back to the element node, so IsEmptyElement
            // and ReadStartElement act on the element itself.
            Reader.MoveToElement();
            // A self-closing element has no content. Skip moves past it, and the four
            // child-element members keep their constructor defaults.
            if (Reader.IsEmptyElement) {
                Reader.Skip();
                return o;
            }
            Reader.ReadStartElement();
            Reader.MoveToContent();
            // whileIterations1 and readerCount1 let CheckReaderCount notice a pass through the
            // loop that did not move the reader forward.
            int whileIterations1 = 0;
            int readerCount1 = base.ReaderCount;
            // Loops until this element's closing tag, or until None at the end of input.
            while (((Reader.NodeType != System.Xml.XmlNodeType.EndElement) 
                        && (Reader.NodeType != System.Xml.XmlNodeType.None))) {
                if ((Reader.NodeType == System.Xml.XmlNodeType.Element)) {
                    if ((!paramsRead[9] 
                                && ((object)(Reader.LocalName) == (object)(id46_Plugin) && (object)(Reader.NamespaceURI) == (object)(id2_Item)))) {
                        // The nested reader consumes the whole Plugin element including its end
                        // tag, so the reader ends on whatever follows.
                        o.Plugin = this.Read29_QualaliaPlugin(false, true);
                        paramsRead[9] = true;
                    }
                    else if ((!paramsRead[10] 
                                && ((object)(Reader.LocalName) == (object)(id47_MsgBox) && (object)(Reader.NamespaceURI) == (object)(id2_Item)))) {
                        // MsgBox is read the same way by Read31_QualaliaMessage. Only the first
                        // MsgBox is taken, because of flag 10.
                        o.MsgBox = this.Read31_QualaliaMessage(false, true);
                        paramsRead[10] = true;
                    }
                    else if ((! paramsRead[11] 
                                && ((object)(Reader.LocalName) == (object)(id48_Result) && (object)(Reader.NamespaceURI) == (object)(id2_Item)))) {
                        // ReadElementString returns the element's text and moves past its end tag.
                        // An element that contains child elements makes it throw.
                        o.Result = Reader.ReadElementString();
                        paramsRead[11] = true;
                    }
                    else if ((!paramsRead[12] 
                                && ((object)(Reader.LocalName) == (object)(id42_Url) && (object)(Reader.NamespaceURI) == (object)(id2_Item)))) {
                        // Url is delegated to Read32_UrlDef with checkType on, so an xsi:type on
                        // that child must match UrlDef's own name.
                        o.Url = this.Read32_UrlDef(false, true);
                        paramsRead[12] = true;
                    }
                    else {
                        // An element that is unknown, or a second copy of one already read, goes
                        // to UnknownNode. That call skips the element so the loop keeps advancing.
                        this.UnknownNode(((object)(o)), ":Plugin, :MsgBox, :Result, :Url");
                    }
                }
                else {
                    // Text, comments and other non-element nodes between the children land here as
                    // well.
                    this.UnknownNode(((object)(o)), ":Plugin, :MsgBox, :Result, :Url");
                }
                // Passes over whitespace and similar nodes, so the loop test sees the next element
                // or the end tag.
                Reader.MoveToContent();
                this.CheckReaderCount(ref whileIterations1, ref readerCount1);
            }
            // Consumes this element's closing tag, so the caller resumes at the next sibling.
            ReadEndElement();
            return o;
        }
        
        /// <summary>
        /// Maps an attribute value to L0MessageClass by exact, case-sensitive comparison with the
        /// four member names. For example, PhoneScreen maps to PhoneScreen, while phonescreen or an
        /// empty string matches nothing.
        /// </summary>
        private Galrotro.Base.Contracts.L0MessageClass Read36_L0MessageClass(string s) {
            if ((s == "Default")) {
                return Galrotro.Base.Contracts.L0MessageClass.Default;
            }
            if ((s == "PhoneScreen")) {
                return Galrotro.Base.Contracts.L0MessageClass.PhoneScreen;
            }
            if ((s == "PhoneMemory")) {
                return Galrotro.Base.Contracts.L0MessageClass.PhoneMemory;
            }
            if ((s == "SimMemory")) {
                return Galrotro.Base.Contracts.L0MessageClass.SimMemory;
            }
            // Null input also arrives here, since it equals none of the literals. The exception
            // names both the value and the enumeration type.
            throw CreateUnknownConstantException(s, typeof(Galrotro.Base.Contracts.L0MessageClass));
        }
        
        /// <summary>
        /// Used for InSMSDef's Notification attribute. It accepts only No, Yes or Info, spelled
        /// exactly so.
        /// </summary>
        private Galrotro.Base.Contracts.L0SmsNotification Read35_L0SmsNotification(string s) {
            if ((s == "No")) {
                return Galrotro.Base.Contracts.L0SmsNotification.No;
            }
            if ((s == "Yes")) {
                return Galrotro.Base.Contracts.L0SmsNotification.Yes;
            }
            if ((s == "Info")) {
                return Galrotro.Base.Contracts.L0SmsNotification.Info;
            }
            // Any other spelling, for example NO or an empty value, ends in this exception and
            // aborts the whole deserialization.
            throw CreateUnknownConstantException(s, typeof(Galrotro.Base.Contracts.L0SmsNotification));
        }
        
        /// <summary>
        /// Reads an OutSMSDef from its six attributes alone. The SpecialSMSDef reader calls it for
        /// each Outgoing element, and the OwnNumberDef reader calls it for OutSMS.
        /// </summary>
        private Galrotro.Platform.OutSMSDef Read34_OutSMSDef(bool isNullable, bool checkType) {
            System.Xml.XmlQualifiedName xsiType = checkType ? this.GetXsiType() : null;
            bool isNull = false;
            if (isNullable) {
                isNull = this.ReadNull();
            }
            if (((checkType 
                        && (xsiType != null)) 
                        && (((object)xsiType.Name != (object)this.id79_OutSMSDef) 
                        || ((object)xsiType.Namespace != (object)this.id2_Item)))) {
                throw this.CreateUnknownTypeException(xsiType);
            }
            if (isNull) {
                return null;
            }
            Galrotro.Platform.OutSMSDef o = new Galrotro.Platform.OutSMSDef();
            // Six flags, one per attribute, in the same order as the branches below. A repeated
            // attribute is reported as unknown instead of being applied twice.
            bool[] paramsRead = new bool[6];
            while (Reader.MoveToNextAttribute()) {
                if (!paramsRead[0] && ((object)Reader.LocalName == (object)id40_Enabled && (object)Reader.NamespaceURI == (object)id2_Item)) {
                    o.Enabled = System.Xml.XmlConvert.ToBoolean(Reader.Value);
                    paramsRead[0] = true;
                }
                else if (!paramsRead[1] && ((object)Reader.LocalName == (object)id72_SendWhen && (object)Reader.NamespaceURI == (object)id2_Item)) {
                    // SendWhen is converted by Read25_L0Hotspot, so that method decides which
                    // values are accepted.
                    o.SendWhen = this.Read25_L0Hotspot(Reader.Value);
                    paramsRead[1] = true;
                }
                else if (!paramsRead[2] && ((object)Reader.LocalName == (object)id73_Number && (object)Reader.NamespaceURI == (object)id2_Item)) {
                    o.Number = Reader.Value;
                    paramsRead[2] = true;
                }
                else if (!paramsRead[3] && ((object)Reader.LocalName == (object)id80_OutBox && (object)Reader.NamespaceURI == (object)id2_Item)) {
                    // OutBox and ReportError follow the same boolean rules as Enabled.
                    o.OutBox = System.Xml.XmlConvert.ToBoolean(Reader.Value);
                    paramsRead[3] = true;
                }
                else if (!paramsRead[4] && ((object)Reader.LocalName == (object)id69_ReportError && (object)Reader.NamespaceURI == (object)id2_Item)) {
                    o.ReportError = System.Xml.XmlConvert.ToBoolean(Reader.Value);
                    paramsRead[4] = true;
                }
                else if (!paramsRead[5] && ((object)Reader.LocalName == (object)id74_Msg && (object)Reader.NamespaceURI == (object)id2_Item)) {
                    o.Msg = Reader.Value;
                    paramsRead[5] = true;
                }
                else if (!this.IsXmlnsAttribute(Reader.Name)) {
                    this.UnknownNode(((object)(o)), ":Enabled, :SendWhen, :Number, :OutBox, :ReportError, :Msg");
                }
            }
            Reader.MoveToElement();
            // No child element belongs to this type, so the self-closing form ends reading here
            // with every member taken from attributes.
            if (Reader.IsEmptyElement) {
                Reader.Skip();
                return o;
            }
            Reader.ReadStartElement();
            Reader.MoveToContent();
            int whileIterations1 = 0;
            int readerCount1 = base.ReaderCount;
            // Every child node, element or not, is passed to UnknownNode with no expected names.
            // No member is ever set from content inside the element.
            while (((Reader.NodeType != System.Xml.XmlNodeType.EndElement) 
                        && (Reader.NodeType != System.Xml.XmlNodeType.None))) {
                if ((Reader.NodeType != System.Xml.XmlNodeType.Element)) {
                    this.UnknownNode(((object)(o)), "");
                }
                else {
                    this.UnknownNode(((object)(o)), "");
                }
                Reader.MoveToContent();
                this.CheckReaderCount(ref whileIterations1, ref readerCount1);
            }
            // The closing tag is still consumed so the caller's loop continues at the next
            // sibling.
            ReadEndElement();
            return o;
        }
        
        /// <summary>
        /// Converts Never, Daily or Always, spelled exactly. Any other value, including a
        /// differently cased one such as daily, throws.
        /// </summary>
        private Galrotro.Platform.UpdateFrequency Read106_UpdateFrequency(string s) {
            if ((s == "Never")) {
                return Galrotro.Platform.UpdateFrequency.Never;
            }
            if ((s == "Daily")) {
                return Galrotro.Platform.UpdateFrequency.Daily;
            }
            if ((s == "Always")) {
                return Galrotro.Platform.UpdateFrequency.Always;
            }
            throw CreateUnknownConstantException(s, typeof(Galrotro.Platform.UpdateFrequency));
        }

        /// <summary>
        /// Accepts No, Yes or Always only. Yes and Always map to separate members.
        /// </summary>
        private Galrotro.Platform.UpdateRoaming Read105_UpdateRoaming(string s) {
            if ((s == "No")) {
                return Galrotro.Platform.UpdateRoaming.No;
            }
            if ((s == "Yes")) {
                return Galrotro.Platform.UpdateRoaming.Yes;
            }
            if ((s == "Always")) {
                return Galrotro.Platform.UpdateRoaming.Always;
            }
            throw CreateUnknownConstantException(s, typeof(Galrotro.Platform.UpdateRoaming));
        }
        
        /// <summary>
        /// Accepts SMS, USSD or WebService with exact case. For example, Sms or webservice throws.
        /// </summary>
        private Galrotro.Platform.UpdateType Read104_UpdateType(string s) {
            if ((s == "SMS")) {
                return Galrotro.Platform.UpdateType.SMS;
            }
            if ((s == "USSD")) {
                return Galrotro.Platform.UpdateType.USSD;
            }
            if ((s == "WebService")) {
                return Galrotro.Platform.UpdateType.WebService;
            }
            throw CreateUnknownConstantException(s, typeof(Galrotro.Platform.UpdateType));
        }
        
        /// <summary>
        /// A C# switch on a string compares ordinally, so matching is exact and case-sensitive. A
        /// null value matches no case and falls through to the throw.
        /// </summary>
        private Galrotro.Base.Contracts.L0ConflictManagerType Read103_L0ConflictManagerType(string s) {
            switch (s) {
                case "Unknown":
                    return Galrotro.Base.Contracts.L0ConflictManagerType.Unknown;
                case "Deactivate":
                    return Galrotro.Base.Contracts.L0ConflictManagerType.Deactivate;
                case "Ignore":
                    return Galrotro.Base.Contracts.L0ConflictManagerType.Ignore;
                case "Notify":
                    return Galrotro.Base.Contracts.L0ConflictManagerType.Notify;
                case "AskUser":
                    return Galrotro.Base.Contracts.L0ConflictManagerType.AskUser;
                case "None":
                    return Galrotro.Base.Contracts.L0ConflictManagerType.None;
            }
            throw CreateUnknownConstantException(s, typeof(Galrotro.Base.Contracts.L0ConflictManagerType));
        }
        
        /// <summary>
        /// Reads a CommonRegistrationDef. Enabled comes from an attribute, while RegistrationLink
        /// and Feedback come from child elements. A self-closing element leaves both child members
        /// at their defaults.
        /// </summary>
        private Galrotro.Platform.CommonRegistrationDef Read102_CommonRegistrationDef(bool isNullable, bool checkType) {
            System.Xml.XmlQualifiedName xsiType = checkType ? this.GetXsiType() : null;
            bool isNull = false;
            if (isNullable) {
                isNull = this.ReadNull();
            }
            if (((checkType 
                        && (xsiType != null)) 
                        && (((object)xsiType.Name != (object)this.id81_CommonRegistrationDef) 
                        || ((object)xsiType.Namespace != (object)this.id2_Item)))) {
                throw this.CreateUnknownTypeException(xsiType);
            }
            if (isNull) {
                return null;
            }
            Galrotro.Platform.CommonRegistrationDef o = new Galrotro.Platform.CommonRegistrationDef();
            // Slot 0 is for the Enabled attribute. Slots 1 and 2 are for the RegistrationLink and
            // Feedback elements.
            bool[] paramsRead = new bool[3];
            while (Reader.MoveToNextAttribute()) {
                if (!paramsRead[0] && ((object)Reader.LocalName == (object)id40_Enabled && (object)Reader.NamespaceURI == (object)id2_Item)) {
                    o.Enabled = System.Xml.XmlConvert.ToBoolean(Reader.Value);
                    paramsRead[0] = true;
                }
                else if (!this.IsXmlnsAttribute(Reader.Name))
                {
                    this.UnknownNode(((object)(o)), ":Enabled");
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
            int readerCount1 = base.ReaderCount;
            while (((Reader.NodeType != System.Xml.XmlNodeType.EndElement) 
                        && (Reader.NodeType != System.Xml.XmlNodeType.None))) {
                if ((Reader.NodeType == System.Xml.XmlNodeType.Element)) {
                    if ((!paramsRead[1] 
                                && ((object)(Reader.LocalName) == (object)(id82_RegistrationLink) 
                                && (object)(Reader.NamespaceURI) == (object)(id2_Item)))) {
                        // The link is kept as the element's raw text.
                        o.RegistrationLink = Reader.ReadElementString();
                        paramsRead[1] = true;
                    }
                    else if ((!paramsRead[2] 
                                && ((object)(Reader.LocalName) == (object)(id83_Feedback) 
                                && (object)(Reader.NamespaceURI) == (object)(id2_Item)))) {
                        // Feedback is element text rather than an attribute, but it follows the
                        // same XmlConvert.ToBoolean rules. For example, a Feedback element
                        // containing 1 gives true, and one containing yes throws FormatException.
                        o.Feedback = System.Xml.XmlConvert.ToBoolean(Reader.ReadElementString());
                        paramsRead[2] = true;
                    }
                    else {
                        this.UnknownNode(((object)(o)), ":RegistrationLink, :Feedback");
                    }
                }
                else {
                    this.UnknownNode(((object)(o)), ":RegistrationLink, :Feedback");
                }
                Reader.MoveToContent();
                this.CheckReaderCount(ref whileIterations1, ref readerCount1);
            }
            ReadEndElement();
            return o;
        }
        
        /// <summary>
        /// Reads a SpecialUssdDef. It has no attributes of its own and any number of Incoming and
        /// Outgoing children, which are collected into two lists in document order.
        /// </summary>
        private Galrotro.Platform.SpecialUssdDef Read101_SpecialUssdDef(bool isNullable, bool checkType) {
            System.Xml.XmlQualifiedName xsiType = checkType ? this.GetXsiType() : null;
            bool isNull = false;
            if (isNullable) {
                isNull = this.ReadNull();
            }
            if (((checkType 
                        && (xsiType != null)) 
                        && (((object)xsiType.Name != (object)this.id84_SpecialUssdDef) 
                        || ((object)xsiType.Namespace != (object)this.id2_Item)))) {
                throw this.CreateUnknownTypeException(xsiType);
            }
            if (isNull) {
                return null;
            }
            Galrotro.Platform.SpecialUssdDef o = new Galrotro.Platform.SpecialUssdDef();
            // The lists are created before reading, so an element with no children still yields
            // empty lists rather than null, unless the constructor already supplied them.
            if ((o.Incoming == null)) {
                o.Incoming = new System.Collections.Generic.List<Galrotro.Platform.InUssdDef>();
            }
            // Local aliases for the object's lists. Items appended through them land directly in
            // o.Incoming and o.Outgoing.
            System.Collections.Generic.List<Galrotro.Platform.InUssdDef> a_85_0_arr_c = o.Incoming;
            if ((o.Outgoing == null)) {
                o.Outgoing = new System.Collections.Generic.List<Galrotro.Platform.OutUssdDef>();
            }
            System.Collections.Generic.List<Galrotro.Platform.OutUssdDef> a_86_0_exc_arr_t = o.Outgoing;
            // No attribute belongs to this type, so every attribute other than a namespace
            // declaration is reported as unknown.
            while (Reader.MoveToNextAttribute()) {
                if (!this.IsXmlnsAttribute(Reader.Name)) {
                    this.UnknownNode(((object)(o)));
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
            int readerCount1 = base.ReaderCount;
            while (((Reader.NodeType != System.Xml.XmlNodeType.EndElement) 
                        && (Reader.NodeType != System.Xml.XmlNodeType.None))) {
                if ((Reader.NodeType == System.Xml.XmlNodeType.Element)) {
                    // There are no read flags here, so repeated Incoming elements are all
                    // appended. For example, three Incoming children give a list of three
                    // InUssdDef items.
                    if (((object)(Reader.LocalName) == (object)(id85_Incoming) 
                                && (object)(Reader.NamespaceURI) == (object)(id2_Item))) {
                        if ((a_85_0_arr_c == null)) {
                            Reader.Skip();
                        }
                        else {
                            // Read33_InUssdDef consumes the child element and its end tag before
                            // returning the item.
                            a_85_0_arr_c.Add(this.Read33_InUssdDef(false, true));
                        }
                    }
                    else if (((object)(Reader.LocalName) == (object)(id86_Outgoing) 
                                && (object)(Reader.NamespaceURI) == (object)(id2_Item))) {
                        if ((a_86_0_exc_arr_t == null)) {
                            Reader.Skip();
                        }
                        else {
                            // Outgoing children are read by Read26_OutUssdDef and kept in document
                            // order, interleaving freely with Incoming ones.
                            a_86_0_exc_arr_t.Add(this.Read26_OutUssdDef(false, true));
                        }
                    }
                    else {
                        this.UnknownNode(((object)(o)), ":Incoming, :Outgoing");
                    }
                }
                else {
                    this.UnknownNode(((object)(o)), ":Incoming, :Outgoing");
                }
                Reader.MoveToContent();
                this.CheckReaderCount(ref whileIterations1, ref readerCount1);
            }
            ReadEndElement();
            return o;
        }
        
        /// <summary>
        /// Has the same shape as the USSD reader above. Here Incoming children become InSMSDef
        /// items and Outgoing children become OutSMSDef items.
        /// </summary>
        private Galrotro.Platform.SpecialSMSDef Read100_SpecialSMSDef(bool isNullable, bool checkType) {
            System.Xml.XmlQualifiedName xsiType = checkType ? this.GetXsiType() : null;
            bool isNull = false;
            if (isNullable) {
                isNull = this.ReadNull();
            }
            if (((checkType 
                        && (xsiType != null)) 
                        && (((object)xsiType.Name != (object)this.id87_SpecialSMSDef) 
                        || ((object)xsiType.Namespace != (object)this.id2_Item)))) {
                throw this.CreateUnknownTypeException(xsiType);
            }
            if (isNull) {
                return null;
            }
            Galrotro.Platform.SpecialSMSDef o = new Galrotro.Platform.SpecialSMSDef();
            // Pre-creating the list guarantees a non-null Incoming even when the element is
            // self-closing.
            if ((o.Incoming == null)) {
                o.Incoming = new System.Collections.Generic.List<Galrotro.Platform.InSMSDef>();
            }
            System.Collections.Generic.List<Galrotro.Platform.InSMSDef> a_85_0_arr_c = o.Incoming;
            if ((o.Outgoing == null)) {
                o.Outgoing = new System.Collections.Generic.List<Galrotro.Platform.OutSMSDef>();
            }
            System.Collections.Generic.List<Galrotro.Platform.OutSMSDef> a_86_0_exc_arr_t = o.Outgoing;
            while (Reader.MoveToNextAttribute()) {
                if (!this.IsXmlnsAttribute(Reader.Name)) {
                    this.UnknownNode(((object)(o)));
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
            int readerCount1 = base.ReaderCount;
            while (((Reader.NodeType != System.Xml.XmlNodeType.EndElement) 
                        && (Reader.NodeType != System.Xml.XmlNodeType.None))) {
                if ((Reader.NodeType == System.Xml.XmlNodeType.Element)) {
                    // Each matching element is appended. For example, Incoming, Outgoing, Incoming
                    // gives two Incoming items and one Outgoing item, each list in its own order.
                    if (((object)(Reader.LocalName) == (object)(id85_Incoming) 
                                && (object)(Reader.NamespaceURI) == (object)(id2_Item))) {
                        if ((a_85_0_arr_c == null)) {
                            Reader.Skip();
                        }
                        else {
                            // Each Incoming element is parsed fully by Read37_InSMSDef, including
                            // its attributes and nested Plugin, MsgBox, Result and Url.
                            a_85_0_arr_c.Add(this.Read37_InSMSDef(false, true));
                        }
                    }
                    else if (((object)(Reader.LocalName) == (object)(id86_Outgoing) 
                                && (object)(Reader.NamespaceURI) == (object)(id2_Item))) {
                        if ((a_86_0_exc_arr_t == null)) {
                            Reader.Skip();
                        }
                        else {
                            // Outgoing elements carry only attributes, which Read34_OutSMSDef
                            // reads.
                            a_86_0_exc_arr_t.Add(this.Read34_OutSMSDef(false, true));
                        }
                    }
                    else {
                        this.UnknownNode(((object)(o)), ":Incoming, :Outgoing");
                    }
                }
                else {
                    this.UnknownNode(((object)(o)), ":Incoming, :Outgoing");
                }
                Reader.MoveToContent();
                this.CheckReaderCount(ref whileIterations1, ref readerCount1);
            }
            ReadEndElement();
            return o;
        }
        
        /// <summary>
        /// Reads an OwnNumberDef. Enabled, Timeout and Type come from attributes. Up to five child
        /// definitions follow, each taken at most once.
        /// </summary>
        private Galrotro.Platform.OwnNumberDef Read99_OwnNumberDef(bool isNullable, bool checkType) {
            System.Xml.XmlQualifiedName xsiType = checkType ? this.GetXsiType() : null;
            bool isNull = false;
            if (isNullable) {
                isNull = this.ReadNull();
            }
            if (((checkType 
                        && (xsiType != null)) 
                        && (((object)xsiType.Name != (object)this.id88_OwnNumberDef) 
                        || ((object)xsiType.Namespace != (object)this.id2_Item)))) {
                throw this.CreateUnknownTypeException(xsiType);
            }
            if (isNull) {
                return null;
            }
            Galrotro.Platform.OwnNumberDef o = new Galrotro.Platform.OwnNumberDef();
            // Slots 0 to 2 are for attributes. Slots 3 to 7 are for the OutUssd, InUssd, InSMS,
            // OutSMS and WSCall elements.
            bool[] paramsRead = new bool[8];
            while (Reader.MoveToNextAttribute()) {
                if (!paramsRead[0] && ((object)Reader.LocalName == (object)id40_Enabled && (object)Reader.NamespaceURI == (object)id2_Item)) {
                    o.Enabled = System.Xml.XmlConvert.ToBoolean(Reader.Value);
                    paramsRead[0] = true;
                }
                else if (!paramsRead[1] && ((object)Reader.LocalName == (object)id33_Timeout && (object)Reader.NamespaceURI == (object)id2_Item)) {
                    // XmlConvert.ToInt32 throws FormatException for non-numeric text and
                    // OverflowException outside the int range. For example, 2147483648 overflows
                    // by one.
                    o.Timeout = System.Xml.XmlConvert.ToInt32(Reader.Value);
                    paramsRead[1] = true;
                }
                else if (!paramsRead[2] && ((object)Reader.LocalName == (object)id30_Type && (object)Reader.NamespaceURI == (object)id2_Item)) {
                    // Type is kept as raw text with no enumeration check.
                    o.Type = Reader.Value;
                    paramsRead[2] = true;
                }
                else if (!this.IsXmlnsAttribute(Reader.Name))
                {
                    this.UnknownNode(((object)(o)), ":Enabled, :Timeout, :Type");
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
            int readerCount1 = base.ReaderCount;
            while (((Reader.NodeType != System.Xml.XmlNodeType.EndElement) 
                        && (Reader.NodeType != System.Xml.XmlNodeType.None))) {
                if ((Reader.NodeType == System.Xml.XmlNodeType.Element)) {
                    // Children may appear in any order. Each match is guarded only by its own
                    // flag, not by its position.
                    if ((!paramsRead[3] 
                                && ((object)(Reader.LocalName) == (object)(id36_OutUssd) && (object)(Reader.NamespaceURI) == (object)(id2_Item)))) {
                        o.OutUssd = this.Read26_OutUssdDef(false, true);
                        paramsRead[3] = true;
                    }
                    else if ((!paramsRead[4] 
                                && ((object)(Reader.LocalName) == (object)(id37_InUssd) && (object)(Reader.NamespaceURI) == (object)(id2_Item)))) {
                        o.InUssd = this.Read33_InUssdDef(false, true);
                        paramsRead[4] = true;
                    }
                    else if ((!paramsRead[5] 
                                && ((object)(Reader.LocalName) == (object)(id35_InSMS) && (object)(Reader.NamespaceURI) == (object)(id2_Item)))) {
                        // Reuses the same InSMSDef reader that SpecialSMSDef uses for its Incoming
                        // list.
                        o.InSMS = this.Read37_InSMSDef(false, true);
                        paramsRead[5] = true;
                    }
                    else if ((!paramsRead[6] 
                                && ((object)(Reader.LocalName) == (object)(id34_OutSMS) && (object)(Reader.NamespaceURI) == (object)(id2_Item)))) {
                        o.OutSMS = this.Read34_OutSMSDef(false, true);
                        paramsRead[6] = true;
                    }
                    else if ((!paramsRead[7] 
                                && ((object)(Reader.LocalName) == (object)(id89_WSCall) && (object)(Reader.NamespaceURI) == (object)(id2_Item)))) {
                        // The element name is matched through id89_WSCall, but the value is stored
                        // in the WsCall property.
                        o.WsCall = this.Read41_WsCallDef(false, true);
                        paramsRead[7] = true;
                    }
                    else {
                        // A second copy of any of the five elements also ends here and is skipped,
                        // so the first occurrence wins.
                        this.UnknownNode(((object)(o)), ":OutUssd, :InUssd, :InSMS, :OutSMS, :WSCall");
                    }
                }
                else {
                    this.UnknownNode(((object)(o)), ":OutUssd, :InUssd, :InSMS, :OutSMS, :WSCall");
                }
                Reader.MoveToContent();
                this.CheckReaderCount(ref whileIterations1, ref readerCount1);
            }
            ReadEndElement();
            return o;
        }
        
        /// <summary>
        /// Reads a DialUpDef. It has the DefaultLoginSuffix attribute and one DialUpConnections
        /// child, which is handed to Read97_DialUpConnections.
        /// </summary>
        private Galrotro.Platform.OPCO.DialUpDef Read98_DialUpDef(bool isNullable, bool checkType) {
            System.Xml.XmlQualifiedName xsiType = checkType ? this.GetXsiType() : null;
            bool isNull = false;
            if (isNullable) {
                isNull = this.ReadNull();
            }
            if (((checkType 
                        && (xsiType != null)) 
                        && (((object)xsiType.Name != (object)this.id90_DialUpDef) 
                        || ((object)xsiType.Namespace != (object)this.id2_Item)))) {
                throw this.CreateUnknownTypeException(xsiType);
            }
            if (isNull) {
                return null;
            }
            Galrotro.Platform.OPCO.DialUpDef o = new Galrotro.Platform.OPCO.DialUpDef();
            bool[] paramsRead = new bool[2];
            while (Reader.MoveToNextAttribute()) {
                if (!paramsRead[0] && ((object)Reader.LocalName == (object)id91_DefaultLoginSuffix && (object)Reader.NamespaceURI == (object)id2_Item)) {
                    // The suffix is stored verbatim. An absent attribute leaves the property at
                    // its constructor default.
                    o.DefaultLoginSuffix = Reader.Value;
                    paramsRead[0] = true;
                }
                else if (!this.IsXmlnsAttribute(Reader.Name))
                {
                    this.UnknownNode(((object)(o)), ":DefaultLoginSuffix");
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
            int readerCount1 = base.ReaderCount;
            while (((Reader.NodeType != System.Xml.XmlNodeType.EndElement) 
                        && (Reader.NodeType != System.Xml.XmlNodeType.None))) {
                if ((Reader.NodeType == System.Xml.XmlNodeType.Element)) {
                    if ((!paramsRead[1] 
                                && ((object)(Reader.LocalName) == (object)(id92_DialUpConnections) 
                                && (object)(Reader.NamespaceURI) == (object)(id2_Item)))) {
                        // Only the first DialUpConnections element is taken. A second one goes to
                        // UnknownNode.
                        o.DialUpConns = this.Read97_DialUpConnections(false, true);
                        paramsRead[1] = true;
                    }
                    else {
                        this.UnknownNode(((object)(o)), ":DialUpConnections");
                    }
                }
                else {
                    this.UnknownNode(((object)(o)), ":DialUpConnections");
                }
                Reader.MoveToContent();
                this.CheckReaderCount(ref whileIterations1, ref readerCount1);
            }
            ReadEndElement();
            return o;
        }
        
        /// <summary>
        /// Reads the DialUpConnections container. It has no attributes, and each DialUpConnection
        /// child is appended to DialUpConns in document order.
        /// </summary>
        private Galrotro.Platform.OPCO.DialUpConnections Read97_DialUpConnections(bool isNullable, bool checkType) {
            System.Xml.XmlQualifiedName xsiType = checkType ? this.GetXsiType() : null;
            bool isNull = false;
            if (isNullable) {
                isNull = this.ReadNull();
            }
            if (((checkType 
                        && (xsiType != null)) 
                        && (((object)xsiType.Name != (object)this.id92_DialUpConnections) 
                        || ((object)xsiType.Namespace != (object)this.id2_Item)))) {
                throw this.CreateUnknownTypeException(xsiType);
            }
            if (isNull) {
                return null;
            }
            Galrotro.Platform.OPCO.DialUpConnections o = new Galrotro.Platform.OPCO.DialUpConnections();
            // Pre-creating the list means an empty or self-closing container still yields an
            // empty, non-null list.
            if ((o.DialUpConns == null)) {
                o.DialUpConns = new System.Collections.Generic.List<Galrotro.Platform.OPCO.DialUpConnection>();
            }
            System.Collections.Generic.List<Galrotro.Platform.OPCO.DialUpConnection> a_85_0_arr_c = o.DialUpConns;
            while (Reader.MoveToNextAttribute()) {
                if (!this.IsXmlnsAttribute(Reader.Name)) {
                    this.UnknownNode(((object)(o)));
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
            int readerCount1 = base.ReaderCount;
            while (((Reader.NodeType != System.Xml.XmlNodeType.EndElement) 
                        && (Reader.NodeType != System.Xml.XmlNodeType.None))) {
                if ((Reader.NodeType == System.Xml.XmlNodeType.Element)) {
                    // Only DialUpConnection elements are collected. Any other element is passed to
                    // UnknownNode and skipped.
                    if (((object)(Reader.LocalName) == (object)(id93_DialUpConnection) 
                                && (object)(Reader.NamespaceURI) == (object)(id2_Item))) {
                        if ((a_85_0_arr_c == null)) {
                            Reader.Skip();
                        }
                        else {
                            // Each item is read by Read96_DialUpConnection with checkType on, so a
                            // mismatched xsi:type on one child throws for the whole document.
                            a_85_0_arr_c.Add(this.Read96_DialUpConnection(false, true));
                        }
                    }
                    else {
                        this.UnknownNode(((object)(o)), ":DialUpConnection");
                    }
                }
                else {
                    this.UnknownNode(((object)(o)), ":DialUpConnection");
                }
                Reader.MoveToContent();
                this.CheckReaderCount(ref whileIterations1, ref readerCount1);
            }
            ReadEndElement();
            return o;
        }
        
        /// <summary>
        /// Reads one DialUpConnection from its Name and Login attributes. Both are kept as plain
        /// text, and a missing attribute leaves its property at the constructor default.
        /// </summary>
        private Galrotro.Platform.OPCO.DialUpConnection Read96_DialUpConnection(bool isNullable, bool checkType) {
            System.Xml.XmlQualifiedName xsiType = checkType ? this.GetXsiType() : null;
            bool isNull = false;
            if (isNullable) {
                isNull = this.ReadNull();
            }
            if (((checkType 
                        && (xsiType != null)) 
                        && (((object)xsiType.Name != (object)this.id93_DialUpConnection) 
                        || ((object)xsiType.Namespace != (object)this.id2_Item)))) {
                throw this.CreateUnknownTypeException(xsiType);
            }
            if (isNull) {
                return null;
            }
            Galrotro.Platform.OPCO.DialUpConnection o = new Galrotro.Platform.OPCO.DialUpConnection();
            // Two flags, for Name and Login. A duplicate of either is reported as unknown instead
            // of replacing the first value.
            bool[] paramsRead = new bool[2];
            while (Reader.MoveToNextAttribute()) {
                if (!paramsRead[0] && ((object)Reader.LocalName == (object)id52_Name && (object)Reader.NamespaceURI == (object)id2_Item)) {
                    o.Name = Reader.Value;
                    paramsRead[0] = true;
                }
                else if (!paramsRead[1] && ((object)Reader.LocalName == (object)id94_Login && (object)Reader.NamespaceURI == (object)id2_Item)) {
                    o.Login = Reader.Value;
                    paramsRead[1] = true;
                }
                else if (!this.IsXmlnsAttribute(Reader.Name))
                {
                    this.UnknownNode(((object)(o)), ":Name, :Login");
                }
            }
            Reader.MoveToElement();
            // The self-closing form is the expected case, since every member comes from
            // attributes.
            if (Reader.IsEmptyElement) {
                Reader.Skip();
                return o;
            }
            Reader.ReadStartElement();
            Reader.MoveToContent();
            int whileIterations1 = 0;
            int readerCount1 = base.ReaderCount;
            // Any content inside the element is reported and skipped. No member is set from child
            // nodes.
            while (((Reader.NodeType != System.Xml.XmlNodeType.EndElement) 
                        && (Reader.NodeType != System.Xml.XmlNodeType.None))) {
                if ((Reader.NodeType == System.Xml.XmlNodeType.Element)) {
                    this.UnknownNode(((object)(o)), "");
                }
                else {
                    this.UnknownNode(((object)(o)), "");
                }
                Reader.MoveToContent();
                this.CheckReaderCount(ref whileIterations1, ref readerCount1);
            }
            // Consumes the end tag so the container's loop resumes at the next DialUpConnection.
            ReadEndElement();
            return o;
        }
    }
}
