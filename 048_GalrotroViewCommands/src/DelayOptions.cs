/*
 * Declares eleven delay choices, N0 to N10, with implicit values 0 to 10.
 */
namespace Galrotro.View.Commands
{
    /// <summary>
    /// Delay options
    /// </summary>
    internal enum DelayOptions
    {
        N0,
        N1,
        N2,
        N3,
        N4,
        N5,
        N6,
        N7,
        N8,
        N9,
        N10
    }
}
