using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;

using Galrotro.Data;
using MessageID = Galrotro.Base.Contracts.MessageID;
using Galrotro.Gui.Interfaces.Common;
using Galrotro.Gui.Interfaces.Model;
using Galrotro.Gui.Interfaces.View;
using Galrotro.View.Shared;

namespace Galrotro.Gui.View.Options
{
	/// <summary>
	/// Instance of this class is a presenter of the Logic View ( LanguagePage ).
	/// All actions made by the View ( its buttons ) are handled by the Presenter.
	/// </summary>
	internal class LanguagePresenter : DialogPagePresenterBase<ILanguageView, ILanguageModel>
	{
		private readonly IMessageLogicModel messageLogic;

		#region Constructors

		/// <summary>
		/// Constructor of the Language View Presenter.
		/// </summary>
		/// <param name="page">The view which is shown to the user.</param>
		/// <param name="model">The model of the Wizard ( Language Logic View ).</param>
		/// <param name="messageLogic">Logic for State Messages.</param>
		[SuppressMessage( "Microsoft.Design", "CA1062:ValidateArgumentsOfPublicMethods", Justification = "Only internal." )]
		internal LanguagePresenter( ILanguageView page, ILanguageModel model, IMessageLogicModel messageLogic
			) : base( page, model, OptionPresenterNames.Language )
		{
			this.messageLogic = messageLogic;
		}

		#endregion

		/// <summary>
		/// Ok button of the dialog is handled by this method. 
		/// </summary>
		public override void DialogResultOk()
		{
			// Null means following the system language, so a change to or from system language
			// counts as a language change.
			Galrotro.Base.Contracts.Language selectedLanguage = View.UseSystemLanguage ? null : View.SelectedLanguage;

			if ( !Model.IsLanguageChanged( selectedLanguage ) )
			{
				return;
			}

			// Settings are stored only after the user agrees to restart. If the user declines,
			// nothing is stored and base.DialogResultOk is skipped.
			bool restart = messageLogic.AskUser( MessageID.RestartApplicationDueLanguageChange );
			if ( !restart )
			{
				UserInterfaceLog.GetLogger().Log( TraceLevel.Info, "LanguagePresenter: User canceled restart." );
				return;
			}

			if ( View.UseSystemLanguage )
			{
				Model.UseSystemLanguage();
			}
			else
			{
				// The selection is read again from the view instead of reusing selectedLanguage,
				// which is null when the system language is used.
				Model.SetSelectedLanguage( View.SelectedLanguage );
			}

			base.DialogResultOk();
		}

		#region Implementation of IPresenter

		/// <summary>
		/// Initializes presenter before use.
		/// </summary>
		public override void Init()
		{
			// A model failure is logged and the page stays empty of language data. base.Init still
			// runs, so the dialog can open.
			try
			{
				ILanguageSelectionViewModel viewModel = Model.GetViewModel();
				View.UseSystemLanguage = viewModel.UseSystemLanguage;
				View.SetLanguages( viewModel.Languages, viewModel.SelectedLanguage );
			}
			catch ( Exception e )
			{
				UserInterfaceLog.GetLogger().Log( TraceLevel.Error, e,
					"Error while trying to show language data." );
			}

			base.Init();
		}

		#endregion
	}
}
