/*
 * One adapter from CliGetAdaptersInfo: index, name, description, numeric type and MAC address
 * bytes.
 */
using System;

namespace Galrotro.Base.Contracts
{
    public interface IWin32IpAdapterInfo
    {
        Int64 Index { get; }
        string AdapterName { get; }
        string Description { get; }
        Int32 Type { get; }
        byte[] MacAddress { get; }
    }
}
