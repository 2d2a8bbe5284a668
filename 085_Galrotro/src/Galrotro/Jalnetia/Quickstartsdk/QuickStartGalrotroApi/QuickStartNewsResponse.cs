/*
 * Describes the news reply: the root carries either News or Error. The Select inside News gathers
 * the SMS news, the SIM results and the connection results.
 */
using System.Xml.Serialization;
using Quickstartsdk.Level0;

namespace Galrotro.Jalnetia.Quickstartsdk.QuickStartGalrotroApi
{
    [XmlRoot("QuickStart")]
    public class VfQuickStartNewsResponseSelect
    {
        [XmlElement]        
        public QuickStartNews News { get; set; }

        [XmlElement]        
        public QuickStartError Error { get; set; }
    }

    /// <summary>
    /// A part whose element is missing from the XML stays null. QuickStartResultsResponse reuses
    /// this type for its Select.
    /// </summary>
    public class QuickStartNewsResponseSelect
    {
        [XmlElement]
        public QsSmsNews Sms { get; set; }

        [XmlElement]
        public QsSimResults SIM { get; set; }

        [XmlElement]
        public QsConnectionResults Connection { get; set; }
    }

    public class QuickStartNews
    {
        [XmlElement]
        public QuickStartNewsRequest Request { get; set; }

        [XmlElement]
        public QuickStartNewsResponse Response { get; set; }
    }

    public class QuickStartNewsResponse
    {
        [XmlElement]
        public QuickStartNewsResponseSelect Select { get; set; }
    }
}
