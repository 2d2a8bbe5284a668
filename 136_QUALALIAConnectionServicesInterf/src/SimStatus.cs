/*
 * SIM state as bit flags, so one value can hold several conditions, such as Pin1LockEnabled with
 * Pin1Required (2 | 4 = 6); Illegal is zero.
 */
using System;

namespace QUALALIA.ConnectionServices.InterfaceWrapper.WwanWrapper
{
    [Flags]
    public enum SimStatus
    {
        NotEquip = 32768,
        Unknown = 16384,
        Puk2PermBlocked = 1024,
        Puk1PermBlocked = 512,
        Other = 256,
        Puk2Required = 64,
        Pin2Required = 32,
        Pin2LockEnabled = 16,
        Puk1Required = 8,
        Pin1Required = 4,
        Pin1LockEnabled = 2,
        Ready = 1,
        Illegal = 0,
    }
}
