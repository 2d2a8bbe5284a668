using System;
using System.IO;
using System.Net;

namespace Galrotro.Common
{
    /// <summary>
    /// HTTP requests of the product's own servers.
    /// </summary>
    public static class HttpHandler
    {
        /// <summary>
        /// Gets the body of the answer to a GET request of url.
        /// </summary>
        /// <exception cref="WebException">When the request fails or times out.</exception>
        /// <param name="url">address to ask</param>
        /// <param name="credentials">credentials, or null for none</param>
        /// <param name="proxy">proxy, or null for the default one</param>
        /// <param name="timeout">timeout in seconds; 0 or less keeps the default</param>
        /// <returns>the body text</returns>
        public static string GetUrlResponse(string url, ICredentials credentials, IWebProxy proxy, int timeout)
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
            if (credentials != null)
            {
                request.Credentials = credentials;
            }

            if (proxy != null)
            {
                request.Proxy = proxy;
            }

            if (timeout > 0)
            {
                request.Timeout = timeout * 1000;
            }

            using (WebResponse response = request.GetResponse())
            using (StreamReader reader = new StreamReader(response.GetResponseStream()))
            {
                return reader.ReadToEnd();
            }
        }

        /// <summary>
        /// Parses url (an absolute address) and looks up its host; false when the address is not
        /// valid or the host cannot be resolved.
        /// </summary>
        public static bool LoadUriHost(string url, out Uri uri, out IPHostEntry host)
        {
            host = null;
            if (!Uri.TryCreate(url, UriKind.Absolute, out uri))
            {
                return false;
            }

            try
            {
                host = Dns.GetHostEntry(uri.Host);
            }
            catch (Exception)
            {
                return false;
            }

            return host.AddressList.Length > 0;
        }
    }
}
