/*
 * Turns the XML for the Apns and DisplayName blocks into Galrotro.Platform.OPCO objects, all
 * through one shared XmlReader. Read17_Apns takes the SwitchMarketSegment attribute, hands every
 * APN element to Read14_WWANProfile and hands the first RoamingPartners element to
 * Read16_RoamingPartner, which passes each Plmn to Read15_PLMN. Read14_WWANProfile turns enum text
 * into values through Read10_AccountType, Read11_ConnectionBehaviour, Read12_Security with the
 * cached SecurityValues table, and Read13_Allowed. Read18_DisplayName stores text children and
 * passes nested blocks to Read6_Localisations and Read4_GenericProperties. Each read method must
 * be called with the reader on its element's start tag and returns with the reader past that
 * element, which is what lets the methods nest and follow one another. Unrecognised attributes and
 * nodes go to UnknownNode, while bad enum, boolean or number text throws.
 */
namespace Galrotro.Serializer.OPCO {
    using System.Xml.Serialization;
    using System.Xml;
    using System.Collections.Generic;
    using static Galrotro.Platform.OPCO;
    using Galrotro.Data;
    
    
    public partial class XmlSerializationReaderOPCO : System.Xml.Serialization.XmlSerializationReader {
        
        /// <summary>
        /// Reads one DisplayName element into a new object. With isNullable, xsi:nil gives null.
        /// Attributes other than namespace declarations are reported as unknown, and every child is
        /// optional.
        /// </summary>
        private DisplayName Read18_DisplayName(bool isNullable, bool checkType) {
            // When checkType is false, GetXsiType is not called and xsiType stays null, so the
            // type test below never runs and any xsi:type passes unexamined. Every nested read in
            // this reader passes true, so children such as Locs, NetworkName and Roaming always
            // get the check.
            System.Xml.XmlQualifiedName xsiType = checkType ? this.GetXsiType() : null;
            bool isNull = false;
            // With isNullable false, isNull stays false and an xsi:nil on the element is ignored,
            // so the element is read as a normal object. With true, ReadNull looks for xsi:nil set
            // to true and, when it finds it, reads past the whole element itself. The early null
            // return below therefore leaves the reader on whatever follows.
            if (isNullable) {
                isNull = this.ReadNull();
            }
            // The type test runs before the null return, so a nil element whose xsi:type names
            // another type still throws rather than yielding null. Both the name and the namespace
            // are compared, so the right type name in another namespace is refused as well.
            if ((checkType && (xsiType != null))) {
                // Names are compared by reference, not by content. This works only because the id
                // fields hold strings atomized in the reader's name table, and the reader returns
                // the same instances for matching names. A string built any other way would never
                // match and would throw here.
                if ((((object)(xsiType.Name) != (object)(this.id302_DisplayName)) 
                            || ((object)(xsiType.Namespace) != (object)(this.id2_Item)))) {
                    // Only the exact name and namespace pair passes. An xsi:type naming a type
                    // derived from DisplayName is refused too, because there is no branch for
                    // subtypes, and the exception ends the read.
                    throw this.CreateUnknownTypeException(xsiType);
                }
            }
            if (isNull) {
                return null;
            }
            // Every property starts with the constructor's value and changes only when its child
            // appears. A DisplayName holding just Abc and LTE keeps constructor values for the
            // other thirty-two members, and nothing here resets a property to null.
            Galrotro.Platform.OPCO.DisplayName o = new Galrotro.Platform.OPCO.DisplayName();
            // One flag per recognised child, 34 in all, indexed in the order of the chain below.
            // Adding a child needs a new slot, or two children end up sharing a flag.
            bool[] paramsRead = new bool[34];
            // DisplayName takes no attributes of its own. Every non-xmlns attribute goes to
            // UnknownNode, so namespace declarations are accepted without being reported.
            while (Reader.MoveToNextAttribute()) {
                if (!IsXmlnsAttribute(Reader.Name)) {
                    // An unexpected attribute does not stop the read. UnknownNode gets the new
                    // object so that an unknown-attribute handler on XmlSerializer can see which
                    // instance the attribute belonged to. No expected-name list is passed because
                    // this element accepts no attributes.
                    UnknownNode(((object)(o)));
                }
            }
            // The attribute loop leaves the reader on the last attribute. IsEmptyElement is false
            // on an attribute node, so without this step a self-closing DisplayName that has
            // attributes would miss the Skip path below.
            Reader.MoveToElement();
            // A self-closing element has no end tag, so Skip replaces
            // ReadStartElement/ReadEndElement and the object keeps its default values.
            if (Reader.IsEmptyElement) {
                Reader.Skip();
                return o;
            }
            // ReadStartElement consumes the start tag. The MoveToContent after it steps over
            // leading whitespace and comments, so the first loop test already sees the first child
            // element, a text node, or this element's end tag.
            Reader.ReadStartElement();
            Reader.MoveToContent();
            // This pair feeds CheckReaderCount at the end of each pass. whileIterations88 counts
            // passes, and readerCount97 holds ReaderCount as it stood after the previous pass.
            // Both are updated through ref, so each loop needs its own pair.
            int whileIterations88 = 0;
            int readerCount97 = base.ReaderCount;
            // The loop ends on this element's end tag or when the reader reports no more input.
            // Nested reads consume their whole child elements, so an EndElement seen at this level
            // is the closing tag of DisplayName itself.
            while (((Reader.NodeType != System.Xml.XmlNodeType.EndElement) 
                        && (Reader.NodeType != System.Xml.XmlNodeType.None))) {
                // Children may come in any order. Each element is tested against the whole chain
                // from Abc down to Roaming, so its position in the chain only sets which test runs
                // first, and a Roaming placed before Abc is accepted the same way.
                if ((Reader.NodeType == System.Xml.XmlNodeType.Element)) {
                    // Each child element is taken at most once. After paramsRead[0] is set, a
                    // second Abc element falls through every branch to UnknownNode instead of
                    // overwriting the first value. The same holds for each other index.
                    if ((((!paramsRead[0] && (Reader.LocalName == this.id303_Abc)) 
                                && (Reader.NamespaceURI == this.id2_Item)) 
                                && !(((Reader.IsEmptyElement && (Reader.LocalName.Length == 0)) 
                                    && (Reader.NamespaceURI.Length == 0))))) {
                        // ReadElementString returns the element's text and moves past its end tag.
                        // A self-closing Abc gives an empty string and whitespace inside is kept
                        // as is, but an Abc that holds child elements throws instead of being
                        // skipped.
                        o.Abc = Reader.ReadElementString();
                        // The flag is set only after ReadElementString succeeds. If the read
                        // throws, the whole DisplayName read ends, so a slot is never marked for a
                        // value that was not stored.
                        paramsRead[0] = true;
                    }
                    else {
                        if ((((!paramsRead[1] && (Reader.LocalName == this.id17_HomeZone)) 
                                    && (Reader.NamespaceURI == this.id2_Item)) 
                                    && !(((Reader.IsEmptyElement && (Reader.LocalName.Length == 0)) 
                                        && (Reader.NamespaceURI.Length == 0))))) {
                            // HomeZone and the text children after it follow the same steps as
                            // Abc. The first match is stored as raw text, its slot is its place in
                            // this chain, and a later duplicate goes to UnknownNode.
                            o.HomeZone = Reader.ReadElementString();
                            paramsRead[1] = true;
                        }
                        else {
                            if ((((!paramsRead[2] && (Reader.LocalName == this.id304_GPRS)) 
                                        && (Reader.NamespaceURI == this.id2_Item)) 
                                        && !(((Reader.IsEmptyElement && (Reader.LocalName.Length == 0)) 
                                            && (Reader.NamespaceURI.Length == 0))))) {
                                // GPRS and the other network-type children are plain text. None of
                                // them is parsed as a number or a boolean, so any text, empty
                                // included, is stored without error.
                                o.GPRS = Reader.ReadElementString();
                                paramsRead[2] = true;
                            }
                            else {
                                if ((((!paramsRead[3] && (Reader.LocalName == this.id305_G3)) 
                                            && (Reader.NamespaceURI == this.id2_Item)) 
                                            && !(((Reader.IsEmptyElement && (Reader.LocalName.Length == 0)) 
                                                && (Reader.NamespaceURI.Length == 0))))) {
                                    // Element names are compared with the string == operator,
                                    // which compares content, unlike the reference comparison used
                                    // for xsi:type. The match is exact and case-sensitive in both
                                    // name and namespace, so a child that differs from G3 only in
                                    // letter case is not taken.
                                    o.G3 = Reader.ReadElementString();
                                    paramsRead[3] = true;
                                }
                                else {
                                    if ((((!paramsRead[4] && (Reader.LocalName == this.id306_GSM)) 
                                                && (Reader.NamespaceURI == this.id2_Item)) 
                                                && !(((Reader.IsEmptyElement && (Reader.LocalName.Length == 0)) 
                                                    && (Reader.NamespaceURI.Length == 0))))) {
                                        o.GSM = Reader.ReadElementString();
                                        paramsRead[4] = true;
                                    }
                                    else {
                                        if ((((!paramsRead[5] && (Reader.LocalName == this.id307_HSDPA)) 
                                                    && (Reader.NamespaceURI == this.id2_Item)) 
                                                    && !(((Reader.IsEmptyElement && (Reader.LocalName.Length == 0)) 
                                                        && (Reader.NamespaceURI.Length == 0))))) {
                                            o.HSDPA = Reader.ReadElementString();
                                            paramsRead[5] = true;
                                        }
                                        else {
                                            if ((((!paramsRead[6] && (Reader.LocalName == this.id308_EDGE)) 
                                                        && (Reader.NamespaceURI == this.id2_Item)) 
                                                        && !(((Reader.IsEmptyElement && (Reader.LocalName.Length == 0)) 
                                                            && (Reader.NamespaceURI.Length == 0))))) {
                                                o.EDGE = Reader.ReadElementString();
                                                paramsRead[6] = true;
                                            }
                                            else {
                                                if ((((!paramsRead[7] && (Reader.LocalName == this.id309_LTE)) 
                                                            && (Reader.NamespaceURI == this.id2_Item)) 
                                                            && !(((Reader.IsEmptyElement && (Reader.LocalName.Length == 0)) 
                                                                && (Reader.NamespaceURI.Length == 0))))) {
                                                    o.LTE = Reader.ReadElementString();
                                                    paramsRead[7] = true;
                                                }
                                                else {
                                                    if ((((!paramsRead[8] && (Reader.LocalName == this.id310_LTEOrG3)) 
                                                                && (Reader.NamespaceURI == this.id2_Item)) 
                                                                && !(((Reader.IsEmptyElement && (Reader.LocalName.Length == 0)) 
                                                                    && (Reader.NamespaceURI.Length == 0))))) {
                                                        // LTEOrG3 is its own child with slot 8. It is not
                                                        // split into LTE and G3 or built from them, and each
                                                        // of the three properties is filled only by its own
                                                        // element.
                                                        o.LTEOrG3 = Reader.ReadElementString();
                                                        paramsRead[8] = true;
                                                    }
                                                    else {
                                                        if ((((!paramsRead[9] && (Reader.LocalName == this.id311_HSPA)) 
                                                                    && (Reader.NamespaceURI == this.id2_Item)) 
                                                                    && !(((Reader.IsEmptyElement && (Reader.LocalName.Length == 0)) 
                                                                        && (Reader.NamespaceURI.Length == 0))))) {
                                                            o.HSPA = Reader.ReadElementString();
                                                            paramsRead[9] = true;
                                                        }
                                                        else {
                                                            if ((((!paramsRead[10] && (Reader.LocalName == this.id312_WebSessionsName)) 
                                                                        && (Reader.NamespaceURI == this.id2_Item)) 
                                                                        && !(((Reader.IsEmptyElement && (Reader.LocalName.Length == 0)) 
                                                                            && (Reader.NamespaceURI.Length == 0))))) {
                                                                // WebSessionsName is free text here. It is read
                                                                // apart from the WebSessions attribute that
                                                                // Read15_PLMN parses as a boolean, and neither value
                                                                // is checked against the other.
                                                                o.WebSessionsName = Reader.ReadElementString();
                                                                paramsRead[10] = true;
                                                            }
                                                            else {
                                                                if ((((!paramsRead[11] && (Reader.LocalName == this.id313_HSUPA)) 
                                                                            && (Reader.NamespaceURI == this.id2_Item)) 
                                                                            && !(((Reader.IsEmptyElement && (Reader.LocalName.Length == 0)) 
                                                                                && (Reader.NamespaceURI.Length == 0))))) {
                                                                    o.HSUPA = Reader.ReadElementString();
                                                                    paramsRead[11] = true;
                                                                }
                                                                else {
                                                                    if ((((!paramsRead[12] && (Reader.LocalName == this.id314_HSPAPLUS)) 
                                                                                && (Reader.NamespaceURI == this.id2_Item)) 
                                                                                && !(((Reader.IsEmptyElement && (Reader.LocalName.Length == 0)) 
                                                                                    && (Reader.NamespaceURI.Length == 0))))) {
                                                                        // HSPA, HSUPA and HSPAPLUS hold three unrelated
                                                                        // slots, 9, 11 and 12. Because names are matched
                                                                        // exactly, an HSPAPLUS element never matches the
                                                                        // HSPA test, so each name reaches only its own
                                                                        // branch.
                                                                        o.HSPAPLUS = Reader.ReadElementString();
                                                                        paramsRead[12] = true;
                                                                    }
                                                                    else {
                                                                        if ((((!paramsRead[13] && (Reader.LocalName == this.id315_LAN)) 
                                                                                    && (Reader.NamespaceURI == this.id2_Item)) 
                                                                                    && !(((Reader.IsEmptyElement && (Reader.LocalName.Length == 0)) 
                                                                                        && (Reader.NamespaceURI.Length == 0))))) {
                                                                            // LAN, WLAN, WWAN and DialUp hold slots 13 to 16 and
                                                                            // are kept as text. Each can be given once, and an
                                                                            // empty element still counts as given and sets its
                                                                            // property to an empty string.
                                                                            o.LAN = Reader.ReadElementString();
                                                                            paramsRead[13] = true;
                                                                        }
                                                                        else {
                                                                            if ((((!paramsRead[14] && (Reader.LocalName == this.id293_WLAN)) 
                                                                                        && (Reader.NamespaceURI == this.id2_Item)) 
                                                                                        && !(((Reader.IsEmptyElement && (Reader.LocalName.Length == 0)) 
                                                                                            && (Reader.NamespaceURI.Length == 0))))) {
                                                                                // The number in each id field name does not follow
                                                                                // the slot order: WLAN is tested with id293_WLAN at
                                                                                // slot 14 and WWAN with id170_WWAN at slot 15. A new
                                                                                // child takes its slot from its place in this chain,
                                                                                // and the array size has to grow with it.
                                                                                o.WLAN = Reader.ReadElementString();
                                                                                paramsRead[14] = true;
                                                                            }
                                                                            else {
                                                                                if ((((!paramsRead[15] && (Reader.LocalName == this.id170_WWAN)) 
                                                                                            && (Reader.NamespaceURI == this.id2_Item)) 
                                                                                            && !(((Reader.IsEmptyElement && (Reader.LocalName.Length == 0)) 
                                                                                                && (Reader.NamespaceURI.Length == 0))))) {
                                                                                    o.WWAN = Reader.ReadElementString();
                                                                                    paramsRead[15] = true;
                                                                                }
                                                                                else {
                                                                                    if ((((!paramsRead[16] && (Reader.LocalName == this.id316_DialUp)) 
                                                                                                && (Reader.NamespaceURI == this.id2_Item)) 
                                                                                                && !(((Reader.IsEmptyElement && (Reader.LocalName.Length == 0)) 
                                                                                                    && (Reader.NamespaceURI.Length == 0))))) {
                                                                                        o.DialUp = Reader.ReadElementString();
                                                                                        paramsRead[16] = true;
                                                                                    }
                                                                                    else {
                                                                                        if ((((!paramsRead[17] && (Reader.LocalName == this.id317_Contract)) 
                                                                                                    && (Reader.NamespaceURI == this.id2_Item)) 
                                                                                                    && !(((Reader.IsEmptyElement && (Reader.LocalName.Length == 0)) 
                                                                                                        && (Reader.NamespaceURI.Length == 0))))) {
                                                                                            // Contract is stored as raw text and does not pass
                                                                                            // through Read10_AccountType. Any value is kept
                                                                                            // here, including text that would throw if given as
                                                                                            // an Account attribute.
                                                                                            o.Contract = Reader.ReadElementString();
                                                                                            paramsRead[17] = true;
                                                                                        }
                                                                                        else {
                                                                                            if ((((!paramsRead[18] && (Reader.LocalName == this.id318_Prepay)) 
                                                                                                        && (Reader.NamespaceURI == this.id2_Item)) 
                                                                                                        && !(((Reader.IsEmptyElement && (Reader.LocalName.Length == 0)) 
                                                                                                            && (Reader.NamespaceURI.Length == 0))))) {
                                                                                                o.Prepay = Reader.ReadElementString();
                                                                                                paramsRead[18] = true;
                                                                                            }
                                                                                            else {
                                                                                                if ((((!paramsRead[19] && (Reader.LocalName == this.id319_Service)) 
                                                                                                            && (Reader.NamespaceURI == this.id2_Item)) 
                                                                                                            && !(((Reader.IsEmptyElement && (Reader.LocalName.Length == 0)) 
                                                                                                                && (Reader.NamespaceURI.Length == 0))))) {
                                                                                                    o.Service = Reader.ReadElementString();
                                                                                                    paramsRead[19] = true;
                                                                                                }
                                                                                                else {
                                                                                                    if ((((!paramsRead[20] && (Reader.LocalName == this.id320_MarketSegment)) 
                                                                                                                && (Reader.NamespaceURI == this.id2_Item)) 
                                                                                                                && !(((Reader.IsEmptyElement && (Reader.LocalName.Length == 0)) 
                                                                                                                    && (Reader.NamespaceURI.Length == 0))))) {
                                                                                                        // MarketSegment and MarketSegmentSelection are plain
                                                                                                        // text with separate slots, 20 and 21, and each is
                                                                                                        // kept exactly as written.
                                                                                                        o.MarketSegment = Reader.ReadElementString();
                                                                                                        paramsRead[20] = true;
                                                                                                    }
                                                                                                    else {
                                                                                                        if ((((!paramsRead[21] && (Reader.LocalName == this.id321_MarketSegmentSelection)) 
                                                                                                                    && (Reader.NamespaceURI == this.id2_Item)) 
                                                                                                                    && !(((Reader.IsEmptyElement && (Reader.LocalName.Length == 0)) 
                                                                                                                        && (Reader.NamespaceURI.Length == 0))))) {
                                                                                                            o.MarketSegmentSelection = Reader.ReadElementString();
                                                                                                            paramsRead[21] = true;
                                                                                                        }
                                                                                                        else {
                                                                                                            if ((((!paramsRead[22] && (Reader.LocalName == this.id290_OnlineBill)) 
                                                                                                                        && (Reader.NamespaceURI == this.id2_Item)) 
                                                                                                                        && !(((Reader.IsEmptyElement && (Reader.LocalName.Length == 0)) 
                                                                                                                            && (Reader.NamespaceURI.Length == 0))))) {
                                                                                                                // OnlineBill is stored as raw text, and nothing
                                                                                                                // converts it to a boolean. Values such as yes, true
                                                                                                                // or an empty string are all kept unchanged.
                                                                                                                o.OnlineBill = Reader.ReadElementString();
                                                                                                                paramsRead[22] = true;
                                                                                                            }
                                                                                                            else {
                                                                                                                if ((((!paramsRead[23] && (Reader.LocalName == this.id322_AccountMenuName)) 
                                                                                                                            && (Reader.NamespaceURI == this.id2_Item)) 
                                                                                                                            && !(((Reader.IsEmptyElement && (Reader.LocalName.Length == 0)) 
                                                                                                                                && (Reader.NamespaceURI.Length == 0))))) {
                                                                                                                    o.AccountMenuName = Reader.ReadElementString();
                                                                                                                    paramsRead[23] = true;
                                                                                                                }
                                                                                                                else {
                                                                                                                    if ((((!paramsRead[24] && (Reader.LocalName == this.id323_CustomViewName)) 
                                                                                                                                && (Reader.NamespaceURI == this.id2_Item)) 
                                                                                                                                && !(((Reader.IsEmptyElement && (Reader.LocalName.Length == 0)) 
                                                                                                                                    && (Reader.NamespaceURI.Length == 0))))) {
                                                                                                                        o.CustomViewName = Reader.ReadElementString();
                                                                                                                        paramsRead[24] = true;
                                                                                                                    }
                                                                                                                    else {
                                                                                                                        if ((((!paramsRead[25] && (Reader.LocalName == this.id324_CustomViewGroupName1)) 
                                                                                                                                    && (Reader.NamespaceURI == this.id2_Item)) 
                                                                                                                                    && !(((Reader.IsEmptyElement && (Reader.LocalName.Length == 0)) 
                                                                                                                                        && (Reader.NamespaceURI.Length == 0))))) {
                                                                                                                            // The four CustomViewGroupName children hold slots
                                                                                                                            // 25 to 28, so a profile can carry all four, each at
                                                                                                                            // most once. A further name such as
                                                                                                                            // CustomViewGroupName5 has no branch and is reported
                                                                                                                            // as unknown.
                                                                                                                            o.CustomViewGroupName1 = Reader.ReadElementString();
                                                                                                                            paramsRead[25] = true;
                                                                                                                        }
                                                                                                                        else {
                                                                                                                            if ((((!paramsRead[26] && (Reader.LocalName == this.id325_CustomViewGroupName2)) 
                                                                                                                                        && (Reader.NamespaceURI == this.id2_Item)) 
                                                                                                                                        && !(((Reader.IsEmptyElement && (Reader.LocalName.Length == 0)) 
                                                                                                                                            && (Reader.NamespaceURI.Length == 0))))) {
                                                                                                                                o.CustomViewGroupName2 = Reader.ReadElementString();
                                                                                                                                paramsRead[26] = true;
                                                                                                                            }
                                                                                                                            else {
                                                                                                                                if ((((!paramsRead[27] && (Reader.LocalName == this.id326_CustomViewGroupName3)) 
                                                                                                                                            && (Reader.NamespaceURI == this.id2_Item)) 
                                                                                                                                            && !(((Reader.IsEmptyElement && (Reader.LocalName.Length == 0)) 
                                                                                                                                                && (Reader.NamespaceURI.Length == 0))))) {
                                                                                                                                    o.CustomViewGroupName3 = Reader.ReadElementString();
                                                                                                                                    paramsRead[27] = true;
                                                                                                                                }
                                                                                                                                else {
                                                                                                                                    if ((((!paramsRead[28] && (Reader.LocalName == this.id327_CustomViewGroupName4)) 
                                                                                                                                                && (Reader.NamespaceURI == this.id2_Item)) 
                                                                                                                                                && !(((Reader.IsEmptyElement && (Reader.LocalName.Length == 0)) 
                                                                                                                                                    && (Reader.NamespaceURI.Length == 0))))) {
                                                                                                                                        o.CustomViewGroupName4 = Reader.ReadElementString();
                                                                                                                                        paramsRead[28] = true;
                                                                                                                                    }
                                                                                                                                    else {
                                                                                                                                        if ((((!paramsRead[29] && (Reader.LocalName == this.id328_ApplicationName)) 
                                                                                                                                                    && (Reader.NamespaceURI == this.id2_Item)) 
                                                                                                                                                    && !(((Reader.IsEmptyElement && (Reader.LocalName.Length == 0)) 
                                                                                                                                                        && (Reader.NamespaceURI.Length == 0))))) {
                                                                                                                                            // ApplicationName and ApplicationShortName are
                                                                                                                                            // independent slots. A missing short name is not
                                                                                                                                            // filled from the long one here.
                                                                                                                                            o.ApplicationName = Reader.ReadElementString();
                                                                                                                                            paramsRead[29] = true;
                                                                                                                                        }
                                                                                                                                        else {
                                                                                                                                            if ((((!paramsRead[30] && (Reader.LocalName == this.id329_ApplicationShortName)) 
                                                                                                                                                        && (Reader.NamespaceURI == this.id2_Item)) 
                                                                                                                                                        && !(((Reader.IsEmptyElement && (Reader.LocalName.Length == 0)) 
                                                                                                                                                            && (Reader.NamespaceURI.Length == 0))))) {
                                                                                                                                                o.ApplicationShortName = Reader.ReadElementString();
                                                                                                                                                paramsRead[30] = true;
                                                                                                                                            }
                                                                                                                                            else {
                                                                                                                                                if ((((!paramsRead[31] && (Reader.LocalName == this.id117_Locs)) 
                                                                                                                                                            && (Reader.NamespaceURI == this.id2_Item)) 
                                                                                                                                                            && !(((Reader.IsEmptyElement && (Reader.LocalName.Length == 0)) 
                                                                                                                                                                && (Reader.NamespaceURI.Length == 0))))) {
                                                                                                                                                    // Locs, NetworkName and Roaming are nested objects
                                                                                                                                                    // rather than text. They are read by their own
                                                                                                                                                    // readers with checkType true, so an xsi:type on
                                                                                                                                                    // them is checked.
                                                                                                                                                    o.Locs = this.Read6_Localisations(false, true);
                                                                                                                                                    paramsRead[31] = true;
                                                                                                                                                }
                                                                                                                                                else {
                                                                                                                                                    if ((((!paramsRead[32] && (Reader.LocalName == this.id330_NetworkName)) 
                                                                                                                                                                && (Reader.NamespaceURI == this.id2_Item)) 
                                                                                                                                                                && !(((Reader.IsEmptyElement && (Reader.LocalName.Length == 0)) 
                                                                                                                                                                    && (Reader.NamespaceURI.Length == 0))))) {
                                                                                                                                                        // NetworkName and Roaming are both read by
                                                                                                                                                        // Read4_GenericProperties but hold separate slots,
                                                                                                                                                        // 32 and 33, so each may appear once and neither
                                                                                                                                                        // blocks the other.
                                                                                                                                                        o.NetworkName = this.Read4_GenericProperties(false, true);
                                                                                                                                                        paramsRead[32] = true;
                                                                                                                                                    }
                                                                                                                                                    else {
                                                                                                                                                        if ((((!paramsRead[33] && (Reader.LocalName == this.id31_Roaming)) 
                                                                                                                                                                    && (Reader.NamespaceURI == this.id2_Item)) 
                                                                                                                                                                    && !(((Reader.IsEmptyElement && (Reader.LocalName.Length == 0)) 
                                                                                                                                                                        && (Reader.NamespaceURI.Length == 0))))) {
                                                                                                                                                            o.Roaming = this.Read4_GenericProperties(false, true);
                                                                                                                                                            paramsRead[33] = true;
                                                                                                                                                        }
                                                                                                                                                        else {
                                                                                                                                                            // Reached for an unrecognised element or for a
                                                                                                                                                            // repeat of one already read. UnknownNode consumes
                                                                                                                                                            // the node, so the loop still moves forward; the
                                                                                                                                                            // list names the expected children for the reporting
                                                                                                                                                            // path.
                                                                                                                                                            UnknownNode(((object)(o)), @":Abc, :HomeZone, :GPRS, :G3, :GSM, :HSDPA, :EDGE, :LTE, :LTEOrG3, :HSPA, :WebSessionsName, :HSUPA, :HSPAPLUS, :LAN, :WLAN, :WWAN, :DialUp, :Contract, :Prepay, :Service, :MarketSegment, :MarketSegmentSelection, :OnlineBill, :AccountMenuName, :CustomViewName, :CustomViewGroupName1, :CustomViewGroupName2, :CustomViewGroupName3, :CustomViewGroupName4, :ApplicationName, :ApplicationShortName, :Locs, :NetworkName, :Roaming");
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
                    // Text, comments and other non-element nodes between children are passed to
                    // UnknownNode too, which also advances the reader past them.
                    UnknownNode(((object)(o)), @":Abc, :HomeZone, :GPRS, :G3, :GSM, :HSDPA, :EDGE, :LTE, :LTEOrG3, :HSPA, :WebSessionsName, :HSUPA, :HSPAPLUS, :LAN, :WLAN, :WWAN, :DialUp, :Contract, :Prepay, :Service, :MarketSegment, :MarketSegmentSelection, :OnlineBill, :AccountMenuName, :CustomViewName, :CustomViewGroupName1, :CustomViewGroupName2, :CustomViewGroupName3, :CustomViewGroupName4, :ApplicationName, :ApplicationShortName, :Locs, :NetworkName, :Roaming");
                }
                // Skips whitespace so the loop test sees the next element or the closing tag.
                Reader.MoveToContent();
                // Throws if an iteration did not advance the reader, which would otherwise loop
                // for ever on malformed input.
                base.CheckReaderCount(ref whileIterations88, ref readerCount97);
            }
            // Reached only when the element has content; the empty-element path returns earlier,
            // after Skip has consumed the tag.
            ReadEndElement();
            // ReadEndElement has already consumed the closing tag, so the caller carries on with
            // the node after this DisplayName.
            return o;
        }
        
        /// <summary>
        /// Reads the Apns root. It takes one SwitchMarketSegment attribute, any number of APN
        /// profiles in document order, and at most one RoamingPartners block.
        /// </summary>
        private Apns Read17_Apns(bool isNullable, bool checkType) {
            // The opening mirrors Read18_DisplayName. When checked, xsi:type must name id331_Apns
            // in the matching namespace, and the type test runs before the nil check.
            System.Xml.XmlQualifiedName xsiType = checkType ? this.GetXsiType() : null;
            bool isNull = false;
            if (isNullable) {
                isNull = this.ReadNull();
            }
            if ((checkType && (xsiType != null))) {
                if ((((object)(xsiType.Name) != (object)(this.id331_Apns)) 
                            || ((object)(xsiType.Namespace) != (object)(this.id2_Item)))) {
                    throw this.CreateUnknownTypeException(xsiType);
                }
            }
            if (isNull) {
                return null;
            }
            Galrotro.Platform.OPCO.Apns o = new Galrotro.Platform.OPCO.Apns();
            // The list is created only if the constructor left it null, so a list built by the
            // constructor is reused and APN entries are appended to it, not set as a new one.
            if ((o.ApnAccounts == null)) {
                o.ApnAccounts = new System.Collections.Generic.List<WWANProfile>();
            }
            // APN items are added through this local alias. Since it points at o.ApnAccounts,
            // later reads add straight into the object.
            System.Collections.Generic.List<WWANProfile> a_1_0 = ((System.Collections.Generic.List<WWANProfile>)(o.ApnAccounts));
            // Index 1 is never set: APN is a repeating element and so has no read-once flag. Index
            // 2 covers RoamingPartners.
            bool[] paramsRead = new bool[3];
            // Only SwitchMarketSegment is known. Its flag in slot 0 cannot in practice stop a
            // second copy, because XML forbids two attributes with the same name on one element
            // and the parser rejects such a document first.
            while (Reader.MoveToNextAttribute()) {
                if ((!paramsRead[0] 
                            && ((Reader.LocalName == this.id332_SwitchMarketSegment) 
                            && ((Reader.NamespaceURI == this.id2_Item) 
                            && !((Reader.IsEmptyElement && (Reader.LocalName.Length == 0)) 
                            && (Reader.NamespaceURI.Length == 0)))))) {
                    // XmlConvert.ToBoolean accepts only "true", "false", "1" and "0" (surrounding
                    // whitespace allowed). Any other text throws, and the whole document fails to
                    // load.
                    o.SwitchMarketSegment = System.Xml.XmlConvert.ToBoolean(Reader.Value);
                    paramsRead[0] = true;
                }
                else {
                    // Attributes other than SwitchMarketSegment and namespace declarations are
                    // reported with that one expected name and otherwise ignored. A misspelt
                    // attribute therefore leaves SwitchMarketSegment at its constructor value.
                    if (!base.IsXmlnsAttribute(Reader.Name)) {
                        base.UnknownNode(((object)(o)), @":SwitchMarketSegment");
                    }
                }
            }
            Reader.MoveToElement();
            // A self-closing Apns returns here with SwitchMarketSegment already applied,
            // ApnAccounts as an empty list rather than null, and RoamingPartners as the
            // constructor left it.
            if (Reader.IsEmptyElement) {
                Reader.Skip();
                return o;
            }
            // With content present, ReadStartElement consumes the Apns start tag, and
            // MoveToContent places the reader on the first APN, the RoamingPartners block or some
            // other node.
            Reader.ReadStartElement();
            Reader.MoveToContent();
            // CheckReaderCount guards this loop as in Read18_DisplayName. These counters are
            // locals of this call, so the Read14_WWANProfile and Read16_RoamingPartner calls
            // inside, each with counters of their own, cannot disturb them.
            int whileIterations89 = 0;
            int readerCount98 = base.ReaderCount;
            while (((Reader.NodeType != System.Xml.XmlNodeType.EndElement) 
                        && (Reader.NodeType != System.Xml.XmlNodeType.None))) {
                if ((Reader.NodeType == System.Xml.XmlNodeType.Element)) {
                    // No paramsRead check here, so every APN element is appended; duplicates are
                    // kept as separate profiles.
                    if (((Reader.LocalName == this.id213_APN) 
                                && ((Reader.NamespaceURI == this.id2_Item) 
                                && !((Reader.IsEmptyElement && (Reader.LocalName.Length == 0)) 
                                && (Reader.NamespaceURI.Length == 0))))) {
                        // The alias is set just above and cannot be null at this point, so Skip is
                        // never used here in practice.
                        if ((a_1_0 == null)) {
                            Reader.Skip();
                        }
                        else {
                            // Read14_WWANProfile is called with isNullable false, so it returns a
                            // WWANProfile and never null. An xsi:nil on an APN is not honoured,
                            // and the list never gains a null entry. Three APN elements give three
                            // entries in document order, even with a RoamingPartners block between
                            // them.
                            a_1_0.Add(this.Read14_WWANProfile(false, true));
                        }
                    }
                    else {
                        if ((!paramsRead[2] 
                                    && ((Reader.LocalName == this.id333_RoamingPartners) 
                                    && ((Reader.NamespaceURI == this.id2_Item) 
                                    && !((Reader.IsEmptyElement && (Reader.LocalName.Length == 0)) 
                                    && (Reader.NamespaceURI.Length == 0)))))) {
                            // A second RoamingPartners element goes to UnknownNode, so only the
                            // first one counts.
                            o.RoamingPartners = this.Read16_RoamingPartner(false, true);
                            paramsRead[2] = true;
                        }
                        else {
                            // An element that is neither an APN nor the first RoamingPartners
                            // lands here. A second RoamingPartners is reported with the expected
                            // names, and the Plmn entries inside it are not added to the object.
                            base.UnknownNode(((object)(o)), @":APN, :RoamingPartners");
                        }
                    }
                }
                else {
                    // Text or comments placed directly inside Apns, between APN entries, also go
                    // to UnknownNode and change neither ApnAccounts nor RoamingPartners.
                    base.UnknownNode(((object)(o)), @":APN, :RoamingPartners");
                }
                Reader.MoveToContent();
                base.CheckReaderCount(ref whileIterations89, ref readerCount98);
            }
            ReadEndElement();
            // a_1_0 is the same list object as o.ApnAccounts, so the entries added in the loop are
            // already in the returned Apns and nothing is copied.
            return o;
        }
        
        /// <summary>
        /// Reads a RoamingPartners block: a list of Plmn children, kept in order with duplicates
        /// allowed. It takes no attributes.
        /// </summary>
        private RoamingPartner Read16_RoamingPartner(bool isNullable, bool checkType) {
            // The xsi:type test uses id334_RoamingPartner, the type name. The element that reaches
            // this method was matched in Read17_Apns with id333_RoamingPartners, so the element
            // name and the type name are checked in different places.
            System.Xml.XmlQualifiedName xsiType = checkType ? this.GetXsiType() : null;
            bool isNull = false;
            if (isNullable) {
                isNull = this.ReadNull();
            }
            if ((checkType && (xsiType != null))) {
                if ((((object)(xsiType.Name) != (object)(this.id334_RoamingPartner)) 
                            || ((object)(xsiType.Namespace) != (object)(this.id2_Item)))) {
                    throw this.CreateUnknownTypeException(xsiType);
                }
            }
            if (isNull) {
                return null;
            }
            Galrotro.Platform.OPCO.RoamingPartner o = new Galrotro.Platform.OPCO.RoamingPartner();
            // The list is created here when it is null, so even an empty or self-closing
            // RoamingPartners element yields an empty list, not null.
            if ((o.Plmn == null)) {
                o.Plmn = new System.Collections.Generic.List<PLMN>();
            }
            System.Collections.Generic.List<PLMN> a_1_0 = ((System.Collections.Generic.List<PLMN>)(o.Plmn));
            // RoamingPartners takes no attributes. Every attribute other than a namespace
            // declaration is reported, here without an expected-name list, and then ignored.
            while (Reader.MoveToNextAttribute()) {
                if (!base.IsXmlnsAttribute(Reader.Name)) {
                    base.UnknownNode(((object)(o)));
                }
            }
            Reader.MoveToElement();
            if (Reader.IsEmptyElement) {
                Reader.Skip();
                return o;
            }
            Reader.ReadStartElement();
            Reader.MoveToContent();
            int whileIterations90 = 0;
            int readerCount99 = base.ReaderCount;
            while (((Reader.NodeType != System.Xml.XmlNodeType.EndElement) 
                        && (Reader.NodeType != System.Xml.XmlNodeType.None))) {
                if ((Reader.NodeType == System.Xml.XmlNodeType.Element)) {
                    // Plmn repeats, so this method keeps no read-once flags and has no paramsRead
                    // array. Two identical Plmn elements give two equal entries, in the order they
                    // appear.
                    if (((Reader.LocalName == this.id335_Plmn) 
                                && ((Reader.NamespaceURI == this.id2_Item) 
                                && !((Reader.IsEmptyElement && (Reader.LocalName.Length == 0)) 
                                && (Reader.NamespaceURI.Length == 0))))) {
                        if ((a_1_0 == null)) {
                            Reader.Skip();
                        }
                        else {
                            // Read15_PLMN is called with isNullable false, so it returns an object
                            // each time. Even a Plmn marked xsi:nil becomes an entry, and the list
                            // never holds null.
                            a_1_0.Add(this.Read15_PLMN(false, true));
                        }
                    }
                    else {
                        // Any other child, for example an APN element placed inside
                        // RoamingPartners, is reported with Plmn as the only expected name and is
                        // stored nowhere.
                        base.UnknownNode(((object)(o)), @":Plmn");
                    }
                }
                else {
                    base.UnknownNode(((object)(o)), @":Plmn");
                }
                Reader.MoveToContent();
                base.CheckReaderCount(ref whileIterations90, ref readerCount99);
            }
            ReadEndElement();
            return o;
        }
        
        /// <summary>
        /// Reads one Plmn entry. All its data comes from attributes; child content is never kept.
        /// </summary>
        private PLMN Read15_PLMN(bool isNullable, bool checkType) {
            // Read16_RoamingPartner passes checkType true, so a Plmn element whose xsi:type names
            // anything other than id336_PLMN throws and stops the whole read.
            System.Xml.XmlQualifiedName xsiType = checkType ? this.GetXsiType() : null;
            bool isNull = false;
            if (isNullable) {
                isNull = this.ReadNull();
            }
            if ((checkType && (xsiType != null))) {
                if ((((object)(xsiType.Name) != (object)(this.id336_PLMN)) 
                            || ((object)(xsiType.Namespace) != (object)(this.id2_Item)))) {
                    throw this.CreateUnknownTypeException(xsiType);
                }
            }
            if (isNull) {
                return null;
            }
            // Both attributes are optional. With neither present, the entry keeps the
            // constructor's Plmn and WebSessions values and no error is raised.
            Galrotro.Platform.OPCO.PLMN o = new Galrotro.Platform.OPCO.PLMN();
            // Slot 0 stands for Op and slot 1 for WebSessions. PLMN has no child elements to
            // track, so two slots are enough.
            bool[] paramsRead = new bool[2];
            while (Reader.MoveToNextAttribute()) {
                if ((!paramsRead[0] 
                            && ((Reader.LocalName == this.id337_Op) 
                            && ((Reader.NamespaceURI == this.id2_Item) 
                            && !((Reader.IsEmptyElement && (Reader.LocalName.Length == 0)) 
                            && (Reader.NamespaceURI.Length == 0)))))) {
                    // The Op attribute fills the Plmn property; the XML name and the property name
                    // differ.
                    o.Plmn = Reader.Value;
                    paramsRead[0] = true;
                }
                else {
                    if ((!paramsRead[1] 
                                && ((Reader.LocalName == this.id171_WebSessions) 
                                && ((Reader.NamespaceURI == this.id2_Item) 
                                && !((Reader.IsEmptyElement && (Reader.LocalName.Length == 0)) 
                                && (Reader.NamespaceURI.Length == 0)))))) {
                        // A value other than the XmlConvert boolean forms throws here.
                        o.WebSessions = System.Xml.XmlConvert.ToBoolean(Reader.Value);
                        paramsRead[1] = true;
                    }
                    else {
                        // Any other non-xmlns attribute is reported with Op and WebSessions as the
                        // expected names. An attribute spelled Plmn, matching the property rather
                        // than the XML name, is therefore not read.
                        if (!base.IsXmlnsAttribute(Reader.Name)) {
                            base.UnknownNode(((object)(o)), @":Op, :WebSessions");
                        }
                    }
                }
            }
            Reader.MoveToElement();
            // A self-closing Plmn, which carries its data in attributes alone, returns here. The
            // content loop below runs only for an element written with an end tag.
            if (Reader.IsEmptyElement) {
                Reader.Skip();
                return o;
            }
            Reader.ReadStartElement();
            Reader.MoveToContent();
            int whileIterations91 = 0;
            int readerCount100 = base.ReaderCount;
            // Text placed between the tags of a Plmn never reaches o.Plmn, because only the Op
            // attribute sets it. A value written as element text is lost without an error.
            while (((Reader.NodeType != System.Xml.XmlNodeType.EndElement) 
                        && (Reader.NodeType != System.Xml.XmlNodeType.None))) {
                if ((Reader.NodeType == System.Xml.XmlNodeType.Element)) {
                    // PLMN has no known children, so every element or text node inside it goes to
                    // UnknownNode and is dropped.
                    base.UnknownNode(((object)(o)), @"");
                }
                else {
                    base.UnknownNode(((object)(o)), @"");
                }
                Reader.MoveToContent();
                base.CheckReaderCount(ref whileIterations91, ref readerCount100);
            }
            ReadEndElement();
            return o;
        }
        
        /// <summary>
        /// Reads one APN profile. Name, credentials and DNS servers come from attributes, while
        /// connection behaviour, addresses, WINS, security and network scope come from child
        /// elements. One paramsRead array covers both kinds, which is why the indices in each half
        /// are not contiguous.
        /// </summary>
        private WWANProfile Read14_WWANProfile(bool isNullable, bool checkType) {
            System.Xml.XmlQualifiedName xsiType = checkType ? this.GetXsiType() : null;
            bool isNull = false;
            if (isNullable) {
                isNull = this.ReadNull();
            }
            // A WWANProfile whose xsi:type names another type throws here. Nothing in this reader
            // catches the exception, so one mistyped APN stops the whole Apns read.
            if ((checkType && (xsiType != null))) {
                if ((((object)(xsiType.Name) != (object)(this.id338_WWANProfile)) 
                            || ((object)(xsiType.Namespace) != (object)(this.id2_Item)))) {
                    throw this.CreateUnknownTypeException(xsiType);
                }
            }
            if (isNull) {
                return null;
            }
            WWANProfile o = new WWANProfile();
            // The 21 slots are shared: attributes use 0, 1, 3, 6, 7, 8, 9, 11, 12, 19 and 20, and
            // elements use 2, 4, 5, 10, 13 to 18. Changing the index of one member affects the
            // other half.
            bool[] paramsRead = new bool[21];
            // Attributes are tested one at a time in document order, each against the whole chain,
            // so their order on the element does not matter.
            while (Reader.MoveToNextAttribute()) {
                if ((!paramsRead[0] 
                            && ((Reader.LocalName == this.id339_Account) 
                            && ((Reader.NamespaceURI == this.id2_Item) 
                            && !((Reader.IsEmptyElement && (Reader.LocalName.Length == 0)) 
                            && (Reader.NamespaceURI.Length == 0)))))) {
                    // An Account value outside the six names in Read10_AccountType throws. The XML
                    // spellings, such as "Prepaid", differ from the member names.
                    o.Account = this.Read10_AccountType(Reader.Value);
                    paramsRead[0] = true;
                }
                else {
                    if ((!paramsRead[1] 
                                && ((Reader.LocalName == this.id340_Apn) 
                                && ((Reader.NamespaceURI == this.id2_Item) 
                                && !((Reader.IsEmptyElement && (Reader.LocalName.Length == 0)) 
                                && (Reader.NamespaceURI.Length == 0)))))) {
                        // The XML attribute is Apn, as the expected-name list shows, and it fills
                        // the APN property. The text is stored exactly as written, empty text
                        // included.
                        o.APN = Reader.Value;
                        paramsRead[1] = true;
                    }
                    else {
                        if ((!paramsRead[3] 
                                    && ((Reader.LocalName == this.id341_HomeOP) 
                                    && ((Reader.NamespaceURI == this.id2_Item) 
                                    && !((Reader.IsEmptyElement && (Reader.LocalName.Length == 0)) 
                                    && (Reader.NamespaceURI.Length == 0)))))) {
                            o.HomeOP = Reader.Value;
                            paramsRead[3] = true;
                        }
                        else {
                            if ((!paramsRead[6] 
                                        && ((Reader.LocalName == this.id52_Name) 
                                        && ((Reader.NamespaceURI == this.id2_Item) 
                                        && !((Reader.IsEmptyElement && (Reader.LocalName.Length == 0)) 
                                        && (Reader.NamespaceURI.Length == 0)))))) {
                                // Name, HomeOP and User keep the attribute text unchanged. An
                                // attribute written with an empty value stores an empty string,
                                // while an absent attribute leaves the constructor value.
                                o.Name = Reader.Value;
                                paramsRead[6] = true;
                            }
                            else {
                                if ((!paramsRead[7] 
                                            && ((Reader.LocalName == this.id342_Pass) 
                                            && ((Reader.NamespaceURI == this.id2_Item) 
                                            && !((Reader.IsEmptyElement && (Reader.LocalName.Length == 0)) 
                                            && (Reader.NamespaceURI.Length == 0)))))) {
                                    // The password is taken as plain attribute text, with no
                                    // decoding.
                                    o.Pass = Reader.Value;
                                    paramsRead[7] = true;
                                }
                                else {
                                    if ((!paramsRead[8] 
                                                && ((Reader.LocalName == this.id343_DNS) 
                                                && ((Reader.NamespaceURI == this.id2_Item) 
                                                && !((Reader.IsEmptyElement && (Reader.LocalName.Length == 0)) 
                                                && (Reader.NamespaceURI.Length == 0)))))) {
                                        // DNS, DNSv6, DNS2 and DNS2v6 are stored as raw strings.
                                        // Nothing here checks that they parse as addresses, so an
                                        // invalid address is kept without error.
                                        o.DNS = Reader.Value;
                                        paramsRead[8] = true;
                                    }
                                    else {
                                        if ((!paramsRead[9] 
                                                    && ((Reader.LocalName == this.id344_DNSv6) 
                                                    && ((Reader.NamespaceURI == this.id2_Item) 
                                                    && !((Reader.IsEmptyElement && (Reader.LocalName.Length == 0)) 
                                                    && (Reader.NamespaceURI.Length == 0)))))) {
                                            o.DNSv6 = Reader.Value;
                                            paramsRead[9] = true;
                                        }
                                        else {
                                            if ((!paramsRead[11] 
                                                        && ((Reader.LocalName == this.id345_DNS2) 
                                                        && ((Reader.NamespaceURI == this.id2_Item) 
                                                        && !((Reader.IsEmptyElement && (Reader.LocalName.Length == 0)) 
                                                        && (Reader.NamespaceURI.Length == 0)))))) {
                                                o.DNS2 = Reader.Value;
                                                paramsRead[11] = true;
                                            }
                                            else {
                                                if ((!paramsRead[12] 
                                                            && ((Reader.LocalName == this.id346_DNS2v6) 
                                                            && ((Reader.NamespaceURI == this.id2_Item) 
                                                            && !((Reader.IsEmptyElement && (Reader.LocalName.Length == 0)) 
                                                            && (Reader.NamespaceURI.Length == 0)))))) {
                                                    o.DNS2v6 = Reader.Value;
                                                    paramsRead[12] = true;
                                                }
                                                else {
                                                    if ((!paramsRead[19] 
                                                                && ((Reader.LocalName == this.id224_I) 
                                                                && ((Reader.NamespaceURI == this.id2_Item) 
                                                                && !((Reader.IsEmptyElement && (Reader.LocalName.Length == 0)) 
                                                                && (Reader.NamespaceURI.Length == 0)))))) {
                                                        o.SortOrder = System.Xml.XmlConvert.ToInt32(Reader.Value);
                                                        paramsRead[19] = true;
                                                    }
                                                    else {
                                                        if ((!paramsRead[20] 
                                                                    && ((Reader.LocalName == this.id347_User) 
                                                                    && ((Reader.NamespaceURI == this.id2_Item) 
                                                                    && !((Reader.IsEmptyElement && (Reader.LocalName.Length == 0)) 
                                                                    && (Reader.NamespaceURI.Length == 0)))))) {
                                                            o.User = Reader.Value;
                                                            paramsRead[20] = true;
                                                        }
                                                        else {
                                                            // Attributes outside this chain are reported with
                                                            // the eleven accepted names and then dropped. A
                                                            // misspelt attribute, such as user in lower case,
                                                            // loses its value without stopping the read.
                                                            if (!base.IsXmlnsAttribute(Reader.Name)) {
                                                                base.UnknownNode(((object)(o)), @":Account, :Apn, :HomeOP, :Name, :Pass, :DNS, :DNSv6, :DNS2, :DNS2v6, :I, :User");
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
            }
            Reader.MoveToElement();
            // A self-closing APN element keeps its attributes, because they have been read
            // already; only the child-element part is skipped.
            if (Reader.IsEmptyElement) {
                Reader.Skip();
                return o;
            }
            // From here the loop reads child elements, which use the element half of paramsRead.
            // Attributes and children have distinct slots, so a child never blocks an attribute
            // and an attribute never blocks a child.
            Reader.ReadStartElement();
            Reader.MoveToContent();
            int whileIterations92 = 0;
            int readerCount101 = base.ReaderCount;
            while (((Reader.NodeType != System.Xml.XmlNodeType.EndElement) 
                        && (Reader.NodeType != System.Xml.XmlNodeType.None))) {
                if ((Reader.NodeType == System.Xml.XmlNodeType.Element)) {
                    if ((!paramsRead[2] 
                                && ((Reader.LocalName == this.id348_ConnectionBehaviour) 
                                && ((Reader.NamespaceURI == this.id2_Item) 
                                && !((Reader.IsEmptyElement && (Reader.LocalName.Length == 0)) 
                                && (Reader.NamespaceURI.Length == 0)))))) {
                        // ReadElementString reads the text and moves past the element. The value
                        // must exactly match one of the four names, case included, or it throws.
                        o.ConnectionBehaviour = this.Read11_ConnectionBehaviour(Reader.ReadElementString());
                        paramsRead[2] = true;
                    }
                    else {
                        if ((!paramsRead[4] 
                                    && ((Reader.LocalName == this.id349_IpAddress) 
                                    && ((Reader.NamespaceURI == this.id2_Item) 
                                    && !((Reader.IsEmptyElement && (Reader.LocalName.Length == 0)) 
                                    && (Reader.NamespaceURI.Length == 0)))))) {
                            // IpAddress and Ipv6Address are stored as text with no address check.
                            // An empty element stores an empty string.
                            o.IpAddress = Reader.ReadElementString();
                            paramsRead[4] = true;
                        }
                        else {
                            if ((!paramsRead[5] 
                                        && ((Reader.LocalName == this.id350_Ipv6Address) 
                                        && ((Reader.NamespaceURI == this.id2_Item) 
                                        && !((Reader.IsEmptyElement && (Reader.LocalName.Length == 0)) 
                                        && (Reader.NamespaceURI.Length == 0)))))) {
                                o.Ipv6Address = Reader.ReadElementString();
                                paramsRead[5] = true;
                            }
                            else {
                                if ((!paramsRead[10] 
                                            && ((Reader.LocalName == this.id351_WINS) 
                                            && ((Reader.NamespaceURI == this.id2_Item) 
                                            && !((Reader.IsEmptyElement && (Reader.LocalName.Length == 0)) 
                                            && (Reader.NamespaceURI.Length == 0)))))) {
                                    // WINS and WINS2 take slots 10 and 13, which fall between the
                                    // DNS attribute slots 8, 9, 11 and 12. A new member needs a
                                    // slot that neither half already uses.
                                    o.WINS = Reader.ReadElementString();
                                    paramsRead[10] = true;
                                }
                                else {
                                    if ((!paramsRead[13] 
                                                && ((Reader.LocalName == this.id352_WINS2) 
                                                && ((Reader.NamespaceURI == this.id2_Item) 
                                                && !((Reader.IsEmptyElement && (Reader.LocalName.Length == 0)) 
                                                && (Reader.NamespaceURI.Length == 0)))))) {
                                        o.WINS2 = Reader.ReadElementString();
                                        paramsRead[13] = true;
                                    }
                                    else {
                                        if ((!paramsRead[14] 
                                                    && ((Reader.LocalName == this.id353_Security) 
                                                    && ((Reader.NamespaceURI == this.id2_Item) 
                                                    && !((Reader.IsEmptyElement && (Reader.LocalName.Length == 0)) 
                                                    && (Reader.NamespaceURI.Length == 0)))))) {
                                            // Security may list several space-separated names,
                                            // which are combined as flags.
                                            o.Security = this.Read12_Security(Reader.ReadElementString());
                                            paramsRead[14] = true;
                                        }
                                        else {
                                            if ((!paramsRead[15] 
                                                        && ((Reader.LocalName == this.id354_RequestAuthentDetails) 
                                                        && ((Reader.NamespaceURI == this.id2_Item) 
                                                        && !((Reader.IsEmptyElement && (Reader.LocalName.Length == 0)) 
                                                        && (Reader.NamespaceURI.Length == 0)))))) {
                                                // The three boolean children accept only the
                                                // XmlConvert boolean forms. An empty element gives
                                                // an empty string, which throws.
                                                o.RequestAuthentDetails = System.Xml.XmlConvert.ToBoolean(Reader.ReadElementString());
                                                paramsRead[15] = true;
                                            }
                                            else {
                                                if ((!paramsRead[16] 
                                                            && ((Reader.LocalName == this.id355_UseAuthentication) 
                                                            && ((Reader.NamespaceURI == this.id2_Item) 
                                                            && !((Reader.IsEmptyElement && (Reader.LocalName.Length == 0)) 
                                                            && (Reader.NamespaceURI.Length == 0)))))) {
                                                    o.UseAuthentication = System.Xml.XmlConvert.ToBoolean(Reader.ReadElementString());
                                                    paramsRead[16] = true;
                                                }
                                                else {
                                                    if ((!paramsRead[17] 
                                                                && ((Reader.LocalName == this.id356_RememberPassword) 
                                                                && ((Reader.NamespaceURI == this.id2_Item) 
                                                                && !((Reader.IsEmptyElement && (Reader.LocalName.Length == 0)) 
                                                                && (Reader.NamespaceURI.Length == 0)))))) {
                                                        // XmlConvert.ToBoolean matches case exactly, so True
                                                        // or TRUE throws just as an empty element does. Only
                                                        // the lower-case words and the digits 1 and 0 are
                                                        // accepted.
                                                        o.RememberPassword = System.Xml.XmlConvert.ToBoolean(Reader.ReadElementString());
                                                        paramsRead[17] = true;
                                                    }
                                                    else {
                                                        if ((!paramsRead[18] 
                                                                    && ((Reader.LocalName == this.id357_Network) 
                                                                    && ((Reader.NamespaceURI == this.id2_Item) 
                                                                    && !((Reader.IsEmptyElement && (Reader.LocalName.Length == 0)) 
                                                                    && (Reader.NamespaceURI.Length == 0)))))) {
                                                            // The network scope must exactly match one of the
                                                            // four Allowed names.
                                                            o.Network = this.Read13_Allowed(Reader.ReadElementString());
                                                            paramsRead[18] = true;
                                                        }
                                                        else {
                                                            // Unknown children are reported with the ten element
                                                            // names. Attribute names are not in this chain, so a
                                                            // value written as a child element, Name for
                                                            // example, is reported and not stored.
                                                            base.UnknownNode(((object)(o)), @":ConnectionBehaviour, :IpAddress, :Ipv6Address, :WINS, :WINS2, :Security, :RequestAuthentDetails, :UseAuthentication, :RememberPassword, :Network");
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
                    // Text or comments placed directly inside an APN element, outside any known
                    // child, are passed to UnknownNode and never reach a property.
                    base.UnknownNode(((object)(o)), @":ConnectionBehaviour, :IpAddress, :Ipv6Address, :WINS, :WINS2, :Security, :RequestAuthentDetails, :UseAuthentication, :RememberPassword, :Network");
                }
                Reader.MoveToContent();
                base.CheckReaderCount(ref whileIterations92, ref readerCount101);
            }
            ReadEndElement();
            // Members with neither an attribute nor a child keep their constructor values. Nothing
            // in this method sets a property to null, since ReadElementString and attribute values
            // always give strings.
            return o;
        }
        
        /// <summary>
        /// Maps the exact text of a Network element to Allowed. Matching is case-sensitive, and any
        /// other text, including empty, throws.
        /// </summary>
        private Galrotro.Data.Allowed Read13_Allowed(string s) {
            // A C# switch on a string compares ordinally, so only these four exact spellings
            // match. The text comes untrimmed from ReadElementString, so a Network element holding
            // a space before AllNetworks does not match either.
            switch (s) {
                case @"NotSet":
                    // NotSet is an accepted spelling, not a fallback. Text that fails to match is
                    // not turned into NotSet but throws below.
                    return Galrotro.Data.Allowed.NotSet;
                case @"OwnNetworkOnly":
                    return Galrotro.Data.Allowed.OwnNetworkOnly;
                case @"OtherNetworksOnly":
                    return Galrotro.Data.Allowed.OtherNetworksOnly;
                case @"AllNetworks":
                    return Galrotro.Data.Allowed.AllNetworks;
            }
            // CreateUnknownConstantException builds an exception that carries the bad text and the
            // Allowed type. Nothing in this reader catches it, so it travels out through
            // Read14_WWANProfile and Read17_Apns, and one bad Network value stops every APN from
            // loading.
            throw base.CreateUnknownConstantException(s, typeof(Galrotro.Data.Allowed));
        }
        
        /// <summary>
        /// Built once per reader instance and cached, so every Security element read by this reader
        /// shares the same table.
        /// </summary>
        internal System.Collections.Hashtable SecurityValues {
            get {
                // _SecurityValues is null until the first Security read. The table is then built
                // in full and kept, so a reader that never meets a Security element never builds
                // it.
                if ((this._SecurityValues == null)) {
                    System.Collections.Hashtable h = new System.Collections.Hashtable();
                    // Each base name owns one bit: None owns none, and UseMyWindowsName has 64.
                    // The values are boxed as long, hence the L suffix, because ToEnum unboxes
                    // each entry as long, and an int entry would fail that unbox with
                    // InvalidCastException.
                    h.Add(@"None", 0L);
                    h.Add(@"PAP", 1L);
                    h.Add(@"SPAP", 2L);
                    h.Add(@"CHAP", 4L);
                    h.Add(@"MSCHAP", 8L);
                    h.Add(@"OldMSCHAP", 16L);
                    h.Add(@"MSCHAPv2", 32L);
                    h.Add(@"UseMyWindowsName", 64L);
                    // Combined names are stored as their summed bits: 47 is 1 + 2 + 4 + 8 + 32,
                    // that is PAP, SPAP, CHAP, MSCHAP and MSCHAPv2, and leaves out OldMSCHAP (16)
                    // and UseMyWindowsName (64).
                    h.Add(@"Default", 47L);
                    // 37 is 1 + 4 + 32: PAP, CHAP and MSCHAPv2.
                    h.Add(@"DefaultVista", 37L);
                    // DefaultWin7 maps to 0, the same number as None, so after reading the two
                    // cannot be told apart.
                    h.Add(@"DefaultWin7", 0L);
                    // The table is stored only after every entry is in place, so later calls
                    // through this property find it complete and return it without rebuilding.
                    this._SecurityValues = h;
                }
                return this._SecurityValues;
            }
        }
        
        /// <summary>
        /// Combined names mix freely with single ones. "PAP DefaultVista" ORs 1 with 37 and gives
        /// 37, since PAP's bit is already in 37, and "None CHAP" gives 0 OR 4 = 4. Tokens are
        /// looked up by the table's string keys, which match case exactly, so chap in lower case
        /// throws.
        /// </summary>
        private Galrotro.Data.Security Read12_Security(string s) {
            // Security is a flags value, so ToEnum looks up each space-separated token in
            // SecurityValues and ORs the numbers together; "PAP CHAP" gives 1 | 4 = 5. An unknown
            // token throws rather than being ignored.
            return ((Galrotro.Data.Security)(System.Xml.Serialization.XmlSerializationReader.ToEnum(s, this.SecurityValues, @"global::Galrotro.Data.Security")));
        }
        
        /// <summary>
        /// Maps the exact text of a ConnectionBehaviour element. It is case-sensitive and throws on
        /// anything else.
        /// </summary>
        private Galrotro.Data.ConnectionBehaviour Read11_ConnectionBehaviour(string s) {
            // The text arrives straight from ReadElementString, untrimmed. A ConnectionBehaviour
            // element with a line break before Automatic matches no case and falls to the throw
            // below.
            switch (s) {
                case @"NotSet":
                    // NotSet has to be written out. An empty ConnectionBehaviour element gives an
                    // empty string, which matches no case and throws rather than falling back to
                    // NotSet.
                    return Galrotro.Data.ConnectionBehaviour.NotSet;
                case @"Automatic":
                    return Galrotro.Data.ConnectionBehaviour.Automatic;
                case @"Confirmed":
                    return Galrotro.Data.ConnectionBehaviour.Confirmed;
                case @"Manual":
                    return Galrotro.Data.ConnectionBehaviour.Manual;
            }
            // The exception names ConnectionBehaviour as its target type. Like the Allowed
            // failure, it is not caught in this reader and ends the Apns read.
            throw base.CreateUnknownConstantException(s, typeof(Galrotro.Data.ConnectionBehaviour));
        }

        /// <summary>
        /// Maps the Account attribute to AccountType. It is case-sensitive and throws on unknown
        /// or empty text.
        /// </summary>
        private Galrotro.Data.AccountType Read10_AccountType(string s)
        {
            // The input is the raw Account attribute value. Each of the six accepted spellings
            // maps to the member with the same name, and the match is ordinal, so contract in
            // lower case throws.
            switch (s)
            {
                case @"Unknown":
                    // Unknown is an accepted spelling like the rest. Unrecognised text is not
                    // mapped to it but throws below.
                    return Galrotro.Data.AccountType.Unknown;
                case @"Contract":
                    return Galrotro.Data.AccountType.Contract;
                // The accepted spelling is Prepaid. Prepay, the name of a DisplayName child, is
                // not an AccountType value and throws.
                case @"Prepaid":
                    return Galrotro.Data.AccountType.Prepaid;
                case @"WebSession":
                    return Galrotro.Data.AccountType.WebSession;
                case @"Custom":
                    return Galrotro.Data.AccountType.Custom;
                case @"CustomWebSession":
                    return Galrotro.Data.AccountType.CustomWebSession;
            }
            // Reached only when no case matched, empty text included. An absent Account attribute
            // never gets here, because Read14_WWANProfile calls this method only when that
            // attribute is present, and otherwise the profile keeps its constructor value.
            throw base.CreateUnknownConstantException(s, typeof(Galrotro.Data.AccountType));
        }
    }
}
