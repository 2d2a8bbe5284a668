/*
 * WLAN connection view that extends IL2Connection with signal quality in two forms, security and
 * connection type. Preferred and ProfileMode are nullable here, although they are non-null on
 * IL2WlanConnectionProfile.
 */
using Galrotro.Data;

namespace Galrotro.Core.Contracts
{
	public interface IL2WlanConnection : IL2Connection
	{
		#region properties

		IL2WlanConnectionProfile Profile { get; }

		int SignalQualityInPercent { get; }

		SignalStrength SignalQualityInFiveBars { get; }

		bool SecurityEnabled { get; }

		L2WlanConnectionType ConnectionType { get; }

		bool HasProfile { get; }

		bool? Preferred { get; }

		L2WlanConnectionProfileMode? ProfileMode { get; }

		bool ConnectionIsEstablished { get; }

		#endregion
	}
}
