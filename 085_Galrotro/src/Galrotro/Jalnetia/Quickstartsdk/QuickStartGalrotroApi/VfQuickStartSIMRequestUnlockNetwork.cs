/*
 * Builds the QuickStart request for the network unlock code, serialized as
 * QuickStart/SIM/Request/UnlockNetworkCode/UnlockNetworkCode.
 */
using System.Xml.Serialization;

namespace Galrotro.Jalnetia.Quickstartsdk.QuickStartGalrotroApi
{
    [XmlRoot(ElementName = "QuickStart")]
    public class VfQuickStartSIMRequestUnlockNetwork
    {
        /// <summary>
        /// Prebuilds the chain; the slot and its string share the name UnlockNetworkCode, so that
        /// name appears at two nested levels.
        /// </summary>
        public VfQuickStartSIMRequestUnlockNetwork()
        {
            sim = new QuickStartSIM();
            sim.Request = new QuickStartSIMRequest();
            sim.Request.UnlockNetworkCode = new QuickStartSIMRequestUnlockNetwork();
        }

        [XmlElement(ElementName = "SIM")]
        public QuickStartSIM sim { get; set; }
    }

    public class QuickStartSIMRequestUnlockNetwork
    {
        public string UnlockNetworkCode { get; set; }
    }
}
