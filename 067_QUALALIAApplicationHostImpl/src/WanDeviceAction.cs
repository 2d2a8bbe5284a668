/*
 * Combinable flags for pending WAN device actions; Model calls a DeviceEntry's doActions only when
 * its Action is not none.
 */
using System;

namespace QUALALIA.ApplicationHost.Impl
{
    [Flags]
    internal enum WanDeviceAction
    {
        none                = 0,
        remove              = 0x01,
        setPreferredBearer  = 0x02,
        setConnectivity     = 0x04,
        setOnExit           = 0x08,
        setOnStart          = 0x10
    }
}
