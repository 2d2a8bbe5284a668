/*
 * A language options page that lets the user keep the system language or pick one from a drop-down
 * list. The caller supplies the candidate list through Languages and the saved choice through
 * CurrentLanguageName, then calls Init to fill the combo box and preselect the entry whose
 * RegistryKey matches. The radio buttons and the combo box hold all later state, so
 * SelectedLanguage reads the choice back from them. The combo box is enabled only while the
 * other-language radio button is checked.
 */
using System;

using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using Galrotro.Gui.Interfaces.View;
using Galrotro.LogEngine;
using Galrotro.Base.Contracts;

namespace Galrotro.View.Options
{
    internal partial class LanguageControl : UserControlBase, Galrotro.Gui.Interfaces.View.ILanguageView
    {
        /// <summary>
        /// Copy of the list last passed to Languages; Init reads it to fill the combo box.
        /// </summary>
        private List<Language> languages = new List<Language>(10);
        Galrotro.Base.Contracts.Language selectedLanguage;
        string currentLanguageName;

        internal LanguageControl(string image) : base(image)
        {
            InitializeComponent();
            InitControls();
            // Stays empty until CurrentLanguageName is set; Init compares it against each
            // RegistryKey.
            currentLanguageName = string.Empty;
        }

        #region Private Functions

        private void InitControls()
        {
            OptionsTitle = Resources.Strings.PageLanguageTitle;
            OptionsFirstTitle = Resources.Strings.PageLanguageSubTitle;

            optionsPageHeader.IconImage = iconImage;
            optionsPageHeader.Title = OptionsTitle;
            optionsPageHeader.FirstTitle = OptionsFirstTitle;
            optionsPageHeader.Location = headerLocation;

            labelSystemLanguage.Text = Resources.Strings.PageLanguageSystem;
            labelOtherLanguage.Text = Resources.Strings.PageLanguageOther;            
            labelNote.Text = Resources.Strings.ChangesTakeEffekt;
        }

        #endregion

        #region ILanguageView implementation

        public bool UseSystemLanguage
        {
            // Sets both buttons, so exactly one is checked after any assignment.
            set
            {
                rdSystemLanguage.Checked = value;
                rdOtherLanguage.Checked = !value;
            }
            get
            {
                return rdSystemLanguage.Checked;
            }
        }

        public Language SelectedLanguage
        {
            // Recomputed on every read: the field is reset to null, and a language is returned
            // only when the other-language button is checked and a combo item is selected. Any
            // exception is logged, and the result is then null.
            get
            {
                using (Tracer tracer = new Tracer())
                {
                    
                    selectedLanguage = null;

                    if (!UseSystemLanguage)
                    {
                        try
                        {
                            if (languages != null && cbLanguage.SelectedIndex != -1)
                            {
                                CBLanguage cbl = cbLanguage.SelectedItem as CBLanguage;
                                if (cbl != null)
                                {
                                    selectedLanguage = cbl.Language;
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            tracer.WriteErrorLine(ex.Message);
                        }
                    }
                }

                return selectedLanguage;
            }

            set
            {
                selectedLanguage = value;
            }
        }

        public string CurrentLanguageName
        {
            set
            {
                currentLanguageName = value;
            }
        }

        public IEnumerable<Galrotro.Base.Contracts.Language> Languages
        {
            set
            {
                // Takes a private copy, so later changes to the caller's collection do not reach
                // Init.
                languages = new List<Language>(value);
            }
        }

        /// <summary>
        /// Must run after Languages and CurrentLanguageName are set, because it reads both.
        /// </summary>
        public void Init()
        {
            // first clear the language control
            selectedLanguage = null;
            cbLanguage.Text = string.Empty;
            cbLanguage.Items.Clear();

            Graphics g = cbLanguage.CreateGraphics();
            
            foreach (Language lang in languages)
            {
                cbLanguage.Items.Add(new CBLanguage(lang.Name, lang));
                
                // Keeps the widest measured name plus 10 pixels. For example, with a current width
                // of 120 and a name measuring 150, DropDownWidth becomes 160 and the box itself
                // 170.
                this.cbLanguage.DropDownWidth = Math.Max(cbLanguage.DropDownWidth, g.MeasureString(lang.Name, cbLanguage.Font).ToSize().Width + 10);
                this.cbLanguage.Width = cbLanguage.DropDownWidth + 10;

                // If several languages share the key, the last one in the list is preselected.
                if (lang.RegistryKey == currentLanguageName)
                {
                    selectedLanguage = lang;
                }
            }

            if (selectedLanguage != null)
            {
                // Selection is by display name, not by list position, because the combo box is
                // sorted and its order can differ from the list.
                cbLanguage.SelectedIndex = cbLanguage.FindStringExact(selectedLanguage.Name);
            }
            else
            {
                cbLanguage.SelectedIndex = 0;
            }
            
            // Matches the combo box state to the current radio choice, in case no CheckedChanged
            // event has fired yet.
            cbLanguage.Enabled = !UseSystemLanguage;
        }

        #endregion

        #region Private Event Functions

        private void rdSystemLanguage_CheckedChanged(object sender, EventArgs e)
        {
            // Only the system button has this handler. Unchecking it also raises the event,
            // because the two buttons share a container and clear each other.
            cbLanguage.Enabled = !rdSystemLanguage.Checked;
        }

        #endregion

        #region View Interface Members
        /// <summary>
        /// Explicit interface members that forward to the control's own Visible and Enabled.
        /// </summary>
        bool Contracts.View.IView.Visible { get { return Visible; } set { Visible = value; } }
        bool Contracts.View.IView.Enabled { get { return Enabled; } set { Enabled = value; } }
        #endregion

        /// <summary>
        /// Combo item wrapper; the combo box shows and sorts items by ToString, so the name is the
        /// visible text.
        /// </summary>
        private class CBLanguage
        {
            private readonly string name;
            private readonly Galrotro.Base.Contracts.Language lang;

            public CBLanguage(string name, Galrotro.Base.Contracts.Language lang)
            {
                this.name = name;
                this.lang = lang;
            }

            public override string ToString()
            {
                return name;
            }

            public Galrotro.Base.Contracts.Language Language
            {
                get { return lang; }
            }
        }
    }
}
