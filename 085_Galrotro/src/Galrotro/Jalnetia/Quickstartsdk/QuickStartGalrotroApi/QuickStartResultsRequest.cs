/*
 * Models a Results element whose request may contain Select or Reset and whose response mirrors
 * those two. The Select variants reuse the news select types, so a results select carries the same
 * SMS, SIM and connection parts.
 */
using System.Xml.Serialization;

namespace Galrotro.Jalnetia.Quickstartsdk.QuickStartGalrotroApi
{
    public class QuickStartResults
    {
        [XmlElement]
        public QuickStartResultsRequest Request { get; set; }

        [XmlElement]
        public QuickStartResultsResponse Response { get; set; }
    }

    public class QuickStartResultsRequest
    {
        [XmlElement]
        public QuickStartNewsRequestSelect Select { get; set; }

        [XmlElement]
        public QuickStartResultsRequestReset Reset { get; set; }
    }

    public class QuickStartResultsResponse
    {
        [XmlElement]
        public QuickStartNewsResponseSelect Select { get; set; }

        [XmlElement]
        public QuickStartResultsResponseReset Reset { get; set; }
    }
}
