/*
 * Turns XML into OPCO configuration objects: operator entries, feature switches, build version
 * data and APN account lists with their roaming partners. Each object reader follows the same
 * pass: check xsi:type, create the object, scan its attributes, then read child elements until the
 * end tag. Nested types go to other Read methods and enumeration text goes to string-to-value
 * converters. Apns calls Read13_WWANProfile for each APN and Read15_RoamingPartner, which calls
 * Read14_PLMN for each Plmn. All methods share the one Reader, expect it on the element's start
 * tag, and leave it past that element's end.
 */
using System.Xml;
using System.Xml.Serialization;
using System.Collections;
using Galrotro.Data;
using Galrotro.Base.Contracts;
using Galrotro.Data.OPCO;

namespace Galrotro.OPCOSerialization
{
	public partial class XmlSerializationReaderOPCO : System.Xml.Serialization.XmlSerializationReader
	{
		/// <summary>
		/// Maps each ShortcutDestination name to its bit value for ToEnum. The table is built on
		/// first access and cached in _ShortcutDestinationValues, so later reads reuse the same
		/// Hashtable. All is 7, the OR of Desktop 1, AllProgramsMenu 2 and Favorites 4.
		/// </summary>
		internal System.Collections.Hashtable ShortcutDestinationValues {
			get {
				if (_ShortcutDestinationValues == null) {
					System.Collections.Hashtable h = new System.Collections.Hashtable();
					h.Add("None", ((long)0));
					h.Add("Desktop", ((long)1));
					h.Add("AllProgramsMenu", ((long)2));
					h.Add("Favorites", ((long)4));
					h.Add("All", ((long)7));
					_ShortcutDestinationValues = h;
				}
				return _ShortcutDestinationValues;
			}
		}
		
		/// <summary>
		/// Parses ShortcutDestination text through ToEnum, which splits it on whitespace and ORs
		/// the table value of each name. For example "Desktop Favorites" gives 1 | 4 = 5, and "All"
		/// alone gives 7. A name not in the table, including one that differs only in case, makes
		/// ToEnum throw.
		/// </summary>
		private Galrotro.Data.ShortcutDestination Read17_ShortcutDestination(string s) {
			return ((Galrotro.Data.ShortcutDestination)(System.Xml.Serialization.XmlSerializationReader.ToEnum(s, this.ShortcutDestinationValues, "global::Galrotro.Data.ShortcutDestination")));
		}
		
		/// <summary>
		/// Reads an Apns element. The SwitchMarketSegment attribute is read as a boolean. Any
		/// number of APN children are read as WWANProfile entries, and at most one RoamingPartners
		/// child is read. isNullable enables xsi:nil handling and checkType enables the xsi:type
		/// test.
		/// </summary>
		private Galrotro.Data.OPCO.Apns Read16_Apns(bool isNullable, bool checkType) {
			// xsi:type is only looked up when checkType is set. Otherwise it stays null, and the
			// test below accepts it.
			System.Xml.XmlQualifiedName xsiType = checkType ? this.GetXsiType() : null;
			bool isNull = false;
			if (isNullable) isNull = ReadNull();
			// Accepts a missing xsi:type or exactly this type's name in the id2_Item namespace.
			// Any other type name, a derived one included, throws CreateUnknownTypeException.
			if (checkType) { if (xsiType == null
						|| ((object)(xsiType.Name) == (object)(this.id308_Apns)
						&& (object)(xsiType.Namespace) == (object)(this.id2_Item)))
				; else throw CreateUnknownTypeException(xsiType); }
			// The nil return comes after the type test. So a nil element carrying a foreign
			// xsi:type still throws rather than yielding null.
			if (isNull) return null;
			Galrotro.Data.OPCO.Apns o = new Galrotro.Data.OPCO.Apns();
			// The list is created before any content is read. An empty <Apns/> element therefore
			// returns an object whose ApnAccounts is an empty list, not null.
			if ((o.ApnAccounts == null)) { o.ApnAccounts = new System.Collections.Generic.List<Galrotro.Data.WWANProfile>(); }
			System.Collections.Generic.List<Galrotro.Data.WWANProfile> a_2 = (System.Collections.Generic.List<Galrotro.Data.WWANProfile>)o.ApnAccounts;
			// One flag per single-valued member, so only the first occurrence is taken. A repeated
			// attribute or element fails its !paramsRead test and falls through to UnknownNode.
			// Index 1 is never set because APN children repeat freely.
			bool[] paramsRead = new bool[3];
			while (Reader.MoveToNextAttribute()) {
				// Casting to object makes these reference comparisons. They match only when the id
				// field holds the same string instance the reader returns for the name, as it does
				// when both come from the reader's name table.
				if (!paramsRead[0] && ((object)(Reader.LocalName) == (object)(this.id309_SwitchMarketSegment) && (object)(Reader.NamespaceURI) == (object)(this.id2_Item))) {
					// XmlConvert.ToBoolean accepts "true", "false", "1" and "0". Any other text
					// throws a FormatException, which aborts the whole read.
					o.SwitchMarketSegment = System.Xml.XmlConvert.ToBoolean(Reader.Value);
					paramsRead[0] = true;
				}
				else if (!IsXmlnsAttribute(Reader.Name)) UnknownNode(o, ":SwitchMarketSegment");
			}
			// Returns from the last attribute to the element node. IsEmptyElement and
			// ReadStartElement below need the reader on the element itself.
			Reader.MoveToElement();
			// A self-closing element has no content and no end tag to read. Skip moves past it and
			// the object keeps its defaults plus the empty list.
			if (Reader.IsEmptyElement) { Reader.Skip();  return o; }
			Reader.ReadStartElement();
			// MoveToContent skips whitespace, comments and processing instructions, so the loop
			// sees the first child element or the end tag.
			Reader.MoveToContent();
			int whileIterations4 = 0;
			// ReaderCount is snapshotted so CheckReaderCount can detect an iteration that leaves
			// the reader where it was, instead of looping forever.
			int readerCount4 = ReaderCount;
			while (Reader.NodeType != System.Xml.XmlNodeType.EndElement && Reader.NodeType != System.Xml.XmlNodeType.None) {
				if (Reader.NodeType == System.Xml.XmlNodeType.Element) {
					if ((object)(Reader.LocalName) == (object)(this.id201_APN) && (object)(Reader.NamespaceURI) == (object)(this.id2_Item)) {
						// Each APN child is parsed with its own type check and appended in
						// document order. No flag guards this branch, so duplicates are kept.
						if (a_2 == null) Reader.Skip(); else a_2.Add(Read13_WWANProfile(false, true));
					}
					else if (!paramsRead[2] && (object)(Reader.LocalName) == (object)(this.id310_RoamingPartners) && (object)(Reader.NamespaceURI) == (object)(this.id2_Item)) {
						// Only the first RoamingPartners child is read. A second one is sent to
						// UnknownNode, which consumes it without changing the object.
						o.RoamingPartners = Read15_RoamingPartner(false, true);
						paramsRead[2] = true;
					}
					else UnknownNode(o, ":APN, :RoamingPartners");
				}
				else UnknownNode(o, ":APN, :RoamingPartners");
				// After a child is consumed, this skips trailing whitespace or comments before the
				// loop tests the node type again.
				Reader.MoveToContent();
				CheckReaderCount(ref whileIterations4, ref readerCount4);
			}
			// Consumes the closing tag, leaving the reader on the node after this element for the
			// caller's loop.
			ReadEndElement();
			return o;
		}
		
		/// <summary>
		/// Reads a RoamingPartner element. It accepts no attributes of its own and collects each
		/// Plmn child, in order, into the Plmn list.
		/// </summary>
		private Galrotro.Data.OPCO.RoamingPartner Read15_RoamingPartner(bool isNullable, bool checkType) {
			System.Xml.XmlQualifiedName xsiType = checkType ? this.GetXsiType() : null;
			bool isNull = false;
			if (isNullable) isNull = ReadNull();
			if (checkType) { if (xsiType == null
						|| ((object)(xsiType.Name) == (object)(this.id311_RoamingPartner)
						&& (object)(xsiType.Namespace) == (object)(this.id2_Item)))
				; else throw CreateUnknownTypeException(xsiType); }
			if (isNull) return null;
			Galrotro.Data.OPCO.RoamingPartner o = new Galrotro.Data.OPCO.RoamingPartner();
			// Created before reading, so a partner with no Plmn children still has an empty,
			// non-null list.
			if ((o.Plmn == null)) { o.Plmn = new System.Collections.Generic.List<Galrotro.Data.OPCO.PLMN>(); }
			System.Collections.Generic.List<Galrotro.Data.OPCO.PLMN> a_1 = (System.Collections.Generic.List<Galrotro.Data.OPCO.PLMN>)o.Plmn;
			while (Reader.MoveToNextAttribute()) {
				// Every attribute other than an xmlns declaration is reported through UnknownNode
				// and does not affect the object.
				if (!IsXmlnsAttribute(Reader.Name)) UnknownNode(o);
			}
			Reader.MoveToElement();
			if (Reader.IsEmptyElement) { Reader.Skip();  return o; }
			Reader.ReadStartElement();
			Reader.MoveToContent();
			int whileIterations3 = 0;
			int readerCount3 = ReaderCount;
			while (Reader.NodeType != System.Xml.XmlNodeType.EndElement && Reader.NodeType != System.Xml.XmlNodeType.None) {
				if (Reader.NodeType == System.Xml.XmlNodeType.Element) {
					if ((object)(Reader.LocalName) == (object)(this.id312_Plmn) && (object)(Reader.NamespaceURI) == (object)(this.id2_Item)) {
						// Repeated Plmn children are all appended. Each one is parsed by
						// Read14_PLMN with checkType true.
						if (a_1 == null) Reader.Skip(); else a_1.Add(Read14_PLMN(false, true));
					}
					else UnknownNode(o, ":Plmn");
				}
				else UnknownNode(o, ":Plmn");
				Reader.MoveToContent();
				CheckReaderCount(ref whileIterations3, ref readerCount3);
			}
			ReadEndElement();
			return o;
		}
		
		/// <summary>
		/// Reads a PLMN element. Its data is carried only in attributes: the one matched by
		/// id314_Op sets Plmn, and WebSessions is parsed as a boolean.
		/// </summary>
		private Galrotro.Data.OPCO.PLMN Read14_PLMN(bool isNullable, bool checkType) {
			System.Xml.XmlQualifiedName xsiType = checkType ? this.GetXsiType() : null;
			bool isNull = false;
			if (isNullable) isNull = ReadNull();
			if (checkType) { if (xsiType == null
						|| ((object)(xsiType.Name) == (object)(this.id313_PLMN)
						&& (object)(xsiType.Namespace) == (object)(this.id2_Item)))
				; else throw CreateUnknownTypeException(xsiType); }
			if (isNull) return null;
			Galrotro.Data.OPCO.PLMN o = new Galrotro.Data.OPCO.PLMN();
			bool[] paramsRead = new bool[2];
			while (Reader.MoveToNextAttribute()) {
				if (!paramsRead[0] && ((object)(Reader.LocalName) == (object)(this.id314_Op) && (object)(Reader.NamespaceURI) == (object)(this.id2_Item))) {
					// The attribute value is stored as raw text. No format or length is enforced
					// here.
					o.Plmn = Reader.Value;
					paramsRead[0] = true;
				}
				else if (!paramsRead[1] && ((object)(Reader.LocalName) == (object)(this.id161_WebSessions) && (object)(Reader.NamespaceURI) == (object)(this.id2_Item))) {
					o.WebSessions = System.Xml.XmlConvert.ToBoolean(Reader.Value);
					paramsRead[1] = true;
				}
				else if (!IsXmlnsAttribute(Reader.Name)) UnknownNode(o, ":Op, :WebSessions");
			}
			Reader.MoveToElement();
			if (Reader.IsEmptyElement) { Reader.Skip();  return o; }
			Reader.ReadStartElement();
			Reader.MoveToContent();
			int whileIterations2 = 0;
			int readerCount2 = ReaderCount;
			// This type takes no child elements. Any content, element or text, goes to UnknownNode
			// with an empty expected list.
			while (Reader.NodeType != System.Xml.XmlNodeType.EndElement && Reader.NodeType != System.Xml.XmlNodeType.None) {
				if (Reader.NodeType == System.Xml.XmlNodeType.Element) {
					UnknownNode(o, "");
				}
				else UnknownNode(o, "");
				Reader.MoveToContent();
				CheckReaderCount(ref whileIterations2, ref readerCount2);
			}
			ReadEndElement();
			return o;
		}
		
		/// <summary>
		/// Reads one WWANProfile. Nine members come from attributes and seven from child elements,
		/// and each member is accepted once. Enumeration members are parsed by Read9_AccountType,
		/// Read10_ConnectionBehaviour, Read11_Security and Read12_Allowed.
		/// </summary>
		private Galrotro.Data.WWANProfile Read13_WWANProfile(bool isNullable, bool checkType) {
			System.Xml.XmlQualifiedName xsiType = checkType ? this.GetXsiType() : null;
			bool isNull = false;
			if (isNullable) isNull = ReadNull();
			if (checkType) { if (xsiType == null
						|| ((object)(xsiType.Name) == (object)(this.id315_WWANProfile)
						&& (object)(xsiType.Namespace) == (object)(this.id2_Item)))
				; else throw CreateUnknownTypeException(xsiType); }
			if (isNull) return null;
			Galrotro.Data.WWANProfile o = new Galrotro.Data.WWANProfile();
			// Attributes and child elements share this one 16-slot array. Attributes use indices
			// 0, 1, 4, 6, 7, 8, 10, 14 and 15, and elements use 2, 3, 5, 9, 11, 12 and 13.
			bool[] paramsRead = new bool[16];
			while (Reader.MoveToNextAttribute()) {
				if (!paramsRead[0] && ((object)(Reader.LocalName) == (object)(this.id316_Account) && (object)(Reader.NamespaceURI) == (object)(this.id2_Item))) {
					// The attribute text must match one AccountType name exactly, or
					// Read9_AccountType throws.
					o.Account = Read9_AccountType(Reader.Value);
					paramsRead[0] = true;
				}
				else if (!paramsRead[1] && ((object)(Reader.LocalName) == (object)(this.id317_Apn) && (object)(Reader.NamespaceURI) == (object)(this.id2_Item))) {
					o.APN = Reader.Value;
					paramsRead[1] = true;
				}
				else if (!paramsRead[4] && ((object)(Reader.LocalName) == (object)(this.id318_HomeOP) && (object)(Reader.NamespaceURI) == (object)(this.id2_Item))) {
					o.HomeOP = Reader.Value;
					paramsRead[4] = true;
				}
				else if (!paramsRead[6] && ((object)(Reader.LocalName) == (object)(this.id58_Name) && (object)(Reader.NamespaceURI) == (object)(this.id2_Item))) {
					o.Name = Reader.Value;
					paramsRead[6] = true;
				}
				else if (!paramsRead[7] && ((object)(Reader.LocalName) == (object)(this.id319_Pass) && (object)(Reader.NamespaceURI) == (object)(this.id2_Item))) {
					o.Pass = Reader.Value;
					paramsRead[7] = true;
				}
				else if (!paramsRead[8] && ((object)(Reader.LocalName) == (object)(this.id320_DNS) && (object)(Reader.NamespaceURI) == (object)(this.id2_Item))) {
					o.DNS = Reader.Value;
					paramsRead[8] = true;
				}
				else if (!paramsRead[10] && ((object)(Reader.LocalName) == (object)(this.id321_DNS2) && (object)(Reader.NamespaceURI) == (object)(this.id2_Item))) {
					o.DNS2 = Reader.Value;
					paramsRead[10] = true;
				}
				else if (!paramsRead[14] && ((object)(Reader.LocalName) == (object)(this.id213_I) && (object)(Reader.NamespaceURI) == (object)(this.id2_Item))) {
					// The attribute matched by id213_I fills SortOrder. XmlConvert.ToInt32 throws
					// on non-integer text and on values outside the Int32 range.
					o.SortOrder = System.Xml.XmlConvert.ToInt32(Reader.Value);
					paramsRead[14] = true;
				}
				else if (!paramsRead[15] && ((object)(Reader.LocalName) == (object)(this.id322_User) && (object)(Reader.NamespaceURI) == (object)(this.id2_Item))) {
					o.User = Reader.Value;
					paramsRead[15] = true;
				}
				else if (!IsXmlnsAttribute(Reader.Name)) UnknownNode(o, ":Account, :Apn, :HomeOP, :Name, :Pass, :DNS, :DNS2, :I, :User");
			}
			Reader.MoveToElement();
			if (Reader.IsEmptyElement) { Reader.Skip();  return o; }
			Reader.ReadStartElement();
			Reader.MoveToContent();
			int whileIterations1 = 0;
			int readerCount1 = ReaderCount;
			// The element-valued members are read here, after all attributes have been consumed.
			while (Reader.NodeType != System.Xml.XmlNodeType.EndElement && Reader.NodeType != System.Xml.XmlNodeType.None) {
				if (Reader.NodeType == System.Xml.XmlNodeType.Element) {
					if (!paramsRead[2] && ((object)(Reader.LocalName) == (object)(this.id323_AutoVPN) && (object)(Reader.NamespaceURI) == (object)(this.id2_Item))) {
						// ReadElementString returns the text of a simple element and moves past
						// it. A child with nested elements of its own makes it throw.
						o.AutoVPN = System.Xml.XmlConvert.ToBoolean(Reader.ReadElementString());
						paramsRead[2] = true;
					}
					else if (!paramsRead[3] && ((object)(Reader.LocalName) == (object)(this.id324_ConnectionBehaviour) && (object)(Reader.NamespaceURI) == (object)(this.id2_Item))) {
						o.ConnectionBehaviour = Read10_ConnectionBehaviour(Reader.ReadElementString());
						paramsRead[3] = true;
					}
					else if (!paramsRead[5] && ((object)(Reader.LocalName) == (object)(this.id325_IpAddress) && (object)(Reader.NamespaceURI) == (object)(this.id2_Item))) {
						o.IpAddress = Reader.ReadElementString();
						paramsRead[5] = true;
					}
					else if (!paramsRead[9] && ((object)(Reader.LocalName) == (object)(this.id326_WINS) && (object)(Reader.NamespaceURI) == (object)(this.id2_Item))) {
						o.WINS = Reader.ReadElementString();
						paramsRead[9] = true;
					}
					else if (!paramsRead[11] && ((object)(Reader.LocalName) == (object)(this.id327_WINS2) && (object)(Reader.NamespaceURI) == (object)(this.id2_Item))) {
						o.WINS2 = Reader.ReadElementString();
						paramsRead[11] = true;
					}
					else if (!paramsRead[12] && ((object)(Reader.LocalName) == (object)(this.id328_Security) && (object)(Reader.NamespaceURI) == (object)(this.id2_Item))) {
						// Security is a flags value, so the element text may list several names
						// separated by whitespace. Their bit values are ORed by ToEnum.
						o.Security = Read11_Security(Reader.ReadElementString());
						paramsRead[12] = true;
					}
					else if (!paramsRead[13] && ((object)(Reader.LocalName) == (object)(this.id329_Network) && (object)(Reader.NamespaceURI) == (object)(this.id2_Item))) {
						// Network takes a single Allowed name. A whitespace-separated list does
						// not match any case and throws.
						o.Network = Read12_Allowed(Reader.ReadElementString());
						paramsRead[13] = true;
					}
					else UnknownNode(o, ":AutoVPN, :ConnectionBehaviour, :IpAddress, :WINS, :WINS2, :Security, :Network");
				}
				else UnknownNode(o, ":AutoVPN, :ConnectionBehaviour, :IpAddress, :WINS, :WINS2, :Security, :Network");
				Reader.MoveToContent();
				CheckReaderCount(ref whileIterations1, ref readerCount1);
			}
			ReadEndElement();
			return o;
		}
		
		/// <summary>
		/// Maps exact, case-sensitive Allowed names to values. Any other text, including an empty
		/// string, throws the exception built by CreateUnknownConstantException.
		/// </summary>
		private Galrotro.Data.Allowed Read12_Allowed(string s) {
			switch (s) {
				case "NotSet": return Allowed.NotSet;
				case "OwnNetworkOnly": return Allowed.OwnNetworkOnly;
				case "OtherNetworksOnly": return Allowed.OtherNetworksOnly;
				case "AllNetworks": return Allowed.AllNetworks;
				default: throw CreateUnknownConstantException(s, typeof(Galrotro.Data.Allowed));
			}
		}
		
		/// <summary>
		/// Maps Security names to bit values. It is built once on first access and cached in
		/// _SecurityValues. The combined entries let one name stand for several bits.
		/// </summary>
		internal System.Collections.Hashtable SecurityValues {
			get {
				if (_SecurityValues == null) {
					System.Collections.Hashtable h = new System.Collections.Hashtable();
					h.Add("None", ((long)0));
					h.Add("PAP", ((long)1));
					h.Add("SPAP", ((long)2));
					h.Add("CHAP", ((long)4));
					h.Add("MSCHAP", ((long)8));
					h.Add("OldMSCHAP", ((long)16));
					h.Add("MSCHAPv2", ((long)32));
					h.Add("UseMyWindowsName", ((long)64));
					// Default is 47 = 1 + 2 + 4 + 8 + 32, the same as listing PAP, SPAP, CHAP,
					// MSCHAP and MSCHAPv2. DefaultVista is 37 = 1 + 4 + 32.
					h.Add("Default", ((long)47));
					h.Add("DefaultVista", ((long)37));
					// DefaultWin7 maps to 0, as None does, so both names yield the same parsed
					// value.
					h.Add("DefaultWin7", ((long)0));
					_SecurityValues = h;
				}
				return _SecurityValues;
			}
		}
		
		/// <summary>
		/// Converts Security text through ToEnum and SecurityValues. For example "PAP CHAP" gives 1
		/// | 4 = 5, and an unknown name throws.
		/// </summary>
		private Galrotro.Data.Security Read11_Security(string s) {
			return ((Galrotro.Data.Security)(System.Xml.Serialization.XmlSerializationReader.ToEnum(s, this.SecurityValues, "global::Galrotro.Data.Security")));
		}
		
		/// <summary>
		/// Maps exact ConnectionBehaviour names to values. Unmatched text throws rather than
		/// falling back to NotSet.
		/// </summary>
		private Galrotro.Data.ConnectionBehaviour Read10_ConnectionBehaviour(string s) {
			switch (s) {
				case "NotSet": return ConnectionBehaviour.NotSet;
				case "Automatic": return ConnectionBehaviour.Automatic;
				case "Confirmed": return ConnectionBehaviour.Confirmed;
				case "Manual": return ConnectionBehaviour.Manual;
				default: throw CreateUnknownConstantException(s, typeof(Galrotro.Data.ConnectionBehaviour));
			}
		}
		
		/// <summary>
		/// Maps exact AccountType names to values. Unmatched text throws rather than falling back
		/// to Unknown.
		/// </summary>
		private Galrotro.Base.Contracts.AccountType Read9_AccountType(string s) {
			switch (s) {
				case "Unknown": return AccountType.Unknown;
				case "Contract": return AccountType.Contract;
				case "Prepaid": return AccountType.Prepaid;
				case "WebSession": return AccountType.WebSession;
				case "Custom": return AccountType.Custom;
				case "CustomWebSession": return AccountType.CustomWebSession;
				default: throw CreateUnknownConstantException(s, typeof(Galrotro.Base.Contracts.AccountType));
			}
		}
		
		/// <summary>
		/// Reads a Feature element. It accepts no attributes; all 14 members come from child
		/// elements, in any order, each taken once.
		/// </summary>
		private Galrotro.Data.OPCO.Feature Read8_Feature(bool isNullable, bool checkType) {
			System.Xml.XmlQualifiedName xsiType = checkType ? this.GetXsiType() : null;
			bool isNull = false;
			if (isNullable) isNull = ReadNull();
			if (checkType) { if (xsiType == null
						|| ((object)(xsiType.Name) == (object)(this.id330_Feature)
						&& (object)(xsiType.Namespace) == (object)(this.id2_Item)))
				; else throw CreateUnknownTypeException(xsiType); }
			if (isNull) return null;
			Galrotro.Data.OPCO.Feature o = new Galrotro.Data.OPCO.Feature();
			// One flag per child element in the order they are tested below. A second copy of any
			// element goes to UnknownNode.
			bool[] paramsRead = new bool[14];
			while (Reader.MoveToNextAttribute()) {
				if (!IsXmlnsAttribute(Reader.Name)) UnknownNode(o);
			}
			Reader.MoveToElement();
			if (Reader.IsEmptyElement) { Reader.Skip();  return o; }
			Reader.ReadStartElement();
			Reader.MoveToContent();
			int whileIterations0 = 0;
			int readerCount0 = ReaderCount;
			while (Reader.NodeType != System.Xml.XmlNodeType.EndElement && Reader.NodeType != System.Xml.XmlNodeType.None) {
				if (Reader.NodeType == System.Xml.XmlNodeType.Element) {
					if (!paramsRead[0] && ((object)(Reader.LocalName) == (object)(this.id331_ABC) && (object)(Reader.NamespaceURI) == (object)(this.id2_Item))) {
						o.ABC = System.Xml.XmlConvert.ToBoolean(Reader.ReadElementString());
						paramsRead[0] = true;
					}
					else if (!paramsRead[1] && ((object)(Reader.LocalName) == (object)(this.id295_LAN) && (object)(Reader.NamespaceURI) == (object)(this.id2_Item))) {
						o.LAN = System.Xml.XmlConvert.ToBoolean(Reader.ReadElementString());
						paramsRead[1] = true;
					}
					else if (!paramsRead[2] && ((object)(Reader.LocalName) == (object)(this.id269_WLAN) && (object)(Reader.NamespaceURI) == (object)(this.id2_Item))) {
						o.WLAN = System.Xml.XmlConvert.ToBoolean(Reader.ReadElementString());
						paramsRead[2] = true;
					}
					else if (!paramsRead[3] && ((object)(Reader.LocalName) == (object)(this.id193_SMS) && (object)(Reader.NamespaceURI) == (object)(this.id2_Item))) {
						o.SMS = System.Xml.XmlConvert.ToBoolean(Reader.ReadElementString());
						paramsRead[3] = true;
					}
					else if (!paramsRead[4] && ((object)(Reader.LocalName) == (object)(this.id332_VPN) && (object)(Reader.NamespaceURI) == (object)(this.id2_Item))) {
						o.VPN = System.Xml.XmlConvert.ToBoolean(Reader.ReadElementString());
						paramsRead[4] = true;
					}
					else if (!paramsRead[5] && ((object)(Reader.LocalName) == (object)(this.id296_DialUp) && (object)(Reader.NamespaceURI) == (object)(this.id2_Item))) {
						o.DialUp = System.Xml.XmlConvert.ToBoolean(Reader.ReadElementString());
						paramsRead[5] = true;
					}
					else if (!paramsRead[6] && ((object)(Reader.LocalName) == (object)(this.id333_SavePIN) && (object)(Reader.NamespaceURI) == (object)(this.id2_Item))) {
						o.SavePIN = System.Xml.XmlConvert.ToBoolean(Reader.ReadElementString());
						paramsRead[6] = true;
					}
					else if (!paramsRead[7] && ((object)(Reader.LocalName) == (object)(this.id334_PowerOn) && (object)(Reader.NamespaceURI) == (object)(this.id2_Item))) {
						o.PowerOn = System.Xml.XmlConvert.ToBoolean(Reader.ReadElementString());
						paramsRead[7] = true;
					}
					else if (!paramsRead[8] && ((object)(Reader.LocalName) == (object)(this.id335_NetworkSearchTimeout) && (object)(Reader.NamespaceURI) == (object)(this.id2_Item))) {
						// Both timeout elements are parsed as Int32. Non-numeric or out-of-range
						// text throws; no unit or range check is applied here.
						o.NetworkSearchTimeout = System.Xml.XmlConvert.ToInt32(Reader.ReadElementString());
						paramsRead[8] = true;
					}
					else if (!paramsRead[9] && ((object)(Reader.LocalName) == (object)(this.id336_NetworkSearchTimeoutAuto) && (object)(Reader.NamespaceURI) == (object)(this.id2_Item))) {
						o.NetworkSearchTimeoutAuto = System.Xml.XmlConvert.ToInt32(Reader.ReadElementString());
						paramsRead[9] = true;
					}
					else if (!paramsRead[10] && ((object)(Reader.LocalName) == (object)(this.id337_DisableCA) && (object)(Reader.NamespaceURI) == (object)(this.id2_Item))) {
						o.DisableCA = System.Xml.XmlConvert.ToBoolean(Reader.ReadElementString());
						paramsRead[10] = true;
					}
					else if (!paramsRead[11] && ((object)(Reader.LocalName) == (object)(this.id338_VoiceClient) && (object)(Reader.NamespaceURI) == (object)(this.id2_Item))) {
						o.VoiceClient = System.Xml.XmlConvert.ToBoolean(Reader.ReadElementString());
						paramsRead[11] = true;
					}
					else if (!paramsRead[12] && ((object)(Reader.LocalName) == (object)(this.id339_MyLocation) && (object)(Reader.NamespaceURI) == (object)(this.id2_Item))) {
						o.MyLocation = System.Xml.XmlConvert.ToBoolean(Reader.ReadElementString());
						paramsRead[12] = true;
					}
					else if (!paramsRead[13] && ((object)(Reader.LocalName) == (object)(this.id340_AlertsPath) && (object)(Reader.NamespaceURI) == (object)(this.id2_Item))) {
						// AlertsPath is kept as the element's raw text.
						o.AlertsPath = Reader.ReadElementString();
						paramsRead[13] = true;
					}
					else UnknownNode(o, ":ABC, :LAN, :WLAN, :SMS, :VPN, :DialUp, :SavePIN, :PowerOn, :NetworkSearchTimeout, :NetworkSearchTimeoutAuto, :DisableCA, :VoiceClient, :MyLocation, :AlertsPath");
				}
				else UnknownNode(o, ":ABC, :LAN, :WLAN, :SMS, :VPN, :DialUp, :SavePIN, :PowerOn, :NetworkSearchTimeout, :NetworkSearchTimeoutAuto, :DisableCA, :VoiceClient, :MyLocation, :AlertsPath");
				Reader.MoveToContent();
				CheckReaderCount(ref whileIterations0, ref readerCount0);
			}
			ReadEndElement();
			return o;
		}
		
		/// <summary>
		/// Reads an OpcoEntry. Seven scalar members come from attributes, and the RcvrOpcos and
		/// Locs children are delegated to Read4_GenericProperties and Read6_Localisations.
		/// </summary>
		private Galrotro.Data.OpcoEntry Read7_OpcoEntry(bool isNullable, bool checkType) {
			System.Xml.XmlQualifiedName xsiType = checkType ? this.GetXsiType() : null;
			bool isNull = false;
			if (isNullable) isNull = ReadNull();
			if (checkType) { if (xsiType == null
						|| ((object)(xsiType.Name) == (object)(this.id341_OpcoEntry)
						&& (object)(xsiType.Namespace) == (object)(this.id2_Item)))
				; else throw CreateUnknownTypeException(xsiType); }
			if (isNull) return null;
			Galrotro.Data.OpcoEntry o = new Galrotro.Data.OpcoEntry();
			bool[] paramsRead = new bool[9];
			while (Reader.MoveToNextAttribute()) {
				if (!paramsRead[0] && ((object)(Reader.LocalName) == (object)(this.id342_CCMNC) && (object)(Reader.NamespaceURI) == (object)(this.id2_Item))) {
					// The attribute matched by id342_CCMNC is parsed as an Int32, so a non-numeric
					// value throws.
					o.CcMnc = System.Xml.XmlConvert.ToInt32(Reader.Value);
					paramsRead[0] = true;
				}
				else if (!paramsRead[1] && ((object)(Reader.LocalName) == (object)(this.id343_Opco) && (object)(Reader.NamespaceURI) == (object)(this.id2_Item))) {
					// The attribute matched by id343_Opco fills PartnerName. The phone-related
					// attributes below fill the Smsc members as raw text.
					o.PartnerName = Reader.Value;
					paramsRead[1] = true;
				}
				else if (!paramsRead[2] && ((object)(Reader.LocalName) == (object)(this.id344_Country) && (object)(Reader.NamespaceURI) == (object)(this.id2_Item))) {
					o.Country = Reader.Value;
					paramsRead[2] = true;
				}
				else if (!paramsRead[3] && ((object)(Reader.LocalName) == (object)(this.id203_Phone) && (object)(Reader.NamespaceURI) == (object)(this.id2_Item))) {
					o.SmscPhoneNumber = Reader.Value;
					paramsRead[3] = true;
				}
				else if (!paramsRead[4] && ((object)(Reader.LocalName) == (object)(this.id345_PhonePrefix) && (object)(Reader.NamespaceURI) == (object)(this.id2_Item))) {
					o.SmscPhonePrefix = Reader.Value;
					paramsRead[4] = true;
				}
				else if (!paramsRead[5] && ((object)(Reader.LocalName) == (object)(this.id346_TrunkPrefix) && (object)(Reader.NamespaceURI) == (object)(this.id2_Item))) {
					o.SmscTrunkPrefix = Reader.Value;
					paramsRead[5] = true;
				}
				else if (!paramsRead[6] && ((object)(Reader.LocalName) == (object)(this.id347_DisplayLocalNumber) && (object)(Reader.NamespaceURI) == (object)(this.id2_Item))) {
					o.DisplayLocalNumber = System.Xml.XmlConvert.ToBoolean(Reader.Value);
					paramsRead[6] = true;
				}
				else if (!IsXmlnsAttribute(Reader.Name)) UnknownNode(o, ":CCMNC, :Opco, :Country, :Phone, :PhonePrefix, :TrunkPrefix, :DisplayLocalNumber");
			}
			Reader.MoveToElement();
			if (Reader.IsEmptyElement) { Reader.Skip();  return o; }
			Reader.ReadStartElement();
			Reader.MoveToContent();
			int whileIterations5 = 0;
			int readerCount5 = ReaderCount;
			while (Reader.NodeType != System.Xml.XmlNodeType.EndElement && Reader.NodeType != System.Xml.XmlNodeType.None) {
				if (Reader.NodeType == System.Xml.XmlNodeType.Element) {
					if (!paramsRead[7] && ((object)(Reader.LocalName) == (object)(this.id348_RcvrOpcos) && (object)(Reader.NamespaceURI) == (object)(this.id2_Item))) {
						// Nested objects are read with isNullable false and checkType true. A
						// second RcvrOpcos or Locs child is sent to UnknownNode.
						o.RcvrOpcos = Read4_GenericProperties(false, true);
						paramsRead[7] = true;
					}
					else if (!paramsRead[8] && ((object)(Reader.LocalName) == (object)(this.id219_Locs) && (object)(Reader.NamespaceURI) == (object)(this.id2_Item))) {
						o.Locs = Read6_Localisations(false, true);
						paramsRead[8] = true;
					}
					else UnknownNode(o, ":RcvrOpcos, :Locs");
				}
				else UnknownNode(o, ":RcvrOpcos, :Locs");
				Reader.MoveToContent();
				CheckReaderCount(ref whileIterations5, ref readerCount5);
			}
			ReadEndElement();
			return o;
		}
		
		/// <summary>
		/// Reads a BuildVersion element. It takes no attributes; CreationDate and VersionInfo come
		/// from child elements, each taken once.
		/// </summary>
		private Galrotro.Data.BuildVersion Read2_BuildVersion(bool isNullable, bool checkType) {
			System.Xml.XmlQualifiedName xsiType = checkType ? this.GetXsiType() : null;
			bool isNull = false;
			if (isNullable) isNull = ReadNull();
			if (checkType) { if (xsiType == null
						|| ((object)(xsiType.Name) == (object)(this.id349_BuildVersion)
						&& (object)(xsiType.Namespace) == (object)(this.id2_Item)))
				; else throw CreateUnknownTypeException(xsiType); }
			if (isNull) return null;
			Galrotro.Data.BuildVersion o = new Galrotro.Data.BuildVersion();
			bool[] paramsRead = new bool[2];
			while (Reader.MoveToNextAttribute()) {
				if (!IsXmlnsAttribute(Reader.Name)) UnknownNode(o);
			}
			Reader.MoveToElement();
			if (Reader.IsEmptyElement) { Reader.Skip();  return o; }
			Reader.ReadStartElement();
			Reader.MoveToContent();
			int whileIterations6 = 0;
			int readerCount6 = ReaderCount;
			while (Reader.NodeType != System.Xml.XmlNodeType.EndElement && Reader.NodeType != System.Xml.XmlNodeType.None) {
				if (Reader.NodeType == System.Xml.XmlNodeType.Element) {
					if (!paramsRead[0] && ((object)(Reader.LocalName) == (object)(this.id350_CreationDate) && (object)(Reader.NamespaceURI) == (object)(this.id2_Item))) {
						// The element text is parsed by XmlSerializationReader.ToDateTime, so text
						// that is not a valid date and time throws.
						o.CreationDate = System.Xml.Serialization.XmlSerializationReader.ToDateTime(Reader.ReadElementString());
						paramsRead[0] = true;
					}
					else if (!paramsRead[1] && ((object)(Reader.LocalName) == (object)(this.id351_VersionInfo) && (object)(Reader.NamespaceURI) == (object)(this.id2_Item))) {
						o.VersionInfo = Reader.ReadElementString();
						paramsRead[1] = true;
					}
					else UnknownNode(o, ":CreationDate, :VersionInfo");
				}
				else UnknownNode(o, ":CreationDate, :VersionInfo");
				Reader.MoveToContent();
				CheckReaderCount(ref whileIterations6, ref readerCount6);
			}
			ReadEndElement();
			return o;
		}
		
		/// <summary>
		/// The base reader requires this override. It registers no callbacks here, so reading
		/// relies only on the Read methods.
		/// </summary>
		protected override void InitCallbacks() {
		}
	}
}
