/*
 * Lets the user choose what closing the main window does and whether to confirm first, as a user
 * control that a page hosts. CloseMode and AskBeforeClosing translate between the radio buttons
 * and checkbox and the enum value and flag. The constructor builds the layout first, then replaces
 * the designer texts with localized strings and wires up the label clicks. Each row pairs a
 * control in column 0 with a wrapping label in column 1.
 */
using System.Windows.Forms;
using Galrotro.Data;
using Galrotro.Resources;

namespace Galrotro.View.Options.StartAndExit
{
    /// <summary>
    /// Close-behaviour page section. Three radio buttons map to QualaliaExitMode and one checkbox maps
    /// to AskBeforeClosing. The labels are separate controls that forward clicks, so long texts can
    /// wrap.
    /// </summary>
    public class CloseOptionsControl : UserControl
    {
        #region Components

        private System.ComponentModel.IContainer components;
        private TableLayoutPanel tableLayoutPanel;
        private Label labelExit;
        private Label labelCloseNormal;
        private Label labelCloseBackground;
        private Label labelCloseOptions;
        /// <summary>
        /// All three radio buttons share tableLayoutPanel as their container, so checking one
        /// unchecks the other two.
        /// </summary>
        private RadioButton rdCloseBackground;
        private RadioButton rdCloseNormal;
        private RadioButton rdExit;
        private CheckBox chkAsk;
        private Label labelAsk;

        #endregion

        #region Constructors

        public CloseOptionsControl ()
        {
            InitializeComponent ();
            // In design mode the designer's English placeholder texts stay, and the labels do not
            // forward clicks.
            if (DesignMode)
                return;

            SetStringResources ();
            RegisterLabelClickEvents ();
        }

        #endregion

        #region Public Properties

        public QualaliaExitMode CloseMode
        {
            // Background is tested first, then normal. ExitCompletly is the fallback, so it is
            // also returned when no button is checked.
            get
            {
                if (rdCloseBackground.Checked)
                    return QualaliaExitMode.CloseToTray;

                if (rdCloseNormal.Checked)
                    return QualaliaExitMode.CloseToActiveToggle;

                return QualaliaExitMode.ExitCompletly;
            }
            set
            {
                // CloseToActive and CloseToActiveToggle both check rdCloseNormal, so writing
                // CloseToActive reads back as CloseToActiveToggle. Any other value leaves the
                // buttons as they were.
                switch (value)
                {
                    case QualaliaExitMode.CloseToTray:
                        rdCloseBackground.Checked = true;
                        break;
                    case QualaliaExitMode.ExitCompletly:
                        rdExit.Checked = true;
                        break;
                    case QualaliaExitMode.CloseToActiveToggle:
                    case QualaliaExitMode.CloseToActive:
                        rdCloseNormal.Checked = true;
                        break;
                }
            }
        }

        /// <summary>
        /// Reads and writes the checkbox directly; the control keeps no separate state for this
        /// flag.
        /// </summary>
        public bool AskBeforeClosing
        {
            get { return chkAsk.Checked; }
            set { chkAsk.Checked = value; }
        }

        #endregion

        #region Eine kleine Helfer

        private void SetStringResources ()
        {
            // Layout is suspended so the table re-measures only once after all five texts change.
            // Localized texts can wrap to more lines and change the row heights.
            tableLayoutPanel.SuspendLayout ();
            labelCloseOptions.Text = Strings.ExitWhen;
            labelCloseBackground.Text = Strings.ExitRunInBackground;
            labelCloseNormal.Text = Strings.ExitCloseAllWindows;
            labelExit.Text = Strings.ExitCompletely;
            labelAsk.Text = Strings.PageStartupAsk;
            tableLayoutPanel.ResumeLayout (true);
        }

        private void RegisterLabelClickEvents ()
        {
            // PerformClick makes a label click act like a click on the radio button itself,
            // including unchecking the others.
            labelCloseBackground.Click += (sender, e) => rdCloseBackground.PerformClick ();
            labelCloseNormal.Click += (sender, e) => rdCloseNormal.PerformClick ();
            labelExit.Click += (sender, e) => rdExit.PerformClick ();
            // CheckBox has no PerformClick method, so a helper toggles the box instead.
            labelAsk.Click += (sender, e) => PerformCheckBoxClick (chkAsk);
        }

        private void PerformCheckBoxClick (CheckBox box)
        {
            // A disabled checkbox ignores label clicks, just as it ignores direct clicks.
            if (box.Enabled)
                box.Checked = !box.Checked;
        }

        #endregion

        #region Component Designer generated code

        protected override void Dispose (bool disposing)
        {
            // components is disposed only on the managed dispose path and only when it exists;
            // base.Dispose then disposes the child controls.
            if (disposing && (components != null))
                components.Dispose ();
            base.Dispose (disposing);
        }

        private void InitializeComponent ()
        {
            this.tableLayoutPanel = new System.Windows.Forms.TableLayoutPanel ();
            this.labelExit = new System.Windows.Forms.Label ();
            this.labelAsk = new System.Windows.Forms.Label ();
            this.labelCloseNormal = new System.Windows.Forms.Label ();
            this.labelCloseBackground = new System.Windows.Forms.Label ();
            this.labelCloseOptions = new System.Windows.Forms.Label ();
            this.chkAsk = new System.Windows.Forms.CheckBox ();
            this.rdCloseBackground = new System.Windows.Forms.RadioButton ();
            this.rdCloseNormal = new System.Windows.Forms.RadioButton ();
            this.rdExit = new System.Windows.Forms.RadioButton ();
            this.tableLayoutPanel.SuspendLayout ();
            this.SuspendLayout ();
            // 
            // tableLayoutPanel
            // 
            this.tableLayoutPanel.AutoSize = true;
            this.tableLayoutPanel.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            // Column 0 holds the radio buttons and the checkbox, and column 1 holds their labels;
            // both columns size to their content.
            this.tableLayoutPanel.ColumnCount = 2;
            this.tableLayoutPanel.ColumnStyles.Add (new System.Windows.Forms.ColumnStyle ());
            this.tableLayoutPanel.ColumnStyles.Add (new System.Windows.Forms.ColumnStyle ());
            // Rows are laid out as: 0 heading, 1 background, 2 normal, 3 exit, 4 empty spacer, 5
            // ask checkbox.
            this.tableLayoutPanel.Controls.Add (this.labelExit, 1, 3);
            this.tableLayoutPanel.Controls.Add (this.labelAsk, 1, 5);
            this.tableLayoutPanel.Controls.Add (this.labelCloseNormal, 1, 2);
            this.tableLayoutPanel.Controls.Add (this.labelCloseBackground, 1, 1);
            this.tableLayoutPanel.Controls.Add (this.labelCloseOptions, 0, 0);
            this.tableLayoutPanel.Controls.Add (this.chkAsk, 0, 5);
            this.tableLayoutPanel.Controls.Add (this.rdCloseBackground, 0, 1);
            this.tableLayoutPanel.Controls.Add (this.rdCloseNormal, 0, 2);
            this.tableLayoutPanel.Controls.Add (this.rdExit, 0, 3);
            this.tableLayoutPanel.Location = new System.Drawing.Point (0, 0);
            this.tableLayoutPanel.Margin = new System.Windows.Forms.Padding (0);
            // Equal minimum and maximum widths fix the width at 383. The height of 0 leaves height
            // unbounded, so GrowAndShrink can follow wrapped labels.
            this.tableLayoutPanel.MaximumSize = new System.Drawing.Size (383, 0);
            this.tableLayoutPanel.MinimumSize = new System.Drawing.Size (383, 0);
            this.tableLayoutPanel.Name = "tableLayoutPanel";
            this.tableLayoutPanel.RowCount = 6;
            this.tableLayoutPanel.RowStyles.Add (new System.Windows.Forms.RowStyle ());
            this.tableLayoutPanel.RowStyles.Add (new System.Windows.Forms.RowStyle ());
            this.tableLayoutPanel.RowStyles.Add (new System.Windows.Forms.RowStyle ());
            this.tableLayoutPanel.RowStyles.Add (new System.Windows.Forms.RowStyle ());
            // Row 4 is a fixed 15-pixel gap below the exit choices. Row 3 ends at 60 + 13 + 3 =
            // 76, so labelAsk sits at 76 + 15 + 3 = 94.
            this.tableLayoutPanel.RowStyles.Add (new System.Windows.Forms.RowStyle (System.Windows.Forms.SizeType.Absolute, 15F));
            this.tableLayoutPanel.RowStyles.Add (new System.Windows.Forms.RowStyle ());
            this.tableLayoutPanel.RowStyles.Add (new System.Windows.Forms.RowStyle (System.Windows.Forms.SizeType.Absolute, 20F));
            this.tableLayoutPanel.RowStyles.Add (new System.Windows.Forms.RowStyle (System.Windows.Forms.SizeType.Absolute, 20F));
            this.tableLayoutPanel.Size = new System.Drawing.Size (383, 111);
            this.tableLayoutPanel.TabIndex = 17;
            // 
            // labelExit
            // 
            this.labelExit.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.labelExit.AutoSize = true;
            this.labelExit.Location = new System.Drawing.Point (21, 60);
            // Zero side margins keep the label flush with column 0. That column is 21 pixels wide
            // because the 15-pixel checkbox plus 3-pixel margins on each side is its widest entry,
            // so every label here starts at x 21.
            this.labelExit.Margin = new System.Windows.Forms.Padding (0, 3, 0, 3);
            // A width cap of 360 makes AutoSize wrap long texts, and 21 + 360 = 381 still fits in
            // the 383-pixel table.
            this.labelExit.MaximumSize = new System.Drawing.Size (360, 0);
            this.labelExit.Name = "labelExit";
            this.labelExit.Size = new System.Drawing.Size (97, 13);
            this.labelExit.TabIndex = 41;
            this.labelExit.Text = "Exit this application";
            // 
            // labelAsk
            // 
            this.labelAsk.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.labelAsk.AutoSize = true;
            this.labelAsk.Location = new System.Drawing.Point (21, 94);
            this.labelAsk.Margin = new System.Windows.Forms.Padding (0, 3, 0, 3);
            this.labelAsk.MaximumSize = new System.Drawing.Size (360, 0);
            this.labelAsk.Name = "labelAsk";
            this.labelAsk.Size = new System.Drawing.Size (322, 13);
            this.labelAsk.TabIndex = 42;
            this.labelAsk.Text = "Ask before closing the application window or exiting the application";
            // 
            // labelCloseNormal
            // 
            this.labelCloseNormal.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.labelCloseNormal.AutoSize = true;
            this.labelCloseNormal.Location = new System.Drawing.Point (21, 41);
            this.labelCloseNormal.Margin = new System.Windows.Forms.Padding (0, 3, 0, 3);
            this.labelCloseNormal.MaximumSize = new System.Drawing.Size (360, 0);
            this.labelCloseNormal.Name = "labelCloseNormal";
            this.labelCloseNormal.Size = new System.Drawing.Size (250, 13);
            this.labelCloseNormal.TabIndex = 40;
            this.labelCloseNormal.Text = "Close the window, but run this application as normal";
            // 
            // labelCloseBackground
            // 
            this.labelCloseBackground.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.labelCloseBackground.AutoSize = true;
            this.labelCloseBackground.Location = new System.Drawing.Point (21, 22);
            this.labelCloseBackground.Margin = new System.Windows.Forms.Padding (0, 3, 0, 3);
            this.labelCloseBackground.MaximumSize = new System.Drawing.Size (360, 0);
            this.labelCloseBackground.Name = "labelCloseBackground";
            this.labelCloseBackground.Size = new System.Drawing.Size (291, 13);
            this.labelCloseBackground.TabIndex = 39;
            this.labelCloseBackground.Text = "Close the window, but run this application in the background";
            // 
            // labelCloseOptions
            // 
            this.labelCloseOptions.AutoSize = true;
            // Spanning both columns keeps the heading from being squeezed into narrow column 0.
            this.tableLayoutPanel.SetColumnSpan (this.labelCloseOptions, 2);
            this.labelCloseOptions.Location = new System.Drawing.Point (3, 3);
            this.labelCloseOptions.Margin = new System.Windows.Forms.Padding (3);
            this.labelCloseOptions.MaximumSize = new System.Drawing.Size (380, 0);
            this.labelCloseOptions.Name = "labelCloseOptions";
            this.labelCloseOptions.Size = new System.Drawing.Size (288, 13);
            this.labelCloseOptions.TabIndex = 4;
            this.labelCloseOptions.Text = "When the Close button is clicked in the application window:";
            // 
            // chkAsk
            // 
            this.chkAsk.AutoSize = true;
            // The checkbox keeps the default 3-pixel margin, which puts it at y 94 level with
            // labelAsk and ends the table at 94 + 14 + 3 = 111.
            this.chkAsk.Location = new System.Drawing.Point (3, 94);
            this.chkAsk.Name = "chkAsk";
            this.chkAsk.Size = new System.Drawing.Size (15, 14);
            this.chkAsk.TabIndex = 39;
            this.chkAsk.UseVisualStyleBackColor = true;
            // 
            // rdCloseBackground
            // 
            this.rdCloseBackground.AutoSize = true;
            this.rdCloseBackground.Location = new System.Drawing.Point (3, 22);
            this.rdCloseBackground.Name = "rdCloseBackground";
            this.rdCloseBackground.Size = new System.Drawing.Size (14, 13);
            this.rdCloseBackground.TabIndex = 11;
            this.rdCloseBackground.TabStop = true;
            this.rdCloseBackground.UseVisualStyleBackColor = true;
            // 
            // rdCloseNormal
            // 
            this.rdCloseNormal.AutoSize = true;
            this.rdCloseNormal.Location = new System.Drawing.Point (3, 41);
            this.rdCloseNormal.Name = "rdCloseNormal";
            this.rdCloseNormal.Size = new System.Drawing.Size (14, 13);
            this.rdCloseNormal.TabIndex = 12;
            this.rdCloseNormal.UseVisualStyleBackColor = true;
            // 
            // rdExit
            // 
            this.rdExit.AutoSize = true;
            this.rdExit.Location = new System.Drawing.Point (3, 60);
            this.rdExit.Name = "rdExit";
            this.rdExit.Size = new System.Drawing.Size (14, 13);
            this.rdExit.TabIndex = 13;
            this.rdExit.UseVisualStyleBackColor = true;
            // 
            // CloseOptionsControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF (6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            this.Controls.Add (this.tableLayoutPanel);
            this.Name = "CloseOptionsControl";
            this.Size = new System.Drawing.Size (383, 181);
            // Layout resumes without an immediate pass, then PerformLayout runs a single pass once
            // every control is in place.
            this.tableLayoutPanel.ResumeLayout (false);
            this.tableLayoutPanel.PerformLayout ();
            this.ResumeLayout (false);
            this.PerformLayout ();
        }

        #endregion
    }
}
