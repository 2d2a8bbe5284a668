/*
 * Payload for signal events: the event type and the IMbnInterface concerned, with no extended
 * event data, both set by the constructor.
 */
using System;

using MbnApi;

namespace MbnHelper
{
	/// <summary>
	/// Arguments for Signal event.
	/// </summary>
	class MbnSignalEventArgs : System.EventArgs
	{
		public MbnSignalEventArgs(MbnSignalEventType myEvent, IMbnInterface myInterface)
		{
			this.Event = myEvent;
			this.Interface = myInterface;
		}

		public MbnSignalEventType Event
		{
			get;
			private set;
		}

		public IMbnInterface Interface
		{
			get;
			private set;
		}
	}

}
