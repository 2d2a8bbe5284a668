/*
 * A fixed-size dialog that shows a local HTML help file in an embedded web browser and has a
 * single close button. The constructor builds the designer layout and then widens the form and its
 * panels by the system scroll-bar width. On Load, the form points the browser at a file URI built
 * from HelpSupportFilename, so the caller must set that property before showing the form. F1
 * presses are not handled here; they are forwarded through HelpShouldBeDisplayed with the form,
 * the ShowHelpSupport flag and the current caption.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using Galrotro.CommonDialogs;
using Galrotro.LogEngine;
using Galrotro.Data;
using Galrotro.Common;
using Galrotro.Resources;
using Galrotro.Core.Contracts;
using Galrotro.Gui.Interfaces;
using Galrotro.Base.Contracts;

namespace Galrotro.View.SecondaryWindows
{
    // ReSharper disable InconsistentNaming
    internal class HelpSupport : DialogFormBase
    // ReSharper restore InconsistentNaming
    {
        internal HelpSupport()
        {
            // Starts as an empty string so the Load handler never concatenates null. Callers set
            // the real path afterwards.
            this.HelpSupportFilename = string.Empty;
            this.InitializeComponent();
            // Adds the system vertical scroll-bar width to the designer width. With the 550-pixel
            // designer width and a 17-pixel scroll bar, the form and both panels become 567 pixels
            // wide.
            int width = this.ClientSize.Width + SystemInformation.VerticalScrollBarWidth;
            this.ClientSize = new System.Drawing.Size(width, this.ClientSize.Height);
            this.panelBOTTOM.Size = new System.Drawing.Size(width, this.panelBOTTOM.Size.Height);
            this.panelMIDDLE.Size = new System.Drawing.Size(width, this.panelMIDDLE.Size.Height);
            this.webBrowser1.Size = new System.Drawing.Size(width, this.webBrowser1.Size.Height);

            // Replaces the "???" placeholder that InitializeComponent sets.
            this.btnOK.Text = Strings.ButtonClose;

            List<Button> buttons = new List<Button>() { this.btnOK };
            this.ConfigureButtons(buttons);

            // Hides and disables the inherited cancel button. btnOK is also the form's
            // CancelButton, so Escape still closes the dialog.
            this.btnCancel.Visible = false;
            this.btnCancel.Enabled = false;
            this.HelpRequested += this.OnHelpRequested;
        }
        /// <summary>
        /// delegate used to transfer back to the main form the notification th show the help
        /// </summary>
        internal event Action<Form, bool, string> HelpShouldBeDisplayed;


        /// <summary>
        /// property which marks that the help should be displayed
        /// </summary>
        internal bool ShowHelpSupport
        {
            // Read only by OnHelpRequested, which passes the value on to the subscriber.
            private get;
            set;
        }

        internal string HelpSupportFilename
        {
            get;
            set;
        }


        internal string Caption
        {
            set
            {
                this.Text = value;
            }
        }

        private void OnHelpRequested(object sender, HelpEventArgs hlpevent)
        {
            // Copies the event to a local so the null check and the call see the same delegate.
            // Nothing happens when there is no subscriber.
            var helpShow = this.HelpShouldBeDisplayed;
            if (helpShow != null)
            {
                helpShow(this, this.ShowHelpSupport, this.Text);
            }
        }

        /// <summary>
        /// loading the help browser with the filename extracted from data
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void frmHelpSupport_Load(object sender, EventArgs e)
        {
            using (new Tracer())
            {
                try
                {
                    // A malformed path or URI makes this throw. The error is shown through
                    // DisplayMessages, and the browser stays blank.
                    this.webBrowser1.Url = new Uri(CommonStrings.FileUriScheme + this.HelpSupportFilename);
                }
                catch (Exception ex)
                {
                    DisplayMessages.ReportError(ex);
                }
            }
        }

        private void OnButtonOKClick(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.OK;
            // Hides rather than closes, so the form is not disposed and can be shown again.
            this.Hide();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }

            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.panelBOTTOM = new System.Windows.Forms.Panel();
            this.panelMIDDLE = new System.Windows.Forms.Panel();
            this.webBrowser1 = new System.Windows.Forms.WebBrowser();
            this.panelMIDDLE.SuspendLayout();
            this.SuspendLayout();
            //// ReSharper disable PossibleNullReferenceException
            // 
            // btnOK
            // 
            this.btnOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnOK.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnOK.Location = new System.Drawing.Point(430, 565);
            this.btnOK.Text = "???";
            this.btnOK.Click += this.OnButtonOKClick;
            // 
            // btnCancel
            // 
            this.btnCancel.Location = new System.Drawing.Point(332, 565);
            this.btnCancel.Text = "???";
            // 
            // panelBOTTOM
            // 
            this.panelBOTTOM.BackColor = System.Drawing.Color.Transparent;
            this.panelBOTTOM.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panelBOTTOM.Location = new System.Drawing.Point(0, 550);
            this.panelBOTTOM.Margin = new System.Windows.Forms.Padding(0);
            this.panelBOTTOM.Name = "panelBOTTOM";
            this.panelBOTTOM.Size = new System.Drawing.Size(550, 50);
            this.panelBOTTOM.TabIndex = 9;
            // 
            // panelMIDDLE
            // 
            this.panelMIDDLE.Controls.Add(this.webBrowser1);
            this.panelMIDDLE.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelMIDDLE.Location = new System.Drawing.Point(0, 0);
            this.panelMIDDLE.Name = "panelMIDDLE";
            this.panelMIDDLE.Size = new System.Drawing.Size(550, 550);
            this.panelMIDDLE.TabIndex = 10;
            // 
            // webBrowser1
            // 
            this.webBrowser1.AllowWebBrowserDrop = false;
            this.webBrowser1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.webBrowser1.IsWebBrowserContextMenuEnabled = false;
            this.webBrowser1.Location = new System.Drawing.Point(0, 0);
            this.webBrowser1.MinimumSize = new System.Drawing.Size(20, 20);
            this.webBrowser1.Name = "webBrowser1";
            this.webBrowser1.ScriptErrorsSuppressed = true;
            this.webBrowser1.Size = new System.Drawing.Size(550, 550);
            this.webBrowser1.TabIndex = 3;
            this.webBrowser1.WebBrowserShortcutsEnabled = false;
            // 
            // frmHelpSupport
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnOK;
            this.ClientSize = new System.Drawing.Size(550, 600);
            this.Controls.Add(this.panelMIDDLE);
            this.Controls.Add(this.panelBOTTOM);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "HelpSupport";
            this.Load += this.frmHelpSupport_Load;
            this.Controls.SetChildIndex(this.panelBOTTOM, 0);
            this.Controls.SetChildIndex(this.panelMIDDLE, 0);
            this.Controls.SetChildIndex(this.btnOK, 0);
            this.Controls.SetChildIndex(this.btnCancel, 0);
            this.panelMIDDLE.ResumeLayout(false);
            this.ResumeLayout(false);
            //// ReSharper restore PossibleNullReferenceException
        }

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private IContainer components;
        private System.Windows.Forms.Panel panelBOTTOM;
        private System.Windows.Forms.Panel panelMIDDLE;
        private System.Windows.Forms.WebBrowser webBrowser1;

    }

}
