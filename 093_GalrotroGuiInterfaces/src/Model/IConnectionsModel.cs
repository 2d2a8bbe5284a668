/*
 * Declares the model behind the connection settings: ranked bearer modules for home and roaming,
 * connection profiles, and service availability and state. Views change the module order, profiles
 * and roaming selection through its methods. Events report back changed connections, module lists,
 * profile lists, service states and roaming selection. It extends IModel, so it also reports
 * whether the function is enabled.
 */
using System;
using System.Collections.Generic;
using Galrotro.Base.Contracts;
using Galrotro.Gui.Interfaces.Common;

namespace Galrotro.Gui.Interfaces.Model
{
  public interface IConnectionsModel : IModel
  {
    void InitFromData();

    ///<summary>
    /// Notification that the connection states have changed
    ///</summary>
    event Action ConnectionsChanged;

    IEnumerable<IL0RankModule> RankModules { get; }

    IConnectionProfileContainer ProfileLists { get; }

    bool IsVpnConfigured { get; }

    event Action ModuleListChanged;

    void SwitchManageStatus(Data.RankModuleType bearer, bool manage);

    void SaveChanges(bool leaveSuspendMode);

    event Action<IService> ServiceStateChanged;

    RoamingSituation SelectedRoamingSituation { get; }

    event Action<Guid> ProfileListChanged;

    void SwitchHomeAbroad(RoamingSituation roamingSituation);

    Data.RankModuleType SelectableBearerTypes { get; }

    event Action SelectedRoamingSituationChanged;

    bool PriorisationLocked { get; set; }

    void ResetModuleList();

    /// <summary>
    /// Takes the new module order together with the roaming situation it applies to. This matches
    /// the separate RankModules4Home and RankModules4Roaming lists.
    /// </summary>
    void UpdateModuleList(IEnumerable<IL0RankModule> modules, RoamingSituation roamingSituation);

    IEnumerable<IL0RankModule> CurrentStateRankModules { get; }

    bool IsServiceAvailable(Data.ServiceType mode);

    void ViewAvailableNetworks(Data.ServiceType serviceType);

    IMobileConnectionProfile CreateMobileProfile(Data.RankModuleType bearerType);

    void DeleteProfile(IConnectionProfile profile);

    void SaveProfile(IMobileConnectionProfile profile);

    /// <summary>
    /// Takes an existing mobile profile, whereas CreateMobileProfile takes only a bearer type.
    /// </summary>
    IMobileConnectionProfile CreateCustomProfile(IMobileConnectionProfile profile);

    void SetCurrentProfile(IConnectionProfile profile);

    event Action GetLocking;

    /// <summary>
    /// To disable the menu item accordingly
    /// </summary>
    event Action<bool> OnViewAvailableToolEnable;

    IEnumerable<IL0RankModule> RankModules4Home { get; }

    IEnumerable<IL0RankModule> RankModules4Roaming { get; }

    bool ShowSelectNetworks { get; }

    bool ShowAddProfiles { get; }

    /// <summary>
    /// Takes the dial-up model as its source, the counterpart of SetWlanConnector for WLAN.
    /// </summary>
    void TransferCurrentDialUpProfiles(IDialUpModel model);

    /// <summary>
    /// Reads the WLAN profiles from the given WLAN logic.
    /// </summary>
    void SetWlanConnector(IWlanLogicModel model);

    void UpdateDialUpProfiles();

    bool CanSelectWlan(IWlanService service);

    bool IsServiceActive(Data.ServiceType mode);

    bool IsWlanServiceActive(string profileName);

    bool HasLandingPage { get; }
  }
}
