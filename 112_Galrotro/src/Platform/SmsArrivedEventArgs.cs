/*
 * Event arguments that carry one arrived SMS, built from a counterpart number and message text,
 * together with an event identifier; both constructors create a fresh SMS for the property to
 * return.
 */
using Galrotro.Data;
using System;

namespace Galrotro.Platform
{
    public sealed class SmsArrivedEventArgs : EventArgs
    {
        private SMS sms;

        public SMS SMSArrived
        {
            get { return sms; }
            set { sms = value; }
        }
        public String EventID { get; set; }

        public SmsArrivedEventArgs()
		{
			sms = new SMS();
		}

        public SmsArrivedEventArgs(string eventID, string fromTo, string message)
        {
            EventID = eventID;
            sms = new SMS();
            sms.FromTo = fromTo;
            sms.Message = message;
        }

        public override string ToString()
        {
            // With the parameterless constructor EventID stays null, so the string starts with ":
            // ".
            return EventID + ": " + sms.ToString();
        }
    }
}
