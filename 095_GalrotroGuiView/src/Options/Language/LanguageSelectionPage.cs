/*
 * Builds a language options page with one group whose language selection control fills the page;
 * UseSystemLanguage, SelectedLanguage and SetLanguages forward straight to that control.
 */
using System.Collections.Generic;
using System.Windows.Forms;

using Galrotro.Base.Contracts;
using Galrotro.Gui.Interfaces.View;
using Galrotro.Resources;

namespace Galrotro.Gui.View.Options.Language
{
	/// <summary>
	/// Dialog page for language selection.
	/// </summary>
	public class LanguageSelectionPage : OptionPage, ILanguageView
	{
		private readonly LanguageSelectionOptionsControl languageSelectionOptionsControl;

		public LanguageSelectionPage()
		{
			// In design mode the constructor stops here, leaving the control null and adding no
			// group.
			if ( DesignMode ) return;

			Header.Image = Images.ImgOptionsLanguage;
			Header.Text = Strings.PageLanguageTitle;

			// Fill docking is set on the page content panel, the group and the group's content
			// panel so the control stretches over the whole page.
			ContentPanel.Dock = DockStyle.Fill;
			languageSelectionOptionsControl = new LanguageSelectionOptionsControl();
			OptionGroup group = AddGroup( Strings.PageLanguageSubTitle );
			group.SetContentControl( languageSelectionOptionsControl );
			group.Dock = DockStyle.Fill;
			group.ContentPanel.Dock = DockStyle.Fill;
		}

		/// <summary>
		/// Does nothing; all setup happens in the constructor.
		/// </summary>
		public void Init()
		{}

		public bool UseSystemLanguage
		{
			get { return languageSelectionOptionsControl.UseSystemLanguage; }
			set { languageSelectionOptionsControl.UseSystemLanguage = value; }
		}

		/// <summary>
		/// Read-only here; the selection is set only through SetLanguages.
		/// </summary>
		public Galrotro.Base.Contracts.Language SelectedLanguage
		{
			get { return languageSelectionOptionsControl.SelectedLanguage; }
		}

		public void SetLanguages( IEnumerable<Galrotro.Base.Contracts.Language> languages, Galrotro.Base.Contracts.Language selectedLanguage )
		{ languageSelectionOptionsControl.SetLanguages( languages, selectedLanguage ); }

		#region Explicit implementation of IView members

		bool IView.Visible
		{
			get { return Visible; }
			set { Visible = value; }
		}

		bool IView.Enabled
		{
			get { return Enabled; }
			set { Enabled = value; }
		}

		#endregion
	}
}
