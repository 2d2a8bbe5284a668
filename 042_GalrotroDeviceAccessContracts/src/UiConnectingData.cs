/*
 * Carries a start time, a tick count and a StartMisaliaPrograms flag, all set once in the
 * constructor because the setters are private.
 */
using System;

namespace Galrotro.DeviceAccess.Contracts
{
    public class UiConnectingData
    {
        public UiConnectingData(DateTime started, long tickCount, bool startMisaliaPrograms)
        {
            Started = started;
            TickCount = tickCount;
            StartMisaliaPrograms = startMisaliaPrograms;
        }

        public DateTime Started { get; private set; }
        public long TickCount { get; private set; }
        public bool StartMisaliaPrograms { get; private set; }
    }
}
