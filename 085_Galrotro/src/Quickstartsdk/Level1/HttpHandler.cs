namespace Quickstartsdk.Level1
{
    using System.IO;
    using System.Net;
    using System.Text;

    using CommonObjects.Level0;

    /// <summary>
    /// Sends the HTTP requests of the API handlers to the device.
    /// </summary>
    internal static class HttpHandler
    {
        /// <summary>
        /// Sends a request and returns the body of the reply. A non-empty content is sent as UTF-8
        /// text; a failed request or a timeout throws (WebException).
        /// </summary>
        /// <param name="functionName">Name of the calling function, for the log.</param>
        /// <param name="method">"GET" or "POST".</param>
        /// <param name="requestUriString">Address of the request.</param>
        /// <param name="content">Body of the request; empty for none.</param>
        /// <param name="timeout">Timeout in milliseconds.</param>
        internal static string SendHttpRequest(string functionName, string method, string requestUriString, string content, int timeout)
        {
            Logger.LogVerbose(string.Format("{0}: {1} {2}", functionName, method, requestUriString));

            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(requestUriString);
            request.Method = method;
            request.Timeout = timeout;
            request.ServicePoint.Expect100Continue = false;
            request.ContentType = "text";

            if (!string.IsNullOrEmpty(content))
            {
                byte[] contentBytes = Encoding.UTF8.GetBytes(content);
                request.ContentLength = contentBytes.Length;

                using (Stream requestStream = request.GetRequestStream())
                {
                    requestStream.Write(contentBytes, 0, contentBytes.Length);
                }
            }

            using (WebResponse response = request.GetResponse())
            using (StreamReader reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
            {
                return reader.ReadToEnd();
            }
        }
    }
}
