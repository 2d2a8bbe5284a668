    /*
     * Rebuilds a SmsProfile object, with its nested inbox, synchronisation, message,
     * service-center, timer and window settings, from XML read through the base class's Reader.
     * Read14_SmsProfile checks the root element and hands it to Read13_SmsProfile, which sends
     * each child element to a per-type Read method; enum values go through small
     * string-to-constant switches. Every method compares element and attribute names by reference
     * against the id fields, so InitIDs must have filled them from this reader's name table before
     * any Read call. All methods share one reader position, and each consumes exactly its own
     * element so the caller's loop resumes on the next sibling.
     */
    #pragma warning disable 1591

namespace Galrotro.Serializer.SmsProfile {
    using System;
    using System.Xml.Serialization;
    using System.Xml.Schema;
    using System.Xml;
    using System.Globalization;
    using Galrotro.SmsProfileManager;

    /// <remarks/>
    public class XmlSerializationReaderSmsProfile : System.Xml.Serialization.XmlSerializationReader {
        /// <summary>
        /// Entry point for a whole profile, the counterpart of Write14_SmsProfile.
        /// </summary>
        public object Read14_SmsProfile() {
            // o stays null unless the root element matches, so null is what the caller receives
            // when no usable element is found.
            object o = null;
            // MoveToContent steps over the XML declaration, comments, processing instructions and
            // whitespace, so the test below sees the first real node.
            Reader.MoveToContent();
            if (Reader.NodeType == System.Xml.XmlNodeType.Element) {
                // The casts to object make these reference comparisons rather than string
                // comparisons. They match only because InitIDs added the names to the same name
                // table that supplies LocalName and NamespaceURI.
                if (((object) Reader.LocalName == (object)id1_SmsProfile && (object) Reader.NamespaceURI == (object)id2_Item)) {
                    // isNullable is true only here, so the root alone may carry xsi:nil and
                    // produce null. Nested members are read with isNullable false.
                    o = Read13_SmsProfile(true, true);
                }
                else {
                    // A root element with another name or namespace ends deserialization with an
                    // exception instead of returning a partly filled object.
                    throw CreateUnknownNodeException();
                }
            }
            else {
                // Reached when MoveToContent stops on something other than an element, such as at
                // the end of input. The node is reported as unknown and null is returned.
                UnknownNode(null, @":SmsProfile");
            }
            return (object)o;
        }

        global::Galrotro.SmsProfileManager.SmsProfile Read13_SmsProfile(bool isNullable, bool checkType) {
            // xsi:type is read only when checkType is set, and every caller in this reader passes
            // true.
            System.Xml.XmlQualifiedName xsiType = checkType ? GetXsiType() : null;
            bool isNull = false;
            // ReadNull looks for xsi:nil on the current element. With isNullable false this step
            // is skipped entirely.
            if (isNullable) isNull = ReadNull();
            if (checkType) {
                // The empty if-body is the accept path: either no xsi:type, or an xsi:type naming
                // exactly SmsProfile in the id2_Item namespace. Any other type name throws below.
                if (xsiType == null || ((object) ((System.Xml.XmlQualifiedName)xsiType).Name == (object)id1_SmsProfile && (object) ((System.Xml.XmlQualifiedName)xsiType).Namespace == (object)id2_Item)) {
                }
                else
                    throw CreateUnknownTypeException((System.Xml.XmlQualifiedName)xsiType);
            }
            // Null is returned only after the type check, so a nil element with a foreign xsi:type
            // still throws.
            if (isNull) return null;
            global::Galrotro.SmsProfileManager.SmsProfile o;
            // Members whose elements are absent from the XML keep whatever the SmsProfile
            // constructor assigns.
            o = new global::Galrotro.SmsProfileManager.SmsProfile();
            // There is one flag per scalar member, indexed in the order of the branches below.
            // Once a flag is set, a repeat of that element no longer matches its branch and falls
            // through to UnknownNode, so the first occurrence wins.
            bool[] paramsRead = new bool[8];
            // SmsProfile has no attribute members, so every attribute other than a namespace
            // declaration is reported through UnknownNode.
            while (Reader.MoveToNextAttribute()) {
                if (!IsXmlnsAttribute(Reader.Name)) {
                    UnknownNode((object)o);
                }
            }
            // Moves the reader from the last attribute back to the element node, which
            // IsEmptyElement and ReadStartElement below require.
            Reader.MoveToElement();
            // A self-closing SmsProfile element has no end tag to read. It is skipped as a whole,
            // and the object is returned with constructor defaults.
            if (Reader.IsEmptyElement) {
                Reader.Skip();
                return o;
            }
            // Consumes the start tag. The loop then works through the children until the matching
            // end tag.
            Reader.ReadStartElement();
            Reader.MoveToContent();
            // whileIterations0 and readerCount0 are passed to CheckReaderCount, which tracks
            // ReaderCount across iterations to detect a loop body that has stopped advancing the
            // reader.
            int whileIterations0 = 0;
            int readerCount0 = ReaderCount;
            // The loop ends at this element's end tag or at end of input. Children may arrive in
            // any order because each iteration tests every name.
            while (Reader.NodeType != System.Xml.XmlNodeType.EndElement && Reader.NodeType != System.Xml.XmlNodeType.None) {
                if (Reader.NodeType == System.Xml.XmlNodeType.Element) {
                    if (!paramsRead[0] && ((object) Reader.LocalName == (object)id3_LastAccessDate && (object) Reader.NamespaceURI == (object)id2_Item)) {
                        {
                            // ToDateTime parses the element text as an XML Schema dateTime. Text
                            // in another format throws, and the whole read fails.
                            o.@LastAccessDate = ToDateTime(Reader.ReadElementString());
                        }
                        paramsRead[0] = true;
                    }
                    else if (!paramsRead[1] && ((object) Reader.LocalName == (object)id4_LastCompactDate && (object) Reader.NamespaceURI == (object)id2_Item)) {
                        {
                            o.@LastCompactDate = ToDateTime(Reader.ReadElementString());
                        }
                        paramsRead[1] = true;
                    }
                    else if (!paramsRead[2] && ((object) Reader.LocalName == (object)id5_SmsInbox && (object) Reader.NamespaceURI == (object)id2_Item)) {
                        // Nested members are read by their own methods with isNullable false. As a
                        // result, an empty SmsInbox element yields an Inbox with defaults, not
                        // null.
                        o.@SmsInbox = Read2_Inbox(false, true);
                        paramsRead[2] = true;
                    }
                    else if (!paramsRead[3] && ((object) Reader.LocalName == (object)id6_SmsSynchronsisation && (object) Reader.NamespaceURI == (object)id2_Item)) {
                        // The element name must match id6_SmsSynchronsisation exactly, spelling
                        // included, or the element is treated as unknown and the member keeps its
                        // default.
                        o.@SmsSynchronsisation = Read5_Synchronsisation(false, true);
                        paramsRead[3] = true;
                    }
                    else if (!paramsRead[4] && ((object) Reader.LocalName == (object)id7_SmsMessages && (object) Reader.NamespaceURI == (object)id2_Item)) {
                        o.@SmsMessages = Read7_Messages(false, true);
                        paramsRead[4] = true;
                    }
                    else if (!paramsRead[5] && ((object) Reader.LocalName == (object)id8_SmsServiceCenter && (object) Reader.NamespaceURI == (object)id2_Item)) {
                        o.@SmsServiceCenter = Read8_ServiceCenter(false, true);
                        paramsRead[5] = true;
                    }
                    else if (!paramsRead[6] && ((object) Reader.LocalName == (object)id9_TimerSettings && (object) Reader.NamespaceURI == (object)id2_Item)) {
                        o.@TimerSettings = Read9_Timers(false, true);
                        paramsRead[6] = true;
                    }
                    else if (!paramsRead[7] && ((object) Reader.LocalName == (object)id10_WindowsLocs && (object) Reader.NamespaceURI == (object)id2_Item)) {
                        o.@WindowsLocs = Read12_WindowsSettings(false, true);
                        paramsRead[7] = true;
                    }
                    else {
                        // Unknown or repeated child elements go to UnknownNode, together with the
                        // list of names that would have been accepted. The base class reports the
                        // node to the serializer's unknown-node events and skips it, so reading
                        // continues with the next sibling.
                        UnknownNode((object)o, @":LastAccessDate, :LastCompactDate, :SmsInbox, :SmsSynchronsisation, :SmsMessages, :SmsServiceCenter, :TimerSettings, :WindowsLocs");
                    }
                }
                else {
                    // Text, CDATA and other non-element children take the same route, so character
                    // data placed directly inside SmsProfile is discarded.
                    UnknownNode((object)o, @":LastAccessDate, :LastCompactDate, :SmsInbox, :SmsSynchronsisation, :SmsMessages, :SmsServiceCenter, :TimerSettings, :WindowsLocs");
                }
                // Skips whitespace and comments between children, so the next test sees an element
                // or the end tag.
                Reader.MoveToContent();
                CheckReaderCount(ref whileIterations0, ref readerCount0);
            }
            // Consumes the closing SmsProfile tag and leaves the reader just after this element.
            ReadEndElement();
            return o;
        }

        global::Galrotro.Base.Contracts.WindowsSettings Read12_WindowsSettings(bool isNullable, bool checkType) {
            System.Xml.XmlQualifiedName xsiType = checkType ? GetXsiType() : null;
            bool isNull = false;
            if (isNullable) isNull = ReadNull();
            if (checkType) {
                if (xsiType == null || ((object) ((System.Xml.XmlQualifiedName)xsiType).Name == (object)id11_WindowsSettings && (object) ((System.Xml.XmlQualifiedName)xsiType).Namespace == (object)id2_Item)) {
                }
                else
                    throw CreateUnknownTypeException((System.Xml.XmlQualifiedName)xsiType);
            }
            if (isNull) return null;
            global::Galrotro.Base.Contracts.WindowsSettings o;
            o = new global::Galrotro.Base.Contracts.WindowsSettings();
            // The lists are put in place before any attribute or child is read, so an empty or
            // self-closing WindowsSettings still comes back with both list members set. A list
            // that the constructor already created is kept and appended to.
            if ((object)(o.@ListOfWindows) == null) o.@ListOfWindows = new global::System.Collections.Generic.List<global::Galrotro.Base.Contracts.Location>();
            // a_0 and a_1 hold the lists read back from the members, and the Windows and Size
            // children are added through them.
            global::System.Collections.Generic.List<global::Galrotro.Base.Contracts.Location> a_0 = (global::System.Collections.Generic.List<global::Galrotro.Base.Contracts.Location>)o.@ListOfWindows;
            if ((object)(o.@ListOfSizes) == null) o.@ListOfSizes = new global::System.Collections.Generic.List<global::Galrotro.Base.Contracts.FormSize>();
            global::System.Collections.Generic.List<global::Galrotro.Base.Contracts.FormSize> a_1 = (global::System.Collections.Generic.List<global::Galrotro.Base.Contracts.FormSize>)o.@ListOfSizes;
            // Indices 0 and 1 correspond to the two list members and are never set, because
            // Windows and Size may repeat. Only indices 2 to 4 guard the screen values against
            // repeats.
            bool[] paramsRead = new bool[5];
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
                    if (((object) Reader.LocalName == (object)id12_Windows && (object) Reader.NamespaceURI == (object)id2_Item)) {
                        // Each Windows element becomes one Location appended in document order, so
                        // three Windows children give a list of three. If the list is missing, the
                        // element is skipped rather than read.
                        if ((object)(a_0) == null) Reader.Skip(); else a_0.Add(Read10_Location(false, true));
                    }
                    else if (((object) Reader.LocalName == (object)id13_Size && (object) Reader.NamespaceURI == (object)id2_Item)) {
                        // Size elements are collected the same way into ListOfSizes through
                        // Read11_FormSize. Windows and Size elements may be interleaved in any
                        // order.
                        if ((object)(a_1) == null) Reader.Skip(); else a_1.Add(Read11_FormSize(false, true));
                    }
                    else if (!paramsRead[2] && ((object) Reader.LocalName == (object)id14_PrimaryScreenHeight && (object) Reader.NamespaceURI == (object)id2_Item)) {
                        {
                            // XmlConvert.ToInt32 accepts only an optionally signed decimal integer
                            // within Int32 range. For example, 1080 parses, while 1080px or
                            // 3000000000 throws.
                            o.@PrimaryScreenHeight = System.Xml.XmlConvert.ToInt32(Reader.ReadElementString());
                        }
                        paramsRead[2] = true;
                    }
                    else if (!paramsRead[3] && ((object) Reader.LocalName == (object)id15_PrimaryScreenWidth && (object) Reader.NamespaceURI == (object)id2_Item)) {
                        {
                            o.@PrimaryScreenWidth = System.Xml.XmlConvert.ToInt32(Reader.ReadElementString());
                        }
                        paramsRead[3] = true;
                    }
                    else if (!paramsRead[4] && ((object) Reader.LocalName == (object)id16_NumberOfScreens && (object) Reader.NamespaceURI == (object)id2_Item)) {
                        {
                            // NumberOfScreens is parsed like the dimensions. This reader applies
                            // no range check, so zero or negative values are stored exactly as
                            // written.
                            o.@NumberOfScreens = System.Xml.XmlConvert.ToInt32(Reader.ReadElementString());
                        }
                        paramsRead[4] = true;
                    }
                    else {
                        // Accepted names are Windows, Size and the three screen values. Anything
                        // else, including a second PrimaryScreenHeight, is skipped as unknown.
                        UnknownNode((object)o, @":Windows, :Size, :PrimaryScreenHeight, :PrimaryScreenWidth, :NumberOfScreens");
                    }
                }
                else {
                    UnknownNode((object)o, @":Windows, :Size, :PrimaryScreenHeight, :PrimaryScreenWidth, :NumberOfScreens");
                }
                Reader.MoveToContent();
                CheckReaderCount(ref whileIterations1, ref readerCount1);
            }
            // Consumes the closing WindowsSettings tag, so Read13_SmsProfile continues with the
            // next profile member.
            ReadEndElement();
            return o;
        }

        global::Galrotro.Base.Contracts.FormSize Read11_FormSize(bool isNullable, bool checkType) {
            System.Xml.XmlQualifiedName xsiType = checkType ? GetXsiType() : null;
            bool isNull = false;
            if (isNullable) isNull = ReadNull();
            if (checkType) {
                if (xsiType == null || ((object) ((System.Xml.XmlQualifiedName)xsiType).Name == (object)id17_FormSize && (object) ((System.Xml.XmlQualifiedName)xsiType).Namespace == (object)id2_Item)) {
                }
                else
                    throw CreateUnknownTypeException((System.Xml.XmlQualifiedName)xsiType);
            }
            if (isNull) return null;
            global::Galrotro.Base.Contracts.FormSize o;
            o = new global::Galrotro.Base.Contracts.FormSize();
            // These flags guard the Name, Width and Height attributes in that order. All FormSize
            // values come from attributes, never from child elements.
            bool[] paramsRead = new bool[3];
            while (Reader.MoveToNextAttribute()) {
                // Attribute names use the same reference comparison, and the namespace must also
                // be id2_Item. An attribute with the right local name in another namespace is
                // therefore reported as unknown.
                if (!paramsRead[0] && ((object) Reader.LocalName == (object)id18_Name && (object) Reader.NamespaceURI == (object)id2_Item)) {
                    // Name is taken as the attribute value the reader returns, with no trimming or
                    // parsing.
                    o.@Name = Reader.Value;
                    paramsRead[0] = true;
                }
                else if (!paramsRead[1] && ((object) Reader.LocalName == (object)id19_Width && (object) Reader.NamespaceURI == (object)id2_Item)) {
                    // Width and Height go through XmlConvert.ToInt32, so Width="800" parses while
                    // Width="wide" throws and aborts the whole read.
                    o.@Width = System.Xml.XmlConvert.ToInt32(Reader.Value);
                    paramsRead[1] = true;
                }
                else if (!paramsRead[2] && ((object) Reader.LocalName == (object)id20_Height && (object) Reader.NamespaceURI == (object)id2_Item)) {
                    o.@Height = System.Xml.XmlConvert.ToInt32(Reader.Value);
                    paramsRead[2] = true;
                }
                else if (!IsXmlnsAttribute(Reader.Name)) {
                    UnknownNode((object)o, @":Name, :Width, :Height");
                }
            }
            Reader.MoveToElement();
            // Because FormSize carries only attributes, a self-closing element returns here with
            // whichever of the three attributes were present.
            if (Reader.IsEmptyElement) {
                Reader.Skip();
                return o;
            }
            Reader.ReadStartElement();
            Reader.MoveToContent();
            int whileIterations2 = 0;
            int readerCount2 = ReaderCount;
            // FormSize has no element members, so every child node, whether element or text, is
            // reported through UnknownNode and skipped.
            while (Reader.NodeType != System.Xml.XmlNodeType.EndElement && Reader.NodeType != System.Xml.XmlNodeType.None) {
                if (Reader.NodeType == System.Xml.XmlNodeType.Element) {
                    UnknownNode((object)o, @"");
                }
                else {
                    UnknownNode((object)o, @"");
                }
                Reader.MoveToContent();
                CheckReaderCount(ref whileIterations2, ref readerCount2);
            }
            // Consumes the closing tag when the element was written with separate start and end
            // tags.
            ReadEndElement();
            return o;
        }

        global::Galrotro.Base.Contracts.Location Read10_Location(bool isNullable, bool checkType) {
            System.Xml.XmlQualifiedName xsiType = checkType ? GetXsiType() : null;
            bool isNull = false;
            if (isNullable) isNull = ReadNull();
            if (checkType) {
                if (xsiType == null || ((object) ((System.Xml.XmlQualifiedName)xsiType).Name == (object)id21_Location && (object) ((System.Xml.XmlQualifiedName)xsiType).Namespace == (object)id2_Item)) {
                }
                else
                    throw CreateUnknownTypeException((System.Xml.XmlQualifiedName)xsiType);
            }
            if (isNull) return null;
            global::Galrotro.Base.Contracts.Location o;
            o = new global::Galrotro.Base.Contracts.Location();
            // The flags cover the Name, X and Y attributes. A Location takes its whole value from
            // attributes on one element.
            bool[] paramsRead = new bool[3];
            while (Reader.MoveToNextAttribute()) {
                // Name reuses id18_Name, the same name-table entry that FormSize matches for its
                // Name attribute.
                if (!paramsRead[0] && ((object) Reader.LocalName == (object)id18_Name && (object) Reader.NamespaceURI == (object)id2_Item)) {
                    o.@Name = Reader.Value;
                    paramsRead[0] = true;
                }
                else if (!paramsRead[1] && ((object) Reader.LocalName == (object)id22_X && (object) Reader.NamespaceURI == (object)id2_Item)) {
                    // X and Y are parsed with XmlConvert.ToInt32, so negative positions such as
                    // X="-1200" are accepted and stored unchanged.
                    o.@X = System.Xml.XmlConvert.ToInt32(Reader.Value);
                    paramsRead[1] = true;
                }
                else if (!paramsRead[2] && ((object) Reader.LocalName == (object)id23_Y && (object) Reader.NamespaceURI == (object)id2_Item)) {
                    o.@Y = System.Xml.XmlConvert.ToInt32(Reader.Value);
                    paramsRead[2] = true;
                }
                else if (!IsXmlnsAttribute(Reader.Name)) {
                    UnknownNode((object)o, @":Name, :X, :Y");
                }
            }
            Reader.MoveToElement();
            // A self-closing Location element, the form that carries only attributes, ends here.
            if (Reader.IsEmptyElement) {
                Reader.Skip();
                return o;
            }
            Reader.ReadStartElement();
            Reader.MoveToContent();
            int whileIterations3 = 0;
            int readerCount3 = ReaderCount;
            // No child content belongs to Location, so any element or text inside it is reported
            // and skipped.
            while (Reader.NodeType != System.Xml.XmlNodeType.EndElement && Reader.NodeType != System.Xml.XmlNodeType.None) {
                if (Reader.NodeType == System.Xml.XmlNodeType.Element) {
                    UnknownNode((object)o, @"");
                }
                else {
                    UnknownNode((object)o, @"");
                }
                Reader.MoveToContent();
                CheckReaderCount(ref whileIterations3, ref readerCount3);
            }
            // Leaves the reader after this Location, so the WindowsSettings loop can pick up the
            // next Windows or Size element.
            ReadEndElement();
            return o;
        }

        global::Galrotro.SmsProfileManager.Timers Read9_Timers(bool isNullable, bool checkType) {
            System.Xml.XmlQualifiedName xsiType = checkType ? GetXsiType() : null;
            bool isNull = false;
            if (isNullable) isNull = ReadNull();
            if (checkType) {
                if (xsiType == null || ((object) ((System.Xml.XmlQualifiedName)xsiType).Name == (object)id24_Timers && (object) ((System.Xml.XmlQualifiedName)xsiType).Namespace == (object)id2_Item)) {
                }
                else
                    throw CreateUnknownTypeException((System.Xml.XmlQualifiedName)xsiType);
            }
            if (isNull) return null;
            global::Galrotro.SmsProfileManager.Timers o;
            o = new global::Galrotro.SmsProfileManager.Timers();
            // There are two flags, one for each timer value, in branch order.
            bool[] paramsRead = new bool[2];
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
            int whileIterations4 = 0;
            int readerCount4 = ReaderCount;
            while (Reader.NodeType != System.Xml.XmlNodeType.EndElement && Reader.NodeType != System.Xml.XmlNodeType.None) {
                if (Reader.NodeType == System.Xml.XmlNodeType.Element) {
                    if (!paramsRead[0] && ((object) Reader.LocalName == (object)id25_WaitUntilNewStateChange && (object) Reader.NamespaceURI == (object)id2_Item)) {
                        {
                            // The integer is stored unchanged. This reader applies no unit
                            // conversion and no lower or upper bound, so a negative wait is
                            // accepted.
                            o.@WaitUntilNewStateChange = System.Xml.XmlConvert.ToInt32(Reader.ReadElementString());
                        }
                        paramsRead[0] = true;
                    }
                    else if (!paramsRead[1] && ((object) Reader.LocalName == (object)id26_WaitUntilSendErrornousSMS && (object) Reader.NamespaceURI == (object)id2_Item)) {
                        {
                            // Parsed the same way. A value like 5.5 throws, because only integers
                            // are accepted.
                            o.@WaitUntilSendErrornousSMS = System.Xml.XmlConvert.ToInt32(Reader.ReadElementString());
                        }
                        paramsRead[1] = true;
                    }
                    else {
                        // A child other than the two timer elements, or a repeat of either, is
                        // skipped as unknown.
                        UnknownNode((object)o, @":WaitUntilNewStateChange, :WaitUntilSendErrornousSMS");
                    }
                }
                else {
                    UnknownNode((object)o, @":WaitUntilNewStateChange, :WaitUntilSendErrornousSMS");
                }
                Reader.MoveToContent();
                CheckReaderCount(ref whileIterations4, ref readerCount4);
            }
            // Consumes the closing TimerSettings tag.
            ReadEndElement();
            return o;
        }

        global::Galrotro.SmsProfileManager.ServiceCenter Read8_ServiceCenter(bool isNullable, bool checkType) {
            System.Xml.XmlQualifiedName xsiType = checkType ? GetXsiType() : null;
            bool isNull = false;
            if (isNullable) isNull = ReadNull();
            if (checkType) {
                if (xsiType == null || ((object) ((System.Xml.XmlQualifiedName)xsiType).Name == (object)id27_ServiceCenter && (object) ((System.Xml.XmlQualifiedName)xsiType).Namespace == (object)id2_Item)) {
                }
                else
                    throw CreateUnknownTypeException((System.Xml.XmlQualifiedName)xsiType);
            }
            if (isNull) return null;
            global::Galrotro.SmsProfileManager.ServiceCenter o;
            o = new global::Galrotro.SmsProfileManager.ServiceCenter();
            // The four flags follow the order RehomedSMSC, HomeOpId, IsCustom, Phone.
            bool[] paramsRead = new bool[4];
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
            int whileIterations5 = 0;
            int readerCount5 = ReaderCount;
            while (Reader.NodeType != System.Xml.XmlNodeType.EndElement && Reader.NodeType != System.Xml.XmlNodeType.None) {
                if (Reader.NodeType == System.Xml.XmlNodeType.Element) {
                    if (!paramsRead[0] && ((object) Reader.LocalName == (object)id28_RehomedSMSC && (object) Reader.NamespaceURI == (object)id2_Item)) {
                        {
                            // ReadElementString returns the element's text as-is. An element that
                            // contains child elements makes it throw instead.
                            o.@RehomedSMSC = Reader.ReadElementString();
                        }
                        paramsRead[0] = true;
                    }
                    else if (!paramsRead[1] && ((object) Reader.LocalName == (object)id29_HomeOpId && (object) Reader.NamespaceURI == (object)id2_Item)) {
                        {
                            o.@HomeOpId = Reader.ReadElementString();
                        }
                        paramsRead[1] = true;
                    }
                    else if (!paramsRead[2] && ((object) Reader.LocalName == (object)id30_IsCustom && (object) Reader.NamespaceURI == (object)id2_Item)) {
                        {
                            // XmlConvert.ToBoolean accepts only true, false, 1 or 0 after trimming
                            // whitespace. True with a capital letter, or yes, throws.
                            o.@IsCustom = System.Xml.XmlConvert.ToBoolean(Reader.ReadElementString());
                        }
                        paramsRead[2] = true;
                    }
                    else if (!paramsRead[3] && ((object) Reader.LocalName == (object)id31_Phone && (object) Reader.NamespaceURI == (object)id2_Item)) {
                        {
                            // Phone is kept as text, so a leading plus sign or leading zeros
                            // survive, which numeric parsing would lose.
                            o.@Phone = Reader.ReadElementString();
                        }
                        paramsRead[3] = true;
                    }
                    else {
                        // Any other child, or a repeated one, is skipped, and the value read first
                        // is kept.
                        UnknownNode((object)o, @":RehomedSMSC, :HomeOpId, :IsCustom, :Phone");
                    }
                }
                else {
                    UnknownNode((object)o, @":RehomedSMSC, :HomeOpId, :IsCustom, :Phone");
                }
                Reader.MoveToContent();
                CheckReaderCount(ref whileIterations5, ref readerCount5);
            }
            // Consumes the closing SmsServiceCenter tag.
            ReadEndElement();
            return o;
        }

        global::Galrotro.SmsProfileManager.Messages Read7_Messages(bool isNullable, bool checkType) {
            System.Xml.XmlQualifiedName xsiType = checkType ? GetXsiType() : null;
            bool isNull = false;
            if (isNullable) isNull = ReadNull();
            if (checkType) {
                if (xsiType == null || ((object) ((System.Xml.XmlQualifiedName)xsiType).Name == (object)id32_Messages && (object) ((System.Xml.XmlQualifiedName)xsiType).Namespace == (object)id2_Item)) {
                }
                else
                    throw CreateUnknownTypeException((System.Xml.XmlQualifiedName)xsiType);
            }
            if (isNull) return null;
            global::Galrotro.SmsProfileManager.Messages o;
            o = new global::Galrotro.SmsProfileManager.Messages();
            // There are seven flags, one per Messages member, indexed in the order of the branches
            // below.
            bool[] paramsRead = new bool[7];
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
            int whileIterations6 = 0;
            int readerCount6 = ReaderCount;
            while (Reader.NodeType != System.Xml.XmlNodeType.EndElement && Reader.NodeType != System.Xml.XmlNodeType.None) {
                if (Reader.NodeType == System.Xml.XmlNodeType.Element) {
                    if (!paramsRead[0] && ((object) Reader.LocalName == (object)id33_RequestStatusReply && (object) Reader.NamespaceURI == (object)id2_Item)) {
                        {
                            // Parsed with XmlConvert.ToBoolean, so 1 and true both set the flag.
                            o.@RequestStatusReply = System.Xml.XmlConvert.ToBoolean(Reader.ReadElementString());
                        }
                        paramsRead[0] = true;
                    }
                    else if (!paramsRead[1] && ((object) Reader.LocalName == (object)id34_UseSameSMSC && (object) Reader.NamespaceURI == (object)id2_Item)) {
                        {
                            o.@UseSameSMSC = System.Xml.XmlConvert.ToBoolean(Reader.ReadElementString());
                        }
                        paramsRead[1] = true;
                    }
                    else if (!paramsRead[2] && ((object) Reader.LocalName == (object)id35_MessageValidity && (object) Reader.NamespaceURI == (object)id2_Item)) {
                        {
                            // MessageValidity is stored as the integer written. This reader does
                            // not check it against any range.
                            o.@MessageValidity = System.Xml.XmlConvert.ToInt32(Reader.ReadElementString());
                        }
                        paramsRead[2] = true;
                    }
                    else if (!paramsRead[3] && ((object) Reader.LocalName == (object)id36_MessageClass && (object) Reader.NamespaceURI == (object)id2_Item)) {
                        {
                            // The raw element text goes to Read6_MessageClass. Because
                            // ReadElementString does not trim, text with surrounding spaces fails
                            // to match any constant and throws.
                            o.@MessageClass = Read6_MessageClass(Reader.ReadElementString());
                        }
                        paramsRead[3] = true;
                    }
                    else if (!paramsRead[4] && ((object) Reader.LocalName == (object)id37_Signature && (object) Reader.NamespaceURI == (object)id2_Item)) {
                        {
                            // Signature is taken verbatim, including any line breaks inside the
                            // element.
                            o.@Signature = Reader.ReadElementString();
                        }
                        paramsRead[4] = true;
                    }
                    else if (!paramsRead[5] && ((object) Reader.LocalName == (object)id38_ReplyTo && (object) Reader.NamespaceURI == (object)id2_Item)) {
                        {
                            // ReplyTo and ReplyToNumber are read independently. The reader does
                            // not require a number when ReplyTo is true.
                            o.@ReplyTo = System.Xml.XmlConvert.ToBoolean(Reader.ReadElementString());
                        }
                        paramsRead[5] = true;
                    }
                    else if (!paramsRead[6] && ((object) Reader.LocalName == (object)id39_ReplyToNumber && (object) Reader.NamespaceURI == (object)id2_Item)) {
                        {
                            // Stored as text, so an absent element leaves the constructor's value
                            // in place.
                            o.@ReplyToNumber = Reader.ReadElementString();
                        }
                        paramsRead[6] = true;
                    }
                    else {
                        // Unknown or repeated children are reported against these seven names and
                        // skipped.
                        UnknownNode((object)o, @":RequestStatusReply, :UseSameSMSC, :MessageValidity, :MessageClass, :Signature, :ReplyTo, :ReplyToNumber");
                    }
                }
                else {
                    UnknownNode((object)o, @":RequestStatusReply, :UseSameSMSC, :MessageValidity, :MessageClass, :Signature, :ReplyTo, :ReplyToNumber");
                }
                Reader.MoveToContent();
                CheckReaderCount(ref whileIterations6, ref readerCount6);
            }
            // Consumes the closing SmsMessages tag.
            ReadEndElement();
            return o;
        }

        /// <summary>
        /// Maps the member names that Write6_MessageClass writes back to their values.
        /// </summary>
        global::Galrotro.Base.Contracts.L0MessageClass Read6_MessageClass(string s) {
            // Matching is exact and case-sensitive. PhoneScreen maps to its constant, while
            // phonescreen falls to the default branch.
            switch (s) {
                case @"Default": return global::Galrotro.Base.Contracts.L0MessageClass.@Default;
                case @"PhoneScreen": return global::Galrotro.Base.Contracts.L0MessageClass.@PhoneScreen;
                case @"PhoneMemory": return global::Galrotro.Base.Contracts.L0MessageClass.@PhoneMemory;
                case @"SimMemory": return global::Galrotro.Base.Contracts.L0MessageClass.@SimMemory;
                // Any other text throws, naming both the value and the enum type, so an unexpected
                // message class stops the whole profile from loading.
                default: throw CreateUnknownConstantException(s, typeof(global::Galrotro.Base.Contracts.L0MessageClass));
            }
        }

        global::Galrotro.SmsProfileManager.Synchronsisation Read5_Synchronsisation(bool isNullable, bool checkType) {
            System.Xml.XmlQualifiedName xsiType = checkType ? GetXsiType() : null;
            bool isNull = false;
            if (isNullable) isNull = ReadNull();
            if (checkType) {
                if (xsiType == null || ((object) ((System.Xml.XmlQualifiedName)xsiType).Name == (object)id40_Synchronsisation && (object) ((System.Xml.XmlQualifiedName)xsiType).Namespace == (object)id2_Item)) {
                }
                else
                    throw CreateUnknownTypeException((System.Xml.XmlQualifiedName)xsiType);
            }
            if (isNull) return null;
            global::Galrotro.SmsProfileManager.Synchronsisation o;
            o = new global::Galrotro.SmsProfileManager.Synchronsisation();
            // The flags follow the order SynchroniseTo, SynchroniseInterval, LastAccessDate,
            // LastSynchronisationDate.
            bool[] paramsRead = new bool[4];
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
            int whileIterations7 = 0;
            int readerCount7 = ReaderCount;
            while (Reader.NodeType != System.Xml.XmlNodeType.EndElement && Reader.NodeType != System.Xml.XmlNodeType.None) {
                if (Reader.NodeType == System.Xml.XmlNodeType.Element) {
                    if (!paramsRead[0] && ((object) Reader.LocalName == (object)id41_SynchroniseTo && (object) Reader.NamespaceURI == (object)id2_Item)) {
                        {
                            // SynchroniseTo accepts only the constant names handled in
                            // Read3_SynchroniseType.
                            o.@SynchroniseTo = Read3_SynchroniseType(Reader.ReadElementString());
                        }
                        paramsRead[0] = true;
                    }
                    else if (!paramsRead[1] && ((object) Reader.LocalName == (object)id42_SynchroniseInterval && (object) Reader.NamespaceURI == (object)id2_Item)) {
                        {
                            // SynchroniseInterval goes through Read4_SynchroniseTimeInterval, so
                            // an interval written in another case or language throws.
                            o.@SynchroniseInterval = Read4_SynchroniseTimeInterval(Reader.ReadElementString());
                        }
                        paramsRead[1] = true;
                    }
                    else if (!paramsRead[2] && ((object) Reader.LocalName == (object)id3_LastAccessDate && (object) Reader.NamespaceURI == (object)id2_Item)) {
                        {
                            // This matches the same LastAccessDate name as the profile's own
                            // element. It applies only while the reader is inside the
                            // synchronisation element, where it fills this object's member and
                            // leaves the profile's untouched.
                            o.@LastAccessDate = ToDateTime(Reader.ReadElementString());
                        }
                        paramsRead[2] = true;
                    }
                    else if (!paramsRead[3] && ((object) Reader.LocalName == (object)id43_LastSynchronisationDate && (object) Reader.NamespaceURI == (object)id2_Item)) {
                        {
                            // Parsed as an XML Schema dateTime, like the other dates.
                            o.@LastSynchronisationDate = ToDateTime(Reader.ReadElementString());
                        }
                        paramsRead[3] = true;
                    }
                    else {
                        // Unexpected or repeated children are reported and skipped, so the first
                        // occurrence of each value wins.
                        UnknownNode((object)o, @":SynchroniseTo, :SynchroniseInterval, :LastAccessDate, :LastSynchronisationDate");
                    }
                }
                else {
                    UnknownNode((object)o, @":SynchroniseTo, :SynchroniseInterval, :LastAccessDate, :LastSynchronisationDate");
                }
                Reader.MoveToContent();
                CheckReaderCount(ref whileIterations7, ref readerCount7);
            }
            // Consumes the closing SmsSynchronsisation tag.
            ReadEndElement();
            return o;
        }

        global::Galrotro.SmsProfileManager.SynchroniseTimeInterval Read4_SynchroniseTimeInterval(string s) {
            // The four names must match exactly. Daily is accepted, while daily or DAILY throws
            // below.
            switch (s) {
                case @"Never": return global::Galrotro.SmsProfileManager.SynchroniseTimeInterval.@Never;
                case @"Daily": return global::Galrotro.SmsProfileManager.SynchroniseTimeInterval.@Daily;
                case @"Weekly": return global::Galrotro.SmsProfileManager.SynchroniseTimeInterval.@Weekly;
                case @"Monthly": return global::Galrotro.SmsProfileManager.SynchroniseTimeInterval.@Monthly;
                // Unrecognised text throws rather than falling back to Never.
                default: throw CreateUnknownConstantException(s, typeof(global::Galrotro.SmsProfileManager.SynchroniseTimeInterval));
            }
        }

        global::Galrotro.SmsProfileManager.SynchroniseType Read3_SynchroniseType(string s) {
            // Only None and SimCard are recognised. Every other value, regardless of case, throws.
            switch (s) {
                case @"None": return global::Galrotro.SmsProfileManager.SynchroniseType.@None;
                case @"SimCard": return global::Galrotro.SmsProfileManager.SynchroniseType.@SimCard;
                // The exception names the rejected text and the SynchroniseType enum.
                default: throw CreateUnknownConstantException(s, typeof(global::Galrotro.SmsProfileManager.SynchroniseType));
            }
        }

        global::Galrotro.SmsProfileManager.Inbox Read2_Inbox(bool isNullable, bool checkType) {
            System.Xml.XmlQualifiedName xsiType = checkType ? GetXsiType() : null;
            bool isNull = false;
            if (isNullable) isNull = ReadNull();
            if (checkType) {
                if (xsiType == null || ((object) ((System.Xml.XmlQualifiedName)xsiType).Name == (object)id44_Inbox && (object) ((System.Xml.XmlQualifiedName)xsiType).Namespace == (object)id2_Item)) {
                }
                else
                    throw CreateUnknownTypeException((System.Xml.XmlQualifiedName)xsiType);
            }
            if (isNull) return null;
            global::Galrotro.SmsProfileManager.Inbox o;
            o = new global::Galrotro.SmsProfileManager.Inbox();
            // The three flags follow the order AutoForwardPhone, LeaveCopyOnSIM, AutoForward.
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
                    if (!paramsRead[0] && ((object) Reader.LocalName == (object)id45_AutoForwardPhone && (object) Reader.NamespaceURI == (object)id2_Item)) {
                        {
                            // The forwarding number is taken as text. It is read whether or not
                            // AutoForward is true, and regardless of which element comes first.
                            o.@AutoForwardPhone = Reader.ReadElementString();
                        }
                        paramsRead[0] = true;
                    }
                    else if (!paramsRead[1] && ((object) Reader.LocalName == (object)id46_LeaveCopyOnSIM && (object) Reader.NamespaceURI == (object)id2_Item)) {
                        {
                            // Parsed with XmlConvert.ToBoolean, so only true, false, 1 or 0 are
                            // accepted.
                            o.@LeaveCopyOnSIM = System.Xml.XmlConvert.ToBoolean(Reader.ReadElementString());
                        }
                        paramsRead[1] = true;
                    }
                    else if (!paramsRead[2] && ((object) Reader.LocalName == (object)id47_AutoForward && (object) Reader.NamespaceURI == (object)id2_Item)) {
                        {
                            // AutoForward is independent of AutoForwardPhone here, and no
                            // cross-check between the two is made while reading.
                            o.@AutoForward = System.Xml.XmlConvert.ToBoolean(Reader.ReadElementString());
                        }
                        paramsRead[2] = true;
                    }
                    else {
                        // Other children, or repeats of these three, are reported as unknown and
                        // skipped.
                        UnknownNode((object)o, @":AutoForwardPhone, :LeaveCopyOnSIM, :AutoForward");
                    }
                }
                else {
                    UnknownNode((object)o, @":AutoForwardPhone, :LeaveCopyOnSIM, :AutoForward");
                }
                Reader.MoveToContent();
                CheckReaderCount(ref whileIterations8, ref readerCount8);
            }
            // Consumes the closing SmsInbox tag, returning control to the profile loop.
            ReadEndElement();
            return o;
        }

        /// <summary>
        /// No type callbacks are registered, because every type is read directly by the methods
        /// above.
        /// </summary>
        protected override void InitCallbacks() {
        }

        /// <summary>
        /// Each id field holds the name-table instance of one element, attribute or type name,
        /// assigned in InitIDs. They are compared by reference, so each must only ever hold a
        /// string obtained from Reader.NameTable.
        /// </summary>
        string id1_SmsProfile;
        /// <summary>
        /// id2_Item is the namespace that every element, attribute and xsi:type checked here must
        /// carry. It is compared by reference like the names.
        /// </summary>
        string id2_Item;
        string id3_LastAccessDate;
        string id4_LastCompactDate;
        string id5_SmsInbox;
        string id6_SmsSynchronsisation;
        string id7_SmsMessages;
        string id8_SmsServiceCenter;
        string id9_TimerSettings;
        string id10_WindowsLocs;
        string id11_WindowsSettings;
        string id12_Windows;
        string id13_Size;
        string id14_PrimaryScreenHeight;
        string id15_PrimaryScreenWidth;
        string id16_NumberOfScreens;
        string id17_FormSize;
        /// <summary>
        /// id18_Name serves both FormSize and Location, since both use a Name attribute.
        /// </summary>
        string id18_Name;
        string id19_Width;
        string id20_Height;
        string id21_Location;
        string id22_X;
        string id23_Y;
        string id24_Timers;
        string id25_WaitUntilNewStateChange;
        string id26_WaitUntilSendErrornousSMS;
        string id27_ServiceCenter;
        string id28_RehomedSMSC;
        string id29_HomeOpId;
        string id30_IsCustom;
        string id31_Phone;
        string id32_Messages;
        string id33_RequestStatusReply;
        string id34_UseSameSMSC;
        string id35_MessageValidity;
        string id36_MessageClass;
        string id37_Signature;
        string id38_ReplyTo;
        string id39_ReplyToNumber;
        string id40_Synchronsisation;
        string id41_SynchroniseTo;
        string id42_SynchroniseInterval;
        string id43_LastSynchronisationDate;
        string id44_Inbox;
        string id45_AutoForwardPhone;
        string id46_LeaveCopyOnSIM;
        string id47_AutoForward;

        /// <summary>
        /// Adds every element and attribute name to the reader's name table, so that the Read
        /// methods can compare names by reference.
        /// </summary>
        protected override void InitIDs() {
            // NameTable.Add returns the table's single instance for a given text. That shared
            // instance is what lets the reference comparisons in the Read methods succeed for the
            // names the reader returns.
            id1_SmsProfile = Reader.NameTable.Add(@"SmsProfile");
            id2_Item = Reader.NameTable.Add(@"");
            id3_LastAccessDate = Reader.NameTable.Add(@"LastAccessDate");
            id4_LastCompactDate = Reader.NameTable.Add(@"LastCompactDate");
            id5_SmsInbox = Reader.NameTable.Add(@"SmsInbox");
            id6_SmsSynchronsisation = Reader.NameTable.Add(@"SmsSynchronsisation");
            id7_SmsMessages = Reader.NameTable.Add(@"SmsMessages");
            id8_SmsServiceCenter = Reader.NameTable.Add(@"SmsServiceCenter");
            id9_TimerSettings = Reader.NameTable.Add(@"TimerSettings");
            id10_WindowsLocs = Reader.NameTable.Add(@"WindowsLocs");
            id11_WindowsSettings = Reader.NameTable.Add(@"WindowsSettings");
            id12_Windows = Reader.NameTable.Add(@"Windows");
            id13_Size = Reader.NameTable.Add(@"Size");
            id14_PrimaryScreenHeight = Reader.NameTable.Add(@"PrimaryScreenHeight");
            id15_PrimaryScreenWidth = Reader.NameTable.Add(@"PrimaryScreenWidth");
            id16_NumberOfScreens = Reader.NameTable.Add(@"NumberOfScreens");
            id17_FormSize = Reader.NameTable.Add(@"FormSize");
            id18_Name = Reader.NameTable.Add(@"Name");
            id19_Width = Reader.NameTable.Add(@"Width");
            id20_Height = Reader.NameTable.Add(@"Height");
            id21_Location = Reader.NameTable.Add(@"Location");
            id22_X = Reader.NameTable.Add(@"X");
            id23_Y = Reader.NameTable.Add(@"Y");
            id24_Timers = Reader.NameTable.Add(@"Timers");
            id25_WaitUntilNewStateChange = Reader.NameTable.Add(@"WaitUntilNewStateChange");
            id26_WaitUntilSendErrornousSMS = Reader.NameTable.Add(@"WaitUntilSendErrornousSMS");
            id27_ServiceCenter = Reader.NameTable.Add(@"ServiceCenter");
            id28_RehomedSMSC = Reader.NameTable.Add(@"RehomedSMSC");
            id29_HomeOpId = Reader.NameTable.Add(@"HomeOpId");
            id30_IsCustom = Reader.NameTable.Add(@"IsCustom");
            id31_Phone = Reader.NameTable.Add(@"Phone");
            id32_Messages = Reader.NameTable.Add(@"Messages");
            id33_RequestStatusReply = Reader.NameTable.Add(@"RequestStatusReply");
            id34_UseSameSMSC = Reader.NameTable.Add(@"UseSameSMSC");
            id35_MessageValidity = Reader.NameTable.Add(@"MessageValidity");
            id36_MessageClass = Reader.NameTable.Add(@"MessageClass");
            id37_Signature = Reader.NameTable.Add(@"Signature");
            id38_ReplyTo = Reader.NameTable.Add(@"ReplyTo");
            id39_ReplyToNumber = Reader.NameTable.Add(@"ReplyToNumber");
            // This is the type name checked against xsi:type in Read5_Synchronsisation. It is
            // separate from the element name in id6_SmsSynchronsisation.
            id40_Synchronsisation = Reader.NameTable.Add(@"Synchronsisation");
            id41_SynchroniseTo = Reader.NameTable.Add(@"SynchroniseTo");
            id42_SynchroniseInterval = Reader.NameTable.Add(@"SynchroniseInterval");
            id43_LastSynchronisationDate = Reader.NameTable.Add(@"LastSynchronisationDate");
            id44_Inbox = Reader.NameTable.Add(@"Inbox");
            id45_AutoForwardPhone = Reader.NameTable.Add(@"AutoForwardPhone");
            id46_LeaveCopyOnSIM = Reader.NameTable.Add(@"LeaveCopyOnSIM");
            id47_AutoForward = Reader.NameTable.Add(@"AutoForward");
        }
    }
}
