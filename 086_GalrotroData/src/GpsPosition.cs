/*
 * A plain snapshot of a GPS device's state, last event and fix. The constructor starts it as "not
 * present" with zero coordinates and counters, and ToString writes every field on one line.
 */
using System;
using System.Runtime.InteropServices;

namespace Galrotro.Data
{
	/// <summary>
	/// Global Positioning System position data.
	/// This structure is \idata.
	/// </summary>
	[Serializable]
	[ClassInterface(ClassInterfaceType.AutoDispatch)]
	public class GpsPosition
	{
		public GpsDeviceState State { get; set; }
		public GpsDeviceEvent Event { get; set; }
		public double Latitude { get; set; }
		public double Longitude { get; set; }
		public double Altitude { get; set; }
		public int NumberOfSatellites { get; set; }
		public int NumberOfUsers { get; set; }

		public GpsPosition()
		{
			Altitude = 0.0;
			Latitude = 0.0;
			Longitude = 0.0;
			NumberOfSatellites = 0;
			NumberOfUsers = 0;
			// Until a device reports, the state is not present and the event is None, so a zeroed
			// position cannot be mistaken for a real fix.
			this.State = GpsDeviceState.GpsNotPresent;
			this.Event = GpsDeviceEvent.None;
		}

		public override string ToString()
		{
			return "LAT=" + Latitude.ToString() +
				";LONG=" + Longitude.ToString() +
				";ALT=" + Altitude.ToString() +
				";SAT=" + NumberOfSatellites.ToString() +
				";STATE=" + this.State.ToString() +
				":EVENT=" + Event.ToString() +
				";USERS=" + NumberOfUsers.ToString();
		}
	}
}
