using System.Xml.Serialization;

namespace Galrotro.Base.Internals.DeviceLookupTable.Serializer {
  /// <summary>
  /// Adapter type of the network adapters of one driver service, written as the NetworkAdapter
  /// element with the attributes Service and Type.
  /// </summary>
  internal class NetworkAdapterSetting {
    [XmlAttribute]
    public string Service { get; set; }

    [XmlAttribute]
    public string Type { get; set; }

    public NetworkAdapterSetting() {
      Service = null;
      Type = null;
    }
  }
}
