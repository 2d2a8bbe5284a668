/*
 * Maps a Device XML element. Reference is an attribute. DeviceInstances and ExtraInformation are
 * child elements. Support becomes a Support wrapper holding one Option element per entry. The
 * constructor starts everything as null, and the writer omits null parts.
 */
using System.Xml;
using System.Xml.Serialization;
using System.Xml.Schema;
using Galrotro.Base.Internals.DeviceLookupTable.Serializer;
using Galrotro.LogEngine;


namespace Galrotro.Base.Internals.DeviceLookupTable.Serializer {
    internal class Device {
        [XmlAttribute]
        public string Reference { get; set; }


        [XmlElement(ElementName = "DeviceInstances")]
        public SerializerHelper DeviceInstances { get; set; }


        [XmlElement(ElementName = "ExtraInformation")]
        public SerializerHelper ExtraInformation { get; set; }


        [XmlArrayItem(ElementName = "Option")]
        public SerializerHelper[] Support { get; set; }

    public Device() {
      Reference = null;
      DeviceInstances = null;
      ExtraInformation = null;
      Support = null;
    }
  }
}
