/*
 * Anything identified by a read-only string Key.
 */
namespace Galrotro.Gui.Interfaces.Common
{
    public interface IKeyObject
    {
        string Key { get; }
    }
}
