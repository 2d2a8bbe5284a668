using System.Runtime.InteropServices;
using Galrotro.Data;

namespace Galrotro.Platform
{
    /// <summary>
    /// ConnectionServicesFactoryDef
    /// </summary>
    [ComVisible(false)]
    public abstract class ConnectionServicesFactoryDef : System.MarshalByRefObject
    {
        /// <summary>
        /// CreateConnectionServices
        /// </summary>
        /// <returns>ConnectionServices.</returns>
        public abstract IConnectionServices CreateConnectionServices();
    }
}
