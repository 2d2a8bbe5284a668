using System;
using System.Collections.Generic;
using System.Globalization;
using System.Web.Script.Serialization;
using BingSearchProxy;
using Galrotro.Diagnostics;

namespace RalnoRen
{
    /// <summary>
    /// Searches the points of interest matching the query around the given position through the search web
    /// service, nearest first, and hands them to the map page as a JSON array of {name, latitude, longitude,
    /// distance}. A failed call or an error answer is told as a failed search, an empty answer as no results.
    /// Search runs on the caller's thread (ApplicationModel starts it on its own).
    /// </summary>
    public class BingPoiSearcher
    {
        private const int MaximumResults = 25;

        private readonly WebBrowserController _browserController;
        private readonly INotificationAreaController _notificationAreaController;
        private readonly SearchService _searchService;

        public BingPoiSearcher(WebBrowserController browserController, INotificationAreaController notificationAreaController, SearchService searchService)
        {
            _browserController = browserController;
            _notificationAreaController = notificationAreaController;
            _searchService = searchService;
        }

        public MyLocationPositioningData PositionData { get; set; }

        public string Query { get; set; }

        public void Search()
        {
            Logger.Log("Search() Start: " + Query);
            SearchResponse response;
            try
            {
                var request = new SearchRequest
                {
                    Query = Query,
                    UserProfile = new UserProfile
                    {
                        CurrentLocation = new Location
                        {
                            Latitude = Convert.ToDouble(PositionData.LatitudeTo6DecimalPlaces, CultureInfo.InvariantCulture),
                            Longitude = Convert.ToDouble(PositionData.LongitudeTo6DecimalPlaces, CultureInfo.InvariantCulture)
                        },
                        DistanceUnit = DistanceUnit.Kilometer,
                        DistanceUnitSpecified = true
                    },
                    SearchOptions = new SearchOptions { Count = MaximumResults, CountSpecified = true, SortOrder = SortOrder.Distance, SortOrderSpecified = true }
                };
                response = _searchService.Search(request);
            }
            catch (Exception ex)
            {
                Logger.Log("Search() failed: " + ex.Message);
                _notificationAreaController.SearchFailed();
                return;
            }

            if (response == null || response.ResponseSummary == null || response.ResponseSummary.StatusCode != ResponseStatusCode.Success)
            {
                Logger.Log("Search() service answered with an error");
                _notificationAreaController.SearchFailed();
                return;
            }

            var pois = new List<Dictionary<string, object>>();
            if (response.ResultSets != null)
            {
                foreach (SearchResultSet resultSet in response.ResultSets)
                {
                    if (resultSet.Results == null)
                        continue;
                    foreach (SearchResultBase result in resultSet.Results)
                    {
                        if (result.Location == null)
                            continue;
                        pois.Add(new Dictionary<string, object>
                        {
                            { "name", result.Name },
                            { "latitude", result.Location.Latitude },
                            { "longitude", result.Location.Longitude },
                            { "distance", result.Distance }
                        });
                    }
                }
            }

            Logger.Log("Search() End: " + pois.Count + " results");
            if (pois.Count == 0)
            {
                _notificationAreaController.NoSearchResultsFound();
                return;
            }
            _browserController.SearchCompleted(new JavaScriptSerializer().Serialize(pois));
        }
    }
}
