/*
 * Describes the reply to the network-list query, nested as Networks, then Response, then Select,
 * then the networks. QuickStartNetworks is shared with the request side, which fills Request.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Galrotro.Jalnetia.Quickstartsdk.QuickStartGalrotroApi
{
    [XmlRoot("QuickStart")]
    public class VfQuickStartNetworksResponseSelect
    {
        [XmlElement("Networks")]        
        public QuickStartNetworks networks { get; set; }
    }

    public class QuickStartNetworksResponseSelect
    {
        /// <summary>
        /// There is no wrapper element: each repeated Network element under Select becomes one list
        /// entry, in document order.
        /// </summary>
        [XmlElement("Network")]  
        public List<Network> availableNetworks { get; set; }
    }

    public class QuickStartNetworks
    {
        [XmlElement]
        public QuickStartNetworksRequest Request { get; set; }

        [XmlElement]
        public QuickStartNetworksResponse Response { get; set; }
    }

    public class QuickStartNetworksResponse
    {
        [XmlElement]
        public QuickStartNetworksResponseSelect Select { get; set; }        
    }
}
