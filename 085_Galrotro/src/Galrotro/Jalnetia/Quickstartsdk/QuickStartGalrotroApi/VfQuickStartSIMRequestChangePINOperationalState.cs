/*
 * Builds the QuickStart request that switches the PIN operational state. It is written as
 * QuickStart/SIM/Request/PinOperationaState, holding the target PinOpState and the CurrentPIN.
 */
using System.Xml.Serialization;
using Quickstartsdk.Level0;

namespace Galrotro.Jalnetia.Quickstartsdk.QuickStartGalrotroApi
{
    [XmlRoot(ElementName = "QuickStart")]
    public class VfQuickStartSIMRequestChangePINOperationalState
    {
        /// <summary>
        /// Creates the nested chain up front; the other request slots stay null, so only this
        /// element is serialized.
        /// </summary>
        public VfQuickStartSIMRequestChangePINOperationalState()
        {
            sim = new QuickStartSIM();
            sim.Request = new QuickStartSIMRequest();
            sim.Request.PinOperationaState = new QuickStartSIMRequestChangePINOperationalState();
        }

        [XmlElement(ElementName = "SIM")]
        public QuickStartSIM sim { get; set; }
    }


    public class QuickStartSIMRequestChangePINOperationalState
    {
        public PinOpState PinOperationaState { get; set; }
        public string CurrentPIN { get; set; }
    }
}
