/*
 * Supplies the remoting setup with its connection services object, creating a new
 * ConnectionServices on each call.
 */
using Galrotro.Data;
using Galrotro.Platform;

namespace Galrotro.Core.Remoting
{
    public sealed class ConnectionServicesFactory : ConnectionServicesFactoryDef
    {
        public override IConnectionServices CreateConnectionServices()
        {
            return new ConnectionServices();
        }
    }
}
