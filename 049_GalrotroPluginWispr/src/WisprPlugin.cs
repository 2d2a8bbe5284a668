/*
 * Runs one step of a WISPr hotspot login exchange: it sends an HTTP GET or a form POST, reads the
 * reply body, cuts out the WISPAccessGatewayParam XML block and reads the fields the requested
 * step expects. Execute drives the pipeline in order: unpacking parameters, HttpGet or HttpPost,
 * ExtractHttpResponseMessageBody, ExtractWisprXmlElement (which first calls NormMessageBody), then
 * one of four Parse methods chosen by ActionType. Each stage returns an object array whose first
 * slot is the ActionPhase that stopped it, or Success. The last response object lives in a static
 * field shared by all instances and is exposed through HttpResponse, so it reflects only the most
 * recent Execute call in the process.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Xml;

using Galrotro.Base.Contracts;
using Galrotro.LogEngine;

namespace Galrotro.Plugin.Wispr
{
    /// <summary>
    /// Performs a single WISPr request per Execute call; Execute reads no instance state, and
    /// Parameter, Name and the Dispose members do not affect it.
    /// </summary>
    public class WisprPlugin : IL0Plugin
    {
        #region [ Class-wide constants ]

        /// <summary>
        /// The start and end markers omit the closing '&gt;' so the opening tag may carry
        /// attributes; ExtractWisprXmlElement searches for both without regard to case.
        /// </summary>
        private const string WISP_START = "<WISPAccessGatewayParam";
        private const string WISP_END = "</WISPAccessGatewayParam";

        /// <summary>
        /// The root name the parsed XML must carry exactly, compared with ordinal case-sensitive
        /// equality.
        /// </summary>
        private const string WISP_NAME = "WISPAccessGatewayParam";

        /// <summary>
        /// Replacement text for bare '&amp;' characters; matched case-insensitively, so "&amp;AMP;"
        /// also counts as already escaped.
        /// </summary>
        private const string ESCAPED_AMPERSAND = "&amp;";

        /// <summary>
        /// Names of the four reply sub-elements, each looked up as a direct child of the root by
        /// the matching Parse method.
        /// </summary>
        private const string REDIRECT_ELEMENT_NAME = "Redirect";
        private const string AUTHENTICATION_REPLY_ELEMENT_NAME = "AuthenticationReply";
        private const string AUTHENTICATION_POLL_REPLY_ELEMENT_NAME = "AuthenticationPollReply";
        private const string LOGOFF_REPLY_ELEMENT_NAME = "LogoffReply";

        /// <summary>
        /// Child element names read inside a reply sub-element; SelectSingleNode treats each as a
        /// case-sensitive XPath child step and returns only the first match.
        /// </summary>
        private const string ACCESS_PROCEDURE_ELEMENT_NAME = "AccessProcedure";
        private const string ACCESS_LOCATION_ELEMENT_NAME = "AccessLocation";
        private const string LOCATION_NAME_ELEMENT_NAME = "LocationName";
        private const string LOGIN_URL_ELEMENT_NAME = "LoginURL";
        private const string ABORT_LOGIN_URL_ELEMENT_NAME = "AbortLoginURL";
        private const string MESSAGE_TYPE_ELEMENT_NAME = "MessageType";
        private const string RESPONSE_CODE_ELEMENT_NAME = "ResponseCode";
        private const string REPLY_MESSAGE_ELEMENT_NAME = "ReplyMessage";
        private const string LOGIN_RESULTS_URL_ELEMENT_NAME = "LoginResultsURL";
        private const string LOGOFF_URL_ELEMENT_NAME = "LogoffURL";
        private const string DELAY_ELEMENT_NAME = "Delay";

        private const string HEADER_LOCATION = "Location";

        /// <summary>
        /// Expected MessageType per reply kind; each Parse method rejects any other value with
        /// WrongMessageType, e.g. a LogoffReply carrying 120 fails.
        /// </summary>
        private const int REDIRECT_MESSAGE_TYPE = 100;
        private const int AUTHENTICATION_REPLY_MESSAGE_TYPE = 120;
        private const int LOGOFF_REPLY_MESSAGE_TYPE = 130;
        private const int AUTHENTICATION_POLL_REPLY_MESSAGE_TYPE = 140;

        /// <summary>
        /// Response codes that make optional fields required: 50 requires LogoffURL in
        /// authentication and poll replies, 201 requires LoginResultsURL in an authentication reply
        /// and Delay in a poll reply.
        /// </summary>
        private const int LOGIN_SUCCEEDED_RESPONSE_CODE = 50;
        private const int AUTHENTICATION_PENDING_RESPONSE_CODE = 201;

        #endregion [ Class-wide constants ]

        #region [ Construction, destruction, initialization ]

        public WisprPlugin()
        {
        }

        /// <summary>
        /// Dispose(true) then SuppressFinalize, so the finalizer does not run again after an
        /// explicit dispose.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The finalizer path passes false, letting Dispose(bool) tell finalization from an
        /// explicit call.
        /// </summary>
        ~WisprPlugin()
        {
            Dispose(false);
        }

        protected void Dispose(bool disposing)
        {
        }

        /// <summary>
        /// Creates a Tracer and disposes it in finally, so it is released even if the try body
        /// throws.
        /// </summary>
        public void Initialize()
        {
            Tracer tracer = new Tracer();

            try
            {
            }
            finally
            {
                tracer.Dispose();
            }
        }

        #endregion [ Construction, destruction, initialization ]

        #region [ IPlugin ]

        public string Name
        {
            get
            {
                return "Wispr";
            }
        }

        /// <summary>
        /// Stored as given; Execute does not read it.
        /// </summary>
        public string Parameter
        {
            get;
            set;
        }

        /// <summary>
        /// Unpacks param, runs the request and parsing stages in order and returns an object array.
        /// On failure slot 0 is the ActionPhase and slot 1 the exception or result enum; failures
        /// after the body is read add the body in slot 2. On success slot 0 is ActionPhase.Success,
        /// followed by the parsed reply's fields and finally the raw body. Each of the first five
        /// stages catches its own exceptions and turns them into that array instead of letting them
        /// propagate.
        /// </summary>
        public object Execute(object param)
        {
            //===[A1]=[Unpack and verify parameters]=======================================================================================

            object[] paramArray = new object[2];

            // These defaults stay only if unpacking throws, and that path returns before they are
            // used.
            ActionType actionType = ActionType.None;
            string httpRequestUrl = null;
            int timeoutInMilliseconds = 0;
            string userAgent = null;
            bool allowAutoRedirect = false;
            string httpRequestMessageBody = null;

            try
            {
                // param must be an object[] laid out per action: GET kinds use [type, url, timeout
                // ms, user agent, allowAutoRedirect]; the POST kind uses [type, url, timeout ms,
                // user name, password, originating server, user agent, allowAutoRedirect]. A null
                // or non-array param makes paramArrayX null, so the next line throws and the catch
                // reports ParsingParameters.
                object[] paramArrayX = param as object[];

                // Unboxing casts; an element of another type or a short array throws
                // InvalidCastException or IndexOutOfRangeException, both caught below.
                actionType = (ActionType)paramArrayX[0];

                switch (actionType)
                {
                    case ActionType.HttpGetArbitrary:
                    case ActionType.HttpGetPolling:
                    case ActionType.HttpGetLogoff:
                        httpRequestUrl = (string)paramArrayX[1];
                        timeoutInMilliseconds = (int)paramArrayX[2];
                        userAgent = (string)paramArrayX[3];
                        allowAutoRedirect = (bool)paramArrayX[4];
                        break;

                    case ActionType.HttpPostCredentials:
                        httpRequestUrl = (string)paramArrayX[1];
                        timeoutInMilliseconds = (int)paramArrayX[2];
                        string userName = (string)paramArrayX[3];
                        string password = (string)paramArrayX[4];
                        string originatingServer = (string)paramArrayX[5];
                        userAgent = (string)paramArrayX[6];
                        allowAutoRedirect = (bool)paramArrayX[7];
                        // Each field is URL-encoded so reserved characters cannot split the form;
                        // e.g. user "a b&c" is sent as "a+b%26c". The button and FNAME fields are
                        // fixed.
                        httpRequestMessageBody = string.Format(
                            "button=Login&UserName={0}&Password={1}&FNAME=0&OriginatingServer={2}",
                            WebUtility.UrlEncode(userName), WebUtility.UrlEncode(password), WebUtility.UrlEncode(originatingServer));
                        break;

                    // ActionType.None or any undefined value ends here and is reported as
                    // ParsingParameters.
                    default:
                        throw new ArgumentOutOfRangeException(
                            string.Format("actionType={0}", actionType));
                }
            }
            catch (Exception ex)
            {
                paramArray[0] = ActionPhase.ParsingParameters;
                paramArray[1] = ex;
                return paramArray;
            }

            //===[A2]=[Perform HTTP request and get response]==============================================================================

            httpResponse = null;

            // The static httpResponse was cleared just above, so if this stage throws,
            // HttpResponse returns null rather than a response from an earlier call.
            try
            {
                switch (actionType)
                {
                    case ActionType.HttpGetArbitrary:
                    case ActionType.HttpGetPolling:
                    case ActionType.HttpGetLogoff:
                        // GetResponse throws WebException for error status codes and timeouts,
                        // which surfaces as AcquiringHttpResponse with the exception in slot 1.
                        httpResponse = HttpGet(httpRequestUrl,
                            timeoutInMilliseconds, userAgent, allowAutoRedirect);
                        break;

                    case ActionType.HttpPostCredentials:
                        httpResponse = HttpPost(httpRequestUrl, httpRequestMessageBody,
                            timeoutInMilliseconds, userAgent, allowAutoRedirect);
                        break;
                }
            }
            catch (Exception ex)
            {
                paramArray[0] = ActionPhase.AcquiringHttpResponse;
                paramArray[1] = ex;
                return paramArray;
            }

            //===[A3]=[Extract HTTP response message body]=================================================================================

            string httpMessageBody = null;

            try
            {
                // Reads the whole body and closes the response stream; the response object itself
                // stays in httpResponse.
                httpMessageBody = ExtractHttpResponseMessageBody(httpResponse);
            }
            catch (Exception ex)
            {
                paramArray[0] = ActionPhase.ExtractingHttpResponseMessageBody;
                paramArray[1] = ex;
                return paramArray;
            }

            // From here every result carries the raw body in slot 2, so a caller can inspect pages
            // that contain no usable WISPr block.
            paramArray = new object[3];
            paramArray[2] = httpMessageBody;

            //===[A4]=[Get WISPr XML element from HTTP response message body]==============================================================

            XmlElement wisprXmlElement = null;

            try
            {
                // A non-Success extraction result is returned as the enum value itself in slot 1,
                // while malformed XML surfaces as an exception through the catch below.
                WisprExtractionResult wisprExtractionResult = ExtractWisprXmlElement(
                    httpMessageBody, out wisprXmlElement);
                if (wisprExtractionResult != WisprExtractionResult.Success)
                {
                    paramArray[0] = ActionPhase.ExtractingWisprXmlElement;
                    paramArray[1] = wisprExtractionResult;
                    return paramArray;
                }
            }
            catch (Exception ex)
            {
                paramArray[0] = ActionPhase.ExtractingWisprXmlElement;
                paramArray[1] = ex;
                return paramArray;
            }

            //===[A5]=[Parse appropriate XML sub-element depending on action type]=========================================================

            Redirect redirect = new Redirect();
            // Initialized here because each is assigned by only one switch branch, yet all four
            // are read in the final switch, which the compiler requires to be definitely assigned.
            AuthenticationReply authenticationReply = new AuthenticationReply();
            AuthenticationPollReply authenticationPollReply = new AuthenticationPollReply();
            LogoffReply logoffReply = new LogoffReply();

            try
            {
                WisprParsingResult wisprParsingResult = WisprParsingResult.Success;

                // Each action expects a different reply: arbitrary GET a Redirect, credential POST
                // an AuthenticationReply, polling GET an AuthenticationPollReply, logoff GET a
                // LogoffReply.
                switch (actionType)
                {
                    case ActionType.HttpGetArbitrary:
                        wisprParsingResult = ParseRedirect(wisprXmlElement, out redirect);
                        break;

                    case ActionType.HttpPostCredentials:
                        wisprParsingResult = ParseAuthenticationReply(wisprXmlElement, out authenticationReply);
                        break;

                    case ActionType.HttpGetPolling:
                        wisprParsingResult = ParseAuthenticationPollReply(wisprXmlElement, out authenticationPollReply);
                        break;

                    case ActionType.HttpGetLogoff:
                        wisprParsingResult = ParseLogoffReply(wisprXmlElement, out logoffReply);
                        break;
                }

                // A parsing failure returns the WisprParsingResult in slot 1; the partly filled
                // struct is not returned.
                if (wisprParsingResult != WisprParsingResult.Success)
                {
                    paramArray[0] = ActionPhase.ParsingWisprXmlElement;
                    paramArray[1] = wisprParsingResult;
                    return paramArray;
                }
            }
            catch (Exception ex)
            {
                paramArray[0] = ActionPhase.ParsingWisprXmlElement;
                paramArray[1] = ex;
                return paramArray;
            }

            //===[A6]=[Extract required information and return results to caller]=======================================================

            switch (actionType)
            {
                case ActionType.HttpGetArbitrary:
                    // Eight slots: phase, responseCode, loginUrl, accessProcedure, accessLocation,
                    // locationName, abortLoginUrl (empty when absent), body.
                    paramArray = new object[] { ActionPhase.Success,
						redirect.responseCode, redirect.loginUrl, redirect.accessProcedure, redirect.accessLocation,
						redirect.locationName, redirect.abortLoginUrl, httpMessageBody };
                    break;

                case ActionType.HttpPostCredentials:
                    // Six slots: phase, responseCode, loginResultsUrl, logoffUrl, replyMessage,
                    // body; the strings are null when their elements were absent and not required.
                    paramArray = new object[] { ActionPhase.Success,
						authenticationReply.responseCode, authenticationReply.loginResultsUrl,
						authenticationReply.logoffUrl, authenticationReply.replyMessage, httpMessageBody };
                    break;

                case ActionType.HttpGetPolling:
                    // Six slots: phase, responseCode, logoffUrl, delay (0 when absent),
                    // replyMessage, body.
                    paramArray = new object[] { ActionPhase.Success,
						authenticationPollReply.responseCode, authenticationPollReply.logoffUrl,
						authenticationPollReply.delay, authenticationPollReply.replyMessage, httpMessageBody };
                    break;

                case ActionType.HttpGetLogoff:
                    // Three slots: phase, responseCode, body.
                    paramArray = new object[] { ActionPhase.Success,
						logoffReply.responseCode, httpMessageBody };
                    break;
            }

            return paramArray;
        }

        #endregion [ IPlugin ]

        #region [ HttpResponse ]

        /// <summary>
        /// Returns the response stored by the most recent Execute in any instance, since the
        /// backing field is static; its body stream has already been read and closed. It is null if
        /// no request has run or the last request stage threw; a call that fails while unpacking
        /// parameters leaves the previous value.
        /// </summary>
        public HttpWebResponse HttpResponse
        {
            get
            {
                return httpResponse;
            }
        }

        #endregion [ HttpResponse ]

        #region [ Private methods ]

        private static HttpWebResponse HttpGet(string httpRequestUrl, int timeoutInMilliseconds, string userAgent, bool allowAutoRedirect)
        {
            // The cast throws for URLs whose scheme is not HTTP or HTTPS, and Create throws for an
            // invalid URL; both surface as AcquiringHttpResponse.
            HttpWebRequest httpRequest = (HttpWebRequest)WebRequest.Create(httpRequestUrl);

            // With AllowAutoRedirect false the caller receives the redirecting response itself
            // instead of the target page.
            httpRequest.AllowAutoRedirect = allowAutoRedirect;
            httpRequest.KeepAlive = false;
            httpRequest.Method = "GET";
            // HTTP/1.0 with KeepAlive false means each request uses its own connection.
            httpRequest.ProtocolVersion = HttpVersion.Version10;
            // Milliseconds; HttpWebRequest throws for negative values other than Timeout.Infinite
            // (-1).
            httpRequest.Timeout = timeoutInMilliseconds;
            httpRequest.UserAgent = userAgent;

            return (HttpWebResponse)httpRequest.GetResponse();
        }

        private static HttpWebResponse HttpPost(string httpRequestUrl, string httpRequestMessageBody, int timeoutInMilliseconds, string userAgent,
            bool allowAutoRedirect)
        {
            HttpWebRequest httpRequest = (HttpWebRequest)WebRequest.Create(httpRequestUrl);

            httpRequest.AllowAutoRedirect = allowAutoRedirect;
            httpRequest.KeepAlive = false;
            httpRequest.Method = "POST";
            httpRequest.ProtocolVersion = HttpVersion.Version10;
            httpRequest.Timeout = timeoutInMilliseconds;
            httpRequest.UserAgent = userAgent;
            httpRequest.ContentType = "application/x-www-form-urlencoded";     // hard-coded
            httpRequest.Accept = "*/*";

            // The body is already URL-encoded, so every character is ASCII and UTF-8 yields one
            // byte per character.
            byte[] messageBody = Encoding.UTF8.GetBytes(httpRequestMessageBody);  // hard-coded

            // ContentLength must be set before GetRequestStream; setting it afterward throws
            // InvalidOperationException.
            httpRequest.ContentLength = messageBody.Length;

            Stream httpRequestStream = httpRequest.GetRequestStream();

            httpRequestStream.Write(messageBody, 0, messageBody.Length);
            // Closing the request stream completes the upload before GetResponse waits for the
            // reply.
            httpRequestStream.Close();

            return (HttpWebResponse)httpRequest.GetResponse();
        }

        /// <summary>
        /// Reads the stream one byte at a time until ReadByte returns -1 at end of stream.
        /// </summary>
        private static string ExtractHttpResponseMessageBody(HttpWebResponse httpResponse)
        {
            Stream httpResponseStream = httpResponse.GetResponseStream();

            StringBuilder temp = new StringBuilder();

            while (true)
            {
                int nextByte = httpResponseStream.ReadByte();
                if (nextByte == -1)
                    break;
                // Each byte becomes the char with the same code (0 to 255), so ASCII text is kept
                // as is and each byte of a multi-byte UTF-8 character becomes a separate char; the
                // declared charset is not consulted.
                temp.Append((char)nextByte);
            }

            httpResponseStream.Close();

            return temp.ToString();
        }

        /// <summary>
        /// Locates the first WISPAccessGatewayParam block in the body by text search, escapes bare
        /// ampersands, checks well-formedness and returns the root element. Text-level failures
        /// come back as enum values; malformed XML throws XmlException to the caller.
        /// </summary>
        private static WisprExtractionResult ExtractWisprXmlElement(string httpMessageBody, out XmlElement wisprXmlElement)
        {
            // Comment markers become brackets first, so a WISPr block hidden inside an HTML
            // comment becomes searchable.
            NormMessageBody(ref httpMessageBody);

            wisprXmlElement = null;

            //===[1]=Find the opening of the WISP tag======================================================================================

            int lowerBorder = httpMessageBody.IndexOf(WISP_START, StringComparison.OrdinalIgnoreCase);

            // Check for absence of XML element...

            if (lowerBorder == -1)
                return WisprExtractionResult.NoElementStart;

            //===[2]=Find the closing of the WISP tag======================================================================================

            int upperBorder = httpMessageBody.IndexOf(WISP_END, lowerBorder, StringComparison.OrdinalIgnoreCase);

            // Check for absence of XML element...

            if (upperBorder == -1)
                return WisprExtractionResult.NoElementEnd;

            // Find the termination of the closing of the WISP tag...

            upperBorder = httpMessageBody.IndexOf('>', upperBorder);

            // Check for termination of XML element...

            if (upperBorder == -1)
                return WisprExtractionResult.IncorrectElementEnd;

            // Accommodate full extent of XML element...

            upperBorder++;

            //===[3]=Extract scoped text from beginning of WISP tag to termination of closing of WISP tag==================================

            string temp = httpMessageBody.Substring(lowerBorder, upperBorder - lowerBorder);

            //===[4]=Replace all occurrences of '&' with non-XML reserved string===========================================================

            int beginSearchIndex = 0;
            int charIndex;

            // Every '&' that does not already begin "&amp;" (in any case) becomes "&amp;", so raw
            // query strings in URLs still parse as XML. Example: "a?x=1&y=2" becomes
            // "a?x=1&amp;y=2". Other entities are escaped too: "&lt;" becomes "&amp;lt;", whose
            // InnerText then reads "&lt;".
            while ((charIndex = temp.IndexOf('&', beginSearchIndex)) >= 0)
            {
                // Searching from charIndex and comparing the position tells whether "&amp;" starts
                // exactly at this '&'; a match further on does not count.
                int temp2 = temp.IndexOf(ESCAPED_AMPERSAND, charIndex, StringComparison.OrdinalIgnoreCase);
                // temp2 is -1 or a later index when this '&' is bare.
                if (temp2 != charIndex)
                {
                    // Replaces the single '&' with the five-character entity, growing temp by four
                    // characters.
                    temp = temp.Remove(charIndex, 1);
                    temp = temp.Insert(charIndex, ESCAPED_AMPERSAND);
                }
                // Resuming one past the '&' skips the "amp;" just written or already present,
                // which holds no '&', so nothing is escaped twice. Example: "x&y" becomes
                // "x&amp;y" at index 1, and the next search from index 2 finds nothing.
                beginSearchIndex = charIndex + 1;
            }

            //===[5]=Prepare temporary XML to check for malformed input, and provide one to construct other XML from=======================

            XmlReaderSettings xmlReaderSettings = new XmlReaderSettings();
            // Reading every node below makes malformed markup throw XmlException before
            // XmlDocument is built; the reader and string reader are closed in finally on every
            // path.
            StringReader stringReader = new StringReader(temp);
            XmlReader xmlReader = XmlReader.Create(stringReader, xmlReaderSettings);
            try
            {
                while (xmlReader.Read());

                //===[6]=Prepare XML using temporary raw XML string as input and make sure the root has the right name===================

                XmlDocument xmlDocument = new XmlDocument();

                // hard-coded...
                xmlDocument.InnerXml = temp;

                // Example: "<wispaccessgatewayparam>...</wispaccessgatewayparam>" passes the
                // case-insensitive search and the XML parse, but its root Name differs from
                // WISP_NAME by case, so WrongRootElement is returned.
                XmlElement rootElement = xmlDocument.DocumentElement;

                // hard-coded...
                if (rootElement.Name != WISP_NAME)
                    return WisprExtractionResult.WrongRootElement;

                //===[7]=Technically speaking, it looks like success...=========================================================================

                wisprXmlElement = rootElement;

                return WisprExtractionResult.Success;
            }
            finally
            {
                xmlReader.Close();
                stringReader.Close();
            }
        }

        /// <summary>
        /// Replaces every "&lt;!--" with "&lt;" and every "--&gt;" with "&gt;" in the whole body.
        /// Example: "&lt;!--&lt;WISPAccessGatewayParam&gt;...&lt;/WISPAccessGatewayParam&gt;--&gt;"
        /// becomes "&lt;&lt;WISPAccessGatewayParam&gt;...&lt;/WISPAccessGatewayParam&gt;&gt;";
        /// extraction starts at the second '&lt;' and stops at the first '&gt;' after the closing
        /// name, so the extra brackets fall outside the extracted text.
        /// </summary>
        private static void NormMessageBody(ref string httpMessageBody)
        {
            httpMessageBody = httpMessageBody.Replace("<!--", "<");
            httpMessageBody = httpMessageBody.Replace("-->", ">");
        }

        /// <summary>
        /// Checks children in a fixed order and returns the first failure; AccessProcedure,
        /// AccessLocation, LocationName and LoginURL are read before MessageType, so a reply
        /// missing both LoginURL and MessageType reports NoLoginUrl.
        /// </summary>
        private static WisprParsingResult ParseRedirect(XmlElement wisprXmlElement, out Redirect redirect)
        {
            redirect = new Redirect();

            //===[1]=Select sub-element====================================================================================================

            XmlNode redirectXmlNode = wisprXmlElement.SelectSingleNode(REDIRECT_ELEMENT_NAME);

            if (redirectXmlNode == null)
                return WisprParsingResult.NoMainSubElement;

            //===[2]=Get values of required elements=======================================================================================

            XmlNode accessProcedureXmlNode = redirectXmlNode.SelectSingleNode(ACCESS_PROCEDURE_ELEMENT_NAME);
            if (accessProcedureXmlNode == null)
                return WisprParsingResult.NoAccessProcedure;
            redirect.accessProcedure = accessProcedureXmlNode.InnerText;
            XmlNode accessLocationXmlNode = redirectXmlNode.SelectSingleNode(ACCESS_LOCATION_ELEMENT_NAME);
            if (accessLocationXmlNode == null)
                return WisprParsingResult.NoAccessLocation;
            redirect.accessLocation = accessLocationXmlNode.InnerText;
            XmlNode locationNameXmlNode = redirectXmlNode.SelectSingleNode(LOCATION_NAME_ELEMENT_NAME);
            if (locationNameXmlNode == null)
                return WisprParsingResult.NoLocationName;
            redirect.locationName = locationNameXmlNode.InnerText;
            XmlNode loginUrlXmlNode = redirectXmlNode.SelectSingleNode(LOGIN_URL_ELEMENT_NAME);
            if (loginUrlXmlNode == null)
                return WisprParsingResult.NoLoginUrl;
            redirect.loginUrl = loginUrlXmlNode.InnerText;
            XmlNode abortLoginUrlXmlNode = redirectXmlNode.SelectSingleNode(ABORT_LOGIN_URL_ELEMENT_NAME);
            // AbortLoginURL is optional; absence yields an empty string rather than null.
            if (abortLoginUrlXmlNode == null)
                redirect.abortLoginUrl = string.Empty;
            else
                redirect.abortLoginUrl = abortLoginUrlXmlNode.InnerText;
            XmlNode messageTypeXmlNode = redirectXmlNode.SelectSingleNode(MESSAGE_TYPE_ELEMENT_NAME);
            if (messageTypeXmlNode == null)
                return WisprParsingResult.NoMessageType;
            // int.TryParse accepts surrounding whitespace, so " 100 " parses to 100; "1e2" or
            // empty text gives MalformedMessageType.
            if (!int.TryParse(messageTypeXmlNode.InnerText, out redirect.messageType))
                return WisprParsingResult.MalformedMessageType;
            if (redirect.messageType != REDIRECT_MESSAGE_TYPE)
                return WisprParsingResult.WrongMessageType;
            XmlNode responseCodeXmlNode = redirectXmlNode.SelectSingleNode(RESPONSE_CODE_ELEMENT_NAME);
            if (responseCodeXmlNode == null)
                return WisprParsingResult.NoResponseCode;
            // Any integer is accepted as the response code; its meaning is left to the caller.
            if (!int.TryParse(responseCodeXmlNode.InnerText, out redirect.responseCode))
                return WisprParsingResult.MalformedResponseCode;

            //===[3]=Everything is structurally sound and apparently successful============================================================

            return WisprParsingResult.Success;
        }

        /// <summary>
        /// Validates MessageType 120 and ResponseCode first, then reads fields whose requirement
        /// depends on the response code.
        /// </summary>
        private static WisprParsingResult ParseAuthenticationReply(
            XmlElement wisprXmlElement, out AuthenticationReply authenticationReply)
        {
            authenticationReply = new AuthenticationReply();

            //===[1]=Select sub-element====================================================================================================

            XmlNode authenticationReplyXmlNode = wisprXmlElement.SelectSingleNode(AUTHENTICATION_REPLY_ELEMENT_NAME);

            if (authenticationReplyXmlNode == null)
                return WisprParsingResult.NoMainSubElement;

            //===[2]=Get values of required/optional elements==============================================================================

            XmlNode messageTypeXmlNode = authenticationReplyXmlNode.SelectSingleNode(MESSAGE_TYPE_ELEMENT_NAME);
            if (messageTypeXmlNode == null)
                return WisprParsingResult.NoMessageType;
            if (!int.TryParse(messageTypeXmlNode.InnerText, out authenticationReply.messageType))
                return WisprParsingResult.MalformedMessageType;
            if (authenticationReply.messageType != AUTHENTICATION_REPLY_MESSAGE_TYPE)
                return WisprParsingResult.WrongMessageType;
            XmlNode responseCodeXmlNode = authenticationReplyXmlNode.SelectSingleNode(RESPONSE_CODE_ELEMENT_NAME);
            if (responseCodeXmlNode == null)
                return WisprParsingResult.NoResponseCode;
            if (!int.TryParse(responseCodeXmlNode.InnerText, out authenticationReply.responseCode))
                return WisprParsingResult.MalformedResponseCode;
            XmlNode replyMessageXmlNode = authenticationReplyXmlNode.SelectSingleNode(REPLY_MESSAGE_ELEMENT_NAME);
            if (replyMessageXmlNode != null)
                authenticationReply.replyMessage = replyMessageXmlNode.InnerText;
            XmlNode loginResultsUrlXmlNode = authenticationReplyXmlNode.SelectSingleNode(LOGIN_RESULTS_URL_ELEMENT_NAME);
            // Example: ResponseCode 201 without LoginResultsURL gives NoLoginResultsUrl, while
            // code 50 without it succeeds with loginResultsUrl left null.
            if (loginResultsUrlXmlNode != null)
                authenticationReply.loginResultsUrl = loginResultsUrlXmlNode.InnerText;
            else if (authenticationReply.responseCode == AUTHENTICATION_PENDING_RESPONSE_CODE)
                return WisprParsingResult.NoLoginResultsUrl;
            XmlNode logoffUrlXmlNode = authenticationReplyXmlNode.SelectSingleNode(LOGOFF_URL_ELEMENT_NAME);
            // LogoffURL is required only for code 50; any other code may omit it.
            if (logoffUrlXmlNode != null)
                authenticationReply.logoffUrl = logoffUrlXmlNode.InnerText;
            else if (authenticationReply.responseCode == LOGIN_SUCCEEDED_RESPONSE_CODE)
                return WisprParsingResult.NoLogoffUrl;

            //===[3]=Everything is structurally sound and apparently successful============================================================

            return WisprParsingResult.Success;
        }

        /// <summary>
        /// Same shape as ParseAuthenticationReply with MessageType 140; here Delay is the field
        /// tied to code 201.
        /// </summary>
        private static WisprParsingResult ParseAuthenticationPollReply(
            XmlElement wisprXmlElement, out AuthenticationPollReply authenticationPollReply)
        {
            authenticationPollReply = new AuthenticationPollReply();

            //===[1]=Select sub-element====================================================================================================

            XmlNode authenticationPollReplyXmlNode = wisprXmlElement.SelectSingleNode(AUTHENTICATION_POLL_REPLY_ELEMENT_NAME);

            if (authenticationPollReplyXmlNode == null)
                return WisprParsingResult.NoMainSubElement;

            //===[2]=Get values of required/optional elements==============================================================================

            XmlNode messageTypeXmlNode = authenticationPollReplyXmlNode.SelectSingleNode(MESSAGE_TYPE_ELEMENT_NAME);
            if (messageTypeXmlNode == null)
                return WisprParsingResult.NoMessageType;
            if (!int.TryParse(messageTypeXmlNode.InnerText, out authenticationPollReply.messageType))
                return WisprParsingResult.MalformedMessageType;
            if (authenticationPollReply.messageType != AUTHENTICATION_POLL_REPLY_MESSAGE_TYPE)
                return WisprParsingResult.WrongMessageType;
            XmlNode responseCodeXmlNode = authenticationPollReplyXmlNode.SelectSingleNode(RESPONSE_CODE_ELEMENT_NAME);
            if (responseCodeXmlNode == null)
                return WisprParsingResult.NoResponseCode;
            if (!int.TryParse(responseCodeXmlNode.InnerText, out authenticationPollReply.responseCode))
                return WisprParsingResult.MalformedResponseCode;
            XmlNode replyMessageXmlNode = authenticationPollReplyXmlNode.SelectSingleNode(REPLY_MESSAGE_ELEMENT_NAME);
            if (replyMessageXmlNode != null)
                authenticationPollReply.replyMessage = replyMessageXmlNode.InnerText;
            XmlNode delayXmlNode = authenticationPollReplyXmlNode.SelectSingleNode(DELAY_ELEMENT_NAME);
            if (delayXmlNode != null)
            {
                // A present but non-numeric Delay fails for any response code; an absent Delay
                // leaves delay at 0 unless the code is 201.
                if (!int.TryParse(delayXmlNode.InnerText, out authenticationPollReply.delay))
                    return WisprParsingResult.MalformedDelay;
            }
            else if (authenticationPollReply.responseCode == AUTHENTICATION_PENDING_RESPONSE_CODE)
                return WisprParsingResult.NoDelay;
            XmlNode logoffUrlXmlNode = authenticationPollReplyXmlNode.SelectSingleNode(LOGOFF_URL_ELEMENT_NAME);
            if (logoffUrlXmlNode != null)
                authenticationPollReply.logoffUrl = logoffUrlXmlNode.InnerText;
            else if (authenticationPollReply.responseCode == LOGIN_SUCCEEDED_RESPONSE_CODE)
                return WisprParsingResult.NoLogoffUrl;

            //===[3]=Everything is structurally sound and apparently successful============================================================

            return WisprParsingResult.Success;
        }

        /// <summary>
        /// Requires only MessageType 130 and an integer ResponseCode; no other child is read.
        /// </summary>
        private static WisprParsingResult ParseLogoffReply(
            XmlElement wisprXmlElement, out LogoffReply logoffReply)
        {
            logoffReply = new LogoffReply();

            //===[1]=Select sub-element====================================================================================================

            XmlNode logoffReplyXmlNode = wisprXmlElement.SelectSingleNode(LOGOFF_REPLY_ELEMENT_NAME);

            if (logoffReplyXmlNode == null)
                return WisprParsingResult.NoMainSubElement;

            //===[2]=Get values of required elements=======================================================================================

            XmlNode messageTypeXmlNode = logoffReplyXmlNode.SelectSingleNode(MESSAGE_TYPE_ELEMENT_NAME);
            if (messageTypeXmlNode == null)
                return WisprParsingResult.NoMessageType;
            if (!int.TryParse(messageTypeXmlNode.InnerText, out logoffReply.messageType))
                return WisprParsingResult.MalformedMessageType;
            if (logoffReply.messageType != LOGOFF_REPLY_MESSAGE_TYPE)
                return WisprParsingResult.WrongMessageType;
            XmlNode responseCodeXmlNode = logoffReplyXmlNode.SelectSingleNode(RESPONSE_CODE_ELEMENT_NAME);
            if (responseCodeXmlNode == null)
                return WisprParsingResult.NoResponseCode;
            if (!int.TryParse(responseCodeXmlNode.InnerText, out logoffReply.responseCode))
                return WisprParsingResult.MalformedResponseCode;

            //===[3]=Everything is structurally sound and apparently successful============================================================

            return WisprParsingResult.Success;
        }

        #endregion [ Private methods ]

		#region [ Private structures ]

		/// <summary>
		/// Holds the fields read from a Redirect reply; messageType is validated but not returned
		/// by Execute.
		/// </summary>
		private struct Redirect
		{
			public string accessProcedure;
			public string accessLocation;
			public string locationName;
			public string loginUrl;
			public string abortLoginUrl;
			public int messageType;
			public int responseCode;

			/// <summary>
			/// Returns fixed text only; no field values are included.
			/// </summary>
			public override string ToString()
			{
				return ("Redirect: ");
			}
		}

		/// <summary>
		/// Filled by ParseAuthenticationPollReply; strings stay null and delay stays 0 when their
		/// optional elements are absent.
		/// </summary>
		private struct AuthenticationPollReply
		{
			public int messageType;
			public int responseCode;
			public string replyMessage;
			public int delay;
			public string logoffUrl;
		}

		/// <summary>
		/// Filled by ParseAuthenticationReply; replyMessage, loginResultsUrl and logoffUrl stay
		/// null when absent and not required.
		/// </summary>
		private struct AuthenticationReply
		{
			public int messageType;
			public int responseCode;
			public string replyMessage;
			public string loginResultsUrl;
			public string logoffUrl;
		}

		private struct LogoffReply
		{
			public int messageType;
			public int responseCode;
		}

		/// <summary>
		/// Returned in slot 1 when a Parse method rejects the reply; each Parse method stops at its
		/// first failure.
		/// </summary>
		private enum WisprParsingResult
		{
			Success,
			NoMainSubElement,
			NoAccessProcedure,
			NoAccessLocation,
			NoLocationName,
			NoLoginUrl,
			NoAbortLoginUrl,
			NoMessageType,
			MalformedMessageType,
			WrongMessageType,
			NoResponseCode,
			MalformedResponseCode,
			NoLoginResultsUrl,
			NoLogoffUrl,
			NoDelay,
			MalformedDelay
		}

		#endregion [ Private structures ]

		#region [ Private data ]

		/// <summary>
		/// Static, so all WisprPlugin instances share one slot; each Execute call in any instance
		/// that reaches the request stage replaces it.
		/// </summary>
		private static HttpWebResponse httpResponse;

        #endregion [ Private data ]
    }

    /// <summary>
    /// Selects both the HTTP method and which reply Execute expects; None is rejected while
    /// unpacking parameters.
    /// </summary>
    public enum ActionType
    {
        None,
        HttpGetArbitrary,
        HttpPostCredentials,
        HttpGetPolling,
        HttpGetLogoff
    }

    /// <summary>
    /// Slot 0 of every Execute result; any value but Success names the stage that stopped the
    /// pipeline.
    /// </summary>
    public enum ActionPhase
    {
        Success,
        ParsingParameters,
        AcquiringHttpResponse,
        ExtractingHttpResponseMessageBody,
        ExtractingWisprXmlElement,
        ParsingWisprXmlElement
    }

    /// <summary>
    /// Text-level outcomes of ExtractWisprXmlElement, returned in slot 1 under
    /// ExtractingWisprXmlElement; XML syntax errors arrive as exceptions instead.
    /// </summary>
    public enum WisprExtractionResult
    {
        Success,
        NoElementStart,
        NoElementEnd,
        IncorrectElementEnd,
        WrongRootElement
    }
}
