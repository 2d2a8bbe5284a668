/*
 * Exchanges SIM requests with the device at one URL, pairing each request wrapper with the reply
 * type it should be deserialized into. GetSimData posts a select query and converts the reply.
 * ExecutePinOperation submits a PIN. WaitingForResultExecutingOperation then polls a news query
 * for the PIN entry outcome and posts a results reset once the outcome is known. All three run
 * under one per-instance lock, so calls on the same handler never overlap on the device.
 */
using System;
using System.Diagnostics;
using System.Threading;
using CommonObjects.Level0;
using Quickstartsdk.Level0;
using Galrotro.Jalnetia.Quickstartsdk.QuickStartGalrotroApi;

namespace Quickstartsdk.Level1.Galrotro
{
    internal class GalrotroSimHandler : IRndisSimHandler
    {
        private readonly string deviceUrl;
        /// <summary>
        /// Guards every device exchange made by this instance; separate handlers, even for the same
        /// URL, each have their own lock.
        /// </summary>
        private readonly object lockObject;

        /// <summary>
        /// Stores the device URL that every request in this class posts to.
        /// </summary>
        internal GalrotroSimHandler(string url)
        {
            deviceUrl = url;
            lockObject = new object();
        }

        /// <summary>
        /// Only EnterPIN sends a request, and it uses currentPin alone; newPin and puk are not
        /// read. Any other op leaves responseObject null, so the method returns false. A true
        /// result means a reply of the expected type arrived, not that the device accepted the PIN;
        /// the outcome is read by WaitingForResultExecutingOperation.
        /// </summary>
        public bool ExecutePinOperation(PinOperationType op, string currentPin, string newPin, string puk)
        {
            lock (lockObject)
            {

                #region Sets the request string based on operation
                string requestString = string.Empty;
                object responseObject = null;
                switch (op)
                {
                    case PinOperationType.EnterPIN:
                        requestString = CommonFunctions.GetRequestString(currentPin, string.Empty, string.Empty, string.Empty, typeof(VfQuickStartSIMRequestEnterPIN));
                        responseObject = CommonFunctions.SendPostCommand(deviceUrl, requestString, typeof(QuickStartSIMResponseEnterPIN));
                        break;
                }

                if (responseObject == null)
                {
                    return false;
                }
                else
                {

                    // A non-null reply of another type is logged as a serializer error and
                    // reported as failure.
                    if (!(responseObject is QuickStartSIMResponseEnterPIN))
                    {
                        Logger.Log(TraceLevel.Error, "XML serializer error.");
                        return false;
                    }
                }

                return true;
                #endregion
            }
        }

        /// <summary>
        /// Returns null when the post fails, when the reply has the wrong type, or when Convert
        /// sees a removed SIM; the result alone does not tell these cases apart.
        /// </summary>
        public CommonObjects.Level0.Sim GetSimData()
        {
            lock (lockObject)
            {

                VfQuickStartSIMResponseSelect SimSelectRespone = null;
                // A select carries no values, so every string argument is empty.
                string reqData = CommonFunctions.GetRequestString(string.Empty, string.Empty, string.Empty, string.Empty, typeof(VfQuickStartSimRequestSelect));
                object responseObject = CommonFunctions.SendPostCommand(deviceUrl, reqData, typeof(VfQuickStartSIMResponseSelect));
                if (responseObject == null)
                {
                    return null;
                }
                else
                {

                    if (responseObject is VfQuickStartSIMResponseSelect)
                    {
                        SimSelectRespone = responseObject as VfQuickStartSIMResponseSelect;
                    }
                    else
                    {
                        Logger.Log(TraceLevel.Error, "XML serializer error.");
                        return null;
                    }
                }

                return SimSelectRespone.Convert();
            }
        }

        /// <summary>
        /// Polls the news query up to 10 times, 200 ms apart, so it stops after about 10 × 200 =
        /// 2000 ms of sleep plus request time. Only EnterPIN is recognized; for any other op every
        /// poll falls through and the loop ends at the timeout log. The method returns nothing, so
        /// callers learn the outcome only from the log.
        /// </summary>
        public void WaitingForResultExecutingOperation(PinOperationType op)
        {
            lock (lockObject)
            {

                VfQuickStartNewsResponseSelect NewsSelectRespone = null;
                object responseObject = null;
                string reqData = CommonFunctions.GetRequestString(string.Empty, string.Empty, string.Empty, string.Empty, typeof(VfQuickStartNewsRequestSelect));

                for (int i = 0; i < 10; i++)
                {

                    responseObject = CommonFunctions.SendPostCommand(deviceUrl, reqData, typeof(VfQuickStartNewsResponseSelect));
                    // A failed post ends polling at once, with no timeout log.
                    if (responseObject == null)
                    {
                        return;
                    }
                    else
                    {
                        if (responseObject is VfQuickStartNewsResponseSelect)
                        {
                            NewsSelectRespone = responseObject as VfQuickStartNewsResponseSelect;

                            // The reply must contain News/Response/Select/SIM, because each link
                            // is dereferenced without checks. Success and Failed both end the
                            // wait. Any other PINEnterResult counts as still pending, so the loop
                            // sleeps and polls again.
                            if (op == PinOperationType.EnterPIN && NewsSelectRespone.News.Response.Select.SIM.PINEnterResult == QuickStartOperationalResults.Success)
                            {
                                Logger.Log(TraceLevel.Error, string.Format("GalrotroQsSimHandler.WaitingForResultExecutingOperation() Operation {0} has exited with result Success.", op));
                                // Posts a results reset after reading the outcome. The reset's
                                // reply is not inspected, and the method returns right after
                                // posting it.
                                reqData = CommonFunctions.GetRequestString(string.Empty, string.Empty, string.Empty, string.Empty, typeof(VfQuickStartResultsRequestReset));
                                CommonFunctions.SendPostCommand(deviceUrl, reqData, typeof(VfQuickStartResultsResponseReset));
                                return;
                            }
                            else if (op == PinOperationType.EnterPIN && NewsSelectRespone.News.Response.Select.SIM.PINEnterResult == QuickStartOperationalResults.Failed)
                            {
                                Logger.Log(TraceLevel.Error, string.Format("GalrotroQsSimHandler.WaitingForResultExecutingOperation() Operation {0} has exited with result Failed.", op));
                                reqData = CommonFunctions.GetRequestString(string.Empty, string.Empty, string.Empty, string.Empty, typeof(VfQuickStartResultsRequestReset));
                                CommonFunctions.SendPostCommand(deviceUrl, reqData, typeof(VfQuickStartResultsResponseReset));
                                return;
                            }
                        }
                        else
                        {
                            Logger.Log(TraceLevel.Error, "XML serializer error.");
                            return;
                        }
                    }
                    // Reached only after a poll that gave no final result.
                    Thread.Sleep(200);
                }
                // Reached only after all 10 polls returned neither Success nor Failed.
                Logger.Log(TraceLevel.Error, string.Format("GalrotroQsSimHandler.WaitingForResultExecutingOperation() Operation {0} has exited with time out.", op));


            }
        }

        public string Token { set { } }
    }
}
