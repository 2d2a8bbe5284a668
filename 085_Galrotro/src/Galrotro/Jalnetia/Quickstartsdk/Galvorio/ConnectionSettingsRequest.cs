using System.Xml.Serialization;

namespace Galrotro.Jalnetia.Quickstartsdk.Galvorio
{
    /// <summary>
    /// Container for the response holding the connection settings of the datacard.
    /// Developed for the SDK User Manual for Galvorio Device Interface Specification Ver 1.5.1
    /// </summary>
    [XmlRoot(ElementName = "response")]
    public class ConnectionSettingsResponse
    {
        /// <summary>
        /// The response and request classes both keep every value as a string.
        /// </summary>
        [XmlElement]
        public string RoamAutoConnectEnable { get; set; }

        [XmlElement]
        public string AutoReconnect { get; set; }

        [XmlElement]
        public string RoamAutoReconnectEnable { get; set; }

        [XmlElement]
        public string ReconnectInterval { get; set; }

        [XmlElement]
        public string MaxIdleTime { get; set; }

        [XmlElement]
        public string ConnectMode { get; set; }
    }

    /// <summary>
    /// Container for the request to alter the connection settings for the datacard.
    /// Developed for the SDK User Manual for Galvorio Device Interface Specification Ver 1.5.1
    /// </summary>
    [XmlRoot(ElementName = "request")]
    public class ConnectionSettingsRequest
    {
        /// <summary>
        /// Mirrors the response fields so that a read, edit and write cycle is possible.
        /// </summary>
        [XmlElement]
        public string RoamAutoConnectEnable { get; set; }

        /// <summary>
        /// 0: Manual
        /// 1: Auto
        /// </summary>
        [XmlElement]
        public string AutoReconnect { get; set; }

        [XmlElement]
        public string RoamAutoReconnectEnable { get; set; }

        [XmlElement]
        public string ReconnectInterval { get; set; }

        /// <summary>
        /// The spelling "MaxIdelTime" becomes the XML element name, so it differs from MaxIdleTime
        /// in the response class. Renaming it changes what is sent.
        /// </summary>
        [XmlElement]
        public string MaxIdelTime { get; set; }

        [XmlElement]
        public string ConnectMode { get; set; }

        /// <summary>
        /// For SD529 by DataCard UI
        /// </summary>
        [XmlElement(ElementName = "token")]
        public string Token { get; set; }

    }
}
