using System.Xml.Serialization;

namespace Quickstartsdk.Level1.Galvorio
{
    /// <summary>
    /// request structure for Sms/sms-list-get
    /// </summary>
    [XmlRoot(ElementName = "request")]
    public class QuerySmsListRequest
    {
        /// <summary>
        /// Page number (optional, the default value 1)
        /// </summary>
        [XmlElement]
        public string PageIndex { get; set; }

        /// <summary>
        /// SMS Records Num (optional, the default number of 20 per page)
        /// </summary>
        [XmlElement]
        public string ReadCount { get; set; }

        /// <summary>
        /// Query the type (optional)
        ///
        /// Properties:
        /// - 0- local inbox
        /// - 1- local draft
        /// - 2- SIM inbox
        /// - Local sent - 3
        /// - Local Outbox - 4
        /// - 5- SIM sent
        /// - SIM Draft - 6
        /// </summary>
        [XmlElement]
        public string BoxType { get; set; }

        /// <summary>
        /// Sort by the type is optional
        ///
        /// Properties:
        /// - Date - 0
        /// </summary>
        [XmlElement]
        public string SortType { get; set; }

        /// <summary>
        /// Direction Sort (optional)
        ///
        /// Properties:
        /// - 0- descending
        /// - Incremental - 1
        /// </summary>
        [XmlElement]
        public string Ascending { get; set; }

        /// <summary>
        /// Requires an unread message
        ///
        /// Properties:
        /// - 0 = unread messages preferred
        /// - 1 = required only unread text
        /// </summary>
        [XmlElement]
        public string UnreadPreferred { get; set; }

        /// <summary>
        /// Get Token
        /// </summary>
        [XmlElement(ElementName = "token")]
        public string Token { get; set; }
    }
}
