/*
 * Keeps the list of WLAN devices and the Guid of the default device, serialized as repeated
 * WlanDevice elements with a Default attribute. Lookups go by Guid through the indexer. Add
 * creates devices and keeps Ids unique. DefaultId is not checked against the list.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Text;
using System.Xml.Serialization;

namespace Galrotro.Data
{
	[Serializable]
	[ComVisible(false)]
	[TypeConverter(typeof (ExpandableObjectConverter))]
	public sealed class WlanDevices
	{
		public WlanDevices()
		{
			Devices = new List<WlanDevice>();
		}

		[XmlAttribute(AttributeName = "Default")]
		public Guid DefaultId { get; set; }

		[XmlElement("WlanDevice", typeof (WlanDevice))]
		public List<WlanDevice> Devices { get; set; }

		[XmlIgnore]
		public WlanDevice this[Guid id]
		{
			get
			{
				foreach (WlanDevice dev in Devices)
				{
					// Linear search; an unknown Id returns null instead of throwing.
					if (dev.Id == id) return dev;
				}
				return null;
			}
		}

		public WlanDevice Add(Guid id, string name)
		{
			if (name == null) throw new ArgumentNullException("name");

			// The duplicate check runs before anything is created, so a failed Add leaves the list
			// unchanged.
			foreach (WlanDevice dev in Devices)
			{
				if (dev.Id == id)
				{
					throw new InvalidOperationException("WlanDevices.Add: Id=" + id + " already in list!");
				}
			}

			var added = new WlanDevice(id, name);
			Devices.Add(added);
			return added;
		}

		/// <summary>
		/// To be used for debugging
		/// </summary>
		/// <returns></returns>
		public override string ToString()
		{
			var sb = new StringBuilder(240);
			string rc;
			try
			{
				// Any exception while formatting a device is caught, and its text is returned in
				// place of the listing.
				foreach (WlanDevice wlan in Devices)
				{
					sb.AppendLine(wlan.ToString());
				}
				rc = sb.ToString();
			}
			catch (Exception e)
			{
				rc = "WlanDevices:Error=" + e;
			}
			return rc;
		}
	}
}
