/*
 * Turns a Reporting object graph into an XML document by driving the XmlSerializationWriter base
 * class. Write26_Reporting is the public entry point. It writes the document start and passes the
 * root to Write25_Reporting, which descends through one private method per type: settings and
 * properties, reporting information (devices, SIMs, system and product data), and usage (SMS
 * entries, connections and their events). Each private method skips or nil-tags a null, rejects
 * any other runtime type, opens its element, writes attributes and then child elements, and closes
 * the element. The methods share only the base writer's output and open-element state, so their
 * calls must stay strictly nested.
 */
namespace Galrotro.Serializer.Reporting {
    using System.Xml.Serialization;

    /// <summary>
    /// Every private method is reached only through Write26_Reporting, so the writer must be
    /// initialised by the base serializer infrastructure before that call.
    /// </summary>
    public class XmlSerializationWriterReporting : System.Xml.Serialization.XmlSerializationWriter {

        /// <summary>
        /// Takes the root as object so it can be called through a non-generic serializer. A
        /// non-null argument that is not exactly a Reporting fails the cast before any element is
        /// written, and a null argument produces a nil Reporting element instead of an exception.
        /// </summary>
        public void Write26_Reporting(object o) {
            // The document start has to come before any element. Moving it after the null check
            // would leave a null root without a declaration.
            WriteStartDocument();
            if (o == null) {
                // The null root becomes an empty Reporting element with xsi:nil set, so a reader
                // can tell a missing report apart from an empty one.
                WriteNullTagLiteral("Reporting", "");
                return;
            }
            // Marks the next element as the top-level one, which the base writer's
            // WriteStartElement handles specially when it writes namespace declarations. It must
            // run immediately before the root element starts.
            TopLevelElement();
            // isNullable is true here, but o is already known to be non-null, so it has no effect.
            // needType false means the exact type check in Write25_Reporting applies.
            Write25_Reporting("Reporting", "", ((global::Galrotro.ReportingManager.Reporting)o), true, false);
        }

        /// <summary>
        /// Every private writer takes the same parameters: n and ns are the element name and
        /// namespace chosen by the caller, isNullable decides whether a null becomes a nil tag or
        /// is omitted, and needType decides whether xsi:type is written or the runtime type must
        /// match exactly.
        /// </summary>
        private void Write25_Reporting(string n, string ns, global::Galrotro.ReportingManager.Reporting o, bool isNullable, bool needType) {
            // The cast to object forces a reference comparison, so any equality operator defined
            // on the type is bypassed.
            if ((object)o == null) {
                // Every nested call in this class passes isNullable as false, so a null child
                // object simply leaves its element out of the document.
                if (isNullable) WriteNullTagLiteral(n, ns);
                return;
            }
            // When no xsi:type is written, a reader can only rebuild the declared type, so a
            // subclass instance is refused here rather than being written with data that would be
            // lost. A derived Reporting therefore throws.
            if (!needType) {
                System.Type t = o.GetType();
                if (!(t == typeof(global::Galrotro.ReportingManager.Reporting))) {
                    throw CreateUnknownTypeException(o);
                }
            }
            // The object given here is paired with the same object in WriteEndElement, which lets
            // the base writer track which objects are currently open. The two calls must stay
            // balanced on every path that returns normally.
            WriteStartElement(n, ns, o, false, null);
            // This is only reached with needType true, which no call in this class passes, so no
            // xsi:type attribute is written in practice.
            if (needType) WriteXsiType("Reporting", "");
            // A null string makes the base writer skip the element altogether, so Id, ProductID
            // and Version can each be missing from the output.
            WriteElementString("Id", "", ((global::System.String)o.Id));
            WriteElementString("ProductID", "", ((global::System.String)o.ProductID));
            WriteElementString("Version", "", ((global::System.String)o.Version));
            // The child order (Intern, ReportingInfo, ReportingUsage) is the document order.
            // Readers that expect a fixed sequence depend on these three calls not being
            // reordered.
            Write3_InternSettings("Intern", "", ((global::Galrotro.ReportingManager.InternSettings)o.Intern), false, false);
            Write16_ReportingInformation("ReportingInfo", "", ((global::Galrotro.ReportingManager.ReportingInformation)o.ReportingInfo), false, false);
            Write24_ReportingUsage("ReportingUsage", "", ((global::Galrotro.ReportingManager.ReportingUsage)o.ReportingUsage), false, false);
            // Closes the element opened above and releases the object from the writer's
            // open-object tracking.
            WriteEndElement(o);
        }

        /// <summary>
        /// Writes the SMS list before the connection list. The C# property names SmsData and
        /// Connections map to the element names SMS and ConnectionsV2.
        /// </summary>
        private void Write24_ReportingUsage(string n, string ns, global::Galrotro.ReportingManager.ReportingUsage o, bool isNullable, bool needType) {
            if ((object)o == null) {
                if (isNullable) WriteNullTagLiteral(n, ns);
                return;
            }
            if (!needType) {
                System.Type t = o.GetType();
                if (!(t == typeof(global::Galrotro.ReportingManager.ReportingUsage))) {
                    throw CreateUnknownTypeException(o);
                }
            }
            WriteStartElement(n, ns, o, false, null);
            if (needType) WriteXsiType("ReportingUsage", "");
            // If SmsData is null, the whole SMS element is omitted, which differs from an empty
            // list that still yields an empty SMS element.
            Write18_SMSList("SMS", "", ((global::Galrotro.ReportingManager.ReportingUsage.SMSList)o.SmsData), false, false);
            // The element name ConnectionsV2 is fixed here and is independent of the property
            // name. Renaming it changes the document format.
            Write23_ConnectionList("ConnectionsV2", "", ((global::Galrotro.ReportingManager.ReportingUsage.ConnectionList)o.Connections), false, false);
            WriteEndElement(o);
        }

        /// <summary>
        /// Writes a wrapper element with one Connection child per list item and no attributes of
        /// its own.
        /// </summary>
        private void Write23_ConnectionList(string n, string ns, global::Galrotro.ReportingManager.ReportingUsage.ConnectionList o, bool isNullable, bool needType) {
            if ((object)o == null) {
                if (isNullable) WriteNullTagLiteral(n, ns);
                return;
            }
            if (!needType) {
                System.Type t = o.GetType();
                if (!(t == typeof(global::Galrotro.ReportingManager.ReportingUsage.ConnectionList))) {
                    throw CreateUnknownTypeException(o);
                }
            }
            WriteStartElement(n, ns, o, false, null);
            if (needType) WriteXsiType("ConnectionList", "");
            {
                // The list is taken from the List property once and read by index. Items are cast
                // to their declared type, and subclasses are refused later by the exact type
                // check.
                global::System.Collections.Generic.List<global::Galrotro.ReportingManager.ReportingUsage.Connection> a = (global::System.Collections.Generic.List<global::Galrotro.ReportingManager.ReportingUsage.Connection>)o.@List;
                // A null list and an empty list both give an empty ConnectionsV2 element, so a
                // reader cannot distinguish them.
                if (a != null) {
                    for (int ia = 0; ia < a.Count; ia++) {
                        // Null entries inside the list are skipped silently because isNullable is
                        // false. A list of three items with one null therefore yields two
                        // Connection elements.
                        Write22_Connection("Connection", "", ((global::Galrotro.ReportingManager.ReportingUsage.Connection)a[ia]), false, false);
                    }
                }
            }
            WriteEndElement(o);
        }

        /// <summary>
        /// Writes one connection as a compact element. Its scalar fields go into short attributes
        /// and its events go into an EvList child.
        /// </summary>
        private void Write22_Connection(string n, string ns, global::Galrotro.ReportingManager.ReportingUsage.Connection o, bool isNullable, bool needType) {
            if ((object)o == null) {
                if (isNullable) WriteNullTagLiteral(n, ns);
                return;
            }
            if (!needType) {
                System.Type t = o.GetType();
                if (!(t == typeof(global::Galrotro.ReportingManager.ReportingUsage.Connection))) {
                    throw CreateUnknownTypeException(o);
                }
            }
            WriteStartElement(n, ns, o, false, null);
            if (needType) WriteXsiType("Connection", "");
            // All attributes must be written before the EvList child element, because an XML
            // writer cannot add attributes to an element once content has started. Moving these
            // after the child call would throw.
            WriteAttribute("S", "", FromDateTime(((global::System.DateTime)o.Start)));
            // XmlConvert produces culture-invariant text, so a duration of 1500 is always written
            // as "1500" with no grouping separator.
            WriteAttribute("C", "", global::System.Xml.XmlConvert.ToString((global::System.Int32)((global::System.Int32)o.DurationConnect)));
            WriteAttribute("D", "", global::System.Xml.XmlConvert.ToString((global::System.Int32)((global::System.Int32)o.DurationDisconnect)));
            // String attributes such as Dev, IMSI, Discon, Err and APN are left out when the value
            // is null, while the numeric attributes are always present.
            WriteAttribute("Dev", "", ((global::System.String)o.DeviceId));
            WriteAttribute("IMSI", "", ((global::System.String)o.IMSI));
            WriteAttribute("Discon", "", ((global::System.String)o.DisconnectReason));
            WriteAttribute("Err", "", ((global::System.String)o.ErrorCode));
            WriteAttribute("Acc", "", global::System.Xml.XmlConvert.ToString((global::System.Int32)((global::System.Int32)o.Account)));
            WriteAttribute("APN", "", ((global::System.String)o.APN));
            // The 64-bit cast keeps the full range of the value. Narrowing it to Int32 would wrap
            // large counts.
            WriteAttribute("N", "", global::System.Xml.XmlConvert.ToString((global::System.Int64)((global::System.Int64)o.NetworkAvailable)));
            // Events come last so that they follow every attribute. A null EvList omits the
            // element entirely.
            Write21_ConnectionEventList("EvList", "", ((global::Galrotro.ReportingManager.ReportingUsage.ConnectionEventList)o.EvList), false, false);
            WriteEndElement(o);
        }

        /// <summary>
        /// Writes the event list of one connection, naming each child E. The same short name is
        /// also used for SMS entries, and only the parent element tells them apart.
        /// </summary>
        private void Write21_ConnectionEventList(string n, string ns, global::Galrotro.ReportingManager.ReportingUsage.ConnectionEventList o, bool isNullable, bool needType) {
            if ((object)o == null) {
                if (isNullable) WriteNullTagLiteral(n, ns);
                return;
            }
            if (!needType) {
                System.Type t = o.GetType();
                if (!(t == typeof(global::Galrotro.ReportingManager.ReportingUsage.ConnectionEventList))) {
                    throw CreateUnknownTypeException(o);
                }
            }
            WriteStartElement(n, ns, o, false, null);
            if (needType) WriteXsiType("ConnectionEventList", "");
            {
                global::System.Collections.Generic.List<global::Galrotro.ReportingManager.ReportingUsage.ConnectionEvent> a = (global::System.Collections.Generic.List<global::Galrotro.ReportingManager.ReportingUsage.ConnectionEvent>)o.@EventList;
                if (a != null) {
                    for (int ia = 0; ia < a.Count; ia++) {
                        // As with the other lists, a null event in the list produces no element
                        // and leaves no gap marker.
                        Write20_ConnectionEvent("E", "", ((global::Galrotro.ReportingManager.ReportingUsage.ConnectionEvent)a[ia]), false, false);
                    }
                }
            }
            WriteEndElement(o);
        }

        /// <summary>
        /// Writes one connection event entirely as attributes, so the element has no content. Value
        /// types are always emitted, and the LAC, Cell, Bearer, QDown and QUp strings only appear
        /// when they are non-null.
        /// </summary>
        private void Write20_ConnectionEvent(string n, string ns, global::Galrotro.ReportingManager.ReportingUsage.ConnectionEvent o, bool isNullable, bool needType) {
            if ((object)o == null) {
                if (isNullable) WriteNullTagLiteral(n, ns);
                return;
            }
            if (!needType) {
                System.Type t = o.GetType();
                if (!(t == typeof(global::Galrotro.ReportingManager.ReportingUsage.ConnectionEvent))) {
                    throw CreateUnknownTypeException(o);
                }
            }
            WriteStartElement(n, ns, o, false, null);
            if (needType) WriteXsiType("ConnectionEvent", "");
            // NetworkId is written as a 64-bit integer, so values beyond the Int32 range come
            // through unchanged.
            WriteAttribute("Net", "", global::System.Xml.XmlConvert.ToString((global::System.Int64)((global::System.Int64)o.NetworkId)));
            // XmlConvert writes booleans as lowercase "true" or "false", which is what xs:boolean
            // readers expect, rather than the "True" that Boolean.ToString gives.
            WriteAttribute("R", "", global::System.Xml.XmlConvert.ToString((global::System.Boolean)((global::System.Boolean)o.IsRoaming)));
            WriteAttribute("LAC", "", ((global::System.String)o.LAC));
            WriteAttribute("Cell", "", ((global::System.String)o.Cell));
            WriteAttribute("Bearer", "", ((global::System.String)o.Bearer));
            // The attribute name D is also used on Connection for DurationDisconnect. On this
            // element it carries Duration instead, so meaning depends on the element.
            WriteAttribute("D", "", global::System.Xml.XmlConvert.ToString((global::System.Int32)((global::System.Int32)o.Duration)));
            WriteAttribute("Down", "", global::System.Xml.XmlConvert.ToString((global::System.Int64)((global::System.Int64)o.Down)));
            WriteAttribute("Up", "", global::System.Xml.XmlConvert.ToString((global::System.Int64)((global::System.Int64)o.Up)));
            WriteAttribute("DIdleDown", "", global::System.Xml.XmlConvert.ToString((global::System.Int32)((global::System.Int32)o.DIdleDown)));
            // QDown and QUp are passed through as raw strings with no formatting, unlike the
            // neighbouring numeric Min and Max values.
            WriteAttribute("QDown", "", ((global::System.String)o.QDown));
            WriteAttribute("MinDown", "", global::System.Xml.XmlConvert.ToString((global::System.Int64)((global::System.Int64)o.MinDown)));
            WriteAttribute("MaxDown", "", global::System.Xml.XmlConvert.ToString((global::System.Int64)((global::System.Int64)o.MaxDown)));
            WriteAttribute("DIdleUp", "", global::System.Xml.XmlConvert.ToString((global::System.Int32)((global::System.Int32)o.DIdleUp)));
            WriteAttribute("QUp", "", ((global::System.String)o.QUp));
            WriteAttribute("MinUp", "", global::System.Xml.XmlConvert.ToString((global::System.Int64)((global::System.Int64)o.MinUp)));
            WriteAttribute("MaxUp", "", global::System.Xml.XmlConvert.ToString((global::System.Int64)((global::System.Int64)o.MaxUp)));
            WriteEndElement(o);
        }

        /// <summary>
        /// Same wrapper pattern as the connection list: a null or empty List gives an empty SMS
        /// element, and null entries are dropped.
        /// </summary>
        private void Write18_SMSList(string n, string ns, global::Galrotro.ReportingManager.ReportingUsage.SMSList o, bool isNullable, bool needType) {
            if ((object)o == null) {
                if (isNullable) WriteNullTagLiteral(n, ns);
                return;
            }
            if (!needType) {
                System.Type t = o.GetType();
                if (!(t == typeof(global::Galrotro.ReportingManager.ReportingUsage.SMSList))) {
                    throw CreateUnknownTypeException(o);
                }
            }
            WriteStartElement(n, ns, o, false, null);
            if (needType) WriteXsiType("SMSList", "");
            {
                global::System.Collections.Generic.List<global::Galrotro.ReportingManager.ReportingUsage.SmsEntry> a = (global::System.Collections.Generic.List<global::Galrotro.ReportingManager.ReportingUsage.SmsEntry>)o.@List;
                if (a != null) {
                    for (int ia = 0; ia < a.Count; ia++) {
                        // Each entry is named E, matching the event element name used under
                        // EvList.
                        Write17_SmsEntry("E", "", ((global::Galrotro.ReportingManager.ReportingUsage.SmsEntry)a[ia]), false, false);
                    }
                }
            }
            WriteEndElement(o);
        }

        /// <summary>
        /// Writes one SMS record as four attributes and no child content.
        /// </summary>
        private void Write17_SmsEntry(string n, string ns, global::Galrotro.ReportingManager.ReportingUsage.SmsEntry o, bool isNullable, bool needType) {
            if ((object)o == null) {
                if (isNullable) WriteNullTagLiteral(n, ns);
                return;
            }
            if (!needType) {
                System.Type t = o.GetType();
                if (!(t == typeof(global::Galrotro.ReportingManager.ReportingUsage.SmsEntry))) {
                    throw CreateUnknownTypeException(o);
                }
            }
            WriteStartElement(n, ns, o, false, null);
            if (needType) WriteXsiType("SmsEntry", "");
            // FromDateTime gives an XML dateTime string from the base writer's formatter, so the
            // result depends on the value's DateTimeKind.
            WriteAttribute("S", "", FromDateTime(((global::System.DateTime)o.Start)));
            WriteAttribute("T", "", ((global::System.String)o.Type));
            WriteAttribute("IMSI", "", ((global::System.String)o.IMSI));
            // Unlike Device, where Id is a Guid, Dev here is a Guid while Connection's Dev is a
            // plain string. The two attributes share a name but not a format.
            WriteAttribute("Dev", "", global::System.Xml.XmlConvert.ToString((global::System.Guid)((global::System.Guid)o.Dev)));
            WriteEndElement(o);
        }

        /// <summary>
        /// The child order is LastUpdateDate, DeviceList, SimCards, System, Product. Each nested
        /// object is omitted when null.
        /// </summary>
        private void Write16_ReportingInformation(string n, string ns, global::Galrotro.ReportingManager.ReportingInformation o, bool isNullable, bool needType) {
            if ((object)o == null) {
                if (isNullable) WriteNullTagLiteral(n, ns);
                return;
            }
            if (!needType) {
                System.Type t = o.GetType();
                if (!(t == typeof(global::Galrotro.ReportingManager.ReportingInformation))) {
                    throw CreateUnknownTypeException(o);
                }
            }
            WriteStartElement(n, ns, o, false, null);
            if (needType) WriteXsiType("ReportingInformation", "");
            // The raw form writes the text without escaping, which is acceptable only because
            // FromDateTime produces digits and punctuation. LastUpdateDate is a value type, so
            // this element is always present.
            WriteElementStringRaw("LastUpdateDate", "", FromDateTime(((global::System.DateTime)o.LastUpdateDate)));
            // Element names differ from the types that fill them: Devices goes to DeviceList and
            // Sims goes to SimCards. These names form the document format.
            Write5_Devices("DeviceList", "", ((global::Galrotro.ReportingManager.ReportingInformation.Devices)o.DeviceList), false, false);
            Write7_Sims("SimCards", "", ((global::Galrotro.ReportingManager.ReportingInformation.Sims)o.SimCards), false, false);
            Write12_SystemData("System", "", ((global::Galrotro.ReportingManager.ReportingInformation.SystemData)o.System), false, false);
            Write15_ProductData("Product", "", ((global::Galrotro.ReportingManager.ReportingInformation.ProductData)o.Product), false, false);
            WriteEndElement(o);
        }

        /// <summary>
        /// Mixes escaped string elements with raw numeric ones, then writes the Privacy and Q child
        /// objects last.
        /// </summary>
        private void Write15_ProductData(string n, string ns, global::Galrotro.ReportingManager.ReportingInformation.ProductData o, bool isNullable, bool needType) {
            if ((object)o == null) {
                if (isNullable) WriteNullTagLiteral(n, ns);
                return;
            }
            if (!needType) {
                System.Type t = o.GetType();
                if (!(t == typeof(global::Galrotro.ReportingManager.ReportingInformation.ProductData))) {
                    throw CreateUnknownTypeException(o);
                }
            }
            WriteStartElement(n, ns, o, false, null);
            if (needType) WriteXsiType("ProductData", "");
            WriteElementString("Language", "", ((global::System.String)o.Language));
            WriteElementString("Opco", "", ((global::System.String)o.Opco));
            // The feature values are written in decimal as unsigned 64-bit numbers, so a mask with
            // every bit set becomes 18446744073709551615. Raw output is fine here because the text
            // holds only digits.
            WriteElementStringRaw("SupportedFeatures", "", global::System.Xml.XmlConvert.ToString((global::System.UInt64)((global::System.UInt64)o.SupportedFeatures)));
            WriteElementStringRaw("EnabledFeatures", "", global::System.Xml.XmlConvert.ToString((global::System.UInt64)((global::System.UInt64)o.EnabledFeatures)));
            WriteElementString("RouteToMarket", "", ((global::System.String)o.RouteToMarket));
            WriteElementString("FromLite", "", ((global::System.String)o.FromLite));
            WriteElementString("FromLiteToProf", "", ((global::System.String)o.FromLiteToProf));
            WriteElementString("Package", "", ((global::System.String)o.Package));
            // DefQuantiles is written under the short name Q, after Privacy. Reordering these two
            // calls changes the element order that readers see.
            Write13_OpcoFlags("Privacy", "", ((global::Galrotro.ReportingManager.ReportingInformation.OpcoFlags)o.Privacy), false, false);
            Write14_QDef("Q", "", ((global::Galrotro.ReportingManager.ReportingInformation.QDef)o.DefQuantiles), false, false);
            WriteEndElement(o);
        }

        /// <summary>
        /// Writes the quantile definition as attributes only. Def is omitted when null, and the two
        /// integer settings are always present.
        /// </summary>
        private void Write14_QDef(string n, string ns, global::Galrotro.ReportingManager.ReportingInformation.QDef o, bool isNullable, bool needType) {
            if ((object)o == null) {
                if (isNullable) WriteNullTagLiteral(n, ns);
                return;
            }
            if (!needType) {
                System.Type t = o.GetType();
                if (!(t == typeof(global::Galrotro.ReportingManager.ReportingInformation.QDef))) {
                    throw CreateUnknownTypeException(o);
                }
            }
            WriteStartElement(n, ns, o, false, null);
            if (needType) WriteXsiType("QDef", "");
            // Def is written as a string attribute, so the base writer escapes any quote or
            // ampersand it contains.
            WriteAttribute("Def", "", ((global::System.String)o.Def));
            WriteAttribute("IdleThreshold", "", global::System.Xml.XmlConvert.ToString((global::System.Int32)((global::System.Int32)o.IdleThreshold)));
            WriteAttribute("SampleInterval", "", global::System.Xml.XmlConvert.ToString((global::System.Int32)((global::System.Int32)o.SampleInterval)));
            WriteEndElement(o);
        }

        /// <summary>
        /// Writes five boolean flags as attributes. Because they are value types, each flag is
        /// always present as "true" or "false".
        /// </summary>
        private void Write13_OpcoFlags(string n, string ns, global::Galrotro.ReportingManager.ReportingInformation.OpcoFlags o, bool isNullable, bool needType) {
            if ((object)o == null) {
                if (isNullable) WriteNullTagLiteral(n, ns);
                return;
            }
            if (!needType) {
                System.Type t = o.GetType();
                if (!(t == typeof(global::Galrotro.ReportingManager.ReportingInformation.OpcoFlags))) {
                    throw CreateUnknownTypeException(o);
                }
            }
            WriteStartElement(n, ns, o, false, null);
            if (needType) WriteXsiType("OpcoFlags", "");
            // Each flag is converted separately with XmlConvert to keep the lowercase xs:boolean
            // form.
            WriteAttribute("ReportingOn", "", global::System.Xml.XmlConvert.ToString((global::System.Boolean)((global::System.Boolean)o.ReportingOn)));
            WriteAttribute("Hashed", "", global::System.Xml.XmlConvert.ToString((global::System.Boolean)((global::System.Boolean)o.Hashed)));
            WriteAttribute("LAC", "", global::System.Xml.XmlConvert.ToString((global::System.Boolean)((global::System.Boolean)o.LAC)));
            WriteAttribute("Cell", "", global::System.Xml.XmlConvert.ToString((global::System.Boolean)((global::System.Boolean)o.Cell)));
            WriteAttribute("APN", "", global::System.Xml.XmlConvert.ToString((global::System.Boolean)((global::System.Boolean)o.APN)));
            WriteEndElement(o);
        }

        /// <summary>
        /// Groups four optional child objects in a fixed order: Oem, OS, Browser and Email.
        /// </summary>
        private void Write12_SystemData(string n, string ns, global::Galrotro.ReportingManager.ReportingInformation.SystemData o, bool isNullable, bool needType) {
            if ((object)o == null) {
                if (isNullable) WriteNullTagLiteral(n, ns);
                return;
            }
            if (!needType) {
                System.Type t = o.GetType();
                if (!(t == typeof(global::Galrotro.ReportingManager.ReportingInformation.SystemData))) {
                    throw CreateUnknownTypeException(o);
                }
            }
            WriteStartElement(n, ns, o, false, null);
            if (needType) WriteXsiType("SystemData", "");
            // The property Oem is written under the element name Oem, while its writer checks
            // against the type named OEM. Type and element names do not have to match.
            Write8_OEM("Oem", "", ((global::Galrotro.ReportingManager.ReportingInformation.OEM)o.Oem), false, false);
            Write9_Os("OS", "", ((global::Galrotro.ReportingManager.ReportingInformation.Os)o.OS), false, false);
            Write10_DefaultBrowser("Browser", "", ((global::Galrotro.ReportingManager.ReportingInformation.DefaultBrowser)o.Browser), false, false);
            Write11_DefaultEmail("Email", "", ((global::Galrotro.ReportingManager.ReportingInformation.DefaultEmail)o.Email), false, false);
            WriteEndElement(o);
        }

        /// <summary>
        /// DefaultEmail and DefaultBrowser have the same shape, and each writes Name and Version
        /// elements that are skipped when null.
        /// </summary>
        private void Write11_DefaultEmail(string n, string ns, global::Galrotro.ReportingManager.ReportingInformation.DefaultEmail o, bool isNullable, bool needType) {
            if ((object)o == null) {
                if (isNullable) WriteNullTagLiteral(n, ns);
                return;
            }
            if (!needType) {
                System.Type t = o.GetType();
                if (!(t == typeof(global::Galrotro.ReportingManager.ReportingInformation.DefaultEmail))) {
                    throw CreateUnknownTypeException(o);
                }
            }
            WriteStartElement(n, ns, o, false, null);
            if (needType) WriteXsiType("DefaultEmail", "");
            // Text goes through WriteElementString rather than the raw form, so characters such as
            // an ampersand are escaped.
            WriteElementString("Name", "", ((global::System.String)o.Name));
            WriteElementString("Version", "", ((global::System.String)o.Version));
            WriteEndElement(o);
        }

        /// <summary>
        /// This writer uses the same element layout as Write11_DefaultEmail. Changing one without
        /// the other makes the two parts of System inconsistent.
        /// </summary>
        private void Write10_DefaultBrowser(string n, string ns, global::Galrotro.ReportingManager.ReportingInformation.DefaultBrowser o, bool isNullable, bool needType) {
            if ((object)o == null) {
                if (isNullable) WriteNullTagLiteral(n, ns);
                return;
            }
            if (!needType) {
                System.Type t = o.GetType();
                if (!(t == typeof(global::Galrotro.ReportingManager.ReportingInformation.DefaultBrowser))) {
                    throw CreateUnknownTypeException(o);
                }
            }
            WriteStartElement(n, ns, o, false, null);
            if (needType) WriteXsiType("DefaultBrowser", "");
            WriteElementString("Name", "", ((global::System.String)o.Name));
            WriteElementString("Version", "", ((global::System.String)o.Version));
            WriteEndElement(o);
        }

        /// <summary>
        /// Writes up to four string elements. Any that are null are left out, so an Os element can
        /// end up empty.
        /// </summary>
        private void Write9_Os(string n, string ns, global::Galrotro.ReportingManager.ReportingInformation.Os o, bool isNullable, bool needType) {
            if ((object)o == null) {
                if (isNullable) WriteNullTagLiteral(n, ns);
                return;
            }
            if (!needType) {
                System.Type t = o.GetType();
                if (!(t == typeof(global::Galrotro.ReportingManager.ReportingInformation.Os))) {
                    throw CreateUnknownTypeException(o);
                }
            }
            WriteStartElement(n, ns, o, false, null);
            if (needType) WriteXsiType("Os", "");
            WriteElementString("Platform", "", ((global::System.String)o.Platform));
            WriteElementString("Name", "", ((global::System.String)o.Name));
            WriteElementString("Version", "", ((global::System.String)o.Version));
            WriteElementString("Language", "", ((global::System.String)o.Language));
            WriteEndElement(o);
        }

        /// <summary>
        /// Writes identity strings as escaped elements and Determined as a raw integer, which is
        /// always present because it is a value type.
        /// </summary>
        private void Write8_OEM(string n, string ns, global::Galrotro.ReportingManager.ReportingInformation.OEM o, bool isNullable, bool needType) {
            if ((object)o == null) {
                if (isNullable) WriteNullTagLiteral(n, ns);
                return;
            }
            if (!needType) {
                System.Type t = o.GetType();
                if (!(t == typeof(global::Galrotro.ReportingManager.ReportingInformation.OEM))) {
                    throw CreateUnknownTypeException(o);
                }
            }
            WriteStartElement(n, ns, o, false, null);
            if (needType) WriteXsiType("OEM", "");
            WriteElementString("Id", "", ((global::System.String)o.Id));
            WriteElementString("Model", "", ((global::System.String)o.Model));
            // The double cast means Determined is turned into an Int32 before formatting, so its
            // text is the plain decimal number.
            WriteElementStringRaw("Determined", "", global::System.Xml.XmlConvert.ToString((global::System.Int32)((global::System.Int32)o.Determined)));
            WriteElementString("VendorIdentifier", "", ((global::System.String)o.VendorIdentifier));
            WriteElementString("ProcessorName", "", ((global::System.String)o.ProcessorName));
            WriteEndElement(o);
        }

        /// <summary>
        /// Writes every SIM in SimList as a Sim child. A null list gives an empty element, and null
        /// entries are skipped.
        /// </summary>
        private void Write7_Sims(string n, string ns, global::Galrotro.ReportingManager.ReportingInformation.Sims o, bool isNullable, bool needType) {
            if ((object)o == null) {
                if (isNullable) WriteNullTagLiteral(n, ns);
                return;
            }
            if (!needType) {
                System.Type t = o.GetType();
                if (!(t == typeof(global::Galrotro.ReportingManager.ReportingInformation.Sims))) {
                    throw CreateUnknownTypeException(o);
                }
            }
            WriteStartElement(n, ns, o, false, null);
            if (needType) WriteXsiType("Sims", "");
            {
                global::System.Collections.Generic.List<global::Galrotro.ReportingManager.ReportingInformation.Sim> a = (global::System.Collections.Generic.List<global::Galrotro.ReportingManager.ReportingInformation.Sim>)o.@SimList;
                if (a != null) {
                    for (int ia = 0; ia < a.Count; ia++) {
                        // The child element name here is Sim, while the container name comes from
                        // the caller (SimCards).
                        Write6_Sim("Sim", "", ((global::Galrotro.ReportingManager.ReportingInformation.Sim)a[ia]), false, false);
                    }
                }
            }
            WriteEndElement(o);
        }

        /// <summary>
        /// Writes SIM identifiers as string attributes only. Each pair such as IMSI and IMSINH is
        /// written independently, and a null value drops its own attribute.
        /// </summary>
        private void Write6_Sim(string n, string ns, global::Galrotro.ReportingManager.ReportingInformation.Sim o, bool isNullable, bool needType) {
            if ((object)o == null) {
                if (isNullable) WriteNullTagLiteral(n, ns);
                return;
            }
            if (!needType) {
                System.Type t = o.GetType();
                if (!(t == typeof(global::Galrotro.ReportingManager.ReportingInformation.Sim))) {
                    throw CreateUnknownTypeException(o);
                }
            }
            WriteStartElement(n, ns, o, false, null);
            if (needType) WriteXsiType("Sim", "");
            // The attribute order is only cosmetic to XML readers, but it also fixes the text
            // layout of the output.
            WriteAttribute("IccId", "", ((global::System.String)o.IccId));
            WriteAttribute("HomeOpId", "", ((global::System.String)o.HomeOpId));
            WriteAttribute("IMSI", "", ((global::System.String)o.IMSI));
            WriteAttribute("OwnNumber", "", ((global::System.String)o.OwnNumber));
            WriteAttribute("IccIdNH", "", ((global::System.String)o.IccIdNH));
            WriteAttribute("IMSINH", "", ((global::System.String)o.IMSINH));
            WriteAttribute("OwnNumberNH", "", ((global::System.String)o.OwnNumberNH));
            WriteEndElement(o);
        }

        /// <summary>
        /// Writes every entry of Devs as a Device child under the caller's element name.
        /// </summary>
        private void Write5_Devices(string n, string ns, global::Galrotro.ReportingManager.ReportingInformation.Devices o, bool isNullable, bool needType) {
            if ((object)o == null) {
                if (isNullable) WriteNullTagLiteral(n, ns);
                return;
            }
            if (!needType) {
                System.Type t = o.GetType();
                if (!(t == typeof(global::Galrotro.ReportingManager.ReportingInformation.Devices))) {
                    throw CreateUnknownTypeException(o);
                }
            }
            WriteStartElement(n, ns, o, false, null);
            if (needType) WriteXsiType("Devices", "");
            {
                global::System.Collections.Generic.List<global::Galrotro.ReportingManager.ReportingInformation.Device> a = (global::System.Collections.Generic.List<global::Galrotro.ReportingManager.ReportingInformation.Device>)o.@Devs;
                if (a != null) {
                    for (int ia = 0; ia < a.Count; ia++) {
                        // Null devices in Devs are skipped because isNullable is false.
                        Write4_Device("Device", "", ((global::Galrotro.ReportingManager.ReportingInformation.Device)a[ia]), false, false);
                    }
                }
            }
            WriteEndElement(o);
        }

        /// <summary>
        /// Writes one device: the Guid Id as an attribute, then descriptive strings and numeric
        /// settings as child elements.
        /// </summary>
        private void Write4_Device(string n, string ns, global::Galrotro.ReportingManager.ReportingInformation.Device o, bool isNullable, bool needType) {
            if ((object)o == null) {
                if (isNullable) WriteNullTagLiteral(n, ns);
                return;
            }
            if (!needType) {
                System.Type t = o.GetType();
                if (!(t == typeof(global::Galrotro.ReportingManager.ReportingInformation.Device))) {
                    throw CreateUnknownTypeException(o);
                }
            }
            WriteStartElement(n, ns, o, false, null);
            if (needType) WriteXsiType("Device", "");
            // The Id attribute must be written before the first child element, because attributes
            // cannot be added once content has begun.
            WriteAttribute("Id", "", global::System.Xml.XmlConvert.ToString((global::System.Guid)((global::System.Guid)o.Id)));
            // Null strings omit their elements, so a device with only an Id produces an element
            // with just that attribute.
            WriteElementString("Model", "", ((global::System.String)o.Model));
            WriteElementString("Manufacturer", "", ((global::System.String)o.Manufacturer));
            WriteElementString("DriverVersion", "", ((global::System.String)o.DriverVersion));
            WriteElementString("FirmwareVersion", "", ((global::System.String)o.FirmwareVersion));
            WriteElementString("IMEI", "", ((global::System.String)o.IMEI));
            // Connectivity, SupportedConnection and PreferredConnection are formatted as signed
            // 32-bit decimals. A negative value keeps its minus sign.
            WriteElementStringRaw("Connectivity", "", global::System.Xml.XmlConvert.ToString((global::System.Int32)((global::System.Int32)o.Connectivity)));
            WriteElementString("Name", "", ((global::System.String)o.Name));
            // Type is formatted as an unsigned 32-bit value, so it is never written with a minus
            // sign.
            WriteElementStringRaw("Type", "", global::System.Xml.XmlConvert.ToString((global::System.UInt32)((global::System.UInt32)o.Type)));
            WriteElementStringRaw("SupportedConnection", "", global::System.Xml.XmlConvert.ToString((global::System.Int32)((global::System.Int32)o.SupportedConnection)));
            WriteElementStringRaw("PreferredConnection", "", global::System.Xml.XmlConvert.ToString((global::System.Int32)((global::System.Int32)o.PreferredConnection)));
            WriteEndElement(o);
        }

        /// <summary>
        /// Writes three attributes and then one Property child per entry in Props, directly inside
        /// Intern with no wrapper element.
        /// </summary>
        private void Write3_InternSettings(string n, string ns, global::Galrotro.ReportingManager.InternSettings o, bool isNullable, bool needType) {
            if ((object)o == null) {
                if (isNullable) WriteNullTagLiteral(n, ns);
                return;
            }
            if (!needType) {
                System.Type t = o.GetType();
                if (!(t == typeof(global::Galrotro.ReportingManager.InternSettings))) {
                    throw CreateUnknownTypeException(o);
                }
            }
            WriteStartElement(n, ns, o, false, null);
            if (needType) WriteXsiType("InternSettings", "");
            // The property XsdVersion maps to the attribute XSDVersion, and attribute names are
            // case sensitive in XML.
            WriteAttribute("XSDVersion", "", ((global::System.String)o.XsdVersion));
            WriteAttribute("Validated", "", global::System.Xml.XmlConvert.ToString((global::System.Boolean)((global::System.Boolean)o.Validated)));
            WriteAttribute("HashCalc", "", global::System.Xml.XmlConvert.ToString((global::System.Int32)((global::System.Int32)o.HashCalc)));
            {
                // The Props list is flattened straight into the Intern element. A null list and an
                // empty list both leave Intern with attributes only.
                global::System.Collections.Generic.List<global::Galrotro.ReportingManager.Prop> a = (global::System.Collections.Generic.List<global::Galrotro.ReportingManager.Prop>)o.@Props;
                if (a != null) {
                    for (int ia = 0; ia < a.Count; ia++) {
                        // Null Prop entries are skipped without any placeholder.
                        Write2_Prop("Property", "", ((global::Galrotro.ReportingManager.Prop)a[ia]), false, false);
                    }
                }
            }
            WriteEndElement(o);
        }

        /// <summary>
        /// Writes a name and value pair as two attributes. The property Val is written under the
        /// attribute name Value.
        /// </summary>
        private void Write2_Prop(string n, string ns, global::Galrotro.ReportingManager.Prop o, bool isNullable, bool needType) {
            if ((object)o == null) {
                if (isNullable) WriteNullTagLiteral(n, ns);
                return;
            }
            if (!needType) {
                System.Type t = o.GetType();
                if (!(t == typeof(global::Galrotro.ReportingManager.Prop))) {
                    throw CreateUnknownTypeException(o);
                }
            }
            WriteStartElement(n, ns, o, false, null);
            if (needType) WriteXsiType("Prop", "");
            // Either attribute is omitted when its string is null, so a Property element may carry
            // only one of them or neither.
            WriteAttribute("Name", "", ((global::System.String)o.Name));
            WriteAttribute("Value", "", ((global::System.String)o.Val));
            WriteEndElement(o);
        }

        /// <summary>
        /// The base class requires this override. Leaving it empty registers no callbacks, so only
        /// the types handled by the methods above can be written.
        /// </summary>
        protected override void InitCallbacks() {
        }
    }
}
