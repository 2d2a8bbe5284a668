/*
 * Carries a message text and an event ID as event data; the parameterless constructor starts with
 * an empty message, and ToString joins them as "ID: message".
 */
using System;

namespace Galrotro.Data
{	
    public sealed class UssdArrivedEventArgs : EventArgs
    {
        public string Message { get; set; }

        public string  EventID { get; set; }

        public UssdArrivedEventArgs()
        {
            Message = string.Empty;
        }

        public UssdArrivedEventArgs(string eventID, string message)
        {
            EventID = eventID;
            Message = message;
        }

        public override string ToString()
        {
            return EventID + ": " + Message;
        }
    }
}
