/*
 * Builds the request body that asks the device for its current network. The root's constructor
 * fills the chain CurrentNetwork, Request and Select, ending in an empty Select, so a fresh
 * instance serializes to the full request with no further setup. The Response and Update branches
 * stay null and are not written.
 */
using System.Xml.Serialization;

namespace Galrotro.Jalnetia.Quickstartsdk.QuickStartGalrotroApi
{
    [XmlRoot("QuickStart")]
    public class VfQuickStartCurrentNetworkRequestSelect
    {
        public VfQuickStartCurrentNetworkRequestSelect()
        {
            CurrentNetwork = new QuickStartCurrentNetwork();                        
            CurrentNetwork.Request = new QuickStartCurrentNetworkRequest();
            CurrentNetwork.Request.Select = new QuickStartCurrentNetworkRequestSelect();            
        }

        [XmlElement("CurrentNetwork")]
        public QuickStartCurrentNetwork CurrentNetwork { get; set; }

    }

    public class QuickStartCurrentNetwork
    {
        [XmlElement]
        public QuickStartCurrentNetworkRequest Request { get; set; }

        [XmlElement]
        public QuickStartCurrentNetworkResponse Response { get; set; }
    }

    public class QuickStartCurrentNetworkRequest
    {
        [XmlElement]
        public QuickStartCurrentNetworkRequestSelect Select { get; set; }

        [XmlElement]
        public QuickStartCurrentNetworkRequestUpdate Update { get; set; }
    }

    public class QuickStartCurrentNetworkResponse
    {
        [XmlElement]
        public QuickStartCurrentNetworkResponseSelect Select { get; set; }

        [XmlElement]
        public QuickStartCurrentNetworkResponseUpdate Update { get; set; }
    }

    /// <summary>
    /// Has no members, so it serializes as an empty Select element.
    /// </summary>
    public class QuickStartCurrentNetworkRequestSelect
    {

    }

    public class QuickStartCurrentNetworkRequestUpdate
    {
        /// <summary>
        /// Unlike the other properties here, this has no XmlElement attribute, but the serializer
        /// still writes it as an element named Network by default.
        /// </summary>
        public Network Network { get; set; }
    }

    
}
