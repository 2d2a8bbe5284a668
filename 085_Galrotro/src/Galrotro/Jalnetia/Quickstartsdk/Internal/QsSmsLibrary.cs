/*
 * Defines the XML bodies for listing stored SMS messages: a plain list request and a PDU list
 * request, each with paging, box and token fields, plus the list response. All fields stay strings
 * as sent on the wire, and the response converts itself into QsSmsMessage objects.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Galrotro.Jalnetia.Quickstartsdk.Internal
{
    [XmlRoot(ElementName = "request")]
    public class QueryPduSmsListRequest
    {
        [XmlElement]
        public string PageIndex { get; set; }
        [XmlElement]
        public string ReadCount { get; set; }
        [XmlElement]
        public string BoxType { get; set; }
        [XmlElement(ElementName = "token")]
        public string Token { get; set; }
    }

    [XmlRoot(ElementName = "request")]
    public class QuerySmsListRequest
    {
        [XmlElement]
        public string PageIndex { get; set; }
        [XmlElement]
        public string ReadCount { get; set; }
        [XmlElement]
        public string BoxType { get; set; }
        [XmlElement]
        public string SortType { get; set; }
        [XmlElement]
        public string Ascending { get; set; }
        [XmlElement]
        public string UnreadPreferred { get; set; }
        [XmlElement(ElementName = "token")]
        public string Token { get; set; }
    }

    [XmlRoot(ElementName = "response")]
    public class QuerySmsListResponse
    {
        [XmlElement]
        public string Count { get; set; }
        [XmlArray]
        public Message[] Messages { get; set; }

        /// <summary>
        /// Copies each message field one to one and keeps the input order. An Index that int.Parse
        /// rejects (null, non-numeric or out of range) is ignored, and id keeps whatever a new
        /// QsSmsMessage starts with. A reply with no Messages element leaves the array null, and
        /// the foreach then throws NullReferenceException.
        /// </summary>
        public List<QsSmsMessage> Convert()
        {
            List<QsSmsMessage> result = new List<QsSmsMessage>();
            foreach (var msg in Messages)
            {
                QsSmsMessage qsMsg = new QsSmsMessage();
                try
                {
                    qsMsg.id = int.Parse(msg.Index);
                }
                catch
                {
                }
                qsMsg.Content = msg.Content;
                qsMsg.Date    = msg.Date;
                qsMsg.Phone   = msg.Phone;
                qsMsg.priority = msg.Priority;
                qsMsg.status = msg.Smstat;
                qsMsg.type = msg.SmsType;
                result.Add(qsMsg);
            }
            return result;
        }
    }
}
