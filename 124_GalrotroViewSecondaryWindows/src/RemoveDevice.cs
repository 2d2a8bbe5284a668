/*
 * Asks the user to confirm removing the device whose name is passed to the constructor. Yes sets
 * DialogResult to OK and No sets it to Cancel, and both only hide the form. Focus goes to Yes on
 * the first paint. A help request raises HelpShouldBeDisplayed with the form.
 */
using System;
using System.Windows.Forms;
using System.Xml.Serialization;
using System.Resources;
using Galrotro.CommonDialogs;


namespace Galrotro.View.SecondaryWindows
{
    partial class RemoveDevice
    {        
        /// <summary>
        /// Makes OnPaint focus Yes once, so later repaints leave focus alone.
        /// </summary>
        private bool onlyOnce = true;
        
        internal event Action<Form> HelpShouldBeDisplayed;
    
        internal RemoveDevice(string deviceName)
        {
            InitializeComponent();            
            this.Text = Galrotro.Resources.Strings.DevRemoveTitle;
            this.lblRemoveDev.Text = Galrotro.Resources.Strings.DevRemoveText;
            this.lblRemSelDev.Text = Galrotro.Resources.Strings.DevRemoveSelected;
            this.btnOK.Text = Galrotro.Resources.Strings.ButtonYes;
            this.btnCancel.Text = Galrotro.Resources.Strings.ButtonNo;
            // The device name goes into a fixed-size label that shows an ellipsis when the text is
            // too long.
            this.lblSelectedDev.Text = deviceName;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            if(onlyOnce)
            {
                this.btnOK.Focus();                
                onlyOnce = false;
            }
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.OK;
            Hide();
        }
    
        private void btnCancel_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Hide();
        }

    
        private void frmRemoveDevice_HelpRequested(object sender, HelpEventArgs hlpevent)
        {
            // With no subscribers, the help request does nothing.
            if (HelpShouldBeDisplayed != null)
            {
                HelpShouldBeDisplayed(this);
            }
        }
    }
}
