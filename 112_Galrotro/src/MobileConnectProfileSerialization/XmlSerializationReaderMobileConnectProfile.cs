/*
 * Turns XML elements of a mobile-connection profile into objects: conflicting-app settings with
 * their conflict lists, usage records and limits, and generic key/value property lists. Each
 * ReadNN method starts on an element's start tag. It checks any xsi:type against the expected
 * name, fills a new object from the attributes, then walks the child elements and hands each to
 * the ReadNN method for its type. So ConflictingApps leads to ConflictsDef and DetectedConflicts,
 * and Usage leads to UsageMobile, UsageCommon, UsageLimit and GenericProperties. String-to-enum
 * methods map attribute text to enum members. All methods share the base reader state (Reader, the
 * idNN name fields and the reader counter), and each element-reading method leaves the reader just
 * past the element it consumed.
 */
namespace Galrotro.MobileConnectProfileSerialization {
    public partial class XmlSerializationReaderMobileConnectProfile : System.Xml.Serialization.XmlSerializationReader {

        /// <summary>
        /// Reads a ConflictingApps element. The Handling attribute becomes the Handling enum via
        /// Read69_Manage, an Apps child is read as ConflictsDef, and a Conflicts child is read as
        /// DetectedConflicts. Each of the three is taken once; a second copy falls through to
        /// UnknownNode. Returns null only when isNullable is true and the element is marked nil.
        /// </summary>
        private global::Galrotro.Data.MobileConnectProfile.ConflictingApps Read76_ConflictingApps(bool isNullable, bool checkType) {
            System.Xml.XmlQualifiedName xsiType = checkType ? this.GetXsiType() : null;
            bool isNull = false;
            if (isNullable) {
                isNull = this.ReadNull();
            }
            // The type check runs before the nil result is returned, so a nil element whose
            // xsi:type names anything other than ConflictingApps in the id2_Item namespace still
            // throws. Names are compared by reference, not by content, so this relies on the idNN
            // fields and the reader's names being the same string instances.
            if (checkType && !((object)xsiType == (object)null)) {
                if (((object)xsiType.Name != (object)this.id43_ConflictingApps) || ((object)xsiType.Namespace != (object)this.id2_Item)) {
                    throw this.CreateUnknownTypeException(xsiType);
                }
            }
            // A null result is possible only when the caller passed isNullable true and ReadNull
            // found the element marked nil; with isNullable false this branch is never taken.
            if (isNull) {
                return null;
            }
            // The object is created before any attribute is read, so members absent from the XML
            // keep whatever values the ConflictingApps constructor set.
            global::Galrotro.Data.MobileConnectProfile.ConflictingApps o = new global::Galrotro.Data.MobileConnectProfile.ConflictingApps();
            // paramsRead[i] becomes true the first time member i is read: slot 0 is Handling, 1 is
            // Apps, 2 is Conflicts. A repeated attribute or child with the same name then no
            // longer matches and goes to UnknownNode, so the first occurrence wins.
            bool[] paramsRead = new bool[3];
            // Visits each attribute on the start tag in turn; MoveToNextAttribute returns false
            // after the last one, or at once when the element has none.
            while (this.Reader.MoveToNextAttribute()) {
                if ((!paramsRead[0] && ((object)this.Reader.LocalName == (object)this.id44_Handling)) && ((object)this.Reader.NamespaceURI == (object)this.id2_Item)) {
                    o.Handling = this.Read69_Manage(this.Reader.Value);
                    paramsRead[0] = true;
                }
                else {
                    // Namespace declarations (xmlns and xmlns:prefix) can sit on any element and
                    // are not reported; every other unrecognised attribute goes to UnknownNode
                    // together with the list of accepted names.
                    if (!this.IsXmlnsAttribute(this.Reader.Name)) {
                        this.UnknownNode(((object)(o)), ":Handling");
                    }
                }
            }
            // The attribute loop leaves the reader on an attribute node. Moving back to the
            // element is required before IsEmptyElement and ReadStartElement, which act on the
            // element itself.
            this.Reader.MoveToElement();
            // A self-closing element such as <ConflictingApps Handling="Auto"/> has no end tag, so
            // Skip steps past it and the object is returned with only its attribute values set.
            // ReadEndElement would look for a closing tag that does not exist.
            if (this.Reader.IsEmptyElement) {
                this.Reader.Skip();
                return o;
            }
            // ReadStartElement consumes the start tag. MoveToContent then skips whitespace,
            // comments and processing instructions, so the loop below sees an element, text or the
            // closing tag.
            this.Reader.ReadStartElement();
            this.Reader.MoveToContent();
            // whileIterations8 and readerCount8 feed CheckReaderCount, which compares against the
            // base ReaderCount to detect a loop that has stopped advancing the reader and raise an
            // error instead of spinning forever.
            int whileIterations8 = 0;
            int readerCount8 = this.ReaderCount;
            // The loop ends at this element's closing tag or when input runs out (NodeType None).
            // Apps and Conflicts may come in either order.
            while (((this.Reader.NodeType != System.Xml.XmlNodeType.EndElement) && (this.Reader.NodeType != System.Xml.XmlNodeType.None))) {
                if ((this.Reader.NodeType == System.Xml.XmlNodeType.Element)) {
                    if ((!paramsRead[1] && ((object)this.Reader.LocalName == (object)this.id45_Apps)) && ((object)this.Reader.NamespaceURI == (object)this.id2_Item)) {
                        // isNullable false means an xsi:nil on the child is not honoured;
                        // checkType true still validates the child's xsi:type.
                        o.Apps = this.Read73_ConflictsDef(false, true);
                        paramsRead[1] = true;
                    }
                    else {
                        if ((!paramsRead[2] && ((object)this.Reader.LocalName == (object)this.id46_Conflicts)) && ((object)this.Reader.NamespaceURI == (object)this.id2_Item)) {
                            o.Conflicts = this.Read75_DetectedConflicts(false, true);
                            paramsRead[2] = true;
                        }
                        else {
                            // Known names also land here once their flag is set, so a second Apps
                            // child is reported and discarded instead of replacing the first.
                            this.UnknownNode(((object)(o)), ":Apps, :Conflicts");
                        }
                    }
                }
                else {
                    // Text or CDATA directly inside ConflictingApps has no member to go to;
                    // UnknownNode consumes it so the loop keeps moving.
                    this.UnknownNode(((object)(o)), ":Apps, :Conflicts");
                }
                // After each child is consumed, insignificant nodes are skipped again and
                // CheckReaderCount confirms progress before the next pass.
                this.Reader.MoveToContent();
                this.CheckReaderCount(ref whileIterations8, ref readerCount8);
            }
            // Consumes the closing tag, leaving the reader on whatever follows so the caller's
            // loop can continue from there.
            this.ReadEndElement();
            return o;
        }
        
        /// <summary>
        /// Reads a DetectedConflicts element. It has no attributes of its own and holds any number
        /// of Conflict children, each read by Read74_DetectedConflict and appended in document
        /// order. An element with no Conflict children yields an object whose ConflictList is empty
        /// but not null.
        /// </summary>
        private global::Galrotro.Data.MobileConnectProfile.DetectedConflicts Read75_DetectedConflicts(bool isNullable, bool checkType) {
            System.Xml.XmlQualifiedName xsiType = checkType ? this.GetXsiType() : null;
            bool isNull = false;
            if (isNullable) {
                isNull = this.ReadNull();
            }
            if (checkType && !((object)xsiType == (object)null)) {
                if (((object)xsiType.Name != (object)this.id47_DetectedConflicts) || ((object)xsiType.Namespace != (object)this.id2_Item)) {
                    throw this.CreateUnknownTypeException(xsiType);
                }
            }
            if (isNull) {
                return null;
            }
            global::Galrotro.Data.MobileConnectProfile.DetectedConflicts o = new global::Galrotro.Data.MobileConnectProfile.DetectedConflicts();
            // The list is created only when the constructor left it null, so a list the
            // constructor already set up is kept and appended to.
            if ((o.ConflictList == null)) {
                o.ConflictList = new System.Collections.Generic.List<global::Galrotro.Data.MobileConnectProfile.DetectedConflict>();
            }
            // a_1_0 holds the same list instance stored on the object, so additions through it
            // show up in o.ConflictList.
            System.Collections.Generic.List<global::Galrotro.Data.MobileConnectProfile.DetectedConflict> a_1_0 = o.ConflictList;
            // DetectedConflicts takes no attributes: anything other than a namespace declaration
            // is reported through UnknownNode, with no list of expected names.
            while (this.Reader.MoveToNextAttribute()) {
                if (!this.IsXmlnsAttribute(this.Reader.Name)) {
                    this.UnknownNode(((object)(o)));
                }
            }
            this.Reader.MoveToElement();
            if (this.Reader.IsEmptyElement) {
                this.Reader.Skip();
                return o;
            }
            this.Reader.ReadStartElement();
            this.Reader.MoveToContent();
            int whileIterations125 = 0;
            int readerCount125 = this.ReaderCount;
            while (((this.Reader.NodeType != System.Xml.XmlNodeType.EndElement) && (this.Reader.NodeType != System.Xml.XmlNodeType.None))) {
                if ((this.Reader.NodeType == System.Xml.XmlNodeType.Element)) {
                    // Conflict may repeat, so there is no paramsRead flag here; three Conflict
                    // children add three entries. An element with another name, or with this name
                    // in another namespace, goes to UnknownNode.
                    if (((object)this.Reader.LocalName == (object)this.id48_Conflict) && ((object)this.Reader.NamespaceURI == (object)this.id2_Item)) {
                        if ((a_1_0 == null)) {
                            this.Reader.Skip();
                        }
                        else {
                            a_1_0.Add(this.Read74_DetectedConflict(false, true));
                        }
                    }
                    else {
                        this.UnknownNode(((object)(o)), ":Conflict");
                    }
                }
                else {
                    this.UnknownNode(((object)(o)), ":Conflict");
                }
                this.Reader.MoveToContent();
                this.CheckReaderCount(ref whileIterations125, ref readerCount125);
            }
            this.ReadEndElement();
            return o;
        }
        
        /// <summary>
        /// Reads one DetectedConflict, whose data lives only in attributes: Id as a 32-bit integer
        /// and Deactivate as a boolean. Any child content is reported as unknown and discarded, so
        /// &lt;Conflict Id="7" Deactivate="1"&gt;&lt;/Conflict&gt; gives Id 7 and Deactivate true.
        /// </summary>
        private global::Galrotro.Data.MobileConnectProfile.DetectedConflict Read74_DetectedConflict(bool isNullable, bool checkType) {
            System.Xml.XmlQualifiedName xsiType = checkType ? this.GetXsiType() : null;
            bool isNull = false;
            if (isNullable) {
                isNull = this.ReadNull();
            }
            if (checkType && !((object)xsiType == (object)null)) {
                if (((object)xsiType.Name != (object)this.id49_DetectedConflict) || ((object)xsiType.Namespace != (object)this.id2_Item)) {
                    throw this.CreateUnknownTypeException(xsiType);
                }
            }
            if (isNull) {
                return null;
            }
            global::Galrotro.Data.MobileConnectProfile.DetectedConflict o = new global::Galrotro.Data.MobileConnectProfile.DetectedConflict();
            bool[] paramsRead = new bool[2];
            while (this.Reader.MoveToNextAttribute()) {
                if ((!paramsRead[0] && ((object)this.Reader.LocalName == (object)this.id50_Id)) && ((object)this.Reader.NamespaceURI == (object)this.id2_Item)) {
                    // XmlConvert.ToInt32 uses invariant XML number rules. "7" gives 7, but "7.0"
                    // fails with a format error and "2147483648" fails with an overflow error. The
                    // exception propagates out of this reader.
                    o.Id = System.Xml.XmlConvert.ToInt32(this.Reader.Value);
                    paramsRead[0] = true;
                }
                else {
                    if ((!paramsRead[1] && ((object)this.Reader.LocalName == (object)this.id51_Deactivate)) && ((object)this.Reader.NamespaceURI == (object)this.id2_Item)) {
                        // XmlConvert.ToBoolean accepts "true", "false", "1" and "0", with
                        // surrounding whitespace allowed; spellings such as "True" or "yes" throw.
                        o.Deactivate = System.Xml.XmlConvert.ToBoolean(this.Reader.Value);
                        paramsRead[1] = true;
                    }
                    else {
                        if (!this.IsXmlnsAttribute(this.Reader.Name)) {
                            this.UnknownNode(((object)(o)), ":Id, :Deactivate");
                        }
                    }
                }
            }
            this.Reader.MoveToElement();
            // For a self-closing <Conflict Id="7"/> this is the normal exit: the attributes have
            // already filled the object, and Skip moves past the tag.
            if (this.Reader.IsEmptyElement) {
                this.Reader.Skip();
                return o;
            }
            this.Reader.ReadStartElement();
            this.Reader.MoveToContent();
            int whileIterations33 = 0;
            int readerCount33 = this.ReaderCount;
            // DetectedConflict has no element members, so every child node, element or not, goes
            // to UnknownNode with an empty expected-name list. The loop only consumes such content
            // up to the end tag.
            while (((this.Reader.NodeType != System.Xml.XmlNodeType.EndElement) && (this.Reader.NodeType != System.Xml.XmlNodeType.None))) {
                if ((this.Reader.NodeType == System.Xml.XmlNodeType.Element)) {
                    this.UnknownNode(((object)(o)), "");
                }
                else {
                    this.UnknownNode(((object)(o)), "");
                }
                this.Reader.MoveToContent();
                this.CheckReaderCount(ref whileIterations33, ref readerCount33);
            }
            this.ReadEndElement();
            return o;
        }
        
        /// <summary>
        /// Reads a ConflictsDef element. The Mode, Wizard and Type attributes set its settings, and
        /// each Conflict child is read by Read70_ConflictDef and appended to ConflictList in
        /// document order. Mode and Type go through the strict string-to-enum readers, so an
        /// unknown spelling throws rather than falling back to a default.
        /// </summary>
        private global::Galrotro.Data.MobileConnectProfile.ConflictsDef Read73_ConflictsDef(bool isNullable, bool checkType) {
            System.Xml.XmlQualifiedName xsiType = checkType ? this.GetXsiType() : null;
            bool isNull = false;
            if (isNullable) {
                isNull = this.ReadNull();
            }
            if (checkType && !((object)xsiType == (object)null)) {
                if (((object)xsiType.Name != (object)this.id52_ConflictsDef) || ((object)xsiType.Namespace != (object)this.id2_Item)) {
                    throw this.CreateUnknownTypeException(xsiType);
                }
            }
            if (isNull) {
                return null;
            }
            global::Galrotro.Data.MobileConnectProfile.ConflictsDef o = new global::Galrotro.Data.MobileConnectProfile.ConflictsDef();
            if ((o.ConflictList == null)) {
                o.ConflictList = new System.Collections.Generic.List<global::Galrotro.Data.MobileConnectProfile.ConflictDef>();
            }
            System.Collections.Generic.List<global::Galrotro.Data.MobileConnectProfile.ConflictDef> a_1_0 = o.ConflictList;
            // Mode, Wizard and Type are guarded by slots 1, 2 and 3, so each is taken once; the
            // repeating Conflict list has no flag.
            bool[] paramsRead = new bool[4];
            while (this.Reader.MoveToNextAttribute()) {
                if ((!paramsRead[1] && ((object)this.Reader.LocalName == (object)this.id53_Mode)) && ((object)this.Reader.NamespaceURI == (object)this.id2_Item)) {
                    // Read71_ConflictMode maps the raw attribute text. Mode="Individual" gives
                    // ConflictMode.Individual, while Mode="individual" throws because the match is
                    // case-sensitive.
                    o.Mode = this.Read71_ConflictMode(this.Reader.Value);
                    paramsRead[1] = true;
                }
                else {
                    if ((!paramsRead[2] && ((object)this.Reader.LocalName == (object)this.id54_Wizard)) && ((object)this.Reader.NamespaceURI == (object)this.id2_Item)) {
                        o.Wizard = System.Xml.XmlConvert.ToBoolean(this.Reader.Value);
                        paramsRead[2] = true;
                    }
                    else {
                        if ((!paramsRead[3] && ((object)this.Reader.LocalName == (object)this.id55_Type)) && ((object)this.Reader.NamespaceURI == (object)this.id2_Item)) {
                            // This is a plain attribute named Type and is unrelated to the
                            // xsi:type checked above. Type="Both" gives ConflictType.Both.
                            o.Type = this.Read72_ConflictType(this.Reader.Value);
                            paramsRead[3] = true;
                        }
                        else {
                            if (!this.IsXmlnsAttribute(this.Reader.Name)) {
                                this.UnknownNode(((object)(o)), ":Mode, :Wizard, :Type");
                            }
                        }
                    }
                }
            }
            this.Reader.MoveToElement();
            if (this.Reader.IsEmptyElement) {
                this.Reader.Skip();
                return o;
            }
            this.Reader.ReadStartElement();
            this.Reader.MoveToContent();
            int whileIterations69 = 0;
            int readerCount69 = this.ReaderCount;
            while (((this.Reader.NodeType != System.Xml.XmlNodeType.EndElement) && (this.Reader.NodeType != System.Xml.XmlNodeType.None))) {
                if ((this.Reader.NodeType == System.Xml.XmlNodeType.Element)) {
                    // Each Conflict child becomes a new ConflictDef. DetectedConflicts uses the
                    // same element name Conflict but builds DetectedConflict objects, so the
                    // parent element decides which type is produced.
                    if (((object)this.Reader.LocalName == (object)this.id48_Conflict) && ((object)this.Reader.NamespaceURI == (object)this.id2_Item)) {
                        if ((a_1_0 == null)) {
                            this.Reader.Skip();
                        }
                        else {
                            a_1_0.Add(this.Read70_ConflictDef(false, true));
                        }
                    }
                    else {
                        this.UnknownNode(((object)(o)), ":Conflict");
                    }
                }
                else {
                    this.UnknownNode(((object)(o)), ":Conflict");
                }
                this.Reader.MoveToContent();
                this.CheckReaderCount(ref whileIterations69, ref readerCount69);
            }
            this.ReadEndElement();
            return o;
        }
        
        /// <summary>
        /// Reads one ConflictDef from its Id, Name and Handled attributes; element content has no
        /// member and is passed to UnknownNode. For &lt;Conflict Id="3" Name="x"
        /// Handled="false"/&gt; the result has Id 3, Name "x" and Handled false, returned through
        /// the empty-element path right after the attributes.
        /// </summary>
        private global::Galrotro.Data.MobileConnectProfile.ConflictDef Read70_ConflictDef(bool isNullable, bool checkType) {
            System.Xml.XmlQualifiedName xsiType = checkType ? this.GetXsiType() : null;
            bool isNull = false;
            if (isNullable) {
                isNull = this.ReadNull();
            }
            if (checkType && !((object)xsiType == (object)null)) {
                if (((object)xsiType.Name != (object)this.id56_ConflictDef) || ((object)xsiType.Namespace != (object)this.id2_Item)) {
                    throw this.CreateUnknownTypeException(xsiType);
                }
            }
            if (isNull) {
                return null;
            }
            global::Galrotro.Data.MobileConnectProfile.ConflictDef o = new global::Galrotro.Data.MobileConnectProfile.ConflictDef();
            bool[] paramsRead = new bool[3];
            while (this.Reader.MoveToNextAttribute()) {
                if ((!paramsRead[0] && ((object)this.Reader.LocalName == (object)this.id50_Id)) && ((object)this.Reader.NamespaceURI == (object)this.id2_Item)) {
                    o.Id = System.Xml.XmlConvert.ToInt32(this.Reader.Value);
                    paramsRead[0] = true;
                }
                else {
                    if ((!paramsRead[1] && ((object)this.Reader.LocalName == (object)this.id37_Name)) && ((object)this.Reader.NamespaceURI == (object)this.id2_Item)) {
                        // Name is the raw attribute value with no conversion, kept exactly as the
                        // parser delivered it. When the attribute is absent, Name keeps whatever
                        // the constructor set.
                        o.Name = this.Reader.Value;
                        paramsRead[1] = true;
                    }
                    else {
                        if ((!paramsRead[2] && ((object)this.Reader.LocalName == (object)this.id57_Handled)) && ((object)this.Reader.NamespaceURI == (object)this.id2_Item)) {
                            o.Handled = System.Xml.XmlConvert.ToBoolean(this.Reader.Value);
                            paramsRead[2] = true;
                        }
                        else {
                            if (!this.IsXmlnsAttribute(this.Reader.Name)) {
                                this.UnknownNode(((object)(o)), ":Id, :Name, :Handled");
                            }
                        }
                    }
                }
            }
            this.Reader.MoveToElement();
            if (this.Reader.IsEmptyElement) {
                this.Reader.Skip();
                return o;
            }
            this.Reader.ReadStartElement();
            this.Reader.MoveToContent();
            int whileIterations59 = 0;
            int readerCount59 = this.ReaderCount;
            // Any content between the tags is consumed as unknown nodes until the closing tag is
            // reached.
            while (((this.Reader.NodeType != System.Xml.XmlNodeType.EndElement) && (this.Reader.NodeType != System.Xml.XmlNodeType.None))) {
                if ((this.Reader.NodeType == System.Xml.XmlNodeType.Element)) {
                    this.UnknownNode(((object)(o)), "");
                }
                else {
                    this.UnknownNode(((object)(o)), "");
                }
                this.Reader.MoveToContent();
                this.CheckReaderCount(ref whileIterations59, ref readerCount59);
            }
            this.ReadEndElement();
            return o;
        }
        
        /// <summary>
        /// Maps ConflictType text to an enum member by exact, case-sensitive comparison with Wwan,
        /// Wlan and Both. Any other text reaches CreateUnknownConstantException, whose exception
        /// the method throws.
        /// </summary>
        private global::Galrotro.Data.MobileConnectProfile.ConflictsDef.ConflictType Read72_ConflictType(string s) {
            switch (s) {
                case "Wwan":
                    return global::Galrotro.Data.MobileConnectProfile.ConflictsDef.ConflictType.Wwan;
                case "Wlan":
                    return global::Galrotro.Data.MobileConnectProfile.ConflictsDef.ConflictType.Wlan;
                case "Both":
                    return global::Galrotro.Data.MobileConnectProfile.ConflictsDef.ConflictType.Both;
            }
            throw this.CreateUnknownConstantException(s, typeof(global::Galrotro.Data.MobileConnectProfile.ConflictsDef.ConflictType));
        }
        
        /// <summary>
        /// Six spellings are accepted for ConflictMode. "None" and "NotDefined" are separate names
        /// mapped to separate members, and there is no numeric fallback, so Mode="0" throws.
        /// </summary>
        private global::Galrotro.Data.MobileConnectProfile.ConflictsDef.ConflictMode Read71_ConflictMode(string s) {
            switch (s) {
                case "Auto":
                    return global::Galrotro.Data.MobileConnectProfile.ConflictsDef.ConflictMode.Auto;
                case "Individual":
                    return global::Galrotro.Data.MobileConnectProfile.ConflictsDef.ConflictMode.Individual;
                case "Off":
                    return global::Galrotro.Data.MobileConnectProfile.ConflictsDef.ConflictMode.Off;
                case "None":
                    return global::Galrotro.Data.MobileConnectProfile.ConflictsDef.ConflictMode.None;
                case "NotDefined":
                    return global::Galrotro.Data.MobileConnectProfile.ConflictsDef.ConflictMode.NotDefined;
                case "NotDefinedAndCancelled":
                    return global::Galrotro.Data.MobileConnectProfile.ConflictsDef.ConflictMode.NotDefinedAndCancelled;
            }
            throw this.CreateUnknownConstantException(s, typeof(global::Galrotro.Data.MobileConnectProfile.ConflictsDef.ConflictMode));
        }
        
        /// <summary>
        /// Maps the Handling attribute of ConflictingApps. The accepted spelling here is
        /// "Individually", whereas the ConflictMode reader accepts "Individual", so text valid for
        /// one attribute throws if written into the other.
        /// </summary>
        private global::Galrotro.Data.MobileConnectProfile.ConflictingApps.Manage Read69_Manage(string s) {
            switch (s) {
                case "Auto":
                    return global::Galrotro.Data.MobileConnectProfile.ConflictingApps.Manage.Auto;
                case "Individually":
                    return global::Galrotro.Data.MobileConnectProfile.ConflictingApps.Manage.Individually;
                case "Ignore":
                    return global::Galrotro.Data.MobileConnectProfile.ConflictingApps.Manage.Ignore;
                case "Undefined":
                    return global::Galrotro.Data.MobileConnectProfile.ConflictingApps.Manage.Undefined;
            }
            throw this.CreateUnknownConstantException(s, typeof(global::Galrotro.Data.MobileConnectProfile.ConflictingApps.Manage));
        }
        
        /// <summary>
        /// Reads a Usage element, all of whose content is in child elements. These are repeating
        /// Wan and Wlan entries, single WWAN and WLAN limits, scalar counters held as element text,
        /// and an optional Properties block. Usage accepts no attributes apart from namespace
        /// declarations.
        /// </summary>
        private global::Galrotro.Data.Usage Read68_Usage(bool isNullable, bool checkType) {
            System.Xml.XmlQualifiedName xsiType = checkType ? this.GetXsiType() : null;
            bool isNull = false;
            if (isNullable) {
                isNull = this.ReadNull();
            }
            if (checkType && !((object)xsiType == (object)null)) {
                if (((object)xsiType.Name != (object)this.id58_Usage) || ((object)xsiType.Namespace != (object)this.id2_Item)) {
                    throw this.CreateUnknownTypeException(xsiType);
                }
            }
            if (isNull) {
                return null;
            }
            global::Galrotro.Data.Usage o = new global::Galrotro.Data.Usage();
            // These lists are not created here: the method uses whatever WanList and WlanList the
            // Usage constructor provides. When one of them is null, its matching children are
            // skipped without being read.
            System.Collections.Generic.List<global::Galrotro.Data.UsageMobile> a_1_0 = o.WanList;
            System.Collections.Generic.List<global::Galrotro.Data.UsageCommon> a_2_0 = o.WlanList;
            // Slots 2 to 9 guard the single-valued members, WWAN through Properties; Wan and Wlan
            // repeat and have no flag.
            bool[] paramsRead = new bool[10];
            while (this.Reader.MoveToNextAttribute()) {
                if (!this.IsXmlnsAttribute(this.Reader.Name)) {
                    this.UnknownNode(((object)(o)));
                }
            }
            this.Reader.MoveToElement();
            if (this.Reader.IsEmptyElement) {
                this.Reader.Skip();
                return o;
            }
            this.Reader.ReadStartElement();
            this.Reader.MoveToContent();
            int whileIterations28 = 0;
            int readerCount28 = this.ReaderCount;
            while (((this.Reader.NodeType != System.Xml.XmlNodeType.EndElement) && (this.Reader.NodeType != System.Xml.XmlNodeType.None))) {
                if ((this.Reader.NodeType == System.Xml.XmlNodeType.Element)) {
                    // Each Wan child is read as UsageMobile and each Wlan child as UsageCommon,
                    // appended in document order; five Wan children give five WanList entries.
                    if (((object)this.Reader.LocalName == (object)this.id59_Wan) && ((object)this.Reader.NamespaceURI == (object)this.id2_Item)) {
                        if ((a_1_0 == null)) {
                            this.Reader.Skip();
                        }
                        else {
                            a_1_0.Add(this.Read64_UsageMobile(false, true));
                        }
                    }
                    else {
                        if (((object)this.Reader.LocalName == (object)this.id60_Wlan) && ((object)this.Reader.NamespaceURI == (object)this.id2_Item)) {
                            if ((a_2_0 == null)) {
                                this.Reader.Skip();
                            }
                            else {
                                a_2_0.Add(this.Read63_UsageCommon(false, true));
                            }
                        }
                        else {
                            if ((!paramsRead[2] && ((object)this.Reader.LocalName == (object)this.id61_WWAN)) && ((object)this.Reader.NamespaceURI == (object)this.id2_Item)) {
                                // WWAN and WLAN share Read67_UsageLimit and differ only in the
                                // property they fill; a second WWAN element is reported as
                                // unknown.
                                o.WWAN = this.Read67_UsageLimit(false, true);
                                paramsRead[2] = true;
                            }
                            else {
                                if ((!paramsRead[3] && ((object)this.Reader.LocalName == (object)this.id62_WLAN)) && ((object)this.Reader.NamespaceURI == (object)this.id2_Item)) {
                                    o.WLAN = this.Read67_UsageLimit(false, true);
                                    paramsRead[3] = true;
                                }
                                else {
                                    if ((!paramsRead[4] && ((object)this.Reader.LocalName == (object)this.id63_ShowWlanUsage)) && ((object)this.Reader.NamespaceURI == (object)this.id2_Item)) {
                                        // These members are stored as element text, not as
                                        // attributes. ReadElementString reads a simple element's
                                        // text and moves past its end tag, so
                                        // <ShowWlanUsage>true</ShowWlanUsage> yields true. An
                                        // element with child elements inside makes
                                        // ReadElementString throw.
                                        o.ShowWlanUsage = System.Xml.XmlConvert.ToBoolean(this.Reader.ReadElementString());
                                        paramsRead[4] = true;
                                    }
                                    else {
                                        if ((!paramsRead[5] && ((object)this.Reader.LocalName == (object)this.id64_CurrentalvoZoUsageVolume)) && ((object)this.Reader.NamespaceURI == (object)this.id2_Item)) {
                                            // Volume and time counters are parsed as 64-bit
                                            // integers, so values above 2147483647, such as
                                            // 5000000000, are kept. A decimal point, or a value
                                            // outside the long range, throws.
                                            o.CurrentalvoZoUsageVolume = System.Xml.XmlConvert.ToInt64(this.Reader.ReadElementString());
                                            paramsRead[5] = true;
                                        }
                                        else {
                                            if ((!paramsRead[6] && ((object)this.Reader.LocalName == (object)this.id65_CurrentWlanUsageVolume)) && ((object)this.Reader.NamespaceURI == (object)this.id2_Item)) {
                                                o.CurrentWlanUsageVolume = System.Xml.XmlConvert.ToInt64(this.Reader.ReadElementString());
                                                paramsRead[6] = true;
                                            }
                                            else {
                                                if ((!paramsRead[7] && ((object)this.Reader.LocalName == (object)this.id66_CurrentalvoZoUsageTime)) && ((object)this.Reader.NamespaceURI == (object)this.id2_Item)) {
                                                    o.CurrentalvoZoUsageTime = System.Xml.XmlConvert.ToInt64(this.Reader.ReadElementString());
                                                    paramsRead[7] = true;
                                                }
                                                else {
                                                    if ((!paramsRead[8] && ((object)this.Reader.LocalName == (object)this.id67_CurrentWlanUsageTime)) && ((object)this.Reader.NamespaceURI == (object)this.id2_Item)) {
                                                        o.CurrentWlanUsageTime = System.Xml.XmlConvert.ToInt64(this.Reader.ReadElementString());
                                                        paramsRead[8] = true;
                                                    }
                                                    else {
                                                        if ((!paramsRead[9] && ((object)this.Reader.LocalName == (object)this.id68_Properties)) && ((object)this.Reader.NamespaceURI == (object)this.id2_Item)) {
                                                            // Properties is read by Read35_GenericProperties and
                                                            // replaces any value the constructor set.
                                                            o.Properties = this.Read35_GenericProperties(false, true);
                                                            paramsRead[9] = true;
                                                        }
                                                        else {
                                                            // Any other element name, or a known single-valued
                                                            // name appearing a second time, ends up here and is
                                                            // consumed as unknown.
                                                            this.UnknownNode(((object)(o)), ":Wan, :Wlan, :WWAN, :WLAN, :ShowWlanUsage, :CurrentalvoZoUsageVolume, :CurrentWlanUsageVolume, :CurrentalvoZoUsageTime, :CurrentWlanUsageTime, :Properties");
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                else {
                    this.UnknownNode(((object)(o)), ":Wan, :Wlan, :WWAN, :WLAN, :ShowWlanUsage, :CurrentalvoZoUsageVolume, :CurrentWlanUsageVolume, :CurrentalvoZoUsageTime, :CurrentWlanUsageTime, :Properties");
                }
                this.Reader.MoveToContent();
                this.CheckReaderCount(ref whileIterations28, ref readerCount28);
            }
            this.ReadEndElement();
            return o;
        }
        
        /// <summary>
        /// Reads a GenericProperties element: an optional Default attribute taken as raw text, plus
        /// any number of Prop children, each read by Read34_GenericProperty. Entries keep document
        /// order and repeated keys are not checked, so two Prop elements with Key="a" give two list
        /// entries.
        /// </summary>
        private global::Galrotro.Data.GenericProperties Read35_GenericProperties(bool isNullable, bool checkType) {
            System.Xml.XmlQualifiedName xsiType = checkType ? this.GetXsiType() : null;
            bool isNull = false;
            if (isNullable) {
                isNull = this.ReadNull();
            }
            if (checkType && !((object)xsiType == (object)null)) {
                if (((object)xsiType.Name != (object)this.id69_GenericProperties) || ((object)xsiType.Namespace != (object)this.id2_Item)) {
                    throw this.CreateUnknownTypeException(xsiType);
                }
            }
            if (isNull) {
                return null;
            }
            global::Galrotro.Data.GenericProperties o = new global::Galrotro.Data.GenericProperties();
            // The list is set up before the empty-element exit, so even <Properties/> yields an
            // empty, non-null Props list.
            if ((o.Props == null)) {
                o.Props = new System.Collections.Generic.List<global::Galrotro.Data.GenericProperty>();
            }
            System.Collections.Generic.List<global::Galrotro.Data.GenericProperty> a_1_0 = o.Props;
            bool[] paramsRead = new bool[2];
            while (this.Reader.MoveToNextAttribute()) {
                if ((!paramsRead[0] && ((object)this.Reader.LocalName == (object)this.id70_Default)) && ((object)this.Reader.NamespaceURI == (object)this.id2_Item)) {
                    o.Default = this.Reader.Value;
                    paramsRead[0] = true;
                }
                else {
                    if (!this.IsXmlnsAttribute(this.Reader.Name)) {
                        this.UnknownNode(((object)(o)), ":Default");
                    }
                }
            }
            this.Reader.MoveToElement();
            if (this.Reader.IsEmptyElement) {
                this.Reader.Skip();
                return o;
            }
            this.Reader.ReadStartElement();
            this.Reader.MoveToContent();
            int whileIterations32 = 0;
            int readerCount32 = this.ReaderCount;
            while (((this.Reader.NodeType != System.Xml.XmlNodeType.EndElement) && (this.Reader.NodeType != System.Xml.XmlNodeType.None))) {
                if ((this.Reader.NodeType == System.Xml.XmlNodeType.Element)) {
                    if (((object)this.Reader.LocalName == (object)this.id71_Prop) && ((object)this.Reader.NamespaceURI == (object)this.id2_Item)) {
                        if ((a_1_0 == null)) {
                            this.Reader.Skip();
                        }
                        else {
                            a_1_0.Add(this.Read34_GenericProperty(false, true));
                        }
                    }
                    else {
                        this.UnknownNode(((object)(o)), ":Prop");
                    }
                }
                else {
                    this.UnknownNode(((object)(o)), ":Prop");
                }
                this.Reader.MoveToContent();
                this.CheckReaderCount(ref whileIterations32, ref readerCount32);
            }
            this.ReadEndElement();
            return o;
        }
        
        /// <summary>
        /// Reads a single key/value pair from the Key and Val attributes, both kept as raw strings.
        /// A missing attribute leaves that member at the constructor's value, and any child content
        /// is discarded through UnknownNode.
        /// </summary>
        private global::Galrotro.Data.GenericProperty Read34_GenericProperty(bool isNullable, bool checkType) {
            System.Xml.XmlQualifiedName xsiType = checkType ? this.GetXsiType() : null;
            bool isNull = false;
            if (isNullable) {
                isNull = this.ReadNull();
            }
            if (checkType && !((object)xsiType == (object)null)) {
                if (((object)xsiType.Name != (object)this.id72_GenericProperty) || ((object)xsiType.Namespace != (object)this.id2_Item)) {
                    throw this.CreateUnknownTypeException(xsiType);
                }
            }
            if (isNull) {
                return null;
            }
            global::Galrotro.Data.GenericProperty o = new global::Galrotro.Data.GenericProperty();
            bool[] paramsRead = new bool[2];
            while (this.Reader.MoveToNextAttribute()) {
                if ((!paramsRead[0] && ((object)this.Reader.LocalName == (object)this.id73_Key)) && ((object)this.Reader.NamespaceURI == (object)this.id2_Item)) {
                    o.Key = this.Reader.Value;
                    paramsRead[0] = true;
                }
                else {
                    if ((!paramsRead[1] && ((object)this.Reader.LocalName == (object)this.id74_Val)) && ((object)this.Reader.NamespaceURI == (object)this.id2_Item)) {
                        o.Val = this.Reader.Value;
                        paramsRead[1] = true;
                    }
                    else {
                        if (!this.IsXmlnsAttribute(this.Reader.Name)) {
                            this.UnknownNode(((object)(o)), ":Key, :Val");
                        }
                    }
                }
            }
            this.Reader.MoveToElement();
            if (this.Reader.IsEmptyElement) {
                this.Reader.Skip();
                return o;
            }
            this.Reader.ReadStartElement();
            this.Reader.MoveToContent();
            int whileIterations30 = 0;
            int readerCount30 = this.ReaderCount;
            while (((this.Reader.NodeType != System.Xml.XmlNodeType.EndElement) && (this.Reader.NodeType != System.Xml.XmlNodeType.None))) {
                if ((this.Reader.NodeType == System.Xml.XmlNodeType.Element)) {
                    this.UnknownNode(((object)(o)), "");
                }
                else {
                    this.UnknownNode(((object)(o)), "");
                }
                this.Reader.MoveToContent();
                this.CheckReaderCount(ref whileIterations30, ref readerCount30);
            }
            this.ReadEndElement();
            return o;
        }
        
        /// <summary>
        /// Reads a UsageLimit whose ten settings are all attributes. Data and Time are 64-bit
        /// integers and StartDay is a 32-bit integer. TH is a double stored in Threshold, and
        /// Prevent is a TFU value. UseData, WarnBefore, WarnWhen, HH and MB are booleans.
        /// Attributes may come in any order; those not present keep the constructor's values.
        /// </summary>
        private global::Galrotro.Data.UsageLimit Read67_UsageLimit(bool isNullable, bool checkType) {
            System.Xml.XmlQualifiedName xsiType = checkType ? this.GetXsiType() : null;
            bool isNull = false;
            if (isNullable) {
                isNull = this.ReadNull();
            }
            if (checkType && !((object)xsiType == (object)null)) {
                if (((object)xsiType.Name != (object)this.id75_UsageLimit) || ((object)xsiType.Namespace != (object)this.id2_Item)) {
                    throw this.CreateUnknownTypeException(xsiType);
                }
            }
            if (isNull) {
                return null;
            }
            global::Galrotro.Data.UsageLimit o = new global::Galrotro.Data.UsageLimit();
            bool[] paramsRead = new bool[10];
            while (this.Reader.MoveToNextAttribute()) {
                if ((!paramsRead[0] && ((object)this.Reader.LocalName == (object)this.id76_Data)) && ((object)this.Reader.NamespaceURI == (object)this.id2_Item)) {
                    o.Data = System.Xml.XmlConvert.ToInt64(this.Reader.Value);
                    paramsRead[0] = true;
                }
                else {
                    if ((!paramsRead[1] && ((object)this.Reader.LocalName == (object)this.id77_Time)) && ((object)this.Reader.NamespaceURI == (object)this.id2_Item)) {
                        o.Time = System.Xml.XmlConvert.ToInt64(this.Reader.Value);
                        paramsRead[1] = true;
                    }
                    else {
                        if ((!paramsRead[2] && ((object)this.Reader.LocalName == (object)this.id78_UseData)) && ((object)this.Reader.NamespaceURI == (object)this.id2_Item)) {
                            o.UseData = System.Xml.XmlConvert.ToBoolean(this.Reader.Value);
                            paramsRead[2] = true;
                        }
                        else {
                            if ((!paramsRead[3] && ((object)this.Reader.LocalName == (object)this.id79_Prevent)) && ((object)this.Reader.NamespaceURI == (object)this.id2_Item)) {
                                // Prevent uses the three-state TFU reader, not
                                // XmlConvert.ToBoolean, so it needs "True", "False" or "Unknown"
                                // spelled exactly. "true" and "1" throw here even though they are
                                // valid for the boolean attributes beside it.
                                o.Prevent = this.Read65_TFU(this.Reader.Value);
                                paramsRead[3] = true;
                            }
                            else {
                                if ((!paramsRead[4] && ((object)this.Reader.LocalName == (object)this.id80_WarnBefore)) && ((object)this.Reader.NamespaceURI == (object)this.id2_Item)) {
                                    o.WarnBefore = System.Xml.XmlConvert.ToBoolean(this.Reader.Value);
                                    paramsRead[4] = true;
                                }
                                else {
                                    if ((!paramsRead[5] && ((object)this.Reader.LocalName == (object)this.id81_WarnWhen)) && ((object)this.Reader.NamespaceURI == (object)this.id2_Item)) {
                                        o.WarnWhen = System.Xml.XmlConvert.ToBoolean(this.Reader.Value);
                                        paramsRead[5] = true;
                                    }
                                    else {
                                        if ((!paramsRead[6] && ((object)this.Reader.LocalName == (object)this.id82_StartDay)) && ((object)this.Reader.NamespaceURI == (object)this.id2_Item)) {
                                            // StartDay is 32-bit, so unlike Data and Time it
                                            // throws for values above 2147483647.
                                            o.StartDay = System.Xml.XmlConvert.ToInt32(this.Reader.Value);
                                            paramsRead[6] = true;
                                        }
                                        else {
                                            if ((!paramsRead[7] && ((object)this.Reader.LocalName == (object)this.id83_TH)) && ((object)this.Reader.NamespaceURI == (object)this.id2_Item)) {
                                                o.Threshold = System.Xml.XmlConvert.ToDouble(this.Reader.Value);
                                                paramsRead[7] = true;
                                            }
                                            else {
                                                if ((!paramsRead[8] && ((object)this.Reader.LocalName == (object)this.id84_HH)) && ((object)this.Reader.NamespaceURI == (object)this.id2_Item)) {
                                                    o.ShowHours = System.Xml.XmlConvert.ToBoolean(this.Reader.Value);
                                                    paramsRead[8] = true;
                                                }
                                                else {
                                                    if ((!paramsRead[9] && ((object)this.Reader.LocalName == (object)this.id85_MB)) && ((object)this.Reader.NamespaceURI == (object)this.id2_Item)) {
                                                        o.ShowMB = System.Xml.XmlConvert.ToBoolean(this.Reader.Value);
                                                        paramsRead[9] = true;
                                                    }
                                                    else {
                                                        if (!this.IsXmlnsAttribute(this.Reader.Name)) {
                                                            this.UnknownNode(((object)(o)), ":Data, :Time, :UseData, :Prevent, :WarnBefore, :WarnWhen, :StartDay, :TH, :HH, :MB");
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            this.Reader.MoveToElement();
            if (this.Reader.IsEmptyElement) {
                this.Reader.Skip();
                return o;
            }
            this.Reader.ReadStartElement();
            this.Reader.MoveToContent();
            int whileIterations36 = 0;
            int readerCount36 = this.ReaderCount;
            // UsageLimit has no element members; any content is consumed as unknown nodes up to
            // the end tag.
            while (((this.Reader.NodeType != System.Xml.XmlNodeType.EndElement) && (this.Reader.NodeType != System.Xml.XmlNodeType.None))) {
                if ((this.Reader.NodeType == System.Xml.XmlNodeType.Element)) {
                    this.UnknownNode(((object)(o)), "");
                }
                else {
                    this.UnknownNode(((object)(o)), "");
                }
                this.Reader.MoveToContent();
                this.CheckReaderCount(ref whileIterations36, ref readerCount36);
            }
            this.ReadEndElement();
            return o;
        }
        
        /// <summary>
        /// Maps text to the three-state TFU enum. The names are capitalised and matched
        /// case-sensitively, which differs from XML boolean spelling.
        /// </summary>
        private global::Galrotro.Data.TFU Read65_TFU(string s) {
            switch (s) {
                case "Unknown":
                    return Galrotro.Data.TFU.Unknown;
                case "False":
                    return Galrotro.Data.TFU.False;
                case "True":
                    return Galrotro.Data.TFU.True;
            }
            throw this.CreateUnknownConstantException(s, typeof(global::Galrotro.Data.TFU));
        }
        
        /// <summary>
        /// Reads a UsageCommon record from nine attributes. T is the bearer type, read via
        /// Read53_RankModuleType, and ST is the start time. Dn, Up, ReVo, ReDu and Dur are 64-bit
        /// integers, Show is a boolean, and Err is raw text stored in DisconnectReason. This method
        /// also serves as the way into UsageMobile when the element declares that type.
        /// </summary>
        private global::Galrotro.Data.UsageCommon Read63_UsageCommon(bool isNullable, bool checkType) {
            System.Xml.XmlQualifiedName xsiType = checkType ? this.GetXsiType() : null;
            bool isNull = false;
            if (isNullable) {
                isNull = this.ReadNull();
            }
            if (checkType && !((object)xsiType == (object)null)) {
                if (((object)xsiType.Name != (object)this.id86_UsageCommon) || ((object)xsiType.Namespace != (object)this.id2_Item)) {
                    // When xsi:type names UsageMobile in the same namespace, reading is delegated
                    // to Read64_UsageMobile with checkType false, because the type has already
                    // been matched. The result is returned as a UsageCommon, so a Wlan entry can
                    // hold a UsageMobile object. Any other foreign type still throws.
                    if (((object)xsiType.Name == (object)this.id87_UsageMobile) && ((object)xsiType.Namespace == (object)this.id2_Item)) {
                        return this.Read64_UsageMobile(isNullable, false);
                    }
                    throw this.CreateUnknownTypeException(xsiType);
                }
            }
            if (isNull) {
                return null;
            }
            global::Galrotro.Data.UsageCommon o = new global::Galrotro.Data.UsageCommon();
            bool[] paramsRead = new bool[9];
            while (this.Reader.MoveToNextAttribute()) {
                if ((!paramsRead[0] && ((object)this.Reader.LocalName == (object)this.id88_T)) && ((object)this.Reader.NamespaceURI == (object)this.id2_Item)) {
                    o.Bearer = this.Read53_RankModuleType(this.Reader.Value);
                    paramsRead[0] = true;
                }
                else {
                    if ((!paramsRead[1] && ((object)this.Reader.LocalName == (object)this.id89_ST)) && ((object)this.Reader.NamespaceURI == (object)this.id2_Item)) {
                        o.Start = ToDateTime(this.Reader.Value);
                        paramsRead[1] = true;
                    }
                    else {
                        if ((!paramsRead[2] && ((object)this.Reader.LocalName == (object)this.id90_Dn)) && ((object)this.Reader.NamespaceURI == (object)this.id2_Item)) {
                            o.Down = System.Xml.XmlConvert.ToInt64(this.Reader.Value);
                            paramsRead[2] = true;
                        }
                        else {
                            if ((!paramsRead[3] && ((object)this.Reader.LocalName == (object)this.id91_Up)) && ((object)this.Reader.NamespaceURI == (object)this.id2_Item)) {
                                o.Up = System.Xml.XmlConvert.ToInt64(this.Reader.Value);
                                paramsRead[3] = true;
                            }
                            else {
                                if ((!paramsRead[4] && ((object)this.Reader.LocalName == (object)this.id92_ReVo)) && ((object)this.Reader.NamespaceURI == (object)this.id2_Item)) {
                                    o.VolumeAtReset = System.Xml.XmlConvert.ToInt64(this.Reader.Value);
                                    paramsRead[4] = true;
                                }
                                else {
                                    if ((!paramsRead[5] && ((object)this.Reader.LocalName == (object)this.id93_ReDu)) && ((object)this.Reader.NamespaceURI == (object)this.id2_Item)) {
                                        o.DurationAtReset = System.Xml.XmlConvert.ToInt64(this.Reader.Value);
                                        paramsRead[5] = true;
                                    }
                                    else {
                                        if ((!paramsRead[6] && ((object)this.Reader.LocalName == (object)this.id94_Show)) && ((object)this.Reader.NamespaceURI == (object)this.id2_Item)) {
                                            o.ShowEntry = System.Xml.XmlConvert.ToBoolean(this.Reader.Value);
                                            paramsRead[6] = true;
                                        }
                                        else {
                                            if ((!paramsRead[7] && ((object)this.Reader.LocalName == (object)this.id95_Err)) && ((object)this.Reader.NamespaceURI == (object)this.id2_Item)) {
                                                // Err is stored verbatim with no parsing, so any
                                                // attribute text is accepted as the disconnect
                                                // reason.
                                                o.DisconnectReason = this.Reader.Value;
                                                paramsRead[7] = true;
                                            }
                                            else {
                                                if ((!paramsRead[8] && ((object)this.Reader.LocalName == (object)this.id96_Dur)) && ((object)this.Reader.NamespaceURI == (object)this.id2_Item)) {
                                                    o.Duration = System.Xml.XmlConvert.ToInt64(this.Reader.Value);
                                                    paramsRead[8] = true;
                                                }
                                                else {
                                                    if (!this.IsXmlnsAttribute(this.Reader.Name)) {
                                                        this.UnknownNode(((object)(o)), ":T, :ST, :Dn, :Up, :ReVo, :ReDu, :Show, :Err, :Dur");
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            this.Reader.MoveToElement();
            if (this.Reader.IsEmptyElement) {
                this.Reader.Skip();
                return o;
            }
            this.Reader.ReadStartElement();
            this.Reader.MoveToContent();
            int whileIterations34 = 0;
            int readerCount34 = this.ReaderCount;
            // UsageCommon takes nothing from element content; anything between the tags goes to
            // UnknownNode. After the closing tag, ReadEndElement leaves the reader on the next
            // sibling for the Usage loop.
            while (((this.Reader.NodeType != System.Xml.XmlNodeType.EndElement) && (this.Reader.NodeType != System.Xml.XmlNodeType.None))) {
                if ((this.Reader.NodeType == System.Xml.XmlNodeType.Element)) {
                    this.UnknownNode(((object)(o)), "");
                }
                else {
                    this.UnknownNode(((object)(o)), "");
                }
                this.Reader.MoveToContent();
                this.CheckReaderCount(ref whileIterations34, ref readerCount34);
            }
            this.ReadEndElement();
            return o;
        }
    }
}
