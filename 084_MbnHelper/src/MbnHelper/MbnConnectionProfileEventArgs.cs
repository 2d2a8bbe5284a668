/*
 * Carries a connection profile event type and the COM profile it concerns to event handlers; both
 * are set once in the constructor and read-only afterwards.
 */
namespace MbnHelper
{
    using System;

    internal class MbnConnectionProfileEventArgs : EventArgs
    {
        public MbnConnectionProfileEventArgs(MbnConnectionProfileEventType myEvent, MbnApi.IMbnConnectionProfile profile)
        {
            this.Event = myEvent;
            this.Profile = profile;
        }

        public MbnConnectionProfileEventType Event
        {
            get;
            private set;
        }

        public MbnApi.IMbnConnectionProfile Profile
        {
            get;
            private set;
        }
    }
}
