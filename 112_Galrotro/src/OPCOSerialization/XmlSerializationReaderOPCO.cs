/*
 * Turns XML elements into Galrotro.Data configuration objects: USSD and SMS definitions, plugins,
 * message boxes, URLs and own-number settings, plus string-to-enum conversions for their
 * attributes. Each element reader is entered with the reader on an element's start tag and leaves
 * it past that element's end tag. Each one reads attributes first, then walks child elements, and
 * hands nested elements to the matching reader in this class. Read96_OwnNumberDef and
 * Read97_SpecialSMSDef sit at the top of the nesting. InUssdDef and InSMSDef share the plugin,
 * message box and URL readers. Anything unexpected goes to the base class UnknownNode handler
 * instead of stopping the read.
 */
namespace Galrotro.OPCOSerialization
{
    using System;
    using System.Xml;
    using System.Xml.Serialization;
    using Galrotro;
    using Galrotro.Data;
    
    
    public partial class XmlSerializationReaderOPCO : System.Xml.Serialization.XmlSerializationReader {
        
        /// <summary>
        /// Builds an InUssdDef from the current element. Enabled, ReportError, OKPattern, Action
        /// and EventID come from attributes. Plugin, MsgBox, Result and Url come from child
        /// elements. A nil element yields null only when isNullable is true.
        /// </summary>
        private Galrotro.Data.InUssdDef Read39_InUssdDef(bool isNullable, bool checkType) {
            // xsi:type is looked up only when the caller asks for type checking; nested callers in
            // this class always pass checkType true and isNullable false.
            System.Xml.XmlQualifiedName xsiType = checkType ? this.GetXsiType() : null;
            bool isNull = false;
            if (isNullable) {
                // Only nullable reads honour xsi:nil, so a nested element marked nil is still
                // turned into an object here.
                isNull = this.ReadNull();
            }
            // A missing xsi:type is accepted as-is; only a present one that names another type or
            // namespace is rejected.
            if ((checkType && (xsiType != null))) {
                // The casts to object make these reference comparisons, so a match needs the very
                // same string instances the id fields hold, as with names atomized in the reader's
                // name table. Equal text in a separate string would not match.
                if ((((object)(xsiType.Name) != (object)(this.id42_InUssdDef)) 
                            || ((object)(xsiType.Namespace) != (object)(this.id2_Item)))) {
                    throw this.CreateUnknownTypeException(xsiType);
                }
            }
            // The type check runs before the nil check, so a nil element carrying a wrong xsi:type
            // still throws rather than returning null.
            if (isNull) {
                return null;
            }
            Galrotro.Data.InUssdDef o = new Galrotro.Data.InUssdDef();
            // One flag per member, so each member is assigned at most once. Indices 0 to 4 are
            // attributes and 5 to 8 are child elements. A second Enabled attribute finds flag 0
            // already set, skips its branch and ends up in UnknownNode.
            bool[] paramsRead = new bool[9];
            // Walks the element's attributes in document order; the order of the if-chain does not
            // matter because each branch matches one distinct name.
            while (this.Reader.MoveToNextAttribute()) {
                if (!paramsRead[0] 
                            && ((object)(this.Reader.LocalName) == (object)(this.id31_Enabled) 
                            && (object)(this.Reader.NamespaceURI) == (object)(this.id2_Item))) {
                    // XmlConvert.ToBoolean accepts "true", "false", "1" and "0" and throws
                    // FormatException on anything else, such as "yes".
                    o.Enabled = System.Xml.XmlConvert.ToBoolean(this.Reader.Value);
                    paramsRead[0] = true;
                }
                else if ((!paramsRead[1] 
                            && ((object)(this.Reader.LocalName) == (object)(this.id40_ReportError) 
                            && (object)(this.Reader.NamespaceURI) == (object)(this.id2_Item)))) {
                    o.ReportError = System.Xml.XmlConvert.ToBoolean(this.Reader.Value);
                    paramsRead[1] = true;
                }
                else if ((!paramsRead[2] 
                            && ((object)(this.Reader.LocalName) == (object)(this.id43_OKPattern) 
                            && (object)(this.Reader.NamespaceURI) == (object)(this.id2_Item)))) {
                    o.OKPattern = this.Reader.Value;
                    paramsRead[2] = true;
                }
                else if ((!paramsRead[3] 
                            && ((object)(this.Reader.LocalName) == (object)(this.id44_Action) 
                            && (object)(this.Reader.NamespaceURI) == (object)(this.id2_Item)))) {
                    // The enum text is converted by Read32_MessagePostAction, which throws for any
                    // name outside its eight cases.
                    o.Action = this.Read32_MessagePostAction(this.Reader.Value);
                    paramsRead[3] = true;
                }
                else if ((!paramsRead[4] 
                            && ((object)(this.Reader.LocalName) == (object)(this.id45_EventID) 
                            && (object)(this.Reader.NamespaceURI) == (object)(this.id2_Item)))) {
                    o.EventID = this.Reader.Value;
                    paramsRead[4] = true;
                }
                else if (!this.IsXmlnsAttribute(this.Reader.Name)) {
                    this.UnknownNode(((object)(o)), ":Enabled, :ReportError, :OKPattern, :Action, :EventID");
                }
            }
            // Returns the reader from the last attribute to the element itself; IsEmptyElement and
            // ReadStartElement below only make sense on the element node.
            this.Reader.MoveToElement();
            // A self-closing element has no children to read, so the object is returned with only
            // its attribute values set and the reader moved past it.
            if (this.Reader.IsEmptyElement) {
                this.Reader.Skip();
                return o;
            }
            // Consumes the start tag so the reader is on the first child node.
            this.Reader.ReadStartElement();
            // Skips whitespace, comments and processing instructions so the loop test sees an
            // element, text or the end tag.
            this.Reader.MoveToContent();
            int whileIterations19 = 0;
            // Snapshot of how far the reader has advanced, paired with the iteration counter for
            // CheckReaderCount at the bottom of the loop.
            int readerCount19 = this.ReaderCount;
            // Stops at this element's end tag, or at NodeType None when the input ends before the
            // end tag arrives.
            for (
            ; ((this.Reader.NodeType != System.Xml.XmlNodeType.EndElement) 
                        && (this.Reader.NodeType != System.Xml.XmlNodeType.None)); 
            ) {
                if ((this.Reader.NodeType == System.Xml.XmlNodeType.Element)) {
                    if ((!paramsRead[5] 
                                && ((object)(this.Reader.LocalName) == (object)(this.id46_Plugin) 
                                && (object)(this.Reader.NamespaceURI) == (object)(this.id2_Item)))) {
                        // Nested readers get isNullable false and checkType true, so xsi:type on
                        // the child is validated but xsi:nil is not.
                        o.Plugin = this.Read35_QualaliaPlugin(false, true);
                        paramsRead[5] = true;
                    }
                    else if ((!paramsRead[6] 
                                && ((object)(this.Reader.LocalName) == (object)(this.id47_MsgBox) 
                                && (object)(this.Reader.NamespaceURI) == (object)(this.id2_Item)))) {
                        o.MsgBox = this.Read37_QualaliaMessage(false, true);
                        paramsRead[6] = true;
                    }
                    else if ((!paramsRead[7] 
                                && ((object)(this.Reader.LocalName) == (object)(this.id48_Result) 
                                && (object)(this.Reader.NamespaceURI) == (object)(this.id2_Item)))) {
                        // ReadElementString takes the element's text and moves past its end tag;
                        // it throws if Result contains child elements.
                        o.Result = this.Reader.ReadElementString();
                        paramsRead[7] = true;
                    }
                    else if ((!paramsRead[8] 
                                && ((object)(this.Reader.LocalName) == (object)(this.id49_Url) 
                                && (object)(this.Reader.NamespaceURI) == (object)(this.id2_Item)))) {
                        o.Url = this.Read38_UrlDef(false, true);
                        paramsRead[8] = true;
                    }
                    else {
                        // Reached for unknown names and also for a second Plugin, MsgBox, Result
                        // or Url, because the first occurrence already set that flag.
                        this.UnknownNode(((object)(o)), ":Plugin, :MsgBox, :Result, :Url");
                    }
                }
                else {
                    // Text or CDATA directly inside the element is not part of the format and goes
                    // to UnknownNode too.
                    this.UnknownNode(((object)(o)), ":Plugin, :MsgBox, :Result, :Url");
                }
                // Re-positions on the next content node after the branch consumed the current one,
                // so the loop condition tests a meaningful node.
                this.Reader.MoveToContent();
                // Lets the base class notice an iteration in which the reader did not move
                // forward, which would otherwise spin forever.
                this.CheckReaderCount(ref whileIterations19, ref readerCount19);
            }
            // Consumes this element's end tag, leaving the reader on whatever follows it for the
            // caller.
            this.ReadEndElement();
            return o;
        }
        
        /// <summary>
        /// Builds a UrlDef whose only data is the URL attribute. Any child content is treated as
        /// unknown, so the useful form is a self-closing element such as one carrying just
        /// URL="...".
        /// </summary>
        private Galrotro.Data.UrlDef Read38_UrlDef(bool isNullable, bool checkType) {
            System.Xml.XmlQualifiedName xsiType = checkType ? this.GetXsiType() : null;
            bool isNull = false;
            if (isNullable) {
                isNull = this.ReadNull();
            }
            if ((checkType && (xsiType != null))) {
                if ((((object)(xsiType.Name) != (object)(this.id50_UrlDef)) 
                            || ((object)(xsiType.Namespace) != (object)(this.id2_Item)))) {
                    throw this.CreateUnknownTypeException(xsiType);
                }
            }
            if (isNull) {
                return null;
            }
            Galrotro.Data.UrlDef o = new Galrotro.Data.UrlDef();
            // Single flag, so only the first URL attribute is stored and a repeated one is
            // reported as unknown.
            bool[] paramsRead = new bool[1];
            while (this.Reader.MoveToNextAttribute()) {
                if (!paramsRead[0] 
                            && ((object)(this.Reader.LocalName) == (object)(this.id51_URL) 
                            && (object)(this.Reader.NamespaceURI) == (object)(this.id2_Item))) {
                    o.URL = this.Reader.Value;
                    paramsRead[0] = true;
                }
                else if (!this.IsXmlnsAttribute(this.Reader.Name)) {
                    this.UnknownNode(((object)(o)), ":URL");
                }
            }
            this.Reader.MoveToElement();
            if (this.Reader.IsEmptyElement) {
                this.Reader.Skip();
                return o;
            }
            this.Reader.ReadStartElement();
            this.Reader.MoveToContent();
            int whileIterations20 = 0;
            int readerCount20 = this.ReaderCount;
            for (
            ; ((this.Reader.NodeType != System.Xml.XmlNodeType.EndElement) 
                        && (this.Reader.NodeType != System.Xml.XmlNodeType.None)); 
            ) {
                // Every child node, element or not, is reported as unknown; the loop exists only
                // to consume and reject content.
                if ((this.Reader.NodeType == System.Xml.XmlNodeType.Element)) {
                    this.UnknownNode(((object)(o)), "");
                }
                else {
                    this.UnknownNode(((object)(o)), "");
                }
                this.Reader.MoveToContent();
                this.CheckReaderCount(ref whileIterations20, ref readerCount20);
            }
            this.ReadEndElement();
            return o;
        }
        
        /// <summary>
        /// Builds a QualaliaMessage. Show and Icon come from attributes, and Caption and Text come
        /// from child elements with text only.
        /// </summary>
        private Galrotro.Data.QualaliaMessage Read37_QualaliaMessage(bool isNullable, bool checkType) {
            System.Xml.XmlQualifiedName xsiType = checkType ? this.GetXsiType() : null;
            bool isNull = false;
            if (isNullable) {
                isNull = this.ReadNull();
            }
            if ((checkType && (xsiType != null))) {
                if ((((object)(xsiType.Name) != (object)(this.id52_QualaliaMessage)) 
                            || ((object)(xsiType.Namespace) != (object)(this.id2_Item)))) {
                    throw this.CreateUnknownTypeException(xsiType);
                }
            }
            if (isNull) {
                return null;
            }
            Galrotro.Data.QualaliaMessage o = new Galrotro.Data.QualaliaMessage();
            // Flags are shared across attributes and elements in an interleaved layout: 1 and 3
            // guard the Show and Icon attributes, 0 and 2 guard the Caption and Text elements.
            bool[] paramsRead = new bool[4];
            while (this.Reader.MoveToNextAttribute()) {
                if (!paramsRead[1] 
                            && ((object)(this.Reader.LocalName) == (object)(this.id53_Show) 
                            && (object)(this.Reader.NamespaceURI) == (object)(this.id2_Item))) {
                    o.Show = System.Xml.XmlConvert.ToBoolean(this.Reader.Value);
                    paramsRead[1] = true;
                }
                else if ((!paramsRead[3] 
                            && ((object)(this.Reader.LocalName) == (object)(this.id54_Icon) 
                            && (object)(this.Reader.NamespaceURI) == (object)(this.id2_Item)))) {
                    // Converted by Read36_MessageBoxIcon, which accepts both the primary names and
                    // their aliases.
                    o.Icon = this.Read36_MessageBoxIcon(this.Reader.Value);
                    paramsRead[3] = true;
                }
                else if (!this.IsXmlnsAttribute(this.Reader.Name)) {
                    this.UnknownNode(((object)(o)), ":Show, :Icon");
                }
            }
            this.Reader.MoveToElement();
            if (this.Reader.IsEmptyElement) {
                this.Reader.Skip();
                return o;
            }
            this.Reader.ReadStartElement();
            this.Reader.MoveToContent();
            int whileIterations21 = 0;
            int readerCount21 = this.ReaderCount;
            for (
            ; ((this.Reader.NodeType != System.Xml.XmlNodeType.EndElement) 
                        && (this.Reader.NodeType != System.Xml.XmlNodeType.None)); 
            ) {
                if ((this.Reader.NodeType == System.Xml.XmlNodeType.Element)) {
                    if ((!paramsRead[0] 
                                && ((object)(this.Reader.LocalName) == (object)(this.id55_Caption) 
                                && (object)(this.Reader.NamespaceURI) == (object)(this.id2_Item)))) {
                        // Plain text content; an empty Caption element gives an empty string, and
                        // a missing one leaves the property at whatever the constructor set.
                        o.Caption = this.Reader.ReadElementString();
                        paramsRead[0] = true;
                    }
                    else if ((!paramsRead[2] 
                                && ((object)(this.Reader.LocalName) == (object)(this.id56_Text) 
                                && (object)(this.Reader.NamespaceURI) == (object)(this.id2_Item)))) {
                        o.Text = this.Reader.ReadElementString();
                        paramsRead[2] = true;
                    }
                    else {
                        this.UnknownNode(((object)(o)), ":Caption, :Text");
                    }
                }
                else {
                    this.UnknownNode(((object)(o)), ":Caption, :Text");
                }
                this.Reader.MoveToContent();
                this.CheckReaderCount(ref whileIterations21, ref readerCount21);
            }
            this.ReadEndElement();
            return o;
        }
        
        /// <summary>
        /// Maps icon names onto System.Windows.Forms.MessageBoxIcon. The match is case-sensitive,
        /// so "hand" is rejected while "Hand" is accepted.
        /// </summary>
        private System.Windows.Forms.MessageBoxIcon Read36_MessageBoxIcon(string s) {
            switch (s) {
                case "None":
                    return System.Windows.Forms.MessageBoxIcon.None;
                case "Hand":
                    return System.Windows.Forms.MessageBoxIcon.Hand;
                case "Question":
                    return System.Windows.Forms.MessageBoxIcon.Question;
                case "Exclamation":
                    return System.Windows.Forms.MessageBoxIcon.Exclamation;
                case "Asterisk":
                    return System.Windows.Forms.MessageBoxIcon.Asterisk;
                // Stop, Error and Hand share one value in the MessageBoxIcon enum, so returning
                // Hand here gives the same result as returning Stop. Likewise Warning matches
                // Exclamation and Information matches Asterisk.
                case "Stop":
                    return System.Windows.Forms.MessageBoxIcon.Hand;
                case "Error":
                    return System.Windows.Forms.MessageBoxIcon.Hand;
                case "Warning":
                    return System.Windows.Forms.MessageBoxIcon.Exclamation;
                case "Information":
                    return System.Windows.Forms.MessageBoxIcon.Asterisk;
            }
            // Any other text, including an empty string, throws a constant exception naming the
            // MessageBoxIcon type.
            throw this.CreateUnknownConstantException(s, typeof(System.Windows.Forms.MessageBoxIcon));
        }
        
        /// <summary>
        /// Builds a QualaliaPlugin. Name, StartMode, UI, ActivateIn and EventID come from
        /// attributes, and Path and Param come from text-only child elements.
        /// </summary>
        private Galrotro.Data.QualaliaPlugin Read35_QualaliaPlugin(bool isNullable, bool checkType) {
            System.Xml.XmlQualifiedName xsiType = checkType ? this.GetXsiType() : null;
            bool isNull = false;
            if (isNullable) {
                isNull = this.ReadNull();
            }
            if ((checkType && (xsiType != null))) {
                if ((((object)(xsiType.Name) != (object)(this.id57_QualaliaPlugin)) 
                            || ((object)(xsiType.Namespace) != (object)(this.id2_Item)))) {
                    throw this.CreateUnknownTypeException(xsiType);
                }
            }
            if (isNull) {
                return null;
            }
            Galrotro.Data.QualaliaPlugin o = new Galrotro.Data.QualaliaPlugin();
            // Flag layout: 0 and 3 to 6 belong to attributes, while 1 and 2 belong to the Path and
            // Param elements.
            bool[] paramsRead = new bool[7];
            while (this.Reader.MoveToNextAttribute()) {
                if (!paramsRead[0] 
                            && ((object)(this.Reader.LocalName) == (object)(this.id58_Name) 
                            && (object)(this.Reader.NamespaceURI) == (object)(this.id2_Item))) {
                    o.Name = this.Reader.Value;
                    paramsRead[0] = true;
                }
                else if ((!paramsRead[3] 
                            && ((object)(this.Reader.LocalName) == (object)(this.id59_StartMode) 
                            && (object)(this.Reader.NamespaceURI) == (object)(this.id2_Item)))) {
                    o.StartMode = this.Read33_StartPlugin(this.Reader.Value);
                    paramsRead[3] = true;
                }
                else if ((!paramsRead[4] 
                            && ((object)(this.Reader.LocalName) == (object)(this.id60_UI) 
                            && (object)(this.Reader.NamespaceURI) == (object)(this.id2_Item)))) {
                    // The XML attribute is named UI but fills the HasUI property.
                    o.HasUI = System.Xml.XmlConvert.ToBoolean(this.Reader.Value);
                    paramsRead[4] = true;
                }
                else if ((!paramsRead[5] 
                            && ((object)(this.Reader.LocalName) == (object)(this.id61_ActivateIn) 
                            && (object)(this.Reader.NamespaceURI) == (object)(this.id2_Item)))) {
                    // Read34_Host does not throw, so an unrecognised ActivateIn value quietly
                    // becomes Never instead of failing the read.
                    o.ActivateIn = this.Read34_Host(this.Reader.Value);
                    paramsRead[5] = true;
                }
                else if ((!paramsRead[6] 
                            && ((object)(this.Reader.LocalName) == (object)(this.id45_EventID) 
                            && (object)(this.Reader.NamespaceURI) == (object)(this.id2_Item)))) {
                    o.EventID = this.Reader.Value;
                    paramsRead[6] = true;
                }
                else if (!this.IsXmlnsAttribute(this.Reader.Name)) {
                    this.UnknownNode(((object)(o)), ":Name, :StartMode, :UI, :ActivateIn, :EventID");
                }
            }
            this.Reader.MoveToElement();
            if (this.Reader.IsEmptyElement) {
                this.Reader.Skip();
                return o;
            }
            this.Reader.ReadStartElement();
            this.Reader.MoveToContent();
            int whileIterations22 = 0;
            int readerCount22 = this.ReaderCount;
            for (
            ; ((this.Reader.NodeType != System.Xml.XmlNodeType.EndElement) 
                        && (this.Reader.NodeType != System.Xml.XmlNodeType.None)); 
            ) {
                if ((this.Reader.NodeType == System.Xml.XmlNodeType.Element)) {
                    if ((!paramsRead[1] 
                                && ((object)(this.Reader.LocalName) == (object)(this.id62_Path) 
                                && (object)(this.Reader.NamespaceURI) == (object)(this.id2_Item)))) {
                        // Text-only element; ReadElementString leaves the reader after the Path
                        // end tag.
                        o.Path = this.Reader.ReadElementString();
                        paramsRead[1] = true;
                    }
                    else if ((!paramsRead[2] 
                                && ((object)(this.Reader.LocalName) == (object)(this.id63_Param) 
                                && (object)(this.Reader.NamespaceURI) == (object)(this.id2_Item)))) {
                        o.Param = this.Reader.ReadElementString();
                        paramsRead[2] = true;
                    }
                    else {
                        this.UnknownNode(((object)(o)), ":Path, :Param");
                    }
                }
                else {
                    this.UnknownNode(((object)(o)), ":Path, :Param");
                }
                this.Reader.MoveToContent();
                this.CheckReaderCount(ref whileIterations22, ref readerCount22);
            }
            this.ReadEndElement();
            return o;
        }
        
        /// <summary>
        /// Maps host names onto Galrotro.Base.Contracts.Host with case-sensitive matching. Unlike
        /// the other enum readers here, it never throws.
        /// </summary>
        private Galrotro.Base.Contracts.Host Read34_Host(string s) {
            switch (s) {
                case "Never":
                    return Galrotro.Base.Contracts.Host.Never;
                case "MobileConnect":
                    return Galrotro.Base.Contracts.Host.MobileConnect;
                case "SMS":
                    return Galrotro.Base.Contracts.Host.SMS;
                case "Both":
                    return Galrotro.Base.Contracts.Host.Both;
            }
            // Fallback for every unmatched value, including an empty string, null or a different
            // casing such as "sms": all of these give Never.
            return Galrotro.Base.Contracts.Host.Never;
        }
        
        /// <summary>
        /// Maps the StartMode attribute text onto StartPlugin with exact, case-sensitive names, one
        /// case per member name listed.
        /// </summary>
        private Galrotro.Data.StartPlugin Read33_StartPlugin(string s) {
            switch (s) {
                case "Never":
                    return Galrotro.Data.StartPlugin.Never;
                case "OnStart":
                    return Galrotro.Data.StartPlugin.OnStart;
                case "OnExit":
                    return Galrotro.Data.StartPlugin.OnExit;
                case "ShowModalDialog":
                    return Galrotro.Data.StartPlugin.ShowModalDialog;
                case "OnAccountChanged":
                    return Galrotro.Data.StartPlugin.OnAccountChanged;
                case "BeforeConnect":
                    return Galrotro.Data.StartPlugin.BeforeConnect;
                case "OnConnected":
                    return Galrotro.Data.StartPlugin.OnConnected;
                case "BeforeDisconnect":
                    return Galrotro.Data.StartPlugin.BeforeDisconnect;
                case "OnDisconnected":
                    return Galrotro.Data.StartPlugin.OnDisconnected;
                case "OnMisaliaError":
                    return Galrotro.Data.StartPlugin.OnMisaliaError;
                case "OnOpcoChanged":
                    return Galrotro.Data.StartPlugin.OnOpcoChanged;
                case "OnNetworkAttach":
                    return Galrotro.Data.StartPlugin.OnNetworkAttach;
                case "OnCurrentDevice":
                    return Galrotro.Data.StartPlugin.OnCurrentDevice;
                case "OnDeviceDetected":
                    return Galrotro.Data.StartPlugin.OnDeviceDetected;
                case "OnLacChanged":
                    return Galrotro.Data.StartPlugin.OnLacChanged;
                case "OnCellChanged":
                    return Galrotro.Data.StartPlugin.OnCellChanged;
                case "OnAbcSwitchingMode":
                    return Galrotro.Data.StartPlugin.OnAbcSwitchingMode;
                case "OnRegistryChanged":
                    return Galrotro.Data.StartPlugin.OnRegistryChanged;
            }
            // Unknown names, such as "onstart" in the wrong case, throw a constant exception
            // naming the StartPlugin type and stop the whole deserialization.
            throw this.CreateUnknownConstantException(s, typeof(Galrotro.Data.StartPlugin));
        }
        
        /// <summary>
        /// Converts the Action attribute used by both InUssdDef and InSMSDef; the eight accepted
        /// names are matched exactly.
        /// </summary>
        private Galrotro.Data.MessagePostAction Read32_MessagePostAction(string s) {
            switch (s) {
                case "MessageBox":
                    return Galrotro.Data.MessagePostAction.MessageBox;
                case "Browser":
                    return Galrotro.Data.MessagePostAction.Browser;
                case "Plugin":
                    return Galrotro.Data.MessagePostAction.Plugin;
                case "HomeZone":
                    return Galrotro.Data.MessagePostAction.HomeZone;
                case "MSISDN":
                    return Galrotro.Data.MessagePostAction.MSISDN;
                case "Voucher":
                    return Galrotro.Data.MessagePostAction.Voucher;
                case "Balance":
                    return Galrotro.Data.MessagePostAction.Balance;
                case "Ignore":
                    return Galrotro.Data.MessagePostAction.Ignore;
            }
            // Anything else throws, so a misspelt Action fails the enclosing read.
            throw this.CreateUnknownConstantException(s, typeof(Galrotro.Data.MessagePostAction));
        }
        
        /// <summary>
        /// Builds a SpecialSMSDef holding two lists, fed from any number of Incoming and Outgoing
        /// child elements. The element takes no attributes of its own.
        /// </summary>
        private Galrotro.Data.SpecialSMSDef Read97_SpecialSMSDef(bool isNullable, bool checkType) {
            System.Xml.XmlQualifiedName xsiType = checkType ? this.GetXsiType() : null;
            bool isNull = false;
            if (isNullable) {
                isNull = this.ReadNull();
            }
            if ((checkType && (xsiType != null))) {
                if ((((object)(xsiType.Name) != (object)(this.id64_SpecialSMSDef)) 
                            || ((object)(xsiType.Namespace) != (object)(this.id2_Item)))) {
                    throw this.CreateUnknownTypeException(xsiType);
                }
            }
            if (isNull) {
                return null;
            }
            Galrotro.Data.SpecialSMSDef o = new Galrotro.Data.SpecialSMSDef();
            // The lists are created before any child is read, so the result never has null lists
            // even when the element is empty or has no matching children.
            if ((o.Incoming == null)) {
                o.Incoming = new System.Collections.Generic.List<Galrotro.Data.InSMSDef>();
            }
            // Local aliases to the same list objects; appending through them fills the properties
            // on o directly.
            System.Collections.Generic.List<Galrotro.Data.InSMSDef> a_0 = o.Incoming;
            if ((o.Outgoing == null)) {
                o.Outgoing = new System.Collections.Generic.List<Galrotro.Data.OutSMSDef>();
            }
            System.Collections.Generic.List<Galrotro.Data.OutSMSDef> a_1 = o.Outgoing;
            // No attributes are defined for this element, so every non-xmlns attribute is
            // reported, using the overload without an expected-name list.
            while (this.Reader.MoveToNextAttribute()) {
                if (!this.IsXmlnsAttribute(this.Reader.Name)) {
                    this.UnknownNode(((object)(o)));
                }
            }
            this.Reader.MoveToElement();
            // An empty element returns with both lists present and holding zero items.
            if (this.Reader.IsEmptyElement) {
                this.Reader.Skip();
                return o;
            }
            this.Reader.ReadStartElement();
            this.Reader.MoveToContent();
            int whileIterations23 = 0;
            int readerCount23 = this.ReaderCount;
            for (
            ; ((this.Reader.NodeType != System.Xml.XmlNodeType.EndElement) 
                        && (this.Reader.NodeType != System.Xml.XmlNodeType.None)); 
            ) {
                if ((this.Reader.NodeType == System.Xml.XmlNodeType.Element)) {
                    // There is no once-only flag here, so repeated Incoming elements are all
                    // appended in document order; three Incoming children give a list of three.
                    if (((object)(this.Reader.LocalName) == (object)(this.id35_Incoming) 
                                && (object)(this.Reader.NamespaceURI) == (object)(this.id2_Item))) {
                        if ((a_0 == null)) {
                            this.Reader.Skip();
                        }
                        else
                            a_0.Add(this.Read43_InSMSDef(false, true));
                    }
                    else if (((object)(this.Reader.LocalName) == (object)(this.id36_Outgoing) 
                                && (object)(this.Reader.NamespaceURI) == (object)(this.id2_Item))) {
                        if ((a_1 == null)) {
                            this.Reader.Skip();
                        }
                        else
                            a_1.Add(this.Read40_OutSMSDef(false, true));
                    }
                    else {
                        this.UnknownNode(((object)(o)), ":Incoming, :Outgoing");
                    }
                }
                else {
                    this.UnknownNode(((object)(o)), ":Incoming, :Outgoing");
                }
                this.Reader.MoveToContent();
                this.CheckReaderCount(ref whileIterations23, ref readerCount23);
            }
            this.ReadEndElement();
            return o;
        }
        
        /// <summary>
        /// Builds an OutSMSDef entirely from attributes: Enabled, SendWhen, Number, OutBox,
        /// ReportError and Msg. Any child content is reported as unknown.
        /// </summary>
        private Galrotro.Data.OutSMSDef Read40_OutSMSDef(bool isNullable, bool checkType) {
            System.Xml.XmlQualifiedName xsiType = checkType ? this.GetXsiType() : null;
            bool isNull = false;
            if (isNullable) {
                isNull = this.ReadNull();
            }
            if ((checkType && (xsiType != null))) {
                if ((((object)(xsiType.Name) != (object)(this.id65_OutSMSDef)) 
                            || ((object)(xsiType.Namespace) != (object)(this.id2_Item)))) {
                    throw this.CreateUnknownTypeException(xsiType);
                }
            }
            if (isNull) {
                return null;
            }
            Galrotro.Data.OutSMSDef o = new Galrotro.Data.OutSMSDef();
            bool[] paramsRead = new bool[6];
            while (this.Reader.MoveToNextAttribute()) {
                if (!paramsRead[0] 
                            && ((object)(this.Reader.LocalName) == (object)(this.id31_Enabled) 
                            && (object)(this.Reader.NamespaceURI) == (object)(this.id2_Item))) {
                    o.Enabled = System.Xml.XmlConvert.ToBoolean(this.Reader.Value);
                    paramsRead[0] = true;
                }
                else if ((!paramsRead[1] 
                            && ((object)(this.Reader.LocalName) == (object)(this.id38_SendWhen) 
                            && (object)(this.Reader.NamespaceURI) == (object)(this.id2_Item)))) {
                    // SendWhen text is converted by Read30_Hotspot.
                    o.SendWhen = this.Read30_Hotspot(this.Reader.Value);
                    paramsRead[1] = true;
                }
                else if ((!paramsRead[2] 
                            && ((object)(this.Reader.LocalName) == (object)(this.id39_Number) 
                            && (object)(this.Reader.NamespaceURI) == (object)(this.id2_Item)))) {
                    o.Number = this.Reader.Value;
                    paramsRead[2] = true;
                }
                else if ((!paramsRead[3] 
                            && ((object)(this.Reader.LocalName) == (object)(this.id66_OutBox) 
                            && (object)(this.Reader.NamespaceURI) == (object)(this.id2_Item)))) {
                    // Boolean attribute with the same XmlConvert rules as Enabled; "1" reads as
                    // true.
                    o.OutBox = System.Xml.XmlConvert.ToBoolean(this.Reader.Value);
                    paramsRead[3] = true;
                }
                else if ((!paramsRead[4] 
                            && ((object)(this.Reader.LocalName) == (object)(this.id40_ReportError) 
                            && (object)(this.Reader.NamespaceURI) == (object)(this.id2_Item)))) {
                    o.ReportError = System.Xml.XmlConvert.ToBoolean(this.Reader.Value);
                    paramsRead[4] = true;
                }
                else if ((!paramsRead[5] 
                            && ((object)(this.Reader.LocalName) == (object)(this.id41_Msg) 
                            && (object)(this.Reader.NamespaceURI) == (object)(this.id2_Item)))) {
                    // Msg is taken verbatim from the attribute, with the reader's usual
                    // attribute-value normalization and no trimming here.
                    o.Msg = this.Reader.Value;
                    paramsRead[5] = true;
                }
                else if (!this.IsXmlnsAttribute(this.Reader.Name)) {
                    this.UnknownNode(((object)(o)), ":Enabled, :SendWhen, :Number, :OutBox, :ReportError, :Msg");
                }
            }
            this.Reader.MoveToElement();
            if (this.Reader.IsEmptyElement) {
                this.Reader.Skip();
                return o;
            }
            this.Reader.ReadStartElement();
            this.Reader.MoveToContent();
            int whileIterations24 = 0;
            int readerCount24 = this.ReaderCount;
            for (
            ; ((this.Reader.NodeType != System.Xml.XmlNodeType.EndElement) 
                        && (this.Reader.NodeType != System.Xml.XmlNodeType.None)); 
            ) {
                if ((this.Reader.NodeType == System.Xml.XmlNodeType.Element)) {
                    this.UnknownNode(((object)(o)), "");
                }
                else {
                    this.UnknownNode(((object)(o)), "");
                }
                this.Reader.MoveToContent();
                this.CheckReaderCount(ref whileIterations24, ref readerCount24);
            }
            this.ReadEndElement();
            return o;
        }
        
        /// <summary>
        /// Builds an InSMSDef. Nine attributes set flags and scalar values, and the same four child
        /// elements as InUssdDef supply the plugin, message box, result text and URL.
        /// </summary>
        private Galrotro.Data.InSMSDef Read43_InSMSDef(bool isNullable, bool checkType) {
            System.Xml.XmlQualifiedName xsiType = checkType ? this.GetXsiType() : null;
            bool isNull = false;
            if (isNullable) {
                isNull = this.ReadNull();
            }
            if ((checkType && (xsiType != null))) {
                if ((((object)(xsiType.Name) != (object)(this.id67_InSMSDef)) 
                            || ((object)(xsiType.Namespace) != (object)(this.id2_Item)))) {
                    throw this.CreateUnknownTypeException(xsiType);
                }
            }
            if (isNull) {
                return null;
            }
            Galrotro.Data.InSMSDef o = new Galrotro.Data.InSMSDef();
            // Thirteen flags: indices 0 to 8 for attributes, 9 to 12 for the Plugin, MsgBox,
            // Result and Url elements.
            bool[] paramsRead = new bool[13];
            while (this.Reader.MoveToNextAttribute()) {
                if (!paramsRead[0] 
                            && ((object)(this.Reader.LocalName) == (object)(this.id31_Enabled) 
                            && (object)(this.Reader.NamespaceURI) == (object)(this.id2_Item))) {
                    o.Enabled = System.Xml.XmlConvert.ToBoolean(this.Reader.Value);
                    paramsRead[0] = true;
                }
                else if ((!paramsRead[1] 
                            && ((object)(this.Reader.LocalName) == (object)(this.id39_Number) 
                            && (object)(this.Reader.NamespaceURI) == (object)(this.id2_Item)))) {
                    o.Number = this.Reader.Value;
                    paramsRead[1] = true;
                }
                else if ((!paramsRead[2] 
                            && ((object)(this.Reader.LocalName) == (object)(this.id68_InBox) 
                            && (object)(this.Reader.NamespaceURI) == (object)(this.id2_Item)))) {
                    o.InBox = System.Xml.XmlConvert.ToBoolean(this.Reader.Value);
                    paramsRead[2] = true;
                }
                else if ((!paramsRead[3] 
                            && ((object)(this.Reader.LocalName) == (object)(this.id40_ReportError) 
                            && (object)(this.Reader.NamespaceURI) == (object)(this.id2_Item)))) {
                    o.ReportError = System.Xml.XmlConvert.ToBoolean(this.Reader.Value);
                    paramsRead[3] = true;
                }
                else if ((!paramsRead[4] 
                            && ((object)(this.Reader.LocalName) == (object)(this.id69_Notification) 
                            && (object)(this.Reader.NamespaceURI) == (object)(this.id2_Item)))) {
                    // Converted by Read41_SmsNotification, which accepts only No, Yes and Info.
                    o.Notification = this.Read41_SmsNotification(this.Reader.Value);
                    paramsRead[4] = true;
                }
                else if ((!paramsRead[5] 
                            && ((object)(this.Reader.LocalName) == (object)(this.id43_OKPattern) 
                            && (object)(this.Reader.NamespaceURI) == (object)(this.id2_Item)))) {
                    o.OKPattern = this.Reader.Value;
                    paramsRead[5] = true;
                }
                else if ((!paramsRead[6] 
                            && ((object)(this.Reader.LocalName) == (object)(this.id44_Action) 
                            && (object)(this.Reader.NamespaceURI) == (object)(this.id2_Item)))) {
                    o.Action = this.Read32_MessagePostAction(this.Reader.Value);
                    paramsRead[6] = true;
                }
                else if ((!paramsRead[7] 
                            && ((object)(this.Reader.LocalName) == (object)(this.id70_Class) 
                            && (object)(this.Reader.NamespaceURI) == (object)(this.id2_Item)))) {
                    // Converted by Read42_MessageClass, which throws on any name outside its four
                    // cases.
                    o.Class = this.Read42_MessageClass(this.Reader.Value);
                    paramsRead[7] = true;
                }
                else if ((!paramsRead[8] 
                            && ((object)(this.Reader.LocalName) == (object)(this.id45_EventID) 
                            && (object)(this.Reader.NamespaceURI) == (object)(this.id2_Item)))) {
                    o.EventID = this.Reader.Value;
                    paramsRead[8] = true;
                }
                else if (!this.IsXmlnsAttribute(this.Reader.Name)) {
                    // The expected-name list is split across two string literals joined with +,
                    // which only wraps the line and yields one string.
                    this.UnknownNode(((object)(o)), ":Enabled, :Number, :InBox, :ReportError, :Notification, :OKPattern, :Action, :" +
                            "Class, :EventID");
                }
            }
            this.Reader.MoveToElement();
            if (this.Reader.IsEmptyElement) {
                this.Reader.Skip();
                return o;
            }
            this.Reader.ReadStartElement();
            this.Reader.MoveToContent();
            int whileIterations25 = 0;
            int readerCount25 = this.ReaderCount;
            for (
            ; ((this.Reader.NodeType != System.Xml.XmlNodeType.EndElement) 
                        && (this.Reader.NodeType != System.Xml.XmlNodeType.None)); 
            ) {
                // Child handling matches Read39_InUssdDef exactly, including the once-only rule
                // for each child.
                if ((this.Reader.NodeType == System.Xml.XmlNodeType.Element)) {
                    if ((!paramsRead[9] 
                                && ((object)(this.Reader.LocalName) == (object)(this.id46_Plugin) 
                                && (object)(this.Reader.NamespaceURI) == (object)(this.id2_Item)))) {
                        o.Plugin = this.Read35_QualaliaPlugin(false, true);
                        paramsRead[9] = true;
                    }
                    else if ((!paramsRead[10] 
                                && ((object)(this.Reader.LocalName) == (object)(this.id47_MsgBox) 
                                && (object)(this.Reader.NamespaceURI) == (object)(this.id2_Item)))) {
                        o.MsgBox = this.Read37_QualaliaMessage(false, true);
                        paramsRead[10] = true;
                    }
                    else if ((!paramsRead[11] 
                                && ((object)(this.Reader.LocalName) == (object)(this.id48_Result) 
                                && (object)(this.Reader.NamespaceURI) == (object)(this.id2_Item)))) {
                        o.Result = this.Reader.ReadElementString();
                        paramsRead[11] = true;
                    }
                    else if ((!paramsRead[12] 
                                && ((object)(this.Reader.LocalName) == (object)(this.id49_Url) 
                                && (object)(this.Reader.NamespaceURI) == (object)(this.id2_Item)))) {
                        o.Url = this.Read38_UrlDef(false, true);
                        paramsRead[12] = true;
                    }
                    else {
                        this.UnknownNode(((object)(o)), ":Plugin, :MsgBox, :Result, :Url");
                    }
                }
                else {
                    this.UnknownNode(((object)(o)), ":Plugin, :MsgBox, :Result, :Url");
                }
                this.Reader.MoveToContent();
                this.CheckReaderCount(ref whileIterations25, ref readerCount25);
            }
            this.ReadEndElement();
            return o;
        }
        
        /// <summary>
        /// Maps the Class attribute onto MessageClass with exact names; unrecognised text throws.
        /// </summary>
        private Galrotro.Data.MessageClass Read42_MessageClass(string s) {
            switch (s) {
                case "Default":
                    return Galrotro.Data.MessageClass.Default;
                case "PhoneScreen":
                    return Galrotro.Data.MessageClass.PhoneScreen;
                case "PhoneMemory":
                    return Galrotro.Data.MessageClass.PhoneMemory;
                case "SimMemory":
                    return Galrotro.Data.MessageClass.SimMemory;
            }
            throw this.CreateUnknownConstantException(s, typeof(Galrotro.Data.MessageClass));
        }
        
        /// <summary>
        /// Maps the Notification attribute; for example "Info" gives SmsNotification.Info, while
        /// "info" throws.
        /// </summary>
        private Galrotro.Data.SmsNotification Read41_SmsNotification(string s) {
            switch (s) {
                case "No":
                    return Galrotro.Data.SmsNotification.No;
                case "Yes":
                    return Galrotro.Data.SmsNotification.Yes;
                case "Info":
                    return Galrotro.Data.SmsNotification.Info;
            }
            throw this.CreateUnknownConstantException(s, typeof(Galrotro.Data.SmsNotification));
        }
        
        /// <summary>
        /// Builds an OwnNumberDef. Enabled, Timeout and Type come from attributes. Up to five child
        /// elements each hold a nested definition that is read by the matching reader in this class
        /// or by Read31 and Read47.
        /// </summary>
        private Galrotro.Data.OwnNumberDef Read96_OwnNumberDef(bool isNullable, bool checkType) {
            System.Xml.XmlQualifiedName xsiType = checkType ? this.GetXsiType() : null;
            bool isNull = false;
            if (isNullable) {
                isNull = this.ReadNull();
            }
            if ((checkType && (xsiType != null))) {
                if ((((object)(xsiType.Name) != (object)(this.id71_OwnNumberDef)) 
                            || ((object)(xsiType.Namespace) != (object)(this.id2_Item)))) {
                    throw this.CreateUnknownTypeException(xsiType);
                }
            }
            if (isNull) {
                return null;
            }
            Galrotro.Data.OwnNumberDef o = new Galrotro.Data.OwnNumberDef();
            // Flags 0 to 2 cover the attributes, and 3 to 7 cover the OutUssd, InUssd, InSMS,
            // OutSMS and WSCall elements.
            bool[] paramsRead = new bool[8];
            while (this.Reader.MoveToNextAttribute()) {
                if (!paramsRead[0] 
                            && ((object)(this.Reader.LocalName) == (object)(this.id31_Enabled) 
                            && (object)(this.Reader.NamespaceURI) == (object)(this.id2_Item))) {
                    o.Enabled = System.Xml.XmlConvert.ToBoolean(this.Reader.Value);
                    paramsRead[0] = true;
                }
                else if ((!paramsRead[1] 
                            && ((object)(this.Reader.LocalName) == (object)(this.id72_Timeout) 
                            && (object)(this.Reader.NamespaceURI) == (object)(this.id2_Item)))) {
                    // XmlConvert.ToInt32 parses the text invariantly, so "30" gives 30. Text that
                    // is not an integer, or that does not fit in 32 bits, throws.
                    o.Timeout = System.Xml.XmlConvert.ToInt32(this.Reader.Value);
                    paramsRead[1] = true;
                }
                else if ((!paramsRead[2] 
                            && ((object)(this.Reader.LocalName) == (object)(this.id73_Type) 
                            && (object)(this.Reader.NamespaceURI) == (object)(this.id2_Item)))) {
                    // Type text is converted by Read29_ChannelType.
                    o.Type = this.Read29_ChannelType(this.Reader.Value);
                    paramsRead[2] = true;
                }
                else if (!this.IsXmlnsAttribute(this.Reader.Name)) {
                    this.UnknownNode(((object)(o)), ":Enabled, :Timeout, :Type");
                }
            }
            this.Reader.MoveToElement();
            if (this.Reader.IsEmptyElement) {
                this.Reader.Skip();
                return o;
            }
            this.Reader.ReadStartElement();
            this.Reader.MoveToContent();
            int whileIterations26 = 0;
            int readerCount26 = this.ReaderCount;
            for (
            ; ((this.Reader.NodeType != System.Xml.XmlNodeType.EndElement) 
                        && (this.Reader.NodeType != System.Xml.XmlNodeType.None)); 
            ) {
                if ((this.Reader.NodeType == System.Xml.XmlNodeType.Element)) {
                    if ((!paramsRead[3] 
                                && ((object)(this.Reader.LocalName) == (object)(this.id74_OutUssd) 
                                && (object)(this.Reader.NamespaceURI) == (object)(this.id2_Item)))) {
                        // Each nested definition is read in full and the reader ends up after its
                        // end tag before the loop continues.
                        o.OutUssd = this.Read31_OutUssdDef(false, true);
                        paramsRead[3] = true;
                    }
                    else if ((!paramsRead[4] 
                                && ((object)(this.Reader.LocalName) == (object)(this.id75_InUssd) 
                                && (object)(this.Reader.NamespaceURI) == (object)(this.id2_Item)))) {
                        // Uses the same InUssdDef reader that handles stand-alone InUssd elements,
                        // so the same attribute and child rules apply.
                        o.InUssd = this.Read39_InUssdDef(false, true);
                        paramsRead[4] = true;
                    }
                    else if ((!paramsRead[5] 
                                && ((object)(this.Reader.LocalName) == (object)(this.id76_InSMS) 
                                && (object)(this.Reader.NamespaceURI) == (object)(this.id2_Item)))) {
                        // Only one InSMS child is kept; a second one is reported as unknown
                        // because flag 5 is already set.
                        o.InSMS = this.Read43_InSMSDef(false, true);
                        paramsRead[5] = true;
                    }
                    else if ((!paramsRead[6] 
                                && ((object)(this.Reader.LocalName) == (object)(this.id77_OutSMS) 
                                && (object)(this.Reader.NamespaceURI) == (object)(this.id2_Item)))) {
                        o.OutSMS = this.Read40_OutSMSDef(false, true);
                        paramsRead[6] = true;
                    }
                    else if ((!paramsRead[7] 
                                && ((object)(this.Reader.LocalName) == (object)(this.id78_WSCall) 
                                && (object)(this.Reader.NamespaceURI) == (object)(this.id2_Item)))) {
                        // The element name is WSCall while the property is WsCall; the match runs
                        // on the id78 name, not on the property name.
                        o.WsCall = this.Read47_WsCallDef(false, true);
                        paramsRead[7] = true;
                    }
                    else {
                        // Unknown or repeated children end up here and the loop moves on to the
                        // next sibling.
                        this.UnknownNode(((object)(o)), ":OutUssd, :InUssd, :InSMS, :OutSMS, :WSCall");
                    }
                }
                else {
                    this.UnknownNode(((object)(o)), ":OutUssd, :InUssd, :InSMS, :OutSMS, :WSCall");
                }
                this.Reader.MoveToContent();
                this.CheckReaderCount(ref whileIterations26, ref readerCount26);
            }
            // Consumes the OwnNumberDef end tag, leaving the reader positioned for the caller's
            // next sibling.
            this.ReadEndElement();
            return o;
        }
    }
}
