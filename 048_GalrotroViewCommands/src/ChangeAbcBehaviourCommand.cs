/*
 * Command that, when executed, passes a fixed switching-behaviour mode, chosen at construction, to
 * the main presenter. Any arguments given to Execute are ignored.
 */
using System;
using Galrotro.Data;
using Galrotro.Gui.Interfaces.Common;
using Galrotro.Gui.Interfaces.Presenter;
using QUALALIA.InstanceProvider.Impl;
namespace Galrotro.View.Commands
{
    internal sealed class ChangeAbcBehaviourCommand : ICommand
    {
        private readonly IMainPresenter presenter;
        private readonly SwitchingBehaviourMode mode;
        public ChangeAbcBehaviourCommand(IMainPresenter presenter, SwitchingBehaviourMode mode)
        {
            // A null presenter is rejected here, so the failure shows up at construction rather
            // than later inside Execute.
            if (presenter == null)
            {
                throw new ArgumentNullException("presenter");
            }
            this.presenter = presenter;
            this.mode = mode;
        }
        public void Execute(params object[] tag)
        {
            presenter.ChangeAbcBehaviour(mode);
        }
    }
}
