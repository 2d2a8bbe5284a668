/*
 * Builds the QuickStart request for entering the SIM PIN, serialized as
 * QuickStart/SIM/Request/EnterPIN/PIN.
 */
using System.Xml.Serialization;

namespace Galrotro.Jalnetia.Quickstartsdk.QuickStartGalrotroApi
{

    [XmlRoot(ElementName = "QuickStart")]
    public class VfQuickStartSIMRequestEnterPIN
    {
        /// <summary>
        /// Prefills the chain, so callers set only sim.Request.EnterPIN.PIN before serializing.
        /// </summary>
        public VfQuickStartSIMRequestEnterPIN()
        {
            sim = new QuickStartSIM();
            sim.Request = new QuickStartSIMRequest();
            sim.Request.EnterPIN = new QuickStartSIMRequestEnterPIN();
        }

        [XmlElement(ElementName = "SIM")]
        public QuickStartSIM sim { get; set; }
    }

    public class QuickStartSIMRequestEnterPIN
    {
        public string PIN { get; set; }
    }
}
