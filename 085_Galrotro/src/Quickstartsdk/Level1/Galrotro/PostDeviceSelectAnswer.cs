using System.Xml.Serialization;

namespace Quickstartsdk.Level1.Galrotro
{
    /// <summary>
    /// This class represents all answer elements.
    /// </summary>
    // ReSharper disable InconsistentNaming
    // ReSharper disable MemberHidesStaticFromOuterClass
    [XmlRoot(ElementName = "QuickStart")]
    public class PostDeviceSelectAnswer
    {
        /// <summary>
        /// Gets or sets the version.
        /// </summary>
        public string Version { get; set; }

        /// <summary>
        /// Gets or sets the device.
        /// </summary>
        public PostDeviceSelectDevice Device { get; set; }
    }

    /// <summary>
    /// This class represents the "Device" element.
    /// </summary>
    public class PostDeviceSelectDevice
    {
        /// <summary>
        /// Gets or sets the response.
        /// </summary>
        public PostDeviceSelectResponse Response { get; set; }
    }

    /// <summary>
    /// This class represents the "Response" element.
    /// </summary>
    public class PostDeviceSelectResponse
    {
        /// <summary>
        /// Gets or sets the select.
        /// </summary>
        public PostDeviceSelectSelect Select { get; set; }
    }

    /// <summary>
    /// This class represents the "Select" element.
    /// </summary>
    public class PostDeviceSelectSelect
    {
        /// <summary>
        /// Gets or sets the model.
        /// </summary>
        public string Model { get; set; }

        /// <summary>
        /// Gets or sets the imei.
        /// </summary>
        public string Imei { get; set; }

        /// <summary>
        /// Gets or sets the fwVersion.
        /// </summary>
        public string FwVersion { get; set; }
    }
}
