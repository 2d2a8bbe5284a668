/*
 * Reads <SimState>, <SimPinTimes> and <SimPukTimes> from the PIN status <response> document, all
 * kept as strings.
 */
using System.Xml.Serialization;

namespace Quickstartsdk.Level1.Galvorio
{
    [XmlRoot("response")]
    public class GetPinStatusResponse
    {
        #region Properties
        public string SimState { get; set; }
        public string SimPinTimes { get; set; }
        public string SimPukTimes { get; set; }
        #endregion
    }
}
