/*
 * Builds a Galrotro.ReportingManager.Reporting object graph from XML by reading forward once
 * through an XmlReader. Read26_Reporting accepts the root element and hands it to
 * Read25_Reporting. That method descends through one ReadN method per type: usage with SMS and
 * connection lists, reporting information with devices, SIMs, system and product data, and
 * internal settings with properties. All methods share the base class's Reader and the name
 * strings that InitIDs adds to its NameTable. Each method checks xsi:nil and xsi:type, then
 * attributes, then an empty element, and then child elements up to the closing tag.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
namespace Galrotro.Serializer.Reporting {
    /// <summary>
    /// Subclasses XmlSerializationReader so the ReadN methods can use the base class's Reader and
    /// its helpers: GetXsiType, ReadNull, UnknownNode, CheckReaderCount, ToDateTime and the
    /// unknown-node and unknown-type exception factories. The class keeps no parsed data between
    /// calls. Every ReadN method creates a new object, fills it from the current position of Reader
    /// and returns it. The reader is left just past that element's end tag, so the caller's loop
    /// can go on with the next sibling.
    /// </summary>
    public class XmlSerializationReaderReporting : System.Xml.Serialization.XmlSerializationReader {
        /// <summary>
        /// Each idN_ field holds one element, attribute, type or namespace name, as the string
        /// instance returned by Reader.NameTable.Add in InitIDs. XmlReader returns LocalName and
        /// NamespaceURI from that same name table. This lets the ReadN methods compare these fields
        /// with (object) casts, which is a reference check rather than a character-by-character
        /// compare. A field still null before InitIDs runs never equals a live reader name, so
        /// every match against it fails.
        /// </summary>
        private string id17_IMSI;
        private string id58_FromLiteToProf;
        private string id91_OwnNumberNH;
        private string id81_Determined;
        private string id85_Sim;
        private string id8_ReportingUsage;
        private string id106_Property;
        private string id55_EnabledFeatures;
        /// <summary>
        /// Shared by two readers with different targets. In Read22_Connection the D attribute
        /// becomes the long DurationDisconnect. In Read20_ConnectionEvent it becomes the long
        /// Duration.
        /// </summary>
        private string id40_MinUp;
        private string id46_LastUpdateDate;
        private string id50_Product;
        private string id64_IdleThreshold;
        private string id67_ReportingOn;
        private string id72_Browser;
        private string id21_APN;
        private string id53_Opco;
        private string id51_ProductData;
        private string id95_DriverVersion;
        private string id100_SupportedConnection;
        private string id78_Platform;
        private string id14_C;
        private string id41_MaxUp;
        private string id94_Manufacturer;
        /// <summary>
        /// Item element name used by two list readers. Read21_ConnectionEventList turns each E
        /// child into a ConnectionEvent, and Read18_SMSList turns each one into an SmsEntry. Which
        /// type is built depends only on the enclosing list element.
        /// </summary>
        private string id25_E;
        private string id68_Hashed;
        /// <summary>
        /// OEM is the xsi:type name that Read8_OEM accepts. The element that leads to that reader
        /// in Read12_SystemData is matched against id70_Oem instead. The two differ in case, so
        /// they are separate atomized strings and do not match each other.
        /// </summary>
        private string id79_OEM;
        private string id49_System;
        private string id34_DIdleDown;
        private string id86_IccId;
        private string id99_Type;
        private string id42_SMSList;
        private string id26_ConnectionEvent;
        private string id73_Email;
        private string id101_PreferredConnection;
        /// <summary>
        /// Namespace paired with every local name in this reader. Each element, attribute and
        /// xsi:type check requires NamespaceURI, or xsiType.Namespace, to be this same instance. A
        /// node whose local name matches but whose namespace differs therefore falls through to
        /// UnknownNode or CreateUnknownTypeException.
        /// </summary>
        private string id2_Item;
        private string id37_MaxDown;
        private string id70_Oem;
        private string id88_OwnNumber;
        private string id39_QUp;
        private string id43_SmsEntry;
        private string id83_ProcessorName;
        private string id76_DefaultBrowser;
        private string id7_ReportingInfo;
        private string id5_Version;
        private string id74_DefaultEmail;
        private string id33_Up;
        private string id97_IMEI;
        private string id80_Model;
        private string id82_VendorIdentifier;
        private string id60_Privacy;
        private string id69_SystemData;
        private string id24_ConnectionEventList;
        private string id77_Os;
        private string id54_SupportedFeatures;
        private string id107_Prop;
        private string id36_MinDown;
        private string id31_Bearer;
        private string id1_Reporting;
        /// <summary>
        /// Dev is parsed differently per type. Read22_Connection stores the raw string in DeviceId.
        /// Read17_SmsEntry runs it through XmlConvert.ToGuid, so a value that is not a GUID is
        /// accepted on a Connection but throws on an SmsEntry.
        /// </summary>
        private string id16_Dev;
        private string id59_Package;
        private string id92_Devices;
        private string id45_ReportingInformation;
        private string id32_Down;
        private string id61_Q;
        private string id28_R;
        private string id13_S;
        private string id44_T;
        private string id27_Net;
        private string id71_OS;
        private string id38_DIdleUp;
        private string id4_ProductID;
        private string id22_N;
        private string id11_ConnectionList;
        private string id15_D;
        private string id57_FromLite;
        private string id47_DeviceList;
        /// <summary>
        /// LAC is a plain string attribute on ConnectionEvent but is parsed with
        /// XmlConvert.ToBoolean on OpcoFlags. Cell and APN work the same way: booleans in
        /// OpcoFlags, text in ConnectionEvent and Connection. Changing one of these name fields
        /// changes the accepted XML for all of those types at once.
        /// </summary>
        private string id29_LAC;
        private string id62_QDef;
        private string id105_HashCalc;
        private string id84_Sims;
        private string id90_IMSINH;
        private string id93_Device;
        private string id104_Validated;
        private string id96_FirmwareVersion;
        private string id10_ConnectionsV2;
        private string id65_SampleInterval;
        private string id19_Err;
        /// <summary>
        /// Name is read as an attribute by Read2_Prop and as element text by Read4_Device,
        /// Read9_Os, Read10_DefaultBrowser and Read11_DefaultEmail. Which kind of node it must be
        /// depends on the reader that meets it.
        /// </summary>
        private string id75_Name;
        private string id56_RouteToMarket;
        private string id23_EvList;
        private string id103_XSDVersion;
        private string id9_SMS;
        private string id66_OpcoFlags;
        /// <summary>
        /// Id is read three ways. On Reporting and OEM it is element text stored as a string. On
        /// Device it is an attribute parsed with XmlConvert.ToGuid.
        /// </summary>
        private string id3_Id;
        private string id18_Discon;
        private string id102_InternSettings;
        private string id63_Def;
        private string id12_Connection;
        private string id35_QDown;
        private string id52_Language;
        private string id87_HomeOpId;
        private string id20_Acc;
        private string id89_IccIdNH;
        private string id48_SimCards;
        private string id98_Connectivity;
        private string id6_Intern;
        private string id108_Value;
        private string id30_Cell;

        /// <summary>
        /// Public entry point for a whole document. MoveToContent skips the declaration, comments,
        /// whitespace and processing instructions, so the check below sees the root. A root named
        /// Reporting in the id2_Item namespace is parsed with both nil and xsi:type checks turned
        /// on. A root element with any other name throws the base class's unknown-node exception.
        /// If no element is found at all, the node goes to UnknownNode and null is returned instead
        /// of an exception, so callers must handle a null result.
        /// </summary>
        public object Read26_Reporting() {
            object o = null;
            this.Reader.MoveToContent();
            if (this.Reader.NodeType == System.Xml.XmlNodeType.Element) {
                if (((object)this.Reader.LocalName == (object)this.id1_Reporting) && ((object)this.Reader.NamespaceURI == (object)this.id2_Item)) {
                    o = this.Read25_Reporting(true, true);
                }
                else {
                    throw this.CreateUnknownNodeException();
                }
            }
            else {
                this.UnknownNode((object)null, ":Reporting");
            }
            return ((object)(o));
        }

        /// <summary>
        /// Builds the root Reporting object. Three children are plain strings read with
        /// ReadElementString: Id, ProductID and Version. Three delegate to nested readers: Intern
        /// to Read3_InternSettings, ReportingInfo to Read16_ReportingInformation and ReportingUsage
        /// to Read24_ReportingUsage. Child order does not matter, because every pass through the
        /// loop tests all six names. A child that never appears leaves its property at whatever the
        /// Reporting constructor sets.
        /// </summary>
        Galrotro.ReportingManager.Reporting Read25_Reporting(bool isNullable, bool checkType) {
            // xsi:type is read only when checkType is set. It is accepted when absent or when it
            // names exactly this type in the id2_Item namespace. For example, xsi:type="Reporting"
            // passes, while xsi:type="ReportingUsage" on the root throws through
            // CreateUnknownTypeException. No derived types are handled.
            System.Xml.XmlQualifiedName xsiType = checkType ? this.GetXsiType() : null;
            bool isNull = false;
            // Only this root reader is called with isNullable true, so only the root honours
            // xsi:nil. The xsi:type value was captured before ReadNull, so a nil root still has
            // its type validated before null is returned. Nested readers pass false and never
            // consult ReadNull.
            if (isNullable) isNull = this.ReadNull();
            if (checkType) {
                if (xsiType == null || ((object)xsiType.Name == (object)this.id1_Reporting) && ((object)xsiType.Namespace == (object)this.id2_Item))
                { }
                else
                    throw this.CreateUnknownTypeException(xsiType);
            }
            if (isNull) return null;
            Galrotro.ReportingManager.Reporting o = new Galrotro.ReportingManager.Reporting();
            // paramsRead has one slot per mapped member, in the order Id, ProductID, Version,
            // Intern, ReportingInfo, ReportingUsage. A slot is set after its first match and then
            // blocks that name from matching again. A repeated child, such as a second Id,
            // therefore falls through to UnknownNode instead of overwriting the first value.
            System.Boolean[] paramsRead = new System.Boolean[6];
            // Reporting maps no attributes, so every attribute except namespace declarations is
            // passed to UnknownNode. xmlns attributes are skipped because they only declare
            // prefixes.
            while (this.Reader.MoveToNextAttribute()) {
                if (!this.IsXmlnsAttribute(Reader.Name)) {
                    UnknownNode((object)o);
                }
            }
            // Iterating attributes leaves the reader on the last attribute. MoveToElement returns
            // it to the element node, which both IsEmptyElement and ReadStartElement need.
            this.Reader.MoveToElement();
            // For a self-closing Reporting element, Skip consumes it and the object comes back
            // with constructor defaults, since there are no children to read.
            if (this.Reader.IsEmptyElement) {
                this.Reader.Skip();
                return o;
            }
            // ReadStartElement moves past the opening tag. MoveToContent then skips whitespace and
            // comments, so the loop's first test sees a child element, text or the end tag.
            this.Reader.ReadStartElement();
            this.Reader.MoveToContent();
            // The n37 and whileIterations37 pair is seeded from the base class's ReaderCount and
            // passed by reference to CheckReaderCount each pass. That helper uses them to detect a
            // loop whose passes have stopped advancing the reader.
            int n37 = 0;
            int whileIterations37 = this.ReaderCount;
            // The loop stops at the parent's end tag or when the reader reports NodeType None.
            // Each branch either reads a whole child or hands the node to UnknownNode, so every
            // pass consumes one node.
            while (this.Reader.NodeType != System.Xml.XmlNodeType.EndElement && this.Reader.NodeType != System.Xml.XmlNodeType.None) {
                if (this.Reader.NodeType == System.Xml.XmlNodeType.Element) {
                    if (!paramsRead[0] && ((object)this.Reader.LocalName == (object)this.id3_Id) && ((object)this.Reader.NamespaceURI == (object)this.id2_Item)) {
                        o.Id = this.Reader.ReadElementString();
                        paramsRead[0] = true;
                    } else if (!paramsRead[1] && ((object)this.Reader.LocalName == (object)this.id4_ProductID) && ((object)this.Reader.NamespaceURI == (object)this.id2_Item)) {
                        o.ProductID = this.Reader.ReadElementString();
                        paramsRead[1] = true;
                    } else if (!paramsRead[2] && ((object)this.Reader.LocalName == (object)this.id5_Version) && ((object)this.Reader.NamespaceURI == (object)this.id2_Item)) {
                        o.Version = this.Reader.ReadElementString();
                        paramsRead[2] = true;
                    } else if (!paramsRead[3] && ((object)this.Reader.LocalName == (object)this.id6_Intern) && ((object)this.Reader.NamespaceURI == (object)this.id2_Item)) {
                        o.Intern = this.Read3_InternSettings(false, true);
                        paramsRead[3] = true;
                    } else if (!paramsRead[4] && ((object)this.Reader.LocalName == (object)this.id7_ReportingInfo) && ((object)this.Reader.NamespaceURI == (object)this.id2_Item)) {
                        o.ReportingInfo = this.Read16_ReportingInformation(false, true);
                        paramsRead[4] = true;
                    } else if (!paramsRead[5] && ((object)this.Reader.LocalName == (object)this.id8_ReportingUsage) && ((object)this.Reader.NamespaceURI == (object)this.id2_Item)) {
                        o.ReportingUsage = this.Read24_ReportingUsage(false, true);
                        paramsRead[5] = true;
                    } else {
                        // Unmatched elements go to UnknownNode along with the list of names that
                        // were expected here. UnknownNode reports the node and reads past it, so
                        // the loop moves on.
                        this.UnknownNode((object)o, ":Id, :ProductID, :Version, :Intern, :ReportingInfo, :ReportingUsage");
                    }
                }
                else {
                    // Non-element content inside Reporting, such as stray text, is handled the
                    // same way as an unknown element.
                    this.UnknownNode((object)o, ":Id, :ProductID, :Version, :Intern, :ReportingInfo, :ReportingUsage");
                }
                this.Reader.MoveToContent();
                this.CheckReaderCount(ref n37, ref whileIterations37);
            }
            // Consumes the closing Reporting tag, leaving the reader after the root.
            ReadEndElement();
            return o;
        }

        /// <summary>
        /// Builds ReportingUsage from up to two children. SMS is read by Read18_SMSList into
        /// SmsData, and ConnectionsV2 is read by Read23_ConnectionList into Connections. The
        /// accepted XML depends only on the idN_ strings, not on the property names, so renaming
        /// SmsData does not change what is read. Either child may be absent, leaving its property
        /// at the constructor value. A second SMS or ConnectionsV2 child is refused by its
        /// paramsRead flag and reported through UnknownNode.
        /// </summary>
        Galrotro.ReportingManager.ReportingUsage Read24_ReportingUsage(bool isNullable, bool checkType) {
            System.Xml.XmlQualifiedName xsiType = checkType ? this.GetXsiType() : null;
            bool isNull = false;
            if (isNullable) isNull = this.ReadNull();
            if (checkType) {
                if (xsiType == null || ((object)xsiType.Name == (object)this.id8_ReportingUsage) && ((object)xsiType.Namespace == (object)this.id2_Item))
                { }
                else
                    throw this.CreateUnknownTypeException(xsiType);
            }
            if (isNull) return null;
            Galrotro.ReportingManager.ReportingUsage o = new Galrotro.ReportingManager.ReportingUsage();
            System.Boolean[] paramsRead = new System.Boolean[2];
            while (this.Reader.MoveToNextAttribute()) {
                if (!this.IsXmlnsAttribute(Reader.Name)) {
                    UnknownNode((object)o);
                }
            }
            this.Reader.MoveToElement();
            if (this.Reader.IsEmptyElement) {
                this.Reader.Skip();
                return o;
            }
            this.Reader.ReadStartElement();
            this.Reader.MoveToContent();
            int n37 = 0;
            int whileIterations37 = this.ReaderCount;
            while (this.Reader.NodeType != System.Xml.XmlNodeType.EndElement && this.Reader.NodeType != System.Xml.XmlNodeType.None) {
                if (this.Reader.NodeType == System.Xml.XmlNodeType.Element) {
                    if (!paramsRead[0] && ((object)this.Reader.LocalName == (object)this.id9_SMS) && ((object)this.Reader.NamespaceURI == (object)this.id2_Item)) {
                        o.SmsData = this.Read18_SMSList(false, true);
                        paramsRead[0] = true;
                    } else if (!paramsRead[1] && ((object)this.Reader.LocalName == (object)this.id10_ConnectionsV2) && ((object)this.Reader.NamespaceURI == (object)this.id2_Item)) {
                        o.Connections = this.Read23_ConnectionList(false, true);
                        paramsRead[1] = true;
                    } else {
                        this.UnknownNode((object)o, ":SMS, :ConnectionsV2");
                    }
                }
                else {
                    this.UnknownNode((object)o, ":SMS, :ConnectionsV2");
                }
                this.Reader.MoveToContent();
                this.CheckReaderCount(ref n37, ref whileIterations37);
            }
            ReadEndElement();
            return o;
        }

        /// <summary>
        /// Reads a list wrapper whose Connection children are appended to o.List in document order.
        /// Unlike the record readers there is no paramsRead array, because repeats are expected:
        /// three Connection children produce three entries. The list is created before any
        /// attribute or child is read. Even a self-closing ConnectionsV2 element, or one with only
        /// unknown children, therefore returns an object whose List is empty rather than null.
        /// </summary>
        Galrotro.ReportingManager.ReportingUsage.ConnectionList Read23_ConnectionList(bool isNullable, bool checkType) {
            System.Xml.XmlQualifiedName xsiType = checkType ? this.GetXsiType() : null;
            bool isNull = false;
            if (isNullable) isNull = this.ReadNull();
            if (checkType) {
                // The type check uses the type name ConnectionList, while the parent matched the
                // element name ConnectionsV2. So xsi:type="ConnectionList" passes here, but
                // xsi:type="ConnectionsV2" throws.
                if (xsiType == null || ((object)xsiType.Name == (object)this.id11_ConnectionList) && ((object)xsiType.Namespace == (object)this.id2_Item))
                { }
                else
                    throw this.CreateUnknownTypeException(xsiType);
            }
            if (isNull) return null;
            Galrotro.ReportingManager.ReportingUsage.ConnectionList o = new Galrotro.ReportingManager.ReportingUsage.ConnectionList();
            if (o.List == null) o.List = new List<Galrotro.ReportingManager.ReportingUsage.Connection>();
            // a_2 is the same List instance as o.List, cast from the property, so items added
            // through it land directly in the returned object.
            System.Collections.Generic.List<Galrotro.ReportingManager.ReportingUsage.Connection> a_2 = (System.Collections.Generic.List<Galrotro.ReportingManager.ReportingUsage.Connection>)o.List;
            while (this.Reader.MoveToNextAttribute()) {
                if (!this.IsXmlnsAttribute(Reader.Name)) {
                    UnknownNode((object)o);
                }
            }
            this.Reader.MoveToElement();
            if (this.Reader.IsEmptyElement) {
                this.Reader.Skip();
                return o;
            }
            this.Reader.ReadStartElement();
            this.Reader.MoveToContent();
            int n37 = 0;
            int whileIterations37 = this.ReaderCount;
            while (this.Reader.NodeType != System.Xml.XmlNodeType.EndElement && this.Reader.NodeType != System.Xml.XmlNodeType.None) {
                if (this.Reader.NodeType == System.Xml.XmlNodeType.Element) {
                    // No flag guards this branch, so every Connection child is read. isNullable is
                    // passed as false, so ReadNull is never consulted for an item and each one is
                    // built as an ordinary element.
                    if (((object)this.Reader.LocalName == (object)this.id12_Connection) && ((object)this.Reader.NamespaceURI == (object)this.id2_Item)) {
                        if (a_2 == null) Reader.Skip();
                        else a_2.Add(this.Read22_Connection(false, true));
                    } else {
                        this.UnknownNode((object)o, ":Connection");
                    }
                }
                else {
                    this.UnknownNode((object)o, ":Connection");
                }
                this.Reader.MoveToContent();
                this.CheckReaderCount(ref n37, ref whileIterations37);
            }
            ReadEndElement();
            return o;
        }

        /// <summary>
        /// Builds one Connection, mostly from attributes. S goes through ToDateTime into Start. C
        /// and D go through XmlConvert.ToInt64 into DurationConnect and DurationDisconnect, Acc
        /// through ToInt32 into Account, and N through ToInt64 into NetworkAvailable. Dev, IMSI,
        /// Discon, Err and APN are copied as raw strings. The only child element is EvList, read by
        /// Read21_ConnectionEventList. A malformed number or date throws from the conversion and
        /// ends the whole read, while an absent attribute leaves its property at the default.
        /// </summary>
        Galrotro.ReportingManager.ReportingUsage.Connection Read22_Connection(bool isNullable, bool checkType) {
            System.Xml.XmlQualifiedName xsiType = checkType ? this.GetXsiType() : null;
            bool isNull = false;
            if (isNullable) isNull = this.ReadNull();
            if (checkType) {
                if (xsiType == null || ((object)xsiType.Name == (object)this.id12_Connection) && ((object)xsiType.Namespace == (object)this.id2_Item))
                { }
                else
                    throw this.CreateUnknownTypeException(xsiType);
            }
            if (isNull) return null;
            Galrotro.ReportingManager.ReportingUsage.Connection o = new Galrotro.ReportingManager.ReportingUsage.Connection();
            // The eleven slots are split between attributes and children. Index 3 is reserved for
            // the EvList element and the other ten for attributes, which is why the attribute
            // branches jump from 2 to 4. Keep this mapping consistent when adding an attribute or
            // child.
            System.Boolean[] paramsRead = new System.Boolean[11];
            while (this.Reader.MoveToNextAttribute()) {
                if (!paramsRead[0] && ((object)this.Reader.LocalName == (object)this.id13_S) && ((object)this.Reader.NamespaceURI == (object)this.id2_Item)) {
                    o.Start = ToDateTime(Reader.Value);
                    paramsRead[0] = true;
                } else if (!paramsRead[1] && ((object)this.Reader.LocalName == (object)this.id14_C) && ((object)this.Reader.NamespaceURI == (object)this.id2_Item)) {
                    // XmlConvert.ToInt64 follows XML Schema number rules. For example, "1500"
                    // parses to 1500, while "1,500" or "1.5" throws FormatException, and a value
                    // beyond the long range throws OverflowException.
                    o.DurationConnect = System.Xml.XmlConvert.ToInt64(Reader.Value);
                    paramsRead[1] = true;
                } else if (!paramsRead[2] && ((object)this.Reader.LocalName == (object)this.id15_D) && ((object)this.Reader.NamespaceURI == (object)this.id2_Item)) {
                    o.DurationDisconnect = System.Xml.XmlConvert.ToInt64(Reader.Value);
                    paramsRead[2] = true;
                } else if (!paramsRead[4] && ((object)this.Reader.LocalName == (object)this.id16_Dev) && ((object)this.Reader.NamespaceURI == (object)this.id2_Item)) {
                    o.DeviceId = Reader.Value;
                    paramsRead[4] = true;
                } else if (!paramsRead[5] && ((object)this.Reader.LocalName == (object)this.id17_IMSI) && ((object)this.Reader.NamespaceURI == (object)this.id2_Item)) {
                    o.IMSI = Reader.Value;
                    paramsRead[5] = true;
                } else if (!paramsRead[6] && ((object)this.Reader.LocalName == (object)this.id18_Discon) && ((object)this.Reader.NamespaceURI == (object)this.id2_Item)) {
                    o.DisconnectReason = Reader.Value;
                    paramsRead[6] = true;
                } else if (!paramsRead[7] && ((object)this.Reader.LocalName == (object)this.id19_Err) && ((object)this.Reader.NamespaceURI == (object)this.id2_Item)) {
                    o.ErrorCode = Reader.Value;
                    paramsRead[7] = true;
                } else if (!paramsRead[8] && ((object)this.Reader.LocalName == (object)this.id20_Acc) && ((object)this.Reader.NamespaceURI == (object)this.id2_Item)) {
                    o.Account = System.Xml.XmlConvert.ToInt32(Reader.Value);
                    paramsRead[8] = true;
                } else if (!paramsRead[9] && ((object)this.Reader.LocalName == (object)this.id21_APN) && ((object)this.Reader.NamespaceURI == (object)this.id2_Item)) {
                    o.APN = Reader.Value;
                    paramsRead[9] = true;
                } else if (!paramsRead[10] && ((object)this.Reader.LocalName == (object)this.id22_N) && ((object)this.Reader.NamespaceURI == (object)this.id2_Item)) {
                    o.NetworkAvailable = System.Xml.XmlConvert.ToInt64(Reader.Value);
                    paramsRead[10] = true;
                } else if (!this.IsXmlnsAttribute(this.Reader.Name)) {
                    this.UnknownNode((object)o, ":S, :C, :D, :Dev, :IMSI, :Discon, :Err, :Acc, :APN, :N");
                }
            }
            this.Reader.MoveToElement();
            // Attributes are consumed before this check, so a self-closing Connection with
            // attributes still returns a populated object, with EvList left at its default.
            if (this.Reader.IsEmptyElement) {
                this.Reader.Skip();
                return o;
            }
            this.Reader.ReadStartElement();
            this.Reader.MoveToContent();
            int n37 = 0;
            int whileIterations37 = this.ReaderCount;
            while (this.Reader.NodeType != System.Xml.XmlNodeType.EndElement && this.Reader.NodeType != System.Xml.XmlNodeType.None) {
                if (this.Reader.NodeType == System.Xml.XmlNodeType.Element) {
                    if (!paramsRead[3] && ((object)this.Reader.LocalName == (object)this.id23_EvList) && ((object)this.Reader.NamespaceURI == (object)this.id2_Item)) {
                        // EvList is taken only once per Connection. A second EvList child is
                        // reported through UnknownNode and does not merge into the first.
                        o.EvList = this.Read21_ConnectionEventList(false, true);
                        paramsRead[3] = true;
                    } else {
                        this.UnknownNode((object)o, ":EvList");
                    }
                }
                else {
                    this.UnknownNode((object)o, ":EvList");
                }
                this.Reader.MoveToContent();
                this.CheckReaderCount(ref n37, ref whileIterations37);
            }
            ReadEndElement();
            return o;
        }

        /// <summary>
        /// Collects every E child into EventList as a ConnectionEvent, in document order.
        /// Read18_SMSList also uses the E name for SMS entries, but this reader always builds
        /// ConnectionEvent because only EvList elements lead here. Any other child goes to
        /// UnknownNode and is not added. EventList is created up front, so an empty or self-closing
        /// EvList still yields a non-null, empty list.
        /// </summary>
        Galrotro.ReportingManager.ReportingUsage.ConnectionEventList Read21_ConnectionEventList(bool isNullable, bool checkType) {
            System.Xml.XmlQualifiedName xsiType = checkType ? this.GetXsiType() : null;
            bool isNull = false;
            if (isNullable) isNull = this.ReadNull();
            if (checkType) {
                // The accepted xsi:type is ConnectionEventList, while the element that leads here
                // is named EvList. A type attribute must therefore use the longer name.
                if (xsiType == null || ((object)xsiType.Name == (object)this.id24_ConnectionEventList) && ((object)xsiType.Namespace == (object)this.id2_Item))
                { }
                else
                    throw this.CreateUnknownTypeException(xsiType);
            }
            if (isNull) return null;
            Galrotro.ReportingManager.ReportingUsage.ConnectionEventList o = new Galrotro.ReportingManager.ReportingUsage.ConnectionEventList();
            if (o.EventList == null) o.EventList = new List<Galrotro.ReportingManager.ReportingUsage.ConnectionEvent>();
            System.Collections.Generic.List<Galrotro.ReportingManager.ReportingUsage.ConnectionEvent> a_2 = (System.Collections.Generic.List<Galrotro.ReportingManager.ReportingUsage.ConnectionEvent>)o.EventList;
            while (this.Reader.MoveToNextAttribute()) {
                if (!this.IsXmlnsAttribute(Reader.Name)) {
                    UnknownNode((object)o);
                }
            }
            this.Reader.MoveToElement();
            if (this.Reader.IsEmptyElement) {
                this.Reader.Skip();
                return o;
            }
            this.Reader.ReadStartElement();
            this.Reader.MoveToContent();
            int n37 = 0;
            int whileIterations37 = this.ReaderCount;
            while (this.Reader.NodeType != System.Xml.XmlNodeType.EndElement && this.Reader.NodeType != System.Xml.XmlNodeType.None) {
                if (this.Reader.NodeType == System.Xml.XmlNodeType.Element) {
                    if (((object)this.Reader.LocalName == (object)this.id25_E) && ((object)this.Reader.NamespaceURI == (object)this.id2_Item)) {
                        if (a_2 == null) Reader.Skip();
                        else a_2.Add(this.Read20_ConnectionEvent(false, true));
                    } else {
                        this.UnknownNode((object)o, ":E");
                    }
                }
                else {
                    this.UnknownNode((object)o, ":E");
                }
                this.Reader.MoveToContent();
                this.CheckReaderCount(ref n37, ref whileIterations37);
            }
            ReadEndElement();
            return o;
        }

        /// <summary>
        /// Builds one ConnectionEvent entirely from sixteen attributes. Net and the numeric
        /// counters are parsed, R goes through XmlConvert.ToBoolean into IsRoaming, and LAC, Cell,
        /// Bearer, QDown and QUp are kept as strings. No child elements are mapped. Anything inside
        /// the element is reported and skipped by UnknownNode, so an E element with Net="1" and
        /// stray text still returns an event with NetworkId 1.
        /// </summary>
        Galrotro.ReportingManager.ReportingUsage.ConnectionEvent Read20_ConnectionEvent(bool isNullable, bool checkType) {
            System.Xml.XmlQualifiedName xsiType = checkType ? this.GetXsiType() : null;
            bool isNull = false;
            if (isNullable) isNull = this.ReadNull();
            if (checkType) {
                if (xsiType == null || ((object)xsiType.Name == (object)this.id26_ConnectionEvent) && ((object)xsiType.Namespace == (object)this.id2_Item))
                { }
                else
                    throw this.CreateUnknownTypeException(xsiType);
            }
            if (isNull) return null;
            Galrotro.ReportingManager.ReportingUsage.ConnectionEvent o = new Galrotro.ReportingManager.ReportingUsage.ConnectionEvent();
            System.Boolean[] paramsRead = new System.Boolean[16];
            while (this.Reader.MoveToNextAttribute()) {
                if (!paramsRead[0] && ((object)this.Reader.LocalName == (object)this.id27_Net) && ((object)this.Reader.NamespaceURI == (object)this.id2_Item)) {
                    // A non-integer Net throws from XmlConvert.ToInt32, and a value above
                    // 2147483647 overflows. The counters below use ToInt64 and accept the full
                    // long range.
                    o.NetworkId = System.Xml.XmlConvert.ToInt32(Reader.Value);
                    paramsRead[0] = true;
                } else if (!paramsRead[1] && ((object)this.Reader.LocalName == (object)this.id28_R) && ((object)this.Reader.NamespaceURI == (object)this.id2_Item)) {
                    // XmlConvert.ToBoolean accepts true, false, 1 and 0, with surrounding
                    // whitespace allowed. Other text such as "yes" or "True" throws
                    // FormatException.
                    o.IsRoaming = System.Xml.XmlConvert.ToBoolean(Reader.Value);
                    paramsRead[1] = true;
                } else if (!paramsRead[2] && ((object)this.Reader.LocalName == (object)this.id29_LAC) && ((object)this.Reader.NamespaceURI == (object)this.id2_Item)) {
                    o.LAC = Reader.Value;
                    paramsRead[2] = true;
                } else if (!paramsRead[3] && ((object)this.Reader.LocalName == (object)this.id30_Cell) && ((object)this.Reader.NamespaceURI == (object)this.id2_Item)) {
                    o.Cell = Reader.Value;
                    paramsRead[3] = true;
                } else if (!paramsRead[4] && ((object)this.Reader.LocalName == (object)this.id31_Bearer) && ((object)this.Reader.NamespaceURI == (object)this.id2_Item)) {
                    o.Bearer = Reader.Value;
                    paramsRead[4] = true;
                } else if (!paramsRead[5] && ((object)this.Reader.LocalName == (object)this.id15_D) && ((object)this.Reader.NamespaceURI == (object)this.id2_Item)) {
                    o.Duration = System.Xml.XmlConvert.ToInt64(Reader.Value);
                    paramsRead[5] = true;
                } else if (!paramsRead[6] && ((object)this.Reader.LocalName == (object)this.id32_Down) && ((object)this.Reader.NamespaceURI == (object)this.id2_Item)) {
                    o.Down = System.Xml.XmlConvert.ToInt64(Reader.Value);
                    paramsRead[6] = true;
                } else if (!paramsRead[7] && ((object)this.Reader.LocalName == (object)this.id33_Up) && ((object)this.Reader.NamespaceURI == (object)this.id2_Item)) {
                    o.Up = System.Xml.XmlConvert.ToInt64(Reader.Value);
                    paramsRead[7] = true;
                } else if (!paramsRead[8] && ((object)this.Reader.LocalName == (object)this.id34_DIdleDown) && ((object)this.Reader.NamespaceURI == (object)this.id2_Item)) {
                    o.DIdleDown = System.Xml.XmlConvert.ToInt64(Reader.Value);
                    paramsRead[8] = true;
                } else if (!paramsRead[9] && ((object)this.Reader.LocalName == (object)this.id35_QDown) && ((object)this.Reader.NamespaceURI == (object)this.id2_Item)) {
                    // QDown and QUp stay strings even though the neighbouring counters are parsed,
                    // so no numeric check is done on them here.
                    o.QDown = Reader.Value;
                    paramsRead[9] = true;
                } else if (!paramsRead[10] && ((object)this.Reader.LocalName == (object)this.id36_MinDown) && ((object)this.Reader.NamespaceURI == (object)this.id2_Item)) {
                    o.MinDown = System.Xml.XmlConvert.ToInt64(Reader.Value);
                    paramsRead[10] = true;
                } else if (!paramsRead[11] && ((object)this.Reader.LocalName == (object)this.id37_MaxDown) && ((object)this.Reader.NamespaceURI == (object)this.id2_Item)) {
                    o.MaxDown = System.Xml.XmlConvert.ToInt64(Reader.Value);
                    paramsRead[11] = true;
                } else if (!paramsRead[12] && ((object)this.Reader.LocalName == (object)this.id38_DIdleUp) && ((object)this.Reader.NamespaceURI == (object)this.id2_Item)) {
                    o.DIdleUp = System.Xml.XmlConvert.ToInt64(Reader.Value);
                    paramsRead[12] = true;
                } else if (!paramsRead[13] && ((object)this.Reader.LocalName == (object)this.id39_QUp) && ((object)this.Reader.NamespaceURI == (object)this.id2_Item)) {
                    o.QUp = Reader.Value;
                    paramsRead[13] = true;
                } else if (!paramsRead[14] && ((object)this.Reader.LocalName == (object)this.id40_MinUp) && ((object)this.Reader.NamespaceURI == (object)this.id2_Item)) {
                    o.MinUp = System.Xml.XmlConvert.ToInt64(Reader.Value);
                    paramsRead[14] = true;
                } else if (!paramsRead[15] && ((object)this.Reader.LocalName == (object)this.id41_MaxUp) && ((object)this.Reader.NamespaceURI == (object)this.id2_Item)) {
                    o.MaxUp = System.Xml.XmlConvert.ToInt64(Reader.Value);
                    paramsRead[15] = true;
                } else if (!this.IsXmlnsAttribute(this.Reader.Name)) {
                    this.UnknownNode((object)o, ":Net, :R, :LAC, :Cell, :Bearer, :D, :Down, :Up, :DIdleDown, :QDown, :MinDown, :MaxDown, :DIdleUp, :QUp, :MinUp, :MaxUp");
                }
            }
            this.Reader.MoveToElement();
            if (this.Reader.IsEmptyElement) {
                this.Reader.Skip();
                return o;
            }
            this.Reader.ReadStartElement();
            this.Reader.MoveToContent();
            int n37 = 0;
            int whileIterations37 = this.ReaderCount;
            while (this.Reader.NodeType != System.Xml.XmlNodeType.EndElement && this.Reader.NodeType != System.Xml.XmlNodeType.None) {
                // With no mapped child elements, both branches pass every content node to
                // UnknownNode with an empty list of expected names.
                if (this.Reader.NodeType == System.Xml.XmlNodeType.Element) {

                    {
                        this.UnknownNode((object)o, "");
                    }
                }
                else {
                    this.UnknownNode((object)o, "");
                }
                this.Reader.MoveToContent();
                this.CheckReaderCount(ref n37, ref whileIterations37);
            }
            ReadEndElement();
            return o;
        }

        /// <summary>
        /// Collects each E child into List as an SmsEntry via Read17_SmsEntry. The element that
        /// leads here is SMS inside ReportingUsage, but the accepted xsi:type is SMSList. The List
        /// is allocated before reading, so a self-closing SMS element returns an empty List. Two E
        /// children produce two entries in the order they appear.
        /// </summary>
        Galrotro.ReportingManager.ReportingUsage.SMSList Read18_SMSList(bool isNullable, bool checkType) {
            System.Xml.XmlQualifiedName xsiType = checkType ? this.GetXsiType() : null;
            bool isNull = false;
            if (isNullable) isNull = this.ReadNull();
            if (checkType) {
                if (xsiType == null || ((object)xsiType.Name == (object)this.id42_SMSList) && ((object)xsiType.Namespace == (object)this.id2_Item))
                { }
                else
                    throw this.CreateUnknownTypeException(xsiType);
            }
            if (isNull) return null;
            Galrotro.ReportingManager.ReportingUsage.SMSList o = new Galrotro.ReportingManager.ReportingUsage.SMSList();
            if (o.List == null) o.List = new List<Galrotro.ReportingManager.ReportingUsage.SmsEntry>();
            System.Collections.Generic.List<Galrotro.ReportingManager.ReportingUsage.SmsEntry> a_2 = (System.Collections.Generic.List<Galrotro.ReportingManager.ReportingUsage.SmsEntry>)o.List;
            while (this.Reader.MoveToNextAttribute()) {
                if (!this.IsXmlnsAttribute(Reader.Name)) {
                    UnknownNode((object)o);
                }
            }
            this.Reader.MoveToElement();
            if (this.Reader.IsEmptyElement) {
                this.Reader.Skip();
                return o;
            }
            this.Reader.ReadStartElement();
            this.Reader.MoveToContent();
            int n37 = 0;
            int whileIterations37 = this.ReaderCount;
            while (this.Reader.NodeType != System.Xml.XmlNodeType.EndElement && this.Reader.NodeType != System.Xml.XmlNodeType.None) {
                if (this.Reader.NodeType == System.Xml.XmlNodeType.Element) {
                    if (((object)this.Reader.LocalName == (object)this.id25_E) && ((object)this.Reader.NamespaceURI == (object)this.id2_Item)) {
                        if (a_2 == null) Reader.Skip();
                        else a_2.Add(this.Read17_SmsEntry(false, true));
                    } else {
                        this.UnknownNode((object)o, ":E");
                    }
                }
                else {
                    this.UnknownNode((object)o, ":E");
                }
                this.Reader.MoveToContent();
                this.CheckReaderCount(ref n37, ref whileIterations37);
            }
            ReadEndElement();
            return o;
        }

        /// <summary>
        /// Builds one SmsEntry from four attributes. S goes through ToDateTime into Start, T and
        /// IMSI stay strings, and Dev goes through XmlConvert.ToGuid. Dev must parse as a Guid, or
        /// FormatException is thrown and the whole document fails to load. No child content is
        /// expected; anything inside is reported and skipped.
        /// </summary>
        Galrotro.ReportingManager.ReportingUsage.SmsEntry Read17_SmsEntry(bool isNullable, bool checkType) {
            System.Xml.XmlQualifiedName xsiType = checkType ? this.GetXsiType() : null;
            bool isNull = false;
            if (isNullable) isNull = this.ReadNull();
            if (checkType) {
                if (xsiType == null || ((object)xsiType.Name == (object)this.id43_SmsEntry) && ((object)xsiType.Namespace == (object)this.id2_Item))
                { }
                else
                    throw this.CreateUnknownTypeException(xsiType);
            }
            if (isNull) return null;
            Galrotro.ReportingManager.ReportingUsage.SmsEntry o = new Galrotro.ReportingManager.ReportingUsage.SmsEntry();
            System.Boolean[] paramsRead = new System.Boolean[4];
            while (this.Reader.MoveToNextAttribute()) {
                if (!paramsRead[0] && ((object)this.Reader.LocalName == (object)this.id13_S) && ((object)this.Reader.NamespaceURI == (object)this.id2_Item)) {
                    // ToDateTime is the base class helper for xs:dateTime text. An unparsable S
                    // attribute throws rather than leaving Start at its default.
                    o.Start = ToDateTime(Reader.Value);
                    paramsRead[0] = true;
                } else if (!paramsRead[1] && ((object)this.Reader.LocalName == (object)this.id44_T) && ((object)this.Reader.NamespaceURI == (object)this.id2_Item)) {
                    o.Type = Reader.Value;
                    paramsRead[1] = true;
                } else if (!paramsRead[2] && ((object)this.Reader.LocalName == (object)this.id17_IMSI) && ((object)this.Reader.NamespaceURI == (object)this.id2_Item)) {
                    o.IMSI = Reader.Value;
                    paramsRead[2] = true;
                } else if (!paramsRead[3] && ((object)this.Reader.LocalName == (object)this.id16_Dev) && ((object)this.Reader.NamespaceURI == (object)this.id2_Item)) {
                    o.Dev = System.Xml.XmlConvert.ToGuid(Reader.Value);
                    paramsRead[3] = true;
                } else if (!this.IsXmlnsAttribute(this.Reader.Name)) {
                    this.UnknownNode((object)o, ":S, :T, :IMSI, :Dev");
                }
            }
            this.Reader.MoveToElement();
            if (this.Reader.IsEmptyElement) {
                this.Reader.Skip();
                return o;
            }
            this.Reader.ReadStartElement();
            this.Reader.MoveToContent();
            int n37 = 0;
            int whileIterations37 = this.ReaderCount;
            while (this.Reader.NodeType != System.Xml.XmlNodeType.EndElement && this.Reader.NodeType != System.Xml.XmlNodeType.None) {
                if (this.Reader.NodeType == System.Xml.XmlNodeType.Element) {

                    {
                        this.UnknownNode((object)o, "");
                    }
                }
                else {
                    this.UnknownNode((object)o, "");
                }
                this.Reader.MoveToContent();
                this.CheckReaderCount(ref n37, ref whileIterations37);
            }
            ReadEndElement();
            return o;
        }

        /// <summary>
        /// Builds ReportingInformation from five optional children. LastUpdateDate is element text
        /// passed through ToDateTime. The other four each delegate to a nested reader: DeviceList
        /// to Read5_Devices, SimCards to Read7_Sims, System to Read12_SystemData and Product to
        /// Read15_ProductData. Element names again differ from type names; for example, the
        /// SimCards element is checked against the Sims xsi:type inside Read7_Sims. Children may
        /// come in any order, and a second copy of any of them is reported through UnknownNode.
        /// </summary>
        Galrotro.ReportingManager.ReportingInformation Read16_ReportingInformation(bool isNullable, bool checkType) {
            System.Xml.XmlQualifiedName xsiType = checkType ? this.GetXsiType() : null;
            bool isNull = false;
            if (isNullable) isNull = this.ReadNull();
            if (checkType) {
                if (xsiType == null || ((object)xsiType.Name == (object)this.id45_ReportingInformation) && ((object)xsiType.Namespace == (object)this.id2_Item))
                { }
                else
                    throw this.CreateUnknownTypeException(xsiType);
            }
            if (isNull) return null;
            Galrotro.ReportingManager.ReportingInformation o = new Galrotro.ReportingManager.ReportingInformation();
            System.Boolean[] paramsRead = new System.Boolean[5];
            while (this.Reader.MoveToNextAttribute()) {
                if (!this.IsXmlnsAttribute(Reader.Name)) {
                    UnknownNode((object)o);
                }
            }
            this.Reader.MoveToElement();
            if (this.Reader.IsEmptyElement) {
                this.Reader.Skip();
                return o;
            }
            this.Reader.ReadStartElement();
            this.Reader.MoveToContent();
            int n37 = 0;
            int whileIterations37 = this.ReaderCount;
            while (this.Reader.NodeType != System.Xml.XmlNodeType.EndElement && this.Reader.NodeType != System.Xml.XmlNodeType.None) {
                if (this.Reader.NodeType == System.Xml.XmlNodeType.Element) {
                    if (!paramsRead[0] && ((object)this.Reader.LocalName == (object)this.id46_LastUpdateDate) && ((object)this.Reader.NamespaceURI == (object)this.id2_Item)) {
                        // ReadElementString reads the element's text and moves past its end tag.
                        // The text is then parsed as a date, so malformed content throws instead
                        // of being ignored.
                        o.LastUpdateDate = ToDateTime(this.Reader.ReadElementString());
                        paramsRead[0] = true;
                    } else if (!paramsRead[1] && ((object)this.Reader.LocalName == (object)this.id47_DeviceList) && ((object)this.Reader.NamespaceURI == (object)this.id2_Item)) {
                        o.DeviceList = this.Read5_Devices(false, true);
                        paramsRead[1] = true;
                    } else if (!paramsRead[2] && ((object)this.Reader.LocalName == (object)this.id48_SimCards) && ((object)this.Reader.NamespaceURI == (object)this.id2_Item)) {
                        o.SimCards = this.Read7_Sims(false, true);
                        paramsRead[2] = true;
                    } else if (!paramsRead[3] && ((object)this.Reader.LocalName == (object)this.id49_System) && ((object)this.Reader.NamespaceURI == (object)this.id2_Item)) {
                        o.System = this.Read12_SystemData(false, true);
                        paramsRead[3] = true;
                    } else if (!paramsRead[4] && ((object)this.Reader.LocalName == (object)this.id50_Product) && ((object)this.Reader.NamespaceURI == (object)this.id2_Item)) {
                        o.Product = this.Read15_ProductData(false, true);
                        paramsRead[4] = true;
                    } else {
                        this.UnknownNode((object)o, ":LastUpdateDate, :DeviceList, :SimCards, :System, :Product");
                    }
                }
                else {
                    this.UnknownNode((object)o, ":LastUpdateDate, :DeviceList, :SimCards, :System, :Product");
                }
                this.Reader.MoveToContent();
                this.CheckReaderCount(ref n37, ref whileIterations37);
            }
            ReadEndElement();
            return o;
        }

        /// <summary>
        /// Builds ProductData from ten optional children. Language, Opco, RouteToMarket, FromLite,
        /// FromLiteToProf and Package are kept as text. SupportedFeatures and EnabledFeatures are
        /// parsed as Int32 from element text. Privacy is read as OpcoFlags, and Q is read as QDef
        /// into DefQuantiles. Because the numbers come from ReadElementString, empty content fails
        /// the integer conversion rather than defaulting to 0.
        /// </summary>
        Galrotro.ReportingManager.ReportingInformation.ProductData Read15_ProductData(bool isNullable, bool checkType) {
            System.Xml.XmlQualifiedName xsiType = checkType ? this.GetXsiType() : null;
            bool isNull = false;
            if (isNullable) isNull = this.ReadNull();
            if (checkType) {
                if (xsiType == null || ((object)xsiType.Name == (object)this.id51_ProductData) && ((object)xsiType.Namespace == (object)this.id2_Item))
                { }
                else
                    throw this.CreateUnknownTypeException(xsiType);
            }
            if (isNull) return null;
            Galrotro.ReportingManager.ReportingInformation.ProductData o = new Galrotro.ReportingManager.ReportingInformation.ProductData();
            System.Boolean[] paramsRead = new System.Boolean[10];
            while (this.Reader.MoveToNextAttribute()) {
                if (!this.IsXmlnsAttribute(Reader.Name)) {
                    UnknownNode((object)o);
                }
            }
            this.Reader.MoveToElement();
            if (this.Reader.IsEmptyElement) {
                this.Reader.Skip();
                return o;
            }
            this.Reader.ReadStartElement();
            this.Reader.MoveToContent();
            int n37 = 0;
            int whileIterations37 = this.ReaderCount;
            while (this.Reader.NodeType != System.Xml.XmlNodeType.EndElement && this.Reader.NodeType != System.Xml.XmlNodeType.None) {
                if (this.Reader.NodeType == System.Xml.XmlNodeType.Element) {
                    if (!paramsRead[0] && ((object)this.Reader.LocalName == (object)this.id52_Language) && ((object)this.Reader.NamespaceURI == (object)this.id2_Item)) {
                        o.Language = this.Reader.ReadElementString();
                        paramsRead[0] = true;
                    } else if (!paramsRead[1] && ((object)this.Reader.LocalName == (object)this.id53_Opco) && ((object)this.Reader.NamespaceURI == (object)this.id2_Item)) {
                        o.Opco = this.Reader.ReadElementString();
                        paramsRead[1] = true;
                    } else if (!paramsRead[2] && ((object)this.Reader.LocalName == (object)this.id54_SupportedFeatures) && ((object)this.Reader.NamespaceURI == (object)this.id2_Item)) {
                        // For example, a SupportedFeatures element containing 12 sets 12. One
                        // containing 0x0C throws FormatException, because XmlConvert takes only
                        // decimal digits with an optional sign.
                        o.SupportedFeatures = System.Xml.XmlConvert.ToInt32(this.Reader.ReadElementString());
                        paramsRead[2] = true;
                    } else if (!paramsRead[3] && ((object)this.Reader.LocalName == (object)this.id55_EnabledFeatures) && ((object)this.Reader.NamespaceURI == (object)this.id2_Item)) {
                        o.EnabledFeatures = System.Xml.XmlConvert.ToInt32(this.Reader.ReadElementString());
                        paramsRead[3] = true;
                    } else if (!paramsRead[4] && ((object)this.Reader.LocalName == (object)this.id56_RouteToMarket) && ((object)this.Reader.NamespaceURI == (object)this.id2_Item)) {
                        o.RouteToMarket = this.Reader.ReadElementString();
                        paramsRead[4] = true;
                    } else if (!paramsRead[5] && ((object)this.Reader.LocalName == (object)this.id57_FromLite) && ((object)this.Reader.NamespaceURI == (object)this.id2_Item)) {
                        o.FromLite = this.Reader.ReadElementString();
                        paramsRead[5] = true;
                    } else if (!paramsRead[6] && ((object)this.Reader.LocalName == (object)this.id58_FromLiteToProf) && ((object)this.Reader.NamespaceURI == (object)this.id2_Item)) {
                        o.FromLiteToProf = this.Reader.ReadElementString();
                        paramsRead[6] = true;
                    } else if (!paramsRead[7] && ((object)this.Reader.LocalName == (object)this.id59_Package) && ((object)this.Reader.NamespaceURI == (object)this.id2_Item)) {
                        o.Package = this.Reader.ReadElementString();
                        paramsRead[7] = true;
                    } else if (!paramsRead[8] && ((object)this.Reader.LocalName == (object)this.id60_Privacy) && ((object)this.Reader.NamespaceURI == (object)this.id2_Item)) {
                        // The Privacy element leads to Read13_OpcoFlags, whose accepted xsi:type
                        // is OpcoFlags, not Privacy.
                        o.Privacy = this.Read13_OpcoFlags(false, true);
                        paramsRead[8] = true;
                    } else if (!paramsRead[9] && ((object)this.Reader.LocalName == (object)this.id61_Q) && ((object)this.Reader.NamespaceURI == (object)this.id2_Item)) {
                        // The element name here is the single letter Q, stored in the DefQuantiles
                        // property. Read14_QDef then checks the xsi:type against QDef.
                        o.DefQuantiles = this.Read14_QDef(false, true);
                        paramsRead[9] = true;
                    } else {
                        this.UnknownNode((object)o, ":Language, :Opco, :SupportedFeatures, :EnabledFeatures, :RouteToMarket, :FromLite, :FromLiteToProf, :Package, :Privacy, :Q");
                    }
                }
                else {
                    this.UnknownNode((object)o, ":Language, :Opco, :SupportedFeatures, :EnabledFeatures, :RouteToMarket, :FromLite, :FromLiteToProf, :Package, :Privacy, :Q");
                }
                this.Reader.MoveToContent();
                this.CheckReaderCount(ref n37, ref whileIterations37);
            }
            ReadEndElement();
            return o;
        }

        /// <summary>
        /// Builds QDef from three attributes: Def as a string, and IdleThreshold and SampleInterval
        /// as Int32 via XmlConvert. No child elements are mapped. An absent attribute leaves its
        /// member at the constructor value; for example, a Q element with only Def set leaves
        /// IdleThreshold and SampleInterval at whatever QDef's constructor sets.
        /// </summary>
        Galrotro.ReportingManager.ReportingInformation.QDef Read14_QDef(bool isNullable, bool checkType) {
            System.Xml.XmlQualifiedName xsiType = checkType ? this.GetXsiType() : null;
            bool isNull = false;
            if (isNullable) isNull = this.ReadNull();
            if (checkType) {
                if (xsiType == null || ((object)xsiType.Name == (object)this.id62_QDef) && ((object)xsiType.Namespace == (object)this.id2_Item))
                { }
                else
                    throw this.CreateUnknownTypeException(xsiType);
            }
            if (isNull) return null;
            Galrotro.ReportingManager.ReportingInformation.QDef o = new Galrotro.ReportingManager.ReportingInformation.QDef();
            System.Boolean[] paramsRead = new System.Boolean[3];
            while (this.Reader.MoveToNextAttribute()) {
                if (!paramsRead[0] && ((object)this.Reader.LocalName == (object)this.id63_Def) && ((object)this.Reader.NamespaceURI == (object)this.id2_Item)) {
                    o.Def = Reader.Value;
                    paramsRead[0] = true;
                } else if (!paramsRead[1] && ((object)this.Reader.LocalName == (object)this.id64_IdleThreshold) && ((object)this.Reader.NamespaceURI == (object)this.id2_Item)) {
                    // IdleThreshold and SampleInterval are not range-checked here. Negative values
                    // such as "-5" parse, while decimals such as "2.5" throw FormatException.
                    o.IdleThreshold = System.Xml.XmlConvert.ToInt32(Reader.Value);
                    paramsRead[1] = true;
                } else if (!paramsRead[2] && ((object)this.Reader.LocalName == (object)this.id65_SampleInterval) && ((object)this.Reader.NamespaceURI == (object)this.id2_Item)) {
                    o.SampleInterval = System.Xml.XmlConvert.ToInt32(Reader.Value);
                    paramsRead[2] = true;
                } else if (!this.IsXmlnsAttribute(this.Reader.Name)) {
                    this.UnknownNode((object)o, ":Def, :IdleThreshold, :SampleInterval");
                }
            }
            this.Reader.MoveToElement();
            if (this.Reader.IsEmptyElement) {
                this.Reader.Skip();
                return o;
            }
            this.Reader.ReadStartElement();
            this.Reader.MoveToContent();
            int n37 = 0;
            int whileIterations37 = this.ReaderCount;
            while (this.Reader.NodeType != System.Xml.XmlNodeType.EndElement && this.Reader.NodeType != System.Xml.XmlNodeType.None) {
                if (this.Reader.NodeType == System.Xml.XmlNodeType.Element) {

                    {
                        this.UnknownNode((object)o, "");
                    }
                }
                else {
                    this.UnknownNode((object)o, "");
                }
                this.Reader.MoveToContent();
                this.CheckReaderCount(ref n37, ref whileIterations37);
            }
            ReadEndElement();
            return o;
        }

        /// <summary>
        /// Builds OpcoFlags from five boolean attributes: ReportingOn, Hashed, LAC, Cell and APN,
        /// each parsed by XmlConvert.ToBoolean. It is reached from the Privacy element of
        /// ProductData. An absent attribute leaves its flag at the constructor default, while a
        /// value like "on" throws and ends the read.
        /// </summary>
        Galrotro.ReportingManager.ReportingInformation.OpcoFlags Read13_OpcoFlags(bool isNullable, bool checkType) {
            System.Xml.XmlQualifiedName xsiType = checkType ? this.GetXsiType() : null;
            bool isNull = false;
            if (isNullable) isNull = this.ReadNull();
            if (checkType) {
                if (xsiType == null || ((object)xsiType.Name == (object)this.id66_OpcoFlags) && ((object)xsiType.Namespace == (object)this.id2_Item))
                { }
                else
                    throw this.CreateUnknownTypeException(xsiType);
            }
            if (isNull) return null;
            Galrotro.ReportingManager.ReportingInformation.OpcoFlags o = new Galrotro.ReportingManager.ReportingInformation.OpcoFlags();
            System.Boolean[] paramsRead = new System.Boolean[5];
            while (this.Reader.MoveToNextAttribute()) {
                if (!paramsRead[0] && ((object)this.Reader.LocalName == (object)this.id67_ReportingOn) && ((object)this.Reader.NamespaceURI == (object)this.id2_Item)) {
                    o.ReportingOn = System.Xml.XmlConvert.ToBoolean(Reader.Value);
                    paramsRead[0] = true;
                } else if (!paramsRead[1] && ((object)this.Reader.LocalName == (object)this.id68_Hashed) && ((object)this.Reader.NamespaceURI == (object)this.id2_Item)) {
                    o.Hashed = System.Xml.XmlConvert.ToBoolean(Reader.Value);
                    paramsRead[1] = true;
                } else if (!paramsRead[2] && ((object)this.Reader.LocalName == (object)this.id29_LAC) && ((object)this.Reader.NamespaceURI == (object)this.id2_Item)) {
                    o.LAC = System.Xml.XmlConvert.ToBoolean(Reader.Value);
                    paramsRead[2] = true;
                } else if (!paramsRead[3] && ((object)this.Reader.LocalName == (object)this.id30_Cell) && ((object)this.Reader.NamespaceURI == (object)this.id2_Item)) {
                    o.Cell = System.Xml.XmlConvert.ToBoolean(Reader.Value);
                    paramsRead[3] = true;
                } else if (!paramsRead[4] && ((object)this.Reader.LocalName == (object)this.id21_APN) && ((object)this.Reader.NamespaceURI == (object)this.id2_Item)) {
                    o.APN = System.Xml.XmlConvert.ToBoolean(Reader.Value);
                    paramsRead[4] = true;
                } else if (!this.IsXmlnsAttribute(this.Reader.Name)) {
                    this.UnknownNode((object)o, ":ReportingOn, :Hashed, :LAC, :Cell, :APN");
                }
            }
            this.Reader.MoveToElement();
            if (this.Reader.IsEmptyElement) {
                this.Reader.Skip();
                return o;
            }
            this.Reader.ReadStartElement();
            this.Reader.MoveToContent();
            int n37 = 0;
            int whileIterations37 = this.ReaderCount;
            while (this.Reader.NodeType != System.Xml.XmlNodeType.EndElement && this.Reader.NodeType != System.Xml.XmlNodeType.None) {
                if (this.Reader.NodeType == System.Xml.XmlNodeType.Element) {

                    {
                        this.UnknownNode((object)o, "");
                    }
                }
                else {
                    this.UnknownNode((object)o, "");
                }
                this.Reader.MoveToContent();
                this.CheckReaderCount(ref n37, ref whileIterations37);
            }
            ReadEndElement();
            return o;
        }

        /// <summary>
        /// Builds SystemData from four optional children, each a nested record. Oem goes to
        /// Read8_OEM, OS to Read9_Os, Browser to Read10_DefaultBrowser and Email to
        /// Read11_DefaultEmail. Matching is by reference on atomized, case-sensitive names. An OEM
        /// element here is therefore not the Oem child, since OEM is only the xsi:type name, and it
        /// goes to UnknownNode.
        /// </summary>
        Galrotro.ReportingManager.ReportingInformation.SystemData Read12_SystemData(bool isNullable, bool checkType) {
            System.Xml.XmlQualifiedName xsiType = checkType ? this.GetXsiType() : null;
            bool isNull = false;
            if (isNullable) isNull = this.ReadNull();
            if (checkType) {
                if (xsiType == null || ((object)xsiType.Name == (object)this.id69_SystemData) && ((object)xsiType.Namespace == (object)this.id2_Item))
                { }
                else
                    throw this.CreateUnknownTypeException(xsiType);
            }
            if (isNull) return null;
            Galrotro.ReportingManager.ReportingInformation.SystemData o = new Galrotro.ReportingManager.ReportingInformation.SystemData();
            System.Boolean[] paramsRead = new System.Boolean[4];
            while (this.Reader.MoveToNextAttribute()) {
                if (!this.IsXmlnsAttribute(Reader.Name)) {
                    UnknownNode((object)o);
                }
            }
            this.Reader.MoveToElement();
            if (this.Reader.IsEmptyElement) {
                this.Reader.Skip();
                return o;
            }
            this.Reader.ReadStartElement();
            this.Reader.MoveToContent();
            int n37 = 0;
            int whileIterations37 = this.ReaderCount;
            while (this.Reader.NodeType != System.Xml.XmlNodeType.EndElement && this.Reader.NodeType != System.Xml.XmlNodeType.None) {
                if (this.Reader.NodeType == System.Xml.XmlNodeType.Element) {
                    if (!paramsRead[0] && ((object)this.Reader.LocalName == (object)this.id70_Oem) && ((object)this.Reader.NamespaceURI == (object)this.id2_Item)) {
                        o.Oem = this.Read8_OEM(false, true);
                        paramsRead[0] = true;
                    } else if (!paramsRead[1] && ((object)this.Reader.LocalName == (object)this.id71_OS) && ((object)this.Reader.NamespaceURI == (object)this.id2_Item)) {
                        // The element name OS leads to the Os type. id71_OS and id77_Os are
                        // separate strings, so only the upper-case form is accepted as the element
                        // and only the mixed-case form as the xsi:type.
                        o.OS = this.Read9_Os(false, true);
                        paramsRead[1] = true;
                    } else if (!paramsRead[2] && ((object)this.Reader.LocalName == (object)this.id72_Browser) && ((object)this.Reader.NamespaceURI == (object)this.id2_Item)) {
                        o.Browser = this.Read10_DefaultBrowser(false, true);
                        paramsRead[2] = true;
                    } else if (!paramsRead[3] && ((object)this.Reader.LocalName == (object)this.id73_Email) && ((object)this.Reader.NamespaceURI == (object)this.id2_Item)) {
                        o.Email = this.Read11_DefaultEmail(false, true);
                        paramsRead[3] = true;
                    } else {
                        this.UnknownNode((object)o, ":Oem, :OS, :Browser, :Email");
                    }
                }
                else {
                    this.UnknownNode((object)o, ":Oem, :OS, :Browser, :Email");
                }
                this.Reader.MoveToContent();
                this.CheckReaderCount(ref n37, ref whileIterations37);
            }
            ReadEndElement();
            return o;
        }

        /// <summary>
        /// Builds DefaultEmail from Name and Version element text. It shares both name fields with
        /// Read10_DefaultBrowser and Read9_Os, so the same Name and Version children are understood
        /// in all three readers. Only the enclosing element decides which type is built; here it is
        /// the Email child of SystemData.
        /// </summary>
        Galrotro.ReportingManager.ReportingInformation.DefaultEmail Read11_DefaultEmail(bool isNullable, bool checkType) {
            System.Xml.XmlQualifiedName xsiType = checkType ? this.GetXsiType() : null;
            bool isNull = false;
            if (isNullable) isNull = this.ReadNull();
            if (checkType) {
                if (xsiType == null || ((object)xsiType.Name == (object)this.id74_DefaultEmail) && ((object)xsiType.Namespace == (object)this.id2_Item))
                { }
                else
                    throw this.CreateUnknownTypeException(xsiType);
            }
            if (isNull) return null;
            Galrotro.ReportingManager.ReportingInformation.DefaultEmail o = new Galrotro.ReportingManager.ReportingInformation.DefaultEmail();
            System.Boolean[] paramsRead = new System.Boolean[2];
            while (this.Reader.MoveToNextAttribute()) {
                if (!this.IsXmlnsAttribute(Reader.Name)) {
                    UnknownNode((object)o);
                }
            }
            this.Reader.MoveToElement();
            if (this.Reader.IsEmptyElement) {
                this.Reader.Skip();
                return o;
            }
            this.Reader.ReadStartElement();
            this.Reader.MoveToContent();
            int n37 = 0;
            int whileIterations37 = this.ReaderCount;
            while (this.Reader.NodeType != System.Xml.XmlNodeType.EndElement && this.Reader.NodeType != System.Xml.XmlNodeType.None) {
                if (this.Reader.NodeType == System.Xml.XmlNodeType.Element) {
                    if (!paramsRead[0] && ((object)this.Reader.LocalName == (object)this.id75_Name) && ((object)this.Reader.NamespaceURI == (object)this.id2_Item)) {
                        o.Name = this.Reader.ReadElementString();
                        paramsRead[0] = true;
                    } else if (!paramsRead[1] && ((object)this.Reader.LocalName == (object)this.id5_Version) && ((object)this.Reader.NamespaceURI == (object)this.id2_Item)) {
                        o.Version = this.Reader.ReadElementString();
                        paramsRead[1] = true;
                    } else {
                        this.UnknownNode((object)o, ":Name, :Version");
                    }
                }
                else {
                    this.UnknownNode((object)o, ":Name, :Version");
                }
                this.Reader.MoveToContent();
                this.CheckReaderCount(ref n37, ref whileIterations37);
            }
            ReadEndElement();
            return o;
        }

        /// <summary>
        /// Same shape as Read11_DefaultEmail but returns DefaultBrowser; it is reached from the
        /// Browser element of SystemData. If two Name children appear, the first value is kept:
        /// paramsRead[0] then blocks the second, which UnknownNode reports and skips.
        /// </summary>
        Galrotro.ReportingManager.ReportingInformation.DefaultBrowser Read10_DefaultBrowser(bool isNullable, bool checkType) {
            System.Xml.XmlQualifiedName xsiType = checkType ? this.GetXsiType() : null;
            bool isNull = false;
            if (isNullable) isNull = this.ReadNull();
            if (checkType) {
                if (xsiType == null || ((object)xsiType.Name == (object)this.id76_DefaultBrowser) && ((object)xsiType.Namespace == (object)this.id2_Item))
                { }
                else
                    throw this.CreateUnknownTypeException(xsiType);
            }
            if (isNull) return null;
            Galrotro.ReportingManager.ReportingInformation.DefaultBrowser o = new Galrotro.ReportingManager.ReportingInformation.DefaultBrowser();
            System.Boolean[] paramsRead = new System.Boolean[2];
            while (this.Reader.MoveToNextAttribute()) {
                if (!this.IsXmlnsAttribute(Reader.Name)) {
                    UnknownNode((object)o);
                }
            }
            this.Reader.MoveToElement();
            if (this.Reader.IsEmptyElement) {
                this.Reader.Skip();
                return o;
            }
            this.Reader.ReadStartElement();
            this.Reader.MoveToContent();
            int n37 = 0;
            int whileIterations37 = this.ReaderCount;
            while (this.Reader.NodeType != System.Xml.XmlNodeType.EndElement && this.Reader.NodeType != System.Xml.XmlNodeType.None) {
                if (this.Reader.NodeType == System.Xml.XmlNodeType.Element) {
                    if (!paramsRead[0] && ((object)this.Reader.LocalName == (object)this.id75_Name) && ((object)this.Reader.NamespaceURI == (object)this.id2_Item)) {
                        o.Name = this.Reader.ReadElementString();
                        paramsRead[0] = true;
                    } else if (!paramsRead[1] && ((object)this.Reader.LocalName == (object)this.id5_Version) && ((object)this.Reader.NamespaceURI == (object)this.id2_Item)) {
                        o.Version = this.Reader.ReadElementString();
                        paramsRead[1] = true;
                    } else {
                        this.UnknownNode((object)o, ":Name, :Version");
                    }
                }
                else {
                    this.UnknownNode((object)o, ":Name, :Version");
                }
                this.Reader.MoveToContent();
                this.CheckReaderCount(ref n37, ref whileIterations37);
            }
            ReadEndElement();
            return o;
        }

        /// <summary>
        /// Builds Os from four text children: Platform, Name, Version and Language. Language reuses
        /// the id52_Language name that Read15_ProductData also reads, so the same element name
        /// fills ProductData.Language or Os.Language depending on its parent. Each value is stored
        /// as raw text; nothing is trimmed or parsed.
        /// </summary>
        Galrotro.ReportingManager.ReportingInformation.Os Read9_Os(bool isNullable, bool checkType) {
            System.Xml.XmlQualifiedName xsiType = checkType ? this.GetXsiType() : null;
            bool isNull = false;
            if (isNullable) isNull = this.ReadNull();
            if (checkType) {
                if (xsiType == null || ((object)xsiType.Name == (object)this.id77_Os) && ((object)xsiType.Namespace == (object)this.id2_Item))
                { }
                else
                    throw this.CreateUnknownTypeException(xsiType);
            }
            if (isNull) return null;
            Galrotro.ReportingManager.ReportingInformation.Os o = new Galrotro.ReportingManager.ReportingInformation.Os();
            System.Boolean[] paramsRead = new System.Boolean[4];
            while (this.Reader.MoveToNextAttribute()) {
                if (!this.IsXmlnsAttribute(Reader.Name)) {
                    UnknownNode((object)o);
                }
            }
            this.Reader.MoveToElement();
            if (this.Reader.IsEmptyElement) {
                this.Reader.Skip();
                return o;
            }
            this.Reader.ReadStartElement();
            this.Reader.MoveToContent();
            int n37 = 0;
            int whileIterations37 = this.ReaderCount;
            while (this.Reader.NodeType != System.Xml.XmlNodeType.EndElement && this.Reader.NodeType != System.Xml.XmlNodeType.None) {
                if (this.Reader.NodeType == System.Xml.XmlNodeType.Element) {
                    if (!paramsRead[0] && ((object)this.Reader.LocalName == (object)this.id78_Platform) && ((object)this.Reader.NamespaceURI == (object)this.id2_Item)) {
                        o.Platform = this.Reader.ReadElementString();
                        paramsRead[0] = true;
                    } else if (!paramsRead[1] && ((object)this.Reader.LocalName == (object)this.id75_Name) && ((object)this.Reader.NamespaceURI == (object)this.id2_Item)) {
                        o.Name = this.Reader.ReadElementString();
                        paramsRead[1] = true;
                    } else if (!paramsRead[2] && ((object)this.Reader.LocalName == (object)this.id5_Version) && ((object)this.Reader.NamespaceURI == (object)this.id2_Item)) {
                        o.Version = this.Reader.ReadElementString();
                        paramsRead[2] = true;
                    } else if (!paramsRead[3] && ((object)this.Reader.LocalName == (object)this.id52_Language) && ((object)this.Reader.NamespaceURI == (object)this.id2_Item)) {
                        o.Language = this.Reader.ReadElementString();
                        paramsRead[3] = true;
                    } else {
                        this.UnknownNode((object)o, ":Platform, :Name, :Version, :Language");
                    }
                }
                else {
                    this.UnknownNode((object)o, ":Platform, :Name, :Version, :Language");
                }
                this.Reader.MoveToContent();
                this.CheckReaderCount(ref n37, ref whileIterations37);
            }
            ReadEndElement();
            return o;
        }

        /// <summary>
        /// Builds OEM from five children: Id, Model, VendorIdentifier and ProcessorName as text,
        /// and Determined parsed as Int32. The accepted xsi:type is OEM, while the element that
        /// leads here is Oem. A non-numeric Determined throws FormatException from XmlConvert and
        /// ends the read. The text fields accept any content.
        /// </summary>
        Galrotro.ReportingManager.ReportingInformation.OEM Read8_OEM(bool isNullable, bool checkType) {
            System.Xml.XmlQualifiedName xsiType = checkType ? this.GetXsiType() : null;
            bool isNull = false;
            if (isNullable) isNull = this.ReadNull();
            if (checkType) {
                if (xsiType == null || ((object)xsiType.Name == (object)this.id79_OEM) && ((object)xsiType.Namespace == (object)this.id2_Item))
                { }
                else
                    throw this.CreateUnknownTypeException(xsiType);
            }
            if (isNull) return null;
            Galrotro.ReportingManager.ReportingInformation.OEM o = new Galrotro.ReportingManager.ReportingInformation.OEM();
            System.Boolean[] paramsRead = new System.Boolean[5];
            while (this.Reader.MoveToNextAttribute()) {
                if (!this.IsXmlnsAttribute(Reader.Name)) {
                    UnknownNode((object)o);
                }
            }
            this.Reader.MoveToElement();
            if (this.Reader.IsEmptyElement) {
                this.Reader.Skip();
                return o;
            }
            this.Reader.ReadStartElement();
            this.Reader.MoveToContent();
            int n37 = 0;
            int whileIterations37 = this.ReaderCount;
            while (this.Reader.NodeType != System.Xml.XmlNodeType.EndElement && this.Reader.NodeType != System.Xml.XmlNodeType.None) {
                if (this.Reader.NodeType == System.Xml.XmlNodeType.Element) {
                    if (!paramsRead[0] && ((object)this.Reader.LocalName == (object)this.id3_Id) && ((object)this.Reader.NamespaceURI == (object)this.id2_Item)) {
                        o.Id = this.Reader.ReadElementString();
                        paramsRead[0] = true;
                    } else if (!paramsRead[1] && ((object)this.Reader.LocalName == (object)this.id80_Model) && ((object)this.Reader.NamespaceURI == (object)this.id2_Item)) {
                        o.Model = this.Reader.ReadElementString();
                        paramsRead[1] = true;
                    } else if (!paramsRead[2] && ((object)this.Reader.LocalName == (object)this.id81_Determined) && ((object)this.Reader.NamespaceURI == (object)this.id2_Item)) {
                        // Determined comes from element text, so a Determined element containing 1
                        // gives 1. An empty element or one holding "yes" throws, rather than
                        // leaving the default.
                        o.Determined = System.Xml.XmlConvert.ToInt32(this.Reader.ReadElementString());
                        paramsRead[2] = true;
                    } else if (!paramsRead[3] && ((object)this.Reader.LocalName == (object)this.id82_VendorIdentifier) && ((object)this.Reader.NamespaceURI == (object)this.id2_Item)) {
                        o.VendorIdentifier = this.Reader.ReadElementString();
                        paramsRead[3] = true;
                    } else if (!paramsRead[4] && ((object)this.Reader.LocalName == (object)this.id83_ProcessorName) && ((object)this.Reader.NamespaceURI == (object)this.id2_Item)) {
                        o.ProcessorName = this.Reader.ReadElementString();
                        paramsRead[4] = true;
                    } else {
                        this.UnknownNode((object)o, ":Id, :Model, :Determined, :VendorIdentifier, :ProcessorName");
                    }
                }
                else {
                    this.UnknownNode((object)o, ":Id, :Model, :Determined, :VendorIdentifier, :ProcessorName");
                }
                this.Reader.MoveToContent();
                this.CheckReaderCount(ref n37, ref whileIterations37);
            }
            ReadEndElement();
            return o;
        }

        /// <summary>
        /// Collects each Sim child into SimList via Read6_Sim, in document order. Sim is both the
        /// element name matched here and the xsi:type name accepted by Read6_Sim. The list is
        /// created before reading, so a SimCards element with only unknown children still returns
        /// an empty, non-null SimList, and each stray child is reported through UnknownNode.
        /// </summary>
        Galrotro.ReportingManager.ReportingInformation.Sims Read7_Sims(bool isNullable, bool checkType) {
            System.Xml.XmlQualifiedName xsiType = checkType ? this.GetXsiType() : null;
            bool isNull = false;
            if (isNullable) isNull = this.ReadNull();
            if (checkType) {
                if (xsiType == null || ((object)xsiType.Name == (object)this.id84_Sims) && ((object)xsiType.Namespace == (object)this.id2_Item))
                { }
                else
                    throw this.CreateUnknownTypeException(xsiType);
            }
            if (isNull) return null;
            Galrotro.ReportingManager.ReportingInformation.Sims o = new Galrotro.ReportingManager.ReportingInformation.Sims();
            if (o.SimList == null) o.SimList = new List<Galrotro.ReportingManager.ReportingInformation.Sim>();
            System.Collections.Generic.List<Galrotro.ReportingManager.ReportingInformation.Sim> a_2 = (System.Collections.Generic.List<Galrotro.ReportingManager.ReportingInformation.Sim>)o.SimList;
            while (this.Reader.MoveToNextAttribute()) {
                if (!this.IsXmlnsAttribute(Reader.Name)) {
                    UnknownNode((object)o);
                }
            }
            this.Reader.MoveToElement();
            if (this.Reader.IsEmptyElement) {
                this.Reader.Skip();
                return o;
            }
            this.Reader.ReadStartElement();
            this.Reader.MoveToContent();
            int n37 = 0;
            int whileIterations37 = this.ReaderCount;
            while (this.Reader.NodeType != System.Xml.XmlNodeType.EndElement && this.Reader.NodeType != System.Xml.XmlNodeType.None) {
                if (this.Reader.NodeType == System.Xml.XmlNodeType.Element) {
                    if (((object)this.Reader.LocalName == (object)this.id85_Sim) && ((object)this.Reader.NamespaceURI == (object)this.id2_Item)) {
                        if (a_2 == null) Reader.Skip();
                        else a_2.Add(this.Read6_Sim(false, true));
                    } else {
                        this.UnknownNode((object)o, ":Sim");
                    }
                }
                else {
                    this.UnknownNode((object)o, ":Sim");
                }
                this.Reader.MoveToContent();
                this.CheckReaderCount(ref n37, ref whileIterations37);
            }
            ReadEndElement();
            return o;
        }

        /// <summary>
        /// Builds one Sim from seven string attributes copied without conversion: IccId, HomeOpId,
        /// IMSI, OwnNumber, IccIdNH, IMSINH and OwnNumberNH. Since nothing is parsed, any attribute
        /// text is accepted. An absent attribute leaves its member at the constructor value. The
        /// IMSI name is the same atomized string read by Read22_Connection and Read17_SmsEntry.
        /// </summary>
        Galrotro.ReportingManager.ReportingInformation.Sim Read6_Sim(bool isNullable, bool checkType) {
            System.Xml.XmlQualifiedName xsiType = checkType ? this.GetXsiType() : null;
            bool isNull = false;
            if (isNullable) isNull = this.ReadNull();
            if (checkType) {
                if (xsiType == null || ((object)xsiType.Name == (object)this.id85_Sim) && ((object)xsiType.Namespace == (object)this.id2_Item))
                { }
                else
                    throw this.CreateUnknownTypeException(xsiType);
            }
            if (isNull) return null;
            Galrotro.ReportingManager.ReportingInformation.Sim o = new Galrotro.ReportingManager.ReportingInformation.Sim();
            System.Boolean[] paramsRead = new System.Boolean[7];
            while (this.Reader.MoveToNextAttribute()) {
                if (!paramsRead[0] && ((object)this.Reader.LocalName == (object)this.id86_IccId) && ((object)this.Reader.NamespaceURI == (object)this.id2_Item)) {
                    o.IccId = Reader.Value;
                    paramsRead[0] = true;
                } else if (!paramsRead[1] && ((object)this.Reader.LocalName == (object)this.id87_HomeOpId) && ((object)this.Reader.NamespaceURI == (object)this.id2_Item)) {
                    o.HomeOpId = Reader.Value;
                    paramsRead[1] = true;
                } else if (!paramsRead[2] && ((object)this.Reader.LocalName == (object)this.id17_IMSI) && ((object)this.Reader.NamespaceURI == (object)this.id2_Item)) {
                    o.IMSI = Reader.Value;
                    paramsRead[2] = true;
                } else if (!paramsRead[3] && ((object)this.Reader.LocalName == (object)this.id88_OwnNumber) && ((object)this.Reader.NamespaceURI == (object)this.id2_Item)) {
                    o.OwnNumber = Reader.Value;
                    paramsRead[3] = true;
                } else if (!paramsRead[4] && ((object)this.Reader.LocalName == (object)this.id89_IccIdNH) && ((object)this.Reader.NamespaceURI == (object)this.id2_Item)) {
                    o.IccIdNH = Reader.Value;
                    paramsRead[4] = true;
                } else if (!paramsRead[5] && ((object)this.Reader.LocalName == (object)this.id90_IMSINH) && ((object)this.Reader.NamespaceURI == (object)this.id2_Item)) {
                    o.IMSINH = Reader.Value;
                    paramsRead[5] = true;
                } else if (!paramsRead[6] && ((object)this.Reader.LocalName == (object)this.id91_OwnNumberNH) && ((object)this.Reader.NamespaceURI == (object)this.id2_Item)) {
                    o.OwnNumberNH = Reader.Value;
                    paramsRead[6] = true;
                } else if (!this.IsXmlnsAttribute(this.Reader.Name)) {
                    this.UnknownNode((object)o, ":IccId, :HomeOpId, :IMSI, :OwnNumber, :IccIdNH, :IMSINH, :OwnNumberNH");
                }
            }
            this.Reader.MoveToElement();
            if (this.Reader.IsEmptyElement) {
                this.Reader.Skip();
                return o;
            }
            this.Reader.ReadStartElement();
            this.Reader.MoveToContent();
            int n37 = 0;
            int whileIterations37 = this.ReaderCount;
            while (this.Reader.NodeType != System.Xml.XmlNodeType.EndElement && this.Reader.NodeType != System.Xml.XmlNodeType.None) {
                // Sim has no mapped children, so any nested element or text goes to UnknownNode
                // with an empty list of expected names and does not affect the attributes already
                // read.
                if (this.Reader.NodeType == System.Xml.XmlNodeType.Element) {

                    {
                        this.UnknownNode((object)o, "");
                    }
                }
                else {
                    this.UnknownNode((object)o, "");
                }
                this.Reader.MoveToContent();
                this.CheckReaderCount(ref n37, ref whileIterations37);
            }
            ReadEndElement();
            return o;
        }

        /// <summary>
        /// Collects each Device child into Devs via Read4_Device. It is reached from the DeviceList
        /// element of ReportingInformation and accepts xsi:type Devices. Two Device children
        /// produce two entries. A self-closing DeviceList returns a Devices object with an empty
        /// Devs list, because the list is created before the empty-element check.
        /// </summary>
        Galrotro.ReportingManager.ReportingInformation.Devices Read5_Devices(bool isNullable, bool checkType) {
            System.Xml.XmlQualifiedName xsiType = checkType ? this.GetXsiType() : null;
            bool isNull = false;
            if (isNullable) isNull = this.ReadNull();
            if (checkType) {
                if (xsiType == null || ((object)xsiType.Name == (object)this.id92_Devices) && ((object)xsiType.Namespace == (object)this.id2_Item))
                { }
                else
                    throw this.CreateUnknownTypeException(xsiType);
            }
            if (isNull) return null;
            Galrotro.ReportingManager.ReportingInformation.Devices o = new Galrotro.ReportingManager.ReportingInformation.Devices();
            if (o.Devs == null) o.Devs = new List<Galrotro.ReportingManager.ReportingInformation.Device>();
            System.Collections.Generic.List<Galrotro.ReportingManager.ReportingInformation.Device> a_2 = (System.Collections.Generic.List<Galrotro.ReportingManager.ReportingInformation.Device>)o.Devs;
            while (this.Reader.MoveToNextAttribute()) {
                if (!this.IsXmlnsAttribute(Reader.Name)) {
                    UnknownNode((object)o);
                }
            }
            this.Reader.MoveToElement();
            if (this.Reader.IsEmptyElement) {
                this.Reader.Skip();
                return o;
            }
            this.Reader.ReadStartElement();
            this.Reader.MoveToContent();
            int n37 = 0;
            int whileIterations37 = this.ReaderCount;
            while (this.Reader.NodeType != System.Xml.XmlNodeType.EndElement && this.Reader.NodeType != System.Xml.XmlNodeType.None) {
                if (this.Reader.NodeType == System.Xml.XmlNodeType.Element) {
                    if (((object)this.Reader.LocalName == (object)this.id93_Device) && ((object)this.Reader.NamespaceURI == (object)this.id2_Item)) {
                        if (a_2 == null) Reader.Skip();
                        else a_2.Add(this.Read4_Device(false, true));
                    } else {
                        this.UnknownNode((object)o, ":Device");
                    }
                }
                else {
                    this.UnknownNode((object)o, ":Device");
                }
                this.Reader.MoveToContent();
                this.CheckReaderCount(ref n37, ref whileIterations37);
            }
            ReadEndElement();
            return o;
        }

        /// <summary>
        /// Builds one Device from a single Id attribute, parsed by XmlConvert.ToGuid, and ten
        /// optional child elements. Model, Manufacturer, DriverVersion, FirmwareVersion, IMEI and
        /// Name are text. Connectivity, Type, SupportedConnection and PreferredConnection are
        /// parsed as Int32. Slot 0 of paramsRead belongs to the attribute and slots 1 to 10 to the
        /// children, so attributes and elements share one flag array without overlap.
        /// </summary>
        Galrotro.ReportingManager.ReportingInformation.Device Read4_Device(bool isNullable, bool checkType) {
            System.Xml.XmlQualifiedName xsiType = checkType ? this.GetXsiType() : null;
            bool isNull = false;
            if (isNullable) isNull = this.ReadNull();
            if (checkType) {
                if (xsiType == null || ((object)xsiType.Name == (object)this.id93_Device) && ((object)xsiType.Namespace == (object)this.id2_Item))
                { }
                else
                    throw this.CreateUnknownTypeException(xsiType);
            }
            if (isNull) return null;
            Galrotro.ReportingManager.ReportingInformation.Device o = new Galrotro.ReportingManager.ReportingInformation.Device();
            System.Boolean[] paramsRead = new System.Boolean[11];
            while (this.Reader.MoveToNextAttribute()) {
                if (!paramsRead[0] && ((object)this.Reader.LocalName == (object)this.id3_Id) && ((object)this.Reader.NamespaceURI == (object)this.id2_Item)) {
                    // An Id that does not parse as a Guid throws FormatException from
                    // XmlConvert.ToGuid. An absent Id leaves Device.Id at its default.
                    o.Id = System.Xml.XmlConvert.ToGuid(Reader.Value);
                    paramsRead[0] = true;
                } else if (!this.IsXmlnsAttribute(this.Reader.Name)) {
                    this.UnknownNode((object)o, ":Id");
                }
            }
            this.Reader.MoveToElement();
            if (this.Reader.IsEmptyElement) {
                this.Reader.Skip();
                return o;
            }
            this.Reader.ReadStartElement();
            this.Reader.MoveToContent();
            int n37 = 0;
            int whileIterations37 = this.ReaderCount;
            while (this.Reader.NodeType != System.Xml.XmlNodeType.EndElement && this.Reader.NodeType != System.Xml.XmlNodeType.None) {
                if (this.Reader.NodeType == System.Xml.XmlNodeType.Element) {
                    if (!paramsRead[1] && ((object)this.Reader.LocalName == (object)this.id80_Model) && ((object)this.Reader.NamespaceURI == (object)this.id2_Item)) {
                        o.Model = this.Reader.ReadElementString();
                        paramsRead[1] = true;
                    } else if (!paramsRead[2] && ((object)this.Reader.LocalName == (object)this.id94_Manufacturer) && ((object)this.Reader.NamespaceURI == (object)this.id2_Item)) {
                        o.Manufacturer = this.Reader.ReadElementString();
                        paramsRead[2] = true;
                    } else if (!paramsRead[3] && ((object)this.Reader.LocalName == (object)this.id95_DriverVersion) && ((object)this.Reader.NamespaceURI == (object)this.id2_Item)) {
                        o.DriverVersion = this.Reader.ReadElementString();
                        paramsRead[3] = true;
                    } else if (!paramsRead[4] && ((object)this.Reader.LocalName == (object)this.id96_FirmwareVersion) && ((object)this.Reader.NamespaceURI == (object)this.id2_Item)) {
                        o.FirmwareVersion = this.Reader.ReadElementString();
                        paramsRead[4] = true;
                    } else if (!paramsRead[5] && ((object)this.Reader.LocalName == (object)this.id97_IMEI) && ((object)this.Reader.NamespaceURI == (object)this.id2_Item)) {
                        o.IMEI = this.Reader.ReadElementString();
                        paramsRead[5] = true;
                    } else if (!paramsRead[6] && ((object)this.Reader.LocalName == (object)this.id98_Connectivity) && ((object)this.Reader.NamespaceURI == (object)this.id2_Item)) {
                        // Connectivity, Type, SupportedConnection and PreferredConnection are
                        // stored as plain Int32 values. This reader does not check them against
                        // any set of allowed values, so any integer in range is accepted.
                        o.Connectivity = System.Xml.XmlConvert.ToInt32(this.Reader.ReadElementString());
                        paramsRead[6] = true;
                    } else if (!paramsRead[7] && ((object)this.Reader.LocalName == (object)this.id75_Name) && ((object)this.Reader.NamespaceURI == (object)this.id2_Item)) {
                        o.Name = this.Reader.ReadElementString();
                        paramsRead[7] = true;
                    } else if (!paramsRead[8] && ((object)this.Reader.LocalName == (object)this.id99_Type) && ((object)this.Reader.NamespaceURI == (object)this.id2_Item)) {
                        o.Type = System.Xml.XmlConvert.ToInt32(this.Reader.ReadElementString());
                        paramsRead[8] = true;
                    } else if (!paramsRead[9] && ((object)this.Reader.LocalName == (object)this.id100_SupportedConnection) && ((object)this.Reader.NamespaceURI == (object)this.id2_Item)) {
                        o.SupportedConnection = System.Xml.XmlConvert.ToInt32(this.Reader.ReadElementString());
                        paramsRead[9] = true;
                    } else if (!paramsRead[10] && ((object)this.Reader.LocalName == (object)this.id101_PreferredConnection) && ((object)this.Reader.NamespaceURI == (object)this.id2_Item)) {
                        o.PreferredConnection = System.Xml.XmlConvert.ToInt32(this.Reader.ReadElementString());
                        paramsRead[10] = true;
                    } else {
                        this.UnknownNode((object)o, ":Model, :Manufacturer, :DriverVersion, :FirmwareVersion, :IMEI, :Connectivity, :Name, :Type, :SupportedConnection, :PreferredConnection");
                    }
                }
                else {
                    this.UnknownNode((object)o, ":Model, :Manufacturer, :DriverVersion, :FirmwareVersion, :IMEI, :Connectivity, :Name, :Type, :SupportedConnection, :PreferredConnection");
                }
                this.Reader.MoveToContent();
                this.CheckReaderCount(ref n37, ref whileIterations37);
            }
            ReadEndElement();
            return o;
        }

        /// <summary>
        /// Builds InternSettings from three attributes and a repeating Property child. XSDVersion
        /// is kept as text, Validated is parsed with XmlConvert.ToBoolean, and HashCalc is parsed
        /// with ToInt32. Each Property child is read by Read2_Prop and appended to Props. It is
        /// reached from the Intern element of Reporting. Props is created before the attributes are
        /// read, so a self-closing Intern element with only XSDVersion set returns that value and
        /// an empty Props list.
        /// </summary>
        Galrotro.ReportingManager.InternSettings Read3_InternSettings(bool isNullable, bool checkType) {
            System.Xml.XmlQualifiedName xsiType = checkType ? this.GetXsiType() : null;
            bool isNull = false;
            if (isNullable) isNull = this.ReadNull();
            if (checkType) {
                if (xsiType == null || ((object)xsiType.Name == (object)this.id102_InternSettings) && ((object)xsiType.Namespace == (object)this.id2_Item))
                { }
                else
                    throw this.CreateUnknownTypeException(xsiType);
            }
            if (isNull) return null;
            Galrotro.ReportingManager.InternSettings o = new Galrotro.ReportingManager.InternSettings();
            if (o.Props == null) o.Props = new List<Galrotro.ReportingManager.Prop>();
            System.Collections.Generic.List<Galrotro.ReportingManager.Prop> a_2 = (System.Collections.Generic.List<Galrotro.ReportingManager.Prop>)o.Props;
            System.Boolean[] paramsRead = new System.Boolean[4];
            while (this.Reader.MoveToNextAttribute()) {
                // The attribute is named XSDVersion in the XML, but its value is stored in the
                // XsdVersion property. Matching uses only the idN_ string, so the different casing
                // of the property does not matter.
                if (!paramsRead[0] && ((object)this.Reader.LocalName == (object)this.id103_XSDVersion) && ((object)this.Reader.NamespaceURI == (object)this.id2_Item)) {
                    o.XsdVersion = Reader.Value;
                    paramsRead[0] = true;
                } else if (!paramsRead[1] && ((object)this.Reader.LocalName == (object)this.id104_Validated) && ((object)this.Reader.NamespaceURI == (object)this.id2_Item)) {
                    o.Validated = System.Xml.XmlConvert.ToBoolean(Reader.Value);
                    paramsRead[1] = true;
                } else if (!paramsRead[2] && ((object)this.Reader.LocalName == (object)this.id105_HashCalc) && ((object)this.Reader.NamespaceURI == (object)this.id2_Item)) {
                    o.HashCalc = System.Xml.XmlConvert.ToInt32(Reader.Value);
                    paramsRead[2] = true;
                } else if (!this.IsXmlnsAttribute(this.Reader.Name)) {
                    this.UnknownNode((object)o, ":XSDVersion, :Validated, :HashCalc");
                }
            }
            this.Reader.MoveToElement();
            if (this.Reader.IsEmptyElement) {
                this.Reader.Skip();
                return o;
            }
            this.Reader.ReadStartElement();
            this.Reader.MoveToContent();
            // n43 and whileIterations43 play the same loop-guard role as the n37 pair in the other
            // readers; only the names differ.
            int n43 = 0;
            int whileIterations43 = this.ReaderCount;
            while (this.Reader.NodeType != System.Xml.XmlNodeType.EndElement && this.Reader.NodeType != System.Xml.XmlNodeType.None) {
                if (this.Reader.NodeType == System.Xml.XmlNodeType.Element) {
                    // Property children may repeat without limit and are added in document order.
                    // The element name is Property, while Read2_Prop checks the xsi:type against
                    // Prop.
                    if (((object)this.Reader.LocalName == (object)this.id106_Property) && ((object)this.Reader.NamespaceURI == (object)this.id2_Item)) {
                        if (a_2 == null) Reader.Skip();
                        else a_2.Add(this.Read2_Prop(false, true));
                    } else {
                        this.UnknownNode((object)o, ":Property");
                    }
                }
                else {
                    this.UnknownNode((object)o, ":Property");
                }
                this.Reader.MoveToContent();
                this.CheckReaderCount(ref n43, ref whileIterations43);
            }
            ReadEndElement();
            return o;
        }

        /// <summary>
        /// Builds one Prop from two string attributes: Name into Name and Value into Val. The Name
        /// attribute shares its atomized string with the Name elements of Device, Os,
        /// DefaultBrowser and DefaultEmail. Here it is matched only as an attribute, so a Name
        /// child inside Property is reported as unknown. Values are copied as given; for example,
        /// Value=" 42 " keeps its spaces.
        /// </summary>
        Galrotro.ReportingManager.Prop Read2_Prop(bool isNullable, bool checkType) {
            System.Xml.XmlQualifiedName xsiType = checkType ? this.GetXsiType() : null;
            bool isNull = false;
            if (isNullable) isNull = this.ReadNull();
            if (checkType) {
                if (xsiType == null || ((object)xsiType.Name == (object)this.id107_Prop) && ((object)xsiType.Namespace == (object)this.id2_Item))
                { }
                else
                    throw this.CreateUnknownTypeException(xsiType);
            }
            if (isNull) return null;
            Galrotro.ReportingManager.Prop o = new Galrotro.ReportingManager.Prop();
            System.Boolean[] paramsRead = new System.Boolean[2];
            while (this.Reader.MoveToNextAttribute()) {
                if (!paramsRead[0] && ((object)this.Reader.LocalName == (object)this.id75_Name) && ((object)this.Reader.NamespaceURI == (object)this.id2_Item)) {
                    o.Name = Reader.Value;
                    paramsRead[0] = true;
                } else if (!paramsRead[1] && ((object)this.Reader.LocalName == (object)this.id108_Value) && ((object)this.Reader.NamespaceURI == (object)this.id2_Item)) {
                    o.Val = Reader.Value;
                    paramsRead[1] = true;
                } else if (!this.IsXmlnsAttribute(this.Reader.Name)) {
                    this.UnknownNode((object)o, ":Name, :Value");
                }
            }
            this.Reader.MoveToElement();
            if (this.Reader.IsEmptyElement) {
                this.Reader.Skip();
                return o;
            }
            this.Reader.ReadStartElement();
            this.Reader.MoveToContent();
            int n37 = 0;
            int whileIterations37 = this.ReaderCount;
            while (this.Reader.NodeType != System.Xml.XmlNodeType.EndElement && this.Reader.NodeType != System.Xml.XmlNodeType.None) {
                if (this.Reader.NodeType == System.Xml.XmlNodeType.Element) {

                    {
                        this.UnknownNode((object)o, "");
                    }
                }
                else {
                    this.UnknownNode((object)o, "");
                }
                this.Reader.MoveToContent();
                this.CheckReaderCount(ref n37, ref whileIterations37);
            }
            ReadEndElement();
            return o;
        }

        /// <summary>
        /// Required override of the base class. It is empty because every type here is read through
        /// direct ReadN calls and no callbacks are registered.
        /// </summary>
        protected override void InitCallbacks() {
        }

        /// <summary>
        /// Adds every name the readers compare against to Reader.NameTable and keeps the returned
        /// instance. The base class calls this before reading, and it must use the same name table
        /// as the reader, because the (object) comparisons in the ReadN methods only succeed when
        /// both sides are the identical string instance. Adding a new element or attribute means
        /// declaring a field and assigning it here; a field left unassigned stays null and never
        /// matches.
        /// </summary>
        protected override void InitIDs() {
            this.id17_IMSI = Reader.NameTable.Add("IMSI");
            this.id58_FromLiteToProf = Reader.NameTable.Add("FromLiteToProf");
            this.id91_OwnNumberNH = Reader.NameTable.Add("OwnNumberNH");
            this.id81_Determined = Reader.NameTable.Add("Determined");
            this.id85_Sim = Reader.NameTable.Add("Sim");
            this.id8_ReportingUsage = Reader.NameTable.Add("ReportingUsage");
            this.id106_Property = Reader.NameTable.Add("Property");
            this.id55_EnabledFeatures = Reader.NameTable.Add("EnabledFeatures");
            this.id40_MinUp = Reader.NameTable.Add("MinUp");
            this.id46_LastUpdateDate = Reader.NameTable.Add("LastUpdateDate");
            this.id50_Product = Reader.NameTable.Add("Product");
            this.id64_IdleThreshold = Reader.NameTable.Add("IdleThreshold");
            this.id67_ReportingOn = Reader.NameTable.Add("ReportingOn");
            this.id72_Browser = Reader.NameTable.Add("Browser");
            this.id21_APN = Reader.NameTable.Add("APN");
            this.id53_Opco = Reader.NameTable.Add("Opco");
            this.id51_ProductData = Reader.NameTable.Add("ProductData");
            this.id95_DriverVersion = Reader.NameTable.Add("DriverVersion");
            this.id100_SupportedConnection = Reader.NameTable.Add("SupportedConnection");
            this.id78_Platform = Reader.NameTable.Add("Platform");
            this.id14_C = Reader.NameTable.Add("C");
            this.id41_MaxUp = Reader.NameTable.Add("MaxUp");
            this.id94_Manufacturer = Reader.NameTable.Add("Manufacturer");
            this.id25_E = Reader.NameTable.Add("E");
            this.id68_Hashed = Reader.NameTable.Add("Hashed");
            this.id79_OEM = Reader.NameTable.Add("OEM");
            this.id49_System = Reader.NameTable.Add("System");
            this.id34_DIdleDown = Reader.NameTable.Add("DIdleDown");
            this.id86_IccId = Reader.NameTable.Add("IccId");
            this.id99_Type = Reader.NameTable.Add("Type");
            this.id42_SMSList = Reader.NameTable.Add("SMSList");
            this.id26_ConnectionEvent = Reader.NameTable.Add("ConnectionEvent");
            this.id73_Email = Reader.NameTable.Add("Email");
            this.id101_PreferredConnection = Reader.NameTable.Add("PreferredConnection");
            // id2_Item is the namespace paired with every local name. It goes through the same
            // name table, so NamespaceURI comparisons by reference work just as the LocalName ones
            // do.
            this.id2_Item = Reader.NameTable.Add("");
            this.id37_MaxDown = Reader.NameTable.Add("MaxDown");
            this.id70_Oem = Reader.NameTable.Add("Oem");
            this.id88_OwnNumber = Reader.NameTable.Add("OwnNumber");
            this.id39_QUp = Reader.NameTable.Add("QUp");
            this.id43_SmsEntry = Reader.NameTable.Add("SmsEntry");
            this.id83_ProcessorName = Reader.NameTable.Add("ProcessorName");
            this.id76_DefaultBrowser = Reader.NameTable.Add("DefaultBrowser");
            this.id7_ReportingInfo = Reader.NameTable.Add("ReportingInfo");
            this.id5_Version = Reader.NameTable.Add("Version");
            this.id74_DefaultEmail = Reader.NameTable.Add("DefaultEmail");
            this.id33_Up = Reader.NameTable.Add("Up");
            this.id97_IMEI = Reader.NameTable.Add("IMEI");
            this.id80_Model = Reader.NameTable.Add("Model");
            this.id82_VendorIdentifier = Reader.NameTable.Add("VendorIdentifier");
            this.id60_Privacy = Reader.NameTable.Add("Privacy");
            this.id69_SystemData = Reader.NameTable.Add("SystemData");
            this.id24_ConnectionEventList = Reader.NameTable.Add("ConnectionEventList");
            this.id77_Os = Reader.NameTable.Add("Os");
            this.id54_SupportedFeatures = Reader.NameTable.Add("SupportedFeatures");
            this.id107_Prop = Reader.NameTable.Add("Prop");
            this.id36_MinDown = Reader.NameTable.Add("MinDown");
            this.id31_Bearer = Reader.NameTable.Add("Bearer");
            this.id1_Reporting = Reader.NameTable.Add("Reporting");
            this.id16_Dev = Reader.NameTable.Add("Dev");
            this.id59_Package = Reader.NameTable.Add("Package");
            this.id92_Devices = Reader.NameTable.Add("Devices");
            this.id45_ReportingInformation = Reader.NameTable.Add("ReportingInformation");
            this.id32_Down = Reader.NameTable.Add("Down");
            this.id61_Q = Reader.NameTable.Add("Q");
            this.id28_R = Reader.NameTable.Add("R");
            this.id13_S = Reader.NameTable.Add("S");
            this.id44_T = Reader.NameTable.Add("T");
            this.id27_Net = Reader.NameTable.Add("Net");
            this.id71_OS = Reader.NameTable.Add("OS");
            this.id38_DIdleUp = Reader.NameTable.Add("DIdleUp");
            this.id4_ProductID = Reader.NameTable.Add("ProductID");
            this.id22_N = Reader.NameTable.Add("N");
            this.id11_ConnectionList = Reader.NameTable.Add("ConnectionList");
            this.id15_D = Reader.NameTable.Add("D");
            this.id57_FromLite = Reader.NameTable.Add("FromLite");
            this.id47_DeviceList = Reader.NameTable.Add("DeviceList");
            this.id29_LAC = Reader.NameTable.Add("LAC");
            this.id62_QDef = Reader.NameTable.Add("QDef");
            this.id105_HashCalc = Reader.NameTable.Add("HashCalc");
            this.id84_Sims = Reader.NameTable.Add("Sims");
            this.id90_IMSINH = Reader.NameTable.Add("IMSINH");
            this.id93_Device = Reader.NameTable.Add("Device");
            this.id104_Validated = Reader.NameTable.Add("Validated");
            this.id96_FirmwareVersion = Reader.NameTable.Add("FirmwareVersion");
            this.id10_ConnectionsV2 = Reader.NameTable.Add("ConnectionsV2");
            this.id65_SampleInterval = Reader.NameTable.Add("SampleInterval");
            this.id19_Err = Reader.NameTable.Add("Err");
            this.id75_Name = Reader.NameTable.Add("Name");
            this.id56_RouteToMarket = Reader.NameTable.Add("RouteToMarket");
            this.id23_EvList = Reader.NameTable.Add("EvList");
            this.id103_XSDVersion = Reader.NameTable.Add("XSDVersion");
            this.id9_SMS = Reader.NameTable.Add("SMS");
            this.id66_OpcoFlags = Reader.NameTable.Add("OpcoFlags");
            this.id3_Id = Reader.NameTable.Add("Id");
            this.id18_Discon = Reader.NameTable.Add("Discon");
            this.id102_InternSettings = Reader.NameTable.Add("InternSettings");
            this.id63_Def = Reader.NameTable.Add("Def");
            this.id12_Connection = Reader.NameTable.Add("Connection");
            this.id35_QDown = Reader.NameTable.Add("QDown");
            this.id52_Language = Reader.NameTable.Add("Language");
            this.id87_HomeOpId = Reader.NameTable.Add("HomeOpId");
            this.id20_Acc = Reader.NameTable.Add("Acc");
            this.id89_IccIdNH = Reader.NameTable.Add("IccIdNH");
            this.id48_SimCards = Reader.NameTable.Add("SimCards");
            this.id98_Connectivity = Reader.NameTable.Add("Connectivity");
            this.id6_Intern = Reader.NameTable.Add("Intern");
            this.id108_Value = Reader.NameTable.Add("Value");
            this.id30_Cell = Reader.NameTable.Add("Cell");
        }
    }
}
