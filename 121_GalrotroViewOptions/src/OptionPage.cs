/*
 * Base options page: a header docked at the top, with a panel below it into which captioned groups
 * are stacked.
 */
using System.ComponentModel;
using System.Windows.Forms;

namespace Galrotro.View.Options
{
	public partial class OptionPage : UserControl
	{
		#region Properties

		[Category("Appearance")]
		[Browsable(true)]
		public OptionPageHeader Header
		{
			get { return optionPageHeader; }
		}

		[Browsable(true)]
		public Panel ContentPanel
		{
			get { return panelGroups; }
		}

		#endregion

		#region Constructors

		public OptionPage()
		{
			InitializeComponent();
		}

		#endregion

		#region Methods

		public void AddGroup(OptionGroup group)
		{
			// Every group added this way is docked to the top of the groups panel. Callers can
			// change Dock afterwards, as the conflicts page does.
			group.Dock = DockStyle.Top;
			panelGroups.Controls.Add(group);
		}

		public OptionGroup AddGroup(string caption)
		{
			OptionGroup group = new OptionGroup();
			group.Text = caption;
			AddGroup(group);
			return group;
		}

		#endregion
	}
}
