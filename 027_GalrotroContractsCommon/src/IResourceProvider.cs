/*
 * Fetches a named resource as whatever type the caller supplies as T.
 */
namespace Galrotro.Contracts.Common
{
    public interface IResourceProvider
    {
        T GetResource<T>(string resource);
    }
}
