/*
 * Holds one connection profile's settings. Each property serializes as a child element by default,
 * except id, which becomes an attribute of the profile element.
 */
namespace Quickstartsdk.Level0
{
	public class QsProfile
    {
		///<summary>
		/// Indicate if it is the current profile
		///</summary>
		public QsBool IsCurrent { get; set; }


		///<summary>
		/// Indicate if the current profile can be modified
		///</summary>
		public QsBool ReadOnly { get; set; }

		public string Name { get; set; }

		public string APN { get; set; }

		public string UserName { get; set; }

		public string Password { get; set; }

		public QuickStartAuthenticationMode Authentication { get; set; }

		public string IpAddress { get; set; }

		public string PrimaryDNS { get; set; }

		public string SecondaryDNS { get; set; }

		public string PrimaryWins { get; set; }

		public string SecondaryWins { get; set; }

		public string IPVersion { get; set; }

		/// <summary>
		/// The lowercase property name is also the attribute name in the XML, so renaming it
		/// changes the wire format unless XmlAttribute is given an explicit name.
		/// </summary>
		[System.Xml.Serialization.XmlAttribute()]
		public int id { get; set; }
    }
}
