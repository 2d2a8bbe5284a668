using System;
using System.Collections.Generic;
using CommonObjects.Level0;
using Galrotro.Jalnetia.Quickstartsdk.Galvorio;

namespace Galrotro.Jalnetia.Quickstartsdk.Internal
{
	/// <summary> Defines RNDIS network requests.
	/// </summary>
	/// <remarks>
	/// See QuickStart documentation: RNDIS Command Set, Chapter 6.3 Network.
	/// </remarks>
	interface IRndisNetworkHandler
	{
		/// <summary>
		/// Raised when the current network data changes.
		/// </summary>
		event EventHandler DataChanged;
		QsCurrentNetworkData GetCurrentNetwork();
		GalvorioTrafficStatistics GetNetworkStatistics();
		/// <summary>
		/// Can return null when the device lists no networks.
		/// </summary>
		List<NetworkDescription> GetPlmnList();
	}
}
