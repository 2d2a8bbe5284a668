/*
 * Profile property flags, one bit each from NdisConnection (1) to NdisRasEntrySupported (8); None
 * is zero.
 */
using System;

namespace QUALALIA.ConnectionServices.InterfaceWrapper.WwanWrapper
{
    [Flags]
    public enum WanProfileProperties
    {
        NdisRasEntrySupported = 8,
        RasEntrySupported = 4,
        RasConnection = 2,
        NdisConnection = 1,
        None = 0
    }
}
