/*
 * Bit flags naming the corners of a rectangle; All = 0x0F combines all four.
 */
using System;

namespace Galrotro.View.Shared
{
    [Flags]
    public enum RoundEdgeLocation
    {
        TopLeft          = 0x0001,
        TopRight         = 0x0002,
        BottomLeft       = 0x0004,
        BottomRight      = 0x0008,
        All              = 0x000F
    }
}
