/*
 * Power state flags where Unknown and NotSupported are both zero, so HasFlag(Unknown) is true for
 * every value.
 */
using System;

namespace QUALALIA.ConnectionServices.InterfaceWrapper.WwanWrapper
{
    [Flags]
    public enum WanDevPowerLevel
    {
        NotReady = 8192,
        Unknown = 0,
        NotSupported = 0,
        HardwareOff = 32768,
        UnsupportedState = 16384,
        RadioOff = 16,
        RxRfOff = 8,
        TxRfOff = 4,
        FullPower = 2,
        MinPower = 1
    }
}
