/*
 * Supplies a ready-made XML serialization contract for the Galrotro.ReportingManager.Reporting
 * type. XmlSerializer1 plugs in the XmlSerializationReaderReporting and
 * XmlSerializationWriterReporting classes. ReportingSerializer then sends each call to
 * Write26_Reporting or Read26_Reporting on them. XmlSerializerContract maps the type to those
 * method names and to a ReportingSerializer through tables it builds the first time each one is
 * read.
 */
namespace Galrotro.Serializer.Reporting {
    using System;
    using System.Xml.Serialization;
    using System.Collections;
    using System.Xml;


    public abstract class XmlSerializer1 : System.Xml.Serialization.XmlSerializer {
        protected override System.Xml.Serialization.XmlSerializationReader CreateReader() {
            return new XmlSerializationReaderReporting();
        }

        protected override System.Xml.Serialization.XmlSerializationWriter CreateWriter() {
            return new XmlSerializationWriterReporting();
        }
    }

    public sealed class ReportingSerializer : XmlSerializer1 {

        public override System.Boolean CanDeserialize(System.Xml.XmlReader xmlReader) {
            // The empty namespace argument means only a root named Reporting with no namespace is
            // accepted, so the same name in any namespace returns false.
            return xmlReader.IsStartElement(@"Reporting", @"");
        }

        /// <summary>
        /// The cast relies on the writer coming from CreateWriter above; any other writer type
        /// fails with InvalidCastException.
        /// </summary>
        protected override void Serialize(object objectToSerialize, System.Xml.Serialization.XmlSerializationWriter writer) {
            ((XmlSerializationWriterReporting)writer).Write26_Reporting(objectToSerialize);
        }

        protected override object Deserialize(System.Xml.Serialization.XmlSerializationReader reader) {
            return ((XmlSerializationReaderReporting)reader).Read26_Reporting();
        }
    }

    public class XmlSerializerContract : System.Xml.Serialization.XmlSerializerImplementation {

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
                // The table is filled in a local and only stored if the field is still null, so
                // readers never see a partly filled table; concurrent first calls may each build
                // one, but all have the same content.
                if ((this.readMethods == null)) {
                    System.Collections.Hashtable _tmp = new System.Collections.Hashtable();
                    // This key, the type's full name followed by "::", must match the keys in
                    // WriteMethods and TypedSerializers exactly.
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
                    // Add is used here instead of the indexer, so a repeated key would throw
                    // rather than overwrite.
                    _tmp.Add("Galrotro.ReportingManager.Reporting::", new ReportingSerializer());

                    if ((this.typedSerializers == null)) {
                        this.typedSerializers = _tmp;
                    }
                }
                return this.typedSerializers;
            }
        }

        public override System.Boolean CanSerialize(System.Type type) {
            // Only an exact type match counts, so subclasses of Reporting return false.
            if ((type == typeof(Galrotro.ReportingManager.Reporting))) {
                return true;
            }
            return false;
        }

        public override System.Xml.Serialization.XmlSerializer GetSerializer(System.Type type) {
            if (type == typeof(Galrotro.ReportingManager.Reporting))
                return new ReportingSerializer();
            // Any type other than Reporting gets null, matching CanSerialize.
            return null;
        }
    }
}
