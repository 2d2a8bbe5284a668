using System.Xml.Serialization;

namespace Quickstartsdk.Level1.Galrotro
{
    /// <summary>
    /// This class represents all answer elements.
    /// </summary>
    // ReSharper disable InconsistentNaming
    // ReSharper disable MemberHidesStaticFromOuterClass
    [XmlRoot(ElementName = "QuickStart")]
    public class PostDeviceDisconnectAnswer
    {
        /// <summary>
        /// Gets or sets the device.
        /// </summary>
        public PostDeviceDisconnectDevice Device { get; set; }
    }

    /// <summary>
    /// This class represents the "Device" element.
    /// </summary>
    public class PostDeviceDisconnectDevice
    {
        /// <summary>
        /// Gets or sets the response.
        /// </summary>
        public PostDeviceDisconnectResponse Response { get; set; }
    }

    /// <summary>
    /// This class represents the "Response" element.
    /// </summary>
    public class PostDeviceDisconnectResponse
    {
        /// <summary>
        /// Gets or sets the disconnect.
        /// </summary>
        public string Disconnect { get; set; }
    }
}
