/*
 * One interface table row: index, interface type, speed, operational status, bytes in and out, and
 * description.
 */
using System;

namespace Galrotro.Base.Contracts
{
    public interface IWin32MibIfrow
    {
        Int64 Index { get; }
        Win32IfType Type { get; }
        Int64 Speed { get; }
        Win32IfOperStatus OperStatus { get; }
        Int64 InOctets { get; }
        Int64 OutOctets { get; }
        string Description { get; }
    }
}
