namespace Galrotro.Serializer.Opcos {
    using System.Xml.Serialization;
    
    
    public class XmlSerializationWriterOpcos : System.Xml.Serialization.XmlSerializationWriter {
        
        public void Write8_Opcos(object o) {
            WriteStartDocument();
            if ((o == null)) {
                WriteNullTagLiteral(@"Opcos", @"");
                return;
            }
            TopLevelElement();
            Write7_Opcos(@"Opcos", @"", ((global::Galrotro.Platform.Opcos)o), true, false);
        }
        
        private void Write7_Opcos(string n, string ns, global::Galrotro.Platform.Opcos o, bool isNullable, bool needType) {
            if ((o == null)) {
                if ((isNullable == true)) {
                    WriteNullTagLiteral(n, ns);
                }
                return;
            }
            System.Type t;
            if ((needType == false)) {
                t = o.GetType();
                if ((t != typeof(global::Galrotro.Platform.Opcos))) {
                    throw CreateUnknownTypeException(o);
                }
            }
            WriteStartElement(n, ns, o, false, null);
            if ((needType == true)) WriteXsiType(@"Opcos", @"");
            System.Collections.Generic.List<Galrotro.Platform.OpcoEntry> a = ((global::System.Collections.Generic.List<Galrotro.Platform.OpcoEntry>)(o.OpcoEntries));
            if (((a != null) 
                        && (((global::System.Collections.ICollection)(a)).Count > 0))) {
                for (int ia = 0; (ia < ((global::System.Collections.ICollection)(a)).Count); ia++) {
                    Write6_OpcoEntry(@"OpcoEntry", @"", ((global::Galrotro.Platform.OpcoEntry)(a[ia])), false, false);
                }
            }
            WriteEndElement(o);
        }
        
        private void Write6_OpcoEntry(string n, string ns, global::Galrotro.Platform.OpcoEntry o, bool isNullable, bool needType) {
            if ((o == null)) {
                if ((isNullable == true)) {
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
            WriteAttribute(@"CCMNC", @"", System.Xml.XmlConvert.ToString(((int)(o.CcMnc))));
            WriteAttribute(@"Opco", @"", ((string)(o.PartnerName)));
            WriteAttribute(@"Country", @"", ((string)(o.Country)));
            WriteAttribute(@"Phone", @"", ((string)(o.SmscPhoneNumber)));
            WriteAttribute(@"PhonePrefix", @"", ((string)(o.SmscPhonePrefix)));
            WriteAttribute(@"TrunkPrefix", @"", ((string)(o.SmscTrunkPrefix)));
            WriteAttribute(@"DisplayLocalNumber", @"", System.Xml.XmlConvert.ToString(((bool)(o.DisplayLocalNumber))));
            Write3_GenericProperties(@"RcvrOpcos", @"", ((global::Galrotro.Platform.GenericProperties)(o.RcvrOpcos)), false, false);
            Write5_Localisations(@"Locs", @"", ((global::Galrotro.Platform.Localisations)(o.Locs)), false, false);
            WriteEndElement(o);
        }
        
        private void Write5_Localisations(string n, string ns, global::Galrotro.Platform.Localisations o, bool isNullable, bool needType) {
            if ((o == null)) {
                if ((isNullable == true)) {
                    WriteNullTagLiteral(n, ns);
                }
                return;
            }
            System.Type t;
            if ((needType == false)) {
                t = o.GetType();
                if ((t != typeof(global::Galrotro.Platform.Localisations))) {
                    throw CreateUnknownTypeException(o);
                }
            }
            WriteStartElement(n, ns, o, false, null);
            if ((needType == true)) WriteXsiType(@"Localisations", @"");
            System.Collections.Generic.List<Galrotro.Platform.Localisation> a = ((global::System.Collections.Generic.List<Galrotro.Platform.Localisation>)(o.LocList));
            if (((a != null) 
                        && (((global::System.Collections.ICollection)(a)).Count > 0))) {
                for (int ia = 0; (ia < ((global::System.Collections.ICollection)(a)).Count); ia++) {
                    Write4_Localisation(@"Loc", @"", ((global::Galrotro.Platform.Localisation)(a[ia])), false, false);
                }
            }
            WriteEndElement(o);
        }
        
        private void Write4_Localisation(string n, string ns, global::Galrotro.Platform.Localisation o, bool isNullable, bool needType) {
            if ((o == null)) {
                if ((isNullable == true)) {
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
            WriteAttribute(@"Lang", @"", ((string)(o.Language)));
            WriteAttribute(@"Id", @"", ((string)(o.Id)));
            WriteAttribute(@"Text", @"", ((string)(o.Text)));
            WriteEndElement(o);
        }
        
        private void Write3_GenericProperties(string n, string ns, global::Galrotro.Platform.GenericProperties o, bool isNullable, bool needType) {
            if ((o == null)) {
                if ((isNullable == true)) {
                    WriteNullTagLiteral(n, ns);
                }
                return;
            }
            System.Type t;
            if ((needType == false)) {
                t = o.GetType();
                if ((t != typeof(global::Galrotro.Platform.GenericProperties))) {
                    throw CreateUnknownTypeException(o);
                }
            }
            WriteStartElement(n, ns, o, false, null);
            if ((needType == true)) WriteXsiType(@"GenericProperties", @"");
            WriteAttribute(@"Default", @"", ((string)(o.Default)));
            System.Collections.Generic.List<Galrotro.Platform.GenericProperty> a = ((global::System.Collections.Generic.List<Galrotro.Platform.GenericProperty>)(o.Props));
            if (((a != null) 
                        && (((global::System.Collections.ICollection)(a)).Count > 0))) {
                for (int ia = 0; (ia < ((global::System.Collections.ICollection)(a)).Count); ia++) {
                    Write2_GenericProperty(@"Prop", @"", ((global::Galrotro.Platform.GenericProperty)(a[ia])), false, false);
                }
            }
            WriteEndElement(o);
        }
        
        private void Write2_GenericProperty(string n, string ns, global::Galrotro.Platform.GenericProperty o, bool isNullable, bool needType) {
            if ((o == null)) {
                if ((isNullable == true)) {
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
            WriteAttribute(@"Key", @"", ((string)(o.Key)));
            WriteAttribute(@"Val", @"", ((string)(o.Val)));
            WriteEndElement(o);
        }
        
        protected override void InitCallbacks() {
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("XmlSerializer", "9")]
    public class XmlSerializationReaderOpcos : System.Xml.Serialization.XmlSerializationReader {
        
        public object Read8_Opcos() {
            object o = null;
            Reader.MoveToContent();
            if ((Reader.NodeType == System.Xml.XmlNodeType.Element)) {
                if (((Reader.LocalName == id1_Opcos) 
                            && (Reader.NamespaceURI == id2_Item))) {
                    o = Read7_Opcos(true, true);
                }
                else {
                    throw CreateUnknownNodeException();
                }
            }
            else {
                UnknownNode(null, @":Opcos");
            }
            return ((object)(o));
        }
        
        private global::Galrotro.Platform.Opcos Read7_Opcos(bool isNullable, bool checkType) {
            System.Xml.XmlQualifiedName xsiType = checkType ? GetXsiType() : null;
            bool isNull = false;
            if (isNullable) isNull = ReadNull();
            if (((checkType 
                        && (xsiType != null)) 
                        && ((xsiType.Name != id1_Opcos) 
                        || (xsiType.Namespace != id2_Item)))) {
                throw CreateUnknownTypeException(xsiType);
            }
            if ((isNull == true)) {
                return null;
            }
            global::Galrotro.Platform.Opcos o = new global::Galrotro.Platform.Opcos();
            if ((o.OpcoEntries == null)) {
                o.OpcoEntries = new System.Collections.Generic.List<Galrotro.Platform.OpcoEntry>();
            }
            System.Collections.Generic.List<Galrotro.Platform.OpcoEntry> a_0 = ((global::System.Collections.Generic.List<Galrotro.Platform.OpcoEntry>)(o.OpcoEntries));
            while (Reader.MoveToNextAttribute()) {
                if (!IsXmlnsAttribute(Reader.Name)) {
                    UnknownNode(((object)(o)));
                }
            }
            Reader.MoveToElement();
            if (Reader.IsEmptyElement) {
                Reader.Skip();
                return ((global::Galrotro.Platform.Opcos)(o));
            }
            Reader.ReadStartElement();
            Reader.MoveToContent();
            int whileIterations0 = 0;
            int readerCount0 = ReaderCount;
            while (((Reader.NodeType != System.Xml.XmlNodeType.EndElement) 
                        && (Reader.NodeType != System.Xml.XmlNodeType.None))) {
                if ((Reader.NodeType == System.Xml.XmlNodeType.Element)) {
                    if (((Reader.LocalName == id3_OpcoEntry) 
                                && (Reader.NamespaceURI == id2_Item))) {
                        if ((a_0 != null)) {
                            a_0.Add(((global::Galrotro.Platform.OpcoEntry)(Read6_OpcoEntry(false, true))));
                        }
                        else
                            Reader.Skip();
                    }
                    else {
                        UnknownNode(((object)(o)), @":OpcoEntry");
                    }
                }
                else {
                    UnknownNode(((object)(o)), @":OpcoEntry");
                }
                Reader.MoveToContent();
                CheckReaderCount(ref whileIterations0, ref readerCount0);
            }
            ReadEndElement();
            return ((global::Galrotro.Platform.Opcos)(o));
        }
        
        private global::Galrotro.Platform.OpcoEntry Read6_OpcoEntry(bool isNullable, bool checkType) {
            System.Xml.XmlQualifiedName xsiType = checkType ? GetXsiType() : null;
            bool isNull = false;
            if (isNullable) isNull = ReadNull();
            if (((checkType 
                        && (xsiType != null)) 
                        && ((xsiType.Name != id3_OpcoEntry) 
                        || (xsiType.Namespace != id2_Item)))) {
                throw CreateUnknownTypeException(xsiType);
            }
            if ((isNull == true)) {
                return null;
            }
            global::Galrotro.Platform.OpcoEntry o = new global::Galrotro.Platform.OpcoEntry();
            bool[] paramsRead = new bool[9];
            while (Reader.MoveToNextAttribute()) {
                if (((!paramsRead[0] 
                            && (Reader.LocalName == id4_CCMNC)) 
                            && (Reader.NamespaceURI == id2_Item))) {
                    o.CcMnc = System.Xml.XmlConvert.ToInt32(Reader.Value);
                    paramsRead[0] = true;
                }
                else if (((!paramsRead[1] 
                            && (Reader.LocalName == id5_Opco)) 
                            && (Reader.NamespaceURI == id2_Item))) {
                    o.PartnerName = Reader.Value;
                    paramsRead[1] = true;
                }
                else if (((!paramsRead[2] 
                            && (Reader.LocalName == id6_Country)) 
                            && (Reader.NamespaceURI == id2_Item))) {
                    o.Country = Reader.Value;
                    paramsRead[2] = true;
                }
                else if (((!paramsRead[3] 
                            && (Reader.LocalName == id7_Phone)) 
                            && (Reader.NamespaceURI == id2_Item))) {
                    o.SmscPhoneNumber = Reader.Value;
                    paramsRead[3] = true;
                }
                else if (((!paramsRead[4] 
                            && (Reader.LocalName == id8_PhonePrefix)) 
                            && (Reader.NamespaceURI == id2_Item))) {
                    o.SmscPhonePrefix = Reader.Value;
                    paramsRead[4] = true;
                }
                else if (((!paramsRead[5] 
                            && (Reader.LocalName == id9_TrunkPrefix)) 
                            && (Reader.NamespaceURI == id2_Item))) {
                    o.SmscTrunkPrefix = Reader.Value;
                    paramsRead[5] = true;
                }
                else if (((!paramsRead[6] 
                            && (Reader.LocalName == id10_DisplayLocalNumber)) 
                            && (Reader.NamespaceURI == id2_Item))) {
                    o.DisplayLocalNumber = System.Xml.XmlConvert.ToBoolean(Reader.Value);
                    paramsRead[6] = true;
                }
                else if (!IsXmlnsAttribute(Reader.Name)) {
                    UnknownNode(((object)(o)), @":CCMNC, :Opco, :Country, :Phone, :PhonePrefix, :TrunkPrefix, :DisplayLocalNumber");
                }
            }
            Reader.MoveToElement();
            if (Reader.IsEmptyElement) {
                Reader.Skip();
                return ((global::Galrotro.Platform.OpcoEntry)(o));
            }
            Reader.ReadStartElement();
            Reader.MoveToContent();
            int whileIterations1 = 0;
            int readerCount1 = ReaderCount;
            while (((Reader.NodeType != System.Xml.XmlNodeType.EndElement) 
                        && (Reader.NodeType != System.Xml.XmlNodeType.None))) {
                if ((Reader.NodeType == System.Xml.XmlNodeType.Element)) {
                    if (((!paramsRead[7] 
                                && (Reader.LocalName == id11_RcvrOpcos)) 
                                && (Reader.NamespaceURI == id2_Item))) {
                        o.RcvrOpcos = Read3_GenericProperties(false, true);
                        paramsRead[7] = true;
                    }
                    else if (((!paramsRead[8] 
                                && (Reader.LocalName == id12_Locs)) 
                                && (Reader.NamespaceURI == id2_Item))) {
                        o.Locs = Read5_Localisations(false, true);
                        paramsRead[8] = true;
                    }
                    else {
                        UnknownNode(((object)(o)), @":RcvrOpcos, :Locs");
                    }
                }
                else {
                    UnknownNode(((object)(o)), @":RcvrOpcos, :Locs");
                }
                Reader.MoveToContent();
                CheckReaderCount(ref whileIterations1, ref readerCount1);
            }
            ReadEndElement();
            return ((global::Galrotro.Platform.OpcoEntry)(o));
        }
        
        private global::Galrotro.Platform.Localisations Read5_Localisations(bool isNullable, bool checkType) {
            System.Xml.XmlQualifiedName xsiType = checkType ? GetXsiType() : null;
            bool isNull = false;
            if (isNullable) isNull = ReadNull();
            if (((checkType 
                        && (xsiType != null)) 
                        && ((xsiType.Name != id13_Localisations) 
                        || (xsiType.Namespace != id2_Item)))) {
                throw CreateUnknownTypeException(xsiType);
            }
            if ((isNull == true)) {
                return null;
            }
            global::Galrotro.Platform.Localisations o = new global::Galrotro.Platform.Localisations();
            if ((o.LocList == null)) {
                o.LocList = new System.Collections.Generic.List<Galrotro.Platform.Localisation>();
            }
            System.Collections.Generic.List<Galrotro.Platform.Localisation> a_0 = ((global::System.Collections.Generic.List<Galrotro.Platform.Localisation>)(o.LocList));
            while (Reader.MoveToNextAttribute()) {
                if (!IsXmlnsAttribute(Reader.Name)) {
                    UnknownNode(((object)(o)));
                }
            }
            Reader.MoveToElement();
            if (Reader.IsEmptyElement) {
                Reader.Skip();
                return ((global::Galrotro.Platform.Localisations)(o));
            }
            Reader.ReadStartElement();
            Reader.MoveToContent();
            int whileIterations2 = 0;
            int readerCount2 = ReaderCount;
            while (((Reader.NodeType != System.Xml.XmlNodeType.EndElement) 
                        && (Reader.NodeType != System.Xml.XmlNodeType.None))) {
                if ((Reader.NodeType == System.Xml.XmlNodeType.Element)) {
                    if (((Reader.LocalName == id14_Loc) 
                                && (Reader.NamespaceURI == id2_Item))) {
                        if ((a_0 != null)) {
                            a_0.Add(((global::Galrotro.Platform.Localisation)(Read4_Localisation(false, true))));
                        }
                        else
                            Reader.Skip();
                    }
                    else {
                        UnknownNode(((object)(o)), @":Loc");
                    }
                }
                else {
                    UnknownNode(((object)(o)), @":Loc");
                }
                Reader.MoveToContent();
                CheckReaderCount(ref whileIterations2, ref readerCount2);
            }
            ReadEndElement();
            return ((global::Galrotro.Platform.Localisations)(o));
        }
        
        private global::Galrotro.Platform.Localisation Read4_Localisation(bool isNullable, bool checkType) {
            System.Xml.XmlQualifiedName xsiType = checkType ? GetXsiType() : null;
            bool isNull = false;
            if (isNullable) isNull = ReadNull();
            if (((checkType 
                        && (xsiType != null)) 
                        && ((xsiType.Name != id15_Localisation) 
                        || (xsiType.Namespace != id2_Item)))) {
                throw CreateUnknownTypeException(xsiType);
            }
            if ((isNull == true)) {
                return null;
            }
            global::Galrotro.Platform.Localisation o = new global::Galrotro.Platform.Localisation();
            bool[] paramsRead = new bool[3];
            while (Reader.MoveToNextAttribute()) {
                if (((!paramsRead[0] 
                            && (Reader.LocalName == id16_Lang)) 
                            && (Reader.NamespaceURI == id2_Item))) {
                    o.Language = Reader.Value;
                    paramsRead[0] = true;
                }
                else if (((!paramsRead[1] 
                            && (Reader.LocalName == id17_Id)) 
                            && (Reader.NamespaceURI == id2_Item))) {
                    o.Id = Reader.Value;
                    paramsRead[1] = true;
                }
                else if (((!paramsRead[2] 
                            && (Reader.LocalName == id18_Text)) 
                            && (Reader.NamespaceURI == id2_Item))) {
                    o.Text = Reader.Value;
                    paramsRead[2] = true;
                }
                else if (!IsXmlnsAttribute(Reader.Name)) {
                    UnknownNode(((object)(o)), @":Lang, :Id, :Text");
                }
            }
            Reader.MoveToElement();
            if (Reader.IsEmptyElement) {
                Reader.Skip();
                return ((global::Galrotro.Platform.Localisation)(o));
            }
            Reader.ReadStartElement();
            Reader.MoveToContent();
            int whileIterations3 = 0;
            int readerCount3 = ReaderCount;
            while (((Reader.NodeType != System.Xml.XmlNodeType.EndElement) 
                        && (Reader.NodeType != System.Xml.XmlNodeType.None))) {
                if ((Reader.NodeType == System.Xml.XmlNodeType.Element)) {
                    UnknownNode(((object)(o)), @"");
                }
                else {
                    UnknownNode(((object)(o)), @"");
                }
                Reader.MoveToContent();
                CheckReaderCount(ref whileIterations3, ref readerCount3);
            }
            ReadEndElement();
            return ((global::Galrotro.Platform.Localisation)(o));
        }
        
        private global::Galrotro.Platform.GenericProperties Read3_GenericProperties(bool isNullable, bool checkType) {
            System.Xml.XmlQualifiedName xsiType = checkType ? GetXsiType() : null;
            bool isNull = false;
            if (isNullable) isNull = ReadNull();
            if (((checkType 
                        && (xsiType != null)) 
                        && ((xsiType.Name != id19_GenericProperties) 
                        || (xsiType.Namespace != id2_Item)))) {
                throw CreateUnknownTypeException(xsiType);
            }
            if ((isNull == true)) {
                return null;
            }
            global::Galrotro.Platform.GenericProperties o = new global::Galrotro.Platform.GenericProperties();
            if ((o.Props == null)) {
                o.Props = new System.Collections.Generic.List<Galrotro.Platform.GenericProperty>();
            }
            System.Collections.Generic.List<Galrotro.Platform.GenericProperty> a_1 = ((global::System.Collections.Generic.List<Galrotro.Platform.GenericProperty>)(o.Props));
            bool[] paramsRead = new bool[2];
            while (Reader.MoveToNextAttribute()) {
                if (((!paramsRead[0] 
                            && (Reader.LocalName == id20_Default)) 
                            && (Reader.NamespaceURI == id2_Item))) {
                    o.Default = Reader.Value;
                    paramsRead[0] = true;
                }
                else if (!IsXmlnsAttribute(Reader.Name)) {
                    UnknownNode(((object)(o)), @":Default");
                }
            }
            Reader.MoveToElement();
            if (Reader.IsEmptyElement) {
                Reader.Skip();
                return ((global::Galrotro.Platform.GenericProperties)(o));
            }
            Reader.ReadStartElement();
            Reader.MoveToContent();
            int whileIterations4 = 0;
            int readerCount4 = ReaderCount;
            while (((Reader.NodeType != System.Xml.XmlNodeType.EndElement) 
                        && (Reader.NodeType != System.Xml.XmlNodeType.None))) {
                if ((Reader.NodeType == System.Xml.XmlNodeType.Element)) {
                    if (((Reader.LocalName == id21_Prop) 
                                && (Reader.NamespaceURI == id2_Item))) {
                        if ((a_1 != null)) {
                            a_1.Add(((global::Galrotro.Platform.GenericProperty)(Read2_GenericProperty(false, true))));
                        }
                        else
                            Reader.Skip();
                    }
                    else {
                        UnknownNode(((object)(o)), @":Prop");
                    }
                }
                else {
                    UnknownNode(((object)(o)), @":Prop");
                }
                Reader.MoveToContent();
                CheckReaderCount(ref whileIterations4, ref readerCount4);
            }
            ReadEndElement();
            return ((global::Galrotro.Platform.GenericProperties)(o));
        }
        
        private global::Galrotro.Platform.GenericProperty Read2_GenericProperty(bool isNullable, bool checkType) {
            System.Xml.XmlQualifiedName xsiType = checkType ? GetXsiType() : null;
            bool isNull = false;
            if (isNullable) isNull = ReadNull();
            if (((checkType 
                        && (xsiType != null)) 
                        && ((xsiType.Name != id22_GenericProperty) 
                        || (xsiType.Namespace != id2_Item)))) {
                throw CreateUnknownTypeException(xsiType);
            }
            if ((isNull == true)) {
                return null;
            }
            global::Galrotro.Platform.GenericProperty o = new global::Galrotro.Platform.GenericProperty();
            bool[] paramsRead = new bool[2];
            while (Reader.MoveToNextAttribute()) {
                if (((!paramsRead[0] 
                            && (Reader.LocalName == id23_Key)) 
                            && (Reader.NamespaceURI == id2_Item))) {
                    o.Key = Reader.Value;
                    paramsRead[0] = true;
                }
                else if (((!paramsRead[1] 
                            && (Reader.LocalName == id24_Val)) 
                            && (Reader.NamespaceURI == id2_Item))) {
                    o.Val = Reader.Value;
                    paramsRead[1] = true;
                }
                else if (!IsXmlnsAttribute(Reader.Name)) {
                    UnknownNode(((object)(o)), @":Key, :Val");
                }
            }
            Reader.MoveToElement();
            if (Reader.IsEmptyElement) {
                Reader.Skip();
                return ((global::Galrotro.Platform.GenericProperty)(o));
            }
            Reader.ReadStartElement();
            Reader.MoveToContent();
            int whileIterations5 = 0;
            int readerCount5 = ReaderCount;
            while (((Reader.NodeType != System.Xml.XmlNodeType.EndElement) 
                        && (Reader.NodeType != System.Xml.XmlNodeType.None))) {
                if ((Reader.NodeType == System.Xml.XmlNodeType.Element)) {
                    UnknownNode(((object)(o)), @"");
                }
                else {
                    UnknownNode(((object)(o)), @"");
                }
                Reader.MoveToContent();
                CheckReaderCount(ref whileIterations5, ref readerCount5);
            }
            ReadEndElement();
            return ((global::Galrotro.Platform.GenericProperty)(o));
        }
        
        protected override void InitCallbacks() {
        }
        
        protected override void InitIDs() {
            id9_TrunkPrefix = Reader.NameTable.Add(@"TrunkPrefix");
            id18_Text = Reader.NameTable.Add(@"Text");
            id1_Opcos = Reader.NameTable.Add(@"Opcos");
            id4_CCMNC = Reader.NameTable.Add(@"CCMNC");
            id23_Key = Reader.NameTable.Add(@"Key");
            id14_Loc = Reader.NameTable.Add(@"Loc");
            id12_Locs = Reader.NameTable.Add(@"Locs");
            id22_GenericProperty = Reader.NameTable.Add(@"GenericProperty");
            id16_Lang = Reader.NameTable.Add(@"Lang");
            id19_GenericProperties = Reader.NameTable.Add(@"GenericProperties");
            id21_Prop = Reader.NameTable.Add(@"Prop");
            id2_Item = Reader.NameTable.Add(@"");
            id11_RcvrOpcos = Reader.NameTable.Add(@"RcvrOpcos");
            id6_Country = Reader.NameTable.Add(@"Country");
            id13_Localisations = Reader.NameTable.Add(@"Localisations");
            id10_DisplayLocalNumber = Reader.NameTable.Add(@"DisplayLocalNumber");
            id24_Val = Reader.NameTable.Add(@"Val");
            id3_OpcoEntry = Reader.NameTable.Add(@"OpcoEntry");
            id8_PhonePrefix = Reader.NameTable.Add(@"PhonePrefix");
            id15_Localisation = Reader.NameTable.Add(@"Localisation");
            id20_Default = Reader.NameTable.Add(@"Default");
            id17_Id = Reader.NameTable.Add(@"Id");
            id7_Phone = Reader.NameTable.Add(@"Phone");
            id5_Opco = Reader.NameTable.Add(@"Opco");
        }
        
        private string id9_TrunkPrefix;
        
        private string id18_Text;
        
        private string id1_Opcos;
        
        private string id4_CCMNC;
        
        private string id23_Key;
        
        private string id14_Loc;
        
        private string id12_Locs;
        
        private string id22_GenericProperty;
        
        private string id16_Lang;
        
        private string id19_GenericProperties;
        
        private string id21_Prop;
        
        private string id2_Item;
        
        private string id11_RcvrOpcos;
        
        private string id6_Country;
        
        private string id13_Localisations;
        
        private string id10_DisplayLocalNumber;
        
        private string id24_Val;
        
        private string id3_OpcoEntry;
        
        private string id8_PhonePrefix;
        
        private string id15_Localisation;
        
        private string id20_Default;
        
        private string id17_Id;
        
        private string id7_Phone;
        
        private string id5_Opco;
    }
    
    public abstract class XmlSerializer1 : System.Xml.Serialization.XmlSerializer {
        
        protected override System.Xml.Serialization.XmlSerializationReader CreateReader() {
            return new XmlSerializationReaderOpcos();
        }
        
        protected override System.Xml.Serialization.XmlSerializationWriter CreateWriter() {
            return new XmlSerializationWriterOpcos();
        }
    }
    
    public sealed class OpcosSerializer : XmlSerializer1 {
        
        public override System.Boolean CanDeserialize(System.Xml.XmlReader xmlReader) {
            return xmlReader.IsStartElement(@"Opcos", @"");
        }
        
        protected override void Serialize(object objectToSerialize, System.Xml.Serialization.XmlSerializationWriter writer) {
            ((XmlSerializationWriterOpcos)(writer)).Write8_Opcos(objectToSerialize);
        }
        
        protected override object Deserialize(System.Xml.Serialization.XmlSerializationReader reader) {
            return ((XmlSerializationReaderOpcos)(reader)).Read8_Opcos();
        }
    }
    
    public class XmlSerializerContract : global::System.Xml.Serialization.XmlSerializerImplementation {
        
        private System.Collections.Hashtable readMethods = null;
        
        private System.Collections.Hashtable writeMethods = null;
        
        private System.Collections.Hashtable typedSerializers = null;
        
        public override System.Xml.Serialization.XmlSerializationReader Reader {
            get {
                return new XmlSerializationReaderOpcos();
            }
        }
        
        public override System.Xml.Serialization.XmlSerializationWriter Writer {
            get {
                return new XmlSerializationWriterOpcos();
            }
        }
        
        public override System.Collections.Hashtable ReadMethods {
            get {
                if ((this.readMethods == null)) {
                    System.Collections.Hashtable _tmp = new System.Collections.Hashtable();
                    _tmp[@"Galrotro.Platform.Opcos::"] = @"Read8_Opcos";
                    if ((readMethods == null)) {
                        readMethods = _tmp;
                    }
                }
                return this.readMethods;
            }
        }
        
        public override System.Collections.Hashtable WriteMethods {
            get {
                if ((this.writeMethods == null)) {
                    System.Collections.Hashtable _tmp = new System.Collections.Hashtable();
                    _tmp[@"Galrotro.Platform.Opcos::"] = @"Write8_Opcos";
                    if ((writeMethods == null)) {
                        writeMethods = _tmp;
                    }
                }
                return this.writeMethods;
            }
        }
        
        public override System.Collections.Hashtable TypedSerializers {
            get {
                if ((this.typedSerializers == null)) {
                    System.Collections.Hashtable _tmp = new System.Collections.Hashtable();
                    _tmp.Add(@"Galrotro.Platform.Opcos::", new OpcosSerializer());
                    if ((typedSerializers == null)) {
                        typedSerializers = _tmp;
                    }
                }
                return this.typedSerializers;
            }
        }
        
        public override System.Boolean CanSerialize(System.Type type) {
            if ((type == typeof(global::Galrotro.Platform.Opcos))) {
                return true;
            }
            return false;
        }
        
        public override System.Xml.Serialization.XmlSerializer GetSerializer(System.Type type) {
            if ((type == typeof(global::Galrotro.Platform.Opcos))) {
                return new OpcosSerializer();
            }
            return null;
        }
    }
}
