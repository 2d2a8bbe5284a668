/*
 * Contract with parameterless Save and Load methods.
 */
namespace Galrotro.Gui.Interfaces.Common
{
    public interface IMagicItem
    {
        void Save();
        void Load();
    }
}
