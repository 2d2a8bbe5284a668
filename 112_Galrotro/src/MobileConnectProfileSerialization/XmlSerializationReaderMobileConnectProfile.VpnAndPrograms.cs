/*
 * Turns XML elements into profile data objects: VPN settings, a container of programs, each
 * program's plugin and localisations, and enum values carried in attribute text. Each element
 * reader follows one sequence: check an optional xsi:type against the single expected name, honour
 * xsi:nil when the caller allows it, create the object, take the known attributes, then, unless
 * the element is self-closing, walk the child nodes until the end tag. A per-call bool array
 * records which members were already set, so a repeated child is reported instead of overwriting
 * the first. The container reader calls the program reader, which calls the localisation, plugin
 * and enum readers, so one call on the container consumes the whole subtree and leaves the reader
 * just after its end tag.
 */
using System;
using System.Xml;
using System.Xml.Serialization;

    namespace Galrotro.MobileConnectProfileSerialization {
    
    /// <remarks/>
    public partial class XmlSerializationReaderMobileConnectProfile : System.Xml.Serialization.XmlSerializationReader {
        
        /// <summary>
        /// Reads one VpnDef element with the reader on its start tag and returns with the reader
        /// past the matching end tag. Six members come from attributes and twenty-four from child
        /// elements. The result is null only when isNullable is true and ReadNull reports a nil
        /// element; otherwise a new object is always returned, even for an empty element.
        /// </summary>
        private Galrotro.Data.MobileConnectProfile.VpnDef Read38_VpnDef(bool isNullable, bool checkType) {
            // With checkType false, xsiType stays null and the type test below is skipped
            // entirely.
            System.Xml.XmlQualifiedName xsiType = checkType ? GetXsiType() : null;
            bool isNull = false;
            // ReadNull is consulted only when the caller allows null. A nil element still passes
            // through the type test before null is returned, so a mismatched xsi:type throws even
            // when the element is marked nil.
            if (isNullable) isNull = ReadNull();
            if (checkType) {
            // Accepts either no xsi:type or exactly the VpnDef name in the expected namespace; any
            // other type name throws CreateUnknownTypeException. Names and namespaces are compared
            // by reference, not by string value, so a match depends on the id fields holding the
            // same string instances the reader returns for those names.
            if (xsiType == null || ((object) ((System.Xml.XmlQualifiedName)xsiType).Name == (object)id188_VpnDef && (object) ((System.Xml.XmlQualifiedName)xsiType).Namespace == (object)id2_Item)) {
            }
            else
                throw CreateUnknownTypeException(((System.Xml.XmlQualifiedName)xsiType));
            }
            // The null return comes after the type test, so no attributes or content of a nil
            // element are read into an object here.
            if (isNull) return null;
            Galrotro.Data.MobileConnectProfile.VpnDef o;
            o = new Galrotro.Data.MobileConnectProfile.VpnDef();
            // Slot i turns true the first time member i is set. Slots 0–23 belong to child
            // elements and 24–29 to attributes, so the array length of 30 must grow with any new
            // member.
            bool[] paramsRead = new bool[30];
            // MoveToNextAttribute steps through the start tag's attributes in document order and
            // leaves the reader on the last one. Each name is tested against every member not yet
            // set, in a fixed order.
            while (Reader.MoveToNextAttribute()) {
                if (!paramsRead[24] && ((object) Reader.LocalName == (object)id189_ManualProxy && (object) Reader.NamespaceURI == (object)id2_Item)) {
                    // XmlConvert.ToBoolean accepts only true, false, 1 or 0, with surrounding
                    // whitespace allowed; any other text, such as yes, throws FormatException and
                    // aborts the whole read.
                    o.ManualProxy = System.Xml.XmlConvert.ToBoolean(Reader.Value);
                    paramsRead[24] = true;
                }
                else if (!paramsRead[25] && ((object) Reader.LocalName == (object)id190_Proxy && (object) Reader.NamespaceURI == (object)id2_Item)) {
                    // String attributes are stored as given: an empty attribute yields an empty
                    // string, and a missing attribute leaves the property at whatever value the
                    // new object already had.
                    o.Proxy = Reader.Value;
                    paramsRead[25] = true;
                }
                else if (!paramsRead[26] && ((object) Reader.LocalName == (object)id191_Port && (object) Reader.NamespaceURI == (object)id2_Item)) {
                    // XmlConvert.ToInt32 parses invariant-culture digits with an optional sign.
                    // Port="8080" gives 8080, "80.5" throws FormatException, and a value above
                    // 2147483647 throws OverflowException.
                    o.Port = System.Xml.XmlConvert.ToInt32(Reader.Value);
                    paramsRead[26] = true;
                }
                else if (!paramsRead[27] && ((object) Reader.LocalName == (object)id192_Bypass && (object) Reader.NamespaceURI == (object)id2_Item)) {
                    o.Bypass = System.Xml.XmlConvert.ToBoolean(Reader.Value);
                    paramsRead[27] = true;
                }
                else if (!paramsRead[28] && ((object) Reader.LocalName == (object)id193_Script && (object) Reader.NamespaceURI == (object)id2_Item)) {
                    // The Script value is stored as plain text; nothing here checks its form.
                    o.Script = Reader.Value;
                    paramsRead[28] = true;
                }
                else if (!paramsRead[29] && ((object) Reader.LocalName == (object)id194_NoProxyWhenNoVPN && (object) Reader.NamespaceURI == (object)id2_Item)) {
                    o.NoProxyWhenNoVPN = System.Xml.XmlConvert.ToBoolean(Reader.Value);
                    paramsRead[29] = true;
                }
                else if (!IsXmlnsAttribute(Reader.Name)) {
                    UnknownNode((object)o, ":ManualProxy, :Proxy, :Port, :Bypass, :Script, :NoProxyWhenNoVPN");
                }
            }
            // After the attribute loop the reader sits on an attribute node; it has to return to
            // the element because IsEmptyElement and ReadStartElement apply only to the element
            // node.
            Reader.MoveToElement();
            // A self-closing VpnDef has no children and no end tag, so Skip moves past it and the
            // object is returned with only its attribute values filled.
            if (Reader.IsEmptyElement) {
                Reader.Skip();
                return o;
            }
            // ReadStartElement consumes the start tag and MoveToContent skips whitespace, comments
            // and processing instructions, so the loop starts on the first child element, a text
            // node or the end tag.
            Reader.ReadStartElement();
            Reader.MoveToContent();
            // The iteration counter and the snapshot of ReaderCount are handed to CheckReaderCount
            // on every pass to detect a loop that stops advancing the reader.
            int whileIterations73 = 0;
            int readerCount73 = ReaderCount;
            // The loop ends at this element's end tag or at end of input, where NodeType is None.
            // Every branch must move the reader forward: ReadElementString and UnknownNode both
            // consume the node they are given.
            while (Reader.NodeType != System.Xml.XmlNodeType.EndElement && Reader.NodeType != System.Xml.XmlNodeType.None) {
                if (Reader.NodeType == System.Xml.XmlNodeType.Element) {
                    // Child order does not matter, since each element is matched against all
                    // members not yet read. With two Location children, the first sets Location
                    // and slot 0, so the second fails this test and falls through to UnknownNode.
                    if (!paramsRead[0] && ((object) Reader.LocalName == (object)id40_Location && (object) Reader.NamespaceURI == (object)id2_Item)) {
                        // ReadElementString returns the text content of a simple element and
                        // throws if it contains child elements; an empty Location element gives an
                        // empty string.
                        o.Location = Reader.ReadElementString();
                        paramsRead[0] = true;
                    }
                    else if (!paramsRead[1] && ((object) Reader.LocalName == (object)id195_VpnParam && (object) Reader.NamespaceURI == (object)id2_Item)) {
                        o.VpnParam = Reader.ReadElementString();
                        paramsRead[1] = true;
                    }
                    else if (!paramsRead[2] && ((object) Reader.LocalName == (object)id196_CiscoExec && (object) Reader.NamespaceURI == (object)id2_Item)) {
                        o.CiscoExec = Reader.ReadElementString();
                        paramsRead[2] = true;
                    }
                    else if (!paramsRead[3] && ((object) Reader.LocalName == (object)id197_CheckpointExec && (object) Reader.NamespaceURI == (object)id2_Item)) {
                        o.CheckpointExec = Reader.ReadElementString();
                        paramsRead[3] = true;
                    }
                    else if (!paramsRead[4] && ((object) Reader.LocalName == (object)id198_UseMsVPN && (object) Reader.NamespaceURI == (object)id2_Item)) {
                        // Flag elements are read as text and then converted: a UseMsVPN element
                        // containing 1 sets true, while an empty one gives an empty string that
                        // ToBoolean rejects with FormatException.
                        o.UseMsVPN = System.Xml.XmlConvert.ToBoolean(Reader.ReadElementString());
                        paramsRead[4] = true;
                    }
                    else if (!paramsRead[5] && ((object) Reader.LocalName == (object)id199_UseCiscoVPN && (object) Reader.NamespaceURI == (object)id2_Item)) {
                        o.UseCiscoVPN = System.Xml.XmlConvert.ToBoolean(Reader.ReadElementString());
                        paramsRead[5] = true;
                    }
                    else if (!paramsRead[6] && ((object) Reader.LocalName == (object)id200_UseCiscoAnyConnectVPN && (object) Reader.NamespaceURI == (object)id2_Item)) {
                        o.UseCiscoAnyConnectVPN = System.Xml.XmlConvert.ToBoolean(Reader.ReadElementString());
                        paramsRead[6] = true;
                    }
                    else if (!paramsRead[7] && ((object) Reader.LocalName == (object)id201_UseF5NetworksVPN && (object) Reader.NamespaceURI == (object)id2_Item)) {
                        o.UseF5NetworksVPN = System.Xml.XmlConvert.ToBoolean(Reader.ReadElementString());
                        paramsRead[7] = true;
                    }
                    else if (!paramsRead[8] && ((object) Reader.LocalName == (object)id202_UseNcpVPN && (object) Reader.NamespaceURI == (object)id2_Item)) {
                        o.UseNcpVPN = System.Xml.XmlConvert.ToBoolean(Reader.ReadElementString());
                        paramsRead[8] = true;
                    }
                    else if (!paramsRead[9] && ((object) Reader.LocalName == (object)id203_UseNortelVPN && (object) Reader.NamespaceURI == (object)id2_Item)) {
                        o.UseNortelVPN = System.Xml.XmlConvert.ToBoolean(Reader.ReadElementString());
                        paramsRead[9] = true;
                    }
                    else if (!paramsRead[10] && ((object) Reader.LocalName == (object)id204_UseSonicWallAventailVPN && (object) Reader.NamespaceURI == (object)id2_Item)) {
                        o.UseSonicWallAventailVPN = System.Xml.XmlConvert.ToBoolean(Reader.ReadElementString());
                        paramsRead[10] = true;
                    }
                    else if (!paramsRead[11] && ((object) Reader.LocalName == (object)id205_UseOtherVPN && (object) Reader.NamespaceURI == (object)id2_Item)) {
                        o.UseOtherVPN = System.Xml.XmlConvert.ToBoolean(Reader.ReadElementString());
                        paramsRead[11] = true;
                    }
                    else if (!paramsRead[12] && ((object) Reader.LocalName == (object)id206_UseCheckpointVPN && (object) Reader.NamespaceURI == (object)id2_Item)) {
                        o.UseCheckpointVPN = System.Xml.XmlConvert.ToBoolean(Reader.ReadElementString());
                        paramsRead[12] = true;
                    }
                    else if (!paramsRead[13] && ((object) Reader.LocalName == (object)id207_UseFortinetVPN && (object) Reader.NamespaceURI == (object)id2_Item)) {
                        o.UseFortinetVPN = System.Xml.XmlConvert.ToBoolean(Reader.ReadElementString());
                        paramsRead[13] = true;
                    }
                    else if (!paramsRead[14] && ((object) Reader.LocalName == (object)id208_MsVpnName && (object) Reader.NamespaceURI == (object)id2_Item)) {
                        // The name elements from here to SonicWallAventailVpnName are stored as
                        // raw text, with no check that they match the Use flags read above.
                        o.MsVpnName = Reader.ReadElementString();
                        paramsRead[14] = true;
                    }
                    else if (!paramsRead[15] && ((object) Reader.LocalName == (object)id209_CheckpointVpnName && (object) Reader.NamespaceURI == (object)id2_Item)) {
                        o.CheckpointVpnName = Reader.ReadElementString();
                        paramsRead[15] = true;
                    }
                    else if (!paramsRead[16] && ((object) Reader.LocalName == (object)id210_FortinetVpnName && (object) Reader.NamespaceURI == (object)id2_Item)) {
                        o.FortinetVpnName = Reader.ReadElementString();
                        paramsRead[16] = true;
                    }
                    else if (!paramsRead[17] && ((object) Reader.LocalName == (object)id211_CiscoAnyConnectVpnName && (object) Reader.NamespaceURI == (object)id2_Item)) {
                        o.CiscoAnyConnectVpnName = Reader.ReadElementString();
                        paramsRead[17] = true;
                    }
                    else if (!paramsRead[18] && ((object) Reader.LocalName == (object)id212_F5NetworksVpnName && (object) Reader.NamespaceURI == (object)id2_Item)) {
                        o.F5NetworksVpnName = Reader.ReadElementString();
                        paramsRead[18] = true;
                    }
                    else if (!paramsRead[19] && ((object) Reader.LocalName == (object)id213_NcpVpnName && (object) Reader.NamespaceURI == (object)id2_Item)) {
                        o.NcpVpnName = Reader.ReadElementString();
                        paramsRead[19] = true;
                    }
                    else if (!paramsRead[20] && ((object) Reader.LocalName == (object)id214_NortelVpnName && (object) Reader.NamespaceURI == (object)id2_Item)) {
                        o.NortelVpnName = Reader.ReadElementString();
                        paramsRead[20] = true;
                    }
                    else if (!paramsRead[21] && ((object) Reader.LocalName == (object)id215_SonicWallAventailVpnName && (object) Reader.NamespaceURI == (object)id2_Item)) {
                        o.SonicWallAventailVpnName = Reader.ReadElementString();
                        paramsRead[21] = true;
                    }
                    else if (!paramsRead[22] && ((object) Reader.LocalName == (object)id216_VpnAutoDisconnect && (object) Reader.NamespaceURI == (object)id2_Item)) {
                        // The last two flags follow the same text-then-convert rule as the Use
                        // flags, so they must hold valid xsd boolean text.
                        o.VpnAutoDisconnect = System.Xml.XmlConvert.ToBoolean(Reader.ReadElementString());
                        paramsRead[22] = true;
                    }
                    else if (!paramsRead[23] && ((object) Reader.LocalName == (object)id217_VpnShortcut && (object) Reader.NamespaceURI == (object)id2_Item)) {
                        o.VpnShortcut = System.Xml.XmlConvert.ToBoolean(Reader.ReadElementString());
                        paramsRead[23] = true;
                    }
                    else {
                        // Unknown child elements, and repeats of ones already read, are reported
                        // with the full list of expected names.
                        UnknownNode((object)o, ":Location, :VpnParam, :CiscoExec, :CheckpointExec, :UseMsVPN, :UseCiscoVPN, :UseCiscoAnyConnectVPN, :UseF5NetworksVPN, :UseNcpVPN, :UseNortelVPN, :UseSonicWallAventailVPN, :UseOtherVPN, :UseCheckpointVPN, :UseFortinetVPN, :MsVpnName, :CheckpointVpnName, :FortinetVpnName, :CiscoAnyConnectVpnName, :F5NetworksVpnName, :NcpVpnName, :NortelVpnName, :SonicWallAventailVpnName, :VpnAutoDisconnect, :VpnShortcut");
                    }
                }
                else {
                    // Text or other non-element content directly inside VpnDef is reported the
                    // same way as an unknown element.
                    UnknownNode((object)o, ":Location, :VpnParam, :CiscoExec, :CheckpointExec, :UseMsVPN, :UseCiscoVPN, :UseCiscoAnyConnectVPN, :UseF5NetworksVPN, :UseNcpVPN, :UseNortelVPN, :UseSonicWallAventailVPN, :UseOtherVPN, :UseCheckpointVPN, :UseFortinetVPN, :MsVpnName, :CheckpointVpnName, :FortinetVpnName, :CiscoAnyConnectVpnName, :F5NetworksVpnName, :NcpVpnName, :NortelVpnName, :SonicWallAventailVpnName, :VpnAutoDisconnect, :VpnShortcut");
                }
                // Skipping to the next content node after each child keeps whitespace between
                // children from reaching the non-element branch.
                Reader.MoveToContent();
                CheckReaderCount(ref whileIterations73, ref readerCount73);
            }
            // ReadEndElement consumes the VpnDef end tag, leaving the caller positioned on
            // whatever follows this element.
            ReadEndElement();
            return o;
        }
        
        /// <summary>
        /// Reads the program list container. Only QualaliaProgram children are collected; anything else
        /// is reported.
        /// </summary>
        private Galrotro.Data.QualaliaPrograms Read37_QualaliaPrograms(bool isNullable, bool checkType) {
            // Type and nil handling match the VpnDef reader, here expecting the QualaliaPrograms
            // name.
            System.Xml.XmlQualifiedName xsiType = checkType ? GetXsiType() : null;
            bool isNull = false;
            if (isNullable) isNull = ReadNull();
            if (checkType) {
            if (xsiType == null || ((object) ((System.Xml.XmlQualifiedName)xsiType).Name == (object)id218_QualaliaPrograms && (object) ((System.Xml.XmlQualifiedName)xsiType).Namespace == (object)id2_Item)) {
            }
            else
                throw CreateUnknownTypeException(((System.Xml.XmlQualifiedName)xsiType));
            }
            // With a nil element the method returns null and no list is created.
            if (isNull) return null;
            Galrotro.Data.QualaliaPrograms o;
            o = new Galrotro.Data.QualaliaPrograms();
            // The list is created only if the new object does not already have one, so items are
            // appended to a list the constructor may have set up. Because this happens before the
            // empty-element check, an empty container returns an empty list, not null.
            if ((object)(o.ProgramList) == null) o.ProgramList = new System.Collections.Generic.List<Galrotro.Data.QualaliaProgram>();
            System.Collections.Generic.List<Galrotro.Data.QualaliaProgram> programList = o.ProgramList;
            // The container takes no attributes, so every attribute other than a namespace
            // declaration goes to UnknownNode without an expected-name list.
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
            // From here the loop walks the children, each of which must be a QualaliaProgram
            // element.
            Reader.ReadStartElement();
            Reader.MoveToContent();
            int whileIterations74 = 0;
            int readerCount74 = ReaderCount;
            while (Reader.NodeType != System.Xml.XmlNodeType.EndElement && Reader.NodeType != System.Xml.XmlNodeType.None) {
                if (Reader.NodeType == System.Xml.XmlNodeType.Element) {
                    // No read flag is kept here: every QualaliaProgram child is appended in
                    // document order, so three such children give a list of three entries.
                    if ((object) Reader.LocalName == (object)id219_QualaliaProgram && (object) Reader.NamespaceURI == (object)id2_Item) {
                        // Children are read with isNullable false and checkType true, so a child
                        // is never returned as null and an unexpected xsi:type on any child throws
                        // and ends the whole read.
                        if ((object)(programList) == null) Reader.Skip(); else programList.Add(Read36_QualaliaProgram(false, true));
                    }
                    else {
                        // Any other element inside the container is reported and skipped; the
                        // remaining programs are still read.
                        UnknownNode((object)o, ":QualaliaProgram");
                    }
                }
                else {
                    UnknownNode((object)o, ":QualaliaProgram");
                }
                Reader.MoveToContent();
                CheckReaderCount(ref whileIterations74, ref readerCount74);
            }
            // ReadEndElement consumes the container's end tag after the last program.
            ReadEndElement();
            return o;
        }
        
        /// <summary>
        /// Reads one QualaliaProgram. Its nineteen flag slots interleave attributes and elements:
        /// attributes use 0, 3–7, 10–13 and 15, elements use 1, 2, 8, 9, 14 and 16–18, so adding a
        /// member needs a free index and a larger array. Complex children are delegated to the
        /// localisation, plugin and generic-property readers.
        /// </summary>
        private Galrotro.Data.QualaliaProgram Read36_QualaliaProgram(bool isNullable, bool checkType) {
            System.Xml.XmlQualifiedName xsiType = checkType ? GetXsiType() : null;
            bool isNull = false;
            if (isNullable) isNull = ReadNull();
            if (checkType) {
            if (xsiType == null || ((object) ((System.Xml.XmlQualifiedName)xsiType).Name == (object)id219_QualaliaProgram && (object) ((System.Xml.XmlQualifiedName)xsiType).Namespace == (object)id2_Item)) {
            }
            else
                throw CreateUnknownTypeException(((System.Xml.XmlQualifiedName)xsiType));
            }
            // A nil program yields null only when the caller asks for nullable reading, which the
            // container reader never does.
            if (isNull) return null;
            Galrotro.Data.QualaliaProgram o;
            o = new Galrotro.Data.QualaliaProgram();
            bool[] paramsRead = new bool[19];
            while (Reader.MoveToNextAttribute()) {
                if (!paramsRead[0] && ((object) Reader.LocalName == (object)id37_Name && (object) Reader.NamespaceURI == (object)id2_Item)) {
                    o.Name = Reader.Value;
                    paramsRead[0] = true;
                }
                else if (!paramsRead[3] && ((object) Reader.LocalName == (object)id220_Reminder && (object) Reader.NamespaceURI == (object)id2_Item)) {
                    // Several attributes land in differently named properties: Reminder fills
                    // ConnectivityReminder, Type fills ProgramType and Once fills StartOnlyOnce.
                    // Reminder text must be an exact enum name or Read26_Reminder throws.
                    o.ConnectivityReminder = Read26_Reminder(Reader.Value);
                    paramsRead[3] = true;
                }
                else if (!paramsRead[4] && ((object) Reader.LocalName == (object)id53_Mode && (object) Reader.NamespaceURI == (object)id2_Item)) {
                    // Mode goes through Read27_StartModus, which maps unrecognised text to Never
                    // instead of failing, so a misspelt Mode becomes Never.
                    o.Mode = Read27_StartModus(Reader.Value);
                    paramsRead[4] = true;
                }
                else if (!paramsRead[5] && ((object) Reader.LocalName == (object)id55_Type && (object) Reader.NamespaceURI == (object)id2_Item)) {
                    // Type text is converted by Read28_ApplicationType, which throws on any value
                    // outside its seven names.
                    o.ProgramType = Read28_ApplicationType(Reader.Value);
                    paramsRead[5] = true;
                }
                else if (!paramsRead[6] && ((object) Reader.LocalName == (object)id221_Minimize && (object) Reader.NamespaceURI == (object)id2_Item)) {
                    o.Minimize = System.Xml.XmlConvert.ToBoolean(Reader.Value);
                    paramsRead[6] = true;
                }
                else if (!paramsRead[7] && ((object) Reader.LocalName == (object)id222_InToolbar && (object) Reader.NamespaceURI == (object)id2_Item)) {
                    o.InToolbar = System.Xml.XmlConvert.ToBoolean(Reader.Value);
                    paramsRead[7] = true;
                }
                else if (!paramsRead[10] && ((object) Reader.LocalName == (object)id223_Once && (object) Reader.NamespaceURI == (object)id2_Item)) {
                    o.StartOnlyOnce = System.Xml.XmlConvert.ToBoolean(Reader.Value);
                    paramsRead[10] = true;
                }
                else if (!paramsRead[11] && ((object) Reader.LocalName == (object)id224_I && (object) Reader.NamespaceURI == (object)id2_Item)) {
                    // The attribute matched by id224_I is parsed as an Int32 into Index; I="-3"
                    // gives -3 and non-numeric text throws FormatException.
                    o.Index = System.Xml.XmlConvert.ToInt32(Reader.Value);
                    paramsRead[11] = true;
                }
                else if (!paramsRead[12] && ((object) Reader.LocalName == (object)id225_Editable && (object) Reader.NamespaceURI == (object)id2_Item)) {
                    o.Editable = System.Xml.XmlConvert.ToBoolean(Reader.Value);
                    paramsRead[12] = true;
                }
                else if (!paramsRead[13] && ((object) Reader.LocalName == (object)id226_Removeable && (object) Reader.NamespaceURI == (object)id2_Item)) {
                    o.Removeable = System.Xml.XmlConvert.ToBoolean(Reader.Value);
                    paramsRead[13] = true;
                }
                else if (!paramsRead[15] && ((object) Reader.LocalName == (object)id227_IsOPCO && (object) Reader.NamespaceURI == (object)id2_Item)) {
                    o.IsOPCO = System.Xml.XmlConvert.ToBoolean(Reader.Value);
                    paramsRead[15] = true;
                }
                else if (!IsXmlnsAttribute(Reader.Name)) {
                    UnknownNode((object)o, ":Name, :Reminder, :Mode, :Type, :Minimize, :InToolbar, :Once, :I, :Editable, :Removeable, :IsOPCO");
                }
            }
            // Returning to the element is required before testing for emptiness, as in the VpnDef
            // reader.
            Reader.MoveToElement();
            // A self-closing program keeps Path, Param, Text, Tooltip, Image, Locs, Plugin and
            // NotExist at their initial values.
            if (Reader.IsEmptyElement) {
                Reader.Skip();
                return o;
            }
            Reader.ReadStartElement();
            Reader.MoveToContent();
            int whileIterations75 = 0;
            int readerCount75 = ReaderCount;
            while (Reader.NodeType != System.Xml.XmlNodeType.EndElement && Reader.NodeType != System.Xml.XmlNodeType.None) {
                if (Reader.NodeType == System.Xml.XmlNodeType.Element) {
                    // Path and Param are matched through the same id fields the plugin reader
                    // uses, so both readers accept identical child names for these two members.
                    if (!paramsRead[1] && ((object) Reader.LocalName == (object)id105_Path && (object) Reader.NamespaceURI == (object)id2_Item)) {
                        o.Path = Reader.ReadElementString();
                        paramsRead[1] = true;
                    }
                    else if (!paramsRead[2] && ((object) Reader.LocalName == (object)id228_Param && (object) Reader.NamespaceURI == (object)id2_Item)) {
                        o.Param = Reader.ReadElementString();
                        paramsRead[2] = true;
                    }
                    else if (!paramsRead[8] && ((object) Reader.LocalName == (object)id229_Text && (object) Reader.NamespaceURI == (object)id2_Item)) {
                        // The same id229_Text name is read here as a child element but as an
                        // attribute in the Loc reader.
                        o.Text = Reader.ReadElementString();
                        paramsRead[8] = true;
                    }
                    else if (!paramsRead[9] && ((object) Reader.LocalName == (object)id230_Tooltip && (object) Reader.NamespaceURI == (object)id2_Item)) {
                        o.Tooltip = Reader.ReadElementString();
                        paramsRead[9] = true;
                    }
                    else if (!paramsRead[14] && ((object) Reader.LocalName == (object)id231_Image && (object) Reader.NamespaceURI == (object)id2_Item)) {
                        o.Image = Reader.ReadElementString();
                        paramsRead[14] = true;
                    }
                    else if (!paramsRead[16] && ((object) Reader.LocalName == (object)id232_Locs && (object) Reader.NamespaceURI == (object)id2_Item)) {
                        // Complex children are handed to their own readers, which consume the
                        // whole subelement including its end tag; each is read with checkType true
                        // and never as null.
                        o.Locs = Read30_Localisations(false, true);
                        paramsRead[16] = true;
                    }
                    else if (!paramsRead[17] && ((object) Reader.LocalName == (object)id233_Plugin && (object) Reader.NamespaceURI == (object)id2_Item)) {
                        o.Plugin = Read33_QualaliaPlugin(false, true);
                        paramsRead[17] = true;
                    }
                    else if (!paramsRead[18] && ((object) Reader.LocalName == (object)id234_NotExist && (object) Reader.NamespaceURI == (object)id2_Item)) {
                        // NotExist is filled by Read35_GenericProperties and follows the same
                        // single-read rule as the other members.
                        o.NotExist = Read35_GenericProperties(false, true);
                        paramsRead[18] = true;
                    }
                    else {
                        UnknownNode((object)o, ":Path, :Param, :Text, :Tooltip, :Image, :Locs, :Plugin, :NotExist");
                    }
                }
                else {
                    UnknownNode((object)o, ":Path, :Param, :Text, :Tooltip, :Image, :Locs, :Plugin, :NotExist");
                }
                Reader.MoveToContent();
                CheckReaderCount(ref whileIterations75, ref readerCount75);
            }
            // ReadEndElement consumes the program's end tag so the container loop sees the next
            // sibling.
            ReadEndElement();
            return o;
        }
        
        /// <summary>
        /// Reads one QualaliaPlugin: Name, StartMode, UI, ActivateIn and EventID from attributes,
        /// Path and Param from child elements. The seven flag slots give 0 and 3–6 to attributes
        /// and 1–2 to elements.
        /// </summary>
        private Galrotro.Data.QualaliaPlugin Read33_QualaliaPlugin(bool isNullable, bool checkType) {
            System.Xml.XmlQualifiedName xsiType = checkType ? GetXsiType() : null;
            bool isNull = false;
            if (isNullable) isNull = ReadNull();
            if (checkType) {
            if (xsiType == null || ((object) ((System.Xml.XmlQualifiedName)xsiType).Name == (object)id235_QualaliaPlugin && (object) ((System.Xml.XmlQualifiedName)xsiType).Namespace == (object)id2_Item)) {
            }
            else
                throw CreateUnknownTypeException(((System.Xml.XmlQualifiedName)xsiType));
            }
            // A nil plugin returns null only when isNullable is true, which the program reader
            // never passes.
            if (isNull) return null;
            Galrotro.Data.QualaliaPlugin o;
            o = new Galrotro.Data.QualaliaPlugin();
            bool[] paramsRead = new bool[7];
            while (Reader.MoveToNextAttribute()) {
                if (!paramsRead[0] && ((object) Reader.LocalName == (object)id37_Name && (object) Reader.NamespaceURI == (object)id2_Item)) {
                    o.Name = Reader.Value;
                    paramsRead[0] = true;
                }
                else if (!paramsRead[3] && ((object) Reader.LocalName == (object)id236_StartMode && (object) Reader.NamespaceURI == (object)id2_Item)) {
                    // StartMode must be one of the exact names Read31_StartPlugin knows, or the
                    // read fails; ActivateIn, by contrast, falls back to Never for unknown text.
                    o.StartMode = Read31_StartPlugin(Reader.Value);
                    paramsRead[3] = true;
                }
                else if (!paramsRead[4] && ((object) Reader.LocalName == (object)id237_UI && (object) Reader.NamespaceURI == (object)id2_Item)) {
                    // The UI attribute is stored in HasUI and must be valid xsd boolean text.
                    o.HasUI = System.Xml.XmlConvert.ToBoolean(Reader.Value);
                    paramsRead[4] = true;
                }
                else if (!paramsRead[5] && ((object) Reader.LocalName == (object)id238_ActivateIn && (object) Reader.NamespaceURI == (object)id2_Item)) {
                    o.ActivateIn = Read32_Host(Reader.Value);
                    paramsRead[5] = true;
                }
                else if (!paramsRead[6] && ((object) Reader.LocalName == (object)id239_EventID && (object) Reader.NamespaceURI == (object)id2_Item)) {
                    // EventID is kept as raw text without conversion.
                    o.EventID = Reader.Value;
                    paramsRead[6] = true;
                }
                else if (!IsXmlnsAttribute(Reader.Name)) {
                    UnknownNode((object)o, ":Name, :StartMode, :UI, :ActivateIn, :EventID");
                }
            }
            // A self-closing plugin returns here with Path and Param unset.
            Reader.MoveToElement();
            if (Reader.IsEmptyElement) {
                Reader.Skip();
                return o;
            }
            Reader.ReadStartElement();
            Reader.MoveToContent();
            int whileIterations76 = 0;
            int readerCount76 = ReaderCount;
            // Only Path and Param are recognised as children; a second Path, or any other element
            // or text, is reported and skipped.
            while (Reader.NodeType != System.Xml.XmlNodeType.EndElement && Reader.NodeType != System.Xml.XmlNodeType.None) {
                if (Reader.NodeType == System.Xml.XmlNodeType.Element) {
                    if (!paramsRead[1] && ((object) Reader.LocalName == (object)id105_Path && (object) Reader.NamespaceURI == (object)id2_Item)) {
                        o.Path = Reader.ReadElementString();
                        paramsRead[1] = true;
                    }
                    else if (!paramsRead[2] && ((object) Reader.LocalName == (object)id228_Param && (object) Reader.NamespaceURI == (object)id2_Item)) {
                        o.Param = Reader.ReadElementString();
                        paramsRead[2] = true;
                    }
                    else {
                        UnknownNode((object)o, ":Path, :Param");
                    }
                }
                else {
                    UnknownNode((object)o, ":Path, :Param");
                }
                Reader.MoveToContent();
                CheckReaderCount(ref whileIterations76, ref readerCount76);
            }
            // ReadEndElement consumes the plugin's end tag before control returns to the program
            // reader.
            ReadEndElement();
            return o;
        }

        /// <summary>
        /// Maps ActivateIn text to Host by exact, case-sensitive match. Anything else, such as both
        /// in lower case or an empty string, returns Never without throwing, so an explicit Never
        /// and an unrecognised value give the same result.
        /// </summary>
        private Galrotro.Base.Contracts.Host Read32_Host(string s) {
            switch (s) {
                case @"Never": return Galrotro.Base.Contracts.Host.Never;
                case @"MobileConnect": return Galrotro.Base.Contracts.Host.MobileConnect;
                case @"SMS": return Galrotro.Base.Contracts.Host.SMS;
                case @"Both": return Galrotro.Base.Contracts.Host.Both;
                default: return Galrotro.Base.Contracts.Host.Never;
            }
        }
        
        /// <summary>
        /// Maps StartMode text to StartPlugin. Unlike the Host and StartModus mappings there is no
        /// fallback: any unlisted string, including a different letter case such as onstart, throws
        /// from CreateUnknownConstantException.
        /// </summary>
        private Galrotro.Data.StartPlugin Read31_StartPlugin(string s) {
            switch (s) {
                case @"Never": return Galrotro.Data.StartPlugin.Never;
                case @"OnStart": return Galrotro.Data.StartPlugin.OnStart;
                case @"OnExit": return Galrotro.Data.StartPlugin.OnExit;
                case @"ShowModalDialog": return Galrotro.Data.StartPlugin.ShowModalDialog;
                case @"OnAccountChanged": return Galrotro.Data.StartPlugin.OnAccountChanged;
                case @"BeforeConnect": return Galrotro.Data.StartPlugin.BeforeConnect;
                case @"OnConnected": return Galrotro.Data.StartPlugin.OnConnected;
                case @"BeforeDisconnect": return Galrotro.Data.StartPlugin.BeforeDisconnect;
                case @"OnDisconnected": return Galrotro.Data.StartPlugin.OnDisconnected;
                case @"OnMisaliaError": return Galrotro.Data.StartPlugin.OnMisaliaError;
                case @"OnOpcoChanged": return Galrotro.Data.StartPlugin.OnOpcoChanged;
                case @"OnNetworkAttach": return Galrotro.Data.StartPlugin.OnNetworkAttach;
                case @"OnCurrentDevice": return Galrotro.Data.StartPlugin.OnCurrentDevice;
                case @"OnDeviceDetected": return Galrotro.Data.StartPlugin.OnDeviceDetected;
                case @"OnLacChanged": return Galrotro.Data.StartPlugin.OnLacChanged;
                case @"OnCellChanged": return Galrotro.Data.StartPlugin.OnCellChanged;
                case @"OnAbcSwitchingMode": return Galrotro.Data.StartPlugin.OnAbcSwitchingMode;
                case @"OnRegistryChanged": return Galrotro.Data.StartPlugin.OnRegistryChanged;
                default: throw CreateUnknownConstantException(s, typeof(Galrotro.Data.StartPlugin));
            }
        }
        
        /// <summary>
        /// Reads the Locs container: no attributes are expected, and each Loc child becomes one
        /// Localisation appended in document order.
        /// </summary>
        private Galrotro.Data.Localisations Read30_Localisations(bool isNullable, bool checkType) {
            System.Xml.XmlQualifiedName xsiType = checkType ? GetXsiType() : null;
            bool isNull = false;
            if (isNullable) isNull = ReadNull();
            if (checkType) {
            if (xsiType == null || ((object) ((System.Xml.XmlQualifiedName)xsiType).Name == (object)id240_Localisations && (object) ((System.Xml.XmlQualifiedName)xsiType).Namespace == (object)id2_Item)) {
            }
            else
                throw CreateUnknownTypeException(((System.Xml.XmlQualifiedName)xsiType));
            }
            // A nil Locs element yields null and skips list creation.
            if (isNull) return null;
            Galrotro.Data.Localisations o;
            o = new Galrotro.Data.Localisations();
            // As in the program container, the list is ensured before the empty-element check, so
            // an empty Locs element gives an empty list.
            if ((object)(o.LocList) == null) o.LocList = new System.Collections.Generic.List<Galrotro.Data.Localisation>();
            System.Collections.Generic.List<Galrotro.Data.Localisation> locList = o.LocList;
            while (Reader.MoveToNextAttribute()) {
                if (!IsXmlnsAttribute(Reader.Name)) {
                    UnknownNode((object)o);
                }
            }
            Reader.MoveToElement();
            // A self-closing Locs returns the new object with its empty or pre-existing list.
            if (Reader.IsEmptyElement) {
                Reader.Skip();
                return o;
            }
            Reader.ReadStartElement();
            Reader.MoveToContent();
            int whileIterations77 = 0;
            int readerCount77 = ReaderCount;
            // Each pass handles one child; whitespace between Loc elements is skipped by
            // MoveToContent at the end of the pass.
            while (Reader.NodeType != System.Xml.XmlNodeType.EndElement && Reader.NodeType != System.Xml.XmlNodeType.None) {
                if (Reader.NodeType == System.Xml.XmlNodeType.Element) {
                    if ((object) Reader.LocalName == (object)id241_Loc && (object) Reader.NamespaceURI == (object)id2_Item) {
                        // No duplicate check is made: two Loc children with the same Lang and Id
                        // are both kept, in order.
                        if ((object)(locList) == null) Reader.Skip(); else locList.Add(Read29_Localisation(false, true));
                    }
                    else {
                        // Any child other than Loc is reported with Loc as the only expected name.
                        UnknownNode((object)o, ":Loc");
                    }
                }
                else {
                    UnknownNode((object)o, ":Loc");
                }
                Reader.MoveToContent();
                CheckReaderCount(ref whileIterations77, ref readerCount77);
            }
            // ReadEndElement consumes the Locs end tag and returns control to the program reader.
            ReadEndElement();
            return o;
        }
        
        /// <summary>
        /// Reads one Loc element whose data lives entirely in its Lang, Id and Text attributes,
        /// stored in Language, Id and Text. Each attribute is taken at most once.
        /// </summary>
        private Galrotro.Data.Localisation Read29_Localisation(bool isNullable, bool checkType) {
            System.Xml.XmlQualifiedName xsiType = checkType ? GetXsiType() : null;
            bool isNull = false;
            if (isNullable) isNull = ReadNull();
            if (checkType) {
            if (xsiType == null || ((object) ((System.Xml.XmlQualifiedName)xsiType).Name == (object)id242_Localisation && (object) ((System.Xml.XmlQualifiedName)xsiType).Namespace == (object)id2_Item)) {
            }
            else
                throw CreateUnknownTypeException(((System.Xml.XmlQualifiedName)xsiType));
            }
            // A nil Loc yields null only under isNullable, which the Locs reader never passes.
            if (isNull) return null;
            Galrotro.Data.Localisation o;
            o = new Galrotro.Data.Localisation();
            // Three slots, one per attribute; this element has no child members.
            bool[] paramsRead = new bool[3];
            while (Reader.MoveToNextAttribute()) {
                if (!paramsRead[0] && ((object) Reader.LocalName == (object)id243_Lang && (object) Reader.NamespaceURI == (object)id2_Item)) {
                    o.Language = Reader.Value;
                    paramsRead[0] = true;
                }
                else if (!paramsRead[1] && ((object) Reader.LocalName == (object)id50_Id && (object) Reader.NamespaceURI == (object)id2_Item)) {
                    o.Id = Reader.Value;
                    paramsRead[1] = true;
                }
                else if (!paramsRead[2] && ((object) Reader.LocalName == (object)id229_Text && (object) Reader.NamespaceURI == (object)id2_Item)) {
                    o.Text = Reader.Value;
                    paramsRead[2] = true;
                }
                else if (!IsXmlnsAttribute(Reader.Name)) {
                    UnknownNode((object)o, ":Lang, :Id, :Text");
                }
            }
            Reader.MoveToElement();
            // A self-closing Loc returns here; only a Loc with separate start and end tags enters
            // the loop below.
            if (Reader.IsEmptyElement) {
                Reader.Skip();
                return o;
            }
            Reader.ReadStartElement();
            Reader.MoveToContent();
            int whileIterations78 = 0;
            int readerCount78 = ReaderCount;
            while (Reader.NodeType != System.Xml.XmlNodeType.EndElement && Reader.NodeType != System.Xml.XmlNodeType.None) {
                if (Reader.NodeType == System.Xml.XmlNodeType.Element) {
                    // Any child element is reported with an empty expected-name list, because Loc
                    // defines no children.
                    UnknownNode((object)o, "");
                }
                else {
                    // Non-whitespace text inside Loc is reported the same way; whitespace never
                    // reaches this branch because MoveToContent skips it.
                    UnknownNode((object)o, "");
                }
                Reader.MoveToContent();
                // CheckReaderCount runs on every pass here too, even though every branch only
                // reports and skips.
                CheckReaderCount(ref whileIterations78, ref readerCount78);
            }
            // ReadEndElement consumes the Loc end tag.
            ReadEndElement();
            return o;
        }
        
        /// <summary>
        /// Exact-name mapping for the program's Type attribute; unknown text throws, so every
        /// accepted value corresponds to one of the seven listed constants.
        /// </summary>
        private Galrotro.Data.ApplicationType Read28_ApplicationType(string s) {
            switch (s) {
                case @"Unknown": return Galrotro.Data.ApplicationType.Unknown;
                case @"SmsApplication": return Galrotro.Data.ApplicationType.SmsApplication;
                case @"VpnClient": return Galrotro.Data.ApplicationType.VpnClient;
                case @"WlanClient": return Galrotro.Data.ApplicationType.WlanClient;
                case @"VoiceClient": return Galrotro.Data.ApplicationType.VoiceClient;
                case @"Prepay": return Galrotro.Data.ApplicationType.Prepay;
                case @"Contract": return Galrotro.Data.ApplicationType.Contract;
                default: throw CreateUnknownConstantException(s, typeof(Galrotro.Data.ApplicationType));
            }
        }
        
        /// <summary>
        /// Maps Mode text: the eleven listed names map one to one, and anything else, including
        /// empty text, falls back to Never.
        /// </summary>
        private Galrotro.Data.StartModus Read27_StartModus(string s) {
            switch (s) {
                case @"Never": return Galrotro.Data.StartModus.Never;
                case @"Manual": return Galrotro.Data.StartModus.Manual;
                case @"BeforeConnect": return Galrotro.Data.StartModus.BeforeConnect;
                case @"OnConnected": return Galrotro.Data.StartModus.OnConnected;
                case @"BeforeDisconnect": return Galrotro.Data.StartModus.BeforeDisconnect;
                case @"OnDisconnected": return Galrotro.Data.StartModus.OnDisconnected;
                case @"OnStart": return Galrotro.Data.StartModus.OnStart;
                case @"OnExit": return Galrotro.Data.StartModus.OnExit;
                case @"ManualPluginSync": return Galrotro.Data.StartModus.ManualPluginSync;
                case @"ManualPluginAsync": return Galrotro.Data.StartModus.ManualPluginAsync;
                case @"OnMisaliaError": return Galrotro.Data.StartModus.OnMisaliaError;
                default: return Galrotro.Data.StartModus.Never;
            }
        }
        
        /// <summary>
        /// Maps Reminder text to one of three values; anything else, such as an empty attribute or
        /// a different letter case, throws.
        /// </summary>
        private Galrotro.Data.Reminder Read26_Reminder(string s) {
            switch (s) {
                case @"None": return Galrotro.Data.Reminder.None;
                case @"Attached": return Galrotro.Data.Reminder.Attached;
                case @"Connected": return Galrotro.Data.Reminder.Connected;
                default: throw CreateUnknownConstantException(s, typeof(Galrotro.Data.Reminder));
            }
        }
    }
}
