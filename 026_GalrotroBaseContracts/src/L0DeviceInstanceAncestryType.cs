/*
 * Ancestry kinds numbered Unknown 0 through TwiceUp 4; Parent is an alias for OnceUp, which is 2.
 */
namespace Galrotro.Base.Contracts
{
    public enum L0DeviceInstanceAncestryType
    {
        Unknown,
        None,
        OnceUp,
        Fake,
        TwiceUp,

        // Names the core/GUI use
        Parent = OnceUp,
    }
}
