/*
 * Builds the request that asks the device for its news. As with the other request roots, the
 * constructor fills News, Request and an empty Select, so a new instance serializes complete.
 */
using System.Xml.Serialization;

namespace Galrotro.Jalnetia.Quickstartsdk.QuickStartGalrotroApi
{
    [XmlRoot("QuickStart")]
    public class VfQuickStartNewsRequestSelect
    {
        public VfQuickStartNewsRequestSelect()
        {
            news = new QuickStartNews();
            news.Request = new QuickStartNewsRequest();
            news.Request.Select = new QuickStartNewsRequestSelect();
        }

        [XmlElement("News")]
        public QuickStartNews news { get; set; }
    }

    public class QuickStartNewsRequestSelect
    {
        
    }

    public class QuickStartNewsRequest
    {
        [XmlElement]
        public QuickStartNewsRequestSelect Select { get; set; }
    }
}
