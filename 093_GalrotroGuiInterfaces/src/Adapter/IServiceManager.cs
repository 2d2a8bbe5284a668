/*
 * Contract for the object that holds the GUI's connection services. Services are looked up by
 * bearer through the indexer, or fetched as the full list or the enabled set. It picks the
 * connected and the preferred service, applies network restrictions and handles suspend and
 * hibernate. It raises events when a service state, roaming or the main view changes.
 */
using System;
using System.Collections.Generic;
using Galrotro.Data;
using Galrotro.Gui.Interfaces.Common;

namespace Galrotro.Gui.Interfaces.Adapter
{
    public interface IServiceManager
    {
        IService this[Galrotro.Data.RankModuleType bearer] { get; }
        IList<IService> GetAllServices();
        IEnumerable<IService> EnabledServices { get; }
        RankModuleType SelectableRankModuleTypes { get; }
        bool HasServiceOf(RankModuleType bearer);
        bool HasServiceOf(ServiceType type);
        void UpdateStatusViewSetPreferredService();
        void SetNetworkRestriction();
        IService GetConnectedService();
        event Action UpdateMainView;
        void AfterHibernate();
        event Action<IService> ServiceStateChanged;
        bool Roaming { get; }
        event Action<bool> RoamingChanged;
        event Action OnSetViewAvailableMobileToolEnabled;
        bool HandlePowerSuspend();
        void UpdateNotificationMenu(State state);
        IService GetPreferredService();
    }
}
