/*
 * Serializable three-state value, hidden from COM, with fixed values 0, 1 and 2.
 */
using System;
using System.Runtime.InteropServices;

namespace Galrotro.Base.Contracts
{
    [Serializable, ComVisible(false)]
    public enum L0NoYesLocked
    {
        No = 0,
        Yes = 1,
        Locked = 2,
    }
}
