/*
 * Converts an Opcos object graph to and from XML through the XmlSerializer framework, and the
 * disabled warning covers public members that carry no XML doc comments. The writer walks the tree
 * from the top: an Opcos root holds OpcoEntry elements, each with scalar attributes and optional
 * RcvrOpcos (a GenericProperties holding Prop children) and Locs (a Localisations holding Loc
 * children). The reader mirrors that path, matching names against the id fields that InitIDs fills
 * from the reader's name table, so those fields must be set before any Read method runs.
 * OpcosSerializer and XmlSerializerContract plug this reader and writer into XmlSerializer for the
 * Opcos type only.
 */
#pragma warning disable 1591

namespace Galrotro.OpcosSerialization {
    using System;
    using System.Xml.Serialization;
    using Galrotro.Data;
    
    
    /// <summary>
    /// Writes each object as an element named by its caller, with scalars as attributes and
    /// collections as repeated child elements in list order.
    /// </summary>
    public class XmlSerializationWriterOpcos : System.Xml.Serialization.XmlSerializationWriter {
        
        /// <summary>
        /// Entry point for a whole document. A null root still produces a well-formed document
        /// holding a single Opcos element marked as nil; any non-null argument that is not an Opcos
        /// fails the cast below with an InvalidCastException.
        /// </summary>
        public void Write8_Opcos(object o) {
            this.WriteStartDocument();
            if ((o == null)) {
                this.WriteNullTagLiteral(@"Opcos", @"");
                return;
            }
            // Flags the next element as the document root before it is started.
            this.TopLevelElement();
            // The root is nullable, but needType is false, so its exact runtime type must be Opcos
            // and no xsi:type attribute is written.
            this.Write7_Opcos(@"Opcos", @"", ((Opcos)(o)), true, false);
        }

        /// <summary>
        /// Shared pattern of every Write method here: a null object writes a nil element only when
        /// isNullable is set and otherwise writes nothing; with needType false, a subclass is
        /// rejected with an exception rather than written under the base name.
        /// </summary>
        void Write7_Opcos(string n, string ns, Opcos o, bool isNullable, bool needType) {
            if ((o == null)) {
                if (isNullable) this.WriteNullTagLiteral(n, ns);
                return;
            }
            if (!needType) {
                System.Type t = o.GetType();
                if ((t != typeof(Opcos))) throw this.CreateUnknownTypeException(o);
            }
            this.WriteStartElement(n, ns, o, false, null);
            if (needType) this.WriteXsiType(@"Opcos", @"");
            // A null OpcoEntries list writes an Opcos element with no children, which the reader
            // turns back into an empty list rather than null.
            System.Collections.Generic.List<OpcoEntry> a1 = ((System.Collections.Generic.List<OpcoEntry>)(o.OpcoEntries));
            if ((a1 != null)) {
                for (int i = 0; (i < a1.Count); i++) {
                    // Entries go out with isNullable false, so a null item in the list is dropped
                    // silently and the list read back is shorter.
                    this.Write6_OpcoEntry(@"OpcoEntry", @"", ((OpcoEntry)(a1[i])), false, false);
                }
            }
            this.WriteEndElement(o);
        }
        
        /// <summary>
        /// Attributes must all be written before the child elements, because the element's start
        /// tag is still open only until the first child begins.
        /// </summary>
        void Write6_OpcoEntry(string n, string ns, OpcoEntry o, bool isNullable, bool needType) {
            if ((o == null)) {
                if (isNullable) this.WriteNullTagLiteral(n, ns);
                return;
            }
            if (!needType) {
                System.Type t = o.GetType();
                if ((t != typeof(OpcoEntry))) throw this.CreateUnknownTypeException(o);
            }
            this.WriteStartElement(n, ns, o, false, null);
            if (needType) this.WriteXsiType(@"OpcoEntry", @"");
            // XmlConvert formats with the invariant culture, so 1234 becomes "1234" with no group
            // separators, whatever the thread culture is.
            this.WriteAttribute(@"CCMNC", @"", System.Xml.XmlConvert.ToString(((int)(o.CcMnc))));
            // For the string attributes below, a null value leaves the attribute out, and reading
            // it back then leaves the property at whatever the OpcoEntry constructor sets.
            this.WriteAttribute(@"Opco", @"", ((string)(o.PartnerName)));
            this.WriteAttribute(@"Country", @"", ((string)(o.Country)));
            this.WriteAttribute(@"Phone", @"", ((string)(o.SmscPhoneNumber)));
            this.WriteAttribute(@"PhonePrefix", @"", ((string)(o.SmscPhonePrefix)));
            this.WriteAttribute(@"TrunkPrefix", @"", ((string)(o.SmscTrunkPrefix)));
            // Booleans are written as lowercase "true" or "false", which XmlConvert.ToBoolean on
            // the read side accepts.
            this.WriteAttribute(@"DisplayLocalNumber", @"", System.Xml.XmlConvert.ToString(((bool)(o.DisplayLocalNumber))));
            // RcvrOpcos is always written before Locs, though the reader accepts them in either
            // order. A null value omits the element, because isNullable is false.
            this.Write3_GenericProperties(@"RcvrOpcos", @"", ((GenericProperties)(o.RcvrOpcos)), false, false);
            this.Write5_Localisations(@"Locs", @"", ((Localisations)(o.Locs)), false, false);
            this.WriteEndElement(o);
        }

        /// <summary>
        /// Writes the Locs wrapper element with one Loc child per list item; a null LocList gives
        /// an empty wrapper.
        /// </summary>
        void Write5_Localisations(string n, string ns, Localisations o, bool isNullable, bool needType) {
            if ((o == null)) {
                if (isNullable) this.WriteNullTagLiteral(n, ns);
                return;
            }
            if (!needType) {
                System.Type t = o.GetType();
                if ((t != typeof(Localisations))) throw this.CreateUnknownTypeException(o);
            }
            this.WriteStartElement(n, ns, o, false, null);
            if (needType) this.WriteXsiType(@"Localisations", @"");
            System.Collections.Generic.List<Localisation> a2 = ((System.Collections.Generic.List<Localisation>)(o.LocList));
            if ((a2 != null)) {
                for (int i = 0; (i < a2.Count); i++) {
                    this.Write4_Localisation(@"Loc", @"", ((Localisation)(a2[i])), false, false);
                }
            }
            this.WriteEndElement(o);
        }
        
        /// <summary>
        /// A leaf element: Lang, Id and Text become attributes and no child content is written.
        /// </summary>
        void Write4_Localisation(string n, string ns, Localisation o, bool isNullable, bool needType) {
            if ((o == null)) {
                if (isNullable) this.WriteNullTagLiteral(n, ns);
                return;
            }
            if (!needType) {
                System.Type t = o.GetType();
                if ((t != typeof(Localisation))) throw this.CreateUnknownTypeException(o);
            }
            this.WriteStartElement(n, ns, o, false, null);
            if (needType) this.WriteXsiType(@"Localisation", @"");
            this.WriteAttribute(@"Lang", @"", ((string)(o.Language)));
            this.WriteAttribute(@"Id", @"", ((string)(o.Id)));
            this.WriteAttribute(@"Text", @"", ((string)(o.Text)));
            this.WriteEndElement(o);
        }
        
        /// <summary>
        /// Writes a GenericProperties object under whatever element name the caller passes, here
        /// RcvrOpcos, with Default as an attribute followed by one Prop child per list entry.
        /// </summary>
        void Write3_GenericProperties(string n, string ns, GenericProperties o, bool isNullable, bool needType) {
            if ((o == null)) {
                if (isNullable) this.WriteNullTagLiteral(n, ns);
                return;
            }
            if (!needType) {
                System.Type t = o.GetType();
                if ((t != typeof(GenericProperties))) throw this.CreateUnknownTypeException(o);
            }
            this.WriteStartElement(n, ns, o, false, null);
            if (needType) this.WriteXsiType(@"GenericProperties", @"");
            // Default has to be written before the Prop loop, because attributes cannot be added
            // once the first child element has started.
            this.WriteAttribute(@"Default", @"", ((string)(o.Default)));
            System.Collections.Generic.List<GenericProperty> a3 = ((System.Collections.Generic.List<GenericProperty>)(o.Props));
            if ((a3 != null)) {
                for (int i = 0; (i < a3.Count); i++) {
                    this.Write2_GenericProperty(@"Prop", @"", ((GenericProperty)(a3[i])), false, false);
                }
            }
            this.WriteEndElement(o);
        }
        
        /// <summary>
        /// A leaf element holding one Key and Val pair as attributes; either is omitted when null.
        /// </summary>
        void Write2_GenericProperty(string n, string ns, GenericProperty o, bool isNullable, bool needType) {
            if ((o == null)) {
                if (isNullable) this.WriteNullTagLiteral(n, ns);
                return;
            }
            if (!needType) {
                System.Type t = o.GetType();
                if ((t != typeof(GenericProperty))) throw this.CreateUnknownTypeException(o);
            }
            this.WriteStartElement(n, ns, o, false, null);
            if (needType) this.WriteXsiType(@"GenericProperty", @"");
            this.WriteAttribute(@"Key", @"", ((string)(o.Key)));
            this.WriteAttribute(@"Val", @"", ((string)(o.Val)));
            this.WriteEndElement(o);
        }
        
        /// <summary>
        /// Nothing to register: this object graph holds no referenced or encoded types that need
        /// callbacks.
        /// </summary>
        protected override void InitCallbacks() {
        }
    }
    
    /// <summary>
    /// Reads the same shape back. Each Read method expects the reader to sit on its element's start
    /// tag and leaves it just past the matching end tag.
    /// </summary>
    public class XmlSerializationReaderOpcos : System.Xml.Serialization.XmlSerializationReader {
        
        /// <summary>
        /// Each id field holds the name-table instance of one element or attribute name, assigned
        /// in InitIDs and compared against Reader.LocalName and Reader.NamespaceURI.
        /// </summary>
        string id24_Val;
        
        string id1_Opcos;
        
        string id18_Text;
        
        string id4_CCMNC;
        
        string id20_Default;
        
        string id12_Locs;
        
        string id23_Key;
        
        string id19_GenericProperties;
        
        string id17_Id;
        
        string id9_TrunkPrefix;
        
        string id11_RcvrOpcos;
        
        string id16_Lang;
        
        string id5_Opco;
        
        string id21_Prop;
        
        string id15_Localisation;
        
        /// <summary>
        /// Namespace that every matched element, attribute and xsi:type must carry; it is the same
        /// namespace the writer uses.
        /// </summary>
        string id2_Item;
        
        string id22_GenericProperty;
        
        string id8_PhonePrefix;
        
        string id14_Loc;
        
        string id6_Country;
        
        string id3_OpcoEntry;
        
        string id13_Localisations;
        
        string id7_Phone;
        
        string id10_DisplayLocalNumber;
        
        /// <summary>
        /// Entry point for a whole document. MoveToContent skips the declaration, comments and
        /// whitespace; a root element with another name throws, while input with no element at all
        /// goes to UnknownNode and yields null.
        /// </summary>
        public object Read8_Opcos() {
            object o = null;
            this.Reader.MoveToContent();
            if ((this.Reader.NodeType == System.Xml.XmlNodeType.Element)) {
                if (((this.Reader.LocalName == this.id1_Opcos) 
                            && (this.Reader.NamespaceURI == this.id2_Item))) {
                    // Both flags are true here, so the root may carry xsi:nil (which returns null)
                    // or an xsi:type, which then must name Opcos.
                    o = this.Read7_Opcos(true, true);
                }
                else {
                    throw this.CreateUnknownNodeException();
                }
            }
            else {
                this.UnknownNode(null, @":Opcos");
            }
            return ((object)(o));
        }
        
        /// <summary>
        /// The xsi:type check runs even when the element is nil, so a nil element with a wrong type
        /// name still throws before null is returned.
        /// </summary>
        Galrotro.Data.Opcos Read7_Opcos(bool isNullable, bool checkType) {
            System.Xml.XmlQualifiedName xsiType = (checkType ? this.GetXsiType() : null);
            bool isNull = false;
            if (isNullable) isNull = this.ReadNull();
            if ((checkType 
                        && (xsiType != null))) {
                if (((xsiType.Name != this.id1_Opcos) 
                            || (xsiType.Namespace != this.id2_Item))) {
                    throw this.CreateUnknownTypeException(xsiType);
                }
            }
            if (isNull) return null;
            Galrotro.Data.Opcos o = new Galrotro.Data.Opcos();
            // Makes sure the list exists, so an empty or childless Opcos element reads back as an
            // empty list and not as null.
            if ((o.OpcoEntries == null)) {
                o.OpcoEntries = new System.Collections.Generic.List<OpcoEntry>();
            }
            System.Collections.Generic.List<OpcoEntry> a4_OpcoEntries = ((System.Collections.Generic.List<OpcoEntry>)(o.OpcoEntries));
            // The root defines no attributes. Namespace declarations are passed over, and any
            // other attribute goes to UnknownNode, which reports it instead of failing the read.
            while (this.Reader.MoveToNextAttribute()) {
                if ((!this.IsXmlnsAttribute(this.Reader.Name))) {
                    this.UnknownNode(((object)(o)));
                }
            }
            // Returns from the attribute axis to the element so that IsEmptyElement describes the
            // element itself.
            this.Reader.MoveToElement();
            // A self-closing Opcos element has no end tag for ReadEndElement to consume, so Skip
            // moves past it and the empty object is returned at once.
            if (this.Reader.IsEmptyElement) {
                this.Reader.Skip();
                return o;
            }
            this.Reader.ReadStartElement();
            this.Reader.MoveToContent();
            int whileIterations5 = 0;
            // The counters let CheckReaderCount in the base class detect a loop pass that fails to
            // move the reader, which would otherwise spin forever.
            int readerCount5 = base.ReaderCount;
            // Stops at Opcos's own end tag, or at end of input (NodeType None) when the document
            // is cut short.
            while (((this.Reader.NodeType != System.Xml.XmlNodeType.EndElement) 
                        && (this.Reader.NodeType != System.Xml.XmlNodeType.None))) {
                if ((this.Reader.NodeType == System.Xml.XmlNodeType.Element)) {
                    if (((this.Reader.LocalName == this.id3_OpcoEntry) 
                                && (this.Reader.NamespaceURI == this.id2_Item))) {
                        if ((a4_OpcoEntries == null)) {
                            this.Reader.Skip();
                        }
                        else {
                            // Entries are appended in document order. checkType is true, so each
                            // entry may carry an xsi:type, but only one naming OpcoEntry.
                            a4_OpcoEntries.Add(this.Read6_OpcoEntry(false, true));
                        }
                    }
                    else {
                        // Unexpected elements, and text or comments in the branch below, go to
                        // UnknownNode, which also consumes them so the loop keeps moving.
                        this.UnknownNode(((object)(o)), @":OpcoEntry");
                    }
                }
                else {
                    this.UnknownNode(((object)(o)), @":OpcoEntry");
                }
                this.Reader.MoveToContent();
                this.CheckReaderCount(ref whileIterations5, ref readerCount5);
            }
            // Consumes the closing Opcos tag, leaving the reader on whatever follows.
            this.ReadEndElement();
            return o;
        }
        
        /// <summary>
        /// Attribute order in the document does not matter: each attribute is tested against every
        /// expected name in turn, and an absent attribute keeps the constructor's value.
        /// </summary>
        Galrotro.Data.OpcoEntry Read6_OpcoEntry(bool isNullable, bool checkType) {
            System.Xml.XmlQualifiedName xsiType = (checkType ? this.GetXsiType() : null);
            bool isNull = false;
            if (isNullable) isNull = this.ReadNull();
            if ((checkType 
                        && (xsiType != null))) {
                if (((xsiType.Name != this.id3_OpcoEntry) 
                            || (xsiType.Namespace != this.id2_Item))) {
                    throw this.CreateUnknownTypeException(xsiType);
                }
            }
            if (isNull) return null;
            Galrotro.Data.OpcoEntry o = new Galrotro.Data.OpcoEntry();
            // Slots 0 to 6 track the seven attributes and slots 7 and 8 the two child elements.
            // Only the first occurrence is taken, so a second RcvrOpcos or Locs element is
            // reported as unknown rather than overwriting the first.
            bool[] paramsRead = new bool[9];
            while (this.Reader.MoveToNextAttribute()) {
                if ((!paramsRead[0] 
                            && ((this.Reader.LocalName == this.id4_CCMNC) 
                            && (this.Reader.NamespaceURI == this.id2_Item)))) {
                    // XmlConvert.ToInt32 parses with the invariant culture; "12a" throws a
                    // FormatException and a value past Int32.MaxValue throws an OverflowException,
                    // either of which aborts the whole read.
                    o.CcMnc = System.Xml.XmlConvert.ToInt32(this.Reader.Value);
                    paramsRead[0] = true;
                }
                else {
                    if ((!paramsRead[1] 
                                && ((this.Reader.LocalName == this.id5_Opco) 
                                && (this.Reader.NamespaceURI == this.id2_Item)))) {
                        o.PartnerName = this.Reader.Value;
                        paramsRead[1] = true;
                    }
                    else {
                        if ((!paramsRead[2] 
                                    && ((this.Reader.LocalName == this.id6_Country) 
                                    && (this.Reader.NamespaceURI == this.id2_Item)))) {
                            o.Country = this.Reader.Value;
                            paramsRead[2] = true;
                        }
                        else {
                            if ((!paramsRead[3] 
                                        && ((this.Reader.LocalName == this.id7_Phone) 
                                        && (this.Reader.NamespaceURI == this.id2_Item)))) {
                                o.SmscPhoneNumber = this.Reader.Value;
                                paramsRead[3] = true;
                            }
                            else {
                                if ((!paramsRead[4] 
                                            && ((this.Reader.LocalName == this.id8_PhonePrefix) 
                                            && (this.Reader.NamespaceURI == this.id2_Item)))) {
                                    o.SmscPhonePrefix = this.Reader.Value;
                                    paramsRead[4] = true;
                                }
                                else {
                                    if ((!paramsRead[5] 
                                                && ((this.Reader.LocalName == this.id9_TrunkPrefix) 
                                                && (this.Reader.NamespaceURI == this.id2_Item)))) {
                                        o.SmscTrunkPrefix = this.Reader.Value;
                                        paramsRead[5] = true;
                                    }
                                    else {
                                        if ((!paramsRead[6] 
                                                    && ((this.Reader.LocalName == this.id10_DisplayLocalNumber) 
                                                    && (this.Reader.NamespaceURI == this.id2_Item)))) {
                                            // Accepts "true", "false", "1" or "0" after trimming
                                            // whitespace; any other text, such as "yes", throws a
                                            // FormatException.
                                            o.DisplayLocalNumber = System.Xml.XmlConvert.ToBoolean(this.Reader.Value);
                                            paramsRead[6] = true;
                                        }
                                        else {
                                            if ((!this.IsXmlnsAttribute(this.Reader.Name))) {
                                                // The string lists the expected attribute names for
                                                // the unknown-attribute report; it does not change
                                                // what is accepted.
                                                this.UnknownNode(((object)(o)), @":CCMNC, :Opco, :Country, :Phone, :PhonePrefix, :TrunkPrefix, :DisplayLocalNumber");
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // With attributes done, return to the element; a self-closing OpcoEntry then has no
            // RcvrOpcos or Locs, and both stay as constructed.
            this.Reader.MoveToElement();
            if (this.Reader.IsEmptyElement) {
                this.Reader.Skip();
                return o;
            }
            this.Reader.ReadStartElement();
            this.Reader.MoveToContent();
            int whileIterations6 = 0;
            int readerCount6 = base.ReaderCount;
            while (((this.Reader.NodeType != System.Xml.XmlNodeType.EndElement) 
                        && (this.Reader.NodeType != System.Xml.XmlNodeType.None))) {
                if ((this.Reader.NodeType == System.Xml.XmlNodeType.Element)) {
                    // Children are matched by name, not position, so Locs may come before
                    // RcvrOpcos.
                    if ((!paramsRead[7] 
                                && ((this.Reader.LocalName == this.id11_RcvrOpcos) 
                                && (this.Reader.NamespaceURI == this.id2_Item)))) {
                        // The RcvrOpcos element is read as a GenericProperties, and its own
                        // Default attribute and Prop children are parsed there.
                        o.RcvrOpcos = this.Read3_GenericProperties(false, true);
                        paramsRead[7] = true;
                    }
                    else {
                        if ((!paramsRead[8] 
                                    && ((this.Reader.LocalName == this.id12_Locs) 
                                    && (this.Reader.NamespaceURI == this.id2_Item)))) {
                            o.Locs = this.Read5_Localisations(false, true);
                            paramsRead[8] = true;
                        }
                        else {
                            this.UnknownNode(((object)(o)), @":RcvrOpcos, :Locs");
                        }
                    }
                }
                else {
                    this.UnknownNode(((object)(o)), @":RcvrOpcos, :Locs");
                }
                this.Reader.MoveToContent();
                // Same per-pass progress check as in Read7_Opcos, using this method's own
                // counters.
                this.CheckReaderCount(ref whileIterations6, ref readerCount6);
            }
            // Consumes the OpcoEntry end tag so that the caller's loop resumes at the next
            // sibling.
            this.ReadEndElement();
            return o;
        }
        
        /// <summary>
        /// Reads the Locs wrapper. It takes no attributes, and each Loc child becomes one
        /// Localisation in document order.
        /// </summary>
        Galrotro.Data.Localisations Read5_Localisations(bool isNullable, bool checkType) {
            System.Xml.XmlQualifiedName xsiType = (checkType ? this.GetXsiType() : null);
            bool isNull = false;
            if (isNullable) isNull = this.ReadNull();
            if ((checkType 
                        && (xsiType != null))) {
                if (((xsiType.Name != this.id13_Localisations) 
                            || (xsiType.Namespace != this.id2_Item))) {
                    throw this.CreateUnknownTypeException(xsiType);
                }
            }
            if (isNull) return null;
            Galrotro.Data.Localisations o = new Galrotro.Data.Localisations();
            // As with the root, the list is created up front so that an empty Locs element reads
            // back as an empty list.
            if ((o.LocList == null)) {
                o.LocList = new System.Collections.Generic.List<Localisation>();
            }
            System.Collections.Generic.List<Localisation> a5_LocList = ((System.Collections.Generic.List<Localisation>)(o.LocList));
            // Only namespace declarations pass silently here; any other attribute on Locs goes to
            // UnknownNode.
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
            int whileIterations7 = 0;
            int readerCount7 = base.ReaderCount;
            while (((this.Reader.NodeType != System.Xml.XmlNodeType.EndElement) 
                        && (this.Reader.NodeType != System.Xml.XmlNodeType.None))) {
                if ((this.Reader.NodeType == System.Xml.XmlNodeType.Element)) {
                    if (((this.Reader.LocalName == this.id14_Loc) 
                                && (this.Reader.NamespaceURI == this.id2_Item))) {
                        if ((a5_LocList == null)) {
                            this.Reader.Skip();
                        }
                        else {
                            // Each Loc is read with checkType true, so an xsi:type on it must name
                            // Localisation or the read throws.
                            a5_LocList.Add(this.Read4_Localisation(false, true));
                        }
                    }
                    else {
                        this.UnknownNode(((object)(o)), @":Loc");
                    }
                }
                else {
                    this.UnknownNode(((object)(o)), @":Loc");
                }
                this.Reader.MoveToContent();
                this.CheckReaderCount(ref whileIterations7, ref readerCount7);
            }
            this.ReadEndElement();
            return o;
        }
        
        /// <summary>
        /// Reads one Loc element. Lang, Id and Text are taken from attributes in any order, and any
        /// that are missing stay as the constructor set them.
        /// </summary>
        Galrotro.Data.Localisation Read4_Localisation(bool isNullable, bool checkType) {
            System.Xml.XmlQualifiedName xsiType = (checkType ? this.GetXsiType() : null);
            bool isNull = false;
            if (isNullable) isNull = this.ReadNull();
            if ((checkType 
                        && (xsiType != null))) {
                if (((xsiType.Name != this.id15_Localisation) 
                            || (xsiType.Namespace != this.id2_Item))) {
                    throw this.CreateUnknownTypeException(xsiType);
                }
            }
            if (isNull) return null;
            Galrotro.Data.Localisation o = new Galrotro.Data.Localisation();
            // One flag per attribute, in the order Lang, Id, Text.
            bool[] paramsRead = new bool[3];
            while (this.Reader.MoveToNextAttribute()) {
                if ((!paramsRead[0] 
                            && ((this.Reader.LocalName == this.id16_Lang) 
                            && (this.Reader.NamespaceURI == this.id2_Item)))) {
                    o.Language = this.Reader.Value;
                    paramsRead[0] = true;
                }
                else {
                    if ((!paramsRead[1] 
                                && ((this.Reader.LocalName == this.id17_Id) 
                                && (this.Reader.NamespaceURI == this.id2_Item)))) {
                        o.Id = this.Reader.Value;
                        paramsRead[1] = true;
                    }
                    else {
                        if ((!paramsRead[2] 
                                    && ((this.Reader.LocalName == this.id18_Text) 
                                    && (this.Reader.NamespaceURI == this.id2_Item)))) {
                            o.Text = this.Reader.Value;
                            paramsRead[2] = true;
                        }
                        else {
                            if ((!this.IsXmlnsAttribute(this.Reader.Name))) {
                                this.UnknownNode(((object)(o)), @":Lang, :Id, :Text");
                            }
                        }
                    }
                }
            }
            this.Reader.MoveToElement();
            // The usual form is a self-closing Loc, which returns here without reaching the
            // content loop.
            if (this.Reader.IsEmptyElement) {
                this.Reader.Skip();
                return o;
            }
            this.Reader.ReadStartElement();
            this.Reader.MoveToContent();
            int whileIterations8 = 0;
            int readerCount8 = base.ReaderCount;
            // A Loc has no defined content, so every child node, element or not, goes to
            // UnknownNode until the end tag is reached.
            while (((this.Reader.NodeType != System.Xml.XmlNodeType.EndElement) 
                        && (this.Reader.NodeType != System.Xml.XmlNodeType.None))) {
                if ((this.Reader.NodeType == System.Xml.XmlNodeType.Element)) {
                    this.UnknownNode(((object)(o)), @"");
                }
                else {
                    this.UnknownNode(((object)(o)), @"");
                }
                this.Reader.MoveToContent();
                this.CheckReaderCount(ref whileIterations8, ref readerCount8);
            }
            this.ReadEndElement();
            return o;
        }
        
        /// <summary>
        /// Reads a property group: one optional Default attribute plus any number of Prop children,
        /// each added to Props.
        /// </summary>
        Galrotro.Data.GenericProperties Read3_GenericProperties(bool isNullable, bool checkType) {
            System.Xml.XmlQualifiedName xsiType = (checkType ? this.GetXsiType() : null);
            bool isNull = false;
            if (isNullable) isNull = this.ReadNull();
            if ((checkType 
                        && (xsiType != null))) {
                if (((xsiType.Name != this.id19_GenericProperties) 
                            || (xsiType.Namespace != this.id2_Item))) {
                    throw this.CreateUnknownTypeException(xsiType);
                }
            }
            if (isNull) return null;
            Galrotro.Data.GenericProperties o = new Galrotro.Data.GenericProperties();
            // Props is created when missing so that callers can iterate it after reading an empty
            // element.
            if ((o.Props == null)) {
                o.Props = new System.Collections.Generic.List<GenericProperty>();
            }
            System.Collections.Generic.List<GenericProperty> a6_Props = ((System.Collections.Generic.List<GenericProperty>)(o.Props));
            // Slot 0 tracks Default; slot 1 is never set in this method.
            bool[] paramsRead = new bool[2];
            while (this.Reader.MoveToNextAttribute()) {
                if ((!paramsRead[0] 
                            && ((this.Reader.LocalName == this.id20_Default) 
                            && (this.Reader.NamespaceURI == this.id2_Item)))) {
                    o.Default = this.Reader.Value;
                    paramsRead[0] = true;
                }
                else {
                    if ((!this.IsXmlnsAttribute(this.Reader.Name))) {
                        // Anything except Default and namespace declarations is reported as
                        // unknown, including a Key or Val attribute placed here by mistake.
                        this.UnknownNode(((object)(o)), @":Default");
                    }
                }
            }
            this.Reader.MoveToElement();
            if (this.Reader.IsEmptyElement) {
                this.Reader.Skip();
                return o;
            }
            this.Reader.ReadStartElement();
            this.Reader.MoveToContent();
            int whileIterations9 = 0;
            int readerCount9 = base.ReaderCount;
            while (((this.Reader.NodeType != System.Xml.XmlNodeType.EndElement) 
                        && (this.Reader.NodeType != System.Xml.XmlNodeType.None))) {
                if ((this.Reader.NodeType == System.Xml.XmlNodeType.Element)) {
                    if (((this.Reader.LocalName == this.id21_Prop) 
                                && (this.Reader.NamespaceURI == this.id2_Item))) {
                        if ((a6_Props == null)) {
                            this.Reader.Skip();
                        }
                        else {
                            // Each Prop is added in document order; duplicate keys are kept as
                            // separate entries, since no lookup by key happens here.
                            a6_Props.Add(this.Read2_GenericProperty(false, true));
                        }
                    }
                    else {
                        this.UnknownNode(((object)(o)), @":Prop");
                    }
                }
                else {
                    this.UnknownNode(((object)(o)), @":Prop");
                }
                this.Reader.MoveToContent();
                this.CheckReaderCount(ref whileIterations9, ref readerCount9);
            }
            this.ReadEndElement();
            return o;
        }
        
        /// <summary>
        /// Reads one Prop element's Key and Val attributes; either may be absent and then keeps its
        /// constructor value.
        /// </summary>
        Galrotro.Data.GenericProperty Read2_GenericProperty(bool isNullable, bool checkType) {
            System.Xml.XmlQualifiedName xsiType = (checkType ? this.GetXsiType() : null);
            bool isNull = false;
            if (isNullable) isNull = this.ReadNull();
            if ((checkType 
                        && (xsiType != null))) {
                if (((xsiType.Name != this.id22_GenericProperty) 
                            || (xsiType.Namespace != this.id2_Item))) {
                    throw this.CreateUnknownTypeException(xsiType);
                }
            }
            if (isNull) return null;
            Galrotro.Data.GenericProperty o = new Galrotro.Data.GenericProperty();
            bool[] paramsRead = new bool[2];
            while (this.Reader.MoveToNextAttribute()) {
                if ((!paramsRead[0] 
                            && ((this.Reader.LocalName == this.id23_Key) 
                            && (this.Reader.NamespaceURI == this.id2_Item)))) {
                    o.Key = this.Reader.Value;
                    paramsRead[0] = true;
                }
                else {
                    if ((!paramsRead[1] 
                                && ((this.Reader.LocalName == this.id24_Val) 
                                && (this.Reader.NamespaceURI == this.id2_Item)))) {
                        o.Val = this.Reader.Value;
                        paramsRead[1] = true;
                    }
                    else {
                        if ((!this.IsXmlnsAttribute(this.Reader.Name))) {
                            this.UnknownNode(((object)(o)), @":Key, :Val");
                        }
                    }
                }
            }
            this.Reader.MoveToElement();
            // Prop is normally self-closing, so this early return is the common path.
            if (this.Reader.IsEmptyElement) {
                this.Reader.Skip();
                return o;
            }
            this.Reader.ReadStartElement();
            this.Reader.MoveToContent();
            int whileIterations10 = 0;
            int readerCount10 = base.ReaderCount;
            // Any nested content inside a Prop is reported as unknown and passed over until its
            // end tag.
            while (((this.Reader.NodeType != System.Xml.XmlNodeType.EndElement) 
                        && (this.Reader.NodeType != System.Xml.XmlNodeType.None))) {
                if ((this.Reader.NodeType == System.Xml.XmlNodeType.Element)) {
                    this.UnknownNode(((object)(o)), @"");
                }
                else {
                    this.UnknownNode(((object)(o)), @"");
                }
                this.Reader.MoveToContent();
                this.CheckReaderCount(ref whileIterations10, ref readerCount10);
            }
            this.ReadEndElement();
            return o;
        }
        
        /// <summary>
        /// No callbacks to register, matching the writer.
        /// </summary>
        protected override void InitCallbacks() {
        }
        
        /// <summary>
        /// Runs before reading starts. Adding each name to the reader's name table returns the
        /// table's shared string instance, which the comparisons in the Read methods use; the order
        /// of these calls has no effect.
        /// </summary>
        protected override void InitIDs() {
            this.id9_TrunkPrefix = this.Reader.NameTable.Add(@"TrunkPrefix");
            this.id18_Text = this.Reader.NameTable.Add(@"Text");
            this.id1_Opcos = this.Reader.NameTable.Add(@"Opcos");
            this.id4_CCMNC = this.Reader.NameTable.Add(@"CCMNC");
            this.id23_Key = this.Reader.NameTable.Add(@"Key");
            this.id14_Loc = this.Reader.NameTable.Add(@"Loc");
            this.id12_Locs = this.Reader.NameTable.Add(@"Locs");
            this.id22_GenericProperty = this.Reader.NameTable.Add(@"GenericProperty");
            this.id16_Lang = this.Reader.NameTable.Add(@"Lang");
            this.id19_GenericProperties = this.Reader.NameTable.Add(@"GenericProperties");
            this.id21_Prop = this.Reader.NameTable.Add(@"Prop");
            this.id2_Item = this.Reader.NameTable.Add(@"");
            this.id11_RcvrOpcos = this.Reader.NameTable.Add(@"RcvrOpcos");
            this.id6_Country = this.Reader.NameTable.Add(@"Country");
            this.id13_Localisations = this.Reader.NameTable.Add(@"Localisations");
            this.id10_DisplayLocalNumber = this.Reader.NameTable.Add(@"DisplayLocalNumber");
            this.id24_Val = this.Reader.NameTable.Add(@"Val");
            this.id3_OpcoEntry = this.Reader.NameTable.Add(@"OpcoEntry");
            this.id8_PhonePrefix = this.Reader.NameTable.Add(@"PhonePrefix");
            this.id15_Localisation = this.Reader.NameTable.Add(@"Localisation");
            this.id20_Default = this.Reader.NameTable.Add(@"Default");
            this.id17_Id = this.Reader.NameTable.Add(@"Id");
            this.id7_Phone = this.Reader.NameTable.Add(@"Phone");
            this.id5_Opco = this.Reader.NameTable.Add(@"Opco");
        }
    }
    
    /// <summary>
    /// Supplies a new reader or writer object for each serialize or deserialize call, so no parsing
    /// state is shared between calls.
    /// </summary>
    public abstract class XmlSerializer1 : System.Xml.Serialization.XmlSerializer {
        
        protected override System.Xml.Serialization.XmlSerializationReader CreateReader() {
            return new XmlSerializationReaderOpcos();
        }
        
        protected override System.Xml.Serialization.XmlSerializationWriter CreateWriter() {
            return new XmlSerializationWriterOpcos();
        }
    }
    
    /// <summary>
    /// The serializer for the Opcos root that XmlSerializer hands out from GetSerializer and
    /// TypedSerializers below.
    /// </summary>
    public sealed class OpcosSerializer : XmlSerializer1 {
        
        /// <summary>
        /// IsStartElement first moves past whitespace and comments, then reports whether the reader
        /// is on an Opcos start tag in the expected namespace; it does not check anything below the
        /// root.
        /// </summary>
        public override System.Boolean CanDeserialize(System.Xml.XmlReader xmlReader) {
            return xmlReader.IsStartElement(@"Opcos", @"");
        }
        
        /// <summary>
        /// The writer passed in is expected to come from CreateWriter above; any other writer type
        /// fails the cast.
        /// </summary>
        protected override void Serialize(object objectToSerialize, System.Xml.Serialization.XmlSerializationWriter writer) {
            ((XmlSerializationWriterOpcos)(writer)).Write8_Opcos(objectToSerialize);
        }
        
        /// <summary>
        /// Returns null for a nil root element, otherwise a fully populated Opcos.
        /// </summary>
        protected override System.Object Deserialize(System.Xml.Serialization.XmlSerializationReader reader) {
            return ((XmlSerializationReaderOpcos)(reader)).Read8_Opcos();
        }
    }
    
    /// <summary>
    /// Lets XmlSerializer find this reader and writer without building its own. Each lookup is
    /// keyed by a string that names the Opcos type, and only that one type is handled.
    /// </summary>
    public class XmlSerializerContract : System.Xml.Serialization.XmlSerializerImplementation {
        
        /// <summary>
        /// The three tables are built the first time their property is read and then reused on
        /// every later access.
        /// </summary>
        System.Collections.Hashtable readMethods = null;
        
        System.Collections.Hashtable writeMethods = null;
        
        System.Collections.Hashtable typedSerializers = null;
        
        /// <summary>
        /// Each access returns a new reader, so callers never share parse state.
        /// </summary>
        public override System.Xml.Serialization.XmlSerializationReader Reader {
            get {
                return new XmlSerializationReaderOpcos();
            }
        }
        
        public override System.Xml.Serialization.XmlSerializationWriter Writer {
            get {
                return new XmlSerializationWriterOpcos();
            }
        }
        
        public override System.Collections.Hashtable ReadMethods {
            get {
                // The table is filled before it is stored. The second null check keeps a table
                // that another caller stored first, so every caller ends up seeing a complete
                // table.
                if ((this.readMethods == null)) {
                    System.Collections.Hashtable _tmp = new System.Collections.Hashtable();
                    // Maps the type key to the name of the reader's top-level method.
                    _tmp[@"Galrotro.Data.Opcos::"] = @"Read8_Opcos";
                    if ((this.readMethods == null)) {
                        this.readMethods = _tmp;
                    }
                }
                return this.readMethods;
            }
        }
        
        public override System.Collections.Hashtable WriteMethods {
            get {
                if ((this.writeMethods == null)) {
                    System.Collections.Hashtable _tmp = new System.Collections.Hashtable();
                    // Maps the same type key to the name of the writer's top-level method.
                    _tmp[@"Galrotro.Data.Opcos::"] = @"Write8_Opcos";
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
                    // Add is used on a fresh table, so the single key cannot already be present.
                    _tmp.Add(@"Galrotro.Data.Opcos::", new OpcosSerializer());
                    if ((this.typedSerializers == null)) {
                        this.typedSerializers = _tmp;
                    }
                }
                return this.typedSerializers;
            }
        }
        
        /// <summary>
        /// An exact type match: subclasses of Opcos return false, in keeping with the writer
        /// rejecting any runtime type other than Opcos.
        /// </summary>
        public override System.Boolean CanSerialize(System.Type type) {
            if ((type == typeof(Opcos))) {
                return true;
            }
            return false;
        }
        
        /// <summary>
        /// Returns a new serializer on each call, or null for any type other than Opcos, so a
        /// caller must handle null.
        /// </summary>
        public override System.Xml.Serialization.XmlSerializer GetSerializer(System.Type type) {
            if ((type == typeof(Opcos))) {
                return new OpcosSerializer();
            }
            return null;
        }
    }
}

#pragma warning restore 1591
