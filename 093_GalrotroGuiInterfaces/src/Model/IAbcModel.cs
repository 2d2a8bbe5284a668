using System;
using Galrotro.Data;

namespace Galrotro.Gui.Interfaces.Model
{
  /// <summary>
  /// ABC switching state and mode control, built on the mode notification and flags from
  /// IAbcUpdate.
  /// </summary>
  public interface IAbcModel : IAbcUpdate
  {
    SwitchingBehaviourMode SwitchingMode { get; }

    /// <summary>
    /// Retrieve state of the ABC.
    /// </summary>
    bool IsAbcSuspended { get; }

    /// <summary>
    /// Identifies a corporate situation.
    /// </summary>
    bool InCorporateScenario { get; set; }

    /// <summary>
    /// The corporate anchorpoint is only relevant in a corporate situation.
    /// </summary>
    bool HasCorporateAnchorpoint { get; }

    /// <summary>
    /// Flags a switching in a corporate situation.
    /// </summary>
    bool HasSpecialModeChange { get; }

    /// <summary>
    /// Gets a short status decription.
    /// </summary>
    string AbcStatusDescription { get; }

    /// <summary>
    /// Requested target state.
    /// </summary>
    SwitchingBehaviourMode OnButtonSwitchingMode { get; }

    /// <summary>
    /// On occasions a device needs to be
    /// referred to in a style indistinguishable
    /// from the behaviour mode it is set to.
    /// </summary>
    string BriefAbcStateDescription { get; }

    /// <summary>
    /// Sets the ABC switching behaviour to Init, if still Disabled.
    /// </summary>
    void TurnAbcOn();

    /// <summary>
    /// Set the behaviour mode.
    /// </summary>
    /// <param name="mode">Either None, Init, User</param>
    void SetAbcBehaviour(SwitchingBehaviourMode mode);

    /// <summary>
    /// Published when the field CorporateScenario is changed.
    /// </summary>
    event Action CorporateScenarioChanged;

    /// <summary>
    /// Published when the field RankModules is changed.
    /// </summary>
    event Action SetRankModules;
  }
}
