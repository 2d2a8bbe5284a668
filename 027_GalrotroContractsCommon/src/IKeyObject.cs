/*
 * Anything identified by a read-only string Key; ITool also implements it.
 */
namespace Galrotro.Contracts.Common
{
    public interface IKeyObject
    {
        string Key { get; }
    }
}
