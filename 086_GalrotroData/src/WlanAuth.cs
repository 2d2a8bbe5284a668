/*
 * Base data for WLAN authentication that records the scheme in an Authentication XML attribute;
 * subclasses such as WISPrData pass their scheme to the base constructor.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Xml.Serialization;

namespace Galrotro.Data
{
	[Serializable]
	[ComVisible(false)]
	[TypeConverter(typeof (ExpandableObjectConverter))]
	public class WlanAuth
	{
		/// <summary>
		/// Constructor for serialization
		/// </summary>
		public WlanAuth()
			: this(WlanAuthentication.None)
		{
		}

		/// <summary>
		/// The parameterless constructor passes None, so XML without the attribute deserializes as
		/// None.
		/// </summary>
		public WlanAuth(WlanAuthentication wlanAuthentication)
		{
			Authentication = wlanAuthentication;
		}

		[XmlAttribute("Authentication")]
		public WlanAuthentication Authentication { get; set; }

		public override string ToString()
		{
			return "Authentication="+Authentication;
		}
	}
}
