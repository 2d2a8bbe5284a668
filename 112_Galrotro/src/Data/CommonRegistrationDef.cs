/*
 * Holds a serializable registration setting: an enabled flag written as an XML attribute, a
 * feedback flag and an optional link, which default to off, off and null.
 */
using System;
using System.Windows.Forms;
using System.Xml.Serialization;

namespace Galrotro.Data
{
	[Serializable]
	public class CommonRegistrationDef
	{
		public CommonRegistrationDef()
		{
			Enabled = false;
			Feedback = false;
			RegistrationLink= null;
		}
		
		[XmlAttribute("Enabled")]
		public  Boolean Enabled { get; set; }
		public  string RegistrationLink { get; set; }
		public  Boolean Feedback { get; set; }

		public override string ToString()
		{
			// Each part ends with a line break, and the link part is left out entirely while
			// RegistrationLink is null.
			return "Enabled=" + Enabled.ToString() + Environment.NewLine + ";Feedback=" + Feedback.ToString() + Environment.NewLine + (RegistrationLink != null ? ";RegistrationLink=" + RegistrationLink.ToString() + Environment.NewLine : String.Empty);
		}
	}
}
