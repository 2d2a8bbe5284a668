/*
 * Shows a fixed four-line message in one table column: a heading, a bold line naming the network
 * and connection, a sentence about priorities, and a bold question asking whether to connect. The
 * table is capped at 305 pixels wide and grows or shrinks in height with its text. The
 * parameterless constructor keeps the designer's placeholder text, and the two-argument
 * constructor replaces every line with localized resource strings.
 */
namespace Galrotro.View.SecondaryWindows
{
    using System.Drawing;
    using System.Windows.Forms;

    using Galrotro.Resources;

    /// <summary>
    /// Contains a simple Galrotro user control designed for use in the OpenConnectionPrompt form.
    /// </summary>
    /// <remarks>Designed for 305 pixels wide.</remarks>
    public class OpenConnectionPromptContent : UserControl
    {
        /// <summary>
        /// An automatically generated component initialization list.
        /// </summary>
        private System.ComponentModel.IContainer components;

        private Label labelConnectionAvailable;

        private Label labelNetworkType;

        private Label labelBasedOnPriorities;

        private Label labelConnectNow;

        private TableLayoutPanel tableLayoutPanel1;

        /// <summary>
        /// Initializes a new instance of the <see cref="OpenConnectionPromptContent"/> class.
        /// </summary>
        public OpenConnectionPromptContent()
        {
            // The DesignMode check that follows returns at a point where nothing else is left to
            // run.
            this.InitializeComponent();

            if (this.DesignMode)
            {
                return;
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpenConnectionPromptContent"/> class.
        /// </summary>
        /// <param name="connectionFound">The connection found.</param>
        /// <param name="network">The network.</param>
        public OpenConnectionPromptContent(string connectionFound, string network)
            : this()
        {
            this.labelConnectionAvailable.Text = Strings.OpenConnectionPromptNowAvailable;
            // The network is passed as format argument {0} and connectionFound as {1}, so the
            // resource string decides their order on screen.
            this.labelNetworkType.Text = string.Format(Strings.OpenConnectionPromptNetworkAssembleString, network, connectionFound);
            this.labelBasedOnPriorities.Text = Strings.OpenConnectionPromptBasedOnPriorities;
            this.labelConnectNow.Text = Strings.NewConnectionNow;
        }

        /// <summary>
        /// Clean any resources being used.
        /// </summary>
        /// <param name="disposing">If true, it releases all the managed and unmanaged resources; otherwise, only the unmanaged resources.</param>
        protected override void Dispose(bool disposing)
        {
            // Disposes the components container only when called through Dispose, not from the
            // finalizer path.
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.labelConnectionAvailable = new System.Windows.Forms.Label();
            this.labelNetworkType = new System.Windows.Forms.Label();
            this.labelBasedOnPriorities = new System.Windows.Forms.Label();
            this.labelConnectNow = new System.Windows.Forms.Label();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.tableLayoutPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // labelConnectionAvailable
            // 
            this.labelConnectionAvailable.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left)));
            this.labelConnectionAvailable.AutoSize = true;
            this.labelConnectionAvailable.Font = new System.Drawing.Font("Galrotro Rg", 9F);
            this.labelConnectionAvailable.Location = new System.Drawing.Point(0, 0);
            this.labelConnectionAvailable.Margin = new System.Windows.Forms.Padding(0);
            this.labelConnectionAvailable.Name = "labelConnectionAvailable";
            this.labelConnectionAvailable.Size = new System.Drawing.Size(126, 14);
            this.labelConnectionAvailable.TabIndex = 0;
            this.labelConnectionAvailable.Text = "Connection now available:";
            // 
            // labelNetworkType
            // 
            this.labelNetworkType.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left)));
            this.labelNetworkType.AutoSize = true;
            this.labelNetworkType.Font = new System.Drawing.Font("Galrotro Rg", 9F, System.Drawing.FontStyle.Bold);
            this.labelNetworkType.Location = new System.Drawing.Point(0, 14);
            this.labelNetworkType.Margin = new System.Windows.Forms.Padding(0);
            this.labelNetworkType.Name = "labelNetworkType";
            this.labelNetworkType.Size = new System.Drawing.Size(172, 14);
            this.labelNetworkType.TabIndex = 1;
            this.labelNetworkType.Text = "<Network Name> <Bearer Name>";
            // 
            // labelBasedOnPriorities
            // 
            this.labelBasedOnPriorities.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left)));
            this.labelBasedOnPriorities.AutoSize = true;
            this.labelBasedOnPriorities.Font = new System.Drawing.Font("Galrotro Rg", 9F);
            this.labelBasedOnPriorities.Location = new System.Drawing.Point(0, 38);
            this.labelBasedOnPriorities.Margin = new System.Windows.Forms.Padding(0, 10, 0, 10);
            this.labelBasedOnPriorities.Name = "labelBasedOnPriorities";
            this.labelBasedOnPriorities.Size = new System.Drawing.Size(284, 14);
            this.labelBasedOnPriorities.TabIndex = 2;
            this.labelBasedOnPriorities.Text = "Based on your priorities, this is the best connection available.";
            // 
            // labelConnectNow
            // 
            this.labelConnectNow.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left)));
            this.labelConnectNow.AutoSize = true;
            this.labelConnectNow.Font = new System.Drawing.Font("Galrotro Rg", 9F, System.Drawing.FontStyle.Bold);
            this.labelConnectNow.Location = new System.Drawing.Point(0, 62);
            this.labelConnectNow.Margin = new System.Windows.Forms.Padding(0);
            this.labelConnectNow.Name = "labelConnectNow";
            this.labelConnectNow.Size = new System.Drawing.Size(78, 14);
            this.labelConnectNow.TabIndex = 3;
            this.labelConnectNow.Text = "Connect now?";
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.AutoSize = true;
            this.tableLayoutPanel1.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.tableLayoutPanel1.ColumnCount = 1;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.Controls.Add(this.labelConnectionAvailable, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.labelConnectNow, 0, 3);
            this.tableLayoutPanel1.Controls.Add(this.labelNetworkType, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.labelBasedOnPriorities, 0, 2);
            this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel1.MaximumSize = new System.Drawing.Size(305, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 4;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.Size = new System.Drawing.Size(305, 76);
            this.tableLayoutPanel1.TabIndex = 4;
            // 
            // OpenConnectionPromptContent
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.Controls.Add(this.tableLayoutPanel1);
            this.Name = "OpenConnectionPromptContent";
            this.Size = new System.Drawing.Size(305, 76);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
