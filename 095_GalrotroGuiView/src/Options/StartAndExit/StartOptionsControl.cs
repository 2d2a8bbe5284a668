using System;
using System.Windows.Forms;
using Galrotro.Base.Contracts;
using Galrotro.Resources;

namespace Galrotro.Gui.View.Options.StartAndExit
{
    public partial class StartOptionsControl : UserControl
    {
        /// <summary>Initializes a new instance of the <see cref="Galrotro.Gui.View.Options.StartAndExit.StartOptionsControl" /> class.</summary>
        public StartOptionsControl()
        {
            InitializeComponent();

            if (DesignMode)
            {
                return;
            }

            SetStringResources();

            RegisterEvents();
        }

        /// <summary>Gets or sets StartMode---A value of the enumeration QualaliaStartMode that determines the start mode for the application.</summary>
        /// <value>Start mode of the application.</value>
        public L0QualaliaStartMode StartMode
        {
            get
            {
                // If neither of the first two buttons is checked, including when none is, the
                // result is NoStart.
                if (rdbBackground.Checked)
                {
                    return L0QualaliaStartMode.Background;
                }

                if (rdNormal.Checked)
                {
                    return L0QualaliaStartMode.Normal;
                }

                return L0QualaliaStartMode.NoStart;
            }

            set
            {
                // A value with no case leaves the current selection unchanged.
                switch (value)
                {
                    case L0QualaliaStartMode.Background:
                        rdbBackground.Checked = true;
                        break;
                    case L0QualaliaStartMode.Normal:
                        rdNormal.Checked = true;
                        break;
                    case L0QualaliaStartMode.NoStart:
                        rdbNoStart.Checked = true;
                        break;                        
                }
            }
        }
        
        /// <summary>Occurs when Start In Background Option Changed - Define an event.</summary>
        public event EventHandler StartInBackgroundOptionChanged;

        /// <summary>Sets the control's strings with values from the singleton.</summary>
        private void SetStringResources()
        {
            labelStartOptions.Text = Strings.StartWhenWindowsStartsUp;
            labelBackground.Text = Strings.StartInBackground;
            labelNormal.Text = Strings.StartAsNormal;
            labelNoStart.Text = Strings.StartNo;
        }

        /// <summary>Registers the events for the control.</summary>
        private void RegisterEvents()
        {
            tableLayoutPanel.SuspendLayout();

            // The buttons have no text of their own, so each label selects its button when
            // clicked.
            labelBackground.Click += (sender, e) => rdbBackground.PerformClick();
            labelNormal.Click += (sender, e) => rdNormal.PerformClick();
            labelNoStart.Click += (sender, e) => rdbNoStart.PerformClick();

            // CheckedChanged fires both when this button is checked and when it is cleared,
            // including through the StartMode setter. Subscribers see both transitions and must
            // read StartMode for the new state.
            rdbBackground.CheckedChanged += (sender, e) => InvokeStartInBackgroundOptionChanged(e);

            tableLayoutPanel.ResumeLayout(true);
        }

        /// <summary>Invokes the StartInBackgroundOptionChanged Event.</summary>
        /// <param name="e">Event argument.</param>
        private void InvokeStartInBackgroundOptionChanged(EventArgs e)
        {
            // The event is null when nothing has subscribed.
            if (StartInBackgroundOptionChanged != null)
            {
                StartInBackgroundOptionChanged(this, e);
            }
        }
    }
}
