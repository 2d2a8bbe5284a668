/*
 * Carries a server certificate's fingerprint and public key as two strings, written as XML
 * attributes and shown as an expandable property in designers. Neither value is checked here, so
 * either may be empty or null.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;

namespace Galrotro.Data
{
	[Serializable]
	[TypeConverter(typeof (ExpandableObjectConverter))]
	public class ServerCertificateData
	{
		[XmlAttribute("Fingerprint")]
		public string Fingerprint { get; set; }

		[XmlAttribute("PublicKey")]
		public string PublicKey { get; set; }

		public ServerCertificateData()
			: this(string.Empty, string.Empty)
		{
		}

		public ServerCertificateData(string fingerprint, string publicKey)
		{
			Fingerprint = fingerprint;
			PublicKey = publicKey;
		}

		public override string ToString()
		{
			return "Fingerprint=" + Fingerprint + ";PublicKey=" + PublicKey;
		}
	}
}
