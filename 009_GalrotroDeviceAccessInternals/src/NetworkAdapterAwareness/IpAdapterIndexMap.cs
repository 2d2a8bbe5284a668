using System;
using Galrotro.Base.Contracts;

namespace Galrotro.DeviceAccess.Internals.NetworkAdapterAwareness
{
  /// <summary>
  /// Class managing adapter name to index mapping.
  /// </summary>
  internal class IpAdapterIndexMap : IWin32IpAdapterIndexMap
  {
    /// <summary>
    /// Gets the index.
    /// </summary>
    /// <value>The index.</value>
    public long Index { get; private set; }

    /// <summary>
    /// Gets the name.
    /// </summary>
    /// <value>The name.</value>
    public string Name { get; private set; }

    /// <summary>
    /// Initializes a new instance of the <see cref="IpAdapterIndexMap"/> class.
    /// </summary>
    /// <param name="index">The index.</param>
    /// <param name="name">The name.</param>
    internal IpAdapterIndexMap(long index, string name)
    {
      // The name is stored exactly as given; NetworkAdapterAwareness passes it upper-cased so that
      // its equality and Contains checks match. Both values are fixed after construction.
      Index = index;
      Name  = name;
    }  // IpAdapterIndexMap
  }  // class IpAdapterIndexMap
}  // namespace Galrotro.DeviceAccess.Internals.NetworkAdapterAwareness
