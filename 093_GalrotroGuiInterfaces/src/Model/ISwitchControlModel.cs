/*
 * Tracks the current view; IsStandardView is write-only, and ChangeCurrentView gets the caller
 * plus whether it is the standard view.
 */
using Galrotro.Base.Contracts;

namespace Galrotro.Gui.Interfaces.Model
{
    public interface ISwitchControlModel
    {
        bool IsStandardView { set; }

        L0SwitchingMode SwitchingMode { get;}

        void ChangeCurrentView(object caller, bool callerIsStdView);
    }
}
