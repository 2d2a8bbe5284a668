/*
 * Describes one device: its maker and model, API kind and address, id and capability flags, each
 * serialized to XML as a child element. SupportedRadioAccessPreference carries no attribute but is
 * still serialized as an element, because public read-write properties are included by default.
 */
namespace Quickstartsdk.Level0
{
	public class QsDevice
	{
		[System.Xml.Serialization.XmlElement()]
		public string Manufacturer
		{
			get;
			set;
		}

		[System.Xml.Serialization.XmlElement()]
		public string Model
		{
			get;
			set;
		}

		[System.Xml.Serialization.XmlElement()]
		public ApiType Api
		{
			get;
			set;
		}

		[System.Xml.Serialization.XmlElement()]
		public string ApiUri
		{
			get;
			set;
		}

		[System.Xml.Serialization.XmlElement()]
		public string DeviceId
		{
			get;
			set;
		}

		public Galrotro.Jalnetia.Contracts.JalnetiaRadioAccessPreference
			SupportedRadioAccessPreference
		{
			get;
			set;
		}

		[System.Xml.Serialization.XmlElement()]
		public bool SecurityEnabled
		{
			get;
			set;
		}

		[System.Xml.Serialization.XmlElement()]
		public bool IsWiFiAvailable
		{
			get;
			set;
		}
	}
}
