/*
 * Opens the global WiFi view through the presenter, but only when a presenter was supplied and it
 * reports global WiFi as allowed.
 */
using Galrotro.Contracts.Common;
using Galrotro.Contracts.Presenter;

namespace Galrotro.View.Commands
{
    internal sealed class GlobalWiFiCommand: ICommand
    {
        #region Constructor

        public GlobalWiFiCommand(IGlobalWiFiPresenter presenter)
        {
            // A null presenter leaves the field null, so Execute later does nothing instead of
            // throwing.
            if (presenter != null)
            {
                this.presenter = presenter;
            }
        }

        #endregion

        #region ICommand Members
        public void Execute(params object[] tag)
        {
            if (this.presenter != null &&
                this.presenter.IsGlobalWiFiAllowed)
            {
                this.presenter.ShowGlobalWiFiView();
            }
        }

        #endregion

        #region Private fields

        private readonly IGlobalWiFiPresenter presenter;

        #endregion

    }
}
