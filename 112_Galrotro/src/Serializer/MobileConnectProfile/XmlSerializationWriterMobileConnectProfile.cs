/*
 * Serializes a MobileConnectProfile object graph to XML, with one private method per type. Write63
 * opens the document and passes the root to Write62, which calls each section writer in a fixed
 * order; those recurse into lists and nested types, write attributes before child elements, and
 * send enum fields through small mappers that return the text to write. Each element writer begins
 * with the same guard: null writes nothing unless isNullable is set, and a runtime type other than
 * the declared one throws unless needType asks for xsi:type, apart from one subclass redirect in
 * Write51. All output and state live in the base XmlSerializationWriter.
 */
#pragma warning disable 1591

namespace Galrotro.Serializer.MobileConnectProfile {
    using System;
    using System.Xml.Serialization;
    using System.Collections;
    using System.Xml.Schema;
    using System.Xml;
    using System.Globalization;
    using global::Galrotro.Base.Contracts;
    using global::Galrotro.Data;
    using global::Galrotro.Platform;
    using static global::Galrotro.Platform.OPCO;

    /// <summary>
    /// Subclasses XmlSerializationWriter, whose protected helpers do all the actual output:
    /// WriteStartElement and WriteEndElement, WriteAttribute, WriteElementString and
    /// WriteElementStringRaw, FromDateTime, FromEnum and the exception factories. The class
    /// declares no fields. The only state the methods below share is therefore the base writer's
    /// position in the output and its table of objects currently open. Calling a private method out
    /// of sequence would place its element wherever the writer happens to stand.
    /// </summary>
    public class XmlSerializationWriterMobileConnectProfile : System.Xml.Serialization.XmlSerializationWriter {
        /// <summary>
        /// Public entry point for one document. The parameter is typed object, so the cast on the
        /// last line throws InvalidCastException for anything that is not a MobileConnectProfile.
        /// WriteStartDocument comes first so any XML declaration precedes the root; the base helper
        /// starts the document only while the underlying writer is still in its start state.
        /// </summary>
        public void Write63_MobileConnectProfile(object o) {
            WriteStartDocument();
            // A null profile still yields a well-formed document: the root becomes an empty
            // MobileConnectProfile element carrying xsi:nil="true", and nothing else is written.
            if (o == null) {
                WriteNullTagLiteral(@"MobileConnectProfile", @"");
                return;
            }
            // TopLevelElement gives the base writer a fresh table of in-use objects.
            // WriteStartElement adds each object to it and WriteEndElement(o) removes it, so an
            // object reachable from inside itself throws a circular-reference exception instead of
            // recursing without end.
            TopLevelElement();
            // isNullable does not matter here because o is already known to be non-null. needType
            // false makes the exact-type check in Write62 run, so passing a subclass of
            // MobileConnectProfile throws rather than writing xsi:type.
            Write62_MobileConnectProfile(@"MobileConnectProfile", @"", ((global::Galrotro.Platform.MobileConnectProfile)o), true, false);
        }
        
        /// <summary>
        /// Writes the root element and its sections in one fixed sequence, which is the element
        /// order any reader of this output sees. Each section goes to its own writer with
        /// isNullable false, so a null section is left out entirely rather than written as nil. The
        /// profile has no attributes of its own, so the first child can follow the start tag
        /// directly.
        /// </summary>
        private void Write62_MobileConnectProfile(string n, string ns, global::Galrotro.Platform.MobileConnectProfile o, bool isNullable, bool needType) {
            // Null guard used by every element writer in this class. With isNullable true, a null
            // object becomes an empty element named n with xsi:nil="true"; with false, it produces
            // no output at all. Only the root call and the WlanProfile list entries pass true;
            // every other call passes false.
            if ((object)o == null) {
                if (isNullable) WriteNullTagLiteral(n, ns);
                return;
            }
            // Exact type test. GetType() is compared with ==, so an instance of a derived class
            // fails, and CreateUnknownTypeException builds the exception that is thrown. When a
            // caller sets needType, the test is skipped and the element instead gets an xsi:type
            // attribute naming the type this method writes.
            if (!needType) {
                System.Type t = o.GetType();
                if (!(t == typeof(global::Galrotro.Platform.MobileConnectProfile))) {
                        throw CreateUnknownTypeException(o);
                }
            }
            // The object is passed so the base writer marks it as in use until the matching
            // WriteEndElement(o). writePrefixed false and a null namespace set mean no prefix and
            // no extra xmlns declarations; ns is empty at every call in this class.
            WriteStartElement(n, ns, o, false, null);
            if (needType) WriteXsiType(@"MobileConnectProfile", @"");
            // ConnectionData is written first. The cast only restates the declared type; the
            // exact-type check inside Write7 is what rejects a subclass.
            Write7_ConnectionPreferences(@"ConnectionData", @"", ((global::Galrotro.Data.ConnectionPreferences)o.ConnectionData), false, false);
            Write12_WanDevices(@"Wans", @"", ((global::Galrotro.Data.WanDevices)o.Wans), false, false);
            Write14_SimCards(@"Sims", @"", ((global::Galrotro.Data.SimCards)o.Sims), false, false);
            // The Wlans property appears under the element name WLANs. Element names come from
            // these string literals, not from property names, so renaming a property leaves the
            // XML unchanged while editing a literal changes the format.
            Write17_WlanDevices(@"WLANs", @"", ((global::Galrotro.Platform.WlanDevices)o.Wlans), false, false);
            Write18_BuildVersion(@"BuildVersionInfo", @"", ((global::Galrotro.Platform.BuildVersion)o.BuildVersionInfo), false, false);
            // UserButtons is written by the QualaliaPrograms writer, so this element carries that
            // type's Version attribute and program list.
            Write27_QualaliaPrograms(@"UserButtons", @"", ((global::Galrotro.Platform.QualaliaPrograms)o.UserButtons), false, false);
            Write28_VpnDef(@"VPN", @"", ((global::Galrotro.Platform.MobileConnectProfile.VpnDef)o.VPN), false, false);
            Write29_Updates(@"UpdateMobileConnect", @"", ((global::Galrotro.Platform.MobileConnectProfile.Updates)o.UpdateMobileConnect), false, false);
            Write31_LockSettings(@"Locks", @"", ((global::Galrotro.Platform.MobileConnectProfile.LockSettings)o.Locks), false, false);
            Write32_Notifications(@"Notification", @"", ((global::Galrotro.Platform.MobileConnectProfile.Notifications)o.Notification), false, false);
            Write40_GuiSettings(@"Gui", @"", ((global::Galrotro.Platform.MobileConnectProfile.GuiSettings)o.Gui), false, false);
            // The same ServiceModules writer runs twice, once per property. National and
            // International are therefore structurally identical elements that differ only in
            // name, and either one is omitted when its property is null.
            Write44_ServiceModules(@"National", @"", ((global::Galrotro.Platform.OPCO.ServiceModules)o.National), false, false);
            Write44_ServiceModules(@"International", @"", ((global::Galrotro.Platform.OPCO.ServiceModules)o.International), false, false);
            Write48_SwitchingBehaviourDef(@"SwitchingBehaviour", @"", ((global::Galrotro.Platform.OPCO.SwitchingBehaviourDef)o.SwitchingBehaviour), false, false);
            Write50_AbcDef(@"ABC", @"", ((global::Galrotro.Platform.MobileConnectProfile.AbcDef)o.ABC), false, false);
            Write56_Usage(@"UsageData", @"", ((global::Galrotro.Platform.Usage)o.UsageData), false, false);
            Write59_WindowsSettings(@"WindowsLocs", @"", ((global::Galrotro.Base.Contracts.WindowsSettings)o.WindowsLocs), false, false);
            Write61_RegistrationDef(@"Registration", @"", ((global::Galrotro.Platform.MobileConnectProfile.RegistrationDef)o.Registration), false, false);
            // ConflictManagerType is the only plain string child of the root. WriteElementString
            // escapes markup characters, so a value such as a<b is written as a&lt;b, and a null
            // string writes no element.
            WriteElementString(@"ConflictManagerType", @"", ((global::System.String)o.ConflictManagerType));
            // Closes the root and drops the profile from the in-use table. An exception thrown by
            // any section writer above skips this line and leaves the document unfinished.
            WriteEndElement(o);
        }
        
        /// <summary>
        /// Writes the Registration section as a single element with three attributes and no
        /// children. Each value is an enum or a DateTime, so all three attributes are always
        /// present; none of them can be omitted the way a null string would be.
        /// </summary>
        private void Write61_RegistrationDef(string n, string ns, global::Galrotro.Platform.MobileConnectProfile.RegistrationDef o, bool isNullable, bool needType) {
            if ((object)o == null) {
                if (isNullable) WriteNullTagLiteral(n, ns);
                return;
            }
            if (!needType) {
                System.Type t = o.GetType();
                if (!(t == typeof(global::Galrotro.Platform.MobileConnectProfile.RegistrationDef))) {
                        throw CreateUnknownTypeException(o);
                }
            }
            WriteStartElement(n, ns, o, false, null);
            if (needType) WriteXsiType(@"RegistrationDef", @"");
            // State goes through Write60, which throws for any value outside its three named
            // members. The throw happens after the start tag has already been written, so the
            // caller is left with a partial document.
            WriteAttribute(@"State", @"", Write60_L0RegistrationState(((global::Galrotro.Base.Contracts.L0RegistrationState)o.State)));
            // FromDateTime renders the value in XML Schema dateTime form. DateTime cannot be null,
            // so an unset date is still written, as the year-one minimum value.
            WriteAttribute(@"SubmissionDate", @"", FromDateTime(((global::System.DateTime)o.SubmissionDate)));
            WriteAttribute(@"RegistrationDate", @"", FromDateTime(((global::System.DateTime)o.RegistrationDate)));
            WriteEndElement(o);
        }
        
        /// <summary>
        /// Maps the registration state to its XML text, which here equals the member name. The enum
        /// is treated as a plain, non-flags type with no FromEnum fallback. An undefined value such
        /// as (L0RegistrationState)9 therefore throws an exception whose message carries the
        /// invariant-culture number "9" and the full enum type name.
        /// </summary>
        private string Write60_L0RegistrationState(global::Galrotro.Base.Contracts.L0RegistrationState v) {
            string s = null;
            switch (v) {
                case global::Galrotro.Base.Contracts.L0RegistrationState.NotRegistered: s = @"NotRegistered"; break;
                case global::Galrotro.Base.Contracts.L0RegistrationState.Submitted: s = @"Submitted"; break;
                case global::Galrotro.Base.Contracts.L0RegistrationState.Completed: s = @"Completed"; break;
                default: throw CreateInvalidEnumValueException(((System.Int64)v).ToString(System.Globalization.CultureInfo.InvariantCulture), @"Galrotro.Base.Contracts.L0RegistrationState");
            }
            return s;
        }
        
        /// <summary>
        /// Writes WindowsLocs as two unwrapped lists followed by three integer elements. The lists
        /// have no container element: with two Location entries and one FormSize, the children read
        /// Windows, Windows, Size, PrimaryScreenHeight, PrimaryScreenWidth, NumberOfScreens. A
        /// reader tells the lists apart only by element name.
        /// </summary>
        private void Write59_WindowsSettings(string n, string ns, global::Galrotro.Base.Contracts.WindowsSettings o, bool isNullable, bool needType) {
            if ((object)o == null) {
                if (isNullable) WriteNullTagLiteral(n, ns);
                return;
            }
            if (!needType) {
                System.Type t = o.GetType();
                if (!(t == typeof(global::Galrotro.Base.Contracts.WindowsSettings))) {
                        throw CreateUnknownTypeException(o);
                }
            }
            WriteStartElement(n, ns, o, false, null);
            if (needType) WriteXsiType(@"WindowsSettings", @"");
            {
                // A null list and an empty list both produce no Windows elements, so the two cases
                // cannot be told apart in the output. The loop reads Count through ICollection and
                // indexes the list directly, visiting entries in list order.
                global::System.Collections.Generic.List<global::Galrotro.Base.Contracts.Location> a = (global::System.Collections.Generic.List<global::Galrotro.Base.Contracts.Location>)((global::Galrotro.Base.Contracts.WindowsSettings)o).ListOfWindows;
                if (a != null) {
                    for (int ia = 0; ia < ((System.Collections.ICollection)a).Count; ia++) {
                        // Entries are written with isNullable false, so a null entry in
                        // ListOfWindows is dropped silently and the following Location elements
                        // close up the gap.
                        Write57_Location(@"Windows", @"", ((global::Galrotro.Base.Contracts.Location)a[ia]), false, false);
                    }
                }
            }
            {
                global::System.Collections.Generic.List<global::Galrotro.Base.Contracts.FormSize> a1 = (global::System.Collections.Generic.List<global::Galrotro.Base.Contracts.FormSize>)((global::Galrotro.Base.Contracts.WindowsSettings)o).ListOfSizes;
                if (a1 != null) {
                    for (int ia1 = 0; ia1 < ((System.Collections.ICollection)a1).Count; ia1++) {
                        Write58_FormSize(@"Size", @"", ((global::Galrotro.Base.Contracts.FormSize)a1[ia1]), false, false);
                    }
                }
            }
            // XmlConvert formats integers with invariant culture, so 1080 becomes "1080" and -1
            // becomes "-1". The Raw variant writes that text without escaping, which digits and a
            // sign never need.
            WriteElementStringRaw(@"PrimaryScreenHeight", @"", System.Xml.XmlConvert.ToString((System.Int32)((global::Galrotro.Base.Contracts.WindowsSettings)o).PrimaryScreenHeight));
            WriteElementStringRaw(@"PrimaryScreenWidth", @"", System.Xml.XmlConvert.ToString((System.Int32)((global::Galrotro.Base.Contracts.WindowsSettings)o).PrimaryScreenWidth));
            WriteElementStringRaw(@"NumberOfScreens", @"", System.Xml.XmlConvert.ToString((System.Int32)((global::Galrotro.Base.Contracts.WindowsSettings)o).NumberOfScreens));
            WriteEndElement(o);
        }
        
        /// <summary>
        /// Writes one Size element with Name, Width and Height attributes and no children. A null
        /// Name drops only that attribute; Width and Height are ints and always appear. A form
        /// named Main at 800 by 600 gives Name="Main" Width="800" Height="600".
        /// </summary>
        private void Write58_FormSize(string n, string ns, global::Galrotro.Base.Contracts.FormSize o, bool isNullable, bool needType) {
            if ((object)o == null) {
                if (isNullable) WriteNullTagLiteral(n, ns);
                return;
            }
            if (!needType) {
                System.Type t = o.GetType();
                if (!(t == typeof(global::Galrotro.Base.Contracts.FormSize))) {
                        throw CreateUnknownTypeException(o);
                }
            }
            WriteStartElement(n, ns, o, false, null);
            if (needType) WriteXsiType(@"FormSize", @"");
            WriteAttribute(@"Name", @"", ((global::System.String)o.Name));
            WriteAttribute(@"Width", @"", System.Xml.XmlConvert.ToString((System.Int32)((global::Galrotro.Base.Contracts.FormSize)o).Width));
            WriteAttribute(@"Height", @"", System.Xml.XmlConvert.ToString((System.Int32)((global::Galrotro.Base.Contracts.FormSize)o).Height));
            WriteEndElement(o);
        }
        
        /// <summary>
        /// Writes one Windows entry as the attributes Name, X and Y. The coordinates are signed, so
        /// a negative X such as -1920 is written as "-1920", with no culture-specific grouping or
        /// sign format.
        /// </summary>
        private void Write57_Location(string n, string ns, global::Galrotro.Base.Contracts.Location o, bool isNullable, bool needType) {
            if ((object)o == null) {
                if (isNullable) WriteNullTagLiteral(n, ns);
                return;
            }
            if (!needType) {
                System.Type t = o.GetType();
                if (!(t == typeof(global::Galrotro.Base.Contracts.Location))) {
                        throw CreateUnknownTypeException(o);
                }
            }
            WriteStartElement(n, ns, o, false, null);
            if (needType) WriteXsiType(@"Location", @"");
            WriteAttribute(@"Name", @"", ((global::System.String)o.Name));
            WriteAttribute(@"X", @"", System.Xml.XmlConvert.ToString((System.Int32)((global::Galrotro.Base.Contracts.Location)o).X));
            WriteAttribute(@"Y", @"", System.Xml.XmlConvert.ToString((System.Int32)((global::Galrotro.Base.Contracts.Location)o).Y));
            WriteEndElement(o);
        }
        
        /// <summary>
        /// Writes UsageData. The FirstConnect attribute comes straight after the start tag because
        /// an XmlWriter cannot add an attribute once child content has begun; moving it below the
        /// lists would make the writer throw. After it come two unwrapped lists, two limit
        /// elements, four counters, ShowWlanUsage and the property block, in the order shown.
        /// </summary>
        private void Write56_Usage(string n, string ns, global::Galrotro.Platform.Usage o, bool isNullable, bool needType) {
            if ((object)o == null) {
                if (isNullable) WriteNullTagLiteral(n, ns);
                return;
            }
            if (!needType) {
                System.Type t = o.GetType();
                if (!(t == typeof(global::Galrotro.Platform.Usage))) {
                        throw CreateUnknownTypeException(o);
                }
            }
            WriteStartElement(n, ns, o, false, null);
            if (needType) WriteXsiType(@"Usage", @"");
            // XmlConvert writes booleans in lowercase, "true" or "false", as XML Schema expects;
            // Boolean.ToString would give "True" instead.
            WriteAttribute(@"FirstConnect", @"", System.Xml.XmlConvert.ToString((System.Boolean)((global::Galrotro.Platform.Usage)o).FirstConnect));
            {
                // WanList is typed as UsageMobile, so each entry goes straight to Write52 under
                // the name Wan. A null or empty list writes nothing.
                global::System.Collections.Generic.List<global::Galrotro.Data.UsageMobile> a = (global::System.Collections.Generic.List<global::Galrotro.Data.UsageMobile>)((global::Galrotro.Platform.Usage)o).WanList;
                if (a != null) {
                    for (int ia = 0; ia < ((System.Collections.ICollection)a).Count; ia++) {
                        Write52_UsageMobile(@"Wan", @"", ((global::Galrotro.Data.UsageMobile)a[ia]), false, false);
                    }
                }
            }
            {
                // WlanList holds UsageCommon entries. An entry whose runtime type is UsageMobile
                // is redirected by Write51: it is still named Wlan, but it gains an xsi:type
                // attribute and the mobile-only attributes.
                global::System.Collections.Generic.List<global::Galrotro.Data.UsageCommon> a1 = (global::System.Collections.Generic.List<global::Galrotro.Data.UsageCommon>)((global::Galrotro.Platform.Usage)o).WlanList;
                if (a1 != null) {
                    for (int ia1 = 0; ia1 < ((System.Collections.ICollection)a1).Count; ia1++) {
                        Write51_UsageCommon(@"Wlan", @"", ((global::Galrotro.Data.UsageCommon)a1[ia1]), false, false);
                    }
                }
            }
            // One UsageLimit writer serves both limits, so WWAN and WLAN carry the same attribute
            // set. Either element is left out when its limit is null.
            Write55_UsageLimit(@"WWAN", @"", ((global::Galrotro.Platform.UsageLimit)o.WWAN), false, false);
            Write55_UsageLimit(@"WLAN", @"", ((global::Galrotro.Platform.UsageLimit)o.WLAN), false, false);
            WriteElementStringRaw(@"ShowWlanUsage", @"", System.Xml.XmlConvert.ToString((System.Boolean)((global::Galrotro.Platform.Usage)o).ShowWlanUsage));
            // The four counters are unsigned 64-bit values, written as plain decimal digits up to
            // 18446744073709551615. The Raw writer needs no escaping for them.
            WriteElementStringRaw(@"CurrentalvoZoUsageVolume", @"", System.Xml.XmlConvert.ToString((System.UInt64)((global::Galrotro.Platform.Usage)o).CurrentalvoZoUsageVolume));
            WriteElementStringRaw(@"CurrentWlanUsageVolume", @"", System.Xml.XmlConvert.ToString((System.UInt64)((global::Galrotro.Platform.Usage)o).CurrentWlanUsageVolume));
            WriteElementStringRaw(@"CurrentalvoZoUsageTime", @"", System.Xml.XmlConvert.ToString((System.UInt64)((global::Galrotro.Platform.Usage)o).CurrentalvoZoUsageTime));
            WriteElementStringRaw(@"CurrentWlanUsageTime", @"", System.Xml.XmlConvert.ToString((System.UInt64)((global::Galrotro.Platform.Usage)o).CurrentWlanUsageTime));
            // Properties is a GenericProperties block with a Default attribute and Prop children.
            // The same writer is reused for Notifications and QualaliaProgram.NotExist.
            Write24_GenericProperties(@"Properties", @"", ((global::Galrotro.Platform.GenericProperties)o.Properties), false, false);
            WriteEndElement(o);
        }
        
        /// <summary>
        /// The Default attribute is written before the Prop loop because an attribute cannot follow
        /// child elements, and a null Default omits it. With a null or empty Props list, the
        /// element keeps at most that attribute, for example an empty Properties element carrying
        /// only Default.
        /// </summary>
        private void Write24_GenericProperties(string n, string ns, global::Galrotro.Platform.GenericProperties o, bool isNullable, bool needType) {
            if ((object)o == null) {
                if (isNullable) WriteNullTagLiteral(n, ns);
                return;
            }
            if (!needType) {
                System.Type t = o.GetType();
                if (!(t == typeof(global::Galrotro.Platform.GenericProperties))) {
                        throw CreateUnknownTypeException(o);
                }
            }
            WriteStartElement(n, ns, o, false, null);
            if (needType) WriteXsiType(@"GenericProperties", @"");
            WriteAttribute(@"Default", @"", ((global::System.String)o.Default));
            {
                // Entries are written in list order under the fixed name Prop, and null entries
                // are skipped because isNullable is false.
                global::System.Collections.Generic.List<global::Galrotro.Platform.GenericProperty> a = (global::System.Collections.Generic.List<global::Galrotro.Platform.GenericProperty>)((global::Galrotro.Platform.GenericProperties)o).Props;
                if (a != null) {
                    for (int ia = 0; ia < ((System.Collections.ICollection)a).Count; ia++) {
                        Write23_GenericProperty(@"Prop", @"", ((global::Galrotro.Platform.GenericProperty)a[ia]), false, false);
                    }
                }
            }
            WriteEndElement(o);
        }
        
        /// <summary>
        /// Writes one Prop as Key and Val attributes. A null value omits its attribute, while an
        /// empty string writes Val="", so a reader can tell the two apart. Nothing here checks for
        /// duplicate keys, so two entries with the same Key are both written.
        /// </summary>
        private void Write23_GenericProperty(string n, string ns, global::Galrotro.Platform.GenericProperty o, bool isNullable, bool needType) {
            if ((object)o == null) {
                if (isNullable) WriteNullTagLiteral(n, ns);
                return;
            }
            if (!needType) {
                System.Type t = o.GetType();
                if (!(t == typeof(global::Galrotro.Platform.GenericProperty))) {
                        throw CreateUnknownTypeException(o);
                }
            }
            WriteStartElement(n, ns, o, false, null);
            if (needType) WriteXsiType(@"GenericProperty", @"");
            WriteAttribute(@"Key", @"", ((global::System.String)o.Key));
            WriteAttribute(@"Val", @"", ((global::System.String)o.Val));
            WriteEndElement(o);
        }
        
        /// <summary>
        /// Writes one usage limit as an attribute-only element. The attribute names TH, HH and MB
        /// are shorter than the Threshold, ShowHours and ShowMB properties they come from, so a
        /// reader must match on the XML names. Every attribute is a value type or an enum and is
        /// always present.
        /// </summary>
        private void Write55_UsageLimit(string n, string ns, global::Galrotro.Platform.UsageLimit o, bool isNullable, bool needType) {
            if ((object)o == null) {
                if (isNullable) WriteNullTagLiteral(n, ns);
                return;
            }
            if (!needType) {
                System.Type t = o.GetType();
                if (!(t == typeof(global::Galrotro.Platform.UsageLimit))) {
                        throw CreateUnknownTypeException(o);
                }
            }
            WriteStartElement(n, ns, o, false, null);
            if (needType) WriteXsiType(@"UsageLimit", @"");
            // Data and Time are UInt64 attributes. StartDay is a byte and must fall in the range
            // 0–255.
            WriteAttribute(@"Data", @"", System.Xml.XmlConvert.ToString((System.UInt64)((global::Galrotro.Platform.UsageLimit)o).Data));
            WriteAttribute(@"Time", @"", System.Xml.XmlConvert.ToString((System.UInt64)((global::Galrotro.Platform.UsageLimit)o).Time));
            WriteAttribute(@"UseData", @"", System.Xml.XmlConvert.ToString((System.Boolean)((global::Galrotro.Platform.UsageLimit)o).UseData));
            // Prevent goes through Write53, which throws for any value other than Unknown, False
            // or True. By then the earlier attributes of this element have already been written.
            WriteAttribute(@"Prevent", @"", Write53_TFU(((global::Galrotro.Data.TFU)o.Prevent)));
            WriteAttribute(@"WarnBefore", @"", System.Xml.XmlConvert.ToString((System.Boolean)((global::Galrotro.Platform.UsageLimit)o).WarnBefore));
            WriteAttribute(@"WarnWhen", @"", System.Xml.XmlConvert.ToString((System.Boolean)((global::Galrotro.Platform.UsageLimit)o).WarnWhen));
            WriteAttribute(@"StartDay", @"", System.Xml.XmlConvert.ToString((System.Byte)((global::Galrotro.Platform.UsageLimit)o).StartDay));
            // XmlConvert formats the double in invariant, round-trippable form: 0.8 becomes "0.8",
            // and the special values become "INF", "-INF" or "NaN". ToString would instead produce
            // culture-dependent text.
            WriteAttribute(@"TH", @"", System.Xml.XmlConvert.ToString((System.Double)((global::Galrotro.Platform.UsageLimit)o).Threshold));
            WriteAttribute(@"HH", @"", System.Xml.XmlConvert.ToString((System.Boolean)((global::Galrotro.Platform.UsageLimit)o).ShowHours));
            WriteAttribute(@"MB", @"", System.Xml.XmlConvert.ToString((System.Boolean)((global::Galrotro.Platform.UsageLimit)o).ShowMB));
            WriteEndElement(o);
        }
        
        /// <summary>
        /// Maps the three-state TFU value by name. Despite its False and True members it is an
        /// enum, not a bool, so its text keeps the capitals: Prevent="True", unlike the lowercase
        /// "true" that XmlConvert gives the Boolean attributes beside it. Undefined values throw.
        /// </summary>
        private string Write53_TFU(global::Galrotro.Data.TFU v) {
            string s = null;
            switch (v) {
                case global::Galrotro.Data.TFU.Unknown: s = @"Unknown"; break;
                case global::Galrotro.Data.TFU.False: s = @"False"; break;
                case global::Galrotro.Data.TFU.True: s = @"True"; break;
                default: throw CreateInvalidEnumValueException(((System.Int64)v).ToString(System.Globalization.CultureInfo.InvariantCulture), @"Galrotro.Data.TFU");
            }
            return s;
        }
        
        /// <summary>
        /// Writes one usage record as attributes only. This is the one writer that accepts a
        /// subclass. With needType false, a UsageMobile object is forwarded to Write52 with
        /// needType true and the same element name. A UsageMobile in WlanList therefore comes out
        /// as a Wlan element with xsi:type="UsageMobile" and the extra mobile attributes. Any other
        /// derived type still throws.
        /// </summary>
        private void Write51_UsageCommon(string n, string ns, global::Galrotro.Data.UsageCommon o, bool isNullable, bool needType) {
            if ((object)o == null) {
                if (isNullable) WriteNullTagLiteral(n, ns);
                return;
            }
            if (!needType) {
                System.Type t = o.GetType();
                if (!(t == typeof(global::Galrotro.Data.UsageCommon))) {
                    if (t == typeof(global::Galrotro.Data.UsageMobile)) {
                        Write52_UsageMobile(n, ns, ((global::Galrotro.Data.UsageMobile)o), isNullable, true);
                        return;
                    }
                        throw CreateUnknownTypeException(o);
                }
            }
            WriteStartElement(n, ns, o, false, null);
            if (needType) WriteXsiType(@"UsageCommon", @"");
            // T comes from Bearer through Write41, which can yield several space-separated names
            // when Bearer combines flags.
            WriteAttribute(@"T", @"", Write41_RankModuleType(((global::Galrotro.Data.RankModuleType)o.Bearer)));
            WriteAttribute(@"ST", @"", FromDateTime(((global::System.DateTime)o.Start)));
            WriteAttribute(@"Dn", @"", System.Xml.XmlConvert.ToString((System.UInt64)((global::Galrotro.Data.UsageCommon)o).Down));
            WriteAttribute(@"Up", @"", System.Xml.XmlConvert.ToString((System.UInt64)((global::Galrotro.Data.UsageCommon)o).Up));
            WriteAttribute(@"ReVo", @"", System.Xml.XmlConvert.ToString((System.UInt64)((global::Galrotro.Data.UsageCommon)o).VolumeAtReset));
            WriteAttribute(@"ReDu", @"", System.Xml.XmlConvert.ToString((System.UInt64)((global::Galrotro.Data.UsageCommon)o).DurationAtReset));
            WriteAttribute(@"Show", @"", System.Xml.XmlConvert.ToString((System.Boolean)((global::Galrotro.Data.UsageCommon)o).ShowEntry));
            // A null DisconnectReason omits Err. Numeric attributes such as Dur are always
            // written, zero included.
            WriteAttribute(@"Err", @"", ((global::System.String)o.DisconnectReason));
            WriteAttribute(@"Dur", @"", System.Xml.XmlConvert.ToString((System.UInt64)((global::Galrotro.Data.UsageCommon)o).Duration));
            WriteEndElement(o);
        }
        
        /// <summary>
        /// Maps the RankModuleType flags value. A value equal to one member takes its switch case.
        /// Anything else goes to FromEnum, which lists the names of all matching table entries in
        /// table order, separated by spaces: LAN | WWAN = 1 + 4 = 5 gives "LAN WWAN". A bit absent
        /// from the table, such as 64, makes FromEnum throw.
        /// </summary>
        private string Write41_RankModuleType(global::Galrotro.Data.RankModuleType v) {
            string s = null;
            switch (v) {
                case global::Galrotro.Data.RankModuleType.None: s = @"None"; break;
                case global::Galrotro.Data.RankModuleType.LAN: s = @"LAN"; break;
                case global::Galrotro.Data.RankModuleType.PreferredWLAN: s = @"PreferredWLAN"; break;
                case global::Galrotro.Data.RankModuleType.WWAN: s = @"WWAN"; break;
                case global::Galrotro.Data.RankModuleType.WebSessions: s = @"WebSessions"; break;
                case global::Galrotro.Data.RankModuleType.OtherWLAN: s = @"OtherWLAN"; break;
                case global::Galrotro.Data.RankModuleType.DialUp: s = @"DialUp"; break;
                // The name array and the value array are index-aligned: entry i of one must
                // describe entry i of the other, or FromEnum prints the wrong names.
                default: s = FromEnum((long)v, new string[] {@"None", @"LAN", @"PreferredWLAN", @"WWAN", @"WebSessions", @"OtherWLAN", @"DialUp"}, new long[] {0, 1, 2, 4, 8, 16, 32}, @"Galrotro.Data.RankModuleType"); break;
            }
            return s;
        }
        
        /// <summary>
        /// Writes a mobile usage record. The nine attributes shared with Write51 keep the same
        /// names and order, followed by R, IMEI, IMSI, Op and Acc. Keeping the shared part
        /// identical lets a Wan element and a redirected Wlan element be read with one set of
        /// attribute names.
        /// </summary>
        private void Write52_UsageMobile(string n, string ns, global::Galrotro.Data.UsageMobile o, bool isNullable, bool needType) {
            if ((object)o == null) {
                if (isNullable) WriteNullTagLiteral(n, ns);
                return;
            }
            if (!needType) {
                System.Type t = o.GetType();
                if (!(t == typeof(global::Galrotro.Data.UsageMobile))) {
                        throw CreateUnknownTypeException(o);
                }
            }
            WriteStartElement(n, ns, o, false, null);
            if (needType) WriteXsiType(@"UsageMobile", @"");
            WriteAttribute(@"T", @"", Write41_RankModuleType(((global::Galrotro.Data.RankModuleType)((global::Galrotro.Data.UsageCommon)o).Bearer)));
            WriteAttribute(@"ST", @"", FromDateTime(((global::System.DateTime)((global::Galrotro.Data.UsageCommon)o).Start)));
            WriteAttribute(@"Dn", @"", System.Xml.XmlConvert.ToString((System.UInt64)((global::Galrotro.Data.UsageMobile)o).Down));
            WriteAttribute(@"Up", @"", System.Xml.XmlConvert.ToString((System.UInt64)((global::Galrotro.Data.UsageMobile)o).Up));
            WriteAttribute(@"ReVo", @"", System.Xml.XmlConvert.ToString((System.UInt64)((global::Galrotro.Data.UsageMobile)o).VolumeAtReset));
            WriteAttribute(@"ReDu", @"", System.Xml.XmlConvert.ToString((System.UInt64)((global::Galrotro.Data.UsageMobile)o).DurationAtReset));
            WriteAttribute(@"Show", @"", System.Xml.XmlConvert.ToString((System.Boolean)((global::Galrotro.Data.UsageMobile)o).ShowEntry));
            WriteAttribute(@"Err", @"", ((global::System.String)((global::Galrotro.Data.UsageCommon)o).DisconnectReason));
            WriteAttribute(@"Dur", @"", System.Xml.XmlConvert.ToString((System.UInt64)((global::Galrotro.Data.UsageMobile)o).Duration));
            // R holds the roaming flag as lowercase "true" or "false". The three string attributes
            // after it are each dropped on their own when null.
            WriteAttribute(@"R", @"", System.Xml.XmlConvert.ToString((System.Boolean)((global::Galrotro.Data.UsageMobile)o).IsRoaming));
            WriteAttribute(@"IMEI", @"", ((global::System.String)o.IMEI));
            WriteAttribute(@"IMSI", @"", ((global::System.String)o.IMSI));
            WriteAttribute(@"Op", @"", ((global::System.String)o.HomeOpId));
            // Acc goes through Write1, which throws for an account value outside its six named
            // members.
            WriteAttribute(@"Acc", @"", Write1_AccountType(((global::Galrotro.Data.AccountType)o.Account)));
            WriteEndElement(o);
        }
        
        /// <summary>
        /// Maps AccountType by name for three callers: the Acc attribute of usage records,
        /// CurrentAccount in the GUI settings and Account in each connection preference. There is
        /// no flags fallback, so an undefined numeric value throws, naming the number and the enum
        /// type.
        /// </summary>
        private string Write1_AccountType(global::Galrotro.Data.AccountType v) {
            string s = null;
            switch (v) {
                case global::Galrotro.Data.AccountType.Unknown: s = @"Unknown"; break;
                case global::Galrotro.Data.AccountType.Contract: s = @"Contract"; break;
                case global::Galrotro.Data.AccountType.Prepaid: s = @"Prepaid"; break;
                case global::Galrotro.Data.AccountType.WebSession: s = @"WebSession"; break;
                case global::Galrotro.Data.AccountType.Custom: s = @"Custom"; break;
                case global::Galrotro.Data.AccountType.CustomWebSession: s = @"CustomWebSession"; break;
                default: throw CreateInvalidEnumValueException(((System.Int64)v).ToString(System.Globalization.CultureInfo.InvariantCulture), @"Galrotro.Data.AccountType");
            }
            return s;
        }
        
        /// <summary>
        /// Writes ABC as the InCorporateScenario attribute followed by an optional
        /// CorporateAnchorPoint child, which is omitted when null. The attribute has to precede the
        /// child, because an XmlWriter rejects attributes once element content exists.
        /// </summary>
        private void Write50_AbcDef(string n, string ns, global::Galrotro.Platform.MobileConnectProfile.AbcDef o, bool isNullable, bool needType) {
            if ((object)o == null) {
                if (isNullable) WriteNullTagLiteral(n, ns);
                return;
            }
            if (!needType) {
                System.Type t = o.GetType();
                if (!(t == typeof(global::Galrotro.Platform.MobileConnectProfile.AbcDef))) {
                        throw CreateUnknownTypeException(o);
                }
            }
            WriteStartElement(n, ns, o, false, null);
            if (needType) WriteXsiType(@"AbcDef", @"");
            WriteAttribute(@"InCorporateScenario", @"", System.Xml.XmlConvert.ToString((System.Boolean)((global::Galrotro.Platform.MobileConnectProfile.AbcDef)o).InCorporateScenario));
            Write49_AnchorPointDef(@"CorporateAnchorPoint", @"", ((global::Galrotro.Platform.OPCO.AnchorPointDef)o.CorporateAnchorPoint), false, false);
            WriteEndElement(o);
        }
        
        /// <summary>
        /// Writes an anchor point with Latency and ResponsePattern as attributes and Server as a
        /// child element. The Latency int is always written, so 250 becomes "250"; a null
        /// ResponsePattern or Server leaves that item out.
        /// </summary>
        private void Write49_AnchorPointDef(string n, string ns, global::Galrotro.Platform.OPCO.AnchorPointDef o, bool isNullable, bool needType) {
            if ((object)o == null) {
                if (isNullable) WriteNullTagLiteral(n, ns);
                return;
            }
            if (!needType) {
                System.Type t = o.GetType();
                if (!(t == typeof(global::Galrotro.Platform.OPCO.AnchorPointDef))) {
                        throw CreateUnknownTypeException(o);
                }
            }
            WriteStartElement(n, ns, o, false, null);
            if (needType) WriteXsiType(@"AnchorPointDef", @"");
            WriteAttribute(@"Latency", @"", System.Xml.XmlConvert.ToString((System.Int32)((global::Galrotro.Platform.OPCO.AnchorPointDef)o).Latency));
            WriteAttribute(@"ResponsePattern", @"", ((global::System.String)o.ResponsePattern));
            WriteElementString(@"Server", @"", ((global::System.String)o.Server));
            WriteEndElement(o);
        }
        
        /// <summary>
        /// Writes SwitchingBehaviour entirely as child elements, with no attributes. Booleans and
        /// ints use the Raw writer because XmlConvert text never needs escaping, while enum texts
        /// go through WriteElementString. SwitchingMode and OnButtonSwitchingMode share one mapper
        /// and therefore one set of allowed values.
        /// </summary>
        private void Write48_SwitchingBehaviourDef(string n, string ns, global::Galrotro.Platform.OPCO.SwitchingBehaviourDef o, bool isNullable, bool needType) {
            if ((object)o == null) {
                if (isNullable) WriteNullTagLiteral(n, ns);
                return;
            }
            if (!needType) {
                System.Type t = o.GetType();
                if (!(t == typeof(global::Galrotro.Platform.OPCO.SwitchingBehaviourDef))) {
                        throw CreateUnknownTypeException(o);
                }
            }
            WriteStartElement(n, ns, o, false, null);
            if (needType) WriteXsiType(@"SwitchingBehaviourDef", @"");
            WriteElementStringRaw(@"PreventWhenRoaming", @"", System.Xml.XmlConvert.ToString((System.Boolean)((global::Galrotro.Platform.OPCO.SwitchingBehaviourDef)o).PreventWhenRoaming));
            WriteElementStringRaw(@"PreventWhenWebSessions", @"", System.Xml.XmlConvert.ToString((System.Boolean)((global::Galrotro.Platform.OPCO.SwitchingBehaviourDef)o).PreventWhenWebSessions));
            WriteElementStringRaw(@"PreventWhenVpn", @"", System.Xml.XmlConvert.ToString((System.Boolean)((global::Galrotro.Platform.OPCO.SwitchingBehaviourDef)o).PreventWhenVpn));
            WriteElementStringRaw(@"PreventWhenBusy", @"", System.Xml.XmlConvert.ToString((System.Boolean)((global::Galrotro.Platform.OPCO.SwitchingBehaviourDef)o).PreventWhenBusy));
            // PreventWhenIpv4 is a three-way enum rather than a bool. Unlike its neighbours, it
            // writes "False", "True" or "Prompt" with capitals, and an undefined value throws.
            WriteElementString(@"PreventWhenIpv4", @"", Write45_L0PreventMode(((global::Galrotro.Base.Contracts.L0PreventMode)o.PreventWhenIpv4)));
            WriteElementStringRaw(@"PreventWhenNew", @"", System.Xml.XmlConvert.ToString((System.Int32)((global::Galrotro.Platform.OPCO.SwitchingBehaviourDef)o).PreventWhenNew));
            WriteElementString(@"SwitchingMode", @"", Write46_SwitchingBehaviourMode(((global::Galrotro.Data.SwitchingBehaviourMode)o.SwitchingMode)));
            WriteElementString(@"OnButtonSwitchingMode", @"", Write46_SwitchingBehaviourMode(((global::Galrotro.Data.SwitchingBehaviourMode)o.OnButtonSwitchingMode)));
            WriteElementStringRaw(@"RememberOnButtonMode", @"", System.Xml.XmlConvert.ToString((System.Boolean)((global::Galrotro.Platform.OPCO.SwitchingBehaviourDef)o).RememberOnButtonMode));
            // SuspendMethod throws for any value other than StepDown, Manual and SpecialManual,
            // after the preceding elements have been written.
            WriteElementString(@"SuspendMethod", @"", Write47_L0AbcSuspendMethod(((global::Galrotro.Base.Contracts.L0AbcSuspendMethod)o.SuspendMethod)));
            WriteElementStringRaw(@"StepDownPeriod", @"", System.Xml.XmlConvert.ToString((System.Int32)((global::Galrotro.Platform.OPCO.SwitchingBehaviourDef)o).StepDownPeriod));
            WriteElementStringRaw(@"AutoDisconnectManual", @"", System.Xml.XmlConvert.ToString((System.Boolean)((global::Galrotro.Platform.OPCO.SwitchingBehaviourDef)o).AutoDisconnectManual));
            WriteElementStringRaw(@"HasSpecialModeChange", @"", System.Xml.XmlConvert.ToString((System.Boolean)((global::Galrotro.Platform.OPCO.SwitchingBehaviourDef)o).HasSpecialModeChange));
            WriteElementStringRaw(@"PromptWhenRoaming", @"", System.Xml.XmlConvert.ToString((System.Boolean)((global::Galrotro.Platform.OPCO.SwitchingBehaviourDef)o).PromptWhenRoaming));
            WriteElementStringRaw(@"PromptWhenWebSessions", @"", System.Xml.XmlConvert.ToString((System.Boolean)((global::Galrotro.Platform.OPCO.SwitchingBehaviourDef)o).PromptWhenWebSessions));
            WriteElementStringRaw(@"PromptWhenVpn", @"", System.Xml.XmlConvert.ToString((System.Boolean)((global::Galrotro.Platform.OPCO.SwitchingBehaviourDef)o).PromptWhenVpn));
            WriteElementStringRaw(@"PromptWhenBusy", @"", System.Xml.XmlConvert.ToString((System.Boolean)((global::Galrotro.Platform.OPCO.SwitchingBehaviourDef)o).PromptWhenBusy));
            WriteEndElement(o);
        }
        
        /// <summary>
        /// Maps the suspend method by name with no flags fallback; any value other than the three
        /// members throws.
        /// </summary>
        private string Write47_L0AbcSuspendMethod(global::Galrotro.Base.Contracts.L0AbcSuspendMethod v) {
            string s = null;
            switch (v) {
                case global::Galrotro.Base.Contracts.L0AbcSuspendMethod.StepDown: s = @"StepDown"; break;
                case global::Galrotro.Base.Contracts.L0AbcSuspendMethod.Manual: s = @"Manual"; break;
                case global::Galrotro.Base.Contracts.L0AbcSuspendMethod.SpecialManual: s = @"SpecialManual"; break;
                default: throw CreateInvalidEnumValueException(((System.Int64)v).ToString(System.Globalization.CultureInfo.InvariantCulture), @"Galrotro.Base.Contracts.L0AbcSuspendMethod");
            }
            return s;
        }
        
        /// <summary>
        /// Maps a switching mode by name for both mode elements; a value other than Prompt, Manual
        /// or Auto throws.
        /// </summary>
        private string Write46_SwitchingBehaviourMode(global::Galrotro.Data.SwitchingBehaviourMode v) {
            string s = null;
            switch (v) {
                case global::Galrotro.Data.SwitchingBehaviourMode.Prompt: s = @"Prompt"; break;
                case global::Galrotro.Data.SwitchingBehaviourMode.Manual: s = @"Manual"; break;
                case global::Galrotro.Data.SwitchingBehaviourMode.Auto: s = @"Auto"; break;
                default: throw CreateInvalidEnumValueException(((System.Int64)v).ToString(System.Globalization.CultureInfo.InvariantCulture), @"Galrotro.Data.SwitchingBehaviourMode");
            }
            return s;
        }
        
        /// <summary>
        /// Maps L0PreventMode. Its "False" and "True" texts are enum names and keep their capitals;
        /// undefined values throw.
        /// </summary>
        private string Write45_L0PreventMode(global::Galrotro.Base.Contracts.L0PreventMode v) {
            string s = null;
            switch (v) {
                case global::Galrotro.Base.Contracts.L0PreventMode.False: s = @"False"; break;
                case global::Galrotro.Base.Contracts.L0PreventMode.True: s = @"True"; break;
                case global::Galrotro.Base.Contracts.L0PreventMode.Prompt: s = @"Prompt"; break;
                default: throw CreateInvalidEnumValueException(((System.Int64)v).ToString(System.Globalization.CultureInfo.InvariantCulture), @"Galrotro.Base.Contracts.L0PreventMode");
            }
            return s;
        }
        
        /// <summary>
        /// Writes one group of modules as unwrapped Module children. The group has no attributes,
        /// so a null or empty Modules list leaves just an empty element such as National, while a
        /// null ServiceModules object omits the element altogether.
        /// </summary>
        private void Write44_ServiceModules(string n, string ns, global::Galrotro.Platform.OPCO.ServiceModules o, bool isNullable, bool needType) {
            if ((object)o == null) {
                if (isNullable) WriteNullTagLiteral(n, ns);
                return;
            }
            if (!needType) {
                System.Type t = o.GetType();
                if (!(t == typeof(global::Galrotro.Platform.OPCO.ServiceModules))) {
                        throw CreateUnknownTypeException(o);
                }
            }
            WriteStartElement(n, ns, o, false, null);
            if (needType) WriteXsiType(@"ServiceModules", @"");
            {
                global::System.Collections.Generic.List<global::Galrotro.Platform.OPCO.ServiceModule> a = (global::System.Collections.Generic.List<global::Galrotro.Platform.OPCO.ServiceModule>)((global::Galrotro.Platform.OPCO.ServiceModules)o).Modules;
                if (a != null) {
                    for (int ia = 0; ia < ((System.Collections.ICollection)a).Count; ia++) {
                        Write43_ServiceModule(@"Module", @"", ((global::Galrotro.Platform.OPCO.ServiceModule)a[ia]), false, false);
                    }
                }
            }
            WriteEndElement(o);
        }
        
        /// <summary>
        /// Writes a single module as attributes only. Bearer is taken from the ModuleType property,
        /// so the XML name differs from the property name, and it goes through the flags mapper, so
        /// it can hold several names. Index is an unsigned 32-bit value written as plain digits,
        /// such as "3".
        /// </summary>
        private void Write43_ServiceModule(string n, string ns, global::Galrotro.Platform.OPCO.ServiceModule o, bool isNullable, bool needType) {
            if ((object)o == null) {
                if (isNullable) WriteNullTagLiteral(n, ns);
                return;
            }
            if (!needType) {
                System.Type t = o.GetType();
                if (!(t == typeof(global::Galrotro.Platform.OPCO.ServiceModule))) {
                        throw CreateUnknownTypeException(o);
                }
            }
            WriteStartElement(n, ns, o, false, null);
            if (needType) WriteXsiType(@"ServiceModule", @"");
            WriteAttribute(@"Bearer", @"", Write41_RankModuleType(((global::Galrotro.Data.RankModuleType)o.ModuleType)));
            WriteAttribute(@"Visible", @"", Write42_L0ModuleVisibility(((global::Galrotro.Base.Contracts.L0ModuleVisibility)o.Visible)));
            WriteAttribute(@"Enabled", @"", System.Xml.XmlConvert.ToString((System.Boolean)((global::Galrotro.Platform.OPCO.ServiceModule)o).Enabled));
            WriteAttribute(@"Index", @"", System.Xml.XmlConvert.ToString((System.UInt32)((global::Galrotro.Platform.OPCO.ServiceModule)o).Index));
            WriteAttribute(@"Expanded", @"", System.Xml.XmlConvert.ToString((System.Boolean)((global::Galrotro.Platform.OPCO.ServiceModule)o).Expanded));
            WriteEndElement(o);
        }
        
        /// <summary>
        /// Maps module visibility by name with no flags fallback; values other than Inherit,
        /// WhenConnected and Prohibited throw.
        /// </summary>
        private string Write42_L0ModuleVisibility(global::Galrotro.Base.Contracts.L0ModuleVisibility v) {
            string s = null;
            switch (v) {
                case global::Galrotro.Base.Contracts.L0ModuleVisibility.Inherit: s = @"Inherit"; break;
                case global::Galrotro.Base.Contracts.L0ModuleVisibility.WhenConnected: s = @"WhenConnected"; break;
                case global::Galrotro.Base.Contracts.L0ModuleVisibility.Prohibited: s = @"Prohibited"; break;
                default: throw CreateInvalidEnumValueException(((System.Int64)v).ToString(System.Globalization.CultureInfo.InvariantCulture), @"Galrotro.Base.Contracts.L0ModuleVisibility");
            }
            return s;
        }
        
        /// <summary>
        /// Writes the Gui section: the Start and Exit attributes, then children in a fixed order,
        /// with the Ribbon block placed between ToolTipLocation and ForceGuiVisible. Start and Exit
        /// are both validated by their mappers before any child is written.
        /// </summary>
        private void Write40_GuiSettings(string n, string ns, global::Galrotro.Platform.MobileConnectProfile.GuiSettings o, bool isNullable, bool needType) {
            if ((object)o == null) {
                if (isNullable) WriteNullTagLiteral(n, ns);
                return;
            }
            if (!needType) {
                System.Type t = o.GetType();
                if (!(t == typeof(global::Galrotro.Platform.MobileConnectProfile.GuiSettings))) {
                        throw CreateUnknownTypeException(o);
                }
            }
            WriteStartElement(n, ns, o, false, null);
            if (needType) WriteXsiType(@"GuiSettings", @"");
            WriteAttribute(@"Start", @"", Write33_L0QualaliaStartMode(((global::Galrotro.Base.Contracts.L0QualaliaStartMode)o.Start)));
            WriteAttribute(@"Exit", @"", Write34_QualaliaExitMode(((global::Galrotro.Data.QualaliaExitMode)o.Exit)));
            WriteElementStringRaw(@"ShowWelcomeScreen", @"", System.Xml.XmlConvert.ToString((System.Boolean)((global::Galrotro.Platform.MobileConnectProfile.GuiSettings)o).ShowWelcomeScreen));
            // ToolTipLocation is written only when it differs from All, so the All value is
            // represented by the element's absence. Every other value, including combinations,
            // goes through Write35.
            if (((global::Galrotro.Base.Contracts.L0ToolTipLocation)o.ToolTipLocation) != global::Galrotro.Base.Contracts.L0ToolTipLocation.All) {
                WriteElementString(@"ToolTipLocation", @"", Write35_L0ToolTipLocation(((global::Galrotro.Base.Contracts.L0ToolTipLocation)((global::Galrotro.Platform.MobileConnectProfile.GuiSettings)o).ToolTipLocation)));
            }
            Write38_RibbonSettings(@"Ribbon", @"", ((global::Galrotro.Platform.RibbonSettings)o.RibbonSettings), false, false);
            WriteElementStringRaw(@"ForceGuiVisible", @"", System.Xml.XmlConvert.ToString((System.Boolean)((global::Galrotro.Platform.MobileConnectProfile.GuiSettings)o).ForceGuiVisible));
            WriteElementString(@"CurrentAccount", @"", Write1_AccountType(((global::Galrotro.Data.AccountType)o.CurrentAccount)));
            WriteElementStringRaw(@"HomeZone", @"", System.Xml.XmlConvert.ToString((System.Boolean)((global::Galrotro.Platform.MobileConnectProfile.GuiSettings)o).HomeZone));
            // The timestamp uses the Raw variant because FromDateTime output consists only of
            // digits, separators and an optional zone suffix, none of which need escaping.
            WriteElementStringRaw(@"AlertsLastOpenedTimestamp", @"", FromDateTime(((global::System.DateTime)o.AlertsLastOpenedTimestamp)));
            WriteEndElement(o);
        }
        
        /// <summary>
        /// Writes the Ribbon block: the IsMinimized attribute, then one unwrapped RibbonTab child
        /// per tab, in collection order.
        /// </summary>
        private void Write38_RibbonSettings(string n, string ns, global::Galrotro.Platform.RibbonSettings o, bool isNullable, bool needType) {
            if ((object)o == null) {
                if (isNullable) WriteNullTagLiteral(n, ns);
                return;
            }
            if (!needType) {
                System.Type t = o.GetType();
                if (!(t == typeof(global::Galrotro.Platform.RibbonSettings))) {
                        throw CreateUnknownTypeException(o);
                }
            }
            WriteStartElement(n, ns, o, false, null);
            if (needType) WriteXsiType(@"RibbonSettings", @"");
            WriteAttribute(@"IsMinimized", @"", System.Xml.XmlConvert.ToString((System.Boolean)((global::Galrotro.Platform.RibbonSettings)o).IsMinimized));
            {
                // RibbonTabSettingList is a named collection type rather than List<T>. The loop
                // casts it to ICollection for Count and uses its indexer, so it must implement
                // ICollection or the cast throws InvalidCastException at run time.
                global::Galrotro.Platform.RibbonTabSettingList a = (global::Galrotro.Platform.RibbonTabSettingList)((global::Galrotro.Platform.RibbonSettings)o).RibbonTabSettings;
                if (a != null) {
                    for (int ia = 0; ia < ((System.Collections.ICollection)a).Count; ia++) {
                        Write37_RibbonTabSetting(@"RibbonTab", @"", ((global::Galrotro.Platform.RibbonTabSetting)a[ia]), false, false);
                    }
                }
            }
            WriteEndElement(o);
        }
        
        /// <summary>
        /// Writes one tab as Type and Visible attributes. Type throws for values outside the seven
        /// named tab types.
        /// </summary>
        private void Write37_RibbonTabSetting(string n, string ns, global::Galrotro.Platform.RibbonTabSetting o, bool isNullable, bool needType) {
            if ((object)o == null) {
                if (isNullable) WriteNullTagLiteral(n, ns);
                return;
            }
            if (!needType) {
                System.Type t = o.GetType();
                if (!(t == typeof(global::Galrotro.Platform.RibbonTabSetting))) {
                        throw CreateUnknownTypeException(o);
                }
            }
            WriteStartElement(n, ns, o, false, null);
            if (needType) WriteXsiType(@"RibbonTabSetting", @"");
            WriteAttribute(@"Type", @"", Write36_L0RibbonTabType(((global::Galrotro.Base.Contracts.L0RibbonTabType)o.Type)));
            WriteAttribute(@"Visible", @"", System.Xml.XmlConvert.ToString((System.Boolean)((global::Galrotro.Platform.RibbonTabSetting)o).Visible));
            WriteEndElement(o);
        }
        
        /// <summary>
        /// Maps the tab type by name with no flags fallback; undefined values throw.
        /// </summary>
        private string Write36_L0RibbonTabType(global::Galrotro.Base.Contracts.L0RibbonTabType v) {
            string s = null;
            switch (v) {
                case global::Galrotro.Base.Contracts.L0RibbonTabType.None: s = @"None"; break;
                case global::Galrotro.Base.Contracts.L0RibbonTabType.Status: s = @"Status"; break;
                case global::Galrotro.Base.Contracts.L0RibbonTabType.Priorities: s = @"Priorities"; break;
                case global::Galrotro.Base.Contracts.L0RibbonTabType.Usage: s = @"Usage"; break;
                case global::Galrotro.Base.Contracts.L0RibbonTabType.Devices: s = @"Devices"; break;
                case global::Galrotro.Base.Contracts.L0RibbonTabType.Shortcuts: s = @"Shortcuts"; break;
                case global::Galrotro.Base.Contracts.L0RibbonTabType.Custom: s = @"Custom"; break;
                default: throw CreateInvalidEnumValueException(((System.Int64)v).ToString(System.Globalization.CultureInfo.InvariantCulture), @"Galrotro.Base.Contracts.L0RibbonTabType");
            }
            return s;
        }
        
        /// <summary>
        /// Maps the tooltip location flags. The switch covers None, Ribbon and Views; any other
        /// value goes to FromEnum, so Ribbon | Views = 1 + 2 = 3 is written as "Ribbon Views".
        /// Write40 never passes All here, because it skips the element for that value.
        /// </summary>
        private string Write35_L0ToolTipLocation(global::Galrotro.Base.Contracts.L0ToolTipLocation v) {
            string s = null;
            switch (v) {
                case global::Galrotro.Base.Contracts.L0ToolTipLocation.None: s = @"None"; break;
                case global::Galrotro.Base.Contracts.L0ToolTipLocation.Ribbon: s = @"Ribbon"; break;
                case global::Galrotro.Base.Contracts.L0ToolTipLocation.Views: s = @"Views"; break;
                default: s = FromEnum((long)v, new string[] {@"None", @"Ribbon", @"Views"}, new long[] {0, 1, 2}, @"Galrotro.Base.Contracts.L0ToolTipLocation"); break;
            }
            return s;
        }
        
        /// <summary>
        /// Maps the exit mode by name with no flags fallback; undefined values throw.
        /// </summary>
        private string Write34_QualaliaExitMode(global::Galrotro.Data.QualaliaExitMode v) {
            string s = null;
            switch (v) {
                case global::Galrotro.Data.QualaliaExitMode.None: s = @"None"; break;
                case global::Galrotro.Data.QualaliaExitMode.ApplicationExit: s = @"ApplicationExit"; break;
                case global::Galrotro.Data.QualaliaExitMode.WindowsShutdown: s = @"WindowsShutdown"; break;
                case global::Galrotro.Data.QualaliaExitMode.Restart: s = @"Restart"; break;
                case global::Galrotro.Data.QualaliaExitMode.InBackground: s = @"InBackground"; break;
                case global::Galrotro.Data.QualaliaExitMode.DoNotStartNewInstance: s = @"DoNotStartNewInstance"; break;
                case global::Galrotro.Data.QualaliaExitMode.CancelSetupProcess: s = @"CancelSetupProcess"; break;
                default: throw CreateInvalidEnumValueException(((System.Int64)v).ToString(System.Globalization.CultureInfo.InvariantCulture), @"Galrotro.Data.QualaliaExitMode");
            }
            return s;
        }
        
        /// <summary>
        /// Maps the start mode for the Start attribute of Gui. An undefined value throws once the
        /// Gui start tag is already written.
        /// </summary>
        private string Write33_L0QualaliaStartMode(global::Galrotro.Base.Contracts.L0QualaliaStartMode v) {
            string s = null;
            switch (v) {
                // The XML names differ from the member names: StartQualaliaInBackgroundNoUIInteraction
                // is stored as "InBackground" and StartQualaliaInBackgroundRestart as
                // "InBackgroundRestart". A reader must use the stored names.
                case global::Galrotro.Base.Contracts.L0QualaliaStartMode.StartQualaliaInBackgroundNoUIInteraction: s = @"InBackground"; break;
                case global::Galrotro.Base.Contracts.L0QualaliaStartMode.StartQualaliaInBackgroundRestart: s = @"InBackgroundRestart"; break;
                case global::Galrotro.Base.Contracts.L0QualaliaStartMode.ShowGUI: s = @"ShowGUI"; break;
                case global::Galrotro.Base.Contracts.L0QualaliaStartMode.DoNotStart: s = @"DoNotStart"; break;
                default: throw CreateInvalidEnumValueException(((System.Int64)v).ToString(System.Globalization.CultureInfo.InvariantCulture), @"Galrotro.Base.Contracts.L0QualaliaStartMode");
            }
            return s;
        }
        
        /// <summary>
        /// Writes the Notification section as eleven Boolean child elements followed by a property
        /// block. Each flag is written in lowercase whether true or false; only the Properties
        /// child can be missing, when its object is null.
        /// </summary>
        private void Write32_Notifications(string n, string ns, global::Galrotro.Platform.MobileConnectProfile.Notifications o, bool isNullable, bool needType) {
            if ((object)o == null) {
                if (isNullable) WriteNullTagLiteral(n, ns);
                return;
            }
            if (!needType) {
                System.Type t = o.GetType();
                if (!(t == typeof(global::Galrotro.Platform.MobileConnectProfile.Notifications))) {
                        throw CreateUnknownTypeException(o);
                }
            }
            WriteStartElement(n, ns, o, false, null);
            if (needType) WriteXsiType(@"Notifications", @"");
            WriteElementStringRaw(@"AskDisconnectUnnecessary", @"", System.Xml.XmlConvert.ToString((System.Boolean)((global::Galrotro.Platform.MobileConnectProfile.Notifications)o).AskDisconnectUnnecessary));
            WriteElementStringRaw(@"AskBeforeExitingMobileConnection", @"", System.Xml.XmlConvert.ToString((System.Boolean)((global::Galrotro.Platform.MobileConnectProfile.Notifications)o).AskBeforeExitingMobileConnection));
            WriteElementStringRaw(@"AskBeforeConnectRoaming", @"", System.Xml.XmlConvert.ToString((System.Boolean)((global::Galrotro.Platform.MobileConnectProfile.Notifications)o).AskBeforeConnectRoaming));
            WriteElementStringRaw(@"AskBeforeShowingUsageDisclaimer", @"", System.Xml.XmlConvert.ToString((System.Boolean)((global::Galrotro.Platform.MobileConnectProfile.Notifications)o).AskBeforeShowingUsageDisclaimer));
            WriteElementStringRaw(@"ShowHomeZoneNotification", @"", System.Xml.XmlConvert.ToString((System.Boolean)((global::Galrotro.Platform.MobileConnectProfile.Notifications)o).ShowHomeZoneNotification));
            WriteElementStringRaw(@"ShowUltraCardNotification", @"", System.Xml.XmlConvert.ToString((System.Boolean)((global::Galrotro.Platform.MobileConnectProfile.Notifications)o).ShowUltraCardNotification));
            WriteElementStringRaw(@"ShowLandingPageAfterConnect", @"", System.Xml.XmlConvert.ToString((System.Boolean)((global::Galrotro.Platform.MobileConnectProfile.Notifications)o).ShowLandingPageAfterConnect));
            WriteElementStringRaw(@"ShowLandingPageAfterConnectVisible", @"", System.Xml.XmlConvert.ToString((System.Boolean)((global::Galrotro.Platform.MobileConnectProfile.Notifications)o).ShowLandingPageAfterConnectVisible));
            WriteElementStringRaw(@"ShowLandingPageAfterConnectWebpage", @"", System.Xml.XmlConvert.ToString((System.Boolean)((global::Galrotro.Platform.MobileConnectProfile.Notifications)o).ShowLandingPageAfterConnectWebpage));
            WriteElementStringRaw(@"WlanNotPresent", @"", System.Xml.XmlConvert.ToString((System.Boolean)((global::Galrotro.Platform.MobileConnectProfile.Notifications)o).WlanNotPresent));
            WriteElementStringRaw(@"AskBeforeSwitchingAbcBehaviour", @"", System.Xml.XmlConvert.ToString((System.Boolean)((global::Galrotro.Platform.MobileConnectProfile.Notifications)o).AskBeforeSwitchingAbcBehaviour));
            Write24_GenericProperties(@"Properties", @"", ((global::Galrotro.Platform.GenericProperties)o.Properties), false, false);
            WriteEndElement(o);
        }
        
        /// <summary>
        /// Writes the lock section. Write62 names the outer element Locks and its only child is
        /// also named Locks. A profile locking Startup and Updates therefore produces a Locks
        /// element wrapping a Locks element with the text "Startup Updates". L0LockMode.None leaves
        /// the outer Locks empty, because the inner element is skipped.
        /// </summary>
        private void Write31_LockSettings(string n, string ns, global::Galrotro.Platform.MobileConnectProfile.LockSettings o, bool isNullable, bool needType) {
            if ((object)o == null) {
                if (isNullable) WriteNullTagLiteral(n, ns);
                return;
            }
            if (!needType) {
                System.Type t = o.GetType();
                if (!(t == typeof(global::Galrotro.Platform.MobileConnectProfile.LockSettings))) {
                        throw CreateUnknownTypeException(o);
                }
            }
            WriteStartElement(n, ns, o, false, null);
            if (needType) WriteXsiType(@"LockSettings", @"");
            if (((global::Galrotro.Base.Contracts.L0LockMode)o.Locks) != global::Galrotro.Base.Contracts.L0LockMode.None) {
                WriteElementString(@"Locks", @"", Write30_L0LockMode(((global::Galrotro.Base.Contracts.L0LockMode)o.Locks)));
            }
            WriteEndElement(o);
        }
        
        /// <summary>
        /// Maps the lock flags. Single members and All take switch cases. In the table, All's value
        /// of 14333 is exactly the sum of every other non-zero entry (1 + 4 + 8 + ... + 4096 +
        /// 8192), so a full lock set is written as "All" rather than as a list. A mixed value such
        /// as Startup | Updates = 1 + 8 = 9 falls to FromEnum and becomes "Startup Updates". Bits 2
        /// and 2048, absent from the table, make FromEnum throw.
        /// </summary>
        private string Write30_L0LockMode(global::Galrotro.Base.Contracts.L0LockMode v) {
            string s = null;
            switch (v) {
                case global::Galrotro.Base.Contracts.L0LockMode.None: s = @"None"; break;
                case global::Galrotro.Base.Contracts.L0LockMode.Startup: s = @"Startup"; break;
                case global::Galrotro.Base.Contracts.L0LockMode.Notification: s = @"Notification"; break;
                case global::Galrotro.Base.Contracts.L0LockMode.Updates: s = @"Updates"; break;
                case global::Galrotro.Base.Contracts.L0LockMode.Language: s = @"Language"; break;
                case global::Galrotro.Base.Contracts.L0LockMode.ConnectionDisplay: s = @"ConnectionDisplay"; break;
                case global::Galrotro.Base.Contracts.L0LockMode.Usage: s = @"Usage"; break;
                case global::Galrotro.Base.Contracts.L0LockMode.AccountType: s = @"AccountType"; break;
                case global::Galrotro.Base.Contracts.L0LockMode.VPNsettings: s = @"VPNsettings"; break;
                case global::Galrotro.Base.Contracts.L0LockMode.ManageConnections: s = @"ManageConnections"; break;
                case global::Galrotro.Base.Contracts.L0LockMode.ManageDevices: s = @"ManageDevices"; break;
                case global::Galrotro.Base.Contracts.L0LockMode.CustomProgram: s = @"CustomProgram"; break;
                case global::Galrotro.Base.Contracts.L0LockMode.ApplicationConflicts: s = @"ApplicationConflicts"; break;
                case global::Galrotro.Base.Contracts.L0LockMode.All: s = @"All"; break;
                default: s = FromEnum((long)v, new string[] {@"None", @"Startup", @"Notification", @"Updates", @"Language", @"ConnectionDisplay", @"Usage", @"AccountType", @"VPNsettings", @"ManageConnections", @"ManageDevices", @"CustomProgram", @"ApplicationConflicts", @"All"}, new long[] {0, 1, 4, 8, 16, 32, 64, 128, 256, 512, 1024, 4096, 8192, 14333}, @"Galrotro.Base.Contracts.L0LockMode"); break;
            }
            return s;
        }
        
        /// <summary>
        /// Writes UpdateMobileConnect as a DynamicUpdate timestamp and an Update element. Update is
        /// formatted by its own ToString rather than by XmlConvert, so its text is whatever that
        /// type produces.
        /// </summary>
        private void Write29_Updates(string n, string ns, global::Galrotro.Platform.MobileConnectProfile.Updates o, bool isNullable, bool needType) {
            if ((object)o == null) {
                if (isNullable) WriteNullTagLiteral(n, ns);
                return;
            }
            if (!needType) {
                System.Type t = o.GetType();
                if (!(t == typeof(global::Galrotro.Platform.MobileConnectProfile.Updates))) {
                        throw CreateUnknownTypeException(o);
                }
            }
            WriteStartElement(n, ns, o, false, null);
            if (needType) WriteXsiType(@"Updates", @"");
            // DynamicUpdate is a DateTime and so is always written, even when unset.
            WriteElementStringRaw(@"DynamicUpdate", @"", FromDateTime(((global::System.DateTime)o.DynamicUpdate)));
            WriteElementString(@"Update", @"", o.Update.ToString());
            WriteEndElement(o);
        }
        
        /// <summary>
        /// Writes the VPN section: six attributes first, then a long run of child elements. Port is
        /// an unsigned 16-bit value, so it always falls in 0 to 65535; 8080 is written as "8080".
        /// String settings such as Proxy, Script and each VPN name vanish from the output when
        /// null, whereas every Use...VPN flag is always written.
        /// </summary>
        private void Write28_VpnDef(string n, string ns, global::Galrotro.Platform.MobileConnectProfile.VpnDef o, bool isNullable, bool needType) {
            if ((object)o == null) {
                if (isNullable) WriteNullTagLiteral(n, ns);
                return;
            }
            if (!needType) {
                System.Type t = o.GetType();
                if (!(t == typeof(global::Galrotro.Platform.MobileConnectProfile.VpnDef))) {
                        throw CreateUnknownTypeException(o);
                }
            }
            WriteStartElement(n, ns, o, false, null);
            if (needType) WriteXsiType(@"VpnDef", @"");
            WriteAttribute(@"ManualProxy", @"", System.Xml.XmlConvert.ToString((System.Boolean)((global::Galrotro.Platform.MobileConnectProfile.VpnDef)o).ManualProxy));
            WriteAttribute(@"Proxy", @"", ((global::System.String)o.Proxy));
            WriteAttribute(@"Port", @"", System.Xml.XmlConvert.ToString((System.UInt16)((global::Galrotro.Platform.MobileConnectProfile.VpnDef)o).Port));
            WriteAttribute(@"Bypass", @"", System.Xml.XmlConvert.ToString((System.Boolean)((global::Galrotro.Platform.MobileConnectProfile.VpnDef)o).Bypass));
            WriteAttribute(@"Script", @"", ((global::System.String)o.Script));
            WriteAttribute(@"NoProxyWhenNoVPN", @"", System.Xml.XmlConvert.ToString((System.Boolean)((global::Galrotro.Platform.MobileConnectProfile.VpnDef)o).NoProxyWhenNoVPN));
            WriteElementString(@"Location", @"", ((global::System.String)o.Location));
            WriteElementString(@"VpnParam", @"", ((global::System.String)o.VpnParam));
            WriteElementString(@"CiscoExec", @"", ((global::System.String)o.CiscoExec));
            WriteElementString(@"CheckpointExec", @"", ((global::System.String)o.CheckpointExec));
            WriteElementStringRaw(@"UseMsVPN", @"", System.Xml.XmlConvert.ToString((System.Boolean)((global::Galrotro.Platform.MobileConnectProfile.VpnDef)o).UseMsVPN));
            WriteElementStringRaw(@"UseCiscoVPN", @"", System.Xml.XmlConvert.ToString((System.Boolean)((global::Galrotro.Platform.MobileConnectProfile.VpnDef)o).UseCiscoVPN));
            WriteElementStringRaw(@"UseCiscoAnyConnectVPN", @"", System.Xml.XmlConvert.ToString((System.Boolean)((global::Galrotro.Platform.MobileConnectProfile.VpnDef)o).UseCiscoAnyConnectVPN));
            WriteElementStringRaw(@"UseF5NetworksVPN", @"", System.Xml.XmlConvert.ToString((System.Boolean)((global::Galrotro.Platform.MobileConnectProfile.VpnDef)o).UseF5NetworksVPN));
            WriteElementStringRaw(@"UseNcpVPN", @"", System.Xml.XmlConvert.ToString((System.Boolean)((global::Galrotro.Platform.MobileConnectProfile.VpnDef)o).UseNcpVPN));
            WriteElementStringRaw(@"UseNortelVPN", @"", System.Xml.XmlConvert.ToString((System.Boolean)((global::Galrotro.Platform.MobileConnectProfile.VpnDef)o).UseNortelVPN));
            WriteElementStringRaw(@"UseSonicWallAventailVPN", @"", System.Xml.XmlConvert.ToString((System.Boolean)((global::Galrotro.Platform.MobileConnectProfile.VpnDef)o).UseSonicWallAventailVPN));
            WriteElementStringRaw(@"UseOtherVPN", @"", System.Xml.XmlConvert.ToString((System.Boolean)((global::Galrotro.Platform.MobileConnectProfile.VpnDef)o).UseOtherVPN));
            WriteElementStringRaw(@"UseCheckpointVPN", @"", System.Xml.XmlConvert.ToString((System.Boolean)((global::Galrotro.Platform.MobileConnectProfile.VpnDef)o).UseCheckpointVPN));
            WriteElementStringRaw(@"UseFortinetVPN", @"", System.Xml.XmlConvert.ToString((System.Boolean)((global::Galrotro.Platform.MobileConnectProfile.VpnDef)o).UseFortinetVPN));
            WriteElementString(@"MsVpnName", @"", ((global::System.String)o.MsVpnName));
            WriteElementString(@"CheckpointVpnName", @"", ((global::System.String)o.CheckpointVpnName));
            WriteElementString(@"FortinetVpnName", @"", ((global::System.String)o.FortinetVpnName));
            WriteElementString(@"CiscoAnyConnectVpnName", @"", ((global::System.String)o.CiscoAnyConnectVpnName));
            WriteElementString(@"F5NetworksVpnName", @"", ((global::System.String)o.F5NetworksVpnName));
            WriteElementString(@"NcpVpnName", @"", ((global::System.String)o.NcpVpnName));
            WriteElementString(@"NortelVpnName", @"", ((global::System.String)o.NortelVpnName));
            WriteElementString(@"SonicWallAventailVpnName", @"", ((global::System.String)o.SonicWallAventailVpnName));
            WriteElementStringRaw(@"VpnAutoDisconnect", @"", System.Xml.XmlConvert.ToString((System.Boolean)((global::Galrotro.Platform.MobileConnectProfile.VpnDef)o).VpnAutoDisconnect));
            WriteElementStringRaw(@"VpnShortcut", @"", System.Xml.XmlConvert.ToString((System.Boolean)((global::Galrotro.Platform.MobileConnectProfile.VpnDef)o).VpnShortcut));
            WriteEndElement(o);
        }
        
        /// <summary>
        /// Writes UserButtons: one unwrapped QualaliaProgram child per list entry, in list order,
        /// with null entries dropped.
        /// </summary>
        private void Write27_QualaliaPrograms(string n, string ns, global::Galrotro.Platform.QualaliaPrograms o, bool isNullable, bool needType) {
            if ((object)o == null) {
                if (isNullable) WriteNullTagLiteral(n, ns);
                return;
            }
            if (!needType) {
                System.Type t = o.GetType();
                if (!(t == typeof(global::Galrotro.Platform.QualaliaPrograms))) {
                        throw CreateUnknownTypeException(o);
                }
            }
            WriteStartElement(n, ns, o, false, null);
            if (needType) WriteXsiType(@"QualaliaPrograms", @"");
            // Version is written as an attribute before the QualaliaProgram children.
            WriteAttribute(@"Version", @"", System.Xml.XmlConvert.ToString((System.Int32)((global::Galrotro.Platform.QualaliaPrograms)o).Version));
            {
                global::System.Collections.Generic.List<global::Galrotro.Platform.QualaliaProgram> a = (global::System.Collections.Generic.List<global::Galrotro.Platform.QualaliaProgram>)((global::Galrotro.Platform.QualaliaPrograms)o).ProgramList;
                if (a != null) {
                    for (int ia = 0; ia < ((System.Collections.ICollection)a).Count; ia++) {
                        Write26_QualaliaProgram(@"QualaliaProgram", @"", ((global::Galrotro.Platform.QualaliaProgram)a[ia]), false, false);
                    }
                }
            }
            WriteEndElement(o);
        }
        
        private void Write26_QualaliaProgram(string n, string ns, global::Galrotro.Platform.QualaliaProgram o, bool isNullable, bool needType) {
            if ((object)o == null) {
                if (isNullable) WriteNullTagLiteral(n, ns);
                return;
            }
            if (!needType) {
                System.Type t = o.GetType();
                if (!(t == typeof(global::Galrotro.Platform.QualaliaProgram))) {
                        throw CreateUnknownTypeException(o);
                }
            }
            WriteStartElement(n, ns, o, false, null);
            if (needType) WriteXsiType(@"QualaliaProgram", @"");
            WriteAttribute(@"Name", @"", ((global::System.String)o.Name));
            WriteAttribute(@"Reminder", @"", ((global::System.String)((global::Galrotro.Platform.QualaliaProgram)o).ConnectivityReminderString));
            WriteAttribute(@"Mode", @"", ((global::System.String)((global::Galrotro.Platform.QualaliaProgram)o).ModeString));
            WriteAttribute(@"Type", @"", ((global::System.String)((global::Galrotro.Platform.QualaliaProgram)o).ProgramTypeString));
            WriteAttribute(@"Minimize", @"", System.Xml.XmlConvert.ToString((System.Boolean)((global::Galrotro.Platform.QualaliaProgram)o).Minimize));
            WriteAttribute(@"I", @"", System.Xml.XmlConvert.ToString((System.UInt32)((global::Galrotro.Platform.QualaliaProgram)o).Index));
            // CreateIn is left out when it equals None. Other values go through Write25, where
            // combined destinations become a space-separated list.
            if (((global::Galrotro.Base.Contracts.L0Destination)o.CreateIn) != global::Galrotro.Base.Contracts.L0Destination.None) {
                WriteAttribute(@"CreateIn", @"", Write25_L0Destination(((global::Galrotro.Base.Contracts.L0Destination)((global::Galrotro.Platform.QualaliaProgram)o).CreateIn)));
            }
            WriteElementString(@"Path", @"", ((global::System.String)o.Path));
            WriteElementString(@"Param", @"", ((global::System.String)o.Param));
            // Text is written only when QualaliaProgram.ShouldSerializeText returns true. Whether the
            // element appears depends on that member, not on whether Text is null.
            if (((global::Galrotro.Platform.QualaliaProgram)o).ShouldSerializeText()) {
                WriteElementString(@"Text", @"", ((global::System.String)o.Text));
            }
            WriteElementString(@"Tooltip", @"", ((global::System.String)o.Tooltip));
            WriteElementString(@"Image", @"", ((global::System.String)o.Image));
            // Nested blocks follow the text elements in the order Locs, Plugin, NotExist, each
            // omitted when null.
            Write20_Localisations(@"Locs", @"", ((global::Galrotro.Platform.Localisations)o.Locs), false, false);
            Write22_QualaliaPlugin(@"Plugin", @"", ((global::Galrotro.Platform.QualaliaPlugin)o.Plugin), false, false);
            Write24_GenericProperties(@"NotExist", @"", ((global::Galrotro.Platform.GenericProperties)o.NotExist), false, false);
            WriteEndElement(o);
        }
        
        /// <summary>
        /// Writes a plugin as five attributes followed by Path and Param elements. ActivateIn comes
        /// from a string property, so unlike StartMode it is not validated here; StartMode throws
        /// for any value outside Write21's cases.
        /// </summary>
        private void Write22_QualaliaPlugin(string n, string ns, global::Galrotro.Platform.QualaliaPlugin o, bool isNullable, bool needType) {
            if ((object)o == null) {
                if (isNullable) WriteNullTagLiteral(n, ns);
                return;
            }
            if (!needType) {
                System.Type t = o.GetType();
                if (!(t == typeof(global::Galrotro.Platform.QualaliaPlugin))) {
                        throw CreateUnknownTypeException(o);
                }
            }
            WriteStartElement(n, ns, o, false, null);
            if (needType) WriteXsiType(@"QualaliaPlugin", @"");
            WriteAttribute(@"Name", @"", ((global::System.String)o.Name));
            WriteAttribute(@"StartMode", @"", Write21_L0StartPlugin(((global::Galrotro.Base.Contracts.L0StartPlugin)o.StartMode)));
            WriteAttribute(@"UI", @"", System.Xml.XmlConvert.ToString((System.Boolean)((global::Galrotro.Platform.QualaliaPlugin)o).HasUI));
            WriteAttribute(@"ActivateIn", @"", ((global::System.String)((global::Galrotro.Platform.QualaliaPlugin)o).ActivateInString));
            WriteAttribute(@"EventID", @"", ((global::System.String)o.EventID));
            WriteElementString(@"Path", @"", ((global::System.String)o.Path));
            WriteElementString(@"Param", @"", ((global::System.String)o.Param));
            WriteEndElement(o);
        }
        
        /// <summary>
        /// Maps the plugin start trigger by name. It is handled as a single-choice enum with no
        /// flags fallback, so a value that is not exactly one member, including a combination of
        /// two, throws.
        /// </summary>
        private string Write21_L0StartPlugin(global::Galrotro.Base.Contracts.L0StartPlugin v) {
            string s = null;
            switch (v) {
                case global::Galrotro.Base.Contracts.L0StartPlugin.Never: s = @"Never"; break;
                case global::Galrotro.Base.Contracts.L0StartPlugin.OnStart: s = @"OnStart"; break;
                case global::Galrotro.Base.Contracts.L0StartPlugin.OnExit: s = @"OnExit"; break;
                case global::Galrotro.Base.Contracts.L0StartPlugin.ShowModalDialog: s = @"ShowModalDialog"; break;
                case global::Galrotro.Base.Contracts.L0StartPlugin.OnAccountChanged: s = @"OnAccountChanged"; break;
                case global::Galrotro.Base.Contracts.L0StartPlugin.BeforeConnect: s = @"BeforeConnect"; break;
                case global::Galrotro.Base.Contracts.L0StartPlugin.OnConnected: s = @"OnConnected"; break;
                case global::Galrotro.Base.Contracts.L0StartPlugin.OnConnectFailed: s = @"OnConnectFailed"; break;
                case global::Galrotro.Base.Contracts.L0StartPlugin.BeforeDisconnect: s = @"BeforeDisconnect"; break;
                case global::Galrotro.Base.Contracts.L0StartPlugin.OnDisconnected: s = @"OnDisconnected"; break;
                case global::Galrotro.Base.Contracts.L0StartPlugin.OnMisaliaError: s = @"OnMisaliaError"; break;
                case global::Galrotro.Base.Contracts.L0StartPlugin.OnOpcoChanged: s = @"OnOpcoChanged"; break;
                case global::Galrotro.Base.Contracts.L0StartPlugin.OnNetworkAttach: s = @"OnNetworkAttach"; break;
                case global::Galrotro.Base.Contracts.L0StartPlugin.OnCurrentDevice: s = @"OnCurrentDevice"; break;
                case global::Galrotro.Base.Contracts.L0StartPlugin.OnDeviceDetected: s = @"OnDeviceDetected"; break;
                case global::Galrotro.Base.Contracts.L0StartPlugin.OnLacChanged: s = @"OnLacChanged"; break;
                case global::Galrotro.Base.Contracts.L0StartPlugin.OnCellChanged: s = @"OnCellChanged"; break;
                case global::Galrotro.Base.Contracts.L0StartPlugin.OnRncChanged: s = @"OnRncChanged"; break;
                case global::Galrotro.Base.Contracts.L0StartPlugin.OnGpsChanged: s = @"OnGpsChanged"; break;
                case global::Galrotro.Base.Contracts.L0StartPlugin.OnAbcSwitchingMode: s = @"OnAbcSwitchingMode"; break;
                case global::Galrotro.Base.Contracts.L0StartPlugin.OnRegistryChanged: s = @"OnRegistryChanged"; break;
                case global::Galrotro.Base.Contracts.L0StartPlugin.OnSmsReceived: s = @"OnSmsReceived"; break;
                case global::Galrotro.Base.Contracts.L0StartPlugin.OnUssdReceived: s = @"OnUssdReceived"; break;
                case global::Galrotro.Base.Contracts.L0StartPlugin.OnInitialized: s = @"OnInitialized"; break;
                case global::Galrotro.Base.Contracts.L0StartPlugin.InternetConnected: s = @"InternetConnected"; break;
                case global::Galrotro.Base.Contracts.L0StartPlugin.InternetDisconnected: s = @"InternetDisconnected"; break;
                default: throw CreateInvalidEnumValueException(((System.Int64)v).ToString(System.Globalization.CultureInfo.InvariantCulture), @"Galrotro.Base.Contracts.L0StartPlugin");
            }
            return s;
        }
        
        /// <summary>
        /// Writes the Locs block as unwrapped Loc children. A null or empty list leaves an empty
        /// Locs element.
        /// </summary>
        private void Write20_Localisations(string n, string ns, global::Galrotro.Platform.Localisations o, bool isNullable, bool needType) {
            if ((object)o == null) {
                if (isNullable) WriteNullTagLiteral(n, ns);
                return;
            }
            if (!needType) {
                System.Type t = o.GetType();
                if (!(t == typeof(global::Galrotro.Platform.Localisations))) {
                        throw CreateUnknownTypeException(o);
                }
            }
            WriteStartElement(n, ns, o, false, null);
            if (needType) WriteXsiType(@"Localisations", @"");
            {
                global::System.Collections.Generic.List<global::Galrotro.Platform.Localisation> a = (global::System.Collections.Generic.List<global::Galrotro.Platform.Localisation>)((global::Galrotro.Platform.Localisations)o).LocList;
                if (a != null) {
                    for (int ia = 0; ia < ((System.Collections.ICollection)a).Count; ia++) {
                        Write19_Localisation(@"Loc", @"", ((global::Galrotro.Platform.Localisation)a[ia]), false, false);
                    }
                }
            }
            WriteEndElement(o);
        }
        
        /// <summary>
        /// Writes one localised text as Lang, Id and Text attributes; the Lang name is shorter than
        /// the Language property it reads. Each null value drops only its own attribute.
        /// </summary>
        private void Write19_Localisation(string n, string ns, global::Galrotro.Platform.Localisation o, bool isNullable, bool needType) {
            if ((object)o == null) {
                if (isNullable) WriteNullTagLiteral(n, ns);
                return;
            }
            if (!needType) {
                System.Type t = o.GetType();
                if (!(t == typeof(global::Galrotro.Platform.Localisation))) {
                        throw CreateUnknownTypeException(o);
                }
            }
            WriteStartElement(n, ns, o, false, null);
            if (needType) WriteXsiType(@"Localisation", @"");
            WriteAttribute(@"Lang", @"", ((global::System.String)o.Language));
            WriteAttribute(@"Id", @"", ((global::System.String)o.Id));
            WriteAttribute(@"Text", @"", ((global::System.String)o.Text));
            WriteEndElement(o);
        }
        
        /// <summary>
        /// Maps the CreateIn destination flags. Single members take their switch case; other values
        /// use FromEnum. In the table, None carries the bit value 1, not 0, so a combined value
        /// that includes that bit lists "None" among the names. For CustomRibbonTabGroup1 |
        /// CustomViewGroup4 = 256 + 16777216 = 16777472, the text is "CustomRibbonTabGroup1
        /// CustomViewGroup4".
        /// </summary>
        private string Write25_L0Destination(global::Galrotro.Base.Contracts.L0Destination v) {
            string s = null;
            switch (v) {
                case global::Galrotro.Base.Contracts.L0Destination.None: s = @"None"; break;
                case global::Galrotro.Base.Contracts.L0Destination.InformationMenu: s = @"InformationMenu"; break;
                case global::Galrotro.Base.Contracts.L0Destination.MyAccountMenu: s = @"MyAccountMenu"; break;
                case global::Galrotro.Base.Contracts.L0Destination.ApplicationButtonMenu: s = @"ApplicationButtonMenu"; break;
                case global::Galrotro.Base.Contracts.L0Destination.ShortcutBar: s = @"ShortcutBar"; break;
                case global::Galrotro.Base.Contracts.L0Destination.CustomRibbonTabGroup1: s = @"CustomRibbonTabGroup1"; break;
                case global::Galrotro.Base.Contracts.L0Destination.CustomRibbonTabGroup2: s = @"CustomRibbonTabGroup2"; break;
                case global::Galrotro.Base.Contracts.L0Destination.CustomRibbonTabGroup3: s = @"CustomRibbonTabGroup3"; break;
                case global::Galrotro.Base.Contracts.L0Destination.CustomRibbonTabGroup4: s = @"CustomRibbonTabGroup4"; break;
                case global::Galrotro.Base.Contracts.L0Destination.Desktop: s = @"Desktop"; break;
                case global::Galrotro.Base.Contracts.L0Destination.AllProgramsMenu: s = @"AllProgramsMenu"; break;
                case global::Galrotro.Base.Contracts.L0Destination.Favorites: s = @"Favorites"; break;
                case global::Galrotro.Base.Contracts.L0Destination.CustomView: s = @"CustomView"; break;
                case global::Galrotro.Base.Contracts.L0Destination.CustomViewGroup1: s = @"CustomViewGroup1"; break;
                case global::Galrotro.Base.Contracts.L0Destination.CustomViewGroup2: s = @"CustomViewGroup2"; break;
                case global::Galrotro.Base.Contracts.L0Destination.CustomViewGroup3: s = @"CustomViewGroup3"; break;
                case global::Galrotro.Base.Contracts.L0Destination.CustomViewGroup4: s = @"CustomViewGroup4"; break;
                case global::Galrotro.Base.Contracts.L0Destination.ShortcutView: s = @"ShortcutView"; break;
                case global::Galrotro.Base.Contracts.L0Destination.QuickStartShortcut: s = @"QuickStartShortcut"; break;
                case global::Galrotro.Base.Contracts.L0Destination.Systray: s = @"Systray"; break;
                case global::Galrotro.Base.Contracts.L0Destination.Jumplist: s = @"Jumplist"; break;
                case global::Galrotro.Base.Contracts.L0Destination.Everywhere: s = @"Everywhere"; break;
                // The names are not in ascending bit order: CustomViewGroup4 is 16777216 but is listed
                // between CustomViewGroup3 and ShortcutView. This array and the long array
                // must stay index-aligned. A combined value such as InformationMenu | Desktop = 2
                // + 4096 = 4098 is written as "InformationMenu Desktop".
                default: s = FromEnum((long)v, new string[] {@"None", @"InformationMenu", @"MyAccountMenu", @"ApplicationButtonMenu", @"ShortcutBar", @"CustomRibbonTabGroup1", @"CustomRibbonTabGroup2", @"CustomRibbonTabGroup3", @"CustomRibbonTabGroup4", @"Desktop", @"AllProgramsMenu", @"Favorites", @"CustomView", @"CustomViewGroup1", @"CustomViewGroup2", @"CustomViewGroup3", @"CustomViewGroup4", @"ShortcutView", @"QuickStartShortcut", @"Systray", @"Jumplist", @"Everywhere"}, new long[] {1, 2, 4, 8, 16, 256, 512, 1024, 2048, 4096, 8192, 16384, 32768, 65536, 131072, 262144, 16777216, 524288, 1048576, 2097152, 4194304, 8388608}, @"Galrotro.Base.Contracts.L0Destination"); break;
            }
            return s;
        }
        
        /// <summary>
        /// Writes BuildVersionInfo as a CreationDate timestamp and a VersionInfo string. The
        /// timestamp is always present; the string appears only when it is not null.
        /// </summary>
        private void Write18_BuildVersion(string n, string ns, global::Galrotro.Platform.BuildVersion o, bool isNullable, bool needType) {
            if ((object)o == null) {
                if (isNullable) WriteNullTagLiteral(n, ns);
                return;
            }
            if (!needType) {
                System.Type t = o.GetType();
                if (!(t == typeof(global::Galrotro.Platform.BuildVersion))) {
                        throw CreateUnknownTypeException(o);
                }
            }
            WriteStartElement(n, ns, o, false, null);
            if (needType) WriteXsiType(@"BuildVersion", @"");
            WriteElementStringRaw(@"CreationDate", @"", FromDateTime(((global::System.DateTime)o.CreationDate)));
            WriteElementString(@"VersionInfo", @"", ((global::System.String)o.VersionInfo));
            WriteEndElement(o);
        }
        
        /// <summary>
        /// Writes WLANs as one unwrapped WlanDevice child per device, in list order, with null
        /// devices dropped.
        /// </summary>
        private void Write17_WlanDevices(string n, string ns, global::Galrotro.Platform.WlanDevices o, bool isNullable, bool needType) {
            if ((object)o == null) {
                if (isNullable) WriteNullTagLiteral(n, ns);
                return;
            }
            if (!needType) {
                System.Type t = o.GetType();
                if (!(t == typeof(global::Galrotro.Platform.WlanDevices))) {
                        throw CreateUnknownTypeException(o);
                }
            }
            WriteStartElement(n, ns, o, false, null);
            if (needType) WriteXsiType(@"WlanDevices", @"");
            {
                global::System.Collections.Generic.List<global::Galrotro.Platform.WlanDevice> a = (global::System.Collections.Generic.List<global::Galrotro.Platform.WlanDevice>)((global::Galrotro.Platform.WlanDevices)o).WlanDeviceList;
                if (a != null) {
                    for (int ia = 0; ia < ((System.Collections.ICollection)a).Count; ia++) {
                        Write16_WlanDevice(@"WlanDevice", @"", ((global::Galrotro.Platform.WlanDevice)a[ia]), false, false);
                    }
                }
            }
            WriteEndElement(o);
        }
        
        /// <summary>
        /// Writes one WLAN device. Unlike the other lists in this class, its two profile lists sit
        /// inside wrapper elements, and their entries are written with isNullable true. With
        /// PreferredProfiles = [p, null] and OtherProfiles = [], the PreferredProfiles wrapper
        /// holds a WlanProfile for p and a WlanProfile with xsi:nil="true", and an empty
        /// OtherProfiles element follows. A null list produces no wrapper at all.
        /// </summary>
        private void Write16_WlanDevice(string n, string ns, global::Galrotro.Platform.WlanDevice o, bool isNullable, bool needType) {
            if ((object)o == null) {
                if (isNullable) WriteNullTagLiteral(n, ns);
                return;
            }
            if (!needType) {
                System.Type t = o.GetType();
                if (!(t == typeof(global::Galrotro.Platform.WlanDevice))) {
                        throw CreateUnknownTypeException(o);
                }
            }
            WriteStartElement(n, ns, o, false, null);
            if (needType) WriteXsiType(@"WlanDevice", @"");
            // Id comes from the string property IdString, so its format is whatever that property
            // returns.
            WriteAttribute(@"Id", @"", ((global::System.String)((global::Galrotro.Platform.WlanDevice)o).IdString));
            WriteAttribute(@"Name", @"", ((global::System.String)o.Name));
            {
                global::System.Collections.Generic.List<global::Galrotro.Platform.WlanProfile> a = (global::System.Collections.Generic.List<global::Galrotro.Platform.WlanProfile>)((global::Galrotro.Platform.WlanDevice)o).PreferredProfiles;
                if (a != null) {
                    // The wrapper is opened without an object, so nothing is added to the in-use
                    // table, and it is closed by the parameterless WriteEndElement below. The two
                    // calls must stay paired, or later elements would nest inside the wrapper.
                    WriteStartElement(@"PreferredProfiles", @"", null, false);
                    for (int ia = 0; ia < ((System.Collections.ICollection)a).Count; ia++) {
                        Write15_WlanProfile(@"WlanProfile", @"", ((global::Galrotro.Platform.WlanProfile)a[ia]), true, false);
                    }
                    WriteEndElement();
                }
            }
            {
                global::System.Collections.Generic.List<global::Galrotro.Platform.WlanProfile> a1 = (global::System.Collections.Generic.List<global::Galrotro.Platform.WlanProfile>)((global::Galrotro.Platform.WlanDevice)o).OtherProfiles;
                if (a1 != null) {
                    WriteStartElement(@"OtherProfiles", @"", null, false);
                    for (int ia1 = 0; ia1 < ((System.Collections.ICollection)a1).Count; ia1++) {
                        Write15_WlanProfile(@"WlanProfile", @"", ((global::Galrotro.Platform.WlanProfile)a1[ia1]), true, false);
                    }
                    WriteEndElement();
                }
            }
            WriteEndElement(o);
        }
        
        /// <summary>
        /// Writes one WLAN profile as Name, SSID and AutoVPN attributes. AutoVPN is taken from the
        /// string property AutoVpnString, so no enum check happens here.
        /// </summary>
        private void Write15_WlanProfile(string n, string ns, global::Galrotro.Platform.WlanProfile o, bool isNullable, bool needType) {
            if ((object)o == null) {
                if (isNullable) WriteNullTagLiteral(n, ns);
                return;
            }
            if (!needType) {
                System.Type t = o.GetType();
                if (!(t == typeof(global::Galrotro.Platform.WlanProfile))) {
                        throw CreateUnknownTypeException(o);
                }
            }
            WriteStartElement(n, ns, o, false, null);
            if (needType) WriteXsiType(@"WlanProfile", @"");
            WriteAttribute(@"Name", @"", ((global::System.String)o.Name));
            WriteAttribute(@"SSID", @"", ((global::System.String)((global::Galrotro.Platform.WlanProfile)o).Ssid));
            WriteAttribute(@"AutoVPN", @"", ((global::System.String)((global::Galrotro.Platform.WlanProfile)o).AutoVpnString));
            WriteEndElement(o);
        }
        
        /// <summary>
        /// Writes Sims as an IMSI attribute on the container, then one unwrapped Sim child per
        /// card.
        /// </summary>
        private void Write14_SimCards(string n, string ns, global::Galrotro.Data.SimCards o, bool isNullable, bool needType) {
            if ((object)o == null) {
                if (isNullable) WriteNullTagLiteral(n, ns);
                return;
            }
            if (!needType) {
                System.Type t = o.GetType();
                if (!(t == typeof(global::Galrotro.Data.SimCards))) {
                        throw CreateUnknownTypeException(o);
                }
            }
            WriteStartElement(n, ns, o, false, null);
            if (needType) WriteXsiType(@"SimCards", @"");
            WriteAttribute(@"IMSI", @"", ((global::System.String)o.IMSI));
            {
                global::System.Collections.Generic.List<global::Galrotro.Data.SimCard> a = (global::System.Collections.Generic.List<global::Galrotro.Data.SimCard>)((global::Galrotro.Data.SimCards)o).SimList;
                if (a != null) {
                    for (int ia = 0; ia < ((System.Collections.ICollection)a).Count; ia++) {
                        Write13_SimCard(@"Sim", @"", ((global::Galrotro.Data.SimCard)a[ia]), false, false);
                    }
                }
            }
            WriteEndElement(o);
        }
        
        /// <summary>
        /// Writes one SIM card as five string attributes, each omitted on its own when null. A card
        /// with no OwnNumber has no OwnNumber attribute rather than an empty one.
        /// </summary>
        private void Write13_SimCard(string n, string ns, global::Galrotro.Data.SimCard o, bool isNullable, bool needType) {
            if ((object)o == null) {
                if (isNullable) WriteNullTagLiteral(n, ns);
                return;
            }
            if (!needType) {
                System.Type t = o.GetType();
                if (!(t == typeof(global::Galrotro.Data.SimCard))) {
                        throw CreateUnknownTypeException(o);
                }
            }
            WriteStartElement(n, ns, o, false, null);
            if (needType) WriteXsiType(@"SimCard", @"");
            WriteAttribute(@"IccId", @"", ((global::System.String)o.IccId));
            WriteAttribute(@"MarketSegment", @"", ((global::System.String)o.MarketSegment));
            WriteAttribute(@"HomeOpId", @"", ((global::System.String)o.HomeOpId));
            WriteAttribute(@"IMSI", @"", ((global::System.String)o.IMSI));
            WriteAttribute(@"OwnNumber", @"", ((global::System.String)o.OwnNumber));
            WriteEndElement(o);
        }
        
        /// <summary>
        /// Writes Wans as one unwrapped Wan child per device, with null entries dropped.
        /// </summary>
        private void Write12_WanDevices(string n, string ns, global::Galrotro.Data.WanDevices o, bool isNullable, bool needType) {
            if ((object)o == null) {
                if (isNullable) WriteNullTagLiteral(n, ns);
                return;
            }
            if (!needType) {
                System.Type t = o.GetType();
                if (!(t == typeof(global::Galrotro.Data.WanDevices))) {
                        throw CreateUnknownTypeException(o);
                }
            }
            WriteStartElement(n, ns, o, false, null);
            if (needType) WriteXsiType(@"WanDevices", @"");
            {
                global::System.Collections.Generic.List<global::Galrotro.Data.WanDevice> a = (global::System.Collections.Generic.List<global::Galrotro.Data.WanDevice>)((global::Galrotro.Data.WanDevices)o).WanDeviceList;
                if (a != null) {
                    for (int ia = 0; ia < ((System.Collections.ICollection)a).Count; ia++) {
                        Write11_WanDevice(@"Wan", @"", ((global::Galrotro.Data.WanDevice)a[ia]), false, false);
                    }
                }
            }
            WriteEndElement(o);
        }
        
        /// <summary>
        /// Writes one WAN device: an Id attribute, which XmlConvert formats as the hyphenated
        /// 8-4-4-4-12 Guid text without braces, then child elements. Connectivity,
        /// PreferredConnection, SuppConnPrefs and Type are enums written through mappers, with
        /// PreferredConnection and SuppConnPrefs sharing Write9. Boolean flags use the Raw writer,
        /// and string fields such as FirmwareVersion disappear when null.
        /// </summary>
        private void Write11_WanDevice(string n, string ns, global::Galrotro.Data.WanDevice o, bool isNullable, bool needType) {
            if ((object)o == null) {
                if (isNullable) WriteNullTagLiteral(n, ns);
                return;
            }
            if (!needType) {
                System.Type t = o.GetType();
                if (!(t == typeof(global::Galrotro.Data.WanDevice))) {
                        throw CreateUnknownTypeException(o);
                }
            }
            WriteStartElement(n, ns, o, false, null);
            if (needType) WriteXsiType(@"WanDevice", @"");
            // Id is written as an attribute before the device's child elements.
            WriteAttribute(@"Id", @"", System.Xml.XmlConvert.ToString((System.Guid)((global::Galrotro.Data.WanDevice)o).Id));
            WriteElementString(@"Connectivity", @"", Write8_ConnectivityType(((global::Galrotro.Data.ConnectivityType)o.Connectivity)));
            WriteElementStringRaw(@"DisableOnExit", @"", System.Xml.XmlConvert.ToString((System.Boolean)((global::Galrotro.Data.WanDevice)o).DisableOnExit));
            WriteElementString(@"DriverVersion", @"", ((global::System.String)o.DriverVersion));
            WriteElementStringRaw(@"EnableOnStart", @"", System.Xml.XmlConvert.ToString((System.Boolean)((global::Galrotro.Data.WanDevice)o).EnableOnStart));
            WriteElementString(@"FirmwareVersion", @"", ((global::System.String)o.FirmwareVersion));
            WriteElementString(@"HardwareID", @"", ((global::System.String)o.HardwareID));
            WriteElementString(@"IMEI", @"", ((global::System.String)o.IMEI));
            WriteElementStringRaw(@"KeepDisabled", @"", System.Xml.XmlConvert.ToString((System.Boolean)((global::Galrotro.Data.WanDevice)o).KeepDisabled));
            WriteElementString(@"Manufacturer", @"", ((global::System.String)o.Manufacturer));
            WriteElementString(@"Model", @"", ((global::System.String)o.Model));
            WriteElementString(@"Name", @"", ((global::System.String)o.Name));
            WriteElementString(@"PinCode", @"", ((global::System.String)o.PinCode));
            // PreferredConnection is a flags enum, so a combination such as GPRSonly | G3only = 2
            // + 4 = 6 is written by FromEnum as "GPRSonly G3only".
            WriteElementString(@"PreferredConnection", @"", Write9_PreferredWanConnection(((global::Galrotro.Data.PreferredWanConnection)o.PreferredConnection)));
            WriteElementStringRaw(@"SavePin", @"", System.Xml.XmlConvert.ToString((System.Boolean)((global::Galrotro.Data.WanDevice)o).SavePin));
            WriteElementString(@"SuppConnPrefs", @"", Write9_PreferredWanConnection(((global::Galrotro.Data.PreferredWanConnection)o.SuppConnPrefs)));
            WriteElementString(@"Type", @"", Write10_DeviceType(((global::Galrotro.Data.DeviceType)o.Type)));
            WriteEndElement(o);
        }
        
        /// <summary>
        /// Maps the device type by name with no flags fallback; undefined values throw.
        /// </summary>
        private string Write10_DeviceType(global::Galrotro.Data.DeviceType v) {
            string s = null;
            switch (v) {
                case global::Galrotro.Data.DeviceType.None: s = @"None"; break;
                case global::Galrotro.Data.DeviceType.PCdatacard: s = @"PCdatacard"; break;
                case global::Galrotro.Data.DeviceType.MobilePhone: s = @"MobilePhone"; break;
                case global::Galrotro.Data.DeviceType.Embedded: s = @"Embedded"; break;
                case global::Galrotro.Data.DeviceType.Wlan: s = @"Wlan"; break;
                case global::Galrotro.Data.DeviceType.Modem: s = @"Modem"; break;
                case global::Galrotro.Data.DeviceType.ISDN: s = @"ISDN"; break;
                case global::Galrotro.Data.DeviceType.DialUp: s = @"DialUp"; break;
                default: throw CreateInvalidEnumValueException(((System.Int64)v).ToString(System.Globalization.CultureInfo.InvariantCulture), @"Galrotro.Data.DeviceType");
            }
            return s;
        }
        
        /// <summary>
        /// Maps the preferred WAN connection flags. The table is not in bit order: G4only (256) and
        /// G4G3only (512) sit before GPRSpreferred (8), and FromEnum emits names in table order. So
        /// GPRSpreferred | G4only = 8 + 256 = 264 reads "G4only GPRSpreferred", while G3only |
        /// G4only = 4 + 256 = 260 reads "G3only G4only". The name and value arrays must stay
        /// index-aligned.
        /// </summary>
        private string Write9_PreferredWanConnection(global::Galrotro.Data.PreferredWanConnection v) {
            string s = null;
            switch (v) {
                case global::Galrotro.Data.PreferredWanConnection.NotSupported: s = @"NotSupported"; break;
                case global::Galrotro.Data.PreferredWanConnection.Default: s = @"Default"; break;
                case global::Galrotro.Data.PreferredWanConnection.GPRSonly: s = @"GPRSonly"; break;
                case global::Galrotro.Data.PreferredWanConnection.G3only: s = @"G3only"; break;
                case global::Galrotro.Data.PreferredWanConnection.G4only: s = @"G4only"; break;
                case global::Galrotro.Data.PreferredWanConnection.G4G3only: s = @"G4G3only"; break;
                case global::Galrotro.Data.PreferredWanConnection.GPRSpreferred: s = @"GPRSpreferred"; break;
                case global::Galrotro.Data.PreferredWanConnection.G3preferred: s = @"G3preferred"; break;
                case global::Galrotro.Data.PreferredWanConnection.G4preferred: s = @"G4preferred"; break;
                default: s = FromEnum((long)v, new string[] {@"NotSupported", @"Default", @"GPRSonly", @"G3only", @"G4only", @"G4G3only", @"GPRSpreferred", @"G3preferred", @"G4preferred"}, new long[] {0, 1, 2, 4, 256, 512, 8, 16, 1024}, @"Galrotro.Data.PreferredWanConnection"); break;
            }
            return s;
        }
        
        /// <summary>
        /// Maps how the device is attached, with no flags fallback; undefined values throw.
        /// </summary>
        private string Write8_ConnectivityType(global::Galrotro.Data.ConnectivityType v) {
            string s = null;
            switch (v) {
                case global::Galrotro.Data.ConnectivityType.Unknown: s = @"Unknown"; break;
                case global::Galrotro.Data.ConnectivityType.PCMCIA: s = @"PCMCIA"; break;
                case global::Galrotro.Data.ConnectivityType.Embedded: s = @"Embedded"; break;
                case global::Galrotro.Data.ConnectivityType.Bluetooth: s = @"Bluetooth"; break;
                case global::Galrotro.Data.ConnectivityType.Irda: s = @"Irda"; break;
                case global::Galrotro.Data.ConnectivityType.Serial: s = @"Serial"; break;
                case global::Galrotro.Data.ConnectivityType.USB: s = @"USB"; break;
                default: throw CreateInvalidEnumValueException(((System.Int64)v).ToString(System.Globalization.CultureInfo.InvariantCulture), @"Galrotro.Data.ConnectivityType");
            }
            return s;
        }
        
        /// <summary>
        /// Writes ConnectionData as a Modified attribute, then one unwrapped ConnectionPreference
        /// child per entry, in list order.
        /// </summary>
        private void Write7_ConnectionPreferences(string n, string ns, global::Galrotro.Data.ConnectionPreferences o, bool isNullable, bool needType) {
            if ((object)o == null) {
                if (isNullable) WriteNullTagLiteral(n, ns);
                return;
            }
            if (!needType) {
                System.Type t = o.GetType();
                if (!(t == typeof(global::Galrotro.Data.ConnectionPreferences))) {
                        throw CreateUnknownTypeException(o);
                }
            }
            WriteStartElement(n, ns, o, false, null);
            if (needType) WriteXsiType(@"ConnectionPreferences", @"");
            WriteAttribute(@"Modified", @"", System.Xml.XmlConvert.ToString((System.Boolean)((global::Galrotro.Data.ConnectionPreferences)o).Modified));
            {
                global::System.Collections.Generic.List<global::Galrotro.Data.ConnectionPreference> a = (global::System.Collections.Generic.List<global::Galrotro.Data.ConnectionPreference>)((global::Galrotro.Data.ConnectionPreferences)o).ConnectionSettingsList;
                if (a != null) {
                    for (int ia = 0; ia < ((System.Collections.ICollection)a).Count; ia++) {
                        Write6_ConnectionPreference(@"ConnectionPreference", @"", ((global::Galrotro.Data.ConnectionPreference)a[ia]), false, false);
                    }
                }
            }
            WriteEndElement(o);
        }
        
        /// <summary>
        /// Writes one connection preference: APN, Pass and User as attributes, then child elements.
        /// APN is read from ApnName. Each string element is omitted when null, so a preference with
        /// no PrimaryDNS simply lacks that element. Four enum fields go through mappers: Account,
        /// ConnectionBehaviour, Security and UseWebSession.
        /// </summary>
        private void Write6_ConnectionPreference(string n, string ns, global::Galrotro.Data.ConnectionPreference o, bool isNullable, bool needType) {
            if ((object)o == null) {
                if (isNullable) WriteNullTagLiteral(n, ns);
                return;
            }
            if (!needType) {
                System.Type t = o.GetType();
                if (!(t == typeof(global::Galrotro.Data.ConnectionPreference))) {
                        throw CreateUnknownTypeException(o);
                }
            }
            WriteStartElement(n, ns, o, false, null);
            if (needType) WriteXsiType(@"ConnectionPreference", @"");
            WriteAttribute(@"APN", @"", ((global::System.String)o.ApnName));
            WriteAttribute(@"Pass", @"", ((global::System.String)o.Pass));
            WriteAttribute(@"User", @"", ((global::System.String)o.User));
            WriteElementString(@"Account", @"", Write1_AccountType(((global::Galrotro.Data.AccountType)o.Account)));
            WriteElementStringRaw(@"AutoConnectToVPN", @"", System.Xml.XmlConvert.ToString((System.Boolean)((global::Galrotro.Data.ConnectionPreference)o).AutoConnectToVPN));
            WriteElementString(@"ConnectionBehaviour", @"", Write2_ConnectionBehaviour(((global::Galrotro.Data.ConnectionBehaviour)o.ConnectionBehaviour)));
            WriteElementString(@"HomeOpId", @"", ((global::System.String)o.HomeOpId));
            WriteElementString(@"InteractivePass", @"", ((global::System.String)o.InteractivePass));
            WriteElementString(@"InteractiveUser", @"", ((global::System.String)o.InteractiveUser));
            WriteElementString(@"IpAddress", @"", ((global::System.String)o.IpAddress));
            WriteElementString(@"Ipv6Address", @"", ((global::System.String)o.Ipv6Address));
            WriteElementStringRaw(@"EnableIpv6", @"", System.Xml.XmlConvert.ToString((System.Boolean)((global::Galrotro.Data.ConnectionPreference)o).EnableIpv6));
            WriteElementString(@"Name", @"", ((global::System.String)o.Name));
            WriteElementString(@"PrimaryDNS", @"", ((global::System.String)o.PrimaryDNS));
            WriteElementString(@"PrimaryDNSv6", @"", ((global::System.String)o.PrimaryDNSv6));
            WriteElementString(@"PrimaryWINS", @"", ((global::System.String)o.PrimaryWINS));
            WriteElementStringRaw(@"RememberPassword", @"", System.Xml.XmlConvert.ToString((System.Boolean)((global::Galrotro.Data.ConnectionPreference)o).RememberPassword));
            WriteElementStringRaw(@"RequestAuthentDetails", @"", System.Xml.XmlConvert.ToString((System.Boolean)((global::Galrotro.Data.ConnectionPreference)o).RequestAuthentDetails));
            WriteElementString(@"SecondaryDNS", @"", ((global::System.String)o.SecondaryDNS));
            WriteElementString(@"SecondaryDNSv6", @"", ((global::System.String)o.SecondaryDNSv6));
            WriteElementString(@"SecondaryWINS", @"", ((global::System.String)o.SecondaryWINS));
            // Security is a flags enum, so a value that is neither a single member nor one of the
            // preset sets is written as a space-separated list.
            WriteElementString(@"Security", @"", Write3_Security(((global::Galrotro.Data.Security)o.Security)));
            // SortOrder is unsigned 32-bit and is written as plain digits, with zero included.
            WriteElementStringRaw(@"SortOrder", @"", System.Xml.XmlConvert.ToString((System.UInt32)((global::Galrotro.Data.ConnectionPreference)o).SortOrder));
            WriteElementStringRaw(@"UseAuthentication", @"", System.Xml.XmlConvert.ToString((System.Boolean)((global::Galrotro.Data.ConnectionPreference)o).UseAuthentication));
            WriteElementStringRaw(@"UseManualDNS", @"", System.Xml.XmlConvert.ToString((System.Boolean)((global::Galrotro.Data.ConnectionPreference)o).UseManualDNS));
            WriteElementStringRaw(@"UseManualDNSv6", @"", System.Xml.XmlConvert.ToString((System.Boolean)((global::Galrotro.Data.ConnectionPreference)o).UseManualDNSv6));
            WriteElementStringRaw(@"UseManualIpAddress", @"", System.Xml.XmlConvert.ToString((System.Boolean)((global::Galrotro.Data.ConnectionPreference)o).UseManualIpAddress));
            WriteElementStringRaw(@"UseManualIpv6Address", @"", System.Xml.XmlConvert.ToString((System.Boolean)((global::Galrotro.Data.ConnectionPreference)o).UseManualIpv6Address));
            WriteElementStringRaw(@"UseManualWINS", @"", System.Xml.XmlConvert.ToString((System.Boolean)((global::Galrotro.Data.ConnectionPreference)o).UseManualWINS));
            WriteElementString(@"UseWebSession", @"", Write4_Allowed(((global::Galrotro.Data.Allowed)o.UseWebSession)));
            WriteEndElement(o);
        }
        
        /// <summary>
        /// Maps UseWebSession by name with no flags fallback; undefined values throw.
        /// </summary>
        private string Write4_Allowed(global::Galrotro.Data.Allowed v) {
            string s = null;
            switch (v) {
                case global::Galrotro.Data.Allowed.NotSet: s = @"NotSet"; break;
                case global::Galrotro.Data.Allowed.OwnNetworkOnly: s = @"OwnNetworkOnly"; break;
                case global::Galrotro.Data.Allowed.OtherNetworksOnly: s = @"OtherNetworksOnly"; break;
                case global::Galrotro.Data.Allowed.AllNetworks: s = @"AllNetworks"; break;
                default: throw CreateInvalidEnumValueException(((System.Int64)v).ToString(System.Globalization.CultureInfo.InvariantCulture), @"Galrotro.Data.Allowed");
            }
            return s;
        }
        
        /// <summary>
        /// Maps the authentication security flags. Default (47 = 32 + 8 + 4 + 2 + 1) and
        /// DefaultVista (37 = 32 + 4 + 1) are preset combinations with their own switch cases, so
        /// those exact values print as one name. Other mixtures go to FromEnum, which matches the
        /// single bits first: PAP | CHAP = 1 + 4 = 5 becomes "PAP CHAP". Zero takes the None case.
        /// </summary>
        private string Write3_Security(global::Galrotro.Data.Security v) {
            string s = null;
            switch (v) {
                case global::Galrotro.Data.Security.None: s = @"None"; break;
                case global::Galrotro.Data.Security.PAP: s = @"PAP"; break;
                case global::Galrotro.Data.Security.SPAP: s = @"SPAP"; break;
                case global::Galrotro.Data.Security.CHAP: s = @"CHAP"; break;
                case global::Galrotro.Data.Security.MSCHAP: s = @"MSCHAP"; break;
                case global::Galrotro.Data.Security.OldMSCHAP: s = @"OldMSCHAP"; break;
                case global::Galrotro.Data.Security.MSCHAPv2: s = @"MSCHAPv2"; break;
                case global::Galrotro.Data.Security.UseMyWindowsName: s = @"UseMyWindowsName"; break;
                case global::Galrotro.Data.Security.Default: s = @"Default"; break;
                case global::Galrotro.Data.Security.DefaultVista: s = @"DefaultVista"; break;
                default: s = FromEnum((long)v, new string[] {@"None", @"PAP", @"SPAP", @"CHAP", @"MSCHAP", @"OldMSCHAP", @"MSCHAPv2", @"UseMyWindowsName", @"Default", @"DefaultVista", @"DefaultWin7"}, new long[] {0, 1, 2, 4, 8, 16, 32, 64, 47, 37, 0}, @"Galrotro.Data.Security"); break;
            }
            return s;
        }
        
        /// <summary>
        /// Maps ConnectionBehaviour by name with no flags fallback; undefined values throw.
        /// </summary>
        private string Write2_ConnectionBehaviour(global::Galrotro.Data.ConnectionBehaviour v) {
            string s = null;
            switch (v) {
                case global::Galrotro.Data.ConnectionBehaviour.NotSet: s = @"NotSet"; break;
                case global::Galrotro.Data.ConnectionBehaviour.Automatic: s = @"Automatic"; break;
                case global::Galrotro.Data.ConnectionBehaviour.Confirmed: s = @"Confirmed"; break;
                case global::Galrotro.Data.ConnectionBehaviour.Manual: s = @"Manual"; break;
                default: throw CreateInvalidEnumValueException(((System.Int64)v).ToString(System.Globalization.CultureInfo.InvariantCulture), @"Galrotro.Data.ConnectionBehaviour");
            }
            return s;
        }
        
        /// <summary>
        /// Required by the abstract base class. It is left empty because this writer registers no
        /// per-type callbacks and reaches every type through the direct method calls above.
        /// </summary>
        protected override void InitCallbacks() {
        }
        
        /// <summary>
        /// Parameterless constructor; the writer keeps no state of its own to initialise.
        /// </summary>
        public XmlSerializationWriterMobileConnectProfile() {
        }
    }
}

#pragma warning restore 1591
