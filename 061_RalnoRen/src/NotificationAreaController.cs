/*
 * Drives a single line of notification text in the browser, switching between search progress,
 * cell-id request progress, short-lived results and standing status text. _requestState, guarded
 * by _padlock, records which activity owns the line: during a search, cell-id messages are
 * suppressed and the standing text is held back. Short-lived messages start a two-second timer
 * whose tick hands the line back to the standing text, and a 400 ms timer animates the searching
 * message. The standing text prefers the internet message, then the R10 message, then
 * LocationText.
 */
using System.Timers;
using Galrotro.MisaliaApi.Contracts;

namespace RalnoRen
{
    public class NotificationAreaController : INotificationAreaController, System.IDisposable
    {
        private const int TwoSecondsInMilliseconds = 2000;

        private readonly WebBrowserController _browserController;
        /// <summary>
        /// System.Timers raises Elapsed on a thread-pool thread, which is why the tick handler
        /// takes _padlock.
        /// </summary>
        private readonly Timer _labelDisplayTimer;
        private readonly Timer _animationTimer;
        /// <summary>
        /// Cycles 0 to 3 to choose how many dots follow the searching text.
        /// </summary>
        private int _animationIndexCounter;
        /// <summary>
        /// UpdateStateText writes the standing text only while this is ENoRequests.
        /// </summary>
        private RequestState _requestState;
        private readonly object _padlock = new object();
        private string _internetStateText = string.Empty;
        private string _r10StateText = string.Empty;
        private const string Searching = "SEARCHING";

        public string LocationText { get; set; }

        public NotificationAreaController(WebBrowserController browserController)
        {
            _browserController = browserController;
            _labelDisplayTimer = new Timer(TwoSecondsInMilliseconds);
            _labelDisplayTimer.Elapsed += LabelDisplayTimerTick;
            _animationTimer = new Timer(400);
            _animationTimer.Elapsed += AnimationTimerElapsed;
            LocationText = "";
        }

        public void SearchStarted()
        {
            lock (_padlock)
            {
                _requestState = RequestState.ESearchInProgress;
                // Stopping the label timer keeps an earlier short-lived message's tick from
                // replacing the searching text.
                _labelDisplayTimer.Stop();
                _browserController.DisplayNotificationText(LanguageMapProxy.GetInstance.GetPhrase(Searching));
                _animationTimer.Start();
            }
        }

        public void SearchCompleted()
        {
            lock (_padlock)
            {
                _requestState = RequestState.ENoRequests;
                // Search completion returns straight to the standing text with no two-second
                // delay.
                UpdateStateText(); 
                _animationTimer.Stop();
            }
        }

        public void NoSearchResultsFound()
        {
            lock (_padlock)
            {
                _animationTimer.Stop();
                _browserController.DisplayNotificationText(LanguageMapProxy.GetInstance.GetPhrase("NO_SEARCH_RESULTS"));
                _requestState = RequestState.ENoRequests;
                // Stop followed by Start restarts the full two-second interval even if the timer
                // was already running.
                _labelDisplayTimer.Stop();
                _labelDisplayTimer.Start();
            }
        }

        public void SearchFailed()
        {
            lock (_padlock)
            {
                _animationTimer.Stop();
                _browserController.DisplayNotificationText(LanguageMapProxy.GetInstance.GetPhrase("SEARCH_SERVER_UNAVAILABLE"));
                _requestState = RequestState.ENoRequests;
                _labelDisplayTimer.Stop();
                _labelDisplayTimer.Start();
            }
        }
        

        /// <summary>
        /// The counter steps 0, 1, 2, 3, giving ".", "..", "..." and then no dots; at 3 it is set
        /// to -1, so the increment brings it back to 0. The translated phrase plus its dots is
        /// passed through GetPhrase again.
        /// </summary>
        protected void AnimationTimerElapsed(object sender, ElapsedEventArgs e)
        {
            var messageToDisplay = LanguageMapProxy.GetInstance.GetPhrase(Searching);
            string periods;
            switch (_animationIndexCounter)
            {
                case 0:
                    periods = ".";
                    break;
                case 1:
                    periods = "..";
                    break;
                case 2:
                    periods = "...";
                    break;
                default:
                    periods = "";
                    _animationIndexCounter = -1;
                    break;
            }
            _animationIndexCounter++;
            _browserController.DisplayNotificationText(LanguageMapProxy.GetInstance.GetPhrase(messageToDisplay + periods));
        }
 
        internal void LabelDisplayTimerTick(object sender, System.EventArgs e)
        {
            lock (_padlock)
            {
                // A tick that arrives while a search owns the line changes nothing and leaves the
                // timer running.
                if (_requestState == RequestState.ESearchInProgress)
                {
                    return;
                }
                _labelDisplayTimer.Stop();
                _requestState = RequestState.ENoRequests;
                UpdateStateText();
            }
        }

        /// <summary>
        /// The in-progress state holds back the standing text until the completion or failure
        /// message's timer tick resets it.
        /// </summary>
        public void CellIdRequestInitiated()
        {
            lock (_padlock)
            {
                if (_requestState != RequestState.ESearchInProgress)
                {
                    _requestState = RequestState.ECellIdRequestInProgress;
                    _labelDisplayTimer.Stop();
                    _browserController.DisplayNotificationText(LanguageMapProxy.GetInstance.GetPhrase("LOCATION_REQUEST_STARTED"));
                }
            }
        }

        public void CellIdRequestCompletedOk()
        {
            lock (_padlock)
            {
                if (_requestState != RequestState.ESearchInProgress)
                {
                    _browserController.DisplayNotificationText(LanguageMapProxy.GetInstance.GetPhrase("LOCATION_REQUEST_COMPLETED"));
                    _labelDisplayTimer.Stop();
                    _labelDisplayTimer.Start();
                }
            }
        }

        public void CellIdRequestFailed()
        {
            lock (_padlock)
            {
                if (_requestState != RequestState.ESearchInProgress)
                {
                    _browserController.DisplayNotificationText(LanguageMapProxy.GetInstance.GetPhrase("LOCATION_REQUEST_FAILED"));
                    _labelDisplayTimer.Stop();
                    _labelDisplayTimer.Start();
                }
            }
        }

        public void Dispose()
        {
            _labelDisplayTimer.Stop();
            _animationTimer.Stop();
        }

        /// <summary>
        /// The argument is a phrase key, translated here before display.
        /// </summary>
        public void SetInternetStateText(string text)
        {
            _internetStateText = LanguageMapProxy.GetInstance.GetPhrase(text);
            UpdateStateText();
        }

        public void SetR10StateText(string text)
        {
            _r10StateText = LanguageMapProxy.GetInstance.GetPhrase(text);
            UpdateStateText();
        }

        /// <summary>
        /// Callers that already hold _padlock can call this, because lock is re-entrant on the same
        /// thread.
        /// </summary>
        private void UpdateStateText()
        {
            lock (_padlock)
            {
                if (_requestState != RequestState.ENoRequests)
                {
                    return;
                }

                // An empty internet message falls through to the R10 message, and if both are
                // empty LocationText is shown.
                if (_internetStateText == string.Empty)
                {
                   _browserController.DisplayNotificationText(   _r10StateText == string.Empty
                                                                    ? LocationText
                                                                    : _r10StateText);
                }
                else
                {
                    _browserController.DisplayNotificationText(_internetStateText);
                }
            }
        }

    }
}
