/*
 * Payload for PIN events carrying the event type, the IMbnPin involved, its MBN_PIN_INFO and
 * extended event data, all set by the single constructor.
 */
using System;

using MbnApi;

namespace MbnHelper
{
	/// <summary>
	/// Arguments for PinManager event.
	/// </summary>
	class MbnPinEventArgs : System.EventArgs
	{
		public MbnPinEventArgs(MbnPinEventType myEvent, IMbnPin pin, MBN_PIN_INFO pinInfo, MbbEventExArgs eventExArgs)
		{
			this.Event = myEvent;
			this.Pin = pin;
			this.PinInfo = pinInfo;
			this.EventExArgs = eventExArgs;
		}

		public MbnPinEventType Event
		{
			get;
			private set;
		}


		public IMbnPin Pin
		{
			get;
			private set;
		}

		public MBN_PIN_INFO PinInfo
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
