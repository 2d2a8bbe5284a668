/*
 * Reads <FullName> and <Numeric> from the current-PLMN <response> document as strings.
 */
namespace Quickstartsdk.Level1.Galvorio
{
    using System.Xml.Serialization;

    [XmlRoot("response")]
    public class GetNetCurrentPlmnResponse
    {
        #region Properties
        public string FullName { get; set; }
        public string Numeric { get; set; }
        #endregion
    }
}
