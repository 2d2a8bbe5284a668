/*
 * Shows a registration web page with a title above it and Back, Register and Close buttons below.
 * Each event passes its handler to one button's Click, so the presenter decides what a click does.
 * The view itself only navigates its browser and shows or hides Back. After the designer layout is
 * built, the captions and the title are replaced from resource strings, unless DesignMode reports
 * true.
 */
namespace Galrotro.View.WhatsNew
{
    using System;
    using System.Windows.Forms;

    public class RegistrationScreenView : UserControl, Galrotro.Gui.Interfaces.View.IRegistrationScreenView, Galrotro.Gui.Interfaces.View.IUserControl
    {
        private System.ComponentModel.IContainer components;
        private Button buttonClose;
        private TableLayoutPanel tableLayoutPanel1;
        private Galrotro.View.Shared.AntiAliasedLabel labelTitle;
        private Panel panelMain;
        private Button buttonBack;
        private TableLayoutPanel tableLayoutPanelControls;
        private FlowLayoutPanel panelControlsRightBound;
        private Button buttonRegister;
        private FlowLayoutPanel panelControlsLeftBound;
        private WebBrowser webBrowser;

        public RegistrationScreenView()
        {
            this.InitializeComponent();
            if (this.DesignMode)
            {
                return;
            }

            this.SetStringResources();
        }

        public event EventHandler MoveBack
        {
            add { this.buttonBack.Click += value; }
            remove { this.buttonBack.Click -= value; }
        }

        /// <summary>
        /// Fires on a Register click with the button as sender; the view starts no registration
        /// itself.
        /// </summary>
        public event EventHandler RegisterApplication
        {
            add { this.buttonRegister.Click += value; }
            remove { this.buttonRegister.Click -= value; }
        }

        public event EventHandler Close
        {
            add { this.buttonClose.Click += value; }
            remove { this.buttonClose.Click -= value; }
        }

        public UserControl UserControl
        {
            get { return this; }
        }

        /// <summary>
        /// Reading returns the Back button's current visibility, so it reflects whatever was last
        /// set here.
        /// </summary>
        public bool AllowMoveBack
        {
            get
            {
                return this.buttonBack.Visible;
            }

            set
            {
                this.buttonBack.Visible = value;
            }
        }

        /// <summary>
        /// Navigation starts in the browser control, which the designer layout sets up with its
        /// scroll bars turned off.
        /// </summary>
        public void BrowsePage(string uri)
        {
            this.webBrowser.Navigate(uri);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && this.components != null)
            {
                this.components.Dispose();
            }

            base.Dispose(disposing);
        }

        private void SetStringResources()
        {
            this.buttonBack.Text = Resources.Strings.ButtonBack;
            this.buttonClose.Text = Resources.Strings.ButtonClose;
            this.buttonRegister.Text = Resources.Strings.ButtonRegister;
            this.labelTitle.Text = Resources.Strings.RegistrationScreenTitle;
        }

        private void InitializeComponent()
        {
            this.buttonClose = new Button();
            this.tableLayoutPanel1 = new TableLayoutPanel();
            this.panelMain = new Panel();
            this.webBrowser = new WebBrowser();
            this.buttonBack = new Button();
            this.tableLayoutPanelControls = new TableLayoutPanel();
            this.panelControlsRightBound = new FlowLayoutPanel();
            this.buttonRegister = new Button();
            this.panelControlsLeftBound = new FlowLayoutPanel();
            this.labelTitle = new Galrotro.View.Shared.AntiAliasedLabel();
            this.tableLayoutPanel1.SuspendLayout();
            this.panelMain.SuspendLayout();
            this.tableLayoutPanelControls.SuspendLayout();
            this.panelControlsRightBound.SuspendLayout();
            this.SuspendLayout();

            // buttonClose
            this.buttonClose.AutoSize = true;
            this.buttonClose.BackColor = System.Drawing.SystemColors.Control;
            this.buttonClose.Location = new System.Drawing.Point(181, 3);
            this.buttonClose.Name = "buttonClose";
            this.buttonClose.Size = new System.Drawing.Size(75, 23);
            this.buttonClose.TabIndex = 0;
            this.buttonClose.Text = "Close";
            this.buttonClose.UseVisualStyleBackColor = false;

            // tableLayoutPanel1
            this.tableLayoutPanel1.ColumnCount = 1;
            this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            this.tableLayoutPanel1.Controls.Add(this.labelTitle, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.panelMain, 0, 1);
            this.tableLayoutPanel1.Dock = DockStyle.Fill;
            this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 2;
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle());
            this.tableLayoutPanel1.Size = new System.Drawing.Size(558, 440);
            this.tableLayoutPanel1.TabIndex = 13;

            // panelMain
            this.panelMain.Controls.Add(this.webBrowser);
            this.panelMain.Dock = DockStyle.Fill;
            this.panelMain.Location = new System.Drawing.Point(15, 55);
            this.panelMain.Margin = new Padding(15, 10, 15, 10);
            this.panelMain.Name = "panelMain";
            this.panelMain.Size = new System.Drawing.Size(528, 529);
            this.panelMain.TabIndex = 6;

            // webBrowser
            this.webBrowser.Dock = DockStyle.Fill;
            this.webBrowser.Location = new System.Drawing.Point(0, 0);
            this.webBrowser.Margin = new Padding(0);
            this.webBrowser.MinimumSize = new System.Drawing.Size(20, 20);
            this.webBrowser.Name = "webBrowser";
            this.webBrowser.ScrollBarsEnabled = false;
            this.webBrowser.Size = new System.Drawing.Size(528, 529);
            this.webBrowser.TabIndex = 5;

            // buttonBack
            this.buttonBack.AutoSize = true;
            this.buttonBack.BackColor = System.Drawing.SystemColors.Control;
            this.buttonBack.Location = new System.Drawing.Point(3, 3);
            this.buttonBack.Name = "buttonBack";
            this.buttonBack.Size = new System.Drawing.Size(83, 23);
            this.buttonBack.TabIndex = 3;
            this.buttonBack.Text = "Back";
            this.buttonBack.UseVisualStyleBackColor = false;

            // tableLayoutPanelControls
            this.tableLayoutPanelControls.BackColor = System.Drawing.SystemColors.GradientActiveCaption;
            this.tableLayoutPanelControls.ColumnCount = 2;
            this.tableLayoutPanelControls.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            this.tableLayoutPanelControls.ColumnStyles.Add(new ColumnStyle());
            this.tableLayoutPanelControls.Controls.Add(this.panelControlsRightBound, 1, 0);
            this.tableLayoutPanelControls.Controls.Add(this.panelControlsLeftBound, 0, 0);
            this.tableLayoutPanelControls.Dock = DockStyle.Bottom;
            this.tableLayoutPanelControls.Location = new System.Drawing.Point(0, 440);
            this.tableLayoutPanelControls.Name = "tableLayoutPanelControls";
            this.tableLayoutPanelControls.RowCount = 1;
            this.tableLayoutPanelControls.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            this.tableLayoutPanelControls.Size = new System.Drawing.Size(558, 64);
            this.tableLayoutPanelControls.TabIndex = 12;

            // panelControlsRightBound
            this.panelControlsRightBound.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.panelControlsRightBound.AutoSize = true;
            this.panelControlsRightBound.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.panelControlsRightBound.Controls.Add(this.buttonClose);
            this.panelControlsRightBound.Controls.Add(this.buttonRegister);
            this.panelControlsRightBound.Controls.Add(this.buttonBack);
            this.panelControlsRightBound.FlowDirection = FlowDirection.RightToLeft;
            this.panelControlsRightBound.Location = new System.Drawing.Point(296, 32);
            this.panelControlsRightBound.Name = "panelControlsRightBound";
            this.panelControlsRightBound.Size = new System.Drawing.Size(259, 29);
            this.panelControlsRightBound.TabIndex = 0;
            this.panelControlsRightBound.WrapContents = false;

            // buttonRegister
            this.buttonRegister.AutoSize = true;
            this.buttonRegister.BackColor = System.Drawing.SystemColors.Control;
            this.buttonRegister.Location = new System.Drawing.Point(92, 3);
            this.buttonRegister.Name = "buttonRegister";
            this.buttonRegister.Size = new System.Drawing.Size(83, 23);
            this.buttonRegister.TabIndex = 2;
            this.buttonRegister.Text = "Register";
            this.buttonRegister.UseVisualStyleBackColor = false;

            // panelControlsLeftBound
            this.panelControlsLeftBound.Anchor = AnchorStyles.Left;
            this.panelControlsLeftBound.AutoSize = true;
            this.panelControlsLeftBound.Location = new System.Drawing.Point(3, 32);
            this.panelControlsLeftBound.Name = "panelControlsLeftBound";
            this.panelControlsLeftBound.Size = new System.Drawing.Size(0, 0);
            this.panelControlsLeftBound.TabIndex = 1;
            this.panelControlsLeftBound.WrapContents = false;

            // labelTitle
            this.labelTitle.AutoSize = true;
            this.labelTitle.Font = new System.Drawing.Font("Galrotro Rg", 16F, System.Drawing.FontStyle.Bold);
            this.labelTitle.ForeColor = System.Drawing.Color.FromArgb(68, 68, 68);
            this.labelTitle.Location = new System.Drawing.Point(15, 10);
            this.labelTitle.Margin = new Padding(15, 10, 15, 10);
            this.labelTitle.Name = "labelTitle";
            this.labelTitle.Size = new System.Drawing.Size(102, 25);
            this.labelTitle.TabIndex = 5;
            this.labelTitle.Text = "labelTitle";

            // RegistrationScreenView
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.tableLayoutPanel1);
            this.Controls.Add(this.tableLayoutPanelControls);
            this.Name = "RegistrationScreenView";
            this.Size = new System.Drawing.Size(558, 504);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.panelMain.ResumeLayout(false);
            this.tableLayoutPanelControls.ResumeLayout(false);
            this.tableLayoutPanelControls.PerformLayout();
            this.panelControlsRightBound.ResumeLayout(false);
            this.panelControlsRightBound.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
