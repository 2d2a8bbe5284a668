/*
 * Reads the traffic statistics <response>. Rates and totals come from same-named child elements
 * and stay strings, so any numeric use must parse them first.
 */
namespace Quickstartsdk.Level1.Galvorio
{
    using System.Xml.Serialization;

    [XmlRoot("response")]
    public class GetMonitoringTrafficStatisticsResponse
    {
        #region Properties
        public string CurrentDownloadRate { get; set; }
        public string CurrentUploadRate { get; set; }
        public string TotalUpload { get; set; }
        public string TotalDownload { get; set; }
        #endregion
    }
}
