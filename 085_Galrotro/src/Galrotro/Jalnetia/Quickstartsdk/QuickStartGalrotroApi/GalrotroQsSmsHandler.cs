/*
 * Lists SMS messages from a device through a single QuickStart XML endpoint. A lock lets only one
 * query run at a time per instance.
 */
using System;
using System.Diagnostics;
using System.Collections.Generic;

using Galrotro.Jalnetia.Quickstartsdk;
using Galrotro.Jalnetia.Quickstartsdk.Internal;

namespace Galrotro.Jalnetia.Quickstartsdk.QuickStartGalrotroApi
{
    internal partial class GalrotroQsSmsHandler : IRndisSmsHandler
    {
        private object lockObject;
        private string deviceUrl;
        public GalrotroQsSmsHandler(string url)
        {
            deviceUrl  = url;
            lockObject = new object();
        }


        /// <summary>
        /// Does nothing, since this handler keeps no cached counts.
        /// </summary>
        public void UpdateSmsInfo()
        {
        }

        /// <summary>
        /// Posts to the base URL itself, with no command path and no token, and returns the message
        /// list nested in the reply. Null means either no reply or a reply of another type.
        /// Exceptions are not caught here, and a reply missing any nested level throws
        /// NullReferenceException.
        /// </summary>
        public List<QsSmsMessage> QuerySmsList()
        {
            lock (lockObject)
            {
                VfQuickStartGetSmsListResponse res = null;
                string key       = CommonFunctions.GetRequestString(String.Empty, String.Empty, string.Empty, string.Empty, typeof(VfQuickStartGetSmsList));
                var response     = CommonFunctions.SendPostCommand(deviceUrl, key, typeof(VfQuickStartGetSmsListResponse));
                if (response == null)
                {
                    CommonObjects.Level0.Logger.Log(TraceLevel.Error, "GalrotroQsSmsHandler.QuerySmsList(). Response object is null.");
                    return null;
                }
                if (response is VfQuickStartGetSmsListResponse)
                {
                    res = response as VfQuickStartGetSmsListResponse;
                    return res.sms.Response.page.messagesList;
                }
                else
                {
                    CommonObjects.Level0.Logger.Log(TraceLevel.Error, "GalrotroQsSmsHandler.QuerySmsList(). XML serializer error.");
                    return null;
                }
            }
        }
   }
}
