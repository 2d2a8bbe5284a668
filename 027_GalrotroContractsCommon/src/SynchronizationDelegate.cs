/*
 * Generic callback that takes one parameter of type T and returns nothing.
 */
namespace Galrotro.Contracts.Common
{
    public delegate void SynchronizationDelegate<T>(T parameter);
}
