using System;
using System.Collections.Generic;

using Galrotro.Data;

using Galrotro.Core.Contracts;

using Galrotro.Base.Contracts;
using Galrotro.Contracts.Common;
using IConnectionProfile = Galrotro.Contracts.Common.IConnectionProfile;
namespace Galrotro.Contracts.Model
{
  /// <summary>
  /// Central contract for rank modules, profiles and switching behaviour across home and roaming
  /// situations.
  /// </summary>
  public interface IConnectionsModel : IModel
  {
    /// <summary>
    /// Fills the model from stored data.
    /// </summary>
    void InitFromData();
    event MisaliaAction ConnectionsChanged;
    event MisaliaAction ModuleListChanged;
    /// <summary>
    /// The Guid argument identifies the profile list that changed.
    /// </summary>
    event Action<Guid> ProfileListChanged;
    event MisaliaAction GetLocking;

    event Action<bool> OnViewAvailableToolEnable;

    /// <summary>
    /// Returns the list of rank modules holding all connections in descending order of preference.
    /// This property is handy for implementing control triggered commands without needing to hold
    /// an instance of the rank module in the control.
    /// </summary>
    IEnumerable<IL0RankModule> RankModules { get; }

    /// <summary>
    /// Holds the connection profiles grouped for the views.
    /// </summary>
    IConnectionProfileContainer ProfileLists { get; }

    /// <summary>
    /// Determines whether a Vpn is configured
    /// </summary>
    bool IsVpnConfigured { get; }

    // switching behaviour
    RoamingSituation SelectedRoamingSituation { get; }
    /// <summary>
    /// RankModuleType values the user may pick from.
    /// </summary>
    RankModuleType SelectableBearerTypes { get; }

    /// <summary>
    /// Turns management of one bearer type on or off.
    /// </summary>
    void SwitchManageStatus(RankModuleType bearer, bool manage);

    /// <summary>
    /// leaveSuspendMode tells whether saving should also end suspend mode.
    /// </summary>
    void SaveChanges(bool leaveSuspendMode);

    event Action<IService> ServiceStateChanged;

    /// <summary>
    /// Switches which roaming situation is being edited.
    /// </summary>
    void SwitchHomeAbroad(RoamingSituation roamingSituation);

    void ResetModuleList();
    /// <summary>
    /// Replaces the module order for the given roaming situation.
    /// </summary>
    void UpdateModuleList(IEnumerable<IL0RankModule> modules, RoamingSituation roamingSituation);


    void AddWlanConnection();
    /// <summary>
    /// The network is identified by its SSID.
    /// </summary>
    void EditWlanConnection(string ssid);

    void ShowAvailableNetworks(ServiceType bearer);

    ///<summary>
    /// Creates a new mobile profile.
    ///</summary>
    IMobileConnectionProfile CreateMobileProfile(RankModuleType bearerType);

    /// <summary>
    /// Profiles are deleted and saved through this model rather than edited in place.
    /// </summary>
    void DeleteProfile(IConnectionProfile profile);
    void SaveProfile(IMobileConnectionProfile profile);

    ///<summary>
    /// Creates a new mobile profile.
    ///</summary>
    IMobileConnectionProfile CreateCustomProfile(IMobileConnectionProfile profile);

    /// <summary>
    /// Marks the given profile as the current one.
    /// </summary>
    void SetCurrentProfile(IConnectionProfile profile);

    ///<summary>
    /// this function brings the selected profile for the Dial-Up in the Dial-Up tab, if the connection state is active
    ///</summary>
    void TransferCurrentDialUpProfiles( IDialUpModel model );
    /// <summary>
    /// Refreshes the dial-up profiles held by the model.
    /// </summary>
    void UpdateDialUpProfiles();
    /// <summary>
    /// Whether the given Wi-Fi service may be selected.
    /// </summary>
    bool CanSelectWlan(IWlanService service);

    /// <summary>
    /// Checks wether this service is currently active
    /// </summary>    
    bool IsServiceActive(IService service);

    /// <summary>
    /// Checks wether this service mode is currently active
    /// </summary>    
    bool IsServiceActive(ServiceType mode);

    /// <summary>
    /// Like IsServiceActive, but also matches the profile name.
    /// </summary>
    bool IsSpecifiedServiceActive(ServiceType mode, string profileName);

    /// <summary>
    /// When true, the connection priority order may not be changed.
    /// </summary>
    bool PriorisationLocked { get; set; }

    event EventHandler SelectedRoamingSituationChanged;

    /// <summary>
    /// Rank modules as they are at present, next to the home and roaming lists below.
    /// </summary>
    IEnumerable<IL0RankModule> CurrentStateRankModules{ get; }

    bool IsServiceAvailable( ServiceType mode );
    bool HasLandingPage { get; }
    /// <summary>
    /// Separate module lists for home and roaming situations.
    /// </summary>
    IEnumerable<IL0RankModule> RankModules4Home { get; }
    IEnumerable<IL0RankModule> RankModules4Roaming { get; }
    bool GlobalWiFiSku
    {
      get;
    }
    bool ShowSelectNetworks
    {
      get;
    }
    bool ShowAddProfiles
    {
      get;
    }
  }
}
