/*
 * Carries the location area code and cell, both as strings, for a LocationChanged event.
 */
namespace Galrotro.DeviceAccess.Contracts
{
	/// <summary>
	/// Event arguments for <see cref="IMobileDeviceAccessExtras.LocationChanged"/>.
	/// </summary>
  public class LocationChangedEventArgs : TickCountEventArgs
	{
    public string Lac { get; private set; }
    public string Cell { get; private set; }
    /// <summary>
    /// The only constructor, so the tick count must always be supplied.
    /// </summary>
    public LocationChangedEventArgs (long tickCount, string lac, string cell)
			: base (tickCount)
		{
      Lac = lac;
      Cell = cell;
    }
	}
}
