/*
 * Builds a DeviceLookupDataBase from DeviceLookupTable XML by recursive descent.
 * Read8_DeviceLookupTable checks the root, and Read7_DeviceLookupDataBase walks its children.
 * Lists go through ReadArray, which calls back into the readers for manufacturers, families,
 * devices, adapter settings and helper blocks. Every element reader follows the same order: read
 * attributes, step inside with ReadStartOfContent, loop over children until the end tag and
 * consume it, so each call leaves the reader on the node after its element. The serializer class
 * at the end binds this reader and the matching writer to the root name.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;

namespace Galrotro.Base.Internals.DeviceLookupTable.Serializer {
    /// <summary>
    /// Reads the DeviceLookupTable document into the model; the counterpart of
    /// XmlSerializationWriterDeviceLookupDataBase. Unknown elements and attributes are passed to
    /// UnknownNode and skipped; the children of a SerializerHelper are kept as raw elements.
    /// </summary>
    internal class XmlSerializationReaderDeviceLookupDataBase : System.Xml.Serialization.XmlSerializationReader {
        /// <summary>
        /// Returns null when the document holds no element; a root with any other name throws.
        /// </summary>
        public object Read8_DeviceLookupTable() {
            Reader.MoveToContent();
            if (Reader.NodeType != XmlNodeType.Element) {
                UnknownNode(null, ":DeviceLookupTable");
                return null;
            }
            if (Reader.LocalName != "DeviceLookupTable" || Reader.NamespaceURI != "") {
                throw CreateUnknownNodeException();
            }
            // The root's name has already been checked, so Read7_DeviceLookupDataBase reads it
            // without a name check of its own.
            return Read7_DeviceLookupDataBase();
        }

        DeviceLookupDataBase Read7_DeviceLookupDataBase() {
            DeviceLookupDataBase o = new DeviceLookupDataBase();
            // The root has no known attributes, so every attribute except namespace declarations
            // is reported as unknown.
            SkipAttributes(o);
            if (!ReadStartOfContent()) {
                return o;
            }
            int whileIterations = 0;
            int readerCount = ReaderCount;
            while (Reader.NodeType != XmlNodeType.EndElement && Reader.NodeType != XmlNodeType.None) {
                if (Reader.NodeType == XmlNodeType.Element && Reader.NamespaceURI == "") {
                    switch (Reader.LocalName) {
                        case "Version":
                            // Version and Timestamp are kept as raw strings, and Timestamp is not
                            // parsed as a date. ReadElementString throws XmlException if either
                            // element contains child elements.
                            o.Version = Reader.ReadElementString();
                            break;
                        case "Timestamp":
                            o.Timestamp = Reader.ReadElementString();
                            break;
                        case "LibraryAndDriverVersionDefinitions":
                            o.LibraryAndDriverVersionDefinitions = Read2_SerializerHelper();
                            break;
                        case "ImportantGuids":
                            // Each list is stored as an array built from ReadArray's result. An
                            // empty wrapper gives an empty array, a missing wrapper leaves the
                            // field untouched, and a repeated wrapper replaces the earlier array:
                            // two ImportantGuids wrappers with two and then one item leave one.
                            // ImportantGuid texts stay strings and are not parsed as Guids.
                            o.ImportantGuids = ReadArray("ImportantGuid", () => Reader.ReadElementString()).ToArray();
                            break;
                        case "NetworkAdapters":
                            o.NetworkAdapters = ReadArray("NetworkAdapter", Read3_NetworkAdapterSetting).ToArray();
                            break;
                        case "DeviceManufacturers":
                            o.DeviceManufacturers = ReadArray("DeviceManufacturer", Read6_DeviceManufacturer).ToArray();
                            break;
                        default:
                            UnknownNode(o, ":Version, :Timestamp, :LibraryAndDriverVersionDefinitions, :ImportantGuids, :NetworkAdapters, :DeviceManufacturers");
                            break;
                    }
                }
                else {
                    // Text directly inside the root, and elements in any other namespace, are
                    // reported here.
                    UnknownNode(o, ":Version, :Timestamp, :LibraryAndDriverVersionDefinitions, :ImportantGuids, :NetworkAdapters, :DeviceManufacturers");
                }
                Reader.MoveToContent();
                // CheckReaderCount compares the reader's position with the count saved before the
                // loop so the base class can detect a pass that did not advance.
                CheckReaderCount(ref whileIterations, ref readerCount);
            }
            ReadEndElement();
            return o;
        }

        DeviceManufacturer Read6_DeviceManufacturer() {
            DeviceManufacturer o = new DeviceManufacturer();
            while (Reader.MoveToNextAttribute()) {
                if (Reader.LocalName == "Name" && Reader.NamespaceURI == "") {
                    o.Name = Reader.Value;
                }
                else if (!IsXmlnsAttribute(Reader.Name)) {
                    UnknownNode(o, ":Name");
                }
            }
            if (!ReadStartOfContent()) {
                return o;
            }
            int whileIterations = 0;
            int readerCount = ReaderCount;
            while (Reader.NodeType != XmlNodeType.EndElement && Reader.NodeType != XmlNodeType.None) {
                if (Reader.NodeType == XmlNodeType.Element && Reader.LocalName == "DeviceFamilies" && Reader.NamespaceURI == "") {
                    // A repeated DeviceFamilies or Devices wrapper replaces the array from the
                    // earlier one.
                    o.DeviceFamilies = ReadArray("DeviceFamily", Read4_DeviceFamily).ToArray();
                }
                else if (Reader.NodeType == XmlNodeType.Element && Reader.LocalName == "Devices" && Reader.NamespaceURI == "") {
                    o.Devices = ReadArray("Device", Read5_Device).ToArray();
                }
                else {
                    UnknownNode(o, ":DeviceFamilies, :Devices");
                }
                Reader.MoveToContent();
                CheckReaderCount(ref whileIterations, ref readerCount);
            }
            ReadEndElement();
            return o;
        }

        Device Read5_Device() {
            Device o = new Device();
            // Support items are collected in a local list and stored only after the element ends.
            // An empty Device returns early and leaves Support unset, as does a Device with no
            // Support wrapper.
            List<SerializerHelper> support = null;
            while (Reader.MoveToNextAttribute()) {
                if (Reader.LocalName == "Reference" && Reader.NamespaceURI == "") {
                    o.Reference = Reader.Value;
                }
                else if (!IsXmlnsAttribute(Reader.Name)) {
                    UnknownNode(o, ":Reference");
                }
            }
            if (!ReadStartOfContent()) {
                return o;
            }
            int whileIterations = 0;
            int readerCount = ReaderCount;
            while (Reader.NodeType != XmlNodeType.EndElement && Reader.NodeType != XmlNodeType.None) {
                if (Reader.NodeType == XmlNodeType.Element && Reader.NamespaceURI == "") {
                    switch (Reader.LocalName) {
                        case "DeviceInstances":
                            o.DeviceInstances = Read2_SerializerHelper();
                            break;
                        case "ExtraInformation":
                            o.ExtraInformation = Read2_SerializerHelper();
                            break;
                        case "Support":
                            // Each Option item is read as a SerializerHelper block; a second
                            // Support wrapper replaces the list from the first.
                            support = ReadArray("Option", Read2_SerializerHelper);
                            break;
                        default:
                            UnknownNode(o, ":DeviceInstances, :ExtraInformation, :Support");
                            break;
                    }
                }
                else {
                    UnknownNode(o, ":DeviceInstances, :ExtraInformation, :Support");
                }
                Reader.MoveToContent();
                CheckReaderCount(ref whileIterations, ref readerCount);
            }
            ReadEndElement();
            if (support != null) {
                o.Support = support.ToArray();
            }
            return o;
        }

        DeviceFamily Read4_DeviceFamily() {
            DeviceFamily o = new DeviceFamily();
            while (Reader.MoveToNextAttribute()) {
                if (Reader.LocalName == "Type" && Reader.NamespaceURI == "") {
                    o.Type = Reader.Value;
                }
                else if (!IsXmlnsAttribute(Reader.Name)) {
                    UnknownNode(o, ":Type");
                }
            }
            if (!ReadStartOfContent()) {
                return o;
            }
            int whileIterations = 0;
            int readerCount = ReaderCount;
            while (Reader.NodeType != XmlNodeType.EndElement && Reader.NodeType != XmlNodeType.None) {
                if (Reader.NodeType == XmlNodeType.Element && Reader.LocalName == "DeviceInstances" && Reader.NamespaceURI == "") {
                    // A repeated DeviceInstances element replaces the earlier helper.
                    o.DeviceInstances = Read2_SerializerHelper();
                }
                else {
                    UnknownNode(o, ":DeviceInstances");
                }
                Reader.MoveToContent();
                CheckReaderCount(ref whileIterations, ref readerCount);
            }
            ReadEndElement();
            return o;
        }

        NetworkAdapterSetting Read3_NetworkAdapterSetting() {
            NetworkAdapterSetting o = new NetworkAdapterSetting();
            while (Reader.MoveToNextAttribute()) {
                if (Reader.LocalName == "Service" && Reader.NamespaceURI == "") {
                    o.Service = Reader.Value;
                }
                else if (Reader.LocalName == "Type" && Reader.NamespaceURI == "") {
                    o.Type = Reader.Value;
                }
                else if (!IsXmlnsAttribute(Reader.Name)) {
                    UnknownNode(o, ":Service, :Type");
                }
            }
            // Adapter settings carry only attributes; MoveToElement leaves the attribute list so
            // that Skip drops the whole element and anything inside it.
            Reader.MoveToElement();
            Reader.Skip();
            return o;
        }

        SerializerHelper Read2_SerializerHelper() {
            SerializerHelper o = new SerializerHelper();
            while (Reader.MoveToNextAttribute()) {
                if (Reader.LocalName == "Family" && Reader.NamespaceURI == "") {
                    o.Family = Reader.Value;
                }
                else if (Reader.LocalName == "Library" && Reader.NamespaceURI == "") {
                    o.Library = Reader.Value;
                }
                else if (!IsXmlnsAttribute(Reader.Name)) {
                    UnknownNode(o, ":Family, :Library");
                }
            }
            // Value is always assigned an array, empty for an empty or childless block, so this
            // reader never leaves it null.
            List<XmlElement> value = new List<XmlElement>();
            if (ReadStartOfContent()) {
                int whileIterations = 0;
                int readerCount = ReaderCount;
                while (Reader.NodeType != XmlNodeType.EndElement && Reader.NodeType != XmlNodeType.None) {
                    if (Reader.NodeType == XmlNodeType.Element) {
                        // Every child element is kept as it stands, with its attributes and content.
                        value.Add((XmlElement)ReadXmlNode(false));
                    }
                    else {
                        // Text or CDATA directly inside a helper block is not kept; only its
                        // elements are.
                        UnknownNode(o);
                    }
                    Reader.MoveToContent();
                    CheckReaderCount(ref whileIterations, ref readerCount);
                }
                ReadEndElement();
            }
            o.Value = value.ToArray();
            return o;
        }

        /// <summary>
        /// Reads the items of a wrapper element; readItem is called with the reader on each item
        /// element of the given name and must move past it.
        /// </summary>
        List<T> ReadArray<T>(string itemName, Func<T> readItem) {
            List<T> items = new List<T>();
            // An empty wrapper has no end tag, so it is skipped before ReadStartElement and yields
            // an empty list.
            if (Reader.IsEmptyElement) {
                Reader.Skip();
                return items;
            }
            Reader.ReadStartElement();
            Reader.MoveToContent();
            int whileIterations = 0;
            int readerCount = ReaderCount;
            while (Reader.NodeType != XmlNodeType.EndElement && Reader.NodeType != XmlNodeType.None) {
                if (Reader.NodeType == XmlNodeType.Element && Reader.LocalName == itemName && Reader.NamespaceURI == "") {
                    // readItem must leave the reader past its item; every item reader here ends
                    // with either ReadEndElement or Skip, and both do this.
                    items.Add(readItem());
                }
                else {
                    UnknownNode(null, ":" + itemName);
                }
                Reader.MoveToContent();
                CheckReaderCount(ref whileIterations, ref readerCount);
            }
            ReadEndElement();
            return items;
        }

        void SkipAttributes(object o) {
            while (Reader.MoveToNextAttribute()) {
                // IsXmlnsAttribute keeps namespace declarations from being reported as unknown
                // attributes.
                if (!IsXmlnsAttribute(Reader.Name)) {
                    UnknownNode(o);
                }
            }
        }

        /// <summary>
        /// Steps into the element whose attributes were just read. Returns false for an empty
        /// element.
        /// </summary>
        bool ReadStartOfContent() {
            // Returning to the element is required because IsEmptyElement is false on an attribute
            // node, where the preceding attribute loop leaves the reader.
            Reader.MoveToElement();
            if (Reader.IsEmptyElement) {
                Reader.Skip();
                return false;
            }
            Reader.ReadStartElement();
            Reader.MoveToContent();
            return true;
        }

        protected override void InitCallbacks() {
        }

        protected override void InitIDs() {
        }
    }

    /// <summary>
    /// Serializer for the DeviceLookupTable document, bound to the root element DeviceLookupTable
    /// in the empty namespace and to the reader and writer of the model.
    /// </summary>
    internal sealed class DeviceLookupDataBaseSerializer : System.Xml.Serialization.XmlSerializer {
        protected override XmlSerializationReader CreateReader() {
            return new XmlSerializationReaderDeviceLookupDataBase();
        }

        protected override XmlSerializationWriter CreateWriter() {
            return new XmlSerializationWriterDeviceLookupDataBase();
        }

        public override bool CanDeserialize(XmlReader xmlReader) {
            // Only a DeviceLookupTable start tag in the empty namespace qualifies, the same
            // condition under which Read8_DeviceLookupTable reads rather than throws.
            return xmlReader.IsStartElement("DeviceLookupTable", "");
        }

        /// <summary>
        /// The cast holds because CreateWriter always returns this writer type.
        /// </summary>
        protected override void Serialize(object objectToSerialize, XmlSerializationWriter writer) {
            ((XmlSerializationWriterDeviceLookupDataBase)writer).Write8_DeviceLookupTable(objectToSerialize);
        }

        protected override object Deserialize(XmlSerializationReader reader) {
            // Returns null for a document with no element, and a DeviceLookupDataBase otherwise.
            return ((XmlSerializationReaderDeviceLookupDataBase)reader).Read8_DeviceLookupTable();
        }
    }
}
