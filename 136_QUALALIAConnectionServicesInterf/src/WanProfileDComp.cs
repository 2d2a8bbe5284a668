/*
 * Data compression flags; CompMax is 3, the OR of Default and V42bis, and it does not include V44
 * (4).
 */
using System;

namespace QUALALIA.ConnectionServices.InterfaceWrapper.WwanWrapper
{
    [Flags]
    public enum WanProfileDComp
    {
        CompMax = 3,
        V44 = 4,
        V42bis = 2,
        Default = 1,
        Off = 0,
        NotSupported = 0
    }
}
