/*
 * Item that stores itself with Save and restores itself with Load.
 */
namespace Galrotro.Contracts.Common
{
    public interface IMagicItem
    {
        void Save();
        void Load();
    }
}
