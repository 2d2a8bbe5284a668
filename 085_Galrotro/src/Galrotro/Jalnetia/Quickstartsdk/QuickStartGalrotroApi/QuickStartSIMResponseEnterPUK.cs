/*
 * Reply shape for PUK entry: a SIM element and an Error element, each null when absent.
 */
using System.Xml.Serialization;

namespace Galrotro.Jalnetia.Quickstartsdk.QuickStartGalrotroApi
{
    public class QuickStartSIMResponseEnterPUK
    {
        [XmlElement(ElementName = "SIM")]
        public QuickStartSIM sim { get; set; }

        [XmlElement]
        public QuickStartError Error { get; set; }
    }
}
