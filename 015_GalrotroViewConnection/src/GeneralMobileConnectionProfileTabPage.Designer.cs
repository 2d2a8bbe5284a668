namespace Galrotro.View.Connection
{
    public partial class GeneralMobileConnectionProfileTabPage
    {
        #region Components

        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;

        private System.Windows.Forms.Label labelConnectionName;
        private System.Windows.Forms.TextBox textBoxConnectionName;
        private System.Windows.Forms.GroupBox groupBoxNetworkPreference;
        private System.Windows.Forms.FlowLayoutPanel flowLayoutPanel2;
        private Galrotro.View.Shared.RadioButtonWithDescription radioButtonAllNetworks;
        private Galrotro.View.Shared.RadioButtonWithDescription radioButtonAbroadNetwork;
        private Galrotro.View.Shared.RadioButtonWithDescription radioButtonHomeNetwork;
        private System.Windows.Forms.CheckBox checkBoxAutoVpn;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;

        #endregion

        #region Dispose
        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion

        #region Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.labelConnectionName = new System.Windows.Forms.Label();
            this.textBoxConnectionName = new System.Windows.Forms.TextBox();
            this.groupBoxNetworkPreference = new System.Windows.Forms.GroupBox();
            this.flowLayoutPanel2 = new System.Windows.Forms.FlowLayoutPanel();
            this.radioButtonAllNetworks = new Galrotro.View.Shared.RadioButtonWithDescription();
            this.radioButtonAbroadNetwork = new Galrotro.View.Shared.RadioButtonWithDescription();
            this.radioButtonHomeNetwork = new Galrotro.View.Shared.RadioButtonWithDescription();
            this.checkBoxAutoVpn = new System.Windows.Forms.CheckBox();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.groupBoxNetworkPreference.SuspendLayout();
            this.flowLayoutPanel2.SuspendLayout();
            this.SuspendLayout();
            // 
            // labelConnectionName
            // 
            this.labelConnectionName.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left)));
            this.labelConnectionName.AutoSize = true;
            this.labelConnectionName.Location = new System.Drawing.Point(3, 6);
            this.labelConnectionName.Name = "labelConnectionName";
            this.labelConnectionName.Size = new System.Drawing.Size(129, 13);
            this.labelConnectionName.TabIndex = 0;
            this.labelConnectionName.Text = "Mobile Connection Name:";
            // 
            // textBoxConnectionName
            // 
            this.textBoxConnectionName.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left)));
            this.textBoxConnectionName.Location = new System.Drawing.Point(203, 3);
            this.textBoxConnectionName.Name = "textBoxConnectionName";
            this.textBoxConnectionName.Size = new System.Drawing.Size(228, 20);
            this.textBoxConnectionName.MaxLength = 256;
            this.textBoxConnectionName.TabIndex = 1;
            // 
            // groupBoxNetworkPreference
            // 
            this.groupBoxNetworkPreference.Controls.Add(this.flowLayoutPanel2);
            this.groupBoxNetworkPreference.Dock = System.Windows.Forms.DockStyle.Top;
            this.groupBoxNetworkPreference.Location = new System.Drawing.Point(0, 26);
            this.groupBoxNetworkPreference.MinimumSize = new System.Drawing.Size(374, 0);
            this.groupBoxNetworkPreference.Name = "groupBoxNetworkPreference";
            this.groupBoxNetworkPreference.Size = new System.Drawing.Size(374, 167);
            this.groupBoxNetworkPreference.TabIndex = 2;
            this.groupBoxNetworkPreference.TabStop = false;
            this.groupBoxNetworkPreference.Text = "groupBoxNetworkPreference";
            this.groupBoxNetworkPreference.Padding = new System.Windows.Forms.Padding(0, 10, 0, 0);

            // 
            // flowLayoutPanel2
            // 
            this.flowLayoutPanel2.AutoSize = true;
            this.flowLayoutPanel2.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.flowLayoutPanel2.Controls.Add(this.radioButtonAllNetworks);
            this.flowLayoutPanel2.Controls.Add(this.radioButtonAbroadNetwork);
            this.flowLayoutPanel2.Controls.Add(this.radioButtonHomeNetwork);
            this.flowLayoutPanel2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.flowLayoutPanel2.FlowDirection = System.Windows.Forms.FlowDirection.TopDown;
            this.flowLayoutPanel2.Location = new System.Drawing.Point(3, 16);
            this.flowLayoutPanel2.Name = "flowLayoutPanel2";
            this.flowLayoutPanel2.Size = new System.Drawing.Size(368, 148);
            this.flowLayoutPanel2.TabIndex = 3;
            // 
            // radioButtonAllNetworks
            // 
            this.radioButtonAllNetworks.CheckAlign = System.Drawing.ContentAlignment.TopLeft;
            this.radioButtonAllNetworks.Description = "radioButtonDescription";
            this.radioButtonAllNetworks.Location = new System.Drawing.Point(3, 3);
            this.radioButtonAllNetworks.Name = "radioButtonAllNetworks";
            this.radioButtonAllNetworks.Size = new System.Drawing.Size(142, 40);
            this.radioButtonAllNetworks.TabIndex = 4;
            this.radioButtonAllNetworks.TextAlign = System.Drawing.ContentAlignment.TopLeft;
            this.radioButtonAllNetworks.UseVisualStyleBackColor = false;
            // 
            // radioButtonAbroadNetwork
            // 
            this.radioButtonAbroadNetwork.CheckAlign = System.Drawing.ContentAlignment.TopLeft;
            this.radioButtonAbroadNetwork.Description = "radioButtonDescription";
            this.radioButtonAbroadNetwork.Location = new System.Drawing.Point(3, 49);
            this.radioButtonAbroadNetwork.Name = "radioButtonAbroadNetwork";
            this.radioButtonAbroadNetwork.Size = new System.Drawing.Size(142, 40);
            this.radioButtonAbroadNetwork.TabIndex = 5;
            this.radioButtonAbroadNetwork.TextAlign = System.Drawing.ContentAlignment.TopLeft;
            this.radioButtonAbroadNetwork.UseVisualStyleBackColor = false;
            // 
            // radioButtonHomeNetwork
            // 
            this.radioButtonHomeNetwork.CheckAlign = System.Drawing.ContentAlignment.TopLeft;
            this.radioButtonHomeNetwork.Description = "radioButtonDescription";
            this.radioButtonHomeNetwork.Location = new System.Drawing.Point(3, 95);
            this.radioButtonHomeNetwork.Name = "radioButtonHomeNetwork";
            this.radioButtonHomeNetwork.Size = new System.Drawing.Size(142, 40);
            this.radioButtonHomeNetwork.TabIndex = 6;
            this.radioButtonHomeNetwork.TextAlign = System.Drawing.ContentAlignment.TopLeft;
            this.radioButtonHomeNetwork.UseVisualStyleBackColor = false;
            // 
            // checkBoxAutoVpn
            // 
            this.checkBoxAutoVpn.AutoSize = true;
            this.checkBoxAutoVpn.Dock = System.Windows.Forms.DockStyle.Top;
            this.checkBoxAutoVpn.Location = new System.Drawing.Point(0, 275);
            this.checkBoxAutoVpn.Name = "checkBoxAutoVpn";
            this.checkBoxAutoVpn.Size = new System.Drawing.Size(0, 17);
            this.checkBoxAutoVpn.TabIndex = 12;
            this.checkBoxAutoVpn.Text = "checkBox1";
            this.checkBoxAutoVpn.UseVisualStyleBackColor = true;
            this.checkBoxAutoVpn.Padding = new System.Windows.Forms.Padding(0, 10, 0, 0);
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.AutoSize = true;
            this.tableLayoutPanel1.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.tableLayoutPanel1.ColumnCount = 2;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 200F));
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 1020F));
            this.tableLayoutPanel1.Controls.Add(this.labelConnectionName, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.textBoxConnectionName, 1, 0);
            this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Top;
            this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 2;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.Size = new System.Drawing.Size(0, 26);
            this.tableLayoutPanel1.TabIndex = 13;
            // 
            // GeneralMobileConnectionProfileTabPage
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.Controls.Add(this.checkBoxAutoVpn);
            this.Controls.Add(this.groupBoxNetworkPreference);
            this.Controls.Add(this.tableLayoutPanel1);
            this.Name = "GeneralMobileConnectionProfileTabPage";
            this.Size = new System.Drawing.Size(0, 292);
            this.groupBoxNetworkPreference.ResumeLayout(false);
            this.groupBoxNetworkPreference.PerformLayout();
            this.flowLayoutPanel2.ResumeLayout(false);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
