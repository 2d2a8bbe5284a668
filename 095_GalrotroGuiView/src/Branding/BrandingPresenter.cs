using Galrotro.Gui.Interfaces.Common;
using Galrotro.Gui.Interfaces.Model;
using Galrotro.Gui.Interfaces.View;
using Galrotro.Resources;
using Galrotro.View.Shared;

namespace Galrotro.Gui.View.Branding
{
    /// <summary>
    /// Offers the BrandingView the ability to display a business oriented background.
    /// </summary>
    internal sealed class BrandingPresenter : PresenterBase<IBrandingView, IBrandingModel>
    {
        private void UpdateBrandingInView()
        {
            // Also used as the event handler, so it must keep taking no arguments.
            View.Branding = Model.Branding;
        }

        /// <summary>
        /// Initializes the Branding.
        /// </summary>
        /// <param name="view">The IBrandingView implementation containing the view.</param>
        /// <param name="model">The Branding model.</param>
        /// <param name="ownNumberHelpCommand">The command run by the view's own-number link.</param>
        internal BrandingPresenter(IBrandingView view, IBrandingModel model, ICommand ownNumberHelpCommand)
            : base(view, model)
        {
            // Make the BrandingView visible now.
            View.Visible = true;

            // Pushes the current branding once, since the event below only fires on later changes.
            UpdateBrandingInView();

            // Register subscription
            Model.BrandingShouldBeDisplayed += UpdateBrandingInView;
            View.ShowOwnNumberHelp += (sender, e) => ownNumberHelpCommand.Execute();
        }
    }
}
