namespace Galrotro.View.Options
{
    partial class StandbyOrHibernateControl
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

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

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.rdbMaintainConnection = new System.Windows.Forms.RadioButton();
            this.rdbCloseConnection = new System.Windows.Forms.RadioButton();
            this.optionsPageHeader = new OptionsPageHeader();
            this.SuspendLayout();
            // 
            // rdbMaintainConnection
            // 
            this.rdbMaintainConnection.AutoSize = true;
            this.rdbMaintainConnection.Location = new System.Drawing.Point(14, 95);
            this.rdbMaintainConnection.Name = "rdbMaintainConnection";
            this.rdbMaintainConnection.Size = new System.Drawing.Size(43, 17);
            this.rdbMaintainConnection.TabIndex = 6;
            this.rdbMaintainConnection.TabStop = true;
            this.rdbMaintainConnection.Text = "???";
            this.rdbMaintainConnection.UseVisualStyleBackColor = true;
            // 
            // rdbCloseConnection
            // 
            this.rdbCloseConnection.AutoSize = true;
            this.rdbCloseConnection.Location = new System.Drawing.Point(14, 118);
            this.rdbCloseConnection.Name = "rdbCloseConnection";
            this.rdbCloseConnection.Size = new System.Drawing.Size(43, 17);
            this.rdbCloseConnection.TabIndex = 7;
            this.rdbCloseConnection.Text = "???";
            this.rdbCloseConnection.UseVisualStyleBackColor = true;
            // 
            // optionsPageHeader
            // 
            this.optionsPageHeader.BackColor = System.Drawing.SystemColors.Window;
            this.optionsPageHeader.Location = new System.Drawing.Point(3, 0);
            this.optionsPageHeader.Name = "optionsPageHeader";
            this.optionsPageHeader.Size = new System.Drawing.Size(383, 80);
            this.optionsPageHeader.TabIndex = 8;
            this.optionsPageHeader.TabStop = false;
            // 
            // StandbyOrHibernateControl
            // 
            this.BackColor = System.Drawing.SystemColors.Window;
            this.Controls.Add(this.optionsPageHeader);
            this.Controls.Add(this.rdbCloseConnection);
            this.Controls.Add(this.rdbMaintainConnection);
            this.Name = "StandbyOrHibernateControl";
            this.Size = new System.Drawing.Size(410, 375);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

        private System.Windows.Forms.RadioButton rdbMaintainConnection;
        private System.Windows.Forms.RadioButton rdbCloseConnection;
        private OptionsPageHeader optionsPageHeader;
    }
}
