/*
 * A WWAN manager with explicit initialization, a query that fills a list with connections, a
 * nullable roaming flag and a flag for a device plugged in before start.
 */
namespace Galrotro.Core.Interfaces
{
	using System.Collections.Generic;
    using Galrotro.Core.Contracts;
	

	internal interface IWwanManager
	{
		void GetConnections(IList<IWwanConnection> connections);

		void Initialize();
		bool IsInitialized { get; }

		bool? IsRoaming { get; }
		bool DevicePluggedInBeforeMisaliaStart { get; }
    }
}
