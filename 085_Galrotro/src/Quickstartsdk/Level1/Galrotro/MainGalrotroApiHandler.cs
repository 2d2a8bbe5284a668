/*
 * Builds XML request bodies for a gateway's client API, posts them to one URL, and turns the XML
 * reply into a typed answer object. Each internal Post method puts a request element inside a
 * section envelope (Device, Profiles, SIM, CurrentNetwork, SMS or USSD). It then calls
 * SendHttpRequestPost, which calls SendHttpRequest; that method fetches the reply through
 * HttpHandler and parses it with GetResponseObject. The returned bool only says that a non-empty
 * reply arrived, so callers must also check the out answer for null. XmlSerializer instances are
 * cached per answer type in a dictionary that lives as long as the handler.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security;
using System.Text;
using System.Xml.Serialization;
using CommonObjects.Level0;
using Quickstartsdk.Level0;

namespace Quickstartsdk.Level1.Galrotro
{
    internal class MainGalrotroApiHandler
    {
        /// <summary>
        /// Passed as the timeout of every POST this handler makes; its unit is whatever
        /// HttpHandler.SendHttpRequest expects.
        /// </summary>
        private const int LongTimeout = 60000;
        /// <summary>
        /// The constructor fills {0} with the gateway address once, so every request in this class
        /// goes to the same endpoint.
        /// </summary>
        private const string Url = "http://{0}/api/client/post";

        /// <summary>
        /// Section envelopes: {0} takes exactly one request element, and the outer tag picks the
        /// part of the API the call targets.
        /// </summary>
        private const string ContentDeviceRequest = "<QuickStart><Device><Request>{0}</Request></Device></QuickStart>";
        private const string ContentProfilesRequest = "<QuickStart><Profiles><Request>{0}</Request></Profiles></QuickStart>";
        private const string ContentSimRequest = "<QuickStart><SIM><Request>{0}</Request></SIM></QuickStart>";
        private const string ContentCurrentNetworkRequest = "<QuickStart><CurrentNetwork><Request>{0}</Request></CurrentNetwork></QuickStart>";
        private const string ContentSmsRequest = "<QuickStart><SMS><Request>{0}</Request></SMS></QuickStart>";
        private const string ContentUssdRequest = "<QuickStart><USSD><Request>{0}</Request></USSD></QuickStart>";

        /// <summary>
        /// Request elements placed into the envelopes; the text values in them are XML-escaped by
        /// the callers, while numeric ids are inserted as they are.
        /// </summary>
        private const string ContentElementSelect = "<Select/>";
        private const string ContentElementConnect = "<Connect/>";
        private const string ContentElementDisconnect = "<Disconnect/>";
        /// <summary>
        /// {0} is the profile id, written inside a double-quoted attribute, and the profile is
        /// marked as current.
        /// </summary>
        private const string ContentElementUpdate = "<Update><Profile id=\"{0}\"><IsCurrent>True</IsCurrent></Profile></Update>";
        /// <summary>
        /// Placeholders 0 to 7 map to Name, APN, UserName, Password, Authentication, PrimaryDNS,
        /// SecondaryDNS and PrimaryWINS in that order. The id is fixed at 0, SecondaryWINS is
        /// always empty and the IP version is always IPV4.
        /// </summary>
        private const string ContentElementCreate = "<Create><Profile id=\"0\"><IsCurrent>True</IsCurrent><IsReadOnly>False</IsReadOnly><Name>{0}</Name><APN>{1}</APN><UserName>{2}</UserName><Password>{3}</Password><AuthenticationMode><Authentication>{4}</Authentication></AuthenticationMode><PrimaryDNS>{5}</PrimaryDNS><SecondaryDNS>{6}</SecondaryDNS><PrimaryWINS>{7}</PrimaryWINS><SecondaryWINS/><IPVersion>IPV4</IPVersion></Profile></Create>";
        /// <summary>
        /// Always asks for page 1 of the Inbox with 10 messages per page; no caller can choose
        /// other paging values.
        /// </summary>
        private const string ContentElementPage = "<Page Folder=\"Inbox\" PageNumber=\"1\" NumberOfMessgesPerPage=\"10\" />";
        private const string ContentElementDelete = "<Delete>{0}</Delete>";
        /// <summary>
        /// Emitted once per index and joined inside the Delete element.
        /// </summary>
        private const string ContentElementSmsMessage = "<SmsMessage id=\"{0}\" />";
        private const string ContentElementSend6 = "<Send><SmsMessage id=\"0\"><Content>{0}</Content><Phone>{1}</Phone></SmsMessage></Send>";
        private const string ContentElementSend7 = "<Send><Command>{0}</Command></Send>";

        /// <summary>
        /// Used to parse a reply as an error before trying the expected answer type.
        /// </summary>
        private static readonly Type ErrorAnswerType = typeof(ErrorAnswer);

        private readonly string requestUriString;
        /// <summary>
        /// Maps each answer type to its serializer, so a serializer is built once per type and
        /// reused afterwards.
        /// </summary>
        private readonly Dictionary<Type, XmlSerializer> responseTypeSerializers;

        internal bool PostDeviceSelect(out PostDeviceSelectAnswer deviceSelect)
        {
            // Produces <QuickStart><Device><Request><Select/></Request></Device></QuickStart>; the
            // other parameterless Post methods build their bodies the same way.
            var content = string.Format(ContentDeviceRequest, ContentElementSelect);
            return this.SendHttpRequestPost(
                "PostDeviceSelect",
                content,
                out deviceSelect);
        }

        internal bool PostDeviceConnect(out PostDeviceConnectAnswer deviceConnect)
        {
            var content = string.Format(ContentDeviceRequest, ContentElementConnect);
            return this.SendHttpRequestPost(
                "PostDeviceConnect",
                content,
                out deviceConnect);
        }

        internal bool PostDeviceDisconnect(out PostDeviceDisconnectAnswer deviceDisconnect)
        {
            var content = string.Format(ContentDeviceRequest, ContentElementDisconnect);
            return this.SendHttpRequestPost(
                "PostDeviceDisconnect",
                content,
                out deviceDisconnect);
        }

        internal bool PostProfilesSelect(
            out PostProfilesSelectAnswer profilesSelect)
        {
            var content = string.Format(ContentProfilesRequest, ContentElementSelect);
            return this.SendHttpRequestPost(
                "PostProfilesSelect",
                content,
                out profilesSelect);
        }

        internal bool PostProfilesUpdate(
            PostProfilesUpdateRequest request,
            out PostProfilesUpdateAnswer profilesUpdate)
        {
            // Escaping turns characters such as & < > and quotes into entities, so an id
            // containing them cannot break the attribute or the XML.
            var contentElement = string.Format(ContentElementUpdate, SecurityElement.Escape(request.Id));
            var content = string.Format(ContentProfilesRequest, contentElement);
            return this.SendHttpRequestPost(
                "PostProfilesUpdate",
                content,
                out profilesUpdate);
        }

        internal bool PostProfilesCreate(
            PostProfilesCreateRequest request,
            out PostProfilesCreateAnswer profilesCreate)
        {
            // The argument order must match the placeholder order in ContentElementCreate;
            // swapping two arguments sends the values in the wrong elements without any error.
            var contentElement = string.Format(
                ContentElementCreate,
                SecurityElement.Escape(request.Name),
                SecurityElement.Escape(request.Apn),
                SecurityElement.Escape(request.Username),
                SecurityElement.Escape(request.Password),
                SecurityElement.Escape(request.Authentication),
                SecurityElement.Escape(request.PrimaryDns),
                SecurityElement.Escape(request.SecondaryDns),
                SecurityElement.Escape(request.PrimaryWins));
            var content = string.Format(ContentProfilesRequest, contentElement);
            return this.SendHttpRequestPost(
                "PostProfilesCreate",
                content,
                out profilesCreate);
        }

        internal bool PostSimSelect(out PostSimSelectAnswer simSelect)
        {
            var content = string.Format(ContentSimRequest, ContentElementSelect);
            return this.SendHttpRequestPost(
                "PostSimSelect",
                content,
                out simSelect);
        }

        internal bool PostCurrentNetworkSelect(
            out PostCurrentNetworkSelectAnswer currentNetworkSelect)
        {
            var content = string.Format(ContentCurrentNetworkRequest, ContentElementSelect);
            return this.SendHttpRequestPost(
                "PostCurrentNetworkSelect",
                content,
                out currentNetworkSelect);
        }

        internal bool PostSmsPage(
            out PostSmsPageAnswer smsPage)
        {
            var content = string.Format(ContentSmsRequest, ContentElementPage);
            return this.SendHttpRequestPost(
                "PostSmsPage",
                content,
                out smsPage);
        }

        internal bool PostSmsDelete(
            PostSmsDeleteRequest request,
            out PostSmsDeleteAnswer smsDelete)
        {
            // For IndexList [3, 7] this builds <Delete><SmsMessage id="3" /><SmsMessage id="7"
            // /></Delete>. An empty list sends <Delete></Delete>. Indexes are ints, so they need
            // no escaping.
            var contentElementSmsMessages = new StringBuilder();
            foreach (var index in request.IndexList)
            {
                var contentElementSmsMessage = string.Format(ContentElementSmsMessage, index.ToString());
                contentElementSmsMessages.Append(contentElementSmsMessage);
            }
            var contentElement = string.Format(ContentElementDelete, contentElementSmsMessages.ToString());
            var content = string.Format(ContentSmsRequest, contentElement);
            return this.SendHttpRequestPost(
                "PostSmsDelete",
                content,
                out smsDelete);
        }

        internal bool PostSmsSend(
            PostSmsSendRequest request,
            out PostSmsSendAnswer smsSend)
        {
            // Content goes into {0} and Phone into {1}, both escaped.
            var contentElement = string.Format(
                ContentElementSend6,
                SecurityElement.Escape(request.Content),
                SecurityElement.Escape(request.Phone));
            var content = string.Format(ContentSmsRequest, contentElement);
            return this.SendHttpRequestPost(
                "PostSmsSend",
                content,
                out smsSend);
        }

        internal bool PostUssdSend(
            PostUssdSendRequest request,
            out PostUssdSendAnswer ussdSend)
        {
            // The command text is escaped and sent inside <Send><Command>.
            var contentElement = string.Format(ContentElementSend7, SecurityElement.Escape(request.Command));
            var content = string.Format(ContentUssdRequest, contentElement);
            return this.SendHttpRequestPost(
                "PostUssdSend",
                content,
                out ussdSend);
        }

        internal bool PostUssdSelect(out PostUssdSelectAnswer ussdSelect)
        {
            var content = string.Format(ContentUssdRequest, ContentElementSelect);
            return this.SendHttpRequestPost(
                "PostUssdSelect",
                content,
                out ussdSelect);
        }

        /// <summary>
        /// Returns the flag from SendHttpRequest. The response is null when that flag is false,
        /// when the gateway reported an error code, or when the reply did not deserialize to T.
        /// </summary>
        private bool SendHttpRequestPost<T>(
            string functionName,
            string content,
            out T response)
            where T : class
        {
            var result = false;
            try
            {
                // Set first so that the out parameter is assigned on every path, including the
                // early return.
                response = null;

                object responseObject;
                result = this.SendHttpRequest(
                    functionName,
                    "POST",
                    this.requestUriString,
                    content,
                    LongTimeout,
                    typeof(T),
                    out responseObject);
                if (!result)
                {
                    return result;
                }
                // The as cast yields null when parsing failed or produced another type; this is
                // only logged, and the method still returns true.
                response = responseObject as T;
                if (response == null)
                {
                    Logger.LogError(string.Format("{0}: unknown XML content", functionName));
                }
                return result;
            }
            catch (Exception e)
            {
                Logger.LogException(e);
                response = null;
                return result;
            }
        }

        /// <summary>
        /// Returns true as soon as a non-empty reply string arrives. Parse failures and gateway
        /// error codes leave it true but give a null responseObject.
        /// </summary>
        private bool SendHttpRequest(
            string functionName,
            string method,
            string requestUriString,
            string content,
            int timeout,
            Type responseType,
            out object responseObject)
        {
            var result = false;
            try
            {
                var resultString = HttpHandler.SendHttpRequest(
                    functionName,
                    method,
                    requestUriString,
                    content,
                    timeout);
                // A null or empty reply is the only case, besides an exception from HttpHandler,
                // that returns false.
                if (string.IsNullOrEmpty(resultString))
                {
                    responseObject = null;
                    return result;
                }
                result = true;

                // Case-insensitive search for the tag anywhere in the reply; a match only leads to
                // an attempt to parse the reply as ErrorAnswer.
                var errorTagIndex = resultString.IndexOf("<ERROR>", StringComparison.OrdinalIgnoreCase);
                if (errorTagIndex >= 0)
                {
                    var errorResponse = this.GetResponseObject(resultString, ErrorAnswerType) as ErrorAnswer;
                    // Only a parsed ErrorAnswer with a code other than "0" counts as an error. A
                    // code of "0", a missing code or a failed parse falls through to normal
                    // deserialization.
                    if (errorResponse != null &&
                        errorResponse.Error != null &&
                        errorResponse.Error.ErrorCode != null &&
                        errorResponse.Error.ErrorCode != "0")
                    {
                        Logger.LogError(string.Format("{0}: <error> code = {1}", functionName, errorResponse.Error.ErrorCode));
                        responseObject = null;
                        return result;
                    }
                }

                // May be null, because GetResponseObject returns null when deserialization throws.
                responseObject = this.GetResponseObject(resultString, responseType);
                return result;
            }
            catch (Exception e)
            {
                Logger.LogException(e);
                responseObject = null;
                return result;
            }
        }

        /// <summary>
        /// Deserializes the reply into an instance of responseType. On any exception it logs the
        /// type and the raw reply and returns null.
        /// </summary>
        private object GetResponseObject(
            string responseString,
            Type responseType)
        {
            object result = null;

            try
            {
                using (var responseReader = new StringReader(responseString))
                {
                    XmlSerializer response;
                    // A missing entry, or one stored as null, triggers creation of a serializer,
                    // which is then added to the cache for later calls with the same type.
                    if (!this.responseTypeSerializers.TryGetValue(
                        responseType, 
                        out response) || response == null)
                    {
                        response = new XmlSerializer(responseType);
                        this.responseTypeSerializers.Add(responseType, response);
                    }
                    result = response.Deserialize(responseReader);
                    return result;
                }
            }
            catch (Exception exception)
            {
                Logger.LogError(string.Format(
                    "Exception in GetResponseObject({0}, {1})",
                    responseType,
                    responseString));
                Logger.LogException(exception);
                return result;
            }
        }

        /// <summary>
        /// The address is inserted into the URL as given, with no checks on it.
        /// </summary>
        internal MainGalrotroApiHandler(string gatewayIpAddress)
        {
            this.requestUriString = string.Format(Url, gatewayIpAddress);
            this.responseTypeSerializers = new Dictionary<Type, XmlSerializer>();
        }
    }
}
