using Galrotro.Data;
using Galrotro.DeviceAccess.Contracts;

namespace Galrotro.DeviceAccess.Legacy
{
    /// <summary>
    /// Base: delegate used to invoke a callback method to request that the operation must stop.
    /// </summary>
    internal delegate void AsyncCallbackEx(Request ar);
}
