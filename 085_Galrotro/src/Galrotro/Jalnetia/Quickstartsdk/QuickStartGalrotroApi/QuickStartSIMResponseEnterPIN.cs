/*
 * Reply to PIN entry; the QuickStart root name lets the handler deserialize it as a whole
 * response.
 */
using System.Xml.Serialization;

namespace Galrotro.Jalnetia.Quickstartsdk.QuickStartGalrotroApi
{
    [XmlRoot(ElementName = "QuickStart")]
    public class QuickStartSIMResponseEnterPIN
    {
        [XmlElement(ElementName = "SIM")]
        public QuickStartSIM sim { get; set; }

        [XmlElement]
        public QuickStartError Error { get; set; }
    }
}
