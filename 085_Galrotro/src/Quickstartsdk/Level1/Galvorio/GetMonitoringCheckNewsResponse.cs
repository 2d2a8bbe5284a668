/*
 * Root of the news check reply, shaped as <response><items><item>…</item></items></response>, with
 * <items> bound to Items.
 */
namespace Quickstartsdk.Level1.Galvorio
{
    using System.Xml.Serialization;

    [XmlRoot("response")]
    public class GetMonitoringCheckNewsResponse
    {
        #region Properties
        [XmlElement(ElementName = "items", IsNullable = false)]
        public GetMonitoringCheckNewsItems Items { get; set; }
        #endregion
    }
}
