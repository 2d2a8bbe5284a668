/*
 * Reads network information from a device over HTTP GET requests, each built from the base URL and
 * a fixed API path, and turns the XML replies into the response types declared below.
 * GetCurrentNetwork asks for the monitoring status first. Only if that succeeds does it request
 * the current PLMN, the CS/PS state and the traffic statistics, then merges all four through
 * CommonFunctions.Convert. GetPlmnList makes a single request with the long timeout. Failures are
 * logged and turned into null: an error reply, a reply of the wrong type, or an exception caught
 * in a public method.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Xml.Serialization;
using CommonObjects.Level0;
using Quickstartsdk.Level0;
using ErrorResponse = Quickstartsdk.ErrorResponse;

namespace Quickstartsdk.Level1.Galvorio
{
    internal class GalvorioNetworkHandler : IRndisNetworkHandler
    {
        #region Constants

        /// <summary>
        /// Timeouts passed straight to SendGetCommand; LongTimeout is used only by GetPlmnList, and
        /// every other query uses ShortTimeout.
        /// </summary>
        private const int ShortTimeout = 3000;
        private const int LongTimeout = 60000;
        /// <summary>
        /// Relative command paths, each sent together with deviceUrlString; each one is paired with
        /// the response type it is deserialized into.
        /// </summary>
        private const string QueryNetworkStatusCommand = "monitoring/status";
        private const string QueryTrafficStatisticsCommand = "monitoring/traffic-statistics";
        private const string QueryPlmnListCommand = "net/plmn-list";
        private const string QueryRegisteredNetworkInformationCommand = "net/current-plmn";
        private const string QueryCsPsStateCommand = "net/csps_state";

        #endregion
        /// <summary>
        /// Base URL set once at construction and shared by every query in this class.
        /// </summary>
        private readonly string deviceUrlString;

        #region Construcor/Destructor

        /// <summary>
        /// Creates an object of RndisNetworkHandler which can be used to communicate Jalnetia functions to the rndis device.
        /// </summary>
        /// <param name="deviceUrlString">The URl which is reserved by the rndis worker to communicate with the Galvorio device in this netowrk adapter.
        /// An example of this URL is: "http://192.168.8.200/api/"</param>
        internal GalvorioNetworkHandler(string deviceUrlString)
        {
            this.deviceUrlString = deviceUrlString;
        }

        #endregion


        /// <summary>
        /// Returns null when the status query fails or anything throws; a failure in one of the
        /// three follow-up queries only leaves that part null before Convert is called.
        /// </summary>
        public QsCurrentNetworkData GetCurrentNetwork() {

            try
            {
                var networkStatus = CommonFunctions.SendGetCommand(deviceUrlString, QueryNetworkStatusCommand, ShortTimeout, typeof(QueryNetworkStatusResponse));

                // SendGetCommand returns an object, so the type is tested twice: first for a
                // device-side ErrorResponse, then for the requested type; anything else is logged
                // as a deserialization failure.
                var errorResponse = networkStatus as ErrorResponse;
                if (errorResponse != null)
                {
                    Logger.Log(TraceLevel.Error,
                               "GalvorioNetworkHandler.GetCurrentNetwork: Http error code = " + errorResponse.Code + ". Description = " + errorResponse.Message);
                    return null;
                }

                var status = networkStatus as QueryNetworkStatusResponse;
                if (status == null)
                {
                    Logger.Log(TraceLevel.Error,
                               "GalvorioNetworkHandler.GetCurrentNetwork: XML serializer error.");
                    return null;
                }

                // These helpers have no try block of their own, so an exception thrown in any of
                // them is caught below and makes the whole result null.
                var currentPlmn = GetCurrentPlmn();
                var csPsState = GetCsPsState();
                var stats = GetNetworkStatistics();

                return CommonFunctions.Convert(status, csPsState, stats, currentPlmn);
            }
            catch (Exception ex)
            {
                // ex.ToString() logs the exception type, message and stack trace.
                Logger.Log( TraceLevel.Error, ex.ToString() );
                return null;
            }
        }

        /// <summary>
        /// Returns the registered-network reply, or null after logging if the device sent an error
        /// or a reply of another type.
        /// </summary>
        private QueryRegisteredNetworkInformationResponse GetCurrentPlmn() {
            var networkStatus = CommonFunctions.SendGetCommand(deviceUrlString, QueryRegisteredNetworkInformationCommand, ShortTimeout, typeof(QueryRegisteredNetworkInformationResponse));
            var errorResponse = networkStatus as ErrorResponse;
            if( errorResponse != null )
            {
                Logger.Log(TraceLevel.Error,
                           "GalvorioNetworkHandler.GetCurrentPlmn: Http error code = " + errorResponse.Code + ". Description = " + errorResponse.Message);
                return null;
            }

            var nwStatus = networkStatus as QueryRegisteredNetworkInformationResponse;
            if (nwStatus == null)
            {
                Logger.Log(TraceLevel.Error,
                           "GalvorioNetworkHandler.GetCurrentPlmn: XML serializer error.");
                return null;
            }
            return nwStatus;
        }

        /// <summary>
        /// Same pattern as GetCurrentPlmn, for the circuit- and packet-switched state reply.
        /// </summary>
        private QueryCsPsStateResponse GetCsPsState() {
            var networkStatus = CommonFunctions.SendGetCommand(deviceUrlString, QueryCsPsStateCommand, ShortTimeout, typeof(QueryCsPsStateResponse));
            var errorResponse = networkStatus as ErrorResponse;
            if( errorResponse != null )
            {
                Logger.Log(TraceLevel.Error,
                           "GalvorioNetworkHandler.GetCsPsState: Http error code = " + errorResponse.Code + ". Description = " + errorResponse.Message);
                return null;
            }

            var nwStatus = networkStatus as QueryCsPsStateResponse;
            if (nwStatus == null)
            {
                Logger.Log(TraceLevel.Error,
                           "GalvorioNetworkHandler.GetCsPsState: XML serializer error.");
                return null;
            }
            return nwStatus;
        }

        /// <summary>
        /// Returns the converted list of available networks, or null on any failure; this is the
        /// only query that uses LongTimeout.
        /// </summary>
        public List<NetworkDescription> GetPlmnList()
        {
            try
            {
                var plmnStatus = CommonFunctions.SendGetCommand(deviceUrlString, QueryPlmnListCommand, LongTimeout, typeof (QueryPlmnListResponse));

                var errorResponse = plmnStatus as ErrorResponse;
                if (errorResponse != null)
                {
                    Logger.Log(TraceLevel.Error,
                               "GalvorioNetworkHandler.GetPlmnList: Http error code = " + errorResponse.Code + ". Description = " + errorResponse.Message);
                    return null;
                }

                var status = plmnStatus as QueryPlmnListResponse;
                if (status == null)
                {
                    Logger.Log(TraceLevel.Error,
                               "GalvorioNetworkHandler.GetPlmnList: XML serializer error.");
                    return null;
                }

                return CommonFunctions.Convert(status);
            }
            catch (Exception ex)
            {
                Logger.Log( TraceLevel.Error, ex.ToString() );
                return null;
            }
        }



        /// <summary>
        /// Same pattern as the other private helpers, for the traffic counters; exceptions
        /// propagate to the caller.
        /// </summary>
        private QueryTrafficStatisticsResponse GetNetworkStatistics() {
            var statisticsStatus = CommonFunctions.SendGetCommand(deviceUrlString, QueryTrafficStatisticsCommand, ShortTimeout, typeof(QueryTrafficStatisticsResponse));

            var errorResponse = statisticsStatus as ErrorResponse;
            if (errorResponse != null)
            {
                Logger.Log(TraceLevel.Error,
                           "GalvorioNetworkHandler.GetNetworkStatistics: Http error code = " + errorResponse.Code + ". Description = " + errorResponse.Message);
                return null;
            }

            var stats = statisticsStatus as QueryTrafficStatisticsResponse;
            if (stats == null)
            {
                Logger.Log(TraceLevel.Error,
                           "GalvorioNetworkHandler.GetNetworkStatistics: XML serializer error.");
                return null;
            }

            return stats;
        }
    }

    /// <summary>
    /// XML reply root named "response"; each XmlElement without a name binds to a child element
    /// with the property's own name, and every value is kept as a raw string.
    /// </summary>
    [XmlRoot(ElementName="response" )]
    public class QueryTrafficStatisticsResponse
    {
        [XmlElement]
        public string CurrentConnectTime { get; set; }
        [XmlElement]
        public string CurrentUpload { get; set; }
        [XmlElement]
        public string CurrentDownload { get; set; }
        [XmlElement]
        public string CurrentUploadRate { get; set; }
        [XmlElement]
        public string CurrentDownloadRate { get; set; }
        [XmlElement]
        public string TotalDownload { get; set; }
        [XmlElement]
        public string TotalUpload { get; set; }
        [XmlElement]
        public string TotalConnectTime { get; set; }
    }

    [XmlRoot(ElementName = "response")]
    public class QuerySimCardStateResponse
    {
        /// <summary>
        /// The SimState element is bound to the State property; the other elements keep their
        /// property names.
        /// </summary>
        [XmlElement(ElementName = "SimState")]
        public string State { get; set; }
        [XmlElement]
        public string PinOptState { get; set; }
        [XmlElement]
        public string SimPinTimes { get; set; }
        [XmlElement]
        public string SimPukTimes { get; set; }
    }
}
