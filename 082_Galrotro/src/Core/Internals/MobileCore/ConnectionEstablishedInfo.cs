using Galrotro.Data;

namespace Galrotro.Core.Internals.MobileCore
{
	/// <summary>
	/// Connection established info.
	/// </summary>
	internal class ConnectionEstablishedInfo
	{
		/// <summary>
		/// Gets the tick count.
		/// </summary>
		/// <value>The tick count.</value>
		internal long TickCount { get; private set; }

		/// <summary>
		/// Gets a value indicating whether this <see cref="T:Galrotro.Core.Internals.MobileCore.ConnectionEstablishedInfo"/> roaming.
		/// </summary>
		/// <value><c>true</c> if roaming; otherwise, <c>false</c>.</value>
		internal bool Roaming { get; private set; }

		/// <summary>
		/// Gets the type of the connection.
		/// </summary>
		/// <value>The type of the connection.</value>
		internal ConnectionType ConnectionType { get; private set; }

		/// <summary>
		/// Gets the carrier id.
		/// </summary>
		/// <value>The carrier id.</value>
		internal int CarrierId { get; private set; }

		/// <summary>
		/// Gets the lac.
		/// </summary>
		/// <value>The lac.</value>
		internal string Lac { get; private set; }

		/// <summary>
		/// Gets the cell.
		/// </summary>
		/// <value>The cell.</value>
		internal string Cell { get; private set; }

		/// <summary>
		/// Initializes a new instance of the <see cref="ConnectionEstablishedInfo"/> class.
		/// </summary>
		/// <param name="tickCount">Active time.</param>
		/// <param name="connectionType">User-selected connection type.</param>
		/// <param name="roaming">Roaming indicator.</param>
		/// <param name="carrierId">Current operator.</param>
		/// <param name="lac">Location.</param>
		/// <param name="cell">Cell id.</param>
		internal ConnectionEstablishedInfo(long tickCount, ConnectionType connectionType, bool roaming, int carrierId, string lac, string cell)
		{
			// The tick value is passed unchanged to StatisticData.ReportConnected, which treats it
			// as milliseconds and clamps it so it never goes back before the last event tick seen.
			TickCount = tickCount;
			ConnectionType = connectionType;
			Roaming = roaming;
			CarrierId = carrierId;
			// Lac and cell are stored as given. Whether they reach reporting is decided later by
			// the profile's LAC and Cell flags, which swap in Reporting.NotAvailable.
			Lac = lac;
			Cell = cell;
		}
	}
}
