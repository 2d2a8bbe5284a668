/*
 * Adds a GPS state, starting Off, and an update difference, starting at zero, to the position
 * fields.
 */
using System;
using Galrotro.Jalnetia.Contracts;

namespace CommonObjects.Level0
{
	internal class Location : Position
	{
		internal JalnetiaGpsState State { get; set; }
		internal Double UpdateDifference { get; set; }

		internal Location()
		{
			this.State = JalnetiaGpsState.Off;
			this.UpdateDifference = 0;
		}
	}
}
