namespace Quickstartsdk.Level1.Galrotro
{
    using System.Collections.Generic;
    using System.Diagnostics;
    using CommonObjects.Level0;
    using global::Galrotro.Jalnetia.Quickstartsdk.QuickStartGalrotroApi;
    using Level0;

    /// <summary>
    /// Message handling for the device (e.g. SMS)
    /// </summary>
    internal class GalrotroSmsHandler : IRndisSmsHandler
    {
		/// <summary>
		/// The lock object
		/// </summary>
		private readonly object lockObject;
		
		/// <summary>
		/// The device URL
		/// </summary>
		private readonly string deviceUrl;
		
		/// <summary>
		/// Initializes a new instance of the <see cref="GalrotroSmsHandler"/> class.
		/// </summary>
		/// <param name="url">The URL of the device</param>
		internal GalrotroSmsHandler(string url)
        {
            this.deviceUrl = url;
			this.lockObject = new object();
        }

	    /// <summary>
	    /// Fills cached values with device info - SMS success, failure and size stats
	    /// </summary>
	    public void UpdateSmsInfo()
	    {
	    }

		/// <summary>
        /// Get SMS message list
        /// </summary>
		/// <returns>A list of SMS messages</returns>
		public List<QsSmsMessage> QuerySmsList()
		{
            // Every device call in this handler runs under the same lock, so list, update, delete
            // and send requests never overlap on one handler instance.
            lock (this.lockObject)
		    {
		        VfQuickStartGetSmsListResponse smsListResponse = null;

                // The list request takes no caller input; the filled strings are empty and the
                // folder and page come from the request model's constructor.
                string parsedRequest = CommonFunctions.GetRequestString(string.Empty, string.Empty, string.Empty, string.Empty, typeof(VfQuickStartGetSmsList));

		        object serialResponse = CommonFunctions.SendPostCommand(
		            this.deviceUrl, 
                    parsedRequest, 
                    typeof(VfQuickStartGetSmsListResponse));

		        // A null result from the post is reported as a failed query, so callers must treat
		        // a null list as "no answer" rather than "no messages".
		        if (serialResponse == null)
		        {
		            Logger.Log(TraceLevel.Error, "GalrotroQsSmsHandler.QuerySmsList(). Response object is null.");
		            return null;
		        }

		        // Any other object type means the reply did not deserialize into the expected
		        // model; this is logged and also returns null.
		        if (serialResponse is VfQuickStartGetSmsListResponse)
		        {
		            smsListResponse = serialResponse as VfQuickStartGetSmsListResponse;
		            // The path sms, Response, page is followed without null checks, so a reply
		            // that lacks any of these elements throws here while the lock is held.
		            return smsListResponse.sms.Response.page.messagesList;
		        }

		        Logger.Log(TraceLevel.Error, "GalrotroQsSmsHandler.QuerySmsList(). XML serializer error.");
		        return null;
		    }
		}

        /// <summary>
        /// Set service center info
        /// </summary>
        /// <param name="sca">SMS service center address</param>
        public void SetServiceCenterAddress(string sca)
        {
            lock (this.lockObject)
            {
                // The service centre address is passed through as the first request value; nothing
                // checks it for null or empty before sending.
                string parsedRequest = CommonFunctions.GetRequestString(sca, string.Empty, string.Empty, string.Empty, typeof(VfQuickStartSMSRequestUpdate));

                object serialResponse = CommonFunctions.SendPostCommand(
                    this.deviceUrl, 
                    parsedRequest, 
                    typeof(VfQuickStartSMSResponseUpdate));

                if (serialResponse == null)
                {
                    Logger.Log(TraceLevel.Error, "GalrotroQsSmsHandler.SetServiceCenterAddress(). Response object is null.");
                    return;
                }

                // Only the reply type is checked; an Error element inside a well-formed reply is
                // not inspected, so the call still counts as done.
                if (serialResponse is VfQuickStartSMSResponseUpdate)
                {
                    return;
                }

                Logger.Log(TraceLevel.Error, "GalrotroQsSmsHandler.SetServiceCenterAddress(). XML serializer error.");
            }
        }

		/// <summary>
		///  Delete SMS messages
		/// </summary>
		/// <param name="indexArray">Indexes of the messages to be deleted</param>
		/// <returns>True if the messages are deleted with success</returns>
		public bool DeleteSms(string[] indexArray)
		{
            lock (this.lockObject)
            {
                // The index array is passed unchanged; an empty or null array is sent as given.
                string parsedRequest = CommonFunctions.GetRequestString(indexArray, string.Empty, string.Empty, string.Empty, typeof(VfQuickStartSMSRequestDelete));

                object serialResponse = CommonFunctions.SendPostCommand(
                    this.deviceUrl, 
                    parsedRequest, 
                    typeof(VfQuickStartSMSResponseDelete));

                if (serialResponse == null)
                {
                    Logger.Log(TraceLevel.Error, "GalrotroQsSmsHandler.DeleteSms(). Response object is null.");
                    return false;
                }

                // Success here means only that the reply has the delete response type; its Error
                // element is not read.
                if (serialResponse is VfQuickStartSMSResponseDelete)
                {
                    return true;
                }

                Logger.Log(TraceLevel.Error, "GalrotroQsSmsHandler.DeleteSms(). XML serializer error.");
                return false;
            }
		}

		/// <summary>
		/// Send message 
		/// </summary>
		/// <param name="content">Text message to be sent</param>
		/// <returns>True if the messages is sent with success</returns>
		public bool SendSms(string content)
		{
            lock (this.lockObject)
            {
                string parsedRequest = CommonFunctions.GetRequestString(content, string.Empty, string.Empty, string.Empty, typeof(VfQuickStartSMSRequestSend));

                object serialResponse = CommonFunctions.SendPostCommand(
                    this.deviceUrl, 
                    parsedRequest, 
                    typeof(VfQuickStartSMSResponseSend));

                if (serialResponse == null)
                {
                    Logger.Log(TraceLevel.Error, "GalrotroQsSmsHandler.SendSms(). Response object is null.");
                    return false;
                }

                // As with delete, a reply of the right type counts as sent even if it carries an
                // Error element.
                if (serialResponse is VfQuickStartSMSResponseSend)
                {
                    return true;
                }

                Logger.Log(TraceLevel.Error, "GalrotroQsSmsHandler.SendSms(). XML serializer error.");
                return false;
            }
		}

	    /// <summary>
        /// Gets the Local Unread SMS count
        /// </summary>
        public int LocalUnread
        {
            get
            {
                return 0;
            }
        }

        /// <summary>
        /// Gets the Local Max SMS count
        /// </summary>
        public int LocalMax
        {
            get
            {
                return 0;
            }
        }     

	    /// <summary>
        /// Sets the token value
        /// </summary>
        public string Token
        {
            set
            {
            }
        }
	}
}
