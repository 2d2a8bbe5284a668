/*
 * Converts a ConflictingApplications tree to and from XML with explicit code built on the
 * System.Xml.Serialization writer and reader base classes. Writing descends root, then
 * ConflictingApplication, then Component, emitting each value through the objects' string
 * properties in a fixed element order. Reading walks the same three levels, accepts child elements
 * in any order and passes text back through those string setters. XmlSerializer1 supplies the
 * reader and writer factories, ConflictingApplicationsSerializer dispatches to the top-level
 * Write5 and Read5 methods, and XmlSerializerContract exposes the same pieces for the one root
 * type. The reader compares names by reference, so InitIDs must fill its fields from the reader's
 * name table before any Read method runs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;

namespace Galrotro.ConflictingApplicationsManager.Serialization
{
    /// <summary>
    /// Each WriteN method handles one level of the tree and calls the next level down once for
    /// every list entry.
    /// </summary>
    public class XmlSerializationWriterConflictingApplications : System.Xml.Serialization.XmlSerializationWriter
    {
        /// <summary>
        /// Entry point. A null root still produces a document holding an empty
        /// ConflictingApplications element rather than no output.
        /// </summary>
        public void Write5_ConflictingApplications(object o)
        {
            base.WriteStartDocument();
            if (o == null)
            {
                base.WriteEmptyTag(@"ConflictingApplications", @"");
                return;
            }
            base.TopLevelElement();
            this.Write4_ConflictingApplications(@"ConflictingApplications", @"", ((ConflictingApplications)o), false, false);
        }

        /// <summary>
        /// A null object writes nothing unless isNullable asks for a nil tag, and every caller here
        /// passes false. With needType false, the runtime type must be exactly
        /// ConflictingApplications, or an exception naming the object is thrown.
        /// </summary>
        private void Write4_ConflictingApplications(string name, string ns, ConflictingApplications o, bool isNullable, bool needType)
        {
			if ((o == null))
			{
				if (isNullable) base.WriteNullTagLiteral(name, ns);
				return;
			}
			Type type;
			if ((needType == false))
			{
				type = o.GetType();
				if ((type != typeof(ConflictingApplications))) throw base.CreateUnknownTypeException(o);
            }
			base.WriteStartElement(name, ns, o, false, null);
			if (needType) base.WriteXsiType(@"ConflictingApplications", @"");
			// Revision and Interval are written unconditionally, so 0 appears as
			// <Revision>0</Revision>. XmlConvert produces culture-independent digits.
			base.WriteElementStringRaw(@"Revision", @"", System.Xml.XmlConvert.ToString(((ushort)o.Revision)));
			base.WriteElementStringRaw(@"Interval", @"", System.Xml.XmlConvert.ToString(((ushort)o.Interval)));
			// A null Content list writes no entries instead of failing. Null items inside the list
			// are skipped by Write3, because isNullable is false.
			List<ConflictingApplication> list = ((List<ConflictingApplication>)o.Content);
			if ((list != null))
			{
				for (int index = 0; (index < list.Count); index++)
				{
					this.Write3_ConflictingApplication(@"ConflictingApplication", @"", ((ConflictingApplication)list[index]), false, false);
                }
			}
			base.WriteEndElement(o);
        }

        /// <summary>
        /// Writes the children in the fixed order Id, GuiName, OEM, OS, Type, Shutdown, Restart,
        /// then one Component element per list entry. Here Type is a child element, whereas
        /// Component writes Type as an attribute.
        /// </summary>
        private void Write3_ConflictingApplication(string name, string ns, ConflictingApplication o, bool isNullable, bool needType)
        {
			if ((o == null))
			{
				if (isNullable) base.WriteNullTagLiteral(name, ns);
				return;
			}
			Type type;
			if ((needType == false))
			{
				type = o.GetType();
				if ((type != typeof(ConflictingApplication))) throw base.CreateUnknownTypeException(o);
            }
			base.WriteStartElement(name, ns, o, false, null);
			if (needType) base.WriteXsiType(@"ConflictingApplication", @"");
			base.WriteElementStringRaw(@"Id", @"", System.Xml.XmlConvert.ToString(((ushort)o.Id)));
			// WriteElementString leaves the element out when the value is null, so unset string
			// properties produce no element.
			base.WriteElementString(@"GuiName", @"", ((string)o.GuiName));
			base.WriteElementString(@"OEM", @"", ((string)o.Oem));
			base.WriteElementString(@"OS", @"", ((string)o.Os));
			base.WriteElementString(@"Type", @"", ((string)o.TypeString));
			base.WriteElementString(@"Shutdown", @"", ((string)o.ShutdownString));
			base.WriteElementString(@"Restart", @"", ((string)o.RestartString));
			List<Component> list = ((List<Component>)o.Content);
			if ((list != null))
			{
				for (int index = 0; (index < list.Count); index++)
				{
					this.Write2_Component(@"Component", @"", ((Component)list[index]), false, false);
                }
			}
			base.WriteEndElement(o);
        }

        /// <summary>
        /// Component's Type is written first as an attribute, because attributes can only be added
        /// while the start tag is still open, before any child element.
        /// </summary>
        private void Write2_Component(string name, string ns, Component o, bool isNullable, bool needType)
        {
			if ((o == null))
			{
				if (isNullable) base.WriteNullTagLiteral(name, ns);
				return;
			}
			Type type;
			if ((needType == false))
			{
				type = o.GetType();
				if ((type != typeof(Component))) throw base.CreateUnknownTypeException(o);
            }
			base.WriteStartElement(name, ns, o, false, null);
			if (needType) base.WriteXsiType(@"Component", @"");
			// TypeString is never null, so the attribute is always present, and for None its value
			// is empty.
			base.WriteAttribute(@"Type", @"", ((string)o.TypeString));
			base.WriteElementString(@"Name", @"", ((string)o.Name));
			List<string> list = ((List<string>)o.Versions);
			if ((list != null))
			{
				// Each version becomes a separate Version element in list order, and a null entry
				// writes nothing.
				for (int index = 0; (index < list.Count); index++)
				{
					base.WriteElementString(@"Version", @"", ((string)list[index]));
                }
			}
			base.WriteElementString(@"Shutdown", @"", ((string)o.ShutdownString));
			// SdOrderString and RsOrderString return null for 0, so an order of 0 leaves no
			// element, while SdOrder 2 writes <SdOrder>2</SdOrder>.
			base.WriteElementString(@"SdOrder", @"", ((string)o.SdOrderString));
			base.WriteElementString(@"Restart", @"", ((string)o.RestartString));
			base.WriteElementString(@"RsOrder", @"", ((string)o.RsOrderString));
			base.WriteEndElement(o);
        }

        /// <summary>
        /// No callbacks for additional types are registered, because every type here is written by
        /// the methods above.
        /// </summary>
        protected override void InitCallbacks()
        {
        }
    }
    

    /// <summary>
    /// Reads the tree back level by level. Names are compared with (object)==, which is reference
    /// equality. This only matches because InitIDs stored the name-table instances, and the reader
    /// returns those same instances for LocalName and NamespaceURI.
    /// </summary>
    public class XmlSerializationReaderConflictingApplications : System.Xml.Serialization.XmlSerializationReader
    {
        /// <summary>
        /// Name-table strings used for reference comparison. They stay null until InitIDs runs, and
        /// until then no element name can match.
        /// </summary>
        private string id1_ConflictingApplications;
        private string id4_Interval;
        private string id15_Version;
        private string id5_ConflictingApplication;
        private string id8_OEM;
        private string id9_OS;
        private string id16_SdOrder;
        private string id10_Type;
        private string id2_Item;
        private string id11_Shutdown;
        private string id14_Name;
        private string id3_Revision;
        private string id7_GuiName;
        private string id12_Restart;
        private string id13_Component;
        private string id6_Id;
        private string id17_RsOrder;

        /// <summary>
        /// Moves past whitespace and declarations to the first content node. A root element with
        /// any other name or namespace throws. A non-element, such as end of input, goes to
        /// UnknownNode and null is returned.
        /// </summary>
        public object Read5_ConflictingApplications()
        {
			object result = null;
			Reader.MoveToContent();
			if ((Reader.NodeType == System.Xml.XmlNodeType.Element))
			{
				if (((object)Reader.LocalName == (object)id1_ConflictingApplications) && ((object)Reader.NamespaceURI == (object)id2_Item))
				{
					result = this.Read4_ConflictingApplications(false, true);
				}
				else
				{
					throw base.CreateUnknownNodeException();
                }
            }
			else
			{
				UnknownNode(null, @":ConflictingApplications");
            }
			return ((object)result);
		}
		
        /// <summary>
        /// Every caller passes isNullable false, so ReadNull is never consulted. checkType is true,
        /// so an xsi:type attribute, if present, must name ConflictingApplications or an exception
        /// is thrown.
        /// </summary>
        private ConflictingApplications Read4_ConflictingApplications(bool isNullable, bool checkType)
        {
			System.Xml.XmlQualifiedName xsiType = (checkType ? this.GetXsiType() : null);
			bool isNull = false;
			if (isNullable) isNull = this.ReadNull();
			if (((checkType) && ((xsiType != null))))
			{
				if (((((object)xsiType.Name != (object)id1_ConflictingApplications)) || (((object)xsiType.Namespace != (object)id2_Item))))
				{
					throw base.CreateUnknownTypeException(xsiType);
                }
            }
			if ((isNull == true))
			{
				return null;
            }
			ConflictingApplications result = new ConflictingApplications();
			// Entries are appended straight into result.Content, so a list has to exist before the
			// loop starts.
			if ((result.Content == null))
			{
				result.Content = new System.Collections.Generic.List<ConflictingApplication>();
            }
			System.Collections.Generic.List<ConflictingApplication> list = result.Content;
			// One flag per single-valued child: [0] for Revision and [1] for Interval. A second
			// Revision finds its flag set, matches no branch and goes to UnknownNode, so the first
			// value wins.
			bool[] paramsRead = new bool[3];
			// Every attribute except xmlns declarations is passed to UnknownNode and ignored,
			// because the root has no mapped attributes.
			while (Reader.MoveToNextAttribute())
			{
				if (!IsXmlnsAttribute(Reader.Name))
				{
					UnknownNode((object) result);
                }
            }
            Reader.MoveToElement();
            // <ConflictingApplications/> has no end tag, so it is skipped and returned with
            // defaults: Revision 0, Interval 0 and no entries.
            if (Reader.IsEmptyElement)
            {
                Reader.Skip();
                return result;
            }
            Reader.ReadStartElement();
			Reader.MoveToContent();
			int whileIterations = 0;
			// The counters let CheckReaderCount detect a loop in which the reader stops advancing,
			// instead of spinning forever.
			int readerCount = ReaderCount;
			// Children may appear in any order. The loop runs until the parent's end tag or the
			// end of input.
			while (((Reader.NodeType != System.Xml.XmlNodeType.EndElement) && ((Reader.NodeType != System.Xml.XmlNodeType.None))))
			{
				if ((Reader.NodeType == System.Xml.XmlNodeType.Element))
				{
					if (((!paramsRead[0]) && ((object)Reader.LocalName == (object)id3_Revision) && ((object)Reader.NamespaceURI == (object)id2_Item)))
					{
						// XmlConvert.ToUInt16 throws on non-numeric or out-of-range text such as
						// "70000", unlike Component's order fields, which fall back to 0.
						result.Revision = System.Xml.XmlConvert.ToUInt16(Reader.ReadElementString());
						paramsRead[0] = true;
					}
					else
					{
						if (((!paramsRead[1]) && ((object)Reader.LocalName == (object)id4_Interval) && ((object)Reader.NamespaceURI == (object)id2_Item)))
						{
							result.Interval = System.Xml.XmlConvert.ToUInt16(Reader.ReadElementString());
							paramsRead[1] = true;
						}
						else
						{
							if ((((object)Reader.LocalName == (object)id5_ConflictingApplication) && ((object)Reader.NamespaceURI == (object)id2_Item)))
							{
								if ((list == null))
								{
									Reader.Skip();
                                }
								else
								{
									// Read3 consumes the whole child element through its end tag,
									// so the loop continues at the next sibling.
									list.Add(this.Read3_ConflictingApplication(false, true));
                                }
                            }
							else
							{
								UnknownNode((object) result, @":Revision, :Interval, :ConflictingApplication");
                            }
                        }
                    }
                }
				else
				{
					// Non-element content, such as text directly inside the root, is also handed
					// to UnknownNode.
					UnknownNode((object) result, @":Revision, :Interval, :ConflictingApplication");
                }
				Reader.MoveToContent();
				CheckReaderCount(ref whileIterations, ref readerCount);
			}
            // Consumes the root's end tag so that the reader is positioned after the document
            // element.
            ReadEndElement();
            return ((ConflictingApplications)result);
        }

        /// <summary>
        /// Same pattern as Read4, one level down. Type, Shutdown and Restart text goes to the
        /// entry's string setters without any checking here.
        /// </summary>
        private ConflictingApplication Read3_ConflictingApplication(bool isNullable, bool checkType)
        {
			System.Xml.XmlQualifiedName xsiType = (checkType ? this.GetXsiType() : null);
			bool isNull = false;
			if (isNullable) isNull = this.ReadNull();
			if (((checkType) && ((xsiType != null))))
			{
				if (((((object)xsiType.Name != (object)id5_ConflictingApplication)) || (((object)xsiType.Namespace != (object)id2_Item))))
				{
					throw base.CreateUnknownTypeException(xsiType);
                }
            }
			if ((isNull == true))
			{
				return null;
            }
			ConflictingApplication result = new ConflictingApplication();
			if ((result.Content == null))
			{
				result.Content = new System.Collections.Generic.List<Component>();
            }
			System.Collections.Generic.List<Component> list = result.Content;
			// Flags [0] to [6] guard Id, GuiName, OEM, OS, Type, Shutdown and Restart in that
			// order. Component repeats and has no flag. A duplicate of a flagged element falls
			// through to UnknownNode.
			bool[] paramsRead = new bool[8];
			while (Reader.MoveToNextAttribute())
			{
				if (!IsXmlnsAttribute(Reader.Name))
				{
					UnknownNode((object) result);
                }
            }
            Reader.MoveToElement();
            if (Reader.IsEmptyElement)
            {
                Reader.Skip();
                return result;
            }
            Reader.ReadStartElement();
			Reader.MoveToContent();
			int whileIterations = 0;
			int readerCount = ReaderCount;
			while (((Reader.NodeType != System.Xml.XmlNodeType.EndElement) && ((Reader.NodeType != System.Xml.XmlNodeType.None))))
			{
				if ((Reader.NodeType == System.Xml.XmlNodeType.Element))
				{
					if (((!paramsRead[0]) && ((object)Reader.LocalName == (object)id6_Id) && ((object)Reader.NamespaceURI == (object)id2_Item)))
					{
						// A non-numeric or out-of-range Id aborts deserialization with an
						// exception from XmlConvert.
						result.Id = System.Xml.XmlConvert.ToUInt16(Reader.ReadElementString());
						paramsRead[0] = true;
					}
					else
					{
						if (((!paramsRead[1]) && ((object)Reader.LocalName == (object)id7_GuiName) && ((object)Reader.NamespaceURI == (object)id2_Item)))
						{
							// ReadElementString returns an empty string for an empty element and
							// throws if the element contains child elements.
							result.GuiName = Reader.ReadElementString();
							paramsRead[1] = true;
						}
						else
						{
							if (((!paramsRead[2]) && ((object)Reader.LocalName == (object)id8_OEM) && ((object)Reader.NamespaceURI == (object)id2_Item)))
							{
								result.Oem = Reader.ReadElementString();
								paramsRead[2] = true;
							}
							else
							{
								if (((!paramsRead[3]) && ((object)Reader.LocalName == (object)id9_OS) && ((object)Reader.NamespaceURI == (object)id2_Item)))
								{
									result.Os = Reader.ReadElementString();
									paramsRead[3] = true;
								}
								else
								{
									if (((!paramsRead[4]) && ((object)Reader.LocalName == (object)id10_Type) && ((object)Reader.NamespaceURI == (object)id2_Item)))
									{
										result.TypeString = Reader.ReadElementString();
										paramsRead[4] = true;
									}
									else
									{
										if (((!paramsRead[5]) && ((object)Reader.LocalName == (object)id11_Shutdown) && ((object)Reader.NamespaceURI == (object)id2_Item)))
										{
											result.ShutdownString = Reader.ReadElementString();
											paramsRead[5] = true;
										}
										else
										{
											if (((!paramsRead[6]) && ((object)Reader.LocalName == (object)id12_Restart) && ((object)Reader.NamespaceURI == (object)id2_Item)))
											{
												result.RestartString = Reader.ReadElementString();
												paramsRead[6] = true;
											}
											else
											{
												if ((((object)Reader.LocalName == (object)id13_Component) && ((object)Reader.NamespaceURI == (object)id2_Item)))
												{
													if ((list == null))
													{
														Reader.Skip();
                                                    }
													else
													{
														// Components are appended in document order, and
														// each one is fully consumed by Read2.
														list.Add(this.Read2_Component(false, true));
                                                    }
                                                }
												else
												{
													UnknownNode((object) result, @":Id, :GuiName, :OEM, :OS, :Type, :Shutdown, :Restart, :Component");
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
				else
				{
					UnknownNode((object) result, @":Id, :GuiName, :OEM, :OS, :Type, :Shutdown, :Restart, :Component");
                }
				Reader.MoveToContent();
				CheckReaderCount(ref whileIterations, ref readerCount);
			}
            ReadEndElement();
            return ((ConflictingApplication)result);
        }

        /// <summary>
        /// Unlike the other levels, Component reads an attribute before its children. Flag [0]
        /// belongs to the Type attribute, [1] to Name, and [3] to [6] to Shutdown, SdOrder, Restart
        /// and RsOrder.
        /// </summary>
        private Component Read2_Component(bool isNullable, bool checkType)
        {
			System.Xml.XmlQualifiedName xsiType = (checkType ? this.GetXsiType() : null);
			bool isNull = false;
			if (isNullable) isNull = this.ReadNull();
			if (((checkType) && ((xsiType != null))))
			{
				if (((((object)xsiType.Name != (object)id13_Component)) || (((object)xsiType.Namespace != (object)id2_Item))))
				{
					throw base.CreateUnknownTypeException(xsiType);
                }
            }
			if ((isNull == true))
			{
				return null;
            }
			Component result = new Component();
			if ((result.Versions == null))
			{
				result.Versions = new System.Collections.Generic.List<string>();
            }
			System.Collections.Generic.List<string> list = result.Versions;
			bool[] paramsRead = new bool[7];
			while (Reader.MoveToNextAttribute())
			{
				if (((!paramsRead[0]) && (((object)Reader.LocalName == (object)id10_Type) && ((object)Reader.NamespaceURI == (object)id2_Item))))
				{
					// The attribute text is mapped by TypeString, so Type="service" in lowercase
					// becomes None.
					result.TypeString = Reader.Value;
					paramsRead[0] = true;
				}
				else
				{
					if (!IsXmlnsAttribute(Reader.Name))
					{
						UnknownNode((object) result, @":Type");
                    }
                }
            }
            Reader.MoveToElement();
            if (Reader.IsEmptyElement)
            {
                Reader.Skip();
                return result;
            }
            Reader.ReadStartElement();
			Reader.MoveToContent();
			int whileIterations = 0;
			int readerCount = ReaderCount;
			while (((Reader.NodeType != System.Xml.XmlNodeType.EndElement) && ((Reader.NodeType != System.Xml.XmlNodeType.None))))
			{
				if ((Reader.NodeType == System.Xml.XmlNodeType.Element))
				{
					if (((!paramsRead[1]) && ((object)Reader.LocalName == (object)id14_Name) && ((object)Reader.NamespaceURI == (object)id2_Item)))
					{
						result.Name = Reader.ReadElementString();
						paramsRead[1] = true;
					}
					else
					{
						// Version has no flag, so every Version element is appended. For example,
						// two Version elements give a two-item list.
						if ((((object)Reader.LocalName == (object)id15_Version) && ((object)Reader.NamespaceURI == (object)id2_Item)))
						{
							list.Add(Reader.ReadElementString());
						}
						else
						{
							if (((!paramsRead[3]) && ((object)Reader.LocalName == (object)id11_Shutdown) && ((object)Reader.NamespaceURI == (object)id2_Item)))
							{
								result.ShutdownString = Reader.ReadElementString();
								paramsRead[3] = true;
							}
							else
							{
								if (((!paramsRead[4]) && ((object)Reader.LocalName == (object)id16_SdOrder) && ((object)Reader.NamespaceURI == (object)id2_Item)))
								{
									// SdOrderString parses leniently, so "abc" or "70000" becomes
									// 0 instead of throwing.
									result.SdOrderString = Reader.ReadElementString();
									paramsRead[4] = true;
								}
								else
								{
									if (((!paramsRead[5]) && ((object)Reader.LocalName == (object)id12_Restart) && ((object)Reader.NamespaceURI == (object)id2_Item)))
									{
										result.RestartString = Reader.ReadElementString();
										paramsRead[5] = true;
									}
									else
									{
										if (((!paramsRead[6]) && ((object)Reader.LocalName == (object)id17_RsOrder) && ((object)Reader.NamespaceURI == (object)id2_Item)))
										{
											// RsOrder follows the same lenient parsing, where
											// unparsable text yields 0.
											result.RsOrderString = Reader.ReadElementString();
											paramsRead[6] = true;
										}
										else
										{
											UnknownNode((object) result, @":Name, :Version, :Shutdown, :SdOrder, :Restart, :RsOrder");
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
				else
				{
					UnknownNode((object) result, @":Name, :Version, :Shutdown, :SdOrder, :Restart, :RsOrder");
                }
				Reader.MoveToContent();
				CheckReaderCount(ref whileIterations, ref readerCount);
			}
            ReadEndElement();
            return ((Component)result);
        }

        /// <summary>
        /// No read callbacks for additional types are registered.
        /// </summary>
        protected override void InitCallbacks()
        {
        }

        /// <summary>
        /// Adding each name to Reader.NameTable returns its shared instance, which the reader also
        /// returns for matching names. This must run against the same reader the Read methods use,
        /// or every reference comparison fails.
        /// </summary>
        protected override void InitIDs()
        {
            id1_ConflictingApplications = Reader.NameTable.Add(@"ConflictingApplications");
            id4_Interval = Reader.NameTable.Add(@"Interval");
            id15_Version = Reader.NameTable.Add(@"Version");
            id5_ConflictingApplication = Reader.NameTable.Add(@"ConflictingApplication");
            id8_OEM = Reader.NameTable.Add(@"OEM");
            id9_OS = Reader.NameTable.Add(@"OS");
            id16_SdOrder = Reader.NameTable.Add(@"SdOrder");
            id10_Type = Reader.NameTable.Add(@"Type");
            id2_Item = Reader.NameTable.Add(@"");
            id11_Shutdown = Reader.NameTable.Add(@"Shutdown");
            id14_Name = Reader.NameTable.Add(@"Name");
            id3_Revision = Reader.NameTable.Add(@"Revision");
            id7_GuiName = Reader.NameTable.Add(@"GuiName");
            id12_Restart = Reader.NameTable.Add(@"Restart");
            id13_Component = Reader.NameTable.Add(@"Component");
            id6_Id = Reader.NameTable.Add(@"Id");
            id17_RsOrder = Reader.NameTable.Add(@"RsOrder");
        }    
    }

    /// <summary>
    /// Overrides the factory hooks so that XmlSerializer's Serialize and Deserialize run the
    /// explicit reader and writer above.
    /// </summary>
    public abstract class XmlSerializer1 : System.Xml.Serialization.XmlSerializer
    {
        protected override XmlSerializationReader CreateReader()
        {
            return new XmlSerializationReaderConflictingApplications();
        }

        protected override XmlSerializationWriter CreateWriter()
        {
            return new XmlSerializationWriterConflictingApplications();
        }
    }

    /// <summary>
    /// The casts in Serialize and Deserialize rely on receiving the reader and writer created by
    /// XmlSerializer1.
    /// </summary>
    public sealed class ConflictingApplicationsSerializer : XmlSerializer1
    {
        /// <summary>
        /// Accepts only a ConflictingApplications start element with an empty namespace URI.
        /// IsStartElement first moves past whitespace and declarations.
        /// </summary>
        public override System.Boolean CanDeserialize(System.Xml.XmlReader xmlReader)
        {
            return xmlReader.IsStartElement(@"ConflictingApplications", @"");
        }

        /// <summary>
        /// Delegates to Write5, so a null object produces an empty root element rather than an
        /// exception.
        /// </summary>
        protected override void Serialize(object objectToSerialize, System.Xml.Serialization.XmlSerializationWriter writer)
        {
            ((XmlSerializationWriterConflictingApplications)writer).Write5_ConflictingApplications(objectToSerialize);
        }

        protected override object Deserialize(System.Xml.Serialization.XmlSerializationReader reader)
        {
            return ((XmlSerializationReaderConflictingApplications)reader).Read5_ConflictingApplications();
        }
    }

    /// <summary>
    /// Exposes the same reader, writer and serializer through XmlSerializerImplementation. Only the
    /// ConflictingApplications type is supported.
    /// </summary>
    public class XmlSerializerContract : global::System.Xml.Serialization.XmlSerializerImplementation
    {
        System.Collections.Hashtable readMethods = null;
        /// <summary>
        /// Each access creates a new reader, so instances are never shared between calls.
        /// </summary>
        public override global::System.Xml.Serialization.XmlSerializationReader Reader { get { return new XmlSerializationReaderConflictingApplications(); } }
        public override global::System.Collections.Hashtable ReadMethods
        {
            get
            {
                // Built on first use: the table is filled in a local and assigned only when
                // complete, so a concurrent caller sees either null or a full table. A race can at
                // worst build two equal tables.
                if (readMethods == null) {
                    System.Collections.Hashtable _tmp = new System.Collections.Hashtable();
                    // The same key is used in WriteMethods and TypedSerializers, and the value
                    // names the method to call.
                    _tmp[@"Galrotro.ConflictingApplicationsManager.ConflictingApplications::ConflictingApplications:False:"] = @"Read5_ConflictingApplications";

                    if (readMethods == null) readMethods = _tmp;
                }
                return readMethods;
            }
        }

        System.Collections.Hashtable writeMethods = null;
        /// <summary>
        /// Like Reader, this returns a new writer on every access.
        /// </summary>
        public override global::System.Xml.Serialization.XmlSerializationWriter Writer { get { return new XmlSerializationWriterConflictingApplications(); } }
        public override global::System.Collections.Hashtable WriteMethods
        {
            get
            {
                if (writeMethods == null) {
                    global::System.Collections.Hashtable _tmp = new System.Collections.Hashtable();
                    _tmp[@"Galrotro.ConflictingApplicationsManager.ConflictingApplications::ConflictingApplications:False:"] = @"Write5_ConflictingApplications";

                    if (writeMethods == null) writeMethods = _tmp;
                }
                return writeMethods;
            }
        }

        System.Collections.Hashtable typedSerializers = null;
        public override global::System.Collections.Hashtable TypedSerializers
        {
            get
            {
                if (typedSerializers == null) {
                    System.Collections.Hashtable _tmp = new System.Collections.Hashtable();
                    // Holds one shared serializer instance, whereas GetSerializer creates a new
                    // one on every call.
                    _tmp.Add(@"Galrotro.ConflictingApplicationsManager.ConflictingApplications::ConflictingApplications:False:", new ConflictingApplicationsSerializer());

                    if (typedSerializers == null) typedSerializers = _tmp;
                }
                return typedSerializers;
            }
        }

        /// <summary>
        /// Only the exact ConflictingApplications type is accepted, so derived or other types get
        /// false.
        /// </summary>
        public override System.Boolean CanSerialize(System.Type type)
        {
            if (type == typeof(ConflictingApplications)) return true;
            return false;
        }

        public override System.Xml.Serialization.XmlSerializer GetSerializer(System.Type type)
        {
            // Any other type gets null rather than an exception.
            if (type == typeof(ConflictingApplications)) return new ConflictingApplicationsSerializer();
            return null;
        }
    }
}
