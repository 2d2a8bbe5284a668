/*
 * Reads the device and SIM-card sections of a profile from XML into Galrotro.Data objects, with
 * one private reader method per type, all sharing the base reader's single cursor. Each reader
 * method expects the cursor on its own start element, reads attributes first, then child elements,
 * and leaves the cursor just past its end element, so a parent can call a child reader in the
 * middle of its own loop. Wireless data nests from WlanDevices to WlanDevice, WlanProfile,
 * WISPrData and ServerCertificateData. LanProfiles holds Profile items, which become WlanProfile
 * when xsi:type asks for it. SimCards holds SimCard items, WanDevices passes Wan children to
 * Read11_WanDevice, and two string switches turn attribute text into enum values.
 */
#pragma warning disable 1591

namespace Galrotro.MobileConnectProfileSerialization {
    using System.Xml.Serialization;
    using System.Xml;
    using System.Xml.Schema;
    using Galrotro.Data;
    
    
    public partial class XmlSerializationReaderMobileConnectProfile : System.Xml.Serialization.XmlSerializationReader {
        
        /// <summary>
        /// Builds a BuildVersion from an element whose CreationDate and VersionInfo children may
        /// come in either order. For example,
        /// &lt;BuildVersion&gt;&lt;VersionInfo&gt;x&lt;/VersionInfo&gt;&lt;CreationDate&gt;…&lt;/CreationDate&gt;&lt;/BuildVersion&gt;
        /// fills both members. Any other child, and any repeat of these two, is passed to
        /// UnknownNode and skipped.
        /// </summary>
        private Galrotro.Data.BuildVersion Read25_BuildVersion(bool isNullable, bool checkType) {
            // When checkType is true the xsi:type attribute, if present, is read so the element's
            // declared type can be checked against BuildVersion; when false the caller has already
            // settled the type.
            System.Xml.XmlQualifiedName xsiType = checkType ? this.GetXsiType() : null;
            bool isNull = false;
            // An element marked xsi:nil as true yields null, but only if the caller allows nulls;
            // otherwise the nil marker is not looked for.
            if (isNullable) isNull = this.ReadNull();
            if (checkType) {
            // The casts to object make these reference comparisons rather than string value
            // comparisons, so a match needs the exact string instances held in the id fields. An
            // absent xsi:type passes, a matching one passes, and any other name or namespace
            // throws.
            if (((object)(xsiType) == null) || ((object)xsiType.Name == (object)this.id244_BuildVersion) && ((object)xsiType.Namespace == (object)this.id2_Item)) {
            }
            else
                throw this.CreateUnknownTypeException(xsiType);
            }
            // The type check comes before this return, so a nil element with a foreign xsi:type
            // still throws instead of yielding null.
            if (isNull) return null;
            Galrotro.Data.BuildVersion o = new Galrotro.Data.BuildVersion();
            // One flag per child element; a flag is set after the first read, so a later duplicate
            // no longer matches and goes to UnknownNode.
            bool[] paramsRead = new bool[2];
            // BuildVersion takes no attributes of its own, so every attribute other than a
            // namespace declaration is reported as unknown.
            while (this.Reader.MoveToNextAttribute()) {
                if (!this.IsXmlnsAttribute(this.Reader.Name)) {
                    this.UnknownNode((object)o);
                }
            }
            // The attribute loop leaves the cursor on an attribute; moving back to the element is
            // needed before IsEmptyElement gives a meaningful answer.
            this.Reader.MoveToElement();
            // A self-closing element has no content and no end tag, so it is skipped whole and the
            // object is returned with default member values; calling ReadEndElement here would
            // fail.
            if (this.Reader.IsEmptyElement) {
                this.Reader.Skip();
                return o;
            }
            // Steps past the start tag so the loop below sees the children.
            this.Reader.ReadStartElement();
            this.Reader.MoveToContent();
            // These counters are handed to CheckReaderCount on each pass so the base reader can
            // detect a loop that stops moving the cursor forward.
            int whileIterations0 = 0;
            int readerCount0 = this.ReaderCount;
            // Stops at this element's end tag, or at end of input (None) so a truncated document
            // cannot spin here.
            while (this.Reader.NodeType != System.Xml.XmlNodeType.EndElement && this.Reader.NodeType != System.Xml.XmlNodeType.None) {
                if (this.Reader.NodeType == System.Xml.XmlNodeType.Element) {
                    // Matches only if CreationDate has not yet been read and both local name and
                    // namespace are the expected instances.
                    if (!paramsRead[0] && ((object)this.Reader.LocalName == (object)this.id245_CreationDate) && ((object)this.Reader.NamespaceURI == (object)this.id2_Item)) {
                        // The element's text is read as a whole and converted by the base class's
                        // date parser; text it cannot parse makes the conversion throw.
                        o.@CreationDate = System.Xml.Serialization.XmlSerializationReader.ToDateTime(this.Reader.ReadElementString());
                        paramsRead[0] = true;
                    }
                    else if (!paramsRead[1] && ((object)this.Reader.LocalName == (object)this.id246_VersionInfo) && ((object)this.Reader.NamespaceURI == (object)this.id2_Item)) {
                        o.@VersionInfo = this.Reader.ReadElementString();
                        paramsRead[1] = true;
                    }
                    else {
                        // The string lists the names that would have been accepted, so an
                        // unknown-element report can show them.
                        UnknownNode((object)o, ":CreationDate, :VersionInfo");
                    }
                }
                else {
                    // Nodes that are not elements, such as loose text between children, are also
                    // handed to UnknownNode so the loop always makes progress.
                    UnknownNode((object)o, ":CreationDate, :VersionInfo");
                }
                // Skips whitespace, comments and processing instructions so the next pass starts
                // on real content.
                this.Reader.MoveToContent();
                // Must run once per pass; it compares the reader's node count with the saved one
                // to catch a pass that consumed nothing.
                this.CheckReaderCount(ref whileIterations0, ref readerCount0);
            }
            // Consumes this element's end tag, leaving the cursor where the caller's loop expects
            // it.
            ReadEndElement();
            return o;
        }
        
        /// <summary>
        /// Builds a WlanDevices holder from an optional Default attribute and any number of
        /// WlanDevice children, each read by Read23_WlanDevice and appended in document order.
        /// </summary>
        private Galrotro.Data.WlanDevices Read24_WlanDevices(bool isNullable, bool checkType) {
            System.Xml.XmlQualifiedName xsiType = checkType ? this.GetXsiType() : null;
            bool isNull = false;
            if (isNullable) isNull = this.ReadNull();
            if (checkType) {
            if (((object)(xsiType) == null) || ((object)xsiType.Name == (object)this.id247_WlanDevices) && ((object)xsiType.Namespace == (object)this.id2_Item)) {
            }
            else
                throw this.CreateUnknownTypeException(xsiType);
            }
            if (isNull) return null;
            Galrotro.Data.WlanDevices o = new Galrotro.Data.WlanDevices();
            // The list is created before any reading, so the result has a non-null, possibly
            // empty, Devices list even when the element is self-closing.
            if ((object)(o.@Devices) == null) o.@Devices = new System.Collections.Generic.List<Galrotro.Data.WlanDevice>();
            System.Collections.Generic.List<Galrotro.Data.WlanDevice> items = (System.Collections.Generic.List<Galrotro.Data.WlanDevice>)o.@Devices;
            bool[] paramsRead = new bool[2];
            while (this.Reader.MoveToNextAttribute()) {
                // The Default attribute fills DefaultId; a second Default attribute no longer
                // matches because its flag is set and is reported as unknown.
                if (!paramsRead[0] && ((object)this.Reader.LocalName == (object)this.id70_Default) && ((object)this.Reader.NamespaceURI == (object)this.id2_Item)) {
                    // XmlConvert.ToGuid parses the attribute text as a GUID in the usual
                    // hyphenated form and throws a FormatException for any other text, which ends
                    // the whole read.
                    o.@DefaultId = System.Xml.XmlConvert.ToGuid(this.Reader.Value);
                    paramsRead[0] = true;
                }
                else if (!this.IsXmlnsAttribute(this.Reader.Name)) {
                    UnknownNode((object)o, ":Default");
                }
            }
            this.Reader.MoveToElement();
            if (this.Reader.IsEmptyElement) {
                this.Reader.Skip();
                return o;
            }
            this.Reader.ReadStartElement();
            this.Reader.MoveToContent();
            int whileIterations1 = 0;
            int readerCount1 = this.ReaderCount;
            while (this.Reader.NodeType != System.Xml.XmlNodeType.EndElement && this.Reader.NodeType != System.Xml.XmlNodeType.None) {
                if (this.Reader.NodeType == System.Xml.XmlNodeType.Element) {
                    // WlanDevice children are not flagged as read because they repeat; each
                    // occurrence adds one more item to the list.
                    if (((object)this.Reader.LocalName == (object)this.id248_WlanDevice) && ((object)this.Reader.NamespaceURI == (object)this.id2_Item)) {
                        if ((object)items == null) this.Reader.Skip();
                        else items.Add(this.Read23_WlanDevice(false, true));
                    }
                    else {
                        // Any child other than WlanDevice is reported with WlanDevice as the
                        // expected name and skipped, so it adds nothing to the list.
                        UnknownNode((object)o, ":WlanDevice");
                    }
                }
                else {
                    UnknownNode((object)o, ":WlanDevice");
                }
                this.Reader.MoveToContent();
                this.CheckReaderCount(ref whileIterations1, ref readerCount1);
            }
            ReadEndElement();
            return o;
        }
        
        /// <summary>
        /// Builds one WlanDevice from its Id and Name attributes and a list of WlanProfile
        /// children, each read by Read22_WlanProfile. It is called by Read24_WlanDevices with
        /// checkType true, so a wrong xsi:type on a device throws.
        /// </summary>
        private Galrotro.Data.WlanDevice Read23_WlanDevice(bool isNullable, bool checkType) {
            System.Xml.XmlQualifiedName xsiType = checkType ? this.GetXsiType() : null;
            bool isNull = false;
            if (isNullable) isNull = this.ReadNull();
            if (checkType) {
            if (((object)(xsiType) == null) || ((object)xsiType.Name == (object)this.id248_WlanDevice) && ((object)xsiType.Namespace == (object)this.id2_Item)) {
            }
            else
                throw this.CreateUnknownTypeException(xsiType);
            }
            if (isNull) return null;
            Galrotro.Data.WlanDevice o = new Galrotro.Data.WlanDevice();
            // As in the parent, the profile list exists before parsing begins, so a device with no
            // children still has an empty ProfileList.
            if ((object)(o.@ProfileList) == null) o.@ProfileList = new System.Collections.Generic.List<Galrotro.Data.WlanProfile>();
            System.Collections.Generic.List<Galrotro.Data.WlanProfile> items = (System.Collections.Generic.List<Galrotro.Data.WlanProfile>)o.@ProfileList;
            bool[] paramsRead = new bool[3];
            while (this.Reader.MoveToNextAttribute()) {
                // Id is parsed with XmlConvert.ToGuid, so malformed text throws rather than
                // leaving a default GUID.
                if (!paramsRead[1] && ((object)this.Reader.LocalName == (object)this.id50_Id) && ((object)this.Reader.NamespaceURI == (object)this.id2_Item)) {
                    o.@Id = System.Xml.XmlConvert.ToGuid(this.Reader.Value);
                    paramsRead[1] = true;
                }
                else if (!paramsRead[2] && ((object)this.Reader.LocalName == (object)this.id37_Name) && ((object)this.Reader.NamespaceURI == (object)this.id2_Item)) {
                    // Name is kept exactly as written in the attribute, with no trimming or
                    // checking.
                    o.@Name = this.Reader.Value;
                    paramsRead[2] = true;
                }
                else if (!this.IsXmlnsAttribute(this.Reader.Name)) {
                    UnknownNode((object)o, ":Id, :Name");
                }
            }
            this.Reader.MoveToElement();
            if (this.Reader.IsEmptyElement) {
                this.Reader.Skip();
                return o;
            }
            this.Reader.ReadStartElement();
            this.Reader.MoveToContent();
            int whileIterations1 = 0;
            int readerCount1 = this.ReaderCount;
            while (this.Reader.NodeType != System.Xml.XmlNodeType.EndElement && this.Reader.NodeType != System.Xml.XmlNodeType.None) {
                if (this.Reader.NodeType == System.Xml.XmlNodeType.Element) {
                    // Each WlanProfile child adds one profile in document order; there is no limit
                    // on how many.
                    if (((object)this.Reader.LocalName == (object)this.id249_WlanProfile) && ((object)this.Reader.NamespaceURI == (object)this.id2_Item)) {
                        if ((object)items == null) this.Reader.Skip();
                        else items.Add(this.Read22_WlanProfile(false, true));
                    }
                    else {
                        // Elements with any other name, or in another namespace, are reported and
                        // skipped without touching the list.
                        UnknownNode((object)o, ":WlanProfile");
                    }
                }
                else {
                    UnknownNode((object)o, ":WlanProfile");
                }
                this.Reader.MoveToContent();
                this.CheckReaderCount(ref whileIterations1, ref readerCount1);
            }
            ReadEndElement();
            return o;
        }

        /// <summary>
        /// Builds a WlanProfile from four attributes and an optional WISPr child. It is reached
        /// directly from Read23_WlanDevice, and from Read15_Profile when xsi:type names
        /// WlanProfile, in which case checkType arrives as false.
        /// </summary>
        private Galrotro.Data.WlanProfile Read22_WlanProfile(bool isNullable, bool checkType) {
            System.Xml.XmlQualifiedName xsiType = checkType ? this.GetXsiType() : null;
            bool isNull = false;
            if (isNullable) isNull = this.ReadNull();
            if (checkType) {
            if (((object)(xsiType) == null) || ((object)xsiType.Name == (object)this.id249_WlanProfile) && ((object)xsiType.Namespace == (object)this.id2_Item)) {
            }
            else
                throw this.CreateUnknownTypeException(xsiType);
            }
            if (isNull) return null;
            Galrotro.Data.WlanProfile o = new Galrotro.Data.WlanProfile();
            // Five flags: four for the attributes and one for the single WISPr child, so
            // duplicates of any of them are reported as unknown.
            bool[] paramsRead = new bool[5];
            while (this.Reader.MoveToNextAttribute()) {
                // Name and AutoVPN are written through the Profile-typed view of the object, the
                // same members Read15_Profile fills for a plain Profile.
                if (!paramsRead[0] && ((object)this.Reader.LocalName == (object)this.id37_Name) && ((object)this.Reader.NamespaceURI == (object)this.id2_Item)) {
                    ((Galrotro.Data.Profile)o).@Name = this.Reader.Value;
                    paramsRead[0] = true;
                }
                else if (!paramsRead[1] && ((object)this.Reader.LocalName == (object)this.id250_AutoVPN) && ((object)this.Reader.NamespaceURI == (object)this.id2_Item)) {
                    ((Galrotro.Data.Profile)o).@AutoVPN = System.Xml.XmlConvert.ToBoolean(this.Reader.Value);
                    // AutoVPN goes through XmlConvert.ToBoolean, which takes true, false, 1 or 0,
                    // so AutoVPN="1" sets it to true and AutoVPN="yes" throws.
                    paramsRead[1] = true;
                }
                else if (!paramsRead[2] && ((object)this.Reader.LocalName == (object)this.id251_Preferred) && ((object)this.Reader.NamespaceURI == (object)this.id2_Item)) {
                    // Preferred is converted by Read17_NoYesLocked, so only the exact words No,
                    // Yes or Locked are accepted.
                    o.@Preferred = Read17_NoYesLocked(this.Reader.Value);
                    paramsRead[2] = true;
                }
                else if (!paramsRead[3] && ((object)this.Reader.LocalName == (object)this.id252_Authentication) && ((object)this.Reader.NamespaceURI == (object)this.id2_Item)) {
                    // Authentication is converted by Read18_WlanAuthentication, which takes only
                    // None or WISPr.
                    o.@Authentication = Read18_WlanAuthentication(this.Reader.Value);
                    paramsRead[3] = true;
                }
                else if (!this.IsXmlnsAttribute(this.Reader.Name)) {
                    UnknownNode((object)o, ":Name, :AutoVPN, :Preferred, :Authentication");
                }
            }
            this.Reader.MoveToElement();
            if (this.Reader.IsEmptyElement) {
                this.Reader.Skip();
                return o;
            }
            this.Reader.ReadStartElement();
            this.Reader.MoveToContent();
            int whileIterations0 = 0;
            int readerCount0 = this.ReaderCount;
            while (this.Reader.NodeType != System.Xml.XmlNodeType.EndElement && this.Reader.NodeType != System.Xml.XmlNodeType.None) {
                if (this.Reader.NodeType == System.Xml.XmlNodeType.Element) {
                    // At most one WISPr child is read; a second one finds the flag set and is
                    // reported as unknown, so the first one stays.
                    if (!paramsRead[4] && ((object)this.Reader.LocalName == (object)this.id253_WISPr) && ((object)this.Reader.NamespaceURI == (object)this.id2_Item)) {
                        o.@WISPr = this.Read21_WISPrData(false, true);
                        paramsRead[4] = true;
                    }
                    else {
                        // Children other than WISPr are reported and skipped, so a WlanProfile
                        // keeps only its attributes and the WISPr data.
                        UnknownNode((object)o, ":WISPr");
                    }
                }
                else {
                    UnknownNode((object)o, ":WISPr");
                }
                this.Reader.MoveToContent();
                this.CheckReaderCount(ref whileIterations0, ref readerCount0);
            }
            ReadEndElement();
            return o;
        }
        
        /// <summary>
        /// Builds WISPrData from Authentication and Login attributes and an optional
        /// ServerCertificate child, which Read20_ServerCertificateData reads.
        /// </summary>
        private Galrotro.Data.WISPrData Read21_WISPrData(bool isNullable, bool checkType) {
            System.Xml.XmlQualifiedName xsiType = checkType ? this.GetXsiType() : null;
            bool isNull = false;
            if (isNullable) isNull = this.ReadNull();
            if (checkType) {
            if (((object)(xsiType) == null) || ((object)xsiType.Name == (object)this.id254_WISPrData) && ((object)xsiType.Namespace == (object)this.id2_Item)) {
            }
            else
                throw this.CreateUnknownTypeException(xsiType);
            }
            if (isNull) return null;
            Galrotro.Data.WISPrData o = new Galrotro.Data.WISPrData();
            bool[] paramsRead = new bool[3];
            while (this.Reader.MoveToNextAttribute()) {
                // Authentication is set through the WlanAuth-typed view of the object and goes
                // through the same enum parser as WlanProfile's Authentication.
                if (!paramsRead[0] && ((object)this.Reader.LocalName == (object)this.id252_Authentication) && ((object)this.Reader.NamespaceURI == (object)this.id2_Item)) {
                    ((Galrotro.Data.WlanAuth)o).@Authentication = Read18_WlanAuthentication(this.Reader.Value);
                    paramsRead[0] = true;
                }
                else if (!paramsRead[1] && ((object)this.Reader.LocalName == (object)this.id255_Login) && ((object)this.Reader.NamespaceURI == (object)this.id2_Item)) {
                    // Login is stored as the raw attribute text.
                    o.@Login = this.Reader.Value;
                    paramsRead[1] = true;
                }
                else if (!this.IsXmlnsAttribute(this.Reader.Name)) {
                    UnknownNode((object)o, ":Authentication, :Login");
                }
            }
            this.Reader.MoveToElement();
            if (this.Reader.IsEmptyElement) {
                this.Reader.Skip();
                return o;
            }
            this.Reader.ReadStartElement();
            this.Reader.MoveToContent();
            int whileIterations0 = 0;
            int readerCount0 = this.ReaderCount;
            while (this.Reader.NodeType != System.Xml.XmlNodeType.EndElement && this.Reader.NodeType != System.Xml.XmlNodeType.None) {
                if (this.Reader.NodeType == System.Xml.XmlNodeType.Element) {
                    // Only the first ServerCertificate child is read; a repeat is reported as
                    // unknown and skipped.
                    if (!paramsRead[2] && ((object)this.Reader.LocalName == (object)this.id256_ServerCertificate) && ((object)this.Reader.NamespaceURI == (object)this.id2_Item)) {
                        o.@ServerCertificate = this.Read20_ServerCertificateData(false, true);
                        paramsRead[2] = true;
                    }
                    else {
                        UnknownNode((object)o, ":ServerCertificate");
                    }
                }
                else {
                    UnknownNode((object)o, ":ServerCertificate");
                }
                this.Reader.MoveToContent();
                this.CheckReaderCount(ref whileIterations0, ref readerCount0);
            }
            ReadEndElement();
            return o;
        }
        
        /// <summary>
        /// Builds ServerCertificateData from Fingerprint and PublicKey attributes only; the element
        /// has no expected children.
        /// </summary>
        private Galrotro.Data.ServerCertificateData Read20_ServerCertificateData(bool isNullable, bool checkType) {
            System.Xml.XmlQualifiedName xsiType = checkType ? this.GetXsiType() : null;
            bool isNull = false;
            if (isNullable) isNull = this.ReadNull();
            if (checkType) {
            if (((object)(xsiType) == null) || ((object)xsiType.Name == (object)this.id257_ServerCertificateData) && ((object)xsiType.Namespace == (object)this.id2_Item)) {
            }
            else
                throw this.CreateUnknownTypeException(xsiType);
            }
            if (isNull) return null;
            Galrotro.Data.ServerCertificateData o = new Galrotro.Data.ServerCertificateData();
            bool[] paramsRead = new bool[2];
            while (this.Reader.MoveToNextAttribute()) {
                // Both values are stored as the attribute text unchanged; no format, length or
                // encoding is checked here.
                if (!paramsRead[0] && ((object)this.Reader.LocalName == (object)this.id258_Fingerprint) && ((object)this.Reader.NamespaceURI == (object)this.id2_Item)) {
                    o.@Fingerprint = this.Reader.Value;
                    paramsRead[0] = true;
                }
                else if (!paramsRead[1] && ((object)this.Reader.LocalName == (object)this.id259_PublicKey) && ((object)this.Reader.NamespaceURI == (object)this.id2_Item)) {
                    o.@PublicKey = this.Reader.Value;
                    paramsRead[1] = true;
                }
                else if (!this.IsXmlnsAttribute(this.Reader.Name)) {
                    UnknownNode((object)o, ":Fingerprint, :PublicKey");
                }
            }
            this.Reader.MoveToElement();
            if (this.Reader.IsEmptyElement) {
                this.Reader.Skip();
                return o;
            }
            this.Reader.ReadStartElement();
            this.Reader.MoveToContent();
            int whileIterations0 = 0;
            int readerCount0 = this.ReaderCount;
            while (this.Reader.NodeType != System.Xml.XmlNodeType.EndElement && this.Reader.NodeType != System.Xml.XmlNodeType.None) {
                if (this.Reader.NodeType == System.Xml.XmlNodeType.Element) {
                    // The empty list of expected names means every child, element or not, is
                    // unknown here and is consumed by UnknownNode.
                    UnknownNode((object)o, "");
                }
                else {
                    UnknownNode((object)o, "");
                }
                this.Reader.MoveToContent();
                this.CheckReaderCount(ref whileIterations0, ref readerCount0);
            }
            ReadEndElement();
            return o;
        }
        
        /// <summary>
        /// Turns an attribute's text into a WlanAuthentication value.
        /// </summary>
        private Galrotro.Data.WlanAuthentication Read18_WlanAuthentication(string s) {
            // A C# string switch matches exactly and by case, so "None" maps to None while "none"
            // or " None" falls to the default branch.
            switch (s) {
                case @"None": return Galrotro.Data.WlanAuthentication.@None;
                case @"WISPr": return Galrotro.Data.WlanAuthentication.@WISPr;
                // Text with no matching constant throws instead of falling back to a default, so
                // one bad value stops the whole read.
                default: throw CreateUnknownConstantException(s, typeof(Galrotro.Data.WlanAuthentication));
            }
        }
        
        /// <summary>
        /// Maps the exact words No, Yes and Locked to NoYesLocked; like Read18, it is
        /// case-sensitive and throws for anything else, such as "yes" or an empty string.
        /// </summary>
        private Galrotro.Data.NoYesLocked Read17_NoYesLocked(string s) {
            switch (s) {
                case @"No": return Galrotro.Data.NoYesLocked.@No;
                case @"Yes": return Galrotro.Data.NoYesLocked.@Yes;
                case @"Locked": return Galrotro.Data.NoYesLocked.@Locked;
                default: throw CreateUnknownConstantException(s, typeof(Galrotro.Data.NoYesLocked));
            }
        }
        
        /// <summary>
        /// Builds LanProfiles from a DefaultAutoVPN attribute and any number of LanProfile
        /// children. Each child is read through Read15_Profile, so the list can hold both plain
        /// Profile items and WlanProfile items.
        /// </summary>
        private Galrotro.Data.LanProfiles Read16_LanProfiles(bool isNullable, bool checkType) {
            System.Xml.XmlQualifiedName xsiType = checkType ? this.GetXsiType() : null;
            bool isNull = false;
            if (isNullable) isNull = this.ReadNull();
            if (checkType) {
            if (((object)(xsiType) == null) || ((object)xsiType.Name == (object)this.id260_LanProfiles) && ((object)xsiType.Namespace == (object)this.id2_Item)) {
            }
            else
                throw this.CreateUnknownTypeException(xsiType);
            }
            if (isNull) return null;
            Galrotro.Data.LanProfiles o = new Galrotro.Data.LanProfiles();
            // The list is created up front, so a self-closing LanProfiles still returns an empty
            // ProfileList rather than null.
            if ((object)(o.@ProfileList) == null) o.@ProfileList = new System.Collections.Generic.List<Galrotro.Data.Profile>();
            System.Collections.Generic.List<Galrotro.Data.Profile> items = (System.Collections.Generic.List<Galrotro.Data.Profile>)o.@ProfileList;
            bool[] paramsRead = new bool[2];
            while (this.Reader.MoveToNextAttribute()) {
                if (!paramsRead[0] && ((object)this.Reader.LocalName == (object)this.id261_DefaultAutoVPN) && ((object)this.Reader.NamespaceURI == (object)this.id2_Item)) {
                    // Parsed by XmlConvert.ToBoolean: DefaultAutoVPN="0" yields false, and text
                    // other than true, false, 1 or 0 throws.
                    o.@DefaultAutoVPN = System.Xml.XmlConvert.ToBoolean(this.Reader.Value);
                    paramsRead[0] = true;
                }
                else if (!this.IsXmlnsAttribute(this.Reader.Name)) {
                    UnknownNode((object)o, ":DefaultAutoVPN");
                }
            }
            this.Reader.MoveToElement();
            if (this.Reader.IsEmptyElement) {
                this.Reader.Skip();
                return o;
            }
            this.Reader.ReadStartElement();
            this.Reader.MoveToContent();
            int whileIterations1 = 0;
            int readerCount1 = this.ReaderCount;
            while (this.Reader.NodeType != System.Xml.XmlNodeType.EndElement && this.Reader.NodeType != System.Xml.XmlNodeType.None) {
                if (this.Reader.NodeType == System.Xml.XmlNodeType.Element) {
                    // Read15_Profile is called with checkType true, so each LanProfile child's
                    // xsi:type picks which type is built for that item.
                    if (((object)this.Reader.LocalName == (object)this.id262_LanProfile) && ((object)this.Reader.NamespaceURI == (object)this.id2_Item)) {
                        if ((object)items == null) this.Reader.Skip();
                        else items.Add(this.Read15_Profile(false, true));
                    }
                    else {
                        // Any other child name is reported as unknown with LanProfile as the
                        // expected name.
                        UnknownNode((object)o, ":LanProfile");
                    }
                }
                else {
                    UnknownNode((object)o, ":LanProfile");
                }
                this.Reader.MoveToContent();
                this.CheckReaderCount(ref whileIterations1, ref readerCount1);
            }
            ReadEndElement();
            return o;
        }

        /// <summary>
        /// Reads a Profile, choosing the concrete type from xsi:type when checkType is true. No
        /// xsi:type or xsi:type of Profile builds a plain Profile from Name and AutoVPN. An
        /// xsi:type of WlanProfile hands the whole element to Read22_WlanProfile. Any other
        /// xsi:type throws.
        /// </summary>
        private Galrotro.Data.Profile Read15_Profile(bool isNullable, bool checkType) {
            System.Xml.XmlQualifiedName xsiType = checkType ? this.GetXsiType() : null;
            bool isNull = false;
            if (isNullable) isNull = this.ReadNull();
            if (checkType) {
            // With no xsi:type the base Profile is assumed and reading continues below.
            if ((object)(xsiType) == null) {
            }
            else if ((((object)xsiType.Name == (object)this.id249_WlanProfile) && ((object)xsiType.Namespace == (object)this.id2_Item))) {
                // Passing checkType false stops Read22_WlanProfile from checking xsi:type again;
                // that method then reads the attributes and children itself.
                return Read22_WlanProfile(isNullable, false);
            }
            else if (((object)xsiType.Name != (object)this.id263_Profile) || ((object)xsiType.Namespace != (object)this.id2_Item))
                throw this.CreateUnknownTypeException(xsiType);
            }
            // Reached only for a plain Profile, so the nil result belongs to the base type.
            if (isNull) return null;
            Galrotro.Data.Profile o = new Galrotro.Data.Profile();
            // Two flags, one each for Name and AutoVPN, so a repeated attribute is reported
            // instead of replacing the first value.
            bool[] paramsRead = new bool[2];
            while (this.Reader.MoveToNextAttribute()) {
                if (!paramsRead[0] && ((object)this.Reader.LocalName == (object)this.id37_Name) && ((object)this.Reader.NamespaceURI == (object)this.id2_Item)) {
                    o.@Name = this.Reader.Value;
                    paramsRead[0] = true;
                }
                else if (!paramsRead[1] && ((object)this.Reader.LocalName == (object)this.id250_AutoVPN) && ((object)this.Reader.NamespaceURI == (object)this.id2_Item)) {
                    // AutoVPN uses the same boolean rules as elsewhere, accepting true, false, 1
                    // or 0.
                    o.@AutoVPN = System.Xml.XmlConvert.ToBoolean(this.Reader.Value);
                    paramsRead[1] = true;
                }
                else if (!this.IsXmlnsAttribute(this.Reader.Name)) {
                    UnknownNode((object)o, ":Name, :AutoVPN");
                }
            }
            this.Reader.MoveToElement();
            if (this.Reader.IsEmptyElement) {
                this.Reader.Skip();
                return o;
            }
            this.Reader.ReadStartElement();
            this.Reader.MoveToContent();
            int whileIterations0 = 0;
            int readerCount0 = this.ReaderCount;
            while (this.Reader.NodeType != System.Xml.XmlNodeType.EndElement && this.Reader.NodeType != System.Xml.XmlNodeType.None) {
                if (this.Reader.NodeType == System.Xml.XmlNodeType.Element) {
                    // A plain Profile expects no children, so every child node is reported with no
                    // expected names and skipped.
                    UnknownNode((object)o, "");
                }
                else {
                    UnknownNode((object)o, "");
                }
                this.Reader.MoveToContent();
                this.CheckReaderCount(ref whileIterations0, ref readerCount0);
            }
            ReadEndElement();
            return o;
        }
        
        /// <summary>
        /// Builds SimCards from Modified, IMSI and Changed attributes and any number of Sim
        /// children, each read by Read13_SimCard and added in document order.
        /// </summary>
        private Galrotro.Data.SimCards Read14_SimCards(bool isNullable, bool checkType) {
            System.Xml.XmlQualifiedName xsiType = checkType ? this.GetXsiType() : null;
            bool isNull = false;
            if (isNullable) isNull = this.ReadNull();
            if (checkType) {
            if (((object)(xsiType) == null) || ((object)xsiType.Name == (object)this.id264_SimCards) && ((object)xsiType.Namespace == (object)this.id2_Item)) {
            }
            else
                throw this.CreateUnknownTypeException(xsiType);
            }
            if (isNull) return null;
            Galrotro.Data.SimCards o = new Galrotro.Data.SimCards();
            // SimList exists before reading, so callers get an empty list rather than null when no
            // Sim children are present.
            if ((object)(o.@SimList) == null) o.@SimList = new System.Collections.Generic.List<Galrotro.Data.SimCard>();
            System.Collections.Generic.List<Galrotro.Data.SimCard> items = (System.Collections.Generic.List<Galrotro.Data.SimCard>)o.@SimList;
            bool[] paramsRead = new bool[4];
            while (this.Reader.MoveToNextAttribute()) {
                if (!paramsRead[0] && ((object)this.Reader.LocalName == (object)this.id265_Modified) && ((object)this.Reader.NamespaceURI == (object)this.id2_Item)) {
                    // Modified and Changed are both parsed by XmlConvert.ToBoolean, so
                    // Modified="true" and Modified="1" give the same result and other text throws.
                    o.@Modified = System.Xml.XmlConvert.ToBoolean(this.Reader.Value);
                    paramsRead[0] = true;
                }
                else if (!paramsRead[1] && ((object)this.Reader.LocalName == (object)this.id99_IMSI) && ((object)this.Reader.NamespaceURI == (object)this.id2_Item)) {
                    // This IMSI attribute is stored as raw text, separate from each SimCard's own
                    // IMSI.
                    o.@IMSI = this.Reader.Value;
                    paramsRead[1] = true;
                }
                else if (!paramsRead[2] && ((object)this.Reader.LocalName == (object)this.id266_Changed) && ((object)this.Reader.NamespaceURI == (object)this.id2_Item)) {
                    o.@Changed = System.Xml.XmlConvert.ToBoolean(this.Reader.Value);
                    paramsRead[2] = true;
                }
                else if (!this.IsXmlnsAttribute(this.Reader.Name)) {
                    UnknownNode((object)o, ":Modified, :IMSI, :Changed");
                }
            }
            this.Reader.MoveToElement();
            if (this.Reader.IsEmptyElement) {
                this.Reader.Skip();
                return o;
            }
            this.Reader.ReadStartElement();
            this.Reader.MoveToContent();
            int whileIterations1 = 0;
            int readerCount1 = this.ReaderCount;
            while (this.Reader.NodeType != System.Xml.XmlNodeType.EndElement && this.Reader.NodeType != System.Xml.XmlNodeType.None) {
                if (this.Reader.NodeType == System.Xml.XmlNodeType.Element) {
                    // Children named Sim, not SimCard, are collected; the element name differs
                    // from the type that Read13_SimCard builds.
                    if (((object)this.Reader.LocalName == (object)this.id267_Sim) && ((object)this.Reader.NamespaceURI == (object)this.id2_Item)) {
                        if ((object)items == null) this.Reader.Skip();
                        else items.Add(this.Read13_SimCard(false, true));
                    }
                    else {
                        // Other children are reported with Sim as the expected name and dropped.
                        UnknownNode((object)o, ":Sim");
                    }
                }
                else {
                    UnknownNode((object)o, ":Sim");
                }
                this.Reader.MoveToContent();
                this.CheckReaderCount(ref whileIterations1, ref readerCount1);
            }
            ReadEndElement();
            return o;
        }
        
        /// <summary>
        /// Builds one SimCard from seven attributes and accepts no children. Five attributes are
        /// kept as text, Subscribed is parsed as a boolean and SubscriptionTested as a date.
        /// </summary>
        private Galrotro.Data.SimCard Read13_SimCard(bool isNullable, bool checkType) {
            System.Xml.XmlQualifiedName xsiType = checkType ? this.GetXsiType() : null;
            bool isNull = false;
            if (isNullable) isNull = this.ReadNull();
            if (checkType) {
            if (((object)(xsiType) == null) || ((object)xsiType.Name == (object)this.id268_SimCard) && ((object)xsiType.Namespace == (object)this.id2_Item)) {
            }
            else
                throw this.CreateUnknownTypeException(xsiType);
            }
            if (isNull) return null;
            Galrotro.Data.SimCard o = new Galrotro.Data.SimCard();
            // One flag per attribute; a repeated attribute is reported and skipped, so the first
            // value stays.
            bool[] paramsRead = new bool[7];
            while (this.Reader.MoveToNextAttribute()) {
                if (!paramsRead[0] && ((object)this.Reader.LocalName == (object)this.id269_IccId) && ((object)this.Reader.NamespaceURI == (object)this.id2_Item)) {
                    // IccId, MarketSegment, HomeOpId, IMSI and OwnNumber are all stored as
                    // written, with no check of digits or length.
                    o.@IccId = this.Reader.Value;
                    paramsRead[0] = true;
                }
                else if (!paramsRead[1] && ((object)this.Reader.LocalName == (object)this.id270_MarketSegment) && ((object)this.Reader.NamespaceURI == (object)this.id2_Item)) {
                    o.@MarketSegment = this.Reader.Value;
                    paramsRead[1] = true;
                }
                else if (!paramsRead[2] && ((object)this.Reader.LocalName == (object)this.id271_HomeOpId) && ((object)this.Reader.NamespaceURI == (object)this.id2_Item)) {
                    o.@HomeOpId = this.Reader.Value;
                    paramsRead[2] = true;
                }
                else if (!paramsRead[3] && ((object)this.Reader.LocalName == (object)this.id99_IMSI) && ((object)this.Reader.NamespaceURI == (object)this.id2_Item)) {
                    o.@IMSI = this.Reader.Value;
                    paramsRead[3] = true;
                }
                else if (!paramsRead[4] && ((object)this.Reader.LocalName == (object)this.id272_OwnNumber) && ((object)this.Reader.NamespaceURI == (object)this.id2_Item)) {
                    o.@OwnNumber = this.Reader.Value;
                    paramsRead[4] = true;
                }
                else if (!paramsRead[5] && ((object)this.Reader.LocalName == (object)this.id110_Subscribed) && ((object)this.Reader.NamespaceURI == (object)this.id2_Item)) {
                    // Subscribed follows XmlConvert.ToBoolean's rules, so Subscribed="1" is true
                    // and Subscribed="Y" throws.
                    o.@Subscribed = System.Xml.XmlConvert.ToBoolean(this.Reader.Value);
                    paramsRead[5] = true;
                }
                else if (!paramsRead[6] && ((object)this.Reader.LocalName == (object)this.id273_SubscriptionTested) && ((object)this.Reader.NamespaceURI == (object)this.id2_Item)) {
                    // The attribute text is parsed by the base class's date parser; text it cannot
                    // parse throws and stops the read.
                    o.@SubscriptionTested = System.Xml.Serialization.XmlSerializationReader.ToDateTime(this.Reader.Value);
                    paramsRead[6] = true;
                }
                else if (!this.IsXmlnsAttribute(this.Reader.Name)) {
                    UnknownNode((object)o, ":IccId, :MarketSegment, :HomeOpId, :IMSI, :OwnNumber, :Subscribed, :SubscriptionTested");
                }
            }
            this.Reader.MoveToElement();
            if (this.Reader.IsEmptyElement) {
                this.Reader.Skip();
                return o;
            }
            this.Reader.ReadStartElement();
            this.Reader.MoveToContent();
            int whileIterations0 = 0;
            int readerCount0 = this.ReaderCount;
            while (this.Reader.NodeType != System.Xml.XmlNodeType.EndElement && this.Reader.NodeType != System.Xml.XmlNodeType.None) {
                if (this.Reader.NodeType == System.Xml.XmlNodeType.Element) {
                    // SimCard expects no children, so any child node is reported with no expected
                    // names and consumed.
                    UnknownNode((object)o, "");
                }
                else {
                    UnknownNode((object)o, "");
                }
                this.Reader.MoveToContent();
                this.CheckReaderCount(ref whileIterations0, ref readerCount0);
            }
            ReadEndElement();
            return o;
        }
        
        /// <summary>
        /// Builds WanDevices from a Modified attribute and any number of Wan children, each passed
        /// to Read11_WanDevice with checkType true and appended in document order.
        /// </summary>
        private Galrotro.Data.WanDevices Read12_WanDevices(bool isNullable, bool checkType) {
            System.Xml.XmlQualifiedName xsiType = checkType ? this.GetXsiType() : null;
            bool isNull = false;
            if (isNullable) isNull = this.ReadNull();
            if (checkType) {
            if (((object)(xsiType) == null) || ((object)xsiType.Name == (object)this.id274_WanDevices) && ((object)xsiType.Namespace == (object)this.id2_Item)) {
            }
            else
                throw this.CreateUnknownTypeException(xsiType);
            }
            if (isNull) return null;
            Galrotro.Data.WanDevices o = new Galrotro.Data.WanDevices();
            // The device list is created before parsing, so a self-closing WanDevices yields an
            // empty WanDeviceList.
            if ((object)(o.@WanDeviceList) == null) o.@WanDeviceList = new System.Collections.Generic.List<Galrotro.Data.WanDevice>();
            System.Collections.Generic.List<Galrotro.Data.WanDevice> items = (System.Collections.Generic.List<Galrotro.Data.WanDevice>)o.@WanDeviceList;
            bool[] paramsRead = new bool[2];
            while (this.Reader.MoveToNextAttribute()) {
                // Modified is read once; a second Modified attribute finds its flag set and is
                // reported as unknown.
                if (!paramsRead[0] && ((object)this.Reader.LocalName == (object)this.id265_Modified) && ((object)this.Reader.NamespaceURI == (object)this.id2_Item)) {
                    o.@Modified = System.Xml.XmlConvert.ToBoolean(this.Reader.Value);
                    paramsRead[0] = true;
                }
                else if (!this.IsXmlnsAttribute(this.Reader.Name)) {
                    UnknownNode((object)o, ":Modified");
                }
            }
            this.Reader.MoveToElement();
            if (this.Reader.IsEmptyElement) {
                this.Reader.Skip();
                return o;
            }
            this.Reader.ReadStartElement();
            this.Reader.MoveToContent();
            int whileIterations1 = 0;
            int readerCount1 = this.ReaderCount;
            while (this.Reader.NodeType != System.Xml.XmlNodeType.EndElement && this.Reader.NodeType != System.Xml.XmlNodeType.None) {
                if (this.Reader.NodeType == System.Xml.XmlNodeType.Element) {
                    // Only children named Wan in the expected namespace are collected; the name
                    // must match the id field's string instance, as with every comparison here.
                    if (((object)this.Reader.LocalName == (object)this.id59_Wan) && ((object)this.Reader.NamespaceURI == (object)this.id2_Item)) {
                        if ((object)items == null) this.Reader.Skip();
                        else items.Add(this.Read11_WanDevice(false, true));
                    }
                    else {
                        UnknownNode((object)o, ":Wan");
                    }
                }
                else {
                    UnknownNode((object)o, ":Wan");
                }
                this.Reader.MoveToContent();
                this.CheckReaderCount(ref whileIterations1, ref readerCount1);
            }
            ReadEndElement();
            return o;
        }
    }
}
