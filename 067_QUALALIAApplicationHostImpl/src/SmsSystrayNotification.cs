namespace QUALALIA.ApplicationHost.Impl
{
    using System.Windows.Forms;

    /// <summary>
    /// Class that adds a tray icon to inform the user about new sms in the inbox.
    /// </summary>
    internal class SmsSystrayNotification
    {
        /// <summary>
        /// The tool strip menu item that opens the SMS client.
        /// </summary>
        internal ToolStripMenuItem ToolStripMenuItemopenSMSClient;

        /// <summary>
        /// The notify icon
        /// </summary>
        private readonly NotifyIcon notifyIconNewSMS;

        /// <summary>
        /// Initializes a new instance of the <see cref="SmsSystrayNotification"/> class.
        /// </summary>
        internal SmsSystrayNotification()
        {
            // NotifyIcon NotifyIconNewSMS
            this.notifyIconNewSMS = new NotifyIcon();
            // The tooltip and balloon texts are set again below, so these first assignments are
            // overwritten with the same values.
            this.notifyIconNewSMS.Text = Galrotro.Resources.Strings.SmsNotification;
            this.notifyIconNewSMS.BalloonTipText = Galrotro.Resources.Strings.SmsNotification;

            // ToolStripMenuItem menuItem
            this.ToolStripMenuItemopenSMSClient = new ToolStripMenuItem();
            this.ToolStripMenuItemopenSMSClient.Name = "ToolStripMenuItemopenSMSClient";
            // Fixed pixel sizes, as set by the Windows Forms designer for the menu item and its
            // strip.
            this.ToolStripMenuItemopenSMSClient.Size = new System.Drawing.Size(164, 22);
            this.ToolStripMenuItemopenSMSClient.Text = Galrotro.Resources.Strings.StringOpenSMSClient;

            this.notifyIconNewSMS.BalloonTipText = Galrotro.Resources.Strings.SmsNotification;
            this.notifyIconNewSMS.Icon = Galrotro.Resources.Images.notifyIconNewSMS;
            this.notifyIconNewSMS.Text = Galrotro.Resources.Strings.SmsNotification;
            // The context menu is built here and owned by the notify icon. Its only entry is the
            // menu item exposed through ToolStripMenuItemopenSMSClient, and callers attach its
            // click handler.
            this.notifyIconNewSMS.ContextMenuStrip = new System.Windows.Forms.ContextMenuStrip();
            // Layout is suspended while the item is added and the name and size are set, then
            // resumed without forcing a layout pass.
            this.notifyIconNewSMS.ContextMenuStrip.SuspendLayout();
            this.notifyIconNewSMS.ContextMenuStrip.Items.AddRange(new ToolStripItem[] { this.ToolStripMenuItemopenSMSClient });

            // smsNotificationIconContextMenu            
            this.notifyIconNewSMS.ContextMenuStrip.Name = "smsNotificationIconContextMenu";
            this.notifyIconNewSMS.ContextMenuStrip.Size = new System.Drawing.Size(165, 26);
            this.notifyIconNewSMS.ContextMenuStrip.ResumeLayout(false);
        }

        /// <summary>
        /// Gets the notify icon.
        /// </summary>
        internal NotifyIcon NotifyIconNewSMS
        {
            // The icon starts hidden, as NotifyIcon does by default. The owner sets Visible when a
            // message arrives.
            get { return this.notifyIconNewSMS; }
        }
    }
}
