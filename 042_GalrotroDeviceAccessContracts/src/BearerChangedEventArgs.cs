/*
 * Carries the connection type of the current bearer for a BearerChanged event, along with the tick
 * count kept by the TickCountEventArgs base class.
 */
using Galrotro.Data;

namespace Galrotro.DeviceAccess.Contracts
{
	/// <summary>
	/// Event arguments for <see cref="IMobileDeviceAccessExtras.BearerChanged"/>.
	/// </summary>
	public class BearerChangedEventArgs : TickCountEventArgs
	{
		public ConnectionType CurrentBearer { get; private set; }
    /// <summary>
    /// Leaves the tick count to the base class's parameterless constructor, while the overload
    /// below passes the caller's tick count.
    /// </summary>
    public BearerChangedEventArgs (ConnectionType currentBearer) { CurrentBearer = currentBearer; }
    public BearerChangedEventArgs (long tickCount, ConnectionType currentBearer)
			: base (tickCount)
		{
			CurrentBearer = currentBearer;
		}
	}
}
