/*
 * Handles SMS for a device reached over HTTP: it caches message counts, lists messages, sets the
 * service centre address, and sends or deletes messages. Counts come from a GET whose reply is
 * stored in smsCount, and the two count properties read that cache, so UpdateSmsInfo must succeed
 * before either is read. The other operations append a command path to the device URL, build an
 * XML body using the session Token, and post it. Each reply is checked first for an ErrorResponse
 * and then for the expected type, and every failure is logged and turned into null, false or a
 * plain return.
 */
using System;
using System.Diagnostics;
using Quickstartsdk.Level0;
using System.Collections.Generic;

namespace Quickstartsdk.Level1.Galvorio
{
    internal class GalvorioSmsHandler : IRndisSmsHandler
    {
        #region const

        /// <summary>
        /// Passed only to the count query; the posts pass no timeout of their own.
        /// </summary>
        private const int ShortTimeout = 3000;
        
        // operations
        private const string QuerySmsCount = @"sms/sms-count";

        /// <summary>
        /// Command paths are appended straight to the device URL with no separator added, so that
        /// URL must end where a path can follow.
        /// </summary>
        private const string QuerySmsListCommand = @"sms/sms-list";
        private const string SendSmsCommand = @"sms/send-sms";
        private const string DeleteSmsCommand = @"sms/delete-sms";

        private const string SetSmsSettingsCommand = @"sms/config";        

        #endregion

        #region private members

        private readonly string deviceUrlString;                

        /// <summary>
        /// Null until the first successful UpdateSmsInfo; a failed update keeps the previous value.
        /// </summary>
        private QuerySmsCountResponse smsCount;
        #endregion

        #region properties
        /// <summary>
        /// Write-only from outside. It is read back when building each posted request, so it must
        /// be set before those calls for them to carry a session token.
        /// </summary>
        public string Token { private get; set; }
        #endregion

        #region constructors

        /// <summary>
        /// Constructs a new instance of the GalvorioSmsHandler based on the IP Address of the Rndis device.
        /// </summary>
        /// <param name="url">IP Address of Rndis device.</param>
        internal GalvorioSmsHandler(string url)
        {
            deviceUrlString = url;
        }

        #endregion        

        #region IRndisSmsHandler Members

        public int LocalUnread
        {
            get
            {
                // Throws NullReferenceException if no update has succeeded yet, because smsCount
                // is still null.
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
        /// Never throws: errors are logged and leave the cached counts unchanged.
        /// </summary>
        public void UpdateSmsInfo()
        {
            try
            {
                // Unlike the posts, this call passes the base URL and the command path separately,
                // together with the short timeout.
                object result = CommonFunctions.SendGetCommand(deviceUrlString, QuerySmsCount, ShortTimeout, typeof(QuerySmsCountResponse));

                // The helper can return an ErrorResponse instead of the requested type, so that
                // case is checked before the cast to the expected reply.
                ErrorResponse err = result as ErrorResponse;
                if (err != null)
                {
                    CommonObjects.Level0.Logger.Log(TraceLevel.Error, "GalvorioSmsHandler.UpdateSmsInfo: Http error code = " + err.Code + ". Description = " + err.Message);

                    return;
                }

                QuerySmsCountResponse response = result as QuerySmsCountResponse;

                if (response == null)
                {
                    CommonObjects.Level0.Logger.Log(TraceLevel.Error, "GalvorioSmsHandler.UpdateSmsInfo: XML serializer error.");

                    return;
                }

                smsCount = response;
            }
            catch (Exception exc)
            {
                CommonObjects.Level0.Logger.Log(TraceLevel.Error, exc.ToString());
            }
        }


        /// <summary>
        /// Lists messages with a fixed query: every field except Token is a constant string, so
        /// each call asks for the same selection.
        /// </summary>
        public List<QsSmsMessage> QuerySmsList()
        {
            QuerySmsListRequest qr = new QuerySmsListRequest();            
            qr.BoxType = "1";
            qr.PageIndex = "1";
            qr.ReadCount = "10";
            qr.SortType = "0";
            qr.Ascending = "1";
            qr.UnreadPreferred = "0";            
            qr.Token = Token;

            List<QsSmsMessage> res = GetSmsList(qr);

            return res;

        }
        /// <summary>
        /// Returns the converted list, or null on an error reply, a wrong reply type or an
        /// exception.
        /// </summary>
        private List<QsSmsMessage> GetSmsList(QuerySmsListRequest request)
        {
            string smsListCmd = deviceUrlString + QuerySmsListCommand;

            // Request building sits outside the try block, so an exception here reaches the caller
            // instead of being logged.
            string smsListXMLString = CommonFunctions.GetRequestString(request, null, string.Empty, string.Empty, typeof(QuerySmsListRequest), Token);

            try
            {
                object result = CommonFunctions.SendPostCommand(smsListCmd, smsListXMLString, typeof(QuerySmsListResponse));

                ErrorResponse err = result as ErrorResponse;
                if (err != null)
                {
                    CommonObjects.Level0.Logger.Log(TraceLevel.Error, "GalvorioSmsHandler.QuerySmsList: Http error code = " + err.Code + ". Description = " + err.Message);

                    return null;
                }

                QuerySmsListResponse qr = result as QuerySmsListResponse;
                if (qr == null)
                {
                    CommonObjects.Level0.Logger.Log(TraceLevel.Error, "GalvorioSmsHandler.QuerySmsList: XML serializer error.");                   
                    return null;
                }

                // The typed reply goes to the shared converter, which produces the list of
                // QsSmsMessage.
                return CommonFunctions.Convert(qr);

            }
            catch (Exception exc)
            {
                CommonObjects.Level0.Logger.Log(TraceLevel.Error, exc.ToString());                
                return null;
            }
        }

        /// <summary>
        /// Sets the service centre address with the other settings fixed as constant strings. The
        /// reply is not inspected beyond being a string, and no success value is returned.
        /// </summary>
        public void SetServiceCenterAddress(string address)
        {
            SetSmsSettingsRequest sr = new SetSmsSettingsRequest();
            sr.Csa = address; sr.SaveMode = "0"; sr.SendType = "0"; sr.UseSReport = "0"; sr.Token = Token;
            string deviceUrl = deviceUrlString + SetSmsSettingsCommand;            

            // As in GetSmsList, the body is built before the try block, so an exception here is
            // not caught in this method.
            string str = CommonFunctions.GetRequestString(sr, null, string.Empty, string.Empty, typeof(SetSmsSettingsRequest), Token);

            try
            {
                object result = CommonFunctions.SendPostCommand(deviceUrl, str, typeof(string));

                ErrorResponse err = result as ErrorResponse;
                if (err != null)
                {
                    CommonObjects.Level0.Logger.Log(TraceLevel.Error, "GalvorioSmsHandler.SetServiceCenterAddress: Http error code = " + err.Code + ". Description = " + err.Message);

                    return;
                }

                string s = result as string;
                if (s == null)
                {
                    CommonObjects.Level0.Logger.Log(TraceLevel.Error, "GalvorioSmsHandler.SetServiceCenterAddress: XML serializer error.");

                    return;
                }
            }
            catch (Exception exc)
            {
                CommonObjects.Level0.Logger.Log(TraceLevel.Error, exc.ToString());                
            }
        }

        /// <summary>
        /// Deletes an SMS message from the inbox stored on the phone
        /// </summary>
        /// <param name="indexArray">array of SMS message IDs</param>
        public bool DeleteSms(string[] indexArray)
        {
            string deleteSms = deviceUrlString + DeleteSmsCommand;
			
            // The raw ID array is passed together with the DeleteSmsRequest type, and the request
            // builder does the wrapping.
            string str = CommonFunctions.GetRequestString(indexArray, null, string.Empty, string.Empty, typeof(DeleteSmsRequest), Token);
            try
            {
                object result = CommonFunctions.SendPostCommand(deleteSms, str, typeof(string));

                ErrorResponse err = result as ErrorResponse;
                if (err != null)
                {
                    CommonObjects.Level0.Logger.Log(TraceLevel.Error, "GalvorioSmsHandler.DeleteSms: Http error code = " + err.Code + ". Description = " + err.Message);

                    return false;
                }

                string s = result as string;
                if (s == null)
                {
                    CommonObjects.Level0.Logger.Log(TraceLevel.Error, "GalvorioSmsHandler.DeleteSms: XML serializer error.");

                    return false;
                }

                // Success means the reply text contains "OK" anywhere, compared case-sensitively;
                // any reply without it gives false.
                return s.Contains("OK");
            }
            catch (Exception exc)
            {
                CommonObjects.Level0.Logger.Log(TraceLevel.Error, exc.ToString());

                return false;
            }
        }

        /// <summary>
        /// Posts the content through the SendSmsRequest type and returns true only when the reply
        /// text contains "OK".
        /// </summary>
        public bool SendSms(string content)
        {
            string sendSmsCmd = deviceUrlString + SendSmsCommand;
			
            string str = CommonFunctions.GetRequestString(content, null, string.Empty, string.Empty, typeof(Quickstartsdk.Level0.SendSmsRequest), Token);           

            // Logs only the length of the built request, or zero when the builder returned null,
            // never its content.
            CommonObjects.Level0.Logger.Log(TraceLevel.Info, string.Format("GalvorioSmsHandler.SendSms: Request string length is {0}", str == null ? 0 : str.Length));

            try
            {
                object result = CommonFunctions.SendPostCommand(sendSmsCmd, str, typeof(string));

                ErrorResponse err = result as ErrorResponse;
                if (err != null)
                {
                    CommonObjects.Level0.Logger.Log(TraceLevel.Error, "GalvorioSmsHandler.SendSms: Http error code = " + err.Code + ". Description = " + err.Message);

                    return false;
                }

                string s = result as string;
                if (s == null)
                {
                    CommonObjects.Level0.Logger.Log(TraceLevel.Error, "GalvorioSmsHandler.SendSms: XML serializer error.");

                    return false;
                }

                return s.Contains("OK");                
            }
            catch (Exception exc)
            {
                CommonObjects.Level0.Logger.Log(TraceLevel.Error, exc.ToString());

                return false;
            }
        }

        #endregion
    }
}
