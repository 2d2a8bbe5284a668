/*
 * Payload for registration events that pairs an event type with the IMbnInterface concerned and,
 * in the second constructor, extended event data; properties are set only in the constructors.
 */
using System;
using MbnApi;

namespace MbnHelper
{
	/// <summary>
	/// Arguments for Registration event.
	/// </summary>
	class MbnRegistrationEventArgs : System.EventArgs
	{
		/// <summary>
		/// EventExArgs keeps its default value with this overload.
		/// </summary>
		public MbnRegistrationEventArgs(MbnRegistrationEventType myEvent, IMbnInterface myInterface)
		{
			this.Event = myEvent;
			this.Interface = myInterface;
		}

		public MbnRegistrationEventArgs(MbnRegistrationEventType myEvent, IMbnInterface myInterface, MbbEventExArgs eventExArgs)
		{
			this.Event = myEvent;
			this.Interface = myInterface;
			this.EventExArgs = eventExArgs;
		}

		public MbnRegistrationEventType Event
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
