/*
 * Option page holding one group whose content is a ToolTipOptionsControl; it passes that control's
 * tooltip location to callers and maps IView visibility and enablement onto the page itself.
 */
using System.Windows.Forms;
using System.Drawing;

using Galrotro.Gui.Interfaces.View;
using Galrotro.Data;

using Resources = Galrotro.Resources;

namespace Galrotro.View.Options.Tooltips
{
	public class TooltipsPage : OptionPage, IToolTipOptionsView
	{
		private readonly ToolTipOptionsControl toolTipOptionsControl;

		public TooltipsPage()
		{
		  // Design mode skips building the header and group.
		  if (DesignMode)
		    return;

			Header.Image = Resources.Images.Tooltips_32x32;
			Header.Text = Resources.Strings.PageToolTipOptionsTitle;

			toolTipOptionsControl = new ToolTipOptionsControl();

			AddGroup(Resources.Strings.PageToolTipOptionsSubTitle).SetContentControl(toolTipOptionsControl);
		}

		public void Init()
		{
		}
		
		/// <summary>
		/// Passes through to the inner control; the page keeps no copy of the value.
		/// </summary>
		public ToolTipLocation ToolTipLocation
		{
			get
			{
				return toolTipOptionsControl.ToolTipLocation;
			}

			set
			{
				toolTipOptionsControl.ToolTipLocation = value;
			}
		}
		
		#region IView Members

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
