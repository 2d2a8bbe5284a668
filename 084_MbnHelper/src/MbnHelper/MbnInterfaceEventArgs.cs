/*
 * Payload for interface events that pairs an event type with the IMbnInterface concerned and,
 * through the second constructor, extended event data; properties are set only in the
 * constructors.
 */
using System;

using MbnApi;

namespace MbnHelper
{
	/// <summary>
	/// Arguments for Interface event.
	/// </summary>
	class MbnInterfaceEventArgs : EventArgs
	{
		/// <summary>
		/// EventExArgs keeps its default value with this overload.
		/// </summary>
		public MbnInterfaceEventArgs(MbnInterfaceEventType myEvent, IMbnInterface myInterface)
		{
			this.Event = myEvent;
			this.Interface = myInterface;
		}

		public MbnInterfaceEventArgs(MbnInterfaceEventType myEvent, IMbnInterface myInterface, MbbEventExArgs eventExArgs)
		{
			this.Event = myEvent;
			this.Interface = myInterface;
			this.EventExArgs = eventExArgs;
		}

		public MbnInterfaceEventType Event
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
