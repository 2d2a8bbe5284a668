/*
 * Reports IP version support separately for WWAN and WLAN.
 */
using System;

namespace Galrotro.Core.Contracts
{
    [System.CLSCompliant(false)]
    public interface IL2SessionManager
    {
        IPVersionSupport GetWwanConnectivity();

        IPVersionSupport GetWlanConnectivity();
    }
}
