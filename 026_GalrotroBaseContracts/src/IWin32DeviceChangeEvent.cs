/*
 * One device change: its Win32Dbt type and the header data, which may be one of the more specific
 * broadcast interfaces.
 */
using System;

namespace Galrotro.Base.Contracts
{
    public interface IWin32DeviceChangeEvent
    {
        Win32Dbt Type { get; }
        IWin32DevBroadcastHdr Data { get; }
    }
}
