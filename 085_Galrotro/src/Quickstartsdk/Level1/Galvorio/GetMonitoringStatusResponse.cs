/*
 * Deserialization target for the monitoring status <response>. Each property reads the child
 * element of the same name, so connection, signal, network, domain, roaming and service values
 * arrive as unparsed strings.
 */
namespace Quickstartsdk.Level1.Galvorio
{
    using System.Xml.Serialization;

    [XmlRoot("response")]
    public class GetMonitoringStatusResponse
    {
        #region Properties
        public string ConnectionStatus { get; set; }
        public string SignalStrength { get; set; }
        public string CurrentNetworkType { get; set; }
        public string CurrentServiceDomain { get; set; }
        public string RoamingStatus { get; set; }
        public string ServiceStatus { get; set; }
        #endregion
    }
}
