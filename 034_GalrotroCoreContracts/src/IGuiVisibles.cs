/*
 * Looks up an IGuiVisible by name through a string indexer.
 */
namespace Galrotro.Core.Contracts
{
    public interface IGuiVisibles
    {
        #region properties

        IGuiVisible this[string name] { get; }

        #endregion
    }
}
