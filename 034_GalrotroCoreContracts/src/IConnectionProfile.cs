/*
 * Read-only profile view with a name, an AutoVpn flag and a validity flag.
 */
namespace Galrotro.Core.Contracts
{
    public interface IConnectionProfile
    {
        string Name { get; }
        bool AutoVpn { get; }
        bool IsValidObject { get; }
    }
}
