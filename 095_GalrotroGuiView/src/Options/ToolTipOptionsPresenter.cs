/*
 * Moves the single tooltip location value between view and model: loaded into the view on Init and
 * written back to the model on confirmation, each before the base handling.
 */
using Galrotro.Gui.Interfaces.View;
using Galrotro.Gui.Interfaces.Model;
using Galrotro.Gui.Interfaces.Common;

namespace Galrotro.Gui.View.Options
{
    internal class ToolTipOptionsPresenter : DialogPagePresenterBase<IToolTipOptionsView, IToolTipOptionsModel>
    {
        #region DialogPagePresenterBase Members

        public override void DialogResultOk()
        {
            Model.ToolTipLocation = View.ToolTipLocation;
            base.DialogResultOk();
        }

        public override void Init()
        {
            View.ToolTipLocation = Model.ToolTipLocation;
            base.Init();
        }

        #endregion

        /// <summary>
        /// Registers the page under its presenter name through the base constructor.
        /// </summary>
        internal ToolTipOptionsPresenter(IToolTipOptionsView page, IToolTipOptionsModel model)
            : base(page, model, OptionPresenterNames.ToolTipOptions)
        {
        }
    }
}
