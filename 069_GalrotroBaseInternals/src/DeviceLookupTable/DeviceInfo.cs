using System;
using System.Collections.Generic;
using Galrotro.Base.Contracts;

namespace Galrotro.Base.Internals.DeviceLookupTable
{
	/// <summary>
	/// Implementation of IL0DeviceInfo: one device of the lookup table with its extra information
	/// and the support options of the libraries that can drive it.
	/// </summary>
	internal class DeviceInfo : IL0DeviceInfo
	{
		private readonly List<DeviceSupportOption> supportOptions;

		/// <summary>
		/// Gets the device manufacturer.
		/// </summary>
		public string Manufacturer { get; private set; }

		/// <summary>
		/// Gets the reference of the device.
		/// </summary>
		public string Reference { get; private set; }

		/// <summary>
		/// Gets the extra information of the device; a device without any gets the defaults.
		/// </summary>
		public IL0DeviceExtraInformation ExtraInformation { get; private set; }

		/// <summary>
		/// Copies the support options to the given list after clearing it.
		/// </summary>
		public void GetSupportOptions(IList<IL0DeviceSupportOption> supportOptions)
		{
			if (supportOptions == null)
			{
				throw new ArgumentNullException("supportOptions");
			}
			supportOptions.Clear();
			foreach (DeviceSupportOption supportOption in this.supportOptions)
			{
				supportOptions.Add(supportOption);
			}
		}

		internal void AddSupportOption(DeviceSupportOption supportOption)
		{
			this.supportOptions.Add(supportOption);
		}

		internal DeviceInfo(string manufacturer, string reference, DeviceExtraInformation extraInformation)
		{
			this.Manufacturer = manufacturer;
			this.Reference = reference;
			this.ExtraInformation = extraInformation;
			this.supportOptions = new List<DeviceSupportOption>();
		}
	}
}
