/*
 * Collects each <item> element placed directly inside <items> into the Items array.
 */
namespace Quickstartsdk.Level1.Galvorio
{
    using System.Xml.Serialization;

    public class GetMonitoringCheckNewsItems
    {
        #region Properties
        [XmlElement(ElementName = "item")]
        public GetMonitoringCheckNewsItem[] Items { get; set; }
        #endregion
    }
}
