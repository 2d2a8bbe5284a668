/*
 * Four-state connection summary. The later members are aliases that share those four values, so
 * GUI views and the status model can each use their own names.
 */
namespace Galrotro.Gui.Interfaces.Common
{
    public enum BriefConnectionState
    {
        ConnectedWithData,
        ConnectedNoData,
        NotConnected,
        Inactive,

        // Names the GUI views use
        Connected = ConnectedWithData,
        ConnectedWithoutData = ConnectedNoData,
        ConnectedIdle = ConnectedNoData,
        Disconnected = NotConnected,
        Disabled = Inactive,
        NotPossible = Inactive,
        WlanDisabled = Inactive,

        // Names the status model (105) uses
        NotActive = Inactive,
        ConnectedWithDataTransfer = ConnectedWithData,
        Verified = ConnectedNoData,
        /// <summary>
        /// Gets its own value, 4, one past Inactive at 3, so it is the only later member that is
        /// not an alias.
        /// </summary>
        Connecting = 4,
    }
}
