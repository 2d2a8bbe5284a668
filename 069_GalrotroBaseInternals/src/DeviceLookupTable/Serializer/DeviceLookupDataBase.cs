/*
 * Root type that the serializer maps to the DeviceLookupTable element, which is never written as
 * nil. Version and Timestamp become plain child elements. The definitions helper is one child
 * element. Every property starts as null.
 */
using System;
using System.Xml;
using System.Xml.Serialization;
using System.Xml.Schema;
using Galrotro.Base.Internals.DeviceLookupTable.Serializer;
using Galrotro.LogEngine;


namespace Galrotro.Base.Internals.DeviceLookupTable.Serializer {
  [XmlRoot(ElementName = "DeviceLookupTable", IsNullable = false)]
  internal class DeviceLookupDataBase {
    public string Version { get; set; }
    public string Timestamp { get; set; }

    [XmlElement(ElementName = "LibraryAndDriverVersionDefinitions")]
    public SerializerHelper LibraryAndDriverVersionDefinitions { get; set; }

    /// <summary>
    /// Each array becomes a wrapper element named after its property, for example ImportantGuids,
    /// with one item element per entry. A null array omits the wrapper entirely.
    /// </summary>
    [XmlArrayItem(ElementName = "ImportantGuid")]
    public string[] ImportantGuids { get; set; }

    [XmlArrayItem(ElementName = "NetworkAdapter")]
    public NetworkAdapterSetting[] NetworkAdapters { get; set; }

    [XmlArrayItem(ElementName = "DeviceManufacturer")]
    public DeviceManufacturer[] DeviceManufacturers { get; set; }

    public DeviceLookupDataBase() {
      Version = null;
      Timestamp = null;
      LibraryAndDriverVersionDefinitions = null;
      ImportantGuids = null;
      NetworkAdapters = null;
      DeviceManufacturers = null;
    }
  }
}
