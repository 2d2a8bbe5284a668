/*
 * DNS registration flags; Default is 3, Full and Domain combined.
 */
using System;

namespace QUALALIA.ConnectionServices.InterfaceWrapper.WwanWrapper
{
    [Flags]
    public enum WanProfileDnsReg
    {
        Default = 3,
        Full = 1,
        None = 0,
        Domain = 2
    }
}
