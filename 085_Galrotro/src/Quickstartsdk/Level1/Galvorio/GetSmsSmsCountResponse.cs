/*
 * Reads <LocalUnread> and <LocalMax> from the SMS count <response> document as strings.
 */
namespace Quickstartsdk.Level1.Galvorio
{
    using System.Xml.Serialization;

    [XmlRoot("response")]
    public class GetSmsSmsCountResponse
    {
        #region Properties
        public string LocalUnread { get; set; }
        public string LocalMax { get; set; }
        #endregion
    }
}
