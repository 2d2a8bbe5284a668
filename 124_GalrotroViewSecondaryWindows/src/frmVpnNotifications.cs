/*
 * A plain window with one public auto-sized label that callers fill with notification text;
 * AutoScroll lets text that exceeds 600x250 be scrolled.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Galrotro.View.SecondaryWindows
{
    public class frmVpnNotifications : Form
    {
        private IContainer components = null;
        public Label notificationTextLabel;

        public frmVpnNotifications()
        {
            InitializeComponent();
            // Showing no icon and clearing it keeps the title bar free of an icon.
            ShowIcon = false;
            Icon = null;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        //#### FORM INITIALIZATION METHODS ####

        private void InitializeComponent()
        {
            this.notificationTextLabel = new Label();
            this.SuspendLayout();
            // 
            // notificationsLabel1
            // 
            this.notificationTextLabel.AutoSize = true;
            this.notificationTextLabel.Location = new Point(10, 10);
            this.notificationTextLabel.Name = "notificationsLabel1";
            this.notificationTextLabel.Size = new Size(35, 13);
            this.notificationTextLabel.TabIndex = 0;
            this.notificationTextLabel.Text = "";
            // 
            // frmVpnNotifications
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoScroll = true;
            this.ClientSize = new Size(600, 250);
            this.Controls.Add(this.notificationTextLabel);
            this.Name = "frmVpnNotifications";
            this.Text = "Vpn Notifications";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
