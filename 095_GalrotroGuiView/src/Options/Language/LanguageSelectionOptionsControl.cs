/*
 * Lets the user choose between the system language and a language picked from a drop-down list,
 * with a note below the choices. SetLanguages binds the list, sizes it to the widest name and
 * selects the radio that matches the given language, where null stands for the system language.
 * SelectedLanguage reads the choice back the same way and returns null for the system language.
 * The list is enabled only while the other-language radio is selected.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Galrotro.Base.Contracts;
using Galrotro.LogEngine;
using Galrotro.Resources;
using Control = System.Windows.Forms.Control;

namespace Galrotro.Gui.View.Options.Language
{
    public class LanguageSelectionOptionsControl : UserControl
    {
        private IContainer components;
        private TableLayoutPanel tableLayoutPanel;
        private RadioButton rdOtherLanguage;
        private RadioButton rdSystemLanguage;
        private Label labelOtherLanguage;
        private Label labelSystemLanguage;
        private ComboBox cbLanguage;
        private Label labelNote;
        private TableLayoutPanel tableLayoutPanel1;

        public LanguageSelectionOptionsControl()
        {
            InitializeComponent();
            // Mono's preferred size leaves out the note's table, anchored to the bottom: the control shrank to the
            // language table, and the note's table, in front, covered it. It keeps its designed height.
            MinimumSize = new Size(0, Height);

            if (DesignMode)
                return;

            SetStringResources();
            RegisterEvents();
        }

        public bool UseSystemLanguage
        {
            get { return rdSystemLanguage.Checked; }
            set { rdSystemLanguage.Checked = value; }
        }

        /// <summary>
        /// Returns null when the system language is chosen, and also when reading the selected item
        /// throws; in that case the error's message is written through the tracer.
        /// </summary>
        public Base.Contracts.Language SelectedLanguage
        {
            get
            {
                if (UseSystemLanguage)
                    return null;

                Base.Contracts.Language selectedLanguage = null;
                using (var tracer = new Tracer())
                {
                    try
                    {
                        selectedLanguage = cbLanguage.SelectedItem as Base.Contracts.Language;
                    } catch (Exception ex)
                    {
                        tracer.WriteErrorLine(ex.Message);
                    }
                }
                return selectedLanguage;
            }
        }

        /// <summary>
        /// Binding comes first because it supplies the items that the width loop measures. The
        /// radio chosen below then decides, through rdSystemLanguage_CheckedChanged, whether the
        /// list is enabled.
        /// </summary>
        public void SetLanguages(IEnumerable<Base.Contracts.Language> languages, Base.Contracts.Language selectedLanguage)
        {
            cbLanguage.DataSource = languages;
            cbLanguage.DisplayMember = "Name";

            var g = cbLanguage.CreateGraphics();

            // Sizes the box to the widest name plus the scrollbar, for example 90 px + 17 px = 107
            // px. The name is measured as the box draws it: Mono's MeasureString leaves out the margins of the
            // .NET Framework's, and the box cut the name.
            int maxWidth = 0;
            foreach (Base.Contracts.Language language in languages)
            {
                var size = TextRenderer.MeasureText(g, language.Name, cbLanguage.Font);
                maxWidth = Math.Max(maxWidth, size.Width);
            }
            cbLanguage.Width = maxWidth + SystemInformation.VerticalScrollBarWidth;

            // A null language selects the system radio and leaves the list's own selection as the
            // binding set it.
            if (selectedLanguage == null)
            {
                rdSystemLanguage.Checked = true;
                return;
            }

            // Checking this radio unchecks the system radio in the same table, and that radio's
            // handler then enables the list before the given language is selected in it.
            rdOtherLanguage.Checked = true;
            cbLanguage.SelectedItem = selectedLanguage;
        }

        /// <summary>
        /// Only the system radio is hooked: the two radios share a container, so a change to either
        /// one also changes this one.
        /// </summary>
        private void rdSystemLanguage_CheckedChanged(object sender, EventArgs e)
        {
            cbLanguage.Enabled = !rdSystemLanguage.Checked;
        }

        private void SetStringResources()
        {
            labelSystemLanguage.Text = Strings.PageLanguageSystem;
            labelOtherLanguage.Text = Strings.PageLanguageOther;
            labelNote.Text = Strings.ChangesTakeEffekt;
        }

        private void RegisterEvents()
        {
            labelSystemLanguage.Click += delegate { rdSystemLanguage.PerformClick(); };
            labelOtherLanguage.Click += delegate { rdOtherLanguage.PerformClick(); };
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();

            base.Dispose(disposing);
        }

        /// <summary>
        /// The language choices sit in an auto-sized table at the top. The note has its own table,
        /// anchored to the bottom at y 89, inside a control 150 high.
        /// </summary>
        private void InitializeComponent()
        {
            tableLayoutPanel = new TableLayoutPanel();
            labelOtherLanguage = new Label();
            rdOtherLanguage = new RadioButton();
            rdSystemLanguage = new RadioButton();
            labelSystemLanguage = new Label();
            cbLanguage = new ComboBox();
            labelNote = new Label();
            tableLayoutPanel1 = new TableLayoutPanel();
            tableLayoutPanel.SuspendLayout();
            tableLayoutPanel1.SuspendLayout();
            SuspendLayout();

            tableLayoutPanel.AutoSize = true;
            tableLayoutPanel.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            tableLayoutPanel.ColumnCount = 2;
            tableLayoutPanel.ColumnStyles.Add(new ColumnStyle());
            tableLayoutPanel.ColumnStyles.Add(new ColumnStyle());
            tableLayoutPanel.Controls.Add(labelOtherLanguage, 1, 1);
            tableLayoutPanel.Controls.Add(rdOtherLanguage, 0, 1);
            tableLayoutPanel.Controls.Add(rdSystemLanguage, 0, 0);
            tableLayoutPanel.Controls.Add(labelSystemLanguage, 1, 0);
            tableLayoutPanel.Controls.Add(cbLanguage, 1, 2);
            tableLayoutPanel.Location = new Point(0, 0);
            tableLayoutPanel.Margin = new Padding(0);
            tableLayoutPanel.MaximumSize = new Size(383, 0);
            tableLayoutPanel.MinimumSize = new Size(383, 0);
            tableLayoutPanel.Name = "tableLayoutPanel";
            tableLayoutPanel.RowCount = 3;
            tableLayoutPanel.RowStyles.Add(new RowStyle());
            tableLayoutPanel.RowStyles.Add(new RowStyle());
            tableLayoutPanel.RowStyles.Add(new RowStyle());
            tableLayoutPanel.Size = new Size(383, 65);
            tableLayoutPanel.TabIndex = 18;

            labelOtherLanguage.Anchor = AnchorStyles.Left;
            labelOtherLanguage.AutoSize = true;
            labelOtherLanguage.Location = new Point(20, 22);
            labelOtherLanguage.Margin = new Padding(0, 3, 0, 3);
            labelOtherLanguage.MaximumSize = new Size(360, 0);
            labelOtherLanguage.Name = "labelOtherLanguage";
            labelOtherLanguage.Size = new Size(103, 13);
            labelOtherLanguage.TabIndex = 40;
            labelOtherLanguage.Text = "labelOtherLanguage";

            rdOtherLanguage.AutoSize = true;
            rdOtherLanguage.Location = new Point(3, 22);
            rdOtherLanguage.Name = "rdOtherLanguage";
            rdOtherLanguage.Size = new Size(14, 13);
            rdOtherLanguage.TabIndex = 12;
            rdOtherLanguage.UseVisualStyleBackColor = true;

            rdSystemLanguage.AutoSize = true;
            rdSystemLanguage.Location = new Point(3, 3);
            rdSystemLanguage.Name = "rdSystemLanguage";
            rdSystemLanguage.Size = new Size(14, 13);
            rdSystemLanguage.TabIndex = 11;
            rdSystemLanguage.TabStop = true;
            rdSystemLanguage.UseVisualStyleBackColor = true;
            rdSystemLanguage.CheckedChanged += rdSystemLanguage_CheckedChanged;

            labelSystemLanguage.Anchor = AnchorStyles.Left;
            labelSystemLanguage.AutoSize = true;
            labelSystemLanguage.Location = new Point(20, 3);
            labelSystemLanguage.Margin = new Padding(0, 3, 0, 3);
            labelSystemLanguage.MaximumSize = new Size(360, 0);
            labelSystemLanguage.Name = "labelSystemLanguage";
            labelSystemLanguage.Size = new Size(111, 13);
            labelSystemLanguage.TabIndex = 39;
            labelSystemLanguage.Text = "labelSystemLanguage";

            cbLanguage.Anchor = AnchorStyles.Left;
            cbLanguage.DropDownStyle = ComboBoxStyle.DropDownList;
            cbLanguage.FormattingEnabled = true;
            cbLanguage.Location = new Point(23, 41);
            cbLanguage.Name = "cbLanguage";
            cbLanguage.Size = new Size(148, 21);
            cbLanguage.Sorted = true;
            cbLanguage.TabIndex = 41;

            labelNote.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            labelNote.AutoSize = true;
            labelNote.Location = new Point(3, 42);
            labelNote.Margin = new Padding(3);
            labelNote.MaximumSize = new Size(360, 0);
            labelNote.Name = "labelNote";
            labelNote.Size = new Size(52, 13);
            labelNote.TabIndex = 41;
            labelNote.Text = "labelNote";

            tableLayoutPanel1.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            tableLayoutPanel1.ColumnCount = 1;
            tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 20F));
            tableLayoutPanel1.Controls.Add(labelNote, 0, 0);
            tableLayoutPanel1.Location = new Point(0, 89);
            tableLayoutPanel1.Margin = new Padding(0);
            tableLayoutPanel1.Name = "tableLayoutPanel1";
            tableLayoutPanel1.RowCount = 1;
            tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 58F));
            tableLayoutPanel1.Size = new Size(383, 58);
            tableLayoutPanel1.TabIndex = 42;

            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            AutoSize = true;
            Controls.Add(tableLayoutPanel1);
            Controls.Add(tableLayoutPanel);
            Name = "LanguageSelectionOptionsControl";
            Size = new Size(383, 150);
            tableLayoutPanel.ResumeLayout(false);
            tableLayoutPanel.PerformLayout();
            tableLayoutPanel1.ResumeLayout(false);
            tableLayoutPanel1.PerformLayout();
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
