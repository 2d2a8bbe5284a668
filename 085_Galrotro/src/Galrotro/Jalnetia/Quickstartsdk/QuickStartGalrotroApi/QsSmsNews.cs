/*
 * Holds the SMS part of a news reply: a new-message flag, and one list entry per repeated
 * SmsMessage element, with no wrapping element.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using Quickstartsdk.Level0;

namespace Galrotro.Jalnetia.Quickstartsdk.QuickStartGalrotroApi
{
    public class QsSmsNews
    {
        [XmlElement]        
        public QsBool NewSms { get; set; }

        [XmlElement]
        public List<QsSmsMessage> SmsMessage { get; set; }
    }
}
