/*
 * Memory location flags. All is 33279 (0x81FF), which holds Sim through Fixed plus bit 0x8000, but
 * not Broadcast, Status, Terminal or Any.
 */
using System;

namespace QUALALIA.ConnectionServices.InterfaceWrapper.WwanWrapper
{
    [Flags]
    public enum WanDevMem
    {
        All = 33279,
        Any = 16384,
        Terminal = 2048,
        Status = 1024,
        Broadcast = 512,
        Fixed = 256,
        Own = 128,
        Emergency = 64,
        Service = 32,
        LastRecvd = 16,
        LastMissed = 8,
        LastDialed = 4,
        Device = 2,
        Sim = 1,
        None = 0
    }
}
