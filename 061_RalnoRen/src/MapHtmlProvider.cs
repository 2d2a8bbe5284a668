/*
 * Unpacks the map page, its script, stylesheet and images from the assembly's embedded resources
 * into a per-user application data folder, rewriting the page and script on the way. CreateMapHtml
 * creates the folder, stores the path and layer settings in fields, then extracts each file. The
 * script pass swaps quoted @ tags for localised phrases, the starting position, timing values and
 * a JavaScript array of layer objects built from the preferences. Every substitution goes through
 * ReplaceTags. Path gives the page location once CreateMapHtml has run, and Dispose hands the same
 * folder to FileOperations.DeleteFolder.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Reflection;



namespace RalnoRen
{
    public class MapHtmlProvider : IDisposable
    {
        #region Member Variables

        /// <summary>
        /// Folder the files are written to; empty until CreateMapHtml sets it, so before then Path
        /// returns only "\map.html".
        /// </summary>
        private string _path = string.Empty;
        /// <summary>
        /// Per category id, whether that layer starts displayed; read by AddLayerObjects, where a
        /// category missing from it is shown.
        /// </summary>
        private Dictionary<string, bool> _layerSettings = new Dictionary<string, bool>();

        #endregion

        #region Constants

        /// <summary>
        /// Default Bing Maps API version, used when the registry gives no value.
        /// </summary>
        private const string BingMapsApiVersion = "7.0";

        /// <summary>
        /// Fallback map start point, used only when the preferences give a null latitude or
        /// longitude.
        /// </summary>
        private const string InitialLat = "53.800651";
        private const string InitialLon = "-4.064941";

        /// <summary>
        /// Output file names begin with a backslash so they can be appended straight to _path.
        /// </summary>
        private const string MapNameExtension = "\\map.html";
        private const string MapJsExtension = "\\map.js";

        private const string VfLogoExtension = "\\vfJewel.bmp";
        private const string VfInfocloseExtension = "\\infoWinClose.png";
        private const string MarkerLogoExtension = "\\myMarker.png";
        private const string PoiMarkerLogoExtension = "\\uncategorisedPoi.png";
        private const string VfPoiSearchButtonExtension = "\\dropDown.png";
        private const string VfTargetIconExtension = "\\targetIcon.png";
        private const string VfTargetPressedIconExtension = "\\targetPressedIcon.png";
        private const string VfGpsOnIconExtension = "\\gpsOn.png";
        private const string VfGpsOffIconExtension = "\\gpsOff.png";
        private const string VfSearchIconExtension = "\\searchIcon.png";
        private const string VfGpsPlusExtension = "\\gpsControlPlus.png";
        private const string VfGpsMinusExtension = "\\gpsControlMinus.png";
        private const string VfPoiRemoveIconExtension = "\\removePoiCross.png";
        private const string VfLeftArrowExtension = "\\leftArrow.png";
        private const string VfRightArrowExtension = "\\rightArrow.png";
        private const string VfUpArrowExtension = "\\upArrow.png";
        private const string VfDownArrowExtension = "\\downArrow.png";
        private const string VfOuterCompassExtension = "\\outerCompass.png";        
        private const string VfZoomInExtension = "\\zoomIn.png";
        private const string VfZoomOutExtension = "\\zoomOut.png";
        private const string VfZoomScrollerExtension = "\\zoomScroller.png";
        private const string VfZoomBarExtension = "\\zoomBar.png";
        private const string VfGalrotroshopIconExtension = "\\galrotroShop.png";
        private const string VfWifihotspotIconExtension = "\\wifiHotspot.png";
        private const string VfGalrotroshopPoiIconExtension = "\\galrotroShopPoi.png";
        private const string VfWifihotspotPoiIconExtension = "\\wifiHotspotPoi.png";

        /// <summary>
        /// Manifest resource names inside the assembly; a name with no matching resource yields no
        /// stream and that file is skipped without error.
        /// </summary>
        private const string VfLogoResource = "RalnoRen.images.vfJewel.bmp";
        private const string VfInfocloseResource = "RalnoRen.images.infoWinClose.png";
        private const string VfTargetIconResource = "RalnoRen.images.targetIcon.png";
        private const string VfTargetPressedIconResource = "RalnoRen.images.targetPressedIcon.png";
        private const string VfSearchIconResource = "RalnoRen.images.searchIcon.png";
        private const string VfGpsOnIconResource = "RalnoRen.images.gpsOn.png";
        private const string VfGpsOffIconResource = "RalnoRen.images.gpsOff.png";
        private const string VfGpsPlusResource = "RalnoRen.images.gpsControlPlus.png";
        private const string VfGpsMinusResource = "RalnoRen.images.gpsControlMinus.png";
        private const string VfPoiSearchButtonResource = "RalnoRen.images.dropDown.png";
        private const string VfPoiRemoveIconResource = "RalnoRen.images.removePoiCross.png";
        private const string MarkerLogoResource = "RalnoRen.images.myMarker.png";
        private const string PoiMarkerLogoResource = "RalnoRen.images.uncategorisedPoi.png";
        private const string VfLeftArrowResource = "RalnoRen.images.leftArrow.png";
        private const string VfRightArrowResource = "RalnoRen.images.rightArrow.png";
        private const string VfUpArrowResource = "RalnoRen.images.upArrow.png";
        private const string VfDownArrowResource = "RalnoRen.images.downArrow.png";
        private const string VfZoomInResource = "RalnoRen.images.zoomIn.png";
        private const string VfZoomOutResource = "RalnoRen.images.zoomOut.png";
        private const string VfOuterCompassResource = "RalnoRen.images.outerCompass.png";
        private const string VfZoomScrollerResource = "RalnoRen.images.zoomScroller.png";
        private const string VfZoomBarResource = "RalnoRen.images.zoomBar.png";
        private const string VfGalrotroshopIconResource = "RalnoRen.images.galrotroShop.png";
        private const string VfWifihotspotIconResource = "RalnoRen.images.wifiHotspot.png";
        private const string VfGalrotroshopPoiIconResource = "RalnoRen.images.galrotroShopPoi.png";
        private const string VfWifihotspotPoiIconResource = "RalnoRen.images.wifiHotspotPoi.png";
        /// <summary>
        /// The page resource is stored under this name but written out as map.html.
        /// </summary>
        private const string MapHtml = "RalnoRen.Html.bingmap7.html";
        private const string MapJs = "RalnoRen.Html.map.js";
        private const string DebuggingConsoleJs = "RalnoRen.Html.debuggingConsole.js";

        #endregion

        #region IDisposable Members

        /// <summary>
        /// Rebuilds the folder path rather than reading _path, so it passes the same folder even if
        /// CreateMapHtml never ran.
        /// </summary>
        public void Dispose()
        {
            FileOperations.DeleteFolder(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\Galrotro\\My Location");
        }

        #endregion

        #region Public methods

        #region CreateMapHtml

        /// <summary>
        /// Order matters: the folder must exist before any FileStream is opened in it, and
        /// _layerSettings must be stored before the script is extracted because AddLayerObjects
        /// reads it. FileMode.Create overwrites files left by an earlier run.
        /// </summary>
        public void CreateMapHtml(OpCoPreferences opCoPreferences, Dictionary<string, bool> layerSettings)
        {
            // CreateDirectory does nothing when the folder already exists.
            Directory.CreateDirectory(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\Galrotro\\My Location");

            _path = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\Galrotro\\My Location";
            _layerSettings = layerSettings;

            // Only the page and the script are rewritten; the stylesheet, console script and
            // images are copied byte for byte.
            ExtractMappingHtmlResource(MapHtml, _path + MapNameExtension);
            ExtractMappingScriptResource(MapJs, _path + MapJsExtension, opCoPreferences);
            ExtractResource(DebuggingConsoleJs, _path + "\\debuggingConsole.js");
            ExtractResource("RalnoRen.style.css", _path + "\\style.css");
            ExtractResource(VfLogoResource, _path + VfLogoExtension);
            ExtractResource(MarkerLogoResource, _path + MarkerLogoExtension);
            ExtractResource(PoiMarkerLogoResource, _path + PoiMarkerLogoExtension);
            ExtractResource(VfInfocloseResource, _path + VfInfocloseExtension);
            ExtractResource(VfPoiSearchButtonResource, _path + VfPoiSearchButtonExtension);
            ExtractResource(VfGpsPlusResource, _path + VfGpsPlusExtension);
            ExtractResource(VfGpsMinusResource, _path + VfGpsMinusExtension);            
            ExtractResource(VfTargetIconResource, _path + VfTargetIconExtension);
            ExtractResource(VfTargetPressedIconResource, _path + VfTargetPressedIconExtension);
            ExtractResource(VfSearchIconResource, _path + VfSearchIconExtension);
            ExtractResource(VfGpsOnIconResource, _path + VfGpsOnIconExtension);
            ExtractResource(VfGpsOffIconResource, _path + VfGpsOffIconExtension);
            ExtractResource(VfPoiRemoveIconResource, _path + VfPoiRemoveIconExtension);
            ExtractResource(VfLeftArrowResource, _path + VfLeftArrowExtension);
            ExtractResource(VfRightArrowResource, _path + VfRightArrowExtension);
            ExtractResource(VfUpArrowResource, _path + VfUpArrowExtension);
            ExtractResource(VfDownArrowResource, _path + VfDownArrowExtension);
            ExtractResource(VfOuterCompassResource, _path + VfOuterCompassExtension); 
            ExtractResource(VfZoomInResource, _path + VfZoomInExtension);
            ExtractResource(VfZoomOutResource, _path + VfZoomOutExtension);
            ExtractResource(VfZoomScrollerResource, _path + VfZoomScrollerExtension);
            ExtractResource(VfZoomBarResource, _path + VfZoomBarExtension);
            ExtractResource(VfGalrotroshopIconResource, _path + VfGalrotroshopIconExtension);
            ExtractResource(VfWifihotspotIconResource, _path + VfWifihotspotIconExtension);
            ExtractResource(VfGalrotroshopPoiIconResource, _path + VfGalrotroshopPoiIconExtension);
            ExtractResource(VfWifihotspotPoiIconResource, _path + VfWifihotspotPoiIconExtension);
        }

        /// <summary>
        /// Full path of the extracted page: the application data folder followed by \Galrotro\My
        /// Location\map.html.
        /// </summary>
        public string Path()
        {
            return _path + MapNameExtension;
        }

        #endregion

        #endregion

        #region Private methods

        #region ExtractMappingHtmlResource

        /// <summary>
        /// Reads the whole resource, decodes it as UTF-8, fills the Bing culture and API version,
        /// and re-encodes it, so the written file can differ in length from the resource.
        /// </summary>
        private void ExtractMappingHtmlResource(string resourceName, string outputPath)
        {
            Stream myStream = Assembly.GetExecutingAssembly().GetManifestResourceStream(resourceName);

            if (myStream != null)
            {
                // Convert.ToInt32 throws OverflowException for a resource longer than int.MaxValue
                // bytes.
                int bytesToRead = Convert.ToInt32(myStream.Length);
                byte[] buffer = new byte[bytesToRead];
                myStream.Read(buffer, 0, bytesToRead);

                string htmlString = System.Text.Encoding.UTF8.GetString(buffer);
                htmlString = ReplaceBingMapsUrlParameters(htmlString);
                buffer = System.Text.Encoding.UTF8.GetBytes(htmlString);
                
                FileStream aFile = new FileStream(outputPath, FileMode.Create, FileAccess.ReadWrite);
                aFile.Write(buffer, 0, buffer.Length);
                aFile.Close();
                aFile.Dispose();
            }
        }

        #endregion

        #region ExtractMappingScriptResource

        private void ExtractMappingScriptResource(string resourceName, string outputPath, OpCoPreferences opCoPreferences)
        {
            Stream myStream = Assembly.GetExecutingAssembly().GetManifestResourceStream(resourceName);

            if (myStream != null)
            {
                int bytesToRead = Convert.ToInt32(myStream.Length);
                byte[] buffer = new byte[bytesToRead];
                myStream.Read(buffer, 0, bytesToRead);

                string scriptString = System.Text.Encoding.UTF8.GetString(buffer);
                // The preferences' latitude and longitude are wrapped in MyLocationPositioningData
                // so ReplaceStartingLonLat can apply its fallback.
                scriptString = ReplaceStartingLonLat(scriptString, new MyLocationPositioningData(opCoPreferences.Latitude, opCoPreferences.Longitude));
                scriptString = LocaliseText(scriptString, "@GPS_RADIO_TEXT", "GPS_RADIO");
                scriptString = LocaliseText(scriptString, "@ON_TEXT", "ON");
                scriptString = LocaliseText(scriptString, "@OFF_TEXT", "OFF");
                scriptString = LocaliseText(scriptString, "@TRACK_MY_LOCATION_TOOLTIP_ON", "TRACK_MY_LOCATION_TOOLTIP_ON");
                scriptString = LocaliseText(scriptString, "@TRACK_MY_LOCATION_TOOLTIP_OFF", "TRACK_MY_LOCATION_TOOLTIP_OFF");
                scriptString = LocaliseText(scriptString, "@POINTS_OF_INTEREST", "POINTS_OF_INTEREST");
                scriptString = LocaliseText(scriptString, "@SEARCH_FOR_POI_TEXT", "SEARCH_FOR_POI");
                scriptString = LocaliseText(scriptString, "@STATUS_TEXT", "STATUS");
                scriptString = LocaliseText(scriptString, "@APPROX_KM_FROM_TEXT", "APPROX_KM_FROM_TEXT");
                scriptString = LocaliseText(scriptString, "@APPROX_MILES_FROM_TEXT", "APPROX_MILES_FROM_TEXT");
                scriptString = LocaliseText(scriptString, "@ACQUIRED_TEXT", "ACQUIRED");
                scriptString = LocaliseText(scriptString, "@REQUESTING_TEXT", "REQUESTING");
                scriptString = LocaliseText(scriptString, "@CLEAR_TEXT", "CLEAR");
                scriptString = LocaliseText(scriptString, "@BIRDS_EYE_TEXT", "BIRDS_EYE");
                scriptString = LocaliseText(scriptString, "@ROAD_TEXT", "ROAD");
                scriptString = LocaliseText(scriptString, "@LONDON_STREET_MAP_TEXT", "LONDON_STREET_MAP");
                scriptString = LocaliseText(scriptString, "@ORDNANCE_SURVEY_MAP_TEXT", "ORDNANCE_SURVEY_MAP");
                scriptString = LocaliseText(scriptString, "@AUTOMATIC_TEXT", "AUTOMATIC");
                scriptString = LocaliseText(scriptString, "@ZOOM_IN_TEXT", "ZOOM_IN");
                scriptString = LocaliseText(scriptString, "@ZOOM_OUT_TEXT", "ZOOM_OUT");
                scriptString = LocaliseText(scriptString, "@PAN_CONTROL_TEXT", "PAN_CONTROL_TEXT");
                scriptString = LocaliseText(scriptString, "@CULTURE", "BING_MAPS_CULTURE");
                scriptString = LocaliseText(scriptString, "@APPROX_DISTANCE_FROM_TEXT", "APPROX_DISTANCE_FROM");
                scriptString = LocaliseText(scriptString, "@DISTANCE_FROM_TEXT", "DISTANCE_FROM");

                // Runs after every LocaliseText call; layer tooltips are looked up inside
                // AddLayerObjects itself.
                scriptString = AddLayerObjects(scriptString, opCoPreferences);

                // The quoted tag is replaced by a bare number, so the script gets a numeric
                // literal: an interval of 30 becomes 30000.
                scriptString = ReplaceTags(scriptString, "\"@STATIONARYINTERVALDELAY\"", (
                    opCoPreferences.StationaryInterval*1000).ToString());
                scriptString = ReplaceTags(scriptString, "\"@REFRESH_LAYER_INTERVAL_DELAY\"", (
                    opCoPreferences.LayerRefreshInterval * 1000).ToString());


                buffer = System.Text.Encoding.UTF8.GetBytes(scriptString);

                FileStream aFile = new FileStream(outputPath, FileMode.Create, FileAccess.ReadWrite);
                aFile.Write(buffer, 0, buffer.Length);
                aFile.Close();
                aFile.Dispose();
            }
        }

        #endregion

        #region ReplaceBingMapsUrlParameters

        internal string ReplaceBingMapsUrlParameters(string inputString)
        {
            string culture = LanguageMapProxy.GetInstance.GetPhrase("BING_MAPS_CULTURE");
            string returnString = ReplaceTags(inputString, "'@BINGCULTURE'", culture);

            // Build the string used to access the requested version of bingmaps control (if there is one).
            string bingMapsVersion = RegistryAccess.RegistryReader.ReadCurrentUserRegKey(RegistryAccess.RegistryKeys.MyLocationSubkey, 
                RegistryAccess.RegistryKeys.MyLocationBingMapsVersion);
            // A registry value that comes back null or empty falls back to 7.0.
            if (string.IsNullOrEmpty(bingMapsVersion))
                bingMapsVersion = BingMapsApiVersion;

            returnString = ReplaceTags(returnString, "@BING_API_VERSION", bingMapsVersion);

            return returnString;
        }

        #endregion

        #region LocaliseText

        internal string LocaliseText(string inputString, string tagString, string phraseString)
        {
            return ReplaceTags(inputString, "\"" + tagString + "\"", "\"" + LanguageMapProxy.GetInstance.GetPhrase(phraseString) + "\"");
        }

        #endregion

        #region ReplaceStartingLonLat

        /// <summary>
        /// Latitude and longitude replace their quoted tags as bare text, giving numbers in the
        /// script. If either is null both fall back to the fixed defaults, so a half-set position
        /// is never mixed with a default.
        /// </summary>
        internal string ReplaceStartingLonLat(string inputString, MyLocationPositioningData startingLocation)
        {
            string lat = startingLocation.Latitude;
            string lon = startingLocation.Longitude;

            if (lat == null || lon == null)
            {
                lat = InitialLat;
                lon = InitialLon;
            }

            string returnString = ReplaceTags(inputString, "\"@STARTING_LAT\"", lat);
            returnString = ReplaceTags(returnString, "\"@STARTING_LON\"", lon);
            
            return returnString;
        }

        #endregion

        #region AddLayerObjects

        internal string AddLayerObjects(string inputString, OpCoPreferences opCoPreferences)
        {
            string layerArrays = "[";
            Layer[] layerObjects = opCoPreferences.LayersCollection;

            // A null layer collection still yields [], so the tag is always replaced.
            if (layerObjects != null)
            {
                for (int i = 0; i < layerObjects.Length; i++)
                {
                    // The separator goes before every item but the first, so there is never a
                    // trailing comma.
                    if (i != 0)
                        layerArrays += ", ";

                    // Toggle's ToString gives True or False; lower-casing turns it into a
                    // JavaScript boolean. Tooltip holds a phrase key, resolved here through
                    // GetPhrase.
                    layerArrays += "{categoryId : \"" + layerObjects[i].CategoryId + "\", toggle : " +
                                   layerObjects[i].Toggle.ToString().ToLower() + ", tooltip : \"" +
                                   LanguageMapProxy.GetInstance.GetPhrase(layerObjects[i].Tooltip) + "\", iconId : \"" + 
                                   layerObjects[i].IconId + "\", keywords : [";

                    for (int j = 0; j < layerObjects[i].Keywords.Count; j++)
                    {
                        if (j != 0)
                            layerArrays += ", ";

                        layerArrays += "\"" + layerObjects[i].Keywords[j] + "\"";
                    }

                    layerArrays += "], displayed : ";
                    
                    // A saved setting wins; a layer with no saved setting starts displayed.
                    if (_layerSettings.ContainsKey(layerObjects[i].CategoryId))
                    {
                        layerArrays += _layerSettings[layerObjects[i].CategoryId] ? "true" : "false";
                    }
                    else
                    {
                        layerArrays += "true";
                    }

                    // Every layer starts with a visiblePoiCount of zero.
                    layerArrays += ", visiblePoiCount : 0}";
                }
            }

            layerArrays += "]";

            return ReplaceTags(inputString, "\"@LAYEROBJECTS\"", layerArrays);
        }

        #endregion

        #region ExtractResource

        /// <summary>
        /// Plain byte copy of a resource to disk; a resource name with no match writes nothing.
        /// </summary>
        private static void ExtractResource(string resourceName, string outputPath)
        {
            Stream myStream = Assembly.GetExecutingAssembly().GetManifestResourceStream(resourceName);

            if (myStream != null)
            {
                int bytesToRead = Convert.ToInt32(myStream.Length);
                byte[] buffer = new byte[bytesToRead];
                myStream.Read(buffer, 0, bytesToRead);

                FileStream aFile = new FileStream(outputPath, FileMode.Create, FileAccess.ReadWrite);
                aFile.Write(buffer, 0, bytesToRead);
                aFile.Close();
                aFile.Dispose();
            }
        }

        #endregion

        #region ReplaceTags

        /// <summary>
        /// Guard order: null or empty input gives an empty string; an empty tag or empty new value
        /// returns the input unchanged, leaving the tag in the output. Otherwise every occurrence
        /// is replaced, matching case exactly.
        /// </summary>
        internal string ReplaceTags(string inputString, string tagName, string newValue)
        {
            if (string.IsNullOrEmpty(inputString))
                return string.Empty;

            if (string.IsNullOrEmpty(tagName) || string.IsNullOrEmpty(newValue))
                return inputString;

            return (inputString.Replace(tagName, newValue));
        }

        #endregion
        
        #endregion
    }
}
