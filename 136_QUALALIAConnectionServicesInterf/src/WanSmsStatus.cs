/*
 * SMS status flags; Error sits apart at bit 0x8000, far above StoDraft (32).
 */
using System;

namespace QUALALIA.ConnectionServices.InterfaceWrapper.WwanWrapper
{
    [Flags]
    public enum WanSmsStatus
    {
        StoDraft = 32,
        Incomplete = 16,
        StoUnsent = 8,
        StoSent = 4,
        RecUnread = 2,
        RecRead = 1,
        Error = 32768,
        Unknown = 0,
    }
}
