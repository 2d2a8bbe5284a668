namespace Galrotro.Core.Interfaces
{
	/// <summary>
	/// A struct with public fields, so a copy made on assignment changes independently of the
	/// original.
	/// </summary>
	internal struct ThroughputSample
	{
		public uint Number;
		public long Timestamp;
		public long BytesReceived;
		public long BytesTransmitted;
	}
}
