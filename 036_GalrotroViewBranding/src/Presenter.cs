/*
 * Links a branding view to its model. The constructor shows the view, copies the model's Branding
 * and ShowSimDetails into it and forwards help clicks to the model. When the model raises
 * UpdateItems, only Branding is copied again.
 */
using Galrotro.Contracts.Model;
using Galrotro.Contracts.View;
using Galrotro.View.Shared;

namespace Galrotro.View.Branding
{
    internal sealed class Presenter : PresenterBase<IBrandingView, IBrandingModel>
    {
        #region Ctor

        public Presenter(IBrandingView view, IBrandingModel model)
            : base(view, model)
        {
            View.Visible = true;

            View.Branding = Model.Branding;
            View.ShowSimDetails = Model.ShowSimDetails;

            #region CALLBACKS

            View.ShowOwnNumberHelp += (sender, e) => Model.ShowOwnNumberHelp();

            Model.UpdateItems += (sender, e) => { View.Branding = Model.Branding; };

            #endregion // CALLBACKS
        }
        #endregion // Ctor
    }
}
