/*
 * Maps a DeviceFamily XML element that has a Type attribute and an optional DeviceInstances child.
 * Both start as null, and the writer leaves out each one that stays null.
 */
using System;
using System.Xml;
using System.Xml.Serialization;
using System.Xml.Schema;
using Galrotro.Base.Internals.DeviceLookupTable.Serializer;
using Galrotro.LogEngine;


namespace Galrotro.Base.Internals.DeviceLookupTable.Serializer {
    internal class DeviceFamily {
        [XmlAttribute]
        public string Type { get; set; }


        [XmlElement(ElementName = "DeviceInstances")]
        public SerializerHelper DeviceInstances { get; set; }

    public DeviceFamily() {
      Type = null;
      DeviceInstances = null;
    }
  }
}
