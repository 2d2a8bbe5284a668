/*
 * Turns a Galrotro.Platform.OPCO object graph into literal XML through the helpers of
 * XmlSerializationWriter, with Write110_OPCO as the only public entry point. Write110_OPCO starts
 * the document, then either writes a nil OPCO element or hands the object to Write109_OPCO.
 * Write109_OPCO writes one child per member in a fixed order and descends into one private writer
 * per nested type. Every object writer follows the same steps: on null it writes nothing or a nil
 * element, it rejects any runtime type other than the exact declared one, and it opens the
 * element, writes attributes, then child elements and lists, and closes the element. Enum members
 * pass through string-returning mappers that throw on values with no name, while a few flag-style
 * enums fall back to FromEnum for combined values. The element writers keep no state of their own
 * and append to the base writer's output as they are called, so the call order is the document
 * order.
 */
namespace Galrotro.Serializer.OPCO {
    using System.Diagnostics;
    using System.Xml.Serialization;
    using System.Collections;
    using System.Xml.Schema;
    using System.IO;
    using System;
    using System.Reflection;
    
    
    /// <summary>
    /// Declares no fields. All output and bookkeeping live in the XmlSerializationWriter base
    /// class, so the methods here only choose what to write, under which names and in which order.
    /// Most element writers take the same five parameters: n and ns are the element name and
    /// namespace chosen by the caller, o is the object, isNullable chooses between a nil element
    /// and no element for null, and needType asks for an xsi:type attribute.
    /// </summary>
    public class XmlSerializationWriterOPCO : System.Xml.Serialization.XmlSerializationWriter {
        
        public void Write110_OPCO(object o) {
            // The document start comes before the null check, so even a null argument produces a
            // document, one that holds only the nil root.
            WriteStartDocument();
            if ((o == null)) {
                // With no object there is nothing to descend into, so the root is written as an
                // empty OPCO element carrying xsi:nil="true". The method then returns before
                // TopLevelElement is called.
                WriteNullTagLiteral(@"OPCO", @"");
                return;
            }
            // Called once, just before the root element is opened, so the base writer treats what
            // follows as a new top-level element.
            TopLevelElement();
            // isNullable is true here, but the null case has already returned above, so
            // Write109_OPCO receives a non-null object on this path. An instance of a class
            // derived from OPCO passes the cast, but the exact-type check inside Write109_OPCO
            // then rejects it.
            this.Write109_OPCO(@"OPCO", @"", ((global::Galrotro.Platform.OPCO)(o)), true, false);
        }
        
        /// <summary>
        /// Writes the root's children in a fixed order, from BuildVersionInfo down to
        /// SpecialUpdates. Each nested member goes to its own writer with isNullable false, so a
        /// null member leaves no element at all rather than a nil element. ConflictManagerType is
        /// the only child written from an enum rather than a reference, and it is always present
        /// unless its mapper throws.
        /// </summary>
        private void Write109_OPCO(string n, string ns, global::Galrotro.Platform.OPCO o, bool isNullable, bool needType) {
            // A null object writes a nil element only when the caller asked for one; otherwise the
            // element is left out entirely and the method returns.
            if ((o == null)) {
                if (isNullable) {
                    WriteNullTagLiteral(n, ns);
                }
                return;
            }
            // needType false means the caller expects exactly the declared type. GetType is
            // compared with typeof by equality, not by assignability, so an instance of a derived
            // class makes CreateUnknownTypeException build an exception, and that exception is
            // thrown here. Every call in this class passes needType false, so this check runs for
            // each non-null object written.
            if ((needType == false)) {
                System.Type t = o.GetType();
                if ((t != typeof(global::Galrotro.Platform.OPCO))) {
                    throw CreateUnknownTypeException(o);
                }
            }
            // The object is passed along with the name so that this start can be paired with
            // WriteEndElement(o) at the end of the method. writePrefixed false and the null
            // namespace list add no prefix to the element name.
            WriteStartElement(n, ns, o, false, null);
            // The xsi:type attribute is written only for needType true, and no call in this class
            // passes true, so the output carries no type annotations.
            if ((needType == true)) WriteXsiType(@"OPCO", @"");
            // The order of these calls is the order of the child elements in the output. Element
            // names come from the string literals, not from the member names: the ApnList member
            // is written as APNs and OpcoData as OpcoData, so renaming a member leaves the XML
            // unchanged and renaming a literal changes it.
            this.Write2_BuildVersion(@"BuildVersionInfo", @"", ((global::Galrotro.Platform.BuildVersion)(o.@BuildVersionInfo)), false, false);
            this.Write7_OpcoEntry(@"OpcoData", @"", ((global::Galrotro.Platform.OpcoEntry)(o.@OpcoData)), false, false);
            this.Write9_Feature(@"Features", @"", ((global::Galrotro.Platform.OPCO.Feature)(o.@Features)), false, false);
            this.Write17_Apns(@"APNs", @"", ((global::Galrotro.Platform.OPCO.Apns)(o.@ApnList)), false, false);
            this.Write18_DisplayName(@"DisplayNames", @"", ((global::Galrotro.Platform.OPCO.DisplayName)(o.@DisplayNames)), false, false);
            this.Write23_UsageViewDef(@"UsageView", @"", ((global::Galrotro.Platform.OPCO.UsageViewDef)(o.@UsageView)), false, false);
            this.Write42_Balance(@"Balance", @"", ((global::Galrotro.Platform.Balance)(o.@Balance)), false, false);
            this.Write63_MiscData(@"Misc", @"", ((global::Galrotro.Platform.OPCO.MiscData)(o.@Misc)), false, false);
            this.Write64_SetupSettings(@"Setup", @"", ((global::Galrotro.Platform.OPCO.SetupSettings)(o.@Setup)), false, false);
            this.Write67_QualaliaPrograms(@"OpcoButtons", @"", ((global::Galrotro.Platform.QualaliaPrograms)(o.@OpcoButtons)), false, false);
            this.Write68_QualaliaPlugins(@"OpcoPlugins", @"", ((global::Galrotro.Platform.QualaliaPlugins)(o.@OpcoPlugins)), false, false);
            this.Write69_SimActivationCheck(@"SimActivation", @"", ((global::Galrotro.Platform.OPCO.SimActivationCheck)(o.@SimActivation)), false, false);
            this.Write70_Reporting(@"ReportingData", @"", ((global::Galrotro.Platform.OPCO.Reporting)(o.@ReportingData)), false, false);
            this.Write72_SMS(@"SmsData", @"", ((global::Galrotro.Platform.OPCO.SMS)(o.@SmsData)), false, false);
            this.Write73_HomeZoneSettings(@"HomeZone", @"", ((global::Galrotro.Platform.HomeZoneSettings)(o.@HomeZone)), false, false);
            this.Write93_AlwaysBestConnectedDef(@"AlwaysBestConnected", @"", ((global::Galrotro.Platform.OPCO.AlwaysBestConnectedDef)(o.@AlwaysBestConnected)), false, false);
            this.Write94_VoucherDef(@"Voucher", @"", ((global::Galrotro.Platform.VoucherDef)(o.@Voucher)), false, false);
            this.Write95_UltraCardDef(@"UltraCard", @"", ((global::Galrotro.Platform.UltraCardDef)(o.@UltraCard)), false, false);
            this.Write98_DialUpDef(@"DialUpSettings", @"", ((global::Galrotro.Platform.OPCO.DialUpDef)(o.@DialUpSettings)), false, false);
            this.Write99_OwnNumberDef(@"OwnNumber", @"", ((global::Galrotro.Platform.OwnNumberDef)(o.@OwnNumber)), false, false);
            this.Write100_SpecialSMSDef(@"SpecialSMS", @"", ((global::Galrotro.Platform.SpecialSMSDef)(o.@SpecialSMS)), false, false);
            this.Write101_SpecialUssdDef(@"SpecialUssd", @"", ((global::Galrotro.Platform.SpecialUssdDef)(o.@SpecialUssd)), false, false);
            this.Write102_CommonRegistrationDef(@"Registration", @"", ((global::Galrotro.Platform.CommonRegistrationDef)(o.@Registration)), false, false);
            // ConflictManagerType is a value and cannot be null, so this element is written unless
            // Write103_L0ConflictManagerType throws for a value with no name. If it throws,
            // serialization stops with every child above this line already in the writer.
            WriteElementString(@"ConflictManagerType", @"", this.Write103_L0ConflictManagerType(((global::Galrotro.Base.Contracts.L0ConflictManagerType)(o.@ConflictManagerType))));
            this.Write108_UpdatesDef(@"SpecialUpdates", @"", ((global::Galrotro.Platform.UpdatesDef)(o.@SpecialUpdates)), false, false);
            WriteEndElement(o);
        }
        
        /// <summary>
        /// Writes the SpecialUpdates element with one Update child per list entry. The Updates list
        /// gets no wrapper element of its own, so the Update children sit directly under
        /// SpecialUpdates.
        /// </summary>
        private void Write108_UpdatesDef(string n, string ns, global::Galrotro.Platform.UpdatesDef o, bool isNullable, bool needType) {
            if ((o == null)) {
                if (isNullable) {
                    WriteNullTagLiteral(n, ns);
                }
                return;
            }
            if ((needType == false)) {
                System.Type t = o.GetType();
                if ((t != typeof(global::Galrotro.Platform.UpdatesDef))) {
                    throw CreateUnknownTypeException(o);
                }
            }
            WriteStartElement(n, ns, o, false, null);
            if ((needType == true)) WriteXsiType(@"UpdatesDef", @"");
            // A null list writes no children and leaves an empty SpecialUpdates element. An empty
            // list gives the same output, so the two cases cannot be told apart in the XML.
            global::System.Collections.Generic.List<global::Galrotro.Platform.Update> a0 = ((global::System.Collections.Generic.List<global::Galrotro.Platform.Update>)(o.@Updates));
            if ((a0 != null)) {
                // Entries are written in index order, and Write107_Update skips a null entry
                // because isNullable is false. For example, a list of three with null at index 1
                // yields two Update elements, and the output shows no gap.
                for (int ia0 = 0; (ia0 < ((global::System.Collections.ICollection)(a0)).Count); ia0++) {
                    this.Write107_Update(@"Update", @"", ((global::Galrotro.Platform.Update)(a0[ia0])), false, false);
                }
            }
            WriteEndElement(o);
        }
        
        /// <summary>
        /// Writes one update definition: four attributes that describe when and how the update
        /// runs, then up to five channel children. The attributes come before any child because the
        /// underlying XmlWriter does not accept an attribute once child content has started.
        /// </summary>
        private void Write107_Update(string n, string ns, global::Galrotro.Platform.Update o, bool isNullable, bool needType) {
            if ((o == null)) {
                if (isNullable) {
                    WriteNullTagLiteral(n, ns);
                }
                return;
            }
            if ((needType == false)) {
                System.Type t = o.GetType();
                if ((t != typeof(global::Galrotro.Platform.Update))) {
                    throw CreateUnknownTypeException(o);
                }
            }
            WriteStartElement(n, ns, o, false, null);
            if ((needType == true)) WriteXsiType(@"Update", @"");
            // Type, Roaming and Frequency each go through a mapper that throws on a value outside
            // its known names. Such a value stops the write partway through this element's
            // attributes.
            WriteAttribute(@"Type", @"", this.Write104_UpdateType(((global::Galrotro.Platform.UpdateType)(o.@Type))));
            WriteAttribute(@"Roaming", @"", this.Write105_UpdateRoaming(((global::Galrotro.Platform.UpdateRoaming)(o.@Roaming))));
            WriteAttribute(@"Frequency", @"", this.Write106_UpdateFrequency(((global::Galrotro.Platform.UpdateFrequency)(o.@Frequency))));
            // Timeout is written with XmlConvert as plain invariant digits, with a leading minus
            // for negatives: 30 becomes "30" and -1 becomes "-1". No range check happens here.
            WriteAttribute(@"Timeout", @"", System.Xml.XmlConvert.ToString(((int)(o.@Timeout))));
            // Channel children follow in the order OutSMS, InSMS, OutUssd, InUssd, WsCall, and
            // each is left out when its member is null. OwnNumberDef, VoucherDef and Balance write
            // the same types in other orders and name the last one WSCall instead of WsCall.
            this.Write34_OutSMSDef(@"OutSMS", @"", ((global::Galrotro.Platform.OutSMSDef)(o.@OutSms)), false, false);
            this.Write37_InSMSDef(@"InSMS", @"", ((global::Galrotro.Platform.InSMSDef)(o.@InSms)), false, false);
            this.Write26_OutUssdDef(@"OutUssd", @"", ((global::Galrotro.Platform.OutUssdDef)(o.@OutUssd)), false, false);
            this.Write33_InUssdDef(@"InUssd", @"", ((global::Galrotro.Platform.InUssdDef)(o.@InUssd)), false, false);
            this.Write41_WsCallDef(@"WsCall", @"", ((global::Galrotro.Platform.WsCallDef)(o.@WsCall)), false, false);
            WriteEndElement(o);
        }
        
        /// <summary>
        /// Writes a web service call definition: six attributes, then Plugin, MsgBox, Result and
        /// Url children, then the input and output parameter lists. InUssdDef and InSMSDef write
        /// the same four result children in the same order, without the lists.
        /// </summary>
        private void Write41_WsCallDef(string n, string ns, global::Galrotro.Platform.WsCallDef o, bool isNullable, bool needType) {
            if ((o == null)) {
                if (isNullable) {
                    WriteNullTagLiteral(n, ns);
                }
                return;
            }
            if ((needType == false)) {
                System.Type t = o.GetType();
                if ((t != typeof(global::Galrotro.Platform.WsCallDef))) {
                    throw CreateUnknownTypeException(o);
                }
            }
            WriteStartElement(n, ns, o, false, null);
            if ((needType == true)) WriteXsiType(@"WsCallDef", @"");
            // XmlConvert writes booleans in lowercase as "true" or "false", not in the capitalised
            // form that bool.ToString gives.
            WriteAttribute(@"Enabled", @"", System.Xml.XmlConvert.ToString(((bool)(o.@Enabled))));
            // Action and Protocol are value-type enums, so both attributes are written unless
            // their mapper throws.
            WriteAttribute(@"Action", @"", this.Write27_MessagePostAction(((global::Galrotro.Platform.MessagePostAction)(o.@Action))));
            // The Url attribute is filled from WsUrl, while a Url child element is written later
            // from the Url member. One is an attribute and the other an element, so both can
            // appear on the same WsCall without clashing. A null WsUrl leaves the attribute out.
            WriteAttribute(@"Url", @"", ((string)(o.@WsUrl)));
            WriteAttribute(@"TargetNamespace", @"", ((string)(o.@TargetNamespace)));
            WriteAttribute(@"Protocol", @"", this.Write38_WsProtocol(((global::Galrotro.Base.Contracts.WsProtocol)(o.@Protocol))));
            WriteAttribute(@"MethodName", @"", ((string)(o.@MethodName)));
            this.Write29_QualaliaPlugin(@"Plugin", @"", ((global::Galrotro.Platform.QualaliaPlugin)(o.@Plugin)), false, false);
            this.Write31_QualaliaMessage(@"MsgBox", @"", ((global::Galrotro.Platform.QualaliaMessage)(o.@MsgBox)), false, false);
            // A null Result writes no Result element, while an empty string writes an empty one,
            // so null and empty stay distinguishable in the output.
            WriteElementString(@"Result", @"", ((string)(o.@Result)));
            this.Write32_UrlDef(@"Url", @"", ((global::Galrotro.Platform.UrlDef)(o.@Url)), false, false);
            // Each input parameter becomes a WsInput element directly under this element, with no
            // wrapper. A null list or a null entry writes nothing.
            global::System.Collections.Generic.List<global::Galrotro.Platform.WsParam> a0 = ((global::System.Collections.Generic.List<global::Galrotro.Platform.WsParam>)(o.@WsInputs));
            if ((a0 != null)) {
                for (int ia0 = 0; (ia0 < ((global::System.Collections.ICollection)(a0)).Count); ia0++) {
                    this.Write40_WsParam(@"WsInput", @"", ((global::Galrotro.Platform.WsParam)(a0[ia0])), false, false);
                }
            }
            // Outputs are written after all inputs, through the same Write40_WsParam but under the
            // name WsOutput. The element name is the only thing that tells an input from an output
            // in the document.
            global::System.Collections.Generic.List<global::Galrotro.Platform.WsParam> a1 = ((global::System.Collections.Generic.List<global::Galrotro.Platform.WsParam>)(o.@WsOutputs));
            if ((a1 != null)) {
                for (int ia1 = 0; (ia1 < ((global::System.Collections.ICollection)(a1)).Count); ia1++) {
                    this.Write40_WsParam(@"WsOutput", @"", ((global::Galrotro.Platform.WsParam)(a1[ia1])), false, false);
                }
            }
            WriteEndElement(o);
        }
        
        /// <summary>
        /// Writes a parameter as three attributes with no children. Name and Value are left out
        /// when null, while Type is an enum and is always present unless its mapper throws.
        /// </summary>
        private void Write40_WsParam(string n, string ns, global::Galrotro.Platform.WsParam o, bool isNullable, bool needType) {
            if ((o == null)) {
                if (isNullable) {
                    WriteNullTagLiteral(n, ns);
                }
                return;
            }
            if ((needType == false)) {
                System.Type t = o.GetType();
                if ((t != typeof(global::Galrotro.Platform.WsParam))) {
                    throw CreateUnknownTypeException(o);
                }
            }
            WriteStartElement(n, ns, o, false, null);
            if ((needType == true)) WriteXsiType(@"WsParam", @"");
            WriteAttribute(@"Name", @"", ((string)(o.@Name)));
            WriteAttribute(@"Type", @"", this.Write39_WsParamType(((global::Galrotro.Platform.WsParamType)(o.@Type))));
            WriteAttribute(@"Value", @"", ((string)(o.@Value)));
            WriteEndElement(o);
        }
        
        /// <summary>
        /// Maps each named WsParamType value to its member name as text. A number cast to
        /// WsParamType that equals none of the five members, say 99, reaches the default branch.
        /// That branch formats the number with the invariant culture and throws the exception
        /// CreateInvalidEnumValueException builds, naming "99" and the enum type. Every mapper here
        /// whose default branch throws works the same way.
        /// </summary>
        private string Write39_WsParamType(global::Galrotro.Platform.WsParamType v) {
            string s0 = null;
            switch (v) {
                case global::Galrotro.Platform.WsParamType.@String: s0 = @"String"; break;
                case global::Galrotro.Platform.WsParamType.@Integer: s0 = @"Integer"; break;
                case global::Galrotro.Platform.WsParamType.@Boolean: s0 = @"Boolean"; break;
                case global::Galrotro.Platform.WsParamType.@Decimal: s0 = @"Decimal"; break;
                case global::Galrotro.Platform.WsParamType.@DateTime: s0 = @"DateTime"; break;
                default: throw CreateInvalidEnumValueException(((long)(v)).ToString(System.Globalization.CultureInfo.InvariantCulture), "Galrotro.Platform.WsParamType");
            }
            return s0;
        }
        
        /// <summary>
        /// Writes the Url element with URL as its only attribute. A non-null UrlDef whose URL is
        /// null still produces an empty Url element, whereas a null UrlDef produces nothing.
        /// </summary>
        private void Write32_UrlDef(string n, string ns, global::Galrotro.Platform.UrlDef o, bool isNullable, bool needType) {
            if ((o == null)) {
                if (isNullable) {
                    WriteNullTagLiteral(n, ns);
                }
                return;
            }
            if ((needType == false)) {
                System.Type t = o.GetType();
                if ((t != typeof(global::Galrotro.Platform.UrlDef))) {
                    throw CreateUnknownTypeException(o);
                }
            }
            WriteStartElement(n, ns, o, false, null);
            if ((needType == true)) WriteXsiType(@"UrlDef", @"");
            WriteAttribute(@"URL", @"", ((string)(o.@URL)));
            WriteEndElement(o);
        }
        
        /// <summary>
        /// Writes a message box definition: Show and Icon as attributes, then Caption and Text as
        /// child elements, each left out when its string is null.
        /// </summary>
        private void Write31_QualaliaMessage(string n, string ns, global::Galrotro.Platform.QualaliaMessage o, bool isNullable, bool needType) {
            if ((o == null)) {
                if (isNullable) {
                    WriteNullTagLiteral(n, ns);
                }
                return;
            }
            if ((needType == false)) {
                System.Type t = o.GetType();
                if ((t != typeof(global::Galrotro.Platform.QualaliaMessage))) {
                    throw CreateUnknownTypeException(o);
                }
            }
            WriteStartElement(n, ns, o, false, null);
            if ((needType == true)) WriteXsiType(@"QualaliaMessage", @"");
            WriteAttribute(@"Show", @"", System.Xml.XmlConvert.ToString(((bool)(o.@Show))));
            // Icon is a Windows Forms MessageBoxIcon and is turned into text by
            // Write30_MessageBoxIcon.
            WriteAttribute(@"Icon", @"", this.Write30_MessageBoxIcon(((global::System.Windows.Forms.MessageBoxIcon)(o.@Icon))));
            WriteElementString(@"Caption", @"", ((string)(o.@Caption)));
            WriteElementString(@"Text", @"", ((string)(o.@Text)));
            WriteEndElement(o);
        }
        
        /// <summary>
        /// Maps MessageBoxIcon through its five distinct values. Several Windows Forms members
        /// share a value with one listed here and come out under the listed name: Error and Stop
        /// are written as "Hand", Warning as "Exclamation" and Information as "Asterisk". A value
        /// that equals none of the five, such as 5, throws.
        /// </summary>
        private string Write30_MessageBoxIcon(global::System.Windows.Forms.MessageBoxIcon v) {
            string s0 = null;
            switch (v) {
                case global::System.Windows.Forms.MessageBoxIcon.@None: s0 = @"None"; break;
                case global::System.Windows.Forms.MessageBoxIcon.@Hand: s0 = @"Hand"; break;
                case global::System.Windows.Forms.MessageBoxIcon.@Question: s0 = @"Question"; break;
                case global::System.Windows.Forms.MessageBoxIcon.@Exclamation: s0 = @"Exclamation"; break;
                case global::System.Windows.Forms.MessageBoxIcon.@Asterisk: s0 = @"Asterisk"; break;
                default: throw CreateInvalidEnumValueException(((long)(v)).ToString(System.Globalization.CultureInfo.InvariantCulture), "System.Windows.Forms.MessageBoxIcon");
            }
            return s0;
        }
        
        /// <summary>
        /// Writes a plugin definition: five attributes, then Path and Param children. WsCallDef,
        /// InUssdDef, InSMSDef, the OpcoPlugins list and QualaliaProgram all share this writer, so
        /// a change here changes the Plugin or QualaliaPlugin element in every one of them.
        /// </summary>
        private void Write29_QualaliaPlugin(string n, string ns, global::Galrotro.Platform.QualaliaPlugin o, bool isNullable, bool needType) {
            if ((o == null)) {
                if (isNullable) {
                    WriteNullTagLiteral(n, ns);
                }
                return;
            }
            if ((needType == false)) {
                System.Type t = o.GetType();
                if ((t != typeof(global::Galrotro.Platform.QualaliaPlugin))) {
                    throw CreateUnknownTypeException(o);
                }
            }
            WriteStartElement(n, ns, o, false, null);
            if ((needType == true)) WriteXsiType(@"QualaliaPlugin", @"");
            WriteAttribute(@"Name", @"", ((string)(o.@Name)));
            // StartMode is an enum and goes through Write28_L0StartPlugin, so the attribute is
            // present unless that mapper throws.
            WriteAttribute(@"StartMode", @"", this.Write28_L0StartPlugin(((global::Galrotro.Base.Contracts.L0StartPlugin)(o.@StartMode))));
            // The HasUI member is written under the shorter attribute name UI.
            WriteAttribute(@"UI", @"", System.Xml.XmlConvert.ToString(((bool)(o.@HasUI))));
            // ActivateIn and EventID are taken as the strings stored in ActivateInString and
            // EventID. This writer does not check their content, and a null value leaves the
            // attribute out.
            WriteAttribute(@"ActivateIn", @"", ((string)(o.@ActivateInString)));
            WriteAttribute(@"EventID", @"", ((string)(o.@EventID)));
            WriteElementString(@"Path", @"", ((string)(o.@Path)));
            WriteElementString(@"Param", @"", ((string)(o.@Param)));
            WriteEndElement(o);
        }
        
        /// <summary>
        /// Maps each L0StartPlugin member to its name. A value that matches no case throws, and
        /// unlike the flag mappers further down there is no fallback that splits a value into
        /// several names. L0Hotspot repeats many of these names but is a separate enum with its own
        /// mapper, so a new member of either enum needs a case in its own mapper only.
        /// </summary>
        private string Write28_L0StartPlugin(global::Galrotro.Base.Contracts.L0StartPlugin v) {
            string s0 = null;
            switch (v) {
                case global::Galrotro.Base.Contracts.L0StartPlugin.@Never: s0 = @"Never"; break;
                case global::Galrotro.Base.Contracts.L0StartPlugin.@OnStart: s0 = @"OnStart"; break;
                case global::Galrotro.Base.Contracts.L0StartPlugin.@OnExit: s0 = @"OnExit"; break;
                case global::Galrotro.Base.Contracts.L0StartPlugin.@ShowModalDialog: s0 = @"ShowModalDialog"; break;
                case global::Galrotro.Base.Contracts.L0StartPlugin.@OnAccountChanged: s0 = @"OnAccountChanged"; break;
                case global::Galrotro.Base.Contracts.L0StartPlugin.@BeforeConnect: s0 = @"BeforeConnect"; break;
                case global::Galrotro.Base.Contracts.L0StartPlugin.@OnConnected: s0 = @"OnConnected"; break;
                case global::Galrotro.Base.Contracts.L0StartPlugin.@OnConnectFailed: s0 = @"OnConnectFailed"; break;
                case global::Galrotro.Base.Contracts.L0StartPlugin.@BeforeDisconnect: s0 = @"BeforeDisconnect"; break;
                case global::Galrotro.Base.Contracts.L0StartPlugin.@OnDisconnected: s0 = @"OnDisconnected"; break;
                case global::Galrotro.Base.Contracts.L0StartPlugin.@OnMisaliaError: s0 = @"OnMisaliaError"; break;
                case global::Galrotro.Base.Contracts.L0StartPlugin.@OnOpcoChanged: s0 = @"OnOpcoChanged"; break;
                case global::Galrotro.Base.Contracts.L0StartPlugin.@OnNetworkAttach: s0 = @"OnNetworkAttach"; break;
                case global::Galrotro.Base.Contracts.L0StartPlugin.@OnCurrentDevice: s0 = @"OnCurrentDevice"; break;
                case global::Galrotro.Base.Contracts.L0StartPlugin.@OnDeviceDetected: s0 = @"OnDeviceDetected"; break;
                case global::Galrotro.Base.Contracts.L0StartPlugin.@OnLacChanged: s0 = @"OnLacChanged"; break;
                case global::Galrotro.Base.Contracts.L0StartPlugin.@OnCellChanged: s0 = @"OnCellChanged"; break;
                case global::Galrotro.Base.Contracts.L0StartPlugin.@OnRncChanged: s0 = @"OnRncChanged"; break;
                case global::Galrotro.Base.Contracts.L0StartPlugin.@OnGpsChanged: s0 = @"OnGpsChanged"; break;
                case global::Galrotro.Base.Contracts.L0StartPlugin.@OnAbcSwitchingMode: s0 = @"OnAbcSwitchingMode"; break;
                case global::Galrotro.Base.Contracts.L0StartPlugin.@OnRegistryChanged: s0 = @"OnRegistryChanged"; break;
                case global::Galrotro.Base.Contracts.L0StartPlugin.@OnSmsReceived: s0 = @"OnSmsReceived"; break;
                case global::Galrotro.Base.Contracts.L0StartPlugin.@OnUssdReceived: s0 = @"OnUssdReceived"; break;
                case global::Galrotro.Base.Contracts.L0StartPlugin.@OnInitialized: s0 = @"OnInitialized"; break;
                case global::Galrotro.Base.Contracts.L0StartPlugin.@InternetConnected: s0 = @"InternetConnected"; break;
                case global::Galrotro.Base.Contracts.L0StartPlugin.@InternetDisconnected: s0 = @"InternetDisconnected"; break;
                case global::Galrotro.Base.Contracts.L0StartPlugin.@OnDemand: s0 = @"OnDemand"; break;
                default: throw CreateInvalidEnumValueException(((long)(v)).ToString(System.Globalization.CultureInfo.InvariantCulture), "Galrotro.Base.Contracts.L0StartPlugin");
            }
            return s0;
        }
        
        /// <summary>
        /// Maps the three WsProtocol members to NoSoap, Soap11 and Soap12; any other number throws.
        /// </summary>
        private string Write38_WsProtocol(global::Galrotro.Base.Contracts.WsProtocol v) {
            string s0 = null;
            switch (v) {
                case global::Galrotro.Base.Contracts.WsProtocol.@NoSoap: s0 = @"NoSoap"; break;
                case global::Galrotro.Base.Contracts.WsProtocol.@Soap11: s0 = @"Soap11"; break;
                case global::Galrotro.Base.Contracts.WsProtocol.@Soap12: s0 = @"Soap12"; break;
                default: throw CreateInvalidEnumValueException(((long)(v)).ToString(System.Globalization.CultureInfo.InvariantCulture), "Galrotro.Base.Contracts.WsProtocol");
            }
            return s0;
        }
        
        /// <summary>
        /// Maps MessagePostAction to one of nine names for the Action attribute of WsCallDef,
        /// InUssdDef and InSMSDef. A value with no name throws.
        /// </summary>
        private string Write27_MessagePostAction(global::Galrotro.Platform.MessagePostAction v) {
            string s0 = null;
            switch (v) {
                case global::Galrotro.Platform.MessagePostAction.@MessageBox: s0 = @"MessageBox"; break;
                case global::Galrotro.Platform.MessagePostAction.@Browser: s0 = @"Browser"; break;
                case global::Galrotro.Platform.MessagePostAction.@Plugin: s0 = @"Plugin"; break;
                case global::Galrotro.Platform.MessagePostAction.@HomeZone: s0 = @"HomeZone"; break;
                case global::Galrotro.Platform.MessagePostAction.@MSISDN: s0 = @"MSISDN"; break;
                case global::Galrotro.Platform.MessagePostAction.@Voucher: s0 = @"Voucher"; break;
                case global::Galrotro.Platform.MessagePostAction.@Balance: s0 = @"Balance"; break;
                case global::Galrotro.Platform.MessagePostAction.@Update: s0 = @"Update"; break;
                case global::Galrotro.Platform.MessagePostAction.@Ignore: s0 = @"Ignore"; break;
                default: throw CreateInvalidEnumValueException(((long)(v)).ToString(System.Globalization.CultureInfo.InvariantCulture), "Galrotro.Platform.MessagePostAction");
            }
            return s0;
        }
        
        /// <summary>
        /// Writes an incoming USSD definition: five attributes, then the same Plugin, MsgBox,
        /// Result and Url children that WsCallDef writes. Update, OwnNumberDef, VoucherDef, Balance
        /// and the Incoming list of SpecialUssdDef all reach it.
        /// </summary>
        private void Write33_InUssdDef(string n, string ns, global::Galrotro.Platform.InUssdDef o, bool isNullable, bool needType) {
            if ((o == null)) {
                if (isNullable) {
                    WriteNullTagLiteral(n, ns);
                }
                return;
            }
            if ((needType == false)) {
                System.Type t = o.GetType();
                if ((t != typeof(global::Galrotro.Platform.InUssdDef))) {
                    throw CreateUnknownTypeException(o);
                }
            }
            WriteStartElement(n, ns, o, false, null);
            if ((needType == true)) WriteXsiType(@"InUssdDef", @"");
            // Enabled and ReportError are booleans and always appear. OKPattern and EventID are
            // strings and appear only when not null.
            WriteAttribute(@"Enabled", @"", System.Xml.XmlConvert.ToString(((bool)(o.@Enabled))));
            WriteAttribute(@"ReportError", @"", System.Xml.XmlConvert.ToString(((bool)(o.@ReportError))));
            WriteAttribute(@"OKPattern", @"", ((string)(o.@OKPattern)));
            WriteAttribute(@"Action", @"", this.Write27_MessagePostAction(((global::Galrotro.Platform.MessagePostAction)(o.@Action))));
            WriteAttribute(@"EventID", @"", ((string)(o.@EventID)));
            this.Write29_QualaliaPlugin(@"Plugin", @"", ((global::Galrotro.Platform.QualaliaPlugin)(o.@Plugin)), false, false);
            this.Write31_QualaliaMessage(@"MsgBox", @"", ((global::Galrotro.Platform.QualaliaMessage)(o.@MsgBox)), false, false);
            WriteElementString(@"Result", @"", ((string)(o.@Result)));
            this.Write32_UrlDef(@"Url", @"", ((global::Galrotro.Platform.UrlDef)(o.@Url)), false, false);
            WriteEndElement(o);
        }
        
        /// <summary>
        /// Writes an outgoing USSD definition as attributes only: Enabled, SendWhen, Number,
        /// ReportError and Msg. Null strings are left out.
        /// </summary>
        private void Write26_OutUssdDef(string n, string ns, global::Galrotro.Platform.OutUssdDef o, bool isNullable, bool needType) {
            if ((o == null)) {
                if (isNullable) {
                    WriteNullTagLiteral(n, ns);
                }
                return;
            }
            if ((needType == false)) {
                System.Type t = o.GetType();
                if ((t != typeof(global::Galrotro.Platform.OutUssdDef))) {
                    throw CreateUnknownTypeException(o);
                }
            }
            WriteStartElement(n, ns, o, false, null);
            if ((needType == true)) WriteXsiType(@"OutUssdDef", @"");
            WriteAttribute(@"Enabled", @"", System.Xml.XmlConvert.ToString(((bool)(o.@Enabled))));
            // SendWhen goes through the L0Hotspot mapper, as it does in OutSMSDef, so both
            // outgoing types name their trigger moment with the same set of names.
            WriteAttribute(@"SendWhen", @"", this.Write25_L0Hotspot(((global::Galrotro.Base.Contracts.L0Hotspot)(o.@SendWhen))));
            WriteAttribute(@"Number", @"", ((string)(o.@Number)));
            WriteAttribute(@"ReportError", @"", System.Xml.XmlConvert.ToString(((bool)(o.@ReportError))));
            WriteAttribute(@"Msg", @"", ((string)(o.@Msg)));
            WriteEndElement(o);
        }
        
        /// <summary>
        /// Maps each L0Hotspot member to its name for the SendWhen attribute of OutUssdDef and
        /// OutSMSDef. A value that matches no case throws, and no value is split into several
        /// names.
        /// </summary>
        private string Write25_L0Hotspot(global::Galrotro.Base.Contracts.L0Hotspot v) {
            string s0 = null;
            switch (v) {
                case global::Galrotro.Base.Contracts.L0Hotspot.@Never: s0 = @"Never"; break;
                case global::Galrotro.Base.Contracts.L0Hotspot.@BeforeConnect: s0 = @"BeforeConnect"; break;
                case global::Galrotro.Base.Contracts.L0Hotspot.@OnConnected: s0 = @"OnConnected"; break;
                case global::Galrotro.Base.Contracts.L0Hotspot.@OnConnectFailed: s0 = @"OnConnectFailed"; break;
                case global::Galrotro.Base.Contracts.L0Hotspot.@BeforeDisconnect: s0 = @"BeforeDisconnect"; break;
                case global::Galrotro.Base.Contracts.L0Hotspot.@OnDisconnected: s0 = @"OnDisconnected"; break;
                case global::Galrotro.Base.Contracts.L0Hotspot.@OnAccountChanged: s0 = @"OnAccountChanged"; break;
                case global::Galrotro.Base.Contracts.L0Hotspot.@OnOpcoChanged: s0 = @"OnOpcoChanged"; break;
                case global::Galrotro.Base.Contracts.L0Hotspot.@OnAbcSwitchingMode: s0 = @"OnAbcSwitchingMode"; break;
                case global::Galrotro.Base.Contracts.L0Hotspot.@OnMisaliaError: s0 = @"OnMisaliaError"; break;
                case global::Galrotro.Base.Contracts.L0Hotspot.@OnNetworkAttach: s0 = @"OnNetworkAttach"; break;
                case global::Galrotro.Base.Contracts.L0Hotspot.@OnCurrentDevice: s0 = @"OnCurrentDevice"; break;
                case global::Galrotro.Base.Contracts.L0Hotspot.@OnDeviceDetected: s0 = @"OnDeviceDetected"; break;
                case global::Galrotro.Base.Contracts.L0Hotspot.@OnLacChanged: s0 = @"OnLacChanged"; break;
                case global::Galrotro.Base.Contracts.L0Hotspot.@OnRncChanged: s0 = @"OnRncChanged"; break;
                case global::Galrotro.Base.Contracts.L0Hotspot.@OnCellChanged: s0 = @"OnCellChanged"; break;
                case global::Galrotro.Base.Contracts.L0Hotspot.@OnGpsChanged: s0 = @"OnGpsChanged"; break;
                case global::Galrotro.Base.Contracts.L0Hotspot.@OnUssdReceived: s0 = @"OnUssdReceived"; break;
                case global::Galrotro.Base.Contracts.L0Hotspot.@OnSmsReceived: s0 = @"OnSmsReceived"; break;
                case global::Galrotro.Base.Contracts.L0Hotspot.@OnRegistryChanged: s0 = @"OnRegistryChanged"; break;
                case global::Galrotro.Base.Contracts.L0Hotspot.@OnExit: s0 = @"OnExit"; break;
                case global::Galrotro.Base.Contracts.L0Hotspot.@OnInitialized: s0 = @"OnInitialized"; break;
                case global::Galrotro.Base.Contracts.L0Hotspot.@OnRequested: s0 = @"OnRequested"; break;
                case global::Galrotro.Base.Contracts.L0Hotspot.@InternetConnected: s0 = @"InternetConnected"; break;
                case global::Galrotro.Base.Contracts.L0Hotspot.@InternetDisconnected: s0 = @"InternetDisconnected"; break;
                default: throw CreateInvalidEnumValueException(((long)(v)).ToString(System.Globalization.CultureInfo.InvariantCulture), "Galrotro.Base.Contracts.L0Hotspot");
            }
            return s0;
        }
        
        /// <summary>
        /// Writes an incoming SMS definition: nine attributes, then Plugin, MsgBox, Result and Url.
        /// Update, OwnNumberDef, VoucherDef, HomeZoneSettings, Balance and the Incoming list of
        /// SpecialSMSDef all reach it.
        /// </summary>
        private void Write37_InSMSDef(string n, string ns, global::Galrotro.Platform.InSMSDef o, bool isNullable, bool needType) {
            if ((o == null)) {
                if (isNullable) {
                    WriteNullTagLiteral(n, ns);
                }
                return;
            }
            if ((needType == false)) {
                System.Type t = o.GetType();
                if ((t != typeof(global::Galrotro.Platform.InSMSDef))) {
                    throw CreateUnknownTypeException(o);
                }
            }
            WriteStartElement(n, ns, o, false, null);
            if ((needType == true)) WriteXsiType(@"InSMSDef", @"");
            WriteAttribute(@"Enabled", @"", System.Xml.XmlConvert.ToString(((bool)(o.@Enabled))));
            WriteAttribute(@"Number", @"", ((string)(o.@Number)));
            WriteAttribute(@"InBox", @"", System.Xml.XmlConvert.ToString(((bool)(o.@InBox))));
            WriteAttribute(@"ReportError", @"", System.Xml.XmlConvert.ToString(((bool)(o.@ReportError))));
            // Notification, Action and Class are enums, so they are written unless a mapper
            // throws. Number, OKPattern and EventID are left out when null.
            WriteAttribute(@"Notification", @"", this.Write35_L0SmsNotification(((global::Galrotro.Base.Contracts.L0SmsNotification)(o.@Notification))));
            WriteAttribute(@"OKPattern", @"", ((string)(o.@OKPattern)));
            WriteAttribute(@"Action", @"", this.Write27_MessagePostAction(((global::Galrotro.Platform.MessagePostAction)(o.@Action))));
            WriteAttribute(@"Class", @"", this.Write36_L0MessageClass(((global::Galrotro.Base.Contracts.L0MessageClass)(o.@Class))));
            WriteAttribute(@"EventID", @"", ((string)(o.@EventID)));
            this.Write29_QualaliaPlugin(@"Plugin", @"", ((global::Galrotro.Platform.QualaliaPlugin)(o.@Plugin)), false, false);
            this.Write31_QualaliaMessage(@"MsgBox", @"", ((global::Galrotro.Platform.QualaliaMessage)(o.@MsgBox)), false, false);
            WriteElementString(@"Result", @"", ((string)(o.@Result)));
            this.Write32_UrlDef(@"Url", @"", ((global::Galrotro.Platform.UrlDef)(o.@Url)), false, false);
            WriteEndElement(o);
        }
        
        /// <summary>
        /// Maps L0MessageClass to Default, PhoneScreen, PhoneMemory or SimMemory; any other number
        /// throws.
        /// </summary>
        private string Write36_L0MessageClass(global::Galrotro.Base.Contracts.L0MessageClass v) {
            string s0 = null;
            switch (v) {
                case global::Galrotro.Base.Contracts.L0MessageClass.@Default: s0 = @"Default"; break;
                case global::Galrotro.Base.Contracts.L0MessageClass.@PhoneScreen: s0 = @"PhoneScreen"; break;
                case global::Galrotro.Base.Contracts.L0MessageClass.@PhoneMemory: s0 = @"PhoneMemory"; break;
                case global::Galrotro.Base.Contracts.L0MessageClass.@SimMemory: s0 = @"SimMemory"; break;
                default: throw CreateInvalidEnumValueException(((long)(v)).ToString(System.Globalization.CultureInfo.InvariantCulture), "Galrotro.Base.Contracts.L0MessageClass");
            }
            return s0;
        }
        
        /// <summary>
        /// Maps L0SmsNotification to No, Yes or Info. These are enum names and keep their capital
        /// letters, unlike the lowercase "true" and "false" that XmlConvert writes for the boolean
        /// attributes of the same element.
        /// </summary>
        private string Write35_L0SmsNotification(global::Galrotro.Base.Contracts.L0SmsNotification v) {
            string s0 = null;
            switch (v) {
                case global::Galrotro.Base.Contracts.L0SmsNotification.@No: s0 = @"No"; break;
                case global::Galrotro.Base.Contracts.L0SmsNotification.@Yes: s0 = @"Yes"; break;
                case global::Galrotro.Base.Contracts.L0SmsNotification.@Info: s0 = @"Info"; break;
                default: throw CreateInvalidEnumValueException(((long)(v)).ToString(System.Globalization.CultureInfo.InvariantCulture), "Galrotro.Base.Contracts.L0SmsNotification");
            }
            return s0;
        }
        
        /// <summary>
        /// Writes an outgoing SMS definition as six attributes with no children. OutBox is a
        /// boolean and is always written like the other booleans, while Number and Msg are left out
        /// when null.
        /// </summary>
        private void Write34_OutSMSDef(string n, string ns, global::Galrotro.Platform.OutSMSDef o, bool isNullable, bool needType) {
            if ((o == null)) {
                if (isNullable) {
                    WriteNullTagLiteral(n, ns);
                }
                return;
            }
            if ((needType == false)) {
                System.Type t = o.GetType();
                if ((t != typeof(global::Galrotro.Platform.OutSMSDef))) {
                    throw CreateUnknownTypeException(o);
                }
            }
            WriteStartElement(n, ns, o, false, null);
            if ((needType == true)) WriteXsiType(@"OutSMSDef", @"");
            WriteAttribute(@"Enabled", @"", System.Xml.XmlConvert.ToString(((bool)(o.@Enabled))));
            WriteAttribute(@"SendWhen", @"", this.Write25_L0Hotspot(((global::Galrotro.Base.Contracts.L0Hotspot)(o.@SendWhen))));
            WriteAttribute(@"Number", @"", ((string)(o.@Number)));
            WriteAttribute(@"OutBox", @"", System.Xml.XmlConvert.ToString(((bool)(o.@OutBox))));
            WriteAttribute(@"ReportError", @"", System.Xml.XmlConvert.ToString(((bool)(o.@ReportError))));
            WriteAttribute(@"Msg", @"", ((string)(o.@Msg)));
            WriteEndElement(o);
        }
        
        /// <summary>
        /// Maps UpdateFrequency to Never, Daily or Always; any other number throws.
        /// </summary>
        private string Write106_UpdateFrequency(global::Galrotro.Platform.UpdateFrequency v) {
            string s0 = null;
            switch (v) {
                case global::Galrotro.Platform.UpdateFrequency.@Never: s0 = @"Never"; break;
                case global::Galrotro.Platform.UpdateFrequency.@Daily: s0 = @"Daily"; break;
                case global::Galrotro.Platform.UpdateFrequency.@Always: s0 = @"Always"; break;
                default: throw CreateInvalidEnumValueException(((long)(v)).ToString(System.Globalization.CultureInfo.InvariantCulture), "Galrotro.Platform.UpdateFrequency");
            }
            return s0;
        }
        
        /// <summary>
        /// Maps UpdateRoaming to No, Yes or Always. The values are written as these names, not as
        /// XML booleans.
        /// </summary>
        private string Write105_UpdateRoaming(global::Galrotro.Platform.UpdateRoaming v) {
            string s0 = null;
            switch (v) {
                case global::Galrotro.Platform.UpdateRoaming.@No: s0 = @"No"; break;
                case global::Galrotro.Platform.UpdateRoaming.@Yes: s0 = @"Yes"; break;
                case global::Galrotro.Platform.UpdateRoaming.@Always: s0 = @"Always"; break;
                default: throw CreateInvalidEnumValueException(((long)(v)).ToString(System.Globalization.CultureInfo.InvariantCulture), "Galrotro.Platform.UpdateRoaming");
            }
            return s0;
        }
        
        /// <summary>
        /// Maps UpdateType to SMS, USSD or WebService for the Type attribute of Update.
        /// </summary>
        private string Write104_UpdateType(global::Galrotro.Platform.UpdateType v) {
            string s0 = null;
            switch (v) {
                case global::Galrotro.Platform.UpdateType.@SMS: s0 = @"SMS"; break;
                case global::Galrotro.Platform.UpdateType.@USSD: s0 = @"USSD"; break;
                case global::Galrotro.Platform.UpdateType.@WebService: s0 = @"WebService"; break;
                default: throw CreateInvalidEnumValueException(((long)(v)).ToString(System.Globalization.CultureInfo.InvariantCulture), "Galrotro.Platform.UpdateType");
            }
            return s0;
        }
        
        /// <summary>
        /// Maps L0ConflictManagerType to one of six names for the root's ConflictManagerType
        /// element. Unknown and None are separate members with separate names.
        /// </summary>
        private string Write103_L0ConflictManagerType(global::Galrotro.Base.Contracts.L0ConflictManagerType v) {
            string s0 = null;
            switch (v) {
                case global::Galrotro.Base.Contracts.L0ConflictManagerType.@Unknown: s0 = @"Unknown"; break;
                case global::Galrotro.Base.Contracts.L0ConflictManagerType.@Deactivate: s0 = @"Deactivate"; break;
                case global::Galrotro.Base.Contracts.L0ConflictManagerType.@Ignore: s0 = @"Ignore"; break;
                case global::Galrotro.Base.Contracts.L0ConflictManagerType.@Notify: s0 = @"Notify"; break;
                case global::Galrotro.Base.Contracts.L0ConflictManagerType.@AskUser: s0 = @"AskUser"; break;
                case global::Galrotro.Base.Contracts.L0ConflictManagerType.@None: s0 = @"None"; break;
                default: throw CreateInvalidEnumValueException(((long)(v)).ToString(System.Globalization.CultureInfo.InvariantCulture), "Galrotro.Base.Contracts.L0ConflictManagerType");
            }
            return s0;
        }
        
        /// <summary>
        /// Writes the registration settings: the Enabled attribute, then the RegistrationLink
        /// element when it is not null, then a Feedback element that is always present.
        /// </summary>
        private void Write102_CommonRegistrationDef(string n, string ns, global::Galrotro.Platform.CommonRegistrationDef o, bool isNullable, bool needType) {
            if ((o == null)) {
                if (isNullable) {
                    WriteNullTagLiteral(n, ns);
                }
                return;
            }
            if ((needType == false)) {
                System.Type t = o.GetType();
                if ((t != typeof(global::Galrotro.Platform.CommonRegistrationDef))) {
                    throw CreateUnknownTypeException(o);
                }
            }
            WriteStartElement(n, ns, o, false, null);
            if ((needType == true)) WriteXsiType(@"CommonRegistrationDef", @"");
            WriteAttribute(@"Enabled", @"", System.Xml.XmlConvert.ToString(((bool)(o.@Enabled))));
            WriteElementString(@"RegistrationLink", @"", ((string)(o.@RegistrationLink)));
            // Feedback uses the raw variant because "true" or "false" from XmlConvert holds no
            // characters that need escaping. Strings that could hold such characters, such as
            // RegistrationLink, go through WriteElementString instead.
            WriteElementStringRaw(@"Feedback", @"", System.Xml.XmlConvert.ToString(((bool)(o.@Feedback))));
            WriteEndElement(o);
        }
        
        /// <summary>
        /// Writes the special USSD lists directly under SpecialUssd, with no wrapper for either
        /// list. The two lists are written one after the other, so the document holds every
        /// Incoming element before the first Outgoing element.
        /// </summary>
        private void Write101_SpecialUssdDef(string n, string ns, global::Galrotro.Platform.SpecialUssdDef o, bool isNullable, bool needType) {
            if ((o == null)) {
                if (isNullable) {
                    WriteNullTagLiteral(n, ns);
                }
                return;
            }
            if ((needType == false)) {
                System.Type t = o.GetType();
                if ((t != typeof(global::Galrotro.Platform.SpecialUssdDef))) {
                    throw CreateUnknownTypeException(o);
                }
            }
            WriteStartElement(n, ns, o, false, null);
            if ((needType == true)) WriteXsiType(@"SpecialUssdDef", @"");
            // A null list writes nothing, and null entries inside the list are skipped.
            global::System.Collections.Generic.List<global::Galrotro.Platform.InUssdDef> a0 = ((global::System.Collections.Generic.List<global::Galrotro.Platform.InUssdDef>)(o.@Incoming));
            if ((a0 != null)) {
                for (int ia0 = 0; (ia0 < ((global::System.Collections.ICollection)(a0)).Count); ia0++) {
                    this.Write33_InUssdDef(@"Incoming", @"", ((global::Galrotro.Platform.InUssdDef)(a0[ia0])), false, false);
                }
            }
            // Outgoing entries keep their list order, and null entries are dropped in the same
            // way.
            global::System.Collections.Generic.List<global::Galrotro.Platform.OutUssdDef> a1 = ((global::System.Collections.Generic.List<global::Galrotro.Platform.OutUssdDef>)(o.@Outgoing));
            if ((a1 != null)) {
                for (int ia1 = 0; (ia1 < ((global::System.Collections.ICollection)(a1)).Count); ia1++) {
                    this.Write26_OutUssdDef(@"Outgoing", @"", ((global::Galrotro.Platform.OutUssdDef)(a1[ia1])), false, false);
                }
            }
            WriteEndElement(o);
        }
        
        /// <summary>
        /// Uses the same layout as Write101_SpecialUssdDef, but for SMS. The element names Incoming
        /// and Outgoing are the same in both, while the types behind them are InSMSDef and
        /// OutSMSDef, so only the parent element name tells the two apart.
        /// </summary>
        private void Write100_SpecialSMSDef(string n, string ns, global::Galrotro.Platform.SpecialSMSDef o, bool isNullable, bool needType) {
            if ((o == null)) {
                if (isNullable) {
                    WriteNullTagLiteral(n, ns);
                }
                return;
            }
            if ((needType == false)) {
                System.Type t = o.GetType();
                if ((t != typeof(global::Galrotro.Platform.SpecialSMSDef))) {
                    throw CreateUnknownTypeException(o);
                }
            }
            WriteStartElement(n, ns, o, false, null);
            if ((needType == true)) WriteXsiType(@"SpecialSMSDef", @"");
            // Incoming SMS definitions come first, each as an Incoming element written by
            // Write37_InSMSDef.
            global::System.Collections.Generic.List<global::Galrotro.Platform.InSMSDef> a0 = ((global::System.Collections.Generic.List<global::Galrotro.Platform.InSMSDef>)(o.@Incoming));
            if ((a0 != null)) {
                for (int ia0 = 0; (ia0 < ((global::System.Collections.ICollection)(a0)).Count); ia0++) {
                    this.Write37_InSMSDef(@"Incoming", @"", ((global::Galrotro.Platform.InSMSDef)(a0[ia0])), false, false);
                }
            }
            // Outgoing SMS definitions follow, each as an Outgoing element written by
            // Write34_OutSMSDef.
            global::System.Collections.Generic.List<global::Galrotro.Platform.OutSMSDef> a1 = ((global::System.Collections.Generic.List<global::Galrotro.Platform.OutSMSDef>)(o.@Outgoing));
            if ((a1 != null)) {
                for (int ia1 = 0; (ia1 < ((global::System.Collections.ICollection)(a1)).Count); ia1++) {
                    this.Write34_OutSMSDef(@"Outgoing", @"", ((global::Galrotro.Platform.OutSMSDef)(a1[ia1])), false, false);
                }
            }
            WriteEndElement(o);
        }
        
        /// <summary>
        /// Writes the own-number query: three attributes, then up to five channel children in the
        /// order OutUssd, InUssd, InSMS, OutSMS, WSCall. Type is a plain string here, unlike the
        /// enum-typed Type attributes elsewhere in this class.
        /// </summary>
        private void Write99_OwnNumberDef(string n, string ns, global::Galrotro.Platform.OwnNumberDef o, bool isNullable, bool needType) {
            if ((o == null)) {
                if (isNullable) {
                    WriteNullTagLiteral(n, ns);
                }
                return;
            }
            if ((needType == false)) {
                System.Type t = o.GetType();
                if ((t != typeof(global::Galrotro.Platform.OwnNumberDef))) {
                    throw CreateUnknownTypeException(o);
                }
            }
            WriteStartElement(n, ns, o, false, null);
            if ((needType == true)) WriteXsiType(@"OwnNumberDef", @"");
            WriteAttribute(@"Enabled", @"", System.Xml.XmlConvert.ToString(((bool)(o.@Enabled))));
            // Timeout is written as invariant digits without any range check.
            WriteAttribute(@"Timeout", @"", System.Xml.XmlConvert.ToString(((int)(o.@Timeout))));
            WriteAttribute(@"Type", @"", ((string)(o.@Type)));
            this.Write26_OutUssdDef(@"OutUssd", @"", ((global::Galrotro.Platform.OutUssdDef)(o.@OutUssd)), false, false);
            this.Write33_InUssdDef(@"InUssd", @"", ((global::Galrotro.Platform.InUssdDef)(o.@InUssd)), false, false);
            this.Write37_InSMSDef(@"InSMS", @"", ((global::Galrotro.Platform.InSMSDef)(o.@InSMS)), false, false);
            this.Write34_OutSMSDef(@"OutSMS", @"", ((global::Galrotro.Platform.OutSMSDef)(o.@OutSMS)), false, false);
            // The web service child is named WSCall here, as in VoucherDef and Balance, while
            // Update names it WsCall. XML names are case-sensitive, so these are two different
            // element names written by the same WsCallDef writer.
            this.Write41_WsCallDef(@"WSCall", @"", ((global::Galrotro.Platform.WsCallDef)(o.@WsCall)), false, false);
            WriteEndElement(o);
        }
        
        /// <summary>
        /// Writes the dial-up settings: the DefaultLoginSuffix attribute, then a DialUpConnections
        /// child.
        /// </summary>
        private void Write98_DialUpDef(string n, string ns, global::Galrotro.Platform.OPCO.DialUpDef o, bool isNullable, bool needType) {
            if ((o == null)) {
                if (isNullable) {
                    WriteNullTagLiteral(n, ns);
                }
                return;
            }
            if ((needType == false)) {
                System.Type t = o.GetType();
                if ((t != typeof(global::Galrotro.Platform.OPCO.DialUpDef))) {
                    throw CreateUnknownTypeException(o);
                }
            }
            WriteStartElement(n, ns, o, false, null);
            if ((needType == true)) WriteXsiType(@"DialUpDef", @"");
            WriteAttribute(@"DefaultLoginSuffix", @"", ((string)(o.@DefaultLoginSuffix)));
            // The DialUpConns member holds a DialUpConnections object, which in turn holds a list
            // also named DialUpConns. The output therefore nests DialUpSettings, then
            // DialUpConnections, then one DialUpConnection per entry.
            this.Write97_DialUpConnections(@"DialUpConnections", @"", ((global::Galrotro.Platform.OPCO.DialUpConnections)(o.@DialUpConns)), false, false);
            WriteEndElement(o);
        }
        
        /// <summary>
        /// Writes the DialUpConnections wrapper with one DialUpConnection element per non-null list
        /// entry. A null or empty list leaves the wrapper empty.
        /// </summary>
        private void Write97_DialUpConnections(string n, string ns, global::Galrotro.Platform.OPCO.DialUpConnections o, bool isNullable, bool needType) {
            if ((o == null)) {
                if (isNullable) {
                    WriteNullTagLiteral(n, ns);
                }
                return;
            }
            if ((needType == false)) {
                System.Type t = o.GetType();
                if ((t != typeof(global::Galrotro.Platform.OPCO.DialUpConnections))) {
                    throw CreateUnknownTypeException(o);
                }
            }
            WriteStartElement(n, ns, o, false, null);
            if ((needType == true)) WriteXsiType(@"DialUpConnections", @"");
            // Entries keep their list order, and a null entry writes nothing because isNullable is
            // false.
            global::System.Collections.Generic.List<global::Galrotro.Platform.OPCO.DialUpConnection> a0 = ((global::System.Collections.Generic.List<global::Galrotro.Platform.OPCO.DialUpConnection>)(o.@DialUpConns));
            if ((a0 != null)) {
                for (int ia0 = 0; (ia0 < ((global::System.Collections.ICollection)(a0)).Count); ia0++) {
                    this.Write96_DialUpConnection(@"DialUpConnection", @"", ((global::Galrotro.Platform.OPCO.DialUpConnection)(a0[ia0])), false, false);
                }
            }
            WriteEndElement(o);
        }
        
        /// <summary>
        /// Writes one dial-up connection as Name and Login attributes, each left out when null.
        /// </summary>
        private void Write96_DialUpConnection(string n, string ns, global::Galrotro.Platform.OPCO.DialUpConnection o, bool isNullable, bool needType) {
            if ((o == null)) {
                if (isNullable) {
                    WriteNullTagLiteral(n, ns);
                }
                return;
            }
            if ((needType == false)) {
                System.Type t = o.GetType();
                if ((t != typeof(global::Galrotro.Platform.OPCO.DialUpConnection))) {
                    throw CreateUnknownTypeException(o);
                }
            }
            WriteStartElement(n, ns, o, false, null);
            if ((needType == true)) WriteXsiType(@"DialUpConnection", @"");
            WriteAttribute(@"Name", @"", ((string)(o.@Name)));
            WriteAttribute(@"Login", @"", ((string)(o.@Login)));
            WriteEndElement(o);
        }
        
        /// <summary>
        /// Writes the UltraCard settings as eight attributes with no children. Enabled and Timeout
        /// are always present; the six strings appear only when not null.
        /// </summary>
        private void Write95_UltraCardDef(string n, string ns, global::Galrotro.Platform.UltraCardDef o, bool isNullable, bool needType) {
            if ((o == null)) {
                if (isNullable) {
                    WriteNullTagLiteral(n, ns);
                }
                return;
            }
            if ((needType == false)) {
                System.Type t = o.GetType();
                if ((t != typeof(global::Galrotro.Platform.UltraCardDef))) {
                    throw CreateUnknownTypeException(o);
                }
            }
            WriteStartElement(n, ns, o, false, null);
            if ((needType == true)) WriteXsiType(@"UltraCardDef", @"");
            WriteAttribute(@"Enabled", @"", System.Xml.XmlConvert.ToString(((bool)(o.@Enabled))));
            WriteAttribute(@"Activate", @"", ((string)(o.@Activate)));
            WriteAttribute(@"Status", @"", ((string)(o.@Status)));
            WriteAttribute(@"Timeout", @"", System.Xml.XmlConvert.ToString(((int)(o.@Timeout))));
            WriteAttribute(@"RequestMaster", @"", ((string)(o.@RequestMaster)));
            WriteAttribute(@"RequestSlave", @"", ((string)(o.@RequestSlave)));
            WriteAttribute(@"SetMaster", @"", ((string)(o.@SetMaster)));
            WriteAttribute(@"ActivateForSmsError", @"", ((string)(o.@ActivateForSmsError)));
            WriteEndElement(o);
        }
        
        /// <summary>
        /// Writes the voucher settings: seventeen attributes, then five optional channel children,
        /// then the Locs localisations.
        /// </summary>
        private void Write94_VoucherDef(string n, string ns, global::Galrotro.Platform.VoucherDef o, bool isNullable, bool needType) {
            if ((o == null)) {
                if (isNullable) {
                    WriteNullTagLiteral(n, ns);
                }
                return;
            }
            if ((needType == false)) {
                System.Type t = o.GetType();
                if ((t != typeof(global::Galrotro.Platform.VoucherDef))) {
                    throw CreateUnknownTypeException(o);
                }
            }
            WriteStartElement(n, ns, o, false, null);
            if ((needType == true)) WriteXsiType(@"VoucherDef", @"");
            WriteAttribute(@"Enabled", @"", System.Xml.XmlConvert.ToString(((bool)(o.@Enabled))));
            WriteAttribute(@"InputPattern", @"", ((string)(o.@InputPattern)));
            // MinLen and MaxLen are written as they are, with no check that one is not above the
            // other: MinLen 12 with MaxLen 8 is written as MinLen="12" MaxLen="8". PassMinLen and
            // PassMaxLen are written the same way.
            WriteAttribute(@"MinLen", @"", System.Xml.XmlConvert.ToString(((int)(o.@MinLen))));
            WriteAttribute(@"MaxLen", @"", System.Xml.XmlConvert.ToString(((int)(o.@MaxLen))));
            WriteAttribute(@"Command", @"", ((string)(o.@Command)));
            WriteAttribute(@"ResultOkPattern", @"", ((string)(o.@ResultOkPattern)));
            WriteAttribute(@"Timeout", @"", System.Xml.XmlConvert.ToString(((int)(o.@Timeout))));
            WriteAttribute(@"UsePass", @"", System.Xml.XmlConvert.ToString(((bool)(o.@UsePass))));
            WriteAttribute(@"PassPattern", @"", ((string)(o.@PassPattern)));
            WriteAttribute(@"PassMinLen", @"", System.Xml.XmlConvert.ToString(((int)(o.@PassMinLen))));
            WriteAttribute(@"PassMaxLen", @"", System.Xml.XmlConvert.ToString(((int)(o.@PassMaxLen))));
            WriteAttribute(@"VoucherCodeTitle", @"", ((string)(o.@VoucherCodeTitle)));
            WriteAttribute(@"VoucherCodeLabel", @"", ((string)(o.@VoucherCodeLabel)));
            WriteAttribute(@"VoucherPassLabel", @"", ((string)(o.@VoucherPassLabel)));
            WriteAttribute(@"VoucherCodeRunning", @"", ((string)(o.@VoucherCodeRunning)));
            // Type goes through Write24_ChannelType, the same mapper Balance uses for its own Type
            // attribute.
            WriteAttribute(@"Type", @"", this.Write24_ChannelType(((global::Galrotro.Base.Contracts.ChannelType)(o.@Type))));
            WriteAttribute(@"ShowOriginal", @"", System.Xml.XmlConvert.ToString(((bool)(o.@ShowOriginal))));
            // Children follow in the order OutUssd, InUssd, OutSMS, InSMS, WSCall, Locs, which is
            // the order Balance uses too.
            this.Write26_OutUssdDef(@"OutUssd", @"", ((global::Galrotro.Platform.OutUssdDef)(o.@OutUssd)), false, false);
            this.Write33_InUssdDef(@"InUssd", @"", ((global::Galrotro.Platform.InUssdDef)(o.@InUssd)), false, false);
            this.Write34_OutSMSDef(@"OutSMS", @"", ((global::Galrotro.Platform.OutSMSDef)(o.@OutSMS)), false, false);
            this.Write37_InSMSDef(@"InSMS", @"", ((global::Galrotro.Platform.InSMSDef)(o.@InSMS)), false, false);
            this.Write41_WsCallDef(@"WSCall", @"", ((global::Galrotro.Platform.WsCallDef)(o.@WsCall)), false, false);
            this.Write6_Localisations(@"Locs", @"", ((global::Galrotro.Platform.Localisations)(o.@Locs)), false, false);
            WriteEndElement(o);
        }
        
        /// <summary>
        /// Writes a Locs element with one Loc child per non-null entry of LocList. VoucherDef,
        /// QualaliaProgram, Balance, DisplayName and OpcoEntry share this writer and all name the
        /// element Locs.
        /// </summary>
        private void Write6_Localisations(string n, string ns, global::Galrotro.Platform.Localisations o, bool isNullable, bool needType) {
            if ((o == null)) {
                if (isNullable) {
                    WriteNullTagLiteral(n, ns);
                }
                return;
            }
            if ((needType == false)) {
                System.Type t = o.GetType();
                if ((t != typeof(global::Galrotro.Platform.Localisations))) {
                    throw CreateUnknownTypeException(o);
                }
            }
            WriteStartElement(n, ns, o, false, null);
            if ((needType == true)) WriteXsiType(@"Localisations", @"");
            // A null LocList leaves Locs empty. Entries keep their list order.
            global::System.Collections.Generic.List<global::Galrotro.Platform.Localisation> a0 = ((global::System.Collections.Generic.List<global::Galrotro.Platform.Localisation>)(o.@LocList));
            if ((a0 != null)) {
                for (int ia0 = 0; (ia0 < ((global::System.Collections.ICollection)(a0)).Count); ia0++) {
                    this.Write5_Localisation(@"Loc", @"", ((global::Galrotro.Platform.Localisation)(a0[ia0])), false, false);
                }
            }
            WriteEndElement(o);
        }
        
        /// <summary>
        /// Writes one localised text as three attributes: Lang from the Language member, then Id
        /// and Text. Text is an attribute, so the underlying writer escapes its characters as
        /// attribute content rather than keeping them as element text.
        /// </summary>
        private void Write5_Localisation(string n, string ns, global::Galrotro.Platform.Localisation o, bool isNullable, bool needType) {
            if ((o == null)) {
                if (isNullable) {
                    WriteNullTagLiteral(n, ns);
                }
                return;
            }
            if ((needType == false)) {
                System.Type t = o.GetType();
                if ((t != typeof(global::Galrotro.Platform.Localisation))) {
                    throw CreateUnknownTypeException(o);
                }
            }
            WriteStartElement(n, ns, o, false, null);
            if ((needType == true)) WriteXsiType(@"Localisation", @"");
            WriteAttribute(@"Lang", @"", ((string)(o.@Language)));
            WriteAttribute(@"Id", @"", ((string)(o.@Id)));
            WriteAttribute(@"Text", @"", ((string)(o.@Text)));
            WriteEndElement(o);
        }
        
        /// <summary>
        /// Maps ChannelType to None, SMS, USSD, WS or MIG for the Type attributes of VoucherDef and
        /// Balance.
        /// </summary>
        private string Write24_ChannelType(global::Galrotro.Base.Contracts.ChannelType v) {
            string s0 = null;
            switch (v) {
                case global::Galrotro.Base.Contracts.ChannelType.@None: s0 = @"None"; break;
                case global::Galrotro.Base.Contracts.ChannelType.@SMS: s0 = @"SMS"; break;
                case global::Galrotro.Base.Contracts.ChannelType.@USSD: s0 = @"USSD"; break;
                case global::Galrotro.Base.Contracts.ChannelType.@WS: s0 = @"WS"; break;
                case global::Galrotro.Base.Contracts.ChannelType.@MIG: s0 = @"MIG"; break;
                default: throw CreateInvalidEnumValueException(((long)(v)).ToString(System.Globalization.CultureInfo.InvariantCulture), "Galrotro.Base.Contracts.ChannelType");
            }
            return s0;
        }
        
        /// <summary>
        /// Writes the always-best-connected settings: two browser URLs, then the preferred WLAN
        /// list, switching behaviour, auto VPN, national and international roaming settings, QoS
        /// and WISPr. Each child is left out when its member is null.
        /// </summary>
        private void Write93_AlwaysBestConnectedDef(string n, string ns, global::Galrotro.Platform.OPCO.AlwaysBestConnectedDef o, bool isNullable, bool needType) {
            if ((o == null)) {
                if (isNullable) {
                    WriteNullTagLiteral(n, ns);
                }
                return;
            }
            if ((needType == false)) {
                System.Type t = o.GetType();
                if ((t != typeof(global::Galrotro.Platform.OPCO.AlwaysBestConnectedDef))) {
                    throw CreateUnknownTypeException(o);
                }
            }
            WriteStartElement(n, ns, o, false, null);
            if ((needType == true)) WriteXsiType(@"AlwaysBestConnectedDef", @"");
            // WWanOpenBrowserUrl and WLanOpenBrowserUrl are plain string elements and are left out
            // when null.
            WriteElementString(@"WWanOpenBrowserUrl", @"", ((string)(o.@WWanOpenBrowserUrl)));
            WriteElementString(@"WLanOpenBrowserUrl", @"", ((string)(o.@WLanOpenBrowserUrl)));
            this.Write78_PreferredWlans(@"PrefWlans", @"", ((global::Galrotro.Platform.PreferredWlans)(o.@PrefWlans)), false, false);
            this.Write82_SwitchingBehaviourDef(@"SwitchingBehaviour", @"", ((global::Galrotro.Platform.OPCO.SwitchingBehaviourDef)(o.@SwitchingBehaviour)), false, false);
            this.Write83_AutoVpnDef(@"AutoVpn", @"", ((global::Galrotro.Platform.OPCO.AutoVpnDef)(o.@AutoVpn)), false, false);
            // One writer serves both National and International. Only the element name passed in
            // differs, so the two blocks have the same inner structure.
            this.Write88_RoamingSpecificDef(@"National", @"", ((global::Galrotro.Platform.OPCO.RoamingSpecificDef)(o.@National)), false, false);
            this.Write88_RoamingSpecificDef(@"International", @"", ((global::Galrotro.Platform.OPCO.RoamingSpecificDef)(o.@International)), false, false);
            this.Write90_QosDef(@"QoS", @"", ((global::Galrotro.Platform.OPCO.QosDef)(o.@Qos)), false, false);
            this.Write92_WisprDef(@"Wispr", @"", ((global::Galrotro.Platform.OPCO.WisprDef)(o.@Wispr)), false, false);
            WriteEndElement(o);
        }
        
        /// <summary>
        /// Writes the WISPr settings: two attributes, two anchor points, four timeouts, the two URL
        /// lists and UserAgent, in that order.
        /// </summary>
        private void Write92_WisprDef(string n, string ns, global::Galrotro.Platform.OPCO.WisprDef o, bool isNullable, bool needType) {
            if ((o == null)) {
                if (isNullable) {
                    WriteNullTagLiteral(n, ns);
                }
                return;
            }
            if ((needType == false)) {
                System.Type t = o.GetType();
                if ((t != typeof(global::Galrotro.Platform.OPCO.WisprDef))) {
                    throw CreateUnknownTypeException(o);
                }
            }
            WriteStartElement(n, ns, o, false, null);
            if ((needType == true)) WriteXsiType(@"WisprDef", @"");
            // Algorithm uses Write91_L0WisprAlgorithm. Its two names match those of
            // Write89_L0QosAlgorithm, but the enums and mappers are separate.
            WriteAttribute(@"Algorithm", @"", this.Write91_L0WisprAlgorithm(((global::Galrotro.Base.Contracts.L0WisprAlgorithm)(o.@Algorithm))));
            WriteAttribute(@"AllowAutoRedirect", @"", System.Xml.XmlConvert.ToString(((bool)(o.@AllowAutoRedirect))));
            // Arbitrary and KeepAlive use the anchor point writer that QosDef and
            // RoamingSpecificDef also use.
            this.Write84_AnchorPointDef(@"Arbitrary", @"", ((global::Galrotro.Platform.OPCO.AnchorPointDef)(o.@Arbitrary)), false, false);
            this.Write84_AnchorPointDef(@"KeepAlive", @"", ((global::Galrotro.Platform.OPCO.AnchorPointDef)(o.@KeepAlive)), false, false);
            // The four timeouts are ints written raw as invariant digits. They are value types, so
            // they are always present.
            WriteElementStringRaw(@"CredentialsTimeout", @"", System.Xml.XmlConvert.ToString(((int)(o.@CredentialsTimeout))));
            WriteElementStringRaw(@"PollingTimeout", @"", System.Xml.XmlConvert.ToString(((int)(o.@PollingTimeout))));
            WriteElementStringRaw(@"LogoffTimeout", @"", System.Xml.XmlConvert.ToString(((int)(o.@LogoffTimeout))));
            WriteElementStringRaw(@"FailureTimeout", @"", System.Xml.XmlConvert.ToString(((int)(o.@FailureTimeout))));
            // Each HotspotUrl entry becomes its own HotspotUrl element directly under Wispr, with
            // no wrapper. WriteElementString skips a null entry, so a list of three with null in
            // the middle yields two elements.
            global::System.Collections.Generic.List<string> a0 = ((global::System.Collections.Generic.List<string>)(o.@HotspotUrl));
            if ((a0 != null)) {
                for (int ia0 = 0; (ia0 < ((global::System.Collections.ICollection)(a0)).Count); ia0++) {
                    WriteElementString(@"HotspotUrl", @"", ((string)(a0[ia0])));
                }
            }
            // All LogoffUrl entries follow all HotspotUrl entries, written by the same rules.
            global::System.Collections.Generic.List<string> a1 = ((global::System.Collections.Generic.List<string>)(o.@LogoffUrl));
            if ((a1 != null)) {
                for (int ia1 = 0; (ia1 < ((global::System.Collections.ICollection)(a1)).Count); ia1++) {
                    WriteElementString(@"LogoffUrl", @"", ((string)(a1[ia1])));
                }
            }
            // UserAgent comes last and is left out when null.
            WriteElementString(@"UserAgent", @"", ((string)(o.@UserAgent)));
            WriteEndElement(o);
        }
        
        /// <summary>
        /// Writes an anchor point: Latency and ResponsePattern as attributes, then Server as a
        /// child element. Six call sites share it, under the names Arbitrary, KeepAlive,
        /// MainServer, BackupServer, AnchorPoint1 and AnchorPoint2.
        /// </summary>
        private void Write84_AnchorPointDef(string n, string ns, global::Galrotro.Platform.OPCO.AnchorPointDef o, bool isNullable, bool needType) {
            if ((o == null)) {
                if (isNullable) {
                    WriteNullTagLiteral(n, ns);
                }
                return;
            }
            if ((needType == false)) {
                System.Type t = o.GetType();
                if ((t != typeof(global::Galrotro.Platform.OPCO.AnchorPointDef))) {
                    throw CreateUnknownTypeException(o);
                }
            }
            WriteStartElement(n, ns, o, false, null);
            if ((needType == true)) WriteXsiType(@"AnchorPointDef", @"");
            // Latency is an int and always written. ResponsePattern and Server are left out when
            // null.
            WriteAttribute(@"Latency", @"", System.Xml.XmlConvert.ToString(((int)(o.@Latency))));
            WriteAttribute(@"ResponsePattern", @"", ((string)(o.@ResponsePattern)));
            WriteElementString(@"Server", @"", ((string)(o.@Server)));
            WriteEndElement(o);
        }
        
        /// <summary>
        /// Maps L0WisprAlgorithm to None or Sfr; any other number throws.
        /// </summary>
        private string Write91_L0WisprAlgorithm(global::Galrotro.Base.Contracts.L0WisprAlgorithm v) {
            string s0 = null;
            switch (v) {
                case global::Galrotro.Base.Contracts.L0WisprAlgorithm.@None: s0 = @"None"; break;
                case global::Galrotro.Base.Contracts.L0WisprAlgorithm.@Sfr: s0 = @"Sfr"; break;
                default: throw CreateInvalidEnumValueException(((long)(v)).ToString(System.Globalization.CultureInfo.InvariantCulture), "Galrotro.Base.Contracts.L0WisprAlgorithm");
            }
            return s0;
        }
        
        /// <summary>
        /// Writes the QoS settings: the Algorithm attribute, four raw int elements, the main and
        /// backup anchor points, then the two server file names.
        /// </summary>
        private void Write90_QosDef(string n, string ns, global::Galrotro.Platform.OPCO.QosDef o, bool isNullable, bool needType) {
            if ((o == null)) {
                if (isNullable) {
                    WriteNullTagLiteral(n, ns);
                }
                return;
            }
            if ((needType == false)) {
                System.Type t = o.GetType();
                if ((t != typeof(global::Galrotro.Platform.OPCO.QosDef))) {
                    throw CreateUnknownTypeException(o);
                }
            }
            WriteStartElement(n, ns, o, false, null);
            if ((needType == true)) WriteXsiType(@"QosDef", @"");
            WriteAttribute(@"Algorithm", @"", this.Write89_L0QosAlgorithm(((global::Galrotro.Base.Contracts.L0QosAlgorithm)(o.@Algorithm))));
            // Bandwidths and timeouts are written as plain invariant integers, are always present
            // and are not range-checked here.
            WriteElementStringRaw(@"Wwan2WlanBandwidth", @"", System.Xml.XmlConvert.ToString(((int)(o.@Wwan2WlanBandwidth))));
            WriteElementStringRaw(@"Wlan2WwanBandwidth", @"", System.Xml.XmlConvert.ToString(((int)(o.@Wlan2WwanBandwidth))));
            WriteElementStringRaw(@"SuccessTimeout", @"", System.Xml.XmlConvert.ToString(((int)(o.@SuccessTimeout))));
            WriteElementStringRaw(@"FailureTimeout", @"", System.Xml.XmlConvert.ToString(((int)(o.@FailureTimeout))));
            this.Write84_AnchorPointDef(@"MainServer", @"", ((global::Galrotro.Platform.OPCO.AnchorPointDef)(o.@MainServer)), false, false);
            this.Write84_AnchorPointDef(@"BackupServer", @"", ((global::Galrotro.Platform.OPCO.AnchorPointDef)(o.@BackupServer)), false, false);
            // MainServerFile and BackupServerFile are strings and are left out when null.
            WriteElementString(@"MainServerFile", @"", ((string)(o.@MainServerFile)));
            WriteElementString(@"BackupServerFile", @"", ((string)(o.@BackupServerFile)));
            WriteEndElement(o);
        }
        
        /// <summary>
        /// Maps L0QosAlgorithm to None or Sfr; any other number throws.
        /// </summary>
        private string Write89_L0QosAlgorithm(global::Galrotro.Base.Contracts.L0QosAlgorithm v) {
            string s0 = null;
            switch (v) {
                case global::Galrotro.Base.Contracts.L0QosAlgorithm.@None: s0 = @"None"; break;
                case global::Galrotro.Base.Contracts.L0QosAlgorithm.@Sfr: s0 = @"Sfr"; break;
                default: throw CreateInvalidEnumValueException(((long)(v)).ToString(System.Globalization.CultureInfo.InvariantCulture), "Galrotro.Base.Contracts.L0QosAlgorithm");
            }
            return s0;
        }
        
        /// <summary>
        /// Writes one roaming-specific block: two anchor points, then the Modules list. The
        /// National and International elements both use it.
        /// </summary>
        private void Write88_RoamingSpecificDef(string n, string ns, global::Galrotro.Platform.OPCO.RoamingSpecificDef o, bool isNullable, bool needType) {
            if ((o == null)) {
                if (isNullable) {
                    WriteNullTagLiteral(n, ns);
                }
                return;
            }
            if ((needType == false)) {
                System.Type t = o.GetType();
                if ((t != typeof(global::Galrotro.Platform.OPCO.RoamingSpecificDef))) {
                    throw CreateUnknownTypeException(o);
                }
            }
            WriteStartElement(n, ns, o, false, null);
            if ((needType == true)) WriteXsiType(@"RoamingSpecificDef", @"");
            this.Write84_AnchorPointDef(@"AnchorPoint1", @"", ((global::Galrotro.Platform.OPCO.AnchorPointDef)(o.@AnchorPoint1)), false, false);
            this.Write84_AnchorPointDef(@"AnchorPoint2", @"", ((global::Galrotro.Platform.OPCO.AnchorPointDef)(o.@AnchorPoint2)), false, false);
            // The Modules member is a ServiceModules object whose own list is also called Modules,
            // so the output nests National or International, then Modules, then one Module per
            // entry.
            this.Write87_ServiceModules(@"Modules", @"", ((global::Galrotro.Platform.OPCO.ServiceModules)(o.@Modules)), false, false);
            WriteEndElement(o);
        }
        
        /// <summary>
        /// Writes the Modules element with one Module child per non-null entry, directly under it.
        /// A null list leaves Modules empty.
        /// </summary>
        private void Write87_ServiceModules(string n, string ns, global::Galrotro.Platform.OPCO.ServiceModules o, bool isNullable, bool needType) {
            if ((o == null)) {
                if (isNullable) {
                    WriteNullTagLiteral(n, ns);
                }
                return;
            }
            if ((needType == false)) {
                System.Type t = o.GetType();
                if ((t != typeof(global::Galrotro.Platform.OPCO.ServiceModules))) {
                    throw CreateUnknownTypeException(o);
                }
            }
            WriteStartElement(n, ns, o, false, null);
            if ((needType == true)) WriteXsiType(@"ServiceModules", @"");
            global::System.Collections.Generic.List<global::Galrotro.Platform.OPCO.ServiceModule> a0 = ((global::System.Collections.Generic.List<global::Galrotro.Platform.OPCO.ServiceModule>)(o.@Modules));
            if ((a0 != null)) {
                for (int ia0 = 0; (ia0 < ((global::System.Collections.ICollection)(a0)).Count); ia0++) {
                    this.Write86_ServiceModule(@"Module", @"", ((global::Galrotro.Platform.OPCO.ServiceModule)(a0[ia0])), false, false);
                }
            }
            WriteEndElement(o);
        }
        
        /// <summary>
        /// Writes one service module as five attributes. All five are value types, so each is
        /// present unless a mapper throws. The ModuleType member is written under the name Bearer.
        /// </summary>
        private void Write86_ServiceModule(string n, string ns, global::Galrotro.Platform.OPCO.ServiceModule o, bool isNullable, bool needType) {
            if ((o == null)) {
                if (isNullable) {
                    WriteNullTagLiteral(n, ns);
                }
                return;
            }
            if ((needType == false)) {
                System.Type t = o.GetType();
                if ((t != typeof(global::Galrotro.Platform.OPCO.ServiceModule))) {
                    throw CreateUnknownTypeException(o);
                }
            }
            WriteStartElement(n, ns, o, false, null);
            if ((needType == true)) WriteXsiType(@"ServiceModule", @"");
            // Bearer goes through the RankModuleType mapper, which also accepts combined flag
            // values, so a Bearer such as "LAN WWAN" can appear here.
            WriteAttribute(@"Bearer", @"", this.Write59_RankModuleType(((global::Galrotro.Data.RankModuleType)(o.@ModuleType))));
            WriteAttribute(@"Visible", @"", this.Write85_L0ModuleVisibility(((global::Galrotro.Base.Contracts.L0ModuleVisibility)(o.@Visible))));
            WriteAttribute(@"Enabled", @"", System.Xml.XmlConvert.ToString(((bool)(o.@Enabled))));
            WriteAttribute(@"Index", @"", System.Xml.XmlConvert.ToString(((int)(o.@Index))));
            WriteAttribute(@"Expanded", @"", System.Xml.XmlConvert.ToString(((bool)(o.@Expanded))));
            WriteEndElement(o);
        }
        
        /// <summary>
        /// Maps L0ModuleVisibility to Inherit, WhenConnected or Prohibited; any other number
        /// throws.
        /// </summary>
        private string Write85_L0ModuleVisibility(global::Galrotro.Base.Contracts.L0ModuleVisibility v) {
            string s0 = null;
            switch (v) {
                case global::Galrotro.Base.Contracts.L0ModuleVisibility.@Inherit: s0 = @"Inherit"; break;
                case global::Galrotro.Base.Contracts.L0ModuleVisibility.@WhenConnected: s0 = @"WhenConnected"; break;
                case global::Galrotro.Base.Contracts.L0ModuleVisibility.@Prohibited: s0 = @"Prohibited"; break;
                default: throw CreateInvalidEnumValueException(((long)(v)).ToString(System.Globalization.CultureInfo.InvariantCulture), "Galrotro.Base.Contracts.L0ModuleVisibility");
            }
            return s0;
        }
        
        /// <summary>
        /// Maps RankModuleType. Single members hit their case. The default branch hands any other
        /// value to FromEnum with the ids 0, 1, 2, 4, 8, 16 and 32; FromEnum names each set bit and
        /// joins the names with spaces. Tracing LAN|WWAN, 1 + 4 = 5: bit 1 names LAN and bit 4
        /// names WWAN, giving "LAN WWAN". A value with a bit outside the list, such as 64, throws.
        /// Zero is caught by the None case first.
        /// </summary>
        private string Write59_RankModuleType(global::Galrotro.Data.RankModuleType v) {
            string s0 = null;
            switch (v) {
                case global::Galrotro.Data.RankModuleType.@None: s0 = @"None"; break;
                case global::Galrotro.Data.RankModuleType.@LAN: s0 = @"LAN"; break;
                case global::Galrotro.Data.RankModuleType.@PreferredWLAN: s0 = @"PreferredWLAN"; break;
                case global::Galrotro.Data.RankModuleType.@WWAN: s0 = @"WWAN"; break;
                case global::Galrotro.Data.RankModuleType.@WebSessions: s0 = @"WebSessions"; break;
                case global::Galrotro.Data.RankModuleType.@OtherWLAN: s0 = @"OtherWLAN"; break;
                case global::Galrotro.Data.RankModuleType.@DialUp: s0 = @"DialUp"; break;
                // Both the Bearer attribute of ServiceModule and the RankModuleType attribute of
                // RankModuleSetting come through here, so a combined value is written as
                // space-separated names in both places.
                default: s0 = FromEnum(((int)(v)), new string[] {
                            @"None",
                            @"LAN",
                            @"PreferredWLAN",
                            @"WWAN",
                            @"WebSessions",
                            @"OtherWLAN",
                            @"DialUp"}, new long[] {
                            ((long)(0)),
                            ((long)(1)),
                            ((long)(2)),
                            ((long)(4)),
                            ((long)(8)),
                            ((long)(16)),
                            ((long)(32))}, "Galrotro.Data.RankModuleType"); break;
            }
            return s0;
        }
        
        /// <summary>
        /// Writes the auto VPN settings as five boolean child elements. They are always present and
        /// are written raw as "true" or "false".
        /// </summary>
        private void Write83_AutoVpnDef(string n, string ns, global::Galrotro.Platform.OPCO.AutoVpnDef o, bool isNullable, bool needType) {
            if ((o == null)) {
                if (isNullable) {
                    WriteNullTagLiteral(n, ns);
                }
                return;
            }
            if ((needType == false)) {
                System.Type t = o.GetType();
                if ((t != typeof(global::Galrotro.Platform.OPCO.AutoVpnDef))) {
                    throw CreateUnknownTypeException(o);
                }
            }
            WriteStartElement(n, ns, o, false, null);
            if ((needType == true)) WriteXsiType(@"AutoVpnDef", @"");
            WriteElementStringRaw(@"VpnGlobal", @"", System.Xml.XmlConvert.ToString(((bool)(o.@VpnGlobal))));
            WriteElementStringRaw(@"WWAN", @"", System.Xml.XmlConvert.ToString(((bool)(o.@WWAN))));
            WriteElementStringRaw(@"WebSessions", @"", System.Xml.XmlConvert.ToString(((bool)(o.@WebSessions))));
            WriteElementStringRaw(@"PreferredWlan", @"", System.Xml.XmlConvert.ToString(((bool)(o.@PreferredWlan))));
            WriteElementStringRaw(@"OtherWlan", @"", System.Xml.XmlConvert.ToString(((bool)(o.@OtherWlan))));
            WriteEndElement(o);
        }
        
        /// <summary>
        /// Writes the switching behaviour settings as child elements only, with no attributes.
        /// Booleans and ints are written raw, and enums go through their mappers and
        /// WriteElementString.
        /// </summary>
        private void Write82_SwitchingBehaviourDef(string n, string ns, global::Galrotro.Platform.OPCO.SwitchingBehaviourDef o, bool isNullable, bool needType) {
            if ((o == null)) {
                if (isNullable) {
                    WriteNullTagLiteral(n, ns);
                }
                return;
            }
            if ((needType == false)) {
                System.Type t = o.GetType();
                if ((t != typeof(global::Galrotro.Platform.OPCO.SwitchingBehaviourDef))) {
                    throw CreateUnknownTypeException(o);
                }
            }
            WriteStartElement(n, ns, o, false, null);
            if ((needType == true)) WriteXsiType(@"SwitchingBehaviourDef", @"");
            WriteElementStringRaw(@"PreventWhenRoaming", @"", System.Xml.XmlConvert.ToString(((bool)(o.@PreventWhenRoaming))));
            WriteElementStringRaw(@"PreventWhenWebSessions", @"", System.Xml.XmlConvert.ToString(((bool)(o.@PreventWhenWebSessions))));
            WriteElementStringRaw(@"PreventWhenVpn", @"", System.Xml.XmlConvert.ToString(((bool)(o.@PreventWhenVpn))));
            WriteElementStringRaw(@"PreventWhenBusy", @"", System.Xml.XmlConvert.ToString(((bool)(o.@PreventWhenBusy))));
            // PreventWhenIpv4 is an enum, not a bool, so it comes out as "False", "True" or
            // "Prompt" with a capital letter. The boolean PreventWhen elements around it use
            // lowercase "false" and "true".
            WriteElementString(@"PreventWhenIpv4", @"", this.Write79_L0PreventMode(((global::Galrotro.Base.Contracts.L0PreventMode)(o.@PreventWhenIpv4))));
            WriteElementStringRaw(@"PreventWhenNew", @"", System.Xml.XmlConvert.ToString(((int)(o.@PreventWhenNew))));
            // SwitchingMode and OnButtonSwitchingMode share one mapper, so both accept the same
            // three names.
            WriteElementString(@"SwitchingMode", @"", this.Write80_SwitchingBehaviourMode(((global::Galrotro.Data.SwitchingBehaviourMode)(o.@SwitchingMode))));
            WriteElementString(@"OnButtonSwitchingMode", @"", this.Write80_SwitchingBehaviourMode(((global::Galrotro.Data.SwitchingBehaviourMode)(o.@OnButtonSwitchingMode))));
            WriteElementStringRaw(@"RememberOnButtonMode", @"", System.Xml.XmlConvert.ToString(((bool)(o.@RememberOnButtonMode))));
            WriteElementString(@"SuspendMethod", @"", this.Write81_L0AbcSuspendMethod(((global::Galrotro.Base.Contracts.L0AbcSuspendMethod)(o.@SuspendMethod))));
            // StepDownPeriod is an int written as invariant digits, with no range check.
            WriteElementStringRaw(@"StepDownPeriod", @"", System.Xml.XmlConvert.ToString(((int)(o.@StepDownPeriod))));
            WriteElementStringRaw(@"AutoDisconnectManual", @"", System.Xml.XmlConvert.ToString(((bool)(o.@AutoDisconnectManual))));
            WriteElementStringRaw(@"HasSpecialModeChange", @"", System.Xml.XmlConvert.ToString(((bool)(o.@HasSpecialModeChange))));
            WriteElementStringRaw(@"PromptWhenRoaming", @"", System.Xml.XmlConvert.ToString(((bool)(o.@PromptWhenRoaming))));
            WriteElementStringRaw(@"PromptWhenWebSessions", @"", System.Xml.XmlConvert.ToString(((bool)(o.@PromptWhenWebSessions))));
            WriteElementStringRaw(@"PromptWhenVpn", @"", System.Xml.XmlConvert.ToString(((bool)(o.@PromptWhenVpn))));
            WriteElementStringRaw(@"PromptWhenBusy", @"", System.Xml.XmlConvert.ToString(((bool)(o.@PromptWhenBusy))));
            WriteEndElement(o);
        }
        
        /// <summary>
        /// Maps L0AbcSuspendMethod to StepDown, Manual or SpecialManual; any other number throws.
        /// </summary>
        private string Write81_L0AbcSuspendMethod(global::Galrotro.Base.Contracts.L0AbcSuspendMethod v) {
            string s0 = null;
            switch (v) {
                case global::Galrotro.Base.Contracts.L0AbcSuspendMethod.@StepDown: s0 = @"StepDown"; break;
                case global::Galrotro.Base.Contracts.L0AbcSuspendMethod.@Manual: s0 = @"Manual"; break;
                case global::Galrotro.Base.Contracts.L0AbcSuspendMethod.@SpecialManual: s0 = @"SpecialManual"; break;
                default: throw CreateInvalidEnumValueException(((long)(v)).ToString(System.Globalization.CultureInfo.InvariantCulture), "Galrotro.Base.Contracts.L0AbcSuspendMethod");
            }
            return s0;
        }
        
        /// <summary>
        /// Maps SwitchingBehaviourMode to Prompt, Manual or Auto for both SwitchingMode and
        /// OnButtonSwitchingMode.
        /// </summary>
        private string Write80_SwitchingBehaviourMode(global::Galrotro.Data.SwitchingBehaviourMode v) {
            string s0 = null;
            switch (v) {
                case global::Galrotro.Data.SwitchingBehaviourMode.@Prompt: s0 = @"Prompt"; break;
                case global::Galrotro.Data.SwitchingBehaviourMode.@Manual: s0 = @"Manual"; break;
                case global::Galrotro.Data.SwitchingBehaviourMode.@Auto: s0 = @"Auto"; break;
                default: throw CreateInvalidEnumValueException(((long)(v)).ToString(System.Globalization.CultureInfo.InvariantCulture), "Galrotro.Data.SwitchingBehaviourMode");
            }
            return s0;
        }
        
        /// <summary>
        /// Maps L0PreventMode. Its False and True members are enum names and are written with a
        /// capital letter, which differs from the lowercase booleans that XmlConvert writes.
        /// </summary>
        private string Write79_L0PreventMode(global::Galrotro.Base.Contracts.L0PreventMode v) {
            string s0 = null;
            switch (v) {
                case global::Galrotro.Base.Contracts.L0PreventMode.@False: s0 = @"False"; break;
                case global::Galrotro.Base.Contracts.L0PreventMode.@True: s0 = @"True"; break;
                case global::Galrotro.Base.Contracts.L0PreventMode.@Prompt: s0 = @"Prompt"; break;
                default: throw CreateInvalidEnumValueException(((long)(v)).ToString(System.Globalization.CultureInfo.InvariantCulture), "Galrotro.Base.Contracts.L0PreventMode");
            }
            return s0;
        }
        
        /// <summary>
        /// Writes the PrefWlans element with one PreferredWlan child per non-null entry, in list
        /// order.
        /// </summary>
        private void Write78_PreferredWlans(string n, string ns, global::Galrotro.Platform.PreferredWlans o, bool isNullable, bool needType) {
            if ((o == null)) {
                if (isNullable) {
                    WriteNullTagLiteral(n, ns);
                }
                return;
            }
            if ((needType == false)) {
                System.Type t = o.GetType();
                if ((t != typeof(global::Galrotro.Platform.PreferredWlans))) {
                    throw CreateUnknownTypeException(o);
                }
            }
            WriteStartElement(n, ns, o, false, null);
            if ((needType == true)) WriteXsiType(@"PreferredWlans", @"");
            // A null PreferredWlanList leaves PrefWlans empty.
            global::System.Collections.Generic.List<global::Galrotro.Platform.PreferredWlan> a0 = ((global::System.Collections.Generic.List<global::Galrotro.Platform.PreferredWlan>)(o.@PreferredWlanList));
            if ((a0 != null)) {
                for (int ia0 = 0; (ia0 < ((global::System.Collections.ICollection)(a0)).Count); ia0++) {
                    this.Write77_PreferredWlan(@"PreferredWlan", @"", ((global::Galrotro.Platform.PreferredWlan)(a0[ia0])), false, false);
                }
            }
            WriteEndElement(o);
        }
        
        /// <summary>
        /// Writes one preferred WLAN: SSID, FileName and Locked attributes, then an optional WISPr
        /// child. SSID comes from the Ssid member. Locked comes from LockedString and is written as
        /// the stored string rather than as an XML boolean.
        /// </summary>
        private void Write77_PreferredWlan(string n, string ns, global::Galrotro.Platform.PreferredWlan o, bool isNullable, bool needType) {
            if ((o == null)) {
                if (isNullable) {
                    WriteNullTagLiteral(n, ns);
                }
                return;
            }
            if ((needType == false)) {
                System.Type t = o.GetType();
                if ((t != typeof(global::Galrotro.Platform.PreferredWlan))) {
                    throw CreateUnknownTypeException(o);
                }
            }
            WriteStartElement(n, ns, o, false, null);
            if ((needType == true)) WriteXsiType(@"PreferredWlan", @"");
            WriteAttribute(@"SSID", @"", ((string)(o.@Ssid)));
            WriteAttribute(@"FileName", @"", ((string)(o.@FileName)));
            WriteAttribute(@"Locked", @"", ((string)(o.@LockedString)));
            this.Write76_WisprData(@"WISPr", @"", ((global::Galrotro.Platform.WisprData)(o.@Wispr)), false, false);
            WriteEndElement(o);
        }
        
        /// <summary>
        /// Writes the WISPr login data: the Login attribute, then a ServerCertificate child taken
        /// from ServerCertificateInternal.
        /// </summary>
        private void Write76_WisprData(string n, string ns, global::Galrotro.Platform.WisprData o, bool isNullable, bool needType) {
            if ((o == null)) {
                if (isNullable) {
                    WriteNullTagLiteral(n, ns);
                }
                return;
            }
            if ((needType == false)) {
                System.Type t = o.GetType();
                if ((t != typeof(global::Galrotro.Platform.WisprData))) {
                    throw CreateUnknownTypeException(o);
                }
            }
            WriteStartElement(n, ns, o, false, null);
            if ((needType == true)) WriteXsiType(@"WisprData", @"");
            WriteAttribute(@"Login", @"", ((string)(o.@Login)));
            this.Write75_ServerCertificateData(@"ServerCertificate", @"", ((global::Galrotro.Platform.ServerCertificateData)(o.@ServerCertificateInternal)), false, false);
            WriteEndElement(o);
        }
        
        /// <summary>
        /// Writes certificate data as Fingerprint and PublicKey attributes, each as the stored
        /// string with no change and left out when null.
        /// </summary>
        private void Write75_ServerCertificateData(string n, string ns, global::Galrotro.Platform.ServerCertificateData o, bool isNullable, bool needType) {
            if ((o == null)) {
                if (isNullable) {
                    WriteNullTagLiteral(n, ns);
                }
                return;
            }
            if ((needType == false)) {
                System.Type t = o.GetType();
                if ((t != typeof(global::Galrotro.Platform.ServerCertificateData))) {
                    throw CreateUnknownTypeException(o);
                }
            }
            WriteStartElement(n, ns, o, false, null);
            if ((needType == true)) WriteXsiType(@"ServerCertificateData", @"");
            WriteAttribute(@"Fingerprint", @"", ((string)(o.@Fingerprint)));
            WriteAttribute(@"PublicKey", @"", ((string)(o.@PublicKey)));
            WriteEndElement(o);
        }
        
        /// <summary>
        /// Writes the home zone settings: four attributes, then an optional InSMS child written by
        /// the shared incoming SMS writer.
        /// </summary>
        private void Write73_HomeZoneSettings(string n, string ns, global::Galrotro.Platform.HomeZoneSettings o, bool isNullable, bool needType) {
            if ((o == null)) {
                if (isNullable) {
                    WriteNullTagLiteral(n, ns);
                }
                return;
            }
            if ((needType == false)) {
                System.Type t = o.GetType();
                if ((t != typeof(global::Galrotro.Platform.HomeZoneSettings))) {
                    throw CreateUnknownTypeException(o);
                }
            }
            WriteStartElement(n, ns, o, false, null);
            if ((needType == true)) WriteXsiType(@"HomeZoneSettings", @"");
            // Url is the only string attribute and is left out when null; Enabled, UserOnOff and
            // Timeout are always present.
            WriteAttribute(@"Url", @"", ((string)(o.@Url)));
            WriteAttribute(@"Enabled", @"", System.Xml.XmlConvert.ToString(((bool)(o.@Enabled))));
            WriteAttribute(@"UserOnOff", @"", System.Xml.XmlConvert.ToString(((bool)(o.@UserOnOff))));
            WriteAttribute(@"Timeout", @"", System.Xml.XmlConvert.ToString(((int)(o.@Timeout))));
            this.Write37_InSMSDef(@"InSMS", @"", ((global::Galrotro.Platform.InSMSDef)(o.@InSMS)), false, false);
            WriteEndElement(o);
        }
        
        /// <summary>
        /// Writes the SMS settings as four attributes. The MaximumMessageValidity member is written
        /// under the shorter name MessageValidity.
        /// </summary>
        private void Write72_SMS(string n, string ns, global::Galrotro.Platform.OPCO.SMS o, bool isNullable, bool needType) {
            if ((o == null)) {
                if (isNullable) {
                    WriteNullTagLiteral(n, ns);
                }
                return;
            }
            if ((needType == false)) {
                System.Type t = o.GetType();
                if ((t != typeof(global::Galrotro.Platform.OPCO.SMS))) {
                    throw CreateUnknownTypeException(o);
                }
            }
            WriteStartElement(n, ns, o, false, null);
            if ((needType == true)) WriteXsiType(@"SMS", @"");
            WriteAttribute(@"NotificationTime", @"", System.Xml.XmlConvert.ToString(((int)(o.@NotificationTime))));
            WriteAttribute(@"MessageValidity", @"", System.Xml.XmlConvert.ToString(((int)(o.@MaximumMessageValidity))));
            WriteAttribute(@"LeaveCopyOnSIM", @"", System.Xml.XmlConvert.ToString(((bool)(o.@LeaveCopyOnSIM))));
            // UseLeaveCopyOnSIM is an enum written next to the boolean LeaveCopyOnSIM, so one
            // comes out as "Yes", "Leave" or "Remove" and the other as "true" or "false".
            WriteAttribute(@"UseLeaveCopyOnSIM", @"", this.Write71_L0UseLeaveCopyOnSimOption(((global::Galrotro.Base.Contracts.L0UseLeaveCopyOnSimOption)(o.@UseLeaveCopyOnSIM))));
            WriteEndElement(o);
        }
        
        /// <summary>
        /// Maps L0UseLeaveCopyOnSimOption to Yes, Leave or Remove; any other number throws.
        /// </summary>
        private string Write71_L0UseLeaveCopyOnSimOption(global::Galrotro.Base.Contracts.L0UseLeaveCopyOnSimOption v) {
            string s0 = null;
            switch (v) {
                case global::Galrotro.Base.Contracts.L0UseLeaveCopyOnSimOption.@Yes: s0 = @"Yes"; break;
                case global::Galrotro.Base.Contracts.L0UseLeaveCopyOnSimOption.@Leave: s0 = @"Leave"; break;
                case global::Galrotro.Base.Contracts.L0UseLeaveCopyOnSimOption.@Remove: s0 = @"Remove"; break;
                default: throw CreateInvalidEnumValueException(((long)(v)).ToString(System.Globalization.CultureInfo.InvariantCulture), "Galrotro.Base.Contracts.L0UseLeaveCopyOnSimOption");
            }
            return s0;
        }
        
        /// <summary>
        /// Writes the reporting switches as four boolean attributes, each always present.
        /// </summary>
        private void Write70_Reporting(string n, string ns, global::Galrotro.Platform.OPCO.Reporting o, bool isNullable, bool needType) {
            if ((o == null)) {
                if (isNullable) {
                    WriteNullTagLiteral(n, ns);
                }
                return;
            }
            if ((needType == false)) {
                System.Type t = o.GetType();
                if ((t != typeof(global::Galrotro.Platform.OPCO.Reporting))) {
                    throw CreateUnknownTypeException(o);
                }
            }
            WriteStartElement(n, ns, o, false, null);
            if ((needType == true)) WriteXsiType(@"Reporting", @"");
            WriteAttribute(@"PrivacyDenied", @"", System.Xml.XmlConvert.ToString(((bool)(o.@PrivacyDenied))));
            WriteAttribute(@"LAC", @"", System.Xml.XmlConvert.ToString(((bool)(o.@LAC))));
            WriteAttribute(@"Cell", @"", System.Xml.XmlConvert.ToString(((bool)(o.@Cell))));
            WriteAttribute(@"APN", @"", System.Xml.XmlConvert.ToString(((bool)(o.@APN))));
            WriteEndElement(o);
        }
        
        /// <summary>
        /// Writes the SIM activation contacts as Phone, Url and Email child elements, each left out
        /// when null.
        /// </summary>
        private void Write69_SimActivationCheck(string n, string ns, global::Galrotro.Platform.OPCO.SimActivationCheck o, bool isNullable, bool needType) {
            if ((o == null)) {
                if (isNullable) {
                    WriteNullTagLiteral(n, ns);
                }
                return;
            }
            if ((needType == false)) {
                System.Type t = o.GetType();
                if ((t != typeof(global::Galrotro.Platform.OPCO.SimActivationCheck))) {
                    throw CreateUnknownTypeException(o);
                }
            }
            WriteStartElement(n, ns, o, false, null);
            if ((needType == true)) WriteXsiType(@"SimActivationCheck", @"");
            WriteElementString(@"Phone", @"", ((string)(o.@Phone)));
            WriteElementString(@"Url", @"", ((string)(o.@Url)));
            WriteElementString(@"Email", @"", ((string)(o.@Email)));
            WriteEndElement(o);
        }
        
        /// <summary>
        /// Writes one QualaliaPlugin element per non-null entry, in list order.
        /// </summary>
        private void Write68_QualaliaPlugins(string n, string ns, global::Galrotro.Platform.QualaliaPlugins o, bool isNullable, bool needType) {
            if ((o == null)) {
                if (isNullable) {
                    WriteNullTagLiteral(n, ns);
                }
                return;
            }
            if ((needType == false)) {
                System.Type t = o.GetType();
                if ((t != typeof(global::Galrotro.Platform.QualaliaPlugins))) {
                    throw CreateUnknownTypeException(o);
                }
            }
            WriteStartElement(n, ns, o, false, null);
            if ((needType == true)) WriteXsiType(@"QualaliaPlugins", @"");
            // Entries become QualaliaPlugin elements directly under OpcoPlugins. They are written
            // by the same plugin writer that writes the single Plugin children elsewhere, so only
            // the element name differs.
            global::System.Collections.Generic.List<global::Galrotro.Platform.QualaliaPlugin> a0 = ((global::System.Collections.Generic.List<global::Galrotro.Platform.QualaliaPlugin>)(o.@PluginList));
            if ((a0 != null)) {
                for (int ia0 = 0; (ia0 < ((global::System.Collections.ICollection)(a0)).Count); ia0++) {
                    this.Write29_QualaliaPlugin(@"QualaliaPlugin", @"", ((global::Galrotro.Platform.QualaliaPlugin)(a0[ia0])), false, false);
                }
            }
            WriteEndElement(o);
        }
        
        /// <summary>
        /// Writes the OpcoButtons element: the Version attribute, then one QualaliaProgram child
        /// per non-null entry.
        /// </summary>
        private void Write67_QualaliaPrograms(string n, string ns, global::Galrotro.Platform.QualaliaPrograms o, bool isNullable, bool needType) {
            if ((o == null)) {
                if (isNullable) {
                    WriteNullTagLiteral(n, ns);
                }
                return;
            }
            if ((needType == false)) {
                System.Type t = o.GetType();
                if ((t != typeof(global::Galrotro.Platform.QualaliaPrograms))) {
                    throw CreateUnknownTypeException(o);
                }
            }
            WriteStartElement(n, ns, o, false, null);
            if ((needType == true)) WriteXsiType(@"QualaliaPrograms", @"");
            // Version is an int and always written. It has to come before the list, because
            // attributes must precede child content.
            WriteAttribute(@"Version", @"", System.Xml.XmlConvert.ToString(((int)(o.@Version))));
            global::System.Collections.Generic.List<global::Galrotro.Platform.QualaliaProgram> a0 = ((global::System.Collections.Generic.List<global::Galrotro.Platform.QualaliaProgram>)(o.@ProgramList));
            if ((a0 != null)) {
                for (int ia0 = 0; (ia0 < ((global::System.Collections.ICollection)(a0)).Count); ia0++) {
                    this.Write66_QualaliaProgram(@"QualaliaProgram", @"", ((global::Galrotro.Platform.QualaliaProgram)(a0[ia0])), false, false);
                }
            }
            WriteEndElement(o);
        }
        
        /// <summary>
        /// Writes one program button: six attributes, an optional CreateIn attribute, then Path,
        /// Param, an optional Text, Tooltip, Image, Locs, Plugin and NotExist. Reminder, Mode and
        /// Type are taken from members ending in String, so their text is whatever those members
        /// hold, with no enum mapping here.
        /// </summary>
        private void Write66_QualaliaProgram(string n, string ns, global::Galrotro.Platform.QualaliaProgram o, bool isNullable, bool needType) {
            if ((o == null)) {
                if (isNullable) {
                    WriteNullTagLiteral(n, ns);
                }
                return;
            }
            if ((needType == false)) {
                System.Type t = o.GetType();
                if ((t != typeof(global::Galrotro.Platform.QualaliaProgram))) {
                    throw CreateUnknownTypeException(o);
                }
            }
            WriteStartElement(n, ns, o, false, null);
            if ((needType == true)) WriteXsiType(@"QualaliaProgram", @"");
            WriteAttribute(@"Name", @"", ((string)(o.@Name)));
            WriteAttribute(@"Reminder", @"", ((string)(o.@ConnectivityReminderString)));
            WriteAttribute(@"Mode", @"", ((string)(o.@ModeString)));
            WriteAttribute(@"Type", @"", ((string)(o.@ProgramTypeString)));
            WriteAttribute(@"Minimize", @"", System.Xml.XmlConvert.ToString(((bool)(o.@Minimize))));
            // Index is written under the one-letter attribute name I.
            WriteAttribute(@"I", @"", System.Xml.XmlConvert.ToString(((int)(o.@Index))));
            // CreateIn is left out when it is None. Any other value, single or combined, goes
            // through Write65_L0Destination, so CreateIn Desktop gives CreateIn="Desktop" and None
            // gives no attribute at all.
            if ((o.@CreateIn != global::Galrotro.Base.Contracts.L0Destination.@None)) WriteAttribute(@"CreateIn", @"", this.Write65_L0Destination(((global::Galrotro.Base.Contracts.L0Destination)(o.@CreateIn))));
            WriteElementString(@"Path", @"", ((string)(o.@Path)));
            WriteElementString(@"Param", @"", ((string)(o.@Param)));
            // Whether Text is written is decided by the object's ShouldSerializeText, not by
            // whether Text is null. When that method returns false, no Text element appears,
            // whatever Text holds.
            if (((bool)(o.@ShouldSerializeText()))) WriteElementString(@"Text", @"", ((string)(o.@Text)));
            WriteElementString(@"Tooltip", @"", ((string)(o.@Tooltip)));
            WriteElementString(@"Image", @"", ((string)(o.@Image)));
            this.Write6_Localisations(@"Locs", @"", ((global::Galrotro.Platform.Localisations)(o.@Locs)), false, false);
            this.Write29_QualaliaPlugin(@"Plugin", @"", ((global::Galrotro.Platform.QualaliaPlugin)(o.@Plugin)), false, false);
            // The NotExist member is a GenericProperties object and is written by the shared
            // property list writer.
            this.Write4_GenericProperties(@"NotExist", @"", ((global::Galrotro.Platform.GenericProperties)(o.@NotExist)), false, false);
            WriteEndElement(o);
        }
        
        /// <summary>
        /// Writes a property list: the Default attribute, then one Prop child per non-null entry.
        /// NotExist, RcvrOpcos, NetworkName and Roaming each use it under their own element name.
        /// </summary>
        private void Write4_GenericProperties(string n, string ns, global::Galrotro.Platform.GenericProperties o, bool isNullable, bool needType) {
            if ((o == null)) {
                if (isNullable) {
                    WriteNullTagLiteral(n, ns);
                }
                return;
            }
            if ((needType == false)) {
                System.Type t = o.GetType();
                if ((t != typeof(global::Galrotro.Platform.GenericProperties))) {
                    throw CreateUnknownTypeException(o);
                }
            }
            WriteStartElement(n, ns, o, false, null);
            if ((needType == true)) WriteXsiType(@"GenericProperties", @"");
            WriteAttribute(@"Default", @"", ((string)(o.@Default)));
            // Props entries keep their list order, and a null Props list writes no Prop children.
            global::System.Collections.Generic.List<global::Galrotro.Platform.GenericProperty> a0 = ((global::System.Collections.Generic.List<global::Galrotro.Platform.GenericProperty>)(o.@Props));
            if ((a0 != null)) {
                for (int ia0 = 0; (ia0 < ((global::System.Collections.ICollection)(a0)).Count); ia0++) {
                    this.Write3_GenericProperty(@"Prop", @"", ((global::Galrotro.Platform.GenericProperty)(a0[ia0])), false, false);
                }
            }
            WriteEndElement(o);
        }
        
        /// <summary>
        /// Writes one key and value pair as Key and Val attributes, each left out when null.
        /// </summary>
        private void Write3_GenericProperty(string n, string ns, global::Galrotro.Platform.GenericProperty o, bool isNullable, bool needType) {
            if ((o == null)) {
                if (isNullable) {
                    WriteNullTagLiteral(n, ns);
                }
                return;
            }
            if ((needType == false)) {
                System.Type t = o.GetType();
                if ((t != typeof(global::Galrotro.Platform.GenericProperty))) {
                    throw CreateUnknownTypeException(o);
                }
            }
            WriteStartElement(n, ns, o, false, null);
            if ((needType == true)) WriteXsiType(@"GenericProperty", @"");
            WriteAttribute(@"Key", @"", ((string)(o.@Key)));
            WriteAttribute(@"Val", @"", ((string)(o.@Val)));
            WriteEndElement(o);
        }
        
        /// <summary>
        /// Maps L0Destination for the CreateIn attribute. A single member hits its case and yields
        /// its own name; only the default branch below handles combinations. The only caller skips
        /// None, so the None case is not reached from there.
        /// </summary>
        private string Write65_L0Destination(global::Galrotro.Base.Contracts.L0Destination v) {
            string s0 = null;
            switch (v) {
                case global::Galrotro.Base.Contracts.L0Destination.@None: s0 = @"None"; break;
                case global::Galrotro.Base.Contracts.L0Destination.@InformationMenu: s0 = @"InformationMenu"; break;
                case global::Galrotro.Base.Contracts.L0Destination.@MyAccountMenu: s0 = @"MyAccountMenu"; break;
                case global::Galrotro.Base.Contracts.L0Destination.@ApplicationButtonMenu: s0 = @"ApplicationButtonMenu"; break;
                case global::Galrotro.Base.Contracts.L0Destination.@ShortcutBar: s0 = @"ShortcutBar"; break;
                case global::Galrotro.Base.Contracts.L0Destination.@CustomRibbonTabGroup1: s0 = @"CustomRibbonTabGroup1"; break;
                case global::Galrotro.Base.Contracts.L0Destination.@CustomRibbonTabGroup2: s0 = @"CustomRibbonTabGroup2"; break;
                case global::Galrotro.Base.Contracts.L0Destination.@CustomRibbonTabGroup3: s0 = @"CustomRibbonTabGroup3"; break;
                case global::Galrotro.Base.Contracts.L0Destination.@CustomRibbonTabGroup4: s0 = @"CustomRibbonTabGroup4"; break;
                case global::Galrotro.Base.Contracts.L0Destination.@Desktop: s0 = @"Desktop"; break;
                case global::Galrotro.Base.Contracts.L0Destination.@AllProgramsMenu: s0 = @"AllProgramsMenu"; break;
                case global::Galrotro.Base.Contracts.L0Destination.@Favorites: s0 = @"Favorites"; break;
                case global::Galrotro.Base.Contracts.L0Destination.@CustomView: s0 = @"CustomView"; break;
                case global::Galrotro.Base.Contracts.L0Destination.@CustomViewGroup1: s0 = @"CustomViewGroup1"; break;
                case global::Galrotro.Base.Contracts.L0Destination.@CustomViewGroup2: s0 = @"CustomViewGroup2"; break;
                case global::Galrotro.Base.Contracts.L0Destination.@CustomViewGroup3: s0 = @"CustomViewGroup3"; break;
                case global::Galrotro.Base.Contracts.L0Destination.@CustomViewGroup4: s0 = @"CustomViewGroup4"; break;
                case global::Galrotro.Base.Contracts.L0Destination.@ShortcutView: s0 = @"ShortcutView"; break;
                case global::Galrotro.Base.Contracts.L0Destination.@QuickStartShortcut: s0 = @"QuickStartShortcut"; break;
                case global::Galrotro.Base.Contracts.L0Destination.@Systray: s0 = @"Systray"; break;
                case global::Galrotro.Base.Contracts.L0Destination.@Jumplist: s0 = @"Jumplist"; break;
                case global::Galrotro.Base.Contracts.L0Destination.@Everywhere: s0 = @"Everywhere"; break;
                // L0Destination is a flags enum, so a combined value reaches this branch. FromEnum
                // joins the names of the set bits with spaces, so InformationMenu|Desktop (2 +
                // 4096 = 4098) is written as "InformationMenu Desktop". A bit that no listed value
                // covers makes FromEnum throw. The two arrays are matched by position, so a new
                // member needs its name and its value added at the same index.
                default: s0 = FromEnum(((int)(v)), new string[] {
                            @"None",
                            @"InformationMenu",
                            @"MyAccountMenu",
                            @"ApplicationButtonMenu",
                            @"ShortcutBar",
                            @"CustomRibbonTabGroup1",
                            @"CustomRibbonTabGroup2",
                            @"CustomRibbonTabGroup3",
                            @"CustomRibbonTabGroup4",
                            @"Desktop",
                            @"AllProgramsMenu",
                            @"Favorites",
                            @"CustomView",
                            @"CustomViewGroup1",
                            @"CustomViewGroup2",
                            @"CustomViewGroup3",
                            @"CustomViewGroup4",
                            @"ShortcutView",
                            @"QuickStartShortcut",
                            @"Systray",
                            @"Jumplist",
                            @"Everywhere"}, new long[] {
                            ((long)(1)),
                            ((long)(2)),
                            ((long)(4)),
                            ((long)(8)),
                            ((long)(16)),
                            ((long)(256)),
                            ((long)(512)),
                            ((long)(1024)),
                            ((long)(2048)),
                            ((long)(4096)),
                            ((long)(8192)),
                            ((long)(16384)),
                            ((long)(32768)),
                            ((long)(65536)),
                            ((long)(131072)),
                            ((long)(262144)),
                            ((long)(16777216)),
                            ((long)(524288)),
                            ((long)(1048576)),
                            ((long)(2097152)),
                            ((long)(4194304)),
                            ((long)(8388608))}, "Galrotro.Base.Contracts.L0Destination"); break;
            }
            return s0;
        }
        
        /// <summary>
        /// Writes the setup settings as child elements: five raw booleans that are always present,
        /// then three strings that are left out when null.
        /// </summary>
        private void Write64_SetupSettings(string n, string ns, global::Galrotro.Platform.OPCO.SetupSettings o, bool isNullable, bool needType) {
            if ((o == null)) {
                if (isNullable) {
                    WriteNullTagLiteral(n, ns);
                }
                return;
            }
            if ((needType == false)) {
                System.Type t = o.GetType();
                if ((t != typeof(global::Galrotro.Platform.OPCO.SetupSettings))) {
                    throw CreateUnknownTypeException(o);
                }
            }
            WriteStartElement(n, ns, o, false, null);
            if ((needType == true)) WriteXsiType(@"SetupSettings", @"");
            WriteElementStringRaw(@"AskEULA", @"", System.Xml.XmlConvert.ToString(((bool)(o.@AskEULA))));
            WriteElementStringRaw(@"AskReports", @"", System.Xml.XmlConvert.ToString(((bool)(o.@AskReports))));
            WriteElementStringRaw(@"ReportingEnabled", @"", System.Xml.XmlConvert.ToString(((bool)(o.@ReportingEnabled))));
            WriteElementStringRaw(@"AskMarketSegment", @"", System.Xml.XmlConvert.ToString(((bool)(o.@AskMarketSegment))));
            WriteElementStringRaw(@"AskInstallationPath", @"", System.Xml.XmlConvert.ToString(((bool)(o.@AskInstallationPath))));
            WriteElementString(@"InstallationPath", @"", ((string)(o.@InstallationPath)));
            WriteElementString(@"DesktopShortcutForMISALIA", @"", ((string)(o.@DesktopShortcutForMISALIA)));
            WriteElementString(@"DesktopShortcutForSMS", @"", ((string)(o.@DesktopShortcutForSMS)));
            WriteEndElement(o);
        }
        
        /// <summary>
        /// Writes miscellaneous settings: Start and Exit attributes, then booleans, enums and
        /// nested settings blocks in a fixed order.
        /// </summary>
        private void Write63_MiscData(string n, string ns, global::Galrotro.Platform.OPCO.MiscData o, bool isNullable, bool needType) {
            if ((o == null)) {
                if (isNullable) {
                    WriteNullTagLiteral(n, ns);
                }
                return;
            }
            if ((needType == false)) {
                System.Type t = o.GetType();
                if ((t != typeof(global::Galrotro.Platform.OPCO.MiscData))) {
                    throw CreateUnknownTypeException(o);
                }
            }
            WriteStartElement(n, ns, o, false, null);
            if ((needType == true)) WriteXsiType(@"MiscData", @"");
            // Start and Exit are enums and are written unless their mapper throws.
            WriteAttribute(@"Start", @"", this.Write43_L0QualaliaStartMode(((global::Galrotro.Base.Contracts.L0QualaliaStartMode)(o.@Start))));
            WriteAttribute(@"Exit", @"", this.Write44_QualaliaExitMode(((global::Galrotro.Data.QualaliaExitMode)(o.@Exit))));
            WriteElementStringRaw(@"ShowWelcomeScreen", @"", System.Xml.XmlConvert.ToString(((bool)(o.@ShowWelcomeScreen))));
            // ToolTipLocation is left out when it equals Ribbon|Views and written otherwise:
            // Ribbon alone gives "Ribbon" and None gives "None". With the ids 1 and 2,
            // Ribbon|Views is the only combination the mapper could name, so any value that
            // reaches its flag branch from here has another bit set and throws.
            if ((o.@ToolTipLocation != (global::Galrotro.Base.Contracts.L0ToolTipLocation.@Ribbon | global::Galrotro.Base.Contracts.L0ToolTipLocation.@Views))) WriteElementString(@"ToolTipLocation", @"", this.Write45_L0ToolTipLocation(((global::Galrotro.Base.Contracts.L0ToolTipLocation)(o.@ToolTipLocation))));
            // The Ribbon block, GlobalWiFi, MessagePanel, SwitchingWindows and CustomView follow
            // in that order. The two device booleans come after them and the AdvancedWindow block
            // comes last.
            this.Write48_RibbonSettings(@"Ribbon", @"", ((global::Galrotro.Platform.RibbonSettings)(o.@RibbonSettings)), false, false);
            WriteElementStringRaw(@"GlobalWiFi", @"", System.Xml.XmlConvert.ToString(((bool)(o.@GlobalWiFi))));
            // MessagePanel goes through Write50_L0MessagePanelLocation, which accepts the
            // combination of its two non-zero members: StandardWindow|AdvancedWindow, 1 + 2 = 3,
            // is written "StandardWindow AdvancedWindow".
            WriteElementString(@"MessagePanel", @"", this.Write50_L0MessagePanelLocation(((global::Galrotro.Base.Contracts.L0MessagePanelLocation)(o.@MessagePanel))));
            this.Write54_SwitchingWindowsSettings(@"SwitchingWindows", @"", ((global::Galrotro.Platform.SwitchingWindowsSettings)(o.@SwitchingWindowsSettings)), false, false);
            this.Write55_CustomViewSettings(@"CustomView", @"", ((global::Galrotro.Platform.CustomViewSettings)(o.@CustomViewSettings)), false, false);
            WriteElementStringRaw(@"StartWhenDevicePluggedIn", @"", System.Xml.XmlConvert.ToString(((bool)(o.@StartWhenDevicePluggedIn))));
            WriteElementStringRaw(@"ExitWhenDeviceUnplugged", @"", System.Xml.XmlConvert.ToString(((bool)(o.@ExitWhenDeviceUnplugged))));
            this.Write62_AdvancedWindowSettings(@"AdvancedWindow", @"", ((global::Galrotro.Platform.AdvancedWindowSettings)(o.@AdvancedWindowSettings)), false, false);
            WriteEndElement(o);
        }
        
        /// <summary>
        /// Writes the advanced window settings: the CaptionCloseHides attribute, then StatusView
        /// and PrioritiesView children.
        /// </summary>
        private void Write62_AdvancedWindowSettings(string n, string ns, global::Galrotro.Platform.AdvancedWindowSettings o, bool isNullable, bool needType) {
            if ((o == null)) {
                if (isNullable) {
                    WriteNullTagLiteral(n, ns);
                }
                return;
            }
            if ((needType == false)) {
                System.Type t = o.GetType();
                if ((t != typeof(global::Galrotro.Platform.AdvancedWindowSettings))) {
                    throw CreateUnknownTypeException(o);
                }
            }
            WriteStartElement(n, ns, o, false, null);
            if ((needType == true)) WriteXsiType(@"AdvancedWindowSettings", @"");
            WriteAttribute(@"CaptionCloseHides", @"", System.Xml.XmlConvert.ToString(((bool)(o.@CaptionCloseHides))));
            this.Write58_StatusViewSettings(@"StatusView", @"", ((global::Galrotro.Platform.StatusViewSettings)(o.@StatusViewSettings)), false, false);
            this.Write61_PrioritiesViewSettings(@"PrioritiesView", @"", ((global::Galrotro.Platform.PrioritiesViewSettings)(o.@PrioritiesViewSettings)), false, false);
            WriteEndElement(o);
        }
        
        /// <summary>
        /// Writes the priorities view: two boolean attributes, then the rank module list inside a
        /// RankModules wrapper.
        /// </summary>
        private void Write61_PrioritiesViewSettings(string n, string ns, global::Galrotro.Platform.PrioritiesViewSettings o, bool isNullable, bool needType) {
            if ((o == null)) {
                if (isNullable) {
                    WriteNullTagLiteral(n, ns);
                }
                return;
            }
            if ((needType == false)) {
                System.Type t = o.GetType();
                if ((t != typeof(global::Galrotro.Platform.PrioritiesViewSettings))) {
                    throw CreateUnknownTypeException(o);
                }
            }
            WriteStartElement(n, ns, o, false, null);
            if ((needType == true)) WriteXsiType(@"PrioritiesViewSettings", @"");
            WriteAttribute(@"AllowSelectNetworks", @"", System.Xml.XmlConvert.ToString(((bool)(o.@AllowSelectNetworks))));
            WriteAttribute(@"AllowAddProfiles", @"", System.Xml.XmlConvert.ToString(((bool)(o.@AllowAddProfiles))));
            // This list gets its own wrapper element, written only when the list is not null. A
            // null list writes no RankModules element, while an empty list writes an empty one.
            global::Galrotro.Platform.RankModuleSettingList a0 = ((global::Galrotro.Platform.RankModuleSettingList)(o.@RankModuleSettings));
            if ((a0 != null)) {
                // No object is passed here, so this start is closed by the parameterless
                // WriteEndElement after the loop, not by WriteEndElement(o).
                WriteStartElement(@"RankModules", @"", null, false);
                for (int ia0 = 0; (ia0 < ((global::System.Collections.ICollection)(a0)).Count); ia0++) {
                    // isNullable is true for these entries, so a null entry becomes a RankModule
                    // element marked xsi:nil="true" and keeps its position. The lists without a
                    // wrapper in this class drop null entries instead.
                    this.Write60_RankModuleSetting(@"RankModule", @"", ((global::Galrotro.Platform.RankModuleSetting)(a0[ia0])), true, false);
                }
                WriteEndElement();
            }
            WriteEndElement(o);
        }
        
        /// <summary>
        /// Writes one rank module as RankModuleType and ShowProfiles attributes. The type goes
        /// through the flag-aware RankModuleType mapper.
        /// </summary>
        private void Write60_RankModuleSetting(string n, string ns, global::Galrotro.Platform.RankModuleSetting o, bool isNullable, bool needType) {
            if ((o == null)) {
                if (isNullable) {
                    WriteNullTagLiteral(n, ns);
                }
                return;
            }
            if ((needType == false)) {
                System.Type t = o.GetType();
                if ((t != typeof(global::Galrotro.Platform.RankModuleSetting))) {
                    throw CreateUnknownTypeException(o);
                }
            }
            WriteStartElement(n, ns, o, false, null);
            if ((needType == true)) WriteXsiType(@"RankModuleSetting", @"");
            WriteAttribute(@"RankModuleType", @"", this.Write59_RankModuleType(((global::Galrotro.Data.RankModuleType)(o.@RankModuleType))));
            WriteAttribute(@"ShowProfiles", @"", System.Xml.XmlConvert.ToString(((bool)(o.@ShowProfiles))));
            WriteEndElement(o);
        }
        
        /// <summary>
        /// Writes the status view with the service module settings inside a ServiceModules wrapper,
        /// by the same rules as RankModules in Write61_PrioritiesViewSettings: no wrapper for a
        /// null list, an empty wrapper for an empty list, and a nil element for each null entry.
        /// </summary>
        private void Write58_StatusViewSettings(string n, string ns, global::Galrotro.Platform.StatusViewSettings o, bool isNullable, bool needType) {
            if ((o == null)) {
                if (isNullable) {
                    WriteNullTagLiteral(n, ns);
                }
                return;
            }
            if ((needType == false)) {
                System.Type t = o.GetType();
                if ((t != typeof(global::Galrotro.Platform.StatusViewSettings))) {
                    throw CreateUnknownTypeException(o);
                }
            }
            WriteStartElement(n, ns, o, false, null);
            if ((needType == true)) WriteXsiType(@"StatusViewSettings", @"");
            global::Galrotro.Platform.ServiceModuleSettingList a0 = ((global::Galrotro.Platform.ServiceModuleSettingList)(o.@ServiceModuleSettings));
            if ((a0 != null)) {
                WriteStartElement(@"ServiceModules", @"", null, false);
                for (int ia0 = 0; (ia0 < ((global::System.Collections.ICollection)(a0)).Count); ia0++) {
                    this.Write57_ServiceModuleSetting(@"ServiceModule", @"", ((global::Galrotro.Platform.ServiceModuleSetting)(a0[ia0])), true, false);
                }
                WriteEndElement();
            }
            WriteEndElement(o);
        }
        
        /// <summary>
        /// Writes one service module setting as ShowThroughput, ShowVolume and ServiceType
        /// attributes, all always present.
        /// </summary>
        private void Write57_ServiceModuleSetting(string n, string ns, global::Galrotro.Platform.ServiceModuleSetting o, bool isNullable, bool needType) {
            if ((o == null)) {
                if (isNullable) {
                    WriteNullTagLiteral(n, ns);
                }
                return;
            }
            if ((needType == false)) {
                System.Type t = o.GetType();
                if ((t != typeof(global::Galrotro.Platform.ServiceModuleSetting))) {
                    throw CreateUnknownTypeException(o);
                }
            }
            WriteStartElement(n, ns, o, false, null);
            if ((needType == true)) WriteXsiType(@"ServiceModuleSetting", @"");
            WriteAttribute(@"ShowThroughput", @"", System.Xml.XmlConvert.ToString(((bool)(o.@ShowThroughput))));
            WriteAttribute(@"ShowVolume", @"", System.Xml.XmlConvert.ToString(((bool)(o.@ShowVolume))));
            WriteAttribute(@"ServiceType", @"", this.Write56_ServiceType(((global::Galrotro.Data.ServiceType)(o.@ServiceType))));
            WriteEndElement(o);
        }
        
        /// <summary>
        /// Maps ServiceType to one of six names. Unlike RankModuleType it has no flag fallback, so
        /// a value that matches no case throws.
        /// </summary>
        private string Write56_ServiceType(global::Galrotro.Data.ServiceType v) {
            string s0 = null;
            switch (v) {
                case global::Galrotro.Data.ServiceType.@None: s0 = @"None"; break;
                case global::Galrotro.Data.ServiceType.@Mobile: s0 = @"Mobile"; break;
                case global::Galrotro.Data.ServiceType.@WebSession: s0 = @"WebSession"; break;
                case global::Galrotro.Data.ServiceType.@WLAN: s0 = @"WLAN"; break;
                case global::Galrotro.Data.ServiceType.@Lan: s0 = @"Lan"; break;
                case global::Galrotro.Data.ServiceType.@DialUp: s0 = @"DialUp"; break;
                default: throw CreateInvalidEnumValueException(((long)(v)).ToString(System.Globalization.CultureInfo.InvariantCulture), "Galrotro.Data.ServiceType");
            }
            return s0;
        }
        
        /// <summary>
        /// Writes the custom view settings as a single ShowGroupNames attribute.
        /// </summary>
        private void Write55_CustomViewSettings(string n, string ns, global::Galrotro.Platform.CustomViewSettings o, bool isNullable, bool needType) {
            if ((o == null)) {
                if (isNullable) {
                    WriteNullTagLiteral(n, ns);
                }
                return;
            }
            if ((needType == false)) {
                System.Type t = o.GetType();
                if ((t != typeof(global::Galrotro.Platform.CustomViewSettings))) {
                    throw CreateUnknownTypeException(o);
                }
            }
            WriteStartElement(n, ns, o, false, null);
            if ((needType == true)) WriteXsiType(@"CustomViewSettings", @"");
            WriteAttribute(@"ShowGroupNames", @"", System.Xml.XmlConvert.ToString(((bool)(o.@ShowGroupNames))));
            WriteEndElement(o);
        }
        
        /// <summary>
        /// Writes the switching window settings as four attributes: Enabled, then three enum
        /// values, each through its own mapper.
        /// </summary>
        private void Write54_SwitchingWindowsSettings(string n, string ns, global::Galrotro.Platform.SwitchingWindowsSettings o, bool isNullable, bool needType) {
            if ((o == null)) {
                if (isNullable) {
                    WriteNullTagLiteral(n, ns);
                }
                return;
            }
            if ((needType == false)) {
                System.Type t = o.GetType();
                if ((t != typeof(global::Galrotro.Platform.SwitchingWindowsSettings))) {
                    throw CreateUnknownTypeException(o);
                }
            }
            WriteStartElement(n, ns, o, false, null);
            if ((needType == true)) WriteXsiType(@"SwitchingWindowsSettings", @"");
            WriteAttribute(@"Enabled", @"", System.Xml.XmlConvert.ToString(((bool)(o.@Enabled))));
            WriteAttribute(@"SwitchingMode", @"", this.Write51_L0SwitchingMode(((global::Galrotro.Base.Contracts.L0SwitchingMode)(o.@SwitchingMode))));
            WriteAttribute(@"StartupWindow", @"", this.Write52_L0StartupWindowType(((global::Galrotro.Base.Contracts.L0StartupWindowType)(o.@StartupWindow))));
            WriteAttribute(@"StandardWindowType", @"", this.Write53_L0StandardWindowType(((global::Galrotro.Base.Contracts.L0StandardWindowType)(o.@StandardWindowType))));
            WriteEndElement(o);
        }
        
        /// <summary>
        /// Maps L0StandardWindowType to Normal or QuickStart; any other number throws.
        /// </summary>
        private string Write53_L0StandardWindowType(global::Galrotro.Base.Contracts.L0StandardWindowType v) {
            string s0 = null;
            switch (v) {
                case global::Galrotro.Base.Contracts.L0StandardWindowType.@Normal: s0 = @"Normal"; break;
                case global::Galrotro.Base.Contracts.L0StandardWindowType.@QuickStart: s0 = @"QuickStart"; break;
                default: throw CreateInvalidEnumValueException(((long)(v)).ToString(System.Globalization.CultureInfo.InvariantCulture), "Galrotro.Base.Contracts.L0StandardWindowType");
            }
            return s0;
        }
        
        /// <summary>
        /// Maps L0StartupWindowType to StandardWindow or AdvancedWindow; any other number throws.
        /// </summary>
        private string Write52_L0StartupWindowType(global::Galrotro.Base.Contracts.L0StartupWindowType v) {
            string s0 = null;
            switch (v) {
                case global::Galrotro.Base.Contracts.L0StartupWindowType.@StandardWindow: s0 = @"StandardWindow"; break;
                case global::Galrotro.Base.Contracts.L0StartupWindowType.@AdvancedWindow: s0 = @"AdvancedWindow"; break;
                default: throw CreateInvalidEnumValueException(((long)(v)).ToString(System.Globalization.CultureInfo.InvariantCulture), "Galrotro.Base.Contracts.L0StartupWindowType");
            }
            return s0;
        }
        
        /// <summary>
        /// Maps L0SwitchingMode to Switch or SideBySide; any other number throws.
        /// </summary>
        private string Write51_L0SwitchingMode(global::Galrotro.Base.Contracts.L0SwitchingMode v) {
            string s0 = null;
            switch (v) {
                case global::Galrotro.Base.Contracts.L0SwitchingMode.@Switch: s0 = @"Switch"; break;
                case global::Galrotro.Base.Contracts.L0SwitchingMode.@SideBySide: s0 = @"SideBySide"; break;
                default: throw CreateInvalidEnumValueException(((long)(v)).ToString(System.Globalization.CultureInfo.InvariantCulture), "Galrotro.Base.Contracts.L0SwitchingMode");
            }
            return s0;
        }
        
        /// <summary>
        /// Maps L0MessagePanelLocation. Single members hit their cases, and the default branch lets
        /// FromEnum join set bits, so 3 becomes "StandardWindow AdvancedWindow". A value with a bit
        /// other than 1 and 2, such as 4, throws.
        /// </summary>
        private string Write50_L0MessagePanelLocation(global::Galrotro.Base.Contracts.L0MessagePanelLocation v) {
            string s0 = null;
            switch (v) {
                case global::Galrotro.Base.Contracts.L0MessagePanelLocation.@None: s0 = @"None"; break;
                case global::Galrotro.Base.Contracts.L0MessagePanelLocation.@StandardWindow: s0 = @"StandardWindow"; break;
                case global::Galrotro.Base.Contracts.L0MessagePanelLocation.@AdvancedWindow: s0 = @"AdvancedWindow"; break;
                default: s0 = FromEnum(((int)(v)), new string[] {
                            @"None",
                            @"StandardWindow",
                            @"AdvancedWindow"}, new long[] {
                            ((long)(0)),
                            ((long)(1)),
                            ((long)(2))}, "Galrotro.Base.Contracts.L0MessagePanelLocation"); break;
            }
            return s0;
        }
        
        /// <summary>
        /// Writes the ribbon settings: the IsMinimized attribute, then one RibbonTab child per
        /// non-null entry directly under Ribbon. There is no wrapper, unlike the RankModules and
        /// ServiceModules lists.
        /// </summary>
        private void Write48_RibbonSettings(string n, string ns, global::Galrotro.Platform.RibbonSettings o, bool isNullable, bool needType) {
            if ((o == null)) {
                if (isNullable) {
                    WriteNullTagLiteral(n, ns);
                }
                return;
            }
            if ((needType == false)) {
                System.Type t = o.GetType();
                if ((t != typeof(global::Galrotro.Platform.RibbonSettings))) {
                    throw CreateUnknownTypeException(o);
                }
            }
            WriteStartElement(n, ns, o, false, null);
            if ((needType == true)) WriteXsiType(@"RibbonSettings", @"");
            WriteAttribute(@"IsMinimized", @"", System.Xml.XmlConvert.ToString(((bool)(o.@IsMinimized))));
            global::Galrotro.Platform.RibbonTabSettingList a0 = ((global::Galrotro.Platform.RibbonTabSettingList)(o.@RibbonTabSettings));
            if ((a0 != null)) {
                for (int ia0 = 0; (ia0 < ((global::System.Collections.ICollection)(a0)).Count); ia0++) {
                    this.Write47_RibbonTabSetting(@"RibbonTab", @"", ((global::Galrotro.Platform.RibbonTabSetting)(a0[ia0])), false, false);
                }
            }
            WriteEndElement(o);
        }
        
        /// <summary>
        /// Writes one ribbon tab as Type and Visible attributes.
        /// </summary>
        private void Write47_RibbonTabSetting(string n, string ns, global::Galrotro.Platform.RibbonTabSetting o, bool isNullable, bool needType) {
            if ((o == null)) {
                if (isNullable) {
                    WriteNullTagLiteral(n, ns);
                }
                return;
            }
            if ((needType == false)) {
                System.Type t = o.GetType();
                if ((t != typeof(global::Galrotro.Platform.RibbonTabSetting))) {
                    throw CreateUnknownTypeException(o);
                }
            }
            WriteStartElement(n, ns, o, false, null);
            if ((needType == true)) WriteXsiType(@"RibbonTabSetting", @"");
            WriteAttribute(@"Type", @"", this.Write46_L0RibbonTabType(((global::Galrotro.Base.Contracts.L0RibbonTabType)(o.@Type))));
            WriteAttribute(@"Visible", @"", System.Xml.XmlConvert.ToString(((bool)(o.@Visible))));
            WriteEndElement(o);
        }
        
        /// <summary>
        /// Maps L0RibbonTabType to one of seven tab names; any other number throws.
        /// </summary>
        private string Write46_L0RibbonTabType(global::Galrotro.Base.Contracts.L0RibbonTabType v) {
            string s0 = null;
            switch (v) {
                case global::Galrotro.Base.Contracts.L0RibbonTabType.@None: s0 = @"None"; break;
                case global::Galrotro.Base.Contracts.L0RibbonTabType.@Status: s0 = @"Status"; break;
                case global::Galrotro.Base.Contracts.L0RibbonTabType.@Priorities: s0 = @"Priorities"; break;
                case global::Galrotro.Base.Contracts.L0RibbonTabType.@Usage: s0 = @"Usage"; break;
                case global::Galrotro.Base.Contracts.L0RibbonTabType.@Devices: s0 = @"Devices"; break;
                case global::Galrotro.Base.Contracts.L0RibbonTabType.@Shortcuts: s0 = @"Shortcuts"; break;
                case global::Galrotro.Base.Contracts.L0RibbonTabType.@Custom: s0 = @"Custom"; break;
                default: throw CreateInvalidEnumValueException(((long)(v)).ToString(System.Globalization.CultureInfo.InvariantCulture), "Galrotro.Base.Contracts.L0RibbonTabType");
            }
            return s0;
        }
        
        /// <summary>
        /// Maps L0ToolTipLocation. The only caller leaves out the value Ribbon|Views, so None,
        /// Ribbon and Views arrive here as single cases. Any other value falls to FromEnum, which
        /// throws unless the value is made only of the bits 1 and 2.
        /// </summary>
        private string Write45_L0ToolTipLocation(global::Galrotro.Base.Contracts.L0ToolTipLocation v) {
            string s0 = null;
            switch (v) {
                case global::Galrotro.Base.Contracts.L0ToolTipLocation.@None: s0 = @"None"; break;
                case global::Galrotro.Base.Contracts.L0ToolTipLocation.@Ribbon: s0 = @"Ribbon"; break;
                case global::Galrotro.Base.Contracts.L0ToolTipLocation.@Views: s0 = @"Views"; break;
                default: s0 = FromEnum(((int)(v)), new string[] {
                            @"None",
                            @"Ribbon",
                            @"Views"}, new long[] {
                            ((long)(0)),
                            ((long)(1)),
                            ((long)(2))}, "Galrotro.Base.Contracts.L0ToolTipLocation"); break;
            }
            return s0;
        }
        
        /// <summary>
        /// Maps QualaliaExitMode to one of seven names for the Exit attribute; any other number
        /// throws.
        /// </summary>
        private string Write44_QualaliaExitMode(global::Galrotro.Data.QualaliaExitMode v) {
            string s0 = null;
            switch (v) {
                case global::Galrotro.Data.QualaliaExitMode.@None: s0 = @"None"; break;
                case global::Galrotro.Data.QualaliaExitMode.@ApplicationExit: s0 = @"ApplicationExit"; break;
                case global::Galrotro.Data.QualaliaExitMode.@WindowsShutdown: s0 = @"WindowsShutdown"; break;
                case global::Galrotro.Data.QualaliaExitMode.@Restart: s0 = @"Restart"; break;
                case global::Galrotro.Data.QualaliaExitMode.@InBackground: s0 = @"InBackground"; break;
                case global::Galrotro.Data.QualaliaExitMode.@DoNotStartNewInstance: s0 = @"DoNotStartNewInstance"; break;
                case global::Galrotro.Data.QualaliaExitMode.@CancelSetupProcess: s0 = @"CancelSetupProcess"; break;
                default: throw CreateInvalidEnumValueException(((long)(v)).ToString(System.Globalization.CultureInfo.InvariantCulture), "Galrotro.Data.QualaliaExitMode");
            }
            return s0;
        }
        
        /// <summary>
        /// Maps L0QualaliaStartMode to one of four names for the Start attribute; any other number
        /// throws.
        /// </summary>
        private string Write43_L0QualaliaStartMode(global::Galrotro.Base.Contracts.L0QualaliaStartMode v) {
            string s0 = null;
            switch (v) {
                case global::Galrotro.Base.Contracts.L0QualaliaStartMode.@InBackground: s0 = @"InBackground"; break;
                case global::Galrotro.Base.Contracts.L0QualaliaStartMode.@InBackgroundRestart: s0 = @"InBackgroundRestart"; break;
                case global::Galrotro.Base.Contracts.L0QualaliaStartMode.@DoNotStart: s0 = @"DoNotStart"; break;
                case global::Galrotro.Base.Contracts.L0QualaliaStartMode.@ShowGUI: s0 = @"ShowGUI"; break;
                default: throw CreateInvalidEnumValueException(((long)(v)).ToString(System.Globalization.CultureInfo.InvariantCulture), "Galrotro.Base.Contracts.L0QualaliaStartMode");
            }
            return s0;
        }
        
        /// <summary>
        /// Writes the balance query: five attributes, then the five channel children and Locs, in
        /// the same order VoucherDef uses.
        /// </summary>
        private void Write42_Balance(string n, string ns, global::Galrotro.Platform.Balance o, bool isNullable, bool needType) {
            if ((o == null)) {
                if (isNullable) {
                    WriteNullTagLiteral(n, ns);
                }
                return;
            }
            if ((needType == false)) {
                System.Type t = o.GetType();
                if ((t != typeof(global::Galrotro.Platform.Balance))) {
                    throw CreateUnknownTypeException(o);
                }
            }
            WriteStartElement(n, ns, o, false, null);
            if ((needType == true)) WriteXsiType(@"Balance", @"");
            // Type shares Write24_ChannelType with VoucherDef.
            WriteAttribute(@"Type", @"", this.Write24_ChannelType(((global::Galrotro.Base.Contracts.ChannelType)(o.@Type))));
            // Replace, With and BalanceTitle are written as the stored strings and are left out
            // when null.
            WriteAttribute(@"Replace", @"", ((string)(o.@Replace)));
            WriteAttribute(@"With", @"", ((string)(o.@With)));
            WriteAttribute(@"BalanceTitle", @"", ((string)(o.@BalanceTitle)));
            WriteAttribute(@"Timeout", @"", System.Xml.XmlConvert.ToString(((int)(o.@Timeout))));
            this.Write26_OutUssdDef(@"OutUssd", @"", ((global::Galrotro.Platform.OutUssdDef)(o.@OutUssd)), false, false);
            this.Write33_InUssdDef(@"InUssd", @"", ((global::Galrotro.Platform.InUssdDef)(o.@InUssd)), false, false);
            this.Write34_OutSMSDef(@"OutSMS", @"", ((global::Galrotro.Platform.OutSMSDef)(o.@OutSMS)), false, false);
            this.Write37_InSMSDef(@"InSMS", @"", ((global::Galrotro.Platform.InSMSDef)(o.@InSMS)), false, false);
            this.Write41_WsCallDef(@"WSCall", @"", ((global::Galrotro.Platform.WsCallDef)(o.@WsCall)), false, false);
            this.Write6_Localisations(@"Locs", @"", ((global::Galrotro.Platform.Localisations)(o.@Locs)), false, false);
            WriteEndElement(o);
        }
        
        /// <summary>
        /// Writes the usage view settings: three attributes, the Source and OnlineBill elements,
        /// then the Limits child taken from UsageLimits.
        /// </summary>
        private void Write23_UsageViewDef(string n, string ns, global::Galrotro.Platform.OPCO.UsageViewDef o, bool isNullable, bool needType) {
            if ((o == null)) {
                if (isNullable) {
                    WriteNullTagLiteral(n, ns);
                }
                return;
            }
            if ((needType == false)) {
                System.Type t = o.GetType();
                if ((t != typeof(global::Galrotro.Platform.OPCO.UsageViewDef))) {
                    throw CreateUnknownTypeException(o);
                }
            }
            WriteStartElement(n, ns, o, false, null);
            if ((needType == true)) WriteXsiType(@"UsageViewDef", @"");
            WriteAttribute(@"View", @"", this.Write19_L0UsageViewType(((global::Galrotro.Base.Contracts.L0UsageViewType)(o.@View))));
            // View and SessionAndMonthlySelection are both L0UsageViewType values and are written
            // by the same mapper.
            WriteAttribute(@"SessionAndMonthlySelection", @"", this.Write19_L0UsageViewType(((global::Galrotro.Base.Contracts.L0UsageViewType)(o.@SessionAndMonthlySelection))));
            WriteAttribute(@"ShowWlan", @"", System.Xml.XmlConvert.ToString(((bool)(o.@ShowWlan))));
            WriteElementString(@"Source", @"", ((string)(o.@Source)));
            WriteElementString(@"OnlineBill", @"", ((string)(o.@OnlineBill)));
            this.Write22_Limits(@"Limits", @"", ((global::Galrotro.Platform.Limits)(o.@UsageLimits)), false, false);
            WriteEndElement(o);
        }
        
        /// <summary>
        /// Writes the usage limits: the WarnDisplay attribute, then a WWAN limit and a WLAN limit
        /// through the same limit writer.
        /// </summary>
        private void Write22_Limits(string n, string ns, global::Galrotro.Platform.Limits o, bool isNullable, bool needType) {
            if ((o == null)) {
                if (isNullable) {
                    WriteNullTagLiteral(n, ns);
                }
                return;
            }
            if ((needType == false)) {
                System.Type t = o.GetType();
                if ((t != typeof(global::Galrotro.Platform.Limits))) {
                    throw CreateUnknownTypeException(o);
                }
            }
            WriteStartElement(n, ns, o, false, null);
            if ((needType == true)) WriteXsiType(@"Limits", @"");
            WriteAttribute(@"WarnDisplay", @"", System.Xml.XmlConvert.ToString(((bool)(o.@WarnDisplay))));
            this.Write21_Limit(@"WWAN", @"", ((global::Galrotro.Platform.Limit)(o.@WWAN)), false, false);
            this.Write21_Limit(@"WLAN", @"", ((global::Galrotro.Platform.Limit)(o.@WLAN)), false, false);
            WriteEndElement(o);
        }
        
        /// <summary>
        /// Writes one limit as seven attributes. All of them are value types, so each is always
        /// present unless the Prevent mapper throws.
        /// </summary>
        private void Write21_Limit(string n, string ns, global::Galrotro.Platform.Limit o, bool isNullable, bool needType) {
            if ((o == null)) {
                if (isNullable) {
                    WriteNullTagLiteral(n, ns);
                }
                return;
            }
            if ((needType == false)) {
                System.Type t = o.GetType();
                if ((t != typeof(global::Galrotro.Platform.Limit))) {
                    throw CreateUnknownTypeException(o);
                }
            }
            WriteStartElement(n, ns, o, false, null);
            if ((needType == true)) WriteXsiType(@"Limit", @"");
            // Data and Time are longs, so values past the int range keep all their digits:
            // 5368709120 is written as "5368709120".
            WriteAttribute(@"Data", @"", System.Xml.XmlConvert.ToString(((long)(o.@Data))));
            WriteAttribute(@"Time", @"", System.Xml.XmlConvert.ToString(((long)(o.@Time))));
            WriteAttribute(@"UseData", @"", System.Xml.XmlConvert.ToString(((bool)(o.@UseData))));
            // Prevent is a three-valued TFU and is written as Unknown, False or True with a
            // capital letter, not as an XML boolean.
            WriteAttribute(@"Prevent", @"", this.Write20_TFU(((global::Galrotro.Data.TFU)(o.@Prevent))));
            WriteAttribute(@"WarnBefore", @"", System.Xml.XmlConvert.ToString(((bool)(o.@WarnBefore))));
            WriteAttribute(@"WarnWhen", @"", System.Xml.XmlConvert.ToString(((bool)(o.@WarnWhen))));
            // StartDay is written as given; this writer does not limit it to any range.
            WriteAttribute(@"StartDay", @"", System.Xml.XmlConvert.ToString(((int)(o.@StartDay))));
            WriteEndElement(o);
        }
        
        /// <summary>
        /// Maps TFU to Unknown, False or True; any other number throws.
        /// </summary>
        private string Write20_TFU(global::Galrotro.Data.TFU v) {
            string s0 = null;
            switch (v) {
                case global::Galrotro.Data.TFU.@Unknown: s0 = @"Unknown"; break;
                case global::Galrotro.Data.TFU.@False: s0 = @"False"; break;
                case global::Galrotro.Data.TFU.@True: s0 = @"True"; break;
                default: throw CreateInvalidEnumValueException(((long)(v)).ToString(System.Globalization.CultureInfo.InvariantCulture), "Galrotro.Data.TFU");
            }
            return s0;
        }
        
        /// <summary>
        /// Maps L0UsageViewType to one of six names. Default and None are separate members with
        /// separate names.
        /// </summary>
        private string Write19_L0UsageViewType(global::Galrotro.Base.Contracts.L0UsageViewType v) {
            string s0 = null;
            switch (v) {
                case global::Galrotro.Base.Contracts.L0UsageViewType.@Default: s0 = @"Default"; break;
                case global::Galrotro.Base.Contracts.L0UsageViewType.@None: s0 = @"None"; break;
                case global::Galrotro.Base.Contracts.L0UsageViewType.@LocalFile: s0 = @"LocalFile"; break;
                case global::Galrotro.Base.Contracts.L0UsageViewType.@Monthly: s0 = @"Monthly"; break;
                case global::Galrotro.Base.Contracts.L0UsageViewType.@WebService: s0 = @"WebService"; break;
                case global::Galrotro.Base.Contracts.L0UsageViewType.@SessionAndMonthly: s0 = @"SessionAndMonthly"; break;
                default: throw CreateInvalidEnumValueException(((long)(v)).ToString(System.Globalization.CultureInfo.InvariantCulture), "Galrotro.Base.Contracts.L0UsageViewType");
            }
            return s0;
        }
        
        /// <summary>
        /// Writes the display names: thirty-one string elements in a fixed order, each left out
        /// when null, then Locs and two property lists named NetworkName and Roaming.
        /// </summary>
        private void Write18_DisplayName(string n, string ns, global::Galrotro.Platform.OPCO.DisplayName o, bool isNullable, bool needType) {
            if ((o == null)) {
                if (isNullable) {
                    WriteNullTagLiteral(n, ns);
                }
                return;
            }
            if ((needType == false)) {
                System.Type t = o.GetType();
                if ((t != typeof(global::Galrotro.Platform.OPCO.DisplayName))) {
                    throw CreateUnknownTypeException(o);
                }
            }
            WriteStartElement(n, ns, o, false, null);
            if ((needType == true)) WriteXsiType(@"DisplayName", @"");
            WriteElementString(@"Abc", @"", ((string)(o.@Abc)));
            WriteElementString(@"HomeZone", @"", ((string)(o.@HomeZone)));
            WriteElementString(@"GPRS", @"", ((string)(o.@GPRS)));
            WriteElementString(@"G3", @"", ((string)(o.@G3)));
            WriteElementString(@"GSM", @"", ((string)(o.@GSM)));
            WriteElementString(@"HSDPA", @"", ((string)(o.@HSDPA)));
            WriteElementString(@"EDGE", @"", ((string)(o.@EDGE)));
            WriteElementString(@"LTE", @"", ((string)(o.@LTE)));
            WriteElementString(@"LTEOrG3", @"", ((string)(o.@LTEOrG3)));
            WriteElementString(@"HSPA", @"", ((string)(o.@HSPA)));
            WriteElementString(@"WebSessionsName", @"", ((string)(o.@WebSessionsName)));
            WriteElementString(@"HSUPA", @"", ((string)(o.@HSUPA)));
            WriteElementString(@"HSPAPLUS", @"", ((string)(o.@HSPAPLUS)));
            WriteElementString(@"LAN", @"", ((string)(o.@LAN)));
            WriteElementString(@"WLAN", @"", ((string)(o.@WLAN)));
            WriteElementString(@"WWAN", @"", ((string)(o.@WWAN)));
            WriteElementString(@"DialUp", @"", ((string)(o.@DialUp)));
            WriteElementString(@"Contract", @"", ((string)(o.@Contract)));
            WriteElementString(@"Prepay", @"", ((string)(o.@Prepay)));
            WriteElementString(@"Service", @"", ((string)(o.@Service)));
            WriteElementString(@"MarketSegment", @"", ((string)(o.@MarketSegment)));
            WriteElementString(@"MarketSegmentSelection", @"", ((string)(o.@MarketSegmentSelection)));
            WriteElementString(@"OnlineBill", @"", ((string)(o.@OnlineBill)));
            WriteElementString(@"AccountMenuName", @"", ((string)(o.@AccountMenuName)));
            WriteElementString(@"CustomViewName", @"", ((string)(o.@CustomViewName)));
            WriteElementString(@"CustomViewGroupName1", @"", ((string)(o.@CustomViewGroupName1)));
            WriteElementString(@"CustomViewGroupName2", @"", ((string)(o.@CustomViewGroupName2)));
            WriteElementString(@"CustomViewGroupName3", @"", ((string)(o.@CustomViewGroupName3)));
            WriteElementString(@"CustomViewGroupName4", @"", ((string)(o.@CustomViewGroupName4)));
            WriteElementString(@"ApplicationName", @"", ((string)(o.@ApplicationName)));
            WriteElementString(@"ApplicationShortName", @"", ((string)(o.@ApplicationShortName)));
            this.Write6_Localisations(@"Locs", @"", ((global::Galrotro.Platform.Localisations)(o.@Locs)), false, false);
            // NetworkName and Roaming both go through Write4_GenericProperties, so each carries a
            // Default attribute and Prop children.
            this.Write4_GenericProperties(@"NetworkName", @"", ((global::Galrotro.Platform.GenericProperties)(o.@NetworkName)), false, false);
            this.Write4_GenericProperties(@"Roaming", @"", ((global::Galrotro.Platform.GenericProperties)(o.@Roaming)), false, false);
            WriteEndElement(o);
        }
        
        /// <summary>
        /// Writes the APN block: the SwitchMarketSegment attribute, one APN element per non-null
        /// profile directly under APNs, then the RoamingPartners child.
        /// </summary>
        private void Write17_Apns(string n, string ns, global::Galrotro.Platform.OPCO.Apns o, bool isNullable, bool needType) {
            if ((o == null)) {
                if (isNullable) {
                    WriteNullTagLiteral(n, ns);
                }
                return;
            }
            if ((needType == false)) {
                System.Type t = o.GetType();
                if ((t != typeof(global::Galrotro.Platform.OPCO.Apns))) {
                    throw CreateUnknownTypeException(o);
                }
            }
            WriteStartElement(n, ns, o, false, null);
            if ((needType == true)) WriteXsiType(@"Apns", @"");
            WriteAttribute(@"SwitchMarketSegment", @"", System.Xml.XmlConvert.ToString(((bool)(o.@SwitchMarketSegment))));
            global::System.Collections.Generic.List<global::Galrotro.Data.WWANProfile> a0 = ((global::System.Collections.Generic.List<global::Galrotro.Data.WWANProfile>)(o.@ApnAccounts));
            if ((a0 != null)) {
                for (int ia0 = 0; (ia0 < ((global::System.Collections.ICollection)(a0)).Count); ia0++) {
                    this.Write14_WWANProfile(@"APN", @"", ((global::Galrotro.Data.WWANProfile)(a0[ia0])), false, false);
                }
            }
            // RoamingPartners comes after every APN element, because the list loop finishes first.
            this.Write16_RoamingPartner(@"RoamingPartners", @"", ((global::Galrotro.Platform.OPCO.RoamingPartner)(o.@RoamingPartners)), false, false);
            WriteEndElement(o);
        }
        
        /// <summary>
        /// Writes the roaming partner list as one Plmn element per non-null entry, directly under
        /// RoamingPartners.
        /// </summary>
        private void Write16_RoamingPartner(string n, string ns, global::Galrotro.Platform.OPCO.RoamingPartner o, bool isNullable, bool needType) {
            if ((o == null)) {
                if (isNullable) {
                    WriteNullTagLiteral(n, ns);
                }
                return;
            }
            if ((needType == false)) {
                System.Type t = o.GetType();
                if ((t != typeof(global::Galrotro.Platform.OPCO.RoamingPartner))) {
                    throw CreateUnknownTypeException(o);
                }
            }
            WriteStartElement(n, ns, o, false, null);
            if ((needType == true)) WriteXsiType(@"RoamingPartner", @"");
            // A null Plmn list leaves RoamingPartners empty.
            global::System.Collections.Generic.List<global::Galrotro.Platform.OPCO.PLMN> a0 = ((global::System.Collections.Generic.List<global::Galrotro.Platform.OPCO.PLMN>)(o.@Plmn));
            if ((a0 != null)) {
                for (int ia0 = 0; (ia0 < ((global::System.Collections.ICollection)(a0)).Count); ia0++) {
                    this.Write15_PLMN(@"Plmn", @"", ((global::Galrotro.Platform.OPCO.PLMN)(a0[ia0])), false, false);
                }
            }
            WriteEndElement(o);
        }
        
        /// <summary>
        /// Writes one network entry: the Op attribute from the entry's Plmn string, then a
        /// WebSessions boolean.
        /// </summary>
        private void Write15_PLMN(string n, string ns, global::Galrotro.Platform.OPCO.PLMN o, bool isNullable, bool needType) {
            if ((o == null)) {
                if (isNullable) {
                    WriteNullTagLiteral(n, ns);
                }
                return;
            }
            if ((needType == false)) {
                System.Type t = o.GetType();
                if ((t != typeof(global::Galrotro.Platform.OPCO.PLMN))) {
                    throw CreateUnknownTypeException(o);
                }
            }
            WriteStartElement(n, ns, o, false, null);
            if ((needType == true)) WriteXsiType(@"PLMN", @"");
            WriteAttribute(@"Op", @"", ((string)(o.@Plmn)));
            WriteAttribute(@"WebSessions", @"", System.Xml.XmlConvert.ToString(((bool)(o.@WebSessions))));
            WriteEndElement(o);
        }
        
        /// <summary>
        /// Writes one WWAN profile: eleven attributes, then ten child elements.
        /// </summary>
        private void Write14_WWANProfile(string n, string ns, global::Galrotro.Data.WWANProfile o, bool isNullable, bool needType) {
            // The cast to object makes this a reference comparison with null, so any == operator
            // that WWANProfile might define is not called here.
            if (((object)(o) == null)) {
                if (isNullable) {
                    WriteNullTagLiteral(n, ns);
                }
                return;
            }
            if ((needType == false)) {
                System.Type t = o.GetType();
                if ((t != typeof(global::Galrotro.Data.WWANProfile))) {
                    throw CreateUnknownTypeException(o);
                }
            }
            WriteStartElement(n, ns, o, false, null);
            if ((needType == true)) WriteXsiType(@"WWANProfile", @"");
            // Account goes through Write10_AccountType and is present unless that mapper throws.
            WriteAttribute(@"Account", @"", this.Write10_AccountType(((global::Galrotro.Data.AccountType)(o.@Account))));
            // The APN member is written under the attribute name Apn, and each string attribute
            // from here on is left out when null.
            WriteAttribute(@"Apn", @"", ((string)(o.@APN)));
            WriteAttribute(@"HomeOP", @"", ((string)(o.@HomeOP)));
            WriteAttribute(@"Name", @"", ((string)(o.@Name)));
            WriteAttribute(@"Pass", @"", ((string)(o.@Pass)));
            WriteAttribute(@"DNS", @"", ((string)(o.@DNS)));
            WriteAttribute(@"DNSv6", @"", ((string)(o.@DNSv6)));
            WriteAttribute(@"DNS2", @"", ((string)(o.@DNS2)));
            WriteAttribute(@"DNS2v6", @"", ((string)(o.@DNS2v6)));
            // SortOrder is written under the one-letter name I, the same name QualaliaProgram uses
            // for its Index.
            WriteAttribute(@"I", @"", System.Xml.XmlConvert.ToString(((int)(o.@SortOrder))));
            WriteAttribute(@"User", @"", ((string)(o.@User)));
            // ConnectionBehaviour, Security and Network are enums written as element text, so each
            // of these elements is present unless its mapper throws.
            WriteElementString(@"ConnectionBehaviour", @"", this.Write11_ConnectionBehaviour(((global::Galrotro.Data.ConnectionBehaviour)(o.@ConnectionBehaviour))));
            WriteElementString(@"IpAddress", @"", ((string)(o.@IpAddress)));
            WriteElementString(@"Ipv6Address", @"", ((string)(o.@Ipv6Address)));
            WriteElementString(@"WINS", @"", ((string)(o.@WINS)));
            WriteElementString(@"WINS2", @"", ((string)(o.@WINS2)));
            WriteElementString(@"Security", @"", this.Write12_Security(((global::Galrotro.Data.Security)(o.@Security))));
            // The three authentication booleans are written raw as "true" or "false".
            WriteElementStringRaw(@"RequestAuthentDetails", @"", System.Xml.XmlConvert.ToString(((bool)(o.@RequestAuthentDetails))));
            WriteElementStringRaw(@"UseAuthentication", @"", System.Xml.XmlConvert.ToString(((bool)(o.@UseAuthentication))));
            WriteElementStringRaw(@"RememberPassword", @"", System.Xml.XmlConvert.ToString(((bool)(o.@RememberPassword))));
            WriteElementString(@"Network", @"", this.Write13_Allowed(((global::Galrotro.Data.Allowed)(o.@Network))));
            WriteEndElement(o);
        }
        
        /// <summary>
        /// Maps Allowed to NotSet, OwnNetworkOnly, OtherNetworksOnly or AllNetworks; any other
        /// number throws.
        /// </summary>
        private string Write13_Allowed(global::Galrotro.Data.Allowed v) {
            string s0 = null;
            switch (v) {
                case global::Galrotro.Data.Allowed.@NotSet: s0 = @"NotSet"; break;
                case global::Galrotro.Data.Allowed.@OwnNetworkOnly: s0 = @"OwnNetworkOnly"; break;
                case global::Galrotro.Data.Allowed.@OtherNetworksOnly: s0 = @"OtherNetworksOnly"; break;
                case global::Galrotro.Data.Allowed.@AllNetworks: s0 = @"AllNetworks"; break;
                default: throw CreateInvalidEnumValueException(((long)(v)).ToString(System.Globalization.CultureInfo.InvariantCulture), "Galrotro.Data.Allowed");
            }
            return s0;
        }
        
        /// <summary>
        /// Maps Security. Single members, including Default and DefaultVista, hit their cases. Any
        /// other value goes to FromEnum, which names each listed id whose bits are all set in the
        /// value and joins the names with spaces: PAP|SPAP, 1 + 2 = 3, comes out as "PAP SPAP". A
        /// value with a bit that no id covers, such as 128, throws.
        /// </summary>
        private string Write12_Security(global::Galrotro.Data.Security v) {
            string s0 = null;
            switch (v) {
                case global::Galrotro.Data.Security.@None: s0 = @"None"; break;
                case global::Galrotro.Data.Security.@PAP: s0 = @"PAP"; break;
                case global::Galrotro.Data.Security.@SPAP: s0 = @"SPAP"; break;
                case global::Galrotro.Data.Security.@CHAP: s0 = @"CHAP"; break;
                case global::Galrotro.Data.Security.@MSCHAP: s0 = @"MSCHAP"; break;
                case global::Galrotro.Data.Security.@OldMSCHAP: s0 = @"OldMSCHAP"; break;
                case global::Galrotro.Data.Security.@MSCHAPv2: s0 = @"MSCHAPv2"; break;
                case global::Galrotro.Data.Security.@UseMyWindowsName: s0 = @"UseMyWindowsName"; break;
                case global::Galrotro.Data.Security.@Default: s0 = @"Default"; break;
                case global::Galrotro.Data.Security.@DefaultVista: s0 = @"DefaultVista"; break;
                default: s0 = FromEnum(((int)(v)), new string[] {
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
                            ((long)(0))}, "Galrotro.Data.Security"); break;
            }
            return s0;
        }
        
        /// <summary>
        /// Maps ConnectionBehaviour to NotSet, Automatic, Confirmed or Manual; any other number
        /// throws.
        /// </summary>
        private string Write11_ConnectionBehaviour(global::Galrotro.Data.ConnectionBehaviour v) {
            string s0 = null;
            switch (v) {
                case global::Galrotro.Data.ConnectionBehaviour.@NotSet: s0 = @"NotSet"; break;
                case global::Galrotro.Data.ConnectionBehaviour.@Automatic: s0 = @"Automatic"; break;
                case global::Galrotro.Data.ConnectionBehaviour.@Confirmed: s0 = @"Confirmed"; break;
                case global::Galrotro.Data.ConnectionBehaviour.@Manual: s0 = @"Manual"; break;
                default: throw CreateInvalidEnumValueException(((long)(v)).ToString(System.Globalization.CultureInfo.InvariantCulture), "Galrotro.Data.ConnectionBehaviour");
            }
            return s0;
        }
        
        /// <summary>
        /// Maps AccountType to one of six names for the Account attribute of each APN; any other
        /// number throws.
        /// </summary>
        private string Write10_AccountType(global::Galrotro.Data.AccountType v) {
            string s0 = null;
            switch (v) {
                case global::Galrotro.Data.AccountType.@Unknown: s0 = @"Unknown"; break;
                case global::Galrotro.Data.AccountType.@Contract: s0 = @"Contract"; break;
                case global::Galrotro.Data.AccountType.@Prepaid: s0 = @"Prepaid"; break;
                case global::Galrotro.Data.AccountType.@WebSession: s0 = @"WebSession"; break;
                case global::Galrotro.Data.AccountType.@Custom: s0 = @"Custom"; break;
                case global::Galrotro.Data.AccountType.@CustomWebSession: s0 = @"CustomWebSession"; break;
                default: throw CreateInvalidEnumValueException(((long)(v)).ToString(System.Globalization.CultureInfo.InvariantCulture), "Galrotro.Data.AccountType");
            }
            return s0;
        }
        
        /// <summary>
        /// Writes the feature switches as child elements: ten booleans and two ints written raw and
        /// always present, then AlertsPath when not null, then the SMS and USSD communication
        /// modes.
        /// </summary>
        private void Write9_Feature(string n, string ns, global::Galrotro.Platform.OPCO.Feature o, bool isNullable, bool needType) {
            if ((o == null)) {
                if (isNullable) {
                    WriteNullTagLiteral(n, ns);
                }
                return;
            }
            if ((needType == false)) {
                System.Type t = o.GetType();
                if ((t != typeof(global::Galrotro.Platform.OPCO.Feature))) {
                    throw CreateUnknownTypeException(o);
                }
            }
            WriteStartElement(n, ns, o, false, null);
            if ((needType == true)) WriteXsiType(@"Feature", @"");
            WriteElementStringRaw(@"ABC", @"", System.Xml.XmlConvert.ToString(((bool)(o.@ABC))));
            WriteElementStringRaw(@"LAN", @"", System.Xml.XmlConvert.ToString(((bool)(o.@LAN))));
            WriteElementStringRaw(@"WWAN", @"", System.Xml.XmlConvert.ToString(((bool)(o.@WWAN))));
            WriteElementStringRaw(@"WLAN", @"", System.Xml.XmlConvert.ToString(((bool)(o.@WLAN))));
            WriteElementStringRaw(@"SMS", @"", System.Xml.XmlConvert.ToString(((bool)(o.@SMS))));
            WriteElementStringRaw(@"VPN", @"", System.Xml.XmlConvert.ToString(((bool)(o.@VPN))));
            WriteElementStringRaw(@"DialUp", @"", System.Xml.XmlConvert.ToString(((bool)(o.@DialUp))));
            WriteElementStringRaw(@"SavePIN", @"", System.Xml.XmlConvert.ToString(((bool)(o.@SavePIN))));
            WriteElementStringRaw(@"PowerOn", @"", System.Xml.XmlConvert.ToString(((bool)(o.@PowerOn))));
            WriteElementStringRaw(@"Ipv6", @"", System.Xml.XmlConvert.ToString(((bool)(o.@Ipv6))));
            WriteElementStringRaw(@"NetworkSearchTimeout", @"", System.Xml.XmlConvert.ToString(((int)(o.@NetworkSearchTimeout))));
            WriteElementStringRaw(@"NetworkSearchTimeoutAuto", @"", System.Xml.XmlConvert.ToString(((int)(o.@NetworkSearchTimeoutAuto))));
            WriteElementString(@"AlertsPath", @"", ((string)(o.@AlertsPath)));
            // SmsCommunication and UssdCommunication share Write8_L0Communication.
            WriteElementString(@"SmsCommunication", @"", this.Write8_L0Communication(((global::Galrotro.Base.Contracts.L0Communication)(o.@SmsCommunication))));
            WriteElementString(@"UssdCommunication", @"", this.Write8_L0Communication(((global::Galrotro.Base.Contracts.L0Communication)(o.@UssdCommunication))));
            WriteEndElement(o);
        }
        
        /// <summary>
        /// Maps L0Communication to On, Off, OnNoUI or NotSupported; any other number throws.
        /// </summary>
        private string Write8_L0Communication(global::Galrotro.Base.Contracts.L0Communication v) {
            string s0 = null;
            switch (v) {
                case global::Galrotro.Base.Contracts.L0Communication.@On: s0 = @"On"; break;
                case global::Galrotro.Base.Contracts.L0Communication.@Off: s0 = @"Off"; break;
                case global::Galrotro.Base.Contracts.L0Communication.@OnNoUI: s0 = @"OnNoUI"; break;
                case global::Galrotro.Base.Contracts.L0Communication.@NotSupported: s0 = @"NotSupported"; break;
                default: throw CreateInvalidEnumValueException(((long)(v)).ToString(System.Globalization.CultureInfo.InvariantCulture), "Galrotro.Base.Contracts.L0Communication");
            }
            return s0;
        }
        
        /// <summary>
        /// Writes the operator entry: seven attributes, then the RcvrOpcos property list and Locs.
        /// </summary>
        private void Write7_OpcoEntry(string n, string ns, global::Galrotro.Platform.OpcoEntry o, bool isNullable, bool needType) {
            if ((o == null)) {
                if (isNullable) {
                    WriteNullTagLiteral(n, ns);
                }
                return;
            }
            if ((needType == false)) {
                System.Type t = o.GetType();
                if ((t != typeof(global::Galrotro.Platform.OpcoEntry))) {
                    throw CreateUnknownTypeException(o);
                }
            }
            WriteStartElement(n, ns, o, false, null);
            if ((needType == true)) WriteXsiType(@"OpcoEntry", @"");
            // CcMnc is an int, so the attribute holds only its decimal digits: a stored 20801 is
            // written "20801", and leading zeros cannot appear.
            WriteAttribute(@"CCMNC", @"", System.Xml.XmlConvert.ToString(((int)(o.@CcMnc))));
            // PartnerName is written under the name Opco. The three Smsc members are written under
            // Phone, PhonePrefix and TrunkPrefix.
            WriteAttribute(@"Opco", @"", ((string)(o.@PartnerName)));
            WriteAttribute(@"Country", @"", ((string)(o.@Country)));
            WriteAttribute(@"Phone", @"", ((string)(o.@SmscPhoneNumber)));
            WriteAttribute(@"PhonePrefix", @"", ((string)(o.@SmscPhonePrefix)));
            WriteAttribute(@"TrunkPrefix", @"", ((string)(o.@SmscTrunkPrefix)));
            WriteAttribute(@"DisplayLocalNumber", @"", System.Xml.XmlConvert.ToString(((bool)(o.@DisplayLocalNumber))));
            this.Write4_GenericProperties(@"RcvrOpcos", @"", ((global::Galrotro.Platform.GenericProperties)(o.@RcvrOpcos)), false, false);
            this.Write6_Localisations(@"Locs", @"", ((global::Galrotro.Platform.Localisations)(o.@Locs)), false, false);
            WriteEndElement(o);
        }
        
        /// <summary>
        /// Writes the build version: CreationDate, then VersionInfo when it is not null.
        /// </summary>
        private void Write2_BuildVersion(string n, string ns, global::Galrotro.Platform.BuildVersion o, bool isNullable, bool needType) {
            if ((o == null)) {
                if (isNullable) {
                    WriteNullTagLiteral(n, ns);
                }
                return;
            }
            if ((needType == false)) {
                System.Type t = o.GetType();
                if ((t != typeof(global::Galrotro.Platform.BuildVersion))) {
                    throw CreateUnknownTypeException(o);
                }
            }
            WriteStartElement(n, ns, o, false, null);
            if ((needType == true)) WriteXsiType(@"BuildVersion", @"");
            // FromDateTime turns the DateTime into xs:dateTime text. DateTime is a value type, so
            // the element is always written, and it is written raw because that text needs no
            // escaping.
            WriteElementStringRaw(@"CreationDate", @"", FromDateTime(((global::System.DateTime)(o.@CreationDate))));
            WriteElementString(@"VersionInfo", @"", ((string)(o.@VersionInfo)));
            WriteEndElement(o);
        }
        
        /// <summary>
        /// XmlSerializationWriter declares InitCallbacks abstract, so it has to be overridden; this
        /// writer registers nothing in it.
        /// </summary>
        protected override void InitCallbacks() {
        }
    }
}
