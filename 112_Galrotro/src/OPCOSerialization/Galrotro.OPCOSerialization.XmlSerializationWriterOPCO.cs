/*
 * Turns an OPCO configuration object and everything it holds into one XML document, using the
 * writing helpers of the base XmlSerializationWriter. The public Write101_OPCO starts the document
 * and passes the root to Write100_OPCO, which opens the OPCO element and calls one private writer
 * per section in a fixed order. Each writer follows the same shape: check for null, check the
 * exact runtime type, open its element, write attributes, write child elements and lists, and
 * close the element. Enum values go through small mapping methods that return the text for a known
 * member or throw; three of them also accept combined flag values. The class keeps no fields, so
 * the element tree exists only as the nesting of these calls.
 */
namespace Galrotro.OPCOSerialization {
    using System.Xml;
    using System.Xml.Serialization;
    using System.Collections;
    using System.Xml.Schema;
    using System;
    
    
    /// <summary>
    /// Every private writer takes an element name n, a namespace ns, the object, an isNullable flag
    /// and a needType flag. Every call inside this class passes the empty string as ns and false
    /// for both flags, except the root call, which passes isNullable true. So a null child leaves
    /// no element at all, no xsi:type attribute is ever written, and an object of a derived class
    /// is rejected. Writers for shared types, such as plugins, message boxes, anchor points,
    /// localisation lists and property sets, are reused at several depths under different element
    /// names chosen by their callers.
    /// </summary>
    public class XmlSerializationWriterOPCO : System.Xml.Serialization.XmlSerializationWriter {
        
        /// <summary>
        /// Public entry point; the caller passes the whole configuration as object. A null argument
        /// still gives a complete document: a single empty OPCO element marked xsi:nil, which a
        /// reader can tell apart from a missing element. A non-null argument is cast to OPCO. An
        /// object of an unrelated class therefore fails here with InvalidCastException. A subclass
        /// of OPCO passes the cast but is rejected one step later by the exact type check in
        /// Write100_OPCO.
        /// </summary>
        public void Write101_OPCO(object o) {
            // The document start is written before the null check, so the nil form and the full
            // form begin the same way.
            this.WriteStartDocument();
            // Returning right after the nil element ends the document with the root alone; none of
            // the section writers run.
            if ((o == null)) {
                this.WriteNullTagLiteral("OPCO", "");
                return;
            }
            // Called only on the non-null path, just before the root element opens. It prepares
            // the base writer's record of objects whose elements are still open. WriteStartElement
            // and WriteEndElement(o) in every writer below add and remove entries in that record,
            // and that pairing is how an object nested inside itself is caught.
            this.TopLevelElement();
            // isNullable is true only in this call, but the null case has already been handled
            // above, so the nil branch inside Write100_OPCO is not reached from here. needType
            // false means the root must be exactly OPCO.
            this.Write100_OPCO("OPCO", "", ((global::Galrotro.Data.OPCO)o), true, false);
        }
        
        /// <summary>
        /// Writes the root element and its sections. Each property goes to the writer for its
        /// declared type, and each writer returns without output when its property is null. An OPCO
        /// with only BuildVersionInfo set therefore becomes an OPCO element with a single
        /// BuildVersionInfo child. Element names come from the string arguments, not from the
        /// property names: ApnList becomes APNs, OpcoButtons holds the program list, and
        /// DialUpSettings holds the dial-up definition. The call order is the element order in the
        /// document, so moving a line moves that section.
        /// </summary>
        private void Write100_OPCO(string n, string ns, global::Galrotro.Data.OPCO o, bool isNullable, bool needType) {
            // This null guard is repeated in every writer because callers hand over properties
            // without checking them. With isNullable false a null gives no output; with true it
            // gives an element marked xsi:nil.
            if ((((object)o) == null)) {
                if (isNullable) {
                    this.WriteNullTagLiteral(n, ns);
                }
                return;
            }
            // needType false means the declared type is expected exactly. GetType is compared with
            // a single Type by equality, not by assignability, so even a class derived from OPCO
            // ends in CreateUnknownTypeException instead of being written in its base shape.
            if ((needType == false)) {
                System.Type t = o.GetType();
                if ((t != typeof(global::Galrotro.Data.OPCO))) {
                    throw this.CreateUnknownTypeException(o);
                }
            }
            // The object is handed to WriteStartElement here and again to WriteEndElement(o) at
            // the end. Between those two calls, meeting the same object again inside its own
            // subtree makes the base writer throw a circular-reference error rather than recurse
            // without end. The final false asks for no forced namespace prefix.
            this.WriteStartElement(n, ns, o, false);
            // Reached only when needType is true. No call in this class passes true, so no
            // xsi:type attribute appears in the output of any writer.
            if (needType) {
                this.WriteXsiType("OPCO", "");
            }
            // BuildVersionInfo is the first child and Registration is the last. Every section is
            // called with isNullable false and needType false, so a missing section is left out
            // rather than marked nil, and a section of a derived class throws.
            this.Write2_BuildVersion("BuildVersionInfo", "", ((global::Galrotro.Data.OPCO)o).BuildVersionInfo, false, false);
            this.Write7_OpcoEntry("OpcoData", "", ((global::Galrotro.Data.OPCO)o).OpcoData, false, false);
            this.Write8_Feature("Features", "", ((global::Galrotro.Data.OPCO)o).Features, false, false);
            this.Write16_Apns("APNs", "", ((global::Galrotro.Data.OPCO)o).ApnList, false, false);
            this.Write19_Shortcuts("Shortcuts", "", ((global::Galrotro.Data.OPCO)o).ShortcutList, false, false);
            this.Write21_DisplayName("DisplayNames", "", ((global::Galrotro.Data.OPCO)o).DisplayNames, false, false);
            this.Write23_Optimisation("OptimisationClient", "", ((global::Galrotro.Data.OPCO)o).OptimisationClient, false, false);
            this.Write28_UsageViewDef("UsageView", "", ((global::Galrotro.Data.OPCO)o).UsageView, false, false);
            this.Write48_Balance("Balance", "", ((global::Galrotro.Data.OPCO)o).Balance, false, false);
            this.Write55_MiscData("Misc", "", ((global::Galrotro.Data.OPCO)o).Misc, false, false);
            this.Write56_TcpSettings("Tcp", "", ((global::Galrotro.Data.OPCO)o).Tcp, false, false);
            this.Write57_SetupSettings("Setup", "", ((global::Galrotro.Data.OPCO)o).Setup, false, false);
            this.Write62_QualaliaPrograms("OpcoButtons", "", ((global::Galrotro.Data.OPCO)o).OpcoButtons, false, false);
            this.Write63_QualaliaPlugins("OpcoPlugins", "", ((global::Galrotro.Data.OPCO)o).OpcoPlugins, false, false);
            this.Write64_SimActivationCheck("SimActivation", "", ((global::Galrotro.Data.OPCO)o).SimActivation, false, false);
            this.Write65_Reporting("ReportingData", "", ((global::Galrotro.Data.OPCO)o).ReportingData, false, false);
            this.Write66_SMS("SmsData", "", ((global::Galrotro.Data.OPCO)o).SmsData, false, false);
            this.Write67_HomeZoneSettings("HomeZone", "", ((global::Galrotro.Data.OPCO)o).HomeZone, false, false);
            // AlwaysBestConnected is written before NonAbcModules, although both hold service
            // module lists: the former nests them inside its National and International blocks,
            // while the latter holds one list directly.
            this.Write90_AlwaysBestConnectedDef("AlwaysBestConnected", "", ((global::Galrotro.Data.OPCO)o).AlwaysBestConnected, false, false);
            this.Write84_ServiceModules("NonAbcModules", "", ((global::Galrotro.Data.OPCO)o).NonAbcModules, false, false);
            this.Write91_VoucherDef("Voucher", "", ((global::Galrotro.Data.OPCO)o).Voucher, false, false);
            this.Write92_UltraCardDef("UltraCard", "", ((global::Galrotro.Data.OPCO)o).UltraCard, false, false);
            this.Write95_DialUpDef("DialUpSettings", "", ((global::Galrotro.Data.OPCO)o).DialUpSettings, false, false);
            this.Write96_OwnNumberDef("OwnNumber", "", ((global::Galrotro.Data.OPCO)o).OwnNumber, false, false);
            this.Write97_SpecialSMSDef("SpecialSMS", "", ((global::Galrotro.Data.OPCO)o).SpecialSMS, false, false);
            this.Write98_SpecialUssdDef("SpecialUssd", "", ((global::Galrotro.Data.OPCO)o).SpecialUssd, false, false);
            this.Write99_CommonRegistrationDef("Registration", "", ((global::Galrotro.Data.OPCO)o).Registration, false, false);
            // Closing with o removes the root from the record of open objects. Every writer closes
            // this way, so one instance used in two sibling places is accepted: the first element
            // is closed before the second opens. Only an object that appears inside its own
            // element is refused.
            this.WriteEndElement(o);
        }
        
        /// <summary>
        /// Writes the Registration section: Enabled as an attribute, then RegistrationLink and
        /// Feedback as child elements. Enabled and Feedback are converted through XmlConvert, so a
        /// true value appears as the lowercase text true, not as True the way bool.ToString would
        /// give it. RegistrationLink goes through WriteElementString, which writes nothing when the
        /// string is null, so a registration without a link holds only Feedback.
        /// </summary>
        private void Write99_CommonRegistrationDef(string n, string ns, global::Galrotro.Data.CommonRegistrationDef o, bool isNullable, bool needType) {
            if ((((object)o) == null)) {
                if (isNullable) {
                    this.WriteNullTagLiteral(n, ns);
                }
                return;
            }
            if ((needType == false)) {
                System.Type t = o.GetType();
                if ((t != typeof(global::Galrotro.Data.CommonRegistrationDef))) {
                    throw this.CreateUnknownTypeException(o);
                }
            }
            this.WriteStartElement(n, ns, o, false);
            if (needType) {
                this.WriteXsiType("CommonRegistrationDef", "");
            }
            // Attributes must be written straight after the start tag. An XmlWriter refuses an
            // attribute once element content has begun, so moving this line below the element
            // writes would throw at run time. Every writer in this class keeps its attributes
            // ahead of its children for this reason.
            this.WriteAttribute("Enabled", "", System.Xml.XmlConvert.ToString(((global::Galrotro.Data.CommonRegistrationDef)o).Enabled));
            this.WriteElementString("RegistrationLink", "", ((global::Galrotro.Data.CommonRegistrationDef)o).RegistrationLink);
            // WriteElementStringRaw puts the converted text in place without escaping it, unlike
            // WriteElementString used for the string property on the line above.
            this.WriteElementStringRaw("Feedback", "", System.Xml.XmlConvert.ToString(((global::Galrotro.Data.CommonRegistrationDef)o).Feedback));
            this.WriteEndElement(o);
        }
        
        /// <summary>
        /// Writes the SpecialUssd section as a flat run of Incoming elements followed by a flat run
        /// of Outgoing elements, with no wrapper element for either list. All incoming entries come
        /// before all outgoing ones: a definition holding one incoming and two outgoing rules reads
        /// Incoming, Outgoing, Outgoing. A null list adds nothing, and an empty list adds nothing
        /// either, so the two cases look the same in the output.
        /// </summary>
        private void Write98_SpecialUssdDef(string n, string ns, global::Galrotro.Data.SpecialUssdDef o, bool isNullable, bool needType) {
            if ((((object)o) == null)) {
                if (isNullable) {
                    this.WriteNullTagLiteral(n, ns);
                }
                return;
            }
            if ((needType == false)) {
                System.Type t = o.GetType();
                if ((t != typeof(global::Galrotro.Data.SpecialUssdDef))) {
                    throw this.CreateUnknownTypeException(o);
                }
            }
            this.WriteStartElement(n, ns, o, false);
            if (needType) {
                this.WriteXsiType("SpecialUssdDef", "");
            }
            // The list is read once into a local. A null entry inside it is still passed on, and
            // Write39_InUssdDef drops it because isNullable is false; a list of three with one
            // null yields two Incoming elements.
            global::System.Collections.Generic.List<global::Galrotro.Data.InUssdDef> a1 = ((global::Galrotro.Data.SpecialUssdDef)(o)).Incoming;
            if ((a1 != null)) {
                // The list is walked by index up to Count, so the document follows list order
                // exactly.
                for (int i2 = 0; (i2 < ((global::System.Collections.ICollection)(a1)).Count); i2 = (i2 + 1)) {
                    this.Write39_InUssdDef("Incoming", "", ((global::Galrotro.Data.InUssdDef)(a1[i2])), false, false);
                }
            }
            global::System.Collections.Generic.List<global::Galrotro.Data.OutUssdDef> a3 = ((global::Galrotro.Data.SpecialUssdDef)(o)).Outgoing;
            if ((a3 != null)) {
                for (int i4 = 0; (i4 < ((global::System.Collections.ICollection)(a3)).Count); i4 = (i4 + 1)) {
                    this.Write31_OutUssdDef("Outgoing", "", ((global::Galrotro.Data.OutUssdDef)(a3[i4])), false, false);
                }
            }
            this.WriteEndElement(o);
        }
        
        /// <summary>
        /// Writes one outgoing USSD rule entirely as attributes on an empty element: Enabled,
        /// SendWhen, Number, ReportError and Msg. The same writer serves SpecialUssd Outgoing
        /// entries and the OutUssd child of the OwnNumber, Voucher and Balance sections. Number and
        /// Msg are strings and vanish when null. The values converted by XmlConvert or by an enum
        /// mapper are never null, so those attributes are always present.
        /// </summary>
        private void Write31_OutUssdDef(string n, string ns, global::Galrotro.Data.OutUssdDef o, bool isNullable, bool needType) {
            if ((((object)o) == null)) {
                if (isNullable) {
                    this.WriteNullTagLiteral(n, ns);
                }
                return;
            }
            if ((needType == false)) {
                System.Type t = o.GetType();
                if ((t != typeof(global::Galrotro.Data.OutUssdDef))) {
                    throw this.CreateUnknownTypeException(o);
                }
            }
            this.WriteStartElement(n, ns, o, false);
            if (needType) {
                this.WriteXsiType("OutUssdDef", "");
            }
            this.WriteAttribute("Enabled", "", System.Xml.XmlConvert.ToString(((global::Galrotro.Data.OutUssdDef)(o)).Enabled));
            // SendWhen is mapped by Write30_Hotspot. A value that is not a listed member throws
            // here, after the start tag has been written, so the exception leaves this element
            // open in the output.
            this.WriteAttribute("SendWhen", "", this.Write30_Hotspot(((global::Galrotro.Data.OutUssdDef)(o)).SendWhen));
            this.WriteAttribute("Number", "", ((global::Galrotro.Data.OutUssdDef)(o)).Number);
            this.WriteAttribute("ReportError", "", System.Xml.XmlConvert.ToString(((global::Galrotro.Data.OutUssdDef)(o)).ReportError));
            this.WriteAttribute("Msg", "", ((global::Galrotro.Data.OutUssdDef)(o)).Msg);
            this.WriteEndElement(o);
        }
        
        /// <summary>
        /// Turns a Hotspot value into attribute text; used for the SendWhen attribute of outgoing
        /// USSD and SMS rules. Each of the twenty-one handled members maps to a literal of the same
        /// spelling, and that literal is what the document holds. Editing a string therefore
        /// changes the output, while editing a case label only changes which member matches it. Any
        /// other value, such as an integer cast to Hotspot that no member carries, falls to the
        /// default branch and throws.
        /// </summary>
        private string Write30_Hotspot(global::Galrotro.Data.Hotspot v) {
            string s = null;
            switch (v) {
                case global::Galrotro.Data.Hotspot.Never:
                    s = @"Never";
                    break;
                case global::Galrotro.Data.Hotspot.BeforeConnect:
                    s = @"BeforeConnect";
                    break;
                case global::Galrotro.Data.Hotspot.OnConnected:
                    s = @"OnConnected";
                    break;
                case global::Galrotro.Data.Hotspot.BeforeDisconnect:
                    s = @"BeforeDisconnect";
                    break;
                case global::Galrotro.Data.Hotspot.OnDisconnected:
                    s = @"OnDisconnected";
                    break;
                case global::Galrotro.Data.Hotspot.OnAccountChanged:
                    s = @"OnAccountChanged";
                    break;
                case global::Galrotro.Data.Hotspot.OnOpcoChanged:
                    s = @"OnOpcoChanged";
                    break;
                case global::Galrotro.Data.Hotspot.OnAbcSwitchingMode:
                    s = @"OnAbcSwitchingMode";
                    break;
                case global::Galrotro.Data.Hotspot.OnMisaliaError:
                    s = @"OnMisaliaError";
                    break;
                case global::Galrotro.Data.Hotspot.OnNetworkAttach:
                    s = @"OnNetworkAttach";
                    break;
                case global::Galrotro.Data.Hotspot.OnCurrentDevice:
                    s = @"OnCurrentDevice";
                    break;
                case global::Galrotro.Data.Hotspot.OnDeviceDetected:
                    s = @"OnDeviceDetected";
                    break;
                case global::Galrotro.Data.Hotspot.OnLacChanged:
                    s = @"OnLacChanged";
                    break;
                case global::Galrotro.Data.Hotspot.OnRncChanged:
                    s = @"OnRncChanged";
                    break;
                case global::Galrotro.Data.Hotspot.OnCellChanged:
                    s = @"OnCellChanged";
                    break;
                case global::Galrotro.Data.Hotspot.OnUssdReceived:
                    s = @"OnUssdReceived";
                    break;
                case global::Galrotro.Data.Hotspot.OnSmsReceived:
                    s = @"OnSmsReceived";
                    break;
                case global::Galrotro.Data.Hotspot.OnRegistryChanged:
                    s = @"OnRegistryChanged";
                    break;
                case global::Galrotro.Data.Hotspot.OnExit:
                    s = @"OnExit";
                    break;
                case global::Galrotro.Data.Hotspot.OnInitialized:
                    s = @"OnInitialized";
                    break;
                case global::Galrotro.Data.Hotspot.OnRequested:
                    s = @"OnRequested";
                    break;
                default:
                    // The value is widened to long and printed with InvariantCulture, so the
                    // exception message shows plain digits, for example -1, whatever the thread
                    // culture is; the full enum type name is passed along for the message.
                    throw this.CreateInvalidEnumValueException(((long)(v)).ToString(System.Globalization.CultureInfo.InvariantCulture), "Galrotro.Data.Hotspot");
            }
            return s;
        }
        
        /// <summary>
        /// Writes one incoming USSD rule. Five attributes (Enabled, ReportError, OKPattern, Action,
        /// EventID) come first, then up to four children: Plugin, MsgBox, Result and Url, each left
        /// out when null. Action is mapped by Write32_MessagePostAction. InSMSDef and WsCallDef
        /// write the same four children in the same order through the same writers, so the three
        /// rule kinds share that part of their layout.
        /// </summary>
        private void Write39_InUssdDef(string n, string ns, global::Galrotro.Data.InUssdDef o, bool isNullable, bool needType) {
            if ((((object)o) == null)) {
                if (isNullable) {
                    this.WriteNullTagLiteral(n, ns);
                }
                return;
            }
            if ((needType == false)) {
                System.Type t = o.GetType();
                if ((t != typeof(global::Galrotro.Data.InUssdDef))) {
                    throw this.CreateUnknownTypeException(o);
                }
            }
            this.WriteStartElement(n, ns, o, false);
            if (needType) {
                this.WriteXsiType("InUssdDef", "");
            }
            this.WriteAttribute("Enabled", "", System.Xml.XmlConvert.ToString(((global::Galrotro.Data.InUssdDef)(o)).Enabled));
            this.WriteAttribute("ReportError", "", System.Xml.XmlConvert.ToString(((global::Galrotro.Data.InUssdDef)(o)).ReportError));
            this.WriteAttribute("OKPattern", "", ((global::Galrotro.Data.InUssdDef)(o)).OKPattern);
            this.WriteAttribute("Action", "", this.Write32_MessagePostAction(((global::Galrotro.Data.InUssdDef)(o)).Action));
            this.WriteAttribute("EventID", "", ((global::Galrotro.Data.InUssdDef)(o)).EventID);
            // Plugin is written by the same writer as the entries of the plugin list, so the
            // element has the same attributes and children in both places; only its name differs.
            this.Write35_QualaliaPlugin("Plugin", "", ((global::Galrotro.Data.InUssdDef)o).Plugin, false, false);
            this.Write37_QualaliaMessage("MsgBox", "", ((global::Galrotro.Data.InUssdDef)o).MsgBox, false, false);
            // Result is a plain string element placed between MsgBox and Url, and it is skipped
            // when null.
            this.WriteElementString("Result", "", ((global::Galrotro.Data.InUssdDef)o).Result);
            this.Write38_UrlDef("Url", "", ((global::Galrotro.Data.InUssdDef)o).Url, false, false);
            this.WriteEndElement(o);
        }
        
        /// <summary>
        /// Writes one Url element whose only content is the URL attribute. A UrlDef whose URL
        /// string is null still produces an empty Url element, while a null UrlDef produces no
        /// element at all, so the two cases can be told apart in the output.
        /// </summary>
        private void Write38_UrlDef(string n, string ns, global::Galrotro.Data.UrlDef o, bool isNullable, bool needType) {
            if ((((object)o) == null)) {
                if (isNullable) {
                    this.WriteNullTagLiteral(n, ns);
                }
                return;
            }
            if ((needType == false)) {
                System.Type t = ((object)o).GetType();
                if ((t != typeof(global::Galrotro.Data.UrlDef))) {
                    throw this.CreateUnknownTypeException(o);
                }
            }
            this.WriteStartElement(n, ns, o, false);
            if (needType) {
                this.WriteXsiType("UrlDef", "");
            }
            this.WriteAttribute("URL", "", ((global::Galrotro.Data.UrlDef)o).URL);
            this.WriteEndElement(o);
        }
        
        /// <summary>
        /// Writes a message box definition: Show and Icon as attributes, Caption and Text as child
        /// elements. Icon is a Windows Forms MessageBoxIcon mapped by Write36_MessageBoxIcon. A
        /// null Caption or Text is skipped, so a message with only Text set gives a MsgBox element
        /// holding one Text child. The incoming USSD and SMS rules and the web-service call all use
        /// this writer for their MsgBox child.
        /// </summary>
        private void Write37_QualaliaMessage(string n, string ns, global::Galrotro.Data.QualaliaMessage o, bool isNullable, bool needType) {
            if ((((object)o) == null)) {
                if (isNullable) {
                    this.WriteNullTagLiteral(n, ns);
                }
                return;
            }
            if ((needType == false)) {
                System.Type t = ((object)o).GetType();
                if ((t != typeof(global::Galrotro.Data.QualaliaMessage))) {
                    throw this.CreateUnknownTypeException(o);
                }
            }
            this.WriteStartElement(n, ns, o, false);
            if (needType) {
                this.WriteXsiType("QualaliaMessage", "");
            }
            this.WriteAttribute("Show", "", System.Xml.XmlConvert.ToString(((global::Galrotro.Data.QualaliaMessage)o).Show));
            this.WriteAttribute("Icon", "", this.Write36_MessageBoxIcon(((global::Galrotro.Data.QualaliaMessage)o).Icon));
            this.WriteElementString("Caption", "", ((global::Galrotro.Data.QualaliaMessage)o).Caption);
            this.WriteElementString("Text", "", ((global::Galrotro.Data.QualaliaMessage)o).Text);
            this.WriteEndElement(o);
        }
        
        /// <summary>
        /// Maps the Windows Forms MessageBoxIcon enum, which has more names than values: Error and
        /// Stop share the value of Hand, Warning shares that of Exclamation, and Information shares
        /// that of Asterisk. The switch matches on value, so an icon set as MessageBoxIcon.Error is
        /// written as Hand, and Warning as Exclamation. Only the five names listed can therefore
        /// appear in the document.
        /// </summary>
        private string Write36_MessageBoxIcon(global::System.Windows.Forms.MessageBoxIcon v) {
            string s = null;
            switch (v) {
                case global::System.Windows.Forms.MessageBoxIcon.None:
                    s = @"None";
                    break;
                case global::System.Windows.Forms.MessageBoxIcon.Hand:
                    s = @"Hand";
                    break;
                case global::System.Windows.Forms.MessageBoxIcon.Question:
                    s = @"Question";
                    break;
                case global::System.Windows.Forms.MessageBoxIcon.Exclamation:
                    s = @"Exclamation";
                    break;
                case global::System.Windows.Forms.MessageBoxIcon.Asterisk:
                    s = @"Asterisk";
                    break;
                default:
                    throw this.CreateInvalidEnumValueException(((long)(v)).ToString(System.Globalization.CultureInfo.InvariantCulture), "System.Windows.Forms.MessageBoxIcon");
            }
            return s;
        }
        
        /// <summary>
        /// Writes one plugin entry: the Name, StartMode, UI, ActivateIn and EventID attributes,
        /// then the Path and Param elements. The UI attribute is filled from the HasUI property, so
        /// the attribute name differs from the property. Callers are the incoming USSD and SMS
        /// rules, web-service calls, program buttons and the OpcoPlugins list; each chooses its own
        /// element name.
        /// </summary>
        private void Write35_QualaliaPlugin(string n, string ns, global::Galrotro.Data.QualaliaPlugin o, bool isNullable, bool needType) {
            if ((((object)o) == null)) {
                if (isNullable) {
                    this.WriteNullTagLiteral(n, ns);
                }
                return;
            }
            if ((needType == false)) {
                System.Type t = o.GetType();
                if ((t != typeof(global::Galrotro.Data.QualaliaPlugin))) {
                    throw this.CreateUnknownTypeException(o);
                }
            }
            this.WriteStartElement(n, ns, o, false);
            if (needType) {
                this.WriteXsiType("QualaliaPlugin", "");
            }
            this.WriteAttribute("Name", "", ((global::Galrotro.Data.QualaliaPlugin)(o)).Name);
            // StartMode and ActivateIn go through two different mappers, Write33_StartPlugin and
            // Write34_Host; either one throws for a value outside its handled set.
            this.WriteAttribute("StartMode", "", this.Write33_StartPlugin(((global::Galrotro.Data.QualaliaPlugin)(o)).StartMode));
            this.WriteAttribute("UI", "", System.Xml.XmlConvert.ToString(((global::Galrotro.Data.QualaliaPlugin)(o)).HasUI));
            this.WriteAttribute("ActivateIn", "", this.Write34_Host(((global::Galrotro.Data.QualaliaPlugin)(o)).ActivateIn));
            this.WriteAttribute("EventID", "", ((global::Galrotro.Data.QualaliaPlugin)(o)).EventID);
            // Path and Param are strings written as elements, not attributes, so they come after
            // all five attributes and are skipped when null.
            this.WriteElementString("Path", "", ((global::Galrotro.Data.QualaliaPlugin)o).Path);
            this.WriteElementString("Param", "", ((global::Galrotro.Data.QualaliaPlugin)o).Param);
            this.WriteEndElement(o);
        }
        
        /// <summary>
        /// Maps the four handled Host members, Never, MobileConnect, SMS and Both. It is used only
        /// for the ActivateIn attribute of plugins, and any other value throws.
        /// </summary>
        private string Write34_Host(global::Galrotro.Base.Contracts.Host v) {
            string s = null;
            switch (v) {
                case global::Galrotro.Base.Contracts.Host.Never:
                    s = @"Never";
                    break;
                case global::Galrotro.Base.Contracts.Host.MobileConnect:
                    s = @"MobileConnect";
                    break;
                case global::Galrotro.Base.Contracts.Host.SMS:
                    s = @"SMS";
                    break;
                case global::Galrotro.Base.Contracts.Host.Both:
                    s = @"Both";
                    break;
                default:
                    throw this.CreateInvalidEnumValueException(((long)(v)).ToString(System.Globalization.CultureInfo.InvariantCulture), "Galrotro.Base.Contracts.Host");
            }
            return s;
        }
        
        /// <summary>
        /// Maps StartPlugin for the plugin StartMode attribute and handles eighteen members. Many
        /// share a spelling with Hotspot or StartModus members, such as OnConnected, but each enum
        /// has its own mapper, so a value is only compared with the members of its own type.
        /// Hotspot has OnRncChanged, for example, while this mapper has no such case.
        /// </summary>
        private string Write33_StartPlugin(global::Galrotro.Data.StartPlugin v) {
            string s = null;
            switch (v) {
                case global::Galrotro.Data.StartPlugin.Never:
                    s = @"Never";
                    break;
                case global::Galrotro.Data.StartPlugin.OnStart:
                    s = @"OnStart";
                    break;
                case global::Galrotro.Data.StartPlugin.OnExit:
                    s = @"OnExit";
                    break;
                case global::Galrotro.Data.StartPlugin.ShowModalDialog:
                    s = @"ShowModalDialog";
                    break;
                case global::Galrotro.Data.StartPlugin.OnAccountChanged:
                    s = @"OnAccountChanged";
                    break;
                case global::Galrotro.Data.StartPlugin.BeforeConnect:
                    s = @"BeforeConnect";
                    break;
                case global::Galrotro.Data.StartPlugin.OnConnected:
                    s = @"OnConnected";
                    break;
                case global::Galrotro.Data.StartPlugin.BeforeDisconnect:
                    s = @"BeforeDisconnect";
                    break;
                case global::Galrotro.Data.StartPlugin.OnDisconnected:
                    s = @"OnDisconnected";
                    break;
                case global::Galrotro.Data.StartPlugin.OnMisaliaError:
                    s = @"OnMisaliaError";
                    break;
                case global::Galrotro.Data.StartPlugin.OnOpcoChanged:
                    s = @"OnOpcoChanged";
                    break;
                case global::Galrotro.Data.StartPlugin.OnNetworkAttach:
                    s = @"OnNetworkAttach";
                    break;
                case global::Galrotro.Data.StartPlugin.OnCurrentDevice:
                    s = @"OnCurrentDevice";
                    break;
                case global::Galrotro.Data.StartPlugin.OnDeviceDetected:
                    s = @"OnDeviceDetected";
                    break;
                case global::Galrotro.Data.StartPlugin.OnLacChanged:
                    s = @"OnLacChanged";
                    break;
                case global::Galrotro.Data.StartPlugin.OnCellChanged:
                    s = @"OnCellChanged";
                    break;
                case global::Galrotro.Data.StartPlugin.OnAbcSwitchingMode:
                    s = @"OnAbcSwitchingMode";
                    break;
                case global::Galrotro.Data.StartPlugin.OnRegistryChanged:
                    s = @"OnRegistryChanged";
                    break;
                default:
                    throw this.CreateInvalidEnumValueException(((long)(v)).ToString(System.Globalization.CultureInfo.InvariantCulture), "Galrotro.Data.StartPlugin");
            }
            return s;
        }
        
        /// <summary>
        /// Maps MessagePostAction for the Action attribute shared by incoming USSD rules, incoming
        /// SMS rules and web-service calls. Eight members, from MessageBox to Ignore, are handled,
        /// and any other value throws, stopping the document inside whichever of those three
        /// elements was being written.
        /// </summary>
        private string Write32_MessagePostAction(global::Galrotro.Data.MessagePostAction v) {
            string s = null;
            switch (v) {
                case global::Galrotro.Data.MessagePostAction.MessageBox:
                    s = @"MessageBox";
                    break;
                case global::Galrotro.Data.MessagePostAction.Browser:
                    s = @"Browser";
                    break;
                case global::Galrotro.Data.MessagePostAction.Plugin:
                    s = @"Plugin";
                    break;
                case global::Galrotro.Data.MessagePostAction.HomeZone:
                    s = @"HomeZone";
                    break;
                case global::Galrotro.Data.MessagePostAction.MSISDN:
                    s = @"MSISDN";
                    break;
                case global::Galrotro.Data.MessagePostAction.Voucher:
                    s = @"Voucher";
                    break;
                case global::Galrotro.Data.MessagePostAction.Balance:
                    s = @"Balance";
                    break;
                case global::Galrotro.Data.MessagePostAction.Ignore:
                    s = @"Ignore";
                    break;
                default:
                    throw this.CreateInvalidEnumValueException(((long)(v)).ToString(System.Globalization.CultureInfo.InvariantCulture), "Galrotro.Data.MessagePostAction");
            }
            return s;
        }
        
        /// <summary>
        /// Writes the SpecialSMS section with the same flat layout as the USSD one: all Incoming
        /// SMS rules, then all Outgoing ones, placed directly inside the section element with no
        /// wrapper, and null entries dropped.
        /// </summary>
        private void Write97_SpecialSMSDef(string n, string ns, global::Galrotro.Data.SpecialSMSDef o, bool isNullable, bool needType) {
            if ((((object)o) == null)) {
                if (isNullable) {
                    this.WriteNullTagLiteral(n, ns);
                }
                return;
            }
            if ((needType == false)) {
                System.Type t = o.GetType();
                if ((t != typeof(global::Galrotro.Data.SpecialSMSDef))) {
                    throw this.CreateUnknownTypeException(o);
                }
            }
            this.WriteStartElement(n, ns, o, false);
            if (needType) {
                this.WriteXsiType("SpecialSMSDef", "");
            }
            // Incoming entries go through Write43_InSMSDef, the same writer used for the InSMS
            // child of the OwnNumber, Voucher, Balance and HomeZone sections.
            global::System.Collections.Generic.List<global::Galrotro.Data.InSMSDef> a1 = ((global::Galrotro.Data.SpecialSMSDef)(o)).Incoming;
            if ((a1 != null)) {
                for (int i2 = 0; (i2 < ((global::System.Collections.ICollection)(a1)).Count); i2 = (i2 + 1)) {
                    this.Write43_InSMSDef("Incoming", "", ((global::Galrotro.Data.InSMSDef)(a1[i2])), false, false);
                }
            }
            global::System.Collections.Generic.List<global::Galrotro.Data.OutSMSDef> a3 = ((global::Galrotro.Data.SpecialSMSDef)(o)).Outgoing;
            if ((a3 != null)) {
                for (int i4 = 0; (i4 < ((global::System.Collections.ICollection)(a3)).Count); i4 = (i4 + 1)) {
                    this.Write40_OutSMSDef("Outgoing", "", ((global::Galrotro.Data.OutSMSDef)(a3[i4])), false, false);
                }
            }
            this.WriteEndElement(o);
        }
        
        /// <summary>
        /// Writes one outgoing SMS rule, again as attributes only. Compared with the outgoing USSD
        /// rule, it adds OutBox between Number and ReportError, and SendWhen again uses
        /// Write30_Hotspot. The attributes come out in call order, though XML gives attribute order
        /// no meaning, so readers cannot depend on it.
        /// </summary>
        private void Write40_OutSMSDef(string n, string ns, global::Galrotro.Data.OutSMSDef o, bool isNullable, bool needType) {
            if ((((object)o) == null)) {
                if (isNullable) {
                    this.WriteNullTagLiteral(n, ns);
                }
                return;
            }
            if ((needType == false)) {
                System.Type t = o.GetType();
                if ((t != typeof(global::Galrotro.Data.OutSMSDef))) {
                    throw this.CreateUnknownTypeException(o);
                }
            }
            this.WriteStartElement(n, ns, o, false);
            if (needType) {
                this.WriteXsiType("OutSMSDef", "");
            }
            this.WriteAttribute("Enabled", "", System.Xml.XmlConvert.ToString(((global::Galrotro.Data.OutSMSDef)(o)).Enabled));
            this.WriteAttribute("SendWhen", "", this.Write30_Hotspot(((global::Galrotro.Data.OutSMSDef)(o)).SendWhen));
            this.WriteAttribute("Number", "", ((global::Galrotro.Data.OutSMSDef)(o)).Number);
            this.WriteAttribute("OutBox", "", System.Xml.XmlConvert.ToString(((global::Galrotro.Data.OutSMSDef)(o)).OutBox));
            this.WriteAttribute("ReportError", "", System.Xml.XmlConvert.ToString(((global::Galrotro.Data.OutSMSDef)(o)).ReportError));
            this.WriteAttribute("Msg", "", ((global::Galrotro.Data.OutSMSDef)(o)).Msg);
            this.WriteEndElement(o);
        }
        
        /// <summary>
        /// Writes one incoming SMS rule: nine attributes, including Notification, Action and Class
        /// through their own mappers, then the Plugin, MsgBox, Result and Url children shared with
        /// the USSD form. InBox, Notification and Class appear only in this rule kind.
        /// </summary>
        private void Write43_InSMSDef(string n, string ns, global::Galrotro.Data.InSMSDef o, bool isNullable, bool needType) {
            if ((((object)o) == null)) {
                if (isNullable) {
                    this.WriteNullTagLiteral(n, ns);
                }
                return;
            }
            if ((needType == false)) {
                System.Type t = o.GetType();
                if ((t != typeof(global::Galrotro.Data.InSMSDef))) {
                    throw this.CreateUnknownTypeException(o);
                }
            }
            this.WriteStartElement(n, ns, o, false);
            if (needType) {
                this.WriteXsiType("InSMSDef", "");
            }
            this.WriteAttribute("Enabled", "", System.Xml.XmlConvert.ToString(((global::Galrotro.Data.InSMSDef)(o)).Enabled));
            this.WriteAttribute("Number", "", ((global::Galrotro.Data.InSMSDef)(o)).Number);
            this.WriteAttribute("InBox", "", System.Xml.XmlConvert.ToString(((global::Galrotro.Data.InSMSDef)(o)).InBox));
            this.WriteAttribute("ReportError", "", System.Xml.XmlConvert.ToString(((global::Galrotro.Data.InSMSDef)(o)).ReportError));
            // Three enum mappers feed attributes of this one element. If any of them meets an
            // unhandled value, the exception stops the whole document partway through this
            // element.
            this.WriteAttribute("Notification", "", this.Write41_SmsNotification(((global::Galrotro.Data.InSMSDef)(o)).Notification));
            this.WriteAttribute("OKPattern", "", ((global::Galrotro.Data.InSMSDef)(o)).OKPattern);
            this.WriteAttribute("Action", "", this.Write32_MessagePostAction(((global::Galrotro.Data.InSMSDef)(o)).Action));
            this.WriteAttribute("Class", "", this.Write42_MessageClass(((global::Galrotro.Data.InSMSDef)(o)).Class));
            this.WriteAttribute("EventID", "", ((global::Galrotro.Data.InSMSDef)(o)).EventID);
            this.Write35_QualaliaPlugin("Plugin", "", ((global::Galrotro.Data.InSMSDef)o).Plugin, false, false);
            this.Write37_QualaliaMessage("MsgBox", "", ((global::Galrotro.Data.InSMSDef)o).MsgBox, false, false);
            this.WriteElementString("Result", "", ((global::Galrotro.Data.InSMSDef)o).Result);
            this.Write38_UrlDef("Url", "", ((global::Galrotro.Data.InSMSDef)o).Url, false, false);
            this.WriteEndElement(o);
        }
        
        /// <summary>
        /// Maps MessageClass to Default, PhoneScreen, PhoneMemory or SimMemory for the Class
        /// attribute of incoming SMS rules; any other value throws.
        /// </summary>
        private string Write42_MessageClass(global::Galrotro.Data.MessageClass v) {
            string s = null;
            switch (v) {
                case global::Galrotro.Data.MessageClass.Default:
                    s = @"Default";
                    break;
                case global::Galrotro.Data.MessageClass.PhoneScreen:
                    s = @"PhoneScreen";
                    break;
                case global::Galrotro.Data.MessageClass.PhoneMemory:
                    s = @"PhoneMemory";
                    break;
                case global::Galrotro.Data.MessageClass.SimMemory:
                    s = @"SimMemory";
                    break;
                default:
                    throw this.CreateInvalidEnumValueException(((long)(v)).ToString(System.Globalization.CultureInfo.InvariantCulture), "Galrotro.Data.MessageClass");
            }
            return s;
        }
        
        /// <summary>
        /// Maps SmsNotification to No, Yes or Info. The Notification attribute therefore holds one
        /// of these words, not the lowercase true or false that XmlConvert writes for the InBox and
        /// ReportError attributes beside it.
        /// </summary>
        private string Write41_SmsNotification(global::Galrotro.Data.SmsNotification v) {
            string s = null;
            switch (v) {
                case global::Galrotro.Data.SmsNotification.No:
                    s = @"No";
                    break;
                case global::Galrotro.Data.SmsNotification.Yes:
                    s = @"Yes";
                    break;
                case global::Galrotro.Data.SmsNotification.Info:
                    s = @"Info";
                    break;
                default:
                    throw this.CreateInvalidEnumValueException(((long)(v)).ToString(System.Globalization.CultureInfo.InvariantCulture), "Galrotro.Data.SmsNotification");
            }
            return s;
        }
        
        /// <summary>
        /// Writes the OwnNumber section: Enabled, Timeout and Type attributes, then one optional
        /// child per channel (outgoing and incoming USSD, incoming and outgoing SMS, and a
        /// web-service call), each left out when null. Unlike Voucher and Balance, this writer puts
        /// InSMS before OutSMS, so the two SMS children appear in the opposite order here.
        /// </summary>
        private void Write96_OwnNumberDef(string n, string ns, global::Galrotro.Data.OwnNumberDef o, bool isNullable, bool needType) {
            if ((((object)o) == null)) {
                if (isNullable) {
                    this.WriteNullTagLiteral(n, ns);
                }
                return;
            }
            if ((needType == false)) {
                System.Type t = o.GetType();
                if ((t != typeof(global::Galrotro.Data.OwnNumberDef))) {
                    throw this.CreateUnknownTypeException(o);
                }
            }
            this.WriteStartElement(n, ns, o, false);
            if (needType) {
                this.WriteXsiType("OwnNumberDef", "");
            }
            this.WriteAttribute("Enabled", "", System.Xml.XmlConvert.ToString(((global::Galrotro.Data.OwnNumberDef)(o)).Enabled));
            this.WriteAttribute("Timeout", "", System.Xml.XmlConvert.ToString(((global::Galrotro.Data.OwnNumberDef)(o)).Timeout));
            // Type comes from the ChannelType enum. The children below are written whatever Type
            // says, so a section whose Type is SMS still carries an OutUssd child if that property
            // is set.
            this.WriteAttribute("Type", "", this.Write29_ChannelType(((global::Galrotro.Data.OwnNumberDef)(o)).Type));
            this.Write31_OutUssdDef("OutUssd", "", ((global::Galrotro.Data.OwnNumberDef)o).OutUssd, false, false);
            this.Write39_InUssdDef("InUssd", "", ((global::Galrotro.Data.OwnNumberDef)o).InUssd, false, false);
            this.Write43_InSMSDef("InSMS", "", ((global::Galrotro.Data.OwnNumberDef)o).InSMS, false, false);
            this.Write40_OutSMSDef("OutSMS", "", ((global::Galrotro.Data.OwnNumberDef)o).OutSMS, false, false);
            this.Write47_WsCallDef("WSCall", "", ((global::Galrotro.Data.OwnNumberDef)o).WsCall, false, false);
            this.WriteEndElement(o);
        }
        
        /// <summary>
        /// Writes a web-service call. Six attributes come first. The Url attribute is taken from
        /// WsUrl, while the Url child element further down comes from the separate Url property, so
        /// one element can carry both. After the shared Plugin, MsgBox, Result and Url children
        /// come the parameter lists, written as repeated WsInput and WsOutput elements with no
        /// wrapper.
        /// </summary>
        private void Write47_WsCallDef(string n, string ns, global::Galrotro.Data.WsCallDef o, bool isNullable, bool needType) {
            if ((((object)o) == null)) {
                if (isNullable) {
                    this.WriteNullTagLiteral(n, ns);
                }
                return;
            }
            if ((needType == false)) {
                System.Type t = o.GetType();
                if ((t != typeof(global::Galrotro.Data.WsCallDef))) {
                    throw this.CreateUnknownTypeException(o);
                }
            }
            this.WriteStartElement(n, ns, o, false);
            if (needType) {
                this.WriteXsiType("WsCallDef", "");
            }
            this.WriteAttribute("Enabled", "", System.Xml.XmlConvert.ToString(((global::Galrotro.Data.WsCallDef)(o)).Enabled));
            this.WriteAttribute("Action", "", this.Write32_MessagePostAction(((global::Galrotro.Data.WsCallDef)(o)).Action));
            this.WriteAttribute("Url", "", ((global::Galrotro.Data.WsCallDef)(o)).WsUrl);
            this.WriteAttribute("TargetNamespace", "", ((global::Galrotro.Data.WsCallDef)(o)).TargetNamespace);
            // Protocol is mapped by Write44_WsProtocol to NoSoap, Soap11 or Soap12.
            this.WriteAttribute("Protocol", "", this.Write44_WsProtocol(((global::Galrotro.Data.WsCallDef)(o)).Protocol));
            this.WriteAttribute("MethodName", "", ((global::Galrotro.Data.WsCallDef)(o)).MethodName);
            this.Write35_QualaliaPlugin("Plugin", "", ((global::Galrotro.Data.WsCallDef)o).Plugin, false, false);
            this.Write37_QualaliaMessage("MsgBox", "", ((global::Galrotro.Data.WsCallDef)o).MsgBox, false, false);
            this.WriteElementString("Result", "", ((global::Galrotro.Data.WsCallDef)o).Result);
            this.Write38_UrlDef("Url", "", ((global::Galrotro.Data.WsCallDef)o).Url, false, false);
            // Both lists use Write46_WsParam and differ only in element name. A call with two
            // inputs and one output therefore ends WsInput, WsInput, WsOutput: inputs always come
            // first, and a null list adds nothing.
            global::System.Collections.Generic.List<global::Galrotro.Data.WsParam> a1 = ((global::Galrotro.Data.WsCallDef)(o)).WsInputs;
            if ((a1 != null)) {
                for (int i2 = 0; (i2 < ((global::System.Collections.ICollection)(a1)).Count); i2 = (i2 + 1)) {
                    this.Write46_WsParam("WsInput", "", ((global::Galrotro.Data.WsParam)(a1[i2])), false, false);
                }
            }
            global::System.Collections.Generic.List<global::Galrotro.Data.WsParam> a3 = ((global::Galrotro.Data.WsCallDef)(o)).WsOutputs;
            if ((a3 != null)) {
                for (int i4 = 0; (i4 < ((global::System.Collections.ICollection)(a3)).Count); i4 = (i4 + 1)) {
                    this.Write46_WsParam("WsOutput", "", ((global::Galrotro.Data.WsParam)(a3[i4])), false, false);
                }
            }
            this.WriteEndElement(o);
        }
        
        /// <summary>
        /// Writes one parameter as the Name, Type and Value attributes of an empty element. A null
        /// Value leaves the attribute out, which differs in the output from an empty Value
        /// attribute.
        /// </summary>
        private void Write46_WsParam(string n, string ns, global::Galrotro.Data.WsParam o, bool isNullable, bool needType) {
            if ((((object)o) == null)) {
                if (isNullable) {
                    this.WriteNullTagLiteral(n, ns);
                }
                return;
            }
            if ((needType == false)) {
                System.Type t = o.GetType();
                if ((t != typeof(global::Galrotro.Data.WsParam))) {
                    throw this.CreateUnknownTypeException(o);
                }
            }
            this.WriteStartElement(n, ns, o, false);
            if (needType) {
                this.WriteXsiType("WsParam", "");
            }
            this.WriteAttribute("Name", "", ((global::Galrotro.Data.WsParam)o).Name);
            this.WriteAttribute("Type", "", this.Write45_WsParamType(((global::Galrotro.Data.WsParam)o).Type));
            this.WriteAttribute("Value", "", ((global::Galrotro.Data.WsParam)o).Value);
            this.WriteEndElement(o);
        }
        
        /// <summary>
        /// Maps WsParamType for the parameter Type attribute: String, Integer, Boolean, Decimal or
        /// DateTime. The Value attribute next to it is written as stored and is not converted
        /// according to this type.
        /// </summary>
        private string Write45_WsParamType(global::Galrotro.Data.WsParamType v) {
            string s = null;
            switch (v) {
                case global::Galrotro.Data.WsParamType.String:
                    s = @"String";
                    break;
                case global::Galrotro.Data.WsParamType.Integer:
                    s = @"Integer";
                    break;
                case global::Galrotro.Data.WsParamType.Boolean:
                    s = @"Boolean";
                    break;
                case global::Galrotro.Data.WsParamType.Decimal:
                    s = @"Decimal";
                    break;
                case global::Galrotro.Data.WsParamType.DateTime:
                    s = @"DateTime";
                    break;
                default:
                    throw this.CreateInvalidEnumValueException(((long)(v)).ToString(System.Globalization.CultureInfo.InvariantCulture), "Galrotro.Data.WsParamType");
            }
            return s;
        }
        
        /// <summary>
        /// Maps WsProtocol for the Protocol attribute of web-service calls; it handles three
        /// members and throws for anything else.
        /// </summary>
        private string Write44_WsProtocol(global::Galrotro.Base.Contracts.WsProtocol v) {
            string s = null;
            switch (v) {
                case global::Galrotro.Base.Contracts.WsProtocol.NoSoap:
                    s = @"NoSoap";
                    break;
                case global::Galrotro.Base.Contracts.WsProtocol.Soap11:
                    s = @"Soap11";
                    break;
                case global::Galrotro.Base.Contracts.WsProtocol.Soap12:
                    s = @"Soap12";
                    break;
                default:
                    throw this.CreateInvalidEnumValueException(((long)(v)).ToString(System.Globalization.CultureInfo.InvariantCulture), "Galrotro.Base.Contracts.WsProtocol");
            }
            return s;
        }
        
        /// <summary>
        /// Maps ChannelType (None, SMS, USSD, WS) for the Type attribute of the OwnNumber, Voucher
        /// and Balance sections, which are the three places that also carry per-channel children.
        /// </summary>
        private string Write29_ChannelType(global::Galrotro.Base.Contracts.ChannelType v) {
            string s = null;
            switch (v) {
                case global::Galrotro.Base.Contracts.ChannelType.None:
                    s = @"None";
                    break;
                case global::Galrotro.Base.Contracts.ChannelType.SMS:
                    s = @"SMS";
                    break;
                case global::Galrotro.Base.Contracts.ChannelType.USSD:
                    s = @"USSD";
                    break;
                case global::Galrotro.Base.Contracts.ChannelType.WS:
                    s = @"WS";
                    break;
                default:
                    throw this.CreateInvalidEnumValueException(((long)(v)).ToString(System.Globalization.CultureInfo.InvariantCulture), "Galrotro.Base.Contracts.ChannelType");
            }
            return s;
        }
        
        /// <summary>
        /// Writes the dial-up settings: a DefaultLoginSuffix attribute and one DialUpConnections
        /// child. The DialUpConns property here holds a DialUpConnections object, which itself
        /// holds a list also named DialUpConns. The output therefore nests two levels:
        /// DialUpSettings, then DialUpConnections, then one DialUpConnection per entry.
        /// </summary>
        private void Write95_DialUpDef(string n, string ns, global::Galrotro.Data.OPCO.DialUpDef o, bool isNullable, bool needType) {
            if ((((object)o) == null)) {
                if (isNullable) {
                    this.WriteNullTagLiteral(n, ns);
                }
                return;
            }
            if ((needType == false)) {
                System.Type t = o.GetType();
                if ((t != typeof(global::Galrotro.Data.OPCO.DialUpDef))) {
                    throw this.CreateUnknownTypeException(o);
                }
            }
            this.WriteStartElement(n, ns, o, false);
            if (needType) {
                this.WriteXsiType("DialUpDef", "");
            }
            this.WriteAttribute("DefaultLoginSuffix", "", ((global::Galrotro.Data.OPCO.DialUpDef)(o)).DefaultLoginSuffix);
            this.Write94_DialUpConnections("DialUpConnections", "", ((global::Galrotro.Data.OPCO.DialUpDef)o).DialUpConns, false, false);
            this.WriteEndElement(o);
        }
        
        /// <summary>
        /// Writes the connection list inside its own wrapper. Unlike the special SMS and USSD
        /// lists, this wrapper is written whenever the wrapper object exists, so a null or empty
        /// list still leaves an empty DialUpConnections element.
        /// </summary>
        private void Write94_DialUpConnections(string n, string ns, global::Galrotro.Data.OPCO.DialUpConnections o, bool isNullable, bool needType) {
            if ((((object)o) == null)) {
                if (isNullable) {
                    this.WriteNullTagLiteral(n, ns);
                }
                return;
            }
            if ((needType == false)) {
                System.Type t = o.GetType();
                if ((t != typeof(global::Galrotro.Data.OPCO.DialUpConnections))) {
                    throw this.CreateUnknownTypeException(o);
                }
            }
            this.WriteStartElement(n, ns, o, false);
            if (needType) {
                this.WriteXsiType("DialUpConnections", "");
            }
            global::System.Collections.Generic.List<global::Galrotro.Data.OPCO.DialUpConnection> a1 = ((global::Galrotro.Data.OPCO.DialUpConnections)(o)).DialUpConns;
            if ((a1 != null)) {
                for (int i2 = 0; (i2 < ((global::System.Collections.ICollection)(a1)).Count); i2 = (i2 + 1)) {
                    this.Write93_DialUpConnection("DialUpConnection", "", ((global::Galrotro.Data.OPCO.DialUpConnection)(a1[i2])), false, false);
                }
            }
            this.WriteEndElement(o);
        }
        
        /// <summary>
        /// Writes one DialUpConnection with Name and Login attributes. Both are strings, so a
        /// connection with neither set becomes a bare empty element.
        /// </summary>
        private void Write93_DialUpConnection(string n, string ns, global::Galrotro.Data.OPCO.DialUpConnection o, bool isNullable, bool needType) {
            if ((((object)o) == null)) {
                if (isNullable) {
                    this.WriteNullTagLiteral(n, ns);
                }
                return;
            }
            if ((needType == false)) {
                System.Type t = o.GetType();
                if ((t != typeof(global::Galrotro.Data.OPCO.DialUpConnection))) {
                    throw this.CreateUnknownTypeException(o);
                }
            }
            this.WriteStartElement(n, ns, o, false);
            if (needType) {
                this.WriteXsiType("DialUpConnection", "");
            }
            this.WriteAttribute("Name", "", ((global::Galrotro.Data.OPCO.DialUpConnection)o).Name);
            this.WriteAttribute("Login", "", ((global::Galrotro.Data.OPCO.DialUpConnection)o).Login);
            this.WriteEndElement(o);
        }
        
        /// <summary>
        /// Writes the UltraCard section entirely as attributes: Enabled and Timeout through
        /// XmlConvert, plus five string attributes (Activate, Status, RequestMaster, RequestSlave,
        /// SetMaster) that are dropped when null. No child elements are written, so this element is
        /// always empty.
        /// </summary>
        private void Write92_UltraCardDef(string n, string ns, global::Galrotro.Data.UltraCardDef o, bool isNullable, bool needType) {
            if ((((object)o) == null)) {
                if (isNullable) {
                    this.WriteNullTagLiteral(n, ns);
                }
                return;
            }
            if ((needType == false)) {
                System.Type t = o.GetType();
                if ((t != typeof(global::Galrotro.Data.UltraCardDef))) {
                    throw this.CreateUnknownTypeException(o);
                }
            }
            this.WriteStartElement(n, ns, o, false);
            if (needType) {
                this.WriteXsiType("UltraCardDef", "");
            }
            this.WriteAttribute("Enabled", "", System.Xml.XmlConvert.ToString(((global::Galrotro.Data.UltraCardDef)(o)).Enabled));
            this.WriteAttribute("Activate", "", ((global::Galrotro.Data.UltraCardDef)(o)).Activate);
            this.WriteAttribute("Status", "", ((global::Galrotro.Data.UltraCardDef)(o)).Status);
            this.WriteAttribute("Timeout", "", System.Xml.XmlConvert.ToString(((global::Galrotro.Data.UltraCardDef)(o)).Timeout));
            this.WriteAttribute("RequestMaster", "", ((global::Galrotro.Data.UltraCardDef)(o)).RequestMaster);
            this.WriteAttribute("RequestSlave", "", ((global::Galrotro.Data.UltraCardDef)(o)).RequestSlave);
            this.WriteAttribute("SetMaster", "", ((global::Galrotro.Data.UltraCardDef)(o)).SetMaster);
            this.WriteEndElement(o);
        }
        
        /// <summary>
        /// Writes the Voucher section: thirteen attributes covering input rules, pass rules,
        /// channel type and ShowOriginal, followed by the five per-channel children in the order
        /// OutUssd, InUssd, OutSMS, InSMS, WSCall. MinLen, MaxLen, PassMinLen and PassMaxLen go
        /// through XmlConvert, so a length of 16 is written as the invariant text 16.
        /// </summary>
        private void Write91_VoucherDef(string n, string ns, global::Galrotro.Data.VoucherDef o, bool isNullable, bool needType) {
            if ((((object)o) == null)) {
                if (isNullable) {
                    this.WriteNullTagLiteral(n, ns);
                }
                return;
            }
            if ((needType == false)) {
                System.Type t = o.GetType();
                if ((t != typeof(global::Galrotro.Data.VoucherDef))) {
                    throw this.CreateUnknownTypeException(o);
                }
            }
            this.WriteStartElement(n, ns, o, false);
            if (needType) {
                this.WriteXsiType("VoucherDef", "");
            }
            this.WriteAttribute("Enabled", "", System.Xml.XmlConvert.ToString(((global::Galrotro.Data.VoucherDef)(o)).Enabled));
            this.WriteAttribute("InputPattern", "", ((global::Galrotro.Data.VoucherDef)(o)).InputPattern);
            this.WriteAttribute("MinLen", "", System.Xml.XmlConvert.ToString(((global::Galrotro.Data.VoucherDef)(o)).MinLen));
            this.WriteAttribute("MaxLen", "", System.Xml.XmlConvert.ToString(((global::Galrotro.Data.VoucherDef)(o)).MaxLen));
            this.WriteAttribute("Command", "", ((global::Galrotro.Data.VoucherDef)(o)).Command);
            this.WriteAttribute("ResultOkPattern", "", ((global::Galrotro.Data.VoucherDef)(o)).ResultOkPattern);
            this.WriteAttribute("Timeout", "", System.Xml.XmlConvert.ToString(((global::Galrotro.Data.VoucherDef)(o)).Timeout));
            this.WriteAttribute("UsePass", "", System.Xml.XmlConvert.ToString(((global::Galrotro.Data.VoucherDef)(o)).UsePass));
            this.WriteAttribute("PassPattern", "", ((global::Galrotro.Data.VoucherDef)(o)).PassPattern);
            this.WriteAttribute("PassMinLen", "", System.Xml.XmlConvert.ToString(((global::Galrotro.Data.VoucherDef)(o)).PassMinLen));
            this.WriteAttribute("PassMaxLen", "", System.Xml.XmlConvert.ToString(((global::Galrotro.Data.VoucherDef)(o)).PassMaxLen));
            // Type is mapped by the same ChannelType writer used by OwnNumber and Balance, and
            // comes after the pass rules but before ShowOriginal.
            this.WriteAttribute("Type", "", this.Write29_ChannelType(((global::Galrotro.Data.VoucherDef)(o)).Type));
            this.WriteAttribute("ShowOriginal", "", System.Xml.XmlConvert.ToString(((global::Galrotro.Data.VoucherDef)(o)).ShowOriginal));
            this.Write31_OutUssdDef("OutUssd", "", ((global::Galrotro.Data.VoucherDef)o).OutUssd, false, false);
            this.Write39_InUssdDef("InUssd", "", ((global::Galrotro.Data.VoucherDef)o).InUssd, false, false);
            this.Write40_OutSMSDef("OutSMS", "", ((global::Galrotro.Data.VoucherDef)o).OutSMS, false, false);
            this.Write43_InSMSDef("InSMS", "", ((global::Galrotro.Data.VoucherDef)o).InSMS, false, false);
            this.Write47_WsCallDef("WSCall", "", ((global::Galrotro.Data.VoucherDef)o).WsCall, false, false);
            this.WriteEndElement(o);
        }
        
        /// <summary>
        /// Writes a list of service modules, one Module element per entry, inside the element named
        /// by the caller. It is called for the top-level NonAbcModules section and for the Modules
        /// child of each roaming block, so the same layout appears at two depths.
        /// </summary>
        private void Write84_ServiceModules(string n, string ns, global::Galrotro.Data.OPCO.ServiceModules o, bool isNullable, bool needType) {
            if ((((object)o) == null)) {
                if (isNullable) {
                    this.WriteNullTagLiteral(n, ns);
                }
                return;
            }
            if ((needType == false)) {
                System.Type t = o.GetType();
                if ((t != typeof(global::Galrotro.Data.OPCO.ServiceModules))) {
                    throw this.CreateUnknownTypeException(o);
                }
            }
            this.WriteStartElement(n, ns, o, false);
            if (needType) {
                this.WriteXsiType("ServiceModules", "");
            }
            global::System.Collections.Generic.List<global::Galrotro.Data.OPCO.ServiceModule> a1 = ((global::Galrotro.Data.OPCO.ServiceModules)(o)).Modules;
            if ((a1 != null)) {
                for (int i2 = 0; (i2 < ((global::System.Collections.ICollection)(a1)).Count); i2 = (i2 + 1)) {
                    this.Write83_ServiceModule("Module", "", ((global::Galrotro.Data.OPCO.ServiceModule)(a1[i2])), false, false);
                }
            }
            this.WriteEndElement(o);
        }
        
        /// <summary>
        /// Writes one module as five attributes. Bearer is filled from ModuleType through
        /// Write81_RankModuleType, and Visible through Write82_ModuleVisibility. Index and Expanded
        /// are converted through XmlConvert, so an Index of 3 is written as the text 3 and is never
        /// dropped.
        /// </summary>
        private void Write83_ServiceModule(string n, string ns, global::Galrotro.Data.OPCO.ServiceModule o, bool isNullable, bool needType) {
            if ((((object)o) == null)) {
                if (isNullable) {
                    this.WriteNullTagLiteral(n, ns);
                }
                return;
            }
            if ((needType == false)) {
                System.Type t = o.GetType();
                if ((t != typeof(global::Galrotro.Data.OPCO.ServiceModule))) {
                    throw this.CreateUnknownTypeException(o);
                }
            }
            this.WriteStartElement(n, ns, o, false);
            if (needType) {
                this.WriteXsiType("ServiceModule", "");
            }
            this.WriteAttribute("Bearer", "", this.Write81_RankModuleType(((global::Galrotro.Data.OPCO.ServiceModule)o).ModuleType));
            this.WriteAttribute("Visible", "", this.Write82_ModuleVisibility(((global::Galrotro.Data.OPCO.ServiceModule)o).Visible));
            this.WriteAttribute("Enabled", "", System.Xml.XmlConvert.ToString(((global::Galrotro.Data.OPCO.ServiceModule)o).Enabled));
            this.WriteAttribute("Index", "", System.Xml.XmlConvert.ToString(((global::Galrotro.Data.OPCO.ServiceModule)o).Index));
            this.WriteAttribute("Expanded", "", System.Xml.XmlConvert.ToString(((global::Galrotro.Data.OPCO.ServiceModule)o).Expanded));
            this.WriteEndElement(o);
        }
        
        /// <summary>
        /// Maps ModuleVisibility; only Inherit and WhenConnected are handled, and any other value
        /// throws while the Module element is open.
        /// </summary>
        private string Write82_ModuleVisibility(global::Galrotro.Data.ModuleVisibility v) {
            string s = null;
            switch (v) {
                case global::Galrotro.Data.ModuleVisibility.Inherit:
                    s = @"Inherit";
                    break;
                case global::Galrotro.Data.ModuleVisibility.WhenConnected:
                    s = @"WhenConnected";
                    break;
                default:
                    throw this.CreateInvalidEnumValueException(((long)(v)).ToString(System.Globalization.CultureInfo.InvariantCulture), "Galrotro.Data.ModuleVisibility");
            }
            return s;
        }
        
        /// <summary>
        /// Maps RankModuleType for the Bearer attribute: None, LAN, PreferredWLAN, WWAN,
        /// WebSessions, OtherWLAN or DialUp. Each case sets the exact spelling that ends up in the
        /// document, including the mixed case of PreferredWLAN and OtherWLAN.
        /// </summary>
        private string Write81_RankModuleType(global::Galrotro.Data.RankModuleType v) {
            string s = null;
            switch (v) {
                case global::Galrotro.Data.RankModuleType.None:
                    s = @"None";
                    break;
                case global::Galrotro.Data.RankModuleType.LAN:
                    s = @"LAN";
                    break;
                case global::Galrotro.Data.RankModuleType.PreferredWLAN:
                    s = @"PreferredWLAN";
                    break;
                case global::Galrotro.Data.RankModuleType.WWAN:
                    s = @"WWAN";
                    break;
                case global::Galrotro.Data.RankModuleType.WebSessions:
                    s = @"WebSessions";
                    break;
                case global::Galrotro.Data.RankModuleType.OtherWLAN:
                    s = @"OtherWLAN";
                    break;
                case global::Galrotro.Data.RankModuleType.DialUp:
                    s = @"DialUp";
                    break;
                default:
                    throw this.CreateInvalidEnumValueException(((long)(v)).ToString(System.Globalization.CultureInfo.InvariantCulture), "Galrotro.Data.RankModuleType");
            }
            return s;
        }
        
        /// <summary>
        /// Writes the AlwaysBestConnected section: two browser URL strings as elements, then
        /// PrefWlans, SwitchingBehaviour, AutoVpn, Subscription, the National and International
        /// roaming blocks, QoS and Wispr. National and International are both RoamingSpecificDef
        /// objects written by the same method, so they differ only in element name.
        /// </summary>
        private void Write90_AlwaysBestConnectedDef(string n, string ns, global::Galrotro.Data.OPCO.AlwaysBestConnectedDef o, bool isNullable, bool needType) {
            if ((((object)o) == null)) {
                if (isNullable) {
                    this.WriteNullTagLiteral(n, ns);
                }
                return;
            }
            if ((needType == false)) {
                System.Type t = o.GetType();
                if ((t != typeof(global::Galrotro.Data.OPCO.AlwaysBestConnectedDef))) {
                    throw this.CreateUnknownTypeException(o);
                }
            }
            this.WriteStartElement(n, ns, o, false);
            if (needType) {
                this.WriteXsiType("AlwaysBestConnectedDef", "");
            }
            this.WriteElementString("WWanOpenBrowserUrl", "", ((global::Galrotro.Data.OPCO.AlwaysBestConnectedDef)(o)).WWanOpenBrowserUrl);
            this.WriteElementString("WLanOpenBrowserUrl", "", ((global::Galrotro.Data.OPCO.AlwaysBestConnectedDef)(o)).WLanOpenBrowserUrl);
            this.Write73_PreferredWlans("PrefWlans", "", ((global::Galrotro.Data.OPCO.AlwaysBestConnectedDef)o).PrefWlans, false, false);
            this.Write76_SwitchingBehaviourDef("SwitchingBehaviour", "", ((global::Galrotro.Data.OPCO.AlwaysBestConnectedDef)o).SwitchingBehaviour, false, false);
            this.Write77_AutoVpnDef("AutoVpn", "", ((global::Galrotro.Data.OPCO.AlwaysBestConnectedDef)o).AutoVpn, false, false);
            this.Write79_SubscriptionDef("Subscription", "", ((global::Galrotro.Data.OPCO.AlwaysBestConnectedDef)o).Subscription, false, false);
            // National comes before International, and both go to Write85_RoamingSpecificDef.
            // Passing the same instance to both gives two identical blocks, because the first
            // element is closed before the second opens.
            this.Write85_RoamingSpecificDef("National", "", ((global::Galrotro.Data.OPCO.AlwaysBestConnectedDef)o).National, false, false);
            this.Write85_RoamingSpecificDef("International", "", ((global::Galrotro.Data.OPCO.AlwaysBestConnectedDef)o).International, false, false);
            // The element is spelled QoS while the property is Qos; the string argument decides
            // the name in the document.
            this.Write87_QosDef("QoS", "", ((global::Galrotro.Data.OPCO.AlwaysBestConnectedDef)o).Qos, false, false);
            this.Write89_WisprDef("Wispr", "", ((global::Galrotro.Data.OPCO.AlwaysBestConnectedDef)o).Wispr, false, false);
            this.WriteEndElement(o);
        }
        
        /// <summary>
        /// Writes the WISPr settings: an Algorithm attribute, two anchor points named Arbitrary and
        /// KeepAlive, four timeout elements, two repeated URL lists and a UserAgent string. Each
        /// URL list becomes a run of sibling elements with no wrapper, and the HotspotUrl run
        /// always comes before the LogoffUrl run.
        /// </summary>
        private void Write89_WisprDef(string n, string ns, global::Galrotro.Data.OPCO.WisprDef o, bool isNullable, bool needType) {
            if ((((object)o) == null)) {
                if (isNullable) {
                    this.WriteNullTagLiteral(n, ns);
                }
                return;
            }
            if ((needType == false)) {
                System.Type t = o.GetType();
                if ((t != typeof(global::Galrotro.Data.OPCO.WisprDef))) {
                    throw this.CreateUnknownTypeException(o);
                }
            }
            this.WriteStartElement(n, ns, o, false);
            if (needType) {
                this.WriteXsiType("WisprDef", "");
            }
            this.WriteAttribute("Algorithm", "", this.Write88_WisprAlgorithm(((global::Galrotro.Data.OPCO.WisprDef)o).Algorithm));
            this.Write80_AnchorPointDef("Arbitrary", "", ((global::Galrotro.Data.OPCO.WisprDef)o).Arbitrary, false, false);
            this.Write80_AnchorPointDef("KeepAlive", "", ((global::Galrotro.Data.OPCO.WisprDef)o).KeepAlive, false, false);
            // The timeouts are converted by XmlConvert from values that cannot be null, so they
            // are written even when zero; among this element's children, only the string elements
            // and the anchor points can vanish from the output.
            this.WriteElementStringRaw("CredentialsTimeout", "", System.Xml.XmlConvert.ToString(((global::Galrotro.Data.OPCO.WisprDef)o).CredentialsTimeout));
            this.WriteElementStringRaw("PollingTimeout", "", System.Xml.XmlConvert.ToString(((global::Galrotro.Data.OPCO.WisprDef)o).PollingTimeout));
            this.WriteElementStringRaw("LogoffTimeout", "", System.Xml.XmlConvert.ToString(((global::Galrotro.Data.OPCO.WisprDef)o).LogoffTimeout));
            this.WriteElementStringRaw("FailureTimeout", "", System.Xml.XmlConvert.ToString(((global::Galrotro.Data.OPCO.WisprDef)o).FailureTimeout));
            // A null string inside the list is skipped by WriteElementString, so a list of three
            // URLs with one null yields two HotspotUrl elements. An empty string still yields an
            // element.
            global::System.Collections.Generic.List<string> a1 = ((global::Galrotro.Data.OPCO.WisprDef)(o)).HotspotUrl;
            if ((a1 != null)) {
                for (int i2 = 0; (i2 < ((global::System.Collections.ICollection)(a1)).Count); i2 = (i2 + 1)) {
                    this.WriteElementString("HotspotUrl", "", a1[i2]);
                }
            }
            global::System.Collections.Generic.List<string> a3 = ((global::Galrotro.Data.OPCO.WisprDef)(o)).LogoffUrl;
            if ((a3 != null)) {
                for (int i4 = 0; (i4 < ((global::System.Collections.ICollection)(a3)).Count); i4 = (i4 + 1)) {
                    this.WriteElementString("LogoffUrl", "", a3[i4]);
                }
            }
            // UserAgent comes last, after both URL runs, and is skipped when null.
            this.WriteElementString("UserAgent", "", ((global::Galrotro.Data.OPCO.WisprDef)o).UserAgent);
            this.WriteEndElement(o);
        }
        
        /// <summary>
        /// Writes an anchor point: Latency and ResponsePattern attributes plus a Server element. It
        /// is the most reused object writer in this class, serving the Arbitrary and KeepAlive
        /// children of Wispr, the MainServer and BackupServer of QoS, and AnchorPoint1 and
        /// AnchorPoint2 of each roaming block.
        /// </summary>
        private void Write80_AnchorPointDef(string n, string ns, global::Galrotro.Data.OPCO.AnchorPointDef o, bool isNullable, bool needType) {
            if ((((object)o) == null)) {
                if (isNullable) {
                    this.WriteNullTagLiteral(n, ns);
                }
                return;
            }
            if ((needType == false)) {
                System.Type t = o.GetType();
                if ((t != typeof(global::Galrotro.Data.OPCO.AnchorPointDef))) {
                    throw this.CreateUnknownTypeException(o);
                }
            }
            this.WriteStartElement(n, ns, o, false);
            if (needType) {
                this.WriteXsiType("AnchorPointDef", "");
            }
            // Latency goes through XmlConvert and is always present; ResponsePattern is a string
            // attribute and is dropped when null.
            this.WriteAttribute("Latency", "", System.Xml.XmlConvert.ToString(((global::Galrotro.Data.OPCO.AnchorPointDef)o).Latency));
            this.WriteAttribute("ResponsePattern", "", ((global::Galrotro.Data.OPCO.AnchorPointDef)o).ResponsePattern);
            this.WriteElementString("Server", "", ((global::Galrotro.Data.OPCO.AnchorPointDef)o).Server);
            this.WriteEndElement(o);
        }
        
        /// <summary>
        /// Maps WisprAlgorithm, which has two handled members, for the Wispr Algorithm attribute.
        /// QosAlgorithm below has the same two spellings but is a separate enum with its own
        /// mapper.
        /// </summary>
        private string Write88_WisprAlgorithm(global::Galrotro.Data.WisprAlgorithm v) {
            string s = null;
            switch (v) {
                case global::Galrotro.Data.WisprAlgorithm.None:
                    s = @"None";
                    break;
                case global::Galrotro.Data.WisprAlgorithm.Sfr:
                    s = @"Sfr";
                    break;
                default:
                    throw this.CreateInvalidEnumValueException(((long)(v)).ToString(System.Globalization.CultureInfo.InvariantCulture), "Galrotro.Data.WisprAlgorithm");
            }
            return s;
        }
        
        /// <summary>
        /// Writes the QoS settings: an Algorithm attribute, four numeric elements for bandwidths
        /// and timeouts, the MainServer and BackupServer anchor points, then the MainServerFile and
        /// BackupServerFile strings. Wwan2WlanBandwidth is written before Wlan2WwanBandwidth.
        /// </summary>
        private void Write87_QosDef(string n, string ns, global::Galrotro.Data.OPCO.QosDef o, bool isNullable, bool needType) {
            if ((((object)o) == null)) {
                if (isNullable) {
                    this.WriteNullTagLiteral(n, ns);
                }
                return;
            }
            if ((needType == false)) {
                System.Type t = o.GetType();
                if ((t != typeof(global::Galrotro.Data.OPCO.QosDef))) {
                    throw this.CreateUnknownTypeException(o);
                }
            }
            this.WriteStartElement(n, ns, o, false);
            if (needType) {
                this.WriteXsiType("QosDef", "");
            }
            this.WriteAttribute("Algorithm", "", this.Write86_QosAlgorithm(((global::Galrotro.Data.OPCO.QosDef)o).Algorithm));
            this.WriteElementStringRaw("Wwan2WlanBandwidth", "", System.Xml.XmlConvert.ToString(((global::Galrotro.Data.OPCO.QosDef)o).Wwan2WlanBandwidth));
            this.WriteElementStringRaw("Wlan2WwanBandwidth", "", System.Xml.XmlConvert.ToString(((global::Galrotro.Data.OPCO.QosDef)o).Wlan2WwanBandwidth));
            this.WriteElementStringRaw("SuccessTimeout", "", System.Xml.XmlConvert.ToString(((global::Galrotro.Data.OPCO.QosDef)o).SuccessTimeout));
            this.WriteElementStringRaw("FailureTimeout", "", System.Xml.XmlConvert.ToString(((global::Galrotro.Data.OPCO.QosDef)o).FailureTimeout));
            // Both servers use the anchor point writer, so their Server element sits one level
            // deeper than the MainServerFile and BackupServerFile elements that follow.
            this.Write80_AnchorPointDef("MainServer", "", ((global::Galrotro.Data.OPCO.QosDef)o).MainServer, false, false);
            this.Write80_AnchorPointDef("BackupServer", "", ((global::Galrotro.Data.OPCO.QosDef)o).BackupServer, false, false);
            this.WriteElementString("MainServerFile", "", ((global::Galrotro.Data.OPCO.QosDef)o).MainServerFile);
            this.WriteElementString("BackupServerFile", "", ((global::Galrotro.Data.OPCO.QosDef)o).BackupServerFile);
            this.WriteEndElement(o);
        }
        
        /// <summary>
        /// Maps QosAlgorithm for the QoS Algorithm attribute; values other than its two handled
        /// members throw.
        /// </summary>
        private string Write86_QosAlgorithm(global::Galrotro.Data.QosAlgorithm v) {
            string s = null;
            switch (v) {
                case global::Galrotro.Data.QosAlgorithm.None:
                    s = @"None";
                    break;
                case global::Galrotro.Data.QosAlgorithm.Sfr:
                    s = @"Sfr";
                    break;
                default:
                    throw this.CreateInvalidEnumValueException(((long)(v)).ToString(System.Globalization.CultureInfo.InvariantCulture), "Galrotro.Data.QosAlgorithm");
            }
            return s;
        }
        
        /// <summary>
        /// Writes one roaming block with two anchor points and a Modules child. The Modules child
        /// is filled by the same writer used for the top-level NonAbcModules section, so module
        /// entries here look exactly like those.
        /// </summary>
        private void Write85_RoamingSpecificDef(string n, string ns, global::Galrotro.Data.OPCO.RoamingSpecificDef o, bool isNullable, bool needType) {
            if ((((object)o) == null)) {
                if (isNullable) {
                    this.WriteNullTagLiteral(n, ns);
                }
                return;
            }
            if ((needType == false)) {
                System.Type t = o.GetType();
                if ((t != typeof(global::Galrotro.Data.OPCO.RoamingSpecificDef))) {
                    throw this.CreateUnknownTypeException(o);
                }
            }
            this.WriteStartElement(n, ns, o, false);
            if (needType) {
                this.WriteXsiType("RoamingSpecificDef", "");
            }
            this.Write80_AnchorPointDef("AnchorPoint1", "", ((global::Galrotro.Data.OPCO.RoamingSpecificDef)o).AnchorPoint1, false, false);
            this.Write80_AnchorPointDef("AnchorPoint2", "", ((global::Galrotro.Data.OPCO.RoamingSpecificDef)o).AnchorPoint2, false, false);
            this.Write84_ServiceModules("Modules", "", ((global::Galrotro.Data.OPCO.RoamingSpecificDef)o).Modules, false, false);
            this.WriteEndElement(o);
        }
        
        /// <summary>
        /// Writes the subscription check: Check and Timeout attributes, then Server, ResultPattern
        /// and LicencePattern elements, each left out when null. Check comes from
        /// Write78_LicenceCheck.
        /// </summary>
        private void Write79_SubscriptionDef(string n, string ns, global::Galrotro.Data.OPCO.SubscriptionDef o, bool isNullable, bool needType) {
            if ((((object)o) == null)) {
                if (isNullable) {
                    this.WriteNullTagLiteral(n, ns);
                }
                return;
            }
            if ((needType == false)) {
                System.Type t = o.GetType();
                if ((t != typeof(global::Galrotro.Data.OPCO.SubscriptionDef))) {
                    throw this.CreateUnknownTypeException(o);
                }
            }
            this.WriteStartElement(n, ns, o, false);
            if (needType) {
                this.WriteXsiType("SubscriptionDef", "");
            }
            this.WriteAttribute("Check", "", this.Write78_LicenceCheck(((global::Galrotro.Data.OPCO.SubscriptionDef)o).Check));
            this.WriteAttribute("Timeout", "", System.Xml.XmlConvert.ToString(((global::Galrotro.Data.OPCO.SubscriptionDef)o).Timeout));
            this.WriteElementString("Server", "", ((global::Galrotro.Data.OPCO.SubscriptionDef)o).Server);
            this.WriteElementString("ResultPattern", "", ((global::Galrotro.Data.OPCO.SubscriptionDef)o).ResultPattern);
            this.WriteElementString("LicencePattern", "", ((global::Galrotro.Data.OPCO.SubscriptionDef)o).LicencePattern);
            this.WriteEndElement(o);
        }
        
        /// <summary>
        /// Maps LicenceCheck to Never, Daily, Weekly or Monthly for the Check attribute; any other
        /// value throws.
        /// </summary>
        private string Write78_LicenceCheck(global::Galrotro.Data.LicenceCheck v) {
            string s = null;
            switch (v) {
                case global::Galrotro.Data.LicenceCheck.Never:
                    s = @"Never";
                    break;
                case global::Galrotro.Data.LicenceCheck.Daily:
                    s = @"Daily";
                    break;
                case global::Galrotro.Data.LicenceCheck.Weekly:
                    s = @"Weekly";
                    break;
                case global::Galrotro.Data.LicenceCheck.Monthly:
                    s = @"Monthly";
                    break;
                default:
                    throw this.CreateInvalidEnumValueException(((long)(v)).ToString(System.Globalization.CultureInfo.InvariantCulture), "Galrotro.Data.LicenceCheck");
            }
            return s;
        }
        
        /// <summary>
        /// Writes five VPN settings as child elements rather than attributes: VpnGlobal, then one
        /// per connection kind (WWAN, WebSessions, PreferredWlan, OtherWlan). Each value goes
        /// through XmlConvert and is written raw, so a flag holding true appears as a WWAN element
        /// containing true.
        /// </summary>
        private void Write77_AutoVpnDef(string n, string ns, global::Galrotro.Data.OPCO.AutoVpnDef o, bool isNullable, bool needType) {
            if ((((object)o) == null)) {
                if (isNullable) {
                    this.WriteNullTagLiteral(n, ns);
                }
                return;
            }
            if ((needType == false)) {
                System.Type t = o.GetType();
                if ((t != typeof(global::Galrotro.Data.OPCO.AutoVpnDef))) {
                    throw this.CreateUnknownTypeException(o);
                }
            }
            this.WriteStartElement(n, ns, o, false);
            if (needType) {
                this.WriteXsiType("AutoVpnDef", "");
            }
            this.WriteElementStringRaw("VpnGlobal", "", System.Xml.XmlConvert.ToString(((global::Galrotro.Data.OPCO.AutoVpnDef)o).VpnGlobal));
            this.WriteElementStringRaw("WWAN", "", System.Xml.XmlConvert.ToString(((global::Galrotro.Data.OPCO.AutoVpnDef)o).WWAN));
            this.WriteElementStringRaw("WebSessions", "", System.Xml.XmlConvert.ToString(((global::Galrotro.Data.OPCO.AutoVpnDef)o).WebSessions));
            this.WriteElementStringRaw("PreferredWlan", "", System.Xml.XmlConvert.ToString(((global::Galrotro.Data.OPCO.AutoVpnDef)o).PreferredWlan));
            this.WriteElementStringRaw("OtherWlan", "", System.Xml.XmlConvert.ToString(((global::Galrotro.Data.OPCO.AutoVpnDef)o).OtherWlan));
            this.WriteEndElement(o);
        }
        
        /// <summary>
        /// Writes the switching rules as a long run of child elements: five PreventWhen values, two
        /// mode elements, RememberOnButtonMode, SuspendMethod, StepDownPeriod,
        /// AutoDisconnectManual, HasSpecialModeChange and four PromptWhen values. Elements holding
        /// enum text go through WriteElementString with the mapped string, while the XmlConvert
        /// values use WriteElementStringRaw.
        /// </summary>
        private void Write76_SwitchingBehaviourDef(string n, string ns, global::Galrotro.Data.OPCO.SwitchingBehaviourDef o, bool isNullable, bool needType) {
            if ((((object)o) == null)) {
                if (isNullable) {
                    this.WriteNullTagLiteral(n, ns);
                }
                return;
            }
            if ((needType == false)) {
                System.Type t = o.GetType();
                if ((t != typeof(global::Galrotro.Data.OPCO.SwitchingBehaviourDef))) {
                    throw this.CreateUnknownTypeException(o);
                }
            }
            this.WriteStartElement(n, ns, o, false);
            if (needType) {
                this.WriteXsiType("SwitchingBehaviourDef", "");
            }
            this.WriteElementStringRaw("PreventWhenRoaming", "", System.Xml.XmlConvert.ToString(((global::Galrotro.Data.OPCO.SwitchingBehaviourDef)o).PreventWhenRoaming));
            this.WriteElementStringRaw("PreventWhenWebSessions", "", System.Xml.XmlConvert.ToString(((global::Galrotro.Data.OPCO.SwitchingBehaviourDef)o).PreventWhenWebSessions));
            this.WriteElementStringRaw("PreventWhenVpn", "", System.Xml.XmlConvert.ToString(((global::Galrotro.Data.OPCO.SwitchingBehaviourDef)o).PreventWhenVpn));
            this.WriteElementStringRaw("PreventWhenBusy", "", System.Xml.XmlConvert.ToString(((global::Galrotro.Data.OPCO.SwitchingBehaviourDef)o).PreventWhenBusy));
            this.WriteElementStringRaw("PreventWhenNew", "", System.Xml.XmlConvert.ToString(((global::Galrotro.Data.OPCO.SwitchingBehaviourDef)o).PreventWhenNew));
            // SwitchingMode and OnButtonSwitchingMode share Write74_SwitchingBehaviourMode. That
            // mapper either returns text or throws, so both elements are always present.
            this.WriteElementString("SwitchingMode", "", this.Write74_SwitchingBehaviourMode(((global::Galrotro.Data.OPCO.SwitchingBehaviourDef)o).SwitchingMode));
            this.WriteElementString("OnButtonSwitchingMode", "", this.Write74_SwitchingBehaviourMode(((global::Galrotro.Data.OPCO.SwitchingBehaviourDef)o).OnButtonSwitchingMode));
            this.WriteElementStringRaw("RememberOnButtonMode", "", System.Xml.XmlConvert.ToString(((global::Galrotro.Data.OPCO.SwitchingBehaviourDef)o).RememberOnButtonMode));
            this.WriteElementString("SuspendMethod", "", this.Write75_AbcSuspendMethod(((global::Galrotro.Data.OPCO.SwitchingBehaviourDef)o).SuspendMethod));
            this.WriteElementStringRaw("StepDownPeriod", "", System.Xml.XmlConvert.ToString(((global::Galrotro.Data.OPCO.SwitchingBehaviourDef)o).StepDownPeriod));
            this.WriteElementStringRaw("AutoDisconnectManual", "", System.Xml.XmlConvert.ToString(((global::Galrotro.Data.OPCO.SwitchingBehaviourDef)o).AutoDisconnectManual));
            this.WriteElementStringRaw("HasSpecialModeChange", "", System.Xml.XmlConvert.ToString(((global::Galrotro.Data.OPCO.SwitchingBehaviourDef)o).HasSpecialModeChange));
            this.WriteElementStringRaw("PromptWhenRoaming", "", System.Xml.XmlConvert.ToString(((global::Galrotro.Data.OPCO.SwitchingBehaviourDef)o).PromptWhenRoaming));
            this.WriteElementStringRaw("PromptWhenWebSessions", "", System.Xml.XmlConvert.ToString(((global::Galrotro.Data.OPCO.SwitchingBehaviourDef)o).PromptWhenWebSessions));
            this.WriteElementStringRaw("PromptWhenVpn", "", System.Xml.XmlConvert.ToString(((global::Galrotro.Data.OPCO.SwitchingBehaviourDef)o).PromptWhenVpn));
            this.WriteElementStringRaw("PromptWhenBusy", "", System.Xml.XmlConvert.ToString(((global::Galrotro.Data.OPCO.SwitchingBehaviourDef)o).PromptWhenBusy));
            this.WriteEndElement(o);
        }
        
        /// <summary>
        /// Maps AbcSuspendMethod to StepDown, Manual or SpecialManual for the SuspendMethod
        /// element.
        /// </summary>
        private string Write75_AbcSuspendMethod(global::Galrotro.Data.AbcSuspendMethod v) {
            string s = null;
            switch (v) {
                case global::Galrotro.Data.AbcSuspendMethod.StepDown:
                    s = @"StepDown";
                    break;
                case global::Galrotro.Data.AbcSuspendMethod.Manual:
                    s = @"Manual";
                    break;
                case global::Galrotro.Data.AbcSuspendMethod.SpecialManual:
                    s = @"SpecialManual";
                    break;
                default:
                    throw this.CreateInvalidEnumValueException(((long)(v)).ToString(System.Globalization.CultureInfo.InvariantCulture), "Galrotro.Data.AbcSuspendMethod");
            }
            return s;
        }
        
        /// <summary>
        /// Maps SwitchingBehaviourMode to Prompt, Manual or Auto. Manual is also a spelling of
        /// AbcSuspendMethod, so the same text stands for members of two different enums depending
        /// on the element it sits in.
        /// </summary>
        private string Write74_SwitchingBehaviourMode(global::Galrotro.Data.SwitchingBehaviourMode v) {
            string s = null;
            switch (v) {
                case global::Galrotro.Data.SwitchingBehaviourMode.Prompt:
                    s = @"Prompt";
                    break;
                case global::Galrotro.Data.SwitchingBehaviourMode.Manual:
                    s = @"Manual";
                    break;
                case global::Galrotro.Data.SwitchingBehaviourMode.Auto:
                    s = @"Auto";
                    break;
                default:
                    throw this.CreateInvalidEnumValueException(((long)(v)).ToString(System.Globalization.CultureInfo.InvariantCulture), "Galrotro.Data.SwitchingBehaviourMode");
            }
            return s;
        }
        
        /// <summary>
        /// Writes the PrefWlans wrapper with one PreferredWlan element per list entry; the list
        /// property and each emitted element share the name PreferredWlan.
        /// </summary>
        private void Write73_PreferredWlans(string n, string ns, global::Galrotro.Data.PreferredWlans o, bool isNullable, bool needType) {
            if ((((object)o) == null)) {
                if (isNullable) {
                    this.WriteNullTagLiteral(n, ns);
                }
                return;
            }
            if ((needType == false)) {
                System.Type t = o.GetType();
                if ((t != typeof(global::Galrotro.Data.PreferredWlans))) {
                    throw this.CreateUnknownTypeException(o);
                }
            }
            this.WriteStartElement(n, ns, o, false);
            if (needType) {
                this.WriteXsiType("PreferredWlans", "");
            }
            global::System.Collections.Generic.List<global::Galrotro.Data.PreferredWlan> a1 = ((global::Galrotro.Data.PreferredWlans)(o)).PreferredWlan;
            if ((a1 != null)) {
                for (int i2 = 0; (i2 < ((global::System.Collections.ICollection)(a1)).Count); i2 = (i2 + 1)) {
                    this.Write72_PreferredWlan("PreferredWlan", "", ((global::Galrotro.Data.PreferredWlan)(a1[i2])), false, false);
                }
            }
            this.WriteEndElement(o);
        }
        
        /// <summary>
        /// Writes one preferred WLAN: SSID (from Ssid), Authentication and FileName attributes,
        /// then an optional WISPr child. Authentication here and on the WISPr child both use
        /// Write68_WlanAuthentication, so the same enum appears at both levels.
        /// </summary>
        private void Write72_PreferredWlan(string n, string ns, global::Galrotro.Data.PreferredWlan o, bool isNullable, bool needType) {
            if ((((object)o) == null)) {
                if (isNullable) {
                    this.WriteNullTagLiteral(n, ns);
                }
                return;
            }
            if ((needType == false)) {
                System.Type t = o.GetType();
                if ((t != typeof(global::Galrotro.Data.PreferredWlan))) {
                    throw this.CreateUnknownTypeException(o);
                }
            }
            this.WriteStartElement(n, ns, o, false);
            if (needType) {
                this.WriteXsiType("PreferredWlan", "");
            }
            this.WriteAttribute("SSID", "", ((global::Galrotro.Data.PreferredWlan)o).Ssid);
            this.WriteAttribute("Authentication", "", this.Write68_WlanAuthentication(((global::Galrotro.Data.PreferredWlan)o).Authentication));
            this.WriteAttribute("FileName", "", ((global::Galrotro.Data.PreferredWlan)o).FileName);
            this.Write71_WISPrData("WISPr", "", ((global::Galrotro.Data.PreferredWlan)o).WISPr, false, false);
            this.WriteEndElement(o);
        }
        
        /// <summary>
        /// Writes WISPr login data. Authentication is read through a cast to WlanAuth, while Login
        /// and ServerCertificate are read from o directly. The ServerCertificate child holds the
        /// fingerprint and public key.
        /// </summary>
        private void Write71_WISPrData(string n, string ns, global::Galrotro.Data.WISPrData o, bool isNullable, bool needType) {
            if ((((object)o) == null)) {
                if (isNullable) {
                    this.WriteNullTagLiteral(n, ns);
                }
                return;
            }
            if ((needType == false)) {
                System.Type t = ((object)o).GetType();
                if ((t != typeof(global::Galrotro.Data.WISPrData))) {
                    throw this.CreateUnknownTypeException(o);
                }
            }
            this.WriteStartElement(n, ns, o, false);
            if (needType) {
                this.WriteXsiType("WISPrData", "");
            }
            this.WriteAttribute("Authentication", "", this.Write68_WlanAuthentication(((global::Galrotro.Data.WlanAuth)o).Authentication));
            this.WriteAttribute("Login", "", o.Login);
            this.Write70_ServerCertificateData("ServerCertificate", "", o.ServerCertificate, false, false);
            this.WriteEndElement(o);
        }
        
        /// <summary>
        /// Writes Fingerprint and PublicKey as attributes on an empty ServerCertificate element;
        /// both strings are copied unchanged, and either is left out when null.
        /// </summary>
        private void Write70_ServerCertificateData(string n, string ns, global::Galrotro.Data.ServerCertificateData o, bool isNullable, bool needType) {
            if ((((object)o) == null)) {
                if (isNullable) {
                    this.WriteNullTagLiteral(n, ns);
                }
                return;
            }
            if ((needType == false)) {
                System.Type t = ((object)o).GetType();
                if ((t != typeof(global::Galrotro.Data.ServerCertificateData))) {
                    throw this.CreateUnknownTypeException(o);
                }
            }
            this.WriteStartElement(n, ns, o, false);
            if (needType) {
                this.WriteXsiType("ServerCertificateData", "");
            }
            this.WriteAttribute("Fingerprint", "", ((global::Galrotro.Data.ServerCertificateData)o).Fingerprint);
            this.WriteAttribute("PublicKey", "", ((global::Galrotro.Data.ServerCertificateData)o).PublicKey);
            this.WriteEndElement(o);
        }
        
        /// <summary>
        /// Maps WlanAuthentication to None or WISPr for the Authentication attributes of a
        /// preferred WLAN and its WISPr data.
        /// </summary>
        private string Write68_WlanAuthentication(global::Galrotro.Data.WlanAuthentication v) {
            string s = null;
            switch (v) {
                case global::Galrotro.Data.WlanAuthentication.None:
                    s = @"None";
                    break;
                case global::Galrotro.Data.WlanAuthentication.WISPr:
                    s = @"WISPr";
                    break;
                default:
                    throw this.CreateInvalidEnumValueException(((long)(v)).ToString(System.Globalization.CultureInfo.InvariantCulture), "Galrotro.Data.WlanAuthentication");
            }
            return s;
        }
        
        /// <summary>
        /// Writes the HomeZone section: Url, Enabled, UserOnOff and Timeout attributes, plus an
        /// optional InSMS child written by the same incoming SMS writer used for the special SMS
        /// rules.
        /// </summary>
        private void Write67_HomeZoneSettings(string n, string ns, global::Galrotro.Data.HomeZoneSettings o, bool isNullable, bool needType) {
            if ((((object)o) == null)) {
                if (isNullable) {
                    this.WriteNullTagLiteral(n, ns);
                }
                return;
            }
            if ((needType == false)) {
                System.Type t = o.GetType();
                if ((t != typeof(global::Galrotro.Data.HomeZoneSettings))) {
                    throw this.CreateUnknownTypeException(o);
                }
            }
            this.WriteStartElement(n, ns, o, false);
            if (needType) {
                this.WriteXsiType("HomeZoneSettings", "");
            }
            this.WriteAttribute("Url", "", ((global::Galrotro.Data.HomeZoneSettings)(o)).Url);
            this.WriteAttribute("Enabled", "", System.Xml.XmlConvert.ToString(((global::Galrotro.Data.HomeZoneSettings)(o)).Enabled));
            this.WriteAttribute("UserOnOff", "", System.Xml.XmlConvert.ToString(((global::Galrotro.Data.HomeZoneSettings)(o)).UserOnOff));
            this.WriteAttribute("Timeout", "", System.Xml.XmlConvert.ToString(((global::Galrotro.Data.HomeZoneSettings)(o)).Timeout));
            this.Write43_InSMSDef("InSMS", "", ((global::Galrotro.Data.HomeZoneSettings)o).InSMS, false, false);
            this.WriteEndElement(o);
        }
        
        /// <summary>
        /// Writes SmsData as three attributes. MessageValidity is filled from the
        /// MaximumMessageValidity property, so the attribute name is shorter than the property
        /// name.
        /// </summary>
        private void Write66_SMS(string n, string ns, global::Galrotro.Data.OPCO.SMS o, bool isNullable, bool needType) {
            if ((((object)o) == null)) {
                if (isNullable) {
                    this.WriteNullTagLiteral(n, ns);
                }
                return;
            }
            if ((needType == false)) {
                System.Type t = o.GetType();
                if ((t != typeof(global::Galrotro.Data.OPCO.SMS))) {
                    throw this.CreateUnknownTypeException(o);
                }
            }
            this.WriteStartElement(n, ns, o, false);
            if (needType) {
                this.WriteXsiType("SMS", "");
            }
            this.WriteAttribute("NotificationTime", "", System.Xml.XmlConvert.ToString(((global::Galrotro.Data.OPCO.SMS)o).NotificationTime));
            this.WriteAttribute("MessageValidity", "", System.Xml.XmlConvert.ToString(((global::Galrotro.Data.OPCO.SMS)o).MaximumMessageValidity));
            this.WriteAttribute("LeaveCopyOnSIM", "", System.Xml.XmlConvert.ToString(((global::Galrotro.Data.OPCO.SMS)o).LeaveCopyOnSIM));
            this.WriteEndElement(o);
        }
        
        /// <summary>
        /// Writes four converted attributes: PrivacyDenied, LAC, Cell and APN. All four come from
        /// XmlConvert, so the element always carries all of them.
        /// </summary>
        private void Write65_Reporting(string n, string ns, global::Galrotro.Data.OPCO.Reporting o, bool isNullable, bool needType) {
            if ((((object)o) == null)) {
                if (isNullable) {
                    this.WriteNullTagLiteral(n, ns);
                }
                return;
            }
            if ((needType == false)) {
                System.Type t = o.GetType();
                if ((t != typeof(global::Galrotro.Data.OPCO.Reporting))) {
                    throw this.CreateUnknownTypeException(o);
                }
            }
            this.WriteStartElement(n, ns, o, false);
            if (needType) {
                this.WriteXsiType("Reporting", "");
            }
            this.WriteAttribute("PrivacyDenied", "", System.Xml.XmlConvert.ToString(((global::Galrotro.Data.OPCO.Reporting)o).PrivacyDenied));
            this.WriteAttribute("LAC", "", System.Xml.XmlConvert.ToString(((global::Galrotro.Data.OPCO.Reporting)o).LAC));
            this.WriteAttribute("Cell", "", System.Xml.XmlConvert.ToString(((global::Galrotro.Data.OPCO.Reporting)o).Cell));
            this.WriteAttribute("APN", "", System.Xml.XmlConvert.ToString(((global::Galrotro.Data.OPCO.Reporting)o).APN));
            this.WriteEndElement(o);
        }
        
        /// <summary>
        /// Writes Phone, Url and Email as child elements, each skipped when null; a check with none
        /// set becomes an empty SimActivation element.
        /// </summary>
        private void Write64_SimActivationCheck(string n, string ns, global::Galrotro.Data.OPCO.SimActivationCheck o, bool isNullable, bool needType) {
            if ((((object)o) == null)) {
                if (isNullable) {
                    this.WriteNullTagLiteral(n, ns);
                }
                return;
            }
            if ((needType == false)) {
                System.Type t = o.GetType();
                if ((t != typeof(global::Galrotro.Data.OPCO.SimActivationCheck))) {
                    throw this.CreateUnknownTypeException(o);
                }
            }
            this.WriteStartElement(n, ns, o, false);
            if (needType) {
                this.WriteXsiType("SimActivationCheck", "");
            }
            this.WriteElementString("Phone", "", ((global::Galrotro.Data.OPCO.SimActivationCheck)o).Phone);
            this.WriteElementString("Url", "", ((global::Galrotro.Data.OPCO.SimActivationCheck)o).Url);
            this.WriteElementString("Email", "", ((global::Galrotro.Data.OPCO.SimActivationCheck)o).Email);
            this.WriteEndElement(o);
        }
        
        /// <summary>
        /// Writes the OpcoPlugins section as a wrapper element around the plugin list.
        /// </summary>
        private void Write63_QualaliaPlugins(string n, string ns, global::Galrotro.Data.QualaliaPlugins o, bool isNullable, bool needType) {
            if ((((object)o) == null)) {
                if (isNullable) {
                    this.WriteNullTagLiteral(n, ns);
                }
                return;
            }
            if ((needType == false)) {
                System.Type t = o.GetType();
                if ((t != typeof(global::Galrotro.Data.QualaliaPlugins))) {
                    throw this.CreateUnknownTypeException(o);
                }
            }
            this.WriteStartElement(n, ns, o, false);
            if (needType) {
                this.WriteXsiType("QualaliaPlugins", "");
            }
            // Every plugin in the list is written as a QualaliaPlugin element, through the same writer
            // used for single Plugin children.
            global::System.Collections.Generic.List<global::Galrotro.Data.QualaliaPlugin> a1 = ((global::Galrotro.Data.QualaliaPlugins)(o)).PluginList;
            if ((a1 != null)) {
                for (int i2 = 0; (i2 < ((global::System.Collections.ICollection)(a1)).Count); i2 = (i2 + 1)) {
                    this.Write35_QualaliaPlugin("QualaliaPlugin", "", ((global::Galrotro.Data.QualaliaPlugin)(a1[i2])), false, false);
                }
            }
            this.WriteEndElement(o);
        }
        
        /// <summary>
        /// Writes the OpcoButtons section: a wrapper holding one QualaliaProgram element per entry
        /// of ProgramList, in list order, with null entries dropped.
        /// </summary>
        private void Write62_QualaliaPrograms(string n, string ns, global::Galrotro.Data.QualaliaPrograms o, bool isNullable, bool needType) {
            if ((((object)o) == null)) {
                if (isNullable) {
                    this.WriteNullTagLiteral(n, ns);
                }
                return;
            }
            if ((needType == false)) {
                System.Type t = o.GetType();
                if ((t != typeof(global::Galrotro.Data.QualaliaPrograms))) {
                    throw this.CreateUnknownTypeException(o);
                }
            }
            this.WriteStartElement(n, ns, o, false);
            if (needType) {
                this.WriteXsiType("QualaliaPrograms", "");
            }
            global::System.Collections.Generic.List<global::Galrotro.Data.QualaliaProgram> a1 = ((global::Galrotro.Data.QualaliaPrograms)(o)).ProgramList;
            if ((a1 != null)) {
                for (int i2 = 0; (i2 < ((global::System.Collections.ICollection)(a1)).Count); i2 = (i2 + 1)) {
                    this.Write61_QualaliaProgram("QualaliaProgram", "", ((global::Galrotro.Data.QualaliaProgram)(a1[i2])), false, false);
                }
            }
            this.WriteEndElement(o);
        }
        
        private void Write61_QualaliaProgram(string n, string ns, global::Galrotro.Data.QualaliaProgram o, bool isNullable, bool needType) {
            if ((((object)o) == null)) {
                if (isNullable) {
                    this.WriteNullTagLiteral(n, ns);
                }
                return;
            }
            if ((needType == false)) {
                System.Type t = o.GetType();
                if ((t != typeof(global::Galrotro.Data.QualaliaProgram))) {
                    throw this.CreateUnknownTypeException(o);
                }
            }
            this.WriteStartElement(n, ns, o, false);
            if (needType) {
                this.WriteXsiType("QualaliaProgram", "");
            }
            this.WriteAttribute("Name", "", ((global::Galrotro.Data.QualaliaProgram)o).Name);
            this.WriteAttribute("Reminder", "", this.Write58_Reminder(((global::Galrotro.Data.QualaliaProgram)o).ConnectivityReminder));
            this.WriteAttribute("Mode", "", this.Write59_StartModus(((global::Galrotro.Data.QualaliaProgram)o).Mode));
            this.WriteAttribute("Type", "", this.Write60_ApplicationType(((global::Galrotro.Data.QualaliaProgram)o).ProgramType));
            this.WriteAttribute("Minimize", "", System.Xml.XmlConvert.ToString(((global::Galrotro.Data.QualaliaProgram)o).Minimize));
            this.WriteAttribute("InToolbar", "", System.Xml.XmlConvert.ToString(((global::Galrotro.Data.QualaliaProgram)o).InToolbar));
            this.WriteAttribute("Once", "", System.Xml.XmlConvert.ToString(((global::Galrotro.Data.QualaliaProgram)o).StartOnlyOnce));
            this.WriteAttribute("I", "", System.Xml.XmlConvert.ToString(((global::Galrotro.Data.QualaliaProgram)o).Index));
            this.WriteAttribute("Editable", "", System.Xml.XmlConvert.ToString(((global::Galrotro.Data.QualaliaProgram)o).Editable));
            this.WriteAttribute("Removeable", "", System.Xml.XmlConvert.ToString(((global::Galrotro.Data.QualaliaProgram)o).Removeable));
            this.WriteAttribute("IsOPCO", "", System.Xml.XmlConvert.ToString(((global::Galrotro.Data.QualaliaProgram)o).IsOPCO));
            this.WriteElementString("Path", "", ((global::Galrotro.Data.QualaliaProgram)o).Path);
            this.WriteElementString("Param", "", ((global::Galrotro.Data.QualaliaProgram)o).Param);
            this.WriteElementString("Text", "", ((global::Galrotro.Data.QualaliaProgram)o).Text);
            this.WriteElementString("Tooltip", "", ((global::Galrotro.Data.QualaliaProgram)o).Tooltip);
            this.WriteElementString("Image", "", ((global::Galrotro.Data.QualaliaProgram)o).Image);
            // Locs, Plugin and NotExist reuse the localisation, plugin and property-set writers,
            // so their layout matches the same children under DisplayNames, OpcoData and the
            // plugin list.
            this.Write6_Localisations("Locs", "", ((global::Galrotro.Data.QualaliaProgram)o).Locs, false, false);
            this.Write35_QualaliaPlugin("Plugin", "", ((global::Galrotro.Data.QualaliaProgram)o).Plugin, false, false);
            this.Write4_GenericProperties("NotExist", "", ((global::Galrotro.Data.QualaliaProgram)o).NotExist, false, false);
            this.WriteEndElement(o);
        }
        
        /// <summary>
        /// Writes a key-value set: a Default attribute followed by one Prop element per entry. It
        /// is used under three names: NotExist for program buttons, NetworkName for display names
        /// and RcvrOpcos for the operator entry.
        /// </summary>
        private void Write4_GenericProperties(string n, string ns, global::Galrotro.Data.GenericProperties o, bool isNullable, bool needType) {
            if ((((object)o) == null)) {
                if (isNullable) {
                    this.WriteNullTagLiteral(n, ns);
                }
                return;
            }
            if ((needType == false)) {
                System.Type t = ((object)o).GetType();
                if ((t != typeof(global::Galrotro.Data.GenericProperties))) {
                    throw this.CreateUnknownTypeException(o);
                }
            }
            this.WriteStartElement(n, ns, o, false);
            if (needType) {
                this.WriteXsiType("GenericProperties", "");
            }
            // Default is written before the Prop loop because no attribute can be added once a
            // child element has started.
            this.WriteAttribute("Default", "", ((global::Galrotro.Data.GenericProperties)o).Default);
            global::System.Collections.Generic.List<global::Galrotro.Data.GenericProperty> a1 = ((global::Galrotro.Data.GenericProperties)(o)).Props;
            if ((a1 != null)) {
                for (int i2 = 0; (i2 < ((global::System.Collections.ICollection)(a1)).Count); i2 = (i2 + 1)) {
                    this.Write3_GenericProperty("Prop", "", ((global::Galrotro.Data.GenericProperty)(a1[i2])), false, false);
                }
            }
            this.WriteEndElement(o);
        }
        
        /// <summary>
        /// Writes one Prop with Key and Val attributes. Entries with duplicate keys are written one
        /// after another exactly as they appear in the list.
        /// </summary>
        private void Write3_GenericProperty(string n, string ns, global::Galrotro.Data.GenericProperty o, bool isNullable, bool needType) {
            if ((((object)o) == null)) {
                if (isNullable) {
                    this.WriteNullTagLiteral(n, ns);
                }
                return;
            }
            if ((needType == false)) {
                System.Type t = ((object)o).GetType();
                if ((t != typeof(global::Galrotro.Data.GenericProperty))) {
                    throw this.CreateUnknownTypeException(o);
                }
            }
            this.WriteStartElement(n, ns, o, false);
            if (needType) {
                this.WriteXsiType("GenericProperty", "");
            }
            this.WriteAttribute("Key", "", ((global::Galrotro.Data.GenericProperty)o).Key);
            this.WriteAttribute("Val", "", ((global::Galrotro.Data.GenericProperty)o).Val);
            this.WriteEndElement(o);
        }
        
        /// <summary>
        /// Writes a Locs element with one Loc child per entry of LocList; a null list still leaves
        /// an empty Locs element as long as the Localisations object exists.
        /// </summary>
        private void Write6_Localisations(string n, string ns, global::Galrotro.Data.Localisations o, bool isNullable, bool needType) {
            if ((((object)o) == null)) {
                if (isNullable) {
                    this.WriteNullTagLiteral(n, ns);
                }
                return;
            }
            if ((needType == false)) {
                System.Type t = ((object)o).GetType();
                if ((t != typeof(global::Galrotro.Data.Localisations))) {
                    throw this.CreateUnknownTypeException(o);
                }
            }
            this.WriteStartElement(n, ns, o, false);
            if (needType) {
                this.WriteXsiType("Localisations", "");
            }
            global::System.Collections.Generic.List<global::Galrotro.Data.Localisation> a1 = ((global::Galrotro.Data.Localisations)(o)).LocList;
            if ((a1 != null)) {
                for (int i2 = 0; (i2 < ((global::System.Collections.ICollection)(a1)).Count); i2 = (i2 + 1)) {
                    this.Write5_Localisation("Loc", "", ((global::Galrotro.Data.Localisation)(a1[i2])), false, false);
                }
            }
            this.WriteEndElement(o);
        }
        
        /// <summary>
        /// Writes one Loc with Lang (from Language), Id and Text attributes. The attribute writer
        /// escapes the text, so quotes or ampersands in a translation still produce well-formed
        /// XML.
        /// </summary>
        private void Write5_Localisation(string n, string ns, global::Galrotro.Data.Localisation o, bool isNullable, bool needType) {
            if ((((object)o) == null)) {
                if (isNullable) {
                    this.WriteNullTagLiteral(n, ns);
                }
                return;
            }
            if ((needType == false)) {
                System.Type t = ((object)o).GetType();
                if ((t != typeof(global::Galrotro.Data.Localisation))) {
                    throw this.CreateUnknownTypeException(o);
                }
            }
            this.WriteStartElement(n, ns, o, false);
            if (needType) {
                this.WriteXsiType("Localisation", "");
            }
            this.WriteAttribute("Lang", "", ((global::Galrotro.Data.Localisation)o).Language);
            this.WriteAttribute("Id", "", ((global::Galrotro.Data.Localisation)o).Id);
            this.WriteAttribute("Text", "", ((global::Galrotro.Data.Localisation)o).Text);
            this.WriteEndElement(o);
        }
        
        /// <summary>
        /// Maps ApplicationType for the program Type attribute; seven members, from Unknown to
        /// Contract, are handled and any other value throws.
        /// </summary>
        private string Write60_ApplicationType(global::Galrotro.Data.ApplicationType v) {
            string s = null;
            switch (v) {
                case global::Galrotro.Data.ApplicationType.Unknown:
                    s = @"Unknown";
                    break;
                case global::Galrotro.Data.ApplicationType.SmsApplication:
                    s = @"SmsApplication";
                    break;
                case global::Galrotro.Data.ApplicationType.VpnClient:
                    s = @"VpnClient";
                    break;
                case global::Galrotro.Data.ApplicationType.WlanClient:
                    s = @"WlanClient";
                    break;
                case global::Galrotro.Data.ApplicationType.VoiceClient:
                    s = @"VoiceClient";
                    break;
                case global::Galrotro.Data.ApplicationType.Prepay:
                    s = @"Prepay";
                    break;
                case global::Galrotro.Data.ApplicationType.Contract:
                    s = @"Contract";
                    break;
                default:
                    throw this.CreateInvalidEnumValueException(((long)(v)).ToString(System.Globalization.CultureInfo.InvariantCulture), "Galrotro.Data.ApplicationType");
            }
            return s;
        }
        
        /// <summary>
        /// Maps StartModus for the program Mode attribute. It shares spellings such as OnStart,
        /// OnExit and OnMisaliaError with StartPlugin, and adds ManualPluginSync and
        /// ManualPluginAsync, which only this mapper handles.
        /// </summary>
        private string Write59_StartModus(global::Galrotro.Data.StartModus v) {
            string s = null;
            switch (v) {
                case global::Galrotro.Data.StartModus.Never:
                    s = @"Never";
                    break;
                case global::Galrotro.Data.StartModus.Manual:
                    s = @"Manual";
                    break;
                case global::Galrotro.Data.StartModus.BeforeConnect:
                    s = @"BeforeConnect";
                    break;
                case global::Galrotro.Data.StartModus.OnConnected:
                    s = @"OnConnected";
                    break;
                case global::Galrotro.Data.StartModus.BeforeDisconnect:
                    s = @"BeforeDisconnect";
                    break;
                case global::Galrotro.Data.StartModus.OnDisconnected:
                    s = @"OnDisconnected";
                    break;
                case global::Galrotro.Data.StartModus.OnStart:
                    s = @"OnStart";
                    break;
                case global::Galrotro.Data.StartModus.OnExit:
                    s = @"OnExit";
                    break;
                case global::Galrotro.Data.StartModus.ManualPluginSync:
                    s = @"ManualPluginSync";
                    break;
                case global::Galrotro.Data.StartModus.ManualPluginAsync:
                    s = @"ManualPluginAsync";
                    break;
                case global::Galrotro.Data.StartModus.OnMisaliaError:
                    s = @"OnMisaliaError";
                    break;
                default:
                    throw this.CreateInvalidEnumValueException(((long)(v)).ToString(System.Globalization.CultureInfo.InvariantCulture), "Galrotro.Data.StartModus");
            }
            return s;
        }
        
        /// <summary>
        /// Maps Reminder to None, Attached or Connected for the program Reminder attribute.
        /// </summary>
        private string Write58_Reminder(global::Galrotro.Data.Reminder v) {
            string s = null;
            switch (v) {
                case global::Galrotro.Data.Reminder.None:
                    s = @"None";
                    break;
                case global::Galrotro.Data.Reminder.Attached:
                    s = @"Attached";
                    break;
                case global::Galrotro.Data.Reminder.Connected:
                    s = @"Connected";
                    break;
                default:
                    throw this.CreateInvalidEnumValueException(((long)(v)).ToString(System.Globalization.CultureInfo.InvariantCulture), "Galrotro.Data.Reminder");
            }
            return s;
        }
        
        /// <summary>
        /// Writes the Setup section: six Ask and reporting values as raw converted elements, then
        /// the installation path and the two desktop shortcut strings, each omitted when null.
        /// </summary>
        private void Write57_SetupSettings(string n, string ns, global::Galrotro.Data.OPCO.SetupSettings o, bool isNullable, bool needType) {
            if ((((object)o) == null)) {
                if (isNullable) {
                    this.WriteNullTagLiteral(n, ns);
                }
                return;
            }
            if ((needType == false)) {
                System.Type t = o.GetType();
                if ((t != typeof(global::Galrotro.Data.OPCO.SetupSettings))) {
                    throw this.CreateUnknownTypeException(o);
                }
            }
            this.WriteStartElement(n, ns, o, false);
            if (needType) {
                this.WriteXsiType("SetupSettings", "");
            }
            this.WriteElementStringRaw("AskEULA", "", System.Xml.XmlConvert.ToString(((global::Galrotro.Data.OPCO.SetupSettings)o).AskEULA));
            this.WriteElementStringRaw("AskReports", "", System.Xml.XmlConvert.ToString(((global::Galrotro.Data.OPCO.SetupSettings)o).AskReports));
            this.WriteElementStringRaw("ReportingEnabled", "", System.Xml.XmlConvert.ToString(((global::Galrotro.Data.OPCO.SetupSettings)o).ReportingEnabled));
            this.WriteElementStringRaw("AskMarketSegment", "", System.Xml.XmlConvert.ToString(((global::Galrotro.Data.OPCO.SetupSettings)o).AskMarketSegment));
            this.WriteElementStringRaw("AskTcpSettings", "", System.Xml.XmlConvert.ToString(((global::Galrotro.Data.OPCO.SetupSettings)o).AskTcpSettings));
            this.WriteElementStringRaw("AskInstallationPath", "", System.Xml.XmlConvert.ToString(((global::Galrotro.Data.OPCO.SetupSettings)o).AskInstallationPath));
            this.WriteElementString("InstallationPath", "", ((global::Galrotro.Data.OPCO.SetupSettings)o).InstallationPath);
            this.WriteElementString("DesktopShortcutForMISALIA", "", ((global::Galrotro.Data.OPCO.SetupSettings)o).DesktopShortcutForMISALIA);
            this.WriteElementString("DesktopShortcutForSMS", "", ((global::Galrotro.Data.OPCO.SetupSettings)o).DesktopShortcutForSMS);
            this.WriteEndElement(o);
        }
        
        /// <summary>
        /// Writes six TCP tuning values as child elements. All are converted by XmlConvert and so
        /// are always present, even when a window size is 0.
        /// </summary>
        private void Write56_TcpSettings(string n, string ns, global::Galrotro.Data.OPCO.TcpSettings o, bool isNullable, bool needType) {
            if ((((object)o) == null)) {
                if (isNullable) {
                    this.WriteNullTagLiteral(n, ns);
                }
                return;
            }
            if ((needType == false)) {
                System.Type t = o.GetType();
                if ((t != typeof(global::Galrotro.Data.OPCO.TcpSettings))) {
                    throw this.CreateUnknownTypeException(o);
                }
            }
            this.WriteStartElement(n, ns, o, false);
            if (needType) {
                this.WriteXsiType("TcpSettings", "");
            }
            this.WriteElementStringRaw("Optimize", "", System.Xml.XmlConvert.ToString(((global::Galrotro.Data.OPCO.TcpSettings)o).Optimize));
            this.WriteElementStringRaw("TcpWindowSize", "", System.Xml.XmlConvert.ToString(((global::Galrotro.Data.OPCO.TcpSettings)o).TcpWindowSize));
            this.WriteElementStringRaw("GlobalMaxTcpWindowSize", "", System.Xml.XmlConvert.ToString(((global::Galrotro.Data.OPCO.TcpSettings)o).GlobalMaxTcpWindowSize));
            this.WriteElementStringRaw("Tcp1323Opts", "", System.Xml.XmlConvert.ToString(((global::Galrotro.Data.OPCO.TcpSettings)o).Tcp1323Opts));
            this.WriteElementStringRaw("TcpMaxConnectRetransmissions", "", System.Xml.XmlConvert.ToString(((global::Galrotro.Data.OPCO.TcpSettings)o).TcpMaxConnectRetransmissions));
            this.WriteElementStringRaw("SaveAndRestoreSettings", "", System.Xml.XmlConvert.ToString(((global::Galrotro.Data.OPCO.TcpSettings)o).SaveAndRestoreSettings));
            this.WriteEndElement(o);
        }
        
        /// <summary>
        /// Writes the Misc section: Start and Exit attributes, four converted elements, then
        /// StartupWindow, ToolTipLocation, DialNumber and PreferredConnection. Three of these come
        /// from enum mappers, and two of them, ToolTipLocation and PreferredConnection, accept
        /// combined flag values.
        /// </summary>
        private void Write55_MiscData(string n, string ns, global::Galrotro.Data.OPCO.MiscData o, bool isNullable, bool needType) {
            if ((((object)o) == null)) {
                if (isNullable) {
                    this.WriteNullTagLiteral(n, ns);
                }
                return;
            }
            if ((needType == false)) {
                System.Type t = o.GetType();
                if ((t != typeof(global::Galrotro.Data.OPCO.MiscData))) {
                    throw this.CreateUnknownTypeException(o);
                }
            }
            this.WriteStartElement(n, ns, o, false);
            if (needType) {
                this.WriteXsiType("MiscData", "");
            }
            this.WriteAttribute("Start", "", this.Write49_QualaliaStartMode(((global::Galrotro.Data.OPCO.MiscData)o).Start));
            this.WriteAttribute("Exit", "", this.Write50_QualaliaExitMode(((global::Galrotro.Data.OPCO.MiscData)o).Exit));
            this.WriteElementStringRaw("StartWhenDevicePluggedIn", "", System.Xml.XmlConvert.ToString(((global::Galrotro.Data.OPCO.MiscData)o).StartWhenDevicePluggedIn));
            this.WriteElementStringRaw("ExitWhenDeviceUnplugged", "", System.Xml.XmlConvert.ToString(((global::Galrotro.Data.OPCO.MiscData)o).ExitWhenDeviceUnplugged));
            this.WriteElementStringRaw("ToolbarVisible", "", System.Xml.XmlConvert.ToString(((global::Galrotro.Data.OPCO.MiscData)o).ToolbarVisible));
            this.WriteElementStringRaw("ShowWelcomeScreen", "", System.Xml.XmlConvert.ToString(((global::Galrotro.Data.OPCO.MiscData)o).ShowWelcomeScreen));
            this.WriteElementString("StartupWindow", "", this.Write51_StartupWindowType(((global::Galrotro.Data.OPCO.MiscData)o).StartupWindow));
            this.WriteElementString("ToolTipLocation", "", this.Write52_ToolTipLocation(((global::Galrotro.Data.OPCO.MiscData)o).ToolTipLocation));
            this.WriteElementString("DialNumber", "", ((global::Galrotro.Data.OPCO.MiscData)o).DialNumber);
            this.WriteElementString("PreferredConnection", "", this.Write54_PreferredWanConnection(((global::Galrotro.Data.OPCO.MiscData)o).PreferredConnection));
            this.WriteEndElement(o);
        }
        
        /// <summary>
        /// Maps PreferredWanConnection. A value equal to a single member returns that member's
        /// name. Any other value falls to FromEnum, which reads the value as bit flags against the
        /// ids listed beside the names.
        /// </summary>
        private string Write54_PreferredWanConnection(global::Galrotro.Data.PreferredWanConnection v) {
            string s = null;
            switch (v) {
                case global::Galrotro.Data.PreferredWanConnection.NotSupported:
                    s = @"NotSupported";
                    break;
                case global::Galrotro.Data.PreferredWanConnection.Default:
                    s = @"Default";
                    break;
                case global::Galrotro.Data.PreferredWanConnection.GPRSonly:
                    s = @"GPRSonly";
                    break;
                case global::Galrotro.Data.PreferredWanConnection.G3only:
                    s = @"G3only";
                    break;
                case global::Galrotro.Data.PreferredWanConnection.GPRSpreferred:
                    s = @"GPRSpreferred";
                    break;
                case global::Galrotro.Data.PreferredWanConnection.G3preferred:
                    s = @"G3preferred";
                    break;
                case global::Galrotro.Data.PreferredWanConnection.G4G3only:
                    s = @"G4G3only";
                    break;
                case global::Galrotro.Data.PreferredWanConnection.G4only:
                    s = @"G4only";
                    break;
                case global::Galrotro.Data.PreferredWanConnection.G4preferred:
                    s = @"G4preferred";
                    break;
                default:
                    // FromEnum walks the ids in order and skips the zero entry. For each id whose
                    // bits are all set, it appends that name, separated by a space, and clears
                    // those bits. A value of 6 therefore gives GPRSonly G3only. Bits left over at
                    // the end make it throw, so 256, which no listed id covers, fails.
                    s = FromEnum(((long)(v)), new string[] {
                                @"NotSupported",
                                @"Default",
                                @"GPRSonly",
                                @"G3only",
                                @"GPRSpreferred",
                                @"G3preferred",
                                @"G4G3only",
                                @"G4only",
                                @"G4preferred"}, new long[] {
                                ((long)(0)),
                                ((long)(1)),
                                ((long)(2)),
                                ((long)(4)),
                                ((long)(8)),
                                ((long)(16)),
                                ((long)(32)),
                                ((long)(64)),
                                ((long)(128))}, "Galrotro.Data.PreferredWanConnection");
                    break;
            }
            return s;
        }
        
        /// <summary>
        /// Maps ToolTipLocation. A value that is not a single member, such as 3, is split by
        /// FromEnum into Ribbon Views.
        /// </summary>
        private string Write52_ToolTipLocation(global::Galrotro.Data.ToolTipLocation v) {
            string s = null;
            switch (v) {
                case global::Galrotro.Data.ToolTipLocation.None:
                    s = @"None";
                    break;
                case global::Galrotro.Data.ToolTipLocation.Ribbon:
                    s = @"Ribbon";
                    break;
                case global::Galrotro.Data.ToolTipLocation.Views:
                    s = @"Views";
                    break;
                default:
                    s = FromEnum(((long)(v)), new string[] {
                                @"None",
                                @"Ribbon",
                                @"Views"}, new long[] {
                                ((long)(0)),
                                ((long)(1)),
                                ((long)(2))}, "Galrotro.Data.ToolTipLocation");
                    break;
            }
            return s;
        }
        
        /// <summary>
        /// Maps StartupWindowType to StandardView or AdvancedView for the StartupWindow element.
        /// Unlike the two flag mappers next to it, this one throws for any combined or unknown
        /// value.
        /// </summary>
        private string Write51_StartupWindowType(global::Galrotro.Data.StartupWindowType v) {
            string s = null;
            switch (v) {
                case global::Galrotro.Data.StartupWindowType.StandardView:
                    s = @"StandardView";
                    break;
                case global::Galrotro.Data.StartupWindowType.AdvancedView:
                    s = @"AdvancedView";
                    break;
                default:
                    throw this.CreateInvalidEnumValueException(((long)(v)).ToString(System.Globalization.CultureInfo.InvariantCulture), "Galrotro.Data.StartupWindowType");
            }
            return s;
        }
        
        /// <summary>
        /// Maps QualaliaExitMode for the Misc Exit attribute; seven modes, from None to
        /// CancelSetupProcess, are handled.
        /// </summary>
        private string Write50_QualaliaExitMode(global::Galrotro.Data.QualaliaExitMode v) {
            string s = null;
            switch (v) {
                case global::Galrotro.Data.QualaliaExitMode.None:
                    s = @"None";
                    break;
                case global::Galrotro.Data.QualaliaExitMode.ApplicationExit:
                    s = @"ApplicationExit";
                    break;
                case global::Galrotro.Data.QualaliaExitMode.WindowsShutdown:
                    s = @"WindowsShutdown";
                    break;
                case global::Galrotro.Data.QualaliaExitMode.Restart:
                    s = @"Restart";
                    break;
                case global::Galrotro.Data.QualaliaExitMode.InBackground:
                    s = @"InBackground";
                    break;
                case global::Galrotro.Data.QualaliaExitMode.DoNotStartNewInstance:
                    s = @"DoNotStartNewInstance";
                    break;
                case global::Galrotro.Data.QualaliaExitMode.CancelSetupProcess:
                    s = @"CancelSetupProcess";
                    break;
                default:
                    throw this.CreateInvalidEnumValueException(((long)(v)).ToString(System.Globalization.CultureInfo.InvariantCulture), "Galrotro.Data.QualaliaExitMode");
            }
            return s;
        }
        
        /// <summary>
        /// Maps QualaliaStartMode for the Misc Start attribute to InBackground,
        /// InBackgroundRestart, ShowGUI or DoNotStart.
        /// </summary>
        private string Write49_QualaliaStartMode(global::Galrotro.Data.QualaliaStartMode v) {
            string s = null;
            switch (v) {
                case global::Galrotro.Data.QualaliaStartMode.InBackground:
                    s = @"InBackground";
                    break;
                case global::Galrotro.Data.QualaliaStartMode.InBackgroundRestart:
                    s = @"InBackgroundRestart";
                    break;
                case global::Galrotro.Data.QualaliaStartMode.ShowGUI:
                    s = @"ShowGUI";
                    break;
                case global::Galrotro.Data.QualaliaStartMode.DoNotStart:
                    s = @"DoNotStart";
                    break;
                default:
                    throw this.CreateInvalidEnumValueException(((long)(v)).ToString(System.Globalization.CultureInfo.InvariantCulture), "Galrotro.Data.QualaliaStartMode");
            }
            return s;
        }
        
        /// <summary>
        /// Writes the Balance section: Type, Replace, With and Timeout attributes, then the five
        /// per-channel children in the same order as Voucher. Replace and With are plain strings,
        /// and each is left out when null.
        /// </summary>
        private void Write48_Balance(string n, string ns, global::Galrotro.Data.Balance o, bool isNullable, bool needType) {
            if ((((object)o) == null)) {
                if (isNullable) {
                    this.WriteNullTagLiteral(n, ns);
                }
                return;
            }
            if ((needType == false)) {
                System.Type t = o.GetType();
                if ((t != typeof(global::Galrotro.Data.Balance))) {
                    throw this.CreateUnknownTypeException(o);
                }
            }
            this.WriteStartElement(n, ns, o, false);
            if (needType) {
                this.WriteXsiType("Balance", "");
            }
            this.WriteAttribute("Type", "", this.Write29_ChannelType(((global::Galrotro.Data.Balance)o).Type));
            this.WriteAttribute("Replace", "", ((global::Galrotro.Data.Balance)o).Replace);
            this.WriteAttribute("With", "", ((global::Galrotro.Data.Balance)o).With);
            this.WriteAttribute("Timeout", "", System.Xml.XmlConvert.ToString(((global::Galrotro.Data.Balance)o).Timeout));
            this.Write31_OutUssdDef("OutUssd", "", ((global::Galrotro.Data.Balance)o).OutUssd, false, false);
            this.Write39_InUssdDef("InUssd", "", ((global::Galrotro.Data.Balance)o).InUssd, false, false);
            this.Write40_OutSMSDef("OutSMS", "", ((global::Galrotro.Data.Balance)o).OutSMS, false, false);
            this.Write43_InSMSDef("InSMS", "", ((global::Galrotro.Data.Balance)o).InSMS, false, false);
            this.Write47_WsCallDef("WSCall", "", ((global::Galrotro.Data.Balance)o).WsCall, false, false);
            this.WriteEndElement(o);
        }
        
        /// <summary>
        /// Writes UsageView: View and ShowWlan attributes, Source and OnlineBill elements, and a
        /// Limits child taken from the UsageLimits property.
        /// </summary>
        private void Write28_UsageViewDef(string n, string ns, global::Galrotro.Data.OPCO.UsageViewDef o, bool isNullable, bool needType) {
            if ((((object)o) == null)) {
                if (isNullable) {
                    this.WriteNullTagLiteral(n, ns);
                }
                return;
            }
            if ((needType == false)) {
                System.Type t = o.GetType();
                if ((t != typeof(global::Galrotro.Data.OPCO.UsageViewDef))) {
                    throw this.CreateUnknownTypeException(o);
                }
            }
            this.WriteStartElement(n, ns, o, false);
            if (needType) {
                this.WriteXsiType("UsageViewDef", "");
            }
            this.WriteAttribute("View", "", this.Write24_ViewType(((global::Galrotro.Data.OPCO.UsageViewDef)(o)).View));
            this.WriteAttribute("ShowWlan", "", System.Xml.XmlConvert.ToString(((global::Galrotro.Data.OPCO.UsageViewDef)(o)).ShowWlan));
            this.WriteElementString("Source", "", ((global::Galrotro.Data.OPCO.UsageViewDef)o).Source);
            this.WriteElementString("OnlineBill", "", ((global::Galrotro.Data.OPCO.UsageViewDef)o).OnlineBill);
            this.Write27_Limits("Limits", "", ((global::Galrotro.Data.OPCO.UsageViewDef)o).UsageLimits, false, false);
            this.WriteEndElement(o);
        }
        
        /// <summary>
        /// Writes the WarnDisplay attribute and then two Limit children, WWAN before WLAN, both
        /// through the same writer.
        /// </summary>
        private void Write27_Limits(string n, string ns, global::Galrotro.Data.Limits o, bool isNullable, bool needType) {
            if ((((object)o) == null)) {
                if (isNullable) {
                    this.WriteNullTagLiteral(n, ns);
                }
                return;
            }
            if ((needType == false)) {
                System.Type t = o.GetType();
                if ((t != typeof(global::Galrotro.Data.Limits))) {
                    throw this.CreateUnknownTypeException(o);
                }
            }
            this.WriteStartElement(n, ns, o, false);
            if (needType) {
                this.WriteXsiType("Limits", "");
            }
            this.WriteAttribute("WarnDisplay", "", System.Xml.XmlConvert.ToString(((global::Galrotro.Data.Limits)o).WarnDisplay));
            this.Write26_Limit("WWAN", "", ((global::Galrotro.Data.Limits)o).WWAN, false, false);
            this.Write26_Limit("WLAN", "", ((global::Galrotro.Data.Limits)o).WLAN, false, false);
            this.WriteEndElement(o);
        }
        
        /// <summary>
        /// Writes one usage limit as seven attributes: Data, Time, UseData, Prevent (through
        /// Write25_TFU), WarnBefore, WarnWhen and StartDay. All go through converters, so every
        /// attribute is present; a StartDay of 1 appears as the text 1.
        /// </summary>
        private void Write26_Limit(string n, string ns, global::Galrotro.Data.Limit o, bool isNullable, bool needType) {
            if ((((object)o) == null)) {
                if (isNullable) {
                    this.WriteNullTagLiteral(n, ns);
                }
                return;
            }
            if ((needType == false)) {
                System.Type t = o.GetType();
                if ((t != typeof(global::Galrotro.Data.Limit))) {
                    throw this.CreateUnknownTypeException(o);
                }
            }
            this.WriteStartElement(n, ns, o, false);
            if (needType) {
                this.WriteXsiType("Limit", "");
            }
            this.WriteAttribute("Data", "", System.Xml.XmlConvert.ToString(((global::Galrotro.Data.Limit)(o)).Data));
            this.WriteAttribute("Time", "", System.Xml.XmlConvert.ToString(((global::Galrotro.Data.Limit)(o)).Time));
            this.WriteAttribute("UseData", "", System.Xml.XmlConvert.ToString(((global::Galrotro.Data.Limit)(o)).UseData));
            this.WriteAttribute("Prevent", "", this.Write25_TFU(((global::Galrotro.Data.Limit)(o)).Prevent));
            this.WriteAttribute("WarnBefore", "", System.Xml.XmlConvert.ToString(((global::Galrotro.Data.Limit)(o)).WarnBefore));
            this.WriteAttribute("WarnWhen", "", System.Xml.XmlConvert.ToString(((global::Galrotro.Data.Limit)(o)).WarnWhen));
            this.WriteAttribute("StartDay", "", System.Xml.XmlConvert.ToString(((global::Galrotro.Data.Limit)(o)).StartDay));
            this.WriteEndElement(o);
        }
        
        /// <summary>
        /// Maps the three-state TFU to Unknown, False or True. These are capitalised words, unlike
        /// the lowercase true and false that XmlConvert writes for UseData beside it.
        /// </summary>
        private string Write25_TFU(global::Galrotro.Data.TFU v) {
            string s = null;
            switch (v) {
                case global::Galrotro.Data.TFU.Unknown:
                    s = @"Unknown";
                    break;
                case global::Galrotro.Data.TFU.False:
                    s = @"False";
                    break;
                case global::Galrotro.Data.TFU.True:
                    s = @"True";
                    break;
                default:
                    throw this.CreateInvalidEnumValueException(((long)(v)).ToString(System.Globalization.CultureInfo.InvariantCulture), "Galrotro.Data.TFU");
            }
            return s;
        }
        
        /// <summary>
        /// Maps ViewType for the UsageView View attribute: Default, None, LocalFile, Monthly or
        /// WebService.
        /// </summary>
        private string Write24_ViewType(global::Galrotro.Data.ViewType v) {
            string s = null;
            switch (v) {
                case global::Galrotro.Data.ViewType.Default:
                    s = @"Default";
                    break;
                case global::Galrotro.Data.ViewType.None:
                    s = @"None";
                    break;
                case global::Galrotro.Data.ViewType.LocalFile:
                    s = @"LocalFile";
                    break;
                case global::Galrotro.Data.ViewType.Monthly:
                    s = @"Monthly";
                    break;
                case global::Galrotro.Data.ViewType.WebService:
                    s = @"WebService";
                    break;
                default:
                    throw this.CreateInvalidEnumValueException(((long)(v)).ToString(System.Globalization.CultureInfo.InvariantCulture), "Galrotro.Data.ViewType");
            }
            return s;
        }
        
        /// <summary>
        /// Writes OptimisationClient: a Use attribute from Write22_OptimizationMode, an IP string
        /// element and a Port element converted by XmlConvert.
        /// </summary>
        private void Write23_Optimisation(string n, string ns, global::Galrotro.Data.OPCO.Optimisation o, bool isNullable, bool needType) {
            if ((((object)o) == null)) {
                if (isNullable) {
                    this.WriteNullTagLiteral(n, ns);
                }
                return;
            }
            if ((needType == false)) {
                System.Type t = o.GetType();
                if ((t != typeof(global::Galrotro.Data.OPCO.Optimisation))) {
                    throw this.CreateUnknownTypeException(o);
                }
            }
            this.WriteStartElement(n, ns, o, false);
            if (needType) {
                this.WriteXsiType("Optimisation", "");
            }
            this.WriteAttribute("Use", "", this.Write22_OptimizationMode(((global::Galrotro.Data.OPCO.Optimisation)o).Use));
            this.WriteElementString("IP", "", ((global::Galrotro.Data.OPCO.Optimisation)o).IP);
            this.WriteElementStringRaw("Port", "", System.Xml.XmlConvert.ToString(((global::Galrotro.Data.OPCO.Optimisation)o).Port));
            this.WriteEndElement(o);
        }
        
        /// <summary>
        /// Maps OptimizationMode for the Use attribute; three members are handled and any other
        /// value throws.
        /// </summary>
        private string Write22_OptimizationMode(global::Galrotro.Data.OptimizationMode v) {
            string s = null;
            switch (v) {
                case global::Galrotro.Data.OptimizationMode.None:
                    s = @"None";
                    break;
                case global::Galrotro.Data.OptimizationMode.ByteMobile:
                    s = @"ByteMobile";
                    break;
                case global::Galrotro.Data.OptimizationMode.FlashNettGain:
                    s = @"FlashNettGain";
                    break;
                default:
                    throw this.CreateInvalidEnumValueException(((long)(v)).ToString(System.Globalization.CultureInfo.InvariantCulture), "Galrotro.Data.OptimizationMode");
            }
            return s;
        }
        
        /// <summary>
        /// Writes DisplayNames: twenty-five string elements holding network, account and
        /// application names, each left out when null, followed by Locs, an Advertisement element
        /// from Write20_ShowAdvertisement, and a NetworkName property set.
        /// </summary>
        private void Write21_DisplayName(string n, string ns, global::Galrotro.Data.OPCO.DisplayName o, bool isNullable, bool needType) {
            if ((((object)o) == null)) {
                if (isNullable) {
                    this.WriteNullTagLiteral(n, ns);
                }
                return;
            }
            if ((needType == false)) {
                System.Type t = o.GetType();
                if ((t != typeof(global::Galrotro.Data.OPCO.DisplayName))) {
                    throw this.CreateUnknownTypeException(o);
                }
            }
            this.WriteStartElement(n, ns, o, false);
            if (needType) {
                this.WriteXsiType("DisplayName", "");
            }
            this.WriteElementString("Abc", "", ((global::Galrotro.Data.OPCO.DisplayName)o).Abc);
            this.WriteElementString("HomeZone", "", ((global::Galrotro.Data.OPCO.DisplayName)o).HomeZone);
            this.WriteElementString("GPRS", "", ((global::Galrotro.Data.OPCO.DisplayName)o).GPRS);
            this.WriteElementString("G3", "", ((global::Galrotro.Data.OPCO.DisplayName)o).G3);
            this.WriteElementString("GSM", "", ((global::Galrotro.Data.OPCO.DisplayName)o).GSM);
            this.WriteElementString("HSDPA", "", ((global::Galrotro.Data.OPCO.DisplayName)o).HSDPA);
            this.WriteElementString("EDGE", "", ((global::Galrotro.Data.OPCO.DisplayName)o).EDGE);
            this.WriteElementString("LTE", "", ((global::Galrotro.Data.OPCO.DisplayName)o).LTE);
            this.WriteElementString("LTEOrG3", "", ((global::Galrotro.Data.OPCO.DisplayName)o).LTEOrG3);
            this.WriteElementString("HSPA", "", ((global::Galrotro.Data.OPCO.DisplayName)o).HSPA);
            this.WriteElementString("WebSessionsName", "", ((global::Galrotro.Data.OPCO.DisplayName)o).WebSessionsName);
            this.WriteElementString("HSUPA", "", ((global::Galrotro.Data.OPCO.DisplayName)o).HSUPA);
            this.WriteElementString("HSPAPLUS", "", ((global::Galrotro.Data.OPCO.DisplayName)o).HSPAPLUS);
            this.WriteElementString("LAN", "", ((global::Galrotro.Data.OPCO.DisplayName)o).LAN);
            this.WriteElementString("WLAN", "", ((global::Galrotro.Data.OPCO.DisplayName)o).WLAN);
            this.WriteElementString("WWAN", "", ((global::Galrotro.Data.OPCO.DisplayName)o).WWAN);
            this.WriteElementString("DialUp", "", ((global::Galrotro.Data.OPCO.DisplayName)o).DialUp);
            this.WriteElementString("Contract", "", ((global::Galrotro.Data.OPCO.DisplayName)o).Contract);
            this.WriteElementString("Prepay", "", ((global::Galrotro.Data.OPCO.DisplayName)o).Prepay);
            this.WriteElementString("Service", "", ((global::Galrotro.Data.OPCO.DisplayName)o).Service);
            this.WriteElementString("MarketSegment", "", ((global::Galrotro.Data.OPCO.DisplayName)o).MarketSegment);
            this.WriteElementString("MarketSegmentSelection", "", ((global::Galrotro.Data.OPCO.DisplayName)o).MarketSegmentSelection);
            this.WriteElementString("OnlineBill", "", ((global::Galrotro.Data.OPCO.DisplayName)o).OnlineBill);
            this.WriteElementString("ApplicationName", "", ((global::Galrotro.Data.OPCO.DisplayName)o).ApplicationName);
            this.WriteElementString("ApplicationShortName", "", ((global::Galrotro.Data.OPCO.DisplayName)o).ApplicationShortName);
            this.Write6_Localisations("Locs", "", ((global::Galrotro.Data.OPCO.DisplayName)o).Locs, false, false);
            // Advertisement sits between two object children. Its mapper never returns null, so
            // this element is always written even when all the names above are missing.
            this.WriteElementString("Advertisement", "", this.Write20_ShowAdvertisement(((global::Galrotro.Data.OPCO.DisplayName)o).Advertisement));
            this.Write4_GenericProperties("NetworkName", "", ((global::Galrotro.Data.OPCO.DisplayName)o).NetworkName, false, false);
            this.WriteEndElement(o);
        }
        
        /// <summary>
        /// Maps ShowAdvertisement to its four spellings. InStandardAndAdvancedView is matched as a
        /// single case, and this mapper does no flag splitting.
        /// </summary>
        private string Write20_ShowAdvertisement(global::Galrotro.Data.ShowAdvertisement v) {
            string s = null;
            switch (v) {
                case global::Galrotro.Data.ShowAdvertisement.None:
                    s = @"None";
                    break;
                case global::Galrotro.Data.ShowAdvertisement.InStandardView:
                    s = @"InStandardView";
                    break;
                case global::Galrotro.Data.ShowAdvertisement.InAdvancedView:
                    s = @"InAdvancedView";
                    break;
                case global::Galrotro.Data.ShowAdvertisement.InStandardAndAdvancedView:
                    s = @"InStandardAndAdvancedView";
                    break;
                default:
                    throw this.CreateInvalidEnumValueException(((long)(v)).ToString(System.Globalization.CultureInfo.InvariantCulture), "Galrotro.Data.ShowAdvertisement");
            }
            return s;
        }
        
        /// <summary>
        /// Writes the Shortcuts wrapper with one Shortcut element per DesktopShortcuts entry.
        /// </summary>
        private void Write19_Shortcuts(string n, string ns, global::Galrotro.Data.OPCO.Shortcuts o, bool isNullable, bool needType) {
            if ((((object)o) == null)) {
                if (isNullable) {
                    this.WriteNullTagLiteral(n, ns);
                }
                return;
            }
            if ((needType == false)) {
                System.Type t = o.GetType();
                if ((t != typeof(global::Galrotro.Data.OPCO.Shortcuts))) {
                    throw this.CreateUnknownTypeException(o);
                }
            }
            this.WriteStartElement(n, ns, o, false);
            if (needType) {
                this.WriteXsiType("Shortcuts", "");
            }
            global::System.Collections.Generic.List<global::Galrotro.Data.OPCO.Shortcut> a1 = ((global::Galrotro.Data.OPCO.Shortcuts)(o)).DesktopShortcuts;
            if ((a1 != null)) {
                for (int i2 = 0; (i2 < ((global::System.Collections.ICollection)(a1)).Count); i2 = (i2 + 1)) {
                    this.Write18_Shortcut("Shortcut", "", ((global::Galrotro.Data.OPCO.Shortcut)(a1[i2])), false, false);
                }
            }
            this.WriteEndElement(o);
        }
        
        /// <summary>
        /// Writes a shortcut as six attributes. URL comes from Url, and Destination comes from
        /// Write17_ShortcutDestination, which may return several names separated by spaces.
        /// </summary>
        private void Write18_Shortcut(string n, string ns, global::Galrotro.Data.OPCO.Shortcut o, bool isNullable, bool needType) {
            if ((((object)o) == null)) {
                if (isNullable) {
                    this.WriteNullTagLiteral(n, ns);
                }
                return;
            }
            if ((needType == false)) {
                System.Type t = o.GetType();
                if ((t != typeof(global::Galrotro.Data.OPCO.Shortcut))) {
                    throw this.CreateUnknownTypeException(o);
                }
            }
            this.WriteStartElement(n, ns, o, false);
            if (needType) {
                this.WriteXsiType("Shortcut", "");
            }
            this.WriteAttribute("Name", "", ((global::Galrotro.Data.OPCO.Shortcut)o).Name);
            this.WriteAttribute("Icon", "", ((global::Galrotro.Data.OPCO.Shortcut)o).Icon);
            this.WriteAttribute("URL", "", ((global::Galrotro.Data.OPCO.Shortcut)o).Url);
            this.WriteAttribute("Text", "", ((global::Galrotro.Data.OPCO.Shortcut)o).Text);
            this.WriteAttribute("Destination", "", this.Write17_ShortcutDestination(((global::Galrotro.Data.OPCO.Shortcut)o).Destination));
            this.WriteAttribute("InToolbar", "", System.Xml.XmlConvert.ToString(((global::Galrotro.Data.OPCO.Shortcut)o).InToolbar));
            this.WriteEndElement(o);
        }
        
        /// <summary>
        /// Maps ShortcutDestination. All covers Desktop, AllProgramsMenu and Favorites together (7
        /// is 1 plus 2 plus 4) and is matched directly, so 7 is written as All. A partial
        /// combination such as 5 has no case of its own and goes to FromEnum, which gives Desktop
        /// Favorites.
        /// </summary>
        private string Write17_ShortcutDestination(global::Galrotro.Data.ShortcutDestination v) {
            string s = null;
            switch (v) {
                case global::Galrotro.Data.ShortcutDestination.None:
                    s = @"None";
                    break;
                case global::Galrotro.Data.ShortcutDestination.Desktop:
                    s = @"Desktop";
                    break;
                case global::Galrotro.Data.ShortcutDestination.AllProgramsMenu:
                    s = @"AllProgramsMenu";
                    break;
                case global::Galrotro.Data.ShortcutDestination.Favorites:
                    s = @"Favorites";
                    break;
                case global::Galrotro.Data.ShortcutDestination.All:
                    s = @"All";
                    break;
                default:
                    s = FromEnum(((long)(v)), new string[] {
                                @"None",
                                @"Desktop",
                                @"AllProgramsMenu",
                                @"Favorites",
                                @"All"}, new long[] {
                                ((long)(0)),
                                ((long)(1)),
                                ((long)(2)),
                                ((long)(4)),
                                ((long)(7))}, "Galrotro.Data.ShortcutDestination");
                    break;
            }
            return s;
        }
        
        /// <summary>
        /// Writes the APNs section: a SwitchMarketSegment attribute, then one APN element per
        /// WWANProfile in ApnAccounts with no inner wrapper, then a RoamingPartners child.
        /// </summary>
        private void Write16_Apns(string n, string ns, global::Galrotro.Data.OPCO.Apns o, bool isNullable, bool needType) {
            if ((((object)o) == null)) {
                if (isNullable) {
                    this.WriteNullTagLiteral(n, ns);
                }
                return;
            }
            if ((needType == false)) {
                System.Type t = o.GetType();
                if ((t != typeof(global::Galrotro.Data.OPCO.Apns))) {
                    throw this.CreateUnknownTypeException(o);
                }
            }
            this.WriteStartElement(n, ns, o, false);
            if (needType) {
                this.WriteXsiType("Apns", "");
            }
            this.WriteAttribute("SwitchMarketSegment", "", System.Xml.XmlConvert.ToString(((global::Galrotro.Data.OPCO.Apns)o).SwitchMarketSegment));
            global::System.Collections.Generic.List<global::Galrotro.Data.WWANProfile> a1 = ((global::Galrotro.Data.OPCO.Apns)(o)).ApnAccounts;
            if ((a1 != null)) {
                for (int i2 = 0; (i2 < ((global::System.Collections.ICollection)(a1)).Count); i2 = (i2 + 1)) {
                    this.Write13_WWANProfile("APN", "", ((global::Galrotro.Data.WWANProfile)(a1[i2])), false, false);
                }
            }
            // RoamingPartners follows all APN elements, so it is always the last child of this
            // section.
            this.Write15_RoamingPartner("RoamingPartners", "", ((global::Galrotro.Data.OPCO.Apns)o).RoamingPartners, false, false);
            this.WriteEndElement(o);
        }
        
        /// <summary>
        /// Writes the RoamingPartners element, which holds one Plmn element per entry; the type
        /// name is singular, but the element carries the whole list.
        /// </summary>
        private void Write15_RoamingPartner(string n, string ns, global::Galrotro.Data.OPCO.RoamingPartner o, bool isNullable, bool needType) {
            if ((((object)o) == null)) {
                if (isNullable) {
                    this.WriteNullTagLiteral(n, ns);
                }
                return;
            }
            if ((needType == false)) {
                System.Type t = o.GetType();
                if ((t != typeof(global::Galrotro.Data.OPCO.RoamingPartner))) {
                    throw this.CreateUnknownTypeException(o);
                }
            }
            this.WriteStartElement(n, ns, o, false);
            if (needType) {
                this.WriteXsiType("RoamingPartner", "");
            }
            global::System.Collections.Generic.List<global::Galrotro.Data.OPCO.PLMN> a1 = ((global::Galrotro.Data.OPCO.RoamingPartner)(o)).Plmn;
            if ((a1 != null)) {
                for (int i2 = 0; (i2 < ((global::System.Collections.ICollection)(a1)).Count); i2 = (i2 + 1)) {
                    this.Write14_PLMN("Plmn", "", ((global::Galrotro.Data.OPCO.PLMN)(a1[i2])), false, false);
                }
            }
            this.WriteEndElement(o);
        }
        
        /// <summary>
        /// Writes one Plmn element with an Op attribute from the Plmn string and a converted
        /// WebSessions attribute.
        /// </summary>
        private void Write14_PLMN(string n, string ns, global::Galrotro.Data.OPCO.PLMN o, bool isNullable, bool needType) {
            if ((((object)o) == null)) {
                if (isNullable) {
                    this.WriteNullTagLiteral(n, ns);
                }
                return;
            }
            if ((needType == false)) {
                System.Type t = o.GetType();
                if ((t != typeof(global::Galrotro.Data.OPCO.PLMN))) {
                    throw this.CreateUnknownTypeException(o);
                }
            }
            this.WriteStartElement(n, ns, o, false);
            if (needType) {
                this.WriteXsiType("PLMN", "");
            }
            this.WriteAttribute("Op", "", ((global::Galrotro.Data.OPCO.PLMN)o).Plmn);
            this.WriteAttribute("WebSessions", "", System.Xml.XmlConvert.ToString(((global::Galrotro.Data.OPCO.PLMN)o).WebSessions));
            this.WriteEndElement(o);
        }
        
        private void Write13_WWANProfile(string n, string ns, global::Galrotro.Data.WWANProfile o, bool isNullable, bool needType) {
            if ((((object)o) == null)) {
                if (isNullable) {
                    this.WriteNullTagLiteral(n, ns);
                }
                return;
            }
            if ((needType == false)) {
                System.Type t = ((object)o).GetType();
                if ((t != typeof(global::Galrotro.Data.WWANProfile))) {
                    throw this.CreateUnknownTypeException(o);
                }
            }
            this.WriteStartElement(n, ns, o, false);
            if (needType) {
                this.WriteXsiType("WWANProfile", "");
            }
            this.WriteAttribute("Account", "", this.Write9_AccountType(((global::Galrotro.Data.WWANProfile)o).Account));
            this.WriteAttribute("Apn", "", ((global::Galrotro.Data.WWANProfile)o).APN);
            this.WriteAttribute("HomeOP", "", ((global::Galrotro.Data.WWANProfile)o).HomeOP);
            this.WriteAttribute("Name", "", ((global::Galrotro.Data.WWANProfile)o).Name);
            this.WriteAttribute("Pass", "", ((global::Galrotro.Data.WWANProfile)o).Pass);
            this.WriteAttribute("DNS", "", ((global::Galrotro.Data.WWANProfile)o).DNS);
            this.WriteAttribute("DNS2", "", ((global::Galrotro.Data.WWANProfile)o).DNS2);
            this.WriteAttribute("I", "", System.Xml.XmlConvert.ToString(((global::Galrotro.Data.WWANProfile)o).SortOrder));
            this.WriteAttribute("User", "", ((global::Galrotro.Data.WWANProfile)o).User);
            this.WriteElementStringRaw("AutoVPN", "", System.Xml.XmlConvert.ToString(((global::Galrotro.Data.WWANProfile)o).AutoVPN));
            this.WriteElementString("ConnectionBehaviour", "", this.Write10_ConnectionBehaviour(((global::Galrotro.Data.WWANProfile)o).ConnectionBehaviour));
            this.WriteElementString("IpAddress", "", ((global::Galrotro.Data.WWANProfile)o).IpAddress);
            this.WriteElementString("WINS", "", ((global::Galrotro.Data.WWANProfile)o).WINS);
            this.WriteElementString("WINS2", "", ((global::Galrotro.Data.WWANProfile)o).WINS2);
            // Write11_Security may return several names separated by spaces when the value is a
            // combination rather than a single member.
            this.WriteElementString("Security", "", this.Write11_Security(((global::Galrotro.Data.WWANProfile)o).Security));
            this.WriteElementString("Network", "", this.Write12_Allowed(((global::Galrotro.Data.WWANProfile)o).Network));
            this.WriteEndElement(o);
        }
        
        /// <summary>
        /// Maps Allowed for the Network element: NotSet, OwnNetworkOnly, OtherNetworksOnly or
        /// AllNetworks.
        /// </summary>
        private string Write12_Allowed(global::Galrotro.Data.Allowed v) {
            string s = null;
            switch (v) {
                case global::Galrotro.Data.Allowed.NotSet:
                    s = @"NotSet";
                    break;
                case global::Galrotro.Data.Allowed.OwnNetworkOnly:
                    s = @"OwnNetworkOnly";
                    break;
                case global::Galrotro.Data.Allowed.OtherNetworksOnly:
                    s = @"OtherNetworksOnly";
                    break;
                case global::Galrotro.Data.Allowed.AllNetworks:
                    s = @"AllNetworks";
                    break;
                default:
                    throw this.CreateInvalidEnumValueException(((long)(v)).ToString(System.Globalization.CultureInfo.InvariantCulture), "Galrotro.Data.Allowed");
            }
            return s;
        }
        
        /// <summary>
        /// Maps Security. A value matching a named case returns one name. Any other value is split
        /// into names by FromEnum using the id list below, separated by spaces, and the call throws
        /// if bits remain that no listed id covers. For 3 the walk matches PAP and then SPAP,
        /// giving PAP SPAP.
        /// </summary>
        private string Write11_Security(global::Galrotro.Data.Security v) {
            string s = null;
            switch (v) {
                case global::Galrotro.Data.Security.None:
                    s = @"None";
                    break;
                case global::Galrotro.Data.Security.PAP:
                    s = @"PAP";
                    break;
                case global::Galrotro.Data.Security.SPAP:
                    s = @"SPAP";
                    break;
                case global::Galrotro.Data.Security.CHAP:
                    s = @"CHAP";
                    break;
                case global::Galrotro.Data.Security.MSCHAP:
                    s = @"MSCHAP";
                    break;
                case global::Galrotro.Data.Security.OldMSCHAP:
                    s = @"OldMSCHAP";
                    break;
                case global::Galrotro.Data.Security.MSCHAPv2:
                    s = @"MSCHAPv2";
                    break;
                case global::Galrotro.Data.Security.UseMyWindowsName:
                    s = @"UseMyWindowsName";
                    break;
                case global::Galrotro.Data.Security.Default:
                    s = @"Default";
                    break;
                case global::Galrotro.Data.Security.DefaultVista:
                    s = @"DefaultVista";
                    break;
                default:
                    s = FromEnum(((long)(v)), new string[] {
                                @"None",
                                @"PAP",
                                @"SPAP",
                                @"CHAP",
                                @"MSCHAP",
                                @"OldMSCHAP",
                                @"MSCHAPv2",
                                @"UseMyWindowsName",
                                @"Default",
                                @"DefaultVista",
                                @"DefaultWin7"}, new long[] {
                                ((long)(0)),
                                ((long)(1)),
                                ((long)(2)),
                                ((long)(4)),
                                ((long)(8)),
                                ((long)(16)),
                                ((long)(32)),
                                ((long)(64)),
                                ((long)(47)),
                                ((long)(37)),
                                ((long)(0))}, "Galrotro.Data.Security");
                    break;
            }
            return s;
        }
        
        /// <summary>
        /// Maps ConnectionBehaviour to NotSet, Automatic, Confirmed or Manual for the profile
        /// element of the same name.
        /// </summary>
        private string Write10_ConnectionBehaviour(global::Galrotro.Data.ConnectionBehaviour v) {
            string s = null;
            switch (v) {
                case global::Galrotro.Data.ConnectionBehaviour.NotSet:
                    s = @"NotSet";
                    break;
                case global::Galrotro.Data.ConnectionBehaviour.Automatic:
                    s = @"Automatic";
                    break;
                case global::Galrotro.Data.ConnectionBehaviour.Confirmed:
                    s = @"Confirmed";
                    break;
                case global::Galrotro.Data.ConnectionBehaviour.Manual:
                    s = @"Manual";
                    break;
                default:
                    throw this.CreateInvalidEnumValueException(((long)(v)).ToString(System.Globalization.CultureInfo.InvariantCulture), "Galrotro.Data.ConnectionBehaviour");
            }
            return s;
        }
        
        /// <summary>
        /// Maps AccountType for the profile Account attribute; six members, from Unknown to
        /// CustomWebSession, are handled.
        /// </summary>
        private string Write9_AccountType(global::Galrotro.Base.Contracts.AccountType v) {
            string s = null;
            switch (v) {
                case global::Galrotro.Base.Contracts.AccountType.Unknown:
                    s = @"Unknown";
                    break;
                case global::Galrotro.Base.Contracts.AccountType.Contract:
                    s = @"Contract";
                    break;
                case global::Galrotro.Base.Contracts.AccountType.Prepaid:
                    s = @"Prepaid";
                    break;
                case global::Galrotro.Base.Contracts.AccountType.WebSession:
                    s = @"WebSession";
                    break;
                case global::Galrotro.Base.Contracts.AccountType.Custom:
                    s = @"Custom";
                    break;
                case global::Galrotro.Base.Contracts.AccountType.CustomWebSession:
                    s = @"CustomWebSession";
                    break;
                default:
                    throw this.CreateInvalidEnumValueException(((long)(v)).ToString(System.Globalization.CultureInfo.InvariantCulture), "Galrotro.Base.Contracts.AccountType");
            }
            return s;
        }
        
        /// <summary>
        /// Writes the Features section: thirteen raw converted elements for switches and search
        /// timeouts, then AlertsPath, the only string, omitted when null.
        /// </summary>
        private void Write8_Feature(string n, string ns, global::Galrotro.Data.OPCO.Feature o, bool isNullable, bool needType) {
            if ((((object)o) == null)) {
                if (isNullable) {
                    this.WriteNullTagLiteral(n, ns);
                }
                return;
            }
            if ((needType == false)) {
                System.Type t = o.GetType();
                if ((t != typeof(global::Galrotro.Data.OPCO.Feature))) {
                    throw this.CreateUnknownTypeException(o);
                }
            }
            this.WriteStartElement(n, ns, o, false);
            if (needType) {
                this.WriteXsiType("Feature", "");
            }
            this.WriteElementStringRaw("ABC", "", System.Xml.XmlConvert.ToString(((global::Galrotro.Data.OPCO.Feature)o).ABC));
            this.WriteElementStringRaw("LAN", "", System.Xml.XmlConvert.ToString(((global::Galrotro.Data.OPCO.Feature)o).LAN));
            this.WriteElementStringRaw("WLAN", "", System.Xml.XmlConvert.ToString(((global::Galrotro.Data.OPCO.Feature)o).WLAN));
            this.WriteElementStringRaw("SMS", "", System.Xml.XmlConvert.ToString(((global::Galrotro.Data.OPCO.Feature)o).SMS));
            this.WriteElementStringRaw("VPN", "", System.Xml.XmlConvert.ToString(((global::Galrotro.Data.OPCO.Feature)o).VPN));
            this.WriteElementStringRaw("DialUp", "", System.Xml.XmlConvert.ToString(((global::Galrotro.Data.OPCO.Feature)o).DialUp));
            this.WriteElementStringRaw("SavePIN", "", System.Xml.XmlConvert.ToString(((global::Galrotro.Data.OPCO.Feature)o).SavePIN));
            this.WriteElementStringRaw("PowerOn", "", System.Xml.XmlConvert.ToString(((global::Galrotro.Data.OPCO.Feature)o).PowerOn));
            this.WriteElementStringRaw("NetworkSearchTimeout", "", System.Xml.XmlConvert.ToString(((global::Galrotro.Data.OPCO.Feature)o).NetworkSearchTimeout));
            this.WriteElementStringRaw("NetworkSearchTimeoutAuto", "", System.Xml.XmlConvert.ToString(((global::Galrotro.Data.OPCO.Feature)o).NetworkSearchTimeoutAuto));
            this.WriteElementStringRaw("DisableCA", "", System.Xml.XmlConvert.ToString(((global::Galrotro.Data.OPCO.Feature)o).DisableCA));
            this.WriteElementStringRaw("VoiceClient", "", System.Xml.XmlConvert.ToString(((global::Galrotro.Data.OPCO.Feature)o).VoiceClient));
            this.WriteElementStringRaw("MyLocation", "", System.Xml.XmlConvert.ToString(((global::Galrotro.Data.OPCO.Feature)o).MyLocation));
            this.WriteElementString("AlertsPath", "", ((global::Galrotro.Data.OPCO.Feature)o).AlertsPath);
            this.WriteEndElement(o);
        }
        
        /// <summary>
        /// Writes OpcoData: seven attributes (CCMNC from CcMnc, Opco from PartnerName, Country,
        /// Phone, PhonePrefix and TrunkPrefix from the Smsc properties, and DisplayLocalNumber),
        /// then the RcvrOpcos and Locs children.
        /// </summary>
        private void Write7_OpcoEntry(string n, string ns, global::Galrotro.Data.OpcoEntry o, bool isNullable, bool needType) {
            if ((((object)o) == null)) {
                if (isNullable) {
                    this.WriteNullTagLiteral(n, ns);
                }
                return;
            }
            if ((needType == false)) {
                System.Type t = ((object)o).GetType();
                if ((t != typeof(global::Galrotro.Data.OpcoEntry))) {
                    throw this.CreateUnknownTypeException(o);
                }
            }
            this.WriteStartElement(n, ns, o, false);
            if (needType) {
                this.WriteXsiType("OpcoEntry", "");
            }
            // CcMnc is converted by XmlConvert rather than copied as a string, so this attribute
            // is always present.
            this.WriteAttribute("CCMNC", "", System.Xml.XmlConvert.ToString(((global::Galrotro.Data.OpcoEntry)o).CcMnc));
            this.WriteAttribute("Opco", "", ((global::Galrotro.Data.OpcoEntry)o).PartnerName);
            this.WriteAttribute("Country", "", ((global::Galrotro.Data.OpcoEntry)o).Country);
            this.WriteAttribute("Phone", "", ((global::Galrotro.Data.OpcoEntry)o).SmscPhoneNumber);
            this.WriteAttribute("PhonePrefix", "", ((global::Galrotro.Data.OpcoEntry)o).SmscPhonePrefix);
            this.WriteAttribute("TrunkPrefix", "", ((global::Galrotro.Data.OpcoEntry)o).SmscTrunkPrefix);
            this.WriteAttribute("DisplayLocalNumber", "", System.Xml.XmlConvert.ToString(((global::Galrotro.Data.OpcoEntry)o).DisplayLocalNumber));
            this.Write4_GenericProperties("RcvrOpcos", "", ((global::Galrotro.Data.OpcoEntry)o).RcvrOpcos, false, false);
            this.Write6_Localisations("Locs", "", ((global::Galrotro.Data.OpcoEntry)o).Locs, false, false);
            this.WriteEndElement(o);
        }
        
        /// <summary>
        /// Writes BuildVersionInfo, the first child of the root: CreationDate as date-time text and
        /// VersionInfo as a string element.
        /// </summary>
        private void Write2_BuildVersion(string n, string ns, global::Galrotro.Data.BuildVersion o, bool isNullable, bool needType) {
            if ((((object)o) == null)) {
                if (isNullable) {
                    this.WriteNullTagLiteral(n, ns);
                }
                return;
            }
            if ((needType == false)) {
                System.Type t = o.GetType();
                if ((t != typeof(global::Galrotro.Data.BuildVersion))) {
                    throw this.CreateUnknownTypeException(o);
                }
            }
            this.WriteStartElement(n, ns, o, false);
            if (needType) {
                this.WriteXsiType("BuildVersion", "");
            }
            // FromDateTime gives a fixed date-time format that does not depend on culture, so the
            // value reads the same whatever locale wrote it.
            this.WriteElementStringRaw("CreationDate", "", System.Xml.Serialization.XmlSerializationWriter.FromDateTime(((global::Galrotro.Data.BuildVersion)o).CreationDate));
            this.WriteElementString("VersionInfo", "", ((global::Galrotro.Data.BuildVersion)o).VersionInfo);
            this.WriteEndElement(o);
        }
        
        /// <summary>
        /// The base writer declares this method abstract. The empty body registers no type
        /// callbacks, and no writer in this class uses any.
        /// </summary>
        protected override void InitCallbacks() {
        }
    }
}
