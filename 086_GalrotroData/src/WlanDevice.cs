/*
 * Represents one WLAN device by Guid and name, with its profiles serialized as repeated
 * WlanProfile elements. The name indexer finds a profile by exact, case-sensitive match.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;
using System.Xml.Serialization;

namespace Galrotro.Data
{
	[Serializable]
	[ComVisible(false)]
	public class WlanDevice
	{
		/// <summary>
		/// For serialization
		/// </summary>
		public WlanDevice() : this(Guid.NewGuid(), string.Empty)
		{
		}

		public WlanDevice(Guid id, string name)
		{
			// A null name is rejected, but an empty name is accepted, which is what the
			// parameterless constructor passes.
			if (name == null) throw new ArgumentNullException("name");
			Id = id;
			Name = name;
			ProfileList = new List<WlanProfile>();
		}

		[XmlElement("WlanProfile", typeof (WlanProfile))]
		public List<WlanProfile> ProfileList { get; set; }

		[XmlIgnore]
		public WlanProfile this[string name]
		{
			get
			{
				if (name == null) throw new ArgumentNullException("name");
				foreach (WlanProfile profile in ProfileList)
				{
					// The first match in list order wins, so with duplicate names the later
					// profiles are never returned here; no match returns null.
					if (profile.Name == name) return profile;
				}
				return null;
			}
		}

		[XmlAttribute("Id")]
		public Guid Id { get; set; }

		[XmlAttribute("Name")]
		public string Name { get; set; }

		public override string ToString()
		{
			var sb = new StringBuilder(200);
			// Writes a header line with name and Id, then one line for each profile.
			sb.Append("WlanDevice:Name=").Append(Name).Append(";Id=").AppendLine(Id.ToString());
			foreach (WlanProfile wlan in ProfileList)
			{
				sb.AppendLine(wlan.ToString());
			}
			return sb.ToString();
		}
	}
}
