/*
 * Drives the map page hosted in a WinForms WebBrowser by calling functions on its JavaScript
 * MyLocation object. Each public or internal entry point may run on any thread; it queues a
 * matching Do method on the browser's UI thread with BeginInvoke and returns at once, so calls run
 * in the order they were queued. The Do methods build script text and run it through the
 * document's InvokeScript. Before a document exists these updates are dropped, not held back. Text
 * goes through JsEscape and coordinates through UkFormatString, so the built script stays
 * well-formed whatever the text or the current culture.
 */
using System;
using System.Windows.Forms;
using System.Globalization;
using System.Text;
using Galrotro.MisaliaApi;
using Galrotro.MisaliaApi.Contracts;

namespace RalnoRen
{
    public class WebBrowserController
    {
        /// <summary>
        /// Delegate types that carry each Do method into BeginInvoke; several entry points share
        /// one signature, such as the five GPS status calls all using
        /// InvokeBrowserToUpdateGpsRadioStatus.
        /// </summary>
        protected delegate void InvokeBrowserToShowNoConnectivity();
        protected delegate void InvokeBrowserToShowConnectionMade();
        protected delegate void InvokeBrowserToShowPositionMarkerInfoWindow();
        protected delegate void InvokeBrowserNavigate(string path);
        protected delegate void InvokeBrowserToUpdateGpsDisplay(string bubbleText, IPositionData positionData, string infoWindowDisplayText, bool zoomAndPan);
        protected delegate void InvokeBrowserToRefreshRegularlyTriggeredWithGps();
        protected delegate void InvokeBrowserToEnableFindControl();
        protected delegate void InvokeBrowserToUpdateCellIdChangesAndView(bool updateView, IPositionData positionData, string proxyPhrase, string searchBubbleText);
        protected delegate void InvokeBrowserToUpdateCellIdChangesAndForcePositionMarkerToBeShown(IPositionData positionData, string proxyPhrase);
        protected delegate void InvokeBrowserToUpdateGpsFixStatus();
        protected delegate void InvokeBrowserToUpdateGpsRadioStatus();
        protected delegate void InvokeWithString(string jsonObject);
        protected delegate void InvokeBrowserToDisplayNotificationText(string notification);
        protected delegate void InvokeBrowserToFlipRefreshState(bool isRefreshing);
        protected delegate void InvokeSetBubbleText(string text);
        protected delegate void ResetZoomLevel();

        /// <summary>
        /// Set only by the browser constructor, since the setter is private; the parameterless
        /// constructor leaves it null.
        /// </summary>
        public WebBrowser Browser { get; private set; }

        internal WebBrowserController() { }

        internal WebBrowserController(WebBrowser browser)
        {
            Browser = browser;
            // With this false, script errors raised inside the page are reported rather than
            // silently swallowed.
            Browser.ScriptErrorsSuppressed = false;
        }

        public virtual void ShowNoConnectivityWhenDocumentCompleted()
        {
            // Defers the no-connectivity call until a page has loaded, because before then
            // Document is null and the call would be dropped.
            Browser.DocumentCompleted += new WebBrowserDocumentCompletedEventHandler(ShowNoConnectivity);
        }

        internal virtual void ShowNoConnectivity(object o, WebBrowserDocumentCompletedEventArgs args)
        {
            // Control.BeginInvoke needs the browser's window handle to exist, and throws
            // InvalidOperationException if it does not.
            Browser.BeginInvoke(new InvokeBrowserToShowNoConnectivity(DoShowNoConnectivity));
            // Removing a new delegate for the same target and method unhooks the one added
            // earlier, so this runs for the first completed document only.
            Browser.DocumentCompleted -= new WebBrowserDocumentCompletedEventHandler(ShowNoConnectivity);
        }

        internal virtual void ShowConnectionMade()
        {
            Browser.BeginInvoke(new InvokeBrowserToShowConnectionMade(DoShowConnectionMade));
        }

        internal virtual void Navigate(string path)
        {
            Browser.BeginInvoke(new InvokeBrowserNavigate(DoNavigate), path);
        }

        internal virtual void MoveGpsMarker(string bubbleText, IPositionData positionData, string infoWindowDisplayText, bool zoomAndPan)
        {
            Browser.BeginInvoke(new InvokeBrowserToUpdateGpsDisplay(DoMoveGpsMarker), bubbleText, positionData, infoWindowDisplayText, zoomAndPan);
        }

        internal virtual void RefreshRegularlyTriggeredWithGps()
        {
            Browser.BeginInvoke(new InvokeBrowserToRefreshRegularlyTriggeredWithGps(DoRefreshRegularlyTriggeredWithGps));
        }

        internal virtual void EnableFindControl()
        {
            Browser.BeginInvoke(new InvokeBrowserToEnableFindControl(DoEnableFindControl));
        }

        internal virtual void SetSearchBubbleText(string text)
        {
            Browser.BeginInvoke(new InvokeSetBubbleText(DoSetSearchBubbleText), text);
        }
        
        internal virtual void MoveCellIdMarker(IPositionData positionData, string infoWindowDisplayText, string searchBubbleText, bool updateView)
        {
            // The arguments are reordered here so updateView comes first, matching the delegate
            // and DoMoveCellIdMarkerAndUpdateViewIfRequired.
            Browser.BeginInvoke(new InvokeBrowserToUpdateCellIdChangesAndView(DoMoveCellIdMarkerAndUpdateViewIfRequired), updateView, positionData, infoWindowDisplayText, searchBubbleText);
        }

        internal virtual void ShowCellIdMarker(IPositionData positionData, string infoWindowDisplayText)
        {
            Browser.BeginInvoke(new InvokeBrowserToUpdateCellIdChangesAndForcePositionMarkerToBeShown(DoShowCellIdMarker), positionData, infoWindowDisplayText);
        }

        internal virtual void SearchCompleted(string json)
        {
            Browser.BeginInvoke(new InvokeWithString(DoSearchCompleted), json);
        }

        internal virtual void GpsNotPresent()
        {
            Browser.BeginInvoke(new InvokeBrowserToUpdateGpsRadioStatus(DoGpsNotPresent));
        }

        internal virtual void GpsOff()
        {
            Browser.BeginInvoke(new InvokeBrowserToUpdateGpsRadioStatus(DoGpsOff));
        }

        internal virtual void GpsOnNotResponding()
        {
            Browser.BeginInvoke(new InvokeBrowserToUpdateGpsRadioStatus(DoGpsOnNotResponding));
        }

        internal virtual void GpsOnFix()
        {
            Browser.BeginInvoke(new InvokeBrowserToUpdateGpsRadioStatus(DoGpsOnFix));
        }

        internal virtual void GpsOnNoFix()
        {
            Browser.BeginInvoke(new InvokeBrowserToUpdateGpsRadioStatus(DoGpsOnNoFix));
        }

        internal virtual void DisplayNotificationText(string notification)
        {
            Browser.BeginInvoke(new InvokeBrowserToDisplayNotificationText(DoDisplayNotificationText), notification);
        }

        internal virtual void RefreshStateFlipped(bool isRefreshing)
        {
            Browser.BeginInvoke(new InvokeBrowserToFlipRefreshState(DoRefreshStateFlipped), isRefreshing);
        }

        #region Protected methods

        protected void DoShowConnectionMade()
        {
            // Document is null until a page has loaded; the call then does nothing and is not
            // retried.
            if (Browser.Document != null)
            {
                Browser.Document.InvokeScript("MyLocation.internetConnectionRestored");
            }
        }

        protected void DoShowNoConnectivity()
        {
            if (Browser.Document != null)
            {
                Browser.Document.InvokeScript("MyLocation.noInternetConnectivity");
            }
        }

        protected void DoNavigate(string path)
        {
            // new Uri throws UriFormatException unless path is an absolute URI. It does so on the
            // UI thread, inside the queued call, not in Navigate.
            Browser.Url = new Uri(path);
        }

        protected void DoMoveGpsMarker(string bubbleText, IPositionData positionData, string infoWindowDisplayText, bool zoomAndPan)
        {
            if (Browser.Document != null)
            {
                // Sets the bubble text first, so the marker moved by the next call shows the new
                // distance string.
                Browser.Document.InvokeScript("eval", new object[] {"MyLocation.setPoiDistanceString(\"" + JsEscape(bubbleText) + "\");"});
                // Boolean.ToString gives "True" or "False", which JavaScript would not read as
                // literals, so it is lowered to true or false.
                Browser.Document.InvokeScript("eval", new object[] {"MyLocation.moveGpsMarker(" + UkFormatString(positionData.Latitude) + ", " + UkFormatString(positionData.Longitude) + ", \"" + JsEscape(infoWindowDisplayText) + "\", " + zoomAndPan.ToString().ToLower() + ");"});
            }
        }

        protected void DoRefreshRegularlyTriggeredWithGps()
        {
            if (Browser.Document != null)
            {
                Browser.Document.InvokeScript("eval", new object[] {"MyLocation.refreshRegularlyTriggeredWithGps();"});
            }
        }

        protected void DoEnableFindControl()
        {
            if (Browser.Document != null)
            {
                Browser.Document.InvokeScript("eval", new object[] { "MyLocation.enableFindControl();" });
            }
        }

        protected void DoSetSearchBubbleText(string text)
        {
            if (Browser.Document == null)
                return;
            // Same bubble update as in DoMoveGpsMarker, for search results without moving any
            // marker.
            Browser.Document.InvokeScript("eval", new[] { "MyLocation.setPoiDistanceString(\"" + JsEscape(text) + "\");" });
        }

        protected void DoMoveCellIdMarkerAndUpdateViewIfRequired(bool updateViewRequired, IPositionData positionData, string infoWindowDisplayText, string searchBubbleText)
        {
            if (Browser.Document == null)
                return;
            Browser.Document.InvokeScript("eval", new[] { "MyLocation.setPoiDistanceString(\"" + JsEscape(searchBubbleText) + "\");" });
            Browser.Document.InvokeScript("eval", new object[] {"MyLocation.moveCellIDMarker(" + UkFormatString(positionData.Latitude) + ", " + UkFormatString(positionData.Longitude) + ", \"" + JsEscape(infoWindowDisplayText) + "\");"});
            // Chooses between recentring the map on the accuracy circle and only redrawing the
            // circle around the moved marker. A false updateViewRequired leaves the user's current
            // pan and zoom as they are.
            if (updateViewRequired)
            {
                // The converted accuracy is written unquoted as the first argument, so it must
                // read as a JavaScript number. The colour name, taken from the position's source
                // type, is written as a quoted string.
                Browser.Document.InvokeScript("eval", new object[] {"MyLocation.drawRadiusAndCenterScaleMap(" + DistanceConversion.ConvertMToMiles(positionData.Accuracy.ToString()) + ", \"" + DbInfo.ConvertDbSourceToColour(positionData.Type) + "\");"});
            }
            else
            {
                Browser.Document.InvokeScript("eval", new object[] {"MyLocation.drawRadius(" + DistanceConversion.ConvertMToMiles(positionData.Accuracy.ToString()) + ", \"" + DbInfo.ConvertDbSourceToColour(positionData.Type) + "\");"});
            }
        }

        protected void DoShowCellIdMarker(IPositionData positionData, string infoWindowDisplayText)
        {
            if (Browser.Document == null)
                return;
            // Moves the marker, draws its radius and recentres, then forces the info box open. The
            // box is opened last so it shows on the final marker position and view.
            Browser.Document.InvokeScript("eval", new object[] {"MyLocation.moveCellIDMarker(" + UkFormatString(positionData.Latitude) + ", " + UkFormatString(positionData.Longitude) + ", \"" + JsEscape(infoWindowDisplayText) + "\");"});
            Browser.Document.InvokeScript("eval", new object[] {"MyLocation.drawRadiusAndCenterScaleMap(" + DistanceConversion.ConvertMToMiles(positionData.Accuracy.ToString()) + ", \"" + DbInfo.ConvertDbSourceToColour(positionData.Type) + "\");"});
            Browser.Document.InvokeScript("eval", new object[] {"MyLocation.forcePositionMarkerInfoboxToBeShown();"});
        }

        protected void DoSearchCompleted(string json)
        {
            if (Browser.Document == null)
                return;
            // json is written as-is, not quoted or escaped, so it must already be a complete
            // JavaScript expression such as an object or array literal.
            Browser.Document.InvokeScript("eval", new object[] {"MyLocation.bingSearchCompleted(" + json + ");"});
        }

        protected void DoDisplayNotificationText(string notification)
        {
            if (Browser.Document == null)
                return;
            Browser.Document.InvokeScript("eval", new object[] { "MyLocation.updateNotificationArea(\"" + JsEscape(notification) + "\");" });
        }

        protected void DoRefreshStateFlipped(bool isRefreshing)
        {
            if (Browser.Document == null)
                return;
            // Lowercased for the same reason as zoomAndPan: JavaScript needs true or false.
            Browser.Document.InvokeScript("eval", new object[] { "MyLocation.refreshStateFlipped(" + isRefreshing.ToString().ToLower() + ");" });
        }

        protected void DoGpsNotPresent()
        {
            if (Browser.Document == null)
                return;
            // Each GPS status method sends a device state and then a fix state. Only DoGpsOnFix
            // reports a fix; every other state also clears it with noGpsFixAvailable.
            Browser.Document.InvokeScript("eval", new object[] { "MyLocation.gpsDeviceNotPresent();" });
            Browser.Document.InvokeScript("eval", new object[] { "MyLocation.noGpsFixAvailable();" });
        }

        protected void DoGpsOff()
        {
            if (Browser.Document == null)
                return;
            Browser.Document.InvokeScript("eval", new object[] { "MyLocation.gpsDevicePresentAndTurnedOff();" });
            Browser.Document.InvokeScript("eval", new object[] { "MyLocation.noGpsFixAvailable();" });
        }

        protected void DoGpsOnNotResponding()
        {
            if (Browser.Document == null)
                return;
            Browser.Document.InvokeScript("eval", new object[] { "MyLocation.gpsDevicePresentAndTurnedOn();" });
            Browser.Document.InvokeScript("eval", new object[] { "MyLocation.noGpsFixAvailable();" });
        }

        protected void DoGpsOnFix()        
        {
            if (Browser.Document == null)
                return;                        
            Browser.Document.InvokeScript("eval", new object[] { "MyLocation.gpsDevicePresentAndTurnedOn();" });            
            Browser.Document.InvokeScript("eval", new object[] { "MyLocation.gpsFixAcquired();" });
        }

        protected void DoGpsOnNoFix()
        {
            if (Browser.Document == null)
                return;
            Browser.Document.InvokeScript("eval", new object[] { "MyLocation.gpsDevicePresentAndTurnedOn();" });
            Browser.Document.InvokeScript("eval", new object[] { "MyLocation.noGpsFixAvailable();" });
        }

        /// <summary>
        /// Builds a number literal with a '.' decimal separator whatever the thread's culture. For
        /// example, 51.5 under a culture that uses ',' would come out as "51,5" and split into two
        /// script arguments; en-GB gives "51.5".
        /// </summary>
        private static string UkFormatString(double number)
        {
            return number.ToString(CultureInfo.CreateSpecificCulture("en-GB"));
        }

        /// <summary>
        /// Makes text safe to place between double quotes in the built script. Null or empty input
        /// gives an empty string, so the script receives "".
        /// </summary>
        private static string JsEscape(string value)
        {
            if (string.IsNullOrEmpty(value))
                return string.Empty;
            var sb = new StringBuilder(value.Length);
            foreach (char c in value)
            {
                if (c == '\\' || c == '"' || c == '\'' || c == '<' || c == '>' || c == '&' || c < 0x20 || c == '\u2028' || c == '\u2029')
                    sb.Append("\\u").Append(((int)c).ToString("x4", CultureInfo.InvariantCulture));
                else
                    sb.Append(c);
            }
            return sb.ToString();
        }

        #endregion
    }
}
