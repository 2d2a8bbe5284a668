namespace Quickstartsdk.Level1.Galvorio
{
	using System.Xml.Serialization;

	/// <summary>
	/// Query registered network information response message
	/// </summary>
	[XmlRoot(ElementName = "response")]
	public class QueryRegisteredNetworkInformationResponse
	{
		/// <summary>
		/// Gets or sets the registration state
		/// </summary>
		[XmlElement]
		public string State { get; set; }

		/// <summary>
		/// Gets or sets the full operator name
		/// </summary>
		[XmlElement]
		public string FullName { get; set; }

		/// <summary>
		/// Gets or sets the short operator name
		/// </summary>
		[XmlElement]
		public string ShortName { get; set; }

		/// <summary>
		/// Gets or sets the numeric operator code
		/// </summary>
		[XmlElement]
		public string Numeric { get; set; }

		/// <summary>
		/// Gets or sets the radio access technology
		/// </summary>
		[XmlElement]
		public string Rat { get; set; }
	}
}
