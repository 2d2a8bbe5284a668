using System;
using System.Text;
using System.Net;
using System.IO;
using System.Xml;
using System.Globalization;

namespace Galrotro.MisaliaApi
{
    /// <summary>
    /// Constants below are the element and attribute names of the service's XML reply, matched
    /// case-sensitively by SelectSingleNode and GetNamedItem.
    /// </summary>
    static class OpenCellIdRequest
    {
        //
        // The API Key for OpenCellID queries is set here....
        //
        const string openCellIDapiKey = "YOUR_OPENCELLID_API_KEY";

        // XML Tags & Attributes we're interested in.
        const string XPATH = "rsp";
        const string STATUS = "stat";
        const string OK = "ok";
        const string CELL = "cell";
        const string LATITUDE = "lat";
        const string LONGITUDE = "lon";
        const string RANGE = "range";
        

        /// <summary>
        /// Tries to find the current phone's Lat & Long by using the openCellID.org site.
        /// </summary>
        /// <param name="carrierData">MCC, MNC, LAC & Cell ID are required...</param> 
        /// <param name="cellPosition">Populated with GPS coordinates if found...</param> 
        /// <returns>DbError (API Error type)</returns>
        internal static DbError GetLongLatFromOpenCellID(CarrierData carrierData, ref CellPositionData cellPosition)
        {
            DbError errResult = DbError.NO_DATA;

            // HTTP job
            try
            {
                // creation of string for results
                StringBuilder sb = new StringBuilder();

                // create buffer for results
                byte[] buffer = new byte[8192];

                // url to get data from...
                string url = "http://www.opencellid.org/cell/get?key="+openCellIDapiKey+
                             "&mcc="+carrierData.Mcc+"&mnc="+carrierData.Mnc+
                             "&cellid="+carrierData.CellId+"&lac="+carrierData.Lac;
                WebRequest HttpWRequest = WebRequest.Create(url);
                using (WebResponse HttpWResponse = HttpWRequest.GetResponse())
                using (Stream ResponseStream = HttpWResponse.GetResponseStream())
                {

                // loop around and fetch what we need to 
                int count = 0;
                string tmpString;
                do
                {
                    // Read may return fewer bytes than the buffer holds, so the loop runs until it
                    // returns 0, which marks the end of the response.
                    count = ResponseStream.Read(buffer, 0, buffer.Length);
                    if (count != 0)
                    {
                        // Each chunk is decoded on its own as ASCII, which only holds for
                        // single-byte text; the XML is assembled from all chunks before parsing.
                        tmpString = Encoding.ASCII.GetString(buffer, 0, count);
                        sb.Append(tmpString);
                    }
                } while (count > 0); // any more data to read?
                }

                // got the result of HTTP GET request above, parse the XML result for the cell position
                string strResult = sb.ToString();
                // The parse result replaces NO_DATA here, so a reply that arrives but is rejected
                // reports INVALID_DATA rather than NO_DATA.
                errResult = ParseOpenCellIDReturn(strResult, ref cellPosition);

                // Logged on every parsed reply, so when the lookup fails the values shown are
                // whatever cellPosition held before the call.
                Location.Log("GetLongLatFromOpenCellID: lon={0}, lat={1}, Radius={2}", new object[] { cellPosition.Longitude.ToString(), cellPosition.Latitude.ToString(), cellPosition.Accuracy.ToString() });
            }
            catch (System.Exception)
            {
                // Network and HTTP failures, including error status codes raised by GetResponse,
                // all map to NO_DATA.
                errResult = DbError.NO_DATA;
            }

            return errResult;
        }

        /// <summary>
        /// Parses the respons from the url request on the openCellID web site...
        /// </summary>
        /// <param name="response">response from web request on openCellID</param>
        /// <param name="cellPosition">Lat & Long if found</param>
        /// <returns>DbError (API Error type)</returns>
        private static DbError ParseOpenCellIDReturn(string response, ref CellPositionData cellPosition)
        {
            DbError errResult = DbError.INVALID_DATA;
            XmlDocument xDoc = new XmlDocument();

            try
            {
                // Any exception from here on, including malformed XML, leaves the result at
                // INVALID_DATA, so callers never see a partial parse reported as success.
                xDoc.LoadXml(response);

                // first check to see if the HTTP request was successfull...
                XmlNode respNode = xDoc.SelectSingleNode(XPATH);
                if (respNode != null)
                {
                    XmlAttributeCollection respAtts = respNode.Attributes;
                    if (respAtts != null)
                    {
                        XmlNode attr = respAtts.GetNamedItem(STATUS);
                        // Only a stat value of "ok", in any letter case, is accepted; a missing
                        // stat attribute throws here and the catch below returns INVALID_DATA.
                        if (attr.Value.ToLower() == OK)
                        {
                            // this means that it was a successful HTTP request - so now we just need to check for the entries we need
                            // namely:
                            //
                            // <cell lat="[latitude coordinate] .... >

                            XmlNode cellNode = respNode.SelectSingleNode(CELL);
                            if (cellNode != null)
                            {
                                XmlAttributeCollection cellAtts = cellNode.Attributes;

                                if (cellAtts != null)
                                {
                                    XmlNode latNode = cellAtts.GetNamedItem(LATITUDE);
                                    XmlNode lonNode = cellAtts.GetNamedItem(LONGITUDE);
                                    XmlNode rngNode = cellAtts.GetNamedItem(RANGE);

                                    if (latNode != null && lonNode != null)
                                    {
                                        // NO_ERROR is set once both lat and lon attributes exist,
                                        // even if their text later fails to parse and
                                        // ConvertToDouble returns 0.
                                        errResult = DbError.NO_ERROR;
                                        cellPosition.Latitude = ConvertToDouble("Latitude", latNode.Value);
                                        cellPosition.Longitude = ConvertToDouble("Longitude", lonNode.Value);
                                        if (rngNode != null)
                                        {
                                            // the renderer will use the accuracy to pick the map scale - the accuracy returned
                                            // from OpenCellID is a few orders of maginitiude greater than what GPS
                                            // returns - so the accuracy is kept between a minimum and a maximum.
                                            double radius = ConvertToDouble("Radius", rngNode.Value);

                                            // Clamps the service range to 700..7500 so the map
                                            // scale stays usable; e.g. a range of 250 becomes 700,
                                            // 20000 becomes 7500, and 3200 is kept as is.
                                            if (radius < 700)
                                                cellPosition.Accuracy = 700;
                                            else if (radius > 7500)
                                                cellPosition.Accuracy = 7500;
                                            else
                                                cellPosition.Accuracy = radius;

                                            // This limit may need to be changed depending up on what the 
                                            // renderer considers to be good accuracy.
                                        }
                                        else
                                        {
                                            // With no range attribute the accuracy falls back to
                                            // the minimum of 700, the same value a very small
                                            // range would be clamped to.
                                            cellPosition.Accuracy = 700;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (System.Exception)
            {
                // Any errors in the XML response and we'll assume we have nothing
            }

            return errResult;
        }

        private static double ConvertToDouble(string Item, string sVal)
        {
            double dblOut;
            // Invariant culture with Float style keeps "51.5" parsing as 51.5 on machines whose
            // locale uses a comma as the decimal separator.
            if (!Double.TryParse(sVal, System.Globalization.NumberStyles.Float, CultureInfo.InvariantCulture, out dblOut))
            {
                Location.Log("ConvertToDouble: invalid {0}, {1}", new object[] { Item, sVal });
                // An unparsable value becomes 0 rather than throwing, so the caller still gets a
                // number; the bad input only shows up in the log.
                return 0;
            }

            return dblOut;
        }
    }
}
