/*
 * Flag values for a PIN change, combined bitwise; None is zero.
 */
using System;

namespace Galrotro.Contracts.Model
{
    [Flags]
    public enum ChangePinOptions : int
    {
        None = 0,
        Pin1 = 1,
        Invisible = 4,
    }
}
