using System.Xml.Serialization;

namespace Quickstartsdk.Level1.Galrotro
{
    /// <summary>
    /// This class represents all answer elements.
    /// </summary>
    // ReSharper disable InconsistentNaming
    // ReSharper disable MemberHidesStaticFromOuterClass
    [XmlRoot(ElementName = "QuickStart")]
    public class PostSimSelectAnswer
    {
        /// <summary>
        /// Gets or sets the Sim.
        /// </summary>
        [XmlElement(ElementName = "SIM")]
        public PostSimSelectSim Sim { get; set; }
    }

    /// <summary>
    /// This class represents the "Response" element.
    /// </summary>
    public class PostSimSelectResponse
    {
        /// <summary>
        /// Gets or sets the select.
        /// </summary>
        public PostSimSelectSelect Select { get; set; }
    }

    /// <summary>
    /// This class represents the "Select" element.
    /// </summary>
    public class PostSimSelectSelect
    {
        /// <summary>
        /// Gets or sets the Imsi.
        /// </summary>
        public string Imsi { get; set; }

        /// <summary>
        /// Gets or sets the IccId.
        /// </summary>
        [XmlElement(ElementName = "Iccid")]
        public string IccId { get; set; }

        /// <summary>
        /// Gets or sets the Msisdn.
        /// </summary>
        [XmlElement(ElementName = "MSISDN")]
        public string Msisdn { get; set; }

        /// <summary>
        /// Gets or sets the HomeOperatorId.
        /// </summary>
        [XmlElement(ElementName = "HomeOperatorID")]
        public string HomeOperatorId { get; set; }

        /// <summary>
        /// Gets or sets the SimState.
        /// </summary>
        [XmlElement(ElementName = "SIMstate")]
        public string SimState { get; set; }

        /// <summary>
        /// Gets or sets the PinOperationalState.
        /// </summary>
        public string PinOperationalState { get; set; }

        /// <summary>
        /// Gets or sets the PinRemainingTimes.
        /// </summary>
        public string PinRemainingTimes { get; set; }

        /// <summary>
        /// Gets or sets the PukRemainingTimes.
        /// </summary>
        public string PukRemainingTimes { get; set; }
    }

    /// <summary>
    /// This class represents the "SIM" element.
    /// </summary>
    public class PostSimSelectSim
    {
        /// <summary>
        /// Gets or sets the response.
        /// </summary>
        public PostSimSelectResponse Response { get; set; }
    }
}
