/*
 * Wraps an arrived SMS for event handlers as an event identifier plus an SMS object holding the
 * FromTo value and message text. Both constructors create the SMS, so SMSArrived is non-null
 * unless a caller later sets it to null.
 */
using System;

namespace Galrotro.Data
{
    /// <summary>
    /// SmsArrived event.
    /// </summary>
    public sealed class SmsArrivedEventArgs : EventArgs
    {
        private SMS sms;
        /// <summary>
        /// Gets the SMS.
        /// </summary>
        public SMS SMSArrived
        {
            get { return sms; }
            set { this.sms = value; }
        }

        public string EventID { get; set; }

        /// <summary>
        /// Constructor.
        /// </summary>
        public SmsArrivedEventArgs()
        {
            this.sms = new SMS();
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        public SmsArrivedEventArgs(string eventID, string fromTo, string message)
        {
            this.EventID = eventID;
            this.sms = new SMS();
            this.sms.FromTo = fromTo;
            this.sms.Message = message;
        }
        public override string ToString()
        {
            // Prints the event ID, a colon and the SMS's own text, and throws if SMSArrived has
            // been set to null.
            return EventID + ": " + sms.ToString();
        }
    }
}
