/*
 * Queries a device's HTTP interface for mobile-network information and turns the replies into
 * contract objects. Each query sends a GET through CommonFunctions.SendGetCommand with
 * deviceUrlString, one of the fixed command paths and the expected reply type. It then sorts the
 * returned object into three cases: an ErrorResponse, logged with its code and message; the
 * expected type; or anything else, logged as a serializer error. GetCurrentNetwork is the
 * composite call: it fetches the status reply, fills it with the current PLMN, CS/PS state and
 * traffic statistics from three of the single queries, then converts it.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;
using CommonObjects.Level0;
using Galrotro.Jalnetia.Contracts;
using Galrotro.Jalnetia.Quickstartsdk.Internal;

namespace Galrotro.Jalnetia.Quickstartsdk.Galvorio
{
   /// <summary>
   /// Holds only the device URL, so one instance serves one device and no method keeps results
   /// between calls.
   /// </summary>
   internal class GalvorioNetworkHandler:IRndisNetworkHandler
    {
        #region variables

              /// <summary>
              /// Time-out passed to every query except the PLMN list.
              /// </summary>
              private const int shortTimeOut = 3000;
              /// <summary>
              /// Larger time-out, used only by GetPlmnList; the other four queries pass
              /// shortTimeOut.
              /// </summary>
              private const int longTomeOut = 60000;   
    
              /// <summary>
              /// Command paths sent together with deviceUrlString; each is paired with exactly one
              /// reply type in its query method.
              /// </summary>
              private const string queryNetworkStatusCommand = "monitoring/status";

              private const string queryNetworkStatisticsCommand = "monitoring/traffic-statistics";

              private const string queryCurrentPlmnCommand = "net/current-plmn";

              private const string queryPlmnListCommand = "net/plmn-list";

              private const string queryCsPsStateCommand = "net/csps_state";

              /// <summary>
              /// Base address of the device, fixed at construction and passed to every
              /// SendGetCommand call.
              /// </summary>
              private string deviceUrlString;

        #endregion

        #region contracsor

              public GalvorioNetworkHandler(string deviceUrlString)
              {
                    this.deviceUrlString = deviceUrlString;
              }   

        #endregion

        #region IRndisNetworkHandler members implementation

              /// <summary>
              /// Raised with EventArgs.Empty after a status reply or a statistics reply is parsed;
              /// it carries no data, so listeners have to query again to see values.
              /// </summary>
              public event EventHandler DataChanged;

              /// <summary>
              /// Returns null on an error reply, an unexpected reply or any exception; only a full
              /// pass through the status query, the three sub-queries and Convert yields a result.
              /// The sub-queries have no try/catch of their own, so an exception thrown in any of
              /// them is caught and logged here.
              /// </summary>
              public QsCurrentNetworkData GetCurrentNetwork()
              {
                  HuaweiiNetworkData rep = null;
      
	              try
                  {
                      object o = CommonFunctions.SendGetCommand(this.deviceUrlString, queryNetworkStatusCommand, "GET", shortTimeOut, "text",
                                                                 typeof(HuaweiiNetworkData));                                                                               
          
                      // A null from SendGetCommand matches neither type test, so it falls to the
                      // serializer-error branch, as in every query below.
                      if (o is ErrorResponse)
                      {
                           ErrorResponse er = o as ErrorResponse;
                          
                          CommonObjects.Level0.Logger.Log(TraceLevel.Error, "GalvorioConnectionHandler.GetApiConnectionData(). Http error code " +
                                                                             er.Code + ". Description " + er.Message);                           
             
                          return null;
                      }
                      else if (o is HuaweiiNetworkData)
                      {          
                           rep = o as HuaweiiNetworkData;    
                      }
                      else
                      {
                          CommonObjects.Level0.Logger.Log(TraceLevel.Error, "XML serializer error.");
              
                          return null;
                      }
          
                      // Raised before the sub-queries run; a successful statistics query below
                      // raises it again, so one successful call notifies twice.
                      if (this.DataChanged != null) 
                           DataChanged(this, EventArgs.Empty);         
      
                      // A failing sub-query returns null, which is stored as is; the status data
                      // is still converted with whatever sub-results came back.
                      rep.curPlmn = this.GetCurrentPlmn();
      
                      rep.csPsSate = this.GetCsPsState();
      
                      rep.statistics = this.GetNetworkStatistics();
      
                      // Convert runs inside the try, so an exception it throws also ends in the
                      // catch and a null return.
                      return rep.Convert();                                                            

	              }
	              catch (Exception exc)
                  {
                      CommonObjects.Level0.Logger.Log(TraceLevel.Error, exc.ToString());
	              }
      
	              return null;
              }

              /// <summary>
              /// Single GET for the registered PLMN. Unlike GetCurrentNetwork and GetPlmnList it
              /// has no try/catch, so exceptions from SendGetCommand reach the caller.
              /// </summary>
              public CurrentPlmn GetCurrentPlmn()
              {
                  CurrentPlmn rep = null;               

    	          object o = CommonFunctions.SendGetCommand(this.deviceUrlString, queryCurrentPlmnCommand, "GET", shortTimeOut,"text", 
                                                        typeof(CurrentPlmn));                                                                               

	              if (o is ErrorResponse)
                  {
                      ErrorResponse er = o as ErrorResponse;
            
                      CommonObjects.Level0.Logger.Log(TraceLevel.Error, "GalvorioNetworkHandler.GetCurrentPlmn(). Http error code " +
                                                                         er.Code + ". Description " + er.Message);
      
                      return null;
	              }
                  else if (o is CurrentPlmn)
                  {
                      rep = o as CurrentPlmn;
      
                      return rep;          
	              }
	              else
	              {
		              CommonObjects.Level0.Logger.Log(TraceLevel.Error, "XML serializer error.");
      
                      return null;          
                  }                                                                             
              }

              /// <summary>
              /// Same three-way sorting as GetCurrentPlmn, applied to the CS/PS state reply, also
              /// without exception handling.
              /// </summary>
              public CsPsState GetCsPsState()
              {                 
                  CsPsState rep = null;

			      object o = CommonFunctions.SendGetCommand(this.deviceUrlString, queryCsPsStateCommand, "GET",shortTimeOut,"text", 
                                                            typeof(CsPsState));                                                                               

			      if (o is ErrorResponse)
			      {
                      ErrorResponse er = o as ErrorResponse;

                      CommonObjects.Level0.Logger.Log(TraceLevel.Error, "GalvorioNetworkHandler.GetCsPsState(). Http error code " +
                                                                         er.Code + ". Description " + er.Message);

                      return null;          
			      }
			      else if (o is CsPsState)
			      {
                      rep = o as CsPsState;
      
                      return rep;
                  }
			      else
			      {
                      CommonObjects.Level0.Logger.Log(TraceLevel.Error, "XML serializer error.");
                      
                      return null;          
                  }                                                                                    
              }

              /// <summary>
              /// Lists available networks through QueryPlmnListResponse.Convert; exceptions from
              /// the send or from the conversion are logged and turn into a null result.
              /// </summary>
              public List<CommonObjects.Level0.NetworkDescription> GetPlmnList()
              {
                  QueryPlmnListResponse rep = null;
      
                  try
                  {
                      // The only query given the long time-out value.
                      object o = CommonFunctions.SendGetCommand(this.deviceUrlString, queryPlmnListCommand, "GET", longTomeOut, "text", 
                                                                typeof(QueryPlmnListResponse));
                                                                                                                                                   
                      if(o is ErrorResponse)
                      {
                           ErrorResponse er = o as ErrorResponse;
                
                           CommonObjects.Level0.Logger.Log(TraceLevel.Error, "GalvorioNetworkHandler.GetPlmnList(). Http error code " +
                                                                              er.Code + ". Description " + er.Message);         
          
                           return null;
          
                      }
		              else if(o is QueryPlmnListResponse)
		              {
  			   	           rep = o as QueryPlmnListResponse;
      
                           return rep.Convert();
      
		              }
		              else
		              {
		                  CommonObjects.Level0.Logger.Log(TraceLevel.Error, "XML serializer error.");
	        
		                  return null;
	              	  }                                                                                                                                                                          
           	      }
      	          catch (Exception exc)
	              {
                      CommonObjects.Level0.Logger.Log(TraceLevel.Error, exc.ToString());
	              }
              	
	              return null;		
              }

              /// <summary>
              /// Fetches traffic statistics and returns the reply type itself without converting
              /// it; GetCurrentNetwork stores it as is in the status reply. There is no try/catch
              /// here.
              /// </summary>
              public GalvorioTrafficStatistics GetNetworkStatistics()
              {
                  GalvorioTrafficStatistics rep = null;

              	  object o = CommonFunctions.SendGetCommand(this.deviceUrlString, queryNetworkStatisticsCommand,
                                                            "GET", shortTimeOut, "text",                                                                       
                                                            typeof(GalvorioTrafficStatistics));
                                                                                       
                  if(o is ErrorResponse)
                  {
                      ErrorResponse er = o as ErrorResponse;
                
                      CommonObjects.Level0.Logger.Log(TraceLevel.Error, "GalvorioNetworkHandler.GetNetworkStatistics(). Http error code " +
                                                                         er.Code + ". Description " + er.Message);

                      return null;          
                  }
                  else if(o is GalvorioTrafficStatistics)
                  {
                      rep =  o as GalvorioTrafficStatistics;
                 
                      // Notifies listeners on every successful statistics read, whether called
                      // directly or from GetCurrentNetwork.
                      if (this.DataChanged != null)
                           DataChanged(this, EventArgs.Empty);
                 
                      return rep;
                  }
                  else
                  {
                      CommonObjects.Level0.Logger.Log(TraceLevel.Error, "XML serializer error.");
            
                      return null;
                  }                                                                                                        
              }                   

        #endregion

    }
}
