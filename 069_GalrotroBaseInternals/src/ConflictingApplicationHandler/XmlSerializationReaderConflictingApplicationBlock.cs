/*
 * Turns a ConflictingApplications XML document into an object tree by hand-walking the XmlReader
 * that the base serialization reader holds. Read5 checks the root, Read4 fills the block, Read3
 * builds each application and Read2 each component, and each level moves the reader past its own
 * end tag before returning to its caller. Every child loop calls MoveToContent and
 * CheckReaderCount after each element, so whitespace and comments are skipped and a loop that
 * stops advancing is caught. Numbers are parsed with XmlConvert, so malformed or out-of-range text
 * throws rather than being skipped.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;

namespace Galrotro.Base.Internals.ConflictingApplicationHandler
{
    /// <summary>
    /// Reads the ConflictingApplications document into a ConflictingApplicationBlock. Elements
    /// the model does not know are passed to UnknownNode and skipped.
    /// </summary>
    internal class XmlSerializationReaderConflictingApplicationBlock : XmlSerializationReader
    {
        /// <summary>
        /// Returns null when the document holds no element; a root with any other name throws.
        /// </summary>
        public object Read5_ConflictingApplications()
        {
            // Stays null unless a matching root element is found.
            object o = null;
            // Skips the declaration, whitespace and comments, so the test below sees the first
            // real node.
            Reader.MoveToContent();
            if (Reader.NodeType == XmlNodeType.Element)
            {
                if (Reader.LocalName == "ConflictingApplications" && Reader.NamespaceURI == "")
                {
                    o = Read4_ConflictingApplications();
                }
                else
                {
                    // A root with the right name in any namespace other than the empty one also
                    // lands here.
                    throw CreateUnknownNodeException();
                }
            }
            else
            {
                // Reached at end of input, for example an empty document, so the caller gets null.
                UnknownNode(null, ":ConflictingApplications");
            }
            return o;
        }

        ConflictingApplicationBlock Read4_ConflictingApplications()
        {
            var o = new ConflictingApplicationBlock();
            // An empty <ConflictingApplications/> yields a block that keeps its constructor
            // defaults.
            if (!ReadStartOfElement(o))
            {
                return o;
            }
            int whileIterations = 0;
            // Snapshot taken for CheckReaderCount, which compares it against later reader counts
            // to detect a loop that no longer consumes input.
            int readerCount = ReaderCount;
            // Ends at the root's end tag, or at end of input if the document is cut short.
            while (Reader.NodeType != XmlNodeType.EndElement && Reader.NodeType != XmlNodeType.None)
            {
                if (Reader.NodeType == XmlNodeType.Element && Reader.NamespaceURI == "")
                {
                    switch (Reader.LocalName)
                    {
                        case "Revision":
                            // A repeated Revision or Interval overwrites the earlier value;
                            // ToInt16 throws for Interval text such as "70000", which is above
                            // 32767.
                            o.Revision = XmlConvert.ToInt32(Reader.ReadElementString());
                            break;
                        case "Interval":
                            o.Interval = XmlConvert.ToInt16(Reader.ReadElementString());
                            break;
                        case "ConflictingApplication":
                            // Applications are appended in document order; Add needs the list to
                            // exist on a newly constructed block.
                            o.Applications.Add(Read3_ConflictingApplication());
                            break;
                        default:
                            UnknownNode(o, ":Revision, :Interval, :ConflictingApplication");
                            break;
                    }
                }
                else
                {
                    // Text and elements in other namespaces are handed to UnknownNode as well, so
                    // mixed content does not stop the loop.
                    UnknownNode(o, ":Revision, :Interval, :ConflictingApplication");
                }
                Reader.MoveToContent();
                CheckReaderCount(ref whileIterations, ref readerCount);
            }
            // Consumes </ConflictingApplications>, leaving the reader after the root.
            ReadEndElement();
            return o;
        }

        ConflictingApplication Read3_ConflictingApplication()
        {
            var o = new ConflictingApplication();
            if (!ReadStartOfElement(o))
            {
                return o;
            }
            int whileIterations = 0;
            int readerCount = ReaderCount;
            while (Reader.NodeType != XmlNodeType.EndElement && Reader.NodeType != XmlNodeType.None)
            {
                if (Reader.NodeType == XmlNodeType.Element && Reader.NamespaceURI == "")
                {
                    // The string values pass through the property setters, so an unknown value
                    // becomes the None or All state of its enum.
                    switch (Reader.LocalName)
                    {
                        case "Id":
                            // Id is a 16-bit value, so text outside -32768 to 32767 throws
                            // OverflowException.
                            o.Id = XmlConvert.ToInt16(Reader.ReadElementString());
                            break;
                        case "GuiName":
                            o.GuiName = Reader.ReadElementString();
                            break;
                        case "OEM":
                            o.Oem = Reader.ReadElementString();
                            break;
                        case "OS":
                            o.Os = Reader.ReadElementString();
                            break;
                        case "Type":
                            o.TypeString = Reader.ReadElementString();
                            break;
                        case "Shutdown":
                            o.ShutdownString = Reader.ReadElementString();
                            break;
                        case "Restart":
                            o.RestartString = Reader.ReadElementString();
                            break;
                        case "SpLib":
                            o.SpecialDllName = Reader.ReadElementString();
                            break;
                        case "Component":
                            // Each Component element becomes a separate entry, in document order.
                            o.Components.Add(Read2_Component());
                            break;
                        default:
                            UnknownNode(o, ":Id, :GuiName, :OEM, :OS, :Type, :Shutdown, :Restart, :SpLib, :Component");
                            break;
                    }
                }
                else
                {
                    UnknownNode(o, ":Id, :GuiName, :OEM, :OS, :Type, :Shutdown, :Restart, :SpLib, :Component");
                }
                Reader.MoveToContent();
                CheckReaderCount(ref whileIterations, ref readerCount);
            }
            ReadEndElement();
            return o;
        }

        /// <summary>
        /// Unlike the other readers, this one keeps the Type attribute, so it cannot use
        /// ReadStartOfElement, which reports every attribute as unknown.
        /// </summary>
        ConflictingApplicationComponent Read2_Component()
        {
            var o = new ConflictingApplicationComponent();
            while (Reader.MoveToNextAttribute())
            {
                // Type is the only attribute of a component.
                if (Reader.LocalName == "Type" && Reader.NamespaceURI == "")
                {
                    o.TypeString = Reader.Value;
                }
                else if (!IsXmlnsAttribute(Reader.Name))
                {
                    // Any other non-namespace attribute is reported, and the remaining attributes
                    // are still read.
                    UnknownNode(o, ":Type");
                }
            }
            // Returns from the last attribute to the element itself, which IsEmptyElement needs in
            // order to answer correctly.
            Reader.MoveToElement();
            if (Reader.IsEmptyElement)
            {
                // A component such as <Component Type="x"/> returns with only TypeString set.
                Reader.Skip();
                return o;
            }
            Reader.ReadStartElement();
            Reader.MoveToContent();
            int whileIterations = 0;
            int readerCount = ReaderCount;
            while (Reader.NodeType != XmlNodeType.EndElement && Reader.NodeType != XmlNodeType.None)
            {
                if (Reader.NodeType == XmlNodeType.Element && Reader.NamespaceURI == "")
                {
                    switch (Reader.LocalName)
                    {
                        case "Name":
                            o.Name = Reader.ReadElementString();
                            break;
                        case "Version":
                            // Every Version element is appended, in document order.
                            o.Versions.Add(Reader.ReadElementString());
                            break;
                        case "Shutdown":
                            o.ShutdownString = Reader.ReadElementString();
                            break;
                        case "SdOrder":
                            // Order values are stored as strings through their properties, just
                            // like the Shutdown and Restart values.
                            o.ShutdownOrderString = Reader.ReadElementString();
                            break;
                        case "Restart":
                            o.RestartString = Reader.ReadElementString();
                            break;
                        case "RsOrder":
                            o.RestartOrderString = Reader.ReadElementString();
                            break;
                        default:
                            UnknownNode(o, ":Name, :Version, :Shutdown, :SdOrder, :Restart, :RsOrder");
                            break;
                    }
                }
                else
                {
                    UnknownNode(o, ":Name, :Version, :Shutdown, :SdOrder, :Restart, :RsOrder");
                }
                Reader.MoveToContent();
                CheckReaderCount(ref whileIterations, ref readerCount);
            }
            // Consumes </Component> so that Read3's loop resumes at the next sibling.
            ReadEndElement();
            return o;
        }

        /// <summary>
        /// Skips the attributes of an element without attributes of its own and steps into it.
        /// Returns false for an empty element, which keeps the constructor defaults.
        /// </summary>
        bool ReadStartOfElement(object o)
        {
            while (Reader.MoveToNextAttribute())
            {
                // Namespace declarations are ignored, so only real attributes reach UnknownNode.
                if (!IsXmlnsAttribute(Reader.Name))
                {
                    UnknownNode(o);
                }
            }
            Reader.MoveToElement();
            if (Reader.IsEmptyElement)
            {
                // Skip moves past the empty element, so the caller's loop sees the next sibling
                // without a ReadEndElement.
                Reader.Skip();
                return false;
            }
            // Consumes the start tag; MoveToContent then stops on the first child element or the
            // end tag.
            Reader.ReadStartElement();
            Reader.MoveToContent();
            return true;
        }

        /// <summary>
        /// No callbacks are registered, because every element is handled directly in the Read
        /// methods.
        /// </summary>
        protected override void InitCallbacks()
        {
        }

        /// <summary>
        /// No name-table IDs are set up, because names are compared as plain strings against
        /// LocalName.
        /// </summary>
        protected override void InitIDs()
        {
        }
    }
}
