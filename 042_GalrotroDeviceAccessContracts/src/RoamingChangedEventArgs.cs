/*
 * Carries the new roaming state for a RoamingChanged event, with the tick count kept by the base
 * class.
 */
namespace Galrotro.DeviceAccess.Contracts
{
  /// <summary>
  /// Event arguments for <see cref="IMobileDeviceAccessExtras.RoamingChanged"/>.
  /// </summary>
  public class RoamingChangedEventArgs : TickCountEventArgs
  {
    public bool CurrentRoaming { get; private set; }
    /// <summary>
    /// Relies on the base class's parameterless constructor for the tick count, unlike the overload
    /// below, which forwards one.
    /// </summary>
    public RoamingChangedEventArgs (bool currentRoaming) { CurrentRoaming = currentRoaming; }
    public RoamingChangedEventArgs (long tickCount, bool currentRoaming)
      : base (tickCount) { CurrentRoaming = currentRoaming; }
  }
}
