/*
 * Implements the start-up and exit options page as a Windows Forms control whose choices the view
 * interface exposes as plain values. The start radio buttons sit in panelCloseOptions and the
 * close radio buttons in tableLayoutPanel1, so each group is mutually exclusive on its own.
 * CloseOptions and StartOptions translate the checked button to and from an enum, and the labels
 * beside each button forward clicks to it. The plug-in start checkbox is enabled only while the
 * background start mode is selected, a rule applied both by Init and by the rdbBackground change
 * handler. PlugBehaviourToolsVisible and the option values should be set before Init runs.
 */
namespace Galrotro.View.Options
{
    using System;
    using System.Windows.Forms;
    using Galrotro.CommonDialogs;
    using Galrotro.Gui.Interfaces.View;
    using Galrotro.Data;
    using Galrotro.Resources;
    using Galrotro.View.Shared;
    using Galrotro.View.StyleUtils;

    public partial class StartAndExitControl : UserControlBase, IStartAndExitView
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="StartAndExitControl"/> class.
        /// </summary>
        public StartAndExitControl()
        {
            // Builds only the designer layout; label texts and label click forwarding are set up
            // only by the image constructor, so here the labels keep their designer placeholder
            // text.
            InitializeComponent();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="StartAndExitControl"/> class.
        /// </summary>
        /// <param name="image">The image.</param>
        public StartAndExitControl(String image)
            : base(image)
        {
            InitializeComponent();

            // InitControls and the click wiring both use controls created by InitializeComponent,
            // so they must follow it.
            this.InitControls();
            RegisterLabelClickEvents();
        }

        /// <summary>
        /// Registers the label click events.
        /// </summary>
        private void RegisterLabelClickEvents()
        {
            // Radio button labels call PerformClick on their button, so clicking the text selects
            // the option as a direct click would.
            labelBackground.Click += new EventHandler(delegate(object sender, EventArgs e)
                { rdbBackground.PerformClick();});
            labelNormal.Click += new EventHandler(delegate(object sender, EventArgs e)
            { rdNormal.PerformClick(); });
            labelNoStart.Click += new EventHandler(delegate(object sender, EventArgs e)
            { rdbNoStart.PerformClick(); });
            labelCloseBackground.Click += new EventHandler(delegate(object sender, EventArgs e)
            { rdCloseBackground.PerformClick(); });
            labelCloseNormal.Click += new EventHandler(delegate(object sender, EventArgs e)
            { rdCloseNormal.PerformClick(); });
            labelExit.Click += new EventHandler(delegate(object sender, EventArgs e)
            { rdExit.PerformClick(); });
            // Check box labels go through PerformCheckBoxClick instead, which ignores the click
            // while the box is disabled; this keeps the plug-in start box from being toggled
            // through its label when the start mode is not Low.
            labelAsk.Click += new EventHandler(delegate(object sender, EventArgs e)
            { this.PerformCheckBoxClick(chkAsk); });
            labelStartWhenDevicePluggedIn.Click += new EventHandler(delegate(object sender, EventArgs e)
            { this.PerformCheckBoxClick(chkStartWhenDevicePluggedIn); });
            labelExitWhenDeviceUnplugged.Click += new EventHandler(delegate(object sender, EventArgs e)
            { this.PerformCheckBoxClick(chkExitWhenDeviceUnplugged); });
        }

        /// <summary>
        /// Performs the check box click.
        /// </summary>
        /// <param name="box">The box.</param>
        private void PerformCheckBoxClick(CheckBox box)
        {
            // A disabled box is left unchanged; otherwise the label click flips Checked, for
            // example from false to true.
            if (box.Enabled)
            {
                box.Checked = !box.Checked;
            }
        }

        private void InitControls()
        {
            // Layout of both tables is suspended while the label texts change, and
            // ResumeLayout(true) at the end lays each one out once with the new text sizes.
            tableLayoutPanel1.SuspendLayout();
            panelCloseOptions.SuspendLayout();

            //
            //optionsPageHeader
            //
            OptionsTitle = Strings.PageStartupTitle;
            OptionsFirstTitle = Strings.PageStartupTitleStart;
            optionsPageHeader.IconImage = iconImage;
            optionsPageHeader.Title = OptionsTitle;
            optionsPageHeader.FirstTitle = OptionsFirstTitle;
            optionsPageHeader.Location = headerLocation;

            labelBackground.Text = Strings.StartInBackground;
            labelNormal.Text = Strings.StartAsNormal;
            labelNoStart.Text = Strings.StartNo;
            label2.Text = Strings.StartWhenWindowsStartsUp;

            //
            // clos options
            //
            lbClose.Text = Strings.PageStartupTitleClose;
            label3.Text = Strings.ExitWhen;
            labelCloseBackground.Text = Strings.ExitRunInBackground;
            labelCloseNormal.Text = Strings.ExitCloseAllWindows;
            labelExit.Text = Strings.ExitCompletely;

            //
            // Ask
            //
            labelAsk.Text = Strings.PageStartupAsk;

            //
            // usb behaviour
            //
            labelStartWhenDevicePluggedIn.Text = Strings.PrefStartWhenDevicePluggedInText;
            labelExitWhenDeviceUnplugged.Text = Strings.PrefStopWhenDeviceUnpluggedText;

            panelCloseOptions.ResumeLayout(true);
            tableLayoutPanel1.ResumeLayout(true);
        }

        /// <summary>
        /// Gets or sets the close options.
        /// </summary>
        /// <value>The close options.</value>
        public QualaliaExitMode CloseOptions
        {
            get
            {
                // Buttons are tested in the order background, then normal; when neither is checked
                // the result is Exit, even if rdExit itself is not checked.
                if (rdCloseBackground.Checked)
                {
                    return QualaliaExitMode.StayInBackground;
                }
                else if (rdCloseNormal.Checked)
                {
                    return QualaliaExitMode.Normal;
                }
                else
                {
                    return QualaliaExitMode.Exit;
                }
            }
            set
            {
                switch (value)
                {
                    // StartLowTargetRestore has no button of its own and shows as rdCloseNormal,
                    // so writing it and reading it back returns Normal; values without a case
                    // leave the selection unchanged.
                    case QualaliaExitMode.Normal:
                    case QualaliaExitMode.StartLowTargetRestore: rdCloseNormal.Checked = true; break;
                    case QualaliaExitMode.StayInBackground: rdCloseBackground.Checked = true; break;
                    case QualaliaExitMode.Exit: rdExit.Checked = true; break;
                }
            }
        }

        /// <summary>
        /// Gets or sets the start options.
        /// </summary>
        /// <value>The start options.</value>
        public QualaliaStartMode StartOptions
        {
            get
            {
                // Same fallback as CloseOptions: with neither rdbBackground nor rdNormal checked,
                // NoStart is reported.
                if (rdbBackground.Checked)
                {
                    return QualaliaStartMode.Low;
                }
                else if (rdNormal.Checked)
                {
                    return QualaliaStartMode.Normal;
                }
                else
                {
                    return QualaliaStartMode.NoStart;
                }
            }
            set
            {
                // Checking one start button unchecks the others in panelCloseOptions; whenever
                // rdbBackground gains or loses the check, its CheckedChanged handler updates the
                // plug-in start box. Unlisted values change nothing.
                switch (value)
                {
                    case QualaliaStartMode.Low: rdbBackground.Checked = true; break;
                    case QualaliaStartMode.Normal: rdNormal.Checked = true; break;
                    case QualaliaStartMode.NoStart: rdbNoStart.Checked = true; break;
                }
            }
        }

        /// <summary>
        /// Gets or sets the ask before closing.
        /// </summary>
        /// <value>The ask before closing.</value>
        public Boolean AskBeforeClosing
        {
            get
            {
                return chkAsk.Checked;
            }
            set
            {
                chkAsk.Checked = value;
            }
        }

        /// <summary>
        /// Inits this instance.
        /// </summary>
        public void Init()
        {
            // PlugBehaviourToolsVisible is read only here, so it must be set before Init; later
            // changes have no effect until Init is called again.
            labelStartWhenDevicePluggedIn.Visible = this.PlugBehaviourToolsVisible;
            labelExitWhenDeviceUnplugged.Visible = this.PlugBehaviourToolsVisible;
            chkStartWhenDevicePluggedIn.Visible = this.PlugBehaviourToolsVisible;
            chkExitWhenDeviceUnplugged.Visible = this.PlugBehaviourToolsVisible;

            // Repeats the rdbBackground handler rule because that handler fires only on a change:
            // if StartOptions was set to Normal while rdbBackground was never checked, no event
            // ran and the box would stay enabled. A StartWhenPlugged value set earlier is cleared
            // here unless the mode is Low.
            if (StartOptions != QualaliaStartMode.Low)
            {
                chkStartWhenDevicePluggedIn.Checked = false;
            }
            chkStartWhenDevicePluggedIn.Enabled = StartOptions == QualaliaStartMode.Low;
        }

        /// <summary>
        /// Gets or sets a value indicating whether [start when plugged].
        /// </summary>
        /// <value><c>true</c> if [start when plugged]; otherwise, <c>false</c>.</value>
        public Boolean StartWhenPlugged
        {
            get
            {
                return chkStartWhenDevicePluggedIn.Checked;
            }
            set
            {
                chkStartWhenDevicePluggedIn.Checked = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [exit when unplugged].
        /// </summary>
        /// <value><c>true</c> if [exit when unplugged]; otherwise, <c>false</c>.</value>
        public Boolean ExitWhenUnplugged
        {
            get
            {
                return chkExitWhenDeviceUnplugged.Checked;
            }
            set
            {
                chkExitWhenDeviceUnplugged.Checked = value;
            }
        }

        /// <summary>
        /// Read only by Init; setting it does not change the controls by itself.
        /// </summary>
        public bool PlugBehaviourToolsVisible { get; set; }

        /// <summary>
        /// Handles the CheckedChanged event of the rdbBackground control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void rdbBackground_CheckedChanged(object sender, EventArgs e)
        {
            // Fires both when rdbBackground becomes checked and when another start button unchecks
            // it, so the state is recomputed from StartOptions rather than from the sender.
            // Leaving Low clears the plug-in start choice as well as disabling it; returning to
            // Low re-enables the box but leaves it unchecked.
            if (this.StartOptions != QualaliaStartMode.Low)
            {
                chkStartWhenDevicePluggedIn.Checked = false;
            }
            chkStartWhenDevicePluggedIn.Enabled = this.StartOptions == QualaliaStartMode.Low;
        }

        #region IView Members

        /// <summary>
        /// The explicit IView members forward to the control's own Visible and Enabled properties.
        /// </summary>
        Boolean IView.Visible
        {
            get
            {
                return this.Visible;
            }
            set
            {
                this.Visible = value;
            }
        }

        Boolean IView.Enabled
        {
            get
            {
                return this.Enabled;
            }
            set
            {
                this.Enabled = value;
            }
        }
        #endregion

    }
}
