/*
 * Wraps the device's HTTP XML API with one method per endpoint. Each endpoint method picks a URL
 * template and a timeout, formats a request body from its request object when it posts, and calls
 * SendHttpRequestGet or SendHttpRequestPost. Those helpers fill the host into the URL and call
 * SendHttpRequest, which sends through HttpHandler and screens for an <error> reply.
 * GetResponseObject then turns the body into a typed object or into the inner <response> text.
 * Every endpoint returns a bool plus an out value, and one cache of XmlSerializer instances is
 * shared across all calls on a handler.
 */
namespace Quickstartsdk.Level1.Galvorio
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Text;
    using System.Xml.Serialization;

    using CommonObjects.Level0;
    using Quickstartsdk.Level0;

    /// <summary>
    /// Every endpoint method returns true as soon as the device sends a non-empty body. It still
    /// returns true when that body is an &lt;error&gt; or does not match the expected type, but
    /// then the out value is null, so callers must check both the bool and the value.
    /// </summary>
    internal class MainGalvorioApiHandler
    {
        #region Constants
        #region Timeouts
        /// <summary>
        /// The short timeout serves every GET except the PLMN list. Every POST and GetNetPlmnList
        /// use the long one. Both values are passed unchanged to HttpHandler.SendHttpRequest.
        /// </summary>
        private const int ShortTimeout = 10000;
        private const int LongTimeout = 60000;
        #endregion
        #region Element Strings
        /// <summary>
        /// These markers are used only for string-typed replies. The text between the first
        /// &lt;response&gt; and the next &lt;/response&gt; is returned verbatim, and the match is
        /// case-sensitive.
        /// </summary>
        private const string ElementResponseStart = "<response>";
        private const string ElementResponseEnd = "</response>";
        #endregion
        #region Urls
        private const string UrlGlobalToken = "http://{0}/api/global/token";
        private const string UrlPinStatus = "http://{0}/api/pin/status";
        private const string UrlPinOperate = "http://{0}/api/pin/operate";
        private const string UrlPinSimlock = "http://{0}/api/pin/simlock";
        private const string UrlMonitoringStatus = "http://{0}/api/monitoring/status";
        private const string UrlMonitoringTrafficStatistics = "http://{0}/api/monitoring/traffic-statistics";
        private const string UrlMonitoringCheckNews = "http://{0}/api/monitoring/checknews";
        private const string UrlDeviceInformation = "http://{0}/api/device/information";
        private const string UrlDialupDial = "http://{0}/api/dialup/dial";
        private const string UrlDialupProfiles = "http://{0}/api/dialup/profiles";
        private const string UrlUssdSend = "http://{0}/api/ussd/send";
        private const string UrlUssdGet = "http://{0}/api/ussd/get";
        private const string UrlUssdRelease = "http://{0}/api/ussd/release";
        private const string UrlUssdStatus = "http://{0}/api/ussd/status";
        private const string UrlNetNetwork = "http://{0}/api/net/network";
        private const string UrlNetPlmnList = "http://{0}/api/net/plmn-list";
        private const string UrlNetCurrentPlmn = "http://{0}/api/net/current-plmn";
        private const string UrlNetCsPsState = "http://{0}/api/net/csps_state";
        private const string UrlNetLocation = "http://{0}/api/net/location";
        private const string UrlSmsSmsCount = "http://{0}/api/sms/sms-count";
        private const string UrlSmsSmsList = "http://{0}/api/sms/sms-list";
        private const string UrlSmsSendSms = "http://{0}/api/sms/send-sms";
        private const string UrlSmsDeleteSms = "http://{0}/api/sms/delete-sms";
        private const string UrlSmsConfig = "http://{0}/api/sms/config";
        #endregion
        #region XML messages
        /// <summary>
        /// Placeholders {0} to {4} follow the argument order PostPinOperate passes, ending with the
        /// token. Any literal brace added to these templates must be doubled, or string.Format
        /// throws FormatException.
        /// </summary>
        private const string ContentPinOperate =
            "<request>" +
            "<OperateType>{0}</OperateType>" +
            "<CurrentPin>{1}</CurrentPin>" +
            "<NewPin>{2}</NewPin>" +
            "<PukCode>{3}</PukCode>" +
            "<token>{4}</token>" +
            "</request>";
        /// <summary>
        /// {0} takes the action and {1} the token, in the order PostDialupDial passes them.
        /// </summary>
        private const string ContentDialupDial =
            "<request>" +
            "<Action>{0}</Action>" +
            "<token>{1}</token>" +
            "</request>";
        /// <summary>
        /// Only the thirteen placeholders {0} to {12} vary. Delete, IsValid, ApnIsStatic and
        /// ReadOnly are fixed at 0 or 1, while Index, DialupNum and the IPv6 fields are always sent
        /// empty. The argument list in PostDialupProfiles must stay in exactly this order.
        /// </summary>
        private const string ContentDialupProfiles =
            "<request>" +
            "<Delete>0</Delete>" +
            "<SetDefault>{0}</SetDefault>" +
            "<Modify>{1}</Modify>" +
            "<Profile>" +
            "<Index></Index>" +
            "<IsValid>1</IsValid>" +
            "<Name>{2}</Name>" +
            "<ApnIsStatic>1</ApnIsStatic>" +
            "<ApnName>{3}</ApnName>" +
            "<DialupNum></DialupNum>" +
            "<Username>{4}</Username>" +
            "<Password>{5}</Password>" +
            "<AuthMode>{6}</AuthMode>" +
            "<IpIsStatic>{7}</IpIsStatic>" +
            "<IpAddress>{8}</IpAddress>" +
            "<Ipv6Address></Ipv6Address>" +
            "<DnsIsStatic>{9}</DnsIsStatic>" +
            "<PrimaryDns>{10}</PrimaryDns>" +
            "<PrimaryIpv6Dns></PrimaryIpv6Dns>" +
            "<SecondaryDns>{11}</SecondaryDns>" +
            "<SecondaryIpv6Dns></SecondaryIpv6Dns>" +
            "<ReadOnly>0</ReadOnly>" +
            "</Profile>" +
            "<token>{12}</token>" +
            "</request>";
        /// <summary>
        /// &lt;codeType&gt; is always sent empty; {0} takes the USSD content and {1} the token.
        /// </summary>
        private const string ContentUssdSend =
            "<request>" +
            "<content>{0}</content>" +
            "<codeType></codeType>" +
            "<token>{1}</token>" +
            "</request>";
        /// <summary>
        /// Seven placeholders, {0} to {6}, in the order PostSmsSmsList supplies them, ending with
        /// the token.
        /// </summary>
        private const string ContentSmsSmsList =
            "<request>" +
            "<PageIndex>{0}</PageIndex>" +
            "<ReadCount>{1}</ReadCount>" +
            "<BoxType>{2}</BoxType>" +
            "<SortType>{3}</SortType>" +
            "<Ascending>{4}</Ascending>" +
            "<UnreadPreferred>{5}</UnreadPreferred>" +
            "<token>{6}</token>" +
            "</request>";
        /// <summary>
        /// Only one &lt;Phone&gt; element is ever sent, and Reserved and SendType are fixed. {3}
        /// carries Length exactly as the caller gives it; nothing here computes it from Content.
        /// </summary>
        private const string ContentSmsSendSms =
            "<request>" +
            "<Phones>" +
            "<Phone>{0}</Phone>" +
            "</Phones>" +
            "<Sca>{1}</Sca>" +
            "<Content>{2}</Content>" +
            "<Length>{3}</Length>" +
            "<Reserved>1</Reserved>" +
            "<Date>{4}</Date>" +
            "<SendType>0</SendType>" +
            "<token>{5}</token>" +
            "</request>";
        /// <summary>
        /// {0} receives the ready-made run of &lt;Index&gt; elements built by PostSmsDeleteSms, so
        /// it is raw markup rather than a single value.
        /// </summary>
        private const string ContentSmsDeleteSms =
            "<request>" +
            "{0}" +
            "<token>{1}</token>" +
            "</request>";
        /// <summary>
        /// Wrapped around each index in turn to build the delete list.
        /// </summary>
        private const string ContentSmsDeleteSmsIndex =
            "<Index>{0}</Index>";
        /// <summary>
        /// Placeholders follow the argument order of PostSmsConfig, with {6} holding the token.
        /// </summary>
        private const string ContentSmsConfig =
            "<request>" +
            "<SaveMode>{0}</SaveMode>" +
            "<Validity>{1}</Validity>" +
            "<Sca>{2}</Sca>" +
            "<UseSReport>{3}</UseSReport>" +
            "<SendType>{4}</SendType>" +
            "<Priority>{5}</Priority>" +
            "<token>{6}</token>" +
            "</request>";
        #endregion
        #endregion

        #region fields
        /// <summary>
        /// Host part of every request URL, fixed at construction.
        /// </summary>
        private readonly string gatewayIpAddress;
        /// <summary>
        /// Per-type XmlSerializer cache, filled lazily by GetResponseObject so that each response
        /// type's serializer is built once per handler.
        /// </summary>
        private readonly Dictionary<Type, XmlSerializer> responseTypeSerializers;
        #endregion

        #region GetGlobalToken
        /// <summary>
        /// Plain GET with no body. On success globalToken.Token holds the &lt;token&gt; text;
        /// globalToken is null when the device answered with &lt;error&gt; or with an unexpected
        /// root.
        /// </summary>
        internal bool GetGlobalToken(out GetGlobalTokenResponse globalToken)
        {
            return this.SendHttpRequestGet<GetGlobalTokenResponse>("GetGlobalToken", UrlGlobalToken, ShortTimeout, out globalToken);
        }
        #endregion

        #region Pin
        #region PinStatus
        /// <summary>
        /// Getting true with a null pinStatus means a body arrived but was an &lt;error&gt; or did
        /// not deserialize.
        /// </summary>
        internal bool GetPinStatus(out GetPinStatusResponse pinStatus)
        {
            return this.SendHttpRequestGet<GetPinStatusResponse>("GetPinStatus", UrlPinStatus, ShortTimeout, out pinStatus);
        }
        #endregion
        #region PinSimlock
        internal bool GetPinSimlock(out GetPinSimlockResponse pinSimlock)
        {
            return this.SendHttpRequestGet<GetPinSimlockResponse>("GetPinSimlock", UrlPinSimlock, ShortTimeout, out pinSimlock);
        }
        #endregion
        #region PinOperate
        /// <summary>
        /// Builds the body from the request's five values and posts it. The string type argument
        /// selects the inner-text path in GetResponseObject, so pinOperate is the raw text inside
        /// &lt;response&gt;. That text is empty when the markers are missing, and pinOperate is
        /// null when the device returned &lt;error&gt;.
        /// </summary>
        internal bool PostPinOperate(PostPinOperateRequest request, out string pinOperate)
        {
            string contentString = string.Format(
                ContentPinOperate,
                request.OperateType,
                request.CurrentPin,
                request.NewPin,
                request.PukCode,
                request.DecryptedToken);
            return this.SendHttpRequestPost<string>("PostPinOperate", UrlPinOperate, contentString, LongTimeout, out pinOperate);
        }
        #endregion
        #endregion
        #region Monitoring
        #region MonitoringStatus
        internal bool GetMonitoringStatus(out GetMonitoringStatusResponse monitoringStatus)
        {
            return this.SendHttpRequestGet<GetMonitoringStatusResponse>("GetMonitoringStatus", UrlMonitoringStatus, ShortTimeout, out monitoringStatus);
        }
        #endregion
        #region MonitoringTrafficStatistics
        internal bool GetMonitoringTrafficStatistics(out GetMonitoringTrafficStatisticsResponse monitoringTrafficStatistics)
        {
            return this.SendHttpRequestGet<GetMonitoringTrafficStatisticsResponse>(
                "GetMonitoringTrafficStatistics",
                UrlMonitoringTrafficStatistics,
                ShortTimeout,
                out monitoringTrafficStatistics);
        }
        #endregion
        #region MonitoringChecknews
        internal bool GetMonitoringCheckNews(out GetMonitoringCheckNewsResponse monitoringCheckNews)
        {
            return this.SendHttpRequestGet<GetMonitoringCheckNewsResponse>("GetMonitoringCheckNews", UrlMonitoringCheckNews, ShortTimeout, out monitoringCheckNews);
        }
        #endregion
        #endregion
        #region Device
        #region DeviceInformation
        internal bool GetDeviceInformation(out GetDeviceInformationResponse deviceInformation)
        {
            return this.SendHttpRequestGet<GetDeviceInformationResponse>("GetDeviceInformation", UrlDeviceInformation, ShortTimeout, out deviceInformation);
        }
        #endregion
        #endregion
        #region Dialup
        #region DialupDial
        /// <summary>
        /// The reply is read as a string, so dialupDial gets whatever sits between the response
        /// tags; for example, &lt;response&gt;OK&lt;/response&gt; gives "OK".
        /// </summary>
        internal bool PostDialupDial(PostDialupDialRequest request, out string dialupDial)
        {
            string contentString = string.Format(ContentDialupDial, request.Action, request.DecryptedToken);
            return this.SendHttpRequestPost<string>("PostDialupDial", UrlDialupDial, contentString, LongTimeout, out dialupDial);
        }
        #endregion
        #region DialupProfiles
        /// <summary>
        /// Shares its URL with PostDialupProfiles: the GET reads the profile list, and the POST
        /// sends a profile back.
        /// </summary>
        internal bool GetDialupProfiles(out GetDialupProfilesResponse dialupProfiles)
        {
            return this.SendHttpRequestGet<GetDialupProfilesResponse>("GetDialupProfiles", UrlDialupProfiles, ShortTimeout, out dialupProfiles);
        }
        /// <summary>
        /// Thirteen arguments fill slots {0} to {12} in order. Reordering them puts values into the
        /// wrong XML elements without raising any error.
        /// </summary>
        internal bool PostDialupProfiles(PostDialupProfilesRequest request, out string dialupProfiles)
        {
            string contentString = string.Format(
                ContentDialupProfiles,
                request.SetDefault,
                request.Modify,
                request.Name,
                request.ApnName,
                request.Username,
                request.Password,
                request.AuthMode,
                request.IpIsStatic,
                request.IpAddress,
                request.DnsIsStatic,
                request.PrimaryDns,
                request.SecondaryDns,
                request.DecryptedToken);
            return this.SendHttpRequestPost<string>("PostDialupProfiles", UrlDialupProfiles, contentString, LongTimeout, out dialupProfiles);
        }
        #endregion
        #endregion
        #region USSD
        #region UssdSend
        /// <summary>
        /// Uses the long timeout like every POST; ussdSend receives the inner &lt;response&gt;
        /// text.
        /// </summary>
        internal bool PostUssdSend(PostUssdSendRequest request, out string ussdSend)
        {
            string contentString = string.Format(ContentUssdSend, request.Content, request.DecryptedToken);
            return this.SendHttpRequestPost<string>("PostUssdSend", UrlUssdSend, contentString, LongTimeout, out ussdSend);
        }
        #endregion
        #region UssdGet
        internal bool GetUssdGet(out GetUssdGetResponse ussdGet)
        {
            return this.SendHttpRequestGet<GetUssdGetResponse>("GetUssdGet", UrlUssdGet, ShortTimeout, out ussdGet);
        }
        #endregion
        #region UssdRelease
        /// <summary>
        /// Release is a GET whose reply is read as a string rather than a typed object, so
        /// ussdRelease is the raw inner &lt;response&gt; text, or empty when the markers are
        /// missing.
        /// </summary>
        internal bool GetUssdRelease(out string ussdRelease)
        {
            return this.SendHttpRequestGet<string>("GetUssdRelease", UrlUssdRelease, ShortTimeout, out ussdRelease);
        }
        #endregion
        #region UssdStatus
        internal bool GetUssdStatus(out GetUssdStatusResponse ussdStatus)
        {
            return this.SendHttpRequestGet<GetUssdStatusResponse>("GetUssdStatus", UrlUssdStatus, ShortTimeout, out ussdStatus);
        }
        #endregion
        #endregion
        #region Net
        #region NetNetwork
        internal bool GetNetNetwork(out GetNetNetworkResponse netNetwork)
        {
            return this.SendHttpRequestGet<GetNetNetworkResponse>("GetNetNetwork", UrlNetNetwork, ShortTimeout, out netNetwork);
        }
        #endregion
        #region NetPlmnList
        /// <summary>
        /// The only GET that uses the long timeout.
        /// </summary>
        internal bool GetNetPlmnList(out GetNetPlmnListResponse netPlmnList)
        {
            return this.SendHttpRequestGet<GetNetPlmnListResponse>("GetNetPlmnList", UrlNetPlmnList, LongTimeout, out netPlmnList);
        }
        #endregion
        #region NetCurrentPlmn
        internal bool GetNetCurrentPlmn(out GetNetCurrentPlmnResponse netCurrentPlmn)
        {
            return this.SendHttpRequestGet<GetNetCurrentPlmnResponse>("GetNetCurrentPlmn", UrlNetCurrentPlmn, ShortTimeout, out netCurrentPlmn);
        }
        #endregion
        #region NetCsPsState
        internal bool GetNetCsPsState(out GetNetCsPsStateResponse netCsPsState)
        {
            return this.SendHttpRequestGet<GetNetCsPsStateResponse>("GetNetCsPsState", UrlNetCsPsState, ShortTimeout, out netCsPsState);
        }
        #endregion
        #region NetLocation
        internal bool GetNetLocation(out GetNetLocationResponse netLocation)
        {
            return this.SendHttpRequestGet<GetNetLocationResponse>("GetNetLocation", UrlNetLocation, ShortTimeout, out netLocation);
        }
        #endregion
        #endregion
        #region Sms
        #region SmsSmsCount
        internal bool GetSmsSmsCount(out GetSmsSmsCountResponse smsSmsCount)
        {
            return this.SendHttpRequestGet<GetSmsSmsCountResponse>("GetSmsSmsCount", UrlSmsSmsCount, ShortTimeout, out smsSmsCount);
        }
        #endregion
        #region SmsSmsList
        /// <summary>
        /// The one POST whose reply is deserialized into a typed object rather than read as inner
        /// text.
        /// </summary>
        internal bool PostSmsSmsList(PostSmsSmsListRequest request, out PostSmsSmsListResponse smsSmsList)
        {
            string contentString = string.Format(
                ContentSmsSmsList,
                request.PageIndex,
                request.ReadCount,
                request.BoxType,
                request.SortType,
                request.Ascending,
                request.UnreadPreferred,
                request.DecryptedToken);
            return this.SendHttpRequestPost<PostSmsSmsListResponse>("PostSmsSmsList", UrlSmsSmsList, contentString, LongTimeout, out smsSmsList);
        }
        #endregion
        #region SmsDeleteSms
        internal bool PostSmsDeleteSms(PostSmsDeleteSmsRequest request, out string smsDeleteSms)
        {
            // Concatenates one <Index> element per entry, so IndexList [3, 7] yields
            // <Index>3</Index><Index>7</Index>. An empty list yields an empty run and a body that
            // holds only the token.
            StringBuilder indexListString = new StringBuilder();
            foreach (int index in request.IndexList)
            {
                string indexString = string.Format(ContentSmsDeleteSmsIndex, index.ToString());
                indexListString.Append(indexString);
            }
            string contentString = string.Format(ContentSmsDeleteSms, indexListString.ToString(), request.DecryptedToken);
            return this.SendHttpRequestPost<string>("PostSmsDeleteSms", UrlSmsDeleteSms, contentString, LongTimeout, out smsDeleteSms);
        }
        #endregion
        #region SmsSendSms
        /// <summary>
        /// Length and Date are passed through as the caller set them, with no conversion.
        /// </summary>
        internal bool PostSmsSendSms(PostSmsSendSmsRequest request, out string smsSendSms)
        {
            string contentString = string.Format(
                ContentSmsSendSms,
                request.Phone,
                request.Sca,
                request.Content,
                request.Length,
                request.Date,
                request.DecryptedToken);
            return this.SendHttpRequestPost<string>("PostSmsSendSms", UrlSmsSendSms, contentString, LongTimeout, out smsSendSms);
        }
        #endregion
        #region SmsConfig
        internal bool PostSmsConfig(PostSmsConfigRequest request, out string smsConfig)
        {
            string contentString = string.Format(
                ContentSmsConfig,
                request.SaveMode,
                request.Validity,
                request.Sca,
                request.UseSReport,
                request.SendType,
                request.Priority,
                request.DecryptedToken);
            return this.SendHttpRequestPost<string>("PostSmsConfig", UrlSmsConfig, contentString, LongTimeout, out smsConfig);
        }
        #endregion
        #endregion
        #region Private methods
        /// <summary>
        /// Fills the host into the template, sends a GET with an empty body and casts the parsed
        /// object to T. Returns false only when no body arrived or an exception escaped. A body
        /// that was an &lt;error&gt;, failed to deserialize or has another type still gives true
        /// with a null response.
        /// </summary>
        private bool SendHttpRequestGet<T>(string functionName, string requestUriTemplate, int timeout, out T response) where T : class
        {
            bool status = false;
            try
            {
                // The out parameter must be assigned on every path, so it starts as null before
                // any early return.
                response = default(T);
                string requestUriString = string.Format(requestUriTemplate, this.gatewayIpAddress);
                object responseObject;
                status = this.SendHttpRequest(functionName, "GET", requestUriString, string.Empty, timeout, typeof(T), out responseObject);
                if (!status)
                {
                    return status;
                }
                // The as cast yields null rather than throwing when the parsed object is not a T,
                // and that case is logged as unknown content.
                response = responseObject as T;
                if (response == null)
                {
                    Logger.LogError(string.Format("{0}: unknown XML content", functionName));
                }
                return status;
            }
            catch (Exception ex)
            {
                // Returns whatever status held when the exception struck, with response reset to
                // null.
                Logger.LogException(ex);
                response = default(T);
                return status;
            }
        }
        /// <summary>
        /// Mirrors SendHttpRequestGet step for step, differing only in the POST method and in
        /// passing content as the body.
        /// </summary>
        private bool SendHttpRequestPost<T>(string functionName, string requestUriTemplate, string content, int timeout, out T response) where T : class
        {
            bool status = false;
            try
            {
                response = default(T);
                string requestUriString = string.Format(requestUriTemplate, this.gatewayIpAddress);
                object responseObject;
                status = this.SendHttpRequest(functionName, "POST", requestUriString, content, timeout, typeof(T), out responseObject);
                if (!status)
                {
                    return status;
                }
                response = responseObject as T;
                if (response == null)
                {
                    Logger.LogError(string.Format("{0}: unknown XML content", functionName));
                }
                return status;
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
                response = default(T);
                return status;
            }
        }
        /// <summary>
        /// Sends through HttpHandler and classifies the reply. A null or empty body gives false.
        /// Any other body gives true, with responseObject set to the parsed object, or to null when
        /// the body contains an error element.
        /// </summary>
        private bool SendHttpRequest(string functionName, string method, string requestUriString, string content, int timeout, Type responseType, out object responseObject)
        {
            bool status = false;
            try
            {
                string responseString = HttpHandler.SendHttpRequest(functionName, method, requestUriString, content, timeout);
                // Null and an empty string both count as no response.
                if (string.IsNullOrEmpty(responseString))
                {
                    responseObject = null;
                    return status;
                }
                // status becomes true before parsing, so a reply that later proves to be an error
                // or cannot be parsed still reports success at the transport level.
                status = true;
                //// check for <error>
                int index = responseString.IndexOf("<ERROR>", StringComparison.OrdinalIgnoreCase);
                // The case-insensitive search matches <error> in any casing anywhere in the body.
                // Such a reply is parsed as ErrorResponse instead of the requested type.
                if (index >= 0)
                {
                    // If the error body itself cannot be parsed, GetResponseObject logs that and
                    // returns null, and nothing further is logged here.
                    ErrorResponse errorResponse = this.GetResponseObject(responseString, ErrorResponseType) as ErrorResponse;
                    if (errorResponse != null)
                    {
                        Logger.LogError(string.Format("{0}: <error> code = {1}; message =\"{2}\"", functionName, errorResponse.Code, errorResponse.Message));
                    }
                    // The Get and Post helpers turn this null into a null out value and add an
                    // "unknown XML content" log line.
                    responseObject = null;
                    return status;
                }
                responseObject = this.GetResponseObject(responseString, responseType);
                return status;
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
                responseObject = null;
                return status;
            }
        }
        /// <summary>
        /// Converts a reply body to responseType. String requests get the inner text of the first
        /// &lt;response&gt; element, and every other type goes through a cached XmlSerializer.
        /// Returns null after logging when deserialization throws.
        /// </summary>
        private object GetResponseObject(string responseString, Type responseType)
        {
            object responseObject = null;
            try
            {
                // A string result skips XML parsing entirely, so nested markup inside <response>
                // comes back as literal text.
                if (responseType == StringType)
                {
                    int startIndex = responseString.IndexOf(ElementResponseStart, StringComparison.Ordinal);
                    if (startIndex < 0)
                    {
                        // Missing markers give an empty string, not null, so string-typed callers
                        // still see a non-null value.
                        return string.Empty;
                    }
                    startIndex += ElementResponseStart.Length;
                    // The end search starts after the opening tag. For <response>OK</response>,
                    // startIndex becomes 0 + 10 = 10 and endIndex is 12, so Substring(10, 2) gives
                    // "OK".
                    int endIndex = responseString.IndexOf(ElementResponseEnd, startIndex, StringComparison.Ordinal);
                    if (endIndex < 0)
                    {
                        return string.Empty;
                    }
                    responseObject = responseString.Substring(startIndex, endIndex - startIndex);
                    return responseObject;
                }
                using (StringReader stringReader = new StringReader(responseString))
                {
                    XmlSerializer xmlSerializer;
                    // A serializer is built and stored only when the cache holds no usable entry
                    // for this type; later calls for the same type reuse it.
                    if (!this.responseTypeSerializers.TryGetValue(responseType, out xmlSerializer)
                        || (xmlSerializer == null))
                    {
                        xmlSerializer = new XmlSerializer(responseType);
                        this.responseTypeSerializers.Add(responseType, xmlSerializer);
                    }
                    // The XmlRoot attribute on each response type fixes the expected root. A body
                    // whose root is not <response> therefore throws InvalidOperationException,
                    // which lands in the catch.
                    responseObject = xmlSerializer.Deserialize(stringReader);
                    return responseObject;
                }
            }
            catch (Exception ex)
            {
                // Logs the target type and the full reply text, then the exception, and returns
                // null because responseObject was never assigned.
                Logger.LogError(string.Format("Exception in GetResponseObject({0}, {1})", responseType, responseString));
                Logger.LogException(ex);
                return responseObject;
            }
        }
        #endregion
        #region Constructors
        internal MainGalvorioApiHandler(string gatewayIpAddress)
        {
            this.gatewayIpAddress = gatewayIpAddress;
            this.responseTypeSerializers = new Dictionary<Type, XmlSerializer>();
        }
        #endregion
        #region Constant strings
        #region Strings
        /// <summary>
        /// Compared with == in GetResponseObject to choose the inner-text path for string results.
        /// </summary>
        private static Type StringType = typeof(string);
        #endregion
        #region Error types
        /// <summary>
        /// Passed to GetResponseObject when a reply contains an error element, so error bodies
        /// deserialize against the &lt;error&gt; root.
        /// </summary>
        private static Type ErrorResponseType = typeof(ErrorResponse);
        #endregion
        #endregion
    }
}
