/*
 * Hands an option chosen in the view to the presenter, which uses it to set global Wi-Fi
 * enablement.
 */
using System;

using Galrotro.View.Shared;
using Galrotro.Contracts.Model;
using Galrotro.Contracts.Common;
using Galrotro.Contracts.Presenter;
using Galrotro.View.SecondaryWindows;
namespace Galrotro.View.Commands
{
    internal sealed class GlobalWiFiEnableCommand : ICommand
    {
        readonly IGlobalWiFiPresenter presenter;

        private GlobalWiFiEnableCommand(IGlobalWiFiPresenter presenter) {
            this.presenter = presenter;
        }

        public void Execute(params Object[] tag)
        {
            // Only tag[0] is read. A value that is not an IOption makes the cast throw, and
            // calling with no arguments throws IndexOutOfRangeException.
            IOption option = (IOption)tag[0];
            this.presenter.SetGlobalWiFiEnabled(option);
        }
    }
}
