using Galrotro.Contracts.Common;
using Galrotro.Contracts.Presenter;
using Galrotro.Contracts.Model;

namespace Galrotro.View.Commands
{
    /// <summary>
    /// Represents a command for changing the day of a month
    /// when the usage is supposed to reset.
    /// </summary>
    public class SetSelectedDayCommand: ICommand
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="SetSelectedDayCommand"/> class.
        /// </summary>
        /// <param name="presenter">The presenter.</param>
        public SetSelectedDayCommand(IUsagePresenter presenter)
        {
            this.presenter = presenter;
        }

        #endregion

        #region ICommand Members

         /// <summary> 
        /// Executes the the specified command.
        /// </summary>
        /// <param name="tag">A number specifying the day.</param>
        public void Execute( params object[] tag )
        {
            // A missing or empty tag is ignored silently, so no reset day is changed.
            if (tag == null || tag.Length == 0)
            {
                return;
            }

            // Only an Option<int> is accepted. Anything else, including a null element, leaves the
            // reset day untouched instead of throwing.
            Option<int> selectedOption = tag[0] as Option<int> ;
            if (selectedOption == null)
            {
                return;
            }
            // TypedValue is passed on without a range check, so any bounds on the day are left to
            // the presenter.
            presenter.SetSelectedDay(selectedOption.TypedValue);
        }

        #endregion


        #region Private fields

        private readonly IUsagePresenter presenter;

        #endregion
    }
}
