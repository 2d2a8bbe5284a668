using System;
using MbnApi;

namespace Galrotro.MbbManagement
{
    /// <summary>
    /// Carries a connection event and the connection it came from. EventExArgs stays null when the
    /// two-argument constructor is used.
    /// </summary>
    internal class MbnConnectionEventArgs : EventArgs
    {
        public MbnConnectionEventArgs(MbnConnectionEventType myEvent, IMbnConnection connection)
        {
            this.Event = myEvent;
            this.Connection = connection;
        }

        public MbnConnectionEventArgs(MbnConnectionEventType myEvent, IMbnConnection connection, IMbbEventExArgs eventExArgs)
        {
            this.Event = myEvent;
            this.Connection = connection;
            this.EventExArgs = eventExArgs;
        }

        public MbnConnectionEventType Event { get; private set; }
        public IMbnConnection Connection { get; private set; }
        public IMbbEventExArgs EventExArgs { get; private set; }
    }
}
