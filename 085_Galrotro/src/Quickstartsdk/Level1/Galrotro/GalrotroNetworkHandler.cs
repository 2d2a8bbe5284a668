/*
 * Answers network queries by posting XML requests to the device URL and mapping the typed replies
 * into SDK objects. Each public method builds a request string from one request root type, posts
 * it expecting the matching reply type, checks the result's type, then converts the nested data.
 * Calls on one instance are serialized by a private lock, and every failure returns null instead
 * of throwing.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Diagnostics;
using Quickstartsdk.Level0;
using Galrotro.Jalnetia.Contracts;
using Galrotro.Jalnetia.Quickstartsdk.QuickStartGalrotroApi;
using CommonObjects.Level0;

namespace Quickstartsdk.Level1.Galrotro
{
    /// <summary>
    /// This class implements the network-related RNDIS commands.
    /// </summary>
    internal class GalrotroNetworkHandler : IRndisNetworkHandler
    {
        /// <summary>
        /// URL that every request is posted to, fixed at construction.
        /// </summary>
        readonly string deviceUrl;
        /// <summary>
        /// Private lock, so the two queries never overlap on one instance, and no outside code can
        /// lock on it.
        /// </summary>
        readonly object lockObject;

        internal GalrotroNetworkHandler(string url)
        {
            deviceUrl = url;

            lockObject = new object();
        }

        #region IRndisNetworkHandler Members
        /// <summary>
        /// Returns null when nothing came back, when the reply has the wrong type, or on any
        /// exception. This includes a reply lacking CurrentNetwork, Response, Select or Network,
        /// and a non-numeric signal strength.
        /// </summary>
        public QsCurrentNetworkData GetCurrentNetwork()
        {
            lock (lockObject)
            {
                try
                {
                    VfQuickStartCurrentNetworkResponseSelect Response = null;
                    
                    // Only the request type differs between the two methods; the four leading
                    // arguments are empty strings in both.
                    string requestString = CommonFunctions.GetRequestString(string.Empty, string.Empty, string.Empty, string.Empty, typeof(VfQuickStartCurrentNetworkRequestSelect));                    

                    object serializationResult = CommonFunctions.SendPostCommand(deviceUrl, requestString, typeof(VfQuickStartCurrentNetworkResponseSelect));

                    // A null result is returned as null without logging, unlike the type mismatch
                    // below.
                    if (serializationResult == null)
                    {
                        return null;
                    }

                    if (serializationResult is VfQuickStartCurrentNetworkResponseSelect)
                    {
                        Response = serializationResult as VfQuickStartCurrentNetworkResponseSelect;
                    }
                    else
                    {
                        Logger.Log(TraceLevel.Error, "GalrotroQsNetworkHandler.GetCurrentNetwork() XML serializer error.");

                        return null;
                    }

                    // Walks CurrentNetwork, Response and Select without null checks. A reply
                    // holding only Error throws here, and the catch turns that into a null return.
                    return Response.CurrentNetwork.Response.Select.Convert();

                }
                catch (Exception exc)
                {
                    Logger.LogError(exc.Message);
                    return null;
                }
            }
        }


        /// <summary>
        /// Builds one NetworkDescription per Network element, in the reply's order. Returns null on
        /// no reply, a wrong reply type or any exception.
        /// </summary>
        public List<NetworkDescription> GetPlmnList()
        {
            lock (lockObject)
            {
                try
                {
                    VfQuickStartNetworksResponseSelect Response = null;                    

                    string requestString = CommonFunctions.GetRequestString(string.Empty, string.Empty, string.Empty, string.Empty, typeof(VfQuickStartNetworksRequestSelect));                    

                    object serializationResult = CommonFunctions.SendPostCommand(deviceUrl, requestString, typeof(VfQuickStartNetworksResponseSelect));

                    if (serializationResult == null)
                    {
                        return null;
                    }

                    if (serializationResult is VfQuickStartNetworksResponseSelect)
                    {
                        Response = serializationResult as VfQuickStartNetworksResponseSelect;                        

                        List<NetworkDescription> result = new List<NetworkDescription>();
                        
                        // A reply without Networks, Response or Select throws here and yields null
                        // from the catch, not an empty list.
                        foreach (Network network in Response.networks.Response.Select.availableNetworks)
                        {   
                            NetworkDescription nd = new NetworkDescription();
                            // Uses the short operator name here, while GetCurrentNetwork uses the
                            // full name.
                            nd.Name = network.OperatorShortName;
                            nd.CarrierId = network.PLMN;                            

                            QuickStartNetworkType nt = network.NetworkType;
                            // Only G3 maps to G3; every other network type is reported as G2.
                            if (nt == QuickStartNetworkType.G3)
                                nd.RadioAccessTechnology = JalnetiaRadioAccessTechnology.G3;
                            else
                                nd.RadioAccessTechnology = JalnetiaRadioAccessTechnology.G2;

                            // Allowed and the registration states count as Available; Connecting,
                            // Connected, Disconnecting and Disconnected count as Conected;
                            // Forbidden stays Forbidden; anything else becomes Unknown. For
                            // example, a Registering network shows as Available.
                            switch (network.State)
                            {
                                case QuickStartNetworkState.Allowed:
                                case QuickStartNetworkState.Registered:
                                case QuickStartNetworkState.Registering:
                                    nd.Status = JalnetiaNetworkStatus.Available;
                                    break;

                                case QuickStartNetworkState.Connecting:
                                case QuickStartNetworkState.Connected:
                                case QuickStartNetworkState.Disconnecting:
                                case QuickStartNetworkState.Disconnected:
                                    nd.Status = JalnetiaNetworkStatus.Conected;
                                    break;

                                case QuickStartNetworkState.Forbidden:
                                    nd.Status = JalnetiaNetworkStatus.Forbidden;                                    
                                    break;

                                default:
                                    nd.Status = JalnetiaNetworkStatus.Unknown;                                    
                                    break;
                            }

                            result.Add(nd);
                        }

                        return result;
                    }
                    else
                    {
                        Logger.Log(TraceLevel.Error, "GalrotroQsNetworkHandler.GetPlmnList() XML serializer error.");

                        return null;
                    }
                }
                catch (Exception exc)
                {
                    Logger.LogError(exc.Message);
                    return null;
                }
            }
        }

        #endregion
    }
}
