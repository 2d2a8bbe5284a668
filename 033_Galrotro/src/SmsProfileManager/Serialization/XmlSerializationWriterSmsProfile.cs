/*
 * Turns an SmsProfile object graph into XML through the XmlSerializationWriter base class.
 * Write14_SmsProfile is the public entry point: it starts the document and either writes a nil
 * SmsProfile element or hands the object to Write13_SmsProfile, which opens the root element and
 * calls one private writer per child object in a fixed order. Each object writer follows the same
 * steps: handle null according to isNullable, demand the exact declared type unless needType is
 * set, open the element, optionally write xsi:type, write its members, then close the element.
 * Enum members pass through small switch helpers that turn each listed value into its name and
 * throw for anything else. All output goes to the base class's writer in call order, so element
 * order in the XML is the order of the calls below.
 */
namespace Galrotro.SmsProfileManager.Serialization {
    using System;
    using System.Xml.Serialization;
    
    
    public class XmlSerializationWriterSmsProfile : System.Xml.Serialization.XmlSerializationWriter {
        
        /// <summary>
        /// A null profile produces a nil-marked SmsProfile element in the empty namespace and
        /// nothing more. TopLevelElement flags the next element for the base class as the
        /// document's top-level element, so it must run before Write13_SmsProfile opens that
        /// element.
        /// </summary>
        public void Write14_SmsProfile(object o) {
            WriteStartDocument();
            if ((o == null)) {
                WriteNullTagLiteral(@"SmsProfile", @"");
                return;
            }
            TopLevelElement();
            // isNullable is true only here, at the root; needType is false, so a subclass of
            // SmsProfile is rejected by the type check inside Write13_SmsProfile.
            Write13_SmsProfile(@"SmsProfile", @"", ((global::Galrotro.SmsProfileManager.SmsProfile)o), true, false);
        }
        
        /// <summary>
        /// Template shared by every object writer: n and ns name the element, isNullable decides
        /// whether a null object leaves a nil element or nothing, and needType chooses between the
        /// exact type check and an xsi:type attribute.
        /// </summary>
        private void Write13_SmsProfile(string n, string ns, global::Galrotro.SmsProfileManager.SmsProfile o, bool isNullable, bool needType) {
            if ((o == null)) {
                if (isNullable) {
                    WriteNullTagLiteral(n, ns);
                }
                return;
            }
            // With needType false the runtime type must equal the declared type exactly, so a
            // derived instance raises an exception instead of being written as the base type.
            if ((needType == false)) {
                System.Type t = o.GetType();
                if ((t != typeof(global::Galrotro.SmsProfileManager.SmsProfile))) {
                    throw CreateUnknownTypeException(o);
                }
            }
            WriteStartElement(n, ns, o, false, null);
            if (needType) WriteXsiType(@"SmsProfile", @"");
            // The Raw variant writes text without escaping. The values passed to it here are
            // formatted dates, integers and booleans produced by FromDateTime or XmlConvert.
            WriteElementStringRaw(@"LastAccessDate", @"", FromDateTime(((global::System.DateTime)o.@LastAccessDate)));
            WriteElementStringRaw(@"LastCompactDate", @"", FromDateTime(((global::System.DateTime)o.@LastCompactDate)));
            // Children are passed isNullable false, so a null SmsInbox or any other null child is
            // left out of the XML entirely rather than written as an empty or nil element.
            Write2_Inbox(@"SmsInbox", @"", ((global::Galrotro.SmsProfileManager.Inbox)o.@SmsInbox), false, false);
            Write5_Synchronsisation(@"SmsSynchronsisation", @"", ((global::Galrotro.SmsProfileManager.Synchronsisation)o.@SmsSynchronsisation), false, false);
            Write7_Messages(@"SmsMessages", @"", ((global::Galrotro.SmsProfileManager.Messages)o.@SmsMessages), false, false);
            Write8_ServiceCenter(@"SmsServiceCenter", @"", ((global::Galrotro.SmsProfileManager.ServiceCenter)o.@SmsServiceCenter), false, false);
            Write9_Timers(@"TimerSettings", @"", ((global::Galrotro.SmsProfileManager.Timers)o.@TimerSettings), false, false);
            Write12_WindowsSettings(@"WindowsLocs", @"", ((global::Galrotro.Base.Contracts.WindowsSettings)o.@WindowsLocs), false, false);
            WriteEndElement(o);
        }
        
        private void Write12_WindowsSettings(string n, string ns, global::Galrotro.Base.Contracts.WindowsSettings o, bool isNullable, bool needType) {
            if ((o == null)) {
                if (isNullable) {
                    WriteNullTagLiteral(n, ns);
                }
                return;
            }
            if ((needType == false)) {
                System.Type t = o.GetType();
                if ((t != typeof(global::Galrotro.Base.Contracts.WindowsSettings))) {
                    throw CreateUnknownTypeException(o);
                }
            }
            WriteStartElement(n, ns, o, false, null);
            if (needType) WriteXsiType(@"WindowsSettings", @"");
            // Lists are written without a wrapper element: a list holding two Location objects
            // becomes two consecutive Windows elements directly inside this element. A null list
            // and an empty list both write nothing, so they give identical XML.
            System.Collections.Generic.List<global::Galrotro.Base.Contracts.Location> a4 = ((global::System.Collections.Generic.List<global::Galrotro.Base.Contracts.Location>)o.@ListOfWindows);
            if (((a4 != null) 
                        && (a4.Count > 0))) {
                for (int ia = 0; (ia < a4.Count); ia++) {
                    Write10_Location(@"Windows", @"", ((global::Galrotro.Base.Contracts.Location)a4[ia]), false, false);
                }
            }
            // Size elements always come after every Windows element, whatever order the objects
            // were added in, because the two lists are written one after the other.
            System.Collections.Generic.List<global::Galrotro.Base.Contracts.FormSize> a11 = ((global::System.Collections.Generic.List<global::Galrotro.Base.Contracts.FormSize>)o.@ListOfSizes);
            if (((a11 != null) 
                        && (a11.Count > 0))) {
                for (int ib = 0; (ib < a11.Count); ib++) {
                    Write11_FormSize(@"Size", @"", ((global::Galrotro.Base.Contracts.FormSize)a11[ib]), false, false);
                }
            }
            // XmlConvert.ToString formats integers culture-independently, e.g. 1080 becomes "1080"
            // and -5 becomes "-5", with no group separators.
            WriteElementStringRaw(@"PrimaryScreenHeight", @"", System.Xml.XmlConvert.ToString(((int)o.@PrimaryScreenHeight)));
            WriteElementStringRaw(@"PrimaryScreenWidth", @"", System.Xml.XmlConvert.ToString(((int)o.@PrimaryScreenWidth)));
            WriteElementStringRaw(@"NumberOfScreens", @"", System.Xml.XmlConvert.ToString(((int)o.@NumberOfScreens)));
            WriteEndElement(o);
        }
        
        /// <summary>
        /// Writes a FormSize as a single element carrying Name, Width and Height as attributes
        /// rather than child elements.
        /// </summary>
        private void Write11_FormSize(string n, string ns, global::Galrotro.Base.Contracts.FormSize o, bool isNullable, bool needType) {
            if ((o == null)) {
                if (isNullable) {
                    WriteNullTagLiteral(n, ns);
                }
                return;
            }
            if ((needType == false)) {
                System.Type t = o.GetType();
                if ((t != typeof(global::Galrotro.Base.Contracts.FormSize))) {
                    throw CreateUnknownTypeException(o);
                }
            }
            WriteStartElement(n, ns, o, false, null);
            if (needType) WriteXsiType(@"FormSize", @"");
            WriteAttribute(@"Name", @"", ((string)o.@Name));
            // Width 800 and Height 600 become Width="800" Height="600" on the Size element.
            WriteAttribute(@"Width", @"", System.Xml.XmlConvert.ToString(((int)o.@Width)));
            WriteAttribute(@"Height", @"", System.Xml.XmlConvert.ToString(((int)o.@Height)));
            WriteEndElement(o);
        }
        
        /// <summary>
        /// Same attribute-only layout as Write11_FormSize, used for each entry of ListOfWindows.
        /// </summary>
        private void Write10_Location(string n, string ns, global::Galrotro.Base.Contracts.Location o, bool isNullable, bool needType) {
            if ((o == null)) {
                if (isNullable) {
                    WriteNullTagLiteral(n, ns);
                }
                return;
            }
            if ((needType == false)) {
                System.Type t = o.GetType();
                if ((t != typeof(global::Galrotro.Base.Contracts.Location))) {
                    throw CreateUnknownTypeException(o);
                }
            }
            WriteStartElement(n, ns, o, false, null);
            if (needType) WriteXsiType(@"Location", @"");
            WriteAttribute(@"Name", @"", ((string)o.@Name));
            // Coordinates are plain ints, so a window on a screen to the left of the primary one
            // is written with a minus sign, e.g. X="-1920".
            WriteAttribute(@"X", @"", System.Xml.XmlConvert.ToString(((int)o.@X)));
            WriteAttribute(@"Y", @"", System.Xml.XmlConvert.ToString(((int)o.@Y)));
            WriteEndElement(o);
        }
        
        /// <summary>
        /// Writes the two timer integers as child elements, exactly as stored on the object with no
        /// unit conversion.
        /// </summary>
        private void Write9_Timers(string n, string ns, global::Galrotro.SmsProfileManager.Timers o, bool isNullable, bool needType) {
            if ((o == null)) {
                if (isNullable) {
                    WriteNullTagLiteral(n, ns);
                }
                return;
            }
            if ((needType == false)) {
                System.Type t = o.GetType();
                if ((t != typeof(global::Galrotro.SmsProfileManager.Timers))) {
                    throw CreateUnknownTypeException(o);
                }
            }
            WriteStartElement(n, ns, o, false, null);
            if (needType) WriteXsiType(@"Timers", @"");
            WriteElementStringRaw(@"WaitUntilNewStateChange", @"", System.Xml.XmlConvert.ToString(((int)o.@WaitUntilNewStateChange)));
            WriteElementStringRaw(@"WaitUntilSendErrornousSMS", @"", System.Xml.XmlConvert.ToString(((int)o.@WaitUntilSendErrornousSMS)));
            WriteEndElement(o);
        }
        
        /// <summary>
        /// Mixes escaped and raw writes: the three strings go through WriteElementString, which
        /// escapes markup characters, while the bool goes out raw.
        /// </summary>
        private void Write8_ServiceCenter(string n, string ns, global::Galrotro.SmsProfileManager.ServiceCenter o, bool isNullable, bool needType) {
            if ((o == null)) {
                if (isNullable) {
                    WriteNullTagLiteral(n, ns);
                }
                return;
            }
            if ((needType == false)) {
                System.Type t = o.GetType();
                if ((t != typeof(global::Galrotro.SmsProfileManager.ServiceCenter))) {
                    throw CreateUnknownTypeException(o);
                }
            }
            WriteStartElement(n, ns, o, false, null);
            if (needType) WriteXsiType(@"ServiceCenter", @"");
            WriteElementString(@"RehomedSMSC", @"", ((string)o.@RehomedSMSC));
            WriteElementString(@"HomeOpId", @"", ((string)o.@HomeOpId));
            // XmlConvert writes booleans as lowercase "true" or "false".
            WriteElementStringRaw(@"IsCustom", @"", System.Xml.XmlConvert.ToString(((bool)o.@IsCustom)));
            WriteElementString(@"Phone", @"", ((string)o.@Phone));
            WriteEndElement(o);
        }
        
        /// <summary>
        /// Writes the message options in a fixed sequence of seven child elements; MessageClass
        /// passes through Write6_MessageClass before it is written.
        /// </summary>
        private void Write7_Messages(string n, string ns, global::Galrotro.SmsProfileManager.Messages o, bool isNullable, bool needType) {
            if ((o == null)) {
                if (isNullable) {
                    WriteNullTagLiteral(n, ns);
                }
                return;
            }
            if ((needType == false)) {
                System.Type t = o.GetType();
                if ((t != typeof(global::Galrotro.SmsProfileManager.Messages))) {
                    throw CreateUnknownTypeException(o);
                }
            }
            WriteStartElement(n, ns, o, false, null);
            if (needType) WriteXsiType(@"Messages", @"");
            WriteElementStringRaw(@"RequestStatusReply", @"", System.Xml.XmlConvert.ToString(((bool)o.@RequestStatusReply)));
            WriteElementStringRaw(@"UseSameSMSC", @"", System.Xml.XmlConvert.ToString(((bool)o.@UseSameSMSC)));
            WriteElementStringRaw(@"MessageValidity", @"", System.Xml.XmlConvert.ToString(((int)o.@MessageValidity)));
            // If MessageClass holds a value outside the four named members, Write6_MessageClass
            // throws here, after RequestStatusReply, UseSameSMSC and MessageValidity have already
            // gone to the writer, so the output is left incomplete.
            WriteElementString(@"MessageClass", @"", Write6_MessageClass(((global::Galrotro.Data.MessageClass)o.@MessageClass)));
            WriteElementString(@"Signature", @"", ((string)o.@Signature));
            WriteElementStringRaw(@"ReplyTo", @"", System.Xml.XmlConvert.ToString(((bool)o.@ReplyTo)));
            WriteElementString(@"ReplyToNumber", @"", ((string)o.@ReplyToNumber));
            WriteEndElement(o);
        }
        
        /// <summary>
        /// Maps each of the four named MessageClass members to its own name. Any other value, e.g.
        /// one cast from the integer 7, throws an exception carrying "7" (formatted with the
        /// invariant culture) and the enum's full name.
        /// </summary>
        private string Write6_MessageClass(global::Galrotro.Data.MessageClass v) {
            string s = null;
            switch (v) {
                case global::Galrotro.Data.MessageClass.Default: s = @"Default"; break;
                case global::Galrotro.Data.MessageClass.PhoneScreen: s = @"PhoneScreen"; break;
                case global::Galrotro.Data.MessageClass.PhoneMemory: s = @"PhoneMemory"; break;
                case global::Galrotro.Data.MessageClass.SimMemory: s = @"SimMemory"; break;
                default: throw CreateInvalidEnumValueException(((long)(v)).ToString(System.Globalization.CultureInfo.InvariantCulture), @"Galrotro.Data.MessageClass");
            }
            return s;
        }
        
        /// <summary>
        /// Writes the synchronisation settings: two enums converted to names by their helpers, then
        /// two dates.
        /// </summary>
        private void Write5_Synchronsisation(string n, string ns, global::Galrotro.SmsProfileManager.Synchronsisation o, bool isNullable, bool needType) {
            if ((o == null)) {
                if (isNullable) {
                    WriteNullTagLiteral(n, ns);
                }
                return;
            }
            if ((needType == false)) {
                System.Type t = o.GetType();
                if ((t != typeof(global::Galrotro.SmsProfileManager.Synchronsisation))) {
                    throw CreateUnknownTypeException(o);
                }
            }
            WriteStartElement(n, ns, o, false, null);
            if (needType) WriteXsiType(@"Synchronsisation", @"");
            // SynchroniseTo is converted before SynchroniseInterval, so an invalid SynchroniseTo
            // throws before the interval is checked.
            WriteElementString(@"SynchroniseTo", @"", Write3_SynchroniseType(((global::Galrotro.SmsProfileManager.SynchroniseType)o.@SynchroniseTo)));
            WriteElementString(@"SynchroniseInterval", @"", Write4_SynchroniseTimeInterval(((global::Galrotro.SmsProfileManager.SynchroniseTimeInterval)o.@SynchroniseInterval)));
            // This LastAccessDate belongs to the Synchronsisation object and is separate from the
            // profile-level LastAccessDate written in Write13_SmsProfile.
            WriteElementStringRaw(@"LastAccessDate", @"", FromDateTime(((global::System.DateTime)o.@LastAccessDate)));
            WriteElementStringRaw(@"LastSynchronisationDate", @"", FromDateTime(((global::System.DateTime)o.@LastSynchronisationDate)));
            WriteEndElement(o);
        }
        
        /// <summary>
        /// Accepts only Never, Daily, Weekly and Monthly; any other numeric value throws with that
        /// number and the enum's full name.
        /// </summary>
        private string Write4_SynchroniseTimeInterval(global::Galrotro.SmsProfileManager.SynchroniseTimeInterval v) {
            string s = null;
            switch (v) {
                case global::Galrotro.SmsProfileManager.SynchroniseTimeInterval.Never: s = @"Never"; break;
                case global::Galrotro.SmsProfileManager.SynchroniseTimeInterval.Daily: s = @"Daily"; break;
                case global::Galrotro.SmsProfileManager.SynchroniseTimeInterval.Weekly: s = @"Weekly"; break;
                case global::Galrotro.SmsProfileManager.SynchroniseTimeInterval.Monthly: s = @"Monthly"; break;
                default: throw CreateInvalidEnumValueException(((long)(v)).ToString(System.Globalization.CultureInfo.InvariantCulture), @"Galrotro.SmsProfileManager.SynchroniseTimeInterval");
            }
            return s;
        }
        
        /// <summary>
        /// Accepts only None and SimCard; any other value throws the same kind of exception as the
        /// other enum helpers.
        /// </summary>
        private string Write3_SynchroniseType(global::Galrotro.SmsProfileManager.SynchroniseType v) {
            string s = null;
            switch (v) {
                case global::Galrotro.SmsProfileManager.SynchroniseType.None: s = @"None"; break;
                case global::Galrotro.SmsProfileManager.SynchroniseType.SimCard: s = @"SimCard"; break;
                default: throw CreateInvalidEnumValueException(((long)(v)).ToString(System.Globalization.CultureInfo.InvariantCulture), @"Galrotro.SmsProfileManager.SynchroniseType");
            }
            return s;
        }
        
        /// <summary>
        /// Writes the inbox settings: the forwarding phone number as escaped text, followed by the
        /// two flags as "true" or "false".
        /// </summary>
        private void Write2_Inbox(string n, string ns, global::Galrotro.SmsProfileManager.Inbox o, bool isNullable, bool needType) {
            if ((o == null)) {
                if (isNullable) {
                    WriteNullTagLiteral(n, ns);
                }
                return;
            }
            if ((needType == false)) {
                System.Type t = o.GetType();
                if ((t != typeof(global::Galrotro.SmsProfileManager.Inbox))) {
                    throw CreateUnknownTypeException(o);
                }
            }
            WriteStartElement(n, ns, o, false, null);
            if (needType) WriteXsiType(@"Inbox", @"");
            WriteElementString(@"AutoForwardPhone", @"", ((string)o.@AutoForwardPhone));
            WriteElementStringRaw(@"LeaveCopyOnSIM", @"", System.Xml.XmlConvert.ToString(((bool)o.@LeaveCopyOnSIM)));
            WriteElementStringRaw(@"AutoForward", @"", System.Xml.XmlConvert.ToString(((bool)o.@AutoForward)));
            WriteEndElement(o);
        }
        
        /// <summary>
        /// Required override of the abstract base member; it registers no callbacks, so only the
        /// types handled by the methods above can be written.
        /// </summary>
        protected override void InitCallbacks() {
        }
    }
}
