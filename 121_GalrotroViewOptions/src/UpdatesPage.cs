/*
 * Option page that hosts an UpdateOptionsControl under a header and group, passes its update
 * interval through Updates, and relays the control's check-now click as its own CheckUpdatesNow
 * event.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using Galrotro.Base.Contracts;
using Galrotro.Gui.Interfaces.View;
using Galrotro.View.Options.Updates;

using Resources = Galrotro.Resources;

namespace Galrotro.View.Options
{
	public class UpdatesPage :
		OptionPage, IUpdatesView
	{
		private readonly UpdateOptionsControl updateOptionsControl;

		public UpdatesPage()
		{
		  // In design mode no header, group or inner control is built.
		  if (this.DesignMode)
		    return;

			this.Header.Image = Resources.Images.ImgOptionsUpdate;
			this.Header.Text = Resources.Strings.PageUpdatesTitle;

			updateOptionsControl = new UpdateOptionsControl();
			// The lambda drops the control as sender, so subscribers see the page instead.
			updateOptionsControl.CheckUpdatesNowClicked +=
				(sender, e) => this.InvokeCheckUpdatesNow(e);

			this.AddGroup(Resources.Strings.PageUpdatesSubTitles).
				SetContentControl(updateOptionsControl);
		}

		public void Init()
		{
		}

		public event EventHandler CheckUpdatesNow;

		public UpdateMode Updates
		{
			get { return updateOptionsControl.Updates; }
			set { updateOptionsControl.Updates = value;}
		}

		private void InvokeCheckUpdatesNow(EventArgs e)
		{
			EventHandler evt = this.CheckUpdatesNow;
			if (evt != null)
				evt(this, e);
		}

		#region IView Members
		/// <summary>
		/// Explicit IView members map onto the page's own Visible and Enabled.
		/// </summary>
		bool IView.Visible
		{
			get
			{
				return Visible;
			}
			set
			{
				Visible = value;
			}
		}
		bool IView.Enabled
		{
			get
			{
				return Enabled;
			}
			set
			{
				Enabled = value;
			}
		}
		#endregion
	}
}
