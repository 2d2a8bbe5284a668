using System.Xml.Serialization;

namespace Quickstartsdk.Level1.Galvorio
{
    /// <summary>
    /// The values are kept as the modem's raw strings and are not parsed.
    /// </summary>
    [XmlRoot(ElementName="response")]
    public class QueryNetworkResponse
    {
        /// <summary>
        /// network mode (GSM, WCDMA, GSM/WCDMA)
        /// </summary>
        [XmlElement]
        public string NetworkMode { get; set; }

        /// <summary>
        /// network band (GSM900, GSM2000, GSM900/2000, WCDMA2000, WCDMA900/2000)
        /// </summary>
        [XmlElement]
        public string NetworkBand { get; set; }
    }
}
