/*
 * Bit flags for list edges; Any is 0, and AtTop and AtBottom alias First and Last.
 */
using System;

namespace Galrotro.Contracts.Common
{
    [Flags]
    public enum ListPosition
    {
        Any = 0,
        First = 1,
        Last = 2,

        // Names the commands use
        AtTop = First,
        AtBottom = Last,
    }
}
