/*
 * Reply to a network unlock request, carrying only an Error element.
 */
using System.Xml.Serialization;

namespace Galrotro.Jalnetia.Quickstartsdk.QuickStartGalrotroApi
{
    public class QuickStartSIMResponseUnlockNetwork
    {
        [XmlElement]
        public QuickStartError Error { get; set; }
    }
}
