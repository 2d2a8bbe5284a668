/*
 * Wraps the list of preferred WLANs that XML stores as repeated PreferredWlan elements, lets
 * callers iterate it directly and prints one entry per line.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml.Serialization;

namespace Galrotro.Data
{
	[Serializable]
	[System.ComponentModel.TypeConverter(typeof(System.ComponentModel.ExpandableObjectConverter))]
	public class PreferredWlans 
	{
		public PreferredWlans()
		{
			PreferredWlan = new List<PreferredWlan>();
		}

		[XmlElement("PreferredWlan", typeof(PreferredWlan))]
		public List<PreferredWlan> PreferredWlan { get; set; }

		/// <summary>
		/// A public GetEnumerator is enough for foreach over this object without implementing
		/// IEnumerable.
		/// </summary>
		public IEnumerator<PreferredWlan> GetEnumerator()
		{
			foreach (PreferredWlan wlanProfileXml in PreferredWlan)
			{
				yield return wlanProfileXml;
			}
		}

		public override string ToString()
		{
			// Any exception, for example from a null list, is returned as text instead of thrown.
			try
			{
				StringBuilder re = new StringBuilder(400);
				foreach (PreferredWlan wlanProfileXml in PreferredWlan)
				{
					re.AppendLine(wlanProfileXml.ToString());
				}
				return re.ToString();
			}
			catch (Exception e)
			{
				return "ToString=" + e.ToString();
			}
		}
	}
}
