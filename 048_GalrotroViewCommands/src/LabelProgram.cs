/*
 * Command that passes a label string from the view to the program presenter's LabelProgram.
 */
using System;
using Galrotro.Contracts.Presenter;
using Galrotro.Contracts.Common;

namespace Galrotro.View.Commands
{
    sealed class LabelProgram : ICommand
    {
        readonly IProgramPresenter presenter;

        public LabelProgram(IProgramPresenter presenter)
        {
            this.presenter = presenter;
        }

        #region ICommand Members

        public void Execute(params object[] tag)
        {
            // The cast is direct, so a non-string value throws and a null is passed on unchanged.
            String label = (String)tag[0];
            presenter.LabelProgram(label);
        }

        #endregion
    }
}
