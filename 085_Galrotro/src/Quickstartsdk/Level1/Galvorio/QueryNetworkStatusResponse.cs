/*
 * Maps a reply whose root element is named response onto string properties, one child element
 * each, named exactly as the properties. Values stay as text, so numbers such as SignalStrength or
 * BatteryLevel must be parsed by the caller. A missing element leaves its property null.
 */
using System.Xml.Serialization;

namespace Quickstartsdk.Level1.Galvorio
{
	[XmlRoot(ElementName = "response")]
	public class QueryNetworkStatusResponse
	{
		[XmlElement()]
		public string ConnectionStatus
		{
			get;
			set;
		}

		[XmlElement()]
		public string SignalStrength
		{
			get;
			set;
		}

		[XmlElement()]
		public string CurrentNetworkType
		{
			get;
			set;
		}

		[XmlElement()]
		public string CurrentServiceDomain
		{
			get;
			set;
		}

		[XmlElement()]
		public string RoamingStatus
		{
			get;
			set;
		}

		[XmlElement()]
		public string BatteryStatus
		{
			get;
			set;
		}

		[XmlElement()]
		public string BatteryLevel
		{
			get;
			set;
		}

		[XmlElement()]
		public string SimlockStatus
		{
			get;
			set;
		}

		[XmlElement()]
		public string WanIPAddress
		{
			get;
			set;
		}

		[XmlElement()]
		public string PrimaryDns
		{
			get;
			set;
		}

		/// <summary>
		/// Element matching is case-sensitive and exact, so this property is filled only by an
		/// element spelled SecundaryDns.
		/// </summary>
		[XmlElement()]
		public string SecundaryDns
		{
			get;
			set;
		}

		[XmlElement()]
		public string CurrentWifiUser
		{
			get;
			set;
		}

		[XmlElement()]
		public string TotalWifiUser
		{
			get;
			set;
		}

		[XmlElement()]
		public string ServiceStatus
		{
			get;
			set;
		}

		[XmlElement()]
		public string SimStatus
		{
			get;
			set;
		}

		[XmlElement()]
		public string WifiStatus
		{
			get;
			set;
		}
	}
}
