/*
 * Opens a new prompt options dialog filled from the prompts model, which supplies the current
 * options and whether the roaming, home zone and landing page prompts are offered. The model's
 * options change only when the dialog is closed with OK.
 */
namespace Galrotro.View.Connection
{
    using Galrotro.Gui.Interfaces.Model;
    using Galrotro.Gui.Interfaces.Presenter;
    using Galrotro.Gui.Interfaces.View;

    internal sealed class PromptOptionsViewPresenter : IPromptOptionsViewPresenter
    {
        private readonly IPromptsModel model;

        public PromptOptionsViewPresenter(IPromptsModel model)
        {
            this.model = model;
        }

        public void ShowPromptOptions()
        {
            IPromptOptionsView promptOptionsView = new PromptOptionsView();

            promptOptionsView.Options = this.model.Options;
            promptOptionsView.ShowRoamingPromptOption = this.model.ShowRoamingPromptOption;
            promptOptionsView.ShowHomeZonePromptOption = this.model.ShowHomeZonePromptOption;
            promptOptionsView.ShowLandingPagePromptOption = this.model.ShowLandingPagePromptOption;

            // True means OK; otherwise the edited options are dropped.
            bool isOkClicked = promptOptionsView.ShowView();
            if (isOkClicked)
            {
                this.model.Options = promptOptionsView.Options;
            }
        }
    }
}
