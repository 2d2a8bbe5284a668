namespace Galrotro.Plugin.ApnChecker
{
  partial class frmApnChecker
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

    #region Windows Form Designer generated code

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      this.ultraLabel = new Infragistics.Win.Misc.UltraLabel();
      this.ultraProgressBar = new Infragistics.Win.UltraWinProgressBar.UltraProgressBar();
      this.btnCancel = new System.Windows.Forms.Button();
      this.btnTry = new System.Windows.Forms.Button();
      this.SuspendLayout();
      // 
      // ultraLabel
      // 
      Infragistics.Win.Appearance appearance1 = new Infragistics.Win.Appearance();
      appearance1.TextVAlignAsString = "Middle";
      this.ultraLabel.Appearance = appearance1;
      this.ultraLabel.Location = new System.Drawing.Point(15, 11);
      this.ultraLabel.Margin = new System.Windows.Forms.Padding(2);
      this.ultraLabel.Name = "ultraLabel";
      this.ultraLabel.Size = new System.Drawing.Size(434, 70);
      this.ultraLabel.TabIndex = 11;
      this.ultraLabel.Text = "..";
      // 
      // ultraProgressBar
      // 
      this.ultraProgressBar.Location = new System.Drawing.Point(15, 90);
      this.ultraProgressBar.Margin = new System.Windows.Forms.Padding(2);
      this.ultraProgressBar.Name = "ultraProgressBar";
      this.ultraProgressBar.Size = new System.Drawing.Size(434, 29);
      this.ultraProgressBar.TabIndex = 10;
      this.ultraProgressBar.Text = "[Formatted]";
      this.ultraProgressBar.Visible = false;
      // 
      // btnCancel
      // 
      this.btnCancel.Location = new System.Drawing.Point(340, 142);
      this.btnCancel.Name = "btnCancel";
      this.btnCancel.Size = new System.Drawing.Size(112, 29);
      this.btnCancel.TabIndex = 13;
      this.btnCancel.Text = "&Cancel";
      this.btnCancel.UseVisualStyleBackColor = true;
      this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
      // 
      // btnTry
      // 
      this.btnTry.Location = new System.Drawing.Point(200, 142);
      this.btnTry.Name = "btnTry";
      this.btnTry.Size = new System.Drawing.Size(112, 29);
      this.btnTry.TabIndex = 14;
      this.btnTry.Text = "&Try";
      this.btnTry.UseVisualStyleBackColor = true;
      this.btnTry.Click += new System.EventHandler(this.btnTry_Click);
      // 
      // frmApnChecker
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.ClientSize = new System.Drawing.Size(464, 192);
      this.Controls.Add(this.btnTry);
      this.Controls.Add(this.btnCancel);
      this.Controls.Add(this.ultraLabel);
      this.Controls.Add(this.ultraProgressBar);
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
      this.Margin = new System.Windows.Forms.Padding(2);
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "frmApnChecker";
      this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
      this.Text = Galrotro.Base.Contracts.CommonStrings.DefaultDisplayNameMainApplication;
      this.Shown += new System.EventHandler(this.Form_Shown);
      this.ResumeLayout(false);

    }

    #endregion

    private Infragistics.Win.Misc.UltraLabel ultraLabel;
    private Infragistics.Win.UltraWinProgressBar.UltraProgressBar ultraProgressBar;
    private System.Windows.Forms.Button btnCancel;
    private System.Windows.Forms.Button btnTry;
  }
}
