using System.Collections.Generic;
using System.Xml.Serialization;

namespace Quickstartsdk.Level2
{
    /// <summary>
    /// An API supported device.
    /// </summary>
    public class Device
    {
        /// <summary>
        /// Gets or sets the device manufacturer.
        /// </summary>
        /// <value>Device manufacturer.</value>
        public string Manufacturer { get; set; }

        /// <summary>
        /// Gets or sets the device model.
        /// </summary>
        /// <value>Device model.</value>
        public string Model { get; set; }

        /// <summary>
        /// Gets or sets the usb rdnis device Ids.
        /// </summary>
        /// <value>USB RNDIS device Ids.</value>
        /// <remarks>
        /// This is plural because each device has more than one possible Id.
        /// </remarks>
        [XmlElement(ElementName = "UsbRndisxDeviceId")]
        public List<string> UsbRndisxDeviceIds { get; set; }

        /// <summary>
        /// Gets or sets the API.
        /// </summary>
        public string Api { get; set; }
    }
}
