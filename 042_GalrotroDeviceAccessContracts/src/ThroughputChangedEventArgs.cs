using System;

namespace Galrotro.DeviceAccess.Contracts
{
	/// <summary>
	/// Event arguments for <see cref="IMobileDeviceAccessExtras.ThroughputChanged"/>.
	/// </summary>
	[CLSCompliant (false)]
	public class ThroughputChangedEventArgs : TickCountEventArgs
	{
		/// <summary>
		/// The number of octets received via the channel.
		/// </summary>
		public ulong ReceivedBytes { get; private set; }
		/// <summary>
		/// The number of octets transmitted via the channel.
		/// </summary>
    public ulong TransmittedBytes { get; private set; }
    /// <summary>
    /// Counters are unsigned 64-bit octet totals; the tick count is left to the base default here.
    /// </summary>
    public ThroughputChangedEventArgs (ulong receivedBytes, ulong transmittedBytes) { ReceivedBytes = receivedBytes; TransmittedBytes = transmittedBytes; }
    public ThroughputChangedEventArgs (long tickCount, ulong receivedBytes, ulong transmittedBytes)
			: base (tickCount)
		{
			ReceivedBytes = receivedBytes;
			TransmittedBytes = transmittedBytes;
		}
	}

  /// <summary>
  /// Raw sample of the counters; unlike the event args, its fields are public and mutable.
  /// </summary>
  [CLSCompliant (false)]
  public struct ThroughputSample
  {
    public ulong BytesReceived;
    public ulong BytesTransmitted;
    /// <summary>
    /// Number and Timestamp travel with the counters so two samples can be told apart and ordered.
    /// </summary>
    public uint Number;
    public long Timestamp;
  }
}
