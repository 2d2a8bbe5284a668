#region

using System;

#endregion

namespace Galrotro.Platform
{
    /// <summary>
    /// This class is mainly used for the EventHandler for the DataArrived Event from USSD
    /// It will be used for all data responses received like a Success /Error/ Informational MessageIDs.
    /// It will contain the Payload which the respecttive response..
    /// Also an EventID  is used to make sure that in multi instances of the Module, the eventshould
    /// go to the correct Instance of the Module responsible for the Event ID
    /// </summary>
    public sealed class UssdArrivedEventArgs : EventArgs
    {
        /// <summary>
        /// Creates new eventArgs
        /// </summary>
        public UssdArrivedEventArgs()
        {
            // EventID stays null with this constructor. Only Message gets an empty default.
            Message = String.Empty;
        }

        /// <summary>
        /// Creates new eventArgs
        /// </summary>
        /// <param name="eventID"></param>
        /// <param name="message"></param>
        public UssdArrivedEventArgs(String eventID, String message)
        {
            EventID = eventID;
            Message = message;
        }

        /// <summary>
        /// Represents the data received from the module..
        /// </summary>
        public String Message { get; set; }

        /// <summary>
        /// Identifies the module instance this event belongs to.
        /// </summary>
        public String EventID { get; set; }

        /// <summary>
        /// Override the toString()
        /// </summary>
        /// <returns></returns>
        public override String ToString()
        {
            // A null EventID prints as empty text, so the result starts with ": ".
            return EventID + ": " + Message;
        }
    }
}
