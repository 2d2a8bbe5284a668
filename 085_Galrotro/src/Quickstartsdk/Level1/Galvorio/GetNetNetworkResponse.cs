/*
 * Reads the <NetworkMode> child of the <response> document as a string.
 */
namespace Quickstartsdk.Level1.Galvorio
{
    using System.Xml.Serialization;

    [XmlRoot("response")]
    public class GetNetNetworkResponse
    {
        #region Properties
        public string NetworkMode { get; set; }
        #endregion
    }
}
