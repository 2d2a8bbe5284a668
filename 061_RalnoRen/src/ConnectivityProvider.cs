using System;
using System.Net;
using System.Net.NetworkInformation;
using System.IO;
using RalnoRen;

using Galrotro.Data;
using Galrotro.Common;
using Galrotro.Diagnostics;
using System.Text;

namespace RalnoRen
{
    public class ConnectivityProvider : IConnectivityProvider
    {

        /// <summary>
        /// Performs a Ping on the specified hostname,
        /// as part of the checks to determine the connectivity state of the PC 
        /// </summary>
        /// <param name="url">Uniform Resource Locator (used as the hostname)</param>
        /// <returns>true if PC has connection to the specifed URL</returns>
        private static bool PerformPing(string url)
        {
            var pingable = false;
            try
            {
                Ping pinger = new Ping();

                // 5000 ms timeout with a 32-byte payload that must not be fragmented.
                PingOptions po = new PingOptions { DontFragment = true };
                var buffer = Encoding.ASCII.GetBytes("aaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaa");
                var pingreply = pinger.Send(url, 5000, buffer, po);

                // Any non-success status, including a timeout, leaves the result false; exceptions
                // are logged and also give false.
                if (pingreply != null)
                {
                    if (pingreply.Status == IPStatus.Success)
                        pingable = true;
                    Logger.Log("InternetConnectivity.PerformPing url: " + url + ", Status: " + pingreply.Status);
                }

            }
            catch (Exception e)
            {
                Logger.Log("InternetConnectivity.PerformPing exception: " + e);
            }
            return pingable;

        }

        /// <summary>
        /// Checks for connection to the Bing API
        /// </summary>
        /// <returns>true if connected to the Bing API</returns>
        public bool IsBingApiAvailable()
        {
            // Ping first; ICMP may be blocked, so an HTTP GET is the fallback before reporting
            // unavailable.
            var pingResult = PerformPing("ecn.dev.virtualearth.net");
            Logger.Log("InternetConnectivity.IsBingAPIAvailable Ping result = " + pingResult);
            if (!pingResult)
            {
                var httpGetresult = PerformHttpGet("http://ecn.dev.virtualearth.net");
                Logger.Log("InternetConnectivity.IsBingAPIAvailable HTTPGet result = " + httpGetresult);
                return httpGetresult;
            }
                
            return pingResult;
        }

        /// <summary>
        /// Performs an HTTP GET on the specified hostname,
        /// as part of the checks to determine the connectivity state of the PC 
        /// </summary>
        /// <param name="url">Uniform Resource Locator (used as the hostname)</param>
        /// <returns>true if PC has connection to the specifed URL</returns>
        private static bool PerformHttpGet(string url)
        {
            Logger.Log("InternetConnectivity.PerformHTTPGet url=" + url);
            try 
	        {
                HttpWebRequest request = (HttpWebRequest) HttpWebRequest.Create(url);
                using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                {
                Stream dataStream;
                
                if (response != null)
                {
                    dataStream = response.GetResponseStream();

                    if (dataStream != null)
                    {
                        StreamReader reader = new StreamReader(dataStream);
                        var strResult = reader.ReadToEnd();
                        reader.Dispose();

                        // A response whose body contains "404" anywhere is treated as unreachable;
                        // an empty body or no stream still counts as reachable.
                        if (strResult.Length > 0)
                        {
                            Logger.Log("InternetConnectivity.PerformHTTPGet responseFromServer > 0");

                            if (strResult.Contains("404"))
                            {
                                Logger.Log("InternetConnectivity.PerformHTTPGet responseFromServer contains 404");
                                return false;
                            }

                        }
                    }

                }
                }
                Logger.Log("InternetConnectivity.PerformHTTPGet returning true");
                return true;

	        }
            catch (Exception e)
	        {
                Logger.Log("InternetConnectivity.PerformHTTPGet Exception:" + e);
	        }
            return false;
        }

        /// <summary>
        /// Checks for connection to the VF Cell
        /// </summary>
        /// <returns>true if connected to the VF Cell</returns>
        public bool IsVfCellAvailable()
        {
            // Same ping-then-HTTP fallback as the Bing check.
            var pingResult = PerformPing("cell.locationsource.example");
            Logger.Log("InternetConnectivity.IsVFCellAvailable Ping result = " + pingResult);
            if (!pingResult)
            {
                var httpGetResult = PerformHttpGet("http://cell.locationsource.example");
                Logger.Log("InternetConnectivity.IsVFCellAvailable HTTPGet result = " + httpGetResult);
                return httpGetResult;
            }
           
            return pingResult;
        }
    }
}
