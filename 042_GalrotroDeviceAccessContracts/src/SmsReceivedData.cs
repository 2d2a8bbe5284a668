/*
 * Holds a start time, an IMSI string and a device GUID for an SmsReceived notification; it has no
 * tick count.
 */
using System;

namespace Galrotro.DeviceAccess.Contracts
{
	/// <summary>
	/// Just contains data.
	/// </summary>
	public class SmsReceivedData
  {
    public DateTime Start { get; private set; }
    public string Imsi { get; private set; }
    public Guid Device { get; private set; }
    public SmsReceivedData (DateTime start, string imsi, Guid device) { Start = start; Imsi = imsi; Device = device; }
	}
}
