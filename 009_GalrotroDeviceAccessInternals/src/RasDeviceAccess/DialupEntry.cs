using Galrotro.Base.Contracts;
using Galrotro.DeviceAccess.Contracts;

namespace Galrotro.DeviceAccess.Internals.RasDeviceAccess
{
  /// <summary>
  /// This static class provides dailup entry handling.
  /// </summary>
  internal static class DialupEntry
  {
    /// <summary>
    /// Gets or sets the RAS entry.
    /// </summary>
    /// <value>The RAS entry.</value>
    internal static IWin32Rasentry RasEntry { get; set; }

    /// <summary>
    /// Gets or sets the dialup entry prefix.
    /// </summary>
    /// <value>The prefix.</value>
    internal static string Prefix { get; set; }

    /// <summary>
    /// Gets or sets the dialup entry name.
    /// </summary>
    /// <value>The name.</value>
    internal static string EntryName { get; set; }
  }  // class DialupEntry
}  // namespace Galrotro.DeviceAccess.Internals.RasDeviceAccess
