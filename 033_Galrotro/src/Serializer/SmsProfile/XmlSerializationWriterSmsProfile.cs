    /*
     * Turns an SmsProfile object graph into XML by building on the framework's
     * XmlSerializationWriter. Write14_SmsProfile is the public entry point: it starts the document
     * and then hands off to Write13_SmsProfile. Write13_SmsProfile writes the two profile dates
     * and then calls one writer per settings section, in a fixed order. Every element writer
     * follows the same steps: handle null, check the exact runtime type, open the element, write
     * fields in order, then close the element. Small switch helpers turn enum values into their
     * names and throw on values they do not list.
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
    public class XmlSerializationWriterSmsProfile : System.Xml.Serialization.XmlSerializationWriter {
        /// <summary>
        /// Expects either null or an SmsProfile; any other object fails at the cast in the last
        /// line. WriteStartDocument must run before anything else is emitted.
        /// </summary>
        public void Write14_SmsProfile(object o) {
            WriteStartDocument();
            // A null profile still yields a valid document holding one nil SmsProfile element, so
            // a reader gets null back instead of failing on an empty stream.
            if (o == null) {
                WriteNullTagLiteral(@"SmsProfile", @"");
                return;
            }
            // Marks the element written next as the document's top-level element.
            TopLevelElement();
            // Passing needType false forces the exact-type check in Write13_SmsProfile. Passing
            // isNullable true has no effect here because null was already handled above.
            Write13_SmsProfile(@"SmsProfile", @"", ((global::Galrotro.SmsProfileManager.SmsProfile)o), true, false);
        }

        /// <summary>
        /// Shared signature: n and ns are the element name and namespace, isNullable decides
        /// whether null emits a nil tag, and needType decides whether an xsi:type attribute is
        /// written.
        /// </summary>
        void Write13_SmsProfile(string n, string ns, global::Galrotro.SmsProfileManager.SmsProfile o, bool isNullable, bool needType) {
            if ((object)o == null) {
                // Every caller inside this class passes isNullable false. A null section such as a
                // missing SmsInbox therefore simply disappears from the output, with no empty or
                // nil element left behind.
                if (isNullable) WriteNullTagLiteral(n, ns);
                return;
            }
            // Only the exact type passes; an instance of a derived class throws instead of being
            // written as its base type.
            if (!needType) {
                System.Type t = o.GetType();
                if (!(t == typeof(global::Galrotro.SmsProfileManager.SmsProfile))) throw CreateUnknownTypeException(o);
            }

            WriteStartElement(n, ns, o, false, null);
            // No call in this class passes needType true, so this xsi:type branch runs only for
            // outside callers.
            if (needType) WriteXsiType(@"SmsProfile", @"");
            // FromDateTime gives an XML date-time string whose characters need no escaping, which
            // is why the raw write is used. Escaped strings go through WriteElementString instead.
            WriteElementStringRaw(@"LastAccessDate", @"", FromDateTime(((global::Galrotro.SmsProfileManager.SmsProfile)o).LastAccessDate));
            WriteElementStringRaw(@"LastCompactDate", @"", FromDateTime(((global::Galrotro.SmsProfileManager.SmsProfile)o).LastCompactDate));
            // Child elements appear in exactly this order: inbox, synchronisation, messages,
            // service centre, timers, window settings. Reordering these calls changes the element
            // sequence a reader sees.
            Write2_Inbox(@"SmsInbox", @"", ((global::Galrotro.SmsProfileManager.SmsProfile)o).SmsInbox, false, false);
            Write5_Synchronsisation(@"SmsSynchronsisation", @"", ((global::Galrotro.SmsProfileManager.SmsProfile)o).SmsSynchronsisation, false, false);
            Write7_Messages(@"SmsMessages", @"", ((global::Galrotro.SmsProfileManager.SmsProfile)o).SmsMessages, false, false);
            Write8_ServiceCenter(@"SmsServiceCenter", @"", ((global::Galrotro.SmsProfileManager.SmsProfile)o).SmsServiceCenter, false, false);
            Write9_Timers(@"TimerSettings", @"", ((global::Galrotro.SmsProfileManager.SmsProfile)o).TimerSettings, false, false);
            Write12_WindowsSettings(@"WindowsLocs", @"", ((global::Galrotro.SmsProfileManager.SmsProfile)o).WindowsLocs, false, false);
            WriteEndElement(o);
        }

        /// <summary>
        /// Writes both lists as repeated elements directly inside this element, with no wrapping
        /// list element, followed by three screen integers.
        /// </summary>
        void Write12_WindowsSettings(string n, string ns, global::Galrotro.Base.Contracts.WindowsSettings o, bool isNullable, bool needType) {
            if ((object)o == null) {
                if (isNullable) WriteNullTagLiteral(n, ns);
                return;
            }
            if (!needType) {
                System.Type t = o.GetType();
                if (!(t == typeof(global::Galrotro.Base.Contracts.WindowsSettings))) throw CreateUnknownTypeException(o);
            }

            WriteStartElement(n, ns, o, false, null);
            if (needType) WriteXsiType(@"WindowsSettings", @"");
            {
                global::System.Collections.Generic.List<global::Galrotro.Base.Contracts.Location> a = (global::System.Collections.Generic.List<global::Galrotro.Base.Contracts.Location>)((global::Galrotro.Base.Contracts.WindowsSettings)o).ListOfWindows;
                // A null list and an empty list both produce no Windows elements, so the two cases
                // look the same in the XML.
                if (a != null) {
                    for (int ia = 0; ia < a.Count; ia++) {
                        // A null entry in the list produces nothing, because Write10_Location
                        // receives isNullable false.
                        Write10_Location(@"Windows", @"", ((global::Galrotro.Base.Contracts.Location)a[ia]), false, false);
                    }
                }
            }
            {
                // Same flattening as the window list, with each entry named Size.
                global::System.Collections.Generic.List<global::Galrotro.Base.Contracts.FormSize> a = (global::System.Collections.Generic.List<global::Galrotro.Base.Contracts.FormSize>)((global::Galrotro.Base.Contracts.WindowsSettings)o).ListOfSizes;
                if (a != null) {
                    for (int ia = 0; ia < a.Count; ia++) {
                        Write11_FormSize(@"Size", @"", ((global::Galrotro.Base.Contracts.FormSize)a[ia]), false, false);
                    }
                }
            }
            // XmlConvert.ToString formats culture-independently, so a height of 1080 is always
            // written as "1080" with no group separators.
            WriteElementStringRaw(@"PrimaryScreenHeight", @"", System.Xml.XmlConvert.ToString((int)((global::Galrotro.Base.Contracts.WindowsSettings)o).PrimaryScreenHeight));
            WriteElementStringRaw(@"PrimaryScreenWidth", @"", System.Xml.XmlConvert.ToString((int)((global::Galrotro.Base.Contracts.WindowsSettings)o).PrimaryScreenWidth));
            WriteElementStringRaw(@"NumberOfScreens", @"", System.Xml.XmlConvert.ToString((int)((global::Galrotro.Base.Contracts.WindowsSettings)o).NumberOfScreens));
            WriteEndElement(o);
        }

        /// <summary>
        /// A form size is one element that carries all its data as attributes: Name, Width and
        /// Height.
        /// </summary>
        void Write11_FormSize(string n, string ns, global::Galrotro.Base.Contracts.FormSize o, bool isNullable, bool needType) {
            if ((object)o == null) {
                if (isNullable) WriteNullTagLiteral(n, ns);
                return;
            }
            if (!needType) {
                System.Type t = o.GetType();
                if (!(t == typeof(global::Galrotro.Base.Contracts.FormSize))) throw CreateUnknownTypeException(o);
            }

            WriteStartElement(n, ns, o, false, null);
            if (needType) WriteXsiType(@"FormSize", @"");
            WriteAttribute(@"Name", @"", ((global::Galrotro.Base.Contracts.FormSize)o).Name);
            // Width and Height are formatted with XmlConvert, so the attribute values stay the
            // same whatever the current culture is.
            WriteAttribute(@"Width", @"", System.Xml.XmlConvert.ToString((int)((global::Galrotro.Base.Contracts.FormSize)o).Width));
            WriteAttribute(@"Height", @"", System.Xml.XmlConvert.ToString((int)((global::Galrotro.Base.Contracts.FormSize)o).Height));
            WriteEndElement(o);
        }

        /// <summary>
        /// A location is written like a form size, except the attributes are Name, X and Y.
        /// </summary>
        void Write10_Location(string n, string ns, global::Galrotro.Base.Contracts.Location o, bool isNullable, bool needType) {
            if ((object)o == null) {
                if (isNullable) WriteNullTagLiteral(n, ns);
                return;
            }
            if (!needType) {
                System.Type t = o.GetType();
                if (!(t == typeof(global::Galrotro.Base.Contracts.Location))) throw CreateUnknownTypeException(o);
            }

            WriteStartElement(n, ns, o, false, null);
            if (needType) WriteXsiType(@"Location", @"");
            WriteAttribute(@"Name", @"", ((global::Galrotro.Base.Contracts.Location)o).Name);
            WriteAttribute(@"X", @"", System.Xml.XmlConvert.ToString((int)((global::Galrotro.Base.Contracts.Location)o).X));
            WriteAttribute(@"Y", @"", System.Xml.XmlConvert.ToString((int)((global::Galrotro.Base.Contracts.Location)o).Y));
            WriteEndElement(o);
        }

        /// <summary>
        /// Writes both waits as integer child elements. A freshly constructed Timers instance would
        /// produce "9" and "240".
        /// </summary>
        void Write9_Timers(string n, string ns, global::Galrotro.SmsProfileManager.Timers o, bool isNullable, bool needType) {
            if ((object)o == null) {
                if (isNullable) WriteNullTagLiteral(n, ns);
                return;
            }
            if (!needType) {
                System.Type t = o.GetType();
                if (!(t == typeof(global::Galrotro.SmsProfileManager.Timers))) throw CreateUnknownTypeException(o);
            }

            WriteStartElement(n, ns, o, false, null);
            if (needType) WriteXsiType(@"Timers", @"");
            WriteElementStringRaw(@"WaitUntilNewStateChange", @"", System.Xml.XmlConvert.ToString((int)((global::Galrotro.SmsProfileManager.Timers)o).WaitUntilNewStateChange));
            WriteElementStringRaw(@"WaitUntilSendErrornousSMS", @"", System.Xml.XmlConvert.ToString((int)((global::Galrotro.SmsProfileManager.Timers)o).WaitUntilSendErrornousSMS));
            WriteEndElement(o);
        }

        /// <summary>
        /// The string fields go through WriteElementString so their text is escaped. Only the
        /// boolean is written raw.
        /// </summary>
        void Write8_ServiceCenter(string n, string ns, global::Galrotro.SmsProfileManager.ServiceCenter o, bool isNullable, bool needType) {
            if ((object)o == null) {
                if (isNullable) WriteNullTagLiteral(n, ns);
                return;
            }
            if (!needType) {
                System.Type t = o.GetType();
                if (!(t == typeof(global::Galrotro.SmsProfileManager.ServiceCenter))) throw CreateUnknownTypeException(o);
            }

            WriteStartElement(n, ns, o, false, null);
            if (needType) WriteXsiType(@"ServiceCenter", @"");
            WriteElementString(@"RehomedSMSC", @"", ((global::Galrotro.SmsProfileManager.ServiceCenter)o).RehomedSMSC);
            WriteElementString(@"HomeOpId", @"", ((global::Galrotro.SmsProfileManager.ServiceCenter)o).HomeOpId);
            // XmlConvert.ToString on a bool gives lowercase "true" or "false", the form XML schema
            // booleans use.
            WriteElementStringRaw(@"IsCustom", @"", System.Xml.XmlConvert.ToString((bool)((global::Galrotro.SmsProfileManager.ServiceCenter)o).IsCustom));
            WriteElementString(@"Phone", @"", ((global::Galrotro.SmsProfileManager.ServiceCenter)o).Phone);
            WriteEndElement(o);
        }

        /// <summary>
        /// Writes the message settings in this fixed order. Numbers and booleans are written raw;
        /// the class enum and the two text fields are written as escaped strings.
        /// </summary>
        void Write7_Messages(string n, string ns, global::Galrotro.SmsProfileManager.Messages o, bool isNullable, bool needType) {
            if ((object)o == null) {
                if (isNullable) WriteNullTagLiteral(n, ns);
                return;
            }
            if (!needType) {
                System.Type t = o.GetType();
                if (!(t == typeof(global::Galrotro.SmsProfileManager.Messages))) throw CreateUnknownTypeException(o);
            }

            WriteStartElement(n, ns, o, false, null);
            if (needType) WriteXsiType(@"Messages", @"");
            WriteElementStringRaw(@"RequestStatusReply", @"", System.Xml.XmlConvert.ToString((bool)((global::Galrotro.SmsProfileManager.Messages)o).RequestStatusReply));
            WriteElementStringRaw(@"UseSameSMSC", @"", System.Xml.XmlConvert.ToString((bool)((global::Galrotro.SmsProfileManager.Messages)o).UseSameSMSC));
            // A freshly constructed Messages instance writes 168 here.
            WriteElementStringRaw(@"MessageValidity", @"", System.Xml.XmlConvert.ToString((int)((global::Galrotro.SmsProfileManager.Messages)o).MessageValidity));
            // The enum is converted before WriteElementString runs. An unlisted value therefore
            // throws before this element starts, but the elements above it are already written.
            WriteElementString(@"MessageClass", @"", Write6_MessageClass(((global::Galrotro.SmsProfileManager.Messages)o).MessageClass));
            WriteElementString(@"Signature", @"", ((global::Galrotro.SmsProfileManager.Messages)o).Signature);
            WriteElementStringRaw(@"ReplyTo", @"", System.Xml.XmlConvert.ToString((bool)((global::Galrotro.SmsProfileManager.Messages)o).ReplyTo));
            WriteElementString(@"ReplyToNumber", @"", ((global::Galrotro.SmsProfileManager.Messages)o).ReplyToNumber);
            WriteEndElement(o);
        }

        /// <summary>
        /// Maps each of the four listed members to its name. Any other value, for example one cast
        /// from the number 9, throws an exception that cites "9" and the enum's type name.
        /// </summary>
        string Write6_MessageClass(global::Galrotro.Base.Contracts.L0MessageClass v) {
            string s = null;
            switch (v) {
                case global::Galrotro.Base.Contracts.L0MessageClass.Default: s = @"Default"; break;
                case global::Galrotro.Base.Contracts.L0MessageClass.PhoneScreen: s = @"PhoneScreen"; break;
                case global::Galrotro.Base.Contracts.L0MessageClass.PhoneMemory: s = @"PhoneMemory"; break;
                case global::Galrotro.Base.Contracts.L0MessageClass.SimMemory: s = @"SimMemory"; break;
                // The value is widened to long and formatted with the invariant culture, so the
                // number in the exception text does not depend on the user's locale.
                default: throw CreateInvalidEnumValueException(((long)v).ToString(System.Globalization.CultureInfo.InvariantCulture), @"Galrotro.Base.Contracts.L0MessageClass");
            }
            return s;
        }

        /// <summary>
        /// Writes the two enums by name, followed by the section's own two dates.
        /// </summary>
        void Write5_Synchronsisation(string n, string ns, global::Galrotro.SmsProfileManager.Synchronsisation o, bool isNullable, bool needType) {
            if ((object)o == null) {
                if (isNullable) WriteNullTagLiteral(n, ns);
                return;
            }
            if (!needType) {
                System.Type t = o.GetType();
                if (!(t == typeof(global::Galrotro.SmsProfileManager.Synchronsisation))) throw CreateUnknownTypeException(o);
            }

            WriteStartElement(n, ns, o, false, null);
            if (needType) WriteXsiType(@"Synchronsisation", @"");
            // A freshly constructed Synchronsisation instance produces "None" for this element and
            // "Weekly" for the next one.
            WriteElementString(@"SynchroniseTo", @"", Write3_SynchroniseType(((global::Galrotro.SmsProfileManager.Synchronsisation)o).SynchroniseTo));
            WriteElementString(@"SynchroniseInterval", @"", Write4_SynchroniseTimeInterval(((global::Galrotro.SmsProfileManager.Synchronsisation)o).SynchroniseInterval));
            // This access date belongs to the synchronisation section and is separate from the
            // profile-level LastAccessDate written by Write13_SmsProfile, so the document holds
            // two LastAccessDate elements under different parents.
            WriteElementStringRaw(@"LastAccessDate", @"", FromDateTime(((global::Galrotro.SmsProfileManager.Synchronsisation)o).LastAccessDate));
            WriteElementStringRaw(@"LastSynchronisationDate", @"", FromDateTime(((global::Galrotro.SmsProfileManager.Synchronsisation)o).LastSynchronisationDate));
            WriteEndElement(o);
        }

        /// <summary>
        /// Accepts only Never, Daily, Weekly and Monthly. Any other value throws instead of being
        /// written as a number.
        /// </summary>
        string Write4_SynchroniseTimeInterval(global::Galrotro.SmsProfileManager.SynchroniseTimeInterval v) {
            string s = null;
            switch (v) {
                case global::Galrotro.SmsProfileManager.SynchroniseTimeInterval.Never: s = @"Never"; break;
                case global::Galrotro.SmsProfileManager.SynchroniseTimeInterval.Daily: s = @"Daily"; break;
                case global::Galrotro.SmsProfileManager.SynchroniseTimeInterval.Weekly: s = @"Weekly"; break;
                case global::Galrotro.SmsProfileManager.SynchroniseTimeInterval.Monthly: s = @"Monthly"; break;
                default: throw CreateInvalidEnumValueException(((long)v).ToString(System.Globalization.CultureInfo.InvariantCulture), @"Galrotro.SmsProfileManager.SynchroniseTimeInterval");
            }
            return s;
        }

        /// <summary>
        /// Only None and SimCard have names here; every other value throws.
        /// </summary>
        string Write3_SynchroniseType(global::Galrotro.SmsProfileManager.SynchroniseType v) {
            string s = null;
            switch (v) {
                case global::Galrotro.SmsProfileManager.SynchroniseType.None: s = @"None"; break;
                case global::Galrotro.SmsProfileManager.SynchroniseType.SimCard: s = @"SimCard"; break;
                default: throw CreateInvalidEnumValueException(((long)v).ToString(System.Globalization.CultureInfo.InvariantCulture), @"Galrotro.SmsProfileManager.SynchroniseType");
            }
            return s;
        }

        /// <summary>
        /// Writes the forwarding phone as escaped text and the two switches as raw booleans.
        /// </summary>
        void Write2_Inbox(string n, string ns, global::Galrotro.SmsProfileManager.Inbox o, bool isNullable, bool needType) {
            if ((object)o == null) {
                if (isNullable) WriteNullTagLiteral(n, ns);
                return;
            }
            if (!needType) {
                System.Type t = o.GetType();
                if (!(t == typeof(global::Galrotro.SmsProfileManager.Inbox))) throw CreateUnknownTypeException(o);
            }

            WriteStartElement(n, ns, o, false, null);
            if (needType) WriteXsiType(@"Inbox", @"");
            WriteElementString(@"AutoForwardPhone", @"", ((global::Galrotro.SmsProfileManager.Inbox)o).AutoForwardPhone);
            WriteElementStringRaw(@"LeaveCopyOnSIM", @"", System.Xml.XmlConvert.ToString((bool)((global::Galrotro.SmsProfileManager.Inbox)o).LeaveCopyOnSIM));
            WriteElementStringRaw(@"AutoForward", @"", System.Xml.XmlConvert.ToString((bool)((global::Galrotro.SmsProfileManager.Inbox)o).AutoForward));
            WriteEndElement(o);
        }

        /// <summary>
        /// The base class requires this override. With no callbacks to register, the body stays
        /// empty.
        /// </summary>
        protected override void InitCallbacks() {
        }
    }
}
