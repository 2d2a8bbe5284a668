/*
 * Hands an option chosen in the view to the presenter, which uses it to set the global Wi-Fi
 * limit.
 */
using System;

using Galrotro.View.Shared;
using Galrotro.Contracts.Model;
using Galrotro.Contracts.Common;
using Galrotro.Contracts.Presenter;
using Galrotro.View.SecondaryWindows;
namespace Galrotro.View.Commands
{
    internal sealed class GlobalWiFiLimitCommand : ICommand
    {
        readonly IGlobalWiFiPresenter presenter;

        private GlobalWiFiLimitCommand(IGlobalWiFiPresenter presenter) {
            this.presenter = presenter;
        }

        public void Execute(params Object[] tag)
        {
            // Any extra arguments are ignored. An empty call throws IndexOutOfRangeException, and
            // a first argument that is not an IOption fails the cast.
            IOption option = (IOption)tag[0];
            this.presenter.SetGlobalWiFiLimit(option);
        }
    }
}
