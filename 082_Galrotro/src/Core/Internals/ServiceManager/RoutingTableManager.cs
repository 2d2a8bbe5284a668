/*
 * Keeps a batch of routing-table commands (add, delete, change metric) and sends the whole batch
 * to a service through the parent SessionManager. Callers set WlanAdapterIndex and
 * FlagSetWlanToWorst, queue host routes with AddRoute or metric changes with SetWLanMetricToBest
 * and ChangeMetric, then call CallService or CallChangeRoutingTable. CallService first reloads the
 * WLAN default-route row, then turns the queued host routes into full rows that copy that row's
 * next hop, metric and interface. forwardTable holds the last snapshot read through ipHelperApi,
 * and most lookups search it. Rows that were added are kept so RollBack can delete them and
 * restore the WLAN metric.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net;
using System.Net.NetworkInformation;
using System.Threading;

using Galrotro.Base.Contracts;
using Galrotro.Common;
using Galrotro.Core.Interfaces;
using Galrotro.Data;
using Galrotro.LogEngine;

#endregion

namespace Galrotro.Core.Internals.ServiceManager
{
    internal class RoutingTableManager
    {
        private static readonly Logger logger = LoggerProvider.GetKnownLogger(KnownLoggerType.RoutingTableMngr, "RTM");
        /// <summary>
        /// Static, so one lock covers every instance; C# locks are re-entrant, so CallService can
        /// call LoadDefaultRow, which takes the same lock again, on the same thread.
        /// </summary>
        private static readonly object objectLocker = new object();

        /// <summary>
        /// Starts with empty lists, and every metric and index at 0. A WlanAdapterIndex of 0 makes
        /// LoadDefaultRow fail until a caller sets a real index.
        /// </summary>
        internal RoutingTableManager(SessionManager parent)
        {
            if (parent == null)
                throw new ArgumentNullException("parent");

            this.parent = parent;

            forwardTable = new List<IWin32MibIpforwardrow>();
            list4ServiceCall = new List<RoutingTableCommand>();
            list4RollBack = new List<IWin32MibIpforwardrow>();

            FlagSetWlanToWorst = false;
            WlanAdapterIndex = 0;

            originalMetric4WLan = 0;

            metricWorst = 0;
            metricBest = 0;

            routingCommandsForServiceCall = new List<IL0RoutingTableCommand>();
        }
        #region private vars, props

        private readonly SessionManager parent;
        /// <summary>
        /// Snapshot of the forwarding table from the last CliGetIpForwardTable call. DelRoute also
        /// removes matched rows from it, so it can differ from the live table.
        /// </summary>
        private readonly List<IWin32MibIpforwardrow> forwardTable;
        /// <summary>
        /// Host routes waiting for CallService; their rows are only completed once the WLAN default
        /// row is known.
        /// </summary>
        private readonly List<RoutingTableCommand> list4ServiceCall;
        /// <summary>
        /// Rows built in AddRoutes4ServiceCall; RollBackRoutes queues a delete for each of them.
        /// </summary>
        private readonly List<IWin32MibIpforwardrow> list4RollBack;

        /// <summary>
        /// 0 means no metric has been recorded yet; the first non-zero value read is kept until
        /// Reset.
        /// </summary>
        private uint originalMetric4WLan;

        private uint metricWorst;
        private uint metricBest;

        internal uint WlanAdapterIndex { get; set; }
        internal bool FlagSetWlanToWorst { get; set; }

        /// <summary>
        /// The batch that is actually sent by CallChangeRoutingTable; it is cleared after every
        /// send, whether the send succeeds or fails.
        /// </summary>
        private readonly List<IL0RoutingTableCommand> routingCommandsForServiceCall;

        #endregion

        /// <summary>
        /// Clears every pending and rollback list and the WLAN settings. metricWorst and metricBest
        /// are left alone because LoadWorstBestDefMetric recomputes them on each use.
        /// </summary>
        private void Reset()
        {
            forwardTable.Clear();
            list4ServiceCall.Clear();
            list4RollBack.Clear();
            routingCommandsForServiceCall.Clear();

            originalMetric4WLan = 0;
            WlanAdapterIndex = 0;

            FlagSetWlanToWorst = false;
        }


        /// <summary>
        /// Duplicates are dropped by List.Contains, which uses RoutingTableCommand's Equals, so
        /// queuing the same host twice gives one route.
        /// </summary>
        private void Add4ServiceCall(L0RoutingTableCommandType callType, IWin32MibIpforwardrow row)
        {
            logger.Log(TraceLevel.Verbose, "Add4ServiceCall: enter => callType={0}", callType);
            var cmd = new RoutingTableCommand(callType, row);

            if (!list4ServiceCall.Contains(cmd))
            {
                list4ServiceCall.Add(cmd);
                logger.Log(TraceLevel.Verbose, "Add4ServiceCall: exit => route added");
            }       
            else
            {
                logger.Log(TraceLevel.Verbose, "Add4ServiceCall: exit => route NOT added!");
            }           
        }


        /// <summary>
        /// Returns false when the WLAN default row cannot be loaded or when nothing ended up in the
        /// batch. Otherwise it returns whether the service call succeeded.
        /// </summary>
        internal bool CallService()
        {
            lock (objectLocker)
            {
                const string METHOD_NAME = "CallService(): return => ";

                MibIpforwardrow defaultRow;
                bool isDefaultRowLoaded = LoadDefaultRow(WlanAdapterIndex, out defaultRow);
                if (!isDefaultRowLoaded)
                {
                    logger.Log(TraceLevel.Verbose, METHOD_NAME + "!isDefaultRowLoaded");
                    return false;
                }

                // Must run after LoadDefaultRow, because the host routes copy the next hop, metric
                // and interface of defaultRow.
                SetText4ServiceCall(defaultRow);

                if (routingCommandsForServiceCall.Count < 1)
                {
                    logger.Log(TraceLevel.Verbose, METHOD_NAME + "routingCommandsForServiceCall.Count < 1");
                    return false;
                }

                return CallChangeRoutingTable();
            }
        }

        private void SetText4ServiceCall(MibIpforwardrow defaultRow)
        {
            if (FlagSetWlanToWorst)
                AddWiFi2WorstText(defaultRow);

            if (list4ServiceCall.Count > 0)
            {
                AddRoutes4ServiceCall(defaultRow);
            }
        }

        private void AddRoutes4ServiceCall(MibIpforwardrow defaultRow)
        {
            IEnumerator<RoutingTableCommand> etr = list4ServiceCall.GetEnumerator();
            etr.Reset();

            while (etr.MoveNext())
            {
                RoutingTableCommand call = etr.Current;

                var add = new MibIpforwardrow(call.IpNetworkRoute);

                add.ForwardMask = IPAddress.Broadcast;
                add.ForwardNextHop = defaultRow.ForwardNextHop;
                add.ForwardMetric1 = defaultRow.ForwardMetric1;
                add.ForwardIfIndex = defaultRow.ForwardIfIndex;

                DelRoute(add);
                Add2Text4ServiceCall(call.Type, add);

                // Recorded so RollBack can later delete exactly the routes this batch created.
                list4RollBack.Add(add);
            }
        }

        private void Add2Text4ServiceCall(L0RoutingTableCommandType callType, IWin32MibIpforwardrow row)
        {
            var cmd = new RoutingTableCommand(callType, row);

            routingCommandsForServiceCall.Add(cmd);

            logger.Log(TraceLevel.Verbose, "Add2Text4ServiceCall(): return => command count = " + routingCommandsForServiceCall.Count.ToString());
        }

        /// <summary>
        /// Exceptions from the service are logged and turned into false. The finally block empties
        /// both pending lists, so a failed batch is not resent on the next call; list4RollBack is
        /// kept.
        /// </summary>
        internal bool CallChangeRoutingTable()
        {
            const string METHOD_NAME = "CallChangeRoutingTable(): return => ";

            try
            {
                parent.serviceCommunicator.ChangeRoutingTable(routingCommandsForServiceCall);
                logger.Log(TraceLevel.Info, METHOD_NAME + "true: called");
                return true;
            }
            catch (Exception e)
            {
                logger.Log(TraceLevel.Error, METHOD_NAME + e.ToString());
                return false;
            }
            finally
            {
                list4ServiceCall.Clear();
                routingCommandsForServiceCall.Clear();
            }
        }


        /// <summary>
        /// Queues a CHANGE that puts the WLAN default row back to originalMetric4WLan. It queues
        /// nothing when no metric was recorded or the metric already matches. It returns false only
        /// when the WLAN default row cannot be loaded.
        /// </summary>
        private bool RollBackWiFi2Worst()
        {
            lock (objectLocker)
            {
                MibIpforwardrow wlanRow;
                bool loaded = LoadDefaultRow(WlanAdapterIndex, out wlanRow);
                if (!loaded)
                    return false;

                // originalMetric4WLan is still 0 when no metric was recorded, so nothing is restored.
                if (originalMetric4WLan == 0 || wlanRow.ForwardMetric1 == originalMetric4WLan)
                    return true;

                wlanRow.ForwardMetric1 = originalMetric4WLan;
                Add2Text4ServiceCall(L0RoutingTableCommandType.CHANGE, wlanRow);

                return true;
            }
        }


        /// <summary>
        /// Searches forwardTable, so it depends on the table being current; in RollBack, the
        /// LoadDefaultRow call inside RollBackWiFi2Worst refreshes it just before.
        /// </summary>
        private void RollBackRoutes()
        {
            for (int i = 0; i < list4RollBack.Count; i++)
            {
                DelRoute(list4RollBack[i]);
            }
        }

        /// <summary>
        /// The order matters: the metric restore and the route deletes are queued into one batch,
        /// then sent once. State is reset whether or not the send succeeds.
        /// </summary>
        internal void RollBack()
        {
            bool res;

            lock (objectLocker)
            {
                RollBackWiFi2Worst();
                RollBackRoutes();

                res = CallChangeRoutingTable();
                if (!res)
                {
                    Reset();
                    return;
                }

                Reset();
            }
        }

        /// <summary>
        /// Resolves the URL to its first address and reports whether any live route to that exact
        /// address uses interface nIFIx; the mask is not compared.
        /// </summary>
        internal bool IsRoutedTo(uint nIFIx, string strUrl)
        {
            MibIpforwardrow forwardRow;

            bool res = GenForwardRow4HostEntry(strUrl, out forwardRow);
            if (!res)
                return false;

            forwardRow.ForwardIfIndex = nIFIx;

            return IsRouted(forwardRow);
        }

        /// <summary>
        /// True when this interface's default route has the lowest default-route metric, ties
        /// included. For example, metrics 10 and 10 on two interfaces make both report true.
        /// </summary>
        internal bool IsDefInterface(uint nIFIx)
        {
            lock (objectLocker)
            {
                MibIpforwardrow row;
                bool isDefaultRowLoaded = LoadDefaultRow(nIFIx, out row);
                if (!isDefaultRowLoaded)
                    return false;

                bool metricsLoaded = LoadWorstBestDefMetric();
                if (!metricsLoaded)
                    return false;

                return row.ForwardMetric1 == metricBest;
            }
        }


        /// <summary>
        /// Reloads forwardTable up to 10 times, sleeping 1 s before each retry, until a default row
        /// for the interface appears, so it can block for about 9 s. Trace: tries 0 loads without
        /// sleeping, then the iterator searches and sets tries to 1; the loop stops as soon as a
        /// row is found. A failed table read ends the search at once with false.
        /// </summary>
        private bool LoadDefaultRow(UInt32 interfaceIndex, out MibIpforwardrow forwardRow)
        {
            lock (objectLocker)
            {
                const string METHOD_NAME = "LoadDefaultRow(): return => ";

                forwardRow = new MibIpforwardrow();
                bool defaultRowFound;

                if (interfaceIndex == 0)
                {
                    logger.Log(TraceLevel.Info, METHOD_NAME + "false: interfaceIndex == 0");
                    return false;
                }

                defaultRowFound = false;

                for (int tries = 0; tries < 10 && !defaultRowFound; defaultRowFound = LoadDefaultRowFromTable(interfaceIndex, out forwardRow), tries++)
                {
                    if (tries > 0)
                        Thread.Sleep(1000);

                    bool isTableLoaded = parent.ipHelperApi.CliGetIpForwardTable(true, forwardTable);
                    if (!isTableLoaded)
                    {
                        logger.Log(TraceLevel.Info, METHOD_NAME + "false: returnCode != 0");
                        return false;
                    }
                }


                logger.Log(TraceLevel.Info, METHOD_NAME + defaultRowFound.ToString());

                return defaultRowFound;
            }
        }

        private bool LoadDefaultRowFromTable(UInt32 interfaceIndex, out MibIpforwardrow forwardRow)
        {
            const string METHOD_NAME = "LoadDefaultRowFromTable(): return => ";
            forwardRow = new MibIpforwardrow();

            foreach (IWin32MibIpforwardrow row in forwardTable)
            {
                bool isFound = row.ForwardDest.Equals(IPAddress.Any) && row.ForwardIfIndex == interfaceIndex;
                if (isFound)
                {
                    forwardRow = new MibIpforwardrow(row);
                    logger.Log(TraceLevel.Info, METHOD_NAME + "true: row found => " + forwardRow.ToString());
                    return true;
                }
            }

            logger.Log(TraceLevel.Warning, METHOD_NAME + "row not found! (Index = {0})", interfaceIndex.ToString());
            return false;
        }

        /// <summary>
        /// Reads its own fresh table, leaving forwardTable untouched; it matches on destination and
        /// interface only.
        /// </summary>
        private bool IsRouted(IWin32MibIpforwardrow forwardRow)
        {
            List<IWin32MibIpforwardrow> explForwardingTable = new List<IWin32MibIpforwardrow>();

            bool loaded = parent.ipHelperApi.CliGetIpForwardTable(true, explForwardingTable);
            if (!loaded)
                return false;

            foreach (IWin32MibIpforwardrow row in explForwardingTable)
            {
                bool dest = forwardRow.ForwardDest.Equals(row.ForwardDest);
                bool index = row.ForwardIfIndex == forwardRow.ForwardIfIndex;

                if (dest && index)
                    return true;
            }

            return false;
        }

        internal bool IsRouted(UInt32 infIx, IPAddress infIP4Address)
        {
            List<IWin32MibIpforwardrow> explForwardingTable = new List<IWin32MibIpforwardrow>();

            bool loaded = parent.ipHelperApi.CliGetIpForwardTable(true, explForwardingTable);
            if (!loaded) 
                return false;

            MibIpforwardrow forwardRow;
            bool defaultRowLoaded = LoadDefaultRow(infIx, out forwardRow);
            if (!defaultRowLoaded) 
                return false;

            // GetAddressBytes returns 4 bytes for IPv4, so index 3 is the last octet.
            byte[] tmp = forwardRow.ForwardNextHop.GetAddressBytes();
            tmp[3] = 0;

            IPAddress defGateway = new IPAddress(tmp);

            tmp = infIP4Address.GetAddressBytes();
            tmp[3] = 0;

            IPAddress infGateway = new IPAddress(tmp);

            foreach (IWin32MibIpforwardrow row in explForwardingTable)
            {
                tmp = row.ForwardDest.GetAddressBytes();
                tmp[3] = 0;
                
                IPAddress destAddress = new IPAddress(tmp);

                bool destNotAny = !row.ForwardDest.Equals(IPAddress.Any);
                bool destNotBroadcast = !row.ForwardDest.Equals(IPAddress.Broadcast);
                bool destNotMcast = !row.ForwardDest.Equals(IPAddress.Parse("224.0.0.0"));
                bool destNotNet = !destAddress.Equals(infGateway);
                bool destNotNet2 = !destAddress.Equals(defGateway);
                bool maskNotAny = !row.ForwardMask.Equals(IPAddress.Any);
                bool indexEquals = row.ForwardIfIndex == infIx;


                if (destNotAny && destNotBroadcast && destNotNet && destNotNet2 && destNotMcast && maskNotAny && indexEquals)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Refreshes forwardTable, then returns the first row that matches interface, destination
        /// and mask, or null if none does or the table cannot be read.
        /// </summary>
        internal IWin32MibIpforwardrow RowExist(uint infIx, IPAddress adrDest, IPAddress adrMask)
        {
            logger.Log(TraceLevel.Verbose, "RowExist: enter => infIx={0}; adrDest{1}; adrMask{2}", infIx.ToString(), adrDest, adrMask);
            
            bool loaded = parent.ipHelperApi.CliGetIpForwardTable(true, forwardTable);
            if (!loaded)
            {
                logger.Log(TraceLevel.Verbose, "RowExist: exit => error: RoutingTable not loaded!");
                return null;
            }

            foreach (IWin32MibIpforwardrow row in forwardTable)
            {
                bool dest = row.ForwardDest.Equals(adrDest);
                bool index = row.ForwardIfIndex == infIx;
                bool mask = row.ForwardMask.Equals(adrMask);

                if (dest && mask && index)
                {
                    logger.Log(TraceLevel.Verbose, "RowExist: exit => yes exists");
                    return row;
                }
            }

            logger.Log(TraceLevel.Verbose, "RowExist: exit => not exists");
            return null;
        }

        /// <summary>
        /// Records the WLAN's original metric, then pushes WLAN below every other default route
        /// only if it is currently the best. Example: WLAN 10, LAN 50 gives best 10 and worst 50,
        /// so a CHANGE to 60 is queued. A WLAN metric of 20 is above best 10, so nothing is queued.
        /// </summary>
        private bool AddWiFi2WorstText(IWin32MibIpforwardrow defaultRow)
        {
            bool loaded = LoadWorstBestDefMetric();
            if (!loaded)
                return false;

            if (originalMetric4WLan == 0)
                originalMetric4WLan = (uint)defaultRow.ForwardMetric1;

            if (defaultRow.ForwardMetric1 > metricBest)
                return true;

            MibIpforwardrow wlanRow = new MibIpforwardrow(defaultRow);

            wlanRow.ForwardMetric1 = metricWorst + 10;
            Add2Text4ServiceCall(L0RoutingTableCommandType.CHANGE, wlanRow);

            return true;
        }


        /// <summary>
        /// Loads the WLAN default row and refreshes the metric range; the WLAN's metric is recorded
        /// as the original on the first successful load.
        /// </summary>
        private bool PreLoad4WLanMetric(out MibIpforwardrow rowWlan)
        {
            const string METHOD_NAME = "PreLoad4WLanMetric(): return => ";

            bool isDefaultRowLoaded = LoadDefaultRow(WlanAdapterIndex, out rowWlan);
            if (!isDefaultRowLoaded)
            {
                logger.Log(TraceLevel.Warning, METHOD_NAME + "not OK!: no DefaultRowLoaded");
                return false;
            }

            bool metricsLoaded = LoadWorstBestDefMetric();
            if (!metricsLoaded)
            {
                logger.Log(TraceLevel.Warning, METHOD_NAME + "not OK!: no WorstBestDefaultMetricLoaded");
                return false;
            }

            if (originalMetric4WLan == 0)
                originalMetric4WLan = (uint)rowWlan.ForwardMetric1;

            logger.Log(TraceLevel.Info, METHOD_NAME + "OK");
            return true;
        }

        /// <summary>
        /// Searches forwardTable, which PreLoad4WLanMetric has just refreshed, for a default route
        /// on another interface whose metric equals bestMetric.
        /// </summary>
        private bool LoadBestNonWLAN(UInt32 wlanInfIndex, UInt32 bestMetric, out MibIpforwardrow rowBestNonWlan)
        {
            const string METHOD_NAME = "LoadBestNonWLAN(): return => ";
            rowBestNonWlan = new MibIpforwardrow();

            foreach (IWin32MibIpforwardrow row in forwardTable)
            {
                bool adrAny = row.ForwardDest.Equals(IPAddress.Any);
                bool indexDiff = row.ForwardIfIndex != wlanInfIndex;
                bool metricEquals = row.ForwardMetric1 == bestMetric;

                if (adrAny && indexDiff && metricEquals)
                {
                    rowBestNonWlan = new MibIpforwardrow(row);
                    logger.Log(TraceLevel.Info, METHOD_NAME + "true: row found => " + rowBestNonWlan.ToString());
                    return true;
                }
            }

            logger.Log(TraceLevel.Info, METHOD_NAME + "row not found");
            return false;
        }


        /// <summary>
        /// Makes WLAN preferred by lowering the priority of the other interface, not by changing
        /// the WLAN row. Example: WLAN 20 and LAN 10 as best, so the LAN row is queued with metric
        /// 21. If no other interface holds the best metric, nothing is queued and true is returned.
        /// </summary>
        internal bool SetWLanMetricToBest(uint deltaMetric)
        {
            const string METHOD_NAME = "SetWLanMetricToBest(): return => ";

            MibIpforwardrow rowSetWlan = new MibIpforwardrow();
            MibIpforwardrow tmp = new MibIpforwardrow();

            bool int1 = PreLoad4WLanMetric(out rowSetWlan);
            if (!int1)
            {
                logger.Log(TraceLevel.Warning, METHOD_NAME + "not OK!: !PreLoad4WLanMetric()");
                return false;
            }

            bool int2 = LoadBestNonWLAN(WlanAdapterIndex, metricBest, out tmp);
            if (int2)
            {
                tmp.ForwardMetric1 = rowSetWlan.ForwardMetric1 + 1;
                rowSetWlan = new MibIpforwardrow(tmp);
            }
            else
            {
                logger.Log(TraceLevel.Info, METHOD_NAME + "OK!: WLAN is allready the best. " + rowSetWlan.ToString());
                return true;
            }

            Add2Text4ServiceCall(L0RoutingTableCommandType.CHANGE, rowSetWlan);

            logger.Log(TraceLevel.Info, METHOD_NAME + "OK!: " + rowSetWlan.ToString());

            return true;
        }

        /// <summary>
        /// Queues a CHANGE for the interface's default row only when the metric really differs. It
        /// is sent with the next CallService or CallChangeRoutingTable.
        /// </summary>
        internal bool ChangeMetric(uint nicIndex, int newMetric)
        {
            const string METHOD_NAME = "ChangeMetric(): return => ";

            MibIpforwardrow rowSetWlan = null;
            bool int1 = LoadDefaultRow(nicIndex, out rowSetWlan);
            if (!int1)
            {
                logger.Log(TraceLevel.Warning, METHOD_NAME + "false: LoadDefaultRow failed!");
                return false;
            }

            if (rowSetWlan.ForwardMetric1 == newMetric)
            {
                logger.Log(TraceLevel.Warning, METHOD_NAME + "true: newMetric = oldMetric");
                return true;
            }

            rowSetWlan.ForwardMetric1 = newMetric;

            Add2Text4ServiceCall(L0RoutingTableCommandType.CHANGE, rowSetWlan);

            return true;
        }

        /// <summary>
        /// The row gets only a destination and the WLAN index here. Mask, next hop and metric are
        /// filled in later by AddRoutes4ServiceCall from the default row.
        /// </summary>
        internal bool AddRoute(string strUrl)
        {
            lock (objectLocker)
            {
                MibIpforwardrow forwardRow;
                bool res = GenForwardRow4HostEntry(strUrl, out forwardRow);
                if (!res)
                    return false;

                forwardRow.ForwardIfIndex = WlanAdapterIndex;

                Add4ServiceCall(L0RoutingTableCommandType.ADD, forwardRow);
                return true;
            }
        }

        /// <summary>
        /// Goes straight into the outgoing batch, so it skips the duplicate check and the rollback
        /// list.
        /// </summary>
        internal bool AddRoute(IWin32MibIpforwardrow row)
        {
            Add2Text4ServiceCall(L0RoutingTableCommandType.ADD, row);
            return true;
        }

        /// <summary>
        /// Returns false for a null or empty URL, or when HttpHandler.LoadUriHost fails.
        /// </summary>
        private bool GenForwardRow4HostEntry(string strUrl, out MibIpforwardrow row)
        {
            row = new MibIpforwardrow();

            if (string.IsNullOrEmpty(strUrl))
                return false;

            Uri actualUri = null;
            IPHostEntry hostEntry = null;

            bool res = HttpHandler.LoadUriHost(strUrl, out actualUri, out hostEntry);
            if (!res)
                return false;

            row.ForwardDest = SetUpDestinationAddress(hostEntry);

            return true;
        }

        /// <summary>
        /// Uses only the first resolved address; an empty AddressList throws
        /// IndexOutOfRangeException.
        /// </summary>
        private IPAddress SetUpDestinationAddress(IPHostEntry hostEntry)
        {
            return hostEntry.AddressList[0];
        }

        /// <summary>
        /// Matches on interface and destination in forwardTable, queues a DELETE for the first
        /// match and removes it from the snapshot. Nothing is queued when no row matches.
        /// </summary>
        internal void DelRoute(IWin32MibIpforwardrow row)
        {
            logger.Log(TraceLevel.Verbose, "DelRoute: enter");

            for (int i = 0; i < forwardTable.Count; i++)
            {
                IWin32MibIpforwardrow oriRow = forwardTable[i];

                bool isEqual = row.ForwardIfIndex == oriRow.ForwardIfIndex && oriRow.ForwardDest.Equals(row.ForwardDest);
                if (isEqual)
                {
                    Add2Text4ServiceCall(L0RoutingTableCommandType.DELETE, oriRow);
                    forwardTable.Remove(oriRow);
                    logger.Log(TraceLevel.Verbose, "DelRoute: exit => route found");
                    return;
                }
            }

            logger.Log(TraceLevel.Verbose, "DelRoute: exit => error: route not found");
        }

        /// <summary>
        /// Computes the range of default-route metrics in forwardTable; 0 in metricBest means
        /// unset. Example: metrics 25, 10 and 50 give worst 50 and best 10. It returns false when
        /// forwardTable has no default route.
        /// </summary>
        private bool LoadWorstBestDefMetric()
        {
            metricWorst = 0;
            metricBest = 0;

            foreach (IWin32MibIpforwardrow row in forwardTable)
            {
                bool destIsDefault = row.ForwardDest.Equals(IPAddress.Any);

                if (destIsDefault)
                {
                    if (metricWorst < row.ForwardMetric1)
                    {
                        metricWorst = (uint)row.ForwardMetric1;
                    }

                    if (metricBest > row.ForwardMetric1 || metricBest == 0)
                    {
                        metricBest = (uint)row.ForwardMetric1;
                    }
                }
            }

            logger.Log(TraceLevel.Info, "LoadWorstBestDefMetric() => metricWorst = {0}; metricBest = {1}", metricWorst, metricBest);
            return metricWorst != 0 && metricBest != 0;
        }
    }
}
