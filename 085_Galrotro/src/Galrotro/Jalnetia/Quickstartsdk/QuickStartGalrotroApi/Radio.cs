/*
 * Declares Radio, a two-state enumeration: Disabled or Enabled.
 */
namespace Galrotro.Jalnetia.Quickstartsdk.QuickStartGalrotroApi
{
    public enum Radio
    {
        Disabled,
        Enabled
    }
}
