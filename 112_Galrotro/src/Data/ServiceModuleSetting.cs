/*
 * Display options for one service type: whether throughput and volume are shown, both true by
 * default, with the type None, all written as XML attributes.
 */
using System;
using System.Xml.Serialization;
using Galrotro.Common;

namespace Galrotro.Data
{
	public class ServiceModuleSetting
	{
		public ServiceModuleSetting()
		{
			ShowThroughput = true;
			ShowVolume = true;
			ServiceType = ServiceType.None;
		}

		[XmlAttribute("ShowThroughput")]
		public Boolean ShowThroughput{ get; set; }

		[XmlAttribute("ShowVolume")]
		public Boolean ShowVolume { get; set; }

		[XmlAttribute("ServiceType")]
		public ServiceType ServiceType { get; set; }

		public override string ToString()
		{
			return " ServiceModuleSetting ServiceType=" + ServiceType + "; ShowThroughput=" + FormatHandler.TF(ShowThroughput) + "; ShowVolume=" + FormatHandler.TF(ShowVolume) + Environment.NewLine;
		}
	}
}
