/*
 * Lists device instance ids for a class GUID and an enumerator, filtered by Win32Digcf flags, into
 * a caller-supplied list.
 */
using System;

namespace Galrotro.Base.Contracts
{
    public interface IWin32SetupapiDll
    {
        bool CliSetupDiGetClassDevs(Guid classGuid, string enumerator, Win32Digcf digcf, System.Collections.Generic.IList<string> deviceInstanceIds);
    }
}
