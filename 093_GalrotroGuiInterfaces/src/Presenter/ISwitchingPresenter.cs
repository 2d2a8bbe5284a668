using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Galrotro.Base.Contracts;
using Galrotro.Gui.Interfaces.Common;

namespace Galrotro.Gui.Interfaces.Presenter
{
    /// <summary>
    /// CurrentView and AdvancedView hold the two windows; the switch methods move between them.
    /// </summary>
    public interface ISwitchingPresenter
    {
        /// <summary>
        /// Gets called before switching to give GUI the chance to do something.
        /// </summary>
        event Action<L0StartupWindowType> BeforeViewSwitched;

        /// <summary>
        /// Gets the current view.
        /// </summary>
        /// <value>The current view.</value>
        Form CurrentView { get; set; }

        Form AdvancedView { get; set; }

        Form ActiveForm { get; }

        void Show();

        void Hide();
     
        void Open();

        void SwitchToAdvanced();

        /// <summary>
        /// Reports whether the advanced window is the one currently active.
        /// </summary>
        bool AdvancedViewIsActive();

        void SwitchToStandardView();

        /// <summary>
        /// Sets the type as startup window type.
        /// </summary>
        /// <param name="windowType">Type of the window.</param>
        void SwitchToWindow(L0StartupWindowType windowType);

        /// <summary>
        /// Builds the taskbar jump list from the tools given.
        /// </summary>
        void GenerateJumpListCollection(IEnumerable<IJumpListTool> jumpListTools);

        void ShowAdvancedWindow();
    }
}
