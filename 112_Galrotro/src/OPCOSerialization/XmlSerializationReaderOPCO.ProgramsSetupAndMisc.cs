/*
 * Turns XML elements into program entries, generic key/value properties, localisations, setup, TCP
 * and miscellaneous settings objects, and turns attribute or element text into enum values. Each
 * object reader takes the same path: an optional xsi:type check, an optional nil check,
 * construction, a pass over the attributes, a shortcut for self-closing elements, then a loop over
 * child elements that ends by consuming the closing tag. All of them share the base class's Reader
 * cursor. Each expects the reader to sit on its start tag and leaves it just past its end, so
 * nested readers can be called in the middle of a parent's loop.
 */
using System;
using System.Xml.Serialization;
using System.Xml;
using System.Collections;
using System.Xml.Schema;
using System.Collections.Generic;
using Galrotro.OPCOSerialization;


namespace Galrotro.OPCOSerialization
{
    public partial class XmlSerializationReaderOPCO : XmlSerializationReader
    {
        /// <summary>
        /// Builds a QualaliaProgram from the element under the reader. Short scalar settings come
        /// from attributes, while texts and nested objects come from child elements. A single bool
        /// array, paramsRead, gives each member a fixed slot. Once a member has been read, a later
        /// child element of the same name fails its slot check and goes to UnknownNode, so the
        /// first occurrence wins. On return the reader is past the closing tag, or past the element
        /// itself if it was self-closing.
        /// </summary>
        private global::Galrotro.Data.QualaliaProgram Read61_QualaliaProgram(bool isNullable, bool checkType)
        {
            // xsi:type is read only when checkType is true. Each call made from this file passes
            // checkType true and isNullable false, so the ReadNull step does not run for those
            // calls.
            System.Xml.XmlQualifiedName xsiType = checkType ? GetXsiType() : null;
            bool isNull = false;
            if (isNullable) isNull = ReadNull();
            if (checkType)
            {
                // Accepts either no xsi:type or exactly the expected type name in the shared
                // namespace. Any other name throws. The (object) casts make these reference
                // comparisons: they match only when both sides are the same string instance, not
                // merely equal text.
                if (xsiType == null || ((object)(xsiType.Name) == (object)id207_QualaliaProgram && (object)(xsiType.Namespace) == (object)id2_Item))
                {
                }
                else
                    throw CreateUnknownTypeException(xsiType);
            }
            // The nil check comes after the type check, so an element with nil set but a
            // mismatched xsi:type still throws instead of returning null.
            if (isNull) return null;
            global::Galrotro.Data.QualaliaProgram o;
            o = new global::Galrotro.Data.QualaliaProgram();
            // There are 19 slots, indexes 0 to 18. Attributes use 0, 3–7, 10–13 and 15; elements
            // use 1, 2, 8, 9, 14 and 16–18. An attribute and an element therefore never share a
            // slot.
            bool[] paramsRead = new bool[19];
            // MoveToNextAttribute visits the attributes in document order and returns false when
            // none are left. When it does, the reader is still positioned on the last attribute.
            while (Reader.MoveToNextAttribute())
            {
                if (!paramsRead[0] && ((object)(Reader.LocalName) == (object)id58_Name && (object)(Reader.NamespaceURI) == (object)id2_Item))
                {
                    o.@Name = Reader.Value;
                    paramsRead[0] = true;
                }
                else if (!paramsRead[3] && ((object)(Reader.LocalName) == (object)id208_Reminder && (object)(Reader.NamespaceURI) == (object)id2_Item))
                {
                    // The text is converted by Read58_Reminder, which throws for anything other
                    // than its three exact names.
                    o.@ConnectivityReminder = Read58_Reminder(Reader.Value);
                    paramsRead[3] = true;
                }
                else if (!paramsRead[4] && ((object)(Reader.LocalName) == (object)id209_Mode && (object)(Reader.NamespaceURI) == (object)id2_Item))
                {
                    // The text is converted by Read59_StartModus, which does not throw. For
                    // example, Mode="Sometimes" quietly becomes Never.
                    o.@Mode = Read59_StartModus(Reader.Value);
                    paramsRead[4] = true;
                }
                else if (!paramsRead[5] && ((object)(Reader.LocalName) == (object)id73_Type && (object)(Reader.NamespaceURI) == (object)id2_Item))
                {
                    // Read60_ApplicationType throws on an unrecognised name, and that aborts the
                    // whole read of this object.
                    o.@ProgramType = Read60_ApplicationType(Reader.Value);
                    paramsRead[5] = true;
                }
                else if (!paramsRead[6] && ((object)(Reader.LocalName) == (object)id210_Minimize && (object)(Reader.NamespaceURI) == (object)id2_Item))
                {
                    // XmlConvert.ToBoolean accepts only true, false, 1 and 0, with surrounding
                    // whitespace allowed. Values such as "True" or "yes" throw FormatException.
                    o.@Minimize = XmlConvert.ToBoolean(Reader.Value);
                    paramsRead[6] = true;
                }
                else if (!paramsRead[7] && ((object)(Reader.LocalName) == (object)id211_InToolbar && (object)(Reader.NamespaceURI) == (object)id2_Item))
                {
                    o.@InToolbar = XmlConvert.ToBoolean(Reader.Value);
                    paramsRead[7] = true;
                }
                else if (!paramsRead[10] && ((object)(Reader.LocalName) == (object)id212_Once && (object)(Reader.NamespaceURI) == (object)id2_Item))
                {
                    o.@StartOnlyOnce = XmlConvert.ToBoolean(Reader.Value);
                    paramsRead[10] = true;
                }
                else if (!paramsRead[11] && ((object)(Reader.LocalName) == (object)id213_I && (object)(Reader.NamespaceURI) == (object)id2_Item))
                {
                    o.@Index = XmlConvert.ToInt32(Reader.Value);
                    paramsRead[11] = true;
                }
                else if (!paramsRead[12] && ((object)(Reader.LocalName) == (object)id214_Editable && (object)(Reader.NamespaceURI) == (object)id2_Item))
                {
                    o.@Editable = XmlConvert.ToBoolean(Reader.Value);
                    paramsRead[12] = true;
                }
                else if (!paramsRead[13] && ((object)(Reader.LocalName) == (object)id215_Removeable && (object)(Reader.NamespaceURI) == (object)id2_Item))
                {
                    o.@Removeable = XmlConvert.ToBoolean(Reader.Value);
                    paramsRead[13] = true;
                }
                else if (!paramsRead[15] && ((object)(Reader.LocalName) == (object)id216_IsOPCO && (object)(Reader.NamespaceURI) == (object)id2_Item))
                {
                    o.@IsOPCO = XmlConvert.ToBoolean(Reader.Value);
                    paramsRead[15] = true;
                }
                else if (!IsXmlnsAttribute(Reader.Name))
                {
                    UnknownNode(o, ":Name, :Reminder, :Mode, :Type, :Minimize, :InToolbar, :Once, :I, :Editable, :Removeable, :IsOPCO");
                }
            }
            // Moves back from the last attribute to the element node. IsEmptyElement and
            // ReadStartElement only give the right answer when the reader is on the element
            // itself.
            Reader.MoveToElement();
            // For a self-closing element such as <QualaliaProgram Name="x"/>, Skip steps past it
            // and the object returns holding only attribute values. Members that come from child
            // elements keep their constructor values.
            if (Reader.IsEmptyElement)
            {
                Reader.Skip();
                return o;
            }
            // ReadStartElement consumes the start tag. MoveToContent then skips whitespace,
            // comments and processing instructions, so the loop first sees a child element, text,
            // or the closing tag.
            Reader.ReadStartElement();
            Reader.MoveToContent();
            // These counters feed CheckReaderCount, which lets the base class detect a pass
            // through the loop that did not move the reader forward.
            int whileIterations13 = 0;
            int readerCount13 = ReaderCount;
            // The loop stops at this element's closing tag. Testing for None as well ends it at
            // end of input instead of looping forever.
            while (Reader.NodeType != System.Xml.XmlNodeType.EndElement && Reader.NodeType != System.Xml.XmlNodeType.None)
            {
                if (Reader.NodeType == System.Xml.XmlNodeType.Element)
                {
                    // Child elements can appear in any order, because each one is matched by name
                    // rather than position. If Path appears twice, the second copy finds slot 1
                    // already set, falls through to UnknownNode, and the first value is kept.
                    if (!paramsRead[1] && ((object)(Reader.LocalName) == (object)id62_Path && (object)(Reader.NamespaceURI) == (object)id2_Item))
                    {
                        // ReadElementString returns the element's text and moves past its end tag.
                        // It throws if the element contains child elements.
                        o.@Path = Reader.ReadElementString();
                        paramsRead[1] = true;
                    }
                    else if (!paramsRead[2] && ((object)(Reader.LocalName) == (object)id63_Param && (object)(Reader.NamespaceURI) == (object)id2_Item))
                    {
                        o.@Param = Reader.ReadElementString();
                        paramsRead[2] = true;
                    }
                    else if (!paramsRead[8] && ((object)(Reader.LocalName) == (object)id56_Text && (object)(Reader.NamespaceURI) == (object)id2_Item))
                    {
                        o.@Text = Reader.ReadElementString();
                        paramsRead[8] = true;
                    }
                    else if (!paramsRead[9] && ((object)(Reader.LocalName) == (object)id217_Tooltip && (object)(Reader.NamespaceURI) == (object)id2_Item))
                    {
                        o.@Tooltip = Reader.ReadElementString();
                        paramsRead[9] = true;
                    }
                    else if (!paramsRead[14] && ((object)(Reader.LocalName) == (object)id218_Image && (object)(Reader.NamespaceURI) == (object)id2_Item))
                    {
                        o.@Image = Reader.ReadElementString();
                        paramsRead[14] = true;
                    }
                    else if (!paramsRead[16] && ((object)(Reader.LocalName) == (object)id219_Locs && (object)(Reader.NamespaceURI) == (object)id2_Item))
                    {
                        // The nested reader takes over the cursor and returns with the reader
                        // already past the closing Locs tag. This loop then simply continues from
                        // there.
                        o.@Locs = Read6_Localisations(false, true);
                        paramsRead[16] = true;
                    }
                    else if (!paramsRead[17] && ((object)(Reader.LocalName) == (object)id46_Plugin && (object)(Reader.NamespaceURI) == (object)id2_Item))
                    {
                        o.@Plugin = Read35_QualaliaPlugin(false, true);
                        paramsRead[17] = true;
                    }
                    else if (!paramsRead[18] && ((object)(Reader.LocalName) == (object)id220_NotExist && (object)(Reader.NamespaceURI) == (object)id2_Item))
                    {
                        // The element listed as NotExist is read by the generic key/value reader,
                        // Read4_GenericProperties, defined below.
                        o.@NotExist = Read4_GenericProperties(false, true);
                        paramsRead[18] = true;
                    }
                    else
                    {
                        UnknownNode(o, ":Path, :Param, :Text, :Tooltip, :Image, :Locs, :Plugin, :NotExist");
                    }
                }
                else
                {
                    // Text or CDATA placed directly inside the program element is not a member
                    // either. It also goes to UnknownNode, which handles the node and moves the
                    // reader past it.
                    UnknownNode(o, ":Path, :Param, :Text, :Tooltip, :Image, :Locs, :Plugin, :NotExist");
                }
                // Skips non-content nodes so the while condition tests the next child element or
                // the closing tag.
                Reader.MoveToContent();
                CheckReaderCount(ref whileIterations13, ref readerCount13);
            }
            // This is the base class's ReadEndElement. It consumes the closing tag so the caller's
            // loop continues at the next sibling.
            ReadEndElement();
            return o;
        }

        /// <summary>
        /// Reads a GenericProperties element: an optional Default attribute plus any number of Prop
        /// children. Each Prop is parsed by Read3_GenericProperty and appended in document order.
        /// Prop has no paramsRead guard, so repeated Prop elements are all kept; three Prop
        /// children give a list of three.
        /// </summary>
        private global::Galrotro.Data.GenericProperties Read4_GenericProperties(bool isNullable, bool checkType)
        {
            System.Xml.XmlQualifiedName xsiType = checkType ? GetXsiType() : null;
            bool isNull = false;
            if (isNullable) isNull = ReadNull();
            if (checkType)
            {
                if (xsiType == null || ((object)(xsiType.Name) == (object)id221_GenericProperties && (object)(xsiType.Namespace) == (object)id2_Item))
                {
                }
                else
                    throw CreateUnknownTypeException(xsiType);
            }
            if (isNull) return null;
            global::Galrotro.Data.GenericProperties o;
            o = new global::Galrotro.Data.GenericProperties();
            // The list is prepared before the empty-element shortcut. This means even
            // <GenericProperties/> returns with Props set to an empty list rather than null. A
            // list already supplied by the constructor is reused.
            if (((object)o.@Props == null))
            {
                o.@Props = new System.Collections.Generic.List<Galrotro.Data.GenericProperty>();
            }
            // The cast requires Props to hold a List<GenericProperty>. Any other IList
            // implementation would throw InvalidCastException at this point.
            System.Collections.Generic.List<Galrotro.Data.GenericProperty> propList = (System.Collections.Generic.List<Galrotro.Data.GenericProperty>)o.@Props;
            bool[] paramsRead = new bool[2];
            while (Reader.MoveToNextAttribute())
            {
                if (!paramsRead[0] && ((object)(Reader.LocalName) == (object)id222_Default && (object)(Reader.NamespaceURI) == (object)id2_Item))
                {
                    // Default is stored as raw text with no conversion.
                    o.@Default = Reader.Value;
                    paramsRead[0] = true;
                }
                else if (!IsXmlnsAttribute(Reader.Name))
                {
                    UnknownNode(o, ":Default");
                }
            }
            Reader.MoveToElement();
            if (Reader.IsEmptyElement)
            {
                Reader.Skip();
                return o;
            }
            Reader.ReadStartElement();
            Reader.MoveToContent();
            int whileIterations14 = 0;
            int readerCount14 = ReaderCount;
            while (Reader.NodeType != System.Xml.XmlNodeType.EndElement && Reader.NodeType != System.Xml.XmlNodeType.None)
            {
                if (Reader.NodeType == System.Xml.XmlNodeType.Element)
                {
                    // Every Prop child becomes one list entry, in the order it appears.
                    if (((object)(Reader.LocalName) == (object)id223_Prop && (object)(Reader.NamespaceURI) == (object)id2_Item))
                    {
                        if (((object)propList == null))
                        {
                            Reader.Skip();
                        }
                        else
                            propList.Add(Read3_GenericProperty(false, true));
                    }
                    else
                    {
                        // Child elements with other names go to UnknownNode, which moves past
                        // them, and the loop keeps collecting later Prop entries.
                        UnknownNode(o, ":Prop");
                    }
                }
                else
                {
                    UnknownNode(o, ":Prop");
                }
                Reader.MoveToContent();
                CheckReaderCount(ref whileIterations14, ref readerCount14);
            }
            ReadEndElement();
            return o;
        }

        /// <summary>
        /// Reads one key/value pair entirely from its Key and Val attributes, both stored as text.
        /// If an attribute is missing, that property keeps its constructor value. The element has
        /// no modelled content.
        /// </summary>
        private global::Galrotro.Data.GenericProperty Read3_GenericProperty(bool isNullable, bool checkType)
        {
            System.Xml.XmlQualifiedName xsiType = checkType ? GetXsiType() : null;
            bool isNull = false;
            if (isNullable) isNull = ReadNull();
            if (checkType)
            {
                if (xsiType == null || ((object)(xsiType.Name) == (object)id224_GenericProperty && (object)(xsiType.Namespace) == (object)id2_Item))
                {
                }
                else
                    throw CreateUnknownTypeException(xsiType);
            }
            if (isNull) return null;
            global::Galrotro.Data.GenericProperty o;
            o = new global::Galrotro.Data.GenericProperty();
            bool[] paramsRead = new bool[2];
            while (Reader.MoveToNextAttribute())
            {
                if (!paramsRead[0] && ((object)(Reader.LocalName) == (object)id225_Key && (object)(Reader.NamespaceURI) == (object)id2_Item))
                {
                    o.@Key = Reader.Value;
                    paramsRead[0] = true;
                }
                else if (!paramsRead[1] && ((object)(Reader.LocalName) == (object)id226_Val && (object)(Reader.NamespaceURI) == (object)id2_Item))
                {
                    o.@Val = Reader.Value;
                    paramsRead[1] = true;
                }
                else if (!IsXmlnsAttribute(Reader.Name))
                {
                    UnknownNode(o, ":Key, :Val");
                }
            }
            // The usual form is a self-closing element such as <Prop Key="a" Val="b"/>, which
            // returns here after Skip.
            Reader.MoveToElement();
            if (Reader.IsEmptyElement)
            {
                Reader.Skip();
                return o;
            }
            Reader.ReadStartElement();
            Reader.MoveToContent();
            int whileIterations15 = 0;
            int readerCount15 = ReaderCount;
            // Since no child is expected, every node inside the element goes to UnknownNode with
            // an empty expected-name list. For example, <Prop Key="a">x</Prop> keeps Key as "a"
            // and passes the text x to UnknownNode.
            while (Reader.NodeType != System.Xml.XmlNodeType.EndElement && Reader.NodeType != System.Xml.XmlNodeType.None)
            {
                if (Reader.NodeType == System.Xml.XmlNodeType.Element)
                {
                    UnknownNode(o, "");
                }
                else
                {
                    UnknownNode(o, "");
                }
                Reader.MoveToContent();
                CheckReaderCount(ref whileIterations15, ref readerCount15);
            }
            ReadEndElement();
            return o;
        }

        /// <summary>
        /// Reads a Localisations container whose only content is a list of Loc children, each
        /// parsed by Read5_Localisation. The element defines no attributes of its own.
        /// </summary>
        private global::Galrotro.Data.Localisations Read6_Localisations(bool isNullable, bool checkType)
        {
            System.Xml.XmlQualifiedName xsiType = checkType ? GetXsiType() : null;
            bool isNull = false;
            if (isNullable) isNull = ReadNull();
            if (checkType)
            {
                if (xsiType == null || ((object)(xsiType.Name) == (object)id227_Localisations && (object)(xsiType.Namespace) == (object)id2_Item))
                {
                }
                else
                    throw CreateUnknownTypeException(xsiType);
            }
            if (isNull) return null;
            global::Galrotro.Data.Localisations o;
            o = new global::Galrotro.Data.Localisations();
            // As with GenericProperties, the list exists even when the element is self-closing, so
            // LocList is not null after reading.
            if (((object)o.@LocList == null))
            {
                o.@LocList = new System.Collections.Generic.List<Galrotro.Data.Localisation>();
            }
            System.Collections.Generic.List<Galrotro.Data.Localisation> locList = (System.Collections.Generic.List<Galrotro.Data.Localisation>)o.@LocList;
            // No attributes are defined here, so every non-xmlns attribute goes to UnknownNode
            // without an expected-name list.
            while (Reader.MoveToNextAttribute())
            {
                if (!IsXmlnsAttribute(Reader.Name))
                {
                    UnknownNode(o);
                }
            }
            Reader.MoveToElement();
            if (Reader.IsEmptyElement)
            {
                Reader.Skip();
                return o;
            }
            Reader.ReadStartElement();
            Reader.MoveToContent();
            int whileIterations16 = 0;
            int readerCount16 = ReaderCount;
            while (Reader.NodeType != System.Xml.XmlNodeType.EndElement && Reader.NodeType != System.Xml.XmlNodeType.None)
            {
                if (Reader.NodeType == System.Xml.XmlNodeType.Element)
                {
                    // Each Loc is appended in document order, and entries with the same Lang and
                    // Id are not merged. For example, two Loc entries with identical attributes
                    // give two list items.
                    if (((object)(Reader.LocalName) == (object)id228_Loc && (object)(Reader.NamespaceURI) == (object)id2_Item))
                    {
                        if (((object)locList == null))
                        {
                            Reader.Skip();
                        }
                        else
                            locList.Add(Read5_Localisation(false, true));
                    }
                    else
                    {
                        UnknownNode(o, ":Loc");
                    }
                }
                else
                {
                    UnknownNode(o, ":Loc");
                }
                Reader.MoveToContent();
                CheckReaderCount(ref whileIterations16, ref readerCount16);
            }
            ReadEndElement();
            return o;
        }

        /// <summary>
        /// Reads one localisation entirely from its Lang, Id and Text attributes, stored in
        /// Language, Id and Text. Any content inside the element goes to UnknownNode, the same way
        /// as in Read3_GenericProperty.
        /// </summary>
        private global::Galrotro.Data.Localisation Read5_Localisation(bool isNullable, bool checkType)
        {
            System.Xml.XmlQualifiedName xsiType = checkType ? GetXsiType() : null;
            bool isNull = false;
            if (isNullable) isNull = ReadNull();
            if (checkType)
            {
                if (xsiType == null || ((object)(xsiType.Name) == (object)id229_Localisation && (object)(xsiType.Namespace) == (object)id2_Item))
                {
                }
                else
                    throw CreateUnknownTypeException(xsiType);
            }
            if (isNull) return null;
            global::Galrotro.Data.Localisation o;
            o = new global::Galrotro.Data.Localisation();
            bool[] paramsRead = new bool[3];
            while (Reader.MoveToNextAttribute())
            {
                if (!paramsRead[0] && ((object)(Reader.LocalName) == (object)id230_Lang && (object)(Reader.NamespaceURI) == (object)id2_Item))
                {
                    o.@Language = Reader.Value;
                    paramsRead[0] = true;
                }
                else if (!paramsRead[1] && ((object)(Reader.LocalName) == (object)id231_Id && (object)(Reader.NamespaceURI) == (object)id2_Item))
                {
                    o.@Id = Reader.Value;
                    paramsRead[1] = true;
                }
                else if (!paramsRead[2] && ((object)(Reader.LocalName) == (object)id56_Text && (object)(Reader.NamespaceURI) == (object)id2_Item))
                {
                    o.@Text = Reader.Value;
                    paramsRead[2] = true;
                }
                else if (!IsXmlnsAttribute(Reader.Name))
                {
                    UnknownNode(o, ":Lang, :Id, :Text");
                }
            }
            Reader.MoveToElement();
            if (Reader.IsEmptyElement)
            {
                Reader.Skip();
                return o;
            }
            Reader.ReadStartElement();
            Reader.MoveToContent();
            int whileIterations17 = 0;
            int readerCount17 = ReaderCount;
            // Loc carries its data in attributes only, so any nested node here goes to
            // UnknownNode.
            while (Reader.NodeType != System.Xml.XmlNodeType.EndElement && Reader.NodeType != System.Xml.XmlNodeType.None)
            {
                if (Reader.NodeType == System.Xml.XmlNodeType.Element)
                {
                    UnknownNode(o, "");
                }
                else
                {
                    UnknownNode(o, "");
                }
                Reader.MoveToContent();
                CheckReaderCount(ref whileIterations17, ref readerCount17);
            }
            ReadEndElement();
            return o;
        }

        /// <summary>
        /// Maps the text to ApplicationType by an exact, case-sensitive match against seven names.
        /// For example, "VpnClient" gives VpnClient, while "vpnclient" or "Vpn" throws through
        /// CreateUnknownConstantException.
        /// </summary>
        private global::Galrotro.Data.ApplicationType Read60_ApplicationType(string s)
        {
            switch (s)
            {
                case @"Unknown":
                    return global::Galrotro.Data.ApplicationType.Unknown;
                case @"SmsApplication":
                    return global::Galrotro.Data.ApplicationType.SmsApplication;
                case @"VpnClient":
                    return global::Galrotro.Data.ApplicationType.VpnClient;
                case @"WlanClient":
                    return global::Galrotro.Data.ApplicationType.WlanClient;
                case @"VoiceClient":
                    return global::Galrotro.Data.ApplicationType.VoiceClient;
                case @"Prepay":
                    return global::Galrotro.Data.ApplicationType.Prepay;
                case @"Contract":
                    return global::Galrotro.Data.ApplicationType.Contract;
                default:
                    throw CreateUnknownConstantException(s, typeof(global::Galrotro.Data.ApplicationType));
            }
        }

        /// <summary>
        /// Uses the same exact match, but its default arm returns Never instead of throwing. A
        /// misspelt value such as "OnConnect" therefore reads the same as an explicit "Never", and
        /// the difference cannot be seen afterwards.
        /// </summary>
        private global::Galrotro.Data.StartModus Read59_StartModus(string s)
        {
            switch (s)
            {
                case @"Never":
                    return global::Galrotro.Data.StartModus.Never;
                case @"Manual":
                    return global::Galrotro.Data.StartModus.Manual;
                case @"BeforeConnect":
                    return global::Galrotro.Data.StartModus.BeforeConnect;
                case @"OnConnected":
                    return global::Galrotro.Data.StartModus.OnConnected;
                case @"BeforeDisconnect":
                    return global::Galrotro.Data.StartModus.BeforeDisconnect;
                case @"OnDisconnected":
                    return global::Galrotro.Data.StartModus.OnDisconnected;
                case @"OnStart":
                    return global::Galrotro.Data.StartModus.OnStart;
                case @"OnExit":
                    return global::Galrotro.Data.StartModus.OnExit;
                case @"ManualPluginSync":
                    return global::Galrotro.Data.StartModus.ManualPluginSync;
                case @"ManualPluginAsync":
                    return global::Galrotro.Data.StartModus.ManualPluginAsync;
                case @"OnMisaliaError":
                    return global::Galrotro.Data.StartModus.OnMisaliaError;
                default:
                    return global::Galrotro.Data.StartModus.Never;
            }
        }

        /// <summary>
        /// Accepts only None, Attached and Connected, spelled exactly. Any other text throws, which
        /// ends the read of the enclosing program.
        /// </summary>
        private global::Galrotro.Data.Reminder Read58_Reminder(string s)
        {
            switch (s)
            {
                case @"None":
                    return global::Galrotro.Data.Reminder.None;
                case @"Attached":
                    return global::Galrotro.Data.Reminder.Attached;
                case @"Connected":
                    return global::Galrotro.Data.Reminder.Connected;
                default:
                    throw CreateUnknownConstantException(s, typeof(global::Galrotro.Data.Reminder));
            }
        }

        /// <summary>
        /// Reads SetupSettings from child elements only. Any non-xmlns attribute goes to
        /// UnknownNode. The nine paramsRead slots match the nine elements, so a repeated element
        /// goes to UnknownNode and the first copy is kept. The Ask and ReportingEnabled flags are
        /// parsed as booleans, while the path and shortcut elements are kept as raw text.
        /// </summary>
        private global::Galrotro.Data.OPCO.SetupSettings Read57_SetupSettings(bool isNullable, bool checkType)
        {
            System.Xml.XmlQualifiedName xsiType = checkType ? GetXsiType() : null;
            bool isNull = false;
            if (isNullable) isNull = ReadNull();
            if (checkType)
            {
                if (xsiType == null || ((object)(xsiType.Name) == (object)id232_SetupSettings && (object)(xsiType.Namespace) == (object)id2_Item))
                {
                }
                else
                    throw CreateUnknownTypeException(xsiType);
            }
            if (isNull) return null;
            global::Galrotro.Data.OPCO.SetupSettings o;
            o = new global::Galrotro.Data.OPCO.SetupSettings();
            bool[] paramsRead = new bool[9];
            while (Reader.MoveToNextAttribute())
            {
                if (!IsXmlnsAttribute(Reader.Name))
                {
                    UnknownNode(o);
                }
            }
            Reader.MoveToElement();
            if (Reader.IsEmptyElement)
            {
                Reader.Skip();
                return o;
            }
            Reader.ReadStartElement();
            Reader.MoveToContent();
            int whileIterations18 = 0;
            int readerCount18 = ReaderCount;
            while (Reader.NodeType != System.Xml.XmlNodeType.EndElement && Reader.NodeType != System.Xml.XmlNodeType.None)
            {
                if (Reader.NodeType == System.Xml.XmlNodeType.Element)
                {
                    if (!paramsRead[0] && ((object)(Reader.LocalName) == (object)id233_AskEULA && (object)(Reader.NamespaceURI) == (object)id2_Item))
                    {
                        // The element text is read first and then parsed. For example,
                        // <AskEULA>1</AskEULA> gives true, while <AskEULA>no</AskEULA> throws
                        // FormatException.
                        o.@AskEULA = XmlConvert.ToBoolean(Reader.ReadElementString());
                        paramsRead[0] = true;
                    }
                    else if (!paramsRead[1] && ((object)(Reader.LocalName) == (object)id234_AskReports && (object)(Reader.NamespaceURI) == (object)id2_Item))
                    {
                        o.@AskReports = XmlConvert.ToBoolean(Reader.ReadElementString());
                        paramsRead[1] = true;
                    }
                    else if (!paramsRead[2] && ((object)(Reader.LocalName) == (object)id235_ReportingEnabled && (object)(Reader.NamespaceURI) == (object)id2_Item))
                    {
                        o.@ReportingEnabled = XmlConvert.ToBoolean(Reader.ReadElementString());
                        paramsRead[2] = true;
                    }
                    else if (!paramsRead[3] && ((object)(Reader.LocalName) == (object)id236_AskMarketSegment && (object)(Reader.NamespaceURI) == (object)id2_Item))
                    {
                        o.@AskMarketSegment = XmlConvert.ToBoolean(Reader.ReadElementString());
                        paramsRead[3] = true;
                    }
                    else if (!paramsRead[4] && ((object)(Reader.LocalName) == (object)id237_AskTcpSettings && (object)(Reader.NamespaceURI) == (object)id2_Item))
                    {
                        o.@AskTcpSettings = XmlConvert.ToBoolean(Reader.ReadElementString());
                        paramsRead[4] = true;
                    }
                    else if (!paramsRead[5] && ((object)(Reader.LocalName) == (object)id238_AskInstallationPath && (object)(Reader.NamespaceURI) == (object)id2_Item))
                    {
                        o.@AskInstallationPath = XmlConvert.ToBoolean(Reader.ReadElementString());
                        paramsRead[5] = true;
                    }
                    else if (!paramsRead[6] && ((object)(Reader.LocalName) == (object)id239_InstallationPath && (object)(Reader.NamespaceURI) == (object)id2_Item))
                    {
                        // The installation path is stored exactly as written, with no checking or
                        // normalisation here.
                        o.@InstallationPath = Reader.ReadElementString();
                        paramsRead[6] = true;
                    }
                    else if (!paramsRead[7] && ((object)(Reader.LocalName) == (object)id240_DesktopShortcutForMISALIA && (object)(Reader.NamespaceURI) == (object)id2_Item))
                    {
                        o.@DesktopShortcutForMISALIA = Reader.ReadElementString();
                        paramsRead[7] = true;
                    }
                    else if (!paramsRead[8] && ((object)(Reader.LocalName) == (object)id241_DesktopShortcutForSMS && (object)(Reader.NamespaceURI) == (object)id2_Item))
                    {
                        o.@DesktopShortcutForSMS = Reader.ReadElementString();
                        paramsRead[8] = true;
                    }
                    else
                    {
                        UnknownNode(o, ":AskEULA, :AskReports, :ReportingEnabled, :AskMarketSegment, :AskTcpSettings, :AskInstallationPath, :InstallationPath, :DesktopShortcutForMISALIA, :DesktopShortcutForSMS");
                    }
                }
                else
                {
                    UnknownNode(o, ":AskEULA, :AskReports, :ReportingEnabled, :AskMarketSegment, :AskTcpSettings, :AskInstallationPath, :InstallationPath, :DesktopShortcutForMISALIA, :DesktopShortcutForSMS");
                }
                Reader.MoveToContent();
                CheckReaderCount(ref whileIterations18, ref readerCount18);
            }
            ReadEndElement();
            return o;
        }

        /// <summary>
        /// Reads TcpSettings from child elements only: two boolean flags and four 32-bit integers.
        /// A malformed value in any one of them throws and aborts the whole object.
        /// </summary>
        private global::Galrotro.Data.OPCO.TcpSettings Read56_TcpSettings(bool isNullable, bool checkType)
        {
            System.Xml.XmlQualifiedName xsiType = checkType ? GetXsiType() : null;
            bool isNull = false;
            if (isNullable) isNull = ReadNull();
            if (checkType)
            {
                if (xsiType == null || ((object)(xsiType.Name) == (object)id242_TcpSettings && (object)(xsiType.Namespace) == (object)id2_Item))
                {
                }
                else
                    throw CreateUnknownTypeException(xsiType);
            }
            if (isNull) return null;
            global::Galrotro.Data.OPCO.TcpSettings o;
            o = new global::Galrotro.Data.OPCO.TcpSettings();
            bool[] paramsRead = new bool[6];
            while (Reader.MoveToNextAttribute())
            {
                if (!IsXmlnsAttribute(Reader.Name))
                {
                    UnknownNode(o);
                }
            }
            Reader.MoveToElement();
            if (Reader.IsEmptyElement)
            {
                Reader.Skip();
                return o;
            }
            Reader.ReadStartElement();
            Reader.MoveToContent();
            int whileIterations19 = 0;
            int readerCount19 = ReaderCount;
            while (Reader.NodeType != System.Xml.XmlNodeType.EndElement && Reader.NodeType != System.Xml.XmlNodeType.None)
            {
                if (Reader.NodeType == System.Xml.XmlNodeType.Element)
                {
                    if (!paramsRead[0] && ((object)(Reader.LocalName) == (object)id243_Optimize && (object)(Reader.NamespaceURI) == (object)id2_Item))
                    {
                        o.@Optimize = XmlConvert.ToBoolean(Reader.ReadElementString());
                        paramsRead[0] = true;
                    }
                    else if (!paramsRead[1] && ((object)(Reader.LocalName) == (object)id244_TcpWindowSize && (object)(Reader.NamespaceURI) == (object)id2_Item))
                    {
                        // XmlConvert.ToInt32 allows a leading sign and surrounding whitespace. For
                        // example, " 65535 " gives 65535. "64K" throws FormatException, and
                        // "4294967295" throws OverflowException because it exceeds Int32.
                        o.@TcpWindowSize = XmlConvert.ToInt32(Reader.ReadElementString());
                        paramsRead[1] = true;
                    }
                    else if (!paramsRead[2] && ((object)(Reader.LocalName) == (object)id245_GlobalMaxTcpWindowSize && (object)(Reader.NamespaceURI) == (object)id2_Item))
                    {
                        o.@GlobalMaxTcpWindowSize = XmlConvert.ToInt32(Reader.ReadElementString());
                        paramsRead[2] = true;
                    }
                    else if (!paramsRead[3] && ((object)(Reader.LocalName) == (object)id246_Tcp1323Opts && (object)(Reader.NamespaceURI) == (object)id2_Item))
                    {
                        // The value is stored as the integer written in the element, with no range
                        // check here.
                        o.@Tcp1323Opts = XmlConvert.ToInt32(Reader.ReadElementString());
                        paramsRead[3] = true;
                    }
                    else if (!paramsRead[4] && ((object)(Reader.LocalName) == (object)id247_TcpMaxConnectRetransmissions && (object)(Reader.NamespaceURI) == (object)id2_Item))
                    {
                        o.@TcpMaxConnectRetransmissions = XmlConvert.ToInt32(Reader.ReadElementString());
                        paramsRead[4] = true;
                    }
                    else if (!paramsRead[5] && ((object)(Reader.LocalName) == (object)id248_SaveAndRestoreSettings && (object)(Reader.NamespaceURI) == (object)id2_Item))
                    {
                        o.@SaveAndRestoreSettings = XmlConvert.ToBoolean(Reader.ReadElementString());
                        paramsRead[5] = true;
                    }
                    else
                    {
                        UnknownNode(o, ":Optimize, :TcpWindowSize, :GlobalMaxTcpWindowSize, :Tcp1323Opts, :TcpMaxConnectRetransmissions, :SaveAndRestoreSettings");
                    }
                }
                else
                {
                    UnknownNode(o, ":Optimize, :TcpWindowSize, :GlobalMaxTcpWindowSize, :Tcp1323Opts, :TcpMaxConnectRetransmissions, :SaveAndRestoreSettings");
                }
                Reader.MoveToContent();
                CheckReaderCount(ref whileIterations19, ref readerCount19);
            }
            ReadEndElement();
            return o;
        }

        /// <summary>
        /// Reads MiscData from a mix of sources. The Start and Exit attributes use slots 0 and 1
        /// and are converted by Read49 and Read50. Eight child elements use slots 2–9. Of the
        /// child-element enums, StartupWindow is converted by a switch that throws on unknown
        /// names, while ToolTipLocation and PreferredConnection go through table lookups that
        /// accept space-separated combinations.
        /// </summary>
        private global::Galrotro.Data.OPCO.MiscData Read55_MiscData(bool isNullable, bool checkType)
        {
            System.Xml.XmlQualifiedName xsiType = checkType ? GetXsiType() : null;
            bool isNull = false;
            if (isNullable) isNull = ReadNull();
            if (checkType)
            {
                if (xsiType == null || ((object)(xsiType.Name) == (object)id249_MiscData && (object)(xsiType.Namespace) == (object)id2_Item))
                {
                }
                else
                    throw CreateUnknownTypeException(xsiType);
            }
            if (isNull) return null;
            global::Galrotro.Data.OPCO.MiscData o;
            o = new global::Galrotro.Data.OPCO.MiscData();
            bool[] paramsRead = new bool[10];
            while (Reader.MoveToNextAttribute())
            {
                if (!paramsRead[0] && ((object)(Reader.LocalName) == (object)id250_Start && (object)(Reader.NamespaceURI) == (object)id2_Item))
                {
                    // Start and Exit are read as attributes, so they must appear on the MiscData
                    // tag itself, not as child elements.
                    o.@Start = Read49_QualaliaStartMode(Reader.Value);
                    paramsRead[0] = true;
                }
                else if (!paramsRead[1] && ((object)(Reader.LocalName) == (object)id251_Exit && (object)(Reader.NamespaceURI) == (object)id2_Item))
                {
                    o.@Exit = Read50_QualaliaExitMode(Reader.Value);
                    paramsRead[1] = true;
                }
                else if (!IsXmlnsAttribute(Reader.Name))
                {
                    UnknownNode(o, ":Start, :Exit");
                }
            }
            Reader.MoveToElement();
            if (Reader.IsEmptyElement)
            {
                Reader.Skip();
                return o;
            }
            Reader.ReadStartElement();
            Reader.MoveToContent();
            int whileIterations20 = 0;
            int readerCount20 = ReaderCount;
            while (Reader.NodeType != System.Xml.XmlNodeType.EndElement && Reader.NodeType != System.Xml.XmlNodeType.None)
            {
                if (Reader.NodeType == System.Xml.XmlNodeType.Element)
                {
                    if (!paramsRead[2] && ((object)(Reader.LocalName) == (object)id252_StartWhenDevicePluggedIn && (object)(Reader.NamespaceURI) == (object)id2_Item))
                    {
                        o.@StartWhenDevicePluggedIn = XmlConvert.ToBoolean(Reader.ReadElementString());
                        paramsRead[2] = true;
                    }
                    else if (!paramsRead[3] && ((object)(Reader.LocalName) == (object)id253_ExitWhenDeviceUnplugged && (object)(Reader.NamespaceURI) == (object)id2_Item))
                    {
                        o.@ExitWhenDeviceUnplugged = XmlConvert.ToBoolean(Reader.ReadElementString());
                        paramsRead[3] = true;
                    }
                    else if (!paramsRead[4] && ((object)(Reader.LocalName) == (object)id254_ToolbarVisible && (object)(Reader.NamespaceURI) == (object)id2_Item))
                    {
                        o.@ToolbarVisible = XmlConvert.ToBoolean(Reader.ReadElementString());
                        paramsRead[4] = true;
                    }
                    else if (!paramsRead[5] && ((object)(Reader.LocalName) == (object)id255_ShowWelcomeScreen && (object)(Reader.NamespaceURI) == (object)id2_Item))
                    {
                        o.@ShowWelcomeScreen = XmlConvert.ToBoolean(Reader.ReadElementString());
                        paramsRead[5] = true;
                    }
                    else if (!paramsRead[6] && ((object)(Reader.LocalName) == (object)id256_StartupWindow && (object)(Reader.NamespaceURI) == (object)id2_Item))
                    {
                        // Only StandardView and AdvancedView are accepted. Any other text throws
                        // through Read51_StartupWindowType.
                        o.@StartupWindow = Read51_StartupWindowType(Reader.ReadElementString());
                        paramsRead[6] = true;
                    }
                    else if (!paramsRead[7] && ((object)(Reader.LocalName) == (object)id257_ToolTipLocation && (object)(Reader.NamespaceURI) == (object)id2_Item))
                    {
                        // This goes through ToEnum with the ToolTipLocation table. For example,
                        // "Ribbon Views" combines to 3.
                        o.@ToolTipLocation = Read52_ToolTipLocation(Reader.ReadElementString());
                        paramsRead[7] = true;
                    }
                    else if (!paramsRead[8] && ((object)(Reader.LocalName) == (object)id258_DialNumber && (object)(Reader.NamespaceURI) == (object)id2_Item))
                    {
                        // DialNumber is kept as text rather than converted to a number, so leading
                        // zeros or a plus sign stay exactly as written.
                        o.@DialNumber = Reader.ReadElementString();
                        paramsRead[8] = true;
                    }
                    else if (!paramsRead[9] && ((object)(Reader.LocalName) == (object)id259_PreferredConnection && (object)(Reader.NamespaceURI) == (object)id2_Item))
                    {
                        // This goes through ToEnum with the PreferredWanConnection table, so
                        // several space-separated names combine into one flags value.
                        o.@PreferredConnection = Read54_PreferredWanConnection(Reader.ReadElementString());
                        paramsRead[9] = true;
                    }
                    else
                    {
                        UnknownNode(o, ":StartWhenDevicePluggedIn, :ExitWhenDeviceUnplugged, :ToolbarVisible, :ShowWelcomeScreen, :StartupWindow, :ToolTipLocation, :DialNumber, :PreferredConnection");
                    }
                }
                else
                {
                    UnknownNode(o, ":StartWhenDevicePluggedIn, :ExitWhenDeviceUnplugged, :ToolbarVisible, :ShowWelcomeScreen, :StartupWindow, :ToolTipLocation, :DialNumber, :PreferredConnection");
                }
                Reader.MoveToContent();
                CheckReaderCount(ref whileIterations20, ref readerCount20);
            }
            ReadEndElement();
            return o;
        }

        /// <summary>
        /// Builds the name-to-value table for PreferredWanConnection on first access and caches it
        /// in the backing field, so later calls reuse the same table. Apart from NotSupported,
        /// which is 0, each value is a distinct power of two from 1 to 128. Combined names
        /// therefore OR together without overlap: "GPRSonly G3only" gives 2 | 4 = 6. Hashtable keys
        /// are matched case-sensitively.
        /// </summary>
        internal Hashtable PreferredWanConnectionValues
        {
            get
            {
                if (_PreferredWanConnectionValues == null)
                {
                    Hashtable h = new Hashtable();
                    // Values are boxed as long because ToEnum reads the table's entries as long
                    // before the result is cast to the enum.
                    h.Add(@"NotSupported", (long)0);
                    h.Add(@"Default", (long)1);
                    h.Add(@"GPRSonly", (long)2);
                    h.Add(@"G3only", (long)4);
                    h.Add(@"GPRSpreferred", (long)8);
                    h.Add(@"G3preferred", (long)16);
                    h.Add(@"G4G3only", (long)32);
                    h.Add(@"G4only", (long)64);
                    h.Add(@"G4preferred", (long)128);
                    _PreferredWanConnectionValues = h;
                }
                return _PreferredWanConnectionValues;
            }
        }

        private global::Galrotro.Data.PreferredWanConnection Read54_PreferredWanConnection(string s)
        {
            // ToEnum splits the text on whitespace, looks up each name in the table, and ORs the
            // values together. An unknown name, for example "G5only", throws. The type-name string
            // only appears in that error message.
            return (global::Galrotro.Data.PreferredWanConnection)System.Xml.Serialization.XmlSerializationReader.ToEnum(s, PreferredWanConnectionValues, @"global::Galrotro.Data.PreferredWanConnection");

        }

        /// <summary>
        /// This is the same lazy table for ToolTipLocation: None is 0, Ribbon is 1 and Views is 2.
        /// Because Ribbon and Views are separate bits, "Ribbon Views" gives 3.
        /// </summary>
        internal Hashtable ToolTipLocationValues
        {
            get
            {
                if (_ToolTipLocationValues == null)
                {
                    Hashtable h = new Hashtable();
                    h.Add(@"None", (long)0);
                    h.Add(@"Ribbon", (long)1);
                    h.Add(@"Views", (long)2);
                    _ToolTipLocationValues = h;
                }
                return _ToolTipLocationValues;
            }
        }

        private global::Galrotro.Data.ToolTipLocation Read52_ToolTipLocation(string s)
        {
            // Conversion works the same way as for PreferredWanConnection. Any name not in the
            // three-entry table throws.
            return (global::Galrotro.Data.ToolTipLocation)System.Xml.Serialization.XmlSerializationReader.ToEnum(s, ToolTipLocationValues, @"global::Galrotro.Data.ToolTipLocation");

        }

        /// <summary>
        /// Maps the text by exact, case-sensitive match to one of two values and throws for any
        /// other text. For example, "advancedview" throws.
        /// </summary>
        private global::Galrotro.Data.StartupWindowType Read51_StartupWindowType(string s)
        {
            switch (s)
            {
                case @"StandardView":
                    return global::Galrotro.Data.StartupWindowType.StandardView;
                case @"AdvancedView":
                    return global::Galrotro.Data.StartupWindowType.AdvancedView;
                default:
                    throw CreateUnknownConstantException(s, typeof(global::Galrotro.Data.StartupWindowType));
            }
        }
    };

}
