/*
 * Driver details behind the driver-info interface; the name, version and class all start as empty
 * strings instead of null.
 */
using System;
using Galrotro.Jalnetia.Contracts;

namespace CommonObjects.Level0
{
	internal class DriverInfo : IJalnetiaDriverInfo
	{
		public String FriendlyName { get; set; }
		public String Version { get; set; }
		public String Class { get; set; }

		internal DriverInfo()
		{
			this.Class = String.Empty;
			this.FriendlyName = String.Empty;
			this.Version = String.Empty;
		}
	}
}
