/*
 * Forwards the location service's cell-id database request states to a notification area through
 * one static handler, so the most recently registered controller receives every start, success and
 * failure report.
 */
using Galrotro.MisaliaApi.Contracts;

namespace RalnoRen
{
    public class CellIdRequestObserver
    {
        /// <summary>
        /// Static, so each registration replaces the controller for all locations already
        /// subscribed.
        /// </summary>
        private static INotificationAreaController _activityIndicator;

        internal static void RegisterForNotificationEvents(INotificationAreaController userInterface, ILocation location)
        {
            _activityIndicator = userInterface;
            location.OnRequestState += HandleRequestStateChange;
        }

        internal static void UnregisterForNotificationEvents(ILocation location)
        {
            location.OnRequestState -= HandleRequestStateChange;
        }
        
        /// <summary>
        /// States other than the three shown are ignored. _activityIndicator must already have been
        /// set by RegisterForNotificationEvents.
        /// </summary>
        public static void HandleRequestStateChange(DataBaseRequestState state)
        {
            if (state == DataBaseRequestState.RequestStart)
            {
                _activityIndicator.CellIdRequestInitiated();
            }
            else if (state == DataBaseRequestState.RequestEndOk)
            {
                _activityIndicator.CellIdRequestCompletedOk();
            }
            else if (state == DataBaseRequestState.RequestEndFail)
            {
                _activityIndicator.CellIdRequestFailed();
            }
        }
    }
}
