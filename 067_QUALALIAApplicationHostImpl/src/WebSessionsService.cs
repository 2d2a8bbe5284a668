using Galrotro.Core.Contracts;
using Galrotro.Data;
using Galrotro.DataAccessor;
using Galrotro.Gui.Interfaces.Common;
using Galrotro.Gui.Interfaces.Model;
using Galrotro.Resources;
using AccountType = Galrotro.Data.AccountType;

namespace QUALALIA.ApplicationHost.Impl
{
    /// <summary>
    /// WebSessionsServie class is used internally.
    /// </summary>
    internal class WebSessionsService : MobileConService, IMobileService
    {
        /// <summary>
        /// The Account property returns the Account type of the service.
        /// <value>The account type of the WebSessions service.</value>
        /// </summary>
        protected internal override AccountType Account
        {
            get
            {
                return AccountType.WebGen;
            }
        }

        /// <summary>
        /// A constructor required by Service Manager of implementing web session connection service. 
        /// </summary>
        public WebSessionsService(ServiceManager serviceManager, IL2CoreGuiSeparation coreGuiSeparation, IL2MobileCore mobileCore)
            : base(serviceManager, coreGuiSeparation, mobileCore)
        {
        }

        /// <summary>
        /// This function initializes the rank of the service in module level,
        /// the service type and the bearer type.
        /// </summary>
        protected override void Initialize()
        {
            bearerType = RankModuleType.ConWeb;
            ServiceType = ServiceType.Internet;
            // The CSD service is this service's twin; linking both directions lets each refer to
            // the other.
            twinService = (MobileConService)ServiceManager[RankModuleType.ConCsd];

            if (twinService != null)
            {
                twinService.SetTwinService(this);
            }
        }

        /// <summary>
        /// This function sets the bearer display name, i.e. "Web Session" and
        /// adds it to the ConnectedService::BearerTypeDisplayName property. 
        /// </summary>
        protected override void SetBearerDisplayName()
        {
            BearerTypeDisplayName = OpcoSettings.Profile.DisplayNames.WebSessionsName;
        }

        protected override void SetRoamI13yMenu(ConnectionData serviceData)
        {
            // The roaming menu is only set up here when there is no CSD twin; otherwise this
            // override does nothing.
            if (null == twinService)
            {
                base.SetRoamI13yMenu(serviceData);
            }
        }
    }
}
