/*
 * Plain settable container for the current network's state, with no logic of its own.
 * GalrotroQsNetworkHandler.GetCurrentNetwork returns one built by a response's Convert call.
 */
using System;

namespace Galrotro.Jalnetia.Quickstartsdk.Internal
{
    public class QsCurrentNetworkData
    {
        public string OperatorFullName { get; set; }
        public string OperatorShortName { get; set; }
        public string PLMN { get; set; }
        public QuickStartNetworkType NetworkType { get; set; }
        public QsBearerType Bearer { get; set; }
        public QuickStartNetworkState State { get; set; }
        public string LAC { get; set; }
        public string CellID { get; set; }
        public string RncID { get; set; }
        public QsBool Roaming { get; set; }
        public int SignalStrength { get; set; }
        /// <summary>
        /// Unsigned 64-bit counters: they cannot hold negative values, and their totals can go
        /// beyond the 32-bit range.
        /// </summary>
        public UInt64 DataTransfetBytesDownload { get; set; }
        public UInt64 DataTransfetBytesUpload { get; set; }
        public string TimeStump { get; set; }
        public string WwanIpAddress { get; set; }
        public string WwanPrimaryDNS { get; set; }
        public string WwanSecondaryDNS { get; set; }
    }
}
