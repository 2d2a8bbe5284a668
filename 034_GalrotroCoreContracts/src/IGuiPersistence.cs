/*
 * Stores screen positions by screen name. ReadLocation takes ref coordinates, so the caller's
 * default values stay in place unless the implementation overwrites them.
 */
namespace Galrotro.Core.Contracts
{
    public interface IGuiPersistence
    {
        void ReadLocation(string screenName, ref int x, ref int y);

        void SaveLocation(string screenName, int x, int y);
    }
}
