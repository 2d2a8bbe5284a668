namespace RalnoRen
{
    /// <summary>
    /// Decides what the map shows for the main program's state: without the running program there is no position,
    /// so the application closes; without a mobile network the cell position is missing, which is told unless GPS
    /// has a fix.
    /// </summary>
    internal class MISALIAStateProcessor
    {
        private const string NoNetworkMessage = "NO_MOBILE_NETWORK";

        private readonly MISALIAState _misaliaState;
        private readonly GpsSystemState _gpsState;

        internal MISALIAStateProcessor(MISALIAState misaliaState, ConnectionState connectionState, GpsSystemState gpsState)
        {
            _misaliaState = misaliaState;
            _gpsState = gpsState;
        }

        internal MISALIAStateAction ActionRequired()
        {
            switch (_misaliaState)
            {
                case MISALIAState.ENotRunning:
                    return MISALIAStateAction.ECloseApplication;
                case MISALIAState.ERunningNoNetwork:
                    return _gpsState == GpsSystemState.EGpsDeviceHasFix ? MISALIAStateAction.ENoActionRequired : MISALIAStateAction.EDisplayMessage;
                default:
                    return MISALIAStateAction.ENoActionRequired;
            }
        }

        internal string GetDisplayMessage()
        {
            return ActionRequired() == MISALIAStateAction.EDisplayMessage ? NoNetworkMessage : string.Empty;
        }
    }
}
