/*
 * Payload for radio events that pairs an event type with the IMbnInterface concerned and, in the
 * second constructor, extended event data; properties are set only in the constructors.
 */
using System;

using MbnApi;

namespace MbnHelper
{
	/// <summary>
	/// Arguments for Radio event.
	/// </summary>
	class MbnRadioEventArgs : EventArgs
	{
		/// <summary>
		/// EventExArgs keeps its default value with this overload.
		/// </summary>
		public MbnRadioEventArgs(MbnRadioEventType myEvent, IMbnInterface myInterface)
		{
			this.Event = myEvent;
			this.Interface = myInterface;
		}


		public MbnRadioEventArgs(MbnRadioEventType myEvent, IMbnInterface myInterface, MbbEventExArgs eventExArgs)
		{
			this.Event = myEvent;
			this.Interface = myInterface;
			this.EventExArgs = eventExArgs;
		}

		public MbnRadioEventType Event
		{
			get;
			private set;
		}

		public IMbnInterface Interface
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
