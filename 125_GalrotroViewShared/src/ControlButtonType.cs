/*
 * Bit flags for dialog buttons, combinable with |; OK aliases Ok.
 */
using System;
namespace Galrotro.View.Shared
{
    [Flags]
    public enum ControlButtonType
    {
        None = 0,
        Ok = 1,
        Cancel = 2,
        Close = 4,

        // Names the GUI uses
        OK = Ok,
    }
}
