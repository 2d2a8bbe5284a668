namespace Galrotro.ReportingManager
{
    using System;
    using System.IO;
    using System.IO.Compression;
    using System.Net;

    /// <summary>
    /// Wraps the web request of the reporting web service: the request body is sent
    /// gzip-compressed when sendZippedRequest is set, gzip is offered to the server when
    /// acceptZippedResponse is set, and the response comes back as a <see cref="GzipWebResponse"/>,
    /// which unpacks a gzip-encoded body.
    /// </summary>
    public class GzipWebRequest : WebRequest
    {
        readonly WebRequest wr;
        readonly bool sendZippedRequest;

        internal GzipWebRequest(WebRequest wrapped, bool sendZippedRequest, bool acceptZippedResponse)
        {
            wr = wrapped;
            this.sendZippedRequest = sendZippedRequest;
            if (acceptZippedResponse)
            {
                wr.Headers["Accept-Encoding"] = "gzip";
            }
            if (sendZippedRequest)
            {
                wr.Headers["Content-Encoding"] = "gzip";
            }
        }

        public override Stream GetRequestStream()
        {
            return ZipRequestStream(wr.GetRequestStream());
        }

        public override WebResponse GetResponse()
        {
            return new GzipWebResponse(wr.GetResponse());
        }

        public override void Abort()
        {
            wr.Abort();
        }

        public override String Method
        {
            get { return wr.Method; }
            set { wr.Method = value; }
        }

        public override Uri RequestUri
        {
            get { return wr.RequestUri; }
        }

        public override WebHeaderCollection Headers
        {
            get { return wr.Headers; }
            set { wr.Headers = value; }
        }

        public override long ContentLength
        {
            get { return wr.ContentLength; }
            set { wr.ContentLength = value; }
        }

        public override String ContentType
        {
            get { return wr.ContentType; }
            set { wr.ContentType = value; }
        }

        public override ICredentials Credentials
        {
            get { return wr.Credentials; }
            set { wr.Credentials = value; }
        }

        public override bool UseDefaultCredentials
        {
            get { return wr.UseDefaultCredentials; }
            set { wr.UseDefaultCredentials = value; }
        }

        public override bool PreAuthenticate
        {
            get { return wr.PreAuthenticate; }
            set { wr.PreAuthenticate = value; }
        }

        public override IWebProxy Proxy
        {
            get { return wr.Proxy; }
            set { wr.Proxy = value; }
        }

        public override int Timeout
        {
            get { return wr.Timeout; }
            set { wr.Timeout = value; }
        }

        public override String ConnectionGroupName
        {
            get { return wr.ConnectionGroupName; }
            set { wr.ConnectionGroupName = value; }
        }

        /// <summary>
        /// The body written to the returned stream is compressed when sendZippedRequest is set;
        /// closing it flushes the gzip trailer and closes the request stream.
        /// </summary>
        Stream ZipRequestStream(Stream requestStream)
        {
            if (sendZippedRequest)
            {
                return new GZipStream(requestStream, CompressionMode.Compress);
            }
            return requestStream;
        }
    }
}
