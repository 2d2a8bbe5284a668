/*
 * Looks up the position of a mobile cell by posting its carrier identifiers to a web service and
 * turning the reply into CellPositionData fields. GetLongLatFromVFDatabase calls HttpPost, which
 * signs the request through Crypto.HashMeMD5 over a secret, the cell fields, a request id, a Unix
 * timestamp and the connect id from Location. HttpPost returns the body, or null on failure.
 * ResponseParser maps the reply's rcd code through CheckForErrorCodes. Only on NO_ERROR does it
 * extract lon, lat and rad with regular expressions and write them into the caller's object.
 * Logging goes through Location.Log, so nothing is written without a MISALIA connection.
 */
using System;
using System.Data;


using QUALALIA;
using Galrotro.Data;
using System.Net;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Security.Cryptography;
using System.Globalization;


namespace Galrotro.MisaliaApi
{
    #region GalrotroCellId

    internal static class GalrotroCellId
    {
        /// <summary>
        /// Returns NO_DATA without touching cellPosition when HttpPost yields null or an empty
        /// body; otherwise it returns the parser's code. cellPosition must already refer to an
        /// object, since only its fields are written and the reference is never replaced.
        /// </summary>
        internal static DbError GetLongLatFromVFDatabase(CarrierData carrierData, ref CellPositionData cellPosition)
        {
            Location.Log("GetLongLatFromVFDatabase: cellid={0}, lac={1}", carrierData.CellId, carrierData.Lac);
            string httpResponse = HttpPost(VFDatabaseAPIKey, carrierData, Location.MobileConnectId());
            if (!string.IsNullOrEmpty(httpResponse))
            {
                return ResponseParser(httpResponse, ref cellPosition);
            }
            else
            {
                return DbError.NO_DATA;
            }
        }
        #region Private methods
        /// <summary>
        /// Posts to the appSetting endpoint when one is set, else the built-in one. Returns the
        /// whole response body, or null after any exception, including HTTP error statuses that
        /// GetResponse throws as WebException.
        /// </summary>
        private static string HttpPost(string secret, CarrierData carrierData, string mobileConnectId)
        {
            string response = string.Empty;
            string sig = string.Empty;
            const string rID = "mbblbs";

            Stream requestStream = null;
            WebResponse webResponse = null;
            WebRequest webRequest = null;
            StreamReader streamReader = null;

            try
            {
                // The calling program's appSetting "Galrotro.MisaliaApi.CellPositionService" may point the request at another host.
                webRequest = WebRequest.Create(System.Configuration.ConfigurationManager.AppSettings["Galrotro.MisaliaApi.CellPositionService"] ?? "https://cell.galrotro.example/loc?");
                webRequest.Method = "POST";

                // Seconds since the Unix epoch cut to a whole number, so 1700000000.7 becomes
                // 1700000000. The same string feeds both the signature and the tim header.
                double unixTimestamp = (DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalSeconds;
                string tim = ((int)unixTimestamp).ToString(CultureInfo.InvariantCulture.NumberFormat);

                // Signed fields in order: secret, CellId, Lac, Mcc, Mnc, request id, time, connect
                // id, and a trailing 1 as text. This order does not follow the body order mc, mn,
                // la, ci.
                sig = Crypto.HashMeMD5(secret + carrierData.CellId + carrierData.Lac + carrierData.Mcc + carrierData.Mnc + rID + tim + mobileConnectId + 1);

                Location.Log("HttpPost: mc={0}, mn={1}, la={2}, ci={3}", carrierData.Mcc, carrierData.Mnc, carrierData.Lac, carrierData.CellId);
                byte[] bytes = Encoding.UTF8.GetBytes("mc=" + carrierData.Mcc + "&mn=" + carrierData.Mnc + "&la=" + carrierData.Lac + "&ci=" + carrierData.CellId);
                webRequest.ContentType = "application/x-www-form-urlencoded";
                // ContentLength is set before GetRequestStream, as WebRequest requires before the
                // body is written.
                webRequest.ContentLength = bytes.Length;

                // The headers carry the request id, connect id and time that went into the
                // signature, plus the signature itself.
                webRequest.Headers.Add("x-vf-csl-ver", "1");
                webRequest.Headers.Add("x-vf-csl-rid", rID);
                webRequest.Headers.Add("x-vf-csl-uid", mobileConnectId);
                webRequest.Headers.Add("x-vf-csl-tim", tim);
                webRequest.Headers.Add("x-vf-csl-aup", sig);
                Location.Log("HttpPost: {0}", tim);

                requestStream = webRequest.GetRequestStream();
                requestStream.Write(bytes, 0, bytes.Length);
                requestStream.Close();

                webResponse = webRequest.GetResponse();
                // The response stream reuses the requestStream variable so the catch block closes
                // whichever stream is open.
                requestStream = webResponse.GetResponseStream();
                streamReader = new StreamReader(requestStream);

                response = streamReader.ReadToEnd();
                streamReader.Close();
                webResponse.Close();
            }
            catch (Exception e)
            { 
                if (streamReader != null)
                {
                    streamReader.Close();
                    streamReader = null;
                }
                if (requestStream != null)
                {
                    requestStream.Close();
                    requestStream = null;
                }
                webResponse = null;
                response = null;
                Location.Log("HttpPost: {0}", e.Message);
            }
            return response;
        }

        /// <summary>
        /// Built on the first parse and reused by every later call.
        /// </summary>
        static Regex rxErr = null;
        static Regex rxLon = null;
        static Regex rxLat = null;
        static Regex rxRad = null;

        private static DbError ResponseParser(string response, ref CellPositionData cellPosition)
        {
            if (rxErr == null)
            {
                // The code must be followed by &. So rcd=4030& matches, while a reply that ends
                // right after the digits does not and counts as NO_ERROR.
                rxErr = new Regex(@"rcd=([0-9]+)&.*");
                // Each value pattern takes the text lazily up to the first dot after the key, then
                // the digits after it: lon=8.6821&lat=50.11 gives 8 and 6821, rebuilt as 8.6821. A
                // value with no dot, as in lon=8&lat=50.11, yields 8&lat=50, which fails TryParse
                // and makes the reply INVALID_DATA.
                rxLon = new Regex(@".*lon=(?<lonIntegeralPart>.*?)\.(?<londecimalPart>[0-9]*)");
                rxLat = new Regex(@".*lat=(?<latIntegeralPart>.*?)\.(?<latdecimalPart>[0-9]*)");
                rxRad = new Regex(@".*rad=(?<radiusIntegeralPart>.*?)\.(?<radiusdecimalPart>[0-9]*)");
            }
            
            DbError dbError = CheckForErrorCodes(response);

            if (dbError == DbError.NO_ERROR)
            {
                const string logPatternDouble = "ResponseParser: invalid {0} {1}";
                // Allows only a leading sign and a decimal point, under the invariant culture, so
                // -0.5 parses but 1e3, 1,000 or surrounding spaces do not.
                const NumberStyles styles = NumberStyles.AllowDecimalPoint | NumberStyles.AllowLeadingSign;
                string trimmed;
                double doubleValue;

                Match match = rxLon.Match(response);
                // A missing or bad longitude or latitude sets INVALID_DATA, but parsing goes on.
                // The other fields may still be written into cellPosition before the error is
                // returned.
                if (!match.Success)
                {
                    Location.Log(logPatternDouble, "Longitude", response);
                    dbError = DbError.INVALID_DATA;
                }
                else
                {
                    trimmed = match.Groups["lonIntegeralPart"].Value + "." + match.Groups["londecimalPart"].Value;
                    if (!double.TryParse(trimmed, styles, CultureInfo.InvariantCulture.NumberFormat, out doubleValue))
                    {
                        Location.Log(logPatternDouble, "Longitude", trimmed);
                        dbError = DbError.INVALID_DATA;
                    }
                    else
                    {
                        cellPosition.Longitude = doubleValue;
                    }
                }

                match = rxLat.Match(response);
                if (!match.Success)
                {
                    Location.Log(logPatternDouble, "Latitude", response);
                    dbError = DbError.INVALID_DATA;
                }
                else
                {
                    trimmed = match.Groups["latIntegeralPart"].Value + "." + match.Groups["latdecimalPart"].Value;
                    if (!double.TryParse(trimmed, styles, CultureInfo.InvariantCulture.NumberFormat, out doubleValue))
                    {
                        Location.Log(logPatternDouble, "Latitude", trimmed);
                        dbError = DbError.INVALID_DATA;
                    }
                    else
                    {
                        cellPosition.Latitude = doubleValue;
                    }
                }

                // Radius never causes an error. Missing or 0 gives Math.Round(700 * 1.2) = 840, an
                // unparsable value leaves Accuracy as it was, and any other value is scaled by
                // 1.2, so 500 becomes 600 and 123.4 becomes 148.
                match = rxRad.Match(response);
                if (!match.Success)
                {
                    Location.Log(logPatternDouble, "Radius", response);
                    // approximated size
                    cellPosition.Accuracy = Math.Round(Location.RadiusSizeUrban * 1.2);
                }
                else
                {
                    trimmed = match.Groups["radiusIntegeralPart"].Value + "." + match.Groups["radiusdecimalPart"].Value;
                    if (!double.TryParse(trimmed, styles, CultureInfo.InvariantCulture.NumberFormat, out doubleValue))
                    {
                        Location.Log(logPatternDouble, "Radius", trimmed);
                    }
                    else if (doubleValue == 0)
                    {
                        // approximated size
                        cellPosition.Accuracy = Math.Round(Location.RadiusSizeUrban * 1.2);
                    }
                    else
                    {
                        cellPosition.Accuracy = Math.Round(doubleValue * 1.2);
                    }
                }

                // The values are formatted with the current culture here, unlike the invariant
                // parsing above.
                Location.Log("ResponseParser: lon={0}, lat={1}, Radius={2}", cellPosition.Longitude.ToString(), cellPosition.Latitude.ToString(), cellPosition.Accuracy.ToString());

            }
            return dbError;
        }

        /// <summary>
        /// Returns NO_ERROR when no rcd code matches, so such a reply is judged only by the value
        /// patterns. On a match, Split returns the text before rcd=, the captured digits and the
        /// empty rest. For rcd=4030&amp;lat=1.0 that is an empty string, 4030 and an empty string,
        /// and index 1 picks the code.
        /// </summary>
        private static DbError CheckForErrorCodes(string resp)
        {
            Location.Log("CheckForErrorCodes: {0}", resp);
            DbError dbError = DbError.NO_ERROR;
            string[] retCode = null;
            if (rxErr.IsMatch(resp))
            {
                retCode = rxErr.Split(resp);
                if (retCode.Length >= 2)
                {
                    switch (retCode[1])
                    {
                        // 2000, 2010 and any unlisted code count as success. Only 4000, 4001,
                        // 4010, 4020, 4030 and 5000 map to errors, with 4010 and 4020 both giving
                        // INVALID_SIG.
                        case "2000":
                            {
                                dbError = DbError.NO_ERROR;
                                break;
                            }
                        case "2010":
                            {
                                dbError = DbError.NO_ERROR;
                                break;
                            }
                        case "4000":
                            {
                                dbError = DbError.MISSING_PARAM;
                                break;
                            }
                        case "4001":
                            {
                                dbError = DbError.INVALID_PARAM;
                                break;
                            }
                        case "4010":
                            {
                                dbError = DbError.INVALID_SIG;
                                break;
                            }
                        case "4020":
                            {
                                dbError = DbError.INVALID_SIG;
                                break;
                            }
                        case "4030":
                            {
                                dbError = DbError.NO_DATA;
                                break;
                            }
                        case "5000":
                            {
                                dbError = DbError.INTERNAL_SERVER_ERROR;
                                break;
                            }
                        default:
                            {
                                dbError = DbError.NO_ERROR;
                                break;
                            }
                    }
                }
            }
            return dbError;
        }


        private const string VFDatabaseAPIKey = "<API_KEY>";

        #endregion
    }

    #endregion
}
