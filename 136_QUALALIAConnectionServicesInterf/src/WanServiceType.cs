/*
 * Same bit layout as ServiceType, plus Unknown = 0, so here a zero value has a name. A cast
 * between the two enums keeps each bit's meaning, because every shared name uses the same value.
 */
using System;

namespace QUALALIA.ConnectionServices.InterfaceWrapper.WwanWrapper
{
    [Flags]
    public enum WanServiceType
    {
        Lte = 33554432,
        HspaDc = 16777216,
        Foma = 2097152,
        Phs = 1048576,
        HspaPlus = 524288,
        Hsupa = 262144,
        Hsdpa = 131072,
        Umts = 65536,
        EvdoReva = 16384,
        Iota = 8192,
        EvDv = 4096,
        EvDo = 2048,
        _1xRtt = 1024,
        Qnc = 512,
        Cdma = 256,
        Edge = 64,
        Gprs = 32,
        Gsm = 16,
        BestEffort = 8,
        Circuit = 4,
        Packet = 2,
        None = 1,
        Unknown = 0
    }
}
