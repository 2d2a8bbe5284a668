/*
 * Geographic fix behind the position interface: latitude, longitude, altitude and satellite count,
 * all starting at zero. Location extends it.
 */
using System;
using Galrotro.Jalnetia.Contracts;

namespace CommonObjects.Level0
{
	internal class Position : IJalnetiaPosition
	{
		public Double Latitude { get; set; }
		public Double Longitude { get; set; }
		public Double Altitude { get; set; }
		public Int32 NumberOfSatellites { get; set; }

		internal Position()
		{
			this.Altitude = 0;
			this.Latitude = 0;
			this.Longitude = 0;
			this.NumberOfSatellites = 0;
		}
	}
}
