namespace Quickstartsdk.Level1.Galvorio
{
	using System.Xml.Serialization;

	/// <summary>
	/// Query basic device information response message
	/// </summary>
	[XmlRoot(ElementName = "response")]
	public class QueryDeviceInformationResponse
	{		
		/// <summary>
		/// Gets or sets the device name
		/// </summary>
		[XmlElement]
		public string DeviceName { get; set; }

		/// <summary>
		/// Gets or sets the device serial number
		/// </summary>
		[XmlElement]
		public string SerialNumber { get; set; }

		/// <summary>
		/// Gets or sets the IMEI code of the device
		/// </summary>
		[XmlElement]
		public string Imei { get; set; }

		/// <summary>
		/// Gets or sets the IMSI code of the device
		/// </summary>
		[XmlElement]
		public string Imsi { get; set; }

		/// <summary>
		/// Gets or sets the ICCID code of the device
		/// </summary>
		[XmlElement]
		public string Iccid { get; set; }

		/// <summary>
		/// Gets or sets the MSISDN of the device
		/// </summary>
		[XmlElement]
		public string Msisdn { get; set; }

		/// <summary>
		/// Gets or sets the hardware version of the device
		/// </summary>
		[XmlElement]
		public string HardwareVersion { get; set; }

		/// <summary>
		/// Gets or sets the software version of the device
		/// </summary>
		[XmlElement]
		public string SoftwareVersion { get; set; }

		/// <summary>
		/// Gets or sets the web UI version of the device
		/// </summary>
		[XmlElement]
		public string WebUIVersion { get; set; }

		/// <summary>
		/// Gets or sets the uptime of the device
		/// </summary>
		[XmlElement]
		public string Uptime { get; set; }

		/// <summary>
		/// Gets or sets the first device's MAC-address
		/// </summary>
		[XmlElement]
		public string MacAddress1 { get; set; }

		/// <summary>
		/// Gets or sets the second device's MAC-address
		/// </summary>
		[XmlElement]
		public string MacAddress2 { get; set; }

		/// <summary>
		/// Gets or sets the Product family field value
		/// </summary>
		[XmlElement]
		public string ProductFamily { get; set; }

		/// <summary>
		/// Gets or sets the Classify field value
		/// </summary>
		[XmlElement]
		public string Classify { get; set; }
	}
}
