/*
 * Deserialization target for the device information <response> document. Properties map to child
 * elements of the same name, except IccId and HomeOperatorId, which read <Iccid> and <HPLMN>.
 * Every value is kept as a string.
 */
namespace Quickstartsdk.Level1.Galvorio
{
    using System.Xml.Serialization;

    [XmlRoot("response")]
    public class GetDeviceInformationResponse
    {
        #region Properties
        public string DeviceName { get; set; }
        public string Imei { get; set; }
        public string Imsi { get; set; }
        [XmlElement(ElementName = "Iccid", IsNullable = false)]
        public string IccId { get; set; }
        public string Msisdn { get; set; }
        public string SoftwareVersion { get; set; }
        [XmlElement(ElementName = "HPLMN", IsNullable = false)]
        public string HomeOperatorId { get; set; }
        #endregion
    }
}
