/*
 * Intercepts a user-initiated close of the advanced window. When the core reports a detected quick
 * start, the close is cancelled and the advanced view is hidden instead. In every case the same
 * arguments are then re-raised through FormClosing, so subscribers see the possibly cancelled
 * state.
 */
using System;
using System.Windows.Forms;
using Galrotro.Gui.Interfaces.Presenter;
using Galrotro.Gui.Interfaces.View;
using Galrotro.Core.Contracts;

namespace Galrotro.View.AdvancedView
{
    internal sealed class AdvancedWindowQuickStartClosingHandler : IFormClosingHandler
    {
        private readonly ICoreInstanceProvider coreInstanceProvider;
        private readonly ISwitchingPresenter switchingPresenter;

        public event Action<FormClosingEventArgs> FormClosing;

        public AdvancedWindowQuickStartClosingHandler(ICoreInstanceProvider coreInstanceProvider, ISwitchingPresenter switchingPresenter)
        {
            this.coreInstanceProvider = coreInstanceProvider;
            this.switchingPresenter = switchingPresenter;
        }

        public void ProcessFormClosing(FormClosingEventArgs e)
        {
            // Closes already cancelled upstream, or started by anything other than the user, pass
            // through without the quick start check.
            if (!e.Cancel && e.CloseReason == CloseReason.UserClosing)
            {
                var quickStartSelection = coreInstanceProvider.GetInstanceOf<IRunQuickStartSelection>();
                if (quickStartSelection.IsQuickStartDetected)
                {
                    e.Cancel = true;
                    switchingPresenter.AdvancedView.Hide();
                }
            }
            // Raised after the decision, so listeners can read the e.Cancel value set above.
            OnFormClosing(e);
        }

        private void OnFormClosing(FormClosingEventArgs e)
        {
            var handler = FormClosing;
            if (handler != null)
            {
                handler(e);
            }
        }
    }
}
