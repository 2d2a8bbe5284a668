/*
 * Connects the standard XmlSerializer machinery to reader and writer classes for the Reporting
 * type. XmlSerializer1 creates a fresh reader or writer for each call, and ReportingSerializer
 * casts that object back and hands the work to Read26_Reporting or Write26_Reporting.
 * XmlSerializerContract exposes the same mapping as lookup tables keyed by
 * "Galrotro.ReportingManager.Reporting::". Each table is built on first access, and the contract
 * gives out a ReportingSerializer only for exactly the Reporting type.
 */
namespace Galrotro.ReportingManager.ReportingSerialization {
    #pragma warning disable 1591
    
    internal sealed class ReportingSerializer : XmlSerializer1 {
        
        /// <summary>
        /// IsStartElement first moves to content, so this can advance the reader past whitespace or
        /// comments. It is true only for an element named Reporting in the empty namespace.
        /// </summary>
        public override System.Boolean CanDeserialize(System.Xml.XmlReader xmlReader) {
            return xmlReader.IsStartElement("Reporting", "");
        }
        
        /// <summary>
        /// The cast depends on CreateWriter returning an XmlSerializationWriterReporting; any other
        /// writer type would throw InvalidCastException.
        /// </summary>
        protected override void Serialize(System.Object objectToSerialize, System.Xml.Serialization.XmlSerializationWriter writer) {
            ((XmlSerializationWriterReporting)writer).Write26_Reporting(objectToSerialize);
        }
        
        /// <summary>
        /// The cast depends on CreateReader returning an XmlSerializationReaderReporting.
        /// </summary>
        protected override System.Object Deserialize(System.Xml.Serialization.XmlSerializationReader reader) {
            return ((XmlSerializationReaderReporting)reader).Read26_Reporting();
        }
    }
    
    internal abstract class XmlSerializer1 : System.Xml.Serialization.XmlSerializer {
        
        /// <summary>
        /// A new reader for each call keeps parse state from carrying over between
        /// deserializations.
        /// </summary>
        protected override System.Xml.Serialization.XmlSerializationReader CreateReader() {
            return new XmlSerializationReaderReporting();
        }
        
        protected override System.Xml.Serialization.XmlSerializationWriter CreateWriter() {
            return new XmlSerializationWriterReporting();
        }
    }
    
    internal class XmlSerializerContract : global::System.Xml.Serialization.XmlSerializerImplementation {
        
        private System.Collections.Hashtable readMethods = null;
        
        private System.Collections.Hashtable writeMethods = null;
        
        private System.Collections.Hashtable typedSerializers = null;
        
        public override System.Xml.Serialization.XmlSerializationReader Reader {
            get {
                return new XmlSerializationReaderReporting();
            }
        }
        
        public override System.Xml.Serialization.XmlSerializationWriter Writer {
            get {
                return new XmlSerializationWriterReporting();
            }
        }
        
        public override System.Collections.Hashtable ReadMethods {
            get {
                // The table is filled in a local and stored only if the field is still null.
                // Racing first callers may each build one, but every copy holds the same single
                // entry.
                if ((this.readMethods == null)) {
                    System.Collections.Hashtable _tmp = new System.Collections.Hashtable();
                    // The key is the type's full name plus "::" and an empty namespace; the value
                    // names the reader method to call.
                    _tmp["Galrotro.ReportingManager.Reporting::"] = "Read26_Reporting";
                    if ((this.readMethods == null)) {
                        this.readMethods = _tmp;
                    }
                }
                return this.readMethods;
            }
        }
        
        public override System.Collections.Hashtable WriteMethods {
            get {
                if ((this.writeMethods == null)) {
                    System.Collections.Hashtable _tmp = new System.Collections.Hashtable();
                    _tmp["Galrotro.ReportingManager.Reporting::"] = "Write26_Reporting";
                    if ((this.writeMethods == null)) {
                        this.writeMethods = _tmp;
                    }
                }
                return this.writeMethods;
            }
        }
        
        public override System.Collections.Hashtable TypedSerializers {
            get {
                if ((this.typedSerializers == null)) {
                    System.Collections.Hashtable _tmp = new System.Collections.Hashtable();
                    // Add would throw on a duplicate key, but this table is new and gets one
                    // entry.
                    _tmp.Add("Galrotro.ReportingManager.Reporting::", new ReportingSerializer());
                    if ((this.typedSerializers == null)) {
                        this.typedSerializers = _tmp;
                    }
                }
                return this.typedSerializers;
            }
        }
        
        /// <summary>
        /// This compares exact types, so a subclass of Reporting returns false.
        /// </summary>
        public override System.Boolean CanSerialize(System.Type type) {
            if ((type == typeof(Reporting))) {
                return true;
            }
            return false;
        }
        
        /// <summary>
        /// A new serializer comes back on each call; any other type gets null.
        /// </summary>
        public override System.Xml.Serialization.XmlSerializer GetSerializer(System.Type type) {
            if ((type == typeof(Reporting))) {
                return new ReportingSerializer();
            }
            return null;
        }
    }
    
    #pragma warning restore 1591
}
