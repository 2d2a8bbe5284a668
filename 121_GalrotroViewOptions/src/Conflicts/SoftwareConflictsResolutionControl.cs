/*
 * Lets the user turn conflict management on and choose between automatic and individual
 * resolution. The checkbox and radios carry no text of their own; separate labels in the
 * neighbouring cells forward their clicks. Every change of either radio raises
 * ConflictResolutionChanged for the hosting page.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Forms;
using Galrotro.Resources;

namespace Galrotro.View.Options.Conflicts
{
	public partial class SoftwareConflictsResolutionControl : UserControl
	{
		#region Private members
		
		#endregion

		#region Constructors
		public SoftwareConflictsResolutionControl()
		{
			InitializeComponent();

			if (DesignMode)
			{
				// we would like to test this control at design time
				return;
			}

			SetStringResources();
			RegisterEvents();
		}
		#endregion

		#region Events

		/// <summary>
		/// Both radio handlers raise it, so a switch that unchecks one radio and checks the other
		/// raises it once for each.
		/// </summary>
		public event EventHandler ConflictResolutionChanged;
		#endregion

		#region Properties

		public bool ManageConflicts
		{
			get { return chkManage.Checked; }
			set { chkManage.Checked = value; }
		}

		public bool AutoResolve
		{
			get { return rdAutoResolve.Checked; }
			set { rdAutoResolve.Checked = value; }
		}

		public bool IndividualResolve
		{
			get { return rdIndividually.Checked; }
			set { rdIndividually.Checked = value; }
		}

		#endregion

		#region Methods

		/// <summary>
		/// Brings the radios in line with the checkbox; the constructor alone does not do this.
		/// </summary>
		public void InitializeBeforeUse()
		{
			//call manage checkbox click to initialize UI
			EnableSelection();
		}

		#region Click handlers

		private void chkManage_CheckedChanged(object sender, EventArgs e)
		{
			EnableSelection();
		}

		private void rdAutoResolve_CheckedChanged(object sender, EventArgs e)
		{
			InvokeConflictResolutionChanged(EventArgs.Empty);
		}

		private void rdIndividually_CheckedChanged(object sender, EventArgs e)
		{
			InvokeConflictResolutionChanged(EventArgs.Empty);
		}

		#endregion

		/// <summary>
		/// The radios are usable only while conflicts are managed. Turning management off clears
		/// both; turning it on with neither checked selects auto-resolve. Each radio change made
		/// here raises ConflictResolutionChanged through its handler.
		/// </summary>
		private void EnableSelection()
		{
			rdAutoResolve.Enabled = chkManage.Checked;
			rdIndividually.Enabled = chkManage.Checked;

			if (!ManageConflicts)
			{
				rdAutoResolve.Checked = false;
				rdIndividually.Checked = false;
			}
			else
			{
				if ((!rdAutoResolve.Checked && !rdIndividually.Checked))
				{
					rdAutoResolve.Checked = true;
				}
			}
		}

		private void InvokeConflictResolutionChanged(EventArgs e)
		{
			if (ConflictResolutionChanged != null)
			{
				ConflictResolutionChanged(this, e);
			}
		}

		private void SetStringResources()
		{
			labelManageConflicts.Text = Strings.CBoxManageConflicts;
			labelAutoResolve.Text = Strings.ConflictOptionsRbAuto;
			labelIndividually.Text = Strings.ConflictOptionsRbMan;
		}

		private void RegisterEvents()
		{
			labelAutoResolve.Click +=
				((sender, e) =>
				 		{rdAutoResolve.PerformClick();});

			labelIndividually.Click +=
				((sender, e) =>
				 		{rdIndividually.PerformClick();});

			labelManageConflicts.Click +=
				((sender, e) => PerformCheckBoxClick(chkManage));
		}

		/// <summary>
		/// Toggling Checked still raises CheckedChanged, so a label click runs EnableSelection just
		/// as a click on the box does.
		/// </summary>
		private void PerformCheckBoxClick(CheckBox checkBox)
		{
			checkBox.Checked = !checkBox.Checked;
		}

		#endregion
	}
}
