/*
 * Turns an XML configuration document rooted at an OPCO element into a Galrotro.Platform.OPCO
 * object graph by recursive descent over an XmlReader. Read110_OPCO is the entry point: it checks
 * the root element and hands off to Read109_OPCO, which passes each child element to its own
 * ReadNN method. Each of those methods builds one object, fills it from attributes and then from
 * child elements, and returns with the reader just past that element's end tag. Every object
 * reader follows the same order: xsi:type and xsi:nil checks, the attribute pass, a shortcut for
 * self-closing elements, the child-element loop, then the end tag. Enum text is mapped either by
 * exact-match switches or through lazily cached Hashtables that accept several names at once.
 * Nodes that match no expected name go to UnknownNode instead of failing the read.
 */
namespace Galrotro.Serializer.OPCO {

    public partial class XmlSerializationReaderOPCO : System.Xml.Serialization.XmlSerializationReader {

        /// <summary>
        /// Public entry point that reads one OPCO document element from the current reader
        /// position. MoveToContent skips an XML declaration, comments, processing instructions and
        /// whitespace, so the test below sees the first real node. A root with the expected local
        /// name and namespace goes to Read109_OPCO with both the nullable and the type checks on. A
        /// different root element throws. If the reader is not on an element at all, for example at
        /// end of input or on stray text, the node is reported and the method returns null, so
        /// callers must handle a null result.
        /// </summary>
        public object Read110_OPCO() {
            object o = null;
            Reader.MoveToContent();
            if (Reader.NodeType == System.Xml.XmlNodeType.Element) {
                // The comparison is by reference. It matches only when the id fields hold the same
                // atomized string instances that the reader's name table returns for LocalName and
                // NamespaceURI. A string that is equal but was built separately never matches. The
                // same idiom is used for every name test in this reader.
                if (((object) Reader.LocalName == (object)id1_OPCO && (object) Reader.NamespaceURI == (object)id2_Item)) {
                    o = Read109_OPCO(true, true);
                }
                else {
                    // A root element with any other name or namespace is not skipped.
                    // CreateUnknownNodeException builds an exception, and throwing it ends the
                    // whole read, so nothing is returned for a document whose root is unexpected.
                    throw CreateUnknownNodeException();
                }
            }
            else {
                // Reached when MoveToContent stops on a node that is not an element. The node is
                // reported with the single expected name, o stays null, and null becomes the
                // result instead of an exception.
                UnknownNode(null, @":OPCO");
            }
            return (object)o;
        }

        /// <summary>
        /// Builds the OPCO root object. When isNullable is true, an xsi:nil="true" attribute
        /// produces null. When checkType is true, any xsi:type other than OPCO in the expected
        /// namespace is rejected. The object starts with its constructor defaults, so any of the 25
        /// members missing from the XML keep those defaults. Each recognised child element is
        /// passed to the matching ReadNN method, which consumes that element's whole subtree.
        /// </summary>
        private global::Galrotro.Platform.OPCO Read109_OPCO(bool isNullable, bool checkType) {
            // GetXsiType reads the xsi:type attribute of the current element. It is not called at
            // all when checkType is false. A missing attribute gives null, and the test below
            // accepts null.
            System.Xml.XmlQualifiedName xsiType = checkType ? GetXsiType() : null;
            bool isNull = false;
            // ReadNull looks for xsi:nil="true". When it finds it, it also consumes the element,
            // so the early null return below leaves the reader after the element instead of inside
            // it.
            if (isNullable) isNull = ReadNull();
            if (checkType) {
                // The empty then-branch is the accepting case: either there is no xsi:type, or it
                // names OPCO in the expected namespace. Only this one type name is accepted here,
                // so any other xsi:type value, even one naming a related type, throws
                // CreateUnknownTypeException.
                if (xsiType == null || ((object) ((System.Xml.XmlQualifiedName)xsiType).Name == (object)id1_OPCO && (object) ((System.Xml.XmlQualifiedName)xsiType).Namespace == (object)id2_Item)) {
                }
                else
                    throw CreateUnknownTypeException((System.Xml.XmlQualifiedName)xsiType);
            }
            // The nil test runs after the type test. An element that carries both xsi:nil and a
            // foreign xsi:type therefore still throws instead of yielding null.
            if (isNull) return null;
            global::Galrotro.Platform.OPCO o;
            o = new global::Galrotro.Platform.OPCO();
            // Holds one flag per member, indexed in the order of the branches below: 0 is
            // BuildVersionInfo and 24 is SpecialUpdates. A flag is set once its member has been
            // read. A repeated element of the same name then fails the !paramsRead test and falls
            // through to UnknownNode, so the first occurrence wins and later copies are discarded.
            bool[] paramsRead = new bool[25];
            // OPCO has no members mapped to attributes, so every attribute except an xmlns
            // declaration is reported as unknown. Reporting an attribute does not consume the
            // element; the while condition steps on to the next attribute.
            while (Reader.MoveToNextAttribute()) {
                if (!IsXmlnsAttribute(Reader.Name)) {
                    UnknownNode((object)o);
                }
            }
            // MoveToElement returns the reader from the last attribute to the element node itself.
            // IsEmptyElement and ReadStartElement are only valid when the reader is positioned
            // there.
            Reader.MoveToElement();
            // A self-closing <OPCO/> has no end tag, so ReadStartElement and ReadEndElement must
            // not run on it. Skip steps past the element, and the object is returned with every
            // member at its constructor default.
            if (Reader.IsEmptyElement) {
                Reader.Skip();
                return o;
            }
            // Consumes the start tag. MoveToContent then skips whitespace and comments, so the
            // loop test sees either the first child element or the closing tag.
            Reader.ReadStartElement();
            Reader.MoveToContent();
            // These two locals feed CheckReaderCount at the bottom of the loop. Each loop in this
            // reader has its own pair, so nested reads of child objects never disturb the counters
            // of their parent loop.
            int whileIterations100 = 0;
            int readerCount100 = ReaderCount;
            // The loop runs until the closing tag of OPCO. The None test also stops it, and the
            // reader is in the None state only once input is exhausted, so the loop cannot keep
            // testing past the end of the data.
            while (Reader.NodeType != System.Xml.XmlNodeType.EndElement && Reader.NodeType != System.Xml.XmlNodeType.None) {
                // Nodes that are not elements, such as text placed directly inside OPCO, skip
                // every name test and go to the UnknownNode call in the outer else branch.
                if (Reader.NodeType == System.Xml.XmlNodeType.Element) {
                    // Child elements are accepted in any order. Each branch tests its own flag
                    // first and then the local name and namespace, so the order of the branches
                    // has no effect on which element is matched.
                    if (!paramsRead[0] && ((object) Reader.LocalName == (object)id3_BuildVersionInfo && (object) Reader.NamespaceURI == (object)id2_Item)) {
                        o.@BuildVersionInfo = this.Read2_BuildVersion(false, true);
                        paramsRead[0] = true;
                    }
                    else if (!paramsRead[1] && ((object) Reader.LocalName == (object)id4_OpcoData && (object) Reader.NamespaceURI == (object)id2_Item)) {
                        // The OpcoData element is read by Read7_OpcoEntry into an OpcoEntry, which
                        // holds the operator identity: CCMNC, partner name, country and SMSC
                        // numbers.
                        o.@OpcoData = this.Read7_OpcoEntry(false, true);
                        paramsRead[1] = true;
                    }
                    else if (!paramsRead[2] && ((object) Reader.LocalName == (object)id5_Features && (object) Reader.NamespaceURI == (object)id2_Item)) {
                        o.@Features = this.Read9_Feature(false, true);
                        paramsRead[2] = true;
                    }
                    else if (!paramsRead[3] && ((object) Reader.LocalName == (object)id6_APNs && (object) Reader.NamespaceURI == (object)id2_Item)) {
                        // The element name is APNs, but the member it fills is ApnList. When XML
                        // names and member names differ like this, renaming either side means
                        // changing the string compared here and the member assigned here together.
                        o.@ApnList = this.Read17_Apns(false, true);
                        paramsRead[3] = true;
                    }
                    else if (!paramsRead[4] && ((object) Reader.LocalName == (object)id7_DisplayNames && (object) Reader.NamespaceURI == (object)id2_Item)) {
                        o.@DisplayNames = this.Read18_DisplayName(false, true);
                        paramsRead[4] = true;
                    }
                    else if (!paramsRead[5] && ((object) Reader.LocalName == (object)id8_UsageView && (object) Reader.NamespaceURI == (object)id2_Item)) {
                        o.@UsageView = this.Read23_UsageViewDef(false, true);
                        paramsRead[5] = true;
                    }
                    else if (!paramsRead[6] && ((object) Reader.LocalName == (object)id9_Balance && (object) Reader.NamespaceURI == (object)id2_Item)) {
                        o.@Balance = this.Read42_Balance(false, true);
                        paramsRead[6] = true;
                    }
                    else if (!paramsRead[7] && ((object) Reader.LocalName == (object)id10_Misc && (object) Reader.NamespaceURI == (object)id2_Item)) {
                        o.@Misc = this.Read63_MiscData(false, true);
                        paramsRead[7] = true;
                    }
                    else if (!paramsRead[8] && ((object) Reader.LocalName == (object)id11_Setup && (object) Reader.NamespaceURI == (object)id2_Item)) {
                        o.@Setup = this.Read64_SetupSettings(false, true);
                        paramsRead[8] = true;
                    }
                    else if (!paramsRead[9] && ((object) Reader.LocalName == (object)id12_OpcoButtons && (object) Reader.NamespaceURI == (object)id2_Item)) {
                        // The OpcoButtons element becomes a QualaliaPrograms list read by
                        // Read67_QualaliaPrograms. OpcoPlugins, handled next, becomes a
                        // QualaliaPlugins list read by Read68_QualaliaPlugins.
                        o.@OpcoButtons = this.Read67_QualaliaPrograms(false, true);
                        paramsRead[9] = true;
                    }
                    else if (!paramsRead[10] && ((object) Reader.LocalName == (object)id13_OpcoPlugins && (object) Reader.NamespaceURI == (object)id2_Item)) {
                        o.@OpcoPlugins = this.Read68_QualaliaPlugins(false, true);
                        paramsRead[10] = true;
                    }
                    else if (!paramsRead[11] && ((object) Reader.LocalName == (object)id14_SimActivation && (object) Reader.NamespaceURI == (object)id2_Item)) {
                        o.@SimActivation = this.Read69_SimActivationCheck(false, true);
                        paramsRead[11] = true;
                    }
                    else if (!paramsRead[12] && ((object) Reader.LocalName == (object)id15_ReportingData && (object) Reader.NamespaceURI == (object)id2_Item)) {
                        o.@ReportingData = this.Read70_Reporting(false, true);
                        paramsRead[12] = true;
                    }
                    else if (!paramsRead[13] && ((object) Reader.LocalName == (object)id16_SmsData && (object) Reader.NamespaceURI == (object)id2_Item)) {
                        o.@SmsData = this.Read72_SMS(false, true);
                        paramsRead[13] = true;
                    }
                    else if (!paramsRead[14] && ((object) Reader.LocalName == (object)id17_HomeZone && (object) Reader.NamespaceURI == (object)id2_Item)) {
                        o.@HomeZone = this.Read73_HomeZoneSettings(false, true);
                        paramsRead[14] = true;
                    }
                    else if (!paramsRead[15] && ((object) Reader.LocalName == (object)id18_AlwaysBestConnected && (object) Reader.NamespaceURI == (object)id2_Item)) {
                        o.@AlwaysBestConnected = this.Read93_AlwaysBestConnectedDef(false, true);
                        paramsRead[15] = true;
                    }
                    else if (!paramsRead[16] && ((object) Reader.LocalName == (object)id19_Voucher && (object) Reader.NamespaceURI == (object)id2_Item)) {
                        o.@Voucher = this.Read94_VoucherDef(false, true);
                        paramsRead[16] = true;
                    }
                    else if (!paramsRead[17] && ((object) Reader.LocalName == (object)id20_UltraCard && (object) Reader.NamespaceURI == (object)id2_Item)) {
                        o.@UltraCard = this.Read95_UltraCardDef(false, true);
                        paramsRead[17] = true;
                    }
                    else if (!paramsRead[18] && ((object) Reader.LocalName == (object)id21_DialUpSettings && (object) Reader.NamespaceURI == (object)id2_Item)) {
                        o.@DialUpSettings = this.Read98_DialUpDef(false, true);
                        paramsRead[18] = true;
                    }
                    else if (!paramsRead[19] && ((object) Reader.LocalName == (object)id22_OwnNumber && (object) Reader.NamespaceURI == (object)id2_Item)) {
                        o.@OwnNumber = this.Read99_OwnNumberDef(false, true);
                        paramsRead[19] = true;
                    }
                    else if (!paramsRead[20] && ((object) Reader.LocalName == (object)id23_SpecialSMS && (object) Reader.NamespaceURI == (object)id2_Item)) {
                        o.@SpecialSMS = this.Read100_SpecialSMSDef(false, true);
                        paramsRead[20] = true;
                    }
                    else if (!paramsRead[21] && ((object) Reader.LocalName == (object)id24_SpecialUssd && (object) Reader.NamespaceURI == (object)id2_Item)) {
                        o.@SpecialUssd = this.Read101_SpecialUssdDef(false, true);
                        paramsRead[21] = true;
                    }
                    else if (!paramsRead[22] && ((object) Reader.LocalName == (object)id25_Registration && (object) Reader.NamespaceURI == (object)id2_Item)) {
                        o.@Registration = this.Read102_CommonRegistrationDef(false, true);
                        paramsRead[22] = true;
                    }
                    else if (!paramsRead[23] && ((object) Reader.LocalName == (object)id26_ConflictManagerType && (object) Reader.NamespaceURI == (object)id2_Item)) {
                        // ConflictManagerType is the only simple-content child of OPCO.
                        // ReadElementString takes its text and throws if the element contains
                        // child elements. Read103_L0ConflictManagerType then converts that text
                        // into the enum value.
                        o.@ConflictManagerType = this.Read103_L0ConflictManagerType(Reader.ReadElementString());
                        paramsRead[23] = true;
                    }
                    else if (!paramsRead[24] && ((object) Reader.LocalName == (object)id27_SpecialUpdates && (object) Reader.NamespaceURI == (object)id2_Item)) {
                        o.@SpecialUpdates = this.Read108_UpdatesDef(false, true);
                        paramsRead[24] = true;
                    }
                    else {
                        // An element with an unexpected name, or a second copy of a member already
                        // read, ends up here. UnknownNode consumes it and reports it together with
                        // the list of expected names, and reading continues with the next sibling.
                        UnknownNode((object)o, @":BuildVersionInfo, :OpcoData, :Features, :APNs, :DisplayNames, :UsageView, :Balance, :Misc, :Setup, :OpcoButtons, :OpcoPlugins, :SimActivation, :ReportingData, :SmsData, :HomeZone, :AlwaysBestConnected, :Voucher, :UltraCard, :DialUpSettings, :OwnNumber, :SpecialSMS, :SpecialUssd, :Registration, :ConflictManagerType, :SpecialUpdates");
                    }
                }
                else {
                    // Text, CDATA and similar content placed directly inside OPCO is consumed here
                    // in the same way, without setting any member.
                    UnknownNode((object)o, @":BuildVersionInfo, :OpcoData, :Features, :APNs, :DisplayNames, :UsageView, :Balance, :Misc, :Setup, :OpcoButtons, :OpcoPlugins, :SimActivation, :ReportingData, :SmsData, :HomeZone, :AlwaysBestConnected, :Voucher, :UltraCard, :DialUpSettings, :OwnNumber, :SpecialSMS, :SpecialUssd, :Registration, :ConflictManagerType, :SpecialUpdates");
                }
                // Moves past whitespace and comments that follow the child just handled, so the
                // loop test sees the next meaningful node.
                Reader.MoveToContent();
                // Compares the current ReaderCount with the saved snapshot and fails if the reader
                // has stopped advancing. A stuck loop therefore ends in an exception instead of
                // spinning forever.
                CheckReaderCount(ref whileIterations100, ref readerCount100);
            }
            // Consumes </OPCO> and leaves the reader on whatever follows the root element, which
            // is normally the end of the document.
            ReadEndElement();
            return o;
        }

        /// <summary>
        /// Reads the SpecialUpdates block, a container whose only content is any number of Update
        /// child elements. Each child is parsed by Read107_Update and appended in document order.
        /// The caller passes isNullable as false, so xsi:nil is not looked for and the element is
        /// always read normally. UpdatesDef has no attributes of its own.
        /// </summary>
        private global::Galrotro.Platform.UpdatesDef Read108_UpdatesDef(bool isNullable, bool checkType) {
            System.Xml.XmlQualifiedName xsiType = checkType ? GetXsiType() : null;
            bool isNull = false;
            if (isNullable) isNull = ReadNull();
            if (checkType) {
                if (xsiType == null || ((object) ((System.Xml.XmlQualifiedName)xsiType).Name == (object)id28_UpdatesDef && (object) ((System.Xml.XmlQualifiedName)xsiType).Namespace == (object)id2_Item)) {
                }
                else
                    throw CreateUnknownTypeException((System.Xml.XmlQualifiedName)xsiType);
            }
            if (isNull) return null;
            global::Galrotro.Platform.UpdatesDef o;
            o = new global::Galrotro.Platform.UpdatesDef();
            // Updates is created only if the constructor left it null. A list that the constructor
            // already prepared is kept, and items are appended to it.
            if ((object)(o.@Updates) == null) o.@Updates = new global::System.Collections.Generic.List<global::Galrotro.Platform.Update>();
            // a_0 is an alias for that same list, so the Add calls below go straight into
            // o.Updates.
            global::System.Collections.Generic.List<global::Galrotro.Platform.Update> a_0 = (global::System.Collections.Generic.List<global::Galrotro.Platform.Update>)o.@Updates;
            bool[] paramsRead = new bool[1];
            while (Reader.MoveToNextAttribute()) {
                if (!IsXmlnsAttribute(Reader.Name)) {
                    UnknownNode((object)o);
                }
            }
            Reader.MoveToElement();
            // For <SpecialUpdates/> this return hands back the pre-created empty list. Consumers
            // therefore see an empty collection rather than null when no updates are configured.
            if (Reader.IsEmptyElement) {
                Reader.Skip();
                return o;
            }
            Reader.ReadStartElement();
            Reader.MoveToContent();
            int whileIterations101 = 0;
            int readerCount101 = ReaderCount;
            while (Reader.NodeType != System.Xml.XmlNodeType.EndElement && Reader.NodeType != System.Xml.XmlNodeType.None) {
                if (Reader.NodeType == System.Xml.XmlNodeType.Element) {
                    // Update children carry no once-only flag, so every <Update> is added,
                    // identical ones included. Three <Update> elements give a list of three items
                    // in document order.
                    if (((object) Reader.LocalName == (object)id29_Update && (object) Reader.NamespaceURI == (object)id2_Item)) {
                        if ((object)(a_0) == null) Reader.Skip(); else a_0.Add(this.Read107_Update(false, true));
                    }
                    else {
                        UnknownNode((object)o, @":Update");
                    }
                }
                else {
                    UnknownNode((object)o, @":Update");
                }
                Reader.MoveToContent();
                CheckReaderCount(ref whileIterations101, ref readerCount101);
            }
            ReadEndElement();
            return o;
        }

        /// <summary>
        /// Builds one Update entry. Four attributes set scalar members: Type, Roaming and Frequency
        /// go through their enum converters, and Timeout is read as an integer. Up to five child
        /// elements then attach message and web-service definitions. The paramsRead array is shared
        /// by both phases, with slots 0 to 3 for attributes and 4 to 8 for elements. If a member is
        /// added, the slot numbers must stay in step with the branches.
        /// </summary>
        private global::Galrotro.Platform.Update Read107_Update(bool isNullable, bool checkType) {
            System.Xml.XmlQualifiedName xsiType = checkType ? GetXsiType() : null;
            bool isNull = false;
            if (isNullable) isNull = ReadNull();
            if (checkType) {
                if (xsiType == null || ((object) ((System.Xml.XmlQualifiedName)xsiType).Name == (object)id29_Update && (object) ((System.Xml.XmlQualifiedName)xsiType).Namespace == (object)id2_Item)) {
                }
                else
                    throw CreateUnknownTypeException((System.Xml.XmlQualifiedName)xsiType);
            }
            if (isNull) return null;
            global::Galrotro.Platform.Update o;
            o = new global::Galrotro.Platform.Update();
            bool[] paramsRead = new bool[9];
            while (Reader.MoveToNextAttribute()) {
                // Well-formed XML cannot repeat an attribute on one element, so the attribute
                // flags never actually reject a second copy. They only keep the slot layout
                // consistent with the element phase below.
                if (!paramsRead[0] && ((object) Reader.LocalName == (object)id30_Type && (object) Reader.NamespaceURI == (object)id2_Item)) {
                    o.@Type = this.Read104_UpdateType(Reader.Value);
                    paramsRead[0] = true;
                }
                else if (!paramsRead[1] && ((object) Reader.LocalName == (object)id31_Roaming && (object) Reader.NamespaceURI == (object)id2_Item)) {
                    o.@Roaming = this.Read105_UpdateRoaming(Reader.Value);
                    paramsRead[1] = true;
                }
                else if (!paramsRead[2] && ((object) Reader.LocalName == (object)id32_Frequency && (object) Reader.NamespaceURI == (object)id2_Item)) {
                    o.@Frequency = this.Read106_UpdateFrequency(Reader.Value);
                    paramsRead[2] = true;
                }
                else if (!paramsRead[3] && ((object) Reader.LocalName == (object)id33_Timeout && (object) Reader.NamespaceURI == (object)id2_Item)) {
                    // XmlConvert.ToInt32 parses integer text using the invariant culture. "30"
                    // gives 30 and surrounding whitespace is allowed. "30s", "3.5" or a value
                    // outside the Int32 range throws, which aborts the whole read.
                    o.@Timeout = System.Xml.XmlConvert.ToInt32(Reader.Value);
                    paramsRead[3] = true;
                }
                else if (!IsXmlnsAttribute(Reader.Name)) {
                    // Any other attribute is reported together with the four expected names. xmlns
                    // declarations are filtered out first because namespace declarations are legal
                    // on every element.
                    UnknownNode((object)o, @":Type, :Roaming, :Frequency, :Timeout");
                }
            }
            Reader.MoveToElement();
            // Attributes have already been applied when a self-closing <Update .../> returns here,
            // so an update defined only by attributes is a complete object.
            if (Reader.IsEmptyElement) {
                Reader.Skip();
                return o;
            }
            Reader.ReadStartElement();
            Reader.MoveToContent();
            int whileIterations102 = 0;
            int readerCount102 = ReaderCount;
            while (Reader.NodeType != System.Xml.XmlNodeType.EndElement && Reader.NodeType != System.Xml.XmlNodeType.None) {
                if (Reader.NodeType == System.Xml.XmlNodeType.Element) {
                    // OutSMS and InSMS are read by Read34_OutSMSDef and Read37_InSMSDef.
                    // Read37_InSMSDef also reads HomeZone's InSMS child, so changing it affects
                    // both places.
                    if (!paramsRead[4] && ((object) Reader.LocalName == (object)id34_OutSMS && (object) Reader.NamespaceURI == (object)id2_Item)) {
                        o.@OutSms = this.Read34_OutSMSDef(false, true);
                        paramsRead[4] = true;
                    }
                    else if (!paramsRead[5] && ((object) Reader.LocalName == (object)id35_InSMS && (object) Reader.NamespaceURI == (object)id2_Item)) {
                        o.@InSms = this.Read37_InSMSDef(false, true);
                        paramsRead[5] = true;
                    }
                    else if (!paramsRead[6] && ((object) Reader.LocalName == (object)id36_OutUssd && (object) Reader.NamespaceURI == (object)id2_Item)) {
                        o.@OutUssd = this.Read26_OutUssdDef(false, true);
                        paramsRead[6] = true;
                    }
                    else if (!paramsRead[7] && ((object) Reader.LocalName == (object)id37_InUssd && (object) Reader.NamespaceURI == (object)id2_Item)) {
                        o.@InUssd = this.Read33_InUssdDef(false, true);
                        paramsRead[7] = true;
                    }
                    else if (!paramsRead[8] && ((object) Reader.LocalName == (object)id38_WsCall && (object) Reader.NamespaceURI == (object)id2_Item)) {
                        // WsCall is read by Read41_WsCallDef, which also accepts repeated WsInput
                        // and WsOutput parameter children.
                        o.@WsCall = this.Read41_WsCallDef(false, true);
                        paramsRead[8] = true;
                    }
                    else {
                        UnknownNode((object)o, @":OutSMS, :InSMS, :OutUssd, :InUssd, :WsCall");
                    }
                }
                else {
                    UnknownNode((object)o, @":OutSMS, :InSMS, :OutUssd, :InUssd, :WsCall");
                }
                Reader.MoveToContent();
                CheckReaderCount(ref whileIterations102, ref readerCount102);
            }
            ReadEndElement();
            return o;
        }

        /// <summary>
        /// Reads a quality-of-service block. The Algorithm attribute goes through
        /// Read89_L0QosAlgorithm, and the children are four integer elements, two server
        /// definitions and two file names. MainServer and BackupServer are both read by
        /// Read84_AnchorPointDef, so they have the same shape and differ only in element name.
        /// Members that are not present keep their constructor defaults.
        /// </summary>
        private global::Galrotro.Platform.OPCO.QosDef Read90_QosDef(bool isNullable, bool checkType) {
            System.Xml.XmlQualifiedName xsiType = checkType ? GetXsiType() : null;
            bool isNull = false;
            if (isNullable) isNull = ReadNull();
            if (checkType) {
                if (xsiType == null || ((object) ((System.Xml.XmlQualifiedName)xsiType).Name == (object)id149_QosDef && (object) ((System.Xml.XmlQualifiedName)xsiType).Namespace == (object)id2_Item)) {
                }
                else
                    throw CreateUnknownTypeException((System.Xml.XmlQualifiedName)xsiType);
            }
            if (isNull) return null;
            global::Galrotro.Platform.OPCO.QosDef o;
            o = new global::Galrotro.Platform.OPCO.QosDef();
            bool[] paramsRead = new bool[9];
            while (Reader.MoveToNextAttribute()) {
                // Algorithm is the only attribute. Its text must be exactly None or Sfr.
                if (!paramsRead[0] && ((object) Reader.LocalName == (object)id134_Algorithm && (object) Reader.NamespaceURI == (object)id2_Item)) {
                    o.@Algorithm = this.Read89_L0QosAlgorithm(Reader.Value);
                    paramsRead[0] = true;
                }
                else if (!IsXmlnsAttribute(Reader.Name)) {
                    UnknownNode((object)o, @":Algorithm");
                }
            }
            Reader.MoveToElement();
            if (Reader.IsEmptyElement) {
                Reader.Skip();
                return o;
            }
            Reader.ReadStartElement();
            Reader.MoveToContent();
            int whileIterations103 = 0;
            int readerCount103 = ReaderCount;
            while (Reader.NodeType != System.Xml.XmlNodeType.EndElement && Reader.NodeType != System.Xml.XmlNodeType.None) {
                if (Reader.NodeType == System.Xml.XmlNodeType.Element) {
                    if (!paramsRead[1] && ((object) Reader.LocalName == (object)id150_Wwan2WlanBandwidth && (object) Reader.NamespaceURI == (object)id2_Item)) {
                        // The bandwidth and timeout elements hold plain integer text, so
                        // <SuccessTimeout>15</SuccessTimeout> stores 15. An empty element gives an
                        // empty string, which ToInt32 rejects with a FormatException.
                        o.@Wwan2WlanBandwidth = System.Xml.XmlConvert.ToInt32(Reader.ReadElementString());
                        paramsRead[1] = true;
                    }
                    else if (!paramsRead[2] && ((object) Reader.LocalName == (object)id151_Wlan2WwanBandwidth && (object) Reader.NamespaceURI == (object)id2_Item)) {
                        o.@Wlan2WwanBandwidth = System.Xml.XmlConvert.ToInt32(Reader.ReadElementString());
                        paramsRead[2] = true;
                    }
                    else if (!paramsRead[3] && ((object) Reader.LocalName == (object)id152_SuccessTimeout && (object) Reader.NamespaceURI == (object)id2_Item)) {
                        o.@SuccessTimeout = System.Xml.XmlConvert.ToInt32(Reader.ReadElementString());
                        paramsRead[3] = true;
                    }
                    else if (!paramsRead[4] && ((object) Reader.LocalName == (object)id141_FailureTimeout && (object) Reader.NamespaceURI == (object)id2_Item)) {
                        o.@FailureTimeout = System.Xml.XmlConvert.ToInt32(Reader.ReadElementString());
                        paramsRead[4] = true;
                    }
                    else if (!paramsRead[5] && ((object) Reader.LocalName == (object)id153_MainServer && (object) Reader.NamespaceURI == (object)id2_Item)) {
                        // The main and backup servers are filled independently. Leaving out
                        // BackupServer leaves that member at its default and does not affect
                        // MainServer.
                        o.@MainServer = this.Read84_AnchorPointDef(false, true);
                        paramsRead[5] = true;
                    }
                    else if (!paramsRead[6] && ((object) Reader.LocalName == (object)id154_BackupServer && (object) Reader.NamespaceURI == (object)id2_Item)) {
                        o.@BackupServer = this.Read84_AnchorPointDef(false, true);
                        paramsRead[6] = true;
                    }
                    else if (!paramsRead[7] && ((object) Reader.LocalName == (object)id155_MainServerFile && (object) Reader.NamespaceURI == (object)id2_Item)) {
                        // File names are stored as the raw element text, with no trimming and no
                        // checks on the path.
                        o.@MainServerFile = Reader.ReadElementString();
                        paramsRead[7] = true;
                    }
                    else if (!paramsRead[8] && ((object) Reader.LocalName == (object)id156_BackupServerFile && (object) Reader.NamespaceURI == (object)id2_Item)) {
                        o.@BackupServerFile = Reader.ReadElementString();
                        paramsRead[8] = true;
                    }
                    else {
                        UnknownNode((object)o, @":Wwan2WlanBandwidth, :Wlan2WwanBandwidth, :SuccessTimeout, :FailureTimeout, :MainServer, :BackupServer, :MainServerFile, :BackupServerFile");
                    }
                }
                else {
                    UnknownNode((object)o, @":Wwan2WlanBandwidth, :Wlan2WwanBandwidth, :SuccessTimeout, :FailureTimeout, :MainServer, :BackupServer, :MainServerFile, :BackupServerFile");
                }
                Reader.MoveToContent();
                CheckReaderCount(ref whileIterations103, ref readerCount103);
            }
            ReadEndElement();
            return o;
        }

        /// <summary>
        /// Maps the Algorithm text to L0QosAlgorithm by exact, case-sensitive match. "Sfr" gives
        /// Sfr, while "sfr" or " Sfr" throws through CreateUnknownConstantException and ends the
        /// read.
        /// </summary>
        private global::Galrotro.Base.Contracts.L0QosAlgorithm Read89_L0QosAlgorithm(string s) {
            switch (s) {
                case @"None": return global::Galrotro.Base.Contracts.L0QosAlgorithm.@None;
                case @"Sfr": return global::Galrotro.Base.Contracts.L0QosAlgorithm.@Sfr;
                default: throw CreateUnknownConstantException(s, typeof(global::Galrotro.Base.Contracts.L0QosAlgorithm));
            }
        }

        /// <summary>
        /// Reads roaming-specific settings: two anchor points read by the shared
        /// Read84_AnchorPointDef, and a Modules block read by Read87_ServiceModules. The element
        /// has no attributes, so any attribute on it is reported as unknown.
        /// </summary>
        private global::Galrotro.Platform.OPCO.RoamingSpecificDef Read88_RoamingSpecificDef(bool isNullable, bool checkType) {
            System.Xml.XmlQualifiedName xsiType = checkType ? GetXsiType() : null;
            bool isNull = false;
            if (isNullable) isNull = ReadNull();
            if (checkType) {
                if (xsiType == null || ((object) ((System.Xml.XmlQualifiedName)xsiType).Name == (object)id157_RoamingSpecificDef && (object) ((System.Xml.XmlQualifiedName)xsiType).Namespace == (object)id2_Item)) {
                }
                else
                    throw CreateUnknownTypeException((System.Xml.XmlQualifiedName)xsiType);
            }
            if (isNull) return null;
            global::Galrotro.Platform.OPCO.RoamingSpecificDef o;
            o = new global::Galrotro.Platform.OPCO.RoamingSpecificDef();
            bool[] paramsRead = new bool[3];
            while (Reader.MoveToNextAttribute()) {
                if (!IsXmlnsAttribute(Reader.Name)) {
                    UnknownNode((object)o);
                }
            }
            Reader.MoveToElement();
            if (Reader.IsEmptyElement) {
                Reader.Skip();
                return o;
            }
            Reader.ReadStartElement();
            Reader.MoveToContent();
            int whileIterations104 = 0;
            int readerCount104 = ReaderCount;
            while (Reader.NodeType != System.Xml.XmlNodeType.EndElement && Reader.NodeType != System.Xml.XmlNodeType.None) {
                if (Reader.NodeType == System.Xml.XmlNodeType.Element) {
                    if (!paramsRead[0] && ((object) Reader.LocalName == (object)id158_AnchorPoint1 && (object) Reader.NamespaceURI == (object)id2_Item)) {
                        // AnchorPoint1 and AnchorPoint2 are independent. Either one may be
                        // missing, which leaves that member at its default.
                        o.@AnchorPoint1 = this.Read84_AnchorPointDef(false, true);
                        paramsRead[0] = true;
                    }
                    else if (!paramsRead[1] && ((object) Reader.LocalName == (object)id159_AnchorPoint2 && (object) Reader.NamespaceURI == (object)id2_Item)) {
                        o.@AnchorPoint2 = this.Read84_AnchorPointDef(false, true);
                        paramsRead[1] = true;
                    }
                    else if (!paramsRead[2] && ((object) Reader.LocalName == (object)id160_Modules && (object) Reader.NamespaceURI == (object)id2_Item)) {
                        o.@Modules = this.Read87_ServiceModules(false, true);
                        paramsRead[2] = true;
                    }
                    else {
                        UnknownNode((object)o, @":AnchorPoint1, :AnchorPoint2, :Modules");
                    }
                }
                else {
                    UnknownNode((object)o, @":AnchorPoint1, :AnchorPoint2, :Modules");
                }
                Reader.MoveToContent();
                CheckReaderCount(ref whileIterations104, ref readerCount104);
            }
            ReadEndElement();
            return o;
        }

        /// <summary>
        /// Collects the Module children into Modules in document order, each parsed by
        /// Read86_ServiceModule. Any other child is reported and skipped. The list exists even for
        /// &lt;Modules/&gt;, so consumers get an empty list rather than null.
        /// </summary>
        private global::Galrotro.Platform.OPCO.ServiceModules Read87_ServiceModules(bool isNullable, bool checkType) {
            System.Xml.XmlQualifiedName xsiType = checkType ? GetXsiType() : null;
            bool isNull = false;
            if (isNullable) isNull = ReadNull();
            if (checkType) {
                if (xsiType == null || ((object) ((System.Xml.XmlQualifiedName)xsiType).Name == (object)id161_ServiceModules && (object) ((System.Xml.XmlQualifiedName)xsiType).Namespace == (object)id2_Item)) {
                }
                else
                    throw CreateUnknownTypeException((System.Xml.XmlQualifiedName)xsiType);
            }
            if (isNull) return null;
            global::Galrotro.Platform.OPCO.ServiceModules o;
            o = new global::Galrotro.Platform.OPCO.ServiceModules();
            // The list is created before the empty-element check below, which is why a
            // self-closing Modules element still yields a non-null, empty list.
            if ((object)(o.@Modules) == null) o.@Modules = new global::System.Collections.Generic.List<global::Galrotro.Platform.OPCO.ServiceModule>();
            global::System.Collections.Generic.List<global::Galrotro.Platform.OPCO.ServiceModule> a_0 = (global::System.Collections.Generic.List<global::Galrotro.Platform.OPCO.ServiceModule>)o.@Modules;
            bool[] paramsRead = new bool[1];
            while (Reader.MoveToNextAttribute()) {
                if (!IsXmlnsAttribute(Reader.Name)) {
                    UnknownNode((object)o);
                }
            }
            Reader.MoveToElement();
            if (Reader.IsEmptyElement) {
                Reader.Skip();
                return o;
            }
            Reader.ReadStartElement();
            Reader.MoveToContent();
            int whileIterations105 = 0;
            int readerCount105 = ReaderCount;
            while (Reader.NodeType != System.Xml.XmlNodeType.EndElement && Reader.NodeType != System.Xml.XmlNodeType.None) {
                if (Reader.NodeType == System.Xml.XmlNodeType.Element) {
                    // The child name tested is Module, not ServiceModule. ServiceModule is the
                    // item name used by the ServiceModules wrapper inside
                    // Read58_StatusViewSettings.
                    if (((object) Reader.LocalName == (object)id162_Module && (object) Reader.NamespaceURI == (object)id2_Item)) {
                        if ((object)(a_0) == null) Reader.Skip(); else a_0.Add(this.Read86_ServiceModule(false, true));
                    }
                    else {
                        UnknownNode((object)o, @":Module");
                    }
                }
                else {
                    UnknownNode((object)o, @":Module");
                }
                Reader.MoveToContent();
                CheckReaderCount(ref whileIterations105, ref readerCount105);
            }
            ReadEndElement();
            return o;
        }

        /// <summary>
        /// Builds one service module purely from attributes: Bearer, Visible, Enabled, Index and
        /// Expanded. The Bearer attribute fills ModuleType through Read59_RankModuleType, the same
        /// hashtable-backed converter used for RankModuleSetting. Child elements carry nothing
        /// here; any that appear are reported and skipped.
        /// </summary>
        private global::Galrotro.Platform.OPCO.ServiceModule Read86_ServiceModule(bool isNullable, bool checkType) {
            System.Xml.XmlQualifiedName xsiType = checkType ? GetXsiType() : null;
            bool isNull = false;
            if (isNullable) isNull = ReadNull();
            if (checkType) {
                if (xsiType == null || ((object) ((System.Xml.XmlQualifiedName)xsiType).Name == (object)id163_ServiceModule && (object) ((System.Xml.XmlQualifiedName)xsiType).Namespace == (object)id2_Item)) {
                }
                else
                    throw CreateUnknownTypeException((System.Xml.XmlQualifiedName)xsiType);
            }
            if (isNull) return null;
            global::Galrotro.Platform.OPCO.ServiceModule o;
            o = new global::Galrotro.Platform.OPCO.ServiceModule();
            bool[] paramsRead = new bool[5];
            while (Reader.MoveToNextAttribute()) {
                // Slots 0 to 4 cover every member. No member is mapped to an element, so the
                // element loop below only ever reports unknown content.
                if (!paramsRead[0] && ((object) Reader.LocalName == (object)id164_Bearer && (object) Reader.NamespaceURI == (object)id2_Item)) {
                    // Because Read59_RankModuleType goes through ToEnum, Bearer may name several
                    // members separated by spaces. For example, Bearer="LAN WWAN" stores LAN and
                    // WWAN ORed together.
                    o.@ModuleType = this.Read59_RankModuleType(Reader.Value);
                    paramsRead[0] = true;
                }
                else if (!paramsRead[1] && ((object) Reader.LocalName == (object)id165_Visible && (object) Reader.NamespaceURI == (object)id2_Item)) {
                    o.@Visible = this.Read85_L0ModuleVisibility(Reader.Value);
                    paramsRead[1] = true;
                }
                else if (!paramsRead[2] && ((object) Reader.LocalName == (object)id40_Enabled && (object) Reader.NamespaceURI == (object)id2_Item)) {
                    // Enabled and Expanded use XmlConvert.ToBoolean, which accepts only true,
                    // false, 1 or 0, in lower case. "True" or "yes" throws a FormatException.
                    o.@Enabled = System.Xml.XmlConvert.ToBoolean(Reader.Value);
                    paramsRead[2] = true;
                }
                else if (!paramsRead[3] && ((object) Reader.LocalName == (object)id166_Index && (object) Reader.NamespaceURI == (object)id2_Item)) {
                    // Index is a plain integer with no range check here, so negative values such
                    // as -1 are accepted as they stand.
                    o.@Index = System.Xml.XmlConvert.ToInt32(Reader.Value);
                    paramsRead[3] = true;
                }
                else if (!paramsRead[4] && ((object) Reader.LocalName == (object)id167_Expanded && (object) Reader.NamespaceURI == (object)id2_Item)) {
                    o.@Expanded = System.Xml.XmlConvert.ToBoolean(Reader.Value);
                    paramsRead[4] = true;
                }
                else if (!IsXmlnsAttribute(Reader.Name)) {
                    UnknownNode((object)o, @":Bearer, :Visible, :Enabled, :Index, :Expanded");
                }
            }
            Reader.MoveToElement();
            if (Reader.IsEmptyElement) {
                Reader.Skip();
                return o;
            }
            Reader.ReadStartElement();
            Reader.MoveToContent();
            int whileIterations106 = 0;
            int readerCount106 = ReaderCount;
            while (Reader.NodeType != System.Xml.XmlNodeType.EndElement && Reader.NodeType != System.Xml.XmlNodeType.None) {
                if (Reader.NodeType == System.Xml.XmlNodeType.Element) {
                    // The empty list of expected names tells UnknownNode that no child element is
                    // valid here.
                    UnknownNode((object)o, @"");
                }
                else {
                    UnknownNode((object)o, @"");
                }
                Reader.MoveToContent();
                CheckReaderCount(ref whileIterations106, ref readerCount106);
            }
            ReadEndElement();
            return o;
        }

        /// <summary>
        /// Maps the Visible attribute to L0ModuleVisibility. Only Inherit, WhenConnected and
        /// Prohibited are accepted, spelled exactly as shown.
        /// </summary>
        private global::Galrotro.Base.Contracts.L0ModuleVisibility Read85_L0ModuleVisibility(string s) {
            switch (s) {
                case @"Inherit": return global::Galrotro.Base.Contracts.L0ModuleVisibility.@Inherit;
                case @"WhenConnected": return global::Galrotro.Base.Contracts.L0ModuleVisibility.@WhenConnected;
                case @"Prohibited": return global::Galrotro.Base.Contracts.L0ModuleVisibility.@Prohibited;
                default: throw CreateUnknownConstantException(s, typeof(global::Galrotro.Base.Contracts.L0ModuleVisibility));
            }
        }

        /// <summary>
        /// Reads five boolean switches, VpnGlobal, WWAN, WebSessions, PreferredWlan and OtherWlan,
        /// each from the text of its own child element. An element that is left out keeps the
        /// constructor default. An element that is present must hold true, false, 1 or 0.
        /// </summary>
        private global::Galrotro.Platform.OPCO.AutoVpnDef Read83_AutoVpnDef(bool isNullable, bool checkType) {
            System.Xml.XmlQualifiedName xsiType = checkType ? GetXsiType() : null;
            bool isNull = false;
            if (isNullable) isNull = ReadNull();
            if (checkType) {
                if (xsiType == null || ((object) ((System.Xml.XmlQualifiedName)xsiType).Name == (object)id168_AutoVpnDef && (object) ((System.Xml.XmlQualifiedName)xsiType).Namespace == (object)id2_Item)) {
                }
                else
                    throw CreateUnknownTypeException((System.Xml.XmlQualifiedName)xsiType);
            }
            if (isNull) return null;
            global::Galrotro.Platform.OPCO.AutoVpnDef o;
            o = new global::Galrotro.Platform.OPCO.AutoVpnDef();
            bool[] paramsRead = new bool[5];
            while (Reader.MoveToNextAttribute()) {
                if (!IsXmlnsAttribute(Reader.Name)) {
                    UnknownNode((object)o);
                }
            }
            Reader.MoveToElement();
            if (Reader.IsEmptyElement) {
                Reader.Skip();
                return o;
            }
            Reader.ReadStartElement();
            Reader.MoveToContent();
            int whileIterations107 = 0;
            int readerCount107 = ReaderCount;
            while (Reader.NodeType != System.Xml.XmlNodeType.EndElement && Reader.NodeType != System.Xml.XmlNodeType.None) {
                if (Reader.NodeType == System.Xml.XmlNodeType.Element) {
                    if (!paramsRead[0] && ((object) Reader.LocalName == (object)id169_VpnGlobal && (object) Reader.NamespaceURI == (object)id2_Item)) {
                        o.@VpnGlobal = System.Xml.XmlConvert.ToBoolean(Reader.ReadElementString());
                        paramsRead[0] = true;
                    }
                    else if (!paramsRead[1] && ((object) Reader.LocalName == (object)id170_WWAN && (object) Reader.NamespaceURI == (object)id2_Item)) {
                        // <WWAN>1</WWAN> sets WWAN to true. <WWAN/> yields empty text, which
                        // ToBoolean rejects, so an empty switch element stops the read instead of
                        // meaning false.
                        o.@WWAN = System.Xml.XmlConvert.ToBoolean(Reader.ReadElementString());
                        paramsRead[1] = true;
                    }
                    else if (!paramsRead[2] && ((object) Reader.LocalName == (object)id171_WebSessions && (object) Reader.NamespaceURI == (object)id2_Item)) {
                        o.@WebSessions = System.Xml.XmlConvert.ToBoolean(Reader.ReadElementString());
                        paramsRead[2] = true;
                    }
                    else if (!paramsRead[3] && ((object) Reader.LocalName == (object)id172_PreferredWlan && (object) Reader.NamespaceURI == (object)id2_Item)) {
                        o.@PreferredWlan = System.Xml.XmlConvert.ToBoolean(Reader.ReadElementString());
                        paramsRead[3] = true;
                    }
                    else if (!paramsRead[4] && ((object) Reader.LocalName == (object)id173_OtherWlan && (object) Reader.NamespaceURI == (object)id2_Item)) {
                        o.@OtherWlan = System.Xml.XmlConvert.ToBoolean(Reader.ReadElementString());
                        paramsRead[4] = true;
                    }
                    else {
                        UnknownNode((object)o, @":VpnGlobal, :WWAN, :WebSessions, :PreferredWlan, :OtherWlan");
                    }
                }
                else {
                    UnknownNode((object)o, @":VpnGlobal, :WWAN, :WebSessions, :PreferredWlan, :OtherWlan");
                }
                Reader.MoveToContent();
                CheckReaderCount(ref whileIterations107, ref readerCount107);
            }
            ReadEndElement();
            return o;
        }

        /// <summary>
        /// Reads the switching-behaviour block from seventeen child elements. Most are booleans;
        /// PreventWhenNew and StepDownPeriod are integers, and four members take enum values.
        /// PreventWhenIpv4 uses L0PreventMode, whose text is a capitalised True, False or Prompt,
        /// while the neighbouring PreventWhen booleans take XmlConvert's lower-case true or false.
        /// The two spellings are not interchangeable. SwitchingMode and OnButtonSwitchingMode share
        /// Read80_SwitchingBehaviourMode.
        /// </summary>
        private global::Galrotro.Platform.OPCO.SwitchingBehaviourDef Read82_SwitchingBehaviourDef(bool isNullable, bool checkType) {
            System.Xml.XmlQualifiedName xsiType = checkType ? GetXsiType() : null;
            bool isNull = false;
            if (isNullable) isNull = ReadNull();
            if (checkType) {
                if (xsiType == null || ((object) ((System.Xml.XmlQualifiedName)xsiType).Name == (object)id174_SwitchingBehaviourDef && (object) ((System.Xml.XmlQualifiedName)xsiType).Namespace == (object)id2_Item)) {
                }
                else
                    throw CreateUnknownTypeException((System.Xml.XmlQualifiedName)xsiType);
            }
            if (isNull) return null;
            global::Galrotro.Platform.OPCO.SwitchingBehaviourDef o;
            o = new global::Galrotro.Platform.OPCO.SwitchingBehaviourDef();
            // Seventeen slots, one for each child element in branch order. The element has no
            // attribute-mapped members, so no slot is set in the attribute pass.
            bool[] paramsRead = new bool[17];
            while (Reader.MoveToNextAttribute()) {
                if (!IsXmlnsAttribute(Reader.Name)) {
                    UnknownNode((object)o);
                }
            }
            Reader.MoveToElement();
            if (Reader.IsEmptyElement) {
                Reader.Skip();
                return o;
            }
            Reader.ReadStartElement();
            Reader.MoveToContent();
            int whileIterations108 = 0;
            int readerCount108 = ReaderCount;
            while (Reader.NodeType != System.Xml.XmlNodeType.EndElement && Reader.NodeType != System.Xml.XmlNodeType.None) {
                if (Reader.NodeType == System.Xml.XmlNodeType.Element) {
                    if (!paramsRead[0] && ((object) Reader.LocalName == (object)id175_PreventWhenRoaming && (object) Reader.NamespaceURI == (object)id2_Item)) {
                        o.@PreventWhenRoaming = System.Xml.XmlConvert.ToBoolean(Reader.ReadElementString());
                        paramsRead[0] = true;
                    }
                    else if (!paramsRead[1] && ((object) Reader.LocalName == (object)id176_PreventWhenWebSessions && (object) Reader.NamespaceURI == (object)id2_Item)) {
                        o.@PreventWhenWebSessions = System.Xml.XmlConvert.ToBoolean(Reader.ReadElementString());
                        paramsRead[1] = true;
                    }
                    else if (!paramsRead[2] && ((object) Reader.LocalName == (object)id177_PreventWhenVpn && (object) Reader.NamespaceURI == (object)id2_Item)) {
                        o.@PreventWhenVpn = System.Xml.XmlConvert.ToBoolean(Reader.ReadElementString());
                        paramsRead[2] = true;
                    }
                    else if (!paramsRead[3] && ((object) Reader.LocalName == (object)id178_PreventWhenBusy && (object) Reader.NamespaceURI == (object)id2_Item)) {
                        o.@PreventWhenBusy = System.Xml.XmlConvert.ToBoolean(Reader.ReadElementString());
                        paramsRead[3] = true;
                    }
                    else if (!paramsRead[4] && ((object) Reader.LocalName == (object)id179_PreventWhenIpv4 && (object) Reader.NamespaceURI == (object)id2_Item)) {
                        // Here <PreventWhenIpv4>True</PreventWhenIpv4> is valid and "true" throws,
                        // which is the reverse of the boolean elements around it.
                        o.@PreventWhenIpv4 = this.Read79_L0PreventMode(Reader.ReadElementString());
                        paramsRead[4] = true;
                    }
                    else if (!paramsRead[5] && ((object) Reader.LocalName == (object)id180_PreventWhenNew && (object) Reader.NamespaceURI == (object)id2_Item)) {
                        // PreventWhenNew is an integer, not a flag:
                        // <PreventWhenNew>2</PreventWhenNew> stores 2.
                        o.@PreventWhenNew = System.Xml.XmlConvert.ToInt32(Reader.ReadElementString());
                        paramsRead[5] = true;
                    }
                    else if (!paramsRead[6] && ((object) Reader.LocalName == (object)id181_SwitchingMode && (object) Reader.NamespaceURI == (object)id2_Item)) {
                        o.@SwitchingMode = this.Read80_SwitchingBehaviourMode(Reader.ReadElementString());
                        paramsRead[6] = true;
                    }
                    else if (!paramsRead[7] && ((object) Reader.LocalName == (object)id182_OnButtonSwitchingMode && (object) Reader.NamespaceURI == (object)id2_Item)) {
                        // OnButtonSwitchingMode accepts the same three names as SwitchingMode:
                        // Prompt, Manual or Auto.
                        o.@OnButtonSwitchingMode = this.Read80_SwitchingBehaviourMode(Reader.ReadElementString());
                        paramsRead[7] = true;
                    }
                    else if (!paramsRead[8] && ((object) Reader.LocalName == (object)id183_RememberOnButtonMode && (object) Reader.NamespaceURI == (object)id2_Item)) {
                        o.@RememberOnButtonMode = System.Xml.XmlConvert.ToBoolean(Reader.ReadElementString());
                        paramsRead[8] = true;
                    }
                    else if (!paramsRead[9] && ((object) Reader.LocalName == (object)id184_SuspendMethod && (object) Reader.NamespaceURI == (object)id2_Item)) {
                        // SuspendMethod goes through Read81_L0AbcSuspendMethod and must be
                        // StepDown, Manual or SpecialManual.
                        o.@SuspendMethod = this.Read81_L0AbcSuspendMethod(Reader.ReadElementString());
                        paramsRead[9] = true;
                    }
                    else if (!paramsRead[10] && ((object) Reader.LocalName == (object)id185_StepDownPeriod && (object) Reader.NamespaceURI == (object)id2_Item)) {
                        // StepDownPeriod is stored as read. No unit conversion or minimum is
                        // applied at this stage.
                        o.@StepDownPeriod = System.Xml.XmlConvert.ToInt32(Reader.ReadElementString());
                        paramsRead[10] = true;
                    }
                    else if (!paramsRead[11] && ((object) Reader.LocalName == (object)id186_AutoDisconnectManual && (object) Reader.NamespaceURI == (object)id2_Item)) {
                        o.@AutoDisconnectManual = System.Xml.XmlConvert.ToBoolean(Reader.ReadElementString());
                        paramsRead[11] = true;
                    }
                    else if (!paramsRead[12] && ((object) Reader.LocalName == (object)id187_HasSpecialModeChange && (object) Reader.NamespaceURI == (object)id2_Item)) {
                        o.@HasSpecialModeChange = System.Xml.XmlConvert.ToBoolean(Reader.ReadElementString());
                        paramsRead[12] = true;
                    }
                    else if (!paramsRead[13] && ((object) Reader.LocalName == (object)id188_PromptWhenRoaming && (object) Reader.NamespaceURI == (object)id2_Item)) {
                        o.@PromptWhenRoaming = System.Xml.XmlConvert.ToBoolean(Reader.ReadElementString());
                        paramsRead[13] = true;
                    }
                    else if (!paramsRead[14] && ((object) Reader.LocalName == (object)id189_PromptWhenWebSessions && (object) Reader.NamespaceURI == (object)id2_Item)) {
                        o.@PromptWhenWebSessions = System.Xml.XmlConvert.ToBoolean(Reader.ReadElementString());
                        paramsRead[14] = true;
                    }
                    else if (!paramsRead[15] && ((object) Reader.LocalName == (object)id190_PromptWhenVpn && (object) Reader.NamespaceURI == (object)id2_Item)) {
                        o.@PromptWhenVpn = System.Xml.XmlConvert.ToBoolean(Reader.ReadElementString());
                        paramsRead[15] = true;
                    }
                    else if (!paramsRead[16] && ((object) Reader.LocalName == (object)id191_PromptWhenBusy && (object) Reader.NamespaceURI == (object)id2_Item)) {
                        o.@PromptWhenBusy = System.Xml.XmlConvert.ToBoolean(Reader.ReadElementString());
                        paramsRead[16] = true;
                    }
                    else {
                        // Seventeen names are listed, matching the seventeen flag slots in the
                        // same order.
                        UnknownNode((object)o, @":PreventWhenRoaming, :PreventWhenWebSessions, :PreventWhenVpn, :PreventWhenBusy, :PreventWhenIpv4, :PreventWhenNew, :SwitchingMode, :OnButtonSwitchingMode, :RememberOnButtonMode, :SuspendMethod, :StepDownPeriod, :AutoDisconnectManual, :HasSpecialModeChange, :PromptWhenRoaming, :PromptWhenWebSessions, :PromptWhenVpn, :PromptWhenBusy");
                    }
                }
                else {
                    UnknownNode((object)o, @":PreventWhenRoaming, :PreventWhenWebSessions, :PreventWhenVpn, :PreventWhenBusy, :PreventWhenIpv4, :PreventWhenNew, :SwitchingMode, :OnButtonSwitchingMode, :RememberOnButtonMode, :SuspendMethod, :StepDownPeriod, :AutoDisconnectManual, :HasSpecialModeChange, :PromptWhenRoaming, :PromptWhenWebSessions, :PromptWhenVpn, :PromptWhenBusy");
                }
                Reader.MoveToContent();
                CheckReaderCount(ref whileIterations108, ref readerCount108);
            }
            ReadEndElement();
            return o;
        }

        /// <summary>
        /// Maps SuspendMethod text to L0AbcSuspendMethod by exact match. The "Manual" accepted here
        /// and the "Manual" accepted by Read80_SwitchingBehaviourMode belong to separate enums,
        /// even though they are spelled the same.
        /// </summary>
        private global::Galrotro.Base.Contracts.L0AbcSuspendMethod Read81_L0AbcSuspendMethod(string s) {
            switch (s) {
                case @"StepDown": return global::Galrotro.Base.Contracts.L0AbcSuspendMethod.@StepDown;
                case @"Manual": return global::Galrotro.Base.Contracts.L0AbcSuspendMethod.@Manual;
                case @"SpecialManual": return global::Galrotro.Base.Contracts.L0AbcSuspendMethod.@SpecialManual;
                default: throw CreateUnknownConstantException(s, typeof(global::Galrotro.Base.Contracts.L0AbcSuspendMethod));
            }
        }

        /// <summary>
        /// Maps Prompt, Manual or Auto to SwitchingBehaviourMode. It serves both switching-mode
        /// elements of SwitchingBehaviourDef, so adding a name here makes it valid for both.
        /// </summary>
        private global::Galrotro.Data.SwitchingBehaviourMode Read80_SwitchingBehaviourMode(string s) {
            switch (s) {
                case @"Prompt": return global::Galrotro.Data.SwitchingBehaviourMode.@Prompt;
                case @"Manual": return global::Galrotro.Data.SwitchingBehaviourMode.@Manual;
                case @"Auto": return global::Galrotro.Data.SwitchingBehaviourMode.@Auto;
                default: throw CreateUnknownConstantException(s, typeof(global::Galrotro.Data.SwitchingBehaviourMode));
            }
        }

        /// <summary>
        /// Three-valued prevent mode: the literal texts False, True and Prompt, capitalised, map to
        /// the enum members of the same name. Lower-case true and the digit 1 are not accepted.
        /// </summary>
        private global::Galrotro.Base.Contracts.L0PreventMode Read79_L0PreventMode(string s) {
            switch (s) {
                case @"False": return global::Galrotro.Base.Contracts.L0PreventMode.@False;
                case @"True": return global::Galrotro.Base.Contracts.L0PreventMode.@True;
                case @"Prompt": return global::Galrotro.Base.Contracts.L0PreventMode.@Prompt;
                default: throw CreateUnknownConstantException(s, typeof(global::Galrotro.Base.Contracts.L0PreventMode));
            }
        }

        /// <summary>
        /// Collects PreferredWlan child elements into PreferredWlanList in document order, using
        /// Read77_PreferredWlan. The name PreferredWlan is the same string AutoVpnDef uses for its
        /// boolean element, so which reader handles it depends only on the parent being read.
        /// </summary>
        private global::Galrotro.Platform.PreferredWlans Read78_PreferredWlans(bool isNullable, bool checkType) {
            System.Xml.XmlQualifiedName xsiType = checkType ? GetXsiType() : null;
            bool isNull = false;
            if (isNullable) isNull = ReadNull();
            if (checkType) {
                if (xsiType == null || ((object) ((System.Xml.XmlQualifiedName)xsiType).Name == (object)id192_PreferredWlans && (object) ((System.Xml.XmlQualifiedName)xsiType).Namespace == (object)id2_Item)) {
                }
                else
                    throw CreateUnknownTypeException((System.Xml.XmlQualifiedName)xsiType);
            }
            if (isNull) return null;
            global::Galrotro.Platform.PreferredWlans o;
            o = new global::Galrotro.Platform.PreferredWlans();
            // The list exists before any child is read, so <PreferredWlans/> gives an empty list.
            if ((object)(o.@PreferredWlanList) == null) o.@PreferredWlanList = new global::System.Collections.Generic.List<global::Galrotro.Platform.PreferredWlan>();
            global::System.Collections.Generic.List<global::Galrotro.Platform.PreferredWlan> a_0 = (global::System.Collections.Generic.List<global::Galrotro.Platform.PreferredWlan>)o.@PreferredWlanList;
            bool[] paramsRead = new bool[1];
            while (Reader.MoveToNextAttribute()) {
                if (!IsXmlnsAttribute(Reader.Name)) {
                    UnknownNode((object)o);
                }
            }
            Reader.MoveToElement();
            if (Reader.IsEmptyElement) {
                Reader.Skip();
                return o;
            }
            Reader.ReadStartElement();
            Reader.MoveToContent();
            int whileIterations109 = 0;
            int readerCount109 = ReaderCount;
            while (Reader.NodeType != System.Xml.XmlNodeType.EndElement && Reader.NodeType != System.Xml.XmlNodeType.None) {
                if (Reader.NodeType == System.Xml.XmlNodeType.Element) {
                    // Only PreferredWlan children count. Anything else inside PreferredWlans, text
                    // included, is reported and skipped without touching the list.
                    if (((object) Reader.LocalName == (object)id172_PreferredWlan && (object) Reader.NamespaceURI == (object)id2_Item)) {
                        if ((object)(a_0) == null) Reader.Skip(); else a_0.Add(this.Read77_PreferredWlan(false, true));
                    }
                    else {
                        UnknownNode((object)o, @":PreferredWlan");
                    }
                }
                else {
                    UnknownNode((object)o, @":PreferredWlan");
                }
                Reader.MoveToContent();
                CheckReaderCount(ref whileIterations109, ref readerCount109);
            }
            ReadEndElement();
            return o;
        }

        /// <summary>
        /// Builds one preferred WLAN entry. The SSID, FileName and Locked attributes are stored as
        /// raw strings, and an optional WISPr child is read by Read76_WisprData. Slots 0 to 2 are
        /// attributes and slot 3 is the WISPr element.
        /// </summary>
        private global::Galrotro.Platform.PreferredWlan Read77_PreferredWlan(bool isNullable, bool checkType) {
            System.Xml.XmlQualifiedName xsiType = checkType ? GetXsiType() : null;
            bool isNull = false;
            if (isNullable) isNull = ReadNull();
            if (checkType) {
                if (xsiType == null || ((object) ((System.Xml.XmlQualifiedName)xsiType).Name == (object)id172_PreferredWlan && (object) ((System.Xml.XmlQualifiedName)xsiType).Namespace == (object)id2_Item)) {
                }
                else
                    throw CreateUnknownTypeException((System.Xml.XmlQualifiedName)xsiType);
            }
            if (isNull) return null;
            global::Galrotro.Platform.PreferredWlan o;
            o = new global::Galrotro.Platform.PreferredWlan();
            bool[] paramsRead = new bool[4];
            while (Reader.MoveToNextAttribute()) {
                if (!paramsRead[0] && ((object) Reader.LocalName == (object)id193_SSID && (object) Reader.NamespaceURI == (object)id2_Item)) {
                    // The SSID attribute fills the member spelled Ssid. The value is kept exactly
                    // as the reader returns it, including any spaces.
                    o.@Ssid = Reader.Value;
                    paramsRead[0] = true;
                }
                else if (!paramsRead[1] && ((object) Reader.LocalName == (object)id194_FileName && (object) Reader.NamespaceURI == (object)id2_Item)) {
                    o.@FileName = Reader.Value;
                    paramsRead[1] = true;
                }
                else if (!paramsRead[2] && ((object) Reader.LocalName == (object)id195_Locked && (object) Reader.NamespaceURI == (object)id2_Item)) {
                    // Locked is kept as text in LockedString. No boolean conversion happens here,
                    // so any text is accepted, "yes" included.
                    o.@LockedString = Reader.Value;
                    paramsRead[2] = true;
                }
                else if (!IsXmlnsAttribute(Reader.Name)) {
                    UnknownNode((object)o, @":SSID, :FileName, :Locked");
                }
            }
            Reader.MoveToElement();
            if (Reader.IsEmptyElement) {
                Reader.Skip();
                return o;
            }
            Reader.ReadStartElement();
            Reader.MoveToContent();
            int whileIterations110 = 0;
            int readerCount110 = ReaderCount;
            while (Reader.NodeType != System.Xml.XmlNodeType.EndElement && Reader.NodeType != System.Xml.XmlNodeType.None) {
                if (Reader.NodeType == System.Xml.XmlNodeType.Element) {
                    // The XML element is WISPr, but the member it fills is Wispr. Only the first
                    // WISPr child is used; later copies go to UnknownNode.
                    if (!paramsRead[3] && ((object) Reader.LocalName == (object)id196_WISPr && (object) Reader.NamespaceURI == (object)id2_Item)) {
                        o.@Wispr = this.Read76_WisprData(false, true);
                        paramsRead[3] = true;
                    }
                    else {
                        UnknownNode((object)o, @":WISPr");
                    }
                }
                else {
                    UnknownNode((object)o, @":WISPr");
                }
                Reader.MoveToContent();
                CheckReaderCount(ref whileIterations110, ref readerCount110);
            }
            ReadEndElement();
            return o;
        }

        /// <summary>
        /// Reads WISPr data: a Login attribute and an optional ServerCertificate child.
        /// Read75_ServerCertificateData parses the child, and the result is stored in
        /// ServerCertificateInternal, not in a member named after the element.
        /// </summary>
        private global::Galrotro.Platform.WisprData Read76_WisprData(bool isNullable, bool checkType) {
            System.Xml.XmlQualifiedName xsiType = checkType ? GetXsiType() : null;
            bool isNull = false;
            if (isNullable) isNull = ReadNull();
            if (checkType) {
                if (xsiType == null || ((object) ((System.Xml.XmlQualifiedName)xsiType).Name == (object)id197_WisprData && (object) ((System.Xml.XmlQualifiedName)xsiType).Namespace == (object)id2_Item)) {
                }
                else
                    throw CreateUnknownTypeException((System.Xml.XmlQualifiedName)xsiType);
            }
            if (isNull) return null;
            global::Galrotro.Platform.WisprData o;
            o = new global::Galrotro.Platform.WisprData();
            bool[] paramsRead = new bool[2];
            while (Reader.MoveToNextAttribute()) {
                if (!paramsRead[0] && ((object) Reader.LocalName == (object)id94_Login && (object) Reader.NamespaceURI == (object)id2_Item)) {
                    o.@Login = Reader.Value;
                    paramsRead[0] = true;
                }
                else if (!IsXmlnsAttribute(Reader.Name)) {
                    UnknownNode((object)o, @":Login");
                }
            }
            Reader.MoveToElement();
            if (Reader.IsEmptyElement) {
                Reader.Skip();
                return o;
            }
            Reader.ReadStartElement();
            Reader.MoveToContent();
            int whileIterations111 = 0;
            int readerCount111 = ReaderCount;
            while (Reader.NodeType != System.Xml.XmlNodeType.EndElement && Reader.NodeType != System.Xml.XmlNodeType.None) {
                if (Reader.NodeType == System.Xml.XmlNodeType.Element) {
                    if (!paramsRead[1] && ((object) Reader.LocalName == (object)id198_ServerCertificate && (object) Reader.NamespaceURI == (object)id2_Item)) {
                        o.@ServerCertificateInternal = this.Read75_ServerCertificateData(false, true);
                        paramsRead[1] = true;
                    }
                    else {
                        UnknownNode((object)o, @":ServerCertificate");
                    }
                }
                else {
                    UnknownNode((object)o, @":ServerCertificate");
                }
                Reader.MoveToContent();
                CheckReaderCount(ref whileIterations111, ref readerCount111);
            }
            ReadEndElement();
            return o;
        }

        /// <summary>
        /// Reads certificate data from the Fingerprint and PublicKey attributes. Both are kept as
        /// the raw attribute text, with no decoding or validation at this stage. The element has no
        /// child members, so any child content is reported.
        /// </summary>
        private global::Galrotro.Platform.ServerCertificateData Read75_ServerCertificateData(bool isNullable, bool checkType) {
            System.Xml.XmlQualifiedName xsiType = checkType ? GetXsiType() : null;
            bool isNull = false;
            if (isNullable) isNull = ReadNull();
            if (checkType) {
                if (xsiType == null || ((object) ((System.Xml.XmlQualifiedName)xsiType).Name == (object)id199_ServerCertificateData && (object) ((System.Xml.XmlQualifiedName)xsiType).Namespace == (object)id2_Item)) {
                }
                else
                    throw CreateUnknownTypeException((System.Xml.XmlQualifiedName)xsiType);
            }
            if (isNull) return null;
            global::Galrotro.Platform.ServerCertificateData o;
            o = new global::Galrotro.Platform.ServerCertificateData();
            bool[] paramsRead = new bool[2];
            while (Reader.MoveToNextAttribute()) {
                if (!paramsRead[0] && ((object) Reader.LocalName == (object)id200_Fingerprint && (object) Reader.NamespaceURI == (object)id2_Item)) {
                    o.@Fingerprint = Reader.Value;
                    paramsRead[0] = true;
                }
                else if (!paramsRead[1] && ((object) Reader.LocalName == (object)id201_PublicKey && (object) Reader.NamespaceURI == (object)id2_Item)) {
                    o.@PublicKey = Reader.Value;
                    paramsRead[1] = true;
                }
                else if (!IsXmlnsAttribute(Reader.Name)) {
                    UnknownNode((object)o, @":Fingerprint, :PublicKey");
                }
            }
            Reader.MoveToElement();
            if (Reader.IsEmptyElement) {
                Reader.Skip();
                return o;
            }
            Reader.ReadStartElement();
            Reader.MoveToContent();
            int whileIterations112 = 0;
            int readerCount112 = ReaderCount;
            while (Reader.NodeType != System.Xml.XmlNodeType.EndElement && Reader.NodeType != System.Xml.XmlNodeType.None) {
                if (Reader.NodeType == System.Xml.XmlNodeType.Element) {
                    UnknownNode((object)o, @"");
                }
                else {
                    UnknownNode((object)o, @"");
                }
                Reader.MoveToContent();
                CheckReaderCount(ref whileIterations112, ref readerCount112);
            }
            ReadEndElement();
            return o;
        }

        /// <summary>
        /// Reads HomeZone settings from four attributes, Url, Enabled, UserOnOff and Timeout, plus
        /// an optional InSMS child parsed by Read37_InSMSDef. Enabled and UserOnOff must be
        /// XmlConvert booleans and Timeout an integer. Attributes are processed first, so a bad
        /// value in any of them throws before the child elements are reached.
        /// </summary>
        private global::Galrotro.Platform.HomeZoneSettings Read73_HomeZoneSettings(bool isNullable, bool checkType) {
            System.Xml.XmlQualifiedName xsiType = checkType ? GetXsiType() : null;
            bool isNull = false;
            if (isNullable) isNull = ReadNull();
            if (checkType) {
                if (xsiType == null || ((object) ((System.Xml.XmlQualifiedName)xsiType).Name == (object)id202_HomeZoneSettings && (object) ((System.Xml.XmlQualifiedName)xsiType).Namespace == (object)id2_Item)) {
                }
                else
                    throw CreateUnknownTypeException((System.Xml.XmlQualifiedName)xsiType);
            }
            if (isNull) return null;
            global::Galrotro.Platform.HomeZoneSettings o;
            o = new global::Galrotro.Platform.HomeZoneSettings();
            bool[] paramsRead = new bool[5];
            while (Reader.MoveToNextAttribute()) {
                if (!paramsRead[0] && ((object) Reader.LocalName == (object)id42_Url && (object) Reader.NamespaceURI == (object)id2_Item)) {
                    o.@Url = Reader.Value;
                    paramsRead[0] = true;
                }
                else if (!paramsRead[1] && ((object) Reader.LocalName == (object)id40_Enabled && (object) Reader.NamespaceURI == (object)id2_Item)) {
                    o.@Enabled = System.Xml.XmlConvert.ToBoolean(Reader.Value);
                    paramsRead[1] = true;
                }
                else if (!paramsRead[2] && ((object) Reader.LocalName == (object)id203_UserOnOff && (object) Reader.NamespaceURI == (object)id2_Item)) {
                    o.@UserOnOff = System.Xml.XmlConvert.ToBoolean(Reader.Value);
                    paramsRead[2] = true;
                }
                else if (!paramsRead[3] && ((object) Reader.LocalName == (object)id33_Timeout && (object) Reader.NamespaceURI == (object)id2_Item)) {
                    o.@Timeout = System.Xml.XmlConvert.ToInt32(Reader.Value);
                    paramsRead[3] = true;
                }
                else if (!IsXmlnsAttribute(Reader.Name)) {
                    UnknownNode((object)o, @":Url, :Enabled, :UserOnOff, :Timeout");
                }
            }
            Reader.MoveToElement();
            if (Reader.IsEmptyElement) {
                Reader.Skip();
                return o;
            }
            Reader.ReadStartElement();
            Reader.MoveToContent();
            int whileIterations113 = 0;
            int readerCount113 = ReaderCount;
            while (Reader.NodeType != System.Xml.XmlNodeType.EndElement && Reader.NodeType != System.Xml.XmlNodeType.None) {
                if (Reader.NodeType == System.Xml.XmlNodeType.Element) {
                    // InSMS is the only child element. Its slot, 4, follows the four attribute
                    // slots.
                    if (!paramsRead[4] && ((object) Reader.LocalName == (object)id35_InSMS && (object) Reader.NamespaceURI == (object)id2_Item)) {
                        o.@InSMS = this.Read37_InSMSDef(false, true);
                        paramsRead[4] = true;
                    }
                    else {
                        UnknownNode((object)o, @":InSMS");
                    }
                }
                else {
                    UnknownNode((object)o, @":InSMS");
                }
                Reader.MoveToContent();
                CheckReaderCount(ref whileIterations113, ref readerCount113);
            }
            ReadEndElement();
            return o;
        }

        /// <summary>
        /// Reads SMS settings held entirely in attributes. NotificationTime and MessageValidity are
        /// integers, LeaveCopyOnSIM is a boolean, and UseLeaveCopyOnSIM goes through
        /// Read71_L0UseLeaveCopyOnSimOption. The MessageValidity attribute fills the member named
        /// MaximumMessageValidity.
        /// </summary>
        private global::Galrotro.Platform.OPCO.SMS Read72_SMS(bool isNullable, bool checkType) {
            System.Xml.XmlQualifiedName xsiType = checkType ? GetXsiType() : null;
            bool isNull = false;
            if (isNullable) isNull = ReadNull();
            if (checkType) {
                if (xsiType == null || ((object) ((System.Xml.XmlQualifiedName)xsiType).Name == (object)id204_SMS && (object) ((System.Xml.XmlQualifiedName)xsiType).Namespace == (object)id2_Item)) {
                }
                else
                    throw CreateUnknownTypeException((System.Xml.XmlQualifiedName)xsiType);
            }
            if (isNull) return null;
            global::Galrotro.Platform.OPCO.SMS o;
            o = new global::Galrotro.Platform.OPCO.SMS();
            bool[] paramsRead = new bool[4];
            while (Reader.MoveToNextAttribute()) {
                if (!paramsRead[0] && ((object) Reader.LocalName == (object)id205_NotificationTime && (object) Reader.NamespaceURI == (object)id2_Item)) {
                    // NotificationTime accepts any Int32 text. "0" is stored as 0 with no range
                    // check here.
                    o.@NotificationTime = System.Xml.XmlConvert.ToInt32(Reader.Value);
                    paramsRead[0] = true;
                }
                else if (!paramsRead[1] && ((object) Reader.LocalName == (object)id206_MessageValidity && (object) Reader.NamespaceURI == (object)id2_Item)) {
                    o.@MaximumMessageValidity = System.Xml.XmlConvert.ToInt32(Reader.Value);
                    paramsRead[1] = true;
                }
                else if (!paramsRead[2] && ((object) Reader.LocalName == (object)id207_LeaveCopyOnSIM && (object) Reader.NamespaceURI == (object)id2_Item)) {
                    o.@LeaveCopyOnSIM = System.Xml.XmlConvert.ToBoolean(Reader.Value);
                    paramsRead[2] = true;
                }
                else if (!paramsRead[3] && ((object) Reader.LocalName == (object)id208_UseLeaveCopyOnSIM && (object) Reader.NamespaceURI == (object)id2_Item)) {
                    // UseLeaveCopyOnSIM is a separate three-way option beside the LeaveCopyOnSIM
                    // boolean. The two are stored independently, and nothing here reconciles them.
                    o.@UseLeaveCopyOnSIM = this.Read71_L0UseLeaveCopyOnSimOption(Reader.Value);
                    paramsRead[3] = true;
                }
                else if (!IsXmlnsAttribute(Reader.Name)) {
                    UnknownNode((object)o, @":NotificationTime, :MessageValidity, :LeaveCopyOnSIM, :UseLeaveCopyOnSIM");
                }
            }
            Reader.MoveToElement();
            if (Reader.IsEmptyElement) {
                Reader.Skip();
                return o;
            }
            Reader.ReadStartElement();
            Reader.MoveToContent();
            int whileIterations114 = 0;
            int readerCount114 = ReaderCount;
            while (Reader.NodeType != System.Xml.XmlNodeType.EndElement && Reader.NodeType != System.Xml.XmlNodeType.None) {
                if (Reader.NodeType == System.Xml.XmlNodeType.Element) {
                    UnknownNode((object)o, @"");
                }
                else {
                    UnknownNode((object)o, @"");
                }
                Reader.MoveToContent();
                CheckReaderCount(ref whileIterations114, ref readerCount114);
            }
            ReadEndElement();
            return o;
        }

        /// <summary>
        /// Accepts Yes, Leave or Remove, exactly as written, for the UseLeaveCopyOnSIM attribute.
        /// </summary>
        private global::Galrotro.Base.Contracts.L0UseLeaveCopyOnSimOption Read71_L0UseLeaveCopyOnSimOption(string s) {
            switch (s) {
                case @"Yes": return global::Galrotro.Base.Contracts.L0UseLeaveCopyOnSimOption.@Yes;
                case @"Leave": return global::Galrotro.Base.Contracts.L0UseLeaveCopyOnSimOption.@Leave;
                case @"Remove": return global::Galrotro.Base.Contracts.L0UseLeaveCopyOnSimOption.@Remove;
                default: throw CreateUnknownConstantException(s, typeof(global::Galrotro.Base.Contracts.L0UseLeaveCopyOnSimOption));
            }
        }

        /// <summary>
        /// Reads reporting switches from four boolean attributes: PrivacyDenied, LAC, Cell and APN.
        /// Each keeps its constructor value when absent, and child content is reported and skipped.
        /// </summary>
        private global::Galrotro.Platform.OPCO.Reporting Read70_Reporting(bool isNullable, bool checkType) {
            System.Xml.XmlQualifiedName xsiType = checkType ? GetXsiType() : null;
            bool isNull = false;
            if (isNullable) isNull = ReadNull();
            if (checkType) {
                if (xsiType == null || ((object) ((System.Xml.XmlQualifiedName)xsiType).Name == (object)id209_Reporting && (object) ((System.Xml.XmlQualifiedName)xsiType).Namespace == (object)id2_Item)) {
                }
                else
                    throw CreateUnknownTypeException((System.Xml.XmlQualifiedName)xsiType);
            }
            if (isNull) return null;
            global::Galrotro.Platform.OPCO.Reporting o;
            o = new global::Galrotro.Platform.OPCO.Reporting();
            bool[] paramsRead = new bool[4];
            while (Reader.MoveToNextAttribute()) {
                if (!paramsRead[0] && ((object) Reader.LocalName == (object)id210_PrivacyDenied && (object) Reader.NamespaceURI == (object)id2_Item)) {
                    o.@PrivacyDenied = System.Xml.XmlConvert.ToBoolean(Reader.Value);
                    paramsRead[0] = true;
                }
                else if (!paramsRead[1] && ((object) Reader.LocalName == (object)id211_LAC && (object) Reader.NamespaceURI == (object)id2_Item)) {
                    o.@LAC = System.Xml.XmlConvert.ToBoolean(Reader.Value);
                    paramsRead[1] = true;
                }
                else if (!paramsRead[2] && ((object) Reader.LocalName == (object)id212_Cell && (object) Reader.NamespaceURI == (object)id2_Item)) {
                    o.@Cell = System.Xml.XmlConvert.ToBoolean(Reader.Value);
                    paramsRead[2] = true;
                }
                else if (!paramsRead[3] && ((object) Reader.LocalName == (object)id213_APN && (object) Reader.NamespaceURI == (object)id2_Item)) {
                    o.@APN = System.Xml.XmlConvert.ToBoolean(Reader.Value);
                    paramsRead[3] = true;
                }
                else if (!IsXmlnsAttribute(Reader.Name)) {
                    UnknownNode((object)o, @":PrivacyDenied, :LAC, :Cell, :APN");
                }
            }
            Reader.MoveToElement();
            if (Reader.IsEmptyElement) {
                Reader.Skip();
                return o;
            }
            Reader.ReadStartElement();
            Reader.MoveToContent();
            int whileIterations115 = 0;
            int readerCount115 = ReaderCount;
            while (Reader.NodeType != System.Xml.XmlNodeType.EndElement && Reader.NodeType != System.Xml.XmlNodeType.None) {
                if (Reader.NodeType == System.Xml.XmlNodeType.Element) {
                    UnknownNode((object)o, @"");
                }
                else {
                    UnknownNode((object)o, @"");
                }
                Reader.MoveToContent();
                CheckReaderCount(ref whileIterations115, ref readerCount115);
            }
            ReadEndElement();
            return o;
        }

        /// <summary>
        /// Reads SIM activation contact data, Phone, Url and Email, from the text of child
        /// elements. The strings are stored verbatim. ReadElementString throws if one of them
        /// contains a nested element.
        /// </summary>
        private global::Galrotro.Platform.OPCO.SimActivationCheck Read69_SimActivationCheck(bool isNullable, bool checkType) {
            System.Xml.XmlQualifiedName xsiType = checkType ? GetXsiType() : null;
            bool isNull = false;
            if (isNullable) isNull = ReadNull();
            if (checkType) {
                if (xsiType == null || ((object) ((System.Xml.XmlQualifiedName)xsiType).Name == (object)id214_SimActivationCheck && (object) ((System.Xml.XmlQualifiedName)xsiType).Namespace == (object)id2_Item)) {
                }
                else
                    throw CreateUnknownTypeException((System.Xml.XmlQualifiedName)xsiType);
            }
            if (isNull) return null;
            global::Galrotro.Platform.OPCO.SimActivationCheck o;
            o = new global::Galrotro.Platform.OPCO.SimActivationCheck();
            bool[] paramsRead = new bool[3];
            while (Reader.MoveToNextAttribute()) {
                if (!IsXmlnsAttribute(Reader.Name)) {
                    UnknownNode((object)o);
                }
            }
            Reader.MoveToElement();
            if (Reader.IsEmptyElement) {
                Reader.Skip();
                return o;
            }
            Reader.ReadStartElement();
            Reader.MoveToContent();
            int whileIterations116 = 0;
            int readerCount116 = ReaderCount;
            while (Reader.NodeType != System.Xml.XmlNodeType.EndElement && Reader.NodeType != System.Xml.XmlNodeType.None) {
                if (Reader.NodeType == System.Xml.XmlNodeType.Element) {
                    if (!paramsRead[0] && ((object) Reader.LocalName == (object)id215_Phone && (object) Reader.NamespaceURI == (object)id2_Item)) {
                        o.@Phone = Reader.ReadElementString();
                        paramsRead[0] = true;
                    }
                    else if (!paramsRead[1] && ((object) Reader.LocalName == (object)id42_Url && (object) Reader.NamespaceURI == (object)id2_Item)) {
                        o.@Url = Reader.ReadElementString();
                        paramsRead[1] = true;
                    }
                    else if (!paramsRead[2] && ((object) Reader.LocalName == (object)id216_Email && (object) Reader.NamespaceURI == (object)id2_Item)) {
                        o.@Email = Reader.ReadElementString();
                        paramsRead[2] = true;
                    }
                    else {
                        UnknownNode((object)o, @":Phone, :Url, :Email");
                    }
                }
                else {
                    UnknownNode((object)o, @":Phone, :Url, :Email");
                }
                Reader.MoveToContent();
                CheckReaderCount(ref whileIterations116, ref readerCount116);
            }
            ReadEndElement();
            return o;
        }

        /// <summary>
        /// Collects QualaliaPlugin children into PluginList with Read29_QualaliaPlugin. The same
        /// plugin reader is used for programs, web calls and incoming USSD definitions, so a change
        /// to the plugin format affects all of them.
        /// </summary>
        private global::Galrotro.Platform.QualaliaPlugins Read68_QualaliaPlugins(bool isNullable, bool checkType) {
            System.Xml.XmlQualifiedName xsiType = checkType ? GetXsiType() : null;
            bool isNull = false;
            if (isNullable) isNull = ReadNull();
            if (checkType) {
                if (xsiType == null || ((object) ((System.Xml.XmlQualifiedName)xsiType).Name == (object)id217_QualaliaPlugins && (object) ((System.Xml.XmlQualifiedName)xsiType).Namespace == (object)id2_Item)) {
                }
                else
                    throw CreateUnknownTypeException((System.Xml.XmlQualifiedName)xsiType);
            }
            if (isNull) return null;
            global::Galrotro.Platform.QualaliaPlugins o;
            o = new global::Galrotro.Platform.QualaliaPlugins();
            // PluginList is created before the empty-element check, so <OpcoPlugins/> yields an
            // empty list and not null.
            if ((object)(o.@PluginList) == null) o.@PluginList = new global::System.Collections.Generic.List<global::Galrotro.Platform.QualaliaPlugin>();
            global::System.Collections.Generic.List<global::Galrotro.Platform.QualaliaPlugin> a_0 = (global::System.Collections.Generic.List<global::Galrotro.Platform.QualaliaPlugin>)o.@PluginList;
            bool[] paramsRead = new bool[1];
            while (Reader.MoveToNextAttribute()) {
                if (!IsXmlnsAttribute(Reader.Name)) {
                    UnknownNode((object)o);
                }
            }
            Reader.MoveToElement();
            if (Reader.IsEmptyElement) {
                Reader.Skip();
                return o;
            }
            Reader.ReadStartElement();
            Reader.MoveToContent();
            int whileIterations117 = 0;
            int readerCount117 = ReaderCount;
            while (Reader.NodeType != System.Xml.XmlNodeType.EndElement && Reader.NodeType != System.Xml.XmlNodeType.None) {
                if (Reader.NodeType == System.Xml.XmlNodeType.Element) {
                    if (((object) Reader.LocalName == (object)id61_QualaliaPlugin && (object) Reader.NamespaceURI == (object)id2_Item)) {
                        if ((object)(a_0) == null) Reader.Skip(); else a_0.Add(this.Read29_QualaliaPlugin(false, true));
                    }
                    else {
                        UnknownNode((object)o, @":QualaliaPlugin");
                    }
                }
                else {
                    UnknownNode((object)o, @":QualaliaPlugin");
                }
                Reader.MoveToContent();
                CheckReaderCount(ref whileIterations117, ref readerCount117);
            }
            ReadEndElement();
            return o;
        }

        /// <summary>
        /// Reads the program list: an integer Version attribute and any number of QualaliaProgram
        /// children, each parsed by Read66_QualaliaProgram and appended in order. Version is read
        /// before any child, so a Version that is not an integer throws before a single program is
        /// built.
        /// </summary>
        private global::Galrotro.Platform.QualaliaPrograms Read67_QualaliaPrograms(bool isNullable, bool checkType) {
            System.Xml.XmlQualifiedName xsiType = checkType ? GetXsiType() : null;
            bool isNull = false;
            if (isNullable) isNull = ReadNull();
            if (checkType) {
                if (xsiType == null || ((object) ((System.Xml.XmlQualifiedName)xsiType).Name == (object)id218_QualaliaPrograms && (object) ((System.Xml.XmlQualifiedName)xsiType).Namespace == (object)id2_Item)) {
                }
                else
                    throw CreateUnknownTypeException((System.Xml.XmlQualifiedName)xsiType);
            }
            if (isNull) return null;
            global::Galrotro.Platform.QualaliaPrograms o;
            o = new global::Galrotro.Platform.QualaliaPrograms();
            if ((object)(o.@ProgramList) == null) o.@ProgramList = new global::System.Collections.Generic.List<global::Galrotro.Platform.QualaliaProgram>();
            global::System.Collections.Generic.List<global::Galrotro.Platform.QualaliaProgram> a_0 = (global::System.Collections.Generic.List<global::Galrotro.Platform.QualaliaProgram>)o.@ProgramList;
            bool[] paramsRead = new bool[2];
            while (Reader.MoveToNextAttribute()) {
                if (!paramsRead[0] && ((object) Reader.LocalName == (object)id219_Version && (object) Reader.NamespaceURI == (object)id2_Item)) {
                    // Version="2" stores 2. The value is only stored here; no program is filtered
                    // or changed by it in this method.
                    o.@Version = System.Xml.XmlConvert.ToInt32(Reader.Value);
                    paramsRead[0] = true;
                }
                else if (!IsXmlnsAttribute(Reader.Name)) {
                    UnknownNode((object)o, @":Version");
                }
            }
            Reader.MoveToElement();
            if (Reader.IsEmptyElement) {
                Reader.Skip();
                return o;
            }
            Reader.ReadStartElement();
            Reader.MoveToContent();
            int whileIterations118 = 0;
            int readerCount118 = ReaderCount;
            while (Reader.NodeType != System.Xml.XmlNodeType.EndElement && Reader.NodeType != System.Xml.XmlNodeType.None) {
                if (Reader.NodeType == System.Xml.XmlNodeType.Element) {
                    if (((object) Reader.LocalName == (object)id220_QualaliaProgram && (object) Reader.NamespaceURI == (object)id2_Item)) {
                        // QualaliaProgram children have no once-only flag. Every one is appended,
                        // so the list order follows the document order.
                        if ((object)(a_0) == null) Reader.Skip(); else a_0.Add(this.Read66_QualaliaProgram(false, true));
                    }
                    else {
                        UnknownNode((object)o, @":QualaliaProgram");
                    }
                }
                else {
                    UnknownNode((object)o, @":QualaliaProgram");
                }
                Reader.MoveToContent();
                CheckReaderCount(ref whileIterations118, ref readerCount118);
            }
            ReadEndElement();
            return o;
        }

        private global::Galrotro.Platform.QualaliaProgram Read66_QualaliaProgram(bool isNullable, bool checkType) {
            System.Xml.XmlQualifiedName xsiType = checkType ? GetXsiType() : null;
            bool isNull = false;
            if (isNullable) isNull = ReadNull();
            if (checkType) {
                if (xsiType == null || ((object) ((System.Xml.XmlQualifiedName)xsiType).Name == (object)id220_QualaliaProgram && (object) ((System.Xml.XmlQualifiedName)xsiType).Namespace == (object)id2_Item)) {
                }
                else
                    throw CreateUnknownTypeException((System.Xml.XmlQualifiedName)xsiType);
            }
            if (isNull) return null;
            global::Galrotro.Platform.QualaliaProgram o;
            o = new global::Galrotro.Platform.QualaliaProgram();
            bool[] paramsRead = new bool[15];
            while (Reader.MoveToNextAttribute()) {
                if (!paramsRead[0] && ((object) Reader.LocalName == (object)id52_Name && (object) Reader.NamespaceURI == (object)id2_Item)) {
                    o.@Name = Reader.Value;
                    paramsRead[0] = true;
                }
                else if (!paramsRead[1] && ((object) Reader.LocalName == (object)id221_Reminder && (object) Reader.NamespaceURI == (object)id2_Item)) {
                    // The Reminder attribute is kept as text in ConnectivityReminderString. No
                    // enum conversion happens here, so an unexpected word does not stop the read.
                    o.@ConnectivityReminderString = Reader.Value;
                    paramsRead[1] = true;
                }
                else if (!paramsRead[2] && ((object) Reader.LocalName == (object)id222_Mode && (object) Reader.NamespaceURI == (object)id2_Item)) {
                    o.@ModeString = Reader.Value;
                    paramsRead[2] = true;
                }
                else if (!paramsRead[3] && ((object) Reader.LocalName == (object)id30_Type && (object) Reader.NamespaceURI == (object)id2_Item)) {
                    o.@ProgramTypeString = Reader.Value;
                    paramsRead[3] = true;
                }
                else if (!paramsRead[4] && ((object) Reader.LocalName == (object)id223_Minimize && (object) Reader.NamespaceURI == (object)id2_Item)) {
                    o.@Minimize = System.Xml.XmlConvert.ToBoolean(Reader.Value);
                    paramsRead[4] = true;
                }
                else if (!paramsRead[5] && ((object) Reader.LocalName == (object)id224_I && (object) Reader.NamespaceURI == (object)id2_Item)) {
                    o.@Index = System.Xml.XmlConvert.ToInt32(Reader.Value);
                    paramsRead[5] = true;
                }
                else if (!paramsRead[6] && ((object) Reader.LocalName == (object)id225_CreateIn && (object) Reader.NamespaceURI == (object)id2_Item)) {
                    // CreateIn may combine destinations. CreateIn="Desktop Systray" yields both
                    // values ORed together, and an unknown word throws.
                    o.@CreateIn = this.Read65_L0Destination(Reader.Value);
                    paramsRead[6] = true;
                }
                else if (!IsXmlnsAttribute(Reader.Name)) {
                    UnknownNode((object)o, @":Name, :Reminder, :Mode, :Type, :Minimize, :I, :CreateIn");
                }
            }
            Reader.MoveToElement();
            if (Reader.IsEmptyElement) {
                Reader.Skip();
                return o;
            }
            Reader.ReadStartElement();
            Reader.MoveToContent();
            int whileIterations119 = 0;
            int readerCount119 = ReaderCount;
            while (Reader.NodeType != System.Xml.XmlNodeType.EndElement && Reader.NodeType != System.Xml.XmlNodeType.None) {
                if (Reader.NodeType == System.Xml.XmlNodeType.Element) {
                    if (!paramsRead[7] && ((object) Reader.LocalName == (object)id66_Path && (object) Reader.NamespaceURI == (object)id2_Item)) {
                        // Path, Param, Text, Tooltip and Image are plain element text, each stored
                        // as written.
                        o.@Path = Reader.ReadElementString();
                        paramsRead[7] = true;
                    }
                    else if (!paramsRead[8] && ((object) Reader.LocalName == (object)id67_Param && (object) Reader.NamespaceURI == (object)id2_Item)) {
                        o.@Param = Reader.ReadElementString();
                        paramsRead[8] = true;
                    }
                    else if (!paramsRead[9] && ((object) Reader.LocalName == (object)id60_Text && (object) Reader.NamespaceURI == (object)id2_Item)) {
                        o.@Text = Reader.ReadElementString();
                        paramsRead[9] = true;
                    }
                    else if (!paramsRead[10] && ((object) Reader.LocalName == (object)id226_Tooltip && (object) Reader.NamespaceURI == (object)id2_Item)) {
                        o.@Tooltip = Reader.ReadElementString();
                        paramsRead[10] = true;
                    }
                    else if (!paramsRead[11] && ((object) Reader.LocalName == (object)id227_Image && (object) Reader.NamespaceURI == (object)id2_Item)) {
                        o.@Image = Reader.ReadElementString();
                        paramsRead[11] = true;
                    }
                    else if (!paramsRead[12] && ((object) Reader.LocalName == (object)id117_Locs && (object) Reader.NamespaceURI == (object)id2_Item)) {
                        // Locs is read by Read6_Localisations, the same reader OpcoEntry uses for
                        // its Locs child.
                        o.@Locs = this.Read6_Localisations(false, true);
                        paramsRead[12] = true;
                    }
                    else if (!paramsRead[13] && ((object) Reader.LocalName == (object)id46_Plugin && (object) Reader.NamespaceURI == (object)id2_Item)) {
                        // A program may embed one Plugin child, read with the same
                        // Read29_QualaliaPlugin used for plugin lists.
                        o.@Plugin = this.Read29_QualaliaPlugin(false, true);
                        paramsRead[13] = true;
                    }
                    else if (!paramsRead[14] && ((object) Reader.LocalName == (object)id228_NotExist && (object) Reader.NamespaceURI == (object)id2_Item)) {
                        // NotExist is read as a GenericProperties set by Read4_GenericProperties,
                        // the same shape as OpcoEntry's RcvrOpcos.
                        o.@NotExist = this.Read4_GenericProperties(false, true);
                        paramsRead[14] = true;
                    }
                    else {
                        UnknownNode((object)o, @":Path, :Param, :Text, :Tooltip, :Image, :Locs, :Plugin, :NotExist");
                    }
                }
                else {
                    UnknownNode((object)o, @":Path, :Param, :Text, :Tooltip, :Image, :Locs, :Plugin, :NotExist");
                }
                Reader.MoveToContent();
                CheckReaderCount(ref whileIterations119, ref readerCount119);
            }
            ReadEndElement();
            return o;
        }

        /// <summary>
        /// Lazily builds and caches the name-to-value table that ToEnum uses for L0Destination.
        /// Values are stored as long so that ToEnum can OR several of them together for a list of
        /// names separated by spaces. The table is built on first access and reused for the rest of
        /// this reader instance's life.
        /// </summary>
        internal System.Collections.Hashtable L0DestinationValues {
            get {
                if ((object)(_L0DestinationValues) == null) {
                    System.Collections.Hashtable h = new System.Collections.Hashtable();
                    h.Add(@"None", (long)global::Galrotro.Base.Contracts.L0Destination.@None);
                    h.Add(@"InformationMenu", (long)global::Galrotro.Base.Contracts.L0Destination.@InformationMenu);
                    h.Add(@"MyAccountMenu", (long)global::Galrotro.Base.Contracts.L0Destination.@MyAccountMenu);
                    h.Add(@"ApplicationButtonMenu", (long)global::Galrotro.Base.Contracts.L0Destination.@ApplicationButtonMenu);
                    h.Add(@"ShortcutBar", (long)global::Galrotro.Base.Contracts.L0Destination.@ShortcutBar);
                    h.Add(@"CustomRibbonTabGroup1", (long)global::Galrotro.Base.Contracts.L0Destination.@CustomRibbonTabGroup1);
                    h.Add(@"CustomRibbonTabGroup2", (long)global::Galrotro.Base.Contracts.L0Destination.@CustomRibbonTabGroup2);
                    h.Add(@"CustomRibbonTabGroup3", (long)global::Galrotro.Base.Contracts.L0Destination.@CustomRibbonTabGroup3);
                    h.Add(@"CustomRibbonTabGroup4", (long)global::Galrotro.Base.Contracts.L0Destination.@CustomRibbonTabGroup4);
                    h.Add(@"Desktop", (long)global::Galrotro.Base.Contracts.L0Destination.@Desktop);
                    h.Add(@"AllProgramsMenu", (long)global::Galrotro.Base.Contracts.L0Destination.@AllProgramsMenu);
                    h.Add(@"Favorites", (long)global::Galrotro.Base.Contracts.L0Destination.@Favorites);
                    h.Add(@"CustomView", (long)global::Galrotro.Base.Contracts.L0Destination.@CustomView);
                    h.Add(@"CustomViewGroup1", (long)global::Galrotro.Base.Contracts.L0Destination.@CustomViewGroup1);
                    h.Add(@"CustomViewGroup2", (long)global::Galrotro.Base.Contracts.L0Destination.@CustomViewGroup2);
                    h.Add(@"CustomViewGroup3", (long)global::Galrotro.Base.Contracts.L0Destination.@CustomViewGroup3);
                    h.Add(@"CustomViewGroup4", (long)global::Galrotro.Base.Contracts.L0Destination.@CustomViewGroup4);
                    h.Add(@"ShortcutView", (long)global::Galrotro.Base.Contracts.L0Destination.@ShortcutView);
                    h.Add(@"QuickStartShortcut", (long)global::Galrotro.Base.Contracts.L0Destination.@QuickStartShortcut);
                    h.Add(@"Systray", (long)global::Galrotro.Base.Contracts.L0Destination.@Systray);
                    h.Add(@"Jumplist", (long)global::Galrotro.Base.Contracts.L0Destination.@Jumplist);
                    h.Add(@"Everywhere", (long)global::Galrotro.Base.Contracts.L0Destination.@Everywhere);
                    // The cache field is assigned only after all 22 entries are in, so the getter
                    // never hands out a half-filled table. Hashtable.Add throws on a duplicate
                    // key, so each name may appear only once.
                    _L0DestinationValues = h;
                }
                return _L0DestinationValues;
            }
        }

        /// <summary>
        /// Converts CreateIn text through ToEnum, which splits the text on whitespace, looks each
        /// word up in L0DestinationValues and ORs the values. "Desktop" gives Desktop alone and
        /// "Desktop Favorites" gives both values ORed. "desktop" throws, because Hashtable lookup
        /// is case-sensitive.
        /// </summary>
        private global::Galrotro.Base.Contracts.L0Destination Read65_L0Destination(string s) {
            return (global::Galrotro.Base.Contracts.L0Destination)ToEnum(s, L0DestinationValues, @"global::Galrotro.Base.Contracts.L0Destination");
        }

        /// <summary>
        /// Reads installer setup settings from eight child elements: five booleans and three
        /// strings. The strings, InstallationPath and the two DesktopShortcut entries, are stored
        /// exactly as written.
        /// </summary>
        private global::Galrotro.Platform.OPCO.SetupSettings Read64_SetupSettings(bool isNullable, bool checkType) {
            System.Xml.XmlQualifiedName xsiType = checkType ? GetXsiType() : null;
            bool isNull = false;
            if (isNullable) isNull = ReadNull();
            if (checkType) {
                if (xsiType == null || ((object) ((System.Xml.XmlQualifiedName)xsiType).Name == (object)id235_SetupSettings && (object) ((System.Xml.XmlQualifiedName)xsiType).Namespace == (object)id2_Item)) {
                }
                else
                    throw CreateUnknownTypeException((System.Xml.XmlQualifiedName)xsiType);
            }
            if (isNull) return null;
            global::Galrotro.Platform.OPCO.SetupSettings o;
            o = new global::Galrotro.Platform.OPCO.SetupSettings();
            bool[] paramsRead = new bool[8];
            while (Reader.MoveToNextAttribute()) {
                if (!IsXmlnsAttribute(Reader.Name)) {
                    UnknownNode((object)o);
                }
            }
            Reader.MoveToElement();
            if (Reader.IsEmptyElement) {
                Reader.Skip();
                return o;
            }
            Reader.ReadStartElement();
            Reader.MoveToContent();
            int whileIterations120 = 0;
            int readerCount120 = ReaderCount;
            while (Reader.NodeType != System.Xml.XmlNodeType.EndElement && Reader.NodeType != System.Xml.XmlNodeType.None) {
                if (Reader.NodeType == System.Xml.XmlNodeType.Element) {
                    if (!paramsRead[0] && ((object) Reader.LocalName == (object)id236_AskEULA && (object) Reader.NamespaceURI == (object)id2_Item)) {
                        o.@AskEULA = System.Xml.XmlConvert.ToBoolean(Reader.ReadElementString());
                        paramsRead[0] = true;
                    }
                    else if (!paramsRead[1] && ((object) Reader.LocalName == (object)id237_AskReports && (object) Reader.NamespaceURI == (object)id2_Item)) {
                        o.@AskReports = System.Xml.XmlConvert.ToBoolean(Reader.ReadElementString());
                        paramsRead[1] = true;
                    }
                    else if (!paramsRead[2] && ((object) Reader.LocalName == (object)id238_ReportingEnabled && (object) Reader.NamespaceURI == (object)id2_Item)) {
                        o.@ReportingEnabled = System.Xml.XmlConvert.ToBoolean(Reader.ReadElementString());
                        paramsRead[2] = true;
                    }
                    else if (!paramsRead[3] && ((object) Reader.LocalName == (object)id239_AskMarketSegment && (object) Reader.NamespaceURI == (object)id2_Item)) {
                        o.@AskMarketSegment = System.Xml.XmlConvert.ToBoolean(Reader.ReadElementString());
                        paramsRead[3] = true;
                    }
                    else if (!paramsRead[4] && ((object) Reader.LocalName == (object)id240_AskInstallationPath && (object) Reader.NamespaceURI == (object)id2_Item)) {
                        o.@AskInstallationPath = System.Xml.XmlConvert.ToBoolean(Reader.ReadElementString());
                        paramsRead[4] = true;
                    }
                    else if (!paramsRead[5] && ((object) Reader.LocalName == (object)id241_InstallationPath && (object) Reader.NamespaceURI == (object)id2_Item)) {
                        // InstallationPath is raw text. Environment variables or relative paths in
                        // it are not expanded here.
                        o.@InstallationPath = Reader.ReadElementString();
                        paramsRead[5] = true;
                    }
                    else if (!paramsRead[6] && ((object) Reader.LocalName == (object)id242_DesktopShortcutForMISALIA && (object) Reader.NamespaceURI == (object)id2_Item)) {
                        o.@DesktopShortcutForMISALIA = Reader.ReadElementString();
                        paramsRead[6] = true;
                    }
                    else if (!paramsRead[7] && ((object) Reader.LocalName == (object)id243_DesktopShortcutForSMS && (object) Reader.NamespaceURI == (object)id2_Item)) {
                        o.@DesktopShortcutForSMS = Reader.ReadElementString();
                        paramsRead[7] = true;
                    }
                    else {
                        UnknownNode((object)o, @":AskEULA, :AskReports, :ReportingEnabled, :AskMarketSegment, :AskInstallationPath, :InstallationPath, :DesktopShortcutForMISALIA, :DesktopShortcutForSMS");
                    }
                }
                else {
                    UnknownNode((object)o, @":AskEULA, :AskReports, :ReportingEnabled, :AskMarketSegment, :AskInstallationPath, :InstallationPath, :DesktopShortcutForMISALIA, :DesktopShortcutForSMS");
                }
                Reader.MoveToContent();
                CheckReaderCount(ref whileIterations120, ref readerCount120);
            }
            ReadEndElement();
            return o;
        }

        /// <summary>
        /// Reads miscellaneous UI settings. The Start and Exit attributes go through their own enum
        /// converters. Child elements then fill booleans, two location enums and four nested
        /// settings objects, each read by its own method.
        /// </summary>
        private global::Galrotro.Platform.OPCO.MiscData Read63_MiscData(bool isNullable, bool checkType) {
            System.Xml.XmlQualifiedName xsiType = checkType ? GetXsiType() : null;
            bool isNull = false;
            if (isNullable) isNull = ReadNull();
            if (checkType) {
                if (xsiType == null || ((object) ((System.Xml.XmlQualifiedName)xsiType).Name == (object)id244_MiscData && (object) ((System.Xml.XmlQualifiedName)xsiType).Namespace == (object)id2_Item)) {
                }
                else
                    throw CreateUnknownTypeException((System.Xml.XmlQualifiedName)xsiType);
            }
            if (isNull) return null;
            global::Galrotro.Platform.OPCO.MiscData o;
            o = new global::Galrotro.Platform.OPCO.MiscData();
            // Twelve slots: the Start and Exit attributes take 0 and 1, and the ten child elements
            // take 2 to 11.
            bool[] paramsRead = new bool[12];
            while (Reader.MoveToNextAttribute()) {
                if (!paramsRead[0] && ((object) Reader.LocalName == (object)id245_Start && (object) Reader.NamespaceURI == (object)id2_Item)) {
                    // Read43_L0QualaliaStartMode and Read44_QualaliaExitMode turn the attribute
                    // text into enum values.
                    o.@Start = this.Read43_L0QualaliaStartMode(Reader.Value);
                    paramsRead[0] = true;
                }
                else if (!paramsRead[1] && ((object) Reader.LocalName == (object)id246_Exit && (object) Reader.NamespaceURI == (object)id2_Item)) {
                    o.@Exit = this.Read44_QualaliaExitMode(Reader.Value);
                    paramsRead[1] = true;
                }
                else if (!IsXmlnsAttribute(Reader.Name)) {
                    UnknownNode((object)o, @":Start, :Exit");
                }
            }
            Reader.MoveToElement();
            if (Reader.IsEmptyElement) {
                Reader.Skip();
                return o;
            }
            Reader.ReadStartElement();
            Reader.MoveToContent();
            int whileIterations121 = 0;
            int readerCount121 = ReaderCount;
            while (Reader.NodeType != System.Xml.XmlNodeType.EndElement && Reader.NodeType != System.Xml.XmlNodeType.None) {
                if (Reader.NodeType == System.Xml.XmlNodeType.Element) {
                    if (!paramsRead[2] && ((object) Reader.LocalName == (object)id247_ShowWelcomeScreen && (object) Reader.NamespaceURI == (object)id2_Item)) {
                        o.@ShowWelcomeScreen = System.Xml.XmlConvert.ToBoolean(Reader.ReadElementString());
                        paramsRead[2] = true;
                    }
                    else if (!paramsRead[3] && ((object) Reader.LocalName == (object)id248_ToolTipLocation && (object) Reader.NamespaceURI == (object)id2_Item)) {
                        // ToolTipLocation takes the element text and converts it with
                        // Read45_L0ToolTipLocation.
                        o.@ToolTipLocation = this.Read45_L0ToolTipLocation(Reader.ReadElementString());
                        paramsRead[3] = true;
                    }
                    else if (!paramsRead[4] && ((object) Reader.LocalName == (object)id249_Ribbon && (object) Reader.NamespaceURI == (object)id2_Item)) {
                        // The element is named Ribbon, but the member is RibbonSettings, read by
                        // Read48_RibbonSettings. SwitchingWindows, CustomView and AdvancedWindow
                        // below follow the same element-to-Settings naming.
                        o.@RibbonSettings = this.Read48_RibbonSettings(false, true);
                        paramsRead[4] = true;
                    }
                    else if (!paramsRead[5] && ((object) Reader.LocalName == (object)id250_MessagePanel && (object) Reader.NamespaceURI == (object)id2_Item)) {
                        // MessagePanel text goes through the hashtable-backed
                        // Read50_L0MessagePanelLocation, so it may hold several names separated by
                        // spaces.
                        o.@MessagePanel = this.Read50_L0MessagePanelLocation(Reader.ReadElementString());
                        paramsRead[5] = true;
                    }
                    else if (!paramsRead[6] && ((object) Reader.LocalName == (object)id251_SwitchingWindows && (object) Reader.NamespaceURI == (object)id2_Item)) {
                        o.@SwitchingWindowsSettings = this.Read54_SwitchingWindowsSettings(false, true);
                        paramsRead[6] = true;
                    }
                    else if (!paramsRead[7] && ((object) Reader.LocalName == (object)id252_CustomView && (object) Reader.NamespaceURI == (object)id2_Item)) {
                        o.@CustomViewSettings = this.Read55_CustomViewSettings(false, true);
                        paramsRead[7] = true;
                    }
                    else if (!paramsRead[8] && ((object) Reader.LocalName == (object)id253_StartWhenDevicePluggedIn && (object) Reader.NamespaceURI == (object)id2_Item)) {
                        o.@StartWhenDevicePluggedIn = System.Xml.XmlConvert.ToBoolean(Reader.ReadElementString());
                        paramsRead[8] = true;
                    }
                    else if (!paramsRead[9] && ((object) Reader.LocalName == (object)id254_ExitWhenDeviceUnplugged && (object) Reader.NamespaceURI == (object)id2_Item)) {
                        o.@ExitWhenDeviceUnplugged = System.Xml.XmlConvert.ToBoolean(Reader.ReadElementString());
                        paramsRead[9] = true;
                    }
                    else if (!paramsRead[10] && ((object) Reader.LocalName == (object)id255_AdvancedWindow && (object) Reader.NamespaceURI == (object)id2_Item)) {
                        o.@AdvancedWindowSettings = this.Read62_AdvancedWindowSettings(false, true);
                        paramsRead[10] = true;
                    }
                    else if (!paramsRead[11] && ((object) Reader.LocalName == (object)id380_GlobalWiFi && (object) Reader.NamespaceURI == (object)id2_Item)) {
                        // GlobalWiFi is a boolean element like ShowWelcomeScreen:
                        // <GlobalWiFi>0</GlobalWiFi> sets it to false.
                        o.@GlobalWiFi = System.Xml.XmlConvert.ToBoolean(Reader.ReadElementString());
                        paramsRead[11] = true;
                    }
                    else {
                        UnknownNode((object)o, @":ShowWelcomeScreen, :ToolTipLocation, :Ribbon, :MessagePanel, :SwitchingWindows, :CustomView, :StartWhenDevicePluggedIn, :ExitWhenDeviceUnplugged, :AdvancedWindow");
                    }
                }
                else {
                    UnknownNode((object)o, @":ShowWelcomeScreen, :ToolTipLocation, :Ribbon, :MessagePanel, :SwitchingWindows, :CustomView, :StartWhenDevicePluggedIn, :ExitWhenDeviceUnplugged, :AdvancedWindow");
                }
                Reader.MoveToContent();
                CheckReaderCount(ref whileIterations121, ref readerCount121);
            }
            ReadEndElement();
            return o;
        }

        /// <summary>
        /// Reads advanced window settings: a CaptionCloseHides boolean attribute plus optional
        /// StatusView and PrioritiesView children. Each child is parsed by its own reader into
        /// StatusViewSettings and PrioritiesViewSettings.
        /// </summary>
        private global::Galrotro.Platform.AdvancedWindowSettings Read62_AdvancedWindowSettings(bool isNullable, bool checkType) {
            System.Xml.XmlQualifiedName xsiType = checkType ? GetXsiType() : null;
            bool isNull = false;
            if (isNullable) isNull = ReadNull();
            if (checkType) {
                if (xsiType == null || ((object) ((System.Xml.XmlQualifiedName)xsiType).Name == (object)id256_AdvancedWindowSettings && (object) ((System.Xml.XmlQualifiedName)xsiType).Namespace == (object)id2_Item)) {
                }
                else
                    throw CreateUnknownTypeException((System.Xml.XmlQualifiedName)xsiType);
            }
            if (isNull) return null;
            global::Galrotro.Platform.AdvancedWindowSettings o;
            o = new global::Galrotro.Platform.AdvancedWindowSettings();
            bool[] paramsRead = new bool[3];
            while (Reader.MoveToNextAttribute()) {
                if (!paramsRead[0] && ((object) Reader.LocalName == (object)id257_CaptionCloseHides && (object) Reader.NamespaceURI == (object)id2_Item)) {
                    o.@CaptionCloseHides = System.Xml.XmlConvert.ToBoolean(Reader.Value);
                    paramsRead[0] = true;
                }
                else if (!IsXmlnsAttribute(Reader.Name)) {
                    UnknownNode((object)o, @":CaptionCloseHides");
                }
            }
            Reader.MoveToElement();
            if (Reader.IsEmptyElement) {
                Reader.Skip();
                return o;
            }
            Reader.ReadStartElement();
            Reader.MoveToContent();
            int whileIterations122 = 0;
            int readerCount122 = ReaderCount;
            while (Reader.NodeType != System.Xml.XmlNodeType.EndElement && Reader.NodeType != System.Xml.XmlNodeType.None) {
                if (Reader.NodeType == System.Xml.XmlNodeType.Element) {
                    if (!paramsRead[1] && ((object) Reader.LocalName == (object)id258_StatusView && (object) Reader.NamespaceURI == (object)id2_Item)) {
                        // StatusView and PrioritiesView are independent. Either may be absent,
                        // which leaves its member at the constructor default.
                        o.@StatusViewSettings = this.Read58_StatusViewSettings(false, true);
                        paramsRead[1] = true;
                    }
                    else if (!paramsRead[2] && ((object) Reader.LocalName == (object)id259_PrioritiesView && (object) Reader.NamespaceURI == (object)id2_Item)) {
                        o.@PrioritiesViewSettings = this.Read61_PrioritiesViewSettings(false, true);
                        paramsRead[2] = true;
                    }
                    else {
                        UnknownNode((object)o, @":StatusView, :PrioritiesView");
                    }
                }
                else {
                    UnknownNode((object)o, @":StatusView, :PrioritiesView");
                }
                Reader.MoveToContent();
                CheckReaderCount(ref whileIterations122, ref readerCount122);
            }
            ReadEndElement();
            return o;
        }

        /// <summary>
        /// Reads the priorities view: two boolean attributes and an optional RankModules wrapper.
        /// The wrapper's RankModule children are read inline into RankModuleSettings, a
        /// RankModuleSettingList, instead of through a separate container method.
        /// </summary>
        private global::Galrotro.Platform.PrioritiesViewSettings Read61_PrioritiesViewSettings(bool isNullable, bool checkType) {
            System.Xml.XmlQualifiedName xsiType = checkType ? GetXsiType() : null;
            bool isNull = false;
            if (isNullable) isNull = ReadNull();
            if (checkType) {
                if (xsiType == null || ((object) ((System.Xml.XmlQualifiedName)xsiType).Name == (object)id260_PrioritiesViewSettings && (object) ((System.Xml.XmlQualifiedName)xsiType).Namespace == (object)id2_Item)) {
                }
                else
                    throw CreateUnknownTypeException((System.Xml.XmlQualifiedName)xsiType);
            }
            if (isNull) return null;
            global::Galrotro.Platform.PrioritiesViewSettings o;
            o = new global::Galrotro.Platform.PrioritiesViewSettings();
            bool[] paramsRead = new bool[3];
            while (Reader.MoveToNextAttribute()) {
                if (!paramsRead[0] && ((object) Reader.LocalName == (object)id261_AllowSelectNetworks && (object) Reader.NamespaceURI == (object)id2_Item)) {
                    o.@AllowSelectNetworks = System.Xml.XmlConvert.ToBoolean(Reader.Value);
                    paramsRead[0] = true;
                }
                else if (!paramsRead[1] && ((object) Reader.LocalName == (object)id262_AllowAddProfiles && (object) Reader.NamespaceURI == (object)id2_Item)) {
                    o.@AllowAddProfiles = System.Xml.XmlConvert.ToBoolean(Reader.Value);
                    paramsRead[1] = true;
                }
                else if (!IsXmlnsAttribute(Reader.Name)) {
                    UnknownNode((object)o, @":AllowSelectNetworks, :AllowAddProfiles");
                }
            }
            Reader.MoveToElement();
            if (Reader.IsEmptyElement) {
                Reader.Skip();
                return o;
            }
            Reader.ReadStartElement();
            Reader.MoveToContent();
            int whileIterations123 = 0;
            int readerCount123 = ReaderCount;
            while (Reader.NodeType != System.Xml.XmlNodeType.EndElement && Reader.NodeType != System.Xml.XmlNodeType.None) {
                if (Reader.NodeType == System.Xml.XmlNodeType.Element) {
                    if (!paramsRead[2] && ((object) Reader.LocalName == (object)id263_RankModules && (object) Reader.NamespaceURI == (object)id2_Item)) {
                        // ReadNull handles <RankModules xsi:nil="true"/> by consuming the wrapper.
                        // In that case no list is created or changed here, and the member stays as
                        // the constructor made it.
                        if (!ReadNull()) {
                            // The list is created only when the wrapper is present and not nil. A
                            // missing wrapper never reaches this code.
                            if ((object)(o.@RankModuleSettings) == null) o.@RankModuleSettings = new global::Galrotro.Platform.RankModuleSettingList();
                            global::Galrotro.Platform.RankModuleSettingList a_0_0 = (global::Galrotro.Platform.RankModuleSettingList)o.@RankModuleSettings;
                            // <RankModules/> leaves an existing, empty list, which consumers can
                            // tell apart from a nil wrapper.
                            if ((Reader.IsEmptyElement)) {
                                Reader.Skip();
                            }
                            else {
                                Reader.ReadStartElement();
                                Reader.MoveToContent();
                                int whileIterations124 = 0;
                                int readerCount124 = ReaderCount;
                                while (Reader.NodeType != System.Xml.XmlNodeType.EndElement && Reader.NodeType != System.Xml.XmlNodeType.None) {
                                    if (Reader.NodeType == System.Xml.XmlNodeType.Element) {
                                        if (((object) Reader.LocalName == (object)id264_RankModule && (object) Reader.NamespaceURI == (object)id2_Item)) {
                                            // Items are read with isNullable set to true, so
                                            // <RankModule xsi:nil="true"/> adds a null entry
                                            // instead of an object. Code that uses this list may
                                            // therefore meet null entries.
                                            if ((object)(a_0_0) == null) Reader.Skip(); else a_0_0.Add(this.Read60_RankModuleSetting(true, true));
                                        }
                                        else {
                                            // Unknown children inside the wrapper are reported
                                            // with a null owner, because they belong to the list
                                            // rather than to o.
                                            UnknownNode(null, @":RankModule");
                                        }
                                    }
                                    else {
                                        UnknownNode(null, @":RankModule");
                                    }
                                    Reader.MoveToContent();
                                    CheckReaderCount(ref whileIterations124, ref readerCount124);
                                }
                                // Closes the RankModules wrapper. The outer loop then continues
                                // with the next sibling of the wrapper.
                                ReadEndElement();
                            }
                        }
                        // The flag is set whether the wrapper was nil, empty or full, so only the
                        // first RankModules element is ever read.
                        paramsRead[2] = true;
                    }
                    else {
                        UnknownNode((object)o, @":RankModules");
                    }
                }
                else {
                    UnknownNode((object)o, @":RankModules");
                }
                Reader.MoveToContent();
                CheckReaderCount(ref whileIterations123, ref readerCount123);
            }
            ReadEndElement();
            return o;
        }

        /// <summary>
        /// Builds one rank-module setting from its attributes: RankModuleType through the hashtable
        /// converter, and ShowProfiles as a boolean. The list reader calls it with isNullable set
        /// to true, so xsi:nil on the element returns null.
        /// </summary>
        private global::Galrotro.Platform.RankModuleSetting Read60_RankModuleSetting(bool isNullable, bool checkType) {
            System.Xml.XmlQualifiedName xsiType = checkType ? GetXsiType() : null;
            bool isNull = false;
            if (isNullable) isNull = ReadNull();
            if (checkType) {
                if (xsiType == null || ((object) ((System.Xml.XmlQualifiedName)xsiType).Name == (object)id265_RankModuleSetting && (object) ((System.Xml.XmlQualifiedName)xsiType).Namespace == (object)id2_Item)) {
                }
                else
                    throw CreateUnknownTypeException((System.Xml.XmlQualifiedName)xsiType);
            }
            if (isNull) return null;
            global::Galrotro.Platform.RankModuleSetting o;
            o = new global::Galrotro.Platform.RankModuleSetting();
            bool[] paramsRead = new bool[2];
            while (Reader.MoveToNextAttribute()) {
                if (!paramsRead[0] && ((object) Reader.LocalName == (object)id266_RankModuleType && (object) Reader.NamespaceURI == (object)id2_Item)) {
                    o.@RankModuleType = this.Read59_RankModuleType(Reader.Value);
                    paramsRead[0] = true;
                }
                else if (!paramsRead[1] && ((object) Reader.LocalName == (object)id267_ShowProfiles && (object) Reader.NamespaceURI == (object)id2_Item)) {
                    o.@ShowProfiles = System.Xml.XmlConvert.ToBoolean(Reader.Value);
                    paramsRead[1] = true;
                }
                else if (!IsXmlnsAttribute(Reader.Name)) {
                    UnknownNode((object)o, @":RankModuleType, :ShowProfiles");
                }
            }
            Reader.MoveToElement();
            if (Reader.IsEmptyElement) {
                Reader.Skip();
                return o;
            }
            Reader.ReadStartElement();
            Reader.MoveToContent();
            int whileIterations125 = 0;
            int readerCount125 = ReaderCount;
            while (Reader.NodeType != System.Xml.XmlNodeType.EndElement && Reader.NodeType != System.Xml.XmlNodeType.None) {
                if (Reader.NodeType == System.Xml.XmlNodeType.Element) {
                    UnknownNode((object)o, @"");
                }
                else {
                    UnknownNode((object)o, @"");
                }
                Reader.MoveToContent();
                CheckReaderCount(ref whileIterations125, ref readerCount125);
            }
            ReadEndElement();
            return o;
        }

        /// <summary>
        /// Cached name-to-value table for RankModuleType, used by Read59_RankModuleType both for
        /// the Bearer attribute of service modules and for the RankModuleType attribute of rank
        /// settings. Seven names are registered and lookup is case-sensitive, so "WLAN" on its own
        /// is not a key; only PreferredWLAN and OtherWLAN are.
        /// </summary>
        internal System.Collections.Hashtable RankModuleTypeValues {
            get {
                if ((object)(_RankModuleTypeValues) == null) {
                    System.Collections.Hashtable h = new System.Collections.Hashtable();
                    h.Add(@"None", (long)global::Galrotro.Data.RankModuleType.@None);
                    h.Add(@"LAN", (long)global::Galrotro.Data.RankModuleType.@LAN);
                    h.Add(@"PreferredWLAN", (long)global::Galrotro.Data.RankModuleType.@PreferredWLAN);
                    h.Add(@"WWAN", (long)global::Galrotro.Data.RankModuleType.@WWAN);
                    h.Add(@"WebSessions", (long)global::Galrotro.Data.RankModuleType.@WebSessions);
                    h.Add(@"OtherWLAN", (long)global::Galrotro.Data.RankModuleType.@OtherWLAN);
                    h.Add(@"DialUp", (long)global::Galrotro.Data.RankModuleType.@DialUp);
                    _RankModuleTypeValues = h;
                }
                return _RankModuleTypeValues;
            }
        }

        /// <summary>
        /// Each word of the text must be one of the seven keys. "DialUp" gives DialUp, while
        /// "Dialup" throws from ToEnum.
        /// </summary>
        private global::Galrotro.Data.RankModuleType Read59_RankModuleType(string s) {
            return (global::Galrotro.Data.RankModuleType)ToEnum(s, RankModuleTypeValues, @"global::Galrotro.Data.RankModuleType");
        }

        /// <summary>
        /// Reads the status view, whose only member is a ServiceModules wrapper read inline into
        /// ServiceModuleSettings. It handles the wrapper the same way as RankModules in
        /// Read61_PrioritiesViewSettings: a nil wrapper leaves the member as constructed, an empty
        /// wrapper gives an empty list, and nil items become null entries.
        /// </summary>
        private global::Galrotro.Platform.StatusViewSettings Read58_StatusViewSettings(bool isNullable, bool checkType) {
            System.Xml.XmlQualifiedName xsiType = checkType ? GetXsiType() : null;
            bool isNull = false;
            if (isNullable) isNull = ReadNull();
            if (checkType) {
                if (xsiType == null || ((object) ((System.Xml.XmlQualifiedName)xsiType).Name == (object)id268_StatusViewSettings && (object) ((System.Xml.XmlQualifiedName)xsiType).Namespace == (object)id2_Item)) {
                }
                else
                    throw CreateUnknownTypeException((System.Xml.XmlQualifiedName)xsiType);
            }
            if (isNull) return null;
            global::Galrotro.Platform.StatusViewSettings o;
            o = new global::Galrotro.Platform.StatusViewSettings();
            bool[] paramsRead = new bool[1];
            while (Reader.MoveToNextAttribute()) {
                if (!IsXmlnsAttribute(Reader.Name)) {
                    UnknownNode((object)o);
                }
            }
            Reader.MoveToElement();
            if (Reader.IsEmptyElement) {
                Reader.Skip();
                return o;
            }
            Reader.ReadStartElement();
            Reader.MoveToContent();
            int whileIterations126 = 0;
            int readerCount126 = ReaderCount;
            while (Reader.NodeType != System.Xml.XmlNodeType.EndElement && Reader.NodeType != System.Xml.XmlNodeType.None) {
                if (Reader.NodeType == System.Xml.XmlNodeType.Element) {
                    // The wrapper name ServiceModules is the same string that
                    // Read87_ServiceModules handles elsewhere. Here the items are
                    // ServiceModuleSetting objects, not ServiceModule, and the parent decides
                    // which applies.
                    if (!paramsRead[0] && ((object) Reader.LocalName == (object)id161_ServiceModules && (object) Reader.NamespaceURI == (object)id2_Item)) {
                        if (!ReadNull()) {
                            if ((object)(o.@ServiceModuleSettings) == null) o.@ServiceModuleSettings = new global::Galrotro.Platform.ServiceModuleSettingList();
                            global::Galrotro.Platform.ServiceModuleSettingList a_0_0 = (global::Galrotro.Platform.ServiceModuleSettingList)o.@ServiceModuleSettings;
                            if ((Reader.IsEmptyElement)) {
                                Reader.Skip();
                            }
                            else {
                                Reader.ReadStartElement();
                                Reader.MoveToContent();
                                int whileIterations127 = 0;
                                int readerCount127 = ReaderCount;
                                while (Reader.NodeType != System.Xml.XmlNodeType.EndElement && Reader.NodeType != System.Xml.XmlNodeType.None) {
                                    if (Reader.NodeType == System.Xml.XmlNodeType.Element) {
                                        if (((object) Reader.LocalName == (object)id163_ServiceModule && (object) Reader.NamespaceURI == (object)id2_Item)) {
                                            // Each ServiceModule item goes to
                                            // Read57_ServiceModuleSetting, not to
                                            // Read86_ServiceModule, because this wrapper is read
                                            // inline here and never passed to
                                            // Read87_ServiceModules.
                                            if ((object)(a_0_0) == null) Reader.Skip(); else a_0_0.Add(this.Read57_ServiceModuleSetting(true, true));
                                        }
                                        else {
                                            UnknownNode(null, @":ServiceModule");
                                        }
                                    }
                                    else {
                                        UnknownNode(null, @":ServiceModule");
                                    }
                                    Reader.MoveToContent();
                                    CheckReaderCount(ref whileIterations127, ref readerCount127);
                                }
                                ReadEndElement();
                            }
                        }
                        paramsRead[0] = true;
                    }
                    else {
                        UnknownNode((object)o, @":ServiceModules");
                    }
                }
                else {
                    UnknownNode((object)o, @":ServiceModules");
                }
                Reader.MoveToContent();
                CheckReaderCount(ref whileIterations126, ref readerCount126);
            }
            ReadEndElement();
            return o;
        }

        /// <summary>
        /// Builds one display setting for a service module from its attributes: the ShowThroughput
        /// and ShowVolume booleans, and a ServiceType parsed by Read56_ServiceType.
        /// </summary>
        private global::Galrotro.Platform.ServiceModuleSetting Read57_ServiceModuleSetting(bool isNullable, bool checkType) {
            System.Xml.XmlQualifiedName xsiType = checkType ? GetXsiType() : null;
            bool isNull = false;
            if (isNullable) isNull = ReadNull();
            if (checkType) {
                if (xsiType == null || ((object) ((System.Xml.XmlQualifiedName)xsiType).Name == (object)id269_ServiceModuleSetting && (object) ((System.Xml.XmlQualifiedName)xsiType).Namespace == (object)id2_Item)) {
                }
                else
                    throw CreateUnknownTypeException((System.Xml.XmlQualifiedName)xsiType);
            }
            if (isNull) return null;
            global::Galrotro.Platform.ServiceModuleSetting o;
            o = new global::Galrotro.Platform.ServiceModuleSetting();
            bool[] paramsRead = new bool[3];
            while (Reader.MoveToNextAttribute()) {
                if (!paramsRead[0] && ((object) Reader.LocalName == (object)id270_ShowThroughput && (object) Reader.NamespaceURI == (object)id2_Item)) {
                    o.@ShowThroughput = System.Xml.XmlConvert.ToBoolean(Reader.Value);
                    paramsRead[0] = true;
                }
                else if (!paramsRead[1] && ((object) Reader.LocalName == (object)id271_ShowVolume && (object) Reader.NamespaceURI == (object)id2_Item)) {
                    o.@ShowVolume = System.Xml.XmlConvert.ToBoolean(Reader.Value);
                    paramsRead[1] = true;
                }
                else if (!paramsRead[2] && ((object) Reader.LocalName == (object)id272_ServiceType && (object) Reader.NamespaceURI == (object)id2_Item)) {
                    o.@ServiceType = this.Read56_ServiceType(Reader.Value);
                    paramsRead[2] = true;
                }
                else if (!IsXmlnsAttribute(Reader.Name)) {
                    UnknownNode((object)o, @":ShowThroughput, :ShowVolume, :ServiceType");
                }
            }
            Reader.MoveToElement();
            if (Reader.IsEmptyElement) {
                Reader.Skip();
                return o;
            }
            Reader.ReadStartElement();
            Reader.MoveToContent();
            int whileIterations128 = 0;
            int readerCount128 = ReaderCount;
            while (Reader.NodeType != System.Xml.XmlNodeType.EndElement && Reader.NodeType != System.Xml.XmlNodeType.None) {
                if (Reader.NodeType == System.Xml.XmlNodeType.Element) {
                    UnknownNode((object)o, @"");
                }
                else {
                    UnknownNode((object)o, @"");
                }
                Reader.MoveToContent();
                CheckReaderCount(ref whileIterations128, ref readerCount128);
            }
            ReadEndElement();
            return o;
        }

        /// <summary>
        /// Maps ServiceType text by exact match. The casing is mixed: WLAN is all capitals but Lan
        /// is title case, so "LAN" throws here even though RankModuleType accepts it.
        /// </summary>
        private global::Galrotro.Data.ServiceType Read56_ServiceType(string s) {
            switch (s) {
                case @"None": return global::Galrotro.Data.ServiceType.@None;
                case @"Mobile": return global::Galrotro.Data.ServiceType.@Mobile;
                case @"WebSession": return global::Galrotro.Data.ServiceType.@WebSession;
                case @"WLAN": return global::Galrotro.Data.ServiceType.@WLAN;
                case @"Lan": return global::Galrotro.Data.ServiceType.@Lan;
                case @"DialUp": return global::Galrotro.Data.ServiceType.@DialUp;
                default: throw CreateUnknownConstantException(s, typeof(global::Galrotro.Data.ServiceType));
            }
        }

        /// <summary>
        /// Reads custom view settings from a single ShowGroupNames boolean attribute. Any child
        /// content is reported and skipped.
        /// </summary>
        private global::Galrotro.Platform.CustomViewSettings Read55_CustomViewSettings(bool isNullable, bool checkType) {
            System.Xml.XmlQualifiedName xsiType = checkType ? GetXsiType() : null;
            bool isNull = false;
            if (isNullable) isNull = ReadNull();
            if (checkType) {
                if (xsiType == null || ((object) ((System.Xml.XmlQualifiedName)xsiType).Name == (object)id273_CustomViewSettings && (object) ((System.Xml.XmlQualifiedName)xsiType).Namespace == (object)id2_Item)) {
                }
                else
                    throw CreateUnknownTypeException((System.Xml.XmlQualifiedName)xsiType);
            }
            if (isNull) return null;
            global::Galrotro.Platform.CustomViewSettings o;
            o = new global::Galrotro.Platform.CustomViewSettings();
            bool[] paramsRead = new bool[1];
            while (Reader.MoveToNextAttribute()) {
                if (!paramsRead[0] && ((object) Reader.LocalName == (object)id274_ShowGroupNames && (object) Reader.NamespaceURI == (object)id2_Item)) {
                    o.@ShowGroupNames = System.Xml.XmlConvert.ToBoolean(Reader.Value);
                    paramsRead[0] = true;
                }
                else if (!IsXmlnsAttribute(Reader.Name)) {
                    UnknownNode((object)o, @":ShowGroupNames");
                }
            }
            Reader.MoveToElement();
            if (Reader.IsEmptyElement) {
                Reader.Skip();
                return o;
            }
            Reader.ReadStartElement();
            Reader.MoveToContent();
            int whileIterations129 = 0;
            int readerCount129 = ReaderCount;
            while (Reader.NodeType != System.Xml.XmlNodeType.EndElement && Reader.NodeType != System.Xml.XmlNodeType.None) {
                if (Reader.NodeType == System.Xml.XmlNodeType.Element) {
                    UnknownNode((object)o, @"");
                }
                else {
                    UnknownNode((object)o, @"");
                }
                Reader.MoveToContent();
                CheckReaderCount(ref whileIterations129, ref readerCount129);
            }
            ReadEndElement();
            return o;
        }

        /// <summary>
        /// Reads switching-window settings from four attributes. The SwitchingMode attribute here
        /// uses L0SwitchingMode, Switch or SideBySide, while the SwitchingMode element in
        /// SwitchingBehaviourDef uses Prompt, Manual or Auto. The same name string is compared in
        /// both places, and the context decides which converter applies.
        /// </summary>
        private global::Galrotro.Platform.SwitchingWindowsSettings Read54_SwitchingWindowsSettings(bool isNullable, bool checkType) {
            System.Xml.XmlQualifiedName xsiType = checkType ? GetXsiType() : null;
            bool isNull = false;
            if (isNullable) isNull = ReadNull();
            if (checkType) {
                if (xsiType == null || ((object) ((System.Xml.XmlQualifiedName)xsiType).Name == (object)id275_SwitchingWindowsSettings && (object) ((System.Xml.XmlQualifiedName)xsiType).Namespace == (object)id2_Item)) {
                }
                else
                    throw CreateUnknownTypeException((System.Xml.XmlQualifiedName)xsiType);
            }
            if (isNull) return null;
            global::Galrotro.Platform.SwitchingWindowsSettings o;
            o = new global::Galrotro.Platform.SwitchingWindowsSettings();
            bool[] paramsRead = new bool[4];
            while (Reader.MoveToNextAttribute()) {
                if (!paramsRead[0] && ((object) Reader.LocalName == (object)id40_Enabled && (object) Reader.NamespaceURI == (object)id2_Item)) {
                    o.@Enabled = System.Xml.XmlConvert.ToBoolean(Reader.Value);
                    paramsRead[0] = true;
                }
                else if (!paramsRead[1] && ((object) Reader.LocalName == (object)id181_SwitchingMode && (object) Reader.NamespaceURI == (object)id2_Item)) {
                    // SwitchingMode="Auto" is valid in SwitchingBehaviourDef but throws here,
                    // because Read51_L0SwitchingMode knows only Switch and SideBySide.
                    o.@SwitchingMode = this.Read51_L0SwitchingMode(Reader.Value);
                    paramsRead[1] = true;
                }
                else if (!paramsRead[2] && ((object) Reader.LocalName == (object)id276_StartupWindow && (object) Reader.NamespaceURI == (object)id2_Item)) {
                    o.@StartupWindow = this.Read52_L0StartupWindowType(Reader.Value);
                    paramsRead[2] = true;
                }
                else if (!paramsRead[3] && ((object) Reader.LocalName == (object)id277_StandardWindowType && (object) Reader.NamespaceURI == (object)id2_Item)) {
                    o.@StandardWindowType = this.Read53_L0StandardWindowType(Reader.Value);
                    paramsRead[3] = true;
                }
                else if (!IsXmlnsAttribute(Reader.Name)) {
                    UnknownNode((object)o, @":Enabled, :SwitchingMode, :StartupWindow, :StandardWindowType");
                }
            }
            Reader.MoveToElement();
            if (Reader.IsEmptyElement) {
                Reader.Skip();
                return o;
            }
            Reader.ReadStartElement();
            Reader.MoveToContent();
            int whileIterations130 = 0;
            int readerCount130 = ReaderCount;
            while (Reader.NodeType != System.Xml.XmlNodeType.EndElement && Reader.NodeType != System.Xml.XmlNodeType.None) {
                if (Reader.NodeType == System.Xml.XmlNodeType.Element) {
                    UnknownNode((object)o, @"");
                }
                else {
                    UnknownNode((object)o, @"");
                }
                Reader.MoveToContent();
                CheckReaderCount(ref whileIterations130, ref readerCount130);
            }
            ReadEndElement();
            return o;
        }

        /// <summary>
        /// Accepts Normal or QuickStart, spelled exactly.
        /// </summary>
        private global::Galrotro.Base.Contracts.L0StandardWindowType Read53_L0StandardWindowType(string s) {
            switch (s) {
                case @"Normal": return global::Galrotro.Base.Contracts.L0StandardWindowType.@Normal;
                case @"QuickStart": return global::Galrotro.Base.Contracts.L0StandardWindowType.@QuickStart;
                default: throw CreateUnknownConstantException(s, typeof(global::Galrotro.Base.Contracts.L0StandardWindowType));
            }
        }

        /// <summary>
        /// Accepts StandardWindow or AdvancedWindow, spelled exactly. The same words also appear in
        /// L0MessagePanelLocation, but here they map to a different enum.
        /// </summary>
        private global::Galrotro.Base.Contracts.L0StartupWindowType Read52_L0StartupWindowType(string s) {
            switch (s) {
                case @"StandardWindow": return global::Galrotro.Base.Contracts.L0StartupWindowType.@StandardWindow;
                case @"AdvancedWindow": return global::Galrotro.Base.Contracts.L0StartupWindowType.@AdvancedWindow;
                default: throw CreateUnknownConstantException(s, typeof(global::Galrotro.Base.Contracts.L0StartupWindowType));
            }
        }

        /// <summary>
        /// Accepts Switch or SideBySide, spelled exactly.
        /// </summary>
        private global::Galrotro.Base.Contracts.L0SwitchingMode Read51_L0SwitchingMode(string s) {
            switch (s) {
                case @"Switch": return global::Galrotro.Base.Contracts.L0SwitchingMode.@Switch;
                case @"SideBySide": return global::Galrotro.Base.Contracts.L0SwitchingMode.@SideBySide;
                default: throw CreateUnknownConstantException(s, typeof(global::Galrotro.Base.Contracts.L0SwitchingMode));
            }
        }

        /// <summary>
        /// Cached table behind Read50_L0MessagePanelLocation, holding three names. It is built once
        /// per reader instance on first use.
        /// </summary>
        internal System.Collections.Hashtable L0MessagePanelLocationValues {
            get {
                if ((object)(_L0MessagePanelLocationValues) == null) {
                    System.Collections.Hashtable h = new System.Collections.Hashtable();
                    h.Add(@"None", (long)global::Galrotro.Base.Contracts.L0MessagePanelLocation.@None);
                    h.Add(@"StandardWindow", (long)global::Galrotro.Base.Contracts.L0MessagePanelLocation.@StandardWindow);
                    h.Add(@"AdvancedWindow", (long)global::Galrotro.Base.Contracts.L0MessagePanelLocation.@AdvancedWindow);
                    _L0MessagePanelLocationValues = h;
                }
                return _L0MessagePanelLocationValues;
            }
        }

        /// <summary>
        /// "StandardWindow AdvancedWindow" gives both values ORed together, and "None" gives the
        /// None value on its own.
        /// </summary>
        private global::Galrotro.Base.Contracts.L0MessagePanelLocation Read50_L0MessagePanelLocation(string s) {
            return (global::Galrotro.Base.Contracts.L0MessagePanelLocation)ToEnum(s, L0MessagePanelLocationValues, @"global::Galrotro.Base.Contracts.L0MessagePanelLocation");
        }

        /// <summary>
        /// Reads a web-service call definition. Six attributes give Enabled, the post-call Action,
        /// the service URL, the target namespace, the Protocol and the method name. Child elements
        /// add an optional plugin, message box, result text and UrlDef. Any number of WsInput and
        /// WsOutput parameters are collected into two lists that are created before reading starts.
        /// </summary>
        private global::Galrotro.Platform.WsCallDef Read41_WsCallDef(bool isNullable, bool checkType) {
            System.Xml.XmlQualifiedName xsiType = checkType ? GetXsiType() : null;
            bool isNull = false;
            if (isNullable) isNull = ReadNull();
            if (checkType) {
                if (xsiType == null || ((object) ((System.Xml.XmlQualifiedName)xsiType).Name == (object)id39_WsCallDef && (object) ((System.Xml.XmlQualifiedName)xsiType).Namespace == (object)id2_Item)) {
                }
                else
                    throw CreateUnknownTypeException((System.Xml.XmlQualifiedName)xsiType);
            }
            if (isNull) return null;
            global::Galrotro.Platform.WsCallDef o;
            o = new global::Galrotro.Platform.WsCallDef();
            if ((object)(o.@WsInputs) == null) o.@WsInputs = new global::System.Collections.Generic.List<global::Galrotro.Platform.WsParam>();
            // WsInputs and WsOutputs are created even when no parameters follow, so an element
            // without them leaves two empty lists.
            global::System.Collections.Generic.List<global::Galrotro.Platform.WsParam> a_4 = (global::System.Collections.Generic.List<global::Galrotro.Platform.WsParam>)o.@WsInputs;
            if ((object)(o.@WsOutputs) == null) o.@WsOutputs = new global::System.Collections.Generic.List<global::Galrotro.Platform.WsParam>();
            global::System.Collections.Generic.List<global::Galrotro.Platform.WsParam> a_5 = (global::System.Collections.Generic.List<global::Galrotro.Platform.WsParam>)o.@WsOutputs;
            bool[] paramsRead = new bool[12];
            while (Reader.MoveToNextAttribute()) {
                if (!paramsRead[0] && ((object) Reader.LocalName == (object)id40_Enabled && (object) Reader.NamespaceURI == (object)id2_Item)) {
                    o.@Enabled = System.Xml.XmlConvert.ToBoolean(Reader.Value);
                    paramsRead[0] = true;
                }
                else if (!paramsRead[1] && ((object) Reader.LocalName == (object)id41_Action && (object) Reader.NamespaceURI == (object)id2_Item)) {
                    o.@Action = this.Read27_MessagePostAction(Reader.Value);
                    paramsRead[1] = true;
                }
                else if (!paramsRead[2] && ((object) Reader.LocalName == (object)id42_Url && (object) Reader.NamespaceURI == (object)id2_Item)) {
                    // The Url attribute is stored as the string WsUrl.
                    o.@WsUrl = Reader.Value;
                    paramsRead[2] = true;
                }
                else if (!paramsRead[3] && ((object) Reader.LocalName == (object)id43_TargetNamespace && (object) Reader.NamespaceURI == (object)id2_Item)) {
                    o.@TargetNamespace = Reader.Value;
                    paramsRead[3] = true;
                }
                else if (!paramsRead[4] && ((object) Reader.LocalName == (object)id44_Protocol && (object) Reader.NamespaceURI == (object)id2_Item)) {
                    o.@Protocol = this.Read38_WsProtocol(Reader.Value);
                    paramsRead[4] = true;
                }
                else if (!paramsRead[5] && ((object) Reader.LocalName == (object)id45_MethodName && (object) Reader.NamespaceURI == (object)id2_Item)) {
                    o.@MethodName = Reader.Value;
                    paramsRead[5] = true;
                }
                else if (!IsXmlnsAttribute(Reader.Name)) {
                    UnknownNode((object)o, @":Enabled, :Action, :Url, :TargetNamespace, :Protocol, :MethodName");
                }
            }
            Reader.MoveToElement();
            if (Reader.IsEmptyElement) {
                Reader.Skip();
                return o;
            }
            Reader.ReadStartElement();
            Reader.MoveToContent();
            int whileIterations131 = 0;
            int readerCount131 = ReaderCount;
            while (Reader.NodeType != System.Xml.XmlNodeType.EndElement && Reader.NodeType != System.Xml.XmlNodeType.None) {
                if (Reader.NodeType == System.Xml.XmlNodeType.Element) {
                    if (!paramsRead[6] && ((object) Reader.LocalName == (object)id46_Plugin && (object) Reader.NamespaceURI == (object)id2_Item)) {
                        o.@Plugin = this.Read29_QualaliaPlugin(false, true);
                        paramsRead[6] = true;
                    }
                    else if (!paramsRead[7] && ((object) Reader.LocalName == (object)id47_MsgBox && (object) Reader.NamespaceURI == (object)id2_Item)) {
                        o.@MsgBox = this.Read31_QualaliaMessage(false, true);
                        paramsRead[7] = true;
                    }
                    else if (!paramsRead[8] && ((object) Reader.LocalName == (object)id48_Result && (object) Reader.NamespaceURI == (object)id2_Item)) {
                        o.@Result = Reader.ReadElementString();
                        paramsRead[8] = true;
                    }
                    else if (!paramsRead[9] && ((object) Reader.LocalName == (object)id42_Url && (object) Reader.NamespaceURI == (object)id2_Item)) {
                        // This Url is the child element, a UrlDef stored in Url. It is separate
                        // from the Url attribute read above, and the node kind decides which
                        // branch sees it.
                        o.@Url = this.Read32_UrlDef(false, true);
                        paramsRead[9] = true;
                    }
                    else if (((object) Reader.LocalName == (object)id49_WsInput && (object) Reader.NamespaceURI == (object)id2_Item)) {
                        if ((object)(a_4) == null) Reader.Skip(); else a_4.Add(this.Read40_WsParam(false, true));
                    }
                    else if (((object) Reader.LocalName == (object)id50_WsOutput && (object) Reader.NamespaceURI == (object)id2_Item)) {
                        if ((object)(a_5) == null) Reader.Skip(); else a_5.Add(this.Read40_WsParam(false, true));
                    }
                    else {
                        UnknownNode((object)o, @":Plugin, :MsgBox, :Result, :Url, :WsInput, :WsOutput");
                    }
                }
                else {
                    UnknownNode((object)o, @":Plugin, :MsgBox, :Result, :Url, :WsInput, :WsOutput");
                }
                Reader.MoveToContent();
                CheckReaderCount(ref whileIterations131, ref readerCount131);
            }
            ReadEndElement();
            return o;
        }

        /// <summary>
        /// Builds one web-service parameter from its Name, Type and Value attributes. Value stays a
        /// string. Type, parsed by Read39_WsParamType, is stored beside it, and no conversion of
        /// Value happens here.
        /// </summary>
        private global::Galrotro.Platform.WsParam Read40_WsParam(bool isNullable, bool checkType) {
            System.Xml.XmlQualifiedName xsiType = checkType ? GetXsiType() : null;
            bool isNull = false;
            if (isNullable) isNull = ReadNull();
            if (checkType) {
                if (xsiType == null || ((object) ((System.Xml.XmlQualifiedName)xsiType).Name == (object)id51_WsParam && (object) ((System.Xml.XmlQualifiedName)xsiType).Namespace == (object)id2_Item)) {
                }
                else
                    throw CreateUnknownTypeException((System.Xml.XmlQualifiedName)xsiType);
            }
            if (isNull) return null;
            global::Galrotro.Platform.WsParam o;
            o = new global::Galrotro.Platform.WsParam();
            bool[] paramsRead = new bool[3];
            while (Reader.MoveToNextAttribute()) {
                if (!paramsRead[0] && ((object) Reader.LocalName == (object)id52_Name && (object) Reader.NamespaceURI == (object)id2_Item)) {
                    o.@Name = Reader.Value;
                    paramsRead[0] = true;
                }
                else if (!paramsRead[1] && ((object) Reader.LocalName == (object)id30_Type && (object) Reader.NamespaceURI == (object)id2_Item)) {
                    o.@Type = this.Read39_WsParamType(Reader.Value);
                    paramsRead[1] = true;
                }
                else if (!paramsRead[2] && ((object) Reader.LocalName == (object)id53_Value && (object) Reader.NamespaceURI == (object)id2_Item)) {
                    o.@Value = Reader.Value;
                    paramsRead[2] = true;
                }
                else if (!IsXmlnsAttribute(Reader.Name)) {
                    UnknownNode((object)o, @":Name, :Type, :Value");
                }
            }
            Reader.MoveToElement();
            if (Reader.IsEmptyElement) {
                Reader.Skip();
                return o;
            }
            Reader.ReadStartElement();
            Reader.MoveToContent();
            int whileIterations132 = 0;
            int readerCount132 = ReaderCount;
            while (Reader.NodeType != System.Xml.XmlNodeType.EndElement && Reader.NodeType != System.Xml.XmlNodeType.None) {
                if (Reader.NodeType == System.Xml.XmlNodeType.Element) {
                    UnknownNode((object)o, @"");
                }
                else {
                    UnknownNode((object)o, @"");
                }
                Reader.MoveToContent();
                CheckReaderCount(ref whileIterations132, ref readerCount132);
            }
            ReadEndElement();
            return o;
        }

        /// <summary>
        /// Accepts String, Integer, Boolean, Decimal or DateTime, spelled exactly.
        /// </summary>
        private global::Galrotro.Platform.WsParamType Read39_WsParamType(string s) {
            switch (s) {
                case @"String": return global::Galrotro.Platform.WsParamType.@String;
                case @"Integer": return global::Galrotro.Platform.WsParamType.@Integer;
                case @"Boolean": return global::Galrotro.Platform.WsParamType.@Boolean;
                case @"Decimal": return global::Galrotro.Platform.WsParamType.@Decimal;
                case @"DateTime": return global::Galrotro.Platform.WsParamType.@DateTime;
                default: throw CreateUnknownConstantException(s, typeof(global::Galrotro.Platform.WsParamType));
            }
        }

        /// <summary>
        /// Maps Protocol text to NoSoap, Soap11 or Soap12, case-sensitive.
        /// </summary>
        private global::Galrotro.Base.Contracts.WsProtocol Read38_WsProtocol(string s) {
            switch (s) {
                case @"NoSoap": return global::Galrotro.Base.Contracts.WsProtocol.@NoSoap;
                case @"Soap11": return global::Galrotro.Base.Contracts.WsProtocol.@Soap11;
                case @"Soap12": return global::Galrotro.Base.Contracts.WsProtocol.@Soap12;
                default: throw CreateUnknownConstantException(s, typeof(global::Galrotro.Base.Contracts.WsProtocol));
            }
        }

        /// <summary>
        /// Reads an incoming USSD definition. Attributes give the Enabled and ReportError booleans,
        /// an OKPattern string, the post-action and an EventID. Optional Plugin, MsgBox, Result and
        /// Url children follow. Child handling matches WsCallDef apart from the parameter lists.
        /// </summary>
        private global::Galrotro.Platform.InUssdDef Read33_InUssdDef(bool isNullable, bool checkType) {
            System.Xml.XmlQualifiedName xsiType = checkType ? GetXsiType() : null;
            bool isNull = false;
            if (isNullable) isNull = ReadNull();
            if (checkType) {
                if (xsiType == null || ((object) ((System.Xml.XmlQualifiedName)xsiType).Name == (object)id68_InUssdDef && (object) ((System.Xml.XmlQualifiedName)xsiType).Namespace == (object)id2_Item)) {
                }
                else
                    throw CreateUnknownTypeException((System.Xml.XmlQualifiedName)xsiType);
            }
            if (isNull) return null;
            global::Galrotro.Platform.InUssdDef o;
            o = new global::Galrotro.Platform.InUssdDef();
            bool[] paramsRead = new bool[9];
            while (Reader.MoveToNextAttribute()) {
                if (!paramsRead[0] && ((object) Reader.LocalName == (object)id40_Enabled && (object) Reader.NamespaceURI == (object)id2_Item)) {
                    o.@Enabled = System.Xml.XmlConvert.ToBoolean(Reader.Value);
                    paramsRead[0] = true;
                }
                else if (!paramsRead[1] && ((object) Reader.LocalName == (object)id69_ReportError && (object) Reader.NamespaceURI == (object)id2_Item)) {
                    o.@ReportError = System.Xml.XmlConvert.ToBoolean(Reader.Value);
                    paramsRead[1] = true;
                }
                else if (!paramsRead[2] && ((object) Reader.LocalName == (object)id70_OKPattern && (object) Reader.NamespaceURI == (object)id2_Item)) {
                    // OKPattern is stored as text. Nothing here checks that it is a valid pattern.
                    o.@OKPattern = Reader.Value;
                    paramsRead[2] = true;
                }
                else if (!paramsRead[3] && ((object) Reader.LocalName == (object)id41_Action && (object) Reader.NamespaceURI == (object)id2_Item)) {
                    // Action uses the same Read27_MessagePostAction converter as WsCallDef, so
                    // both accept the same nine names.
                    o.@Action = this.Read27_MessagePostAction(Reader.Value);
                    paramsRead[3] = true;
                }
                else if (!paramsRead[4] && ((object) Reader.LocalName == (object)id65_EventID && (object) Reader.NamespaceURI == (object)id2_Item)) {
                    o.@EventID = Reader.Value;
                    paramsRead[4] = true;
                }
                else if (!IsXmlnsAttribute(Reader.Name)) {
                    UnknownNode((object)o, @":Enabled, :ReportError, :OKPattern, :Action, :EventID");
                }
            }
            Reader.MoveToElement();
            if (Reader.IsEmptyElement) {
                Reader.Skip();
                return o;
            }
            Reader.ReadStartElement();
            Reader.MoveToContent();
            int whileIterations133 = 0;
            int readerCount133 = ReaderCount;
            while (Reader.NodeType != System.Xml.XmlNodeType.EndElement && Reader.NodeType != System.Xml.XmlNodeType.None) {
                if (Reader.NodeType == System.Xml.XmlNodeType.Element) {
                    if (!paramsRead[5] && ((object) Reader.LocalName == (object)id46_Plugin && (object) Reader.NamespaceURI == (object)id2_Item)) {
                        o.@Plugin = this.Read29_QualaliaPlugin(false, true);
                        paramsRead[5] = true;
                    }
                    else if (!paramsRead[6] && ((object) Reader.LocalName == (object)id47_MsgBox && (object) Reader.NamespaceURI == (object)id2_Item)) {
                        o.@MsgBox = this.Read31_QualaliaMessage(false, true);
                        paramsRead[6] = true;
                    }
                    else if (!paramsRead[7] && ((object) Reader.LocalName == (object)id48_Result && (object) Reader.NamespaceURI == (object)id2_Item)) {
                        o.@Result = Reader.ReadElementString();
                        paramsRead[7] = true;
                    }
                    else if (!paramsRead[8] && ((object) Reader.LocalName == (object)id42_Url && (object) Reader.NamespaceURI == (object)id2_Item)) {
                        o.@Url = this.Read32_UrlDef(false, true);
                        paramsRead[8] = true;
                    }
                    else {
                        UnknownNode((object)o, @":Plugin, :MsgBox, :Result, :Url");
                    }
                }
                else {
                    UnknownNode((object)o, @":Plugin, :MsgBox, :Result, :Url");
                }
                Reader.MoveToContent();
                CheckReaderCount(ref whileIterations133, ref readerCount133);
            }
            ReadEndElement();
            return o;
        }

        /// <summary>
        /// Reads a URL holder from its upper-case URL attribute. This differs from the Url name
        /// used by the elements that contain it.
        /// </summary>
        private global::Galrotro.Platform.UrlDef Read32_UrlDef(bool isNullable, bool checkType) {
            System.Xml.XmlQualifiedName xsiType = checkType ? GetXsiType() : null;
            bool isNull = false;
            if (isNullable) isNull = ReadNull();
            if (checkType) {
                if (xsiType == null || ((object) ((System.Xml.XmlQualifiedName)xsiType).Name == (object)id54_UrlDef && (object) ((System.Xml.XmlQualifiedName)xsiType).Namespace == (object)id2_Item)) {
                }
                else
                    throw CreateUnknownTypeException((System.Xml.XmlQualifiedName)xsiType);
            }
            if (isNull) return null;
            global::Galrotro.Platform.UrlDef o;
            o = new global::Galrotro.Platform.UrlDef();
            bool[] paramsRead = new bool[1];
            while (Reader.MoveToNextAttribute()) {
                if (!paramsRead[0] && ((object) Reader.LocalName == (object)id55_URL && (object) Reader.NamespaceURI == (object)id2_Item)) {
                    o.@URL = Reader.Value;
                    paramsRead[0] = true;
                }
                else if (!IsXmlnsAttribute(Reader.Name)) {
                    UnknownNode((object)o, @":URL");
                }
            }
            Reader.MoveToElement();
            if (Reader.IsEmptyElement) {
                Reader.Skip();
                return o;
            }
            Reader.ReadStartElement();
            Reader.MoveToContent();
            int whileIterations134 = 0;
            int readerCount134 = ReaderCount;
            while (Reader.NodeType != System.Xml.XmlNodeType.EndElement && Reader.NodeType != System.Xml.XmlNodeType.None) {
                if (Reader.NodeType == System.Xml.XmlNodeType.Element) {
                    UnknownNode((object)o, @"");
                }
                else {
                    UnknownNode((object)o, @"");
                }
                Reader.MoveToContent();
                CheckReaderCount(ref whileIterations134, ref readerCount134);
            }
            ReadEndElement();
            return o;
        }

        /// <summary>
        /// Reads a message box: the Show boolean and Icon attributes, then Caption and Text
        /// children as plain strings.
        /// </summary>
        private global::Galrotro.Platform.QualaliaMessage Read31_QualaliaMessage(bool isNullable, bool checkType) {
            System.Xml.XmlQualifiedName xsiType = checkType ? GetXsiType() : null;
            bool isNull = false;
            if (isNullable) isNull = ReadNull();
            if (checkType) {
                if (xsiType == null || ((object) ((System.Xml.XmlQualifiedName)xsiType).Name == (object)id56_QualaliaMessage && (object) ((System.Xml.XmlQualifiedName)xsiType).Namespace == (object)id2_Item)) {
                }
                else
                    throw CreateUnknownTypeException((System.Xml.XmlQualifiedName)xsiType);
            }
            if (isNull) return null;
            global::Galrotro.Platform.QualaliaMessage o;
            o = new global::Galrotro.Platform.QualaliaMessage();
            bool[] paramsRead = new bool[4];
            while (Reader.MoveToNextAttribute()) {
                if (!paramsRead[0] && ((object) Reader.LocalName == (object)id57_Show && (object) Reader.NamespaceURI == (object)id2_Item)) {
                    o.@Show = System.Xml.XmlConvert.ToBoolean(Reader.Value);
                    paramsRead[0] = true;
                }
                else if (!paramsRead[1] && ((object) Reader.LocalName == (object)id58_Icon && (object) Reader.NamespaceURI == (object)id2_Item)) {
                    o.@Icon = this.Read30_MessageBoxIcon(Reader.Value);
                    paramsRead[1] = true;
                }
                else if (!IsXmlnsAttribute(Reader.Name)) {
                    UnknownNode((object)o, @":Show, :Icon");
                }
            }
            Reader.MoveToElement();
            if (Reader.IsEmptyElement) {
                Reader.Skip();
                return o;
            }
            Reader.ReadStartElement();
            Reader.MoveToContent();
            int whileIterations135 = 0;
            int readerCount135 = ReaderCount;
            while (Reader.NodeType != System.Xml.XmlNodeType.EndElement && Reader.NodeType != System.Xml.XmlNodeType.None) {
                if (Reader.NodeType == System.Xml.XmlNodeType.Element) {
                    if (!paramsRead[2] && ((object) Reader.LocalName == (object)id59_Caption && (object) Reader.NamespaceURI == (object)id2_Item)) {
                        o.@Caption = Reader.ReadElementString();
                        paramsRead[2] = true;
                    }
                    else if (!paramsRead[3] && ((object) Reader.LocalName == (object)id60_Text && (object) Reader.NamespaceURI == (object)id2_Item)) {
                        o.@Text = Reader.ReadElementString();
                        paramsRead[3] = true;
                    }
                    else {
                        UnknownNode((object)o, @":Caption, :Text");
                    }
                }
                else {
                    UnknownNode((object)o, @":Caption, :Text");
                }
                Reader.MoveToContent();
                CheckReaderCount(ref whileIterations135, ref readerCount135);
            }
            ReadEndElement();
            return o;
        }

        /// <summary>
        /// Maps Icon text to the Windows Forms MessageBoxIcon enum. Only None, Hand, Question,
        /// Exclamation and Asterisk are accepted; other member names of that enum that share these
        /// values are not listed here and throw.
        /// </summary>
        private global::System.Windows.Forms.MessageBoxIcon Read30_MessageBoxIcon(string s) {
            switch (s) {
                case @"None": return global::System.Windows.Forms.MessageBoxIcon.@None;
                case @"Hand": return global::System.Windows.Forms.MessageBoxIcon.@Hand;
                case @"Question": return global::System.Windows.Forms.MessageBoxIcon.@Question;
                case @"Exclamation": return global::System.Windows.Forms.MessageBoxIcon.@Exclamation;
                case @"Asterisk": return global::System.Windows.Forms.MessageBoxIcon.@Asterisk;
                default: throw CreateUnknownConstantException(s, typeof(global::System.Windows.Forms.MessageBoxIcon));
            }
        }

        /// <summary>
        /// Builds one plugin reference. Name, StartMode, UI, ActivateIn and EventID come from
        /// attributes; UI is stored as the boolean HasUI, and ActivateIn is kept unparsed in
        /// ActivateInString. Path and Param come from the text of child elements. Slots 0 to 4 are
        /// attributes and 5 and 6 are elements.
        /// </summary>
        private global::Galrotro.Platform.QualaliaPlugin Read29_QualaliaPlugin(bool isNullable, bool checkType) {
            System.Xml.XmlQualifiedName xsiType = checkType ? GetXsiType() : null;
            bool isNull = false;
            if (isNullable) isNull = ReadNull();
            if (checkType) {
                if (xsiType == null || ((object) ((System.Xml.XmlQualifiedName)xsiType).Name == (object)id61_QualaliaPlugin && (object) ((System.Xml.XmlQualifiedName)xsiType).Namespace == (object)id2_Item)) {
                }
                else
                    throw CreateUnknownTypeException((System.Xml.XmlQualifiedName)xsiType);
            }
            if (isNull) return null;
            global::Galrotro.Platform.QualaliaPlugin o;
            o = new global::Galrotro.Platform.QualaliaPlugin();
            bool[] paramsRead = new bool[7];
            while (Reader.MoveToNextAttribute()) {
                if (!paramsRead[0] && ((object) Reader.LocalName == (object)id52_Name && (object) Reader.NamespaceURI == (object)id2_Item)) {
                    o.@Name = Reader.Value;
                    paramsRead[0] = true;
                }
                else if (!paramsRead[1] && ((object) Reader.LocalName == (object)id62_StartMode && (object) Reader.NamespaceURI == (object)id2_Item)) {
                    // StartMode must be one of the 27 exact names in Read28_L0StartPlugin;
                    // anything else throws.
                    o.@StartMode = this.Read28_L0StartPlugin(Reader.Value);
                    paramsRead[1] = true;
                }
                else if (!paramsRead[2] && ((object) Reader.LocalName == (object)id63_UI && (object) Reader.NamespaceURI == (object)id2_Item)) {
                    // The XML attribute is UI, and it fills the member HasUI. UI="1" sets it to
                    // true.
                    o.@HasUI = System.Xml.XmlConvert.ToBoolean(Reader.Value);
                    paramsRead[2] = true;
                }
                else if (!paramsRead[3] && ((object) Reader.LocalName == (object)id64_ActivateIn && (object) Reader.NamespaceURI == (object)id2_Item)) {
                    // ActivateIn stays a raw string, so no enum check happens on it during the
                    // read.
                    o.@ActivateInString = Reader.Value;
                    paramsRead[3] = true;
                }
                else if (!paramsRead[4] && ((object) Reader.LocalName == (object)id65_EventID && (object) Reader.NamespaceURI == (object)id2_Item)) {
                    o.@EventID = Reader.Value;
                    paramsRead[4] = true;
                }
                else if (!IsXmlnsAttribute(Reader.Name)) {
                    UnknownNode((object)o, @":Name, :StartMode, :UI, :ActivateIn, :EventID");
                }
            }
            Reader.MoveToElement();
            if (Reader.IsEmptyElement) {
                Reader.Skip();
                return o;
            }
            Reader.ReadStartElement();
            Reader.MoveToContent();
            int whileIterations136 = 0;
            int readerCount136 = ReaderCount;
            while (Reader.NodeType != System.Xml.XmlNodeType.EndElement && Reader.NodeType != System.Xml.XmlNodeType.None) {
                if (Reader.NodeType == System.Xml.XmlNodeType.Element) {
                    if (!paramsRead[5] && ((object) Reader.LocalName == (object)id66_Path && (object) Reader.NamespaceURI == (object)id2_Item)) {
                        o.@Path = Reader.ReadElementString();
                        paramsRead[5] = true;
                    }
                    else if (!paramsRead[6] && ((object) Reader.LocalName == (object)id67_Param && (object) Reader.NamespaceURI == (object)id2_Item)) {
                        o.@Param = Reader.ReadElementString();
                        paramsRead[6] = true;
                    }
                    else {
                        UnknownNode((object)o, @":Path, :Param");
                    }
                }
                else {
                    UnknownNode((object)o, @":Path, :Param");
                }
                Reader.MoveToContent();
                CheckReaderCount(ref whileIterations136, ref readerCount136);
            }
            ReadEndElement();
            return o;
        }

        /// <summary>
        /// This converter is a switch, so StartMode takes exactly one name. Unlike the hashtable
        /// converters, a combination separated by spaces, such as "OnStart OnExit", throws.
        /// </summary>
        private global::Galrotro.Base.Contracts.L0StartPlugin Read28_L0StartPlugin(string s) {
            switch (s) {
                case @"Never": return global::Galrotro.Base.Contracts.L0StartPlugin.@Never;
                case @"OnStart": return global::Galrotro.Base.Contracts.L0StartPlugin.@OnStart;
                case @"OnExit": return global::Galrotro.Base.Contracts.L0StartPlugin.@OnExit;
                case @"ShowModalDialog": return global::Galrotro.Base.Contracts.L0StartPlugin.@ShowModalDialog;
                case @"OnAccountChanged": return global::Galrotro.Base.Contracts.L0StartPlugin.@OnAccountChanged;
                case @"BeforeConnect": return global::Galrotro.Base.Contracts.L0StartPlugin.@BeforeConnect;
                case @"OnConnected": return global::Galrotro.Base.Contracts.L0StartPlugin.@OnConnected;
                case @"OnConnectFailed": return global::Galrotro.Base.Contracts.L0StartPlugin.@OnConnectFailed;
                case @"BeforeDisconnect": return global::Galrotro.Base.Contracts.L0StartPlugin.@BeforeDisconnect;
                case @"OnDisconnected": return global::Galrotro.Base.Contracts.L0StartPlugin.@OnDisconnected;
                case @"OnMisaliaError": return global::Galrotro.Base.Contracts.L0StartPlugin.@OnMisaliaError;
                case @"OnOpcoChanged": return global::Galrotro.Base.Contracts.L0StartPlugin.@OnOpcoChanged;
                case @"OnNetworkAttach": return global::Galrotro.Base.Contracts.L0StartPlugin.@OnNetworkAttach;
                case @"OnCurrentDevice": return global::Galrotro.Base.Contracts.L0StartPlugin.@OnCurrentDevice;
                case @"OnDeviceDetected": return global::Galrotro.Base.Contracts.L0StartPlugin.@OnDeviceDetected;
                case @"OnLacChanged": return global::Galrotro.Base.Contracts.L0StartPlugin.@OnLacChanged;
                case @"OnCellChanged": return global::Galrotro.Base.Contracts.L0StartPlugin.@OnCellChanged;
                case @"OnRncChanged": return global::Galrotro.Base.Contracts.L0StartPlugin.@OnRncChanged;
                case @"OnGpsChanged": return global::Galrotro.Base.Contracts.L0StartPlugin.@OnGpsChanged;
                case @"OnAbcSwitchingMode": return global::Galrotro.Base.Contracts.L0StartPlugin.@OnAbcSwitchingMode;
                case @"OnRegistryChanged": return global::Galrotro.Base.Contracts.L0StartPlugin.@OnRegistryChanged;
                case @"OnSmsReceived": return global::Galrotro.Base.Contracts.L0StartPlugin.@OnSmsReceived;
                case @"OnUssdReceived": return global::Galrotro.Base.Contracts.L0StartPlugin.@OnUssdReceived;
                case @"OnInitialized": return global::Galrotro.Base.Contracts.L0StartPlugin.@OnInitialized;
                case @"InternetConnected": return global::Galrotro.Base.Contracts.L0StartPlugin.@InternetConnected;
                case @"InternetDisconnected": return global::Galrotro.Base.Contracts.L0StartPlugin.@InternetDisconnected;
                case @"OnDemand": return global::Galrotro.Base.Contracts.L0StartPlugin.@OnDemand;
                default: throw CreateUnknownConstantException(s, typeof(global::Galrotro.Base.Contracts.L0StartPlugin));
            }
        }

        /// <summary>
        /// Maps Action text to MessagePostAction. Nine names are accepted, including Ignore, and
        /// MSISDN must be written in upper case.
        /// </summary>
        private global::Galrotro.Platform.MessagePostAction Read27_MessagePostAction(string s) {
            switch (s) {
                case @"MessageBox": return global::Galrotro.Platform.MessagePostAction.@MessageBox;
                case @"Browser": return global::Galrotro.Platform.MessagePostAction.@Browser;
                case @"Plugin": return global::Galrotro.Platform.MessagePostAction.@Plugin;
                case @"HomeZone": return global::Galrotro.Platform.MessagePostAction.@HomeZone;
                case @"MSISDN": return global::Galrotro.Platform.MessagePostAction.@MSISDN;
                case @"Voucher": return global::Galrotro.Platform.MessagePostAction.@Voucher;
                case @"Balance": return global::Galrotro.Platform.MessagePostAction.@Balance;
                case @"Update": return global::Galrotro.Platform.MessagePostAction.@Update;
                case @"Ignore": return global::Galrotro.Platform.MessagePostAction.@Ignore;
                default: throw CreateUnknownConstantException(s, typeof(global::Galrotro.Platform.MessagePostAction));
            }
        }

        /// <summary>
        /// Reads an outgoing USSD definition entirely from attributes: Enabled, SendWhen, Number,
        /// ReportError and Msg. Number and Msg are kept verbatim as strings, and SendWhen goes
        /// through Read25_L0Hotspot.
        /// </summary>
        private global::Galrotro.Platform.OutUssdDef Read26_OutUssdDef(bool isNullable, bool checkType) {
            System.Xml.XmlQualifiedName xsiType = checkType ? GetXsiType() : null;
            bool isNull = false;
            if (isNullable) isNull = ReadNull();
            if (checkType) {
                if (xsiType == null || ((object) ((System.Xml.XmlQualifiedName)xsiType).Name == (object)id71_OutUssdDef && (object) ((System.Xml.XmlQualifiedName)xsiType).Namespace == (object)id2_Item)) {
                }
                else
                    throw CreateUnknownTypeException((System.Xml.XmlQualifiedName)xsiType);
            }
            if (isNull) return null;
            global::Galrotro.Platform.OutUssdDef o;
            o = new global::Galrotro.Platform.OutUssdDef();
            bool[] paramsRead = new bool[5];
            while (Reader.MoveToNextAttribute()) {
                if (!paramsRead[0] && ((object) Reader.LocalName == (object)id40_Enabled && (object) Reader.NamespaceURI == (object)id2_Item)) {
                    o.@Enabled = System.Xml.XmlConvert.ToBoolean(Reader.Value);
                    paramsRead[0] = true;
                }
                else if (!paramsRead[1] && ((object) Reader.LocalName == (object)id72_SendWhen && (object) Reader.NamespaceURI == (object)id2_Item)) {
                    // SendWhen takes one L0Hotspot name. A plugin StartMode name such as OnStart
                    // is not valid here.
                    o.@SendWhen = this.Read25_L0Hotspot(Reader.Value);
                    paramsRead[1] = true;
                }
                else if (!paramsRead[2] && ((object) Reader.LocalName == (object)id73_Number && (object) Reader.NamespaceURI == (object)id2_Item)) {
                    o.@Number = Reader.Value;
                    paramsRead[2] = true;
                }
                else if (!paramsRead[3] && ((object) Reader.LocalName == (object)id69_ReportError && (object) Reader.NamespaceURI == (object)id2_Item)) {
                    o.@ReportError = System.Xml.XmlConvert.ToBoolean(Reader.Value);
                    paramsRead[3] = true;
                }
                else if (!paramsRead[4] && ((object) Reader.LocalName == (object)id74_Msg && (object) Reader.NamespaceURI == (object)id2_Item)) {
                    o.@Msg = Reader.Value;
                    paramsRead[4] = true;
                }
                else if (!IsXmlnsAttribute(Reader.Name)) {
                    UnknownNode((object)o, @":Enabled, :SendWhen, :Number, :ReportError, :Msg");
                }
            }
            Reader.MoveToElement();
            if (Reader.IsEmptyElement) {
                Reader.Skip();
                return o;
            }
            Reader.ReadStartElement();
            Reader.MoveToContent();
            int whileIterations137 = 0;
            int readerCount137 = ReaderCount;
            while (Reader.NodeType != System.Xml.XmlNodeType.EndElement && Reader.NodeType != System.Xml.XmlNodeType.None) {
                if (Reader.NodeType == System.Xml.XmlNodeType.Element) {
                    UnknownNode((object)o, @"");
                }
                else {
                    UnknownNode((object)o, @"");
                }
                Reader.MoveToContent();
                CheckReaderCount(ref whileIterations137, ref readerCount137);
            }
            ReadEndElement();
            return o;
        }

        /// <summary>
        /// Maps SendWhen text to L0Hotspot. Its names overlap heavily with L0StartPlugin, but the
        /// two sets differ: OnRequested exists only here, while OnStart, ShowModalDialog and
        /// OnDemand exist only in the plugin enum. Copying a value from one kind of element to the
        /// other can make it throw.
        /// </summary>
        private global::Galrotro.Base.Contracts.L0Hotspot Read25_L0Hotspot(string s) {
            switch (s) {
                case @"Never": return global::Galrotro.Base.Contracts.L0Hotspot.@Never;
                case @"BeforeConnect": return global::Galrotro.Base.Contracts.L0Hotspot.@BeforeConnect;
                case @"OnConnected": return global::Galrotro.Base.Contracts.L0Hotspot.@OnConnected;
                case @"OnConnectFailed": return global::Galrotro.Base.Contracts.L0Hotspot.@OnConnectFailed;
                case @"BeforeDisconnect": return global::Galrotro.Base.Contracts.L0Hotspot.@BeforeDisconnect;
                case @"OnDisconnected": return global::Galrotro.Base.Contracts.L0Hotspot.@OnDisconnected;
                case @"OnAccountChanged": return global::Galrotro.Base.Contracts.L0Hotspot.@OnAccountChanged;
                case @"OnOpcoChanged": return global::Galrotro.Base.Contracts.L0Hotspot.@OnOpcoChanged;
                case @"OnAbcSwitchingMode": return global::Galrotro.Base.Contracts.L0Hotspot.@OnAbcSwitchingMode;
                case @"OnMisaliaError": return global::Galrotro.Base.Contracts.L0Hotspot.@OnMisaliaError;
                case @"OnNetworkAttach": return global::Galrotro.Base.Contracts.L0Hotspot.@OnNetworkAttach;
                case @"OnCurrentDevice": return global::Galrotro.Base.Contracts.L0Hotspot.@OnCurrentDevice;
                case @"OnDeviceDetected": return global::Galrotro.Base.Contracts.L0Hotspot.@OnDeviceDetected;
                case @"OnLacChanged": return global::Galrotro.Base.Contracts.L0Hotspot.@OnLacChanged;
                case @"OnRncChanged": return global::Galrotro.Base.Contracts.L0Hotspot.@OnRncChanged;
                case @"OnCellChanged": return global::Galrotro.Base.Contracts.L0Hotspot.@OnCellChanged;
                case @"OnGpsChanged": return global::Galrotro.Base.Contracts.L0Hotspot.@OnGpsChanged;
                case @"OnUssdReceived": return global::Galrotro.Base.Contracts.L0Hotspot.@OnUssdReceived;
                case @"OnSmsReceived": return global::Galrotro.Base.Contracts.L0Hotspot.@OnSmsReceived;
                case @"OnRegistryChanged": return global::Galrotro.Base.Contracts.L0Hotspot.@OnRegistryChanged;
                case @"OnExit": return global::Galrotro.Base.Contracts.L0Hotspot.@OnExit;
                case @"OnInitialized": return global::Galrotro.Base.Contracts.L0Hotspot.@OnInitialized;
                case @"OnRequested": return global::Galrotro.Base.Contracts.L0Hotspot.@OnRequested;
                case @"InternetConnected": return global::Galrotro.Base.Contracts.L0Hotspot.@InternetConnected;
                case @"InternetDisconnected": return global::Galrotro.Base.Contracts.L0Hotspot.@InternetDisconnected;
                default: throw CreateUnknownConstantException(s, typeof(global::Galrotro.Base.Contracts.L0Hotspot));
            }
        }

        /// <summary>
        /// Reads the feature switches of the configuration from child element text: ten booleans,
        /// two integer timeouts, an alerts path and two communication modes. SmsCommunication and
        /// UssdCommunication share Read8_L0Communication. Feature has no attributes.
        /// </summary>
        private global::Galrotro.Platform.OPCO.Feature Read9_Feature(bool isNullable, bool checkType) {
            System.Xml.XmlQualifiedName xsiType = checkType ? GetXsiType() : null;
            bool isNull = false;
            if (isNullable) isNull = ReadNull();
            if (checkType) {
                if (xsiType == null || ((object) ((System.Xml.XmlQualifiedName)xsiType).Name == (object)id358_Feature && (object) ((System.Xml.XmlQualifiedName)xsiType).Namespace == (object)id2_Item)) {
                }
                else
                    throw CreateUnknownTypeException((System.Xml.XmlQualifiedName)xsiType);
            }
            if (isNull) return null;
            global::Galrotro.Platform.OPCO.Feature o;
            o = new global::Galrotro.Platform.OPCO.Feature();
            bool[] paramsRead = new bool[15];
            while (Reader.MoveToNextAttribute()) {
                if (!IsXmlnsAttribute(Reader.Name)) {
                    UnknownNode((object)o);
                }
            }
            Reader.MoveToElement();
            if (Reader.IsEmptyElement) {
                Reader.Skip();
                return o;
            }
            Reader.ReadStartElement();
            Reader.MoveToContent();
            int whileIterations138 = 0;
            int readerCount138 = ReaderCount;
            while (Reader.NodeType != System.Xml.XmlNodeType.EndElement && Reader.NodeType != System.Xml.XmlNodeType.None) {
                if (Reader.NodeType == System.Xml.XmlNodeType.Element) {
                    // The XML element names here are upper case, like the members ABC, LAN, WWAN,
                    // WLAN, SMS and VPN. Matching is case-sensitive, so <Abc> is reported as
                    // unknown instead of setting ABC.
                    if (!paramsRead[0] && ((object) Reader.LocalName == (object)id359_ABC && (object) Reader.NamespaceURI == (object)id2_Item)) {
                        o.@ABC = System.Xml.XmlConvert.ToBoolean(Reader.ReadElementString());
                        paramsRead[0] = true;
                    }
                    else if (!paramsRead[1] && ((object) Reader.LocalName == (object)id315_LAN && (object) Reader.NamespaceURI == (object)id2_Item)) {
                        o.@LAN = System.Xml.XmlConvert.ToBoolean(Reader.ReadElementString());
                        paramsRead[1] = true;
                    }
                    else if (!paramsRead[2] && ((object) Reader.LocalName == (object)id170_WWAN && (object) Reader.NamespaceURI == (object)id2_Item)) {
                        o.@WWAN = System.Xml.XmlConvert.ToBoolean(Reader.ReadElementString());
                        paramsRead[2] = true;
                    }
                    else if (!paramsRead[3] && ((object) Reader.LocalName == (object)id293_WLAN && (object) Reader.NamespaceURI == (object)id2_Item)) {
                        o.@WLAN = System.Xml.XmlConvert.ToBoolean(Reader.ReadElementString());
                        paramsRead[3] = true;
                    }
                    else if (!paramsRead[4] && ((object) Reader.LocalName == (object)id204_SMS && (object) Reader.NamespaceURI == (object)id2_Item)) {
                        o.@SMS = System.Xml.XmlConvert.ToBoolean(Reader.ReadElementString());
                        paramsRead[4] = true;
                    }
                    else if (!paramsRead[5] && ((object) Reader.LocalName == (object)id360_VPN && (object) Reader.NamespaceURI == (object)id2_Item)) {
                        o.@VPN = System.Xml.XmlConvert.ToBoolean(Reader.ReadElementString());
                        paramsRead[5] = true;
                    }
                    else if (!paramsRead[6] && ((object) Reader.LocalName == (object)id316_DialUp && (object) Reader.NamespaceURI == (object)id2_Item)) {
                        o.@DialUp = System.Xml.XmlConvert.ToBoolean(Reader.ReadElementString());
                        paramsRead[6] = true;
                    }
                    else if (!paramsRead[7] && ((object) Reader.LocalName == (object)id361_SavePIN && (object) Reader.NamespaceURI == (object)id2_Item)) {
                        o.@SavePIN = System.Xml.XmlConvert.ToBoolean(Reader.ReadElementString());
                        paramsRead[7] = true;
                    }
                    else if (!paramsRead[8] && ((object) Reader.LocalName == (object)id362_PowerOn && (object) Reader.NamespaceURI == (object)id2_Item)) {
                        o.@PowerOn = System.Xml.XmlConvert.ToBoolean(Reader.ReadElementString());
                        paramsRead[8] = true;
                    }
                    else if (!paramsRead[9] && ((object) Reader.LocalName == (object)id363_Ipv6 && (object) Reader.NamespaceURI == (object)id2_Item)) {
                        o.@Ipv6 = System.Xml.XmlConvert.ToBoolean(Reader.ReadElementString());
                        paramsRead[9] = true;
                    }
                    else if (!paramsRead[10] && ((object) Reader.LocalName == (object)id364_NetworkSearchTimeout && (object) Reader.NamespaceURI == (object)id2_Item)) {
                        // Timeouts are whole numbers.
                        // <NetworkSearchTimeout>60</NetworkSearchTimeout> stores 60, with no unit
                        // conversion here.
                        o.@NetworkSearchTimeout = System.Xml.XmlConvert.ToInt32(Reader.ReadElementString());
                        paramsRead[10] = true;
                    }
                    else if (!paramsRead[11] && ((object) Reader.LocalName == (object)id365_NetworkSearchTimeoutAuto && (object) Reader.NamespaceURI == (object)id2_Item)) {
                        o.@NetworkSearchTimeoutAuto = System.Xml.XmlConvert.ToInt32(Reader.ReadElementString());
                        paramsRead[11] = true;
                    }
                    else if (!paramsRead[12] && ((object) Reader.LocalName == (object)id366_AlertsPath && (object) Reader.NamespaceURI == (object)id2_Item)) {
                        // AlertsPath is stored as written, and the path is not checked for
                        // existence.
                        o.@AlertsPath = Reader.ReadElementString();
                        paramsRead[12] = true;
                    }
                    else if (!paramsRead[13] && ((object) Reader.LocalName == (object)id367_SmsCommunication && (object) Reader.NamespaceURI == (object)id2_Item)) {
                        // Both communication modes use Read8_L0Communication, so SMS and USSD
                        // accept the same four words.
                        o.@SmsCommunication = this.Read8_L0Communication(Reader.ReadElementString());
                        paramsRead[13] = true;
                    }
                    else if (!paramsRead[14] && ((object) Reader.LocalName == (object)id368_UssdCommunication && (object) Reader.NamespaceURI == (object)id2_Item)) {
                        o.@UssdCommunication = this.Read8_L0Communication(Reader.ReadElementString());
                        paramsRead[14] = true;
                    }
                    else {
                        UnknownNode((object)o, @":ABC, :LAN, :WWAN, :WLAN, :SMS, :VPN, :DialUp, :SavePIN, :PowerOn, :Ipv6, :NetworkSearchTimeout, :NetworkSearchTimeoutAuto, :AlertsPath, :SmsCommunication, :UssdCommunication");
                    }
                }
                else {
                    UnknownNode((object)o, @":ABC, :LAN, :WWAN, :WLAN, :SMS, :VPN, :DialUp, :SavePIN, :PowerOn, :Ipv6, :NetworkSearchTimeout, :NetworkSearchTimeoutAuto, :AlertsPath, :SmsCommunication, :UssdCommunication");
                }
                Reader.MoveToContent();
                CheckReaderCount(ref whileIterations138, ref readerCount138);
            }
            ReadEndElement();
            return o;
        }

        /// <summary>
        /// Accepts On, Off, OnNoUI or NotSupported, spelled exactly. It is used for both the SMS
        /// and the USSD communication modes.
        /// </summary>
        private global::Galrotro.Base.Contracts.L0Communication Read8_L0Communication(string s) {
            switch (s) {
                case @"On": return global::Galrotro.Base.Contracts.L0Communication.@On;
                case @"Off": return global::Galrotro.Base.Contracts.L0Communication.@Off;
                case @"OnNoUI": return global::Galrotro.Base.Contracts.L0Communication.@OnNoUI;
                case @"NotSupported": return global::Galrotro.Base.Contracts.L0Communication.@NotSupported;
                default: throw CreateUnknownConstantException(s, typeof(global::Galrotro.Base.Contracts.L0Communication));
            }
        }

        /// <summary>
        /// Reads the operator entry, with attribute names that differ from the members. CCMNC fills
        /// the integer CcMnc, Opco fills PartnerName, Phone fills SmscPhoneNumber, and PhonePrefix
        /// and TrunkPrefix fill the matching Smsc members; Country and a DisplayLocalNumber boolean
        /// are also read. The children are RcvrOpcos, a GenericProperties set, and Locs, read by
        /// Read6_Localisations.
        /// </summary>
        private global::Galrotro.Platform.OpcoEntry Read7_OpcoEntry(bool isNullable, bool checkType) {
            System.Xml.XmlQualifiedName xsiType = checkType ? GetXsiType() : null;
            bool isNull = false;
            if (isNullable) isNull = ReadNull();
            if (checkType) {
                if (xsiType == null || ((object) ((System.Xml.XmlQualifiedName)xsiType).Name == (object)id369_OpcoEntry && (object) ((System.Xml.XmlQualifiedName)xsiType).Namespace == (object)id2_Item)) {
                }
                else
                    throw CreateUnknownTypeException((System.Xml.XmlQualifiedName)xsiType);
            }
            if (isNull) return null;
            global::Galrotro.Platform.OpcoEntry o;
            o = new global::Galrotro.Platform.OpcoEntry();
            bool[] paramsRead = new bool[9];
            while (Reader.MoveToNextAttribute()) {
                if (!paramsRead[0] && ((object) Reader.LocalName == (object)id370_CCMNC && (object) Reader.NamespaceURI == (object)id2_Item)) {
                    // CCMNC is parsed as a single Int32, so leading zeros in the text are not
                    // kept: "02301" gives 2301.
                    o.@CcMnc = System.Xml.XmlConvert.ToInt32(Reader.Value);
                    paramsRead[0] = true;
                }
                else if (!paramsRead[1] && ((object) Reader.LocalName == (object)id371_Opco && (object) Reader.NamespaceURI == (object)id2_Item)) {
                    // The Opco attribute becomes PartnerName as plain text.
                    o.@PartnerName = Reader.Value;
                    paramsRead[1] = true;
                }
                else if (!paramsRead[2] && ((object) Reader.LocalName == (object)id372_Country && (object) Reader.NamespaceURI == (object)id2_Item)) {
                    o.@Country = Reader.Value;
                    paramsRead[2] = true;
                }
                else if (!paramsRead[3] && ((object) Reader.LocalName == (object)id215_Phone && (object) Reader.NamespaceURI == (object)id2_Item)) {
                    o.@SmscPhoneNumber = Reader.Value;
                    paramsRead[3] = true;
                }
                else if (!paramsRead[4] && ((object) Reader.LocalName == (object)id373_PhonePrefix && (object) Reader.NamespaceURI == (object)id2_Item)) {
                    o.@SmscPhonePrefix = Reader.Value;
                    paramsRead[4] = true;
                }
                else if (!paramsRead[5] && ((object) Reader.LocalName == (object)id374_TrunkPrefix && (object) Reader.NamespaceURI == (object)id2_Item)) {
                    o.@SmscTrunkPrefix = Reader.Value;
                    paramsRead[5] = true;
                }
                else if (!paramsRead[6] && ((object) Reader.LocalName == (object)id375_DisplayLocalNumber && (object) Reader.NamespaceURI == (object)id2_Item)) {
                    o.@DisplayLocalNumber = System.Xml.XmlConvert.ToBoolean(Reader.Value);
                    paramsRead[6] = true;
                }
                else if (!IsXmlnsAttribute(Reader.Name)) {
                    UnknownNode((object)o, @":CCMNC, :Opco, :Country, :Phone, :PhonePrefix, :TrunkPrefix, :DisplayLocalNumber");
                }
            }
            Reader.MoveToElement();
            if (Reader.IsEmptyElement) {
                Reader.Skip();
                return o;
            }
            Reader.ReadStartElement();
            Reader.MoveToContent();
            int whileIterations139 = 0;
            int readerCount139 = ReaderCount;
            while (Reader.NodeType != System.Xml.XmlNodeType.EndElement && Reader.NodeType != System.Xml.XmlNodeType.None) {
                if (Reader.NodeType == System.Xml.XmlNodeType.Element) {
                    if (!paramsRead[7] && ((object) Reader.LocalName == (object)id376_RcvrOpcos && (object) Reader.NamespaceURI == (object)id2_Item)) {
                        // RcvrOpcos is a key-value set read by Read4_GenericProperties. Its
                        // entries are not interpreted here.
                        o.@RcvrOpcos = this.Read4_GenericProperties(false, true);
                        paramsRead[7] = true;
                    }
                    else if (!paramsRead[8] && ((object) Reader.LocalName == (object)id117_Locs && (object) Reader.NamespaceURI == (object)id2_Item)) {
                        o.@Locs = this.Read6_Localisations(false, true);
                        paramsRead[8] = true;
                    }
                    else {
                        UnknownNode((object)o, @":RcvrOpcos, :Locs");
                    }
                }
                else {
                    UnknownNode((object)o, @":RcvrOpcos, :Locs");
                }
                Reader.MoveToContent();
                CheckReaderCount(ref whileIterations139, ref readerCount139);
            }
            ReadEndElement();
            return o;
        }

        /// <summary>
        /// Reads a generic key-value set: an optional Default attribute and any number of Prop
        /// children, each parsed by Read3_GenericProperty and appended in order. Duplicate keys are
        /// kept as separate list entries; nothing here merges or checks them.
        /// </summary>
        private global::Galrotro.Platform.GenericProperties Read4_GenericProperties(bool isNullable, bool checkType) {
            System.Xml.XmlQualifiedName xsiType = checkType ? GetXsiType() : null;
            bool isNull = false;
            if (isNullable) isNull = ReadNull();
            if (checkType) {
                if (xsiType == null || ((object) ((System.Xml.XmlQualifiedName)xsiType).Name == (object)id229_GenericProperties && (object) ((System.Xml.XmlQualifiedName)xsiType).Namespace == (object)id2_Item)) {
                }
                else
                    throw CreateUnknownTypeException((System.Xml.XmlQualifiedName)xsiType);
            }
            if (isNull) return null;
            global::Galrotro.Platform.GenericProperties o;
            o = new global::Galrotro.Platform.GenericProperties();
            // Props is created before the empty-element check, so a set with no Prop children
            // still has an empty list.
            if ((object)(o.@Props) == null) o.@Props = new global::System.Collections.Generic.List<global::Galrotro.Platform.GenericProperty>();
            global::System.Collections.Generic.List<global::Galrotro.Platform.GenericProperty> a_0 = (global::System.Collections.Generic.List<global::Galrotro.Platform.GenericProperty>)o.@Props;
            bool[] paramsRead = new bool[2];
            while (Reader.MoveToNextAttribute()) {
                if (!paramsRead[0] && ((object) Reader.LocalName == (object)id230_Default && (object) Reader.NamespaceURI == (object)id2_Item)) {
                    o.@Default = Reader.Value;
                    paramsRead[0] = true;
                }
                else if (!IsXmlnsAttribute(Reader.Name)) {
                    UnknownNode((object)o, @":Default");
                }
            }
            Reader.MoveToElement();
            if (Reader.IsEmptyElement) {
                Reader.Skip();
                return o;
            }
            Reader.ReadStartElement();
            Reader.MoveToContent();
            int whileIterations140 = 0;
            int readerCount140 = ReaderCount;
            while (Reader.NodeType != System.Xml.XmlNodeType.EndElement && Reader.NodeType != System.Xml.XmlNodeType.None) {
                if (Reader.NodeType == System.Xml.XmlNodeType.Element) {
                    if (((object) Reader.LocalName == (object)id231_Prop && (object) Reader.NamespaceURI == (object)id2_Item)) {
                        if ((object)(a_0) == null) Reader.Skip(); else a_0.Add(this.Read3_GenericProperty(false, true));
                    }
                    else {
                        UnknownNode((object)o, @":Prop");
                    }
                }
                else {
                    UnknownNode((object)o, @":Prop");
                }
                Reader.MoveToContent();
                CheckReaderCount(ref whileIterations140, ref readerCount140);
            }
            ReadEndElement();
            return o;
        }

        /// <summary>
        /// Builds one property from its Key and Val attributes, both kept as raw strings. An absent
        /// Key leaves that member at its constructor default.
        /// </summary>
        private global::Galrotro.Platform.GenericProperty Read3_GenericProperty(bool isNullable, bool checkType) {
            System.Xml.XmlQualifiedName xsiType = checkType ? GetXsiType() : null;
            bool isNull = false;
            if (isNullable) isNull = ReadNull();
            if (checkType) {
                if (xsiType == null || ((object) ((System.Xml.XmlQualifiedName)xsiType).Name == (object)id232_GenericProperty && (object) ((System.Xml.XmlQualifiedName)xsiType).Namespace == (object)id2_Item)) {
                }
                else
                    throw CreateUnknownTypeException((System.Xml.XmlQualifiedName)xsiType);
            }
            if (isNull) return null;
            global::Galrotro.Platform.GenericProperty o;
            o = new global::Galrotro.Platform.GenericProperty();
            bool[] paramsRead = new bool[2];
            while (Reader.MoveToNextAttribute()) {
                if (!paramsRead[0] && ((object) Reader.LocalName == (object)id233_Key && (object) Reader.NamespaceURI == (object)id2_Item)) {
                    o.@Key = Reader.Value;
                    paramsRead[0] = true;
                }
                else if (!paramsRead[1] && ((object) Reader.LocalName == (object)id234_Val && (object) Reader.NamespaceURI == (object)id2_Item)) {
                    o.@Val = Reader.Value;
                    paramsRead[1] = true;
                }
                else if (!IsXmlnsAttribute(Reader.Name)) {
                    UnknownNode((object)o, @":Key, :Val");
                }
            }
            Reader.MoveToElement();
            if (Reader.IsEmptyElement) {
                Reader.Skip();
                return o;
            }
            Reader.ReadStartElement();
            Reader.MoveToContent();
            int whileIterations141 = 0;
            int readerCount141 = ReaderCount;
            while (Reader.NodeType != System.Xml.XmlNodeType.EndElement && Reader.NodeType != System.Xml.XmlNodeType.None) {
                if (Reader.NodeType == System.Xml.XmlNodeType.Element) {
                    UnknownNode((object)o, @"");
                }
                else {
                    UnknownNode((object)o, @"");
                }
                Reader.MoveToContent();
                CheckReaderCount(ref whileIterations141, ref readerCount141);
            }
            ReadEndElement();
            return o;
        }

        /// <summary>
        /// Reads build metadata from the CreationDate and VersionInfo child elements. BuildVersion
        /// takes no attributes.
        /// </summary>
        private global::Galrotro.Platform.BuildVersion Read2_BuildVersion(bool isNullable, bool checkType) {
            System.Xml.XmlQualifiedName xsiType = checkType ? GetXsiType() : null;
            bool isNull = false;
            if (isNullable) isNull = ReadNull();
            if (checkType) {
                if (xsiType == null || ((object) ((System.Xml.XmlQualifiedName)xsiType).Name == (object)id377_BuildVersion && (object) ((System.Xml.XmlQualifiedName)xsiType).Namespace == (object)id2_Item)) {
                }
                else
                    throw CreateUnknownTypeException((System.Xml.XmlQualifiedName)xsiType);
            }
            if (isNull) return null;
            global::Galrotro.Platform.BuildVersion o;
            o = new global::Galrotro.Platform.BuildVersion();
            bool[] paramsRead = new bool[2];
            while (Reader.MoveToNextAttribute()) {
                if (!IsXmlnsAttribute(Reader.Name)) {
                    UnknownNode((object)o);
                }
            }
            Reader.MoveToElement();
            if (Reader.IsEmptyElement) {
                Reader.Skip();
                return o;
            }
            Reader.ReadStartElement();
            Reader.MoveToContent();
            int whileIterations142 = 0;
            int readerCount142 = ReaderCount;
            while (Reader.NodeType != System.Xml.XmlNodeType.EndElement && Reader.NodeType != System.Xml.XmlNodeType.None) {
                if (Reader.NodeType == System.Xml.XmlNodeType.Element) {
                    if (!paramsRead[0] && ((object) Reader.LocalName == (object)id378_CreationDate && (object) Reader.NamespaceURI == (object)id2_Item)) {
                        // ToDateTime parses the text in the XML Schema date and time formats that
                        // the serializer supports. Text in any other format throws and ends the
                        // read.
                        o.@CreationDate = ToDateTime(Reader.ReadElementString());
                        paramsRead[0] = true;
                    }
                    else if (!paramsRead[1] && ((object) Reader.LocalName == (object)id379_VersionInfo && (object) Reader.NamespaceURI == (object)id2_Item)) {
                        o.@VersionInfo = Reader.ReadElementString();
                        paramsRead[1] = true;
                    }
                    else {
                        UnknownNode((object)o, @":CreationDate, :VersionInfo");
                    }
                }
                else {
                    UnknownNode((object)o, @":CreationDate, :VersionInfo");
                }
                Reader.MoveToContent();
                CheckReaderCount(ref whileIterations142, ref readerCount142);
            }
            ReadEndElement();
            return o;
        }

        /// <summary>
        /// Cache fields for the name-to-value lookup tables. Each of the three used in this part is
        /// filled by its property getter on first use and then reused for the life of this reader
        /// instance.
        /// </summary>
        System.Collections.Hashtable _L0DestinationValues;
        System.Collections.Hashtable _RankModuleTypeValues;
        System.Collections.Hashtable _L0MessagePanelLocationValues;
        System.Collections.Hashtable _L0ToolTipLocationValues;
        System.Collections.Hashtable _SecurityValues;

        /// <summary>
        /// Name strings for every element, attribute and type name compared in this reader. Because
        /// the comparisons are by reference, each field must hold the atomized instance from the
        /// reader's name table before any Read method runs. A field that is still null never
        /// matches a node, so every node would then be treated as unknown.
        /// </summary>
        string id1_OPCO;
        /// <summary>
        /// id2_Item is the namespace checked on every node and in every xsi:type test, for
        /// attributes and elements alike. A node with the right local name in any other namespace
        /// goes to UnknownNode.
        /// </summary>
        string id2_Item;
        string id3_BuildVersionInfo;
        string id4_OpcoData;
        string id5_Features;
        string id6_APNs;
        string id7_DisplayNames;
        string id8_UsageView;
        string id9_Balance;
        string id10_Misc;
        string id11_Setup;
        string id12_OpcoButtons;
        string id13_OpcoPlugins;
        string id14_SimActivation;
        string id15_ReportingData;
        string id16_SmsData;
        string id17_HomeZone;
        string id18_AlwaysBestConnected;
        string id19_Voucher;
        string id20_UltraCard;
        string id21_DialUpSettings;
        string id22_OwnNumber;
        string id23_SpecialSMS;
        string id24_SpecialUssd;
        string id25_Registration;
        string id26_ConflictManagerType;
        string id27_SpecialUpdates;
        string id28_UpdatesDef;
        string id29_Update;
        string id30_Type;
        string id31_Roaming;
        string id32_Frequency;
        string id33_Timeout;
        string id34_OutSMS;
        string id35_InSMS;
        string id36_OutUssd;
        string id37_InUssd;
        string id38_WsCall;
        string id39_WsCallDef;
        string id40_Enabled;
        string id41_Action;
        string id42_Url;
        string id43_TargetNamespace;
        string id44_Protocol;
        string id45_MethodName;
        string id46_Plugin;
        string id47_MsgBox;
        string id48_Result;
        string id49_WsInput;
        string id50_WsOutput;
        string id51_WsParam;
        string id52_Name;
        string id53_Value;
        string id54_UrlDef;
        string id55_URL;
        string id56_QualaliaMessage;
        string id57_Show;
        string id58_Icon;
        string id59_Caption;
        string id60_Text;
        string id61_QualaliaPlugin;
        string id62_StartMode;
        string id63_UI;
        string id64_ActivateIn;
        string id65_EventID;
        string id66_Path;
        string id67_Param;
        string id68_InUssdDef;
        string id69_ReportError;
        string id70_OKPattern;
        string id71_OutUssdDef;
        string id72_SendWhen;
        string id73_Number;
        string id74_Msg;
        string id75_InSMSDef;
        string id76_InBox;
        string id77_Notification;
        string id78_Class;
        string id79_OutSMSDef;
        string id80_OutBox;
        string id81_CommonRegistrationDef;
        string id82_RegistrationLink;
        string id83_Feedback;
        string id84_SpecialUssdDef;
        string id85_Incoming;
        string id86_Outgoing;
        string id87_SpecialSMSDef;
        string id88_OwnNumberDef;
        string id89_WSCall;
        string id90_DialUpDef;
        string id91_DefaultLoginSuffix;
        string id92_DialUpConnections;
        string id93_DialUpConnection;
        string id94_Login;
        string id95_UltraCardDef;
        string id96_Activate;
        string id97_Status;
        string id98_RequestMaster;
        string id99_RequestSlave;
        string id100_SetMaster;
        string id101_ActivateForSmsError;
        string id102_VoucherDef;
        string id103_InputPattern;
        string id104_MinLen;
        string id105_MaxLen;
        string id106_Command;
        string id107_ResultOkPattern;
        string id108_UsePass;
        string id109_PassPattern;
        string id110_PassMinLen;
        string id111_PassMaxLen;
        string id112_VoucherCodeTitle;
        string id113_VoucherCodeLabel;
        string id114_VoucherPassLabel;
        string id115_VoucherCodeRunning;
        string id116_ShowOriginal;
        string id117_Locs;
        string id118_Localisations;
        string id119_Loc;
        string id120_Localisation;
        string id121_Lang;
        string id122_Id;
        string id123_AlwaysBestConnectedDef;
        string id124_WWanOpenBrowserUrl;
        string id125_WLanOpenBrowserUrl;
        string id126_PrefWlans;
        string id127_SwitchingBehaviour;
        string id128_AutoVpn;
        string id129_National;
        string id130_International;
        string id131_QoS;
        string id132_Wispr;
        string id133_WisprDef;
        string id134_Algorithm;
        string id135_AllowAutoRedirect;
        string id136_Arbitrary;
        string id137_KeepAlive;
        string id138_CredentialsTimeout;
        string id139_PollingTimeout;
        string id140_LogoffTimeout;
        string id141_FailureTimeout;
        string id142_HotspotUrl;
        string id143_LogoffUrl;
        string id144_UserAgent;
        string id145_AnchorPointDef;
        string id146_Latency;
        string id147_ResponsePattern;
        string id148_Server;
        string id149_QosDef;
        string id150_Wwan2WlanBandwidth;
        string id151_Wlan2WwanBandwidth;
        string id152_SuccessTimeout;
        string id153_MainServer;
        string id154_BackupServer;
        string id155_MainServerFile;
        string id156_BackupServerFile;
        string id157_RoamingSpecificDef;
        string id158_AnchorPoint1;
        string id159_AnchorPoint2;
        string id160_Modules;
        string id161_ServiceModules;
        string id162_Module;
        string id163_ServiceModule;
        string id164_Bearer;
        string id165_Visible;
        string id166_Index;
        string id167_Expanded;
        string id168_AutoVpnDef;
        string id169_VpnGlobal;
        string id170_WWAN;
        string id171_WebSessions;
        string id172_PreferredWlan;
        string id173_OtherWlan;
        string id174_SwitchingBehaviourDef;
        string id175_PreventWhenRoaming;
        string id176_PreventWhenWebSessions;
        string id177_PreventWhenVpn;
        string id178_PreventWhenBusy;
        string id179_PreventWhenIpv4;
        string id180_PreventWhenNew;
        string id181_SwitchingMode;
        string id182_OnButtonSwitchingMode;
        string id183_RememberOnButtonMode;
        string id184_SuspendMethod;
        string id185_StepDownPeriod;
        string id186_AutoDisconnectManual;
        string id187_HasSpecialModeChange;
        string id188_PromptWhenRoaming;
        string id189_PromptWhenWebSessions;
        string id190_PromptWhenVpn;
        string id191_PromptWhenBusy;
        string id192_PreferredWlans;
        string id193_SSID;
        string id194_FileName;
        string id195_Locked;
        string id196_WISPr;
        string id197_WisprData;
        string id198_ServerCertificate;
        string id199_ServerCertificateData;
        string id200_Fingerprint;
        string id201_PublicKey;
        string id202_HomeZoneSettings;
        string id203_UserOnOff;
        string id204_SMS;
        string id205_NotificationTime;
        string id206_MessageValidity;
        string id207_LeaveCopyOnSIM;
        string id208_UseLeaveCopyOnSIM;
        string id209_Reporting;
        string id210_PrivacyDenied;
        string id211_LAC;
        string id212_Cell;
        string id213_APN;
        string id214_SimActivationCheck;
        string id215_Phone;
        string id216_Email;
        string id217_QualaliaPlugins;
        string id218_QualaliaPrograms;
        string id219_Version;
        string id220_QualaliaProgram;
        string id221_Reminder;
        string id222_Mode;
        string id223_Minimize;
        string id224_I;
        string id225_CreateIn;
        string id226_Tooltip;
        string id227_Image;
        string id228_NotExist;
        string id229_GenericProperties;
        string id230_Default;
        string id231_Prop;
        string id232_GenericProperty;
        string id233_Key;
        string id234_Val;
        string id235_SetupSettings;
        string id236_AskEULA;
        string id237_AskReports;
        string id238_ReportingEnabled;
        string id239_AskMarketSegment;
        string id240_AskInstallationPath;
        string id241_InstallationPath;
        string id242_DesktopShortcutForMISALIA;
        string id243_DesktopShortcutForSMS;
        string id244_MiscData;
        string id245_Start;
        string id246_Exit;
        string id247_ShowWelcomeScreen;
        string id248_ToolTipLocation;
        string id249_Ribbon;
        string id250_MessagePanel;
        string id251_SwitchingWindows;
        string id252_CustomView;
        string id253_StartWhenDevicePluggedIn;
        string id254_ExitWhenDeviceUnplugged;
        string id255_AdvancedWindow;
        string id256_AdvancedWindowSettings;
        string id257_CaptionCloseHides;
        string id258_StatusView;
        string id259_PrioritiesView;
        string id260_PrioritiesViewSettings;
        string id261_AllowSelectNetworks;
        string id262_AllowAddProfiles;
        string id263_RankModules;
        string id264_RankModule;
        string id265_RankModuleSetting;
        string id266_RankModuleType;
        string id267_ShowProfiles;
        string id268_StatusViewSettings;
        string id269_ServiceModuleSetting;
        string id270_ShowThroughput;
        string id271_ShowVolume;
        string id272_ServiceType;
        string id273_CustomViewSettings;
        string id274_ShowGroupNames;
        string id275_SwitchingWindowsSettings;
        string id276_StartupWindow;
        string id277_StandardWindowType;
        string id278_RibbonSettings;
        string id279_IsMinimized;
        string id280_RibbonTab;
        string id281_RibbonTabSetting;
        string id282_Replace;
        string id283_With;
        string id284_BalanceTitle;
        string id285_UsageViewDef;
        string id286_View;
        string id287_SessionAndMonthlySelection;
        string id288_ShowWlan;
        string id289_Source;
        string id290_OnlineBill;
        string id291_Limits;
        string id292_WarnDisplay;
        string id293_WLAN;
        string id294_Limit;
        string id295_Data;
        string id296_Time;
        string id297_UseData;
        string id298_Prevent;
        string id299_WarnBefore;
        string id300_WarnWhen;
        string id301_StartDay;
        string id302_DisplayName;
        string id303_Abc;
        string id304_GPRS;
        string id305_G3;
        string id306_GSM;
        string id307_HSDPA;
        string id308_EDGE;
        string id309_LTE;
        string id310_LTEOrG3;
        string id311_HSPA;
        string id312_WebSessionsName;
        string id313_HSUPA;
        string id314_HSPAPLUS;
        string id315_LAN;
        string id316_DialUp;
        string id317_Contract;
        string id318_Prepay;
        string id319_Service;
        string id320_MarketSegment;
        string id321_MarketSegmentSelection;
        string id322_AccountMenuName;
        string id323_CustomViewName;
        string id324_CustomViewGroupName1;
        string id325_CustomViewGroupName2;
        string id326_CustomViewGroupName3;
        string id327_CustomViewGroupName4;
        string id328_ApplicationName;
        string id329_ApplicationShortName;
        string id330_NetworkName;
        string id331_Apns;
        string id332_SwitchMarketSegment;
        string id333_RoamingPartners;
        string id334_RoamingPartner;
        string id335_Plmn;
        string id336_PLMN;
        string id337_Op;
        string id338_WWANProfile;
        string id339_Account;
        string id340_Apn;
        string id341_HomeOP;
        string id342_Pass;
        string id343_DNS;
        string id344_DNSv6;
        string id345_DNS2;
        string id346_DNS2v6;
        string id347_User;
        string id348_ConnectionBehaviour;
        string id349_IpAddress;
        string id350_Ipv6Address;
        string id351_WINS;
        string id352_WINS2;
        string id353_Security;
        string id354_RequestAuthentDetails;
        string id355_UseAuthentication;
        string id356_RememberPassword;
        string id357_Network;
        string id358_Feature;
        string id359_ABC;
        string id360_VPN;
        string id361_SavePIN;
        string id362_PowerOn;
        string id363_Ipv6;
        string id364_NetworkSearchTimeout;
        string id365_NetworkSearchTimeoutAuto;
        string id366_AlertsPath;
        string id367_SmsCommunication;
        string id368_UssdCommunication;
        string id369_OpcoEntry;
        string id370_CCMNC;
        string id371_Opco;
        string id372_Country;
        string id373_PhonePrefix;
        string id374_TrunkPrefix;
        string id375_DisplayLocalNumber;
        string id376_RcvrOpcos;
        string id377_BuildVersion;
        string id378_CreationDate;
        string id379_VersionInfo;
        string id380_GlobalWiFi;
    }
}
