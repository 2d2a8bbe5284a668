/*
 * Payload for vendor-specific notifications: event type, the IMbnVendorSpecificOperation, the raw
 * vendor data and extended event data, all set once by the constructor.
 */
using System;

using MbnApi;

namespace MbnHelper
{
	/// <summary>
	/// Arguments for Vendor specific notification event.
	/// </summary>
	class MbnVendorSpecificEventArgs : EventArgs
	{
		public MbnVendorSpecificEventArgs(MbnVendorSpecificEventType myEvent, IMbnVendorSpecificOperation vendorOperation, Array vendorSpecificData, MbbEventExArgs eventExArgs)
		{
			this.Event = myEvent;
			this.VendorOperation = vendorOperation;
			this.VendorSpecificData = vendorSpecificData;
			this.EventExArgs = eventExArgs;
		}

		public MbnVendorSpecificEventType Event
		{
			get;
			private set;
		}

		public IMbnVendorSpecificOperation VendorOperation
		{
			get;
			private set;
		}

		/// <summary>
		/// Held as an untyped Array exactly as passed in, so handlers must cast or inspect its
		/// elements themselves.
		/// </summary>
		public Array VendorSpecificData
		{
			get;
			private set;
		}

		public MbbEventExArgs EventExArgs
		{
			get;
			private set;
		}
	}
}
