/*
 * Holds an adapter index and name, set once by the internal constructor and exposed read-only
 * through the IWin32IpAdapterIndexMap interface.
 */
namespace Galrotro.DeviceAccess.Internals
{
    using Galrotro.Base.Contracts;

    /// <summary>
    /// Wraps MacAdapterIndexMap as interface type IWin32IpAdapterIndexMap
    /// </summary>
    internal class IpAdapterIndexMap : IWin32IpAdapterIndexMap
    {
        public long Index { get; private set; }

        public string Name { get; private set; }

        internal IpAdapterIndexMap(long index, string name)
        {
            Index = index;
            Name = name;
        }
    }
}
