/*
 * Contracts for a switching feature named Abc. IAbcUpdate reports whether the feature exists and
 * is in full mode, and raises an event when the mode changes. IAbcModel adds suspend state,
 * corporate scenario flags, status texts and commands.
 */
using Galrotro.Data;
using Galrotro.Base.Contracts;

namespace Galrotro.Contracts.Model
{
  public interface IAbcModel : IAbcUpdate
  {
    SwitchingBehaviourMode SwitchingMode { get; }
    bool IsAbcSuspended { get; }
    bool InCorporateScenario { get; set; }
    bool HasCorporateAnchorpoint { get; }
    bool HasSpecialModeChange { get; }
    string AbcStatusDescription { get; }
    SwitchingBehaviourMode OnButtonSwitchingMode { get; }
    bool IsSpecialManualSuspendMethod { get; }
    string BriefAbcStateDescription { get; }

    void TurnAbcOn();
    /// <summary>
    /// Takes the same SwitchingBehaviourMode type that SwitchingMode and OnButtonSwitchingMode
    /// report.
    /// </summary>
    void SetAbcBehaviour(SwitchingBehaviourMode mode);
    void ShowAbcHtmlHelp();

    event MisaliaAction CorporateScenarioChanged;
    event MisaliaAction SetRankModules;
  }


  public interface IAbcUpdate
  {
    event MisaliaAction AbcModeChanged;
    bool HasAbc { get; }
    bool IsAbcFullMode { get; }
  }
}
