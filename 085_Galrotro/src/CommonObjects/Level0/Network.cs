/*
 * Registered network that adds name, carrier, technology, signal and roaming to the inherited cell
 * identifiers.
 */
using System;
using Galrotro.Jalnetia.Contracts;

namespace CommonObjects.Level0
{
	internal class Network : NetRegistrationData
	{
		internal String Name { get; set; }
		internal JalnetiaRadioAccessTechnology RadioAccessTechnology { get; set; }
		internal String CarrierId { get; set; }
		/// <summary>
		/// IsCorrectStrength accepts only 0 to 31 or exactly 99 for this value.
		/// </summary>
		internal Int32 SignalStrength { get; set; }
		internal Boolean Roaming { get; set; }
		
		internal Network()
		{
			this.CarrierId = String.Empty;
			this.Name = String.Empty;
			this.RadioAccessTechnology = JalnetiaRadioAccessTechnology.Gprs;
			this.Roaming = false;
			this.SignalStrength = 0;
		}
	}
}
