/*
 * Command that puts the UI into the view that matches the presenter's current mode, then asks the
 * presenter to open.
 */
using Galrotro.Gui.Interfaces.Common;
using Galrotro.Gui.Interfaces.Presenter;
namespace Galrotro.View.Commands
{
    internal sealed class OpenCommand : ICommand
    {
        private readonly ISwitchingPresenter presenter;
        public OpenCommand(ISwitchingPresenter presenter)
        {
            this.presenter = presenter;
        }
        public void Execute(params object[] tag)
        {
            // When the advanced view is active, the presenter switches to advanced again.
            // Otherwise it switches to the standard view.
            bool advanced = presenter.AdvancedViewIsActive();
            if (advanced)
            {
                presenter.SwitchToAdvanced();
            } else
            {
                presenter.SwitchToStandardView();
            }
            presenter.Open();
        }
    }
}
