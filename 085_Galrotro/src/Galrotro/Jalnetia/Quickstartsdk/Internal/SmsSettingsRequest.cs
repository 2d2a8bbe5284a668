using System.Xml.Serialization;

namespace Galrotro.Jalnetia.Quickstartsdk.Internal
{
    /// <summary>
    /// <para>Sms Settings Request Contract is a container for the request about Setting the sms to 
    /// appropriate storage(SIM card/PC) and, commu by SMS.
    /// Developed for SDK User Manual for Galvorio Device Interface Specification Ver 1.5.1</para>
    /// </summary>
    [XmlRoot(ElementName = "request")]
    public class SmsSettingsRequest
    {
        /// <summary>
        /// For SendSMS(PDU) by Galvorio UI
        /// </summary>
        [XmlElement]
        public string SaveMode { get; set; }

        /// <summary>
        /// For SendSMS(PDU) by Galvorio UI
        /// </summary>
        [XmlElement]
        public string Validity { get; set; }

        /// <summary>
        /// For SendSMS(PDU) by Galvorio UI
        /// </summary>
        [XmlElement]
        public string Csa { get; set; }

        /// <summary>
        /// For SendSMS(PDU) by Galvorio UI
        /// </summary>
        [XmlElement]
        public string UseSReport { get; set; }

        /// <summary>
        /// For SendSMS(PDU) by Galvorio UI
        /// </summary>
        [XmlElement]
        public string SendType { get; set; }

        /// <summary>
        /// For SendSMS(PDU) by Datacard
        /// </summary>
        [XmlElement(ElementName = "token")]
        public string Token { get; set; }
    }
}
