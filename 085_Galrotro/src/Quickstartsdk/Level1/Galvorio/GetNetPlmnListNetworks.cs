/*
 * Collects each <Network> element placed directly inside <Networks> into the Networks array.
 */
namespace Quickstartsdk.Level1.Galvorio
{
    using System.Xml.Serialization;

    public class GetNetPlmnListNetworks
    {
        [XmlElement(ElementName = "Network")]
        public GetNetPlmnListNetwork[] Networks { get; set; }
    }
}
