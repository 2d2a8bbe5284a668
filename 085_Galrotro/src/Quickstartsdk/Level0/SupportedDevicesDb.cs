/*
 * Root of an XML list of QsDevice entries, each placed inside a devicesDb array element.
 */
using System.Collections.Generic;

namespace Quickstartsdk.Level0
{
	[System.Xml.Serialization.XmlRootAttribute("SupportedDevicesDb")]
	public class SupportedDevicesDb
	{
		[System.Xml.Serialization.XmlArray()]
		public List<QsDevice> devicesDb
		{
			get;
			set;
		}
	}
}
