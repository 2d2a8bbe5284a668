// Stand-in for the search web service (SearchService, SOAP over HTTP) that MyLocation's point-of-interest search
// calls. It answers the Search operation from the request it gets: for the query text and the user's position it
// places the requested number of points (at most 10) around that position, the n-th 0.2*n km away on its own
// bearing, named after the query, each with its distance in the requested unit, nearest first. An empty query finds
// nothing; a request that is not a Search answers with a SOAP fault.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Xml.Linq;

namespace BingSearchService
{
    public class SearchServer : IDisposable
    {
        public const string DefaultPrefix = "http://127.0.0.1:8181/searchservice/";

        private static readonly XNamespace Soap = "http://schemas.xmlsoap.org/soap/envelope/";
        private static readonly XNamespace Contracts = "http://dev.virtualearth.net/webservices/v1/search/contracts";
        private static readonly XNamespace Search = "http://dev.virtualearth.net/webservices/v1/search";
        private static readonly XNamespace Common = "http://dev.virtualearth.net/webservices/v1/common";
        private const double EarthRadiusKm = 6371.0;
        private const double KmPerMile = 1.609344;

        private readonly HttpListener _listener = new HttpListener();
        private readonly Thread _thread;

        public SearchServer(string prefix = DefaultPrefix)
        {
            _listener.Prefixes.Add(prefix);
            _listener.Start();
            _thread = new Thread(Serve) { IsBackground = true, Name = "SearchServer" };
            _thread.Start();
        }

        private void Serve()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = _listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                try
                {
                    string request;
                    using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                        request = reader.ReadToEnd();
                    string answer;
                    try
                    {
                        answer = Answer(XDocument.Parse(request));
                        context.Response.StatusCode = 200;
                    }
                    catch (Exception ex)
                    {
                        answer = Fault(ex.Message);
                        context.Response.StatusCode = 500;
                    }
                    byte[] body = Encoding.UTF8.GetBytes(answer);
                    context.Response.ContentType = "text/xml; charset=utf-8";
                    context.Response.ContentLength64 = body.Length;
                    context.Response.OutputStream.Write(body, 0, body.Length);
                    context.Response.Close();
                }
                catch (Exception)
                {
                }
            }
        }

        private static XElement Child(XElement parent, string name)
        {
            return parent == null ? null : parent.Elements().FirstOrDefault(e => e.Name.LocalName == name);
        }

        /// <summary>
        /// Each result carries only a name, location and distance, and the summary always reports
        /// Success; the live service's results also carry details such as an address and phone
        /// number.
        /// </summary>
        private static string Answer(XDocument request)
        {
            XElement body = Child(request.Root, "Body");
            XElement search = Child(body, "Search");
            XElement searchRequest = Child(search, "request");
            if (searchRequest == null)
                throw new InvalidOperationException("Only the Search operation is served.");

            string query = (string)Child(searchRequest, "Query") ?? string.Empty;
            XElement profile = Child(searchRequest, "UserProfile");
            XElement position = Child(profile, "CurrentLocation");
            double latitude = double.Parse((string)Child(position, "Latitude"), CultureInfo.InvariantCulture);
            double longitude = double.Parse((string)Child(position, "Longitude"), CultureInfo.InvariantCulture);
            bool miles = (string)Child(profile, "DistanceUnit") == "Mile";
            XElement countElement = Child(Child(searchRequest, "SearchOptions"), "Count");
            int count = Math.Min(countElement == null ? 10 : int.Parse(countElement.Value), 10);
            if (query.Trim().Length == 0)
                count = 0;

            var results = new XElement(Search + "Results");
            for (int n = 1; n <= count; n++)
            {
                double km = 0.2 * n;
                double bearing = (n * 360.0 / count) * Math.PI / 180.0;
                double lat1 = latitude * Math.PI / 180.0, lon1 = longitude * Math.PI / 180.0, d = km / EarthRadiusKm;
                double lat2 = Math.Asin(Math.Sin(lat1) * Math.Cos(d) + Math.Cos(lat1) * Math.Sin(d) * Math.Cos(bearing));
                double lon2 = lon1 + Math.Atan2(Math.Sin(bearing) * Math.Sin(d) * Math.Cos(lat1), Math.Cos(d) - Math.Sin(lat1) * Math.Sin(lat2));
                results.Add(new XElement(Search + "SearchResultBase",
                    new XElement(Search + "Name", query.Trim() + " " + n),
                    new XElement(Search + "Location",
                        new XElement(Common + "Latitude", Math.Round(lat2 * 180.0 / Math.PI, 6).ToString(CultureInfo.InvariantCulture)),
                        new XElement(Common + "Longitude", Math.Round(lon2 * 180.0 / Math.PI, 6).ToString(CultureInfo.InvariantCulture))),
                    new XElement(Search + "Distance", Math.Round(miles ? km / KmPerMile : km, 3).ToString(CultureInfo.InvariantCulture))));
            }

            var response = new XElement(Soap + "Envelope", new XAttribute(XNamespace.Xmlns + "s", Soap),
                new XElement(Soap + "Body",
                    new XElement(Contracts + "SearchResponse",
                        new XElement(Contracts + "SearchResult",
                            new XAttribute(XNamespace.Xmlns + "a", Search), new XAttribute(XNamespace.Xmlns + "b", Common),
                            new XElement(Common + "ResponseSummary", new XElement(Common + "StatusCode", "Success")),
                            new XElement(Search + "ResultSets", new XElement(Search + "SearchResultSet", results))))));
            return response.ToString(SaveOptions.DisableFormatting);
        }

        private static string Fault(string reason)
        {
            return new XElement(Soap + "Envelope", new XElement(Soap + "Body",
                new XElement(Soap + "Fault", new XElement("faultcode", "s:Client"), new XElement("faultstring", reason)))).ToString();
        }

        public void Dispose()
        {
            _listener.Close();
        }
    }
}
