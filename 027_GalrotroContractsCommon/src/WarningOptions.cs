/*
 * Warning bit flags; None is 0, so combinations of the three flags range from 0 to 7.
 */
using System;

namespace Galrotro.Contracts.Common
{
    [Flags]
    public enum WarningOptions
    {
        WarnBefore = 0x01, // 1
        WarnExceeded = 0x02, // 2
        AdviceUsage = 0x04, // 4
        None = 0x00
    }
}
