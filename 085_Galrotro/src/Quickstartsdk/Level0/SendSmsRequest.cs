namespace Quickstartsdk.Level0
{
	using System;
	using System.Xml.Serialization;

	#region Send SMS request

	/// <summary>
	/// Send SMS request message
	/// </summary>
	[XmlRoot(ElementName = "request")]
	public class SendSmsRequest
	{
		/// <summary>
		/// Gets or sets the index
		/// </summary>
		[XmlElement]
		public string Index { get; set; }

		/// <summary>
		/// Gets or sets the list of recipient phone numbers structure
		/// </summary>
		[XmlElement]
		public PhoneList Phones { get; set; }

		/// <summary>
		/// Gets or sets the SCA field
		/// </summary>
		[XmlElement]
		public string Sca { get; set; }

		/// <summary>
		/// Gets or sets the content of the SMS
		/// </summary>
		[XmlElement]
		public string Content { get; set; }

		/// <summary>
		/// Gets or sets the length
		/// </summary>
		[XmlElement]
		public string Length { get; set; }

		/// <summary>
		/// Gets or sets the reserved value
		/// </summary>
		[XmlElement]
		public string Reserved { get; set; }

		/// <summary>
		/// Gets or sets the date
		/// </summary>
		[XmlElement]
		public string Date { get; set; }

		/// <summary>
		/// Gets or sets the session token
		/// </summary>
		[XmlElement(ElementName = "token")]
		public string Token { get; set; }
	}

	#endregion
}
