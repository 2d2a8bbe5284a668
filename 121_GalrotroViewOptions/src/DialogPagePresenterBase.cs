/*
 * Base for option-page presenters that maps IDialogPagePresenter onto the page's model and view.
 * OK finishes the model, and Init initialises the view and disables it while the model is locked.
 * Availability and the restart flag come from the model unless a subclass overrides them.
 */
using System.Windows.Forms;
using Galrotro.Contracts.Common;
using Galrotro.Contracts.Model;
using Galrotro.Contracts.Presenter;
using Galrotro.Gui.Interfaces.View;
using Galrotro.View.Shared;

namespace Galrotro.View.Options
{
	internal abstract class DialogPagePresenterBase<TView, TModel> : PresenterBase<TView, TModel>, IDialogPagePresenter
		where TView : class, IView
		where TModel : class, IOptionsModel
	{
		protected DialogPagePresenterBase(TView view, TModel model, string displayName)
			: base(view, model, displayName)
		{
		}

		#region IDialogPagePresenter members

		public virtual void DialogResultOk()
		{
			Model.Finish();
		}

		public virtual void Init()
		{
			View.Init();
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
			get { return OptionsModel.Restart; }
		}

		public string Name
		{
			get { return displayNameResource; }
		}

		#endregion
	}
}
