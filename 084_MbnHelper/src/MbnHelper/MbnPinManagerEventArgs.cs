/*
 * Payload for PIN-manager events with event type, IMbnPinManager, PIN info, a serial number and
 * extended event data, all set only in the constructors.
 */
using System;

using MbnApi;

namespace MbnHelper
{
	/// <summary>
	/// Arguments for PinManager event.
	/// </summary>
	class MbnPinManagerEventArgs : System.EventArgs
	{
		public MbnPinManagerEventArgs(
			MbnPinManagerEventType myEvent,
			IMbnPinManager pinManager,
			MBN_PIN_INFO pinInfo,
			int serialNo,
			MbbEventExArgs eventExArgs)
		{
			this.Event = myEvent;
			this.PinManager = pinManager;
			this.PinInfo = pinInfo;
			this.SerialNo = serialNo;
			this.EventExArgs = eventExArgs;
		}

		/// <summary>
		/// The short form still fills every property: a new MBN_PIN_INFO, serial number 0 and an
		/// MbbEventExArgs built from (0, 0), so handlers get the same shape from both constructors.
		/// </summary>
		public MbnPinManagerEventArgs(MbnPinManagerEventType myEvent, IMbnPinManager pinManager)
		{
			this.Event = myEvent;
			this.PinManager = pinManager;
			this.PinInfo = new MBN_PIN_INFO();
			this.SerialNo = 0;
			this.EventExArgs = new MbbEventExArgs(0, 0);
		}

		public MbnPinManagerEventType Event
		{
			get;
			private set;
		}


		public IMbnPinManager PinManager
		{
			get;
			private set;
		}

		public MBN_PIN_INFO PinInfo
		{
			get;
			private set;
		}

		/// <summary>
		/// Passed through unchanged; 0 when built with the two-argument constructor.
		/// </summary>
		public int SerialNo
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
