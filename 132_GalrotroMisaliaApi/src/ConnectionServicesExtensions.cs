using Galrotro.Data;
using Galrotro.MisaliaApi.Contracts;

namespace Galrotro.MisaliaApi
{
    /// <summary>
    /// The request for an API object that MisaliaApi.GetAbcApi makes of the program's local API: the local API (083's
    /// ConnectionServices) serves no such objects, so none is given.
    /// </summary>
    internal static class ConnectionServicesExtensions
    {
        internal static IMisaliaApi GetMisaliaApi(this IConnectionServices services, MisaliaApiType type, string key, bool create)
        {
            MisaliaApi.Log("GetMisaliaApi: the program serves no {0} API", type);
            return null;
        }
    }
}
