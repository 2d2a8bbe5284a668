/*
 * Holds the conflict options: a manage check box and, under it, two radio buttons that choose
 * auto-resolve or individual resolution. Turning management off disables and clears both radios.
 * Turning it on enables them and picks auto-resolve when neither is set. Every radio change raises
 * ConflictResolutionChanged, and a click on a label is passed on to its radio or check box.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Galrotro.Resources;
using Control = System.Windows.Forms.Control;

namespace Galrotro.Gui.View.Options.Conflicts
{
    public class SoftwareConflictsResolutionControl : UserControl
    {
        private IContainer components;
        private TableLayoutPanel _tableLayoutPanel;
        private Label _labelIndividually;
        private Label _labelAutoResolve;
        private RadioButton _rdAutoResolve;
        private RadioButton _rdIndividually;
        private Label _labelManageConflicts;
        private CheckBox _chkManage;

        public SoftwareConflictsResolutionControl()
        {
            InitializeComponent();

            if (DesignMode)
                return;

            SetStringResources();
            RegisterEvents();
        }

        /// <summary>
        /// Switching between the two radios fires CheckedChanged on both, so listeners can get this
        /// event twice for one change. They also get it when EnableSelection clears or sets the
        /// radios.
        /// </summary>
        public event EventHandler ConflictResolutionChanged;

        public bool ManageConflicts
        {
            get { return _chkManage.Checked; }
            set { _chkManage.Checked = value; }
        }

        public bool AutoResolve
        {
            get { return _rdAutoResolve.Checked; }
            set { _rdAutoResolve.Checked = value; }
        }

        public bool IndividualResolve
        {
            get { return _rdIndividually.Checked; }
            set { _rdIndividually.Checked = value; }
        }

        /// <summary>
        /// Setting ManageConflicts to the value it already holds raises no CheckedChanged, so the
        /// radios' enabled state would not follow it. Calling this after the properties are set
        /// brings the radios in line.
        /// </summary>
        public void InitializeBeforeUse()
        {
            EnableSelection();
        }

        private void chkManage_CheckedChanged(object sender, EventArgs e)
        {
            EnableSelection();
        }

        private void rdAutoResolve_CheckedChanged(object sender, EventArgs e)
        {
            InvokeConflictResolutionChanged(EventArgs.Empty);
        }

        private void rdIndividually_CheckedChanged(object sender, EventArgs e)
        {
            InvokeConflictResolutionChanged(EventArgs.Empty);
        }

        private void EnableSelection()
        {
            _rdAutoResolve.Enabled = _chkManage.Checked;
            _rdIndividually.Enabled = _chkManage.Checked;

            // For example, unchecking management with auto-resolve set leaves both radios cleared.
            // Checking management again selects auto-resolve, since neither radio is set.
            if (!ManageConflicts)
            {
                _rdAutoResolve.Checked = false;
                _rdIndividually.Checked = false;
            }
            else
            {
                if (!_rdAutoResolve.Checked && !_rdIndividually.Checked)
                    _rdAutoResolve.Checked = true;
            }
        }

        private void InvokeConflictResolutionChanged(EventArgs e)
        {
            // The handler is copied first, so a listener removed between the null test and the
            // call cannot cause a call on null.
            var handler = ConflictResolutionChanged;
            if (handler != null)
                handler(this, e);
        }

        private void SetStringResources()
        {
            _labelManageConflicts.Text = Strings.CBoxManageConflicts;
            _labelAutoResolve.Text = Strings.ConflictOptionsRbAuto;
            _labelIndividually.Text = Strings.ConflictOptionsRbMan;
        }

        private void RegisterEvents()
        {
            _labelAutoResolve.Click += delegate { _rdAutoResolve.PerformClick(); };
            _labelIndividually.Click += delegate { _rdIndividually.PerformClick(); };
            // The check box is toggled directly. Setting Checked raises CheckedChanged, which runs
            // EnableSelection just as a real click would.
            _labelManageConflicts.Click += delegate {PerformCheckBoxClick(_chkManage); };
        }

        private void PerformCheckBoxClick(CheckBox checkBox)
        {
            checkBox.Checked = !checkBox.Checked;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();

            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            _tableLayoutPanel = new TableLayoutPanel();
            _labelManageConflicts = new Label();
            _labelAutoResolve = new Label();
            _rdAutoResolve = new RadioButton();
            _rdIndividually = new RadioButton();
            _labelIndividually = new Label();
            _chkManage = new CheckBox();
            _tableLayoutPanel.SuspendLayout();
            SuspendLayout();

            _tableLayoutPanel.AutoSize = true;
            _tableLayoutPanel.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            _tableLayoutPanel.ColumnCount = 3;
            _tableLayoutPanel.ColumnStyles.Add(new ColumnStyle());
            _tableLayoutPanel.ColumnStyles.Add(new ColumnStyle());
            _tableLayoutPanel.ColumnStyles.Add(new ColumnStyle());
            _tableLayoutPanel.Controls.Add(_labelManageConflicts, 1, 0);
            _tableLayoutPanel.Controls.Add(_labelAutoResolve, 2, 1);
            _tableLayoutPanel.Controls.Add(_rdAutoResolve, 1, 1);
            _tableLayoutPanel.Controls.Add(_rdIndividually, 1, 2);
            _tableLayoutPanel.Controls.Add(_labelIndividually, 2, 2);
            _tableLayoutPanel.Controls.Add(_chkManage, 0, 0);
            _tableLayoutPanel.Location = new Point(0, 0);
            _tableLayoutPanel.Margin = new Padding(0);
            _tableLayoutPanel.MaximumSize = new Size(383, 0);
            _tableLayoutPanel.MinimumSize = new Size(383, 0);
            _tableLayoutPanel.Name = "tableLayoutPanel";
            _tableLayoutPanel.RowCount = 3;
            _tableLayoutPanel.RowStyles.Add(new RowStyle());
            _tableLayoutPanel.RowStyles.Add(new RowStyle());
            _tableLayoutPanel.RowStyles.Add(new RowStyle());
            _tableLayoutPanel.Size = new Size(383, 58);
            _tableLayoutPanel.TabIndex = 18;

            _labelManageConflicts.Anchor = AnchorStyles.Left;
            _labelManageConflicts.AutoSize = true;
            _tableLayoutPanel.SetColumnSpan(_labelManageConflicts, 2);
            _labelManageConflicts.Location = new Point(21, 3);
            _labelManageConflicts.Margin = new Padding(0, 3, 0, 3);
            _labelManageConflicts.MaximumSize = new Size(360, 0);
            _labelManageConflicts.Name = "labelManageConflicts";
            _labelManageConflicts.Size = new Size(131, 13);
            _labelManageConflicts.TabIndex = 39;
            _labelManageConflicts.Text = "Manage software conflicts";

            _labelAutoResolve.Anchor = AnchorStyles.Left;
            _labelAutoResolve.AutoSize = true;
            _labelAutoResolve.Location = new Point(41, 23);
            _labelAutoResolve.Margin = new Padding(0, 3, 0, 3);
            _labelAutoResolve.MaximumSize = new Size(340, 0);
            _labelAutoResolve.Name = "labelAutoResolve";
            _labelAutoResolve.Size = new Size(142, 13);
            _labelAutoResolve.TabIndex = 40;
            _labelAutoResolve.Text = "Auto-resolve (recommended)";

            _rdAutoResolve.AutoSize = true;
            _rdAutoResolve.Location = new Point(24, 23);
            _rdAutoResolve.Name = "rdAutoResolve";
            _rdAutoResolve.Size = new Size(14, 13);
            _rdAutoResolve.TabIndex = 12;
            _rdAutoResolve.UseVisualStyleBackColor = true;
            _rdAutoResolve.CheckedChanged += rdAutoResolve_CheckedChanged;

            _rdIndividually.AutoSize = true;
            _rdIndividually.Location = new Point(24, 42);
            _rdIndividually.Name = "rdIndividually";
            _rdIndividually.Size = new Size(14, 13);
            _rdIndividually.TabIndex = 13;
            _rdIndividually.UseVisualStyleBackColor = true;
            _rdIndividually.CheckedChanged += rdIndividually_CheckedChanged;

            _labelIndividually.Anchor = AnchorStyles.Left;
            _labelIndividually.AutoSize = true;
            _labelIndividually.Location = new Point(41, 42);
            _labelIndividually.Margin = new Padding(0, 3, 0, 3);
            _labelIndividually.MaximumSize = new Size(340, 0);
            _labelIndividually.Name = "labelIndividually";
            _labelIndividually.Size = new Size(96, 13);
            _labelIndividually.TabIndex = 41;
            _labelIndividually.Text = "Individually resolve";

            _chkManage.AutoSize = true;
            _chkManage.Location = new Point(3, 3);
            _chkManage.Name = "chkManage";
            _chkManage.Size = new Size(15, 14);
            _chkManage.TabIndex = 42;
            _chkManage.UseVisualStyleBackColor = true;
            _chkManage.CheckedChanged += chkManage_CheckedChanged;

            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            AutoSize = true;
            Controls.Add(_tableLayoutPanel);
            Name = "SoftwareConflictsResolutionControl";
            Size = new Size(383, 76);
            _tableLayoutPanel.ResumeLayout(false);
            _tableLayoutPanel.PerformLayout();
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
