/*
 * Builds the reset request: the constructor fills Results, Request and an empty Reset, and leaves
 * Select null, so only Reset is written.
 */
using System.Xml.Serialization;

namespace Galrotro.Jalnetia.Quickstartsdk.QuickStartGalrotroApi
{
    [XmlRoot("QuickStart")]
    public class VfQuickStartResultsRequestReset
    {
        public VfQuickStartResultsRequestReset()
        {
            news = new QuickStartResults();
            news.Request = new QuickStartResultsRequest();
            news.Request.Reset = new QuickStartResultsRequestReset();            
        }

        [XmlElement("Results")]        
        public QuickStartResults news { get; set; }
    }
}
