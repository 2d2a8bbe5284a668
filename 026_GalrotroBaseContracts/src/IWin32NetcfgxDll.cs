/*
 * Network configuration calls keyed by interface GUID: reading whether IPv6 is enabled, setting
 * it, and moving the RNDIS binding path for an interface.
 */
using System;

namespace Galrotro.Base.Contracts
{
    public interface IWin32NetCfgBinding
    {
        bool RndisMoveAfter(Guid interfaceId);
    }

    public interface IWin32NetcfgxDll
    {
        bool IsIpSixEnabled(Guid interfaceId, out bool enabled);
        bool ConfigureIpSix(Guid interfaceId, bool enable);
    }
}
