using Galrotro.Gui.Interfaces.Common;
using Galrotro.Gui.Interfaces.Presenter;

namespace Galrotro.View.Commands
{
    /// <summary>
    /// Binds Automatic ABC options on to the view
    /// </summary>
    internal sealed class AbcAutoVpnCommand : ICommand
    {
        /// <summary>
        /// Presenter that receives the corporate VPN choice; set once in the constructor and never
        /// null afterwards.
        /// </summary>
        private readonly IMainPresenter presenter;

        /// <summary>
        /// Create an AbcAutoVpnCommand
        /// </summary>
        /// <param name="presenter">A valid IMainPresenter</param>
        public AbcAutoVpnCommand(IMainPresenter presenter)
        {
            if (presenter == null)
                throw new System.ArgumentNullException("presenter");
            this.presenter = presenter;
        }

        #region ICommand Members

        /// <summary>
        /// This assumes the event handler is being called by the checkbox belonging to an ABC Automatic option
        /// </summary>
        /// <param name="tag"></param>
        public void Execute(params object[] tag)
        {
            // When binding is made to a checkbox, we should always get an option
            IOption option = (IOption)tag[0];
            // The option's value is cast straight to YesNoOptions, so an option carrying any other
            // value type throws InvalidCastException here.
            YesNoOptions yesNoOption = (YesNoOptions)option.Value;

            // Only the yes/no value is passed on; the option object itself is not kept.
            presenter.SetCorporateVpnOption(yesNoOption);
        }

        #endregion
    }
}
