using System;
using System.Xml;
using System.Xml.Serialization;

namespace Galrotro.Base.Internals.ConflictingApplicationHandler
{
    /// <summary>
    /// derives from XmlSerializer as a base class for specialized de-/serialization
    /// </summary>
    internal abstract class XmlSerializer1 : XmlSerializer
    {
        /// <summary>
        /// returns a specialized reader for the de-/serializer to be used
        /// </summary>
        /// <returns>crafted reader</returns>
        protected override XmlSerializationReader CreateReader()
        {
            // The base XmlSerializer calls this, and Deserialize below casts the result, so the
            // reader and writer types must stay paired with that cast.
            return new XmlSerializationReaderConflictingApplicationBlock();
        }

        /// <summary>
        /// returns specialized writer for serializer
        /// </summary>
        /// <returns>crafted writer</returns>
        protected override XmlSerializationWriter CreateWriter()
        {
            // The base XmlSerializer calls this, and Serialize below casts the result, so
            // returning any other writer type makes that cast throw.
            return new XmlSerializationWriterConflictingApplicationBlock();
        }
    }

    /// <summary>
    /// Bound to the root element ConflictingApplications in the empty namespace, and to the reader
    /// and writer from XmlSerializer1.
    /// </summary>
    internal sealed class ConflictingApplicationBlockSerializer : XmlSerializer1
    {
        /// <summary>
        /// checks, if serializer can de-serialize the given dataset
        /// </summary>
        /// <param name="xmlReader">given reader for control</param>
        /// <returns>true, if data set could be recognized</returns>
        public override Boolean CanDeserialize(XmlReader xmlReader)
        {
            // Only a root element named ConflictingApplications with no namespace is accepted; a
            // prefixed or namespaced root is rejected.
            return xmlReader.IsStartElement("ConflictingApplications", "");
        }

        /// <summary>
        /// implement the call to serialize the ConflictingApplicationBlock component
        /// </summary>
        /// <param name="objectToSerialize">object to be serialized, must be the ConflictingApplicationBlock component</param>
        /// <param name="writer">specialized serializer writer usually created by CreateWriter</param>
        protected override void Serialize(Object objectToSerialize, XmlSerializationWriter writer)
        {
            ((XmlSerializationWriterConflictingApplicationBlock)writer).Write5_ConflictingApplications(objectToSerialize);
        }

        /// <summary>
        /// implement the call to de-serialize the ConflictingApplicationBlock component
        /// </summary>
        /// <param name="reader">specialized serializer reader usually created by CreateReader</param>
        /// <returns>instance of the ConflictingApplicationBlock component</returns>
        protected override Object Deserialize(XmlSerializationReader reader)
        {
            // The returned object is whatever the reader builds, so callers should check its type
            // before casting.
            return ((XmlSerializationReaderConflictingApplicationBlock)reader).Read5_ConflictingApplications();
        }
    }
}
