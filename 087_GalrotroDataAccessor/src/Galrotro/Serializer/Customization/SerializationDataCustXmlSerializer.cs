/*
 * Turns an XML document into a Galrotro.DataAccessor.Customization object graph and provides the
 * reader, serializer and implementation classes that plug that work into System.Xml.Serialization.
 * XmlSerializationReaderCustomization walks the XmlReader top-down: Read13_Customization checks
 * the root element, then each ReadN method builds one object, copies its known attributes, and
 * loops over child elements, passing each one to the ReadN method for that child type. Attribute
 * strings are turned into enum values by Read1_WatchType, Read5_Host and Read6_CompareType. Every
 * element and attribute name is compared against strings that InitIDs adds to the reader's name
 * table, so InitIDs must run before any Read method. CustomizationSerializer and
 * XmlSerializerContract send Serialize and Deserialize calls for the Customization type to these
 * entry points, and writing goes through XmlSerializationWriterCustomization.
 */
namespace Galrotro.Serializer.Customization
{
    /// <summary>
    /// Reader for the Customization format. It holds no object state between calls beyond the
    /// atomized name strings, so each public read starts from the current position of the base
    /// class Reader and leaves the reader just past the element it consumed.
    /// </summary>
    public class XmlSerializationReaderCustomization : System.Xml.Serialization.XmlSerializationReader
    {
        /// <summary>
        /// Entry point called by CustomizationSerializer.Deserialize. It returns the root
        /// Customization, or null when the reader is not on an element.
        /// </summary>
        public object Read13_Customization()
        {
            object objRet = null;
            // Skips whitespace, comments and processing instructions so the root check below sees
            // the first real node.
            Reader.MoveToContent();
            if ((Reader.NodeType == System.Xml.XmlNodeType.Element))
            {
                // The root must be named Customization and be in the id2_Item namespace. Any other
                // element name is a hard error and is not skipped.
                if (((Reader.LocalName == id1_Customization) 
                            && (Reader.NamespaceURI == id2_Item)))
                {
                    // isNullable is true only at the root, so xsi:nil="true" on the root element
                    // yields a null result instead of an empty object.
                    objRet = Read12_Customization(true, true);
                }
                else
                {
                    // A root element with the wrong name or namespace throws rather than returning
                    // null, so callers can tell it apart from the non-element case below.
                    throw CreateUnknownNodeException();
                }
            }
            else
            {
                // When the reader is not on an element, the node goes to the base UnknownNode
                // handling and objRet stays null.
                UnknownNode(null, ":Customization");
            }
            return (object)objRet;
        }

        /// <summary>
        /// Builds one Customization: it checks xsi:nil and xsi:type, rejects its own attributes,
        /// and then reads any number of Condition children plus at most one Watchers child, in any
        /// order.
        /// </summary>
        private global::Galrotro.DataAccessor.Customization Read12_Customization(bool isNullable, bool checkType)
        {
            // GetXsiType reads an xsi:type attribute, if present. When checkType is false the type
            // check below is skipped entirely.
            System.Xml.XmlQualifiedName xsiType = checkType ? GetXsiType() : null;
            bool isNull = false;
            // ReadNull is consulted only when the caller allows nulls. Nested calls from parent
            // objects pass false, so there xsi:nil has no special meaning.
            if (isNullable) isNull = ReadNull();
            if (checkType)
            {
                // An absent xsi:type is accepted. A present one must name Customization in the
                // id2_Item namespace, otherwise CreateUnknownTypeException is thrown.
                if (((object)xsiType == null)
                            || ((xsiType.Name == id1_Customization)
                            && (xsiType.Namespace == id2_Item)))
                {
                }
                else
                    throw CreateUnknownTypeException(xsiType);
            }
            // The null check comes after the xsi:type check, so a nil element with a wrong
            // xsi:type still throws.
            if (isNull) return null;
            global::Galrotro.DataAccessor.Customization o = new global::Galrotro.DataAccessor.Customization();
            // Makes sure Conditions is a list before child elements are appended to it, in case
            // the Customization constructor leaves it null.
            if ((o.Conditions == null))
            {
                o.Conditions = new global::System.Collections.Generic.List<global::Galrotro.DataAccessor.ConditionDef>();
            }
            // a_3 aliases o.Conditions, so adding to a_3 fills the property directly and no copy
            // is assigned back afterwards.
            global::System.Collections.Generic.List<global::Galrotro.DataAccessor.ConditionDef> a_3 = ((global::System.Collections.Generic.List<global::Galrotro.DataAccessor.ConditionDef>)(o.Conditions));
            // paramsRead marks single-valued members already filled. Index 0 is Watchers. The
            // Condition list needs no flag because it accepts repeats.
            bool[] paramsRead = new bool[2];
            // Customization defines no attributes. Every attribute other than an xmlns declaration
            // is handed to UnknownNode, which reports it without failing the read.
            while (Reader.MoveToNextAttribute())
            {
                if (!IsXmlnsAttribute(Reader.Name))
                {
                    UnknownNode((object)o);
                }
            }
            // Returns from the attribute list to the element itself, because IsEmptyElement and
            // ReadStartElement work on the element node.
            Reader.MoveToElement();
            // A self-closing <Customization/> yields an object with an empty Conditions list and
            // no WatchList. Skip moves past it so the caller resumes after it.
            if (Reader.IsEmptyElement)
            {
                Reader.Skip();
                return o;
            }
            // Consumes the start tag so the loop below starts on the first child node.
            Reader.ReadStartElement();
            Reader.MoveToContent();
            // whileIterations4 and readerCount4 feed CheckReaderCount, which compares ReaderCount
            // across iterations so a loop that stops advancing the reader fails instead of
            // spinning.
            int whileIterations4 = 0;
            int readerCount4 = ReaderCount;
            // Runs until this element's end tag, or until the input ends (None), so truncated
            // documents leave the loop instead of reading past the end.
            while (((Reader.NodeType != System.Xml.XmlNodeType.EndElement) 
                        && (Reader.NodeType != System.Xml.XmlNodeType.None)))
            {
                if ((Reader.NodeType == System.Xml.XmlNodeType.Element))
                {
                    // Only the first Watchers child is read. A second Watchers element fails the
                    // !paramsRead[0] test and falls through to UnknownNode, so the first one wins.
                    if ((!paramsRead[0] 
                                && ((Reader.LocalName == id3_Watchers) 
                                && (Reader.NamespaceURI == id2_Item))))
                    {
                        // Read4_Watchers is called with isNullable false, so xsi:nil on a Watchers
                        // element is not treated as null here.
                        o.WatchList = Read4_Watchers(false, true);
                        paramsRead[0] = true;
                    }
                    else if (((Reader.LocalName == id4_Condition) 
                                && (Reader.NamespaceURI == id2_Item)))
                    {
                        if ((a_3 == null))
                        {
                            Reader.Skip();
                        }
                        else
                            a_3.Add(Read11_ConditionDef(false, true));
                    }
                    else
                    {
                        // Unrecognized child elements are reported through UnknownNode with the
                        // expected names as a hint, and reading continues with the next sibling.
                        UnknownNode((object)o, ":Watchers, :Condition");
                    }
                }
                else
                {
                    // Non-element content, such as text directly inside Customization, is also
                    // routed to UnknownNode rather than stored.
                    UnknownNode((object)o, ":Watchers, :Condition");
                }
                // Every branch above leaves the reader after the node it handled. MoveToContent
                // then skips whitespace and comments before the loop condition is tested again.
                Reader.MoveToContent();
                CheckReaderCount(ref whileIterations4, ref readerCount4);
            }
            // Consumes </Customization> so the caller's reader is positioned after this element.
            ReadEndElement();
            return o;
        }

        /// <summary>
        /// Builds one ConditionDef from up to five attributes and from When and Otherwise children.
        /// It is called from Customization, OtherwiseDef and WhenDef, so conditions can nest inside
        /// each other with no depth limit in this code.
        /// </summary>
        private global::Galrotro.DataAccessor.ConditionDef Read11_ConditionDef(bool isNullable, bool checkType)
        {
            System.Xml.XmlQualifiedName xsiType = checkType ? GetXsiType() : null;
            bool isNull = false;
            if (isNullable) isNull = ReadNull();
            if (checkType)
            {
                if (((object)xsiType == null)
                            || ((xsiType.Name == id5_ConditionDef)
                            && (xsiType.Namespace == id2_Item)))
                {
                }
                else
                    throw CreateUnknownTypeException(xsiType);
            }
            if (isNull) return null;
            global::Galrotro.DataAccessor.ConditionDef o = new global::Galrotro.DataAccessor.ConditionDef();
            // Makes sure Whens is a list before When children are appended to it through a_7.
            if ((o.Whens == null))
            {
                o.Whens = new global::System.Collections.Generic.List<global::Galrotro.DataAccessor.WhenDef>();
            }
            global::System.Collections.Generic.List<global::Galrotro.DataAccessor.WhenDef> a_7 = ((global::System.Collections.Generic.List<global::Galrotro.DataAccessor.WhenDef>)(o.Whens));
            // Flags 0 to 4 track the attributes Name, Category, In, OpCos and Vendor, and flag 6
            // tracks Otherwise. When children are collected without a flag.
            bool[] paramsRead = new bool[7];
            // Attribute order does not matter. Each known attribute is matched by local name in
            // the id2_Item namespace and stored once.
            while (Reader.MoveToNextAttribute())
            {
                if ((!paramsRead[0] 
                            && ((Reader.LocalName == id6_Name) 
                            && (Reader.NamespaceURI == id2_Item))))
                {
                    o.Name = Reader.Value;
                    paramsRead[0] = true;
                }
                else if ((!paramsRead[1] 
                            && ((Reader.LocalName == id7_Category) 
                            && (Reader.NamespaceURI == id2_Item))))
                {
                    o.Category = Reader.Value;
                    paramsRead[1] = true;
                }
                else if ((!paramsRead[2] 
                            && ((Reader.LocalName == id8_In) 
                            && (Reader.NamespaceURI == id2_Item))))
                {
                    // The In attribute goes through Read5_Host, so a value outside the four Host
                    // names throws and aborts the whole read.
                    o.In = Read5_Host(Reader.Value);
                    paramsRead[2] = true;
                }
                else if ((!paramsRead[3] 
                            && ((Reader.LocalName == id9_OpCos) 
                            && (Reader.NamespaceURI == id2_Item))))
                {
                    o.OpCos = Reader.Value;
                    paramsRead[3] = true;
                }
                else if ((!paramsRead[4] 
                            && ((Reader.LocalName == id10_Vendor) 
                            && (Reader.NamespaceURI == id2_Item))))
                {
                    o.Vendor = Reader.Value;
                    paramsRead[4] = true;
                }
                else if (!IsXmlnsAttribute(Reader.Name))
                {
                    // Attributes that are neither known nor xmlns declarations go to UnknownNode
                    // with the list of expected names.
                    UnknownNode((object)o, ":Name, :Category, :In, :OpCos, :Vendor");
                }
            }
            // Returns to the element node so an empty <Condition .../> can be detected after its
            // attributes are read.
            Reader.MoveToElement();
            // A self-closing Condition keeps its attributes, an empty Whens list and a null
            // Otherwise.
            if (Reader.IsEmptyElement)
            {
                Reader.Skip();
                return o;
            }
            Reader.ReadStartElement();
            Reader.MoveToContent();
            int whileIterations7 = 0;
            int readerCount7 = ReaderCount;
            while (((Reader.NodeType != System.Xml.XmlNodeType.EndElement) 
                        && (Reader.NodeType != System.Xml.XmlNodeType.None)))
            {
                if ((Reader.NodeType == System.Xml.XmlNodeType.Element))
                {
                    // Each When child becomes a WhenDef appended in document order. Any number is
                    // allowed, including zero.
                    if (((Reader.LocalName == id11_When) 
                                && (Reader.NamespaceURI == id2_Item)))
                    {
                        if ((a_7 == null))
                        {
                            Reader.Skip();
                        }
                        else
                            a_7.Add(Read9_WhenDef(false, true));
                    }
                    else if (((!paramsRead[6] 
                                && (Reader.LocalName == id12_Otherwise)) 
                                && (Reader.NamespaceURI == id2_Item)))
                    {
                        // Only the first Otherwise child is stored. Later ones fail the
                        // paramsRead[6] test and are reported as unknown.
                        o.Otherwise = Read10_OtherwiseDef(false, true);
                        paramsRead[6] = true;
                    }
                    else
                    {
                        // Any other child element, Set for example, is not valid directly under a
                        // Condition and is only reported.
                        UnknownNode((object)o, ":When, :Otherwise");
                    }
                }
                else
                {
                    UnknownNode((object)o, ":When, :Otherwise");
                }
                Reader.MoveToContent();
                CheckReaderCount(ref whileIterations7, ref readerCount7);
            }
            // Consumes the Condition end tag before returning to the parent's loop.
            ReadEndElement();
            return o;
        }

        /// <summary>
        /// Builds one OtherwiseDef with no attributes, any number of Set children, and at most one
        /// Condition and one Call child. The child layout matches WhenDef.
        /// </summary>
        global::Galrotro.DataAccessor.OtherwiseDef Read10_OtherwiseDef(bool isNullable, bool checkType)
        {
            System.Xml.XmlQualifiedName xsiType = checkType ? GetXsiType() : null;
            bool isNull = false;
            if (isNullable) isNull = ReadNull();
            if (checkType)
            {
                if (((object)xsiType == null)
                            || ((xsiType.Name == id13_OtherwiseDef)
                            && (xsiType.Namespace == id2_Item)))
                {
                }
                else
                    throw CreateUnknownTypeException(xsiType);
            }
            if (isNull) return null;
            global::Galrotro.DataAccessor.OtherwiseDef o = new global::Galrotro.DataAccessor.OtherwiseDef();
            // Makes sure Sets is a list before Set children are appended to it through a_3.
            if ((o.Sets == null))
            {
                o.Sets = new global::System.Collections.Generic.List<global::Galrotro.DataAccessor.SetDef>();
            }
            global::System.Collections.Generic.List<global::Galrotro.DataAccessor.SetDef> a_3 = ((global::System.Collections.Generic.List<global::Galrotro.DataAccessor.SetDef>)(o.Sets));
            // Index 1 guards Condition and index 2 guards Call. Set children need no flag.
            bool[] paramsRead = new bool[3];
            // OtherwiseDef defines no attributes, so every attribute other than an xmlns
            // declaration is reported as unknown.
            while (Reader.MoveToNextAttribute())
            {
                if (!IsXmlnsAttribute(Reader.Name))
                {
                    UnknownNode((object)o);
                }
            }
            Reader.MoveToElement();
            // A self-closing Otherwise yields an empty Sets list with null Condition and Call.
            if (Reader.IsEmptyElement)
            {
                Reader.Skip();
                return o;
            }
            Reader.ReadStartElement();
            Reader.MoveToContent();
            int whileIterations6 = 0;
            int readerCount6 = ReaderCount;
            while (((Reader.NodeType != System.Xml.XmlNodeType.EndElement) 
                        && (Reader.NodeType != System.Xml.XmlNodeType.None)))
            {
                if ((Reader.NodeType == System.Xml.XmlNodeType.Element))
                {
                    // Set children may repeat and interleave with Condition and Call in any order.
                    // Each one is appended to Sets.
                    if (((Reader.LocalName == id14_Set) 
                                && (Reader.NamespaceURI == id2_Item)))
                    {
                        if ((a_3 == null))
                        {
                            Reader.Skip();
                        }
                        else
                            a_3.Add(Read7_SetDef(false, true));
                    }
                    else if (((!paramsRead[1] 
                                && (Reader.LocalName == id4_Condition)) 
                                && (Reader.NamespaceURI == id2_Item)))
                    {
                        // A nested Condition recurses into Read11_ConditionDef. A second Condition
                        // under the same Otherwise is reported as unknown instead of replacing the
                        // first.
                        o.Condition = Read11_ConditionDef(false, true);
                        paramsRead[1] = true;
                    }
                    else if (((!paramsRead[2] 
                                && (Reader.LocalName == id15_Call)) 
                                && (Reader.NamespaceURI == id2_Item)))
                    {
                        // At most one Call is kept. A second Call falls through to UnknownNode.
                        o.Call = Read8_CallDef(false, true);
                        paramsRead[2] = true;
                    }
                    else
                    {
                        UnknownNode((object)o, ":Set, :Condition, :Call");
                    }
                }
                else
                {
                    UnknownNode((object)o, ":Set, :Condition, :Call");
                }
                Reader.MoveToContent();
                CheckReaderCount(ref whileIterations6, ref readerCount6);
            }
            ReadEndElement();
            return o;
        }

        /// <summary>
        /// Builds one CallDef from its Query and Method attributes. Any child content is reported
        /// as unknown and dropped.
        /// </summary>
        private global::Galrotro.DataAccessor.CallDef Read8_CallDef(bool isNullable, bool checkType)
        {
            System.Xml.XmlQualifiedName xsiType = checkType ? GetXsiType() : null;
            bool isNull = false;
            if (isNullable) isNull = ReadNull();
            if (checkType)
            {
                if (((object)xsiType == null)
                            || ((xsiType.Name == id16_CallDef)
                            && (xsiType.Namespace == id2_Item)))
                {
                }
                else
                    throw CreateUnknownTypeException(xsiType);
            }
            if (isNull) return null;
            global::Galrotro.DataAccessor.CallDef o = new global::Galrotro.DataAccessor.CallDef();
            // Index 0 tracks Query and index 1 tracks Method. Both keep the raw attribute text
            // without conversion.
            bool[] paramsRead = new bool[2];
            while (Reader.MoveToNextAttribute())
            {
                if ((!paramsRead[0] 
                            && ((Reader.LocalName == id17_Query) 
                            && (Reader.NamespaceURI == id2_Item))))
                {
                    o.Query = Reader.Value;
                    paramsRead[0] = true;
                }
                else if ((!paramsRead[1] 
                            && ((Reader.LocalName == id18_Method) 
                            && (Reader.NamespaceURI == id2_Item))))
                {
                    o.Method = Reader.Value;
                    paramsRead[1] = true;
                }
                else if (!IsXmlnsAttribute(Reader.Name))
                {
                    UnknownNode((object)o, ":Query, :Method");
                }
            }
            Reader.MoveToElement();
            // The normal form is self-closing, and that returns here with only the attributes set.
            if (Reader.IsEmptyElement)
            {
                Reader.Skip();
                return o;
            }
            Reader.ReadStartElement();
            Reader.MoveToContent();
            int whileIterations6 = 0;
            int readerCount6 = ReaderCount;
            // CallDef has no child members, so this loop only drains and reports whatever sits
            // between the start and end tags.
            while (((Reader.NodeType != System.Xml.XmlNodeType.EndElement) 
                        && (Reader.NodeType != System.Xml.XmlNodeType.None)))
            {
                if ((Reader.NodeType == System.Xml.XmlNodeType.Element))
                {
                    // The empty hint string tells UnknownNode that no child element names are
                    // expected here.
                    UnknownNode((object)o, "");
                }
                else
                {
                    UnknownNode((object)o, "");
                }
                Reader.MoveToContent();
                CheckReaderCount(ref whileIterations6, ref readerCount6);
            }
            ReadEndElement();
            return o;
        }

        /// <summary>
        /// Builds one SetDef from the Query, Key, Value and SpecialVar attributes. As with CallDef,
        /// child content is only reported.
        /// </summary>
        private global::Galrotro.DataAccessor.SetDef Read7_SetDef(bool isNullable, bool checkType)
        {
            System.Xml.XmlQualifiedName xsiType = checkType ? GetXsiType() : null;
            bool isNull = false;
            if (isNullable) isNull = ReadNull();
            if (checkType)
            {
                if (((object)xsiType == null)
                            || ((xsiType.Name == id19_SetDef)
                            && (xsiType.Namespace == id2_Item)))
                {
                }
                else
                    throw CreateUnknownTypeException(xsiType);
            }
            if (isNull) return null;
            global::Galrotro.DataAccessor.SetDef o = new global::Galrotro.DataAccessor.SetDef();
            // Index 0 is Query, 1 is Key, 2 is Value and 3 is SpecialVar. Query, Key and Value are
            // stored as raw strings.
            bool[] paramsRead = new bool[4];
            while (Reader.MoveToNextAttribute())
            {
                if ((!paramsRead[0] 
                            && ((Reader.LocalName == id17_Query) 
                            && (Reader.NamespaceURI == id2_Item))))
                {
                    o.Query = Reader.Value;
                    paramsRead[0] = true;
                }
                else if ((!paramsRead[1] 
                            && ((Reader.LocalName == id20_Key) 
                            && (Reader.NamespaceURI == id2_Item))))
                {
                    o.Key = Reader.Value;
                    paramsRead[1] = true;
                }
                else if ((!paramsRead[2] 
                            && ((Reader.LocalName == id21_Value) 
                            && (Reader.NamespaceURI == id2_Item))))
                {
                    o.Value = Reader.Value;
                    paramsRead[2] = true;
                }
                else if ((!paramsRead[3] 
                            && ((Reader.LocalName == id22_SpecialVar) 
                            && (Reader.NamespaceURI == id2_Item))))
                {
                    // XmlConvert.ToBoolean accepts "true", "false", "1" and "0", with surrounding
                    // whitespace trimmed. Any other value, "yes" for example, throws a
                    // FormatException that ends the read.
                    o.SpecialVar = System.Xml.XmlConvert.ToBoolean(Reader.Value);
                    paramsRead[3] = true;
                }
                else if (!IsXmlnsAttribute(Reader.Name))
                {
                    UnknownNode((object)o, ":Query, :Key, :Value, :SpecialVar");
                }
            }
            Reader.MoveToElement();
            // A self-closing Set returns with only its attributes filled. An absent SpecialVar
            // leaves whatever default the SetDef constructor gives.
            if (Reader.IsEmptyElement)
            {
                Reader.Skip();
                return o;
            }
            Reader.ReadStartElement();
            Reader.MoveToContent();
            int whileIterations7 = 0;
            int readerCount7 = ReaderCount;
            // SetDef has no child members, so this loop only drains and reports anything between
            // its tags.
            while (((Reader.NodeType != System.Xml.XmlNodeType.EndElement) 
                        && (Reader.NodeType != System.Xml.XmlNodeType.None)))
            {
                if ((Reader.NodeType == System.Xml.XmlNodeType.Element))
                {
                    UnknownNode((object)o, "");
                }
                else
                {
                    UnknownNode((object)o, "");
                }
                Reader.MoveToContent();
                CheckReaderCount(ref whileIterations7, ref readerCount7);
            }
            ReadEndElement();
            return o;
        }

        /// <summary>
        /// Builds one WhenDef from its Name, Value and Compare attributes and its Set, Condition
        /// and Call children. The child handling is the same as in OtherwiseDef, with different
        /// paramsRead slots.
        /// </summary>
        private global::Galrotro.DataAccessor.WhenDef Read9_WhenDef(bool isNullable, bool checkType)
        {
            System.Xml.XmlQualifiedName xsiType = checkType ? GetXsiType() : null;
            bool isNull = false;
            if (isNullable) isNull = ReadNull();
            if (checkType)
            {
                if (((object)xsiType == null)
                            || ((xsiType.Name == id23_WhenDef)
                            && (xsiType.Namespace == id2_Item)))
                {
                }
                else
                    throw CreateUnknownTypeException(xsiType);
            }
            if (isNull) return null;
            global::Galrotro.DataAccessor.WhenDef o = new global::Galrotro.DataAccessor.WhenDef();
            // Makes sure Sets is a list before Set children are appended to it through a_7.
            if ((o.Sets == null))
            {
                o.Sets = new global::System.Collections.Generic.List<global::Galrotro.DataAccessor.SetDef>();
            }
            global::System.Collections.Generic.List<global::Galrotro.DataAccessor.SetDef> a_7 = ((global::System.Collections.Generic.List<global::Galrotro.DataAccessor.SetDef>)(o.Sets));
            // Indexes 0 to 2 track the attributes Name, Value and Compare. Indexes 4 and 5 track
            // the Condition and Call children.
            bool[] paramsRead = new bool[6];
            while (Reader.MoveToNextAttribute())
            {
                if ((!paramsRead[0] 
                            && ((Reader.LocalName == id6_Name) 
                            && (Reader.NamespaceURI == id2_Item))))
                {
                    o.Name = Reader.Value;
                    paramsRead[0] = true;
                }
                else if ((!paramsRead[1] 
                            && ((Reader.LocalName == id21_Value) 
                            && (Reader.NamespaceURI == id2_Item))))
                {
                    o.Value = Reader.Value;
                    paramsRead[1] = true;
                }
                else if ((!paramsRead[2] 
                            && ((Reader.LocalName == id24_Compare) 
                            && (Reader.NamespaceURI == id2_Item))))
                {
                    // Compare is parsed by Read6_CompareType, so an unlisted or differently cased
                    // value such as "exact" throws.
                    o.Compare = Read6_CompareType(Reader.Value);
                    paramsRead[2] = true;
                }
                else if (!IsXmlnsAttribute(Reader.Name))
                {
                    UnknownNode((object)o, ":Name, :Value, :Compare");
                }
            }
            Reader.MoveToElement();
            // A self-closing When keeps its attributes, with an empty Sets list and null Condition
            // and Call.
            if (Reader.IsEmptyElement)
            {
                Reader.Skip();
                return o;
            }
            Reader.ReadStartElement();
            Reader.MoveToContent();
            int whileIterations7 = 0;
            int readerCount7 = ReaderCount;
            while (((Reader.NodeType != System.Xml.XmlNodeType.EndElement) 
                        && (Reader.NodeType != System.Xml.XmlNodeType.None)))
            {
                if ((Reader.NodeType == System.Xml.XmlNodeType.Element))
                {
                    // Set children are appended in document order. Repeats are kept.
                    if (((Reader.LocalName == id14_Set) 
                                && (Reader.NamespaceURI == id2_Item)))
                    {
                        if ((a_7 == null))
                        {
                            Reader.Skip();
                        }
                        else
                            a_7.Add(Read7_SetDef(false, true));
                    }
                    else if (((!paramsRead[4] 
                                && (Reader.LocalName == id4_Condition)) 
                                && (Reader.NamespaceURI == id2_Item)))
                    {
                        // A nested Condition recurses into Read11_ConditionDef, which can in turn
                        // hold further When elements. Only the first Condition is stored.
                        o.Condition = Read11_ConditionDef(false, true);
                        paramsRead[4] = true;
                    }
                    else if (((!paramsRead[5] 
                                && (Reader.LocalName == id15_Call)) 
                                && (Reader.NamespaceURI == id2_Item)))
                    {
                        // Only the first Call under a When is stored. Later ones are reported as
                        // unknown.
                        o.Call = Read8_CallDef(false, true);
                        paramsRead[5] = true;
                    }
                    else
                    {
                        UnknownNode((object)o, ":Set, :Condition, :Call");
                    }
                }
                else
                {
                    UnknownNode((object)o, ":Set, :Condition, :Call");
                }
                Reader.MoveToContent();
                CheckReaderCount(ref whileIterations7, ref readerCount7);
            }
            // Consumes the When end tag so the enclosing ConditionDef loop resumes on the next
            // sibling.
            ReadEndElement();
            return o;
        }

        /// <summary>
        /// Maps the Compare attribute text to CompareType by exact, case-sensitive match against
        /// the three names listed below.
        /// </summary>
        global::Galrotro.DataAccessor.CompareType Read6_CompareType(string s)
        {
            switch (s)
            {
                case "Exact":
                    return global::Galrotro.DataAccessor.CompareType.Exact;
                case "RegExp":
                    return global::Galrotro.DataAccessor.CompareType.RegExp;
                case "CaseInvariant":
                    return global::Galrotro.DataAccessor.CompareType.CaseInvariant;
                default:
                    // Any other text, including an empty attribute, throws instead of falling back
                    // to a default member.
                    throw CreateUnknownConstantException(s, typeof(global::Galrotro.DataAccessor.CompareType));
            }
        }

        /// <summary>
        /// Maps the In attribute text to a Host value. Matching is case-sensitive, so "sms" is
        /// rejected while "SMS" is accepted.
        /// </summary>
        global::Galrotro.Base.Contracts.Host Read5_Host(string s)
        {
            switch (s)
            {
                case "Never":
                    return global::Galrotro.Base.Contracts.Host.Never;
                case "MobileConnect":
                    return global::Galrotro.Base.Contracts.Host.MobileConnect;
                case "SMS":
                    return global::Galrotro.Base.Contracts.Host.SMS;
                case "Both":
                    return global::Galrotro.Base.Contracts.Host.Both;
                default:
                    // An unlisted value throws CreateUnknownConstantException, which names the
                    // Host type, and the whole deserialization fails.
                    throw CreateUnknownConstantException(s, typeof(global::Galrotro.Base.Contracts.Host));
            }
        }

        /// <summary>
        /// Builds the Watchers container. It has no attributes of its own and collects any number
        /// of Watch children into Watchs.
        /// </summary>
        private global::Galrotro.DataAccessor.Watchers Read4_Watchers(bool isNullable, bool checkType)
        {
            System.Xml.XmlQualifiedName xsiType = checkType ? GetXsiType() : null;
            bool isNull = false;
            if (isNullable) isNull = ReadNull();
            if (checkType)
            {
                if (((object)xsiType == null)
                            || ((xsiType.Name == id3_Watchers)
                            && (xsiType.Namespace == id2_Item)))
                {
                }
                else
                    throw CreateUnknownTypeException(xsiType);
            }
            if (isNull) return null;
            global::Galrotro.DataAccessor.Watchers o = new global::Galrotro.DataAccessor.Watchers();
            // Makes sure Watchs is a list before Watch children are appended to it through a_2.
            if ((o.Watchs == null))
            {
                o.Watchs = new global::System.Collections.Generic.List<global::Galrotro.DataAccessor.Watcher>();
            }
            global::System.Collections.Generic.List<global::Galrotro.DataAccessor.Watcher> a_2 = ((global::System.Collections.Generic.List<global::Galrotro.DataAccessor.Watcher>)(o.Watchs));
            // No paramsRead array is needed here, because Watchers has no single-valued members
            // and every non-xmlns attribute is reported as unknown.
            while (Reader.MoveToNextAttribute())
            {
                if (!IsXmlnsAttribute(Reader.Name))
                {
                    UnknownNode((object)o);
                }
            }
            Reader.MoveToElement();
            // A self-closing <Watchers/> gives an empty Watchs list rather than null.
            if (Reader.IsEmptyElement)
            {
                Reader.Skip();
                return o;
            }
            Reader.ReadStartElement();
            Reader.MoveToContent();
            int whileIterations3 = 0;
            int readerCount3 = ReaderCount;
            while (((Reader.NodeType != System.Xml.XmlNodeType.EndElement) 
                        && (Reader.NodeType != System.Xml.XmlNodeType.None)))
            {
                if ((Reader.NodeType == System.Xml.XmlNodeType.Element))
                {
                    // Each Watch element becomes a Watcher appended in document order. Other
                    // element names are reported as unknown.
                    if (((Reader.LocalName == id25_Watch) 
                                && (Reader.NamespaceURI == id2_Item)))
                    {
                        if ((a_2 == null))
                        {
                            Reader.Skip();
                        }
                        else
                            a_2.Add(Read3_Watcher(false, true));
                    }
                    else
                    {
                        UnknownNode((object)o, ":Watch");
                    }
                }
                else
                {
                    UnknownNode((object)o, ":Watch");
                }
                Reader.MoveToContent();
                CheckReaderCount(ref whileIterations3, ref readerCount3);
            }
            // Consumes the Watchers end tag before control returns to Read12_Customization.
            ReadEndElement();
            return o;
        }

        /// <summary>
        /// Builds one Watcher from its Type, Path and Filter attributes. Child content is only
        /// reported.
        /// </summary>
        private global::Galrotro.DataAccessor.Watcher Read3_Watcher(bool isNullable, bool checkType)
        {
            System.Xml.XmlQualifiedName xsiType = checkType ? GetXsiType() : null;
            bool isNull = false;
            if (isNullable) isNull = ReadNull();
            if (checkType)
            {
                if (((object)xsiType == null)
                            || ((xsiType.Name == id26_Watcher)
                            && (xsiType.Namespace == id2_Item)))
                {
                }
                else
                    throw CreateUnknownTypeException(xsiType);
            }
            if (isNull) return null;
            global::Galrotro.DataAccessor.Watcher o = new global::Galrotro.DataAccessor.Watcher();
            // Index 0 is Type, 1 is Path and 2 is Filter. Path and Filter are stored as raw
            // strings.
            bool[] paramsRead = new bool[3];
            while (Reader.MoveToNextAttribute())
            {
                if ((!paramsRead[0] 
                            && ((Reader.LocalName == id27_Type) 
                            && (Reader.NamespaceURI == id2_Item))))
                {
                    // Type must be exactly "Directory" or "Registry". Any other value throws from
                    // Read1_WatchType.
                    o.Type = Read1_WatchType(Reader.Value);
                    paramsRead[0] = true;
                }
                else if ((!paramsRead[1] 
                            && ((Reader.LocalName == id28_Path) 
                            && (Reader.NamespaceURI == id2_Item))))
                {
                    o.Path = Reader.Value;
                    paramsRead[1] = true;
                }
                else if ((!paramsRead[2] 
                            && ((Reader.LocalName == id29_Filter) 
                            && (Reader.NamespaceURI == id2_Item))))
                {
                    o.Filter = Reader.Value;
                    paramsRead[2] = true;
                }
                else if (!IsXmlnsAttribute(Reader.Name))
                {
                    UnknownNode((object)o, ":Type, :Path, :Filter");
                }
            }
            Reader.MoveToElement();
            // A Watch element is normally self-closing and returns here with its attributes set.
            if (Reader.IsEmptyElement)
            {
                Reader.Skip();
                return o;
            }
            Reader.ReadStartElement();
            Reader.MoveToContent();
            int whileIterations4 = 0;
            int readerCount4 = ReaderCount;
            // Watcher has no child members, so this loop only drains and reports anything between
            // its tags.
            while (((Reader.NodeType != System.Xml.XmlNodeType.EndElement) 
                        && (Reader.NodeType != System.Xml.XmlNodeType.None)))
            {
                if ((Reader.NodeType == System.Xml.XmlNodeType.Element))
                {
                    UnknownNode((object)o, "");
                }
                else
                {
                    UnknownNode((object)o, "");
                }
                Reader.MoveToContent();
                CheckReaderCount(ref whileIterations4, ref readerCount4);
            }
            ReadEndElement();
            return o;
        }

        /// <summary>
        /// Converts the Type attribute text to WatchType by exact, case-sensitive match.
        /// </summary>
        global::Galrotro.DataAccessor.WatchType Read1_WatchType(string s)
        {
            switch (s)
            {
                case "Directory":
                    return global::Galrotro.DataAccessor.WatchType.Directory;
                case "Registry":
                    return global::Galrotro.DataAccessor.WatchType.Registry;
                default:
                    // An unrecognized or differently cased value throws, naming the WatchType enum
                    // in the exception.
                    throw CreateUnknownConstantException(s, typeof(global::Galrotro.DataAccessor.WatchType));
            }
        }

        /// <summary>
        /// Left empty because this reader registers no callbacks, which leaves nothing to set up
        /// here.
        /// </summary>
        protected override void InitCallbacks()
        {
        }

        /// <summary>
        /// Adds each element, attribute and type name to the reader's NameTable and keeps the
        /// returned instances. Every LocalName and NamespaceURI comparison in the Read methods uses
        /// these fields, so this must run before reading starts, or they are all null and no name
        /// matches.
        /// </summary>
        protected override void InitIDs()
        {
            id23_WhenDef = Reader.NameTable.Add("WhenDef");
            id3_Watchers = Reader.NameTable.Add("Watchers");
            id21_Value = Reader.NameTable.Add("Value");
            id9_OpCos = Reader.NameTable.Add("OpCos");
            id10_Vendor = Reader.NameTable.Add("Vendor");
            id20_Key = Reader.NameTable.Add("Key");
            id16_CallDef = Reader.NameTable.Add("CallDef");
            id11_When = Reader.NameTable.Add("When");
            id5_ConditionDef = Reader.NameTable.Add("ConditionDef");
            id27_Type = Reader.NameTable.Add("Type");
            id28_Path = Reader.NameTable.Add("Path");
            id6_Name = Reader.NameTable.Add("Name");
            id7_Category = Reader.NameTable.Add("Category");
            id12_Otherwise = Reader.NameTable.Add("Otherwise");
            id17_Query = Reader.NameTable.Add("Query");
            id19_SetDef = Reader.NameTable.Add("SetDef");
            id25_Watch = Reader.NameTable.Add("Watch");
            // id2_Item is the namespace every element, attribute and xsi:type name is checked
            // against in this reader.
            id2_Item = Reader.NameTable.Add("");
            id14_Set = Reader.NameTable.Add("Set");
            id13_OtherwiseDef = Reader.NameTable.Add("OtherwiseDef");
            id8_In = Reader.NameTable.Add("In");
            id4_Condition = Reader.NameTable.Add("Condition");
            id29_Filter = Reader.NameTable.Add("Filter");
            id22_SpecialVar = Reader.NameTable.Add("SpecialVar");
            id24_Compare = Reader.NameTable.Add("Compare");
            id26_Watcher = Reader.NameTable.Add("Watcher");
            id18_Method = Reader.NameTable.Add("Method");
            id15_Call = Reader.NameTable.Add("Call");
            id1_Customization = Reader.NameTable.Add("Customization");
        }

        /// <summary>
        /// The fields below hold the atomized names filled in by InitIDs. They are assigned only
        /// there and then read by the Read methods.
        /// </summary>
        private string id23_WhenDef;
        private string id3_Watchers;
        private string id21_Value;
        private string id9_OpCos;
        private string id10_Vendor;
        private string id20_Key;
        private string id16_CallDef;
        private string id11_When;
        private string id5_ConditionDef;
        private string id27_Type;
        private string id28_Path;
        private string id6_Name;
        private string id7_Category;
        private string id12_Otherwise;
        private string id17_Query;
        private string id19_SetDef;
        private string id25_Watch;
        private string id2_Item;
        private string id14_Set;
        private string id13_OtherwiseDef;
        private string id8_In;
        private string id4_Condition;
        private string id29_Filter;
        private string id22_SpecialVar;
        private string id24_Compare;
        private string id26_Watcher;
        private string id18_Method;
        private string id15_Call;
        private string id1_Customization;
    }

    /// <summary>
    /// Base serializer that ties the Customization reader and writer to XmlSerializer through
    /// CreateReader and CreateWriter. It leaves the type-specific entry points to
    /// CustomizationSerializer.
    /// </summary>
    public abstract class XmlSerializer1 : System.Xml.Serialization.XmlSerializer
    {
        /// <summary>
        /// Returns a new reader each time, so the name fields set in InitIDs belong to a single
        /// deserialization call.
        /// </summary>
        protected override System.Xml.Serialization.XmlSerializationReader CreateReader()
        {
            return new XmlSerializationReaderCustomization();
        }

        /// <summary>
        /// Returns a new writer for each serialization call.
        /// </summary>
        protected override System.Xml.Serialization.XmlSerializationWriter CreateWriter()
        {
            return new XmlSerializationWriterCustomization();
        }
    }

    /// <summary>
    /// Concrete serializer for Customization. It forwards Serialize and Deserialize to the matching
    /// entry points of the reader and writer that its base class creates.
    /// </summary>
    public sealed class CustomizationSerializer : XmlSerializer1
    {
        /// <summary>
        /// Reports whether the reader sits on a Customization start element in the namespace given
        /// as the second argument, matching the root check in Read13_Customization.
        /// </summary>
        public override System.Boolean CanDeserialize(System.Xml.XmlReader xmlReader)
        {
            // IsStartElement first calls MoveToContent, so it may move the reader past leading
            // whitespace or comments as a side effect.
            return xmlReader.IsStartElement(@"Customization", @"");
        }

        /// <summary>
        /// The writer argument is cast to XmlSerializationWriterCustomization, so this works only
        /// with the writer that CreateWriter returns.
        /// </summary>
        protected override void Serialize(object objectToSerialize, System.Xml.Serialization.XmlSerializationWriter writer)
        {
            ((XmlSerializationWriterCustomization)writer).Write13_Customization(objectToSerialize);
        }

        /// <summary>
        /// The reader argument is cast to XmlSerializationReaderCustomization. The result is a
        /// Customization, or null when Read13_Customization finds no element or sees xsi:nil.
        /// </summary>
        protected override object Deserialize(System.Xml.Serialization.XmlSerializationReader reader)
        {
            return ((XmlSerializationReaderCustomization)reader).Read13_Customization();
        }
    }

    /// <summary>
    /// Implementation object that maps the Customization type to its reader, writer and serializer
    /// through lookup tables and type checks. It supports that one type only.
    /// </summary>
    public class XmlSerializerContract : global::System.Xml.Serialization.XmlSerializerImplementation
    {
        /// <summary>
        /// Built on first access to ReadMethods and cached after that.
        /// </summary>
        private System.Collections.Hashtable readMethods = null;

        /// <summary>
        /// Each access makes a new reader instance, so callers do not share reader state.
        /// </summary>
        public override System.Xml.Serialization.XmlSerializationReader Reader
        {
            get
            {
                return new XmlSerializationReaderCustomization();
            }
        }

        /// <summary>
        /// Each access makes a new writer instance.
        /// </summary>
        public override System.Xml.Serialization.XmlSerializationWriter Writer
        {
            get
            {
                return new XmlSerializationWriterCustomization();
            }
        }

        /// <summary>
        /// Maps the type key to the name of the reader's public entry method.
        /// </summary>
        public override System.Collections.Hashtable ReadMethods
        {
            get
            {
                // The table is filled in a local first and published only if the field is still
                // null, so later calls return the same cached instance.
                if ((this.readMethods == null))
                {
                    System.Collections.Hashtable _tmp = new System.Collections.Hashtable();
                    _tmp["Galrotro.DataAccessor.Customization::"] = "Read13_Customization";
                    if ((readMethods == null))
                    {
                        readMethods = _tmp;
                    }
                }
                return readMethods;
            }
        }

        /// <summary>
        /// Built on first access to WriteMethods and cached after that.
        /// </summary>
        private System.Collections.Hashtable writeMethods = null;

        public override System.Collections.Hashtable WriteMethods
        {
            get
            {
                if ((this.writeMethods == null))
                {
                    System.Collections.Hashtable _tmp = new System.Collections.Hashtable();
                    // Same key as in ReadMethods, so a lookup with one key finds both the read and
                    // write entry names.
                    _tmp["Galrotro.DataAccessor.Customization::"] = "Write13_Customization";
                    if ((writeMethods == null))
                    {
                        writeMethods = _tmp;
                    }
                }
                return writeMethods;
            }
        }

        /// <summary>
        /// Built on first access to TypedSerializers and cached after that. It holds one
        /// CustomizationSerializer that is reused for every later lookup.
        /// </summary>
        private System.Collections.Hashtable typedSerializers = null;

        public override System.Collections.Hashtable TypedSerializers
        {
            get
            {
                if ((this.typedSerializers == null))
                {
                    System.Collections.Hashtable _tmp = new System.Collections.Hashtable();
                    // Hashtable.Add throws on a duplicate key, but the table is new here and gets
                    // only this one entry.
                    _tmp.Add("Galrotro.DataAccessor.Customization::", new CustomizationSerializer());
                    if ((typedSerializers == null))
                    {
                        typedSerializers = _tmp;
                    }
                }
                return typedSerializers;
            }
        }

        /// <summary>
        /// Only the exact Customization type is supported. A derived type fails this equality test
        /// and returns false.
        /// </summary>
        public override System.Boolean CanSerialize(System.Type type)
        {
            if ((type == typeof(global::Galrotro.DataAccessor.Customization)))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns a new CustomizationSerializer on each call for the Customization type. Unlike
        /// TypedSerializers, the instance is not cached.
        /// </summary>
        public override System.Xml.Serialization.XmlSerializer GetSerializer(System.Type type)
        {
            if ((type == typeof(global::Galrotro.DataAccessor.Customization)))
            {
                return new CustomizationSerializer();
            }
            // Any other type yields null, so callers must check the result before use.
            return null;
        }
    }
}
