/*
 * Copies start and exit settings between the view and a start-and-exit model fetched from the core
 * instance provider. Init loads the model into the view. DialogResultOk writes the view back into
 * the model. Both do their copying before handing control to the base class.
 */
using Galrotro.Gui.Interfaces.Common;
using Galrotro.Gui.Interfaces.View;
using Galrotro.Base.Contracts;
using Galrotro.Core.Contracts;

namespace Galrotro.Gui.View.Options
{
    internal class StartAndExitPresenter : DialogPagePresenterBase<IStartAndExitView, IOptionsModel>
    {
        private IStartAndExitModel StartAndExitModel { get; set; }

        public StartAndExitPresenter(IStartAndExitView page, IOptionsModel optionsModel, ICoreInstanceProvider coreInstanceProvider)
            : base(page, optionsModel, OptionPresenterNames.StartAndExit)
        {
            // Resolved once here and kept for both directions, rather than taken from the options
            // model passed to the base.
            StartAndExitModel = coreInstanceProvider.GetInstanceOf<IStartAndExitModel>();
        }

        public override void DialogResultOk()
        {
            StartAndExitModel.AskBeforeClosing = View.AskBeforeClosing;
            StartAndExitModel.ExitMode = View.CloseOptions;
            StartAndExitModel.StartMode = View.StartOptions;

            base.DialogResultOk();
        }

        public override void Init()
        {
            View.AskBeforeClosing = StartAndExitModel.AskBeforeClosing;
            View.CloseOptions = StartAndExitModel.ExitMode;
            View.StartOptions = StartAndExitModel.StartMode;

            base.Init();
        }
    }
}
