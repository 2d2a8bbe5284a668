/*
 * Holds a SIM lock state and a SIM security value in plain fields behind get/set properties, with
 * no validation or device access, so callers replace them directly.
 */
using Galrotro.Data;
using QUALALIA.ConnectionServices.InterfaceWrapper.WwanWrapper;
using QUALALIA.ConnectionServices.PreConfiguredConnectivity;

namespace QUALALIA.ConnectionServices
{
    internal class SimSettings
    {
        #region data

        private SimLockState simLockState;
        private SimSecurity simSecurity;

        #endregion

        #region interface

        internal SimLockState SimLockState
        {
            get { return simLockState; }
            set { simLockState = value; }
        }

        internal SimSecurity SimSecurity
        {
            get { return simSecurity; }
            set { simSecurity = value; }
        }
        #endregion
    }
}
