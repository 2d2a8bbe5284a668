/*
 * Reads the location <response> document. The lowercase children <cellId>, <rncId> and <lac> fill
 * CellId, RncId and Lac, each kept as a string.
 */
namespace Quickstartsdk.Level1.Galvorio
{
    using System.Xml.Serialization;

    [XmlRoot("response")]
    public class GetNetLocationResponse
    {
        #region Properties
        [XmlElement(ElementName = "cellId", IsNullable = false)]
        public string CellId { get; set; }
        [XmlElement(ElementName = "rncId", IsNullable = false)]
        public string RncId { get; set; }
        [XmlElement(ElementName = "lac", IsNullable = false)]
        public string Lac { get; set; }
        #endregion
    }
}
