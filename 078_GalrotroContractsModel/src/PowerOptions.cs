/*
 * Power behaviour flags that combine, since each value is a separate bit: EnableOnStart |
 * Invisible is 0x5.
 */
namespace Galrotro.Contracts.Model
{
    [System.Flags]
    public enum PowerOptions
    {
        EnableOnStart = 0x1,
        DisableOnExit = 0x2,
        Invisible = 0x4
    }
}
