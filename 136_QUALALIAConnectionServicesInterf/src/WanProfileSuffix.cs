/*
 * Suffix mode flags; Default is 3, with both append bits set, and UseList is zero.
 */
using System;

namespace QUALALIA.ConnectionServices.InterfaceWrapper.WwanWrapper
{
    [Flags]
    public enum WanProfileSuffix
    {
        Default = 3,
        AppendParentPrimary = 2,
        AppendPrimary = 1,
        UseList = 0
    }
}
