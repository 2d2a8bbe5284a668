/*
 * Turns XML into objects for card, voucher, localisation, connectivity and WISPr definitions by
 * walking a forward-only XmlReader. Each ReadNN method first optionally checks xsi:type and a nil
 * marker, then creates the object and fills it from attributes. Unless the element is
 * self-closing, it then loops over the child nodes until the matching end tag and consumes that
 * tag, so the caller resumes at the next sibling. Parents hand the shared Reader to child readers:
 * Read93 calls Read92, which calls Read84 and Read91, and Read94 calls Read24 and Read6, which
 * calls Read5 once per Loc. Every method is entered with the reader on its element's start tag and
 * leaves it past that element.
 */
namespace Galrotro.Serializer.OPCO {
    using System.Xml.Serialization;
    using System.Xml;
    using System;
    using System.Xml.Schema;
    using System.Windows.Forms;
    using System.Resources;
    
    
    public partial class XmlSerializationReaderOPCO : System.Xml.Serialization.XmlSerializationReader {
        
        /// <summary>
        /// Builds an UltraCardDef only from its eight attributes; it defines no child content, so
        /// every child node is reported as unknown with an empty expected-names list. isNullable
        /// lets an xsi:nil element yield null, and checkType turns on the xsi:type check.
        /// </summary>
        private Galrotro.Platform.UltraCardDef Read95_UltraCardDef(bool isNullable, bool checkType) {
            // xsi:type is read only when checkType is true; otherwise xsiType stays null and the
            // type test below is skipped entirely.
            System.Xml.XmlQualifiedName xsiType = checkType ? this.GetXsiType() : null;
            bool isNull = false;
            if ((isNullable == true)) {
                // ReadNull reports whether the element is marked xsi:nil; the result is held back
                // so the type test still runs first, meaning a nil element with a foreign xsi:type
                // throws instead of returning null.
                isNull = this.ReadNull();
            }
            if (((checkType == true) 
                        && (xsiType != null))) {
                // Names are compared as object references, not by content, so a match needs the
                // very string instance held in the id field. A declared type whose name or
                // namespace differs from the expected pair throws.
                if ((((object)(xsiType.Name) != (object)(this.id95_UltraCardDef)) 
                            || ((object)(xsiType.Namespace) != (object)(this.id2_Item)))) {
                    throw this.CreateUnknownTypeException(xsiType);
                }
            }
            if ((isNull == true)) {
                return null;
            }
            Galrotro.Platform.UltraCardDef o = new Galrotro.Platform.UltraCardDef();
            // One flag per attribute, in the order the branches test them; once a flag is set, a
            // later attribute with that name skips its branch and falls through to the final else
            // instead of overwriting the stored value.
            bool[] paramsRead = new bool[8];
            // Read attributes of UltraCardDef
            while (Reader.MoveToNextAttribute()) {
                if ((paramsRead[0] == false) 
                            && ((object)(Reader.LocalName) == (object)(this.id40_Enabled))
                            && ((object)(Reader.NamespaceURI) == (object)(this.id2_Item))) {
                    // XmlConvert.ToBoolean accepts only true, false, 1 or 0, with surrounding
                    // whitespace allowed; a value such as yes throws FormatException and aborts
                    // the whole read.
                    o.Enabled = System.Xml.XmlConvert.ToBoolean(Reader.Value);
                    paramsRead[0] = true;
                }
                else if ((paramsRead[1] == false) 
                            && ((object)(Reader.LocalName) == (object)(this.id96_Activate))
                            && ((object)(Reader.NamespaceURI) == (object)(this.id2_Item))) {
                    // String attributes are stored exactly as read, with no trimming or checking;
                    // an absent attribute leaves the property at whatever the UltraCardDef
                    // constructor set.
                    o.Activate = Reader.Value;
                    paramsRead[1] = true;
                }
                else if ((paramsRead[2] == false) 
                            && ((object)(Reader.LocalName) == (object)(this.id97_Status))
                            && ((object)(Reader.NamespaceURI) == (object)(this.id2_Item))) {
                    o.Status = Reader.Value;
                    paramsRead[2] = true;
                }
                else if ((paramsRead[3] == false) 
                            && ((object)(Reader.LocalName) == (object)(this.id33_Timeout))
                            && ((object)(Reader.NamespaceURI) == (object)(this.id2_Item))) {
                    // ToInt32 throws FormatException for non-numeric text and OverflowException
                    // outside Int32 range; for example 2147483647 is accepted while 2147483648
                    // overflows.
                    o.Timeout = System.Xml.XmlConvert.ToInt32(Reader.Value);
                    paramsRead[3] = true;
                }
                else if ((paramsRead[4] == false) 
                            && ((object)(Reader.LocalName) == (object)(this.id98_RequestMaster))
                            && ((object)(Reader.NamespaceURI) == (object)(this.id2_Item))) {
                    o.RequestMaster = Reader.Value;
                    paramsRead[4] = true;
                }
                else if ((paramsRead[5] == false) 
                            && ((object)(Reader.LocalName) == (object)(this.id99_RequestSlave))
                            && ((object)(Reader.NamespaceURI) == (object)(this.id2_Item))) {
                    o.RequestSlave = Reader.Value;
                    paramsRead[5] = true;
                }
                else if ((paramsRead[6] == false) 
                            && ((object)(Reader.LocalName) == (object)(this.id100_SetMaster))
                            && ((object)(Reader.NamespaceURI) == (object)(this.id2_Item))) {
                    o.SetMaster = Reader.Value;
                    paramsRead[6] = true;
                }
                else if ((paramsRead[7] == false) 
                            && ((object)(Reader.LocalName) == (object)(this.id101_ActivateForSmsError))
                            && ((object)(Reader.NamespaceURI) == (object)(this.id2_Item))) {
                    o.ActivateForSmsError = Reader.Value;
                    paramsRead[7] = true;
                }
                else if ((this.IsXmlnsAttribute(Reader.Name) == false)) {
                    this.UnknownNode(((object)(o)), ":Enabled, :Activate, :Status, :Timeout, :RequestMaster, :RequestSlave, :SetMaster, :ActivateForSmsError");
                }
            }
            // Moves the reader from its last attribute back to the element itself; without this,
            // IsEmptyElement and ReadStartElement would act on an attribute node.
            Reader.MoveToElement();
            // A self-closing element has no end tag, so Skip moves past it and the object returns
            // with attribute values only; calling ReadStartElement here would leave the later
            // end-tag read looking for a tag that does not exist.
            if ((Reader.IsEmptyElement == true)) {
                Reader.Skip();
                return o;
            }
            Reader.ReadStartElement();
            // MoveToContent passes over whitespace, comments and processing instructions, so the
            // loop test sees the next element, text node or end tag.
            Reader.MoveToContent();
            int whileIterations7 = 0;
            // The pass counter and the reader count taken before the loop go to CheckReaderCount
            // on every pass, letting the base class track whether the loop is still moving through
            // the input.
            int readerCount7 = this.ReaderCount;
            // The loop ends at this element's end tag or when the input runs out, shown as
            // NodeType None.
            while (((Reader.NodeType != System.Xml.XmlNodeType.EndElement) 
                        && (Reader.NodeType != System.Xml.XmlNodeType.None))) {
                // Both branches make the same call: with no child elements defined, child elements
                // and stray text alike are reported as unknown and do not change the object.
                if ((Reader.NodeType == System.Xml.XmlNodeType.Element)) {
                    UnknownNode(((object)(o)), "");
                }
                else {
                    UnknownNode(((object)(o)), "");
                }
                Reader.MoveToContent();
                this.CheckReaderCount(ref whileIterations7, ref readerCount7);
            }
            // Consumes the closing tag so the caller's own loop resumes at the next sibling.
            ReadEndElement();
            return o;
        }
        
        /// <summary>
        /// Builds a VoucherDef from seventeen attributes and up to six child elements. Flag slots 0
        /// to 16 track the attributes and slots 17 to 22 track the children, each of which is read
        /// at most once by its own ReadNN method.
        /// </summary>
        private Galrotro.Platform.VoucherDef Read94_VoucherDef(bool isNullable, bool checkType) {
            System.Xml.XmlQualifiedName xsiType = checkType ? this.GetXsiType() : null;
            bool isNull = false;
            if ((isNullable == true)) {
                isNull = this.ReadNull();
            }
            if (((checkType == true) 
                        && (xsiType != null))) {
                // The same reference-based xsi:type test as the other readers; because it comes
                // before the null return, a nil element with a mismatched declared type still
                // throws.
                if ((((object)(xsiType.Name) != (object)(this.id102_VoucherDef)) 
                            || ((object)(xsiType.Namespace) != (object)(this.id2_Item)))) {
                    throw this.CreateUnknownTypeException(xsiType);
                }
            }
            if ((isNull == true)) {
                return null;
            }
            Galrotro.Platform.VoucherDef o = new Galrotro.Platform.VoucherDef();
            bool[] paramsRead = new bool[23];
            // Read attributes of VoucherDef
            while (Reader.MoveToNextAttribute()) {
                if ((paramsRead[0] == false) 
                            && ((object)(Reader.LocalName) == (object)(this.id40_Enabled))
                            && ((object)(Reader.NamespaceURI) == (object)(this.id2_Item))) {
                    o.Enabled = System.Xml.XmlConvert.ToBoolean(Reader.Value);
                    paramsRead[0] = true;
                }
                else if ((paramsRead[1] == false) 
                            && ((object)(Reader.LocalName) == (object)(this.id103_InputPattern))
                            && ((object)(Reader.NamespaceURI) == (object)(this.id2_Item))) {
                    o.InputPattern = Reader.Value;
                    paramsRead[1] = true;
                }
                else if ((paramsRead[2] == false) 
                            && ((object)(Reader.LocalName) == (object)(this.id104_MinLen))
                            && ((object)(Reader.NamespaceURI) == (object)(this.id2_Item))) {
                    // MinLen and MaxLen are parsed independently and no ordering between them is
                    // enforced here, so a pair such as 10 and 4 is stored as given.
                    o.MinLen = System.Xml.XmlConvert.ToInt32(Reader.Value);
                    paramsRead[2] = true;
                }
                else if ((paramsRead[3] == false) 
                            && ((object)(Reader.LocalName) == (object)(this.id105_MaxLen))
                            && ((object)(Reader.NamespaceURI) == (object)(this.id2_Item))) {
                    o.MaxLen = System.Xml.XmlConvert.ToInt32(Reader.Value);
                    paramsRead[3] = true;
                }
                else if ((paramsRead[4] == false) 
                            && ((object)(Reader.LocalName) == (object)(this.id106_Command))
                            && ((object)(Reader.NamespaceURI) == (object)(this.id2_Item))) {
                    o.Command = Reader.Value;
                    paramsRead[4] = true;
                }
                else if ((paramsRead[5] == false) 
                            && ((object)(Reader.LocalName) == (object)(this.id107_ResultOkPattern))
                            && ((object)(Reader.NamespaceURI) == (object)(this.id2_Item))) {
                    o.ResultOkPattern = Reader.Value;
                    paramsRead[5] = true;
                }
                else if ((paramsRead[6] == false) 
                            && ((object)(Reader.LocalName) == (object)(this.id33_Timeout))
                            && ((object)(Reader.NamespaceURI) == (object)(this.id2_Item))) {
                    o.Timeout = System.Xml.XmlConvert.ToInt32(Reader.Value);
                    paramsRead[6] = true;
                }
                else if ((paramsRead[7] == false) 
                            && ((object)(Reader.LocalName) == (object)(this.id108_UsePass))
                            && ((object)(Reader.NamespaceURI) == (object)(this.id2_Item))) {
                    // UsePass is parsed like Enabled; PassPattern, PassMinLen and PassMaxLen are
                    // stored whether UsePass is true or false.
                    o.UsePass = System.Xml.XmlConvert.ToBoolean(Reader.Value);
                    paramsRead[7] = true;
                }
                else if ((paramsRead[8] == false) 
                            && ((object)(Reader.LocalName) == (object)(this.id109_PassPattern))
                            && ((object)(Reader.NamespaceURI) == (object)(this.id2_Item))) {
                    o.PassPattern = Reader.Value;
                    paramsRead[8] = true;
                }
                else if ((paramsRead[9] == false) 
                            && ((object)(Reader.LocalName) == (object)(this.id110_PassMinLen))
                            && ((object)(Reader.NamespaceURI) == (object)(this.id2_Item))) {
                    o.PassMinLen = System.Xml.XmlConvert.ToInt32(Reader.Value);
                    paramsRead[9] = true;
                }
                else if ((paramsRead[10] == false) 
                            && ((object)(Reader.LocalName) == (object)(this.id111_PassMaxLen))
                            && ((object)(Reader.NamespaceURI) == (object)(this.id2_Item))) {
                    o.PassMaxLen = System.Xml.XmlConvert.ToInt32(Reader.Value);
                    paramsRead[10] = true;
                }
                else if ((paramsRead[11] == false) 
                            && ((object)(Reader.LocalName) == (object)(this.id112_VoucherCodeTitle))
                            && ((object)(Reader.NamespaceURI) == (object)(this.id2_Item))) {
                    o.VoucherCodeTitle = Reader.Value;
                    paramsRead[11] = true;
                }
                else if ((paramsRead[12] == false) 
                            && ((object)(Reader.LocalName) == (object)(this.id113_VoucherCodeLabel))
                            && ((object)(Reader.NamespaceURI) == (object)(this.id2_Item))) {
                    o.VoucherCodeLabel = Reader.Value;
                    paramsRead[12] = true;
                }
                else if ((paramsRead[13] == false) 
                            && ((object)(Reader.LocalName) == (object)(this.id114_VoucherPassLabel))
                            && ((object)(Reader.NamespaceURI) == (object)(this.id2_Item))) {
                    o.VoucherPassLabel = Reader.Value;
                    paramsRead[13] = true;
                }
                else if ((paramsRead[14] == false) 
                            && ((object)(Reader.LocalName) == (object)(this.id115_VoucherCodeRunning))
                            && ((object)(Reader.NamespaceURI) == (object)(this.id2_Item))) {
                    o.VoucherCodeRunning = Reader.Value;
                    paramsRead[14] = true;
                }
                else if ((paramsRead[15] == false) 
                            && ((object)(Reader.LocalName) == (object)(this.id30_Type))
                            && ((object)(Reader.NamespaceURI) == (object)(this.id2_Item))) {
                    // The Type text goes through Read24_ChannelType, which matches
                    // case-sensitively, so sms throws while SMS yields ChannelType.SMS.
                    o.Type = this.Read24_ChannelType(Reader.Value);
                    paramsRead[15] = true;
                }
                else if ((paramsRead[16] == false) 
                            && ((object)(Reader.LocalName) == (object)(this.id116_ShowOriginal))
                            && ((object)(Reader.NamespaceURI) == (object)(this.id2_Item))) {
                    o.ShowOriginal = System.Xml.XmlConvert.ToBoolean(Reader.Value);
                    paramsRead[16] = true;
                }
                else if ((this.IsXmlnsAttribute(Reader.Name) == false)) {
                    // The message lists every attribute name this reader recognises and is used
                    // only in the unknown-node report.
                    this.UnknownNode(((object)(o)), ":Enabled, :InputPattern, :MinLen, :MaxLen, :Command, :ResultOkPattern, :Timeout, :UsePass, :PassPattern" +
                            ", :PassMinLen, :PassMaxLen, :VoucherCodeTitle, :VoucherCodeLabel, :VoucherPassLabel, :VoucherCodeRunning, :Type, :ShowOriginal");
                }
            }
            Reader.MoveToElement();
            // An empty VoucherDef element keeps all six child properties at their constructor
            // values; only the attributes read above are applied.
            if ((Reader.IsEmptyElement == true)) {
                Reader.Skip();
                return o;
            }
            Reader.ReadStartElement();
            Reader.MoveToContent();
            int whileIterations8 = 0;
            int readerCount8 = this.ReaderCount;
            while (((Reader.NodeType != System.Xml.XmlNodeType.EndElement) 
                        && (Reader.NodeType != System.Xml.XmlNodeType.None))) {
                if ((Reader.NodeType == System.Xml.XmlNodeType.Element)) {
                    // Children may come in any order because each pass tests every name; a second
                    // OutUssd after the first fails its flag test and is reported as unknown
                    // instead of replacing the first.
                    if ((paramsRead[17] == false) 
                                && ((object)(Reader.LocalName) == (object)(this.id36_OutUssd))
                                && ((object)(Reader.NamespaceURI) == (object)(this.id2_Item))) {
                        // Child readers are called with isNullable false and checkType true, so
                        // xsi:nil on these children is never turned into a null, while a wrong
                        // xsi:type still throws.
                        o.OutUssd = this.Read26_OutUssdDef(false, true);
                        paramsRead[17] = true;
                    }
                    else if ((paramsRead[18] == false) 
                                && ((object)(Reader.LocalName) == (object)(this.id37_InUssd))
                                && ((object)(Reader.NamespaceURI) == (object)(this.id2_Item))) {
                        o.InUssd = this.Read33_InUssdDef(false, true);
                        paramsRead[18] = true;
                    }
                    else if ((paramsRead[19] == false) 
                                && ((object)(Reader.LocalName) == (object)(this.id34_OutSMS))
                                && ((object)(Reader.NamespaceURI) == (object)(this.id2_Item))) {
                        o.OutSMS = this.Read34_OutSMSDef(false, true);
                        paramsRead[19] = true;
                    }
                    else if ((paramsRead[20] == false) 
                                && ((object)(Reader.LocalName) == (object)(this.id35_InSMS))
                                && ((object)(Reader.NamespaceURI) == (object)(this.id2_Item))) {
                        o.InSMS = this.Read37_InSMSDef(false, true);
                        paramsRead[20] = true;
                    }
                    else if ((paramsRead[21] == false) 
                                && ((object)(Reader.LocalName) == (object)(this.id89_WSCall))
                                && ((object)(Reader.NamespaceURI) == (object)(this.id2_Item))) {
                        o.WsCall = this.Read41_WsCallDef(false, true);
                        paramsRead[21] = true;
                    }
                    else if ((paramsRead[22] == false) 
                                && ((object)(Reader.LocalName) == (object)(this.id117_Locs))
                                && ((object)(Reader.NamespaceURI) == (object)(this.id2_Item))) {
                        // Locs goes to Read6_Localisations, which reads its list of Loc children
                        // and returns only after consuming the Locs end tag.
                        o.Locs = this.Read6_Localisations(false, true);
                        paramsRead[22] = true;
                    }
                    else {
                        this.UnknownNode(((object)(o)), ":OutUssd, :InUssd, :OutSMS, :InSMS, :WSCall, :Locs");
                    }
                }
                else {
                    // Text or other non-element content between the children is reported as
                    // unknown rather than stored.
                    UnknownNode(((object)(o)), ":OutUssd, :InUssd, :OutSMS, :InSMS, :WSCall, :Locs");
                }
                Reader.MoveToContent();
                CheckReaderCount(ref whileIterations8, ref readerCount8);
            }
            ReadEndElement();
            return o;
        }
        
        /// <summary>
        /// Builds a Localisations holder whose only content is a list of Loc children; it
        /// recognises no attributes, so any attribute that is not an xmlns declaration is reported.
        /// </summary>
        private Galrotro.Platform.Localisations Read6_Localisations(bool isNullable, bool checkType) {
            System.Xml.XmlQualifiedName xsiType = checkType ? this.GetXsiType() : null;
            bool isNull = false;
            if ((isNullable == true)) {
                isNull = this.ReadNull();
            }
            if (((checkType == true) 
                        && (xsiType != null))) {
                if ((((object)(xsiType.Name) != (object)(this.id118_Localisations)) 
                            || ((object)(xsiType.Namespace) != (object)(this.id2_Item)))) {
                    throw this.CreateUnknownTypeException(xsiType);
                }
            }
            if ((isNull == true)) {
                return null;
            }
            Galrotro.Platform.Localisations o = new Galrotro.Platform.Localisations();
            // Makes sure LocList exists before reading; if the constructor already created one,
            // that list is reused and new entries are appended after any it holds.
            if ((o.LocList == null)) {
                o.LocList = new System.Collections.Generic.List<Galrotro.Platform.Localisation>();
            }
            // logel7 refers to the same list as LocList, so each parsed Localisation is added
            // straight into the object's own list.
            System.Collections.Generic.List<Galrotro.Platform.Localisation> logel7 = o.LocList;
            // Read attributes of Localisations
            while (Reader.MoveToNextAttribute()) {
                if ((this.IsXmlnsAttribute(Reader.Name) == false)) {
                    // No expected-names list is passed, since this reader defines no attributes at
                    // all.
                    this.UnknownNode(((object)(o)));
                }
            }
            Reader.MoveToElement();
            if ((Reader.IsEmptyElement == true)) {
                Reader.Skip();
                return o;
            }
            Reader.ReadStartElement();
            Reader.MoveToContent();
            int whileIterations9 = 0;
            int readerCount9 = this.ReaderCount;
            while (((Reader.NodeType != System.Xml.XmlNodeType.EndElement) 
                        && (Reader.NodeType != System.Xml.XmlNodeType.None))) {
                if ((Reader.NodeType == System.Xml.XmlNodeType.Element)) {
                    // Loc elements have no flag, so any number may appear; each is appended in
                    // document order, so three Loc elements give a LocList of three entries.
                    if (((object)(Reader.LocalName) == (object)(this.id119_Loc)) 
                                && ((object)(Reader.NamespaceURI) == (object)(this.id2_Item))) {
                        if ((logel7 == null)) {
                            Reader.Skip();
                        }
                        else {
                            // Read5_Localisation consumes the whole Loc element, including its end
                            // tag or the self-closing form, so the next MoveToContent lands on the
                            // following sibling.
                            logel7.Add(this.Read5_Localisation(false, true));
                        }
                    }
                    else {
                        UnknownNode(((object)(o)), ":Loc");
                    }
                }
                else {
                    UnknownNode(((object)(o)), ":Loc");
                }
                Reader.MoveToContent();
                CheckReaderCount(ref whileIterations9, ref readerCount9);
            }
            ReadEndElement();
            return o;
        }
        
        /// <summary>
        /// Builds one Localisation from its Lang, Id and Text attributes; the element defines no
        /// child content.
        /// </summary>
        private Galrotro.Platform.Localisation Read5_Localisation(bool isNullable, bool checkType) {
            System.Xml.XmlQualifiedName xsiType = checkType ? this.GetXsiType() : null;
            bool isNull = false;
            if ((isNullable == true)) {
                isNull = this.ReadNull();
            }
            if (((checkType == true) 
                        && (xsiType != null))) {
                if ((((object)(xsiType.Name) != (object)(this.id120_Localisation)) 
                            || ((object)(xsiType.Namespace) != (object)(this.id2_Item)))) {
                    throw this.CreateUnknownTypeException(xsiType);
                }
            }
            if ((isNull == true)) {
                return null;
            }
            Galrotro.Platform.Localisation o = new Galrotro.Platform.Localisation();
            bool[] paramsRead = new bool[3];
            // Read attributes of Localisation
            while (Reader.MoveToNextAttribute()) {
                if ((paramsRead[0] == false) 
                            && ((object)(Reader.LocalName) == (object)(this.id121_Lang))
                            && ((object)(Reader.NamespaceURI) == (object)(this.id2_Item))) {
                    // The attribute named Lang fills the Language property; its format is not
                    // checked, and repeated Id values across Loc siblings are not detected here.
                    o.Language = Reader.Value;
                    paramsRead[0] = true;
                }
                else if ((paramsRead[1] == false) 
                            && ((object)(Reader.LocalName) == (object)(this.id122_Id))
                            && ((object)(Reader.NamespaceURI) == (object)(this.id2_Item))) {
                    o.Id = Reader.Value;
                    paramsRead[1] = true;
                }
                else if ((paramsRead[2] == false) 
                            && ((object)(Reader.LocalName) == (object)(this.id60_Text))
                            && ((object)(Reader.NamespaceURI) == (object)(this.id2_Item))) {
                    // Text comes from an attribute, not element content, so character data written
                    // inside a Loc reaches the unknown-node branch below and leaves Text unset.
                    o.Text = Reader.Value;
                    paramsRead[2] = true;
                }
                else if ((this.IsXmlnsAttribute(Reader.Name) == false)) {
                    this.UnknownNode(((object)(o)), ":Lang, :Id, :Text");
                }
            }
            Reader.MoveToElement();
            if ((Reader.IsEmptyElement == true)) {
                Reader.Skip();
                return o;
            }
            Reader.ReadStartElement();
            Reader.MoveToContent();
            int whileIterations10 = 0;
            int readerCount10 = this.ReaderCount;
            while (((Reader.NodeType != System.Xml.XmlNodeType.EndElement) 
                        && (Reader.NodeType != System.Xml.XmlNodeType.None))) {
                // Both branches report the node, so text and child elements inside a Loc never
                // change the Localisation.
                if ((Reader.NodeType == System.Xml.XmlNodeType.Element)) {
                    UnknownNode(((object)(o)), "");
                }
                else {
                    UnknownNode(((object)(o)), "");
                }
                Reader.MoveToContent();
                this.CheckReaderCount(ref whileIterations10, ref readerCount10);
            }
            ReadEndElement();
            return o;
        }
        
        /// <summary>
        /// Maps attribute text to a ChannelType by exact, case-sensitive comparison with five
        /// spellings; leading or trailing spaces also fail the match.
        /// </summary>
        private Galrotro.Base.Contracts.ChannelType Read24_ChannelType(string s) {
            switch (s) {
                case @"None":
                    return Galrotro.Base.Contracts.ChannelType.None;
                case @"SMS":
                    return Galrotro.Base.Contracts.ChannelType.SMS;
                case @"USSD":
                    return Galrotro.Base.Contracts.ChannelType.USSD;
                case @"WS":
                    return Galrotro.Base.Contracts.ChannelType.WS;
                case @"MIG":
                    return Galrotro.Base.Contracts.ChannelType.MIG;
            }
            // Any other text ends in the exception from CreateUnknownConstantException, naming the
            // value and the enum type, so one bad Type attribute aborts the enclosing VoucherDef
            // read.
            throw CreateUnknownConstantException(s, typeof(Galrotro.Base.Contracts.ChannelType));
        }
        
        /// <summary>
        /// Builds an AlwaysBestConnectedDef only from child elements; the nine flag slots belong
        /// one each to the nine children, and no attributes are recognised.
        /// </summary>
        private Galrotro.Platform.OPCO.AlwaysBestConnectedDef Read93_AlwaysBestConnectedDef(bool isNullable, bool checkType) {
            System.Xml.XmlQualifiedName xsiType = checkType ? this.GetXsiType() : null;
            bool isNull = false;
            if ((isNullable == true)) {
                isNull = this.ReadNull();
            }
            if (((checkType == true) 
                        && (xsiType != null))) {
                if ((((object)(xsiType.Name) != (object)(this.id123_AlwaysBestConnectedDef)) 
                            || ((object)(xsiType.Namespace) != (object)(this.id2_Item)))) {
                    throw this.CreateUnknownTypeException(xsiType);
                }
            }
            if ((isNull == true)) {
                return null;
            }
            Galrotro.Platform.OPCO.AlwaysBestConnectedDef o = new Galrotro.Platform.OPCO.AlwaysBestConnectedDef();
            bool[] paramsRead = new bool[9];
            // Read attributes of AlwaysBestConnectedDef
            while (Reader.MoveToNextAttribute()) {
                if ((this.IsXmlnsAttribute(Reader.Name) == false)) {
                    this.UnknownNode(((object)(o)));
                }
            }
            Reader.MoveToElement();
            if ((Reader.IsEmptyElement == true)) {
                Reader.Skip();
                return o;
            }
            Reader.ReadStartElement();
            Reader.MoveToContent();
            int whileIterations11 = 0;
            int readerCount11 = this.ReaderCount;
            // Unlike the attribute-only readers, all data here comes from this loop; each pass
            // handles exactly one child, and MoveToContent then moves on to the next.
            while (((Reader.NodeType != System.Xml.XmlNodeType.EndElement) 
                        && (Reader.NodeType != System.Xml.XmlNodeType.None))) {
                if ((Reader.NodeType == System.Xml.XmlNodeType.Element)) {
                    if ((paramsRead[0] == false) 
                                && ((object)(Reader.LocalName) == (object)(this.id124_WWanOpenBrowserUrl))
                                && ((object)(Reader.NamespaceURI) == (object)(this.id2_Item))) {
                        // ReadElementString returns the element's text and moves past its end tag;
                        // it throws if the element holds child elements, so each URL must be plain
                        // text.
                        o.WWanOpenBrowserUrl = Reader.ReadElementString();
                        paramsRead[0] = true;
                    }
                    else if ((paramsRead[1] == false) 
                                && ((object)(Reader.LocalName) == (object)(this.id125_WLanOpenBrowserUrl))
                                && ((object)(Reader.NamespaceURI) == (object)(this.id2_Item))) {
                        o.WLanOpenBrowserUrl = Reader.ReadElementString();
                        paramsRead[1] = true;
                    }
                    else if ((paramsRead[2] == false) 
                                && ((object)(Reader.LocalName) == (object)(this.id126_PrefWlans))
                                && ((object)(Reader.NamespaceURI) == (object)(this.id2_Item))) {
                        o.PrefWlans = this.Read78_PreferredWlans(false, true);
                        paramsRead[2] = true;
                    }
                    else if ((paramsRead[3] == false) 
                                && ((object)(Reader.LocalName) == (object)(this.id127_SwitchingBehaviour))
                                && ((object)(Reader.NamespaceURI) == (object)(this.id2_Item))) {
                        o.SwitchingBehaviour = this.Read82_SwitchingBehaviourDef(false, true);
                        paramsRead[3] = true;
                    }
                    else if ((paramsRead[4] == false) 
                                && ((object)(Reader.LocalName) == (object)(this.id128_AutoVpn))
                                && ((object)(Reader.NamespaceURI) == (object)(this.id2_Item))) {
                        o.AutoVpn = this.Read83_AutoVpnDef(false, true);
                        paramsRead[4] = true;
                    }
                    else if ((paramsRead[5] == false) 
                                && ((object)(Reader.LocalName) == (object)(this.id129_National))
                                && ((object)(Reader.NamespaceURI) == (object)(this.id2_Item))) {
                        // National and International share Read88_RoamingSpecificDef and differ
                        // only in the property they fill; each has its own flag, so one of each is
                        // accepted.
                        o.National = this.Read88_RoamingSpecificDef(false, true);
                        paramsRead[5] = true;
                    }
                    else if ((paramsRead[6] == false) 
                                && ((object)(Reader.LocalName) == (object)(this.id130_International))
                                && ((object)(Reader.NamespaceURI) == (object)(this.id2_Item))) {
                        o.International = this.Read88_RoamingSpecificDef(false, true);
                        paramsRead[6] = true;
                    }
                    else if ((paramsRead[7] == false) 
                                && ((object)(Reader.LocalName) == (object)(this.id131_QoS))
                                && ((object)(Reader.NamespaceURI) == (object)(this.id2_Item))) {
                        o.Qos = this.Read90_QosDef(false, true);
                        paramsRead[7] = true;
                    }
                    else if ((paramsRead[8] == false) 
                                && ((object)(Reader.LocalName) == (object)(this.id132_Wispr))
                                && ((object)(Reader.NamespaceURI) == (object)(this.id2_Item))) {
                        // Wispr leads into Read92_WisprDef, which reads its algorithm attribute,
                        // anchor points, timeouts and URL lists before returning here.
                        o.Wispr = this.Read92_WisprDef(false, true);
                        paramsRead[8] = true;
                    }
                    else {
                        // An unrecognised child is reported with the full list of recognised names
                        // and read past; it does not stop the read of the remaining children.
                        this.UnknownNode(((object)(o)), ":WWanOpenBrowserUrl, :WLanOpenBrowserUrl, :PrefWlans, :SwitchingBehaviour, :AutoVpn, :Natio" +
                                "nal, :International, :QoS, :Wispr");
                    }
                }
                else {
                    UnknownNode(((object)(o)), ":WWanOpenBrowserUrl, :WLanOpenBrowserUrl, :PrefWlans, :SwitchingBehaviour, :AutoVpn, :Natio" +
                            "nal, :International, :QoS, :Wispr");
                }
                Reader.MoveToContent();
                CheckReaderCount(ref whileIterations11, ref readerCount11);
            }
            // After the end tag is consumed, control returns to the caller with the reader on
            // whatever follows this element.
            ReadEndElement();
            return o;
        }
        
        /// <summary>
        /// Builds a WisprDef from two attributes and nine kinds of child element. Slots 0 and 10
        /// belong to the attributes and slots 1 to 6 and 9 to single children, while slots 7 and 8
        /// are never set because the two URL lists may repeat.
        /// </summary>
        private Galrotro.Platform.OPCO.WisprDef Read92_WisprDef(bool isNullable, bool checkType) {
            System.Xml.XmlQualifiedName xsiType = checkType ? this.GetXsiType() : null;
            bool isNull = false;
            if ((isNullable == true)) {
                isNull = this.ReadNull();
            }
            if (((checkType == true) 
                        && (xsiType != null))) {
                if ((((object)(xsiType.Name) != (object)(this.id133_WisprDef)) 
                            || ((object)(xsiType.Namespace) != (object)(this.id2_Item)))) {
                    throw this.CreateUnknownTypeException(xsiType);
                }
            }
            if ((isNull == true)) {
                return null;
            }
            // Both URL lists are created up front when the constructor leaves them null; logel61
            // and logel62 refer to those same lists, so repeated HotspotUrl and LogoffUrl elements
            // append to them directly.
            Galrotro.Platform.OPCO.WisprDef o = new Galrotro.Platform.OPCO.WisprDef();
            if ((o.HotspotUrl == null)) {
                o.HotspotUrl = new System.Collections.Generic.List<string>();
            }
            System.Collections.Generic.List<string> logel61 = o.HotspotUrl;
            if ((o.LogoffUrl == null)) {
                o.LogoffUrl = new System.Collections.Generic.List<string>();
            }
            System.Collections.Generic.List<string> logel62 = o.LogoffUrl;
            bool[] paramsRead = new bool[11];
            // Read attributes of WisprDef
            while (Reader.MoveToNextAttribute()) {
                if ((paramsRead[0] == false) 
                            && ((object)(Reader.LocalName) == (object)(this.id134_Algorithm))
                            && ((object)(Reader.NamespaceURI) == (object)(this.id2_Item))) {
                    // The Algorithm attribute is parsed through Read91_L0WisprAlgorithm, so any
                    // value other than its two exact spellings throws.
                    o.Algorithm = this.Read91_L0WisprAlgorithm(Reader.Value);
                    paramsRead[0] = true;
                }
                else if ((paramsRead[10] == false) 
                            && ((object)(Reader.LocalName) == (object)(this.id135_AllowAutoRedirect))
                            && ((object)(Reader.NamespaceURI) == (object)(this.id2_Item))) {
                    // AllowAutoRedirect uses slot 10, the last of the eleven, leaving the middle
                    // slots to the child elements checked in the loop below.
                    o.AllowAutoRedirect = System.Xml.XmlConvert.ToBoolean(Reader.Value);
                    paramsRead[10] = true;
                }
                else if ((this.IsXmlnsAttribute(Reader.Name) == false)) {
                    this.UnknownNode(((object)(o)), ":Algorithm, :AllowAutoRedirect");
                }
            }
            Reader.MoveToElement();
            // An empty Wispr element still returns two empty URL lists, never null ones, because
            // they were set up before this check.
            if ((Reader.IsEmptyElement == true)) {
                Reader.Skip();
                return o;
            }
            Reader.ReadStartElement();
            Reader.MoveToContent();
            int whileIterations12 = 0;
            int readerCount12 = this.ReaderCount;
            while (((Reader.NodeType != System.Xml.XmlNodeType.EndElement) 
                        && (Reader.NodeType != System.Xml.XmlNodeType.None))) {
                if ((Reader.NodeType == System.Xml.XmlNodeType.Element)) {
                    // Arbitrary and KeepAlive are both read by Read84_AnchorPointDef; only the
                    // property they land in differs.
                    if ((paramsRead[1] == false) 
                                && ((object)(Reader.LocalName) == (object)(this.id136_Arbitrary))
                                && ((object)(Reader.NamespaceURI) == (object)(this.id2_Item))) {
                        o.Arbitrary = this.Read84_AnchorPointDef(false, true);
                        paramsRead[1] = true;
                    }
                    else if ((paramsRead[2] == false) 
                                && ((object)(Reader.LocalName) == (object)(this.id137_KeepAlive))
                                && ((object)(Reader.NamespaceURI) == (object)(this.id2_Item))) {
                        o.KeepAlive = this.Read84_AnchorPointDef(false, true);
                        paramsRead[2] = true;
                    }
                    else if ((paramsRead[3] == false) 
                                && ((object)(Reader.LocalName) == (object)(this.id138_CredentialsTimeout))
                                && ((object)(Reader.NamespaceURI) == (object)(this.id2_Item))) {
                        // Timeouts are element text rather than attributes, converted with
                        // XmlConvert.ToInt32; surrounding whitespace is tolerated, so text of 30
                        // gives 30, while 30s throws FormatException.
                        o.CredentialsTimeout = System.Xml.XmlConvert.ToInt32(Reader.ReadElementString());
                        paramsRead[3] = true;
                    }
                    else if ((paramsRead[4] == false) 
                                && ((object)(Reader.LocalName) == (object)(this.id139_PollingTimeout))
                                && ((object)(Reader.NamespaceURI) == (object)(this.id2_Item))) {
                        o.PollingTimeout = System.Xml.XmlConvert.ToInt32(Reader.ReadElementString());
                        paramsRead[4] = true;
                    }
                    else if ((paramsRead[5] == false) 
                                && ((object)(Reader.LocalName) == (object)(this.id140_LogoffTimeout))
                                && ((object)(Reader.NamespaceURI) == (object)(this.id2_Item))) {
                        o.LogoffTimeout = System.Xml.XmlConvert.ToInt32(Reader.ReadElementString());
                        paramsRead[5] = true;
                    }
                    else if ((paramsRead[6] == false) 
                                && ((object)(Reader.LocalName) == (object)(this.id141_FailureTimeout))
                                && ((object)(Reader.NamespaceURI) == (object)(this.id2_Item))) {
                        o.FailureTimeout = System.Xml.XmlConvert.ToInt32(Reader.ReadElementString());
                        paramsRead[6] = true;
                    }
                    else if (((object)(Reader.LocalName) == (object)(this.id142_HotspotUrl)) 
                                && ((object)(Reader.NamespaceURI) == (object)(this.id2_Item))) {
                        logel61.Add(Reader.ReadElementString());
                    }
                    else if (((object)(Reader.LocalName) == (object)(this.id143_LogoffUrl)) 
                                && ((object)(Reader.NamespaceURI) == (object)(this.id2_Item))) {
                        logel62.Add(Reader.ReadElementString());
                    }
                    else if ((paramsRead[9] == false) 
                                && ((object)(Reader.LocalName) == (object)(this.id144_UserAgent))
                                && ((object)(Reader.NamespaceURI) == (object)(this.id2_Item))) {
                        // UserAgent uses slot 9, after the two unused list slots, and is read once
                        // as plain element text.
                        o.UserAgent = Reader.ReadElementString();
                        paramsRead[9] = true;
                    }
                    else {
                        this.UnknownNode(((object)(o)), ":Arbitrary, :KeepAlive, :CredentialsTimeout, :PollingTimeout, :LogoffTimeout, :FailureTime" +
                                "out, :HotspotUrl, :LogoffUrl, :UserAgent");
                    }
                }
                else {
                    UnknownNode(((object)(o)), ":Arbitrary, :KeepAlive, :CredentialsTimeout, :PollingTimeout, :LogoffTimeout, :FailureTime" +
                            "out, :HotspotUrl, :LogoffUrl, :UserAgent");
                }
                Reader.MoveToContent();
                CheckReaderCount(ref whileIterations12, ref readerCount12);
            }
            ReadEndElement();
            return o;
        }
        
        /// <summary>
        /// Builds an AnchorPointDef from the Latency and ResponsePattern attributes plus a single
        /// Server child, with slot 0 for Server and slots 1 and 2 for the attributes.
        /// </summary>
        private Galrotro.Platform.OPCO.AnchorPointDef Read84_AnchorPointDef(bool isNullable, bool checkType) {
            System.Xml.XmlQualifiedName xsiType = checkType ? this.GetXsiType() : null;
            bool isNull = false;
            if ((isNullable == true)) {
                isNull = this.ReadNull();
            }
            if (((checkType == true) 
                        && (xsiType != null))) {
                if ((((object)(xsiType.Name) != (object)(this.id145_AnchorPointDef)) 
                            || ((object)(xsiType.Namespace) != (object)(this.id2_Item)))) {
                    throw this.CreateUnknownTypeException(xsiType);
                }
            }
            if ((isNull == true)) {
                return null;
            }
            Galrotro.Platform.OPCO.AnchorPointDef o = new Galrotro.Platform.OPCO.AnchorPointDef();
            bool[] paramsRead = new bool[3];
            // Read attributes of AnchorPointDef
            while (Reader.MoveToNextAttribute()) {
                if ((paramsRead[1] == false) 
                            && ((object)(Reader.LocalName) == (object)(this.id146_Latency))
                            && ((object)(Reader.NamespaceURI) == (object)(this.id2_Item))) {
                    // Latency must be an integer string; ToInt32 throws on text such as fast or on
                    // values outside Int32 range.
                    o.Latency = System.Xml.XmlConvert.ToInt32(Reader.Value);
                    paramsRead[1] = true;
                }
                else if ((paramsRead[2] == false) 
                            && ((object)(Reader.LocalName) == (object)(this.id147_ResponsePattern))
                            && ((object)(Reader.NamespaceURI) == (object)(this.id2_Item))) {
                    o.ResponsePattern = Reader.Value;
                    paramsRead[2] = true;
                }
                else if ((this.IsXmlnsAttribute(Reader.Name) == false)) {
                    this.UnknownNode(((object)(o)), ":Latency, :ResponsePattern");
                }
            }
            Reader.MoveToElement();
            // A self-closing anchor element yields an object with Latency and ResponsePattern from
            // attributes and Server left at its constructor value.
            if ((Reader.IsEmptyElement == true)) {
                Reader.Skip();
                return o;
            }
            Reader.ReadStartElement();
            Reader.MoveToContent();
            int whileIterations13 = 0;
            int readerCount13 = this.ReaderCount;
            while (((Reader.NodeType != System.Xml.XmlNodeType.EndElement) 
                        && (Reader.NodeType != System.Xml.XmlNodeType.None))) {
                if ((Reader.NodeType == System.Xml.XmlNodeType.Element)) {
                    if ((paramsRead[0] == false) 
                                && ((object)(Reader.LocalName) == (object)(this.id148_Server))
                                && ((object)(Reader.NamespaceURI) == (object)(this.id2_Item))) {
                        // Server is read as plain text; a second Server element fails the flag
                        // test and is reported as unknown rather than replacing the first.
                        o.Server = Reader.ReadElementString();
                        paramsRead[0] = true;
                    }
                    else {
                        this.UnknownNode(((object)(o)), ":Server");
                    }
                }
                else {
                    UnknownNode(((object)(o)), ":Server");
                }
                Reader.MoveToContent();
                CheckReaderCount(ref whileIterations13, ref readerCount13);
            }
            ReadEndElement();
            return o;
        }
        
        /// <summary>
        /// Maps the Algorithm attribute text to L0WisprAlgorithm with the same exact,
        /// case-sensitive matching as Read24_ChannelType, accepting only two spellings.
        /// </summary>
        private Galrotro.Base.Contracts.L0WisprAlgorithm Read91_L0WisprAlgorithm(string s) {
            switch (s) {
                case @"None":
                    return Galrotro.Base.Contracts.L0WisprAlgorithm.None;
                case @"Sfr":
                    return Galrotro.Base.Contracts.L0WisprAlgorithm.Sfr;
            }
            // Any other value throws through CreateUnknownConstantException; neither
            // Read92_WisprDef nor Read93_AlwaysBestConnectedDef catches it, so the whole
            // connectivity read fails.
            throw CreateUnknownConstantException(s, typeof(Galrotro.Base.Contracts.L0WisprAlgorithm));
        }
    }
}
