using System.Xml.Serialization;

namespace Quickstartsdk.Level1.Galrotro
{
    /// <summary>
    /// This class represents all answer elements.
    /// </summary>
    // ReSharper disable InconsistentNaming
    // ReSharper disable MemberHidesStaticFromOuterClass
    [XmlRoot(ElementName = "QuickStart")]
    public class PostDeviceConnectAnswer
    {
        /// <summary>
        /// Gets or sets the device.
        /// </summary>
        public PostDeviceConnectDevice Device { get; set; }
    }

    /// <summary>
    /// This class represents the "Device" element.
    /// </summary>
    public class PostDeviceConnectDevice
    {
        /// <summary>
        /// Gets or sets the response.
        /// </summary>
        public PostDeviceConnectResponse Response { get; set; }
    }

    /// <summary>
    /// This class represents the "Response" element.
    /// </summary>
    public class PostDeviceConnectResponse
    {
        /// <summary>
        /// Gets or sets the connect.
        /// </summary>
        public string Connect { get; set; }
    }
}
