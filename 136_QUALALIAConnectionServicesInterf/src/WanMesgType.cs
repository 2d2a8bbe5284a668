/*
 * Message type flags; Sms 1, Email 2 and Status 4 combine, and Unknown is zero.
 */
using System;

namespace QUALALIA.ConnectionServices.InterfaceWrapper.WwanWrapper
{
    [Flags]
    public enum WanMesgType
    {
        Email = 2,
        Sms = 1,
        Status = 4,
        Unknown = 0,
    }
}
