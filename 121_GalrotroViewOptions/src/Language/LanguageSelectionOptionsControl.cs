/*
 * Lets the user choose between the system language and one picked from a sorted drop-down list.
 * SetLanguages fills the list and sets the radio buttons, and SelectedLanguage reads the choice
 * back. The CheckedChanged handler keeps the list enabled only while the explicit option is
 * chosen.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Galrotro.LogEngine;

namespace Galrotro.View.Options.Language
{
   using Language = Galrotro.Base.Contracts.Language;

   public partial class LanguageSelectionOptionsControl : UserControl
   {
      public LanguageSelectionOptionsControl()
      {
         InitializeComponent();

         // Outside design mode, the labels get their localized texts and pass clicks on to their
         // radio buttons, because the radio buttons have no text of their own.
         if (DesignMode) return;

         SetStringResources();
         RegisterEvents();
      }

      public bool UseSystemLanguage
      {
         get { return rdSystemLanguage.Checked; }
         set { rdSystemLanguage.Checked = value; }
      }

      public Language SelectedLanguage
      {
         get
         {
            if (UseSystemLanguage)
            {
               // Null stands for "use the system language", and any selection in the list is then
               // ignored.
               return null;
            }

            Language language = null;
            using (Tracer tracer = new Tracer())
            {
               try
               {
                  // The as cast gives null when nothing is selected or the item is not a Language.
                  language = cbLanguage.SelectedItem as Language;
               }
               catch (Exception exception)
               {
                  tracer.WriteErrorLine(exception.Message);
               }
            }
            return language;
         }
      }

      public void SetLanguages(IEnumerable<Language> languages, Language selectedLanguage)
      {
         cbLanguage.DataSource = languages;
         cbLanguage.DisplayMember = "Name";

         if (selectedLanguage == null)
         {
            rdSystemLanguage.Checked = true;
         }
         else
         {
            rdOtherLanguage.Checked = true;

            cbLanguage.SelectedItem = selectedLanguage;
            // The list is resized only when a language is preselected, to the widest name plus a
            // scroll bar; for example, a widest name of 120.6 pixels (cast to 120) and a 17-pixel
            // scroll bar give 137.
            Graphics graphics = cbLanguage.CreateGraphics();
            int newMaxWidth = 0;
            foreach (Language language in languages)
            {
               SizeF size = graphics.MeasureString(language.Name, cbLanguage.Font);
               newMaxWidth = (int)Math.Max(newMaxWidth, size.Width);
            }

            cbLanguage.Width = newMaxWidth + SystemInformation.VerticalScrollBarWidth;
         }
      }

      private void rdSystemLanguage_CheckedChanged(object sender, EventArgs e)
      {
         // This also runs when the other button is checked, because checking it unchecks this one.
         cbLanguage.Enabled = !rdSystemLanguage.Checked;
      }

      private void SetStringResources()
      {
         labelSystemLanguage.Text = Resources.Strings.PageLanguageSystem;
         labelOtherLanguage.Text = Resources.Strings.PageLanguageOther;
         labelNote.Text = Resources.Strings.ChangesTakeEffekt;
      }

      private void RegisterEvents()
      {
         labelSystemLanguage.Click += (sender, e) => rdSystemLanguage.PerformClick();
         labelOtherLanguage.Click += (sender, e) => rdOtherLanguage.PerformClick();
      }
   }
}
