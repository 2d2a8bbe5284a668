/*
 * Holds the contracts revision number as a compile-time string constant.
 */
using System;

namespace Galrotro.Jalnetia.Versions
{
    internal class ContractsRevisionVersion
    {
        internal const string Version = "50944";
    }
}
