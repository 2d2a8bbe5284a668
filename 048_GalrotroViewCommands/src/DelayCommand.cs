using Galrotro.Contracts.Common;
using Galrotro.Contracts.Model;
using Galrotro.Contracts.Presenter;

namespace Galrotro.View.Commands
{
    /// <summary>
    /// The Class DelayCommand
    /// </summary>
    internal sealed class DelayCommand : ICommand
    {
        private readonly IMainPresenter presenter;

        /// <summary>
        /// Initializes a new instance of the <see cref="DelayCommand"/> class.
        /// </summary>
        /// <param name="presenter">The presenter.</param>
        public DelayCommand(IMainPresenter presenter)
        {
            this.presenter = presenter;
        }

        #region ICommand Members

        /// <summary>
        /// Executes the specified command with the specified tag.
        /// </summary>
        /// <param name="tag">The tag.</param>
        public void Execute(params object[] tag)
        {
            var option = (IOption)tag[0];
            // A null first tag means no option was chosen, so the delay is set to zero.
            if (option == null)
            {
                this.presenter.SetDelay(0);
                return;
            }
            
            // Value must be a boxed int; unboxing any other type throws even if it holds a number.
            this.presenter.SetDelay((int)option.Value);
        }

        #endregion
    }
}
