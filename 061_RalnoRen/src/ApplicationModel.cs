/*
 * Coordinates the map application by building the map page, loading it in the embedded browser,
 * and passing location, GPS, search and connectivity events between the location service, the
 * page's script engine, the browser controller and the notification area. The constructor wires
 * the script callbacks and cell-id request notifications and restores saved layer visibility. Once
 * the page reports it has loaded, OnMapLoaded subscribes to position and GPS events and starts
 * positioning. UpdateUiIfConnectionStateChanged caches the connection state in
 * _lastKnownConnectionState, and that cached value gates searching, the no-connectivity dialog and
 * reloading the map when connectivity returns.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Timers;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using RegistryAccess;
using Galrotro;
using Galrotro.Data;
using Galrotro.Diagnostics;
using Galrotro.MisaliaApi;
using Galrotro.MisaliaApi.Contracts;
using Microsoft.Win32;
using Galrotro.Api;
using GpsDeviceState = Galrotro.MisaliaApi.Contracts.GpsDeviceState;
using PositionDataType = Galrotro.MisaliaApi.Contracts.PositionDataType;

namespace RalnoRen
{
    public partial class ApplicationModel : IDisposable, IStatusCheckScheulderObserver
    {
        /// <summary>
        /// Its State is passed as the refresh flag to every marker move, created true in the
        /// constructor and toggled only through FlipRefreshState.
        /// </summary>
        private readonly RefreshState _refreshState;
        private readonly OpCoPreferences _opCoPreferences;
        private readonly IUserInterface _userInterface;
        private readonly WebBrowserController _browserController;
        private readonly MapScriptingEngine _mapScriptingEngine;
        private readonly ILocation _location;
        private readonly MapHtmlProvider _mapProvider;
        private readonly ILanguageMapProxy _languageMapProxy;
        private readonly INotificationAreaController _notificationAreaController;
        /// <summary>
        /// Written only by UpdateUiIfConnectionStateChanged and never assigned in the constructor,
        /// so it holds the enum's default value until the first connectivity check.
        /// </summary>
        private ConnectionState _lastKnownConnectionState;
        /// <summary>
        /// Set by NavigateToMap only when the page was loaded with connectivity, so a later
        /// restored connection navigates again only if the map never loaded.
        /// </summary>
        private bool _mapAlreadyLoaded;
        /// <summary>
        /// Makes the first valid position refresh the map even when the refresh state is off.
        /// </summary>
        private bool _mapNotifiedOfInitialPosition;
        private readonly IInternetConnectivity _internetConnectivity;
        /// <summary>
        /// Lets UnregisterForNotificationEvents skip detaching handlers that OnMapLoaded never
        /// attached.
        /// </summary>
        private bool _registered;
        private Thread _searchThread;
        /// <summary>
        /// Raw XML read from the LayerPreferences setting, reset to an empty string when it cannot
        /// be parsed.
        /// </summary>
        protected string SerializedPrefs;
        private readonly BingPoiSearcher _bingPoiSearcher;

        internal GpsStateCache GpsStateCache { get { return _gpsStateCache; } }

        /// <summary>
        /// Supplies the default script engine, the shared language proxy and a live connectivity
        /// checker for the full constructor.
        /// </summary>
        internal ApplicationModel(IUserInterface userInterface, WebBrowserController webBrowserController, INotificationAreaController notificationAreaController, ILocation location, OpCoPreferences opcoPreferences, BingPoiSearcher bingPoiSearcher)
            : this(userInterface, webBrowserController, notificationAreaController, location, new MapScriptingEngine(), LanguageMapProxy.GetInstance, opcoPreferences, new InternetConnectivity(new ConnectivityProvider()), bingPoiSearcher)
        {
        }
        private readonly GpsStateCache _gpsStateCache = new GpsStateCache();
        /// <summary>
        /// Category id mapped to visibility. It is filled from saved settings at construction,
        /// updated by the page's layer toggles, read when the map HTML is built, and written back
        /// by SaveUsersLayersPreferences.
        /// </summary>
        protected readonly Dictionary<string, bool> LayerSettings = new Dictionary<string, bool>();

        internal ApplicationModel(IUserInterface userInterface, WebBrowserController webBrowserController, INotificationAreaController notificationAreaController, ILocation location, MapScriptingEngine mapScriptingEngine,
                                  ILanguageMapProxy languageMapProxy, OpCoPreferences opCoPreferences, IInternetConnectivity internetConnectivity, BingPoiSearcher bingPoiSearcher)
        {
            _registered = false;
            _userInterface = userInterface;
            _notificationAreaController = notificationAreaController;
            _location = location;
            if (_location != null)
            {
                // The observer keeps the notification controller in a static field, so cell-id
                // request progress is shown from construction onward, before the map has loaded.
                CellIdRequestObserver.RegisterForNotificationEvents(notificationAreaController, _location);
            }
            _browserController = webBrowserController;
            _opCoPreferences = opCoPreferences;
            _refreshState = new RefreshState(true);
            _mapScriptingEngine = mapScriptingEngine;
            if (_mapScriptingEngine != null)
            {
                RegisterMapScriptingEvents();
                // Hands the script engine to the browser as its scripting object, so the page's
                // script can raise the events registered just above.
                webBrowserController.Browser.ObjectForScripting = mapScriptingEngine;
            }
            _mapProvider = new MapHtmlProvider();
            _languageMapProxy = languageMapProxy;
            _internetConnectivity = internetConnectivity;
            _bingPoiSearcher = bingPoiSearcher;
            // Runs after the field initializer has created LayerSettings, so the saved layer
            // choices are in place before CreateMapHtml reads them.
            LoadUsersLayersPreferences();
        }

        /// <summary>
        /// Maps each callback raised by the page's script to its handler here; OnLog routes page
        /// log messages into the application log.
        /// </summary>
        private void RegisterMapScriptingEvents()
        {
            _mapScriptingEngine.OnMapLoadComplete += OnMapLoaded;
            _mapScriptingEngine.OnReverseLookupComplete += ReverseLookupComplete;
            _mapScriptingEngine.OnSearchStarted += SearchStarted;
            _mapScriptingEngine.OnSearchComplete += SearchComplete;
            _mapScriptingEngine.OnSearchCompleteNoResults += SearchCompleteNoResults;
            _mapScriptingEngine.OnSearchCompleteFailed += SearchCompleteFailed;
            _mapScriptingEngine.OnDoLocalSearch += DoLocalSearch;
            _mapScriptingEngine.OnFlipRefreshState += FlipRefreshState;
            _mapScriptingEngine.OnGpsEnable += StartGps;
            _mapScriptingEngine.OnGpsDisable += StopGps;
            _mapScriptingEngine.OnLayerToggled += SetLayerVisibilityPreference;
            _mapScriptingEngine.OnLog += Logger.Log;
        }

        public RefreshState RefreshState
        {
            get
            {
                return _refreshState;
            }
        }

        /// <summary>
        /// Checks connectivity once and records it through UpdateUiIfConnectionStateChanged before
        /// navigating, so the notification text and the navigation decision rest on the same state.
        /// </summary>
        public void CreateMapHtmlAndLoadIfConnected()
        {
            _mapProvider.CreateMapHtml(_opCoPreferences, LayerSettings);
            ConnectionState asyncConnectionState = _internetConnectivity.CheckInternetConnectivity();
            UpdateUiIfConnectionStateChanged(asyncConnectionState);
            NavigateToMap(asyncConnectionState);
        }

        protected void NavigateToMap(ConnectionState state)
        {
            Logger.Log("NavigateToMap() Start");
            // Navigation happens even without connectivity. In that case the controller shows a
            // no-connectivity message when the document completes, and _mapAlreadyLoaded stays
            // false so LoadMapIfInternetConnectionRestored can navigate again later.
            _browserController.Navigate(_mapProvider.Path());
            if (state == ConnectionState.EDisconnected || state == ConnectionState.EBingApiDisconnected)
            {
                Logger.Log(@"NavigateToMap() Map Not Loaded No Connectivity");
                _browserController.ShowNoConnectivityWhenDocumentCompleted();
            }
            else
            {
                Logger.Log(@"NavigateToMap() Map Loaded");
                _mapAlreadyLoaded = true;
            }
        }

        internal void EnableFindControlIfAppropriate(OpCoPreferences prefs)
        {
            if (prefs.FindEnabled)
            {
                _browserController.EnableFindControl();
            }
        }

        /// <summary>
        /// Raised by the script engine when the page finishes loading. Position and GPS events are
        /// attached only here, so marker moves reach a page that is ready for them.
        /// </summary>
        public void OnMapLoaded()
        {
            Logger.Log(@"OnMapLoaded() Start");
            RegisterForNotificationEvents();
            EnableFindControlIfAppropriate(_opCoPreferences);
            SetSearchBubbleText();
            _userInterface.MapLoaded();
            _mapScriptingEngine.OnUserInteractedWithMap += UserInteractedWithMap;
            _mapScriptingEngine.OnUserClickedTheMap += UserClickedTheMap;
            _location.StartPositioning(true);
            Logger.Log(@"OnMapLoaded() End");
        }

        private void RegisterForNotificationEvents()
        {
            Logger.Log("RegisterForNotificationEvent OnPosition");
            _location.OnPosition += LocationHandlePositionChange;
            Logger.Log("RegisterForNotificationEvent OnGpsState");
            _location.OnGpsState += LocationNotifyGpsDeviceState;
            Logger.Log("RegisterForNotificationEvent OnEnableGps");
            _location.OnEnableGps += LocationNotifyEnableGps;
            Logger.Log("RegisterForNotificationEvent OnDisableGps");
            _location.OnDisableGps += LocationNotifyDisableGps;
            _registered = true;
        }

        private void LocationNotifyGpsDeviceState(GpsDeviceState gpsDeviceState)
        {
            HandleGpsDeviceStateChange(gpsDeviceState);
        }

        /// <summary>
        /// StopPositioning is attempted whether or not handlers were attached, and its failures are
        /// logged and swallowed so disposal can continue.
        /// </summary>
        protected virtual void UnregisterForNotificationEvents()
        {
            if (_registered)
            {
                Logger.Log(@"UnregisterForNotificationEvents");
                _location.OnPosition -= LocationHandlePositionChange;
                _location.OnGpsState -= LocationNotifyGpsDeviceState;
                _location.OnEnableGps -= LocationNotifyEnableGps;
                _location.OnDisableGps -= LocationNotifyDisableGps;
                _registered = false;
            }
            try
            {
                _location.StopPositioning();
            }
            catch (Exception ex)
            {
                Logger.Log("StopPositioning() failed - " + ex.Message);
            }
        }

        private void HandleGpsDeviceStateChange(GpsDeviceState gpsDeviceState)
        {
            Logger.Log("HandleGpsDeviceStateChange() Start");
            // The cache is updated before the UI so CheckStatus works with the latest GPS state.
            // States not listed in the switch update only the cache.
            _gpsStateCache.NotifyGpsDeviceState(gpsDeviceState);
            switch (gpsDeviceState)
            {
                case GpsDeviceState.GpsDevicePresentAndTurnedOff:
                    _browserController.GpsOff();
                    Logger.Log("Informing the UI: GpsDevicePresentAndTurnedOff()");
                    break;
                case GpsDeviceState.GpsNotPresent:
                    _browserController.GpsNotPresent();
                    Logger.Log("Informing the UI: GpsNotPresent()");
                    break;
                case GpsDeviceState.GpsOnNoFix:
                    _browserController.GpsOnNoFix();
                    Logger.Log("Informing the UI: GpsOnNoFix()");
                    break;
                case GpsDeviceState.GpsOnFix:
                    _browserController.GpsOnFix();
                    Logger.Log("Informing the UI: GpsOnFix()");
                    break;
                case GpsDeviceState.GpsOnNotResponding:
                    _browserController.GpsOnNotResponding();
                    Logger.Log("Informing the UI: GpsOnNotResponding()");
                    break;
            }
            Logger.Log("HandleGpsDeviceStateChange() End");
        }

        private void LocationHandlePositionChange(IPositionData positionData)
        {
            Logger.Log("HandlePositionChange() Start");
            // A position of exactly 0,0 is treated as no fix, and only both zero is skipped; for
            // example latitude 0, longitude 5 is still shown.
            if (positionData.Latitude != 0 || positionData.Longitude != 0)
            {
                // With refresh off, the first valid position still gets true, and every later one
                // gets false until the user turns refresh back on.
                bool refreshPosition = RefreshState.State || !_mapNotifiedOfInitialPosition;
                if (positionData.Type == PositionDataType.CellId)
                {
                    Logger.Log("HandlePositionChange() CellId");
                    _browserController.MoveCellIdMarker(positionData, _languageMapProxy.GetPhrase("YOU_ARE_NEAR_HERE"), GetSearchBubbleText(), refreshPosition);
                }
                else
                {
                    Logger.Log("HandlePositionChange() GPS");
                    _browserController.MoveGpsMarker(GetSearchBubbleText(), positionData, _languageMapProxy.GetPhrase("YOU_ARE_HERE"), refreshPosition);
                }
                _mapNotifiedOfInitialPosition = true;
                Logger.Log("HandlePositionChange() valid position data latitiude: " + positionData.Latitude + " longitude: " + positionData.Longitude);
            }
            Logger.Log("HandlePositionChange() End");
        }

        /// <summary>
        /// Unhooks the cell-id observer first, then the position events. A
        /// QUALALIANotReadyException is logged in detail and disposal continues with the map
        /// provider and the notification area.
        /// </summary>
        public void Dispose()
        {
            Logger.Log("Dispose() Start");
            CellIdRequestObserver.UnregisterForNotificationEvents(_location);
            try
            {
                UnregisterForNotificationEvents();
            }
            catch (QUALALIANotReadyException ex)
            {
                Logger.Log("Dispose() failed to unregister for notification events: QUALALIANotReadyException");
                Logger.Log("\r\nMessage=\"" + ex.Message + "\"");
                Logger.Log("\r\nSource=\"" + ex.Source + "\"");
                Logger.Log("\r\nMethod=\"" + ex.Method + "\"");
                Logger.Log("\r\nStackTrace: ");
                Logger.Log(ex.StackTrace);
            }
            _mapProvider.Dispose();
            _notificationAreaController.Dispose();
            Logger.Log("Dispose() End");
        }

        /// <summary>
        /// Stops positioning but keeps the event handlers attached, so Resuming only has to restart
        /// positioning.
        /// </summary>
        public void Suspending()
        {
            Logger.Log("SUSPENDING");
            _location.StopPositioning();
        }

        public void Resuming()
        {
            Logger.Log("RESUMING");
            _location.StartPositioning(true);
        }

        /// <summary>
        /// The dialog is only a warning based on the cached state, and GPS is enabled regardless.
        /// Failures from the location service are logged, not rethrown.
        /// </summary>
        public void StartGps()
        {
            Logger.Log("STARTGPS");
            InvokeNoInternetConnectivityDialogIfMappingOrSearchUnavailable();
            try
            {
                _location.EnableGps();
            }
            catch (Exception ex)
            {
                Logger.Log("STARTGPS threw exception - " + ex.Message);
            }
        }

        public void StopGps()
        {
            Logger.Log("STOPGPS");
            InvokeNoInternetConnectivityDialogIfMappingOrSearchUnavailable();
            try
            {
                _location.DisableGps(false);
            }
            catch (Exception ex)
            {
                Logger.Log("STOPGPS threw exception - " + ex.Message);
            }
        }

        /// <summary>
        /// Uses the cached state from the last check rather than checking connectivity again.
        /// </summary>
        private void InvokeNoInternetConnectivityDialogIfMappingOrSearchUnavailable()
        {
            if (_lastKnownConnectionState == ConnectionState.EBingApiDisconnected || _lastKnownConnectionState == ConnectionState.EDisconnected)
            {
                _userInterface.DisplayNoInternetConnectivityDialog();
            }
        }

        /// <summary>
        /// Does nothing until a location service and a current position exist. When refresh is
        /// switched on, a GPS position triggers the controller's GPS refresh and any other position
        /// type redraws the cell-id marker at the current position.
        /// </summary>
        internal void FlipRefreshState()
        {
            InvokeNoInternetConnectivityDialogIfMappingOrSearchUnavailable();
            if (_location != null)
            {
                var position = _location.Position;
                if (position != null)
                {
                    _refreshState.FlipState();
                    _browserController.RefreshStateFlipped(_refreshState.State);
                    if (_refreshState.State)
                    {
                        if (position.Type == PositionDataType.GpsPosition)
                        {
                            _browserController.RefreshRegularlyTriggeredWithGps();
                        }
                        else
                        {
                            _browserController.ShowCellIdMarker(_location.Position, _languageMapProxy.GetPhrase("YOU_ARE_NEAR_HERE"));
                        }
                    }
                }
            }
        }

        private void SetSearchBubbleText()
        {
            _browserController.SetSearchBubbleText(GetSearchBubbleText());
        }

        /// <summary>
        /// Defaults to the approximate-distance phrase and switches to the exact phrase only when
        /// the current position comes from GPS.
        /// </summary>
        private string GetSearchBubbleText()
        {
            string bubbleText = _languageMapProxy.GetPhrase("APPROX_DISTANCE_FROM");
            IPositionData position = _location.Position;
            if (position != null && position.Type == PositionDataType.GpsPosition)
            {
                bubbleText = _languageMapProxy.GetPhrase("DISTANCE_FROM");
            }
            return bubbleText;
        }

        /// <summary>
        /// Coordinates arrive from the page as strings. The search runs on a new thread, and while
        /// the cached state is disconnected nothing is searched and no completion callback is
        /// raised here.
        /// </summary>
        public void DoLocalSearch(string query, string latitude, string longitude)
        {
            Logger.Log("DoLocalSearch() Start ");
            if (_lastKnownConnectionState != ConnectionState.EBingApiDisconnected && _lastKnownConnectionState != ConnectionState.EDisconnected)
            {
                _bingPoiSearcher.PositionData = new MyLocationPositioningData(latitude, longitude);
                _bingPoiSearcher.Query = query;
                // Each search replaces the field with a new thread; earlier threads are not
                // joined.
                _searchThread = new Thread(_bingPoiSearcher.Search);
                _searchThread.Start();
            }
            Logger.Log("DoLocalSearch() End ");
        }

        public void SearchComplete()
        {
            _notificationAreaController.SearchCompleted();
        }

        public void SearchCompleteNoResults()
        {
            _notificationAreaController.NoSearchResultsFound();
        }

        public void SearchCompleteFailed()
        {
            _notificationAreaController.SearchFailed();
        }

        /// <summary>
        /// The dialog uses the cached state, but a fresh check decides whether the notification
        /// area shows searching.
        /// </summary>
        public void SearchStarted()
        {
            InvokeNoInternetConnectivityDialogIfMappingOrSearchUnavailable();
            ConnectionState state = _internetConnectivity.CheckInternetConnectivity();
            if (state != ConnectionState.EDisconnected && state != ConnectionState.EBingApiDisconnected)
            {
                _notificationAreaController.SearchStarted();
            }
        }

        /// <summary>
        /// Panning or zooming turns refresh off, so the map stops jumping back to the user's
        /// position; it never turns refresh on.
        /// </summary>
        public void UserInteractedWithMap()
        {
            if (RefreshState.State)
            {
                FlipRefreshState();
            }
        }

        public void UserClickedTheMap()
        {
            InvokeNoInternetConnectivityDialogIfMappingOrSearchUnavailable();
        }

        public void ReverseLookupComplete(String placeName)
        {
            // Stored only; the notification area shows it when neither an internet nor an R10
            // message is set and no request is in progress.
            _notificationAreaController.LocationText = _languageMapProxy.GetPhrase("YOU_ARE_NEAR") + ": " + placeName;
        }

        /// <summary>
        /// Periodic status callback. It records the current connectivity, then combines the MISALIA
        /// state, that connectivity and the cached GPS state into one decision for CheckR10Status.
        /// </summary>
        public void CheckStatus()
        {
            Logger.Log("CheckStatus() Start");
            ConnectionState thisConnectionState = _internetConnectivity.CheckInternetConnectivity();
            UpdateUiIfConnectionStateChanged(thisConnectionState);
            MISALIAStateProcessor stateProcessor = new MISALIAStateProcessor(MISALIAConnectivity.GetMISALIAState(),
                                                                     thisConnectionState,
                                                                     _gpsStateCache.State);
            CheckR10Status(stateProcessor);
            Logger.Log("CheckStatus() End");
        }

        /// <summary>
        /// Handles three actions: close the application, show the processor's message, or clear the
        /// R10 text. Any other action changes nothing.
        /// </summary>
        internal void CheckR10Status(MISALIAStateProcessor stateProcessor)
        {
            Logger.Log("CheckR10Status() Start");
            MISALIAStateAction actionRequired = stateProcessor.ActionRequired();
            switch (actionRequired)
            {
                case MISALIAStateAction.ECloseApplication:
                    Logger.Log("CheckR10Status() About to exit due to MISALIA state");
                    _userInterface.ExitApplication();
                    break;
                case MISALIAStateAction.EDisplayMessage:
                    Logger.Log("CheckR10Status() About to display message in notification area");
                    _notificationAreaController.SetR10StateText(stateProcessor.GetDisplayMessage());
                    break;
                case MISALIAStateAction.ENoActionRequired:
                    Logger.Log("CheckR10Status() About to clear notification area message");
                    _notificationAreaController.SetR10StateText(string.Empty);
                    break;
            }
            Logger.Log("CheckR10Status() End");
        }

        /// <summary>
        /// On the first check the notification text is always written. Later checks may reload the
        /// map and rewrite the text only when the state changed. EConnected is recorded only once
        /// the map has loaded. For example, if the first check from CreateMapHtmlAndLoadIfConnected
        /// returns EConnected, _mapAlreadyLoaded is still false, so nothing is recorded and the
        /// next CheckStatus takes the first-check branch again.
        /// </summary>
        internal void UpdateUiIfConnectionStateChanged(ConnectionState currentConnectionState)
        {
            if (_lastKnownConnectionState == ConnectionState.EUninitialised)
            {
                UpdateInternetStateNotificationArea(currentConnectionState);
            }
            else
            {
                LoadMapIfInternetConnectionRestored(currentConnectionState);
                if (_lastKnownConnectionState != currentConnectionState)
                {
                    UpdateInternetStateNotificationArea(currentConnectionState);
                }
            }
            if (currentConnectionState != ConnectionState.EConnected || _mapAlreadyLoaded)
                _lastKnownConnectionState = currentConnectionState;
        }

        /// <summary>
        /// Navigates only when moving from either disconnected state to any other state, and only
        /// if the map never loaded. The connection-made message is shown before navigation starts.
        /// </summary>
        private void LoadMapIfInternetConnectionRestored(ConnectionState currentConnectionState)
        {
            if (_lastKnownConnectionState == ConnectionState.EDisconnected || _lastKnownConnectionState == ConnectionState.EBingApiDisconnected)
            {
                if (currentConnectionState != ConnectionState.EDisconnected && currentConnectionState != ConnectionState.EBingApiDisconnected)
                {
                    if (!_mapAlreadyLoaded)
                    {
                        _browserController.ShowConnectionMade();
                        NavigateToMap(currentConnectionState);
                    }
                }
            }
        }

        private void UpdateInternetStateNotificationArea(ConnectionState conState)
        {
            // The message depends on both the connection state and the location service.
            _notificationAreaController.SetInternetStateText(ConnectionStateMessage.Message(conState, _location));
        }

        /// <summary>
        /// Adds or overwrites the entry in memory only; it is persisted by
        /// SaveUsersLayersPreferences.
        /// </summary>
        protected void SetLayerVisibilityPreference(string categoryid, bool value)
        {
            if (!LayerSettings.ContainsKey(categoryid))
            {
                LayerSettings.Add(categoryid, value);
            }
            else
            {
                LayerSettings[categoryid] = value;
            }
        }

        /// <summary>
        /// Key and value pair in the XML form used for the LayerPreferences setting. The value
        /// holds a bool's text, and the public parameterless constructor is what XmlSerializer
        /// needs to rebuild it.
        /// </summary>
        public class LayerPreference
        {
            public string Key = "";
            public string Value = "";

            public LayerPreference()
            {
            }

            public LayerPreference(string key, string value)
            {
                Key = key;
                Value = value;
            }
        }

        /// <summary>
        /// The literal "uninitialised" means nothing has been saved yet and leaves LayerSettings
        /// empty.
        /// </summary>
        public void LoadUsersLayersPreferences()
        {
            Logger.Log(@"LoadUsersLayersPreferences() Start");

            SerializedPrefs = Properties.Settings.Default.LayerPreferences;

            if (SerializedPrefs.Equals("uninitialised"))
            {
                Logger.Log(@"LoadUsersLayersPreferences() No user preferences yet held");
                return;
            }

            Logger.Log(@"LoadUsersLayersPreferences() Loading preferences");
            var serializer = new XmlSerializer(typeof (List<LayerPreference>));
            var stringReader = new StringReader(SerializedPrefs);
            // The reader refuses DTDs and has no resolver, so the stored XML cannot pull in
            // external resources.
            var xmlReader = XmlReader.Create(stringReader, new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null });

            try
            {
                var loadedPrefs = (List<LayerPreference>) serializer.Deserialize(xmlReader);

                foreach (LayerPreference preference in loadedPrefs)
                {
                    // Only the exact text "True", as written by bool.ToString in
                    // SaveUsersLayersPreferences, counts as visible; "true" or any other value
                    // loads as hidden.
                    LayerSettings.Add(preference.Key, preference.Value == "True");
                }
            }
            catch (InvalidOperationException)
            {
                Logger.Log(@"LoadUsersLayersPreferences() Loading preferences error");
                SerializedPrefs = "";
            }

            Logger.Log(@"LoadUsersLayersPreferences() End");
        }

        public void SaveUsersLayersPreferences()
        {
            Logger.Log(@"SaveUsersLayersPreferences() Start");

            var prefs = new List<LayerPreference>(LayerSettings.Count);
            foreach (string key in LayerSettings.Keys)
            {
                prefs.Add(new LayerPreference(key, LayerSettings[key].ToString()));
            }

            var serializer = new XmlSerializer(typeof (List<LayerPreference>));
            var stringWriter = new StringWriter();

            var namespaces = new XmlSerializerNamespaces();
            // Mapping the empty prefix to the empty namespace stops the serializer adding xsi and
            // xsd declarations to the root element.
            namespaces.Add("", "");
            serializer.Serialize(stringWriter, prefs, namespaces);

            Properties.Settings.Default.LayerPreferences = stringWriter.ToString();
            // Writes the user settings to disk; without Save the new value would last only for
            // this run.
            Properties.Settings.Default.Save();

            Logger.Log(@"SaveUsersLayersPreferences() End");
        }
    }
}
