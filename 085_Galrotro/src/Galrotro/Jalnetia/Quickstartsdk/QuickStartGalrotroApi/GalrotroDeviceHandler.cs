/*
 * Drives a device through POST requests built from request types and sent to one URL, turning each
 * reply into contract data or a success flag. Each call that talks to the device builds its body
 * with CommonFunctions.GetRequestString, sends it with SendPostCommand, and then checks only that
 * the reply is non-null and of the expected type. All of these calls hold lockObject, so requests
 * made through one handler never overlap. ExecuteDeviceOperation starts a connect, disconnect,
 * reboot or data-counter reset. WaitingForResultExecutingOperation polls the news request until a
 * connect or disconnect result shows up, then posts a results reset. USSD, network selection and
 * connection-setting calls throw NotSupportedException, and the token members return fixed values.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Galrotro.Jalnetia.Quickstartsdk.Internal;
using Galrotro.Jalnetia.Contracts;

namespace Galrotro.Jalnetia.Quickstartsdk.QuickStartGalrotroApi
{
    using System.Diagnostics;
    using System.Text;
    using System.Threading;
    /// <summary>
    /// Instances keep no reply data; the supported device description is only handed to the
    /// device-info conversion.
    /// </summary>
    internal class GalrotroDeviceHandler : IRndisDeviceHandler
    {
        #region variables
        
          private string deviceUrl = null;
          private QsDevice supportedDevice = null;
          /// <summary>
          /// Per-instance lock taken by every method that sends a request, including the whole
          /// polling wait, so a long wait blocks other calls on the same handler.
          /// </summary>
          private object lockObject;
        
        #endregion

        #region ctor

          /// <summary>
          /// The lock is created here, so each handler has its own, and two handlers for the same
          /// URL do not exclude each other.
          /// </summary>
          public GalrotroDeviceHandler(string url, QsDevice device)
          {
              this.deviceUrl = url;
              this.supportedDevice = device;
              this.lockObject = new object();
          }
        
        #endregion

        #region IRndisDeviceHandler implementation

          /// <summary>
          /// Reads always give null and writes throw, so no token can be set on this handler.
          /// </summary>
          public string Token { get { return null; } set { throw new NotSupportedException(); } }

          /// <summary>
          /// Sends the device select request and converts the reply for supportedDevice. Null and
          /// wrongly typed replies are logged and give null; there is no catch, so exceptions reach
          /// the caller.
          /// </summary>
          public QuickStartDeviceData GetRndisDeviceInfo()
          {
              lock (lockObject)
              {
                  VfQuickStartDeviceResponseSelect respObj = null;

                  // The four empty strings fill every text argument, so the body is defined by the
                  // request type alone; every request in this class is built the same way.
                  string postReq = CommonFunctions.GetRequestString(string.Empty, string.Empty, string.Empty, string.Empty, typeof(VfQuickStartDeviceRequestSelect));
                  object responseObj = CommonFunctions.SendPostCommand(this.deviceUrl, postReq, typeof(VfQuickStartDeviceResponseSelect));

                  // The null test comes before the type test, so the log tells a missing reply
                  // apart from an unreadable one.
                  if (responseObj == null)
                  {
                      CommonObjects.Level0.Logger.Log(TraceLevel.Error, "GalrotroDeviceHandler.GetRndisDeviceInfo(). Response object is null.");
                      return null;
                  }
                  else if (responseObj is VfQuickStartDeviceResponseSelect)
                  {
                      respObj = responseObj as VfQuickStartDeviceResponseSelect;
                  }
                  else
                  {
                      CommonObjects.Level0.Logger.Log(TraceLevel.Error, "GalrotroDeviceHandler.GetRndisDeviceInfo(). XML serializer error.");
                      return null;
                  }

                  // supportedDevice is the value given at construction, passed on unchanged.
                  return respObj.Convert(this.supportedDevice);
              }
          }

          /// <summary>
          /// Not available on this device type; callers have to expect NotSupportedException.
          /// </summary>
          public void QueryConnectionSetting()
          {
            throw new NotSupportedException();
          }

          /// <summary>
          /// Network and band selection is not available here and throws without contacting the
          /// device.
          /// </summary>
          public bool SetNetwork(string network, string band)
          {
                throw new NotSupportedException();
          }

          /// <summary>
          /// Returns false when the reply for a known operation is null or of the wrong type, and
          /// true otherwise. The reply's content is not inspected, so true only means the device
          /// answered with the matching reply type.
          /// </summary>
          public bool ExecuteDeviceOperation(DeviceOperation operation)
          {
              lock (this.lockObject)
              {
                  CommonObjects.Level0.Logger.Log(TraceLevel.Info, string.Format("GalrotroDeviceHandler.ExecuteDeviceOperation({0}. Start executing operation.", operation));
      
                  string postReq;
      
                  object responseObj;

                  // The branches differ only in their request and reply types; adding an operation
                  // means adding a branch with its own pair.
                  if (operation == DeviceOperation.Connect)                 
		          {
                      postReq = CommonFunctions.GetRequestString(string.Empty, string.Empty, string.Empty, string.Empty, typeof(VfQuickStartDeviceRequestConnect));
       
                      // The reply type passed here is the type SendPostCommand is asked to read,
                      // and the check below compares against the same type.
                      responseObj = CommonFunctions.SendPostCommand(this.deviceUrl, postReq, typeof(QuickStartDeviceResponseConnect));                                          
      
                      if (responseObj == null)
                      {
                           CommonObjects.Level0.Logger.Log(TraceLevel.Error, string.Format("GalrotroDeviceHandler.ExecuteDeviceOperation({0}. Response is null.", operation));           
                          
                           return false;
                      }
                      else if (!(responseObj is QuickStartDeviceResponseConnect))
                      {
                           CommonObjects.Level0.Logger.Log(TraceLevel.Error, string.Format("GalrotroDeviceHandler.ExecuteDeviceOperation({0}. XML serializer error.", operation));
                          
                           return false;
                      }
                  }
                  else if(operation == DeviceOperation.Disconnect)
                  {
                      postReq = CommonFunctions.GetRequestString(string.Empty, string.Empty, string.Empty, string.Empty, 
                                                                 typeof(VfQuickStartDeviceRequestDisconnect));
       
                      responseObj =CommonFunctions.SendPostCommand(this.deviceUrl, postReq, 
                                                                   typeof(QuickStartDeviceResponseDisconnect));                              
      
                      if (responseObj == null)
                      {
                          CommonObjects.Level0.Logger.Log(TraceLevel.Error, string.Format("GalrotroDeviceHandler.ExecuteDeviceOperation({0}. Response is null.", operation));         
                          
                          return false;
                      }
                      else if (!(responseObj is QuickStartDeviceResponseDisconnect))
                      {
                          CommonObjects.Level0.Logger.Log(TraceLevel.Error, string.Format("GalrotroDeviceHandler.ExecuteDeviceOperation({0}. XML serializer error.", operation));
                          
                          return false;
                      }         
                  }
                  else if(operation == DeviceOperation.Reboot)
                  {
                      postReq = CommonFunctions.GetRequestString(string.Empty, string.Empty, string.Empty, string.Empty, 
                                                                 typeof(VfQuickStartDeviceRequestReboot));                   
                       
                      responseObj = CommonFunctions.SendPostCommand(this.deviceUrl, postReq, 
                                                                    typeof(QuickStartDeviceResponseReboot));                                       
          
                      if (responseObj == null)
                      {
                          CommonObjects.Level0.Logger.Log(TraceLevel.Error, string.Format("GalrotroDeviceHandler.ExecuteDeviceOperation({0}. Response is null.", operation));
                          
                          return false;
                      }
                      else if (!(responseObj is QuickStartDeviceResponseReboot))
                      {
                          CommonObjects.Level0.Logger.Log(TraceLevel.Error, string.Format("GalrotroDeviceHandler.ExecuteDeviceOperation({0}. XML serializer error.", operation));
                          
                          return false;
                      }
                  }
                  else if (operation == DeviceOperation.ResetDataCounters)
                  {
                      postReq = CommonFunctions.GetRequestString(string.Empty, string.Empty, string.Empty, string.Empty, 
                                                                 typeof(VfQuickStartDeviceRequestResetDataCounters));
                                                                     
                      responseObj = CommonFunctions.SendPostCommand(this.deviceUrl, postReq, 
                                                                   typeof(QuickStartDeviceResponseResetDataCounters));                                    
          
                       if (responseObj == null)
                       {
                           CommonObjects.Level0.Logger.Log(TraceLevel.Error, string.Format("GalrotroDeviceHandler.ExecuteDeviceOperation({0}. Response is null.", operation));
                           
                           return false;
                       }
                       else if (!(responseObj is QuickStartDeviceResponseResetDataCounters))
                      {
                           CommonObjects.Level0.Logger.Log(TraceLevel.Error, string.Format("GalrotroDeviceHandler.ExecuteDeviceOperation({0}. XML serializer error.", operation));
              
                           return false;
                      }                 
                  }
          
                  // Also reached for any operation other than the four handled above, which sends
                  // nothing and still reports true.
                  return true;
              }
          }

          /// <summary>
          /// Polls the news request up to ten times with a 200 ms sleep after each try, so a wait
          /// with no result spends two seconds sleeping plus the request times. Only Connect and
          /// Disconnect are ever matched; any other operation always runs to the time-out log.
          /// </summary>
          public void WaitingForResultExecutingOperation(DeviceOperation op)
          {
              lock (this.lockObject)
	          {            	    		
  		          VfQuickStartNewsResponseSelect respObj = null;

                  object obj = null;

                  string strReq = CommonFunctions.GetRequestString(string.Empty, string.Empty, string.Empty, string.Empty, typeof(VfQuickStartNewsRequestSelect));

                  // Example: a Connect whose ConnectResult is neither Success nor Failed on all
                  // ten replies passes every check, sleeps each time, and ends at the time-out log
                  // below.
                  for (int i = 0; i < 10; ++i)
                  {
	                  obj = CommonFunctions.SendPostCommand(this.deviceUrl, strReq, typeof(VfQuickStartNewsResponseSelect));
                      
                       // A missing reply ends the wait at once, with no log entry and no results
                       // reset.
                       if(obj == null)
                           return;
                                    
					   if(obj is VfQuickStartNewsResponseSelect)
					   {
					       respObj = obj as VfQuickStartNewsResponseSelect;

		                   // Connect checks only ConnectResult and Disconnect only
		                   // DisconnectResult, so while polling, a result for the other operation
		                   // is ignored.
		                   if(op == DeviceOperation.Connect && respObj.News.Response.Select.Connection.ConnectResult == QuickStartOperationalResults.Success)
		                   {					             
						        CommonObjects.Level0.Logger.Log(TraceLevel.Info, string.Format("GalrotroDeviceHandler.WaitingForResultExecutingOperation() Operation {0} has exited with result Success.", op));             
   
                                // After a Success or Failed result, a results reset request is
                                // posted before returning; its reply is neither checked nor
                                // logged.
                                strReq = CommonFunctions.GetRequestString(string.Empty, string.Empty, string.Empty, string.Empty, 
                                                                          typeof(VfQuickStartResultsRequestReset));
						        CommonFunctions.SendPostCommand(this.deviceUrl, strReq, typeof(VfQuickStartResultsResponseReset));
				                
                                return;
                           }
		                   else if (op == DeviceOperation.Connect && respObj.News.Response.Select.Connection.ConnectResult == QuickStartOperationalResults.Failed)
		                   {
					            CommonObjects.Level0.Logger.Log(TraceLevel.Info, string.Format("GalrotroDeviceHandler.WaitingForResultExecutingOperation() Operation {0} has exited with result Failed.", op));                             
   
					            strReq = CommonFunctions.GetRequestString(string.Empty, string.Empty, string.Empty, string.Empty,
                                                                          typeof(VfQuickStartResultsRequestReset)); 
        
                                CommonFunctions.SendPostCommand(this.deviceUrl, strReq, typeof(VfQuickStartResultsResponseReset)); 

				                return;
                           }
                           else if(op == DeviceOperation.Disconnect && respObj.News.Response.Select.Connection.DisconnectResult == QuickStartOperationalResults.Success)
                           {
   					            CommonObjects.Level0.Logger.Log(TraceLevel.Info, string.Format("GalrotroDeviceHandler.WaitingForResultExecutingOperation() Operation {0} has exited with result Success.", op));             
   
					            strReq = CommonFunctions.GetRequestString(string.Empty, string.Empty, string.Empty, string.Empty, 
                                                                          typeof(VfQuickStartResultsRequestReset));
   
					            CommonFunctions.SendPostCommand(this.deviceUrl, strReq, typeof(VfQuickStartResultsResponseReset));
   
				                return;				
                           }
                           else if(op == DeviceOperation.Disconnect && respObj.News.Response.Select.Connection.DisconnectResult == QuickStartOperationalResults.Failed)
                           {
					            CommonObjects.Level0.Logger.Log(TraceLevel.Info, string.Format("GalrotroDeviceHandler.WaitingForResultExecutingOperation() Operation {0} has exited with result Failed.", op));             
					
					            strReq = CommonFunctions.GetRequestString(string.Empty, string.Empty, string.Empty, string.Empty, 
                                                                          typeof(VfQuickStartResultsRequestReset));

					            CommonFunctions.SendPostCommand(this.deviceUrl, strReq, typeof(VfQuickStartResultsResponseReset));
   
				                return;					 
                           }
                      }
                      else
                      {
                           CommonObjects.Level0.Logger.Log(TraceLevel.Error, "XML serializer error.");
                          
                           return;
                      }
   	                // Also runs after the tenth try, so the time-out log comes 200 ms after the
   	                // last poll.
   	                Thread.Sleep(200);
                  }
    
          	      // Only the loop running out reaches here; every other exit returns earlier.
          	      CommonObjects.Level0.Logger.Log(TraceLevel.Error, string.Format("GalrotroDeviceHandler.WaitingForResultExecutingOperation() Operation {0} has exited with time out.", op));             
	          }
          }

          /// <summary>
          /// The three USSD members are not available on this device type and always throw
          /// NotSupportedException.
          /// </summary>
          public bool SendUssd(string ussdCommand)
          {
              throw new NotSupportedException();
          }

          public void ReleaseUssdSession()
          {
              throw new NotSupportedException();
          }

          public string GetUssdResponse()
          {
              throw new NotSupportedException();
          }
          
          /// <summary>
          /// Returns an empty string rather than null, unlike the Token getter.
          /// </summary>
          public string GetSecurityToken()
          {
             return string.Empty;
          }

          /// <summary>
          /// Returns the profile list straight from the nested reply, so callers get the reply's
          /// own list object; null and wrongly typed replies are logged and give null.
          /// </summary>
          public List<QsProfile> QueryProfiles()
          {
              lock (this.lockObject)
	          {
                  VfQuickStartProfilesResponseSelect respObj = null;

                  string strReq = CommonFunctions.GetRequestString(string.Empty, string.Empty, string.Empty, string.Empty, 
                                                                   typeof(VfQuickStartProfilesRequestSelect));

                  object obj = CommonFunctions.SendPostCommand(this.deviceUrl, strReq, typeof(VfQuickStartProfilesResponseSelect));

                  if (obj == null)
                  {
                      CommonObjects.Level0.Logger.Log(TraceLevel.Error, "GalrotroDeviceHandler.GetRndisDeviceInfo(). Response object is null.");
                
                      return null;
                  }
                  else if (obj is VfQuickStartProfilesResponseSelect)
                  {
                      respObj = obj as VfQuickStartProfilesResponseSelect;

                      return respObj.profiles.Response.Select.profile;
                  }
                  else
                  {
	                  CommonObjects.Level0.Logger.Log(TraceLevel.Error, "GalrotroDeviceHandler.GetRndisDeviceInfo(). XML serializer error.");
          
                      return null;
                  }      
	          }
          }

          /// <summary>
          /// Reports success without sending any request; both arguments are ignored.
          /// </summary>
          public bool SelectProfile(string apn, IJalnetiaProfile jalnetiaProfile)
          {
              return true;
          }

          /// <summary>
          /// Returns null, and logs nothing, when there is no reply, when the reply has the wrong
          /// type, or when NewSms is nonzero. When NewSms is zero, it returns a list holding
          /// NewSmsArrived if the SmsMessage collection's Capacity is nonzero, and an empty list
          /// otherwise.
          /// </summary>
          public List<QsNewsEvent> QueryNewEvent()
          {
              lock (this.lockObject)
	          {
                  VfQuickStartNewsResponseSelect respObj = null;

                  object obj = null;

                  string strReq = CommonFunctions.GetRequestString(string.Empty, string.Empty, string.Empty, string.Empty, typeof(VfQuickStartNewsRequestSelect));

		          obj = CommonFunctions.SendPostCommand(this.deviceUrl, strReq, typeof(VfQuickStartNewsResponseSelect));

                  if(obj == null)
                      return null;

			      if(obj is VfQuickStartNewsResponseSelect)
			      {
			          respObj = obj as VfQuickStartNewsResponseSelect;

                      // Example: NewSms 0 with a Capacity of 4 gives one NewSmsArrived entry;
                      // NewSms 0 with a Capacity of 0 gives an empty list; NewSms 2 gives null.
                      if (respObj.News.Response.Select.Sms.NewSms == 0)
                      {
                          List<QsNewsEvent> events = new List<QsNewsEvent>();

                          if (respObj.News.Response.Select.Sms.SmsMessage.Capacity != 0)
                          {
                              events.Add(QsNewsEvent.NewSmsArrived);
                          }

                          return events;
                      }               
                  }
	          }

              // Reached after the lock is released, for the wrong-type and nonzero-NewSms cases.
              return null;
          }
  
        #endregion                                        
    }
}
