/*
 * Binds the tooltip-location setting to its options page. Init copies the model value into the
 * view, and DialogResultOk copies the view value back, each before calling the base step.
 */
using Galrotro.Contracts.Common;
using Galrotro.Contracts.Model;
using Galrotro.Gui.Interfaces.View;

namespace Galrotro.View.Options
{
    internal class ToolTipOptionsPresenter : DialogPagePresenterBase<IToolTipOptionsView, IManagedToolTipModel>
    {
        #region Constructors

        internal ToolTipOptionsPresenter (IToolTipOptionsView page, 
                                          IManagedToolTipModel model)
            : base (page, model, OptionPresenterNames.ToolTipOptions)
        { }

        #endregion

        #region Public Methods

        /// <summary>
        /// The dialog presenter calls this only after OK, so a cancelled dialog leaves the model's
        /// location unchanged.
        /// </summary>
        public override void DialogResultOk ()
        {
            Model.ToolTipLocation = View.ToolTipLocation;
            base.DialogResultOk ();
        }

        public override void Init ()
        {
            View.ToolTipLocation = Model.ToolTipLocation;
            base.Init ();
        }

        #endregion
    }
}
