using System.Xml;
using System.Xml.Serialization;

namespace Galrotro.Base.Internals.DeviceLookupTable.Serializer {
  /// <summary>
  /// A block of the lookup table whose children are kept as raw XML elements: the device
  /// instances, the extra information, a support option or the version definitions. Family and
  /// Library are optional attributes; the children are read by DeviceLookupTableHandler.
  /// </summary>
  internal class SerializerHelper {
    [XmlAttribute]
    public string Family { get; set; }

    [XmlAttribute]
    public string Library { get; set; }

    [XmlAnyElement]
    public XmlElement[] Value { get; set; }

    public SerializerHelper() {
      Family = null;
      Library = null;
      Value = null;
    }
  }
}
