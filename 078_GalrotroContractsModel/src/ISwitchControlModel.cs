/*
 * View-switching contract: write-only standard-view flag, read-only switching mode, and a
 * change-view call.
 */
using Galrotro.Base.Contracts;

namespace Galrotro.Contracts.Model
{
    public interface ISwitchControlModel
    {
        bool IsStandardView { set; }
        L0SwitchingMode SwitchingMode { get; }
        void ChangeCurrentView(
            object caller,
            bool callerIsStdView);
    }
}
