namespace Quickstartsdk.Level1.Galvorio
{
	using System.Xml.Serialization;

	/// <summary>
	/// Query currently selected operator information message
	/// </summary>
	[XmlRoot(ElementName = "response")]
	public class QueryPlmnListResponse
	{           
        /// <summary>
        /// Gets or sets the wrapped data
        /// </summary>
        [XmlArray]
        public Network[] Networks { get; set; }
	}
}
