using System.Xml.Serialization;

namespace Galrotro.Base.Internals.DeviceLookupTable.Serializer {
  /// <summary>
  /// One manufacturer of the lookup table, written as the DeviceManufacturer element. Name is an
  /// attribute; a null array leaves out its wrapper element.
  /// </summary>
  internal class DeviceManufacturer {
    [XmlAttribute]
    public string Name { get; set; }

    [XmlArrayItem(ElementName = "DeviceFamily")]
    public DeviceFamily[] DeviceFamilies { get; set; }

    [XmlArrayItem(ElementName = "Device")]
    public Device[] Devices { get; set; }

    public DeviceManufacturer() {
      Name = null;
      DeviceFamilies = null;
      Devices = null;
    }
  }
}
