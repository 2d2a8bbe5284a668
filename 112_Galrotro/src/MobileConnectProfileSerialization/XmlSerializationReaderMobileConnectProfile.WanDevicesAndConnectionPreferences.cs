/*
 * Turns the XML for one WAN device and for a set of connection preferences into Galrotro.Data
 * objects, using the reading helpers of System.Xml.Serialization.XmlSerializationReader.
 * Read11_WanDevice and Read7_ConnectionPreferences each read the attributes of one element and
 * then its child elements, filling a fresh object. Read7 calls Read6_ConnectionPreference once for
 * each ConnectionPreference child and adds each result to ConnectionSettingsList. Text for enum
 * members goes through small converters: exact-match switches for the enums that take one value,
 * and the cached name-to-number tables PreferredWanConnectionValues and SecurityValues for the
 * flag enums. Each of the three element readers expects the shared Reader to be on its element's
 * start tag, and on a normal return leaves it just past that element.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;
using Galrotro.Data;
namespace Galrotro.MobileConnectProfileSerialization {
    
    using System;
    
    public partial class XmlSerializationReaderMobileConnectProfile : System.Xml.Serialization.XmlSerializationReader {
        
        /// <summary>
        /// Builds a WanDevice from the element at the reader. Id, Index, IsDefault and LastIMSI
        /// come from attributes, and every other member comes from a child element. isNullable lets
        /// an xsi:nil element give null. checkType makes any xsi:type attribute present be checked
        /// against WanDevice in the id2_Item namespace. A member missing from the XML keeps
        /// whatever value the WanDevice constructor gave it.
        /// </summary>
        private Galrotro.Data.WanDevice Read11_WanDevice(bool isNullable, bool checkType) {
            // The xsi:type is read first, while the reader is still on the start tag and its
            // attributes are available. When checkType is false, xsi:type is never examined.
            System.Xml.XmlQualifiedName xsiType = checkType ? this.GetXsiType() : null;
            bool isNull = false;
            if (isNullable) {
                // ReadNull returns true only for an element marked xsi:nil, and in that case it
                // also moves past the element. The early null return therefore leaves the reader
                // where a full read would have left it.
                isNull = this.ReadNull();
            }
            // Names are compared by reference, not by string contents. A match therefore depends
            // on the id fields and the reader returning the same string instances from the
            // reader's name table. An xsi:type with another name or namespace fails the test.
            if (((checkType && (xsiType != null)) 
                        && (((object)(xsiType.Name) != (object)(this.id275_WanDevice)) 
                        || ((object)(xsiType.Namespace) != (object)(this.id2_Item))))) {
                // The exception describes the unexpected xsi:type. Because it is thrown here, no
                // partly built object is ever returned.
                throw this.CreateUnknownTypeException(xsiType);
            }
            // The type check comes before this test, so a nil element that carries a wrong
            // xsi:type throws instead of giving null.
            if (isNull) {
                return null;
            }
            // The object exists before any input is parsed, so members that never appear in the
            // XML keep their constructor values.
            Galrotro.Data.WanDevice o = new Galrotro.Data.WanDevice();
            // One flag per member, 23 in all. A member is accepted only the first time it appears;
            // a repeated attribute or element with the same name falls through to UnknownNode and
            // does not overwrite the first value. Slots 7, 9, 10 and 12 belong to the attributes
            // and the rest to child elements, so the slot order follows the member list, not
            // attributes first.
            bool[] paramsRead = new bool[23];
            // Visits each attribute of the start tag. Each branch tests its flag first, then the
            // local name, then the namespace.
            while (this.Reader.MoveToNextAttribute()) {
                if (!paramsRead[7] 
                            && ((object)(this.Reader.LocalName) == (object)(this.id50_Id))
                            && ((object)(this.Reader.NamespaceURI) == (object)(this.id2_Item))) {
                    // XmlConvert.ToGuid throws a FormatException for text that is not a valid
                    // GUID, which ends the whole read.
                    o.Id = System.Xml.XmlConvert.ToGuid(this.Reader.Value);
                    paramsRead[7] = true;
                }
                else if (!paramsRead[9] 
                            && ((object)(this.Reader.LocalName) == (object)(this.id140_Index))
                            && ((object)(this.Reader.NamespaceURI) == (object)(this.id2_Item))) {
                    // XmlConvert.ToInt32 throws a FormatException for text that is not an integer
                    // and an OverflowException outside Int32 range. For example, "42" gives 42,
                    // while "2147483648" throws.
                    o.Index = System.Xml.XmlConvert.ToInt32(this.Reader.Value);
                    paramsRead[9] = true;
                }
                else if (!paramsRead[10] 
                            && ((object)(this.Reader.LocalName) == (object)(this.id276_IsDefault))
                            && ((object)(this.Reader.NamespaceURI) == (object)(this.id2_Item))) {
                    // XmlConvert.ToBoolean accepts only the XML Schema forms true, false, 1 and 0.
                    // "True" or "yes" therefore throw a FormatException.
                    o.IsDefault = System.Xml.XmlConvert.ToBoolean(this.Reader.Value);
                    paramsRead[10] = true;
                }
                else if (!paramsRead[12] 
                            && ((object)(this.Reader.LocalName) == (object)(this.id277_LastIMSI))
                            && ((object)(this.Reader.NamespaceURI) == (object)(this.id2_Item))) {
                    // LastIMSI keeps the attribute text exactly as read, with no conversion.
                    o.LastIMSI = this.Reader.Value;
                    paramsRead[12] = true;
                }
                else if (!this.IsXmlnsAttribute(this.Reader.Name)) {
                    // Any other attribute that is not a namespace declaration goes to UnknownNode
                    // with the list of expected attribute names. Namespace declarations are passed
                    // over silently.
                    this.UnknownNode(((object)(o)), ":Id, :Index, :IsDefault, :LastIMSI");
                }
            }
            // Returns from the last attribute to the element node, because IsEmptyElement and
            // ReadStartElement below only work on the element itself.
            this.Reader.MoveToElement();
            // A self-closing element has no children. Skip moves past it, and the object is
            // returned with at most its attribute members set.
            if (this.Reader.IsEmptyElement) {
                this.Reader.Skip();
                return o;
            }
            // Consumes the start tag. MoveToContent then steps over whitespace, comments and
            // processing instructions, so the loop starts on the first child or on the end tag.
            this.Reader.ReadStartElement();
            this.Reader.MoveToContent();
            // whileIterations2 and readerCount2 are the state CheckReaderCount uses to notice a
            // loop in which the reader has stopped moving forward.
            int whileIterations2 = 0;
            int readerCount2 = this.ReaderCount;
            // Stops at this element's closing tag, or at NodeType None once the reader has run out
            // of input.
            while (((this.Reader.NodeType != System.Xml.XmlNodeType.EndElement) 
                        && (this.Reader.NodeType != System.Xml.XmlNodeType.None))) {
                // Only element children are matched against member names. Any other node left
                // after MoveToContent, such as stray text, goes to UnknownNode.
                if ((this.Reader.NodeType == System.Xml.XmlNodeType.Element)) {
                    if (!paramsRead[0] 
                                && ((object)(this.Reader.LocalName) == (object)(this.id278_ComPort))
                                && ((object)(this.Reader.NamespaceURI) == (object)(this.id2_Item))) {
                        // ReadElementString returns the element's text and moves past its end tag.
                        // An empty element gives an empty string, not null, and an element that
                        // holds child elements makes it throw.
                        o.ComPort = this.Reader.ReadElementString();
                        paramsRead[0] = true;
                    }
                    else if (!paramsRead[1] 
                                && ((object)(this.Reader.LocalName) == (object)(this.id279_Connectivity))
                                && ((object)(this.Reader.NamespaceURI) == (object)(this.id2_Item))) {
                        // The text must match one of the ConnectivityType names accepted by
                        // Read8_ConnectivityType exactly, or the read stops with an exception.
                        o.Connectivity = this.Read8_ConnectivityType(this.Reader.ReadElementString());
                        paramsRead[1] = true;
                    }
                    else if (!paramsRead[2] 
                                && ((object)(this.Reader.LocalName) == (object)(this.id280_DisableOnExit))
                                && ((object)(this.Reader.NamespaceURI) == (object)(this.id2_Item))) {
                        // The same XmlConvert.ToBoolean rules as for the attribute booleans apply:
                        // only true, false, 1 or 0.
                        o.DisableOnExit = System.Xml.XmlConvert.ToBoolean(this.Reader.ReadElementString());
                        paramsRead[2] = true;
                    }
                    else if (!paramsRead[3] 
                                && ((object)(this.Reader.LocalName) == (object)(this.id281_DriverVersion))
                                && ((object)(this.Reader.NamespaceURI) == (object)(this.id2_Item))) {
                        o.DriverVersion = this.Reader.ReadElementString();
                        paramsRead[3] = true;
                    }
                    else if (!paramsRead[4] 
                                && ((object)(this.Reader.LocalName) == (object)(this.id282_FirmwareVersion))
                                && ((object)(this.Reader.NamespaceURI) == (object)(this.id2_Item))) {
                        o.FirmwareVersion = this.Reader.ReadElementString();
                        paramsRead[4] = true;
                    }
                    else if (!paramsRead[5] 
                                && ((object)(this.Reader.LocalName) == (object)(this.id283_EnableOnStart))
                                && ((object)(this.Reader.NamespaceURI) == (object)(this.id2_Item))) {
                        o.EnableOnStart = System.Xml.XmlConvert.ToBoolean(this.Reader.ReadElementString());
                        paramsRead[5] = true;
                    }
                    else if (!paramsRead[6] 
                                && ((object)(this.Reader.LocalName) == (object)(this.id284_HardwareID))
                                && ((object)(this.Reader.NamespaceURI) == (object)(this.id2_Item))) {
                        o.HardwareID = this.Reader.ReadElementString();
                        paramsRead[6] = true;
                    }
                    else if (!paramsRead[8] 
                                && ((object)(this.Reader.LocalName) == (object)(this.id98_IMEI))
                                && ((object)(this.Reader.NamespaceURI) == (object)(this.id2_Item))) {
                        o.IMEI = this.Reader.ReadElementString();
                        paramsRead[8] = true;
                    }
                    else if (!paramsRead[11] 
                                && ((object)(this.Reader.LocalName) == (object)(this.id285_KeepDisabled))
                                && ((object)(this.Reader.NamespaceURI) == (object)(this.id2_Item))) {
                        // KeepDisabled follows the same boolean rules; an empty KeepDisabled
                        // element throws, because an empty string is not a valid boolean.
                        o.KeepDisabled = System.Xml.XmlConvert.ToBoolean(this.Reader.ReadElementString());
                        paramsRead[11] = true;
                    }
                    else if (!paramsRead[13] 
                                && ((object)(this.Reader.LocalName) == (object)(this.id286_Manufacturer))
                                && ((object)(this.Reader.NamespaceURI) == (object)(this.id2_Item))) {
                        o.Manufacturer = this.Reader.ReadElementString();
                        paramsRead[13] = true;
                    }
                    else if (!paramsRead[14] 
                                && ((object)(this.Reader.LocalName) == (object)(this.id287_Model))
                                && ((object)(this.Reader.NamespaceURI) == (object)(this.id2_Item))) {
                        o.Model = this.Reader.ReadElementString();
                        paramsRead[14] = true;
                    }
                    else if (!paramsRead[15] 
                                && ((object)(this.Reader.LocalName) == (object)(this.id37_Name))
                                && ((object)(this.Reader.NamespaceURI) == (object)(this.id2_Item))) {
                        // Name is matched through id37_Name, the same name field
                        // Read6_ConnectionPreference uses for its own Name.
                        o.Name = this.Reader.ReadElementString();
                        paramsRead[15] = true;
                    }
                    else if (!paramsRead[16] 
                                && ((object)(this.Reader.LocalName) == (object)(this.id288_PinCode))
                                && ((object)(this.Reader.NamespaceURI) == (object)(this.id2_Item))) {
                        // PinCode and Pin2Code are stored as plain strings, like the other text
                        // members; this code checks no format.
                        o.PinCode = this.Reader.ReadElementString();
                        paramsRead[16] = true;
                    }
                    else if (!paramsRead[17] 
                                && ((object)(this.Reader.LocalName) == (object)(this.id289_Pin2Code))
                                && ((object)(this.Reader.NamespaceURI) == (object)(this.id2_Item))) {
                        o.Pin2Code = this.Reader.ReadElementString();
                        paramsRead[17] = true;
                    }
                    else if (!paramsRead[18] 
                                && ((object)(this.Reader.LocalName) == (object)(this.id290_PreferredConnection))
                                && ((object)(this.Reader.NamespaceURI) == (object)(this.id2_Item))) {
                        // PreferredConnection and SuppConnPrefs share one converter and one table,
                        // so both accept space-separated flag names. For example, "GPRSonly
                        // G3only" gives 2 | 4 = 6.
                        o.PreferredConnection = this.Read9_PreferredWanConnection(this.Reader.ReadElementString());
                        paramsRead[18] = true;
                    }
                    else if (!paramsRead[19] 
                                && ((object)(this.Reader.LocalName) == (object)(this.id291_SavePin))
                                && ((object)(this.Reader.NamespaceURI) == (object)(this.id2_Item))) {
                        o.SavePin = System.Xml.XmlConvert.ToBoolean(this.Reader.ReadElementString());
                        paramsRead[19] = true;
                    }
                    else if (!paramsRead[20] 
                                && ((object)(this.Reader.LocalName) == (object)(this.id292_SuppConnPrefs))
                                && ((object)(this.Reader.NamespaceURI) == (object)(this.id2_Item))) {
                        // SuppConnPrefs uses the same flag table as PreferredConnection, so an
                        // unknown name in its list makes the read throw.
                        o.SuppConnPrefs = this.Read9_PreferredWanConnection(this.Reader.ReadElementString());
                        paramsRead[20] = true;
                    }
                    else if (!paramsRead[21] 
                                && ((object)(this.Reader.LocalName) == (object)(this.id55_Type))
                                && ((object)(this.Reader.NamespaceURI) == (object)(this.id2_Item))) {
                        // Type goes through Read10_DeviceType, which accepts exactly one
                        // DeviceType name.
                        o.Type = this.Read10_DeviceType(this.Reader.ReadElementString());
                        paramsRead[21] = true;
                    }
                    else if (!paramsRead[22] 
                                && ((object)(this.Reader.LocalName) == (object)(this.id293_IsNdis62))
                                && ((object)(this.Reader.NamespaceURI) == (object)(this.id2_Item))) {
                        // IsNdis62 is the last member in the slot table (slot 22) and follows the
                        // usual boolean rules.
                        o.IsNdis62 = System.Xml.XmlConvert.ToBoolean(this.Reader.ReadElementString());
                        paramsRead[22] = true;
                    }
                    else {
                        // An unexpected element name, or a second occurrence of a member already
                        // read, goes to UnknownNode. UnknownNode reports it with the expected
                        // names and skips the element.
                        this.UnknownNode(((object)(o)), ":ComPort, :Connectivity, :DisableOnExit, :DriverVersion, :FirmwareVersion, :EnableOnStart, :HardwareID, :IMEI, :KeepDisabled, :Manufacturer, :Model, :Name, :PinCode, :Pin2Code, :PreferredConnection, :SavePin, :SuppConnPrefs, :Type, :IsNdis62");
                    }
                }
                else {
                    // Non-element content among the children, such as text, is reported and
                    // skipped in the same way.
                    this.UnknownNode(((object)(o)), ":ComPort, :Connectivity, :DisableOnExit, :DriverVersion, :FirmwareVersion, :EnableOnStart, :HardwareID, :IMEI, :KeepDisabled, :Manufacturer, :Model, :Name, :PinCode, :Pin2Code, :PreferredConnection, :SavePin, :SuppConnPrefs, :Type, :IsNdis62");
                }
                // Steps over whitespace or comments so the loop condition sees the next element or
                // the closing tag.
                this.Reader.MoveToContent();
                // Lets the base class catch a loop in which the reader no longer moves forward,
                // which would otherwise never end.
                this.CheckReaderCount(ref whileIterations2, ref readerCount2);
            }
            // Consumes this element's closing tag, so the caller's loop resumes on the next
            // sibling.
            ReadEndElement();
            return o;
        }
        
        /// <summary>
        /// Maps a DeviceType name to its enum value by exact, case-sensitive comparison. Other
        /// casing, surrounding whitespace or an empty string all reach the default branch.
        /// </summary>
        private Galrotro.Data.DeviceType Read10_DeviceType(string s) {
            switch (s) {
                case @"None":
                    return Galrotro.Data.DeviceType.None;
                case @"PCdatacard":
                    return Galrotro.Data.DeviceType.PCdatacard;
                case @"MobilePhone":
                    return Galrotro.Data.DeviceType.MobilePhone;
                case @"Embedded":
                    return Galrotro.Data.DeviceType.Embedded;
                case @"Wlan":
                    return Galrotro.Data.DeviceType.Wlan;
                case @"Modem":
                    return Galrotro.Data.DeviceType.Modem;
                case @"ISDN":
                    return Galrotro.Data.DeviceType.ISDN;
                case @"DialUp":
                    return Galrotro.Data.DeviceType.DialUp;
                default:
                    // The exception names the bad text and the target enum. Because it is thrown,
                    // bad input never yields a DeviceType value.
                    throw this.CreateUnknownConstantException(s, typeof(Galrotro.Data.DeviceType));
            }
        }
        
        /// <summary>
        /// Name-to-value table for the PreferredWanConnection flags, built on first use and kept in
        /// _PreferredWanConnectionValues for the life of this reader. The entries are boxed long
        /// values, the type XmlSerializationReader.ToEnum reads from the table and combines.
        /// </summary>
        internal System.Collections.Hashtable PreferredWanConnectionValues {
            get {
                // The table is built only on the first call; later calls return the same instance.
                if ((this._PreferredWanConnectionValues == null)) {
                    System.Collections.Hashtable h = new System.Collections.Hashtable();
                    // Every name except NotSupported is a separate single bit, so any combination
                    // of names gives a unique sum. NotSupported is 0 and changes nothing when
                    // listed with other names.
                    h.Add(@"NotSupported", ((long)(0)));
                    h.Add(@"Default", ((long)(1)));
                    h.Add(@"GPRSonly", ((long)(2)));
                    h.Add(@"G3only", ((long)(4)));
                    h.Add(@"GPRSpreferred", ((long)(8)));
                    h.Add(@"G3preferred", ((long)(16)));
                    h.Add(@"G4G3only", ((long)(32)));
                    h.Add(@"G4only", ((long)(64)));
                    h.Add(@"G4preferred", ((long)(128)));
                    this._PreferredWanConnectionValues = h;
                }
                return this._PreferredWanConnectionValues;
            }
        }
        
        /// <summary>
        /// Converts text through XmlSerializationReader.ToEnum, which takes a space-separated list
        /// of names and ORs their values. For example, "G4preferred" gives 128 and "G3only G4only"
        /// gives 4 | 64 = 68. A name missing from the table makes it throw, and the resulting long
        /// is cast to PreferredWanConnection.
        /// </summary>
        private Galrotro.Data.PreferredWanConnection Read9_PreferredWanConnection(string s) {
            return ((Galrotro.Data.PreferredWanConnection)(System.Xml.Serialization.XmlSerializationReader.ToEnum(s, this.PreferredWanConnectionValues, "global::Galrotro.Data.PreferredWanConnection")));
        }
        
        /// <summary>
        /// Uses the same exact-match scheme as Read10_DeviceType, for ConnectivityType. Seven names
        /// are accepted; any other text throws.
        /// </summary>
        private Galrotro.Data.ConnectivityType Read8_ConnectivityType(string s) {
            switch (s) {
                case @"Unknown":
                    return Galrotro.Data.ConnectivityType.Unknown;
                case @"PCMCIA":
                    return Galrotro.Data.ConnectivityType.PCMCIA;
                case @"Embedded":
                    return Galrotro.Data.ConnectivityType.Embedded;
                case @"Bluetooth":
                    return Galrotro.Data.ConnectivityType.Bluetooth;
                case @"Irda":
                    return Galrotro.Data.ConnectivityType.Irda;
                case @"Serial":
                    return Galrotro.Data.ConnectivityType.Serial;
                case @"USB":
                    return Galrotro.Data.ConnectivityType.USB;
                default:
                    throw this.CreateUnknownConstantException(s, typeof(Galrotro.Data.ConnectivityType));
            }
        }
        
        /// <summary>
        /// Builds a ConnectionPreferences from a Modified attribute, an IdCounter child and any
        /// number of ConnectionPreference children, which are collected into
        /// ConnectionSettingsList. isNullable and checkType work as in Read11_WanDevice, with
        /// xsi:type compared against ConnectionPreferences.
        /// </summary>
        private Galrotro.Data.ConnectionPreferences Read7_ConnectionPreferences(bool isNullable, bool checkType) {
            System.Xml.XmlQualifiedName xsiType = checkType ? this.GetXsiType() : null;
            bool isNull = false;
            if (isNullable) {
                isNull = this.ReadNull();
            }
            if (((checkType && (xsiType != null)) 
                        && (((object)(xsiType.Name) != (object)(this.id294_ConnectionPreferences)) 
                        || ((object)(xsiType.Namespace) != (object)(this.id2_Item))))) {
                throw this.CreateUnknownTypeException(xsiType);
            }
            if (isNull) {
                return null;
            }
            Galrotro.Data.ConnectionPreferences o = new Galrotro.Data.ConnectionPreferences();
            // Makes sure there is a list to add to. If the constructor already created one, that
            // list is kept and new items go after anything it holds.
            if ((o.ConnectionSettingsList == null)) {
                o.ConnectionSettingsList = new System.Collections.Generic.List<Galrotro.Data.ConnectionPreference> ();
            }
            // The local variable refers to the same list object as o.ConnectionSettingsList, so
            // adding through it fills the property directly.
            System.Collections.Generic.List<Galrotro.Data.ConnectionPreference> connectionSettingsList = ((System.Collections.Generic.List<Galrotro.Data.ConnectionPreference>)(o.ConnectionSettingsList));
            // Slot 0 guards IdCounter and slot 2 guards Modified. ConnectionPreference has no slot
            // because it may appear any number of times.
            bool[] paramsRead = new bool[3];
            while (this.Reader.MoveToNextAttribute()) {
                if (!paramsRead[2] 
                            && ((object)(this.Reader.LocalName) == (object)(this.id265_Modified))
                            && ((object)(this.Reader.NamespaceURI) == (object)(this.id2_Item))) {
                    // Modified must be true, false, 1 or 0.
                    o.Modified = System.Xml.XmlConvert.ToBoolean(this.Reader.Value);
                    paramsRead[2] = true;
                }
                else if (!this.IsXmlnsAttribute(this.Reader.Name)) {
                    this.UnknownNode(((object)(o)), ":Modified");
                }
            }
            this.Reader.MoveToElement();
            // A self-closing ConnectionPreferences element returns with only Modified applied and
            // an empty or unchanged list.
            if (this.Reader.IsEmptyElement) {
                this.Reader.Skip();
                return o;
            }
            // From here the pattern matches Read11_WanDevice: consume the start tag, loop over the
            // children up to the end tag, then ReadEndElement.
            this.Reader.ReadStartElement();
            this.Reader.MoveToContent();
            int whileIterations2 = 0;
            int readerCount2 = this.ReaderCount;
            while (((this.Reader.NodeType != System.Xml.XmlNodeType.EndElement) 
                        && (this.Reader.NodeType != System.Xml.XmlNodeType.None))) {
                if ((this.Reader.NodeType == System.Xml.XmlNodeType.Element)) {
                    if (!paramsRead[0] 
                                && ((object)(this.Reader.LocalName) == (object)(this.id295_IdCounter))
                                && ((object)(this.Reader.NamespaceURI) == (object)(this.id2_Item))) {
                        // IdCounter is parsed as Int32. A second IdCounter element is not read
                        // again but goes to UnknownNode.
                        o.IdCounter = System.Xml.XmlConvert.ToInt32(this.Reader.ReadElementString());
                        paramsRead[0] = true;
                    }
                    else if (((object)(this.Reader.LocalName) == (object)(this.id296_ConnectionPreference))
                                && ((object)(this.Reader.NamespaceURI) == (object)(this.id2_Item))) {
                        if ((connectionSettingsList == null)) {
                            this.Reader.Skip();
                        }
                        else {
                            // Each ConnectionPreference child is read with isNullable false and
                            // checkType true. xsi:nil is therefore not honoured, but a mismatched
                            // xsi:type throws. Items keep document order: three children give a
                            // list of three in the same order.
                            connectionSettingsList.Add(this.Read6_ConnectionPreference(false, true));
                        }
                    }
                    else {
                        // Any element other than IdCounter or ConnectionPreference is reported and
                        // skipped.
                        this.UnknownNode(((object)(o)), ":IdCounter, :ConnectionPreference");
                    }
                }
                else {
                    this.UnknownNode(((object)(o)), ":IdCounter, :ConnectionPreference");
                }
                this.Reader.MoveToContent();
                this.CheckReaderCount(ref whileIterations2, ref readerCount2);
            }
            // Consumes the closing tag of ConnectionPreferences.
            ReadEndElement();
            return o;
        }
        
        /// <summary>
        /// Builds one ConnectionPreference. The attributes APN, Pass and User fill ApnName, Pass
        /// and User, and 26 child elements fill the other members. The enum-typed members go
        /// through Read1_AccountType, Read2_ConnectionBehaviour, Read3_Security and Read4_Allowed.
        /// </summary>
        private Galrotro.Data.ConnectionPreference Read6_ConnectionPreference(bool isNullable, bool checkType) {
            System.Xml.XmlQualifiedName xsiType = checkType ? this.GetXsiType() : null;
            bool isNull = false;
            if (isNullable) {
                isNull = this.ReadNull();
            }
            if (((checkType && (xsiType != null)) 
                        && (((object)(xsiType.Name) != (object)(this.id296_ConnectionPreference)) 
                        || ((object)(xsiType.Namespace) != (object)(this.id2_Item))))) {
                throw this.CreateUnknownTypeException(xsiType);
            }
            if (isNull) {
                return null;
            }
            Galrotro.Data.ConnectionPreference o = new Galrotro.Data.ConnectionPreference();
            // 29 slots: attributes use 1, 13 and 26, and elements use the others. Each member can
            // be set only once per element.
            bool[] paramsRead = new bool[29];
            while (this.Reader.MoveToNextAttribute()) {
                if (!paramsRead[1] 
                            && ((object)(this.Reader.LocalName) == (object)(this.id297_APN))
                            && ((object)(this.Reader.NamespaceURI) == (object)(this.id2_Item))) {
                    // The attribute is named APN, but its text is stored in ApnName unchanged.
                    o.ApnName = this.Reader.Value;
                    paramsRead[1] = true;
                }
                else if (!paramsRead[13] 
                            && ((object)(this.Reader.LocalName) == (object)(this.id298_Pass))
                            && ((object)(this.Reader.NamespaceURI) == (object)(this.id2_Item))) {
                    // Pass and User take the attribute text with no further conversion in this
                    // code.
                    o.Pass = this.Reader.Value;
                    paramsRead[13] = true;
                }
                else if (!paramsRead[26] 
                            && ((object)(this.Reader.LocalName) == (object)(this.id299_User))
                            && ((object)(this.Reader.NamespaceURI) == (object)(this.id2_Item))) {
                    o.User = this.Reader.Value;
                    paramsRead[26] = true;
                }
                else if (!this.IsXmlnsAttribute(this.Reader.Name)) {
                    this.UnknownNode(((object)(o)), ":APN, :Pass, :User");
                }
            }
            this.Reader.MoveToElement();
            if (this.Reader.IsEmptyElement) {
                // A self-closing ConnectionPreference returns with only its attributes applied.
                this.Reader.Skip();
                return o;
            }
            this.Reader.ReadStartElement();
            this.Reader.MoveToContent();
            int whileIterations2 = 0;
            int readerCount2 = this.ReaderCount;
            while (((this.Reader.NodeType != System.Xml.XmlNodeType.EndElement) 
                        && (this.Reader.NodeType != System.Xml.XmlNodeType.None))) {
                if ((this.Reader.NodeType == System.Xml.XmlNodeType.Element)) {
                    if (!paramsRead[0] 
                                && ((object)(this.Reader.LocalName) == (object)(this.id300_Account))
                                && ((object)(this.Reader.NamespaceURI) == (object)(this.id2_Item))) {
                        // Account receives the value Read1_AccountType returns for the element's
                        // text.
                        o.Account = this.Read1_AccountType(this.Reader.ReadElementString());
                        paramsRead[0] = true;
                    }
                    else if (!paramsRead[2] 
                                && ((object)(this.Reader.LocalName) == (object)(this.id301_AutoConnectToVPN))
                                && ((object)(this.Reader.NamespaceURI) == (object)(this.id2_Item))) {
                        o.AutoConnectToVPN = System.Xml.XmlConvert.ToBoolean(this.Reader.ReadElementString());
                        paramsRead[2] = true;
                    }
                    else if (!paramsRead[3] 
                                && ((object)(this.Reader.LocalName) == (object)(this.id302_ConnectionBehaviour))
                                && ((object)(this.Reader.NamespaceURI) == (object)(this.id2_Item))) {
                        // ConnectionBehaviour accepts only NotSet, Automatic, Confirmed or Manual,
                        // through Read2_ConnectionBehaviour.
                        o.ConnectionBehaviour = this.Read2_ConnectionBehaviour(this.Reader.ReadElementString());
                        paramsRead[3] = true;
                    }
                    else if (!paramsRead[4] 
                                && ((object)(this.Reader.LocalName) == (object)(this.id271_HomeOpId))
                                && ((object)(this.Reader.NamespaceURI) == (object)(this.id2_Item))) {
                        // HomeOpId is matched through id271_HomeOpId and stored as plain text.
                        o.HomeOpId = this.Reader.ReadElementString();
                        paramsRead[4] = true;
                    }
                    else if (!paramsRead[5] 
                                && ((object)(this.Reader.LocalName) == (object)(this.id303_InteractivePass))
                                && ((object)(this.Reader.NamespaceURI) == (object)(this.id2_Item))) {
                        o.InteractivePass = this.Reader.ReadElementString();
                        paramsRead[5] = true;
                    }
                    else if (!paramsRead[6] 
                                && ((object)(this.Reader.LocalName) == (object)(this.id304_InteractiveUser))
                                && ((object)(this.Reader.NamespaceURI) == (object)(this.id2_Item))) {
                        o.InteractiveUser = this.Reader.ReadElementString();
                        paramsRead[6] = true;
                    }
                    else if (!paramsRead[7] 
                                && ((object)(this.Reader.LocalName) == (object)(this.id305_IpAddress))
                                && ((object)(this.Reader.NamespaceURI) == (object)(this.id2_Item))) {
                        o.IpAddress = this.Reader.ReadElementString();
                        paramsRead[7] = true;
                    }
                    else if (!paramsRead[8] 
                                && ((object)(this.Reader.LocalName) == (object)(this.id37_Name))
                                && ((object)(this.Reader.NamespaceURI) == (object)(this.id2_Item))) {
                        o.Name = this.Reader.ReadElementString();
                        paramsRead[8] = true;
                    }
                    else if (!paramsRead[9] 
                                && ((object)(this.Reader.LocalName) == (object)(this.id306_DnsSuffix))
                                && ((object)(this.Reader.NamespaceURI) == (object)(this.id2_Item))) {
                        o.DnsSuffix = this.Reader.ReadElementString();
                        paramsRead[9] = true;
                    }
                    else if (!paramsRead[10] 
                                && ((object)(this.Reader.LocalName) == (object)(this.id307_NetBios))
                                && ((object)(this.Reader.NamespaceURI) == (object)(this.id2_Item))) {
                        // NetBios, FilePrinterShare and ClientMsNet are booleans and follow
                        // XmlConvert.ToBoolean rules.
                        o.NetBios = System.Xml.XmlConvert.ToBoolean(this.Reader.ReadElementString());
                        paramsRead[10] = true;
                    }
                    else if (!paramsRead[11] 
                                && ((object)(this.Reader.LocalName) == (object)(this.id308_FilePrinterShare))
                                && ((object)(this.Reader.NamespaceURI) == (object)(this.id2_Item))) {
                        o.FilePrinterShare = System.Xml.XmlConvert.ToBoolean(this.Reader.ReadElementString());
                        paramsRead[11] = true;
                    }
                    else if (!paramsRead[12] 
                                && ((object)(this.Reader.LocalName) == (object)(this.id309_ClientMsNet))
                                && ((object)(this.Reader.NamespaceURI) == (object)(this.id2_Item))) {
                        o.ClientMsNet = System.Xml.XmlConvert.ToBoolean(this.Reader.ReadElementString());
                        paramsRead[12] = true;
                    }
                    else if (!paramsRead[14] 
                                && ((object)(this.Reader.LocalName) == (object)(this.id310_PrimaryDNS))
                                && ((object)(this.Reader.NamespaceURI) == (object)(this.id2_Item))) {
                        o.PrimaryDNS = this.Reader.ReadElementString();
                        paramsRead[14] = true;
                    }
                    else if (!paramsRead[15] 
                                && ((object)(this.Reader.LocalName) == (object)(this.id311_PrimaryWINS))
                                && ((object)(this.Reader.NamespaceURI) == (object)(this.id2_Item))) {
                        o.PrimaryWINS = this.Reader.ReadElementString();
                        paramsRead[15] = true;
                    }
                    else if (!paramsRead[16] 
                                && ((object)(this.Reader.LocalName) == (object)(this.id312_RememberPassword))
                                && ((object)(this.Reader.NamespaceURI) == (object)(this.id2_Item))) {
                        o.RememberPassword = System.Xml.XmlConvert.ToBoolean(this.Reader.ReadElementString());
                        paramsRead[16] = true;
                    }
                    else if (!paramsRead[17] 
                                && ((object)(this.Reader.LocalName) == (object)(this.id313_RequestAuthentDetails))
                                && ((object)(this.Reader.NamespaceURI) == (object)(this.id2_Item))) {
                        o.RequestAuthentDetails = System.Xml.XmlConvert.ToBoolean(this.Reader.ReadElementString());
                        paramsRead[17] = true;
                    }
                    else if (!paramsRead[18] 
                                && ((object)(this.Reader.LocalName) == (object)(this.id314_SecondaryDNS))
                                && ((object)(this.Reader.NamespaceURI) == (object)(this.id2_Item))) {
                        o.SecondaryDNS = this.Reader.ReadElementString();
                        paramsRead[18] = true;
                    }
                    else if (!paramsRead[19] 
                                && ((object)(this.Reader.LocalName) == (object)(this.id315_SecondaryWINS))
                                && ((object)(this.Reader.NamespaceURI) == (object)(this.id2_Item))) {
                        o.SecondaryWINS = this.Reader.ReadElementString();
                        paramsRead[19] = true;
                    }
                    else if (!paramsRead[20] 
                                && ((object)(this.Reader.LocalName) == (object)(this.id316_Security))
                                && ((object)(this.Reader.NamespaceURI) == (object)(this.id2_Item))) {
                        // Security may list several flag names separated by spaces; SecurityValues
                        // defines how the names combine.
                        o.Security = this.Read3_Security(this.Reader.ReadElementString());
                        paramsRead[20] = true;
                    }
                    else if (!paramsRead[21] 
                                && ((object)(this.Reader.LocalName) == (object)(this.id317_SortOrder))
                                && ((object)(this.Reader.NamespaceURI) == (object)(this.id2_Item))) {
                        // SortOrder and PreferenceId are Int32 values parsed with
                        // XmlConvert.ToInt32, so text that is not a number, or is out of range,
                        // throws.
                        o.SortOrder = System.Xml.XmlConvert.ToInt32(this.Reader.ReadElementString());
                        paramsRead[21] = true;
                    }
                    else if (!paramsRead[22] 
                                && ((object)(this.Reader.LocalName) == (object)(this.id318_UseAuthentication))
                                && ((object)(this.Reader.NamespaceURI) == (object)(this.id2_Item))) {
                        o.UseAuthentication = System.Xml.XmlConvert.ToBoolean(this.Reader.ReadElementString());
                        paramsRead[22] = true;
                    }
                    else if (!paramsRead[23] 
                                && ((object)(this.Reader.LocalName) == (object)(this.id319_UseManualDNS))
                                && ((object)(this.Reader.NamespaceURI) == (object)(this.id2_Item))) {
                        o.UseManualDNS = System.Xml.XmlConvert.ToBoolean(this.Reader.ReadElementString());
                        paramsRead[23] = true;
                    }
                    else if (!paramsRead[24] 
                                && ((object)(this.Reader.LocalName) == (object)(this.id320_UseManualIpAddress))
                                && ((object)(this.Reader.NamespaceURI) == (object)(this.id2_Item))) {
                        o.UseManualIpAddress = System.Xml.XmlConvert.ToBoolean(this.Reader.ReadElementString());
                        paramsRead[24] = true;
                    }
                    else if (!paramsRead[25] 
                                && ((object)(this.Reader.LocalName) == (object)(this.id321_UseManualWINS))
                                && ((object)(this.Reader.NamespaceURI) == (object)(this.id2_Item))) {
                        o.UseManualWINS = System.Xml.XmlConvert.ToBoolean(this.Reader.ReadElementString());
                        paramsRead[25] = true;
                    }
                    else if (!paramsRead[27] 
                                && ((object)(this.Reader.LocalName) == (object)(this.id322_UseWebSession))
                                && ((object)(this.Reader.NamespaceURI) == (object)(this.id2_Item))) {
                        // UseWebSession is an Allowed value, not a boolean, so its text must be
                        // one of the Allowed names rather than true or false.
                        o.UseWebSession = this.Read4_Allowed(this.Reader.ReadElementString());
                        paramsRead[27] = true;
                    }
                    else if (!paramsRead[28] 
                                && ((object)(this.Reader.LocalName) == (object)(this.id323_PreferenceId))
                                && ((object)(this.Reader.NamespaceURI) == (object)(this.id2_Item))) {
                        o.PreferenceId = System.Xml.XmlConvert.ToInt32(this.Reader.ReadElementString());
                        paramsRead[28] = true;
                    }
                    else {
                        // An unknown or repeated child element is reported with the expected names
                        // and skipped.
                        this.UnknownNode(((object)(o)), ":Account, :AutoConnectToVPN, :ConnectionBehaviour, :HomeOpId, :InteractivePass, :InteractiveUser, :IpAddress, :Name, :DnsSuffix, :NetBios, :FilePrinterShare, :ClientMsNet, :PrimaryDNS, :PrimaryWINS, :RememberPassword, :RequestAuthentDetails, :SecondaryDNS, :SecondaryWINS, :Security, :SortOrder, :UseAuthentication, :UseManualDNS, :UseManualIpAddress, :UseManualWINS, :UseWebSession, :PreferenceId");
                    }
                }
                else {
                    this.UnknownNode(((object)(o)), ":Account, :AutoConnectToVPN, :ConnectionBehaviour, :HomeOpId, :InteractivePass, :InteractiveUser, :IpAddress, :Name, :DnsSuffix, :NetBios, :FilePrinterShare, :ClientMsNet, :PrimaryDNS, :PrimaryWINS, :RememberPassword, :RequestAuthentDetails, :SecondaryDNS, :SecondaryWINS, :Security, :SortOrder, :UseAuthentication, :UseManualDNS, :UseManualIpAddress, :UseManualWINS, :UseWebSession, :PreferenceId");
                }
                this.Reader.MoveToContent();
                this.CheckReaderCount(ref whileIterations2, ref readerCount2);
            }
            ReadEndElement();
            return o;
        }
        
        /// <summary>
        /// Exact-match mapping for Allowed. The throw after the switch is reached only when no case
        /// has returned, which has the same effect as a default branch.
        /// </summary>
        private Galrotro.Data.Allowed Read4_Allowed(string s) {
            switch (s) {
                case @"NotSet":
                    return Galrotro.Data.Allowed.NotSet;
                case @"OwnNetworkOnly":
                    return Galrotro.Data.Allowed.OwnNetworkOnly;
                case @"OtherNetworksOnly":
                    return Galrotro.Data.Allowed.OtherNetworksOnly;
                case @"AllNetworks":
                    return Galrotro.Data.Allowed.AllNetworks;
            }
            throw this.CreateUnknownConstantException(s, typeof(Galrotro.Data.Allowed));
        }
        
        /// <summary>
        /// Table for the Security flags, built once and kept in _SecurityValues. PAP through
        /// UseMyWindowsName are single bits. Default is 47 = 1 + 2 + 4 + 8 + 32, the PAP, SPAP,
        /// CHAP, MSCHAP and MSCHAPv2 bits. DefaultVista is 37 = 1 + 4 + 32, the PAP, CHAP and
        /// MSCHAPv2 bits. DefaultWin7 shares the value 0 with None.
        /// </summary>
        internal System.Collections.Hashtable SecurityValues {
            get {
                if ((this._SecurityValues == null)) {
                    System.Collections.Hashtable h = new System.Collections.Hashtable();
                    h.Add(@"None", ((long)(0)));
                    h.Add(@"PAP", ((long)(1)));
                    h.Add(@"SPAP", ((long)(2)));
                    h.Add(@"CHAP", ((long)(4)));
                    h.Add(@"MSCHAP", ((long)(8)));
                    h.Add(@"OldMSCHAP", ((long)(16)));
                    h.Add(@"MSCHAPv2", ((long)(32)));
                    h.Add(@"UseMyWindowsName", ((long)(64)));
                    h.Add(@"Default", ((long)(47)));
                    h.Add(@"DefaultVista", ((long)(37)));
                    h.Add(@"DefaultWin7", ((long)(0)));
                    this._SecurityValues = h;
                }
                return this._SecurityValues;
            }
        }
        
        /// <summary>
        /// Converts Security text with ToEnum. For example, "PAP CHAP" gives 1 | 4 = 5, "Default
        /// MSCHAPv2" stays 47 because bit 32 is already set, and None and DefaultWin7 both give 0.
        /// </summary>
        private Galrotro.Data.Security Read3_Security(string s) {
            return ((Galrotro.Data.Security)(System.Xml.Serialization.XmlSerializationReader.ToEnum(s, this.SecurityValues, "global::Galrotro.Data.Security")));
        }
        
        /// <summary>
        /// Exact-match mapping for ConnectionBehaviour, with four names. Text that matches none of
        /// them leaves the switch and reaches the throw.
        /// </summary>
        private Galrotro.Data.ConnectionBehaviour Read2_ConnectionBehaviour(string s) {
            switch (s) {
                case @"NotSet":
                    return Galrotro.Data.ConnectionBehaviour.NotSet;
                case @"Automatic":
                    return Galrotro.Data.ConnectionBehaviour.Automatic;
                case @"Confirmed":
                    return Galrotro.Data.ConnectionBehaviour.Confirmed;
                case @"Manual":
                    return Galrotro.Data.ConnectionBehaviour.Manual;
            }
            throw this.CreateUnknownConstantException(s, typeof(Galrotro.Data.ConnectionBehaviour));
        }
        
        /// <summary>
        /// Registers no read callbacks. XmlSerializationReader declares InitCallbacks abstract, so
        /// the override must exist even though it is empty.
        /// </summary>
        protected override void InitCallbacks() {
        }
    }
}
