using System;
using Galrotro.DeviceAccess.Contracts;

namespace Galrotro.DeviceAccess.Internals.NetworkAdapterAwareness
{
  /// <summary>
  /// This is a fixed pair of interface index and adapter GUID produced by NetworkAdapterAwareness.
  /// No value equality is defined here, so two instances for the same adapter compare as different
  /// objects.
  /// </summary>
  internal class NetworkAdapterInfo : IL1NetworkAdapterInfo
  {
    /// <summary>
    /// Gets the adapter index.
    /// </summary>
    /// <value>The adapter index.</value>
    public long Index { get; private set; }

    /// <summary>
    /// Gets the adapter ID (GUID).
    /// </summary>
    /// <value>The adapter ID (GUID).</value>
    public Guid UniqueId { get; private set; }

    /// <summary>
    /// Initializes a new instance of the <see cref="NetworkAdapterInfo" /> class.
    /// </summary>
    /// <param name="index">The index.</param>
    /// <param name="uniqueId">The unique id.</param>
    internal NetworkAdapterInfo(long index, Guid uniqueId)
    {
      Index = index;
      UniqueId = uniqueId;
    }  // NetworkAdapterInfo
  }
}
