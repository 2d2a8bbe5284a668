using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net;
using Galrotro.Base.Contracts;
using Galrotro.LogEngine;

namespace Galrotro.Core.Internals.ServiceManager
{
    /// <summary>
    /// this class manages all manipulations to the windows host routing table and calls the
    /// Galrotro Service to change the routing table correspondingly
    /// </summary>
    internal class RoutingTableManager
    {
        /// <summary>
        /// holds a named logger instance
        /// </summary>
        private static readonly Logger logger = LoggerProvider.GetKnownLogger(KnownLoggerType.SessionManager, "RTM");

        // We are using a resource locker to synchronize access to the routing table data
        private static readonly object objectLocker = new object();

        /// <summary>
        /// Supplies serviceCommunicator, which receives the command batch, and ipHelperApi, from
        /// which the routing table is read.
        /// </summary>
        private readonly SessionManager parent;

        /// <summary>
        /// Cached routing table, refilled by LoadDefaultRow and RowExist. The default-route
        /// lookups, the metric scan and DelRoute search this list, and DelRoute removes matched
        /// rows from it, so it can lag behind the live table.
        /// </summary>
        private readonly List<IWin32MibIpforwardrow> forwardTable;

        /// <summary>
        /// Host routes queued by AddRoute(string) and not yet turned into commands;
        /// AddRoutes4ServiceCall expands them when CallService runs, and CallChangeRoutingTable
        /// empties the list.
        /// </summary>
        private readonly List<RoutingTableCommand> list4ServiceCall;

        /// <summary>
        /// Host routes that were expanded into Add commands; RollBackRoutes queues their deletion,
        /// and only Reset clears this list.
        /// </summary>
        private readonly List<IWin32MibIpforwardrow> list4RollBack;

        /// <summary>
        /// WLAN default-route metric seen before the first change; 0 means not captured yet, and
        /// once set it is kept until Reset so later changes do not overwrite the value RollBack
        /// restores.
        /// </summary>
        private uint originalMetric4WLan;

        /// <summary>
        /// Highest and lowest metric among default routes in forwardTable, as last computed by
        /// LoadWorstBestDefMetric; 0 means none found.
        /// </summary>
        private uint metricWorst;
        private uint metricBest;

        /// <summary>
        /// The batch that CallChangeRoutingTable sends, filled by Add2Text4ServiceCall with no
        /// duplicate check.
        /// </summary>
        private readonly List<IL0RoutingTableCommand> routingCommandsForServiceCall;

        /// <summary>
        /// gets or sets the windows Nic ids of the wanDevice
        /// </summary>
        internal uint WlanAdapterIndex { get; set; }

        /// <summary>
        /// When set, CallService first queues a change that raises the WLAN default-route metric
        /// above all others, unless another default route is already better than it.
        /// </summary>
        internal bool FlagSetWlanToWorst { get; set; }

        /// <summary>
        /// initializes a new instance of the <see cref="RoutingTableManager"/> class
        /// </summary>
        /// <param name="parent">the session manager holding references to the parents and external api classes
        /// </param>
        /// <exception cref="ArgumentNullException">thrown if <paramref name="parent"/> is <see langword="null"/>.
        /// </exception>
        internal RoutingTableManager(SessionManager parent)
        {
            // Throws before any field is set if parent is null; the counters start at 0, which the
            // other methods read as not known.
            this.parent = parent ?? throw new ArgumentNullException("parent");
            this.forwardTable = new List<IWin32MibIpforwardrow>();
            this.list4ServiceCall = new List<RoutingTableCommand>();
            this.list4RollBack = new List<IWin32MibIpforwardrow>();
            this.FlagSetWlanToWorst = false;
            this.WlanAdapterIndex = 0;
            this.originalMetric4WLan = 0;
            this.metricWorst = 0;
            this.metricBest = 0;
            this.routingCommandsForServiceCall = new List<IL0RoutingTableCommand>();
        }

        /// <summary>
        /// clears all class specific lists an variables
        /// </summary>
        private void Reset()
        {
            // Unlike the constructor, this leaves metricWorst and metricBest as they are;
            // LoadWorstBestDefMetric resets them before each scan.
            this.forwardTable.Clear();
            this.list4ServiceCall.Clear();
            this.list4RollBack.Clear();
            this.routingCommandsForServiceCall.Clear();
            this.originalMetric4WLan = 0;
            this.WlanAdapterIndex = 0;
            this.FlagSetWlanToWorst = false;
        }

        /// <summary>
        /// adds a row to the route (add or delete) array which is sent to the service
        /// </summary>
        /// <param name="callType">add or delete</param>
        /// <param name="row">a forwardrow with the network route to add or delete</param>
        private void Add4ServiceCall(L0RoutingTableCommandType callType, IWin32MibIpforwardrow row)
        {
            logger.Log(TraceLevel.Verbose, "Add4ServiceCall: enter => callType={0}", callType);
            var rtCmd = new RoutingTableCommand(callType, row);
            // A command already in the list, by List.Contains and so by RoutingTableCommand's
            // equality, is not queued again.
            if (!this.list4ServiceCall.Contains(rtCmd))
            {
                this.list4ServiceCall.Add(rtCmd);
                logger.Log(TraceLevel.Verbose, "Add4ServiceCall: exit => route added");
                return;
            }
            logger.Log(TraceLevel.Verbose, "Add4ServiceCall: exit => route NOT added!");
        }

        /// <summary>
        /// causes the service to change the routing table
        /// </summary>
        /// <returns> returns true if the service is called
        /// </returns>
        internal bool CallService()
        {
            const string METHOD_NAME = "CallService(): return => ";
            lock (objectLocker)
            {
                // The WLAN default row is the template for the host routes and the base for the
                // metric change; without it nothing is queued or sent. Loading it also refreshes
                // forwardTable.
                if (!LoadDefaultRow(this.WlanAdapterIndex, out MibIpforwardrow defaultRow))
                {
                    logger.Log(TraceLevel.Verbose, METHOD_NAME + "!isDefaultRowLoaded");
                    return false;
                }
                this.SetText4ServiceCall(defaultRow);
                // Nothing to send, for example when the flag is off and no URL was queued, or the
                // WLAN is already not the best route; the service is then not called.
                if (this.routingCommandsForServiceCall.Count < 1)
                {
                    logger.Log(TraceLevel.Verbose, METHOD_NAME + "routingCommandsForServiceCall.Count < 1");
                    return false;
                }
                return this.CallChangeRoutingTable();
            }
        }

        /// <summary>
        /// sets the text representation of the route (add or delete) array which is sent to the service
        /// </summary>
        /// <param name="defaultRow">the default route to the WAN from which a route shall not be deleted</param>
        private void SetText4ServiceCall(MibIpforwardrow defaultRow)
        {
            // The metric change is queued before the host routes, so it leads the batch.
            if (this.FlagSetWlanToWorst)
            {
                this.AddWiFi2WorstText(defaultRow);
            }
            if (this.list4ServiceCall.Count > 0)
            {
                this.AddRoutes4ServiceCall(defaultRow);
            }
        }

        private void AddRoutes4ServiceCall(MibIpforwardrow defaultRow)
        {
            IEnumerator<RoutingTableCommand> rowsEnum = this.list4ServiceCall.GetEnumerator();
            rowsEnum.Reset();
            while (rowsEnum.MoveNext())
            {
                var row = rowsEnum.Current;
                var newRow =
                    new MibIpforwardrow(row.IpNetworkRoute)
                    {
                        ForwardMask = IPAddress.Broadcast, ForwardNextHop = defaultRow.ForwardNextHop,
                        ForwardMetric1 = defaultRow.ForwardMetric1, ForwardIfIndex = defaultRow.ForwardIfIndex
                    };
                // Any cached route to the same destination on the same interface is queued for
                // deletion first, so the Delete comes before the Add in the batch.
                this.DelRoute(newRow);
                Add2Text4ServiceCall(row.Type, newRow);
                // Remembered so RollBack can delete this host route later.
                this.list4RollBack.Add(newRow);
            }
        }

        /// <summary>
        /// Appends to the outgoing batch; unlike Add4ServiceCall, it does not check for duplicates.
        /// </summary>
        private void Add2Text4ServiceCall(L0RoutingTableCommandType callType, IWin32MibIpforwardrow row)
        {
            var command = new RoutingTableCommand(callType, row);
            this.routingCommandsForServiceCall.Add(command);

            logger.Log(TraceLevel.Verbose,
                "Add2Text4ServiceCall(): return => command count = " + this.routingCommandsForServiceCall.Count);
        }

        /// <summary>
        /// calls the service to change the windows host routing table
        /// </summary>
        internal bool CallChangeRoutingTable()
        {
            const string METHOD_NAME = "CallChangeRoutingTable(): return => ";
            try
            {
                this.parent.serviceCommunicator.ChangeRoutingTable(this.routingCommandsForServiceCall);
                logger.Log(TraceLevel.Info, METHOD_NAME + "true: called");
                return true;
            }
            catch (Exception e)
            {
                logger.Log(TraceLevel.Error, METHOD_NAME + e);
                return false;
            }
            finally
            {
                // Both lists are emptied whether the call succeeded or threw, so a failed batch is
                // dropped and must be queued again; list4RollBack is kept.
                this.list4ServiceCall.Clear();
                this.routingCommandsForServiceCall.Clear();
            }
        }

        /// <summary>
        /// Queues a change that restores the WLAN metric captured earlier. Returns false only when
        /// the WLAN default row cannot be loaded. Returns true with nothing queued when no metric
        /// was captured or the current metric already matches.
        /// </summary>
        private bool RollBackWiFi2Worst()
        {
            lock (objectLocker)
            {
                if (!this.LoadDefaultRow(this.WlanAdapterIndex, out MibIpforwardrow wlanRow))
                {
                    return false;
                }
                if (this.originalMetric4WLan == 0 || wlanRow.ForwardMetric1 == this.originalMetric4WLan)
                {
                    return true;
                }
                wlanRow.ForwardMetric1 = this.originalMetric4WLan;
                this.Add2Text4ServiceCall(L0RoutingTableCommandType.Change, wlanRow);
                return true;
            }
        }

        /// <summary>
        /// DelRoute finds only routes present in the cached forwardTable, which RollBackWiFi2Worst
        /// has just reloaded.
        /// </summary>
        private void RollBackRoutes()
        {
            for (var i = 0; i < this.list4RollBack.Count; i++)
            {
                this.DelRoute(this.list4RollBack[i]);
            }
        }

        internal void RollBack()
        {
            lock (objectLocker)
            {
                // Runs first because its LoadDefaultRow call reloads forwardTable when
                // WlanAdapterIndex is nonzero, so the host routes added earlier are in the cache
                // when RollBackRoutes looks for them.
                this.RollBackWiFi2Worst();
                this.RollBackRoutes();
                var isOk = this.CallChangeRoutingTable();
                // Either outcome resets all state, so after a rollback WlanAdapterIndex is 0 and
                // must be set again before the next CallService.
                if (isOk)
                {
                    this.Reset();
                }
                else
                {
                    this.Reset();
                }
            }
        }

        /// <summary>
        /// Resolves the URL to its first address and checks the live table for a route to exactly
        /// that destination on interface nIFIx; the mask is not compared. Returns false for an
        /// empty URL or a failed lookup.
        /// </summary>
        internal bool IsRoutedTo(uint nIFIx, string strUrl)
        {
            var isOk = this.GenForwardRow4HostEntry(strUrl, out var forwardRow);
            if (!isOk)
            {
                return false;
            }

            forwardRow.ForwardIfIndex = nIFIx;
            return this.IsRouted(forwardRow);
        }

        /// <summary>
        /// True when the default route of nIFIx has the lowest default-route metric, for example 25
        /// on this interface against 35 elsewhere; a tie at the lowest value also counts.
        /// </summary>
        internal bool IsDefInterface(uint nIFIx)
        {
            lock (objectLocker)
            {
                if (!this.LoadDefaultRow(nIFIx, out MibIpforwardrow defForwardRow))
                {
                    return false;

                }
                var isOk = this.LoadWorstBestDefMetric();
                if (!isOk)
                {
                    return false;
                }
                return defForwardRow.ForwardMetric1 == this.metricBest;
            }
        }

        /// <summary>
        /// Reloads forwardTable and looks for the default route of interfaceIndex, retrying up to
        /// 10 times. An index of 0 means no adapter is known and fails at once.
        /// </summary>
        private bool LoadDefaultRow(uint interfaceIndex, out MibIpforwardrow forwardRow)
        {
	    const string METHOD_NAME = "LoadDefaultRow(): return => ";
            lock (objectLocker)
            {
                forwardRow = new MibIpforwardrow();
                if (interfaceIndex == 0)
                {
                    logger.Log(TraceLevel.Info, METHOD_NAME + "false: interfaceIndex == 0");
                    return false;
                }
                var isOk = false;
                // After each reload, the iterator searches the table and then counts the attempt.
                // The loop stops as soon as the row is found or after the tenth reload; with a
                // 1-second pause before every reload but the first, a missing row costs about 9
                // seconds.
                for (var i = 0L; (i < 10) && !isOk; isOk = this.LoadDefaultRowFromTable(interfaceIndex, out forwardRow), i++)
                {
                    if (i > 0)
                    {
                        System.Threading.Thread.Sleep(1000);
                    }
                    // A failed read ends the method at once with false, without further retries.
                    var returnCode = this.parent.ipHelperApi.CliGetIpForwardTable(true, this.forwardTable);
                    if (!returnCode)
                    {
                        logger.Log(TraceLevel.Info, METHOD_NAME + "false: returnCode != 0");
                        return false;
                    }
                }
                // forwardRow holds the result of the last search, an empty row when none matched.
                logger.Log(TraceLevel.Info, METHOD_NAME + isOk);
                return isOk;
            }
        }

        private bool LoadDefaultRowFromTable(uint interfaceIndex, out MibIpforwardrow forwardRow)
        {
            const string METHOD_NAME = "LoadDefaultRowFromTable(): return => ";
            forwardRow = new MibIpforwardrow();
            foreach (var route in this.forwardTable)
            {
                var rowIsOk = route.ForwardDest.Equals(IPAddress.Any) && (route.ForwardIfIndex == interfaceIndex);
                if (!rowIsOk)
                {
                    continue;
                }
                forwardRow = new MibIpforwardrow(route);
                logger.Log(TraceLevel.Info, METHOD_NAME + "true: row found => " + forwardRow);
                return true;
            }
            logger.Log(TraceLevel.Warning, METHOD_NAME + "row not found! (Index = {0})", interfaceIndex.ToString());
            return false;
        }

        /// <summary>
        /// Reads a fresh table into a local list, leaving forwardTable untouched, and matches on
        /// destination and interface only.
        /// </summary>
        private bool IsRouted(IWin32MibIpforwardrow forwardRow)
        {
            var forwardTableActual = new List<IWin32MibIpforwardrow>();
            var isOk = this.parent.ipHelperApi.CliGetIpForwardTable(true, forwardTableActual);
	        if (!isOk)
	        {
		        return false;
	        }
	        foreach (var row in forwardTableActual)
	        {
		        var rowIsOk = forwardRow.ForwardDest.Equals(row.ForwardDest) && (row.ForwardIfIndex == forwardRow.ForwardIfIndex);
		        if (rowIsOk)
		        {
			        return true;
		        }
	        }
	        return false;
        }

        internal bool IsRouted(uint infIx, IPAddress infIP4Address)
        {
            var forwardTableActual = new List<IWin32MibIpforwardrow>();
            var isOk = this.parent.ipHelperApi.CliGetIpForwardTable(true, forwardTableActual);
            if (!isOk)
            {
                return false;
            }

            // Besides giving the gateway, this call reloads forwardTable, while the search below
            // uses forwardTableActual.
            if (!this.LoadDefaultRow(infIx, out MibIpforwardrow defRow))
            {
                return false;
            }
            
            var ba = defRow.ForwardNextHop.GetAddressBytes();
            ba[3] = 0;
            var notFilterIP = new IPAddress(ba);
            
            ba = infIP4Address.GetAddressBytes();
            ba[3] = 0;
            var notFilterIP2 = new IPAddress(ba);
            foreach (var route in forwardTableActual)
            {
                ba = route.ForwardDest.GetAddressBytes();
                ba[3] = 0;
                var forwardDestIP = new IPAddress(ba);

                var rowIsOk =
                    !route.ForwardDest.Equals(IPAddress.Any)
                    && !route.ForwardDest.Equals(IPAddress.Broadcast)
                    && !route.ForwardDest.Equals(IPAddress.Parse("224.0.0.0"))
                    && !forwardDestIP.Equals(notFilterIP2)
                    && !forwardDestIP.Equals(notFilterIP)
                    && !route.ForwardMask.Equals(IPAddress.Any)
                    && route.ForwardIfIndex == infIx;
                if (rowIsOk)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Reloads forwardTable and returns the cached row whose destination, mask and interface
        /// all match exactly, or null when none matches or the table cannot be read.
        /// </summary>
        internal IWin32MibIpforwardrow RowExist(uint infIx, IPAddress adrDest, IPAddress adrMask)
        {
            logger.Log(TraceLevel.Verbose, "RowExist: enter => infIx={0}; adrDest{1}; adrMask{2}", infIx.ToString(), adrDest, adrMask);
            var isOk = this.parent.ipHelperApi.CliGetIpForwardTable(true, this.forwardTable);
            if (!isOk)
            {
                logger.Log(TraceLevel.Verbose, "RowExist: exit => error: RoutingTable not loaded!");
                return null;
            }
            foreach (var route in this.forwardTable)
            {
                var rowIsOk = (route.ForwardDest.Equals(adrDest) && route.ForwardMask.Equals(adrMask) &&
                               (route.ForwardIfIndex == infIx));
                if (!rowIsOk)
                {
                    continue;
                }

                logger.Log(TraceLevel.Verbose, "RowExist: exit => yes exists");
                return route;
            }

            logger.Log(TraceLevel.Verbose, "RowExist: exit => not exists");
            return null;
        }

        /// <summary>
        /// Records the WLAN's original metric once; then, if the WLAN default route holds the best
        /// metric, queues a change to the worst metric plus 10. Example: WLAN 25 and Ethernet 35
        /// give best 25 and worst 35, so the WLAN is set to 45; with WLAN at 35 nothing is queued.
        /// SetText4ServiceCall does not read the result.
        /// </summary>
        private bool AddWiFi2WorstText(IWin32MibIpforwardrow defaultRow)
        {
            var isOk = this.LoadWorstBestDefMetric();
            if (!isOk)
            {
                return false;
            }

            if (this.originalMetric4WLan == 0)
            {
                this.originalMetric4WLan = (uint)defaultRow.ForwardMetric1;
            }

            if (defaultRow.ForwardMetric1 > this.metricBest)
            {
                return true;
            }
            var wlanRow = new MibIpforwardrow(defaultRow) { ForwardMetric1 = (this.metricWorst + 10) };
            this.Add2Text4ServiceCall(L0RoutingTableCommandType.Change, wlanRow);
            return true;
        }

        /// <summary>
        /// Loads the WLAN default row, which reloads forwardTable, computes best and worst metrics
        /// from that table, and captures the WLAN's original metric if it is not yet set, so
        /// RollBack can restore it.
        /// </summary>
        private bool PreLoad4WLanMetric(out MibIpforwardrow rowWlan)
        {
            const string METHOD_NAME = "PreLoad4WLanMetric(): return => ";
            var isOk = this.LoadDefaultRow(this.WlanAdapterIndex, out rowWlan);
            if (!isOk)
            {
                logger.Log(TraceLevel.Warning, METHOD_NAME + "not OK!: no DefaultRowLoaded");
                return false;
            }
            isOk = this.LoadWorstBestDefMetric();
            if (!isOk)
            {
                logger.Log(TraceLevel.Warning, METHOD_NAME + "not OK!: no WorstBestDefaultMetricLoaded");
                return false;
            }
            if (this.originalMetric4WLan == 0)
            {
                this.originalMetric4WLan = (uint)rowWlan.ForwardMetric1;
            }
            logger.Log(TraceLevel.Info, METHOD_NAME + "OK");
            return true;
        }

        /// <summary>
        /// Finds the first default route on another interface whose metric equals bestMetric; later
        /// rows with the same metric are not considered.
        /// </summary>
        private bool LoadBestNonWLAN(uint wlanInfIndex, uint bestMetric, out MibIpforwardrow rowBestNonWlan)
        {
            const string METHOD_NAME = "LoadBestNonWLAN(): return => ";
            rowBestNonWlan = new MibIpforwardrow();
            foreach (var route in this.forwardTable)
            {
                var rowIsOk = route.ForwardDest.Equals(IPAddress.Any) &&
                              (route.ForwardIfIndex != wlanInfIndex)
                              && (route.ForwardMetric1 == bestMetric);
                if (!rowIsOk)
                {
                    continue;
                }
                rowBestNonWlan = new MibIpforwardrow(route);
                logger.Log(TraceLevel.Info, METHOD_NAME + "true: row found => " + rowBestNonWlan);
                return true;
            }
            logger.Log(TraceLevel.Info, METHOD_NAME + "row not found");
            return false;
        }

        /// <summary>
        /// Makes the WLAN the preferred default route by raising a competing route instead of
        /// lowering the WLAN: the first non-WLAN default route with the best metric gets the WLAN
        /// metric plus 1. Example: Ethernet 25 and WLAN 35 queue Ethernet at 36. The change is only
        /// queued; a later CallService or CallChangeRoutingTable sends it.
        /// </summary>
        internal bool SetWLanMetricToBest(uint deltaMetric)
        {
            const string METHOD_NAME = "SetWLanMetricToBest(): return => ";

            var isOk = this.PreLoad4WLanMetric(out MibIpforwardrow rowWlan);
            if (!isOk)
            {
                logger.Log(TraceLevel.Warning, METHOD_NAME + "not OK!: !PreLoad4WLanMetric()");
                return false;
            }
            if (this.LoadBestNonWLAN(this.WlanAdapterIndex, this.metricBest, out MibIpforwardrow rowBestNonWlan))
            {
                rowBestNonWlan.ForwardMetric1 = rowWlan.ForwardMetric1 + 1L;
                // From here on, rowWlan holds the non-WLAN row, and that is the row the queued
                // change carries.
                rowWlan = new MibIpforwardrow(rowBestNonWlan);
            }
            else
            {
                // Also reached when no other default route holds the best metric; nothing is
                // queued.
                logger.Log(TraceLevel.Info, METHOD_NAME + "OK!: WLAN is allready the best. " + rowWlan);
                return true;
            }
            this.Add2Text4ServiceCall(L0RoutingTableCommandType.Change, rowWlan);
            logger.Log(TraceLevel.Info, METHOD_NAME + "OK!: " + rowWlan);
            return true;
        }

        /// <summary>
        /// Queues a metric change for the default route of nicIndex; an unchanged metric queues
        /// nothing and still returns true.
        /// </summary>
        internal bool ChangeMetric(uint nicIndex, int newMetric)
        {
            const string METHOD_NAME = "ChangeMetric(): return => ";
            MibIpforwardrow forwardRow = null;
            var isOk = this.LoadDefaultRow(nicIndex, out forwardRow);
            if (!isOk)
            {
                logger.Log(TraceLevel.Warning, METHOD_NAME + "false: LoadDefaultRow failed!");
                return false;
            }
            if (forwardRow.ForwardMetric1 == newMetric)
            {
                logger.Log(TraceLevel.Warning, METHOD_NAME + "true: newMetric = oldMetric");
                return true;
            }
            forwardRow.ForwardMetric1 = newMetric;
            this.Add2Text4ServiceCall(L0RoutingTableCommandType.Change, forwardRow);
            return true;
        }

        /// <summary>
        /// sets a host route to the remote host of an url (bypasses current default route)
        /// </summary>
        /// <param name="strUrl">the url of the host to reroute</param>
        internal bool AddRoute(string strUrl)
        {
            lock (objectLocker)
            {
                var isOk = this.GenForwardRow4HostEntry(strUrl, out MibIpforwardrow forwardRow);
                if (!isOk)
                {
                    return false;
                }
                // The host route is bound to the WLAN adapter; at CallService the row is rebuilt
                // from the WLAN default route anyway.
                forwardRow.ForwardIfIndex = this.WlanAdapterIndex;
                // Only placed in list4ServiceCall. Nothing reaches the batch until CallService
                // expands it, and the route is tracked for rollback from then on.
                this.Add4ServiceCall(L0RoutingTableCommandType.Add, forwardRow);
                return true;
            }
        }

        /// <summary>
        /// sets or adds a route specified by <paramref name="row"/> to the routing table
        /// </summary>
        internal bool AddRoute(IWin32MibIpforwardrow row)
        {
            // Goes straight into the batch, skipping the duplicate check, the WLAN rewrite and
            // rollback tracking.
            this.Add2Text4ServiceCall(L0RoutingTableCommandType.Add, row);
            return true;
        }

        /// <summary>
        /// Fills only ForwardDest; the caller sets the interface, and the other fields keep the
        /// values of a new MibIpforwardrow.
        /// </summary>
        private bool GenForwardRow4HostEntry(string strUrl, out MibIpforwardrow row)
        {
            row = new MibIpforwardrow();
            if (string.IsNullOrEmpty(strUrl))
            {
                // forget it. There is no need to add a new route for entry url == null  
                return false;
            }

            Uri uri;
            IPHostEntry hostEntry;
            var isOk = Common.HttpHandler.LoadUriHost(strUrl, out uri, out hostEntry);
            if (!isOk)
            {
                return false;
            }

            row.ForwardDest = this.SetUpDestinationAddress(hostEntry);
            return true;
        }

        private IPAddress SetUpDestinationAddress(IPHostEntry hostEntry)
        {
            // Only the first resolved address gets a route; an empty AddressList throws
            // IndexOutOfRangeException.
            return hostEntry.AddressList[0];
        }

        /// <summary>
        /// deletes the first matching route from the loaded routing table
        /// </summary>
        /// <param name="row">the route to be deleted</param>
        internal void DelRoute(IWin32MibIpforwardrow row)
        {
            logger.Log(TraceLevel.Verbose, "DelRoute: enter");
            for (var i = 0; i < this.forwardTable.Count; i++)
            {
                var routeIndex = this.forwardTable[i];

                // Matches on interface and destination only, and stops at the first hit.
                var rowIsOk = row.ForwardIfIndex == routeIndex.ForwardIfIndex &&
                              routeIndex.ForwardDest.Equals(row.ForwardDest);
                if (!rowIsOk)
                {
                    continue;
                }
                // The cached row itself is queued, so the Delete carries its mask and next hop.
                // Removing it from forwardTable stops a second call from deleting the same row
                // twice.
                this.Add2Text4ServiceCall(L0RoutingTableCommandType.Delete, routeIndex);
                this.forwardTable.Remove(routeIndex);
                logger.Log(TraceLevel.Verbose, "DelRoute: exit => route found");
                return;
            }
            logger.Log(TraceLevel.Verbose, "DelRoute: exit => error: route not found");
        }

        /// <summary>
        /// Scans only the default routes in the cached table, which callers load first through
        /// LoadDefaultRow. Example: metrics 25, 35 and 50 give worst 50 and best 25. Fails when no
        /// default route exists.
        /// </summary>
        private bool LoadWorstBestDefMetric()
        {
            this.metricWorst = 0;
            this.metricBest = 0;
            foreach (var route in this.forwardTable)
            {
                var rowIsOk = route.ForwardDest.Equals(IPAddress.Any);
                if (!rowIsOk)
                {
                    continue;
                }

                if (this.metricWorst < route.ForwardMetric1)
                {
                    this.metricWorst = (uint)route.ForwardMetric1;
                }
                // metricBest starts at 0, so 0 doubles as not set, and the first default route
                // always sets it.
                if (this.metricBest > route.ForwardMetric1 || this.metricBest == 0)
                {
                    this.metricBest = (uint)route.ForwardMetric1;
                }
            }
            logger.Log(TraceLevel.Info, "LoadWorstBestDefMetric() => metricWorst = {0}; metricBest = {1}", this.metricWorst, this.metricBest);
            return (this.metricWorst != 0 && this.metricBest != 0);
        }
    }
}
