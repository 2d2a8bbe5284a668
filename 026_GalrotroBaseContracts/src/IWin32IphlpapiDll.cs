/*
 * Wraps IP Helper calls for routes, adapters and interfaces. Every call returns a bool for
 * success. Single results come back in out parameters, and tables go into caller-supplied lists.
 */
using System;
using System.Collections.Generic;

namespace Galrotro.Base.Contracts
{
    public interface IWin32IphlpapiDll
    {
        /// <summary>
        /// Create, set and delete each take a whole forward row, not separate route fields.
        /// </summary>
        bool CliCreateIpForwardEntry(IWin32MibIpforwardrow route);
        bool CliDeleteIpForwardEntry(IWin32MibIpforwardrow route);
        bool CliGetAdapterIndex(string adapterName, out Int64 ifIndex);
        bool CliGetAdaptersInfo(IList<IWin32IpAdapterInfo> adapterList);
        bool CliGetIfEntry(Int64 index, out IWin32MibIfrow interfaceEntry);
        /// <summary>
        /// The order flag asks the native call for a sorted table.
        /// </summary>
        bool CliGetIfTable(bool order, IList<IWin32MibIfrow> interfaceTable);
        bool CliGetInterfaceInfo(IList<IWin32IpAdapterIndexMap> adapterList);
        bool CliGetIpForwardTable(bool order, IList<IWin32MibIpforwardrow> forwardTable);
        bool CliSetIpForwardEntry(IWin32MibIpforwardrow route);
    }
}
