/*
 * Holds one connection's state and its two byte counters, starting Disconnected with both upload
 * and download totals at zero.
 */
using System;
using Galrotro.Jalnetia.Contracts;

namespace CommonObjects.Level0
{
	internal class Connection
	{
		internal JalnetiaConnectionState State { get; set; }
		internal UInt64 DataUpload { get; set; }
		internal UInt64 DataDownload { get; set; }
		
		internal Connection()
		{
			this.DataDownload = 0;
			this.DataUpload = 0;
			this.State = JalnetiaConnectionState.Disconnected;
		}
	}
}
