/*
 * Defines the XML wrappers, rooted at "QuickStart", for asking a device to search for available
 * networks and for reading its answer.
 */
using System.Xml.Serialization;

namespace Galrotro.Jalnetia.Quickstartsdk.QuickStartGalrotroApi
{
    [XmlRoot(ElementName = "QuickStart")]
    public class VfQuickStartNetworksRequestSearchAvailableNetworks
    {
        /// <summary>
        /// Creates the Networks, Request and SearchAvailableNetworks objects up front, so a new
        /// request is complete as soon as it exists and needs no further setup before
        /// serialization.
        /// </summary>
        public VfQuickStartNetworksRequestSearchAvailableNetworks()
        {
            networks           = new QuickStartNetworks();
            networks.Request   = new QuickStartNetworksRequest();
            networks.Request.SearchAvailableNetworks = new QuickStartNetworksRequestSearchAvailableNetworks();
         }

        [XmlElement(ElementName = "Networks")]
        public QuickStartNetworks networks { get; set; }
    }

    public class QuickStartNetworksRequestSearchAvailableNetworks
    {
        public QuickStartNetworksRequestSearchAvailableNetworks ()
        {
        }
    }

    [XmlRoot(ElementName = "QuickStart")]
    public class VfQuickStartNetworksResponseSearchAvailableNetworks
    {
        /// <summary>
        /// Stays null when the reply has no Networks element, since no constructor fills it.
        /// </summary>
        [XmlElement(ElementName = "Networks")]
        public QuickStartNetworks networks { get; set; }
    }

    public class QuickStartNetworksResponseSearchAvailableNetworks
    {
        public QuickStartNetworksResponseSearchAvailableNetworks()
        {
        }
    }
}
