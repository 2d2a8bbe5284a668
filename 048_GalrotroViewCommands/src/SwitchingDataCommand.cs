using Galrotro.Contracts.Common;
using Galrotro.Contracts.Model;
using Galrotro.Contracts.Presenter;

namespace Galrotro.View.Commands
{
    /// <summary>
    /// The Class SwitchingDataCommand
    /// </summary>
    internal sealed class SwitchingDataCommand : ICommand
    {
        private readonly IMainPresenter presenter;

        /// <summary>
        /// Initializes a new instance of the <see cref="SwitchingDataCommand"/> class.
        /// </summary>
        /// <param name="presenter">The presenter.</param>
        public SwitchingDataCommand(IMainPresenter presenter)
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
            // Only the first tag is read. Its Value must unbox to SwitchingOptions, or the cast
            // throws.
            var option = (IOption)tag[0];
            // Passes the chosen data setting straight to the presenter; nothing is checked here.
            presenter.SetDataOptions((SwitchingOptions)option.Value);
        }

        #endregion
    }
}
