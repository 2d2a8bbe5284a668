using Galrotro.Gui.Interfaces.Common;
using Galrotro.Gui.Interfaces.Presenter;
using Galrotro.Gui.Interfaces.View;

namespace Galrotro.View.Commands
{
    /// <summary>
    /// Command which opens the My Usage window
    /// </summary>
    internal class OpenMyUsageWindowCommand : ICommand
    {
        private readonly IUsageViewWindow myUsageWindow;
        private readonly IPresenter usagePresenter;
        private readonly ISwitchingPresenter switchingPresenter;

        #region ICommand Members

        /// <summary>
        /// Executes the command.
        /// </summary>
        /// <param name="tag">Not used</param>
        public void Execute(params object[] tag)
        {
            // The presenter is marked active before the window is shown, so it is already live
            // when the view appears.
            this.usagePresenter.IsActive = true;
            // Owned by the switching presenter's active form.
            this.myUsageWindow.ShowUsageView(this.switchingPresenter.ActiveForm);
        }

        #endregion

        /// <summary>
        /// Create a OpenMyUsageWindowComand
        /// </summary>
        /// <param name="myUsageWindow">A valid IUsageViewWindow object</param>
            internal OpenMyUsageWindowCommand(IUsageViewWindow myUsageWindow, IPresenter usagePresenter, ISwitchingPresenter switchingPresenter)
        {
            // None of the three dependencies is null-checked; a null fails only on Execute.
            this.myUsageWindow = myUsageWindow;
            this.usagePresenter = usagePresenter;
            this.switchingPresenter = switchingPresenter;
        }
    }
}
