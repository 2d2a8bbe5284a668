/*
 * Root of the reset reply, holding either the Results element or an Error under QuickStart.
 */
using System.Xml.Serialization;

namespace Galrotro.Jalnetia.Quickstartsdk.QuickStartGalrotroApi
{
    [XmlRoot("QuickStart")]
    public class VfQuickStartResultsResponseReset
    {   
        [XmlElement("Results")]        
        public QuickStartResults news { get; set; }

        [XmlElement]        
        public QuickStartError Error { get; set; }
    }
}
