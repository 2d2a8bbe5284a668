namespace Galrotro.View.Connection 
{
    partial class PrioritiesForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Button buttonHome;
        private System.Windows.Forms.Button buttonAbroad;
        private System.Windows.Forms.Button buttonSelectalvoZo;
        private System.Windows.Forms.Button buttonSelectWiFi;
        private System.Windows.Forms.Button buttonAddSettings;
        private System.Windows.Forms.Button buttonRemoveSettings;
        private Galrotro.View.Shared.ImageButton buttonEditPrompts;
        private System.Windows.Forms.Panel panelViewPlaceholder;
        private readonly PrioritiesView view;
        private Galrotro.Gui.Interfaces.View.IDisplayResolution displayResolutionProvider;

        internal Gui.Interfaces.View.IConnectionPageView View
        {
            get { return view; }
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.buttonHome = new System.Windows.Forms.Button();
            this.buttonAbroad = new System.Windows.Forms.Button();
            this.buttonSelectalvoZo = new System.Windows.Forms.Button();
            this.buttonSelectWiFi = new System.Windows.Forms.Button();
            this.buttonAddSettings = new System.Windows.Forms.Button();
            this.buttonRemoveSettings = new System.Windows.Forms.Button();
            this.buttonEditPrompts = new Galrotro.View.Shared.ImageButton();
            this.panelViewPlaceholder = new System.Windows.Forms.Panel();
            this.SuspendLayout();
            // 
            // buttonHome
            // 
            this.buttonHome.Location = new System.Drawing.Point(31, 26);
            this.buttonHome.Name = "buttonHome";
            this.buttonHome.Size = new System.Drawing.Size(75, 23);
            this.buttonHome.TabIndex = 0;
            this.buttonHome.Text = "Home";
            this.buttonHome.UseVisualStyleBackColor = true;
            // 
            // buttonAbroad
            // 
            this.buttonAbroad.Location = new System.Drawing.Point(31, 55);
            this.buttonAbroad.Name = "buttonAbroad";
            this.buttonAbroad.Size = new System.Drawing.Size(75, 23);
            this.buttonAbroad.TabIndex = 1;
            this.buttonAbroad.Text = "Abroad";
            this.buttonAbroad.UseVisualStyleBackColor = true;
            // 
            // buttonSelectalvoZo
            // 
            this.buttonSelectalvoZo.Location = new System.Drawing.Point(174, 26);
            this.buttonSelectalvoZo.Name = "buttonSelectalvoZo";
            this.buttonSelectalvoZo.Size = new System.Drawing.Size(75, 23);
            this.buttonSelectalvoZo.TabIndex = 2;
            this.buttonSelectalvoZo.Text = "Mobile";
            this.buttonSelectalvoZo.UseVisualStyleBackColor = true;
            // 
            // buttonSelectWiFi
            // 
            this.buttonSelectWiFi.Location = new System.Drawing.Point(174, 55);
            this.buttonSelectWiFi.Name = "buttonSelectWiFi";
            this.buttonSelectWiFi.Size = new System.Drawing.Size(75, 23);
            this.buttonSelectWiFi.TabIndex = 3;
            this.buttonSelectWiFi.Text = "WiFi";
            this.buttonSelectWiFi.UseVisualStyleBackColor = true;
            // 
            // buttonAddSettings
            // 
            this.buttonAddSettings.Location = new System.Drawing.Point(308, 26);
            this.buttonAddSettings.Name = "buttonAddSettings";
            this.buttonAddSettings.Size = new System.Drawing.Size(75, 23);
            this.buttonAddSettings.TabIndex = 4;
            this.buttonAddSettings.Text = "Add";
            this.buttonAddSettings.UseVisualStyleBackColor = true;
            // 
            // buttonRemoveSettings
            // 
            this.buttonRemoveSettings.Location = new System.Drawing.Point(308, 55);
            this.buttonRemoveSettings.Name = "buttonRemoveSettings";
            this.buttonRemoveSettings.Size = new System.Drawing.Size(75, 23);
            this.buttonRemoveSettings.TabIndex = 5;
            this.buttonRemoveSettings.Text = "Delete";
            this.buttonRemoveSettings.UseVisualStyleBackColor = true;
            // 
            // buttonEditPrompts
            // 
            this.buttonEditPrompts.Location = new System.Drawing.Point(424, 26);
            this.buttonEditPrompts.Name = "buttonEditPrompts";
            this.buttonEditPrompts.Size = new System.Drawing.Size(75, 23);
            this.buttonEditPrompts.TabIndex = 6;
            this.buttonEditPrompts.Text = "Prompts";
            // 
            // panelViewPlaceholder
            // 
            this.panelViewPlaceholder.Location = new System.Drawing.Point(31, 102);
            this.panelViewPlaceholder.Name = "panelViewPlaceholder";
            this.panelViewPlaceholder.Size = new System.Drawing.Size(660, 349);
            this.panelViewPlaceholder.TabIndex = 7;
            // 
            // PrioritiesForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(723, 463);
            this.Controls.Add(this.panelViewPlaceholder);
            this.Controls.Add(this.buttonEditPrompts);
            this.Controls.Add(this.buttonRemoveSettings);
            this.Controls.Add(this.buttonAddSettings);
            this.Controls.Add(this.buttonSelectWiFi);
            this.Controls.Add(this.buttonSelectalvoZo);
            this.Controls.Add(this.buttonAbroad);
            this.Controls.Add(this.buttonHome);
            this.Name = "PrioritiesForm";
            this.Text = "PrioritiesForm";
            this.ResumeLayout(false);

        }

        #endregion
    }
}
