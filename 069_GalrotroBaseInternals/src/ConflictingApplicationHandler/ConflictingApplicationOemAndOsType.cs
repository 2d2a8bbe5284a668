/*
 * Two internal enumerations name PC makers and Windows releases by fixed integer values.
 */
using Galrotro.Base.Contracts;
using Galrotro.DataAccessor;
using Galrotro.LogEngine;

namespace Galrotro.Base.Internals.ConflictingApplicationHandler
{
    // ----- internal -----

    internal enum ConflictingApplicationOemType
    {
        /// <summary>
        /// All is zero, so a field of this type that is never set reads as All.
        /// </summary>
        All = 0,
        Dell = 1,
        Lenovo = 2,
        Acer = 3,
        Hewlett = 4,
        Samsung = 5,
    }

    internal enum ConflictingApplicationOsType
    {
        All = 0,
        Windows7 = 1,
        Windows8 = 2,
        Windows10 = 3,
    }
}
