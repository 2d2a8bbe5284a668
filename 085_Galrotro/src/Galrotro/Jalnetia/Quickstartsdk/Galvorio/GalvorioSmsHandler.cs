/*
 * Talks to a device's SMS web interface for the IRndisSmsHandler contract. Every operation appends
 * a fixed command path to the base URL given at construction, builds a request body with
 * CommonFunctions.GetRequestString and the current Token, and sends it over HTTP. A reply arrives
 * as an ErrorResponse, a deserialized object or a plain string, and each method branches on that
 * type. UpdateSmsInfo caches the counts that LocalUnread and LocalMax read, so it must succeed
 * before those properties are used. Failures are logged and become null, false or no effect
 * instead of being thrown.
 */
using System;
using System.Diagnostics;
using System.Collections.Generic;
using System.Threading;

namespace Galrotro.Jalnetia.Quickstartsdk.Galvorio
{
	internal class GalvorioSmsHandler : Internal.IRndisSmsHandler
    {
        /// <summary>
        /// Passed as the timeout of the count query in UpdateSmsInfo; the POST calls in this class
        /// take no timeout argument.
        /// </summary>
        private const int shortTimeOut     = 3000;
        private const int longTomeOut      = 60000;

        /// <summary>
        /// Command paths are joined to deviceUrlString by plain concatenation, so the base URL must
        /// already end with whatever separator the device expects.
        /// </summary>
        private const string querySmsCountCommand      = "sms/sms-count";
        private const string querySmsListCommand       = "sms/sms-list";
        private const string querySmsListPduCommand    = "sms/sms-list-pdu";
        private const string smsConfigCommand          = "sms/config";
        private const string deleteSmsCommand          = "sms/delete-sms";
        private const string sendSmsCommand            = "sms/send-sms";

        private string deviceUrlString;
        /// <summary>
        /// Null until UpdateSmsInfo gets a SmsCount back; an error reply or a failed parse leaves
        /// the previous value in place.
        /// </summary>
        private Internal.SmsCount smsCount;

        /// <summary>
        /// Sent with every POST, both as a field where the request type has one and as the last
        /// argument to GetRequestString.
        /// </summary>
        public string Token { get; set; }

        public GalvorioSmsHandler(string url)
        {
            deviceUrlString = url;
        }


        /// <summary>
        /// Reads the cached count string and converts it with CommonFunctions.ConvertToInt. Before
        /// any successful UpdateSmsInfo, smsCount is null and this throws NullReferenceException.
        /// </summary>
        public int LocalUnread
        {
            get
            {
                return CommonFunctions.ConvertToInt(smsCount.LocalUnread);
            }
        }

        public int LocalMax
        {
            get
            {
                return CommonFunctions.ConvertToInt(smsCount.LocalMax);
            }
        }

        /// <summary>
        /// The only GET in this class and the only call using shortTimeOut. It returns nothing, so
        /// callers learn of a failure only through the log.
        /// </summary>
        public void UpdateSmsInfo()
        {
            try
            {
                var response = CommonFunctions.SendGetCommand(deviceUrlString, querySmsCountCommand, "GET",
                                                              shortTimeOut, "text", typeof(Internal.SmsCount));
                // The logged HTTP code and message come from the ErrorResponse, and the cached
                // counts stay as they were.
                if(response is ErrorResponse)
                {
                    var er = response as ErrorResponse;
                    CommonObjects.Level0.Logger.Log(System.Diagnostics.TraceLevel.Error, "GalvorioSmsHandler.GetSmsCount(). " +
                                                    "Http error code " + er.Code + ". Description " + er.Message);
                }
                else if(response is Internal.SmsCount)
                {
                    smsCount = response as Internal.SmsCount;
                }
                else
                {
                    CommonObjects.Level0.Logger.Log(System.Diagnostics.TraceLevel.Error, "XML serializer error.");
                }
            }
            catch (Exception exc)
            {
                CommonObjects.Level0.Logger.Log(System.Diagnostics.TraceLevel.Error, exc.ToString());
            }
        }

        /// <summary>
        /// Always asks for the first page of at most 10 messages with fixed box, sort and
        /// preference values, all sent as strings. The result is null on any failure; otherwise it
        /// is the converted list, which may be empty.
        /// </summary>
        public List<QsSmsMessage> QuerySmsList()
        {
            Internal.QuerySmsListRequest request = new Internal.QuerySmsListRequest();
            request.BoxType         = "1";
            request.PageIndex       = "1";
            request.ReadCount       = "10";
            request.SortType        = "0";
            request.Ascending       = "1";
            request.UnreadPreferred = "0";
            request.Token           = Token;

            var res = GetSmsList(request);
            return res;
        }

        /// <summary>
        /// Retries the POST while the reply is an ErrorResponse, up to 10 attempts with a
        /// one-second Thread.Sleep after each failed one. A device that keeps failing therefore
        /// blocks the caller for about ten seconds. The reply is read as a raw string, and nothing
        /// is returned to the caller in any case.
        /// </summary>
        private void GetSmsPduList(Internal.QueryPduSmsListRequest request)
        {
            string url = deviceUrlString + querySmsListPduCommand;
            string key = CommonFunctions.GetRequestString(request, null, "", "", typeof(Internal.QueryPduSmsListRequest), Token);
            try
            {
                object obj = null;
                for (int i = 0; i < 10; i++)
                {
                    // The body is built once before the loop, so every retry sends the identical
                    // request.
                    obj = CommonFunctions.SendPostCommand(url, key, typeof(string));
                    if (!(obj is ErrorResponse))
                    {
                        break;
                    }
                    Thread.Sleep(1000);
                }
                // Only the result of the last attempt reaches this check.
                if(obj is ErrorResponse)
                {
                    var er = obj as ErrorResponse;
                    CommonObjects.Level0.Logger.Log(System.Diagnostics.TraceLevel.Error, "GalvorioSmsHandler.GetSmsPduList(). " +
                                                    "Http error code " + er.Code + ". Description " + er.Message);
                    return;
                }
                else if(obj is string)
                {
                    var result = obj as string;
                    if(result.Contains("OK"))
                    {
                        return;
                    }
                    else
                    {
                        return;
                    }
                }
                else
                {
                    CommonObjects.Level0.Logger.Log(System.Diagnostics.TraceLevel.Error, "GalvorioSmsHandler.QuerySmsList()." + 
                                                            "XML serializer error.");
                    return;
                }
            }
            catch (Exception exc)
            {
                CommonObjects.Level0.Logger.Log(System.Diagnostics.TraceLevel.Error, exc.ToString());
            }
        }

        /// <summary>
        /// Deserializes the reply into QuerySmsListResponse and hands it to that type's Convert. An
        /// exception thrown there, for example by a reply without a Messages list, is caught below
        /// and turns into null.
        /// </summary>
        private List<QsSmsMessage> GetSmsList(Internal.QuerySmsListRequest request)
        {
            string url = deviceUrlString + querySmsListCommand;
            string key = CommonFunctions.GetRequestString(request, null, "", "", 
                                                  typeof(Internal.QuerySmsListRequest), Token);
            try
            {

                var response = CommonFunctions.SendPostCommand(url, key, typeof(Internal.QuerySmsListResponse));
                if(response is ErrorResponse)
                {
                    var er = response as ErrorResponse;
                    CommonObjects.Level0.Logger.Log(System.Diagnostics.TraceLevel.Error, "GalvorioSmsHandler.QuerySmsList(). " +
                                                    "Http error code " + er.Code + ". Description " + er.Message);
                    return null;
                }
                else if(response is Internal.QuerySmsListResponse)
                {
                    Internal.QuerySmsListResponse res = response as Internal.QuerySmsListResponse;
                    var data = res.Convert();
                    return data;
                }
                else
                {
                    CommonObjects.Level0.Logger.Log(System.Diagnostics.TraceLevel.Error, "GalvorioSmsHandler.QuerySmsList()." +
                                                            "XML serializer error.");
                    return null;
                }
            }
            catch(Exception exc)
            {
                CommonObjects.Level0.Logger.Log(System.Diagnostics.TraceLevel.Error, exc.ToString());
                return null;
            }
        }

        /// <summary>
        /// Sends the service center address with the three other settings fixed at "0". The outcome
        /// is logged only for an error reply and is never reported to the caller.
        /// </summary>
        public void SetServiceCenterAddress(string csa)
        {
            Internal.SmsSettingsRequest request = new Internal.SmsSettingsRequest();
            request.Csa        = csa;
            request.SaveMode   = "0";
            request.SendType   = "0";
            request.UseSReport = "0";
            request.Token      = Token;

            string url = deviceUrlString + smsConfigCommand;
            string key = CommonFunctions.GetRequestString(request, null, "", "",
                                                  typeof(Internal.SmsSettingsRequest), Token);
            try
            {
                object response = null;

                response = CommonFunctions.SendPostCommand(url, key, typeof(string));
                if (response is ErrorResponse)
                {
                    var er = response as ErrorResponse;
                    CommonObjects.Level0.Logger.Log(System.Diagnostics.TraceLevel.Error, "GalvorioSmsHandler.GetSmsPduList(). " +
                                                    "Http error code " + er.Code + ". Description " + er.Message);
                    return;
                }
                else if (response is string)
                {
                    var result = response as string;
                    if (result.Contains("OK"))
                    {
                        return;
                    }
                    else
                    {
                        return;
                    }
                }
                else
                {
                    CommonObjects.Level0.Logger.Log(System.Diagnostics.TraceLevel.Error, "GalvorioSmsHandler.GetSmsPduList()." +
                                                            "XML serializer error.");
                    return;
                }

            }
            catch (Exception exc)
            {
                CommonObjects.Level0.Logger.Log(System.Diagnostics.TraceLevel.Error, exc.ToString());
            }
        }


        /// <summary>
        /// The index strings themselves are passed to GetRequestString as the request object, with
        /// DeleteSmsRequest as the target type. Success means the raw reply contains the substring
        /// "OK" anywhere; an error reply, a parse failure or an exception all yield false.
        /// </summary>
        public bool DeleteSms(string[] indexArray)
        {
            string url = deviceUrlString + deleteSmsCommand;
            string key = CommonFunctions.GetRequestString(indexArray, null, "", "",
                                                  typeof(Internal.DeleteSmsRequest), Token);
            try
            {
                var response = CommonFunctions.SendPostCommand(url, key, typeof(string));
                if (response is ErrorResponse)
                {
                    var er = response as ErrorResponse;
                    CommonObjects.Level0.Logger.Log(System.Diagnostics.TraceLevel.Error, "GalvorioSmsHandler.DeleteSms(). " +
                                                    "Http error code " + er.Code + ". Description " + er.Message);
                    return false;
                }
                else if (response is string)
                {
                    var result = response as string;
                    if (result.Contains("OK"))
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    CommonObjects.Level0.Logger.Log(System.Diagnostics.TraceLevel.Error, "GalvorioSmsHandler.DeleteSms()." +
                                                            "XML serializer error.");
                    return false;
                }
            }
            catch (Exception exc)
            {
                CommonObjects.Level0.Logger.Log(System.Diagnostics.TraceLevel.Error, exc.ToString());
                return false;
            }
        }

        /// <summary>
        /// Follows the same pattern as DeleteSms: the message content is passed as the request
        /// object for SendSmsRequest, and true means the reply string contains "OK".
        /// </summary>
        public bool SendSms(string content)
        {
            string url = deviceUrlString + sendSmsCommand;
            string key = CommonFunctions.GetRequestString(content, null, "", "",
                                                  typeof(Internal.SendSmsRequest), Token);
            // Logged before the POST, so the log shows that the request string was built even if
            // sending then fails.
            CommonObjects.Level0.Logger.Log(TraceLevel.Info, "GalvorioSmsHandler.SendSms(). Request string is prepared.");
            try
            {
                object response = null;
                response = CommonFunctions.SendPostCommand(url, key, typeof(string));
                if (response is ErrorResponse)
                {
                    var er = response as ErrorResponse;
                    CommonObjects.Level0.Logger.Log(System.Diagnostics.TraceLevel.Error, "GalvorioSmsHandler.SendSms(). " +
                                                    "Http error code " + er.Code + ". Description " + er.Message);
                    return false;
                }
                else if (response is string)
                {
                    var result = response as string;
                    if (result.Contains("OK"))
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    CommonObjects.Level0.Logger.Log(System.Diagnostics.TraceLevel.Error, "GalvorioSmsHandler.SendSms()." +
                                                            "XML serializer error.");
                    return false;
                }
            }
            catch (Exception exc)
            {
                CommonObjects.Level0.Logger.Log(System.Diagnostics.TraceLevel.Error, exc.ToString());
                return false;
            }
        }
    }
}
