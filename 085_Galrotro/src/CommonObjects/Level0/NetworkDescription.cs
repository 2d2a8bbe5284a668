/*
 * One entry of a network list, with name, carrier, technology and status. The defaults are empty
 * strings, Gprs and Available, so a fresh entry reads as available.
 */
using System;
using Galrotro.Jalnetia.Contracts;

namespace CommonObjects.Level0
{
	internal class NetworkDescription
	{
		internal String Name { get; set; }
		internal JalnetiaRadioAccessTechnology RadioAccessTechnology { get; set; }
		internal String CarrierId { get; set; }
		internal JalnetiaNetworkStatus Status { get; set; }

		internal NetworkDescription()
		{
			this.CarrierId = String.Empty;
			this.Name = String.Empty;
			this.RadioAccessTechnology = JalnetiaRadioAccessTechnology.Gprs;
			this.Status = JalnetiaNetworkStatus.Available;
		}
	}
}
