/*
 * A white, auto-sizing control laid out as a two-row table: a collapse button and a bold title
 * label on top, and a ModuleContainer spanning both columns below. Clicking the label flips the
 * button's Collapsed flag, and the button's CollapsedChanged then toggles the module. Toggling
 * shows or hides the container, updates IsExpanded and raises ExpandedChanged. Outside design mode
 * the control starts expanded.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Galrotro.View.Shared
{
    public class CollapsibleModuleContainer : OptimizedUserControl
    {
        private IContainer components;
        private TableLayoutPanel tableLayoutPanel1;
        private QuickStartCollapseButton collapseButton;
        private Label labelModuleTitle;
        private ModuleContainer moduleContainer;
        private Font moduleTitleFont;

        private event Action expandedChanged;

        /// <summary>
        /// Subscribers are stored on the private expandedChanged field; these explicit accessors
        /// only forward to it.
        /// </summary>
        public event Action ExpandedChanged
        {
            add
            {
                expandedChanged += value;
            }
            remove
            {
                expandedChanged -= value;
            }
        }

        public CollapsibleModuleContainer()
        {
            InitializeComponent();
            // This must run before the Font assignment below, which writes moduleTitleFont into
            // the title label.
            CreateFonts();

            Font = moduleTitleFont;
            if (DesignMode)
            {
                return;
            }

            // No handler can be attached yet inside the constructor, so the ExpandedChanged raised
            // here reaches no subscriber.
            ExpandModule();
        }


        /// <summary>
        /// gets wether this object is expanded
        /// </summary>
        public bool IsExpanded
        {
            get;
            private set;
        }

        /// <summary>
        /// Font
        /// </summary>
        public new Font Font
        {
            // This hides the base Font and reads and writes only the title label's font, not the
            // control's own.
            get
            {
                return labelModuleTitle.Font;
            }
            set
            {
                labelModuleTitle.Font = value;
            }
        }

        /// <summary>
        /// Text
        /// </summary>
        public new string Text
        {
            get
            {
                return labelModuleTitle.Text;
            }
            set
            {
                labelModuleTitle.Text = value;
            }
        }

        /// <summary>
        /// ModuleContainer
        /// </summary>
        public ModuleContainer ModuleContainer
        {
            get
            {
                return moduleContainer;
            }
        }

        /// <summary>
        /// ExpandModule
        /// </summary>
        private void ExpandModule()
        {
            // IsExpanded is set before the event is raised, so handlers read the new state.
            IsExpanded = true;

            moduleContainer.Visible = true;

            InvokeExpandedChanged();
        }

        /// <summary>
        /// Collapse the module
        /// </summary>
        private void CollapseModule()
        {
            IsExpanded = false;

            moduleContainer.Visible = false;

            InvokeExpandedChanged();
        }

        /// <summary>
        /// Invoke expanded change
        /// </summary>
        private void InvokeExpandedChanged()
        {
            if (expandedChanged != null)
            {
                expandedChanged();
            }
        }

        /// <summary>
        /// Collapsed Changed
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">params</param>
        private void CollapsedChanged(object sender, EventArgs e)
        {
            // The toggle works from IsExpanded; the button's Collapsed value is not read here.
            ToggleModule();
        }

        /// <summary>
        /// Labelt title event
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">params</param>
        private void labelModuleTitle_Click(object sender, EventArgs e)
        {
            // The module is not toggled here directly; it changes only through CollapsedChanged
            // raised by the button.
            collapseButton.Collapsed = !collapseButton.Collapsed;
        }

        /// <summary>
        /// Toggel module
        /// </summary>
        private void ToggleModule()
        {
            if (IsExpanded)
            {
                CollapseModule();
                return;
            }

            ExpandModule();
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates the fonts
        /// </summary>
        private void CreateFonts()
        {
            // Produces the bold 10-point title font from the shared Appearance.Fonts source.
            moduleTitleFont = Appearance.Fonts.GetFont(10F, FontStyle.Bold);
        }

        /// <summary>
        /// Both the table and this control use AutoSize with GrowAndShrink, so hiding
        /// moduleContainer in row 1 lets the control shrink toward the title row.
        /// </summary>
        private void InitializeComponent()
        {
            this.tableLayoutPanel1 = new TableLayoutPanel();
            this.collapseButton = new QuickStartCollapseButton();
            this.labelModuleTitle = new Label();
            this.moduleContainer = new ModuleContainer();
            this.tableLayoutPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.AutoSize = true;
            this.tableLayoutPanel1.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.tableLayoutPanel1.BackColor = Color.White;
            this.tableLayoutPanel1.ColumnCount = 2;
            this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle());
            this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle());
            this.tableLayoutPanel1.Controls.Add(this.collapseButton, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.labelModuleTitle, 1, 0);
            this.tableLayoutPanel1.Controls.Add(this.moduleContainer, 0, 1);
            this.tableLayoutPanel1.Dock = DockStyle.Fill;
            this.tableLayoutPanel1.Location = new Point(0, 0);
            this.tableLayoutPanel1.Margin = new Padding(0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 2;
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle());
            this.tableLayoutPanel1.Size = new Size(307, 116);
            this.tableLayoutPanel1.TabIndex = 0;
            // 
            // collapseButton
            // 
            this.collapseButton.Location = new Point(0, 0);
            this.collapseButton.Margin = new Padding(3, 0, 0, 0);
            this.collapseButton.Name = "collapseButton";
            this.collapseButton.TabIndex = 0;
            this.collapseButton.TabStop = true;
            this.collapseButton.CollapsedChanged += new EventHandler(this.CollapsedChanged);
            // 
            // labelModuleTitle
            // 
            this.labelModuleTitle.Anchor = AnchorStyles.Left;
            this.labelModuleTitle.AutoSize = true;
            this.labelModuleTitle.ForeColor = Color.FromArgb(64, 64, 64);
            this.labelModuleTitle.Location = new Point(15, 0);
            this.labelModuleTitle.Name = "labelModuleTitle";
            this.labelModuleTitle.Size = new Size(39, 16);
            this.labelModuleTitle.TabIndex = 1;
            this.labelModuleTitle.Text = "label1";
            this.labelModuleTitle.Click += new EventHandler(this.labelModuleTitle_Click);
            // 
            // moduleContainer
            // 
            this.moduleContainer.BackColor = Color.White;
            this.tableLayoutPanel1.SetColumnSpan(this.moduleContainer, 2);
            this.moduleContainer.Dock = DockStyle.Fill;
            this.moduleContainer.Location = new Point(0, 16);
            this.moduleContainer.Margin = new Padding(0);
            this.moduleContainer.MinimumSize = new Size(300, 100);
            this.moduleContainer.Name = "moduleContainer";
            this.moduleContainer.Padding = new Padding(10, 12, 14, 19);
            this.moduleContainer.Size = new Size(307, 100);
            this.moduleContainer.TabIndex = 2;
            // 
            // CollapsibleModuleContainer
            // 
            this.AutoSize = true;
            this.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.BackColor = Color.White;
            this.Controls.Add(this.tableLayoutPanel1);
            this.Margin = new Padding(0);
            this.Name = "CollapsibleModuleContainer";
            this.Size = new Size(307, 116);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
