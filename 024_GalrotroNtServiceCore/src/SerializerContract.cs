#pragma warning disable 1591

namespace Galrotro.NtService.Core {
    using System;
    using System.Xml;
    using System.Xml.Serialization;
    using System.Collections;
    using System.Xml.Schema;
    
    
    /// <summary>
    /// XSD: ServiceSettings
    /// </summary>
    internal abstract class XmlSerializer1 : System.Xml.Serialization.XmlSerializer {
        
        /// <summary>
        /// A new reader is created on each call, so no parsing state is carried from one
        /// Deserialize call to the next.
        /// </summary>
        protected override System.Xml.Serialization.XmlSerializationReader CreateReader() {
            return new XmlSerializationReaderServiceSettings();
        }
        
        protected override System.Xml.Serialization.XmlSerializationWriter CreateWriter() {
            return new XmlSerializationWriterServiceSettings();
        }
    }
    
    /// <summary>
    /// XSD: ServiceSettings
    /// </summary>
    internal sealed class ServiceSettingsSerializer : XmlSerializer1 {
        
        /// <summary>
        /// Only the name and namespace of the root start element are checked. The content is not
        /// validated, so CanDeserialize can return true for a document that Deserialize later
        /// rejects.
        /// </summary>
        public override System.Boolean CanDeserialize(System.Xml.XmlReader xmlReader) {
            return xmlReader.IsStartElement(@"ServiceSettings", @"");
        }
        
        /// <summary>
        /// The cast expects the writer that CreateWriter made. Any other XmlSerializationWriter
        /// passed in causes an InvalidCastException.
        /// </summary>
        protected override void Serialize(object objectToSerialize, System.Xml.Serialization.XmlSerializationWriter writer) {
            ((XmlSerializationWriterServiceSettings)(writer)).Write5_ServiceSettings(objectToSerialize);
        }
        
        /// <summary>
        /// The cast expects the reader that CreateReader made. The result is null when the document
        /// has no root element to read.
        /// </summary>
        protected override System.Object Deserialize(System.Xml.Serialization.XmlSerializationReader reader) {
            return ((XmlSerializationReaderServiceSettings)(reader)).Read5_ServiceSettings();
        }
    }

    /// <summary>
    /// XSD: ServiceSettings
    /// </summary>
    internal class XmlSerializerContract : System.Xml.Serialization.XmlSerializerImplementation {
        /// <summary>
        /// These three tables are built lazily on first access to their properties and are then
        /// reused.
        /// </summary>
        private System.Collections.Hashtable readMethods = null;
        private System.Collections.Hashtable writeMethods = null;
        private System.Collections.Hashtable typedSerializers = null;
        
        public override System.Xml.Serialization.XmlSerializationReader Reader {
            get {
                return new XmlSerializationReaderServiceSettings();
            }
        }
        
        public override System.Xml.Serialization.XmlSerializationWriter Writer {
            get {
                return new XmlSerializationWriterServiceSettings();
            }
        }
        
        public override System.Collections.Hashtable ReadMethods {
            get {
                // The table is filled in a local variable and assigned only if the field is still
                // null. There is no lock, so two racing threads may both build a table, but each
                // table holds the same single entry.
                if ((readMethods == null)) {
                    System.Collections.Hashtable _tmp = new System.Collections.Hashtable();
                    // The same key string appears in ReadMethods, WriteMethods and
                    // TypedSerializers, so a lookup in any one of them finds the matching entry in
                    // the others.
                    _tmp[@"Galrotro.NtService.Core.ServiceSettings::ServiceSettings:False:"] = @"Read5_ServiceSettings";
                    if ((readMethods == null)) {
                        readMethods = _tmp;
                    }
                }
                return readMethods;
            }
        }
        
        public override System.Collections.Hashtable WriteMethods {
            get {
                if ((writeMethods == null)) {
                    System.Collections.Hashtable _tmp = new System.Collections.Hashtable();
                    _tmp[@"Galrotro.NtService.Core.ServiceSettings::ServiceSettings:False:"] = @"Write5_ServiceSettings";
                    if ((writeMethods == null)) {
                        writeMethods = _tmp;
                    }
                }
                return writeMethods;
            }
        }
        
        public override System.Collections.Hashtable TypedSerializers {
            get {
                if ((typedSerializers == null)) {
                    System.Collections.Hashtable _tmp = new System.Collections.Hashtable();
                    // Unlike ReadMethods and WriteMethods, this table maps the key to a serializer
                    // instance rather than to a method name.
                    _tmp.Add(@"Galrotro.NtService.Core.ServiceSettings::ServiceSettings:False:", new ServiceSettingsSerializer());
                    if ((typedSerializers == null)) {
                        typedSerializers = _tmp;
                    }
                }
                return typedSerializers;
            }
        }
        
        /// <summary>
        /// This is an exact type comparison, so types derived from ServiceSettings return false.
        /// </summary>
        public override System.Boolean CanSerialize(System.Type type) {
            if ((type == typeof(ServiceSettings))) {
                return true;
            }
            return false;
        }
        
        /// <summary>
        /// A new serializer is returned on each call. Any type other than ServiceSettings gets null
        /// rather than an exception.
        /// </summary>
        public override System.Xml.Serialization.XmlSerializer GetSerializer(System.Type type) 
        {
            if ((type == typeof(ServiceSettings))) {
                return new ServiceSettingsSerializer();
            }
            return null;
        }
    }

    /// <summary>
    /// Each instance reads a single document, from the root element down to the lists of Id values
    /// inside each Setting.
    /// </summary>
    internal class XmlSerializationReaderServiceSettings : System.Xml.Serialization.XmlSerializationReader {
        /// <summary>
        /// The base reader's name table supplies these atomized names, and the element checks below
        /// compare LocalName and NamespaceURI against them.
        /// </summary>
        private string id10_Ignored;
        private string id3_Setting;
        private string id4_Domain;
        private string id8_Deactivated;
        private string id6_Revision;
        private string id9_Id;
        private string id1_ServiceSettings;
        private string id2_Item;
        private string id7_Type;
        private string id5_User;

        /// <summary>
        /// If the first content node is an element with a different name, this method throws. If
        /// the first content node is not an element at all, it is passed to UnknownNode and the
        /// method returns null.
        /// </summary>
        public object Read5_ServiceSettings() {
            object o = null;
            Reader.MoveToContent();
            if (Reader.NodeType == System.Xml.XmlNodeType.Element) {
                if (((Reader.LocalName == id1_ServiceSettings) 
                            && (Reader.NamespaceURI == id2_Item))) {
                    o = Read4_ServiceSettings(false, true);
                }
                else {
                    throw CreateUnknownNodeException();
                }
            }
            else {
                UnknownNode(null, @":ServiceSettings");
            }
            return o;
        }
        
        /// <summary>
        /// The only caller passes isNullable false and checkType true, so ReadNull is skipped but
        /// any xsi:type on the root is checked.
        /// </summary>
        private global::Galrotro.NtService.Core.ServiceSettings Read4_ServiceSettings(bool isNullable, bool checkType) {
            System.Xml.XmlQualifiedName xsiType = checkType ? GetXsiType() : null;
            bool isNull = false;
            if (isNullable) isNull = ReadNull();
            if (checkType) {
            // A missing xsi:type is accepted, and so is one naming ServiceSettings. Any other
            // xsi:type throws CreateUnknownTypeException.
            if (((object)(xsiType) == null) || ((xsiType.Name == id1_ServiceSettings) && (xsiType.Namespace == id2_Item))) {
            }
            else
                throw CreateUnknownTypeException(xsiType);
            }
            if (isNull) return null;
            global::Galrotro.NtService.Core.ServiceSettings o;
            o = new global::Galrotro.NtService.Core.ServiceSettings();
            // Content must exist before any Setting is read, because each Setting is appended to
            // this list.
            if (((object)(o.Content) == null)) {
                o.Content = new global::System.Collections.Generic.List<global::Galrotro.NtService.Core.Setting>();
            }
            global::System.Collections.Generic.List<global::Galrotro.NtService.Core.Setting> contentList = o.Content;
            // The root element has no mapped attributes, so every attribute other than a namespace
            // declaration goes to UnknownNode instead of being stored.
            while (Reader.MoveToNextAttribute()) {
                if (!IsXmlnsAttribute(Reader.Name)) {
                    UnknownNode((object)o);
                    }
            }
            Reader.MoveToElement();
            // An empty root element such as <ServiceSettings/> returns an object whose Content
            // list holds no Setting.
            if (Reader.IsEmptyElement) {
                Reader.Skip();
                return o;
            }
            Reader.ReadStartElement();
            Reader.MoveToContent();
            // CheckReaderCount uses this counter and the reader position to detect a loop pass
            // that does not move the reader forward.
            int whileIterations0 = 0;
            int readerCount0 = ReaderCount;
            // The loop runs until the closing tag of the root or the end of input. Setting
            // elements may be mixed with other nodes.
            while (Reader.NodeType != System.Xml.XmlNodeType.EndElement && Reader.NodeType != System.Xml.XmlNodeType.None) {
                if (Reader.NodeType == System.Xml.XmlNodeType.Element) {
                    if (((Reader.LocalName == id3_Setting) 
                                && (Reader.NamespaceURI == id2_Item))) {
                        if ((contentList == null)) {
                            Reader.Skip();
                        }
                        else contentList.Add(Read3_Setting(false, true));
                    }
                    else {
                        // Children that are not Setting elements, and non-element nodes such as
                        // text, are passed to UnknownNode. The text names the element that was
                        // expected.
                        UnknownNode((object)o, @":Setting");
                        }
                }
                else {
                    UnknownNode((object)o, @":Setting");
                    }
                Reader.MoveToContent();
                CheckReaderCount(ref whileIterations0, ref readerCount0);
            }
            // This consumes the closing tag of the root, so the reader is left after the whole
            // ServiceSettings element.
            ReadEndElement();
            return o;
        }
        
        /// <summary>
        /// Builds one Setting from its child elements, which may appear in any order. Children that
        /// are left out keep the defaults set by the Setting constructor.
        /// </summary>
        private global::Galrotro.NtService.Core.Setting Read3_Setting(bool isNullable, bool checkType) {
            System.Xml.XmlQualifiedName xsiType = checkType ? GetXsiType() : null;
            bool isNull = false;
            if (isNullable) isNull = ReadNull();
            if (checkType) {
            if (((object)(xsiType) == null) || ((xsiType.Name == id3_Setting) && (xsiType.Namespace == id2_Item))) {
            }
            else
                throw CreateUnknownTypeException(xsiType);
            }
            if (isNull) return null;
            global::Galrotro.NtService.Core.Setting o;
            o = new global::Galrotro.NtService.Core.Setting();
            // A new Setting already creates both lists in its constructor. These checks make sure
            // the locals point at lists that exist before any Id is added.
            if (((object)(o.@Deactivated) == null)) {
                o.@Deactivated = new System.Collections.Generic.List<System.Int16>();
            }
            System.Collections.Generic.List<System.Int16> deactivatedList = o.@Deactivated;
            if (((object)(o.@Ignored) == null)) {
                o.@Ignored = new System.Collections.Generic.List<System.Int16>();
            }
            System.Collections.Generic.List<System.Int16> ignoredList = o.@Ignored;
            // Indexes 0 to 3 mark Domain, User, Revision and Type as read. For example, with two
            // Domain children the first one sets Domain and the second goes to UnknownNode.
            // Indexes 4 and 5 are never set, so Deactivated and Ignored can each appear more than
            // once.
            bool[] paramsRead = new bool[6];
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
                    if (((!paramsRead[0]) 
                                && ((Reader.LocalName == id4_Domain) 
                                && (Reader.NamespaceURI == id2_Item)))) {
                        o.@Domain = Reader.ReadElementString();
                        paramsRead[0] = true;
                    }
                    else if (((!paramsRead[1]) 
                                && ((Reader.LocalName == id5_User) 
                                && (Reader.NamespaceURI == id2_Item)))) {
                        o.@User = Reader.ReadElementString();
                        paramsRead[1] = true;
                    }
                    else if (((!paramsRead[2]) 
                                && ((Reader.LocalName == id6_Revision) 
                                && (Reader.NamespaceURI == id2_Item)))) {
                        // XmlConvert.ToInt32 throws on text that is not an integer or is out of
                        // range. For example, "7" gives 7 and "abc" throws a FormatException.
                        o.@Revision = System.Xml.XmlConvert.ToInt32(Reader.ReadElementString());
                        paramsRead[2] = true;
                    }
                    else if (((!paramsRead[3]) 
                                && ((Reader.LocalName == id7_Type) 
                                && (Reader.NamespaceURI == id2_Item)))) {
                        // The element text is read in full before it is mapped, so a Type value
                        // that is not recognised throws from Read1_HandlingType.
                        o.@Type = Read1_HandlingType(Reader.ReadElementString());
                        paramsRead[3] = true;
                    }
                    else if (((Reader.LocalName == id8_Deactivated) 
                                && (Reader.NamespaceURI == id2_Item))) {
                        // A Deactivated element marked xsi:nil="true" leaves the list unchanged
                        // instead of clearing it.
                        if (!ReadNull()) {
                            if ((o.@Deactivated == null)) {
                                o.@Deactivated = new System.Collections.Generic.List<System.Int16>();
                            }
                            deactivatedList = o.@Deactivated;
                            // <Deactivated/> adds nothing. If Deactivated appears several times,
                            // every occurrence appends to the same list.
                            if (Reader.IsEmptyElement) {
                                Reader.Skip();
                            }
                            else {
                                Reader.ReadStartElement();
                                Reader.MoveToContent();
                                int whileIterations2 = 0;
                                int readerCount2 = ReaderCount;
                                while (Reader.NodeType != System.Xml.XmlNodeType.EndElement && Reader.NodeType != System.Xml.XmlNodeType.None) {
                                    if (Reader.NodeType == System.Xml.XmlNodeType.Element) {
                                        if (((Reader.LocalName == id9_Id) 
                                                    && (Reader.NamespaceURI == id2_Item))) {
                                            // Each Id is parsed as an Int16. For example, "12"
                                            // adds 12, while "40000" is too large for a short and
                                            // throws an OverflowException.
                                            deactivatedList.Add(System.Xml.XmlConvert.ToInt16(Reader.ReadElementString()));
                                        }
                                        else {
                                            // Children other than Id, and text inside Deactivated,
                                            // are passed to UnknownNode. Null is given as the
                                            // owning object here, unlike the outer loops, which
                                            // pass o.
                                            UnknownNode(null, @":Id");
                                            }
                                    }
                                    else {
                                        UnknownNode(null, @":Id");
                                        }
                                    Reader.MoveToContent();
                                    CheckReaderCount(ref whileIterations2, ref readerCount2);
                                }
                                ReadEndElement();
                            }
                        }
                    }
                    else if (((Reader.LocalName == id10_Ignored) 
                                && (Reader.NamespaceURI == id2_Item))) {
                        // Ignored is read in the same way as Deactivated, including the nil check,
                        // empty-element handling and appending of Int16 Id values.
                        if (!ReadNull()) {
                            if ((o.@Ignored == null)) {
                                o.@Ignored = new System.Collections.Generic.List<System.Int16>();
                            }
                            ignoredList = o.@Ignored;
                            if (Reader.IsEmptyElement) {
                                Reader.Skip();
                            }
                            else {
                                Reader.ReadStartElement();
                                Reader.MoveToContent();
                                int whileIterations3 = 0;
                                int readerCount3 = ReaderCount;
                                while (Reader.NodeType != System.Xml.XmlNodeType.EndElement && Reader.NodeType != System.Xml.XmlNodeType.None) {
                                    if (Reader.NodeType == System.Xml.XmlNodeType.Element) {
                                        if (((Reader.LocalName == id9_Id) 
                                                    && (Reader.NamespaceURI == id2_Item))) {
                                            ignoredList.Add(System.Xml.XmlConvert.ToInt16(Reader.ReadElementString()));
                                        }
                                        else {
                                            UnknownNode(null, @":Id");
                                            }
                                    }
                                    else {
                                        UnknownNode(null, @":Id");
                                        }
                                    Reader.MoveToContent();
                                    CheckReaderCount(ref whileIterations3, ref readerCount3);
                                }
                                ReadEndElement();
                            }
                        }
                    }
                    else {
                        // An element that is not one of the six known names goes to UnknownNode.
                        // So does a repeat of Domain, User, Revision or Type.
                        UnknownNode((object)o, @":Domain, :User, :Revision, :Type, :Deactivated, :Ignored");
                        }
                }
                else {
                    UnknownNode((object)o, @":Domain, :User, :Revision, :Type, :Deactivated, :Ignored");
                    }
                Reader.MoveToContent();
                // This moves the reader forward past the Setting's own closing tag after all of
                // its children have been handled.
                CheckReaderCount(ref whileIterations1, ref readerCount1);
            }
            ReadEndElement();
            return o;
        }
        
        /// <summary>
        /// The match is exact and case-sensitive. For example, "Ignore" maps to
        /// HandlingType.Ignore, while "ignore" or an empty string throws
        /// CreateUnknownConstantException.
        /// </summary>
        private global::Galrotro.NtService.Core.HandlingType Read1_HandlingType(string s) {
            switch (s) {
                case @"Notify": return global::Galrotro.NtService.Core.HandlingType.Notify;
                case @"Deactivate": return global::Galrotro.NtService.Core.HandlingType.Deactivate;
                case @"Ignore": return global::Galrotro.NtService.Core.HandlingType.Ignore;
                default: throw CreateUnknownConstantException(s, typeof(global::Galrotro.NtService.Core.HandlingType));
            }
        }
        
        /// <summary>
        /// No callbacks are registered, so only the Read methods above are used to read objects.
        /// </summary>
        protected override void InitCallbacks() {
        }
        
        /// <summary>
        /// The names are added to the reader's own name table, so the strings the reader returns
        /// for these names match the stored ids.
        /// </summary>
        protected override void InitIDs() {
            id10_Ignored = Reader.NameTable.Add(@"Ignored");
            id3_Setting = Reader.NameTable.Add(@"Setting");
            id4_Domain = Reader.NameTable.Add(@"Domain");
            id8_Deactivated = Reader.NameTable.Add(@"Deactivated");
            id6_Revision = Reader.NameTable.Add(@"Revision");
            id9_Id = Reader.NameTable.Add(@"Id");
            id1_ServiceSettings = Reader.NameTable.Add(@"ServiceSettings");
            id2_Item = Reader.NameTable.Add(@"");
            id7_Type = Reader.NameTable.Add(@"Type");
            id5_User = Reader.NameTable.Add(@"User");
        }
    }
}
namespace Galrotro.NtService.Core
{
    using System.Xml.Serialization;
    using System.Collections.Generic;

    /// <remarks/>
    internal class Setting
    {
        /// <remarks/>
        public Setting()
        {
            // These are the values used when a Setting element has no matching child elements.
            // Type defaults to Notify, Revision defaults to 0, and Domain and User default to
            // null.
            this.Domain = null;
            this.User = null;
            this.Revision = 0;
            this.Type = HandlingType.Notify;
            // The lists are created here so the reader can append to them at once. Each item is
            // written as an Id element and cannot be nil, as the XmlArrayItem attributes on the
            // properties state.
            this.Deactivated = new List<short>();
            this.Ignored = new List<short>();
        }

        /// <remarks/>
        public string Domain { get; set; }

        /// <remarks/>
        public string User { get; set; }

        /// <remarks/>
        public int Revision { get; set; }

        /// <remarks/>
        public HandlingType Type { get; set; }

        /// <remarks/>
        [XmlArrayItem("Id", IsNullable = false)]
        public List<short> Deactivated { get; set; }

        /// <remarks/>
        [XmlArrayItem("Id", IsNullable = false)]
        public List<short> Ignored { get; set; }
    }
}

#pragma warning restore 1591
