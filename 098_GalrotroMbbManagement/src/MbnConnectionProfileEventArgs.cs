using System;
using MbnApi;

namespace Galrotro.MbbManagement
{
    /// <summary>
    /// Carries a connection profile event and the profile that arrived or was removed.
    /// </summary>
    internal class MbnConnectionProfileEventArgs : EventArgs
    {
        public MbnConnectionProfileEventArgs(MbnConnectionProfileEventType myEvent, IMbnConnectionProfile profile)
        {
            this.Event = myEvent;
            this.Profile = profile;
        }

        public MbnConnectionProfileEventType Event { get; private set; }
        public IMbnConnectionProfile Profile { get; private set; }
    }
}
