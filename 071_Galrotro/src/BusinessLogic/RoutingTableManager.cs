/*
 * Prepares IPv4 routing-table changes for the WLAN adapter and hands them to a separate service.
 * Callers set WlanAdapterIndex, queue host routes with AddRoute and may set FlagSetWlanToWorst.
 * CallService then refreshes the cached forward table and turns these requests into Delete, Add
 * and metric Change commands. It writes the commands to a file in the temp directory through
 * parent.routingHandler and signals parent.serviceCommunicator. Added routes are remembered, so
 * RollBack can delete them and restore the original WLAN default-route metric before clearing all
 * state.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net;
using System.Threading;
using Galrotro.Common;
using Galrotro.LogEngine;

namespace Galrotro.BusinessLogic
{
	internal class RoutingTableManager
	{
		private static readonly Logger logger = LoggerProvider.GetKnownLogger(KnownLoggerType.VcmTraceLogger, "RTM");

		/// <summary>
		/// Static, so every instance shares this lock. C# locks are re-entrant, which lets locked
		/// methods call LoadDefaultRow and RollBackWiFi2Worst, which take it again.
		/// </summary>
		private static readonly object objectLocker = new object();

		#region enclosed objects

		private readonly SessionManager parent;
		/// <summary>
		/// Cache of the system forward table, refilled only by LoadDefaultRow.
		/// LoadDefaultRowFromTable, LoadWorstBestDefMetric and DelRoute read it, so they see stale
		/// rows unless a refresh ran first.
		/// </summary>
		private readonly List<Galrotro.Base.Contracts.IWin32MibIpforwardrow> forwardTable;
		/// <summary>
		/// Routes queued by AddRoute that still lack mask, gateway and metric. The queue is cleared
		/// by every file write.
		/// </summary>
		private readonly List<RoutingTableCommand> list4ServiceCall;
		/// <summary>
		/// Fully built host routes that were sent for adding. They are kept until RollBack deletes
		/// them again.
		/// </summary>
		private readonly List<Galrotro.Base.Contracts.IWin32MibIpforwardrow> list4RollBack;
		/// <summary>
		/// WLAN default-route metric before the first change. 0 means not yet recorded; once set,
		/// it is kept until Reset.
		/// </summary>
		private uint originalMetric4WLan;

		//
		// Performance optimized - reduced calls of function CliGetIpForwardTable
		private uint metricWorst;
		private uint metricBest;
		//
		// ENDOF Performance optimized - reduced calls of function CliGetIpForwardTable

		private readonly String fileName4ServiceCall;
		/// <summary>
		/// Commands to be written to the file, in order. SetText4ServiceCall rebuilds the list, the
		/// metric helpers and DelRoute append to it, and each write clears it.
		/// </summary>
		private readonly List<Galrotro.Base.Contracts.IL0RoutingTableCommand> routingCommandsForServiceCall;

		#endregion

		/// <summary>
		/// 0 means unset. LoadDefaultRow refuses index 0, so no command can be built until this is
		/// assigned.
		/// </summary>
		internal uint WlanAdapterIndex { get; set; }

		internal bool FlagSetWlanToWorst { get; set; }

		#region code

		internal RoutingTableManager(SessionManager parent)
		{
			if (parent == null)
			{
				throw new ArgumentNullException("parent");
			}

			this.parent = parent;
			forwardTable = new List<Galrotro.Base.Contracts.IWin32MibIpforwardrow>();
			list4ServiceCall = new List<RoutingTableCommand>();
			list4RollBack = new List<Galrotro.Base.Contracts.IWin32MibIpforwardrow>();
			FlagSetWlanToWorst = false;
			WlanAdapterIndex = 0;
			originalMetric4WLan = 0;

			metricWorst = 0;
			metricBest = 0;

			fileName4ServiceCall = string.Format("{0}{1}", Galrotro.Data.EnvironmentData.GetInstance().FileSystem.TempDirectory, "R5678.txt");
			routingCommandsForServiceCall = new List<Galrotro.Base.Contracts.IL0RoutingTableCommand>();
		}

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

		private void Add4ServiceCall(Galrotro.Base.Contracts.L0RoutingTableCommandType callType, Galrotro.Base.Contracts.IWin32MibIpforwardrow row)
		{
			RoutingTableCommand command = new RoutingTableCommand(callType, row);
			if (!list4ServiceCall.Contains(command))
			{
				list4ServiceCall.Add(command);
			}
		}

		/// <summary>
		/// Returns true only after commands were written and the service was signalled. It returns
		/// false when nothing is queued and no metric change is requested, when the WLAN default
		/// route cannot be loaded, when no command results, or when writing fails.
		/// </summary>
		internal bool CallService()
		{
			lock (objectLocker)
			{
				if (list4ServiceCall.Count == 0 && !FlagSetWlanToWorst)
				{
					return false;
				}
				MibIpforwardrow defaultRow;
				// This call also refreshes the cached forward table, which the command builders
				// below rely on.
				if (!LoadDefaultRow(WlanAdapterIndex, out defaultRow ))
				{
					return false;
				}
        
				SetText4ServiceCall(defaultRow);
				if (routingCommandsForServiceCall.Count < 1)
				{
					return false;
				}

				if (!WriteCallTxt2File())
				{
					return false;
				}

				parent.serviceCommunicator.ChangeRoutingTable();
				return true;
			}
		}

		/// <summary>
		/// The metric change is added before the route commands, so it comes first in the file.
		/// </summary>
		private void SetText4ServiceCall(MibIpforwardrow defaultRow)
		{
			routingCommandsForServiceCall.Clear();

			if (FlagSetWlanToWorst)
			{
				AddWiFi2WorstText(defaultRow);
			}

			if (list4ServiceCall.Count > 0)
			{
				AddRoutes4ServiceCall(defaultRow);
			}
		}

		private void AddRoutes4ServiceCall(MibIpforwardrow defaultRow)
		{
			IEnumerator<RoutingTableCommand> enumerator = list4ServiceCall.GetEnumerator();
			enumerator.Reset();

			while (enumerator.MoveNext())
			{
				RoutingTableCommand command = enumerator.Current;
				MibIpforwardrow row = new MibIpforwardrow(command.IpNetworkRoute);
				row.ForwardMask = IPAddress.Broadcast;
				row.ForwardNextHop = defaultRow.ForwardNextHop;
				row.ForwardMetric1 = defaultRow.ForwardMetric1;
				row.ForwardIfIndex = defaultRow.ForwardIfIndex;
				DelRoute(row);
				Add2Text4ServiceCall(command.Type, row);

				list4RollBack.Add(row);
			}
		}

		private void Add2Text4ServiceCall(Galrotro.Base.Contracts.L0RoutingTableCommandType callType, Galrotro.Base.Contracts.IWin32MibIpforwardrow row)
		{
			RoutingTableCommand command = new RoutingTableCommand(callType, row);
			routingCommandsForServiceCall.Add(command);
		}

		/// <summary>
		/// The finally block clears both lists whether the write succeeds, fails or throws, so a
		/// failed batch is dropped rather than carried into the next call.
		/// </summary>
		private bool WriteCallTxt2File()
		{
			try
			{
				bool returnCode = parent.routingHandler.CreateFileAndSaveCommands(fileName4ServiceCall, routingCommandsForServiceCall);
				return returnCode;
			}
			catch (Exception exception)
			{
				logger.Log(System.Diagnostics.TraceLevel.Error, "WriteCallTxt2File() => " + exception);
				return false;
			}
			finally
			{
				list4ServiceCall.Clear();
				routingCommandsForServiceCall.Clear();
			}
		}

		/// <summary>
		/// Queues a Change back to the recorded metric only when one was recorded and the current
		/// metric differs. It also returns true when no restore is needed.
		/// </summary>
		private bool RollBackWiFi2Worst()
		{
			lock (objectLocker)
			{
				MibIpforwardrow defaultRow;
				if (!LoadDefaultRow(WlanAdapterIndex, out defaultRow))
				{
					return false;
				}

				if (originalMetric4WLan == 0 || defaultRow.ForwardMetric1 == originalMetric4WLan)
				{
					return true;
				}

				defaultRow.ForwardMetric1 = originalMetric4WLan;
				Add2Text4ServiceCall(Galrotro.Base.Contracts.L0RoutingTableCommandType.Change, defaultRow);
				return true;
			}
		}

		/// <summary>
		/// DelRoute matches against the cached table. When WlanAdapterIndex is set, that table was
		/// just refreshed by RollBackWiFi2Worst, so only remembered routes still present produce
		/// Delete commands.
		/// </summary>
		private void RollBackRoutes()
		{
			for (int i = 0; i < list4RollBack.Count; i++)
			{
				DelRoute(list4RollBack[i]);
			}
		}

		/// <summary>
		/// The metric restore and the route deletions go out in one file and one service call.
		/// State is reset whether or not the write succeeds.
		/// </summary>
		internal void RollBack()
		{
			lock (objectLocker)
			{
				RollBackWiFi2Worst();
				RollBackRoutes();

				bool returnCode = WriteCallTxt2File();

				if (!returnCode)
				{
					Reset();
					return;
				}

				parent.serviceCommunicator.ChangeRoutingTable();
				Reset();
			}
		}

		/// <summary>
		/// Resolves the URL to its first address and reports whether a freshly read table has a
		/// route to exactly that destination on interface nIFIx. Mask and gateway are not compared.
		/// </summary>
		internal bool IsRoutedTo(uint nIFIx, string strUrl)
		{
			MibIpforwardrow forwardRow;
			if (!GenForwardRow4HostEntry(strUrl, out forwardRow))
			{
				return false;
			}
			forwardRow.ForwardIfIndex = nIFIx;
			return (IsRouted(forwardRow));
		}

		/// <summary>
		/// True when this interface's default route has the lowest default metric in the table.
		/// Example: default metrics 25 on the LAN and 35 on the WLAN give metricBest 25, so only
		/// the LAN index returns true; with equal metrics every tied interface returns true.
		/// </summary>
		internal bool IsDefInterface(uint nIFIx)
		{
			lock (objectLocker)
			{
				MibIpforwardrow defaultRow;
				if (!LoadDefaultRow(nIFIx, out defaultRow))
				{
					return false;
				}
				if (!LoadWorstBestDefMetric())
				{
					return false;
				}

				return ((defaultRow.ForwardMetric1 == metricBest));
			}
		}

		private bool LoadDefaultRow(uint interfaceIndex, out MibIpforwardrow forwardRow)
		{
			lock (objectLocker)
			{
				forwardRow = new MibIpforwardrow();

				if (interfaceIndex == 0)
				{
					logger.Log(TraceLevel.Info, "LoadDefaultRow() => return false; interfaceIndex == 0");
					return false;
				}
        
				bool returnCode = false;
				// The body fetches the table and the iterator clause searches it. If no default
				// route is found, the next pass sleeps one second and fetches again, for at most
				// 10 fetches and 9 sleeps. A failed fetch ends the search at once with false.
				for (long i = 0;
					 ((i < 10) && (!returnCode));
					 returnCode = LoadDefaultRowFromTable(interfaceIndex, out forwardRow), ++i)
				{
					if (i > 0)
					{
						Thread.Sleep(1000);
					}
					bool mustBeUpdated = parent.ipHelperApi.CliGetIpForwardTable(true, forwardTable);
					if (!mustBeUpdated)
					{
						logger.Log(TraceLevel.Info, "LoadDefaultRow() => return false; returnCode != 0");
						return false;
					}
				}
        
				logger.Log(TraceLevel.Info, "LoadDefaultRow() => return " + returnCode);
				return (returnCode);
			}    
		}

		private bool LoadDefaultRowFromTable(uint interfaceIndex, out MibIpforwardrow forwardRow)
		{
			forwardRow = new MibIpforwardrow();

			foreach (Galrotro.Base.Contracts.IWin32MibIpforwardrow t in forwardTable)
			{
				bool isDefaultRow = ((t.ForwardDest.Equals(IPAddress.Any)) &&
									(t.ForwardIfIndex == interfaceIndex));
				if (isDefaultRow)
				{
					forwardRow = new MibIpforwardrow(t);
					return true;
				}
			}
    
			return false;
		}

		/// <summary>
		/// Reads a fresh table into a local list and leaves the cached forwardTable untouched.
		/// </summary>
		private bool IsRouted(Galrotro.Base.Contracts.IWin32MibIpforwardrow forwardRow)
		{
			List<Galrotro.Base.Contracts.IWin32MibIpforwardrow> forwardTable = new List<Galrotro.Base.Contracts.IWin32MibIpforwardrow>();
			bool mustBeUpdated = parent.ipHelperApi.CliGetIpForwardTable(true, forwardTable);
			if (!mustBeUpdated)
			{
				return false;
			}
			
			foreach (Galrotro.Base.Contracts.IWin32MibIpforwardrow forwardTableRow in forwardTable)
			{
				bool isRouted = forwardRow.ForwardDest.Equals(forwardTableRow.ForwardDest) &&
				                forwardTableRow.ForwardIfIndex == forwardRow.ForwardIfIndex;
				if(isRouted)
				{
					return true;
				}
			}
			return false;
		}

		internal bool IsRouted(uint infIx, IPAddress infIP4Address)
		{
			List<Galrotro.Base.Contracts.IWin32MibIpforwardrow> forwardTable = new List<Galrotro.Base.Contracts.IWin32MibIpforwardrow>();
			bool mustBeUpdated = parent.ipHelperApi.CliGetIpForwardTable(true, forwardTable);
			if (!mustBeUpdated)
			{
				return false;
			}

			MibIpforwardrow defaultRow;
			if (!LoadDefaultRow(infIx, out defaultRow))
			{
				return false;
			}

			byte[] addressBytes = defaultRow.ForwardNextHop.GetAddressBytes();
			// Zeroing byte 3, the last octet of an IPv4 address, gives its /24 network. The
			// variable named mask holds the gateway's network, not a netmask.
			addressBytes[3] = 0;
			IPAddress mask = new IPAddress(addressBytes);

			addressBytes = infIP4Address.GetAddressBytes();
			addressBytes[3] = 0;
			IPAddress address = new IPAddress(addressBytes);

			foreach (Galrotro.Base.Contracts.IWin32MibIpforwardrow forwardTableRow in forwardTable)
			{
				addressBytes = forwardTableRow.ForwardDest.GetAddressBytes();
				addressBytes[3] = 0;
				IPAddress networkRow = new IPAddress(addressBytes);

				bool isRouted = !(forwardTableRow.ForwardDest.Equals(IPAddress.Any) ||
								  forwardTableRow.ForwardDest.Equals(IPAddress.Broadcast) ||
								  forwardTableRow.ForwardDest.Equals(IPAddress.Parse("224.0.0.0")) ||
								  networkRow.Equals(address) ||
								  networkRow.Equals(mask) ||
								  forwardTableRow.ForwardMask.Equals(IPAddress.Any)) &&
								 (forwardTableRow.ForwardIfIndex == infIx);

				if (isRouted)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Records the original WLAN metric once. If the WLAN default route is as good as the best
		/// one, it queues a Change to metricWorst + 10, which ranks it behind every other default
		/// route. Example: with best 25 and worst 35, a WLAN metric of 25 becomes 45, while a WLAN
		/// metric of 30 is left alone.
		/// </summary>
		private bool AddWiFi2WorstText(Galrotro.Base.Contracts.IWin32MibIpforwardrow defaultRow)
		{
			if (!LoadWorstBestDefMetric())
			{
				return false;
			}

			if (originalMetric4WLan == 0)
			{
				originalMetric4WLan = (uint) defaultRow.ForwardMetric1;
			}

			if (defaultRow.ForwardMetric1 > metricBest)
			{
				return true;
			}
        
			MibIpforwardrow row = new MibIpforwardrow(defaultRow);
			row.ForwardMetric1 = metricWorst + 10;

			Add2Text4ServiceCall(Galrotro.Base.Contracts.L0RoutingTableCommandType.Change, row);
			return true;
		}

		private bool PreLoad4WLanMetric()
		{
			MibIpforwardrow defaultRow;
			if (!LoadDefaultRow(WlanAdapterIndex, out defaultRow))
			{
				return false;
			}

			if (!LoadWorstBestDefMetric())
			{
				return false;
			}

			if (originalMetric4WLan == 0)
			{
				originalMetric4WLan = (uint)defaultRow.ForwardMetric1;
			}

			return true;
		}

		/// <summary>
		/// Refreshes the table, records the original metric, then queues a Change that puts the
		/// WLAN default metric deltaMetric below the best; best 25 and delta 5 give 20. The command
		/// is only added to the pending list.
		/// </summary>
		internal bool SetWLanMetricToBest(uint deltaMetric)
		{
			MibIpforwardrow defaultRow;
			if (!PreLoad4WLanMetric() || !LoadDefaultRowFromTable(WlanAdapterIndex, out defaultRow))
			{
				return false;
			}

			var row = new MibIpforwardrow(defaultRow) {ForwardMetric1 = metricBest - deltaMetric};
		    
			Add2Text4ServiceCall(Galrotro.Base.Contracts.L0RoutingTableCommandType.Change, row);
			return true;
		}

		/// <summary>
		/// Only the destination and the WLAN interface index are set here; CallService fills in
		/// mask, gateway and metric later.
		/// </summary>
		internal bool AddRoute(string strUrl)
		{
			lock (objectLocker)
			{
				MibIpforwardrow forwardRow;
				if (!GenForwardRow4HostEntry(strUrl, out forwardRow))
				{
					return false;
				}

				forwardRow.ForwardIfIndex = WlanAdapterIndex;
				Add4ServiceCall(Galrotro.Base.Contracts.L0RoutingTableCommandType.Add, forwardRow);

				return true;
			}
		}

		/// <summary>
		/// Returns false for a null or empty URL or when HttpHandler.LoadUriHost fails. Otherwise
		/// only ForwardDest is set, and the other fields keep the constructor's defaults.
		/// </summary>
		private bool GenForwardRow4HostEntry(string strUrl, out MibIpforwardrow row)
		{
			row = new MibIpforwardrow();
			if (string.IsNullOrEmpty(strUrl))
			{
				return false;
			}

			Uri uri = null;
			IPHostEntry hostEntry = null;
			bool returnCode = HttpHandler.LoadUriHost(strUrl, ref uri, ref hostEntry);
			if (!returnCode)
			{
				return false;
			}

			// Destination Address
			row.ForwardDest = SetUpDestinationAddress(hostEntry);

			return true;
		}

        /// <summary>
        /// Uses only the first resolved address; any further addresses of the host get no route.
        /// </summary>
        private IPAddress SetUpDestinationAddress(IPHostEntry hostEntry)
        {
            return hostEntry.AddressList[0];
        }

        /// <summary>
        /// Index-based because Remove shifts later rows down; pos advances only when nothing was
        /// removed, so adjacent matches are all caught. Each Delete command carries the cached row,
        /// with its real mask and gateway, not the argument.
        /// </summary>
        private void DelRoute(Galrotro.Base.Contracts.IWin32MibIpforwardrow row)
		{
			int pos = 0;

			while (pos < forwardTable.Count)
			{
				Galrotro.Base.Contracts.IWin32MibIpforwardrow fwRow = forwardTable[pos];
				bool isDelRow = ((row.ForwardIfIndex == fwRow.ForwardIfIndex) &&
								(fwRow.ForwardDest.Equals(row.ForwardDest)));
				if (isDelRow)
				{
					Add2Text4ServiceCall(Galrotro.Base.Contracts.L0RoutingTableCommandType.Delete, fwRow);
					forwardTable.Remove(fwRow);
				}
				else
				{
					pos++;
				}
			}
		}

		/// <summary>
		/// Scans cached default routes: metricWorst becomes the largest metric and metricBest the
		/// smallest, with 0 meaning "not set yet". Returns false when either ends at 0, for example
		/// when the cache holds no default route.
		/// </summary>
		private bool LoadWorstBestDefMetric()
		{
			metricWorst = 0;
			metricBest = 0;

			foreach(Galrotro.Base.Contracts.IWin32MibIpforwardrow forwardRow in forwardTable)
			{
				bool isDefaultRow = forwardRow.ForwardDest.Equals(IPAddress.Any);
				if(isDefaultRow)
				{
					if(metricWorst < forwardRow.ForwardMetric1)
					{
						metricWorst = (uint)forwardRow.ForwardMetric1;
					}
					if(metricBest > forwardRow.ForwardMetric1 || metricBest == 0)
					{
						metricBest = (uint)forwardRow.ForwardMetric1;
					}
				}
			}
			logger.Log(TraceLevel.Info, "LoadWorstBestDefMetric() => metricWorst = {0}; metricBest = {1}", metricWorst, metricBest);
			return (metricWorst != 0 && metricBest != 0);
		}

		#endregion
	}

	internal class MibIpforwardrow : Galrotro.Base.Contracts.IWin32MibIpforwardrow
	{
		public IPAddress ForwardDest { get; internal set; }
		public IPAddress ForwardMask { get; internal set; }
		public IPAddress ForwardNextHop { get; internal set; }
		public long ForwardIfIndex { get; internal set; }
		public long ForwardMetric1 { get; internal set; }

		internal MibIpforwardrow()
		{
			ForwardDest = IPAddress.Any;
			ForwardMask = IPAddress.Any;
			ForwardNextHop = IPAddress.Any;
			ForwardIfIndex = 0;
			ForwardMetric1 = 0;
		}

		internal MibIpforwardrow(Galrotro.Base.Contracts.IWin32MibIpforwardrow forwardRow)
		{
			ForwardDest = forwardRow.ForwardDest;
			ForwardMask = forwardRow.ForwardMask;
			ForwardNextHop = forwardRow.ForwardNextHop;
			ForwardIfIndex = forwardRow.ForwardIfIndex;
			ForwardMetric1 = forwardRow.ForwardMetric1;
		}
	}

}
