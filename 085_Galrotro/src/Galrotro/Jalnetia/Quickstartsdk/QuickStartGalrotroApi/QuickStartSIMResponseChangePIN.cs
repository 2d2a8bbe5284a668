/*
 * Reply shape for a PIN change: a SIM element and an Error element, each null when absent.
 */
using System.Xml.Serialization;

namespace Galrotro.Jalnetia.Quickstartsdk.QuickStartGalrotroApi
{
    public class QuickStartSIMResponseChangePIN
    {
        [XmlElement(ElementName = "SIM")]
        public QuickStartSIM sim { get; set; }

        [XmlElement]
        public QuickStartError Error { get; set; }
    }
}
