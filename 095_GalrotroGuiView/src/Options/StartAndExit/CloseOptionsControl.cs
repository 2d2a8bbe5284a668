using System.Windows.Forms;
using Galrotro.Data;
using Galrotro.Resources;

namespace Galrotro.Gui.View.Options.StartAndExit
{
    public partial class CloseOptionsControl : UserControl
    {
        /// <summary>Initializes a new instance of the <see cref="Galrotro.Gui.View.Options.StartAndExit.CloseOptionsControl" /> class.</summary>
        public CloseOptionsControl()
        {
            InitializeComponent();

            if (DesignMode)
            {
                return;
            }

            SetStringResources();

            RegisterLabelClickEvents();
        }

        /// <summary>Gets or sets CloseMode---A value of the enumeration QualaliaExitMode that determines the close mode for the application.</summary>
        /// <value>Close mode of the application.</value>
        public QualaliaExitMode CloseMode
        {
            get
            {
                // Checked in display order. If neither of the first two buttons is checked,
                // including when none is, the result is Exit.
                if (rdCloseBackground.Checked)
                {
                    return QualaliaExitMode.Background;
                }

                if (rdCloseNormal.Checked)
                {
                    return QualaliaExitMode.CloseNoBackground;
                }

                return QualaliaExitMode.Exit;
            }

            set
            {
                // A value with no case leaves the current selection unchanged.
                switch (value)
                {
                    case QualaliaExitMode.Background:
                        rdCloseBackground.Checked = true;
                        break;
                    case QualaliaExitMode.CloseNoBackground:
                    // Close and CloseNoBackground share one button, so Close reads back from the
                    // getter as CloseNoBackground.
                    case QualaliaExitMode.Close:
                        rdCloseNormal.Checked = true;
                        break;
                    case QualaliaExitMode.Exit:
                        rdExit.Checked = true;
                        break;
                }
            }
        }

        /// <summary>Gets or sets a value indicating whether AskBeforeClosing---Whether to ask the user or not, before closing.</summary>
        /// <value>Value to determine whether to ask the user or not.</value>
        public bool AskBeforeClosing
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

        /// <summary>Sets the control's strings with values from the singleton.</summary>
        private void SetStringResources()
        {
            // The table auto-sizes. Suspending it lets the five text changes cost one layout pass
            // instead of one each.
            tableLayoutPanel.SuspendLayout();

            labelCloseOptions.Text = Strings.ExitWhen;
            labelCloseBackground.Text = Strings.ExitRunInBackground;
            labelCloseNormal.Text = Strings.ExitCloseAllWindows;
            labelExit.Text = Strings.ExitCompletely;
            labelAsk.Text = Strings.PageStartupAsk;

            tableLayoutPanel.ResumeLayout(true);
        }

        /// <summary>Registers the label click events so that clicking on the label acts as if the adjacent radio button was clicked.</summary>
        private void RegisterLabelClickEvents()
        {
            // The buttons carry no text and sit in a separate column from their labels, so the
            // labels forward clicks themselves.
            labelCloseBackground.Click += (sender, e) => rdCloseBackground.PerformClick();
            labelCloseNormal.Click += (sender, e) => rdCloseNormal.PerformClick();
            labelExit.Click += (sender, e) => rdExit.PerformClick();
            labelAsk.Click += (sender, e) => PerformCheckBoxClick(chkAsk);
        }

        /// <summary>Simulates the effect of clicking on a checkbox.</summary>
        /// <param name="box">The checkbox to 'click'.</param>
        private void PerformCheckBoxClick(CheckBox box)
        {
            // if the checkbox is enabled then simulate clicking it
            if (box.Enabled)
            {
                // Only an enabled box toggles, so a disabled checkbox ignores clicks on its label
                // as it would its own.
                box.Checked = !box.Checked;
            }
        }
    }
}
