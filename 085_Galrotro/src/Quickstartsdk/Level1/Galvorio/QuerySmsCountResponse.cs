namespace Quickstartsdk.Level1.Galvorio
{
	using System.Xml.Serialization;

	/// <summary>
	/// Query SMS count response message
	/// </summary>
	[XmlRoot(ElementName = "response")]
	public class QuerySmsCountResponse
	{
		/// <summary>
		/// Gets or sets the count of the unread SMS messages on the local memory
		/// </summary>
		[XmlElement]
		public string LocalUnread { get; set; }

		/// <summary>
		/// Gets or sets the count of the inbox SMS messages on the local memory
		/// </summary>
		[XmlElement]
		public string LocalInbox { get; set; }

		/// <summary>
		/// Gets or sets the count of the outbox SMS messages on the local memory
		/// </summary>
		[XmlElement]
		public string LocalOutbox { get; set; }

		/// <summary>
		/// Gets or sets the count of the draft SMS messages on the local memory
		/// </summary>
		[XmlElement]
		public string LocalDraft { get; set; }

		/// <summary>
		/// Gets or sets the count of the deleted SMS messages on the local memory
		/// </summary>
		[XmlElement]
		public string LocalDeleted { get; set; }

		/// <summary>
		/// Gets or sets the count of the unread SMS messages on the SIM card
		/// </summary>
		[XmlElement]
		public string SimUnread { get; set; }

		/// <summary>
		/// Gets or sets the count of the inbox SMS messages on the SIM card
		/// </summary>
		[XmlElement]
		public string SimInbox { get; set; }

		/// <summary>
		/// Gets or sets the count of the outbox SMS messages on the SIM card
		/// </summary>
		[XmlElement]
		public string SimOutbox { get; set; }

		/// <summary>
		/// Gets or sets the count of the draft SMS messages on the SIM card
		/// </summary>
		[XmlElement]
		public string SimDraft { get; set; }

		/// <summary>
		/// Gets or sets the count of the deleted SMS messages on the SIM card
		/// </summary>
		[XmlElement]
		public string SimDeleted { get; set; }

		/// <summary>
		/// Gets or sets the count of the maximum amount of the SMS messages on the SIM card
		/// </summary>
		[XmlElement]
		public string SimMax { get; set; }

        /// <summary>
        /// Gets or sets the Max SMS count value
        /// </summary>
        public string LocalMax { get; set; }
	}
}
