/*
 * One active connection from CliRasEnumConnections: its handle and entry name.
 */
using System;

namespace Galrotro.Base.Contracts
{
    public interface IWin32Rasconn
    {
        IntPtr Handle { get; }
        string EntryName { get; }
    }
}
