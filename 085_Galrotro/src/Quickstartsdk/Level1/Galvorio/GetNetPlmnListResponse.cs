/*
 * Root of the PLMN list reply, shaped as
 * <response><Networks><Network>…</Network></Networks></response>.
 */
namespace Quickstartsdk.Level1.Galvorio
{
    using System.Xml.Serialization;

    [XmlRoot("response")]
    public class GetNetPlmnListResponse
    {
        public GetNetPlmnListNetworks Networks { get; set; }
    }
}
