/*
 * Lets the user choose how the application behaves when Windows starts, as a user control hosted
 * on a page. StartMode converts between the three radio buttons and QualaliaStartMode.
 * StartInBackgroundOptionChanged reports each change of the background button. The constructor
 * builds the layout, then replaces placeholder texts with localized strings and wires up the label
 * clicks and the event.
 */
using System;
using System.Windows.Forms;
using Galrotro.Data;
using Galrotro.Resources;

namespace Galrotro.View.Options.StartAndExit
{
    /// <summary>
    /// Windows-startup page section. Three radio buttons map to QualaliaStartMode, with labels
    /// forwarding clicks so long texts can wrap.
    /// </summary>
    public class StartOptionsControl : UserControl
    {
        #region Components
        private System.ComponentModel.IContainer components;
        private TableLayoutPanel tableLayoutPanel;
        private Label labelNoStart;
        private Label labelNormal;
        private Label labelBackground;
        private Label labelStartOptions;
        /// <summary>
        /// All three buttons share tableLayoutPanel as their container, so checking one unchecks
        /// the others.
        /// </summary>
        private RadioButton rdbBackground;
        private RadioButton rdNormal;
        private RadioButton rdbNoStart;
        #endregion

        #region Constructors

        public StartOptionsControl()
        {
            InitializeComponent();
            // In design mode the placeholder texts stay, and neither the label clicks nor the
            // event are wired up.
            if (DesignMode)
                return;
            
            SetStringResources ();
            RegisterEvents ();
        }

        #endregion

        #region Public Properties

        public QualaliaStartMode StartMode
        {
            get
            {
                // Background is tested first, then normal. StartNoStart is the fallback, so it is
                // also returned when no button is checked, as on a fresh control before StartMode
                // is set.
                if (rdbBackground.Checked)
                    return QualaliaStartMode.StartInTray;

                if (rdNormal.Checked)
                    return QualaliaStartMode.StartWindowsNormal;

                return QualaliaStartMode.StartNoStart;
            }
            set
            {
                // Values outside these three cases leave the buttons unchanged. Setting
                // StartInTray, or moving away from it, also raises StartInBackgroundOptionChanged.
                switch (value)
                {
                    case QualaliaStartMode.StartInTray:
                        rdbBackground.Checked = true;
                        break;
                    case QualaliaStartMode.StartWindowsNormal:
                        rdNormal.Checked = true;
                        break;
                    case QualaliaStartMode.StartNoStart:
                        rdbNoStart.Checked = true;
                        break;
                }
            }
        }

        #endregion

        #region Events

        /// <summary>
        /// Raised whenever rdbBackground's Checked flips either way, including when the StartMode
        /// setter changes it. The arguments carry no state, so handlers read StartMode to learn the
        /// new choice.
        /// </summary>
        public event EventHandler StartInBackgroundOptionChanged;

        #endregion

        #region Eine kleine Helfer

        private void SetStringResources ()
        {
            // Each label wraps at 360 pixels if its translated text is long.
            labelStartOptions.Text = Strings.StartWhenWindowsStartsUp;
            labelBackground.Text = Strings.StartInBackground;
            labelNormal.Text = Strings.StartAsNormal;
            labelNoStart.Text = Strings.StartNo;
        }

        private void RegisterEvents ()
        {
            tableLayoutPanel.SuspendLayout ();
            labelBackground.Click += (sender, e) => rdbBackground.PerformClick ();
            labelNormal.Click += (sender, e) => rdNormal.PerformClick ();
            labelNoStart.Click += (sender, e) => rdbNoStart.PerformClick ();
            // Only the background button is observed, so switching between normal and no start
            // raises nothing.
            rdbBackground.CheckedChanged += (sender, e) => InvokeStartInBackgroundOptionChanged (e);
            tableLayoutPanel.ResumeLayout (true);
        }

        private void InvokeStartInBackgroundOptionChanged (EventArgs e)
        {
            // Copying the delegate first means a handler removed between the null test and the
            // call cannot turn the call into a null invocation.
            var eventHandler = StartInBackgroundOptionChanged;
            if (eventHandler != null)
                eventHandler (this, e);
        }

        #endregion

        #region Component Designer generated code

        protected override void Dispose (bool disposing)
        {
            // components is disposed only on the managed dispose path and only when it exists;
            // base.Dispose handles the child controls.
            if (disposing && (components != null))
                components.Dispose ();
            base.Dispose (disposing);
        }

        private void InitializeComponent ()
        {
            this.tableLayoutPanel = new System.Windows.Forms.TableLayoutPanel ();
            this.labelNoStart = new System.Windows.Forms.Label ();
            this.labelNormal = new System.Windows.Forms.Label ();
            this.labelBackground = new System.Windows.Forms.Label ();
            this.labelStartOptions = new System.Windows.Forms.Label ();
            this.rdbBackground = new System.Windows.Forms.RadioButton ();
            this.rdNormal = new System.Windows.Forms.RadioButton ();
            this.rdbNoStart = new System.Windows.Forms.RadioButton ();
            this.tableLayoutPanel.SuspendLayout ();
            this.SuspendLayout ();
            // 
            // tableLayoutPanel
            // 
            this.tableLayoutPanel.AutoSize = true;
            this.tableLayoutPanel.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            // Column 0 is 20 pixels wide, the 14-pixel radio button plus 3-pixel margins, which is
            // why the labels start at x 20.
            this.tableLayoutPanel.ColumnCount = 2;
            this.tableLayoutPanel.ColumnStyles.Add (new System.Windows.Forms.ColumnStyle ());
            this.tableLayoutPanel.ColumnStyles.Add (new System.Windows.Forms.ColumnStyle ());
            // Rows are laid out as: 0 heading across both columns, 1 background, 2 normal, 3 no
            // start.
            this.tableLayoutPanel.Controls.Add (this.labelNoStart, 1, 3);
            this.tableLayoutPanel.Controls.Add (this.labelNormal, 1, 2);
            this.tableLayoutPanel.Controls.Add (this.labelBackground, 1, 1);
            this.tableLayoutPanel.Controls.Add (this.labelStartOptions, 0, 0);
            this.tableLayoutPanel.Controls.Add (this.rdbBackground, 0, 1);
            this.tableLayoutPanel.Controls.Add (this.rdNormal, 0, 2);
            this.tableLayoutPanel.Controls.Add (this.rdbNoStart, 0, 3);
            this.tableLayoutPanel.Location = new System.Drawing.Point (0, 0);
            this.tableLayoutPanel.Margin = new System.Windows.Forms.Padding (0);
            // The width is fixed at 383. The height of 0 leaves height open, so the table grows
            // when labels wrap.
            this.tableLayoutPanel.MaximumSize = new System.Drawing.Size (383, 0);
            this.tableLayoutPanel.MinimumSize = new System.Drawing.Size (383, 0);
            this.tableLayoutPanel.Name = "tableLayoutPanel";
            this.tableLayoutPanel.RowCount = 4;
            this.tableLayoutPanel.RowStyles.Add (new System.Windows.Forms.RowStyle ());
            this.tableLayoutPanel.RowStyles.Add (new System.Windows.Forms.RowStyle ());
            this.tableLayoutPanel.RowStyles.Add (new System.Windows.Forms.RowStyle ());
            this.tableLayoutPanel.RowStyles.Add (new System.Windows.Forms.RowStyle ());
            this.tableLayoutPanel.RowStyles.Add (new System.Windows.Forms.RowStyle (System.Windows.Forms.SizeType.Absolute, 20F));
            this.tableLayoutPanel.Size = new System.Drawing.Size (383, 76);
            this.tableLayoutPanel.TabIndex = 16;
            // 
            // labelNoStart
            // 
            this.labelNoStart.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.labelNoStart.AutoSize = true;
            // Rows step by 19 pixels, 13 of text plus 3 above and below, giving 22, 41 and 60; the
            // table ends at 60 + 13 + 3 = 76.
            this.labelNoStart.Location = new System.Drawing.Point (20, 60);
            // Zero side margins place the label directly after column 0.
            this.labelNoStart.Margin = new System.Windows.Forms.Padding (0, 3, 0, 3);
            // 20 + 360 = 380 keeps wrapped text inside the 383-pixel table.
            this.labelNoStart.MaximumSize = new System.Drawing.Size (360, 0);
            this.labelNoStart.Name = "labelNoStart";
            this.labelNoStart.Size = new System.Drawing.Size (134, 13);
            this.labelNoStart.TabIndex = 41;
            this.labelNoStart.Text = "Do not start the application";
            // 
            // labelNormal
            // 
            this.labelNormal.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.labelNormal.AutoSize = true;
            this.labelNormal.Location = new System.Drawing.Point (20, 41);
            this.labelNormal.Margin = new System.Windows.Forms.Padding (0, 3, 0, 3);
            this.labelNormal.MaximumSize = new System.Drawing.Size (360, 0);
            this.labelNormal.Name = "labelNormal";
            this.labelNormal.Size = new System.Drawing.Size (150, 13);
            this.labelNormal.TabIndex = 40;
            this.labelNormal.Text = "Start this application as normal";
            // 
            // labelBackground
            // 
            this.labelBackground.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.labelBackground.AutoSize = true;
            this.labelBackground.Location = new System.Drawing.Point (20, 22);
            this.labelBackground.Margin = new System.Windows.Forms.Padding (0, 3, 0, 3);
            this.labelBackground.MaximumSize = new System.Drawing.Size (360, 0);
            this.labelBackground.Name = "labelBackground";
            this.labelBackground.Size = new System.Drawing.Size (191, 13);
            this.labelBackground.TabIndex = 39;
            this.labelBackground.Text = "Start this application in the background";
            // 
            // labelStartOptions
            // 
            this.labelStartOptions.AutoSize = true;
            // Spanning both columns keeps the heading out of narrow column 0, and the heading
            // wraps at 380 pixels.
            this.tableLayoutPanel.SetColumnSpan (this.labelStartOptions, 2);
            this.labelStartOptions.Location = new System.Drawing.Point (3, 3);
            this.labelStartOptions.Margin = new System.Windows.Forms.Padding (3);
            this.labelStartOptions.MaximumSize = new System.Drawing.Size (380, 0);
            this.labelStartOptions.Name = "labelStartOptions";
            this.labelStartOptions.Size = new System.Drawing.Size (126, 13);
            this.labelStartOptions.TabIndex = 4;
            this.labelStartOptions.Text = "When windows starts up:";
            // 
            // rdbBackground
            // 
            this.rdbBackground.AutoSize = true;
            this.rdbBackground.Location = new System.Drawing.Point (3, 22);
            this.rdbBackground.Name = "rdbBackground";
            this.rdbBackground.Size = new System.Drawing.Size (14, 13);
            this.rdbBackground.TabIndex = 11;
            this.rdbBackground.TabStop = true;
            this.rdbBackground.UseVisualStyleBackColor = true;
            // 
            // rdNormal
            // 
            this.rdNormal.AutoSize = true;
            this.rdNormal.Location = new System.Drawing.Point (3, 41);
            this.rdNormal.Name = "rdNormal";
            this.rdNormal.Size = new System.Drawing.Size (14, 13);
            this.rdNormal.TabIndex = 12;
            this.rdNormal.UseVisualStyleBackColor = true;
            // 
            // rdbNoStart
            // 
            this.rdbNoStart.AutoSize = true;
            this.rdbNoStart.Location = new System.Drawing.Point (3, 60);
            this.rdbNoStart.Name = "rdbNoStart";
            this.rdbNoStart.Size = new System.Drawing.Size (14, 13);
            this.rdbNoStart.TabIndex = 13;
            this.rdbNoStart.UseVisualStyleBackColor = true;
            // 
            // StartOptionsControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF (6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            this.Controls.Add (this.tableLayoutPanel);
            this.Name = "StartOptionsControl";
            this.Size = new System.Drawing.Size (383, 76);
            // Layout resumes without a pass, then PerformLayout runs one pass with every control
            // placed.
            this.tableLayoutPanel.ResumeLayout (false);
            this.tableLayoutPanel.PerformLayout ();
            this.ResumeLayout (false);
            this.PerformLayout ();
        }

        #endregion
    }
}
