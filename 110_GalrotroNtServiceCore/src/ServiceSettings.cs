/*
 * Reads service settings XML into a ServiceSettings object. The root ServiceSettings element holds
 * Setting elements, each with Domain, User, Revision, Type, and Deactivated and Ignored lists of
 * Id values. XmlSerializationReaderServiceSettings walks the document with one method per element
 * level. ServiceSettingsSerializer and the abstract XmlSerializer1 plug that reader and
 * XmlSerializationWriterServiceSettings into XmlSerializer, and XmlSerializerContract lists them
 * under a single type key for ServiceSettings.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Galrotro.NtServiceCore
{
	internal class XmlSerializationReaderServiceSettings : XmlSerializationReader
	{
		/// <summary>
		/// Each name is stored as the instance held by the reader's name table, and the read
		/// methods compare element names against these fields. All fields must be set before any
		/// Read method runs, or every name check fails.
		/// </summary>
		protected override void InitIDs()
		{
			id4_Domain = base.Reader.NameTable.Add("Domain");
			id10_Ignored = base.Reader.NameTable.Add("Ignored");
			id8_Deactivated = base.Reader.NameTable.Add("Deactivated");
			id6_Revision = base.Reader.NameTable.Add("Revision");
			id1_ServiceSettings = base.Reader.NameTable.Add("ServiceSettings");
			id2_Item = base.Reader.NameTable.Add("");
			id9_Id = base.Reader.NameTable.Add("Id");
			id5_User = base.Reader.NameTable.Add("User");
			id7_Type = base.Reader.NameTable.Add("Type");
			id3_Setting = base.Reader.NameTable.Add("Setting");
		}

		#region InitCallbacks
		protected override void InitCallbacks()
		{
		}
		#endregion

		/// <summary>
		/// Entry point for Deserialize. It skips to the first content node and reads it when it is
		/// a ServiceSettings element in the id2_Item namespace. Any other element throws; a
		/// non-element goes to UnknownNode, and null is returned.
		/// </summary>
		public object Read5_ServiceSettings()
		{
			object result = null;
			Reader.MoveToContent();
			if (Reader.NodeType == System.Xml.XmlNodeType.Element)
			{
				if (Reader.LocalName == id1_ServiceSettings && Reader.NamespaceURI == id2_Item)
				{
					result = Read4_ServiceSettings(false, true);
				}
				else
				{
					throw CreateUnknownNodeException();
				}
			}
			else
			{
				UnknownNode(null, ":ServiceSettings");
			}
			return result;
		}

		/// <summary>
		/// An xsi:type, when present, must name ServiceSettings in the id2_Item namespace, or an
		/// exception is thrown. Attributes other than xmlns declarations go to UnknownNode. An
		/// empty element yields an object with an empty Content list.
		/// </summary>
		private ServiceSettings Read4_ServiceSettings(bool isNullable, bool checkType)
		{
			System.Xml.XmlQualifiedName xsiType = checkType ? GetXsiType() : null;
			bool isNull = false;
			if (isNullable) isNull = ReadNull();
			if (checkType)
			{
				if (xsiType == null || ((object)((System.Xml.XmlQualifiedName)(xsiType)) == (object)((System.Xml.XmlQualifiedName)(null))))
				{
				}
				else
				{
					if (xsiType.Name != id1_ServiceSettings || xsiType.Namespace != id2_Item)
						throw CreateUnknownTypeException(xsiType);
				}
			}
			if (isNull) return null;
			ServiceSettings o;
			o = new ServiceSettings();
			if (o.Content == null)
			{
				o.Content = new List<Setting>();
			}
			List<Setting> a_59_0_0 = o.Content;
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
			int whileIterations3 = 0;
			int readerCount5 = ReaderCount;
			// Reads children until the closing tag or the end of input. Each Setting child is read
			// whole by Read3_Setting, and other nodes go to UnknownNode. MoveToContent then skips
			// whitespace and comments.
			while (Reader.NodeType != System.Xml.XmlNodeType.EndElement && Reader.NodeType != System.Xml.XmlNodeType.None)
			{
				if (Reader.NodeType == System.Xml.XmlNodeType.Element)
				{
					if (Reader.LocalName == id3_Setting && Reader.NamespaceURI == id2_Item)
					{
						if (a_59_0_0 == null)
						{
							Reader.Skip();
						}
						else a_59_0_0.Add(Read3_Setting(false, true));
					}
					else
					{
						UnknownNode(o, ":Setting");
					}
				}
				else
				{
					UnknownNode(o, ":Setting");
				}
				Reader.MoveToContent();
				CheckReaderCount(ref whileIterations3, ref readerCount5);
			}
			ReadEndElement();
			return o;
		}

		/// <summary>
		/// Reads one Setting. Domain, User, Revision and Type are each taken once, tracked in
		/// paramsRead slots 0 to 3, so a second Domain element fails its branch and reaches
		/// UnknownNode. Deactivated and Ignored may repeat and keep appending to the same list: a
		/// Deactivated with Id 3 followed by another with Id 5 gives the list 3, 5.
		/// </summary>
		private Setting Read3_Setting(bool isNullable, bool checkType)
		{
			System.Xml.XmlQualifiedName xsiType = checkType ? GetXsiType() : null;
			bool isNull = false;
			if (isNullable) isNull = ReadNull();
			if (checkType)
			{
				if (xsiType == null || ((object)((System.Xml.XmlQualifiedName)(xsiType)) == (object)((System.Xml.XmlQualifiedName)(null))))
				{
				}
				else
				{
					if (xsiType.Name != id3_Setting || xsiType.Namespace != id2_Item)
						throw CreateUnknownTypeException(xsiType);
				}
			}
			if (isNull) return null;
			Setting o;
			o = new Setting();
			// Both lists start empty, so a Setting without Deactivated or Ignored elements has
			// empty lists rather than null.
			if (o.Deactivated == null)
			{
				o.Deactivated = new List<ushort>();
			}
			List<ushort> a_16_0_0 = o.Deactivated;
			if (o.Ignored == null)
			{
				o.Ignored = new List<ushort>();
			}
			List<ushort> a_42_0_0 = o.Ignored;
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
			int whileIterations11 = 0;
			int readerCount13 = ReaderCount;
			while (Reader.NodeType != System.Xml.XmlNodeType.EndElement && Reader.NodeType != System.Xml.XmlNodeType.None)
			{
				if (Reader.NodeType == System.Xml.XmlNodeType.Element)
				{
					if (!paramsRead[0] && Reader.LocalName == id4_Domain && Reader.NamespaceURI == id2_Item)
					{
						o.Domain = Reader.ReadElementString();
						paramsRead[0] = true;
					}
					else if (!paramsRead[1] && Reader.LocalName == id5_User && Reader.NamespaceURI == id2_Item)
					{
						o.User = Reader.ReadElementString();
						paramsRead[1] = true;
					}
					else if (!paramsRead[2] && Reader.LocalName == id6_Revision && Reader.NamespaceURI == id2_Item)
					{
						// Revision must be an integer from 0 to 65535; a value such as 70000, or
						// non-numeric text, makes XmlConvert.ToUInt16 throw.
						o.Revision = System.Xml.XmlConvert.ToUInt16(Reader.ReadElementString());
						paramsRead[2] = true;
					}
					else if (!paramsRead[3] && Reader.LocalName == id7_Type && Reader.NamespaceURI == id2_Item)
					{
						// The Type text must match an enum name exactly, including case.
						o.Type = Read1_TypeEnum(Reader.ReadElementString());
						paramsRead[3] = true;
					}
					else if (Reader.LocalName == id8_Deactivated && Reader.NamespaceURI == id2_Item)
					{
						// An element marked xsi:nil is consumed by ReadNull and leaves the list
						// unchanged.
						if (!ReadNull())
						{
							if (o.Deactivated == null)
							{
								o.Deactivated = new List<ushort>();
							}
							List<ushort> a_16_0 = o.Deactivated;
							if (Reader.IsEmptyElement)
							{
								Reader.Skip();
							}
							else
							{
								Reader.ReadStartElement();
								Reader.MoveToContent();
								int whileIterations7 = 0;
								int readerCount9 = ReaderCount;
								while (Reader.NodeType != System.Xml.XmlNodeType.EndElement && Reader.NodeType != System.Xml.XmlNodeType.None)
								{
									if (Reader.NodeType == System.Xml.XmlNodeType.Element)
									{
										if (Reader.LocalName == id9_Id && Reader.NamespaceURI == id2_Item)
										{
											// Each Id child adds one value, also parsed as an
											// unsigned 16-bit number; children with other names go
											// to UnknownNode.
											a_16_0.Add(System.Xml.XmlConvert.ToUInt16(Reader.ReadElementString()));
										}
										else
										{
											UnknownNode(null, ":Id");
										}
									}
									else
									{
										UnknownNode(null, ":Id");
									}
									Reader.MoveToContent();
									CheckReaderCount(ref whileIterations7, ref readerCount9);
								}
								ReadEndElement();
							}
						}
					}
					else if (Reader.LocalName == id10_Ignored && Reader.NamespaceURI == id2_Item)
					{
						if (!ReadNull())
						{
							if (o.Ignored == null)
							{
								o.Ignored = new List<ushort>();
							}
							List<ushort> a_42_0 = o.Ignored;
							if (Reader.IsEmptyElement)
							{
								Reader.Skip();
							}
							else
							{
								Reader.ReadStartElement();
								Reader.MoveToContent();
								int whileIterations11_loop = 0;
								int readerCount13_loop = ReaderCount;
								while (Reader.NodeType != System.Xml.XmlNodeType.EndElement && Reader.NodeType != System.Xml.XmlNodeType.None)
								{
									if (Reader.NodeType == System.Xml.XmlNodeType.Element)
									{
										if (Reader.LocalName == id9_Id && Reader.NamespaceURI == id2_Item)
										{
											// Follows the same rules as the Deactivated block, but
											// appends to Ignored.
											a_42_0.Add(System.Xml.XmlConvert.ToUInt16(Reader.ReadElementString()));
										}
										else
										{
											UnknownNode(null, ":Id");
										}
									}
									else
									{
										UnknownNode(null, ":Id");
									}
									Reader.MoveToContent();
									CheckReaderCount(ref whileIterations11_loop, ref readerCount13_loop);
								}
								ReadEndElement();
							}
						}
					}
					else
					{
						UnknownNode(o, ":Domain, :User, :Revision, :Type, :Deactivated, :Ignored");
					}
				}
				else
				{
					UnknownNode(o, ":Domain, :User, :Revision, :Type, :Deactivated, :Ignored");
				}
				Reader.MoveToContent();
				CheckReaderCount(ref whileIterations11, ref readerCount13);
			}
			ReadEndElement();
			return o;
		}

		/// <summary>
		/// Any string other than the three listed, for example "notify", throws the exception from
		/// CreateUnknownConstantException.
		/// </summary>
		private Setting.TypeEnum Read1_TypeEnum(string s)
		{
			switch (s)
			{
				case @"Notify": return Setting.TypeEnum.Notify;
				case @"Deactivate": return Setting.TypeEnum.Deactivate;
				case @"Ignore": return Setting.TypeEnum.Ignore;
			}
			throw CreateUnknownConstantException(s, typeof(Setting.TypeEnum));
		}

		private string id4_Domain;
		private string id10_Ignored;
		private string id8_Deactivated;
		private string id6_Revision;
		private string id1_ServiceSettings;
		private string id2_Item;
		private string id9_Id;
		private string id5_User;
		private string id7_Type;
		private string id3_Setting;
	}

	/// <summary>
	/// Supplies this file's reader and its matching writer to the XmlSerializer base class, which
	/// then calls the concrete serializer's Serialize or Deserialize override.
	/// </summary>
	internal abstract class XmlSerializer1 : System.Xml.Serialization.XmlSerializer
	{
		#region CreateReader
		protected override System.Xml.Serialization.XmlSerializationReader CreateReader()
		{
			return new XmlSerializationReaderServiceSettings();
		}
		#endregion

		#region CreateWriter
		protected override System.Xml.Serialization.XmlSerializationWriter CreateWriter()
		{
			return new XmlSerializationWriterServiceSettings();
		}
		#endregion
	}

	internal sealed class ServiceSettingsSerializer : XmlSerializer1
	{
		/// <summary>
		/// Reports true only when the reader is at a ServiceSettings start element with the
		/// namespace given here.
		/// </summary>
		public override System.Boolean CanDeserialize(System.Xml.XmlReader xmlReader)
		{
			return xmlReader.IsStartElement(@"ServiceSettings", @"");
		}

		/// <summary>
		/// The cast holds because XmlSerializer1.CreateWriter returns exactly this type.
		/// </summary>
		protected override void Serialize(object objectToSerialize, System.Xml.Serialization.XmlSerializationWriter writer)
		{
			((XmlSerializationWriterServiceSettings)writer).Write5_ServiceSettings(objectToSerialize);
		}

		protected override object Deserialize(System.Xml.Serialization.XmlSerializationReader reader)
		{
			return ((XmlSerializationReaderServiceSettings)reader).Read5_ServiceSettings();
		}
	}


	/// <summary>
	/// Describes the available serializers to XmlSerializer through tables keyed by the type key
	/// string. Reader and Writer return a new instance on each access.
	/// </summary>
	internal class XmlSerializerContract : global::System.Xml.Serialization.XmlSerializerImplementation
	{
		#region CreateReader
		public override XmlSerializationReader Reader
		{
			get { return new XmlSerializationReaderServiceSettings(); }
		}
		#endregion

		#region CreateWriter
		public override XmlSerializationWriter Writer
		{
			get { return new XmlSerializationWriterServiceSettings(); }
		}
		#endregion

		#region ReadMethods
		System.Collections.Hashtable readMethods = null;

		public override System.Collections.Hashtable ReadMethods
		{
			get
			{
				// Filled in a local table first and stored only while the field is still null, so
				// the field only ever points to a complete table.
				if (readMethods == null)
				{
					System.Collections.Hashtable _tmp = new System.Collections.Hashtable();
					_tmp[@"Galrotro.NtServiceCore.ServiceSettings::ServiceSettings:False:"] =
						@"Read5_ServiceSettings";
					if (readMethods == null) readMethods = _tmp;
				}
				return readMethods;
			}
		}
		#endregion

		#region WriteMethods
		System.Collections.Hashtable writeMethods = null;

		public override System.Collections.Hashtable WriteMethods
		{
			get
			{
				if (writeMethods == null)
				{
					System.Collections.Hashtable _tmp = new System.Collections.Hashtable();
					_tmp[@"Galrotro.NtServiceCore.ServiceSettings::ServiceSettings:False:"] =
						@"Write5_ServiceSettings";
					if (writeMethods == null) writeMethods = _tmp;
				}
				return writeMethods;
			}
		}
		#endregion

		#region TypedSerializers
		System.Collections.Hashtable typedSerializers = null;

		public override System.Collections.Hashtable TypedSerializers
		{
			get
			{
				if (typedSerializers == null)
				{
					System.Collections.Hashtable _tmp = new System.Collections.Hashtable();
					// Unlike the method tables, this maps the key to a serializer instance that is
					// created once and reused for this contract's lifetime.
					_tmp.Add(@"Galrotro.NtServiceCore.ServiceSettings::ServiceSettings:False:",
						new ServiceSettingsSerializer());
					if (typedSerializers == null) typedSerializers = _tmp;
				}
				return typedSerializers;
			}
		}
		#endregion

		#region CanSerialize
		public override System.Boolean CanSerialize(System.Type type)
		{
			if (type == typeof(ServiceSettings)) return true;
			return false;
		}
		#endregion

		#region GetSerializer
		/// <summary>
		/// Returns a new serializer on each call for ServiceSettings and null for any other type,
		/// in line with CanSerialize.
		/// </summary>
		public override System.Xml.Serialization.XmlSerializer GetSerializer(System.Type type)
		{
			if (type == typeof(ServiceSettings)) return new ServiceSettingsSerializer();
			return null;
		}
		#endregion

	}

	[global::System.Xml.Serialization.XmlRootAttribute(ElementName = "ServiceSettings", IsNullable = false)]
	internal sealed class ServiceSettings
	{
		private List<Setting> content;

		public ServiceSettings()
		{
			content = new List<Setting>();
		}

		/// <summary>
		/// Each list item is written and read as a Setting element directly under the root, with no
		/// wrapper element.
		/// </summary>
		[XmlElement(ElementName = "Setting", IsNullable = false)]
		public List<Setting> Content
		{
			get { return content; }
			set { content = value; }
		}
	}
}
