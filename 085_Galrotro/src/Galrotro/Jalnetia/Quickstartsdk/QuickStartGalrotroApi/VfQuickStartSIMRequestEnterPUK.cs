/*
 * Builds the QuickStart request for PUK entry, written as QuickStart/SIM/Request/EnterPUK with PIN
 * and PUK children.
 */
using System.Xml.Serialization;

namespace Galrotro.Jalnetia.Quickstartsdk.QuickStartGalrotroApi
{
    [XmlRoot(ElementName = "QuickStart")]
    public class VfQuickStartSIMRequestEnterPUK
    {
        /// <summary>
        /// Prebuilds the chain; PIN and PUK both start null and are left out of the XML until set.
        /// </summary>
        public VfQuickStartSIMRequestEnterPUK()
        {
            sim = new QuickStartSIM();
            sim.Request = new QuickStartSIMRequest();
            sim.Request.EnterPUK = new QuickStartSIMRequestEnterPUK();
        }

        [XmlElement(ElementName = "SIM")]
        public QuickStartSIM sim { get; set; }
    }

    public class QuickStartSIMRequestEnterPUK
    {
        public string PIN { get; set; }
        public string PUK { get; set; }
    }
}
