/*
 * Fills prompt data for a WWAN connection: the web-session flag picks the bearer type and its
 * display name, that type selects the radio service, and SetNetwork then names the network.
 */
using Galrotro.Contracts.Adapter;
using Galrotro.Core.Contracts;
using Galrotro.Data;

namespace QUALALIA.ApplicationHost.Impl
{
    internal class DataForPromptWwan : DataForPromptBase
    {
        internal DataForPromptWwan(IL2WwanConnection wwanConnection, IServiceManager serviceManager)
        {
            bool? isWebSession = wwanConnection.IsWebSession;
            // With no web-session value, TypeOfBearer keeps its default and BearerString stays
            // null, but the service lookup below still uses that default.
            if (isWebSession.HasValue)
            {
                TypeOfBearer = isWebSession.Value ? RankModuleType.DataBuyWeb : RankModuleType.DataBuyCli;
                BearerString = new RankModuleTypeDisplayNameConverter().Convert(this.TypeOfBearer);
            }

            // Service has to be set before SetNetwork, which falls back to its network.
            Service = serviceManager[TypeOfBearer] as RadioService;
            SetNetwork(wwanConnection);
        }
    }
}
