/*
 * Builds the request for the list of available networks. The constructor fills Networks, Request
 * and an empty Select, so a new instance serializes to the complete request.
 */
using System.Xml.Serialization;

namespace Galrotro.Jalnetia.Quickstartsdk.QuickStartGalrotroApi
{
    [XmlRoot("QuickStart")]
    public class VfQuickStartNetworksRequestSelect
    {
        public VfQuickStartNetworksRequestSelect()
        {
            networks = new QuickStartNetworks();
            networks.Request = new QuickStartNetworksRequest();
            networks.Request.Select = new QuickStartNetworksRequestSelect();
        }

        /// <summary>
        /// The property name is lower-case, but the XML element is Networks, the same name the
        /// reply root reads.
        /// </summary>
        [XmlElement("Networks")]        
        public QuickStartNetworks networks { get; set; }
    }

    public class QuickStartNetworksRequestSelect
    {
        
    }    

    public class QuickStartNetworksRequest
    {
        [XmlElement]
        public QuickStartNetworksRequestSelect Select { get; set; }        
    }    
}
