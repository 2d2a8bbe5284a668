/*
 * Runs a query for the mobile networks the device can see and publishes the result.
 * StartQueryAvailableNetworks saves the current connection state, moves it to a waiting state and
 * calls CallMwanQuery, which subscribes OperatorInfoReady to MWan and asks MWan for the operators.
 * When operator data arrives, OperatorInfoReady unsubscribes, retries on a null array and
 * otherwise hands the array to HandleOperatorInfo. HandleOperatorInfo builds, filters, sorts and
 * de-duplicates a Network list, stores it in RM.WanEventData and raises OnQueryAvailableNetworks
 * asynchronously. StopQueryAvailableNetworks clears the viewing flag and picks a new connection
 * state from DM's callback flags.
 */
namespace Galrotro.DeviceAccess.Legacy
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using Galrotro.Data;
    using Galrotro.DataAccessor;
    using Galrotro.DeviceAccess.Contracts;
    using Galrotro.DeviceAccess.LegacyWrapper;
    using Galrotro.LogEngine;

    /// <summary>
    /// One shared instance, obtained through GetQueryAvailableNetworks; the constructor is private.
    /// </summary>
    internal class QueryAvailableNetworksManager
    {
        /// <summary>
        /// A null operator array is re-queried up to this many times after the first query before
        /// the manager gives up with an empty list.
        /// </summary>
        private const int MaxRetries = 3;
        /// <summary>
        /// Set by StartQueryAvailableNetworks; a HardRefresh query is stopped as soon as operator
        /// data arrives.
        /// </summary>
        private L1NetworkQueryType NetworkQueryType;
        /// <summary>
        /// Reset to 0 by a first query and incremented by each retry; the give-up test in
        /// CallMwanQuery runs after the increment.
        /// </summary>
        private int retryNumber;
        private bool viewingAvailableMobile;
        /// <summary>
        /// True while a query is in progress; OperatorInfoReady ignores operator data when it is
        /// false.
        /// </summary>
        internal bool ViewingAvailableMobile
        {
            get
            {
                return viewingAvailableMobile;
            }
            set
            {
                LG.Log(System.Diagnostics.TraceLevel.Info, "ViewingAvailableMobile set to:" + value.ToString());
                this.viewingAvailableMobile = value;
                // Setting true records the connection state as it was before the query, because
                // StartQueryAvailableNetworks sets this flag before it switches RM.WanConState to
                // WAN_CON_WAIT.
                if (value)
                {
                    this.previousState = RM.WanConState;
                }

            }
        }

        internal State PreviousState
        {
            get
            {
                return previousState;
            }
        }

        private static QueryAvailableNetworksManager queryAvailableNetworks = null;

        private bool initialised;
        /// <summary>
        /// Holds WAN_CON_FORCE_INT until ViewingAvailableMobile is first set to true.
        /// </summary>
        private State previousState = State.WAN_CON_FORCE_INT;

        /// <summary>
        /// Serialises the read-modify-write on the event-state flags in AddWanEventType.
        /// </summary>
        private object lockEventType = new object();

        private static ObraTo CS
        {
            get
            {
                return ObraTo.CS;
            }
        }

        private static MWan MWan
        {
            get { return ObraTo.MWan; }
        }

        private static Logger LG { get { return ObraTo.logger; } }
        private static ResourceManager RM { get { return ObraTo.RM; } }
        private static DeviceManager DM { get { return ObraTo.DM; } }

        private QueryAvailableNetworksManager()
        {
            this.initialised = false;
        }

        /// <summary>
        /// Sets the flag once and returns true on every call, including repeated ones.
        /// </summary>
        internal bool Initialize()
        {
            if (!this.initialised)
            {
                this.initialised = true;
            }
            return true;
        }

        /// <summary>
        /// Creates the instance lazily on first call; the lock stops two threads from each creating
        /// one.
        /// </summary>
        internal static QueryAvailableNetworksManager GetQueryAvailableNetworks()
        {
            lock (typeof(QueryAvailableNetworksManager))
            {
                if (queryAvailableNetworks == null)
                {
                    queryAvailableNetworks = new QueryAvailableNetworksManager();
                }
                return queryAvailableNetworks;
            }
        }

        internal void AddWanEventType(EventType ev)
        {
            lock (this.lockEventType)
            {
                LG.Log(TraceLevel.Verbose, "### AddEventType ev=" + ev);
                // The flag is OR-ed in, so bits set earlier remain; the lock keeps concurrent adds
                // from losing each other's bits.
                RM.WanEventData.EventState |= ev;
            }
        }

        internal void StartQueryAvailableNetworks(L1NetworkQueryType type)
        {
            using (Tracer t = new Tracer("type=" + type))
            {
                try
                {
                    // The query type must be stored before CallMwanQuery, because
                    // OperatorInfoReady reads it when the reply arrives.
                    this.NetworkQueryType = type;
                    this.ViewingAvailableMobile = true;

                    RM.CurrentNetwork = 0;

                    RM.WanConState = State.WAN_CON_WAIT;

                    // CallMwanQuery rethrows its exceptions; the catch below logs them and
                    // swallows them.
                    CallMwanQuery(false);
                }
                catch (Exception e)
                {
                    LG.Log(TraceLevel.Error, e, "StartQueryAvailableNetworks");
                }
            }
        }

        /// <summary>
        /// Issues one operator query. Pass false for a new query, which resets the retry count, and
        /// true for a retry. On the retry after the third, the handlers are detached, the query is
        /// stopped and an empty list is published instead.
        /// </summary>
        internal void CallMwanQuery(bool retrying)
        {
            LG.Log(TraceLevel.Verbose, "QueryAvailableNetworks: retrying={0}; retryQAO={1};type={2}", retrying.ToString(), this.retryNumber.ToString(), this.NetworkQueryType);
            // Resets the preferred service to DEFAULT before every query, including retries.
            DM.CurDev.PreferredConnection = DM.DevSettings.OpServSel.SetPreferredService(PreferredWanConnection.DEFAULT);
            // We need to call a service to set RAT preference because
            // when calling userctlapi.exe from front end it does not set down the value in registry
            DM.DevSettings.OpServSel.UseGuiRATPreference();


            // Handlers are attached before the query is issued so that a reply is not missed.
            // CardNotDetected and DeviceDeselected also detach them, so a lost device leaves no
            // stale subscription.
            OperatorInfoReadyAdd();
            try
            {
                if (retrying)
                {
                    this.retryNumber++;
                    // Trace: a first call sets the count to 0, and retries raise it to 1, 2 and 3,
                    // each of which queries again; the fourth retry reaches 4, which exceeds
                    // MaxRetries.
                    if (retryNumber > MaxRetries)
                    {
                        OperatorInfoReadyRemove();
                        StopQueryAvailableNetworks();
                        // Clears the stored network list, so readers of WanEventData see no stale
                        // result after the query gives up.
                        RM.WanEventData.Networks = null;
                        RM.AddWanEventType(EventType.OnWanMNManualNetworkSelectionDone);
                        //Return empty collection to UI
                        List<Network> networks = new List<Network>();
                        SendOnQueryAvailableNetworksEvent(networks);
                        return;
                    }
                }
                else
                {
                    this.retryNumber = 0;
                }
                ((MWanImplementation)MWan).QueryAvailableOperators();
            }
            catch (Exception e)
            {
                LG.Log(TraceLevel.Error, e, "QueryAvailableNetworks");
                throw;
            }
        }

        /// <summary>
        /// Must be paired with OperatorInfoReadyRemove. Each call adds one more subscription to
        /// each of the three events, and each remove takes one away.
        /// </summary>
        internal void OperatorInfoReadyAdd()
        {
            MWan.OperatorInfoReady += this.OperatorInfoReady;
            MWan.CardNotDetected += OperatorInfoReadyRemove;
            DM.DeviceDeselected += OperatorInfoReadyRemove;
        }

        /// <summary>
        /// Signature adapter, so the parameterless detach can be attached to the CardNotDetected
        /// and DeviceDeselected events.
        /// </summary>
        internal void OperatorInfoReadyRemove(object sender, EventArgs e)
        {
            OperatorInfoReadyRemove();
        }

        internal void OperatorInfoReadyRemove()
        {
            MWan.OperatorInfoReady -= this.OperatorInfoReady;
            MWan.CardNotDetected -= OperatorInfoReadyRemove;
            DM.DeviceDeselected -= OperatorInfoReadyRemove;
        }

        /// <summary>
        /// Handles one operator reply from MWan. The reply is dropped when DM reports its tick
        /// count as outdated, when no query is in progress, or when it is turned into a retry
        /// because the array is null.
        /// </summary>
        internal void OperatorInfoReady(object sender, OperatorInfoArrayEventArgs e)
        {
            MOperatorInfo[] opInfoArray = e.OpInfo;
            using (Tracer t = new Tracer())
            {
                try
                {
                    // Returns before unsubscribing, so the handler stays attached and still
                    // receives a later, current reply.
                    if (DM.IsOutdated(e.TickCount))
                    {
                        return;
                    }
                    LG.Log(TraceLevel.Info, "======== OperatorInfoReady: ");
                    // Detaches at once so that each subscription handles at most one reply; a
                    // retry through CallMwanQuery attaches again.
                    OperatorInfoReadyRemove();

                    if (ViewingAvailableMobile)
                    {
                        //Retry and return if we have not got operator information;
                        if (opInfoArray == null)
                        {
                            LG.Log(TraceLevel.Info, "opInfoArray was null,try again to get operator info");
                            CallMwanQuery(true);
                            return;
                        }

                        // Query Operators has now returned data stop query available networks
                        if (NetworkQueryType == L1NetworkQueryType.HardRefresh)
                        {
                            // Only HardRefresh queries are stopped here. Other query types leave
                            // the flag set, so the connection state remains WAN_CON_WAIT.
                            StopQueryAvailableNetworks();
                        }

                        HandleOperatorInfo(opInfoArray);
                    }
                    else
                    {
                        LG.Log(TraceLevel.Verbose, "OperatorInfoReady:Not viewing available mobiles, so we will ignore the OperatorInfo");
                    }
                }
                catch (Exception exc)
                {
                    LG.Log(TraceLevel.Error, exc, "OperatorInfoReady");
                }
            }
        }

        /// <summary>
        /// Turns the raw operator array into the published list in four stages: build one Network
        /// per non-zero operator ID, drop networks that do not match the stored RAT preference,
        /// sort, then remove adjacent duplicates. Any exception is logged and nothing is published.
        /// </summary>
        internal void HandleOperatorInfo(MOperatorInfo[] opInfoArray)
        {
            using (Tracer t = new Tracer())
            {
                try
                {
                    //Create a listing of carriers pulled back from the
                    //device
                    List<Network> networks = new List<Network>();
                    int i = 0;
                    t.WriteTraceLine("Number of networks found = " + opInfoArray.Length);
                    for (i = 0; i < opInfoArray.Length; i++)
                    {
                        // Entries with operator ID 0 are skipped and produce no Network.
                        if (opInfoArray[i].OperatorId != 0)
                        {
                            Network network = new Network();

                            int opcoId;
                            string opcoCardType;
                            OpcoSettings.NormalizeOpcoId(opInfoArray[i].OperatorId, out opcoId, out opcoCardType);

                            string opcoName = string.Empty;
                            // The partner-name lookup runs only for a positive normalised ID;
                            // otherwise opcoName stays empty and the device's LongName is used.
                            if (opcoId > 0)
                            {
                                // get a list of all known operator names and match with the opCoId
                                opcoName = Galrotro.Data.Opcos.List.GetPartnerName(opcoId);
                            }

                            // is this a known partner operator ?
                            if (opcoName != string.Empty)
                            {
                                network.Name = opcoName;
                            }
                            else
                            {
                                // not a known partner operator - save the LongName
                                network.Name = opInfoArray[i].LongName;
                            }

                            // Fallback when both names are empty. A positive normalised ID takes
                            // the card type from normalisation; any other ID gets the literal
                            // UNKNOWN.
                            if (string.IsNullOrEmpty(network.Name))
                            {
                                if (opcoId > 0)
                                {
                                    network.Name = opcoCardType;
                                }
                                else
                                {
                                    network.Name = "UNKNOWN";
                                }
                                LG.Log(TraceLevel.Info, "Empty network name;name=" + network.Name);
                            }

                            network.OperatorID = opInfoArray[i].OperatorId;

                            LG.Log(TraceLevel.Verbose, "HandleOperatorInfo:" + "Name=" + opInfoArray[i].LongName + ";Status=" + opInfoArray[i].Status + ";OpID=" + network.OperatorID + ";AccessTech=" + opInfoArray[i].AccessTech);

                            int opcoIDNotNormalized;
                            string cardType;
                            // Normalised a second time only to read the returned state. An
                            // AnyNetwork result marks the network INVALID whatever status the
                            // device reported.
                            OpcoIdState opcoIDState = OpcoSettings.NormalizeOpcoId(network.OperatorID, out opcoIDNotNormalized, out cardType);
                            if (opcoIDState == OpcoIdState.AnyNetwork)
                            {
                                network.Status = NetworkStatus.INVALID;
                            }
                            else
                            {
                                switch (opInfoArray[i].Status)
                                {
                                    // Status values that are not listed fall through to the same
                                    // result as UKNOWN, namely SEARCH_FOR_FIRST.
                                    default:
                                    case OpInfoStat.UKNOWN:
                                        network.Status = NetworkStatus.SEARCH_FOR_FIRST;
                                        break;
                                    case OpInfoStat.CURRENT:
                                        network.Status = NetworkStatus.SEARCH_SERVING;
                                        break;
                                    case OpInfoStat.ALLOWED:
                                        network.Status = NetworkStatus.SEARCH_ALLOWED;
                                        break;
                                    case OpInfoStat.FORBIDDEN:
                                        network.Status = NetworkStatus.SEARCH_FORBIDDEN;
                                        break;
                                }
                            }

                            // Use WAN access technology instead of network status for bearer
                            switch (opInfoArray[i].AccessTech)
                            {
                                // Access technologies that are not listed produce an Unknown
                                // bearer. Such networks survive only the AUTO (or any non-UMTS,
                                // non-GPRS) preference filter.
                                default:
                                    t.WriteErrorLine("case Default: " + opInfoArray[i].AccessTech);
                                    network.Bearer = ConnectionType.Unknown;
                                    break;

                                case OpInfoAct.GSM:
                                case OpInfoAct.GSM_COMPACT:
                                case OpInfoAct.GSM_EGPRS:
                                    network.Bearer = ConnectionType.GPRS;
                                    break;

                                case OpInfoAct.UTRAN:
                                case OpInfoAct.UTRAN_WITH_HSDPA:
                                case OpInfoAct.UTRAN_WITH_HSUPA:
                                case OpInfoAct.UTRAN_WITH_HSDPA_and_HSUPA:
                                    network.Bearer = ConnectionType.Mobile;
                                    break;
                            }

                            networks.Add(network);
                        }
                    }
                    t.WriteTraceLine("Number of networks copied into Network objects=" + networks.Count);

                    // Services preference radio buttons on service selection screen
                    // determines what networks to show in Available mobiles (2G,3G or both)
                    PreferredWanConnection servSelPref = ProfilesData.ReadPreferredWanConnection();
                    t.WriteTraceLine("RAT service selection preference is " + servSelPref);

                    t.WriteTraceLine("Before filtering out unwanted networks, we have " + networks.Count + " networks");

                    // Walks from the end so that removing an entry does not shift the indices
                    // still to be visited.
                    int j = networks.Count - 1;
                    // Preferences other than UMTS and GPRS keep every network.
                    switch (servSelPref)
                    {
                        case PreferredWanConnection.UMTS:
                            for (; j >= 0; j--)
                            {
                                if (networks[j].Bearer != ConnectionType.Mobile)
                                {
                                    networks.Remove(networks[j]);
                                }
                            }
                            break;

                        case PreferredWanConnection.GPRS:
                            for (; j >= 0; j--)
                            {
                                if (networks[j].Bearer != ConnectionType.GPRS)
                                {
                                    networks.Remove(networks[j]);
                                }
                            }
                            break;
                    }

                    t.WriteTraceLine("After filtering out unwanted networks, we have " + networks.Count + " networks");

                    NetworksComparer comparer = new NetworksComparer(servSelPref);
                    // Sorting first places entries with equal status and name, and compatible
                    // bearers, next to each other for the duplicate pass below.
                    networks.Sort(comparer);

                    // Starts at Count-1 and stops at 1, comparing each entry with its predecessor.
                    // For example, a sorted list of A, A, B with all four fields equal in the two
                    // A entries ends as A, B.
                    for (i = networks.Count; --i > 0;)
                    {
                        if ((networks[i].Bearer == networks[i - 1].Bearer)
                            && (networks[i].Name == networks[i - 1].Name)
                            && (networks[i].OperatorID == networks[i - 1].OperatorID)
                            && (networks[i].Status == networks[i - 1].Status)
                            )
                        {
                            networks.RemoveAt(i);
                        }
                    }
                    // The read-only wrapper is a view over the same list that is passed to the
                    // event.
                    RM.WanEventData.Networks = new System.Collections.ObjectModel.ReadOnlyCollection<Network>(networks);
                    AddWanEventType(EventType.OnWanMNManualNetworkSelectionDone);
                    SendOnQueryAvailableNetworksEvent(networks);
                }
                catch (Exception ex)
                {
                    LG.Log(TraceLevel.Error, ex);
                }
            }
        }

        /// <summary>
        /// Orders networks by ascending status value, then names containing a fixed substring
        /// before other names, then by name, then by bearer according to the preference passed in.
        /// </summary>
        private class NetworksComparer : IComparer<Network>
        {
            private PreferredWanConnection servSelPref;

            internal NetworksComparer(PreferredWanConnection servSelPref)
            {
                this.servSelPref = servSelPref;
            }

            #region IComparer<Network> Members

            public int Compare(Network x, Network y)
            {
                // The reference check lets a network compare equal to itself without reaching the
                // comparisons below.
                if (object.ReferenceEquals(x, y)) return 0;

                if (x.Status != y.Status)
                {
                    if (x.Status > y.Status) return 1;
                    return -1;
                }
                else if (x.Name.Contains("Exampletel"))
                {
                    if (!(y.Name.Contains("Exampletel")))
                        return -1;
                }
                else if (y.Name.Contains("Exampletel"))
                {
                    return 1;
                }

                int res = x.Name.CompareTo(y.Name);
                if (res != 0) return res;

                // Under AUTO, GPRS sorts before Mobile: with the same name, x GPRS and y Mobile
                // gives -1. Under other preferences Mobile sorts first, then GPRS, and Unknown
                // sorts last.
                if (x.Bearer != y.Bearer)
                {
                    if ((x.Bearer == ConnectionType.GPRS || y.Bearer == ConnectionType.GPRS))
                    {
                        if (servSelPref == PreferredWanConnection.AUTO)
                        {
                            if (x.Bearer == ConnectionType.GPRS) return -1;
                            if (y.Bearer == ConnectionType.GPRS) return 1;
                        }
                    }

                    if (x.Bearer == ConnectionType.Mobile) return -1;
                    if (y.Bearer == ConnectionType.Mobile) return 1;

                    if (x.Bearer == ConnectionType.GPRS) return -1;
                    if (y.Bearer == ConnectionType.GPRS) return 1;
                }

                // Networks that differ only in operator ID compare equal here.
                return 0;
            }

            #endregion
        }

        /// <summary>
        /// Maps the three search statuses to their counterparts; every other status, including
        /// SEARCH_FOR_FIRST and INVALID, becomes Unknown.
        /// </summary>
        private L1NetworkStatus Conv2L1NetworkStatus(NetworkStatus status)
        {
            L1NetworkStatus result = L1NetworkStatus.Unknown;
            switch (status)
            {
                case NetworkStatus.SEARCH_ALLOWED:
                    result = L1NetworkStatus.Allowed;
                    break;
                case NetworkStatus.SEARCH_FORBIDDEN:
                    result = L1NetworkStatus.Forbidden;
                    break;
                case NetworkStatus.SEARCH_SERVING:
                    result = L1NetworkStatus.Serving;
                    break;
            }
            return result;
        }
        
        /// <summary>
        /// Starts with a no-op handler, so GetInvocationList always has at least one entry to
        /// invoke.
        /// </summary>
        internal static event Action<OnQueryAvailableNetworksEventArgs> OnQueryAvailableNetworks = delegate { };

        /// <summary>
        /// Raises OnQueryAvailableNetworks. Every handler receives the same event-args object,
        /// built around the given list.
        /// </summary>
        internal void SendOnQueryAvailableNetworksEvent(List<Network> networks)
        {
            using (Tracer t = new Tracer())
            {
                try
                {
                    OnQueryAvailableNetworksEventArgs ev = new OnQueryAvailableNetworksEventArgs(networks);
                    foreach (Action<OnQueryAvailableNetworksEventArgs> handler in OnQueryAvailableNetworks.GetInvocationList())
                    {
                        // Each handler is started asynchronously, so this method returns without
                        // waiting. Exceptions thrown inside a handler do not reach the catch
                        // below.
                        handler.BeginInvoke(ev, null, null);
                    }
                }
                catch (Exception ex)
                {
                    LG.Log(TraceLevel.Error, ex);
                }
            }
        }

        internal void StopQueryAvailableNetworks()
        {
            using (Tracer t = new Tracer())
            {
                try
                {
                    // The guard makes repeated stops harmless. The HardRefresh path and the retry
                    // give-up path can both call this method.
                    if (!ViewingAvailableMobile)
                    {
                        LG.Log(TraceLevel.Info, "Already stopped.");
                        return;
                    }

                    this.ViewingAvailableMobile = false;

                    // NetworkAvailable takes precedence over CardDetected. If neither flag is set,
                    // WanConState keeps its current value.
                    if ((DM.Callbacks & CallbackState.NetworkAvailable) != 0)
                    {
                        RM.WanConState = State.NETWORK;
                    }
                    else if ((DM.Callbacks & CallbackState.CardDetected) != 0)
                    {
                        RM.WanConState = State.ACTIVATED;
                    }
                }
                catch (Exception e)
                {
                    LG.Log(TraceLevel.Error, e, "StopQueryAvailableNetworks");
                }
            }
        }
    }
}
