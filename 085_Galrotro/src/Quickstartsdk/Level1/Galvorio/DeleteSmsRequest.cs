namespace Quickstartsdk.Level1.Galvorio
{
	using System;
	using System.Xml.Serialization;

	/// <summary>
	/// Delete SMS request
	/// </summary>
	[XmlRoot(ElementName = "request")]
	public class DeleteSmsRequest
	{
		/// <summary>
		/// Gets or sets the index
		/// </summary>
		[XmlElement]
		public string[] Index { get; set; }

		/// <summary>
		/// Gets or sets the session token
		/// </summary>
		[XmlElement(ElementName = "token")]
		public string Token { get; set; }		
	}
}
