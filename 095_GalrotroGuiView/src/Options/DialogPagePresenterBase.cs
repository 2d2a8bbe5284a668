/*
 * Base for options dialog page presenters. Init initialises the view and disables it when the
 * options model is locked, and OK finishes the model. Availability and restart need are read from
 * the options model, and the display name from the base.
 */
using Galrotro.Core.Contracts;
using Galrotro.Gui.Interfaces.Common;
using Galrotro.Gui.Interfaces.Presenter;
using Galrotro.Gui.Interfaces.View;
using Galrotro.View.Shared;

namespace Galrotro.Gui.View.Options
{
    internal abstract class DialogPagePresenterBase<TView, TModel> : PresenterBase<TView, TModel>, IDialogPagePresenter
        where TView : class, IView
        where TModel : class, IOptionsModel
    {
        protected DialogPagePresenterBase(TView view, TModel model, string displayName)
            : base(view, model, displayName)
        {
        }

        /// <summary>
        /// Overrides that do not call this base method also skip Model.Finish.
        /// </summary>
        public virtual void DialogResultOk()
        {
            Model.Finish();
        }

        public virtual void Init()
        {
            View.Init();
            // A locked model leaves the page disabled but does not change its visibility.
            View.Enabled = !OptionsModel.IsLocked;
        }

        public virtual bool IsAvailable
        {
            get { return OptionsModel.IsAvailable; }
        }

        public IOptionsModel OptionsModel
        {
            get { return Model; }
        }

        public virtual bool Restart
        {
            get { return OptionsModel.Restart;  }
        }

        public string Name
        {
            get { return displayNameResource; }
        }
    }
}
