/*
 * Presenter that copies the update interval from model to view on Init, writes the view's choice
 * back to the model on OK before the base handling, and forwards the page's check-now request to
 * the model.
 */
using System;

using Galrotro.Gui.Interfaces.View;
using Galrotro.Contracts.Common;
using Galrotro.View.Shared;
using Galrotro.Contracts.Model;


namespace Galrotro.View.Options
{
	class UpdatesPresenter :
		DialogPagePresenterBase<IUpdatesView, IUpdatesModel>
	{
		internal UpdatesPresenter(IUpdatesView page, IUpdatesModel model)
			: base(page, model, OptionPresenterNames.Updates)
		{
			page.CheckUpdatesNow += new EventHandler(CheckUpdatesNow);
		}

		private void CheckUpdatesNow(object sender, EventArgs eventArgs)
		{
			Model.CheckUpdatesNow();
		}

		public override void DialogResultOk()
		{
			Model.Updates = View.Updates;

			base.DialogResultOk();
		}

		public override void Init()
		{
			View.Updates = Model.Updates;
			base.Init();
		}
	}
}
