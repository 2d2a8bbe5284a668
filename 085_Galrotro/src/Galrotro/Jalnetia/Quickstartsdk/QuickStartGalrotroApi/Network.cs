/*
 * Holds one mobile network's details as an XML fragment: the id is written as an attribute, and
 * every other property as a child element named after the property. The network handler reads it
 * from both the current-network and the network-list replies. Signal strength stays text here and
 * is turned into a number only during conversion.
 */
using System.Xml.Serialization;
using Quickstartsdk.Level0;
using Quickstartsdk.Level1.Galrotro;

namespace Galrotro.Jalnetia.Quickstartsdk.QuickStartGalrotroApi
{    
    public class Network
    {
        [XmlAttribute]        
        public int id { get; set; }

        [XmlElement]
        public string OperatorFullName { get; set; }

        [XmlElement]
        public string OperatorShortName { get; set; }

        [XmlElement]
        public string PLMN { get; set; }

        [XmlElement]
        public QuickStartNetworkType NetworkType { get; set; }

        [XmlElement]
        public string Bearer { get; set; }

        [XmlElement]
        public QuickStartNetworkState State { get; set; }

        [XmlElement]
        public string LAC { get; set; }

        [XmlElement]
        public string CellID { get; set; }

        [XmlElement]
        public string RncID { get; set; }
        
        [XmlElement]
        public QsBool Roaming { get; set; }

        [XmlElement]
        public string SignalStrength { get; set; }

        /// <summary>
        /// Byte counters are unsigned 64-bit, so the matching element must hold a non-negative
        /// integer or deserialization fails.
        /// </summary>
        [XmlElement]
        public ulong DataTransfetBytesDownload { get; set; }

        [XmlElement]
        public ulong DataTransfetBytesUpload { get; set; }

        [XmlElement]
        public string TimeStump { get; set; }

        [XmlElement]
        public string WwanIpAddress { get; set; }

        [XmlElement]
        public string WwanPrimaryDNS { get; set; }

        [XmlElement]
        public string WwanSecondaryDNS { get; set; }
    }
}
