/*
 * Holds phone numbers, each serialized as its own repeated Phone element with no wrapping array
 * element.
 */
namespace Quickstartsdk.Level0
{
	public class PhoneList
	{
		[System.Xml.Serialization.XmlElement()]
		public string[] Phone
		{
			get;
			set;
		}
	}
}
