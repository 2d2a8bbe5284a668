/*
 * Presenter for the language page. It fills the view from the model's view model. On OK it stores
 * either system-language use or the selected language before the base finishes the model.
 */
using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using Galrotro.Base.Contracts;
using Galrotro.CommonDialogs;
using Galrotro.Contracts.Common;
using Galrotro.Contracts.Model;
using Galrotro.Gui.Interfaces.View;
using Galrotro.View.Shared;

namespace Galrotro.View.Options
{
	internal class LanguagePresenter : DialogPagePresenterBase<ILanguageView, ILanguageModel>
	{
		internal LanguagePresenter(ILanguageView page, ILanguageModel model)
			: base(page, model, OptionPresenterNames.Language)
		{
		}

		public override void DialogResultOk()
		{
			if (View.UseSystemLanguage)
			{
				Model.UseSystemLanguage();
			}
			else
			{
				Model.SetSelectedLanguage(View.SelectedLanguage);
			}

			base.DialogResultOk();
		}

		public override void Init()
		{
			try
			{
				var viewModel = Model.GetViewModel();

				View.UseSystemLanguage = viewModel.UseSystemLanguage;
				View.SetLanguages(viewModel.Languages, viewModel.SelectedLanguage);
			}
			catch (Exception ex)
			{
				// Load failures are logged and swallowed, so base.Init still runs and the page
				// still opens.
				UserInterfaceLog.GetLogger().Log(TraceLevel.Error, ex,
					"Error while trying to show language data.");
			}

			base.Init();
		}

		public override bool Restart
		{
			get
			{
				bool restart = base.Restart;

				// The user is asked only when the model reports that a restart is needed, and each
				// read of the property asks again.
				if (restart)
				{
					restart = DisplayMessages.AskUser(MessageID.TE_APP_RESTART_LANGUAGE_CHANGE);
				}
				return restart;
			}
		}
	}
}
