/*
 * Lets the user pick an update interval with three radio buttons and ask for an immediate check;
 * clicking a label selects its radio button, and the Check Now button is re-raised as
 * CheckUpdatesNowClicked with this control as sender.
 */
using System;
using System.Windows.Forms;
using Galrotro.Base.Contracts;

namespace Galrotro.View.Options.Updates
{
	public partial class UpdateOptionsControl : UserControl
	{
		public UpdateOptionsControl()
		{
			// Controls must exist before resource strings and label handlers are applied to them.
			InitializeComponent();
      if (DesignMode)
        return;
			SetStringResources();
			RegisterEvents();
		}

		public UpdateMode Updates
		{
			get
			{
				// Monthly is tested first, then Weekly, so with no button checked the result is
				// Never.
				if( rdMonthly.Checked )
					return UpdateMode.Monthly;
				if( rdWeekly.Checked )
					return UpdateMode.Weekly;
				return UpdateMode.Never;
			}
			set
			{
				// Any other value leaves the current selection as it was.
				switch( value )
				{
					case UpdateMode.Monthly: 
						rdMonthly.Checked = true;
						break;
					case UpdateMode.Weekly:
						rdWeekly.Checked = true;
						break;
					case UpdateMode.Never:
						rdNever.Checked = true;
						break;
				}
			}
		}

		public event EventHandler CheckUpdatesNowClicked;

		private void BtnCheckClick(object sender, EventArgs e)
		{
			// The local copy guards against handlers removed between the null check and the call.
			EventHandler evt = CheckUpdatesNowClicked;
			if (evt != null)
				evt(this, EventArgs.Empty);
		}

		#region private methods
		private void SetStringResources()
		{
			tableLayoutPanel.SuspendLayout();
			labelCheckForUpdates.Text = Resources.Strings.PrefUpdateText;
			labelMonthly.Text = Resources.Strings.PrefUpdateMonthly;
			labelWeekly.Text = Resources.Strings.PrefUpdateWeekly;
			labelNever.Text = Resources.Strings.PrefUpdateNever;
			btnCheck.Text = Resources.Strings.PageUpdateNow;
			tableLayoutPanel.ResumeLayout(true);
		}

		private void RegisterEvents()
		{
			labelMonthly.Click += delegate { rdMonthly.PerformClick(); };
			labelWeekly.Click += delegate { rdWeekly.PerformClick(); };
			labelNever.Click += delegate { rdNever.PerformClick(); };
		}
		#endregion

	}
}
