/*
 * Connects XmlSerializer to the reader and writer for Galrotro.Platform.MobileConnectProfile.
 * XmlSerializerContract answers type queries and hands out a new MobileConnectProfileSerializer.
 * Its base, XmlSerializer1, supplies a fresh reader or writer for each call, and the serializer
 * casts that back and forwards to Read63_MobileConnectProfile or Write63_MobileConnectProfile.
 * Queries for any other type get false or null.
 */
#pragma warning disable 1591

namespace Galrotro.Serializer.MobileConnectProfile {
    
    
    /// <summary>
    /// XmlSerializer calls CreateReader or CreateWriter once per Deserialize or Serialize call, so
    /// no reader or writer state carries over from one call to the next.
    /// </summary>
    public abstract class XmlSerializer1 : System.Xml.Serialization.XmlSerializer {
        
        protected override System.Xml.Serialization.XmlSerializationReader CreateReader() {
            return new XmlSerializationReaderMobileConnectProfile();
        }
        
        protected override System.Xml.Serialization.XmlSerializationWriter CreateWriter() {
            return new XmlSerializationWriterMobileConnectProfile();
        }
    }
    
    /// <summary>
    /// Serializer for the profile root MobileConnectProfile; hands the work to
    /// Write63_MobileConnectProfile and Read63_MobileConnectProfile.
    /// </summary>
    public sealed class MobileConnectProfileSerializer : XmlSerializer1 {
        
        /// <summary>
        /// IsStartElement first skips whitespace, comments and processing instructions, then checks
        /// the local name and the namespace together, so a root with the right name in another
        /// namespace is refused.
        /// </summary>
        public override System.Boolean CanDeserialize(System.Xml.XmlReader xmlReader) {
            return xmlReader.IsStartElement(@"MobileConnectProfile", @"");
        }
        
        /// <summary>
        /// The casts here and in Deserialize hold because XmlSerializer passes in the object made
        /// by CreateWriter or CreateReader.
        /// </summary>
        protected override void Serialize(object objectToSerialize, System.Xml.Serialization.XmlSerializationWriter writer) {
            ((XmlSerializationWriterMobileConnectProfile)(writer)).Write63_MobileConnectProfile(objectToSerialize);
        }
        
        protected override object Deserialize(System.Xml.Serialization.XmlSerializationReader reader) {
            return ((XmlSerializationReaderMobileConnectProfile)(reader)).Read63_MobileConnectProfile();
        }
    }
    
    public class XmlSerializerContract : global::System.Xml.Serialization.XmlSerializerImplementation {
        
        private System.Collections.Hashtable readMethods = null;
        
        private System.Collections.Hashtable writeMethods = null;
        
        private System.Collections.Hashtable typedSerializers = null;
        
        /// <summary>
        /// Reader and Writer return a new instance on every get, so callers never share one.
        /// </summary>
        public override System.Xml.Serialization.XmlSerializationReader Reader {
            get {
                return new XmlSerializationReaderMobileConnectProfile();
            }
        }
        
        public override System.Xml.Serialization.XmlSerializationWriter Writer {
            get {
                return new XmlSerializationWriterMobileConnectProfile();
            }
        }
        
        /// <summary>
        /// Built on first access and then kept. The field is set only if it is still null, so the
        /// first table stored is the one returned afterwards. All three tables use the same key
        /// string, so one key finds the read method, the write method and the serializer together.
        /// </summary>
        public override System.Collections.Hashtable ReadMethods {
            get {
                if ((this.readMethods == null)) {
                    System.Collections.Hashtable _tmp = new System.Collections.Hashtable();
                    _tmp[@"Galrotro.Platform.MobileConnectProfile::"] = @"Read63_MobileConnectProfile";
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
                    _tmp[@"Galrotro.Platform.MobileConnectProfile::"] = @"Write63_MobileConnectProfile";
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
                    _tmp.Add(@"Galrotro.Platform.MobileConnectProfile::", new MobileConnectProfileSerializer());
                    if ((typedSerializers == null)) {
                        typedSerializers = _tmp;
                    }
                }
                return this.typedSerializers;
            }
        }
        
        /// <summary>
        /// Only an exact type match counts, so a class derived from MobileConnectProfile gives
        /// false.
        /// </summary>
        public override System.Boolean CanSerialize(System.Type type) {
            if ((type == typeof(global::Galrotro.Platform.MobileConnectProfile))) {
                return true;
            }
            return false;
        }
        
        /// <summary>
        /// Each call returns a new serializer. Any other type, derived ones included, gives null
        /// instead of an exception.
        /// </summary>
        public override System.Xml.Serialization.XmlSerializer GetSerializer(System.Type type) {
            if ((type == typeof(global::Galrotro.Platform.MobileConnectProfile))) {
                return new MobileConnectProfileSerializer();
            }
            return null;
        }
    }
}
#pragma warning restore 1591
