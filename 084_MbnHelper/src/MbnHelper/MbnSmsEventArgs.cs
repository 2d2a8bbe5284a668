/*
 * Payload for SMS events carrying the event type, the IMbnSms object and, depending on the
 * constructor, extended event data and SMS-specific extended data; properties are set only in the
 * constructors.
 */
using System;

using MbnApi;

namespace MbnHelper
{
	/// <summary>
	/// Arguments for Sms event.
	/// </summary>
	class MbnSmsEventArgs : System.EventArgs
	{
		/// <summary>
		/// Both extended-data properties keep their default values.
		/// </summary>
		public MbnSmsEventArgs(MbnSmsEventType myEvent, IMbnSms sms)
		{
			this.Event = myEvent;
			this.Sms = sms;
		}

		/// <summary>
		/// SmsEventExArgs keeps its default value.
		/// </summary>
		public MbnSmsEventArgs(MbnSmsEventType myEvent, IMbnSms sms, MbbEventExArgs eventExArgs)
		{
			this.Event = myEvent;
			this.Sms = sms;
			this.EventExArgs = eventExArgs;
		}

		public MbnSmsEventArgs(MbnSmsEventType myEvent, IMbnSms sms, MbbEventExArgs eventExArgs, MbbSmsEventExArgs smsEventExArgs)
		{
			this.Event = myEvent;
			this.Sms = sms;
			this.EventExArgs = eventExArgs;
			this.SmsEventExArgs = smsEventExArgs;
		}
		public MbnSmsEventType Event
		{
			get;
			private set;
		}


		public IMbnSms Sms
		{
			get;
			private set;
		}

		public MbbEventExArgs EventExArgs
		{
			get;
			private set;
		}

		public MbbSmsEventExArgs SmsEventExArgs
		{
			get;
			private set;
		}

	}

}
