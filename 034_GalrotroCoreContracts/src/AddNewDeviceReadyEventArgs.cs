/*
 * Declares an EventArgs subclass with no fields, so a handler learns only that the event was
 * raised.
 */
using System;

using Galrotro.DeviceAccess.Contracts;

namespace Galrotro.Core.Contracts
{
	public class AddNewDeviceReadyEventArgs : EventArgs
	{
		#region Constructors

		public AddNewDeviceReadyEventArgs() : base()
		{
		}

		#endregion Constructors
	}
}
