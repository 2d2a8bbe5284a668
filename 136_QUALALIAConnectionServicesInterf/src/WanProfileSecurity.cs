/*
 * Authentication flags; SingleType uses the sign bit (int.MinValue), and Max is 5, equal to Pap |
 * Chap.
 */
using System;

namespace QUALALIA.ConnectionServices.InterfaceWrapper.WwanWrapper
{
    [Flags]
    public enum WanProfileSecurity
    {
        Max = 5,
        SingleType = -2147483648,
        Mschap2 = 16,
        Mschap = 8,
        Chap = 4,
        Spap = 2,
        Pap = 1,
        Default = 0,
        Unknown = 0
    }
}
