/*
 * Generic lookup that returns an instance chosen only by the requested type T.
 */
namespace Galrotro.Core.Contracts
{
    public interface ICoreInstanceProvider
    {
        #region methods

        T GetInstanceOf<T>();

        #endregion
    }
}
