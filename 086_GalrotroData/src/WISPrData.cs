/*
 * Describes WISPr authentication for a WLAN as a login plus the expected server certificate, on
 * top of the base class's Authentication attribute. The constructors always create a
 * ServerCertificateData, but the public setter can replace it with null.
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
	public class WISPrData : WlanAuth
	{
		/// <summary>
		/// Constructor for serialization
		/// </summary>
		public WISPrData()
			: this(string.Empty, string.Empty, string.Empty)
		{
		}

		public WISPrData(string login, string fingerprint, string publicKey)
			: base(WlanAuthentication.WISPr)
		{
			Login = login;
			// Callers pass plain strings, and the fingerprint and public key are wrapped into a
			// certificate object here.
			ServerCertificate = new ServerCertificateData(fingerprint, publicKey);
		}

		[XmlAttribute("Login")]
		public string Login { get; set; }

		[XmlElement(ElementName = "ServerCertificate", Type = typeof (ServerCertificateData))]
		public ServerCertificateData ServerCertificate { get; set; }

		public override string ToString()
		{
			// Without a certificate the Cert part is left out; both forms end with a newline.
			if (ServerCertificate != null)
			{
				return "Login=" + Login + ";" + "Cert=" + ServerCertificate + Environment.NewLine;
			}
			return "Login=" + Login + Environment.NewLine;
		}
	}
}
