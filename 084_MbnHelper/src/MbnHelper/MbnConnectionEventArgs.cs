/*
 * Carries a connection event type and the COM connection it concerns to event handlers, optionally
 * with an MbbEventExArgs payload.
 */
namespace MbnHelper
{
    using System;

    internal class MbnConnectionEventArgs : EventArgs
    {
        public MbnConnectionEventArgs(MbnConnectionEventType myEvent, MbnApi.IMbnConnection connection)
        {
            this.Event = myEvent;
            this.Connection = connection;
        }

        public MbnConnectionEventArgs(MbnConnectionEventType myEvent, MbnApi.IMbnConnection connection, MbbEventExArgs eventExArgs)
        {
            this.Event = myEvent;
            this.Connection = connection;
            this.EventExArgs = eventExArgs;
        }

        public MbnApi.IMbnConnection Connection
        {
            get;
            private set;
        }

        public MbnConnectionEventType Event
        {
            get;
            private set;
        }

        /// <summary>
        /// Stays null when the two-argument constructor is used, so handlers must check it first.
        /// </summary>
        public MbbEventExArgs EventExArgs
        {
            get;
            private set;
        }
    }
}
