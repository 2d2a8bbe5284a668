/*
 * Holds the SIM lock state and SIM security values as two plain read/write properties, with no
 * checks, defaults or side effects.
 */
using Galrotro.Data;

namespace Galrotro.DeviceAccess.Obridex
{
    class SimSettings
    {
        private SimLockState simLockState;
        internal SimLockState SimLockState
        {
            get { return simLockState; }
            set { simLockState = value; }
        }

        private SimSecurity simSecurity;
        internal SimSecurity SimSecurity
        {
            get { return simSecurity; }
            set { simSecurity = value; }
        }
    }
}
