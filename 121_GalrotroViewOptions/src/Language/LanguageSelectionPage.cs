/*
 * An options page with a header image and title that hosts a LanguageSelectionOptionsControl in
 * one group filling the page. The ILanguageView members pass straight to that control, while the
 * explicit IView members map visibility and enabling onto the page itself.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using Galrotro.Gui.Interfaces.View;
using Galrotro.Resources;

namespace Galrotro.View.Options.Language
{
   using Language = Galrotro.Base.Contracts.Language;

   public class LanguageSelectionPage : OptionPage, ILanguageView, IView
   {
      private readonly LanguageSelectionOptionsControl languageSelectionOptionsControl;

      public LanguageSelectionPage()
      {
         // In design mode the header and group are not built, and the control field stays null.
         if (DesignMode) return;

         Header.Image = Images.ImgOptionsLanguage;
         Header.Text = Strings.PageLanguageTitle;

         ContentPanel.Dock = DockStyle.Fill;

         languageSelectionOptionsControl = new LanguageSelectionOptionsControl();

         // The group and its content panel are both set to fill, so the control gets the whole
         // page area.
         OptionGroup group = AddGroup(Strings.PageLanguageSubTitle);
         group.SetContentControl(languageSelectionOptionsControl);
         group.Dock = DockStyle.Fill;
         group.ContentPanel.Dock = DockStyle.Fill;
      }

      public void Init()
      {
      }

      public bool UseSystemLanguage
      {
         get { return languageSelectionOptionsControl.UseSystemLanguage; }
         set { languageSelectionOptionsControl.UseSystemLanguage = value; }
      }

      public Language SelectedLanguage { get { return languageSelectionOptionsControl.SelectedLanguage; } }

      public void SetLanguages(IEnumerable<Language> languages, Language selectedLanguage)
      {
         languageSelectionOptionsControl.SetLanguages(languages, selectedLanguage);
      }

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
   }
}
