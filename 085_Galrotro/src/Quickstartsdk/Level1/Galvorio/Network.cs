using System.Xml.Serialization;

namespace Quickstartsdk.Level1.Galvorio
{
    /// <summary>
    /// One operator entry from the network list. All values stay strings as sent by the device.
    /// </summary>
    public class Network
    {
        /// <summary>
        /// Operator index
        /// </summary>
        [XmlElement]
        public string Index { get; set; }

        /// <summary>
        /// the state of operator
        /// </summary>
        [XmlElement]
        public string State { get; set; }

        /// <summary>
        /// Fullname of operator
        /// </summary>
        [XmlElement]
        public string FullName { get; set; }

        /// <summary>
        /// shortname of operator
        /// </summary>
        [XmlElement]
        public string ShortName { get; set; }

        /// <summary>
        /// Mnc and mcc of operator
        /// </summary>
        [XmlElement]
        public string Numeric { get; set; }

        /// <summary>
        /// network mode
        /// </summary>
        [XmlElement]
        public string Rat { get; set; }
    }
}
