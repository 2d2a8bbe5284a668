/*
 * Builds prompt data for a LAN bearer. It takes the network from the LAN service when the service
 * manager has one, otherwise an empty string. It leaves Service null and sets the bearer type and
 * its display name.
 */
using Galrotro.Data;
using Galrotro.Contracts.Adapter;
using Galrotro.Contracts.Common;
using Galrotro.Core.Contracts;

namespace QUALALIA.ApplicationHost.Impl
{
    internal class DataForPromptLan : DataForPromptBase
    {
        internal DataForPromptLan(IL2LanConnection lanConnection, IServiceManager serviceManager)
            : base()
        {
            var lanService = serviceManager[RankModuleType.Lan];

            this.Network = lanService != null ? lanService.Network : string.Empty;
            this.Service = null;
            this.TypeOfBearer = RankModuleType.Lan;
            this.BearerString = new RankModuleTypeDisplayNameConverter().Convert(this.TypeOfBearer);
        }
    }
}
