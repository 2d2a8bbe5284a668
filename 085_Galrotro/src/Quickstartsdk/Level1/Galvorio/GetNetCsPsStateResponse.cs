/*
 * Reads only the lowercase <csstate> child of the <response> document into CsState.
 */
namespace Quickstartsdk.Level1.Galvorio
{
    using System.Xml.Serialization;

    [XmlRoot("response")]
    public class GetNetCsPsStateResponse
    {
        #region Properties
        [XmlElement(ElementName = "csstate", IsNullable = false)]
        public string CsState { get; set; }
        #endregion
    }
}
