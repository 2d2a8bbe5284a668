/*
 * Shows the what's-new page in an embedded web browser, above a bar with a show-at-startup check
 * box and Close, Next and assistant buttons. Its events and properties map straight onto those
 * controls, so a presenter can handle clicks and set visibility or check state without touching
 * the controls. The constructor builds the layout first and only then replaces the designer
 * captions with resource strings. The overload that takes a command also wires the assistant
 * button to it.
 */
namespace Galrotro.View.WhatsNew
{
    using System;
    using System.Windows.Forms;
    using Galrotro.Contracts.Common;
    using Galrotro.Contracts.Model;
    using Galrotro.Resources;

    public class NewFeaturesView : UserControl, Galrotro.Gui.Interfaces.View.INewFeaturesView, Galrotro.Gui.Interfaces.View.IUserControl
    {
        private System.ComponentModel.IContainer components;
        private FlowLayoutPanel panelControlsLeftBound;
        private CheckBox checkBoxShowAgain;
        private FlowLayoutPanel panelControlsRightBound;
        private Button buttonClose;
        private Button buttonNext;
        private Button buttonAbcAssistant;
        private TableLayoutPanel tableLayoutPanelControls;
        private TableLayoutPanel tableLayoutPanel1;
        private Panel panelMain;
        private WebBrowser webBrowser;

        public NewFeaturesView()
        {
            this.InitializeComponent();
            if (this.DesignMode)
            {
                return;
            }

            this.SetStringResources();
        }

        /// <summary>
        /// Chains to the parameterless constructor so the button exists before its Click is wired;
        /// each click runs the command's Execute with no arguments.
        /// </summary>
        public NewFeaturesView(ICommand launchAbcWizardCommand)
            : this()
        {
            this.buttonAbcAssistant.Click += (sender, e) => launchAbcWizardCommand.Execute();
        }

        /// <summary>
        /// Handlers are attached directly to the Next button's Click, so the sender they receive is
        /// that button, not this view.
        /// </summary>
        public event EventHandler MoveNext
        {
            add { this.buttonNext.Click += value; }
            remove { this.buttonNext.Click -= value; }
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

        public bool ShowAtStartup
        {
            get
            {
                return this.checkBoxShowAgain.Checked;
            }

            set
            {
                this.checkBoxShowAgain.Checked = value;
            }
        }

        /// <summary>
        /// Next's visibility stands for the permission. The button panel grows and shrinks with its
        /// content, so hiding Next leaves no empty slot between Close and the assistant button.
        /// </summary>
        public bool AllowMoveNext
        {
            get
            {
                return this.buttonNext.Visible;
            }

            set
            {
                this.buttonNext.Visible = value;
            }
        }

        public void EnableAbcAssistant(bool enabled)
        {
            this.buttonAbcAssistant.Visible = enabled;
        }

        public void BrowsePage(string uri)
        {
            webBrowser.Navigate(uri);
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
            this.checkBoxShowAgain.Text = Strings.ShowWhatsNew;
            // Only this caption goes through the resolver proxy; the other three captions use the
            // resource string as it is.
            this.buttonAbcAssistant.Text = StringsResolverProxy.GetString(Strings.ButtonAbcAssistant);
            this.buttonNext.Text = Strings.ButtonNext;
            this.buttonClose.Text = Strings.ButtonClose;
        }

        private void InitializeComponent()
        {
            this.panelControlsLeftBound = new FlowLayoutPanel();
            this.checkBoxShowAgain = new CheckBox();
            this.panelControlsRightBound = new FlowLayoutPanel();
            this.buttonClose = new Button();
            this.buttonNext = new Button();
            this.buttonAbcAssistant = new Button();
            this.tableLayoutPanelControls = new TableLayoutPanel();
            this.tableLayoutPanel1 = new TableLayoutPanel();
            this.panelMain = new Panel();
            this.webBrowser = new WebBrowser();
            this.panelControlsRightBound.SuspendLayout();
            this.tableLayoutPanelControls.SuspendLayout();
            this.tableLayoutPanel1.SuspendLayout();
            this.panelMain.SuspendLayout();
            this.SuspendLayout();

            // panelControlsLeftBound
            this.panelControlsLeftBound.Anchor = AnchorStyles.Left;
            this.panelControlsLeftBound.AutoSize = true;
            this.panelControlsLeftBound.Location = new System.Drawing.Point(3, 46);
            this.panelControlsLeftBound.Name = "panelControlsLeftBound";
            this.panelControlsLeftBound.Size = new System.Drawing.Size(0, 0);
            this.panelControlsLeftBound.TabIndex = 1;
            this.panelControlsLeftBound.WrapContents = false;

            // checkBoxShowAgain
            this.checkBoxShowAgain.Anchor = AnchorStyles.Left;
            this.checkBoxShowAgain.AutoSize = true;
            this.checkBoxShowAgain.Location = new System.Drawing.Point(3, 6);
            this.checkBoxShowAgain.Margin = new Padding(3, 6, 3, 6);
            this.checkBoxShowAgain.Name = "checkBoxShowAgain";
            this.checkBoxShowAgain.Size = new System.Drawing.Size(195, 17);
            this.checkBoxShowAgain.TabIndex = 4;
            this.checkBoxShowAgain.Text = "Show What’s new screen at startup";
            this.checkBoxShowAgain.UseVisualStyleBackColor = true;

            // panelControlsRightBound
            this.panelControlsRightBound.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.panelControlsRightBound.AutoSize = true;
            this.panelControlsRightBound.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.panelControlsRightBound.Controls.Add(this.buttonClose);
            this.panelControlsRightBound.Controls.Add(this.buttonNext);
            this.panelControlsRightBound.Controls.Add(this.buttonAbcAssistant);
            this.panelControlsRightBound.FlowDirection = FlowDirection.RightToLeft;
            this.panelControlsRightBound.Location = new System.Drawing.Point(296, 32);
            this.panelControlsRightBound.Name = "panelControlsRightBound";
            this.panelControlsRightBound.Size = new System.Drawing.Size(259, 29);
            this.panelControlsRightBound.TabIndex = 0;
            this.panelControlsRightBound.WrapContents = false;

            // buttonClose
            this.buttonClose.AutoSize = true;
            this.buttonClose.BackColor = System.Drawing.SystemColors.Control;
            this.buttonClose.Location = new System.Drawing.Point(181, 3);
            this.buttonClose.Name = "buttonClose";
            this.buttonClose.Size = new System.Drawing.Size(75, 23);
            this.buttonClose.TabIndex = 0;
            this.buttonClose.Text = "Close";
            this.buttonClose.UseVisualStyleBackColor = false;

            // buttonNext
            this.buttonNext.AutoSize = true;
            this.buttonNext.BackColor = System.Drawing.SystemColors.Control;
            this.buttonNext.Location = new System.Drawing.Point(92, 3);
            this.buttonNext.Name = "buttonNext";
            this.buttonNext.Size = new System.Drawing.Size(83, 23);
            this.buttonNext.TabIndex = 3;
            this.buttonNext.Text = "Next";
            this.buttonNext.UseVisualStyleBackColor = false;

            // buttonAbcAssistant
            this.buttonAbcAssistant.AutoSize = true;
            this.buttonAbcAssistant.BackColor = System.Drawing.SystemColors.Control;
            this.buttonAbcAssistant.Location = new System.Drawing.Point(3, 3);
            this.buttonAbcAssistant.Name = "buttonAbcAssistant";
            this.buttonAbcAssistant.Size = new System.Drawing.Size(83, 23);
            this.buttonAbcAssistant.TabIndex = 2;
            this.buttonAbcAssistant.Text = "ABC Assistant";
            this.buttonAbcAssistant.UseVisualStyleBackColor = false;

            // tableLayoutPanelControls
            this.tableLayoutPanelControls.BackColor = System.Drawing.SystemColors.GradientActiveCaption;
            this.tableLayoutPanelControls.ColumnCount = 2;
            this.tableLayoutPanelControls.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            this.tableLayoutPanelControls.ColumnStyles.Add(new ColumnStyle());
            this.tableLayoutPanelControls.Controls.Add(this.checkBoxShowAgain, 0, 0);
            this.tableLayoutPanelControls.Controls.Add(this.panelControlsRightBound, 1, 1);
            this.tableLayoutPanelControls.Controls.Add(this.panelControlsLeftBound, 0, 1);
            this.tableLayoutPanelControls.Dock = DockStyle.Bottom;
            this.tableLayoutPanelControls.Location = new System.Drawing.Point(0, 440);
            this.tableLayoutPanelControls.Name = "tableLayoutPanelControls";
            this.tableLayoutPanelControls.RowCount = 2;
            this.tableLayoutPanelControls.RowStyles.Add(new RowStyle());
            this.tableLayoutPanelControls.RowStyles.Add(new RowStyle());
            this.tableLayoutPanelControls.Size = new System.Drawing.Size(558, 64);
            this.tableLayoutPanelControls.TabIndex = 10;

            // tableLayoutPanel1
            this.tableLayoutPanel1.ColumnCount = 1;
            this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            this.tableLayoutPanel1.Controls.Add(this.panelMain, 0, 1);
            this.tableLayoutPanel1.Dock = DockStyle.Fill;
            this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 2;
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            this.tableLayoutPanel1.Size = new System.Drawing.Size(558, 440);
            this.tableLayoutPanel1.TabIndex = 11;

            // panelMain
            this.panelMain.Controls.Add(this.webBrowser);
            this.panelMain.Dock = DockStyle.Fill;
            this.panelMain.Location = new System.Drawing.Point(15, 10);
            this.panelMain.Margin = new Padding(15, 10, 15, 10);
            this.panelMain.Name = "panelMain";
            this.panelMain.Size = new System.Drawing.Size(528, 420);
            this.panelMain.TabIndex = 6;

            // webBrowser
            this.webBrowser.Dock = DockStyle.Fill;
            this.webBrowser.Location = new System.Drawing.Point(0, 0);
            this.webBrowser.Margin = new Padding(0);
            this.webBrowser.MinimumSize = new System.Drawing.Size(20, 20);
            this.webBrowser.Name = "webBrowser";
            this.webBrowser.Size = new System.Drawing.Size(528, 420);
            this.webBrowser.TabIndex = 4;

            // NewFeaturesView
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.tableLayoutPanel1);
            this.Controls.Add(this.tableLayoutPanelControls);
            this.Name = "NewFeaturesView";
            this.Size = new System.Drawing.Size(558, 504);
            this.panelControlsRightBound.ResumeLayout(false);
            this.panelControlsRightBound.PerformLayout();
            this.tableLayoutPanelControls.ResumeLayout(false);
            this.tableLayoutPanelControls.PerformLayout();
            this.tableLayoutPanel1.ResumeLayout(false);
            this.panelMain.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
