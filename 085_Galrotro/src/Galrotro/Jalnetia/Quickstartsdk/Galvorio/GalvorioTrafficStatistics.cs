/*
 * Holds traffic figures read from an XML "response" element: connect time, upload and download
 * amounts, and rates, both for the current session and as totals. Every value stays the string the
 * device sent; nothing here parses it or checks its units, so callers must do any conversion.
 */
using System.Xml.Serialization;
namespace Galrotro.Jalnetia.Quickstartsdk.Galvorio
{
    [XmlRoot(ElementName = "response")]
    public class GalvorioTrafficStatistics
    {
        [XmlElement]
        public string CurrentConnectTime
        {
            get;
            set;
        }
        [XmlElement]
        public string CurrentUpload
        {
            get;
            set;
        }
        [XmlElement]
        public string CurrentDownload
        {
            get;
            set;
        }
        [XmlElement]
        public string CurrentUploadRate
        {
            get;
            set;
        }
        [XmlElement]
        public string CurrentDownloadRate
        {
            get;
            set;
        }
        [XmlElement]
        public string TotalDownload
        {
            get;
            set;
        }
        [XmlElement]
        public string TotalUpload
        {
            get;
            set;
        }
        [XmlElement]
        public string TotalConnectTime
        {
            get;
            set;
        }
    }

}
