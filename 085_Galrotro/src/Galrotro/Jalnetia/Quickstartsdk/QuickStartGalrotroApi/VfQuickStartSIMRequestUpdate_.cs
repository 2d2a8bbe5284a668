/*
 * Request and reply shapes for a SIM update. The request writes QuickStart/SIM/Request/Update with
 * MSISDN, PinOperationaState and UnlockNetworkMaxTimes, and the reply carries only an Error.
 */
using System.Xml.Serialization;
using Quickstartsdk.Level0;

namespace Galrotro.Jalnetia.Quickstartsdk.QuickStartGalrotroApi
{
    [XmlRoot(ElementName = "QuickStart")]
    public class VfQuickStartSIMRequestUpdate
    {
        /// <summary>
        /// Builds the chain with an empty Update; callers fill its fields afterwards.
        /// </summary>
        public VfQuickStartSIMRequestUpdate(string pin)
        {
            sim = new QuickStartSIM();
            sim.Request = new QuickStartSIMRequest();
            sim.Request.Update = new QuickStartSIMRequestUpdate();
        }

        [XmlElement(ElementName = "SIM")]
        public QuickStartSIM sim { get; set; }
    }

    public class QuickStartSIMRequestUpdate
    {
        [XmlElement]
        public string MSISDN { get; set; }

        [XmlElement]
        public PinOpState PinOperationaState { get; set; }

        /// <summary>
        /// Value types are always written, so UnlockNetworkMaxTimes goes out as 0 when unset.
        /// </summary>
        [XmlElement]
        public int UnlockNetworkMaxTimes { get; set; }
    }

    public class QuickStartSIMResponseUpdate
    {
        [XmlElement]
        public QuickStartError Error { get; set; }
    }
}
