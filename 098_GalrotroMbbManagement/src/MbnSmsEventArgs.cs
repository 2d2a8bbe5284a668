using System;
using MbnApi;

namespace Galrotro.MbbManagement
{
    /// <summary>
    /// Carries an SMS event and the SMS object of the device. EventExArgs is null for notifications
    /// that answer no request; SmsEventExArgs is set only when messages come with the event.
    /// </summary>
    internal class MbnSmsEventArgs : EventArgs
    {
        public MbnSmsEventArgs(MbnSmsEventType myEvent, IMbnSms sms)
        {
            this.Event = myEvent;
            this.Sms = sms;
        }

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

        public MbnSmsEventType Event { get; private set; }
        public IMbnSms Sms { get; private set; }
        public MbbEventExArgs EventExArgs { get; private set; }
        public MbbSmsEventExArgs SmsEventExArgs { get; private set; }
    }
}
