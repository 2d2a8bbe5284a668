/*
 * Maps an adapter's interface index to its name, as CliGetInterfaceInfo lists them.
 */
using System;

namespace Galrotro.Base.Contracts
{
    public interface IWin32IpAdapterIndexMap
    {
        Int64 Index { get; }
        string Name { get; }
    }
}
