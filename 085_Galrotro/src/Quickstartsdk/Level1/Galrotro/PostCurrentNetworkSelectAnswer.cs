using System.Xml.Serialization;

namespace Quickstartsdk.Level1.Galrotro
{
    /// <summary>
    /// This class represents all answer elements.
    /// </summary>
    [XmlRoot(ElementName = "QuickStart")]
    public class PostCurrentNetworkSelectAnswer
    {
        /// <summary>
        /// Gets or sets the CurrentNetwork.
        /// </summary>
        public PostCurrentNetworkSelectCurrentNetwork CurrentNetwork { get; set; }
    }

    /// <summary>
    /// This class represents the "CurrentNetwork" element.
    /// </summary>
    public class PostCurrentNetworkSelectCurrentNetwork
    {
        /// <summary>
        /// Gets or sets the response.
        /// </summary>
        public PostCurrentNetworkSelectResponse Response { get; set; }
    }


	/// <summary>
	/// This class represents the "Network" element.
	/// </summary>
	public class PostCurrentNetworkSelectNetwork
	{
	    /// <summary>
	    /// Gets or sets the OperatorFullName.
	    /// </summary>
	    public string OperatorFullName { get; set; }

	    /// <summary>
	    /// Gets or sets the Plmn.
	    /// </summary>
	    [XmlElement(ElementName = "PLMN")]
	    public string Plmn { get; set; }

		/// <summary>
		/// Gets or sets the Bearer.
		/// </summary>
		public string Bearer { get; set; }

        /// <summary>
        /// Gets or sets the Lac.
        /// </summary>
        [XmlElement(ElementName = "LAC")]
        public string Lac { get; set; }

        /// <summary>
        /// Gets or sets the CellId.
        /// </summary>
        [XmlElement(ElementName = "CellID")]
        public string CellId { get; set; }

		/// <summary>
		/// Gets or sets the RncId.
		/// </summary>
		[XmlElement(ElementName = "RncID")]
		public string RncId { get; set; }

		/// <summary>
		/// Gets or sets the NetworkRegistrationState.
		/// </summary>
		public string NetworkRegistrationState { get; set; }

		/// <summary>
		/// Gets or sets the ConnectionState.
		/// </summary>
		public string ConnectionState { get; set; }

		/// <summary>
		/// Gets or sets the Roaming.
		/// </summary>
		public string Roaming { get; set; }

		/// <summary>
		/// Gets or sets the SignalStrength.
		/// </summary>
		public string SignalStrength { get; set; }

		/// <summary>
		/// Gets or sets the ConnectFailureReason.
		/// </summary>
		public string ConnectFailureReason { get; set; }

		/// <summary>
		/// Gets or sets the SorScenario.
		/// </summary>
		[XmlElement(ElementName = "SORScenario")]
		public string SorScenario { get; set; }

		/// <summary>
		/// Gets or sets the bytes received in the connection (the element name as the modem sends it).
		/// </summary>
		public ulong DataTransfetBytesDownload { get; set; }

		/// <summary>
		/// Gets or sets the bytes sent in the connection (the element name as the modem sends it).
		/// </summary>
		public ulong DataTransfetBytesUpload { get; set; }
	}

    /// <summary>
    /// This class represents the "Response" element.
    /// </summary>
    public class PostCurrentNetworkSelectResponse
    {
        /// <summary>
        /// Gets or sets the Select.
        /// </summary>
        public PostCurrentNetworkSelectSelect Select { get; set; }
    }

    /// <summary>
    /// This class represents the "Select" element.
    /// </summary>
    public class PostCurrentNetworkSelectSelect
    {
        /// <summary>
        /// Gets or sets the Network.
        /// </summary>
        public PostCurrentNetworkSelectNetwork Network { get; set; }
    }
}
