/*
 * Identity record for one device, exposed through the description interface. Every text field
 * starts as an empty string rather than null, and an empty DeviceInstanceId is rejected by
 * CallbackParameterChecker.
 */
using System;
using Galrotro.Jalnetia.Contracts;

namespace CommonObjects.Level0
{
	internal class DeviceDescription : IJalnetiaDeviceDescription
	{
		public String DeviceInstanceId { get; set; }
		public String FriendlyName { get; set; }
		public String Imei { get; set; }
		public String Manufacturer { get; set; }
		public String Model { get; set; }

		internal DeviceDescription()
		{
			this.DeviceInstanceId = String.Empty;
			this.FriendlyName = String.Empty;
			this.Imei = String.Empty;
			this.Manufacturer = String.Empty;
			this.Model = String.Empty;
		}
	}
}
