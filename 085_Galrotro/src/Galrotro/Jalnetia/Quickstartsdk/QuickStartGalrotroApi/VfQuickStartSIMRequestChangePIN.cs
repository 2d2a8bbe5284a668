/*
 * Builds the QuickStart request for changing the PIN, serialized as
 * QuickStart/SIM/Request/ChangePIN with NewPIN and CurrentPIN children.
 */
using System.Xml.Serialization;

namespace Galrotro.Jalnetia.Quickstartsdk.QuickStartGalrotroApi
{
    [XmlRoot(ElementName = "QuickStart")]
    public class VfQuickStartSIMRequestChangePIN
    {
        /// <summary>
        /// Prebuilds the nested chain, so callers only set the two PIN strings through
        /// sim.Request.ChangePIN.
        /// </summary>
        public VfQuickStartSIMRequestChangePIN()
        {
            sim = new QuickStartSIM();
            sim.Request = new QuickStartSIMRequest();
            sim.Request.ChangePIN = new QuickStartSIMRequestChangePIN();
        }

        [XmlElement(ElementName = "SIM")]
        public QuickStartSIM sim { get; set; }
    }


    public class QuickStartSIMRequestChangePIN
    {
        public string NewPIN { get; set; }
        public string CurrentPIN { get; set; }
    }
}
