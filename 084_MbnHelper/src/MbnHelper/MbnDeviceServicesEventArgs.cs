/*
 * Payload for device-services events: an event type plus optional PbEntry entries and extended
 * event data, which only the three constructors set.
 */
using System;
using System.Collections.Generic;
using MbnHelper;

namespace MbnHelper
{
	/// <summary>
	/// Arguments for DeviceServices event.
	/// </summary>
	class MbnDeviceServicesEventArgs : EventArgs
	{
		/// <summary>
		/// Entries stays null and EventExArgs keeps its default value.
		/// </summary>
		public MbnDeviceServicesEventArgs(MbnDevServicesEventType myEvent)
		{
			this.Event = myEvent;
		}

		/// <summary>
		/// Entries stays null.
		/// </summary>
		public MbnDeviceServicesEventArgs(MbnDevServicesEventType myEvent, MbbEventExArgs eventExArgs)
		{
			this.Event = myEvent;
			this.EventExArgs = eventExArgs;
		}

		/// <summary>
		/// The list reference is stored as given, so later changes to it show through Entries.
		/// </summary>
		public MbnDeviceServicesEventArgs(MbnDevServicesEventType myEvent, List<PbEntry> entries, MbbEventExArgs eventExArgs)
		{
			this.Event = myEvent;
			this.Entries = entries;
			this.EventExArgs = eventExArgs;
		}

		public MbnDevServicesEventType Event
		{
			get;
			private set;
		}


		public List<PbEntry> Entries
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
