/*
 * Turns a Reporting object graph into XML through the XmlSerializationWriter base class, writing
 * every element and attribute unqualified (empty namespace). Write26_Reporting is the only public
 * entry. It starts the document and hands the root to Write25_Reporting, which walks down through
 * one writer per type: settings, device and SIM information, system and product data, then SMS and
 * connection usage. Each writer follows the same steps: skip or write a nil tag on null, reject
 * any runtime type other than the exact declared one, open the element, write attributes before
 * child elements, recurse into children, then close the element with the same object. Every nested
 * call passes isNullable false and needType false, so a null child produces no element and no
 * xsi:type is ever written.
 */
namespace Galrotro.ReportingManager.ReportingSerialization {
    using System.Xml.Serialization;
    
    
    /// <summary>
    /// Holds no fields of its own; every method writes to the base class's output, so start and end
    /// calls must stay balanced across the nested method calls.
    /// </summary>
    internal class XmlSerializationWriterReporting : System.Xml.Serialization.XmlSerializationWriter {
        
        /// <summary>
        /// A null argument produces a single nil-marked Reporting element and nothing else. For an
        /// unrelated type, the cast below throws InvalidCastException. A subclass of Reporting
        /// passes the cast but is rejected by the exact type check in Write25_Reporting.
        /// </summary>
        public void Write26_Reporting(object o) {
            this.WriteStartDocument();
            if ((o == null)) {
                this.WriteNullTagLiteral(@"Reporting", @"");
                return;
            }
            // Marks the next element as the top-level one so the base writer places namespace
            // declarations on it; it has to come right before the root element is started.
            this.TopLevelElement();
            // isNullable is true here, but o is already known to be non-null, so the nil branch in
            // Write25_Reporting is not reached from this path.
            this.Write25_Reporting(@"Reporting", @"", ((Reporting)(o)), true, false);
        }
        
        /// <summary>
        /// Writes the root's children in a fixed order: Id, ProductID and Version as text elements,
        /// then the Intern, ReportingInfo and ReportingUsage subtrees. A null string or a null
        /// subtree leaves its element out entirely.
        /// </summary>
        private void Write25_Reporting(string n, string ns, Reporting o, bool isNullable, bool needType) {
            if ((o == null)) {
                if (isNullable) {
                    this.WriteNullTagLiteral(n, ns);
                }
                return;
            }
            // With needType false, only the exact declared type is accepted.
            // CreateUnknownTypeException builds an exception naming the runtime type, and it is
            // thrown before any output for this element.
            if ((needType == false)) {
                System.Type t = o.GetType();
                if ((t == typeof(Reporting)) == false) {
                    throw this.CreateUnknownTypeException(o);
                }
            }
            // Passing o here and again to WriteEndElement(o) lets the base class track the object
            // while its element is open, which is how it detects a graph that refers back to
            // itself. Start and end must be given the same object.
            this.WriteStartElement(n, ns, o, false, null);
            // Not taken on any path in this file, since every caller passes needType false.
            if (needType) {
                this.WriteXsiType(@"Reporting", @"");
            }
            this.WriteElementString(@"Id", @"", o.@Id);
            this.WriteElementString(@"ProductID", @"", o.@ProductID);
            this.WriteElementString(@"Version", @"", o.@Version);
            // Call position fixes element order, so moving one of these calls changes the document
            // a reader receives.
            this.Write3_InternSettings(@"Intern", @"", o.@Intern, false, false);
            this.Write16_ReportingInformation(@"ReportingInfo", @"", o.@ReportingInfo, false, false);
            this.Write24_ReportingUsage(@"ReportingUsage", @"", o.@ReportingUsage, false, false);
            this.WriteEndElement(o);
        }
        
        /// <summary>
        /// Output names differ from property names: SmsData is written as SMS and Connections as
        /// ConnectionsV2. Renaming a property therefore leaves the XML unchanged, but editing these
        /// literals does not.
        /// </summary>
        private void Write24_ReportingUsage(string n, string ns, ReportingUsage o, bool isNullable, bool needType) {
            if ((o == null)) {
                if (isNullable) {
                    this.WriteNullTagLiteral(n, ns);
                }
                return;
            }
            if ((needType == false)) {
                System.Type t = o.GetType();
                if ((t == typeof(ReportingUsage)) == false) {
                    throw this.CreateUnknownTypeException(o);
                }
            }
            this.WriteStartElement(n, ns, o, false, null);
            if (needType) {
                this.WriteXsiType(@"ReportingUsage", @"");
            }
            this.Write18_SMSList(@"SMS", @"", o.@SmsData, false, false);
            this.Write23_ConnectionList(@"ConnectionsV2", @"", o.@Connections, false, false);
            this.WriteEndElement(o);
        }
        
        /// <summary>
        /// Writes a wrapper element holding one Connection child per list item. A null inner List
        /// still yields the wrapper as an empty ConnectionsV2 element, because the start and end
        /// are written whatever the list holds.
        /// </summary>
        private void Write23_ConnectionList(string n, string ns, ReportingUsage.ConnectionList o, bool isNullable, bool needType) {
            if ((o == null)) {
                if (isNullable) {
                    this.WriteNullTagLiteral(n, ns);
                }
                return;
            }
            if ((needType == false)) {
                System.Type t = o.GetType();
                if ((t == typeof(ReportingUsage.ConnectionList)) == false) {
                    throw this.CreateUnknownTypeException(o);
                }
            }
            this.WriteStartElement(n, ns, o, false, null);
            if (needType) {
                this.WriteXsiType(@"ConnectionList", @"");
            }
            // Items are written in index order, so list order carries straight into the document.
            System.Collections.Generic.List<ReportingUsage.Connection> a23 = ((System.Collections.Generic.List<ReportingUsage.Connection>)(o.@List));
            if ((a23 != null)) {
                for (int ia23 = 0; (ia23 < a23.Count); ia23 = (ia23 + 1)) {
                    // Null items are passed with isNullable false and dropped without a trace: a
                    // list of three with a null middle entry yields two Connection elements.
                    this.Write22_Connection(@"Connection", @"", a23[ia23], false, false);
                }
            }
            this.WriteEndElement(o);
        }
        
        /// <summary>
        /// Writes one connection as an element whose scalar data are all attributes, followed by a
        /// nested EvList element. Every attribute call precedes the child element, because the
        /// underlying XmlWriter throws if an attribute is written after child content.
        /// </summary>
        private void Write22_Connection(string n, string ns, ReportingUsage.Connection o, bool isNullable, bool needType) {
            if ((o == null)) {
                if (isNullable) {
                    this.WriteNullTagLiteral(n, ns);
                }
                return;
            }
            if ((needType == false)) {
                System.Type t = o.GetType();
                if ((t == typeof(ReportingUsage.Connection)) == false) {
                    throw this.CreateUnknownTypeException(o);
                }
            }
            this.WriteStartElement(n, ns, o, false, null);
            if (needType) {
                this.WriteXsiType(@"Connection", @"");
            }
            // FromDateTime renders Start in XML Schema dateTime form rather than in the current
            // culture's date format.
            this.WriteAttribute(@"S", @"", System.Xml.Serialization.XmlSerializationWriter.FromDateTime(o.@Start));
            // XmlConvert.ToString gives the culture-invariant XML Schema form. For example, a
            // boolean becomes lowercase true or false, whatever the machine locale.
            this.WriteAttribute(@"C", @"", System.Xml.XmlConvert.ToString(o.@DurationConnect));
            // Attribute D here holds DurationDisconnect. ConnectionEvent also writes a D attribute
            // but fills it from Duration, so the meaning of D depends on the enclosing element.
            this.WriteAttribute(@"D", @"", System.Xml.XmlConvert.ToString(o.@DurationDisconnect));
            // String-valued attributes such as Dev, IMSI, Discon, Err and APN are left out when
            // null rather than written empty. Values converted with XmlConvert always produce an
            // attribute.
            this.WriteAttribute(@"Dev", @"", o.@DeviceId);
            this.WriteAttribute(@"IMSI", @"", o.@IMSI);
            this.WriteAttribute(@"Discon", @"", o.@DisconnectReason);
            this.WriteAttribute(@"Err", @"", o.@ErrorCode);
            this.WriteAttribute(@"Acc", @"", System.Xml.XmlConvert.ToString(o.@Account));
            this.WriteAttribute(@"APN", @"", o.@APN);
            this.WriteAttribute(@"N", @"", System.Xml.XmlConvert.ToString(o.@NetworkAvailable));
            // EvList is the only child element of Connection and must stay after every
            // WriteAttribute call above.
            this.Write21_ConnectionEventList(@"EvList", @"", o.@EvList, false, false);
            this.WriteEndElement(o);
        }
        
        /// <summary>
        /// Same wrapper steps as ConnectionList: an EvList element with one E child per
        /// ConnectionEvent, still present when the inner list is null.
        /// </summary>
        private void Write21_ConnectionEventList(string n, string ns, ReportingUsage.ConnectionEventList o, bool isNullable, bool needType) {
            if ((o == null)) {
                if (isNullable) {
                    this.WriteNullTagLiteral(n, ns);
                }
                return;
            }
            if ((needType == false)) {
                System.Type t = o.GetType();
                if ((t == typeof(ReportingUsage.ConnectionEventList)) == false) {
                    throw this.CreateUnknownTypeException(o);
                }
            }
            this.WriteStartElement(n, ns, o, false, null);
            if (needType) {
                this.WriteXsiType(@"ConnectionEventList", @"");
            }
            System.Collections.Generic.List<ReportingUsage.ConnectionEvent> a25 = ((System.Collections.Generic.List<ReportingUsage.ConnectionEvent>)(o.@EventList));
            if ((a25 != null)) {
                for (int ia25 = 0; (ia25 < a25.Count); ia25 = (ia25 + 1)) {
                    // Items use the short name E, the same name SMS entries use; only the parent
                    // element (EvList versus SMS) tells them apart to a reader.
                    this.Write20_ConnectionEvent(@"E", @"", a25[ia25], false, false);
                }
            }
            this.WriteEndElement(o);
        }
        
        /// <summary>
        /// Writes a connection event entirely as attributes with no child content. Attribute order
        /// follows the calls: Net, R, LAC, Cell, Bearer and D, then Down and Up, then the DIdle, Q,
        /// Min and Max group for Down before the same group for Up.
        /// </summary>
        private void Write20_ConnectionEvent(string n, string ns, ReportingUsage.ConnectionEvent o, bool isNullable, bool needType) {
            if ((o == null)) {
                if (isNullable) {
                    this.WriteNullTagLiteral(n, ns);
                }
                return;
            }
            if ((needType == false)) {
                System.Type t = o.GetType();
                if ((t == typeof(ReportingUsage.ConnectionEvent)) == false) {
                    throw this.CreateUnknownTypeException(o);
                }
            }
            this.WriteStartElement(n, ns, o, false, null);
            if (needType) {
                this.WriteXsiType(@"ConnectionEvent", @"");
            }
            // NetworkId, LAC, Cell and Bearer are strings and vanish from the element when null; R
            // and the other converted attributes are always present.
            this.WriteAttribute(@"Net", @"", o.@NetworkId);
            this.WriteAttribute(@"R", @"", System.Xml.XmlConvert.ToString(o.@IsRoaming));
            this.WriteAttribute(@"LAC", @"", o.@LAC);
            this.WriteAttribute(@"Cell", @"", o.@Cell);
            this.WriteAttribute(@"Bearer", @"", o.@Bearer);
            this.WriteAttribute(@"D", @"", System.Xml.XmlConvert.ToString(o.@Duration));
            this.WriteAttribute(@"Down", @"", System.Xml.XmlConvert.ToString(o.@Down));
            this.WriteAttribute(@"Up", @"", System.Xml.XmlConvert.ToString(o.@Up));
            this.WriteAttribute(@"DIdleDown", @"", System.Xml.XmlConvert.ToString(o.@DIdleDown));
            // QDown and QUp are passed as plain strings, unlike their converted Min and Max
            // neighbours, so they are the only per-direction values that can be absent.
            this.WriteAttribute(@"QDown", @"", o.@QDown);
            this.WriteAttribute(@"MinDown", @"", System.Xml.XmlConvert.ToString(o.@MinDown));
            this.WriteAttribute(@"MaxDown", @"", System.Xml.XmlConvert.ToString(o.@MaxDown));
            this.WriteAttribute(@"DIdleUp", @"", System.Xml.XmlConvert.ToString(o.@DIdleUp));
            this.WriteAttribute(@"QUp", @"", o.@QUp);
            this.WriteAttribute(@"MinUp", @"", System.Xml.XmlConvert.ToString(o.@MinUp));
            this.WriteAttribute(@"MaxUp", @"", System.Xml.XmlConvert.ToString(o.@MaxUp));
            this.WriteEndElement(o);
        }
        
        /// <summary>
        /// Wrapper for SMS entries: writes the SMS element and one E child per SmsEntry in list
        /// order, or an empty SMS element when the inner list is null.
        /// </summary>
        private void Write18_SMSList(string n, string ns, ReportingUsage.SMSList o, bool isNullable, bool needType) {
            if ((o == null)) {
                if (isNullable) {
                    this.WriteNullTagLiteral(n, ns);
                }
                return;
            }
            if ((needType == false)) {
                System.Type t = o.GetType();
                if ((t == typeof(ReportingUsage.SMSList)) == false) {
                    throw this.CreateUnknownTypeException(o);
                }
            }
            this.WriteStartElement(n, ns, o, false, null);
            if (needType) {
                this.WriteXsiType(@"SMSList", @"");
            }
            System.Collections.Generic.List<ReportingUsage.SmsEntry> a18 = ((System.Collections.Generic.List<ReportingUsage.SmsEntry>)(o.@List));
            if ((a18 != null)) {
                for (int ia18 = 0; (ia18 < a18.Count); ia18 = (ia18 + 1)) {
                    // Null entries are dropped with no placeholder, as in the connection lists.
                    this.Write17_SmsEntry(@"E", @"", a18[ia18], false, false);
                }
            }
            this.WriteEndElement(o);
        }
        
        /// <summary>
        /// Writes one SMS record as four attributes with no children. S and Dev are always present;
        /// T and IMSI appear only when non-null.
        /// </summary>
        private void Write17_SmsEntry(string n, string ns, ReportingUsage.SmsEntry o, bool isNullable, bool needType) {
            if ((o == null)) {
                if (isNullable) {
                    this.WriteNullTagLiteral(n, ns);
                }
                return;
            }
            if ((needType == false)) {
                System.Type t = o.GetType();
                if ((t == typeof(ReportingUsage.SmsEntry)) == false) {
                    throw this.CreateUnknownTypeException(o);
                }
            }
            this.WriteStartElement(n, ns, o, false, null);
            if (needType) {
                this.WriteXsiType(@"SmsEntry", @"");
            }
            this.WriteAttribute(@"S", @"", System.Xml.Serialization.XmlSerializationWriter.FromDateTime(o.@Start));
            this.WriteAttribute(@"T", @"", o.@Type);
            this.WriteAttribute(@"IMSI", @"", o.@IMSI);
            // Here Dev goes through XmlConvert, whereas the Dev attribute of Connection is written
            // from a string, so its format follows each source type.
            this.WriteAttribute(@"Dev", @"", System.Xml.XmlConvert.ToString(o.@Dev));
            this.WriteEndElement(o);
        }
        
        /// <summary>
        /// Writes LastUpdateDate first, then the device list, SIM cards, system data and product
        /// data subtrees in that order.
        /// </summary>
        private void Write16_ReportingInformation(string n, string ns, ReportingInformation o, bool isNullable, bool needType) {
            if ((o == null)) {
                if (isNullable) {
                    this.WriteNullTagLiteral(n, ns);
                }
                return;
            }
            if ((needType == false)) {
                System.Type t = o.GetType();
                if ((t == typeof(ReportingInformation)) == false) {
                    throw this.CreateUnknownTypeException(o);
                }
            }
            this.WriteStartElement(n, ns, o, false, null);
            if (needType) {
                this.WriteXsiType(@"ReportingInformation", @"");
            }
            // WriteElementStringRaw writes the text without escaping. It is used only for values
            // produced by FromDateTime or XmlConvert, whose output has no characters needing
            // escape; free-text properties go through WriteElementString instead.
            this.WriteElementStringRaw(@"LastUpdateDate", @"", System.Xml.Serialization.XmlSerializationWriter.FromDateTime(o.@LastUpdateDate));
            this.Write5_Devices(@"DeviceList", @"", o.@DeviceList, false, false);
            this.Write7_Sims(@"SimCards", @"", o.@SimCards, false, false);
            this.Write12_SystemData(@"System", @"", o.@System, false, false);
            this.Write15_ProductData(@"Product", @"", o.@Product, false, false);
            this.WriteEndElement(o);
        }
        
        /// <summary>
        /// Writes product settings as text elements, followed by the Privacy and Q children.
        /// SupportedFeatures and EnabledFeatures are always present because their converted text is
        /// never null; the string elements appear only when set.
        /// </summary>
        private void Write15_ProductData(string n, string ns, ReportingInformation.ProductData o, bool isNullable, bool needType) {
            if ((o == null)) {
                if (isNullable) {
                    this.WriteNullTagLiteral(n, ns);
                }
                return;
            }
            if ((needType == false)) {
                System.Type t = o.GetType();
                if ((t == typeof(ReportingInformation.ProductData)) == false) {
                    throw this.CreateUnknownTypeException(o);
                }
            }
            this.WriteStartElement(n, ns, o, false, null);
            if (needType) {
                this.WriteXsiType(@"ProductData", @"");
            }
            this.WriteElementString(@"Language", @"", o.@Language);
            this.WriteElementString(@"Opco", @"", o.@Opco);
            this.WriteElementStringRaw(@"SupportedFeatures", @"", System.Xml.XmlConvert.ToString(o.@SupportedFeatures));
            this.WriteElementStringRaw(@"EnabledFeatures", @"", System.Xml.XmlConvert.ToString(o.@EnabledFeatures));
            this.WriteElementString(@"RouteToMarket", @"", o.@RouteToMarket);
            this.WriteElementString(@"FromLite", @"", o.@FromLite);
            this.WriteElementString(@"FromLiteToProf", @"", o.@FromLiteToProf);
            this.WriteElementString(@"Package", @"", o.@Package);
            // The Privacy element is filled from the OpcoFlags-typed property and the Q element
            // from DefQuantiles, so element names here do not match property or type names.
            this.Write13_OpcoFlags(@"Privacy", @"", o.@Privacy, false, false);
            this.Write14_QDef(@"Q", @"", o.@DefQuantiles, false, false);
            this.WriteEndElement(o);
        }
        
        /// <summary>
        /// Writes Def as an optional string attribute, and IdleThreshold and SampleInterval as
        /// always-present converted attributes. The element has no children.
        /// </summary>
        private void Write14_QDef(string n, string ns, ReportingInformation.QDef o, bool isNullable, bool needType) {
            if ((o == null)) {
                if (isNullable) {
                    this.WriteNullTagLiteral(n, ns);
                }
                return;
            }
            if ((needType == false)) {
                System.Type t = o.GetType();
                if ((t == typeof(ReportingInformation.QDef)) == false) {
                    throw this.CreateUnknownTypeException(o);
                }
            }
            this.WriteStartElement(n, ns, o, false, null);
            if (needType) {
                this.WriteXsiType(@"QDef", @"");
            }
            this.WriteAttribute(@"Def", @"", o.@Def);
            this.WriteAttribute(@"IdleThreshold", @"", System.Xml.XmlConvert.ToString(o.@IdleThreshold));
            this.WriteAttribute(@"SampleInterval", @"", System.Xml.XmlConvert.ToString(o.@SampleInterval));
            this.WriteEndElement(o);
        }
        
        /// <summary>
        /// All five attributes come from XmlConvert, so every one is written even for a default
        /// value such as false. The element has no children.
        /// </summary>
        private void Write13_OpcoFlags(string n, string ns, ReportingInformation.OpcoFlags o, bool isNullable, bool needType) {
            if ((o == null)) {
                if (isNullable) {
                    this.WriteNullTagLiteral(n, ns);
                }
                return;
            }
            if ((needType == false)) {
                System.Type t = o.GetType();
                if ((t == typeof(ReportingInformation.OpcoFlags)) == false) {
                    throw this.CreateUnknownTypeException(o);
                }
            }
            this.WriteStartElement(n, ns, o, false, null);
            if (needType) {
                this.WriteXsiType(@"OpcoFlags", @"");
            }
            this.WriteAttribute(@"ReportingOn", @"", System.Xml.XmlConvert.ToString(o.@ReportingOn));
            this.WriteAttribute(@"Hashed", @"", System.Xml.XmlConvert.ToString(o.@Hashed));
            this.WriteAttribute(@"LAC", @"", System.Xml.XmlConvert.ToString(o.@LAC));
            this.WriteAttribute(@"Cell", @"", System.Xml.XmlConvert.ToString(o.@Cell));
            this.WriteAttribute(@"APN", @"", System.Xml.XmlConvert.ToString(o.@APN));
            this.WriteEndElement(o);
        }
        
        /// <summary>
        /// Writes the Oem, OS, Browser and Email subtrees in that fixed order. Each is left out
        /// when its property is null, so an empty System element is possible.
        /// </summary>
        private void Write12_SystemData(string n, string ns, ReportingInformation.SystemData o, bool isNullable, bool needType) {
            if ((o == null)) {
                if (isNullable) {
                    this.WriteNullTagLiteral(n, ns);
                }
                return;
            }
            if ((needType == false)) {
                System.Type t = o.GetType();
                if ((t == typeof(ReportingInformation.SystemData)) == false) {
                    throw this.CreateUnknownTypeException(o);
                }
            }
            this.WriteStartElement(n, ns, o, false, null);
            if (needType) {
                this.WriteXsiType(@"SystemData", @"");
            }
            this.Write8_OEM(@"Oem", @"", o.@Oem, false, false);
            this.Write9_Os(@"OS", @"", o.@OS, false, false);
            this.Write10_DefaultBrowser(@"Browser", @"", o.@Browser, false, false);
            this.Write11_DefaultEmail(@"Email", @"", o.@Email, false, false);
            this.WriteEndElement(o);
        }
        
        /// <summary>
        /// Writes Name then Version, each dropped when null; an object with both null still yields
        /// a bare Email element.
        /// </summary>
        private void Write11_DefaultEmail(string n, string ns, ReportingInformation.DefaultEmail o, bool isNullable, bool needType) {
            if ((o == null)) {
                if (isNullable) {
                    this.WriteNullTagLiteral(n, ns);
                }
                return;
            }
            if ((needType == false)) {
                System.Type t = o.GetType();
                if ((t == typeof(ReportingInformation.DefaultEmail)) == false) {
                    throw this.CreateUnknownTypeException(o);
                }
            }
            this.WriteStartElement(n, ns, o, false, null);
            if (needType) {
                this.WriteXsiType(@"DefaultEmail", @"");
            }
            this.WriteElementString(@"Name", @"", o.@Name);
            this.WriteElementString(@"Version", @"", o.@Version);
            this.WriteEndElement(o);
        }
        
        /// <summary>
        /// Same layout as the email writer, but kept as a separate method, so a change to one does
        /// not carry over to the other.
        /// </summary>
        private void Write10_DefaultBrowser(string n, string ns, ReportingInformation.DefaultBrowser o, bool isNullable, bool needType) {
            if ((o == null)) {
                if (isNullable) {
                    this.WriteNullTagLiteral(n, ns);
                }
                return;
            }
            if ((needType == false)) {
                System.Type t = o.GetType();
                if ((t == typeof(ReportingInformation.DefaultBrowser)) == false) {
                    throw this.CreateUnknownTypeException(o);
                }
            }
            this.WriteStartElement(n, ns, o, false, null);
            if (needType) {
                this.WriteXsiType(@"DefaultBrowser", @"");
            }
            this.WriteElementString(@"Name", @"", o.@Name);
            this.WriteElementString(@"Version", @"", o.@Version);
            this.WriteEndElement(o);
        }
        
        /// <summary>
        /// Writes four optional text elements in the order Platform, Name, Version, Language.
        /// </summary>
        private void Write9_Os(string n, string ns, ReportingInformation.Os o, bool isNullable, bool needType) {
            if ((o == null)) {
                if (isNullable) {
                    this.WriteNullTagLiteral(n, ns);
                }
                return;
            }
            if ((needType == false)) {
                System.Type t = o.GetType();
                if ((t == typeof(ReportingInformation.Os)) == false) {
                    throw this.CreateUnknownTypeException(o);
                }
            }
            this.WriteStartElement(n, ns, o, false, null);
            if (needType) {
                this.WriteXsiType(@"Os", @"");
            }
            this.WriteElementString(@"Platform", @"", o.@Platform);
            this.WriteElementString(@"Name", @"", o.@Name);
            this.WriteElementString(@"Version", @"", o.@Version);
            this.WriteElementString(@"Language", @"", o.@Language);
            this.WriteEndElement(o);
        }
        
        /// <summary>
        /// Determined is the only value here converted by XmlConvert and written raw, so it is
        /// always present, while the four string elements are optional.
        /// </summary>
        private void Write8_OEM(string n, string ns, ReportingInformation.OEM o, bool isNullable, bool needType) {
            if ((o == null)) {
                if (isNullable) {
                    this.WriteNullTagLiteral(n, ns);
                }
                return;
            }
            if ((needType == false)) {
                System.Type t = o.GetType();
                if ((t == typeof(ReportingInformation.OEM)) == false) {
                    throw this.CreateUnknownTypeException(o);
                }
            }
            this.WriteStartElement(n, ns, o, false, null);
            if (needType) {
                this.WriteXsiType(@"OEM", @"");
            }
            this.WriteElementString(@"Id", @"", o.@Id);
            this.WriteElementString(@"Model", @"", o.@Model);
            this.WriteElementStringRaw(@"Determined", @"", System.Xml.XmlConvert.ToString(o.@Determined));
            this.WriteElementString(@"VendorIdentifier", @"", o.@VendorIdentifier);
            this.WriteElementString(@"ProcessorName", @"", o.@ProcessorName);
            this.WriteEndElement(o);
        }
        
        /// <summary>
        /// Wrapper for SIM cards: a SimCards element with one Sim child per non-null list entry,
        /// left empty when the inner list is null.
        /// </summary>
        private void Write7_Sims(string n, string ns, ReportingInformation.Sims o, bool isNullable, bool needType) {
            if ((o == null)) {
                if (isNullable) {
                    this.WriteNullTagLiteral(n, ns);
                }
                return;
            }
            if ((needType == false)) {
                System.Type t = o.GetType();
                if ((t == typeof(ReportingInformation.Sims)) == false) {
                    throw this.CreateUnknownTypeException(o);
                }
            }
            this.WriteStartElement(n, ns, o, false, null);
            if (needType) {
                this.WriteXsiType(@"Sims", @"");
            }
            System.Collections.Generic.List<ReportingInformation.Sim> a9 = ((System.Collections.Generic.List<ReportingInformation.Sim>)(o.@SimList));
            if ((a9 != null)) {
                for (int ia9 = 0; (ia9 < a9.Count); ia9 = (ia9 + 1)) {
                    this.Write6_Sim(@"Sim", @"", a9[ia9], false, false);
                }
            }
            this.WriteEndElement(o);
        }
        
        /// <summary>
        /// Writes a SIM as seven string attributes, each left out when null, so a Sim with every
        /// field null still produces a bare Sim element.
        /// </summary>
        private void Write6_Sim(string n, string ns, ReportingInformation.Sim o, bool isNullable, bool needType) {
            if ((o == null)) {
                if (isNullable) {
                    this.WriteNullTagLiteral(n, ns);
                }
                return;
            }
            if ((needType == false)) {
                System.Type t = o.GetType();
                if ((t == typeof(ReportingInformation.Sim)) == false) {
                    throw this.CreateUnknownTypeException(o);
                }
            }
            this.WriteStartElement(n, ns, o, false, null);
            if (needType) {
                this.WriteXsiType(@"Sim", @"");
            }
            this.WriteAttribute(@"IccId", @"", o.@IccId);
            this.WriteAttribute(@"HomeOpId", @"", o.@HomeOpId);
            this.WriteAttribute(@"IMSI", @"", o.@IMSI);
            this.WriteAttribute(@"OwnNumber", @"", o.@OwnNumber);
            this.WriteAttribute(@"IccIdNH", @"", o.@IccIdNH);
            this.WriteAttribute(@"IMSINH", @"", o.@IMSINH);
            this.WriteAttribute(@"OwnNumberNH", @"", o.@OwnNumberNH);
            this.WriteEndElement(o);
        }
        
        /// <summary>
        /// Wrapper for devices: a DeviceList element with one Device child per non-null entry, kept
        /// in list order.
        /// </summary>
        private void Write5_Devices(string n, string ns, ReportingInformation.Devices o, bool isNullable, bool needType) {
            if ((o == null)) {
                if (isNullable) {
                    this.WriteNullTagLiteral(n, ns);
                }
                return;
            }
            if ((needType == false)) {
                System.Type t = o.GetType();
                if ((t == typeof(ReportingInformation.Devices)) == false) {
                    throw this.CreateUnknownTypeException(o);
                }
            }
            this.WriteStartElement(n, ns, o, false, null);
            if (needType) {
                this.WriteXsiType(@"Devices", @"");
            }
            System.Collections.Generic.List<ReportingInformation.Device> a4 = ((System.Collections.Generic.List<ReportingInformation.Device>)(o.@Devs));
            if ((a4 != null)) {
                for (int ia4 = 0; (ia4 < a4.Count); ia4 = (ia4 + 1)) {
                    this.Write4_Device(@"Device", @"", a4[ia4], false, false);
                }
            }
            this.WriteEndElement(o);
        }
        
        /// <summary>
        /// Uses both attributes and child elements: Id and IsDefault are attributes, the rest are
        /// children. Connectivity, Type, SupportedConnection and PreferredConnection are converted
        /// and always present; the string children appear only when non-null.
        /// </summary>
        private void Write4_Device(string n, string ns, ReportingInformation.Device o, bool isNullable, bool needType) {
            if ((o == null)) {
                if (isNullable) {
                    this.WriteNullTagLiteral(n, ns);
                }
                return;
            }
            if ((needType == false)) {
                System.Type t = o.GetType();
                if ((t == typeof(ReportingInformation.Device)) == false) {
                    throw this.CreateUnknownTypeException(o);
                }
            }
            this.WriteStartElement(n, ns, o, false, null);
            if (needType) {
                this.WriteXsiType(@"Device", @"");
            }
            this.WriteAttribute(@"Id", @"", System.Xml.XmlConvert.ToString(o.@Id));
            this.WriteAttribute(@"IsDefault", @"", System.Xml.XmlConvert.ToString(o.@IsDefault));
            // Any new Device attribute must be written above this line, before the first child
            // element; once content has started, the XmlWriter rejects further attributes.
            this.WriteElementString(@"Model", @"", o.@Model);
            this.WriteElementString(@"Manufacturer", @"", o.@Manufacturer);
            this.WriteElementString(@"DriverVersion", @"", o.@DriverVersion);
            this.WriteElementString(@"FirmwareVersion", @"", o.@FirmwareVersion);
            this.WriteElementString(@"IMEI", @"", o.@IMEI);
            this.WriteElementStringRaw(@"Connectivity", @"", System.Xml.XmlConvert.ToString(o.@Connectivity));
            this.WriteElementString(@"Name", @"", o.@Name);
            this.WriteElementStringRaw(@"Type", @"", System.Xml.XmlConvert.ToString(o.@Type));
            this.WriteElementStringRaw(@"SupportedConnection", @"", System.Xml.XmlConvert.ToString(o.@SupportedConnection));
            this.WriteElementStringRaw(@"PreferredConnection", @"", System.Xml.XmlConvert.ToString(o.@PreferredConnection));
            this.WriteEndElement(o);
        }
        
        /// <summary>
        /// Writes the Intern element with XSDVersion and Validated attributes, followed by one
        /// Property child per non-null list entry. XsdVersion appears as XSDVersion in the output.
        /// </summary>
        private void Write3_InternSettings(string n, string ns, InternSettings o, bool isNullable, bool needType) {
            if ((o == null)) {
                if (isNullable) {
                    this.WriteNullTagLiteral(n, ns);
                }
                return;
            }
            if ((needType == false)) {
                System.Type t = o.GetType();
                if ((t == typeof(InternSettings)) == false) {
                    throw this.CreateUnknownTypeException(o);
                }
            }
            this.WriteStartElement(n, ns, o, false, null);
            if (needType) {
                this.WriteXsiType(@"InternSettings", @"");
            }
            this.WriteAttribute(@"XSDVersion", @"", o.@XsdVersion);
            this.WriteAttribute(@"Validated", @"", System.Xml.XmlConvert.ToString(o.@Validated));
            // A null Props list gives an Intern element holding only its attributes. The
            // attributes are written first for the same XmlWriter ordering rule as elsewhere.
            System.Collections.Generic.List<Prop> a5 = ((System.Collections.Generic.List<Prop>)(o.@Props));
            if ((a5 != null)) {
                for (int ia5 = 0; (ia5 < a5.Count); ia5 = (ia5 + 1)) {
                    this.Write2_Prop(@"Property", @"", a5[ia5], false, false);
                }
            }
            this.WriteEndElement(o);
        }
        
        /// <summary>
        /// Writes a name/value pair as two attributes; the Val property appears as Value, and
        /// either attribute is left out when its string is null.
        /// </summary>
        private void Write2_Prop(string n, string ns, Prop o, bool isNullable, bool needType) {
            if ((o == null)) {
                if (isNullable) {
                    this.WriteNullTagLiteral(n, ns);
                }
                return;
            }
            if ((needType == false)) {
                System.Type t = o.GetType();
                if ((t == typeof(Prop)) == false) {
                    throw this.CreateUnknownTypeException(o);
                }
            }
            this.WriteStartElement(n, ns, o, false, null);
            if (needType) {
                this.WriteXsiType(@"Prop", @"");
            }
            this.WriteAttribute(@"Name", @"", o.@Name);
            this.WriteAttribute(@"Value", @"", o.@Val);
            this.WriteEndElement(o);
        }
        
        /// <summary>
        /// Required by the abstract base class. Nothing is registered, because every type here is
        /// written by the direct method calls above.
        /// </summary>
        protected override void InitCallbacks() {
        }
    }
}
