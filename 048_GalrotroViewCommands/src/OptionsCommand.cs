/*
 * Command that initialises a dialog presenter. The presenter is either passed in directly or
 * looked up by name through the object factory the first time Execute runs.
 */
using System;
using Galrotro.Gui.Interfaces.Common;
using Galrotro.Gui.Interfaces.Presenter;
using QUALALIA.InstanceProvider.Impl;
namespace Galrotro.View.Commands
{
    internal class OptionsCommand : ICommand
    {
        private IDialogPresenter presenter;
        private readonly string presenterName;
        [Obsolete("Please use OptionsCommand(string) instead")]
        public OptionsCommand(IDialogPresenter presenter)
        {
            this.presenter = presenter;
        }
        public OptionsCommand(string presenterName)
        {
            this.presenterName = presenterName;
        }
        public void Execute(params object[] tag)
        {
            if (presenter == null)
            {
                // The looked-up presenter is kept in the field, so later runs reuse the same
                // instance and skip the lookup.
                presenter = ObjectFactory.GetObject<IDialogPresenter>(presenterName);
            }
            presenter.Init();
        }
    }
}
