/*
 * Reply shape for a PIN operational-state change: a SIM element and an Error, each null when
 * absent.
 */
using System.Xml.Serialization;

namespace Galrotro.Jalnetia.Quickstartsdk.QuickStartGalrotroApi
{
    public class QuickStartSIMResponseChangePINOperationalState
    {
        [XmlElement(ElementName = "SIM")]
        public QuickStartSIM sim { get; set; }

        [XmlElement]
        public QuickStartError Error { get; set; }
    }
}
