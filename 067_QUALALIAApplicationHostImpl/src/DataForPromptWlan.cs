/*
 * Builds prompt data for a WLAN connection. It sets the bearer type and its label only when the
 * connection states a preference, and records whether the profile connects automatically. It then
 * looks up the bearer's service and sets the network.
 */
using Galrotro.Data;
using Galrotro.Contracts.Adapter;
using Galrotro.Contracts.Common;
using Galrotro.Core.Contracts;

namespace QUALALIA.ApplicationHost.Impl
{
    internal class DataForPromptWlan : DataForPromptBase
    {
        internal DataForPromptWlan(IL2WlanConnection wlanConnection, IServiceManager serviceManager)
            : base()
        {
            if (wlanConnection.Preferred.HasValue)
            {
                this.TypeOfBearer = wlanConnection.Preferred.Value ? RankModuleType.WLan : RankModuleType.WLan_Preferred;
                this.BearerString = new RankModuleTypeDisplayNameConverter().Convert(this.TypeOfBearer);
            }

            if (wlanConnection.ProfileMode.HasValue)
            {
                this.WinConnectAutomatically = wlanConnection.ProfileMode.Value == L2WlanConnectionProfileMode.Enabled;
            }

            // This lookup must follow the bearer type step, because it uses that type. When
            // Preferred has no value, the type is whatever the base constructor left. A service
            // that is not a RadioService gives null.
            this.Service = serviceManager[this.TypeOfBearer] as RadioService;

            this.SetNetwork(wlanConnection);            
        }	  
    }
}
