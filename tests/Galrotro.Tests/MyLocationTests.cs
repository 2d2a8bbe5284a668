using System;
using System.Collections.Generic;
using System.Configuration;
using System.Globalization;
using System.Threading;
using System.Web.Script.Serialization;
using System.Windows.Forms;
using BingSearchService;
using RalnoRen;
using RegistryAccess;
using Xunit;

namespace Galrotro.Tests
{
    /// <summary>
    /// MyLocation (061): the point-of-interest search the map page asks for goes through the map model and its
    /// searcher to the search web service (here its stand-in, at the address the configuration gives, as in
    /// MyLocation.exe.config), and the points found come back to the page, nearest first; the privacy notice
    /// counts as seen only for the version that recorded it.
    /// </summary>
    [Collection("InstalledEnvironment")]
    public class MyLocationTests
    {
        /// <summary>The map page's side of the browser (Mono's WebBrowser has no engine to run the page).</summary>
        private class MapPage : WebBrowserController
        {
            public readonly ManualResetEvent SearchAnswered = new ManualResetEvent(false);
            public string Results;

            public MapPage() : base(new WebBrowser())
            {
            }

            internal override void SearchCompleted(string json)
            {
                Results = json;
                SearchAnswered.Set();
            }
        }

        public MyLocationTests()
        {
            Galrotro.Setup.Program.Install(AppDomain.CurrentDomain.BaseDirectory, null);
        }

        [Fact]
        public void PointSearchFromTheMapIsAnsweredAroundTheGivenPositionNearestFirst()
        {
            // The address MyLocation.exe.config gives (here the test's configuration). Read before the client is created:
            // in the test runner's domain Mono's web-services layer, once loaded, leaves the application settings empty.
            string searchServiceUrl = ConfigurationManager.AppSettings["BingSearchProxy.SearchService"];
            using (new SearchServer())
            {
                var page = new MapPage();
                var notificationArea = new NotificationAreaController(page);
                var scriptingEngine = new MapScriptingEngine();
                new ApplicationModel(null, page, notificationArea, null, scriptingEngine, LanguageMapProxy.GetInstance, new OpCoPreferences(),
                    new InternetConnectivity(new ConnectivityProvider()), new BingPoiSearcher(page, notificationArea, new BingSearchProxy.SearchService { Url = searchServiceUrl }));

                // as the page's script calls it: query, longitude, latitude
                scriptingEngine.DoLocalSearch("cash machine", "-0.127758", "51.507351");

                Assert.True(page.SearchAnswered.WaitOne(20000));
                var points = new JavaScriptSerializer().Deserialize<List<Dictionary<string, object>>>(page.Results);
                Assert.Equal(10, points.Count);
                Assert.Equal("cash machine 1", points[0]["name"]);
                for (int i = 0; i < points.Count; i++)
                {
                    double distance = Convert.ToDouble(points[i]["distance"]);
                    Assert.InRange(Convert.ToDouble(points[i]["latitude"]), 51.507351 - 0.02, 51.507351 + 0.02);
                    Assert.InRange(Convert.ToDouble(points[i]["longitude"]), -0.127758 - 0.03, -0.127758 + 0.03);
                    if (i > 0)
                        Assert.True(distance > Convert.ToDouble(points[i - 1]["distance"]));
                }
            }
        }

        [Fact]
        public void PointSearchIsAnsweredAroundTheGivenPositionWhereTheDecimalSeparatorIsAComma()
        {
            using (new SearchServer())
            {
                var page = new MapPage();
                var searcher = new BingPoiSearcher(page, new NotificationAreaController(page), new BingSearchProxy.SearchService { Url = SearchServer.DefaultPrefix + "searchservice.svc" })
                {
                    PositionData = new MyLocationPositioningData("51.507351", "-0.127758"),
                    Query = "cash machine"
                };

                // The search as it runs on a machine set to German.
                CultureInfo culture = Thread.CurrentThread.CurrentCulture;
                Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
                try
                {
                    searcher.Search();
                }
                finally
                {
                    Thread.CurrentThread.CurrentCulture = culture;
                }

                Assert.True(page.SearchAnswered.WaitOne(0));
                var points = new JavaScriptSerializer().Deserialize<List<Dictionary<string, object>>>(page.Results);
                Assert.InRange(Convert.ToDouble(points[0]["latitude"]), 51.507351 - 0.02, 51.507351 + 0.02);
                Assert.InRange(Convert.ToDouble(points[0]["longitude"]), -0.127758 - 0.03, -0.127758 + 0.03);
            }
        }

        [Fact]
        public void PrivacyNoticeCountsAsSeenOnlyForTheVersionThatRecordedIt()
        {
            RegistryWriter.WriteCurrentUserRegKey(RegistryConstants.HKCU_REG_KEY, RegistryConstants.FIRST_TIME_USE_VALUE, VersionNumber.getAppVersion());
            Assert.False(PrivacyWarning.FirstTimeUse());

            RegistryWriter.WriteCurrentUserRegKey(RegistryConstants.HKCU_REG_KEY, RegistryConstants.FIRST_TIME_USE_VALUE, "0.9.0.0");
            Assert.True(PrivacyWarning.FirstTimeUse());
        }
    }
}
