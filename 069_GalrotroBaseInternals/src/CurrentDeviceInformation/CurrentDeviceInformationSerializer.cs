/*
 * Reads and writes a snapshot of current devices as XML. An XmlSerializer subclass supplies a
 * fixed writer and reader pair and routes Serialize and Deserialize to their entry methods. The
 * writer keeps the timestamp and per-item fields in attributes and the three lists inside wrapper
 * elements. The reader mirrors this: it reads attributes first, steps into content through
 * ReadStartOfContent, and hands each wrapper to ReadList, which calls back into the item readers.
 * Both sides rely on the same names in the empty namespace, so a name changed on one side must
 * change on the other.
 */
using System;
using System.Xml;
using System.Xml.Serialization;

namespace Galrotro.Base.Internals.CurrentDeviceInformation
{
    /// <summary>
    /// Serializer for the CurrentDeviceInformation document, bound to the root element
    /// CurrentDeviceInformation in the empty namespace and to the reader and writer below.
    /// </summary>
    internal sealed class CurrentDeviceInformationSerializer : XmlSerializer
    {
        protected override XmlSerializationReader CreateReader()
        {
            return new XmlSerializationReaderCurrentDeviceInformation();
        }

        protected override XmlSerializationWriter CreateWriter()
        {
            return new XmlSerializationWriterCurrentDeviceInformation();
        }

        /// <summary>
        /// checks, if serializer can de-serialize the given dataset
        /// </summary>
        public override Boolean CanDeserialize(XmlReader xmlReader)
        {
            // IsStartElement moves to content first, so a leading declaration, whitespace or
            // comments do not prevent a match; only the local name and the empty namespace are
            // compared.
            return xmlReader.IsStartElement("CurrentDeviceInformation", "");
        }

        /// <summary>
        /// The cast holds because CreateWriter always returns this writer type to the base
        /// serializer.
        /// </summary>
        protected override void Serialize(Object objectToSerialize, XmlSerializationWriter writer)
        {
            ((XmlSerializationWriterCurrentDeviceInformation)writer).Write4_CurrentDeviceInformation(objectToSerialize);
        }

        /// <summary>
        /// The returned object is whatever the reader builds, so callers check its type.
        /// </summary>
        protected override Object Deserialize(XmlSerializationReader reader)
        {
            // Returns null for a document with no element, and a CurrentDeviceInformation
            // otherwise.
            return ((XmlSerializationReaderCurrentDeviceInformation)reader).Read4_CurrentDeviceInformation();
        }
    }

    /// <summary>
    /// Writes a CurrentDeviceInformation in the element order of the model; each list is written
    /// inside its wrapper element, and a list left null drops the wrapper.
    /// </summary>
    internal class XmlSerializationWriterCurrentDeviceInformation : XmlSerializationWriter
    {
        public void Write4_CurrentDeviceInformation(object o)
        {
            WriteStartDocument();
            if (o == null)
            {
                WriteEmptyTag("CurrentDeviceInformation", "");
                return;
            }
            TopLevelElement();
            var information = (CurrentDeviceInformation)o;
            WriteStartElement("CurrentDeviceInformation", "", information, false, null);
            // RoundtripKind keeps the DateTimeKind in the text: a UTC value ends in Z, a local one
            // carries its offset and an unspecified one has neither. The reader parses with the
            // same mode to restore it.
            WriteAttribute("Timestamp", "", XmlConvert.ToString(information.Timestamp, XmlDateTimeSerializationMode.RoundtripKind));
            // A non-null empty list still writes its wrapper as an empty element. The reader
            // treats this the same as a missing wrapper, because in both cases nothing is added to
            // the list.
            if (information.MbnInterfaces != null)
            {
                WriteStartElement("MbnInterfaces", "", null, false);
                foreach (Guid uniqueId in information.MbnInterfaces)
                {
                    // Each Guid is written in XmlConvert's hyphenated form, which
                    // XmlConvert.ToGuid in the reader parses back.
                    WriteElementStringRaw("MbnInterface", "", XmlConvert.ToString(uniqueId));
                }
                WriteEndElement();
            }
            if (information.NetworkAdapters != null)
            {
                WriteStartElement("NetworkAdapters", "", null, false);
                foreach (NetworkAdapter adapter in information.NetworkAdapters)
                {
                    Write2_NetworkAdapter(adapter);
                }
                WriteEndElement();
            }
            if (information.CompositeDevices != null)
            {
                WriteStartElement("CompositeDevices", "", null, false);
                foreach (CompositeDevice device in information.CompositeDevices)
                {
                    Write3_CompositeDevice(device);
                }
                WriteEndElement();
            }
            WriteEndElement(information);
        }

        void Write2_NetworkAdapter(NetworkAdapter o)
        {
            if ((object)o == null)
            {
                // A null adapter still takes a place in the list, as an element marked xsi:nil.
                WriteNullTagLiteral("NetworkAdapter", "");
                return;
            }
            WriteStartElement("NetworkAdapter", "", o, false, null);
            WriteAttribute("InstanceId", "", o.InstanceId);
            // Index and UniqueId go through XmlConvert, so the text is culture-invariant and
            // matches the ToInt64 and ToGuid parses in the reader.
            WriteAttribute("Index", "", XmlConvert.ToString(o.Index));
            WriteAttribute("UniqueId", "", XmlConvert.ToString(o.UniqueId));
            // The enum is written by name through ToString, which Enum.Parse in the reader
            // accepts. A value with no defined name is written as its number, which Enum.Parse
            // also accepts.
            WriteAttribute("Type", "", o.Type.ToString());
            WriteEndElement(o);
        }

        void Write3_CompositeDevice(CompositeDevice o)
        {
            if ((object)o == null)
            {
                WriteNullTagLiteral("CompositeDevice", "");
                return;
            }
            WriteStartElement("CompositeDevice", "", o, false, null);
            WriteAttribute("Manufacturer", "", o.Manufacturer);
            WriteAttribute("Reference", "", o.Reference);
            // ParentInstanceId is stored under the attribute name InstanceId, and
            // Read3_CompositeDevice maps it back the same way.
            WriteAttribute("InstanceId", "", o.ParentInstanceId);
            if (o.Children != null)
            {
                // Child elements are written inline rather than through a WriteN method, each
                // carrying only its InstanceId and Class attributes.
                WriteStartElement("Children", "", null, false);
                foreach (Child child in o.Children)
                {
                    WriteStartElement("Child", "", child, false, null);
                    WriteAttribute("InstanceId", "", child.InstanceId);
                    WriteAttribute("Class", "", child.Class);
                    WriteEndElement(child);
                }
                WriteEndElement();
            }
            WriteEndElement(o);
        }

        protected override void InitCallbacks()
        {
        }
    }

    /// <summary>
    /// Reads the CurrentDeviceInformation document. Unknown elements and attributes are passed to
    /// UnknownNode and skipped.
    /// </summary>
    internal class XmlSerializationReaderCurrentDeviceInformation : XmlSerializationReader
    {
        /// <summary>
        /// Returns null when the document holds no element; a root with any other name throws.
        /// </summary>
        public object Read4_CurrentDeviceInformation()
        {
            // MoveToContent skips the declaration, whitespace and comments. If no element follows,
            // as at the end of input, the node is reported as unknown and null is returned.
            Reader.MoveToContent();
            if (Reader.NodeType != XmlNodeType.Element)
            {
                UnknownNode(null, ":CurrentDeviceInformation");
                return null;
            }
            if (Reader.LocalName != "CurrentDeviceInformation" || Reader.NamespaceURI != "")
            {
                throw CreateUnknownNodeException();
            }
            var o = new CurrentDeviceInformation();
            while (Reader.MoveToNextAttribute())
            {
                if (Reader.LocalName == "Timestamp" && Reader.NamespaceURI == "")
                {
                    // A malformed Timestamp makes XmlConvert.ToDateTime throw FormatException,
                    // which ends the whole read.
                    o.Timestamp = XmlConvert.ToDateTime(Reader.Value, XmlDateTimeSerializationMode.RoundtripKind);
                }
                else if (!IsXmlnsAttribute(Reader.Name))
                {
                    UnknownNode(o, ":Timestamp");
                }
            }
            // An empty root returns here with only Timestamp set; the lists are left as the new
            // object holds them.
            if (!ReadStartOfContent())
            {
                return o;
            }
            // whileIterations and readerCount feed CheckReaderCount, which compares the reader's
            // position after each pass with the saved count so the base class can detect a pass
            // that did not move the reader.
            int whileIterations = 0;
            int readerCount = ReaderCount;
            while (Reader.NodeType != XmlNodeType.EndElement && Reader.NodeType != XmlNodeType.None)
            {
                // Each wrapper branch consumes its whole element, end tag included, so the loop
                // resumes on the next sibling. If a wrapper appears twice, with two and then one
                // MbnInterface, three Guids result, because ReadList only adds to the list.
                if (Reader.NodeType == XmlNodeType.Element && Reader.LocalName == "MbnInterfaces" && Reader.NamespaceURI == "")
                {
                    // The lambdas add to the lists o already holds and never assign them.
                    // ReadElementString reads the item's text and moves past its end tag, as
                    // ReadList requires of every item reader.
                    ReadList("MbnInterface", () => o.MbnInterfaces.Add(XmlConvert.ToGuid(Reader.ReadElementString())));
                }
                else if (Reader.NodeType == XmlNodeType.Element && Reader.LocalName == "NetworkAdapters" && Reader.NamespaceURI == "")
                {
                    ReadList("NetworkAdapter", () => o.NetworkAdapters.Add(Read2_NetworkAdapter()));
                }
                else if (Reader.NodeType == XmlNodeType.Element && Reader.LocalName == "CompositeDevices" && Reader.NamespaceURI == "")
                {
                    ReadList("CompositeDevice", () => o.CompositeDevices.Add(Read3_CompositeDevice()));
                }
                else
                {
                    // The second argument names the expected elements for the UnknownNode event;
                    // the node is skipped either way.
                    UnknownNode(o, ":MbnInterfaces, :NetworkAdapters, :CompositeDevices");
                }
                Reader.MoveToContent();
                CheckReaderCount(ref whileIterations, ref readerCount);
            }
            // ReadEndElement consumes the root's end tag, which finishes the document.
            ReadEndElement();
            return o;
        }

        NetworkAdapter Read2_NetworkAdapter()
        {
            var o = new NetworkAdapter();
            while (Reader.MoveToNextAttribute())
            {
                // Attributes in any other namespace never match by name; of those, only ones that
                // are not namespace declarations are reported.
                if (Reader.NamespaceURI != "")
                {
                    if (!IsXmlnsAttribute(Reader.Name)) UnknownNode(o);
                    continue;
                }
                switch (Reader.LocalName)
                {
                    case "InstanceId":
                        o.InstanceId = Reader.Value;
                        break;
                    case "Index":
                        // Index is parsed as a 64-bit integer; text outside that range makes
                        // ToInt64 throw OverflowException.
                        o.Index = XmlConvert.ToInt64(Reader.Value);
                        break;
                    case "UniqueId":
                        o.UniqueId = XmlConvert.ToGuid(Reader.Value);
                        break;
                    case "Type":
                        // Enum.Parse is case-sensitive here and throws ArgumentException for a
                        // name the enum lacks, so an unknown adapter type fails the whole read.
                        o.Type = (Galrotro.Base.Contracts.L0NetworkAdapterType)Enum.Parse(typeof(Galrotro.Base.Contracts.L0NetworkAdapterType), Reader.Value);
                        break;
                    default:
                        if (!IsXmlnsAttribute(Reader.Name)) UnknownNode(o, ":InstanceId, :Index, :UniqueId, :Type");
                        break;
                }
            }
            // MoveToElement returns from the attributes so that Skip discards the entire adapter
            // element, including any content and its end tag; nothing inside it is read.
            Reader.MoveToElement();
            Reader.Skip();
            return o;
        }

        CompositeDevice Read3_CompositeDevice()
        {
            var o = new CompositeDevice();
            while (Reader.MoveToNextAttribute())
            {
                if (Reader.NamespaceURI != "")
                {
                    if (!IsXmlnsAttribute(Reader.Name)) UnknownNode(o);
                    continue;
                }
                switch (Reader.LocalName)
                {
                    case "Manufacturer":
                        o.Manufacturer = Reader.Value;
                        break;
                    case "Reference":
                        o.Reference = Reader.Value;
                        break;
                    case "InstanceId":
                        // InstanceId on a composite device fills ParentInstanceId, mirroring the
                        // writer.
                        o.ParentInstanceId = Reader.Value;
                        break;
                    default:
                        if (!IsXmlnsAttribute(Reader.Name)) UnknownNode(o, ":Manufacturer, :Reference, :InstanceId");
                        break;
                }
            }
            if (!ReadStartOfContent())
            {
                return o;
            }
            int whileIterations = 0;
            int readerCount = ReaderCount;
            while (Reader.NodeType != XmlNodeType.EndElement && Reader.NodeType != XmlNodeType.None)
            {
                if (Reader.NodeType == XmlNodeType.Element && Reader.LocalName == "Children" && Reader.NamespaceURI == "")
                {
                    // Children are added in document order to the list o already holds.
                    ReadList("Child", () => o.Children.Add(Read1_Child()));
                }
                else
                {
                    UnknownNode(o, ":Children");
                }
                Reader.MoveToContent();
                CheckReaderCount(ref whileIterations, ref readerCount);
            }
            ReadEndElement();
            return o;
        }

        Child Read1_Child()
        {
            var o = new Child();
            while (Reader.MoveToNextAttribute())
            {
                if (Reader.LocalName == "InstanceId" && Reader.NamespaceURI == "")
                {
                    o.InstanceId = Reader.Value;
                }
                else if (Reader.LocalName == "Class" && Reader.NamespaceURI == "")
                {
                    o.Class = Reader.Value;
                }
                else if (!IsXmlnsAttribute(Reader.Name))
                {
                    UnknownNode(o, ":InstanceId, :Class");
                }
            }
            Reader.MoveToElement();
            Reader.Skip();
            return o;
        }

        /// <summary>
        /// Reads the items of a wrapper element; readItem is called with the reader on each item
        /// element of the given name and must move past it.
        /// </summary>
        void ReadList(string itemName, Action readItem)
        {
            // An empty wrapper must be caught before ReadStartElement. An empty element has no end
            // tag to pair with, so the ReadEndElement below would otherwise consume the parent's
            // end tag.
            if (Reader.IsEmptyElement)
            {
                Reader.Skip();
                return;
            }
            // ReadStartElement moves past the wrapper's start tag and ignores its attributes.
            Reader.ReadStartElement();
            Reader.MoveToContent();
            int whileIterations = 0;
            int readerCount = ReaderCount;
            while (Reader.NodeType != XmlNodeType.EndElement && Reader.NodeType != XmlNodeType.None)
            {
                if (Reader.NodeType == XmlNodeType.Element && Reader.LocalName == itemName && Reader.NamespaceURI == "")
                {
                    readItem();
                }
                else
                {
                    // Anything other than a matching item, including an item element in another
                    // namespace, is skipped through UnknownNode with no owning object.
                    UnknownNode(null, ":" + itemName);
                }
                Reader.MoveToContent();
                CheckReaderCount(ref whileIterations, ref readerCount);
            }
            ReadEndElement();
        }

        /// <summary>
        /// Steps into the element whose attributes were just read. Returns false for an empty
        /// element.
        /// </summary>
        bool ReadStartOfContent()
        {
            // The attribute loops leave the reader on an attribute, where IsEmptyElement is false.
            // Without returning to the element first, an empty element that has attributes would
            // be treated as having content.
            Reader.MoveToElement();
            if (Reader.IsEmptyElement)
            {
                Reader.Skip();
                return false;
            }
            Reader.ReadStartElement();
            Reader.MoveToContent();
            return true;
        }

        protected override void InitCallbacks()
        {
        }

        /// <summary>
        /// Names are compared as plain strings in every read method, so no IDs are registered here.
        /// </summary>
        protected override void InitIDs()
        {
        }
    }
}
