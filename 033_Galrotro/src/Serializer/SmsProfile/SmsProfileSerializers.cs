/*
 * Converts a Galrotro.SmsProfileManager.SmsProfile to XML and back through the standard
 * XmlSerializer machinery. An abstract base supplies the matching reader and writer. The sealed
 * serializer casts them and calls the single read or write routine. The contract class maps that
 * one type to those routines and to a serializer, so lookups by type resolve here.
 */
namespace Galrotro.Serializer.SmsProfile {
    using System.Xml.Serialization;

    /// <summary>
    /// Each CreateReader or CreateWriter call returns a new instance, so no reader or writer state
    /// carries over between calls.
    /// </summary>
    public abstract class XmlSerializer1 : XmlSerializer {
        protected override XmlSerializationReader CreateReader() {
            return new XmlSerializationReaderSmsProfile();
        }

        protected override XmlSerializationWriter CreateWriter() {
            return new XmlSerializationWriterSmsProfile();
        }
    }

    public sealed class SmsProfileSerializer : XmlSerializer1 {
        public override bool CanDeserialize(System.Xml.XmlReader xmlReader) {
            // Only an element named SmsProfile in the empty namespace matches; the same name in
            // any other namespace gives false.
            return xmlReader.IsStartElement(@"SmsProfile", @"");
        }

        /// <summary>
        /// The cast relies on the writer coming from CreateWriter above; any other writer type
        /// throws InvalidCastException.
        /// </summary>
        protected override void Serialize(object objectToSerialize, XmlSerializationWriter writer) {
            ((XmlSerializationWriterSmsProfile)(writer)).Write14_SmsProfile(objectToSerialize);
        }

        protected override object Deserialize(XmlSerializationReader reader) {
            return ((XmlSerializationReaderSmsProfile)(reader)).Read14_SmsProfile();
        }
    }

    public class XmlSerializerContract : global::System.Xml.Serialization.XmlSerializerImplementation {
        private System.Collections.Hashtable readMethods = null;

        private System.Collections.Hashtable writeMethods = null;

        private System.Collections.Hashtable typedSerializers = null;

        /// <summary>
        /// Like Writer below, this returns a new instance on every get.
        /// </summary>
        public override System.Xml.Serialization.XmlSerializationReader Reader {
            get {
                return new XmlSerializationReaderSmsProfile();
            }
        }

        public override System.Xml.Serialization.XmlSerializationWriter Writer {
            get {
                return new XmlSerializationWriterSmsProfile();
            }
        }

        public override System.Collections.Hashtable ReadMethods {
            get {
                // The table is filled in a local and only then stored, so the field never holds a
                // half-filled table. The second check keeps a table stored meanwhile. WriteMethods
                // and TypedSerializers work the same way.
                if ((this.readMethods == null)) {
                    System.Collections.Hashtable _tmp = new System.Collections.Hashtable();
                    _tmp["Galrotro.SmsProfileManager.SmsProfile::"] = "Read14_SmsProfile";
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
                    _tmp["Galrotro.SmsProfileManager.SmsProfile::"] = "Write14_SmsProfile";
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
                    // Add throws on a duplicate key, which cannot occur in a table just created.
                    _tmp.Add("Galrotro.SmsProfileManager.SmsProfile::", new SmsProfileSerializer());
                    if ((this.typedSerializers == null)) {
                        this.typedSerializers = _tmp;
                    }
                }
                return this.typedSerializers;
            }
        }

        public override System.Boolean CanSerialize(System.Type type) {
            // The comparison is exact, so a subclass of SmsProfile gives false.
            if ((type == typeof(global::Galrotro.SmsProfileManager.SmsProfile))) {
                return true;
            }
            return false;
        }

        public override System.Xml.Serialization.XmlSerializer GetSerializer(System.Type type) {
            if ((type == typeof(global::Galrotro.SmsProfileManager.SmsProfile))) {
                return new SmsProfileSerializer();
            }
            // Any other type gets null rather than an exception.
            return null;
        }
    }
}
