/*
 * Reads the lowercase <result> child of the USSD status <response> document into Result.
 */
namespace Quickstartsdk.Level1.Galvorio
{
    using System.Xml.Serialization;

    [XmlRoot("response")]
    public class GetUssdStatusResponse
    {
        #region Properties
        [XmlElement(ElementName = "result", IsNullable = false)]
        public string Result { get; set; }
        #endregion
    }
}
