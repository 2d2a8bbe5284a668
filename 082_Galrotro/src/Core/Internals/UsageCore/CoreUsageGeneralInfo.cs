/*
 * Carries a snapshot of the usage-view settings: the disclaimer flag, plus the operator-level and
 * profile-level view types with their session/monthly sub-selections. UsageCore.GetGeneralInfo
 * builds a fresh one on each call, and the internal setters leave interface users read-only
 * access.
 */
using Galrotro.Base.Contracts;
using Galrotro.Core.Contracts;
using Galrotro.DataAccessor;
using Galrotro.Platform;

namespace Galrotro.Core.Internals.UsageCore
{
  internal class CoreUsageGeneralInfo : IL2CoreUsageGeneralInfo
  {
    public bool AskBeforeShowingUsageDisclaimer { get; internal set; }
    public L0UsageViewType OpcoView { get; internal set; }
    public L0UsageViewType OpcoSessionAndMonthlySelection { get; internal set; }
    public L0UsageViewType ProfileView { get; internal set; }
    public L0UsageViewType ProfileSessionAndMonthlySelection { get; internal set; }
  }
}
