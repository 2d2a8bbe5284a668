/*
 * Models the SIM element of the device's QuickStart XML as a Request half and a Response half,
 * each with one slot per SIM operation: select, PIN entry, network unlock, PUK entry, PIN change,
 * PIN operational state and update. Request wrappers fill one request slot and leave the rest
 * null, so the serializer writes only that operation's element. Response wrappers read back
 * whichever slot the device returned.
 */
using System.Xml.Serialization;

namespace Galrotro.Jalnetia.Quickstartsdk.QuickStartGalrotroApi
{
    public class QuickStartSIM
    {
        [XmlElement]
        public QuickStartSIMRequest Request { get; set; }

        [XmlElement]
        public QuickStartSIMResponse Response { get; set; }
    }

    public class QuickStartSIMRequest
    {
        [XmlElement]
        public QuickStartSIMRequestSelect Select { get; set; }

        [XmlElement]
        public QuickStartSIMRequestEnterPIN EnterPIN { get; set; }

        [XmlElement]
        public QuickStartSIMRequestUnlockNetwork UnlockNetworkCode { get; set; }

        [XmlElement]
        public QuickStartSIMRequestEnterPUK EnterPUK { get; set; }

        [XmlElement]
        public QuickStartSIMRequestChangePIN ChangePIN { get; set; }

        /// <summary>
        /// The element is named after the property, spelled PinOperationaState, so renaming the
        /// property changes the XML name.
        /// </summary>
        [XmlElement]
        public QuickStartSIMRequestChangePINOperationalState PinOperationaState { get; set; }

        [XmlElement]
        public QuickStartSIMRequestUpdate Update { get; set; }

    }

    public class QuickStartSIMResponse
    {
        [XmlElement]
        public QuickStartSIMResponseSelect Select { get; set; }

        [XmlElement]
        public QuickStartSIMResponseEnterPIN EnterPIN { get; set; }

        [XmlElement]
        public QuickStartSIMResponseUnlockNetwork UnlockNetworkCode { get; set; }

        [XmlElement]
        public QuickStartSIMResponseEnterPUK EnterPUK { get; set; }

        [XmlElement]
        public QuickStartSIMResponseChangePIN ChangePIN { get; set; }

        [XmlElement]
        public QuickStartSIMResponseChangePINOperationalState PinOperationaState { get; set; }

        [XmlElement]
        public QuickStartSIMResponseUpdate Update { get; set; }
    }
}
