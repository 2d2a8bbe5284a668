/*
 * Reads the raw QUALALIA states and reduces them to the application's three-way state: not
 * running, running, or running without network. ConvertState checks first whether QUALALIA has
 * started and then the reported state. SIM accessibility decides the result only for the
 * connection-related states.
 */
using Galrotro.Diagnostics;
using QUALALIA;
using Galrotro.Data;

namespace RalnoRen
{
    class MISALIAConnectivity
    {
        /// <summary>
        /// Goes through QUALALIAApi.Instance, so this call shares the one lazily created VMCAPI
        /// object with every other user of that property.
        /// </summary>
        public static MISALIAState GetMISALIAState()
        {
            var vmcapi = QUALALIAApi.Instance;
            return ConvertState(vmcapi.ReadStates());
        }

        /// <summary>
        /// Returns a converted state from the MISALIAInternalState (internal) to state expected by the application (incl QualaliaStarted). 
        /// </summary>
        /// <param name="MISALIAInternalStates">Which comes from the QualaliaInterface.ReadStates()</param>
        /// <returns>MISALIAState - External state </returns>
        public static MISALIAState ConvertState(Galrotro.Data.States MISALIAInternalStates)
        {
            Logger.Log("ConvertState() Start");

            // A stopped QUALALIA wins over any connection state it reports.
            if (!MISALIAInternalStates.QualaliaStarted)
            {
                Logger.Log("ConvertState() Qualalia Not Started");
                return MISALIAState.ENotRunning;
            }
            Logger.Log("ConvertState() Qualalia Started");

            switch (MISALIAInternalStates.State)
            {
                case State.Connecting:
                case State.CellConnected:
                case State.Connected:
                case State.Logout:
                case State.ReadingSim:
                    // Example: State.Connected with SimAccessible false gives ERunningNoNetwork,
                    // and the same state with an accessible SIM gives ERunning.
                    if (MISALIAInternalStates.SimAccessible)
                        return MISALIAState.ERunning;
                    return MISALIAState.ERunningNoNetwork;

                // These in-progress, standby, error and no-SIM states all count as running without
                // network, whatever the SIM access.
                case State.Unknown:
                case State.HomeZoneRequestInProgress:
                case State.LocationDSRequestInProgress:
                case State.LocationDSRequestIsValid:
                case State.NetworkInfoRequestInProgress :
                case State.NotConnectedHomeZoneRequestInProgress:
                case State.NotConnectedLocationRequestInProgress:
                case State.NotConnectedNetworkInfoRequestInProgress:
                case State.NoSim:
                case State.RecoverableError:
                case State.Standby:
                case State.StandbyReconnecting:
                case State.Starting:
                case State.Suspended:
                case State.ReportingToGalrotro:
                    return MISALIAState.ERunningNoNetwork;

                case State.TaskKilled:
                    return MISALIAState.ENotRunning;

                 // Any state not listed above is treated as not running, the same as TaskKilled.
                 default:
                    return MISALIAState.ENotRunning;
            }

        }
    }
}
